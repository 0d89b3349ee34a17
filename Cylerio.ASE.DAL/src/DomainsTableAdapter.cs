/*
 * Reads and writes domain rows, each keyed by a local Id and carrying a messaging-server domain
 * id, a name, an optional SMS account and a default email-settings id, and runs the schema
 * upgrades for that table. Most methods build SQL text through the inherited queryBuilder, bind
 * values with CreateParameter using "@" plus the column name, and run the command on a connection
 * they open and dispose themselves; methods that take a DbConnection use the caller's connection
 * and leave it open. Every read goes through GetDomains(DbConnection, string), which left-joins
 * the SMTP server link table, folds the repeated rows back into one Domain per id, and then fills
 * each domain's email-settings id list through the EmailSettings_DomainsTableAdapter. That adapter
 * must therefore be assigned through EmailSettingsDomainsTableAdapter before any GetDomains
 * overload runs. The upgrade methods add and drop columns step by step, logging failures instead
 * of throwing.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;

#endregion

namespace Cylerio.ASE.DAL.TableAdapters
{
    public class DomainsTableAdapter : DataTableAdapter<DataSetEAS.DomainsDataTable>
    {
        /// <summary>
        /// Hard-coded instead of read from the typed table like the names below; it is the column
        /// that receives the unique constraint in CreateTable and is the lookup key for the
        /// MsDomainId methods.
        /// </summary>
        public static readonly string MsDomainIdColumnName = "MsgServerDomainId";

        /// <summary>
        /// Set once in the constructor from a typed DomainsDataTable, so the SQL built here follows
        /// the column names of the typed data set.
        /// </summary>
        public readonly string IdColumnName;

        public readonly string MsDomainNameColumnName;

        public readonly string SmsAccountIdColumnName;

        public readonly string DefaultDomainSettingsIdColumnName;

        /// <summary>
        /// Only written through the setter below and read by GetDomains(DbConnection, string),
        /// which calls it without a null check, so it must be set before any read.
        /// </summary>
        private EmailSettings_DomainsTableAdapter _emailSettingsDomainsTableAdapter;

        #region Public Methods

        public DomainsTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            // Created only to read column names from; it holds no rows and is not kept.
            DataSetEAS.DomainsDataTable dataTable = new DataSetEAS.DomainsDataTable();

            IdColumnName = dataTable.IdColumn.ColumnName;
            MsDomainNameColumnName = dataTable.MsgServerDomainNameColumn.ColumnName;
            SmsAccountIdColumnName = dataTable.SmsAccountIdColumn.ColumnName;
            DefaultDomainSettingsIdColumnName = dataTable.DefaultDomainEmailSettingsIdColumn.ColumnName;
            // Stored on the base adapter; this class itself never reads the value.
            KeepConnectionOpen = true;
        }

        /// <summary>
        /// Write-only by design of the accessor: nothing here exposes the adapter again, it only
        /// feeds the email-settings lookup in GetDomains.
        /// </summary>
        public EmailSettings_DomainsTableAdapter EmailSettingsDomainsTableAdapter
        {
            set
            {
                _emailSettingsDomainsTableAdapter = value;
            }
        }
        
        /// <summary>
        /// Execute the Insert Statement
        /// </summary>
        /// <returns>
        /// This method returns the id of the inserted row.
        /// </returns>
        public virtual int? InsertAndReturnId(Domain domain)
        {
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand dbCommand = dbConnection.CreateCommand();

                // Writes the same four columns as UpdateQuery; the Id is not written, so the base
                // InsertAndReturnId(DbCommand, DbConnection) is what yields the new key.
                string commandText = queryBuilder.CreateInsertQueryWithParameters(tableName, new string[] 
                {
                    MsDomainIdColumnName,
                    MsDomainNameColumnName,
                    SmsAccountIdColumnName,
                    DefaultDomainSettingsIdColumnName
                });

                dbCommand.CommandText = commandText;

                // Parameter names are "@" plus the column name, matching the placeholders the
                // query builder is given; a renamed column changes both sides together.
                CreateParameter(dbCommand, domain.MsgServerDomainId, "@" + MsDomainIdColumnName);
                CreateParameter(dbCommand, domain.Name, "@" + MsDomainNameColumnName);
                CreateParameter(dbCommand, domain.SmsAccountId, "@" + SmsAccountIdColumnName);
                CreateParameter(dbCommand, domain.DefaultDomainEmailSettingsId, "@" + DefaultDomainSettingsIdColumnName);

                // The command and the still-open connection both go to the base helper, so the
                // insert and any key lookup it does share this connection.
                return InsertAndReturnId(dbCommand, dbConnection);
            }
        }

        /// <summary>
        /// Execute the Delete Statement
        /// </summary>
        /// <returns>
        /// This method return the number of rows updated in the DataBase.
        /// </returns>
        public int DeleteQuery(List<int> idList)
        {
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand dbCommand = dbConnection.CreateCommand();

                // The ids are handed to the builder as values rather than bound parameters; a null
                // list reaches it as an empty array through CastToObjectArray.
                string condition = queryBuilder.CreateConditionWithIn(IdColumnName, CastToObjectArray(idList), false, true);
                string query = queryBuilder.CreateDeleteQuery(tableName, condition);

                dbCommand.CommandText = query;
                // Returns the affected row count; ids with no matching row simply do not add to
                // it.
                return dbCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Execute the Update Statement
        /// </summary>
        /// <returns>
        /// This method return the number of rows updated in the DataBase.
        /// </returns>
        public int UpdateQuery(Domain domain)
        {
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand dbCommand = dbConnection.CreateCommand();

                // Rows are matched on the local Id, while the four written columns, including
                // MsgServerDomainId, are all overwritten from the Domain object.
                string condition = queryBuilder.CreateEqualsCondition(IdColumnName, domain.Id);
                string commandText = queryBuilder.CreateUpdateQueryWithParameters(tableName, new string[] 
                {
                    MsDomainIdColumnName,
                    MsDomainNameColumnName,
                    SmsAccountIdColumnName,
                    DefaultDomainSettingsIdColumnName
                }, condition);

                dbCommand.CommandText = commandText;

                CreateParameter(dbCommand, domain.MsgServerDomainId, "@" + MsDomainIdColumnName);
                CreateParameter(dbCommand, domain.Name, "@" + MsDomainNameColumnName);
                CreateParameter(dbCommand, domain.SmsAccountId, "@" + SmsAccountIdColumnName);
                CreateParameter(dbCommand, domain.DefaultDomainEmailSettingsId, "@" + DefaultDomainSettingsIdColumnName);

                // Returns 0 when no row has domain.Id, so the caller can tell a missing domain
                // from a successful update.
                return dbCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Execute the Update Statement
        /// </summary>
        /// <returns>
        /// This method return the number of rows updated in the DataBase.
        /// </returns>
        public int UpdateSmsAccountId(DbConnection connection, int domainId, int smsAccountId)
        {
            // Runs on the caller's connection and never disposes it, so the caller can group
            // several updates on one connection.
            DbCommand dbCommand = connection.CreateCommand();

            dbCommand.CommandText = $"UPDATE {tableName} SET {SmsAccountIdColumnName}=@{SmsAccountIdColumnName} " +
                $"WHERE {IdColumnName}=@{IdColumnName};";

            CreateParameter(dbCommand, smsAccountId, "@" + SmsAccountIdColumnName);
            CreateParameter(dbCommand, domainId, "@" + IdColumnName);

            return dbCommand.ExecuteNonQuery();
        }

        public int UpdateSmsAccountIdByMsDomainId(DbConnection connection, int msDomainId, int smsAccountId)
        {
            // Same update as UpdateSmsAccountId but keyed on the messaging-server domain id, which
            // CreateTable makes unique, so at most one row should change.
            DbCommand dbCommand = connection.CreateCommand();

            dbCommand.CommandText = $"UPDATE {tableName} SET {SmsAccountIdColumnName}=@{SmsAccountIdColumnName} " +
                $"WHERE {MsDomainIdColumnName}=@{MsDomainIdColumnName};";

            CreateParameter(dbCommand, smsAccountId, "@" + SmsAccountIdColumnName);
            CreateParameter(dbCommand, msDomainId, "@" + MsDomainIdColumnName);

            return dbCommand.ExecuteNonQuery();
        }

        public int ResetSmsAccountIdByMsDomainId(DbConnection connection, int msDomainId)
        {
            DbCommand dbCommand = connection.CreateCommand();

            dbCommand.CommandText = $"UPDATE {tableName} SET {SmsAccountIdColumnName}=@{SmsAccountIdColumnName} " +
                    $"WHERE {MsDomainIdColumnName}=@{MsDomainIdColumnName};";

            // A null value is bound for the account column, detaching the domain with the given
            // messaging-server id from any SMS account.
            CreateParameter(dbCommand, null, "@" + SmsAccountIdColumnName);
            CreateParameter(dbCommand, msDomainId, "@" + MsDomainIdColumnName);

            return dbCommand.ExecuteNonQuery();
        }

        public int ResetSmsAccountIdQuery(DbConnection connection, int smsAccountId)
        {
            DbCommand dbCommand = connection.CreateCommand();

            // Both the new value and the match value target the SmsAccountId column, so the match
            // placeholder takes an extra underscore to keep the two parameter names distinct.
            dbCommand.CommandText = $"UPDATE {tableName} SET {SmsAccountIdColumnName}=@{SmsAccountIdColumnName} " +
                $"WHERE {SmsAccountIdColumnName}=@_{SmsAccountIdColumnName};";

            // First parameter is the null new value, second is the account being removed; every
            // domain pointing at that account is detached in one statement.
            CreateParameter(dbCommand, null, "@" + SmsAccountIdColumnName);
            CreateParameter(dbCommand, smsAccountId, "@_" + SmsAccountIdColumnName);

            return dbCommand.ExecuteNonQuery();
        }

        public int ResetDefaultDomainEmailSettingsIds(List<int> ids)
        {
            // Returns -1 without touching the database, which differs from the 0 an executed
            // update returns when nothing matches.
            if (ids == null || ids.Count == 0)
            {
                return -1;
            }

            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand dbCommand = dbConnection.CreateCommand();

                // Only the length of the array matters here, giving one placeholder per id; for
                // ids {4, 9} the condition gets two placeholders.
                string condition = queryBuilder.CreateConditionWithInWithParameters(DefaultDomainSettingsIdColumnName, new string[ids.Count], false, true);
                // Receives the same column name and the same ids as the condition above; keeping
                // the count and base name in step is what ties each placeholder to a value.
                CreateParameterList(ids, dbCommand, DefaultDomainSettingsIdColumnName);
                // The one-element value array holds null, the default of object, as the new value
                // for the default-settings column.
                string commandText = queryBuilder.CreateUpdateQuery(tableName, new string[] { DefaultDomainSettingsIdColumnName }, new object[1], condition);

                dbCommand.CommandText = commandText;

                return dbCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns a list with all the domains in the database
        /// </summary>
        /// <param name="idList">If not null then only the domains that match the ids in this list are returned</param>
        public List<Domain> GetDomains(IList<int> idList)
        {
            string condition = null;

            if (idList != null && idList.Count > 0)
            {
                // Qualified with the table name because the read query joins the SMTP server link
                // table; a null or empty list leaves the condition null and returns every domain.
                condition = queryBuilder.CreateConditionWithIn(tableName + "." + IdColumnName, CastToObjectArray(idList), false, true);
            }

            return GetDomains(condition);
        }

        /// <summary>
        /// Returns a list with all the domains in the database
        /// </summary>
        /// <param name="idList">If not null then only the domains that match the ids in this list are returned</param>
        public List<Domain> GetDomainsByMsDomainId(IList<int> idList)
        {
            // Opens and disposes its own connection, then reuses the connection-taking overload so
            // both forms build the same filter.
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                return GetDomainsByMsDomainId(dbConnection, idList);
            }
        }

        /// <summary>
        /// Returns a list with all the domains in the database
        /// </summary>
        /// <param name="idList">If not null then only the domains that match the ids in this list are returned</param>
        public List<Domain> GetDomainsByMsDomainId(DbConnection connection, IList<int> idList)
        {
            string condition = null;

            if (idList != null && idList.Count > 0)
            {
                // As in GetDomains(IList<int>), a null or empty list means no filter, so all
                // domains come back.
                condition = queryBuilder.CreateConditionWithIn(tableName + "." + MsDomainIdColumnName, CastToObjectArray(idList), false, true);
            }

            return GetDomains(connection, condition);
        }

        public List<Domain> GetDomainsBySmsAccountId(List<int> idList)
        {
            // Unlike the other filters there is no null or empty guard and the column is not
            // qualified; a null list reaches the builder as an empty array.
            string condition = queryBuilder.CreateConditionWithIn(SmsAccountIdColumnName, CastToObjectArray(idList), false, true);

            return GetDomains(condition);
        }

        public List<Domain> GetDomainsBySmtpServerId(IList<int> idList)
        {
            DataSetEAS.KP_SmtpServers_DomainsDataTable joinTable = new DataSetEAS.KP_SmtpServers_DomainsDataTable();
            // The subquery finds domain ids in the link table for the given servers; for servers
            // {3} and a link table holding (domain 5, server 3) and (domain 5, server 8), it
            // yields {5}.
            string condition = queryBuilder.CreateConditionWithIn(joinTable.SmtpServerIdColumn.ColumnName, CastToObjectArray(idList), false, true);
            string innerQuery = queryBuilder.CreateSelectQuery(new string[] { joinTable.DomainIdColumn.ColumnName }, joinTable.TableName, condition, null, false, false);
            // The outer filter is on domain Id only, so in the example above domain 5 comes back
            // with both servers 3 and 8, not just the one requested.
            condition = queryBuilder.CreateConditionWithIn(tableName + "." + IdColumnName, innerQuery, false, true);

            return GetDomains(condition);
        }

        public DataTable GetSitesGroupsByMsDomainId(int msDomainId, ProgramType programType)
        {
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand dbCommand = dbConnection.CreateCommand();

                DataSetEAS.SitesDataTable sitesTable = new DataSetEAS.SitesDataTable();
                DataSetEAS.KP_Sites_GroupsDataTable joinTable = new DataSetEAS.KP_Sites_GroupsDataTable();
                DataSetEAS.GroupsDataTable groupsTable = new DataSetEAS.GroupsDataTable();
                string programTypeCN = groupsTable.ProgramTypeColumn.ColumnName;
                string programTypeColumnName = groupsTable.TableName + "." + programTypeCN;
                // Stays empty for other program types, which also decides below whether the two
                // program-type parameters are bound.
                string condition = "";
                // The extra filter is added only for All and Mobile_web. It keeps groups whose
                // program type is MS or the requested type. Any other program type gets no
                // group filter.
                if (programType == ProgramType.All || programType == ProgramType.Mobile_web)
                {
                    // Produces placeholders "@ProgramType1" and "@ProgramType2"-style names from
                    // the column name plus 1 or 2, bound further down to MS and to the requested
                    // type.
                    condition = String.Format(" AND ({0}=@{1}1 OR {0}=@{1}2)", programTypeColumnName, programTypeCN);
                }

                // Selects each site's messaging-server site id with its group ids from Sites
                // left-joined to the site-group link and Groups, limited to sites of the domain
                // whose MsgServerDomainId matches; the optional filter sits inside the same WHERE
                // parentheses.
                string commandText = "SELECT {3}.{5}, {7}.{8} FROM (({3} LEFT JOIN {7} ON {3}.{4}={7}.{9}) LEFT JOIN {10} ON {7}.{8}={10}.{11}) WHERE ({3}.{6} IN " +
                        "(SELECT {0}.{1} FROM {0} WHERE {0}.{2}=@{2}){12}) ORDER BY {3}.{5}, {7}.{8};";
                // The numbered comments give the placeholder index of each argument; the text
                // above uses {3} through {11} for the joined tables and {12} for the optional
                // filter.
                commandText = String.Format(commandText,
                    /*0*/ tableName,
                    /*1*/ IdColumnName,
                    /*2*/ MsDomainIdColumnName,
                    /*3*/ sitesTable.TableName,
                    /*4*/ sitesTable.IDColumn.ColumnName,
                    /*5*/ sitesTable.MsgServerSiteIdColumn.ColumnName,
                    /*6*/ sitesTable.DomainIdColumn.ColumnName,
                    /*7*/ joinTable.TableName,
                    /*8*/ joinTable.GroupIdColumn.ColumnName,
                    /*9*/ joinTable.SiteIdColumn.ColumnName,
                    /*10*/ groupsTable.TableName,
                    /*11*/ groupsTable.IDColumn.ColumnName,
                    /*12*/ condition);

                dbCommand.CommandText = commandText;
                CreateParameter(dbCommand, msDomainId, "@" + MsDomainIdColumnName);
                // Parameters are bound only when the filter text exists, so the command never
                // carries values without placeholders.
                if (!String.IsNullOrEmpty(condition))
                {
                    // ProgramTypeConvertor turns both enum values into the stored text form, so
                    // the comparison is against the same strings the Groups table holds.
                    CreateParameter(dbCommand, ProgramTypeConvertor.ToString(ProgramType.MS), "@" + programTypeCN + "1");
                    CreateParameter(dbCommand, ProgramTypeConvertor.ToString(programType), "@" + programTypeCN + "2");
                }

                // The result is ordered by site id then group id, so rows for one site are
                // adjacent; a site with no group yields a row with a null group id unless the
                // program-type filter is active.
                DataTable table = new DataTable();
                using (DbDataAdapter dataAdapter = CreateDataAdapter())
                {
                    dataAdapter.SelectCommand = dbCommand;
                    dataAdapter.Fill(table);
                }

                return table;
            }
        }

        public int GetDomainIdByMsDomainId(DbConnection dbConnection, int msDomainId)
        {
            // Uses the caller's connection and leaves it open, like the other connection-taking
            // methods.
            DataTable table = new DataTable();
            DbCommand dbCommand = dbConnection.CreateCommand();

            string commandText = string.Format("SELECT {0} FROM {1} WHERE {2}=@{2};", IdColumnName, tableName, MsDomainIdColumnName);
            CreateParameter(dbCommand, msDomainId, "@" + MsDomainIdColumnName);
            dbCommand.CommandText = commandText;
            using (DbDataAdapter dataAdapter = CreateDataAdapter())
            {
                dataAdapter.SelectCommand = dbCommand;
                dataAdapter.Fill(table);
                // The loop returns on its first row; the unique constraint from CreateTable means
                // at most one row is expected.
                foreach (DataRow row in table.Rows)
                {
                    return (int)row[IdColumnName];
                }
            }

            // Reached only when no row matched, so callers get an exception rather than a sentinel
            // id.
            throw new Exception("Domain Id not found in Db");
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Adds a unique constraint on MsgServerDomainId through the base CreateTable, so each
        /// messaging-server domain maps to at most one local row.
        /// </summary>
        public override bool CreateTable(DbConnection dbConnection)
        {
            string postfix = null;

            // Only Oracle gets the extra name part; for other databases postfix stays null, and
            // string concatenation treats null as empty.
            if (databaseType == DatabaseType.Oracle)
            {
                postfix = "Domains_";
            }

            // Gives "uc_Domains_MsgServerDomainId" on Oracle and "uc_MsgServerDomainId" otherwise.
            string constraintName = "uc_" + postfix + MsDomainIdColumnName;
            string[] columnNames = new string[] { MsDomainIdColumnName };
            string[] query = new string[] 
            {
                queryBuilder.CreateUniqueConstraintQuery(constraintName, columnNames)
            };

            return CreateTable(query, dbConnection);
        }

        /// <summary>
        /// Adds three string columns of length 255 one after another on one connection; any failure
        /// jumps to the catch, logs and returns false, and columns already added stay in place.
        /// </summary>
        public bool UpgradeTableTo3_1_0_0()
        {
            try
            {
                using (DbConnection dbConnection = CreateNewConnection(true))
                {
                    DbCommand dbCommand = dbConnection.CreateCommand();

                    string columnName = "AlertSubjectPrefix";
                    string columnName1 = "NewsletterSubjectPrefix";
                    string columnName2 = "MailSubjectPrefix";

                    #region AlertSubjectPrefix

                    // Create the column
                    string columnDefinition = queryBuilder.CreateColumn(DbType.String, columnName, true, 255);
                    // Each column gets its own command, so a failed ALTER leaves later columns
                    // unadded rather than half-applying one statement.
                    dbCommand.CommandText = queryBuilder.AlterTableColumnQuery(tableName, columnDefinition, AlterTableType.Add);
                    dbCommand.ExecuteNonQuery();

                    #endregion AlertSubjectPrefix

                    #region NewsletterSubjectPrefix

                    // Create the column
                    DbCommand dbCommand1 = dbConnection.CreateCommand();
                    columnDefinition = queryBuilder.CreateColumn(DbType.String, columnName1, true, 255);
                    dbCommand1.CommandText = queryBuilder.AlterTableColumnQuery(tableName, columnDefinition, AlterTableType.Add);
                    dbCommand1.ExecuteNonQuery();

                    #endregion NewsletterSubjectPrefix

                    #region MailSubjectPrefix

                    // Create the column
                    DbCommand dbCommand2 = dbConnection.CreateCommand();
                    columnDefinition = queryBuilder.CreateColumn(DbType.String, columnName2, true, 255);
                    dbCommand2.CommandText = queryBuilder.AlterTableColumnQuery(tableName, columnDefinition, AlterTableType.Add);
                    dbCommand2.ExecuteNonQuery();

                    #endregion MailSubjectPrefix

                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Inserts a row in the 3.1 layout, where the three email templates still live in this
        /// table; its column list includes columns that UpgradeTableTo3_8_0_0 later drops.
        /// </summary>
        public virtual int? InsertAndReturnId3_1_0_0(int msgServerDomainId, string name, string newsletterEmailTemplate, string alertEmailTemplate, string mailEmailTemplate, int? smsAccountId)
        {
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                string valueParameterName2 = "EmailAlertTemplate";
                string valueParameterName3 = "EmailMailTemplate";
                string valueParameterName4 = "EmailNewsletterTemplate";

                DbCommand dbCommand = dbConnection.CreateCommand();
                string commandText = queryBuilder.CreateInsertQueryWithParameters(tableName, new string[] 
                {
                    MsDomainIdColumnName,
                    MsDomainNameColumnName,
                    valueParameterName4,
                    valueParameterName2,
                    valueParameterName3,
                    SmsAccountIdColumnName
                });

                dbCommand.CommandText = commandText;

                // Parameter names mirror the column list above, so EmailNewsletterTemplate,
                // EmailAlertTemplate and EmailMailTemplate each pair with the matching argument.
                CreateParameter(dbCommand, msgServerDomainId, "@" + MsDomainIdColumnName);
                CreateParameter(dbCommand, name, "@" + MsDomainNameColumnName);
                CreateParameter(dbCommand, newsletterEmailTemplate, "@" + valueParameterName4, DbType.String);
                CreateParameter(dbCommand, alertEmailTemplate, "@" + valueParameterName2, DbType.String);
                CreateParameter(dbCommand, mailEmailTemplate, "@" + valueParameterName3);
                CreateParameter(dbCommand, smsAccountId, "@" + SmsAccountIdColumnName);

                return InsertAndReturnId(dbCommand, dbConnection);
            }
        }
        
        /// <summary>
        /// Moves the email settings of every domain into the domain email settings table and removes the old columns
        /// </summary>
        public bool UpgradeTableTo3_8_0_0(DomainEmailSettingsTableAdapter domainEmailSettingsTableAdapter, EmailSettings_DomainsTableAdapter emailSettingsDomainsTableAdapter)
        {
            // Ordering matters here: the new column is added, every row is copied out while the
            // old columns still exist, and only then are the old columns dropped.
            try
            {
                string oldColumnName1 = "EmailAlertTemplate";
                string oldColumnName2 = "EmailMailTemplate";
                string oldColumnName3 = "EmailNewsletterTemplate";
                string oldColumnName4 = "AlertSubjectPrefix";
                string oldColumnName5 = "NewsletterSubjectPrefix";
                string oldColumnName6 = "MailSubjectPrefix";

                using (DbConnection dbConnection = CreateNewConnection(true))
                {
                    DbCommand dbCommand = dbConnection.CreateCommand();

                    // A failure to add the column is logged and the migration goes on, so
                    // rerunning on a table that already has the column still copies and drops.
                    try
                    {
                        // Create the column
                        string columnDefinition = queryBuilder.CreateColumn(DbType.Int32, DefaultDomainSettingsIdColumnName, true);
                        dbCommand.CommandText = queryBuilder.AlterTableColumnQuery(tableName, columnDefinition, AlterTableType.Add);
                        dbCommand.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }

                    #region Domains

                    dbCommand = dbConnection.CreateCommand();
                    DataTable table = new DataTable();
                    // All rows are loaded into memory before any write, so the inserts and updates
                    // below do not disturb the read.
                    dbCommand.CommandText = String.Format("SELECT * FROM {0};", tableName);
                    using (DbDataAdapter dataAdapter = CreateDataAdapter())
                    {
                        dataAdapter.SelectCommand = dbCommand;
                        dataAdapter.Fill(table);
                    }

                    foreach (DataRow row in table.Rows)
                    {
                        // A row missing any of the old columns throws here, which skips the rest
                        // of the migration, drop steps included, and ends in the outer catch with
                        // false.
                        int domainId = (int)row[IdColumnName];
                        string emailAlertTemplate = row[oldColumnName1] as string;
                        string emailMailTemplate = row[oldColumnName2] as string;
                        string emailNewsletterTemplate = row[oldColumnName3] as string;
                        string alertSubjectPrefix = row[oldColumnName4] as string;
                        string newsletterSubjectPrefix = row[oldColumnName5] as string;
                        string mailSubjectPrefix = row[oldColumnName6] as string;
                        string domainName = row[MsDomainNameColumnName] as string;

                        // Each of the three message kinds takes its own subject prefix and
                        // template from the same row; null database values arrive as null strings
                        // through the as casts.
                        EmailSettings alertEmailSettings = new EmailSettings()
                        {
                            SubjectPrefix = alertSubjectPrefix,
                            Template = emailAlertTemplate
                        };

                        EmailSettings mailEmailSettings = new EmailSettings()
                        {
                            SubjectPrefix = mailSubjectPrefix,
                            Template = emailMailTemplate
                        };

                        EmailSettings newsletterEmailSettings = new EmailSettings()
                        {
                            SubjectPrefix = newsletterSubjectPrefix,
                            Template = emailNewsletterTemplate
                        };

                        // The -1 id is a placeholder for a row that has no key yet; the insert
                        // below supplies the real one, and the settings are named after the
                        // domain.
                        DomainEmailSettings domainEmailSettings = new DomainEmailSettings(-1, domainName, "", "", alertEmailSettings, newsletterEmailSettings, mailEmailSettings);

                        int? domainEmailSettingsId = domainEmailSettingsTableAdapter.InsertAndReturnId(domainEmailSettings);

                        // When the insert yields no id the domain is skipped: no link row is
                        // written and its default settings id stays null.
                        if (domainEmailSettingsId != null)
                        {
                            // Links the new settings to the domain in the many-to-many table and
                            // then marks the same settings as the domain's default, so both
                            // references point at one row.
                            emailSettingsDomainsTableAdapter.Insert(new List<int>() { domainEmailSettingsId.Value }, new List<int>() { domainId });

                            dbCommand = dbConnection.CreateCommand();
                            dbCommand.CommandText = String.Format("UPDATE {0} SET {1}=@{1} WHERE {2}=@{2};", tableName, DefaultDomainSettingsIdColumnName, IdColumnName);
                            CreateParameter(dbCommand, domainEmailSettingsId.Value, "@" + DefaultDomainSettingsIdColumnName);
                            CreateParameter(dbCommand, domainId, "@" + IdColumnName);

                            dbCommand.ExecuteNonQuery();
                        }
                    }

                    #endregion Domains

                    #region Delete Columns

                    // Remove the EmailAlertTemplate column
                    try
                    {
                        dbCommand = dbConnection.CreateCommand();
                        dbCommand.CommandText = queryBuilder.AlterTableColumnQuery(tableName, oldColumnName1, AlterTableType.Drop);
                        dbCommand.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }

                    // Remove the EmailMailTemplate column
                    try
                    {
                        dbCommand = dbConnection.CreateCommand();
                        dbCommand.CommandText = queryBuilder.AlterTableColumnQuery(tableName, oldColumnName2, AlterTableType.Drop);
                        dbCommand.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }

                    // Remove the EmailNewsletterTemplate column
                    try
                    {
                        dbCommand = dbConnection.CreateCommand();
                        dbCommand.CommandText = queryBuilder.AlterTableColumnQuery(tableName, oldColumnName3, AlterTableType.Drop);
                        dbCommand.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }

                    // Remove the AlertSubjectPrefix column
                    try
                    {
                        dbCommand = dbConnection.CreateCommand();
                        dbCommand.CommandText = queryBuilder.AlterTableColumnQuery(tableName, oldColumnName4, AlterTableType.Drop);
                        dbCommand.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }

                    // Remove the NewsletterSubjectPrefix column
                    try
                    {
                        dbCommand = dbConnection.CreateCommand();
                        dbCommand.CommandText = queryBuilder.AlterTableColumnQuery(tableName, oldColumnName5, AlterTableType.Drop);
                        dbCommand.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }

                    // Remove the MailSubjectPrefix column
                    try
                    {
                        dbCommand = dbConnection.CreateCommand();
                        dbCommand.CommandText = queryBuilder.AlterTableColumnQuery(tableName, oldColumnName6, AlterTableType.Drop);
                        dbCommand.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }

                    #endregion Delete Columns

                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }
        
        /// <summary>
        /// The inner catch logs a failed column add and still returns true; only a failure outside
        /// it, such as creating the command, returns false.
        /// </summary>
        public bool UpgradeTableTo3_12_0_0(DbConnection dbConnection)
        {
            try
            {
                DbCommand dbCommand = dbConnection.CreateCommand();

                #region Add column

                try
                {
                    // The length argument is passed through to the query builder as given; how it
                    // is rendered depends on the builder.
                    string columnDefinition = queryBuilder.CreateColumn(DbType.String, "EnableOutputDefaults", true, -1);
                    dbCommand.CommandText = queryBuilder.AlterTableColumnQuery(tableName, columnDefinition, AlterTableType.Add);
                    dbCommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }

                #endregion

                return true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        public bool UpgradeTableTo3_13_0_0(DbConnection dbConnection)
        {
            try
            {
                // Drops the column added by UpgradeTableTo3_12_0_0 through the base DropColumn, on
                // the caller's connection.
                DropColumn(dbConnection, "EnableOutputDefaults");
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Boxes each int so the query builder can take a generic value array; a null list becomes
        /// an empty array, so callers get no null reference here.
        /// </summary>
        private static object[] CastToObjectArray(IEnumerable<int> list)
        {
            if (list == null)
            {
                list = new List<int>();
            }

            List<object> objList = new List<object>(list.Cast<object>());

            return objList.ToArray();
        }

        public List<Domain> GetDomains(DbConnection dbConnection, string condition)
        {
            DataTable table = new DataTable();
            DbCommand dbCommand = dbConnection.CreateCommand();

            DataSetEAS.KP_SmtpServers_DomainsDataTable joinTable = new DataSetEAS.KP_SmtpServers_DomainsDataTable();

            // A left join keeps domains with no SMTP server, whose SmtpServerId comes back null; a
            // domain linked to n servers yields n rows.
            string extendedTableName = queryBuilder.CreateLeftJoinQuery(tableName, joinTable.TableName, joinTable.TableName + "." + joinTable.DomainIdColumn.ColumnName + "=" + tableName + "." + this.IdColumnName);
            // Ordering by domain Id places all rows for one domain next to each other, which
            // CreateDomainList relies on to merge them.
            string orderBy = queryBuilder.OrderBy(new List<KeyValuePair<string, bool>>() { new KeyValuePair<string, bool>(tableName + "." + IdColumnName, true) });
            string domainQuery = queryBuilder.CreateSelectQuery(
                new string[]
                {
                    tableName + ".*",
                    joinTable.TableName + "." + joinTable.SmtpServerIdColumn.ColumnName
                },
                extendedTableName, condition, orderBy, true, false);

            dbCommand.CommandText = domainQuery;
            using (DbDataAdapter dataAdapter = CreateDataAdapter())
            {
                dataAdapter.SelectCommand = dbCommand;
                dataAdapter.Fill(table);
            }

            // For domain 5 linked to servers 2 and 7, the rows (5, 2) and (5, 7) become one Domain
            // holding both server ids.
            List<Domain> domainList = CreateDomainList(table);
            List<int> domainIdList = domainList.Select(item => item.Id).ToList();

            // Runs on the same connection as the select and needs the adapter set through
            // EmailSettingsDomainsTableAdapter beforehand.
            Dictionary<int, List<int>> emailSettingsMap = _emailSettingsDomainsTableAdapter.GetEmailSettingsIdListByDomainIdList(domainIdList, dbConnection);

            foreach (Domain domain in domainList)
            {
                // Domains with no link rows are absent from the map and keep the list the Domain
                // constructor gave them.
                if (emailSettingsMap.ContainsKey(domain.Id))
                {
                    domain.DomainEmailSettingsIdList = emailSettingsMap[domain.Id];
                }
            }

            return domainList;
        }

        public List<Domain> GetDomains(string condition)
        {
            // The connection is opened here and disposed after the email-settings lookup inside
            // the overload also finishes.
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                return GetDomains(dbConnection, condition);
            }
        }

        private List<Domain> CreateDomainList(DataTable table)
        {
            List<Domain> domainList = new List<Domain>();
            // Tracks the domain built from the previous row so later rows with the same Id add
            // only their server id.
            Domain lastDomain = null;

            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                foreach (DataRow rowObject in table.Rows)
                {
                    try
                    {
                        // A row whose Id cannot be read as int throws, is logged below, and is
                        // skipped without ending the loop.
                        int domainId = (int)rowObject[IdColumnName];

                        // Skip all other domains with the same id than the last id, to avoid repetitions caused by the Left Outer Join
                        if (lastDomain == null || lastDomain.Id != domainId)
                        {
                            // If CreateDomain returns null, lastDomain becomes null, so the next
                            // row with the same Id tries again and this row's server id is not
                            // recorded.
                            lastDomain = CreateDomain(rowObject);

                            if (lastDomain != null)
                            {
                                domainList.Add(lastDomain);
                            }
                        }

                        // The literal "SmtpServerId" must match the join-table column GetDomains
                        // selects; a null here means a domain with no linked server.
                        if (lastDomain != null && !rowObject.IsNull("SmtpServerId"))
                        {
                            // Adds to the domain created from this row or an earlier one with the
                            // same Id, gathering every server of the domain.
                            lastDomain.AddSmtpServer((int)rowObject["SmtpServerId"]);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }
                }
            }

            return domainList;
        }

        private Domain CreateDomain(DataRow row)
        {
            try
            {
                // Direct int casts throw on a database null, which the catch logs before returning
                // null; the as casts for the optional ids turn database nulls into null.
                int id = (int)row[IdColumnName];
                string name = row[MsDomainNameColumnName] as string;
                int msDomainId = (int)row[MsDomainIdColumnName];
                int? smsAccountId = row[SmsAccountIdColumnName] as int?;
                int? defaultDomainSettingsId = row[DefaultDomainSettingsIdColumnName] as int?;

                // The two null arguments are passed through as given; the SMTP servers and
                // email-settings ids are filled in later by CreateDomainList and GetDomains.
                return new Domain(id, name, msDomainId, smsAccountId, null, null, defaultDomainSettingsId);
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
