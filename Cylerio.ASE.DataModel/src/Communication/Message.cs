/*
 * Wraps the messaging envelope: an XML root element with ServerId and MessageId attributes,
 * optional Result and ErrorList children, and one element whose name is the message type. A
 * message is built either from raw XML, which the constructor parses for those fields, or by a
 * subclass that overrides GetXmlString. XmlMessage calls GetXmlString lazily and caches the text.
 * The static helpers write the same envelope through XmlWriter or XmlDocument, and
 * CreateMessageHeader must be paired with CloseMessageHeader.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Communication
{
    public class Message
    {
        public string ServerId;
        public string MessageId;
        public string MessageType;
        private string _xmlMessage;

        public const string ResultElementName = "Result";
        public const string ErrorListElementName = "ErrorList";
        public const string ErrorElementName = "Error";

        /// <summary>
        /// Builds the text on first read when none was supplied. The base GetXmlString returns
        /// null, so a plain Message without text stays null and retries on every read.
        /// </summary>
        public string XmlMessage
        {
            get
            {
                if (String.IsNullOrEmpty(_xmlMessage))
                    _xmlMessage = GetXmlString();
                return _xmlMessage;
            }
        }

        public Message(string serverId, string messageId, string message)
        {
            MessageId = messageId;
            ServerId = serverId;
            _xmlMessage = message;
        }

        /// <summary>
        /// Parses the text at once, so malformed XML throws an XmlException here. MessageType
        /// becomes the name of the last child node other than Result or ErrorList, text nodes
        /// included, so the Unknown Message answer yields #text.
        /// </summary>
        public Message(string xmlMessage)
        {
            _xmlMessage = xmlMessage;
            var messageElement = GetRootElement();
            if (messageElement != null)
            {
                ServerId = messageElement.GetAttribute("ServerId");
                MessageId = messageElement.GetAttribute("MessageId");
                foreach (XmlNode node in messageElement)
                {
                    if (node.Name != ResultElementName && node.Name != ErrorListElementName)
                    {
                        MessageType = node.Name;
                    }
                }
            }
        }

        public Message(string serverId, string messageId, string messageType, string xmlMessage)
        {
            ServerId = serverId;
            MessageId = messageId;
            MessageType = messageType;
            _xmlMessage = xmlMessage;
        }

        /// <summary>
        /// Called from XmlMessage. When the string constructor receives empty text, GetRootElement
        /// also reaches this method, so an override can run before the subclass constructor body
        /// has set its fields.
        /// </summary>
        protected virtual string GetXmlString()
        {
            return null;
        }

        public XmlReader GetXmlReader()
        {
            return XmlReader.Create(new StringReader(XmlMessage));
        }

        public static XmlWriter CreateXmlWriter(StringWriter stringWriter)
        {
            // Omitting the declaration keeps WriteStartDocument from emitting an <?xml ?> line.
            var xmlSettings = new XmlWriterSettings { Encoding = Encoding.UTF8, OmitXmlDeclaration = true };
            return XmlWriter.Create(stringWriter, xmlSettings);
        }

        /// <summary>
        /// Re-parses XmlMessage on every call and returns the root only when it is named XML. Any
        /// other root, or empty text, gives null.
        /// </summary>
        public XmlElement GetRootElement()
        {
            if (!string.IsNullOrEmpty(XmlMessage))
            {
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(XmlMessage);
                var messageElement = xmlDoc.DocumentElement;
                if (messageElement != null && messageElement.Name == "XML")
                {
                    return messageElement;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first child other than Result or ErrorList, whereas the constructor keeps
        /// the last. A non-element child such as text fails the XmlElement cast, which is logged
        /// and yields null.
        /// </summary>
        public XmlElement GetMessageElement()
        {
            try
            {
                var messageElement = GetRootElement();
                if (messageElement != null)
                {
                    foreach (XmlElement element in messageElement.ChildNodes)
                    {
                        if (element.Name != ResultElementName && element.Name != ErrorListElementName)
                        {
                            return element;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        public static string GenerateMessageId()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// The envelope is round-tripped through the string constructor, so ServerId and MessageId
        /// are read back from the attributes. With no child element, MessageType stays null.
        /// </summary>
        public static Message CreateStandardAnswer(string serverId, string messageId)
        {
            var standardAnswerDocument = new XmlDocument();
            var xmlElement = standardAnswerDocument.CreateElement("XML");
            standardAnswerDocument.AppendChild(xmlElement);
            xmlElement.SetAttribute("ServerId", serverId);
            xmlElement.SetAttribute("MessageId", messageId);
            return new Message(standardAnswerDocument.InnerXml);
        }

        public static Message CreateUnknownMessageAnswer(string serverId, string messageId)
        {
            var standardAnswerDocument = new XmlDocument();
            var xmlElement = standardAnswerDocument.CreateElement("XML");
            standardAnswerDocument.AppendChild(xmlElement);
            xmlElement.SetAttribute("ServerId", serverId);
            xmlElement.SetAttribute("MessageId", messageId);
            xmlElement.InnerText = "Unknown Message";
            return new Message(standardAnswerDocument.InnerXml);
        }
        
        /// <summary>
        /// Returns the inner message element, not the root. Callers reach the envelope through
        /// ParentNode or OwnerDocument.
        /// </summary>
        public static XmlElement CreateMessageElement(string serverId, string messageId, string messageName)
        {
            var xmlDocument = new XmlDocument();

            var xmlElement = xmlDocument.CreateElement("XML");
            xmlElement.SetAttribute("ServerId", serverId);
            xmlElement.SetAttribute("MessageId", messageId);
            xmlDocument.AppendChild(xmlElement);

            var messageElement = xmlDocument.CreateElement(messageName);
            xmlElement.AppendChild(messageElement);

            return messageElement;
        }

        /// <summary>
        /// Leaves the XML element and the message element open for the caller to fill, and
        /// CloseMessageHeader closes both. A null writer is ignored.
        /// </summary>
        public static void CreateMessageHeader(string serverId, string messageId, string messageName, ref XmlWriter xmlWriter)
        {
            if (xmlWriter != null)
            {
                xmlWriter.WriteStartDocument();
                xmlWriter.WriteStartElement("XML");
                xmlWriter.WriteAttributeString("ServerId", serverId);
                xmlWriter.WriteAttributeString("MessageId", messageId);
                xmlWriter.WriteStartElement(messageName);
            }
        }

        public static void CloseMessageHeader(ref XmlWriter xmlWriter)
        {
            if (xmlWriter != null)
            {
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndDocument();
            }
        }

        /// <summary>
        /// Produces an envelope with one empty message element, for example &lt;XML ServerId="s"
        /// MessageId="m"&gt;&lt;Ping /&gt;&lt;/XML&gt;. The three-argument constructor used here
        /// does not set MessageType.
        /// </summary>
        public static Message CreateMessage(string serverId, string messageId, string messageName)
        {
            var tw = new StringWriter();
            XmlWriter xmlWriter = CreateXmlWriter(tw);
            CreateMessageHeader(serverId, messageId, messageName, ref xmlWriter);
            CloseMessageHeader(ref xmlWriter);
            xmlWriter.Close();
            return new Message(serverId, messageId, tw.ToString());
        }
    }
}
