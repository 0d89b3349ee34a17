// The README's example, run by example/run.sh alert with Mono's csharp: through the communication
// library's client it gives the service started by start-service.sh a domain and site (as an AS does),
// an SMTP server, the e-mail settings of two languages, an SMS account, two e-mail addresses, two
// phone numbers, an Android phone, an iPhone and a Twitter account in the site's group, then sends an alert to the AS port and
// prints its status.
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Xml;
using Cylerio.ASE.CommunicationLibrary.Clients;
using Cylerio.ASE.CommunicationLibrary.MessageLibraries;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.DataModel.SocialMedia;
using Email = Cylerio.ASE.DataModel.Emails.Email;

Func<int, BaseInterfaceClient> Connect = port =>
{
    var client = new BaseInterfaceClient();
    client.Initialize(new[] { new IPEndPoint(IPAddress.Loopback, port) }, false, "example", 30000, true);
    client.Connect();
    return client;
};

var gui = Connect(13001).BaseOutgoingMessagesClient;
var domains = new DomainListChangedObject(ListChangedType.ItemAdded);
domains.DomainList.Add(new Domain(0, "Gemeente", 70));
gui.DomainListChanged(domains);
var sites = new SiteListChangedObject(ListChangedType.ItemAdded);
sites.AddSite(501, 70, "Haven");
gui.SiteListChanged(sites);
var groupId = int.Parse(((XmlElement)gui.GetGroupsByMsSiteIds(new List<int> { 501 }, ProgramType.AS).GetMessageElement().SelectSingleNode("Group/Id")).InnerText);

ConfigurationSettings settings;
ConfigurationMessageLibrary.GetGetConfigurationSettingsData(gui.GetConfigurationSettings(ConfigurationType.All).GetXmlReader(), out settings);
settings.SmartphoneConfigSettings.Http2Enabled = true;
gui.UpdateConfigurationSettings(settings);

var template = Path.GetFullPath("example/template.html");
var emailSettingsIds = new List<int>();
foreach (var language in new[] { "nl NL [Alarm]", "en GB [Alert]" }.Select(l => l.Split(' ')))
{
    var emailSettings = gui.CreateDomainEmailSettings(new DomainEmailSettings(0, language[0], language[1], language[0], new EmailSettings(), new EmailSettings(), new EmailSettings()));
    emailSettings.AlertEmailSettings.Template = template;
    emailSettings.AlertEmailSettings.SubjectPrefix = language[2];
    gui.UpdateDomainEmailSettings(emailSettings);
    emailSettingsIds.Add(emailSettings.Id);
}
var domain = gui.GetDomains(null).Single(d => d.MsgServerDomainId == 70);
domain.DomainEmailSettingsIdList = emailSettingsIds;
domain.DefaultDomainEmailSettingsId = emailSettingsIds[0];
gui.UpdateDomain(domain);

gui.CreateSmtpServer(new SmtpServer("127.0.0.1", 2525, false, null, null, "alerts@example.org", true, 0, null, "local", false));
List<SmsAccount> accounts;
SmsAccountMessageLibrary.GetSmsAccountData(gui.CreateSmsAccountWithDomain(new SmsAccount(0, "cm", ProviderType.CM,
    "<XML><customerid>7</customerid><url>http://127.0.0.1:8091/cm</url></XML>", "u", "p", "Gemeente", 100) { MsDomainId = 70 }).GetXmlReader(), out accounts);
gui.SetSmsAccountToDomain(accounts[0].Id, 70);

var key = Path.GetTempFileName();
Process.Start(new ProcessStartInfo("openssl", "genpkey -quiet -algorithm RSA -pkeyopt rsa_keygen_bits:2048 -out " + key) { UseShellExecute = false }).WaitForExit();
var serviceAccount = new Newtonsoft.Json.Linq.JObject
{
    ["type"] = "service_account", ["project_id"] = "ase-example", ["private_key_id"] = "k1", ["private_key"] = File.ReadAllText(key),
    ["client_email"] = "ase@ase-example.iam.gserviceaccount.com", ["client_id"] = "1", ["token_uri"] = "http://127.0.0.1:8092/token"
}.ToString();
var encryption = new EncryptionClass();
gui.CreateSmartphoneApp(new SmartphoneApp(0, null, "App", false, new byte[] { 1, 2, 3 }, "c.p12", encryption.EncryptString("pw"), "org.example.app", false, null, true,
    "org.example.app", true, true, null, encryption.EncryptString(serviceAccount)));
new WebClient().UploadString("http://127.0.0.1:8092/register", "{\"token\": \"fcm-example-device\"}");
gui.CreateSocialMediaApp(new SocialMediaApp { Name = "tw", UniqueAppName = "tw.app", TwitterConsumerKey = "ck", TwitterConsumerSecret = "cs" });

gui.AddEmailListToGroup(groupId, new List<Email>
{
    new Email(0, null, null, null, "nl", "NL", "nl", groupId, null, "piet@example.org", null, null),
    new Email(0, null, null, null, "gb", "GB", "en", groupId, null, "john@example.org", null, null)
});
gui.AddSmsListToGroup(groupId, new List<Sms>
{
    new Sms(0, null, null, null, null, "NL", "nl", groupId, null, "+31612345678", null, null),
    new Sms(0, null, null, null, null, "GB", "en", groupId, null, "+447700900123", null, null)
});
gui.AddSmartphoneListToGroups(new List<Smartphone>
{
    new Smartphone(0, null, null, null, null, "NL", "nl", SmartphoneKind.Android, "android-1", null, null, null, null, "fcm-example-device",
        DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, 0, "org.example.app", null),
    new Smartphone(0, null, null, null, null, "GB", "en", SmartphoneKind.Iphone, "iphone-1", null, null, null, null, new string('b', 64),
        DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, 0, "org.example.app", null)
}, new List<int> { groupId });
gui.AddSocialMediaAccountListToGroups(new List<SocialMediaAccount>
{
    new SocialMediaAccount(0, "tw-1", null, null, null, null, "NL", "nl", SocialMediaKind.Twitter, "{\"AccessToken\":\"at\",\"AccessTokenSecret\":\"ats\"}", DateTime.Now, "tw.app", null)
}, new List<int> { groupId });

var alert = Alert.Deserialize(XmlReader.Create("example/alert.xml"));
var alertServer = Connect(13002).BaseOutgoingMessagesClient;
Console.WriteLine(alertServer.SetAlert(alert));
System.Threading.Thread.Sleep(10000);
Console.WriteLine(alertServer.GetAlertStatus(alert.MessageId));
