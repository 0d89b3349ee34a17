using Microsoft.Xml.Serialization.GeneratedAssembly;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Communication;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.CommonLibrary.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
    {
    /// <summary>
    ///  describes the interface for creating communication messages for SmtpServer - related content for remote communication
    /// </summary>
    public static class SmtpServerMessageLibrary
        {
        /// <summary>
        /// Gets SmtpServerSerializer-Object, which provides the "Serialize" and "Deserialize" methods
        /// </summary>
        static private readonly SmtpServerSerializer SmtpServerSerializer = new SmtpServerSerializer();

        #region Constants

        /// <summary>
        /// Tag denoting a GetSmtpServers message
        /// </summary>
        public const string GetSmtpServersTag = "GetSmtpServers";

        /// <summary>
        /// Tag denoting a GetSmtpServersByMsDomainId message
        /// </summary>
        public const string GetSmtpServersByMsDomainIdTag = "GetSmtpServersByMsDomainId";

        /// <summary>
        /// Tag denoting a CreateSmtpServer message
        /// </summary>
        public const string CreateSmtpServerTag = "CreateSmtpServer";

        /// <summary>
        /// Tag, which is used as request in xml messages for SmtpServer update
        /// </summary>
        public const string UpdateSmtpServerTag = "UpdateSmtpServer";

        /// <summary>
        /// Tag, which is used as request in xml messages for SmtpServer deleting.
        /// </summary>
        public const string DeleteSmtpServerTag = "DeleteSmtpServer";

        /// <summary>
        /// Tag, which is used as request in xml messages for AvailableSmtpServers query.
        /// </summary>
        public const string GetAvailableSmtpServersTag = "GetAvailableSmtpServers";

        /// <summary>
        /// Tag, which is used as request in xml messages for AddSMTPServerToMsDomain request.
        /// </summary>
        public const string AddSmtpServerToDomainTag = "AddSmtpServerToDomain";

        /// <summary>
        /// Tag, which is used as request in xml messages for RemoveSMTPServerFromMsDomain request.
        /// </summary>
        public const string RemoveSmtpServersFromDomainTag = "RemoveSmtpServerFromDomain";

        /// <summary>
        /// Tag, which is used as request in xml messages for CreateSmtpServerWithDomain request.
        /// </summary>
        public const string CreateSmtpServerWithDomainTag = "CreateSmtpServerWithDomain";

        /// <summary>
        /// Tag, which is used as request in xml messages for UpdateSmtpServerWithDomain request.
        /// </summary>
        public const string UpdateSmtpServerWithDomainTag = "UpdateSmtpServerWithDomain";

        #endregion Constants

        #region SMTP Server

        /// <summary>
        /// Reads a SmtpServer object via the specified xml reader
        /// </summary>
        /// <param name="xmlReader">XmlReader-Object</param>
        /// <param name="smtpServers">List of Cylerio.ASE.DataModel.Emails.SmtpServer objects</param>
        public static void GetSmtpServerData(XmlReader xmlReader, out List<SmtpServer> smtpServers)
            {
            // The list is created before reading, so a reader with no SmtpServer elements yields
            // an empty list, never null.
            smtpServers = new List<SmtpServer>();
            while (xmlReader.Read())
                {
                //tag for another smtp server found
                if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "SmtpServer")
                    {
                    // ReadSubtree hands the serializer only this SmtpServer element and its
                    // children, so sibling elements are left for the outer loop. The "as" cast
                    // adds null to the list, not an exception, if the deserialized object is not a
                    // SmtpServer.
                    smtpServers.Add(SmtpServerSerializer.Deserialize(xmlReader.ReadSubtree()) as SmtpServer);
                    }
                }
            }

        /// <summary>
        /// Create a Message-object with content for adding SmtpServer request
        /// </summary>
        /// <param name="serverId">the server ID</param>
        /// <param name="messageId">the unique message ID</param>
        /// <param name="smtpServer">the SMTP Server object instance to be added</param>
        /// <returns>Message-object</returns>
        public static Message CreateCreateSmtpServerMessage(string serverId, string messageId, SmtpServer smtpServer)
            {
            // The request and its answer share CreateSmtpServerTag, so the tag identifies the
            // operation in both directions.
            return MessageLibraryHelperClass.CreateItemMessage(serverId, messageId, smtpServer, CreateSmtpServerTag, SmtpServerSerializer);
            }

        /// <summary>
        /// Create a Message-object with content for adding SmtpServer answer
        /// </summary>
        /// <param name="serverId">the server ID</param>
        /// <param name="messageId">the unique message ID</param>
        /// <param name="smtpServer">the SMTP Server object</param>
        /// <returns>Message-object</returns>
        public static Message CreateCreateSmtpServerAnswer(string serverId, string messageId, SmtpServer smtpServer)
            {
            return MessageLibraryHelperClass.CreateItemAnswer(serverId, messageId, smtpServer, CreateSmtpServerTag, SmtpServerSerializer);
            }

        /// <summary>
        /// Create a Message-object with content for adding SmtpServer with MsDomain request
        /// </summary>
        /// <param name="serverId">the server ID</param>
        /// <param name="messageId">the unique message ID</param>
        /// <param name="smtpServer">the SMTP Server object instance to be added</param>
        /// <returns>Message-object</returns>
        public static Message CreateCreateSmtpServerWithDomainMessage(string serverId, string messageId, SmtpServer smtpServer)
            {
            // This uses its own tag, so the receiver can tell a create-with-domain request from a
            // plain create.
            return MessageLibraryHelperClass.CreateItemMessage(serverId, messageId, smtpServer, CreateSmtpServerWithDomainTag, SmtpServerSerializer);
            }

        /// <summary>
        /// Create a Message-object with content for adding SmtpServer with MsDomain answer
        /// </summary>
        /// <param name="serverId">the server ID</param>
        /// <param name="messageId">the unique message ID</param>
        /// <param name="smtpServer">the SMTP Server object</param>
        /// <returns>Message-object</returns>
        public static Message CreateCreateSmtpServerWithDomainAnswer(string serverId, string messageId, SmtpServer smtpServer)
            {
            return MessageLibraryHelperClass.CreateItemAnswer(serverId, messageId, smtpServer, CreateSmtpServerWithDomainTag, SmtpServerSerializer);
            }

        /// <summary>
        /// Creates a Message-object with content for operating SmtpServer.
        /// </summary>
        /// <param name="serverId">the server id</param>
        /// <param name="messageId">the unique message ID</param>
        /// <param name="smtpServerIdList">the ids to create a message for</param>
        /// <returns>the Message-object containing the given data</returns>
        public static Message CreateGetSmtpServersMessage(string serverId, string messageId, IList<int> smtpServerIdList)
            {
            // The "SmtpServer" element name must match the one GetGetSmtpServersData reads, or the
            // reader finds no ids.
            return MessageLibraryHelperClass.CreateIntListMessage(serverId, messageId, smtpServerIdList, GetSmtpServersTag, "SmtpServer");
            }

        /// <summary>
        /// Creates a Message-object with content as answer for a GetSmtpServers request.
        /// </summary>
        /// <param name="serverId">the server ID id</param>
        /// <param name="messageId">the unique message ID</param>
        /// <param name="smtpServers">the SMTP Servers</param>
        /// <returns>the Message-object containing the given data</returns>
        public static Message CreateGetSmtpServersAnswer(string serverId, string messageId, List<SmtpServer> smtpServers)
            {
            return MessageLibraryHelperClass.CreateItemListAnswer(serverId, messageId, smtpServers, GetSmtpServersTag);
            }

        /// <summary>
        /// Reads the specified XML message with content for GetSmtpServer request.
        /// </summary>
        /// <param name="reader">the xml reader</param>
        /// <param name="smtpServerIdList">the list of requested id values</param>
        public static void GetGetSmtpServersData(XmlReader reader, out List<int> smtpServerIdList)
            {
            // This element name must stay equal to the one used by CreateGetSmtpServersMessage.
            MessageLibraryHelperClass.GetIntListData(reader, "SmtpServer", out smtpServerIdList);
            }

        /// <summary>
        /// Creates a Message-object with content for GetSmtpServers by ms domain id request.
        /// </summary>
        /// <param name="serverId">the server id</param>
        /// <param name="messageId">the unique message ID</param>
        /// <param name="domainId">the id of the ms domain</param>
        /// <returns>the Message-object containing the given data</returns>
        public static Message CreateGetSmtpServersByMsDomainIdMessage(string serverId, string messageId, int domainId)
            {
            // "MsDomainId" must match the name read by GetGetSmtpServersByMsDomainIdData.
            return MessageLibraryHelperClass.CreateIntMessage(serverId, messageId, domainId, GetSmtpServersByMsDomainIdTag, "MsDomainId");
            }

        /// <summary>
        /// Creates a Message-object with content as answer for a GetSmtpServers by ms domain id request.
        /// </summary>
        /// <param name="serverId">the server id</param>
        /// <param name="messageId">the unique message ID</param>
        /// <param name="smtpServers">the SMTP server objects</param>
        /// <returns>the Message-object containing the given data</returns>
        public static Message CreateGetSmtpServersByMsDomainIdAnswer(string serverId, string messageId, List<SmtpServer> smtpServers)
            {
            return MessageLibraryHelperClass.CreateItemListAnswer(serverId, messageId, smtpServers, GetSmtpServersByMsDomainIdTag, SmtpServerSerializer);
            }

        /// <summary>
        /// Reads the specified XML message with content for GetSmtpServer by ms domain id request and answer.
        /// </summary>
        /// <param name="reader">the xml reader</param>
        /// <param name="domainId">the id of the domain</param>
        public static void GetGetSmtpServersByMsDomainIdData(XmlReader reader, out int domainId)
            {
            // This name must match the one written by CreateGetSmtpServersByMsDomainIdMessage.
            MessageLibraryHelperClass.GetIntData(reader, "MsDomainId", out domainId);
            }

        /// <summary>
        /// Creates a Message-object with content for DeleteSmtpServer request.
        /// </summary>
        /// <param name="serverId">the server ID id</param>
        /// <param name="messageId">the unique message ID</param>
        /// <param name="smtpServerIdList">the ids of the SMTP Servers to create a message for</param>
        /// <returns>the Message-object containing the given data</returns>
        public static Message CreateDeleteSmtpServerMessage(string serverId, string messageId, List<int> smtpServerIdList)
            {
            // The "SmtpServer" element name must match the one GetDeleteSmtpServerData reads.
            return MessageLibraryHelperClass.CreateIntListMessage(serverId, messageId, smtpServerIdList, DeleteSmtpServerTag, "SmtpServer");
            }

        /// <summary>
        /// Reads the specified XML message with content for DeleteSmtpServer request.
        /// </summary>
        /// <param name="xmlReader">the xml reader</param>
        /// <param name="idList">the list of id values to be deleted</param>
        public static void GetDeleteSmtpServerData(XmlReader xmlReader, out List<int> idList)
            {
            // This name pairs with the one written by CreateDeleteSmtpServerMessage.
            MessageLibraryHelperClass.GetIntListData(xmlReader, "SmtpServer", out idList);
            }

        #endregion SMTP Server

        #region UpdateSmtpServer

        /// <summary>
        /// Returns a message with update smtp server request.
        /// </summary>
        /// <param name="serverId">the server id</param>
        /// <param name="messageId">the unique message ID</param>
        /// <param name="smtpServer">the smtp server item to update</param>
        /// <returns>an xml message</returns>
        public static Message CreateUpdateSmtpServerMessage(string serverId, string messageId, SmtpServer smtpServer)
            {
            return MessageLibraryHelperClass.CreateItemMessage(serverId, messageId, smtpServer, UpdateSmtpServerTag);
            }

        /// <summary>
        /// Returns a message as answer for a update smtp server request
        /// </summary>
        /// <param name="serverId">the server id</param>
        /// <param name="messageId">the unique message ID</param>
        /// <param name="smtpServer">the smtp server item as result of the request</param>
        /// <returns>an xml message</returns>
        public static Message CreateUpdateSmtpServerAnswer(string serverId, string messageId, SmtpServer smtpServer)
            {
            return MessageLibraryHelperClass.CreateItemAnswer(serverId, messageId, smtpServer, UpdateSmtpServerTag);
            }

        /// <summary>
        /// Returns a message with update smtp server with domain request.
        /// </summary>
        /// <param name="serverId">the server id</param>
        /// <param name="messageId">the unique message ID</param>
        /// <param name="smtpServer">the smtp server item to update</param>
        /// <returns>an xml message</returns>
        public static Message CreateUpdateSmtpServerWithDomainMessage(string serverId, string messageId, SmtpServer smtpServer)
            {
            // This uses its own tag, so the receiver can tell it apart from a plain
            // UpdateSmtpServer request.
            return MessageLibraryHelperClass.CreateItemMessage(serverId, messageId, smtpServer, UpdateSmtpServerWithDomainTag, SmtpServerSerializer);
            }

        /// <summary>
        /// Returns a message as answer for a update smtp server with domain request
        /// </summary>
        /// <param name="serverId">the server id</param>
        /// <param name="messageId">the unique message ID</param>
        /// <param name="smtpServer">the smtp server item as result of the request</param>
        /// <returns>an xml message</returns>
        public static Message CreateUpdateSmtpServerWithDomainAnswer(string serverId, string messageId, SmtpServer smtpServer)
            {
            return MessageLibraryHelperClass.CreateItemAnswer(serverId, messageId, smtpServer, UpdateSmtpServerWithDomainTag, SmtpServerSerializer);
            }

        #endregion UpdateSmtpServer

        #region AvailableSmtpServers

        /// <summary>
        /// Returns a message with a request for getting available smtp servers.
        /// </summary>
        /// <param name="serverId">the server id</param>
        /// <param name="messageId">the unique message ID</param>
        /// <param name="siteId">the site id</param>
        /// <returns>an xml message</returns>
        public static Message CreateGetAvailableSmtpServersMessage(string serverId, string messageId, int siteId)
            {
            // Create xml message
            XmlElement requestElement = Message.CreateMessageElement(serverId, messageId, GetAvailableSmtpServersTag);
            // The request element belongs to this document, so serializing the document includes
            // everything appended to it.
            XmlDocument doc = requestElement.OwnerDocument;

            // Add site info
            XmlElement siteElement = doc.CreateElement("Site");
            // The site id is sent as an Id attribute on a Site element, not as element text.
            siteElement.SetAttribute("Id", siteId.ToString());
            requestElement.AppendChild(siteElement);

            // InnerXml serializes the whole owner document, including the header that
            // CreateMessageElement built.
            Message availableSmtpServersMessage = new Message(serverId, messageId, doc.InnerXml);
            return availableSmtpServersMessage;
            }

        /// <summary>
        /// Returns a message as answer for a get available smtp servers request
        /// </summary>
        /// <param name="serverId">the server id</param>
        /// <param name="messageId">the unique message ID</param>
        /// <param name="smtpServers">the list of smtp servers</param>
        /// <returns>an xml message</returns>
        public static Message CreateGetAvailableSmtpServersAnswer(string serverId, string messageId, List<SmtpServer> smtpServers)
            {
            // Create string writer.
            StringWriter stringWriter = new StringWriter();
            // Create xml writer
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);

            // Without a writer, the answer still goes out, with empty content.
            if (xmlWriter != null)
                {
                //create header
                Message.CreateMessageHeader(serverId, messageId, GetAvailableSmtpServersTag, ref xmlWriter);
                //create message content;
                if (smtpServers != null)
                    {
                    // A null list and an empty list both produce a header with no SmtpServer
                    // elements.
                    foreach (SmtpServer smtpServer in smtpServers)
                        {
                        // Serialize smtp server.
                        smtpServer.SerializeObject(xmlWriter);
                        }
                    }
                //close header
                Message.CloseMessageHeader(ref xmlWriter);

                //close stream
                xmlWriter.Close();
                }
            // This must come after xmlWriter.Close so that the buffered output has been flushed.
            Message availableSmtpServersMessage = new Message(serverId, messageId, stringWriter.ToString());
            return availableSmtpServersMessage;
            }

        #endregion AvailableSmtpServers

        #region AddSMTPServerToDomain and Domain Id

        /// <summary>
        /// Returns a message containing a request for adding a SMTPServer to a MSDomain
        /// </summary>
        /// <param name="serverId">the server id</param>
        /// <param name="messageId">the unique message ID</param>
        /// <param name="smtpServerId">the id of the smtp server</param>
        /// <param name="domainId">the id of the domain</param>
        /// <param name="msDomainId">the id of the ms domain</param>
        /// <returns>an xml message</returns>
        public static Message CreateAddSmtpServerToDomainMessage(string serverId, string messageId, int smtpServerId, int? domainId, int? msDomainId)
            {
            // Create string writer.
            StringWriter stringWriter = new StringWriter();
            // Create xml writer
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);

            // If no writer could be created, the message is still built, with whatever the string
            // writer holds, which here is empty content.
            if (xmlWriter != null)
                {
                //create header
                Message.CreateMessageHeader(serverId, messageId, AddSmtpServerToDomainTag, ref xmlWriter);

                //create message content
                if (msDomainId != null)
                    {
                    // A null id writes no element at all, and the reader then returns null for it.
                    // Writing an empty element instead would make the reader fail to parse it.
                    xmlWriter.WriteElementString("MsDomainId", msDomainId.ToString());
                    }
                if (domainId != null)
                    {
                    xmlWriter.WriteElementString("DomainId", domainId.ToString());
                    }
                // The smtp server id is always written. The reader treats a missing id as 0.
                xmlWriter.WriteElementString(TagLibrary.SmtpServerIdTag, smtpServerId.ToString());

                //close header
                Message.CloseMessageHeader(ref xmlWriter);

                //close stream
                xmlWriter.Close();
                }
            // The content is read only after the writer has been closed and flushed.
            Message addSMTPServerToDomainMessage = new Message(serverId, messageId, stringWriter.ToString());
            return addSMTPServerToDomainMessage;
            }

        /// <summary>
        /// Reads the specified xml message in the xml reader and puts the contents of the message in the specified vars
        /// </summary>
        /// <param name="xmlReader">The XmlReader-Object</param>
        /// <param name="smtpServerId">the id of the smtp server</param>
        /// <param name="msDomainId">the id of the ms domain</param>
        /// <param name="domainId">the id of the domain</param>
        public static void GetAddSmtpServerToDomainData(XmlReader xmlReader, out int smtpServerId, out int? domainId, out int? msDomainId)
            {
            // The outputs are reset first so that every path leaves them assigned. An absent
            // MsDomainId or DomainId element stays null, and an absent or unparsable SmtpServerId
            // stays 0.
            msDomainId = null;
            domainId = null;
            smtpServerId = 0;
            //parse xml-content
            try
                {
                //tag which is read at the moment
                string tag = null;
                // Elements are matched by name wherever they occur and in any order, so the
                // writer's order of MsDomainId, DomainId and SmtpServerId is not required here. If
                // an element appears twice, the last value read wins.
                while (xmlReader.Read())
                    {
                    // This inner try makes one bad value, for example "abc" or a number past Int32
                    // range, log and skip only that text node. Reading then carries on with the
                    // following nodes.
                    try
                        {
                        switch (xmlReader.NodeType)
                            {
                            //tag which is goin to open
                            case XmlNodeType.Element:
                                // The tag is remembered until the next element starts, not until
                                // the current one closes. Text that follows a closing tag is
                                // therefore credited to the last opened element.
                                tag = xmlReader.Name;
                                break;

                            //value found
                            case XmlNodeType.Text:
                            // XmlConvert parses culture-invariantly, so "42" in either a text or a
                            // CDATA node gives 42. Whitespace nodes are a different node type and
                            // never reach this branch.
                            case XmlNodeType.CDATA:
                                if (tag == "MsDomainId")
                                    {
                                    msDomainId = XmlConvert.ToInt32(xmlReader.Value);
                                    }
                                if (tag == "DomainId")
                                    {
                                    domainId = XmlConvert.ToInt32(xmlReader.Value);
                                    }
                                if (tag == TagLibrary.SmtpServerIdTag)
                                    {
                                    smtpServerId = XmlConvert.ToInt32(xmlReader.Value);
                                    }
                                break;

                            default:
                                break;
                            }
                        }
                    catch (Exception e)
                        {
                        Logger.LogException(e);
                        }
                    }
                }
            catch (Exception e)
                {
                // The outer catch covers failures of Read itself, such as malformed XML. Values
                // parsed before the failure are kept, and the rest keep their defaults.
                Logger.LogException(e);
                }
            }

        /// <summary>
        /// Returns a message containing a request for removing a SMTPServer from an Email Domain
        /// </summary>
        /// <param name="serverId">the server id</param>
        /// <param name="messageId">the unique message ID</param>
        /// <param name="smtpServerId">the id of the smtp server</param>
        /// <param name="domainId">the id of the domain</param>
        /// <param name="msDomainId">the id of the ms domain</param>
        /// <returns>an xml message</returns>
        public static Message CreateRemoveSmtpServerFromDomainMessage(string serverId, string messageId, int smtpServerId, int? domainId, int? msDomainId)
            {
            // Create string writer.
            StringWriter stringWriter = new StringWriter();
            // Create xml writer
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);

            // Without a writer, the message is built with empty content.
            if (xmlWriter != null)
                {
                //create header
                Message.CreateMessageHeader(serverId, messageId, RemoveSmtpServersFromDomainTag, ref xmlWriter);
                //create message content
                if (msDomainId != null)
                    {
                    // Null ids are omitted rather than written empty, so the reader can return
                    // null for them.
                    xmlWriter.WriteElementString("MsDomainId", msDomainId.ToString());
                    }
                if (domainId != null)
                    {
                    xmlWriter.WriteElementString("DomainId", domainId.ToString());
                    }
                // The smtp server id is always present in this message.
                xmlWriter.WriteElementString(TagLibrary.SmtpServerIdTag, smtpServerId.ToString());

                //close header
                Message.CloseMessageHeader(ref xmlWriter);

                //close stream
                xmlWriter.Close();
                }
            // The content is taken after Close, so the buffered XML has been flushed.
            Message addSMTPServerToDomainMessage = new Message(serverId, messageId, stringWriter.ToString());
            return addSMTPServerToDomainMessage;
            }

        /// <summary>
        /// Reads the specified xml message in the xml reader and puts the contents of the message in the specified vars
        /// </summary>
        /// <param name="xmlReader">The XmlReader-Object</param>
        /// <param name="smtpServerId">the id of the smtp server</param>
        /// <param name="msDomainId">the id of the ms domain</param>
        /// <param name="domainId">the id of the domain</param>
        public static void GetRemoveSmtpServerFromDomainData(XmlReader xmlReader, out int smtpServerId, out int? domainId, out int? msDomainId)
            {
            // Same rules as the add reader: absent domain ids stay null, and a missing
            // SmtpServerId stays 0.
            msDomainId = null;
            domainId = null;
            smtpServerId = 0;
            //parse xml-content
            try
                {
                //tag which is read at the moment
                string tag = null;
                // Elements are matched by name in any order; for duplicate elements the last value
                // read wins.
                while (xmlReader.Read())
                    {
                    // A value that cannot be parsed as Int32 is logged and skipped, and the loop
                    // continues with the next node.
                    try
                        {
                        switch (xmlReader.NodeType)
                            {
                            //tag which is goin to open
                            case XmlNodeType.Element:
                                // The tag stays set after its element closes, so any later text
                                // node is still matched against it.
                                tag = xmlReader.Name;
                                break;

                            //value found
                            case XmlNodeType.Text:
                            case XmlNodeType.CDATA:
                                if (tag == "MsDomainId")
                                    {
                                    msDomainId = XmlConvert.ToInt32(xmlReader.Value);
                                    }
                                if (tag == "DomainId")
                                    {
                                    domainId = XmlConvert.ToInt32(xmlReader.Value);
                                    }
                                if (tag == TagLibrary.SmtpServerIdTag)
                                    {
                                    smtpServerId = XmlConvert.ToInt32(xmlReader.Value);
                                    }
                                break;

                            default:
                                break;
                            }
                        }
                    catch (Exception e)
                        {
                        Logger.LogException(e);
                        }
                    }
                }
            catch (Exception e)
                {
                // An XML read error ends parsing. Values read before it are kept.
                Logger.LogException(e);
                }
            }

        #endregion AddSMTPServerToDomain and Domain Id
        }
    }
