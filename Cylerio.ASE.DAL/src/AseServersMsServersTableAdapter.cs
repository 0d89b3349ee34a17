/*
 * Reads and writes rows of a link table that pairs a server name id with an MS server id and an
 * index, using the column names of the typed KP_ASEServers_MSServersDataTable. Each public method
 * opens its own connection through CreateNewConnection, builds SQL text with the shared
 * queryBuilder, adds parameters named "@" plus the column name, and executes the command inside
 * the using block. The list-based deletes and the select share one private helper that turns an id
 * list into numbered parameters and an IN condition, and the deletes return 0 without running when
 * that condition is empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Linq;
using static Cylerio.ASE.DAL.DataSetEAS;
using Cylerio.CommonLibrary.Database;
namespace Cylerio.ASE.DAL.TableAdapters {
    public class AseServersMsServersTableAdapter : DataTableAdapter<KP_ASEServers_MSServersDataTable> {
        #region Column names and other variables
        private readonly string _serverNameIdColumnName;
        public readonly string MsServerIdColumnName;
        public readonly string IndexColumnName;
        /// <summary>
        /// Fixes the select list, and its column order, for GetAseServersMsServers.
        /// </summary>
        private readonly string[] _columnNames;
        #endregion
        /// <summary>
        /// The three column names are read once from a fresh typed table, so the SQL built below
        /// always uses the names the typed dataset defines.
        /// </summary>
        public AseServersMsServersTableAdapter(DatabaseType databaseType)
            : base(databaseType) {
            var table = new KP_ASEServers_MSServersDataTable();
            _serverNameIdColumnName = table.ServerNameIdColumn.ColumnName;
            MsServerIdColumnName = table.MSServerIdColumn.ColumnName;
            IndexColumnName = table.ServerIndexColumn.ColumnName;
            _columnNames = new[] { _serverNameIdColumnName, MsServerIdColumnName, IndexColumnName };
            KeepConnectionOpen = true;
        }
        /// <summary>
        /// Insert.
        /// </summary>
        public int Insert(int serverNameId, int msServerId, int index) {
            using (DbConnection dbConnection = CreateNewConnection()) {
                DbCommand command = dbConnection.CreateCommand();
                string commandText = queryBuilder.CreateInsertQueryWithParameters(tableName, new[] { _serverNameIdColumnName, MsServerIdColumnName, IndexColumnName });
                command.CommandText = commandText;
                CreateParameter(command, serverNameId, "@" + _serverNameIdColumnName);
                CreateParameter(command, msServerId, "@" + MsServerIdColumnName);
                CreateParameter(command, index, "@" + IndexColumnName);
                return command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Delete.
        /// </summary>
        public int Delete(int serverNameId, int msServerId) {
            using (DbConnection dbConnection = CreateNewConnection()) {
                DbCommand command = dbConnection.CreateCommand();
                string aseServerCondition = queryBuilder.CreateEqualsConditionWithParameter(_serverNameIdColumnName, "@" + _serverNameIdColumnName);
                string msServerCondition = queryBuilder.CreateEqualsConditionWithParameter(MsServerIdColumnName, "@" + MsServerIdColumnName, false, false);
                string condition = queryBuilder.CombineConditions(new List<string> { aseServerCondition, msServerCondition });
                string commandText = queryBuilder.CreateDeleteQuery(tableName, condition);
                command.CommandText = commandText;
                CreateParameter(command, serverNameId, "@" + _serverNameIdColumnName);
                CreateParameter(command, msServerId, "@" + MsServerIdColumnName);
                return command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Delete.
        /// </summary>
        public int DeleteByAseServers(IList<int> serverNameIdList) {
            using (DbConnection dbConnection = CreateNewConnection()) {
                DbCommand command = dbConnection.CreateCommand();
                // An empty or null list yields an empty condition, so nothing is deleted.
                string condition = CreateConditionWithInWithParametersFromList(command, tableName, _serverNameIdColumnName, serverNameIdList);
                if (string.IsNullOrEmpty(condition)) { return 0; }
                string commandText = queryBuilder.CreateDeleteQuery(tableName, condition);
                command.CommandText = commandText;
                return command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Delete.
        /// </summary>
        public int DeleteByMsServers(IList<int> msServerIdList) {
            using (DbConnection dbConnection = CreateNewConnection()) {
                DbCommand command = dbConnection.CreateCommand();
                // An empty or null list yields an empty condition, so nothing is deleted.
                string condition = CreateConditionWithInWithParametersFromList(command, tableName, MsServerIdColumnName, msServerIdList);
                if (string.IsNullOrEmpty(condition)) { return 0; }
                string commandText = queryBuilder.CreateDeleteQuery(tableName, condition);
                command.CommandText = commandText;
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Update.
        /// </summary>
        public virtual int Update(int serverNameId, int msServerId, int index) {
            using (var dbConnection = CreateNewConnection()) {
                DbCommand command = dbConnection.CreateCommand();
                // For table T and columns S and M this gives " WHERE T.S=@S AND T.M=@M", whose
                // placeholder names equal those that CreateParameter adds below.
                string condition = string.Format(" WHERE {0}.{1}=@{1} AND {0}.{2}=@{2}", tableName, _serverNameIdColumnName, MsServerIdColumnName);
                string commandText = queryBuilder.CreateUpdateQuery(tableName, new[] { IndexColumnName }, new object[] { index }, condition);
                command.CommandText = commandText;
                CreateParameter(command, serverNameId, "@" + _serverNameIdColumnName);
                CreateParameter(command, msServerId, "@" + MsServerIdColumnName);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Get AseServer MsServers.
        /// </summary>
        public DataTable GetAseServersMsServers(IList<int> serverNameIdList) {
            if (Adapter == null) { return null; }
            var dataTable = new DataTable();
            using (DbConnection dbConnection = CreateNewConnection()) {
                var command = dbConnection.CreateCommand();
                var condition = CreateConditionWithInWithParametersFromList(command, tableName, _serverNameIdColumnName, serverNameIdList);
                // Sorting by server name id and then by index groups each server's rows together
                // in index order.
                var orderBy = " ORDER BY " + tableName + "." + _serverNameIdColumnName + ", " + tableName + "." + IndexColumnName;
                var commandText = queryBuilder.CreateSelectQuery(_columnNames, tableName, condition, orderBy);
                command.CommandText = commandText;
                using (var dataAdapter = CreateDataAdapter()) {
                    dataAdapter.SelectCommand = command;
                    dataAdapter.Fill(dataTable);
                }
            }
            return dataTable;
        }

        #region Private methods

        /// <summary>
        /// Create IN condition with parameters from list.
        /// </summary>
        private string CreateConditionWithInWithParametersFromList(DbCommand command, string conditionTableName, string conditionColumnName, IList<int> list) {
            if (list == null || list.Count <= 0) { return string.Empty; }
            var conditionColumnNames = new string[list.Count];
            for (int i = 0; i < list.Count; i++) {
                conditionColumnNames[i] = "@" + conditionColumnName + (i + 1).ToString();
                CreateParameter(command, list[i], conditionColumnNames[i]);
            }
            return queryBuilder.CreateConditionWithInWithParameters(conditionTableName + "." + conditionColumnName, conditionColumnNames, false);
        }

        #endregion
    }
}
