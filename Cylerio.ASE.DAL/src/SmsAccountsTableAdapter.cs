/*
 * Maps SmsAccount objects to and from rows of the SMS accounts table using parameterized SQL from
 * the inherited query builder. Column names are read once in the constructor from a typed table.
 * Inserts and full updates share CreateValueParameters, whose parameter names are "@" plus the
 * column name. Every read ends in the private GetSmsAccounts, which selects the account columns
 * ordered by name, fills a typed table and turns each row into an SmsAccount, turning nullable
 * alias and domain columns into null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DAL.TableAdapters
{
    /// <summary>
    /// Reads and writes the SmsAccounts table: one row per SMS gateway account. The account's
    /// sender is stored in the Sender column, since FROM is a reserved word.
    /// </summary>
    public class SmsAccountsTableAdapter : DataTableAdapter<DataSetEAS.SmsAccountsDataTable>
    {
        private readonly string _idColumnName;
        private readonly string _nameColumnName;
        private readonly string _aliasColumnName;
        private readonly string _providerColumnName;
        private readonly string _parametersColumnName;
        private readonly string _userNameColumnName;
        private readonly string _passwordColumnName;
        private readonly string _senderColumnName;
        private readonly string _maximumNumberOfSmsColumnName;
        private readonly string _domainIdColumnName;
        /// <summary>
        /// Every column except Id, so inserts let the database assign the Id and full updates use
        /// it only in the WHERE condition.
        /// </summary>
        private readonly string[] _valueColumnNames;

        public SmsAccountsTableAdapter(DatabaseType databaseType) : base(databaseType)
        {
            // A throwaway typed table used only to read column names.
            var dataTable = new DataSetEAS.SmsAccountsDataTable();
            _idColumnName = dataTable.IdColumn.ColumnName;
            _nameColumnName = dataTable.NameColumn.ColumnName;
            _aliasColumnName = dataTable.AliasColumn.ColumnName;
            _providerColumnName = dataTable.ProviderColumn.ColumnName;
            _parametersColumnName = dataTable.ParametersColumn.ColumnName;
            _userNameColumnName = dataTable.UserNameColumn.ColumnName;
            _passwordColumnName = dataTable.PasswordColumn.ColumnName;
            _senderColumnName = dataTable.SenderColumn.ColumnName;
            _maximumNumberOfSmsColumnName = dataTable.MaximumNumberOfSmsColumn.ColumnName;
            _domainIdColumnName = dataTable.DomainIdColumn.ColumnName;
            _valueColumnNames = new[] { _nameColumnName, _aliasColumnName, _providerColumnName, _parametersColumnName, _userNameColumnName,
                _passwordColumnName, _senderColumnName, _maximumNumberOfSmsColumnName, _domainIdColumnName };

            KeepConnectionOpen = true;
        }

        public int? InsertAndReturnId(DbConnection connection, SmsAccount smsAccount)
        {
            DbCommand command = connection.CreateCommand();
            // No suffix is needed because only one row is inserted per call.
            command.CommandText = queryBuilder.CreateInsertQueryWithParameters(tableName, _valueColumnNames);
            CreateValueParameters(command, smsAccount);

            // Runs the command through the inherited overload, which returns the new row's id as
            // an int?.
            return InsertAndReturnId(command, connection);
        }

        /// <summary>
        /// Overwrites every stored field of the account with the given Id.
        /// </summary>
        public int UpdateQuery(DbConnection connection, SmsAccount smsAccount)
        {
            DbCommand command = connection.CreateCommand();
            string condition = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName);
            command.CommandText = queryBuilder.CreateUpdateQueryWithParameters(tableName, _valueColumnNames, condition);
            CreateValueParameters(command, smsAccount);
            // The Id is bound only for the WHERE condition; it is not in the SET list.
            CreateParameter(command, smsAccount.Id, "@" + _idColumnName);

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Writes only the account's DomainId.
        /// </summary>
        public int UpdateDomainIdQuery(DbConnection connection, SmsAccount smsAccount)
        {
            DbCommand command = connection.CreateCommand();
            string condition = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName);
            command.CommandText = queryBuilder.CreateUpdateQueryWithParameters(tableName, new[] { _domainIdColumnName }, condition);
            // Other stored fields stay as they are; only the DomainId parameter and the Id
            // condition are bound.
            CreateParameter(command, smsAccount.DomainId, "@" + _domainIdColumnName);
            CreateParameter(command, smsAccount.Id, "@" + _idColumnName);

            return command.ExecuteNonQuery();
        }

        public int DeleteQuery(DbConnection connection, List<int> idList)
        {
            // An empty or null list returns 0 without querying, because an IN condition needs at
            // least one value.
            if (idList == null || idList.Count == 0)
            {
                return 0;
            }

            DbCommand command = connection.CreateCommand();
            string condition = queryBuilder.CreateConditionWithInWithParameters(_idColumnName, idList.Count);
            CreateParameterList(idList, command, _idColumnName);
            command.CommandText = queryBuilder.CreateDeleteQuery(tableName, condition);

            return command.ExecuteNonQuery();
        }

        public int DeleteQuery(DbConnection connection, string name)
        {
            DbCommand command = connection.CreateCommand();
            // Matches on Name, so every account with that name is deleted and the result counts
            // them all.
            string condition = queryBuilder.CreateEqualsConditionWithParameter(_nameColumnName);
            CreateParameter(command, name, "@" + _nameColumnName);
            command.CommandText = queryBuilder.CreateDeleteQuery(tableName, condition);

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// The accounts with the given ids; a null or empty list gives every account.
        /// </summary>
        public List<SmsAccount> GetSmsAccounts(DbConnection connection, IList<int> idList)
        {
            DbCommand command = connection.CreateCommand();
            // Stays null when no ids are given. GetSmsAccounts then runs without a condition and
            // returns every account.
            string condition = null;
            if (idList != null && idList.Count > 0)
            {
                condition = queryBuilder.CreateConditionWithInWithParameters(_idColumnName, idList.Count);
                CreateParameterList(idList, command, _idColumnName);
            }

            return GetSmsAccounts(command, tableName, condition);
        }

        public List<SmsAccount> GetSmsAccountsByAlias(DbConnection connection, IList<int> aliases)
        {
            // Unlike GetSmsAccounts, an empty list here returns no accounts rather than all of
            // them.
            if (aliases == null || aliases.Count == 0)
            {
                return new List<SmsAccount>();
            }

            DbCommand command = connection.CreateCommand();
            string condition = queryBuilder.CreateConditionWithInWithParameters(_aliasColumnName, aliases.Count);
            CreateParameterList(aliases, command, _aliasColumnName);

            return GetSmsAccounts(command, tableName, condition);
        }

        /// <summary>
        /// The accounts of the domain that the message server knows by msDomainId.
        /// </summary>
        public List<SmsAccount> GetSmsAccountsByMsDomainId(DbConnection connection, int msDomainId)
        {
            DbCommand command = connection.CreateCommand();
            string domainsTableName = DataTableAdapter<DataSetEAS.DomainsDataTable>.tableName;
            // Inner join, so an account with a null DomainId never matches any domain and is not
            // returned.
            string join = string.Format("{0} INNER JOIN {1} ON {0}.{2} = {1}.Id", tableName, domainsTableName, _domainIdColumnName);
            // Filters on the domain's message-server id, not on the account's own DomainId.
            string condition = queryBuilder.CreateEqualsConditionWithParameter(domainsTableName + ".MsgServerDomainId", "@MsgServerDomainId");
            CreateParameter(command, msDomainId, "@MsgServerDomainId");

            return GetSmsAccounts(command, join, condition);
        }

        public List<SmsAccount> GetSmsAccountsByName(DbConnection connection, string name)
        {
            DbCommand command = connection.CreateCommand();
            string condition = queryBuilder.CreateEqualsConditionWithParameter(_nameColumnName);
            CreateParameter(command, name, "@" + _nameColumnName);

            // Returns every account with that exact name, in name order.
            return GetSmsAccounts(command, tableName, condition);
        }

        /// <summary>
        /// The id of the account with that name, or -1 when there is none.
        /// </summary>
        public int GetSmsAccountIdByName(DbConnection connection, string name)
        {
            var smsAccount = GetSmsAccountsByName(connection, name).FirstOrDefault();
            // If several accounts share the name, the first row returned is used.
            return smsAccount?.Id ?? -1;
        }

        /// <summary>
        /// CreateTables makes this table in its current form before the upgrade steps run, so
        /// nothing is left to change here.
        /// </summary>
        public bool UpgradeTableTo3_1_0_0()
        {
            return true;
        }

        /// <summary>
        /// On MS SQL the parameters column becomes varchar(max), as the other tables' long texts.
        /// </summary>
        public bool UpgradeTableTo3_13_0_0(DbConnection dbConnection)
        {
            try
            {
                // Only MS SQL gets the ALTER. Other database types keep the column as it is and
                // still report success.
                if (databaseType == DatabaseType.MsSql)
                {
                    DbCommand command = dbConnection.CreateCommand();
                    command.CommandText = string.Format("ALTER TABLE {0} ALTER COLUMN {1} varchar(max)", tableName, _parametersColumnName);
                    command.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception ex)
            {
                // A failed ALTER is logged and the method returns false instead of throwing.
                Logger.LogException(ex);
            }

            return false;
        }

        private void CreateValueParameters(DbCommand command, SmsAccount smsAccount)
        {
            CreateParameter(command, smsAccount.Name, "@" + _nameColumnName);
            CreateParameter(command, smsAccount.Alias, "@" + _aliasColumnName);
            // The provider is stored as its integer enum value, and GetSmsAccounts casts it back
            // to ProviderType.
            CreateParameter(command, (int)smsAccount.Provider, "@" + _providerColumnName);
            CreateParameter(command, smsAccount.Parameters, "@" + _parametersColumnName);
            CreateParameter(command, smsAccount.UserName, "@" + _userNameColumnName);
            CreateParameter(command, smsAccount.Password, "@" + _passwordColumnName);
            // The model's From value is written to the Sender column.
            CreateParameter(command, smsAccount.From, "@" + _senderColumnName);
            CreateParameter(command, smsAccount.MaximumNumberOfSms, "@" + _maximumNumberOfSmsColumnName);
            CreateParameter(command, smsAccount.DomainId, "@" + _domainIdColumnName);
        }

        private List<SmsAccount> GetSmsAccounts(DbCommand command, string fromTableName, string condition)
        {
            var dataTable = new DataSetEAS.SmsAccountsDataTable();
            // Every read is ordered by account name.
            string orderBy = " ORDER BY " + tableName + "." + _nameColumnName;
            command.CommandText = queryBuilder.CreateSelectQuery(new[] { tableName + ".*" }, fromTableName, condition, orderBy);
            using (DbDataAdapter adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(dataTable);
            }

            // Alias and DomainId are checked for null before they are read, so a NULL in either
            // column becomes null in the model.
            return dataTable.Select(row => new SmsAccount(row.Id, row.Name, (ProviderType)row.Provider, row.Parameters, row.UserName,
                row.Password, row.Sender, row.MaximumNumberOfSms, row.IsAliasNull() ? (int?)null : row.Alias,
                row.IsDomainIdNull() ? (int?)null : row.DomainId)).ToList();
        }
    }
}
