/*
 * Stores and reads GIS text attached to alerts, turning each row into an ExtendedAreaInfo. Column
 * names are read once in the constructor from a new typed data table, so the queries follow the
 * dataset's schema. The insert, read-all and delete methods each open and dispose their own
 * connection. GetInfoByAlertId runs on a connection the caller supplies, with an optional
 * transaction, and GetInfoByAlertId_ wraps it with a connection of its own. Reads return null, not
 * an empty list, when nothing matches.
 */
using static Cylerio.ASE.DAL.DataSetAseB;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Cylerio.ASE.DAL.TableAdapters
{
    public class Alerts_GisInformationTableAdapter : DataTableAdapter<Alerts_GisinformationDataTable>
    {
        /// <summary>
        /// Column names taken from the typed table, used both for building SQL and for naming the
        /// "@"-prefixed parameters.
        /// </summary>
        private readonly string _idColumnName;
        private readonly string _alertIdColumnName;
        private readonly string _gisInformationColumnName;
        public Alerts_GisInformationTableAdapter(DatabaseType databaseType) : base(databaseType)
        {
            var dt = new Alerts_GisinformationDataTable();
            _idColumnName = dt.IdColumn.ColumnName;
            _alertIdColumnName = dt.AlertIdColumn.ColumnName;
            _gisInformationColumnName = dt.GisInformationColumn.ColumnName;
            KeepConnectionOpen = true;
        }

        #region insert and get

        /// <summary>
        /// Returns what ExecuteNonQuery reports, which is the number of affected rows (1 for a
        /// single successful insert), not a generated key.
        /// </summary>
        public int InsertAndReturnIdQuery(int alertId, string gisInformation)
		{
            using (var dbConnection = CreateNewConnection(true))
            {
                DbCommand cmd = dbConnection.CreateCommand();
                cmd.CommandText = queryBuilder.CreateInsertQueryWithParameters(tableName, new string[] { _alertIdColumnName, _gisInformationColumnName });

                // Parameter names are "@" plus the column name, matching the column list handed to
                // the query builder on the line above.
                CreateParameter(cmd, alertId, "@" + _alertIdColumnName);
                CreateParameter(cmd, gisInformation, "@" + _gisInformationColumnName);
                return cmd.ExecuteNonQuery();
            }
		}

        /// <summary>
        /// Opens a connection for a single lookup and disposes it afterwards; no transaction is
        /// attached.
        /// </summary>
        public List<ExtendedAreaInfo> GetInfoByAlertId_(int alertId)
        {
            using (var dbConnection = CreateNewConnection(true))
            {
                return GetInfoByAlertId(alertId, dbConnection, null);
            }
        }

        /// <summary>
        /// Uses the caller's connection as given and does not dispose it. The transaction is
        /// attached only when it is non-null, so the method also works outside a transaction.
        /// </summary>
        public List<ExtendedAreaInfo> GetInfoByAlertId(int alertId, DbConnection connection, DbTransaction transaction)
        {
            Alerts_GisinformationDataTable dt = new Alerts_GisinformationDataTable();

            DbCommand cmd = connection.CreateCommand();
            if (transaction != null)
            {
                cmd.Transaction = transaction;
            }

            string conditionString = queryBuilder.CreateEqualsConditionWithParameter(_alertIdColumnName);

            string selectQuery = queryBuilder.CreateSelectQuery(null, tableName, conditionString);
            cmd.CommandText = selectQuery;
            CreateParameter(cmd, alertId, "@" + _alertIdColumnName);

            using (var dbAdapter = CreateDataAdapter())
            {
                dbAdapter.SelectCommand = cmd;
                dbAdapter.Fill(dt);
            }

            // An empty result gives null instead of an empty list, so callers must check for null.
            // When rows do come back, one entry is added per row; a row that CreateAlert cannot
            // map adds a null entry.
            if (dt.Rows != null && dt.Rows.Count > 0)
            {
                var list = new List<ExtendedAreaInfo>();
                foreach (Alerts_GisinformationRow row in dt.Rows)
                {
                    list.Add(CreateAlert(row));
                }
                return list;
            }
            return null;
        }

        /// <summary>
        /// Reads every row with no filter and maps rows the same way as GetInfoByAlertId, returning
        /// null when the table is empty.
        /// </summary>
        public List<ExtendedAreaInfo> GetAllInfo()
		{
            using (var dbConnection = CreateNewConnection(true))
            {
                DbCommand cmd = dbConnection.CreateCommand();
                string selectQuery = queryBuilder.CreateSelectQuery(null, tableName, null);
                cmd.CommandText = selectQuery;

                Alerts_GisinformationDataTable dt = new Alerts_GisinformationDataTable();
                using (var dbAdapter = CreateDataAdapter())
                {
                    dbAdapter.SelectCommand = cmd;
                    dbAdapter.Fill(dt);
                }
                if (dt.Rows != null && dt.Rows.Count > 0)
                {
                    var list = new List<ExtendedAreaInfo>();
                    foreach (Alerts_GisinformationRow row in dt.Rows)
                    {
                        list.Add(CreateAlert(row));
                    }
                    return list;
                }
            }
            return null;
        }

        public int DeleteGisInfoById(List<int> idList)
        {
            // A null or empty list returns -1 without touching the database, which keeps it apart
            // from 0, meaning a query ran and deleted nothing.
            if (idList == null || idList.Count == 0)
            {
                return -1;
            }
            using (var dbConnection = CreateNewConnection(true))
            {
                DbCommand cmd = dbConnection.CreateCommand();
                // The array is sized to the id count so the IN condition is built for that many
                // values; for 3 ids it is a 3-element array. CreateParameterList then binds the
                // ids themselves.
                string conditionString = queryBuilder.CreateConditionWithInWithParameters(_idColumnName, new string[idList.Count], false, true);
                string deleteQuery = queryBuilder.CreateDeleteQuery(tableName, conditionString);
                cmd.CommandText = deleteQuery;
                CreateParameterList(idList, cmd, _idColumnName);
                return cmd.ExecuteNonQuery();
            }
        }

        #endregion

        /// <summary>
        /// Widens the GIS column to varchar(max) on MsSql only; other database types do nothing and
        /// return true. On an exception it logs and returns false.
        /// </summary>
        public bool UpgradeTableTo3_13_0_0(DbConnection dbConnection)
        {
            try
            {
                if (databaseType == DatabaseType.MsSql)
                {
                    var cmd = dbConnection.CreateCommand();
                    cmd.CommandText = string.Format("ALTER TABLE {0} ALTER COLUMN {1} varchar(max)", tableName, _gisInformationColumnName);
                    cmd.ExecuteNonQuery();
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
        /// Copies the three row fields into a new ExtendedAreaInfo. If reading a typed-row property
        /// throws (for example on a DBNull value), the exception is logged and null is returned
        /// instead of propagating.
        /// </summary>
        static private ExtendedAreaInfo CreateAlert(Alerts_GisinformationRow row)
        {
            try
            {
                return new ExtendedAreaInfo
                {
                    AlertId = row.AlertId,
                    GisInformation = row.GisInformation,
                    Id = row.Id
                };
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return null;
        }
    }
}
