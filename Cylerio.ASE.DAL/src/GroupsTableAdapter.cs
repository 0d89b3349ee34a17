/*
 * Reads and writes rows of the groups table and turns them into Group objects, each carrying the
 * sites and message server sites it is linked to. Column names are taken once from the typed
 * dataset schema and reused to build SQL through the inherited query builder, with most values
 * bound as command parameters. Every group-returning query joins the groups table to its site
 * links, sites and domain, sorts so that rows of one group are adjacent, fills a DataTable and
 * hands it to CreateGroupList. CreateGroupList merges adjacent rows and calls CreateGroup once per
 * new group, and CreateGroup runs GetOutputCount on the same connection. Public methods either
 * open and dispose their own connection or use one the caller passes in, and the file also holds
 * table creation and upgrade steps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DAL.TableAdapters
{
    /// <summary>
    /// tableName, queryBuilder, databaseType and the CreateNewConnection, CreateParameter and
    /// CreateDataAdapter helpers are not declared here, so they come from the DataTableAdapter base
    /// class.
    /// </summary>
    public class GroupsTableAdapter : DataTableAdapter<DataSetEAS.GroupsDataTable>
    {
        #region Constructors

        /// <summary>
        /// Builds a throwaway typed GroupsDataTable only to read its column names. SQL built here
        /// then uses the same names as the dataset schema, and changing a column in the schema
        /// changes every query below.
        /// </summary>
        public GroupsTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            DataSetEAS.GroupsDataTable dataTable = new DataSetEAS.GroupsDataTable();
            this.IdColumnName = dataTable.IDColumn.ColumnName;
            this.GroupNameColumnName = dataTable.GroupNameColumn.ColumnName;
            this.DescriptionColumnName = dataTable.DescriptionColumn.ColumnName;
            this.AliasColumnName = dataTable.AliasColumn.ColumnName;
            this.DomainIdColumnName = dataTable.DomainIdColumn.ColumnName;
            this.ProgramTypeColumnName = dataTable.ProgramTypeColumn.ColumnName;

            this.KeepConnectionOpen = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// These names are set only in the constructor. They serve both as SQL identifiers and,
        /// with an "@" prefix, as parameter names, so a parameter name always equals "@" followed
        /// by its column name.
        /// </summary>
        public readonly string IdColumnName;
        public readonly string GroupNameColumnName;
        public readonly string DescriptionColumnName;
        public readonly string AliasColumnName;
        public readonly string DomainIdColumnName;
        public readonly string ProgramTypeColumnName;

        #endregion

        #region Methods

        /// <summary>
        /// Inserts one group and returns the id the base overload reports for the new row. The ID
        /// column is not among the inserted columns. Each parameter is named "@" plus its column
        /// name, so the names must match the placeholders the query builder writes for the five
        /// columns listed on the next line. The program type is stored as the string produced by
        /// ProgramTypeConvertor.
        /// </summary>
        public int? InsertAndReturnId(string groupName, string description, int? alias, int? domainId, ProgramType programType)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                string query = this.queryBuilder.CreateInsertQueryWithParameters(tableName, GroupNameColumnName, DescriptionColumnName, AliasColumnName, DomainIdColumnName, ProgramTypeColumnName);
                command.CommandText = query;
                CreateParameter(command, groupName, "@" + GroupNameColumnName);
                CreateParameter(command, description, "@" + DescriptionColumnName);
                CreateParameter(command, alias, "@" + AliasColumnName);
                CreateParameter(command, domainId, "@" + DomainIdColumnName);
                CreateParameter(command, ProgramTypeConvertor.ToString(programType), "@" + ProgramTypeColumnName);
                // Calls the inherited overload that takes the prepared command and connection. The
                // result is nullable, so callers must handle a missing id.
                int? id = InsertAndReturnId (command, connection);
                return id;
            }
        }

        /// <summary>
        /// Deletes every group whose id is in idList and returns the number of affected rows. The
        /// ids are boxed to object only because CreateConditionWithIn takes an object array. Unlike
        /// the select methods, the ids go into the SQL text and are not bound as parameters.
        /// </summary>
        public int DeleteQuery(IList<int> idList)
        {
            using(DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                List<object> idObjectList = new List<object>(idList.Cast<object>());
                // The resulting condition has the form "ID IN (...)" over the given ids, and the
                // delete query built on the next line uses it as its filter.
                string whereCondition = this.queryBuilder.CreateConditionWithIn(IdColumnName, idObjectList.ToArray(), false, true);
                string query = queryBuilder.CreateDeleteQuery(tableName, whereCondition);
                command.CommandText = query;
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Opens a dedicated connection, delegates to the overload below and disposes the
        /// connection when it returns.
        /// </summary>
        public int UpdateQuery(Group group)
        {
            
            using (DbConnection connection = CreateNewConnection(true))
            {
                return UpdateQuery(group, connection);
            }
        }

        /// <summary>
        /// Overwrites name, description, alias, domain id and program type of the row whose id
        /// equals group.Id, and returns the affected row count. The count is 0 when no row has that
        /// id. The id goes into the condition text, while the five column values are bound as
        /// "@"-prefixed parameters.
        /// </summary>
        public int UpdateQuery(Group group, DbConnection connection)
        {
            DbCommand command = connection.CreateCommand();
            string condition = this.queryBuilder.CreateEqualsCondition(IdColumnName, group.Id);
            string query = this.queryBuilder.CreateUpdateQueryWithParameters(tableName,
                new[]
                {
                    new KeyValuePair<string, string>(GroupNameColumnName, null),
                    new KeyValuePair<string, string>(DescriptionColumnName, null),
                    new KeyValuePair<string, string>(AliasColumnName, null),
                    new KeyValuePair<string, string>(DomainIdColumnName, null),
                    new KeyValuePair<string, string>(ProgramTypeColumnName, null)
                },
                condition);
            CreateParameter(command, group.Name, "@" + GroupNameColumnName);
            CreateParameter(command, group.Description, "@" + DescriptionColumnName);
            CreateParameter(command, group.Alias, "@" + AliasColumnName);
            CreateParameter(command, group.DomainId, "@" + DomainIdColumnName);
            CreateParameter(command, ProgramTypeConvertor.ToString(group.ProgramType), "@" + ProgramTypeColumnName);

            // CommandText is assigned after the parameters are added. That order works because
            // ADO.NET binds parameters by name only when the command executes.
            command.CommandText = query;
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Looks up the group id for an alias. groupId stays -1 when no row matches, and also when
        /// reading the value throws; that exception is logged, not rethrown. Outside SQL Server the
        /// table has a unique constraint on the alias (see CreateTable), so at most one row is
        /// expected there. In every case only the first row is read.
        /// </summary>
        public void GetGroupId(int alias, out int groupId)
        {
            groupId = -1;
            string whereCondition = queryBuilder.CreateEqualsCondition(AliasColumnName, alias);
            string query = queryBuilder.CreateSelectQuery(new string[] { IdColumnName }, tableName, whereCondition);
            DataTable table = new DataTable();

            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                command.CommandText = query;

                using (DbDataAdapter adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(table);
                }

                if (table.Rows.Count > 0)
                {
                    try
                    {
                        DataRow row = table.Rows[0];
                        // Column 0 is the ID column, the only column the query selects.
                        groupId = ((int)row[0]);
                    }
                    catch (Exception exception)
                    {
                        Logger.LogException(exception);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the ids of all groups. The result is null, not an empty list, when the table has
        /// no rows, so callers must check for null.
        /// </summary>
        public List<int> GetGroupIds()
        {
            List<int> result = null;
            string query = queryBuilder.CreateSelectQuery(new[] { IdColumnName }, tableName);
            DataTable table = new DataTable();

            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                command.CommandText = query;

                using (DbDataAdapter adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(table);
                }

                if (table.Rows != null && table.Rows.Count > 0)
                {
                    result = table.Rows.Cast<DataRow>().Select(row => ((int) row[IdColumnName])).ToList();
                }
            }

            return result;
        }

        /// <summary>
        /// Counts the email, SMS, smartphone and social media account links of one group in a
        /// single round trip. The four COUNT(*) selects are joined with UNION ALL, and the code
        /// reads them by row index in that order: row 0 email, row 1 SMS, row 2 smartphone, row 3
        /// social media accounts. All four outputs start at 0. The caller owns the connection and
        /// this method does not close it. DbDataAdapter.Fill opens a closed connection and closes
        /// it again afterwards.
        /// </summary>
        public void GetOutputCount(int groupId, DbConnection connection, out int emailCount, out int smsCount, out int smartphoneCount, out int socialMediaAccountsCount)
        {
            emailCount = 0;
            smsCount = 0;
            smartphoneCount = 0;
            socialMediaAccountsCount = 0;
            // groupId is an int, so concatenating it only puts digits into the SQL. The UNION
            // result column takes its name from the first select, which is why the rows below are
            // read by index and not by name.
            string query = "SELECT COUNT(*) AS EmailCount FROM Emails WHERE GroupId=" + groupId.ToString() + " " +
                            "UNION ALL " +
                            "SELECT COUNT(*) AS SmsCount FROM Sms WHERE GroupId=" + groupId.ToString() + " " +
                            "UNION ALL " +
                            "SELECT COUNT(*) AS SmartphoneCount FROM KP_Smartphones_Groups WHERE GroupId=" + groupId.ToString() + " " +
                            "UNION ALL " +
                            "SELECT COUNT(*) AS SocialMediaAccountsCount FROM KP_SocialMediaAccounts_Groups WHERE GroupId=" + groupId.ToString() + ";";
            DataTable table = new DataTable();

            DbCommand command = connection.CreateCommand();
            command.CommandText = query;

            using (DbDataAdapter adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(table);
            }

            if (table.Rows.Count > 0)
            {
                DataRow row = table.Rows[0];
                emailCount = Convert.ToInt32(row[0]);
                // The boxed type of COUNT(*) is handled per provider: it is unboxed as Int32 for
                // Access, SQL Server Compact and SQL Server, and as Int64 for every other database
                // type. A direct unboxing cast throws InvalidCastException when the boxed type
                // differs. Convert.ToInt32 throws OverflowException for a count above
                // Int32.MaxValue.
                if (databaseType == DatabaseType.Access || databaseType == DatabaseType.MsSqlCe || databaseType == DatabaseType.MsSql)
                {
                    emailCount = (int)row[0];
                }
                else
                {
                    Int64 countEmail = (Int64)row[0];
                    emailCount = Convert.ToInt32(countEmail);
                }

                // Each later count is read only when its row exists. With fewer rows than
                // expected, the missing counts stay 0.
                if (table.Rows.Count > 1)
                {
                    row = table.Rows[1];
                    if (databaseType == DatabaseType.Access || databaseType == DatabaseType.MsSqlCe || databaseType == DatabaseType.MsSql)
                    {
                        smsCount = (int)row[0];
                    }
                    else
                    {
                        Int64 countEmail = (Int64)row[0];
                        smsCount = Convert.ToInt32(countEmail);
                    }
                }

                if (table.Rows.Count > 2)
                {
                    row = table.Rows[2];
                    if (databaseType == DatabaseType.Access || databaseType == DatabaseType.MsSqlCe || databaseType == DatabaseType.MsSql)
                    {
                        smartphoneCount = (int)row[0];
                    }
                    else
                    {
                        Int64 countEmail = (Int64)row[0];
                        smartphoneCount = Convert.ToInt32(countEmail);
                    }
                }

                if (table.Rows.Count > 3)
                {
                    row = table.Rows[3];
                    if (databaseType == DatabaseType.Access || databaseType == DatabaseType.MsSqlCe || databaseType == DatabaseType.MsSql)
                    {
                        socialMediaAccountsCount = (int)row[0];
                    }
                    else
                    {
                        Int64 countEmail = (Int64)row[0];
                        socialMediaAccountsCount = Convert.ToInt32(countEmail);
                    }
                }
            }
        }

        /// <summary>
        /// Returns all groups when idList is null or empty, and otherwise only the listed ids. The
        /// connection is opened here and stays open for the per-group count queries CreateGroup
        /// runs.
        /// </summary>
        public List<Group> GetGroups(IList<int> idList = null)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                return GetGroups(connection, idList);
            }
        }

        /// <summary>
        /// Adds a parameterized IN filter to the shared left-join select when ids are given. The
        /// helper's default includeWhere is true, so the filter comes with its WHERE keyword.
        /// </summary>
        public List<Group> GetGroups(DbConnection dbConnection, IList<int> idList = null)
        {
            DataTable table = new DataTable();
            string query = GetSelectQuery();
            DbCommand command = dbConnection.CreateCommand();

            // Condition
            if(idList != null && idList.Count > 0)
                query += CreateConditionWithInWithParametersFromIdList(command, tableName, IdColumnName, idList);

            // Sorting by group id first keeps all rows of one group adjacent, which
            // CreateGroupList needs. For example, group 5 linked to sites 2 and 7 yields two rows
            // with ID 5 in a row, and they merge into one Group holding sites 2 and 7. The
            // unqualified SiteId then orders the site rows within a group.
            query += " ORDER BY " + tableName + "." + IdColumnName + ", SiteId;";
            command.CommandText = query;

            using (DbDataAdapter adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(table);
            }

            return CreateGroupList(table, dbConnection);
        }

        /// <summary>
        /// Returns the groups whose domain has one of the given message server domain ids and whose
        /// program type matches, or null for a null or empty list. The Domains table is joined with
        /// an INNER JOIN, so groups without a matching domain row are dropped. Rows are sorted by
        /// message server domain id and then by group id. Since a group has a single domain, its
        /// rows stay adjacent as CreateGroupList needs.
        /// </summary>
        public List<Group> GetGroupsByMsDomainIds(IList<int> idList, ProgramType programType)
        {
            if (idList == null || idList.Count <= 0)
                return null;
            
            DataTable table = new DataTable();

            var domainsTable = new DataSetEAS.DomainsDataTable();
            var groupsTable = new DataSetEAS.KP_Sites_GroupsDataTable();
            var sitesTable = new DataSetEAS.SitesDataTable();

            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                // Condition
                string domainIdCondition = CreateConditionWithInWithParametersFromIdList(command, domainsTable.TableName, domainsTable.MsgServerDomainIdColumn.ColumnName, idList);
                List<ProgramType> enabledPrograms = new List<ProgramType>();
                // Widens the requested type into the stored values that match it: a request for
                // MS also accepts groups stored as MS_AS, and a request for MS_AS accepts every
                // type. Any other value leaves the list empty.
                if (programType == ProgramType.MS_AS)
                {
                    enabledPrograms.Add(ProgramType.MS_AS);
                    enabledPrograms.Add(ProgramType.MS);
                    enabledPrograms.Add(ProgramType.AS);
                }
                else if (programType == ProgramType.MS)
                {
                    enabledPrograms.Add(ProgramType.MS_AS);
                    enabledPrograms.Add(ProgramType.MS);
                }
                else if (programType == ProgramType.AS)
                {
                    enabledPrograms.Add(ProgramType.MS_AS);
                    enabledPrograms.Add(ProgramType.AS);
                }
                // GetProgramTypeCondition always returns a parenthesized string, so this value is
                // never empty.
                string programTypeConsition = GetProgramTypeCondition(command, enabledPrograms);

                bool hasDomainIdCondition = !string.IsNullOrEmpty(domainIdCondition);
                bool hasProgramTypeCondtion = !string.IsNullOrEmpty(programTypeConsition);
                string conditions;
                if (hasDomainIdCondition && hasProgramTypeCondtion)
                    conditions = queryBuilder.CombineConditions(new List<string>(){domainIdCondition, programTypeConsition}, true);
                else if (hasDomainIdCondition)
                    conditions = domainIdCondition;
                else
                    conditions = programTypeConsition;

                // Placeholder map: {0} groups table, {3} site-link table, {6} sites table, {10}
                // domains table, {13} the filter conditions. {14} and {15} are the site's MS and
                // AS default group columns. The select list adds to all group columns the site
                // link id, the three default group columns, the message server site id and the
                // message server domain id. CreateGroupList and CreateGroup read these by their
                // plain column names.
                string query = "SELECT {0}.*, {3}.{4}, {6}.{8}, {6}.{14}, {6}.{15}, {6}.{9}, {10}.{12} " +
                               "FROM ({10} INNER JOIN ((({0} LEFT JOIN {3} ON {0}.{1}={3}.{5}) LEFT JOIN {6} ON {3}.{4}={6}.{7})) ON {10}.{11}={0}.{2}) {13} " +
                               "ORDER BY {10}.{12}, {0}.{1};";
                string query2 = String.Format(query, tableName, IdColumnName, DomainIdColumnName,
                                              groupsTable.TableName, groupsTable.SiteIdColumn.ColumnName, groupsTable.GroupIdColumn.ColumnName,
                                              sitesTable.TableName, sitesTable.IDColumn.ColumnName, sitesTable.DefaultGroupIdColumn.ColumnName, sitesTable.MsgServerSiteIdColumn.ColumnName,
                                              domainsTable.TableName, domainsTable.IdColumn.ColumnName, domainsTable.MsgServerDomainIdColumn.ColumnName,
                                              conditions, sitesTable.DefaultGroupMsIdColumn.ColumnName, sitesTable.DefaultGroupAsIdColumn.ColumnName);

                command.CommandText = query2;

                using (DbDataAdapter adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(table);
                }

                return CreateGroupList(table, connection);
            }
        }

        /// <summary>
        /// Returns the groups linked to sites whose message server site id is in idList, or null
        /// for a null or empty list. It runs on the caller's connection. programTypes is used as
        /// given and is not widened the way the other methods widen a single type. programTypes
        /// must not be null, because GetProgramTypeCondition calls Count() on it.
        /// </summary>
        public List<Group> GetGroupsByMsSiteIds(IList<int> idList, List<ProgramType> programTypes, DbConnection dbConnection)
        {
            if (idList == null || idList.Count <= 0)
                return null;

            DataTable table = new DataTable();

            var groupsTable = new DataSetEAS.KP_Sites_GroupsDataTable();
            var sitesTable = new DataSetEAS.SitesDataTable();
            var domainsTable = new DataSetEAS.DomainsDataTable();

            DbCommand command = dbConnection.CreateCommand();

            // Condition
            string siteIdCondition = CreateConditionWithInWithParametersFromIdList(command, sitesTable.TableName, sitesTable.MsgServerSiteIdColumn.ColumnName, idList);
            // Both conditions add parameters to the same command. The site id parameters are
            // 1-based and the program type parameters are 0-based, each under its own column name.
            string programTypeConsition = GetProgramTypeCondition(command, programTypes);
            bool hasSiteIdCondition = !string.IsNullOrEmpty(siteIdCondition);
            bool hasProgramTypeCondtion = !string.IsNullOrEmpty(programTypeConsition);
            string conditions;
            if(hasSiteIdCondition && hasProgramTypeCondtion)
                conditions = queryBuilder.CombineConditions(new List<string>(){siteIdCondition, programTypeConsition}, true);
            else if(hasSiteIdCondition)
                conditions = siteIdCondition;
            else
                conditions = programTypeConsition;

            // The site table is the left-most table here, so the result is driven by sites. Each
            // site yields its joined groups, sorted by group id and then message server site id,
            // so the rows of a group that belongs to several sites are adjacent, as CreateGroupList
            // merges adjacent rows.
            string query = "SELECT {0}.*, {3}.{4}, {6}.{8}, {6}.{14}, {6}.{15}, {6}.{9}, {10}.{12} " +
                           "FROM ((({6} LEFT JOIN {3} ON {6}.{7}={3}.{4}) LEFT JOIN {0} ON {3}.{5}={0}.{1}) LEFT JOIN {10} ON {0}.{2}={10}.{11}) {13} " +
                           "ORDER BY {0}.{1}, {6}.{9};";
            string query2 = String.Format(query, tableName, IdColumnName, DomainIdColumnName,
                                           groupsTable.TableName, groupsTable.SiteIdColumn.ColumnName, groupsTable.GroupIdColumn.ColumnName,
                                           sitesTable.TableName, sitesTable.IDColumn.ColumnName, sitesTable.DefaultGroupIdColumn.ColumnName, sitesTable.MsgServerSiteIdColumn.ColumnName,
                                           domainsTable.TableName, domainsTable.IdColumn.ColumnName, domainsTable.MsgServerDomainIdColumn.ColumnName,
                                           conditions, sitesTable.DefaultGroupMsIdColumn.ColumnName, sitesTable.DefaultGroupAsIdColumn.ColumnName);

            command.CommandText = query2;

            using (DbDataAdapter adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(table);
            }

            // Business Rule - DefaultGroupId can't be null
            if (table.Rows != null && table.Rows.Count > 0)
            {
                // After this loop, each of the three default group columns in a row holds either
                // that row's own group id or DBNull. For example, with site default 4, the row for
                // group 9 gets DBNull and the row for group 4 keeps 4.
                foreach (DataRow row in table.Rows)
                {
                    // These unboxing casts need a non-null value in the default group column and
                    // in the group id; a DBNull here throws InvalidCastException.
                    int defaultGroupId = (int)row[sitesTable.DefaultGroupIdColumn.ColumnName];
                    int groupId = (int)row[this.IdColumnName];
                    if (defaultGroupId != groupId)
                    {
                        row[sitesTable.DefaultGroupIdColumn.ColumnName] = DBNull.Value;
                    }

                    // A null MS default is replaced by the row's own group id, so the comparison
                    // matches and the column stays null. A non-null value equal to the group id is
                    // kept, and any other value is cleared.
                    defaultGroupId = row.IsNull(sitesTable.DefaultGroupMsIdColumn.ColumnName) ? (int)row[this.IdColumnName] : (int)row[sitesTable.DefaultGroupMsIdColumn.ColumnName];
                    groupId = (int)row[this.IdColumnName];
                    if (defaultGroupId != groupId)
                    {
                        row[sitesTable.DefaultGroupMsIdColumn.ColumnName] = DBNull.Value;
                    }

                    // Same rule for the AS default group column as for the MS column above.
                    defaultGroupId = row.IsNull(sitesTable.DefaultGroupAsIdColumn.ColumnName) ? (int)row[this.IdColumnName] : (int)row[sitesTable.DefaultGroupAsIdColumn.ColumnName];
                    groupId = (int)row[this.IdColumnName];
                    if (defaultGroupId != groupId)
                    {
                        row[sitesTable.DefaultGroupAsIdColumn.ColumnName] = DBNull.Value;
                    }
                }
            }

            return CreateGroupList(table, dbConnection);
        }

        /// <summary>
        /// Checks for an empty list before opening a connection, so empty input costs no
        /// connection. It then delegates to the overload that takes a connection and disposes the
        /// connection afterwards.
        /// </summary>
        public List<Group> GetGroupsByMsSiteIds(IList<int> idList, List<ProgramType> programTypes)
        {
            if (idList == null || idList.Count <= 0)
                return null;

            using (DbConnection connection = CreateNewConnection(true))
            {
                return GetGroupsByMsSiteIds(idList, programTypes, connection);
            }
        }

        /// <summary>
        /// Returns groups linked to any of the given local site ids that are not the default group
        /// of the site in the joined row, filtered by the widened program type. It returns null for
        /// a null or empty list. The exclusion is tested per joined row, so a group that is default
        /// at one site still appears through a row for another listed site that does not name it as
        /// default.
        /// </summary>
        public List<Group> GetAvailableGroups(IList<int> siteIdList, ProgramType programType)
        {
            if (siteIdList == null || siteIdList.Count <= 0)
                return null;

            DataTable table = new DataTable();
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                // subSelect
                DataSetEAS.SitesDataTable sitesTable = new DataSetEAS.SitesDataTable();
                DataSetEAS.KP_Sites_GroupsDataTable groupsTable = new DataSetEAS.KP_Sites_GroupsDataTable();
                // These site id parameters are added to the outer command, so the subselect
                // embedded in the outer query text can refer to them.
                string subSelectCondition = CreateConditionWithInWithParametersFromIdList(command, groupsTable.TableName, groupsTable.SiteIdColumn.ColumnName, siteIdList);
                string subSelectColumnName = groupsTable.TableName + "." + groupsTable.GroupIdColumn.ColumnName;
                string subSelect = queryBuilder.CreateSelectQuery(new[]{subSelectColumnName}, groupsTable.TableName, subSelectCondition, null, false, false);

                string query = GetSelectQuery();
                // The outer filter keeps a group only when its id appears in the subselect's list
                // of group ids linked to the given sites.
                query += queryBuilder.CreateConditionWithIn(String.Format("{0}.{1}", tableName, IdColumnName), subSelect, true, true);
                // Each clause keeps a row when the site has no default in that column or names a
                // different group. Rows without a joined site have nulls in all three columns and
                // pass.
                query += String.Format(" AND (({0}.{1} IS NULL) OR ({0}.{1} <> {2}.{3}))", sitesTable.TableName, sitesTable.DefaultGroupIdColumn.ColumnName, tableName, this.IdColumnName);
                query += String.Format(" AND (({0}.{1} IS NULL) OR ({0}.{1} <> {2}.{3}))", sitesTable.TableName, sitesTable.DefaultGroupMsIdColumn.ColumnName, tableName, this.IdColumnName);
                query += String.Format(" AND (({0}.{1} IS NULL) OR ({0}.{1} <> {2}.{3}))", sitesTable.TableName, sitesTable.DefaultGroupAsIdColumn.ColumnName, tableName, this.IdColumnName);

                // Same widening as in GetGroupsByMsDomainIds: MS_AS matches every stored type, and
                // MS or AS also match groups stored as MS_AS.
                List<ProgramType> enabledPrograms = new List<ProgramType>();
                if (programType == ProgramType.MS_AS)
                {
                    enabledPrograms.Add(ProgramType.MS_AS);
                    enabledPrograms.Add(ProgramType.MS);
                    enabledPrograms.Add(ProgramType.AS);
                }
                else if (programType == ProgramType.MS)
                {
                    enabledPrograms.Add(ProgramType.MS_AS);
                    enabledPrograms.Add(ProgramType.MS);
                }
                else if (programType == ProgramType.AS)
                {
                    enabledPrograms.Add(ProgramType.MS_AS);
                    enabledPrograms.Add(ProgramType.AS);
                }
                string programTypeConsition = GetProgramTypeCondition(command, enabledPrograms);
                if (!string.IsNullOrEmpty(programTypeConsition))
                {
                    // The program type condition may contain "OR ... IS NULL", so it stays in
                    // parentheses after the AND chain and cannot widen the whole WHERE clause.
                    query += " AND (" + programTypeConsition + ")";
                }
                
                // Sorting by group id first keeps each group's rows adjacent for CreateGroupList.
                // The site id then orders the rows within a group.
                query += String.Format(" ORDER BY {0}.{1}, {2}.{3};", tableName, IdColumnName, groupsTable.TableName, groupsTable.SiteIdColumn.ColumnName);
                command.CommandText = query;

                using (DbDataAdapter adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(table);
                }

                return CreateGroupList(table, connection);
            }
        }

        /// <summary>
        /// Returns those ids from idList that exist in the table, sorted ascending. The result is
        /// null for a null or empty list and an empty list when none exist. Parameter names here
        /// are "@" plus column name plus a 0-based index, so they must match the names
        /// CreateConditionWithInWithParameters(column, count) generates. They differ from the
        /// 1-based names of CreateConditionWithInWithParametersFromIdList.
        /// </summary>
        public List<int> GetGroupIds(DbConnection dbConnection, IList<int> idList)
        {
            if (idList == null || idList.Count == 0)
                return null;

            List<int> result = new List<int>();
            DataTable table = new DataTable();

            string query = $"SELECT {IdColumnName} FROM {tableName} ";
            query += queryBuilder.CreateConditionWithInWithParameters(IdColumnName, idList.Count);
            DbCommand command = dbConnection.CreateCommand();

            int index = 0;
            foreach (int id in idList)
            {
                // index counts in step with the foreach, so the parameter for the nth id ends in
                // n-1. For example, ids [12, 40] become parameters ending in 0 and 1.
                CreateParameter(command, id, "@" + IdColumnName + index);
                index++;

            }

            query += " ORDER BY " + tableName + "." + IdColumnName + ";";
            command.CommandText = query;

            using (DbDataAdapter adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(table);

                foreach (DataRow row in table.Rows)
                {
                    result.Add((int) row[IdColumnName]);
                }
            }

            return result;
        }

        #endregion

        #region Create Table

        /// <summary>
        /// Asks for a unique constraint named "uc_" plus the alias column name only when the
        /// database is not SQL Server. For SQL Server the single array entry stays null, so no
        /// alias constraint is requested.
        /// </summary>
        public override bool CreateTable(DbConnection dbConnection)
        {
            string uniqueConstraintQuery = null;
            if (databaseType != DatabaseType.MsSql)
            {
                string constraintName = "uc_" + this.AliasColumnName;
                uniqueConstraintQuery = queryBuilder.CreateUniqueConstraintQuery(constraintName, AliasColumnName);
            }

            return CreateTable(new string[]{uniqueConstraintQuery}, dbConnection);
        }

        #endregion

        #region Update

        /// <summary>
        /// Adds the DomainId and ProgramType columns, using the definitions in the typed dataset,
        /// on a connection opened here. The two ALTER statements run separately with no
        /// transaction. If the second one fails, the first column remains, the exception is logged
        /// and the method returns false.
        /// </summary>
        public bool UpgradeTableTo3_1_0_0()
        {
            try
            {
                using (DbConnection connection = CreateNewConnection(true))
                {

                    DbCommand command1 = connection.CreateCommand();
                    DataSetEAS.GroupsDataTable groupsTable = new DataSetEAS.GroupsDataTable();
                    string newColumn1 = this.queryBuilder.CreateColumn(groupsTable.DomainIdColumn);
                    command1.CommandText = queryBuilder.AlterTableColumnQuery(tableName, newColumn1, AlterTableType.Add);
                    command1.ExecuteNonQuery();

                    DbCommand command2 = connection.CreateCommand();
                    groupsTable = new DataSetEAS.GroupsDataTable();
                    string newColumn2 = this.queryBuilder.CreateColumn(groupsTable.ProgramTypeColumn);
                    command2.CommandText = queryBuilder.AlterTableColumnQuery(tableName, newColumn2, AlterTableType.Add);
                    command2.ExecuteNonQuery();
                    return true;
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }

            return false;
        }

        /// <summary>
        /// Widens the description column to varchar(max), and only on SQL Server. Every other
        /// database type returns true without running anything. Failures are logged and return
        /// false, and the caller keeps ownership of the connection.
        /// </summary>
        public bool UpgradeTableTo3_13_0_0(DbConnection dbConnection)
        {
            try
            {
                if (databaseType == DatabaseType.MsSql)
                {
                    var command1 = dbConnection.CreateCommand();
                    command1.CommandText = String.Format("ALTER TABLE {0} ALTER COLUMN {1} varchar(max)", tableName, this.DescriptionColumnName);
                    command1.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }

            return false;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Builds the shared SELECT ... FROM part with three LEFT JOINs and no WHERE or ORDER BY.
        /// The trailing space lets callers append a condition directly. The left joins keep groups
        /// that have no site link or no domain, and those rows carry nulls in the joined columns,
        /// which CreateGroupList and CreateGroup check with IsNull.
        /// </summary>
        private string GetSelectQuery()
        {
            DataSetEAS.KP_Sites_GroupsDataTable targetGroupSiteTable = new DataSetEAS.KP_Sites_GroupsDataTable();
            DataSetEAS.SitesDataTable sitesTable = new DataSetEAS.SitesDataTable();
            DataSetEAS.DomainsDataTable domainsTable = new DataSetEAS.DomainsDataTable();

            // There is no conditions slot here, so {13} and {14} are the MS and AS default group
            // columns, while the other two queries use {14} and {15} for them.
            string selectQuery = "SELECT {0}.*, {3}.{4}, {6}.{8}, {6}.{13}, {6}.{14}, {6}.{9}, {10}.{12} " +
                                 "FROM ((({0} LEFT JOIN {3} ON {0}.{1}={3}.{5}) LEFT JOIN {6} ON {3}.{4}={6}.{7}) LEFT JOIN {10} ON {0}.{2}={10}.{11}) ";
            string query = String.Format(selectQuery, tableName, IdColumnName, DomainIdColumnName,
                                         targetGroupSiteTable.TableName, targetGroupSiteTable.SiteIdColumn.ColumnName, targetGroupSiteTable.GroupIdColumn.ColumnName,
                                         sitesTable.TableName, sitesTable.IDColumn.ColumnName, sitesTable.DefaultGroupIdColumn.ColumnName, sitesTable.MsgServerSiteIdColumn.ColumnName,
                                         domainsTable.TableName, domainsTable.IdColumn.ColumnName, domainsTable.MsgServerDomainIdColumn.ColumnName,
                                         sitesTable.DefaultGroupMsIdColumn.ColumnName, sitesTable.DefaultGroupAsIdColumn.ColumnName);
            return query;
        }

        /// <summary>
        /// For each id, adds a parameter named "@" plus the column name plus a 1-based index, then
        /// returns a table-qualified IN condition over those names. For example, ids [10, 20] give
        /// parameters ending in 1 and 2 holding 10 and 20. The names do not include the table, so
        /// two calls on one command with the same column name would produce duplicate parameter
        /// names.
        /// </summary>
        private string CreateConditionWithInWithParametersFromIdList(DbCommand command, string tableName, string columnName, IList<int> idList, bool isNot = false, bool includeWhere = true)
        {
            string[] parameterNames = new string[idList.Count];
            for (int i = 0; i < idList.Count; i++)
            {
                parameterNames[i] = "@" + columnName + (i + 1);
                CreateParameter(command, idList[i], parameterNames[i]);
            }
            return queryBuilder.CreateConditionWithInWithParameters(tableName + "." + columnName, parameterNames, isNot, includeWhere);
        }

        private string GetProgramTypeCondition(DbCommand command, List<ProgramType> programTypes)
        {
            string whereQuery = "(";
            string conditionTrue = null;
            string programTypeColName = tableName + "." + ProgramTypeColumnName;
            string programTypeValues = null;
            for (int i = 0; i < programTypes.Count(); i++)
            {
                ProgramType programType = programTypes[i];
                CreateParameter(command, ProgramTypeConvertor.ToString(programType), "@" + ProgramTypeColumnName + i);
                if(i > 0)
                    programTypeValues += ",";
                programTypeValues += "@" + ProgramTypeColumnName + i;
                if(programType == ProgramType.MS_AS)
                    conditionTrue = " OR " + programTypeColName + " IS NULL";
            }
            string programTypeCondition = String.Format("{0} IN ({1})", programTypeColName, programTypeValues);
            whereQuery += programTypeCondition + conditionTrue + ")";
            return whereQuery;
        }

        /// <summary>
        /// Turns rows sorted by group id into Groups. It starts a new Group when the id changes and
        /// otherwise adds the row's site ids to the current one. Rows of a group that are not
        /// adjacent would yield that group twice. For example, rows (5, site 2), (5, site 7), (8,
        /// no site) give group 5 with sites 2 and 7, and group 8 with none. The result is never
        /// null, only empty.
        /// </summary>
        private List<Group> CreateGroupList(DataTable table, DbConnection connection)
        {
            List<Group> result = new List<Group>();
            Group currentGroup = null;
            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    // The id is read outside CreateGroup's try block, so a row with a null group
                    // id throws InvalidCastException out of this method.
                    int groupId = (int)row[IdColumnName];
                    if (currentGroup != null && currentGroup.Id == groupId)
                    {
                        // The joined columns are read by the static column names of the other
                        // adapters. This works because the selects return those columns without
                        // aliases.
                        if (!row.IsNull(SitesGroupsTableAdapter.SiteIdColumnName))
                        {
                            currentGroup.AddSite((int)row[SitesGroupsTableAdapter.SiteIdColumnName]);
                        }
                        if (!row.IsNull(SitesTableAdapter.MsgServerSiteIdColumnName))
                        {
                            currentGroup.AddMsSite((int)row[SitesTableAdapter.MsgServerSiteIdColumnName]);
                        }
                    }
                    else
                    {
                        // CreateGroup returns null after logging a failure. currentGroup then
                        // stays null, so a following row with the same id calls CreateGroup again
                        // instead of being merged.
                        currentGroup = CreateGroup(row, connection);
                        if (currentGroup != null)
                        {
                            if (!row.IsNull(SitesGroupsTableAdapter.SiteIdColumnName))
                            {
                                currentGroup.AddSite((int)row[SitesGroupsTableAdapter.SiteIdColumnName]);
                            }
                            if (!row.IsNull(SitesTableAdapter.MsgServerSiteIdColumnName))
                            {
                                currentGroup.AddMsSite((int)row[SitesTableAdapter.MsgServerSiteIdColumnName]);
                            }
                            result.Add(currentGroup);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a Group from the row that starts it. Nullable columns are read through IsNull
        /// checks, and `as string` yields null for DBNull. The site lists are passed as null here
        /// and filled afterwards by CreateGroupList through AddSite and AddMsSite. Any exception is
        /// logged and the method returns null.
        /// </summary>
        private Group CreateGroup(DataRow row, DbConnection connection)
        {
            try
            {
                int id = (int)row[IdColumnName];
                string name = row[GroupNameColumnName] as string;
                string description = row[DescriptionColumnName] as string;
                int? alias = null;
                if (!row.IsNull(AliasColumnName))
                {
                    alias = (int)row[AliasColumnName];
                }
                int? domainId = null;
                if (!row.IsNull(DomainIdColumnName))
                {
                    domainId = (int)row[DomainIdColumnName];
                }
                int? virtualDomainId = null;
                // The virtual domain id is the joined domain's message server domain id. It stays
                // null when no domain row was joined.
                if (!row.IsNull(DomainsTableAdapter.MsDomainIdColumnName))
                {
                    virtualDomainId = (int)row[DomainsTableAdapter.MsDomainIdColumnName];
                }
                // A null program type in the database is read as MS_AS, matching the IS NULL branch
                // in GetProgramTypeCondition.
                ProgramType programType = ProgramType.MS_AS;
                if (!row.IsNull(ProgramTypeColumnName))
                {
                    programType = ProgramTypeConvertor.ToEnum(row[ProgramTypeColumnName] as string);
                }

                // isDefault is true when any one of the three site default columns in this row
                // equals the group id.
                bool isDefault = IsDefaultGroup(row, id, SitesTableAdapter.DefaultGroupIdColumnName) || 
                                 IsDefaultGroup(row, id, SitesTableAdapter.DefaultGroupMsIdColumnName) || 
                                 IsDefaultGroup(row, id, SitesTableAdapter.DefaultGroupAsIdColumnName);

                int emailCount;
                int smsCount; int smartphoneCount; int socialMediaAccountsCount;
                // This runs one extra query per group on the shared connection, so building n
                // groups costs n further round trips.
                GetOutputCount(id, connection, out emailCount, out smsCount, out smartphoneCount, out socialMediaAccountsCount);

                return new Group(id, name, description, alias, programType, domainId, virtualDomainId, isDefault, (IEnumerable<int>)null, (IEnumerable<int>)null)
                {
                    EmailCount = emailCount,
                    SmsCount = smsCount,
                    SmartphoneCount = smartphoneCount,
                    SocialMediaAccountsCount = socialMediaAccountsCount
                };
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }

            return null;
        }

        /// <summary>
        /// Returns true only when the column is non-null and equal to id. Unboxing the boxed int
        /// into int? works because the null case is handled first.
        /// </summary>
        private static bool IsDefaultGroup(DataRow row, int id, string defaultGroupIdColumnName)
        {
            int? defaultGroupId = !row.IsNull(defaultGroupIdColumnName) ? (int?)row[defaultGroupIdColumnName] : null;
            return defaultGroupId.HasValue && id == defaultGroupId.Value;
        }

        #endregion
    }
}
