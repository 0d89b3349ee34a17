/*
 * XmlSerializer shape with root XML: ServerId and MessageId serialize as attributes, and ExportDb
 * as a child element.
 */
using System.Xml.Serialization;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries.Database
{
    [XmlRoot(ElementName = "XML")]
    public class ExportDatabaseAnswer
    {
        [XmlAttribute]
        public string ServerId { get; set; }

        [XmlAttribute]
        public string MessageId { get; set; }

        public string ExportDb { get; set; }
    }
}
