/*
 * Maintains a link table that pairs email settings ids with domain ids, using the inherited
 * queryBuilder and ADO.NET commands. Several methods create a connection and pass it to an
 * overload that takes a DbConnection, so a caller can run several steps on one connection, as
 * InsertIfNotExists does for its reads and inserts. On MsSql and MySql, inserts run one statement
 * per pair; on other database types they run one multi-row statement. Deletes and lookups bind
 * each id as an indexed parameter. The table carries a unique constraint on the id pair, added
 * either at creation or by the upgrade method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cylerio.CommonLibrary.Database;
using System.Data.Common;
using System.Data;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DAL.TableAdapters
{
    public class EmailSettings_DomainsTableAdapter : DataTableAdapter<DataSetEAS.KP_EmailSettings_DomainsDataTable>
    {
        /// <summary>
        /// Column names read from the typed link table. The indexed parameter names below are built
        /// as "@" plus one of these names plus an index.
        /// </summary>
        public readonly string EmailSettingsIdColumnName;
        public readonly string DomainIdColumnName;

        public EmailSettings_DomainsTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            var smartphoneEmailSettingsTable = new DataSetEAS.KP_EmailSettings_DomainsDataTable();
            this.EmailSettingsIdColumnName = smartphoneEmailSettingsTable.EmailSettingsIdColumn.ColumnName;
            this.DomainIdColumnName = smartphoneEmailSettingsTable.DomainIdColumn.ColumnName;
            this.KeepConnectionOpen = true;
        }

        #region Insert

        /// <summary>
        /// Inserts every pairing of the two lists on a new connection; the overloads below explain
        /// how the returned count is formed.
        /// </summary>
        public int Insert(List<int> emailSettingsIdList, List<int> domainIdList)
        {
            using (DbConnection connection = this.CreateNewConnection(true))
            {
                return this.Insert(emailSettingsIdList, domainIdList, connection);
            }
        }

        /// <summary>
        /// Loops over the domain ids and inserts all email settings ids for each one, summing the
        /// affected counts. For example, domains [1, 2] and settings [5, 6, 7] give six pairs; on
        /// the MsSql/MySql path each single-row insert adds 1, for a total of 6. An empty
        /// domainIdList returns 0 without any query.
        /// </summary>
        public int Insert(List<int> emailSettingsIdList, List<int> domainIdList, DbConnection dbConnection)
        {
            int insertCount = 0;

            foreach (int SmartphoneId in domainIdList)
            {
                insertCount += this.Insert(emailSettingsIdList, SmartphoneId, dbConnection);
            }

            return insertCount;
        }

        public int Insert(List<int> emailSettingsIdList, int domainId, DbConnection dbConnection)
        {
            // MsSql and MySql get one single-row parameterized insert per email settings id, each
            // on its own command. Other database types take the else branch and send all pairs in
            // one statement.
            if (this.databaseType == DatabaseType.MsSql || this.databaseType == DatabaseType.MySql)
            {
                int rowsAffected = 0;

                foreach (int emailSettingsId in emailSettingsIdList)
                {
                    var cmd = dbConnection.CreateCommand();
                    // Parameter names here are just "@" plus the column name with no index, so
                    // each command carries exactly one pair.
                    var query = this.queryBuilder.CreateInsertQueryWithParameters(EmailSettings_DomainsTableAdapter.tableName,
                         new[]{ EmailSettingsIdColumnName, DomainIdColumnName });

                    cmd.CommandText = query;
                    CreateParameter(cmd, emailSettingsId, "@" + this.EmailSettingsIdColumnName);
                    CreateParameter(cmd, domainId, "@" + this.DomainIdColumnName);

                    rowsAffected += cmd.ExecuteNonQuery();
                }

                return rowsAffected;
            }
            else
            {
                // An empty emailSettingsIdList returns 0 without touching the database, as the two
                // loop paths above do.
                if (emailSettingsIdList.Count == 0)
                {
                    return 0;
                }

                var cmd = dbConnection.CreateCommand();
                // Asks the builder for a multi-row insert with emailSettingsIdList.Count value
                // rows. The column order here is domain id then email settings id, the reverse of
                // the branch above.
                var query = this.queryBuilder.CreateInsertQueryWithParameters(EmailSettings_DomainsTableAdapter.tableName,
                     new[]{ DomainIdColumnName, EmailSettingsIdColumnName }, emailSettingsIdList.Count, true);

                cmd.CommandText = query;

                // Each row i gets @<DomainIdColumnName>i and @<EmailSettingsIdColumnName>i. For
                // example, settings [7, 9] for domain 3 bind domain0 = 3, settings0 = 7, domain1 =
                // 3 and settings1 = 9, and the single ExecuteNonQuery reports the rows inserted.
                for (int i = 0; i < emailSettingsIdList.Count; i++)
                {
                    int SmartphoneId = emailSettingsIdList[i];
                    CreateParameter(cmd, domainId, "@" + this.DomainIdColumnName + i.ToString());
                    CreateParameter(cmd, SmartphoneId, "@" + this.EmailSettingsIdColumnName + i.ToString());
                }

                return cmd.ExecuteNonQuery();
            }


        }

        /// <summary>
        /// Treats each id in smartphoneIdList as a domain id. For each one it reads the email
        /// settings ids already linked to it and inserts only those ids from groupIdList that are
        /// missing, all on one connection, then returns how many rows were added. For example,
        /// domain 4 already linked to [1, 2] with groupIdList [2, 3] inserts only the pair (3, 4)
        /// and adds 1 to the count.
        /// </summary>
        public int InsertIfNotExists(List<int> smartphoneIdList, List<int> groupIdList)
        {
            int count = 0;

            using (DbConnection connection = this.CreateNewConnection(true))
            {
                foreach (int smartphoneId in smartphoneIdList)
                {
                    var domainGroupId = this.GetDomainEmailSettingsIdListByDomainId(smartphoneId, connection);

                    foreach (int groupId in groupIdList)
                    {
                        if (!domainGroupId.Contains(groupId))
                        {
                            count += this.Insert(new List<int>() { groupId }, smartphoneId, connection);
                        }
                    }
                }
            }

            return count;
        }

        #endregion

        #region Delete

        /// <summary>
        /// Deletes every link row whose email settings id is in the list and returns the affected
        /// count; a null or empty list returns 0 without a query. The string array passed to the
        /// builder carries only a count, since its elements are null. The loop then binds the
        /// values as @&lt;column&gt;0, @&lt;column&gt;1 and so on, and these names must match the
        /// builder's placeholders.
        /// </summary>
        public int DeleteByEmailSettingsId(List<int> emailSettingsIdList)
        {
            if (emailSettingsIdList == null || emailSettingsIdList.Count < 1)
            {
                return 0;
            }

            using (DbConnection connection = this.CreateNewConnection(true))
            {
                var cmd = connection.CreateCommand();


                var deleteCondition = this.queryBuilder.CreateConditionWithInWithParameters(this.EmailSettingsIdColumnName, new string[emailSettingsIdList.Count], false, true);
                var deleteQuery = this.queryBuilder.CreateDeleteQuery(DataTableAdapter<DataSetEAS.KP_EmailSettings_DomainsDataTable>.tableName, deleteCondition);
                cmd.CommandText = deleteQuery;

                int index = 0;
                foreach (int emailSettingsId in emailSettingsIdList)
                {
                    // The parameter from CreateParameter(columnName) is renamed with the index
                    // suffix and given the id. The index must advance in step with the placeholder
                    // order.
                    var parameter = this.CreateParameter(this.EmailSettingsIdColumnName);
                    parameter.ParameterName = "@" + EmailSettingsIdColumnName + index.ToString();
                    parameter.Value = emailSettingsId;
                    cmd.Parameters.Add(parameter);

                    index++;
                }

                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Works like DeleteByEmailSettingsId but filters on the domain id column, so every link
        /// for the given domains is removed.
        /// </summary>
        public int DeleteByDomainId(List<int> domainIdList)
        {
            if (domainIdList == null || domainIdList.Count < 1)
            {
                return 0;
            }

            using (DbConnection connection = this.CreateNewConnection(true))
            {
                var cmd = connection.CreateCommand();


                var deleteCondition = this.queryBuilder.CreateConditionWithInWithParameters(this.DomainIdColumnName, new string[domainIdList.Count], false, true);
                var deleteQuery = this.queryBuilder.CreateDeleteQuery(DataTableAdapter<DataSetEAS.KP_EmailSettings_DomainsDataTable>.tableName, deleteCondition);
                cmd.CommandText = deleteQuery;

                int index = 0;
                foreach (int domainId in domainIdList)
                {
                    var parameter = this.CreateParameter(this.DomainIdColumnName);
                    parameter.ParameterName = "@" + DomainIdColumnName + index.ToString();
                    parameter.Value = domainId;
                    cmd.Parameters.Add(parameter);

                    index++;
                }

                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes the links between one domain id (smartphoneId) and the email settings ids in
        /// groupIdList, on a new connection. The overload repeats the empty check so it can also be
        /// called directly.
        /// </summary>
        public int RemoveSmartphoneFromGroups(int smartphoneId, List<int> groupIdList)
        {
            if (groupIdList == null || groupIdList.Count < 1)
            {
                return 0;
            }

            using (DbConnection connection = this.CreateNewConnection(true))
            {
                return this.RemoveSmartphoneFromGroups(smartphoneId, groupIdList, connection);
            }
        }

        /// <summary>
        /// The delete condition combines two parts: an IN over the email settings id column, with
        /// one indexed parameter per group id, and an equality on the domain id column bound to the
        /// unsuffixed @&lt;DomainIdColumnName&gt;. For example, smartphoneId 4 with groupIdList [1,
        /// 3] binds settings0 = 1, settings1 = 3 and domain = 4, removing at most the pairs (1, 4)
        /// and (3, 4).
        /// </summary>
        public int RemoveSmartphoneFromGroups(int smartphoneId, List<int> groupIdList, DbConnection dbConnection)
        {
            if (groupIdList == null || groupIdList.Count < 1)
            {
                return 0;
            }

            var cmd = dbConnection.CreateCommand();

            var conditionWithIn = this.queryBuilder.CreateConditionWithInWithParameters(this.EmailSettingsIdColumnName, new string[groupIdList.Count], false, true);
            var conditionWithAnd = this.queryBuilder.CreateEqualsConditionWithParameter(this.DomainIdColumnName, null, false, false);
            var fullCondition = this.queryBuilder.CombineConditions(new List<string>() { conditionWithIn, conditionWithAnd }, true);

            var deleteQuery = this.queryBuilder.CreateDeleteQuery(DataTableAdapter<DataSetEAS.KP_EmailSettings_DomainsDataTable>.tableName, fullCondition);

            cmd.CommandText = deleteQuery;
            int count = 0;
            foreach (int groupId in groupIdList)
            {
                CreateParameter(cmd, groupId, "@" + this.EmailSettingsIdColumnName + count.ToString());
                count++;
            }
            CreateParameter(cmd, smartphoneId, "@" + this.DomainIdColumnName);

            return cmd.ExecuteNonQuery();
        }


        /// <summary>
        /// Mirrors the overload above with the roles swapped: an IN over the domain ids from
        /// smartphoneIdList and an equality on the email settings id column, bound to groupId.
        /// </summary>
        public int RemoveSmartphoneFromGroups(List<int> smartphoneIdList, int groupId)
        {
            if (smartphoneIdList == null || smartphoneIdList.Count < 1)
            {
                return 0;
            }

            using (DbConnection connection = this.CreateNewConnection(true))
            {
                var cmd = connection.CreateCommand();

                var conditionWithIn = this.queryBuilder.CreateConditionWithInWithParameters(this.DomainIdColumnName, new string[smartphoneIdList.Count], false, true);
                var conditionWithAnd = this.queryBuilder.CreateEqualsConditionWithParameter(this.EmailSettingsIdColumnName, null, false, false);
                var fullCondition = this.queryBuilder.CombineConditions(new List<string>() { conditionWithIn, conditionWithAnd }, true);

                var deleteQuery = this.queryBuilder.CreateDeleteQuery(DataTableAdapter<DataSetEAS.KP_EmailSettings_DomainsDataTable>.tableName, fullCondition);

                cmd.CommandText = deleteQuery;


                int count = 0;
                foreach (int smartphoneId in smartphoneIdList)
                {
                    CreateParameter(cmd, smartphoneId, "@" + this.DomainIdColumnName + count.ToString());
                    count++;
                }
                CreateParameter(cmd, groupId, "@" + this.EmailSettingsIdColumnName);


                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes the link row that matches both ids; where the unique pair constraint is in
        /// place, that is at most one row. Note the pairing: smartphoneId is bound to the domain id
        /// parameter and groupId to the email settings id parameter.
        /// </summary>
        public virtual int DeleteQuery(int? groupId, int? smartphoneId)
        {
            using (DbConnection connection = this.CreateNewConnection(true))
            {
                DbCommand cmd = connection.CreateCommand();

                var conditionWithAnd = this.queryBuilder.CreateEqualsConditionWithParameter(this.DomainIdColumnName, null);
                var conditionWithAnd2 = this.queryBuilder.CreateEqualsConditionWithParameter(this.EmailSettingsIdColumnName, null);

                var fullCondition = this.queryBuilder.CombineConditions(new List<string>() { conditionWithAnd, conditionWithAnd2 }, true);

                var deleteQuery = this.queryBuilder.CreateDeleteQuery(DataTableAdapter<DataSetEAS.KP_EmailSettings_DomainsDataTable>.tableName, fullCondition);

                cmd.CommandText = deleteQuery;

                CreateParameter(cmd, smartphoneId, "@" + this.DomainIdColumnName);
                CreateParameter(cmd, groupId, "@" + this.EmailSettingsIdColumnName);

                return cmd.ExecuteNonQuery();
            }
        }

        #endregion

        #region Get

        /// <summary>
        /// Runs the lookup below on a new connection.
        /// </summary>
        public List<int> GetDomainEmailSettingsIdListByDomainId(int domainId)
        {
            using (DbConnection connection = this.CreateNewConnection(true))
            {
                return this.GetDomainEmailSettingsIdListByDomainId(domainId, connection);
            }
        }

        /// <summary>
        /// Returns the email settings ids linked to domainId in ascending order, as set by the
        /// ORDER BY; a domain with no links yields an empty list. The WHERE text is written by hand
        /// with the @&lt;DomainIdColumnName&gt; parameter. Each value is read from the first
        /// selected column, so the select list must keep the email settings id first.
        /// </summary>
        public List<int> GetDomainEmailSettingsIdListByDomainId(int domainId, DbConnection dbConnection)
        {
            DataTable table = new DataTable();
            List<int> groupIdList = new List<int>();

            DbCommand command = dbConnection.CreateCommand();

            string condition = string.Format("WHERE {0}=@{0}", DomainIdColumnName);
            string query = this.queryBuilder.CreateSelectQuery(
                     new string[] { 
                        EmailSettingsIdColumnName},
                     DataTableAdapter<DataSetEAS.KP_EmailSettings_DomainsDataTable>.tableName, condition,
                     "ORDER BY " + EmailSettingsIdColumnName);

            command.CommandText = query;

            CreateParameter(command, domainId, "@" + DomainIdColumnName);

            using (DbDataAdapter dataAdapter = this.CreateDataAdapter())
            {
                dataAdapter.SelectCommand = command;
                dataAdapter.Fill(table);
            }

            groupIdList.AddRange(table.Rows.Cast<DataRow>().Select(row => (int)row[0]));

            return groupIdList;
        }

        /// <summary>
        /// Returns the ids from smartphoneIds that have no row in the link table as a domain id,
        /// keeping input order; for example, [4, 5, 6] with rows only for domain 5 returns [4, 6].
        /// Each returned row removes one occurrence, so an input of [5, 5] with one link for domain
        /// 5 returns [5]. A null list throws at the copy before any query runs.
        /// </summary>
        public List<int> GetNotExistingIdList(List<int> smartphoneIds)
        {
            System.Data.DataTable table = new System.Data.DataTable();
            List<int> currentIdList = new List<int>(smartphoneIds);

            using (DbConnection connection = this.CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                var conditionId = this.queryBuilder.CreateConditionWithInWithParameters(this.DomainIdColumnName, new string[smartphoneIds.Count], false, true);
                var query = this.queryBuilder.CreateSelectQuery(new string[] { this.DomainIdColumnName }, DataTableAdapter<DataSetEAS.KP_EmailSettings_DomainsDataTable>.tableName, conditionId, "ORDER BY " + DomainIdColumnName);
                command.CommandText = query;

                for (int i = 0; i < smartphoneIds.Count; i++)
                {
                    CreateParameter(command, smartphoneIds[i], "@" + DomainIdColumnName + i.ToString());
                }


                using (DbDataAdapter dataAdapter = this.CreateDataAdapter())
                {
                    dataAdapter.SelectCommand = command;
                    dataAdapter.Fill(table);
                }
            }

            foreach (DataRow row in table.Rows)
            {
                int smartphoneId = (int)row[0];
                currentIdList.Remove(smartphoneId);
            }

            return currentIdList;
        }

        /// <summary>
        /// Groups link rows by domain id into a dictionary of email settings id lists, on the
        /// caller's connection. When domainIdList is null or empty, no IN condition or parameters
        /// are added and the builder gets a null condition. For example, rows (domain 2, settings
        /// 10), (2, 11) and (3, 10) give {2: [10, 11], 3: [10]}, and domains without links are
        /// absent.
        /// </summary>
        public Dictionary<int, List<int>> GetEmailSettingsIdListByDomainIdList(List<int> domainIdList, DbConnection dbConnection)
        {
            var table = new DataSetEAS.KP_EmailSettings_DomainsDataTable();

            DbCommand command = dbConnection.CreateCommand();

            string conditionId = null;

            if (domainIdList != null && domainIdList.Count > 0)
            {
                conditionId = this.queryBuilder.CreateConditionWithInWithParameters(this.DomainIdColumnName, new string[domainIdList.Count], false, true);
                // Binds one parameter per domain id for the IN placeholders built on the line
                // above.
                this.CreateParameterList(domainIdList, command, this.DomainIdColumnName);
            }

            var query = this.queryBuilder.CreateSelectQuery(null, DataTableAdapter<DataSetEAS.KP_EmailSettings_DomainsDataTable>.tableName, conditionId, "ORDER BY " + DomainIdColumnName);
            command.CommandText = query;

            using (DbDataAdapter dataAdapter = this.CreateDataAdapter())
            {
                dataAdapter.SelectCommand = command;
                dataAdapter.Fill(table);
            }

            var dict = new Dictionary<int, List<int>>();

            foreach (DataSetEAS.KP_EmailSettings_DomainsRow row in table.Rows)
            {
                int domainId = row.DomainId;

                if (!dict.ContainsKey(domainId))
                {
                    var groupIdList = new List<int>();
                    dict.Add(domainId, groupIdList);
                }

                dict[domainId].Add(row.EmailSettingsId);
            }

            return dict;
        }
        #endregion

        #region Creation
        /// <summary>
        /// Creates the link table with a UNIQUE constraint on the (email settings id, domain id)
        /// pair, so the database rejects an insert of a pair that already exists.
        /// </summary>
        public override bool CreateTable(System.Data.Common.DbConnection dbConnection)
        {
            var constraint = string.Format("CONSTRAINT UC_EmailSettingsId_DomainId UNIQUE ({0}, {1})", EmailSettingsIdColumnName, DomainIdColumnName);

            return base.CreateTable(new string[] { constraint }, dbConnection);
        }

        /// <summary>
        /// Adds the same unique constraint to an existing table with ALTER TABLE. Any exception,
        /// for example when rows already hold duplicate pairs or the constraint already exists, is
        /// logged and false is returned; true means the statement ran.
        /// </summary>
        public bool UpgradeTableTo3_22_0_0(DbConnection dbConnection)
        {
            try
            {
                DbCommand cmd = dbConnection.CreateCommand();
                cmd.CommandText = string.Format("ALTER TABLE {0} ADD CONSTRAINT UC_EmailSettingsId_DomainId UNIQUE ({1}, {2})", EmailSettings_DomainsTableAdapter.tableName, EmailSettingsIdColumnName, DomainIdColumnName);
                cmd.ExecuteNonQuery();

                return true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }
        #endregion
    }
}
