/*
 * Maps Smartphone objects to and from rows of the smartphone table using parameterized SQL built
 * by the inherited query builder. Column names are read once from a schema-only typed table. Every
 * write goes through CreateValueParameters, which names each parameter "@" plus the column name
 * plus an optional suffix, so the query text and the parameters agree by name. Most reads put a
 * condition and its parameters on a command, and GetSmartphoneList then selects the smartphone
 * columns, fills a DataTable and turns each row into a Smartphone through CreateSmartphone.
 * Methods taking a DbConnection run on the caller's connection; the others open their own and
 * dispose it before returning.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DAL.TableAdapters
{
    /// <summary>
    /// Reads and writes the Smartphone table: one row per device, found by its unique identifier.
    /// Group links are in KP_Smartphones_Groups (SmartphonesGroupsTableAdapter); the kind is stored
    /// as SmartphoneKindConvertor writes it.
    /// </summary>
    public class SmartphoneTableAdapter : DataTableAdapter<DataSetEAS.SmartphoneDataTable>
    {
        /// <summary>
        /// Used only for column names and column metadata; it is never filled with rows.
        /// </summary>
        private readonly DataSetEAS.SmartphoneDataTable _schema = new DataSetEAS.SmartphoneDataTable();
        private readonly string _idColumnName;
        private readonly string _uniqueIdentifierColumnName;
        private readonly string[] _valueColumnNames;

        public SmartphoneTableAdapter(DatabaseType databaseType) : base(databaseType)
        {
            _idColumnName = _schema.IdColumn.ColumnName;
            _uniqueIdentifierColumnName = _schema.UniqueIdentifierColumn.ColumnName;
            // Every column that is not auto-increment, in schema order. Leaving the Id out lets
            // the database assign it on insert, and lets updates use it only in the WHERE
            // condition.
            _valueColumnNames = _schema.Columns.Cast<DataColumn>().Where(column => !column.AutoIncrement).Select(column => column.ColumnName).ToArray();

            KeepConnectionOpen = true;
        }

        #region Actions

        /// <summary>
        /// Inserts the batch in one statement; the ids are not read back.
        /// </summary>
        public int Insert(IList<Smartphone> smartphoneList, DbConnection connection)
        {
            // A null or empty batch returns 0 without building a command, since a multi-row insert
            // needs at least one row.
            if (smartphoneList == null || smartphoneList.Count == 0)
            {
                return 0;
            }

            DbCommand command = connection.CreateCommand();
            // The query has one set of placeholders per smartphone, so the parameter count grows
            // with the batch size.
            command.CommandText = queryBuilder.CreateInsertQueryWithParameters(tableName, _valueColumnNames, smartphoneList.Count, true);
            for (int i = 0; i < smartphoneList.Count; i++)
            {
                // The row index is the suffix that keeps each row's parameters apart. For example,
                // row 0 gets "@Latitude0" and row 2 gets "@Latitude2".
                CreateValueParameters(command, smartphoneList[i], i.ToString());
            }

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Writes every field of each smartphone to the row with its Id; the position and its time
        /// only when updateGisInformation is true.
        /// </summary>
        public int UpdateQuery(List<Smartphone> smartphoneList, DbConnection connection, bool updateGisInformation)
        {
            // These three columns form the position and its time, which a normal update may leave
            // untouched.
            var gisColumnNames = new[] { _schema.LatitudeColumn.ColumnName, _schema.LongitudeColumn.ColumnName, _schema.LocationDateTimeColumn.ColumnName };
            // When updateGisInformation is false, only the SET list shrinks. CreateValueParameters
            // below still adds parameters for every value column.
            var columnNames = _valueColumnNames.Where(column => updateGisInformation || !gisColumnNames.Contains(column)).ToArray();
            int result = 0;
            // A null list is treated as empty and returns 0. Each smartphone is sent as its own
            // UPDATE, and the result adds up their affected-row counts.
            foreach (var smartphone in smartphoneList ?? new List<Smartphone>())
            {
                DbCommand command = connection.CreateCommand();
                string condition = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName);
                command.CommandText = queryBuilder.CreateUpdateQueryWithParameters(tableName, columnNames, condition);
                // The empty suffix gives plain names such as "@Latitude", which match the
                // single-row update text.
                CreateValueParameters(command, smartphone, string.Empty);
                // The Id is bound last. It is the only value in the WHERE condition, so the row is
                // matched by Id and never by unique identifier.
                CreateParameter(command, smartphone.Id, "@" + _idColumnName);
                result += command.ExecuteNonQuery();
            }

            return result;
        }

        public int UpdateNumberOfFailsQuery(List<int> smartphoneIdList, int numberOfFails, DbConnection connection)
        {
            // An empty list returns 0 without touching the database. An IN condition with no
            // values could not be built.
            if (smartphoneIdList == null || smartphoneIdList.Count == 0)
            {
                return 0;
            }

            DbCommand command = connection.CreateCommand();
            string numberOfFailsColumnName = _schema.NumberOfFailsColumn.ColumnName;
            // The IN condition and the parameter list get the same column name and count, one
            // placeholder per id.
            string condition = queryBuilder.CreateConditionWithInWithParameters(_idColumnName, smartphoneIdList.Count);
            CreateParameterList(smartphoneIdList, command, _idColumnName);
            // Every listed smartphone gets the same numberOfFails value.
            CreateParameter(command, numberOfFails, "@" + numberOfFailsColumnName);
            command.CommandText = queryBuilder.CreateUpdateQueryWithParameters(tableName, new[] { numberOfFailsColumnName }, condition);

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Sets the position of the device found by its unique identifier rather than by Id. Null
        /// latitude or longitude clears the stored value.
        /// </summary>
        public int UpdateSmartphoneGisInformation(string uniqueIdentifier, double? latitude, double? longitude, DateTime locationDateTime, DbConnection connection)
        {
            DbCommand command = connection.CreateCommand();
            var columnNames = new[] { _schema.LatitudeColumn.ColumnName, _schema.LongitudeColumn.ColumnName, _schema.LocationDateTimeColumn.ColumnName };
            string condition = queryBuilder.CreateEqualsConditionWithParameter(_uniqueIdentifierColumnName);
            command.CommandText = queryBuilder.CreateUpdateQueryWithParameters(tableName, columnNames, condition);
            CreateParameter(command, latitude, "@" + columnNames[0]);
            CreateParameter(command, longitude, "@" + columnNames[1]);
            CreateParameter(command, locationDateTime, "@" + columnNames[2]);
            CreateParameter(command, uniqueIdentifier, "@" + _uniqueIdentifierColumnName);

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Deletes all smartphones whose Id is in the list; an empty or null list returns 0 with no
        /// query.
        /// </summary>
        public int DeleteSmartphoneListById(List<int> smartphoneIdList, DbConnection connection)
        {
            if (smartphoneIdList == null || smartphoneIdList.Count == 0)
            {
                return 0;
            }

            DbCommand command = connection.CreateCommand();
            string condition = queryBuilder.CreateConditionWithInWithParameters(_idColumnName, smartphoneIdList.Count);
            CreateParameterList(smartphoneIdList, command, _idColumnName);
            command.CommandText = queryBuilder.CreateDeleteQuery(tableName, condition);

            return command.ExecuteNonQuery();
        }

        #endregion

        #region Get

        public List<Smartphone> GetSmartphoneListByUniqueIdentifiers(List<string> uniqueIdentifierList, DbConnection connection)
        {
            return GetSmartphoneListByValues(connection, _uniqueIdentifierColumnName, uniqueIdentifierList);
        }

        public List<int> GetSmartphoneIdListByUniqueIdentifiers(List<string> uniqueIdentifierList, DbConnection connection)
        {
            // Loads the full rows and keeps only their ids. Identifiers with no stored smartphone
            // add nothing, so the result can be shorter than the input.
            return GetSmartphoneListByUniqueIdentifiers(uniqueIdentifierList, connection).Select(smartphone => smartphone.Id).ToList();
        }

        /// <summary>
        /// Opens its own connection for one identifier. The result is a list because the lookup
        /// reuses the IN-list path, and it is empty when nothing matches.
        /// </summary>
        public List<Smartphone> GetSmartphoneListByUniqueIdentifier(string uniqueIdentifier)
        {
            using (DbConnection connection = CreateNewConnection())
            {
                return GetSmartphoneListByUniqueIdentifiers(new List<string> { uniqueIdentifier }, connection);
            }
        }

        public List<Smartphone> GetSmartphoneListById(List<int> smartphoneIdList, DbConnection connection)
        {
            return GetSmartphoneListByValues(connection, _idColumnName, smartphoneIdList);
        }

        public List<Smartphone> GetSmartphoneListByPushIdList(List<string> pushIdList)
        {
            using (DbConnection connection = CreateNewConnection())
            {
                // Selects the smartphones whose push id is in the list on a connection of its own.
                // A null or empty list returns an empty list.
                return GetSmartphoneListByValues(connection, _schema.PushIdColumn.ColumnName, pushIdList);
            }
        }

        public List<Smartphone> GetSmartphoneListByKind(SmartphoneKind kind)
        {
            using (DbConnection connection = CreateNewConnection())
            {
                // The kind is converted with the same SmartphoneKindConvertor used on writes, so
                // the filter matches the stored text.
                return GetSmartphoneListByValues(connection, _schema.KindColumn.ColumnName, new List<string> { SmartphoneKindConvertor.ToString(kind) });
            }
        }

        /// <summary>
        /// One page of the group's smartphones, in the order asked for (by Id when none is).
        /// </summary>
        public List<Smartphone> GetSmartphoneListByGroupId(DbConnection connection, int groupId, int? startIndex, int? count, SmartphoneSortType smartphoneSortType, bool isAscending)
        {
            DbCommand command = connection.CreateCommand();
            // Qualified with the link table's name because the join makes the bare column name
            // ambiguous.
            string groupIdColumn = SmartphonesGroupsTableAdapter.tableName + "." + SmartphonesGroupsTableAdapter.GroupIdColumnName;
            // The parameter is named after the bare column, and CreateParameter below uses that
            // same name for the value.
            string condition = queryBuilder.CreateEqualsConditionWithParameter(groupIdColumn, "@" + SmartphonesGroupsTableAdapter.GroupIdColumnName);
            CreateParameter(command, groupId, "@" + SmartphonesGroupsTableAdapter.GroupIdColumnName);

            // Only the smartphone columns are selected from the join, so the rows map straight to
            // Smartphone.
            return GetSmartphoneList(command, GroupsJoin(), condition, OrderBy(smartphoneSortType, isAscending, startIndex, count));
        }

        /// <summary>
        /// Same paging and sorting as GetSmartphoneListByGroupId, but it filters on the
        /// smartphone's own app name column, so no join is needed.
        /// </summary>
        public List<Smartphone> GetSmartphoneListBySmartphoneApp(DbConnection connection, string smartphoneAppName, int? startIndex, int? count, SmartphoneSortType smartphoneSortType, bool isAscending)
        {
            DbCommand command = connection.CreateCommand();
            string appNameColumnName = _schema.SmartphoneAppNameColumn.ColumnName;
            string condition = queryBuilder.CreateEqualsConditionWithParameter(appNameColumnName);
            CreateParameter(command, smartphoneAppName, "@" + appNameColumnName);

            return GetSmartphoneList(command, tableName, condition, OrderBy(smartphoneSortType, isAscending, startIndex, count));
        }

        /// <summary>
        /// The smartphones in any of the groups, each once, with the ids of those groups it is in.
        /// </summary>
        public List<Smartphone> GetSmartphoneListByGroupIdList(List<int> groupIdList, DbConnection connection)
        {
            var result = new List<Smartphone>();
            // A null or empty list returns an empty result, because an IN condition needs at least
            // one value.
            if (groupIdList == null || groupIdList.Count == 0)
            {
                return result;
            }

            var table = new DataTable();
            DbCommand command = connection.CreateCommand();
            string groupIdColumn = SmartphonesGroupsTableAdapter.tableName + "." + SmartphonesGroupsTableAdapter.GroupIdColumnName;
            string condition = queryBuilder.CreateConditionWithInWithParameters(groupIdColumn, groupIdList.Count);
            CreateParameterList(groupIdList, command, groupIdColumn);
            // The group id is selected next to all smartphone columns. Ordering by smartphone Id
            // keeps each smartphone's rows next to each other, which the loop below depends on.
            command.CommandText = queryBuilder.CreateSelectQuery(new[] { tableName + ".*", groupIdColumn }, GroupsJoin(), condition,
                " ORDER BY " + tableName + "." + _idColumnName);
            using (DbDataAdapter adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(table);
            }

            // Consecutive rows with the same Id are merged. For example, rows (Id 5, group 1), (Id
            // 5, group 3), (Id 7, group 1) give smartphone 5 with groups [1, 3] and smartphone 7
            // with [1].
            foreach (DataRow row in table.Rows)
            {
                var id = (int)row[_idColumnName];
                // Only the last added smartphone has to be checked, since the ORDER BY groups
                // equal Ids together.
                var smartphone = result.LastOrDefault();
                if (smartphone == null || smartphone.Id != id)
                {
                    smartphone = CreateSmartphone(row);
                    smartphone.GroupIdList = new List<int>();
                    result.Add(smartphone);
                }

                // Read by the bare column name, which is how the selected group id column appears
                // in the filled DataTable.
                smartphone.GroupIdList.Add((int)row[SmartphonesGroupsTableAdapter.GroupIdColumnName]);
            }

            return result;
        }

        public List<SmartphoneLimited> GetSmartphoneLimitedListByGroupIdList(List<int> groupIdList, DbConnection connection)
        {
            // Reuses the grouped query and keeps only the fields that SmartphoneLimited carries;
            // each smartphone's group ids are dropped.
            return GetSmartphoneListByGroupIdList(groupIdList, connection)
                .Select(smartphone => new SmartphoneLimited(smartphone.Id, smartphone.Latitude, smartphone.Longitude, smartphone.Radius, smartphone.UniqueIdentifier))
                .ToList();
        }

        /// <summary>
        /// The smartphones that the alert's ActiveOutput rows of that kind name, for one ASE server
        /// when aseId is given.
        /// </summary>
        public List<Smartphone> GetSmartphoneListByActiveOutputIdList(int alertId, OutputType outputType, int? aseId)
        {
            using (DbConnection connection = CreateNewConnection())
            {
                DbCommand command = connection.CreateCommand();
                string activeOutput = ActiveOutputTableAdapter.tableName + ".";
                // The condition gets an explicit parameter name, which CreateParameter below binds
                // to the alert id.
                string conditionAlertId = queryBuilder.CreateEqualsConditionWithParameter(activeOutput + ActiveOutputTableAdapter.AlertIdColumnName, "@AlertId");
                string conditionKind = queryBuilder.CreateEqualsConditionWithParameter(activeOutput + ActiveOutputTableAdapter.KindColumnName, "@OutputKind", false, false);
                // With no aseId this condition is null, and that null is passed to
                // CombineConditions in the list.
                string conditionAseId = aseId == null ? null : queryBuilder.CreateEqualsConditionWithParameter(activeOutput + ActiveOutputTableAdapter.AseIdColumnName, "@AseId", false, false);
                CreateParameter(command, alertId, "@AlertId");
                CreateParameter(command, OutputTypeConverter.OutputTypeToString(outputType), "@OutputKind");
                CreateParameter(command, aseId, "@AseId");
                // ActiveOutput's KindId column holds the smartphone Id for these rows, so the join
                // picks the recipients named by the outputs.
                string join = string.Format("{0} INNER JOIN {1} ON {0}.{2} = {1}.{3}", tableName, ActiveOutputTableAdapter.tableName, _idColumnName, ActiveOutputTableAdapter.KindIdColumnName);

                return GetSmartphoneList(command, join, queryBuilder.CombineConditions(new List<string> { conditionAlertId, conditionKind, conditionAseId }), null);
            }
        }

        /// <summary>
        /// Smartphones that failed maxNumberOfFails times or more.
        /// </summary>
        public List<Smartphone> GetInvalidSmartphoneList(int maxNumberOfFails)
        {
            using (DbConnection connection = CreateNewConnection())
            {
                DbCommand command = connection.CreateCommand();
                // Written out by hand, including the WHERE keyword. For example, with
                // maxNumberOfFails 3, smartphones with 3 or 5 fails are returned and one with 2 is
                // not.
                string condition = "WHERE " + _schema.NumberOfFailsColumn.ColumnName + " >= @MaxNumberOfFails";
                CreateParameter(command, maxNumberOfFails, "@MaxNumberOfFails");
                return GetSmartphoneList(command, tableName, condition, null);
            }
        }

        /// <summary>
        /// Smartphones not updated in the last expirationTime days.
        /// </summary>
        public List<Smartphone> GetExpiredSmartphoneList(int expirationTime)
        {
            using (DbConnection connection = CreateNewConnection())
            {
                DbCommand command = connection.CreateCommand();
                string condition = queryBuilder.CreateIsSmallerConditionWithParameter(_schema.LastTimeUpdatedColumn.ColumnName);
                // The cutoff is the current UTC time minus expirationTime days; for example, 30
                // gives the moment 30 days ago. It matches LastTimeUpdated only if that column is
                // written in UTC.
                CreateParameter(command, DateTime.Now.ToUniversalTime().AddDays(-expirationTime), "@" + _schema.LastTimeUpdatedColumn.ColumnName);
                return GetSmartphoneList(command, tableName, condition, null);
            }
        }

        public int GetSmartphoneCountByApp(DbConnection connection, string smartphoneAppName)
        {
            DbCommand command = connection.CreateCommand();
            string appNameColumnName = _schema.SmartphoneAppNameColumn.ColumnName;
            // Built by hand as a COUNT over the rows whose app name equals the parameter.
            command.CommandText = "SELECT COUNT(*) FROM " + tableName + " " + queryBuilder.CreateEqualsConditionWithParameter(appNameColumnName);
            CreateParameter(command, smartphoneAppName, "@" + appNameColumnName);

            // Convert.ToInt32 accepts whatever integer type the provider returns for COUNT(*).
            return Convert.ToInt32(command.ExecuteScalar());
        }

        #endregion

        #region Upgrade

        /// <summary>
        /// CreateTables makes this table in its current form before the upgrade steps run, so
        /// nothing is left to change here.
        /// </summary>
        public bool UpgradeTableTo3_7_0_0()
        {
            return true;
        }

        /// <summary>
        /// See UpgradeTableTo3_7_0_0.
        /// </summary>
        public bool UpgradeTableTo3_8_0_0(SmartphoneAppsTableAdapter smartphoneAppsTableAdapter)
        {
            return true;
        }

        /// <summary>
        /// On MS SQL the description becomes varchar(max), as in the other recipient tables.
        /// </summary>
        public bool UpgradeTableTo3_13_0_0(DbConnection dbConnection)
        {
            try
            {
                // Only MS SQL gets the ALTER. Other database types leave the column unchanged and
                // still report success.
                if (databaseType == DatabaseType.MsSql)
                {
                    DbCommand command = dbConnection.CreateCommand();
                    command.CommandText = string.Format("ALTER TABLE {0} ALTER COLUMN {1} varchar(max)", tableName, _schema.DescriptionColumn.ColumnName);
                    command.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception ex)
            {
                // A failing ALTER is logged and the method returns false, so the caller learns
                // that this upgrade step did not complete.
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Adds the Edpr column, as in the other recipient tables.
        /// </summary>
        public bool UpgradeTableTo3_21_0_0(DbConnection dbConnection)
        {
            try
            {
                DbCommand command = dbConnection.CreateCommand();
                // The column definition comes from the schema's Edpr column, so the added column
                // matches what CreateTables would make.
                command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, queryBuilder.CreateColumn(_schema.EdprColumn), AlterTableType.Add);
                command.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, such as a rejected ALTER, is logged and reported as false instead
                // of being thrown.
                Logger.LogException(ex);
            }

            return false;
        }

        #endregion

        #region Private

        /// <summary>
        /// Joins each smartphone to its group-link rows. A smartphone in no group has no link row
        /// and is left out by the inner join.
        /// </summary>
        private string GroupsJoin()
        {
            return string.Format("{0} INNER JOIN {1} ON {0}.{2} = {1}.{3}", tableName, SmartphonesGroupsTableAdapter.tableName, _idColumnName,
                SmartphonesGroupsTableAdapter.SmartphoneIdColumnName);
        }

        private string OrderBy(SmartphoneSortType smartphoneSortType, bool isAscending, int? startIndex, int? count)
        {
            // NoSort falls back to Id. Any other value uses the enum member's name as the column
            // name, so those names must match smartphone columns.
            string column = smartphoneSortType == SmartphoneSortType.NoSort ? _idColumnName : smartphoneSortType.ToString();
            string orderBy = queryBuilder.OrderBy(new List<KeyValuePair<string, bool>> { new KeyValuePair<string, bool>(tableName + "." + column, isAscending) });
            // Paging applies only when count is given, and a missing startIndex means 0. For
            // example, startIndex null and count 20 append " LIMIT 0,20"; with no count,
            // startIndex is ignored.
            if (count != null)
            {
                orderBy += string.Format(" LIMIT {0},{1}", startIndex ?? 0, count.Value);
            }

            return orderBy;
        }

        /// <summary>
        /// The shared IN-list lookup for any column and value type. Null or empty values return an
        /// empty list without querying.
        /// </summary>
        private List<Smartphone> GetSmartphoneListByValues<TV>(DbConnection connection, string columnName, List<TV> values)
        {
            if (values == null || values.Count == 0)
            {
                return new List<Smartphone>();
            }

            DbCommand command = connection.CreateCommand();
            string condition = queryBuilder.CreateConditionWithInWithParameters(columnName, values.Count);
            CreateParameterList(values, command, columnName);

            return GetSmartphoneList(command, tableName, condition, null);
        }

        private List<Smartphone> GetSmartphoneList(DbCommand command, string fromTableName, string condition, string orderBy)
        {
            var table = new DataTable();
            // Always selects only the smartphone table's columns, whether fromTableName is the
            // plain table or a join.
            command.CommandText = queryBuilder.CreateSelectQuery(new[] { tableName + ".*" }, fromTableName, condition, orderBy);
            using (DbDataAdapter adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(table);
            }

            return table.Rows.Cast<DataRow>().Select(CreateSmartphone).ToList();
        }

        private Smartphone CreateSmartphone(DataRow row)
        {
            // Null timestamps become DateTime.MinValue and a null fail count becomes 0.
            // NullIfMinValue reverses the timestamp mapping on write. The Id is read with a plain
            // cast, so it must not be null.
            return new Smartphone((int)row[_idColumnName], Value<double?>(row, _schema.LatitudeColumn), Value<double?>(row, _schema.LongitudeColumn),
                Value<double?>(row, _schema.RadiusColumn), Value<string>(row, _schema.DescriptionColumn), Value<string>(row, _schema.CountryCodeColumn),
                Value<string>(row, _schema.LanguageCodeColumn), SmartphoneKindConvertor.ToEnum(Value<string>(row, _schema.KindColumn)),
                Value<string>(row, _schema.UniqueIdentifierColumn), Value<string>(row, _schema.DeviceIdColumn), Value<string>(row, _schema.DeviceNameColumn),
                Value<string>(row, _schema.AppIdColumn), Value<string>(row, _schema.AppVersionColumn), Value<string>(row, _schema.PushIdColumn),
                Value<DateTime?>(row, _schema.CreationDateTimeColumn) ?? DateTime.MinValue, Value<DateTime?>(row, _schema.LocationDateTimeColumn) ?? DateTime.MinValue,
                Value<DateTime?>(row, _schema.LastTimeUpdatedColumn) ?? DateTime.MinValue, Value<int?>(row, _schema.NumberOfFailsColumn) ?? 0,
                Value<string>(row, _schema.SmartphoneAppNameColumn), Value<string>(row, _schema.EdprColumn));
        }

        private static TV Value<TV>(DataRow row, DataColumn column)
        {
            object value = row[column.ColumnName];
            // DBNull becomes default(TV), which is null for the nullable and string types used
            // here. Otherwise this is an unboxing cast, so the stored value must have exactly TV's
            // underlying type.
            return value == DBNull.Value ? default(TV) : (TV)value;
        }

        private void CreateValueParameters(DbCommand command, Smartphone smartphone, string suffix)
        {
            // Each value column needs an entry here. A column named in the query without a
            // matching entry would have no parameter.
            var values = new Dictionary<DataColumn, object>
            {
                { _schema.LatitudeColumn, smartphone.Latitude },
                { _schema.LongitudeColumn, smartphone.Longitude },
                { _schema.RadiusColumn, smartphone.Radius },
                { _schema.DescriptionColumn, smartphone.Description },
                { _schema.CountryCodeColumn, smartphone.CountryCode },
                { _schema.LanguageCodeColumn, smartphone.LanguageCode },
                { _schema.KindColumn, SmartphoneKindConvertor.ToString(smartphone.Kind) },
                { _schema.UniqueIdentifierColumn, smartphone.UniqueIdentifier },
                { _schema.DeviceIdColumn, smartphone.DeviceId },
                { _schema.DeviceNameColumn, smartphone.DeviceName },
                { _schema.AppIdColumn, smartphone.AppId },
                { _schema.AppVersionColumn, smartphone.AppVersion },
                { _schema.PushIdColumn, smartphone.PushId },
                { _schema.CreationDateTimeColumn, NullIfMinValue(smartphone.CreationDateTime) },
                { _schema.LocationDateTimeColumn, NullIfMinValue(smartphone.LocationDateTime) },
                { _schema.LastTimeUpdatedColumn, NullIfMinValue(smartphone.LastTimeUpdated) },
                { _schema.NumberOfFailsColumn, smartphone.NumberOfFails },
                { _schema.SmartphoneAppNameColumn, smartphone.SmartphoneAppName },
                { _schema.EdprColumn, smartphone.Edpr }
            };
            foreach (var value in values)
            {
                // The suffix is empty for single-row updates and the row index for batch inserts.
                CreateParameter(command, value.Value, "@" + value.Key.ColumnName + suffix);
            }
        }

        private static DateTime? NullIfMinValue(DateTime dateTime)
        {
            // DateTime.MinValue stands for "no time" in the model and is stored as NULL.
            return dateTime == DateTime.MinValue ? (DateTime?)null : dateTime;
        }

        #endregion
    }
}
