using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using Cylerio.ASE.CommunicationLibrary.MessageLibraries;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.ASE.ServerCode;
using Newtonsoft.Json.Linq;
using Xunit;
using Email = Cylerio.ASE.DataModel.Emails.Email;

namespace BackEnd.Tests
{
    /// <summary>
    /// An alert through Facade.TriggerAlertMessageBase to the stand-ins of stubs/ and a real SMTP
    /// server.
    /// </summary>
    [Collection("Database")]
    public class AlertTests : IDisposable
    {
        private const string AndroidToken = "fcm-known-device";
        /// <summary>
        /// A 64-character token ('b' repeated); TwoDirectPushes... adds a second one of 'c', so
        /// sorting by token puts iphone-1 first.
        /// </summary>
        private static readonly string IphoneToken = new string('b', 64);
        private readonly SmtpTestServer _smtp = new SmtpTestServer();
        private readonly StandInServer _sms = new StandInServer("sms-gateway/sms_gateway.py");
        private readonly StandInServer _fcm = new StandInServer("fcm/fcm_server.py", AndroidToken);
        private readonly StandInServer _social = new StandInServer("social/social_server.py");
        /// <summary>
        /// A temp file that the tests read as one JSON line per APNs push, with the fields token,
        /// mode and payload.
        /// </summary>
        private readonly string _apnsLog = Path.GetTempFileName();

        public AlertTests()
        {
            Environment.SetEnvironmentVariable("FCM_BASE_URL", _fcm.Url);
            Environment.SetEnvironmentVariable("TWITTER_API_URL", _social.Url);
            Environment.SetEnvironmentVariable("APNS_STANDIN_LOG", _apnsLog);
        }

        public void Dispose()
        {
            _smtp.Dispose();
            _sms.Dispose();
            _fcm.Dispose();
            _social.Dispose();
        }

        /// <summary>
        /// Both language items (NL/nl and GB/en) carry the same TwitterId. With withSites false the
        /// Sites element is empty, so AnAlertWithoutRecipientsFinishesToo gets an alert that
        /// reaches no one.
        /// </summary>
        private static string AlertXml(string id, bool withSites) =>
            $"<Alert Id='{id}'><DomainId>70</DomainId><Sites>" +
            (withSites ? "<Site Id='501'><E-mail Send='yes'/><Sms Send='yes'/><Smartphone Send='yes'/><SocialMedia Send='yes'/></Site>" : "") +
            "</Sites><Message>" +
            "<LanguageItem><CountryCode>NL</CountryCode><LanguageCode>nl</LanguageCode><Common><ISource><Title>Brand</Title><Link>http://x.nl</Link><Description>Ramen dicht</Description></ISource></Common>" +
            "<SocialMedia><TwitterId>1234567890</TwitterId></SocialMedia></LanguageItem>" +
            "<LanguageItem><CountryCode>GB</CountryCode><LanguageCode>en</LanguageCode><Common><ISource><Title>Fire</Title><Link>http://x.uk</Link><Description>Close windows</Description></ISource></Common>" +
            "<SocialMedia><TwitterId>1234567890</TwitterId></SocialMedia></LanguageItem>" +
            "</Message></Alert>";

        /// <summary>The alert as the AS sends it, with its domain found as the server finds it.</summary>
        private static Alert ReadAlert(Facade facade, string xml)
        {
            var alert = Alert.Deserialize(XmlReader.Create(new StringReader(xml)));
            // The id from the XML (70) is only the key for the lookup; DomainId is replaced with
            // the Id of the stored domain that SetUp created.
            alert.DomainId = facade.GetDomainByMsDomainId(alert.MsDomainId).Id;
            return alert;
        }

