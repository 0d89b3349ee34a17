/*
 * Holds server-wide configuration: software and database versions, maintenance and expiration
 * periods, server name, installation path, four address/port pairs and an AseServer. Typed
 * properties hold the values, and string companions parse and format them; a bad input is logged,
 * and the value is kept or cleared instead of an exception being thrown. The constructor fills in
 * defaults, SerializeObject writes every setting as a child of a GlobalSettings element, and
 * DeSerializeObject starts from a fresh default instance and overwrites only settings whose
 * elements carry text. The XmlSerializer attributes name some elements differently from the
 * hand-written format, for example AsIpAddress against ASIPAddress, so for those settings the two
 * formats don't match.
 */
using System;
using System.Net;
using System.Xml;
using System.Xml.Serialization;

using Cylerio.CommonLibrary;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Configuration
{
    public class GlobalSettings
    {
        private Version version;
        private Version databaseVersion;
        /// <summary>
        /// Both spans start as TimeSpan.Zero, but the constructor immediately passes defaults
        /// through the setters, which replace anything under a minute.
        /// </summary>
        private TimeSpan maintenanceTimeSpan;
        private TimeSpan expirationTimeSpan;
        private string serverName;
        private IPAddress ipAddress;
        private IPAddress asIpAddress;
        private IPAddress aspClientIpAddress;
        private IPAddress guiIpAddress;
        
        [XmlIgnore]
        public Version DatabaseVersion
        {
            get => databaseVersion;

            set => databaseVersion = value;
        }

        [XmlIgnore]
        public string DatabaseVersionString
        {
            // Null until a value is set or parsed. In that case SerializeObject writes an empty
            // DatabaseVersion element.
            get => databaseVersion?.ToString();

            set
            {
                try
                {
                    // Version's constructor throws on null or on text that isn't two to four
                    // dot-separated numbers. The catch logs this, and databaseVersion keeps its
                    // previous value.
                    databaseVersion = new Version(value);
                }
                catch (Exception ex)
                {
                    var newex = new Exception(ex.Message + Environment.NewLine + "   value: " + value);
                    Logger.LogException(ex);
                }
            }
        }

        [XmlIgnore]
        public TimeSpan MaintenanceTimeSpan
        {
            get => maintenanceTimeSpan;

            set
            {
                if (maintenanceTimeSpan != value)
                {
                    maintenanceTimeSpan = value;

                    // Anything under one minute, including zero and negative spans, becomes one
                    // day: 30 seconds is stored as 1.00:00:00, while exactly 1 minute is kept.
                    if(maintenanceTimeSpan.TotalMinutes < 1)
                        maintenanceTimeSpan = new TimeSpan(1, 0, 0, 0);
                }
            }
        }

        [XmlIgnore]
        public string MaintenanceTimeSpanString
        {
            get => maintenanceTimeSpan.ToString();

            set
            {
                // A failed parse leaves span as TimeSpan.Zero, which the setter then turns into
                // one day, so "abc" yields a one-day maintenance span rather than an error.
                TimeSpan.TryParse(value, out TimeSpan span);
                MaintenanceTimeSpan = span;
            }
        }

        [XmlIgnore]
        public TimeSpan ExpirationTimeSpan
        {
            get => expirationTimeSpan;

            set
            {
                if (expirationTimeSpan != value)
                {
                    expirationTimeSpan = value;

                    // Same guard with a seven-day fallback, so a zero or unparsable expiration
                    // becomes 7.00:00:00.
                    if (expirationTimeSpan.TotalMinutes < 1)
                        expirationTimeSpan = new TimeSpan(7, 0, 0, 0);
                }

            }
        }

        [XmlIgnore]
        public string ExpirationTimeSpanString
        {
            get => expirationTimeSpan.ToString();

            set
            {
                TimeSpan.TryParse(value, out TimeSpan span);
                ExpirationTimeSpan = span;
            }
        }

        [XmlIgnore]
        public Version Version
        {
            get => version;

            set => version = value;
        }

        /// <summary>
        /// XmlSerializer writes this string form under a Version element and ignores the typed
        /// Version. A failed parse in the setter keeps the previous version.
        /// </summary>
        [XmlElement(ElementName = "Version")]
        public string VersionString
        {
            get => version?.ToString();

            set
            {
                try
                {
                    version = new Version(value);
                }
                catch (Exception ex)
                {
                    Exception newex = new Exception(ex.Message + Environment.NewLine + "   value: " + value);
                    Logger.LogException(ex);
                }
            }
        }

        public string InstallationPath { get; set; }

        public string ServerName
        {
            get => serverName;
            set
            {
                // Null or empty input is ignored, so the constructor's machine name survives an
                // empty ServerName element.
                if (!string.IsNullOrEmpty(value) && serverName != value)
                    serverName = value;
            }
        }

        [XmlIgnore]
        public IPAddress IpAddress
        {
            get => ipAddress;
            set => ipAddress = value;
        }

        [XmlElement(ElementName = "IpAddress")]
        public string IpAddressString
        {
            get
            {
                if (ipAddress != null)
                    return ipAddress.ToString();
                else
                    return string.Empty;
            }
            set
            {
                // A null or empty string leaves the address unchanged. Otherwise TryParse writes
                // straight into the field and sets it to null when the text isn't an address, so
                // "not-an-ip" clears the address and logs an error.
                if (!string.IsNullOrEmpty(value) && !IPAddress.TryParse(value, out ipAddress))
                {
                    Logger.LogError("Failed to Parse " + value + " as an ipAddress");
                    ipAddress = null;
                }
            }
        }

        public int Port { get; set; }

        [XmlIgnore]
        public System.Net.IPEndPoint IpEndPoint
        {
            get
            {
                // A new endpoint is built on each read from the current address and Port. A Port
                // outside 0 to 65535 makes the IPEndPoint constructor throw.
                if (ipAddress == null)
                    return null;
                else
                    return new IPEndPoint(ipAddress, Port);
            }
        }

        [XmlIgnore]
        public AseServer AseServer { get; set; }

        [XmlIgnore]
        public IPAddress AsIpAddress
        {
            get => asIpAddress;
            set => asIpAddress = value;
        }

        [XmlElement(ElementName = "AsIpAddress")]
        public string AsIpAddressString
        {
            get
            {
                // No address reads as an empty string, which SerializeObject writes as an empty
                // element.
                if (asIpAddress == null)
                    return string.Empty;
                else
                    return asIpAddress.ToString();
            }
            
            set
            {
                // As with IpAddressString, a failed parse leaves the field null through TryParse's
                // out argument, and an error is logged.
                if (!string.IsNullOrEmpty(value) && !IPAddress.TryParse(value, out asIpAddress))
                {
                    Logger.LogError("Failed to Parse " + value + " as an ipAddress");
                }
            }
        }

        public int AsPort { get; set; }

        [XmlIgnore]
        public System.Net.IPEndPoint AsIpEndPoint
        {
            get
            {
                if (asIpAddress == null)
                    return null;
                else
                    return new IPEndPoint(asIpAddress, AsPort);
            }
        }

        [XmlIgnore]
        public IPAddress AspClientIpAddress
        {
            get => aspClientIpAddress;
            set => aspClientIpAddress = value;
        }

        [XmlElement(ElementName = "AspClientIpAddress")]
        public string AspClientIpAddressString
        {
            get
            {
                if (aspClientIpAddress == null)
                    return string.Empty;
                else
                    return aspClientIpAddress.ToString();
            }

            set
            {
                // Same parsing rule as AsIpAddressString, also used by GuiIpAddressString below:
                // empty input keeps the address, unparsable text clears it.
                if (!string.IsNullOrEmpty(value) && !IPAddress.TryParse(value, out aspClientIpAddress))
                {
                    Logger.LogError("Failed to Parse " + value + " as an ipAddress");
                }
            }
        }

        public int AspClientPort { get; set; }

        [XmlIgnore]
        public System.Net.IPEndPoint AspClientIpEndPoint
        {
            get
            {
                if (aspClientIpAddress == null)
                    return null;
                else
                    return new IPEndPoint(aspClientIpAddress, AspClientPort);
            }
        }

        [XmlIgnore]
        public IPAddress GuiIpAddress
        {
            get => guiIpAddress;
            set => guiIpAddress = value;
        }

        [XmlElement(ElementName = "GuiIpAddress")]
        public string GuiIpAddressString
        {
            get
            {
                if (guiIpAddress == null)
                    return string.Empty;
                else
                    return guiIpAddress.ToString();
            }

            set
            {
                if (!string.IsNullOrEmpty(value) && !IPAddress.TryParse(value, out guiIpAddress))
                {
                    Logger.LogError("Failed to Parse " + value + " as an ipAddress");
                }
            }
        }

        public int GuiPort { get; set; }

        [XmlIgnore]
        public System.Net.IPEndPoint GuiIpEndPoint
        {
            get
            {
                if (guiIpAddress == null)
                    return null;
                else
                    return new System.Net.IPEndPoint(guiIpAddress, GuiPort);
            }
        }

        /// <summary>
        /// The spans go through their setters, and IpAddressString parses the loopback address. The
        /// As, AspClient and Gui endpoints start without an address, so their endpoint properties
        /// return null until one is set.
        /// </summary>
        public GlobalSettings()
        {
            MaintenanceTimeSpan = new TimeSpan(1, 0, 0, 0);
            ExpirationTimeSpan = new TimeSpan(7, 0, 0, 0);
            IpAddressString = "127.0.0.1";
            Port = 13003;

            AsIpAddress = null;
            AsPort = 0;
            AspClientIpAddress = null;
            AspClientPort = 0;
            GuiIpAddress = null;
            GuiPort = 0;
            ServerName = Environment.MachineName;
            // AseServer gets id -1 and copies of the name, address text and port as they are now.
            // Later changes to ServerName, IpAddress or Port don't reach it.
            AseServer = new AseServer(-1, ServerName, IpAddressString, Port);
        }

        public void SerializeObject(XmlWriter xmlWriter)
        {
            try
            {
                // Element names here must match the case labels in DeSerializeObject, such as
                // ASIPAddress, or a setting is skipped on read. A null string, such as an unset
                // Version, is written as an empty element.
                xmlWriter.WriteStartElement("GlobalSettings");
                xmlWriter.WriteElementString("Version", VersionString);
                xmlWriter.WriteElementString("DatabaseVersion", DatabaseVersionString);
                xmlWriter.WriteElementString("MaintenanceTimeSpan", MaintenanceTimeSpanString);
                xmlWriter.WriteElementString("ExpirationTimeSpan", ExpirationTimeSpanString);
                xmlWriter.WriteElementString("ServerName", ServerName);
                xmlWriter.WriteElementString("InstallationPath", InstallationPath);
                xmlWriter.WriteElementString("IpAddress", IpAddressString);
                xmlWriter.WriteElementString("Port", Port.ToString());
                xmlWriter.WriteElementString("ASIPAddress", AsIpAddressString);
                xmlWriter.WriteElementString("ASPort", AsPort.ToString());
                xmlWriter.WriteElementString("ASPClientIPAddress", AspClientIpAddressString);
                xmlWriter.WriteElementString("ASPClientPort", AspClientPort.ToString());
                xmlWriter.WriteElementString("GuiIPAddress", GuiIpAddressString);
                xmlWriter.WriteElementString("GuiPort", GuiPort.ToString());

                if (AseServer != null)
                {
                    // The AseServer XML is written as the text of an ASEServer element, so the
                    // writer escapes its markup. DeSerializeObject reads the unescaped text back
                    // and parses it as a separate document.
                    string xmlstring = AseServer.SerializeObject(new XmlDocument()).OuterXml;
                    xmlWriter.WriteElementString("ASEServer", xmlstring);
                }

                xmlWriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                // A failure part way through is logged and not rethrown, so the caller gets no
                // sign of it.
                Logger.LogException(ex);
            }
        }

        public static GlobalSettings DeSerializeObject(XmlReader xmlReader)
        {
            GlobalSettings settings = new GlobalSettings();
            string sNodeName = "";
            try
            {
                while (xmlReader.Read())
                {
                    try
                    {
                        switch (xmlReader.NodeType)
                        {
                            case XmlNodeType.Element:
                                // The name of the last opened element is kept until the next one
                                // opens. The text or CDATA node that follows is applied to it, and
                                // unknown names are ignored.
                                sNodeName = xmlReader.Name;
                                break;

                            case XmlNodeType.CDATA:
                            case XmlNodeType.Text:
                                if (!string.IsNullOrEmpty(sNodeName))
                                {
                                    switch (sNodeName)
                                    {
                                        case "Version":
                                            settings.VersionString = xmlReader.Value;
                                            break;

                                        case "DatabaseVersion":
                                            settings.DatabaseVersionString = xmlReader.Value;
                                            break;

                                        case "MaintenanceTimeSpan":
                                            settings.MaintenanceTimeSpanString = xmlReader.Value;
                                            break;

                                        case "ExpirationTimeSpan":
                                            settings.ExpirationTimeSpanString = xmlReader.Value;
                                            break;

                                        case "ServerName":
                                            settings.ServerName = xmlReader.Value;
                                            break;

                                        case "InstallationPath":
                                            settings.InstallationPath = xmlReader.Value;
                                            break;

                                        case "IpAddress":
                                            settings.IpAddressString = xmlReader.Value;
                                            break;

                                        case "Port":
                                            // A port that doesn't parse as an int leaves the
                                            // default. Its range isn't checked here.
                                            if (int.TryParse(xmlReader.Value, out int port))
                                                settings.Port = port;
                                            break;

                                        case "ASIPAddress":
                                            settings.AsIpAddressString = xmlReader.Value;
                                            break;

                                        case "ASPort":
                                            if (int.TryParse(xmlReader.Value, out int asport))
                                                settings.AsPort = asport;
                                            break;

                                        case "ASPClientIPAddress":
                                            settings.AspClientIpAddressString = xmlReader.Value;
                                            break;

                                        case "ASPClientPort":
                                            if (int.TryParse(xmlReader.Value, out int aspport))
                                                settings.AspClientPort = aspport;
                                            break;

                                        case "GuiIPAddress":
                                            settings.GuiIpAddressString = xmlReader.Value;
                                            break;

                                        case "GuiPort":
                                            if (int.TryParse(xmlReader.Value, out int guiport))
                                                settings.GuiPort = guiport;
                                            break;

                                        case "ASEServer":
                                            XmlDocument doc = new XmlDocument();
                                            // LoadXml parses the unescaped text as its own
                                            // document. If that text is malformed, the exception
                                            // is caught below and the default AseServer is kept.
                                            doc.LoadXml(xmlReader.Value);
                                            settings.AseServer = AseServer.DeSerializeObject(doc.DocumentElement);
                                            break;

                                    }
                                }
                                break;

                        }
                    }
                    catch (Exception ex)
                    {
                        // Per-node errors are logged and reading continues with the next node, so
                        // one bad value doesn't stop the rest.
                        Logger.LogException(ex);
                    }
                }
                return settings;
            }
            catch (Exception ex)
            {
                // Reached when Read itself fails, for example on malformed XML or a null reader.
                // The partly filled settings are discarded and null is returned.
                Logger.LogException(ex);
            }
            return null;
        }
    }
}
