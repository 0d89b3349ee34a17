/*
 * Reads and writes rows of the Sites table and turns them into Site objects. Most operations open
 * their own connection through CreateNewConnection; the GetSites family and some upgrades use a
 * connection passed in by the caller and leave it open. Reads left-join KP_Sites_Groups so a site
 * appears once per linked group, order the rows by site ID, and CreateSiteList folds consecutive
 * rows with the same ID into one Site whose groups are added row by row. The UpgradeTableTo
 * methods alter the schema step by step, logging and swallowing any failure.
 */
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using KP_Sites_GroupsDataTable = Cylerio.ASE.DAL.DataSetEAS.KP_Sites_GroupsDataTable;
using SitesDataTable = Cylerio.ASE.DAL.DataSetEAS.SitesDataTable;

namespace Cylerio.ASE.DAL.TableAdapters
{
  public class SitesTableAdapter : DataTableAdapter<SitesDataTable>
  {
    /// <summary>
    /// Fixed names for columns the adapter refers to by string; the instance fields below are read
    /// from the typed DataSet table in the constructor.
    /// </summary>
    public static readonly string DefaultGroupIdColumnName = "DefaultGroupId";
    public static readonly string DefaultGroupMsIdColumnName = "DefaultGroupMsId";
    public static readonly string DefaultGroupAsIdColumnName = "DefaultGroupAsId";
    public static readonly string MsgServerSiteIdColumnName = "MsgServerSiteId";
    public readonly string IdColumnName;
    public readonly string SiteNameColumnName;
    public readonly string DomainIdColumnName;

    public SitesTableAdapter(DatabaseType databaseType)
        : base(databaseType)
    {
      var site = new SitesDataTable();
      this.IdColumnName = site.IDColumn.ColumnName;
      this.SiteNameColumnName = site.SiteNameColumn.ColumnName;
      this.DomainIdColumnName = site.DomainIdColumn.ColumnName;
      this.KeepConnectionOpen = true;
    }

    /// <summary>
    /// Inserts the site with all six columns, binding each value as a parameter named "@" plus its
    /// column name, and returns the new row ID through the base class InsertAndReturnId on the same
    /// connection.
    /// </summary>
    public int? InsertAndReturnId(Site site)
    {
      using (var connection = this.CreateNewConnection(true))
      {
        DbCommand command = connection.CreateCommand();

        var columns = new string[]
        {
          SitesTableAdapter.MsgServerSiteIdColumnName,
          this.SiteNameColumnName,
          SitesTableAdapter.DefaultGroupIdColumnName,
          SitesTableAdapter.DefaultGroupMsIdColumnName,
          SitesTableAdapter.DefaultGroupAsIdColumnName,
          this.DomainIdColumnName
        };

        string commandText = this.queryBuilder.CreateInsertQueryWithParameters(
            DataTableAdapter<SitesDataTable>.tableName,
            columns);

      DataTableAdapter<SitesDataTable>.CreateParameter(command, site.MSSiteId, "@" + SitesTableAdapter.MsgServerSiteIdColumnName);
      DataTableAdapter<SitesDataTable>.CreateParameter(command, site.Name, "@" + this.SiteNameColumnName);
      DataTableAdapter<SitesDataTable>.CreateParameter(command, site.DefaultGroupId, "@" + SitesTableAdapter.DefaultGroupIdColumnName);
      DataTableAdapter<SitesDataTable>.CreateParameter(command, site.DefaultGroupMsId, "@" + SitesTableAdapter.DefaultGroupMsIdColumnName);
      DataTableAdapter<SitesDataTable>.CreateParameter(command, site.DefaultGroupAsId, "@" + SitesTableAdapter.DefaultGroupAsIdColumnName);
      DataTableAdapter<SitesDataTable>.CreateParameter(command, site.DomainId, "@" + this.DomainIdColumnName);
      command.CommandText = commandText;
      return this.InsertAndReturnId(command, connection);
      }
    }

