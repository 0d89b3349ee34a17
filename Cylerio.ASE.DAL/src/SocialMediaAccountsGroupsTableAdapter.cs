namespace Cylerio.ASE.DAL.TableAdapters
{
  using System.Collections.Generic;
  using System.Data;
  using System.Data.Common;
  using System.Linq;
  using Cylerio.ASE.DataModel;
  using Cylerio.CommonLibrary.Database;
  using Cylerio.CommonLibrary.Logging;

  /// <summary>
  /// Adapter for the link table between social media accounts and groups; each row pairs one
  /// SocialMediaAccountId with one GroupId, and new tables keep that pair unique.
  /// </summary>
  public class SocialMediaAccountsGroupsTableAdapter : DataTableAdapter<DataSetEAS.KP_SocialMediaAccounts_GroupsDataTable>
  {
    public readonly string GroupIdColumnName;

    public readonly string SocialMediaAccountIdColumnName;

    public SocialMediaAccountsGroupsTableAdapter(DatabaseType databaseType)
      : base(databaseType)
    {
      // A throwaway typed table is built only to read the column names, so queries follow the data
      // set schema rather than hard-coded strings.
      DataSetEAS.KP_SocialMediaAccounts_GroupsDataTable dataTable = new DataSetEAS.KP_SocialMediaAccounts_GroupsDataTable();
      GroupIdColumnName = dataTable.GroupIdColumn.ColumnName;
      SocialMediaAccountIdColumnName = dataTable.SocialMediaAccountIdColumn.ColumnName;
    }

    /// <summary>
    /// Opens one connection for all groups, then inserts every account id into each group; the
    /// result is the sum of rows inserted across groups. An empty group list inserts nothing and
    /// returns 0.
    /// </summary>
    public int Insert(List<int> socialMediaAccountIdList, List<int> groupId)
    {
      int result = 0;
      using (DbConnection dbConnection = CreateNewConnection(true))
      {
        foreach (int id in groupId)
        {
          result += Insert(socialMediaAccountIdList, id, dbConnection);
        }
      }

      return result;
    }

    /// <summary>
    /// <para>
    /// Inserts the <param name="socialMediaAccountIdList"><i>socialMediaAccountId</i></param> into every row of
    /// <param name="groupIdList"><i>groupId</i></param> where the <i>socialMediaAccountId</i> does not already exist.
    /// </para>
    /// </summary>
    public int InsertIfNotExists(List<int> socialMediaAccountIdList, List<int> groupIdList)
    {
      int result = 0;
      using (DbConnection dbConnection = CreateNewConnection(true))
      {
        foreach (int socialMediaAccountId in socialMediaAccountIdList)
        {
          // Existing groups are read once per account, so a group id repeated in groupIdList is
          // not in this snapshot and can be inserted twice in the same call.
          List<int> currentSocialMediaAccountsGroupsIdList = GetGroupIdList(socialMediaAccountId, dbConnection);

          foreach (int groupId in groupIdList)
          {
            if (!currentSocialMediaAccountsGroupsIdList.Contains(groupId))
            {
              // One account per call keeps the skip decision per account and group pair.
              result += Insert(new List<int>(){ socialMediaAccountId }, groupId, dbConnection);
            }
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Deletes every entry where GroupId is in {groupIdList}
    /// </summary>
    public int DeleteByGroupId(List<int> groupIdList)
    {
      if (groupIdList == null || groupIdList.Count < 1)
      {
        return 0;
      }

      using (DbConnection dbConnection = CreateNewConnection(true))
      {
        DbCommand dbCommand = dbConnection.CreateCommand();

        // Only the array length matters here; it sets how many numbered parameters the IN clause
        // gets, and the loop below must add exactly that many with suffixes 0..n-1.
        string conditions = queryBuilder.CreateConditionWithInWithParameters(
          GroupIdColumnName,
          new string[groupIdList.Count]); // Needs a string array with as many elements as groupIdList

        conditions = queryBuilder.CreateDeleteQuery(tableName, conditions);

        dbCommand.CommandText = conditions;

        int index = 0;
        foreach (int groupId in groupIdList)
        {
          DbParameter dbParameter = CreateParameter(GroupIdColumnName);
          // The name must match the placeholder generated above, for example "@GroupId0",
          // "@GroupId1" for a two-item list.
          dbParameter.ParameterName = "@" + GroupIdColumnName + index;
          dbParameter.Value = groupId;

          dbCommand.Parameters.Add(dbParameter);

          index++;
        }

        return dbCommand.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Deletes every entry where SocialMediaAccountsId is in {idList}
    /// </summary>
    public int DeleteBySocialMediaAccountId(DbConnection dbConnection, List<int> idList)
    {
      if (idList == null || idList.Count < 1)
      {
        return 0;
      }

      DbCommand command = dbConnection.CreateCommand();

      string conditions = queryBuilder.CreateConditionWithInWithParameters(
        SocialMediaAccountIdColumnName,
        new string[idList.Count]); // Needs a string array with as many elements as idList

      conditions = queryBuilder.CreateDeleteQuery(tableName, conditions);

      command.CommandText = conditions;

      int index = 0;
      foreach (int id in idList)
      {
        DbParameter param = CreateParameter(SocialMediaAccountIdColumnName);
        // Suffix numbering starts at 0 to match the placeholders built from the array length.
        param.ParameterName = "@" + SocialMediaAccountIdColumnName + index;
        param.Value = id;

        command.Parameters.Add(param);

        index++;
      }

      return command.ExecuteNonQuery();
    }

    /// <summary>
    /// Removes the specified <param name="socialMediaAccountId">SocialMediaAccountId</param>
    /// from all specified <param name="groupIdListList">Group Ids</param>.
    /// </summary>
    public int RemoveSocialMediaAccountFromGroups(int socialMediaAccountId, List<int> groupIdListList)
    {
      if (groupIdListList == null || groupIdListList.Count < 1)
      {
        return 0;
      }

      using (DbConnection dbConnection = CreateNewConnection(true))
      {
        DbCommand dbCommand = dbConnection.CreateCommand();

        string conditionWithIn = queryBuilder.CreateConditionWithInWithParameters(
          GroupIdColumnName,
          new string[groupIdListList.Count]); // Needs a string array with as many elements as groupIdListList
        string condition = queryBuilder.CreateEqualsConditionWithParameter(SocialMediaAccountIdColumnName);

        conditionWithIn = queryBuilder.CombineConditions(new List<string>() { conditionWithIn, condition });
        conditionWithIn = queryBuilder.CreateDeleteQuery(tableName, conditionWithIn);

        dbCommand.CommandText = conditionWithIn;

        int index = 0;

        foreach (int groupId in groupIdListList)
        {
          CreateParameter(dbCommand, groupId, "@" + GroupIdColumnName + index);
          index++;
        }

        // The equals condition uses the bare column name as its parameter, with no index suffix.
        CreateParameter(dbCommand, socialMediaAccountId, "@" + SocialMediaAccountIdColumnName);

        return dbCommand.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Removes the specified <param name="socialMediaAccountIdList">SocialMediaAccountIds</param>
    /// from all specified <param name="groupIdList">Group Ids</param>.
    /// </summary>
    public int RemoveSocialMediaAccountFromGroups(List<int> socialMediaAccountIdList, List<int> groupIdList)
    {
      if (socialMediaAccountIdList == null || socialMediaAccountIdList.Count < 1)
      {
        return 0;
      }

      using (DbConnection dbConnection = CreateNewConnection(true))
      {
        DbCommand dbCommand = dbConnection.CreateCommand();

        string conditionWithIn1 = queryBuilder.CreateConditionWithInWithParameters(
          SocialMediaAccountIdColumnName,
          socialMediaAccountIdList.Count);
        // The two extra flags change how this second IN condition is built; the group parameters
        // are numbered from 0 like the account parameters.
        string conditionWithIn2 = queryBuilder.CreateConditionWithInWithParameters(
          GroupIdColumnName,
          groupIdList.Count,
          false,
          false);

        string condition = queryBuilder.CombineConditions(new List<string>() { conditionWithIn1, conditionWithIn2 });
        condition = queryBuilder.CreateDeleteQuery(tableName, condition);

        dbCommand.CommandText = condition;

        int index = 0;
        foreach (int id in socialMediaAccountIdList)
        {
          CreateParameter(dbCommand, id, "@" + SocialMediaAccountIdColumnName + index);
          index++;
        }

        // The index restarts because the group placeholders have their own numbering, separate
        // from the account ones.
        index = 0;
        foreach (int groupId in groupIdList)
        {
          CreateParameter(dbCommand, groupId, "@" + GroupIdColumnName + index);
          index++;
        }

        return dbCommand.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// <para>
    /// Gets list of entries, sorted in ascending order, from database as a list of groupIds where
    /// the Column <i>SocialMediaAccountId</i> equals the parameter <param name="socialMediaAccountId">{socialMediaAccountId}</param> of the
    /// table KP_SocialMediaAccounts_Groups with the fields Column <i>GroupId</i> and Column <i>SocialMediaAccountId</i>.
    /// </para>
    /// </summary>
    public List<int> GetGroupIdList(int socialMediaAccountId)
    {
      using (DbConnection connection = CreateNewConnection(true))
      {
        return GetGroupIdList(socialMediaAccountId, connection);
      }
    }

    /// <summary>
    /// <para>
    /// Compares the specified <param name="socialMediaAccountIds"> </param> with the data in this table by executing a
    /// query that fetches all existing <i>SocialMediaAccountIds</i> of the specified <param name="socialMediaAccountIds"> </param>.
    /// The ids of the <param name="socialMediaAccountIds"> </param> that were <b>not found</b> in this table are then returned as a list.
    /// </para>
    /// </summary>
    public List<int> GetNotExistingIdList(List<int> socialMediaAccountIds)
    {
      DataTable dataTable = new DataTable();
      List<int> notExistingIdList = new List<int>(socialMediaAccountIds);
      try
      {
        using (DbConnection dbConnection = CreateNewConnection(true))
        {
          DbCommand command = dbConnection.CreateCommand();

          string condition = queryBuilder.CreateConditionWithInWithParameters(
            SocialMediaAccountIdColumnName,
            new string[socialMediaAccountIds.Count]); // Needs a string array with as many elements as socialMediaAccountIds

          string query = queryBuilder.CreateSelectQuery(
            columnNames: new string[] { SocialMediaAccountIdColumnName },
            tableName: tableName,
            condition: condition,
            orderBy: "ORDER BY " + SocialMediaAccountIdColumnName);

          command.CommandText = query;

          for (int i = 0; i < socialMediaAccountIds.Count; i++)
          {
            CreateParameter(command, socialMediaAccountIds[i], "@" + SocialMediaAccountIdColumnName + i);
          }

          using (DbDataAdapter adapter = CreateDataAdapter())
          {
            adapter.SelectCommand = command;
            adapter.Fill(dataTable);
          }
        }

        foreach (DataRow row in dataTable.Rows)
        {
          int socialMediaAccountId = (int)row[0];
          // List.Remove drops only the first occurrence, so an id passed twice but stored once
          // still appears once in the result.
          notExistingIdList.Remove(socialMediaAccountId);
        }
      }
      catch (System.Exception e)
      {
        Logger.LogException(e);
      }

      return notExistingIdList;
    }

    /// <summary>
    /// Creates the table on a database with the current version.<br />
    /// Returns true on success, false if it fails.
    /// </summary>
    public override bool CreateTable(DbConnection dbConnection)
    {
      // New tables get the uniqueness constraint directly; older tables get the same named
      // constraint through UpgradeTableTo3_22_0_0.
      string constraint = string.Format("CONSTRAINT UC_SocialMediaAccountId_GroupId UNIQUE ({0}, {1})", SocialMediaAccountIdColumnName, GroupIdColumnName);
      return base.CreateTable(new string[] { constraint }, dbConnection);
    }

    /// <summary>
    /// Alter Table to add a unique constraint on SocialMediaAccountId and GroupId
    /// </summary>
    public bool UpgradeTableTo3_22_0_0(DbConnection dbConnection)
    {
      try
      {
        DbCommand command = dbConnection.CreateCommand();
        command.CommandText = string.Format(
         "ALTER TABLE {0} ADD CONSTRAINT UC_SocialMediaAccountId_GroupId UNIQUE ({1}, {2})",
          tableName,
          SocialMediaAccountIdColumnName,
          GroupIdColumnName);
        command.ExecuteNonQuery();

        return true;
      }
      catch (System.Exception e)
      {
        Logger.LogException(e);
      }

      return false;
    }

    /// <summary>
    /// Inserts a row with <paramref name="groupId"/> for every id in <paramref name="socialMediaAccountIdList"/>.<br />
    /// Returns the number of rows affected.
    /// </summary>
    private int Insert(List<int> socialMediaAccountIdList, int groupId, DbConnection dbConnection)
    {
      DbCommand command;
      string query;

      // On MySQL and SQLite each account is inserted with its own statement, reusing the
      // unsuffixed parameter names. Other databases take the single multi-row statement below.
      if (databaseType == DatabaseType.MySql || databaseType == DatabaseType.SQLite)
      {
        int rowsAffected = 0;
        foreach (int id in socialMediaAccountIdList)
        {
          command = dbConnection.CreateCommand();

          query = queryBuilder.CreateInsertQueryWithParameters(tableName, new string[] { SocialMediaAccountIdColumnName, GroupIdColumnName });
          command.CommandText = query;

          CreateParameter(command, id, "@" + SocialMediaAccountIdColumnName);
          CreateParameter(command, groupId, "@" + GroupIdColumnName);

          rowsAffected += command.ExecuteNonQuery();
        }

        return rowsAffected;
      }

      command = dbConnection.CreateCommand();

      // One statement with one row per account; parameter pairs are suffixed with the row index,
      // for example "@SocialMediaAccountId2" and "@GroupId2" for the third row.
      query = queryBuilder.CreateInsertQueryWithParameters(
        tableName,
        new string[] { SocialMediaAccountIdColumnName, GroupIdColumnName },
        socialMediaAccountIdList.Count,
        true);
      command.CommandText = query;

      for (int i = 0; i < socialMediaAccountIdList.Count; i++)
      {
        int id = socialMediaAccountIdList[i];

        CreateParameter(command, id, "@" + SocialMediaAccountIdColumnName + i);
        CreateParameter(command, groupId, "@" + GroupIdColumnName + i);
      }

      return command.ExecuteNonQuery();
    }

    /// <summary>
    /// <para>
    /// Gets list of entries, sorted in ascending order, from database as a list of groupIds where
    /// the Column <i>SocialMediaAccountId</i> equals the parameter <param name="socialMediaAccountId">{socialMediaAccountId}</param> of the
    /// table KP_SocialMediaAccounts_Groups with the fields Column <i>GroupId</i> and Column <i>SocialMediaAccountId</i>.
    /// </para>
    /// </summary>
    private List<int> GetGroupIdList(int socialMediaAccountId, DbConnection dbConnection)
    {
      DataTable dataTable = new DataTable();
      List<int> groupIdList = new List<int>();
      try
      {
        DbCommand command = dbConnection.CreateCommand();

        string condition = string.Format("WHERE {0}=@{0}", SocialMediaAccountIdColumnName);
        string query = queryBuilder.CreateSelectQuery(
          columnNames: new string[] { GroupIdColumnName },
          tableName: tableName,
          condition: condition,
          orderBy: "ORDER BY " + GroupIdColumnName);
        command.CommandText = query;

        CreateParameter(command, socialMediaAccountId, "@" + SocialMediaAccountIdColumnName);

        using (DbDataAdapter adapter = CreateDataAdapter())
        {
          adapter.SelectCommand = command;
          adapter.Fill(dataTable);
        }

        // The query selects only GroupId, so column 0 is the group id.
        groupIdList.AddRange(dataTable.Rows.Cast<DataRow>().Select(row => (int)row[0]));
      }
      catch (System.Exception e)
      {
        Logger.LogException(e);
      }

      return groupIdList;
    }
  }
}
