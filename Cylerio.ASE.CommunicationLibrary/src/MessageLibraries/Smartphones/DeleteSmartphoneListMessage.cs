/*
 * Request under an XML root listing smartphone ids to delete inside a DeleteSmartphoneList child,
 * and it implements IMessage.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries.Smartphones
{
    [XmlRoot(ElementName = "XML")]
    public class DeleteSmartphoneListMessage : IMessage
    {
        [XmlAttribute]
        public string ServerId { get; set; }

        [XmlAttribute]
        public string MessageId { get; set; }

        public DeleteSmartphoneList DeleteSmartphoneList { get; set; }
    }

    public class DeleteSmartphoneList
    {
        public DeleteSmartphoneList()
        {
        }

        public DeleteSmartphoneList(List<int> smartphoneIdList)
        {
            SmartphoneIdList = smartphoneIdList;
        }

        /// <summary>
        /// With no XmlElement attribute, XmlSerializer nests the ids. For the list [4, 9], the XML
        /// is SmartphoneIdList containing int 4 and int 9.
        /// </summary>
        public List<int> SmartphoneIdList { get; set; }
    }
}