        /// <summary>
        /// A domain and site whose AS group holds two e-mail addresses, two numbers, three
        /// smartphones (one Android token unknown to FCM) and a Twitter account.
        /// </summary>
        private Facade SetUp()
        {
            var facade = TestDatabase.CreateFacade();
            // The Id is 0 and the ms id is 70; 70 must match the DomainId in AlertXml and the SMS
            // account's MsDomainId.
            facade.HandleAsDomainListChanged(new List<Domain> { new Domain(0, "Gemeente", 70) }, null, null);
            var domain = facade.GetDomainByMsDomainId(70);
            // Site 501 of domain 70 matches the Site Id in AlertXml; all recipients below go into
            // its DefaultGroupAsId.
            facade.HandleAsSiteListChanged(new List<Site> { new Site(0, 501, "Haven", 0, 0, 0, 70) }, null, null);
            var group = facade.GetSiteListByMsSiteIdList(new List<int> { 501 }).Single().DefaultGroupAsId;

            var settings = facade.GetConfigurationSettings(ConfigurationType.All);
            settings.SmartphoneConfigSettings.Http2Enabled = true;
            settings.LanguageSettings.DefaultCountryCode = "NL";
            settings.LanguageSettings.DefaultLanguageCode = "nl";
            facade.UpdateConfigurationSettings(settings);

            var template = Path.GetTempFileName();
            File.WriteAllText(template, "<h1>##title##</h1><p>##description##</p>");
            // The nl settings carry the prefix "[Alarm]" and the en settings "[Alert]". The first
            // test expects subjects "[Alarm] Brand" for piet (NL) and "[Alert] Fire" for john
            // (GB), each followed by the title of that language item.
            var nl = facade.CreateDomainEmailSettings(new DomainEmailSettings(0, "nl", "NL", "nl", new EmailSettings { Template = template, SubjectPrefix = "[Alarm]" }, new EmailSettings(), new EmailSettings()));
            var gb = facade.CreateDomainEmailSettings(new DomainEmailSettings(0, "en", "GB", "en", new EmailSettings { Template = template, SubjectPrefix = "[Alert]" }, new EmailSettings(), new EmailSettings()));
            foreach (var emailSettings in new[] { nl, gb })
            {
                emailSettings.AlertEmailSettings.Template = template;
                emailSettings.AlertEmailSettings.SubjectPrefix = emailSettings == nl ? "[Alarm]" : "[Alert]";
                facade.UpdateDomainEmailSettings(emailSettings);
            }

            domain.DomainEmailSettingsIdList = new List<int> { nl.Id, gb.Id };
            // Both settings are linked to the domain, with nl as the default.
            domain.DefaultDomainEmailSettingsId = nl.Id;
            facade.UpdateDomain(domain);

            // The SMTP server is the local test server on its own port, so every mail can be read
            // back through _smtp.Mails().
            facade.CreateSmtpServer(new SmtpServer("127.0.0.1", _smtp.Port, false, null, null, "alerts@example.org", true, 0, null, "local", false));
            var account = facade.CreateSmsAccountWithDomain(new SmsAccount(0, "cm", ProviderType.CM, $"<XML><customerid>7</customerid><url>{_sms.Url}/cm</url></XML>", "u", "p", "Gemeente", 100) { MsDomainId = 70 });
            facade.SetSmsAccountToDomain(account.Id, 70);

            var encryption = new EncryptionClass();
            facade.CreateSmartphoneApp(new SmartphoneApp(0, null, "App", false, new byte[] { 1, 2, 3 }, "c.p12", encryption.EncryptString("pw"), "org.example.app", false, null, true, "org.example.app", true, true, null,
                encryption.EncryptString(ServiceAccountJson(_fcm.Url))));
            // The stub signs with the consumer key "ck", which the first test reads back as
            // consumer_key.
            facade.CreateSocialMediaApp(new SocialMediaApp { Name = "tw", UniqueAppName = "tw.app", TwitterConsumerKey = "ck", TwitterConsumerSecret = "cs" });

            facade.AddEmailListToGroup(group, new List<Email>
            {
                new Email(0, null, null, null, "nl", "NL", "nl", group, null, "piet@example.org", null, null),
                new Email(0, null, null, null, "gb", "GB", "en", group, null, "john@example.org", null, null)
            });
            facade.AddSmsListToGroup(group, new List<Sms>
            {
                new Sms(0, null, null, null, null, "NL", "nl", group, null, "+31612345678", null, null),
                new Sms(0, null, null, null, null, "GB", "en", group, null, "+447700900123", null, null)
            });
            // Two Android phones, one with the known and one with an unknown FCM token, and one
            // iPhone (GB/en).
            facade.AddSmartphoneListToGroups(new List<Smartphone>
            {
                Phone("android-1", SmartphoneKind.Android, AndroidToken, "NL", "nl"),
                Phone("android-2", SmartphoneKind.Android, "fcm-unknown-device", "NL", "nl"),
                Phone("iphone-1", SmartphoneKind.Iphone, IphoneToken, "GB", "en")
            }, new List<int> { group });
            facade.AddSocialMediaAccountListToGroups(new List<SocialMediaAccount>
            {
                new SocialMediaAccount(0, "tw-1", null, null, null, null, "NL", "nl", SocialMediaKind.Twitter, "{\"AccessToken\":\"at\",\"AccessTokenSecret\":\"ats\"}", DateTime.Now, "tw.app", null)
            }, new List<int> { group });
            return facade;
        }

