/*
 * Maps SocialMediaAccount objects to and from rows of the accounts table, using SQL text from the
 * base class's queryBuilder with parameters named after the schema's columns. The write methods
 * (Insert, UpdateQuery, DeleteSocialMediaAccountListById) each build one statement or one per
 * account and return the affected row count. The read methods first add their parameters to a
 * command and then pass it to GetSocialMediaAccountList, which writes the SELECT, fills a typed
 * table and turns each row into an account. CreateValueParameters is the one place where account
 * fields become parameter values, so inserts and updates share that mapping. The UpgradeTableTo
 * methods alter the table on a connection the caller gives and report success as a bool.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DAL.TableAdapters
{
    /// <summary>
    /// Reads and writes the SocialMediaAccounts table: one row per account, found by its unique
    /// identifier. Group links are in KP_SocialMediaAccounts_Groups; the kind is stored as
    /// SocialMediaKindConvertor writes it.
    /// </summary>
    public class SocialMediaAccountsTableAdapter : DataTableAdapter<DataSetEAS.SocialMediaAccountsDataTable>
    {
        /// <summary>
        /// An empty typed table used only for its column metadata: names for SQL text and
        /// DataColumn keys for parameters. No rows are ever put into it here.
        /// </summary>
        private readonly DataSetEAS.SocialMediaAccountsDataTable _schema = new DataSetEAS.SocialMediaAccountsDataTable();
        private readonly string _idColumnName;
        private readonly string[] _valueColumnNames;

        public SocialMediaAccountsTableAdapter(DatabaseType databaseType) : base(databaseType)
        {
            _idColumnName = _schema.IdColumn.ColumnName;
            // Every column that is not auto-increment becomes a value column, in schema order, for
            // the INSERT and UPDATE text. UpdateQuery adds the Id parameter separately, so it
            // relies on Id being left out here. CreateValueParameters must make a parameter for
            // each column in this array.
            _valueColumnNames = _schema.Columns.Cast<DataColumn>().Where(column => !column.AutoIncrement).Select(column => column.ColumnName).ToArray();

            KeepConnectionOpen = true;
        }

        #region Actions

        /// <summary>
        /// Inserts the batch in one statement; the ids are not read back.
        /// </summary>
        public int Insert(SocialMediaAccount[] socialMediaAccounts)
        {
            // A null or empty batch returns 0 without opening a connection.
            if (socialMediaAccounts == null || socialMediaAccounts.Length == 0)
            {
                return 0;
            }

            using (DbConnection connection = CreateNewConnection())
            {
                DbCommand command = connection.CreateCommand();
                // One multi-row INSERT for the whole batch, with the count giving the number of
                // value groups. Group i's parameters carry i as a suffix, e.g. for two accounts
                // '@' + column name + '0' and '@' + column name + '1', so they must match the
                // names the builder writes.
                command.CommandText = queryBuilder.CreateInsertQueryWithParameters(tableName, _valueColumnNames, socialMediaAccounts.Length, true);
                for (int i = 0; i < socialMediaAccounts.Length; i++)
                {
                    CreateValueParameters(command, socialMediaAccounts[i], i.ToString());
                }

                // The provider's affected-row count, not the new ids.
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Writes every field of each account to the row with its Id.
        /// </summary>
        public int UpdateQuery(List<SocialMediaAccount> socialMediaAccounts)
        {
            int result = 0;
            using (DbConnection connection = CreateNewConnection())
            {
                // A null list counts as empty and returns 0. Each account gets its own UPDATE on
                // the same connection and the counts are summed. If a later update throws, the
                // earlier ones stay applied.
                foreach (var socialMediaAccount in socialMediaAccounts ?? new List<SocialMediaAccount>())
                {
                    DbCommand command = connection.CreateCommand();
                    string condition = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName);
                    command.CommandText = queryBuilder.CreateUpdateQueryWithParameters(tableName, _valueColumnNames, condition);
                    CreateValueParameters(command, socialMediaAccount, string.Empty);
                    // The WHERE parameter is '@' plus the Id column name with no suffix. Id is not
                    // among the value columns, so the name does not clash with the SET parameters.
                    CreateParameter(command, socialMediaAccount.Id, "@" + _idColumnName);
                    result += command.ExecuteNonQuery();
                }
            }

            return result;
        }

        /// <summary>
        /// Opens and disposes its own connection and delegates to the overload below.
        /// </summary>
        public int DeleteSocialMediaAccountListById(List<int> idList)
        {
            using (DbConnection connection = CreateNewConnection())
            {
                return DeleteSocialMediaAccountListById(connection, idList);
            }
        }

        /// <summary>
        /// Uses the caller's connection and neither opens nor disposes it. A null or empty list
        /// deletes nothing and returns 0, so no empty IN list is built.
        /// </summary>
        public int DeleteSocialMediaAccountListById(DbConnection connection, List<int> idList)
        {
            if (idList == null || idList.Count == 0)
            {
                return 0;
            }

            DbCommand command = connection.CreateCommand();
            // One IN parameter per id. CreateParameterList adds the parameters for the same column
            // name, and they must line up with the names the condition uses.
            string condition = queryBuilder.CreateConditionWithInWithParameters(_idColumnName, idList.Count);
            CreateParameterList(idList, command, _idColumnName);
            command.CommandText = queryBuilder.CreateDeleteQuery(tableName, condition);

            return command.ExecuteNonQuery();
        }

        #endregion

        #region Get

        /// <summary>
        /// The stored accounts with the unique identifiers of the given ones.
        /// </summary>
        public List<SocialMediaAccount> GetSocialMediaAccountListByUniqueIdentifier(List<SocialMediaAccount> socialMediaAccounts)
        {
            // Only each account's UniqueIdentifier is used. Duplicates are removed so each value
            // gets one IN parameter, e.g. three accounts sharing two identifiers give two
            // parameters. The result holds the stored rows with their database ids and can be
            // shorter than the input when some identifiers are not stored.
            var uniqueIdentifiers = (socialMediaAccounts ?? new List<SocialMediaAccount>()).Select(account => account.UniqueIdentifier).Distinct().ToList();
            return GetSocialMediaAccountListByValues(_schema.UniqueIdentifierColumn.ColumnName, uniqueIdentifiers);
        }

        /// <summary>
        /// Ids not in the table are just missing from the result. A null or empty list gives an
        /// empty list without a query.
        /// </summary>
        public List<SocialMediaAccount> GetSocialMediaAccountListById(List<int> idList)
        {
            return GetSocialMediaAccountListByValues(_idColumnName, idList);
        }

        /// <summary>
        /// Runs on the caller's connection. The kind is compared as the string
        /// SocialMediaKindConvertor writes, the same form CreateValueParameters stores.
        /// </summary>
        public List<SocialMediaAccount> GetSocialMediaAccountListByKind(DbConnection connection, SocialMediaKind kind)
        {
            DbCommand command = connection.CreateCommand();
            string kindColumnName = _schema.KindColumn.ColumnName;
            string condition = queryBuilder.CreateEqualsConditionWithParameter(kindColumnName);
            CreateParameter(command, SocialMediaKindConvertor.ToString(kind), "@" + kindColumnName);

            return GetSocialMediaAccountList(command, tableName, condition, null);
        }

        /// <summary>
        /// The accounts in any of the groups, each once, one page when a count is given.
        /// </summary>
        public List<SocialMediaAccount> GetSocialMediaAccountListByGroupIdList(List<int> groupIdList, int? startIndex = null, int? count = null)
        {
            // A null or empty group list returns an empty list without querying.
            if (groupIdList == null || groupIdList.Count == 0)
            {
                return new List<SocialMediaAccount>();
            }

            using (DbConnection connection = CreateNewConnection())
            {
                DbCommand command = connection.CreateCommand();
                string groupsTableName = SocialMediaAccountsGroupsTableAdapter.tableName;
                string groupIdColumn = groupsTableName + ".GroupId";
                // Joins each account to its group-link rows. An account in two of the requested
                // groups yields two joined rows, and the DISTINCT requested below collapses them
                // back to one.
                string join = string.Format("{0} INNER JOIN {1} ON {0}.{2} = {1}.SocialMediaAccountId", tableName, groupsTableName, _idColumnName);
                string condition = queryBuilder.CreateConditionWithInWithParameters(groupIdColumn, groupIdList.Count);
                CreateParameterList(groupIdList, command, groupIdColumn);
                // Ordering by account id gives a fixed order, so consecutive pages neither overlap
                // nor skip accounts.
                string orderBy = " ORDER BY " + tableName + "." + _idColumnName;
                if (count != null)
                {
                    // With count but no startIndex, paging starts at row 0. A startIndex given
                    // without count is ignored. E.g. startIndex 20 and count 10 append LIMIT
                    // 20,10, which gives the 21st to 30th accounts.
                    orderBy += string.Format(" LIMIT {0},{1}", startIndex ?? 0, count.Value);
                }

                return GetSocialMediaAccountList(command, join, condition, orderBy, true);
            }
        }

        /// <summary>
        /// The accounts that the alert's ActiveOutput rows of that kind name, for one ASE server
        /// when aseId is given.
        /// </summary>
        public List<SocialMediaAccount> GetSocialMediaAccountListByActiveOutputIdList(int alertId, OutputType outputType, int? aseId)
        {
            using (DbConnection connection = CreateNewConnection())
            {
                DbCommand command = connection.CreateCommand();
                string activeOutput = ActiveOutputTableAdapter.tableName + ".";
                string conditionAlertId = queryBuilder.CreateEqualsConditionWithParameter(activeOutput + ActiveOutputTableAdapter.AlertIdColumnName, "@AlertId");
                string conditionKind = queryBuilder.CreateEqualsConditionWithParameter(activeOutput + ActiveOutputTableAdapter.KindColumnName, "@OutputKind", false, false);
                // Without aseId this condition is null, so output rows of every ASE server match.
                string conditionAseId = aseId == null ? null : queryBuilder.CreateEqualsConditionWithParameter(activeOutput + ActiveOutputTableAdapter.AseIdColumnName, "@AseId", false, false);
                CreateParameter(command, alertId, "@AlertId");
                CreateParameter(command, OutputTypeConverter.OutputTypeToString(outputType), "@OutputKind");
                CreateParameter(command, aseId, "@AseId");
                // ActiveOutput rows name the account through their KindId column. No DISTINCT is
                // used here, so an account named by several matching output rows appears once per
                // row.
                string join = string.Format("{0} INNER JOIN {1} ON {0}.{2} = {1}.{3}", tableName, ActiveOutputTableAdapter.tableName, _idColumnName, ActiveOutputTableAdapter.KindIdColumnName);

                return GetSocialMediaAccountList(command, join, queryBuilder.CombineConditions(new List<string> { conditionAlertId, conditionKind, conditionAseId }), null);
            }
        }

        #endregion

        #region Upgrade

        /// <summary>
        /// CreateTables makes this table in its current form before the upgrade steps run, so
        /// nothing is left to change here.
        /// </summary>
        public bool UpgradeTableTo3_11_0_0(DbConnection dbConnection)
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
                // Other database types are left unchanged and still report success.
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
                // Failures are logged and reported as false instead of being thrown.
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
                // matches what CreateValueParameters writes. Unlike the 3.13 step, this runs on
                // every database type.
                command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, queryBuilder.CreateColumn(_schema.EdprColumn), AlterTableType.Add);
                command.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        #endregion

        #region Private

        /// <summary>
        /// Shared by the id and unique-identifier lookups; it builds "column IN (...)" with one
        /// parameter per value. Null or empty values return an empty list without opening a
        /// connection.
        /// </summary>
        private List<SocialMediaAccount> GetSocialMediaAccountListByValues<TV>(string columnName, List<TV> values)
        {
            if (values == null || values.Count == 0)
            {
                return new List<SocialMediaAccount>();
            }

            using (DbConnection connection = CreateNewConnection())
            {
                DbCommand command = connection.CreateCommand();
                string condition = queryBuilder.CreateConditionWithInWithParameters(columnName, values.Count);
                CreateParameterList(values, command, columnName);

                return GetSocialMediaAccountList(command, tableName, condition, null);
            }
        }

        private List<SocialMediaAccount> GetSocialMediaAccountList(DbCommand command, string fromTableName, string condition, string orderBy, bool distinct = false)
        {
            var dataTable = new DataSetEAS.SocialMediaAccountsDataTable();
            // Selects only this table's columns (table.*) even when fromTableName is a join, so
            // the rows fit the typed accounts table. "DISTINCT " is prefixed when asked.
            command.CommandText = queryBuilder.CreateSelectQuery(new[] { (distinct ? "DISTINCT " : "") + tableName + ".*" }, fromTableName, condition, orderBy);
            using (DbDataAdapter adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(dataTable);
            }

            // Nullable columns are checked first because typed-row properties throw on DBNull. A
            // missing latitude, longitude or radius becomes null, and a missing creation time
            // becomes DateTime.MinValue, the same value CreateValueParameters turns back into
            // NULL.
            return dataTable.Select(row => new SocialMediaAccount(row.Id, row.UniqueIdentifier,
                row.IsLatitudeNull() ? (double?)null : row.Latitude, row.IsLongitudeNull() ? (double?)null : row.Longitude,
                row.IsRadiusNull() ? (double?)null : row.Radius, row.Description, row.CountryCode, row.LanguageCode,
                SocialMediaKindConvertor.ToEnum(row.Kind), row.PostInformation,
                row.IsCreationDateTimeNull() ? DateTime.MinValue : row.CreationDateTime, row.SocialMediaAppName, row.Edpr)).ToList();
        }

        private void CreateValueParameters(DbCommand command, SocialMediaAccount socialMediaAccount, string suffix)
        {
            // Each account field is keyed by its schema column, so parameter names follow column
            // names. For the Kind column and suffix "1" the name is '@' + its name + "1", holding
            // the converter's string. A CreationDateTime of DateTime.MinValue is written as NULL.
            var values = new Dictionary<DataColumn, object>
            {
                { _schema.UniqueIdentifierColumn, socialMediaAccount.UniqueIdentifier },
                { _schema.LatitudeColumn, socialMediaAccount.Latitude },
                { _schema.LongitudeColumn, socialMediaAccount.Longitude },
                { _schema.RadiusColumn, socialMediaAccount.Radius },
                { _schema.DescriptionColumn, socialMediaAccount.Description },
                { _schema.CountryCodeColumn, socialMediaAccount.CountryCode },
                { _schema.LanguageCodeColumn, socialMediaAccount.LanguageCode },
                { _schema.KindColumn, SocialMediaKindConvertor.ToString(socialMediaAccount.Kind) },
                { _schema.PostInformationColumn, socialMediaAccount.PostInformation },
                { _schema.CreationDateTimeColumn, socialMediaAccount.CreationDateTime == DateTime.MinValue ? (DateTime?)null : socialMediaAccount.CreationDateTime },
                { _schema.SocialMediaAppNameColumn, socialMediaAccount.SocialMediaAppName },
                { _schema.EdprColumn, socialMediaAccount.Edpr }
            };
            foreach (var value in values)
            {
                CreateParameter(command, value.Value, "@" + value.Key.ColumnName + suffix);
            }
        }

        #endregion
    }
}
