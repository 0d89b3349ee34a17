/*
 * Declares the administrative contract for sites, groups, recipients (emails, SMS numbers,
 * smartphones, social media accounts), messaging accounts, server configuration, GIS settings and
 * database maintenance. Each entity kind gets its own set of read, create, update and delete
 * members. Reads take lists of integer ids. Group membership is changed by group id, while the
 * site-level email and SMS members identify a recipient by address or phone number plus msSiteId.
 * Results come back as returned objects, booleans or out parameters, depending on the member.
 */
using System.Collections.Generic;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.CommonLibrary.Database;
using Email = Cylerio.ASE.DataModel.Emails.Email;

namespace Cylerio.ASE.DataModel.Interfaces
{
    public interface IFacade
    {
        #region Sites and Groups
        /// <summary>
        /// Id lists are typed IList&lt;int&gt;, so both arrays and List&lt;int&gt; instances can be
        /// passed.
        /// </summary>
        List<Site> GetSites(IList<int> siteIdList);
        List<Group> GetGroups(IList<int> groupIdList);
        Group CreateGroup(Group group);
        Group UpdateGroup(Group group);
        /// <summary>
        /// Bulk deletes return one boolean for the whole id list, so the result cannot show which
        /// ids failed.
        /// </summary>
        bool DeleteGroups(List<int> idList);
        /// <summary>
        /// Links between sites and groups are managed here by the pair of ids, separately from
        /// creating and deleting groups.
        /// </summary>
        bool AddGroupToSite(int siteId, int groupId);
        bool RemoveGroupFromSite(int siteId, int groupId);
        #endregion


        #region SmtpServer

        /// <summary>
        /// The id list defaults to null, so this can be called with no argument.
        /// </summary>
        List<SmtpServer> GetSmtpServers(IList<int> smtpServerIdList = null);
        SmtpServer CreateSmtpServer(SmtpServer smtpServer);
        SmtpServer UpdateSmtpServer(SmtpServer smtpServer);
        bool DeleteSmtpServer(List<int> idList);


        #endregion

        #region SmsAccount

        List<SmsAccount> GetSmsAccounts(IList<int> smsAccountIdList = null);
        SmsAccount CreateSmsAccount(SmsAccount smsAccount);
        SmsAccount UpdateSmsAccount(SmsAccount smsAccount);
        bool DeleteSmsAccount(List<int> idList);

        #endregion

        #region Email Group List

        /// <summary>
        /// Removal takes only email ids and no group id, unlike AddEmailListToGroup, which is keyed
        /// by group.
        /// </summary>
        bool RemoveEmailsFromGroup(List<int> emailIdList);
        List<Email> AddEmailListToGroup(int groupId, List<Email> emailList);
        bool UpdateEmail(Email email);
        /// <summary>
        /// The address is given as text and the site as msSiteId, not as a group id or a record id.
        /// </summary>
        bool AddEmailToSite(string emailAddress, string description, int msSiteId);
        bool DeleteEmailBySiteId(string emailAddress, int msSiteId);
        List<Email> GetEmailListFromDefaultGroupByMsSiteId(int msSiteId);
        /// <summary>
        /// Paging uses startIndex and count; both are nullable, so either can be left out.
        /// </summary>
        List<Email> GetEmailListByGroupIdList(List<int> groupListId, int? startIndex, int? count);

        #endregion

        #region Sms Group List

        /// <summary>
        /// Sms.Sms is qualified because, inside this namespace, the bare name Sms resolves to the
        /// Cylerio.ASE.DataModel.Sms namespace rather than to the class.
        /// </summary>
        List<Sms.Sms> AddSmsListToGroup(int groupId, List<Sms.Sms> smsList);
        bool DeleteSmsList(List<int> smsIdList);
        /// <summary>
        /// UpdateEmail returns bool, but UpdateSms returns an Sms object.
        /// </summary>
        Sms.Sms UpdateSms(Sms.Sms sms);
        bool AddSmsToSite(string phoneNumber, string description, int msSiteId);
        bool DeleteSmsBySiteId(string phoneNumber, int msSiteId);
        List<Sms.Sms> GetSmsListFromDefaultGroupByMsSiteId(int msSiteId);
        List<Sms.Sms> GetSmsListByGroupIdList(List<int> groupListId, int? startIndex, int? count);

        #endregion

        #region Alerts
        List<Event> GetEvents(IList<int> eventIdList);
        /// <summary>
        /// These take no arguments, so they cannot be narrowed to a subset of events or alerts.
        /// </summary>
        bool DeleteAllEvents();
        bool DeleteAllAlerts();
        #endregion

        #region Domains
        Domain UpdateDomain(Domain domain);

        List<Domain> GetDomains(IList<int> list);

        #endregion

        #region Configuration

        bool UpdateAseServers(IList<AseServer> aseServers);

        List<AseServer> GetAseServers(IList<int> idList = null);
        /// <summary>
        /// The IDictionary&lt;int, int&gt; for one serverNameId has the same shape that
        /// UpdateAseMsServersIndexes takes.
        /// </summary>
        bool AddMsServersToAseServer(int serverNameId, IDictionary<int, int> msServerIndexList);
        /// <summary>
        /// The pairs come as a list of KeyValuePair entries rather than a dictionary, so one key
        /// may appear with several values.
        /// </summary>
        bool RemoveMsServersFromAseServers(IList<KeyValuePair<int, int>> serverIdList);
        /// <summary>
        /// ASE–MS server links can be removed two ways: by ASE server ids here, or by MS server ids
        /// in the next member.
        /// </summary>
        bool RemoveAseMsServersByAseServers(IList<int> serverNameIdList);
        bool RemoveAseMsServersByMsServers(IList<int> msServerIdList);
        bool UpdateAseMsServersIndexes(int serverNameId, IDictionary<int, int> msServerIndexList);