        private static Smartphone Phone(string uid, SmartphoneKind kind, string token, string country, string language) =>
            new Smartphone(0, null, null, null, null, country, language, kind, uid, null, null, null, null, token, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, 0, "org.example.app", null);

        private static string ServiceAccountJson(string fcmUrl)
        {
            var key = Path.GetTempFileName();
            // A fresh 2048-bit RSA key is made on each call, which needs openssl on the PATH.
            // WaitForExit ensures the file is written before it is read.
            Process.Start(new ProcessStartInfo("openssl", $"genpkey -algorithm RSA -pkeyopt rsa_keygen_bits:2048 -out {key}") { UseShellExecute = false }).WaitForExit();
            return new JObject
            {
                ["type"] = "service_account", ["project_id"] = "ase-test", ["private_key_id"] = "k1", ["private_key"] = File.ReadAllText(key),
                ["client_email"] = "ase@ase-test.iam.gserviceaccount.com", ["client_id"] = "1", ["token_uri"] = fcmUrl + "/token"
            }.ToString();
        }

        private static Event WaitForFinish(Facade facade, string messageId)
        {
            Event finished = null;
            // The lambda stores the matching event in finished as it polls, so the event that
            // ended the wait is returned. Its Description holds counts such as "Emails: Total: 2,
            // Send: 2, Failed: 0". The wait gives up after LocalServers.WaitFor's limit of 120,
            // and the test then fails.
            Assert.True(LocalServers.WaitFor(() => (finished = facade.GetEvents(null).FirstOrDefault(e => e.AlertId == messageId && e.Description.StartsWith("Alert Finished"))) != null, 120));
            return finished;
        }

        [Fact]
        public void AnAlertReachesEmailSmsSmartphonesAndTwitter()
        {
            var facade = SetUp();

            facade.TriggerAlertMessageBase(ReadAlert(facade, AlertXml("alert-1", true)));
            WaitForFinish(facade, "alert-1");

            var mails = string.Join("\n", _smtp.Mails());
            Assert.Equal(2, _smtp.Mails().Count);
            Assert.Contains("X-RcptTo: piet@example.org", mails);
            Assert.Contains("[Alarm] Brand", mails);
            Assert.Contains("[Alert] Fire", mails);
            // The lines are sorted before comparing so that the send order does not matter;
            // "+31..." sorts before "+44...".
            Assert.Equal(new[] { "+31612345678|Brand Ramen dicht http://x.nl", "+447700900123|Fire Close windows http://x.uk" },
                _sms.Lines().Select(l => JObject.Parse(l)).Select(j => j["to"] + "|" + j["body"]).OrderBy(s => s));
            Assert.Equal(AndroidToken, (string)JObject.Parse(_fcm.Lines().Single())["message"]["token"]);
            Assert.Equal(IphoneToken, (string)JObject.Parse(File.ReadAllLines(_apnsLog).Single())["token"]);
            var retweet = JObject.Parse(_social.Lines().Single());
            // The retweeted id is the TwitterId from AlertXml; "ck" comes from the SocialMediaApp
            // and "at" from the account. One retweet is expected.
            Assert.Equal("1234567890|ck|at", retweet["id"] + "|" + retweet["consumer_key"] + "|" + retweet["token"]);

            var outputs = facade.GetAlert("alert-1").AlertInfo.AllOutputs;
            // Each pair is sent/failed for emails, SMS, Android, iPhone and Twitter in that order;
            // "1/1" for Android is one delivery to the known token and one failure for the unknown
            // one.
            Assert.Equal("2/0 2/0 1/1 1/0 1/0", $"{outputs.CountOfEmails.Send}/{outputs.CountOfEmails.Failed} {outputs.CountOfSms.Send}/{outputs.CountOfSms.Failed} " +
                $"{outputs.CountOfAndroids.Send}/{outputs.CountOfAndroids.Failed} {outputs.CountOfIphones.Send}/{outputs.CountOfIphones.Failed} {outputs.CountOfTwitter.Send}/{outputs.CountOfTwitter.Failed}");
            // The failed push to android-2 is expected to leave its NumberOfFails at 1.
            Assert.Equal(1, facade.GetSmartphoneListByGroupIdList(new List<int> { facade.GetSiteListByMsSiteIdList(new List<int> { 501 }).Single().DefaultGroupAsId }, null, null, SmartphoneSortType.NoSort, true)
                .Single(s => s.UniqueIdentifier == "android-2").NumberOfFails);
        }

