/*
 * Holds proxy server configuration (an enabled flag, address, port and authentication settings)
 * and converts it to and from XML in two styles. One style uses an XmlDocument element; the other
 * streams through XmlWriter and XmlReader. The deserializers start from the defaults of the
 * parameterless constructor and overwrite only the values they find, so missing elements leave the
 * defaults in place. FullAddress turns the address and port into a URI string, which ToString
 * reports for an enabled proxy.
 */
using System;
using System.Xml;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Configuration
{
    public class ProxySettings
    {
        #region Constants

        public const string ProxySettingsTag = "ProxySettings";

        #endregion

        #region Fields

        private string proxyAddress;

        private int proxyPort;

        private bool proxyEnabled;

        /// <summary>
        /// Created by the first two constructors. With the four-argument constructor it is whatever
        /// the caller passes.
        /// </summary>
        private AuthenticationSettings authenticationSettings;

        #endregion

        #region Properties

        public string ProxyAddress
        {
            get { return proxyAddress; }
            set { proxyAddress = value; }
        }

        public int ProxyPort
        {
            get { return proxyPort; }
            set { proxyPort = value; }
        }

        public bool ProxyEnabled
        {
            get { return proxyEnabled; }
            set { proxyEnabled = value; }
        }

        public string FullAddress
        {
            get
            {
                if (string.IsNullOrEmpty(proxyAddress))
                {
                    return null;
                }
                else
                {
                    var builder = new UriBuilder(proxyAddress)
                    {
                        Port = proxyPort
                    };
                    return builder.Uri.ToString();
                }
            }    
        }

        public AuthenticationSettings AuthenticationSettings
        {
            get { return authenticationSettings; }
            set { authenticationSettings = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        ///     Default Constructor
        /// </summary>
        public ProxySettings()
        {
            // These are the values both deserializers start from: disabled, an empty address, port
            // 0 and a fresh AuthenticationSettings.
            proxyEnabled = false;
            proxyAddress = string.Empty;
            proxyPort = 0;
            authenticationSettings = new AuthenticationSettings();
        }

        /// <summary>
        ///     Constructor for ProxySettings
        /// </summary>
        /// <param name="proxyEnabled">Indication wether of not a proxy server is being used. </param>
        /// <param name="proxyAddress">The address of the proxy server. </param>
        /// <param name="proxyPort">The port which the proxy server is reachable by. </param>
        public ProxySettings(bool proxyEnabled, string proxyAddress, int proxyPort)
        {
            this.proxyEnabled = proxyEnabled;
            this.proxyAddress = proxyAddress;
            this.proxyPort = proxyPort;
            authenticationSettings = new AuthenticationSettings();
        }

        /// <summary>
        ///     Constructor for ProxySettings
        /// </summary>
        /// <param name="proxyEnabled">Indication wether of not a proxy server is being used. </param>
        /// <param name="proxyAddress">The address of the proxy server. </param>
        /// <param name="proxyPort">The port which the proxy server is reachable by. </param>
        /// <param name="authenticationSettings">The proxy's authentication settings. </param>
        public ProxySettings(bool proxyEnabled, string proxyAddress, int proxyPort, AuthenticationSettings authenticationSettings)
        {
            this.proxyEnabled = proxyEnabled;
            this.proxyAddress = proxyAddress;
            this.proxyPort = proxyPort;
            this.authenticationSettings = authenticationSettings;
        }

        #endregion

        #region Methods

        #region Serialization

        /// <summary>
        ///     Serializes object into xml element.
        /// </summary>
        /// <returns>Xml element with serialized value.</returns>
        public XmlElement SerializeObject(XmlDocument document)
        {
            // Builds ProxySettings with Enabled, Address and Port children, plus an Authentication
            // child holding Enabled, UserName and Password. Booleans are written as True or False
            // by bool.ToString. Any exception, for example from a null AuthenticationSettings, is
            // logged and yields null.
            try
            {
                var proxyElement = document.CreateElement(ProxySettingsTag);
                var enabledElement = document.CreateElement("Enabled");
                var addressElement = document.CreateElement("Address");
                var portElement = document.CreateElement("Port");
                enabledElement.InnerText = this.proxyEnabled.ToString();
                proxyElement.AppendChild(enabledElement);
                addressElement.InnerText = this.proxyAddress;
                proxyElement.AppendChild(addressElement);
                portElement.InnerText = this.proxyPort.ToString();
                proxyElement.AppendChild(portElement);

                var authenticationElement = document.CreateElement("Authentication");
                proxyElement.AppendChild(authenticationElement);
                // The variable is reused for the nested Enabled element under Authentication.
                enabledElement = document.CreateElement("Enabled");
                enabledElement.InnerText = this.authenticationSettings.Enabled.ToString();
                authenticationElement.AppendChild(enabledElement);
                var userNameElement = document.CreateElement("UserName");
                userNameElement.InnerText = this.authenticationSettings.UserName;
                authenticationElement.AppendChild(userNameElement);
                var passWordElement = document.CreateElement("Password");
                passWordElement.InnerText = this.authenticationSettings.Password;
                authenticationElement.AppendChild(passWordElement);

                return proxyElement;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// Streaming counterpart of the XmlDocument serializer. Authentication is written by
        /// AuthenticationSettings itself, so its element layout follows that class rather than the
        /// Authentication block above.
        /// </summary>
        public void SerializeObject(XmlWriter xmlWriter)
        {
            try
            {
                xmlWriter.WriteStartElement(ProxySettingsTag);
                xmlWriter.WriteElementString("Enabled", proxyEnabled.ToString());
                xmlWriter.WriteElementString("Address", ProxyAddress);
                xmlWriter.WriteElementString("Port", proxyPort.ToString());
                // authenticationSettings must be non-null here; otherwise the exception is logged
                // and swallowed.
                authenticationSettings.SerializeObject(xmlWriter);
                xmlWriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        ///     De-Serialize object from Xml element.
        /// </summary>
        /// <param name="element">Xml element to use for data for the object. </param>
        /// <returns>ProxySettings object.</returns>
        public static ProxySettings DeSerializeObject(XmlElement element)
        {
            // A null element gives null. Each child is matched by name, so child order does not
            // matter. An Enabled or Port value that fails TryParse leaves the default, and
            // bool.TryParse accepts True and true alike, matching what the serializer writes.
            try
            {
                if (element != null)
                {
                    // Starting from a default instance means absent children keep their disabled,
                    // empty and zero values.
                    var returnValue = new ProxySettings();

                    // Enumerating as XmlElement fails on a text or comment child; the exception is
                    // caught below and the whole call returns null.
                    foreach (XmlElement childElement in element)
                    {
                        bool proxyEnabled;

                        if (childElement.Name == "Enabled" && Boolean.TryParse(childElement.InnerText, out proxyEnabled))
                        {
                            returnValue.proxyEnabled = proxyEnabled;
                        }

                        if (childElement.Name == "Address")
                        {
                            returnValue.proxyAddress = childElement.InnerText;
                        }

                        int proxyPort;

                        if (childElement.Name == "Port" && Int32.TryParse(childElement.InnerText, out proxyPort))
                        {
                            returnValue.proxyPort = proxyPort;
                        }

                        // Authentication children update the AuthenticationSettings instance
                        // created by the constructor instead of replacing it.
                        if (childElement.Name == "Authentication")
                        {
                            foreach (XmlElement authenticationElement in childElement)
                            {
                                bool authEnabled;
                                if (authenticationElement.Name == "Enabled" && Boolean.TryParse(authenticationElement.InnerText, out authEnabled))
                                {
                                    returnValue.authenticationSettings.Enabled = authEnabled;
                                }

                                if (authenticationElement.Name == "UserName")
                                {
                                    returnValue.authenticationSettings.UserName = authenticationElement.InnerText;
                                }

                                if (authenticationElement.Name == "Password")
                                {
                                    returnValue.authenticationSettings.Password = authenticationElement.InnerText;
                                }
                            }

                        }
                    }

                    return returnValue;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// Reads to the end of the reader, remembering the last element name. Text or CDATA under
        /// Enabled, Address or Port sets that field. A value that fails to convert is logged and
        /// skipped, keeping the previous value, and reading goes on.
        /// </summary>
        public static ProxySettings DeSerializeObject(XmlReader xmlReader)
        {
            try
            {
                if (xmlReader != null)
                {
                    var returnValue = new ProxySettings();
                    string currentNode = null;

                    while (xmlReader.Read())
                    {
                        try
                        {
                            if (xmlReader.NodeType == XmlNodeType.Element)
                            {
                                currentNode = xmlReader.Name;

                                // The authentication block is handed to AuthenticationSettings
                                // through ReadSubtree, and the result replaces the default
                                // instance.
                                if (currentNode == AuthenticationSettings.AuthenticationSettingsTag)
                                    returnValue.AuthenticationSettings = AuthenticationSettings.
                                      DeSerializeObject(xmlReader.ReadSubtree());
                            }
                            else if (xmlReader.NodeType == XmlNodeType.CDATA || xmlReader.NodeType == XmlNodeType.Text)
                            {
                                if (currentNode != null)
                                {
                                    switch (currentNode)
                                    {
                                        case "Enabled":
                                            // XmlConvert.ToBoolean accepts only lower-case true
                                            // and false, or 1 and 0, so the text is lowered first:
                                            // True becomes true.
                                            returnValue.proxyEnabled = XmlConvert.ToBoolean(xmlReader.Value.ToLower());
                                            break;
                                        case "Address":
                                            returnValue.proxyAddress = xmlReader.Value;
                                            break;
                                        case "Port":
                                            // Port text must be a valid xs:int. Otherwise the
                                            // conversion throws, the error is logged, and the port
                                            // keeps its earlier value.
                                            returnValue.proxyPort = XmlConvert.ToInt32(xmlReader.Value);
                                            break;
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            Logger.LogException(exception);
                        }
                    }
                    return returnValue;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// Converts <see cref="object"/> to <see cref="string"/>.
        /// </summary>
        public override string ToString()
        {
            if (proxyEnabled)
            {
                var authenticationSettingsString = authenticationSettings == null ? String.Empty : authenticationSettings.ToString();

                // FullAddress is evaluated twice, running UriBuilder each time.
                if (!string.IsNullOrEmpty(FullAddress))
                {
                    return FullAddress + authenticationSettingsString;
                }

                return "Automatic Proxy Settings " + authenticationSettingsString;
            }

            return null;
        }

        #endregion

        #endregion
    }

}
