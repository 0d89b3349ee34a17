/*
 * Exercises the server code through a Facade on a freshly emptied database, one test per area:
 * groups and sites, SMTP servers and SMS accounts, e-mail and SMS recipients, counts per area,
 * smartphones, social media and domain e-mail settings, and configuration with database export and
 * import. Each fact starts from NewFacadeWithSite, which drops every table, writes a new work
 * folder and initializes the database, so a test sees only the domain and sites it adds itself.
 * The Database collection keeps these tests from running at the same time as others on the same
 * database. The routing theory builds a SmartphoneManager directly and needs no database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.ASE.ServerCode;
using Cylerio.ASE.ServerCode.Smartphones;
using Xunit;
using Email = Cylerio.ASE.DataModel.Emails.Email;

namespace BackEnd.Tests
{
    /// <summary>Cylerio.ASE.ServerCode through a Facade after GlobalDataManager.InitializeDb, as the server uses it.</summary>
    [Collection("Database")]
    public class ServerTests
    {
        /// <summary>
        /// Adds domain 70 before site 501, whose last constructor argument is that MS domain id,
        /// then reads the site back by MS id so the caller gets its stored Id and group list
        /// instead of the zero-id object that was passed in.
        /// </summary>
        private static Facade NewFacadeWithSite(out Site site)
        {
            var facade = TestDatabase.CreateFacade();
            // The three lists are added, deleted and changed items, as the later calls in the
            // first test show; only the added list is given here.
            facade.HandleAsDomainListChanged(new List<Domain> { new Domain(0, "Gemeente", 70) }, null, null);
            facade.HandleAsSiteListChanged(new List<Site> { new Site(0, 501, "Haven", 0, 0, 0, 70) }, null, null);
            site = facade.GetSiteListByMsSiteIdList(new List<int> { 501 }).Single();
            return facade;
        }

        [Fact]
        public void InitializeDbCreatesTheTablesOfAnEmptyDatabaseAndSitesGetTheirGroups()
        {
            var facade = NewFacadeWithSite(out var site);

            // GetDbStatus reports success through its return value and the state through status;
            // after InitializeDb has created the tables of the empty database the state is Ready.
            Assert.True(facade.GetDbStatus(out var status, out var error));
            Assert.Equal(DbStatus.Ready, status);
            // A site is stored with three groups already; only the count is checked here.
            Assert.Equal(3, site.GroupList.Count);
            // DomainId holds the stored Id of the domain, not its MS id 70, so the test looks the
            // domain up to compare.
            Assert.Equal(facade.GetDomainByMsDomainId(70).Id, site.DomainId);
            // Passing MS site id 501 links the new group to that site, which shows only after the
            // site is read again, because the site object from the helper is not refreshed.
            var group = facade.CreateGroup(new Group(0, "Bewoners", "haven", 12, ProgramType.AS), 501);
            Assert.Contains(group.Id, facade.GetSiteListByMsSiteIdList(new List<int> { 501 }).Single().GroupList);
            Assert.Contains(facade.GetGroupsByMsSiteIds(new List<int> { 501 }, ProgramType.AS), g => g.Id == group.Id);
            // A group of two of the sites asked for comes once, with both sites.
            facade.HandleAsSiteListChanged(new List<Site> { new Site(0, 502, "Dorp", 0, 0, 0, 70) }, null, null);
            // Min picks a group of site 501 by lowest id, so the choice does not depend on the
            // order the groups come back in.
            var shared = facade.GetGroupsByMsSiteIds(new List<int> { 501 }, ProgramType.AS).Min(g => g.Id);
            Assert.True(facade.AddGroupToSiteByMsSiteId(502, shared));
            // Single fails if the shared group came once per site, so this checks that it is
            // merged into one entry whose MsSiteList holds 501 and 502 in that order.
            Assert.Equal(new[] { 501, 502 }, facade.GetGroupsByMsSiteIds(new List<int> { 501, 502 }, ProgramType.AS).Single(g => g.Id == shared).MsSiteList);

            group.Description = "oost";
            Assert.Equal("oost", facade.UpdateAndReturnGroup(group).Description);
            // Removing the group from the site only unlinks it; the group itself stays until
            // DeleteGroups, and GetGroups(null) lists every group.
            Assert.True(facade.RemoveGroupFromSiteByMsSiteId(501, group.Id));
            Assert.DoesNotContain(group.Id, facade.GetSites(new List<int> { site.Id }).Single().GroupList);
            facade.DeleteGroups(new List<int> { group.Id });
            Assert.DoesNotContain(facade.GetGroups(null), g => g.Id == group.Id);

            // A changed site is matched by its MS id 501 even though its Id is 0, and its name
            // replaces the stored one.
            facade.HandleAsSiteListChanged(null, null, new List<Site> { new Site(0, 501, "Haven Oost", 0, 0, 0, 70) });
            Assert.Equal("Haven Oost", facade.GetSites(new List<int> { site.Id }).Single().Name);
            // For a deleted site only the MS id matters here; the name is null and the domain is
            // 0, and the site is still found and removed.
            facade.HandleAsSiteListChanged(null, new List<Site> { new Site(0, 501, null, 0, 0, 0, 0) }, null);
            Assert.Empty(facade.GetSiteListByMsSiteIdList(new List<int> { 501 }));
        }

        [Fact]
        public void SmtpServersAndSmsAccountsAreLinkedToDomains()
        {
            var facade = NewFacadeWithSite(out _);
            var smtp = facade.CreateSmtpServer(new SmtpServer("127.0.0.1", 2525, false, null, null, "a@example.org", false, 0, 5, "local", false));

            // The server is linked by MS domain id 70, with the middle argument left null.
            Assert.True(facade.AddSmtpServerToDomain(smtp.Id, null, 70));
            Assert.Equal(new[] { smtp.Id }, facade.GetSmtpServersByMsDomainId(70).Select(s => s.Id));
            // After the link is removed the domain lists no SMTP server, while the server itself
            // is not deleted by this call.
            facade.RemoveSmtpServerFromDomain(smtp.Id, null, 70);
            Assert.Empty(facade.GetSmtpServersByMsDomainId(70));

            // The MsDomainId set in the initializer is what links the new account to domain 70, so
            // the lookup by MS domain id finds it.
            var account = facade.CreateSmsAccountWithDomain(new SmsAccount(0, "cm", ProviderType.CM, "<XML/>", "u", "p", "Gemeente", 50, 3) { MsDomainId = 70 });
            Assert.Equal("cm", facade.GetSmsAccountsByMsDomainId(70).Single().Name);
            account.Password = "q";
            Assert.Equal("q", facade.UpdateSmsAccount(account).Password);
            facade.DeleteSmsAccountByName("cm");
            // Reading a deleted account by name gives null rather than an exception.
            Assert.Null(facade.GetSmsAccountByName("cm"));
        }

        [Fact]
        public void RecipientsAreAddedConfirmedListedAndDeleted()
        {
            var facade = NewFacadeWithSite(out var site);
            // Alias 12 is what AddEmailToConfirm, AddSmsToConfirm and the delete-by-alias calls
            // below use to reach this group, not its Id.
            var group = facade.CreateGroup(new Group(0, "Bewoners", null, 12, ProgramType.AS), 501);

            // Addresses added to a group this way need no confirmation.
            facade.AddEmailListToGroup(group.Id, new List<Email> { new Email(0, null, null, null, "a", "NL", "nl", group.Id, null, "a@example.org", null, null) });
            // AddEmailToSite puts b into the default group of site 501, which
            // GetEmailListFromDefaultGroupByMsSiteId reads later.
            Assert.True(facade.AddEmailToSite("b@example.org", "b", 501));
            // The address waits for confirmation and is not yet a member of the group, as the next
            // line checks.
            Assert.True(facade.AddEmailToConfirm(12, new Email { EmailAddress = "c@example.org", Description = "c" }, 0, 0));
            Assert.Empty(facade.GetEmailListByGroupIdList(new List<int> { group.Id }, null, null).Where(e => e.EmailAddress == "c@example.org"));
            // The only pending confirmation is c, so the single guid in the table is the one to
            // confirm.
            Assert.True(facade.ConfirmEmail(ReadGuid(facade)));
            Assert.Equal(new[] { "a@example.org", "c@example.org" }, facade.GetEmailListByGroupIdList(new List<int> { group.Id }, null, null).Select(e => e.EmailAddress).OrderBy(a => a));
            Assert.Equal("b@example.org", facade.GetEmailListFromDefaultGroupByMsSiteId(501).Single().EmailAddress);
            facade.DeleteEmailByGroupAliasAndEmailAddress(new List<int> { 12 }, "a@example.org");
            Assert.True(facade.DeleteEmailBySiteId("b@example.org", 501));
            // Reading both the group and the site's default group and expecting a single address
            // proves that a and b were both removed and c stayed.
            Assert.Equal("c@example.org", facade.GetEmailListByGroupIdList(new List<int> { group.Id, site.DefaultGroupId }, null, null).Single().EmailAddress);

            Assert.True(facade.AddSmsToConfirm(12, new Sms { PhoneNumber = "+31612345678" }, "web", "BRAND", 0, 0));
            // A confirmation with the wrong keyword fails and leaves the request pending, so the
            // right keyword BRAND still confirms it.
            Assert.False(facade.ConfirmSms("+31612345678", "WATER", null, 0, 0));
            Assert.True(facade.ConfirmSms("+31612345678", "BRAND", null, 0, 0));
            Assert.True(facade.AddSmsToSite("+31687654321", "s", 501));
            // This read is paged from 0 with 10 rows, while the read after the delete passes
            // nulls.
            Assert.Equal("+31612345678", facade.GetSmsListByGroupIdList(new List<int> { group.Id }, 0, 10).Single().PhoneNumber);
            Assert.Equal("+31687654321", facade.GetSmsListFromDefaultGroupByMsSiteId(501).Single().PhoneNumber);
            facade.DeleteSmsByGroupAliasAndPhoneNumber(new List<int> { 12 }, "+31612345678", null, 0, 0);
            Assert.Empty(facade.GetSmsListByGroupIdList(new List<int> { group.Id }, null, null));

            // A list adds each new address once, and none that the group holds already.
            facade.AddEmailListToGroup(group.Id, new List<Email> { new Email { EmailAddress = "c@example.org" }, new Email { EmailAddress = "d@example.org" }, new Email { EmailAddress = "d@example.org" } });
            Assert.Equal(new[] { "c@example.org", "d@example.org" }, facade.GetEmailListByGroupIdList(new List<int> { group.Id }, null, null).Select(e => e.EmailAddress).OrderBy(a => a));
        }

        [Fact]
        public void TheRecipientsInAnAreaAreCountedOnceAtEachSiteOfTheirGroups()
        {
            var facade = NewFacadeWithSite(out _);
            facade.HandleAsSiteListChanged(new List<Site> { new Site(0, 502, "Dorp", 0, 0, 0, 70) }, null, null);
            // Each site gets its own group, whose alias equals the site's MS id, holding the same
            // address a.
            foreach (var msSiteId in new[] { 501, 502 })
            {
                var group = facade.CreateGroup(new Group(0, "Bewoners " + msSiteId, null, msSiteId, ProgramType.AS), msSiteId);
                facade.AddEmailListToGroup(group.Id, new List<Email> { new Email { EmailAddress = "a@example.org" } });
            }

            // With a default Gis the test expects an entry for each site of domain 70, counting
            // the address once at each site although it is stored in two groups.
            var counts = facade.GetNumberOfDevicesByGisInformation(70, new Gis(), ProgramType.AS);
            // The tuples are sorted so the assertion does not depend on the order the counts come
            // back in.
            Assert.Equal(new[] { (501, 1), (502, 1) }, counts.Select(count => (count.MsSiteId, count.EmailCount)).OrderBy(count => count));
        }

        [Fact]
        public void SmartphonesOfAnAppAreGroupedAndKeepTheirLocations()
        {
            var facade = NewFacadeWithSite(out var site);
            var app = facade.CreateSmartphoneApp(new SmartphoneApp(0, null, "App", false, null, null, null, "org.example", false, null, true, "org.example.app", true, true, null, null));
            var phone = new Smartphone(0, null, null, null, "tel", "NL", "nl", SmartphoneKind.Android, "uid-1", "d", "Pixel", "a", "1", "token-1",
                DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, 0, null, null);

            // The returned phone carries the stored Id that the GIS lookup below needs, and its
            // app name is the app's unique name.
            var stored = facade.AddSmartphoneToGroups(phone, app.UniqueAppName, new List<int> { site.DefaultGroupAsId });
            var locations = new LocationList();
            locations.AddLocation(52.1, 4.3, 250, "thuis");
            // Locations are stored by the phone's unique identifier, not by its Id.
            facade.UpdateSmartphoneGisInformation("uid-1", locations);

            Assert.Equal("org.example.app", stored.SmartphoneAppName);
            Assert.Equal(1, facade.GetSmartphoneCountByApp("org.example.app"));
            Assert.Equal("uid-1", facade.GetSmartphoneListByGroupIdList(new List<int> { site.DefaultGroupAsId }, null, null, SmartphoneSortType.NoSort, true).Single().UniqueIdentifier);
            var gis = facade.GetGisInformationObjectListByKind(OutputType.Smartphone, new List<int> { stored.Id }).Single();
            // Name, latitude and radius are joined into one string to compare them in a single
            // assertion; longitude is not checked.
            Assert.Equal("thuis|52.1|250", gis.Name + "|" + gis.Latitude + "|" + gis.Radius);

            var siteList = new SiteList();
            siteList.AddSite(501, "MS");
            // Giving the phone site 501 with MS moves it out of the site's AS default group into
            // its MS default group, as the next two assertions expect.
            facade.UpdateSmartphoneToSites(phone, app.UniqueAppName, siteList);
            Assert.Empty(facade.GetSmartphoneListByGroupIdList(new List<int> { site.DefaultGroupAsId }, null, null, SmartphoneSortType.NoSort, true));
            Assert.Single(facade.GetSmartphoneListByGroupIdList(new List<int> { site.DefaultGroupMsId }, null, null, SmartphoneSortType.NoSort, true));
            // Deleting by unique identifier returns true and drops the app's count back to 0.
            Assert.True(facade.DeleteSmartphone("uid-1"));
            Assert.Equal(0, facade.GetSmartphoneCountByApp("org.example.app"));
        }

        [Fact]
        public void SocialMediaAppsAndAccountsAndDomainEmailSettingsRoundTrip()
        {
            var facade = NewFacadeWithSite(out var site);
            var app = facade.CreateSocialMediaApp(new SocialMediaApp { Name = "tw", UniqueAppName = "tw.app", TwitterConsumerKey = "k", TwitterConsumerSecret = "s" });
            Assert.Equal("k", facade.GetSocialMediaAppByUniqueAppName("tw.app").TwitterConsumerKey);
            var account = new SocialMediaAccount(0, "tw-1", null, null, null, null, "NL", "nl", SocialMediaKind.Twitter, "{\"AccessToken\":\"t\"}", DateTime.Now, "tw.app", null);
            // The returned accounts carry their stored ids, which the removal below needs.
            var added = facade.AddSocialMediaAccountListToGroups(new List<SocialMediaAccount> { account }, new List<int> { site.DefaultGroupId });
            Assert.Equal("tw-1", facade.GetSocialMediaAccountListByGroupIdList(new List<int> { site.DefaultGroupId }, null, null).Single().UniqueIdentifier);
            // Removing accounts from a group leaves the app in place; the app is deleted
            // separately after that.
            facade.RemoveSocialMediaAccountListFromGroup(added.Select(a => a.Id).ToList(), site.DefaultGroupId);
            Assert.Empty(facade.GetSocialMediaAccountListByGroupIdList(new List<int> { site.DefaultGroupId }, null, null));
            facade.DeleteSocialMediaAppByUniqueAppName("tw.app");
            Assert.Null(facade.GetSocialMediaAppByUniqueAppName("tw.app"));

            // The first of the three EmailSettings is the one read back as AlertEmailSettings.
            var emailSettings = facade.CreateDomainEmailSettings(new DomainEmailSettings(0, "nl", "NL", "nl",
                new EmailSettings { Template = "alert.html", SubjectPrefix = "[Alarm]" }, new EmailSettings(), new EmailSettings()));
            emailSettings.AlertEmailSettings.SubjectPrefix = "[Brand]";
            // Only a nested property was changed, so reading it back shows that updates store the
            // nested settings too.
            facade.UpdateDomainEmailSettings(emailSettings);
            Assert.Equal("[Brand]", facade.GetDomainEmailSettingsList(new List<int> { emailSettings.Id }).Single().AlertEmailSettings.SubjectPrefix);
            facade.DeleteDomainEmailSettingsList(new List<int> { emailSettings.Id });
            Assert.Empty(facade.GetDomainEmailSettingsList(new List<int> { emailSettings.Id }));
        }

        [Fact]
        public void ConfigurationSettingsAreStoredAndTheDatabaseExportsAndImports()
        {
            var facade = NewFacadeWithSite(out _);
            // Reads every kind of setting, changes one value in each of three sections and saves
            // them all in one call.
            var settings = facade.GetConfigurationSettings(ConfigurationType.All);
            settings.SmsConfigSettings.MaxCharsOfSmsMessage = 320;
            settings.SmartphoneConfigSettings.MaxNumberOfFails = 4;
            settings.LanguageSettings.DefaultCountryCode = "GB";
            facade.UpdateConfigurationSettings(settings);

            var read = facade.GetConfigurationSettings(ConfigurationType.All);
            Assert.Equal(new object[] { 320, 4, "GB" }, new object[] { read.SmsConfigSettings.MaxCharsOfSmsMessage, read.SmartphoneConfigSettings.MaxNumberOfFails, read.LanguageSettings.DefaultCountryCode });
            // File reads config.xml, where CreateWorkFolder wrote the server name ase-test.
            Assert.Equal("ase-test", facade.GetConfigurationSettings(ConfigurationType.File).GlobalSettings.ServerName);
            // A save while another load reads config.xml leaves the file whole.
            using (new System.IO.StreamReader(System.IO.Path.Combine(Constants.WorkFolderPath, "config.xml")))
                facade.UpdateConfigurationSettings(settings);
            // Reading config.xml again after the save must still give the server name, so the save
            // did not cut the file short.
            Assert.Equal("ase-test", facade.GetConfigurationSettings(ConfigurationType.File).GlobalSettings.ServerName);

            var export = facade.ExportDatabase();
            // CreateDatabase empties the database, so site 501 is gone before the import.
            facade.CreateDatabase();
            Assert.Empty(facade.GetSiteListByMsSiteIdList(new List<int> { 501 }));
            facade.ImportDatabase(export);
            Assert.Single(facade.GetSiteListByMsSiteIdList(new List<int> { 501 }));
            // The SMS limit saved earlier, 320, is read back after the import.
            Assert.Equal(320, facade.GetConfigurationSettings(ConfigurationType.All).SmsConfigSettings.MaxCharsOfSmsMessage);
            // GetAseStatus returns XML text, so the test looks for the DbStatus element as a
            // string.
            Assert.Contains("<DbStatus>Ready</DbStatus>", facade.GetAseStatus(true));
        }

        /// <summary>
        /// Android goes to the Android manager; an iPhone goes there too when its app uses FCM for
        /// iOS, and to the iOs manager when HTTP/2 is enabled and FCM is not.
        /// </summary>
        [Theory]
        [InlineData(SmartphoneKind.Android, false, false, "Android")]
        [InlineData(SmartphoneKind.Iphone, true, false, "Android")]
        [InlineData(SmartphoneKind.Iphone, false, true, "iOs")]
        public void SmartphoneManagerRoutesAJobToTheManagerTheAppNames(SmartphoneKind kind, bool useFcmIos, bool http2Enabled, string managerKind)
        {
            var app = new SmartphoneApp(1, null, "App", useFcmIos, new byte[] { 1 }, "c.p12", null, "topic", false, null, true, "app", true, true, null, "not encrypted");
            var phone = new Smartphone(1, null, null, null, null, "NL", "nl", kind, "uid", null, null, null, null, new string('z', 64),
                DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, 0, "app", null);
            // The phone kind is given both to the phone and to the job.
            var job = new SmartphoneJob(1, new[] { phone }, 1, kind) { Message = "{\"data\":{\"body\":\"x\"}}" };
            var manager = new SmartphoneManager { SmartphoneConfigSettings = new SmartphoneConfigSettings { Http2Enabled = http2Enabled } };

            manager.AddSmartphoneJob(job, app);

            // The test expects the job to end with an error whose Kind names the manager that
            // handled it; WaitFor returns false if that does not happen in time.
            Assert.True(LocalServers.WaitFor(() => job.IsJobDone && job.ErrorList.Count > 0));
            Assert.Equal(1, job.DoneWithErrorListCount);
            Assert.Equal(managerKind, job.ErrorList.First().Kind);
            manager.Dispose();
        }

        /// <summary>
        /// Reads the guid straight from the confirmation table through a new connection from the
        /// facade's own database manager; ExecuteScalar gives the first column of the first row,
        /// which is enough while only one confirmation is pending.
        /// </summary>
        private static Guid ReadGuid(Facade facade)
        {
            using (var connection = facade.GlobalDataManager.DataBaseManager.CreateNewConnection())
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT EmailGuid FROM EmailConfirmations";
                return Guid.Parse((string)command.ExecuteScalar());
            }
        }
    }
}
