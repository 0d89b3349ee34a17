using System.Collections.Generic;
using System.Xml;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Communication;
// SmartphoneApp
using Cylerio.ASE.DataModel.Smartphones;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
{
    /// <summary>
    /// Message library for SmartphoneApp.
    /// This class provides all methods to create messages for a SmartphoneApps.
    /// </summary>
	public class SmartphoneAppMessageLibrary
    {
        #region CreateSmartphoneAppMessage RelatedFields

        /// <summary>
        /// The Tag used for CreateSmartphoneApp-Messages.
        /// </summary>
        public const string CreateSmartphoneAppTag = "CreateSmartphoneApp";

        #endregion

        #region Serializer

        /// <summary>
        /// One serializer instance, created when the class is first used, is shared by every create
        /// method here and by GetSmartphoneAppData, so writing and reading always use the same
        /// SmartphoneApp XML layout.
        /// </summary>
        private static readonly Microsoft.Xml.Serialization.GeneratedAssembly.SmartphoneAppSerializer SmartphoneAppSerializer = new Microsoft.Xml.Serialization.GeneratedAssembly.SmartphoneAppSerializer();

        #endregion

        #region Generic

        /// <summary>
        /// Gets an object from a xml-message with the use of a <see cref="System.Xml.XmlReader"/>.
        /// </summary>
        /// <param name="xmlReader">The XmlReader which is used to extract the object data.</param>
        /// <param name="smartphoneApps">The loaded object.</param>
        public static void GetSmartphoneAppData(XmlReader xmlReader, out List<SmartphoneApp> smartphoneApps)
        {
            // The list is created before reading, so the out parameter is always assigned; a
            // message without any SmartphoneApp element gives an empty list rather than null.
            smartphoneApps = new List<SmartphoneApp>();
            // The loop runs to the end of the reader and collects every SmartphoneApp element it
            // meets, at any depth, in document order. A message holding three app elements yields
            // a list of three entries.
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    // Name includes any namespace prefix, so only elements written exactly as
                    // TagLibrary.SmartphoneAppTag are picked up.
                    if (xmlReader.Name == TagLibrary.SmartphoneAppTag)
                    {
                        // ReadSubtree limits the deserializer to this one element and its
                        // descendants, so it cannot read on into sibling elements that belong to
                        // the next app or to the message envelope.
                        var data = SmartphoneAppSerializer.Deserialize(xmlReader.ReadSubtree()) as SmartphoneApp;
                        smartphoneApps.Add(data);
                    }
                }
            }
        }

        #endregion

        #region CreateSmartphoneApp

        /// <summary>
        /// Create CreateSmartphoneAppItemMessage
        /// </summary>
        /// <param name="serverId">ID of server</param>
        /// <param name="messageId">ID of message</param>
        /// <param name="smartphoneApp">SmartphoneApp that should be cerated</param>
        /// <returns>Create message</returns>
        public static Message CreateCreateSmartphoneAppMessage(string serverId, string messageId, SmartphoneApp smartphoneApp)
        {
            // Create and update messages are built the same way with the same serializer and
            // differ only in their tag, so the receiver tells them apart by the tag alone.
            return MessageLibraryHelperClass.CreateItemMessage(serverId, messageId, smartphoneApp,
                CreateSmartphoneAppTag,
                SmartphoneAppSerializer);
        }

        /// <summary>
        /// Create CreateSmartphoneAppAnswerMessage
        /// </summary>
        /// <param name="serverId">ID of server</param>
        /// <param name="messageId">ID of message</param>
        /// <param name="smartphoneApp">SmartphoneApp that should answered</param>
        /// <returns>Create answer</returns>
        public static Message CreateCreateSmartphoneAppAnswer(string serverId, string messageId, SmartphoneApp smartphoneApp)
        {
            // The answer reuses CreateSmartphoneAppTag and serializes the app again, so the sender
            // gets back the app as the server stored it.
            return MessageLibraryHelperClass.CreateItemAnswer(serverId, messageId, smartphoneApp,
                CreateSmartphoneAppTag,
                SmartphoneAppSerializer);
        }

        #endregion

        #region DeleteSmartphoneApps

        /// <summary>
        /// DeleteSmartphoneApps-Tag
        /// </summary>
        public const string DeleteSmartphoneAppsTag = "DeleteSmartphoneApps";

        /// <summary>
        /// Creates a DeleteSmartphoneAppsMessage which is used to delete SmartphoneApps.
        /// </summary>
        /// <param name="serverId">The ID of the destination server.</param>
        /// <param name="messageId">The ID of the message.</param>
        /// <param name="smartphoneAppIdList">All SmartphoneApps that should be deleted.</param>
        /// <returns>The created message</returns>
        public static Message CreateDeleteSmartphoneAppsMessage(string serverId, string messageId, List<int> smartphoneAppIdList)
        {
            // The child element name "SmartPhoneAppId", with a capital P, must match the name
            // passed to GetIntListData in GetDeleteSmartphoneAppsData, or the receiver reads no
            // IDs.
            return MessageLibraryHelperClass.CreateIntListMessage(serverId, messageId, smartphoneAppIdList, DeleteSmartphoneAppsTag, "SmartPhoneAppId");
        }

        /// <summary>
        /// Gets all SmartphoneApp Ids from a xml-message with the use of a <see cref="System.Xml.XmlReader"/>.
        /// </summary>
        /// <param name="xmlReader">The XmlReader which is used to extract the data.</param>
        /// <param name="smartphoneAppIdList">The loaded Data.</param>
        public static void GetDeleteSmartphoneAppsData(XmlReader xmlReader, out List<int> smartphoneAppIdList)
        {
            // Reads the IDs written by CreateDeleteSmartphoneAppsMessage; the element name must
            // stay identical to the one used there.
            MessageLibraryHelperClass.GetIntListData(xmlReader, "SmartPhoneAppId", out smartphoneAppIdList);
        }

        #endregion

        #region Update Smartphone

        /// <summary>
        /// The tag for update smartphone app
        /// </summary>
        public const string UpdateSmartphoneAppTag = "UpdateSmartphoneApp";

        /// <summary>
        /// Create UpdateSmartphoneAppItemMessage
        /// </summary>
        /// <param name="serverId">ID of server</param>
        /// <param name="messageId">ID of message</param>
        /// <param name="smartphoneApp">SmartphoneApp that should updated</param>
        /// <returns>Update Message</returns>
        public static Message CreateUpdateSmartphoneAppMessage(string serverId, string messageId, SmartphoneApp smartphoneApp)
        {
            // Same layout as the create message; only UpdateSmartphoneAppTag marks it as an
            // update.
            return MessageLibraryHelperClass.CreateItemMessage(serverId, messageId, smartphoneApp,
                UpdateSmartphoneAppTag,
                SmartphoneAppSerializer);
        }

        /// <summary>
        /// Create an answer-message as a response to a update smartphone app
        /// </summary>
        /// <param name="serverId">ID of server</param>
        /// <param name="messageId">ID of message</param>
        /// <param name="smartphoneList">List of smartphone apps</param>
        /// <returns>Create update answer</returns>
        public static Message CreateUpdateSmartphoneAppListAnswer(string serverId, string messageId, IList<SmartphoneApp> smartphoneList)
        {
            // Although the update message carries a single app, its answer is written as a list of
            // apps under the same UpdateSmartphoneAppTag.
            return MessageLibraryHelperClass.CreateItemListAnswer(serverId, messageId, smartphoneList, UpdateSmartphoneAppTag,
                SmartphoneAppSerializer);
        }

        #endregion



        #region GetSmartphoneAppList

        /// <summary>
        /// The tag for the GetSmartphoneAppList Message and Answer
        /// </summary>
        public const string GetSmartphoneAppListTag = "GetSmartphoneAppList";

        /// <summary>
        /// Creates a Get SmartphoneApp List Message.
        /// </summary>
        /// <param name="serverId">The ID of the destination server.</param>
        /// <param name="messageId">The ID of the message.</param>
        /// <param name="idList">The ID of the SmartphoneApp that should be received.</param>
        /// <returns>The created message.</returns>
        public static Message CreateGetSmartphoneAppListMessage(string serverId, string messageId, List<int> idList)
        {
            // Uses the same "SmartPhoneAppId" child name as the delete list message; only the tag
            // GetSmartphoneAppListTag tells the two requests apart.
            return MessageLibraryHelperClass.CreateIntListMessage(serverId, messageId, idList, GetSmartphoneAppListTag, "SmartPhoneAppId");
        }

        /// <summary>
        /// Creates an answer to the get Smartphone App List Message.
        /// </summary>
        /// <param name="serverId">The ID of the destination server.</param>
        /// <param name="messageId">The ID of the message.</param>
        /// <param name="answerResult">The AnswerResult.</param>
        /// <param name="errorList">All occured errors</param>
        /// <param name="smartphoneList">The SmartphoneApps.</param>
        /// <returns>The created message.</returns>
        public static Message CreateGetSmartphoneAppListAnswer(string serverId, string messageId, AnswerResult answerResult, List<string> errorList, IList<SmartphoneApp> smartphoneList)
        {
            // The apps are serialized in the order of smartphoneList, one SmartphoneApp element
            // each, and can be read back with GetSmartphoneAppData.
            return MessageLibraryHelperClass.CreateItemListAnswer(serverId, messageId, smartphoneList, GetSmartphoneAppListTag,
               SmartphoneAppSerializer, answerResult, errorList);
        }

        /// <summary>
        /// Gets the SmartphoneApp Id for a Get SmartphoneApp Message.
        /// </summary>
        /// <param name="reader">The xml reader.</param>
        /// <param name="idList">The ID of the SmartphoneApps that should be sent.</param>
        public static void GetGetSmartphoneAppListData(System.Xml.XmlReader reader, out List<int> idList)
        {
            // Must use the same element name as CreateGetSmartphoneAppListMessage, otherwise the
            // returned ID list does not hold the requested IDs.
            MessageLibraryHelperClass.GetIntListData(reader, "SmartPhoneAppId", out idList);
        }

        #endregion

        #region GetSmartphoneApp

        /// <summary>
        /// The tag for the GetSmartphoneApp Message and Answer
        /// </summary>
        public const string GetSmartphoneAppTag = "GetSmartphoneApp";

        /// <summary>
        /// Creates a Get SmartphoneApp Message.
        /// </summary>
        /// <param name="serverId">The ID of the destination server.</param>
        /// <param name="messageId">The ID of the message.</param>
        /// <param name="uniqueAppName">The ID of the SmartphoneApp that should be received.</param>
        /// <returns>The created message.</returns>
        public static Message CreateGetSmartphoneAppMessage(string serverId, string messageId, string uniqueAppName)
        {
            // The app is looked up by its unique name, not by its numeric ID, and is stored under
            // the "UniqueIdentifier" key that GetGetSmartphoneAppData reads back.
            return MessageLibraryHelperClass.CreateStringMessage(serverId, messageId, GetSmartphoneAppTag, "UniqueIdentifier", uniqueAppName);
        }

        /// <summary>
        /// Creates an answer to the get Smartphone App Message.
        /// </summary>
        /// <param name="serverId">The ID of the destination server.</param>
        /// <param name="messageId">The ID of the message.</param>
        /// <param name="smartphoneApp">The SmartphoneApp.</param>
        /// <returns>The created message.</returns>
        public static Message CreateGetSmartphoneAppAnswer(string serverId, string messageId, SmartphoneApp smartphoneApp)
        {
            return MessageLibraryHelperClass.CreateItemAnswer(serverId, messageId, smartphoneApp, GetSmartphoneAppTag, SmartphoneAppSerializer);
        }

        /// <summary>
        /// Gets the SmartphoneApp UniqueId for a Get SmartphoneApp Message.
        /// </summary>
        /// <param name="reader">The xml reader.</param>
        /// <param name="uniqueAppName">The ID of the SmartphoneApp that should be sent.</param>
        public static void GetGetSmartphoneAppData(System.Xml.XmlReader reader, out string uniqueAppName)
        {
            // The key "UniqueIdentifier" must match the one written in
            // CreateGetSmartphoneAppMessage.
            MessageLibraryHelperClass.GetStringData(reader, "UniqueIdentifier", out uniqueAppName);
        }

        #endregion

        #region DeleteSmartphoneApp

        /// <summary>
        /// The tag for the DeleteSmartphoneApp Message and Answer
        /// </summary>
        public const string DeleteSmartphoneAppTag = "DeleteSmartphoneApp";

        /// <summary>
        /// Creates a DeleteSmartphoneApp Message.
        /// </summary>
        /// <param name="serverId">The ID of the destination server.</param>
        /// <param name="messageId">The ID of the message.</param>
        /// <param name="uniqueAppName">The ID of the SmartphoneApp that should be deleted.</param>
        /// <returns>The created message.</returns>
        public static Message CreateDeleteSmartphoneAppMessage(string serverId, string messageId, string uniqueAppName)
        {
            // Single deletes address the app by unique name, while
            // CreateDeleteSmartphoneAppsMessage addresses several apps by numeric ID under a
            // different tag.
            return MessageLibraryHelperClass.CreateStringMessage(serverId, messageId, DeleteSmartphoneAppTag, "UniqueIdentifier", uniqueAppName);
        }

        /// <summary>
        /// Creates an answer to the DeleteSmartphoneApp Message.
        /// </summary>
        /// <param name="serverId">The ID of the destination server.</param>
        /// <param name="messageId">The ID of the message.</param>
        /// <returns>The created message.</returns>
        public static Message CreateDeleteSmartphoneAppAnswer(string serverId, string messageId)
        {
            // The answer carries only the tag and the server and message IDs. No app data is
            // returned, because the app no longer exists after the delete.
            return MessageLibraryHelperClass.CreateAnswer(serverId, messageId, DeleteSmartphoneAppTag);
        }

        /// <summary>
        /// Gets the SmartphoneApp Id for a Delete SmartphoneApp Message.
        /// </summary>
        /// <param name="reader">The xml reader.</param>
        /// <param name="uniqueAppName">The ID of the SmartphoneApp that should be deleted.</param>
        public static void GetDeleteSmartphoneAppData(System.Xml.XmlReader reader, out string uniqueAppName)
        {
            // The key must stay in line with CreateDeleteSmartphoneAppMessage, which writes the
            // same "UniqueIdentifier" value.
            MessageLibraryHelperClass.GetStringData(reader, "UniqueIdentifier", out uniqueAppName);
        }
        #endregion
    }
}
