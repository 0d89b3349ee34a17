using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml;
using Cylerio.ASE.CommunicationLibrary;
using Cylerio.ASE.CommunicationLibrary.MessageLibraries;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.ServerCode;
using Cylerio.ASE.ServerCode.Redundancy;
using Cylerio.ASE.ServerCode.Server;
using Xunit;
using Email = Cylerio.ASE.DataModel.Emails.Email;

namespace BackEnd.Tests
{
    /// <summary>
    /// A ServerApplication in an AppDomain of its own, so that its work folder and server name are
    /// its own: the backup beside the primary of the tests, on the same database.
    /// </summary>
    public class OtherServer : MarshalByRefObject
    {
        /// <summary>
        /// Null until StartHere runs, so Stop may only be called after StartHere.
        /// </summary>
        private ServerApplication _application;

        /// <summary>
        /// Discards the AppDomain handle, so a server made here can be stopped but its domain not
        /// unloaded; the returned port is the one other servers connect to.
        /// </summary>
        public static OtherServer Start(string serverName, out int serverPort)
        {
            var server = InItsOwnDomain(serverName, out _);
            serverPort = server.StartHere(serverName);
            return server;
        }

        /// <summary>An OtherServer, not yet started, in a new AppDomain named after the server.</summary>
        public static OtherServer InItsOwnDomain(string serverName, out AppDomain domain)
        {
            // Copying the current domain's setup information lets the new domain load the same
            // assemblies as the test domain.
            domain = AppDomain.CreateDomain(serverName, null, AppDomain.CurrentDomain.SetupInformation);
            // Creates the OtherServer inside the new domain; because it derives from
            // MarshalByRefObject, the caller gets a proxy and every later call runs in that
            // domain.
            return (OtherServer)domain.CreateInstanceAndUnwrap(typeof(OtherServer).Assembly.FullName, typeof(OtherServer).FullName);
        }

        /// <summary>
        /// Zero until StartHere sets it; read through the proxy so the test can reach the GUI port
        /// of a server in another domain.
        /// </summary>
        public int GuiPort { get; private set; }

        public int StartHere(string serverName)
        {
            _application = ServiceTests.StartServer(serverName, out var guiPort, out var serverPort);
            GuiPort = guiPort;
            return serverPort;
        }

        public void Stop() => _application.Stop();
    }

    /// <summary>A primary with a backup server (server.md 1.5), through the Facade that runs its alerts.</summary>
    [Collection("Database")]
    public class BackupTests : IDisposable
    {
        private readonly SmtpTestServer _smtp = new SmtpTestServer();
        private readonly StandInServer _sms = new StandInServer("sms-gateway/sms_gateway.py");

        public void Dispose()
        {
            _smtp.Dispose();
            _sms.Dispose();
        }

        /// <summary>
        /// A primary named ase-primary on an empty database, with a site whose AS group holds one
        /// address, its backup ase-backup (started when asked, else on a port where none listens),
        /// and the redundancy settings with the notice addresses.
        /// </summary>
        private Facade SetUp(bool startBackup, out OtherServer backup, out int backupPort)
        {
            // Dropping the tables first means tasks, events and mails from earlier tests cannot
            // satisfy this test's waits; InitializeDb then recreates the schema.
            TestDatabase.DropTables();
            TestDatabase.CreateWorkFolder("ase-primary");
            var facade = new Facade();
            facade.GlobalDataManager.InitializeDb();
            // A free port is taken first; when the backup is started, Start overwrites it with the
            // port the real backup listens on, otherwise nothing listens there.
            backupPort = LocalServers.FreePort();
            backup = startBackup ? OtherServer.Start("ase-backup", out backupPort) : null;
            facade.HandleAsDomainListChanged(new List<Domain> { new Domain(0, "Gemeente", 70) }, null, null);
            facade.HandleAsSiteListChanged(new List<Site> { new Site(0, 501, "Haven", 0, 0, 0, 70) }, null, null);
            // The site was created with MS id 501, so reading it back gives the AS group that the
            // address below is added to.
            var group = facade.GetSiteListByMsSiteIdList(new List<int> { 501 }).Single().DefaultGroupAsId;
            facade.CreateSmtpServer(new SmtpServer("127.0.0.1", _smtp.Port, false, null, null, "alerts@example.org", true, 0, 1, "local", false));
            facade.CreateSmsAccount(new SmsAccount(0, "cm", ProviderType.CM, $"<XML><customerid>7</customerid><url>{_sms.Url}/cm</url></XML>", "u", "p", "ASE", 100, 2));
            // A temporary template whose only content is the ##description## placeholder serves as
            // the body of alert mails.
            var template = Path.GetTempFileName();
            File.WriteAllText(template, "<p>##description##</p>");
            // The created settings are read back with their Id, then the template is set and
            // stored, and the domain is linked to them as its only and default settings.
            var emailSettings = facade.CreateDomainEmailSettings(new DomainEmailSettings(0, "nl", "NL", "nl", new EmailSettings(), new EmailSettings(), new EmailSettings()));
            emailSettings.AlertEmailSettings.Template = template;
            facade.UpdateDomainEmailSettings(emailSettings);
            var domain = facade.GetDomainByMsDomainId(70);
            domain.DomainEmailSettingsIdList = new List<int> { emailSettings.Id };
            domain.DefaultDomainEmailSettingsId = emailSettings.Id;
            facade.UpdateDomain(domain);
            facade.AddEmailListToGroup(group, new List<Email> { new Email(0, null, null, null, "nl", "NL", "nl", group, null, "piet@example.org", null, null) });

            var settings = facade.GetConfigurationSettings(ConfigurationType.All);
            var redundancy = settings.RedundancySettings;
            redundancy.EmailAddress = "admin@example.org";
            redundancy.SmtpServerAlias = 1;
            redundancy.PhoneNumber = "+31687654321";
            redundancy.SmsAccountAlias = 2;
            // A single try and short check intervals let the primary notice a missing backup
            // within seconds rather than waiting on default timings.
            redundancy.AnswerTimeOut = 3000;
            redundancy.MaxNumberOfTriesCheckBackupResponse = 1;
            redundancy.TimeIntervalCheckTaskStatus = redundancy.TimeIntervalCheckMainResponse = redundancy.TimeIntervalCheckRows = 200;
            facade.UpdateConfigurationSettings(settings);
            // A started backup stored its own row; one that does not run is stored here.
            if (!startBackup) facade.GlobalDataManager.AseServerDataManager.CreateAseServer(new AseServer(0, "ase-backup", "127.0.0.1", backupPort));
            return facade;
        }

