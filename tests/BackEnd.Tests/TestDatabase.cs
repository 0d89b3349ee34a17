using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Cylerio.CommonLibrary.Logging;
using Cylerio.ASE.DAL;
using Cylerio.CommonLibrary.Database;

namespace BackEnd.Tests
{
    /// <summary>
    /// The MariaDB database of the tests, which run-tests.sh creates; its settings come from
    /// ASE_DB_SERVER, ASE_DB_NAME, ASE_DB_USER and ASE_DB_PASSWORD.
    /// </summary>
    internal static class TestDatabase
    {
        /// <summary>The tests' build folder, where the service's default e-mail templates are built too.</summary>
        public static string Folder => Path.GetDirectoryName(typeof(TestDatabase).Assembly.Location);

        static TestDatabase()
        {
            // What the code logs goes to trace.log beside the tests, through the program's own listener.
            Trace.AutoFlush = true;
            Trace.Listeners.Add(new CylerioTextWriterTraceListener(Path.Combine(Folder, "trace.log")));
        }

        public static DatabaseConnectionSettings Settings(string password = null)
        {
            return new DatabaseConnectionSettings
            {
                DatabaseType = DatabaseType.MySql,
                ServerName = Environment.GetEnvironmentVariable("ASE_DB_SERVER") ?? "127.0.0.1",
                DatabaseName = Environment.GetEnvironmentVariable("ASE_DB_NAME") ?? "ase_test",
                UserName = Environment.GetEnvironmentVariable("ASE_DB_USER") ?? "ase",
                Password = password ?? Environment.GetEnvironmentVariable("ASE_DB_PASSWORD") ?? "ase"
            };
        }

        /// <summary>A DatabaseManager as the program starts one, on an emptied database.</summary>
        public static DatabaseManager CreateEmpty()
        {
            var databaseManager = Start(Settings());
            databaseManager.CreateDb();
            return databaseManager;
        }

        /// <summary>
        /// A work folder whose config.xml names the test database, made the program's work folder.
        /// </summary>
        public static string CreateWorkFolder(string serverName = "ase-test", Action<Cylerio.ASE.DataModel.Configuration.GlobalSettings> configure = null)
        {
            var folder = Path.Combine(Path.GetTempPath(), "ase-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Cylerio.ASE.CommonLibrary.Constants.WorkFolderPath = folder;
            var settings = new Cylerio.ASE.DataModel.Configuration.ConfigurationSettings { DatabaseConnectionSettings = Settings() };
            settings.GlobalSettings.ServerName = serverName;
            settings.GlobalSettings.Version = Cylerio.ASE.CommonLibrary.Constants.CurrentVersion;
            // The service's default e-mail templates are built beside the tests, as beside the service.
            settings.GlobalSettings.InstallationPath = Folder;
            configure?.Invoke(settings.GlobalSettings);
            using (var writer = new StreamWriter(Path.Combine(folder, "config.xml")))
                new System.Xml.Serialization.XmlSerializer(settings.GetType()).Serialize(writer, settings);
            return folder;
        }

        /// <summary>A Facade as the server makes it, on an empty database.</summary>
        public static Cylerio.ASE.ServerCode.Facade CreateFacade()
        {
            DropTables();
            CreateWorkFolder();
            var facade = new Cylerio.ASE.ServerCode.Facade();
            facade.GlobalDataManager.InitializeDb();
            return facade;
        }

        public static void DropTables()
        {
            var databaseManager = Start(Settings());
            using (var connection = databaseManager.CreateNewConnection())
            {
                var tables = connection.GetSchema("Tables", new[] { null, connection.Database }).Rows.Cast<System.Data.DataRow>().Select(row => (string)row["TABLE_NAME"]).ToList();
                foreach (var table in tables)
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "DROP TABLE `" + table + "`";
                        command.ExecuteNonQuery();
                    }
            }
        }

        public static DatabaseManager Start(DatabaseConnectionSettings settings)
        {
            var databaseManager = new DatabaseManager(settings.ConnectionString, settings.DatabaseType) { MaxNumOfTries = 1 };
            databaseManager.Initialize();
            databaseManager.TestDbConnection();
            return databaseManager;
        }
    }
}
