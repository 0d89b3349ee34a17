/*
 * Inserts, deletes and upgrades rows of the SMS confirmations table through the DataTableAdapter
 * base. The constructor reads column names from a typed data table into mostly static fields.
 * Insert, delete and table creation then pass those names to queryBuilder to build parameterized
 * SQL. Each data method opens its own connection with CreateNewConnection(true) and disposes it in
 * a using block. The upgrade methods add or widen columns, log any exception and return false
 * instead of throwing.
 */
using System;
using System.Data;
using Cylerio.CommonLibrary.Database;

using Cylerio.ASE.DataModel.DataObject;

namespace Cylerio.ASE.DAL.TableAdapters
{
	public class SmsConfirmationsTableAdapter : DataTableAdapter<DataSetEAS.SmsConfirmationsDataTable>
	{
		/// <summary>
		/// These static names stay null until the first adapter is constructed, and every later
		/// construction reassigns them from a fresh typed table, so code reading them before then
		/// gets null.
		/// </summary>
		public static string DescriptionColumnName;
		public static string PhoneNumberColumnName;
		public static string GroupIdColumnName;
		public static string UserIdColumnName;
		public static string LatitudeColumnName;
		public static string LongitudeColumnName;
		public static string KeywordColumnName;
		public static string CountryCodeColumnName;
		public static string LanguageCodeColumnName;

		/// <summary>
		/// Unlike the other column names, the date column name is held per instance and used only
		/// inside this class.
		/// </summary>
		private readonly string _dateTimeColumnName;

		public SmsConfirmationsTableAdapter(DatabaseType databaseType)
			: base(databaseType)
		{
			DataSetEAS.SmsConfirmationsDataTable dataTable = new DataSetEAS.SmsConfirmationsDataTable();
			GroupIdColumnName = dataTable.GroupIdColumn.ColumnName;
			PhoneNumberColumnName = dataTable.GSMNumberColumn.ColumnName;
			UserIdColumnName = dataTable.UserIdColumn.ColumnName;
			DescriptionColumnName = dataTable.DescriptionColumn.ColumnName;
			LatitudeColumnName = dataTable.LatitudeColumn.ColumnName;
			LongitudeColumnName = dataTable.LongitudeColumn.ColumnName;
			KeywordColumnName = dataTable.KeywordColumn.ColumnName;
			_dateTimeColumnName = dataTable.Date_TimeColumn.ColumnName;
			CountryCodeColumnName = dataTable.CountryCodeColumn.ColumnName;
			LanguageCodeColumnName = dataTable.LanguageCodeColumn.ColumnName;

			KeepConnectionOpen = true;
		}

		/// <summary>
		/// Binds ten parameters, each named "@" plus its column name, so the names passed to
		/// CreateInsertQueryWithParameters and to CreateParameter must stay in step. Latitude and
		/// longitude are copied and may be adjusted by ValidateCoordinate before binding, so the
		/// stored values can differ from the sms values. Exceptions are not caught here and reach
		/// the caller.
		/// </summary>
		public virtual int? InsertAndReturnId(ASE.DataModel.Sms.Sms sms, string keyword, DateTime dateTime)
		{
			int? id;
			using (var conn = CreateNewConnection(true))
			{
				var comm = conn.CreateCommand();

				string query = queryBuilder.CreateInsertQueryWithParameters(tableName,
					GroupIdColumnName, PhoneNumberColumnName, UserIdColumnName, DescriptionColumnName,
					LatitudeColumnName, LongitudeColumnName, KeywordColumnName, _dateTimeColumnName, CountryCodeColumnName, LanguageCodeColumnName);

				comm.CommandText = query;

				double? latitude = sms.Latitude;
				double? longitude = sms.Longitude;

				// Since bingo maps does not support coordinates, as close as possible, at > 80 deg north and south
				ASE.DataModel.Alerts.Location.Coordinate.ValidateCoordinate(ref latitude, ref longitude);

				CreateParameter(comm, sms.GroupId, "@" + GroupIdColumnName);
				CreateParameter(comm, sms.PhoneNumber, "@" + PhoneNumberColumnName, DbType.String);
				// A null UserId is stored as -1 rather than as a null, so readers must treat -1 as
				// "no user".
				CreateParameter(comm, sms.UserId != null ? sms.UserId : -1, "@" + UserIdColumnName);
				CreateParameter(comm, sms.Description, "@" + DescriptionColumnName, DbType.String);
				CreateParameter(comm, latitude, "@" + LatitudeColumnName);
				CreateParameter(comm, longitude, "@" + LongitudeColumnName);
				CreateParameter(comm, keyword, "@" + KeywordColumnName, DbType.String);
				// The date is stored as the value returned by DatabaseManager.DateTimeInSeconds,
				// not as a DateTime.
				CreateParameter(comm, DatabaseManager.DateTimeInSeconds(dateTime), "@" + _dateTimeColumnName);
				CreateParameter(comm, sms.CountryCode, "@" + CountryCodeColumnName);
				CreateParameter(comm, sms.LanguageCode, "@" + LanguageCodeColumnName);

				id = InsertAndReturnId(comm, conn);
			}

			return id;
		}

