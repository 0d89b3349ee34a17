/*
 * Wraps a message client so that a GUI can manage domains, groups, sites, contacts, servers,
 * templates, apps and settings on a remote service. Most public methods follow the same path:
 * reconnect if IsConnected is false, send one request through BaseOutgoingMessagesClient, parse
 * the XML answer with a message library, and for cached entity types merge the result into a local
 * list through SyncList. SyncList then raises ListChanged with the element type, so views can
 * reload the matching list. Some methods instead retry the request up to _maxNumberOfTries times.
 * Callers construct the client, call StartConnecting once to launch the keep-alive thread, and
 * call Dispose to stop it.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml;
using Cylerio.ASE.CommonLibrary;
using Cylerio.CommonLibrary.Logging;
using Cylerio.ASE.CommunicationLibrary.MessageLibraries;
using Cylerio.ASE.CommunicationLibrary.MessageLibraries.Smartphones;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Communication;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.Database;
using Cylerio.ASE.DataModel.EventArgs;

#endregion

namespace Cylerio.ASE.CommunicationLibrary.Clients
{
/// <summary>
/// Facade over the outgoing message client. It keeps eight in-memory lists that mirror server data,
/// and the GUI reads them through the read-only properties below.
/// </summary>
public class GuiInterfaceClient : BaseInterfaceClient, IFacade
{
    #region fields

    /// <summary>
    /// Keep-alive thread. It is created in the constructor but only starts in StartConnecting, and
    /// a Thread object can be started only once.
    /// </summary>
    private readonly Thread _tcpConnectionThread;

    /// <summary>
    /// Local mirror of social media apps. It is replaced by GetSocialMediaApps and merged by
    /// create, update and delete.
    /// </summary>
    private List<SocialMediaApp> _socialMediaApps;
    /// <summary>
    /// Upper bound for the retry loops. If the value is zero or negative, those loops never run and
    /// the methods return their initial value (false, null or -1) without sending anything.
    /// </summary>
    private int _maxNumberOfTries = 3;

    /// <summary>
    /// Stop flag read by TcpConnectionWorker at the top of each loop pass. It is true until the
    /// constructor clears it and becomes true again in Dispose.
    /// </summary>
    private bool _stopThread = true;

    #endregion fields

    #region Properties

    /// <summary>
    /// Raised after every SyncList call and once per list in SetToEmpty. The event argument carries
    /// the element type, such as typeof(Group), so subscribers know which cached list to reread. It
    /// fires on whichever thread made the change.
    /// </summary>
    public event EventHandler<ItemChangedEventArgs<Type>> ListChanged;

    /// <summary>
    /// Write-only setter. It changes the retry count for later calls only, not for a loop already
    /// running.
    /// </summary>
    public int MaxNumberOfTries
    {
      set { _maxNumberOfTries = value; }
    }

    /// <summary>
    /// Returns the cached list itself, not a copy. Callers therefore see later SyncList changes,
    /// and anything they change themselves alters the cache.
    /// </summary>
    public List<SocialMediaApp> SocialMediaApps
    {
      get { return _socialMediaApps; }
    }
    /// <summary>
    /// Local mirror of domain email settings. It is filled by GetDomainEmailSettingsList and merged
    /// by the create, update and delete methods.
    /// </summary>
    private List<DomainEmailSettings> _domainEmailSettingsList;

    public List<DomainEmailSettings> DomainEmailSettingsList
    {
      get { return _domainEmailSettingsList; }
    }

    /// <summary>
    /// Local mirror of smartphone apps. It is filled by GetSmartphoneApps.
    /// </summary>
    private List<SmartphoneApp> _smartphoneApps;

    public List<SmartphoneApp> SmartphoneApps
    {
      get { return _smartphoneApps; }
    }

    /// <summary>
    /// Local mirror of domains. AddSmtpServerToDomain and RemoveSmtpServerFromDomain look domains
    /// up here, so it must be loaded before those calls.
    /// </summary>
    private List<Domain> _domainList;

    public List<Domain> DomainList
    {
      get { return _domainList; }
    }

    /// <summary>
    /// Local mirror of SMS accounts. It is filled by GetSmsAccounts.
    /// </summary>
    private List<SmsAccount> _smsAccounts;

    public List<SmsAccount> SmsAccounts
    {
      get { return _smsAccounts; }
    }

    /// <summary>
    /// Local mirror of sites. The group-to-site link methods look sites up here.
    /// </summary>
    private List<Site> _siteList;

    public List<Site> SiteList
    {
      get { return _siteList; }
    }

    /// <summary>
    /// Local mirror of SMTP servers. It is filled by GetSmtpServers.
    /// </summary>
    private List<SmtpServer> _smtpServers;

    public List<SmtpServer> SmtpServers
    {
      get { return _smtpServers; }
    }

    /// <summary>
    /// Local mirror of groups. The group-to-site link methods update it together with the site
    /// list.
    /// </summary>
    private List<Group> _groupList;

    public List<Group> GroupList
    {
      get { return _groupList; }
    }

    #endregion Properties

    #region Startup/shutdown

    /// <summary>
    /// Initializes a new instance of the GuiInterfaceClient class.
    /// </summary>
    public GuiInterfaceClient(IPEndPoint[] ipEndPoints, string serverId, int timeOut, int maxNumberOfTries)
    {
      // Every cache is created before anything else, so SyncList and SetToEmpty can call Clear and
      // Add without null checks.
      _socialMediaApps = new List<SocialMediaApp>();
      _domainEmailSettingsList = new List<DomainEmailSettings>();

      _smartphoneApps = new List<SmartphoneApp>();
      _domainList = new List<Domain>();
      _smsAccounts = new List<SmsAccount>();
      _smtpServers = new List<SmtpServer>();
      _siteList = new List<Site>();
      _groupList = new List<Group>();

      // Replaces the field default of 3 with the value the caller passed in.
      _maxNumberOfTries = maxNumberOfTries;

      // The flag is cleared before the thread exists, so the worker loop runs as soon as
      // StartConnecting starts it.
      _stopThread = false;
      // IsBackground lets the process exit even while this thread is sleeping inside its loop.
      _tcpConnectionThread = new Thread(TcpConnectionWorker)
        {
          IsBackground = true,
          Name = "TcpConnectionThread"
        };
      // Passes the endpoints, server id and timeout to the base class. No connection is made here;
      // Connect is called later, either by the worker or by the first request.
      Initialize(ipEndPoints, false, serverId, timeOut, false);
    }

    /// <summary>
    /// Shut downs all thread
    /// </summary>
    public override void Dispose()
    {
      // Setting the flag does not interrupt the worker. It leaves the loop at its next check,
      // which can be up to 60 seconds later if it is in the connected-state sleep.
      _stopThread = true;
      base.Dispose();
    }

    /// <summary>
    /// start connecting to server over TCP and TCP keep alive
    /// </summary>
    public void StartConnecting()
    {
      // Call this once after construction. A second call throws ThreadStateException because a
      // thread cannot be restarted.
      _tcpConnectionThread.Start();
    }
    
    #endregion Startup/shutdown

    #region MSMEssageService functions

    /// <summary>
    /// Uses the common pattern: connect on demand, then return the boolean from the message client
    /// unchanged. Nothing is cached.
    /// </summary>
    public bool DeleteAllAlerts()
    {
      if (!IsConnected)
      {
        Connect();
      }

      return BaseOutgoingMessagesClient.DeleteAllAlerts();
    }

    public Domain UpdateDomain(Domain domain)
    {
      // ValidateAnswer throws if no answer arrives or the answer carries errors, so the parser
      // below only ever sees a successful answer.
      Message updateDomainMessage = BaseOutgoingMessagesClient.UpdateDomain(domain);
      ValidateAnswer(updateDomainMessage);

      var updatedDomain = DomainMessageLibrary.GetUpdateDomainData(updateDomainMessage.GetXmlReader());

      // Merges the domain returned by the server, matched by Id. An existing cached instance is
      // updated in place through Sync; otherwise the domain is appended.
      SyncList(ListChangedType.ItemChanged, new List<Domain> { updatedDomain }, ref _domainList);

      return updatedDomain;
    }

    /// <summary>
    /// Lists all Domains
    /// </summary>
    public List<Domain> GetDomains(IList<int> list = null)
    {
      // Short form of the connect-on-demand check used throughout.
      if (!IsConnected)
        Connect();

      var result = BaseOutgoingMessagesClient.GetDomains(list);

      // The cache is reset only when the server returned a list. A null result leaves the previous
      // contents and raises no ListChanged.
      if (result != null)
      {
        SyncList(ListChangedType.Reset, result, ref _domainList);
      }

      return result;
    }

    public Group CreateGroup(Group group)
    {
      if (!IsConnected)
      {
        Connect();
      }

      // A null answer skips parsing and the method returns null. Only a parsed, non-null list
      // reaches the cache.
      var answer = BaseOutgoingMessagesClient.CreateGroup(group);
      if (answer != null)
      {
        List<Group> groups;
        GroupMessageLibrary.GetGroupData(answer.GetXmlReader(), out groups);
        if (groups != null)
        {
          // All parsed groups are merged as additions, but only the first one is returned to the
          // caller.
          SyncList(ListChangedType.ItemAdded, groups, ref _groupList);
          return groups[0];
        }
      }
      return null;
    }

    public Group UpdateGroup(Group group)
    {
      if (!IsConnected)
      {
        Connect();
      }

      // Same flow as CreateGroup, except the groups are merged as changes. Cached instances with
      // matching ids are updated in place.
      var answer = BaseOutgoingMessagesClient.UpdateGroup(group);
      if (answer != null)
      {
        List<Group> groups;
        GroupMessageLibrary.GetGroupData(answer.GetXmlReader(), out groups);
        if (groups != null)
        {
          SyncList(ListChangedType.ItemChanged, groups, ref _groupList);
          return groups[0];
        }
      }
      return null;
    }

    public bool DeleteGroups(List<int> idList)
    {
      if (!IsConnected)
      {
        Connect();
      }

      var answer = BaseOutgoingMessagesClient.DeleteGroups(idList);
      if (answer != null)
      {
        var deletedGroups = idList.Select(id => new Group(id)).ToList();

        SyncList(ListChangedType.ItemDeleted, deletedGroups, ref _groupList);
      }

      return (true);
    }

    public bool AddGroupToSite(int siteId, int groupId)
    {
      if (!IsConnected)
      {
        Connect();
      }

      // The caches are touched only when the server reports success. On false, both lists stay as
      // they were.
      bool success = BaseOutgoingMessagesClient.AddGroupToSite(siteId, groupId);
      if (success)
      {
        // Both lookups use the local caches. An id missing from a cache yields null instead of
        // throwing.
        var group = _groupList.Find(g => g.Id == groupId);
        var site = _siteList.Find(s => s.Id == siteId);
        // The group side is updated only inside the site branch. For example, if site 4 is cached
        // but group 9 is not, site 4 gains group 9, ListChanged fires once for Site, and the group
        // cache is untouched.
        if (site != null)
        {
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

    public bool RemoveGroupFromSite(int siteId, int groupId)
    {
      if (!IsConnected)
      {
        Connect();
      }

      // Mirror image of AddGroupToSite. The local site and group lists are edited only after the
      // server confirms success.
      bool success = BaseOutgoingMessagesClient.RemoveGroupFromSite(siteId, groupId);
      if (success)
      {
        var group = _groupList.Find(g => g.Id == groupId);
        var site = _siteList.Find(s => s.Id == siteId);
        if (site != null)
        {
          // List.Remove returns false without throwing when the id is absent, so an
          // already-unlinked pair causes no error.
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
 
    public List<Group> GetGroups(IList<int> groupIdList = null)
    {
      if (!IsConnected)
      {
        Connect();
      }

      // A null id list is passed through as is. The server's reply then fully replaces the cached
      // group list.
      var answer = BaseOutgoingMessagesClient.GetGroups(groupIdList);
      if (answer != null)
      {
        List<Group> groups;
        GroupMessageLibrary.GetGroupData(answer.GetXmlReader(), out groups);
        if (groups != null)
        {
          // Reset clears the cache and refills it. Groups not returned this time disappear from
          // GroupList.
          SyncList(ListChangedType.Reset, groups, ref _groupList);
          return groups;
        }
      }
      return null;
    }

    public List<Email> AddEmailListToGroup(int groupId, List<Email> emailList)
    {
      if (!IsConnected)
      {
        Connect();
      }

      // The returned emails are not cached here. The method returns them to the caller only.
      var answer = BaseOutgoingMessagesClient.AddEmailListToGroup(groupId, emailList);
      if (answer != null)
      {
        // Cast<XmlElement> walks the child nodes of the message element and requires every child
        // to be an element; a text or comment child would throw InvalidCastException. Children
        // that deserialize to null are dropped.
        XmlElement xmlElement = answer.GetMessageElement();
        if (xmlElement != null)
        {
          // An answer whose element has no children yields an empty list. No answer or no element
          // yields null.
          var result = new List<Email>();
          result.AddRange(xmlElement.Cast<XmlElement>().Select(Email.DeSerializeObject).Where(email => email != null));
          return result;
        }
      }
      return null;
    }
    public bool RemoveEmailsFromGroup(List<int> emailIdList)
    {
      if (!IsConnected)
      {
        Connect();
      }

      // Any non-null answer counts as success. The answer's content is not inspected.
      Message answer = BaseOutgoingMessagesClient.RemoveEmailsFromGroup(emailIdList);
      if (answer != null)
      {
        return true;
      }

      return false;
    }
  
    public bool UpdateEmail(Email email)
    {
      if (!IsConnected)
      {
        Connect();
      }

      // Same rule as RemoveEmailsFromGroup: success means an answer arrived, and nothing is
      // cached.
      Message answer = BaseOutgoingMessagesClient.UpdateEmail(email);
      if (answer != null)
      {
        return true;
      }

      return false;
    }
   
    public List<Email> GetEmailListByGroupIdList(List<int> groupListId, int? startIndex, int? count)
    {

      // Stays null unless an answer with a message element arrives. This lets callers tell "no
      // reply" (null) from "no emails" (empty list).
      List<Email> result = null;

      if (!IsConnected)
      {
        Connect();
      }

      // startIndex and count are passed through for paging. What null means for them is decided by
      // the message client.
      Message answer = BaseOutgoingMessagesClient.GetEmailsByGroupIds(groupListId, startIndex, count);

      if (answer != null)
      {
        XmlElement xmlElement = answer.GetMessageElement();
        if (xmlElement != null)
        {
          result = new List<Email>();
          result.AddRange(xmlElement.Cast<XmlElement>().Select(Email.DeSerializeObject).Where(email => email != null));
        }
      }

      return result;
    }

    public List<Sms> AddSmsListToGroup(int groupId, List<Sms> smsList)
    {
      if (!IsConnected)
      {
        Connect();
      }

      // Same parsing as AddEmailListToGroup, applied to SMS entries through Sms.DeSerializeObject.
      Message answer = BaseOutgoingMessagesClient.AddSmsListToGroup(groupId, smsList);
      if (answer != null)
      {
        XmlElement xmlElement = answer.GetMessageElement();
        if (xmlElement != null)
        {
          var result = new List<Sms>();
          result.AddRange(xmlElement.Cast<XmlElement>().Select(Sms.DeSerializeObject).Where(sms => sms != null));
          return result;
        }
      }

      return null;
    }
   
    public bool DeleteSmsList(List<int> smsIdList)
    {
      if (!IsConnected)
      {
        Connect();
      }

      // Success is only that an answer arrived. No local list holds SMS entries, so nothing is
      // synced.
      Message answer = BaseOutgoingMessagesClient.DeleteSmsList(smsIdList);

      if (answer != null)
      {
        return true;
      }

      return false;
    }
   
    public Sms UpdateSms(Sms sms)
    {
      if (!IsConnected)
      {
        Connect();
      }

      // The first SMS parsed from the answer is returned as the updated entry.
      Message answer = BaseOutgoingMessagesClient.UpdateSms(sms);

      if (answer != null)
      {
        XmlElement xmlElement = answer.GetMessageElement();
        if (xmlElement != null)
        {
          var result = new List<Sms>();
          result.AddRange(xmlElement.Cast<XmlElement>().Select(Sms.DeSerializeObject).Where(email => email != null));
          return result[0];
        }
      }

      return null;
    }

    public List<Sms> GetSmsListByGroupIdList(List<int> groupIdList, int? startIndex, int? count)
    {
      // Null means no answer or no message element. An empty list means the groups hold no SMS.
      List<Sms> result = null;

      if (!IsConnected)
      {
        Connect();
      }

      Message answer = BaseOutgoingMessagesClient.GetSmsByGroupIdList(groupIdList, startIndex, count);

      if (answer != null)
      {
        XmlElement xmlElement = answer.GetMessageElement();
        if (xmlElement != null)
        {
          result = new List<Sms>();
          result.AddRange(xmlElement.Cast<XmlElement>().Select(Sms.DeSerializeObject).Where(email => email != null));
        }
      }

      return result;
    }

    public List<SmtpServer> GetSmtpServers(IList<int> smtpServerIdList = null)
    {
      if (!IsConnected)
      {
        Connect();
      }

      // A null answer skips the cache entirely. A parsed list replaces SmtpServers through Reset.
      Message result = BaseOutgoingMessagesClient.GetSmtpServers(smtpServerIdList);
      if (result != null)
      {
        List<SmtpServer> smtpServerList;
        SmtpServerMessageLibrary.GetSmtpServerData(result.GetXmlReader(), out smtpServerList);
        if (smtpServerList != null)
        {
          SyncList(ListChangedType.Reset, smtpServerList, ref _smtpServers);
          return smtpServerList;
        }
      }
      return null;
    }

    public SmtpServer CreateSmtpServer(SmtpServer smtpServer)
    {
      if (!IsConnected)
      {
        Connect();
      }

      // The answer is parsed directly without ValidateAnswer. The first server in the parsed list
      // is returned after all of them are merged as additions.
      Message answer = BaseOutgoingMessagesClient.CreateSmtpServer(smtpServer);

      List<SmtpServer> outSmtpServers;
      SmtpServerMessageLibrary.GetSmtpServerData(answer.GetXmlReader(), out outSmtpServers);
      SyncList(ListChangedType.ItemAdded, outSmtpServers, ref _smtpServers);

      return outSmtpServers[0];
    }
   
    public SmtpServer UpdateSmtpServer(SmtpServer smtpServer)
    {
      if (!IsConnected)
      {
        Connect();
      }

      // Same flow as CreateSmtpServer, with a merge by Id as changes.
      Message answer = BaseOutgoingMessagesClient.UpdateSmtpServer(smtpServer);

      List<SmtpServer> outSmtpServers;
      SmtpServerMessageLibrary.GetSmtpServerData(answer.GetXmlReader(), out outSmtpServers);
      SyncList(ListChangedType.ItemChanged, outSmtpServers, ref _smtpServers);

      return outSmtpServers[0];
    }
    
    public bool DeleteSmtpServer(List<int> idList)
    {
      if (!IsConnected)
      {
        Connect();
      }

      Message answer = BaseOutgoingMessagesClient.DeleteSmtpServer(idList);
      if (answer != null)
      {
        List<SmtpServer> deletedSmtpServers = idList.Select(id => new SmtpServer(id)).ToList();
        SyncList(ListChangedType.ItemDeleted, deletedSmtpServers, ref _smtpServers);
        return true;
      }
      return false;
    }

    public bool AddSmtpServerToDomain(int domainId, int smtpServerId)
    {
      if (!IsConnected)
      {
        Connect();
      }

      // The message client takes smtpServerId first and domainId second, the reverse of this
      // method's own parameters. Keep that order if you edit this call.
      var result = BaseOutgoingMessagesClient.AddSmtpServerToDomain(smtpServerId, domainId);

      if (result != null)
      {
        // domainId must already be present in DomainList, for example after GetDomains. The cached
        // domain gains the server id and is re-synced to raise ListChanged.
        var domain = _domainList.Find(d => d.Id == domainId);
        domain.SmtpServerIdList.Add(smtpServerId);
        SyncList(ListChangedType.ItemChanged, new List<Domain> { domain }, ref _domainList);
        return true;
      }
      else
        return false;
    }

    public bool RemoveSmtpServerFromDomain(int domainId, int smtpServerId)
    {
      if (!IsConnected)
      {
        Connect();
      }
      // Same reversed argument order as AddSmtpServerToDomain.
      var result = BaseOutgoingMessagesClient.RemoveSmtpServerFromDomain(smtpServerId, domainId);

      if (result != null)
      {
        // Same precondition as AddSmtpServerToDomain: the domain must already be in DomainList.
        var domain = _domainList.Find(d => d.Id == domainId);
        domain.SmtpServerIdList.Remove(smtpServerId);
        SyncList(ListChangedType.ItemChanged, new List<Domain> { domain }, ref _domainList);
        return true;
      }
      else
        return false;
    }

    public List<SmsAccount> GetSmsAccounts(IList<int> smsAccountIdList = null)
    {
      if (!IsConnected)
      {
        Connect();
      }

      Message answer = BaseOutgoingMessagesClient.GetSmsAccounts(smsAccountIdList);
      // With ValidateAnswer, a missing answer or any reported error surfaces as an exception
      // instead of a null return.
      ValidateAnswer(answer);

      List<SmsAccount> smsAccountList;
      SmsAccountMessageLibrary.GetSmsAccountData(answer.GetXmlReader(), out smsAccountList);

      // Null is returned only when the parser produces no list. Otherwise the list replaces the
      // SMS account cache.
      if (smsAccountList != null)
      {
        SyncList(ListChangedType.Reset, smsAccountList, ref _smsAccounts);
        return smsAccountList;
      }

      return null;
    }
    
    public SmsAccount CreateSmsAccount(SmsAccount smsAccount)
    {
      if (!IsConnected)
      {
        Connect();
      }

      Message answer = BaseOutgoingMessagesClient.CreateSmsAccount(smsAccount);
      // Validated before parsing. The first parsed account is returned after all of them are
      // merged as additions.
      ValidateAnswer(answer);

      List<SmsAccount> outSmsAccounts;
      SmsAccountMessageLibrary.GetSmsAccountData(answer.GetXmlReader(), out outSmsAccounts);
      SyncList(ListChangedType.ItemAdded, outSmsAccounts, ref _smsAccounts);

      return outSmsAccounts[0];
    }
   
    public SmsAccount UpdateSmsAccount(SmsAccount smsAccount)
    {
      if (!IsConnected)
      {
        Connect();
      }

      Message answer = BaseOutgoingMessagesClient.UpdateSmsAccount(smsAccount);
      // Validated, parsed, merged by Id as changes, and the first parsed account returned.
      ValidateAnswer(answer);

      List<SmsAccount> outSmsAccounts;
      SmsAccountMessageLibrary.GetSmsAccountData(answer.GetXmlReader(), out outSmsAccounts);
      SyncList(ListChangedType.ItemChanged, outSmsAccounts, ref _smsAccounts);

      return outSmsAccounts[0];
    }
   
    public bool DeleteSmsAccount(List<int> idList)
    {
      if (!IsConnected)
      {
        Connect();
      }

      Message answer = BaseOutgoingMessagesClient.DeleteSmsAccount(idList);
      ValidateAnswer(answer);
      List<SmsAccount> deletedSmsAccounts  = idList.Select(id => new SmsAccount(id)).ToList();

      SyncList(ListChangedType.ItemDeleted, deletedSmsAccounts, ref _smsAccounts);
      return true;
    }

    public List<Site> GetSites(IList<int> siteIdList = null)
    {
      if (!IsConnected)
      {
        Connect();
      }

      // Reset replaces SiteList with the returned sites whenever the parser yields a list.
      Message answer = BaseOutgoingMessagesClient.GetSitesBySiteIds(siteIdList);
      if (answer != null)
      {
        List<Site> siteList;
        SiteMessageLibrary.GetSiteData(answer.GetXmlReader(), out siteList);
        if (siteList != null)
        {
          SyncList(ListChangedType.Reset, siteList, ref _siteList);
          return siteList;
        }
      }
      return null;
    }

    public List<Event> GetEvents(IList<int> eventIdList)
    {
      if (!IsConnected)
      {
        Connect();
      }

      // Events are returned straight from the message client and are not cached.
      return BaseOutgoingMessagesClient.GetEvents(eventIdList);
    }

    public bool DeleteAllEvents()
    {
      if (!IsConnected)
      {
        Connect();
      }

      // Returns the boolean from the message client unchanged.
      return BaseOutgoingMessagesClient.DeleteAllEvents();
    }

    public bool GetDbStatus(out DbStatus dbStatus, out string errorInfo)
    {
      // The out values get defaults before the loop, so they are assigned even when
      // _maxNumberOfTries is zero or less.
      dbStatus = DbStatus.DbNotExists;
      errorInfo = "";
      bool success = false;

      // Retry loop. With 3 tries, two failures followed by a success make three calls and return
      // true. Three failures return false, with dbStatus and errorInfo taken from the last
      // attempt.
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        success = BaseOutgoingMessagesClient.GetDbStatus(out dbStatus, out errorInfo);
        if (success)
        {
          break;
        }
      }

      return success;
    }
    
    public bool CreateDatabase()
    {
      if (!IsConnected)
      {
        Connect();
      }

      // A single attempt, with the result passed through unchanged.
      return BaseOutgoingMessagesClient.CreateDatabase();
    }

    public string ExportDatabase()
    {
      if (!IsConnected)
      {
        Connect();
      }

      // A failure throws through ValidateAnswer. On success, the export data is read from the
      // answer and returned as a string.
      Message answer = BaseOutgoingMessagesClient.ExportDatabase();
      ValidateAnswer(answer);
      return DbMessageLibrary.GetExportDbData(answer.GetXmlReader());
    }

    public void ImportDatabase(string data)
    {
      if (!IsConnected)
      {
        Connect();
      }

      // Returns nothing. The only failure signal is the exception ValidateAnswer throws.
      Message answer = BaseOutgoingMessagesClient.ImportDatabase(data);
      ValidateAnswer(answer);
    }

    public bool SynchronizeWithMs()
    {
      if (!IsConnected)
      {
        Connect();
      }

      // A single attempt, with the boolean passed through unchanged.
      return BaseOutgoingMessagesClient.SynchronizeWithMs();
    }

    public ConfigurationSettings GetConfigurationSettings(ConfigurationType configurationType)
    {
      ConfigurationSettings result = null;

      if (!IsConnected)
      {
        Connect();
      }

      Message answer = BaseOutgoingMessagesClient.GetConfigurationSettings(configurationType);
      ValidateAnswer(answer);

      // result starts as null and is set through the out parameter by the parser once the answer
      // has passed ValidateAnswer.
      ConfigurationMessageLibrary.GetGetConfigurationSettingsData(answer.GetXmlReader(), out result);

      return result;
    }

    public bool UpdateConfigurationSettings(ConfigurationSettings configurationSettings)
    {
      bool success = false;

      // Same retry pattern as GetDbStatus: stop at the first true, or return false after
      // _maxNumberOfTries failed calls.
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        success = BaseOutgoingMessagesClient.UpdateConfigurationSettings(configurationSettings);
        if (success)
        {
          break;
        }
      }

      return success;
    }

    public bool UpdateDatabaseConnectionSettings(DatabaseConnectionSettings databaseConnectionSettings)
    {
      bool success = false;

      // Retries on false, reconnecting before each attempt if needed.
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        success = BaseOutgoingMessagesClient.UpdateDatabaseConnectionSettings(databaseConnectionSettings);
        if (success)
        {
          break;
        }
      }

      return success;
    }

    public GisSettings GetGisSettings()
    {
      GisSettings result = null;

      // Here success means a non-null settings object. Null is returned only after every attempt
      // fails.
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

    public bool UpdateGisSettings(GisSettings gisSettings)
    {
      bool success = false;

      // Retries until the message client reports true.
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        success = BaseOutgoingMessagesClient.UpdateGisSettings(gisSettings);
        if (success)
        {
          break;
        }
      }

      return success;
    }

    public bool UpdateAseServers(IList<AseServer> aseServers)
    {
      bool success = false;

      // The whole server list goes out in each attempt, and the method stops at the first true.
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        success = BaseOutgoingMessagesClient.UpdateAseServers(aseServers);
        if (success)
        {
          break;
        }
      }
      return success;
    }

    public List<AseServer> GetAseServers(IList<int> idList = null)
    {
      List<AseServer> aseServers = null;

      // Stops at the first non-null list. The list is returned without caching.
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        aseServers = BaseOutgoingMessagesClient.GetAseServers(idList);
        if (aseServers != null)
        {
          break;
        }
      }
      return aseServers;
    }

    public bool AddMsServersToAseServer(int serverNameId, IDictionary<int, int> msServerIndexList)
    {
      bool success = false;

      // The dictionary is forwarded unchanged, and each retry resends the same request.
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        success = BaseOutgoingMessagesClient.AddMsServersToAseServer(serverNameId, msServerIndexList);
        if (success)
        {
          break;
        }
      }
      return success;
    }

    public bool RemoveMsServersFromAseServers(IList<KeyValuePair<int, int>> serverIdList)
    {
      bool success = false;

      // Retry loop that stops at the first true.
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        success = BaseOutgoingMessagesClient.RemoveMsServersFromAseServers(serverIdList);
        if (success)
        {
          break;
        }
      }
      return success;
    }

    public bool RemoveAseMsServersByAseServers(IList<int> serverNameIdList)
    {
      bool success = false;

      // Retry loop over the given server name ids.
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        success = BaseOutgoingMessagesClient.RemoveAseMsServersByAseServers(serverNameIdList);
        if (success)
        {
          break;
        }
      }
      return success;
    }

    public bool RemoveAseMsServersByMsServers(IList<int> msServerIdList)
    {
      bool success = false;

      // Calls the singular-named RemoveAseMsServersByMsServer on the message client and retries
      // until it reports true.
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        success = BaseOutgoingMessagesClient.RemoveAseMsServersByMsServer(msServerIdList);
        if (success)
        {
          break;
        }
      }
      return success;
    }

    public bool UpdateAseMsServersIndexes(int serverNameId, IDictionary<int, int> msServerIndexList)
    {
      bool success = false;

      // Retry loop that stops at the first true.
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        success = BaseOutgoingMessagesClient.UpdateAseMsServerIndexes(serverNameId, msServerIndexList);
        if (success)
        {
          break;
        }
      }

      return success;
    }

    public MsServer CreateMsServer(MsServer msServer)
    {
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        // A null answer, or an answer without a message element, falls through to the next
        // attempt, which sends the create request again.
        Message result = BaseOutgoingMessagesClient.CreateMsServer(msServer);
        if (result != null)
        {
          XmlElement xmlElement = result.GetMessageElement();
          if (xmlElement != null)
          {
            // Returns on the first child, so only the first child element is deserialized. With
            // children A and B, A is returned and B is ignored. With no children, the loop moves
            // on to the next try.
            foreach (var childElement in xmlElement)
            {
              return MsServer.DeSerializeObject((XmlElement)childElement);
            }
          }
        }
      }

      return null;
    }

    public bool DeleteMsServers(IList<int> idList)
    {
      bool success = false;

      // Retry loop that stops at the first true.
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        success = BaseOutgoingMessagesClient.DeleteMsServers(idList);
        if (success)
        {
          break;
        }
      }

      return success;
    }

    public bool UpdateMsServer(MsServer msServer)
    {
      bool success = false;

      // Retry loop that stops at the first true.
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        success = BaseOutgoingMessagesClient.UpdateMsServer(msServer);
        if (success)
        {
          break;
        }
      }
      return success;
    }

    public List<MsServer> GetMsServers(IList<int> idList = null)
    {
      List<MsServer> msServers = null;

      // Stops at the first non-null list. The result is not cached.
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        msServers = BaseOutgoingMessagesClient.GetMsServers(idList);
        if (msServers != null)
        {
          break;
        }
      }

      return msServers;
    }
    public List<MsServer> GetAvailableMsServers(IList<int> serverNameIdList)
    {
      List<MsServer> msServers = null;

      // Same retry pattern, keyed by server name ids.
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        msServers = BaseOutgoingMessagesClient.GetAvailableMsServers(serverNameIdList);
        if (msServers != null)
        {
          break;
        }
      }

      return msServers;
    }

    public List<MsServer> GetMsServersByAseServers(IList<int> serverNameIdList)
    {
      List<MsServer> msServers = null;

      // Same retry pattern, keyed by server name ids.
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        msServers = BaseOutgoingMessagesClient.GetMsServersByAseServers(serverNameIdList);
        if (msServers != null)
        {
          break;
        }
      }

      return msServers;
    }

    public int CreateTemplate(Template template)
    {
      // -1 marks failure. Because any value from 0 upward counts as success, an id of 0 ends the
      // loop: a first reply of 0 returns 0, while three replies of -1 return -1.
      int result = -1;

      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        result = BaseOutgoingMessagesClient.CreateTemplate(template);
        if (result >= 0)
        {
          break;
        }
      }

      return result;
    }

    public bool DeleteTemplates(IList<int> idList)
    {
      bool success = false;

      // Retry loop that stops at the first true.
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        success = BaseOutgoingMessagesClient.DeleteTemplates(idList);
        if (success)
        {
          break;
        }
      }

      return success;
    }

    public bool UpdateTemplate(Template template)
    {
      bool success = false;

      // Retry loop that stops at the first true.
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        success = BaseOutgoingMessagesClient.UpdateTemplate(template);
        if (success)
        {
          break;
        }
      }

      return success;
    }

    public List<Template> GetTemplates(IList<int> idList = null)
    {
      List<Template> templates = null;
      // Stops at the first non-null list. Templates are not cached.
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        templates = BaseOutgoingMessagesClient.GetTemplates(idList);
        if (templates != null)
        {
          break;
        }
      }

      return templates;
    }

    public List<Template> GetAvailableTemplates(IList<int> serverNameIdList)
    {
      List<Template> templates = null;

      // Same retry pattern, keyed by server name ids.
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        templates = BaseOutgoingMessagesClient.GetAvailableTemplates(serverNameIdList);
        if (templates != null)
        {
          break;
        }
      }

      return templates;
    }

    public List<Template> GetTemplatesByAseServers(IList<int> serverNameIdList)
    {
      List<Template> templates = null;

      // Same retry pattern, keyed by server name ids.
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        templates = BaseOutgoingMessagesClient.GetTemplatesByAseServers(serverNameIdList);
        if (templates != null)
        {
          break;
        }
      }

      return templates;
    }

    public List<Smartphone> GetSmartphoneListByGroupIdList(List<int> idList, int? startIndex, int? count, SmartphoneSortType smartphoneSortType, bool isAscending)
    {
      // Starts empty, so a valid answer without Smartphone elements returns an empty list, never
      // null.
      var result = new List<Smartphone>();

      if (!IsConnected)
      {
        Connect();
      }

      Message answer = BaseOutgoingMessagesClient.GetSmartphoneListByGroupIdList(idList, startIndex, count, smartphoneSortType, isAscending);
      ValidateAnswer(answer);

      var reader = answer.GetXmlReader();
      // Scans the whole answer. Each element named Smartphone, wherever it sits, is passed to
      // Deserialize as its own subtree reader.
      while (reader.Read())
      {
        if (reader.NodeType == XmlNodeType.Element)
        {
          if (reader.Name == "Smartphone")
          {
            Smartphone smartphone = Smartphone.Deserialize(reader.ReadSubtree());
            result.Add(smartphone);
          }
        }
      }

      return result;
    }
    
    public List<Smartphone> GetSmartphoneListBySmartphoneApp(string smartphoneAppName, int? startIndex, int? count, SmartphoneSortType smartphoneSortType, bool isAscending)
    {
      if (!IsConnected)
      {
        Connect();
      }

      // The request is built here as a message object. The answer is decoded by the generic
      // GetMessageData, which yields the smartphone list.
      var requestMessage = new GetSmartphoneListBySmartphoneApp(smartphoneAppName, startIndex, count, smartphoneSortType, isAscending);
      Message answer = BaseOutgoingMessagesClient.GetSmartphoneListBySmartphoneApp(requestMessage);
      ValidateAnswer(answer);

      return SmartphoneMessageLibrary.GetMessageData<GetSmartphoneListBySmartphoneAppAnswer>(answer.GetXmlReader()).SmartphoneList;
    }
    
    public List<Smartphone> AddSmartphoneListToGroups(List<Smartphone> smartphoneListList, List<int> groupIdList)
    {
      var result = new List<Smartphone>();

      if (!IsConnected)
      {
        Connect();
      }

      // Parses the answer with the same Smartphone scan used in GetSmartphoneListByGroupIdList.
      Message answer = BaseOutgoingMessagesClient.AddSmartphoneListToGroups(smartphoneListList, groupIdList);
      ValidateAnswer(answer);

      var reader = answer.GetXmlReader();
      while (reader.Read())
      {
        if (reader.NodeType == XmlNodeType.Element)
        {
          if (reader.Name == "Smartphone")
          {
            Smartphone smartphone = Smartphone.Deserialize(reader.ReadSubtree());
            result.Add(smartphone);
          }
        }
      }

      return result;
    }

    public bool RemoveSmartphoneListFromGroup(List<int> smartphoneIdList, int groupId)
    {
      if (!IsConnected)
      {
        Connect();
      }

      Message answer = BaseOutgoingMessagesClient.RemoveSmartphoneListFromGroup(smartphoneIdList, groupId);
      // Returns true whenever ValidateAnswer does not throw, so failures reach the caller as
      // exceptions.
      ValidateAnswer(answer);
      return true;
    }

    public List<Smartphone> UpdateSmartphone(Smartphone smartphone)
    {
      if (!IsConnected)
      {
        Connect();
      }

      Message answer = BaseOutgoingMessagesClient.UpdateSmartphone(smartphone);
      ValidateAnswer(answer);

      // The updated smartphones are read from the answer by the shared GetSmartphones helper.
      return GetSmartphones(answer);
    }

    public void SendPushNotification(string uniqueIdentifier, string payload, bool sendToProduction)
    {
      if (!IsConnected)
      {
        Connect();
      }

      // Returns nothing. Failures surface only as the exception from ValidateAnswer.
      Message answer = BaseOutgoingMessagesClient.SendPushNotification(uniqueIdentifier, payload, sendToProduction);
      ValidateAnswer(answer);
    }

    public int GetSmartphoneCountByApp(string smartphoneAppName)
    {
      if (!IsConnected)
      {
        Connect();
      }

      var requestMessage = new GetSmartphoneCountByApp(smartphoneAppName);
      Message answer = BaseOutgoingMessagesClient.GetSmartphoneCountByApp(requestMessage);
      ValidateAnswer(answer);

      // The count is read from the typed answer object.
      return SmartphoneMessageLibrary.GetMessageData<GetSmartphoneCountByAppAnswer>(answer.GetXmlReader()).GetSmartphoneCountByApp.Count;
    }
    
    public bool DeleteSmartphoneList(List<int> smartphoneIdList)
    {
      if (!IsConnected)
      {
        Connect();
      }

      // The request object wraps the id list. Success is reported by the absence of an exception.
      var requestMessage = new DeleteSmartphoneList(smartphoneIdList);
      Message answer = BaseOutgoingMessagesClient.DeleteSmartphoneList(requestMessage);
      ValidateAnswer(answer);
      return true;
    }
  
    public List<SmartphoneApp> GetSmartphoneApps(List<int> idList)
    {
      if (!IsConnected)
        Connect();

      Message answer = BaseOutgoingMessagesClient.GetSmartphoneApps(idList);
      ValidateAnswer(answer);

      List<SmartphoneApp> result;
      // The parsed apps replace the smartphone app cache whenever the parser returns a list.
      SmartphoneAppMessageLibrary.GetSmartphoneAppData(answer.GetXmlReader(), out result);
      if (result != null)
      {
        SyncList(ListChangedType.Reset, result, ref _smartphoneApps);
      }
      return result;
    }
   
    public SmartphoneApp UpdateSmartphoneApp(SmartphoneApp smartphoneApp)
    {
      if (!IsConnected)
      {
        Connect();
      }

      Message answer = BaseOutgoingMessagesClient.UpdateSmartphoneApp(smartphoneApp);
      ValidateAnswer(answer);

      List<SmartphoneApp> outSmartphoneAppList;
      SmartphoneAppMessageLibrary.GetSmartphoneAppData(answer.GetXmlReader(), out outSmartphoneAppList);
      // Merged by Id as changes. The first parsed app is returned.
      SyncList(ListChangedType.ItemChanged, outSmartphoneAppList, ref _smartphoneApps);
      return outSmartphoneAppList[0];
    }
    
    public SmartphoneApp CreateSmartphoneApp(SmartphoneApp smartphoneApp)
    {
      if (!IsConnected)
      {
        Connect();
      }

      Message answer = BaseOutgoingMessagesClient.CreateSmartphoneApp(smartphoneApp);
      ValidateAnswer(answer);

      List<SmartphoneApp> outSmartphoneAppList;
      SmartphoneAppMessageLibrary.GetSmartphoneAppData(answer.GetXmlReader(), out outSmartphoneAppList);
      // Merged as additions. The first parsed app is returned.
      SyncList(ListChangedType.ItemAdded, outSmartphoneAppList, ref _smartphoneApps);
      return outSmartphoneAppList[0];
    }
    
    public bool DeleteSmartphoneApp(List<int> idList)
    {
      if (!IsConnected)
      {
        Connect();
      }

      var success = BaseOutgoingMessagesClient.DeleteSmartphoneApp(idList);

      if (success)
      {
        var deletedSmartphoneApps = idList.Select(id => new SmartphoneApp(id)).ToList();
        SyncList(ListChangedType.ItemDeleted, deletedSmartphoneApps, ref _smartphoneApps);
      }

      return success;
    }
    
    public List<SocialMediaApp> GetSocialMediaApps(List<int> idList)
    {
      List<SocialMediaApp> result = null;
      // The first non-null reply replaces the social media app cache and ends the loop.
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        result = BaseOutgoingMessagesClient.GetSocialMediaApps(idList);
        if (result != null)
        {
          SyncList(ListChangedType.Reset, result, ref _socialMediaApps);
          break;
        }
      }
      return result;
    }
   
    public SocialMediaApp UpdateSocialMediaApp(SocialMediaApp socialMediaApp)
    {
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        Message answer = BaseOutgoingMessagesClient.UpdateSocialMediaApp(socialMediaApp);

        List<SocialMediaApp> outSocialMediaAppList;
        // A null parsed list leads to another attempt. The first non-null list ends the method.
        SocialMediaAppMessageLibrary.GetSocialMediaAppData(answer.GetXmlReader(), out outSocialMediaAppList);

        if (outSocialMediaAppList != null)
        {
          SyncList(ListChangedType.ItemChanged, new List<SocialMediaApp> { socialMediaApp }, ref _socialMediaApps);
          return outSocialMediaAppList[0];
        }
      }

      return null;
    }
    
    public SocialMediaApp CreateSocialMediaApp(SocialMediaApp socialMediaApp)
    {
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        Message answer = BaseOutgoingMessagesClient.CreateSocialMediaApp(socialMediaApp);
       
        List<SocialMediaApp> outSocialMediaAppList;
        // Parsed apps are merged as additions and the first one is returned. A null parse leads to
        // another attempt.
        SocialMediaAppMessageLibrary.GetSocialMediaAppData(answer.GetXmlReader(), out outSocialMediaAppList);

        if (outSocialMediaAppList != null)
        {
          SyncList(ListChangedType.ItemAdded, outSocialMediaAppList, ref _socialMediaApps);
          return outSocialMediaAppList[0];
        }
      }
      return null;
    }
    
    public bool DeleteSocialMediaApp(List<int> idList)
    {
      bool result = false;
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }
        result = BaseOutgoingMessagesClient.DeleteSocialMediaApp(idList);

        var deletedSocialMediaApps = new List<SocialMediaApp>();
        foreach (var id in idList)
        {
          deletedSocialMediaApps.Add(new SocialMediaApp(id));
        }
        SyncList(ListChangedType.ItemDeleted, deletedSocialMediaApps, ref _socialMediaApps);

        // The loop ends at the first true. Otherwise it repeats up to _maxNumberOfTries times.
        if (result)
        {
          break;
        }
      }
      return result;
    }
   
    public List<SocialMediaAccount> GetSocialMediaAccountListByGroupIdList(List<int> groupListId, int? startIndex,
                                                          int? count)
    {
      if (!IsConnected)
      {
        Connect();
      }

      Message answer = BaseOutgoingMessagesClient.GetSocialMediaAccountListByGroupIdList(groupListId, startIndex, count);
      // The answer is passed straight to GetSocialMediaAccounts without ValidateAnswer.
      return GetSocialMediaAccounts(answer);
    }
    
    public List<SocialMediaAccount> AddSocialMediaAccountListToGroups(List<SocialMediaAccount> socialMediaAccounts,
                                                      List<int> groupIdList)
    {
      if (!IsConnected)
      {
        Connect();
      }

      Message answer = BaseOutgoingMessagesClient.AddSocialMediaAccountListToGroups(socialMediaAccounts, groupIdList);

      // Same parsing through GetSocialMediaAccounts. The accounts are returned but not cached.
      return GetSocialMediaAccounts(answer);
    }

    public bool RemoveSocialMediaAccountListFromGroup(List<int> socialMediaAccountIdList, int groupId)
    {
      if (!IsConnected)
      {
        Connect();
      }

      Message answer = BaseOutgoingMessagesClient.RemoveSocialMediaAccountListFromGroup(socialMediaAccountIdList, groupId);

      return true;
    }

    public List<SocialMediaAccount> UpdateSocialMediaAccounts(List<SocialMediaAccount> socialMediaAccounts)
    {
      if (!IsConnected)
      {
        Connect();
      }

      // Returns the accounts parsed from the answer by the shared helper.
      Message answer = BaseOutgoingMessagesClient.UpdateSocialMediaAccount(socialMediaAccounts);
      return GetSocialMediaAccounts(answer);
    }

    public List<GisInformationObject> GetGisInformationObjectListByKind(OutputType kind, List<int> kindIds)
    {
      List<GisInformationObject> result = null;
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }
        var finalAnswer = BaseOutgoingMessagesClient.GetGisInformationObjectByKindList(kind, kindIds);
        // A null answer leads to another attempt. The first non-null answer is fully scanned, and
        // the loop then breaks even if the scan found no GIS elements.
        if (finalAnswer != null)
        {
          result = new List<GisInformationObject>();
          var reader = finalAnswer.GetXmlReader();
          while (reader.Read())
          {
            if (reader.NodeType == XmlNodeType.Element)
            {
              // Only elements whose name equals TagLibrary.GisInformationTag are deserialized.
              // This means an answer with none of them returns an empty list, not null.
              if (reader.Name == TagLibrary.GisInformationTag)
              {
                var gisInfo = GisInformationObject.Deserialize(reader.ReadSubtree());
                result.Add(gisInfo);
              }
            }
          }
          break;
        }
      }
      return result;
    }

    public DomainEmailSettings UpdateDomainEmailSettings(DomainEmailSettings domainEmailSettings)
    {
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        DomainEmailSettings domainEmail = BaseOutgoingMessagesClient.UpdateDomainEmailSettings(domainEmailSettings);
        // A non-null reply ends the loop. The reply is returned, and ListChanged fires for
        // DomainEmailSettings.
        if (domainEmail != null)
        {
          SyncList(ListChangedType.ItemChanged, new List<DomainEmailSettings> { domainEmailSettings }, ref _domainEmailSettingsList);
          return domainEmail;
        }
      }

      return null;
    }

    public DomainEmailSettings CreateDomainEmailSettings(DomainEmailSettings domainEmailSettings)
    {
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        DomainEmailSettings domainEmail = BaseOutgoingMessagesClient.CreateDomainEmailSettings(domainEmailSettings);
        if (domainEmail != null)
        {
          // The object returned by the server, not the argument, is merged into the cache as an
          // addition.
          SyncList(ListChangedType.ItemAdded, new List<DomainEmailSettings> { domainEmail }, ref _domainEmailSettingsList);
          return domainEmail;
        }
      }
      return null;
    }

    public List<DomainEmailSettings> GetDomainEmailSettingsList(List<int> idList)
    {
      List<DomainEmailSettings> result = null;
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        result = BaseOutgoingMessagesClient.GetDomainEmailSettingsList(idList);
        if (result != null)
        {
          // The first non-null reply replaces the cached settings list.
          SyncList(ListChangedType.Reset, result, ref _domainEmailSettingsList);
          break;
        }
      }

      return result;
    }

    public bool DeleteDomainEmailSettingsList(List<int> idList)
    {
      bool result = false;
      for (int i = 0; i < _maxNumberOfTries; i++)
      {
        if (!IsConnected)
        {
          Connect();
        }

        result = BaseOutgoingMessagesClient.DeleteDomainEmailSettings(idList);

        var deletedDomainEmailSettingsList = new List<DomainEmailSettings>();
        foreach (var id in idList)
        {
          // Only the id matters for SyncList deletion, so the other six constructor arguments are
          // null.
          deletedDomainEmailSettingsList.Add(new DomainEmailSettings(id, null, null, null, null, null, null));
        }
        SyncList(ListChangedType.ItemDeleted, deletedDomainEmailSettingsList, ref _domainEmailSettingsList);

        // The loop stops at the first true reply from DeleteDomainEmailSettings.
        if (result)
        {
          break;
        }
      }
      return result;
    }

    #endregion MSMEssageService functions
    
    /// <summary>
    /// Clears all lists
    /// </summary>
    public void SetToEmpty()
    {
      // Clears each local cache and raises one ListChanged per type, eight events in all, without
      // contacting the server.
      _smartphoneApps.Clear();
      OnListChanged(new ItemChangedEventArgs<Type>(typeof(SmartphoneApp)));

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

    #region Private helper functions

    private static void ValidateAnswer(Message answer)
    {
      // A missing answer becomes an exception, so callers of ValidateAnswer may dereference the
      // answer safely afterwards.
      if (answer == null)
      {
        throw new Exception("No answer from MNS Service");
      }

      // check for error report
      var errorList = StandardAnswerMessage.ParseErrorList(answer.GetXmlReader());
      if (errorList != null && errorList.Count > 0)
      {
        // Joins all error texts with no separator. The null seed concatenates as empty, so ["A",
        // "B"] becomes "AB".
        var errorMessage =
          errorList.Aggregate((string)null,
                              (current, error) => current + error);

        throw new Exception(errorMessage);
      }
    }

    /// <summary>
    /// runs in own thread to keep connection alive
    /// </summary>
    private void TcpConnectionWorker()
    {
      // The loop checks the stop flag once per pass, after any sleep has finished.
      while (!_stopThread)
      {
        try
        {
          // if not connected try it over and over again
          if (!IsConnected)
          {
            // Tries to reconnect and then waits 5 seconds before checking again, so a server that
            // is down is retried about every 5 seconds.
            Connect();
            Thread.Sleep(5000);
          }
          else
          {
            // if connected send a status request every 60 seconds 
            BaseOutgoingMessagesClient.SendStatusRequestMessage();

            // The 60-second wait happens only if the status request left the connection up.
            // Otherwise the loop goes straight back to the reconnect branch.
            if (IsConnected)
              Thread.Sleep(60000);
          }
        }
        catch (Exception ex)
        {
          // Any exception is logged and followed by a 1-second pause, so a failing Connect or
          // status request never ends the thread.
          Logger.LogException(ex);
          Thread.Sleep(1000);
        }
      }
    }

    /// <summary>
    /// Applies one kind of change to a cache and then always raises ListChanged for T, even if
    /// nothing changed. outList is mutated in place and never reassigned. T must expose Id and Sync
    /// through IId_Object.
    /// </summary>
    private void SyncList<T>(ListChangedType listChangedType, IEnumerable<T> inList, ref List<T> outList) where T : class, IId_Object
    {
      switch (listChangedType)
      {
        case ListChangedType.Reset:
          // Reset clears the cache first, so a null inList leaves the cache empty.
          outList.Clear();
          if (inList != null)
            outList.AddRange(inList);
          break;
        // Added and changed items are handled the same way. For example, with cache ids [1, 2] and
        // input [2', 3], item 2 is synced in place and 3 is appended, giving [1, 2, 3].
        case ListChangedType.ItemAdded:
        case ListChangedType.ItemChanged:
          if (inList != null)
          {
            foreach (var inItem in inList)
            {
              T oldItem = HelperClass.GetItemById(inItem.Id, outList);

              if (oldItem == null)
              {
                outList.Add(inItem);
              }
              else
              {
                // Updating the existing instance, instead of replacing it, keeps references
                // already held by the GUI pointing at current data.
                oldItem.Sync(inItem);
              }
            }
          }
          break;
        case ListChangedType.ItemDeleted:
          if (inList != null)
          {
            foreach (var inItem in inList)
            {
              // An id missing from the cache yields null, and List.Remove(null) then returns false
              // without changing the list.
              T item = HelperClass.GetItemById(inItem.Id, outList);
              outList.Remove(item);
            }
          }
          break;
      }
      OnListChanged(new ItemChangedEventArgs<Type>(typeof(T)));
    }
    private void OnListChanged(ItemChangedEventArgs<Type> args)
    {
      // The null check covers the case with no subscribers. Handlers run synchronously on the
      // caller's thread.
      if (ListChanged != null) ListChanged(this, args);
    }

    /// <summary>
    /// Scans the whole answer and deserializes each element named SocialMediaAccount. An answer
    /// without such elements yields an empty list.
    /// </summary>
    private static List<SocialMediaAccount> GetSocialMediaAccounts(Message answer)
    {
      var result = new List<SocialMediaAccount>();
      var reader = answer.GetXmlReader();
      while (reader.Read())
      {
        if (reader.NodeType == XmlNodeType.Element)
        {
          if (reader.Name == "SocialMediaAccount")
          {
            SocialMediaAccount socialMediaAccount = SocialMediaAccount.Deserialize(reader.ReadSubtree());
            result.Add(socialMediaAccount);
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Same scan as GetSocialMediaAccounts, collecting every Smartphone element. It is used by
    /// UpdateSmartphone.
    /// </summary>
    private static List<Smartphone> GetSmartphones(Message answer)
    {
      var result = new List<Smartphone>();

      var reader = answer.GetXmlReader();
      while (reader.Read())
      {
        if (reader.NodeType == XmlNodeType.Element)
        {
          if (reader.Name == "Smartphone")
          {
            Smartphone smartphone = Smartphone.Deserialize(reader.ReadSubtree());
            result.Add(smartphone);
          }
        }
      }

      return result;
    }
    #endregion Private helper functions
  }
}
