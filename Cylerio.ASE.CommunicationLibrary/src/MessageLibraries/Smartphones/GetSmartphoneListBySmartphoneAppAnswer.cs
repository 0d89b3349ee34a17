/*
 * Reply under an XML root where each Smartphone is written as its own
 * GetSmartphoneListBySmartphoneApp element directly under the root, with no list wrapper.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Cylerio.ASE.DataModel.Smartphones;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries.Smartphones
{
    [XmlRoot(ElementName = "XML")]
    public class GetSmartphoneListBySmartphoneAppAnswer : IMessage
    {
        [XmlAttribute]
        public string ServerId { get; set; }

        [XmlAttribute]
        public string MessageId { get; set; }

        [XmlElement("GetSmartphoneListBySmartphoneApp")]
        public List<Smartphone> SmartphoneList { get; set; }
    }
}
