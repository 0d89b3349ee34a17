/*
 * Runs the service the way ASEService starts it: StartServer writes a work folder whose config.xml
 * puts all four listeners on free loopback ports, starts a ServerApplication and waits for its GUI
 * port. One test drives it as the GUI does, through the communication library's client, with local
 * SMTP, SMS gateway and HTTP servers receiving what the service sends out. The other sends raw XML
 * with Ask and checks that Stop closes both ports. Both first drop every table so the service
 * initializes an empty database, and both call Stop in a finally block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml;
using Cylerio.ASE.CommunicationLibrary.Clients;
using Cylerio.ASE.CommunicationLibrary.Outgoing;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.ServerCode;
using Xunit;
using Email = Cylerio.ASE.DataModel.Emails.Email;

namespace BackEnd.Tests
{
    /// <summary>The service as ASEService starts it: ServerApplication on its ports.</summary>
    [Collection("Database")]
    public class ServiceTests
    {
        /// <summary>Starts a ServerApplication whose four listeners are on free ports.</summary>
        internal static ServerApplication StartServer(string serverName, out int guiPort, out int serverPort)
        {
            // Both ports are chosen before config.xml is written, because the application reads
            // its ports from that file when it starts; the AS and ASP client ports only go into
            // the file.
            var gui = LocalServers.FreePort();
            var server = LocalServers.FreePort();
            // CreateWorkFolder also sets Constants.WorkFolderPath, which is how the
            // ServerApplication started below finds this config.xml.
            TestDatabase.CreateWorkFolder(serverName, settings =>
            {
                settings.GuiIpAddressString = settings.AsIpAddressString = settings.AspClientIpAddressString = settings.IpAddressString = "127.0.0.1";
                settings.GuiPort = gui;
                settings.AsPort = LocalServers.FreePort();
                settings.AspClientPort = LocalServers.FreePort();
                settings.Port = server;
            });
            var application = new ServerApplication();
            application.Start();
            guiPort = gui;
            serverPort = server;
            // Only the GUI port is awaited here; the tests check the server port themselves.
            LocalServers.WaitFor(() => IsListening(gui));
            return application;
        }

        internal static bool IsListening(int port)
        {
            // A connection that opens means something is accepting on the port and is closed at
            // once; a refused connection throws SocketException and gives false.
            try { using (new TcpClient("127.0.0.1", port)) return true; }
            catch (SocketException) { return false; }
        }

        /// <summary>Sends one raw XML request and reads its answer.</summary>
        internal static XmlDocument Ask(int port, string body)
        {
            using (var client = new TcpClient("127.0.0.1", port))
            {
                var stream = client.GetStream();
                // Each request gets a fresh MessageId inside the XML root element that the service
                // expects.
                var bytes = Encoding.UTF8.GetBytes("<XML ServerId=\"test\" MessageId=\"" + System.Guid.NewGuid() + "\">" + body + "</XML>");
                stream.Write(bytes, 0, bytes.Length);
                // A read that waits longer than 20 seconds throws instead of blocking the test.
                client.ReceiveTimeout = 20000;
                var answer = new StringBuilder();
                var buffer = new byte[65536];
                // Reads until the text holds the closing root tag, or until the service closes the
                // connection and Read returns 0.
                while (!answer.ToString().Contains("</XML>"))
                {
                    var read = stream.Read(buffer, 0, buffer.Length);
                    if (read == 0) break;
                    answer.Append(Encoding.UTF8.GetString(buffer, 0, read));
                }
                var document = new XmlDocument();
                document.LoadXml(answer.ToString());
                return document;
            }
        }

        /// <summary>The communication library's client, connected to the port as the programs connect.</summary>
        internal static BaseOutgoingMessagesClient Connect(int port)
        {
            var client = new BaseInterfaceClient();
            client.Initialize(new[] { new IPEndPoint(IPAddress.Loopback, port) }, false, "test", 20000, true);
            client.Connect();
            return client.BaseOutgoingMessagesClient;
        }

        [Fact]
        public void TemplatesAndMsServersAreListedPerServerConfirmationsAreSentAndTheMsServersGetTheSitesOfTheirDomains()
        {
            // Dropping the tables first makes the service create them itself when it starts.
            TestDatabase.DropTables();
            var application = StartServer("ase-service", out var guiPort, out var serverPort);
            using (var smtp = new SmtpTestServer())
            using (var sms = new StandInServer("sms-gateway/sms_gateway.py"))
            using (var msServer = new HttpTestServer())
            try
            {
                var gui = Connect(guiPort);
                // The domain is sent before the site, whose 70 refers to it, as in the facade
                // tests.
                var domains = new DomainListChangedObject(ListChangedType.ItemAdded);
                domains.DomainList.Add(new Domain(0, "Gemeente", 70));
                gui.DomainListChanged(domains);
                var sites = new SiteListChangedObject(ListChangedType.ItemAdded);
                sites.AddSite(501, 70, "Haven");
                gui.SiteListChanged(sites);
                gui.CreateGroup(new Group(0, "Bewoners", null, 12, ProgramType.AS), 501);
                gui.CreateSmtpServer(new SmtpServer("127.0.0.1", smtp.Port, false, null, null, "ase@example.org", true, 0, 1, "local", false));
                // The account's provider XML points its url at the local gateway's cm path, so the
                // SMS sent below reaches that gateway's log.
                gui.CreateSmsAccount(new SmsAccount(0, "cm", ProviderType.CM, $"<XML><customerid>7</customerid><url>{sms.Url}/cm</url></XML>", "u", "p", "ASE", 100, 2));

                var mailTemplate = Path.GetTempFileName();
                // ##Guid## and ##EmailAddress## are placeholders; in the SMS template ##Keyword##
                // is replaced by BRAND, which the gateway log is checked for below.
                File.WriteAllText(mailTemplate, "<a href='http://x.nl/?c=##Guid##'>##EmailAddress##</a>");
                var smsTemplate = Path.GetTempFileName();
                File.WriteAllText(smsTemplate, "Code ##Keyword##");
                // The second argument is the template's identifier, and GetTemplates(null) lists
                // all three in the order 1, 2, 4.
                var mailId = gui.CreateTemplate(new Template(0, 1, mailTemplate, TemplateType.Email, "NL", "nl"));
                var smsId = gui.CreateTemplate(new Template(0, 2, smsTemplate, TemplateType.Sms, "NL", "nl"));
                var otherId = gui.CreateTemplate(new Template(0, 4, smsTemplate, TemplateType.Sms, "GB", "en"));
                Assert.Equal(new[] { 1, 2, 4 }, gui.GetTemplates(null).Select(t => t.Identifier));

                // The service stored its own row when it started; ase-2 stands for a second service.
                TestDatabase.Start(TestDatabase.Settings()).AseServersTableAdapter.InsertAndReturnId("ase-2", "127.0.0.1", 13103);
                var servers = gui.GetAseServers(null);
                var own = servers.Single(server => server.ServerName == "ase-service");
                Assert.Equal(("127.0.0.1", serverPort), (own.IpAddress, own.ServerPort));
                var other = servers.Single(server => server.ServerName == "ase-2");
                // The own server gets the mail and SMS templates and ase-2 the GB one, so the
                // templates available to the own server are those it is not linked to, here
                // otherId only.
                own.Templates = new List<int> { mailId, smsId };
                other.Templates = new List<int> { otherId };
                gui.UpdateAseServers(new List<AseServer> { own, other });
                Assert.Equal(new[] { otherId }, gui.GetAvailableTemplates(new List<int> { own.Id }).Select(t => t.Id));
                Assert.Equal(new[] { mailId, smsId }, gui.GetTemplatesByAseServers(new List<int> { own.Id }).Select(t => t.Id));
                Assert.Equal(new[] { otherId }, gui.GetTemplatesByAseServers(new List<int> { other.Id }).Select(t => t.Id));
                // A template that one server unlinks stays linked to the other servers.
                other.Templates = new List<int> { otherId, smsId };
                // Linking smsId to ase-2 and unlinking it again must leave the own server's link
                // to smsId in place.
                gui.UpdateAseServers(new List<AseServer> { other });
                other.Templates = new List<int> { otherId };
                gui.UpdateAseServers(new List<AseServer> { other });
                Assert.Equal(new[] { mailId, smsId }, gui.GetTemplatesByAseServers(new List<int> { own.Id }).Select(t => t.Id));
                // An empty id list deletes no template and no link.
                var database = TestDatabase.Start(TestDatabase.Settings());
                database.TemplatesTableAdapter.Delete(new List<int>());
                database.AseServersTemplatesTableAdapter.DeleteByTemplates(new List<int>());
                Assert.Equal(new[] { mailId, smsId }, gui.GetTemplatesByAseServers(new List<int> { own.Id }).Select(t => t.Id));

                // The confirmation mail goes out through the SMTP server configured above; the
                // test waits until that server has recorded a mail for c.
                Assert.True(gui.AddEmailToConfirm(12, new Email { EmailAddress = "c@example.org" }, 1, mailId));
                Assert.True(LocalServers.WaitFor(() => smtp.Mails().Any(mail => mail.Contains("X-RcptTo: c@example.org"))));
                Assert.True(gui.AddSmsToConfirm(12, new Sms { PhoneNumber = "+31612345678" }, null, "BRAND", 2, smsId));
                Assert.True(LocalServers.WaitFor(() => File.ReadAllText(sms.Log).Contains("Code BRAND")));
                // The keyword BRAND sent with the request confirms the number.
                Assert.True(gui.ConfirmSms("+31612345678", "BRAND", null, 0, 0));

                foreach (var name in new[] { "ms-1", "ms-2" })
                    gui.CreateMsServer(new MsServer(0, name, msServer.Url));
                var msServers = gui.GetMsServers(null);
                // Linking ms-1 to the own server leaves only ms-2 among the MS servers still
                // available to it.
                gui.AddMsServersToAseServer(own.Id, new Dictionary<int, int> { { msServers[0].Id, 0 } });
                Assert.Equal(new[] { msServers[1].Id }, gui.GetAvailableMsServers(new List<int> { own.Id }).Select(m => m.Id));
                // The synchronization posts XML to the HTTP server both MS servers point at, and
                // the test expects site 501 two levels below domain 70 in the first body; the
                // null-conditional turns a missing node into a failed comparison.
                gui.SynchronizeWithMs();
                var posted = new XmlDocument();
                posted.LoadXml(msServer.Bodies.First());
                Assert.Equal("501", posted.SelectSingleNode("//Domain[@Id='70']/*/SiteId")?.InnerText);
            }
            finally
            {
                // Stop runs in finally, before the using blocks dispose the local servers, so the
                // listeners are freed even when an assertion fails.
                application.Stop();
            }
        }

        [Fact]
        public void ServerApplicationAnswersRawRequestsWithDataFromTheDatabaseAndStopClosesItsPorts()
        {
            TestDatabase.DropTables();
            var application = StartServer("ase-service", out var guiPort, out var serverPort);
            try
            {
                Assert.Equal("Ready", Ask(guiPort, "<GetDbStatus/>").SelectSingleNode("//DbStatus").InnerText);
                // The answer holds a Result element and the created group with its new Id, which
                // the GetGroups lookup uses to find it.
                var created = Ask(guiPort, "<CreateGroup><Group><Name>Haven Zuid</Name><Description>kade</Description><Alias>31</Alias></Group></CreateGroup>");
                Assert.Equal("Ok", created.SelectSingleNode("/XML/Result").InnerText);
                var id = created.SelectSingleNode("//Group/Id").InnerText;

                var groups = Ask(guiPort, "<GetGroups/>");
                Assert.Equal("Haven Zuid", groups.SelectSingleNode("//Group[Id='" + id + "']/Name").InnerText);
                Assert.Equal("31", groups.SelectSingleNode("//Group[Id='" + id + "']/Alias").InnerText);
                Assert.True(IsListening(serverPort));
            }
            finally
            {
                application.Stop();
            }

            // Once Stop has returned, the test waits until neither the GUI port nor the server
            // port accepts a connection.
            Assert.True(LocalServers.WaitFor(() => !IsListening(guiPort) && !IsListening(serverPort)));
        }
    }
}
