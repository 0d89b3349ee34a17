/*
 * Reads and writes location rows (kind, kind id, latitude, longitude, radius, name) for items
 * keyed by an output type and an integer id. The constructor reads the column names once from the
 * typed table, and they are reused for SQL text and parameter names. Inserts run either as one
 * statement per object or as one multi-row statement. Deletes and reads filter by the kind string
 * plus an IN list of kind ids, and Update chains delete, insert and read in that order. Rows come
 * back through a data adapter into a typed table and are mapped to objects, dropping rows that
 * cannot be mapped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DAL.TableAdapters
{
	public class GisInformationTableAdapter : DataTableAdapter<DataSetEAS.GisInformationDataTable>
	{
		#region Fields

		/// <summary>
		/// Column names are taken from a fresh typed table so the SQL matches the dataset schema;
		/// inserts leave out the id column, and ids are only read back from rows.
		/// </summary>
		private readonly string _idColumnName;
		private readonly string _kindColumnName;
		private readonly string _kindIdColumnName;
		private readonly string _latitudeColumnName;
		private readonly string _longitudeColumnName;
		private readonly string _radiusColumnName;
		private readonly string _nameColumnName;

		#endregion Fields

		#region Constructor

		public GisInformationTableAdapter(DatabaseType databaseType)
			: base(databaseType)
		{
			DataSetEAS.GisInformationDataTable table = new DataSetEAS.GisInformationDataTable();
			_idColumnName = table.IdColumn.ColumnName;
			_kindColumnName = table.KindColumn.ColumnName;
			_kindIdColumnName = table.KindIdColumn.ColumnName;
			_latitudeColumnName = table.LatitudeColumn.ColumnName;
			_longitudeColumnName = table.LongitudeColumn.ColumnName;
			_radiusColumnName = table.RadiusColumn.ColumnName;
			_nameColumnName = table.NameColumn.ColumnName;
		}

		#endregion Constructor

		#region Public methods

		/// <summary>
		/// Returns the total affected-row count, or 0 for a null or empty list without opening a
		/// connection.
		/// </summary>
		public virtual int Insert(List<GisInformationObject> gisInformationObjects)
		{
			if (gisInformationObjects == null || gisInformationObjects.Count == 0)
			{
				return 0;
			}

			using (DbConnection dbConnection = CreateNewConnection(true))
			{
				if (databaseType == DatabaseType.MySql || databaseType == DatabaseType.MySql)
				{
					// On this branch each object gets its own INSERT from CreateInsertCommand, and
					// the per-statement counts are summed.
					int rowsAffected = 0;
					foreach (GisInformationObject gisInformationObject in gisInformationObjects)
					{
						DbCommand dbCommand = CreateInsertCommand(dbConnection, gisInformationObject);
						rowsAffected += dbCommand.ExecuteNonQuery();
					}
					return rowsAffected;
				}

				// Otherwise one INSERT covers all rows; each row's parameters carry the row index
				// as a suffix, so three objects give kind parameters with suffixes 0, 1 and 2, and
				// the row count passed to the builder must equal the list length.
				DbCommand command = dbConnection.CreateCommand();
				string query = queryBuilder.CreateInsertQueryWithParameters(tableName, new[] {_kindColumnName, _kindIdColumnName, _latitudeColumnName, _longitudeColumnName, _radiusColumnName, _nameColumnName}, gisInformationObjects.Count, true);
				command.CommandText = query;
				for (int i = 0; i < gisInformationObjects.Count; i++)
				{
					GisInformationObject gisInformationObject = gisInformationObjects[i];

					double? latitude = gisInformationObject.Latitude;
					double? longitude = gisInformationObject.Longitude;
					// Latitude and longitude are copied into locals and passed by ref, so any
					// change the validator makes goes into the parameters while the object keeps
					// its own values.
					Coordinate.ValidateCoordinate(ref latitude, ref longitude);
					// Kind is stored in its string form, the same form the deletes and reads
					// compare against.
					CreateParameter(command, OutputTypeConverter.OutputTypeToString(gisInformationObject.Kind), "@" + _kindColumnName + i);
					CreateParameter(command, gisInformationObject.KindId, "@" + _kindIdColumnName + i);
					CreateParameter(command, latitude, "@" + _latitudeColumnName + i);
					CreateParameter(command, longitude, "@" + _longitudeColumnName + i);
					CreateParameter(command, gisInformationObject.Radius, "@" + _radiusColumnName + i);
					CreateParameter(command, gisInformationObject.Name, "@" + _nameColumnName + i);
				}
				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Deletes on the caller's connection the rows that match the kind string and any of the
		/// given ids. Returns -1 for a null or empty id list, so no delete without an id filter is
		/// built; otherwise returns the affected-row count.
		/// </summary>
		public int DeleteByKindAndKindId(OutputType kind, List<int> kindIds, DbConnection dbConnection)
		{
			if (kindIds == null || kindIds.Count == 0)
			{
				return -1;
			}

			DbCommand command = dbConnection.CreateCommand();
			string sqlKind = $"WHERE {_kindColumnName}=@{_kindColumnName}";
			// The IN list gets one parameter per id, bound below as the kind id column name with
			// suffixes 0, 1, ... in list order.
			string sqlKindIds = queryBuilder.CreateConditionWithInWithParameters(_kindIdColumnName, kindIds.Count, false, false);

			string query = queryBuilder.CreateDeleteQuery(tableName, queryBuilder.CombineConditions(new List<string> {sqlKind, sqlKindIds}, true));
			command.CommandText = query;
			CreateParameter(command, OutputTypeConverter.OutputTypeToString(kind), "@" + _kindColumnName);
			int i = 0;
			foreach (int kindId in kindIds)
			{
				CreateParameter(command, kindId, "@" + _kindIdColumnName + i);
				i++;
			}

			return command.ExecuteNonQuery();
		}

		/// <summary>
		/// Opens its own connection and disposes it after the delete; the empty check is repeated
		/// here so no connection is opened for an empty list.
		/// </summary>
		public int DeleteByKindAndKindId(OutputType kind, List<int> kindIds)
		{
			if (kindIds == null || kindIds.Count == 0)
			{
				return -1;
			}

			using (DbConnection dbConnection = CreateNewConnection(true))
			{
				return DeleteByKindAndKindId(kind, kindIds, dbConnection);
			}
		}

		/// <summary>
		/// Returns null, not an empty list, for a null or empty id list.
		/// </summary>
		public List<GisInformationObject> GetGisInformationObjectListByKind(OutputType kind, List<int> kindIds)
		{
			if (kindIds == null || kindIds.Count == 0)
			{
				return null;
			}
			DataSetEAS.GisInformationDataTable dataTable = new DataSetEAS.GisInformationDataTable();
			DataSet dataSet = new DataSet("dataSet");
			dataSet.Tables.Add(dataTable);
			dataSet.EnforceConstraints = false;

			using (DbConnection dbConnection = CreateNewConnection(true))
			{
				// Ids are split into pages of at most 1000 so each IN list stays bounded; 2500 ids
				// give pages of 1000, 1000 and 500, each queried on its own and appended in page
				// order.
				List<List<int>> pagedLists = new List<List<int>>();
				List<int> currentPage = new List<int>();
				for (int index = 0; index < kindIds.Count; index++)
				{
					// A new page starts at index 0, 1000, 2000 and so on, so the first pass always
					// creates a page before anything is added to it.
					if (index % 1000 == 0)
					{
						currentPage = new List<int>();
						pagedLists.Add(currentPage);
					}
					currentPage.Add(kindIds[index]);
				}

				List<GisInformationObject> returnList = new List<GisInformationObject>();
				foreach (List<int> pagedList in pagedLists)
				{
					if (pagedList.Count == 0)
					{
						continue;
					}

					// Each page gets a fresh command with its own parameters, since the parameter
					// suffixes restart at 0 for every page.
					DbCommand command = dbConnection.CreateCommand();
					string sqlKind = $"WHERE {_kindColumnName}=@{_kindColumnName}";
					string sqlKindIds = queryBuilder.CreateConditionWithInWithParameters(_kindIdColumnName, pagedList.Count, false, false);

					string combined = queryBuilder.CombineConditions(new List<string> {sqlKind, sqlKindIds}, true);

					CreateParameter(command, OutputTypeConverter.OutputTypeToString(kind), "@" + _kindColumnName);
					int i = 0;
					foreach (int id in pagedList)
					{
						CreateParameter(command, id, "@" + _kindIdColumnName + i);
						i++;
					}

					// Only the condition is passed down; the SELECT text is set on this same
					// command there, after its parameters were bound here.
					returnList.AddRange(GetGisInformationObjectList(combined, null, command));
				}

				return returnList;
			}
		}

		/// <summary>
		/// Replaces the stored locations for one kind and id by deleting the existing rows,
		/// inserting the given objects, then reading back the rows for that kind and id, so the
		/// result includes each row's stored Id. Each step opens its own connection. The inserted
		/// objects are not checked against kind and kindId, so only those that match appear in the
		/// returned list.
		/// </summary>
		public List<GisInformationObject> Update(OutputType kind, int kindId, List<GisInformationObject> gisInformationObjects)
		{
			DeleteByKindAndKindId(kind, new List<int> {kindId});
			Insert(gisInformationObjects);
			return GetGisInformationObjectListByKind(kind, new List<int> {kindId});
		}

		#endregion Public methods

		#region Private methods

		/// <summary>
		/// Builds a single-row INSERT with parameter names that have no suffix, for the per-object
		/// branch; coordinates go through the same validation as in the multi-row path.
		/// </summary>
		private DbCommand CreateInsertCommand(DbConnection dbConnection, GisInformationObject gisInformationObject)
		{
			DbCommand command = dbConnection.CreateCommand();
			string query = string.Format("INSERT INTO {0} ({1},{2},{3},{4},{5},{6}) VALUES (@{1},@{2},@{3},@{4},@{5},@{6});",
				tableName, _kindColumnName, _kindIdColumnName, _latitudeColumnName, _longitudeColumnName, _radiusColumnName, _nameColumnName);
			command.CommandText = query;
			double? latitude = gisInformationObject.Latitude;
			double? longitude = gisInformationObject.Longitude;
			Coordinate.ValidateCoordinate(ref latitude, ref longitude);
			CreateParameter(command, OutputTypeConverter.OutputTypeToString(gisInformationObject.Kind), "@" + _kindColumnName);
			CreateParameter(command, gisInformationObject.KindId, "@" + _kindIdColumnName);
			CreateParameter(command, latitude, "@" + _latitudeColumnName);
			CreateParameter(command, longitude, "@" + _longitudeColumnName);
			CreateParameter(command, gisInformationObject.Radius, "@" + _radiusColumnName);
			CreateParameter(command, gisInformationObject.Name, "@" + _nameColumnName);
			return command;
		}

		private List<GisInformationObject> GetGisInformationObjectList(string condition, string orderBy, DbCommand command)
		{
			return CreateGisInformationObjectList(GetGisInformationDataTable(condition, orderBy, command));
		}

		/// <summary>
		/// Fills a new typed table inside a DataSet with constraint checks off, so the rows the
		/// adapter returns are loaded even where they would break the typed table's constraints.
		/// The command passed in must already hold the parameters that the condition refers to.
		/// </summary>
		private DataSetEAS.GisInformationDataTable GetGisInformationDataTable(string condition, string orderBy, DbCommand command)
		{
			DataSetEAS.GisInformationDataTable table = new DataSetEAS.GisInformationDataTable();
			DataSet dataSet = new DataSet("dataSet");
			dataSet.Tables.Add(table);
			dataSet.EnforceConstraints = false;

			string query = queryBuilder.CreateSelectQuery(null, tableName, condition, orderBy);
			command.CommandText = query;

			using (DbDataAdapter dataAdapter = CreateDataAdapter())
			{
				dataAdapter.SelectCommand = command;
				dataAdapter.Fill(table);
			}

			return table;
		}

		/// <summary>
		/// Maps every row and drops nulls, so rows without coordinates or that fail to map are left
		/// out instead of failing the whole read; a null or empty table yields an empty list.
		/// </summary>
		private static List<GisInformationObject> CreateGisInformationObjectList(DataSetEAS.GisInformationDataTable table)
		{
			List<GisInformationObject> returnList = new List<GisInformationObject>();
			if (table != null && table.Rows != null && table.Rows.Count > 0)
			{
				returnList.AddRange(table.Rows.Cast<DataSetEAS.GisInformationRow>().Select(CreateGisInformationObject).Where(socialMediaAccount => socialMediaAccount != null));
			}
			return returnList;
		}

		/// <summary>
		/// Returns null when latitude or longitude is DBNull, and also when any mapping step
		/// throws, after logging the exception. A DBNull radius becomes null.
		/// </summary>
		private static GisInformationObject CreateGisInformationObject(DataSetEAS.GisInformationRow row)
		{
			try
			{
				if (!row.IsLatitudeNull() && !row.IsLongitudeNull())
				{
					var latitude = row.Latitude;
					var longitude = row.Longitude;
					double? radius = !row.IsRadiusNull() ? (double?)row.Radius : null;
					OutputType kind = OutputTypeConverter.StringToOutputType(row.Kind);
					return new GisInformationObject(row.Id, row.Name, kind, row.KindId, latitude, longitude, radius);
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex);
			}

			return null;
		}

		#endregion Private methods
	}
}
