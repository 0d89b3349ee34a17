/*
 * Stores and retrieves smartphone location history rows through a typed DataSet table, reading its
 * column names once so every query uses the table's own names. Each public operation has two
 * overloads: one runs on a caller-supplied open connection, and one opens a new connection,
 * delegates to the first, and disposes it. Reads fill the typed table through a data adapter bound
 * to a prepared command. The rows are then mapped to SmartphoneLocationHistory objects, with
 * database nulls replaced by defaults.
 */
using static Cylerio.ASE.DAL.DataSetEAS;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.CommonLibrary.Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace Cylerio.ASE.DAL.TableAdapters
{
    public class SmartphoneLocationHistoryDataTableAdapter : DataTableAdapter<SmartphoneLocationHistoryDataTable>
    {
        private readonly string _idColumnName;
        private readonly string _smartphoneIdColumnName;
        private readonly string _latitudeColumnName;
        private readonly string _longitudeColumnName;
        private readonly string _locationDateTimeColumnName;

        /// <summary>
        /// A throwaway typed table supplies the column names, so queries follow the DataSet schema
        /// rather than hard-coded strings.
        /// </summary>
        public SmartphoneLocationHistoryDataTableAdapter(DatabaseType databaseType) : base(databaseType)
        {
            var table = new SmartphoneLocationHistoryDataTable();
            _idColumnName = table.IdColumn.ColumnName;
            _smartphoneIdColumnName = table.SmartphoneIdColumn.ColumnName;
            _latitudeColumnName = table.LatitudeColumn.ColumnName;
            _longitudeColumnName = table.LongitudeColumn.ColumnName;
            _locationDateTimeColumnName = table.LocationDateTimeColumn.ColumnName;
            KeepConnectionOpen = true;
        }

        /// <summary>
        /// Builds and runs one INSERT command per list entry and returns the sum of affected rows,
        /// so an empty list returns 0. A null list throws when the foreach starts.
        /// </summary>
        public int Insert(List<SmartphoneLocationHistory> smartphoneLocationHistories, DbConnection dbConnection)
        {
            var result = 0;
            foreach (var smartphoneHistory in smartphoneLocationHistories)
            {
                DbCommand command = dbConnection.CreateCommand();
                var insertQuery = queryBuilder.CreateInsertQueryWithParameters(tableName, new string[]
                {
                    _smartphoneIdColumnName,
                    _latitudeColumnName,
                    _longitudeColumnName,
                    _locationDateTimeColumnName
                });
                command.CommandText = insertQuery;
                // Latitude and longitude are copied into locals because properties cannot be
                // passed by ref. ValidateCoordinate may overwrite these locals, and the possibly
                // changed values are the ones bound below.
                double? latitude = smartphoneHistory.Latitude;
                double? longitude = smartphoneHistory.Longitude;
                Coordinate.ValidateCoordinate(ref latitude, ref longitude);
                // Parameter names are "@" plus the column name. They must match the placeholders
                // the query builder wrote into the insert text.
                CreateParameter(command, smartphoneHistory.SmartphoneId, "@" + _smartphoneIdColumnName);
                CreateParameter(command, latitude, "@" + _latitudeColumnName);
                CreateParameter(command, longitude, "@" + _longitudeColumnName);
                CreateParameter(command, DatabaseManager.DateTimeInSeconds(smartphoneHistory.LocationDateTime), "@" + _locationDateTimeColumnName);

                result = result + command.ExecuteNonQuery();
            }

            return result;
        }
        public int Insert(List<SmartphoneLocationHistory> smartphoneLocationHistories)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                return Insert(smartphoneLocationHistories, connection);
            }
        }

        /// <summary>
        /// Returns -1 for a null or empty list, which callers can tell apart from 0 rows deleted.
        /// Otherwise it returns the affected row count.
        /// </summary>
        public int DeleteSmartphoneLocationHistoryById(List<int> idList, DbConnection dbConnection)
        {
            if (idList == null || idList.Count == 0)
            {
                return -1;
            }
            DbCommand command = dbConnection.CreateCommand();
            // The string array only conveys how many IN placeholders to generate. Its elements are
            // all null.
            string condition = queryBuilder.CreateConditionWithInWithParameters(_idColumnName, new string[idList.Count], false, true);
            var query = queryBuilder.CreateDeleteQuery(tableName, condition);
            command.CommandText = query;
            CreateParameterList(idList, command, _idColumnName);
            return command.ExecuteNonQuery();
        }

        public int DeleteSmartphoneLocationHistoryById(List<int> idList)
        {
            // The check is repeated here so no connection is opened for an empty request.
            if (idList == null || idList.Count == 0)
            {
                return -1;
            }

            using (DbConnection connection = CreateNewConnection(true))
            {
                return DeleteSmartphoneLocationHistoryById(idList, connection);
            }
        }

        /// <summary>
        /// Same shape as the delete by Id, but it matches the smartphone id column, removing all
        /// history rows of the listed phones.
        /// </summary>
        public int DeleteSmartphoneLocationHistoryBySmartphoneId(List<int> idList, DbConnection dbConnection)
        {
            if (idList == null || idList.Count == 0)
            {
                return -1;
            }
            DbCommand command = dbConnection.CreateCommand();
            string condition = queryBuilder.CreateConditionWithInWithParameters(_smartphoneIdColumnName, new string[idList.Count], false, true);
            var query = queryBuilder.CreateDeleteQuery(tableName, condition);
            command.CommandText = query;
            CreateParameterList(idList, command, _smartphoneIdColumnName);
            return command.ExecuteNonQuery();
        }

        public int DeleteSmartphoneLocationHistoryBySmartphoneId(List<int> idList)
        {
            if (idList == null || idList.Count == 0)
            {
                return -1;
            }

            using (DbConnection connection = CreateNewConnection(true))
            {
                return DeleteSmartphoneLocationHistoryBySmartphoneId(idList, connection);
            }
        }

        /// <summary>
        /// Despite its name, returns location history rows for the given smartphone ids. The result
        /// is ordered by smartphone id, then newest location first. Null or empty input yields
        /// null, not an empty list.
        /// </summary>
        public List<SmartphoneLocationHistory> GetSmartphoneListById(List<int> ids, DbConnection dbConnection)
        {
            if (ids is null || ids.Count < 1)
            {
                return null;
            }

            DbCommand command = dbConnection.CreateCommand();
            string condition = queryBuilder.CreateConditionWithInWithParameters(_smartphoneIdColumnName, ids.Count, false, true);

            // Parameters are numbered from 0 in list order. For example, with the column name
            // SmartphoneId and ids [7, 9], @SmartphoneId0 = 7 and @SmartphoneId1 = 9 are bound,
            // and these must match the numbered IN placeholders in the condition.
            var ind = 0;
            foreach (var id in ids.AsEnumerable())
            {
                CreateParameter(command, id, "@" + _smartphoneIdColumnName + ind.ToString());
                ind++;
            }

            return GetSmartphoneList(condition, "ORDER BY " + _smartphoneIdColumnName + ", " + _locationDateTimeColumnName + " DESC", command);
        }

        public List<SmartphoneLocationHistory> GetSmartphoneListById(List<int> ids)
        {
            if (ids is null || ids.Count < 1)
            {
                return null;
            }

            using (DbConnection connection = CreateNewConnection(true))
            {
                return GetSmartphoneListById(ids, connection);
            }
        }

        /// <summary>
        /// The command already carries its parameters and connection. This method only supplies the
        /// query text, runs it and maps the rows.
        /// </summary>
        private List<SmartphoneLocationHistory> GetSmartphoneList(string condition, string orderBy, DbCommand command)
        {
            DataTable table = GetSmartphoneDataTable(condition, orderBy, command);
            return CreateSmartphoneList((SmartphoneLocationHistoryDataTable)table);
        }

        private SmartphoneLocationHistoryDataTable GetSmartphoneDataTable(string condition, string orderBy, DbCommand command)
        {
            var result = new SmartphoneLocationHistoryDataTable();
            string query = queryBuilder.CreateSelectQuery(null, tableName, condition, orderBy);
            command.CommandText = query;

            // The adapter runs the caller's command, so it uses that command's connection. Only
            // the adapter is disposed here, not the connection.
            using (DbDataAdapter adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(result);
            }

            return result;
        }

        /// <summary>
        /// An empty or null table gives an empty list. Entries for which the row mapping returns
        /// null are dropped.
        /// </summary>
        private static List<SmartphoneLocationHistory> CreateSmartphoneList(SmartphoneLocationHistoryDataTable table)
        {
            var result = new List<SmartphoneLocationHistory>();
            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                result.AddRange(table.Rows.Cast<SmartphoneLocationHistoryRow>().Select(row => CreateSmartphoneLocationHistory(row)).Where(smartphone => !(smartphone is null)));
            }
            return result;
        }

        /// <summary>
        /// A null latitude or longitude becomes 0.0, and a null time becomes DateTime.MinValue.
        /// After mapping, a missing coordinate cannot be told apart from a real 0.0. SmartphoneId
        /// and Id are read without null checks.
        /// </summary>
        private static SmartphoneLocationHistory CreateSmartphoneLocationHistory(SmartphoneLocationHistoryRow row)
        {
            var latitude = row.IsLatitudeNull() ? 0.0 : row.Latitude;
            var longitude = row.IsLongitudeNull() ? 0.0 : row.Longitude;
            DateTime locationDateTime = DateTime.MinValue;
            if (!row.IsLocationDateTimeNull())
            {
                locationDateTime = row.LocationDateTime;
            }

            return new SmartphoneLocationHistory(row.SmartphoneId, latitude, longitude, locationDateTime, row.Id);

        }
    }
}
