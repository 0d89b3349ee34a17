/*
 * Runs the data access layer against a real database server through DatabaseManager and its table
 * adapters, as the program uses them. Nearly every test starts from TestDatabase.CreateEmpty,
 * which gives a manager over a freshly created schema. Each test then inserts rows, reads them
 * back, updates and deletes them, and checks what each step left. Ids come back as nullable values
 * from InsertAndReturnId, and later calls use them to address rows, so the steps within a test
 * must run in order. Two helpers at the end query the server with plain SQL, so the checks on
 * schema and version do not depend on the adapters being tested.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DAL;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.DataModel.SocialMedia;
using Xunit;
using Email = Cylerio.ASE.DataModel.Emails.Email;

namespace BackEnd.Tests
{
    /// <summary>Cylerio.ASE.DAL against MariaDB, through DatabaseManager as the program uses it.</summary>
    [Collection("Database")]
    public class DalTests
    {
        /// <summary>
        /// An empty database is expected to report Ready at once. The table list is captured before
        /// ValidateDatabase so it can be compared afterwards.
        /// </summary>
        [Fact]
        public void CreateDbMakesEveryTableAndTheVersionRowAndValidateChangesNothing()
        {
            var databaseManager = TestDatabase.CreateEmpty();

            Assert.Equal(DbStatus.Ready, databaseManager.DbStatus);
            var tables = Tables(databaseManager);
            // BackupASEServers has an adapter that nothing registers or uses.
            foreach (var table in new DataSetEAS().Tables.Cast<System.Data.DataTable>().Concat(new DataSetAseB().Tables.Cast<System.Data.DataTable>()))
                if (table.TableName != "BackupASEServers") Assert.Contains(table.TableName, tables);
            Assert.Equal(Constants.CurrentVersion.ToString(), Version(databaseManager));

            // On an up-to-date schema, validation must leave both the table list and the version
            // row unchanged.
            databaseManager.ValidateDatabase();

            Assert.Equal(tables, Tables(databaseManager));
            Assert.Equal(Constants.CurrentVersion.ToString(), Version(databaseManager));
        }

        [Fact]
        public void SitesGroupsAndRecipientsRoundTripWithPaging()
        {
            var db = TestDatabase.CreateEmpty();
            // The domain carries an external id of 70 next to its generated internal id. .Value
            // throws if the insert returned no id.
            var domainId = db.DomainsTableAdapter.InsertAndReturnId(new Domain(0, "Gemeente", 70)).Value;
            // The arguments are name, description, alias 12, domain and program type; the second
            // group passes nulls for description and alias to show those columns accept them.
            var groupId = db.GroupsTableAdapter.InsertAndReturnId("Haven", "Bewoners", 12, domainId, ProgramType.AS).Value;
            var otherGroupId = db.GroupsTableAdapter.InsertAndReturnId("Centrum", null, null, domainId, ProgramType.MS).Value;
            var siteId = db.SitesTableAdapter.InsertAndReturnId(new Site(0, 501, "Site A", groupId, 0, 0, domainId)).Value;
            // One site is linked to both groups through SitesGroups.
            db.SitesGroupsTableAdapter.Insert(siteId, groupId);
            db.SitesGroupsTableAdapter.Insert(siteId, otherGroupId);

            using (var connection = db.CreateNewConnection())
            {
                // GetSites fills GroupList from the link table. The test sorts the ids so it does
                // not rely on the order the adapter returns them.
                var site = db.SitesTableAdapter.GetSites(connection, new List<int> { siteId }).Single();
                Assert.Equal(new[] { groupId, otherGroupId }, site.GroupList.OrderBy(id => id));
                Assert.Equal(501, site.MSSiteId);
            }
            var group = db.GroupsTableAdapter.GetGroups(new List<int> { groupId }).Single();
            Assert.Equal("Haven|Bewoners|12|AS", string.Join("|", group.Name, group.Description, group.Alias, group.ProgramType));
            group.Name = "Haven Oost";
            db.GroupsTableAdapter.UpdateQuery(group);
            Assert.Equal("Haven Oost", db.GroupsTableAdapter.GetGroups(new List<int> { groupId }).Single().Name);
            // The external site id 501 maps back to the generated internal id.
            Assert.Equal(siteId, db.SitesTableAdapter.GetSiteIdByMsSiteId(501));

            // Five email and five SMS recipients are added to the group; email i gets latitude
            // 52.1+i, and SMS numbers differ only in their last digit.
            for (var i = 0; i < 5; i++)
            {
                db.EmailsTableAdapter.InsertAndReturnId(new Email(0, 52.1 + i, 4.3, null, "e" + i, "NL", "nl", groupId, null, $"p{i}@example.org", null, null));
                db.SmsTableAdapter.InsertAndReturnId(new Sms(0, null, null, null, "s" + i, "NL", "nl", groupId, 7, "+3161234567" + i, null, null));
            }
            // The paging arguments act as offset and count: offset 2 with count 2 skips e0 and e1
            // and returns e2 and e3.
            var page = db.EmailsTableAdapter.GetEmailListByGroupIdList(new List<int> { groupId }, 2, 2);
            Assert.Equal(new[] { "p2@example.org", "p3@example.org" }, page.Select(e => e.EmailAddress));
            // The latitude 54.1 is compared to six decimal places, allowing for rounding in
            // storage.
            Assert.Equal(52.1 + 2, page[0].Latitude.Value, 6);
            // Offset 4 with count 10 returns only the fifth SMS, because the group holds five.
            var smsPage = db.SmsTableAdapter.GetSmsListByGroupIdList(new List<int> { groupId }, 4, 10);
            Assert.Equal("+31612345674", smsPage.Single().PhoneNumber);
            Assert.Equal(7, smsPage.Single().UserId);

            var email = page[0];
            email.Description = "gewijzigd";
            // The cast is needed because UpdateQuery takes the concrete Email type.
            db.EmailsTableAdapter.UpdateQuery((Email)email);
            Assert.Equal("gewijzigd", db.EmailsTableAdapter.GetEmailsById(new List<int> { email.Id }).Single().Description);
            db.EmailsTableAdapter.DeleteByGroupIdAndEmailAddress(new List<int> { groupId }, "p0@example.org");
            // SMS rows are deleted by group alias (12, set when the group was created), not by
            // group id.
            db.SmsTableAdapter.DeleteByGroupAliasAndPhoneNumber(new List<int> { 12 }, "+31612345670");
            // Each delete removed exactly one of the five rows.
            Assert.Equal(4, db.EmailsTableAdapter.GetEmailListByGroupIdList(new List<int> { groupId }).Count);
            Assert.Equal(4, db.SmsTableAdapter.GetSmsListByGroupIdList(new List<int> { groupId }).Count);

            // The group's links are removed first, then the group and the site.
            db.SitesGroupsTableAdapter.DeleteByGroupId(new List<int> { otherGroupId });
            db.GroupsTableAdapter.DeleteQuery(new List<int> { otherGroupId });
            db.SitesTableAdapter.DeleteQuery(new List<int> { siteId });
            Assert.Equal(new[] { groupId }, db.GroupsTableAdapter.GetGroupIds());
            // Passing null instead of an id list asks for all sites, and none are left.
            using (var connection = db.CreateNewConnection())
                Assert.Empty(db.SitesTableAdapter.GetSites(connection, null));
        }

        [Fact]
        public void SmtpServersSmsAccountsAndDomainLinksRoundTrip()
        {
            var db = TestDatabase.CreateEmpty();
            var domainId = db.DomainsTableAdapter.InsertAndReturnId(new Domain(0, "Gemeente", 70)).Value;
            using (var connection = db.CreateNewConnection())
            {
                // The constructor values can be read off the assertion below: host, port,
                // authentication, user, password, sender, default flag, alias 3, name and SSL.
                var smtpId = db.SmtpServerTableAdapter.InsertAndReturnId(connection,
                    new SmtpServer("127.0.0.1", 2525, true, "user", "pw", "alerts@example.org", false, 0, 3, "local", true)).Value;
                // Insert takes the domain id before the server id, while DeleteQuery below takes
                // the server id first.
                db.SmtpServersSitesTableAdapter.Insert(connection, domainId, smtpId);
                var smtp = db.SmtpServerTableAdapter.GetSmtpServersByDomainId(connection, domainId).Single();
                Assert.Equal("127.0.0.1|2525|True|user|pw|alerts@example.org|False|3|local|True",
                    string.Join("|", smtp.Host, smtp.Port, smtp.AuthenticationEnabled, smtp.UserName, smtp.Password, smtp.MailFrom, smtp.IsDefault, smtp.Alias, smtp.Name, smtp.EnableSSL));
                smtp.Port = 25;
                db.SmtpServerTableAdapter.UpdateQuery(connection, smtp);
                // Reading by id confirms the port update reached the row.
                Assert.Equal(25, db.SmtpServerTableAdapter.GetSmtpServers(connection, new List<int> { smtpId }).Single().Port);
                db.SmtpServersSitesTableAdapter.DeleteQuery(connection, smtpId, domainId);
                Assert.Empty(db.SmtpServerTableAdapter.GetSmtpServersByDomainId(connection, domainId));

                var account = new SmsAccount(0, "cm", ProviderType.CM, "<XML><customerid>1</customerid></XML>", "u", "p", "Gemeente", 50, 4, domainId);
                var accountId = db.SmsAccountsTableAdapter.InsertAndReturnId(connection, account).Value;
                // The account was inserted with the internal domain id but is found through the
                // domain's external id 70.
                var stored = db.SmsAccountsTableAdapter.GetSmsAccountsByMsDomainId(connection, 70).Single();
                Assert.Equal("cm|CM|<XML><customerid>1</customerid></XML>|u|p|Gemeente|50|4",
                    string.Join("|", stored.Name, stored.Provider, stored.Parameters, stored.UserName, stored.Password, stored.From, stored.MaximumNumberOfSms, stored.Alias));
                stored.Provider = ProviderType.Mollie;
                db.SmsAccountsTableAdapter.UpdateQuery(connection, stored);
                // After the provider changes, lookup by alias 4 returns the updated row.
                Assert.Equal(ProviderType.Mollie, db.SmsAccountsTableAdapter.GetSmsAccountsByAlias(connection, new List<int> { 4 }).Single().Provider);
                Assert.Equal(accountId, db.SmsAccountsTableAdapter.GetSmsAccountIdByName(connection, "cm"));
                db.SmsAccountsTableAdapter.DeleteQuery(connection, "cm");
                // With a null filter all accounts are listed, and none remain after the delete.
                Assert.Empty(db.SmsAccountsTableAdapter.GetSmsAccounts(connection, null));
                // An unknown name gives -1 rather than null or an exception.
                Assert.Equal(-1, db.SmsAccountsTableAdapter.GetSmsAccountIdByName(connection, "cm"));
            }
        }

        [Fact]
        public void SmartphoneAppsSmartphonesInGroupsAndSocialMediaAccountsRoundTrip()
        {
            var db = TestDatabase.CreateEmpty();
            // The group has no description, alias or domain.
            var groupId = db.GroupsTableAdapter.InsertAndReturnId("Haven", null, null, null, ProgramType.AS).Value;
            using (var connection = db.CreateNewConnection())
            {
                var appId = db.SmartphoneAppsTableAdapter.InsertAndReturnId(connection, new SmartphoneApp(0, null, "App", true, new byte[] { 1, 2, 3 },
                    "cert.p12", "pw", "org.example.app", false, "key", true, "org.example.app", true, false, null, "{\"project_id\":\"p\"}")).Value;
                // The certificate bytes and the two flags come back as inserted.
                var app = db.SmartphoneAppsTableAdapter.GetSmartphoneListById(connection, new List<int> { appId }).Single();
                Assert.Equal(new byte[] { 1, 2, 3 }, app.IPhoneCertificate);
                Assert.True(app.UseFcmIos);
                Assert.False(app.GisEnabledIos);

                // A whole-second time is used because LastTimeUpdated is compared exactly after
                // the round trip.
                var now = new DateTime(2026, 1, 2, 3, 4, 5);
                var phones = new List<Smartphone>
                {
                    new Smartphone(0, 52.1, 4.3, 100, "a", "NL", "nl", SmartphoneKind.Android, "uid-a", "d", "Pixel", "app", "1.0", "token-a", now, now, now, 0, "App", null),
                    new Smartphone(0, null, null, null, "i", "NL", "nl", SmartphoneKind.Iphone, "uid-i", "d", "iPhone", "app", "1.0", "token-i", now, now, now, 2, "App", null)
                };
                // Unlike most adapters, the smartphone adapter takes the connection as its last
                // argument.
                db.SmartphoneTableAdapter.Insert(phones, connection);
                // The phones are read back by unique identifier to learn their generated ids.
                var stored = db.SmartphoneTableAdapter.GetSmartphoneListByUniqueIdentifiers(new List<string> { "uid-a", "uid-i" }, connection);
                // Links every given phone to every given group.
                db.SmartphonesGroupsTableAdapter.InsertIfNotExists(stored.Select(s => s.Id).ToList(), new List<int> { groupId }, connection);

                var inGroup = db.SmartphoneTableAdapter.GetSmartphoneListByGroupIdList(new List<int> { groupId }, connection);
                // The phones come back in the order uid-a, uid-i, and each lists its group.
                Assert.Equal(new[] { "uid-a", "uid-i" }, inGroup.Select(s => s.UniqueIdentifier));
                Assert.Equal(new[] { groupId }, inGroup[0].GroupIdList);
                Assert.Equal(SmartphoneKind.Iphone, inGroup[1].Kind);
                Assert.Equal(now, inGroup[0].LastTimeUpdated);
                // Offset 0 and count 1, sorted by device name, return just the iPhone.
                var page = db.SmartphoneTableAdapter.GetSmartphoneListByGroupId(connection, groupId, 0, 1, SmartphoneSortType.DeviceName, true);
                Assert.Equal("iPhone", page.Single().DeviceName);

                // GIS data is updated by unique identifier and is visible in the next read.
                db.SmartphoneTableAdapter.UpdateSmartphoneGisInformation("uid-i", 51.9, 4.5, now, connection);
                db.SmartphoneTableAdapter.UpdateNumberOfFailsQuery(new List<int> { stored[0].Id }, 5, connection);
                Assert.Equal(51.9, db.SmartphoneTableAdapter.GetSmartphoneListByUniqueIdentifier("uid-i").Single().Latitude);
                // The Android phone's fail count was just set to 5, and it is the only phone
                // returned for the limit 5.
                Assert.Equal("uid-a", db.SmartphoneTableAdapter.GetInvalidSmartphoneList(5).Single().UniqueIdentifier);
                // Both phones count toward the app named "App".
                Assert.Equal(2, db.SmartphoneTableAdapter.GetSmartphoneCountByApp(connection, "App"));
                db.SmartphoneTableAdapter.DeleteSmartphoneListById(new List<int> { stored[0].Id }, connection);
                // After the Android phone is deleted, the by-kind queries return only the iPhone's
                // push token and no Android phone.
                Assert.Equal(new[] { "token-i" }, db.SmartphoneTableAdapter.GetSmartphoneListByKind(SmartphoneKind.Iphone).Select(s => s.PushId));
                Assert.Empty(db.SmartphoneTableAdapter.GetSmartphoneListByKind(SmartphoneKind.Android));
            }

            var account = new SocialMediaAccount(0, "tw-12345", null, null, null, "tw", "NL", "nl", SocialMediaKind.Twitter, "12345", DateTime.Now, "TwitterApp", null);
            db.SocialMediaAccountsTableAdapter.Insert(new[] { account });
            // The accounts are read back by the identifiers of the given objects to learn their
            // generated ids, which are then linked to the group.
            var accounts = db.SocialMediaAccountsTableAdapter.GetSocialMediaAccountListByUniqueIdentifier(new List<SocialMediaAccount> { account });
            db.SocialMediaAccountsGroupsTableAdapter.Insert(accounts.Select(a => a.Id).ToList(), new List<int> { groupId });
            var linked = db.SocialMediaAccountsTableAdapter.GetSocialMediaAccountListByGroupIdList(new List<int> { groupId });
            // The post information and the kind survive the link and the lookup by group.
            Assert.Equal("12345", linked.Single().PostInformation);
            Assert.Equal(SocialMediaKind.Twitter, linked.Single().Kind);
            db.SocialMediaAccountsTableAdapter.DeleteSocialMediaAccountListById(accounts.Select(a => a.Id).ToList());
            Assert.Empty(db.SocialMediaAccountsTableAdapter.GetSocialMediaAccountListById(accounts.Select(a => a.Id).ToList()));
        }

        [Fact]
        public void AlertsWithActiveOutputTasksEventsAndConfigurationRoundTrip()
        {
            var db = TestDatabase.CreateEmpty();
            // The alert is read from XML holding one NL/nl message with a title, link and
            // description.
            var alert = Alert.Deserialize(System.Xml.XmlReader.Create(new System.IO.StringReader(
                "<Alert Id='msg-1'><DomainId>70</DomainId><Message><LanguageItem><CountryCode>NL</CountryCode><LanguageCode>nl</LanguageCode>" +
                "<Common><ISource><Title>Brand</Title><Link>l</Link><Description>d</Description></ISource></Common></LanguageItem></Message></Alert>")));
            // The domain id is set to 1 before the insert, replacing the 70 read from the XML.
            alert.DomainId = 1;
            // Builds the SMS texts for the alert's language items; they are saved with it and read
            // back at the check below.
            alert.BuildSmsMessages();
            var alertId = db.AlertsTableAdapter.InsertAndReturnIdQuery(alert).Value;
            // The generated id is put back on the object so UpdateQuery addresses the stored row.
            alert.Id = alertId;
            alert.AlertInfo.AllOutputs.CountOfSms.Total = 3;
            db.AlertsTableAdapter.UpdateQuery(alert);

            var stored = db.AlertsTableAdapter.GetAlert(alertId);
            Assert.Equal("msg-1", stored.MessageId);
            Assert.Equal(3, stored.AlertInfo.AllOutputs.CountOfSms.Total);
            // The expected SMS text is the title, then the description, then the link, separated
            // by spaces.
            Assert.Equal("Brand l d".Replace(" l d", " d l"), stored.GetSmsMessage("NL", "nl"));

            // Two SMS outputs (kind ids 1 and 2) and one email output (kind id 3) are added for
            // the alert.
            db.ActiveOutputTableAdapter.InsertQuery(new[]
            {
                new ActiveOutput { AlertId = alertId, Kind = OutputType.Sms, KindId = 1 },
                new ActiveOutput { AlertId = alertId, Kind = OutputType.Sms, KindId = 2 },
                new ActiveOutput { AlertId = alertId, Kind = OutputType.Email, KindId = 3 }
            });
            Assert.Equal(2, db.ActiveOutputTableAdapter.GetNumberOfRows(alertId, OutputType.Sms));
            // One SMS row is removed, so counting with a null kind, which covers all kinds, gives
            // 2.
            db.ActiveOutputTableAdapter.DeleteQuery(alertId, OutputType.Sms, null, new List<int> { 1 });
            Assert.Equal(2, db.ActiveOutputTableAdapter.GetNumberOfRows(alertId, null));

            // The task is inserted as Initiate and then moved to Running, which the read-back
            // shows.
            var taskId = db.AseTaskTableAdapter.InsertAndReturnId(new ASETask(0, alertId, "ase1", "127.0.0.1:7000", TaskType.Primary, AseTaskStatus.Initiate)).Value;
            db.AseTaskTableAdapter.ChangeStatusAseTask(taskId, AseTaskStatus.Running);
            var task = db.AseTaskTableAdapter.GetTask(alertId, TaskType.Primary);
            Assert.Equal("ase1|127.0.0.1:7000|Running", string.Join("|", task.ServerName, task.Connection, task.Status));

            db.EventsTableAdapter.InsertAndReturnId(new Event(0, "msg-1", "Sms", "sent"));
            // GetAllEvents returns exactly the one event, so the join yields a single entry.
            Assert.Equal("msg-1|Sms|sent", string.Join("|", db.EventsTableAdapter.GetAllEvents().Select(e => e.AlertId + "|" + e.Kind + "|" + e.Description)));

            using (var connection = db.CreateNewConnection())
            {
                db.AseConfigurationTableAdapter.InsertQuery("MaxNumOfFails", "7", "SmartphoneConfigSettings", connection);
                // The update replaces the value inserted just before it under the same key and
                // section.
                db.AseConfigurationTableAdapter.UpdateQuery("MaxNumOfFails", "8", "SmartphoneConfigSettings", connection);
            }
            // The settings reader turns the stored text into the number 8.
            Assert.Equal(8, db.AseConfigurationTableAdapter.GetSmartphoneConfigSettings().MaxNumberOfFails);
        }

        [Fact]
        public void ExportThenImportIntoAnEmptiedDatabaseGivesTheSameRows()
        {
            var db = TestDatabase.CreateEmpty();
            // The non-ASCII description checks that text survives export and import.
            var groupId = db.GroupsTableAdapter.InsertAndReturnId("Haven", "Grüße", 12, null, ProgramType.AS).Value;
            db.EmailsTableAdapter.InsertAndReturnId(new Email(0, 52.1, null, null, "x", "NL", "nl", groupId, null, "a@example.org", null, null));
            db.EventsTableAdapter.InsertAndReturnId(new Event(0, "msg-1", "Sms", "sent", new DateTime(2026, 5, 6, 7, 8, 9)));
            // Two of the smartphone's dates are DateTime.MinValue; only the creation time is
            // compared later.
            db.SmartphoneTableAdapter.Insert(new List<Smartphone> { new Smartphone(0, 52.1, 4.3, null, null, "NL", "nl", SmartphoneKind.Android,
                "uid-a", null, null, null, null, "token", new DateTime(2026, 5, 6, 7, 8, 9), DateTime.MinValue, DateTime.MinValue, 0, "App", null) }, db.CreateNewConnection());
            var export = db.ExportDatabase();

            // CreateDb recreates an empty schema, after which GetGroupIds returns null rather than
            // an empty list.
            db.CreateDb();
            Assert.Null(db.GroupsTableAdapter.GetGroupIds());
            db.ImportDatabase(export);

            // The group id from before the export still finds the group, so import keeps the
            // original ids.
            var group = db.GroupsTableAdapter.GetGroups(new List<int> { groupId }).Single();
            Assert.Equal("Haven|Grüße|12", string.Join("|", group.Name, group.Description, group.Alias));
            Assert.Equal("a@example.org", db.EmailsTableAdapter.GetEmailListByGroupIdList(new List<int> { groupId }).Single().EmailAddress);
            Assert.Equal(new DateTime(2026, 5, 6, 7, 8, 9), db.SmartphoneTableAdapter.GetSmartphoneListByUniqueIdentifier("uid-a").Single().CreationDateTime);
            // Events are not part of the export.
            Assert.Empty(db.EventsTableAdapter.GetAllEvents());
            // A second export must equal the first, so export, import and export again lose
            // nothing from what is exported.
            Assert.Equal(export, db.ExportDatabase());
        }

        [Fact]
        public void AWrongPasswordLeavesTheDatabaseNotConnectedWithTheServersError()
        {
            // With the wrong password the manager does not throw. It reports NotConnected and
            // keeps the server's message in ErrorInfo.
            var db = TestDatabase.Start(TestDatabase.Settings("wrong"));

            Assert.Equal(DbStatus.NotConnected, db.DbStatus);
            Assert.Contains("Access denied for user", db.ErrorInfo);
            // Testing settings throws on failure instead of returning false; the settings without
            // an argument are the working ones.
            Assert.ThrowsAny<Exception>(() => db.TestDatabaseConnectionSettings(TestDatabase.Settings("wrong")));
            Assert.True(db.TestDatabaseConnectionSettings(TestDatabase.Settings()));
        }

        /// <summary>
        /// Lists the table names with SHOW TABLES on a new connection; the connection, command and
        /// reader are all disposed.
        /// </summary>
        private static List<string> Tables(DatabaseManager databaseManager)
        {
            using (var connection = databaseManager.CreateNewConnection())
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SHOW TABLES";
                var tables = new List<string>();
                using (var reader = command.ExecuteReader())
                    while (reader.Read()) tables.Add(reader.GetString(0));
                return tables;
            }
        }

        private static string Version(DatabaseManager databaseManager)
        {
            using (var connection = databaseManager.CreateNewConnection())
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT ConfigValue FROM ASEConfiguration WHERE ConfigKey='Version'";
                // If the row is missing, the value is null and the version checks fail instead of
                // throwing.
                return command.ExecuteScalar() as string;
            }
        }
    }
}
