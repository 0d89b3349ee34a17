/*
 * Builds the XML bodies of alert-related requests and answers and reads the request bodies back
 * into objects. Each Create method produces an "XML" root stamped with ServerId and MessageId, in
 * one of three ways: writing the root by hand, using the Message header helpers, or building an
 * XmlDocument through Message.CreateMessageElement. It then adds the payload and wraps the
 * resulting string in a Message. The Get…Data methods do the reverse, either walking an XmlReader
 * node by node or reading attributes off an XmlElement, and they hand results back through out
 * parameters. The reader-based parsers catch and log exceptions per node, so one failing element
 * does not end the scan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.Communication;
using Cylerio.CommonLibrary.Logging;
using Message = Cylerio.ASE.DataModel.Communication.Message;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
{
    /// <summary>
    /// Stateless helpers; each pair of Create and Get methods must agree on element and attribute
    /// names, so renaming a tag on one side breaks the other.
    /// </summary>
    public static class AlertMessageLibrary
    {
        #region Const
        /// <summary>
        /// Used both as the message kind in the header and as the element name GetCreateAlertData
        /// matches, so both sides of the alert exchange depend on this value.
        /// </summary>
        public const string AlertTag = "Alert";
        public const string GetStatusTag = "GetStatus";
        public const string GetMessageTag = "GetMessage";
        public const string DeleteAllAlertsTag = "DeleteAllAlerts";

        public const string AddGisInformationToAlertTag = "AddGisInformationToAlert";
 

        #endregion

        #region CreateEmailMessageMessage
        public static Message CreateEmailMessageMessage(string serverId, string messageId, EmailMessage emailMessage)
        {
            StringWriter sw = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(sw);
            // When no writer can be created, the returned Message carries whatever the
            // StringWriter holds, which is nothing.
            if (xmlWriter != null)
            {
                xmlWriter.WriteStartDocument();
                xmlWriter.WriteStartElement("XML");
                xmlWriter.WriteAttributeString("ServerId", serverId);
                xmlWriter.WriteAttributeString("MessageId", messageId);

                // A null email message still yields a root element carrying only the two id
                // attributes.
                if (emailMessage != null)
                    emailMessage.SerializeObject(xmlWriter);

                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndDocument();

                // Close flushes the writer's buffered output into sw; reading sw before this could
                // give a truncated document.
                xmlWriter.Close();
            }
            return new Message(serverId, messageId, sw.ToString());
        }

        /// <summary>
        /// Scans the reader to its end. If several EmailMessage elements occur, the last one wins;
        /// if none occurs, the result stays null.
        /// </summary>
        public static void GetCreateEmailMessageData(XmlReader reader, out EmailMessage emailMessage)
        {
            emailMessage = null;

            while (reader.Read())
            {
                // The try sits inside the loop so a failure is logged and scanning resumes with
                // the next Read.
                try
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.Name)
                        {
                            case "EmailMessage":
                                // ReadSubtree hands the deserializer a reader limited to this
                                // element, so it cannot consume siblings.
                                emailMessage = EmailMessage.Deserialize(reader.ReadSubtree());
                                break;
                        }
                    }

                }
                catch (Exception exception)
                {
                    Logger.LogException(exception);
                }
            }
        }
        #endregion

        #region CreateMessageMessage
        public static Message CreateMessageMessage(string serverId, string messageId, MessageList message)
        {
            StringWriter sw = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(sw);
            if (xmlWriter != null)
            {
                xmlWriter.WriteStartDocument();
                xmlWriter.WriteStartElement("XML");
                xmlWriter.WriteAttributeString("ServerId", serverId);
                xmlWriter.WriteAttributeString("MessageId", messageId);

                if (message != null)
                    message.SerializeObject(xmlWriter);

                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndDocument();

                xmlWriter.Close();
            }
            return new Message(serverId, messageId, sw.ToString());
        }

        /// <summary>
        /// Writes error info first, then one empty Message element per id; for example, ids "a" and
        /// "b" give &lt;Message Id="a"/&gt;&lt;Message Id="b"/&gt;. A null id list gives only the
        /// error info.
        /// </summary>
        public static Message CreateMessageAnswer(string serverId, string messageId, List<string> messageIds, AnswerResult answerResults, List<string> errorLists)
        {
            StringWriter sw = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(sw);

            xmlWriter.WriteStartDocument();
            xmlWriter.WriteStartElement("XML");

            xmlWriter.WriteAttributeString("ServerId", serverId);
            xmlWriter.WriteAttributeString("MessageId", messageId);

            // The error info is added before any Message children, so it appears ahead of the id
            // list in the output.
            StandardAnswerMessage.AddErrorInfo(ref xmlWriter, answerResults, errorLists);

            if (messageIds != null)
            {
                foreach (string messId in messageIds)
                {
                    xmlWriter.WriteStartElement("Message");
                    xmlWriter.WriteAttributeString("Id", messId);
                    xmlWriter.WriteEndElement();
                }
            }

            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndDocument();

            xmlWriter.Close();
            return new Message(serverId, messageId, sw.ToString());
        }

        /// <summary>
        /// The list is created up front, so callers get an empty list rather than null when no
        /// Message element is found. Every Message element at any depth is deserialized and
        /// appended in document order.
        /// </summary>
        public static void GetCreateMessageData(XmlReader reader, out List<DataModel.Alerts.Message> messageList)
        {
            messageList = new List<DataModel.Alerts.Message>();

            while (reader.Read())
            {
                try
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.Name)
                        {
                            case "Message":
                                DataModel.Alerts.Message message = DataModel.Alerts.Message.Deserialize(reader.ReadSubtree());
                                messageList.Add(message);
                                break;
                        }
                    }

                }
                catch (Exception exception)
                {
                    Logger.LogException(exception);
                }
            }
        }
        #endregion

        #region CreateAlertMessage
        public static Message CreateAlertMessage(string serverId, string messageId, Alert alert)
        {
            StringWriter sw = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(sw);

            if (xmlWriter != null)
            {
                // Unlike the email and message builders, this one relies on the shared header
                // helpers, which also write AlertTag as the message kind.
                Message.CreateMessageHeader(serverId, messageId, AlertTag, ref xmlWriter);

                if (alert != null)
                    alert.SerializeObject(xmlWriter);

                // The header must be closed before Close so the root element is ended and flushed
                // into sw.
                Message.CloseMessageHeader(ref xmlWriter);
                xmlWriter.Close();
            }
            return new Message(serverId, messageId, sw.ToString());
        }

        /// <summary>
        /// Re-stamps an existing XML string with new ids. LoadXml is not guarded here, so malformed
        /// input throws to the caller. If the root is not named "XML", the text passes through
        /// unchanged while the Message object still gets the new ids.
        /// </summary>
        public static Message CreateAlertMessage(string xml, string serverId, string messageId)
        {
            XmlDocument doc = new XmlDocument();

            doc.LoadXml(xml);
            XmlElement messageElem = doc.DocumentElement;

            if (messageElem != null && messageElem.Name == "XML")
            {
                messageElem.SetAttribute("ServerId", serverId);
                messageElem.SetAttribute("MessageId", messageId);
            }

            return new Message(serverId, messageId, doc.InnerXml);
        }

        public static StandardAnswerMessage CreateAlertAnswer(string serverId, string messageId, AnswerResult answerResult, List<string> errorList)
        {
            return new StandardAnswerMessage(serverId, messageId, AlertTag, answerResult, errorList);
        }

        /// <summary>
        /// Collects every Alert element in document order; the list is empty, not null, when none
        /// is present.
        /// </summary>
        public static void GetCreateAlertData(XmlReader reader, out List<Alert> alertList)
        {
            alertList = new List<Alert>();

            while (reader.Read())
            {
                try
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.Name)
                        {
                            case AlertTag:
                                Alert alert = Alert.Deserialize(reader.ReadSubtree());
                                alertList.Add(alert);
                                break;
                        }
                    }

                }
                catch (Exception exception)
                {
                    Logger.LogException(exception);
                }
            }
        }
        #endregion

        #region GetStatus

        /// <summary>
        /// The request is a bare root element whose Id attribute names the alert to look up; it is
        /// serialized through the owning document.
        /// </summary>
        public static Message CreateGetStatusMessage(string serverId, string messageId, string id)
        {
            XmlElement messageElem = Message.CreateMessageElement(serverId, messageId, GetStatusTag);
            XmlDocument doc = messageElem.OwnerDocument;
            messageElem.SetAttribute("Id", id);

            return new Message(serverId, messageId, doc.InnerXml);
        }

        /// <summary>
        /// A null alert turns any passed result into NOk and appends an error text, so errorList
        /// must be non-null in that case. Otherwise the alert's info is written inside the answer
        /// element.
        /// </summary>
        public static Message CreateGetStatusAnswer(string serverId, string messageId, AnswerResult answerResult, List<string> errorList, AlertMessageBase alert)
        {
            StringWriter sw = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(sw);

            if (alert == null)
            {
                answerResult = AnswerResult.NOk;
                errorList.Add("Alert not found in database");
            }

            StandardAnswerMessage.CreateAnswerHeader(serverId, messageId, GetStatusTag, answerResult, errorList, ref xmlWriter);
            if (alert != null)
            {
                // Written after the answer header and before it is closed, so the info becomes
                // content of the answer element.
                alert.AlertInfo.GetAlertInfo(ref xmlWriter);
            }
            Message.CloseMessageHeader(ref xmlWriter);
            xmlWriter.Close();
            return new Message(serverId, messageId, sw.ToString());
        }


        /// <summary>
        /// Returns null only for a null element. A present element without an Id attribute gives an
        /// empty string, because XmlElement.GetAttribute returns that for missing attributes.
        /// </summary>
        public static void GetGetStatusData(XmlElement element, out string id)
        {
            id = null;
            if (element != null)
            {
                string status = element.GetAttribute("Id");
                id = status;
            }
        }


        #region DeleteAllAlerts
        public static Message CreateDeleteAllAlertsMessage(string serverId, string messageId)
        {
            XmlElement messageElem = Message.CreateMessageElement(serverId, messageId, DeleteAllAlertsTag);
            XmlDocument doc = messageElem.OwnerDocument;

            // Carries no payload beyond the header attributes; the tag alone tells the receiver
            // what to do.
            return new Message(serverId, messageId, doc.InnerXml);
        }

        public static Message CreateDeleteAllAlertsAnswer(string serverId, string messageId, AnswerResult answerResult, List<string> errorList)
        {
            return new StandardAnswerMessage(serverId, messageId, DeleteAllAlertsTag, answerResult, errorList);
        }
        #endregion

        #region GetMessage

        public static Message CreateGetMessageMessage(string serverId, string messageId, string id, OutputType kind)
        {
            XmlElement messageElem = Message.CreateMessageElement(serverId, messageId, GetMessageTag);
            XmlDocument doc = messageElem.OwnerDocument;
            messageElem.SetAttribute("Id", id);
            // Kind travels as text; GetGetMessageData turns it back with the matching converter.
            messageElem.SetAttribute("Kind", OutputTypeConverter.OutputTypeToString(kind));
            return new Message(serverId, messageId, doc.InnerXml);
        }

        /// <summary>
        /// The Id attribute is written right after the answer header, so it lands on whatever
        /// element the header leaves open. The header therefore must not have written child content
        /// yet, or the writer throws.
        /// </summary>
        public static Message CreateGetMessageAnswer(string serverId, string messageId, AnswerResult answerResult, List<string> errorList, string id, string output)
        {
            StringWriter sw = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(sw);

            StandardAnswerMessage.CreateAnswerHeader(serverId, messageId, GetMessageTag, answerResult, errorList, ref xmlWriter);
            xmlWriter.WriteAttributeString("Id", id);
            xmlWriter.WriteStartElement("Message");
            // WriteRaw inserts output unescaped, so it must already be well-formed XML or escaped
            // text, or the resulting document is broken.
            xmlWriter.WriteRaw(output);
            xmlWriter.WriteEndElement();

            Message.CloseMessageHeader(ref xmlWriter);
            xmlWriter.Close();
            return new Message(serverId, messageId, sw.ToString());
        }


        /// <summary>
        /// Defaults are null and the zero OutputType. They are replaced only when the element's
        /// name is exactly GetMessage, so any other element leaves them unchanged.
        /// </summary>
        public static void GetGetMessageData(XmlElement element, out string id, out OutputType kind)
        {
            id = null;
            kind = 0;
            if (element != null && element.Name == GetMessageTag)
            {
                id = element.GetAttribute("Id");
                string outPutType = element.GetAttribute("Kind");
                kind = OutputTypeConverter.StringToOutputType(outPutType);
            }
        }

        #endregion

        #endregion

        #region AddGisInformationToAlertTag

        public static Message CreateAddGisInformationToAlertMessage(string serverId, string messageId, string alertId, Gis gisInformation)
        {
            StringWriter sw = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(sw);

            if (xmlWriter != null)
            {
                Message.CreateMessageHeader(serverId, messageId, AddGisInformationToAlertTag, ref xmlWriter);

                // AlertId is written as its own element with text content, which is the form
                // GetCreateAddGisInformationToAlertData expects.
                xmlWriter.WriteElementString(DataModel.TagLibrary.AlertIdTag, alertId);

                // A null Gis object simply omits that block; the parser then leaves gisInformation
                // null.
                if (gisInformation != null)
                    gisInformation.Serialize(ref xmlWriter);

                Message.CloseMessageHeader(ref xmlWriter);
                xmlWriter.Close();
            }
            return new Message(serverId, messageId, sw.ToString());
        }

        /// <summary>
        /// Builds an answer from the tag and ids alone, with no result or error list passed in.
        /// </summary>
        public static StandardAnswerMessage CreateAddGisInformationToAlertAnswer(string serverId, string messageId)
        {

            return new StandardAnswerMessage(serverId, messageId, AddGisInformationToAlertTag);



        }
        /// <summary>
        /// Reads the alert id from the text node that follows an element named AlertIdTag, tracked
        /// through currentElementName. The Gis element is returned as raw outer XML text rather
        /// than being deserialized.
        /// </summary>
        public static void GetCreateAddGisInformationToAlertData(XmlReader reader, out string alertId, out string gisInformation)
        {
            alertId = null;
            gisInformation = null;
            string currentElementName = null;

            while (reader.Read())
            {
                try
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            currentElementName = reader.Name;
                            switch (reader.Name)
                            {
                                case "Gis":
                                    // ReadOuterXml consumes the whole Gis element and moves the
                                    // reader past it, so its inner text nodes are never seen by
                                    // the Text branch.
                                    gisInformation = reader.ReadOuterXml();
                                    break;
                            }
                            break;

                        case XmlNodeType.Text:
                            // currentElementName holds the most recently opened element, so text
                            // is taken only while AlertIdTag is the latest element start.
                            if (currentElementName == DataModel.TagLibrary.AlertIdTag)
                            {
                                alertId = reader.Value;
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


        #endregion
    }
}
