/*
 * Reads and writes rows of the MS servers table (Id, Name, Url) and its link table to ASE servers.
 * SQL text comes from the inherited query builder, and values are bound as named parameters
 * created on each command. Each public action opens its own connection in a using block, except
 * the overloads that accept a DbConnection, which run on the caller's connection. Id lists become
 * IN conditions through CreateConditionWithInWithParametersFromList, which must be given the
 * command that later executes, because it adds the parameters that the condition refers to. Reads
 * fill a new DataTable through a provider data adapter, and the single ASE server overload turns
 * its rows into a dictionary from MsServer to server index.
 */
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace Cylerio.ASE.DAL.TableAdapters
{
    /// <summary>
    /// Column names are read once at construction and reused in every query, so queries follow the
    /// typed DataSetEAS schema instead of literals; the one exception is the ServerIndex lookup in
    /// CreateMsServerOrdered.
    /// </summary>
    public class MsServersTableAdapter : DataTableAdapter<DataSetEAS.MSServersDataTable>
    {
        #region Fields

        public readonly string IdColumnName;
        public readonly string NameColumnName;
        public readonly string UrlColumnName;

        /// <summary>
        /// Holds Id, Name and Url in that order; it is the select list for GetMsServers,
        /// GetAvailableMsServers and the list-based GetMsServersByAseServers.
        /// </summary>
        private readonly string[] _columnNames;

        #endregion Fields 

        #region Constructor

        public MsServersTableAdapter(DatabaseType databaseType) : base(databaseType)
        {
            // Built only so its column names can be read; the table itself is not kept.
            DataSetEAS.MSServersDataTable msServersDataTable = new DataSetEAS.MSServersDataTable();

            IdColumnName = msServersDataTable.IdColumn.ColumnName;
            NameColumnName = msServersDataTable.NameColumn.ColumnName;
            UrlColumnName = msServersDataTable.UrlColumn.ColumnName;

            _columnNames = new string[] { IdColumnName, NameColumnName, UrlColumnName };

            KeepConnectionOpen = true;
        }

        #endregion Constructor

        #region Actions

        /// <summary>
        /// Inserts only Name and Url, leaving the Id to the database, and returns whatever the
        /// inherited InsertAndReturnId(command, connection) yields, null included.
        /// </summary>
        public int? InsertAndReturnId(string name, string url)
        {
            int? ret;

            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                string query = queryBuilder.CreateInsertQueryWithParameters(tableName, new string[] { NameColumnName, UrlColumnName });

                command.CommandText = query;

                // A null name or url is stored as an empty string rather than passed on as null.
                CreateParameter(command, name ?? "", "@" + NameColumnName);
                CreateParameter(command, url ?? "", "@" + UrlColumnName);

                ret = InsertAndReturnId(command, connection);
            }

            return ret;
        }

        /// <summary>
        /// Deletes every row whose Id is in idList and returns the affected row count from
        /// ExecuteNonQuery, so ids with no matching row are simply not counted.
        /// </summary>
        public int Delete(IList<int> idList)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                // This call adds one parameter per id to command, so it must receive the same
                // command that runs the delete.
                string condition = CreateConditionWithInWithParametersFromList(command, tableName, IdColumnName, idList);
                // An empty or null list yields an empty condition, so nothing is deleted.
                if (string.IsNullOrEmpty(condition)) { return 0; }

                string query = queryBuilder.CreateDeleteQuery(tableName, condition);

                command.CommandText = query;

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Overwrites Name and Url of the row with the given id and returns the affected row count,
        /// so 0 means no row had that id. Unlike InsertAndReturnId, null values are not replaced
        /// with empty strings here.
        /// </summary>
        public virtual int Update(int id, string name, string url)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                string whereEquals = queryBuilder.CreateEqualsConditionWithParameter(IdColumnName, "@" + IdColumnName);
                string query = queryBuilder.CreateUpdateQueryWithParameters(tableName, new KeyValuePair<string, string>[] { new KeyValuePair<string, string>(NameColumnName, null), new KeyValuePair<string, string>(UrlColumnName, null) }, whereEquals);

                command.CommandText = query;

                CreateParameter(command, name, "@" + NameColumnName);
                CreateParameter(command, url, "@" + UrlColumnName);
                // The id parameter uses the same name, '@' + IdColumnName, that was given to the
                // WHERE condition above.
                CreateParameter(command, id, "@" + IdColumnName);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns all servers, or only those whose Id is in idList, sorted by name; a null list
        /// and an empty list both select every row.
        /// </summary>
        public DataTable GetMsServers(IList<int> idList = null)
        {
            // Returns null rather than an empty table when the base Adapter is unset, so callers
            // have to handle both results.
            if (Adapter == null)
            {
                return null;
            }

            DataTable dataTable = new DataTable();

            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                string condition = (idList != null && idList.Count > 0) ? CreateConditionWithInWithParametersFromList(command, tableName, IdColumnName, idList) : "";
                string orderBy = " ORDER BY " + tableName + "." + NameColumnName;

                string query = queryBuilder.CreateSelectQuery(_columnNames, tableName, condition, orderBy);

                command.CommandText = query;

                using (DbDataAdapter adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;

                    adapter.Fill(dataTable);
                }
            }

            return dataTable;
        }

        /// <summary>
        /// Selects servers through a subquery over the link table restricted to the given ASE
        /// server ids, and falls back to GetMsServers(null), every server, when the list is null or
        /// empty. The query is built the same way as the list overload of GetMsServersByAseServers
        /// except for the third argument to CreateConditionWithIn and the missing ORDER BY, so the
        /// row order is whatever the database returns.
        /// </summary>
        public DataTable GetAvailableMsServers(IList<int> serverNameIdList)
        {
            if (Adapter == null)
            {
                return null;
            }
            else if (serverNameIdList == null || serverNameIdList.Count <= 0)
            {
                return GetMsServers(null);
            }

            DataSetEAS.KP_ASEServers_MSServersDataTable kpASEServersMSServersDataTable = new DataSetEAS.KP_ASEServers_MSServersDataTable();
            DataTable dataTable = new DataTable();

            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                // The inner condition's parameters are added to the same command that runs the
                // outer query, so the subquery's values are bound when it executes.
                string condition = CreateConditionWithInWithParametersFromList(command, kpASEServersMSServersDataTable.TableName, kpASEServersMSServersDataTable.ServerNameIdColumn.ColumnName, serverNameIdList);
                // Selects only the link table's MS server id column; this text becomes the IN list
                // of the outer condition.
                string innerQuery = queryBuilder.CreateSelectQuery(new string[] { kpASEServersMSServersDataTable.TableName + "." + kpASEServersMSServersDataTable.MSServerIdColumn.ColumnName }, kpASEServersMSServersDataTable.TableName, condition, null, false, false);

                condition = queryBuilder.CreateConditionWithIn(tableName + "." + IdColumnName, innerQuery, true, true);
                string query = queryBuilder.CreateSelectQuery(_columnNames, tableName, condition, null, true, false);

                command.CommandText = query;

                using (DbDataAdapter adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;

                    adapter.Fill(dataTable);
                }
            }

            return dataTable;
        }

        /// <summary>
        /// Opens and disposes its own connection around the overload that takes one.
        /// </summary>
        public DataTable GetMsServersByAseServers(IList<int> serverNameIdList)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                return GetMsServersByAseServers(serverNameIdList, connection);
            }
        }

        /// <summary>
        /// Runs on the caller's connection and does not close it. A null or empty list still falls
        /// back to GetMsServers(null), which opens a separate connection instead of using
        /// dbConnection.
        /// </summary>
        public DataTable GetMsServersByAseServers(IList<int> serverNameIdList, DbConnection dbConnection)
        {
            if (Adapter == null)
            {
                return null;
            }
            else if (serverNameIdList == null || serverNameIdList.Count <= 0)
            {
                return GetMsServers(null);
            }

            DataSetEAS.KP_ASEServers_MSServersDataTable kpASEServersMSServersDataTable = new DataSetEAS.KP_ASEServers_MSServersDataTable();
            DataTable dataTable = new DataTable();

            DbCommand command = dbConnection.CreateCommand();

            string condition = CreateConditionWithInWithParametersFromList(command, kpASEServersMSServersDataTable.TableName, kpASEServersMSServersDataTable.ServerNameIdColumn.ColumnName, serverNameIdList);
            string innerQuery = queryBuilder.CreateSelectQuery(new string[] { kpASEServersMSServersDataTable.TableName + "." + kpASEServersMSServersDataTable.MSServerIdColumn.ColumnName }, kpASEServersMSServersDataTable.TableName, condition, null, false, false);
            condition = queryBuilder.CreateConditionWithIn(tableName + "." + IdColumnName, innerQuery, false, true);
            string orderBy = " ORDER BY " + tableName + "." + NameColumnName;
            string query = queryBuilder.CreateSelectQuery(_columnNames, tableName, condition, orderBy);

            command.CommandText = query;

            using (DbDataAdapter adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(dataTable);
            }

            return dataTable;
        }

        /// <summary>
        /// Opens and disposes its own connection around the overload that takes one.
        /// </summary>
        public Dictionary<MsServer, int> GetMsServersByAseServers(int aseServerId)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                return GetMsServersByAseServers(aseServerId, connection);
            }
        }

        /// <summary>
        /// Joins the link table to this table for one ASE server and returns each MS server with
        /// its ServerIndex. Link rows without a matching server come back from the LEFT JOIN with
        /// null server columns; their Id cast then fails in CreateMsServerOrdered and they are
        /// dropped.
        /// </summary>
        public Dictionary<MsServer, int> GetMsServersByAseServers(int aseServerId, DbConnection dbConnection)
        {
            if (Adapter == null)
            {
                return null;
            }

            DataSetEAS.KP_ASEServers_MSServersDataTable kpASEServersMSServersDataTable = new DataSetEAS.KP_ASEServers_MSServersDataTable();
            DataTable dataTable = new DataTable();

            DbCommand command = dbConnection.CreateCommand();

            /* Manual join */
            string query = string.Format("SELECT {0}.*, {1} FROM {2} LEFT JOIN {0} ON {2}.{3} = {0}.{4} ", tableName, kpASEServersMSServersDataTable.ServerIndexColumn.ColumnName, kpASEServersMSServersDataTable.TableName, kpASEServersMSServersDataTable.MSServerIdColumn, IdColumnName);
            query += queryBuilder.CreateEqualsConditionWithParameter(kpASEServersMSServersDataTable.ServerNameIdColumn.ColumnName, null);

            // The ORDER BY only sets the order in which rows arrive, and Dictionary does not
            // promise an enumeration order, so callers should order by the int value.
            query += " ORDER BY " + kpASEServersMSServersDataTable.ServerIndexColumn.ColumnName + ";";

            CreateParameter(command, aseServerId, "@" + kpASEServersMSServersDataTable.ServerNameIdColumn?.ToString());

            command.CommandText = query;

            using (DbDataAdapter adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(dataTable);
            }

            return CreateMsServerListOrdered(dataTable);
        }

        /// <summary>
        /// Changes the Url column type on MySql only; for any other database type it does nothing
        /// and returns true. Any exception is logged and reported as false instead of being thrown.
        /// </summary>
        public bool UpgradeTableTo3_13_0_0(DbConnection dbConnection)
        {
            try
            {
                if (databaseType == DatabaseType.MySql)
                {
                    DbCommand command = dbConnection.CreateCommand();
                    command.CommandText = $"ALTER TABLE {tableName} ALTER COLUMN {UrlColumnName} varchar(max)";
                    command.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        #endregion Actions

        #region Helpers

        /// <summary>
        /// Converts rows to MsServer keys with their server index and skips rows whose conversion
        /// failed, which come back with a null key. A null or empty table yields an empty
        /// dictionary, and Dictionary.Add throws if two rows produce equal MsServer keys.
        /// </summary>
        private Dictionary<MsServer, int> CreateMsServerListOrdered(DataTable table)
        {
            Dictionary<MsServer, int> dict = new Dictionary<MsServer, int>();

            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                foreach (KeyValuePair<MsServer, int> kp in table.Rows.Cast<DataRow>().Select(CreateMsServerOrdered))
                {
                    if (kp.Key != null)
                    {
                        dict.Add(kp.Key, kp.Value);
                    }
                }
            }

            return dict;
        }

        /// <summary>
        /// Id and ServerIndex are read with direct int casts, so DBNull or a non-int value throws;
        /// the exception is logged and a default pair with a null key and index 0 is returned. Name
        /// and Url use 'as', so DBNull becomes null instead of failing.
        /// </summary>
        private KeyValuePair<MsServer, int> CreateMsServerOrdered(DataRow row)
        {
            try
            {
                int id = (int)row[IdColumnName];
                string name = row[NameColumnName] as string;
                string url = row[UrlColumnName] as string;
                // Read by a literal name, which has to equal the link table's ServerIndex column
                // name selected by the join query.
                int serverIndex = (int)row["ServerIndex"];

                MsServer msServer = new MsServer(id, name, url);

                return new KeyValuePair<MsServer, int>(msServer, serverIndex);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return new KeyValuePair<MsServer, int>();
        }

        /// <summary>
        /// Builds an IN condition on table.column and adds one int parameter per list item to
        /// command. It returns an empty string for a null or empty list so callers can leave the
        /// clause out, and passes isNot and includeWhere to the builder unchanged.
        /// </summary>
        private string CreateConditionWithInWithParametersFromList(DbCommand command, string conditionTableName, string conditionColumnName, IList<int> list, bool isNot = false, bool includeWhere = true)
        {
            if (list == null || list.Count <= 0)
            {
                return string.Empty;
            }

            string[] parameterNameList = new string[list.Count];

            // Names are numbered from 1: for column Id and list [7, 9] this creates @Id1 = 7 and
            // @Id2 = 9, so the names stay unique within one command while only one list per column
            // is added.
            for (int i = 0; i < list.Count; i++)
            {
                /* Name must start with @ */
                parameterNameList[i] = "@" + conditionColumnName + (i + 1);
                CreateParameter(command, list[i], parameterNameList[i]);
            }

            return queryBuilder.CreateConditionWithInWithParameters(conditionTableName + "." + conditionColumnName, parameterNameList, isNot, includeWhere);
        }

        #endregion Helpers
    }
}