        /// <summary>
        /// Builds an alert for MS domain 70 and site 501 with e-mail sending on; the tests replace
        /// DomainId with the database Id of that domain before triggering or storing it.
        /// </summary>
        private static Alert NewAlert(Facade facade, string id) =>
            Alert.Deserialize(XmlReader.Create(new StringReader(
                $"<Alert Id='{id}'><DomainId>70</DomainId><Sites><Site Id='501'><E-mail Send='yes'/></Site></Sites><Message>" +
                "<LanguageItem><CountryCode>NL</CountryCode><LanguageCode>nl</LanguageCode><Common><ISource><Title>Brand</Title><Description>Ramen dicht</Description></ISource></Common></LanguageItem>" +
                "</Message></Alert>")));

        /// <summary>
        /// Waits up to 60 for an event of this alert whose description starts with "Alert
        /// Finished".
        /// </summary>
        private static bool Finished(Facade facade, string messageId) =>
            LocalServers.WaitFor(() => facade.GetEvents(null).Any(e => e.AlertId == messageId && e.Description.StartsWith("Alert Finished")), 60);

        [Fact]
        public void TheBackupAnswersThePrimarysChecksAndTakesOverTheAlertOfAPrimaryThatStopped()
        {
            // The backup runs here, so the finally block must stop it even when an assertion
            // fails.
            var facade = SetUp(true, out var backup, out var backupPort);
            try
            {
                var alert = NewAlert(facade, "backed-up");
                alert.DomainId = facade.GetDomainByMsDomainId(70).Id;
                facade.TriggerAlertMessageBase(alert);
                Assert.True(Finished(facade, "backed-up"));
                // The Backup task of the alert must end Complete and owned by ase-backup, showing
                // the backup watched the run to its end.
                Assert.True(LocalServers.WaitFor(() => facade.GlobalDataManager.AseTaskDataManager.GetTask(facade.GetAlert("backed-up").Id, TaskType.Backup) is ASETask task
                    && task.Status == AseTaskStatus.Complete && task.ServerName == "ase-backup", 30));
                Assert.DoesNotContain(_smtp.Mails(), mail => mail.Contains("Backup Error"));

                // A primary that registered its task and stopped: the backup hears of the alert,
                // finds the primary gone and sends the alert itself.
                var stopped = NewAlert(facade, "taken-over");
                stopped.DomainId = alert.DomainId;
                var stored = facade.GlobalDataManager.AlertDataManager.CreateOrGetAlert(stopped);
                // The Primary task points at a fresh free port where nothing listens, so when the
                // backup checks on the primary it finds it gone.
                facade.GlobalDataManager.AseTaskDataManager.CreateAseTask(new ASETask(0, stored.Id, "ase-primary", "127.0.0.1:" + LocalServers.FreePort(), TaskType.Primary, AseTaskStatus.Initiate));
                var connection = new MainServer(new IPEndPoint(IPAddress.Loopback, backupPort), "ase-primary", 3000, null);
                // Connects as ase-primary to the backup's port; this check is what tells the
                // backup about "taken-over".
                Assert.True(new BackupServerManager(facade).CheckIsBackupServerOnline(AseTaskStatus.Initiate, "taken-over", connection.IpEndPoint, "ase-backup", connection, "ase-primary"));
                // A status request that reaches a MainServer is answered, not asked back.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var asked = new MainServer((IPEndPoint)listener.LocalEndpoint, "ase-primary", 3000, null);
                // The listener was started before Connect, so the connection is queued and
                // AcceptTcpClient returns it at once.
                asked.Connect();
                var peer = new MessageProcessor(true, 3000) { NetworkStream = listener.AcceptTcpClient().GetStream() };
                Assert.Null(peer.SendAndWaitForAnswer(MainServerBackupMessageLibrary.CreateStatusRequestMessage("ase-backup", "status-1")).MessageType);
                // The asking side is closed before the wait below, so only the real backup can
                // finish the stored alert.
                asked.Dispose();
                listener.Stop();

                Assert.True(Finished(facade, "taken-over"));
                // The backup took over the alert, so the Primary task now names ase-backup.
                Assert.Equal("ase-backup", facade.GlobalDataManager.AseTaskDataManager.GetTask(stored.Id, TaskType.Primary).ServerName);
                // Two mails reach the group address: one for each alert.
                Assert.Equal(2, _smtp.Mails().Count(mail => mail.Contains("X-RcptTo: piet@example.org")));
            }
            finally
            {
                backup.Stop();
            }
        }

