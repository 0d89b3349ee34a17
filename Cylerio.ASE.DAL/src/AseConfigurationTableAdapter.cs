/*
 * Reads and writes configuration rows, each identified by a section and a key and holding a string
 * value. GetConfigSettings builds an optional section filter and, within it, a key filter, and
 * sorts the result by key. GetSmartphoneConfigSettings parses one section into a typed settings
 * object. InsertQuery and UpdateQuery write single rows on a connection the caller supplies.
 * CreateTable adds a unique constraint over section plus key. The UpgradeTableTo methods change
 * the value column's type, move rows from the older 3.0.1 layout into sections, or add empty
 * entries to the JSON stored under QueueSettings/QueueMapping.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using static Cylerio.ASE.DAL.DataSetEAS;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;
using Cylerio.ASE.DataModel;
using Newtonsoft.Json;

namespace Cylerio.ASE.DAL.TableAdapters
{
    public class AseConfigurationTableAdapter : DataTableAdapter<ASEConfigurationDataTable>
    {
        private readonly string idColumnName;
        public readonly string KeyColumnName;
        public readonly string ValueColumnName;
        public readonly string SectionColumnName;

        /// <summary>
        /// Explicit column list that GetConfigSettings selects, in this order.
        /// </summary>
        private readonly string[] columnNames;

        public AseConfigurationTableAdapter(DatabaseType databaseType) : base(databaseType)
        {
            var dt = new ASEConfigurationDataTable();
            idColumnName = dt.IdColumn.ColumnName;
            KeyColumnName = dt.ConfigKeyColumn.ColumnName;
            ValueColumnName = dt.ConfigValueColumn.ColumnName;
            SectionColumnName = dt.ConfigSectionColumn.ColumnName;

            columnNames = new[]
                              {
                                  idColumnName,
                                  KeyColumnName,
                                  ValueColumnName,
                                  SectionColumnName
                              };
            KeepConnectionOpen = true;
        }

        /// <summary>
        /// Accepts a table the caller has already loaded (which may hold several sections) or loads
        /// the "SmartphoneConfigSettings" section itself. Values start at whatever a new
        /// SmartphoneConfigSettings holds, and a setting changes only when its key is present and
        /// its value parses. For example, MaxSleepTime = "abc" fails Int32.TryParse, so the default
        /// stays.
        /// </summary>
        public SmartphoneConfigSettings GetSmartphoneConfigSettings(ASEConfigurationDataTable dataTable = null)
        {
            SmartphoneConfigSettings settings = new SmartphoneConfigSettings();
            if (dataTable == null)
            {
                dataTable = GetConfigSettings("SmartphoneConfigSettings");
            }
            // No rows means every setting keeps its default.
            if (dataTable == null || dataTable.Rows.Count <= 0)
            {
                return settings;
            }

            foreach (ASEConfigurationRow row in dataTable.Rows)
            {
                // Rows from other sections are skipped, so a table holding all sections can be
                // passed in safely.
                if (row.ConfigSection != "SmartphoneConfigSettings")
                {
                    continue;
                }
                int valueInt;
                bool valueBool;

                // Keys not listed here are ignored. If a key appears more than once in the
                // section, the last parsed row wins.
                switch (row.ConfigKey)
                {
                    case "InitialSleepTime":
                        if (Int32.TryParse(row.ConfigValue, out valueInt))
                        {
                            settings.InitialSleepTime = valueInt;
                        }
                        break;
                    case "MaxSleepTime":
                        if (Int32.TryParse(row.ConfigValue, out valueInt))
                        {
                            settings.MaxSleepTime = valueInt;
                        }
                        break;
                    case "MaxNumOfTries":
                        if (Int32.TryParse(row.ConfigValue, out valueInt))
                        {
                            settings.MaxNumOfTries = valueInt;
                        }
                        break;
                    case "MaxNumberOfLocationHistory":
                        if (Int32.TryParse(row.ConfigValue, out valueInt))
                        {
                            settings.MaxNumberOfLocationHistory = valueInt;
                        }
                        break;
                    // The stored key is "MaxNumOfFails", while the property it fills is
                    // MaxNumberOfFails.
                    case "MaxNumOfFails":
                        if (Int32.TryParse(row.ConfigValue, out valueInt))
                        {
                            settings.MaxNumberOfFails = valueInt;
                        }
                        break;
                    case "ExpirationTime":
                        if (Int32.TryParse(row.ConfigValue, out valueInt))
                        {
                            settings.ExpirationTime = valueInt;
                        }
                        break;
                    case "DefaultBadgeEnabled":
                        // Boolean.TryParse accepts only "true" or "false" (case-insensitive,
                        // surrounding whitespace allowed); a value like "1" leaves the default.
                        if (Boolean.TryParse(row.ConfigValue, out valueBool))
                        {
                            settings.DefaultBadgeEnabled = valueBool;
                        }
                        break;
                    case "DefaultSoundEnabled":
                        if (Boolean.TryParse(row.ConfigValue, out valueBool))
                        {
                            settings.DefaultSoundEnabled = valueBool;
                        }
                        break;
                    case "ActiveOutputQueueSizeIphone":
                        if (Int32.TryParse(row.ConfigValue, out valueInt))
                        {
                            settings.ActiveOutputQueueSizeIphone = valueInt;
                        }
                        break;
                    case "Http2Enabled":
                        if (bool.TryParse(row.ConfigValue, out valueBool))
                        {
                            settings.Http2Enabled = valueBool;
                        }
                        break;
                    case "SilentPushInterval":
                        if (Int32.TryParse(row.ConfigValue, out valueInt))
                        {
                            settings.SilentPushInterval = valueInt;
                        }
                        break;

                }
            }
            return settings;
        }

        /// <summary>
        /// On MySql, reads the server's status variables and returns the value of the
        /// Threads_connected row as a string. It returns null if that row is missing or its value
        /// is not a string. Every other database type gets the constant "1" without running a
        /// query.
        /// </summary>
        public string GetActiveConnections()
        {
            using (var dbConnection = CreateNewConnection(true))
            {
                DbCommand cmd = dbConnection.CreateCommand();
                if (databaseType == DatabaseType.MySql)
                {
                    cmd.CommandText = "SHOW STATUS;";
                    var dt = new DataTable();
                    using (var dbAdapter = CreateDataAdapter())
                    {
                        dbAdapter.SelectCommand = cmd;
                        dbAdapter.Fill(dt);
                        foreach (DataRow row in dt.Rows)
                        {
                            if ((string)row[0] == "Threads_connected")
                            {
                                return row[1] as string;
                            }
                        }
                    }
                    return null;
                }
                return "1";
            }
        }

        /// <summary>
        /// The constraint name is "uc_" followed by an optional prefix, then the section and key
        /// column names. The prefix "ASEConfiguration_" is used on MsSql only; on other databases
        /// the null prefix adds nothing. The constraint lets a key repeat across sections but not
        /// within one, so inserting an existing section/key pair fails.
        /// </summary>
        public override bool CreateTable(DbConnection dbConnection)
        {
            string prefix = null;
            if (databaseType == DatabaseType.MsSql)
            {
                prefix = "ASEConfiguration_";
            }

            string constraintName = "uc_" + prefix + SectionColumnName + KeyColumnName;
            string uniqueConstraint = queryBuilder.CreateUniqueConstraintQuery(constraintName, SectionColumnName, KeyColumnName);

            return CreateTable(new[] { uniqueConstraint }, dbConnection);
        }


        //Gets the ase config via key
        public DataSetEAS_3_0_1.ASEConfigurationDataTable GetASEConfiguration(string key)
        {
            // The table uses the older 3.0.1 dataset layout and filters only on key, so a key
            // present in several sections returns several rows. Any exception is logged, and a
            // table that may be empty or partly filled is returned.
            DataSetEAS_3_0_1.ASEConfigurationDataTable dt = new DataSetEAS_3_0_1.ASEConfigurationDataTable();

            try
            {
                using (var dbConnection = CreateNewConnection(true))
                {
                    DbCommand cmd = dbConnection.CreateCommand();

                    string conditionString = queryBuilder.CreateEqualsConditionWithParameter(KeyColumnName, null, false, true);
                    string selectQuery = queryBuilder.CreateSelectQuery(null, tableName, conditionString);
                    cmd.CommandText = selectQuery;
                    CreateParameter(cmd, key, "@" + KeyColumnName);

                    using (var dbAdapter = CreateDataAdapter())
                    {
                        dbAdapter.SelectCommand = cmd;
                        dbAdapter.Fill(dt);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return dt;
        }


        /// <summary>
        /// Runs on the caller's connection with no transaction attached, and returns the affected
        /// row count. Any exception from the database, such as a unique-constraint violation,
        /// propagates to the caller.
        /// </summary>
        public int InsertQuery(string key, string value, string section, DbConnection dbConnection)
        {
            DbCommand cmd = dbConnection.CreateCommand();

            string insertQuery = queryBuilder.CreateInsertQueryWithParameters(tableName, new string[] { KeyColumnName, ValueColumnName, SectionColumnName });
            cmd.CommandText = insertQuery;

            CreateParameter(cmd, key, "@" + KeyColumnName);
            CreateParameter(cmd, value, "@" + ValueColumnName);
            CreateParameter(cmd, section, "@" + SectionColumnName);

            return cmd.ExecuteNonQuery();

        }

        /// <summary>
        /// Sets the value of the row matching both key and section and returns the affected row
        /// count. When no such row exists nothing is inserted and 0 is returned.
        /// </summary>
        public int UpdateQuery(string key, string value, string section, DbConnection dbConnection)
        {
            DbCommand cmd = dbConnection.CreateCommand();

            string keyCondition = queryBuilder.CreateEqualsConditionWithParameter(KeyColumnName, null, false, true);
            string sectionCondition = queryBuilder.CreateEqualsConditionWithParameter(SectionColumnName, null, false, false);
            string conditionString = queryBuilder.CombineConditions(new List<string>() { keyCondition, sectionCondition }, true);

            string updateQuery = queryBuilder.CreateUpdateQueryWithParameters(tableName, new string[] { ValueColumnName }, conditionString);
            cmd.CommandText = updateQuery;

            // A null value is stored as an empty string.
            CreateParameter(cmd, value ?? "", "@" + ValueColumnName);
            CreateParameter(cmd, key, "@" + KeyColumnName);
            CreateParameter(cmd, section, "@" + SectionColumnName);

            return cmd.ExecuteNonQuery();

        }

        /// <summary>
        /// Opens its own connection, delegates to the overload below and disposes the connection
        /// afterwards.
        /// </summary>
        public ASEConfigurationDataTable GetConfigSettings(string section = null, string[] keys = null)
        {
            using (var dbConnection = CreateNewConnection(true))
            {
                return GetConfigSettings(dbConnection, section, keys);
            }
        }

        /// <summary>
        /// Both filters are optional, and keys are used only when a section is given: keys without
        /// a section are ignored and all rows come back. For section "QueueSettings" with keys
        /// ["QueueMapping", "X"], the condition becomes " WHERE (&lt;section condition&gt; AND
        /// &lt;key column&gt; IN (@&lt;key column&gt;1, @&lt;key column&gt;2))".
        /// </summary>
        public ASEConfigurationDataTable GetConfigSettings(DbConnection connection,string section = null, string[] keys = null)
        {
            ASEConfigurationDataTable dt = new ASEConfigurationDataTable();
            DbCommand cmd = connection.CreateCommand();
            StringBuilder conditionStringBuilder = new StringBuilder();
            if (!string.IsNullOrEmpty(section))
            {
                string sectionParameter = "@" + SectionColumnName;
                conditionStringBuilder.Append(" WHERE (");
                conditionStringBuilder.Append(queryBuilder.CreateEqualsConditionWithParameter(SectionColumnName, sectionParameter, false, false));
                CreateParameter(cmd, section, sectionParameter);
                if (keys != null && keys.Length > 0)
                {
                    conditionStringBuilder.Append(" AND ");
                    conditionStringBuilder.Append(KeyColumnName);
                    conditionStringBuilder.Append(" IN (");
                    for (int i = 0; i < keys.Length; i++)
                    {
                        // Key parameter names are numbered from 1 so they stay distinct from each
                        // other and from the section parameter, even though the variable name is
                        // reused.
                        sectionParameter = "@" + KeyColumnName + (i + 1);
                        conditionStringBuilder.Append(sectionParameter);
                        if (keys.Length > i + 1)
                        {
                            conditionStringBuilder.Append(", ");
                        }
                        CreateParameter(cmd, keys[i], sectionParameter);
                    }
                    conditionStringBuilder.Append(")");
                }
                conditionStringBuilder.Append(")");
            }

            // Sorting is by the key column, qualified with the table name.
            string orderClause = " ORDER BY " + tableName + "." + KeyColumnName;
            string query = queryBuilder.CreateSelectQuery(columnNames, tableName, conditionStringBuilder.ToString(), orderClause, true, false);
            cmd.CommandText = query;

            using (var dbAdapter = CreateDataAdapter())
            {
                dbAdapter.SelectCommand = cmd;
                dbAdapter.Fill(dt);
            }
            return dt;
        }

        /// <summary>
        /// Reads every row using the 3.0.1 layout, drops the table, recreates it with the
        /// section/key unique constraint, then reinserts each row under a section. The proxy and
        /// auth keys go to "NetworkSettings", "Version" is dropped, and all other keys go to
        /// "Unknown" with an error logged.
        /// </summary>
        public bool UpgradeTableTo3_1_0_0()
        {
            try
            {
                //From old ase config to new
                DataSetEAS_3_0_1.ASEConfigurationDataTable dtOld = new DataSetEAS_3_0_1.ASEConfigurationDataTable();
                using (var dbConnection = CreateNewConnection(true))
                {
                    {
                        DbCommand cmd = dbConnection.CreateCommand();
                        cmd.CommandText = queryBuilder.CreateSelectQuery(null, tableName);
                        using (var dbAdapter = CreateDataAdapter())
                        {
                            dbAdapter.SelectCommand = cmd;
                            dbAdapter.Fill(dtOld);
                        }
                    }
                    {
                        DbCommand cmd = dbConnection.CreateCommand();
                        cmd.CommandText = queryBuilder.CreateDropTableQuery(tableName);
                        cmd.ExecuteNonQuery();
                    }

                    //Recreate
                    CreateTable(dbConnection);
                    string networkSettings = "NetworkSettings";
                    // True is returned only when the old table held at least one row. With no rows
                    // the table is still dropped and recreated, but false is returned.
                    if (dtOld.Rows != null && dtOld.Rows.Count > 0)
                    {
                        foreach (DataRow r in dtOld.Rows)
                        {
                            // ToString turns a DBNull key or value into an empty string rather
                            // than throwing.
                            string key = r[KeyColumnName].ToString();
                            string value = r[ValueColumnName].ToString();
                            switch (key)
                            {
                                case "AuthEnabled":
                                case "AuthUserName":
                                case "AuthPassword":
                                case "ProxyEnabled":
                                case "ProxyAdress":
                                case "ProxyPort":
                                case "ProxyAuthEnabled":
                                case "ProxyUserName":
                                case "ProxyPassword":
                                    
                                    InsertQuery(key, value, networkSettings, dbConnection);
                                    break;
                                case "Version":
                                    break;
                                default:
                                    
                                    InsertQuery(key, value, "Unknown", dbConnection);
                                    Logger.LogError("There was no exclusive section found for the configuration setting " + key + " with value " + r[ValueColumnName]
                                                + ". To prevent dataloss it has been set under section \"Unknown\"");
                                    break;
                            }
                        }
                        return true;
                    }
                }



            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return false;
        }


        /// <summary>
        /// Rebuilds the value column definition from the current dataset schema. MySql changes it
        /// with the Modify form of ALTER TABLE and other databases with the Alter form. Returns
        /// true after the command runs; on an exception it logs and returns false.
        /// </summary>
        public bool UpgradeTableTo3_15_0_0(DbConnection dbConnection)
        {
            try
            {
                DbCommand cmd = dbConnection.CreateCommand();
                ASEConfigurationDataTable dtOld = new ASEConfigurationDataTable();

                //change from varchar(255) to varchar(max)
                string modifiedColumn = queryBuilder.CreateColumn(dtOld.ConfigValueColumn);
                if (databaseType == DatabaseType.MySql)
                {
                    cmd.CommandText = queryBuilder.AlterTableColumnQuery(tableName, modifiedColumn, AlterTableType.Modify);
                }
                else
                {
                    cmd.CommandText = queryBuilder.AlterTableColumnQuery(tableName, modifiedColumn, AlterTableType.Alter);
                }
                    
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Loads QueueSettings/QueueMapping, reads the first row's value as a JSON object of string
        /// to string, and sets the location and name tags to empty strings. Existing values under
        /// those tags are overwritten, not kept. The JSON is then written back with UpdateQuery.
        /// Invalid JSON or a non-string value makes deserialization throw, and the exception is
        /// logged. Every path, successful or not, returns false.
        /// </summary>
        public bool UpgradeTableTo3_17_0_0(DbConnection dbConnection)
        {
            try
            {
                var dt = GetConfigSettings(dbConnection, "QueueSettings", new[] { "QueueMapping" });
                if (dt.Rows.Count > 0)
                {
                    var str = ((ASEConfigurationRow)dt.Rows[0]).ConfigValue;
                    if (!string.IsNullOrWhiteSpace(str))
                    {
                        var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(str);
                        dict[QueueConstants.LocationsTag] = "";
                        dict[QueueConstants.NameTag] = "";
                        str = JsonConvert.SerializeObject(dict);
                        UpdateQuery("QueueMapping", str, "QueueSettings", dbConnection);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Same steps as UpgradeTableTo3_17_0_0, adding or blanking the phone number and email
        /// address tags instead; this method also returns false on every path.
        /// </summary>
        public bool UpgradeTableTo3_18_0_0(DbConnection dbConnection)
        {
            try
            {
                var dt = GetConfigSettings(dbConnection, "QueueSettings", new[] { "QueueMapping" });
                if (dt.Rows.Count > 0)
                {
                    var str = ((ASEConfigurationRow)dt.Rows[0]).ConfigValue;
                    if (!string.IsNullOrWhiteSpace(str))
                    {
                        var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(str);
                        dict[QueueConstants.PhoneNumberTag] = "";
                        dict[QueueConstants.EmailAddressTag] = "";
                        str = JsonConvert.SerializeObject(dict);
                        UpdateQuery("QueueMapping", str, "QueueSettings", dbConnection);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Reapplies the current value column definition on MySql only; other database types return
        /// true without running anything. On an exception it logs and returns false.
        /// </summary>
        public bool UpgradeTableTo3_19_0_0(DbConnection dbConnection)
        {
            try
            {
                if (databaseType == DatabaseType.MySql)
                {
                    DbCommand cmd = dbConnection.CreateCommand();
                    ASEConfigurationDataTable dt = new ASEConfigurationDataTable();

                    string modifiedColumn = queryBuilder.CreateColumn(dt.ConfigValueColumn);
                    cmd.CommandText = queryBuilder.AlterTableColumnQuery(tableName, modifiedColumn, AlterTableType.Modify);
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
        /// Same QueueMapping rewrite as the 3.17 and 3.18 upgrades, here setting only the EdprTag
        /// entry to an empty string; it also returns false on every path.
        /// </summary>
        public bool UpgradeTableTo3_21_0_0(DbConnection dbConnection)
		{
			try
			{
				var dt = GetConfigSettings(dbConnection, "QueueSettings", new[] { "QueueMapping" });
				if (dt.Rows.Count > 0)
				{
					var str = ((ASEConfigurationRow)dt.Rows[0]).ConfigValue;
					if (!string.IsNullOrWhiteSpace(str))
					{
						var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(str);
						dict[QueueConstants.EdprTag] = "";
						str = JsonConvert.SerializeObject(dict);
						UpdateQuery("QueueMapping", str, "QueueSettings", dbConnection);
					}
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex);
			}
			return false;
		}
	}
}
