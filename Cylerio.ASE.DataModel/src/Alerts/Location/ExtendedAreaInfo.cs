/*
 * Carries an id, an alert id and GIS text for an area, and writes them to an XmlWriter as child
 * elements.
 */
using System;
using System.Xml;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Alerts.Location
{
    /// <summary>
    /// Extended area information.
    /// </summary>
    public class ExtendedAreaInfo
    {
        public int Id { get; set; }
        public int AlertId { get; set; }
        public string GisInformation { get; set; }

        public ExtendedAreaInfo()
        {
        }

        /// <summary>
        /// Writes three sibling elements into whatever element the writer has open, with no wrapper
        /// element of its own, so the caller must start and end the enclosing element. An exception
        /// is logged and may leave only part of the output written.
        /// </summary>
        public void SerializeObject (XmlWriter xmlWriter)
        {
            try
            {
                xmlWriter.WriteElementString("Id", Id.ToString());
                xmlWriter.WriteElementString(TagLibrary.AlertIdTag, AlertId.ToString());
                xmlWriter.WriteElementString(TagLibrary.GisInformationTag, GisInformation);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        public static ExtendedAreaInfo Deserialize(XmlReader xmlReader)
        {
            return null;
        }

    }
}
