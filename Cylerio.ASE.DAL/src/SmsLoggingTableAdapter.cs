using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;
using System.Globalization;

namespace Cylerio.ASE.DAL.TableAdapters
{
	public class SmsLoggingTableAdapter : DataTableAdapter<DataSetEAS.SmsLoggingDataTable>
	{
		private readonly string _dateTimeColumnName;
		private readonly string _groupAliasColumnName;
		private readonly string _idColumnName;
		private readonly string _urlInfoColumnName;

		public SmsLoggingTableAdapter(DatabaseType databaseType)
			: base(databaseType)
		{
			DataSetEAS.SmsLoggingDataTable dataTable = new DataSetEAS.SmsLoggingDataTable();
			_groupAliasColumnName = dataTable.GroupAliasColumn.ColumnName;
			_dateTimeColumnName = dataTable.Date_TimeColumn.ColumnName;
			_idColumnName = dataTable.IdColumn.ColumnName;
			_urlInfoColumnName = dataTable.UrlInfoColumn.ColumnName;

			KeepConnectionOpen = true;
		}

		/// <summary>
		/// A null urlInfo is stored as an empty string. The time is stored as the number from
		/// DateTimeInSeconds.
		/// </summary>
		public virtual int? InsertAndReturnId(int groupAlias, string urlInfo, DateTime dateTime)
		{
			using (var conn = CreateNewConnection(true))
			{
				var command = conn.CreateCommand();
				command.CommandText = queryBuilder.CreateInsertQueryWithParameters(tableName, _groupAliasColumnName, _urlInfoColumnName, _dateTimeColumnName);
				CreateParameter(command, groupAlias, "@" + _groupAliasColumnName);
				CreateParameter(command, urlInfo ?? "", "@" + _urlInfoColumnName, DbType.String);
				CreateParameter(command, DatabaseManager.DateTimeInSeconds(dateTime), "@" + _dateTimeColumnName);

				return InsertAndReturnId(command, conn);
			}
		}

		/// <summary>
		/// Upgrades the database tables to comply with version 3.1.0.0 as expected by the startup by
		/// converting the stored date/time values to numbers.
		/// </summary>
		public bool UpgradeTableTo3_1_0_0()
		{
			try
			{
				// startup dropped old sql server to sqLite tables, data needs to be upgraded to new style to
				// be compatible with new startup
				using (var conn = this.CreateNewConnection(true))
				{
					var command = conn.CreateCommand();
					// Get all data in the table
					var dataTable = new DataTable();
					string[] columnNamesToSelect = { this._idColumnName, this._dateTimeColumnName };
					var query = queryBuilder.CreateSelectQuery(columnNamesToSelect, tableName);
					command.CommandText = query;
					using (var adapter = this.CreateDataAdapter())
					{
						// Open adapter
						adapter.SelectCommand = command;
						adapter.Fill(dataTable);
					}

					// Drop datetime column
					command = conn.CreateCommand();
					command.CommandText = string.Format("ALTER TABLE {0} DROP COLUMN {1}", tableName, _dateTimeColumnName);
					command.ExecuteNonQuery();

					// Re-create datetime column as a number
					command = conn.CreateCommand();
					var table = new DataSetEAS.SmsLoggingDataTable();
					string alterQueryDateTime = this.queryBuilder.CreateColumn(table.Date_TimeColumn);
					command.CommandText = this.queryBuilder.AlterTableColumnQuery(tableName, alterQueryDateTime, AlterTableType.Add);
					command.ExecuteNonQuery();

					// Parse and re-populate datatable with data that was read
					foreach (DataRow dataRow in dataTable.Rows)
					{
						// The cast assumes the id column comes back as an int. Any other type
						// throws, which ends the upgrade in the catch with the column already
						// recreated.
						var id = (int)dataRow[this._idColumnName];
						// A null or non-string value becomes null here. TryParse then fails on
						// both cultures and the row goes to the error log branch.
						var dateString = dataRow[this._dateTimeColumnName] as string;
						DateTime dateTime;
						// InvariantCulture is tried first. For example, "03/04/2015" is read as
						// March 4, while the CurrentCulture fallback may read it as April 3.
						bool parsed = DateTime.TryParse(dateString, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime);
						if (!parsed)
						{
							// Ok, try with CurrentCulture but no error log
							parsed = DateTime.TryParse(dateString, CultureInfo.CurrentCulture, DateTimeStyles.None, out dateTime);
						}

						if (parsed)
						{
							command = conn.CreateCommand();
							string where = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName);
							// The null value in the pair leaves the column to be matched to the
							// "@" plus column name parameter added below.
							command.CommandText = queryBuilder.CreateUpdateQueryWithParameters(tableName, new[] { new KeyValuePair<string, string>(this._dateTimeColumnName, null) }, where);
							CreateParameter(command, DatabaseManager.DateTimeInSeconds(dateTime), "@" + _dateTimeColumnName);
							CreateParameter(command, id, "@" + _idColumnName);

							command.ExecuteNonQuery();
						}
						else
						{
							// A row that cannot be parsed keeps an empty value in the new column,
							// and the method still returns true.
							Logger.LogError("Error in UpgradeTableTo3_1_0_0: failed to parse stop string " + dateString + " to DateTime.");
						}
					}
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
		/// Upgrades the database tables to comply with version 3.13.0.0 as expected by the startup by
		/// widening the UrlInfo column.
		/// </summary>
		public bool UpgradeTableTo3_13_0_0(DbConnection dbConnection)
		{
			try
			{
				if (this.databaseType == DatabaseType.MsSql)
				{
					var command = dbConnection.CreateCommand();
					command.CommandText = string.Format("ALTER TABLE {0} ALTER COLUMN {1} varchar(max)", tableName, _urlInfoColumnName);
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
	}
}
