/*
 * XmlSerializer request under an XML root whose UpdateDomain child wraps a single Domain element
 * taken from the data model.
 */
using System.Xml.Serialization;
using Cylerio.ASE.DataModel.DataObject;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries.Domains
{
    [XmlRoot(ElementName = "XML")]
    public class UpdateDomainMessage
    {
        public UpdateDomainMessage()
        {
        }

        public UpdateDomainMessage(string serverId, string messageId)
        {
            ServerId = serverId;
            MessageId = messageId;
            // Only the wrapper is created here. Domain stays null and is left out of the XML until
            // the caller assigns it.
            UpdateDomain = new UpdateDomain();
        }

        [XmlAttribute]
        public string ServerId { get; set; }

        [XmlAttribute]
        public string MessageId { get; set; }

        public UpdateDomain UpdateDomain { get; set; }
    }

    public class UpdateDomain
    {
        public Domain Domain { get; set; }
    }
}
