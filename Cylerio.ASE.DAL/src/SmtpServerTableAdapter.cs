/*
 * Reads and writes SMTP server records in the SmtpServers table, turning between SmtpServer
 * objects and rows of the typed SmtpServersDataTable. Write methods build SQL through the
 * inherited queryBuilder and bind one parameter per column. Read methods build only a WHERE
 * condition and optional ORDER BY, then pass them to the private GetSmtpServers helper. That
 * helper fills a typed table and maps each row through CreateSmtpServerList and CreateSmtpServer.
 * Some methods use a connection the caller passes in; others open their own with
 * CreateNewConnection(true) and dispose it when done.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;
using Cylerio.ASE.DataModel.DataObject;

namespace Cylerio.ASE.DAL.TableAdapters
{
    /// <summary>
    /// Column names are taken once from a typed table so that the SQL text and the row reads in
    /// CreateSmtpServer use the same names.
    /// </summary>
    public class SmtpServerTableAdapter : DataTableAdapter<DataSetEAS.SmtpServersDataTable>
    {
        #region fields

        /// <summary>
        /// All column-name fields start as null and are set only in the constructor, so every
        /// method relies on the constructor having run.
        /// </summary>
        private readonly string _idColumnName = null;
        private readonly string _smtpServerColumnName = null;
        private readonly string _smtpPortColumnName = null;
        private readonly string _smtpAutColumnName = null;
        private readonly string _smtpUsernameColumnName = null;
        private readonly string _smtpPasswordColumnName = null;
        private readonly string _mailFromColumnName = null;
        private readonly string _smtpDefaultColumnName = null;
        /// <summary>
        /// AliasColumnName is the only public column name here; it is also used to name the unique
        /// constraint "uc_" plus this name in CreateTable.
        /// </summary>
        public readonly string AliasColumnName = null;
        private readonly string _smtpServerNameColumnName = null;
        private readonly string _enableSSLColumnName = null;
        #endregion

        #region constructors
        public SmtpServerTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            // This throwaway table is built only to read its column names and is not kept.
            DataSetEAS.SmtpServersDataTable table = new DataSetEAS.SmtpServersDataTable();

            _idColumnName = table.IDColumn.ColumnName;
            _smtpServerColumnName = table.SmtpServerColumn.ColumnName;
            _smtpPortColumnName = table.SmtpPortColumn.ColumnName;
            _smtpAutColumnName = table.SmtpAutColumn.ColumnName;
            _smtpUsernameColumnName = table.SmtpUsernameColumn.ColumnName;
            _smtpPasswordColumnName = table.SmtpPasswordColumn.ColumnName;
            _mailFromColumnName = table.MailFromColumn.ColumnName;
            _smtpDefaultColumnName = table.SmtpDefaultColumn.ColumnName;
            AliasColumnName = table.AliasColumn.ColumnName;
            _smtpServerNameColumnName = table.SmtpServerNameColumn.ColumnName;
            _enableSSLColumnName = table.EnableSSLColumn.ColumnName;

            this.KeepConnectionOpen = true;
        }
        #endregion

        #region methods

        /// <summary>
        /// Inserts into the SmtpServers Database Table
        /// </summary>
        /// <param name="dbConnection">The connection.</param>
        /// <param name="smtpServer">The smtp server.</param>
        /// <returns></returns>
        public virtual int? InsertAndReturnId(DbConnection dbConnection, SmtpServer smtpServer)
        {
            // create the insert command
            var cmd = dbConnection.CreateCommand();

            // create the query
            var insertSql = queryBuilder.CreateInsertQueryWithParameters(tableName, new[]
                    {
                        _smtpServerColumnName,
                        _smtpPortColumnName,
                        _smtpAutColumnName,
                        _smtpUsernameColumnName,
                        _smtpPasswordColumnName,
                        _mailFromColumnName,
                        _smtpDefaultColumnName,
                        AliasColumnName,
                        _smtpServerNameColumnName,
                        _enableSSLColumnName
                    });
            // The parameters below are named "@" plus each column name, in the same order as the
            // column list above, so a column added there needs a matching parameter here; Id is
            // not sent, and the new id comes from the inherited InsertAndReturnId overload that
            // takes the command.
            cmd.CommandText = insertSql;

            // create parameters
            CreateParameter(cmd, smtpServer.Host, "@" + _smtpServerColumnName, DbType.String);
            // Port, AuthenticationEnabled, IsDefault, Alias and EnableSSL are passed without an
            // explicit DbType, unlike the string columns.
            CreateParameter(cmd, smtpServer.Port, "@" + _smtpPortColumnName);
            CreateParameter(cmd, smtpServer.AuthenticationEnabled, "@" + _smtpAutColumnName);
            CreateParameter(cmd, smtpServer.UserName, "@" + _smtpUsernameColumnName, DbType.String);
            CreateParameter(cmd, smtpServer.Password, "@" + _smtpPasswordColumnName, DbType.String);
            CreateParameter(cmd, smtpServer.MailFrom, "@" + _mailFromColumnName, DbType.String);
            CreateParameter(cmd, smtpServer.IsDefault, "@" + _smtpDefaultColumnName);
            CreateParameter(cmd, smtpServer.Alias, "@" + AliasColumnName);
            CreateParameter(cmd, smtpServer.Name, "@" + _smtpServerNameColumnName, DbType.String);
            CreateParameter(cmd, smtpServer.EnableSSL, "@" + _enableSSLColumnName);
            
            // execute the command
            return InsertAndReturnId(cmd, dbConnection);
        }

        /// <summary>
        /// Deletes the specified ids.
        /// </summary>
        /// <param name="idList">The ids.</param>
        /// <returns></returns>
        public virtual int DeleteQuery(List<int> idList)
        {
            // This overload opens and disposes its own connection instead of taking one from the
            // caller.
            using (DbConnection connection = CreateNewConnection(true))
            {
                // create the command
                var cmd = connection.CreateCommand();

                // create the condition
                List<object> conditionId = new List<object>(idList.Cast<object>());
                // The ids are boxed to object because CreateConditionWithIn takes an object array;
                // for ids [3, 7] the array holds 3 and 7 in list order.
                var condition = queryBuilder.CreateConditionWithIn(_idColumnName, conditionId.ToArray());

                // create the query
                var deleteSql = queryBuilder.CreateDeleteQuery(tableName, condition);
                cmd.CommandText = deleteSql;

                // The result is the row count the database reports, so ids that match no row just
                // lower the count.
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Updates the specified SmtpServer.
        /// </summary>
        /// <param name="dbConnection">The connection.</param>
        /// <param name="smtpServer">The smtp server.</param>
        /// <returns></returns>
        public int UpdateQuery(DbConnection dbConnection, SmtpServer smtpServer)
        {
            // create the update command
            var cmd = dbConnection.CreateCommand();

            // create the condition
            var condition = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName, "@Original_ID");
            // The SET list uses the same ten columns as the insert, and the WHERE clause matches
            // the stored row through the "@Original_ID" parameter.
            var updateSql =
                queryBuilder.CreateUpdateQueryWithParameters(tableName,
                                                             new[]
                                                                 {
                                                                     _smtpServerColumnName,
                                                                     _smtpPortColumnName,
                                                                     _smtpAutColumnName,
                                                                     _smtpUsernameColumnName,
                                                                     _smtpPasswordColumnName,
                                                                     _mailFromColumnName,
                                                                     _smtpDefaultColumnName,
                                                                     AliasColumnName,
                                                                     _smtpServerNameColumnName,
                                                                     _enableSSLColumnName
                                                                 },
                                                             condition);
            cmd.CommandText = updateSql;

            // create parameters
            CreateParameter(cmd, smtpServer.Host, "@" + _smtpServerColumnName, DbType.String);
            CreateParameter(cmd, smtpServer.Port, "@" + _smtpPortColumnName);
            CreateParameter(cmd, smtpServer.AuthenticationEnabled, "@" + _smtpAutColumnName);
            CreateParameter(cmd, smtpServer.UserName, "@" + _smtpUsernameColumnName, DbType.String);
            CreateParameter(cmd, smtpServer.Password, "@" + _smtpPasswordColumnName, DbType.String);
            CreateParameter(cmd, smtpServer.MailFrom, "@" + _mailFromColumnName, DbType.String);
            CreateParameter(cmd, smtpServer.IsDefault, "@" + _smtpDefaultColumnName);
            CreateParameter(cmd, smtpServer.Alias, "@" + AliasColumnName);
            CreateParameter(cmd, smtpServer.Name, "@" + _smtpServerNameColumnName, DbType.String);
            CreateParameter(cmd, smtpServer.EnableSSL, "@" + _enableSSLColumnName);
            // "@Original_ID" carries smtpServer.Id, so the id itself is never changed by this
            // update.
            CreateParameter(cmd, smtpServer.Id, "@Original_ID");

            // execute the command
            var rowsAffected = cmd.ExecuteNonQuery();
            // If no row has that id, nothing is updated and the count is 0.
            return rowsAffected;
        }

        /// <summary>
        /// Read all SmtpServers.
        /// </summary>
        /// <returns>List of SmtpServers</returns>
        public List<SmtpServer> GetSmtpServers(DbConnection dbConnection, IList<int> idList)
        {

            // A null or empty idList leaves the condition null, so no id filter is applied and
            // every row is read.
            string condition = null;
            if (idList != null && idList.Count > 0)
            {
                // create the condition
                List<object> conditionId = new List<object>(idList.Cast<object>());
                condition = queryBuilder.CreateConditionWithIn(_idColumnName, conditionId.ToArray());
            }
            // Runs on the caller's connection; no order is requested.
            return GetSmtpServers(condition, null, dbConnection);
        }

        /// <summary>
        /// Filters on the Alias column instead of ID, reading through a connection it opens and
        /// disposes itself; a null or empty list applies no filter.
        /// </summary>
        public List<SmtpServer> GetSmtpServersByAlias(IList<int> aliases)
        {
            string condition = null;
            if (aliases != null && aliases.Count > 0)
            {
                // create the condition
                List<object> conditionId = new List<object>(aliases.Cast<object>());
                condition = queryBuilder.CreateConditionWithIn(AliasColumnName, conditionId.ToArray());
            }
            using (DbConnection connection = CreateNewConnection(true))
            {
                return GetSmtpServers(condition, null, connection);
            }
        }

        /// <summary>
        /// Read all SmtpServers assigned to a domain.
        /// </summary>
        /// <returns>List of SmtpServers</returns>
        public List<SmtpServer> GetAvailableSmtpServers(IList<int> idList)
        {
            // A null or empty idList skips the query and returns null, not an empty list, so
            // callers must check for null.
            if (idList != null && idList.Count > 0)
            {
                // Keeps only servers whose SmtpDefault value equals 0, that is, servers that are
                // not defaults.
                var condition = queryBuilder.CreateEqualsCondition(tableName + "." + _smtpDefaultColumnName, 0);

                // create the condition
                var smtpServers = new DataSetEAS.KP_SmtpServers_DomainsDataTable();
                List<object> conditionId = new List<object>(idList.Cast<object>());

                // The domain filter goes into the link table KP_SmtpServers_Domains; for domain
                // ids [2, 5] it matches every link row whose DomainId is 2 or 5.
                var kpIdCondition = queryBuilder.CreateConditionWithIn(smtpServers.TableName + "." + smtpServers.DomainIdColumn.ColumnName, conditionId.ToArray());
                // This subquery returns the SmtpServerId of each matching link row, so a server
                // linked to several of the domains is still listed only once by the outer IN test.
                var serversIdSelect = queryBuilder.CreateSelectQuery(new[]
                                                                    {
                                                                        smtpServers.TableName + "." + smtpServers.SmtpServerIdColumn.ColumnName
                                                                    },
                                                                     smtpServers.TableName, kpIdCondition, null, false, false);

                // Puts the subquery inside an IN test on the server ID, with names qualified by
                // table because two tables appear in the query.
                var idCondition = queryBuilder.CreateConditionWithIn(tableName + "." + _idColumnName, serversIdSelect, true, false);

                // Combines the non-default filter with the linked-server test, so the result is
                // the non-default servers assigned to any of the given domains.
                var conditions = queryBuilder.CombineConditions(new List<string>
                                                                    {
                                                                        condition,
                                                                        idCondition
                                                                    }, true);

                // The result is sorted by server ID.
                var orderBy = queryBuilder.OrderBy(new List<KeyValuePair<string, bool>>
                                                       {
                                                           new KeyValuePair<string, bool>(tableName + "." + _idColumnName, true)
                                                       });

                using (DbConnection connection = CreateNewConnection(true))
                {
                    return GetSmtpServers(conditions, orderBy, connection);
                }
            }
            // Reached only when idList is null or empty.
            return null;
        }

        /// <summary>
        /// Retrieves SmtpServers by name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>List of SmtpServers with the specified name</returns>
        public List<SmtpServer> GetSmtpServersByName(DbConnection dbConnection, string name)
        {
            // The server is matched on its SmtpServerName column, and the value is bound through
            // the separately created parameter below.
            var condition = queryBuilder.CreateEqualsConditionWithParameter(_smtpServerNameColumnName, null);
            var parameter = CreateParameter(_smtpServerNameColumnName);
            // A null name is stored as DBNull.Value, because a parameter cannot carry a C# null.
            parameter.Value = (object)name ?? DBNull.Value;
            return  GetSmtpServers(condition, null, dbConnection, parameter);
        }

        /// <summary>
        /// Retrieves the SmtpServer id by name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>The id of the SmtpServer, or -1 if not found</returns>
        public int GetSmtpServerIdByName(DbConnection dbConnection, string name)
        {
            // A null name returns -1 without touching the database.
            if(name == null)
            {
                return -1;
            }
            var table = new DataTable();
            var cmd = dbConnection.CreateCommand();
            // Only the ID column is selected, and the SQL ends with a semicolon added here.
            var sql = string.Format( "SELECT {0} FROM {1} ", _idColumnName, tableName) +
                queryBuilder.CreateEqualsConditionWithParameter(_smtpServerNameColumnName, null) + ";";

            CreateParameter(cmd, name, "@" + _smtpServerNameColumnName);

            cmd.CommandText = sql;
            using (DbDataAdapter adapter = CreateDataAdapter())
            {

                adapter.SelectCommand = cmd;
                adapter.Fill(table);

                foreach (DataRow row in table.Rows)
                {
                    // Only the first filled row is used: if two servers have the same name, the id
                    // of the first one returned is used and the rest are ignored.
                    return (int)row[_idColumnName];
                }
            }
            // -1 means no row matched the name.
            return -1;
        }

        /// <summary>
        /// Retrieves SmtpServers by domainId.
        /// </summary>
        /// <param name="domainId">The domain id.</param>
        /// <returns>List of all SmtpServers of specified domain</returns>
        public List<SmtpServer> GetSmtpServersByDomainId(DbConnection dbConnection, int domainId)
        {
            // The empty typed table is placed in a DataSet so that constraint checks can be turned
            // off before the Fill.
            DataSetEAS.SmtpServersDataTable SmtpServersTable = new DataSetEAS.SmtpServersDataTable();
            DataSet set = new DataSet("dataSet");
            set.Tables.Add(SmtpServersTable);
            // With EnforceConstraints false, the Fill does not throw when loaded rows break the
            // typed table's constraints.
            set.EnforceConstraints = false;

            var cmd = dbConnection.CreateCommand();
            DataSetEAS.KP_SmtpServers_DomainsDataTable tableKPSites = new DataSetEAS.KP_SmtpServers_DomainsDataTable();

            // The servers are selected through a subquery on the link table; for domainId 7 the
            // result is every server whose id appears in a link row with DomainId 7.
            var sql = string.Format("SELECT * FROM {0} WHERE {1} IN (SELECT {2} FROM {3} WHERE {4}=@{4});", tableName, _idColumnName, tableKPSites.SmtpServerIdColumn.ColumnName, tableKPSites.TableName, tableKPSites.DomainIdColumn.ColumnName);
            cmd.CommandText = sql;
            CreateParameter(cmd, domainId, "@" + tableKPSites.DomainIdColumn.ColumnName);

            using (DbDataAdapter adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = cmd;
                adapter.Fill(SmtpServersTable);
                // Mapping uses the same helper as the other reads, so missing Alias and EnableSSL
                // values are handled the same way.
                return CreateSmtpServerList(SmtpServersTable);
            }
        }

        /// <summary>
        /// Creates the table.
        /// </summary>
        /// <returns>True, if the table has been created, otherwise false</returns>
        public override bool CreateTable(DbConnection dbConnection)
        {
            // On SQLite the constraint stays null, so the base method gets an array with one null
            // entry.
            string uniqueConstraint = null;
            // The unique constraint on Alias is added only for databases other than SQLite.
            if (databaseType != DatabaseType.SQLite)
            {
                string constraint = "uc_" + AliasColumnName;
                 uniqueConstraint = queryBuilder.CreateUniqueConstraintQuery(constraint, new[] {AliasColumnName});
            }
            // The constraint string is passed to the base CreateTable, which builds and runs the
            // table creation.
            return base.CreateTable(new[]{uniqueConstraint}, dbConnection);
        }


        /// <summary>
        /// Upgrades the table
        /// </summary>
        /// <returns>True, if the table has been upgraded, otherwise false</returns>
        public bool UpgradeTableTo3_20_0_0(DbConnection dbConnection)
        {
            // Any failure, for example when the column already exists, is logged and reported as
            // false instead of being thrown.
            try
            {
                var table = new DataSetEAS.SmtpServersDataTable();
                var cmd = dbConnection.CreateCommand();

                // The column definition comes from the typed EnableSSL column, so its type matches
                // the typed dataset.
                var column = queryBuilder.CreateColumn(table.EnableSSLColumn);
                cmd.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception exc)
            {
                // The exception stops here after it is logged, and the method returns false below.
                Logger.LogException(exc);
            }

            return false;
        }


        #endregion

        #region helper


        /// <summary>
        /// Gets the SmtpServers.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <param name="orderBy">The Order By.</param>
        /// <param name="connection">The connection.</param>
        /// <param name="parameters">The query parameters.</param>
        /// <returns>List of SmtpServers</returns>
        private List<SmtpServer> GetSmtpServers(string condition, string orderBy, DbConnection connection, params DbParameter[] parameters)
        {
            // Every read that uses a condition goes through this helper; it selects all columns
            // and takes an optional condition, order and parameters.
            DataSetEAS.SmtpServersDataTable SmtpServersTable = new DataSetEAS.SmtpServersDataTable();
            DataSet set = new DataSet("dataSet");
            set.Tables.Add(SmtpServersTable);
            // Turned off so that loading rows does not run the typed table's constraint checks.
            set.EnforceConstraints = false;

            var cmd = connection.CreateCommand();

            string sql = queryBuilder.CreateSelectQuery(null, tableName, condition, orderBy);
            cmd.CommandText = sql;
            // Parameters are added as given; with none, the params array is empty and nothing is
            // added.
            cmd.Parameters.AddRange(parameters);

            using (DbDataAdapter adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = cmd;
                adapter.Fill(SmtpServersTable);
                return CreateSmtpServerList(SmtpServersTable);
            }
        }

        /// <summary>
        /// Builds one SmtpServer from a row, putting default values where the nullable columns are
        /// NULL.
        /// </summary>
        private SmtpServer CreateSmtpServer(DataSetEAS.SmtpServersRow row)
        {
            // A NULL Alias stays null; without the IsNull check the typed row.Alias getter would
            // throw for NULL.
            int? alias = null;
            if (!row.IsNull(AliasColumnName))
            {
                alias = row.Alias;
            }

            // A NULL EnableSSL reads as false.
            bool enableSSL = false;
            if (!row.IsNull(_enableSSLColumnName))
            {
                enableSSL = row.EnableSSL;
            }
            
            return new SmtpServer(row.SmtpServer, row.SmtpPort, row.SmtpAut, row.SmtpUsername, row.SmtpPassword, row.MailFrom, row.SmtpDefault, row.ID, alias, row.SmtpServerName, enableSSL);
        }

        /// <summary>
        /// Returns an empty list, never null, when the table is null or has no rows.
        /// </summary>
        private List<SmtpServer> CreateSmtpServerList(DataTable table)
        {
            List<SmtpServer> list = new List<SmtpServer>();

            // Each row is cast to the typed SmtpServersRow, so the table passed in must hold rows
            // of that type.
            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                foreach(DataSetEAS.SmtpServersRow row in table.Rows)
                {
                    var server = CreateSmtpServer(row);
                    if(server != null)
                    {
                        list.Add(server);
                    }
                }
            }
            return list;
        }
        #endregion
    }
}
