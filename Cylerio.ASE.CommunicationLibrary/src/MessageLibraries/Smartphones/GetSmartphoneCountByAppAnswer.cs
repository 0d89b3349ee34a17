/*
 * Reply under an XML root whose GetSmartphoneCountByApp element holds a single Count child. It
 * uses the same element name as the request but a different payload class.
 */
using System.Xml.Serialization;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries.Smartphones
{
    [XmlRoot(ElementName = "XML")]
    public class GetSmartphoneCountByAppAnswer : IMessage
    {
        [XmlAttribute]
        public string ServerId { get; set; }

        [XmlAttribute]
        public string MessageId { get; set; }

        public GetSmartphoneCountByAppData GetSmartphoneCountByApp { get; set; }
    }

    public class GetSmartphoneCountByAppData
    {
        public int Count { get; set; }
    }
}
