/*
 * Maintains the KP_Sites_Groups link table, which pairs site IDs with group IDs. Each data method
 * opens its own connection through CreateNewConnection, builds SQL with the inherited
 * queryBuilder, binds values as command parameters and returns the affected-row count from
 * ExecuteNonQuery. Deletes can target group IDs, site IDs, one exact pair, or the message-server
 * site IDs kept in the Sites table, which are resolved through a subquery. CreateTable and the
 * 3.22 upgrade both put a unique constraint on the (SiteId, GroupId) pair, so a given pair can be
 * stored at most once.
 */
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using KP_Sites_GroupsDataTable = Cylerio.ASE.DAL.DataSetEAS.KP_Sites_GroupsDataTable;
using SitesDataTable = Cylerio.ASE.DAL.DataSetEAS.SitesDataTable;

namespace Cylerio.ASE.DAL.TableAdapters
{
  public class SitesGroupsTableAdapter : DataTableAdapter<KP_Sites_GroupsDataTable>
  {
    /// <summary>
    /// Read from the typed DataSet table in the constructor so the SQL uses the DataSet's column
    /// name; SiteIdColumnName, by contrast, is a fixed string.
    /// </summary>
    public readonly string GroupIdColumnName;

    public SitesGroupsTableAdapter(DatabaseType databaseType) : base(databaseType)
    {
      // A throwaway table instance, used only to read the column name.
      KP_Sites_GroupsDataTable table = new KP_Sites_GroupsDataTable();
      this.GroupIdColumnName = table.GroupIdColumn.ColumnName;
      this.KeepConnectionOpen = true;
    }

