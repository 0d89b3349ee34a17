using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DAL.TableAdapters
{
	/// <summary>
	/// This class holds methods for performing SQL queries to get and save configuration data from and to the database
	/// </summary>
	public class BackupAseServersTableAdapter : DataTableAdapter<DataSetEAS.BackupASEServersDataTable>
	{

		#region MEMBERS
		
		/// <summary>
		/// Gets the name of the column, which holds the unique ID from the ase server names table of the ASE server
		/// </summary>
		public readonly string ServerNameIdColumnName;

		/// <summary>
		/// Gets the name of the column, which holds the unique ID from the ase server names table of the backup ASE server
		/// </summary>
		public readonly string BackupServerNameIdColumnName;

		/// <summary>
		/// Gets the name of the column, which holds the index of the database backup ASE servers for the ASE server
		/// </summary>
		public static string ServerIndexColumnName;

		/// <summary>
		/// Holds the names of the columns contained in the table
		/// this member is internally initialized with the table columns in the constructor
		/// so when the table structure changes the column names in the constructor call must be updated too
		/// </summary>
		private readonly string[] _columnNames;

		#endregion

		#region -- CONSTRUCTORS --

		/// <summary>
		/// Creates a new instance of <see cref="BackupAseServersTableAdapter"/> with the given database type
		/// </summary>
		/// <param name="databaseType">The type of the database against which the query queries will be performed</param>
		public BackupAseServersTableAdapter(DatabaseType databaseType)
			: base(databaseType)
		{

			var backupAseServersTable = new DataSetEAS.BackupASEServersDataTable();

			ServerNameIdColumnName = backupAseServersTable.ServerNameIdColumn.ColumnName;
			BackupServerNameIdColumnName = backupAseServersTable.BackupServerNameIdColumn.ColumnName;
			// ServerIndexColumnName is static, so every instance overwrites it with the same value
			// taken from the typed table.
			ServerIndexColumnName = backupAseServersTable.ServerIndexColumn.ColumnName;

			// The column order here is the select order used by GetBackupAseServers and must
			// follow the table definition.
			_columnNames = new[]	{
										ServerNameIdColumnName,
										BackupServerNameIdColumnName,
										ServerIndexColumnName
									};

			// Set after the column names are in place so the base class keeps its connection open
			// between calls.
			base.KeepConnectionOpen = true;
		}		

		#endregion

		#region -- FUNCTIONALITY --

		/// <summary>
		/// Creates the corresponding data table in the database if it does not exist. Additionally it sets all required constraints for the table.
		/// </summary>
		/// <param name="dbConnection">The database connection to use for the transaction</param>
		/// <returns><see langword="true"/> when the table definition was successfully created/modified, otherwise <see langword="false"/></returns>
		public override bool CreateTable(DbConnection dbConnection)
		{
			string tableNamePrefix = null;

			// when table is created for MS Access data base the table name must be extended by the
			// data table name because otherwise an error is raised by the Access DBMS (reserved word)
			if (databaseType == DatabaseType.Access)
			{
				// On Access the constraint name also carries the table name, so the name differs
				// from the one used on the other databases.
				tableNamePrefix = tableName + "_";
			}

			// last id column of this table has unique constraint on its own with other id column
			var uniqueIndexName = "uc_" + tableNamePrefix + ServerNameIdColumnName + BackupServerNameIdColumnName;

			var uniqueColumnConstraint = queryBuilder.CreateUniqueConstraintQuery(uniqueIndexName,
				new[] { ServerNameIdColumnName, BackupServerNameIdColumnName });


			// The base class receives the extra unique constraint along with the table definition.
			return base.CreateTable(new[] { uniqueColumnConstraint }, dbConnection);
		}


		/// <summary>
		/// Creates a new ID pairing between the given server name IDs in the database
		/// </summary>
		/// <param name="serverNameId">The server name ID of the ASE server</param>
		/// <param name="backupServerNameId">The server name ID of the ASE backup server</param>
		/// <returns>The number of affected rows in the database (usually 0 or 1)</returns>
		public int Insert(int serverNameId, int backupServerNameId)
		{
			string queryString;

			using (var connection = CreateNewConnection(true))
			{
				DbCommand command = connection.CreateCommand();

				// is MySQL ?
				if (databaseType == DatabaseType.MySql)
				{
					queryString = string.Format("INSERT INTO {0} ({1}, {2}, {3}) ", tableName, ServerNameIdColumnName,
						BackupServerNameIdColumnName, ServerIndexColumnName);

					// The new index is one past the highest index already stored for this server,
					// so a server with no backups yet gets 1 (MAX over no rows is NULL). Example:
					// existing indexes 1 and 2 give 3 for the next backup.
					queryString += string.Format("SELECT @{1}, @{2}, IF(MAX({3}) IS NULL, 1, 1 + MAX({3}))", tableName, ServerNameIdColumnName,
						BackupServerNameIdColumnName, ServerIndexColumnName);

					// The WHERE filter limits MAX to this server's own rows, so each server
					// numbers its backups independently, starting from 1.
					queryString += string.Format(" FROM {0} WHERE {1}=@{1};", tableName, ServerNameIdColumnName);
				}
				else // MSAccess & MSSQL
				{
					queryString = string.Format("INSERT INTO {0} ({1}, {2}, {3}) ", tableName, ServerNameIdColumnName,
						BackupServerNameIdColumnName, ServerIndexColumnName);

					// Same rule as the MySQL branch, written with iif and ISNULL for Access and
					// with CASE for SQL Server. The index is computed inside the INSERT itself, so no separate
					// read of the current maximum is needed.
					queryString += string.Format(databaseType == DatabaseType.MsSql
						? "SELECT @{1}, @{2}, CASE WHEN MAX({3}) IS NULL THEN 1 ELSE 1 + MAX({3}) END"
						: "SELECT @{1}, @{2}, iif(ISNULL(MAX({3})), 1, 1 + MAX({3}))", tableName, ServerNameIdColumnName,
						BackupServerNameIdColumnName, ServerIndexColumnName);

					queryString += string.Format(" FROM {0} WHERE {1}=@{1};", tableName, ServerNameIdColumnName);
				}

				command.CommandText = queryString;

				// The parameter names match the @-placeholders built from the column names above;
				// the same server ID parameter feeds both the selected value and the WHERE filter.
				CreateParameter(command, serverNameId, "@" + ServerNameIdColumnName);
				CreateParameter(command, backupServerNameId, "@" + BackupServerNameIdColumnName);
				
				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Stores a pairing with an explicitly given index instead of appending it after the
		/// current maximum, so the caller is responsible for keeping the indexes of one server free
		/// of clashes.
		/// </summary>
		public int Insert(int serverNameId, int backupServerNameId, int index)
		{
		    using (var connection = CreateNewConnection(true))
		    {
		        DbCommand command = connection.CreateCommand();

		        var queryString = queryBuilder.CreateInsertQueryWithParameters(tableName, new[] {ServerNameIdColumnName, BackupServerNameIdColumnName,ServerIndexColumnName });

		        command.CommandText = queryString;

		        CreateParameter(command, serverNameId, "@" + ServerNameIdColumnName);
		        CreateParameter(command, backupServerNameId, "@" + BackupServerNameIdColumnName);
                CreateParameter(command, index, "@" + ServerIndexColumnName);

		        return command.ExecuteNonQuery();
		    }
		}

		/// <summary>
		/// Removes an ID pairing between the given server name IDs from the database
		/// </summary>
		/// <param name="serverNameId">The server name ID of the ASE server</param>
		/// <param name="backupServerNameId">The server name ID of the ASE backup server</param>
		/// <returns>The number of affected rows in the database (usually 0 or 1)</returns>
		public int Delete(int serverNameId, int backupServerNameId)
		{
			using (var connection = CreateNewConnection(true))
			{
				DbCommand command = connection.CreateCommand();

				var serverNameCondition = queryBuilder.CreateEqualsConditionWithParameter(ServerNameIdColumnName,
					"@" + ServerNameIdColumnName, false, true);

				var backupServerCondition = queryBuilder.CreateEqualsConditionWithParameter(BackupServerNameIdColumnName,
					"@" + BackupServerNameIdColumnName,
					false, false);

				var condition = queryBuilder.CombineConditions(new List<string> { serverNameCondition, backupServerCondition }, true);

				var queryString = queryBuilder.CreateDeleteQuery(tableName, condition);
				command.CommandText = queryString;

				CreateParameter(command, serverNameId, "@" + ServerNameIdColumnName);
				CreateParameter(command, backupServerNameId, "@" + BackupServerNameIdColumnName);
				
				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Removes a set of entries to the data table to which this data adapter belongs
		/// including all its child data entries from all relation tables
		/// </summary>
		/// <param name="idList">
		/// A collection of identifiers which correspond to those table rows which should be deleted, 
		/// if no ID is given the row will be deleted, no IDs will result in removing all table data,
		/// </param>
		/// <returns>The number of affected rows in the data table</returns>
		public int DeleteByAseServers(IList<int> idList)
		{
			using (var connection = CreateNewConnection(true))
			{
				DbCommand command = connection.CreateCommand();

				// With a null or empty list the condition is empty, so the DELETE carries no WHERE
				// clause and removes every row of the table.
				var condition = CreateConditionWithInWithParametersFromList(command, tableName, ServerNameIdColumnName, idList, false);

				var queryString = queryBuilder.CreateDeleteQuery(tableName, condition);
				command.CommandText = queryString;

				return command.ExecuteNonQuery();
			}
		}

		public int DeleteByBackupAseServers(IList<int> idList)
		{
			using (var connection = CreateNewConnection(true))
			{
				DbCommand command = connection.CreateCommand();

				// An empty or null list removes all rows here as well, not just the pairings that
				// use a given backup.
				var condition = CreateConditionWithInWithParametersFromList(command, tableName, BackupServerNameIdColumnName, idList, false);

				var queryString = queryBuilder.CreateDeleteQuery(tableName, condition);
				command.CommandText = queryString;

				return command.ExecuteNonQuery();
			}
		}


		/// <summary>
		/// Updates an existing ASE server with new data
		/// </summary>
		/// <param name="serverNameId">The server name ID of the ASE server</param>
		/// <param name="backupServerNameId">The server name ID of the ASE backup server</param>
		/// <returns>The number of affected rows in the database (usually 0 or 1)</returns>
		public int Update(int serverNameId, int backupServerNameId, int index)
		{
			using (var connection = CreateNewConnection(true))
			{
				DbCommand command = connection.CreateCommand();

                // Both ID columns are qualified with the table name; only the pairing that matches
                // both IDs gets the new index.
                string condition = string.Format(" WHERE {0}.{1}=@{1} AND {0}.{2}=@{2}", tableName, ServerNameIdColumnName, BackupServerNameIdColumnName);

				// The index is passed as a value to the query builder, while the two IDs are bound
				// as parameters below.
				var queryString = queryBuilder.CreateUpdateQuery(tableName, new[] { ServerIndexColumnName },
					new object[] {index}, condition);

				command.CommandText = queryString;

				CreateParameter(command, serverNameId, "@" + ServerNameIdColumnName);
				CreateParameter(command, backupServerNameId, "@" + BackupServerNameIdColumnName);

				return command.ExecuteNonQuery();
			}
		}

		
		public List<BackupAseServer> GetBackupAseServers(IList<int> serverNameIdList = null)
		{
			// Returns null, not an empty list, when no data adapter is available; callers must
			// tell this apart from "no pairings".
			if (Adapter == null)
			{
				return null;
			}

			var table = new DataTable();

			using (var connection = CreateNewConnection(true))
			{
				DbCommand selectSinglePerformance = connection.CreateCommand();

				// A null or empty list adds no condition, so the pairings of all servers are
				// returned.
				var condition = CreateConditionWithInWithParametersFromList(selectSinglePerformance, tableName, ServerNameIdColumnName, serverNameIdList);

				// Sorting by server and then by index returns each server's backups in their
				// configured order.
				var orderBy = " ORDER BY " + tableName + "." + ServerNameIdColumnName + ", " + tableName + "." + ServerIndexColumnName;

				var queryString = queryBuilder.CreateSelectQuery(_columnNames, tableName, condition, orderBy);

				selectSinglePerformance.CommandText = queryString;

				using (var myAdapter = CreateDataAdapter())
				{
					myAdapter.SelectCommand = selectSinglePerformance;
					myAdapter.Fill(table);
				}

				return CreateBackupAseServerList(table);
			}
		}

		/// <summary>
		/// Creates an IN condition from a given list of integer values
		/// 
		/// NOTE: As a side effect the given commands parameters will also be updated
		/// </summary>
		/// <param name="command">The command on which to add the parameters</param>
		/// <param name="conditionTableName">The name of the table the to query condition applies</param>
		/// <param name="conditionColumnName">The name of the column the query condition will to apply to</param>
		/// <param name="list">The list of values which will be used as condition (values will be passed as parameters)</param>
		/// <param name="isNot">Indicates whether to use NOT IN instead of IN (optional, default: <see langword="false"/>)</param>
		/// <param name="includeWhere">Indicates whether to include the WHERE keyword or not (optional, default: <see langword="true"/>)</param>
		/// <returns>The created query condition string</returns>
		private string CreateConditionWithInWithParametersFromList(DbCommand command, string conditionTableName, string conditionColumnName, IList<int> list, bool isNot = false, bool includeWhere = true)
		{
			// An empty string signals "no filter" to every caller, which then builds its query
			// without any condition.
			if (list == null || list.Count <= 0)
			{
				return string.Empty;
			}

			var queryVariables = new string[list.Count];

			for (int i = 0; i < list.Count; i++)
			{
				// The numbering starts at 1, so the parameters become @<column>1, @<column>2 and
				// so on, one for each list entry in order.
				queryVariables[i] = "@" + conditionColumnName + (i + 1);
				CreateParameter(command, list[i], queryVariables[i]);
			}

			// The column is qualified with the table name so the condition matches the qualified
			// names used in the other queries.
			var queryString = queryBuilder.CreateConditionWithInWithParameters(conditionTableName + "." + conditionColumnName, queryVariables, isNot,													includeWhere);

			return queryString;
		}


		/// <summary>
		/// Creates a list of <see cref="BackupAseServer"/> objects from the given table
		/// </summary>
		/// <param name="table">The data table which holds the information for lines</param>
		/// <returns>The list of <see cref="BackupAseServer"/> data model objects</returns>
		private List<BackupAseServer> CreateBackupAseServerList(DataTable table)
		{
			var result = new List<BackupAseServer>();

			// Returns an empty list, never null, when the table holds no rows.
			if (table != null && table.Rows != null && table.Rows.Count > 0)
			{
				result.AddRange(table.Rows
					.Cast<DataRow>()
					.Select(CreateBackupAseServer)
					.Where(backupAseServer => backupAseServer != null));
			}

			return result;
		}

		/// <summary>
		/// Creates a <see cref="BackupAseServer"/> data model object from the given table row
		/// </summary>
		/// <param name="row">The data row object containing the data of the backup ASE server configuration</param>
		/// <returns>The <see cref="BackupAseServer"/> data model object</returns>
		private BackupAseServer CreateBackupAseServer(DataRow row)
		{
			try
			{
				// The direct casts require all three columns to hold non-null Int32 values; a
				// DBNull or another numeric type throws an exception, which is logged below.
				int serverNameId = (int) row[ServerNameIdColumnName];
				int backupServerNameId = (int) row[BackupServerNameIdColumnName];
				int index = (int) row[ServerIndexColumnName];

				var result = new BackupAseServer(serverNameId, backupServerNameId, index);

				return result;
			}
			catch (Exception ex)
			{
				// A bad row is logged and skipped rather than aborting the whole read.
				Logger.LogException(ex);
			}

			return null;
		}

		#endregion
	}
}
