/*
 * Reads and writes alert events in the Events table for several database engines, building its SQL
 * from column names taken from the typed EventsDataTable and sending values as command parameters.
 * Some methods open and dispose their own connection, while others run on a connection and
 * transaction owned by the caller so they can join larger units of work. Rows read back go through
 * CreateEvent to become Event objects. Two upgrade methods change the table schema in place: one
 * rebuilds the event time column and copies the old values back, the other widens the description
 * column on SQL Server.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;
using MySql.Data.MySqlClient;

namespace Cylerio.ASE.DAL.TableAdapters
{
  public class EventsTableAdapter : DataTableAdapter<DataSetEAS.EventsDataTable>
  {
    /// <summary>
    /// Column names are read from the typed data table, so SQL text and parameter names here stay
    /// in step with the dataset schema.
    /// </summary>
    private readonly string _idColumnName;
    private readonly string _alertIdColumnName;
    private readonly string _kindColumnName;
    private readonly string _descriptionColumnName;
    private readonly string _dateTimeEventColumnName;

    public EventsTableAdapter(DatabaseType databaseType) : base(databaseType)
    {
      var tmp = new DataSetEAS.EventsDataTable();
      _idColumnName = tmp.IdColumn.ColumnName;
      _alertIdColumnName = tmp.AlertIdColumn.ColumnName;
      _kindColumnName = tmp.KindColumn.ColumnName;
      _descriptionColumnName = tmp.DescriptionColumn.ColumnName;
      _dateTimeEventColumnName = tmp.DateTimeEventColumn.ColumnName;
      KeepConnectionOpen = true;
    }

    /// <summary>
    /// Opens and disposes its own connection; the Id column is left out of the insert so the
    /// database assigns it, and the base InsertAndReturnId call supplies the resulting key.
    /// </summary>
    public virtual int? InsertAndReturnId(Event @event)
    {
      using (var connection = CreateNewConnection())
      {
        var command = connection.CreateCommand();
        command.CommandText = queryBuilder.CreateInsertQueryWithParameters(tableName, new string[]
        {
          _alertIdColumnName, _kindColumnName, _descriptionColumnName, _dateTimeEventColumnName
        });

        // Parameters are named "@" plus the column name, the same form this class writes by hand
        // in its explicit SQL.
        CreateParameter(command, @event.AlertId, "@" + _alertIdColumnName);
        CreateParameter(command, @event.Kind, "@" + _kindColumnName);
        CreateParameter(command, @event.Description, "@" + _descriptionColumnName);
        CreateParameter(command, DatabaseManager.DateTimeInSeconds(@event.DateTime), "@" + _dateTimeEventColumnName);

        return InsertAndReturnId(command, connection);
      }
    }

    /// <summary>
    /// Runs on the caller's connection and transaction, which the caller must commit or roll back;
    /// unlike InsertAndReturnId it returns the affected row count, not the new Id.
    /// </summary>
    public virtual int Insert(Event @event, DbConnection connection, DbTransaction transaction)
    {
      var command = connection.CreateCommand();
      command.Transaction = transaction;
      command.CommandText = queryBuilder.CreateInsertQueryWithParameters(tableName, new string[]
                                                                                    {
                                                                                      _alertIdColumnName,_kindColumnName,
                                                                                      _descriptionColumnName, _dateTimeEventColumnName
                                                                                    });

      CreateParameter(command, @event.AlertId, "@" + _alertIdColumnName);
      CreateParameter(command, @event.Kind, "@" + _kindColumnName);
      CreateParameter(command, @event.Description, "@" + _descriptionColumnName);
      CreateParameter(command, DatabaseManager.DateTimeInSeconds(@event.DateTime), "@" + _dateTimeEventColumnName);

      return command.ExecuteNonQuery();
    }

    public int DeleteQuery(int id)
    {
      using (var connection = CreateNewConnection())
      {
        var command = connection.CreateCommand();
        var condition = queryBuilder.CreateEqualsCondition(_idColumnName, id);
        var query = queryBuilder.CreateDeleteQuery(tableName, condition);
        command.CommandText = query;
        return command.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// The condition string carries its own WHERE keyword and uses a strict less-than, so events
    /// stamped exactly at dateTime are kept.
    /// </summary>
    public int DeleteQueryByDateTime(DateTime dateTime, DbConnection connection)
    {
      var command = connection.CreateCommand();
      var condition = $"WHERE {_dateTimeEventColumnName} < @{_dateTimeEventColumnName}";
      var query = queryBuilder.CreateDeleteQuery(tableName, condition);
      command.CommandText = query;
      CreateParameter(command, DatabaseManager.DateTimeInSeconds(dateTime), "@" + _dateTimeEventColumnName);

      return command.ExecuteNonQuery();
    }

    /// <summary>
    /// Only Description is written, matched by Id, so eventFromDb must carry the Id of an existing
    /// row; zero is returned when no row matches.
    /// </summary>
    public int UpdateDescription(Event eventFromDb, DbConnection connection, DbTransaction transaction)
    {
      var command = connection.CreateCommand();
      command.Transaction = transaction;

      var commandStr = $"UPDATE {tableName} SET {_descriptionColumnName} = @{_descriptionColumnName}" +
                       $" WHERE {_idColumnName} = @{_idColumnName};";

      command.CommandText = commandStr;
      CreateParameter(command, eventFromDb.Description, "@" + _descriptionColumnName);
      CreateParameter(command, eventFromDb.Id, "@" + _idColumnName);
      return command.ExecuteNonQuery();
    }

    public List<Event> GetAllEvents()
    {
      using (var connection = CreateNewConnection())
      {
        var command = connection.CreateCommand();
        // Events come back in time order, and rows with the same time are ordered by ascending Id.
        command.CommandText = $"SELECT * FROM {tableName} ORDER BY {_dateTimeEventColumnName},{_idColumnName} ASC;";

        var events = new List<Event>();
        var eventsTable = new DataSetEAS.EventsDataTable();
        using (var nAdapter = CreateDataAdapter())
        {
          nAdapter.SelectCommand = command;
          nAdapter.Fill(eventsTable);
        }

        if (eventsTable.Rows != null && eventsTable.Rows.Count > 0)
        {
          events.AddRange(eventsTable.Rows.Cast<DataSetEAS.EventsRow>().Select(CreateEvent).Where(@event => @event != null));
        }
        return events;
      }
    }

    /// <summary>
    /// Row locking differs by engine: MySQL appends FOR UPDATE and SQL Server uses UPDLOCK and
    /// ROWLOCK hints, so the matched rows stay locked until the caller's transaction ends; other
    /// engines take no explicit lock.
    /// </summary>
    public Event GetEvent(string alertId, string kind, DbConnection connection, DbTransaction transaction)
    {

      var command = connection.CreateCommand();

      command.Transaction = transaction;

      string cmdText;
      if (databaseType == DatabaseType.MySql)
      {
        cmdText = $"SELECT * FROM {tableName} WHERE {_alertIdColumnName}=@{_alertIdColumnName} AND" +
                  $" {_kindColumnName}=@{_kindColumnName} FOR UPDATE";
      }
      else if (databaseType == DatabaseType.MsSql)
      {
        cmdText = $"SELECT * FROM {tableName} WITH (UPDLOCK,ROWLOCK) WHERE {_alertIdColumnName}=@{_alertIdColumnName} AND" +
                  $" {_kindColumnName}=@{_kindColumnName}";
      }
      else
      {
        cmdText = $"SELECT * FROM {tableName} WHERE {_alertIdColumnName}=@{_alertIdColumnName} AND" +
                  $" {_kindColumnName}=@{_kindColumnName}";
      }
      cmdText += ";";

      command.CommandText = cmdText;
      CreateParameter(command, alertId, "@" + _alertIdColumnName);
      CreateParameter(command, kind, "@" + _kindColumnName);

      var eventsTable = new DataSetEAS.EventsDataTable();

      using (var nAdapter = CreateDataAdapter())
      {
        nAdapter.SelectCommand = command;
        nAdapter.Fill(eventsTable);
      }

      // Among rows matching the alert and kind, only the first whose description starts with
      // "Alert Finished" is returned, and null is returned when no row qualifies.
      if (eventsTable.Rows != null && eventsTable.Rows.Count > 0)
      {
        foreach (var tmp in eventsTable.Rows)
        {
          var tmpEvent = CreateEvent((DataSetEAS.EventsRow)tmp);
          if(tmpEvent.Description.StartsWith("Alert Finished")) return tmpEvent;
        }
      }
      return null;
    }

    /// <summary>
    /// Need to remove column DateTimeEvent and add it again since it is not possible to modify DATETIME column in MS Access.
    /// </summary>
    public bool UpgradeTableTo3_1_0_0()
    {
      try
      {
        // The old Id and time values are read into memory before the column is dropped, since
        // dropping it discards the stored data.
        using (var dbConnection = CreateNewConnection())
        {
          var nCommand = dbConnection.CreateCommand();
          var dt = new DataTable();
          var selectingColumns = new string[]
          {
            _idColumnName, _dateTimeEventColumnName
          };
          var queryToGetIdDescriptionColumns = queryBuilder.CreateSelectQuery(selectingColumns, tableName);
          nCommand.CommandText = queryToGetIdDescriptionColumns;
          using (var nAdapter = CreateDataAdapter())
          {
            nAdapter.SelectCommand = nCommand;
            nAdapter.Fill(dt);
          }
          nCommand = dbConnection.CreateCommand();
          nCommand.CommandText = $"ALTER TABLE {tableName} DROP COLUMN {_dateTimeEventColumnName}";
          nCommand.ExecuteNonQuery();

          nCommand = dbConnection.CreateCommand();
          var tmpData = new DataSetEAS.EventsDataTable();
          // The new column is defined from the typed table's DateTimeEvent column, so its type
          // follows the dataset schema.
          var dateColumnQuery = queryBuilder.CreateColumn(tmpData.DateTimeEventColumn);
          nCommand.CommandText = queryBuilder.AlterTableColumnQuery(tableName, dateColumnQuery, AlterTableType.Add);
          nCommand.ExecuteNonQuery();


          foreach (DataRow tmpRow in dt.Rows)
          {
            int id = (int)tmpRow[_idColumnName];
            // A cell that is not a string gives null here, which fails both parses and ends in the
            // logged error branch.
            var dateStr = tmpRow[_dateTimeEventColumnName] as string;
            DateTime time;
            // Invariant culture is tried first and the current culture is only a fallback, so a
            // value like 03/04/2020 is read month-first before any local format is tried.
            bool wasParsed = DateTime.TryParse(dateStr, System.Globalization.CultureInfo.InvariantCulture,
              System.Globalization.DateTimeStyles.None, out time);
            if (!wasParsed)
            {
              wasParsed = DateTime.TryParse(dateStr, System.Globalization.CultureInfo.CurrentCulture,
                System.Globalization.DateTimeStyles.None, out time);
            }
            if (wasParsed)
            {
              nCommand = dbConnection.CreateCommand();
              // The query builder receives null values and produces parameter placeholders, which
              // are filled by the CreateParameter calls below.
              var equalsQuery = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName, null);
              nCommand.CommandText = queryBuilder.CreateUpdateQueryWithParameters(
                tableName, new[] { new KeyValuePair<string, string>(_dateTimeEventColumnName, null) },
                equalsQuery);

              // Rebuilding the DateTime drops fractions of a second, so 12:30:45.678 is stored as
              // 12:30:45.
              var tmpSeconds = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second, time.Kind);
              CreateParameter(nCommand, tmpSeconds, "@" + _dateTimeEventColumnName);
              CreateParameter(nCommand, id, "@" + _idColumnName);
              nCommand.ExecuteNonQuery();
            }
            else
            {
              Logger.LogError("Error in UpgradeTableTo3_0_2_0: failed to parse string " + dateStr + " to DateTime.");
            }
          }
        }
        // True is returned even when some rows failed to parse; false comes back only when an
        // exception is caught and logged.
        return true;
      }
      catch (Exception ex)
      {
        Logger.LogException(ex);
      }
      return false;
    }

    /// <summary>
    /// Uses the caller's connection; on engines other than SQL Server nothing is changed and true
    /// is returned.
    /// </summary>
    public bool UpgradeTableTo3_13_0_0(DbConnection dbConnection)
    {
      try
      {
        if (databaseType == DatabaseType.MsSql)
        {
          var command = dbConnection.CreateCommand();
          // varchar(max) lets descriptions exceed the previous fixed column length on SQL Server.
          command.CommandText = $"ALTER TABLE {tableName} ALTER COLUMN {_descriptionColumnName} varchar(max)";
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
    /// A null event time becomes DateTime.MinValue and a null alert id stays null, so a row with
    /// missing values still yields an Event.
    /// </summary>
    private static Event CreateEvent(DataSetEAS.EventsRow row)
    {
      DateTime dateTime = row.IsDateTimeEventNull() ? DateTime.MinValue : row.DateTimeEvent;
      string alerId = null;
      if (!row.IsAlertIdNull()) alerId = row.AlertId;
      return new Event(row.Id, alerId, row.Kind, row.Description, dateTime);
    }
  }

}
