/*
 * Request under an XML root with one GetDomains child that lists the requested domains as repeated
 * Domain elements, each carrying an Id attribute.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries.Domains
{
    [XmlRoot(ElementName = "XML")]
    public class GetDomainsMessage
    {
        public GetDomainsMessage()
        {
        }

        public GetDomainsMessage(string serverId, string messageId)
        {
            ServerId = serverId;
            MessageId = messageId;
            // The child is created empty. Its DomainIdList stays null, so the element is
            // serialized with no Domain entries until the caller fills it.
            GetDomains = new GetDomains();
        }

        [XmlAttribute]
        public string ServerId { get; set; }

        [XmlAttribute]
        public string MessageId { get; set; }

        public GetDomains GetDomains { get; set; }
    }

    public class GetDomains
    {
        /// <summary>
        /// Each entry is written directly inside GetDomains, for example Domain Id="3" and Domain
        /// Id="7", with no extra list element.
        /// </summary>
        [XmlElement("Domain")]
        public List<GetDomainsDomain> DomainIdList { get; set; }
    }

    public class GetDomainsDomain
    {
        [XmlAttribute]
        public int Id { get; set; }
    }
}
