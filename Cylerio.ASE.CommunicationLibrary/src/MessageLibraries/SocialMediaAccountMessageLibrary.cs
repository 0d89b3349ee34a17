/*
 * Builds and parses the XML messages for social media account operations: adding accounts to
 * groups, assigning them to sites, removing them from a group, updating them and listing them by
 * group. Each Create method writes into a StringWriter through Message.CreateXmlWriter. It opens
 * with a request header (Message.CreateMessageHeader) or an answer header
 * (StandardAnswerMessage.CreateAnswerHeader), writes the payload, then calls
 * Message.CloseMessageHeader and wraps the text in a Message. Each Get method reads one of these
 * messages back: it walks an XmlReader node by node, remembers the latest element name and reads
 * the next text by that name. Whole SocialMediaAccount elements go to
 * SocialMediaAccount.Deserialize.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Communication;
using Message = Cylerio.ASE.DataModel.Communication.Message;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
{
    /// <summary>
    /// All members are static and no fields are shared, so each call builds or reads one message
    /// independently of any other.
    /// </summary>
    public class SocialMediaAccountMessageLibrary
    {
        #region Tags

        /// <summary>
        /// Operation names written into the message headers; a request and its answer are written
        /// with the same constant.
        /// </summary>
        public const string AddSocialMediaAccountToGroupTag = "AddSocialMediaAccountToGroup";
        public const string UpdateSocialMediaAccountToSiteTag = "UpdateSocialMediaAccountToSite";
        public const string AddSocialMediaAccountListToGroupsTag = "AddSocialMediaAccountListToGroups";
        public const string RemoveSocialMediaAccountFromGroupsTag = "RemoveSocialMediaAccountFromGroups";
        public const string RemoveSocialMediaAccountListFromGroupTag = "RemoveSocialMediaAccountListFromGroup";
        public const string RemoveSocialMediaAccountFromSitesTag = "RemoveSocialMediaAccountFromSites";
        public const string DeleteSocialMediaAccountsTag = "DeleteSocialMediaAccounts";
        public const string DeleteSocialMediaAccountTag = "DeleteSocialMediaAccount";
        public const string UpdateSocialMediaAccountGisInformationTag = "UpdateSocialMediaAccountGISInformation";
        public const string UpdateSocialMediaAccountTag = "UpdateSocialMediaAccount";
        public const string GetSocialMediaAccountListByGroupIdListTag = "GetSocialMediaAccountListByGroupIdList";

        /// <summary>
        /// Element names for single values inside a payload; a Create method and its Get method
        /// must use the same constant for a field, or the reader will not recognise the text the
        /// writer produced.
        /// </summary>
        public const string SocialMediaAccountAppUniqueNameTag = "SocialMediaAccountAppUniqueName";
        public const string SocialMediaAccountIdTag = "SocialMediaAccountId";
        #endregion

        /// <summary>
        /// Both socialMediaAccountList and groupIdList are enumerated without a null check, so
        /// neither may be null; null entries inside the account list are skipped. Group ids go
        /// first inside a GroupIdListTag wrapper, then the accounts inside SocialMediaAccountList;
        /// the reader matches elements wherever they sit, so it does not depend on this order.
        /// </summary>
        static public Message CreateAddSocialMediaAccountListToGroupsMessage(string serverId, string messageId, List<SocialMediaAccount> socialMediaAccountList, List<int> groupIdList)
        {
            var sr = new StringWriter();
            var xmlWriter = Message.CreateXmlWriter(sr);
            // If no writer could be made, the body is never written, but a Message with the same
            // ids is still returned.
            if (xmlWriter != null)
            {
                Message.CreateMessageHeader(serverId, messageId, AddSocialMediaAccountListToGroupsTag, ref xmlWriter);

                xmlWriter.WriteStartElement(TagLibrary.GroupIdListTag);

                foreach (var groupId in groupIdList)
                {
                    // Each id is written with int.ToString, e.g. 42 becomes the text 42, which the
                    // reader turns back into an int with XmlConvert.ToInt32.
                    xmlWriter.WriteElementString(TagLibrary.GroupIdTag, groupId.ToString());
                }

                xmlWriter.WriteEndElement();

                xmlWriter.WriteStartElement("SocialMediaAccountList");

                foreach (var socialMediaAccount in socialMediaAccountList)
                {
                    if (socialMediaAccount != null)
                    {
                        socialMediaAccount.SerializeObject(xmlWriter);
                    }
                }

                xmlWriter.WriteEndElement();

                Message.CloseMessageHeader(ref xmlWriter);

                // Close flushes the writer into sr; reading sr before this call would miss output
                // still held in the writer's buffer.
                xmlWriter.Close();
            }

            return new Message(serverId, messageId, sr.ToString());
        }


        /// <summary>
        /// Both out lists start empty and are returned even if parsing stops midway, holding
        /// whatever was read up to that point. The outer try catches failures of xmlReader.Read
        /// itself, which end the loop. The inner try catches a failure on a single node, logs it
        /// and moves on to the next node.
        /// </summary>
        static public void GetAddSocialMediaAccountListToGroupsData(XmlReader xmlReader, out List<int> groupIdList, out List<SocialMediaAccount> socialMediaAccountList)
        {
            socialMediaAccountList = new List<SocialMediaAccount>();
            groupIdList = new List<int>();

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
                                // The element name is kept until the next start tag, so the
                                // following text node is matched against it. A GroupIdTag text is
                                // therefore picked up wherever it appears, including outside the
                                // GroupIdListTag wrapper.
                                element = xmlReader.Name;

                                switch (element)
                                {
                                    case "SocialMediaAccount":
                                        // ReadSubtree hands the whole account element to
                                        // Deserialize; a null result is dropped rather than added.
                                        var account = SocialMediaAccount.Deserialize(xmlReader.ReadSubtree());
                                        if (account != null)
                                        {
                                            socialMediaAccountList.Add(account);
                                        }
                                        break;
                                }
                                break;

                            case XmlNodeType.Text:
                            case XmlNodeType.CDATA:

                                switch (element)
                                {
                                    case TagLibrary.GroupIdTag:
                                        // Text that is not an integer, e.g. "abc", makes
                                        // XmlConvert.ToInt32 throw FormatException. The inner
                                        // catch logs it, that id is lost, and reading continues
                                        // with the next node.
                                        var id = XmlConvert.ToInt32(xmlReader.Value);
                                        groupIdList.Add(id);
                                        break;
                                }

                                break;
                        }
                    }
                    catch (Exception exWhitespace)
                    {
                        Logger.LogException(exWhitespace);
                    }
                }

            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }


        /// <summary>
        /// Answer form: writes the answer header and echoes the given accounts inside
        /// SocialMediaAccountList, skipping null entries. The socialMediaAccounts list itself must
        /// not be null, since it is enumerated directly.
        /// </summary>
        static public Message CreateAddSocialMediaAccountListToGroupsAnswer(string serverId, string messageId, List<SocialMediaAccount> socialMediaAccounts)
        {
            var sr = new StringWriter();
            var xmlWriter = Message.CreateXmlWriter(sr);
            if (xmlWriter != null)
            {
                StandardAnswerMessage.CreateAnswerHeader(serverId, messageId, AddSocialMediaAccountListToGroupsTag, ref xmlWriter);

                xmlWriter.WriteStartElement("SocialMediaAccountList");

                foreach (var account in socialMediaAccounts)
                {
                    account?.SerializeObject(xmlWriter);
                }

                xmlWriter.WriteEndElement();

                Message.CloseMessageHeader(ref xmlWriter);

                xmlWriter.Close();
            }

            return new Message(serverId, messageId, sr.ToString());
        }

        /// <summary>
        /// Writes the single account (omitted when null), the optional app unique name, and the
        /// group ids wrapped in GroupListTag. A null or empty name writes no element, so the
        /// reader's out value stays null. A null groupIdList throws when it is enumerated.
        /// </summary>
        static public Message CreateAddSocialMediaAccountToGroupMessage(string serverId, string messageId, SocialMediaAccount socialMediaAccount, string socialMediaAccountUniqueAppName, List<int> groupIdList)
        {
            var sr = new StringWriter();
            var xmlWriter = Message.CreateXmlWriter(sr);
            if (xmlWriter != null)
            {
                Message.CreateMessageHeader(serverId, messageId, AddSocialMediaAccountToGroupTag, ref xmlWriter);

                if (socialMediaAccount != null)
                {
                    socialMediaAccount.SerializeObject(xmlWriter);
                }

                if (!string.IsNullOrEmpty(socialMediaAccountUniqueAppName))
                {
                    xmlWriter.WriteElementString(SocialMediaAccountAppUniqueNameTag, socialMediaAccountUniqueAppName);
                }

                xmlWriter.WriteStartElement(TagLibrary.GroupListTag);

                foreach (var groupId in groupIdList)
                {
                    xmlWriter.WriteElementString(TagLibrary.GroupIdTag, groupId.ToString());
                }

                xmlWriter.WriteEndElement();

                Message.CloseMessageHeader(ref xmlWriter);

                xmlWriter.Close();
            }

            return new Message(serverId, messageId, sr.ToString());
        }


        /// <summary>
        /// The account stays null when the message has none; if several appear, the last one wins,
        /// and the same holds for the app name. Group ids accumulate in document order, duplicates
        /// included.
        /// </summary>
        static public void GetAddSocialMediaAccountToGroupData(XmlReader xmlReader, out SocialMediaAccount socialMediaAccount, out string socialMediaAccountUniqueAppName, out List<int> groupIdList)
        {
            socialMediaAccount = null;
            socialMediaAccountUniqueAppName = null;
            groupIdList = new List<int>();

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
                                element = xmlReader.Name;

                                switch (element)
                                {
                                    case "SocialMediaAccount":
                                        socialMediaAccount = SocialMediaAccount.Deserialize(xmlReader.ReadSubtree());
                                        break;
                                }
                                break;

                            case XmlNodeType.Text:
                            case XmlNodeType.CDATA:

                                switch (element)
                                {
                                    case SocialMediaAccountAppUniqueNameTag:
                                        socialMediaAccountUniqueAppName = xmlReader.Value;
                                        break;

                                    case TagLibrary.GroupIdTag:
                                        var id = XmlConvert.ToInt32(xmlReader.Value);
                                        groupIdList.Add(id);
                                        break;
                                }

                                break;
                        }
                    }
                    catch (Exception exWhitespace)
                    {
                        Logger.LogException(exWhitespace);
                    }
                }

            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }


        /// <summary>
        /// Answer carrying only the account, which is omitted when null.
        /// </summary>
        static public Message CreateAddSocialMediaAccountToGroupAnswer(string serverId, string messageId, SocialMediaAccount socialMediaAccount)
        {
            var sr = new StringWriter();
            var xmlWriter = Message.CreateXmlWriter(sr);
            if (xmlWriter != null)
            {
                StandardAnswerMessage.CreateAnswerHeader(serverId, messageId, AddSocialMediaAccountToGroupTag, ref xmlWriter);

                if (socialMediaAccount != null)
                {
                    socialMediaAccount.SerializeObject(xmlWriter);
                }

                Message.CloseMessageHeader(ref xmlWriter);

                xmlWriter.Close();
            }

            return new Message(serverId, messageId, sr.ToString());
        }


        /// <summary>
        /// Each entry of msSiteIdList.Sites becomes a Site element, with its key as MSSiteId and
        /// its value, through ToString, as ProgramType; the reader passes that text to
        /// ProgramTypeConvertor.ToEnum. msSiteIdList must not be null, because its Sites are
        /// enumerated without a check.
        /// </summary>
        static public Message CreateUpdateSocialMediaAccountToSiteMessage(string serverId, string messageId, SocialMediaAccount socialMediaAccount, SiteList msSiteIdList)
        {
            var sr = new StringWriter();
            var xmlWriter = Message.CreateXmlWriter(sr);
            if (xmlWriter != null)
            {
                Message.CreateMessageHeader(serverId, messageId, UpdateSocialMediaAccountToSiteTag, ref xmlWriter);

                if (socialMediaAccount != null)
                {
                    socialMediaAccount.SerializeObject(xmlWriter);
                }

                xmlWriter.WriteStartElement("SiteList");
                foreach (var keyValuePair in msSiteIdList.Sites)
                {
                    xmlWriter.WriteStartElement("Site");
                    xmlWriter.WriteElementString("MSSiteId", keyValuePair.Key.ToString());
                    xmlWriter.WriteElementString("ProgramType", keyValuePair.Value.ToString());
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();

                Message.CloseMessageHeader(ref xmlWriter);

                xmlWriter.Close();
            }

            return new Message(serverId, messageId, sr.ToString());
        }


        /// <summary>
        /// Sites are collected as key/value pairs in the order in which their Site elements close;
        /// the account stays null when none is present.
        /// </summary>
        static public void GetUpdateSocialMediaAccountToSiteData(XmlReader xmlReader, out SocialMediaAccount socialMediaAccount, out SiteList msSiteIdList)
        {
            socialMediaAccount = null;
            msSiteIdList = new SiteList();
            // These values are not reset after a Site is added. A Site with no MSSiteId or no
            // ProgramType gets the value of the previous site, or 0 and All for the first one.
            var msSiteId = 0;
            var programType = ProgramType.All;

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
                                element = xmlReader.Name;

                                switch (element)
                                {
                                    case "SocialMediaAccount":
                                        socialMediaAccount = SocialMediaAccount.Deserialize(xmlReader.ReadSubtree());
                                        break;
                                }
                                break;

                            case XmlNodeType.Text:
                            case XmlNodeType.CDATA:

                                switch (element)
                                {
                                    case "MSSiteId":
                                        // A non-integer MSSiteId throws here and is logged, and
                                        // msSiteId keeps its previous value for this Site.
                                        msSiteId = XmlConvert.ToInt32(xmlReader.Value);
                                        break;

                                    case "ProgramType":
                                        programType = ProgramTypeConvertor.ToEnum(xmlReader.Value);
                                        break;

                                }
                                break;

                            // A pair is added only when a Site end tag is reached, so MSSiteId and
                            // ProgramType may come in either order inside a Site. A self-closing
                            // empty Site element produces no EndElement node, so it adds nothing.
                            case XmlNodeType.EndElement:
                                if (xmlReader.Name == "Site")
                                    msSiteIdList.Sites.Add(new KeyValuePair<int, ProgramType>(msSiteId, programType));
                                break;

                        }
                    }
                    catch (Exception exWhitespace)
                    {
                        Logger.LogException(exWhitespace);
                    }
                }

            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }


        /// <summary>
        /// Answer with only the account, omitted when null; the site list is not echoed back.
        /// </summary>
        static public Message CreateUpdateSocialMediaAccountToSiteAnswer(string serverId, string messageId, SocialMediaAccount socialMediaAccount)
        {
            var sr = new StringWriter();
            var xmlWriter = Message.CreateXmlWriter(sr);
            if (xmlWriter != null)
            {
                StandardAnswerMessage.CreateAnswerHeader(serverId, messageId, UpdateSocialMediaAccountToSiteTag, ref xmlWriter);

                socialMediaAccount?.SerializeObject(xmlWriter);

                Message.CloseMessageHeader(ref xmlWriter);

                xmlWriter.Close();
            }

            return new Message(serverId, messageId, sr.ToString());
        }


        /// <summary>
        /// Writes the single group id directly after the header, then the account ids under
        /// SocialMediaAccountIdTag inside SocialMediaAccountList; socialMediaAccountIdList must not
        /// be null.
        /// </summary>
        static public Message CreateRemoveSocialMediaAccountListFromGroupMessage(string serverId, string messageId, List<int> socialMediaAccountIdList, int groupId)
        {
            var sr = new StringWriter();
            var xmlWriter = Message.CreateXmlWriter(sr);
            if (xmlWriter != null)
            {
                Message.CreateMessageHeader(serverId, messageId, RemoveSocialMediaAccountListFromGroupTag, ref xmlWriter);

                xmlWriter.WriteElementString(TagLibrary.GroupIdTag, groupId.ToString());

                xmlWriter.WriteStartElement("SocialMediaAccountList");

                foreach (var socialMediaAccountId in socialMediaAccountIdList)
                {
                    xmlWriter.WriteElementString(SocialMediaAccountIdTag, socialMediaAccountId.ToString());
                }

                xmlWriter.WriteEndElement();

                Message.CloseMessageHeader(ref xmlWriter);

                xmlWriter.Close();
            }

            return new Message(serverId, messageId, sr.ToString());
        }


        /// <summary>
        /// groupId stays 0 when no GroupIdTag text is found, and the last value wins if several are
        /// present. The account id list keeps document order and duplicates.
        /// </summary>
        static public void GetRemoveSocialMediaAccountListFromGroupData(XmlReader xmlReader, out List<int> socialMediaAccountIdList, out int groupId)
        {
            groupId = 0;
            socialMediaAccountIdList = new List<int>();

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
                                element = xmlReader.Name;
                                // Only the name is recorded here: both values in this message are
                                // plain text, so no subtree is read.
                                break;

                            case XmlNodeType.Text:
                            case XmlNodeType.CDATA:

                                switch (element)
                                {
                                    case SocialMediaAccountIdTag:
                                        var id = XmlConvert.ToInt32(xmlReader.Value);
                                        socialMediaAccountIdList.Add(id);
                                        break;

                                    case TagLibrary.GroupIdTag:
                                        groupId = XmlConvert.ToInt32(xmlReader.Value);
                                        break;
                                }

                                break;
                        }
                    }
                    catch (Exception exWhitespace)
                    {
                        Logger.LogException(exWhitespace);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }


        /// <summary>
        /// Request form: relies on the default isAnswer of false, so a request header is written.
        /// </summary>
        static public Message CreateUpdateSocialMediaAccountMessage(string serverId, string messageId, List<SocialMediaAccount> socialMediaAccounts)
        {
            return CreateUpdateSocialMediaAccountMessage_Answer(serverId, messageId, socialMediaAccounts);
        }


        static public Message CreateUpdateSocialMediaAccountAnswer(string serverId, string messageId, List<SocialMediaAccount> socialMediaAccounts)
        {
            return CreateUpdateSocialMediaAccountMessage_Answer(serverId, messageId, socialMediaAccounts, true);
        }


        /// <summary>
        /// isAnswer chooses the answer header instead of the request header; the body is the same
        /// in both cases, a bare sequence of serialized accounts with no wrapper element. A null
        /// list writes no accounts.
        /// </summary>
        static public Message CreateUpdateSocialMediaAccountMessage_Answer(string serverId, string messageId, List<SocialMediaAccount> socialMediaAccounts, bool isAnswer = false)
        {
            var sr = new StringWriter();
            var xmlWriter = Message.CreateXmlWriter(sr);
            if (xmlWriter != null)
            {
                if (isAnswer)
                {
                    StandardAnswerMessage.CreateAnswerHeader(serverId, messageId, UpdateSocialMediaAccountTag, ref xmlWriter);
                }

                else
                {
                    Message.CreateMessageHeader(serverId, messageId, UpdateSocialMediaAccountTag, ref xmlWriter);
                }


                if (socialMediaAccounts != null)
                {
                    foreach (var socialMediaAccount in socialMediaAccounts)
                    {
                        socialMediaAccount.SerializeObject(xmlWriter);
                    }
                }

                Message.CloseMessageHeader(ref xmlWriter);

                xmlWriter.Close();
            }

            return new Message(serverId, messageId, sr.ToString());
        }


        /// <summary>
        /// No element name is tracked here: only SocialMediaAccount elements matter, and every
        /// other node is passed over. Null results from Deserialize are dropped.
        /// </summary>
        static public void GetUpdateSocialMediaAccountData(XmlReader xmlReader, out List<SocialMediaAccount> socialMediaAccountList)
        {
            socialMediaAccountList = new List<SocialMediaAccount>();

            try
            {
                while (xmlReader.Read())
                {
                    try
                    {
                        if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "SocialMediaAccount")
                        {
                            var account = SocialMediaAccount.Deserialize(xmlReader.ReadSubtree());
                            if (account != null)
                            {
                                socialMediaAccountList.Add(account);
                            }
                        }
                    }
                    catch (Exception exWhitespace)
                    {
                        Logger.LogException(exWhitespace);
                    }
                }

            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// The paging values are optional: a null startIndex or count writes no element, and the
        /// reader then returns null for it. Example: groups 3 and 8 with startIndex 20 and count 10
        /// give two GroupIdTag elements with 3 and 8, then StartIndexTag 20 and CountTag 10. A null
        /// groupIdList writes no ids.
        /// </summary>
        static public Message CreateGetSocialMediaAccountListByGroupIdListMessage(string serverId, string messageId, IList<int> groupIdList, int? startIndex, int? count)
        {
            var sr = new StringWriter();
            var xmlWriter = Message.CreateXmlWriter(sr);
            if (xmlWriter != null)
            {
                Message.CreateMessageHeader(serverId, messageId, GetSocialMediaAccountListByGroupIdListTag, ref xmlWriter);

                if (groupIdList != null)
                {
                    foreach (var groupId in groupIdList)
                    {
                        xmlWriter.WriteElementString(TagLibrary.GroupIdTag, groupId.ToString());
                    }
                }

                if (startIndex.HasValue)
                {
                    xmlWriter.WriteElementString(TagLibrary.StartIndexTag, startIndex.ToString());
                }

                if (count.HasValue)
                {
                    xmlWriter.WriteElementString(TagLibrary.CountTag, count.ToString());
                }

                Message.CloseMessageHeader(ref xmlWriter);

                xmlWriter.Close();
            }

            return new Message(serverId, messageId, sr.ToString());
        }


        /// <summary>
        /// This overload of the answer header also carries answerResult and errorList. The accounts
        /// follow with no wrapper element, and a null list writes none.
        /// </summary>
        static public Message CreateGetSocialMediaAccountListByGroupIdListAnswer(string serverId, string messageId, AnswerResult answerResult, List<string> errorList, IList<SocialMediaAccount> socialMediaAccountList)
        {
            var sr = new StringWriter();
            var xmlWriter = Message.CreateXmlWriter(sr);
            if (xmlWriter != null)
            {
                StandardAnswerMessage.CreateAnswerHeader(serverId, messageId, GetSocialMediaAccountListByGroupIdListTag, answerResult, errorList, ref xmlWriter);

                if (socialMediaAccountList != null)
                {
                    foreach (var socialMediaAccount in socialMediaAccountList)
                    {
                        socialMediaAccount.SerializeObject(xmlWriter);
                    }
                }

                Message.CloseMessageHeader(ref xmlWriter);

                xmlWriter.Close();
            }

            return new Message(serverId, messageId, sr.ToString());
        }


        /// <summary>
        /// startIndex and count stay null unless their text is found, and a repeated tag overwrites
        /// the earlier value. Only Text nodes are read, so a value given as CDATA is passed over.
        /// There is no outer try: an exception from reader.Read reaches the caller, while a bad
        /// number is logged and skipped.
        /// </summary>
        static public void GetGetSocialMediaAccountListByGroupIdListData(XmlReader reader, out List<int> groupIdList, out int? startIndex, out int? count)
        {
            groupIdList = new List<int>();
            string element = null;
            startIndex = null;
            count = null;

            while (reader.Read())
            {
                try
                {

                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            element = reader.Name;
                            break;

                        case XmlNodeType.Text:

                            switch (element)
                            {
                                case TagLibrary.GroupIdTag:
                                    var value = XmlConvert.ToInt32(reader.Value);
                                    groupIdList.Add(value);
                                    break;

                                case TagLibrary.StartIndexTag:
                                    startIndex = XmlConvert.ToInt32(reader.Value);
                                    break;

                                case TagLibrary.CountTag:
                                    count = XmlConvert.ToInt32(reader.Value);
                                    break;
                            }

                            break;
                    }

                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }
            }
        }
    }
}
