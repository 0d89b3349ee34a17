/*
 * Maps a database type to one ADO.NET provider factory and hands out connections, adapters and
 * parameters from it, so all objects of one DatabaseFactory belong to the same provider. MySql and
 * MsSql have their own providers; any other type goes to OLE DB.
 */
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;

namespace Cylerio.CommonLibrary.Database
{
    /// <summary>
    /// Gives the ADO.NET provider objects of a database type.
    /// </summary>
    public class DatabaseFactory
    {
        private readonly DbProviderFactory _factory;

        public DatabaseFactory(DatabaseType databaseType)
        {
            switch (databaseType)
            {
                case DatabaseType.MySql:
                    _factory = MySqlClientFactory.Instance;
                    break;
                case DatabaseType.MsSql:
                    _factory = SqlClientFactory.Instance;
                    break;
                // The Access types land here, matching their OLE DB connection strings.
                default:
                    _factory = OleDbFactory.Instance;
                    break;
            }
        }

        public DbConnection CreateDbConnection()
        {
            return _factory.CreateConnection();
        }

        public DbDataAdapter CreateDataAdapter()
        {
            return _factory.CreateDataAdapter();
        }

        public DbParameter CreateParameter()
        {
            return _factory.CreateParameter();
        }
    }
}