        MsServer CreateMsServer(MsServer msServer);
        bool DeleteMsServers(IList<int> idList);
        bool UpdateMsServer(MsServer msServer);

        List<MsServer> GetMsServers(IList<int> idList = null);

        List<MsServer> GetAvailableMsServers(IList<int> serverNameIdList);

        List<MsServer> GetMsServersByAseServers(IList<int> serverNameIdList);

        /// <summary>
        /// CreateTemplate returns an int, while CreateMsServer returns the MsServer object.
        /// </summary>
        int CreateTemplate(Template template);

        bool DeleteTemplates(IList<int> idList);
        bool UpdateTemplate(Template template);

        List<Template> GetTemplates(IList<int> idList = null);
        List<Template> GetAvailableTemplates(IList<int> serverNameIdList);

        List<Template> GetTemplatesByAseServers(IList<int> serverNameIdList);

        ConfigurationSettings GetConfigurationSettings(ConfigurationType configurationType);

        bool UpdateConfigurationSettings(ConfigurationSettings configurationSettings);

        /// <summary>
        /// Status and error text come back through out parameters next to the boolean, so an
        /// implementation must assign both on every normal return, including failure.
        /// </summary>
        bool GetDbStatus(out DbStatus dbStatus, out string errorInfo);

        bool CreateDatabase();

        bool SynchronizeWithMs();

        /// <summary>
        /// This takes the same settings type as TestDatabaseConnectionSettings, so one settings
        /// object serves both calls.
        /// </summary>
        bool UpdateDatabaseConnectionSettings(DatabaseConnectionSettings databaseConnectionSettings);

        GisSettings GetGisSettings();

        bool UpdateGisSettings(GisSettings gisSettings);
        #endregion

        #region Smartphones
        /// <summary>
        /// Smartphone lists add sorting to paging: a SmartphoneSortType value and an isAscending
        /// flag.
        /// </summary>
        List<Smartphone> GetSmartphoneListByGroupIdList(List<int> groupListId, int? startIndex, int? count, SmartphoneSortType smartphoneSortType, bool isAscending);
        List<Smartphone> GetSmartphoneListBySmartphoneApp(string smartphoneAppName, int? startIndex, int? count, SmartphoneSortType smartphoneSortType, bool isAscending);

        /// <summary>
        /// Adds many smartphones to many groups in one call, while removal takes a single group id.
        /// </summary>
        List<Smartphone> AddSmartphoneListToGroups(List<Smartphone> smartphoneList, List<int> groupIdList);

        bool RemoveSmartphoneListFromGroup(List<int> smartphoneIdList, int groupId);
        bool DeleteSmartphoneList(List<int> smartphoneIdList);

        /// <summary>
        /// Returns a list even though it takes a single smartphone.
        /// </summary>
        List<Smartphone> UpdateSmartphone(Smartphone smartphone);
        int GetSmartphoneCountByApp(string smartphoneAppName);
        #endregion


        #region SmartphoneApp
        /// <summary>
        /// This optional id list is List&lt;int&gt; rather than IList&lt;int&gt;, so an array
        /// cannot be passed directly.
        /// </summary>
        List<SmartphoneApp> GetSmartphoneApps(List<int> smartphoneAppIdList = null);
        SmartphoneApp CreateSmartphoneApp(SmartphoneApp smartphoneApp);
        SmartphoneApp UpdateSmartphoneApp(SmartphoneApp smartphoneApp);
        bool DeleteSmartphoneApp(List<int> idList);
        #endregion

        #region SocialMediaApp
        /// <summary>
        /// Unlike GetSmartphoneApps, this id list has no default value.
        /// </summary>
        List<SocialMediaApp> GetSocialMediaApps(List<int> socialMediaAppIdList);
        SocialMediaApp CreateSocialMediaApp(SocialMediaApp socialMediaApp);
        SocialMediaApp UpdateSocialMediaApp(SocialMediaApp socialMediaApp);
        bool DeleteSocialMediaApp(List<int> idList);
        #endregion


        #region SocialMediaAccount

        List<SocialMediaAccount> GetSocialMediaAccountListByGroupIdList(List<int> groupListId, int? startIndex, int? count);
        List<SocialMediaAccount> AddSocialMediaAccountListToGroups(List<SocialMediaAccount> socialMediaAccounts, List<int> groupIdList);

        bool RemoveSocialMediaAccountListFromGroup(List<int> socialMediaAccountIdList, int groupId);

        List<SocialMediaAccount> UpdateSocialMediaAccounts(List<SocialMediaAccount> socialMediaAccounts);
        #endregion

        /// <summary>
        /// Selects GIS objects by an OutputType kind plus the ids of that kind.
        /// </summary>
        List<GisInformationObject> GetGisInformationObjectListByKind(OutputType kind, List<int> kindIds);

        DomainEmailSettings UpdateDomainEmailSettings(DomainEmailSettings domainEmailSettings);
        DomainEmailSettings CreateDomainEmailSettings(DomainEmailSettings domainEmailSettings);

        List<DomainEmailSettings> GetDomainEmailSettingsList(List<int> idList);

        bool DeleteDomainEmailSettingsList(List<int> idList);

        /// <summary>
        /// ExportDatabase returns a string and ImportDatabase takes a string, so the two share one
        /// string form.
        /// </summary>
        string ExportDatabase();

        void ImportDatabase(string data);
        /// <summary>
        /// Returns void, so a failure cannot be reported through a result value.
        /// </summary>
        void SendPushNotification(string uniqueIdentifier, string payload, bool sendToProduction);

        bool TestDatabaseConnectionSettings(DatabaseConnectionSettings databaseConnectionSettings);
    }
}
