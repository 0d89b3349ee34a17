using System;
using System.Diagnostics;
using System.IO;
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
        static TestDatabase()
        {
            // What the code logs goes to trace.log beside the tests, through the program's own listener.
            Trace.AutoFlush = true;
            Trace.Listeners.Add(new CylerioTextWriterTraceListener(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "trace.log")));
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

        public static DatabaseManager Start(DatabaseConnectionSettings settings)
        {
            var databaseManager = new DatabaseManager(settings.ConnectionString, settings.DatabaseType) { MaxNumOfTries = 1 };
            databaseManager.Initialize();
            databaseManager.TestDbConnection();
            return databaseManager;
        }
    }
}
