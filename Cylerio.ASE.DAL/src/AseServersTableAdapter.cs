/*
 * Maps rows of the server table (id, name, IP address, port) to AseServer objects and inserts and
 * updates those rows. Reads take two paths: lookups by name build an IN condition with numbered
 * parameters and an explicit column list through queryBuilder, while lookups by id go through
 * GetASEServersDataTable with a fixed SELECT * text. Both paths fill a typed ASEServersDataTable
 * and convert it with CreateAseServerList, which drops rows that fail to convert.
 * InsertAndReturnId looks the name up first and returns -1 instead of inserting when a row with
 * that name is found.
 */
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Linq;
using static Cylerio.ASE.DAL.DataSetEAS;
namespace Cylerio.ASE.DAL.TableAdapters {
    public class AseServersTableAdapter : DataTableAdapter<ASEServersDataTable> {
        #region Column names and other variables
        public readonly string IdColumnName;
        public readonly string ServerNameColumnName;
        public readonly string IpAddressColumnName;
        public readonly string ServerPortColumnName;
        /// <summary>
        /// The select list used by name lookups; the id lookup selects every column instead.
        /// </summary>
        private readonly string[] _columnNames;
        #endregion
        public AseServersTableAdapter(DatabaseType databaseType)
            : base(databaseType) {
            var table = new ASEServersDataTable();
            IdColumnName = table.IdColumn.ColumnName;
            ServerNameColumnName = table.ServerNameColumn.ColumnName;
            IpAddressColumnName = table.IpAddressColumn.ColumnName;
            ServerPortColumnName = table.ServerPortColumn.ColumnName;
            _columnNames = new[] { IdColumnName, ServerNameColumnName, IpAddressColumnName, ServerPortColumnName };
            KeepConnectionOpen = true;
        }
        /// <summary>
        /// Insert and get new id.
        /// </summary>
        public int? InsertAndReturnId(string serverName, string ipAddress, int serverPort) {
            var aseServers = GetAseServers(new[] { serverName }, null);
            // Only the first row of the lookup is compared, and String.Equals is ordinal and
            // case-sensitive. A null serverName never counts as a duplicate here, because
            // Equals(null) is false.
            if (aseServers != null && aseServers.Count > 0 && aseServers[0].ServerName != null && aseServers[0].ServerName.Equals(serverName)) {
                return -1;
            }
            using (DbConnection dbConnection = CreateNewConnection()) {
                DbCommand command = dbConnection.CreateCommand();
                string commandText = queryBuilder.CreateInsertQueryWithParameters(tableName, new[] { ServerNameColumnName, IpAddressColumnName, ServerPortColumnName });
                command.CommandText = commandText;
                CreateParameter(command, serverName ?? "", "@" + ServerNameColumnName);
                CreateParameter(command, ipAddress ?? "", "@" + IpAddressColumnName);
                CreateParameter(command, serverPort, "@" + ServerPortColumnName);
                return InsertAndReturnId(command, dbConnection);
            }
        }
        /// <summary>
        /// Update
        /// </summary>
        public int Update(int id, string serverName, string ipAddress, int serverPort) {
            using (DbConnection dbConnection = CreateNewConnection()) {
                DbCommand command = dbConnection.CreateCommand();
                string condition = queryBuilder.CreateEqualsConditionWithParameter(IdColumnName, "@" + IdColumnName);
                string commandText = queryBuilder.CreateUpdateQueryWithParameters(tableName, new[] { ServerNameColumnName, IpAddressColumnName, ServerPortColumnName }, condition);
                command.CommandText = commandText;
                CreateParameter(command, serverName ?? "", "@" + ServerNameColumnName);
                CreateParameter(command, ipAddress ?? "", "@" + IpAddressColumnName);
                CreateParameter(command, serverPort, "@" + ServerPortColumnName);
                CreateParameter(command, id, "@" + IdColumnName);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Get AseServers. All if idList is null.
        /// </summary>
        public List<AseServer> GetAseServers(IList<int> idList = null) {
            using (DbConnection dbConnection = CreateNewConnection()) {
                DbCommand command = dbConnection.CreateCommand();
                if (idList != null && idList.Count > 0) {
                    // The builder receives an array of idList.Count unset names, and
                    // CreateParameterList adds the values. Both are sized from idList.
                    var condition = queryBuilder.CreateConditionWithInWithParameters(IdColumnName, new string[idList.Count]);
                    CreateParameterList(idList, command, IdColumnName);
                    return GetAseServers(condition, null, command);
                }
                return GetAseServers(null, null, command);
            }
        }
        /// <summary>
        /// Get AseServers. All if serverNameList is null.
        /// </summary>
        public List<AseServer> GetAseServers(IList<string> serverNameList, DbConnection dbConnection = null) {
            List<object> list = null;
            if (serverNameList != null && serverNameList.Count > 0) {
                list = new List<object>();
                foreach (var value in serverNameList) {
                    list.Add(value);
                }
            }
            // With four arguments, the null binds to orderByColumnName, so the first branch
            // resolves to the overload that creates its own connection.
            return dbConnection == null
                ? GetAseServers(tableName, ServerNameColumnName, list, null)
                : GetAseServers(tableName, ServerNameColumnName, list, dbConnection, null);
        }
        /// <summary>
        /// Get AseServer. Get ID for given serverName. Return null if not exists.
        /// </summary>
        public int? Exists(string serverName) {
            var aseServers = GetAseServers(new List<string>() { serverName }, null);
            if (aseServers != null && aseServers.Count > 0) {
                return aseServers[0].Id;
            }
            return null;
        }

        #region Private methods
        /// <summary>
        /// Get AseServers. All if conditionList is null.
        /// </summary>
        private List<AseServer> GetAseServers(string fromTableName, string conditionColumnName, IList<object> conditionList, string orderByColumnName = null) {
            using (DbConnection dbConnection = CreateNewConnection()) {
                return GetAseServers(fromTableName, conditionColumnName, conditionList, dbConnection, orderByColumnName);
            }
        }
        /// <summary>
        /// Get AseServers. All if conditionList is null.
        /// </summary>
        private List<AseServer> GetAseServers(string fromTableName, string conditionColumnName, IList<object> conditionList, DbConnection dbConnection, string orderByColumnName = null) {
            if (Adapter == null) { return null; }
            var dataTable = new ASEServersDataTable();
            var ds = new DataSet("dataSet");
            ds.Tables.Add(dataTable);
            // With EnforceConstraints off, Fill loads the rows without checking the typed table's
            // constraints.
            ds.EnforceConstraints = false;
            var command = dbConnection.CreateCommand();
            // The helper adds its parameters to this command, so this command must be the one
            // handed to the data adapter.
            var condition = CreateConditionWithInWithParametersFromList(command, fromTableName, conditionColumnName, conditionList, false);
            if (orderByColumnName == null) { orderByColumnName = conditionColumnName; }
            var orderBy = " ORDER BY " + fromTableName + "." + orderByColumnName;
            var commandText = queryBuilder.CreateSelectQuery(_columnNames, fromTableName, condition, orderBy);
            command.CommandText = commandText;
            using (var dataAdapter = CreateDataAdapter()) {
                dataAdapter.SelectCommand = command;
                dataAdapter.Fill(dataTable);
            }
            return CreateAseServerList(dataTable);
        }
        /// <summary>
        /// Create IN condition with parameters from list.
        /// </summary>
        private string CreateConditionWithInWithParametersFromList(DbCommand command, string conditionTableName, string conditionColumnName, IList<object> list,
            bool isNot = false, bool includeWhere = true) {
            if (list == null || list.Count <= 0) { return string.Empty; }
            var conditionColumnNames = new string[list.Count];
            for (int i = 0; i < list.Count; i++) {
                conditionColumnNames[i] = "@" + conditionColumnName + (i + 1).ToString();
                CreateParameter(command, list[i], conditionColumnNames[i]);
            }
            return queryBuilder.CreateConditionWithInWithParameters(conditionTableName + "." + conditionColumnName, conditionColumnNames, isNot, includeWhere);
        }
        /// <summary>
        /// Get AseServers.
        /// </summary>
        private List<AseServer> GetAseServers(string condition, string orderBy, DbCommand command) {
            var table = GetASEServersDataTable(condition, orderBy, command);
            return CreateAseServerList(table);
        }
        /// <summary>
        /// Get AseServers.
        /// </summary>
        private ASEServersDataTable GetASEServersDataTable(string condition, string orderBy, DbCommand command) {
            var dataTable = new ASEServersDataTable();
            var ds = new DataSet("dataSet");
            ds.Tables.Add(dataTable);
            ds.EnforceConstraints = false;
            // For table T and condition C the text is "SELECT * FROM T C ;". A null condition is
            // formatted as empty, so every row is read.
            var commandText = "SELECT * FROM {0} {1} ;";
            var selectCommandText = string.Format(commandText, tableName, condition);
            command.CommandText = selectCommandText;
            using (var dataAdapter = CreateDataAdapter()) {
                dataAdapter.SelectCommand = command;
                dataAdapter.Fill(dataTable);
            }
            return dataTable;
        }
        /// <summary>
        /// Returns an empty list, never null, when the table is null or has no rows.
        /// </summary>
        private static List<AseServer> CreateAseServerList(ASEServersDataTable table) {
            var list = new List<AseServer>();
            if (table != null && table.Rows != null && table.Rows.Count > 0) {
                list.AddRange(table.Rows.Cast<ASEServersRow>().Select(CreateAseServer).Where(aseServer => aseServer != null));
            }
            return list;
        }
        /// <summary>
        /// Any exception while reading the row's fields or building the AseServer is logged and
        /// turned into null. CreateAseServerList then skips that row, so one bad row does not fail
        /// the whole list.
        /// </summary>
        private static AseServer CreateAseServer(ASEServersRow row) {
            try {
                int id = row.Id;
                string serverName = row.ServerName;
                string ipAddress = row.IpAddress;
                int serverPort = row.ServerPort;
                return new AseServer(id, serverName, ipAddress, serverPort);
            }
            catch (Exception ex) {
                Logger.LogException(ex);
            }
            return null;
        }
        #endregion

    }
}
