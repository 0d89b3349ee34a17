/*
 * Builds a fixed set of table adapters, hands them the connection settings, and uses them to
 * create, drop, export, import and upgrade the database tables and to run two small multi-table
 * transactions. Callers set the connection properties, call Initialize to build the adapters and
 * their ordered list, and then call TestDbConnection or ValidateDatabase to move the status to
 * Ready. Several adapter properties and CreateDb depend on that status. Most methods open
 * connections through CreateNewConnection and dispose of them. ImportDatabase takes only XML whose
 * stored version equals the current one, and UpgradeDatabase steps an older stored version forward
 * until it stamps the current one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DAL.TableAdapters;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;
using Constants = Cylerio.ASE.CommonLibrary.Constants;
using MySql.Data.MySqlClient;

namespace Cylerio.ASE.DAL
{
  /// <summary>
  /// The DatabaseManager is responsible for accessing the database.
  /// </summary>
  public class DatabaseManager
  {
    #region Properties

    /// <summary>
    /// Set the database type of the Manager.
    /// </summary>
    public DatabaseType DatabaseType { set { _databaseType = value; } }
    /// <summary>
    /// Set the connections string to the database.
    /// </summary>
    public string ConnectionString { set { _connectionString = value; } }
    /// <summary>
    /// Set the number maximum number of times the manager tries to execute a command.
    /// </summary>
    public int MaxNumOfTries { set { _maxNumOfTries = value; } }
    /// <summary>
    /// The current db-status.
    /// </summary>
    public DbStatus DbStatus { get { return _dbStatus; } }
    /// <summary>
    /// Error information.
    /// </summary>
    public string ErrorInfo { get { return _errorInfo; } }
    /// <summary>
    /// The table adapter for ASEConfiguration.
    /// </summary>
    public AseConfigurationTableAdapter AseConfigurationTableAdapter { get { return _aseConfigurationTableAdapter; } }
    /// <summary>
    /// The table adapter for Sms.
    /// </summary>
    public SmsTableAdapter SmsTableAdapter { get { return _smsTableAdapter; } }
    /// <summary>
    /// The table adapter for Emails.
    /// </summary>
    public EmailsTableAdapter EmailsTableAdapter { get { return _emailsTableAdapter; } }
    /// <summary>
    /// The table adapter for Alerts.
    /// </summary>
    public AlertsTableAdapter AlertsTableAdapter { get { return _alertsTableAdapter; } }
    /// <summary>
    /// The table adapter for Events.
    /// </summary>
    public EventsTableAdapter EventsTableAdapter { get { return _eventsTableAdapter; } }
    /// <summary>
    /// The table adapter for Groups.
    /// </summary>
    public GroupsTableAdapter GroupsTableAdapter { get { return _groupsTableAdapter; } }
    /// <summary>
    /// The table adapter for Sites.
    /// </summary>
    public SitesTableAdapter SitesTableAdapter { get { return _sitesTableAdapter; } }
    /// <summary>
    /// The table adapter for SitesGroups.
    /// </summary>
    public SitesGroupsTableAdapter SitesGroupsTableAdapter { get { return _sitesGroupsTableAdapter; } }
    /// <summary>
    /// The table adapter for SmtpServer.
    /// </summary>
    public SmtpServerTableAdapter SmtpServerTableAdapter { get { return _smtpServerTableAdapter; } }
    /// <summary>
    /// The table adapter for SmtpServersSites.
    /// </summary>
    public SmtpServers_SitesTableAdapter SmtpServersSitesTableAdapter { get { return _smtpServersSitesTableAdapter; } }
    /// <summary>
    /// The table adapter for SmsAccounts.
    /// </summary>
    public SmsAccountsTableAdapter SmsAccountsTableAdapter { get { return _smsAccountsTableAdapter; } }
    /// <summary>
    /// The table adapter for SmsLogging.
    /// </summary>
    public SmsLoggingTableAdapter SmsLoggingTableAdapter { get { return _smsLoggingTableAdapter; } }
    /// <summary>
    /// The table adapter for EmailConfirmations.
    /// </summary>
    public EmailConfirmationsTableAdapter EmailConfirmationsTableAdapter { get { return _emailConfirmationsTableAdapter; } }
    /// <summary>
    /// The table adapter for SmsConfirmations.
    /// </summary>
    public SmsConfirmationsTableAdapter SmsConfirmationsTableAdapter { get { return _smsConfirmationsTableAdapter; } }
    /// <summary>
    /// The table adapter ASETask.
    /// </summary>
    public ASETaskTableAdapter AseTaskTableAdapter { get { return _dbStatus == DbStatus.Ready ? _aseTaskTableAdapter : null; } }
    /// <summary>
    /// The table adapter for ActiveOutput.
    /// </summary>
    public ActiveOutputTableAdapter ActiveOutputTableAdapter { get { return _activeOutputTableAdapter; } }
    /// <summary>
    /// The table adapter for Domains.
    /// </summary>
    public DomainsTableAdapter DomainsTableAdapter { get { return _domainsTableAdapter; } }
    /// <summary>
    /// The table adapter for ASEServers.
    /// </summary>
    public AseServersTableAdapter AseServersTableAdapter { get { return _aseServersTableAdapter; } }
    /// <summary>
    /// The table adapter for Templates.
    /// </summary>
    public TemplatesTableAdapter TemplatesTableAdapter { get { return _templatesTableAdapter; } }
    /// <summary>
    /// The table adapter for ASEServers_Templates.
    /// </summary>
    public AseServersTemplatesTableAdapter AseServersTemplatesTableAdapter { get { return _aseServersTemplatesTableAdapter; } }
    /// <summary>
    /// The table adapter for MSServers.
    /// </summary>
    public MsServersTableAdapter MsServersTableAdapter { get { return _msServersTableAdapter; } }
    /// <summary>
    /// The table adapter for ASEServers_MSServers.
    /// </summary>
    public AseServersMsServersTableAdapter AseServersMsServersTableAdapter { get { return _aseServersMsServersTableAdapter; } }
    /// <summary>
    /// The table adapter for Smartphone applications.
    /// </summary>
    public SmartphoneAppsTableAdapter SmartphoneAppsTableAdapter { get { return _smartphoneAppsTableAdapter; } }
    /// <summary>
    /// The table adapter for Smartphones.
    /// </summary>
    public SmartphoneTableAdapter SmartphoneTableAdapter { get { return _smartphoneTableAdapter; } }
    /// <summary>
    /// The table adapter for SmartphonesGroups.
    /// </summary>
    public SmartphonesGroupsTableAdapter SmartphonesGroupsTableAdapter { get { return _smartphonesGroupsTableAdapter; } }
    /// <summary>
    /// The table adapter for SmartphoneLocationHistoryData.
    /// </summary>
    public SmartphoneLocationHistoryDataTableAdapter SmartphoneLocationHistoryDataTableAdapter { get { return _smartphoneLocationHistoryDataTableAdapter; } }
    /// <summary>
    /// The table adapter for SocialMediaApps.
    /// </summary>
    public SocialMediaAppsTableAdapter SocialMediaAppsTableAdapter { get { return _dbStatus == DbStatus.Ready ? _socialMediaAppsTableAdapter : null; } }
    /// <summary>
    /// The table adapter for SocialMediaAccounts.
    /// </summary>
    public SocialMediaAccountsTableAdapter SocialMediaAccountsTableAdapter { get { return _dbStatus == DbStatus.Ready ? _socialMediaAccountsTableAdapter : null; } }
    /// <summary>
    /// The table adapter for SocialMediaAccountsGroups.
    /// </summary>
    public SocialMediaAccountsGroupsTableAdapter SocialMediaAccountsGroupsTableAdapter { get { return _dbStatus == DbStatus.Ready ? _socialMediaAccountsGroupsTableAdapter : null; } }
    /// <summary>
    /// The table adapter for GisInformation table.
    /// </summary>
    public GisInformationTableAdapter GisInformationTableAdapter { get { return _dbStatus == DbStatus.Ready ? _gisInformationTableAdapter : null; } }
    /// <summary>
    /// The table adapter for EmailSettings_Domains table.
    /// </summary>
    public EmailSettings_DomainsTableAdapter EmailSettingsDomainsTableAdapter { get { return _dbStatus == DbStatus.Ready ? _emailSettingsDomainsTableAdapter : null; } }
    /// <summary>
    /// The table adapter for DomainEmailSettings table.
    /// </summary>
    public DomainEmailSettingsTableAdapter DomainEmailSettingsTableAdapter { get { return _dbStatus == DbStatus.Ready ? _domainEmailSettingsTableAdapter : null; } }
    /// <summary>
    /// The table adapter for Alerts_GisInformation table.
    /// </summary>
    public Alerts_GisInformationTableAdapter Alerts_GisInformationTableAdapter { get { return _dbStatus == DbStatus.Ready ? _alerts_GisInformationTableAdapter : null; } }
    /// <summary>
    /// The table adapter for QueueRules table.
    /// </summary>
    public QueueRulesTableAdapter QueueRulesTableAdapter { get { return _queueRulesTableAdapter; } }
    #endregion

    #region Fields
    /// <summary>
    /// Each adapter field stays null until Initialize creates it for the current database type. The
    /// properties above expose these fields, and several of those properties return null unless the
    /// status is Ready.
    /// </summary>
    private EmailsTableAdapter _emailsTableAdapter;
    private GroupsTableAdapter _groupsTableAdapter;
    private SitesGroupsTableAdapter _sitesGroupsTableAdapter;
    private SitesTableAdapter _sitesTableAdapter;
    private SmsTableAdapter _smsTableAdapter;
    private SmtpServerTableAdapter _smtpServerTableAdapter;
    private SmtpServers_SitesTableAdapter _smtpServersSitesTableAdapter;
    private AlertsTableAdapter _alertsTableAdapter;
    private EventsTableAdapter _eventsTableAdapter;
    private SmsAccountsTableAdapter _smsAccountsTableAdapter;
    private SmsLoggingTableAdapter _smsLoggingTableAdapter;
    private EmailConfirmationsTableAdapter _emailConfirmationsTableAdapter;
    private SmsConfirmationsTableAdapter _smsConfirmationsTableAdapter;
    private AseConfigurationTableAdapter _aseConfigurationTableAdapter;
    private ASETaskTableAdapter _aseTaskTableAdapter;
    private ActiveOutputTableAdapter _activeOutputTableAdapter;
    private DomainsTableAdapter _domainsTableAdapter;
    private AseServersTableAdapter _aseServersTableAdapter;
    private TemplatesTableAdapter _templatesTableAdapter;
    private MsServersTableAdapter _msServersTableAdapter;
    private AseServersTemplatesTableAdapter _aseServersTemplatesTableAdapter;
    private AseServersMsServersTableAdapter _aseServersMsServersTableAdapter;
    private SmartphoneAppsTableAdapter _smartphoneAppsTableAdapter;
    private SmartphoneTableAdapter _smartphoneTableAdapter;
    private SmartphonesGroupsTableAdapter _smartphonesGroupsTableAdapter;
    private SmartphoneLocationHistoryDataTableAdapter _smartphoneLocationHistoryDataTableAdapter;
    private SocialMediaAppsTableAdapter _socialMediaAppsTableAdapter;
    private SocialMediaAccountsTableAdapter _socialMediaAccountsTableAdapter;
    private SocialMediaAccountsGroupsTableAdapter _socialMediaAccountsGroupsTableAdapter;
    private GisInformationTableAdapter _gisInformationTableAdapter;
    private DomainEmailSettingsTableAdapter _domainEmailSettingsTableAdapter;
    private EmailSettings_DomainsTableAdapter _emailSettingsDomainsTableAdapter;
    private Alerts_GisInformationTableAdapter _alerts_GisInformationTableAdapter;
    private QueueRulesTableAdapter _queueRulesTableAdapter;

    /// <summary>
    /// Holds every adapter in creation order. Initialize fills it, and CreateTables,
    /// DeleteAllTables and PrintTables walk it, so an adapter left out of this list gets no table
    /// created or dropped by those methods.
    /// </summary>
    private readonly List<IDataTableAdapter> _dataTableAdapters;
    /// <summary>
    /// Starts as NotConnected. TestDbConnection sets it to Ready or NotConnected, while
    /// ValidateDatabase and CreateDb pass through Busy on their way to Ready.
    /// </summary>
    private DbStatus _dbStatus;
    /// <summary>
    /// Holds the message of the last exception caught by TestDbConnection or Initialize. It is
    /// cleared to null on success and when a validation starts.
    /// </summary>
    private string _errorInfo;

    /// <summary>
    /// Decides which connection class DatabaseFactory builds and how each adapter is constructed.
    /// It also decides whether square brackets become backticks for MySQL and whether identity
    /// insert is switched on for MS SQL during import.
    /// </summary>
    private DatabaseType _databaseType;
    /// <summary>
    /// Read by CreateNewConnection on every call, but copied into the adapters only when Initialize
    /// runs. A value set afterwards therefore reaches the adapters only after Initialize is called
    /// again.
    /// </summary>
    private string _connectionString;
    /// <summary>
    /// Zero until the MaxNumOfTries setter is used. It bounds the retry loop in CreateNewConnection
    /// and is copied into each adapter by Initialize; with zero, CreateNewConnection gives up after
    /// the first failed open.
    /// </summary>
    private int _maxNumOfTries;
    #endregion

    #region constructor/destructor
    /// <summary>
    /// The basic constructor for the DatabaseManager.
    /// </summary>
    public DatabaseManager() : this(null, DatabaseType.MsSqlCe)
    {
    }
    /// <summary>
    /// Constructor for the DatabaseManager.
    /// </summary>
    /// <param name="connectionString">The connection string to the database.</param>
    /// <param name="databaseType"></param>
    public DatabaseManager(string connectionString, DatabaseType databaseType)
    {
      // set parameters
      _connectionString = connectionString;
      // The parameterless constructor reaches this point with a null connection string and the
      // MsSqlCe type; both can be replaced through the setters before Initialize runs.
      _databaseType = databaseType;
      _dataTableAdapters = new List<IDataTableAdapter>();
      // No adapters exist yet and the status is NotConnected. Initialize and then a successful
      // TestDbConnection or ValidateDatabase have to run before the guarded adapter properties
      // return anything but null.
      _dbStatus = DbStatus.NotConnected;
    }
    /// <summary>
    /// Terminates the use of the DatabaseManager class.
    /// </summary>
    public void Dispose()
    {
    }
    #endregion


    #region Public methods to work with the database manager. Database
    /// <summary>
    /// Tests the database connection. 
    /// Databasetype and passworde fields are used when testing the connection.
    /// </summary>
    /// <returns>True if connection was successfull.</returns>
    public bool TestDatabaseConnectionSettings(DatabaseConnectionSettings databaseConnectionSettings)
    {
      // Uses only the type and connection string from the passed settings, not this manager's
      // fields, and changes neither the status nor ErrorInfo.
      using (DbConnection cn = new DatabaseFactory(databaseConnectionSettings.DatabaseType).CreateDbConnection())
      {
        cn.ConnectionString = databaseConnectionSettings.ConnectionString;
        // A failed Open throws out of this method, so it either returns true or throws. The
        // connection is disposed when the using block ends.
        cn.Open();
      }
      return true;
    }
    /// <summary>
    /// Tries to open a database connection and changes the database status.
    /// </summary>
    /// <returns>True if connection was successfull.</returns>
    public bool TestDbConnection()
    {
      var successful = false;
      try
      {
        // The connection is opened under the retry rules of CreateNewConnection and disposed at
        // once. Only reaching the inside of the using block counts as success.
        using (CreateNewConnection(true))
        {
          _dbStatus = DbStatus.Ready;
          _errorInfo = null;
          successful = true;
        }
      }
      catch (Exception ex)
      {
        // Any exception, including the one rethrown when the retry loop gives up, leaves the
        // status NotConnected and keeps its message for ErrorInfo.
        _dbStatus = DbStatus.NotConnected;
        _errorInfo = ex.Message;
      }
      return successful;
    }
    /// <summary>
    /// Tries to validate the database connection by opening a connection and creating the correct database tables.
    /// </summary>
    /// <param name="performUpgrade">Indicates if the database should be upgraded or not.</param>
    /// <returns>True if no errors occurred.</returns>
    public bool ValidateDatabase(bool performUpgrade = true)
    {
      bool didUpgrade;
      // Busy marks the manager while tables are created and upgraded. Ready is set again only if
      // both steps finish without throwing.
      _dbStatus = DbStatus.Busy;
      _errorInfo = null;
      // Stays true when performUpgrade is false, so a call without an upgrade reports success once
      // CreateTables returns.
      didUpgrade = true;
      // Missing tables are created before any upgrade step runs, so every step works with every
      // table present.
      CreateTables();
      if (performUpgrade)
      {
        // UpgradeDatabase catches its own exceptions and reports them as false. The status still
        // becomes Ready below in that case.
        didUpgrade = UpgradeDatabase();
      }
      _dbStatus = DbStatus.Ready;
      _errorInfo = null;
      return didUpgrade;
    }
    /// <summary>
    /// Tries to create all database tables. The DatabaseManager needs to be initialized before calling this method.
    /// </summary>
    public void CreateDb()
    {
      // The connection is opened before the status check, so a failed open throws even when the
      // status would have skipped the work.
      using (var cn = CreateNewConnection())
      {
        // Works only after the status has left NotConnected, for example after a successful
        // TestDbConnection. With NotConnected, the call opens and closes a connection and does
        // nothing else.
        if (_dbStatus != DbStatus.NotConnected)
        {
          _dbStatus = DbStatus.Busy;
          _errorInfo = null;
          //drop all tables if they exist
          DeleteAllTables(cn);
          // Tables are dropped and then created in the order of _dataTableAdapters. The adapters
          // must already exist, so Initialize has to have run.
          CreateTables(cn);
          // A fresh database gets the Version row under GlobalSettings with the current version.
          // UpgradeDatabase reads this row first and then finds nothing to upgrade.
          _aseConfigurationTableAdapter.InsertQuery("Version", Constants.CurrentVersion.ToString(), "GlobalSettings", cn);
          _dbStatus = DbStatus.Ready;
        }
      }
    }
    /// <summary>
    /// Creates all table adapters and passes the connection settings to them.
    /// </summary>
    /// <returns>True if no errors occurred.</returns>
    public bool Initialize()
    {
      _errorInfo = null;
      bool successful;
      try
      {
        // Clearing the list first lets Initialize run again without duplicate entries. Each call
        // replaces every adapter with a new instance.
        _dataTableAdapters.Clear();
        _aseConfigurationTableAdapter = null;
        _sitesGroupsTableAdapter = null;
        _groupsTableAdapter = null;
        _sitesTableAdapter = null;
        _domainsTableAdapter = null;
        _emailsTableAdapter = null;
        _smsTableAdapter = null;
        _smtpServerTableAdapter = null;
        _smtpServersSitesTableAdapter = null;
        _alertsTableAdapter = null;
        _eventsTableAdapter = null;
        _smsAccountsTableAdapter = null;
        _smsLoggingTableAdapter = null;
        _emailConfirmationsTableAdapter = null;
        _smsConfirmationsTableAdapter = null;
        _aseTaskTableAdapter = null;
        _activeOutputTableAdapter = null;
        _aseServersTableAdapter = null;
        _msServersTableAdapter = null;
        _templatesTableAdapter = null;
        _aseServersMsServersTableAdapter = null;
        _aseServersTemplatesTableAdapter = null;
        _smartphoneAppsTableAdapter = null;
        _smartphoneTableAdapter = null;
        _smartphonesGroupsTableAdapter = null;
        _smartphoneLocationHistoryDataTableAdapter = null;
        _queueRulesTableAdapter = null;

        // Every adapter is constructed with the database type as it is now. Changing DatabaseType
        // later has no effect on the adapters until Initialize runs again.
        _aseConfigurationTableAdapter = new AseConfigurationTableAdapter(_databaseType);
        _sitesGroupsTableAdapter = new SitesGroupsTableAdapter(_databaseType);
        _groupsTableAdapter = new GroupsTableAdapter(_databaseType);
        _sitesTableAdapter = new SitesTableAdapter(_databaseType);
        _emailsTableAdapter = new EmailsTableAdapter(_databaseType);
        _smsTableAdapter = new SmsTableAdapter(_databaseType);
        _smtpServerTableAdapter = new SmtpServerTableAdapter(_databaseType);
        _smtpServersSitesTableAdapter = new SmtpServers_SitesTableAdapter(_databaseType);
        _alertsTableAdapter = new AlertsTableAdapter(_databaseType);
        _eventsTableAdapter = new EventsTableAdapter(_databaseType);
        _smsAccountsTableAdapter = new SmsAccountsTableAdapter(_databaseType);
        _smsLoggingTableAdapter = new SmsLoggingTableAdapter(_databaseType);
        _emailConfirmationsTableAdapter = new EmailConfirmationsTableAdapter(_databaseType);
        _smsConfirmationsTableAdapter = new SmsConfirmationsTableAdapter(_databaseType);
        _aseTaskTableAdapter = new ASETaskTableAdapter(_databaseType);
        _activeOutputTableAdapter = new ActiveOutputTableAdapter(_databaseType);
        _domainsTableAdapter = new DomainsTableAdapter(_databaseType);
        _aseServersTableAdapter = new AseServersTableAdapter(_databaseType);
        _msServersTableAdapter = new MsServersTableAdapter(_databaseType);
        _templatesTableAdapter = new TemplatesTableAdapter(_databaseType);
        _aseServersMsServersTableAdapter = new AseServersMsServersTableAdapter(_databaseType);
        _aseServersTemplatesTableAdapter = new AseServersTemplatesTableAdapter(_databaseType);
        _smartphoneAppsTableAdapter = new SmartphoneAppsTableAdapter(_databaseType);
        _smartphoneTableAdapter = new SmartphoneTableAdapter(_databaseType);
        _smartphonesGroupsTableAdapter = new SmartphonesGroupsTableAdapter(_databaseType);
        _smartphoneLocationHistoryDataTableAdapter = new SmartphoneLocationHistoryDataTableAdapter(_databaseType);
        _socialMediaAppsTableAdapter = new SocialMediaAppsTableAdapter(_databaseType);
        _socialMediaAccountsTableAdapter = new SocialMediaAccountsTableAdapter(_databaseType);
        _socialMediaAccountsGroupsTableAdapter = new SocialMediaAccountsGroupsTableAdapter(_databaseType);
        _gisInformationTableAdapter = new GisInformationTableAdapter(_databaseType);
        _domainEmailSettingsTableAdapter = new DomainEmailSettingsTableAdapter(_databaseType);
        _emailSettingsDomainsTableAdapter = new EmailSettings_DomainsTableAdapter(_databaseType);
        _alerts_GisInformationTableAdapter = new Alerts_GisInformationTableAdapter(_databaseType);
        _queueRulesTableAdapter = new QueueRulesTableAdapter(_databaseType);

        // The domains adapter is handed the same EmailSettings_Domains adapter instance that the
        // manager exposes, so both share the settings applied in the loop below.
        _domainsTableAdapter.EmailSettingsDomainsTableAdapter = _emailSettingsDomainsTableAdapter;

        // the order of this list is the order in which the tables are created
        _dataTableAdapters.Add(_aseConfigurationTableAdapter);
        _dataTableAdapters.Add(_sitesGroupsTableAdapter);
        _dataTableAdapters.Add(_groupsTableAdapter);
        _dataTableAdapters.Add(_sitesTableAdapter);
        _dataTableAdapters.Add(_emailsTableAdapter);
        _dataTableAdapters.Add(_smsTableAdapter);
        _dataTableAdapters.Add(_smtpServerTableAdapter);
        _dataTableAdapters.Add(_smtpServersSitesTableAdapter);
        _dataTableAdapters.Add(_alertsTableAdapter);
        _dataTableAdapters.Add(_eventsTableAdapter);
        _dataTableAdapters.Add(_smsAccountsTableAdapter);
        _dataTableAdapters.Add(_smsLoggingTableAdapter);
        _dataTableAdapters.Add(_emailConfirmationsTableAdapter);
        _dataTableAdapters.Add(_smsConfirmationsTableAdapter);
        _dataTableAdapters.Add(_aseTaskTableAdapter);
        _dataTableAdapters.Add(_activeOutputTableAdapter);
        _dataTableAdapters.Add(_domainsTableAdapter);
        _dataTableAdapters.Add(_aseServersTableAdapter);
        _dataTableAdapters.Add(_msServersTableAdapter);
        _dataTableAdapters.Add(_templatesTableAdapter);
        _dataTableAdapters.Add(_aseServersMsServersTableAdapter);
        _dataTableAdapters.Add(_aseServersTemplatesTableAdapter);
        _dataTableAdapters.Add(_smartphoneAppsTableAdapter);
        _dataTableAdapters.Add(_smartphoneTableAdapter);
        _dataTableAdapters.Add(_smartphonesGroupsTableAdapter);
        _dataTableAdapters.Add(_smartphoneLocationHistoryDataTableAdapter);
        _dataTableAdapters.Add(_socialMediaAppsTableAdapter);
        _dataTableAdapters.Add(_socialMediaAccountsTableAdapter);
        _dataTableAdapters.Add(_socialMediaAccountsGroupsTableAdapter);
        _dataTableAdapters.Add(_gisInformationTableAdapter);
        _dataTableAdapters.Add(_emailSettingsDomainsTableAdapter);
        _dataTableAdapters.Add(_domainEmailSettingsTableAdapter);
        _dataTableAdapters.Add(_alerts_GisInformationTableAdapter);
        // The queue rules adapter is last in this list, even though CreateTables also creates its
        // table before walking the list.
        _dataTableAdapters.Add(_queueRulesTableAdapter);

        foreach (var tableAdapter in _dataTableAdapters)
        {
          // Copies the retry limit and connection string into every listed adapter. The adapter
          // linked above is also in the list, so it receives the same values.
          tableAdapter.MaxNumberOfTries = _maxNumOfTries;
          tableAdapter.ConnectionString = _connectionString;
        }
        successful = true;
      }
      catch (Exception ex)
      {
        // Any failure, such as an adapter constructor throwing, is logged and reported through
        // ErrorInfo and a false result. Adapters built before the failure stay assigned, and the
        // list may be empty or only partly filled.
        Logger.LogException(ex);
        successful = false;
        _errorInfo = ex.Message;
      }
      return successful;
    }
    /// <summary>
    /// Truncates the given date time to whole seconds.
    /// </summary>
    /// <param name="dateTime"></param>
    /// <returns>Null if the date lies before the year 1901.</returns>
    public static DateTime? DateTimeInSeconds(DateTime dateTime)
    {
      // Years up to 1900 map to null; for example, DateTime.MinValue (year 1) gives null. A time
      // of 10:11:12.999 on any later day becomes 10:11:12.000.
      if (dateTime.Year > 1900)
      {
        // Rebuilding the value from its parts drops milliseconds and smaller ticks but keeps the
        // Kind, so UTC and local values stay marked as they were.
        return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Kind);
      }
      return null;
    }
    /// <summary>
    /// Updates the description of the global event of the given alert, or creates a new event if none exists.
    /// </summary>
    /// <param name="alertId"></param>
    /// <returns></returns>
    public int UpdateEvent(string alertId)
    {
      // The connection is opened outside the try block, so a failed open propagates to the caller
      // instead of returning -1.
      using (var cn = CreateNewConnection())
      {
        Logger.LogInformation("Begin Transaction");
        using (var ts = cn.BeginTransaction())
        {
          try
          {
            // Both reads run on the same connection and transaction as the write below, so the
            // event that is found or missed is the same one that gets updated or inserted.
            AlertMessageBase alert = _alertsTableAdapter.GetAlertByMessageId(alertId, cn, ts);
            Event newEvent = _eventsTableAdapter.GetEvent(alertId, "Global", cn, ts);
            Logger.LogInformation("Got event from db.");
            // The text is built from the alert's output counts, for example "Alert Finished:
            // Emails: 3  Sms: 2  Iphone: 0  Android: 1  Twitter: 0 Facebook: 0". If the alert
            // lookup throws or yields null, the catch below handles it.
            string description = $"Alert Finished: Emails: {alert.AlertInfo.AllOutputs.CountOfEmails}  Sms: {alert.AlertInfo.AllOutputs.CountOfSms}  Iphone: {alert.AlertInfo.AllOutputs.CountOfIphones}  Android: {alert.AlertInfo.AllOutputs.CountOfAndroids}  Twitter: {alert.AlertInfo.AllOutputs.CountOfTwitter} Facebook: {alert.AlertInfo.AllOutputs.CountOfFacebook}";
            int ret;
            if (newEvent == null)
            {
              Logger.LogInformation("Insert Event");
              // The new event is built from 0, the alert id, "Global" and the description. The
              // adapter's insert result is returned unchanged.
              ret = _eventsTableAdapter.Insert(new Event(0, alertId, "Global", description), cn, ts);
            }
            else
            {
              Logger.LogInformation("Update Event");
              newEvent.Description = description;
              // Only the description of the event read above is changed.
              ret = _eventsTableAdapter.UpdateDescription(newEvent, cn, ts);
            }
            Logger.LogInformation("Commit Transaction");
            ts.Commit();
            return ret;
          }
          catch (Exception e)
          {
            Logger.LogException(e);
            // Every exception inside the transaction is logged and rolled back, and the method
            // then falls through to return -1.
            ts.Rollback();
          }
        }
      }
      return -1;
    }
    /// <summary>
    /// Creates a new DbConnection. Not all tables needs to be present.
    /// </summary>
    /// <returns></returns>
    public DbConnection CreateNewConnection(bool open = true)
    {

      // Creates a fresh connection object for the configured type and connection string on every
      // call. The caller owns it and has to dispose of it, as every caller in this class does with
      // using.
      DbConnection cn = new DatabaseFactory(_databaseType).CreateDbConnection();
      cn.ConnectionString = _connectionString;
      // With open set to false, the connection is returned unopened and no retry takes place.
      if (open)
      {
        Boolean repeat = true;
        int counter = 0;
        while (repeat)
        {
          try
          {
            cn.Open();
            repeat = false;
          }
          catch (MySqlException mySqlException)
          {
            // Only MySQL error number 1040 is retried. Any other MySQL error, and any exception
            // that is not a MySqlException, leaves the method at once.
            if ((int)mySqlException.Number == 1040)
            {
              Logger.LogError(mySqlException.Message);
              counter++;
              // With _maxNumOfTries set to 3, the open is tried three times: failures one and two
              // each sleep, and failure three rethrows. With 0 or 1, the first failure rethrows.
              if (counter >= _maxNumOfTries)
              {
                Logger.LogInformation("Stop retrying");
                throw;
              }

              // The pause is a fixed 100 ms, so with n tries the loop waits about 100 × (n − 1) ms
              // before the last rethrow.
              Thread.Sleep(100);
            }
            else
            {
              throw;
            }

          }
        }

      }
      return cn;
    }
    /// <summary>
    /// Creates all database tables. Also creates the needed database file.
    /// The tables are not created if they already exists.
    /// </summary>
    public void CreateTables()
    {
      // Opens its own connection with retry and disposes of it after every table has been
      // processed.
      using (var cn = CreateNewConnection())
      {
        // when creating the tables we don't need to upgrade the database because they are physically created new
        CreateTables(cn);
      }
    }
    /// <summary>
    /// Creates not existing database tables. The database needs to exist for this to work.
    /// The tables are not created if they already exists.
    /// </summary>
    public void CreateTables(DbConnection dbConnection)
    {
      // The queue rules adapter is also the last entry of _dataTableAdapters, so its CreateTable
      // is called twice per call. The first call runs before any other adapter's CreateTable.
      _queueRulesTableAdapter.CreateTable(dbConnection);
      foreach (var tableAdapter in _dataTableAdapters)
      {
        // Tables are processed in list order, which Initialize fixes.
        tableAdapter.CreateTable(dbConnection);
      }
    }

    /// <summary>
    /// Drops tables in the same order they are created, using the caller's connection.
    /// </summary>
    private void DeleteAllTables(DbConnection dbConnection)
    {
      foreach (var tableAdapter in _dataTableAdapters)
      {
        try
        {
          // A failure on one table is swallowed and the loop goes on with the next, so no
          // exception from DeleteTable leaves this method.
          tableAdapter.DeleteTable(dbConnection);
        }
        catch (Exception)
        {
        }

      }
    }

    #endregion

    #region Public methods to work with the database manager. Tables

    /// <summary>
    /// Prints all datatables to file.
    /// </summary>
    /// <param name="fileName"></param>
    public void PrintTables(string fileName)
    {
      // Every adapter gets the same file name, in creation order; how each one writes to that file
      // is up to PrintToXml.
      foreach (var tableAdapter in _dataTableAdapters)
      {
        tableAdapter.PrintToXml(fileName);
      }
    }

    /// <summary>
    /// Change from Initiate to Running.
    /// </summary>
    /// <param name="alert"></param>
    /// <param name="primaryAseTask"></param>
    public void ChangeFromInitiateToRunning(AlertMessageBase alert, ASETask primaryAseTask)
    {
      // Both updates share one transaction, so the alert totals and the primary task either change
      // together or not at all.
      using (var cn = CreateNewConnection())
      {
        Logger.LogInformation("Begin Transaction");

        using (var ts = cn.BeginTransaction())
        {
          try
          {
            // These calls go through the public properties, and AseTaskTableAdapter returns null
            // unless the status is Ready. This method therefore expects TestDbConnection or
            // ValidateDatabase to have succeeded.
            AlertsTableAdapter.UpdateQueryTotalsAndGisInformation(alert, cn, ts);

            AseTaskTableAdapter.UpdateQuery(primaryAseTask, cn, ts);

            Logger.LogInformation("Commit Transaction");
            ts.Commit();
          }
          catch (Exception ex)
          {
            // Failures are logged and rolled back but not rethrown, so the caller gets no signal
            // that nothing was written.
            Logger.LogException(ex);
            ts.Rollback();
          }
        }
      }
    }




    /// <summary>
    /// Dump all database tables and return it as a XML string.
    /// </summary>
    /// <returns></returns>
    public string ExportDatabase()
    {
      // Tables are added to the DataSet in this order, and ImportDatabase refills them in the same
      // order, so a table listed earlier here is also filled earlier.
      var dataSet = new DataSet();

      using (var cn = CreateNewConnection())
      {
        // Each call reads one whole table by its adapter's static table name. Tables with no line
        // here, such as those behind the events, SMS logging, task, active output and confirmation
        // adapters, are left out of the export.
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetEAS.ASEConfigurationDataTable>.tableName, cn));
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetEAS.ASEServersDataTable>.tableName, cn));
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetEAS.MSServersDataTable>.tableName, cn));
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetEAS.TemplatesDataTable>.tableName, cn));
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetEAS.KP_ASEServers_TemplatesDataTable>.tableName, cn));
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetEAS.KP_ASEServers_MSServersDataTable>.tableName, cn));
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetAseB.QueueRulesDataTable>.tableName, cn));
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetEAS.DomainsDataTable>.tableName, cn));
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetEAS.EmailSettingsDataTable>.tableName, cn));
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetEAS.KP_EmailSettings_DomainsDataTable>.tableName, cn));
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetEAS.SitesDataTable>.tableName, cn));
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetEAS.GroupsDataTable>.tableName, cn));
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetEAS.KP_Sites_GroupsDataTable>.tableName, cn));
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetEAS.EmailsDataTable>.tableName, cn));
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetEAS.SmsDataTable>.tableName, cn));
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetEAS.SmartphoneDataTable>.tableName, cn));
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetEAS.KP_Smartphones_GroupsDataTable>.tableName, cn));
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetEAS.SmartphoneLocationHistoryDataTable>.tableName, cn));
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetEAS.SocialMediaAccountsDataTable>.tableName, cn));
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetEAS.KP_SocialMediaAccounts_GroupsDataTable>.tableName, cn));
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetEAS.GisInformationDataTable>.tableName, cn));
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetEAS.SmtpServersDataTable>.tableName, cn));
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetEAS.KP_SmtpServers_DomainsDataTable>.tableName, cn));
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetEAS.SmsAccountsDataTable>.tableName, cn));

        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetEAS.SmartphoneAppsDataTable>.tableName, cn));
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetEAS.SocialMediaAppsDataTable>.tableName, cn));
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetEAS.AlertsDataTable>.tableName, cn));
        dataSet.Tables.Add(XmlReaderFromTable(DataTableAdapter<DataSetAseB.Alerts_GisinformationDataTable>.tableName, cn));
      }
      // WriteSchema puts the column types into the XML. ImportDatabase reads with ReadSchema, so
      // it gets typed columns back and FillTableFromDataTable can pick binary and byte parameter
      // types from them.
      StringWriter sw = new StringWriter();
      var xwSettings = new XmlWriterSettings
      {
        Encoding = Encoding.UTF8,
        OmitXmlDeclaration = true,
      };

      using (XmlWriter xw = XmlWriter.Create(sw, xwSettings))
      {
        dataSet.WriteXml(xw, XmlWriteMode.WriteSchema);
      }
      return sw.ToString();
    }

    /// <summary>
    /// Reads a whole table into a DataTable named after that table, with the same name as its XML
    /// namespace, using the caller's connection.
    /// </summary>
    internal DataTable XmlReaderFromTable(string tableName, DbConnection dbConnection)
    {
      // The name is placed between square brackets as given. For MySQL the brackets become
      // backticks, so "SELECT * FROM [Sites]" becomes "SELECT * FROM `Sites`".
      string query = "SELECT * FROM [" + tableName + "]";
      using (DbCommand cmd = dbConnection.CreateCommand())
      {
        cmd.CommandText = query;
        if (_databaseType == DatabaseType.MySql)
        {
          // Mysql does not support square brackets
          cmd.CommandText = cmd.CommandText.Replace("[", "`").Replace("]", "`");
        }
        using (var reader = cmd.ExecuteReader())
        {
          var table = new DataTable(tableName) { Namespace = tableName };
          // OverwriteChanges loads the rows into the empty table as unchanged rows.
          table.Load(reader, LoadOption.OverwriteChanges);
          return table;
        }
      }
    }

    /// <summary>
    /// Inserts data to new database tables (supports only import of data from the same version).
    /// Old database tables are deleted before the import.
    /// </summary>
    /// <param name="data"></param>
    public void ImportDatabase(string data)
    {

      // The whole XML, schema included, is read into a DataSet before anything in the database is
      // touched, so a version mismatch leaves the existing tables as they are.
      using (var xrs = XmlReader.Create(new StringReader(data)))
      {
        var dataSet = new DataSet();
        dataSet.ReadXml(xrs, XmlReadMode.ReadSchema);
        Version version = Constants.CurrentVersion;
        Version actVersion = null;
        // Only the first row whose ConfigKey is "Version" is used. With no such row, actVersion
        // stays null and the comparison below rejects the file.
        foreach (DataRow row in dataSet.Tables["AseConfiguration"].Rows.Cast<DataRow>().Where(row => row["ConfigKey"].ToString() == "Version"))
        {
          actVersion = new Version(row["ConfigValue"].ToString());
          break;
        }
        if (actVersion != version)
        {
          throw new ApplicationException("Invalid database version in xml");
        }

        using (var cn = CreateNewConnection())
        {
          // Existing tables are dropped and recreated empty, and then each table of the file is
          // inserted in its file order, all on this one connection.
          DeleteAllTables(cn);
          CreateTables(cn);
          foreach (DataTable table in dataSet.Tables)
          {
            FillTableFromDataTable(table, cn);
          }
        }
      }
    }

    /// <summary>
    /// Accepts only names made of letters, digits, underscores and spaces. Null, empty strings, and
    /// anything containing brackets, quotes or semicolons fail the check.
    /// </summary>
    private static bool IsValidIdentifier(string name)
    {
      return !string.IsNullOrEmpty(name) && Regex.IsMatch(name, @"^[\w ]+$");
    }

    /// <summary>
    /// Turns every row of the DataTable into one parameterized INSERT on the caller's connection,
    /// with a new command per row.
    /// </summary>
    internal void FillTableFromDataTable(DataTable dataTable, DbConnection dbConnection)
    {
      var factory = new DatabaseFactory(_databaseType);
      bool useIdentityInsert = false;
      // The KP_ link tables get no identity insert, and every other table does; the flag matters
      // only for MS SQL below.
      if (dataTable.TableName != DataTableAdapter<DataSetEAS.KP_ASEServers_TemplatesDataTable>.tableName &&
          dataTable.TableName != DataTableAdapter<DataSetEAS.KP_ASEServers_MSServersDataTable>.tableName &&
          dataTable.TableName != DataTableAdapter<DataSetEAS.KP_EmailSettings_DomainsDataTable>.tableName &&
          dataTable.TableName != DataTableAdapter<DataSetEAS.KP_Sites_GroupsDataTable>.tableName &&
          dataTable.TableName != DataTableAdapter<DataSetEAS.KP_Smartphones_GroupsDataTable>.tableName &&
          dataTable.TableName != DataTableAdapter<DataSetEAS.KP_SocialMediaAccounts_GroupsDataTable>.tableName &&
          dataTable.TableName != DataTableAdapter<DataSetEAS.KP_SmtpServers_DomainsDataTable>.tableName
        )
      {
        useIdentityInsert = true;
      }

      // The table name goes into the SQL text without brackets, so it is checked once before any
      // row is inserted. A table with no rows still has to pass this check.
      if (!IsValidIdentifier(dataTable.TableName))
      {
        throw new ApplicationException("Invalid table name in xml");
      }

      foreach (DataRow row in dataTable.Rows)
      {
        var columns = new StringBuilder("");
        var values = new StringBuilder("");
        var insertValues = new StringBuilder("");
        List<DbParameter> parameters = new List<DbParameter>();
        using (DbCommand myCommand = dbConnection.CreateCommand())
        {
          foreach (DataColumn dc in dataTable.Columns)
          {
            if (columns.Length > 0)
            {
              columns.Append(", ");
              values.Append(", ");
            }
            Type type = dc.DataType;
            // A DBNull value passes straight into the parameter, so nulls in the file are written
            // as database nulls.
            object value = row[dc];
            string key = dc.ColumnName;
            if (!IsValidIdentifier(key))
            {
              throw new ApplicationException("Invalid column name in xml");
            }

            // For columns Id and Name the pieces become "[Id], [Name]" and "@parId, @parName",
            // with parameters named parId and parName.
            columns.Append("[" + key + "]");
            values.Append("@par" + key);
            DbParameter parameter = myCommand.CreateParameter();
            parameter.ParameterName = "par" + key;
            parameter.Value = value;

            // Binary and sbyte columns get an explicit DbType. Every other type is left for the
            // provider to infer from the value.
            if (type == typeof(byte[]))
            {
              parameter.DbType = DbType.Binary;
            }
            else if (type == typeof(sbyte))
            {
              parameter.DbType = DbType.Byte;
            }
            parameters.Add(parameter);
          }

          // Turn identity insert on
          if (_databaseType == DatabaseType.MsSql && useIdentityInsert)
          {
            // For MS SQL identity tables the INSERT is wrapped between SET IDENTITY_INSERT ON and
            // OFF, so the exported id values are written instead of newly generated ones. An
            // example is "SET IDENTITY_INSERT Sites ON; INSERT INTO Sites (...) VALUES (...); SET
            // IDENTITY_INSERT Sites OFF; ".
            insertValues.Append("SET IDENTITY_INSERT " + dataTable.TableName + " ON; ");
          }
          insertValues.Append("INSERT INTO ").Append(dataTable.TableName).Append(" (").Append(columns).Append(") VALUES (").Append(values).Append(")");

          // Turn identity insert off
          if (_databaseType == DatabaseType.MsSql && useIdentityInsert)
          {
            insertValues.Append("; SET IDENTITY_INSERT " + dataTable.TableName + " OFF; ");
          }


          myCommand.CommandText = insertValues.ToString();
          // For MySQL the bracketed column names become backticked. The table name was never
          // bracketed, so it is left unchanged.
          if (_databaseType == DatabaseType.MySql)
          {
            // Mysql does not support square brackets
            myCommand.CommandText = myCommand.CommandText.Replace("[", "`").Replace("]", "`");
          }
          myCommand.Parameters.AddRange(parameters.ToArray());
          try
          {
            myCommand.ExecuteNonQuery();
          }
          catch (Exception ex)
          {
            // Any insert failure stops the import at this row with an ApplicationException that
            // keeps the provider's message and the original exception as its inner exception. Rows
            // and tables inserted before this point stay in the database.
            throw new ApplicationException(ex.Message, ex);
          }
        }
      }
    }

    /// <summary>
    /// Upgrade the database.
    /// </summary>
    /// <returns></returns>
    private bool UpgradeDatabase()
    {
      try
      {
        string version = "";
        bool retrieved = false;
        // The version is looked up first in the GlobalSettings section of the configuration table.
        // Only when that gives no row is it read in the older key-only form.
        DataTable versionDataTable = _aseConfigurationTableAdapter.GetConfigSettings("GlobalSettings", new[] { "Version" });
        if (versionDataTable == null || versionDataTable.Rows == null || versionDataTable.Rows.Count <= 0)
        {
          // No new version of the version indication.
          // Try to retreive it from the old structure (stored in global settings table).
          versionDataTable = _aseConfigurationTableAdapter.GetASEConfiguration(@"Version");
        }
        if (versionDataTable != null && versionDataTable.Rows != null && versionDataTable.Rows.Count > 0)
        {
          var dataRow = versionDataTable.Rows[0];
          // A DBNull value passes this check and converts to an empty string, which later leaves
          // dbVersion null while retrieved is still true.
          if (dataRow != null && dataRow[AseConfigurationTableAdapter.ValueColumnName] != null)
          {
            version = dataRow[AseConfigurationTableAdapter.ValueColumnName].ToString();
            // Records that a Version row exists, which decides at the end whether that row is
            // updated or a new one is inserted.
            retrieved = true;
          }
        }
        var done = true;
        Version dbVersion = null;
        try
        {
          if (!string.IsNullOrEmpty(version))
          {
            // An empty or unparsable version leaves dbVersion null, and any parse failure is
            // logged. A null version makes the upgrade start from the very first step.
            dbVersion = new Version(version);
          }
        }
        catch (Exception ex)
        {
          Logger.LogException(ex);
        }

        // Version's != operator handles null, so a missing version also enters the loop. An equal
        // version skips the loop and the method returns true at once.
        if (dbVersion != Constants.CurrentVersion)
        {
          done = false;
        }
        while (!done)
        {
          var previousVersion = dbVersion;
          // Covers a missing version and any 3.0 version with build 0, for example 3.0.0.5.
          if (dbVersion == null || ((dbVersion.Major == 3) && (dbVersion.Minor == 0) && (dbVersion.Build < 1)))
          {
            // Upgrade ASETask table
            // Upgrade Alerts table
            // Upgrade ActiveOutput table
            _alertsTableAdapter.UpgradeTableTo3_0_1_0();
            // It is important to read records from table Alerts before updating table ASEOutput (because of the new foreign key)
            foreach (DataSetEAS_3_0_1.AlertsRow alert in _alertsTableAdapter.GetAlerts())
            {
              // Every alert's Id and MessageId are passed to the task and output adapters while
              // those tables still have their old structure. Their own table upgrades run after
              // the loop.
              _aseTaskTableAdapter.UpdateQuery(alert.Id, alert.MessageId);
              _activeOutputTableAdapter.ReplaceAseId(alert.Id, alert.MessageId);
            }
            _aseTaskTableAdapter.UpgradeTableTo3_0_1_0();
            _activeOutputTableAdapter.UpgradeTableTo3_0_1_0();

            // Like every step, this sets dbVersion to a fixed target, whatever build and revision
            // were read from the database.
            dbVersion = new Version("3.0.1.0");
          }
          else if ((dbVersion.Major == 3) && (dbVersion.Minor < 1))
          {
            // Upgrade Alerts table
            // Upgrade AseConfiguration table
            _alertsTableAdapter.UpgradeTableTo3_1_0_0();
            _aseConfigurationTableAdapter.UpgradeTableTo3_1_0_0();
            // Upgrade Emails table
            // Upgrade EmailConfirmations table
            // Upgrade Events table
            // Upgrade Groups table
            // Upgrade Sites table
            // Upgrade SmsAccounts table
            // Upgrade SmsConfirmations table
            // Upgrade SmsLogging table
            // Upgrade Sms table
            // Upgrade Domains table
            _emailsTableAdapter.UpgradeTableTo3_1_0_0();
            _emailConfirmationsTableAdapter.UpgradeTableTo3_1_0_0();
            _eventsTableAdapter.UpgradeTableTo3_1_0_0();
            _groupsTableAdapter.UpgradeTableTo3_1_0_0();
            _sitesTableAdapter.UpgradeTableTo3_1_0_0();
            _smsAccountsTableAdapter.UpgradeTableTo3_1_0_0();
            _smsConfirmationsTableAdapter.UpgradeTableTo3_1_0_0();
            _smsLoggingTableAdapter.UpgradeTableTo3_1_0_0();
            _smsTableAdapter.UpgradeTableTo3_1_0_0();
            _domainsTableAdapter.UpgradeTableTo3_1_0_0();
            // After this step, the final branch inserts a new Version row instead of updating the
            // one read at the start.
            retrieved = false;

            dbVersion = new Version("3.1.0.0");
          }
          else if ((dbVersion.Major == 3) && (dbVersion.Minor < 3))
          {
            // Reached for 3.1 and 3.2, both of which go straight to 3.3.0.0.
            _smartphoneAppsTableAdapter.UpgradeTableTo3_3_0_0();
            dbVersion = new Version("3.3.0.0");
          }
          else if ((dbVersion.Major == 3) && (dbVersion.Minor < 4))
          {
            // Upgrades the Sites Table 
            // Inserts new groups 
            this.SitesTableAdapter.UpgradeTableTo3_4_0_0();
            // Sites are read in their 3.4 shape, right after the Sites table upgrade above.
            List<Site> sites = this.SitesTableAdapter.GetSites3_4_0_0();
            if (sites != null)
            {
              foreach (Site site in sites)
              {
                bool is_changed = false;
                // A default group id of zero or below means none is set. For a site named North
                // with MS id 0 and AS id 7, one group "Default Group Ms Of North" is inserted and
                // linked to the site. Its new id is then written back together with the unchanged
                // 7.
                if (site.DefaultGroupMsId <= 0)
                {
                  int? newSid = this.GroupsTableAdapter.InsertAndReturnId("Default Group Ms Of " + site.Name, "Default Group Ms For Site " + site.Name, null, null, ProgramType.MS);
                  // If the insert yields no id, the site keeps its missing default and the step
                  // still completes.
                  if (newSid.HasValue)
                  {
                    is_changed = true;
                    this.SitesGroupsTableAdapter.Insert(site.Id, newSid.Value);
                    site.DefaultGroupMsId = newSid.Value;
                  }
                }
                if (site.DefaultGroupAsId <= 0)
                {
                  int? newSid = this.GroupsTableAdapter.InsertAndReturnId("Default Group As Of " + site.Name, "Default Group As For Site " + site.Name, null, null, ProgramType.AS);
                  if (newSid.HasValue)
                  {
                    is_changed = true;
                    this.SitesGroupsTableAdapter.Insert(site.Id, newSid.Value);
                    site.DefaultGroupAsId = newSid.Value;
                  }
                }
                // Both ids are written together, and only when at least one group was created.
                if (is_changed)
                {
                  this.SitesTableAdapter.UpdateDefaultGroupIds(site.Id, site.DefaultGroupMsId, site.DefaultGroupAsId);
                }
              }
            }

            dbVersion = new Version("3.4.0.0");
          }
          else if ((dbVersion.Major == 3) && (dbVersion.Minor < 5))
          {
            // Like the steps before it, this step and the ones up to 3.10 call their adapters
            // without a connection argument and without a try block of their own. An exception in
            // any of them reaches the outer catch, and the method returns false.
            _activeOutputTableAdapter.UpgradeTableTo3_5_0_0();
            dbVersion = new Version("3.5.0.0");
          }
          else if ((dbVersion.Major == 3) && (dbVersion.Minor < 6))
          {
            this.SitesTableAdapter.UpgradeTableTo3_6_0_0();
            this._alertsTableAdapter.UpgradeTableTo3_6_0_0();
            dbVersion = new Version("3.6.0.0");
          }
          else if ((dbVersion.Major == 3) && (dbVersion.Minor < 7))
          {
            this._smartphoneTableAdapter.UpgradeTableTo3_7_0_0();
            this._smartphonesGroupsTableAdapter.UpgradeTableTo3_7_0_0();
            this._emailsTableAdapter.UpgradeTableTo3_7_0_0();
            this._smsTableAdapter.UpgradeTableTo3_7_0_0();
            dbVersion = new Version("3.7.0.0");
          }
          else if ((dbVersion.Major == 3) && (dbVersion.Minor < 8))
          {
            // The smartphone and domains upgrades are handed other adapters to work with, so those
            // adapters have to exist already, which Initialize ensures.
            this._smartphoneTableAdapter.UpgradeTableTo3_8_0_0(_smartphoneAppsTableAdapter);
            this._emailsTableAdapter.UpgradeTableTo3_8_0_0();
            this._smsTableAdapter.UpgradeTableTo3_8_0_0();
            this._emailConfirmationsTableAdapter.UpgradeTableTo3_8_0_0();
            this._smsConfirmationsTableAdapter.UpgradeTableTo3_8_0_0();
            this._domainsTableAdapter.UpgradeTableTo3_8_0_0(_domainEmailSettingsTableAdapter, _emailSettingsDomainsTableAdapter);
            this._alertsTableAdapter.UpgradeTableTo3_8_0_0();
            dbVersion = new Version("3.8.0.0");
          }
          else if ((dbVersion.Major == 3) && (dbVersion.Minor == 8) && (dbVersion.Build < 1))
          {
            this._templatesTableAdapter.UpgradeTableTo3_8_1_0();
            dbVersion = new Version("3.8.1.0");
          }
          else if ((dbVersion.Major == 3) && (dbVersion.Minor < 9))
          {
            this._smartphoneAppsTableAdapter.UpgradeTableTo3_9_0_0();
            dbVersion = new Version("3.9.0.0");
          }
          else if ((dbVersion.Major == 3) && (dbVersion.Minor < 10))
          {
            this._smartphoneAppsTableAdapter.UpgradeTableTo3_10_0_0();
            dbVersion = new Version("3.10.0.0");
          }
          else if ((dbVersion.Major == 3) && (dbVersion.Minor < 11))
          {
            // From this step on, each upgrade opens its own connection and catches its own
            // exceptions. A caught failure leaves dbVersion unchanged, which the stall check at
            // the end of the loop turns into an exception.
            using (var cn = CreateNewConnection())
            {
              try
              {

                List<Site> sites;
                // For every site, its AS, MS and plain default groups are loaded and given the
                // site's domain id. The social media and alerts tables are then upgraded on the
                // same connection.
                sites = SitesTableAdapter.GetSites(cn, null);
                foreach (var site in sites)
                {
                  var groupIds = new List<int>();
                  groupIds.Add(site.DefaultGroupAsId);
                  groupIds.Add(site.DefaultGroupMsId);
                  groupIds.Add(site.DefaultGroupId);
                  var groups = GroupsTableAdapter.GetGroups(cn, groupIds);
                  foreach (var group in groups)
                  {
                    group.DomainId = site.DomainId;
                    GroupsTableAdapter.UpdateQuery(group, cn);
                  }
                }

                this._socialMediaAppsTableAdapter.UpgradeTableTo3_11_0_0(cn);
                this._socialMediaAccountsTableAdapter.UpgradeTableTo3_11_0_0(cn);

                this._alertsTableAdapter.UpgradeTableTo3_11_0_0(cn);
                dbVersion = new Version("3.11.0.0");
              }
              catch (Exception ex)
              {
                Logger.LogException(ex);
              }
            }
          }
          else if ((dbVersion.Major == 3) && (dbVersion.Minor < 12))
          {
            using (var cn = CreateNewConnection())
            {
              try
              {
                this._domainsTableAdapter.UpgradeTableTo3_12_0_0(cn);
                dbVersion = new Version("3.12.0.0");
              }
              catch (Exception ex)
              {
                Logger.LogException(ex);
              }
            }
          }
          else if ((dbVersion.Major == 3) && (dbVersion.Minor < 13))
          {
            using (var cn = CreateNewConnection())
            {
              try
              {
                // All adapters in this step run on one connection. If one throws, the adapters
                // after it are not upgraded and the version stays below 3.13.
                this._alerts_GisInformationTableAdapter.UpgradeTableTo3_13_0_0(cn);
                this._alertsTableAdapter.UpgradeTableTo3_13_0_0(cn);
                this._aseTaskTableAdapter.UpgradeTableTo3_13_0_0(cn);
                this._domainsTableAdapter.UpgradeTableTo3_13_0_0(cn);
                this._emailConfirmationsTableAdapter.UpgradeTableTo3_13_0_0(cn);
                this._emailsTableAdapter.UpgradeTableTo3_13_0_0(cn);
                this._eventsTableAdapter.UpgradeTableTo3_13_0_0(cn);
                this._groupsTableAdapter.UpgradeTableTo3_13_0_0(cn);
                this._msServersTableAdapter.UpgradeTableTo3_13_0_0(cn);
                this._sitesTableAdapter.UpgradeTableTo3_13_0_0(cn);
                this._smartphoneTableAdapter.UpgradeTableTo3_13_0_0(cn);
                this._smsAccountsTableAdapter.UpgradeTableTo3_13_0_0(cn);
                this._smsConfirmationsTableAdapter.UpgradeTableTo3_13_0_0(cn);
                this._smsLoggingTableAdapter.UpgradeTableTo3_13_0_0(cn);
                this._smsTableAdapter.UpgradeTableTo3_13_0_0(cn);
                this._socialMediaAccountsTableAdapter.UpgradeTableTo3_13_0_0(cn);
                this._socialMediaAppsTableAdapter.UpgradeTableTo3_13_0_0(cn);
                this._templatesTableAdapter.UpgradeTableTo3_13_0_0(cn);
                dbVersion = new Version("3.13.0.0");
              }
              catch (Exception ex)
              {
                Logger.LogException(ex);
              }
            }
          }
          else if ((dbVersion.Major == 3) && (dbVersion.Minor < 14))
          {
            using (var cn = CreateNewConnection())
            {
              try
              {
                _smartphoneAppsTableAdapter.UpgradeTableTo3_14_0_0(cn);
                dbVersion = new Version("3.14.0.0");
              }
              catch (Exception ex)
              {
                Logger.LogException(ex);
              }
            }
          }
          else if ((dbVersion.Major == 3) && (dbVersion.Minor < 15))
          {
            using (var cn = CreateNewConnection())
            {
              try
              {
                _aseConfigurationTableAdapter.UpgradeTableTo3_15_0_0(cn);
                _sitesTableAdapter.UpgradeTableTo3_15_0_0(cn);
                dbVersion = new Version("3.15.0.0");
              }
              catch (Exception ex)
              {
                Logger.LogException(ex);
              }
            }
          }
          else if ((dbVersion.Major == 3) && (dbVersion.Minor < 16))
          {
            using (var cn = CreateNewConnection())
            {
              try
              {
                _smartphoneAppsTableAdapter.UpgradeTableTo3_16_0_0(cn);
                dbVersion = new Version("3.16.0.0");
              }
              catch (Exception ex)
              {
                Logger.LogException(ex);
              }
            }
          }
          else if ((dbVersion.Major == 3) && (dbVersion.Minor < 17))
          {
            using (var cn = CreateNewConnection())
            {
              try
              {
                _aseConfigurationTableAdapter.UpgradeTableTo3_17_0_0(cn);
                dbVersion = new Version("3.17.0.0");
              }
              catch (Exception ex)
              {
                Logger.LogException(ex);
              }
            }
          }
          else if ((dbVersion.Major == 3) && (dbVersion.Minor < 18))
          {
            using (var cn = CreateNewConnection())
            {
              try
              {
                // Queue rules are upgraded before the configuration table, on the same connection
                // and under the same catch.
                _queueRulesTableAdapter.UpgradeTableTo3_18_0_0(cn);
                _aseConfigurationTableAdapter.UpgradeTableTo3_18_0_0(cn);
                dbVersion = new Version("3.18.0.0");
              }
              catch (Exception ex)
              {
                Logger.LogException(ex);
              }
            }
          }
          else if ((dbVersion.Major == 3) && (dbVersion.Minor < 19))
          {
            using (var cn = CreateNewConnection())
            {
              try
              {
                _aseConfigurationTableAdapter.UpgradeTableTo3_19_0_0(cn);
                dbVersion = new Version("3.19.0.0");
              }
              catch (Exception ex)
              {
                Logger.LogException(ex);
              }
            }
          }
          else if (dbVersion.Major == 3 && dbVersion.Minor < 20)
          {
            using (var cn = CreateNewConnection())
            {
              try
              {
                _smtpServerTableAdapter.UpgradeTableTo3_20_0_0(cn);
                dbVersion = new Version("3.20.0.0");
              }
              catch (Exception ex)
              {
                Logger.LogException(ex);
              }
            }
          }
          else if (dbVersion.Major == 3 && dbVersion.Minor < 21)
          {
            using (var cn = CreateNewConnection())
            {
              try
              {

                _smsTableAdapter.UpgradeTableTo3_21_0_0(cn);
                _emailsTableAdapter.UpgradeTableTo3_21_0_0(cn);
                _smartphoneTableAdapter.UpgradeTableTo3_21_0_0(cn);
                _socialMediaAccountsTableAdapter.UpgradeTableTo3_21_0_0(cn);
                _aseConfigurationTableAdapter.UpgradeTableTo3_21_0_0(cn);
                dbVersion = new Version("3.21.0.0");
              }
              catch (Exception ex)
              {
                Logger.LogException(ex);
              }
            }
          }
          else if (dbVersion.Major == 3 && dbVersion.Minor < 22)
          {
            using (var cn = CreateNewConnection())
            {
              try
              {
                _emailSettingsDomainsTableAdapter.UpgradeTableTo3_22_0_0(cn);
                _smartphonesGroupsTableAdapter.UpgradeTableTo3_22_0_0(cn);
                _socialMediaAccountsGroupsTableAdapter.UpgradeTableTo3_22_0_0(cn);
                _smtpServersSitesTableAdapter.UpgradeTableTo3_22_0_0(cn);
                _sitesGroupsTableAdapter.UpgradeTableTo3_22_0_0(cn);

                dbVersion = new Version("3.22.0.0");
              }
              catch (Exception ex)
              {
                Logger.LogException(ex);
              }
            };
          }
          else if (dbVersion.Major == 3 && dbVersion.Minor < 23)
          {
            using (var cn = CreateNewConnection())
            {
              try
              {
                _smartphoneAppsTableAdapter.UpgradeTableTo3_23_0_0(cn);
                dbVersion = new Version("3.23.0.0");
              }
              catch (Exception ex)
              {
                Logger.LogException(ex);
              }
            }
          }
          else if (dbVersion.Major == 3 && dbVersion.Minor < 26)
          {
            // Reached for 3.23, 3.24 and 3.25, all of which go straight to 3.26.0.0.
            using (var cn = CreateNewConnection())
            {
              try
              {
                _smartphoneAppsTableAdapter.UpgradeTableTo3_26_0_0(cn);
                dbVersion = new Version("3.26.0.0");
              }
              catch (Exception ex)
              {
                Logger.LogException(ex);
              }
            }
          }
          else if (dbVersion.Major == 3 && dbVersion.Minor < 27)
          {
            using (var cn = CreateNewConnection())
            {
              try
              {
                _smartphoneAppsTableAdapter.UpgradeTableTo3_27_0_0(cn);
                dbVersion = new Version("3.27.0.0");
              }
              catch (Exception ex)
              {
                Logger.LogException(ex);
              }
            }
          }
          else
          {
            // Reached for every version that no step above matches: 3.27 or later, a version newer
            // than the current one, or a major version other than 3. In each case the current
            // version is stamped without any table change.
            using (var cn = CreateNewConnection())
            {
              // True when a Version row was read at the start and no 3.1 step has run since.
              if (retrieved)
              {
                // Update the existing "Version" row
                _aseConfigurationTableAdapter.UpdateQuery("Version", Constants.CurrentVersion.ToString(), "GlobalSettings", cn);
              }
              else
              {
                // Insert a new "Version" row
                _aseConfigurationTableAdapter.InsertQuery("Version", Constants.CurrentVersion.ToString(), "GlobalSettings", cn);
              }
              done = true;
            }
          }
          if (!done && dbVersion == previousVersion)
          {
            throw new ApplicationException("Database upgrade stopped at version " + dbVersion);
          }
        }
        // UpgradeDatabase returns false only when an exception escapes to the outer catch. A step
        // that logs a failure without advancing the version also ends in the outer catch.
        return true;
      }
      catch (Exception ex)
      {
        // Logs any exception from the version lookup, from a step without a try block of its own,
        // or from the stall check. Tables already upgraded keep their changes, but only the final
        // branch writes the Version row, so after a failure the database still reports the version
        // read at the start.
        Logger.LogException(ex);
      }
      return false;
    }

    #endregion
  }
}
