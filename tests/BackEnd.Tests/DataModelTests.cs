/*
 * Exercises the alert data model end to end: an alert parsed from XML builds e-mail, SMS and
 * smartphone messages per language, and a second copy rebuilt from the stored outputs must give
 * the same messages. Mail and SMS jobs are handed to their managers, which finish them in the
 * background, so each test polls until the job reports done before counting delivered and failed
 * recipients against a local SMTP or HTTP test server. Encryption round trips and GIS area
 * matching are checked on their own. Small factories at the end build accounts and recipients with
 * only the fields the tests read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Xml;
using Cylerio.ASE.CommonLibrary.Utilities;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.DataModel.Sms;
using Xunit;
using Email = Cylerio.ASE.DataModel.Emails.Email;

namespace BackEnd.Tests
{
    /// <summary>Jobs of Cylerio.ASE.DataModel.</summary>
    public class DataModelTests
    {
        /// <summary>
        /// One alert for site 11 with two language items: the NL item has only a Common source,
        /// while the GB item also has an Sms source. This difference drives the SMS results, so NL
        /// falls back to Common with its link appended and GB uses its own Sms title and
        /// description.
        /// </summary>
        private const string AlertXml =
            "<Alerts><Alert Id='alert-1'><DomainId>7</DomainId><SmsAccountId>3</SmsAccountId><SmsAccountFrom>Gemeente</SmsAccountFrom>" +
            "<Sites><Site Id='11'><E-mail Send='yes'/><Sms Send='yes'/><Smartphone Send='no'/><SocialMedia Send='no'/></Site></Sites>" +
            "<Message>" +
            "<LanguageItem><CountryCode>NL</CountryCode><LanguageCode>nl</LanguageCode>" +
            "<Common><ISource><Title><![CDATA[Brand]]></Title><Link>http://x.nl</Link><Description>Ramen dicht</Description></ISource></Common></LanguageItem>" +
            "<LanguageItem><CountryCode>GB</CountryCode><LanguageCode>en</LanguageCode>" +
            "<Common><ISource><Title>Fire</Title><Link>http://x.uk</Link><Description>Close windows</Description></ISource></Common>" +
            "<Sms><ISource><Title>Fire!</Title><Link></Link><Description>Stay in</Description></ISource></Sms></LanguageItem>" +
            "</Message>" +
            "<Gis><IncludeNoGis>true</IncludeNoGis><Area><Description>Haven</Description><Circle Latitude='52.1' Longitude='4.3' Radius='500'/></Area></Gis>" +
            "</Alert></Alerts>";

        /// <summary>
        /// Parses a fresh alert on each call, so the second copy in the first test starts with no
        /// built messages and has only what SetValues gives it.
        /// </summary>
        private static Alert ReadAlert()
        {
            return Alert.Deserialize(XmlReader.Create(new StringReader(AlertXml)));
        }

        [Fact]
        public void AlertXmlBuildsMessagesPerLanguageAndReadsThemBackFromItsOutputs()
        {
            // The template's ##title## and ##description## placeholders are filled per language,
            // so the GB body becomes "<h1>Fire</h1><p>Close windows</p>".
            var template = Path.GetTempFileName();
            File.WriteAllText(template, "<h1>##title##</h1><p>##description##</p>");
            // Settings are matched to language items by country and language code, and each adds
            // its own subject prefix, giving "[Alarm] Brand" for NL and "[Alert] Fire" for GB.
            var settings = new List<DomainEmailSettings>
            {
                new DomainEmailSettings(1, "nl", "NL", "nl", new EmailSettings { Template = template, SubjectPrefix = "[Alarm]" }, null, null),
                new DomainEmailSettings(2, "en", "GB", "en", new EmailSettings { Template = template, SubjectPrefix = "[Alert]" }, null, null)
            };
            var alert = ReadAlert();

            Assert.Equal("alert-1", alert.MessageId);
            Assert.Equal(7, alert.MsDomainId);
            Assert.Equal(3, alert.SmsAccountId);
            Assert.True(alert.AlertSiteList.Single().SendSms);
            Assert.Equal(500, alert.GisItem.AreaList.Single().Circle.Radius);
            Assert.Contains("Radius=\"500\"", alert.GisItemXml);

            // The outputs read further down (OutputEmail, OutputSms, OutputSmartphone) are
            // expected to exist only after these three builds have run.
            alert.BuildEmailMessages(settings, null, new ConfigurationSettings());
            alert.BuildSmsMessages();
            // With badge enabled and sound disabled, the iPhone payload expected below carries
            // "badge":1 and no sound key, while the Android payload holds only the body.
            alert.BuildSmartphoneMessages(new SmartphoneConfigSettings { DefaultBadgeEnabled = true, DefaultSoundEnabled = false });

            Assert.Equal("[Alarm] Brand", alert.GetEmailMessage("NL", "nl").Subject);
            Assert.Equal("<h1>Fire</h1><p>Close windows</p>", alert.GetEmailMessage("GB", "en").Body);
            Assert.Equal("Brand Ramen dicht http://x.nl", alert.GetSmsMessage("NL", "nl"));
            Assert.Equal("Fire! Stay in", alert.GetSmsMessage("GB", "en"));
            // Smartphone text joins title and description without the link, unlike the NL SMS
            // text.
            Assert.Equal("{\"aps\":{\"alert\":\"Brand Ramen dicht\",\"badge\":1}}", alert.GetSmartphoneMessage("NL", "nl", SmartphoneKind.Iphone));
            Assert.Equal("{\"data\":{\"body\":\"Fire Close windows\"}}", alert.GetSmartphoneMessage("GB", "en", SmartphoneKind.Android));
            Assert.True(alert.HasSmartphoneOutput(SmartphoneKind.Android));
            // A language the alert lacks gives nothing, so the sender falls back to its default one.
            Assert.Null(alert.GetEmailMessage("DE", "de"));
            Assert.Null(alert.GetSmsMessage("DE", "de"));
            Assert.Null(alert.GetSmartphoneMessage("DE", "de", SmartphoneKind.Iphone));

            // As the database gives it back: the outputs are parsed into the language items.
            var stored = ReadAlert();
            // No Build call is made on the stored copy; its messages must come from the outputs
            // passed in here.
            stored.SetValues(5, 2, alert.MessageId, new AlertInfo { Status = AlertStatus.Running }, alert.XmlSource,
                alert.OutputSms, alert.OutputEmail, alert.OutputSmartphone, alert.GisItemXml, 3, "Gemeente");
            Assert.Equal("<h1>Brand</h1><p>Ramen dicht</p>", stored.GetEmailMessage("NL", "nl").Body);
            Assert.Equal("[Alert] Fire", stored.GetEmailMessage("GB", "en").Subject);
            Assert.Equal("Fire! Stay in", stored.GetSmsMessage("GB", "en"));
            Assert.Equal(alert.GetSmartphoneMessage("GB", "en", SmartphoneKind.Iphone), stored.GetSmartphoneMessage("GB", "en", SmartphoneKind.Iphone));
            Assert.Equal("Running", AlertMessageBase.GetStatusString(stored.Status));
        }

        [Fact]
        public void AlertRecordsAnErrorForALanguageThatGivesNoMessage()
        {
            // The only language item has neither a Common nor an Sms source, so there is no text
            // to build an SMS from.
            var alert = Alert.Deserialize(XmlReader.Create(new StringReader(
                "<Alert Id='a2'><Message><LanguageItem><CountryCode>NL</CountryCode><LanguageCode>nl</LanguageCode></LanguageItem></Message></Alert>")));
            var errors = new List<string>();
            // Errors come only through ErrorEvent, so the handler must be attached before the
            // build runs.
            alert.ErrorEvent += (sender, e) => errors.Add(e.Error.Kind + ": " + e.Error.Message);

            alert.BuildSmsMessages();

            Assert.Null(alert.GetSmsMessage("NL", "nl"));
            // The error's Kind is expected to print as "Sms", naming the channel that failed.
            Assert.Contains(errors, error => error.StartsWith("Sms: Message could not be created"));
        }

        [Fact]
        public void SmtpServerDeliversTheJobsMailAndFinishesTheJob()
        {
            using (var smtp = new SmtpTestServer())
            {
                // The local test server's port receives the mail, with the sender address given
                // here.
                var server = new SmtpServer("127.0.0.1", smtp.Port, false, null, null, "alerts@example.org", true, 1, null, "local");
                server.Set(2, 100, 10, 100, 3);
                // Four recipients, one of them not a valid address; the body holds a non-ASCII
                // character and is marked as HTML.
                var job = new EmailJob(new MailMessage { Subject = "Brand", Body = "<p>Ramen dicht é</p>", IsBodyHtml = true }, 1,
                    new IEmail[] { NewEmail(1, "a@example.org"), NewEmail(2, "b@example.org"), NewEmail(3, "c@example.org"), NewEmail(4, "not an address") }, 3);

                // The manager returns before delivery finishes, which is why every result below is
                // waited for.
                new MassEmailManager().AddEmailJob(job, new List<SmtpServer> { server });

                Assert.True(LocalServers.WaitFor(() => job.IsJobDone));
                // Three valid addresses count as done and the invalid one as done with error, so 3
                // + 1 covers all four recipients.
                Assert.Equal(3, job.DoneListCount);
                Assert.Equal(1, job.DoneWithErrorListCount);
                // Job completion and the server's record of mails are checked separately; the
                // three good addresses are expected spread over exactly two delivered mails.
                Assert.True(LocalServers.WaitFor(() => smtp.Mails().Count == 2));
                var mails = string.Join("\n", smtp.Mails());
                foreach (var address in new[] { "a@example.org", "b@example.org", "c@example.org" }) Assert.Contains(address, mails);
                // The sender address is expected in the recorded mail as an X-MailFrom line.
                Assert.Contains("X-MailFrom: alerts@example.org", mails);
                Assert.Contains("Brand", mails);
            }
        }

        [Fact]
        public void SmtpServerFinishesTheJobWithErrorsWhenTheServerRefuses()
        {
            // Nothing listens on a free port, so every connection attempt is refused.
            var server = new SmtpServer("127.0.0.1", LocalServers.FreePort(), false, null, null, "alerts@example.org", true, 2, null, "down");
            server.Set(10, 100, 10, 20, 5);
            var job = new EmailJob(new MailMessage { Subject = "s", Body = "b" }, 2, new IEmail[] { NewEmail(1, "a@example.org"), NewEmail(2, "b@example.org") }, 2);

            new MassEmailManager().AddEmailJob(job, new List<SmtpServer> { server });

            Assert.True(LocalServers.WaitFor(() => job.IsJobDone));
            // With no delivery possible, both recipients end in the error count and at least one
            // error entry is kept.
            Assert.Equal(0, job.DoneListCount);
            Assert.Equal(2, job.DoneWithErrorListCount);
            Assert.NotEmpty(job.ErrorList);
            // IsValid gives a non-null value for a server without a host and null for the usable
            // one on the next line.
            Assert.NotNull(new SmtpServer(null, 25, false, null, null, "x@y.z", false, 3, null, "no host").IsValid);
            Assert.Null(server.IsValid);
        }

        [Fact]
        public void EncryptionClassRoundTripsStringsAndFiles()
        {
            var encryption = new EncryptionClass();
            // The ciphertext must differ from the plain text and still decrypt back to it exactly.
            var encrypted = encryption.EncryptString("<XML><customerid>42</customerid></XML>");
            var file = Path.GetTempFileName();
            // The file round trip must keep non-ASCII characters intact.
            encryption.EncryptToFile(file, "Grüße");

            Assert.NotEqual("<XML><customerid>42</customerid></XML>", encrypted);
            Assert.Equal("<XML><customerid>42</customerid></XML>", encryption.DecryptString(encrypted));
            Assert.Equal("Grüße", encryption.DecryptFromFile(file));
        }

        /// <summary>
        /// Each row is a position, its own optional radius in metres, and whether it reaches any of
        /// the three areas. For example, 52.106 lies about 667 m from the centre, 167 m outside the
        /// 500 m circle, so it misses alone but matches with a 200 m radius. A null coordinate
        /// never matches, even with a large radius.
        /// </summary>
        [Theory]
        [InlineData(52.1000, 4.3000, null, true)]     // the circle's centre
        [InlineData(52.1040, 4.3000, null, true)]     // about 445 m north, in the 500 m circle
        [InlineData(52.1060, 4.3000, null, false)]    // about 667 m north
        [InlineData(52.1060, 4.3000, 200.0, true)]    // ...but its own 200 m radius reaches the circle
        [InlineData(52.2050, 4.4050, null, true)]     // inside the square
        [InlineData(52.2050, 4.4120, null, false)]    // east of the square, about 680 m from its edge
        [InlineData(52.2050, 4.4120, 700.0, true)]
        [InlineData(52.3000, 4.5000, 1.0, true)]      // on the point area
        [InlineData(52.3000, 4.5010, 50.0, false)]    // about 68 m from the point area
        [InlineData(null, 4.3000, 1000.0, false)]
        public void GisHelperMatchesPositionsOnCirclePolygonAndPointAreas(double? latitude, double? longitude, double? radius, bool expected)
        {
            var gis = new Gis();
            var circle = (Area)gis.CreateArea("circle");
            circle.SetCircle(52.1, 4.3, 500);
            var square = (Area)gis.CreateArea("square");
            // The corners run in order around a square from 52.2 to 52.21 latitude and 4.4 to 4.41
            // longitude.
            square.AddPolygonCoordinate(52.2, 4.4);
            square.AddPolygonCoordinate(52.21, 4.4);
            square.AddPolygonCoordinate(52.21, 4.41);
            square.AddPolygonCoordinate(52.2, 4.41);
            var point = (Area)gis.CreateArea("point");
            point.SetPoint(52.3, 4.5);

            // All three areas are passed together, so a position matches if it reaches any one of
            // them.
            Assert.Equal(expected, GisHelper.MatchGisInformation(latitude, longitude, radius, new List<Area> { circle, square, point }));
        }

        [Fact]
        public void SmsAccountSendsThroughTheCmGatewayGivenByItsUrlParameter()
        {
            using (var gateway = new HttpTestServer())
            {
                var account = NewCmAccount(1, gateway.Url);
                // Three numbers, the last not a phone number, so two are sent and one counts as
                // failed.
                var job = new SmsJob("Brand in de haven", 1, new ISms[] { NewSms(1, "+31612345678"), NewSms(2, "0612345679"), NewSms(3, "12ab") }, 3);

                new SmsManager().AddSmsJob(job, account);

                Assert.True(LocalServers.WaitFor(() => job.IsJobDone));
                Assert.Equal(2, job.DoneListCount);
                Assert.Equal(1, job.DoneWithErrorListCount);
                var request = new XmlDocument();
                // Both valid numbers are expected in a single gateway request, which is why Single
                // is used.
                request.LoadXml(gateway.Bodies.Single());
                Assert.Equal("42", request.SelectSingleNode("/MESSAGES/CUSTOMER/@ID").Value);
                Assert.Equal("secret", request.SelectSingleNode("/MESSAGES/USER/@PASSWORD").Value);
                // Sender and body are both cut to eleven characters, the same number given as
                // Set's third argument: "Gemeente Testdorp" becomes "Gemeente Te" and "Brand in de
                // haven" becomes "Brand in de".
                Assert.Equal("Gemeente Te", request.SelectSingleNode("/MESSAGES/MSG/FROM").InnerText);
                Assert.Equal("Brand in de", request.SelectSingleNode("/MESSAGES/MSG/BODY").InnerText);
                Assert.Equal(new[] { "+31612345678", "0612345679" }, request.SelectNodes("/MESSAGES/MSG/TO").Cast<XmlNode>().Select(n => n.InnerText));
            }
        }

        [Fact]
        public void SmsAccountCountsAGatewayErrorReplyAsFailed()
        {
            // The gateway answers with an error line instead of accepting the request.
            using (var gateway = new HttpTestServer { Reply = body => "ERROR: invalid customer" })
            {
                var job = new SmsJob("x", 2, new ISms[] { NewSms(1, "+31612345678"), NewSms(2, "+31612345679") }, 3);

                new SmsManager().AddSmsJob(job, NewCmAccount(2, gateway.Url));

                Assert.True(LocalServers.WaitFor(() => job.IsJobDone));
                Assert.Equal(0, job.DoneListCount);
                Assert.Equal(2, job.DoneWithErrorListCount);
                // One error entry covers both numbers, since both went in the one rejected
                // request.
                Assert.Contains("ERROR: invalid customer", job.ErrorList.Single().Message);
            }
        }

        private static SmsAccount NewCmAccount(int id, string url)
        {
            // The settings XML supplies the customer id and gateway URL, while user name and
            // password come from the constructor arguments.
            var account = new SmsAccount(id, "cm", ProviderType.CM, $"<XML><customerid>42</customerid><url>{url}</url></XML>",
                "user", "secret", "Gemeente Testdorp", 100);
            account.Set(10, 100, 11, new NetworkSettings());
            return account;
        }

        private static Email NewEmail(int id, string address)
        {
            // Only id, country, language, the integer 1 and the address are set; NL/nl matches the
            // alert's language items.
            return new Email(id, null, null, null, null, "NL", "nl", 1, null, address, null, null);
        }

        private static Sms NewSms(int id, string number)
        {
            return new Sms(id, null, null, null, null, "NL", "nl", 1, null, number, null, null);
        }
    }
}