		/// <summary>
		/// Deletes the rows matched by the is-smaller condition on the date column and returns the
		/// affected row count. Zero means no row matched.
		/// </summary>
		public int DeleteSmsListByDate(DateTime dateTime)
		{
			int numAffected;

			using (var conn = CreateNewConnection(true))
			{
				var command = conn.CreateCommand();
				string whereClause = queryBuilder.CreateIsSmallerConditionWithParameter(_dateTimeColumnName);

				var query = queryBuilder.CreateDeleteQuery(tableName, whereClause);

				command.CommandText = query;
				// The DateTime itself is bound here, without the DateTimeInSeconds conversion used
				// on insert.
				CreateParameter(command, dateTime, "@" + _dateTimeColumnName);

				numAffected = command.ExecuteNonQuery();
			}

			return numAffected;
		}

		/// <summary>
		/// Adds a unique constraint over group id and phone number to the base table creation. On
		/// MsSql the name gets the "SmsConfirmations_" prefix, giving "uc_SmsConfirmations_"
		/// followed by the two column names. Other types leave the prefix null, which string
		/// concatenation treats as empty.
		/// </summary>
		public override bool CreateTable(System.Data.Common.DbConnection dbConnection)
		{
			string sqLiteExtension = null;
			if (this.databaseType == DatabaseType.MsSql)
			{
				sqLiteExtension = "SmsConfirmations_";
			}

			string constraintName = "uc_" + sqLiteExtension + GroupIdColumnName + PhoneNumberColumnName;
			string uniqueConstraint = this.queryBuilder.CreateUniqueConstraintQuery(constraintName, new[] { GroupIdColumnName, PhoneNumberColumnName });

			return base.CreateTable(new[] { uniqueConstraint }, dbConnection);
		}

		/// <summary>
		/// Upgrades the database tables to comply with version 3.1.0.0 as expected by the startup by
		/// adding the columns Latitude and Longitude.
		/// </summary>
		public bool UpgradeTableTo3_1_0_0()
		{
			// The two ALTER commands run one after the other. If the second throws, the latitude
			// column stays added while the method returns false.
			try
			{
				using (var conn = this.CreateNewConnection(true))
				{
					var command = conn.CreateCommand();

					var table = new DataSetEAS.SmsConfirmationsDataTable();
					string alterQueryLatitude = this.queryBuilder.CreateColumn(table.LatitudeColumn);

					command.CommandText = this.queryBuilder.AlterTableColumnQuery(tableName, alterQueryLatitude, AlterTableType.Add);
					command.ExecuteNonQuery();

					var command2 = conn.CreateCommand();

					string alterQueryLongitude = this.queryBuilder.CreateColumn(table.LongitudeColumn);
					command2.CommandText = this.queryBuilder.AlterTableColumnQuery(tableName, alterQueryLongitude, AlterTableType.Add);
					command2.ExecuteNonQuery();
					return true;
				}
			}
			catch (Exception ex)
			{
				Cylerio.CommonLibrary.Logging.Logger.LogException(ex);
			}

			return false;
		}

		/// <summary>
		/// Follows the same two-step pattern to add the country code and language code columns. The
		/// variables named for latitude and longitude hold those two column definitions.
		/// </summary>
		public bool UpgradeTableTo3_8_0_0()
		{
			try
			{
				using (var conn = this.CreateNewConnection(true))
				{
					var command = conn.CreateCommand();
					var table = new DataSetEAS.SmsConfirmationsDataTable();
					string alterQueryLatitude = this.queryBuilder.CreateColumn(table.CountryCodeColumn);

					command.CommandText = this.queryBuilder.AlterTableColumnQuery(tableName, alterQueryLatitude, AlterTableType.Add);
					command.ExecuteNonQuery();

					var command2 = conn.CreateCommand();

					string alterQueryLongitude = this.queryBuilder.CreateColumn(table.LanguageCodeColumn);
					command2.CommandText = this.queryBuilder.AlterTableColumnQuery(tableName, alterQueryLongitude, AlterTableType.Add);
					command2.ExecuteNonQuery();
					return true;
				}
			}
			catch (Exception ex)
			{
				Cylerio.CommonLibrary.Logging.Logger.LogException(ex);
			}

			return false;
		}

		/// <summary>
		/// Upgrades the database tables to comply with version 3.13.0.0 as expected by the startup by
		/// widening the Description column.
		/// </summary>
		public bool UpgradeTableTo3_13_0_0(System.Data.Common.DbConnection dbConnection)
		{
			try
			{
				// Only MsSql is altered. Every other database type returns true with no change.
				// The caller's connection is used and is not disposed here.
				if (this.databaseType == DatabaseType.MsSql)
				{
					var command = dbConnection.CreateCommand();
					command.CommandText = string.Format("ALTER TABLE {0} ALTER COLUMN {1} varchar(max)", tableName, DescriptionColumnName);
					command.ExecuteNonQuery();
				}
				return true;
			}
			catch (Exception ex)
			{
				Cylerio.CommonLibrary.Logging.Logger.LogException(ex);
			}

			return false;
		}

	}
}
