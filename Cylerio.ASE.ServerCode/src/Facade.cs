/*
 * Serves every request of the server interface by passing it to the data managers held in one
 * GlobalDataManager, or to the e-mail and SMS managers the facade owns. Most members are one-line
 * pass-throughs. The members with logic turn MS site and domain ids into local ones, fill
 * confirmation mails and SMS from templates and queue them, post the site list to MS servers, and
 * run alerts. Each alert manager sits in a lock-guarded list from its creation until its finished
 * event, when it is removed and disposed. Each read of ConfigurationSettings calls GetAllSettings
 * again, so methods that need several values copy it to a local first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.CommunicationLibrary.MessageLibraries;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.ASE.ServerCode.DataManagers;
using Cylerio.ASE.ServerCode.Redundancy;
using Cylerio.ASE.ServerCode.Smartphones;
using Cylerio.ASE.ServerCode.Social_Media;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;
using Cylerio.CommonLibrary.Parsers;
using Email = Cylerio.ASE.DataModel.Emails.Email;
using Message = Cylerio.ASE.DataModel.Alerts.Message;

namespace Cylerio.ASE.ServerCode
{
    /// <summary>
    /// The server side of IFacade: every request of the manager, the alert servers and the
    /// website is done here through the data managers, the DatabaseManager and the alert
    /// managers. Creating one is cheap and starts nothing; GlobalDataManager.InitializeDb connects
    /// it to the database.
    /// </summary>
    public class Facade : IFacade
    {
        /// <summary>
        /// Alert managers that are sending or watching an alert. AddAlertManager adds to this list
        /// and Finish removes from it, always under _syncObject. StartBackupTask checks it so that
        /// an alert already present is skipped. TriggerAlertMessageBase adds without that check.
        /// </summary>
        private readonly List<IAlertManager> _alertManagers = new List<IAlertManager>();
        /// <summary>
        /// Guards _alertManagers. The lazy creation of SocialMediaManager inside AddAlertManager
        /// also happens under this lock when called from the alert methods.
        /// </summary>
        private readonly object _syncObject = new object();

        /// <summary>
        /// Builds the data managers and the mail and SMS managers but opens no database connection.
        /// It also relays the configuration manager's reconnect event, so listeners subscribe to
        /// the facade only.
        /// </summary>
        public Facade()
        {
            GlobalDataManager = new GlobalDataManager();
            EmailManager = new MassEmailManager();
            SmsManager = new SmsManager();
            // The lambda replaces the sender with the facade and passes the event args through
            // unchanged, so subscribers never see the configuration data manager itself.
            GlobalDataManager.AseConfigurationDataManager.ReconnectToDatabase += (sender, e) => ReconnectToDatabase?.Invoke(this, e);
        }

        /// <summary>
        /// The facade never raises this event directly; it fires only through the relay set up in
        /// the constructor.
        /// </summary>
        public event EventHandler ReconnectToDatabase;

        /// <summary>Connects again to the database that the settings now name.</summary>
        public void DoUpdate() => GlobalDataManager.InitializeDb();

        /// <summary>
        /// Raised only from SendIpEndPointsChanged, so listeners learn of an endpoint change only
        /// when that method is called after a settings update.
        /// </summary>
        public event EventHandler IpEndPointsChanged;

        /// <summary>
        /// Holds every data manager and the DataBaseManager. It is created once in the constructor
        /// and never replaced, so the getter-only property is the single source for all database
        /// work here.
        /// </summary>
        public GlobalDataManager GlobalDataManager { get; }

        public MassEmailManager EmailManager { get; }

        public SmsManager SmsManager { get; }

        /// <summary>
        /// Shared by the alerts this facade starts; made from the settings when nobody set one.
        /// </summary>
        public SocialMediaManager SocialMediaManager { get; set; }

        /// <summary>
        /// Each get merges file and database settings again through GetAllSettings. Code that reads
        /// several values keeps the result in a local, so all of them come from one snapshot.
        /// </summary>
        public ConfigurationSettings ConfigurationSettings => GetConfigurationSettings(ConfigurationType.All);

        /// <summary>
        /// A shortcut used by the configuration and status methods below.
        /// </summary>
        private AseConfigurationDataManager AseConfigurationDataManager => GlobalDataManager.AseConfigurationDataManager;

        /// <summary>
        /// Disposes only the two managers made in the constructor. Alert managers in _alertManagers
        /// and the SocialMediaManager are not touched here; alert managers end through Finish.
        /// </summary>
        public void Dispose()
        {
            EmailManager.Dispose();
            SmsManager.Dispose();
        }

        /// <summary>
        /// Raises IpEndPointsChanged when a settings update changed the server's endpoints.
        /// </summary>
        public void SendIpEndPointsChanged()
        {
            // The flag is set by the configuration data manager when an update changed the
            // endpoints.
            if (AseConfigurationDataManager.IpEndPointsChanged)
            {
                // The flag is cleared before the event is raised. A second call without a new
                // change therefore raises nothing.
                AseConfigurationDataManager.IpEndPointsChanged = false;
                IpEndPointsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        #region Alerts

        /// <summary>
        /// Stores the alert and starts sending it; the alert manager is kept until it finishes.
        /// </summary>
        public void TriggerAlertMessageBase(AlertMessageBase alert)
        {
            // When the data manager gives back no stored alert, the alert passed in is used
            // instead, so sending still starts.
            var storedAlert = GlobalDataManager.AlertDataManager.CreateOrGetAlert(alert);
            AlertManager alertManager;
            // The lock covers only the list change. The start below runs outside it, so a slow
            // start does not block other requests or Finish, which takes the same lock.
            lock (_syncObject)
            {
                alertManager = AddAlertManager(storedAlert ?? alert);
            }

            // The manager is started only after it is registered. An alert that finishes at once
            // is then already in the list, and Finish can remove and dispose it.
            alertManager.StartNewAlert();
        }

        /// <summary>
        /// On a backup server: watches the alert whose status its primary reported, and takes it
        /// over when the primary stops; an alert that this server already runs or watches is left.
        /// </summary>
        public void StartBackupTask(string messageId)
        {
            // An unknown message id makes the call return silently; nothing is watched and nothing
            // is raised.
            var alert = GlobalDataManager.AlertDataManager.GetAlertByMessageId(messageId);
            if (alert == null)
            {
                return;
            }

            AlertManager alertManager;
            lock (_syncObject)
            {
                // The check and the add share one lock. Two status reports for the same alert
                // arriving together can therefore create only one manager.
                if (_alertManagers.Any(manager => manager.AlertId == alert.Id))
                {
                    return;
                }

                alertManager = AddAlertManager(alert);
            }

            // Runs outside the lock for the same reason as StartNewAlert in
            // TriggerAlertMessageBase.
            alertManager.StartBackupTask();
        }

        /// <summary>
        /// Builds the e-mail of the message for its domain and writes its first language to a file
        /// in Previews beside the configuration; gives that file's address.
        /// </summary>
        public string CreatePreview(Message message)
        {
            // One snapshot of the settings serves both the build and the language lookup below.
            var settings = ConfigurationSettings;
            AlertHelper.BuildEmailMessages(GlobalDataManager.DomainDataManager.GetDomain(message.DomainId), message, settings, GlobalDataManager);
            // Parsing runs after the e-mail output is built and before any per-language lookup, so
            // the lookups see the output that was just built.
            message.ParseOutputs();
            // The default country and language from the settings are tried first.
            var mailMessage = message.GetEmailMessage(settings.LanguageSettings.DefaultCountryCode, settings.LanguageSettings.DefaultLanguageCode);
            if (mailMessage == null)
            {
                // Fallback when the default pair has no message: the built output is parsed as XML
                // and its first LanguageItem element is taken. An empty output yields no document
                // and so no item. Malformed XML throws from LoadXml.
                var first = XmlDocumentOf(message.OutputEmail)?.GetElementsByTagName("LanguageItem").Cast<XmlElement>().FirstOrDefault();
                // The element indexer returns the first child with that name, or null. A missing
                // CountryCode or LanguageCode child passes null as that code.
                mailMessage = first == null ? null : message.GetEmailMessage(first["CountryCode"]?.InnerText, first["LanguageCode"]?.InnerText);
            }

            if (mailMessage == null)
            {
                // No language produced a message, so no file is written and the caller gets null.
                return null;
            }

            var folder = Path.Combine(Constants.WorkFolderPath, "Previews");
            // CreateDirectory does nothing when the folder already exists, so every preview can
            // call it.
            Directory.CreateDirectory(folder);
            // A new GUID names each file, so previews never overwrite one another. Nothing in this
            // class deletes them, so they accumulate in the folder.
            var path = Path.GetFullPath(Path.Combine(folder, Guid.NewGuid() + ".html"));
            File.WriteAllText(path, mailMessage.Body, Encoding.UTF8);
            return new Uri(path).AbsoluteUri;
        }

        public AlertMessageBase GetAlert(string messageId) => GlobalDataManager.AlertDataManager.GetAlertByMessageId(messageId);

        public string GetMessageInfo(string id, OutputType outputType) => GlobalDataManager.AlertDataManager.GetMessageInfo(id, outputType);

        /// <summary>
        /// Always returns true. A failure in the data manager reaches the caller only as an
        /// exception. The other bool-returning delete and update methods here that end in "return
        /// true" follow the same pattern.
        /// </summary>
        public bool DeleteAllAlerts()
        {
            GlobalDataManager.AlertDataManager.DeleteAllAlerts();
            return true;
        }

        public void AddGisInformationToAlert(string alertMessageId, string gisInformationXml) =>
            GlobalDataManager.AlertDataManager.AddGisInformationToAlert(alertMessageId, gisInformationXml);

        public List<Event> GetEvents(IList<int> eventIdList) => GlobalDataManager.EventDataManager.GetEvents(eventIdList);

        public bool DeleteAllEvents()
        {
            GlobalDataManager.EventDataManager.DeleteAllEvents();
            return true;
        }

        #endregion

        #region Sites, domains and the AS site lists

        public List<Site> GetSites(IList<int> siteIdList) => GlobalDataManager.SiteDataManager.GetSites(siteIdList);

        public List<Site> GetSiteListByMsSiteIdList(List<int> msSiteIdList) => GlobalDataManager.SiteDataManager.GetSiteListByMsSiteIdList(msSiteIdList);

        /// <summary>
        /// Wraps the single domain id in a list, because the data manager looks sites up by a list
        /// of local domain ids.
        /// </summary>
        public List<Site> GetSiteListByDomainId(int domainId) => GlobalDataManager.SiteDataManager.GetSitesByDomainId(new List<int> { domainId });

        public void UpdateSite(Site site) => GlobalDataManager.SiteDataManager.UpdateSite(site);

        public List<Site> GetAvailableSites(int groupId) => GlobalDataManager.SiteDataManager.GetAvailableSites(groupId);

        public Domain GetDomainByMsDomainId(int msDomainId) => GlobalDataManager.DomainDataManager.GetDomainByMsDomainId(msDomainId);

        public List<Domain> GetDomains(IList<int> list) => GlobalDataManager.DomainDataManager.GetDomains(list);

        public Domain UpdateDomain(Domain domain) => GlobalDataManager.DomainDataManager.UpdateDomain(domain);

        /// <summary>
        /// Passes the current merged settings along with the GIS query.
        /// </summary>
        public List<SiteDeviceCount> GetNumberOfDevicesByGisInformation(int msDomainId, Gis gis, ProgramType programType) =>
            GlobalDataManager.DomainDataManager.GetNumberOfDevicesByGisInformation(msDomainId, gis, programType, ConfigurationSettings);

        /// <summary>
        /// Applies a change of the AS's site list, in the order the message gives them: added sites
        /// get their three default groups, removed ones are deleted, changed ones updated.
        /// </summary>
        public void HandleAsSiteListChanged(List<Site> addedSites, List<Site> removedSites, List<Site> changedSites)
        {
            // The three passes below run in this order: add, then remove, then change. A site both
            // added and removed in one message therefore ends up removed. A site both removed and
            // changed is no longer found by the change pass.
            var siteDataManager = GlobalDataManager.SiteDataManager;
            // The AS names its own (MS) domain id; a site stores the id of that domain here.
            foreach (var site in (addedSites ?? new List<Site>()).Concat(changedSites ?? new List<Site>()))
            {
                // This needs the local domain to exist already, so a domain list change should be
                // applied before a site list change that refers to it.
                var domain = GlobalDataManager.DomainDataManager.GetDomainByMsDomainId(site.DomainId);
                // A site whose MS domain has no local domain keeps the MS id unchanged. For
                // example, MS domain 7 stored as local domain 3 gives the site DomainId 3. The
                // incoming Site objects themselves are changed.
                site.DomainId = domain?.Id ?? site.DomainId;
            }

            foreach (var site in addedSites ?? new List<Site>())
            {
                // An added site whose MS id is already stored is skipped, so a repeated message
                // creates no second site and no extra groups. A site without an MS id is always
                // created.
                if (site.MSSiteId != null && siteDataManager.GetSiteByMsSiteId(site.MSSiteId.Value) != null)
                {
                    continue;
                }

                // The three groups are created before the site, so the site row is stored with
                // their ids already set.
                site.DefaultGroupId = CreateDefaultGroup("Default Group Of ", site, ProgramType.All);
                site.DefaultGroupMsId = CreateDefaultGroup("Default Group Ms Of ", site, ProgramType.MS);
                site.DefaultGroupAsId = CreateDefaultGroup("Default Group As Of ", site, ProgramType.AS);
                siteDataManager.CreateSite(site);
            }

            // Removed sites without an MS id are ignored, because only the MS id identifies them
            // here.
            var removedIds = (removedSites ?? new List<Site>()).Where(site => site.MSSiteId != null).Select(site => site.MSSiteId.Value).ToList();
            // The delete call is skipped when no removal has an MS id.
            if (removedIds.Count > 0)
            {
                siteDataManager.DeleteSitesByMsSiteId(removedIds);
            }

            foreach (var site in changedSites ?? new List<Site>())
            {
                // A changed site that is not stored locally is ignored, not created. Only its name
                // and its already-mapped domain id are copied onto the stored row.
                var stored = site.MSSiteId == null ? null : siteDataManager.GetSiteByMsSiteId(site.MSSiteId.Value);
                if (stored != null)
                {
                    stored.Name = site.Name;
                    stored.DomainId = site.DomainId;
                    siteDataManager.UpdateSite(stored);
                }
            }
        }

        /// <summary>
        /// Applies a change of the AS's domain list, in the order the message gives them.
        /// </summary>
        public void HandleAsDomainListChanged(List<Domain> addedDomains, List<Domain> removedDomains, List<Domain> changedDomains)
        {
            var domainDataManager = GlobalDataManager.DomainDataManager;
            foreach (var domain in addedDomains ?? new List<Domain>())
            {
                // An added domain whose MS id already exists locally is skipped, so repeated
                // messages create no duplicates.
                if (domainDataManager.GetDomainByMsDomainId(domain.MsgServerDomainId) == null)
                {
                    domainDataManager.CreateDomain(domain);
                }
            }

            var removedIds = (removedDomains ?? new List<Domain>()).Select(domain => domain.MsgServerDomainId).ToList();
            if (removedIds.Count > 0)
            {
                domainDataManager.DeleteDomainsByMsgDomainId(removedIds);
            }

            // Only the name of a changed domain is copied. Domains unknown locally are ignored.
            foreach (var domain in changedDomains ?? new List<Domain>())
            {
                var stored = domainDataManager.GetDomainByMsDomainId(domain.MsgServerDomainId);
                if (stored != null)
                {
                    stored.Name = domain.Name;
                    domainDataManager.UpdateDomain(stored);
                }
            }
        }

        /// <summary>
        /// Posts the server's domains and sites, as the GetASSites answer holds them, to the URL of
        /// each MS server; true when every MS server took them.
        /// </summary>
        public bool SynchronizeWithMs()
        {
            var domains = GlobalDataManager.DomainDataManager.GetDomains(null);
            var sites = GlobalDataManager.SiteDataManager.GetSites(null);
            // The XML and its message id are built once, so every MS server receives the same
            // message.
            var xml = SiteMessageLibrary.CreateGetASSitesAnswer(ConfigurationSettings.GlobalSettings.ServerName, DataModel.Communication.Message.GenerateMessageId(), domains, sites, true).XmlMessage;
            var succeeded = true;
            foreach (var msServer in GlobalDataManager.MsServerDataManager.GetMsServers())
            {
                try
                {
                    // A new WebClient is used per server and disposed after its upload.
                    // UploadString sends the XML as a POST.
                    using (var webClient = new WebClient { Encoding = Encoding.UTF8 })
                    {
                        webClient.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                        webClient.UploadString(msServer.Url, xml);
                    }
                }
                catch (Exception exception)
                {
                    // A failing server is logged and the loop goes on to the rest. The result is
                    // false if any server failed, and true when no MS servers are configured.
                    Logger.LogException(exception);
                    succeeded = false;
                }
            }

            return succeeded;
        }

        #endregion

        #region Groups

        public List<Group> GetGroups(IList<int> groupIdList) => GlobalDataManager.GroupDataManager.GetGroups(groupIdList);

        public List<Group> GetGroupsByMsDomainIds(List<int> msDomainIdList, ProgramType programType) =>
            GlobalDataManager.GroupDataManager.GetGroupsByMsDomainIds(msDomainIdList, programType);

        public List<Group> GetGroupsByMsSiteIds(List<int> msSiteIdList, ProgramType programType) =>
            GlobalDataManager.GroupDataManager.GetGroupsByMsSiteIds(msSiteIdList, new List<ProgramType> { programType });

        public Group CreateGroup(Group group) => GlobalDataManager.GroupDataManager.CreateGroup(group);

        /// <summary>
        /// Creates the group and, when an MS site id is given, adds it to that site.
        /// </summary>
        public Group CreateGroup(Group group, int? msSiteId)
        {
            // The plain CreateGroup runs first, so the site link below uses the id the database
            // assigned.
            var created = CreateGroup(group);
            if (msSiteId != null)
            {
                AddGroupToSiteByMsSiteId(msSiteId.Value, created.Id);
            }

            return created;
        }

        public Group UpdateGroup(Group group) => GlobalDataManager.GroupDataManager.UpdateGroup(group);

        /// <summary>
        /// Same call as UpdateGroup, offered under a second name.
        /// </summary>
        public Group UpdateAndReturnGroup(Group group) => UpdateGroup(group);

        public bool DeleteGroups(List<int> idList)
        {
            GlobalDataManager.GroupDataManager.DeleteGroupList(idList);
            return true;
        }

        public List<Group> GetAvailableGroups(int siteId, ProgramType programType) => GlobalDataManager.GroupDataManager.GetAvailableGroups(siteId, programType);

        public List<Group> GetAvailableGroupsByMsSiteId(int msSiteId, ProgramType programType) =>
            GlobalDataManager.GroupDataManager.GetAvailableGroupsByMsSiteId(msSiteId, programType);

        /// <summary>
        /// Insert returns the affected row count; true means at least one link row was written.
        /// </summary>
        public bool AddGroupToSite(int siteId, int groupId) => GlobalDataManager.DataBaseManager.SitesGroupsTableAdapter.Insert(siteId, groupId) > 0;

        public bool AddGroupToSiteByMsSiteId(int msSiteId, int groupId)
        {
            var site = GlobalDataManager.SiteDataManager.GetSiteByMsSiteId(msSiteId);
            // An unknown MS site id gives false without touching the database.
            return site != null && AddGroupToSite(site.Id, groupId);
        }

        /// <summary>
        /// DeleteQuery takes the group id first, so the arguments are in the reverse order of this
        /// method's parameters. True when at least one row was deleted.
        /// </summary>
        public bool RemoveGroupFromSite(int siteId, int groupId) => GlobalDataManager.DataBaseManager.SitesGroupsTableAdapter.DeleteQuery(groupId, siteId) > 0;

        public bool RemoveGroupFromSiteByMsSiteId(int msSiteId, int groupId)
        {
            var site = GlobalDataManager.SiteDataManager.GetSiteByMsSiteId(msSiteId);
            return site != null && RemoveGroupFromSite(site.Id, groupId);
        }

        #endregion

        #region SMTP servers

        public List<SmtpServer> GetSmtpServers(IList<int> smtpServerIdList = null) => GlobalDataManager.SmtpServerDataManager.GetSmtpServers(smtpServerIdList);

        public List<SmtpServer> GetSmtpServersByMsDomainId(int msDomainId) => GlobalDataManager.SmtpServerDataManager.GetSmtpServersByMsDomainId(msDomainId);

        public SmtpServer CreateSmtpServer(SmtpServer smtpServer) => GlobalDataManager.SmtpServerDataManager.CreateSmtpServer(smtpServer);

        public SmtpServer CreateSmtpServerWithDomain(SmtpServer smtpServer) => GlobalDataManager.SmtpServerDataManager.CreateSmtpServerWithDomain(smtpServer);

        public SmtpServer UpdateSmtpServer(SmtpServer smtpServer) => GlobalDataManager.SmtpServerDataManager.UpdateSmtpServer(smtpServer);

        public SmtpServer UpdateSmtpServerWithDomain(SmtpServer smtpServer) => GlobalDataManager.SmtpServerDataManager.UpdateSmtpServerWithDomain(smtpServer);

        public bool DeleteSmtpServer(List<int> idList)
        {
            GlobalDataManager.SmtpServerDataManager.DeleteSmtpServer(idList);
            return true;
        }

        public List<SmtpServer> GetAvailableSmtpServers(int siteId) => GlobalDataManager.SmtpServerDataManager.GetAvailableSmtpServers(siteId);

        public bool AddSmtpServerToDomain(int smtpServerId, int? domainId, int? msDomainId) =>
            GlobalDataManager.SmtpServerDataManager.AddSmtpServerToDomain(smtpServerId, domainId, msDomainId);

        public void RemoveSmtpServerFromDomain(int smtpServerId, int? domainId, int? msDomainId) =>
            GlobalDataManager.SmtpServerDataManager.RemoveSmtpServerFromDomain(smtpServerId, domainId, msDomainId);

        #endregion

        #region E-mail recipients

        /// <summary>
        /// True when the data manager returns the confirmed e-mail for that GUID, false when it
        /// returns null.
        /// </summary>
        public bool ConfirmEmail(Guid emailGuid) => GlobalDataManager.EmailDataManager.ConfirmEmail(emailGuid) != null;

        /// <summary>
        /// Keeps the address to be confirmed and mails it the template with its ##Guid##, through
        /// the SMTP server with that alias.
        /// </summary>
        public bool AddEmailToConfirm(int groupAlias, Email email, int smtpServerAlias, int emailTemplateId)
        {
            // This GUID is stored with the pending confirmation and put into the mail as ##Guid##.
            // ConfirmEmail later receives the same value.
            var guid = Guid.NewGuid();
            // If the confirmation cannot be stored, no mail is sent and the caller gets false.
            if (!GlobalDataManager.EmailDataManager.CreateEmailConfirmation(groupAlias, email.EmailAddress, email.Description, guid, DateTime.Now))
            {
                return false;
            }

            var settings = ConfigurationSettings;
            var template = settings.EmailConfigSettings.GetTemplate(emailTemplateId);
            var smtpServer = GlobalDataManager.SmtpServerDataManager.GetSmtpServerByAlias(smtpServerAlias);
            if (template == null || smtpServer == null)
            {
                Logger.LogError("No template " + emailTemplateId + " or SMTP server " + smtpServerAlias + " to confirm " + email.EmailAddress);
                // The confirmation is already stored at this point, so the call still reports true
                // even though no mail goes out; only the log shows the missing template or server.
                return true;
            }

            // The template path is resolved through the settings, and a null description becomes
            // empty text before parsing.
            var body = ParseTemplate(settings.GetFullPath(template.Path), new Dictionary<string, object>
            {
                { "Guid", guid }, { "EmailAddress", email.EmailAddress }, { "Description", email.Description ?? string.Empty }
            });
            var emailSettings = settings.EmailConfigSettings;
            // The SMTP server is given the current limits and back-off times before the job is
            // handed to it.
            smtpServer.Set(emailSettings.MaxNumOfRecipients, emailSettings.MaxNumOfRecipientsInQueue, emailSettings.InitialSleepTime,
                emailSettings.MaxSleepTime, emailSettings.MaxNumOfSmtpExceptions);
            // The subject is the template's Identifier as text. The job has exactly one recipient
            // and takes the retry count from the e-mail settings.
            var job = new EmailJob(new System.Net.Mail.MailMessage { Subject = template.Identifier.ToString(), Body = body, IsBodyHtml = true },
                AlertDataManager.GetUniqueJobId(), new IEmail[] { email }, emailSettings.MaxNumOfTries);
            // The job is queued on the facade's mass e-mail manager with only the looked-up server
            // allowed to send it.
            EmailManager.AddEmailJob(job, new List<SmtpServer> { smtpServer });
            return true;
        }

        public Email AddEmailToGroupByAlias(int groupAlias, Email email) => GlobalDataManager.EmailDataManager.AddEmailToGroupByGroupAlias(groupAlias, email, true);

        public Email AddEmailToGroup(Email email) => GlobalDataManager.EmailDataManager.AddEmailToGroup(email, true);

        public List<Email> AddEmailListToGroup(int groupId, List<Email> emailList) => GlobalDataManager.EmailDataManager.AddEmailListToGroup(groupId, emailList);

        /// <summary>
        /// Adds the address to the default group of the site with that MS site id.
        /// </summary>
        public bool AddEmailToSite(string emailAddress, string description, int msSiteId)
        {
            var site = GlobalDataManager.SiteDataManager.GetSiteByMsSiteId(msSiteId);
            // Builds an e-mail entry with id 0 in the site's default group. True when the data
            // manager stores it.
            return site != null && AddEmailToGroup(new Email(0, null, null, null, description, null, null, site.DefaultGroupId, null, emailAddress, null, null)) != null;
        }

        public bool RemoveEmailsFromGroup(List<int> emailIdList)
        {
            GlobalDataManager.EmailDataManager.DeleteEmailById(emailIdList);
            return true;
        }

        public List<Email> DeleteEmailByGroupAliasAndEmailAddress(List<int> groupAliases, string emailAddress) =>
            GlobalDataManager.EmailDataManager.DeleteEmailByGroupAliasesAndPhoneNumber(groupAliases, emailAddress);

        public bool DeleteEmailBySiteId(string emailAddress, int msSiteId)
        {
            var site = GlobalDataManager.SiteDataManager.GetSiteByMsSiteId(msSiteId);
            // Deletes only from the site's default group. True when at least one entry was
            // removed.
            return site != null && DeleteEmailByGroupIdsAndEmailAddress(new List<int> { site.DefaultGroupId }, emailAddress).Count > 0;
        }

        public List<Email> DeleteEmailByGroupIdsAndEmailAddress(List<int> groupIds, string emailAddress) =>
            GlobalDataManager.EmailDataManager.DeleteEmailByGroupIdsAndEmailAddress(groupIds, emailAddress);

        public bool UpdateEmail(Email email) => UpdateAndReturnEmail(email) != null;

        public Email UpdateAndReturnEmail(Email email) => GlobalDataManager.EmailDataManager.UpdateEmail(email);

        public List<Email> GetEmailListFromDefaultGroupByMsSiteId(int msSiteId)
        {
            var site = GlobalDataManager.SiteDataManager.GetSiteByMsSiteId(msSiteId);
            // An unknown site gives an empty list, not null. The null start and count are passed
            // as given.
            return site == null ? new List<Email>() : GetEmailListByGroupIdList(new List<int> { site.DefaultGroupId }, null, null);
        }

        public List<Email> GetEmailListByGroupIdList(List<int> groupListId, int? startIndex, int? count) =>
            GlobalDataManager.EmailDataManager.GetEmailListByGroupIdList(groupListId, startIndex, count);

        public List<Email> GetEmailList(List<int> emailIdList) => GlobalDataManager.DataBaseManager.EmailsTableAdapter.GetEmailsById(emailIdList);

        #endregion

        #region SMS recipients

        /// <summary>
        /// Confirms the number and, with a template, sends it the confirmation SMS.
        /// </summary>
        public bool ConfirmSms(string phoneNumber, string keyword, string urlInfo, int smsAccountAlias, int smsTemplateId)
        {
            // The confirmation SMS goes out only when a pending confirmation matched. The result
            // reflects the match, not whether anything was sent.
            var sms = GlobalDataManager.SmsDataManager.ConfirmSms(phoneNumber, keyword);
            if (sms != null)
            {
                SendSms(sms, smsAccountAlias, smsTemplateId, keyword, urlInfo);
            }

            return sms != null;
        }

        /// <summary>
        /// Keeps the number to be confirmed with its keyword and sends it the template with the
        /// ##Keyword##.
        /// </summary>
        public bool AddSmsToConfirm(int groupAlias, Sms sms, string urlInfo, string keyword, int smsAccountAlias, int smsTemplateId)
        {
            // If the pending confirmation cannot be stored, no SMS is sent and false is returned.
            if (!GlobalDataManager.SmsDataManager.CreateSmsConfirmation(groupAlias, sms, keyword, DateTime.Now))
            {
                return false;
            }

            SendSms(sms, smsAccountAlias, smsTemplateId, keyword, urlInfo);
            return true;
        }

        public Sms AddSmsToGroup(int groupAlias, Sms sms, string urlInfo, int smsAccountAlias, int smsTemplateId)
        {
            // The SMS goes out only when the number was added. Its keyword is null, which SendSms
            // turns into empty text.
            var added = GlobalDataManager.SmsDataManager.AddSmsToGroupByGroupAlias(groupAlias, sms, true);
            if (added != null)
            {
                SendSms(added, smsAccountAlias, smsTemplateId, null, urlInfo);
            }

            return added;
        }

        public Sms AddSmsToGroup(Sms sms) => GlobalDataManager.SmsDataManager.AddSmsToGroup(sms, true);

        public List<Sms> AddSmsListToGroup(int groupId, List<Sms> smsList) => GlobalDataManager.SmsDataManager.AddSmsListToGroup(groupId, smsList);

        public bool AddSmsToSite(string phoneNumber, string description, int msSiteId)
        {
            var site = GlobalDataManager.SiteDataManager.GetSiteByMsSiteId(msSiteId);
            return site != null && AddSmsToGroup(new Sms(0, null, null, null, description, null, null, site.DefaultGroupId, null, phoneNumber, null, null)) != null;
        }

        public List<Sms> DeleteSmsByGroupAliasAndPhoneNumber(List<int> groupAliases, string phoneNumber, string urlInfo, int smsAccountAlias, int smsTemplateId)
        {
            var deleted = GlobalDataManager.SmsDataManager.DeleteSmsByGroupAliasesAndPhoneNumber(groupAliases, phoneNumber);
            if (deleted != null && deleted.Count > 0)
            {
                // Only the first deleted entry gets the SMS. All entries share the phone number,
                // so the number receives one message even when several groups lost it.
                SendSms(deleted[0], smsAccountAlias, smsTemplateId, null, urlInfo);
            }

            return deleted;
        }

        public bool DeleteSmsList(List<int> smsIdList)
        {
            GlobalDataManager.SmsDataManager.DeleteSmsById(smsIdList);
            return true;
        }

        public bool DeleteSmsBySiteId(string phoneNumber, int msSiteId)
        {
            var site = GlobalDataManager.SiteDataManager.GetSiteByMsSiteId(msSiteId);
            // Deletes only from the site's default group. True when at least one entry was
            // removed.
            return site != null && GlobalDataManager.SmsDataManager.DeleteSmsByGroupIdAndPhoneNumber(new List<int> { site.DefaultGroupId }, phoneNumber).Count > 0;
        }

        public List<Sms> DeleteSmsListByGroupIdAndPhoneNumber(List<Sms> smsList) => GlobalDataManager.SmsDataManager.DeleteSmsListByGroupIdAndPhoneNumber(smsList);

        public Sms UpdateSms(Sms sms) => GlobalDataManager.SmsDataManager.UpdateSms(sms);

        public List<Sms> UpdateSmsListByGroupIdAndPhoneNumber(List<Sms> smsList) => GlobalDataManager.SmsDataManager.UpdateSmsListByGroupIdAndPhoneNumber(smsList);

        public List<Sms> GetSmsListFromDefaultGroupByMsSiteId(int msSiteId)
        {
            var site = GlobalDataManager.SiteDataManager.GetSiteByMsSiteId(msSiteId);
            return site == null ? new List<Sms>() : GetSmsListByGroupIdList(new List<int> { site.DefaultGroupId }, null, null);
        }

        public List<Sms> GetSmsListByGroupIdList(List<int> groupListId, int? startIndex, int? count) =>
            GlobalDataManager.SmsDataManager.GetSmsListByGroupIdList(groupListId, startIndex, count);

        public List<Sms> GetSmsList(List<int> smsIdList) => GlobalDataManager.DataBaseManager.SmsTableAdapter.GetSmsListById(smsIdList);

        #endregion

        #region SMS accounts

        public List<SmsAccount> GetSmsAccounts(IList<int> smsAccountIdList = null) => GlobalDataManager.SmsAccountDataManager.GetSmsAccounts(smsAccountIdList);

        public List<SmsAccount> GetSmsAccountsByMsDomainId(int msDomainId) => GlobalDataManager.SmsAccountDataManager.GetSmsAccountsByMsDomainId(msDomainId);

        public SmsAccount CreateSmsAccount(SmsAccount smsAccount) => GlobalDataManager.SmsAccountDataManager.CreateSmsAccount(smsAccount);

        public SmsAccount CreateSmsAccountWithDomain(SmsAccount smsAccount) => GlobalDataManager.SmsAccountDataManager.CreateSmsAccountWithDomain(smsAccount);

        public SmsAccount UpdateSmsAccount(SmsAccount smsAccount) => GlobalDataManager.SmsAccountDataManager.UpdateSmsAccount(smsAccount);

        public SmsAccount UpdateSmsAccountWithDomain(SmsAccount smsAccount) => GlobalDataManager.SmsAccountDataManager.UpdateSmsAccountWithDomain(smsAccount);

        public bool DeleteSmsAccount(List<int> idList)
        {
            GlobalDataManager.SmsAccountDataManager.DeleteSmsAccounts(idList);
            return true;
        }

        public SmsAccount GetSmsAccountByName(string name) => GlobalDataManager.SmsAccountDataManager.GetSmsAccountByName(name);

        public void DeleteSmsAccountByName(string name) => GlobalDataManager.SmsAccountDataManager.DeleteSmsAccount(name);

        public void SetSmsAccountToDomain(int smsAccountId, int msDomainId) => GlobalDataManager.SmsAccountDataManager.SetSmsAccountToDomain(smsAccountId, msDomainId);

        public void RemoveSmsAccountFromDomain(int msDomainId) => GlobalDataManager.SmsAccountDataManager.RemoveSmsAccountFromDomain(msDomainId);

        #endregion

        #region Database and configuration

        public bool CreateDatabase()
        {
            GlobalDataManager.DataBaseManager.CreateDb();
            // The status is read after creation. True only when the manager reports Ready.
            return GlobalDataManager.DataBaseManager.DbStatus == DbStatus.Ready;
        }

        public bool GetDbStatus(out DbStatus dbStatus, out string errorInfo)
        {
            var databaseManager = GlobalDataManager.DataBaseManager;
            // With no DataBaseManager the status reads NotConnected and the error is null.
            dbStatus = databaseManager?.DbStatus ?? DbStatus.NotConnected;
            errorInfo = databaseManager?.ErrorInfo;
            return dbStatus == DbStatus.Ready;
        }

        /// <summary>
        /// Read from the file, not the database, so this works even when no connection is open.
        /// </summary>
        public DatabaseConnectionSettings GetDatabaseConnectionSettings() => AseConfigurationDataManager.LoadSettingsFromFile().DatabaseConnectionSettings;

        /// <summary>
        /// Writes the settings to config.xml; a change raises ReconnectToDatabase.
        /// </summary>
        public bool UpdateDatabaseConnectionSettings(DatabaseConnectionSettings databaseConnectionSettings)
        {
            // The current file settings are loaded and passed along with the new connection
            // settings.
            AseConfigurationDataManager.UpdateDatabaseConnectionSettings(databaseConnectionSettings, AseConfigurationDataManager.LoadSettingsFromFile());
            return true;
        }

        /// <summary>True when a connection opens; throws the reason when none does.</summary>
        public bool TestDatabaseConnectionSettings(DatabaseConnectionSettings databaseConnectionSettings) =>
            GlobalDataManager.DataBaseManager.TestDatabaseConnectionSettings(databaseConnectionSettings);

        public string ExportDatabase() => GlobalDataManager.DataBaseManager.ExportDatabase();

        public void ImportDatabase(string data) => GlobalDataManager.DataBaseManager.ImportDatabase(data);

        /// <summary>
        /// The file's settings for File, else the full settings: the file's with the database's
        /// sections over them.
        /// </summary>
        public ConfigurationSettings GetConfigurationSettings(ConfigurationType configurationType)
        {
            // Only File selects the file alone; every other type returns the merged settings.
            return configurationType == ConfigurationType.File ? AseConfigurationDataManager.LoadSettingsFromFile() : AseConfigurationDataManager.GetAllSettings();
        }

        public bool UpdateConfigurationSettings(ConfigurationSettings configurationSettings)
        {
            AseConfigurationDataManager.Update(configurationSettings);
            return true;
        }

        public GisSettings GetGisSettings() => ConfigurationSettings.GisSettings;

        public bool UpdateGisSettings(GisSettings gisSettings)
        {
            // This is a read-modify-write of the full merged settings: only the GIS section is
            // replaced before everything is written back through Update.
            var settings = ConfigurationSettings;
            settings.GisSettings = gisSettings;
            return UpdateConfigurationSettings(settings);
        }

        /// <summary>
        /// The server's state as an Ase element: name, version, database status and, in full, the
        /// database's connections.
        /// </summary>
        public string GetAseStatus(bool complete)
        {
            // File settings and status need no database, so the element can be built while
            // disconnected.
            var settings = AseConfigurationDataManager.LoadSettingsFromFile();
            // The bool result is dropped; only the status and the error text are used.
            GetDbStatus(out var dbStatus, out var errorInfo);
            var stringWriter = new StringWriter();
            // Writes a fragment without an XML declaration, such as
            // <Ase><ServerName>A</ServerName><Version>1</Version><DbStatus>Ready</DbStatus></Ase>.
            using (var writer = XmlWriter.Create(stringWriter, new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment }))
            {
                writer.WriteStartElement("Ase");
                writer.WriteElementString("ServerName", settings.GlobalSettings.ServerName);
                writer.WriteElementString("Version", settings.GlobalSettings.VersionString);
                writer.WriteElementString("DbStatus", dbStatus.ToString());
                if (errorInfo != null)
                {
                    writer.WriteElementString("DbError", errorInfo);
                }

                // The connection count is queried only when complete output is asked for and the
                // database is Ready, so no query is made on a broken connection.
                if (complete && dbStatus == DbStatus.Ready)
                {
                    writer.WriteElementString("DbConnections", AseConfigurationDataManager.GetNumberOfDbConnections());
                }

                writer.WriteEndElement();
            }

            // The writer is disposed before this read, so all elements have been flushed into the
            // StringWriter.
            return stringWriter.ToString();
        }

        #endregion

        #region ASE servers, MS servers and templates

        public bool UpdateAseServers(IList<AseServer> aseServers)
        {
            GlobalDataManager.AseServerDataManager.UpdateAseServers(aseServers);
            return true;
        }

        public List<AseServer> GetAseServers(IList<int> idList = null) => GlobalDataManager.AseServerDataManager.GetAseServers(idList);

        public bool AddMsServersToAseServer(int serverNameId, IDictionary<int, int> msServerIndexList)
        {
            GlobalDataManager.AseServerDataManager.InsertAseMsServers(serverNameId, msServerIndexList);
            return true;
        }

        public bool RemoveMsServersFromAseServers(IList<KeyValuePair<int, int>> serverIdList)
        {
            GlobalDataManager.AseServerDataManager.DeleteAseMsServers(serverIdList);
            return true;
        }

        public bool RemoveAseMsServersByAseServers(IList<int> serverNameIdList)
        {
            GlobalDataManager.AseServerDataManager.DeleteAseMsServersByAseServers(serverNameIdList);
            return true;
        }

        public bool RemoveAseMsServersByMsServers(IList<int> msServerIdList)
        {
            GlobalDataManager.AseServerDataManager.DeleteAseMsServersByMsServers(msServerIdList);
            return true;
        }

        public bool UpdateAseMsServersIndexes(int serverNameId, IDictionary<int, int> msServerIndexList)
        {
            GlobalDataManager.AseServerDataManager.UpdateAseMsServersIndexes(serverNameId, msServerIndexList);
            return true;
        }

        public MsServer CreateMsServer(MsServer msServer) => GlobalDataManager.MsServerDataManager.CreateMsServer(msServer, true);

        public bool DeleteMsServers(IList<int> idList)
        {
            GlobalDataManager.MsServerDataManager.DeleteMsServers(idList);
            return true;
        }

        public bool UpdateMsServer(MsServer msServer)
        {
            GlobalDataManager.MsServerDataManager.UpdateMsServer(msServer, true);
            return true;
        }

        public List<MsServer> GetMsServers(IList<int> idList = null) => GlobalDataManager.MsServerDataManager.GetMsServers(idList);

        public List<MsServer> GetAvailableMsServers(IList<int> serverNameIdList) => GlobalDataManager.MsServerDataManager.GetAvailableMsServers(serverNameIdList);

        public List<MsServer> GetMsServersByAseServers(IList<int> serverNameIdList) => GlobalDataManager.MsServerDataManager.GetMsServersByAseServers(serverNameIdList);

        public int CreateTemplate(Template template) => GlobalDataManager.TemplateDataManager.CreateTemplate(template, true);

        public bool DeleteTemplates(IList<int> idList)
        {
            GlobalDataManager.TemplateDataManager.DeleteTemplates(idList);
            return true;
        }

        public bool UpdateTemplate(Template template)
        {
            GlobalDataManager.TemplateDataManager.UpdateTemplate(template, true);
            return true;
        }

        public List<Template> GetTemplates(IList<int> idList = null) => GlobalDataManager.TemplateDataManager.GetTemplates(idList);

        public List<Template> GetAvailableTemplates(IList<int> serverNameIdList) => GlobalDataManager.TemplateDataManager.GetAvailableTemplates(serverNameIdList);

        public List<Template> GetTemplatesByAseServers(IList<int> serverNameIdList) => GlobalDataManager.TemplateDataManager.GetTemplatesByAseServers(serverNameIdList);

        #endregion

        #region Smartphones and their apps

        public List<Smartphone> UpdateSmartphone(Smartphone smartphone) => GlobalDataManager.SmartphoneDataManager.UpdateSmartphone(smartphone);

        /// <summary>
        /// Stores the smartphone as a device of the app and puts it in the groups.
        /// </summary>
        public Smartphone AddSmartphoneToGroups(Smartphone smartphone, string smartphoneUniqueAppName, List<int> groupIdList)
        {
            // Sets the app name on the caller's object itself before it is stored.
            smartphone.SmartphoneAppName = smartphoneUniqueAppName;
            // The list holds one phone, so the first result is that phone as stored, or null when
            // nothing was returned.
            return AddSmartphoneListToGroups(new List<Smartphone> { smartphone }, groupIdList)?.FirstOrDefault();
        }

        /// <summary>
        /// Stores the smartphone and makes the groups of the sites, for each site's program type,
        /// its groups.
        /// </summary>
        public Smartphone UpdateSmartphoneToSites(Smartphone smartphone, string smartphoneUniqueAppName, SiteList siteList)
        {
            // Adds the phone to every group of the sites. The lines below then remove it from its
            // other groups. For example, a phone in groups 4, 5 and 9 whose sites map to 4 and 5
            // leaves group 9.
            var stored = AddSmartphoneToGroups(smartphone, smartphoneUniqueAppName, GetGroupIdsOfSites(siteList));
            if (stored != null)
            {
                var wanted = GetGroupIdsOfSites(siteList);
                // Removal works on set difference, so an empty or null site list removes the phone
                // from all of its groups.
                var others = GlobalDataManager.SmartphoneDataManager.GetGroupIdListBySmartphoneId(stored.Id).Except(wanted).ToList();
                if (others.Count > 0)
                {
                    // The removal is by unique identifier, not by stored id.
                    GlobalDataManager.SmartphoneDataManager.RemoveSmartphoneFromGroups(others, stored.UniqueIdentifier);
                }
            }

            return stored;
        }

        public List<Smartphone> AddSmartphoneListToGroups(List<Smartphone> smartphoneList, List<int> groupIdList) =>
            GlobalDataManager.SmartphoneDataManager.AddSmartphoneListToGroup(groupIdList, smartphoneList);

        /// <summary>
        /// True when at least one phone was deleted. A null result also gives false, because null
        /// &gt; 0 is false.
        /// </summary>
        public bool DeleteSmartphone(string uniqueIdentifier) => GlobalDataManager.SmartphoneDataManager.DeleteSmartphoneByUniqueIdentifier(uniqueIdentifier)?.Count > 0;

        public bool RemoveSmartphoneListFromGroup(List<int> smartphoneIdList, int groupId)
        {
            GlobalDataManager.SmartphoneDataManager.RemoveSmartphoneListFromGroup(smartphoneIdList, groupId);
            return true;
        }

        /// <summary>
        /// Keeps the locations the smartphone sent as its GIS information.
        /// </summary>
        public List<GisInformationObject> UpdateSmartphoneGisInformation(string uniqueIdentifier, LocationList locationList)
        {
            // Takes the first stored entry with that identifier. An unknown phone gets an empty
            // list and nothing is stored.
            var smartphone = GlobalDataManager.SmartphoneDataManager.GetSmartphoneListByUniqueIdentifier(uniqueIdentifier)?.FirstOrDefault();
            if (smartphone == null)
            {
                return new List<GisInformationObject>();
            }

            // Every location is tagged as a smartphone location and carries the phone's id before
            // the whole list is stored.
            locationList.SetKind(OutputType.Smartphone);
            locationList.GisInformationObjects.ForEach(gisInformationObject => gisInformationObject.KindId = smartphone.Id);
            return GlobalDataManager.GisInformationDataManager.UpdateGisInformation(OutputType.Smartphone, smartphone.Id, locationList.GisInformationObjects);
        }

        public List<Smartphone> GetSmartphoneListByGroupIdList(List<int> groupListId, int? startIndex, int? count, SmartphoneSortType smartphoneSortType, bool isAscending) =>
            GlobalDataManager.SmartphoneDataManager.GetSmartphoneListByGroupIdList(groupListId, startIndex, count, smartphoneSortType, isAscending);

        public List<Smartphone> GetSmartphoneListBySmartphoneApp(string smartphoneAppName, int? startIndex, int? count, SmartphoneSortType smartphoneSortType, bool isAscending) =>
            GlobalDataManager.SmartphoneDataManager.GetSmartphoneListBySmartphoneApp(smartphoneAppName, startIndex, count, smartphoneSortType, isAscending);

        public int GetSmartphoneCountByApp(string smartphoneAppName) => GlobalDataManager.SmartphoneDataManager.GetSmartphoneCountByApp(smartphoneAppName);

        public bool DeleteSmartphoneList(List<int> smartphoneIdList)
        {
            GlobalDataManager.SmartphoneDataManager.DeleteSmartphoneById(smartphoneIdList);
            return true;
        }

        /// <summary>
        /// Pushes the payload to the smartphone through its app, to the production or the
        /// development service as asked.
        /// </summary>
        public void SendPushNotification(string uniqueIdentifier, string payload, bool sendToProduction)
        {
            var settings = ConfigurationSettings;
            // One push is sent for each stored entry with that identifier. An unknown identifier
            // sends nothing.
            foreach (var smartphone in GlobalDataManager.SmartphoneDataManager.GetSmartphoneListByUniqueIdentifier(uniqueIdentifier) ?? new List<Smartphone>())
            {
                var app = GlobalDataManager.SmartphoneAppsDataManager.GetSmartphoneAppByUniqueAppName(smartphone.SmartphoneAppName);
                if (app != null)
                {
                    // The production or development choice is set on the app object handed to this
                    // push's manager. Without an app, the job is still queued with a null app.
                    app.IPhoneIsProduction = sendToProduction;
                }

                // The job has one phone, takes the retry count from the smartphone settings, and
                // carries the payload as its message.
                var job = new SmartphoneJob(AlertDataManager.GetUniqueJobId(), new[] { smartphone }, settings.SmartphoneConfigSettings.MaxNumOfTries, smartphone.Kind)
                {
                    Message = payload
                };
                // Each push has a manager of its own, as each alert has, so the helper it starts
                // carries this push's payload and mode; the manager ends when its job is done.
                var smartphoneManager = new SmartphoneManager
                {
                    SmartphoneConfigSettings = settings.SmartphoneConfigSettings,
                    ProxySettings = settings.NetworkSettings.ProxySettings
                };
                // The flag is set before the job is added. The handler below clears it once the
                // job is done.
                smartphoneManager.SetRemovalFlag(true);
                job.PropertyChanged += (sender, e) =>
                {
                    if (job.IsJobDone)
                    {
                        // The flag is cleared on a pool thread, so the manager's end does not run
                        // on the thread that is raising the job's PropertyChanged.
                        ThreadPool.QueueUserWorkItem(state => smartphoneManager.SetRemovalFlag(false));
                    }
                };
                // The handler is attached before the job is added, so a job that finishes at once
                // still clears the flag.
                smartphoneManager.AddSmartphoneJob(job, app);
            }
        }

        public List<SmartphoneApp> GetSmartphoneApps(List<int> smartphoneAppIdList = null) => GlobalDataManager.SmartphoneAppsDataManager.GetSmartphoneApps(smartphoneAppIdList);

        public SmartphoneApp CreateSmartphoneApp(SmartphoneApp smartphoneApp) => GlobalDataManager.SmartphoneAppsDataManager.CreateSmartphoneApp(smartphoneApp);

        public SmartphoneApp UpdateSmartphoneApp(SmartphoneApp smartphoneApp) => GlobalDataManager.SmartphoneAppsDataManager.UpdateSmartphoneApp(smartphoneApp);

        public bool DeleteSmartphoneApp(List<int> idList)
        {
            GlobalDataManager.SmartphoneAppsDataManager.DeleteSmartphoneApps(idList);
            return true;
        }

        public SmartphoneApp GetSmartphoneAppByUniqueAppName(string uniqueAppName) => GlobalDataManager.SmartphoneAppsDataManager.GetSmartphoneAppByUniqueAppName(uniqueAppName);

        public void DeleteSmartphoneAppByUniqueAppName(string uniqueAppName) => GlobalDataManager.SmartphoneAppsDataManager.DeleteSmartphoneApp(uniqueAppName);

        #endregion

        #region Social media

        public List<SocialMediaApp> GetSocialMediaApps(List<int> socialMediaAppIdList) => GlobalDataManager.SocialMediaAppsDataManager.GetSocialMediaApps(socialMediaAppIdList);

        public SocialMediaApp CreateSocialMediaApp(SocialMediaApp socialMediaApp) => GlobalDataManager.SocialMediaAppsDataManager.CreateSocialMediaApp(socialMediaApp);

        public SocialMediaApp UpdateSocialMediaApp(SocialMediaApp socialMediaApp) => GlobalDataManager.SocialMediaAppsDataManager.UpdateSocialMediaApp(socialMediaApp);

        public bool DeleteSocialMediaApp(List<int> idList)
        {
            GlobalDataManager.SocialMediaAppsDataManager.DeleteSocialMediaApps(idList);
            return true;
        }

        public SocialMediaApp GetSocialMediaAppByUniqueAppName(string uniqueAppName) => GlobalDataManager.SocialMediaAppsDataManager.GetSocialMediaAppByUniqueAppName(uniqueAppName);

        public void DeleteSocialMediaAppByUniqueAppName(string uniqueAppName) => GlobalDataManager.SocialMediaAppsDataManager.DeleteSocialMediaApp(uniqueAppName);

        public List<SocialMediaAccount> GetSocialMediaAccountListByGroupIdList(List<int> groupListId, int? startIndex, int? count) =>
            GlobalDataManager.SocialMediaAccountsDataManager.GetSocialMediaAccountListByGroupIdList(groupListId, startIndex, count);

        public List<SocialMediaAccount> AddSocialMediaAccountListToGroups(List<SocialMediaAccount> socialMediaAccounts, List<int> groupIdList) =>
            GlobalDataManager.SocialMediaAccountsDataManager.AddSocialMediaAccountListToGroup(groupIdList, socialMediaAccounts);

        public bool RemoveSocialMediaAccountListFromGroup(List<int> socialMediaAccountIdList, int groupId)
        {
            // The single group is wrapped in a list for the data manager.
            GlobalDataManager.SocialMediaAccountsDataManager.RemoveSocialMediaAccountListFromGroup(socialMediaAccountIdList, new List<int> { groupId });
            return true;
        }

        public List<SocialMediaAccount> UpdateSocialMediaAccounts(List<SocialMediaAccount> socialMediaAccounts) =>
            GlobalDataManager.SocialMediaAccountsDataManager.UpdateSocialMediaAccounts(socialMediaAccounts);

        /// <summary>
        /// Stores the account and makes the groups of the sites, for each site's program type, its
        /// groups.
        /// </summary>
        public SocialMediaAccount UpdateSocialMediaAccountToSites(SocialMediaAccount socialMediaAccount, SiteList siteList)
        {
            // Computed once and used both for adding and for the difference below. A null site
            // list therefore removes the account from every group.
            var wanted = GetGroupIdsOfSites(siteList);
            var stored = AddSocialMediaAccountListToGroups(new List<SocialMediaAccount> { socialMediaAccount }, wanted)?.FirstOrDefault();
            if (stored != null)
            {
                var others = GlobalDataManager.SocialMediaAccountsDataManager.GetGroupIdListBySocialMediaAccountId(stored.Id).Except(wanted).ToList();
                if (others.Count > 0)
                {
                    // Groups the account belongs to outside the sites' groups are removed by
                    // account id in one call.
                    GlobalDataManager.SocialMediaAccountsDataManager.RemoveSocialMediaAccountFromGroups(stored.Id, others);
                }
            }

            return stored;
        }

        #endregion

        #region GIS and domain e-mail settings

        public List<GisInformationObject> GetGisInformationObjectListByKind(OutputType kind, List<int> kindIds) =>
            GlobalDataManager.GisInformationDataManager.GetGisInformationObjectListByKind(kind, kindIds);

        public DomainEmailSettings UpdateDomainEmailSettings(DomainEmailSettings domainEmailSettings) =>
            GlobalDataManager.DomainEmailSettingsDataManager.UpdateDomainEmailSettings(domainEmailSettings);

        public DomainEmailSettings CreateDomainEmailSettings(DomainEmailSettings domainEmailSettings) =>
            GlobalDataManager.DomainEmailSettingsDataManager.CreateDomainEmailSettings(domainEmailSettings);

        public List<DomainEmailSettings> GetDomainEmailSettingsList(List<int> idList) => GlobalDataManager.DomainEmailSettingsDataManager.GetDomainEmailSettings(idList);

        public bool DeleteDomainEmailSettingsList(List<int> idList)
        {
            GlobalDataManager.DomainEmailSettingsDataManager.DeleteDomainEmailSettings(idList);
            return true;
        }

        #endregion

        #region Private

        /// <summary>
        /// A new alert manager for the alert, kept until it finishes; called under the lock.
        /// </summary>
        private AlertManager AddAlertManager(AlertMessageBase alert)
        {
            if (SocialMediaManager == null)
            {
                // Created from the settings on the first alert when none was set. Later changes to
                // the social media settings do not reach this instance.
                SocialMediaManager = new SocialMediaManager { SocialMediaConfigSettings = ConfigurationSettings.SocialMediaConfigSettings };
            }

            var alertManager = new AlertManager(alert, SocialMediaManager, null);
            _alertManagers.Add(alertManager);
            // The handler captures this manager, so Finish removes exactly this instance.
            alertManager.AlertManagerIsFinished += (sender, e) => Finish(alertManager);
            return alertManager;
        }

        /// <summary>
        /// Forgets a finished alert manager and disposes it, which ends its push managers; its
        /// Dispose raises the finished event again, which then finds nothing to do.
        /// </summary>
        private void Finish(AlertManagerBase alertManager)
        {
            bool removed;
            lock (_syncObject)
            {
                // Remove returns false once the manager is gone, so Dispose runs only once even
                // when the event fires again.
                removed = _alertManagers.Remove(alertManager);
            }

            if (removed)
            {
                // Disposed outside the lock, so dispose work does not hold up other alert
                // requests.
                alertManager.Dispose();
            }
        }

        private int CreateDefaultGroup(string prefix, Site site, ProgramType programType)
        {
            // Looked up by the site's local domain id, which HandleAsSiteListChanged has already
            // mapped. A missing domain gives a group with no domain id.
            var domain = GlobalDataManager.DomainDataManager.GetDomain(site.DomainId);
            // For a site "North" and prefix "Default Group Ms Of ", the name is "Default Group Ms
            // Of North" and the second text is "Default Group Ms For Site North". Only the new
            // group's id is returned.
            return CreateGroup(new Group(0, prefix + site.Name, prefix.Replace(" Of ", " For Site ") + site.Name, null, programType, domain?.Id)).Id;
        }

        private List<int> GetGroupIdsOfSites(SiteList siteList)
        {
            // Each key is an MS site id and each value the program type wanted for it. Sites {12:
            // MS, 15: AS} give the MS groups of site 12 and the AS groups of site 15. There is one
            // query per site, duplicates are removed, and a null list gives an empty result.
            return (siteList?.Sites ?? new List<KeyValuePair<int, ProgramType>>())
                .SelectMany(site => GlobalDataManager.GroupDataManager.GetGroupsByMsSiteIds(new List<int> { site.Key }, new List<ProgramType> { site.Value }) ?? new List<Group>())
                .Select(group => group.Id).Distinct().ToList();
        }

        /// <summary>
        /// Sends the SMS template with the keyword and URL information to the number through the
        /// account with that alias; nothing without a template or account.
        /// </summary>
        private void SendSms(Sms sms, int smsAccountAlias, int smsTemplateId, string keyword, string urlInfo)
        {
            var settings = ConfigurationSettings;
            // The template is found by id in the SMS settings, and the account by its alias.
            var template = settings.SmsConfigSettings.SmsTemplateList.FirstOrDefault(item => item.Id == smsTemplateId);
            var smsAccount = GlobalDataManager.SmsAccountDataManager.GetSmsAccountByAlias(smsAccountAlias);
            if (template == null || smsAccount == null)
            {
                // Nothing is sent and nothing is logged; callers still return their own success
                // values.
                return;
            }

            // A null keyword or URL becomes empty text, so the template never receives a null for
            // them.
            var text = ParseTemplate(settings.GetFullPath(template.Path), new Dictionary<string, object>
            {
                { "Keyword", keyword ?? string.Empty }, { "UrlInfo", urlInfo ?? string.Empty }, { "PhoneNumber", sms.PhoneNumber }
            });
            var smsSettings = settings.SmsConfigSettings;
            // The account is given the current back-off times, message length limit and network
            // settings before the job uses it.
            smsAccount.Set(smsSettings.InitialSleepTime, smsSettings.MaxSleepTime, smsSettings.MaxCharsOfSmsMessage, settings.NetworkSettings);
            // A one-recipient job with the retry count from the SMS settings, queued on the
            // facade's SMS manager.
            SmsManager.AddSmsJob(new SmsJob(text, AlertDataManager.GetUniqueJobId(), new ISms[] { sms }, smsSettings.MaxNumOfTries), smsAccount);
        }

        private static string ParseTemplate(string path, Dictionary<string, object> variables)
        {
            // When the parser gives null, the text falls back to the variable values joined by
            // spaces, so the recipient still gets the raw keyword, address or number.
            return new TemplateParser(path, variables).Parse() ?? string.Join(" ", variables.Values);
        }

        private static XmlDocument XmlDocumentOf(string xml)
        {
            // Null or empty text gives no document. Malformed XML makes LoadXml throw, and that
            // exception reaches the caller of CreatePreview.
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }

            var document = new XmlDocument();
            document.LoadXml(xml);
            return document;
        }

        #endregion
    }
}
