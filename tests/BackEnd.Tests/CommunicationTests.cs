/*
 * Round-trip tests for the message layer, with no server or database. The first test joins two
 * MessageProcessors over a loopback TCP pair. It checks that a large request with multi-byte text
 * and tricky markup gets its echoed answer matched by message ID. The other tests build messages
 * with the message libraries' create methods and read them back with the matching Get methods.
 * Where there are two read paths, from the message element or from an XmlReader, both are used.
 * The private Assert helpers at the end compare the fields that must survive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using Cylerio.ASE.CommunicationLibrary;
using Cylerio.ASE.CommunicationLibrary.MessageLibraries;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Communication;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.CommonLibrary.Database;
using Xunit;
using Email = Cylerio.ASE.DataModel.Emails.Email;
using Message = Cylerio.ASE.DataModel.Communication.Message;

namespace BackEnd.Tests
{
    /// <summary>003: the wire between two MessageProcessors and the messages of the libraries.</summary>
    public class CommunicationTests
    {
        /// <summary>
        /// Both values of internalUse must carry the same messages.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TwoMessageProcessorsCarryALargeRequestAndItsAnswerMatchedByMessageId(bool internalUse)
        {
            // Port 0 lets the system pick a free port; the listener is stopped as soon as its one
            // connection is accepted.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (var client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                using (var server = listener.AcceptTcpClient())
                {
                    listener.Stop();
                    // 14 characters repeated 1500 times give 21000 characters; in UTF-8 one repeat
                    // takes 25 bytes, 37500 in all, so the text cannot pass as one short read.
                    var text = string.Concat(Enumerable.Repeat("Grüße €ñ 漢字 — ", 1500));
                    var caller = new MessageProcessor(internalUse, 10000) { NetworkStream = client.GetStream() };
                    var answerer = new MessageProcessor(internalUse, 10000) { NetworkStream = server.GetStream() };
                    // The answer reuses the incoming MessageId and prefixes the body's length, so
                    // the caller can check both matching and that no characters were lost.
                    answerer.MessageReceived += (sender, e) =>
                    {
                        var body = e.Item.GetMessageElement().InnerText;
                        var answer = MessageLibraryHelperClass.CreateStringMessage("server", e.Item.MessageId, "Echo", "Text", body.Length + ":" + body);
                        answerer.Send(answer);
                    };

                    var request = MessageLibraryHelperClass.CreateStringMessage("client", Message.GenerateMessageId(), "Echo", "Text", text);
                    Assert.True(request.XmlMessage.Length > 20000);
                    // An unrelated message with a new ID arrives first; SendAndWaitForAnswer must
                    // pass over it and return only the reply carrying the request's ID.
                    answerer.Send(MessageLibraryHelperClass.CreateStringMessage("server", Message.GenerateMessageId(), "Other", "Text", "not the answer"));
                    var reply = caller.SendAndWaitForAnswer(request);

                    Assert.Equal(request.MessageId, reply.MessageId);
                    Assert.Equal(text.Length + ":" + text, reply.GetMessageElement().InnerText);

                    // A "?>" with no declaration, and a CDATA section holding the closing tag twice.
                    var raw = new Message("<XML ServerId=\"client\" MessageId=\"" + Message.GenerateMessageId() + "\" Note=\"a?>b\"><Echo><Text><![CDATA[</XML></XML>]]></Text></Echo></XML>");
                    // The CDATA text "</XML></XML>" has 12 characters, so the echo is
                    // "12:</XML></XML>"; the ?. turns a null reply into a failed assertion instead
                    // of an exception.
                    Assert.Equal("12:</XML></XML>", caller.SendAndWaitForAnswer(raw)?.GetMessageElement().InnerText);
                    caller.Dispose();
                    answerer.Dispose();
                }
            }
        }

        [Fact]
        public void SitesAndGroupsRoundTripThroughRequestsAndAnswers()
        {
            // A site with a non-ASCII name and two groups goes out once as an update request, read
            // from the message element, and once as an answer, read through an XmlReader.
            var site = new Site(4, 501, "Site Ä", 7, 8, 9, 2, new[] { 7, 11 });
            List<Site> sites;
            SiteMessageLibrary.GetUpdateSiteData(SiteMessageLibrary.CreateUpdateSiteMessage("c", "1", site).GetMessageElement(), out sites);
            AssertSite(site, sites.Single());
            SiteMessageLibrary.GetSiteData(SiteMessageLibrary.CreateGetSitesBySiteIdsAnswer("s", "1", new List<Site> { site }).GetXmlReader(), out sites);
            AssertSite(site, sites.Single());

            var group = new Group(3, "Haven", "Bewoners ö", 12, ProgramType.AS, 2);
            List<Group> groups;
            int? msSiteId;
            // The create-and-add message also carries MS site id 501, which must come back apart
            // from the group.
            GroupMessageLibrary.GetCreateGroupData(GroupMessageLibrary.CreateCreateAndAddGroupMessage("c", "2", group, 501).GetMessageElement(), out groups, out msSiteId);
            Assert.Equal(501, msSiteId);
            AssertGroup(group, groups.Single());
            GroupMessageLibrary.GetGroupData(GroupMessageLibrary.CreateGetGroupsAnswer("s", "2", new List<Group> { group }).GetXmlReader(), out groups);
            AssertGroup(group, groups.Single());
        }

        [Fact]
        public void EmailRecipientsAndSmsAccountsRoundTripThroughRequestsAndAnswers()
        {
            // One address has every field set, including non-ASCII text, and the other mostly
            // nulls, so both set and empty values must survive.
            var emails = new List<Email>
            {
                new Email(5, 52.1, 4.25, null, "één", "NL", "nl", 3, 9, "a@example.org", "uid-a", "e1"),
                new Email(6, null, null, null, null, "GB", "en", 3, null, "b@example.org", null, null)
            };
            int groupId;
            List<Email> read;
            EmailMessageLibrary.GetAddEmailListToGroupData(EmailMessageLibrary.CreateAddEmailListToGroupMessage("c", "3", 3, emails).GetMessageElement(), out groupId, out read);
            Assert.Equal(3, groupId);
            // The request path is compared without Ids, since false puts 0 in place of each Id;
            // the answer path below must also keep the Ids.
            AssertEmails(emails, read, false);
            var answer = EmailMessageLibrary.CreateGetEmailListByGroupIdListAnswer("s", "3", emails);
            // Each child element of the answer is one Email, read back in order with
            // Email.DeSerializeObject.
            AssertEmails(emails, answer.GetMessageElement().Cast<XmlElement>().Select(Email.DeSerializeObject).ToList(), true);

            // The "&" in the password and the XML text in Parameters must both be escaped on the
            // way out and come back unchanged.
            var account = new SmsAccount(8, "cm", ProviderType.Mollie, "<XML><url>http://127.0.0.1/</url></XML>", "u", "p&w", "Gemeente", 50, 4, 2);
            List<SmsAccount> accounts;
            SmsAccountMessageLibrary.GetSmsAccountData(SmsAccountMessageLibrary.CreateCreateSmsAccountMessage("c", "4", account).GetXmlReader(), out accounts);
            AssertAccount(account, accounts.Single());
            SmsAccountMessageLibrary.GetSmsAccountData(SmsAccountMessageLibrary.CreateGetSmsAccountsAnswer("s", "4", new List<SmsAccount> { account }).GetXmlReader(), out accounts);
            AssertAccount(account, accounts.Single());

            var settings = new DomainEmailSettings(2, "nl", "NL", "nl", new EmailSettings { Template = "/t/alert.html", SubjectPrefix = "[Alarm]" }, new EmailSettings(), new EmailSettings { Template = "/t/mail.html" });
            List<DomainEmailSettings> readSettings;
            DomainEmailSettingsMessageLibrary.GetUpdateDomainEmailSettingsData(DomainEmailSettingsMessageLibrary.CreateUpdateDomainEmailSettingsMessage("c", "5", new List<DomainEmailSettings> { settings }).GetXmlReader(), out readSettings);
            var read2 = readSettings.Single();
            // The three values are joined into one string so one assertion checks all of them; the
            // middle EmailSettings keeps its defaults and is not checked.
            Assert.Equal("/t/alert.html [Alarm] /t/mail.html", $"{read2.AlertEmailSettings.Template} {read2.AlertEmailSettings.SubjectPrefix} {read2.MailEmailSettings.Template}");
        }

        [Fact]
        public void SmartphonesAndConfigurationSettingsRoundTripThroughRequestsAndAnswers()
        {
            // A UTC time is used because AssertSmartphone converts the value read back to UTC
            // before comparing.
            var now = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            var smartphone = new Smartphone(7, 52.1, 4.3, 50, "tel", "NL", "nl", SmartphoneKind.Iphone, "uid-7", "dev", "iPhone van Jörg", "app", "2.1", "token", now, now, now, 1, "App", null);
            List<int> groupIds;
            List<Smartphone> smartphones;
            SmartphoneMessageLibrary.GetAddSmartphoneListToGroupsData(
                SmartphoneMessageLibrary.CreateAddSmartphoneListToGroupsMessage("c", "5", new List<Smartphone> { smartphone }, new List<int> { 3, 4 }).GetXmlReader(),
                out groupIds, out smartphones);
            // Both group IDs must come back in the order they were sent.
            Assert.Equal(new[] { 3, 4 }, groupIds);
            AssertSmartphone(smartphone, smartphones.Single());
            var reader = SmartphoneMessageLibrary.CreateAddSmartphoneListToGroupsAnswer("s", "5", new List<Smartphone> { smartphone }).GetXmlReader();
            // The answer is read by moving to the first Smartphone element and deserializing only
            // its subtree.
            reader.ReadToFollowing("Smartphone");
            AssertSmartphone(smartphone, Smartphone.Deserialize(reader.ReadSubtree()));
            var locations = new LocationList();
            locations.AddLocation(52.1, 4.3, 250.0, "Amsterdam");
            SmartphoneMessageLibrary.GetUpdateSmartphoneGisInformationData(
                SmartphoneMessageLibrary.CreateUpdateSmartphoneGisInformationMessage("c", "5", "uid-7", locations).GetXmlReader(), out var uid, out var readLocations);
            var location = readLocations.GisInformationObjects.Single();
            // Interpolating the double 250.0 gives "250", which is why the expected text has no
            // decimals.
            Assert.Equal("uid-7 Amsterdam 52.1 250", $"{uid} {location.Name} {location.Latitude} {location.Radius}");

            var settings = new ConfigurationSettings();
            // These settings are compared only through the ConnectionString they produce.
            settings.DatabaseConnectionSettings = new DatabaseConnectionSettings { DatabaseType = DatabaseType.MySql, ServerName = "db", DatabaseName = "ase", UserName = "u", Password = "p" };
            settings.GlobalSettings.ServerName = "ase1";
            settings.GlobalSettings.GuiPort = 13001;
            settings.SmsConfigSettings.MaxCharsOfSmsMessage = 320;
            settings.SmartphoneConfigSettings.Http2Enabled = true;
            settings.LanguageSettings.DefaultCountryCode = "GB";
            ConfigurationSettings read;
            ConfigurationMessageLibrary.GetUpdateConfigurationSettingsData(ConfigurationMessageLibrary.CreateUpdateConfigurationSettingsMessage("c", "6", settings).GetXmlReader(), out read);
            AssertSettings(settings, read);
            // The same settings also pass through the get answer, which is read by another Get
            // method.
            ConfigurationMessageLibrary.GetGetConfigurationSettingsData(ConfigurationMessageLibrary.CreateGetConfigurationSettingsAnswer("s", "6", settings).GetXmlReader(), out read);
            AssertSettings(settings, read);
        }

        [Fact]
        public void AddingMsServersToAnAseServerIsSentUnderItsOwnTagAndReadBack()
        {
            // The dictionary maps key 5 to 1 for ASE server name id 2; both must come back as
            // sent.
            var message = AseServerMessageLibrary.CreateAddMsServersToAseServerMessage("c", "7", 2, new Dictionary<int, int> { { 5, 1 } });
            int serverNameId;
            IDictionary<int, int> indexes;
            AseServerMessageLibrary.GetAddMsServersToAseServerData(message.GetMessageElement(), out serverNameId, out indexes);

            // Parsing the XML text again checks that the tag written is exactly
            // "AddMSServersToASEServer".
            Assert.Equal("AddMSServersToASEServer", new Message(message.XmlMessage).MessageType);
            Assert.Equal(2, serverNameId);
            Assert.Equal(1, indexes[5]);
        }

        private static void AssertSite(Site expected, Site actual)
        {
            // Comparing object arrays makes one assertion show every mismatched field at once;
            // GroupList is compared separately as a sequence.
            Assert.Equal(new object[] { expected.Id, expected.MSSiteId, expected.Name, expected.DefaultGroupId, expected.DomainId },
                new object[] { actual.Id, actual.MSSiteId, actual.Name, actual.DefaultGroupId, actual.DomainId });
            Assert.Equal(expected.GroupList, actual.GroupList);
        }

        private static void AssertGroup(Group expected, Group actual)
        {
            Assert.Equal(new object[] { expected.Id, expected.Name, expected.Description, expected.Alias, expected.ProgramType, expected.DomainId },
                new object[] { actual.Id, actual.Name, actual.Description, actual.Alias, actual.ProgramType, actual.DomainId });
        }

        private static void AssertEmails(List<Email> expected, List<Email> actual, bool withIds)
        {
            // Each address becomes one "|"-joined line; string.Join writes nulls as empty text,
            // and the lines are compared in list order.
            Assert.Equal(expected.Select(e => string.Join("|", withIds ? e.Id : 0, e.EmailAddress, e.Description, e.Latitude, e.Longitude, e.CountryCode, e.LanguageCode, e.UserId, e.Edpr)),
                actual.Select(e => string.Join("|", withIds ? e.Id : 0, e.EmailAddress, e.Description, e.Latitude, e.Longitude, e.CountryCode, e.LanguageCode, e.UserId, e.Edpr)));
        }

        private static void AssertAccount(SmsAccount expected, SmsAccount actual)
        {
            Assert.Equal(new object[] { expected.Id, expected.Name, expected.Provider, expected.Parameters, expected.UserName, expected.Password, expected.From, expected.MaximumNumberOfSms, expected.Alias },
                new object[] { actual.Id, actual.Name, actual.Provider, actual.Parameters, actual.UserName, actual.Password, actual.From, actual.MaximumNumberOfSms, actual.Alias });
        }

        private static void AssertSmartphone(Smartphone expected, Smartphone actual)
        {
            // The time read back is converted to UTC before comparing; fields such as Longitude,
            // CountryCode and the push token are not compared.
            Assert.Equal(new object[] { expected.Id, expected.Latitude, expected.Radius, expected.Kind, expected.UniqueIdentifier, expected.DeviceName, expected.PushId, expected.LastTimeUpdated, expected.NumberOfFails, expected.SmartphoneAppName },
                new object[] { actual.Id, actual.Latitude, actual.Radius, actual.Kind, actual.UniqueIdentifier, actual.DeviceName, actual.PushId, actual.LastTimeUpdated.ToUniversalTime(), actual.NumberOfFails, actual.SmartphoneAppName });
        }

        private static void AssertSettings(ConfigurationSettings expected, ConfigurationSettings actual)
        {
            Assert.Equal(expected.DatabaseConnectionSettings.ConnectionString, actual.DatabaseConnectionSettings.ConnectionString);
            // The values are checked against literals rather than the fields of expected, so they
            // must match what the test set on the settings.
            Assert.Equal(new object[] { "ase1", 13001, 320, true, "GB" },
                new object[] { actual.GlobalSettings.ServerName, actual.GlobalSettings.GuiPort, actual.SmsConfigSettings.MaxCharsOfSmsMessage, actual.SmartphoneConfigSettings.Http2Enabled, actual.LanguageSettings.DefaultCountryCode });
        }
    }
}