    /// <summary>
    /// Adds one site–group link; once the unique constraint is in place, inserting an existing pair
    /// makes ExecuteNonQuery throw instead of returning 0.
    /// </summary>
    public int Insert(int siteId, int groupId)
    {
      using (DbConnection connection = this.CreateNewConnection(true))
      {
        DbCommand command = connection.CreateCommand();
        command.CommandText = this.queryBuilder.CreateInsertQueryWithParameters(DataTableAdapter<KP_Sites_GroupsDataTable>.tableName, new string[]
        {
            SitesGroupsTableAdapter.SiteIdColumnName,
            this.GroupIdColumnName
        });
        DataTableAdapter<KP_Sites_GroupsDataTable>.CreateParameter(command, siteId, "@" + SitesGroupsTableAdapter.SiteIdColumnName);
        DataTableAdapter<KP_Sites_GroupsDataTable>.CreateParameter(command, groupId, "@" + this.GroupIdColumnName);
        return command.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Null or empty input returns 0 without touching the database.
    /// </summary>
    public int DeleteByGroupId(List<int> groupIdList)
    {
      if (groupIdList == null || groupIdList.Count<int>() < 1)
      {
        return 0;
      }
      using (DbConnection connection = this.CreateNewConnection(true))
      {
        DbCommand command = connection.CreateCommand();
        // The string array only sets how many IN placeholders are produced; its entries stay null.
        // The loop below names the parameters by zero-based index, so for [4, 9] it binds
        // @GroupId0=4 and @GroupId1=9, and these names must match the placeholders the query
        // builder emits.
        string condition = this.queryBuilder.CreateConditionWithInWithParameters(this.GroupIdColumnName, new string[groupIdList.Count<int>()], false, true);
        condition = this.queryBuilder.CreateDeleteQuery(DataTableAdapter<KP_Sites_GroupsDataTable>.tableName, condition);
        command.CommandText = condition;
        int num = 0;
        foreach (int num2 in groupIdList)
        {
          DbParameter dataParameter = this.CreateParameter(this.GroupIdColumnName);
          dataParameter.ParameterName = "@" + this.GroupIdColumnName + num.ToString();
          dataParameter.Value = num2;
          command.Parameters.Add(dataParameter);
          num++;
        }
        return command.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Same pattern as DeleteByGroupId, keyed on SiteId; null or empty input returns 0.
    /// </summary>
    public int DeleteBySiteId(List<int> siteIdList)
    {
      if (siteIdList == null || siteIdList.Count<int>() < 1)
      {
        return 0;
      }
      using (DbConnection connection = this.CreateNewConnection(true))
      {
        DbCommand command = connection.CreateCommand();
        string condition = this.queryBuilder.CreateConditionWithInWithParameters(SitesGroupsTableAdapter.SiteIdColumnName, new string[siteIdList.Count<int>()], false, true);
        condition = this.queryBuilder.CreateDeleteQuery(DataTableAdapter<KP_Sites_GroupsDataTable>.tableName, condition);
        command.CommandText = condition;
        int num = 0;
        foreach (int num2 in siteIdList)
        {
          DbParameter dataParameter = this.CreateParameter(SitesGroupsTableAdapter.SiteIdColumnName);
          dataParameter.ParameterName = "@" + SitesGroupsTableAdapter.SiteIdColumnName + num.ToString();
          dataParameter.Value = num2;
          command.Parameters.Add(dataParameter);
          num++;
        }
        return command.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Removes the links of every site whose MsgServerSiteId is in the list by deleting on SiteId
    /// IN (SELECT ID FROM Sites ...), so no separate ID lookup is needed.
    /// </summary>
    public int DeleteByMsSiteIds(List<int> msSiteIdList)
    {
      if (msSiteIdList == null || msSiteIdList.Count<int>() < 1)
      {
        return 0;
      }
      using (DbConnection connection = this.CreateNewConnection(true))
      {
        DbCommand command = connection.CreateCommand();
        SitesDataTable table = new SitesDataTable();
        StringBuilder builder = new StringBuilder("DELETE FROM ");
        builder.Append(DataTableAdapter<KP_Sites_GroupsDataTable>.tableName);
        builder.Append(" WHERE ");
        builder.Append(SitesGroupsTableAdapter.SiteIdColumnName);
        builder.Append(" IN (SELECT ");
        builder.Append(table.IDColumn.ColumnName);
        builder.Append(" FROM ");
        builder.Append(table.TableName);
        // Condition on the Sites table inside the subquery; its placeholders are named after
        // MsgServerSiteId with a zero-based index, matching the parameters bound in the loop
        // below.
        string str2 = this.queryBuilder.CreateConditionWithInWithParameters(table.MsgServerSiteIdColumn.ColumnName, new string[msSiteIdList.Count], false, true);
        builder.Append(str2);
        builder.Append(");");
        string commandText = builder.ToString();
        command.CommandText = commandText;
        int num = 0;
        foreach (int num2 in msSiteIdList)
        {
          DataTableAdapter<KP_Sites_GroupsDataTable>.CreateParameter(command, num2, "@" + table.MsgServerSiteIdColumn.ColumnName + num.ToString());
          num++;
        }
        return command.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Deletes the link whose SiteId and GroupId both equal the given values, since the two
    /// conditions are joined with AND.
    /// </summary>
    public int DeleteQuery(int? groupId, int? siteId)
    {
      using (DbConnection connection = this.CreateNewConnection(true))
      {
        DbCommand command = connection.CreateCommand();
        string condition = string.Format("WHERE {0}=@{0} AND {1}=@{1}", SitesGroupsTableAdapter.SiteIdColumnName, this.GroupIdColumnName);
        command.CommandText = this.queryBuilder.CreateDeleteQuery(DataTableAdapter<KP_Sites_GroupsDataTable>.tableName, condition);
        DataTableAdapter<KP_Sites_GroupsDataTable>.CreateParameter(command, siteId, "@" + SitesGroupsTableAdapter.SiteIdColumnName);
        DataTableAdapter<KP_Sites_GroupsDataTable>.CreateParameter(command, groupId, "@" + this.GroupIdColumnName);
        return command.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Adds the unique constraint to an existing table on the caller's connection. Returns false
    /// and logs if the ALTER fails, which happens for instance when existing rows already repeat a
    /// (SiteId, GroupId) pair.
    /// </summary>
    public bool UpgradeTableTo3_22_0_0(DbConnection dbConnection)
    {
      try
      {
        DbCommand command = dbConnection.CreateCommand();
        command.CommandText = string.Format("ALTER TABLE {0} ADD CONSTRAINT UC_SiteId_GroupId UNIQUE ({1}, {2})", DataTableAdapter<KP_Sites_GroupsDataTable>.tableName, SitesGroupsTableAdapter.SiteIdColumnName, this.GroupIdColumnName);
        command.ExecuteNonQuery();
        return true;
      }
      catch (Exception exception)
      {
        Logger.LogException(exception);
      }
      return false;
    }

    /// <summary>
    /// New tables get the same UC_SiteId_GroupId constraint as the upgrade path, so fresh and
    /// upgraded databases end up with the same rule.
    /// </summary>
    public override bool CreateTable(DbConnection dbConnection)
    {
      string item = string.Format("CONSTRAINT UC_SiteId_GroupId UNIQUE ({0}, {1})", SitesGroupsTableAdapter.SiteIdColumnName, this.GroupIdColumnName);
      return base.CreateTable(new string[] { item }, dbConnection);
    }

    public static readonly string SiteIdColumnName = "SiteId";
  }
}
