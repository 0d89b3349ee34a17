/*
 * Holds one GIS flag and converts it to and from XML by hand. SerializeObject writes a GisSettings
 * element with one child. DeSerializeObject reads the whole reader, remembers the name of the last
 * element opened and applies the next text or CDATA node to it. Both methods log errors instead of
 * throwing them.
 */
using System;
using System.Xml;

using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Configuration
{
    public class GisSettings
    {
        public static string GisSettingsTag = "GisSettings";

        public bool IncludeNoGisDefault { get; set; }

        public GisSettings()
        {
            IncludeNoGisDefault = false;
        }

        public void SerializeObject(XmlWriter xmlWriter)
        {
            try
            {
                xmlWriter.WriteStartElement(GisSettingsTag);

                // bool.ToString writes a capitalised "True" or "False".
                xmlWriter.WriteElementString("IncludeNoGisDefault", IncludeNoGisDefault.ToString());

                xmlWriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        public static GisSettings DeSerializeObject(XmlReader xmlReader)
        {
            try
            {
                if (xmlReader != null)
                {
                    GisSettings appsettings = new GisSettings();
                    string sNodeName = null;

                    // Reading does not stop at the GisSettings end element but runs until the
                    // reader is exhausted. Unknown element names are ignored.
                    while (xmlReader.Read())
                    {
                        try
                        {
                            if (xmlReader.NodeType == XmlNodeType.Element)
                            {
                                sNodeName = xmlReader.Name;
                            }
                            else if (xmlReader.NodeType == XmlNodeType.CDATA || xmlReader.NodeType == XmlNodeType.Text)
                            {
                                if (sNodeName != null)
                                {
                                    switch (sNodeName)
                                    {
                                        case "IncludeNoGisDefault":
                                            // XmlConvert.ToBoolean accepts only lowercase "true"
                                            // and "false" or "1" and "0", so the ToLower is what
                                            // lets the "True" written above read back. A bad value
                                            // throws, is logged by the inner catch, and leaves the
                                            // default false.
                                            appsettings.IncludeNoGisDefault = XmlConvert.ToBoolean(xmlReader.Value.ToLower());
                                            break;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.LogException(ex);
                        }
                    }
                    return appsettings;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            // Reached when the reader is null or when Read itself fails outside the per-node
            // catch. Any partly read object is discarded.
            return null;
        }
    }
}
