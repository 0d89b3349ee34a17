namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml;

    using Cylerio.ASE.CommonLibrary;
    using Cylerio.ASE.DataModel.Communication;
    using Cylerio.ASE.DataModel.Configuration;
    using Cylerio.CommonLibrary.Logging;

    /// <summary>
    ///     MessageLibrary to support MsServer messages.
    /// </summary>
    public class MsServerMessageLibrary
    {
        /// <summary>
        /// Tag strings are the element names on the wire, so both client and server must use the
        /// same values; renaming one breaks every peer that still sends or expects the old name.
        /// </summary>
        public const string CreateMsServerTag = "CreateMSServer";

        public const string DeleteMsServersTag = "DeleteMSServers";

        public const string UpdateMsServerTag = "UpdateMSServer";

        public const string GetMsServersTag = "GetMSServers";

        public const string GetAvailableMsServersTag = "GetAvailableMSServers";

        public const string GetMsServersByAseServersTag = "GetMSServersByASEServers";

        public const string MsServerListChangedTag = "MSServerListChanged";

        /// <summary>
        ///     Creates a message to create a MsServer on a server.
        /// </summary>
        /// <param name="serverId">The id of the server this input is intended</param>
        /// <param name="messageId">The id of this message (used to reference the messagebuilder</param>
        /// <param name="msServer">The MsServer that should be create on the server. </param>
        /// <returns>The create MsServer input.</returns>
        public static Message CreateCreateMsServerMessage(string serverId, string messageId, MsServer msServer)
        {
            XmlElement e = Message.CreateMessageElement(serverId, messageId, CreateMsServerTag);

            XmlDocument xmlDocument = e.OwnerDocument;

            // SerializeObject is given the message's own document so the returned element can be
            // appended to it without an import step.
            XmlElement xmlMsServer = msServer.SerializeObject(xmlDocument);

            // A null result leaves a message with no server child, which the receiving side reads
            // as an empty list.
            if (xmlMsServer != null)
            {
                e.AppendChild(xmlMsServer);
            }

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        /// <summary>
        ///     Creates the answer to a create msServer input.
        /// </summary>
        /// <param name="serverId">the id of the server that should respond.</param>
        /// <param name="messageId">The id of the message</param>
        /// <param name="msServer">The created msServer.</param>
        /// <returns>a message containing the input answer.</returns>
        public static Message CreateCreateMsServerAnswer(string serverId, string messageId, MsServer msServer)
        {
            XmlElement element = Message.CreateMessageElement(serverId, messageId, CreateMsServerTag);

            XmlDocument xmlDocument = element.OwnerDocument;

            // The answer carries a success error-info block before the payload, matching the
            // layout of the other answers in this library.
            StandardAnswerMessage.AddErrorInfo(element, AnswerResult.Ok, null);

            // Unlike the request builder, this appends without a null check, so the serialized
            // element must not be null here.
            XmlElement msElement = msServer.SerializeObject(xmlDocument);
            element.AppendChild(msElement);

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        /// <summary>
        ///     Gets the data of the CreateMsServer input.
        /// </summary>
        /// <param name="element">The containing element of the msServer.</param>
        /// <param name="msServers">The msServer specified by the input.</param>
        public static void GetCreateMsServersData(XmlElement element, out List<MsServer> msServers)
        {
            // Every child element is handed to DeSerializeObject regardless of its name; null
            // results are dropped, so an unreadable child shrinks the list instead of failing the
            // call.
            msServers = (from XmlElement child in element select MsServer.DeSerializeObject(child)).Where(msServer => msServer != null).ToList();
        }

        /// <summary>
        ///     Creates a message to delete a msServer on a server.
        /// </summary>
        /// <param name="serverId">The id of the server this input is intended</param>
        /// <param name="messageId">The id of this message (used to reference the messagebuilder</param>
        /// <param name="idList">The id list of the MsServers that should be deleted. </param>
        /// <returns>The delete msServer input.</returns>
        public static Message CreateDeleteMsServersMessage(string serverId, string messageId, IList<int> idList)
        {
            XmlElement element = Message.CreateMessageElement(serverId, messageId, DeleteMsServersTag);

            XmlDocument xmlDocument = element.OwnerDocument;

            // Null and an empty list both produce a message with no Id children.
            if (idList != null && idList.Count > 0)
            {
                foreach (int i in idList)
                {
                    XmlElement xmlId = xmlDocument.CreateElement("Id");
                    xmlId.InnerText = i.ToString();

                    element.AppendChild(xmlId);
                }
            }

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        /// <summary>
        ///     Creates the answer to a delete msServer input.
        /// </summary>
        /// <param name="serverId">the id of the server that should respond.</param>
        /// <param name="messageId">The id of the message</param>
        /// <returns>a message containing the input answer.</returns>
        public static Message CreateDeleteMsServersAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        ///     Gets the data of the DeleteMsServer input.
        /// </summary>
        /// <param name="element">The containing element of the msServer.</param>
        /// <param name="idList">The id list of the MsServers that should be deleted</param>
        public static void GetDeleteMsServersData(XmlElement element, out IList<int> idList)
        {
            idList = new List<int>();
            foreach (XmlElement child in element)
            {
                // Only "Id" children count, so error-info or other sibling elements added to the
                // message are ignored.
                if (child.Name != "Id")
                {
                    // skip all other elements
                    continue;
                }

                int id;
                // TryParse leaves id at 0 when the text is not a valid integer, and that 0 is
                // still added; "abc" becomes id 0 rather than being rejected.
                Int32.TryParse(child.InnerText, out id);
                idList.Add(id);
            }
        }

        /// <summary>
        ///     Creates a message to update a msServer on a server.
        /// </summary>
        /// <param name="serverId">The id of the server this input is intended</param>
        /// <param name="messageId">The id of this message (used to reference the messagebuilder</param>
        /// <param name="msServer">The msServer that should be updated on the server. </param>
        /// <returns>The update MsServer input.</returns>
        public static Message CreateUpdateMsServerMessage(string serverId, string messageId, MsServer msServer)
        {
            XmlElement e = Message.CreateMessageElement(serverId, messageId, UpdateMsServerTag);

            XmlDocument xmlDocument = e.OwnerDocument;

            XmlElement xmlMsServer = msServer.SerializeObject(xmlDocument);

            if (xmlMsServer != null)
            {
                e.AppendChild(xmlMsServer);
            }

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        /// <summary>
        ///     Creates the answer to a update msServer input.
        /// </summary>
        /// <param name="serverId">the id of the server that should respond.</param>
        /// <param name="messageId">The id of the message</param>
        /// <returns>a message containing the input answer.</returns>
        public static Message CreateUpdateMsServerAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        ///     Gets the data of the UpdateMSServer input.
        /// </summary>
        /// <param name="element">The containing element of the msServer.</param>
        /// <param name="msServers">The msServers specified by the input.</param>
        public static void GetUpdateMsServersData(XmlElement element, out List<MsServer> msServers)
        {
            // Same reading as the create data: non-null deserialized children of any name, in
            // document order.
            msServers = (from XmlElement child in element select MsServer.DeSerializeObject(child)).Where(msServer => msServer != null).ToList();
        }

        /// <summary>
        ///     Create a get MsServers message
        /// </summary>
        /// <param name="serverId">The serverId</param>
        /// <param name="messageId">The messageId</param>
        /// <param name="idList">The id list of the MsServers that should be returned. If null, all msServers should be returned.
        /// </param>
        /// <returns>The get msServer input message</returns>
        public static Message CreateGetMsServersMessage(string serverId, string messageId, IList<int> idList)
        {
            // An empty or null idList sends no Id elements, which is the form meant to request all
            // servers.
            return CreateGetMessage(serverId, messageId, idList, GetMsServersTag);
        }

        /// <summary>
        /// Create a get MsServers answer message
        /// </summary>
        /// <param name="serverId">The serverId</param>
        /// <param name="messageId">The messageId</param>
        /// <param name="list">The MsServers that should be returned</param>
        /// <returns>The get MsServer answer message</returns>
        public static Message CreateGetMsServersAnswer(string serverId, string messageId, List<MsServer> list)
        {
           return CreateGetAnswer(serverId, messageId, list, GetMsServersTag);
        }

        /// <summary>
        ///     Gets the data of the GetMsServers input.
        /// </summary>
        /// <param name="element">The containing element of the input.</param>
        /// <param name="idList">The id list of the MsServers that should be returned, null if all should be retrieved.</param>
        public static void GetGetMsServersData(XmlElement element, out IList<int> idList)
        {
            // GetGetData always returns a list, never null; a request without Id children comes
            // back as an empty list, not null.
            GetGetData(element, out idList);
        }

        /// <summary>
        ///  Create a get AvailableMsServers message
        /// </summary>
        /// <param name="serverId">The serverId</param>
        /// <param name="messageId">The messageId</param>
        /// <param name="serverNameIdList">The MsServer name list of the input.</param>
        /// <returns></returns>
        public static Message CreateGetAvailableMsServersMessage(string serverId, string messageId, IList<int> serverNameIdList)
        {
            // The ids travel as "Id" elements like in the plain get request; only the message tag
            // differs.
            return CreateGetMessage(serverId, messageId, serverNameIdList, GetAvailableMsServersTag);
        }

        /// <summary>
        /// Create a get AvailableMsServers answer message
        /// </summary>
        /// <param name="serverId">The serverId</param>
        /// <param name="messageId">The messageId</param>
        /// <param name="list">The MsServer list of the input.</param>
        /// <returns></returns>
        public static Message CreateGetAvailableMsServersAnswer(string serverId, string messageId, List<MsServer> list)
        {
            return CreateGetAnswer(serverId, messageId, list, GetAvailableMsServersTag);
        }

        /// <summary>
        ///     Gets the data of the GetAvailableMsServers input.
        /// </summary>
        /// <param name="element">The containing element of the input.</param>
        /// <param name="serverNameIdList">The msServer name list specified by the input.</param>
        public static void GetGetAvailableMsServersData(XmlElement element, out IList<int> serverNameIdList)
        {
            GetGetData(element, out serverNameIdList);
        }

        /// <summary>
        ///  Create a GetMsServersByASEServers message
        /// </summary>
        /// <param name="serverId">The serverId</param>
        /// <param name="messageId">The messageId</param>
        /// <param name="serverNameIdList">The ASE server id list of the input.</param>
        /// <returns></returns>
        public static Message CreateGetMsServersByAseServersMessage(string serverId, string messageId, IList<int> serverNameIdList)
        {
            // Shares the id-list layout with the other get requests; the tag alone tells the
            // handler to treat the ids as ASE server ids.
            return CreateGetMessage(serverId, messageId, serverNameIdList, GetMsServersByAseServersTag);
        }

        /// <summary>
        /// Create a get MsServersByASEServers answer message
        /// </summary>
        /// <param name="serverId">The serverId</param>
        /// <param name="messageId">The messageId</param>
        /// <param name="list">The MsServer list of the input.</param>
        /// <returns></returns>
        public static Message CreateGetMsServersByAseServersAnswer(string serverId, string messageId, List<MsServer> list)
        {
            return CreateGetAnswer(serverId, messageId, list, GetMsServersByAseServersTag);
        }

        /// <summary>
        ///     Gets the data of the GetMsServersByASEServers input.
        /// </summary>
        /// <param name="element">The containing element of the input.</param>
        /// <param name="serverNameIdList">The ASE server id list of the input.</param>
        public static void GetGetMsServersByAseServersData(XmlElement element, out IList<int> serverNameIdList)
        {
            GetGetData(element, out serverNameIdList);
        }

        /// <summary>
        /// The change type becomes a wrapper element (Added, Changed, Removed, Reset) around the
        /// serialized servers.
        /// </summary>
        public static Message CreateMsServerListChangedMessage(string serverId, string messageId, List<MsServer> msServerList, ListChangedType type)
        {
            XmlElement e = Message.CreateMessageElement(serverId, messageId, MsServerListChangedTag);

            XmlDocument xmlDocument = e.OwnerDocument;

            XmlElement xmlListServers = null;
            // Types other than these four leave the wrapper null, so the message goes out with no
            // child at all and the receiver keeps its Reset default.
            switch (type)
            {
                case ListChangedType.ItemAdded:
                    xmlListServers = xmlDocument.CreateElement("Added");
                    break;
                case ListChangedType.ItemChanged:
                    xmlListServers = xmlDocument.CreateElement("Changed");
                    break;
                case ListChangedType.ItemDeleted:
                    xmlListServers = xmlDocument.CreateElement("Removed");
                    break;
                case ListChangedType.Reset:
                    xmlListServers = xmlDocument.CreateElement("Reset");
                    break;
            }

            if (xmlListServers != null)
            {
                e.AppendChild(xmlListServers);

                if (msServerList != null)
                {
                    foreach (MsServer msServer in msServerList)
                    {
                        // Null entries and entries that serialize to null are skipped, so the sent
                        // list can be shorter than msServerList.
                        if (msServer != null)
                        {
                            XmlElement xmlMsServer = msServer.SerializeObject(xmlDocument);

                            if (xmlMsServer != null)
                            {
                                xmlListServers.AppendChild(xmlMsServer);
                            }
                        }
                    }
                }
            }

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        public static Message CreateMsServerListChangedAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// Reset is the default when no recognised wrapper is present, so an empty message reads as
        /// a reset with no servers.
        /// </summary>
        public static void GetMsServerListChangedData(XmlElement element, out List<MsServer> msServers, out ListChangedType type)
        {
            msServers = new List<MsServer>();
            type = ListChangedType.Reset;
            // Servers from every wrapper are gathered, but type ends up as the name of the last
            // recognised wrapper; a message with both Added and Removed keeps all servers and
            // reports only the later type.
            foreach (XmlElement child in element)
            {
                // Servers are collected before the name check, so children of an unknown wrapper
                // are still added to the list.
                msServers.AddRange((from XmlElement xml in child select MsServer.DeSerializeObject(xml)).Where(msServer => msServer != null));

                if (child.Name == "Added")
                {
                    type = ListChangedType.ItemAdded;
                }
                else if (child.Name == "Removed")
                {
                    type = ListChangedType.ItemDeleted;
                }
                else if (child.Name == "Changed")
                {
                    type = ListChangedType.ItemChanged;
                }
                else if (child.Name == "Reset")
                {
                    type = ListChangedType.Reset;
                }
                else
                {
                    // An unknown wrapper is only logged and leaves type as it was.
                    Logger.LogInformation("Unknown list changed type encountered: " + child.Name, "MsServerMessageLibrary", "GetMsServerListChangedData");
                }
            }
        }

        /// <summary>
        /// Create a server message.
        /// </summary>
        /// <param name="serverId">The serverId</param>
        /// <param name="messageId">The messageId</param>
        /// <param name="list">The id list of the MsServers that should be returned</param>
        /// <param name="messageName">The message type name</param>
        /// <returns>The get server input message</returns>
        private static Message CreateGetMessage(string serverId, string messageId, ICollection<int> list, String messageName)
        {
            XmlElement element = Message.CreateMessageElement(serverId, messageId, messageName);

            XmlDocument xmlDocument = element.OwnerDocument;

            // An empty or null list writes no Id children; receivers read that as "no filter".
            if (list != null && list.Count > 0)
            {
                foreach (int i in list)
                {
                    XmlElement xmlId = xmlDocument.CreateElement("Id");
                    xmlId.InnerText = i.ToString();

                    element.AppendChild(xmlId);
                }
            }

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        /// <summary>
        /// Create a server answer message.
        /// </summary>
        /// <param name="serverId">The serverId</param>
        /// <param name="messageId">The messageId</param>
        /// <param name="list">The MsServers that should be returned</param>
        /// <param name="messageName">The message type name</param>
        /// <returns>The get input answer message</returns>
        private static Message CreateGetAnswer(string serverId, string messageId, ICollection<MsServer> list, String messageName)
        {
            XmlElement element = Message.CreateMessageElement(serverId, messageId, messageName);
            XmlDocument xmlDocument = element.OwnerDocument;

            StandardAnswerMessage.AddErrorInfo(element, AnswerResult.Ok, null);

            // Null or empty input yields a succeeded answer with no server elements.
            if (list != null && list.Count > 0)
            {
                foreach (MsServer msServer in list)
                {
                    // Entries are not null-checked here, so a null item in list throws.
                    XmlElement xmlMsServer = msServer.SerializeObject(xmlDocument);

                    if (xmlMsServer != null)
                    {
                        element.AppendChild(xmlMsServer);
                    }
                }
            }

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        /// <summary>
        ///     Gets the data of an input
        /// </summary>
        /// <param name="element">The containing element of the input.</param>
        /// <param name="list">The id list of the MsServers that should be returned, null if all should be retrieved.</param>
        private static void GetGetData(IEnumerable element, out IList<int> list)
        {
            list = new List<int>();
            // Casting to XmlElement means every child node must be an element; a text or comment
            // child under the message throws InvalidCastException.
            foreach (XmlElement child in element.Cast<XmlElement>().Where(child => child.Name == "Id"))
            {
                int i;
                // Unparsable Id text is added as 0, matching GetDeleteMsServersData.
                Int32.TryParse(child.InnerText, out i);
                list.Add(i);
            }
        }
    }
}
