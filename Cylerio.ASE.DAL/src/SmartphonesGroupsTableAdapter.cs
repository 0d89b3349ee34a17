/*
 * Reads and writes the KP_Smartphones_Groups association table, where each row pairs one
 * SmartphoneId with one GroupId, and creates or upgrades that table's schema. Inserts take one of
 * two paths by database type. On MsSqlCe and MsSql each pair is written by its own parameterized
 * command, while other databases get a single multi-row insert with index-suffixed parameter
 * names. Methods that take a DbConnection run on the caller's connection and leave it open. Their
 * overloads without one open a connection through CreateNewConnection(true) and dispose it when
 * done. Writes return the affected-row count from ExecuteNonQuery, summed when several commands
 * run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Cylerio.ASE.DataModel;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DAL.TableAdapters
{
  /// <summary>
  /// Column names come from the static fields below, while the table name and SQL text come from
  /// the base class's tableName and queryBuilder.
  /// </summary>
  public class SmartphonesGroupsTableAdapter : DataTableAdapter<DataSetEAS.KP_Smartphones_GroupsDataTable>
  {
    /// <summary>
    /// These names are used as column names in the generated SQL and, prefixed with "@" and for
    /// multi-value lists suffixed with a zero-based index, as parameter names, so changing one
    /// changes both.
    /// </summary>
    public static string GroupIdColumnName = "GroupId";
    public static string SmartphoneIdColumnName = "SmartphoneId";
    public static string TableName = "KP_Smartphones_Groups";

    public SmartphonesGroupsTableAdapter(DatabaseType databaseType)
      : base(databaseType)
    {
      KeepConnectionOpen = true;
    }

        /// <summary>
        /// Writes every smartphone into every listed group by calling the single-group overload
        /// once per group and summing its counts; for example 2 smartphones and 3 groups run 3
        /// calls and add up to 6 rows when all succeed.
        /// </summary>
        public int Insert(List<int> smartphoneIdList, List<int> groupId, System.Data.Common.DbConnection dbConnection)
    {
      int num = 0;
      foreach (int groupId1 in groupId)
        num += Insert(smartphoneIdList, groupId1, dbConnection);
      return num;
    }

    public int Insert(List<int> smartphoneIdList, int groupId, System.Data.Common.DbConnection dbConnection)
    {
      // On MsSqlCe and MsSql one command is executed per smartphone, each with the fixed names
      // @SmartphoneId and @GroupId; an empty list runs no command and returns 0.
      if (databaseType == DatabaseType.MsSqlCe || databaseType == DatabaseType.MsSql)
      {
        int num = 0;
        foreach (int smartphoneId in smartphoneIdList)
        {
          // A fresh command per row means the two fixed-name parameters never pile up on one
          // command.
          DbCommand command = dbConnection.CreateCommand();
          string str = queryBuilder.CreateInsertQueryWithParameters(tableName, new string[2]
          {
            SmartphoneIdColumnName,
            GroupIdColumnName
          });
          command.CommandText = str;
          CreateParameter(command, smartphoneId, "@" + SmartphoneIdColumnName);
          CreateParameter(command, groupId, "@" + GroupIdColumnName);
          num += command.ExecuteNonQuery();
        }
        return num;
      }
      // Other databases get one insert for all rows; the row count passed to the builder sizes the
      // statement, and the loop below fills its placeholders as @SmartphoneId0/@GroupId0,
      // @SmartphoneId1/@GroupId1 and so on.
      DbCommand command1 = dbConnection.CreateCommand();
      string insertQueryWithParameters = queryBuilder.CreateInsertQueryWithParameters(tableName, new string[2]
      {
        SmartphoneIdColumnName,
        GroupIdColumnName
      }, smartphoneIdList.Count, true);
      command1.CommandText = insertQueryWithParameters;
      // For smartphoneIdList [7, 9] and groupId 3 this binds @SmartphoneId0=7, @GroupId0=3,
      // @SmartphoneId1=9, @GroupId1=3, and the single ExecuteNonQuery reports the rows written by
      // the whole statement.
      for (int index = 0; index < smartphoneIdList.Count; ++index)
      {
        int smartphoneId = smartphoneIdList[index];
        CreateParameter(command1, smartphoneId, "@" + SmartphoneIdColumnName + index.ToString());
        CreateParameter(command1, groupId, "@" + GroupIdColumnName + index.ToString());
      }
      return command1.ExecuteNonQuery();
    }

        /// <summary>
        /// Each pair's Key is written as SmartphoneId and its Value as GroupId. An empty list returns
        /// 0 before any command is created.
        /// </summary>
        public int Insert(List<KeyValuePair<int, int>> smartphoneIdGroupIdListToInsert, System.Data.Common.DbConnection dbConnection)
    {
      if (smartphoneIdGroupIdListToInsert.Count == 0)
        return 0;
      // Same split as the single-group overload: per-pair commands on MsSqlCe and MsSql, one
      // multi-row command elsewhere, with pair i bound to the index-i parameter names.
      if (databaseType == DatabaseType.MsSqlCe || databaseType == DatabaseType.MsSql)
      {
        int num = 0;
        foreach (KeyValuePair<int, int> toInsert in smartphoneIdGroupIdListToInsert)
        {
          DbCommand command = dbConnection.CreateCommand();
          string str = queryBuilder.CreateInsertQueryWithParameters(tableName, new string[2]
          {
            SmartphoneIdColumnName,
            GroupIdColumnName
          });
          command.CommandText = str;
          CreateParameter(command, toInsert.Key, "@" + SmartphoneIdColumnName);
          CreateParameter(command, toInsert.Value, "@" + GroupIdColumnName);
          num += command.ExecuteNonQuery();
        }
        return num;
      }
      DbCommand command1 = dbConnection.CreateCommand();
      string insertQueryWithParameters = queryBuilder.CreateInsertQueryWithParameters(tableName, new string[2]
      {
        SmartphoneIdColumnName,
        GroupIdColumnName
      }, smartphoneIdGroupIdListToInsert.Count, true);
      command1.CommandText = insertQueryWithParameters;
      for (int index = 0; index < smartphoneIdGroupIdListToInsert.Count; ++index)
      {
        KeyValuePair<int, int> keyValuePair = smartphoneIdGroupIdListToInsert[index];
        CreateParameter(command1, keyValuePair.Key, "@" + SmartphoneIdColumnName + index.ToString());
        CreateParameter(command1, keyValuePair.Value, "@" + GroupIdColumnName + index.ToString());
      }
      return command1.ExecuteNonQuery();
    }

        /// <summary>
        /// For each smartphone it reads the groups it already belongs to once, then inserts the
        /// listed groups missing from that list one row per call, and returns the number of rows
        /// added. Example: smartphone 5 already in groups [1, 2] with groupIdList [2, 3] gives one
        /// insert of (5, 3) and returns 1.
        /// </summary>
        public int InsertIfNotExists(List<int> smartphoneIdList, List<int> groupIdList, System.Data.Common.DbConnection dbConnection)
    {
      int num = 0;
      foreach (int smartphoneId in smartphoneIdList)
      {
        List<int> groupIdList1 = GetGroupIdList(smartphoneId, dbConnection);
        foreach (int groupId in groupIdList)
        {
          if (!groupIdList1.Contains(groupId))
            num += Insert(new List<int>()
            {
              smartphoneId
            }, groupId, dbConnection);
        }
      }
      return num;
    }

    /// <summary>
    /// Opens and disposes its own connection; a null or empty list returns 0 without touching the
    /// database.
    /// </summary>
    public int DeleteByGroupId(List<int> groupIdList)
    {
      if (groupIdList == null || groupIdList.Count < 1)
        return 0;
      using (DbConnection connection = CreateNewConnection(true))
      {
        DbCommand dbCommand = connection.CreateCommand();
        // The IN condition is built for as many slots as the list has entries, and the loop binds
        // them in list order as @GroupId0, @GroupId1 and so on, so the list count and the bound
        // names stay in step.
        string conditionWithInWithParameters = queryBuilder.CreateConditionWithInWithParameters(GroupIdColumnName, new string[groupIdList.Count], false, true);
        string deleteQuery = queryBuilder.CreateDeleteQuery(tableName, conditionWithInWithParameters);
        dbCommand.CommandText = deleteQuery;
        int index = 0;
        foreach (int groupId in groupIdList)
        {
          DbParameter dbParameter = CreateParameter(GroupIdColumnName);
          dbParameter.ParameterName = "@" + GroupIdColumnName + index.ToString();
          dbParameter.Value = groupId;
          dbCommand.Parameters.Add(dbParameter);
          ++index;
        }
        return dbCommand.ExecuteNonQuery();
      }
    }

        /// <summary>
        /// Same deletion as DeleteByGroupId but keyed on SmartphoneId and run on the caller's
        /// connection, so every association row of each listed smartphone is removed.
        /// </summary>
        public int DeleteBySmartphoneId(List<int> smartphoneIdList, System.Data.Common.DbConnection dbConnection)
    {
      if (smartphoneIdList == null || smartphoneIdList.Count < 1)
        return 0;
      DbCommand command = dbConnection.CreateCommand();
      string conditionWithInWithParameters = queryBuilder.CreateConditionWithInWithParameters(SmartphoneIdColumnName, new string[smartphoneIdList.Count], false, true);
      string deleteQuery = queryBuilder.CreateDeleteQuery(tableName, conditionWithInWithParameters);
      command.CommandText = deleteQuery;
      int index = 0;
      foreach (int smartphoneId in smartphoneIdList)
      {
        DbParameter dbParameter = CreateParameter(SmartphoneIdColumnName);
        dbParameter.ParameterName = "@" + SmartphoneIdColumnName + index.ToString();
        dbParameter.Value = smartphoneId;
        command.Parameters.Add(dbParameter);
        ++index;
      }
      return command.ExecuteNonQuery();
    }

    /// <summary>
    /// Opens a connection only when there is something to delete, then delegates to the
    /// connection-taking overload.
    /// </summary>
    public int DeleteBySmartphoneId(List<int> smartphoneIdList)
    {
      if (smartphoneIdList == null || smartphoneIdList.Count < 1)
        return 0;
      using (DbConnection dbConnection = CreateNewConnection(true))
        return DeleteBySmartphoneId(smartphoneIdList, dbConnection);
    }

    /// <summary>
    /// The empty check here lets an empty list return 0 without opening a connection.
    /// </summary>
    public int RemoveSmartphoneFromGroups(int smartphoneId, List<int> groupIdList)
    {
      if (groupIdList == null || groupIdList.Count < 1)
        return 0;
      using (DbConnection dbConnection = CreateNewConnection(true))
        return RemoveSmartphoneFromGroups(smartphoneId, groupIdList, dbConnection);
    }

        public int RemoveSmartphoneFromGroups(int smartphoneId, List<int> groupIdList, System.Data.Common.DbConnection dbConnection)
    {
      if (groupIdList == null || groupIdList.Count < 1)
        return 0;
      DbCommand command = dbConnection.CreateCommand();
      string conditionWithInWithParameters = queryBuilder.CreateConditionWithInWithParameters(GroupIdColumnName, new string[groupIdList.Count], false, true);
      string conditionWithParameter = queryBuilder.CreateEqualsConditionWithParameter(SmartphoneIdColumnName, null, false, false);
      string conditions = queryBuilder.CombineConditions(new List<string>()
      {
        conditionWithInWithParameters,
        conditionWithParameter
      }, true);
      string deleteQuery = queryBuilder.CreateDeleteQuery(tableName, conditions);
      command.CommandText = deleteQuery;
      int index = 0;
      foreach (int groupId in groupIdList)
      {
        CreateParameter(command, groupId, "@" + GroupIdColumnName + index.ToString());
        ++index;
      }
      // The smartphone id is bound after the group parameters under the unindexed name
      // @SmartphoneId, matching the equality condition built above.
      CreateParameter(command, smartphoneId, "@" + SmartphoneIdColumnName);
      return command.ExecuteNonQuery();
    }

    public int RemoveSmartphoneFromGroups(List<int> smartphoneIdList, int groupId)
    {
      if (smartphoneIdList == null || smartphoneIdList.Count < 1)
        return 0;
      using (DbConnection connection = CreateNewConnection(true))
      {
        DbCommand dbCommand = connection.CreateCommand();
        string conditionWithInWithParameters = queryBuilder.CreateConditionWithInWithParameters(SmartphoneIdColumnName, new string[smartphoneIdList.Count], false, true);
        string conditionWithParameter = queryBuilder.CreateEqualsConditionWithParameter(GroupIdColumnName, null, false, false);
        string conditions = queryBuilder.CombineConditions(new List<string>()
        {
          conditionWithInWithParameters,
          conditionWithParameter
        }, true);
        string deleteQuery = queryBuilder.CreateDeleteQuery(tableName, conditions);
        dbCommand.CommandText = deleteQuery;
        int index = 0;
        foreach (int smartphoneId in smartphoneIdList)
        {
          CreateParameter(dbCommand, smartphoneId, "@" + SmartphoneIdColumnName + index.ToString());
          ++index;
        }
        CreateParameter(dbCommand, groupId, "@" + GroupIdColumnName);
        return dbCommand.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Each pair's Key is matched against SmartphoneId and its Value against GroupId, so a pair
    /// removes only the rows for that exact combination. Every pair runs its own command and the
    /// counts are summed. An empty list returns 0.
    /// </summary>
    public int DeleteQuery(List<KeyValuePair<int, int>> groupIdSmartphoneIdListToDelete, System.Data.Common.DbConnection dbConnection)
    {
      if (groupIdSmartphoneIdListToDelete.Count == 0)
        return 0;
      int num = 0;
      foreach (KeyValuePair<int, int> idSmartphoneIdToDelete in groupIdSmartphoneIdListToDelete)
      {
        DbCommand command = dbConnection.CreateCommand();
        string conditionWithParameter1 = queryBuilder.CreateEqualsConditionWithParameter(SmartphoneIdColumnName, null);
        string conditionWithParameter2 = queryBuilder.CreateEqualsConditionWithParameter(GroupIdColumnName, null, false, false);
        string conditions = queryBuilder.CombineConditions(new List<string>()
        {
          conditionWithParameter1,
          conditionWithParameter2
        }, true);
        string deleteQuery = queryBuilder.CreateDeleteQuery(tableName, conditions);
        command.CommandText = deleteQuery;
        CreateParameter(command, idSmartphoneIdToDelete.Key, "@" + SmartphoneIdColumnName);
        CreateParameter(command, idSmartphoneIdToDelete.Value, "@" + GroupIdColumnName);
        num += command.ExecuteNonQuery();
      }
      return num;
    }

    /// <summary>
    /// Opens a connection for a single lookup and disposes it afterwards.
    /// </summary>
    public List<int> GetGroupIdList(int smartphoneId)
    {
      using (DbConnection dbConnection = CreateNewConnection(true))
        return GetGroupIdList(smartphoneId, dbConnection);
    }

        /// <summary>
        /// Returns the smartphone's group ids in ascending GroupId order, or an empty list when it
        /// has no rows.
        /// </summary>
        public List<int> GetGroupIdList(int smartphoneId, System.Data.Common.DbConnection dbConnection)
    {
      DataTable dataTable = new DataTable();
      List<int> groupIdList = new List<int>();
      DbCommand command = dbConnection.CreateCommand();
      // The WHERE text is formatted directly here, producing "WHERE SmartphoneId=@SmartphoneId",
      // which the parameter below fills.
      string conditions = string.Format("WHERE {0}=@{0}", SmartphoneIdColumnName);
      string selectQuery = queryBuilder.CreateSelectQuery(new string[1]
      {
        GroupIdColumnName
      }, tableName, conditions, "ORDER BY " + GroupIdColumnName);
      command.CommandText = selectQuery;
      CreateParameter(command, smartphoneId, "@" + SmartphoneIdColumnName);
      using (DbDataAdapter dataAdapter = CreateDataAdapter())
      {
        dataAdapter.SelectCommand = command;
        dataAdapter.Fill(dataTable);
      }
      // row[0] is cast straight to int, so the GroupId column must come back as a 32-bit integer
      // or the cast throws.
      groupIdList.AddRange(Enumerable.Select(Enumerable.Cast<DataRow>((IEnumerable) dataTable.Rows), row => (int) row[0]));
      return groupIdList;
    }

    /// <summary>
    /// Lists the smartphones in any of the given groups, ordered by SmartphoneId. Paging applies
    /// only when both startIndex and count are given; otherwise all matches are returned.
    /// </summary>
    public List<int> GetSmartphoneIdListByGroupId(DbConnection dbConnection, List<int> groupIdList, int? startIndex = null, int? count = null)
    {
      DataTable dataTable = new DataTable();
      List<int> intList = new List<int>();
      DbCommand command = dbConnection.CreateCommand();
      // Group parameters are added before the command text is set; the IN condition below is sized
      // from the same list so the two line up.
      CreateParameterList(groupIdList, command, GroupIdColumnName);
      string conditionWithInWithParameters = queryBuilder.CreateConditionWithInWithParameters(GroupIdColumnName, new string[groupIdList.Count], false, true);
      string commandText;
      if (startIndex.HasValue && count.HasValue)
      {
        // MySQL pages on the server with LIMIT startIndex, count, so only the requested slice is
        // fetched.
        if (databaseType == DatabaseType.MySql)
        {
          commandText = string.Format("SELECT {0}.{1} FROM {0} {2} ORDER BY {1} LIMIT {3}, {4};", tableName, SmartphoneIdColumnName, conditionWithInWithParameters, startIndex.Value, count.Value);
          command.CommandText = commandText;
          using (DbDataAdapter dataAdapter = CreateDataAdapter())
          {
            dataAdapter.SelectCommand = command;
            dataAdapter.Fill(dataTable);
          }
          if (dataTable.Rows != null)
          {
            foreach (DataRow row in dataTable.Rows)
              intList.Add((int) row[0]);
            return intList;
          }
        }
        else
        {
          // Other databases fetch the first startIndex + count rows with TOP and slice in memory.
          // Example: startIndex 10 and count 5 request TOP 15; if only 12 rows come back, num is
          // Math.Min(5, 12 - 10) = 2 and the rows at positions 10 and 11 are returned.
          commandText = string.Format("SELECT TOP {3} {0}.{1} FROM {0} {2} ORDER BY {1};", tableName, SmartphoneIdColumnName, conditionWithInWithParameters, startIndex.Value + count.Value);
          command.CommandText = commandText;
          using (DbDataAdapter dataAdapter = CreateDataAdapter())
          {
            dataAdapter.SelectCommand = command;
            dataAdapter.Fill(dataTable);
          }
          List<int> groupIdSmartphoneIdList = new List<int>();
          if (dataTable.Rows != null)
          {
            foreach (DataRow row in dataTable.Rows)
              groupIdSmartphoneIdList.Add((int) row[0]);
          }
          // When startIndex is at or past the number of rows fetched, for example startIndex 10
          // with 10 rows, no slice is taken and control falls through to return null instead of an
          // empty list.
          if (startIndex.Value < groupIdSmartphoneIdList.Count)
          {
            int num = Math.Min(count.Value, groupIdSmartphoneIdList.Count - startIndex.Value);
            return groupIdSmartphoneIdList.GetRange(startIndex.Value, num);
          }
        }
      }
      else
      {
        commandText = string.Format("SELECT {0}.{1} FROM {0} {2} ORDER BY {1};", tableName, SmartphoneIdColumnName, conditionWithInWithParameters);
        command.CommandText = commandText;
        using (DbDataAdapter dataAdapter = CreateDataAdapter())
        {
          dataAdapter.SelectCommand = command;
          dataAdapter.Fill(dataTable);
        }
        if (dataTable.Rows != null)
        {
          foreach (DataRow row in dataTable.Rows)
            intList.Add((int) row[0]);
          return intList;
        }
      }
      return null;
    }

    /// <summary>
    /// Returns the input ids that have no row in this table, that is, smartphones in no group; null
    /// or empty input returns null.
    /// </summary>
    public List<int> GetNotExistingIdList(List<int> smartphoneIds)
    {
      if (smartphoneIds == null || smartphoneIds.Count == 0)
        return null;
      DataTable dataTable = new DataTable();
      // Works on a copy so the caller's list is not changed.
      List<int> intList = new List<int>(smartphoneIds);
      using (DbConnection connection = CreateNewConnection(true))
      {
        DbCommand dbCommand = connection.CreateCommand();
        string conditionWithInWithParameters = queryBuilder.CreateConditionWithInWithParameters(SmartphoneIdColumnName, new string[smartphoneIds.Count], false, true);
        string selectQuery = queryBuilder.CreateSelectQuery(new string[1]
        {
          SmartphoneIdColumnName
        }, tableName, conditionWithInWithParameters, "ORDER BY " + SmartphoneIdColumnName);
        dbCommand.CommandText = selectQuery;
        for (int index = 0; index < smartphoneIds.Count; ++index)
          CreateParameter(dbCommand, smartphoneIds[index], "@" + SmartphoneIdColumnName + index.ToString());
        using (DbDataAdapter dataAdapter = CreateDataAdapter())
        {
          dataAdapter.SelectCommand = dbCommand;
          dataAdapter.Fill(dataTable);
        }
      }
      // A smartphone in several groups yields one row per group, and List.Remove drops only the
      // first match each time and ignores ids already gone. Example: input [1, 2, 3] with
      // smartphone 2 in groups 5 and 6 returns rows 2, 2 and leaves [1, 3].
      foreach (DataRow row in dataTable.Rows)
      {
        int num = (int) row[0];
        intList.Remove(num);
      }
      return intList;
    }

    /// <summary>
    /// Adds the SmartphoneId_Index index on SmartphoneId on a connection it opens itself, using
    /// ALTER TABLE ... ADD INDEX on MySQL and CREATE INDEX elsewhere. Any exception is logged and
    /// turns into false.
    /// </summary>
    public bool UpgradeTableTo3_7_0_0()
    {
      try
      {
        using (DbConnection dbConnection = CreateNewConnection(true))
        {
          DbCommand command = dbConnection.CreateCommand();
          if (databaseType == DatabaseType.MySql)
            command.CommandText = string.Format("ALTER TABLE {0} ADD INDEX {1} ({2})", tableName, "SmartphoneId_Index", SmartphoneIdColumnName);
          else
            command.CommandText = string.Format("CREATE INDEX {0} ON {1} ({2});", "SmartphoneId_Index", tableName, SmartphoneIdColumnName);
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
    /// Adds the UC_SmartphoneId_GroupId unique constraint over both columns on the caller's
    /// connection, so once it succeeds the same smartphone cannot be stored twice in one group;
    /// failures are logged and return false.
    /// </summary>
    public bool UpgradeTableTo3_22_0_0(DbConnection dbConnection)
    {
      try
      {
        DbCommand command = dbConnection.CreateCommand();
        command.CommandText = string.Format("ALTER TABLE {0} ADD CONSTRAINT UC_SmartphoneId_GroupId UNIQUE ({1}, {2})", tableName, SmartphoneIdColumnName, GroupIdColumnName);
        command.ExecuteNonQuery();
        return true;
      }
      catch (Exception ex)
      {
        Logger.LogException(ex);
      }
      return false;
    }

        /// <summary>
        /// Creates the table with the same unique constraint and index names the upgrade methods
        /// use. MySQL takes the index inside the table definition; other databases create the table
        /// first and then run a separate CREATE INDEX, only when the base CreateTable reported
        /// success.
        /// </summary>
        public override bool CreateTable(DbConnection dbConnection)
    {
      string str = string.Format("CONSTRAINT UC_SmartphoneId_GroupId UNIQUE ({0}, {1})", SmartphoneIdColumnName, GroupIdColumnName);
      if (databaseType == DatabaseType.MySql)
      {
        string columnDef = string.Format("INDEX {0} ({1})", "SmartphoneId_Index", SmartphoneIdColumnName);
        return CreateTable(new string[2]
        {
          columnDef,
          str
        }, dbConnection);
      }
      bool flag = CreateTable(new string[1]
      {
        str
      }, dbConnection);
      if (flag)
      {
        DbCommand command = dbConnection.CreateCommand();
        command.CommandText = string.Format("CREATE INDEX {0} ON {1} ({2});", "SmartphoneId_Index", tableName, SmartphoneIdColumnName);
        // An exception here is not caught and reaches the caller, although the table itself has
        // already been created.
        command.ExecuteNonQuery();
      }
      return flag;
    }
  }
}
