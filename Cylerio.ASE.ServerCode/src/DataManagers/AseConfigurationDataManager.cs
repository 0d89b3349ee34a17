/*
 * Keeps the server's configuration in step across three stores: config.xml in the work folder,
 * which holds a serialized ConfigurationSettings; a database table of string rows keyed by section
 * and key; and the application's own exe .config file, which holds the endpoint settings.
 * GetAllSettings starts from config.xml and overlays the database sections, the server rows, the
 * templates and the queue rules. Update writes each section as rows and then merges the global and
 * connection fields back into config.xml through UpdateFileSettings and SaveSettingsToFile, which
 * also patches the exe config. At startup LoadOldSettingsFromFile records the file's version and
 * whether it needs saving, and TransferSettingsFromFileToDb, called afterwards on the same
 * instance, acts on that. DatabaseManager must be assigned before any method that reaches the
 * database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DAL;
using Cylerio.ASE.DAL.TableAdapters;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.ServerCode.Data;
using Newtonsoft.Json;
using ASEConfigurationDataTable = Cylerio.ASE.DAL.DataSetEAS.ASEConfigurationDataTable;
using ASEConfigurationRow = Cylerio.ASE.DAL.DataSetEAS.ASEConfigurationRow;

namespace Cylerio.ASE.ServerCode.DataManagers
{
    /// <summary>
    /// One instance carries state from call to call. _version and _shouldBeSaved link
    /// LoadOldSettingsFromFile to TransferSettingsFromFileToDb, and IpEndPointsChanged reports the
    /// most recent rewrite of the exe config. The startup pair of calls therefore has to go through
    /// the same object.
    /// </summary>
    public class AseConfigurationDataManager
    {
        /// <summary>
        /// Fixed at construction to config.xml under Constants.WorkFolderPath. Every
        /// ConfigurationReader in this class opens this path, and SaveSettingsToFile overwrites it.
        /// </summary>
        private readonly string _xmlConfigFilePath;
        /// <summary>
        /// Assigned through the DatabaseManager property. Update checks it for null and then skips
        /// both the database and the file work. GetAllSettings, TransferSettingsFromFileToDb and
        /// the row readers dereference it without a check, so it must be set before they run.
        /// </summary>
        private DatabaseManager _databaseManager;

        /// <summary>
        /// Set by LoadOldSettingsFromFile when defaults were used, a legacy format was read, the
        /// version was raised or the database name was made a full path.
        /// TransferSettingsFromFileToDb does nothing unless it is set and clears it before working,
        /// so only the first call after a load has any effect.
        /// </summary>
        private bool _shouldBeSaved;
        /// <summary>
        /// The version read from config.xml by the last LoadOldSettingsFromFile, or null when the
        /// file gave none. TransferSettingsFromFileToDb uses it to choose between migrating servers
        /// and templates into the database and only rewriting the file.
        /// </summary>
        private Version _version;
        /// <summary>
        /// Raised by UpdateDatabaseConnectionSettings after config.xml has been saved, and only
        /// when the connection settings still report IsDirty at that point.
        /// </summary>
        public event EventHandler ReconnectToDatabase;

        #region names
        /// <summary>
        /// Section names go into the ConfigSection column. Each setting is one row identified by
        /// section plus key, and its value is stored as text, so numbers and booleans are parsed
        /// again on every read.
        /// </summary>
        private const string GlobalSection = "GlobalSettings";
        private const string DatabaseVersionKey = "Version";
        private const string MaintenanceTimeSpanKey = "MaintenanceTimeSpan";
        private const string ExpirationTimeSpanKey = "ExpirationTimeSpan";

        private const string EmailSection = "EmailConfigSettings";
        /// <summary>
        /// InitialSleepTime, MaxSleepTime and MaxNumOfTries are keys in the email, SMS, smartphone
        /// and social media sections alike. The readers for those four sections therefore test
        /// row.ConfigSection before matching a key.
        /// </summary>
        private const string InitialSleepTimeKey = "InitialSleepTime";
        private const string MaxSleepTimeKey = "MaxSleepTime";
        private const string MaxNumOfTriesKey = "MaxNumOfTries";
        private const string MaxNumOfSmtpExceptionsKey = "MaxNumOfSmtpExceptions";
        private const string MaxNumOfRecipientsKey = "MaxNumOfRecipients";
        private const string MaxNumOfRecipientsInQueueKey = "MaxNumOfRecipientsInQueue";
        private const string DefaultAlertTemplatePathKey = "DefaultAlertTemplatePath";
        private const string DefaultEmailTemplatePathKey = "DefaultEmailTemplatePath";
        private const string DefaultNewsletterTemplatePathKey = "DefaultNewsletterTemplatePath";

        private const string SmsSection = "SmsConfigSettings";
        private const string MaxCharsOfSmsMessageKey = "MaxCharsOfSmsMessage";
        private const string SendConfirmationSmsKey = "SendConfirmationSms";

        private const string SocialMediaSection = "SocialMediaConfigSettings";

        /// <summary>
        /// The redundancy keys, like the log, global, network, GIS, language and queue keys, are
        /// matched by key alone when read back from the full table. Each must therefore stay
        /// distinct from every key name used in the other sections.
        /// </summary>
        private const string RedundancySection = "RedundancySettings";
        private const string EmailAddressKey = "EmailAddress";
        private const string PhoneNumberKey = "PhoneNumber";
        private const string SmsAccountAliasKey = "SmsAccountAlias";
        private const string SmtpServerAliasKey = "SmtpServerAlias";
        private const string MaxNumberOfTriesCheckMainResponseKey = "MaxNumberOfTriesCheckMainResponse";
        private const string MaxNumberOfTriesCheckBackupResponseKey = "MaxNumberOfTriesCheckBackupResponse";
        private const string MaxNumberOfTriesCheckRowsKey = "MaxNumberOfTriesCheckRows";
        private const string MaxNumberOfTriesCheckTaskStatusKey = "MaxNumberOfTriesCheckTaskStatus";
        private const string TimeIntervalCheckMainResponseKey = "TimeIntervalCheckMainResponse";
        private const string TimeIntervalCheckBackupResponseKey = "TimeIntervalCheckBackupResponse";
        private const string TimeIntervalCheckTaskStatusKey = "TimeIntervalCheckTaskStatus";
        private const string TimeIntervalCheckRowsKey = "TimeIntervalCheckRows";
        private const string TimeIntervalCheckBackupServersKey = "TimeIntervalCheckBackupServers";
        private const string AnswerTimeOutKey = "AnswerTimeOut";
        private const string ActiveOutputQueueSizeKey = "ActiveOutputQueueSize";
        private const string DelayStartingAlertKey = "DelayStartingAlert";

        /// <summary>
        /// The log keys cover only the filter and cleanup values. The log flags copied into
        /// Constants by LoadOldSettingsFromFile come from config.xml and are not read from these
        /// rows.
        /// </summary>
        private const string LogSection = "LogSettings";
        private const string LevelFilterKey = "LevelFilter";
        private const string KindFilterKey = "KindFilter";
        private const string DeleteTimeIntervalKey = "DeleteTimeInterval";
        private const string DeleteNumberOfRecordsKey = "DeleteNumberOfRecords";

        private const string NetworkSection = "NetworkSettings";
        private const string AuthEnabledKey = "AuthEnabled";
        private const string AuthUserNameKey = "AuthUserName";
        private const string AuthPasswordKey = "AuthPassword";
        private const string ProxyEnabledKey = "ProxyEnabled";
        private const string ProxyAddressKey = "ProxyAddress";
        private const string ProxyPortKey = "ProxyPort";
        private const string ProxyAuthEnabledKey = "ProxyAuthEnabled";
        private const string ProxyUserNameKey = "ProxyUserName";
        private const string ProxyPasswordKey = "ProxyPassword";

        private const string GisSection = "GisSettings";
        private const string IncludeNoGisDefaultKey = "IncludeNoGisDefault";

        private const string LanguageSection = "LanguageSettings";
        private const string DefaultCountryCodeKey = "DefaultCountryCode";
        private const string DefaultLanguageCodeKey = "DefaultLanguageCode";

        /// <summary>
        /// The queue keys have no section constant; both the reader and the writer use the literal
        /// section "QueueSettings".
        /// </summary>
        private const string QueueHostNameKey = "QueueHostName";
        private const string QueuePortKey = "QueuePort";
        private const string QueueUserNameKey = "QueueUserName";
        private const string QueuePasswordKey = "QueuePassword";
        private const string QueueNameKey = "QueueName";
        private const string QueueMappingKey = "QueueMapping";
        #endregion

        #region Properties

        /// <summary>
        /// The getter is private, so outside code can only inject the manager. Inside the class,
        /// DatabaseManager and _databaseManager refer to the same object and are used
        /// interchangeably.
        /// </summary>
        public DatabaseManager DatabaseManager
        {
            private get { return _databaseManager; }
            set
            {
                _databaseManager = value;
            }
        }

        /// <summary>
        /// Written by SaveServerSettingsToFile. It is cleared at the start of that method's scan of
        /// the exe config and set when any GUI, AS or ASP client address or port there differed and
        /// was rewritten. If no settings element is found, it keeps its previous value.
        /// </summary>
        public bool IpEndPointsChanged { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Only the file path is set here. Every database path depends on DatabaseManager being
        /// assigned afterwards.
        /// </summary>
        public AseConfigurationDataManager()
        {
            _xmlConfigFilePath = Path.Combine(Constants.WorkFolderPath, "config.xml");
        }

        #endregion

        #region Public

        /// <summary>
        /// Builds the complete settings by taking config.xml as the base and replacing the
        /// database-backed sections with fresh objects read from one connection. Parts the database
        /// does not hold, such as the connection settings and the global endpoint fields, stay as
        /// the file gave them.
        /// </summary>
        public ConfigurationSettings GetAllSettings()
        {
            // Besides supplying the file-only values, the file's GlobalSettings.ServerName decides
            // which server row below counts as this server and which rows count as backups.
            ConfigurationSettings result = LoadSettingsFromFile();


            // All the reads below share this one connection, and it is disposed when the block
            // ends, including when a reader throws.
            using (DbConnection conn = _databaseManager.CreateNewConnection(true))
            {
                // No section is given, so one query returns the rows of every section. Each reader
                // then picks its own rows from this table instead of querying again.
                ASEConfigurationDataTable dataTable = GetConfigSettings(dbConnection: conn);

                // The file's GlobalSettings object is filled in place, so its other fields, such
                // as ServerName and the ports, keep their file values. The return value is not
                // needed because it is the same object.
                GetGlobalSettings(result.GlobalSettings, dataTable);
                result.EmailConfigSettings = GetEmailConfigSettings(dataTable);
                result.GisSettings = GetGisSettings(dataTable);
                result.LogSettings = GetLogSettings(dataTable);
                result.NetworkSettings = GetNetworkSettings(dataTable);
                // A new RedundancySettings replaces the file's, so the backup list starts empty
                // and is rebuilt below only from server rows in the database.
                result.RedundancySettings = GetRedundancySettings(dataTable);
                // The backup servers are the other ASE servers stored beside this one, where
                // TransferSettingsFromFileToDb puts the configured backups.
                foreach (var aseServer in (_databaseManager.AseServersTableAdapter.GetAseServers((IList<string>)null, conn) ?? new List<AseServer>())
                    .Where(server => !string.Equals(server.ServerName, result.GlobalSettings.ServerName, StringComparison.OrdinalIgnoreCase)))
                {
                    // The value is the position in insertion order. With rows A, B and C and a
                    // ServerName of "b", B is skipped because the name test ignores case, so A
                    // gets 0 and C gets 1.
                    result.RedundancySettings.AseBackupServers.Add(aseServer, result.RedundancySettings.AseBackupServers.Count);
                }
                // The smartphone, SMS, social media, language and queue readers each start from
                // new default objects. Any of their values absent from the table keeps the
                // default, not the file's value.
                result.SmartphoneConfigSettings = GetSmartphoneConfigSettings(dataTable);
                result.SmsConfigSettings = GetSmsConfigSettings(dataTable);
                result.SocialMediaConfigSettings = GetSocialMediaConfigSettings(dataTable);
                result.LanguageSettings = GetLanguageSettings(dataTable);
                result.QueueSettings = GetQueueSettings(dataTable);
                // Queue rules come from their own table rather than from key/value rows. They
                // replace whatever list GetQueueSettings created.
                result.QueueSettings.QueueRules = _databaseManager.QueueRulesTableAdapter.GetQueueRuleList(conn);

                // Looked up by this server's exact name. When no row matches,
                // GlobalSettings.AseServer keeps the file's value and the email and SMS template
                // lists stay empty.
                List<AseServer> aseServers = _databaseManager.AseServersTableAdapter.GetAseServers(new List<string> { result.GlobalSettings.ServerName }, conn);
                if (aseServers.Count > 0)
                {
                    AseServer aseServer = aseServers[0];
                    result.GlobalSettings.AseServer = aseServer;
                    // The row object replaces the file's AseServer, so its MsServers and Templates
                    // are loaded here over this same connection.
                    result.GlobalSettings.AseServer.MsServers = _databaseManager.MsServersTableAdapter.GetMsServersByAseServers(aseServer.Id, conn);
                    List<Template> templates = DatabaseManager.TemplatesTableAdapter.GetTemplatesByAseServerId(aseServer.Id, conn);

                    // Email templates go to the email list and SMS templates to the SMS list. A
                    // template of any other kind lands in neither list, but its id is still
                    // recorded in aseServer.Templates below.
                    foreach (Template template in templates)
                    {
                        if (template.Kind == TemplateType.Email)
                        {
                            result.EmailConfigSettings.EmailTemplateList.Add(template);
                        }
                        else if (template.Kind == TemplateType.Sms)
                        {
                            result.SmsConfigSettings.SmsTemplateList.Add(template);
                        }
                    }
                    // Templates holds only the ids of every linked template, in the order the
                    // adapter returned them.
                    aseServer.Templates = new List<int>(templates.Select(row => row.Id));
                }
            }

            return result;
        }

        /// <summary>
        /// Reads config.xml in the current format only. There is no version check and no effect on
        /// _version or _shouldBeSaved. GetAllSettings and the file-merging methods use it to get a
        /// fresh copy before overlaying their changes.
        /// </summary>
        public ConfigurationSettings LoadSettingsFromFile()
        {
            using (ConfigurationReader configurationReader = new ConfigurationReader(_xmlConfigFilePath))
            {
                // The reader is disposed as soon as the settings are out, so the file is not held
                // open while the caller works on the result.
                configurationReader.LoadSettings(out ConfigurationSettings configurationSettings);
                return configurationSettings;
            }
        }

        /// <summary>
        /// Startup loader. It picks a reader by the version stored in the file, normalises the
        /// result, and records in _version and _shouldBeSaved whether the file needs rewriting and
        /// the database needs migrating. TransferSettingsFromFileToDb consumes that state
        /// afterwards.
        /// </summary>
        public ConfigurationSettings LoadOldSettingsFromFile()
        {
            // Reset first, so a flag left by an earlier load on this instance cannot cause a
            // second transfer.
            _shouldBeSaved = false;
            ConfigurationSettings configurationSettings;
            using (ConfigurationReader configurationReader = new ConfigurationReader(_xmlConfigFilePath))
            {
                // Kept in a field because TransferSettingsFromFileToDb compares it against 3.1.0
                // again later.
                _version = configurationReader.GetVersion();
                // No version means no usable settings. Defaults are created, only the server part
                // is read into them, and the result is marked for saving.
                if (_version == null)
                {
                    Logger.LogInformation("No configuration settings found. Reverting to default configuration settings", "AseConfigurationDataManager",
                    "LoadSettingsFromFile");
                    configurationSettings = new ConfigurationSettings();
                    configurationReader.LoadServerSettings(ref configurationSettings);
                    _shouldBeSaved = true;
                }
                else if (_version.CompareTo(new Version(3, 1, 0)) < 0)
                {
                    // The legacy reader always marks the result for saving, so the next save
                    // stores it in the current format.
                    configurationReader.LoadSettingsFrom1100(out configurationSettings);
                    _shouldBeSaved = true;
                }
                else
                {
                    configurationReader.LoadSettings(out configurationSettings);
                }
            }

            // Protects against a reader leaving the out value null, so the steps below always have
            // an object to work on.
            if (configurationSettings == null)
            {
                configurationSettings = new ConfigurationSettings();
            }
            // Only an existing GlobalSettings is brought to Constants.CurrentVersion. A file at,
            // say, an older version is marked for saving, so the new version is written on the
            // next save.
            if (configurationSettings.GlobalSettings != null && configurationSettings.GlobalSettings.Version != Constants.CurrentVersion)
            {
                //set new version explicitly, since meeting here means we are upgrading to the current version
                configurationSettings.GlobalSettings.Version = Constants.CurrentVersion;
                _shouldBeSaved = true;
            }

            //Make the database name a full path if it isn't already
            string fullPath = configurationSettings.GetFullPath(configurationSettings.DatabaseConnectionSettings.DatabaseName);
            // Only an actual change marks the file for saving. A name that is already stored as a
            // full path does not cause a rewrite by itself.
            if (fullPath != configurationSettings.DatabaseConnectionSettings.DatabaseName)
            {
                configurationSettings.DatabaseConnectionSettings.DatabaseName = fullPath;
                _shouldBeSaved = true;
            }
            // Copies the file's log flags into process-wide statics. When LogSettings is null, the
            // statics keep their earlier values.
            if (configurationSettings.LogSettings != null)
            {
                Constants.LogEmail = configurationSettings.LogSettings.LogEmail;
                Constants.LogSms = configurationSettings.LogSettings.LogSms;
                CommunicationLibrary.Constants.LogXmlMessages = configurationSettings.LogSettings.LogXmlMessages;
            }

            return configurationSettings;
        }

        /// <summary>
        /// Acts on the state left by LoadOldSettingsFromFile. Files with no version or a version
        /// above 3.1.0 are just rewritten. Files up to and including 3.1.0 first have their own
        /// server, backup servers, MS servers with their links, and templates copied into the
        /// database. Every step runs even after an earlier one fails; the combined result only
        /// decides whether the final writes happen.
        /// </summary>
        public void TransferSettingsFromFileToDb(ConfigurationSettings configurationSettings)
        {
            // Nothing is done, not even a file save, unless the last load marked the settings for
            // saving.
            if (!_shouldBeSaved)
            {
                return;
            }

            // Cleared before the work starts. A failed transfer is therefore not retried by a
            // second call on this instance; the failure is only logged.
            _shouldBeSaved = false;

            // For example, 3.2.0 compares above 3.1.0 and only saves the file. 3.1.0 itself and
            // 3.0.0 go on to the database transfer.
            if (_version == null || _version.CompareTo(new Version(3, 1, 0)) > 0)
            {
                SaveSettingsToFile(configurationSettings);
                return;
            }

            // A null adapter fails only the part of the transfer that needs it and sets result to
            // false. The other parts still run.
            var aseAdapter = DatabaseManager.AseServersTableAdapter;
            var msAdapter = DatabaseManager.MsServersTableAdapter;
            var aseMsAdapter = DatabaseManager.AseServersMsServersTableAdapter;
            var templatesAdapter = DatabaseManager.TemplatesTableAdapter;

            bool result = true;
            // Without the server adapter, neither servers, MS servers nor templates are
            // transferred, and the failure is logged at the end.
            if (aseAdapter == null)
            {
                result = false;
            }
            else
            {
                // Stays null when the file has no AseServer or its insert gave no id. The MS
                // server and template links below are then skipped, although those servers and
                // templates are still inserted.
                int? aseServerId = null;

                if (configurationSettings != null && configurationSettings.GlobalSettings != null)
                {
                    AseServer aseServerFromFile = configurationSettings.GlobalSettings.AseServer;
                    if (aseServerFromFile != null)
                    {
                        // Exists is read as returning the id of a row with that name, with null or
                        // a negative value meaning none. A new row is inserted only in that case,
                        // so repeating the transfer does not duplicate servers.
                        aseServerId = aseAdapter.Exists(aseServerFromFile.ServerName);
                        if (!aseServerId.HasValue || aseServerId.Value < 0)
                        {
                            aseServerId = aseAdapter.InsertAndReturnId(aseServerFromFile.ServerName, aseServerFromFile.IpAddress, aseServerFromFile.ServerPort);
                        }
                        // A missing id after the insert fails the transfer, but the MS server and
                        // template rows below are still inserted.
                        if (!aseServerId.HasValue)
                        {
                            result = false;
                        }
                    }

                    // Backup servers only get a row each, with no link to this server.
                    // GetAllSettings later reads every server row with a different name as a
                    // backup, so the row is enough.
                    var aseServerBackupsFromFile = configurationSettings.RedundancySettings.AseBackupServers;
                    if (aseServerBackupsFromFile != null && aseServerBackupsFromFile.Count > 0)
                    {
                        foreach (var backupServer in aseServerBackupsFromFile)
                        {
                            // Backups are matched by name, like the main server. A backup that
                            // shares this server's name resolves to the same row.
                            var aseBackupId = aseAdapter.Exists(backupServer.Key.ServerName);
                            if (!aseBackupId.HasValue || aseBackupId.Value < 0)
                            {
                                aseBackupId = aseAdapter.InsertAndReturnId(backupServer.Key.ServerName, backupServer.Key.IpAddress, backupServer.Key.ServerPort);
                            }
                            if (!aseBackupId.HasValue)
                            {
                                result = false;
                            }
                        }
                    }

                    if (msAdapter == null)
                    {
                        result = false;
                    }
                    else
                    {
                        // When the file's AseServer is null, a new empty dictionary is used and
                        // the placeholder below is added to it.
                        var msServersFromFile = configurationSettings.GlobalSettings.AseServer?.MsServers ?? new Dictionary<MsServer, int>();
                        if (msServersFromFile.Count <= 0)
                        {
                            //if no ms servers are read from file, insert a dummy one, in order to get a valid ms identity in order to create the mapping to aseServer
                            msServersFromFile.Add(new MsServer(), 0);
                        }
                        // Each MS server from the file is matched to an existing row by Url or
                        // inserted, and is then linked to this ASE server when both ids are known.
                        foreach (var msServerFromFile in msServersFromFile)
                        {
                            int? msServerId = null;

                            bool exists = false;

                            // The MS server table is read again on every pass, so a server
                            // inserted on an earlier pass is found by its Url. Two file entries
                            // with the same Url therefore share one row.
                            var msServers = msAdapter.GetMsServers();
                            if (msServers != null && msServers.Rows != null && msServers.Rows.Count > 0)
                            {
                                foreach (DataRow row in msServers.Rows)
                                {
                                    // The Url test is an exact, case-sensitive string comparison.
                                    // exists is overwritten for each row, so after the loop it is
                                    // true only when the loop ended at the break.
                                    exists = row[msAdapter.UrlColumnName].ToString() == msServerFromFile.Key.Url;
                                    if (exists)
                                    {
                                        // The id column is parsed from its text form. An id that
                                        // does not parse throws, and the exception leaves this
                                        // method.
                                        msServerId = int.Parse(row[msAdapter.IdColumnName].ToString());
                                        break;
                                    }
                                }
                            }
                            // A server with no matching Url is inserted under its file name and
                            // Url.
                            if (!exists)
                            {
                                msServerId = msAdapter.InsertAndReturnId(msServerFromFile.Key.Name, msServerFromFile.Key.Url);
                            }
                            // A missing id fails the transfer and also skips this server's link
                            // below.
                            if (!msServerId.HasValue)
                            {
                                result = false;
                            }

                            // The link needs both ids. With no ASE server id, the MS server row
                            // exists but stays unlinked.
                            if (aseServerId.HasValue && msServerId.HasValue)
                            {
                                if (aseMsAdapter == null)
                                {
                                    result = false;
                                }
                                else
                                {
                                    // Only the links of this ASE server are fetched. Both the next
                                    // index and the duplicate test look at this server alone.
                                    var aseMsRows = aseMsAdapter.GetAseServersMsServers(new List<int> { aseServerId.Value });
                                    exists = false;
                                    // The new index is one more than the highest stored index, or
                                    // 1 when the server has no link yet. With indexes 1 and 2
                                    // stored, the next is 3. It is recomputed on each pass, so
                                    // later servers get 4, 5 and so on.
                                    int index = 1;
                                    if (aseMsRows != null && aseMsRows.Rows != null && aseMsRows.Rows.Count > 0)
                                    {
                                        var asems = aseMsRows.Rows.Cast<DataRow>();
                                        index = asems.Select(row => int.Parse(row[aseMsAdapter.IndexColumnName].ToString())).ToList().Max() + 1;
                                        // A link to the same MS server counts as existing whatever
                                        // its index, so repeating the transfer adds no second
                                        // link.
                                        exists = asems.Any(row => int.Parse(row[aseMsAdapter.MsServerIdColumnName].ToString()) == msServerId.Value);
                                    }
                                    if (!exists)
                                    {
                                        // An insert that reports zero or fewer rows counts as a
                                        // failure.
                                        if (aseMsAdapter.Insert(aseServerId.Value, msServerId.Value, index) <= 0)
                                        {
                                            result = false;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Email and SMS templates are transferred only when the templates adapter
                    // exists.
                    if (templatesAdapter == null)
                    {
                        result = false;
                    }
                    else
                    {
                        var tmplts = configurationSettings.EmailConfigSettings.EmailTemplateList;

                        // Both lists are always transferred, even when the first fails, and either
                        // failure clears result.
                        if (!TransferTemplates(aseServerId, templatesAdapter, tmplts))
                            result = false;

                        tmplts = configurationSettings.SmsConfigSettings.SmsTemplateList;
                        if (!TransferTemplates(aseServerId, templatesAdapter, tmplts))
                            result = false;

                    }
                }

            }

            // Only a complete transfer writes the configuration rows through Update and then saves
            // the whole object with SaveSettingsToFile. The save runs last, so its full write
            // replaces the partial file update made inside Update. After a failure nothing is
            // written, so the file keeps its old version and the next startup load goes through
            // the transfer again.
            if (result)
            {
                Update(configurationSettings);
                SaveSettingsToFile(configurationSettings);
            }
            else
            {
                // The log line is the only outcome of a failed transfer that the caller can see.
                Logger.LogError("Failed to transfer configuration settings to the database.", "AseConfigurationDataManager",
                    "TransferSettingsFromFileToDb");
            }
        }

        /// <summary>
        /// Ensures that each template has a row and, when serverId is given, a link to that server.
        /// It keeps going after a failure and returns false if any insert or link failed.
        /// </summary>
        private bool TransferTemplates(int? serverId, TemplatesTableAdapter templatesTableAdapter, IEnumerable<Template> templates)
        {
            var result = true;

            // Each template is handled on its own; a failure on one does not stop the rest.
            foreach (var emailTemplate in templates)
            {
                var exists = false;
                int? templateId = null;

                // The whole template table is read again for every template, so an identical
                // template that appears twice in the input reuses the row inserted earlier in this
                // loop.
                var emailTemplates = templatesTableAdapter.GetTemplates();
                if (emailTemplates != null && emailTemplates.Count > 0)
                {
                    foreach (var template in emailTemplates)
                    {
                        // A template is the same only when Path, Identifier and Kind all match.
                        // The same path with a different Kind is inserted as a separate template.
                        exists = template.Path == emailTemplate.Path && template.Identifier == emailTemplate.Identifier &&
                                 template.Kind == emailTemplate.Kind;

                        if (exists)
                        {
                            templateId = template.Id;
                            break;
                        }
                    }
                }
                if (!exists)
                {
                    // A missing id fails the transfer and skips the link below for this template.
                    templateId = templatesTableAdapter.InsertAndReturnId(emailTemplate);
                }
                if (!templateId.HasValue)
                {
                    result = false;
                }

                // Without a server id, the template row is kept but left unlinked.
                if (serverId.HasValue && templateId.HasValue)
                {
                    if (DatabaseManager.AseServersTemplatesTableAdapter == null)
                    {
                        result = false;
                    }
                    else
                    {
                        // The && short-circuits, so Insert runs only when no link exists yet. An
                        // insert that reports zero or fewer rows is a failure.
                        if (!DatabaseManager.AseServersTemplatesTableAdapter.AseServerTemplateExists(serverId.Value, templateId.Value) &&
                            DatabaseManager.AseServersTemplatesTableAdapter.Insert(serverId.Value, templateId.Value) <= 0)
                        {
                            result = false;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Rewrites config.xml with the full settings object as XML and then patches the exe config
        /// through SaveServerSettingsToFile. Errors are logged rather than thrown, so callers
        /// cannot tell whether either file was written.
        /// </summary>
        public void SaveSettingsToFile(ConfigurationSettings configurationSettings)
        {
            try
            {
                // The file is emptied only once it is open: Mono empties it before it reports that a
                // reader holds it, where Windows leaves it whole.
                using (StreamWriter sw = new StreamWriter(new FileStream(_xmlConfigFilePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read)))
                {
                    // OpenOrCreate does not shorten an existing file. Without this step, a shorter
                    // document would leave the tail of the old one after its end.
                    sw.BaseStream.SetLength(0);
                    try
                    {
                        // The XML layout follows the public members of ConfigurationSettings.
                        // LoadSettingsFromFile reads this same file back through
                        // ConfigurationReader.
                        XmlSerializer xS = new XmlSerializer(typeof(ConfigurationSettings));
                        xS.Serialize(sw, configurationSettings);
                    }
                    catch (Exception ex)
                    {
                        // A serialization error is logged here and does not stop the exe config
                        // step that follows the using block.
                        Logger.LogException(ex);
                    }
                    finally
                    {
                        // Closing before the using block ends is harmless: the later Dispose of an
                        // already closed writer does nothing more.
                        sw.Close();
                    }
                }

                // Runs after config.xml is closed and only when opening that file did not throw. A
                // failure in opening it is caught by the outer handler and skips this step.
                SaveServerSettingsToFile(configurationSettings);
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
        }

        /// <summary>
        /// Writes every non-null section of settings as configuration rows, then merges the global
        /// endpoint and connection fields into config.xml. A null settings argument throws. A null
        /// DatabaseManager returns at once without touching the file, while a null configuration
        /// adapter skips only the database part.
        /// </summary>
        public void Update(ConfigurationSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }
            // Returning here also skips UpdateFileSettings, so without a database manager no file
            // change is made either.
            if (_databaseManager == null)
            {
                return;
            }

            try
            {
                // Without this adapter, every database write is skipped, but the file merge at the
                // end still runs.
                if (_databaseManager.AseConfigurationTableAdapter != null)
                {
                    using (DbConnection conn = _databaseManager.CreateNewConnection(true))
                    {
                        // The snapshot is read without conn, so it goes through the adapter's own
                        // connection, while the writes use conn. UpdateValue checks this snapshot
                        // to choose between update and insert, and it is not refreshed during the
                        // call.
                        ASEConfigurationDataTable dataTable = GetConfigSettings();
                        // A null table returns from the whole method, so UpdateFileSettings is
                        // skipped as well.
                        if (dataTable == null)
                        {
                            return;
                        }

                        // Each section is written only when present. A null section leaves its
                        // existing rows unchanged.
                        if (settings.GlobalSettings != null)
                        {
                            UpdateGlobalSettings(dataTable, settings.GlobalSettings, conn);
                        }

                        if (settings.EmailConfigSettings != null)
                        {
                            UpdateEmailConfigSettings(dataTable, settings.EmailConfigSettings, conn);
                        }
                        if (settings.SmsConfigSettings != null)
                        {
                            UpdateSmsConfigSettings(dataTable, settings.SmsConfigSettings, conn);
                        }
                        if (settings.SmartphoneConfigSettings != null)
                        {
                            UpdateSmartphoneConfigSettings(dataTable, settings.SmartphoneConfigSettings, conn);
                        }
                        if (settings.RedundancySettings != null)
                        {
                            UpdateRedundancySettings(dataTable, settings.RedundancySettings, conn);
                        }
                        if (settings.NetworkSettings != null)
                        {
                            UpdateNetworkSettings(dataTable, settings.NetworkSettings, conn);
                        }
                        if (settings.GisSettings != null)
                        {
                            UpdateGisSettings(dataTable, settings.GisSettings, conn);
                        }
                        if (settings.SocialMediaConfigSettings != null)
                        {
                            UpdateSocialMediaConfigSettings(dataTable, settings.SocialMediaConfigSettings, conn);
                        }
                        if (settings.LanguageSettings != null)
                        {
                            UpdateLanguageConfigSettings(dataTable, settings.LanguageSettings, conn);
                        }
                        if (settings.QueueSettings != null)
                        {
                            UpdateQueueSettings(dataTable, settings.QueueSettings, conn);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any database error is logged. The sections written before the error stay
                // written, and the file merge below still runs.
                Logger.LogException(exception);
            }
            // Runs after the database writes and also after a logged database error.
            UpdateFileSettings(settings);
        }

        /// <summary>
        /// Reloads config.xml and copies in only the version, server name, installation path and
        /// the address and port pairs of GlobalSettings, plus the database connection settings,
        /// then saves through UpdateDatabaseConnectionSettings. Every other section is written back
        /// as the file already had it. A null argument leads to no save at all.
        /// </summary>
        public void UpdateFileSettings(ConfigurationSettings configurationSettings)
        {
            // The fresh load means that edits made to the other sections of the in-memory object
            // are not written here.
            ConfigurationSettings configurationSettingsFromFile = LoadSettingsFromFile();
            if (configurationSettings != null)
            {
                
                // GlobalSettings is used without a null test; a null value throws here.
                GlobalSettings globalSettings = configurationSettings.GlobalSettings;
                configurationSettingsFromFile.GlobalSettings.Version = globalSettings.Version;
                configurationSettingsFromFile.GlobalSettings.ServerName = globalSettings.ServerName;
                configurationSettingsFromFile.GlobalSettings.InstallationPath = globalSettings.InstallationPath;
                configurationSettingsFromFile.GlobalSettings.IpAddress = globalSettings.IpAddress;
                configurationSettingsFromFile.GlobalSettings.Port = globalSettings.Port;
                configurationSettingsFromFile.GlobalSettings.AsIpAddress = globalSettings.AsIpAddress;
                configurationSettingsFromFile.GlobalSettings.AsPort = globalSettings.AsPort;
                configurationSettingsFromFile.GlobalSettings.AspClientIpAddress = globalSettings.AspClientIpAddress;
                configurationSettingsFromFile.GlobalSettings.AspClientPort = globalSettings.AspClientPort;
                configurationSettingsFromFile.GlobalSettings.GuiIpAddress = globalSettings.GuiIpAddress;
                configurationSettingsFromFile.GlobalSettings.GuiPort = globalSettings.GuiPort;
                // The merged file object is passed on so that it is not reloaded. The save happens
                // inside that call.
                UpdateDatabaseConnectionSettings(configurationSettings.DatabaseConnectionSettings, configurationSettingsFromFile);
                
            }
        }

        
        /// <summary>
        /// Copies the connection fields into the file's settings, loading them when none are
        /// passed, saves config.xml, and then raises ReconnectToDatabase if IsDirty is set. With a
        /// null databaseConnectionSettings, the file is still saved and the IsDirty value from the
        /// load is kept.
        /// </summary>
        public void UpdateDatabaseConnectionSettings(DatabaseConnectionSettings databaseConnectionSettings, ConfigurationSettings configurationSettingsFromFile)
        {
            // Callers that already hold a freshly loaded object pass it in to avoid a second read.
            ConfigurationSettings configurationSettings = configurationSettingsFromFile ?? LoadSettingsFromFile();
            if (databaseConnectionSettings != null)
            {
                // Cleared before the copies, so after them IsDirty can only be true if the
                // assignments below or the save set it.
                configurationSettings.DatabaseConnectionSettings.IsDirty = false;
                configurationSettings.DatabaseConnectionSettings.DatabaseType = databaseConnectionSettings.DatabaseType;
                // Null strings are stored as empty strings. A null ServerName, for example,
                // becomes "" in the file.
                configurationSettings.DatabaseConnectionSettings.ServerName = databaseConnectionSettings.ServerName ?? String.Empty;
                configurationSettings.DatabaseConnectionSettings.DatabaseName = databaseConnectionSettings.DatabaseName ?? String.Empty;
                configurationSettings.DatabaseConnectionSettings.UserName = databaseConnectionSettings.UserName ?? String.Empty;
                configurationSettings.DatabaseConnectionSettings.Password = databaseConnectionSettings.Password ?? String.Empty;
                configurationSettings.DatabaseConnectionSettings.MaxNumberOfTries = databaseConnectionSettings.MaxNumberOfTries;
            }
            // The file is saved before the event is raised, so handlers run after the new
            // connection values are on disk.
            SaveSettingsToFile(configurationSettings);

            // Reconnection is requested only after a change was flagged. The event is raised on
            // the calling thread.
            if (configurationSettings.DatabaseConnectionSettings.IsDirty)
            {
                OnReconnectToDatabase(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Starts from a default EmailConfigSettings and overwrites only the fields whose row is
        /// present and, for numbers, parses. A MaxSleepTime value of "abc" leaves the default in
        /// place. With no table given, only the email section is queried; the full table also works
        /// because each row's section is checked.
        /// </summary>
        public EmailConfigSettings GetEmailConfigSettings(ASEConfigurationDataTable dataTable = null)
        {
            EmailConfigSettings settings = new EmailConfigSettings();
            // A caller that passes its own table is not queried again, even when the table lacks
            // this section.
            if (dataTable == null)
            {
                dataTable = GetConfigSettings(EmailSection);
            }
            // A missing or empty table returns the defaults unchanged.
            if (dataTable == null || dataTable.Rows.Count <= 0)
            {
                return settings;
            }
            foreach (ASEConfigurationRow row in dataTable.Rows)
            {
                // The section test matters here because InitialSleepTime, MaxSleepTime and
                // MaxNumOfTries also appear in three other sections.
                if (row.ConfigSection == EmailSection)
                {
                    switch (row.ConfigKey)
                    {
                        case InitialSleepTimeKey:
                            int initialSleepTime;
                            if (int.TryParse(row.ConfigValue, out initialSleepTime))
                            {
                                settings.InitialSleepTime = initialSleepTime;
                            }
                            break;
                        case MaxSleepTimeKey:
                            int maxSleepTimeValue;
                            if (int.TryParse(row.ConfigValue, out maxSleepTimeValue))
                            {
                                settings.MaxSleepTime = maxSleepTimeValue;
                            }
                            break;
                        case MaxNumOfTriesKey:
                            int maxNumberOfTriesValue;
                            if (int.TryParse(row.ConfigValue, out maxNumberOfTriesValue))
                            {
                                settings.MaxNumOfTries = maxNumberOfTriesValue;
                            }
                            break;
                        case MaxNumOfSmtpExceptionsKey:
                            int maxNumberOfSmtpExceptionValue;
                            if (int.TryParse(row.ConfigValue, out maxNumberOfSmtpExceptionValue))
                            {
                                settings.MaxNumOfSmtpExceptions = maxNumberOfSmtpExceptionValue;
                            }
                            break;
                        case MaxNumOfRecipientsKey:
                            int maxRecipientsValue;
                            if (int.TryParse(row.ConfigValue, out maxRecipientsValue))
                            {
                                settings.MaxNumOfRecipients = maxRecipientsValue;
                            }
                            break;
                        case MaxNumOfRecipientsInQueueKey:
                            int maxRecipientsInQueueValue;
                            if (int.TryParse(row.ConfigValue, out maxRecipientsInQueueValue))
                            {
                                settings.MaxNumOfRecipientsInQueue = maxRecipientsInQueueValue;
                            }
                            break;
                        // The template paths are taken as stored, without any check that the files
                        // exist.
                        case DefaultAlertTemplatePathKey:
                            settings.DefaultAlertTemplatePath = row.ConfigValue;
                            break;
                        case DefaultEmailTemplatePathKey:
                            settings.DefaultEmailTemplatePath = row.ConfigValue;
                            break;
                        case DefaultNewsletterTemplatePathKey:
                            settings.DefaultNewsletterTemplatePath = row.ConfigValue;
                            break;
                    }
                }
            }

            return settings;
        }

        /// <summary>
        /// Same pattern as the email reader, with two SMS-specific keys. Values that fail to parse
        /// leave the defaults, and rows of other sections are skipped by the section test.
        /// </summary>
        public SmsConfigSettings GetSmsConfigSettings(ASEConfigurationDataTable dataTable = null)
        {
            SmsConfigSettings settings = new SmsConfigSettings();
            if (dataTable == null)
            {
                dataTable = GetConfigSettings(SmsSection);
            }
            if (dataTable == null || dataTable.Rows.Count <= 0)
            {
                return settings;
            }
            foreach (ASEConfigurationRow row in dataTable.Rows)
            {
                // The shared sleep and retry keys are recognised only in SMS rows, so email values
                // with the same keys do not leak in.
                if (row.ConfigSection == SmsSection)
                {
                    switch (row.ConfigKey)
                    {
                        case InitialSleepTimeKey:
                            int initialSleepTime;
                            if (int.TryParse(row.ConfigValue, out initialSleepTime))
                            {
                                settings.InitialSleepTime = initialSleepTime;
                            }
                            break;
                        case MaxSleepTimeKey:
                            int maxSleepTimeValue;
                            if (int.TryParse(row.ConfigValue, out maxSleepTimeValue))
                            {
                                settings.MaxSleepTime = maxSleepTimeValue;
                            }
                            break;
                        case MaxNumOfTriesKey:
                            int maxNumberOfTriesValue;
                            if (int.TryParse(row.ConfigValue, out maxNumberOfTriesValue))
                            {
                                settings.MaxNumOfTries = maxNumberOfTriesValue;
                            }
                            break;
                        case MaxCharsOfSmsMessageKey:
                            int maxCharsOfSmsMessageValue;
                            if (int.TryParse(row.ConfigValue, out maxCharsOfSmsMessageValue))
                            {
                                settings.MaxCharsOfSmsMessage = maxCharsOfSmsMessageValue;
                            }
                            break;
                        case SendConfirmationSmsKey:
                            bool sendConfirmationMessageValue;
                            // UpdateSmsConfigSettings writes bool.ToString, which gives "True" or
                            // "False", and bool.TryParse accepts these in any case. Any other text
                            // leaves the default.
                            if (bool.TryParse(row.ConfigValue, out sendConfirmationMessageValue))
                            {
                                settings.SendConfirmationSms = sendConfirmationMessageValue;
                            }
                            break;
                    }
                }
            }

            return settings;
        }

        /// <summary>
        /// Rows are matched on key alone, without a section test. The full table from
        /// GetAllSettings still gives the right values only while no other section uses these key
        /// names.
        /// </summary>
        public RedundancySettings GetRedundancySettings(ASEConfigurationDataTable dataTable = null)
        {
            RedundancySettings settings = new RedundancySettings();
            if (dataTable == null)
            {
                dataTable = GetConfigSettings(RedundancySection);
            }
            if (dataTable == null || dataTable.Rows.Count <= 0)
            {
                return settings;
            }
            foreach (ASEConfigurationRow row in dataTable.Rows)
            {
                // Text keys are copied as stored; every other key keeps its default unless its
                // value parses as an int.
                switch (row.ConfigKey)
                {
                    case EmailAddressKey:
                        settings.EmailAddress = row.ConfigValue;
                        break;
                    case PhoneNumberKey:
                        settings.PhoneNumber = row.ConfigValue;
                        break;
                    case SmsAccountAliasKey:
                        int intSmsAccountAlias;
                        // Both aliases are stored as integers. A non-numeric value keeps the
                        // default from the RedundancySettings constructor.
                        if (int.TryParse(row.ConfigValue, out intSmsAccountAlias))
                        {
                            settings.SmsAccountAlias = intSmsAccountAlias;
                        }
                        break;
                    case SmtpServerAliasKey:
                        int intSmtpServerAlias;
                        if (int.TryParse(row.ConfigValue, out intSmtpServerAlias))
                        {
                            settings.SmtpServerAlias = intSmtpServerAlias;
                        }
                        break;
                    case MaxNumberOfTriesCheckMainResponseKey:
                        int maxNumOfTriesCheckMainIntValue;
                        if (int.TryParse(row.ConfigValue, out maxNumOfTriesCheckMainIntValue))
                        {
                            settings.MaxNumberOfTriesCheckMainResponse = maxNumOfTriesCheckMainIntValue;
                        }
                        break;
                    case MaxNumberOfTriesCheckBackupResponseKey:
                        int maxNumOfTriesCheckBackupIntValue;
                        if (int.TryParse(row.ConfigValue, out maxNumOfTriesCheckBackupIntValue))
                        {
                            settings.MaxNumberOfTriesCheckBackupResponse = maxNumOfTriesCheckBackupIntValue;
                        }
                        break;
                    case MaxNumberOfTriesCheckRowsKey:
                        int maxNumOfTriesCheckRowsIntValue;
                        if (int.TryParse(row.ConfigValue, out maxNumOfTriesCheckRowsIntValue))
                        {
                            settings.MaxNumberOfTriesCheckRows = maxNumOfTriesCheckRowsIntValue;
                        }
                        break;
                    case MaxNumberOfTriesCheckTaskStatusKey:
                        int maxNumOfTriesCheckTaskStatusIntValue;
                        if (int.TryParse(row.ConfigValue, out maxNumOfTriesCheckTaskStatusIntValue))
                        {
                            settings.MaxNumberOfTriesCheckTaskStatus = maxNumOfTriesCheckTaskStatusIntValue;
                        }
                        break;
                    case TimeIntervalCheckMainResponseKey:
                        int timeIntvCheckMainIntValue;
                        if (int.TryParse(row.ConfigValue, out timeIntvCheckMainIntValue))
                        {
                            settings.TimeIntervalCheckMainResponse = timeIntvCheckMainIntValue;
                        }
                        break;
                    case TimeIntervalCheckBackupResponseKey:
                        int timeIntvCheckBackupIntValue;
                        if (int.TryParse(row.ConfigValue, out timeIntvCheckBackupIntValue))
                        {
                            settings.TimeIntervalCheckBackupResponse = timeIntvCheckBackupIntValue;
                        }
                        break;
                    case TimeIntervalCheckTaskStatusKey:
                        int timeIntvCheckTaskStatusIntValue;
                        if (int.TryParse(row.ConfigValue, out timeIntvCheckTaskStatusIntValue))
                        {
                            settings.TimeIntervalCheckTaskStatus = timeIntvCheckTaskStatusIntValue;
                        }
                        break;
                    case TimeIntervalCheckRowsKey:
                        int timeIntvCheckRowsIntValue;
                        if (int.TryParse(row.ConfigValue, out timeIntvCheckRowsIntValue))
                        {
                            settings.TimeIntervalCheckRows = timeIntvCheckRowsIntValue;
                        }
                        break;
                    case TimeIntervalCheckBackupServersKey:
                        int timeIntvCheckBackupServersIntValue;
                        if (int.TryParse(row.ConfigValue, out timeIntvCheckBackupServersIntValue))
                        {
                            settings.TimeIntervalCheckBackupServers = timeIntvCheckBackupServersIntValue;
                        }
                        break;
                    case AnswerTimeOutKey:
                        int answerTimeOutValue;
                        if (int.TryParse(row.ConfigValue, out answerTimeOutValue))
                        {
                            settings.AnswerTimeOut = answerTimeOutValue;
                        }
                        break;
                    case ActiveOutputQueueSizeKey:
                        int activeOutputQueueSizeValue;
                        if (int.TryParse(row.ConfigValue, out activeOutputQueueSizeValue))
                        {
                            settings.ActiveOutputQueueSize = activeOutputQueueSizeValue;
                        }
                        break;
                    case DelayStartingAlertKey:
                        int delayStartingAlertValue;
                        if (int.TryParse(row.ConfigValue, out delayStartingAlertValue))
                        {
                            settings.DelayStartingAlert = delayStartingAlertValue;
                        }
                        break;
                }
            }
            return settings;
        }

        /// <summary>
        /// Only the four filter and cleanup keys are read, matched by key alone. The other log
        /// fields keep the defaults of a new LogSettings3100. In GetAllSettings this replaces the
        /// file's log object.
        /// </summary>
        public LogSettings3100 GetLogSettings(ASEConfigurationDataTable dataTable = null)
        {
            LogSettings3100 settings = new LogSettings3100();
            if (dataTable == null)
            {
                dataTable = GetConfigSettings(LogSection);
            }
            if (dataTable == null || dataTable.Rows.Count <= 0)
            {
                return settings;
            }
            foreach (ASEConfigurationRow row in dataTable.Rows)
            {
                // The level filter is parsed as an int, while KindFilter below is kept as raw
                // text.
                switch (row.ConfigKey)
                {
                    case LevelFilterKey:
                        int levelFilterValue;
                        if (int.TryParse(row.ConfigValue, out levelFilterValue))
                        {
                            settings.LevelFilter = levelFilterValue;
                        }
                        break;
                    case KindFilterKey:
                        // Stored and returned as one string; this reader does not split or check
                        // it.
                        settings.KindFilter = row.ConfigValue;
                        break;
                    case DeleteTimeIntervalKey:
                        int deleteTimeIntervalValue;
                        if (int.TryParse(row.ConfigValue, out deleteTimeIntervalValue))
                        {
                            settings.DeleteTimeInterval = deleteTimeIntervalValue;
                        }
                        break;
                    case DeleteNumberOfRecordsKey:
                        int deleteNumberOfRecordsValue;
                        if (int.TryParse(row.ConfigValue, out deleteNumberOfRecordsValue))
                        {
                            settings.DeleteNumberOfRecords = deleteNumberOfRecordsValue;
                        }
                        break;
                }
            }
            return settings;
        }

        /// <summary>
        /// Fills the given GlobalSettings in place, or a new one when null, and returns it.
        /// GetAllSettings relies on the in-place fill and ignores the return value.
        /// </summary>
        public GlobalSettings GetGlobalSettings(GlobalSettings globalSettings, ASEConfigurationDataTable dataTable = null)
        {
            // A new object created here is reachable only through the return value.
            if (globalSettings == null)
            {
                globalSettings = new GlobalSettings();
            }
            if (dataTable == null)
            {
                dataTable = GetConfigSettings(GlobalSection);
            }
            if (dataTable == null || dataTable.Rows.Count <= 0)
            {
                return globalSettings;
            }
            foreach (ASEConfigurationRow row in dataTable.Rows)
            {
                switch (row.ConfigKey)
                {
                    // The three values are kept in their string properties; turning them into
                    // typed values is left to GlobalSettings.
                    case DatabaseVersionKey:
                        globalSettings.DatabaseVersionString = row.ConfigValue;
                        break;
                    case MaintenanceTimeSpanKey:
                        globalSettings.MaintenanceTimeSpanString = row.ConfigValue;
                        break;
                    case ExpirationTimeSpanKey:
                        globalSettings.ExpirationTimeSpanString = row.ConfigValue;
                        break;
                }
            }
            return globalSettings;
        }

        /// <summary>
        /// Collects the values into separate authentication and proxy objects and attaches them to
        /// settings at the end. With an empty table, the early return leaves settings exactly as
        /// its constructor made it.
        /// </summary>
        private NetworkSettings GetNetworkSettings(ASEConfigurationDataTable dataTable = null)
        {
            NetworkSettings settings = new NetworkSettings();
            // The objects the constructor made are reused when present; otherwise new ones are
            // created and attached at the end.
            AuthenticationSettings authenticationSettings = settings.AuthenticationSettings ?? new AuthenticationSettings();
            ProxySettings proxySettings = settings.ProxySettings ?? new ProxySettings();

            if (dataTable == null)
            {
                dataTable = GetConfigSettings(NetworkSection);
            }
            if (dataTable == null || dataTable.Rows.Count <= 0)
            {
                return settings;
            }
            foreach (ASEConfigurationRow row in dataTable.Rows)
            {
                switch (row.ConfigKey)
                {
                    case AuthEnabledKey:
                        // boolValue is declared in this case and reused by the later cases,
                        // because all cases of a switch share one scope.
                        bool boolValue;
                        if (bool.TryParse(row.ConfigValue, out boolValue))
                        {
                            authenticationSettings.Enabled = boolValue;
                        }
                        break;
                    case AuthUserNameKey:
                        authenticationSettings.UserName = row.ConfigValue;
                        break;
                    case AuthPasswordKey:
                        authenticationSettings.Password = row.ConfigValue;
                        break;
                    case ProxyEnabledKey:
                        // Each boolean is parsed on its own, so a bad value for one flag leaves
                        // only that flag at its default.
                        if (bool.TryParse(row.ConfigValue, out boolValue))
                        {
                            proxySettings.ProxyEnabled = boolValue;
                        }
                        break;
                    case ProxyAddressKey:
                        proxySettings.ProxyAddress = row.ConfigValue;
                        break;
                    case ProxyPortKey:
                        int intValue;
                        if (int.TryParse(row.ConfigValue, out intValue))
                        {
                            proxySettings.ProxyPort = intValue;
                        }
                        break;
                    case ProxyAuthEnabledKey:
                        if (bool.TryParse(row.ConfigValue, out boolValue))
                        {
                            // The proxy authentication keys write into the AuthenticationSettings
                            // held by proxySettings; no object is created for it here.
                            proxySettings.AuthenticationSettings.Enabled = boolValue;
                        }
                        break;
                    case ProxyUserNameKey:
                        proxySettings.AuthenticationSettings.UserName = row.ConfigValue;
                        break;
                    case ProxyPasswordKey:
                        proxySettings.AuthenticationSettings.Password = row.ConfigValue;
                        break;
                }
            }
            // Attaching at the end keeps any objects created above on the returned settings.
            settings.AuthenticationSettings = authenticationSettings;
            settings.ProxySettings = proxySettings;
            return settings;
        }

        /// <summary>
        /// Reads the single GIS flag by key alone. A value that does not parse as a bool keeps the
        /// default.
        /// </summary>
        public GisSettings GetGisSettings(ASEConfigurationDataTable dataTable = null)
        {
            GisSettings settings = new GisSettings();
            if (dataTable == null)
            {
                dataTable = GetConfigSettings(GisSection);
            }
            if (dataTable == null || dataTable.Rows.Count <= 0)
            {
                return settings;
            }
            foreach (ASEConfigurationRow row in dataTable.Rows)
            {
                switch (row.ConfigKey)
                {
                    case IncludeNoGisDefaultKey:
                        bool boolValue;
                        if (bool.TryParse(row.ConfigValue, out boolValue))
                        {
                            settings.IncludeNoGisDefault = boolValue;
                        }
                        break;
                }
            }

            return settings;
        }

        /// <summary>
        /// Reads the default country and language codes as raw strings by key alone. An absent row
        /// keeps the LanguageSettings default.
        /// </summary>
        public LanguageSettings GetLanguageSettings(ASEConfigurationDataTable dataTable = null)
        {
            LanguageSettings settings = new LanguageSettings();
            if (dataTable == null)
            {
                dataTable = GetConfigSettings(LanguageSection);
            }
            if (dataTable == null || dataTable.Rows.Count <= 0)
            {
                return settings;
            }
            foreach (ASEConfigurationRow row in dataTable.Rows)
            {
                switch (row.ConfigKey)
                {
                    case DefaultCountryCodeKey:
                        settings.DefaultCountryCode = row.ConfigValue;
                        break;
                    case DefaultLanguageCodeKey:
                        settings.DefaultLanguageCode = row.ConfigValue;
                        break;
                }
            }

            return settings;
        }

        /// <summary>
        /// Same pattern as the email reader, with smartphone keys declared as local constants. Each
        /// value is written only when present and, for numbers and flags, when it parses.
        /// </summary>
        public SmartphoneConfigSettings GetSmartphoneConfigSettings(ASEConfigurationDataTable dataTable = null)
        {
            SmartphoneConfigSettings settings = new SmartphoneConfigSettings();
            // These literals are repeated in UpdateSmartphoneConfigSettings. A rename must be made
            // in both places, or rows written there would no longer be read here.
            const string section = "SmartphoneConfigSettings";

            const string maxNumberOfLocationHistory = "MaxNumberOfLocationHistory";
            const string maxNumberOfFailsKey = "MaxNumOfFails";
            const string expirationTime = "ExpirationTime";

            const string defaultBadgeEnabled = "DefaultBadgeEnabled";
            const string defaultSoundEnabled = "DefaultSoundEnabled";
            const string activeOutputQueueSizeIphone = "ActiveOutputQueueSizeIphone";
            const string http2Enabled = "Http2Enabled";

            const string silentPushInterval = "SilentPushInterval";

            if (dataTable == null)
            {
                dataTable = GetConfigSettings(section);
            }
            if (dataTable == null || dataTable.Rows.Count <= 0)
            {
                return settings;
            }
            foreach (ASEConfigurationRow row in dataTable.Rows)
            {
                // The section test keeps the shared sleep and retry keys of other sections from
                // overwriting the smartphone values.
                if (row.ConfigSection == section)
                {
                    switch (row.ConfigKey)
                    {
                        case InitialSleepTimeKey:
                            int initialSleepTime;
                            if (int.TryParse(row.ConfigValue, out initialSleepTime))
                            {
                                settings.InitialSleepTime = initialSleepTime;
                            }
                            break;
                        case MaxSleepTimeKey:
                            int maxSleepTimeValue;
                            if (int.TryParse(row.ConfigValue, out maxSleepTimeValue))
                            {
                                settings.MaxSleepTime = maxSleepTimeValue;
                            }
                            break;
                        case MaxNumOfTriesKey:
                            int maxNumberOfTriesValue;
                            if (int.TryParse(row.ConfigValue, out maxNumberOfTriesValue))
                            {
                                settings.MaxNumOfTries = maxNumberOfTriesValue;
                            }
                            break;
                        case maxNumberOfLocationHistory:
                            int maxNumberOfLocationHistoryValue;
                            if (int.TryParse(row.ConfigValue, out maxNumberOfLocationHistoryValue))
                            {
                                settings.MaxNumberOfLocationHistory = maxNumberOfLocationHistoryValue;
                            }
                            break;
                        case maxNumberOfFailsKey:
                            int maxNumberOfFailsValue;
                            if (int.TryParse(row.ConfigValue, out maxNumberOfFailsValue))
                            {
                                settings.MaxNumberOfFails = maxNumberOfFailsValue;
                            }
                            break;
                        case expirationTime:
                            int expirationTimeRead;
                            if (int.TryParse(row.ConfigValue, out expirationTimeRead))
                            {
                                settings.ExpirationTime = expirationTimeRead;
                            }
                            break;
                        case defaultBadgeEnabled:
                            bool defaultBadgeValue;
                            if (bool.TryParse(row.ConfigValue, out defaultBadgeValue))
                            {
                                settings.DefaultBadgeEnabled = defaultBadgeValue;
                            }
                            break;
                        case defaultSoundEnabled:
                            bool defaultSoundValue;
                            if (bool.TryParse(row.ConfigValue, out defaultSoundValue))
                            {
                                settings.DefaultSoundEnabled = defaultSoundValue;
                            }
                            break;
                        case activeOutputQueueSizeIphone:
                            int activeOutputQueueSizeIphoneValue;
                            if (int.TryParse(row.ConfigValue, out activeOutputQueueSizeIphoneValue))
                            {
                                settings.ActiveOutputQueueSizeIphone = activeOutputQueueSizeIphoneValue;
                            }
                            break;
                        case http2Enabled:
                            bool http2Value;
                            if (bool.TryParse(row.ConfigValue, out http2Value))
                            {
                                settings.Http2Enabled = http2Value;
                            }
                            break;
                        case silentPushInterval:
                            int silentPushIntervalVal;
                            if (int.TryParse(row.ConfigValue, out silentPushIntervalVal))
                            {
                                settings.SilentPushInterval = silentPushIntervalVal;
                            }
                            break;

                    }
                }
            }
            return settings;
        }

        /// <summary>
        /// Reads only the three shared sleep and retry keys, filtered to the social media section.
        /// Unparsable values keep the defaults.
        /// </summary>
        public SocialMediaConfigSettings GetSocialMediaConfigSettings(ASEConfigurationDataTable dataTable = null)
        {
            SocialMediaConfigSettings settings = new SocialMediaConfigSettings();
            if (dataTable == null)
            {
                dataTable = GetConfigSettings(SocialMediaSection);
            }
            if (dataTable == null || dataTable.Rows.Count <= 0)
            {
                return settings;
            }
            foreach (ASEConfigurationRow row in dataTable.Rows)
            {
                // Without this test, the email or SMS values for the same three keys would be
                // taken.
                if (row.ConfigSection == SocialMediaSection)
                {
                    switch (row.ConfigKey)
                    {
                        case InitialSleepTimeKey:
                            int initialSleepTime;
                            if (int.TryParse(row.ConfigValue, out initialSleepTime))
                            {
                                settings.InitialSleepTime = initialSleepTime;
                            }
                            break;
                        case MaxSleepTimeKey:
                            int maxSleepTimeValue;
                            if (int.TryParse(row.ConfigValue, out maxSleepTimeValue))
                            {
                                settings.MaxSleepTime = maxSleepTimeValue;
                            }
                            break;
                        case MaxNumOfTriesKey:
                            int maxNumberOfTriesValue;
                            if (int.TryParse(row.ConfigValue, out maxNumberOfTriesValue))
                            {
                                settings.MaxNumOfTries = maxNumberOfTriesValue;
                            }
                            break;
                    }
                }
            }

            return settings;
        }

        /// <summary>
        /// Reads the queue connection fields and the JSON mapping. The mapping is then checked and
        /// replaced by a default when it is blank or not a JSON object of strings.
        /// </summary>
        public QueueSettings GetQueueSettings(ASEConfigurationDataTable dataTable = null)
        {
            QueueSettings settings = new QueueSettings();
            // The same literal is used by UpdateQueueSettings, so both must change together.
            const string section = "QueueSettings";

            if (dataTable == null)
            {
                dataTable = GetConfigSettings(section);
            }
            if (dataTable == null || dataTable.Rows.Count <= 0)
            {
                return settings;
            }
            foreach (ASEConfigurationRow row in dataTable.Rows)
            {
                switch (row.ConfigKey)
                {
                    case QueueHostNameKey:
                        settings.HostName = row.ConfigValue;
                        break;
                    case QueuePortKey:
                        // Unlike the other readers, this uses int.Parse. A non-numeric or
                        // out-of-range port throws and ends the whole read, including the read in
                        // GetAllSettings.
                        settings.Port = int.Parse(row.ConfigValue);
                        break;
                    case QueueUserNameKey:
                        settings.UserName = row.ConfigValue;
                        break;
                    case QueuePasswordKey:
                        settings.Password = row.ConfigValue;
                        break;
                    case QueueNameKey:
                        settings.QueueName = row.ConfigValue;
                        break;
                    case QueueMappingKey:
                        settings.Mapping = row.ConfigValue;
                        break;
                    default:
                        break;
                }
            }

            try
            {
                // The mapping is deserialized only as a check; the resulting dictionary is
                // discarded.
                if (!string.IsNullOrWhiteSpace(settings.Mapping))
                {
                    // A JSON object of strings passes. Text such as "[1,2]" throws and leads to
                    // the reset below.
                    JsonConvert.DeserializeObject<Dictionary<string, string>>(settings.Mapping);
                }
            }
            catch(Exception ex)
            {
                Logger.LogException(ex);
                // Clearing the mapping makes the next step install the default mapping.
                settings.Mapping = null;
            }

            // The default maps every queue tag to an empty string, so callers always get a JSON
            // object with all tags present. It is stored in the database only when a later Update
            // writes QueueSettings.
            if (string.IsNullOrWhiteSpace(settings.Mapping))
            {
                var @default = new Dictionary<string, string>
                {
                    [QueueConstants.DescriptionTag] = "",
                    [QueueConstants.KindTag] = "",
                    [QueueConstants.UniqueidentifierTag] = "",
                    [QueueConstants.DeviceidTag] = "",
                    [QueueConstants.DevicenameTag] = "",
                    [QueueConstants.AppidTag] = "",
                    [QueueConstants.AppversionTag] = "",
                    [QueueConstants.LatitudeTag] = "",
                    [QueueConstants.LongitudeTag] = "",
                    [QueueConstants.RadiusTag] = "",
                    [QueueConstants.LocationdatetimeTag] = "",
                    [QueueConstants.PushidTag] = "",
                    [QueueConstants.SmartphoneappuniquenameTag] = "",
                    [QueueConstants.GroupidlistTag] = "",
                    [QueueConstants.CountryTag] = "",
                    [QueueConstants.LanguageTag] = "",
                    [QueueConstants.LocationsTag] = "",
                    [QueueConstants.NameTag] = "",
                    [QueueConstants.PhoneNumberTag] = "",
                    [QueueConstants.EmailAddressTag] = "",
                    [QueueConstants.EdprTag] = ""
                };

                // Serialized as one JSON object whose keys are the tag constants, for example
                // "{\"tag\":\"\"}" per entry.
                settings.Mapping = JsonConvert.SerializeObject(@default);
            }

            return settings;
        }

        /// <summary>
        /// Passes straight through to the configuration adapter; a null DatabaseManager throws
        /// here.
        /// </summary>
        public string GetNumberOfDbConnections()
        {
            return _databaseManager.AseConfigurationTableAdapter.GetActiveConnections();
        }

        #endregion

        #region Private
        /// <summary>
        /// Handlers run synchronously on the calling thread, with this manager as the sender.
        /// </summary>
        private void OnReconnectToDatabase(EventArgs args)
        {
            if (ReconnectToDatabase != null)
            {
                ReconnectToDatabase(this, args);
            }
        }

        /// <summary>
        /// Edits the application's exe .config file directly as XML. It copies the GUI, AS and ASP
        /// client addresses and ports from GlobalSettings into the settings element, removes the
        /// UriRequestString user setting and the ServerConfigSection declaration and element, then
        /// saves. Errors, including a file that cannot be loaded, are logged rather than thrown.
        /// </summary>
        private void SaveServerSettingsToFile(ConfigurationSettings configurationSettings)
        {
            try
            {
                // The Configuration API is used only to find the path of the running executable's
                // config file; the editing itself is done on the raw XML.
                string configFile =
                    System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None).FilePath;

                XmlDocument config = new XmlDocument();
                // Loading the whole document means that unrelated content is kept and written back
                // unchanged by the Save at the end.
                config.Load(configFile);
                // The first element with the server or, failing that, the service settings name
                // anywhere in the document is used. Without either, the whole method returns, and
                // the removals below are skipped as well.
                XmlNode appSettings = config.SelectSingleNode("//" + "Cylerio.ASE.Server.Properties.Settings");
                if (appSettings == null)
                {
                    appSettings = config.SelectSingleNode("//" + "Cylerio.ASE.Service.Properties.Settings");
                }

                if (appSettings == null)
                {
                    return;
                }

                string xPath;
                XmlNode node;
                {
                    // Cleared here, so the flag reflects only what this scan changed.
                    IpEndPointsChanged = false;
                    foreach (XmlNode itemNode in appSettings.ChildNodes)
                    {
                        // Comments and other non-element nodes are skipped; every element is
                        // expected to carry a name attribute.
                        if (itemNode.NodeType != XmlNodeType.Element)
                            continue;

                        string name = itemNode.Attributes["name"].Value;
                        if (!string.IsNullOrEmpty(name))
                        {
                            // The first child is taken as the value element, and values are
                            // compared as text. A stored "08080" differs from 8080.ToString() and
                            // is rewritten, which sets IpEndPointsChanged.
                            XmlNode firstChild = itemNode.FirstChild;
                            switch (name)
                            {
                                // The setting names are matched exactly and case-sensitively, so
                                // "GuiIpAddress" would not match. Unknown names are left
                                // untouched.
                                case "GuiIPAddress":
                                    if (!string.Equals(firstChild.InnerText,
                                                        configurationSettings.GlobalSettings.GuiIpAddressString))
                                    {
                                        firstChild.InnerText =
                                            configurationSettings.GlobalSettings.GuiIpAddressString;
                                        // The flag is raised only on a real difference, so a save
                                        // with unchanged endpoints leaves it false.
                                        IpEndPointsChanged = true;
                                    }
                                    break;
                                case "GuiPort":
                                    if (!string.Equals(firstChild.InnerText,
                                                configurationSettings.GlobalSettings.GuiPort.ToString()))
                                    {
                                        firstChild.InnerText = configurationSettings.GlobalSettings.GuiPort.ToString();
                                        IpEndPointsChanged = true;
                                    }
                                    break;
                                case "ASIPAddress":
                                    if (!string.Equals(firstChild.InnerText,
                                                        configurationSettings.GlobalSettings.AsIpAddressString))
                                    {
                                        firstChild.InnerText =
                                                    configurationSettings.GlobalSettings.AsIpAddressString;
                                        IpEndPointsChanged = true;
                                    }
                                    break;
                                case "ASPort":
                                    if (!string.Equals(firstChild.InnerText,
                                                configurationSettings.GlobalSettings.AsPort.ToString()))
                                    {
                                        // itemNode.FirstChild is the same node as firstChild
                                        // above; either form updates the same value.
                                        itemNode.FirstChild.InnerText =
                                            configurationSettings.GlobalSettings.AsPort.ToString();
                                        IpEndPointsChanged = true;
                                    }
                                    break;
                                case "ASPClientIPAddress":
                                    if (!string.Equals(firstChild.InnerText,
                                                        configurationSettings.GlobalSettings.AspClientIpAddressString))
                                    {
                                        itemNode.FirstChild.InnerText =
                                            configurationSettings.GlobalSettings.AspClientIpAddressString;
                                        IpEndPointsChanged = true;
                                    }
                                    break;
                                case "ASPClientPort":
                                    if (!string.Equals(firstChild.InnerText,
                                                configurationSettings.GlobalSettings.AspClientPort.ToString()))
                                    {
                                        itemNode.FirstChild.InnerText =
                                            configurationSettings.GlobalSettings.AspClientPort.ToString();
                                        IpEndPointsChanged = true;
                                    }
                                    break;
                            }
                        }
                    }
                }
                // This second lookup uses a fixed path under userSettings, while the scan above
                // used the first matching element anywhere in the document.
                xPath = "configuration/userSettings/Cylerio.ASE.Server.Properties.Settings";
                XmlNode xmlNode = config.SelectSingleNode(xPath);
                if (xmlNode == null)
                {
                    xPath = "configuration/userSettings/Cylerio.ASE.Service.Properties.Settings";
                    xmlNode = config.SelectSingleNode(xPath);
                }
                if (xmlNode != null)
                {
                    // The path points at the value element, and its parent setting element is what
                    // gets removed. That parent is a direct child of xmlNode because of the path
                    // used.
                    xPath = xPath + "/setting[@name='UriRequestString']/value";
                    XmlNode uriRequestStringNode = config.SelectSingleNode(xPath);
                    if (uriRequestStringNode != null)
                    {
                        // Only the first match is removed; the lookup is not repeated.
                        xmlNode.RemoveChild(uriRequestStringNode.ParentNode);
                    }
                }
                // The declaration of the custom section is removed here and the section element
                // itself below.
                xPath = "configuration/configSections/section[@name='Cylerio.ServerConfigSection']";
                node = config.SelectSingleNode(xPath);
                if (node != null)
                {
                    node.ParentNode.RemoveChild(node);
                }

                // Both the declaration and the element go. Removing only the declaration would
                // leave an undeclared section, which System.Configuration rejects when it loads
                // the file.
                xPath = @"configuration/Cylerio.ServerConfigSection";
                node = config.SelectSingleNode(xPath);
                if (node != null)
                {
                    node.ParentNode.RemoveChild(node);
                }

                // The file is written back even when nothing changed.
                config.Save(configFile);
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
        }

        /// <summary>
        /// Chooses the adapter overload by whether a connection is supplied. Callers pass no
        /// section to get every section, as GetAllSettings does.
        /// </summary>
        private ASEConfigurationDataTable GetConfigSettings(string section = null, DbConnection dbConnection = null)
        {
            // Without a connection, the adapter runs the query on a connection of its own.
            if (dbConnection == null)
            {
                return _databaseManager.AseConfigurationTableAdapter.GetConfigSettings(section);
            }
            else
            {
                return _databaseManager.AseConfigurationTableAdapter.GetConfigSettings(dbConnection, section);
            }
        }

        /// <summary>
        /// Each field becomes one row of the email section, with numbers written as their ToString
        /// text. A null adapter makes the method a no-op.
        /// </summary>
        private void UpdateEmailConfigSettings(DataTable dataTable, EmailConfigSettings emailConfigSettings, DbConnection dbConnection)
        {
            if (emailConfigSettings == null)
            {
                throw new ArgumentNullException("emailConfigSettings");
            }
            if (_databaseManager.AseConfigurationTableAdapter == null)
            {
                return;
            }

            UpdateValue(dataTable, InitialSleepTimeKey, emailConfigSettings.InitialSleepTime.ToString(),
                EmailSection, dbConnection);
            UpdateValue(dataTable, MaxSleepTimeKey, emailConfigSettings.MaxSleepTime.ToString(),
                EmailSection, dbConnection);
            UpdateValue(dataTable, MaxNumOfTriesKey, emailConfigSettings.MaxNumOfTries.ToString(),
                EmailSection, dbConnection);
            UpdateValue(dataTable, MaxNumOfSmtpExceptionsKey, emailConfigSettings.MaxNumOfSmtpExceptions.ToString(),
                EmailSection, dbConnection);
            UpdateValue(dataTable, MaxNumOfRecipientsKey, emailConfigSettings.MaxNumOfRecipients.ToString(),
                EmailSection, dbConnection);
            UpdateValue(dataTable, MaxNumOfRecipientsInQueueKey,
                emailConfigSettings.MaxNumOfRecipientsInQueue.ToString(),
                EmailSection, dbConnection);
            // The template paths are passed as they are, so a null path reaches the adapter as
            // null.
            UpdateValue(dataTable, DefaultAlertTemplatePathKey, emailConfigSettings.DefaultAlertTemplatePath,
                EmailSection, dbConnection);
            UpdateValue(dataTable, DefaultNewsletterTemplatePathKey, emailConfigSettings.DefaultNewsletterTemplatePath,
                EmailSection, dbConnection);
            UpdateValue(dataTable, DefaultEmailTemplatePathKey, emailConfigSettings.DefaultEmailTemplatePath,
                EmailSection, dbConnection);
        }

        /// <summary>
        /// Writes the five SMS fields into the SMS section, in the same text forms that
        /// GetSmsConfigSettings parses back.
        /// </summary>
        private void UpdateSmsConfigSettings(DataTable dataTable, SmsConfigSettings smsConfigSettings, DbConnection dbConnection)
        {
            if (smsConfigSettings == null)
            {
                throw new ArgumentNullException("smsConfigSettings");
            }
            if (_databaseManager.AseConfigurationTableAdapter == null)
            {
                return;
            }


            UpdateValue(dataTable, InitialSleepTimeKey, smsConfigSettings.InitialSleepTime.ToString(),
                SmsSection, dbConnection);
            UpdateValue(dataTable, MaxSleepTimeKey, smsConfigSettings.MaxSleepTime.ToString(),
                SmsSection, dbConnection);
            UpdateValue(dataTable, MaxNumOfTriesKey, smsConfigSettings.MaxNumOfTries.ToString(),
                SmsSection, dbConnection);
            UpdateValue(dataTable, MaxCharsOfSmsMessageKey, smsConfigSettings.MaxCharsOfSmsMessage.ToString(),
                SmsSection, dbConnection);
            // Written as "True" or "False", which bool.TryParse reads back.
            UpdateValue(dataTable, SendConfirmationSmsKey, smsConfigSettings.SendConfirmationSms.ToString(),
                SmsSection, dbConnection);
        }

        /// <summary>
        /// Writes the eleven smartphone fields as text rows, using key literals that must match
        /// those in GetSmartphoneConfigSettings.
        /// </summary>
        private void UpdateSmartphoneConfigSettings(DataTable dataTable,
            SmartphoneConfigSettings smartphoneConfigSettings, DbConnection dbConnection)
        {
            if (smartphoneConfigSettings == null)
            {
                throw new ArgumentNullException("smartphoneConfigSettings");
            }
            if (_databaseManager.AseConfigurationTableAdapter == null)
            {
                return;
            }

            // These literals repeat the reader's; a key changed on only one side stops
            // round-tripping.
            const string maxNumberOfLocationHistory = "MaxNumberOfLocationHistory";
            const string maxNumberOfFailsKey = "MaxNumOfFails";
            const string expirationTime = "ExpirationTime";

            const string defaultBadgeEnabled = "DefaultBadgeEnabled";
            const string defaultSoundEnabled = "DefaultSoundEnabled";
            const string activeOutputQueueSizeIphone = "ActiveOutputQueueSizeIphone";
            const string http2Enabled = "Http2Enabled";
            const string section = "SmartphoneConfigSettings";

            const string silentPushInterval = "SilentPushInterval";

            UpdateValue(dataTable, InitialSleepTimeKey, smartphoneConfigSettings.InitialSleepTime.ToString(),
                section, dbConnection);
            UpdateValue(dataTable, MaxSleepTimeKey, smartphoneConfigSettings.MaxSleepTime.ToString(),
                section, dbConnection);
            UpdateValue(dataTable, MaxNumOfTriesKey, smartphoneConfigSettings.MaxNumOfTries.ToString(),
                section, dbConnection);
            UpdateValue(dataTable, maxNumberOfLocationHistory, smartphoneConfigSettings.MaxNumberOfLocationHistory.ToString(),
                section, dbConnection);
            UpdateValue(dataTable, maxNumberOfFailsKey, smartphoneConfigSettings.MaxNumberOfFails.ToString(),
                section, dbConnection);
            UpdateValue(dataTable, expirationTime, smartphoneConfigSettings.ExpirationTime.ToString(),
                section, dbConnection);
            UpdateValue(dataTable, defaultBadgeEnabled, smartphoneConfigSettings.DefaultBadgeEnabled.ToString(),
                section, dbConnection);
            UpdateValue(dataTable, defaultSoundEnabled, smartphoneConfigSettings.DefaultSoundEnabled.ToString(),
                section, dbConnection);
            UpdateValue(dataTable, activeOutputQueueSizeIphone, smartphoneConfigSettings.ActiveOutputQueueSizeIphone.ToString(),
                section, dbConnection);
            UpdateValue(dataTable, http2Enabled, smartphoneConfigSettings.Http2Enabled.ToString(),
                section, dbConnection);
            UpdateValue(dataTable, silentPushInterval, smartphoneConfigSettings.SilentPushInterval.ToString(),
                section, dbConnection);
        }

        /// <summary>
        /// Writes only the three shared sleep and retry values, under the social media section.
        /// </summary>
        private void UpdateSocialMediaConfigSettings(DataTable dataTable,
            SocialMediaConfigSettings socialMediaConfigSettings, DbConnection dbConnection)
        {
            if (socialMediaConfigSettings == null)
            {
                throw new ArgumentNullException("socialMediaConfigSettings");
            }
            if (_databaseManager.AseConfigurationTableAdapter == null)
            {
                return;
            }

            UpdateValue(dataTable, InitialSleepTimeKey, socialMediaConfigSettings.InitialSleepTime.ToString(),
                SocialMediaSection, dbConnection);
            UpdateValue(dataTable, MaxSleepTimeKey, socialMediaConfigSettings.MaxSleepTime.ToString(),
                SocialMediaSection, dbConnection);
            UpdateValue(dataTable, MaxNumOfTriesKey, socialMediaConfigSettings.MaxNumOfTries.ToString(),
                SocialMediaSection, dbConnection);
        }

        /// <summary>
        /// Writes every redundancy field; null strings become empty values so that a row is always
        /// present.
        /// </summary>
        private void UpdateRedundancySettings(DataTable dataTable, RedundancySettings redundancySettings, DbConnection dbConnection)
        {
            if (redundancySettings == null)
            {
                throw new ArgumentNullException("redundancySettings");
            }
            if (_databaseManager.AseConfigurationTableAdapter == null)
            {
                return;
            }

            // A null email address is stored as "", so reading it back gives an empty string
            // rather than null.
            UpdateValue(dataTable, EmailAddressKey, redundancySettings.EmailAddress ?? "", RedundancySection,
                dbConnection);
            UpdateValue(dataTable, PhoneNumberKey, redundancySettings.PhoneNumber ?? "", RedundancySection,
                dbConnection);
            UpdateValue(dataTable, SmsAccountAliasKey, redundancySettings.SmsAccountAlias.ToString(),
                RedundancySection, dbConnection);
            UpdateValue(dataTable, SmtpServerAliasKey, redundancySettings.SmtpServerAlias.ToString(),
                RedundancySection, dbConnection);
            UpdateValue(dataTable, MaxNumberOfTriesCheckMainResponseKey,
                redundancySettings.MaxNumberOfTriesCheckMainResponse.ToString(), RedundancySection, dbConnection);
            UpdateValue(dataTable, MaxNumberOfTriesCheckBackupResponseKey,
                redundancySettings.MaxNumberOfTriesCheckBackupResponse.ToString(), RedundancySection, dbConnection);
            UpdateValue(dataTable, MaxNumberOfTriesCheckRowsKey,
                redundancySettings.MaxNumberOfTriesCheckRows.ToString(), RedundancySection, dbConnection);
            UpdateValue(dataTable, MaxNumberOfTriesCheckTaskStatusKey,
                redundancySettings.MaxNumberOfTriesCheckTaskStatus.ToString(), RedundancySection, dbConnection);
            UpdateValue(dataTable, TimeIntervalCheckMainResponseKey,
                redundancySettings.TimeIntervalCheckMainResponse.ToString(), RedundancySection, dbConnection);
            UpdateValue(dataTable, TimeIntervalCheckBackupResponseKey,
                redundancySettings.TimeIntervalCheckBackupResponse.ToString(), RedundancySection, dbConnection);
            UpdateValue(dataTable, TimeIntervalCheckTaskStatusKey,
                        redundancySettings.TimeIntervalCheckTaskStatus.ToString(), RedundancySection, dbConnection);
            UpdateValue(dataTable, TimeIntervalCheckRowsKey,
                redundancySettings.TimeIntervalCheckRows.ToString(), RedundancySection, dbConnection);
            UpdateValue(dataTable, TimeIntervalCheckBackupServersKey,
                redundancySettings.TimeIntervalCheckBackupServers.ToString(), RedundancySection, dbConnection);
            UpdateValue(dataTable, AnswerTimeOutKey,
                redundancySettings.AnswerTimeOut.ToString(), RedundancySection, dbConnection);
            UpdateValue(dataTable, ActiveOutputQueueSizeKey,
                redundancySettings.ActiveOutputQueueSize.ToString(), RedundancySection, dbConnection);
            UpdateValue(dataTable, DelayStartingAlertKey,
                redundancySettings.DelayStartingAlert.ToString(), RedundancySection, dbConnection);
        }

        /// <summary>
        /// Writes the three global values. The version row is written only when DatabaseVersion is
        /// set, so an unset version leaves any stored row as it is.
        /// </summary>
        private void UpdateGlobalSettings(DataTable dataTable, GlobalSettings globalSettings, DbConnection dbConnection)
        {
            if (globalSettings == null)
            {
                throw new ArgumentNullException("globalSettings");
            }
            if (_databaseManager.AseConfigurationTableAdapter == null)
            {
                return;
            }
            // The check uses the typed DatabaseVersion while the stored text comes from
            // DatabaseVersionString.
            if (globalSettings.DatabaseVersion != null)
            {
                UpdateValue(dataTable, DatabaseVersionKey, globalSettings.DatabaseVersionString ?? "",
                GlobalSection, dbConnection);
            }
            UpdateValue(dataTable, MaintenanceTimeSpanKey, globalSettings.MaintenanceTimeSpanString ?? "",
                GlobalSection, dbConnection);
            UpdateValue(dataTable, ExpirationTimeSpanKey, globalSettings.ExpirationTimeSpanString ?? "",
                GlobalSection, dbConnection);
        }

        /// <summary>
        /// Writes the authentication and proxy values only for the parts that are present. Booleans
        /// and the port are written as text, and null strings become "".
        /// </summary>
        private void UpdateNetworkSettings(DataTable dataTable, NetworkSettings networkSettings, DbConnection dbConnection)
        {
            if (networkSettings == null)
            {
                throw new ArgumentNullException("networkSettings");
            }
            if (_databaseManager.AseConfigurationTableAdapter == null)
            {
                return;
            }
            // A null AuthenticationSettings leaves its three rows unchanged.
            if (networkSettings.AuthenticationSettings != null)
            {
                var authenticationSettings = networkSettings.AuthenticationSettings;
                UpdateValue(dataTable, AuthEnabledKey, authenticationSettings.Enabled.ToString(), NetworkSection,
                    dbConnection);
                UpdateValue(dataTable, AuthUserNameKey, authenticationSettings.UserName ?? "", NetworkSection,
                    dbConnection);
                UpdateValue(dataTable, AuthPasswordKey, authenticationSettings.Password ?? "", NetworkSection,
                    dbConnection);
            }
            if (networkSettings.ProxySettings != null)
            {
                var proxySettings = networkSettings.ProxySettings;
                UpdateValue(dataTable, ProxyEnabledKey, proxySettings.ProxyEnabled.ToString(), NetworkSection,
                    dbConnection);
                UpdateValue(dataTable, ProxyAddressKey, proxySettings.ProxyAddress ?? "", NetworkSection,
                    dbConnection);
                UpdateValue(dataTable, ProxyPortKey, proxySettings.ProxyPort.ToString(), NetworkSection,
                    dbConnection);
                // The proxy authentication rows are written only when the proxy carries an
                // AuthenticationSettings object.
                if (proxySettings.AuthenticationSettings != null)
                {
                    var authenticationSettings = proxySettings.AuthenticationSettings;
                    UpdateValue(dataTable, ProxyAuthEnabledKey, authenticationSettings.Enabled.ToString(), NetworkSection,
                        dbConnection);
                    UpdateValue(dataTable, ProxyUserNameKey, authenticationSettings.UserName ?? "", NetworkSection,
                        dbConnection);
                    UpdateValue(dataTable, ProxyPasswordKey, authenticationSettings.Password ?? "", NetworkSection,
                        dbConnection);
                }
            }
        }

        /// <summary>
        /// Writes the single GIS flag as "True" or "False".
        /// </summary>
        private void UpdateGisSettings(DataTable dataTable, GisSettings gisSettings, DbConnection dbConnection)
        {
            if (gisSettings == null)
            {
                throw new ArgumentNullException("gisSettings");
            }
            if (_databaseManager.AseConfigurationTableAdapter == null)
            {
                return;
            }

            UpdateValue(dataTable, IncludeNoGisDefaultKey, gisSettings.IncludeNoGisDefault.ToString(), GisSection,
                dbConnection);
        }

        /// <summary>
        /// Writes the two codes as they are; a null code reaches the adapter as null rather than
        /// "".
        /// </summary>
        private void UpdateLanguageConfigSettings(DataTable dataTable, LanguageSettings settings, DbConnection dbConnection)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            if (_databaseManager.AseConfigurationTableAdapter == null)
            {
                return;
            }

            // No null replacement here, unlike the redundancy and network writers.
            UpdateValue(dataTable, DefaultCountryCodeKey, settings.DefaultCountryCode, LanguageSection, dbConnection);
            UpdateValue(dataTable, DefaultLanguageCodeKey, settings.DefaultLanguageCode, LanguageSection, dbConnection);

        }

        /// <summary>
        /// Writes the queue connection fields and the mapping text, then inserts or updates each
        /// queue rule over the same connection.
        /// </summary>
        private void UpdateQueueSettings(DataTable dataTable, QueueSettings settings, DbConnection dbConnection)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            if (_databaseManager.AseConfigurationTableAdapter == null)
            {
                return;
            }

            // Must match the literal in GetQueueSettings, or the rows written here would not be
            // read back.
            const string section = "QueueSettings";

            UpdateValue(dataTable, QueueHostNameKey, settings.HostName, section, dbConnection);
            UpdateValue(dataTable, QueuePortKey, settings.Port.ToString(), section, dbConnection);
            UpdateValue(dataTable, QueueUserNameKey, settings.UserName, section, dbConnection);
            UpdateValue(dataTable, QueuePasswordKey, settings.Password, section, dbConnection);
            UpdateValue(dataTable, QueueNameKey, settings.QueueName, section, dbConnection);
            UpdateValue(dataTable, QueueMappingKey, settings.Mapping, section, dbConnection);

            // Rules are only inserted or updated; a rule absent from the list keeps its database
            // row.
            if (settings.QueueRules!=null)
            {
                foreach(var queueRule in settings.QueueRules)
                {
                    // A rule with an Id of 0 or less is new. The returned id is stored on the
                    // rule, so a later Update with the same object updates the row instead of
                    // inserting it again.
                    if(queueRule.Id<=0)
                    {
                        queueRule.Id = _databaseManager.QueueRulesTableAdapter.InsertAndReturnIdQuery(queueRule, dbConnection);
                    }
                    else
                    {
                        _databaseManager.QueueRulesTableAdapter.UpdateQuery(queueRule, dbConnection);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts or updates one row, choosing by whether the snapshot already has that section
        /// and key. A negative result is logged as an error and zero as no row affected. Nothing is
        /// thrown, so callers never learn of a failed write.
        /// </summary>
        private void UpdateValue(DataTable dataTable, string configKey, string value, string section, DbConnection dbConnection)
        {
            // A null value is not checked here; it reaches the adapter unchanged.
            if (dataTable == null || section == null || configKey == null)
            {
                return;
            }

            int result;


            // The test runs against the snapshot taken by Update, so a row added to the database
            // after that read would lead to an insert.
            if (dataTable.Rows.Cast<ASEConfigurationRow>().Any(row => row.ConfigSection == section && row.ConfigKey == configKey))
            {
                result = _databaseManager.AseConfigurationTableAdapter.UpdateQuery(configKey, value, section, dbConnection);
                // Zero means the update matched no row, for example when the row was deleted after
                // the snapshot was taken.
                if (result < 0)
                {
                    Logger.LogError("Error updating configuration setting '" + section + " - " + configKey + "'.");
                }
                else if (result == 0)
                {
                    Logger.LogError("Failed to update configuration setting '" + section + " - " + configKey + "'. No rows were updated.");
                }
            }


            else
            {
                // The insert result is judged the same way as the update result above.
                result = _databaseManager.AseConfigurationTableAdapter.InsertQuery(configKey, value, section, dbConnection);
                if (result < 0)
                {
                    Logger.LogError("Error inserting configuration setting '" + section + " - " + configKey + "'");
                }
                else if (result == 0)
                {
                    Logger.LogError("Failed to insert configuration setting '" + section + " - " + configKey + "'.");
                }
            }
        }
        #endregion
    }
}