    /// <summary>
    /// Deletes the sites whose ID is in idList; the IDs are written into the IN condition as values
    /// rather than bound as parameters.
    /// </summary>
    public int DeleteQuery(List<int> idList)
    {
      using (var connection = this.CreateNewConnection(true))
      {
        DbCommand command = connection.CreateCommand();

        string query = this.queryBuilder.CreateConditionWithIn(this.IdColumnName, CastToObjectArray(idList), false, true);
        string commandText = this.queryBuilder.CreateDeleteQuery(DataTableAdapter<SitesDataTable>.tableName, query);
        command.CommandText = commandText;
        return command.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Rewrites MsgServerSiteId, SiteName and DomainId of the row whose ID equals site.Id; the
    /// three default group columns keep their stored values.
    /// </summary>
    public int UpdateQuery(Site site)
    {
      using (var connection = this.CreateNewConnection(true))
      {
        var command = connection.CreateCommand();
        string updateCondition = this.queryBuilder.CreateEqualsCondition(this.IdColumnName, site.Id);
        string commandText = this.queryBuilder.CreateUpdateQueryWithParameters(
            DataTableAdapter<SitesDataTable>.tableName,
            new string[]
            {
              SitesTableAdapter.MsgServerSiteIdColumnName,
              this.SiteNameColumnName,
              this.DomainIdColumnName
            },
            updateCondition);

      DataTableAdapter<SitesDataTable>.CreateParameter(command, site.MSSiteId, "@" + SitesTableAdapter.MsgServerSiteIdColumnName);
      DataTableAdapter<SitesDataTable>.CreateParameter(command, site.Name, "@" + this.SiteNameColumnName);
        DataTableAdapter<SitesDataTable>.CreateParameter(command, site.DomainId, "@" + this.DomainIdColumnName);
        command.CommandText = commandText;
        return command.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Sets only DefaultGroupMsId and DefaultGroupAsId of the row with the given ID; DefaultGroupId
    /// is not touched.
    /// </summary>
    internal int UpdateDefaultGroupIds(int id, int defaultGroupMsId, int defaultGroupAsId)
    {
      using (var connection = this.CreateNewConnection(true))
      {
        DbCommand command = connection.CreateCommand();
        string condition = this.queryBuilder.CreateEqualsCondition(this.IdColumnName, id);
        string commandText = this.queryBuilder.CreateUpdateQueryWithParameters(
            DataTableAdapter<SitesDataTable>.tableName,
            new KeyValuePair<string, string>[]
            {
              new KeyValuePair<string, string>(SitesTableAdapter.DefaultGroupMsIdColumnName, null),
              new KeyValuePair<string, string>(SitesTableAdapter.DefaultGroupAsIdColumnName, null)
            },
            condition);

        DataTableAdapter<SitesDataTable>.CreateParameter(command, defaultGroupMsId, "@" + SitesTableAdapter.DefaultGroupMsIdColumnName);
        DataTableAdapter<SitesDataTable>.CreateParameter(command, defaultGroupAsId, "@" + SitesTableAdapter.DefaultGroupAsIdColumnName);
        command.CommandText = commandText;
        return command.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// A null or empty idList leaves the condition null, so every site is returned. The column is
    /// prefixed with "Sites." to tie the condition to the Sites table inside the joined query.
    /// </summary>
    public List<Site> GetSites(DbConnection dbConnection, IList<int> idList)
    {
      string condition = null;
      if (idList != null && idList.Count > 0)
      {
        condition = this.queryBuilder.CreateConditionWithIn("Sites." + this.IdColumnName, CastToObjectArray(idList), false, true);
      }
      return this.GetSites(dbConnection, condition);
    }

    public List<Site> GetSitesByMSsiteId(IList<int> idList)
    {
      var sitesGroupsTable = new KP_Sites_GroupsDataTable();
      var data = new DataTable();
      string @as = "";
      using (var connection = this.CreateNewConnection(true))
      {
        DbCommand command = connection.CreateCommand();
        if (idList != null && idList.Count > 0)
        {
          string[] wantedParams = new string[idList.Count];
          for (int i = 0; i < idList.Count; i++)
          {
            wantedParams[i] = "@" + MsgServerSiteIdColumnName + i.ToString();
            DataTableAdapter<SitesDataTable>.CreateParameter(command, idList[i], wantedParams[i]);
          }
          @as = this.queryBuilder.CreateConditionWithInWithParameters(DataTableAdapter<SitesDataTable>.tableName + "." + MsgServerSiteIdColumnName, wantedParams, false, true);
        }
        // Join condition KP_Sites_Groups.SiteId = Sites.ID; the left join keeps sites with no
        // groups, whose GroupId comes back null.
        string qr = sitesGroupsTable.TableName + "." + sitesGroupsTable.SiteIdColumn.ColumnName + "=" + DataTableAdapter<SitesDataTable>.tableName + "." + this.IdColumnName;
        string query = this.queryBuilder.CreateLeftJoinQuery(DataTableAdapter<SitesDataTable>.tableName, sitesGroupsTable.TableName, qr);
        string[] columns = new string[]
        {
          DataTableAdapter<SitesDataTable>.tableName + ".*",
          sitesGroupsTable.TableName + "." + sitesGroupsTable.GroupIdColumn.ColumnName
        };
        // Ordering by site ID keeps all rows of one site next to each other, which CreateSiteList
        // needs.
        string orderBy = " ORDER BY " + DataTableAdapter<SitesDataTable>.tableName + "." + this.IdColumnName;
        string commandText = this.queryBuilder.CreateSelectQuery(columns, query, @as, orderBy);
        command.CommandText = commandText;
        using (DbDataAdapter dataAdapter = base.CreateDataAdapter())
        {
          dataAdapter.SelectCommand = command;
          dataAdapter.Fill(data);
          return this.CreateSiteList(data);
        }
      }
    }

    /// <summary>
    /// Returns the sites linked to at least one of the given groups: the inner select collects
    /// their SiteIds from KP_Sites_Groups and the outer condition keeps Sites.ID values found
    /// there. Because the filter is on the site ID and the left join is still applied, each
    /// returned site carries all of its groups, not only the requested ones. A null or empty idList
    /// returns all sites.
    /// </summary>
    public List<Site> GetAvailableSites(DbConnection dbConnection, IList<int> idList)
    {
      string condition = null;
      if (idList != null && idList.Count > 0)
      {
        condition = this.queryBuilder.CreateConditionWithIn("KP_Sites_Groups.GroupId", CastToObjectArray(idList), false, true);
        string innerClause = this.queryBuilder.CreateSelectQuery(new string[] { "KP_Sites_Groups.SiteId" }, "KP_Sites_Groups", condition, null, false, false);
        condition = this.queryBuilder.CreateConditionWithIn(DataTableAdapter<SitesDataTable>.tableName + "." + this.IdColumnName, innerClause, true, true);
      }
      // Sorted by ID first, so rows of one site stay together for CreateSiteList, then by GroupId
      // within a site.
      string orderBy = this.queryBuilder.OrderBy(new List<KeyValuePair<string, bool>>
      {
        new KeyValuePair<string, bool>(this.IdColumnName, true),
        new KeyValuePair<string, bool>("GroupId", true)
      });
      return GetSites(dbConnection, condition, orderBy);
    }

    /// <summary>
    /// Same as GetSites but filtered on DomainId; a null or empty idList returns all sites.
    /// </summary>
    public List<Site> GetSitesByDomainId(DbConnection dbConnection, IList<int> idList)
    {
      string condition = null;
      if (idList != null && idList.Count > 0)
      {
        condition = this.queryBuilder.CreateConditionWithIn("Sites." + this.DomainIdColumnName, CastToObjectArray(idList), false, true);
      }
      return GetSites(dbConnection, condition);
    }

    /// <summary>
    /// Returns the ID of the first site whose MsgServerSiteId equals msSiteId, or null when no row
    /// matches; the condition is an IN list holding a single parameter.
    /// </summary>
    public int? GetSiteIdByMsSiteId(int msSiteId)
    {
      using (var connection = this.CreateNewConnection(true))
      {
        var cmd = connection.CreateCommand();
        string condition = this.queryBuilder.CreateConditionWithInWithParameters(MsgServerSiteIdColumnName, new string[] { "@" + MsgServerSiteIdColumnName }, false, true);
        string commandText = this.queryBuilder.CreateSelectQuery(new[] { this.IdColumnName }, DataTableAdapter<SitesDataTable>.tableName, condition);
        var data = new DataTable();
        DataTableAdapter<SitesDataTable>.CreateParameter(cmd, msSiteId, "@" + MsgServerSiteIdColumnName);
        cmd.CommandText = commandText;
        using (DbDataAdapter dataAdapter = base.CreateDataAdapter())
        {
          dataAdapter.SelectCommand = cmd;
          dataAdapter.Fill(data);
        }
        return data.Rows.Count > 0 && data.Rows[0][0] != null ? (int?)data.Rows[0][0] : null;
      }
    }

    /// <summary>
    /// Adds a unique constraint on MsgServerSiteId. On MySql the name becomes
    /// uc_Sites_MsgServerSiteId; on other databases tableNameStr stays null, concatenation treats
    /// it as empty, and the name is uc_MsgServerSiteId.
    /// </summary>
    public override bool CreateTable(DbConnection dbConnection)
    {
      string tableNameStr = null;
      if (databaseType == DatabaseType.MySql)
      {
        tableNameStr = "Sites_";
      }
      string constraintName = "uc_" + tableNameStr + MsgServerSiteIdColumnName;//uc_Sites_MsgServerSiteId
      string[] constraintColumns = new[] { MsgServerSiteIdColumnName };
      string unique = queryBuilder.CreateUniqueConstraintQuery(constraintName, constraintColumns);

      return base.CreateTable(new[] { unique }, dbConnection);
    }

    /// <summary>
    /// Adds a Smartphone boolean column, then issues rename queries for two columns taken from the
    /// older DataSetEAS_2_3 schema. All three statements share one try block, so a failure stops
    /// the remaining steps and is only logged.
    /// </summary>
    public void UpgradeTableTo3_1_0_0()
    {
      try
      {
        using (DbConnection dbConnection = CreateNewConnection(true))
        {
          DbCommand command = dbConnection.CreateCommand();
          string column = queryBuilder.CreateColumn(System.Data.DbType.Boolean, "Smartphone", true);
          command.CommandText = queryBuilder.AlterTableColumnQuery(DataTableAdapter<SitesDataTable>.tableName, column, AlterTableType.Add);
          command.ExecuteNonQuery();

          DbCommand command2 = dbConnection.CreateCommand();
          var sitesOld = new Cylerio.ASE.DAL.DataSetEAS_2_3.SitesDataTable();
          command2.CommandText = queryBuilder.AlterTableColumnQuery(DataTableAdapter<SitesDataTable>.tableName, sitesOld.SmsAccountIdColumn.ColumnName, AlterTableType.Rename);
          command2.ExecuteNonQuery();

          DbCommand command3 = dbConnection.CreateCommand();
          command3.CommandText = queryBuilder.AlterTableColumnQuery(DataTableAdapter<SitesDataTable>.tableName, sitesOld.KeywordColumn.ColumnName, AlterTableType.Rename);
          command3.ExecuteNonQuery();
        }
      }
      catch (Exception ex)
      {
        Logger.LogException(ex);
      }
    }

    /// <summary>
    /// Adds the DefaultGroupMsId and DefaultGroupAsId columns, defined from the current typed
    /// DataSet columns; the second add is not run if the first throws.
    /// </summary>
    public void UpgradeTableTo3_4_0_0()
    {
      try
      {
        using (DbConnection dbConnection = CreateNewConnection(true))
        {
          DbCommand command = dbConnection.CreateCommand();
          var tmp = new SitesDataTable();
          string column = queryBuilder.CreateColumn(tmp.DefaultGroupMsIdColumn);
          command.CommandText = queryBuilder.AlterTableColumnQuery(DataTableAdapter<SitesDataTable>.tableName, column, AlterTableType.Add);
          command.ExecuteNonQuery();
          DbCommand command2 = dbConnection.CreateCommand();
          column = queryBuilder.CreateColumn(tmp.DefaultGroupAsIdColumn);
          command2.CommandText = queryBuilder.AlterTableColumnQuery(DataTableAdapter<SitesDataTable>.tableName, column, AlterTableType.Add);
          command2.ExecuteNonQuery();
        }
      }
      catch (Exception ex)
      {
        Logger.LogException(ex);
      }
    }

    /// <summary>
    /// Adds an EnableSocialMedia boolean column; errors are logged and swallowed.
    /// </summary>
    public void UpgradeTableTo3_6_0_0()
    {
      try
      {
        using (DbConnection dbConnection = CreateNewConnection(true))
        {
          var command = dbConnection.CreateCommand();
          string column = queryBuilder.CreateColumn(System.Data.DbType.Boolean, "EnableSocialMedia", true);
          command.CommandText = queryBuilder.AlterTableColumnQuery(DataTableAdapter<SitesDataTable>.tableName, column, AlterTableType.Add);
          command.ExecuteNonQuery();
        }
      }
      catch (Exception ex)
      {
        Logger.LogException(ex);
      }
    }

    /// <summary>
    /// Drops four columns in order on the caller's connection; if one drop throws, the later ones
    /// are not attempted.
    /// </summary>
    public void UpgradeTableTo3_13_0_0(DbConnection dbConnection)
    {
      try
      {
        this.DropColumn(dbConnection, "Email");
        this.DropColumn(dbConnection, "Sms");
        this.DropColumn(dbConnection, "Smartphone");
        this.DropColumn(dbConnection, "EnableSocialMedia");
      }
      catch (Exception ex)
      {
        Logger.LogException(ex);
      }
    }

    /// <summary>
    /// Drops Smartphone and EnableSocialMedia, both also in the 3.13 drop list; a throw on the
    /// first skips the second.
    /// </summary>
    public void UpgradeTableTo3_15_0_0(DbConnection dbConnection)
    {
      try
      {
        this.DropColumn(dbConnection, "Smartphone");
        this.DropColumn(dbConnection, "EnableSocialMedia");
      }
      catch (Exception ex)
      {
        Logger.LogException(ex);
      }
    }

    /// <summary>
    /// Reads Sites without the group join, so the returned sites have no groups, and passes -1 for
    /// both DefaultGroupMsId and DefaultGroupAsId instead of reading those columns. A row that
    /// fails to convert is logged and skipped; a failure of the query itself returns null rather
    /// than an empty list.
    /// </summary>
    internal List<Site> GetSites3_4_0_0()
    {
      var data = new DataTable();
      try
      {
        using (DbConnection dbConnection = CreateNewConnection(true))
        {
          DbCommand dbCommand = dbConnection.CreateCommand();
          var tableNames = new[] { "Sites.*" };
          string commandText = queryBuilder.CreateSelectQuery(tableNames, DataTableAdapter<SitesDataTable>.tableName);
          dbCommand.CommandText = commandText;
          List<Site> sites;
          using (DbDataAdapter dataAdapter = CreateDataAdapter())
          {
            dataAdapter.SelectCommand = dbCommand;
            dataAdapter.Fill(data);
          }
          sites = new List<Site>();
          if (data.Rows != null && data.Rows.Count > 0)
          {
            foreach (DataRow dataRow in data.Rows)
            {
              try
              {
                int? msId = dataRow[MsgServerSiteIdColumnName] as int?;
                var site = new Site((int)dataRow[IdColumnName], msId, dataRow[SiteNameColumnName] as string, (int)dataRow[DefaultGroupIdColumnName], -1, -1, (int)dataRow[DomainIdColumnName]);
                sites.Add(site);
              }
              catch (Exception ex)
              {
                Logger.LogException(ex);
              }
            }
          }
          return sites;
        }
      }
      catch (Exception ex)
      {
        Logger.LogException(ex);
      }
      return null;
    }

    /// <summary>
    /// Boxes each int so the list can be passed to query builder methods that take object arrays.
    /// </summary>
    private static object[] CastToObjectArray(IEnumerable<int> list)
    {
      var objectList = new List<object>(list.Cast<object>());
      return objectList.ToArray();
    }

    /// <summary>
    /// Runs the joined select on the caller's connection, which is not closed here; condition and
    /// orderBy may be null.
    /// </summary>
    private List<Site> GetSites(DbConnection dbConnection, string condition, string orderBy)
    {
      var data = new DataTable();
      DbCommand command = dbConnection.CreateCommand();
      string query = this.queryBuilder.CreateLeftJoinQuery(DataTableAdapter<SitesDataTable>.tableName, "KP_Sites_Groups", "KP_Sites_Groups.SiteId=Sites.ID");
      var columns = new string[]
      {
        "Sites.*",
        "KP_Sites_Groups.GroupId"
      };
      string commandText = this.queryBuilder.CreateSelectQuery(columns, query, condition, orderBy);
      command.CommandText = commandText;
      using (DbDataAdapter dataAdapter = base.CreateDataAdapter())
      {
        dataAdapter.SelectCommand = command;
        dataAdapter.Fill(data);
      }
      return this.CreateSiteList(data);
    }

    /// <summary>
    /// Default ordering by site ID, which CreateSiteList relies on.
    /// </summary>
    private List<Site> GetSites(DbConnection dbConnection, string condition)
    {
      string orderBy = this.queryBuilder.OrderBy(new List<KeyValuePair<string, bool>>
      {
        new KeyValuePair<string, bool>(this.IdColumnName, true)
      });
      return GetSites(dbConnection, condition, orderBy);
    }

    /// <summary>
    /// Builds a Site from one joined row. A null DefaultGroupMsId or DefaultGroupAsId becomes 0,
    /// and a null MsgServerSiteId becomes a null int? because the as cast yields null for DBNull.
    /// ID, DefaultGroupId and DomainId are cast directly, so a null in any of them throws; the
    /// exception is logged and null is returned.
    /// </summary>
    private Site CreateSite(DataRow row)
    {
      try
      {
        int defaultGroupMsId = 0;
        if (!row.IsNull(SitesTableAdapter.DefaultGroupMsIdColumnName))
        {
          defaultGroupMsId = Convert.ToInt32(row[SitesTableAdapter.DefaultGroupMsIdColumnName]);
        }
        int defaultGroupAsId = 0;
        if (!row.IsNull(SitesTableAdapter.DefaultGroupAsIdColumnName))
        {
          defaultGroupAsId = Convert.ToInt32(row[SitesTableAdapter.DefaultGroupAsIdColumnName]);
        }
        int? msId = row[SitesTableAdapter.MsgServerSiteIdColumnName] as int?;
        return new Site((int)row[this.IdColumnName], msId, row[this.SiteNameColumnName] as string, (int)row[SitesTableAdapter.DefaultGroupIdColumnName], defaultGroupMsId, defaultGroupAsId, (int)row[this.DomainIdColumnName]);
      }
      catch (Exception ex)
      {
        Logger.LogException(ex);
      }
      return null;
    }

    /// <summary>
    /// Folds joined rows into sites, assuming rows with the same ID are adjacent. A new Site is
    /// made whenever the ID differs from the previous row, and every row with a non-null GroupId
    /// adds that group to the current site. For rows (1, 5), (1, 7), (2, null) the result is site 1
    /// with groups 5 and 7 and site 2 with none.
    /// </summary>
    private List<Site> CreateSiteList(DataTable table)
    {
      var list = new List<Site>();
      Site tmp = null;
      if (table != null && table.Rows != null && table.Rows.Count > 0)
      {
        foreach (DataRow dataRow in table.Rows)
        {
          int id = (int)dataRow[this.IdColumnName];
          if (tmp == null || tmp.Id != id)
          {
            tmp = CreateSite(dataRow);
            if (tmp != null)
            {
              list.Add(tmp);
            }
          }
          if (tmp != null && !dataRow.IsNull("GroupId"))
          {
            tmp.AddGroup((int)dataRow["GroupId"]);
          }
        }
      }
      return list;
    }
  }
}
