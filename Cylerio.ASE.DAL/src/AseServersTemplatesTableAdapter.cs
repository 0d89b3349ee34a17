/*
 * Reads and writes rows of a link table that pairs a server name id with a template id, taking the
 * column names from KP_ASEServers_TemplatesDataTable. Each method opens its own connection, builds
 * its SQL through queryBuilder and binds values as parameters named "@" plus the column name. The
 * list-based deletes and the two selects share a private helper that turns an id list into
 * numbered parameters and an IN condition. The deletes return 0 without running when the list is
 * null or empty. AseServerTemplateExists checks whether one specific pair is present.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Linq;
using static Cylerio.ASE.DAL.DataSetEAS;
using Cylerio.CommonLibrary.Database;
using Cylerio.ASE.DataModel;
namespace Cylerio.ASE.DAL.TableAdapters {
    public class AseServersTemplatesTableAdapter : DataTableAdapter<KP_ASEServers_TemplatesDataTable> {
        #region Column names and other variables
        public readonly string ServerNameIdColumnName;
        /// <summary>
        /// Because this field is static, all instances share it: every constructor sets it again,
        /// and it stays null until the first instance is built.
        /// </summary>
        public static string TemplateIdColumnName;
        /// <summary>
        /// The select list shared by both list-based selects.
        /// </summary>
        private readonly string[] _columnNames;
        #endregion
        public AseServersTemplatesTableAdapter(DatabaseType databaseType)
            : base(databaseType) {
            var table = new KP_ASEServers_TemplatesDataTable();
            ServerNameIdColumnName = table.ServerNameIdColumn.ColumnName;
            TemplateIdColumnName = table.TemplateIdColumn.ColumnName;
            _columnNames = new[] { ServerNameIdColumnName, TemplateIdColumnName };
            KeepConnectionOpen = true;
        }
        /// <summary>
        /// Insert.
        /// </summary>
        public int Insert(int serverNameId, int templateId) {
            using (DbConnection dbConnection = CreateNewConnection()) {
                DbCommand command = dbConnection.CreateCommand();
                string commandText = queryBuilder.CreateInsertQueryWithParameters(tableName, new[] { ServerNameIdColumnName, TemplateIdColumnName });
                command.CommandText = commandText;
                CreateParameter(command, serverNameId, "@" + ServerNameIdColumnName);
                CreateParameter(command, templateId, "@" + TemplateIdColumnName);
                return command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Delete.
        /// </summary>
        public int Delete(int serverNameId, int templateId) {
            using (DbConnection dbConnection = CreateNewConnection()) {
                DbCommand command = dbConnection.CreateCommand();
                string aseServerCondition = queryBuilder.CreateEqualsConditionWithParameter(ServerNameIdColumnName, "@" + ServerNameIdColumnName);
                string templateCondition = queryBuilder.CreateEqualsConditionWithParameter(TemplateIdColumnName, "@" + TemplateIdColumnName, false, false);
                string condition = queryBuilder.CombineConditions(new List<string> { aseServerCondition, templateCondition });
                string commandText = queryBuilder.CreateDeleteQuery(tableName, condition);
                command.CommandText = commandText;
                CreateParameter(command, serverNameId, "@" + ServerNameIdColumnName);
                CreateParameter(command, templateId, "@" + TemplateIdColumnName);
                return command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Delete.
        /// </summary>
        public int DeleteByAseServers(IList<int> serverNameIdList) {
            using (DbConnection dbConnection = CreateNewConnection()) {
                DbCommand command = dbConnection.CreateCommand();
                // An empty or null list yields no condition, so no link row is
                // deleted.
                string condition = CreateConditionWithInWithParametersFromList(command, tableName, ServerNameIdColumnName, serverNameIdList);
                if (string.IsNullOrEmpty(condition)) { return 0; }
                string commandText = queryBuilder.CreateDeleteQuery(tableName, condition);
                command.CommandText = commandText;
                return command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Delete.
        /// </summary>
        public int DeleteByTemplates(IList<int> templateIdList) {
            using (DbConnection dbConnection = CreateNewConnection()) {
                DbCommand command = dbConnection.CreateCommand();
                // An empty or null list yields no condition, so no link row is
                // deleted.
                string condition = CreateConditionWithInWithParametersFromList(command, tableName, TemplateIdColumnName, templateIdList);
                if (string.IsNullOrEmpty(condition)) { return 0; }
                string commandText = queryBuilder.CreateDeleteQuery(tableName, condition);
                command.CommandText = commandText;
                return command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Get AseServer templates.
        /// </summary>
        public DataTable GetAseServersTemplates(IList<int> serverNameIdList) {
            if (Adapter == null) { return null; }
            var dataTable = new DataTable();
            using (DbConnection dbConnection = CreateNewConnection()) {
                var command = dbConnection.CreateCommand();
                var condition = CreateConditionWithInWithParametersFromList(command, tableName, ServerNameIdColumnName, serverNameIdList);
                var orderBy = " ORDER BY " + tableName + "." + ServerNameIdColumnName;
                var commandText = queryBuilder.CreateSelectQuery(_columnNames, tableName, condition, orderBy);
                command.CommandText = commandText;
                using (var dataAdapter = CreateDataAdapter()) {
                    dataAdapter.SelectCommand = command;
                    dataAdapter.Fill(dataTable);
                }
            }
            return dataTable;
        }
        /// <summary>
        /// Get AseServer templates.
        /// </summary>
        public DataTable GetAseServersTemplatesByTemplates(IList<int> templateIdList) {
            if (Adapter == null) { return null; }
            var dataTable = new DataTable();
            using (DbConnection dbConnection = CreateNewConnection()) {
                var command = dbConnection.CreateCommand();
                var condition = CreateConditionWithInWithParametersFromList(command, tableName, TemplateIdColumnName, templateIdList);
                var orderBy = " ORDER BY " + tableName + "." + TemplateIdColumnName;
                var commandText = queryBuilder.CreateSelectQuery(_columnNames, tableName, condition, orderBy);
                command.CommandText = commandText;
                using (var dataAdapter = CreateDataAdapter()) {
                    dataAdapter.SelectCommand = command;
                    dataAdapter.Fill(dataTable);
                }
            }
            return dataTable;
        }
        /// <summary>
        /// Does template already exist in the database.
        /// </summary>
        public bool AseServerTemplateExists(int serverId, int templateId) {
            if (Adapter == null) { return false; }
            var dataTable = new DataTable();
            using (DbConnection dbConnection = CreateNewConnection()) {
                var command = dbConnection.CreateCommand();
                // Both conditions are given null as the parameter name. The parameters added below
                // are still named "@" plus each column name and follow the order of the two
                // conditions.
                var serverCondition = queryBuilder.CreateEqualsConditionWithParameter(ServerNameIdColumnName, null);
                var templateCondition = queryBuilder.CreateEqualsConditionWithParameter(TemplateIdColumnName, null, false, false);
                var condition = queryBuilder.CombineConditions(new List<string> { serverCondition, templateCondition });
                // A null column list is passed to the select builder, and only the number of
                // returned rows is used.
                var commandText = queryBuilder.CreateSelectQuery(null, tableName, condition);
                command.CommandText = commandText;
                CreateParameter(command, serverId, "@" + ServerNameIdColumnName);
                CreateParameter(command, templateId, "@" + TemplateIdColumnName);
                using (var dataAdapter = CreateDataAdapter()) {
                    dataAdapter.SelectCommand = command;
                    dataAdapter.Fill(dataTable);
                }
            }
            return dataTable.Rows.Count == 1;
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