        [Fact]
        public void TheServiceResumesAnUnfinishedAlertOfItsOwnAndStopEndsItWhileItRuns()
        {
            // No backup runs; the alert is stored with a Primary task in Initiate, as if
            // ase-primary had stopped before finishing it.
            var facade = SetUp(false, out _, out _);
            var alert = NewAlert(facade, "resumed");
            alert.DomainId = facade.GetDomainByMsDomainId(70).Id;
            var stored = facade.GlobalDataManager.AlertDataManager.CreateOrGetAlert(alert);
            facade.GlobalDataManager.AseTaskDataManager.CreateAseTask(new ASETask(0, stored.Id, "ase-primary", "127.0.0.1:" + LocalServers.FreePort(), TaskType.Primary, AseTaskStatus.Initiate));

            // The first instance starts and is stopped at once, possibly while resuming the alert;
            // the second start must still resume it and finish it.
            ServiceTests.StartServer("ase-primary", out _, out _).Stop();
            var application = ServiceTests.StartServer("ase-primary", out _, out _);
            try
            {
                Assert.True(Finished(facade, "resumed"));
            }
            finally
            {
                application.Stop();
            }
        }

        [Fact]
        public void AServiceWithABackupIsStoppedWhileItsAlertRunsAndItsAppDomainEnds()
        {
            var facade = SetUp(false, out _, out var backupPort);
            // A backup that takes the connection and never answers, so the alert waits for its check.
            var backup = new TcpListener(IPAddress.Loopback, backupPort);
            backup.Start();
            var settings = facade.GetConfigurationSettings(ConfigurationType.All);
            // A long answer timeout keeps the check waiting, so the primary is stopped while its
            // alert's backup check is still open.
            settings.RedundancySettings.AnswerTimeOut = 30000;
            facade.UpdateConfigurationSettings(settings);
            // mono-service runs the service in an AppDomain of its own and unloads it after OnStop.
            var primary = OtherServer.InItsOwnDomain("ase-primary", out var domain);
            primary.StartHere("ase-primary");
            try
            {
                // The alert is sent and ends its run, waiting for the check of its backup.
                ServiceTests.Connect(primary.GuiPort).SetAlert(NewAlert(facade, "stopped"));
                // Pending turns true once the primary has connected to reach the backup.
                Assert.True(LocalServers.WaitFor(backup.Pending));
                Assert.True(Finished(facade, "stopped"));
                primary.Stop();
                // The unload runs on another task so the test fails after 20000 ms, rather than
                // hanging, if the domain cannot be unloaded.
                Assert.True(Task.Run(() => AppDomain.Unload(domain)).Wait(20000));
            }
            finally
            {
                backup.Stop();
            }
        }

        [Fact]
        public void AnAlertOnAPrimaryWhoseBackupIsDownSendsTheOfflineNoticeByMailAndSms()
        {
            // Nothing listens on the backup port, so the primary must report the backup as
            // offline.
            var facade = SetUp(false, out _, out _);
            var alert = NewAlert(facade, "no-backup");
            alert.DomainId = facade.GetDomainByMsDomainId(70).Id;

            facade.TriggerAlertMessageBase(alert);

            Assert.True(Finished(facade, "no-backup"));
            // The notice goes to the redundancy e-mail address, with "Backup Error" in the mail.
            Assert.True(LocalServers.WaitFor(() => _smtp.Mails().Any(mail => mail.Contains("X-RcptTo: admin@example.org") && mail.Contains("Backup Error")), 30));
            // The same notice goes by SMS to the redundancy phone number, naming the backup
            // server.
            Assert.True(LocalServers.WaitFor(() => _sms.Lines().Any(line => line.Contains("+31687654321") && line.Contains("Backup ase-backup is offline")), 30));
        }
    }
}
