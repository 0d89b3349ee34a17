/*
 * Stores and reads ASE task rows, each linked to an alert and holding a server name, a server
 * connection, a task type and a status. The typed ASETask table gives every column name used in
 * the SQL, and most methods open their own connection through the base adapter and return a row
 * count, one task or a list. Task and status enums become text on the way in and are parsed back
 * on the way out by CreateAseTask, which all readers share. CreateTable puts a unique constraint
 * on the alert id and task pair, and the single-task lookups depend on it.
 */
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Cylerio.ASE.DAL.TableAdapters
{
    /// <summary>
    /// Adapter for the ASETask table; every query builds its parameter names as "@" followed by one
    /// of the column names below.
    /// </summary>
    public class ASETaskTableAdapter : DataTableAdapter<DataSetEAS.ASETaskDataTable>
    {
        /// <summary>
        /// Column names are read once from the typed table, so the SQL text and the DataTable
        /// schema always use the same names.
        /// </summary>
        public readonly string IdColumnName;
        public readonly string AlertIdColumnName;
        public readonly string ConnectionColumnName;
        public readonly string ServerNameColumnName;
        public readonly string StatusColumnName;
        public readonly string TaskColumnName;

        public ASETaskTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            var aseTaskTable = new DataSetEAS.ASETaskDataTable();
            this.IdColumnName = aseTaskTable.IdColumn.ColumnName;
            this.AlertIdColumnName = aseTaskTable.AlertIdColumn.ColumnName;
            this.ConnectionColumnName = aseTaskTable.ServerConnectionColumn.ColumnName;
            this.ServerNameColumnName = aseTaskTable.ServerNameColumn.ColumnName;
            this.StatusColumnName = aseTaskTable.StatusColumn.ColumnName;
            this.TaskColumnName = aseTaskTable.TaskColumn.ColumnName;
            // Set on the base adapter for every instance; the methods below still open and dispose
            // a connection of their own unless one is passed in.
            base.KeepConnectionOpen = true;
        }


        /// <summary>
        /// Inserts alert id, server name, connection, task and status but never Id, so the database
        /// assigns it; the base overload runs the command and hands back that id, which may be
        /// null.
        /// </summary>
        public virtual int? InsertAndReturnId(ASETask aseTask)
        {
            using (var dbConnection = CreateNewConnection(true))
            {
                var insertCommand = dbConnection.CreateCommand();
                insertCommand.CommandText = queryBuilder.CreateInsertQueryWithParameters(tableName, this.AlertIdColumnName, this.ServerNameColumnName,
                    this.ConnectionColumnName, this.TaskColumnName, this.StatusColumnName);

                CreateParameter(insertCommand, aseTask.AlertId, "@" + this.AlertIdColumnName);
                CreateParameter(insertCommand, aseTask.ServerName, "@" + this.ServerNameColumnName);
                CreateParameter(insertCommand, aseTask.Connection, "@" + this.ConnectionColumnName);
                // Task and status are stored as text through their convertors; CreateAseTask
                // parses them back with the matching ToEnum calls.
                CreateParameter(insertCommand, TaskTypeConvertor.ToString(aseTask.Task), "@" + this.TaskColumnName);
                CreateParameter(insertCommand, AseTaskStatusConvertor.ToString(aseTask.Status), "@" + this.StatusColumnName);

                return InsertAndReturnId(insertCommand, dbConnection);
            }
        }

        /// <summary>
        /// Runs on the caller's connection and, if given, its transaction, so the update can be
        /// committed or rolled back with other work; the connection is not disposed here.
        /// </summary>
        public int UpdateQuery(ASETask aseTask, DbConnection dbConnection, DbTransaction transaction)
        {
            return this.UpdateQuery_(aseTask, dbConnection, transaction);
        }

        /// <summary>
        /// Opens and disposes its own connection and runs the update with no transaction.
        /// </summary>
        public int UpdateQuery(ASETask aseTask)
        {
            using (var dbConnection = this.CreateNewConnection(true))
            {
                return this.UpdateQuery_(aseTask, dbConnection, null);
            }
        }

        /// <summary>
        /// Sets status, server name and connection on the row whose Id equals aseTask.Id, and
        /// returns the number of rows changed: 0 if no row has that Id. Alert id and task are never
        /// changed here.
        /// </summary>
        private int UpdateQuery_(ASETask aseTask, DbConnection dbConnection, DbTransaction transaction)
        {
            var updateCommand = dbConnection.CreateCommand();
            // The transaction is attached only when one is given, so the overload that opens its
            // own connection runs the command with none.
            if (transaction != null)
            {
                updateCommand.Transaction = transaction;
            }
            string whereClause = queryBuilder.CreateEqualsConditionWithParameter(this.IdColumnName);
            updateCommand.CommandText = queryBuilder.CreateUpdateQueryWithParameters(tableName,
                new[]
                {
                    new KeyValuePair<string, string>(this.StatusColumnName, null),
                    new KeyValuePair<string, string>(this.ServerNameColumnName, null),
                    new KeyValuePair<string, string>(this.ConnectionColumnName, null)
                },
               whereClause);
            CreateParameter(updateCommand, AseTaskStatusConvertor.ToString(aseTask.Status), "@" + this.StatusColumnName);
            CreateParameter(updateCommand, aseTask.ServerName, "@" + this.ServerNameColumnName);
            CreateParameter(updateCommand, aseTask.Connection, "@" + this.ConnectionColumnName);

            // The Id parameter is added last, after the three SET values, and feeds the WHERE
            // clause.
            CreateParameter(updateCommand, aseTask.Id, "@" + this.IdColumnName);

            return updateCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Compare-and-set on the server name: the row changes only if it still holds
        /// oldServerName. A return of 0 means no row has that id or another writer already changed
        /// the name.
        /// </summary>
        public int ChangeServerNameAseTask(int id, string oldServerName, string serverName)
        {
            using (var dbConnection = this.CreateNewConnection(true))
            {
                var updateCommand = dbConnection.CreateCommand();
                // With columns Id and ServerName this gives "UPDATE t SET ServerName=@ServerName
                // WHERE Id=@Id AND ServerName=@ServerName1". The "1" suffix keeps the old value's
                // parameter apart from the new one.
                var updateQuery = string.Format("UPDATE {0} SET {1}=@{1} WHERE {2}=@{2} AND {1}=@{3}", tableName, this.ServerNameColumnName, this.IdColumnName,
                    this.ServerNameColumnName + "1");

                updateCommand.CommandText = updateQuery;
                CreateParameter(updateCommand, serverName, "@" + this.ServerNameColumnName);
                CreateParameter(updateCommand, id, "@" + this.IdColumnName);
                CreateParameter(updateCommand, oldServerName, "@" + this.ServerNameColumnName + "1");
                return updateCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns 1 only when the status really changes. A row already holding the requested
        /// status is left alone and gives 0, so callers can tell a real change from a repeat.
        /// </summary>
        public int ChangeStatusAseTask(int id, AseTaskStatus status)
        {
            using (var dbConnection = this.CreateNewConnection(true))
            {
                DbCommand updateCommand = dbConnection.CreateCommand();
                // The same @Status parameter serves both the SET and the NOT test, so a single
                // parameter value is bound.
                string updateQuery = string.Format("UPDATE {0} SET {1}=@{1} WHERE {2}=@{2} AND NOT {1}=@{1}",
                    tableName, this.StatusColumnName, this.IdColumnName);
                updateCommand.CommandText = updateQuery;
                // The status is written as the enum's ToString text.
                CreateParameter(updateCommand, status.ToString(), "@" + this.StatusColumnName);
                CreateParameter(updateCommand, id, "@" + this.IdColumnName);
                return updateCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Looks up the task for one alert, server and task type, and returns null when nothing
        /// matches. Since the unique constraint allows one row per alert and task, the server name
        /// only narrows that single candidate.
        /// </summary>
        public ASETask GetTask(int alertId, string serverName, TaskType task)
        {
            var aseTaskTable = new DataSetEAS.ASETaskDataTable();
            using (var dbConnection = this.CreateNewConnection(true))
            {
                var selectCommand = dbConnection.CreateCommand();
                var alertIdCondition = queryBuilder.CreateEqualsConditionWithParameter(this.AlertIdColumnName);
                // Server name and task are compared without case sensitivity, while the alert id
                // condition uses the builder's defaults.
                var serverNameCondition = queryBuilder.CreateEqualsConditionWithParameter(this.ServerNameColumnName, caseSensitive: false, useAndWhereClause: false);
                var taskCondition = queryBuilder.CreateEqualsConditionWithParameter(this.TaskColumnName, caseSensitive: false, useAndWhereClause: false);
                // The three conditions are joined by the builder into a single WHERE clause.
                var whereClause = queryBuilder.CombineConditions(new List<string> { alertIdCondition, serverNameCondition, taskCondition });

                var selectQuery = queryBuilder.CreateSelectQuery(null, tableName, whereClause);

                this.CreateParameters(selectCommand, new[]
                {
                    new KeyValuePair<DataColumn, object>(aseTaskTable.AlertIdColumn, alertId),
                    new KeyValuePair<DataColumn, object>(aseTaskTable.ServerNameColumn, serverName),
                    new KeyValuePair<DataColumn, object>(aseTaskTable.TaskColumn, task.ToString()),
                });

                selectCommand.CommandText = selectQuery;
                using (DbDataAdapter adapter = this.CreateDataAdapter())
                {
                    adapter.SelectCommand = selectCommand;
                    adapter.Fill(aseTaskTable);
                }
                // Only the first row is used; CreateAseTask can still return null if the stored
                // task or status text fails to parse.
                if (aseTaskTable.Rows != null && aseTaskTable.Rows.Count > 0)
                {
                    return CreateAseTask(aseTaskTable.Rows[0] as DataSetEAS.ASETaskRow);
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up the task for an alert and task type, whatever its server. The unique constraint
        /// on alert id and task leaves at most one row, and null is returned when there is none.
        /// </summary>
        public ASETask GetTask(int alertId, TaskType task)
        {
            using (var dbConnection = this.CreateNewConnection(true))
            {
                var selectCommand = dbConnection.CreateCommand();
                var aseTaskTable = new DataSetEAS.ASETaskDataTable();
                var alertIdCondition = queryBuilder.CreateEqualsConditionWithParameter(this.AlertIdColumnName);
                var taskCondition = queryBuilder.CreateEqualsConditionWithParameter(this.TaskColumnName, caseSensitive: false, useAndWhereClause: false);
                var whereClause = queryBuilder.CombineConditions(new List<string> { alertIdCondition, taskCondition });

                var selectQuery = queryBuilder.CreateSelectQuery(null, tableName, whereClause);

                this.CreateParameters(selectCommand, new[]
                {
                    new KeyValuePair<DataColumn, object>(aseTaskTable.AlertIdColumn, alertId),
                    new KeyValuePair<DataColumn, object>(aseTaskTable.TaskColumn, TaskTypeConvertor.ToString(task)),
                });

                selectCommand.CommandText = selectQuery;
                using (DbDataAdapter adapter = this.CreateDataAdapter())
                {
                    adapter.SelectCommand = selectCommand;
                    adapter.Fill(aseTaskTable);
                }
                if (aseTaskTable.Rows != null && aseTaskTable.Rows.Count > 0)
                {
                    return CreateAseTask(aseTaskTable.Rows[0] as DataSetEAS.ASETaskRow);
                }


                return null;
            }
        }

        /// <summary>
        /// The tasks whose status is not Complete. Results are ordered by alert id and then task,
        /// both ascending.
        /// </summary>
        public List<ASETask> GetIncompleteTasks()
        {
            // Returns null rather than an empty list when no row matches.
            using (var dbConnection = this.CreateNewConnection(true))
            {
                var aseTaskTable = new DataSetEAS.ASETaskDataTable();

                var selectCommand = dbConnection.CreateCommand();
                // The WHERE text is written by hand, and the Complete status is bound as a
                // parameter, not inlined.
                var statusCondition = string.Format("WHERE {0}<>@{0}", StatusColumnName);
                var orderByClause = queryBuilder.OrderBy(new List<KeyValuePair<string, bool>>
                {
                    new KeyValuePair<string,bool>(AlertIdColumnName,true),
                    new KeyValuePair<string,bool>(TaskColumnName,true)
                });
                var selectQuery = queryBuilder.CreateSelectQuery(null, tableName, statusCondition, orderByClause);

                // The comparison value is the ToString text of AseTaskStatus.Complete.
                this.CreateParameters(selectCommand, new[]
                {
                    new KeyValuePair<DataColumn, object>(aseTaskTable.StatusColumn, AseTaskStatus.Complete.ToString()),
                });

                selectCommand.CommandText = selectQuery;
                using (DbDataAdapter adapter = this.CreateDataAdapter())
                {
                    adapter.SelectCommand = selectCommand;
                    adapter.Fill(aseTaskTable);
                }
                if (aseTaskTable.Rows != null && aseTaskTable.Rows.Count > 0)
                {
                    var aseTaskList = new List<ASETask>();
                    foreach (DataSetEAS.ASETaskRow row in aseTaskTable.Rows)
                    {
                        ASETask aseTask = CreateAseTask(row);
                        // Rows whose task or status cannot be parsed come back as null from
                        // CreateAseTask and are skipped, so the list can be shorter than the row
                        // count.
                        if (aseTask != null)
                        {
                            aseTaskList.Add(aseTask);
                        }
                    }
                    return aseTaskList;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns every task of the given alerts, or null when none match. The alert id sequence
        /// is enumerated once, while the parameters are built.
        /// </summary>
        public List<ASETask> GetTasks(IEnumerable<int> alertIdList)
        {
            using (var dbConnection = this.CreateNewConnection(true))
            {
                var selectCommand = dbConnection.CreateCommand();
                var aseTaskTable = new DataSetEAS.ASETaskDataTable();

                // Parameters are numbered from 0: for alert ids 7 and 9 this adds @AlertId0 = 7
                // and @AlertId1 = 9, and orCount ends at 2, which the builder uses to size the IN
                // list.
                var orCount = 0;
                foreach (var alertId in alertIdList)
                {
                    CreateParameter(selectCommand, alertId, "@" + this.AlertIdColumnName + orCount);
                    orCount++;
                }

                var whereClause = queryBuilder.CreateConditionWithInWithParameters(this.AlertIdColumnName, orCount);
                var selectQuery = queryBuilder.CreateSelectQuery(null, tableName, whereClause);
                selectCommand.CommandText = selectQuery;

                using (DbDataAdapter adapter = this.CreateDataAdapter())
                {
                    adapter.SelectCommand = selectCommand;
                    adapter.Fill(aseTaskTable);
                }
                if (aseTaskTable.Rows != null && aseTaskTable.Rows.Count > 0)
                {
                    var aseTaskList = new List<ASETask>();
                    foreach (DataSetEAS.ASETaskRow row in aseTaskTable.Rows)
                    {
                        ASETask aseTask = CreateAseTask(row);
                        // As in GetIncompleteTasks, rows that fail to convert are left out.
                        if (aseTask != null)
                        {
                            aseTaskList.Add(aseTask);
                        }
                    }
                    return aseTaskList;
                }
                return null;
            }
        }

        /// <summary>
        /// Deletes every row whose Id is in idList and returns the number of rows removed; ids with
        /// no row add nothing to the count.
        /// </summary>
        public virtual int DeleteAseTaskById(List<int> idList)
        {
            var aseTaskTable = new DataSetEAS.ASETaskDataTable();
            using (var dbConnection = this.CreateNewConnection(true))
            {
                var deleteCommand = dbConnection.CreateCommand();
                // The array is empty and serves only to give the IN list one slot per id.
                var whereClause = queryBuilder.CreateConditionWithInWithParameters(this.IdColumnName, new string[idList.Count]);
                string deleteQuery = queryBuilder.CreateDeleteQuery(tableName, whereClause);
                deleteCommand.CommandText = deleteQuery;
                for (int i = 0; i < idList.Count; i++)
                {
                    var parameter = this.CreateParameter(aseTaskTable.IdColumn);
                    // Each parameter takes the column's default name plus its index, so the N ids
                    // become N distinct parameters matching the IN slots.
                    parameter.ParameterName = parameter.ParameterName + i;
                    parameter.Value = idList[i];
                    deleteCommand.Parameters.Add(parameter);
                }
                return deleteCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Same pattern as DeleteAseTaskById, but it matches alert ids and so removes every task of
        /// each listed alert.
        /// </summary>
        public virtual int DeleteAseTaskByAlertId(List<int> alertIdList)
        {
            var aseTaskTable = new DataSetEAS.ASETaskDataTable();
            using (var dbConnection = this.CreateNewConnection(true))
            {
                var deleteCommand = dbConnection.CreateCommand();
                var whereClause = queryBuilder.CreateConditionWithInWithParameters(this.AlertIdColumnName, new string[alertIdList.Count]);
                string deleteQuery = queryBuilder.CreateDeleteQuery(tableName, whereClause);
                deleteCommand.CommandText = deleteQuery;
                for (int i = 0; i < alertIdList.Count; i++)
                {
                    var parameter = this.CreateParameter(aseTaskTable.AlertIdColumn);
                    parameter.ParameterName = parameter.ParameterName + i;
                    parameter.Value = alertIdList[i];
                    deleteCommand.Parameters.Add(parameter);
                }
                return deleteCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Schema step for the alert id column. It returns true on success; any exception is logged
        /// and gives false, so the caller gets a result, not a throw.
        /// </summary>
        public Boolean UpgradeTableTo3_0_1_0()
        {
            try
            {
                using (var dbConnection = this.CreateNewConnection(true))
                {
                    DbCommand updateCommand = dbConnection.CreateCommand();
                    var aseTaskTable = new DataSetEAS.ASETaskDataTable();
                    var column = queryBuilder.CreateColumn(aseTaskTable.AlertIdColumn);
                    // On Access the column is added, and on other databases the existing column is
                    // altered to the definition built from the typed table.
                    var alertTableQuery = queryBuilder.AlterTableColumnQuery(tableName, column,
                        databaseType == DatabaseType.Access ? AlterTableType.Add : AlterTableType.Alter);
                    
					updateCommand.CommandText = alertTableQuery;
                    updateCommand.ExecuteNonQuery();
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
        /// Moves every task of one alert to another alert id and returns how many rows changed; 0
        /// if none had the old id.
        /// </summary>
        public int UpdateQuery(int newAlertId, string oldAlertId)
        {
            using (var dbConnection = this.CreateNewConnection(true))
            {
                DbCommand updateCommand = dbConnection.CreateCommand();
                var aseTaskTable = new DataSetEAS.ASETaskDataTable();
                string whereClause =queryBuilder.CreateEqualsConditionWithParameter(AlertIdColumnName);
				updateCommand.CommandText = queryBuilder.CreateUpdateQueryWithParameters(
					tableName,
					new[] { new KeyValuePair<string,string>(AlertIdColumnName,"@newAlertId") },
					whereClause);
				var parameter = CreateParameter(aseTaskTable.AlertIdColumn);
				parameter.ParameterName = "@newAlertId";
                // Both the new and old alert ids are bound as strings, the new one through its
                // ToString text.
                parameter.DbType = System.Data.DbType.String;
                parameter.Value = newAlertId.ToString();
                updateCommand.Parameters.Add(parameter);

                // This parameter keeps the default name CreateParameter gives the column and binds
                // the old alert id used by the WHERE clause.
                parameter = CreateParameter(aseTaskTable.AlertIdColumn);
                parameter.DbType = System.Data.DbType.String;
                parameter.Value = oldAlertId;
                updateCommand.Parameters.Add(parameter);

                return updateCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs on the caller's connection. Only on MsSql is the connection column widened to
        /// varchar(max); on other databases nothing runs and true is returned.
        /// </summary>
        public Boolean UpgradeTableTo3_13_0_0(DbConnection dbConnection)
        {
            try
            {
                if (databaseType == DatabaseType.MsSql)
                {
                    DbCommand updateCommand = dbConnection.CreateCommand();
                    updateCommand.CommandText = string.Format("ALTER TABLE {0} ALTER COLUMN {1} varchar(max)",
                        tableName, this.ConnectionColumnName);
                    updateCommand.ExecuteNonQuery();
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
        /// Creates the table with a unique constraint on alert id plus task, which lets each alert
        /// hold only one task of each type.
        /// </summary>
        public override bool CreateTable(DbConnection dbConnection)
        {
            String preConstraintName = null;
            if (databaseType == DatabaseType.MsSql)
            {
                // On MsSql the table name goes into the constraint name. With columns AlertId and
                // Task that gives "uc_ASETask_AlertIdTask"; elsewhere the null prefix adds nothing
                // and gives "uc_AlertIdTask".
                preConstraintName = "ASETask_";
            }
            var constraintName = "uc_" + preConstraintName + this.AlertIdColumnName + this.TaskColumnName;
            var constraints = queryBuilder.CreateUniqueConstraintQuery(constraintName, this.AlertIdColumnName, this.TaskColumnName);
            return base.CreateTable(new string[] { constraints }, dbConnection);
        }

        /// <summary>
        /// Turns a typed row into an ASETask, or returns null after logging if any field cannot be
        /// read or parsed; every reader above drops or returns that null.
        /// </summary>
        static ASETask CreateAseTask(DataSetEAS.ASETaskRow row)
        {
            try
            {
                var id = row.Id;
                var alertId = row.AlertId;
                var serverName = row.ServerName;
                String conn = null;
                // A typed row throws when a null column is read through its property, so the null
                // check lets a missing connection come through as null.
                if (!row.IsServerConnectionNull())
                {
                    conn = row.ServerConnection;
                }
                var task = TaskTypeConvertor.ToEnum(row.Task);
                var status = AseTaskStatusConvertor.ToEnum(row.Status);
                return new ASETask(id, alertId, serverName, conn, task, status);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return null;
        }
    }
}
