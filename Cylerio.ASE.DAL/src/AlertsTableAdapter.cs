/*
 * Stores, reads and migrates alert records in the Alerts table, converting between typed
 * DataSetEAS rows and AlertMessageBase objects. The constructor caches every column name from a
 * typed AlertsDataTable so that all generated and hand-written SQL uses the same names, and every
 * parameter is named "@" plus its column. Each read goes through CreateAlert, which parses the
 * stored XmlSource to choose the concrete message type and then attaches status, times and
 * per-output counts. The counts live as one serialized CountOfOutputsCollection in the
 * NumberOfDevices column, and UpdateCountsQuery changes them with a locked read-modify-write
 * inside a transaction. The UpgradeTableTo methods must run in version order, because later ones
 * read and drop columns that earlier ones add.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Xml;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Alerts.Output;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DAL.TableAdapters
{
    /// <summary>
    /// Table adapter for the Alerts table, built on the inherited queryBuilder, tableName,
    /// connection helpers and CreateParameter. Most public methods open their own connection.
    /// UpdateQueryTotalsAndGisInformation, GetAlertByMessageId and the last two upgrade methods
    /// instead run on a connection, and optionally a transaction, that the caller supplies and
    /// still owns.
    /// </summary>
    public class AlertsTableAdapter : DataTableAdapter<DataSetEAS.AlertsDataTable>
    {
        /// <summary>
        /// Column names of the current schema, read once in the constructor from the typed table so
        /// they cannot drift from the DataSetEAS definition.
        /// </summary>
        private readonly string _xmlSourceColumnName;
        private readonly string _dateTimeStopColumnName;
        private readonly string _dateTimeStartColumnName;
        private readonly string _idColumnName;
        private readonly string _statusColumnName;
        private readonly string _domainIdColumnName;
        private readonly string _messageIdColumnName;
        private readonly string _programColumnName;
        private readonly string _outputSmsColumnName;
        private readonly string _outputEmailColumnName;
        private readonly string _outputSmartphoneColumnName;
        private readonly string _gisInformationColumnName;
        private readonly string _smsAccountIdColumnName;
        private readonly string _smsAccountFromColumnName;
        private readonly string _numberOfDevicesColumnName;
        /// <summary>
        /// Smartphone count columns exist only between UpgradeTableTo3_1_0_0, which adds them, and
        /// UpgradeTableTo3_8_0_0, which copies them into the iPhone columns and drops them. That is
        /// why they are literal strings and not typed-table lookups.
        /// </summary>
        private const string NumberOfSendSmartphonesColumnName = "NumberOfSendSmartphones";
        private const string NumberOfErrorSmartphonesColumnName = "NumberOfErrorSmartphones";
        private const string NumberOfTotalSmartphonesColumnName = "NumberOfTotalSmartphones";

        /// <summary>
        /// Prefixes that are joined with an output tag to rebuild the names of the older per-output
        /// count columns. For example, NumberOfSendTag + EmailsTag gives "NumberOfSendEmails".
        /// </summary>
        private const string NumberOfSendTag = "NumberOfSend";
        private const string NumberOfErrorTag = "NumberOfError";
        private const string NumberOfTotalTag = "NumberOfTotal";

        /// <summary>
        /// Output-family suffixes for those per-output columns. FillOutputs and DropColumns combine
        /// them with the three prefixes above.
        /// </summary>
        private const string EmailsTag = "Emails";
        private const string SmsesTag = "Smses";
        private const string IphonesTag = "Iphones";
        private const string AndroidsTag = "Androids";
        private const string SocialMediaTag = "SocialMedia";

        /// <summary>
        /// The per-family count column names below are used only by the upgrade methods. The
        /// current schema keeps all counts serialized in NumberOfDevices instead.
        /// </summary>
        private const string NumberOfSendSmsesColumnName = "NumberOfSendSmses";
        private const string NumberOfErrorSmsesColumnName = "NumberOfErrorSmses";
        private const string NumberOfTotalSmsesColumnName = "NumberOfTotalSmses";

        private const string NumberOfSendSocialMediaColumnName = "NumberOfSendSocialMedia";
        private const string NumberOfErrorSocialMediaColumnName = "NumberOfErrorSocialMedia";
        private const string NumberOfTotalSocialMediaColumnName = "NumberOfTotalSocialMedia";

        private const string NumberOfSendIphonesColumnName = "NumberOfSendIphones";
        private const string NumberOfErrorIphonesColumnName = "NumberOfErrorIphones";
        private const string NumberOfTotalIphonesColumnName = "NumberOfTotalIphones";

        private const string NumberOfSendAndroidsColumnName = "NumberOfSendAndroids";
        private const string NumberOfErrorAndroidsColumnName = "NumberOfErrorAndroids";
        private const string NumberOfTotalAndroidsColumnName = "NumberOfTotalAndroids";

        /// <summary>
        /// Windows Phone and Windows App columns are added in UpgradeTableTo3_8_0_0.
        /// UpgradeTableTo3_11_0_0 drops them through the literal suffixes "WindowsPhones" and
        /// "WindowsApps" without reading their values.
        /// </summary>
        private const string NumberOfSendWindowsPhonesColumnName = "NumberOfSendWindowsPhones";
        private const string NumberOfErrorWindowsPhonesColumnName = "NumberOfErrorWindowsPhones";
        private const string NumberOfTotalWindowsPhonesColumnName = "NumberOfTotalWindowsPhones";

        private const string NumberOfSendWindowsAppsColumnName = "NumberOfSendWindowsApps";
        private const string NumberOfErrorWindowsAppsColumnName = "NumberOfErrorWindowsApps";
        private const string NumberOfTotalWindowsAppsColumnName = "NumberOfTotalWindowsApps";

        /// <summary>
        /// The databaseType is passed to the base class and is later checked here to choose
        /// MsSql-specific constraint names and column alterations.
        /// </summary>
        public AlertsTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            // This typed table is created only to read its column names and is not used after the
            // constructor.
            var alertsDataTable = new DataSetEAS.AlertsDataTable();
            _dateTimeStartColumnName = alertsDataTable.Date_Time_StartColumn.ColumnName;
            _dateTimeStopColumnName = alertsDataTable.Date_Time_StopColumn.ColumnName;
            _idColumnName = alertsDataTable.IdColumn.ColumnName;
            _statusColumnName = alertsDataTable.StatusColumn.ColumnName;
            _xmlSourceColumnName = alertsDataTable.XmlSourceColumn.ColumnName;
            _domainIdColumnName = alertsDataTable.DomainIdColumn.ColumnName;
            _messageIdColumnName = alertsDataTable.MessageIdColumn.ColumnName;
            _programColumnName = alertsDataTable.ProgramColumn.ColumnName;
            _outputSmsColumnName = alertsDataTable.OutputSmsColumn.ColumnName;
            _outputEmailColumnName = alertsDataTable.OutputEmailColumn.ColumnName;
            _outputSmartphoneColumnName = alertsDataTable.OutputSmartphoneColumn.ColumnName;
            _gisInformationColumnName = alertsDataTable.GisInformationColumn.ColumnName;
            _smsAccountIdColumnName = alertsDataTable.SmsAccountIdColumn.ColumnName;
            _smsAccountFromColumnName = alertsDataTable.SmsAccountFromColumn.ColumnName;
            _numberOfDevicesColumnName = alertsDataTable.NumberOfDevicesColumn.ColumnName;
            // Sets the inherited KeepConnectionOpen flag for every instance of this adapter.
            KeepConnectionOpen = true;
        }

        /// <summary>
        /// Inserts a new alert row and returns the generated Id from InsertAndReturnId. The insert
        /// leaves out Id, Date_Time_Stop and NumberOfDevices, so the stop time and the serialized
        /// counts stay unset until UpdateQuery or UpdateQueryTotalsAndGisInformation writes them.
        /// </summary>
        public int? InsertAndReturnIdQuery(AlertMessageBase alertMessageBase)
        {
            // Only AS and MS alerts may be stored; any other program throws before a
            // connection is opened.
            if (alertMessageBase.Program != ProgramType.AS && alertMessageBase.Program != ProgramType.MS)
            {
                throw new ArgumentException(alertMessageBase.Program + " is not valid.");
            }

            // Twelve columns are listed, and each must have a matching "@"+column parameter below.
            // Adding a column means adding it both to this list and to the parameter calls.
            using (var connection = CreateNewConnection(true))
            {
                var command = connection.CreateCommand();
                command.CommandText = queryBuilder.CreateInsertQueryWithParameters(tableName,
                    _messageIdColumnName,
                    _statusColumnName,
                    _dateTimeStartColumnName,
                    _xmlSourceColumnName,
                    _domainIdColumnName,
                    _programColumnName,
                    _outputSmsColumnName,
                    _outputEmailColumnName,
                    _outputSmartphoneColumnName,
                    _gisInformationColumnName,
                    _smsAccountIdColumnName,
                    _smsAccountFromColumnName);
                CreateParameter(command, alertMessageBase.MessageId, "@" + _messageIdColumnName);
                CreateParameter(command, AlertMessageBase.GetStatusString(alertMessageBase.AlertInfo.Status), "@" + _statusColumnName);
                // The start time is stored through DatabaseManager.DateTimeInSeconds, the same
                // form that UpgradeTableTo3_1_0_0 converts older string dates into.
                CreateParameter(command, DatabaseManager.DateTimeInSeconds(alertMessageBase.AlertInfo.DateTimeStart), "@" + _dateTimeStartColumnName);
                CreateParameter(command, alertMessageBase.XmlSource, "@" + _xmlSourceColumnName);
                CreateParameter(command, alertMessageBase.DomainId, "@" + _domainIdColumnName);
                // A null program string becomes an empty string. Unlike most other text values
                // here, the program is never sent as null.
                CreateParameter(command, ProgramTypeConvertor.ToString(alertMessageBase.Program) ?? "", "@" + _programColumnName);
                CreateParameter(command, alertMessageBase.OutputSms, "@" + _outputSmsColumnName);
                CreateParameter(command, alertMessageBase.OutputEmail, "@" + _outputEmailColumnName);
                CreateParameter(command, alertMessageBase.OutputSmartphone, "@" + _outputSmartphoneColumnName);
                CreateParameter(command, alertMessageBase.GisItemXml, "@" + _gisInformationColumnName);
                CreateParameter(command, alertMessageBase.SmsAccountId, "@" + _smsAccountIdColumnName);
                CreateParameter(command, alertMessageBase.SmsAccountFrom, "@" + _smsAccountFromColumnName);
                return InsertAndReturnId(command, connection);
            }
        }

        /// <summary>
        /// Opens a private connection and runs the full update with no transaction. It returns the
        /// number of affected rows, which is 0 when no row has the object's Id.
        /// </summary>
        public int UpdateQuery(AlertMessageBase alertMessageBase)
        {
            using (var dbConnection = CreateNewConnection(true))
            {
                return UpdateQuery_(alertMessageBase, dbConnection, null);
            }
        }

        /// <summary>
        /// Overwrites status, stop time, the three output texts, GIS information and the serialized
        /// counts of the row whose Id equals alertMessageBase.Id. Null status and output strings
        /// are stored as empty strings, while GisItemXml is passed as it is. When a transaction is
        /// given, the command is enlisted in it, and the caller must pass the connection that the
        /// transaction belongs to.
        /// </summary>
        private int UpdateQuery_(AlertMessageBase alertMessageBase, DbConnection dbConnection, DbTransaction transaction)
        {
            var command = dbConnection.CreateCommand();
            if (transaction != null)
            {
                command.Transaction = transaction;
            }
            // The WHERE clause comes from the query builder. Its parameter is added last, after
            // the SET values.
            var whereCondition = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName);

            command.CommandText = queryBuilder.CreateUpdateQueryWithParameters(tableName,
                new[]
                    {
                        _statusColumnName,
                        _dateTimeStopColumnName,
                        _outputEmailColumnName,
                        _outputSmsColumnName,
                        _outputSmartphoneColumnName,
                        _gisInformationColumnName,
                        _numberOfDevicesColumnName
                    },
                whereCondition);
            CreateParameter(command, AlertMessageBase.GetStatusString(alertMessageBase.AlertInfo.Status) ?? "", "@" + _statusColumnName);
            CreateParameter(command, DatabaseManager.DateTimeInSeconds(alertMessageBase.AlertInfo.DateTimeStop), "@" + _dateTimeStopColumnName);
            CreateParameter(command, alertMessageBase.OutputEmail ?? "", "@" + _outputEmailColumnName);
            CreateParameter(command, alertMessageBase.OutputSms ?? "", "@" + _outputSmsColumnName);
            CreateParameter(command, alertMessageBase.OutputSmartphone ?? "", "@" + _outputSmartphoneColumnName);
            CreateParameter(command, alertMessageBase.GisItemXml, "@" + _gisInformationColumnName);
            // The whole counts collection from the in-memory object replaces the stored value. Any
            // counts that UpdateCountsQuery added to the row after this object was read are
            // replaced by the object's values.
            CreateParameter(command, alertMessageBase.AlertInfo.AllOutputs.SerializeAllOutputs(), "@" + _numberOfDevicesColumnName);
            CreateParameter(command, alertMessageBase.Id, "@" + _idColumnName);
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// A narrower update of only GIS information and serialized counts on the caller's
        /// connection and optional transaction. The connection is not disposed here, so the caller
        /// decides when to commit and close.
        /// </summary>
        public int UpdateQueryTotalsAndGisInformation(AlertMessageBase alertMessageBase,
            DbConnection dbConnection, DbTransaction transaction)
        {
            var command = dbConnection.CreateCommand();
            if (transaction != null)
            {
                command.Transaction = transaction;
            }
            var whereCondition = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName);

            command.CommandText = queryBuilder.CreateUpdateQueryWithParameters(tableName,
                new[]
                    {
                        _gisInformationColumnName,
                        _numberOfDevicesColumnName
                    },
                whereCondition);
            CreateParameter(command, alertMessageBase.GisItemXml, "@" + _gisInformationColumnName);
            CreateParameter(command, alertMessageBase.AlertInfo.AllOutputs.SerializeAllOutputs(), "@" + _numberOfDevicesColumnName);
            CreateParameter(command, alertMessageBase.Id, "@" + _idColumnName);
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Adds numberOfSendItems and numberOfFailedItems to the stored counts of one output type
        /// and leaves Total unchanged. For example, stored Sms counts of Send 10 and Failed 2,
        /// called with 5 and 1, become Send 15 and Failed 3. It returns the affected row count, or
        /// -1 if the output type has no entry or if any step throws.
        /// </summary>
        public int UpdateCountsQuery(int numberOfSendItems, int numberOfFailedItems, int alertId, OutputType outputType)
        {
            using (var dbConnection = CreateNewConnection(true))
            {
                // The lock-taking update, the read and the write-back all run in one ReadCommitted
                // transaction on one connection. The increments are only protected against
                // concurrent callers if all three steps stay inside it.
                using (var transaction = dbConnection.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    try
                    {
                        var command = dbConnection.CreateCommand();
                        command.Transaction = transaction;
                        // A no-op update takes the row's write lock first, so concurrent callers
                        // wait here and then read the committed counts.
                        command.CommandText = string.Format("UPDATE {0} SET {1} = {1} WHERE {2} = @{2};", tableName, _numberOfDevicesColumnName, _idColumnName);
                        CreateParameter(command, alertId, "@" + _idColumnName);
                        command.ExecuteNonQuery();

                        command = dbConnection.CreateCommand();
                        command.Transaction = transaction;
                        // A fresh command is needed for each statement. Each command is enlisted
                        // in the same transaction and gets its own id parameter.
                        var cmdText = string.Format("SELECT {0} FROM {1} WHERE {2} = @{2};", _numberOfDevicesColumnName, tableName, _idColumnName);
                        command.CommandText = cmdText;
                        CreateParameter(command, alertId, "@" + _idColumnName);
                        var dataTable = new DataTable();
                        using (var dataAdapter = CreateDataAdapter())
                        {
                            dataAdapter.SelectCommand = command;
                            dataAdapter.Fill(dataTable);
                        }

                        // If no row matches alertId, serializedCountOfOutputs stays null and null
                        // is what DeserializeAllOutputs receives.
                        string serializedCountOfOutputs = null;
                        if (dataTable.Rows != null && dataTable.Rows.Count > 0)
                        {
                            foreach (
                                DataRow row in dataTable.Rows)
                            {
                                // The value is cast directly to string. A NULL NumberOfDevices
                                // value (DBNull) throws here, and the catch below rolls back and
                                // the method returns -1. Only the first row is used.
                                serializedCountOfOutputs = (string) row[_numberOfDevicesColumnName];
                                break;
                            }
                        }
                        var countOfOutputsCollection = CountOfOutputsCollection.DeserializeAllOutputs(serializedCountOfOutputs);
                        // countOfOutputs is a reference into countOfOutputsCollection, so changing
                        // it below changes what SerializeAllOutputs writes back.
                        var countOfOutputs = countOfOutputsCollection.GetCountOfOutputs(outputType);
                        if (countOfOutputs == null)
                        {
                            // Should not be able to happen. 
                            return -1;
                        }
                        // Send and Failed are changed by plain integer addition. Negative
                        // arguments therefore lower the stored counts.
                        countOfOutputs.Failed += numberOfFailedItems;
                        countOfOutputs.Send += numberOfSendItems;
                        
                        command = dbConnection.CreateCommand();
                        command.Transaction = transaction;
                        cmdText = string.Format("UPDATE {0} SET {1} = @{1}", tableName, _numberOfDevicesColumnName);
                        var whereCondition = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName);
                        // The WHERE text from the query builder is added to the SET clause by
                        // hand, so its parameter must still be named "@" plus the Id column.
                        command.CommandText = cmdText + " " + whereCondition + ";";
                        CreateParameter(command, countOfOutputsCollection.SerializeAllOutputs(), "@" + _numberOfDevicesColumnName);
                        CreateParameter(command, alertId, "@" + _idColumnName);

                        var result = command.ExecuteNonQuery();
                        // The commit happens only after the write-back succeeds, which also
                        // releases the row lock taken by the first update.
                        transaction.Commit();
                        return result;
                    } catch (Exception exception)
                    {
                        // A rollback also undoes the no-op locking update. The exception is logged
                        // and not rethrown, so the caller sees only -1.
                        transaction.Rollback();
                        Logger.LogException(exception);
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Sets status and stop time only when the stored status differs from the new one. A second
        /// call with the same status updates 0 rows and keeps the first stop time. For example,
        /// marking a Completed alert as Completed again does not move its stop time.
        /// </summary>
        public int UpdateStatusAndTimeStopQuery(AlertMessageBase alertMessageBase)
        {
            using (var dbConnection = CreateNewConnection(true))
            {
                var command = dbConnection.CreateCommand();
                // @{1} appears twice in this text but is added as a parameter only once, and that
                // value serves both the SET and the NOT comparison.
                var cmdText = string.Format("UPDATE {0} SET {1} = @{1}, {2} = @{2} WHERE {3} = @{3} AND NOT {1} = @{1};",
                    tableName, _statusColumnName, _dateTimeStopColumnName, _idColumnName);
                command.CommandText = cmdText;
                CreateParameter(command, AlertMessageBase.GetStatusString(alertMessageBase.AlertInfo.Status) ?? "", "@" + _statusColumnName);
                CreateParameter(command, DatabaseManager.DateTimeInSeconds(alertMessageBase.AlertInfo.DateTimeStop), "@" + _dateTimeStopColumnName);
                CreateParameter(command, alertMessageBase.Id, "@" + _idColumnName);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Unlike UpdateStatusAndTimeStopQuery, this sets the status unconditionally and never
        /// touches the stop time. A null status string is stored as an empty string.
        /// </summary>
        public int UpdateStatus(AlertMessageBase alertMessageBase)
        {
            using (var dbConnection = CreateNewConnection(true))
            {
                var command = dbConnection.CreateCommand();
                var cmdText = string.Format("UPDATE {0} SET {1} = @{1} WHERE {2} = @{2};", tableName, _statusColumnName, _idColumnName);
                command.CommandText = cmdText;
                CreateParameter(command, AlertMessageBase.GetStatusString(alertMessageBase.AlertInfo.Status) ?? "", "@" + _statusColumnName);
                CreateParameter(command, alertMessageBase.Id, "@" + _idColumnName);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Wraps GetAlertByMessageId with a private connection and no transaction, and disposes the
        /// connection when done.
        /// </summary>
        public AlertMessageBase GetAlertByMessageId_(string messageId)
        {
            using (var dbConnection = CreateNewConnection(true))
            {
                return GetAlertByMessageId(messageId, dbConnection, null);
            }
        }

        /// <summary>
        /// Looks up one alert by its MessageId, which CreateTable protects with a unique
        /// constraint. It returns the alert built from the first row, or null when there is no row
        /// or when CreateAlert cannot build one.
        /// </summary>
        public AlertMessageBase GetAlertByMessageId(string messageId, DbConnection connection, DbTransaction transaction)
        {
            var alertsDataTable = new DataSetEAS.AlertsDataTable();

            var command = connection.CreateCommand();
            // A null transaction is assigned directly, so the command then runs outside any
            // transaction.
            command.Transaction = transaction;

            var whereCondition = queryBuilder.CreateEqualsConditionWithParameter(_messageIdColumnName);
            var query = queryBuilder.CreateSelectQuery(null, tableName, whereCondition);

            command.CommandText = query;

            // The parameter is built from the typed MessageId column, unlike the other lookups,
            // which pass the value and the "@" name directly.
            CreateParameters(command, new KeyValuePair<DataColumn, object>(alertsDataTable.MessageIdColumn, messageId));
            using (var dataAdapter = CreateDataAdapter())
            {
                dataAdapter.SelectCommand = command;
                dataAdapter.Fill(alertsDataTable);
            }
            if (alertsDataTable.Rows != null && alertsDataTable.Rows.Count > 0)
            {
                foreach (DataSetEAS.AlertsRow row in alertsDataTable.Rows)
                {
                    return CreateAlert(row);
                }
            }

            return null;
        }

        /// <summary>
        /// Looks up one alert by its numeric Id. The loop assigns each row it finds, so the last
        /// row wins. It returns null when nothing matches or when CreateAlert fails.
        /// </summary>
        public AlertMessageBase GetAlert(int id)
        {
            var alertsDataTable = new DataSetEAS.AlertsDataTable();
            AlertMessageBase alert = null;
            using (var dbConnection = CreateNewConnection(true))
            {
                var command = dbConnection.CreateCommand();
                var whereCondition = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName);
                var query = queryBuilder.CreateSelectQuery(null, tableName, whereCondition);
                command.CommandText = query;
                CreateParameter(command, id, "@" + _idColumnName);
                using (var dataAdapter = CreateDataAdapter())
                {
                    dataAdapter.SelectCommand = command;
                    dataAdapter.Fill(alertsDataTable);
                }
                if (alertsDataTable.Rows != null && alertsDataTable.Rows.Count > 0)
                {
                    foreach (DataSetEAS.AlertsRow row in alertsDataTable.Rows)
                    {
                        alert = CreateAlert(row);
                    }
                }
                
                return alert;
            }
        }

        /// <summary>
        /// Returns every alert whose status is not "Completed", which covers Running, Failed and
        /// unrecognized statuses. Under standard SQL comparison rules, a row with a NULL status is
        /// not returned. Rows that CreateAlert cannot turn into an alert are skipped, not added as
        /// nulls.
        /// </summary>
        public List<AlertMessageBase> GetIncompleteAlerts()
        {
            var alertsDataTable = new DataSetEAS.AlertsDataTable();
            var alerts = new List<AlertMessageBase>();
            using (var dbConnection = CreateNewConnection(true))
            {
                var command = dbConnection.CreateCommand();
                var cmdText = string.Format("SELECT * FROM {0} WHERE NOT {1}=@{1}", tableName, _statusColumnName);

                command.CommandText = cmdText;
                CreateParameter(command, "Completed", "@" + _statusColumnName);
                using (var dataAdapter = CreateDataAdapter())
                {
                    dataAdapter.SelectCommand = command;
                    dataAdapter.Fill(alertsDataTable);
                }
                if (alertsDataTable.Rows != null && alertsDataTable.Rows.Count > 0)
                {
                    foreach (DataSetEAS.AlertsRow row in alertsDataTable.Rows)
                    {
                        var alert = CreateAlert(row);
                        if (alert != null)
                        {
                            alerts.Add(alert);
                        }
                    }
                }
            }
            return alerts;
        }

        /// <summary>
        /// Returns the stored output text for the alert with the given MessageId, not the numeric
        /// Id. OutputType.Sms reads OutputSms, and every other type reads OutputEmail. It returns
        /// null when no row matches or when the value is NULL, because the "as string" cast turns
        /// DBNull into null.
        /// </summary>
        public string GetAlertOutput(string id, OutputType outputType)
        {
            var dataTable = new DataTable();

            using (var dbConnection = CreateNewConnection(true))
            {
                var command = dbConnection.CreateCommand();
                var whereCondition = queryBuilder.CreateEqualsConditionWithParameter(_messageIdColumnName);
                var column = outputType == OutputType.Sms ? _outputSmsColumnName : _outputEmailColumnName;

                var query = queryBuilder.CreateSelectQuery(new[]{column}, tableName, whereCondition);

                command.CommandText = query;

                // This typed table is created only to supply the MessageId column for the
                // parameter. The query result goes into the untyped dataTable.
                var dataRow = new DataSetEAS.AlertsDataTable();
                CreateParameters(command, new KeyValuePair<DataColumn, object>(dataRow.MessageIdColumn, id));
                using (var dataAdapter = CreateDataAdapter())
                {
                    dataAdapter.SelectCommand = command;
                    dataAdapter.Fill(dataTable);
                }

                foreach (DataRow row in dataTable.Rows)
                {
                    if (outputType == OutputType.Sms)
                    {
                        return row[_outputSmsColumnName] as string;
                    }
                    return row[_outputEmailColumnName] as string;
                }
            }
            return null;
        }

        /// <summary>
        /// Creates the Alerts table with a unique constraint on MessageId. On MsSql the constraint
        /// is named "uc_Alerts_" followed by the column name. Elsewhere extra stays null, and
        /// string concatenation treats it as empty, giving "uc_" followed by the column name.
        /// </summary>
        public override bool CreateTable(DbConnection dbConnection)
        {
            string extra = null;
            if (databaseType == DatabaseType.MsSql)
            {
                extra = "Alerts_";
            }

            var constraintName = "uc_" + extra + _messageIdColumnName;
            var uniqueConstraint = queryBuilder.CreateUniqueConstraintQuery(constraintName, _messageIdColumnName);
            return CreateTable(new []{uniqueConstraint}, dbConnection);
        }

        /// <summary>
        /// Rebuilds the table in the DataSetEAS_3_0_1 layout. It copies all rows into memory, drops
        /// the table, recreates it with the same unique-constraint naming as CreateTable, and
        /// reinserts each row. It returns false and logs the error if any step throws.
        /// </summary>
        public bool UpgradeTableTo3_0_1_0()
        {
            try
            {
                using (var dbConnection = CreateNewConnection(true))
                {
                    var command = dbConnection.CreateCommand();
                    var alertsDataTable = new DataTable();
                    // The select must finish before the drop below, because the rows are
                    // reinserted only from this in-memory copy.
                    var query = queryBuilder.CreateSelectQuery(null, tableName);
                    command.CommandText = query;
                    using (var dataAdapter = CreateDataAdapter())
                    {
                        dataAdapter.SelectCommand = command;
                        dataAdapter.Fill(alertsDataTable);
                    }
                    command = dbConnection.CreateCommand();
                    command.CommandText = queryBuilder.CreateDropTableQuery(tableName);
                    command.ExecuteNonQuery();
                    
                    string extra = null;
                    if (databaseType == DatabaseType.MsSql)
                    {
                        extra = "Alerts_";
                    }

                    var constraintName = "uc_" + extra + _messageIdColumnName;
                    var uniqueConstraint = queryBuilder.CreateUniqueConstraintQuery(constraintName, _messageIdColumnName);
                    var tableAlterator = new DataSetEAS_3_0_1.AlertsDataTable();
                    CreateTable(new[] {uniqueConstraint}, tableAlterator, dbConnection);

                    foreach (DataRow row in alertsDataTable.Rows)
                    {
                        var id = row[_idColumnName] as string;
                        var status = row[_statusColumnName] as string;
                        DateTime stop;
                        // The TryParse results are not checked. A value that is not an
                        // invariant-culture date string leaves the out variable at
                        // DateTime.MinValue, which is then inserted.
                        DateTime.TryParse(row[_dateTimeStopColumnName] as string, CultureInfo.InvariantCulture, DateTimeStyles.None, out stop);
                        DateTime start;
                        DateTime.TryParse(row[_dateTimeStartColumnName] as string, CultureInfo.InvariantCulture, DateTimeStyles.None, out start);
                        var xmlSource = row[_xmlSourceColumnName] as string;
                        // These counts are cast directly to int, so a NULL in any of them throws.
                        // The outer catch then logs the error and the method returns false.
                        var numberOfErrorEmails = (int)row["NumberOfErrorEmails"];
                        var numberOfErrorSmses = (int)row[NumberOfErrorSmsesColumnName];
                        var numberOfSendEmails = (int)row["NumberOfSendEmails"];
                        var numberOfSendSmses = (int)row[NumberOfSendSmsesColumnName];
                        var numberOfTotalEmails = (int)row["NumberOfTotalEmails"];
                        var numberOfTotalSmses = (int)row[NumberOfTotalSmsesColumnName];
                        // A NULL domain id becomes -1 in the rebuilt table.
                        var domainId = -1;
                        if (!row.IsNull(_domainIdColumnName))
                        {
                            domainId = (int) row[_domainIdColumnName];
                        }

                        command = dbConnection.CreateCommand();
                        command.CommandText = queryBuilder.CreateInsertQueryWithParameters(tableName,
                            _messageIdColumnName,
                            _statusColumnName,
                            _dateTimeStartColumnName,
                            _dateTimeStopColumnName,
                            _xmlSourceColumnName,
                            "NumberOfSendEmails",
                            "NumberOfErrorEmails",
                            "NumberOfTotalEmails",
                            NumberOfSendSmsesColumnName,
                            NumberOfErrorSmsesColumnName,
                            NumberOfTotalSmsesColumnName,
                            _domainIdColumnName,
                            _programColumnName);
                        CreateParameter(command, id, "@" + _messageIdColumnName);
                        CreateParameter(command, status, "@" + _statusColumnName);
                        CreateParameter(command, start, "@" + _dateTimeStartColumnName);
                        CreateParameter(command, stop, "@" + _dateTimeStopColumnName);
                        CreateParameter(command, xmlSource, "@" + _xmlSourceColumnName);
                        CreateParameter(command, numberOfSendEmails, "@NumberOfSendEmails");
                        CreateParameter(command, numberOfErrorEmails, "@NumberOfErrorEmails");
                        CreateParameter(command, numberOfTotalEmails, "@NumberOfTotalEmails");
                        CreateParameter(command, numberOfSendSmses, "@NumberOfSendSmses");
                        CreateParameter(command, numberOfErrorSmses, "@NumberOfErrorSmses");
                        CreateParameter(command, numberOfTotalSmses, "@NumberOfTotalSmses");
                        CreateParameter(command, domainId, "@" + _domainIdColumnName);
                        // Every copied row is marked with the program "AS".
                        CreateParameter(command, "AS", "@" + _programColumnName);
                        command.ExecuteNonQuery();
                    }
                }
                return true;
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            return false;
        }

        /// <summary>
        /// Reads the whole table into the 3.0.1 typed layout. On an error the exception is logged
        /// and the table is returned as filled so far, which may be empty.
        /// </summary>
        internal DataSetEAS_3_0_1.AlertsDataTable GetAlerts()
        {
            var result = new DataSetEAS_3_0_1.AlertsDataTable();
            try
            {
                using (var dbConnection = CreateNewConnection(true))
                {
                    var command = dbConnection.CreateCommand();
                    var query = queryBuilder.CreateSelectQuery(null, tableName, null);
                    command.CommandText = query;
                    using (var dataAdapter = CreateDataAdapter())
                    {
                        dataAdapter.SelectCommand = command;
                        dataAdapter.Fill(result);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            return result;
        }

        /// <summary>
        /// Changes both date columns to the current DataSetEAS definition by saving Id and the old
        /// date strings, dropping and re-adding the two columns, and writing back each value that
        /// parses. It then adds the smartphone count columns and four new text or id columns. It
        /// returns false if any schema step throws.
        /// </summary>
        public bool UpgradeTableTo3_1_0_0()
        {
            try
            {
                using (var dbConnection = CreateNewConnection(true))
                {
                    var command = dbConnection.CreateCommand();
                    var alertsDataTable = new DataSetEAS.AlertsDataTable();
                    var resultAlertsDataTable = new DataTable();
                    // Only Id and the two date columns are kept in memory, because the other
                    // columns are not changed by the drop and re-add.
                    var queryColumns = new[] {_idColumnName, _dateTimeStartColumnName, _dateTimeStopColumnName};
                    var query = queryBuilder.CreateSelectQuery(queryColumns, tableName);
                    command.CommandText = query;
                    using (var dataAdapter = CreateDataAdapter())
                    {
                        dataAdapter.SelectCommand = command;
                        dataAdapter.Fill(resultAlertsDataTable);
                    }
                    command = dbConnection.CreateCommand();
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, _dateTimeStartColumnName,
                        AlterTableType.Drop);
                    command.ExecuteNonQuery();
                    
                    command = dbConnection.CreateCommand();
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, _dateTimeStopColumnName,
                        AlterTableType.Drop);
                    command.ExecuteNonQuery();

                    command = dbConnection.CreateCommand();
                    var column = queryBuilder.CreateColumn(alertsDataTable.Date_Time_StartColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    command = dbConnection.CreateCommand();
                    column = queryBuilder.CreateColumn(alertsDataTable.Date_Time_StopColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    foreach (DataRow row in resultAlertsDataTable.Rows)
                    {
                        var id = (int) row[_idColumnName];
                        var dateStrings = new[] {row[_dateTimeStartColumnName] as string, row[_dateTimeStopColumnName] as string};

                        var length = dateStrings.Length;
                        var successfulConversions = new bool[length];
                        var dates = new DateTime[length];

                        for (var i = 0; i < length; i++)
                        {
                            // Each date string is tried with the invariant culture first, and then
                            // with the current culture. A string that neither accepts leaves that
                            // conversion flagged false.
                            successfulConversions[i] = DateTime.TryParse(dateStrings[i], CultureInfo.InvariantCulture, DateTimeStyles.None, out dates[i]);
                            if (!successfulConversions[i])
                            {
                                successfulConversions[i] = DateTime.TryParse(dateStrings[i], CultureInfo.CurrentCulture, DateTimeStyles.None, out dates[i]);
                            }
                        }

                        // If both dates parse, both are written. If only one parses, only that
                        // column is written and the other is logged. If neither parses, no update
                        // runs, both strings are logged, and the row keeps NULL in both re-added
                        // columns.
                        if (successfulConversions[0] || successfulConversions[1])
                        {
                            command = dbConnection.CreateCommand();
                            var whereCondition = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName);
                            if (successfulConversions[0] && successfulConversions[1])
                            {
                                command.CommandText = queryBuilder.CreateUpdateQueryWithParameters(tableName,
                                    new[] {_dateTimeStartColumnName, _dateTimeStopColumnName},
                                    whereCondition);
                                CreateParameter(command, DatabaseManager.DateTimeInSeconds(dates[0]), "@" + _dateTimeStartColumnName);
                                CreateParameter(command, DatabaseManager.DateTimeInSeconds(dates[1]), "@" + _dateTimeStopColumnName);
                            }
                            else if (successfulConversions[0])
                            {
                                command.CommandText = queryBuilder.CreateUpdateQueryWithParameters(tableName,
                                    new[] {_dateTimeStartColumnName},
                                    whereCondition);
                                CreateParameter(command, DatabaseManager.DateTimeInSeconds(dates[0]), "@" + _dateTimeStartColumnName);
                                Logger.LogError("Error in UpgradeTableTo3_0_2_0: failed to parse stop string " + dateStrings[1] + " to DateTime.");
                            }
                            else
                            {
                                command.CommandText = queryBuilder.CreateUpdateQueryWithParameters(tableName, 
                                    new[] {_dateTimeStopColumnName},
                                    whereCondition);
                                CreateParameter(command, DatabaseManager.DateTimeInSeconds(dates[1]), "@" + _dateTimeStopColumnName);
                                Logger.LogError("Error in UpgradeTableTo3_0_2_0: failed to parse start string " + dateStrings[0] + " to DateTime.");
                            }
                            // The Id parameter is added after whichever SET parameters the chosen
                            // branch created, to match the WHERE condition built above.
                            CreateParameter(command, id, "@" + _idColumnName);
                            command.ExecuteNonQuery();
                        }
                        else
                        {
                            for (int j = 0; j < length; j++)
                            {
                                Logger.LogError("Error in UpgradeTableTo3_0_2_0: failed to parse start string "
                                    + dateStrings[j] + " to DateTime.");
                            }
                        }
                    }

                    // The three smartphone count columns are added as raw " name int" column text.
                    // UpgradeTableTo3_8_0_0 later reads them and drops them.
                    command = dbConnection.CreateCommand();
                    column = string.Format(" {0} int", NumberOfTotalSmartphonesColumnName);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    command = dbConnection.CreateCommand();
                    column = string.Format(" {0} int", NumberOfErrorSmartphonesColumnName);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    command = dbConnection.CreateCommand();
                    column = string.Format(" {0} int", NumberOfSendSmartphonesColumnName);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    command = dbConnection.CreateCommand();
                    // The remaining four columns take their definitions from the current typed
                    // table, so their types match what the inserts and reads above expect.
                    column = queryBuilder.CreateColumn(alertsDataTable.OutputSmartphoneColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    command = dbConnection.CreateCommand();
                    column = queryBuilder.CreateColumn(alertsDataTable.GisInformationColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    command = dbConnection.CreateCommand();
                    column = queryBuilder.CreateColumn(alertsDataTable.SmsAccountIdColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    command = dbConnection.CreateCommand();
                    column = queryBuilder.CreateColumn(alertsDataTable.SmsAccountFromColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                    command.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            return false;
        }

        /// <summary>
        /// Adds three nullable int columns for social-media counts. No values are written into
        /// them, and UpgradeTableTo3_11_0_0 drops them again without reading them.
        /// </summary>
        public bool UpgradeTableTo3_6_0_0()
        {
            try
            {
                using (var dbConnection = CreateNewConnection(true))
                {
                    CreateAndAddColumn(dbConnection, NumberOfTotalSocialMediaColumnName, DbType.Int32, true);
                    CreateAndAddColumn(dbConnection, NumberOfErrorSocialMediaColumnName, DbType.Int32, true);
                    CreateAndAddColumn(dbConnection, NumberOfSendSocialMediaColumnName, DbType.Int32, true);
                    return true;
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            return false;
        }

        /// <summary>
        /// Adds Android, iPhone, Windows Phone and Windows App count columns. For each row it then
        /// wraps the message XML and the email and SMS outputs in LanguageItem structures and moves
        /// the smartphone counts into the iPhone columns. Finally it drops AdditionalInformation
        /// and the smartphone count columns.
        /// </summary>
        public bool UpgradeTableTo3_8_0_0()
        {
            try
            {
                using (var dbConnection = CreateNewConnection(true))
                {
                    CreateAndAddColumn(dbConnection, NumberOfErrorAndroidsColumnName, DbType.Int32, true);
                    CreateAndAddColumn(dbConnection, NumberOfSendAndroidsColumnName, DbType.Int32, true);
                    CreateAndAddColumn(dbConnection, NumberOfTotalAndroidsColumnName, DbType.Int32, true);

                    CreateAndAddColumn(dbConnection, NumberOfErrorIphonesColumnName, DbType.Int32, true);
                    CreateAndAddColumn(dbConnection, NumberOfSendIphonesColumnName, DbType.Int32, true);
                    CreateAndAddColumn(dbConnection, NumberOfTotalIphonesColumnName, DbType.Int32, true);

                    CreateAndAddColumn(dbConnection, NumberOfErrorWindowsPhonesColumnName, DbType.Int32, true);
                    CreateAndAddColumn(dbConnection, NumberOfSendWindowsPhonesColumnName, DbType.Int32, true);
                    CreateAndAddColumn(dbConnection, NumberOfTotalWindowsPhonesColumnName, DbType.Int32, true);

                    CreateAndAddColumn(dbConnection, NumberOfErrorWindowsAppsColumnName, DbType.Int32, true);
                    CreateAndAddColumn(dbConnection, NumberOfSendWindowsAppsColumnName, DbType.Int32, true);
                    CreateAndAddColumn(dbConnection, NumberOfTotalWindowsAppsColumnName, DbType.Int32, true);

                    // Only the columns this migration reads are selected. Both outputs are read
                    // before being rewritten, and the smartphone counts are read before their
                    // columns are dropped at the end.
                    var dt = new DataTable();
                    DbCommand command = dbConnection.CreateCommand();
                    command.CommandText = string.Format("SELECT {0},{1},{2},{3},{4},{5},{6} FROM {7};",
                        _idColumnName,
                        _xmlSourceColumnName,
                        _outputEmailColumnName,
                        _outputSmsColumnName,
                        NumberOfTotalSmartphonesColumnName,
                        NumberOfSendSmartphonesColumnName,
                        NumberOfErrorSmartphonesColumnName,
                        tableName);
                    using (DbDataAdapter adapter = CreateDataAdapter())
                    {
                        adapter.SelectCommand = command;
                        adapter.Fill(dt);
                    }
                    foreach (DataRow row in dt.Rows)
                    {
                        try
                        {
                            var id = (int)row[_idColumnName];
                            var xmlSource = row[_xmlSourceColumnName] as string;
                            // A row with an empty or NULL XmlSource is skipped entirely, so its
                            // outputs and smartphone counts are not converted either.
                            if (!string.IsNullOrEmpty(xmlSource))
                            {
                                var doc = new XmlDocument();
                                doc.LoadXml(xmlSource);
                                // Under each /Alert/Message element, all existing children are
                                // moved into a new LanguageItem child. They are collected into a
                                // list first because AppendChild moves a node out of the live
                                // ChildNodes collection, and iterating that collection directly
                                // would skip nodes.
                                var nodes = doc.SelectNodes("/Alert/Message");
                                if (nodes != null)
                                {
                                    foreach (XmlNode node in nodes)
                                    {
                                        XmlElement element = doc.CreateElement("LanguageItem");
                                        var nodesToAdd = new List<XmlNode>();
                                        foreach (XmlNode childNode in node.ChildNodes)
                                        {
                                            nodesToAdd.Add(childNode);
                                        }
                                        foreach (XmlNode childNode in nodesToAdd)
                                        {
                                            element.AppendChild(childNode);
                                        }
                                        node.AppendChild(element);
                                    }
                                }

                                // For a document whose root is Message, all of its Item children
                                // are moved into one LanguageItem appended at the end of the root.
                                // When the root is not Message, the node list is empty, so the
                                // null messageXmlNode is never used.
                                var messageXmlNode = doc.SelectSingleNode("/Message");
                                nodes = doc.SelectNodes("/Message/Item");
                                if (nodes != null && nodes.Count > 0)
                                {
                                    XmlElement element = doc.CreateElement("LanguageItem");
                                    messageXmlNode.AppendChild(element);
                                    foreach (XmlNode node in nodes)
                                    {
                                        element.AppendChild(node);
                                    }
                                }
                                xmlSource = doc.OuterXml;

                                // A non-empty email output is replaced by a LanguageItems-tagged
                                // wrapper holding one LanguageItem with empty CountryCode and
                                // LanguageCode elements and the original text in Output. No XML
                                // declaration is written.
                                var emailOuput = row[_outputEmailColumnName] as string;
                                if (!string.IsNullOrEmpty(emailOuput))
                                {
                                    var stringWriter = new StringWriter();
                                    var xmlWriterSettings = new XmlWriterSettings()
                                    {
                                        Encoding = System.Text.Encoding.UTF8, 
                                        OmitXmlDeclaration = true
                                    };
                                    using (XmlWriter writer = XmlWriter.Create(stringWriter, xmlWriterSettings))
                                    {
                                        if (writer != null)
                                        {
                                            writer.WriteStartElement(TagLibrary.LanguageItemsTag);
                                            writer.WriteStartElement("LanguageItem");
                                            writer.WriteElementString("CountryCode", "");
                                            writer.WriteElementString("LanguageCode", "");
                                            writer.WriteElementString("Output", emailOuput);
                                            writer.WriteEndElement();
                                            writer.WriteEndElement();
                                        }
                                    }
                                    emailOuput = stringWriter.ToString();
                                }

                                // The SMS output gets the same one-item LanguageItems wrapper as
                                // the email output above.
                                var smsOutput = row[_outputSmsColumnName] as string;
                                if (!string.IsNullOrEmpty(smsOutput))
                                {
                                    var stringWriter = new StringWriter();
                                    var xmlWriterSettings = new XmlWriterSettings()
                                    {
                                        Encoding = System.Text.Encoding.UTF8,
                                        OmitXmlDeclaration = true
                                    };
                                    using (XmlWriter writer = XmlWriter.Create(stringWriter, xmlWriterSettings))
                                    {
                                        if (writer != null)
                                        {
                                            writer.WriteStartElement(TagLibrary.LanguageItemsTag);
                                            writer.WriteStartElement("LanguageItem");
                                            writer.WriteElementString("CountryCode", "");
                                            writer.WriteElementString("LanguageCode", "");
                                            writer.WriteElementString("Output", smsOutput);
                                            writer.WriteEndElement();
                                            writer.WriteEndElement();
                                        }
                                    }
                                    smsOutput = stringWriter.ToString();
                                }
                                // The update writes the new XML and outputs, sets OutputSmartphone
                                // to NULL, and copies the three smartphone counts into the iPhone
                                // columns. The Android and Windows columns added above are left
                                // NULL.
                                command = dbConnection.CreateCommand();
                                command.CommandText = string.Format("UPDATE {0} SET {1}=@{1}, {2}=@{2}, {3}=@{3}, {4}=@{4}, {5}=@{5}, {6}=@{6}, {7}=@{7} WHERE {8}=@{8};",
                                    tableName, _xmlSourceColumnName, _outputEmailColumnName, _outputSmsColumnName,
                                    _outputSmartphoneColumnName, NumberOfTotalIphonesColumnName, NumberOfSendIphonesColumnName, NumberOfErrorIphonesColumnName, _idColumnName);
                                CreateParameter(command, xmlSource, _xmlSourceColumnName);
                                CreateParameter(command, emailOuput, _outputEmailColumnName);
                                CreateParameter(command, smsOutput, _outputSmsColumnName);
                                CreateParameter(command, null, _outputSmartphoneColumnName);
                                CreateParameter(command, row[NumberOfTotalSmartphonesColumnName], NumberOfTotalIphonesColumnName);
                                CreateParameter(command, row[NumberOfSendSmartphonesColumnName], NumberOfSendIphonesColumnName);
                                CreateParameter(command, row[NumberOfErrorSmartphonesColumnName], NumberOfErrorIphonesColumnName);
                                CreateParameter(command, id, _idColumnName);
                                command.ExecuteNonQuery();
                            }
                        }
                        catch (Exception ee)
                        {
                            Logger.LogException(ee);
                        }
                    }

                    
                    // The columns are dropped only after the loop, because the loop reads the
                    // smartphone counts from them.
                    DropColumn(dbConnection, "AdditionalInformation");
                    DropColumn(dbConnection, NumberOfErrorSmartphonesColumnName);
                    DropColumn(dbConnection, NumberOfSendSmartphonesColumnName);
                    DropColumn(dbConnection, NumberOfTotalSmartphonesColumnName);
                    return true;
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            return false;
        }

        /// <summary>
        /// Runs on the caller's connection. It adds the NumberOfDevices string column (size -1),
        /// builds a serialized CountOfOutputsCollection for each row from the old per-family count
        /// columns, and then drops all of those columns. Only the email, SMS, Android and iPhone
        /// counts are carried into the collection.
        /// </summary>
        public bool UpgradeTableTo3_11_0_0(DbConnection dbConnection)
        {
            try
            {
                var command = dbConnection.CreateCommand();
                // The column is created nullable with size -1, the value this call passes for the
                // size of a column that holds the whole serialized collection.
                var column = queryBuilder.CreateColumn(DbType.String, _numberOfDevicesColumnName, true, -1);
                command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                command.ExecuteNonQuery();

                var dataTable = new DataTable();
                command = dbConnection.CreateCommand();
                command.CommandText = string.Format("SELECT * FROM {0};", tableName);
                using (var dataAdapter = CreateDataAdapter())
                {
                    dataAdapter.SelectCommand = command;
                    dataAdapter.Fill(dataTable);
                }

                foreach (DataRow row in dataTable.Rows)
                {
                    try
                    {
                        var id = (int) row[_idColumnName];
                        // Each collection starts from its default counts. FillOutputs overwrites
                        // only the values whose old columns are not NULL.
                        var countOfOutputsCollection = new CountOfOutputsCollection();
                        FillOutputs(countOfOutputsCollection.CountOfEmails, EmailsTag, row);
                        FillOutputs(countOfOutputsCollection.CountOfSms, SmsesTag, row);
                        FillOutputs(countOfOutputsCollection.CountOfAndroids, AndroidsTag, row);
                        FillOutputs(countOfOutputsCollection.CountOfIphones, IphonesTag, row);

                        command = dbConnection.CreateCommand();
                        command.CommandText = string.Format("UPDATE {0} SET {1}=@{1} WHERE {2}=@{2};", tableName, _numberOfDevicesColumnName, _idColumnName);
                        CreateParameter(command, countOfOutputsCollection.SerializeAllOutputs(), _numberOfDevicesColumnName);
                        CreateParameter(command, id, _idColumnName);
                        command.ExecuteNonQuery();
                    }
                    catch (Exception exception)
                    {
                        // A row that cannot be converted is logged and skipped. Its
                        // NumberOfDevices value stays NULL, and the old columns are still dropped
                        // below.
                        Logger.LogException(exception);
                    }
                }

                // Seven families with three columns each, so twenty-one columns are dropped. The
                // Windows and social-media counts are dropped without having been read.
                DropColumns(dbConnection, EmailsTag);
                DropColumns(dbConnection, SmsesTag);
                DropColumns(dbConnection, AndroidsTag);
                DropColumns(dbConnection, IphonesTag);
                DropColumns(dbConnection, "WindowsApps");
                DropColumns(dbConnection, "WindowsPhones");
                DropColumns(dbConnection, SocialMediaTag);

                return true;
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            return false;
        }

        /// <summary>
        /// On MsSql, changes seven text columns to varchar(max) on the caller's connection. For any
        /// other database type it makes no change and returns true.
        /// </summary>
        public bool UpgradeTableTo3_13_0_0(DbConnection dbConnection)
        {
            try
            {
                if (databaseType == DatabaseType.MsSql)
                {
                    var command = dbConnection.CreateCommand();
                    command.CommandText = string.Format("ALTER TABLE {0} ALTER COLUMN {1} varchar(max)",
                        tableName, _xmlSourceColumnName);
                    command.ExecuteNonQuery();

                    command = dbConnection.CreateCommand();
                    command.CommandText = string.Format("ALTER TABLE {0} ALTER COLUMN {1} varchar(max)",
                        tableName, _outputSmsColumnName);
                    command.ExecuteNonQuery();

                    command = dbConnection.CreateCommand();
                    command.CommandText = string.Format("ALTER TABLE {0} ALTER COLUMN {1} varchar(max)",
                        tableName, _outputEmailColumnName);
                    command.ExecuteNonQuery();

                    command = dbConnection.CreateCommand();
                    command.CommandText = string.Format("ALTER TABLE {0} ALTER COLUMN {1} varchar(max)",
                        tableName, _outputSmartphoneColumnName);
                    command.ExecuteNonQuery();

                    command = dbConnection.CreateCommand();
                    command.CommandText = string.Format("ALTER TABLE {0} ALTER COLUMN {1} varchar(max)",
                        tableName, _gisInformationColumnName);
                    command.ExecuteNonQuery();

                    command = dbConnection.CreateCommand();
                    command.CommandText = string.Format("ALTER TABLE {0} ALTER COLUMN {1} varchar(max)",
                        tableName, _smsAccountFromColumnName);
                    command.ExecuteNonQuery();

                    command = dbConnection.CreateCommand();
                    command.CommandText = string.Format("ALTER TABLE {0} ALTER COLUMN {1} varchar(max)",
                        tableName, _numberOfDevicesColumnName);
                    command.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            return false;
        }

        /// <summary>
        /// Copies the Failed, Send and Total counts of one output family from the old row into
        /// countOfOutputs. For example, outputTag "Smses" reads "NumberOfErrorSmses",
        /// "NumberOfSendSmses" and "NumberOfTotalSmses", and any NULL column leaves its field
        /// unchanged.
        /// </summary>
        private static void FillOutputs(CountOfOutputs countOfOutputs, string outputTag, DataRow row)
        {
            if (!row.IsNull(NumberOfErrorTag + outputTag))
            {
                countOfOutputs.Failed = (int)row[NumberOfErrorTag + outputTag];
            }

            if (!row.IsNull(NumberOfSendTag + outputTag))
            {
                countOfOutputs.Send = (int)row[NumberOfSendTag + outputTag];
            }

            if (!row.IsNull(NumberOfTotalTag + outputTag))
            {
                countOfOutputs.Total = (int)row[NumberOfTotalTag + outputTag];
            }
        }

        /// <summary>
        /// Adds one column of the given DbType and nullability to this table through an ALTER TABLE
        /// query built by queryBuilder.
        /// </summary>
        private void CreateAndAddColumn(DbConnection dbConnection, string name, DbType type, bool isNullable)
        {
            var command = dbConnection.CreateCommand();
            var column = queryBuilder.CreateColumn(type, name, isNullable);
            command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Drops the Send, Error and Total columns of one output family. For example, "Emails"
        /// drops NumberOfSendEmails, NumberOfErrorEmails and NumberOfTotalEmails.
        /// </summary>
        private void DropColumns(DbConnection dbConnection, string name)
        {
            DropColumn(dbConnection, NumberOfSendTag + name);
            DropColumn(dbConnection, NumberOfErrorTag + name);
            DropColumn(dbConnection, NumberOfTotalTag + name);
        }


        /// <summary>
        /// Turns one Alerts row into an AlertMessageBase. The concrete type is chosen by the XML
        /// element names found in XmlSource: EmailMessage, Message or Alert. Every node with one of
        /// these names is deserialized, so the last one that succeeds is the result. Any failure
        /// outside the per-node handling is logged and null is returned.
        /// </summary>
        private static AlertMessageBase CreateAlert(DataSetEAS.AlertsRow row)
        {
            try
            {
                // Only "Running", "Completed" and "Failed" are recognized. Any other stored
                // string, including an empty one, becomes AlertStatus.Unknown.
                var status = AlertStatus.Unknown;
                switch (row.Status)
                {
                    case "Running":
                        status = AlertStatus.Running;
                        break;
                    case "Completed":
                        status = AlertStatus.Completed;
                        break;
                    case "Failed":
                        status = AlertStatus.Failed;
                        break;
                }
                AlertMessageBase alert = null;
                var xmlSourceReader = XmlReader.Create(new StringReader(row.XmlSource));
                while (xmlSourceReader.Read())
                {
                    // An exception from deserializing one node is logged without stopping the read
                    // loop. Because the assignment never happens on failure, alert keeps any
                    // earlier successful result.
                    try
                    {
                        switch (xmlSourceReader.Name)
                        {
                            case "EmailMessage":
                                alert = EmailMessage.Deserialize(xmlSourceReader.ReadSubtree());
                                break;
                            case "Message":
                                alert = Message.Deserialize(xmlSourceReader.ReadSubtree());
                                break;
                            case "Alert":
                                alert = Alert.Deserialize(xmlSourceReader.ReadSubtree());
                                break;
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger.LogException(exception);
                    }
                }
                // When no element could be deserialized, the row values are not applied and null
                // is returned.
                if (alert != null)
                {
                    // NULL start or stop times become DateTime.MinValue, and a NULL SmsAccountId
                    // becomes an empty int?.
                    var start = row.IsDate_Time_StartNull() ? DateTime.MinValue : row.Date_Time_Start;
                    var stop = row.IsDate_Time_StopNull() ? DateTime.MinValue : row.Date_Time_Stop;
                    var smsAccountId = row.IsSmsAccountIdNull() ? new int?() : row.SmsAccountId;

                    var alertInfo = new AlertInfo
                    {
                        Status = status,
                        DateTimeStart = start,
                        DateTimeStop = stop
                    };

                    // AllOutputs is replaced only when deserialization returns a collection.
                    // Otherwise the AlertInfo keeps whatever AllOutputs value it has when
                    // constructed.
                    var countOfOutputsCollection = CountOfOutputsCollection.DeserializeAllOutputs(row.NumberOfDevices);
                    if (countOfOutputsCollection != null)
                    {
                        alertInfo.AllOutputs = countOfOutputsCollection;
                    }

                    // The row's Id, DomainId, MessageId, texts and account values are copied onto
                    // the deserialized object. This is why reads return the stored output and GIS
                    // values, not ones rebuilt from the XML.
                    alert.SetValues(row.Id,
                        row.DomainId,
                        row.MessageId,
                        alertInfo,
                        row.XmlSource,
                        row.OutputSms,
                        row.OutputEmail,
                        row.OutputSmartphone,
                        row.GisInformation,
                        smsAccountId,
                        row.SmsAccountFrom);
                }
                return alert;
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            return null;
        }
    }
}