        [Fact]
        public void AnEmailMessageMadeWithAddLanguageItemReachesTheSitesAddressesWithItsPlainBody()
        {
            var facade = SetUp();
            var made = new EmailMessage("mail-1", 501, ProgramType.AS);
            made.AddLanguageItem("NL", "nl", "Nieuwsbrief", "<p>Ramen dicht</p>");

            EmailMessage message;
            // The made message goes through AlertMessageLibrary's create and parse, so the message
            // that is triggered is the one read back from the message XML. DomainId is set after
            // parsing.
            AlertMessageLibrary.GetCreateEmailMessageData(AlertMessageLibrary.CreateEmailMessageMessage("as", "1", made).GetXmlReader(), out message);
            message.DomainId = facade.GetDomainByMsDomainId(70).Id;
            facade.TriggerAlertMessageBase(message);

            Assert.Contains("Emails: Total: 2, Send: 2, Failed: 0", WaitForFinish(facade, "mail-1").Description);
            // Each of the two mails is expected to carry exactly the HTML given to
            // AddLanguageItem, with no template around it.
            Assert.All(_smtp.Mails(), mail => Assert.Equal("<p>Ramen dicht</p>", Body(mail)));
        }

        [Fact]
        public void AMessageOfKindEmailAndItsPreviewUseTheDefaultTemplateOfTheDomainsEmailSettings()
        {
            var facade = SetUp();
            var group = facade.GetSiteListByMsSiteIdList(new List<int> { 501 }).Single().DefaultGroupMsId;
            facade.AddEmailListToGroup(group, new List<Email> { new Email(0, null, null, null, "ms", "NL", "nl", group, null, "ms@example.org", null, null) });
            var message = new Message(70, "message-1", 501, MessageType.Email) { DomainId = facade.GetDomainByMsDomainId(70).Id };
            var item = message.CreateLanguageItem("NL", "nl");
            item.AddItem(item.CreateItem("Brand", "http://x.nl", "Ramen dicht", "2026-12-13T10:00:00"));
            message.AddLanguageItem(item);

            // CreatePreview gives a file URI. The preview is expected to contain "<h2>Brand</h2>",
            // not the "<h1>" of SetUp's alert template.
            Assert.Contains("<h2>Brand</h2>", File.ReadAllText(new Uri(facade.CreatePreview(message)).LocalPath));
            facade.TriggerAlertMessageBase(message);

            Assert.Contains("Emails: Total: 1, Send: 1, Failed: 0", WaitForFinish(facade, "message-1").Description);
            Assert.Contains("<a href=\"http://x.nl\">http://x.nl</a>", Body(_smtp.Mails().Single()));
        }

        [Fact]
        public void TwoDirectPushesToTwoIphonesReachTheApnsHelperEachWithItsOwnPayloadAndMode()
        {
            var facade = SetUp();
            var otherToken = new string('c', 64);
            facade.AddSmartphoneListToGroups(new List<Smartphone> { Phone("iphone-2", SmartphoneKind.Iphone, otherToken, "NL", "nl") },
                new List<int> { facade.GetSiteListByMsSiteIdList(new List<int> { 501 }).Single().DefaultGroupAsId });

            // The third argument selects the mode that the assertion below expects: false gives
            // "development" and true gives "production".
            facade.SendPushNotification("iphone-1", "{\"aps\":{\"alert\":\"een\"}}", false);
            facade.SendPushNotification("iphone-2", "{\"aps\":{\"alert\":\"twee\"}}", true);

            // The wait lasts until both pushes appear in the log, whatever order they arrive in.
            // The lines are then sorted so the 'b' token comes before the 'c' token.
            Assert.True(LocalServers.WaitFor(() => File.ReadAllLines(_apnsLog).Length == 2));
            Assert.Equal(new[] { IphoneToken + " development een", otherToken + " production twee" },
                File.ReadAllLines(_apnsLog).Select(JObject.Parse).Select(j => $"{j["token"]} {j["mode"]} {JObject.Parse((string)j["payload"])["aps"]["alert"]}").OrderBy(line => line));
        }

        /// <summary>The body of a mail, which the SMTP client sends base64 encoded.</summary>
        private static string Body(string mail) => System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(mail.Substring(mail.IndexOf("\n\n") + 2)));

        [Fact]
        public void AnAlertWithoutRecipientsFinishesToo()
        {
            var facade = SetUp();

            // The finished event is still expected, with all e-mail counts at zero and no mail
            // sent.
            facade.TriggerAlertMessageBase(ReadAlert(facade, AlertXml("alert-2", false)));

            Assert.Contains("Emails: Total: 0, Send: 0, Failed: 0", WaitForFinish(facade, "alert-2").Description);
            Assert.Empty(_smtp.Mails());
        }
    }
}
