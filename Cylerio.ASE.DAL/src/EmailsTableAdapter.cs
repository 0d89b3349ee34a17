/*
 * Reads and writes rows of an email-address table through SQL text produced by a shared query
 * builder, with row values passed as command parameters. The constructor reads the column names
 * once from the typed dataset, and every insert, update, delete and select reuses them. Most
 * public methods open their own connection, build one or more commands on it, and return a row
 * count, a new id or a list of Email objects. A list comes back either through the shared select
 * path and CreateEmailList or, for joined results, through mapping each row by hand.
 * ConfirmEmailAddress moves a pending row from the confirmations table into this table. The
 * UpgradeTableTo methods add or widen columns for later schema versions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DAL.TableAdapters
{
	/// <summary>
	/// The inherited members tableName, databaseType, queryBuilder, CreateNewConnection,
	/// CreateParameter and CreateParameterList are used by every method below.
	/// </summary>
	public class EmailsTableAdapter : DataTableAdapter<DataSetEAS.EmailsDataTable>
	{
        #region Private_members
        /// <summary>
        /// These names are copied from a fresh EmailsDataTable so that SQL text and parameter names
        /// follow the typed dataset's schema. Parameter names are "@" plus one of these names,
        /// sometimes with a numeric row suffix.
        /// </summary>
        readonly string _idColumnName;
        readonly string _groupIdColumnName;
        readonly string _emailAddressColumnName;
        readonly string _userIdColumnName;
        readonly string _descriptionColumnName;
        readonly string _latitudeColumnName;
        readonly string _longitudeColumnName;
        readonly string _uniqueIdentifierColumnName;
        readonly string _countryCodeColumnName;
        readonly string _languageCodeColumnName;
        readonly string _edprColumnName;

        #endregion

        #region Constructor

        /// <summary>
        /// A throwaway EmailsDataTable is created only to read its column names. KeepConnectionOpen
        /// is a base-class setting that is switched on for every instance of this adapter.
        /// </summary>
        public EmailsTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            DataSetEAS.EmailsDataTable table = new DataSetEAS.EmailsDataTable();
            _idColumnName = table.IDColumn.ColumnName;
            _groupIdColumnName = table.GroupIdColumn.ColumnName;
            _emailAddressColumnName = table.EmailAddressColumn.ColumnName;
            _userIdColumnName = table.UserIdColumn.ColumnName;
            _descriptionColumnName = table.DescriptionColumn.ColumnName;
            _latitudeColumnName = table.LatitudeColumn.ColumnName;
            _longitudeColumnName = table.LongitudeColumn.ColumnName;
            _uniqueIdentifierColumnName = table.UniqueIdentifier_Column.ColumnName;
            _countryCodeColumnName = table.CountryCodeColumn.ColumnName;
            _languageCodeColumnName = table.LanguageCodeColumn.ColumnName;
            _edprColumnName = table.EdprColumn.ColumnName;
            KeepConnectionOpen = true;
        }

        #endregion


        #region Insert
        /// <summary>
        /// Inserts one email and returns the id produced by the base overload that takes a command
        /// and a connection. The unique identifier column appears in the statement only when
        /// insertUniqueIdentifier is true. A null, empty or whitespace-only address throws before
        /// any connection is opened.
        /// </summary>
        public int? InsertAndReturnId(Email email, bool insertUniqueIdentifier = false)
        {
            if (string.IsNullOrWhiteSpace(email.EmailAddress))
            {
                throw new ArgumentNullException("EmailAddress can't be empty");
            }

            using (DbConnection connection = CreateNewConnection(true))
            {
                // This list drives the SQL text, and the CreateParameter calls below must mirror
                // it. A column added here needs a matching parameter named "@" plus the same
                // column name.
                var queryList =
                        new List<string>
                            {
                                _groupIdColumnName,
                                _emailAddressColumnName,
                                _userIdColumnName,
                                _descriptionColumnName,
                                _latitudeColumnName,
                                _longitudeColumnName,
                                _countryCodeColumnName,
                                _languageCodeColumnName,
                                _edprColumnName
                            };
                // The optional column is appended last. Its parameter is added under the same
                // condition further down, which keeps the query text and the parameter set in
                // step.
                if (insertUniqueIdentifier)
                {
                    queryList.Add(_uniqueIdentifierColumnName);
                }

                DbCommand command = connection.CreateCommand();
                string insertQuery = queryBuilder.CreateInsertQueryWithParameters(tableName, queryList.ToArray());

                command.CommandText = insertQuery;
                // The coordinates are copied into locals because ValidateCoordinate takes them by
                // ref. Whatever it changes affects only these copies and never the email object
                // itself.
                double? latitude = email.Latitude;
                double? longitude = email.Longitude;
                Coordinate.ValidateCoordinate(ref latitude, ref longitude);
                CreateParameter(command, email.GroupId, "@" + _groupIdColumnName);
                CreateParameter(command, email.EmailAddress, "@" + _emailAddressColumnName);
                // A missing user id is stored as -1, not as a database null. For example, UserId
                // null writes -1 and UserId 7 writes 7.
                CreateParameter(command, email.UserId.HasValue ? email.UserId.Value : -1, "@" + _userIdColumnName);
                CreateParameter(command, email.Description, "@" + _descriptionColumnName);
                CreateParameter(command, latitude, "@" + _latitudeColumnName);
                CreateParameter(command, longitude, "@" + _longitudeColumnName);
                CreateParameter(command, email.CountryCode, "@" + _countryCodeColumnName);
                CreateParameter(command, email.LanguageCode, "@" + _languageCodeColumnName);
                CreateParameter(command, email.Edpr, "@" + _edprColumnName);

                if (insertUniqueIdentifier)
                {
                    CreateParameter(command, email.UniqueIdentifier, "@" + _uniqueIdentifierColumnName);
                }

                // Hands the prepared command and its open connection to the base overload, which
                // produces the returned id.
                return InsertAndReturnId(command, connection);
            }
        }

        /// <summary>
        /// Insert a collection of email into the database. Here we use the given approach to insert the row
        /// in the database so that to save time
        /// </summary>
        /// <param name="emails">The collection of emails</param>
        /// <returns>Int32 representing the rows affected</returns>
        public int Insert(Email[] emails)
        {
            // For Access database       
            if (databaseType == DatabaseType.Access || databaseType == DatabaseType.MsSqlCe)
            {
                // Access and MsSqlCe get one INSERT per email on a single shared connection. The
                // result is the sum of each statement's affected rows, so an empty array returns 0
                // without running anything.
                int rowsAffected = 0;
                using (DbConnection connection = CreateNewConnection(true))
                {
                    foreach (Email email in emails)
                    {
                        DbCommand command = connection.CreateCommand();

                        // A new command and query text are built for every email, so the parameter
                        // names here carry no row suffix.
                        string insertQuery = queryBuilder.CreateInsertQueryWithParameters(tableName, new string[]{_groupIdColumnName,
                                                                                                _emailAddressColumnName,
                                                                                                _userIdColumnName,
                                                                                                _descriptionColumnName,
                                                                                                _latitudeColumnName,
                                                                                                _longitudeColumnName,
                                                                                                _countryCodeColumnName,
                                                                                                _languageCodeColumnName,
                                                                                                _edprColumnName});

                        command.CommandText = insertQuery;
                        double? latitude = email.Latitude;
                        double? longitude = email.Longitude;
                        Coordinate.ValidateCoordinate(ref latitude, ref longitude);
                        CreateParameter(command, email.GroupId, "@" + _groupIdColumnName);
                        CreateParameter(command, email.EmailAddress, "@" + _emailAddressColumnName);
                        CreateParameter(command, email.UserId.HasValue ? email.UserId.Value : -1, "@" + _userIdColumnName);
                        CreateParameter(command, email.Description, "@" + _descriptionColumnName);
                        CreateParameter(command, latitude, "@" + _latitudeColumnName);
                        CreateParameter(command, longitude, "@" + _longitudeColumnName);
                        CreateParameter(command, email.CountryCode, "@" + _countryCodeColumnName);
                        CreateParameter(command, email.LanguageCode, "@" + _languageCodeColumnName);
                        CreateParameter(command, email.Edpr, "@" + _edprColumnName);

                        // The per-row counts accumulate. Three emails that each insert one row
                        // give a total of 3.
                        rowsAffected += command.ExecuteNonQuery();
                    }
                }
                return rowsAffected;
            }
            // For Mysql and other databases
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                // Other database types get a single statement covering all emails, built for
                // emails.Length rows. The loop below must add one parameter set per row with the
                // row index appended. With two emails and a column named EmailAddress, that gives
                // @EmailAddress0 and @EmailAddress1.
                command.CommandText = queryBuilder.CreateInsertQueryWithParameters(tableName, new string[]{_groupIdColumnName,
                                                                                                _emailAddressColumnName,
                                                                                                _userIdColumnName,
                                                                                                _descriptionColumnName,
                                                                                                _latitudeColumnName,
                                                                                                _longitudeColumnName,
                                                                                                _countryCodeColumnName,
                                                                                                _languageCodeColumnName,
                                                                                                _edprColumnName}, emails.Length, true);
                for (int i = 0; i < emails.Length; i++)
                {
                    Email email = emails[i];
                    // Each email's coordinates are validated on their own, and its parameters get
                    // suffix i so that they bind to row i of the statement.
                    double? latitude = email.Latitude;
                    double? longitude = email.Longitude;
                    Coordinate.ValidateCoordinate(ref latitude, ref longitude);
                    CreateParameter(command, email.GroupId, "@" + _groupIdColumnName + i.ToString());
                    CreateParameter(command, email.EmailAddress, "@" + _emailAddressColumnName + i.ToString());
                    CreateParameter(command, email.UserId.HasValue ? email.UserId.Value : -1, "@" + _userIdColumnName + i.ToString());
                    CreateParameter(command, email.Description, "@" + _descriptionColumnName + i.ToString());
                    CreateParameter(command, latitude, "@" + _latitudeColumnName + i.ToString());
                    CreateParameter(command, longitude, "@" + _longitudeColumnName + i.ToString());
                    CreateParameter(command, email.CountryCode, "@" + _countryCodeColumnName + i.ToString());
                    CreateParameter(command, email.LanguageCode, "@" + _languageCodeColumnName + i.ToString());
                    CreateParameter(command, email.Edpr, "@" + _edprColumnName + i.ToString());
                }

                // One ExecuteNonQuery inserts every row, so the return value is the count the
                // database reports for the whole statement.
                return command.ExecuteNonQuery();
            }
        }

        #endregion

        #region Validate
        /// <summary>
        /// Turns a pending confirmation, identified by its guid, into a row of this table. A lookup
        /// joins this table with the confirmations table and filters by the guid. When the lookup
        /// returns no row, an insert built from a select copies the confirmation's values across
        /// and the new id is returned. When a row comes back, nothing is inserted and null is
        /// returned. In both cases the confirmation row for the guid is deleted afterwards.
        /// </summary>
        public int? ConfirmEmailAddress(Guid guid)
        {
            int? emailId = null;
            // This table is used only to read the EmailGuid column name for the condition and the
            // parameter name.
            DataSetEAS.EmailConfirmationsDataTable confirmationTable = new DataSetEAS.EmailConfirmationsDataTable();

            // Confirmation columns are qualified with their table name because the join puts two
            // tables with overlapping column names into one query.
            string leftEmailConfirmationsName = EmailConfirmationsTableAdapter.tableName;
            //Email Confirmations Columns
            string leftGroupIdColumnName = EmailConfirmationsTableAdapter.tableName + "." + EmailConfirmationsTableAdapter.GroupIdColumnName;
            string leftEmailColumnName = EmailConfirmationsTableAdapter.tableName + "." + EmailConfirmationsTableAdapter.EmailAddressColumnName;
            string leftUserIdColumnName = EmailConfirmationsTableAdapter.tableName + "." + EmailConfirmationsTableAdapter.UserIdColumnName;
            string leftDescriptionColumnName = EmailConfirmationsTableAdapter.tableName + "." + EmailConfirmationsTableAdapter.DescriptionColumnName;
            string leftLatitudeColumnName = EmailConfirmationsTableAdapter.tableName + "." + EmailConfirmationsTableAdapter.LatitudeColumnName;
            string leftLongitudeColumnName = EmailConfirmationsTableAdapter.tableName + "." + EmailConfirmationsTableAdapter.LongitudeColumnName;
            string leftCountryCodeColumnName = EmailConfirmationsTableAdapter.tableName + "." + EmailConfirmationsTableAdapter.CountryCodeColumnName;
            string leftLanguageCodeColumnName = EmailConfirmationsTableAdapter.tableName + "." + EmailConfirmationsTableAdapter.LanguageCodeColumnName;

            //Emails Columns
            string rightGroupIdColumnName = tableName + "." + _groupIdColumnName;
            string rightEmailColumnName = tableName + "." + _emailAddressColumnName;

            string emailIdQueryColumnName = tableName + "." + _idColumnName;

            // EmailGuid is a string in respect to text columns
            string whereConditionEmailGuid = queryBuilder.CreateEqualsConditionWithParameter(confirmationTable.EmailGuidColumn.ColumnName);

            DataTable results = new DataTable();
            // Rows are paired by both group id and email address, the same pair that the unique
            // constraint from CreateTable keeps distinct.
            string leftTableName = queryBuilder.CreateLeftJoinQuery(tableName, leftEmailConfirmationsName, rightGroupIdColumnName + "=" + leftGroupIdColumnName + " AND " + rightEmailColumnName + "=" + leftEmailColumnName);
            string selectQuery = queryBuilder.CreateSelectQuery(new string[]{emailIdQueryColumnName,
                                                                             leftGroupIdColumnName,
                                                                             leftEmailColumnName}, leftTableName, whereConditionEmailGuid, null, true, false);
            // The same guid condition is reused by three commands. Each command gets its own guid
            // parameter, in string form, because a parameter belongs to a single command.
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                command.CommandText = selectQuery;
                CreateParameter(command, guid.ToString(), "@" + confirmationTable.EmailGuidColumn.ColumnName);
                using (DbDataAdapter dataAdapter = CreateDataAdapter())
                {
                    dataAdapter.SelectCommand = command;
                    dataAdapter.Fill(results);
                }


                //If null there is no entry in table Emails, thus insert in Table Emails
                if (results.Rows.Count == 0)
                {
                    // The select column order must match the insert column list below position by
                    // position, because an insert fed by a select takes the values in order.
                    string selectFromTempQuery = queryBuilder.CreateSelectQuery(new string[]{leftGroupIdColumnName,
                                                                                              leftEmailColumnName,
                                                                                              leftUserIdColumnName,
                                                                                              leftDescriptionColumnName,
                                                                                              leftLatitudeColumnName,
                                                                                              leftLongitudeColumnName,
                                                                                              leftCountryCodeColumnName,
                                                                                              leftLanguageCodeColumnName}, leftEmailConfirmationsName, whereConditionEmailGuid, null, false, false);

                    // UniqueIdentifier and Edpr are not among the copied columns.
                    string insertQuery = queryBuilder.CreateInsertSelectQuery(tableName, new string[]{_groupIdColumnName,
                                                                                                       _emailAddressColumnName,
                                                                                                       _userIdColumnName,
                                                                                                       _descriptionColumnName,
                                                                                                       _latitudeColumnName,
                                                                                                       _longitudeColumnName,
                                                                                                       _countryCodeColumnName,
                                                                                                       _languageCodeColumnName}, selectFromTempQuery);
                    command = connection.CreateCommand();
                    command.CommandText = insertQuery;

                    CreateParameter(command, guid.ToString(), "@" + confirmationTable.EmailGuidColumn.ColumnName);

                    // The new id comes from the base InsertAndReturnId overload, running on the
                    // same connection as the lookup.
                    emailId = InsertAndReturnId(command, connection);
                }

                // The confirmation is deleted whether or not an insert happened, so a second call
                // with the same guid finds no confirmation row.
                string deleteQuery = queryBuilder.CreateDeleteQuery(leftEmailConfirmationsName, whereConditionEmailGuid);

                command = connection.CreateCommand();
                command.CommandText = deleteQuery;
                CreateParameter(command, guid.ToString(), "@" + confirmationTable.EmailGuidColumn.ColumnName);

                // The delete's affected-row count is discarded; the method reports only the id.
                command.ExecuteNonQuery();

                return emailId;
            }
        }

        #endregion

        #region Updates
        /// <summary>
        /// Updates the editable columns of the row whose ID equals email.Id and returns the
        /// affected row count, which is 0 when no row has that id. GroupId, UserId and the unique
        /// identifier are not in the SET list, so they keep their stored values. A blank address
        /// throws before anything runs.
        /// </summary>
        public int UpdateQuery(Email email)
        {
            if (string.IsNullOrWhiteSpace(email.EmailAddress))
            {
                throw new ArgumentNullException("EmailAddress can't be empty");
            }

            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                string whereCondition = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName);
                string updateQuery = queryBuilder.CreateUpdateQueryWithParameters(tableName, new string[]{_emailAddressColumnName,
                                                                                                                _descriptionColumnName,
                                                                                                                _latitudeColumnName,
                                                                                                                _longitudeColumnName,
                                                                                                                _countryCodeColumnName,
                                                                                                                _languageCodeColumnName,
                                                                                                                _edprColumnName}, whereCondition);
                command.CommandText = updateQuery;
                double? latitude = email.Latitude;
                double? longitude = email.Longitude;
                Coordinate.ValidateCoordinate(ref latitude, ref longitude);
                CreateParameter(command, email.EmailAddress, "@" + _emailAddressColumnName);
                CreateParameter(command, email.Description, "@" + _descriptionColumnName);
                CreateParameter(command, latitude, "@" + _latitudeColumnName);
                CreateParameter(command, longitude, "@" + _longitudeColumnName);
                CreateParameter(command, email.CountryCode, "@" + _countryCodeColumnName);
                CreateParameter(command, email.LanguageCode, "@" + _languageCodeColumnName);
                CreateParameter(command, email.Edpr, "@" + _edprColumnName);
                // The ID parameter feeds the where condition and is added after all the SET
                // parameters.
                CreateParameter(command, email.Id, "@" + _idColumnName);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Works like UpdateQuery but matches rows by UniqueIdentifier and also rewrites GroupId,
        /// so a matched row can move to another group. Every row that carries the identifier is
        /// updated. This method does not check the address for blanks before updating.
        /// </summary>
        public int UpdateQueryByUniqueIdentifier(Email email)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                string whereCondition = queryBuilder.CreateEqualsConditionWithParameter(_uniqueIdentifierColumnName);

                // we identify the email address based on the unique ID
                string updateQuery = queryBuilder.CreateUpdateQueryWithParameters(tableName, new string[]{_emailAddressColumnName,
                                                                                                                _descriptionColumnName,
                                                                                                                _latitudeColumnName,
                                                                                                                _longitudeColumnName, 
                                                                                                                _groupIdColumnName,
                                                                                                                _countryCodeColumnName,
                                                                                                                _languageCodeColumnName,
                                                                                                                _edprColumnName}, whereCondition);
                command.CommandText = updateQuery;
                double? latitude = email.Latitude;
                double? longitude = email.Longitude;
                Coordinate.ValidateCoordinate(ref latitude, ref longitude);
                CreateParameter(command, email.EmailAddress, "@" + _emailAddressColumnName);
                CreateParameter(command, email.Description, "@" + _descriptionColumnName);
                CreateParameter(command, latitude, "@" + _latitudeColumnName);
                CreateParameter(command, longitude, "@" + _longitudeColumnName);
                CreateParameter(command, email.GroupId, "@" + _groupIdColumnName);
                CreateParameter(command, email.CountryCode, "@" + _countryCodeColumnName);
                CreateParameter(command, email.LanguageCode, "@" + _languageCodeColumnName);
                CreateParameter(command, email.Edpr, "@" + _edprColumnName);
                CreateParameter(command, email.UniqueIdentifier, "@" + _uniqueIdentifierColumnName);

                return command.ExecuteNonQuery();
            }
        }

        #endregion

        #region Deletes

        /// <summary>
        /// Deletes every row whose UniqueIdentifier equals the argument and returns how many rows
        /// were removed, or 0 when none match.
        /// </summary>
        public int DeleteEmailByUniqueIdentifier(string uniqueIdentifier)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                string condition = queryBuilder.CreateEqualsConditionWithParameter(_uniqueIdentifierColumnName, "@" + _uniqueIdentifierColumnName);
                string deleteQuery = queryBuilder.CreateDeleteQuery(tableName, condition);

                command.CommandText = deleteQuery;

                CreateParameter(command, uniqueIdentifier, _uniqueIdentifierColumnName);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes the rows whose ID is in idList. The array of nulls given to the builder supplies
        /// only a length, so three ids give three placeholders. CreateParameterList then adds the
        /// values under the ID column name, and both are sized from idList.Count.
        /// </summary>
        public int DeleteEmailListById(List<int> idList)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                string condition = queryBuilder.CreateConditionWithInWithParameters(_idColumnName, new string[idList.Count], false, true);
                string deleteQuery = queryBuilder.CreateDeleteQuery(tableName, condition);

                command.CommandText = deleteQuery;
                CreateParameterList(idList, command, _idColumnName);
                
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes all emails that belong to any of the listed groups, built the same way as the
        /// id-list delete. The return value is the total removed across all groups.
        /// </summary>
        public int DeleteByGroupId(List<int> groupIdList)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                string whereCondition = queryBuilder.CreateConditionWithInWithParameters(_groupIdColumnName, new string[groupIdList.Count], false, true);
                string command_text = queryBuilder.CreateDeleteQuery(tableName, whereCondition);

                command.CommandText = command_text;
                CreateParameterList(groupIdList, command, _groupIdColumnName);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes one address from several groups in a single statement. The group IN condition
        /// and the address equality are combined into one where clause. The address parameter uses
        /// the plain "@" plus column name form used for equality conditions throughout this class.
        /// </summary>
        public int DeleteByGroupIdAndEmailAddress(List<int> groupIds, string emailAddress)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                string groupIdCondition = queryBuilder.CreateConditionWithInWithParameters(_groupIdColumnName, new string[groupIds.Count], false, true);
                string emailCondition = queryBuilder.CreateEqualsConditionWithParameter(_emailAddressColumnName, null, false, false);
                string condition = queryBuilder.CombineConditions(new List<string>() { groupIdCondition, emailCondition }, true);
                string deleteQuery = queryBuilder.CreateDeleteQuery(tableName, condition);

                command.CommandText = deleteQuery;
                CreateParameterList(groupIds, command, _groupIdColumnName);
                CreateParameter(command, emailAddress, "@" + _emailAddressColumnName);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Same delete, but the groups are given by alias. A sub-select on the groups table turns
        /// the aliases into ids inside the SQL, so no separate lookup is run. The
        /// GroupsTableAdapter is created only to read its table's column names, and the alias
        /// parameters are named after its alias column.
        /// </summary>
        public int DeleteByGroupAliasAndEmailAddress(List<int> groupAliases, string emailAddress)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                GroupsTableAdapter groupsTableAdapter = new GroupsTableAdapter(databaseType);
                string aliasCondition = queryBuilder.CreateConditionWithInWithParameters(groupsTableAdapter.AliasColumnName, new string[groupAliases.Count], false, true);
                string idQuery = queryBuilder.CreateSelectQuery(new string[]{groupsTableAdapter.IdColumnName}, GroupsTableAdapter.tableName, aliasCondition, null, false, false);

                string groupIdCondition = queryBuilder.CreateConditionWithIn(_groupIdColumnName, idQuery);
                string emailCondition = queryBuilder.CreateEqualsConditionWithParameter(_emailAddressColumnName, null, false, false);

                string condition = queryBuilder.CombineConditions(new List<string>() { groupIdCondition, emailCondition }, true);
                command.CommandText = queryBuilder.CreateDeleteQuery(tableName, condition);
                CreateParameterList(groupAliases, command, groupsTableAdapter.AliasColumnName);
                CreateParameter(command, emailAddress, "@" + _emailAddressColumnName);

                return command.ExecuteNonQuery();
            }

        }

        #endregion

        /// <summary>
        /// Returns all emails that share the identifier, or an empty list when none match. The
        /// parameter is attached before GetEmailList sets the command text; parameters and text are
        /// only brought together when the command runs.
        /// </summary>
        public List<Email> GetEmailsByUniqueIdentifier(string uniqueIdentifier)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                CreateParameter(command, uniqueIdentifier, _uniqueIdentifierColumnName);
                string condition = queryBuilder.CreateEqualsConditionWithParameter(_uniqueIdentifierColumnName, "@" + _uniqueIdentifierColumnName);
                return GetEmailList(condition, null, command);
            }
        }

        /// <summary>
        /// Returns the emails whose ID is in idList, or an empty list when none match. The IN
        /// placeholders and the parameter list are both sized from idList.Count.
        /// </summary>
        public List<Email> GetEmailsById(List<int> idList)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                CreateParameterList(idList, command, _idColumnName);
                string whereCondition = queryBuilder.CreateConditionWithInWithParameters(_idColumnName, new string[idList.Count], false, true);

                return GetEmailList(whereCondition, null, command);
            }
        }


        /// <summary>
        /// Returns the emails of the given groups, optionally as one page. Paging applies only when
        /// both startIndex and count are given; if either is null, the whole result is returned.
        /// Neither paged query adds an ORDER BY.
        /// </summary>
        public List<Email> GetEmailListByGroupIdList(List<int> groupIdList, int? startIndex = null, int? count = null)
        {
            // The condition is built before the connection opens. It is then reused by either
            // paging branch or by the unpaged read.
            string whereCondition = queryBuilder.CreateConditionWithInWithParameters(_groupIdColumnName, new string[groupIdList.Count], false, true);
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                CreateParameterList(groupIdList, command, _groupIdColumnName);
                List<Email> emailList = null;
                if (startIndex != null && count != null)
                {
                    DataSetEAS.EmailsDataTable table = new DataSetEAS.EmailsDataTable();
                    if (databaseType == DatabaseType.MySql)
                    {
                        // MySQL pages in SQL with LIMIT offset, count. With startIndex 10 and
                        // count 5, this returns rows 11 to 15 of the filtered result.
                        string query = string.Format("SELECT * FROM {0} ", tableName);
                        query += whereCondition;
                        query += string.Format(" LIMIT {0}, {1};", startIndex.Value, count.Value);

                        command.CommandText = query;
                        using (DbDataAdapter dataAdapter = CreateDataAdapter())
                        {
                            dataAdapter.SelectCommand = command;
                            dataAdapter.Fill(table);
                        }
                        emailList = CreateEmailList(table);
                    }
                    else
                    {
                        // Other databases fetch the first startIndex + count rows with TOP and cut
                        // the page out in memory. With startIndex 10 and count 5, TOP 15 is
                        // requested. Fifteen rows give items 10 to 14. Twelve rows give items 10
                        // and 11, since rangeCount is min(5, 12 - 10) = 2. Eight rows give null,
                        // because the start lies past the end.
                        string query = string.Format("SELECT TOP {0} * FROM {1} ", startIndex.Value + count.Value, tableName);
                        query += whereCondition;
                        query += ";";

                        command.CommandText = query;
                        using (DbDataAdapter dataAdapter = CreateDataAdapter())
                        {
                            dataAdapter.SelectCommand = command;
                            dataAdapter.Fill(table);
                        }
                        emailList = CreateEmailList(table);
                        if (emailList != null)
                        {
                            if (startIndex.Value < emailList.Count)
                            {
                                int rangeCount = Math.Min(count.Value, emailList.Count - startIndex.Value);
                                return emailList.GetRange(startIndex.Value, rangeCount);
                            }
                            // On this path a page that starts beyond the available rows yields
                            // null rather than an empty list, so callers need to handle null.
                            return null;
                        }
                    }
                }
                else
                {
                    // Without paging, the shared select path is used, which produces an empty list
                    // when nothing matches.
                    emailList = GetEmailList(whereCondition, null, command);
                }
                return emailList;
            }
        }

        /// <summary>
        /// Finds one address within any of the given groups. Under the unique constraint created in
        /// CreateTable, at most one row per group can match.
        /// </summary>
        public List<Email> GetEmailListByGroupIdAndEmailAddress(List<int> groupIds, string emailAddress)
        {
            string groupIdCondition = queryBuilder.CreateConditionWithInWithParameters(_groupIdColumnName, new string[groupIds.Count], false, true);
            string emailCondition = queryBuilder.CreateEqualsConditionWithParameter(_emailAddressColumnName, null, false, false);

            string whereCondition = queryBuilder.CombineConditions(new List<string>() { groupIdCondition, emailCondition }, true);
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                CreateParameterList(groupIds, command, _groupIdColumnName);
                CreateParameter(command, emailAddress, "@" + _emailAddressColumnName);
                return GetEmailList(whereCondition, null, command);
            }
        }

        /// <summary>
        /// The reverse shape: one group and several addresses. The loop names each address
        /// parameter "@" plus the address column name plus its index, 0, 1, 2 and so on, so two
        /// addresses give suffixes 0 and 1. That naming must stay in step with the placeholders the
        /// builder writes into the IN condition.
        /// </summary>
        public List<Email> GetEmailListByGroupIdAndEmailAddresses(int groupId, List<string> emailAddresses)
        {
            string groupIdCondition = queryBuilder.CreateEqualsConditionWithParameter(_groupIdColumnName);
            string emailCondition = queryBuilder.CreateConditionWithInWithParameters(_emailAddressColumnName, new string[emailAddresses.Count], false, false);

            string whereCondition = queryBuilder.CombineConditions(new List<string>() { groupIdCondition, emailCondition }, true);
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                CreateParameter(command, groupId, "@" + _groupIdColumnName);
                for (int i = 0; i < emailAddresses.Count; i++)
                {
                    string emailAddress = emailAddresses[i];
                    CreateParameter(command, emailAddress, "@" + _emailAddressColumnName + i.ToString());
                }
                return GetEmailList(whereCondition, null, command);
            }
        }

        /// <summary>
        /// As in the alias delete, a sub-select maps the aliases to group ids inside the SQL. The
        /// address equality is then applied alongside it.
        /// </summary>
        public List<Email> GetEmailListByGroupAliasAndEmailAddress(List<int> groupAliases, string emailAddress)
        {
            GroupsTableAdapter groupsTableAdapter = new GroupsTableAdapter(databaseType);
            string aliasCondition = queryBuilder.CreateConditionWithInWithParameters(groupsTableAdapter.AliasColumnName, new string[groupAliases.Count], false, true);
            string idQuery = queryBuilder.CreateSelectQuery(new string[]{groupsTableAdapter.IdColumnName}, GroupsTableAdapter.tableName, aliasCondition, null, false, false);

            string groupIdCondition = queryBuilder.CreateConditionWithIn(_groupIdColumnName, idQuery);
            string emailCondition = queryBuilder.CreateEqualsConditionWithParameter(_emailAddressColumnName, null, false, false);

            string whereCondition = queryBuilder.CombineConditions(new List<string>() { groupIdCondition, emailCondition }, true);
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                CreateParameterList(groupAliases, command, groupsTableAdapter.AliasColumnName);
                CreateParameter(command, emailAddress, "@" + _emailAddressColumnName);
                return GetEmailList(whereCondition, null, command);
            }
        }

        /// <summary>
        /// Get the emails which are information form the ActiveOutput table.
        /// Here the parameters are alert id and apsid from the alert type 
        /// </summary>
        /// <param name="alertId">the alert Id</param>
        /// <param name="aseId">the apsid</param>
        /// <returns>A list of Emails</returns>
        public List<Email> GetEmailListByActiveOutputIdList(int alertId, int? aseId = null)
        {
            List<Email> emailList = new List<Email>();

            DataTable emailListTable = new DataTable();
            // Active-output rows are filtered by alert id and by kind, and by ase id only when one
            // is given. When aseId is null, its condition stays null and no parameter is added for
            // it.
            string alertIdCondition = queryBuilder.CreateEqualsConditionWithParameter(ActiveOutputTableAdapter.AlertIdColumnName, null, false, true);
            string kindCondition = queryBuilder.CreateEqualsConditionWithParameter(ActiveOutputTableAdapter.KindColumnName, null, false, false);
            string aseIdCondition = null;
            if (aseId != null)
            {
                aseIdCondition = queryBuilder.CreateEqualsConditionWithParameter(ActiveOutputTableAdapter.AseIdColumnName, null, false, false);
            }
            string whereCondition = queryBuilder.CombineConditions(new List<string>() { alertIdCondition, kindCondition, aseIdCondition }, true);

            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                CreateParameter(command, alertId, "@" + ActiveOutputTableAdapter.AlertIdColumnName);
                // Kind is compared with the string that OutputTypeConverter produces for
                // OutputType.Email, not with the enum value.
                CreateParameter(command, OutputTypeConverter.OutputTypeToString(OutputType.Email), "@" + ActiveOutputTableAdapter.KindColumnName);
                if (aseId != null)
                {
                    CreateParameter(command, aseId.Value, "@" + ActiveOutputTableAdapter.AseIdColumnName);
                }
                // The inner join links each active output's KindId to an email ID, so only outputs
                // that point at existing email rows produce results. Selecting tableName.* keeps
                // only this table's columns.
                string innerJoin = string.Format("{0} INNER JOIN {1} ON {2} = {3}", tableName, ActiveOutputTableAdapter.tableName, tableName + "." + _idColumnName, ActiveOutputTableAdapter.tableName + "." + ActiveOutputTableAdapter.KindIdColumnName);

                string selectQuery = queryBuilder.CreateSelectQuery(new string[] { tableName + ".*" }, innerJoin, whereCondition);

                command.CommandText = selectQuery;
                using (DbDataAdapter adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(emailListTable);
                }
                // The result is a plain DataTable, not an EmailsDataTable. Its rows are plain
                // DataRows that cannot be cast to EmailsRow, so they are mapped column by column
                // here.
                if (emailListTable.Rows != null && emailListTable.Rows.Count > 0)
                {
                    foreach (DataRow row in emailListTable.Rows)
                    {
                        try
                        {
                            // "as" turns DBNull into null for the nullable columns, while the int
                            // casts for ID and GroupId throw on DBNull. A failing row is logged
                            // and skipped, so one bad row does not lose the rest. The unique
                            // identifier argument is passed as null here.
                            Email email = new Email((int)row[_idColumnName], row[_latitudeColumnName] as double?, row[_longitudeColumnName] as double?, default(double?),
                                 row[_descriptionColumnName] as string, row[_countryCodeColumnName] as string, row[_languageCodeColumnName] as string,
                                (int)row[_groupIdColumnName], row[_userIdColumnName] as int?, row[_emailAddressColumnName] as string, null, row[_edprColumnName] as string);
                            emailList.Add(email);
                        }
                        catch (Exception e)
                        {
                            Logger.LogException(e);
                        }
                    }
                }
            }
            return emailList;
        }

        /// <summary>
        /// Creates the table with a unique constraint on group id plus email address, so the same
        /// address cannot be stored twice in one group. Only MsSql gets the Emails_ prefix; for
        /// other types prefix stays null and concatenates as empty. With columns named GroupId and
        /// EmailAddress, the names would be uc_Emails_GroupIdEmailAddress and
        /// uc_GroupIdEmailAddress.
        /// </summary>
        public override bool CreateTable(DbConnection dbConnection)
        {
            string prefix = null;
            if (databaseType == DatabaseType.MsSql)
            {
                prefix = "Emails_";
            }
            string uniqueConstraintName = "uc_" + prefix + _groupIdColumnName + _emailAddressColumnName;
            string uniqueConstraintQuery = queryBuilder.CreateUniqueConstraintQuery(uniqueConstraintName, new string[] { _groupIdColumnName, _emailAddressColumnName });
            return base.CreateTable(new string[] { uniqueConstraintQuery }, dbConnection);
        }

        /// <summary>
        /// Adds the Latitude and Longitude columns as two separate ALTER TABLE statements. Any
        /// exception is logged and turned into false. Statements that ran before a failure are not
        /// undone by this method.
        /// </summary>
        public bool UpgradeTableTo3_1_0_0()
        {
            try
            {
                using (DbConnection connection = CreateNewConnection(true))
                {
                    //Latitude
                    DbCommand command = connection.CreateCommand();
                    // The column definitions are generated from the typed dataset's DataColumn
                    // objects.
                    DataSetEAS.EmailsDataTable table = new DataSetEAS.EmailsDataTable();
                    string column = queryBuilder.CreateColumn(table.LatitudeColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    //Longitude
                    command = connection.CreateCommand();
                    column = queryBuilder.CreateColumn(table.LongitudeColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                    command.ExecuteNonQuery();

                }
                return true;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return false;
        }

        /// <summary>
        /// Adds the unique identifier column, with the same log-and-return-false handling as the
        /// other upgrades.
        /// </summary>
        public bool UpgradeTableTo3_7_0_0()
        {
            try
            {
                using (DbConnection connection = CreateNewConnection(true))
                {
                    DbCommand command = connection.CreateCommand();
                    DataSetEAS.EmailsDataTable table = new DataSetEAS.EmailsDataTable();
                    string column = queryBuilder.CreateColumn(table.UniqueIdentifier_Column);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                    command.ExecuteNonQuery();

                }
                return true;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return false;
        }

        /// <summary>
        /// Adds CountryCode, then LanguageCode. Returning true inside the using block still
        /// disposes the connection before the method returns.
        /// </summary>
        public bool UpgradeTableTo3_8_0_0()
        {
            try
            {
                using (DbConnection connection = CreateNewConnection(true))
                {
                    //Country Code
                    DbCommand command = connection.CreateCommand();
                    DataSetEAS.EmailsDataTable table = new DataSetEAS.EmailsDataTable();
                    string column = queryBuilder.CreateColumn(table.CountryCodeColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    //Language Code
                    command = connection.CreateCommand();
                    column = queryBuilder.CreateColumn(table.LanguageCodeColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return false;
        }

        /// <summary>
        /// Widens the Description column to varchar(max), but only on MsSql. For every other
        /// database type it does nothing and reports success. The connection comes from the caller,
        /// and this method does not dispose it.
        /// </summary>
        public bool UpgradeTableTo3_13_0_0(DbConnection dbConnection)
        {
            try
            {
                if (databaseType == DatabaseType.MsSql)
                {
                    DbCommand command = dbConnection.CreateCommand();
                    // The table and column names are formatted directly into the text because
                    // identifiers cannot be bound as parameters.
                    command.CommandText = String.Format("ALTER TABLE {0} ALTER COLUMN {1} varchar(max)", tableName, _descriptionColumnName);
                    command.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return false;
        }

        /// <summary>
        /// Adds the Edpr column for every database type on the caller's connection, which this
        /// method does not dispose. Failures are logged and reported as false.
        /// </summary>
        public bool UpgradeTableTo3_21_0_0(DbConnection dbConnection)
        {
            try
            {
                DbCommand command = dbConnection.CreateCommand();
                DataSetEAS.EmailsDataTable table = new DataSetEAS.EmailsDataTable();
                string column = queryBuilder.CreateColumn(table.EdprColumn);
                command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                command.ExecuteNonQuery();
                return true;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return false;
        }


        #region Private_methods

        /// <summary>
        /// Shared read path. The caller creates the command and its parameters; this method sets
        /// the select text from the condition and order, then fills a typed EmailsDataTable whose
        /// rows can later be cast to EmailsRow.
        /// </summary>
        private DataSetEAS.EmailsDataTable GetEmailDataTable(string condition, string orderBy, DbCommand command)
        {
            DataSetEAS.EmailsDataTable table = new DataSetEAS.EmailsDataTable();
            string query = queryBuilder.CreateSelectQuery(null, tableName, condition, orderBy);
            command.CommandText = query;
            using (DbDataAdapter adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(table);
            }
            return table;
        }

        /// <summary>
        /// Maps the filled table straight to Email objects. An empty result gives an empty list,
        /// never null.
        /// </summary>
        private List<Email> GetEmailList(string condition, string orderBy, DbCommand command)
        {
            return CreateEmailList(GetEmailDataTable(condition, orderBy, command));
        }

        /// <summary>
        /// Same as GetEmailList, but with a fixed order clause. The clause names the EmailAddress
        /// column as a literal rather than through _emailAddressColumnName.
        /// </summary>
        private List<Email> GetEmailListOrderedByEmail(string condition, DbCommand command)
        {
            const string orderBy = "ORDER BY EmailAddress";
            return CreateEmailList(GetEmailDataTable(condition, orderBy, command));
        }


        /// <summary>
        /// Latitude and Longitude go through the IsNull checks because reading a DBNull value
        /// through a typed-row property throws, so null coordinates stay null. The fourth Email
        /// argument is null here.
        /// </summary>
        private static Email CreateEmail(DataSetEAS.EmailsRow row)
        {

            double? latitude = row.IsLatitudeNull() ? (double?)null : row.Latitude;
            double? longitude = row.IsLongitudeNull() ? (double?)null : row.Longitude;
            
            return new Email(row.ID, latitude, longitude, null, row.Description, 
                    row.CountryCode, row.LanguageCode, row.GroupId, row.UserId, row.EmailAddress, 
                    row.UniqueIdentifier_, row.Edpr);
        }

        /// <summary>
        /// Casts each row to EmailsRow, so the table must be an EmailsDataTable. A null or empty
        /// table yields an empty list rather than null.
        /// </summary>
        private static List<Email> CreateEmailList(DataTable table)
        {
            List<Email> emailList = new List<Email>();
            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                emailList.AddRange(table.Rows.Cast<DataSetEAS.EmailsRow>().Select(CreateEmail).Where(email => email != null));
            }
            return emailList;
        }

        #endregion
    }

}
