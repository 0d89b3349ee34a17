/*
 * Reads the server's configuration from an XML settings file and from the running executable's
 * .config file, and returns it as ConfigurationSettings. GetVersion checks which format a settings
 * file uses. LoadSettings deserializes the current format directly. LoadSettingsFrom1100 reads the
 * older format into ConfigurationSettings1100 and fills in by hand the values the serializer does
 * not map. ConvertSettings then turns that result into the current model. LoadServerSettings adds
 * the GUI, AS and ASP client addresses and ports, and the MS server URIs, from the exe config.
 * Load methods fall back to default settings when reading fails, so the caller always gets an
 * object.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Cylerio.ASE.DataModel.Configuration;
using ConfigurationSettings = Cylerio.ASE.DataModel.Configuration.ConfigurationSettings;
using Cylerio.ASE.ServerCode.Server;
using Cylerio.CommonLibrary.Logging;
using Cylerio.CommonLibrary.Database;

using CommonConstants = Cylerio.ASE.CommonLibrary.Constants;

namespace Cylerio.ASE.ServerCode.Data
{
    /// <summary>
    /// Holds only the settings file path, so one reader can run any of its load methods any number
    /// of times on the same file.
    /// </summary>
    public class ConfigurationReader : IDisposable
    {
        #region Constructor

        /// <summary>
        /// The path is only stored here; the file is opened on each call, so a missing file shows
        /// up at that call and not at construction.
        /// </summary>
        public ConfigurationReader(string configFilePath)
        {
            _configFilePath = configFilePath;
        }

        #endregion

        #region Getters/Setters

        public Version GetVersion()
        {
            try
            {
                var xmlDocument = new XmlDocument();

                if (!File.Exists(_configFilePath))
                {
                    Logger.LogError("Configuration file \"" + _configFilePath + "\" not found.", "ConfigurationReader", "GetVersion");
                    return null;
                }

                xmlDocument.Load(_configFilePath);

                // The "//" XPath finds a Version element at any depth, so the first one in
                // document order wins wherever it sits.
                if (xmlDocument.SelectSingleNode("//Version") is XmlElement toReturn)
                    return new Version(toReturn.InnerText);

                // A file whose root is config and has no Version element is treated as the oldest
                // format, version 1.0.0.0.
                if (xmlDocument.SelectSingleNode("/config") is XmlElement _)
                    return new Version(1, 0, 0, 0);
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }

            return null;
        }

        /// <summary>
        /// Load settings saved in old settings format (pre release 1.3.0)
        /// Use this to load settings for backup conversion
        /// </summary>
        /// <param name="configurationSettings"></param>
        public void LoadSettingsFrom1100(out ConfigurationSettings configurationSettings)
        {
            // Stays null when deserialization fails, and that is what selects default settings
            // further down.
            ConfigurationSettings1100 settingsToConvert = null;

            try
            {
                //open the stream to read the settings from
                using (var streamReader = new StreamReader(_configFilePath))
                {
                    try
                    {
                        var reader = new XmlSerializer(typeof(ConfigurationSettings1100));
                        // Deserialize reads the ConfigurationSettings root element because
                        // ConfigurationSettings1100 carries that XML type name. Elements missing
                        // from the file keep the values set by its constructor.
                        settingsToConvert = reader.Deserialize(streamReader) as ConfigurationSettings1100;
                    }
                    catch (Exception exception)
                    {
                        Logger.LogException(exception);
                    }
                    finally
                    {
                        streamReader.Close();
                    }
                }

                //replace the read in settings with them
                if (settingsToConvert != null)
                {
                    var configurationDocument = new XmlDocument();
                    // The same file is loaded a second time as a DOM, to read values whose element
                    // names or shapes the serializer does not map onto ConfigurationSettings1100.
                    configurationDocument.Load(_configFilePath);
                    //Load the email settings
                    var defaultEmailTemplateNode = configurationDocument.SelectSingleNode("ConfigurationSettings/EmailConfigSettings/DefaultTemplatePath");
                    if (defaultEmailTemplateNode != null)
                    {
                        // In the old layout the default template path is stored under
                        // DefaultTemplatePath. It is copied into DefaultAlertTemplatePath.
                        settingsToConvert.EmailConfigSettings.DefaultAlertTemplatePath = defaultEmailTemplateNode.InnerText;
                    }

                    //load the global settings
                    var installationPathNode = configurationDocument.SelectSingleNode("ConfigurationSettings/GlobalSettings/InstallationPath");
                    if (installationPathNode != null)
                    {
                        settingsToConvert.InstallationPath = installationPathNode.InnerText;
                    }

                    //load the backup settings
                    settingsToConvert.RedundancySettings.AseBackupServers.Clear();
                    var aseBackupServerListNode = configurationDocument.SelectSingleNode("ConfigurationSettings/RedundancySettings/AseBackupServerList");
                    // Each child of AseBackupServerList is one server, and its own children give
                    // the Number, Port, IpAddress and ServerName. The backup list was cleared just
                    // before, so only these entries remain. If AseBackupServerList is missing, the
                    // exception is logged by the outer catch and the settings read so far are
                    // still converted.
                    foreach (XmlNode serverNode in aseBackupServerListNode.ChildNodes)
                    {
                        var newMsServer = new AseServer();
                        // A server without a Number element is stored with order 0.
                        // ConvertSettings later drops such an entry if its name, address and port
                        // are also empty.
                        var serverNumber = 0;
                        foreach (XmlNode keyNode in serverNode)
                        {
                            if (keyNode.Name == "Number")
                            {
                                //use numbers with base 10. to_xml prepends numbers with 0x to indicate base 16.
                                serverNumber = XmlConvert.ToInt32(keyNode.InnerText);
                            }
                            if (keyNode.Name == "Port")
                            {
                                newMsServer.ServerPort = XmlConvert.ToInt32(keyNode.InnerText);
                            }
                            if (keyNode.Name == "IpAddress")
                            {
                                newMsServer.IpAddress = keyNode.InnerText;
                            }
                            if (keyNode.Name == "ServerName")
                            {
                                newMsServer.ServerName = keyNode.InnerText;
                            }
                        }
                        // The server object is the key and its number is the value, so the order
                        // of backup servers comes from Number and not from their position in the
                        // file.
                        settingsToConvert.RedundancySettings.AseBackupServers.Add(newMsServer, serverNumber);
                    }

                    //Load the template list and set the ace2 the default type of all sms templates
                    foreach (var smsTemplate in settingsToConvert.SmsConfigSettings.SmsTemplateList)
                    {
                        // Templates from the old format have no kind recorded, so every one is
                        // given Sms.
                        smsTemplate.Kind = TemplateType.Sms;
                    }

                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }

            // Reached after any failure. If deserialization failed the result is default settings;
            // if only the DOM pass failed, the partly filled old settings are still converted.
            if (settingsToConvert == null)
            {
                configurationSettings = new ConfigurationSettings();
            }
            else
            {
                // Runs outside the try, so an exception from ConvertSettings (for example from
                // GetFullPath) reaches the caller.
                ConvertSettings(settingsToConvert, out configurationSettings);
            }

            // Read server settings from the ase.exe.config file
            LoadServerSettings(ref configurationSettings);
        }

        /// <summary>
        /// Load the configuration settings
        /// If this method could not successfully load AND deserialize the settings, configurationSettings is initialized with default (empty) settings
        /// </summary>
        /// <param name="configurationSettings">output to receive configurationSettings</param>
        //This is a read only (no saveSettings) function, because we are not allowed to just rewrite settings. Things like the installation path (ie path to settings file) is set in our installer (this project)
        public void LoadSettings(out ConfigurationSettings configurationSettings)
        {
            // Assigned first so the out parameter is set even when the reader throws before
            // deserialization.
            configurationSettings = null;

            try
            {
                //open the stream to read the settings from
                using (var streamReader = new StreamReader(_configFilePath))
                {
                    try
                    {
                        var reader = new XmlSerializer(typeof(ConfigurationSettings));
                        // Any failure here, including a missing file, is logged by the outer catch
                        // and leaves configurationSettings null.
                        configurationSettings = reader.Deserialize(streamReader) as ConfigurationSettings;
                    }
                    finally
                    {
                        streamReader.Close();
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }

            //on any exception, return default init'd settings
            if (configurationSettings == null)
            {
                configurationSettings = new ConfigurationSettings();
            }

            // Copies the global server name onto the AseServer entry so both places hold the same
            // name after loading. This method does not call LoadServerSettings, so the exe config
            // values must be loaded with a separate call.
            configurationSettings.GlobalSettings.AseServer.ServerName = configurationSettings.GlobalSettings.ServerName;
        }

        /// <summary>
        /// Merges values from the running executable's .config file into configurationSettings and
        /// creates GlobalSettings if it is null. Errors from opening or loading that file are not
        /// caught here and reach the caller.
        /// </summary>
        public void LoadServerSettings(ref ConfigurationSettings configurationSettings)
        {
            if (configurationSettings == null)
                return;

            if (configurationSettings.GlobalSettings == null)
            {
                configurationSettings.GlobalSettings = new GlobalSettings();
            }

            // Get the Server server exe config path
            var configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath;

            // Load the Server server exe config file
            var configDoc = new XmlDocument();
            configDoc.Load(configFile);

            // Get the settings node
            var settingsNodeXPath = "//Cylerio.ASE.Server.Properties.Settings";
            // Looks for the settings section of the server executable first, then that of the
            // service. If neither exists, the method returns before reading any URIs, including
            // those in the custom config section.
            var settingsNode = configDoc.SelectSingleNode(settingsNodeXPath);

            //Load the ase.exe configuration (mars server/fire server ip addresses)
            if (settingsNode == null)
            {
                settingsNodeXPath = "//Cylerio.ASE.Service.Properties.Settings";
                settingsNode = configDoc.SelectSingleNode(settingsNodeXPath);
            }

            var cachedSettings = new List<string>();
            if (settingsNode == null)
            {
                Logger.LogError("Unable to load cylerio server/service settings: properties settings section not found in exe.config.");
                return;
            }

            // Each child is expected to look like a setting element, with a name attribute and the
            // value as its first child.
            foreach (XmlNode confNode in settingsNode.ChildNodes)
            {
                // Comments and other non-element nodes are skipped; each element must have a name
                // attribute and a child node.
                if (confNode.NodeType != XmlNodeType.Element)
                    continue;

                // An element without a name attribute makes this indexer return null, and the
                // Value access then throws.
                var name = confNode.Attributes["name"].Value;

                if (string.IsNullOrEmpty(name))
                    continue;

                // The text of the first child, usually the value element, is taken as the
                // setting's value.
                var confValue = confNode.FirstChild.InnerText;
                switch (name)
                {
                    case "UriRequestString":
                        if (confValue != null)
                            cachedSettings.Add(confValue);
                        break;
                    case "GuiIPAddress":
                        configurationSettings.GlobalSettings.GuiIpAddressString = confValue;
                        break;
                    case "GuiPort":
                        // A port that does not parse as an integer becomes 0 and is not reported.
                        // The same holds for ASPort and ASPClientPort below.
                        configurationSettings.GlobalSettings.GuiPort = int.TryParse(confValue, out var port) ? port : 0;
                        break;
                    case "ASIPAddress":
                        configurationSettings.GlobalSettings.AsIpAddressString = confValue;
                        break;
                    case "ASPort":
                        configurationSettings.GlobalSettings.AsPort = int.TryParse(confValue, out var aseServerPort) 
                            ? aseServerPort 
                            : 0;
                        break;
                    case "ASPClientIPAddress":
                        configurationSettings.GlobalSettings.AspClientIpAddressString = confValue;
                        break;
                    case "ASPClientPort":
                        configurationSettings.GlobalSettings.AspClientPort = int.TryParse(confValue, out var aspClientPort) 
                            ? aspClientPort 
                            : 0;
                        break;
                    default:
                        Logger.LogError($"Unexpected ASE Server Setting encountered: {confNode.Name}.", nameof(ConfigurationReader), nameof(LoadServerSettings));
                        break;
                }
            }

            //Load of Server server configuration (Ase.exe.config) only done for multiple ASEs, so could
            //potentially be missing for redundancy configuration.
            // Get the cylerio config xml section
            settingsNodeXPath = "configuration/Cylerio.ServerConfigSection";
            // The custom section is optional. Its URIs are appended after any UriRequestString
            // values, so the settings-section URI comes first.
            if (configDoc.SelectSingleNode(settingsNodeXPath) != null)
            {
                // Get the settings from the MS server config section
                var settingsSection = (ServerConfigSection)ConfigurationManager.GetSection("Cylerio.ServerConfigSection");
                // GetSection reads through the configuration system, not through configDoc. The
                // XPath check above only decides whether to ask for the section.
                var uriSettings = settingsSection?.UriRequestList;
                if (uriSettings != null)
                {
                    cachedSettings.AddRange(uriSettings.Cast<UriRequestElement>().Select(element => element.UriRequest));
                }
            }

            // Update settings
            if (cachedSettings.Count > 0)
            {
                // URIs become MS servers named by their position, starting at 1: with one
                // UriRequestString and two section entries the names are MS1, MS2 and MS3. Each
                // gets id -1 and value 1. Entries already in MsServers are kept, and these are
                // added after them.
                for (var idx = 0; idx < cachedSettings.Count; ++idx)
                {
                    var uri = cachedSettings[idx];
                    configurationSettings.GlobalSettings.AseServer.MsServers.Add(new MsServer(-1, "MS" + (idx + 1), uri), 1);
                }
            }

        }

        #endregion

        #region Methods

        /// <summary>
        /// The reader holds only a path string, so there is nothing to release. The method exists
        /// so the class can be used in a using block.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Convert ConfigurationSettings1100 to ConfigurationSettings (with some filtering)
        /// </summary>
        /// <param name="settingsToConvert">ConfigurationSettings1100 to convert</param>
        /// <param name="configurationSettings">Output for convertedSettings</param>
        private static void ConvertSettings(ConfigurationSettings1100 settingsToConvert,
            out ConfigurationSettings configurationSettings)
        {
            // Resolves the database name against InstallationPath. This throws if the name uses
            // the installation-path keyword while InstallationPath is empty.
            var convertedDbName = settingsToConvert.GetFullPath(settingsToConvert.DatabaseConnectionSettings.DatabaseName);
            settingsToConvert.DatabaseConnectionSettings.DatabaseName = convertedDbName;

            //remove empty backup servers
            var serverDictionary = new Dictionary<AseServer, int>(settingsToConvert.RedundancySettings.AseBackupServers);
            // Iterates over a copy, because entries are removed from the original dictionary while
            // looping and a dictionary cannot change while it is being enumerated.
            foreach (var serverOrderPair in serverDictionary)
            {
                if (serverOrderPair.Value == 0 &&
                    string.IsNullOrEmpty(serverOrderPair.Key.ServerName) &&
                    serverOrderPair.Key.IpAddress == null &&
                    serverOrderPair.Key.ServerPort == 0)
                {
                    settingsToConvert.RedundancySettings.AseBackupServers.Remove(serverOrderPair.Key);
                }
            }

            // The database, email, SMS, redundancy and network objects are shared by reference,
            // not copied. LogSettings and GlobalSettings use nested initializers, which set
            // properties on the instances created by the ConfigurationSettings constructor. So
            // only the three log flags and the listed global values are changed, and the rest keep
            // their defaults.
            configurationSettings = new ConfigurationSettings
            {
                DatabaseConnectionSettings = settingsToConvert.DatabaseConnectionSettings,
                EmailConfigSettings = settingsToConvert.EmailConfigSettings,
                SmsConfigSettings = settingsToConvert.SmsConfigSettings,
                RedundancySettings = settingsToConvert.RedundancySettings,
                LogSettings = {
                    LogEmail = settingsToConvert.LogSettings.LogEmail,
                    LogSms = settingsToConvert.LogSettings.LogSms,
                    LogXmlMessages = settingsToConvert.LogSettings.LogXmlMessages
                },
                GlobalSettings =
                {
                    Version = settingsToConvert.Version,
                    DatabaseVersion = settingsToConvert.DatabaseVersion,
                    MaintenanceTimeSpan = settingsToConvert.MaintenanceTimeSpan,
                    ExpirationTimeSpan = settingsToConvert.ExpirationTimeSpan,
                    InstallationPath = settingsToConvert.InstallationPath,
                    ServerName = settingsToConvert.ServerName,
                    IpAddressString = settingsToConvert.RedundancySettings.IpAddress,
                    Port = settingsToConvert.RedundancySettings.Port,
                    AseServer = new AseServer{ 
                        ServerName = settingsToConvert.ServerName,
                        IpAddress = settingsToConvert.RedundancySettings.IpAddress,
                        ServerPort = settingsToConvert.RedundancySettings.Port
                    }
                },
                NetworkSettings = settingsToConvert.NetworkSettings
            };
        }

        #endregion

        #region Fields

        private const string ConfigTag = "config";
        private const string VersionTag = "Version";
        /// <summary>
        /// Read by GetVersion and both settings loaders; LoadServerSettings reads the exe config
        /// path instead.
        /// </summary>
        private readonly string _configFilePath;

        #endregion
    }

    /// <summary>
    /// The XML type name matches the current class, so an old settings file with root element
    /// ConfigurationSettings deserializes into this type.
    /// </summary>
    [XmlType(TypeName = "ConfigurationSettings")]
    public class ConfigurationSettings1100
    {
        #region Constructor

        /// <summary>
        /// The serializer runs this constructor before it reads any element, so every value set
        /// here is the fallback for an element missing from the file.
        /// </summary>
        public ConfigurationSettings1100()
        {
            DatabaseConnectionSettings = new DatabaseConnectionSettings();
            EmailConfigSettings = new EmailConfigSettings();
            SmsConfigSettings = new SmsConfigSettings();
            RedundancySettings = new RedundancySettings1100();
            LogSettings = new LogSettings();
            GisSettings = new GisSettings();

            // The local machine name stays as the server name unless the file gives a non-empty
            // one, because the setter ignores null and empty values.
            ServerName = Environment.MachineName;
            MaintenanceTimeSpan = new TimeSpan(1, 0, 0, 0); //defaults to one day between every maintenance checks
            ExpirationTimeSpan = new TimeSpan(7, 0, 0, 0); //defaults to 7 days until a read alert gets deleted from the database
            Version = CommonConstants.CurrentVersion;
        }

        #endregion

        #region Getters/Setters

        public DatabaseConnectionSettings DatabaseConnectionSettings { get; set; }
        public EmailConfigSettings EmailConfigSettings { get; set; }
        public SmsConfigSettings SmsConfigSettings { get; set; }
        public RedundancySettings1100 RedundancySettings { get; set; }
        public LogSettings LogSettings { get; set; }

        [XmlIgnore]
        public Version Version { get; set; }

        /// <summary>
        /// Version is ignored by the serializer and exchanged as this string instead. A string that
        /// does not parse is logged, and Version keeps its earlier value, normally the current
        /// version from the constructor.
        /// </summary>
        [XmlElement(ElementName = "Version")]
        public string VersionString
        {
            get { return Version.ToString(); }
            set
            {
                try
                {
                    Version = new Version(value);
                }
                catch (Exception exception)
                {
                    Logger.LogException(exception);
                }
            }
        }

        [XmlIgnore]
        public Version DatabaseVersion { get; set; }

        /// <summary>
        /// Values under one minute are replaced with one day. For example, 00:00:30 is stored as
        /// 1.00:00:00. Setting the value it already has changes nothing.
        /// </summary>
        [XmlIgnore]
        public TimeSpan MaintenanceTimeSpan
        {
            get { return _maintenanceTimeSpan; }
            set
            {
                if (_maintenanceTimeSpan != value)
                {
                    _maintenanceTimeSpan = value;
                    if (_maintenanceTimeSpan.TotalMinutes < 1)
                    {
                        //set to defualt value, one day
                        _maintenanceTimeSpan = new TimeSpan(1, 0, 0, 0);
                    }
                }
            }
        }

        [XmlElement(ElementName = "MaintenanceTimeSpan")]
        public string MaintenanceTimeSpanString
        {
            get { return _maintenanceTimeSpan.ToString(); }
            set
            {
                // When parsing fails, TryParse yields TimeSpan.Zero, which the property setter
                // turns into the one-day default. The expiration string below falls back to seven
                // days the same way.
                TimeSpan.TryParse(value, out var parsedMaintenanceTimeSpan);
                MaintenanceTimeSpan = parsedMaintenanceTimeSpan;
            }
        }

        [XmlIgnore]
        public TimeSpan ExpirationTimeSpan
        {
            get { return _expirationTimeSpan; }
            set
            {
                if (_expirationTimeSpan != value)
                {
                    _expirationTimeSpan = value;
                    if (_expirationTimeSpan.TotalMinutes < 1)
                    {
                        //set to default value seven days
                        _expirationTimeSpan = new TimeSpan(7, 0, 0, 0);
                    }
                }
            }
        }

        [XmlElement(ElementName = "ExpirationTimeSpan")]
        public string ExpirationTimeSpanString
        {
            get { return _expirationTimeSpan.ToString(); }
            set
            {
                TimeSpan.TryParse(value, out var parsedExpirationTimeSpan);
                ExpirationTimeSpan = parsedExpirationTimeSpan;
            }
        }

        public string ServerName
        {
            get { return _serverName; }
            set
            {
                // Null or empty values are ignored, so the constructor's machine name survives an
                // empty ServerName element.
                if (!string.IsNullOrEmpty(value) && _serverName != value)
                {
                    _serverName = value;
                }
            }
        }

        public string InstallationPath { get; set; }

        [XmlIgnore]
        public NetworkSettings NetworkSettings { get; set; }

        public GisSettings GisSettings { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the path unchanged when it is null or does not start with the installation-path
        /// keyword. Otherwise the keyword is replaced with InstallationPath, and the method throws
        /// if InstallationPath is empty.
        /// </summary>
        public string GetFullPath(string path)
        {
            var toReturn = path;
            if (path != null && path.StartsWith(CommonConstants.InstallationPathKeyword))
            {
                if (string.IsNullOrEmpty(InstallationPath))
                {
                    throw new Exception("InstallationPath Is Empty");
                }
                var relativePath = path.Remove(0, CommonConstants.InstallationPathKeyword.Length);
                // Leading separators are removed so Path.Combine does not treat the rest as a
                // rooted path and drop InstallationPath. For example, with InstallationPath
                // C:\App, the keyword followed by \Data\db.sdf becomes C:\App\Data\db.sdf.
                relativePath = relativePath.TrimStart(Path.DirectorySeparatorChar);
                toReturn = Path.Combine(InstallationPath, relativePath);
            }
            return toReturn;

        }
        #endregion

        #region Fields

        private TimeSpan _maintenanceTimeSpan;
        private TimeSpan _expirationTimeSpan;
        private string _serverName;

        #endregion

    }

    /// <summary>
    /// Adds the old format's own address, port and current backup fields to RedundancySettings,
    /// under the same XML type name so old files still map onto it. ConvertSettings copies the
    /// address and port into GlobalSettings.
    /// </summary>
    [XmlType(TypeName = "RedundancySettings")]
    public class RedundancySettings1100 : RedundancySettings
    {
        #region Fields

        private string _ipAddress = "127.0.0.1";
        private int _port = 13003;

        #endregion

        #region Constructor

        public RedundancySettings1100()
        {
        
        }
    
        #endregion

        #region Getters/Setters

        public string IpAddress
        {
            get { return _ipAddress; }
            set
            {
                if (_ipAddress == value)
                    return;

                _ipAddress = value;

                if (string.IsNullOrEmpty(_ipAddress))
                {
                    _ipAddress = "127.0.0.1";
                }
            }
        }

        public int Port
        {
            get { return _port; }
            set
            {
                _port = value;
            }
        }

        public int CurrentBackupServer { get; set; }

        #endregion

    }
}
