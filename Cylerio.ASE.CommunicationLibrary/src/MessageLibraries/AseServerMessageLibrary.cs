/*
 * Builds and parses the XML bodies of the messages that manage server records and their links to
 * MS servers, with one region per message kind. Each Create...Message method asks
 * Message.CreateMessageElement for a root element named by one of the tag constants. It appends
 * child elements built from its arguments, then wraps the owner document's InnerXml in a new
 * Message. The matching Get...Data method walks the children of a received element and rebuilds
 * those arguments. Answers reuse Message.CreateStandardAnswer, except the server query, whose
 * answer carries an Ok result followed by the serialized servers. Parsers use -1 as the marker for
 * a missing value and drop entries whose required values are missing or not integers, but the
 * plain id lists add 0 for text that does not parse.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Cylerio.ASE.DataModel.Communication;
using Cylerio.ASE.DataModel.Configuration;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
{
    public class AseServerMessageLibrary
    {
        /// <summary>
        /// Tag strings passed as the message name to Message.CreateMessageElement, so sender and
        /// receiver must agree on each value. The C# names and the string values do not always
        /// match word for word, e.g. RemoveAseMsServersByMsServersTag holds a value ending in
        /// singular "ByMSServer".
        /// </summary>
        public const string UpdateAseServersTag = "UpdateASEServers";
        public const string GetAseServersTag = "GetASEServers";
        public const string AddMsServersToAseServerTag = "AddMSServersToASEServer";
        public const string RemoveMsServersFromAseServersTag = "RemoveMSServersFromASEServers";
        public const string RemoveAseMsServersByAseServersTag = "RemoveMSServersFromASEServersByASEServers";
        public const string RemoveAseMsServersByMsServersTag = "RemoveMSServersFromASEServersByMSServer";
        public const string UpdateAseMsServersIndexesTag = "UpdateASEServersMSServersIndexes";

        #region UpdateAseServers

        /// <summary>
        /// Serializes each AseServer into the same XmlDocument as the root element so the result
        /// can be appended directly. Servers whose SerializeObject returns null are skipped, and a
        /// null or empty list yields a message with no children.
        /// </summary>
        public static Message CreateUpdateAseServersMessage(string serverId, string messageId, IList<AseServer> aseServers)
        {
            var element = Message.CreateMessageElement(serverId, messageId, UpdateAseServersTag);
            var xmlDocument = element.OwnerDocument;

            if (aseServers != null && aseServers.Count > 0)
            {
                foreach (var aseServer in aseServers)
                {
                    var aseServerElement = aseServer.SerializeObject(xmlDocument);
                    if (aseServerElement != null)
                        element.AppendChild(aseServerElement);
                }
            }

            // InnerXml is taken from the whole owner document, not just the element, so everything
            // CreateMessageElement placed in that document ends up in the message text.
            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        public static Message CreateUpdateAseServersAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// Inverse of CreateUpdateAseServersMessage: each child element goes through
        /// AseServer.DeSerializeObject and null results are dropped, so unreadable entries shrink
        /// the list instead of stopping the parse.
        /// </summary>
        public static void GetUpdateAseServersData(XmlElement element, out List<AseServer> aseServers)
        {
            aseServers = element.Cast<XmlElement>().Select(AseServer.DeSerializeObject).Where(aseServer => aseServer != null).ToList();
        }

        #endregion

        #region GetAseServers

        /// <summary>
        /// Writes one Id element per requested id through the shared CreateMessage helper;
        /// GetGetAseServersData reads them back with the same tag.
        /// </summary>
        public static Message CreateGetAseServersMessage(string serverId, string messageId, IList<int> idList)
        {
            return CreateMessage(serverId, messageId, GetAseServersTag, "Id", idList);
        }

        /// <summary>
        /// Delegates to the private overload with GetAseServersTag, which adds an Ok result and
        /// then appends the servers.
        /// </summary>
        public static Message CreateGetAseServersAnswer(string serverId, string messageId, List<AseServer> aseServers)
        {
            return CreateGetAseServersAnswer(serverId, messageId, GetAseServersTag, aseServers);
        }

        public static void GetGetAseServersData(XmlElement element, out IList<int> idList)
        {
            GetData(element, "Id", out idList);
        }

        #endregion

        #region AddMsServersToAseServer

        /// <summary>
        /// Layout is a ServerNameId element, then a KeyValuePairList holding one KeyValuePair per
        /// dictionary entry, with the key written as MSServerId and the value as Index. E.g.
        /// serverNameId 3 and {5:0, 9:1} gives ServerNameId 3 followed by the pairs (5,0) and
        /// (9,1).
        /// </summary>
        public static Message CreateAddMsServersToAseServerMessage(string serverId, string messageId, int serverNameId, IDictionary<int, int> msServerIndexList)
        {
            var element = Message.CreateMessageElement(serverId, messageId, AddMsServersToAseServerTag);
            var xmlDocument = element.OwnerDocument;

            // Both ServerNameId and the list are written only when the dictionary has entries.
            // With a null or empty dictionary, serverNameId is not sent at all, and the parser
            // then returns -1 for it.
            if (msServerIndexList != null && msServerIndexList.Count > 0)
            {
                XmlElement subElement1;

                subElement1 = xmlDocument.CreateElement("ServerNameId");
                subElement1.InnerText = serverNameId.ToString();
                element.AppendChild(subElement1);

                subElement1 = xmlDocument.CreateElement("KeyValuePairList");
                element.AppendChild(subElement1);

                foreach (var keyValuePair in msServerIndexList)
                {
                    var subElement2 = xmlDocument.CreateElement("KeyValuePair");
                    subElement1.AppendChild(subElement2);

                    //MsServerId
                    var subElement3 = xmlDocument.CreateElement("MSServerId");
                    subElement3.InnerText = keyValuePair.Key.ToString();
                    subElement2.AppendChild(subElement3);

                    //Index
                    subElement3 = xmlDocument.CreateElement("Index");
                    subElement3.InnerText = keyValuePair.Value.ToString();
                    subElement2.AppendChild(subElement3);
                }

            }

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        public static Message CreateAddMsServersToAseServerAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// Matches the root's children by name, so their order does not matter and unknown elements
        /// are ignored. If ServerNameId occurs twice, the last value that parses wins.
        /// </summary>
        public static void GetAddMsServersToAseServerData(XmlElement element
            , out int serverNameId
            , out IDictionary<int, int> msServerIndexList)
        {
            // -1 means not present; the caller gets it back when ServerNameId is missing or not an
            // integer.
            serverNameId = -1;
            msServerIndexList = new Dictionary<int, int>();

            foreach (XmlElement rootChild in element)
            {
                switch (rootChild.Name)
                {
                    case "ServerNameId":
                        int serverNameIdValue;
                        // This continue moves the outer foreach to the next child, leaving
                        // serverNameId unchanged.
                        if (!int.TryParse(rootChild.InnerText, out serverNameIdValue))
                            continue;

                        serverNameId = serverNameIdValue;

                        break;
                    case "KeyValuePairList":

                        var msServerIndexListChildren = rootChild.Cast<XmlElement>().Where(e => e.Name == "KeyValuePair");

                        foreach (var msServerIndexListChild in msServerIndexListChildren)
                        {
                            // Reset for each pair so that values from one pair never carry over
                            // into the next.
                            var msServerId = -1;
                            var index = -1;

                            foreach (XmlElement xmlElementChild in msServerIndexListChild)
                            {
                                switch (xmlElementChild.Name)
                                {
                                    case "MSServerId":
                                        int msServerIdValue;
                                        // This continue belongs to the inner foreach, so the
                                        // pair's remaining children are still read.
                                        if (!int.TryParse(xmlElementChild.InnerText, out msServerIdValue))
                                            continue;

                                        msServerId = msServerIdValue;
                                        break;
                                    case "Index":
                                        int indexValue;
                                        if (int.TryParse(xmlElementChild.InnerText, out indexValue))
                                            index = indexValue;
                                        break;
                                }
                            }

                            // A pair is kept only if both values parsed. A pair that really holds
                            // -1 as id or index is therefore dropped as if missing, and e.g.
                            // MSServerId 5 with Index "x" adds nothing.
                            if (msServerId != -1 && index != -1)
                                msServerIndexList.Add(msServerId, index);
                        }

                        break;
                }
            }
        }

        #endregion

        #region RemoveMsServersFromAseServer

        /// <summary>
        /// Each list entry becomes a KeyValuePair directly under the root, with Key written as
        /// ServerNameId and Value as MSServerId. Unlike the dictionary messages, there is no
        /// KeyValuePairList wrapper, and the list may repeat keys.
        /// </summary>
        public static Message CreateRemoveMsServersFromAseServersMessage(string serverId, string messageId
            , IList<KeyValuePair<int, int>> serverIdList)
        {
            var element = Message.CreateMessageElement(serverId, messageId, RemoveMsServersFromAseServersTag);
            var xmlDocument = element.OwnerDocument;

            if (serverIdList != null && serverIdList.Count > 0)
            {
                XmlElement subElement2;

                foreach (var keyValuePair in serverIdList)
                {
                    var subElement1 = xmlDocument.CreateElement("KeyValuePair");
                    element.AppendChild(subElement1);

                    subElement2 = xmlDocument.CreateElement("ServerNameId");
                    subElement2.InnerText = keyValuePair.Key.ToString();
                    subElement1.AppendChild(subElement2);

                    subElement2 = xmlDocument.CreateElement("MSServerId");
                    subElement2.InnerText = keyValuePair.Value.ToString();
                    subElement1.AppendChild(subElement2);
                }
            }

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        public static Message CreateRemoveMsServersFromAseServersAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        public static void GetRemoveMsServersFromAseServersData(XmlElement element
            , out IList<KeyValuePair<int, int>> serverIdList)
        {
            // Mirrors the creator: only direct KeyValuePair children are read, and each must yield
            // both integers to be added.
            serverIdList = new List<KeyValuePair<int, int>>();

            var keyValuePairChildren = element.Cast<XmlElement>().Where(e => e.Name == "KeyValuePair");

            foreach (var keyValuePairChild in keyValuePairChildren)
            {
                var serverNameId = -1;
                var msServerId = -1;

                foreach (XmlElement xmlElementChild in keyValuePairChild)
                {
                    switch (xmlElementChild.Name)
                    {
                        case "ServerNameId":
                            int serverNameIdValue;
                            // This continue skips to the pair's next child element, leaving
                            // ServerNameId at -1.
                            if (!int.TryParse(xmlElementChild.InnerText, out serverNameIdValue))
                                continue;

                            serverNameId = serverNameIdValue;
                            break;
                        case "MSServerId":
                            int msServerIdValue;
                            if (int.TryParse(xmlElementChild.InnerText, out msServerIdValue))
                                msServerId = msServerIdValue;
                            break;
                    }
                }

                // Duplicates are kept because the result is a list rather than a dictionary, and
                // the order follows the document.
                if (serverNameId != -1 && msServerId != -1)
                    serverIdList.Add(new KeyValuePair<int, int>(serverNameId, msServerId));
            }
        }

        #endregion

        #region RemoveAseMsServersByAseServers

        /// <summary>
        /// Sends one ServerNameId element per id; the receiver reads them with
        /// GetRemoveAseMsServersByAseServersData using the same tag.
        /// </summary>
        public static Message CreateRemoveAseMsServersByAseServersMessage(string serverId, string messageId, IList<int> serverNameIdList)
        {
            return CreateMessage(serverId, messageId, RemoveAseMsServersByAseServersTag, "ServerNameId", serverNameIdList);
        }

        public static Message CreateRemoveAseMsServersByAseServersAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        public static void GetRemoveAseMsServersByAseServersData(XmlElement element, out IList<int> serverNameIdList)
        {
            GetData(element, "ServerNameId", out serverNameIdList);
        }

        #endregion

        #region RemoveAseMsServersByMsServers

        /// <summary>
        /// Same shape as the ByAseServers variant, but each id is written as an MSServerId element.
        /// </summary>
        public static Message CreateRemoveAseMsServersByMsServersMessage(string serverId, string messageId, IList<int> msServerIdList)
        {
            return CreateMessage(serverId, messageId, RemoveAseMsServersByMsServersTag, "MSServerId", msServerIdList);
        }

        public static Message CreateRemoveAseMsServersByMsServersAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        public static void GetRemoveAseMsServersByMsServersData(XmlElement element, out IList<int> msServerIdList)
        {
            GetData(element, "MSServerId", out msServerIdList);
        }

        #endregion

        #region UpdateAseMsServersIndexes

        /// <summary>
        /// Builds the same structure as CreateAddMsServersToAseServerMessage, including the
        /// omission of ServerNameId for an empty dictionary. Only the message name differs, so the
        /// two parsers read either body alike.
        /// </summary>
        public static Message CreateUpdateAseMsServersIndexesMessage(string serverId, string messageId, int serverNameId, IDictionary<int, int> msServerIndexList)
        {
            var element = Message.CreateMessageElement(serverId, messageId, UpdateAseMsServersIndexesTag);
            var xmlDocument = element.OwnerDocument;

            if (msServerIndexList != null && msServerIndexList.Count > 0)
            {

                XmlElement subElement1;

                subElement1 = xmlDocument.CreateElement("ServerNameId");
                subElement1.InnerText = serverNameId.ToString();
                element.AppendChild(subElement1);

                subElement1 = xmlDocument.CreateElement("KeyValuePairList");
                element.AppendChild(subElement1);

                foreach (var keyValuePair in msServerIndexList)
                {
                    var subElement2 = xmlDocument.CreateElement("KeyValuePair");
                    subElement1.AppendChild(subElement2);

                    //MsServerId
                    var subElement3 = xmlDocument.CreateElement("MSServerId");
                    subElement3.InnerText = keyValuePair.Key.ToString();
                    subElement2.AppendChild(subElement3);

                    //Index
                    subElement3 = xmlDocument.CreateElement("Index");
                    subElement3.InnerText = keyValuePair.Value.ToString();
                    subElement2.AppendChild(subElement3);
                }

            }

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        public static Message CreateUpdateAseMsServersIndexesAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// Same parsing rules as GetAddMsServersToAseServerData: -1 defaults, pairs are dropped
        /// unless both values parse, and a repeated MSServerId makes Dictionary.Add throw.
        /// </summary>
        public static void GetUpdateAseMsServersIndexesData(XmlElement element
            , out int serverNameId
            , out IDictionary<int, int> msServerIndexList)
        {
            serverNameId = -1;
            msServerIndexList = new Dictionary<int, int>();

            foreach (XmlElement rootChild in element)
            {
                switch (rootChild.Name)
                {
                    case "ServerNameId":
                        int serverNameIdValue;
                        if (!int.TryParse(rootChild.InnerText, out serverNameIdValue))
                            continue;

                        serverNameId = serverNameIdValue;

                        break;
                    case "KeyValuePairList":

                        var msServerIndexListChildren = rootChild.Cast<XmlElement>().Where(e => e.Name == "KeyValuePair");

                        foreach (var msServerIndexListChild in msServerIndexListChildren)
                        {
                            var msServerId = -1;
                            var index = -1;

                            foreach (XmlElement xmlElementChild in msServerIndexListChild)
                            {
                                switch (xmlElementChild.Name)
                                {
                                    case "MSServerId":
                                        int msServerIdValue;
                                        if (!int.TryParse(xmlElementChild.InnerText, out msServerIdValue))
                                            continue;

                                        msServerId = msServerIdValue;
                                        break;
                                    case "Index":
                                        int indexValue;
                                        if (int.TryParse(xmlElementChild.InnerText, out indexValue))
                                            index = indexValue;
                                        break;
                                }
                            }

                            if (msServerId != -1 && index != -1)
                                msServerIndexList.Add(msServerId, index);
                        }

                        break;
                }
            }
        }

        #endregion

        /// <summary>
        /// Converts the ints with ToString so the string overload does the XML work; a null list
        /// stays null and is treated like an empty one.
        /// </summary>
        private static Message CreateMessage(string serverId, string messageId, string messageName, string elementTag, IEnumerable<int> list)
        {
            return CreateMessage(serverId, messageId, messageName, elementTag, list == null ? null : list.Select(i => i.ToString()).ToList());
        }

        private static Message CreateMessage(string serverId, string messageId, string messageName, string elementTag, ICollection<string> list)
        {
            var element = Message.CreateMessageElement(serverId, messageId, messageName);
            var xmlDocument = element.OwnerDocument;

            // Null or empty input produces only the root element, with no items.
            if (list != null && list.Count > 0)
            {
                foreach (var item in list)
                {
                    var subElement = xmlDocument.CreateElement(elementTag);
                    // Setting InnerText stores the item as text content, so characters special to
                    // XML are escaped when the document is written.
                    subElement.InnerText = item;
                    element.AppendChild(subElement);
                }
            }

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        /// <summary>
        /// Private overload that also takes the message name. AddErrorInfo is called with
        /// AnswerResult.Ok and null on every call, before any server is appended. Servers whose
        /// SerializeObject returns null are skipped.
        /// </summary>
        private static Message CreateGetAseServersAnswer(string serverId, string messageId, string messageName, ICollection<AseServer> aseServers)
        {
            var element = Message.CreateMessageElement(serverId, messageId, messageName);
            var xmlDocument = element.OwnerDocument;

            StandardAnswerMessage.AddErrorInfo(element, AnswerResult.Ok, null);

            if (aseServers != null && aseServers.Count > 0)
            {
                foreach (var aseServer in aseServers)
                {
                    var aseServerElement = aseServer.SerializeObject(xmlDocument);
                    if (aseServerElement != null)
                        element.AppendChild(aseServerElement);
                }
            }

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        /// <summary>
        /// Collects the integer text of every direct child named elementTag, in document order. It
        /// takes an IEnumerable so an XmlElement's child nodes can be passed in, and each child is
        /// cast to XmlElement.
        /// </summary>
        private static void GetData(System.Collections.IEnumerable rootElement, string elementTag, out IList<int> list)
        {
            list = new List<int>();
            
            var elements = rootElement.Cast<XmlElement>().Where(e => e.Name == elementTag);

            foreach (var element in elements)
            {
                int value;
                // The TryParse result is not checked: text that is not an integer still adds an
                // entry with value 0, e.g. an Id element containing "abc" yields 0.
                int.TryParse(element.InnerText, out value);
                list.Add(value);
            }
        }
    }
}
