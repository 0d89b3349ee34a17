/*
 * Gives a user interface one object for managing domains, groups, sites, contacts, servers,
 * templates, settings and the database, and keeps local lists of several entity kinds in step with
 * the results. Almost every public method has two paths. When `_facade` is set, the call goes
 * straight to it. Otherwise the request goes over the base client's connection: `Connect` runs
 * first if `IsConnected` is false, and where an answer `Message` comes back, `ValidateAnswer`
 * turns a missing answer or a reported error into an exception before the XML is parsed. Results
 * for cached kinds then pass through `SyncList`, which edits the matching private list in place
 * and raises `ListChanged` with the element type, so views can refresh after each change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Xml;
using System.Threading;
using Cylerio.ASE.CommunicationLibrary.MessageLibraries;
using Cylerio.ASE.CommunicationLibrary.MessageLibraries.Smartphones;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Communication;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.EventArgs;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Interfaces;

using Cylerio.ASE.DataModel.Configuration;

using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.ASE.ServerCode;
using Cylerio.CommonLibrary.Logging;
using Cylerio.ASE.CommonLibrary;
using Cylerio.CommonLibrary.Database;
using Email = Cylerio.ASE.DataModel.Emails.Email;
using Message = Cylerio.ASE.DataModel.Communication.Message;

namespace Cylerio.ASE.CommunicationLibrary.Clients
{
    public class GuiInterfaceClient : BaseInterfaceClient, IFacade
    {
         /// <summary>
         /// Cached entity lists, one per kind. The constructor creates each list once, `SyncList`
         /// and `SetToEmpty` only mutate them, and the public getters return these same instances,
         /// so a caller's reference always reflects later syncs.
         /// </summary>
         private List<SocialMediaApp> _socialMediaApps;
        private List<SmartphoneApp> _smartphoneApps;
        private List<SmsAccount> _smsAccounts;
        private List<SmtpServer> _smtpServers;
        private List<DomainEmailSettings> _domainEmailSettingsList;
        private List<Domain> _domainList; 
        private List<Site> _siteList;
        private List<Group> _groupList;

        /// <summary>
        /// Raised after any cache change, whether from `SyncList` or `SetToEmpty`, with the element
        /// type (for example `typeof(Group)`) so a listener can tell which list to reload.
        /// </summary>
        public event EventHandler<ItemChangedEventArgs<Type>> ListChanged;

        /// <summary>
        /// Upper bound on attempts for the methods that retry. With a value of 0 or less those
        /// loops never run and the method returns its default result, such as null, false or -1.
        /// </summary>
        private int _maxNumberOfTries = 3;

        /// <summary>
        /// Write-only. It replaces the value the constructor took from its `maxNumberOfTries`
        /// argument and affects only later calls.
        /// </summary>
        public int MaxNumberOfTries
        {
            set { _maxNumberOfTries = value; }
        }

        /// <summary>
        /// These getters expose the live cache lists rather than copies. Code that enumerates one
        /// while a sync runs on another thread can see it change.
        /// </summary>
        public List<SocialMediaApp> SocialMediaApps
        {
            get { return _socialMediaApps; }
        }

        public List<DomainEmailSettings> DomainEmailSettingsList
        {
            get { return _domainEmailSettingsList; }
        }

        public List<SmartphoneApp> SmartphoneApps
        {
            get { return _smartphoneApps; }
        }

        public List<Domain> DomainList
        {
            get { return _domainList; }
        }

        public List<SmsAccount> SmsAccounts
        {
            get { return _smsAccounts; }
        }

        public List<Site> SiteList
        {
            get { return _siteList; }
        }

        public List<SmtpServer> SmtpServers
        {
            get { return _smtpServers; }
        }

        public List<Group> GroupList
        {
            get { return _groupList; }
        }

        /// <summary>
        /// Loop flag for `TcpConnectionWorker`. It starts true, the constructor clears it and
        /// `Dispose` sets it again, which ends the worker's loop after its current sleep.
        /// </summary>
        private bool _stopThread = true;

        /// <summary>
        /// Local back end. When it is non-null, each method below calls it instead of sending a
        /// message.
        /// </summary>
        private Facade _facade;


        /// <summary>
        /// Builds the local facade and prepares its database before anything else, then creates
        /// every cache list and finally passes the endpoints, server id and timeout to the base
        /// class's `Initialize`.
        /// </summary>
        public GuiInterfaceClient(IPEndPoint[] ipEndPoints, string serverId, int timeOut, int maxNumberOfTries)
        {
            _facade = new Facade();
            // The database is initialized here, before the reconnect handler is attached, so the
            // facade has a database to work with from the first call.
            _facade.GlobalDataManager.InitializeDb();
            // Subscribed here and removed in `Dispose`. The handler lets the facade refresh itself
            // when it signals a database reconnect.
            _facade.ReconnectToDatabase += ReconnectToDatabase;

            _socialMediaApps = new List<SocialMediaApp>();
            _domainEmailSettingsList = new List<DomainEmailSettings>();
            _smartphoneApps = new List<SmartphoneApp>();
            _domainList = new List<Domain>();
            _smsAccounts = new List<SmsAccount>();
            _smtpServers = new List<SmtpServer>();
            _siteList = new List<Site>();
            _groupList = new List<Group>();
            // Overrides the field's default of 3 with the caller's value. For example, passing 5
            // lets the retrying methods attempt a request up to five times.
            _maxNumberOfTries = maxNumberOfTries;

            // Cleared before `Initialize` so that a connection worker started from here onward
            // keeps looping.
            _stopThread = false;

            Initialize(ipEndPoints, false, serverId, timeOut, false);
        }

        /// <summary>
        /// Handler for the facade's reconnect event. It asks the facade to update itself, and the
        /// null-conditional call skips that if `_facade` is null.
        /// </summary>
        private void ReconnectToDatabase(object sender, System.EventArgs e)
        {
            _facade?.DoUpdate();
        }

        /// <summary>
        /// Stops the worker loop and detaches the reconnect handler before the base class releases
        /// its resources. The order keeps the facade from calling back into an object that is being
        /// disposed.
        /// </summary>
        public override void Dispose()
        {
            _stopThread = true;

            _facade.ReconnectToDatabase -= ReconnectToDatabase;

            base.Dispose();
        }

        public void StartConnecting()
        {
        }

        #region Alerts and events

        /// <summary>
        /// Deletes every alert. The facade result is returned as is. On the message path, true is
        /// returned only after `ValidateAnswer` lets the answer through, so a server error surfaces
        /// as an exception rather than as false.
        /// </summary>
        public bool DeleteAllAlerts()
        {
            if (_facade != null)
            {
                return _facade.DeleteAllAlerts();
            }

            if (!IsConnected)
            {
                Connect();
            }
            var answer = BaseOutgoingMessagesClient.DeleteAllAlerts();
            ValidateAnswer(answer);

            return true;
        }

        #endregion

        #region Domains

        /// <summary>
        /// Saves a domain and merges the returned domain into `_domainList` by id. The returned
        /// object is the one the cache was synced with, so an entry not yet cached is added.
        /// </summary>
        public Domain UpdateDomain(Domain domain)
        {
            Domain resultDomain = null;
            if (_facade != null)
            {
                resultDomain = _facade.UpdateDomain(domain);
            }
            else
            {
                var answer = BaseOutgoingMessagesClient.UpdateDomain(domain);
                ValidateAnswer(answer);
                // The updated domain is read back from the answer XML, so the cache gets what the
                // server stored and not the argument.
                resultDomain = DomainMessageLibrary.GetUpdateDomainData(answer.GetXmlReader());
            }

            // `ItemChanged` updates the cached domain with the same id in place, or appends the
            // domain when no cached entry has that id.
            SyncList(ListChangedType.ItemChanged, new List<Domain> {resultDomain}, ref _domainList);

            return resultDomain;
        }

        /// <summary>
        /// Loads domains, optionally only those whose ids are in `list`, and replaces the whole
        /// domain cache with them.
        /// </summary>
        public List<Domain> GetDomains(IList<int> list = null)
        {
            
            List<Domain> resultDomains = null;
            if (_facade != null)
            {
                resultDomains = _facade.GetDomains(list);
            }
            else
            {
                if (!IsConnected)
                {
                    Connect();
                }
                resultDomains = BaseOutgoingMessagesClient.GetDomains(list);
            }

            if (resultDomains != null)
            {
                // The result is sorted by `Name` before the reset, so the cache and the returned
                // list keep alphabetical order. For example, names "b", "a" are stored as "a",
                // "b".
                resultDomains = resultDomains.OrderBy(x => x.Name).ToList();
                SyncList(ListChangedType.Reset, resultDomains, ref _domainList);
            }

            // The cache instance itself is returned, not the fetched list. If the fetch gave null,
            // the previous cache contents come back unchanged.
            return _domainList;
        }
        #endregion

        #region Groups

        /// <summary>
        /// Creates a group and adds the stored version to `_groupList`. The facade result and the
        /// parsed answer are both put into a list so that one `SyncList` call serves both paths.
        /// </summary>
        public Group CreateGroup(Group group)
        {
            List<Group> resultGroups = null;
            if (_facade != null)
            {
                var resultGroup = _facade.CreateGroup(group);
                resultGroups = new List<Group> {resultGroup};
            }
            else
            {
                if (!IsConnected)
                {
                    Connect();
                }
                var answer = BaseOutgoingMessagesClient.CreateGroup(group);
                ValidateAnswer(answer);

                // `GetGroupData` fills `resultGroups` from the answer XML. A null list from it
                // makes this method return null without touching the cache.
                GroupMessageLibrary.GetGroupData(answer.GetXmlReader(), out resultGroups);
            }

            if (resultGroups != null)
            {
                SyncList(ListChangedType.ItemAdded, resultGroups, ref _groupList);
                // Only the first parsed group is returned, even though every parsed group has been
                // synced into the cache.
                return resultGroups[0];
            }
            return null;
        }

        /// <summary>
        /// Updates a group and merges the stored version into `_groupList` by id.
        /// </summary>
        public Group UpdateGroup(Group group)
        {
            List<Group> resultGroups = null;
            if (_facade != null)
            {
                var resultGroup = _facade.UpdateGroup(group);
                resultGroups = new List<Group> { resultGroup };
            }
            else
            {
                if (!IsConnected)
                {
                    Connect();
                }
                var answer = BaseOutgoingMessagesClient.UpdateGroup(group);
                ValidateAnswer(answer);

                GroupMessageLibrary.GetGroupData(answer.GetXmlReader(), out resultGroups);
            }

            if (resultGroups != null)
            {
                // An id already in the cache is synced in place, keeping the cached object
                // reference. A new id is appended.
                SyncList(ListChangedType.ItemChanged, resultGroups, ref _groupList);
                return resultGroups[0];
            }

            return null;
        }

        /// <summary>
        /// Deletes groups by id on the back end, then removes them from the cache. It returns true
        /// whenever no exception was thrown.
        /// </summary>
        public bool DeleteGroups(List<int> idList)
        {
            List<Group> deletedGroups = null;
            if (_facade != null)
            {
                _facade.DeleteGroups(idList);
            }
            else
            {
                if (!IsConnected)
                {
                    Connect();
                }
                var answer = BaseOutgoingMessagesClient.DeleteGroups(idList);
                ValidateAnswer(answer);
            }

            // Placeholder groups built from the ids only supply `Id` values. `SyncList` uses them
            // to find and remove the real cached objects.
            deletedGroups = idList.Select(id => new Group(id)).ToList();
            SyncList(ListChangedType.ItemDeleted, deletedGroups, ref _groupList);
            return true;
        }

        /// <summary>
        /// Links a group to a site. On success, both cached sides are updated so the site lists the
        /// group and the group lists the site.
        /// </summary>
        public bool AddGroupToSite(int siteId, int groupId)
        {

            var success = false;
            if (_facade != null)
            {
                success = _facade.AddGroupToSite(siteId, groupId);
            }
            else
            {
                if (!IsConnected)
                {
                    Connect();
                }
                success = BaseOutgoingMessagesClient.AddGroupToSite(siteId, groupId);
            }
            // The cache is edited only after the back end reports success. On false the lists stay
            // untouched and false is returned.
            if (success)
            {
                var group = _groupList.Find(g => g.Id == groupId);
                var site = _siteList.Find((s) => s.Id == siteId);
                // Group-side bookkeeping is nested inside the site check, so a group that is
                // cached while its site is not stays unchanged.
                if (site != null)
                {
                    // The cached site is changed before `SyncList` runs. The `ItemChanged` sync
                    // then finds this same object by id and mainly serves to raise `ListChanged`
                    // for `Site`.
                    site.AddGroup(groupId);
                    SyncList(ListChangedType.ItemChanged, new List<Site> { site }, ref _siteList);
                    if (group != null)
                    {
                        group.AddSite(siteId);
                        SyncList(ListChangedType.ItemChanged, new List<Group> { group }, ref _groupList);
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// The reverse of `AddGroupToSite`. On success it drops the group id from the cached site
        /// and the site id from the cached group.
        /// </summary>
        public bool RemoveGroupFromSite(int siteId, int groupId)
        {
            var success = false;
            if (_facade != null)
            {
                success = _facade.RemoveGroupFromSite(siteId, groupId);
            }
            else
            {
                if (!IsConnected)
                {
                    Connect();
                }
                success = BaseOutgoingMessagesClient.RemoveGroupFromSite(siteId, groupId);
            }
            if (success)
            {
                var group = _groupList.Find(g => g.Id == groupId);
                var site = _siteList.Find((s) => s.Id == siteId);
                if (site != null)
                {
                    // `List<int>.Remove` deletes only the first matching id and does nothing when
                    // the id is absent, so a missing link is not an error here.
                    site.GroupList.Remove(groupId);
                    SyncList(ListChangedType.ItemChanged, new List<Site> { site }, ref _siteList);
                    if (group != null)
                    {
                        group.SiteList.Remove(siteId);
                        SyncList(ListChangedType.ItemChanged, new List<Group> { group }, ref _groupList);
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Loads groups, optionally filtered by id, and resets `_groupList` to them sorted by name.
        /// </summary>
        public List<Group> GetGroups(IList<int> groupIdList = null)
        {
            List<Group> resultGroups = null;
            if (_facade != null)
            {
                resultGroups = _facade.GetGroups(groupIdList);
            }
            else
            {

                if (!IsConnected)
                {
                    Connect();
                }
                var answer = BaseOutgoingMessagesClient.GetGroups(groupIdList);
                ValidateAnswer(answer);
                GroupMessageLibrary.GetGroupData(answer.GetXmlReader(), out resultGroups);
                
            }


            if (resultGroups != null)
            {
                resultGroups = resultGroups.OrderBy(x => x.Name).ToList();
                SyncList(ListChangedType.Reset, resultGroups, ref _groupList);
                // The sorted list returned here is a separate list from the cache. The cache
                // received its items through `AddRange`, so both hold the same group objects.
                return resultGroups;
            }
            return null;
        }
        #endregion

        #region Emails

        /// <summary>
        /// Adds e-mail contacts to a group and returns the contacts as the back end reports them.
        /// Nothing is cached for e-mails.
        /// </summary>
        public List<Email> AddEmailListToGroup(int groupId, List<Email> emailList)
        {

            List<Email> returnList = null;
            if (_facade != null)
            {
                returnList = _facade.AddEmailListToGroup(groupId, emailList);
            }
            else
            {
                if (!IsConnected)
                {
                    Connect();
                }

                Message answer = BaseOutgoingMessagesClient.AddEmailListToGroup(groupId, emailList);
                ValidateAnswer(answer);
                var messageElement = answer.GetMessageElement();
                // With no message element in the answer, `returnList` stays null, so the caller
                // can tell "no data" (null) apart from "empty list".
                if (messageElement != null)
                {
                    returnList = new List<Email>();
                    // Each child node is cast to `XmlElement` and deserialized. Children that
                    // deserialize to null are dropped, so the result can be shorter than the input
                    // list.
                    returnList.AddRange(messageElement.Cast<XmlElement>().Select(Email.DeSerializeObject).Where(email => email != null));
                }
            }


            return returnList;
        }

        /// <summary>
        /// Removes e-mail contacts by id. On the message path, success means only that a non-null
        /// answer arrived, because this answer is not passed to `ValidateAnswer`.
        /// </summary>
        public bool RemoveEmailsFromGroup(List<int> emailIdList)
        {
            if (_facade != null)
            {
                return _facade.RemoveEmailsFromGroup(emailIdList);
            }

            if (!IsConnected)
            {
                Connect();
            }
            if (BaseOutgoingMessagesClient.RemoveEmailsFromGroup(emailIdList) != null)
            {
                
                return true; 
            }
            return false;
        }

        /// <summary>
        /// Saves one e-mail contact. As in `RemoveEmailsFromGroup`, the message path returns true
        /// for any non-null answer without reading its error list.
        /// </summary>
        public bool UpdateEmail(Email email)
        {
            if (_facade != null)
            {
                return _facade.UpdateEmail(email);
            }

            if (!IsConnected)
            {
                Connect();
            }
            if (BaseOutgoingMessagesClient.UpdateEmail(email) != null)
            {
                
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pages through the e-mail contacts of the given groups. `startIndex` and `count` are
        /// forwarded unchanged on both paths, and null values are passed as is.
        /// </summary>
        public List<Email> GetEmailListByGroupIdList(List<int> groupListId, int? startIndex, int? count)
        {
            List<Email> returnList = null;
            if (_facade != null)
            {
                returnList = _facade.GetEmailListByGroupIdList(groupListId, startIndex, count);
            }
            else
            {
                if (!IsConnected)
                {
                    Connect();
                }
                var answer = BaseOutgoingMessagesClient.GetEmailsByGroupIds(groupListId, startIndex, count);
                ValidateAnswer(answer);
                // `ValidateAnswer` has already thrown on a null answer, so this check always
                // passes when reached.
                if (answer != null)
                {
                    var messageElement = answer.GetMessageElement();
                    if (messageElement != null)
                    {
                        returnList = new List<Email>();
                        returnList.AddRange(messageElement.Cast<XmlElement>().Select(Email.DeSerializeObject).Where(email => email != null));
                    }
                }
            }

            return returnList;
        }

        /// <summary>
        /// Site-based e-mail management is not available through this client. This method and the
        /// two after it throw `NotSupportedException` whatever the arguments.
        /// </summary>
        public bool AddEmailToSite(string emailAddress, string description, int msSiteId)
        {
            throw new NotSupportedException();
        }

        public bool DeleteEmailBySiteId(string emailAddress, int msSiteId)
        {
            throw new NotSupportedException();
        }

        public List<Email> GetEmailListFromDefaultGroupByMsSiteId(int msSiteId)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region Sms

        /// <summary>
        /// Adds SMS contacts to a group, using the same answer parsing as `AddEmailListToGroup`:
        /// each child element is deserialized, and entries that come back null are dropped.
        /// </summary>
        public List<Sms> AddSmsListToGroup(int groupId, List<Sms> smsList)
        {
            List<Sms> returnList = null;
            if (_facade != null)
            {
                returnList = _facade.AddSmsListToGroup(groupId, smsList);
            }
            else
            {
                if (!IsConnected)
                {
                    Connect();
                }
                var answer = BaseOutgoingMessagesClient.AddSmsListToGroup(groupId, smsList);
                ValidateAnswer(answer);
                var messageElement = answer.GetMessageElement();
                if (messageElement != null)
                {
                    returnList = new List<Sms>();
                    returnList.AddRange(messageElement.Cast<XmlElement>().Select(Sms.DeSerializeObject).Where(sms => sms != null));
                }
            }
            
            return returnList;
        }

        /// <summary>
        /// Deletes SMS contacts by id. The message path returns true for any non-null answer
        /// without running `ValidateAnswer`.
        /// </summary>
        public bool DeleteSmsList(List<int> smsIdList)
        {
            if (_facade != null)
            {
                return _facade.DeleteSmsList(smsIdList);
            }

            if (!IsConnected)
            {
                Connect();
            }
            if (BaseOutgoingMessagesClient.DeleteSmsList(smsIdList) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Saves one SMS contact and returns the first contact parsed from the answer, or null when
        /// the answer has no message element.
        /// </summary>
        public Sms UpdateSms(Sms sms)
        {
            if (_facade != null)
            {
                return _facade.UpdateSms(sms);
            }

            if (!IsConnected)
            {
                Connect();
            }
            var answer = BaseOutgoingMessagesClient.UpdateSms(sms);
            ValidateAnswer(answer);
            var messageElement = answer.GetMessageElement();
            if (messageElement != null)
            {
                var returnList = new List<Sms>();
                returnList.AddRange(messageElement.Cast<XmlElement>().Select(Sms.DeSerializeObject).Where(email => email != null));
                return returnList[0];
            }
            return null;
        }

        /// <summary>
        /// Pages through the SMS contacts of the given groups. This method returns early from the
        /// facade instead of sharing a single exit point.
        /// </summary>
        public List<Sms> GetSmsListByGroupIdList(List<int> groupIdList, int? startIndex, int? count)
        {
            if (_facade != null)
            {
                return _facade.GetSmsListByGroupIdList(groupIdList, startIndex, count);
            }

            if (!IsConnected)
            {
                Connect();
            }
            var answer = BaseOutgoingMessagesClient.GetSmsByGroupIdList(groupIdList, startIndex, count);
            ValidateAnswer(answer);
            List<Sms> returnList = null;
            var messageElement = answer.GetMessageElement();
            if (messageElement != null)
            {
                returnList = new List<Sms>();
                returnList.AddRange(messageElement.Cast<XmlElement>().Select(Sms.DeSerializeObject).Where(email => email != null));
            }
            return returnList;
        }

        /// <summary>
        /// Site-based SMS management is not available through this client. This method and the two
        /// after it throw `NotSupportedException`.
        /// </summary>
        public bool AddSmsToSite(string phoneNumber, string description, int msSiteId)
        {
            throw new NotSupportedException();
        }

        public bool DeleteSmsBySiteId(string phoneNumber, int msSiteId)
        {
            throw new NotSupportedException();
        }

        public List<Sms> GetSmsListFromDefaultGroupByMsSiteId(int msSiteId)
        {
            throw new NotSupportedException();
        }

        #endregion

     

        #region Smtp Servers

        /// <summary>
        /// Loads SMTP servers, optionally by id, and resets `_smtpServers` to the result.
        /// </summary>
        public List<SmtpServer> GetSmtpServers(IList<int> smtpServerIdList = null)
        {
            List<SmtpServer> smtpServerList = null;
            if (_facade != null)
            {
                smtpServerList = _facade.GetSmtpServers(smtpServerIdList);
            }
            else
            {
                if (!IsConnected)
                {
                    Connect();
                }
                var answer = BaseOutgoingMessagesClient.GetSmtpServers(smtpServerIdList);
                ValidateAnswer(answer);
                SmtpServerMessageLibrary.GetSmtpServerData(answer.GetXmlReader(), out smtpServerList);
            }
            // Unlike most getters here, the reset runs even when the result is null. `SyncList`
            // then clears the cache and adds nothing, so a null fetch leaves `_smtpServers` empty.
            SyncList(ListChangedType.Reset, smtpServerList, ref _smtpServers);
            return smtpServerList;
        }

        /// <summary>
        /// Creates an SMTP server, adds the stored version to the cache and returns the first
        /// element of the result list.
        /// </summary>
        public SmtpServer CreateSmtpServer(SmtpServer smtpServer)
        {
            List<SmtpServer> smtpServers = null;
            if (_facade != null)
            {
                var resultSmtpServer = _facade.CreateSmtpServer(smtpServer);
                smtpServers = new List<SmtpServer> {resultSmtpServer};
            }
            else
            {
                if (!IsConnected)
                {
                    Connect();
                }
                var answer = BaseOutgoingMessagesClient.CreateSmtpServer(smtpServer);
                ValidateAnswer(answer);
                SmtpServerMessageLibrary.GetSmtpServerData(answer.GetXmlReader(), out smtpServers);
            }
            SyncList(ListChangedType.ItemAdded, smtpServers, ref _smtpServers);
            return smtpServers[0];
        }

        /// <summary>
        /// Updates an SMTP server and syncs the stored version into the cache by id.
        /// </summary>
        public SmtpServer UpdateSmtpServer(SmtpServer smtpServer)
        {
            List<SmtpServer> smtpServers = null;
            if (_facade != null)
            {
                var resultSmtpServer = _facade.UpdateSmtpServer(smtpServer);
                smtpServers = new List<SmtpServer> { resultSmtpServer };
            }
            else
            {
                if (!IsConnected)
                {
                    Connect();
                }
                var answer = BaseOutgoingMessagesClient.UpdateSmtpServer(smtpServer);
                ValidateAnswer(answer);
                SmtpServerMessageLibrary.GetSmtpServerData(answer.GetXmlReader(), out smtpServers);
            }
            SyncList(ListChangedType.ItemChanged, smtpServers, ref _smtpServers);
            return smtpServers[0];
        }

        /// <summary>
        /// Deletes SMTP servers by id and drops them from the cache. It returns true unless an
        /// exception escapes.
        /// </summary>
        public bool DeleteSmtpServer(List<int> idList)
        {
            List<SmtpServer> deletedSmtpServer = null;
            if (_facade != null)
            {
                _facade.DeleteSmtpServer(idList);
            }
            else
            {
                if (!IsConnected)
                {
                    Connect();
                }
                var answer = BaseOutgoingMessagesClient.DeleteSmtpServer(idList);
                ValidateAnswer(answer);
            }
            // Placeholder `SmtpServer` objects carry only the ids needed to locate the cached
            // entries for removal.
            deletedSmtpServer = idList.Select(id => new SmtpServer(id)).ToList();
            SyncList(ListChangedType.ItemDeleted, deletedSmtpServer, ref _smtpServers);
            return true;
        }

        /// <summary>
        /// Attaches an SMTP server to a domain, then appends the server id to the cached domain's
        /// `SmtpServerIdList` if that domain is cached. It always returns true when nothing throws.
        /// </summary>
        public bool AddSmtpServerToDomain(int domainId, int smtpServerId)
        {
            if (_facade != null)
            {
                // The facade and message calls take the server id first and the domain id second,
                // the opposite of this method's parameter order. The third argument is null on
                // both paths.
                _facade.AddSmtpServerToDomain(smtpServerId, domainId, null);
            }
            else
            {
                if (!IsConnected)
                {
                    Connect();
                }
                var answer = BaseOutgoingMessagesClient.AddSmtpServerToDomain(smtpServerId, domainId, null);
                ValidateAnswer(answer);

            }
            var domain = _domainList.Find(d => d.Id == domainId);
            if (domain != null)
            {
                // `List.Add` does not check for an existing entry, so attaching the same server
                // twice leaves its id in the cached list twice.
                domain.SmtpServerIdList.Add(smtpServerId);
                SyncList(ListChangedType.ItemChanged, new List<Domain>{domain}, ref _domainList);
            }
            return true;
        }


        /// <summary>
        /// Detaches an SMTP server from a domain and removes one occurrence of its id from the
        /// cached domain's server list.
        /// </summary>
        public bool RemoveSmtpServerFromDomain(int domainId, int smtpServerId)
        {
            if (_facade != null)
            {
                _facade.RemoveSmtpServerFromDomain(smtpServerId, domainId, null);
            }
            else
            {
                if (!IsConnected)
                {
                    Connect();
                }
                var answer = BaseOutgoingMessagesClient.RemoveSmtpServerFromDomain(smtpServerId, domainId, null);
                ValidateAnswer(answer);
            }
            var domain = _domainList.Find(d => d.Id == domainId);
            if (domain != null)
            {
                // Only the first occurrence is removed. An id that was added twice leaves one copy
                // in the cached list.
                domain.SmtpServerIdList.Remove(smtpServerId);
                SyncList(ListChangedType.ItemChanged, new List<Domain> { domain }, ref _domainList);
            }
            return true;
        }

        #endregion

        #region Sms Accounts

        /// <summary>Makes the account the SMS account of the domain with that MS domain id.</summary>
        public bool SetSmsAccountToDomain(int smsAccountId, int msDomainId)
        {
            // Assigns the account on the back end, then mirrors the change in the cached domain.
            // The method returns true when no exception occurs.
            if (_facade != null)
            {
                _facade.SetSmsAccountToDomain(smsAccountId, msDomainId);
            }
            else
            {
                if (!IsConnected)
                {
                    Connect();
                }
                var answer = BaseOutgoingMessagesClient.SetSmsAccountToDomain(smsAccountId, msDomainId);
                ValidateAnswer(answer);
            }
            // The cached domain is matched on `MsgServerDomainId`, not on `Id`, because the
            // argument is that other id. A domain with no cached match is simply not updated
            // locally.
            var domain = _domainList.Find(d => d.MsgServerDomainId == msDomainId);
            if (domain != null)
            {
                domain.SmsAccountId = smsAccountId;
                SyncList(ListChangedType.ItemChanged, new List<Domain> { domain }, ref _domainList);
            }
            return true;
        }

        /// <summary>
        /// Loads SMS accounts, optionally by id. On a non-null result it resets `_smsAccounts` to
        /// it. On a null result it returns null and leaves the cache unchanged.
        /// </summary>
        public List<SmsAccount> GetSmsAccounts(IList<int> smsAccountIdList = null)
        {
            List<SmsAccount> smsAccountList = null;
            if (_facade != null)
            {
                smsAccountList = _facade.GetSmsAccounts(smsAccountIdList);
            }
            else
            {
                if (!IsConnected)
                {
                    Connect();
                }
                var answer = BaseOutgoingMessagesClient.GetSmsAccounts(smsAccountIdList);
                ValidateAnswer(answer);
                SmsAccountMessageLibrary.GetSmsAccountData(answer.GetXmlReader(), out smsAccountList);
            }

            if (smsAccountList != null)
            {
                SyncList(ListChangedType.Reset, smsAccountList, ref _smsAccounts);
                return smsAccountList;
            }
            return null;
        }

        /// <summary>
        /// Creates an SMS account and adds the stored version to the cache. On the facade path a
        /// null result leaves `smsAccounts` null, and the `ItemAdded` sync then changes nothing but
        /// still raises `ListChanged`.
        /// </summary>
        public SmsAccount CreateSmsAccount(SmsAccount smsAccount)
        {
            List<SmsAccount> smsAccounts = null;
            if (_facade != null)
            {
                var resultSmsAccount = _facade.CreateSmsAccount(smsAccount);
                if (resultSmsAccount != null)
                {
                    smsAccounts = new List<SmsAccount> { resultSmsAccount };
                }
            }
            else
            {
                if (!IsConnected)
                {
                    Connect();
                }
                var answer = BaseOutgoingMessagesClient.CreateSmsAccount(smsAccount);
                ValidateAnswer(answer);
                SmsAccountMessageLibrary.GetSmsAccountData(answer.GetXmlReader(), out smsAccounts);
            }
            SyncList(ListChangedType.ItemAdded, smsAccounts, ref _smsAccounts);
            return smsAccounts[0];
        }

        /// <summary>
        /// Updates an SMS account and syncs the stored version into `_smsAccounts` by id, following
        /// the same null handling as `CreateSmsAccount`.
        /// </summary>
        public SmsAccount UpdateSmsAccount(SmsAccount smsAccount)
        {
            List<SmsAccount> smsAccounts = null;
            if (_facade != null)
            {
                var resultSmsAccount = _facade.UpdateSmsAccount(smsAccount);
                if (resultSmsAccount != null)
                {
                    smsAccounts = new List<SmsAccount> { resultSmsAccount };
                }
            }
            else
            {
                if (!IsConnected)
                {
                    Connect();
                }
                var answer = BaseOutgoingMessagesClient.UpdateSmsAccount(smsAccount);
                ValidateAnswer(answer);
                SmsAccountMessageLibrary.GetSmsAccountData(answer.GetXmlReader(), out smsAccounts);
            }
            SyncList(ListChangedType.ItemChanged, smsAccounts, ref _smsAccounts);
            return smsAccounts[0];
        }

        /// <summary>
        /// Deletes SMS accounts by id, removes them from the cache through id-only placeholders,
        /// and returns true when nothing throws.
        /// </summary>
        public bool DeleteSmsAccount(List<int> idList)
        {
            List<SmsAccount> deletedSmsAccounts;
            if (_facade != null)
            {
                _facade.DeleteSmsAccount(idList);
            }
            else
            {
                if (!IsConnected)
                {
                    Connect();
                }
                var answer = BaseOutgoingMessagesClient.DeleteSmsAccount(idList);
                ValidateAnswer(answer);
            }
            deletedSmsAccounts = idList.Select(id => new SmsAccount(id)).ToList();
            SyncList(ListChangedType.ItemDeleted, deletedSmsAccounts, ref _smsAccounts);
            return true;
        }

        #endregion

        #region Sites

        /// <summary>
        /// Loads sites, optionally by id, and resets `_siteList` to them sorted by name. A null
        /// result returns null and leaves the cache as it was.
        /// </summary>
        public List<Site> GetSites(IList<int> siteIdList = null)
        {
            List<Site> resultSites;
            if (_facade != null)
            {
                resultSites = _facade.GetSites(siteIdList);
            }
            else
            {
                if (!IsConnected)
                {
                    Connect();
                }
                var answer = BaseOutgoingMessagesClient.GetSitesBySiteIds(siteIdList);
                ValidateAnswer(answer);
                SiteMessageLibrary.GetSiteData(answer.GetXmlReader(), out resultSites);
            }

            if (resultSites != null)
            {
                resultSites = resultSites.OrderBy(x => x.Name).ToList();
                SyncList(ListChangedType.Reset, resultSites, ref _siteList);
                return resultSites;
            }
            return null;
        }

        #endregion

        #region Smartphone Apps

        /// <summary>
        /// Loads smartphone apps. The message client returns a parsed answer here. A null result is
        /// returned without touching `_smartphoneApps`.
        /// </summary>
        public List<SmartphoneApp> GetSmartphoneApps(List<int> idList)
        {
            List<SmartphoneApp> results=null;
            if (_facade != null)
            {
                results = _facade.GetSmartphoneApps(idList);
            }
            else
            {
                if (!IsConnected)
                {
                    Connect();
                }
                var answer = BaseOutgoingMessagesClient.GetSmartphoneApps(idList);
                ValidateAnswer(answer);
                SmartphoneAppMessageLibrary.GetSmartphoneAppData(answer.GetXmlReader(), out results);
            }
            if (results != null)
            {
                SyncList(ListChangedType.Reset, results, ref _smartphoneApps);
            }
            return results;
        }

        /// <summary>
        /// Updates a smartphone app and merges the stored version into `_smartphoneApps` by id,
        /// returning the first entry of the result.
        /// </summary>
        public SmartphoneApp UpdateSmartphoneApp(SmartphoneApp smartphoneApp)
        {
            List<SmartphoneApp> results = null;
            
            if (_facade != null)
            {
               var resultSmartphoneApp = _facade.UpdateSmartphoneApp(smartphoneApp);
               results = new List<SmartphoneApp>{resultSmartphoneApp};
            }
            else
            {

                if (!IsConnected)
                {
                    Connect();
                }
                var answer = BaseOutgoingMessagesClient.UpdateSmartphoneApp(smartphoneApp);
                ValidateAnswer(answer);
                SmartphoneAppMessageLibrary.GetSmartphoneAppData(answer.GetXmlReader(), out results);
            }
            SyncList(ListChangedType.ItemChanged, results, ref _smartphoneApps);
            return results[0];
        }

        /// <summary>
        /// Creates a smartphone app and adds the stored version to the cache, returning the first
        /// entry of the result.
        /// </summary>
        public SmartphoneApp CreateSmartphoneApp(SmartphoneApp smartphoneApp)
        {
            List<SmartphoneApp> results = null;
            if (_facade != null)
            {
                var resultSmartphoneApp = _facade.CreateSmartphoneApp(smartphoneApp);
                results = new List<SmartphoneApp>{resultSmartphoneApp};
            }
            else
            {
                if (!IsConnected)
                {
                    Connect();
                }
                var answer = BaseOutgoingMessagesClient.CreateSmartphoneApp(smartphoneApp);
                ValidateAnswer(answer);
                SmartphoneAppMessageLibrary.GetSmartphoneAppData(answer.GetXmlReader(), out results);
            }
            SyncList(ListChangedType.ItemAdded, results, ref _smartphoneApps);
            return results[0];
        }

        /// <summary>
        /// Deletes smartphone apps. The message client reports a bool here, so no `ValidateAnswer`
        /// step is needed.
        /// </summary>
        public bool DeleteSmartphoneApp(List<int> idList)
        {
            bool isSuccess;
            if (_facade != null)
            {
                isSuccess = _facade.DeleteSmartphoneApp(idList);
            }
            else
            {
                if (!IsConnected)
                {
                    Connect();
                }
                isSuccess = BaseOutgoingMessagesClient.DeleteSmartphoneApp(idList);
            }
            // The cache is changed only when the delete succeeded, so a failed delete leaves the
            // apps visible locally.
            if (isSuccess)
            {
                List<SmartphoneApp> deletedSmartphoneApps = idList.Select(id => new SmartphoneApp(id)).ToList();
                SyncList(ListChangedType.ItemDeleted, deletedSmartphoneApps, ref _smartphoneApps);
            }
            return isSuccess;
        }

        #endregion

        #region Smartphones

        /// <summary>
        /// Returns the smartphones of the given groups, one page at a time, sorted by
        /// `smartphoneSortType` in the direction set by `isAscending`. Nothing is cached.
        /// </summary>
        public List<Smartphone> GetSmartphoneListByGroupIdList(List<int> idList, int? startIndex, int? count, SmartphoneSortType smartphoneSortType, bool isAscending)
        {
            if (_facade != null)
            {
                return _facade.GetSmartphoneListByGroupIdList(idList, startIndex, count, smartphoneSortType, isAscending);
            }
            if (!IsConnected)
            {
                Connect();
            }
            var smartphones = new List<Smartphone>();
            Message answer = BaseOutgoingMessagesClient.GetSmartphoneListByGroupIdList(idList, startIndex, count, smartphoneSortType, isAscending);
            ValidateAnswer(answer);
            var reader = answer.GetXmlReader();
            // The answer is scanned element by element. Every element named "Smartphone", at any
            // depth, becomes one deserialized smartphone, kept in document order.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "Smartphone")
                {

                    // `ReadSubtree` hands the deserializer a reader limited to this element and
                    // its children.
                    var smartphone = Smartphone.Deserialize(reader.ReadSubtree());
                    smartphones.Add(smartphone);
                }
            }
            return smartphones;
        }

        /// <summary>
        /// Pages through the smartphones registered for one app, identified by app name.
        /// </summary>
        public List<Smartphone> GetSmartphoneListBySmartphoneApp(string smartphoneAppName, int? startIndex, int? count, SmartphoneSortType smartphoneSortType, bool isAscending)
        {
            if (_facade != null)
            {
                return _facade.GetSmartphoneListBySmartphoneApp(smartphoneAppName, startIndex, count, smartphoneSortType, isAscending);
            }
            if (!IsConnected)
            {
                Connect();
            }

            // This request is wrapped in a dedicated message object, and the answer is read back
            // as a typed object through `GetMessageData`.
            var getSmartphoneListBySmartphoneApp = new GetSmartphoneListBySmartphoneApp(smartphoneAppName, startIndex, count, smartphoneSortType, isAscending);
            var answer = BaseOutgoingMessagesClient.GetSmartphoneListBySmartphoneApp(getSmartphoneListBySmartphoneApp);
            ValidateAnswer(answer);
            var result = SmartphoneMessageLibrary.GetMessageData<GetSmartphoneListBySmartphoneAppAnswer>(answer.GetXmlReader());
            return result.SmartphoneList;
        }

        /// <summary>
        /// Adds smartphones to each of the given groups and returns the smartphones parsed from the
        /// answer, using the same element scan as `GetSmartphoneListByGroupIdList`.
        /// </summary>
        public List<Smartphone> AddSmartphoneListToGroups(List<Smartphone> smartphoneListList, List<int> groupIdList)
        {
            if (_facade != null)
            {
               return _facade.AddSmartphoneListToGroups(smartphoneListList, groupIdList);
            }
            var smartphones = new List<Smartphone>();

            if (!IsConnected)
            {
                Connect();
            }
            Message answer = BaseOutgoingMessagesClient.AddSmartphoneListToGroups(smartphoneListList, groupIdList);
            ValidateAnswer(answer);
            var reader = answer.GetXmlReader();
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "Smartphone")
                {
                    
                    var smartphone = Smartphone.Deserialize(reader.ReadSubtree());
                    smartphones.Add(smartphone);
                }
            }
            return smartphones;
        }

        /// <summary>
        /// Removes smartphones from one group. On the message path it returns true once
        /// `ValidateAnswer` has let the answer through.
        /// </summary>
        public bool RemoveSmartphoneListFromGroup(List<int> smartphoneIdList, int groupId)
        {
            if (_facade != null)
            {
                return _facade.RemoveSmartphoneListFromGroup(smartphoneIdList, groupId);
            }
            if (!IsConnected)
            {
                Connect();
            }
            var answer = BaseOutgoingMessagesClient.RemoveSmartphoneListFromGroup(smartphoneIdList, groupId);
            ValidateAnswer(answer);

            
            return true;
        }

        /// <summary>
        /// Saves a smartphone and returns the smartphones read back from the answer by
        /// `GetSmartphones`, so the result is a list even though a single object is passed in.
        /// </summary>
        public List<Smartphone> UpdateSmartphone(Smartphone smartphone)
        {

            if (_facade != null)
            {
                return _facade.UpdateSmartphone(smartphone);
            }

            if (!IsConnected)
            {
                Connect();
            }
            var answer = BaseOutgoingMessagesClient.UpdateSmartphone(smartphone);
            ValidateAnswer(answer);
            return GetSmartphones(answer);
            
            
        }

       

        /// <summary>
        /// Sends a push notification to the device identified by `uniqueIdentifier`. On the facade
        /// path it returns right after the call, and on the message path a failure surfaces only as
        /// an exception from `ValidateAnswer`.
        /// </summary>
        public void SendPushNotification(string uniqueIdentifier, string payload, bool sendToProduction)
        {
            if (_facade != null)
            {
                _facade.SendPushNotification(uniqueIdentifier, payload, sendToProduction);
                return;
            }
            if (!IsConnected)
            {
                Connect();
            }

            Message answer = BaseOutgoingMessagesClient.SendPushNotification(uniqueIdentifier, payload, sendToProduction);
            ValidateAnswer(answer);
        }

       

        /// <summary>
        /// Counts the smartphones registered for an app. The message path builds a request object
        /// and reads `Count` from the typed answer.
        /// </summary>
        public int GetSmartphoneCountByApp(string smartphoneAppName)
        {
            if (_facade != null)
            {
                return _facade.GetSmartphoneCountByApp(smartphoneAppName);
            }
            if (!IsConnected)
            {
                Connect();
            }
            var getSmartphoneCountByApp = new GetSmartphoneCountByApp(smartphoneAppName);
            var answer = BaseOutgoingMessagesClient.GetSmartphoneCountByApp(getSmartphoneCountByApp);
            ValidateAnswer(answer);
            var result = SmartphoneMessageLibrary.GetMessageData<GetSmartphoneCountByAppAnswer>(answer.GetXmlReader());
            return result.GetSmartphoneCountByApp.Count;
        }

       

        /// <summary>
        /// Deletes smartphones by id through a request object. It returns true unless
        /// `ValidateAnswer` throws.
        /// </summary>
        public bool DeleteSmartphoneList(List<int> smartphoneIdList)
        {
            if (_facade != null)
            {
                return _facade.DeleteSmartphoneList(smartphoneIdList);
            }

            if (!IsConnected)
            {
                Connect();
            }
            var deleteSmartphoneList = new DeleteSmartphoneList(smartphoneIdList);
            var answer = BaseOutgoingMessagesClient.DeleteSmartphoneList(deleteSmartphoneList);
            ValidateAnswer(answer);
            return true;
        }
        #endregion

        #region Social Media

        /// <summary>
        /// Collects every "SocialMediaAccount" element in the answer, at any depth, into a list in
        /// document order. An answer with no such elements gives an empty list, not null.
        /// </summary>
        private static List<SocialMediaAccount> GetSocialMediaAccounts(Message answer)
        {
            var smartphones = new List<SocialMediaAccount>();
            var reader = answer.GetXmlReader();
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "SocialMediaAccount")
                {

                    var smartphone = SocialMediaAccount.Deserialize(reader.ReadSubtree());
                    smartphones.Add(smartphone);
                }
            }
            return smartphones;
        }

        /// <summary>
        /// Loads social media apps. On the message path it retries up to `_maxNumberOfTries` times,
        /// stopping at the first non-null result.
        /// </summary>
        public List<SocialMediaApp> GetSocialMediaApps(List<int> idList)
        {
            List<SocialMediaApp> results = null;
            if (_facade != null)
            {
                results = _facade.GetSocialMediaApps(idList);
            }
            else
            {
                // The connection is checked again before each attempt, so a drop between tries
                // triggers a reconnect. With three tries and null on every attempt, three requests
                // are sent and `results` stays null.
                for (int i = 0; i < _maxNumberOfTries; i++)
                {
                    if (!IsConnected)
                    {
                        Connect();
                    }
                    results = BaseOutgoingMessagesClient.GetSocialMediaApps(idList);
                    if (results != null)
                    {
                        break;
                    }
                }
            }
            // The reset runs even for a null result, which clears `_socialMediaApps`, for example
            // after every try failed.
            SyncList(ListChangedType.Reset, results, ref _socialMediaApps);
            return results;
        }

        /// <summary>
        /// Updates a social media app. Each message attempt validates and parses its answer, and an
        /// exception from `ValidateAnswer` ends the loop at once.
        /// </summary>
        public SocialMediaApp UpdateSocialMediaApp(SocialMediaApp socialMediaApp)
        {
            List<SocialMediaApp> results = null;
            if (_facade != null)
            {
                var resultSocialMediaApp = _facade.UpdateSocialMediaApp(socialMediaApp);
                results = new List<SocialMediaApp> { resultSocialMediaApp };
            }
            else
            {
                for (int i = 0; i < _maxNumberOfTries; i++)
                {
                    if (!IsConnected)
                    {
                        Connect();
                    }
                    var answer = BaseOutgoingMessagesClient.UpdateSocialMediaApp(socialMediaApp);
                    ValidateAnswer(answer);
                    SocialMediaAppMessageLibrary.GetSocialMediaAppData(answer.GetXmlReader(), out results);
                }
            }

            if (results != null)
            {
                // The cache is synced with the passed-in `socialMediaApp`, while the caller gets
                // the first parsed result.
                SyncList(ListChangedType.ItemChanged, new List<SocialMediaApp>{socialMediaApp}, ref _socialMediaApps);
                return results[0];
            }
            return null;
        }

        /// <summary>
        /// Creates a social media app with retries, stopping at the first attempt that parses to a
        /// non-null list, then adds the result to the cache.
        /// </summary>
        public SocialMediaApp CreateSocialMediaApp(SocialMediaApp socialMediaApp)
        {
            List<SocialMediaApp> results = null;
            
            if (_facade != null)
            {
                var resultSocialMediaApp = _facade.CreateSocialMediaApp(socialMediaApp);
                results = new List<SocialMediaApp> { resultSocialMediaApp };
            }
            else
            {
                for (int i = 0; i < _maxNumberOfTries; i++)
                {
                    if (!IsConnected)
                    {
                        Connect();
                    }
                    var answer = BaseOutgoingMessagesClient.CreateSocialMediaApp(socialMediaApp);
                    ValidateAnswer(answer);
                    SocialMediaAppMessageLibrary.GetSocialMediaAppData(answer.GetXmlReader(), out results);
                    if (results != null)
                    {
                        break;
                    }
                }
            }
            if (results != null)
            {
                SyncList(ListChangedType.ItemAdded, results, ref _socialMediaApps);
                return results[0];
            }
            return null;
        }

        /// <summary>
        /// Deletes social media apps with retries until the client reports success or the tries run
        /// out.
        /// </summary>
        public bool DeleteSocialMediaApp(List<int> idList)
        {
            bool isSuccess = false;
            if (_facade != null)
			{
				isSuccess = _facade.DeleteSocialMediaApp(idList);
			}
            else
            {
                for (int i = 0; i < _maxNumberOfTries; i++)
                {
                    if (!IsConnected)
                    {
                        Connect();
                    }
                    isSuccess = BaseOutgoingMessagesClient.DeleteSocialMediaApp(idList);
                    if (isSuccess)
                    {
                        break;
                    }
                }
            }
            // The id-only placeholders and the `ItemDeleted` sync below run whatever `isSuccess`
            // holds. The flag only decides the return value.
            var deletedSocialMediaApps = new List<SocialMediaApp>();
            foreach (var id in idList)
            {
                deletedSocialMediaApps.Add(new SocialMediaApp(id));
            }
            SyncList(ListChangedType.ItemDeleted, deletedSocialMediaApps, ref _socialMediaApps);
            return isSuccess;
        }
        /// <summary>
        /// Pages through the social media accounts of the given groups, parsed with
        /// `GetSocialMediaAccounts`. Nothing is cached.
        /// </summary>
        public List<SocialMediaAccount> GetSocialMediaAccountListByGroupIdList(List<int> groupListId, int? startIndex,
            int? count)
        {
            if (_facade != null)
            {
                return _facade.GetSocialMediaAccountListByGroupIdList(groupListId,startIndex, count);
            }

            if (!IsConnected)
            {
                Connect();
            }
            var answer = BaseOutgoingMessagesClient.GetSocialMediaAccountListByGroupIdList(groupListId, startIndex, count);
            ValidateAnswer(answer);
            return GetSocialMediaAccounts(answer);
        }

        /// <summary>
        /// Adds social media accounts to the given groups and returns the accounts parsed from the
        /// answer.
        /// </summary>
        public List<SocialMediaAccount> AddSocialMediaAccountListToGroups(List<SocialMediaAccount> socialMediaAccounts,
            List<int> groupIdList)
        {
            if (_facade != null)
            {
                return _facade.AddSocialMediaAccountListToGroups(socialMediaAccounts, groupIdList);
            }

            if (!IsConnected)
            {
                Connect();
            }
            var answer = BaseOutgoingMessagesClient.AddSocialMediaAccountListToGroups(socialMediaAccounts, groupIdList);
            ValidateAnswer(answer);
            return GetSocialMediaAccounts(answer);
        }

        /// <summary>
        /// Removes social media accounts from one group. On the message path it returns true once
        /// the answer passes `ValidateAnswer`.
        /// </summary>
        public bool RemoveSocialMediaAccountListFromGroup(List<int> socialMediaAccountIdList, int groupId)
        {
            if (_facade != null)
            {
                return _facade.RemoveSocialMediaAccountListFromGroup(socialMediaAccountIdList, groupId);
            }

            if (!IsConnected)
            {
                Connect();
            }
            var answer = BaseOutgoingMessagesClient.RemoveSocialMediaAccountListFromGroup(socialMediaAccountIdList, groupId);
            ValidateAnswer(answer);
            return true;
        }

        /// <summary>
        /// Saves several social media accounts in one request and returns those read back from the
        /// answer.
        /// </summary>
        public List<SocialMediaAccount> UpdateSocialMediaAccounts(List<SocialMediaAccount> socialMediaAccounts)
        {
            if (_facade != null)
            {
                return _facade.UpdateSocialMediaAccounts(socialMediaAccounts);
            }

            if (!IsConnected)
            {
                Connect();
            }
            var answer = BaseOutgoingMessagesClient.UpdateSocialMediaAccount(socialMediaAccounts);
            ValidateAnswer(answer);
            return GetSocialMediaAccounts(answer);
           
        }
         #endregion

        #region GisMapObjects
        /// <summary>
        /// Returns the GIS information objects of one kind, limited to `kindIds`.
        /// </summary>
        public List<GisInformationObject> GetGisInformationObjectListByKind(OutputType kind,
           List<int> kindIds)
        {
            if (_facade != null)
            {
                return _facade.GetGisInformationObjectListByKind(kind, kindIds);
            }

            // The loop body returns on its first pass, or throws from `ValidateAnswer`, so it
            // sends at most one request. The final null is reached only when `_maxNumberOfTries`
            // is 0 or less.
            for (var i = 0; i < _maxNumberOfTries; i++)
            {
                if (!IsConnected)
                {
                    Connect();
                }
                var answer = BaseOutgoingMessagesClient.GetGisInformationObjectByKindList(kind, kindIds);
                ValidateAnswer(answer);
                var gisInformationObjectList = new List<GisInformationObject>();
                var reader = answer.GetXmlReader();
                while (reader.Read())
                {
                    // Elements are matched on `TagLibrary.GisInformationTag` rather than a string
                    // literal. Each match is deserialized from its own subtree.
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == TagLibrary.GisInformationTag)
                    {

                        var gisInformationObject = GisInformationObject.Deserialize(reader.ReadSubtree());
                        gisInformationObjectList.Add(gisInformationObject);
                    }
                }
                return gisInformationObjectList;
            }
            return null;
        }
        #endregion

        #region Domain email settings

        /// <summary>
        /// Updates a domain's e-mail settings with retries, stopping at the first non-null result.
        /// A null after all tries returns null and leaves the cache untouched.
        /// </summary>
        public DomainEmailSettings UpdateDomainEmailSettings(DomainEmailSettings domainEmailSettings)
        {
            DomainEmailSettings resultDomainEmailSettings = null;
            
            if (_facade != null)
            {
                resultDomainEmailSettings = _facade.UpdateDomainEmailSettings(domainEmailSettings);
            }
            else
            {
                for (var i = 0; i < _maxNumberOfTries; i++)
                {
                    if (!IsConnected)
                    {
                        Connect();
                    }
                    resultDomainEmailSettings = BaseOutgoingMessagesClient.UpdateDomainEmailSettings(domainEmailSettings);
                    if (resultDomainEmailSettings != null)
                    {
                        break;
                    }
                }
            }

            if (resultDomainEmailSettings != null)
            {
                // The cache is synced with the argument, while the back end's result is what gets
                // returned.
                SyncList(ListChangedType.ItemChanged, new List<DomainEmailSettings>{domainEmailSettings}, ref _domainEmailSettingsList);
                return resultDomainEmailSettings;
            }
            return null;
        }

        /// <summary>
        /// Creates domain e-mail settings with retries, following the same rules as the update.
        /// </summary>
        public DomainEmailSettings CreateDomainEmailSettings(DomainEmailSettings domainEmailSettings)
        {
            DomainEmailSettings resultDomainEmailSettings = null;
            if (_facade != null)
            {
                resultDomainEmailSettings = _facade.CreateDomainEmailSettings(domainEmailSettings);
            }
            else
            {
                for (var i = 0; i < _maxNumberOfTries; i++)
                {
                    if (!IsConnected)
                    {
                        Connect();
                    }
                    resultDomainEmailSettings = BaseOutgoingMessagesClient.CreateDomainEmailSettings(domainEmailSettings);
                    if (resultDomainEmailSettings != null)
                    {
                        break;
                    }
                }
            }
            if (resultDomainEmailSettings != null)
            {
                // `ItemChanged` is used for a creation. `SyncList` handles it exactly like
                // `ItemAdded`, appending the entry when its id is not yet cached.
                SyncList(ListChangedType.ItemChanged, new List<DomainEmailSettings> { domainEmailSettings }, ref _domainEmailSettingsList);
                return resultDomainEmailSettings;
            }
            return null;
        }

        /// <summary>
        /// Loads domain e-mail settings with retries and resets `_domainEmailSettingsList` only
        /// when a non-null list came back.
        /// </summary>
        public List<DomainEmailSettings> GetDomainEmailSettingsList(List<int> idList)
        {
            List<DomainEmailSettings> results = null;
            if (_facade != null)
            {
                results = _facade.GetDomainEmailSettingsList(idList);
            }
            else
            {
                for (var i = 0; i < _maxNumberOfTries; i++)
                {
                    if (!IsConnected)
                    {
                        Connect();
                    }
                    results = BaseOutgoingMessagesClient.GetDomainEmailSettingsList(idList);
                    if (results != null)
                    {
                        break;
                    }
                }
            }
            if (results != null)
            {
                SyncList(ListChangedType.Reset, results, ref _domainEmailSettingsList);
            }
            return results;
        }

        /// <summary>
        /// Deletes domain e-mail settings with retries and returns whether the delete succeeded.
        /// </summary>
        public bool DeleteDomainEmailSettingsList(List<int> idList)
        {
            var isSuccess = false;
            List<DomainEmailSettings> deletedDomainEmailSettings=null;
            if (_facade != null)
            {
                isSuccess = _facade.DeleteDomainEmailSettingsList(idList);
            }
            else
            {
                for (var i = 0; i < _maxNumberOfTries; i++)
                {
                    if (!IsConnected)
                    {
                        Connect();
                    }
                    isSuccess = BaseOutgoingMessagesClient.DeleteDomainEmailSettings(idList);
                    if (isSuccess)
                    {
                        break;
                    }
                }
            }
            // Placeholders are built only on success. On failure `deletedDomainEmailSettings`
            // stays null, so the sync below removes nothing but still raises `ListChanged`.
            if (isSuccess)
            {
                deletedDomainEmailSettings=new List<DomainEmailSettings>();
                foreach (var id in idList)
                {
                    deletedDomainEmailSettings.Add(new DomainEmailSettings(id));
                }
            }
            SyncList(ListChangedType.ItemDeleted, deletedDomainEmailSettings, ref _domainEmailSettingsList);
            return isSuccess;
        }

        #endregion
        #region Privates
        /// <summary>
        /// Empties all eight caches, raising `ListChanged` once per kind right after each clear. It
        /// bypasses `SyncList` and has no back-end call.
        /// </summary>
        public void SetToEmpty()
        {
            
            _smartphoneApps.Clear();
            OnListChanged(new ItemChangedEventArgs<Type>(typeof (SmartphoneApp)));
            _socialMediaApps.Clear();
            OnListChanged(new ItemChangedEventArgs<Type>(typeof(SocialMediaApp)));
            _domainEmailSettingsList.Clear();
            OnListChanged(new ItemChangedEventArgs<Type>(typeof(DomainEmailSettings)));
            _domainList.Clear();
            OnListChanged(new ItemChangedEventArgs<Type>(typeof(Domain)));
            _smsAccounts.Clear();
            OnListChanged(new ItemChangedEventArgs<Type>(typeof(SmsAccount)));
            _smtpServers.Clear();
            OnListChanged(new ItemChangedEventArgs<Type>(typeof(SmtpServer)));
            _siteList.Clear();
            OnListChanged(new ItemChangedEventArgs<Type>(typeof(Site)));
            _groupList.Clear();
            OnListChanged(new ItemChangedEventArgs<Type>(typeof(Group)));
        }
        #endregion

        #region Database

        /// <summary>
        /// Loads events by id. The answer is parsed element by element, and entries that
        /// deserialize to null are dropped. Events are not cached.
        /// </summary>
        public List<Event> GetEvents(IList<int> eventIdList)
        {
            
            List<Event> returnList = null;
            if (_facade != null)
            {
                returnList = _facade.GetEvents(eventIdList);
            }
            else
            {

                if (!IsConnected)
                {
                    Connect();
                }
                var answer = BaseOutgoingMessagesClient.GetEvents(eventIdList);
                ValidateAnswer(answer);
                var messageElement = answer.GetMessageElement();
                if (messageElement != null)
                {
                    returnList = new List<Event>();
                    returnList.AddRange(messageElement.Cast<XmlElement>().Select(Event.DeSerializeObject).Where(@event => @event != null));
                }
            }
            return returnList;
        }

        /// <summary>
        /// Deletes every event. It returns true on the message path once `ValidateAnswer` has let
        /// the answer through.
        /// </summary>
        public bool DeleteAllEvents()
        {

            if (_facade != null)
            {
                return _facade.DeleteAllEvents();
            }

            if (!IsConnected)
            {
                Connect();
            }
            var answer = BaseOutgoingMessagesClient.DeleteAllEvents();
            ValidateAnswer(answer);
            return true;
        }

        /// <summary>
        /// Reports whether the database can be used and why not, through the two out parameters.
        /// </summary>
        public bool GetDbStatus(out Cylerio.ASE.CommonLibrary.DbStatus dbStatus, out string errorInfo)
        {
            // Defaults are assigned up front. Each branch then passes the same out parameters on,
            // so the callee's values are what the caller finally sees.
            dbStatus = Cylerio.ASE.CommonLibrary.DbStatus.NotConnected;
            errorInfo = "";
            if (_facade != null)
            {
                return _facade.GetDbStatus(out dbStatus, out errorInfo);
            }

            if (!IsConnected)
            {
                Connect();
            }
            return BaseOutgoingMessagesClient.GetDbStatus(out dbStatus, out errorInfo);
        }

        /// <summary>
        /// Creates the database. The message client returns a bool here, which is passed through
        /// without `ValidateAnswer`.
        /// </summary>
        public bool CreateDatabase()
        {
            if (_facade != null)
            {
                 return _facade.CreateDatabase();
            }

            if (!IsConnected)
            {
                Connect();
            }
            var answer = BaseOutgoingMessagesClient.CreateDatabase();
            return answer;
        }

        /// <summary>
        /// Exports the database and returns the exported text. On the message path that text is
        /// extracted from the answer by `DbMessageLibrary`.
        /// </summary>
        public string ExportDatabase()
        {
            if (_facade != null)
            {
                return _facade.ExportDatabase();
            }
            if (!IsConnected)
            {
                Connect();
            }
            var answer = BaseOutgoingMessagesClient.ExportDatabase();
            ValidateAnswer(answer);

            return DbMessageLibrary.GetExportDbData(answer.GetXmlReader());
        }

        /// <summary>
        /// Imports data that is presumably from `ExportDatabase`. The method returns nothing, so a
        /// failure on the message path surfaces only as an exception.
        /// </summary>
        public void ImportDatabase(string data)
        {
            if (_facade != null)
            {
                _facade.ImportDatabase(data);
            }
            else
            {
                if (!IsConnected)
                {
                    Connect();
                }
                var answer = BaseOutgoingMessagesClient.ImportDatabase(data);
                ValidateAnswer(answer);
            }
        }

        /// <summary>
        /// Tests connection settings through the facade only.
        /// </summary>
        public bool TestDatabaseConnectionSettings(DatabaseConnectionSettings databaseConnectionSettings)
        {
            if (_facade != null)
            {
                return _facade.TestDatabaseConnectionSettings(databaseConnectionSettings);
            }
            // With no facade there is no message-based test, so the result is always false here.
            return false;
        }
        #endregion

        #region Synchronize

        /// <summary>
        /// Starts synchronization with the MS side and returns true once the answer passes
        /// validation.
        /// </summary>
        public bool SynchronizeWithMs()
        {
            if (_facade != null)
            {
                return _facade.SynchronizeWithMs();
            }
            if (!IsConnected)
            {
                Connect();
            }
            var answer = BaseOutgoingMessagesClient.SynchronizeWithMs();
            ValidateAnswer(answer);
            
            return true;
        }

        #endregion

        #region Configuration

        /// <summary>
        /// Reads the settings for one configuration type. `result` starts as null and is filled by
        /// the message library's parser.
        /// </summary>
        public ConfigurationSettings GetConfigurationSettings(ConfigurationType configurationType)
        {
            if (_facade != null)
            {
                return _facade.GetConfigurationSettings(configurationType);
            }
            ConfigurationSettings result = null;
            if (!IsConnected)
            {
                Connect();
            }
            var answer = BaseOutgoingMessagesClient.GetConfigurationSettings(configurationType);
            ValidateAnswer(answer);
            ConfigurationMessageLibrary.GetGetConfigurationSettingsData(answer.GetXmlReader(), out result);

            return result;
        }

        /// <summary>
        /// Saves configuration settings, retrying until the client reports success or
        /// `_maxNumberOfTries` attempts have been made.
        /// </summary>
        public bool UpdateConfigurationSettings(ConfigurationSettings configurationSettings)
        {
            if (_facade != null)
            {
                return _facade.UpdateConfigurationSettings(configurationSettings);
            }
            bool result = false;
            // This retry pattern repeats through the rest of the file: reconnect if needed, send,
            // and stop at the first success. For example, with 3 tries and false, false, true,
            // exactly three requests go out and true is returned.
            for (int i = 0; i < _maxNumberOfTries; i++)
            {
                if (!IsConnected)
                {
                    Connect();
                }

                result = BaseOutgoingMessagesClient.UpdateConfigurationSettings(configurationSettings);
                if (result)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Saves database connection settings with the same retry-until-true loop.
        /// </summary>
        public bool UpdateDatabaseConnectionSettings(DatabaseConnectionSettings databaseConnectionSettings)
        {
            if (_facade != null)
            {
                return _facade.UpdateDatabaseConnectionSettings(databaseConnectionSettings);
            }
            bool result = false;
            for (int i = 0; i < _maxNumberOfTries; i++)
            {
                if (!IsConnected)
                {
                    Connect();
                }

                result = BaseOutgoingMessagesClient.UpdateDatabaseConnectionSettings(databaseConnectionSettings);
                if (result)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Reads GIS settings, retrying until a non-null object arrives. Null means every attempt
        /// failed.
        /// </summary>
        public GisSettings GetGisSettings()
        {
            if (_facade != null)
            {
                return _facade.GetGisSettings();
            }
            GisSettings result = null;
            for (int i = 0; i < _maxNumberOfTries; i++)
            {
                if (!IsConnected)
                {
                    Connect();
                }

                result = BaseOutgoingMessagesClient.GetGisSettings();
                if (result != null)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Saves GIS settings, retrying until the client reports success.
        /// </summary>
        public bool UpdateGisSettings(GisSettings gisSettings)
        {
            if (_facade != null)
            {
                return _facade.UpdateGisSettings(gisSettings);
            }
            bool result = false;
            for (int i = 0; i < _maxNumberOfTries; i++)
            {
                if (!IsConnected)
                {
                    Connect();
                }

                result = BaseOutgoingMessagesClient.UpdateGisSettings(gisSettings);
                if (result)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Saves a set of ASE servers with retries. It returns false only if every attempt failed.
        /// </summary>
        public bool UpdateAseServers(IList<AseServer> aseServers)
        {
            if (_facade != null)
            {
                return _facade.UpdateAseServers(aseServers);
            }
            bool result = false;
            for (int i = 0; i < _maxNumberOfTries; i++)
            {
                if (!IsConnected)
                {
                    Connect();
                }

                result = BaseOutgoingMessagesClient.UpdateAseServers(aseServers);
                if (result)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Lists ASE servers, optionally by id, returning the first non-null result directly from
        /// inside the loop.
        /// </summary>
        public List<AseServer> GetAseServers(IList<int> idList = null)
        {
            if (_facade != null)
            {
                return _facade.GetAseServers(idList);
            }
            List<AseServer> result = null;
            for (int i = 0; i < _maxNumberOfTries; i++)
            {
                if (!IsConnected)
                {
                    Connect();
                }

                result = BaseOutgoingMessagesClient.GetAseServers(idList);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }
        #endregion

        #region AseMsServer

        /// <summary>
        /// Links MS servers to one ASE server. The dictionary is forwarded as is. Its keys and
        /// values are interpreted by the back end.
        /// </summary>
        public bool AddMsServersToAseServer(int serverNameId, IDictionary<int, int> msServerIndexList)
        {
            if (_facade != null)
            {
                return _facade.AddMsServersToAseServer(serverNameId, msServerIndexList);
            }
            bool result = false;
            for (int i = 0; i < _maxNumberOfTries; i++)
            {
                if (!IsConnected)
                {
                    Connect();
                }

                result = BaseOutgoingMessagesClient.AddMsServersToAseServer(serverNameId, msServerIndexList);
                if (result)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Removes specific ASE-to-MS server links, given as key/value pairs, retrying until
        /// success.
        /// </summary>
        public bool RemoveMsServersFromAseServers(IList<KeyValuePair<int, int>> serverIdList)
        {
            if (_facade != null)
            {
                return _facade.RemoveMsServersFromAseServers(serverIdList);
            }
            bool result = false;
            for (int i = 0; i < _maxNumberOfTries; i++)
            {
                if (!IsConnected)
                {
                    Connect();
                }

                result = BaseOutgoingMessagesClient.RemoveMsServersFromAseServers(serverIdList);
                if (result)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Removes all MS server links of the listed ASE servers, retrying until success.
        /// </summary>
        public bool RemoveAseMsServersByAseServers(IList<int> serverNameIdList)
        {
            if (_facade != null)
            {
                return _facade.RemoveAseMsServersByAseServers(serverNameIdList);
            }
            bool result = false;
            for (int i = 0; i < _maxNumberOfTries; i++)
            {
                if (!IsConnected)
                {
                    Connect();
                }

                result = BaseOutgoingMessagesClient.RemoveAseMsServersByAseServers(serverNameIdList);
                if (result)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Removes all ASE links of the listed MS servers, retrying until success.
        /// </summary>
        public bool RemoveAseMsServersByMsServers(IList<int> msServerIdList)
        {
            if (_facade != null)
            {
                return _facade.RemoveAseMsServersByMsServers(msServerIdList);
            }
            bool result = false;
            for (int i = 0; i < _maxNumberOfTries; i++)
            {
                if (!IsConnected)
                {
                    Connect();
                }

                result = BaseOutgoingMessagesClient.RemoveAseMsServersByMsServer(msServerIdList);
                if (result)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Rewrites the MS server index mapping of one ASE server, retrying until success.
        /// </summary>
        public bool UpdateAseMsServersIndexes(int serverNameId, IDictionary<int, int> msServerIndexList)
        {
            if (_facade != null)
            {
                return _facade.UpdateAseMsServersIndexes(serverNameId, msServerIndexList);
            }
            bool result = false;
            for (int i = 0; i < _maxNumberOfTries; i++)
            {
                if (!IsConnected)
                {
                    Connect();
                }

                result = BaseOutgoingMessagesClient.UpdateAseMsServerIndexes(serverNameId, msServerIndexList);
                if (result)
                {
                    break;
                }
            }
            return result;
        }

        #endregion

        #region MsServer

        /// <summary>
        /// Creates an MS server and returns it as read back from the answer, or null when no
        /// attempt yields an element.
        /// </summary>
        public MsServer CreateMsServer(MsServer msServer)
        {
            if (_facade != null)
            {
                return _facade.CreateMsServer(msServer);
            }
            for (int i = 0; i < _maxNumberOfTries; i++)
            {
                if (!IsConnected)
                {
                    Connect();
                }

                var answer = BaseOutgoingMessagesClient.CreateMsServer(msServer);
                ValidateAnswer(answer);
                
                if (answer != null)
                {
                    var xmlElement = answer.GetMessageElement();

                    // Only the first child of the message element is deserialized and returned. An
                    // answer with a message element but no children falls through to the next try.
                    if (xmlElement != null)
                        foreach (var xmlElem in xmlElement)
                        {
                            return MsServer.DeSerializeObject((XmlElement) xmlElem);
                        }
                }
            }
            return null;
        }

        /// <summary>
        /// Deletes MS servers by id, retrying until success.
        /// </summary>
        public bool DeleteMsServers(IList<int> idList)
        {
            if (_facade != null)
            {
                return _facade.DeleteMsServers(idList);
            }
            bool result = false;
            for (int i = 0; i < _maxNumberOfTries; i++)
            {
                if (!IsConnected)
                {
                    Connect();
                }

                result = BaseOutgoingMessagesClient.DeleteMsServers(idList);
                if (result)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Updates an MS server, retrying until success.
        /// </summary>
        public bool UpdateMsServer(MsServer msServer)
        {
            if (_facade != null)
            {
                return _facade.UpdateMsServer(msServer);
            }
            bool result = false;
            for (int i = 0; i < _maxNumberOfTries; i++)
            {
                if (!IsConnected)
                {
                    Connect();
                }

                result = BaseOutgoingMessagesClient.UpdateMsServer(msServer);
                if (result)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Lists MS servers, optionally by id, retrying until a non-null list arrives.
        /// </summary>
        public List<MsServer> GetMsServers(IList<int> idList = null)
        {
            if (_facade != null)
            {
                return _facade.GetMsServers(idList);
            }
            List<MsServer> result = null;
            for (int i = 0; i < _maxNumberOfTries; i++)
            {
                if (!IsConnected)
                {
                    Connect();
                }

                result = BaseOutgoingMessagesClient.GetMsServers(idList);
                if (result != null)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Lists MS servers for the given ASE server ids, retrying until a non-null list arrives.
        /// </summary>
        public List<MsServer> GetAvailableMsServers(IList<int> serverNameIdList)
        {
            if (_facade != null)
            {
                return _facade.GetAvailableMsServers(serverNameIdList);
            }
            List<MsServer> result = null;
            for (int i = 0; i < _maxNumberOfTries; i++)
            {
                if (!IsConnected)
                {
                    Connect();
                }

                result = BaseOutgoingMessagesClient.GetAvailableMsServers(serverNameIdList);
                if (result != null)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Lists MS servers already linked to the given ASE servers, with the same retry rule.
        /// </summary>
        public List<MsServer> GetMsServersByAseServers(IList<int> serverNameIdList)
        {
            if (_facade != null)
            {
                return _facade.GetMsServersByAseServers(serverNameIdList);
            }
            List<MsServer> result = null;
            for (int i = 0; i < _maxNumberOfTries; i++)
            {
                if (!IsConnected)
                {
                    Connect();
                }

                result = BaseOutgoingMessagesClient.GetMsServersByAseServers(serverNameIdList);
                if (result != null)
                {
                    break;
                }
            }
            return result;
        }

        #endregion

        #region Template

        /// <summary>
        /// Creates a template and returns the order value the back end assigned to it.
        /// </summary>
        public int CreateTemplate(Template template)
        {
            if (_facade != null)
            {
                return _facade.CreateTemplate(template);
            }
            // -1 marks failure. Any value of 0 or more counts as success and ends the retries. For
            // example, a try count of 0 returns -1 at once.
            int newTemplateOrder = -1;

            for (int i = 0; i < _maxNumberOfTries; i++)
            {
                if (!IsConnected)
                {
                    Connect();
                }

                newTemplateOrder = BaseOutgoingMessagesClient.CreateTemplate(template);
                if (newTemplateOrder >= 0)
                {
                    break;
                }
            }
            return newTemplateOrder;
        }

        /// <summary>
        /// Deletes templates by id, retrying until success.
        /// </summary>
        public bool DeleteTemplates(IList<int> idList)
        {
            if (_facade != null)
            {
                return _facade.DeleteTemplates(idList);
            }
            bool result = false;
            for (int i = 0; i < _maxNumberOfTries; i++)
            {
                if (!IsConnected)
                {
                    Connect();
                }

                result = BaseOutgoingMessagesClient.DeleteTemplates(idList);
                if (result)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Updates a template, retrying until success.
        /// </summary>
        public bool UpdateTemplate(Template template)
        {
            if (_facade != null)
            {
                return _facade.UpdateTemplate(template);
            }
            bool result = false;
            for (int i = 0; i < _maxNumberOfTries; i++)
            {
                if (!IsConnected)
                {
                    Connect();
                }

                result = BaseOutgoingMessagesClient.UpdateTemplate(template);
                if (result)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Lists templates, optionally by id, retrying until a non-null list arrives.
        /// </summary>
        public List<Template> GetTemplates(IList<int> idList = null)
        {
            if (_facade != null)
            {
                return _facade.GetTemplates(idList);
            }
            List<Template> result = null;
            for (int i = 0; i < _maxNumberOfTries; i++)
            {
                if (!IsConnected)
                {
                    Connect();
                }

                result = BaseOutgoingMessagesClient.GetTemplates(idList);
                if (result != null)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Lists templates for the given ASE server ids, retrying until a non-null list arrives.
        /// </summary>
        public List<Template> GetAvailableTemplates(IList<int> serverNameIdList)
        {
            if(_facade != null)
            {
                return _facade.GetAvailableTemplates(serverNameIdList);
            }
            List<Template> result = null;
            for (int i = 0; i < _maxNumberOfTries; i++)
            {
                if (!IsConnected)
                {
                    Connect();
                }

                result = BaseOutgoingMessagesClient.GetAvailableTemplates(serverNameIdList);
                if (result != null)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Lists templates linked to the given ASE servers, with the same retry rule.
        /// </summary>
        public List<Template> GetTemplatesByAseServers(IList<int> serverNameIdList)
        {
            if (_facade != null)
            {
                return _facade.GetTemplatesByAseServers(serverNameIdList);
            }
            List<Template> result = null;
            for (int i = 0; i < _maxNumberOfTries; i++)
            {
                if (!IsConnected)
                {
                    Connect();
                }

                result = BaseOutgoingMessagesClient.GetTemplatesByAseServers(serverNameIdList);
                if (result != null)
                {
                    break;
                }
            }
            return result;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Gate for every parsed answer. Callers rely on it throwing, so that they never parse an
        /// empty or error answer.
        /// </summary>
        private void ValidateAnswer(Message answer)
        {
            // A null answer is treated as a timeout and raised as an exception, which also ends
            // any retry loop that called it.
            if (answer == null)
            {
                throw new Exception("The MNS did not respond in time. Check if the service is reachable or increase the timeout.");
            }
            var errorList = StandardAnswerMessage.ParseErrorList(answer.GetXmlReader());
            if (errorList != null && errorList.Count > 0)
            {
                // The errors are joined with no separator. The seed is null, and null plus a
                // string gives that string, so errors "A" and "B" produce the message "AB".
                throw new Exception(errorList.Aggregate((string) null, (current, error) => current + error));
            }
        }

        /// <summary>
        /// Keeps the connection alive until `_stopThread` is set. When disconnected it reconnects
        /// and waits 5 seconds. When connected it sends a status request and waits 60 seconds if
        /// the link is still up.
        /// </summary>
        private void TcpConnectionWorker()
        {
            while (!_stopThread)
            {
                try
                {
                    if (!IsConnected)
                    {
                        Connect();
                        Thread.Sleep(5000);
                    }
                    else
                    {
                        BaseOutgoingMessagesClient.SendStatusRequestMessage();
                        // If the status request revealed a dropped link, there is no wait here, so
                        // the next pass reconnects immediately.
                        if (IsConnected)
                        {
                            Thread.Sleep(60000);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Exceptions are logged instead of ending the loop. The 1-second pause keeps a
                    // repeating failure from spinning the thread.
                    Logger.LogException(e);
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// Applies a change to one cache list in place and then always raises `ListChanged` for
        /// `T`, even when nothing changed. `outList` is never reassigned, so references handed out
        /// earlier stay valid.
        /// </summary>
        private void SyncList<T>(ListChangedType listChangedType, IEnumerable<T> inList, ref List<T> outList) where T : class, IId_Object
        {
            switch (listChangedType)
            {
                case ListChangedType.Reset:
                    // Reset replaces the contents. A null `inList` leaves the list empty, which is
                    // how a failed fetch can clear a cache.
                    outList.Clear();
                    if (inList != null)
                    {
                        outList.AddRange(inList);
                    }
                    break;
                case ListChangedType.ItemAdded:
                // Added and changed items are handled alike: an item whose id is absent is
                // appended, otherwise the cached object absorbs the new values through `Sync` and
                // keeps its place and reference.
                case ListChangedType.ItemChanged:
                    if (inList != null)
                    {
                        foreach (var itemToChange in inList)
                        {
                            // A null result from the id lookup means no cached item has that id.
                            T itemFound = itemToChange.Id.GetItemById(outList);
                            if (itemFound == null)
                            {
                                outList.Add(itemToChange);
                            }
                            else
                            {
                                itemFound.Sync(itemToChange);
                            }
                        }
                    }
                    break;
                case ListChangedType.ItemDeleted:
                    if (inList != null)
                    {
                        foreach (var itemToDelete in inList)
                        {
                            T itemFound = itemToDelete.Id.GetItemById(outList);
                            // If the id is not cached, `itemFound` is null and `List.Remove`
                            // simply returns false, so deleting an unknown id is harmless. Only
                            // the first match is removed.
                            outList.Remove(itemFound);
                        }
                    }
                    break;
            }
            // Raised after every switch branch, including one given a null `inList`.
            OnListChanged(new ItemChangedEventArgs<Type>(typeof(T)));
        }

        /// <summary>
        /// The null-conditional call does nothing when no handler is attached. Handlers run on the
        /// calling thread.
        /// </summary>
        private void OnListChanged(ItemChangedEventArgs<Type> args)
        {
            ListChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Scans the answer for every "Smartphone" element and deserializes each from its own
        /// subtree. This is the same parse that `GetSmartphoneListByGroupIdList` and
        /// `AddSmartphoneListToGroups` write out inline.
        /// </summary>
        private static List<Smartphone> GetSmartphones(Message answer)
        {
            var smartphones = new List<Smartphone>();
            var reader = answer.GetXmlReader();
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "Smartphone")
                {

                    var smartphone = Smartphone.Deserialize(reader.ReadSubtree());
                    smartphones.Add(smartphone);
                }
            }
            return smartphones;
        }
        #endregion
    }
}
