/*
 * XmlSerializer shape for a domain reply under an XML root. The ids are written as attributes, and
 * the domains as repeated elements. The parameterless constructor is what XmlSerializer uses.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Cylerio.ASE.DataModel.DataObject;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries.Domains
{
    [XmlRoot(ElementName = "XML")]
    public class GetDomainsAnswer
    {
        public GetDomainsAnswer()
        {
        }

        public GetDomainsAnswer(string serverId, string messageId, List<Domain> domains)
        {
            ServerId = serverId;
            MessageId = messageId;
            Domains = domains;
        }

        [XmlAttribute]
        public string ServerId { get; set; }

        [XmlAttribute]
        public string MessageId { get; set; }

        /// <summary>
        /// There is no wrapping list element: two domains become two sibling GetDomains elements
        /// directly under XML.
        /// </summary>
        [XmlElement("GetDomains")] 
        public List<Domain> Domains { get; set; }
    }
}
