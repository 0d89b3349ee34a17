/*
 * Shared builders and readers for messages whose body is a header plus a few simple values or
 * serialized items. Every builder follows one sequence. It creates an XmlWriter over a
 * StringWriter and writes a request header (Message.CreateMessageHeader) or an answer header
 * (StandardAnswerMessage.CreateAnswerHeader). It then writes the body, closes the header and the
 * writer, and wraps the text in a Message with the same server and message ids. The readers scan
 * an XmlReader to its end, remembering the most recent element name and taking text or CDATA under
 * the requested tag; they log exceptions instead of throwing them.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Cylerio.ASE.DataModel.Communication;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
{
    public static class MessageLibraryHelperClass 
    {
        /// <summary>
        /// Writes only the answer header and its closing, so the reply carries the message name and
        /// ids but no items.
        /// </summary>
        public static Message CreateAnswer(string serverId, string messageId, string messageName)
        {
            StringWriter stringWriter = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);
            if (xmlWriter != null)
            {
                StandardAnswerMessage.CreateAnswerHeader(serverId, messageId, messageName, ref xmlWriter);
                Message.CloseMessageHeader(ref xmlWriter);
                xmlWriter.Close();
            }


            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// Writes one &lt;tag&gt;id&lt;/tag&gt; element per entry in list order; for example ids
        /// [4, 9] with tag "Id" give &lt;Id&gt;4&lt;/Id&gt;&lt;Id&gt;9&lt;/Id&gt;. A null list
        /// gives a header with no elements. GetIntListData reads this shape back when given the
        /// same tag.
        /// </summary>
        public static Message CreateIntListMessage(string serverId, string messageId, IList<int> idList, string messageName, string tag)
        {
            StringWriter stringWriter = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);
            if (xmlWriter != null)
            {
                Message.CreateMessageHeader(serverId, messageId, messageName, ref xmlWriter);
                if (idList != null)
                {
                    foreach (int id in idList)
                    {
                        xmlWriter.WriteElementString(tag, id.ToString());
                    }
                }
                Message.CloseMessageHeader(ref xmlWriter);
                xmlWriter.Close();
            }


            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// The tag is matched against the latest start element name only, so nesting does not
        /// matter and any element with that name counts. Each value is parsed with
        /// XmlConvert.ToInt32: for
        /// &lt;Id&gt;4&lt;/Id&gt;&lt;Id&gt;x&lt;/Id&gt;&lt;Id&gt;9&lt;/Id&gt; the middle value
        /// throws, is logged, and the result is [4, 9]. An exception from Read stops the scan but
        /// keeps the ids gathered so far, and the list is never null.
        /// </summary>
        public static void GetIntListData(XmlReader xmlReader, string tag, out List<int> idList)
        {
            idList = new List<int>();
            try
            {
                string element = null;
                while (xmlReader.Read())
                {
                    try
                    {
                        switch (xmlReader.NodeType)
                        {
                            case XmlNodeType.Element:
                                {
                                    // The name stays set after the element closes, so later text
                                    // is still credited to it until another start element appears.
                                    element = xmlReader.Name;
                                    break;
                                }
                            case XmlNodeType.Text:
                            case XmlNodeType.CDATA:
                                {
                                    if (element == tag)
                                    {
                                        var id = XmlConvert.ToInt32(xmlReader.Value);
                                        idList.Add(id);
                                    }


                                    break;
                                }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Writes a single &lt;tag&gt;id&lt;/tag&gt; element after the request header; GetIntData
        /// reads it back.
        /// </summary>
        public static Message CreateIntMessage(string serverId, string messageId, int id, string messageName, string tag)
        {
            StringWriter stringWriter = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);
            if (xmlWriter != null)
            {
                Message.CreateMessageHeader(serverId, messageId, messageName, ref xmlWriter);
                xmlWriter.WriteElementString(tag, id.ToString());
                Message.CloseMessageHeader(ref xmlWriter);
                xmlWriter.Close();
            }


            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// Starts at -1, which is what the caller gets when no text under the tag is found or every
        /// candidate fails to parse. Each valid match overwrites the previous one, so
        /// &lt;Id&gt;5&lt;/Id&gt;&lt;Id&gt;8&lt;/Id&gt; yields 8.
        /// </summary>
        public static void GetIntData(XmlReader xmlReader, string tag, out int id)
        {
            id = -1;
            try
            {
                string element = null;
                while (xmlReader.Read())
                {
                    try
                    {
                        switch (xmlReader.NodeType)
                        {
                            case XmlNodeType.Element:
                                {
                                    element = xmlReader.Name;
                                    break;
                                }
                            case XmlNodeType.Text:
                            case XmlNodeType.CDATA:
                                {
                                    if (element == tag)
                                    {
                                        id = XmlConvert.ToInt32(xmlReader.Value);
                                    }


                                    break;
                                }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// The value passed as uniqueAppName becomes the text of the single &lt;tag&gt; element,
        /// which GetStringData reads back.
        /// </summary>
        public static Message CreateStringMessage(string serverId, string messageId, string messageName, string tag, string uniqueAppName)
        {
            StringWriter stringWriter = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);
            if (xmlWriter != null)
            {
                Message.CreateMessageHeader(serverId, messageId, messageName, ref xmlWriter);
                xmlWriter.WriteElementString(tag, uniqueAppName);
                Message.CloseMessageHeader(ref xmlWriter);
                xmlWriter.Close();
            }


            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// Returns null when no text under the tag occurs; an element written empty produces no
        /// text node, so it also yields null. When the tag occurs more than once, or one element's
        /// content arrives as several text and CDATA nodes, only the last node is kept.
        /// </summary>
        public static void GetStringData(XmlReader xmlReader, string tag, out string data)
        {
            data = null;
            try
            {
                string element = null;
                while (xmlReader.Read())
                {
                    try
                    {
                        switch (xmlReader.NodeType)
                        {
                            case XmlNodeType.Element:
                                {
                                    element = xmlReader.Name;
                                    break;
                                }
                            case XmlNodeType.Text:
                            case XmlNodeType.CDATA:
                                {
                                    if (element == tag)
                                    {
                                        data = xmlReader.Value;
                                    }
                                    break;
                                }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Answer overload for types written by a caller-supplied XmlSerializer; answerResult
        /// defaults to Ok and errorList to null, and both go into the header ahead of the items.
        /// Each item is serialized separately into the same writer, so the body is a run of sibling
        /// elements in list order.
        /// </summary>
        public static Message CreateItemListAnswer<T>(string serverId, string messageId, IList<T> itemList, string messageName, XmlSerializer xmlSerializer, AnswerResult answerResult = AnswerResult.Ok, List<string> errorList = null)
        {
            StringWriter stringWriter = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);
            if (xmlWriter != null)
            {
                StandardAnswerMessage.CreateAnswerHeader(serverId, messageId, messageName, answerResult, errorList, ref xmlWriter);
                foreach (T item in itemList)
                {
                    xmlSerializer.Serialize(xmlWriter, item);
                }
                // Closing the header before the writer keeps the XML well formed, and Close
                // flushes buffered output into the StringWriter, which has to happen before
                // ToString reads it.
                Message.CloseMessageHeader(ref xmlWriter);
                xmlWriter.Close();
            }


            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// Overload for IIsXmlSerializable items, which write themselves through SerializeObject;
        /// it uses the answer header without a result or error list.
        /// </summary>
        public static Message CreateItemListAnswer<T>(string serverId, string messageId, IList<T> itemList, string messageName) where T : IIsXmlSerializable
        {
            StringWriter stringWriter = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);
            if (xmlWriter != null)
            {
                StandardAnswerMessage.CreateAnswerHeader(serverId, messageId, messageName, ref xmlWriter);
                foreach (T item in itemList)
                {
                    item.SerializeObject(xmlWriter);
                }
                Message.CloseMessageHeader(ref xmlWriter);
                xmlWriter.Close();
            }


            return new Message(serverId, messageId, stringWriter.ToString());
        }


        /// <summary>
        /// Writes one item after the answer header using the item's own SerializeObject.
        /// </summary>
        public static Message CreateItemAnswer<T>(string serverId, string messageId, T item, string messageName) where T : IIsXmlSerializable
        {
            StringWriter stringWriter = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);
            if (xmlWriter != null)
            {
                StandardAnswerMessage.CreateAnswerHeader(serverId, messageId, messageName, ref xmlWriter);
                item.SerializeObject(xmlWriter);
                Message.CloseMessageHeader(ref xmlWriter);
                xmlWriter.Close();
            }


            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// Same single-item answer, but the item is written by the given XmlSerializer, so T needs
        /// no IIsXmlSerializable implementation.
        /// </summary>
        public static Message CreateItemAnswer<T>(String serverId, String messageId, T item, string messageName, XmlSerializer xmlSerializer)
        {
            StringWriter stringWriter = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);
            if (xmlWriter != null)
            {
                StandardAnswerMessage.CreateAnswerHeader(serverId, messageId, messageName, ref xmlWriter);
                xmlSerializer.Serialize(xmlWriter, item);
                Message.CloseMessageHeader(ref xmlWriter);
                xmlWriter.Close();
            }
            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// Request counterpart of CreateItemAnswer; a null item is skipped, leaving a request with
        /// only its header.
        /// </summary>
        public static Message CreateItemMessage<T>(string serverId, string messageId, T item, string messageName, XmlSerializer xmlSerializer)
        {
            StringWriter stringWriter = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);
            if (xmlWriter != null)
            {
                Message.CreateMessageHeader(serverId, messageId, messageName, ref xmlWriter);
                if (item != null)
                {
                    xmlSerializer.Serialize(xmlWriter, item);
                }
                Message.CloseMessageHeader(ref xmlWriter);
                xmlWriter.Close();
            }
            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// Request overload for IIsXmlSerializable items; the item writes itself after the request
        /// header and before the header is closed.
        /// </summary>
        public static Message CreateItemMessage<T>(String serverId, String messageId, T item, string messageName) where T : IIsXmlSerializable
        {
            StringWriter stringWriter = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);
            if (xmlWriter != null)
            {
                Message.CreateMessageHeader(serverId, messageId, messageName, ref xmlWriter);
                item.SerializeObject(xmlWriter);
                Message.CloseMessageHeader(ref xmlWriter);
                xmlWriter.Close();
            }
            return new Message(serverId, messageId, stringWriter.ToString());
        }
    }
}
