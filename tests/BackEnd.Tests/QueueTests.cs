/*
 * Tests the server's queue handling end to end against a fresh database and a RabbitMQ queue
 * private to each test instance. The constructor registers one domain and one site, then stores
 * queue settings whose eight rules turn message "type" (and "what") values into creating, updating
 * and deleting smartphones, SMS numbers and e-mail addresses in the site's two default groups. It
 * then starts QueueManager consuming before any test publishes. Publish sends JSON messages
 * followed by an end-marker e-mail and blocks until that marker reaches the database, so the
 * earlier messages count as handled by then. Dispose disconnects and puts back the culture that
 * was saved before the constructor changed it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.ServerCode;
using RabbitMQ.Client;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Cylerio.ASE.ServerCode QueueManager against the RabbitMQ broker that run-tests.sh starts (127.0.0.1, guest), as
    /// ServerApplication's timer calls it, in a culture that writes numbers with a comma.
    /// </summary>
    [Collection("Database")]
    public class QueueTests : IDisposable
    {
        /// <summary>
        /// A new queue name per instance keeps one run's messages away from another consumer.
        /// </summary>
        private readonly string _queueName = "ase-test-" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the culture from
        /// before the nl-NL switch (possibly null) for Dispose to restore.
        /// </summary>
        private readonly CultureInfo _culture = CultureInfo.DefaultThreadCurrentCulture;
        /// <summary>
        /// CreateFacade drops every table and makes a new work folder, so each test starts empty.
        /// </summary>
        private readonly Facade _facade = TestDatabase.CreateFacade();
        private readonly QueueManager _queueManager;
        private readonly List<int> _groups;

        public QueueTests()
        {
            // nl-NL writes decimals with a comma, so the checks on 2.5, 1.5 and 52.37 pass only if
            // the dot-written numbers are read without depending on the default culture of new
            // threads.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("nl-NL");
            _facade.HandleAsDomainListChanged(new List<Domain> { new Domain(0, "Gemeente", 70) }, null, null);
            _facade.HandleAsSiteListChanged(new List<Site> { new Site(0, 501, "Haven", 0, 0, 0, 70) }, null, null);
            // Creating the site produced its two default groups; both ids go into every
            // groupidlist, so for ids 3 and 4 the parameter reads "groupidlist=3,4".
            var site = _facade.GetSiteListByMsSiteIdList(new List<int> { 501 }).Single();
            _groups = new List<int> { site.DefaultGroupAsId, site.DefaultGroupMsId };
            var groups = string.Join(",", _groups);

            var settings = _facade.GetConfigurationSettings(ConfigurationType.All);
            settings.SmartphoneConfigSettings.MaxNumberOfLocationHistory = 5;
            // Rule 4's "or" accepts sms and sms2; rules 6 to 8 need type=delete and a matching
            // what. The unique identifier tag is mapped to "uid", which is why the messages carry
            // "uid".
            settings.QueueSettings = new QueueSettings
            {
                HostName = "127.0.0.1", UserName = "guest", Password = "guest", QueueName = _queueName,
                // Every tag is mapped; a blank name keeps the tag's own.
                Mapping = Newtonsoft.Json.JsonConvert.SerializeObject(typeof(QueueConstants).GetFields().Select(field => (string)field.GetValue(null))
                    .ToDictionary(tag => tag, tag => tag == QueueConstants.UniqueidentifierTag ? "uid" : "")),
                QueueRules = new List<QueueRule>
                {
                    Rule(1, "(type=phone)", "Smartphone_Create", "groupidlist=" + groups + ";radius=2.5"),
                    Rule(2, "(type=gis)", "Smartphone_UpdateGis", ""),
                    Rule(3, "(type=locations)", "Smartphone_LocationList", "radius=1.5"),
                    Rule(4, "(type=sms)or(type=sms2)", "Sms_Create", "groupidlist=" + groups),
                    Rule(5, "(type=email)", "Email_Create", "groupidlist=" + groups),
                    Rule(6, "(type=delete)and(what=phone)", "Smartphone_Delete", ""),
                    Rule(7, "(type=delete)and(what=sms)", "Sms_Delete", "groupidlist=" + groups),
                    Rule(8, "(type=delete)and(what=email)", "Email_Delete", "groupidlist=" + groups)
                }
            };
            // The settings must be stored before the QueueManager is built from this facade and
            // starts consuming.
            _facade.UpdateConfigurationSettings(settings);
            _queueManager = new QueueManager(_facade);
            // Messages are handled asynchronously after this call, which is why Publish waits.
            _queueManager.HandleMessagesFromQueue();
        }

        public void Dispose()
        {
            // The consumer stops before the culture is restored.
            _queueManager.Disconnect();
            CultureInfo.DefaultThreadCurrentCulture = _culture;
        }

        private static QueueRule Rule(int order, string conditions, string action, string parameters) =>
            new QueueRule { OrderNumber = order, Conditions = conditions, Action = action, Parameters = parameters };

        /// <summary>Publishes the messages, then one that marks their end, and waits for that one.</summary>
        private void Publish(params string[] messages)
        {
            // A fresh address per call keeps the wait from matching an earlier call's marker.
            var end = Guid.NewGuid().ToString("N") + "@example.org";
            var factory = new ConnectionFactory { HostName = "127.0.0.1", UserName = "guest", Password = "guest" };
            using (var connection = factory.CreateConnection())
            using (var channel = connection.CreateModel())
            {
                // The marker is published last on the same channel as the messages.
                foreach (var message in messages.Concat(new[] { "{\"type\": \"email\", \"emailaddress\": \"" + end + "\"}" }))
                    channel.BasicPublish("", _queueName, null, Encoding.UTF8.GetBytes(message));
            }

            // Fails the test if the marker is not in the groups' e-mail list within the 30 given
            // to WaitFor.
            Assert.True(LocalServers.WaitFor(() => Emails().Contains(end), 30));
        }

        /// <summary>
        /// Reads both groups together, so an address stored in each group appears twice.
        /// </summary>
        private List<string> Emails() => _facade.GetEmailListByGroupIdList(_groups, null, null).Select(email => email.EmailAddress).ToList();

        private long HistoryRows(int smartphoneId)
        {
            using (var connection = _facade.GlobalDataManager.DataBaseManager.CreateNewConnection())
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT COUNT(*) FROM SmartphoneLocationHistory WHERE SmartphoneId = @id";
                var parameter = command.CreateParameter();
                parameter.ParameterName = "@id";
                parameter.Value = smartphoneId;
                command.Parameters.Add(parameter);
                // Convert.ToInt64 accepts whatever numeric type the provider returns for COUNT(*).
                return Convert.ToInt64(command.ExecuteScalar());
            }
        }

        [Fact]
        public void QueueMessagesCreateUpdateAndDeleteSmartphonesAndRecipientsByTheirRules()
        {
            // Rule 1 creates the phone with radius 2.5 from its parameters and places it in both
            // groups.
            Publish(
                "{\"type\": \"phone\", \"uid\": \"dev-1\", \"kind\": \"Android\", \"pushid\": \"tok\", \"country\": \"NL\", \"language\": \"nl\", \"locationdatetime\": \"2026-03-01T13:45:00\"}");
            var phone = Assert.Single(_facade.GlobalDataManager.SmartphoneDataManager.GetSmartphoneListByUniqueIdentifier("dev-1"));
            Assert.Equal(2.5, phone.Radius);
            Assert.Equal(new DateTime(2026, 3, 1, 13, 45, 0), phone.LocationDateTime);

            Publish(
                "{\"type\": \"gis\", \"uid\": \"dev-1\", \"latitude\": \"52.37\", \"longitude\": \"4.89\"}",
                "{\"type\": \"locations\", \"uid\": \"dev-1\", \"locations\": [{\"latitude\": 51.5, \"longitude\": 4.25, \"name\": \"thuis\"}]}",
                "{\"type\": \"sms\", \"phonenumber\": \"+31612345678\", \"country\": \"NL\"}",
                "{\"type\": \"email\", \"emailaddress\": \"piet@example.org\"}",
                "{\"type\": \"unknown\", \"emailaddress\": \"nobody@example.org\"}");

            phone = _facade.GlobalDataManager.SmartphoneDataManager.GetSmartphoneListByUniqueIdentifier("dev-1").Single();
            // Invariant formatting keeps the Dutch comma out of the comparison.
            Assert.Equal("52.37 4.89", string.Format(CultureInfo.InvariantCulture, "{0} {1}", phone.Latitude, phone.Longitude));
            Assert.Equal(1, HistoryRows(phone.Id));
            var location = Assert.Single(_facade.GetGisInformationObjectListByKind(OutputType.Smartphone, new List<int> { phone.Id }));
            // Rule 3's radius of 1.5 applies to the single location from the list.
            Assert.Equal(1.5, location.Radius);
            Assert.All(_groups, group => Assert.Single(_facade.GetSmartphoneListByGroupIdList(new List<int> { group }, null, null, SmartphoneSortType.NoSort, true)));
            // One SMS message creates an entry in each of the two groups, hence 2; e-mail works
            // the same way.
            Assert.Equal(2, _facade.GetSmsListByGroupIdList(_groups, null, null).Count(sms => sms.PhoneNumber == "+31612345678"));
            Assert.Equal(2, Emails().Count(address => address == "piet@example.org"));
            // The "unknown" type matches no rule, so nothing is created.
            Assert.DoesNotContain("nobody@example.org", Emails());

            Publish(
                "{\"type\": \"delete\", \"what\": \"phone\", \"uid\": \"dev-1\"}",
                "{\"type\": \"delete\", \"what\": \"sms\", \"phonenumber\": \"+31612345678\"}",
                "{\"type\": \"delete\", \"what\": \"email\", \"emailaddress\": \"piet@example.org\"}");

            // The lookup may return null when nothing matches, so an empty list stands in for it.
            Assert.Empty(_facade.GlobalDataManager.SmartphoneDataManager.GetSmartphoneListByUniqueIdentifier("dev-1") ?? new List<Smartphone>());
            // The whole list is empty because the only SMS number was removed from both groups.
            Assert.Empty(_facade.GetSmsListByGroupIdList(_groups, null, null));
            Assert.DoesNotContain("piet@example.org", Emails());
        }
    }
}
