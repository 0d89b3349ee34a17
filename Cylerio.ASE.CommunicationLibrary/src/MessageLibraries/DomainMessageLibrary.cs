/*
 * Builds and parses the XML bodies of domain-related requests and answers. GetDomains and
 * UpdateDomain go through XmlSerializer on wrapper message types. The domain-list-changed message
 * is assembled element by element in an XmlDocument. The device-count-by-GIS pair is written with
 * a streaming XmlWriter and read with an XmlReader. Each Create method wraps the finished XML
 * string in a Message together with serverId and messageId, and each Get...Data method reads the
 * matching body back. The class keeps no state, so its methods can be called in any order.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.CommunicationLibrary.MessageLibraries.Domains;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.Communication;
using Message = Cylerio.ASE.DataModel.Communication.Message;
using Cylerio.ASE.DataModel.DataObject;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
{
    public static class DomainMessageLibrary
    {
        #region Tags

        /// <summary>
        /// DomainListChangedTag and GetNumberOfDevicesByGisInformationTag are passed below as the
        /// message tag when the header is built.
        /// </summary>
        public const string GetDomainsTag = "GetDomains";
        public const string GetAsDomainsTag = "GetASDomains";
        public const string DomainListChangedTag = "DomainListChanged";
        public const string UpdateDomainTag = "UpdateDomain";
        public const string GetAvailableDomainsTag = "GetAvailableDomains";
        public const string GetNumberOfDevicesByGisInformationTag = "GetNumberOfDevicesByGisInformation";

        /// <summary>
        /// Element names for each site's counts in the device-count answer; SocialMediaAccountTag
        /// carries the social media account count.
        /// </summary>
        private const string EmailCountTag = "E-mailCount";
        private const string SmsCountTag = "SmsCount";
        private const string SmartphoneCountTag = "SmartphoneCount";
        private const string SocialMediaAccountTag = "SocialMediaAccount";

        #endregion

        #region Get Domains

        /// <summary>
        /// A null domainIdList leaves DomainIdList unassigned, while an empty list assigns an empty
        /// one, so the serializer sees two different objects for the two cases.
        /// </summary>
        public static Message CreateGetDomainsMessage(string serverId, string messageId, IList<int> domainIdList)
        {
            // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding its
            // default xsi and xsd declarations to the root element.
            var ns = new XmlSerializerNamespaces();
            ns.Add("", "");

            var writer = new StringWriter();

            using (var xmlWriter = Message.CreateXmlWriter(writer))
            {
                var getDomainsMessage = new GetDomainsMessage(serverId, messageId);

                if (domainIdList != null)
                {
                    getDomainsMessage.GetDomains.DomainIdList = new List<GetDomainsDomain>();

                    foreach (var domainId in domainIdList)
                    {
                        var domain = new GetDomainsDomain
                        {
                            Id = domainId
                        };

                        getDomainsMessage.GetDomains.DomainIdList.Add(domain);
                    }
                }

                var serializer = new XmlSerializer(typeof(GetDomainsMessage));
                serializer.Serialize(xmlWriter, getDomainsMessage, ns);
                // Close flushes the XmlWriter into the StringWriter before the text is read below.
                xmlWriter.Close();
            }

            // ToString is read only after the using block, so all buffered XML is already in the
            // StringWriter.
            return new Message(serverId, messageId, writer.ToString());
        }

        public static Message CreateGetDomainsAnswer(string serverId, string messageId, List<Domain> domainList)
        {
            var ns = new XmlSerializerNamespaces();
            ns.Add("", "");

            var writer = new StringWriter();

            using (var xmlWriter = Message.CreateXmlWriter(writer))
            {
                var getDomainsAnswer = new GetDomainsAnswer(serverId, messageId, domainList);

                var serializer = new XmlSerializer(typeof(GetDomainsAnswer));
                serializer.Serialize(xmlWriter, getDomainsAnswer, ns);
                xmlWriter.Close();
            }

            return new Message(serverId, messageId, writer.ToString());
        }

        /// <summary>
        /// Only direct child elements named Domain are read, each through MessageLibrary.GetId, and
        /// negative ids are dropped; for example, children with ids 3, -1 and 7 yield [3, 7]. Every
        /// child node must be an element, because Cast throws InvalidCastException on a text or
        /// comment node.
        /// </summary>
        public static void GetGetDomainsMessageData(XmlElement element, out List<int> domainIdList)
        {
            domainIdList =
                element.Cast<XmlElement>()
                    .Where(xmlElement => xmlElement.Name == "Domain")
                    .Select(MessageLibrary.GetId)
                    .Where(domainId => domainId >= 0)
                    .ToList();
        }

        /// <summary>
        /// Returns null when the deserialized object is not a GetDomainsAnswer; otherwise it
        /// returns the answer's Domains list as it stands.
        /// </summary>
        public static List<Domain> GetGetDomainsAnswerData(XmlReader xmlReader)
        {
            var serializer = new XmlSerializer(typeof(GetDomainsAnswer));
            var getDomainsAnswer = serializer.Deserialize(xmlReader) as GetDomainsAnswer;

            return getDomainsAnswer?.Domains;
        }

        #endregion

        #region Domain List Changed

        /// <summary>
        /// Only ItemAdded, ItemChanged and ItemDeleted map to a section element (Added, Changed and
        /// Removed). Any other ListChangedType gets no section and produces a message holding just
        /// the header element. Domains whose SerializeObjectForMessageServer returns null are left
        /// out of their section.
        /// </summary>
        public static Message CreateAsDomainListChangedMessage(string serverId, string messageId, DomainListChangedObject domainListChangedObject)
        {
            XmlElement domainArchiveElement = Message.CreateMessageElement(serverId, messageId, DomainListChangedTag);

            //This is needed to create Domain XmlElement.
            var xmlDocument = domainArchiveElement.OwnerDocument;

            XmlElement domainListChangedType = null;
            if (domainListChangedObject.ListChangedType == ListChangedType.ItemAdded)
            {
                domainListChangedType = xmlDocument.CreateElement("Added");
            }
            else if (domainListChangedObject.ListChangedType == ListChangedType.ItemChanged)
            {
                domainListChangedType = xmlDocument.CreateElement("Changed");
            }
            else if (domainListChangedObject.ListChangedType == ListChangedType.ItemDeleted)
            {
                domainListChangedType = xmlDocument.CreateElement("Removed");
            }

            if (domainListChangedType != null)
            {
                domainArchiveElement.AppendChild(domainListChangedType);

                if (domainListChangedObject.DomainList != null && domainListChangedObject.DomainList.Count > 0)
                {
                    foreach (Domain domain in domainListChangedObject.DomainList)
                    {
                        var domainXmlElement = domain.SerializeObjectForMessageServer(xmlDocument);
                        if (domainXmlElement != null)
                        {
                            domainListChangedType.AppendChild(domainXmlElement);
                        }
                    }
                }
            }

            // The whole owning document is serialized, so the text includes whatever
            // CreateMessageElement placed around the element, not just the element itself.
            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        public static Message CreateAsDomainListChangedAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// The three lists are always created, so callers get empty lists rather than null when a
        /// section is missing. A repeated section appends to its list instead of replacing it, and
        /// child elements with other names are ignored. Every child of element and of each section
        /// must be an element, because foreach casts each node to XmlElement.
        /// </summary>
        public static void GetAsDomainListChangedData(XmlElement element, out List<Domain> addedDomainList, out List<Domain> removedDomainList, out List<Domain> changedDomainList)
        {
            addedDomainList = new List<Domain>();
            removedDomainList = new List<Domain>();
            changedDomainList = new List<Domain>();

            foreach (XmlElement nextElement in element)
            {
                switch (nextElement.Name)
                {
                    case "Added":
                        addedDomainList.AddRange(nextElement.Cast<XmlElement>().Select(GetDomain).Where(site => site != null));
                        break;
                    case "Removed":
                        removedDomainList.AddRange(nextElement.Cast<XmlElement>().Select(GetDomain).Where(site => site != null));
                        break;
                    case "Changed":
                        changedDomainList.AddRange(nextElement.Cast<XmlElement>().Select(GetDomain).Where(site => site != null));
                        break;
                }
            }
        }

        /// <summary>
        /// Reads only the DomainId and Name children; when either appears more than once, the last
        /// one wins. A missing or non-integer DomainId keeps Constants.DefaultDomainId, and a
        /// missing Name stays null. For example, DomainId "abc" with Name "North" yields the
        /// default id and "North". The first constructor argument is always 0.
        /// </summary>
        private static Domain GetDomain(XmlElement xmlElement)
        {
            int domainId = CommonLibrary.Constants.DefaultDomainId;
            string name = null;

            foreach (XmlElement item in xmlElement)
            {
                if (item.Name == "DomainId" && int.TryParse(item.InnerText, out int value))
                {
                    domainId = value;
                }
                if (item.Name == "Name")
                {
                    name = item.InnerText;
                }
            }

            return new Domain(0, name, domainId);
        }

        #endregion

        #region Update Domain

        /// <summary>
        /// The nested initializer assigns Domain on the UpdateDomain object the constructor already
        /// created; it does not make a new one, so that object must exist or a
        /// NullReferenceException follows.
        /// </summary>
        public static Message CreateUpdateDomainMessage(string serverId, string messageId, Domain domain)
        {
            var ns = new XmlSerializerNamespaces();
            ns.Add("", "");

            var writer = new StringWriter();

            using (var xmlWriter = Message.CreateXmlWriter(writer))
            {
                var updateSiteMessage = new UpdateDomainMessage(serverId, messageId)
                {
                    UpdateDomain =
                    {
                        Domain = domain,
                    }
                };

                var serializer = new XmlSerializer(typeof(UpdateDomainMessage));
                serializer.Serialize(xmlWriter, updateSiteMessage, ns);
                xmlWriter.Close();
            }

            return new Message(serverId, messageId, writer.ToString());
        }

        public static Domain GetUpdateDomainData(XmlReader xmlReader)
        {
            var serializer = new XmlSerializer(typeof(UpdateDomainMessage));
            var updateDomainMessage = serializer.Deserialize(xmlReader) as UpdateDomainMessage;

            // The null-conditional guards only a failed cast of the message; its UpdateDomain
            // member is then read directly.
            return updateDomainMessage?.UpdateDomain.Domain;
        }

        #endregion

        #region GetNumberOfDevicesByGisDevices

        /// <summary>
        /// The order matters: MsDomainId, ProgramType and the optional Gis block must be written
        /// between CreateMessageHeader and CloseMessageHeader so they end up inside the message
        /// element. A null gisInformation simply leaves the Gis block out.
        /// </summary>
        public static Message CreateGetNumberOfDevicesByGisInformationMessage(string serverId, string messageId, int msDomainId, Gis gisInformation, ProgramType programType)
        {
            var writer = new StringWriter();
            // This writer is not in a using block; Close below releases it. When CreateXmlWriter
            // returns null, nothing is written and the Message is built from the StringWriter's
            // unwritten contents.
            var xmlWriter = Message.CreateXmlWriter(writer);

            if (xmlWriter != null)
            {
                Message.CreateMessageHeader(serverId, messageId, GetNumberOfDevicesByGisInformationTag, ref xmlWriter);

                xmlWriter.WriteElementString("MsDomainId", msDomainId.ToString());
                xmlWriter.WriteElementString("ProgramType", ProgramTypeConvertor.ToString(programType));
                gisInformation?.Serialize(ref xmlWriter);

                Message.CloseMessageHeader(ref xmlWriter);

                xmlWriter.Close();
            }

            return new Message(serverId, messageId, writer.ToString());
        }

        /// <summary>
        /// Unlike the request builder, this method does not check xmlWriter for null.
        /// siteDeviceCounts must be non-null, because the foreach enumerates it directly. Each
        /// entry becomes a Site element with MSSiteId followed by its four counts.
        /// </summary>
        public static Message CreateGetNumberOfDevicesByGisInformationAnswer(string serverId, string messageId, AnswerResult answerResult, List<string> errorList, List<SiteDeviceCount> siteDeviceCounts)
        {
            var writer = new StringWriter();
            var xmlWriter = Message.CreateXmlWriter(writer);

            StandardAnswerMessage.CreateAnswerHeader(serverId, messageId, GetNumberOfDevicesByGisInformationTag, answerResult, errorList, ref xmlWriter);

            // The Sites wrapper is written even for an empty list, which gives an empty Sites
            // element.
            xmlWriter.WriteStartElement("Sites");
            foreach (var siteDeviceCount in siteDeviceCounts)
            {
                xmlWriter.WriteStartElement("Site");

                xmlWriter.WriteElementString("MSSiteId", siteDeviceCount.MsSiteId.ToString());
                xmlWriter.WriteElementString(EmailCountTag, siteDeviceCount.EmailCount.ToString());
                xmlWriter.WriteElementString(SmsCountTag, siteDeviceCount.SmsCount.ToString());
                xmlWriter.WriteElementString(SmartphoneCountTag, siteDeviceCount.SmartphoneCount.ToString());
                xmlWriter.WriteElementString(SocialMediaAccountTag, siteDeviceCount.SocialMediaAccountCount.ToString());

                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();

            Message.CloseMessageHeader(ref xmlWriter);

            xmlWriter.Close();

            return new Message(serverId, messageId, writer.ToString());
        }

        /// <summary>
        /// The defaults (-1, null and 0) remain when the matching element is absent. The element is
        /// re-read through a fresh XmlReader over its OuterXml text.
        /// </summary>
        public static void GetGetNumberOfDevicesByGisInformationData(XmlElement element, out int msDomainId, out Gis gisInformation, out ProgramType programType)
        {
            gisInformation = null;
            msDomainId = -1;
            programType = 0;

            var reader = XmlReader.Create(new StringReader(element.OuterXml));

            string name = null;

            // Each element node records its name and moves on; a Gis element instead hands its
            // subtree to Gis.Deserialize. Text and CDATA nodes fall through to the second switch,
            // which uses the last recorded name. For example, <MsDomainId>12</MsDomainId> records
            // "MsDomainId", and then its text sets msDomainId to 12. All other node types, such as
            // end elements, are skipped.
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        name = reader.Name;

                        if (name == "Gis")
                        {
                            gisInformation = Gis.Deserialize(reader.ReadSubtree());
                        }
                        continue;
                    case XmlNodeType.Text:
                    case XmlNodeType.CDATA:
                        break;
                    default:
                        continue;
                }

                switch (name)
                {
                    case "MsDomainId":
                        // XmlConvert.ToInt32 throws FormatException on non-integer text rather
                        // than keeping the -1 default.
                        msDomainId = XmlConvert.ToInt32(reader.Value);
                        break;
                    case "ProgramType":
                        programType = ProgramTypeConvertor.ToEnum(reader.Value);
                        break;
                }
            }
        }

        #endregion
    }
}
