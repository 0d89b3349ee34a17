/*
 * XmlSerializer shape with root XML: ServerId and MessageId serialize as attributes, and ImportDb
 * as a child element.
 */
using System.Xml.Serialization;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries.Database
{
    [XmlRoot(ElementName = "XML")]
    public class ImportDatabaseMessage
    {
        [XmlAttribute]
        public string ServerId { get; set; }

        [XmlAttribute]
        public string MessageId { get; set; }

        public string ImportDb { get; set; }
    }
}
