/*
 * Reads and writes rows of the Sms table of the typed EAS dataset using hand-built SQL, and maps
 * them to and from Sms model objects. Most public methods open their own connection with
 * CreateNewConnection. They build SQL through the inherited queryBuilder, bind values with
 * CreateParameter under names made of "@" plus a cached column name, and execute. Reads funnel
 * through GetSmsList, GetSmsDataTable, CreateSmsList and CreateSms. Methods that bind coordinates
 * first pass them through Coordinate.ValidateCoordinate, and the insert methods store a missing
 * user id as -1. ConfirmSms moves a pending entry from the SMS confirmations table into Sms, and
 * the UpgradeTableTo methods add or alter columns for schema upgrades.
 */
namespace Cylerio.ASE.DAL.TableAdapters
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Globalization;
    using System.Linq;
    using Cylerio.ASE.DataModel.Sms;
    using Cylerio.CommonLibrary.Database;
    using Cylerio.CommonLibrary.Logging;

    using CommonLibraryAlertsLocationCoordinate = Cylerio.ASE.DataModel.Alerts.Location.Coordinate;
    using CommonLibraryAseCommonLibrary = Cylerio.ASE.CommonLibrary.OutputType;
    using CommonLibraryAseCommonLibraryOutputTypeConverter = Cylerio.ASE.CommonLibrary.OutputTypeConverter;
    using CommonLibraryDataModelSms = Cylerio.ASE.DataModel.Sms.Sms;

    #endregion

    /// <summary>
    /// Adapter for the typed Sms table. Members used here but not declared, such as tableName,
    /// databaseType, queryBuilder, Adapter, CreateNewConnection, CreateParameter and
    /// CreateParameterList, are inherited.
    /// </summary>
    public class SmsTableAdapter : DataTableAdapter<DataSetEAS.SmsDataTable>
    {
        /// <summary>
        /// Column names are cached once per instance from a fresh SmsDataTable, so every SQL string
        /// here uses the names of the typed dataset schema. Renaming a dataset column changes the
        /// generated SQL with no edit in this class.
        /// </summary>
        private readonly string _idColumnName;

        private readonly string _groupIdColumnName;

        private readonly string _phoneNumberColumnName;

        private readonly string _userIdColumnName;
        
        private readonly string _descriptionColumnName;

        private readonly string _latitudeColumnName;

        private readonly string _longitudeColumnName;

        private readonly string _uniqueIdentifierColumnName;

        private readonly string _countryCodeColumnName;

        private readonly string _languageCodeColumnName;

        private readonly string _edprColumnName;
        
        public SmsTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            // This typed table is created only to read column names and is never filled.
            DataSetEAS.SmsDataTable smsTable = new DataSetEAS.SmsDataTable();
            this._idColumnName = smsTable.IDColumn.ColumnName;
            this._groupIdColumnName = smsTable.GroupIdColumn.ColumnName;
            // The phone number field maps to the GSMNumber column, so phone number parameters and
            // conditions throughout use this name.
            this._phoneNumberColumnName = smsTable.GSMNumberColumn.ColumnName;
            this._userIdColumnName = smsTable.UserIdColumn.ColumnName;
            this._descriptionColumnName = smsTable.DescriptionColumn.ColumnName;
            this._latitudeColumnName = smsTable.LatitudeColumn.ColumnName;
            this._longitudeColumnName = smsTable.LongitudeColumn.ColumnName;
            // The dataset column is UniqueIdentifier_, with the trailing underscore; SQL only ever
            // uses this cached name.
            this._uniqueIdentifierColumnName = smsTable.UniqueIdentifier_Column.ColumnName;
            this._countryCodeColumnName = smsTable.CountryCodeColumn.ColumnName;
            this._languageCodeColumnName = smsTable.LanguageCodeColumn.ColumnName;
            this._edprColumnName = smsTable.EdprColumn.ColumnName;
            this.KeepConnectionOpen = true;
        }

        /// <summary>
        /// Upserts one row with MySQL's INSERT ... ON DUPLICATE KEY UPDATE syntax. When a row is
        /// inserted it returns the new identity; otherwise it returns the raw affected-row count.
        /// </summary>
        public int? InsertOrUpdate(Sms sms)
        {
            int? result = null;
            using (DbConnection dbConnection = CreateNewConnection())
            {
                var command = dbConnection.CreateCommand();
                // On a duplicate key only description, latitude, longitude and Edpr are
                // overwritten, and the existing row keeps its group id, phone number and user id.
                // This statement never writes country and language codes.
                command.CommandText = string.Format(
                    "insert into {0} ({1}, {2}, {3}, {4}, {5}, {6}, {7}) values(@{1}, @{2}, @{3}, @{4}, @{5}, @{6}, @{7}) on duplicate key update {4}=values({4}), {5}=values({5}), {6}=values({6}), {7}=values({7});", 
                    tableName,
                    _groupIdColumnName,
                    _phoneNumberColumnName,
                    _userIdColumnName,
                    _descriptionColumnName,
                    _latitudeColumnName,
                    _longitudeColumnName,
                    _edprColumnName);                    
                double? latitude = sms.Latitude;
                double? longitude = sms.Longitude;
                // Properties can't be passed by ref, so the coordinates are copied into locals
                // that the helper may replace; the sms object keeps its original values.
                CommonLibraryAlertsLocationCoordinate.ValidateCoordinate(ref latitude, ref longitude);                

                CreateParameter(command, sms.GroupId, "@" + _groupIdColumnName);
                CreateParameter(command, sms.PhoneNumber, "@" + _phoneNumberColumnName, DbType.String);
                // A null UserId is stored as -1 instead of a database null.
                CreateParameter(command, sms.UserId.HasValue ? sms.UserId.Value : -1, "@" + _userIdColumnName);
                CreateParameter(command, sms.Description, "@" + _descriptionColumnName, DbType.String);                
                CreateParameter(command, latitude, "@" + _latitudeColumnName);
                CreateParameter(command, longitude, "@" + _longitudeColumnName);
                CreateParameter(command, sms.Edpr, "@" + _edprColumnName);
                int rowsAffected = command.ExecuteNonQuery();
                // MySQL reports 1 affected row for a fresh insert, 2 when an existing row was
                // changed and 0 when it already held the same values, so only 1 is treated as an
                // insert.
                if (rowsAffected == 1)
                {
                    // Insert
                    command = dbConnection.CreateCommand();
                    // Identity values are tracked per connection, so this query must run on the
                    // same dbConnection as the insert, before the using block disposes it.
                    command.CommandText = queryBuilder.CreateSelectIdentityQuery();
                    result = Convert.ToInt32(command.ExecuteScalar());
                }
                else
                {
                    // Update
                    result = rowsAffected;
                }
            }

            return result;
        }

        /// <summary>
        /// Inserts one row and returns its generated id through the inherited
        /// InsertAndReturnId(command, connection) overload. The unique identifier column is part of
        /// the statement only when insertUniqueIdentifier is true.
        /// </summary>
        public int? InsertAndReturnId(Sms sms, bool insertUniqueIdentifier = false)
        {
            // Null, empty and whitespace-only phone numbers are rejected before any connection is
            // opened.
            if (string.IsNullOrWhiteSpace(sms.PhoneNumber))
            {
                throw new ArgumentNullException("Phone number can't be empty");
            }

            int? id;
            using (DbConnection dbConnection = CreateNewConnection())
            {
                List<string> columns = new List<string>
                    {
                        this._groupIdColumnName, 
                        this._phoneNumberColumnName, 
                        this._userIdColumnName, 
                        this._descriptionColumnName, 
                        this._latitudeColumnName, 
                        this._longitudeColumnName, 
                        this._countryCodeColumnName, 
                        this._languageCodeColumnName, 
                        this._edprColumnName
                    };
                // The optional column is appended last, and its parameter is also bound last
                // below, so the column list and the parameters stay in the same order.
                if (insertUniqueIdentifier)
                {
                    columns.Add(_uniqueIdentifierColumnName);
                }

                var command = dbConnection.CreateCommand();
                // Each parameter bound below must be named "@" plus one of these column names, so
                // adding a column here needs a matching CreateParameter call.
                string query = queryBuilder.CreateInsertQueryWithParameters(tableName, columns.ToArray());
                command.CommandText = query;
                double? latitude = sms.Latitude;
                double? longitude = sms.Longitude;
                CommonLibraryAlertsLocationCoordinate.ValidateCoordinate(ref latitude, ref longitude);                

                CreateParameter(command, sms.GroupId, "@" + _groupIdColumnName);
                CreateParameter(command, sms.PhoneNumber, "@" + _phoneNumberColumnName, DbType.String);
                CreateParameter(command, sms.UserId.HasValue ? sms.UserId.Value : -1, "@" + _userIdColumnName);
                CreateParameter(command, sms.Description, "@" + _descriptionColumnName, DbType.String);
                CreateParameter(command, latitude, "@" + _latitudeColumnName);
                CreateParameter(command, longitude, "@" + _longitudeColumnName);
                CreateParameter(command, sms.CountryCode, "@" + _countryCodeColumnName);
                CreateParameter(command, sms.LanguageCode, "@" + _languageCodeColumnName);
                CreateParameter(command, sms.Edpr, "@" + _edprColumnName);

                if (insertUniqueIdentifier)
                {
                    CreateParameter(command, sms.UniqueIdentifier, "@" + _uniqueIdentifierColumnName);
                }

                // The id is read inside the using block on the connection that ran the insert.
                id = InsertAndReturnId(command, dbConnection);
            }

            return id;
        }

        /// <summary>
        /// Bulk-inserts the array and returns the total affected-row count. Access and Xml get one
        /// statement per element, and every other database type gets a single multi-row statement.
        /// Neither path writes unique identifiers.
        /// </summary>
        public int Insert(Sms[] smsList)
        {
            int result;
            DbCommand command;
            using (DbConnection dbConnection = CreateNewConnection())
            {
                if (databaseType == DatabaseType.Access || databaseType == DatabaseType.Xml)
                {
                    int rowsAffected = 0;
                    foreach (var sms in smsList)
                    {
                        // Access and Xml databases does not support multiple inserts in a single insert statement
                        command = dbConnection.CreateCommand();
                        // The query text is the same for every element, but each iteration uses a
                        // fresh command, which starts with an empty parameter collection, so the
                        // previous element's values are not carried over.
                        string query = queryBuilder.CreateInsertQueryWithParameters(
                            tableName, 
                            new[]
                                {
                                    this._groupIdColumnName, this._phoneNumberColumnName, this._descriptionColumnName,
                                    _userIdColumnName, this._latitudeColumnName, this._longitudeColumnName, 
                                    this._countryCodeColumnName, this._languageCodeColumnName, this._edprColumnName
                                });
                        command.CommandText = query;
                        double? latitude = sms.Latitude;
                        double? longitude = sms.Longitude;
                        CommonLibraryAlertsLocationCoordinate.ValidateCoordinate(ref latitude, ref longitude);                        

                        // Parameters are added in the same order as the column array above, which
                        // matters for providers that bind by position rather than by name.
                        CreateParameter(command, sms.GroupId, "@" + _groupIdColumnName);
                        CreateParameter(command, sms.PhoneNumber, "@" + _phoneNumberColumnName);
                        CreateParameter(command, sms.Description, "@" + _descriptionColumnName);
                        CreateParameter(command, sms.UserId.HasValue ? sms.UserId.Value : -1, "@" + _userIdColumnName);                        
                        CreateParameter(command, latitude, "@" + _latitudeColumnName);
                        CreateParameter(command, longitude, "@" + _longitudeColumnName);
                        CreateParameter(command, sms.CountryCode, "@" + _countryCodeColumnName);
                        CreateParameter(command, sms.LanguageCode, "@" + _languageCodeColumnName);
                        CreateParameter(command, sms.Edpr, "@" + _edprColumnName);

                        // Counts are summed per element, so an empty array returns 0 without
                        // running any statement.
                        rowsAffected += command.ExecuteNonQuery();
                    }

                    result = rowsAffected;
                }
                else
                {
                    command = dbConnection.CreateCommand();
                    // One statement holds placeholders for every element, and each element's
                    // parameter names are suffixed with its index. For three elements, the group
                    // id parameters are "@" plus the group column name followed by 0, 1 and 2.
                    command.CommandText = queryBuilder.CreateInsertQueryWithParameters(
                        tableName,
                        new[]
                            {
                                this._groupIdColumnName, this._phoneNumberColumnName, this._descriptionColumnName, _userIdColumnName,
                                this._latitudeColumnName, this._longitudeColumnName, this._countryCodeColumnName, this._languageCodeColumnName, this._edprColumnName
                            },
                        smsList.Length,
                        true);
                    
                    // The index suffix is formatted with the invariant culture so the parameter
                    // names come out the same whatever the thread's culture.
                    for (int i = 0; i < smsList.Length; i++)
                    {
                        var sms = smsList[i];
                        double? latitude = sms.Latitude;
                        double? longitude = sms.Longitude;
                        CommonLibraryAlertsLocationCoordinate.ValidateCoordinate(ref latitude, ref longitude);                        

                        CreateParameter(command, sms.GroupId, "@" + _groupIdColumnName + i.ToString(CultureInfo.InvariantCulture));
                        CreateParameter(command, sms.PhoneNumber, "@" + _phoneNumberColumnName + i.ToString(CultureInfo.InvariantCulture));
                        CreateParameter(command, sms.UserId.HasValue ? sms.UserId.Value : -1, "@" + _userIdColumnName + i.ToString(CultureInfo.InvariantCulture));
                        CreateParameter(command, sms.Description, "@" + _descriptionColumnName + i.ToString(CultureInfo.InvariantCulture));
                        CreateParameter(command, latitude, "@" + _latitudeColumnName + i.ToString(CultureInfo.InvariantCulture));
                        CreateParameter(command, longitude, "@" + _longitudeColumnName + i.ToString(CultureInfo.InvariantCulture));
                        CreateParameter(command, sms.CountryCode, "@" + _countryCodeColumnName + i.ToString(CultureInfo.InvariantCulture));
                        CreateParameter(command, sms.LanguageCode, "@" + _languageCodeColumnName + i.ToString(CultureInfo.InvariantCulture));
                        CreateParameter(command, sms.Edpr, "@" + _edprColumnName + i.ToString(CultureInfo.InvariantCulture));
                    }

                    // A single ExecuteNonQuery inserts every row, so the result is the total the
                    // provider reports for that one statement.
                    result = command.ExecuteNonQuery();
                }
            }

            return result;
        }

        /// <summary>
        /// Completes a pending SMS subscription. If no Sms row covers a confirmation matching the
        /// phone number and keyword, the confirmation's data is copied into Sms and the new id is
        /// returned. The matching confirmations are then deleted in every case. Returns null when
        /// an Sms row already covered the confirmation.
        /// </summary>
        public int? ConfirmSms(string phoneNumber, string keyword)
        {
            DbCommand command;
            int? idSms = null;

            // Columns are qualified with their table name because the join puts both tables in one
            // FROM clause, and each condition must say which table a column belongs to.
            string confirmationsTable = SmsConfirmationsTableAdapter.tableName;
            string confirmationsGroupIdColumn = SmsConfirmationsTableAdapter.tableName + "." + SmsConfirmationsTableAdapter.GroupIdColumnName;
            string confirmationsPhoneNumberColumn = SmsConfirmationsTableAdapter.tableName + "." + SmsConfirmationsTableAdapter.PhoneNumberColumnName;
            // The confirmations UserId column is copied into the Sms UserId column below.
            string confirmationsUserIdColumn = SmsConfirmationsTableAdapter.tableName + "." + SmsConfirmationsTableAdapter.UserIdColumnName;
            string confirmationsDescriptionColumn = SmsConfirmationsTableAdapter.tableName + "." + SmsConfirmationsTableAdapter.DescriptionColumnName;
            string confirmationsLatitudeColumn = SmsConfirmationsTableAdapter.tableName + "." + SmsConfirmationsTableAdapter.LatitudeColumnName;
            string confirmationsLongitudeColumn = SmsConfirmationsTableAdapter.tableName + "." + SmsConfirmationsTableAdapter.LongitudeColumnName;            
            string confirmationsCountryCodeColumn = SmsConfirmationsTableAdapter.tableName + "." + SmsConfirmationsTableAdapter.CountryCodeColumnName;
            string confirmationsLanguageCodeColumn = SmsConfirmationsTableAdapter.tableName + "." + SmsConfirmationsTableAdapter.LanguageCodeColumnName;            
            string smsGroupIdColumn = tableName + "." + _groupIdColumnName;
            string smsPhoneNumberColumn = tableName + "." + _phoneNumberColumnName;
            string smsIdColumn = tableName + "." + _idColumnName;

            string conditionPhoneNumber = queryBuilder.CreateEqualsConditionWithParameter(confirmationsPhoneNumberColumn, "@" + SmsConfirmationsTableAdapter.PhoneNumberColumnName);
            string conditionKeyword = queryBuilder.CreateEqualsConditionWithParameter(SmsConfirmationsTableAdapter.KeywordColumnName, null, false, false);
            // The combined condition, phone number and keyword on the confirmations table, is
            // reused by the select, the insert-select and the delete, so each of those commands
            // binds the same two parameters.
            string condition = queryBuilder.CombineConditions(new List<string> { conditionPhoneNumber, conditionKeyword }, true);

            DataTable table = new DataTable();
            using (DbConnection dbConnection = CreateNewConnection())
            {
                command = dbConnection.CreateCommand();
                // Sms is left-joined to confirmations on group id and phone number. Because the
                // where clause tests confirmation columns, Sms rows with no matching confirmation
                // drop out, leaving only Sms rows that already cover a pending confirmation.
                var selectSmsIds = queryBuilder.CreateLeftJoinQuery(tableName, confirmationsTable, smsGroupIdColumn + "=" + confirmationsGroupIdColumn + " AND " + smsPhoneNumberColumn + "=" + confirmationsPhoneNumberColumn);
                var query = queryBuilder.CreateSelectQuery(
                    new[] { smsIdColumn, confirmationsGroupIdColumn, confirmationsPhoneNumberColumn }, 
                    selectSmsIds, 
                    condition, 
                    null, 
                    true, 
                    false);
                command.CommandText = query;
                CreateParameter(command, phoneNumber, "@" + SmsConfirmationsTableAdapter.PhoneNumberColumnName);
                CreateParameter(command, keyword, "@" + SmsConfirmationsTableAdapter.KeywordColumnName);

                using (DbDataAdapter adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(table);
                }

                // No Sms row covers the confirmation, so its columns are copied straight into Sms
                // with INSERT ... SELECT. The data never passes through this process, so
                // ValidateCoordinate is not applied and Edpr is not set.
                if (table.Rows.Count == 0)
                {
                    var insertSelect = queryBuilder.CreateSelectQuery(
                        new[] { confirmationsGroupIdColumn, confirmationsPhoneNumberColumn, confirmationsUserIdColumn, confirmationsDescriptionColumn, confirmationsLatitudeColumn, confirmationsLongitudeColumn, confirmationsCountryCodeColumn, confirmationsLanguageCodeColumn },
                        confirmationsTable,
                        condition,
                        null,
                        false,
                        false);
                    // INSERT ... SELECT matches target and source columns by position, so this
                    // array and the select's column array must keep the same order.
                    var insert = queryBuilder.CreateInsertSelectQuery(
                        tableName, 
                        new [] { _groupIdColumnName, _phoneNumberColumnName, _userIdColumnName, _descriptionColumnName, _latitudeColumnName, _longitudeColumnName, _countryCodeColumnName, _languageCodeColumnName },
                        insertSelect);
                    // A new command is created and phone number and keyword are bound again,
                    // because parameters belong to the command they were added to.
                    command = dbConnection.CreateCommand();
                    command.CommandText = insert;
                    CreateParameter(command, phoneNumber, "@" + SmsConfirmationsTableAdapter.PhoneNumberColumnName);
                    CreateParameter(command, keyword, "@" + SmsConfirmationsTableAdapter.KeywordColumnName);
                    idSms = InsertAndReturnId(command, dbConnection);
                }

                // The delete runs whether or not a row was inserted, so a repeated confirmation
                // for an existing subscription only removes the pending entry. If several groups
                // had matching confirmations and any one of them already had an Sms row, nothing
                // is inserted, yet all of them are deleted.
                string delete = queryBuilder.CreateDeleteQuery(confirmationsTable, condition);
                command = dbConnection.CreateCommand();
                command.CommandText = delete;
                CreateParameter(command, phoneNumber, "@" + SmsConfirmationsTableAdapter.PhoneNumberColumnName);
                CreateParameter(command, keyword, "@" + SmsConfirmationsTableAdapter.KeywordColumnName);
                command.ExecuteNonQuery();

                return idSms;
            }
        }

        /// <summary>
        /// Updates description, coordinates, country and language codes and Edpr of the rows
        /// matching group id and phone number, and returns the affected count. It changes neither
        /// key column, user id nor unique identifier, and it does no phone number check.
        /// </summary>
        public int UpdateByGroupIdAndPhoneNumberQuery(Sms sms)
        {
            int rowsAffected;
            using (DbConnection dbConnection = CreateNewConnection())
            {
                DbCommand command = dbConnection.CreateCommand();
                // The where clause is written by hand, with parameters named after the two key
                // columns. The same variable is then reused to hold the complete update statement.
                string singleQueryCondition = $" WHERE {_groupIdColumnName}=@{_groupIdColumnName} AND {_phoneNumberColumnName}=@{_phoneNumberColumnName}";
                singleQueryCondition =
                    queryBuilder.CreateUpdateQueryWithParameters(
                        tableName,
                        new[]
                            {
                        this._descriptionColumnName, this._latitudeColumnName, this._longitudeColumnName, this._countryCodeColumnName, this._languageCodeColumnName, this._edprColumnName },
                        singleQueryCondition);
            
                command.CommandText = singleQueryCondition;
                double? latitude = sms.Latitude;
                double? longitude = sms.Longitude;
                CommonLibraryAlertsLocationCoordinate.ValidateCoordinate(ref latitude, ref longitude);                

                CreateParameter(command, sms.Description, "@" + this._descriptionColumnName);
                CreateParameter(command, latitude, "@" + this._latitudeColumnName);
                CreateParameter(command, longitude, "@" + this._longitudeColumnName);
                CreateParameter(command, sms.CountryCode, "@" + _countryCodeColumnName);
                CreateParameter(command, sms.LanguageCode, "@" + _languageCodeColumnName);
                CreateParameter(command, sms.Edpr, "@" + _edprColumnName);

                // The key parameters are bound last, after the SET values that follow the column
                // array's order, which matches their positions in the finished statement.
                CreateParameter(command, sms.GroupId, "@" + _groupIdColumnName);
                CreateParameter(command, sms.PhoneNumber, "@" + _phoneNumberColumnName);
                rowsAffected = command.ExecuteNonQuery();
            }

            return rowsAffected;
        }
        
        /// <summary>
        /// Updates the row with sms.Id, including its phone number, and rejects empty phone numbers
        /// the same way InsertAndReturnId does. Group id, user id and unique identifier are left
        /// unchanged. A phone number already used in the same group collides with the group and
        /// phone unique constraint that CreateTable creates.
        /// </summary>
        public int UpdateQuery(Sms sms)
        {            
            if (string.IsNullOrWhiteSpace(sms.PhoneNumber))
            {
                throw new ArgumentNullException("Phone number can't be empty");
            }

            int rowsAffected;
            using (DbConnection dbConnection = CreateNewConnection())
            {
                DbCommand command = dbConnection.CreateCommand();
                string singleQueryCondition = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName);                
                singleQueryCondition =
                    queryBuilder.CreateUpdateQueryWithParameters(
                        tableName,
                        new[] { this._phoneNumberColumnName, this._descriptionColumnName, this._latitudeColumnName, this._longitudeColumnName, this._countryCodeColumnName, this._languageCodeColumnName, this._edprColumnName },
                        singleQueryCondition);

                // The where clause is bound last, as "@" plus the id column name, after the SET
                // values in column order.
                command.CommandText = singleQueryCondition;
                double? latitude = sms.Latitude;
                double? longitude = sms.Longitude;
                CommonLibraryAlertsLocationCoordinate.ValidateCoordinate(ref latitude, ref longitude);                
                
                CreateParameter(command, sms.PhoneNumber, "@" + _phoneNumberColumnName, DbType.String);
                CreateParameter(command, sms.Description, "@" + _descriptionColumnName, DbType.String);
                CreateParameter(command, latitude, "@" + _latitudeColumnName);
                CreateParameter(command, longitude, "@" + _longitudeColumnName);
                CreateParameter(command, sms.CountryCode, "@" + _countryCodeColumnName);
                CreateParameter(command, sms.LanguageCode, "@" + _languageCodeColumnName);
                CreateParameter(command, sms.Edpr, "@" + _edprColumnName);

                CreateParameter(command, sms.Id, "@" + _idColumnName);
                rowsAffected = command.ExecuteNonQuery();
            }

            return rowsAffected;
        }

        /// <summary>
        /// Updates every row sharing sms.UniqueIdentifier, group id included, and returns the
        /// affected count. Unlike UpdateQuery it does no phone number check.
        /// </summary>
        public int UpdateQueryByUniqueIdentifier(Sms sms)
        {                        
            int rowsAffected;
            using (DbConnection dbConnection = CreateNewConnection())
            {
                DbCommand command = dbConnection.CreateCommand();
                string singleQueryCondition = queryBuilder.CreateEqualsConditionWithParameter(_uniqueIdentifierColumnName);
                singleQueryCondition =
                    queryBuilder.CreateUpdateQueryWithParameters(
                        tableName,
                        new[] { this._phoneNumberColumnName, this._descriptionColumnName, this._latitudeColumnName, this._longitudeColumnName, this._groupIdColumnName, this._countryCodeColumnName, this._languageCodeColumnName, this._edprColumnName },
                        singleQueryCondition);

                command.CommandText = singleQueryCondition;
                double? latitude = sms.Latitude;
                double? longitude = sms.Longitude;
                CommonLibraryAlertsLocationCoordinate.ValidateCoordinate(ref latitude, ref longitude);
                
                CreateParameter(command, sms.PhoneNumber, "@" + _phoneNumberColumnName);
                CreateParameter(command, sms.Description, "@" + _descriptionColumnName);
                CreateParameter(command, latitude, "@" + _latitudeColumnName);
                CreateParameter(command, longitude, "@" + _longitudeColumnName);
                CreateParameter(command, sms.GroupId, "@" + _groupIdColumnName);
                CreateParameter(command, sms.CountryCode, "@" + _countryCodeColumnName);
                CreateParameter(command, sms.LanguageCode, "@" + _languageCodeColumnName);
                CreateParameter(command, sms.Edpr, "@" + _edprColumnName);

                // The identifier that selects the rows is bound after all the SET values.
                CreateParameter(command, sms.UniqueIdentifier, "@" + _uniqueIdentifierColumnName);
                rowsAffected = command.ExecuteNonQuery();
            }

            return rowsAffected;
        }

        /// <summary>
        /// Deletes every row with the given unique identifier and returns how many were removed.
        /// </summary>
        public int DeleteSmsByUniqueIdentifier(string uniqueIdentifier)
        {
            int affectedRows;
            using (DbConnection dbConnection = CreateNewConnection())
            {
                DbCommand command = dbConnection.CreateCommand();
                string condition = queryBuilder.CreateEqualsConditionWithParameter(_uniqueIdentifierColumnName, "@" + _uniqueIdentifierColumnName);
                string query = queryBuilder.CreateDeleteQuery(tableName, condition);
                command.CommandText = query;

                CreateParameter(command, uniqueIdentifier, _uniqueIdentifierColumnName);
                affectedRows = command.ExecuteNonQuery();
            }

            return affectedRows;
        }

        /// <summary>
        /// Deletes the rows whose id is in idList. The ids go to the builder as values and no
        /// parameter is bound, so they become part of the SQL text.
        /// </summary>
        public int DeleteSmsListById(List<int> idList)
        {
            int affectedRows;
            using (DbConnection dbConnection = CreateNewConnection())
            {
                DbCommand command = dbConnection.CreateCommand();

                string condition = queryBuilder.CreateConditionWithIn(_idColumnName, CastToObjectArray(idList));
                string query = queryBuilder.CreateDeleteQuery(tableName, condition);
                command.CommandText = query;
                affectedRows = command.ExecuteNonQuery();
            }

            return affectedRows;
        }

        /// <summary>
        /// Deletes every Sms row belonging to the listed groups. As in DeleteSmsListById, the ids
        /// are written into the SQL text.
        /// </summary>
        public int DeleteByGroupId(List<int> groupIdList)
        {
            int affectedRows;
            using (DbConnection dbConnection = CreateNewConnection())
            {
                DbCommand command = dbConnection.CreateCommand();

                string condition = queryBuilder.CreateConditionWithIn(_groupIdColumnName, CastToObjectArray(groupIdList));
                string query = queryBuilder.CreateDeleteQuery(tableName, condition);
                command.CommandText = query;
                affectedRows = command.ExecuteNonQuery();
            }

            return affectedRows;
        }

        /// <summary>
        /// Deletes the rows for one phone number within the listed groups. The group ids are
        /// written into the SQL text, and only the phone number is bound.
        /// </summary>
        public int DeleteByGroupIdAndPhoneNumber(List<int> groupIds, string phoneNumber)
        {
            int affectedRows;
            using (DbConnection dbConnection = CreateNewConnection())
            {
                DbCommand command = dbConnection.CreateCommand();

                string conditionGroupIds = queryBuilder.CreateConditionWithIn(_groupIdColumnName, CastToObjectArray(groupIds));
                string conditionPhoneNumber = queryBuilder.CreateEqualsConditionWithParameter(_phoneNumberColumnName, null, false, false);
                string condition = queryBuilder.CombineConditions(new List<string> { conditionGroupIds, conditionPhoneNumber });
                string query = queryBuilder.CreateDeleteQuery(tableName, condition);
                command.CommandText = query;
                CreateParameter(command, phoneNumber, "@" + _phoneNumberColumnName);
                affectedRows = command.ExecuteNonQuery();
            }

            return affectedRows;
        }

        /// <summary>
        /// Works like DeleteByGroupIdAndPhoneNumber, but identifies groups by alias and resolves
        /// them to ids through a subselect on the Groups table.
        /// </summary>
        public int DeleteByGroupAliasAndPhoneNumber(List<int> groupAliases, string phoneNumber)
        {
            int affectedRows;
            using (DbConnection dbConnection = CreateNewConnection())
            {
                DbCommand command = dbConnection.CreateCommand();

                // The Groups table and its ID and Alias columns are named by literal strings here,
                // while GetSmsListByGroupAliasAndPhoneNumber takes them from GroupsTableAdapter,
                // so renaming them needs both places changed.
                string conditionGroupAliases = queryBuilder.CreateConditionWithIn("Alias", CastToObjectArray(groupAliases));                
                string subSelectGroupIdQuery = queryBuilder.CreateSelectQuery(new [] {"ID"}, "Groups", conditionGroupAliases, default(string), false, false);
                string groupIdCondition = queryBuilder.CreateConditionWithIn(_groupIdColumnName, subSelectGroupIdQuery);
                string conditionPhoneNumber = queryBuilder.CreateEqualsConditionWithParameter(_phoneNumberColumnName, default(string), false, false);
                string condition = queryBuilder.CombineConditions(new List<string> { groupIdCondition, conditionPhoneNumber });
                string query = queryBuilder.CreateDeleteQuery(tableName, condition);
                command.CommandText = query;
                CreateParameter(command, phoneNumber, "@" + _phoneNumberColumnName, DbType.String);
                affectedRows = command.ExecuteNonQuery();
            }

            return affectedRows;
        }

        /// <summary>
        /// Returns every row with the given unique identifier, read through GetSmsList.
        /// </summary>
        public List<Sms> GetSmsListByUniqueIdentifier(string uniqueIdentifier)
        {
            string condition = queryBuilder.CreateEqualsConditionWithParameter(_uniqueIdentifierColumnName, "@" + _uniqueIdentifierColumnName);
            using (DbConnection dbConnection = CreateNewConnection())
            {
                DbCommand command = dbConnection.CreateCommand();
                CreateParameter(command, uniqueIdentifier, _uniqueIdentifierColumnName);
                // GetSmsList replaces the command text but keeps the parameters already bound,
                // which is why parameters can be bound before the query exists.
                return GetSmsList(condition, null, command);
            }
        }

        /// <summary>
        /// The array of idList.Count nulls only tells the builder how many placeholders to emit.
        /// CreateParameterList gets the id column name so its parameters line up with them.
        /// </summary>
        public List<Sms> GetSmsListById(List<int> idList)
        {
            string condition = queryBuilder.CreateConditionWithInWithParameters(_idColumnName, new string[idList.Count]);
            using (DbConnection dbConnection = CreateNewConnection())
            {
                DbCommand command = dbConnection.CreateCommand();
                CreateParameterList(idList, command, _idColumnName);
                return GetSmsList(condition, null, command);
            }
        }

        /// <summary>
        /// Returns the rows for one phone number within the listed groups. The group ids are
        /// written into the SQL text, and the phone number is bound.
        /// </summary>
        public List<Sms> GetSmsListByGroupIdAndPhoneNumber(List<int> groupIds, string phoneNumber)
        {
            List<object> groupIdObjects = new List<object>(groupIds.Cast<object>());
            string conditionGroupIds = queryBuilder.CreateConditionWithIn(_groupIdColumnName, groupIdObjects.ToArray());
            string conditionPhoneNumber = queryBuilder.CreateEqualsConditionWithParameter(_phoneNumberColumnName, null, false, false);
            string condition = queryBuilder.CombineConditions(new List<string> { conditionGroupIds, conditionPhoneNumber });
            using (DbConnection dbConnection = CreateNewConnection())
            {
                DbCommand command = dbConnection.CreateCommand();
                CreateParameterList(groupIds, command, _groupIdColumnName);
                CreateParameter(command, phoneNumber, "@" + _phoneNumberColumnName);
                return GetSmsList(condition, null, command);
            }
        }

        /// <summary>
        /// Returns the rows of one group whose phone number is any entry of phoneNumbers. The
        /// builder emits one placeholder per entry, and the loop binds them as "@" plus the phone
        /// column name plus the index, for example ending in 0 and 1 for two numbers.
        /// </summary>
        public List<Sms> GetSmsListByGroupIdAndPhoneNumbers(int groupId, List<string> phoneNumbers)
        {
            string conditionGroupId = queryBuilder.CreateEqualsConditionWithParameter(_groupIdColumnName);
            string conditionPhoneNumbers = queryBuilder.CreateConditionWithInWithParameters(_phoneNumberColumnName, new string[phoneNumbers.Count], false, false);

            string condition = queryBuilder.CombineConditions(new List<string> { conditionGroupId, conditionPhoneNumbers });
            using (DbConnection dbConnection = CreateNewConnection())
            {
                DbCommand command = dbConnection.CreateCommand();
                CreateParameter(command, groupId, "@" + _groupIdColumnName);
                for (int i = 0; i < phoneNumbers.Count; i++)
                {
                    string phoneNumber = phoneNumbers[i];
                    CreateParameter(command, phoneNumber, "@" + _phoneNumberColumnName + i.ToString(CultureInfo.InvariantCulture));
                }

                return GetSmsList(condition, null, command);
            }
        }

        /// <summary>
        /// Returns the rows of the listed groups, optionally one page of them. Paging happens only
        /// when startIndex and count are both given; if either is null, every row is returned.
        /// </summary>
        public List<Sms> GetSmsListByGroupIdList(List<int> groupIdList, int? startIndex = null, int? count = null)
        {
            string condition = queryBuilder.CreateConditionWithInWithParameters(_groupIdColumnName, new string[groupIdList.Count]);
            using (DbConnection dbConnection = CreateNewConnection())
            {
                DbCommand command = dbConnection.CreateCommand();                
                CreateParameterList(groupIdList, command,  _groupIdColumnName);

                List<Sms> result = null;
                if (startIndex != null && count != null)
                {
                    DataSetEAS.SmsDataTable sms = new DataSetEAS.SmsDataTable();
                    string query;
                    // MySQL pages on the server with LIMIT offset, count. For example, startIndex
                    // 10 and count 5 give LIMIT 10, 5, which returns the 11th to 15th rows in
                    // whatever order the server produces them.
                    if (databaseType == DatabaseType.MySql)
                    {
                        // The condition is appended directly after the table name, so the
                        // builder's condition text must carry its own WHERE keyword for this SQL
                        // to be valid.
                        query = string.Format("SELECT * FROM {0} ", tableName);
                        query += condition;
                        query += string.Format(" LIMIT {0}, {1};", startIndex.Value, count.Value);
                        command.CommandText = query;
                        using (DbDataAdapter adapter = CreateDataAdapter())
                        {
                            adapter.SelectCommand = command;
                            adapter.Fill(sms);
                        }

                        result = CreateSmsList(sms);
                    }    
                    else
                    {
                        // microsoft sql server, go old way:
                        query = string.Format("SELECT TOP {0} * FROM {1} ", startIndex.Value + count.Value, tableName);
                        // Here the query fetches TOP (startIndex + count) rows and slices them in
                        // memory. With startIndex 10 and count 5 it requests TOP 15; if 12 rows
                        // come back, countOfItems is min(5, 12 - 10) = 2, and the rows at
                        // positions 10 and 11 are returned.
                        query += condition;
                        query += ";";
                        command.CommandText = query;

                        using (DbDataAdapter adapter = CreateDataAdapter())
                        {
                            adapter.SelectCommand = command;
                            adapter.Fill(sms);
                        }

                        result = CreateSmsList(sms);
                        if (result != null)
                        {
                            if (startIndex.Value < result.Count)
                            {
                                int countOfItems = Math.Min(count.Value, result.Count - startIndex.Value);
                                return result.GetRange(startIndex.Value, countOfItems);
                            }

                            // A startIndex at or past the number of fetched rows returns null
                            // here, whereas the MySQL path returns a list, which may be empty.
                            return null;
                        }
                    }
                }
                else
                {
                    // no paging
                    result = GetSmsList(condition, null, command);
                }

                return result;
            }
        }

        /// <summary>
        /// The overload without paging. A call passing only the list binds here, because C# prefers
        /// the overload that leaves no optional parameters unfilled.
        /// </summary>
        public List<Sms> GetSmsListByGroupIdList(List<int> groupIdList)
        {
            using (DbConnection dbConnection = CreateNewConnection())
            {
                string condition = queryBuilder.CreateConditionWithInWithParameters(_groupIdColumnName, new string[groupIdList.Count]);
                DbCommand command = dbConnection.CreateCommand();                
                CreateParameterList(groupIdList, command, _groupIdColumnName);
                return GetSmsList(condition, null, command);
            }
        }

        /// <summary>
        /// Resolves aliases to group ids through a subselect on the groups table, then filters by
        /// phone number. The GroupsTableAdapter instance is used only for its column names.
        /// </summary>
        public List<Sms> GetSmsListByGroupAliasAndPhoneNumber(List<int> groupAliases, string phoneNumber)
        {
            GroupsTableAdapter groupsTableAdapter = new GroupsTableAdapter(databaseType);
            List<object> groupAliasesObjectList = new List<object>(groupAliases.Cast<object>());
            string conditionGroupAliases = queryBuilder.CreateConditionWithIn(groupsTableAdapter.AliasColumnName, groupAliasesObjectList.ToArray());
            string subselectQuery = queryBuilder.CreateSelectQuery(new [] { groupsTableAdapter.IdColumnName }, GroupsTableAdapter.tableName, conditionGroupAliases, null, false, false);
            string condistionGroupIds = queryBuilder.CreateConditionWithIn(_groupIdColumnName, subselectQuery);
            string conditionPhoneNumber = queryBuilder.CreateEqualsConditionWithParameter(_phoneNumberColumnName, null, false, false);
            string condition = queryBuilder.CombineConditions(new List<string> { condistionGroupIds, conditionPhoneNumber });
            using (DbConnection dbConnection = CreateNewConnection())
            {
                DbCommand command = dbConnection.CreateCommand();
                CreateParameterList(groupAliases, command, groupsTableAdapter.AliasColumnName);
                CreateParameter(command, phoneNumber, "@" + _phoneNumberColumnName);
                return GetSmsList(condition, null, command);
            }
        }

        /// <summary>
        /// Returns the Sms rows that are active outputs of kind SMS for an alert, optionally for
        /// one aseId only. It joins ActiveOutput.KindId to Sms.ID.
        /// </summary>
        public List<Sms> GetSmsListByActiveOutputIdList(int alertId, int? aseId = null)
        {
            using (DbConnection dbConnection = CreateNewConnection())
            {
                List<Sms> list = new List<Sms>();
                DataTable table = new DataTable();

                string conditionAlertId = queryBuilder.CreateEqualsConditionWithParameter(ActiveOutputTableAdapter.AlertIdColumnName, null, false, true);
                string conditionKind = queryBuilder.CreateEqualsConditionWithParameter(ActiveOutputTableAdapter.KindColumnName, null, false, false);
                // This stays null when no aseId is given, and is still passed to CombineConditions
                // together with the other two conditions.
                string conditionAseId = null;
                if (aseId != null)
                {
                    conditionAseId = queryBuilder.CreateEqualsConditionWithParameter(ActiveOutputTableAdapter.AseIdColumnName, null, false, false);
                }

                string condition = queryBuilder.CombineConditions(new List<string> { conditionAlertId, conditionKind, conditionAseId });

                DbCommand command = dbConnection.CreateCommand();
                CreateParameter(command, alertId, "@" + ActiveOutputTableAdapter.AlertIdColumnName);                
                // Kind is compared with the string form of OutputType.Sms, so it must use the same
                // converter that writes ActiveOutput rows.
                CreateParameter(command, CommonLibraryAseCommonLibraryOutputTypeConverter.OutputTypeToString(CommonLibraryAseCommonLibrary.Sms), "@" + ActiveOutputTableAdapter.KindColumnName);
                if (aseId != null)
                {
                    CreateParameter(command, aseId.Value, "@" + ActiveOutputTableAdapter.AseIdColumnName);
                }

                // The join is written by hand, and only the Sms columns are selected (tableName
                // plus ".*"), so the plain DataTable holds Sms columns under their own names.
                string join = string.Format("{0} INNER JOIN {1} ON {2} = {3}", tableName, ActiveOutputTableAdapter.tableName, tableName + "." + _idColumnName, ActiveOutputTableAdapter.tableName + "." + ActiveOutputTableAdapter.KindIdColumnName);
                var query = queryBuilder.CreateSelectQuery(new[] { tableName + ".*" }, join, condition);
                command.CommandText = query;

                using (DbDataAdapter adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(table);
                }

                // Rows are read from an untyped DataTable by literal column names, so these
                // literals must match the Sms schema. A row whose values fail to cast, for example
                // a DBNull ID or GroupId, is logged and skipped and does not abort the list.
                if (table.Rows != null && table.Rows.Count > 0)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        try
                        {
                            // The unique identifier argument is null here, so objects built by
                            // this method never carry one, unlike those from CreateSms.
                            CommonLibraryDataModelSms sms = new CommonLibraryDataModelSms((int)row["ID"], row["Latitude"] as double?, row["Longitude"] as double?, null, row["Description"] as string, row["CountryCode"] as string, row["LanguageCode"] as string, (int)row["GroupId"], row["UserId"] as int?, row["GSMNumber"] as string, null, row[this._edprColumnName] as string);
                            list.Add(sms);
                        }
                        catch (Exception ex)
                        {
                            Logger.LogException(ex);
                        }
                    }
                }

                return list;
            }
        }
        
        /// <summary>
        /// Creates the Sms table with a unique constraint on group id plus phone number, the key
        /// that InsertOrUpdate's duplicate handling depends on.
        /// </summary>
        public override bool CreateTable(DbConnection dbConnection)
        {
            string prefix = null;
            if (databaseType == DatabaseType.MsSql)
            {
                // SQL Server requires constraint names to be unique within a schema, so the name
                // there becomes uc_Sms_ followed by the group and phone column names; other
                // databases use uc_ followed by the two names.
                prefix = "Sms_";
            }

            string constraintName = "uc_" + prefix + _groupIdColumnName + _phoneNumberColumnName;
            string uniqueConstraint = queryBuilder.CreateUniqueConstraintQuery(constraintName, new[] { _groupIdColumnName, _phoneNumberColumnName });            
            return CreateTable(new[] { uniqueConstraint }, dbConnection);
        }

        /// <summary>
        /// Adds the latitude and longitude columns on a connection of its own, one ALTER command
        /// each. Exceptions are logged and reported as false. If the second ALTER fails, the first
        /// column stays added.
        /// </summary>
        public bool UpgradeTableTo3_1_0_0()
        {
            try
            {
                using (DbConnection dbConnection = CreateNewConnection())
                {
                    DbCommand command = dbConnection.CreateCommand();

                    // Create new columns in Sms table
                    DataSetEAS.SmsDataTable smsTable = new DataSetEAS.SmsDataTable();
                    string columnDefinition = queryBuilder.CreateColumn(smsTable.LatitudeColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, columnDefinition, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    command = dbConnection.CreateCommand();
                    columnDefinition = queryBuilder.CreateColumn(smsTable.LongitudeColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, columnDefinition, AlterTableType.Add);
                    command.ExecuteNonQuery();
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
        /// Adds the unique identifier column on a connection of its own, and returns false after
        /// logging any exception.
        /// </summary>
        public bool UpgradeTableTo3_7_0_0()
        {
            try
            {
                using (DbConnection dbConnection = CreateNewConnection())
                {
                    DbCommand command = dbConnection.CreateCommand();

                    // Create new column in Sms table
                    DataSetEAS.SmsDataTable smsTable = new DataSetEAS.SmsDataTable();
                    string columnDefinition = queryBuilder.CreateColumn(smsTable.UniqueIdentifier_Column);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, columnDefinition, AlterTableType.Add);
                    command.ExecuteNonQuery();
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
        /// Adds the country code and language code columns, one command each, with the same failure
        /// handling as the other upgrades; a failure on the second leaves the first in place.
        /// </summary>
        public bool UpgradeTableTo3_8_0_0()
        {
            try
            {
                using (DbConnection dbConnection = CreateNewConnection())
                {
                    // Create new columns in Sms table
                    DbCommand command = dbConnection.CreateCommand();
                    DataSetEAS.SmsDataTable smsTable = new DataSetEAS.SmsDataTable();
                    string columnDefinition = queryBuilder.CreateColumn(smsTable.CountryCodeColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, columnDefinition, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    command = dbConnection.CreateCommand();
                    columnDefinition = queryBuilder.CreateColumn(smsTable.LanguageCodeColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, columnDefinition, AlterTableType.Add);
                    command.ExecuteNonQuery();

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
        /// Uses the caller's connection and acts only on SQL Server, where it widens Description to
        /// varchar(max). On every other database type it returns true without running anything.
        /// </summary>
        public bool UpgradeTableTo3_13_0_0(DbConnection dbConnection)
        {
            try
            {
                if (databaseType == DatabaseType.MsSql)
                {
                    // Change Description size to varchar(max)
                    DbCommand command = dbConnection.CreateCommand();
                    command.CommandText = string.Format("ALTER TABLE {0} ALTER COLUMN {1} varchar(max)", tableName, this._descriptionColumnName);
                    command.ExecuteNonQuery();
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
       /// Adds the Edpr column on the caller's connection for every database type, and returns
       /// false after logging any exception.
       /// </summary>
       public bool UpgradeTableTo3_21_0_0(DbConnection dbConnection)
       {
            try
            {
                DbCommand command = dbConnection.CreateCommand();
                DataSetEAS.SmsDataTable smsTable = new DataSetEAS.SmsDataTable();
                string columnDefinition = queryBuilder.CreateColumn(smsTable.EdprColumn);
                command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, columnDefinition, AlterTableType.Add);
                command.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
       }

        /// <summary>
        /// Selects all columns (null column list) matching the condition and order into a fresh
        /// typed table. The command must already hold the parameters the condition uses, and its
        /// text is overwritten here.
        /// </summary>
        private DataSetEAS.SmsDataTable GetSmsDataTable(string condition, string orderBy, DbCommand command)
        {
            DataSetEAS.SmsDataTable table = new DataSetEAS.SmsDataTable();
            string query = queryBuilder.CreateSelectQuery(null, tableName, condition, orderBy);
            command.CommandText = query;
            // The command is also assigned to the inherited Adapter, but the fill itself uses a
            // separate adapter that is disposed afterwards.
            this.Adapter.SelectCommand = command;
            using (DbDataAdapter adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(table);
            }

            return table;
        }

        private List<Sms> GetSmsList(string condition, string orderBy, DbCommand command)
        {
            return CreateSmsList(GetSmsDataTable(condition, orderBy, command));
        }

        /// <summary>
        /// Boxes each int so the ids can be passed to builder methods that take object[] values.
        /// </summary>
        private static object[] CastToObjectArray(IEnumerable<int> list)
        {
            List<object> result = new List<object>(list.Cast<object>());
            return result.ToArray();
        }

        /// <summary>
        /// A null or empty table gives an empty list, never null, and any null result from
        /// CreateSms is filtered out.
        /// </summary>
        private static List<Sms> CreateSmsList(DataSetEAS.SmsDataTable table)
        {
            List<Sms> list = new List<Sms>();

            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                list.AddRange(table.Rows.Cast<DataSetEAS.SmsRow>().Select(CreateSms).Where(sms => sms != null));
            }

            return list;
        }

        /// <summary>
        /// Latitude and longitude are checked with IsLatitudeNull and IsLongitudeNull first,
        /// because typed-row getters throw on DBNull unless the column defines a null value; the
        /// other columns are read directly.
        /// </summary>
        private static Sms CreateSms(DataSetEAS.SmsRow row)
        {
            double? latitude;
            double? longitude;
            if (!row.IsLatitudeNull())
            {
                latitude = row.Latitude;
            }
            else
            {
                latitude = null;
            }

            if (!row.IsLongitudeNull())
            {
                longitude = row.Longitude;
            }
            else
            {
                longitude = null;
            }            

            // The constructor takes the same argument order as in GetSmsListByActiveOutputIdList,
            // but here the unique identifier comes from the row.
            Sms sms = new Sms(row.ID, latitude, longitude, null, row.Description, row.CountryCode, row.LanguageCode, row.GroupId, row.UserId, row.GSMNumber, row.UniqueIdentifier_, row.Edpr);
            return sms;
        }
    }
}
