/*
 * Builds the server's data access. The constructor creates only the configuration manager.
 * InitializeDb reads the settings from file, connects to and prepares the database, then creates
 * every other data manager on one shared DatabaseManager. Until InitializeDb has run, every
 * property except AseConfigurationDataManager is null. A failed connection is logged and the
 * managers are still created; only the move of the file settings into the database waits for a
 * Ready status.
 */
using System.Data;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DAL;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.ServerCode.DataManagers
{
    /// <summary>
    /// Holds the database of the server and one data manager for each kind of data, all working
    /// through the same DatabaseManager.
    /// </summary>
    public class GlobalDataManager
    {
        /// <summary>
        /// Only the configuration manager is made here, because InitializeDb needs it to read the
        /// connection settings before any database exists.
        /// </summary>
        public GlobalDataManager()
        {
            AseConfigurationDataManager = new AseConfigurationDataManager();
        }

        public DatabaseManager DataBaseManager { get; private set; }

        public AseConfigurationDataManager AseConfigurationDataManager { get; }

        public ActiveOutputDataManager ActiveOutputDataManager { get; private set; }

        public AlertDataManager AlertDataManager { get; private set; }

        public ASETaskDataManager AseTaskDataManager { get; private set; }

        public AseServerDataManager AseServerDataManager { get; private set; }

        public DomainDataManager DomainDataManager { get; private set; }

        public DomainEmailSettingsDataManager DomainEmailSettingsDataManager { get; private set; }

        public EmailDataManager EmailDataManager { get; private set; }

        public EventDataManager EventDataManager { get; private set; }

        public GisInformationDataManager GisInformationDataManager { get; private set; }

        public GroupDataManager GroupDataManager { get; private set; }

        public MsServerDataManager MsServerDataManager { get; private set; }

        public SiteDataManager SiteDataManager { get; private set; }

        public SmartphoneAppsDataManager SmartphoneAppsDataManager { get; private set; }

        public SmartphoneDataManager SmartphoneDataManager { get; private set; }

        public SmsAccountDataManager SmsAccountDataManager { get; private set; }

        public SmsDataManager SmsDataManager { get; private set; }

        public SmtpServerDataManager SmtpServerDataManager { get; private set; }

        public SocialMediaAccountsDataManager SocialMediaAccountsDataManager { get; private set; }

        public SocialMediaAppsDataManager SocialMediaAppsDataManager { get; private set; }

        public TemplateDataManager TemplateDataManager { get; private set; }

        /// <summary>
        /// Connects to the database that config.xml names: an empty database gets its tables and
        /// version row, an existing one is checked and upgraded. Then the data managers get the
        /// database and the settings of an older file move into it.
        /// </summary>
        public void InitializeDb()
        {
            // The file settings are read first because they hold the connection string, database
            // type and retry count. The same object is later transferred into the database.
            var settings = AseConfigurationDataManager.LoadOldSettingsFromFile();
            var connectionSettings = settings.DatabaseConnectionSettings;
            var databaseManager = new DatabaseManager(connectionSettings.ConnectionString, connectionSettings.DatabaseType)
            {
                MaxNumOfTries = connectionSettings.MaxNumberOfTries
            };
            databaseManager.Initialize();
            // If the connection test fails, the database is neither created nor checked. The error
            // is logged and the method carries on.
            if (databaseManager.TestDbConnection())
            {
                if (IsEmpty(databaseManager))
                {
                    databaseManager.CreateDb();
                }
                else
                {
                    databaseManager.ValidateDatabase();
                }
            }
            else
            {
                Logger.LogError(databaseManager.ErrorInfo, "GlobalDataManager", "InitializeDb");
            }

            // The managers are assigned even after a failed connection, so every property is set
            // once InitializeDb returns, whatever state the database is in.
            DataBaseManager = databaseManager;
            AseConfigurationDataManager.DatabaseManager = databaseManager;
            ActiveOutputDataManager = new ActiveOutputDataManager(databaseManager);
            AlertDataManager = new AlertDataManager(databaseManager);
            AseTaskDataManager = new ASETaskDataManager(databaseManager);
            AseServerDataManager = new AseServerDataManager(databaseManager);
            DomainDataManager = new DomainDataManager(databaseManager);
            // Unlike the others, this manager also receives the configuration manager.
            DomainEmailSettingsDataManager = new DomainEmailSettingsDataManager(databaseManager, AseConfigurationDataManager);
            EmailDataManager = new EmailDataManager(databaseManager);
            EventDataManager = new EventDataManager(databaseManager);
            GisInformationDataManager = new GisInformationDataManager(databaseManager);
            GroupDataManager = new GroupDataManager(databaseManager);
            MsServerDataManager = new MsServerDataManager(databaseManager);
            SiteDataManager = new SiteDataManager(databaseManager);
            SmartphoneAppsDataManager = new SmartphoneAppsDataManager(databaseManager);
            SmartphoneDataManager = new SmartphoneDataManager(databaseManager);
            SmsAccountDataManager = new SmsAccountDataManager(databaseManager);
            SmsDataManager = new SmsDataManager(databaseManager);
            SmtpServerDataManager = new SmtpServerDataManager(databaseManager);
            SocialMediaAccountsDataManager = new SocialMediaAccountsDataManager(databaseManager);
            SocialMediaAppsDataManager = new SocialMediaAppsDataManager(databaseManager);
            TemplateDataManager = new TemplateDataManager(databaseManager);

            // The transfer needs a database reporting Ready. Any other status skips it on this
            // run, and the settings stay only in the object read from the file.
            if (databaseManager.DbStatus == DbStatus.Ready)
            {
                AseConfigurationDataManager.TransferSettingsFromFileToDb(settings);
            }
        }

        /// <summary>
        /// True when the database holds no table yet; the upgrade steps are for older tables only.
        /// </summary>
        private static bool IsEmpty(DatabaseManager databaseManager)
        {
            // The check uses its own connection, which the using block disposes.
            using (var connection = databaseManager.CreateNewConnection())
            {
                // GetSchema matches restrictions by position, and their meaning depends on the
                // provider. Here the first is left open and the second is the connected database's
                // name. No rows means no table.
                return connection.GetSchema("Tables", new[] { null, connection.Database }).Rows.Count == 0;
            }
        }
    }
}
