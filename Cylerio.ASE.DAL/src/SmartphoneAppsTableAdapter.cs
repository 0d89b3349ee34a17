/*
 * Stores, reads and deletes smartphone app records in a single table, and migrates that table's
 * columns from older layouts. Reads build a SELECT through queryBuilder and fill a typed
 * SmartphoneAppsDataTable in GetSmartphoneAppsDataTable. CreateSmartphoneAppList then turns each
 * row into a SmartphoneApp, with CreateSmartphoneApp filling defaults for null columns. Inserts
 * and updates send the same fifteen cached column names to queryBuilder and bind one parameter per
 * column from the SmartphoneApp. The UpgradeTableTo methods add, drop or backfill columns, and
 * each returns true on success or logs the exception and returns false. They depend on one
 * another's columns (for example, 3_27 drops the columns that 3_10 adds), so they have to run in
 * version order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Cylerio.CommonLibrary.Database;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.CommonLibrary.Logging;
using Cylerio.ASE.DataModel;
using System.Data.Common;

namespace Cylerio.ASE.DAL.TableAdapters
{
    /// <summary>
    /// Members such as queryBuilder, tableName, CreateParameter, CreateDataAdapter and
    /// CreateNewConnection are not declared in this class, so they are inherited from
    /// DataTableAdapter, which is typed on the same data table this adapter fills.
    /// </summary>
    public class SmartphoneAppsTableAdapter : DataTableAdapter<DataSetEAS.SmartphoneAppsDataTable>
    {
        /// <summary>
        /// Column names cached once in the constructor from the typed dataset, so every query here
        /// uses the dataset's spelling. Each SQL parameter is named "@" plus one of these names,
        /// which ties the parameters to the columns passed to the query builder.
        /// </summary>
        readonly string _idColumnName;
        readonly string _nameColumnName;
        readonly string _aliasColumnName;
        readonly string _iPhoneCertificateColumnName;
        readonly string _iPhoneCertificateNameColumnName;
        readonly string _iPhonePasswordColumnName;
        readonly string _iPhoneTopicColumnName;
        readonly string _iPhoneIsProductionColumnName;
        readonly string _androidApiKeyColumnName;
        readonly string _useFCMColumnName;
        readonly string _uniqueAppNameColumnName;
        readonly string _gisEnabledAndroidColumnName;
        readonly string _gisEnabledIosColumnName;
        readonly string _useFcmIosColumnName;
        readonly string _payloadColumnName;
        readonly string _firebaseConfigColumnName;

        /// <summary>
        /// A throwaway typed table is created only so that its column objects can supply their
        /// names. It is never filled or kept.
        /// </summary>
        public SmartphoneAppsTableAdapter(DatabaseType databaseType) : base(databaseType)
        {
            var table = new DataSetEAS.SmartphoneAppsDataTable();

            _idColumnName = table.IdColumn.ColumnName;
            _nameColumnName = table.SmartphoneAppNameColumn.ColumnName;
            _aliasColumnName = table.AliasColumn.ColumnName;
            _iPhoneCertificateColumnName = table.IphoneCertificateColumn.ColumnName;
            _iPhoneCertificateNameColumnName = table.IphoneCertificateNameColumn.ColumnName;
            _iPhonePasswordColumnName = table.IphonePasswordColumn.ColumnName;
            _iPhoneTopicColumnName = table.IphoneTopicColumn.ColumnName;
            _iPhoneIsProductionColumnName = table.IphoneIsProductionColumn.ColumnName;
            _androidApiKeyColumnName = table.AndroidApiKeyColumn.ColumnName;
            _useFCMColumnName = table.UseFCMColumn.ColumnName;
            _uniqueAppNameColumnName = table.UniqueAppNameColumn.ColumnName;
            _gisEnabledAndroidColumnName = table.GisEnabledAndroidColumn.ColumnName;
            _gisEnabledIosColumnName = table.GisEnabledIOSColumn.ColumnName;
            _useFcmIosColumnName = table.UseFcmIosColumn.ColumnName;
            _payloadColumnName = table.PayloadColumn.ColumnName;
            _firebaseConfigColumnName = table.FirebaseConfigColumn.ColumnName;
            // Sets a flag on the base adapter. Its effect on connection handling is decided by
            // DataTableAdapter, not by this class.
            KeepConnectionOpen = true;
        }


        /// <returns>ID of new record or NULL if there are some error.</returns>
        public virtual int? InsertAndReturnId(DbConnection connection, SmartphoneApp smartphoneApp)
        {
            // The caller owns the connection, and the command is created on it. The column list
            // below has fifteen entries and leaves out Id, so the identifier comes back from the
            // base InsertAndReturnId rather than being supplied.
            var command = connection.CreateCommand();
            var queryString = queryBuilder.CreateInsertQueryWithParameters(tableName,
                new string[]
                {
                    _nameColumnName,
                    _aliasColumnName,
                    _iPhoneCertificateColumnName,
                    _iPhoneCertificateNameColumnName,
                    _iPhonePasswordColumnName,
                    _iPhoneIsProductionColumnName,
                    _iPhoneTopicColumnName,
                    _androidApiKeyColumnName,
                    _useFCMColumnName,
                    _uniqueAppNameColumnName,
                    _gisEnabledAndroidColumnName,
                    _gisEnabledIosColumnName,
                    _useFcmIosColumnName,
                    _payloadColumnName,
                    _firebaseConfigColumnName
                });
            // One parameter is bound per listed column, named "@" plus that column name. Adding a
            // column means changing both the list above and these bindings, or the placeholder and
            // its value will not pair up.
            command.CommandText = queryString;
            CreateParameter(command, smartphoneApp.Name, "@" + _nameColumnName);
            CreateParameter(command, smartphoneApp.Alias, "@" + _aliasColumnName);
            // The certificate is bound with an explicit DbType.Binary because it is a byte array,
            // while the other values are bound without a type.
            CreateParameter(command, smartphoneApp.IPhoneCertificate, "@" + _iPhoneCertificateColumnName, System.Data.DbType.Binary);
            CreateParameter(command, smartphoneApp.IPhoneCertificateName, "@" + _iPhoneCertificateNameColumnName);
            CreateParameter(command, smartphoneApp.IPhonePassword, "@" + _iPhonePasswordColumnName);
            CreateParameter(command, smartphoneApp.IPhoneIsProduction, "@" + _iPhoneIsProductionColumnName);
            CreateParameter(command, smartphoneApp.IPhoneTopic, "@" + _iPhoneTopicColumnName);
            CreateParameter(command, smartphoneApp.AndroidApiKey, "@" + _androidApiKeyColumnName);
            // UseFCMLegacy on the model is stored in the column named by _useFCMColumnName, so the
            // property and column names differ here.
            CreateParameter(command, smartphoneApp.UseFCMLegacy, "@" + _useFCMColumnName);
            CreateParameter(command, smartphoneApp.UniqueAppName, "@" + _uniqueAppNameColumnName);
            CreateParameter(command, smartphoneApp.GisEnabledAndroid, "@" + _gisEnabledAndroidColumnName);
            CreateParameter(command, smartphoneApp.GisEnabledIos, "@" + _gisEnabledIosColumnName);
            CreateParameter(command, smartphoneApp.UseFcmIos, "@" + _useFcmIosColumnName);
            CreateParameter(command, smartphoneApp.SmartphonePayLoads, "@" + _payloadColumnName);
            CreateParameter(command, smartphoneApp.FirebaseConfig, "@" + _firebaseConfigColumnName);

            // The base overload with the (command, connection) signature runs the INSERT and
            // obtains the new id. The documented result is null when an error occurs.
            return InsertAndReturnId(command, connection);
        }

        /// <returns>Number of rows affected by the SQL query.</returns>
        public virtual int UpdateQuery(DbConnection connection, SmartphoneApp smartphoneApp)
        {
            // Writes all fifteen data columns of the row whose Id matches smartphoneApp.Id, so
            // every stored value is replaced, not just the changed ones.
            var command = connection.CreateCommand();
            var condition = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName);
            var queryString = queryBuilder.CreateUpdateQueryWithParameters(tableName,
                new string[]
                {
                    _nameColumnName,
                    _aliasColumnName,
                    _iPhoneCertificateColumnName,
                    _iPhoneCertificateNameColumnName,
                    _iPhonePasswordColumnName,
                    _iPhoneIsProductionColumnName,
                    _iPhoneTopicColumnName,
                    _androidApiKeyColumnName,
                    _useFCMColumnName,
                    _uniqueAppNameColumnName,
                    _gisEnabledAndroidColumnName,
                    _gisEnabledIosColumnName,
                    _useFcmIosColumnName,
                    _payloadColumnName,
                    _firebaseConfigColumnName
                },
                condition);
            command.CommandText = queryString;
            CreateParameter(command, smartphoneApp.Name, "@" + _nameColumnName);
            CreateParameter(command, smartphoneApp.Alias, "@" + _aliasColumnName);
            CreateParameter(command, smartphoneApp.IPhoneCertificate, "@" + _iPhoneCertificateColumnName, System.Data.DbType.Binary);
            CreateParameter(command, smartphoneApp.IPhoneCertificateName, "@" + _iPhoneCertificateNameColumnName);
            CreateParameter(command, smartphoneApp.IPhonePassword, "@" + _iPhonePasswordColumnName);
            CreateParameter(command, smartphoneApp.IPhoneIsProduction, "@" + _iPhoneIsProductionColumnName);
            CreateParameter(command, smartphoneApp.IPhoneTopic, "@" + _iPhoneTopicColumnName);
            CreateParameter(command, smartphoneApp.AndroidApiKey, "@" + _androidApiKeyColumnName);
            CreateParameter(command, smartphoneApp.UseFCMLegacy, "@" + _useFCMColumnName);
            CreateParameter(command, smartphoneApp.UniqueAppName, "@" + _uniqueAppNameColumnName);
            CreateParameter(command, smartphoneApp.GisEnabledAndroid, "@" + _gisEnabledAndroidColumnName);
            CreateParameter(command, smartphoneApp.GisEnabledIos, "@" + _gisEnabledIosColumnName);
            CreateParameter(command, smartphoneApp.UseFcmIos, "@" + _useFcmIosColumnName);
            CreateParameter(command, smartphoneApp.SmartphonePayLoads, "@" + _payloadColumnName);
            CreateParameter(command, smartphoneApp.FirebaseConfig, "@" + _firebaseConfigColumnName);

            // The Id parameter is bound last and only feeds the equality condition built from
            // _idColumnName. It is never one of the SET columns.
            CreateParameter(command, smartphoneApp.Id, "@" + _idColumnName);

            // Returns 0 when no row has that Id, and 1 when one row was rewritten.
            return command.ExecuteNonQuery();
        }

        public int DeleteQuery(DbConnection connection, List<int> idList)
        {
            // A null or empty list returns 0 without creating a command, so nothing reaches the
            // database.
            if (idList == null || idList.Count == 0)
            {
                return 0;
            }
            var command = connection.CreateCommand();
            // Each int is boxed to object because CreateConditionWithIn takes an object array. For
            // example, ids [3, 7] become an IN condition over 3 and 7 on the Id column.
            List<Object> objectList = new List<object>(from id in idList select (object)id);
            var condition = queryBuilder.CreateConditionWithIn(_idColumnName, objectList.ToArray());
            var queryString = queryBuilder.CreateDeleteQuery(tableName, condition);
            command.CommandText = queryString;
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Deletes every row whose UniqueAppName equals the argument and returns how many rows
        /// went.
        /// </summary>
        public int DeleteQuery(DbConnection connection, string uniqueAppName)
        {
            var command = connection.CreateCommand();
            var condition = queryBuilder.CreateEqualsConditionWithParameter(_uniqueAppNameColumnName);
            // The parameter is bound before CommandText is set, which is fine because parameters
            // and text are independent until ExecuteNonQuery runs.
            CreateParameter(command, uniqueAppName, "@" + _uniqueAppNameColumnName);
            var queryString = queryBuilder.CreateDeleteQuery(tableName, condition);
            command.CommandText = queryString;
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// With a null or empty idList the condition stays null and every row in the table is
        /// returned. For example, an empty list yields the full app list, not an empty one.
        /// </summary>
        public List<SmartphoneApp> GetSmartphoneListById(DbConnection connection, List<int> idList)
        {
            var command = connection.CreateCommand();
            string condition = null;
            if (idList != null && idList.Count > 0)
            {
                // The condition builder is handed an array of idList.Count empty entries. The
                // parameter values themselves are added by CreateParameterList under
                // _idColumnName.
                condition = queryBuilder.CreateConditionWithInWithParameters(_idColumnName, new string[idList.Count]);
                CreateParameterList(idList, command, _idColumnName);
            }

            var dataTable = GetSmartphoneAppsDataTable(condition, null, command);
            return CreateSmartphoneAppList(dataTable);
        }

        /// <summary>
        /// Can return several apps if more than one row shares the name, or an empty list if none
        /// matches.
        /// </summary>
        public List<SmartphoneApp> GetSmartphoneListByUniqueAppName(string uniqueAppName, DbConnection dbConnection)
        {
            var command = dbConnection.CreateCommand();
            var condition = queryBuilder.CreateEqualsConditionWithParameter(_uniqueAppNameColumnName);
            CreateParameter(command, uniqueAppName, "@" + _uniqueAppNameColumnName);
            var dataTable = GetSmartphoneAppsDataTable(condition, null, command);
            return CreateSmartphoneAppList(dataTable);
        }

        /// <returns>"-1" if not found else return the ID</returns>
        public int GetSmartphoneAppIdByUniqueAppName(string uniqueAppName, DbConnection dbConnection)
        {
            // A null name returns -1 at once, without querying.
            if (uniqueAppName == null)
            {
                return -1;
            }
            var dataTable = new DataTable();
            var command = dbConnection.CreateCommand();
            // Selects only the Id column, so an untyped DataTable is enough here.
            string queryString = string.Format("SELECT {0} FROM {1} ", _idColumnName, tableName) +
                                queryBuilder.CreateEqualsConditionWithParameter(_uniqueAppNameColumnName) + ";";
            CreateParameter(command, uniqueAppName, "@" + _uniqueAppNameColumnName);
            command.CommandText = queryString;

            using (var adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(dataTable);
                // Returns the Id of the first row the database yields. Any further matches are
                // ignored, and with no rows the loop is skipped and -1 is returned. The (int) cast
                // needs the column to come back as a 32-bit integer.
                foreach (DataRow row in dataTable.Rows)
                {
                    return (int)row[_idColumnName];
                }
            }
            return -1;
        }

        /// <summary>
        /// Passes no condition and no ordering, so all rows come back in whatever order the
        /// database returns them.
        /// </summary>
        public List<SmartphoneApp> GetSmartphoneAppList(DbConnection dbConnection)
        {
            var command = dbConnection.CreateCommand();
            var dataTable = GetSmartphoneAppsDataTable(null, null, command);
            return CreateSmartphoneAppList(dataTable);
        }

        /// <summary>
        /// Opens its own connection rather than taking the caller's. It adds the password column
        /// using the definition from the older DataSetAse_3_8_1 schema, not from the current
        /// DataSetEAS.
        /// </summary>
        public bool UpgradeTableTo3_3_0_0()
        {
            try
            {
                using (var connection = CreateNewConnection(true))
                {
                    var command = connection.CreateCommand();
                    var dataTable = new DataSetAse_3_8_1.SmartphoneAppsDataTable();
                    string column = queryBuilder.CreateColumn(dataTable.IphonePasswordColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                    command.ExecuteNonQuery();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Converts the certificate column from holding a file path to holding the certificate
        /// bytes, and fills a new certificate-name column. It uses its own connection.
        /// </summary>
        public bool UpgradeTableTo3_9_0_0()
        {
            try
            {
                bool columnExists = false;
                using (var connection = CreateNewConnection(true))
                {
                    DataTable dt = new DataTable();
                    var command = connection.CreateCommand();
                    // Id, certificate path and password are read into memory first, because the
                    // certificate column is dropped further down and its old values would then be
                    // gone.
                    command.CommandText = String.Format(
                        "SELECT {0},{1},{2} FROM {3};",
                        _idColumnName,
                        _iPhoneCertificateColumnName,
                        _iPhonePasswordColumnName,
                        tableName);
                    using (var adapter = CreateDataAdapter())
                    {
                        adapter.SelectCommand = command;
                        adapter.Fill(dt);
                    }


                    try
                    {
                        // Looks up the certificate-name column in the provider's COLUMNS schema so
                        // that a second ADD is not attempted. If the lookup throws, the error is
                        // logged and the column is treated as absent.
                        if (connection.GetSchema("COLUMNS").Select("TABLE_NAME='" + tableName + "' AND COLUMN_NAME='" + _iPhoneCertificateNameColumnName + "'").Length > 0)
                            columnExists = true;
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }

                    command = connection.CreateCommand();
                    var dataTable = new DataSetEAS.SmartphoneAppsDataTable();
                    if (!columnExists)
                    {
                        string column = queryBuilder.CreateColumn(dataTable.IphoneCertificateNameColumn);
                        command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                        command.ExecuteNonQuery();
                    }

                    command = connection.CreateCommand();
                    // The old certificate column is dropped and added again with the definition
                    // from the current dataset, which is why the later UPDATE binds it as Binary.
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, _iPhoneCertificateColumnName, AlterTableType.Drop);
                    command.ExecuteNonQuery();

                    string column0 = queryBuilder.CreateColumn(dataTable.IphoneCertificateColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column0, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    // Each row is migrated in its own try, so a missing file or a bad password is
                    // logged and skips only that row. The method still returns true. Rows with a
                    // null or empty path keep a null certificate.
                    foreach (DataRow row in dt.Rows)
                    {
                        try
                        {
                            var id = (int)row[_idColumnName];
                            var certificatePath = row.IsNull(_iPhoneCertificateColumnName) ? null : (string)row[_iPhoneCertificateColumnName];
                            var nativePassword = row.IsNull(_iPhonePasswordColumnName) ? null : (string)row[_iPhonePasswordColumnName];
                            if (!string.IsNullOrEmpty(certificatePath))
                            {
                                var encr = new EncryptionClass();
                                // The stored password is passed through
                                // EncryptionClass.DecryptString before use, and an empty result
                                // leads to the certificate being loaded without a password.
                                nativePassword = encr.DecryptString(nativePassword);
                                var byteArray = File.ReadAllBytes(certificatePath);
                                // The certificate is loaded only to read its FriendlyName, which
                                // becomes the certificate name. The raw file bytes, not the parsed
                                // certificate, are what get stored.
                                var popper = !string.IsNullOrEmpty(nativePassword)
                                    ? new X509Certificate2(byteArray, nativePassword)
                                    : new X509Certificate2(byteArray);
                                var certificateFriendlyName = popper.FriendlyName;

                                command = connection.CreateCommand();
                                command.CommandText =
                                    String.Format(
                                        "UPDATE {0} SET {1}=@{1}, {2}=@{2} WHERE {3}=@{3};",
                                        tableName,
                                        _iPhoneCertificateColumnName,
                                        _iPhoneCertificateNameColumnName,
                                        _idColumnName);
                                CreateParameter(command, byteArray, _iPhoneCertificateColumnName, System.Data.DbType.Binary);
                                CreateParameter(command, certificateFriendlyName, _iPhoneCertificateNameColumnName);
                                CreateParameter(command, id, _idColumnName);
                                command.ExecuteNonQuery();
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.LogException(ex);
                        }

                    }

                    return true;
                }

            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Adds the two GIS flag columns plus three more columns that have no field in the current
        /// dataset. It then sets all three flags to true on every existing row. It uses its own
        /// connection.
        /// </summary>
        public bool UpgradeTableTo3_10_0_0()
        {
            try
            {
                using (var connection = CreateNewConnection(true))
                {

                    var dataTable = new DataSetEAS.SmartphoneAppsDataTable();
                    var command = connection.CreateCommand();
                    string column0 = queryBuilder.CreateColumn(dataTable.GisEnabledAndroidColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column0, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    command = connection.CreateCommand();
                    string column1 = queryBuilder.CreateColumn(dataTable.GisEnabledIOSColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column1, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    command = connection.CreateCommand();
                    // The Windows flag column reuses the iOS flag's generated definition with only
                    // the name swapped. For example, a definition beginning with the iOS column
                    // name followed by a boolean type becomes the same type under
                    // "GisEnabledWindows".
                    string column = column1.Replace(_gisEnabledIosColumnName, "GisEnabledWindows");
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    column = queryBuilder.CreateColumn(dataTable.AndroidApiKeyColumn);
                    command = connection.CreateCommand();
                    // WindowsPackageSID takes the type of the Android API key column by rewriting
                    // that column's definition string.
                    column = column.Replace(_androidApiKeyColumnName, "WindowsPackageSID");
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    command = connection.CreateCommand();
                    // Derived from the WindowsPackageSID definition just built, so the third extra
                    // column also has the Android API key column's type.
                    column = column.Replace("WindowsPackageSID", "WindowsCrypticKey");
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    command = connection.CreateCommand();
                    // The UPDATE has no WHERE clause, so every row gets true for all three flags.
                    // This also matches the true default that CreateSmartphoneApp applies when the
                    // columns are null.
                    command.CommandText = String.Format(
                        "UPDATE {0} SET {1}=@{1}, {2}=@{2}, {3}=@{3};",
                        tableName, _gisEnabledAndroidColumnName, _gisEnabledIosColumnName, "GisEnabledWindows");

                    CreateParameter(command, true, _gisEnabledAndroidColumnName);
                    CreateParameter(command, true, _gisEnabledIosColumnName);
                    CreateParameter(command, true, "GisEnabledWindows");
                    command.ExecuteNonQuery();

                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Runs on the caller's connection. It adds the topic and production columns, then
        /// backfills them for apps that already have a certificate name.
        /// </summary>
        public bool UpgradeTableTo3_14_0_0(DbConnection dbConnection)
        {
            try
            {
                var dataTable = new DataSetEAS.SmartphoneAppsDataTable();
                var command = dbConnection.CreateCommand();
                string column1 = queryBuilder.CreateColumn(dataTable.IphoneTopicColumn);
                command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column1, AlterTableType.Add);
                command.ExecuteNonQuery();

                command = dbConnection.CreateCommand();
                string column2 = queryBuilder.CreateColumn(dataTable.IphoneIsProductionColumn);
                command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column2, AlterTableType.Add);
                command.ExecuteNonQuery();

                // GetSmartphoneAppList runs after both ALTERs because it selects through the typed
                // table, which expects the columns just added.
                foreach (var smartphone in GetSmartphoneAppList(dbConnection))
                {
                    if (!String.IsNullOrWhiteSpace(smartphone.IPhoneCertificateName))
                    {
                        // The topic is the certificate name with the literal prefix removed. For
                        // example, a name of that prefix followed by com.example.app gives the
                        // topic com.example.app. Production is set to true for every app that is
                        // backfilled.
                        smartphone.IPhoneTopic = smartphone.IPhoneCertificateName.Replace("Apple Push Services: ", "");
                        smartphone.IPhoneIsProduction = true;
                        command = dbConnection.CreateCommand();
                        var condition = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName);
                        // This update lists eleven columns and leaves out UseFCM, UseFcmIos,
                        // Payload and FirebaseConfig. Those columns are only added by later
                        // upgrades, so they do not exist yet at this step.
                        var queryString = queryBuilder.CreateUpdateQueryWithParameters(tableName,
                            new string[]
                            {
                    _nameColumnName,
                    _aliasColumnName,
                    _iPhoneCertificateColumnName,
                    _iPhoneCertificateNameColumnName,
                    _iPhonePasswordColumnName,
                    _iPhoneIsProductionColumnName,
                    _iPhoneTopicColumnName,
                    _androidApiKeyColumnName,
                    _uniqueAppNameColumnName,
                    _gisEnabledAndroidColumnName,
                    _gisEnabledIosColumnName,
                            },
                            condition);
                        command.CommandText = queryString;
                        CreateParameter(command, smartphone.Name, "@" + _nameColumnName);
                        CreateParameter(command, smartphone.Alias, "@" + _aliasColumnName);
                        CreateParameter(command, smartphone.IPhoneCertificate, "@" + _iPhoneCertificateColumnName, System.Data.DbType.Binary);
                        CreateParameter(command, smartphone.IPhoneCertificateName, "@" + _iPhoneCertificateNameColumnName);
                        CreateParameter(command, smartphone.IPhonePassword, "@" + _iPhonePasswordColumnName);
                        CreateParameter(command, smartphone.IPhoneIsProduction, "@" + _iPhoneIsProductionColumnName);
                        CreateParameter(command, smartphone.IPhoneTopic, "@" + _iPhoneTopicColumnName);
                        CreateParameter(command, smartphone.AndroidApiKey, "@" + _androidApiKeyColumnName);
                        CreateParameter(command, smartphone.UniqueAppName, "@" + _uniqueAppNameColumnName);
                        CreateParameter(command, smartphone.GisEnabledAndroid, "@" + _gisEnabledAndroidColumnName);
                        CreateParameter(command, smartphone.GisEnabledIos, "@" + _gisEnabledIosColumnName);
                        CreateParameter(command, smartphone.Id, "@" + _idColumnName);

                        command.ExecuteNonQuery();
                    }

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
        /// Adds the column behind UseFCMLegacy. Existing rows are left null there, which
        /// CreateSmartphoneApp reads as false.
        /// </summary>
        public bool UpgradeTableTo3_16_0_0(DbConnection dbConnection)
        {
            try
            {
                var dataTable = new DataSetEAS.SmartphoneAppsDataTable();
                var command = dbConnection.CreateCommand();
                string column = queryBuilder.CreateColumn(dataTable.UseFCMColumn);
                command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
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
        /// Two ALTERs share one command by replacing its text between executions. If the first
        /// ALTER throws, the payload column is never added and false is returned.
        /// </summary>
        public bool UpgradeTableTo3_23_0_0(DbConnection dbConnection)
        {
            try
            {
                var dataTable = new DataSetEAS.SmartphoneAppsDataTable();
                var command = dbConnection.CreateCommand();
                string column = queryBuilder.CreateColumn(dataTable.UseFcmIosColumn);
                command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                command.ExecuteNonQuery();
                column = queryBuilder.CreateColumn(dataTable.PayloadColumn);
                command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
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
        /// Adds the Firebase configuration column on the caller's connection and does not backfill
        /// existing rows.
        /// </summary>
        public bool UpgradeTableTo3_26_0_0(DbConnection dbConnection)
        {
            try
            {
                var dataTable = new DataSetEAS.SmartphoneAppsDataTable();
                var command = dbConnection.CreateCommand();
                string column = queryBuilder.CreateColumn(dataTable.FirebaseConfigColumn);
                command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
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
        /// Drops the three columns that UpgradeTableTo3_10_0_0 added under literal names, each with
        /// its own command. A failure part-way leaves the earlier drops in place and returns false.
        /// </summary>
        public bool UpgradeTableTo3_27_0_0(DbConnection dbConnection)
        {
            try
            {
                var dataTable = new DataSetEAS.SmartphoneAppsDataTable();
                var command = dbConnection.CreateCommand();
                command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, "WindowsPackageSID", AlterTableType.Drop);
                command.ExecuteNonQuery();
                command = dbConnection.CreateCommand();
                command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, "WindowsCrypticKey", AlterTableType.Drop);
                command.ExecuteNonQuery();
                command = dbConnection.CreateCommand();
                command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, "GisEnabledWindows", AlterTableType.Drop);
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
        /// Every read goes through here, and the command's text is overwritten with a SELECT built
        /// from condition and orderBy. Any parameters the caller already bound for that condition
        /// stay on the command.
        /// </summary>
        private DataSetEAS.SmartphoneAppsDataTable GetSmartphoneAppsDataTable(string condition, string orderBy,  DbCommand command)
        {
            var dataTable = new DataSetEAS.SmartphoneAppsDataTable();
            var dataSet = new DataSet("dataSet");
            // The typed table is placed in a DataSet only so EnforceConstraints can be turned off.
            // With it off, rows that break the dataset's declared constraints, such as nulls in
            // non-null columns, can still be loaded by Fill.
            dataSet.Tables.Add(dataTable);
            dataSet.EnforceConstraints = false;
            // The null first argument is passed where the select builder takes its column
            // selection, and the typed table receives whatever columns that produces.
            string queryString = queryBuilder.CreateSelectQuery(null, tableName, condition, orderBy);
            command.CommandText = queryString;
            using (var adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(dataTable);
            }
            return dataTable;
        }

        private List<SmartphoneApp> CreateSmartphoneAppList(DataSetEAS.SmartphoneAppsDataTable table)
        {
            List<SmartphoneApp> list = new List<SmartphoneApp>();
            // A null or empty table yields an empty list, never null.
            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                foreach (DataSetEAS.SmartphoneAppsRow row in table.Rows)
                {
                    SmartphoneApp smartphone = CreateSmartphoneApp(row);
                    // Rows that CreateSmartphoneApp returns as null are skipped, so the list can
                    // be shorter than the row count.
                    if (smartphone != null)
                    {
                        list.Add(smartphone);
                    }
                }
            }
            return list;
        }
        private SmartphoneApp CreateSmartphoneApp(DataSetEAS.SmartphoneAppsRow row)
        {
            // A null Alias becomes a null int? instead of being read through the typed accessor.
            int? alias = row.IsNull(_aliasColumnName) ? (int?)null : row.Alias;
            // Null GIS flags default to true, the same value UpgradeTableTo3_10_0_0 writes into
            // existing rows.
            bool gisEnabledAndroid = true;
            if (!row.IsGisEnabledAndroidNull())
            {
                gisEnabledAndroid = row.GisEnabledAndroid;
            }
            bool gisEnabledIos = true;
            if (!row.IsGisEnabledIOSNull())
            {
                gisEnabledIos = row.GisEnabledIOS;
            }
            // A null production flag defaults to true, matching the value UpgradeTableTo3_14_0_0
            // sets when it backfills.
            bool iphoneIsProduction = true;
            if (!row.IsIphoneIsProductionNull())
                iphoneIsProduction = row.IphoneIsProduction;
            // Both push flags default to false when null, which covers rows created before their
            // columns were added.
            bool useFCM = false;
            if (!row.IsUseFCMNull())
                useFCM = row.UseFCM;
            bool useFCMiOS = false;
            if (!row.IsUseFcmIosNull())
                useFCMiOS = row.UseFcmIos;
            string payload = null;
            if (!row.IsPayloadNull())
                payload = row.Payload;
            // The constructor takes useFCMiOS as its fourth argument, between the name and the
            // certificate, so argument order does not follow the column order used for writes. The
            // certificate, password, topic, API key, unique name and Firebase configuration are
            // read through the typed accessors without a null check here.
            return new SmartphoneApp(row.Id, alias, row.SmartphoneAppName, useFCMiOS, row.IphoneCertificate, row.IphoneCertificateName, row.IphonePassword, row.IphoneTopic, iphoneIsProduction, row.AndroidApiKey, useFCM, row.UniqueAppName, gisEnabledAndroid, gisEnabledIos, payload, row.FirebaseConfig);
        }
    }
}
