/*
 * Gives typed table adapters shared connection opening, parameter building and table setup; the
 * DatabaseFactory and QueryBuilder are built from the same database type, so provider objects and
 * SQL text match. Most methods run on a connection the caller passes in; PrintToXml opens and
 * disposes its own through CreateNewConnection. Parameter names follow the QueryBuilder scheme of
 * "@" plus the column, with an index added for lists, so command text and parameters line up.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.CommonLibrary.Database
{
    /// <summary>
    /// Base of the table adapters: one typed table T, its connections, parameters and table
    /// definition. Each method opens its own connection (pooled by the provider) unless a caller
    /// hands one in.
    /// </summary>
    public abstract class DataTableAdapter<T> : IDataTableAdapter where T : DataTable, new()
    {
        /// <summary>
        /// Static per closed generic type, so each T has its own name, read once from a throwaway
        /// instance; the table methods use it, except CreateTable, which takes the name from the
        /// schema it is given.
        /// </summary>
        public static string tableName = new T().TableName;

        protected readonly DatabaseType databaseType;
        protected QueryBuilder queryBuilder;
        private readonly DatabaseFactory _databaseFactory;

        protected DataTableAdapter(DatabaseType databaseType)
        {
            this.databaseType = databaseType;
            queryBuilder = new QueryBuilder(databaseType);
            _databaseFactory = new DatabaseFactory(databaseType);
            // Made once and kept; CreateDataAdapter gives a separate adapter on each call.
            Adapter = _databaseFactory.CreateDataAdapter();
            // Default; callers may change it before connecting.
            MaxNumberOfTries = 3;
        }

        public bool KeepConnectionOpen { get; set; }

        public int MaxNumberOfTries { get; set; }

        public string ConnectionString { get; set; }

        protected DbDataAdapter Adapter { get; }

        #region Connections

        /// <summary>
        /// A new connection, opened when asked; opening is tried MaxNumberOfTries times.
        /// </summary>
        public DbConnection CreateNewConnection(bool open = true)
        {
            var connection = _databaseFactory.CreateDbConnection();
            connection.ConnectionString = ConnectionString;
            if (!open)
            {
                return connection;
            }

            // The pause grows with each failure: with 3 tries it opens, waits 100 ms, tries again,
            // waits 200 ms, tries a third time, then rethrows. With MaxNumberOfTries at 1 or less
            // the first failure rethrows.
            for (var tries = 1; ; tries++)
            {
                try
                {
                    connection.Open();
                    return connection;
                }
                catch (Exception exception)
                {
                    if (tries >= MaxNumberOfTries)
                    {
                        // Disposed before rethrowing, since the caller never receives this
                        // connection.
                        connection.Dispose();
                        throw;
                    }

                    Logger.LogWarning(exception.Message, GetType().Name, "CreateNewConnection");
                    Thread.Sleep(100 * tries);
                }
            }
        }

        protected DbDataAdapter CreateDataAdapter()
        {
            return _databaseFactory.CreateDataAdapter();
        }

        /// <summary>
        /// Runs the insert and gives the id that the database made for it, or null when no row
        /// was inserted.
        /// </summary>
        protected int? InsertAndReturnId(DbCommand command, DbConnection connection)
        {
            // Zero affected rows means nothing was inserted, so no identity is read.
            if (command.ExecuteNonQuery() <= 0)
            {
                return null;
            }

            using (var identityCommand = connection.CreateCommand())
            {
                // The identity query must run on the same connection, as LAST_INSERT_ID and
                // @@IDENTITY report that session's last insert; it also joins the insert's
                // transaction, which providers such as SqlClient demand of every command on a
                // connection with an open transaction.
                identityCommand.Transaction = command.Transaction;
                identityCommand.CommandText = queryBuilder.CreateSelectIdentityQuery();
                // Convert.ToInt32 accepts whichever numeric type the provider returns, and throws
                // if the id is beyond int range.
                return Convert.ToInt32(identityCommand.ExecuteScalar());
            }
        }

        #endregion

        #region Parameters

        protected static DbParameter CreateParameter(DbCommand command, object value, string parameterName)
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = parameterName;
            // Null becomes DBNull so the provider sends SQL NULL.
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
            return parameter;
        }

        protected static DbParameter CreateParameter(DbCommand command, object value, string parameterName, DbType dbType)
        {
            var parameter = CreateParameter(command, value, parameterName);
            parameter.DbType = dbType;
            return parameter;
        }

        /// <summary>
        /// A parameter "@" + column of the column's type, not yet added to a command.
        /// </summary>
        protected DbParameter CreateParameter(DataColumn column)
        {
            var parameter = CreateParameter(column.ColumnName);
            // Types that ToDbType does not know are sent as String.
            parameter.DbType = QueryBuilder.ToDbType(column.DataType);
            return parameter;
        }

        protected DbParameter CreateParameter(string columnName)
        {
            var parameter = _databaseFactory.CreateParameter();
            parameter.ParameterName = "@" + columnName;
            return parameter;
        }

        protected DbParameter CreateAndAddParameter(DbCommand command, DataColumn column, object value)
        {
            var parameter = CreateParameter(column);
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
            return parameter;
        }

        protected void CreateParameters(DbCommand command, params KeyValuePair<DataColumn, object>[] values)
        {
            foreach (var value in values)
            {
                CreateAndAddParameter(command, value.Key, value.Value);
            }
        }

        /// <summary>
        /// "@" + column + index for each value, as CreateConditionWithInWithParameters names them.
        /// </summary>
        protected void CreateParameterList<TV>(IEnumerable<TV> values, DbCommand command, string columnName)
        {
            // A table prefix is cut off: "j.Id" with three values gives @Id0, @Id1 and @Id2, the
            // names CreateConditionWithInWithParameters("j.Id", 3) puts in the text.
            var name = "@" + columnName.Substring(columnName.LastIndexOf('.') + 1);
            var index = 0;
            foreach (var value in values)
            {
                CreateParameter(command, value, name + index++);
            }
        }

        #endregion

        #region Tables

        public virtual bool CreateTable(DbConnection connection)
        {
            return CreateTable(null, connection);
        }

        protected bool CreateTable(string[] constraints, DbConnection connection)
        {
            // A fresh T supplies the columns, keys and table name.
            return CreateTable(constraints, new T(), connection);
        }

        /// <summary>
        /// Creates the table from the schema's columns, with the auto-increment column as primary
        /// key and the given constraints (null ones are skipped). False when it exists already.
        /// </summary>
        protected bool CreateTable(string[] constraints, DataTable schema, DbConnection connection)
        {
            // An existing table is left as it is; its columns are not compared with the schema.
            if (TableExists(connection, schema.TableName))
            {
                return false;
            }

            var definitions = schema.Columns.Cast<DataColumn>().Select(queryBuilder.CreateColumn).ToList();
            // A declared primary key wins; without one, the auto-increment columns form it, e.g.
            // an auto-increment Id gives PRIMARY KEY (Id).
            var key = schema.PrimaryKey.Length > 0 ? schema.PrimaryKey : schema.Columns.Cast<DataColumn>().Where(column => column.AutoIncrement).ToArray();
            if (key.Length > 0)
            {
                definitions.Add("PRIMARY KEY (" + string.Join(", ", key.Select(column => column.ColumnName)) + ")");
            }

            // Constraints come as text, such as those made by
            // QueryBuilder.CreateUniqueConstraintQuery.
            definitions.AddRange((constraints ?? new string[0]).Where(constraint => !string.IsNullOrEmpty(constraint)));
            // Only MySQL gets engine and character set options.
            var options = databaseType == DatabaseType.MySql ? " ENGINE=InnoDB DEFAULT CHARSET=utf8mb4" : "";
            Execute(connection, "CREATE TABLE " + schema.TableName + " (" + string.Join(", ", definitions) + ")" + options);
            return true;
        }

        public virtual bool DeleteTable(DbConnection connection)
        {
            // Drops the table named by T, not by a schema, and returns true whenever the statement
            // does not throw.
            Execute(connection, queryBuilder.CreateDropTableQuery(tableName));
            return true;
        }

        /// <summary>
        /// Empties the table; gives the number of rows deleted.
        /// </summary>
        public int DeleteAllRows(DbConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                // A null condition builds no WHERE clause, so every row is deleted.
                command.CommandText = queryBuilder.CreateDeleteQuery(tableName, null);
                return command.ExecuteNonQuery();
            }
        }

        protected void DropColumn(DbConnection connection, string column)
        {
            Execute(connection, queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Drop));
        }

        public void PrintToXml(string folderName)
        {
            var table = new T();
            using (var connection = CreateNewConnection())
            using (var command = connection.CreateCommand())
            using (var adapter = CreateDataAdapter())
            {
                command.CommandText = queryBuilder.CreateSelectQuery(null, tableName);
                adapter.SelectCommand = command;
                adapter.Fill(table);
            }

            // Writes "tableName.xml" into the folder with the schema included, so the file can be
            // read back into a DataTable.
            table.WriteXml(Path.Combine(folderName, tableName + ".xml"), XmlWriteMode.WriteSchema);
        }

        private static bool TableExists(DbConnection connection, string name)
        {
            using (var command = connection.CreateCommand())
            {
                // Counts the matching tables of the connection's current database, as DATABASE()
                // reports it.
                command.CommandText = "SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = DATABASE() AND table_name = @tableName";
                CreateParameter(command, name, "@tableName");
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// Runs text built from names and definitions, with no parameters.
        /// </summary>
        private static void Execute(DbConnection connection, string commandText)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = commandText;
                command.ExecuteNonQuery();
            }
        }

        #endregion
    }
}
