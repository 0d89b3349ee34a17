namespace Cylerio.ASE.DAL.TableAdapters
{
  using System.Collections.Generic;
  using System.Data;
  using System.Data.Common;
  using System.Linq;
  using Cylerio.ASE.DataModel;
  using Cylerio.ASE.DataModel.SocialMedia;
  using Cylerio.CommonLibrary.Database;
  using Cylerio.CommonLibrary.Logging;

  /// <summary>
  /// Adapter for stored social media app credentials, one row per app, with Twitter and Facebook
  /// key and secret columns.
  /// </summary>
  public class SocialMediaAppsTableAdapter : DataTableAdapter<DataSetEAS.SocialMediaAppsDataTable>
  {
    private readonly string _idColumnName;

    private readonly string _nameColumnName;

    private readonly string _twitterConsumerKeyColumnName;

    private readonly string _twitterConsumerSecretColumnName;

    private readonly string _uniqueAppNameColumnName;

    private readonly string _facebookApiKeyColumnName;

    private readonly string _facebookApiSecretColumnName;

    public SocialMediaAppsTableAdapter(DatabaseType databaseType)
      : base(databaseType)
    {
      DataSetEAS.SocialMediaAppsDataTable dataTable = new DataSetEAS.SocialMediaAppsDataTable();
      _idColumnName = dataTable.IdColumn.ColumnName;
      _nameColumnName = dataTable.NameColumn.ColumnName;
      _twitterConsumerKeyColumnName = dataTable.TwitterConsumerKeyColumn.ColumnName;
      _twitterConsumerSecretColumnName = dataTable.TwitterConsumerSecretColumn.ColumnName;
      _uniqueAppNameColumnName = dataTable.UniqueAppNameColumn.ColumnName;
      _facebookApiKeyColumnName = dataTable.FacebookApiKeyColumn.ColumnName;
      _facebookApiSecretColumnName = dataTable.FacebookApiSecretColumn.ColumnName;
    }

    /// <summary>
    /// <para>
    /// Insert the specified <param name="socialMediaApp">{socialMediaApp}</param> into database and return the new Id
    /// as the return value.
    /// </para>
    /// INSERT INTO KP_SocialMediaApps (Name, TwitterConsumerKey, TwitterConsumerSecret, FacebookApiKey, FacebookApiSecret, UniqueAppName)
    /// VALUES(@Name, @TwitterConsumerKey, @TwitterConsumerSecret, @FacebookApiKey, @FacebookApiSecret, @UniqueAppName)
    /// </summary>
    public virtual int? InsertAndReturnId(DbConnection connection, SocialMediaApp socialMediaApp)
    {
      // The Id column is left out of the insert, so the database assigns it; the base
      // InsertAndReturnId reads it back and may return null.
      DbCommand command = connection.CreateCommand();

      string query = string.Format(
        "INSERT INTO {0} ({1},{2},{3},{4},{5},{6}) VALUES (@{1},@{2},@{3},@{4},@{5},@{6});",
        tableName,
        _nameColumnName,
        _twitterConsumerKeyColumnName,
        _twitterConsumerSecretColumnName,
        _facebookApiKeyColumnName,
        _facebookApiSecretColumnName,
        _uniqueAppNameColumnName);

      command.CommandText = query;

      CreateParameter(command, socialMediaApp.Name, "@" + _nameColumnName);
      CreateParameter(command, socialMediaApp.TwitterConsumerKey, "@" + _twitterConsumerKeyColumnName);
      CreateParameter(command, socialMediaApp.TwitterConsumerSecret, "@" + _twitterConsumerSecretColumnName);

      CreateParameter(command, socialMediaApp.FacebookApiKey, "@" + _facebookApiKeyColumnName);
      CreateParameter(command, socialMediaApp.FacebookApiSecret, "@" + _facebookApiSecretColumnName);

      CreateParameter(command, socialMediaApp.UniqueAppName, "@" + _uniqueAppNameColumnName);

      return InsertAndReturnId(command, connection);
    }

    /// <summary>
    /// <para>
    /// Updates the entry in the database that corresponds to the specified <param name="socialMediaApp">{socialMediaApp}</param>
    /// in the tabel KP_SocialMediaApps with the fields Id, Name, TwitterConsumerKey, TwitterConsumerSecret, FacebookApiKey,
    /// FacebookApiSecret and UniqueAppName.
    /// </para>
    /// </summary>
    public virtual int UpdateQuery(DbConnection connection, SocialMediaApp socialMediaApp)
    {
      // Every non-id column is overwritten, so unset properties on socialMediaApp replace the
      // stored values. The row is matched by Id only, and the result is the number of rows
      // changed, 0 if the Id does not exist.
      DbCommand command = connection.CreateCommand();

      string query = string.Format(
        "UPDATE {0} SET {1}=@{1},{2}=@{2},{3}=@{3},{4}=@{4},{5}=@{5},{6}=@{6} WHERE {7}=@{7};",
        tableName,
        _nameColumnName,
        _twitterConsumerKeyColumnName,
        _twitterConsumerSecretColumnName,
        _facebookApiKeyColumnName,
        _facebookApiSecretColumnName,
        _uniqueAppNameColumnName,
        _idColumnName);

      command.CommandText = query;

      CreateParameter(command, socialMediaApp.Name, "@" + _nameColumnName);
      CreateParameter(command, socialMediaApp.TwitterConsumerKey, "@" + _twitterConsumerKeyColumnName);
      CreateParameter(command, socialMediaApp.TwitterConsumerSecret, "@" + _twitterConsumerSecretColumnName);
      CreateParameter(command, socialMediaApp.FacebookApiKey, "@" + _facebookApiKeyColumnName);
      CreateParameter(command, socialMediaApp.FacebookApiSecret, "@" + _facebookApiSecretColumnName);
      CreateParameter(command, socialMediaApp.UniqueAppName, "@" + _uniqueAppNameColumnName);

      CreateParameter(command, socialMediaApp.Id, "@" + _idColumnName);

      return command.ExecuteNonQuery();
    }

    /// <summary>
    /// <para>
    /// Deletes all entries in the database that correspond to the specified <param name="idList">{idList}</param>
    /// from the tabel KP_SocialMediaApps with the fields Id, Name, TwitterConsumerKey, TwitterConsumerSecret, FacebookApiKey,
    /// FacebookApiSecret and UniqueAppName.
    /// </para>
    /// </summary>
    /// <returns>The numbers of rows affected.</returns>
    public virtual int DeleteQuery(DbConnection connection, List<int> idList)
    {
      if (idList == null || idList.Count == 0)
      {
        return 0;
      }

      DbCommand command = connection.CreateCommand();

      List<object> convertedObjectList = new List<object>(idList.Cast<object>());

      // Ids are written into the SQL text as literals rather than parameters; they are ints, so
      // the text holds only numbers.
      string query = queryBuilder.CreateConditionWithIn(_idColumnName, convertedObjectList.ToArray(), false);
      query = queryBuilder.CreateDeleteQuery(tableName, query);

      command.CommandText = query;

      return command.ExecuteNonQuery();
    }

    /// <summary>
    /// <para>
    /// Deletes the entry in the database that correspond to the specified <param name="uniqueAppName">{uniqueAppName}</param>
    /// from the tabel KP_SocialMediaApps with the fields Id, Name, TwitterConsumerKey, TwitterConsumerSecret,
    /// FacebookApiKey, FacebookApiSecret and UniqueAppName<br />
    /// DELETE FROM KP_SocialMediaApps WHERE UniqueAppName = @UniqueAppName;
    /// </para>
    /// </summary>
    /// <returns>The numbers of rows affected.</returns>
    public int DeleteQuery(DbConnection connection, string uniqueAppName)
    {
      DbCommand command = connection.CreateCommand();

      string condition = queryBuilder.CreateEqualsConditionWithParameter(_uniqueAppNameColumnName);
      // Adding the parameter before the command text is set is fine, because parameters are
      // matched by name at execution time.
      CreateParameter(command, uniqueAppName, "@" + _uniqueAppNameColumnName);

      string query = queryBuilder.CreateDeleteQuery(tableName, condition);
      command.CommandText = query;

      return command.ExecuteNonQuery();
    }

    /// <summary>
    /// <para>Gets all SocialMediaApps in the parameter <param name="idList">{idList}</param></para>
    /// </summary>
    public List<SocialMediaApp> GetSocialMediaAppListById(DbConnection connection, List<int> idList)
    {
      DbCommand command = connection.CreateCommand();
      // A null or empty idList leaves the condition null, so all apps are returned, not none.
      string condition = null;
      if (idList != null && idList.Count > 0)
      {
        condition = queryBuilder.CreateConditionWithInWithParameters(
          _idColumnName,
          new string[idList.Count]);

        CreateParameterList(idList, command, _idColumnName);
      }

      DataSetEAS.SocialMediaAppsDataTable dataTable = GetSocialMediaAppsDataTable(condition, null, command);
      return CreateSocialMediaAppList(dataTable);
    }

    /// <summary>
    /// <para>Gets all SocialMediaApps with the property UniqueAppName set to the specified <param name="uniqueAppName">{uniqueAppName}</param></para>
    /// </summary>
    public List<SocialMediaApp> GetSocialMediaAppListByUniqueAppName(DbConnection connection, string uniqueAppName)
    {
      DbCommand command = connection.CreateCommand();

      string condition = queryBuilder.CreateEqualsConditionWithParameter(_uniqueAppNameColumnName);
      CreateParameter(command, uniqueAppName, "@" + _uniqueAppNameColumnName);

      DataSetEAS.SocialMediaAppsDataTable dataTable = GetSocialMediaAppsDataTable(condition, null, command);
      return CreateSocialMediaAppList(dataTable);
    }

    /// <summary>
    /// <para>
    /// Gets the row data of the first row that matches the specified <param name="uniqueAppName">{uniqueAppName}</param>
    /// from the fields Id and UniqueAppName of the table KP_SocialMediaApps and returns the Id as the return value.
    /// If no matching row was found, it returns <value>-1</value>.
    /// </para>
    /// SELECT Id FROM KP_SocialMediaApps WHERE UniqueAppName = @UniqueAppName
    /// </summary>
    /// <param name="uniqueAppName">Column UniqueAppName is used for condition query</param>
    /// <returns>Returns the socialMediaAppId. Returns <value>-1</value> if not found or on fail.</returns>
    public int GetSocialMediaAppIdByUniqueAppName(DbConnection dbConnection, string uniqueAppName)
    {
      if (uniqueAppName == null)
      {
        return -1;
      }

      DataTable dataTable = new DataTable();
      DbCommand command = dbConnection.CreateCommand();

      string query = string.Format("SELECT {0} FROM {1} ", _idColumnName, tableName) +
        queryBuilder.CreateEqualsConditionWithParameter(_uniqueAppNameColumnName) + ";";

      CreateParameter(command, uniqueAppName, "@" + _uniqueAppNameColumnName);
      command.CommandText = query;

      using (DbDataAdapter adapter = CreateDataAdapter())
      {
        adapter.SelectCommand = command;
        adapter.Fill(dataTable);

        foreach (DataRow row in dataTable.Rows)
        {
          // Only the first matching row is used; any further rows with the same UniqueAppName are
          // ignored.
          return (int)row[_idColumnName];
        }
      }

      return -1;
    }

    /// <summary>
    /// Adds the Facebook columns to tables created before they existed. If the first column is
    /// added and the second fails, the method returns false with the first column still in place,
    /// so a rerun fails on the existing column.
    /// </summary>
    public bool UpgradeTableTo3_11_0_0(DbConnection connection)
    {
      try
      {
        DataSetEAS.SocialMediaAppsDataTable dataTable = new DataSetEAS.SocialMediaAppsDataTable();

        // FacebookApiKey
        DbCommand command = connection.CreateCommand();
        string addColumn = queryBuilder.CreateColumn(dataTable.FacebookApiKeyColumn);
        command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, addColumn);
        command.ExecuteNonQuery();

        // FacebookApiSecret
        command = connection.CreateCommand();
        addColumn = queryBuilder.CreateColumn(dataTable.FacebookApiSecretColumn);
        command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, addColumn);
        command.ExecuteNonQuery();

        return true;
      }
      catch (System.Exception e)
      {
        Logger.LogException(e);
      }

      return false;
    }

    public bool UpgradeTableTo3_13_0_0(DbConnection dbConnection)
    {
      try
      {
        // Only SQL Server widens the credential columns to varchar(max); other databases are left
        // unchanged and the method still returns true.
        if (databaseType == DatabaseType.MsSql)
        {
          DbCommand command = dbConnection.CreateCommand();
          command.CommandText = string.Format("ALTER TABLE {0} ALTER COLUMN {1} varchar(max)", tableName, _twitterConsumerKeyColumnName);
          command.ExecuteNonQuery();

          command = dbConnection.CreateCommand();
          command.CommandText = string.Format("ALTER TABLE {0} ALTER COLUMN {1} varchar(max)", tableName, _twitterConsumerSecretColumnName);
          command.ExecuteNonQuery();

          command = dbConnection.CreateCommand();
          command.CommandText = string.Format("ALTER TABLE {0} ALTER COLUMN {1} varchar(max)", tableName, _facebookApiKeyColumnName);
          command.ExecuteNonQuery();

          command = dbConnection.CreateCommand();
          command.CommandText = string.Format("ALTER TABLE {0} ALTER COLUMN {1} varchar(max)", tableName, _facebookApiSecretColumnName);
          command.ExecuteNonQuery();
        }

        return true;
      }
      catch (System.Exception e)
      {
        Logger.LogException(e);
      }

      return false;
    }

    private DataSetEAS.SocialMediaAppsDataTable GetSocialMediaAppsDataTable(string condition, string orderBy, DbCommand command)
    {
      // The table is placed in a DataSet with constraints off, so rows that break the typed
      // schema's constraints can still be loaded by Fill.
      DataSetEAS.SocialMediaAppsDataTable dataTable = new DataSetEAS.SocialMediaAppsDataTable();

      // This is a little hack to get around a bug that is somewhere in DbCommand.Connection. We create a "dataset" and set the
      // dataTable as one of its tables. We then set the EnforceConstraints property to false. This will result in
      // DbCommand.Connection = null no longer throws an exception when running FillSchema or other similar methods
      DataSet dataSetEAS = new DataSet("dataSet");
      dataSetEAS.Tables.Add(dataTable);
      dataSetEAS.EnforceConstraints = false;

      // Passing null column names selects every column, which the typed row accessors in
      // CreateSocialMediaApp rely on.
      string selectQuery = queryBuilder.CreateSelectQuery(
        columnNames: null,
        tableName: tableName,
        condition: condition,
        orderBy: orderBy);

      command.CommandText = selectQuery;

      using (DbDataAdapter adapter = CreateDataAdapter())
      {
        adapter.SelectCommand = command;
        adapter.Fill(dataTable);
      }

      return dataTable;
    }

    /// <summary>
    /// Creates a list of SocialMediaApps with the given dataRows as data base.
    /// </summary>
    private List<SocialMediaApp> CreateSocialMediaAppList(DataSetEAS.SocialMediaAppsDataTable table)
    {
      List<SocialMediaApp> socialMediaAppList = new List<SocialMediaApp>();

      if (table != null && table.Rows != null && table.Rows.Count > 0)
      {
        // Rows for which CreateSocialMediaApp returns null are dropped, so the list may hold fewer
        // items than the table has rows.
        socialMediaAppList.AddRange(
          from DataSetEAS.SocialMediaAppsRow row in table.Rows
          let socialMediaApp = CreateSocialMediaApp(row)
          where socialMediaApp != null
          select socialMediaApp);
      }

      return socialMediaAppList;
    }

    /// <summary>
    /// Creates a socialMediaApp using the socialMediaAppRow as input data.
    /// </summary>
    private SocialMediaApp CreateSocialMediaApp(DataSetEAS.SocialMediaAppsRow row)
    {
      // The typed accessors throw if a column in the row holds DBNull, so the credential columns
      // are read through the indexer and come back as null when unset.
      return new SocialMediaApp(
        row.Id,
        row.Name,
        row[_twitterConsumerKeyColumnName] as string,
        row[_twitterConsumerSecretColumnName] as string,
        row[_facebookApiKeyColumnName] as string,
        row[_facebookApiSecretColumnName] as string,
        row.UniqueAppName);
    }
  }
}
