using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml.Serialization;
using Cylerio.ASE.CommonLibrary;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.Manager.Settings
{
    /// <summary>How the manager starts: normally, or with one settings dialog open.</summary>
    public enum StartOptions
    {
        Normal,
        ShowManagerSettings,
        ShowDatabaseSettings,
        ShowCurrentServiceSettings
    }

    /// <summary>An ASE service that the manager can connect to.</summary>
    public class AseServerItem
    {
        public AseServerItem()
        {
        }

        public AseServerItem(int index, string name, string ipAddressString, int port)
        {
            Index = index;
            Name = name;
            IPAddressString = ipAddressString;
            Port = port;
        }

        public int Index { get; set; }

        public string Name { get; set; }

        public string IPAddressString { get; set; }

        [XmlIgnore]
        public IPAddress IPAddress
        {
            get { return IPAddress.Parse(IPAddressString); }
            set { IPAddressString = value?.ToString(); }
        }

        public int Port { get; set; }
    }

    /// <summary>The manager's own settings: the services it connects to and how it shows them.</summary>
    public class ManagerSettings
    {
        [XmlIgnore]
        public Version Version { get; set; } = Constants.CurrentVersion;

        [XmlElement("Version")]
        public string VersionString
        {
            get { return Version?.ToString(); }
            set { Version = value == null ? null : new Version(value); }
        }

        public List<AseServerItem> AseServerList { get; set; } = new List<AseServerItem>();

        /// <summary>The Index of the service in AseServerList that the manager connects to.</summary>
        public int CurrentAseServer { get; set; } = 1;

        [XmlIgnore]
        public bool IsAseServerListNullOrEmpty => AseServerList == null || AseServerList.Count == 0;

        /// <summary>"Normal" or "Advanced": the advanced mode shows the full smartphone app control.</summary>
        public string UserMode { get; set; } = "Normal";

        public bool ShowDefaultGroups { get; set; } = true;

        public bool IsAliasVisible { get; set; }

        /// <summary>The separator of the files that recipients are imported from.</summary>
        public char Delimiter { get; set; } = ';';

        public int TimeOut { get; set; } = 60000;

        public int MaxNumberOfTries { get; set; } = 3;
    }

    /// <summary>Loads and saves the manager settings in ManagerSettings.xml beside the exe.</summary>
    public static class SettingsManager
    {
        public static string SettingsFile => Path.Combine(Constants.WorkFolderPath ?? "", "ManagerSettings.xml");

        /// <summary>
        /// The settings when none are stored: one local service. It is not in the constructor,
        /// since XmlSerializer adds the stored list to the one the constructor makes.
        /// </summary>
        public static ManagerSettings DefaultManagerSettings()
        {
            return new ManagerSettings { AseServerList = { new AseServerItem(1, "ASE1", "127.0.0.1", 13001) } };
        }

        /// <summary>The stored settings; defaults when there is no file, null when it can't be read.</summary>
        public static ManagerSettings LoadManagerSettings()
        {
            if (!File.Exists(SettingsFile))
            {
                return DefaultManagerSettings();
            }

            try
            {
                using (var reader = new StreamReader(SettingsFile))
                {
                    return (ManagerSettings)new XmlSerializer(typeof(ManagerSettings)).Deserialize(reader);
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                return null;
            }
        }

        public static bool SaveManagerSettings(ManagerSettings managerSettings)
        {
            try
            {
                using (var writer = new StreamWriter(SettingsFile))
                {
                    new XmlSerializer(typeof(ManagerSettings)).Serialize(writer, managerSettings);
                }

                return true;
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                return false;
            }
        }
    }
}
