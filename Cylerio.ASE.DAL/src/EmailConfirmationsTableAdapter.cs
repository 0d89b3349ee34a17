/*
 * Maps Email objects to rows of the email confirmations table and keeps that table's schema
 * current. The constructor reads every column name once from a typed data table, and the insert,
 * delete, create and upgrade methods build their SQL from those names through the inherited query
 * builder. Inserts and deletes open their own connection per call. The numbered upgrade methods
 * each add or widen specific columns, and each reports failure by returning false after logging.
 */
using System;
using System.Data.Common;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DAL.TableAdapters {
    public class EmailConfirmationsTableAdapter : DataTableAdapter<DataSetEAS.EmailConfirmationsDataTable> {

        private readonly string idColumnName;
        
        /// <summary>
        /// Static, yet assigned in the constructor, so each new adapter rewrites these shared
        /// names; they stay null until the first instance is built.
        /// </summary>
        public static string GroupIdColumnName;

        public static string EmailAddressColumnName;

        public static string UserIdColumnName;
        
        public static string DescriptionColumnName;
        
        public static string LatitudeColumnName;
        
        public static string LongitudeColumnName;

        private readonly string guidColumnName;

        private readonly string dateTimeColumnName;
        
        public static string CountryCodeColumnName;
        
        public static string LanguageCodeColumnName;
        
        public EmailConfirmationsTableAdapter(DatabaseType databaseType) : base(databaseType) {
            // A fresh typed table is built only so its column objects can supply the exact column
            // names used in the SQL below.
            DataSetEAS.EmailConfirmationsDataTable dataTable = new DataSetEAS.EmailConfirmationsDataTable();
            idColumnName = dataTable.IDColumn.ColumnName;
            GroupIdColumnName = dataTable.GroupIdColumn.ColumnName;
            EmailAddressColumnName = dataTable.EmailAddressColumn.ColumnName;
            UserIdColumnName = dataTable.UserIdColumn.ColumnName;
            DescriptionColumnName = dataTable.DescriptionColumn.ColumnName;
            LatitudeColumnName = dataTable.LatitudeColumn.ColumnName;
            LongitudeColumnName = dataTable.LongitudeColumn.ColumnName;
            guidColumnName = dataTable.EmailGuidColumn.ColumnName;
            dateTimeColumnName = dataTable.Date_TimeColumn.ColumnName;
            CountryCodeColumnName = dataTable.CountryCodeColumn.ColumnName;
            LanguageCodeColumnName = dataTable.LanguageCodeColumn.ColumnName;
            KeepConnectionOpen = true;
        }

        /// <summary>
        /// Inserts the email and returns its ID
        /// </summary>
        /// <param name="email">The email object to insert</param>
        /// <returns>The ID of the inserted email</returns>
        public virtual int? InsertAndReturnId(Email email, Guid guid, DateTime dateTime) {
            // The connection is disposed at the end of the using block, even though the
            // constructor sets KeepConnectionOpen.
            using (var connection = CreateNewConnection(true)) {
                DbCommand sqlCommand = connection.CreateCommand();
                
                // The column order here does not have to match the CreateParameter calls, because
                // each value is bound by the name "@" plus its column name.
                string query = queryBuilder.CreateInsertQueryWithParameters(tableName,
                    GroupIdColumnName,
                    EmailAddressColumnName,
                    UserIdColumnName,
                    DescriptionColumnName,
                    LatitudeColumnName,
                    LongitudeColumnName,
                    guidColumnName,
                    dateTimeColumnName,
                    CountryCodeColumnName,
                    LanguageCodeColumnName
                    
                );
                sqlCommand.CommandText = query;
                
                // Copies are validated by reference, so ValidateCoordinate may change the values
                // that get stored without touching the Email object itself.
                double? latitude = email.Latitude;
                double? longitude = email.Longitude;
                Coordinate.ValidateCoordinate(ref latitude, ref longitude);
                
                CreateParameter(sqlCommand, email.GroupId, "@" + GroupIdColumnName);
                CreateParameter(sqlCommand, email.EmailAddress, "@" + EmailAddressColumnName);
                // A missing user id is stored as -1 rather than as a database null.
                CreateParameter(sqlCommand, email.UserId ?? -1, "@" + UserIdColumnName);
                CreateParameter(sqlCommand, email.Description, "@" + DescriptionColumnName);
                CreateParameter(sqlCommand, latitude, "@" + LatitudeColumnName);
                CreateParameter(sqlCommand, longitude, "@" + LongitudeColumnName);
                // The guid is stored in its string form and the timestamp as the value returned by
                // DatabaseManager.DateTimeInSeconds, so lookups against these columns must use the
                // same forms.
                CreateParameter(sqlCommand, guid.ToString(), "@" + guidColumnName);
                CreateParameter(sqlCommand, DatabaseManager.DateTimeInSeconds(dateTime), "@" + dateTimeColumnName);
                CreateParameter(sqlCommand, email.CountryCode, "@" + CountryCodeColumnName);
                CreateParameter(sqlCommand, email.LanguageCode, "@" + LanguageCodeColumnName);

                // Hands the prepared command to the base class overload, which runs the insert and
                // returns the new row's id or null.
                return InsertAndReturnId(sqlCommand, connection);
            }
        }

        public int DeleteEmailListByDate(DateTime dateTime)
        {
            using (var connection = CreateNewConnection(true))
            {
                DbCommand dbCommand = connection.CreateCommand();
                // Builds a "column smaller than parameter" condition, so rows whose date column is
                // earlier than the given time are deleted; the return value is the count of
                // deleted rows from ExecuteNonQuery.
                var condition = queryBuilder.CreateIsSmallerConditionWithParameter(dateTimeColumnName, null, false);
                string query = queryBuilder.CreateDeleteQuery(tableName, condition);
                dbCommand.CommandText = query;
                // Binds the DateTime as passed in, with no conversion through
                // DatabaseManager.DateTimeInSeconds.
                CreateParameter(dbCommand, dateTime, "@" + dateTimeColumnName);
                return dbCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates the table TableEmailConfirmations if it doesn't exist
        /// </summary>
        public override bool CreateTable(DbConnection dbConnection) {
            string uniquePrefix = null;

            // The table-name prefix is added to the constraint name only on MS SQL.
            if (databaseType == DatabaseType.MsSql) {
                uniquePrefix = "EmailConfirmations_";
            }
            // With columns named GroupId and EmailAddress, this yields
            // uc_EmailConfirmations_GroupIdEmailAddress on MS SQL and uc_GroupIdEmailAddress
            // elsewhere; the constraint stops the same address appearing twice in one group.
            string uniqueConstraint = "uc_" + uniquePrefix + GroupIdColumnName + EmailAddressColumnName;
            string query = queryBuilder.CreateUniqueConstraintQuery(uniqueConstraint, GroupIdColumnName,
                EmailAddressColumnName);
            // The constraint query is passed as the extra statement for the base CreateTable to
            // run alongside the table itself.
            return CreateTable(new[]
            {
                query
            }, dbConnection);
        }

        public bool UpgradeTableTo3_1_0_0() {
            try {
                using (var connection = CreateNewConnection(true)) {
                    DbCommand dbCommand = connection.CreateCommand();

                    var dataTable = new DataSetEAS.EmailConfirmationsDataTable();
                    // The column definitions come from the typed table, so the database type
                    // matches what the data set expects for the latitude and longitude columns.
                    string column = queryBuilder.CreateColumn(dataTable.LatitudeColumn);

                    dbCommand.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column);
                    dbCommand.ExecuteNonQuery();

                    // The two statements run separately with no transaction, so if the longitude
                    // change fails the latitude change stays and the method still returns false.
                    DbCommand dbCommand2 = connection.CreateCommand();
                    column = queryBuilder.CreateColumn(dataTable.LongitudeColumn);
                    dbCommand2.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column);
                    dbCommand2.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception ex) {
                Logger.LogException(ex);
            }
            return false;
        }
        
        public bool UpgradeTableTo3_8_0_0() {
            try {
                using (var connection = CreateNewConnection(true)) {
                    DbCommand dbCommand = connection.CreateCommand();

                    var dataTable = new DataSetEAS.EmailConfirmationsDataTable();
                    // Same two-step pattern as the 3.1 upgrade, applied to the country and
                    // language code columns; a failure on the second step leaves the first
                    // applied.
                    string column = queryBuilder.CreateColumn(dataTable.CountryCodeColumn);

                    dbCommand.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column);
                    dbCommand.ExecuteNonQuery();

                    DbCommand dbCommand2 = connection.CreateCommand();
                    column = queryBuilder.CreateColumn(dataTable.LanguageCodeColumn);
                    dbCommand2.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column);
                    dbCommand2.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception ex) {
                Logger.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Unlike the other upgrades, this one runs on a connection supplied by the caller, which
        /// it does not open or dispose.
        /// </summary>
        public bool UpgradeTableTo3_13_0_0(DbConnection dbConnection) {
            try
            {
                // Only MS SQL gets the Description column widened to varchar(max); on other
                // database types the method does nothing and returns true.
                if (databaseType == DatabaseType.MsSql)
                {
                    DbCommand dbCommand = dbConnection.CreateCommand();
                    dbCommand.CommandText = string.Format("ALTER TABLE {0} ALTER COLUMN {1} varchar(max)", tableName,
                        DescriptionColumnName);
                    dbCommand.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including a bad column alteration, is logged and turned into a
                // false return instead of being rethrown.
                Logger.LogException(ex);
            }
            return false;
        }
    }
}
