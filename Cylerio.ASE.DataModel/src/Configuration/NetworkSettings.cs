/*
 * Holds the authentication and proxy settings as one unit, copies them into fresh objects, and
 * reads and writes them as a single NetworkSettings XML element. Writing wraps whatever the two
 * child types write for themselves. Reading scans the reader for the child element names and hands
 * each matching subtree to that child type's own deserializer. Both directions log exceptions and
 * do not rethrow them.
 */
namespace Cylerio.ASE.DataModel.Configuration
{
    using System;
    using System.Xml;

    using Cylerio.CommonLibrary.Logging;

    public class NetworkSettings
    {
        public const string NetworkSettingsTag = "NetworkSettings";

        public AuthenticationSettings AuthenticationSettings { get; set; }

        public ProxySettings ProxySettings { get; set; }

        /// <summary>
        /// Starts with fresh child objects, so a document that lacks either child element still
        /// yields non-null settings after DeSerializeObject.
        /// </summary>
        public NetworkSettings()
        {
            this.AuthenticationSettings = new AuthenticationSettings();
            this.ProxySettings = new ProxySettings();
        }

        /// <summary>
        /// Stores the given references as they are; a null child is skipped by SerializeObject.
        /// </summary>
        public NetworkSettings(AuthenticationSettings authenticationSettings, ProxySettings proxySettings)
        {
            this.AuthenticationSettings = authenticationSettings;
            this.ProxySettings = proxySettings;
        }

        public NetworkSettings Clone()
        {
            // Builds new child objects, including a separate AuthenticationSettings nested inside
            // the proxy settings, so changing the clone leaves the source untouched.
            var result = new NetworkSettings(new AuthenticationSettings(this.AuthenticationSettings.Enabled, this.AuthenticationSettings.UserName, this.AuthenticationSettings.Password), new ProxySettings(this.ProxySettings.ProxyEnabled, this.ProxySettings.ProxyAddress, this.ProxySettings.ProxyPort, new AuthenticationSettings(this.ProxySettings.AuthenticationSettings.Enabled, this.ProxySettings.AuthenticationSettings.UserName, this.ProxySettings.AuthenticationSettings.Password)));
            return result;
        }

        /// <summary>
        /// A failure is logged and swallowed, so the writer may be left holding a partly written
        /// element.
        /// </summary>
        public void SerializeObject(XmlWriter xmlWriter)
        {
            try
            {
                xmlWriter.WriteStartElement(NetworkSettingsTag);

                if (this.AuthenticationSettings != null)
                {
                    this.AuthenticationSettings.SerializeObject(xmlWriter);
                }

                if (this.ProxySettings != null)
                {
                    this.ProxySettings.SerializeObject(xmlWriter);
                }

                xmlWriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        public static NetworkSettings DeSerializeObject(XmlReader xmlReader)
        {
            try
            {
                if (xmlReader != null)
                {
                    var settings = new NetworkSettings();

                    // Walks every node of the input, not just direct children; only element nodes
                    // with a known name are acted on.
                    while (xmlReader.Read())
                    {
                        try
                        {
                            if (xmlReader.NodeType == XmlNodeType.Element)
                            {
                                if (xmlReader.Name == AuthenticationSettings.AuthenticationSettingsTag)
                                {
                                    // ReadSubtree gives the child deserializer a reader limited to
                                    // this one element and its content.
                                    settings.AuthenticationSettings = AuthenticationSettings.DeSerializeObject(xmlReader.ReadSubtree());
                                }

                                if (xmlReader.Name == "ProxySettings")
                                {
                                    settings.ProxySettings = ProxySettings.DeSerializeObject(xmlReader.ReadSubtree());
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failing child is logged and the loop moves on, so that child keeps
                            // its default from the constructor.
                            Logger.LogException(ex);
                        }
                    }

                    return settings;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            // Reached only when the reader is null or an exception escapes the inner handler, for
            // example from Read itself.
            return null;
        }
    }
}
