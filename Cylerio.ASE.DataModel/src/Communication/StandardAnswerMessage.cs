/*
 * Builds answer messages: the same envelope as Message, with a Result element and an optional
 * ErrorList placed before the message element. An instance created from fields keeps the result,
 * errors and body, and produces its XML through the GetXmlString override when XmlMessage is first
 * read. The static helpers add the result and error parts to an XmlWriter or XmlDocument answer,
 * and read error texts back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Communication
{
    public class StandardAnswerMessage : Message
    {
        private readonly AnswerResult _result;
        private readonly List<string> _errorList;
        private readonly string _body;

        public StandardAnswerMessage(string serverId, string messageId, string messageType) :
            this(serverId, messageId, messageType, AnswerResult.Ok, null)
        {
        
        }

        public StandardAnswerMessage(string serverId, string messageId, string messageType, string body) :
           this(serverId, messageId, messageType, AnswerResult.Ok, null, body)
        {

        }
        

        public StandardAnswerMessage(string serverId, string messageId, string messageType, AnswerResult result, List<string> errorList) :
            this(serverId, messageId, messageType, result, errorList, null)
        {
            
        }

        /// <summary>
        /// Passes null text to the base, so XmlMessage later calls GetXmlString. The other field
        /// constructors default to result Ok, no error list and no body.
        /// </summary>
        public StandardAnswerMessage(string serverId, string messageId, string messageType, AnswerResult result, List<string> errorList, string body) :
            base(serverId, messageId, messageType, null)
        {
            _result = result;
            _body = body;
            _errorList = errorList;
        }

        /// <summary>
        /// Parses existing answer text. The stored result, error list and body stay unset, so this
        /// instance depends entirely on the given text.
        /// </summary>
        public StandardAnswerMessage(string xmlMessage) : base(xmlMessage)
        {
        }

        /// <summary>
        /// Writes Result with the enum's name, then an ErrorList holding one Error per string. A
        /// null list writes no ErrorList, while an empty list writes an empty one.
        /// </summary>
        public static void AddErrorInfo(ref XmlWriter xmlWriter, AnswerResult result, List<string> errorList)
        {
            xmlWriter.WriteStartElement(ResultElementName);
            xmlWriter.WriteString(result.ToString());
            xmlWriter.WriteEndElement();

            if (errorList != null)
            {
                xmlWriter.WriteStartElement(ErrorListElementName);
                foreach (var error in errorList)
                {
                    xmlWriter.WriteStartElement(ErrorElementName);
                    xmlWriter.WriteString(error);
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Requires an element already attached to a parent, such as one from CreateMessageElement.
        /// Result is appended to the parent after the message element, but ErrorList goes inside
        /// the message element itself.
        /// </summary>
        public static void AddErrorInfo(XmlElement messageElement, AnswerResult result, List<string> errorList)
        {
            var doc = messageElement.OwnerDocument;
            var errorElement = doc.CreateElement(ResultElementName);
            errorElement.InnerText = result.ToString();
            messageElement.ParentNode.AppendChild(errorElement);

            if (errorList != null)
            {
                errorElement = doc.CreateElement(ErrorListElementName);
                messageElement.AppendChild(errorElement);
                foreach (var error in errorList)
                {
                    var errorMessageElement = doc.CreateElement(ErrorElementName);
                    errorMessageElement.InnerText = error;
                    errorElement.AppendChild(errorMessageElement);
                }
            }
        }

        /// <summary>
        /// An answer that succeeded: Result Ok and no error list.
        /// </summary>
        public static void AddErrorInfo(XmlElement messageElement)
        {
            AddErrorInfo(messageElement, AnswerResult.Ok, null);
        }

        /// <summary>
        /// Writes the envelope and its result parts, then opens the message element. Like
        /// CreateMessageHeader, it leaves two elements open for CloseMessageHeader.
        /// </summary>
        public static void CreateAnswerHeader(string serverId, string messageId, string messageName, AnswerResult result, 
                                              List<string> errorList, ref XmlWriter xmlWriter)
        {
            if (xmlWriter != null)
            {
                xmlWriter.WriteStartDocument();
                xmlWriter.WriteStartElement("XML");
                xmlWriter.WriteAttributeString("ServerId", serverId);
                xmlWriter.WriteAttributeString("MessageId", messageId);
                AddErrorInfo(ref xmlWriter, result, errorList);
                xmlWriter.WriteStartElement(messageName);
            }
        }

        public static void CreateAnswerHeader(string serverId, string messageId, string messageName, ref XmlWriter xmlWriter)
        {
            CreateAnswerHeader(serverId, messageId, messageName, AnswerResult.Ok, null, ref xmlWriter);
        }

        /// <summary>
        /// Collects the text of every Error element until the reader ends, whatever its nesting.
        /// Errors are logged, and whatever was collected so far is returned.
        /// </summary>
        public static List<string> ParseErrorList(XmlReader xmlReader)
        {
            var returnValue = new List<string>();
            try
            {
                string currentNode = null;

                while (xmlReader.Read())
                {
                    try
                    {
                        switch (xmlReader.NodeType)
                        {
                            case XmlNodeType.Element:
                                currentNode = xmlReader.Name;
                                break;
                            case XmlNodeType.Text:
                            case XmlNodeType.CDATA:
                                if (currentNode != null)
                                {
                                    if (currentNode == ErrorElementName)
                                    {
                                        returnValue.Add(xmlReader.Value);
                                    }
                                }
                                break;
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger.LogException(exception);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            return returnValue;
        }

        /// <summary>
        /// Example: server s, message m, type Ping, result Ok, no errors and body hi give &lt;XML
        /// ServerId="s"
        /// MessageId="m"&gt;&lt;Result&gt;Ok&lt;/Result&gt;&lt;Ping&gt;hi&lt;/Ping&gt;&lt;/XML&gt;.
        /// Parsing that text back yields MessageType Ping because Result is skipped. The body is
        /// written as escaped text, so markup in it does not become elements.
        /// </summary>
        protected override string GetXmlString()
        {
            var tw = new StringWriter();
            XmlWriter xmlWriter = CreateXmlWriter(tw);
            CreateAnswerHeader(ServerId, MessageId, MessageType, _result, _errorList, ref xmlWriter);
            if (_body != null)
            {
                xmlWriter.WriteString(_body);
            }

            CloseMessageHeader(ref xmlWriter);
            xmlWriter.Close();
            return tw.ToString();
        }
    }
}
