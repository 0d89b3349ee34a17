/*
 * Request under an XML root naming one smartphone app inside a GetSmartphoneCountByApp child. Its
 * reply is read into a class with a Count child.
 */
using System.Xml.Serialization;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries.Smartphones
{
    [XmlRoot(ElementName = "XML")]
    public class GetSmartphoneCountByAppMessage : IMessage
    {
        [XmlAttribute]
        public string ServerId { get; set; }

        [XmlAttribute]
        public string MessageId { get; set; }

        public GetSmartphoneCountByApp GetSmartphoneCountByApp { get; set; }
    }

    public class GetSmartphoneCountByApp
    {
        /// <summary>
        /// Kept empty so XmlSerializer can create the object before filling SmartphoneAppName.
        /// </summary>
        public GetSmartphoneCountByApp()
        {

        }

        public GetSmartphoneCountByApp(string smartphoneAppName)
        {
            SmartphoneAppName = smartphoneAppName;
        }

        public string SmartphoneAppName { get; set; }
    }
}
