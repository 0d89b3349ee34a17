/*
 * Builds and parses the XML messages for social media app operations: create and update, delete by
 * id list or by unique name, and fetch by id list or by unique name. Every method except
 * GetSocialMediaAppData forwards to MessageLibraryHelperClass. Each call passes the operation tag
 * and the element tag for its values, and app payloads also pass the one shared
 * SocialMediaAppSerializer. Each Create and Get pair must pass the same value tag, or the reader
 * will not find the values the writer produced.
 */
using System.Collections.Generic;
using System.Xml;
using Microsoft.Xml.Serialization.GeneratedAssembly;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Communication;
using Cylerio.ASE.DataModel.SocialMedia;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
{
    public class SocialMediaAppMessageLibrary
    {
        #region Tags

        /// <summary>
        /// Operation names for the message headers; SocialMediaAppIdTag is the element name for
        /// each id in the id-list messages.
        /// </summary>
        public const string CreateSocialMediaAppTag = "CreateSocialMediaApp";
        public const string DeleteSocialMediaAppsTag = "DeleteSocialMediaApps";
        public const string UpdateSocialMediaAppTag = "UpdateSocialMediaApp";
        public const string GetSocialMediaAppListTag = "GetSocialMediaAppList";
        public const string SocialMediaAppIdTag = "SocialMediaAppId";
        public const string GetSocialMediaAppTag = "GetSocialMediaApp";
        public const string DeleteSocialMediaAppTag = "DeleteSocialMediaApp";

        #endregion

        /// <summary>
        /// Created once when the type is initialised and shared by every call that writes a
        /// SocialMediaApp.
        /// </summary>
        static readonly SocialMediaAppSerializer SocialMediaAppSerializer = new SocialMediaAppSerializer();

        /// <summary>
        /// Collects each SocialMediaAppTag element, at any depth, by handing its subtree to
        /// SocialMediaApp.Deserialize; the result is added without a check. With no try here, any
        /// exception from reading or deserialising reaches the caller.
        /// </summary>
        static public void GetSocialMediaAppData(XmlReader xmlReader, out List<SocialMediaApp> socialMediaApps)
        {
            socialMediaApps = new List<SocialMediaApp>();

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == TagLibrary.SocialMediaAppTag)
                {
                    socialMediaApps.Add(SocialMediaApp.Deserialize(xmlReader.ReadSubtree()));
                }
            }
        }

        static public Message CreateCreateSocialMediaAppMessage(string serverId, string messageId, SocialMediaApp socialMediaApp)
        {
            return MessageLibraryHelperClass.CreateItemMessage(serverId, messageId, socialMediaApp, CreateSocialMediaAppTag, SocialMediaAppSerializer);
        }

        static public Message CreateCreateSocialMediaAppAnswer(string serverId, string messageId, SocialMediaApp socialMediaApp)
        {
            return MessageLibraryHelperClass.CreateItemAnswer(serverId, messageId, socialMediaApp, CreateSocialMediaAppTag,
                                                              SocialMediaAppSerializer);
        }

        /// <summary>
        /// Deletion by id list; GetDeleteSocialMediaAppsData reads the ids back under the same
        /// SocialMediaAppIdTag.
        /// </summary>
        static public Message CreateDeleteSocialMediaAppsMessage(string serverId, string messageId, List<int> socialMediaAppIdList)
        {
            return MessageLibraryHelperClass.CreateIntListMessage(serverId, messageId, socialMediaAppIdList, DeleteSocialMediaAppsTag,
                                                                  SocialMediaAppIdTag);
        }

        static public void GetDeleteSocialMediaAppsData(XmlReader xmlReader, out List<int> socialMediaAppIdList)
        {
            MessageLibraryHelperClass.GetIntListData(xmlReader, SocialMediaAppIdTag, out socialMediaAppIdList);
        }

        static public Message CreateUpdateSocialMediaAppMessage(string serverId, string messageId, SocialMediaApp socialMediaApp)
        {
            return MessageLibraryHelperClass.CreateItemMessage(serverId, messageId, socialMediaApp, UpdateSocialMediaAppTag, SocialMediaAppSerializer);
        }

        /// <summary>
        /// The update request carries a single app, while this answer takes a list and writes it
        /// through the list helper.
        /// </summary>
        static public Message CreateUpdateSocialMediaAppAnswer(string serverId, string messageId, List<SocialMediaApp> socialMediaApps)
        {
            return MessageLibraryHelperClass.CreateItemListAnswer(serverId, messageId, socialMediaApps, UpdateSocialMediaAppTag, SocialMediaAppSerializer);
        }

        /// <summary>
        /// Fetch by id list, paired with GetGetSocialMediaAppListData, which reads the ids back
        /// under SocialMediaAppIdTag.
        /// </summary>
        static public Message CreateGetSocialMediaAppListMessage(string serverId, string messageId, List<int> idList)
        {
            return MessageLibraryHelperClass.CreateIntListMessage(serverId, messageId, idList, GetSocialMediaAppListTag, SocialMediaAppIdTag);
        }

        static public Message CreateGetSocialMediaAppListAnswer(string serverId, string messageId, IList<SocialMediaApp> smartphoneList)
        {
            return MessageLibraryHelperClass.CreateItemListAnswer(serverId, messageId, smartphoneList, GetSocialMediaAppListTag, SocialMediaAppSerializer);
        }

        static public void GetGetSocialMediaAppListData(XmlReader reader, out List<int> idList)
        {
            MessageLibraryHelperClass.GetIntListData(reader, SocialMediaAppIdTag, out idList);
        }

        /// <summary>
        /// Fetch and delete by unique name both carry the name under
        /// TagLibrary.UniqueIdentifierTag, which GetGetSocialMediaAppData and
        /// GetDeleteSocialMediaAppData read back.
        /// </summary>
        static public Message CreateGetSocialMediaAppMessage(string serverId, string messageId, string uniqueAppName)
        {
            return MessageLibraryHelperClass.CreateStringMessage(serverId, messageId, GetSocialMediaAppTag, TagLibrary.UniqueIdentifierTag, uniqueAppName);
        }

        static public Message CreateGetSocialMediaAppAnswer(string serverId, string messageId, SocialMediaApp socialMediaApp)
        {
            return MessageLibraryHelperClass.CreateItemAnswer(serverId, messageId, socialMediaApp, GetSocialMediaAppListTag, SocialMediaAppSerializer);
        }

        static public void GetGetSocialMediaAppData(XmlReader reader, out string uniqueAppName)
        {
            MessageLibraryHelperClass.GetStringData(reader, TagLibrary.UniqueIdentifierTag, out uniqueAppName);
        }

        static public Message CreateDeleteSocialMediaAppMessage(string serverId, string messageId, string uniqueAppName)
        {
            return MessageLibraryHelperClass.CreateStringMessage(serverId, messageId, DeleteSocialMediaAppTag, TagLibrary.UniqueIdentifierTag, uniqueAppName);
        }

        /// <summary>
        /// No payload argument is taken here; only the ids and the operation tag are passed on.
        /// </summary>
        static public Message CreateDeleteSocialMediaAppAnswer(string serverId, string messageId)
        {
            return MessageLibraryHelperClass.CreateAnswer(serverId, messageId, DeleteSocialMediaAppTag);
        }

        static public void GetDeleteSocialMediaAppData(XmlReader reader, out string uniqueAppName)
        {
            MessageLibraryHelperClass.GetStringData(reader, TagLibrary.UniqueIdentifierTag, out uniqueAppName);
        }
    }
}
