/*
 * XmlSerializer request under an XML root. Its SendPushNotification child carries a device
 * identifier, a payload string and a SendToProduction flag that serializes as true or false.
 */
using System.Xml.Serialization;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries.Smartphones
{
    [XmlRoot(ElementName = "XML")]
    public class SendPushNotificationMessage
    {
        [XmlAttribute]
        public string ServerId { get; set; }

        [XmlAttribute]
        public string MessageId { get; set; }

        public SendPushNotification SendPushNotification { get; set; }
    }

    public class SendPushNotification
    {
        public string UniqueIdentifier { get; set; }
        public string Payload { get; set; }
        public bool SendToProduction { get; set; }
    }
}
