/*
 * Reads, inserts, updates and deletes rows of the templates table and turns the result rows into
 * Template objects, building SQL through the inherited query builder. Column names come from the
 * typed dataset's templates table at construction, so every query follows that schema. Id lists
 * become numbered command parameters feeding an IN condition, and server-based lookups nest a
 * subquery over the server-to-template link table, joined to the servers table in one case. Each
 * read fills a DataTable and passes it through CreateTemplateList, which drops rows that cannot be
 * converted. Two upgrade methods alter the table's columns in place.
 */
namespace Cylerio.ASE.DAL.TableAdapters
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using Cylerio.CommonLibrary.Database;
    using Cylerio.CommonLibrary.Logging;
    using DataModel.Configuration;

    /// <summary>
    /// TemplatesTableAdapter using EAS
    /// </summary>
    public class TemplatesTableAdapter : DataTableAdapter<DataSetEAS.TemplatesDataTable>
    {
    #region Public members

        /// <summary>
        /// Column names are read from a fresh typed table in the constructor, so renaming a column
        /// in the dataset changes every query built here.
        /// </summary>
        public readonly string IdColumnName;
        public readonly string IdentifierColumnName;
        public readonly string PathColumnName;
        public readonly string KindColumnName;
        readonly string _countryCodeColumnName;
        readonly string _languageCodeColumnName;
        /// <summary>
        /// Fixed list of all six columns, selected by every read query in this class;
        /// CreateTemplate looks values up by name, so their order does not matter there.
        /// </summary>
        private readonly string[] _columnNames;

        /// <summary>
        /// TemplatesTableAdapter constructor
        /// </summary>
        /// <param name="databaseType"></param>
        public TemplatesTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            var newTable = new DataSetEAS.TemplatesDataTable();
            IdColumnName = newTable.IdColumn.ColumnName;
            IdentifierColumnName = newTable.IdentifierColumn.ColumnName;
            PathColumnName = newTable.PathColumn.ColumnName;
            KindColumnName = newTable.KindColumn.ColumnName;
            _countryCodeColumnName = newTable.CountryCodeColumn.ColumnName;
            _languageCodeColumnName = newTable.LanguageCodeColumn.ColumnName;
            _columnNames = new[] { IdColumnName, IdentifierColumnName, PathColumnName, KindColumnName, _countryCodeColumnName, _languageCodeColumnName };
            KeepConnectionOpen = true;
        }

        /// <summary>
        /// Insert method
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        public virtual int? InsertAndReturnId(Template template)
        {
            using (var conn = CreateNewConnection())
            {
                var command = conn.CreateCommand();
                // The Id column is left out of the insert, and the new id is obtained from the
                // base InsertAndReturnId overload that runs the command on the same connection.
                var commandText = queryBuilder.CreateInsertQueryWithParameters(tableName, new[] { IdentifierColumnName, PathColumnName, KindColumnName, _countryCodeColumnName, _languageCodeColumnName });
                command.CommandText = commandText;

                // Each parameter is named as its column with an @ prefix, and these names must
                // stay in step with the placeholders the query builder puts in the insert text.
                CreateParameter(command, template.Identifier, "@" + IdentifierColumnName);
                CreateParameter(command, template.Path ?? "", "@" + PathColumnName, DbType.String);
                CreateParameter(command, template.Kind.ToString() ?? "", "@" + KindColumnName, DbType.String);
                CreateParameter(command, template.CountryCode, "@" + _countryCodeColumnName);
                CreateParameter(command, template.LanguageCode, "@" + _languageCodeColumnName);
                return InsertAndReturnId(command, conn);
            }
        }

        /// <summary>
        /// Delete method
        /// </summary>
        /// <param name="idList"></param>
        /// <returns the number of affected rows></returns>
        public virtual int Delete(IList<int> idList)
        {
            using (var conn = CreateNewConnection())
            {
                var command = conn.CreateCommand();
                // The helper adds one parameter per id to this command, so the same command must
                // carry the delete text built from its condition.
                var conditionQuery = CreateConditionWithInWithParametersFromList(command, tableName, IdColumnName, idList);
                // An empty or null list yields an empty condition, so nothing is deleted.
                if (string.IsNullOrEmpty(conditionQuery)) { return 0; }
                var commandText = queryBuilder.CreateDeleteQuery(tableName, conditionQuery);
                command.CommandText = commandText;
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Updates the five data columns of the row whose Id equals template.Id and returns the
        /// affected row count, which is 0 when no row has that id.
        /// </summary>
        public virtual int Update(Template template)
        {
            using (var conn = CreateNewConnection())
            {
                var command = conn.CreateCommand();
                var conditionQuery = queryBuilder.CreateEqualsConditionWithParameter(IdColumnName);
                var commandText = queryBuilder.CreateUpdateQueryWithParameters(tableName, new[] { IdentifierColumnName, PathColumnName, KindColumnName, _countryCodeColumnName, _languageCodeColumnName }, conditionQuery);
                command.CommandText = commandText;
                CreateParameter(command, template.Identifier, "@" + IdentifierColumnName);
                // Unlike the insert, Path is passed as is here, so a null path is not replaced by
                // an empty string.
                CreateParameter(command, template.Path, "@" + PathColumnName, DbType.String);
                CreateParameter(command, template.Kind.ToString(), "@" + KindColumnName, DbType.String);
                CreateParameter(command, template.CountryCode, "@" + _countryCodeColumnName, DbType.String);
                CreateParameter(command, template.LanguageCode, "@" + _languageCodeColumnName, DbType.String);
                // Added last; it binds the equals condition on the Id column built above.
                CreateParameter(command, template.Id, "@" + IdColumnName);
                return command.ExecuteNonQuery();
            }
        }


        /// <summary>
        /// Fill method
        /// </summary>
        /// <param name="idList"></param>
        /// <returns></returns>
        public List<Template> GetTemplates(IList<int> idList = null)
        {
            // Filters on the Id column with the given ids and orders the rows by Identifier; a
            // null list yields an empty condition string.
            return CreateTemplateList(GetTemplates(tableName, IdColumnName, idList, IdentifierColumnName));
        }

        /// <summary>
        /// Select available templates by server
        /// </summary>
        /// <param name="serverNameIdList"></param>
        /// <returns></returns>
        public List<Template> GetAvailableTemplates(IList<int> serverNameIdList)
        {
            // A null Adapter gives null rather than an empty list, so callers must handle both.
            if (Adapter == null)
                return null;

            // A null or empty server list skips the subquery and falls back to the unfiltered
            // GetTemplates(null) call.
            if (serverNameIdList == null || serverNameIdList.Count <= 0)
                return GetTemplates(null);

            var dataSet = new DataSetEAS.KP_ASEServers_TemplatesDataTable();
            var table = new DataTable();
            using (var conn = CreateNewConnection())
            {
                var command = conn.CreateCommand();
                // The server id parameters are added to the command here, before the outer query
                // exists, because the inner select is nested into the final command text.
                var conditionQuery1 = CreateConditionWithInWithParametersFromList(command, dataSet.TableName, dataSet.ServerNameIdColumn.ColumnName, serverNameIdList);
                var selectQuery1 = queryBuilder.CreateSelectQuery(new[] { dataSet.TableName + "." + dataSet.TemplateIdColumn.ColumnName }, dataSet.TableName, conditionQuery1, null, false, false);

                // Selects templates whose id appears in no server-to-template link row of the given
                // servers.
                var conditionQuery2 = queryBuilder.CreateConditionWithIn(tableName + "." + IdColumnName, selectQuery1, true, true);
                var selectQuery2 = queryBuilder.CreateSelectQuery(_columnNames, tableName, conditionQuery2, null, true, false);
                command.CommandText = selectQuery2;

                // The adapter fills through the command whose connection is conn, so the fill must
                // happen inside the using block.
                using (var adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(table);
                }
                return CreateTemplateList(table);
            }
        }

        /// <summary>
        /// Select Templates By Ase Servers
        /// </summary>
        /// <param name="serverNameIdList"></param>
        /// <returns></returns>
        public List<Template> GetTemplatesByAseServers(IList<int> serverNameIdList)
        {
            if (Adapter == null)
                return null;

            // As in GetAvailableTemplates, no server ids means falling back to GetTemplates(null).
            if (serverNameIdList == null || serverNameIdList.Count <= 0)
                return GetTemplates(null);

            var serverTable = new DataSetEAS.ASEServersDataTable();
            var templateTable = new DataSetEAS.KP_ASEServers_TemplatesDataTable();
            var table = new DataTable();
            using (var conn = CreateNewConnection())
            {
                var command = conn.CreateCommand();
                var serverConditionQuery = CreateConditionWithInWithParametersFromList(command, serverTable.TableName, serverTable.IdColumn.ColumnName, serverNameIdList);
                // Format slots: {0} link table, {1} servers table, {2} the link table's server id
                // column, {3} the servers table's Id column; the WHERE built above then keeps link
                // rows whose server Id is in the list.
                var serverJoinedTable = "{0} LEFT JOIN {1} ON {0}.{2}={1}.{3}";
                var serverSelectQuery = string.Format(serverJoinedTable, templateTable.TableName, serverTable.TableName, templateTable.ServerNameIdColumn.ColumnName, serverTable.IdColumn.ColumnName);
                var serverSelectQueryWhere = queryBuilder.CreateSelectQuery(new[] { templateTable.TableName + "." + templateTable.TemplateIdColumn.ColumnName }, serverSelectQuery, serverConditionQuery, null, false, false);
                // Unlike GetAvailableTemplates, this keeps templates whose Id appears among the
                // linked template ids, giving templates linked to at least one of the given
                // servers, ordered by Identifier.
                var conditionQuery = queryBuilder.CreateConditionWithIn(tableName + "." + IdColumnName, serverSelectQueryWhere, false, true);
                var commandText = " ORDER BY " + tableName + "." + IdentifierColumnName;
                var selectQuery = queryBuilder.CreateSelectQuery(_columnNames, tableName, conditionQuery, commandText);
                command.CommandText = selectQuery;

                using (var adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(table);
                }
                return CreateTemplateList(table);
            }
        }

        /// <summary>
        /// Select Templates By Ase Server
        /// </summary>
        /// <param name="aseServerId"></param>
        /// <param name="dbConnection"></param>
        /// <returns></returns>
        public List<Template> GetTemplatesByAseServerId(int aseServerId, DbConnection dbConnection)
        {
            // Runs on the caller's connection, which this method neither opens nor disposes.
            if (Adapter == null)
                return null;

            var templateTable = new DataSetEAS.KP_ASEServers_TemplatesDataTable();
            var table = new DataTable();
            var command = dbConnection.CreateCommand();
            var commandText = $"SELECT * FROM {tableName} WHERE {IdColumnName} IN (SELECT {templateTable.TemplateIdColumn.ColumnName} FROM {templateTable.TableName} WHERE {templateTable.ServerNameIdColumn.ColumnName}=@{templateTable.ServerNameIdColumn.ColumnName})";
            // On MsSql the rows are ordered by Kind cast to NVARCHAR(4000); on other database
            // types the column is ordered directly.
            if (databaseType == DatabaseType.MsSql)
                commandText += " ORDER BY CAST(" + KindColumnName + " AS NVARCHAR(4000));";
            else
                commandText += " ORDER BY " + KindColumnName + ";";
            CreateParameter(command, aseServerId, "@" + templateTable.ServerNameIdColumn);
            command.CommandText = commandText;

            using (var adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(table);
            }
            return CreateTemplateList(table);
        }

        /// <summary>
        /// Adds the CountryCode and LanguageCode columns when the schema does not list them, and
        /// returns true only if every ALTER it ran succeeded.
        /// </summary>
        public bool UpgradeTableTo3_8_1_0()
        {
            try
            {
                var hasCountryCodeColumn = false;
                var hasLanguageCodeColumn = false;
                using (var connection = CreateNewConnection())
                {
                    try
                    {
                        // If reading the schema fails, the error is only logged and both flags
                        // stay false, so both ALTER statements run; if a column already exists,
                        // that ALTER throws and the method returns false.
                        var schemaTable = connection.GetSchema("COLUMNS");
                        var countryCodeColumns = schemaTable.Select("TABLE_NAME='" + tableName + "' AND COLUMN_NAME='" + _countryCodeColumnName + "'");
                        if (countryCodeColumns.Length > 0)
                            hasCountryCodeColumn = true;
                        var languageCodeColumns = schemaTable.Select("TABLE_NAME='" + tableName + "' AND COLUMN_NAME='" + _languageCodeColumnName + "'");
                        if (languageCodeColumns.Length > 0)
                            hasLanguageCodeColumn = true;
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }
                    var cmd4 = connection.CreateCommand();
                    var tempTable = new DataSetEAS.TemplatesDataTable();
                    if (!hasCountryCodeColumn)
                    {
                        var columnDef = queryBuilder.CreateColumn(tempTable.CountryCodeColumn);
                        cmd4.CommandText = queryBuilder.AlterTableColumnQuery(tableName, columnDef, AlterTableType.Add);
                        // An exception here skips the LanguageCode step entirely, because control
                        // jumps to the outer catch.
                        cmd4.ExecuteNonQuery();
                    }
                    if (!hasLanguageCodeColumn)
                    {
                        // A fresh command is created so the second ALTER does not reuse the first
                        // command object.
                        cmd4 = connection.CreateCommand();
                        var columnDef = queryBuilder.CreateColumn(tempTable.LanguageCodeColumn);
                        cmd4.CommandText = queryBuilder.AlterTableColumnQuery(tableName, columnDef, AlterTableType.Add);
                        cmd4.ExecuteNonQuery();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Widens the Path and Kind columns to varchar(max) on MsSql only; for other database types
        /// it does nothing and returns true. It uses the caller's connection.
        /// </summary>
        public bool UpgradeTableTo3_13_0_0(DbConnection dbConnection)
        {
            try
            {
                if (databaseType == DatabaseType.MsSql)
                {
                    var command1 = dbConnection.CreateCommand();
                    command1.CommandText = $"ALTER TABLE {tableName} ALTER COLUMN {PathColumnName} varchar(max)";
                    command1.ExecuteNonQuery();

                    var command2 = dbConnection.CreateCommand();
                    command2.CommandText = $"ALTER TABLE {tableName} ALTER COLUMN {KindColumnName} varchar(max)";
                    // If the first ALTER fails, this one is skipped and the method returns false.
                    command2.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return false;
        }
    #endregion
    #region Private members

        /// <summary>
        /// Shared select: filters fromTableName on conditionColumnName by the given ids and orders
        /// by orderByColumnName, defaulting to the condition column. It returns null when the base
        /// Adapter is null.
        /// </summary>
        DataTable GetTemplates(string fromTableName, string conditionColumnName, IList<int> conditionList, string orderByColumnName = null)
        {
            if (Adapter == null)
                return null;

            var retVal = new DataTable();
            using (var conn = CreateNewConnection())
            {
                var command = conn.CreateCommand();
                var conditionQuery = CreateConditionWithInWithParametersFromList(command, fromTableName, conditionColumnName, conditionList);
                if (orderByColumnName == null)
                    orderByColumnName = conditionColumnName;
                // The ORDER BY text is passed separately and appended by the query builder after
                // the condition.
                var orderByQuery = " ORDER BY " + fromTableName + "." + orderByColumnName;
                var commandText = queryBuilder.CreateSelectQuery(_columnNames, fromTableName, conditionQuery, orderByQuery);
                command.CommandText = commandText;

                using (var adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(retVal);
                }
            }
            return retVal;
        }

        string CreateConditionWithInWithParametersFromList(DbCommand command, string conditionTableName, string conditionColumnName, IList<int> list)
        {
            if (list == null || list.Count <= 0)
                return string.Empty;

            var parameterList = new string[list.Count];
            for (var i = 0; i < list.Count; i++)
            {
                parameterList[i] = "@" + conditionColumnName + (i + 1);
                CreateParameter(command, list[i], parameterList[i]);
            }

            return queryBuilder.CreateConditionWithInWithParameters(conditionTableName + "." + conditionColumnName, parameterList, false, true);
        }

        /// <summary>
        /// Converts each row in table order; a null table or one with no rows gives an empty list,
        /// never null.
        /// </summary>
        List<Template> CreateTemplateList(DataTable table)
        {
            var templates = new List<Template>();
            if (table?.Rows != null && table.Rows.Count > 0)
            {
                // Rows that CreateTemplate cannot convert come back as null and are dropped, so
                // the list can be shorter than the table.
                templates.AddRange(table.Rows.Cast<DataRow>().Select(CreateTemplate).Where(template => template != null));
            }
            return templates;
        }

        /// <summary>
        /// Builds a Template from one row, or logs the exception and returns null. A DBNull Id or
        /// Identifier makes the int cast throw, and a null or unknown Kind text makes Enum.Parse
        /// throw, so such rows are skipped.
        /// </summary>
        private Template CreateTemplate(DataRow row)
        {
            try
            {
                var id = (int) row[IdColumnName];
                var identifier = (int)row[IdentifierColumnName];
                var path = row[PathColumnName] as string;
                var kind = row[KindColumnName] as string;
                // Kind is stored as the enum's name (written by ToString in insert and update) and
                // parsed back by name, case-sensitively.
                var templateKind = (TemplateType)Enum.Parse(typeof(TemplateType), kind);
                return new Template(id, identifier, path, templateKind, row[_countryCodeColumnName] as string, row[_languageCodeColumnName] as string);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return null;
        }

    #endregion
    }
}
