using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml;
using Cylerio.ASE.ServerCode;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>The service as ASEService starts it: ServerApplication on its ports.</summary>
    [Collection("Database")]
    public class ServiceTests
    {
        /// <summary>Starts a ServerApplication whose four listeners are on free ports.</summary>
        internal static ServerApplication StartServer(string serverName, out int guiPort, out int serverPort)
        {
            var gui = LocalServers.FreePort();
            var server = LocalServers.FreePort();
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
            LocalServers.WaitFor(() => IsListening(gui));
            return application;
        }

        internal static bool IsListening(int port)
        {
            try { using (new TcpClient("127.0.0.1", port)) return true; }
            catch (SocketException) { return false; }
        }

        /// <summary>Sends one raw XML request and reads its answer.</summary>
        internal static XmlDocument Ask(int port, string body)
        {
            using (var client = new TcpClient("127.0.0.1", port))
            {
                var stream = client.GetStream();
                var bytes = Encoding.UTF8.GetBytes("<XML ServerId=\"test\" MessageId=\"" + System.Guid.NewGuid() + "\">" + body + "</XML>");
                stream.Write(bytes, 0, bytes.Length);
                client.ReceiveTimeout = 20000;
                var answer = new StringBuilder();
                var buffer = new byte[65536];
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

        [Fact]
        public void ServerApplicationAnswersRawRequestsWithDataFromTheDatabaseAndStopClosesItsPorts()
        {
            TestDatabase.DropTables();
            var application = StartServer("ase-service", out var guiPort, out var serverPort);
            try
            {
                Assert.Equal("Ready", Ask(guiPort, "<GetDbStatus/>").SelectSingleNode("//DbStatus").InnerText);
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

            Assert.True(LocalServers.WaitFor(() => !IsListening(guiPort) && !IsListening(serverPort)));
        }
    }
}
