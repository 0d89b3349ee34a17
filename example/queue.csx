// The README's queue example, run by example/run.sh queue after example/run.sh alert: through the client it
// gives the service the queue settings (the broker of start-service.sh, queue "ase", every field under
// its own name) and a rule that makes an "sms" message an SMS recipient of site 501's AS group, then
// publishes such a message to the queue and, once the service's queue timer has read it, prints the
// group's SMS recipients.
using System.Net;
using System.Text;
using System.Xml;
using Cylerio.ASE.CommunicationLibrary.Clients;
using Cylerio.ASE.CommunicationLibrary.MessageLibraries;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.Alerts;
using RabbitMQ.Client;

var client = new BaseInterfaceClient();
client.Initialize(new[] { new IPEndPoint(IPAddress.Loopback, 13001) }, false, "example", 30000, true);
client.Connect();
var gui = client.BaseOutgoingMessagesClient;
var groupId = int.Parse(((XmlElement)gui.GetGroupsByMsSiteIds(new List<int> { 501 }, ProgramType.AS).GetMessageElement().SelectSingleNode("Group/Id")).InnerText);

ConfigurationSettings settings;
ConfigurationMessageLibrary.GetGetConfigurationSettingsData(gui.GetConfigurationSettings(ConfigurationType.All).GetXmlReader(), out settings);
settings.QueueSettings = new QueueSettings
{
    HostName = "127.0.0.1", UserName = "guest", Password = "guest", QueueName = "ase",
    Mapping = Newtonsoft.Json.JsonConvert.SerializeObject(typeof(QueueConstants).GetFields().ToDictionary(field => (string)field.GetValue(null), field => "")),
    QueueRules = new List<QueueRule> { new QueueRule { OrderNumber = 1, Conditions = "(type=sms)", Action = "Sms_Create", Parameters = "groupidlist=" + groupId } }
};
gui.UpdateConfigurationSettings(settings);

var factory = new ConnectionFactory { HostName = "127.0.0.1", UserName = "guest", Password = "guest" };
using (var connection = factory.CreateConnection())
using (var channel = connection.CreateModel())
{
    channel.QueueDeclare("ase", true, false, false, null);
    channel.BasicPublish("", "ase", null, Encoding.UTF8.GetBytes("{\"type\": \"sms\", \"phonenumber\": \"+31698765432\", \"country\": \"NL\", \"language\": \"nl\"}"));
}
System.Threading.Thread.Sleep(25000);
Console.WriteLine(gui.GetSmsByGroupIdList(new List<int> { groupId }, null, null).XmlMessage);
