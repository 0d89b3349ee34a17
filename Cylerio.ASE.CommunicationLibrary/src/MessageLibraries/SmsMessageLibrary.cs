/*
 * Builds and reads the XML bodies of SMS-related messages: for most operations there is a request
 * builder, an answer builder and a reader that pulls the values back out of a received element.
 * Every builder starts from Message.CreateMessageElement with the operation's tag, appends child
 * elements to that element through its OwnerDocument, and returns a new Message carrying the
 * document's InnerXml. Plain acknowledgements come from Message.CreateStandardAnswer, while
 * answers that return Sms records go through the private CreateGetSmsListAnswer, which adds error
 * info before the serialized records. Readers walk the direct children by element name, so element
 * order does not matter, unknown names are skipped and, for single values, the last occurrence
 * wins.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Communication;
using Cylerio.ASE.DataModel.Sms;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
{
    /// <summary>
    /// Holds no state; every method works only on the arguments it is given, and the element names
    /// written by each Create method must match the names its Get...Data reader looks for.
    /// </summary>
    public static class SmsMessageLibrary
    {
        /// <summary>
        /// Each tag constant is passed to Message.CreateMessageElement as the message name; a
        /// request and its answer use the same constant, so the reply carries the request's tag.
        /// </summary>
        public const string AddSmsToConfirmTag = "AddSmsToConfirm";

        public const string AddSmsToGroupByAliasTag = "AddSmsToGroupByAlias";

        public const string AddSmsToGroupTag = "AddSmsToGroup";

        public const string AddSmsListToGroupTag = "AddSmsListToGroup";

        public const string AddSmsToSiteTag = "AddSmsToSite";

        public const string ConfirmSmsTag = "ConfirmSms";

        public const string DeleteSmsByGroupAliasAndPhoneNumberTag = "DeleteSmsByGroupAliasAndPhoneNumber";

        public const string DeleteSmsListTag = "DeleteSmsList";

        public const string DeleteSmsFromSiteTag = "DeleteSmsBySiteId";

        public const string DeleteSmsListByGroupIdAndPhoneNumberTag = "DeleteSmsListByGroupIdAndPhoneNumber";

        public const string UpdateSmsListByGroupIdAndPhoneNumberTag = "UpdateSmsListByGroupIdAndPhoneNumber";

        public const string GetSmsListFromSiteTag = "GetSmsListFromSite";

        public const string GetSmsListByGroupIdListTag = "GetSmsListByGroupIdList";

        public const string GetSmsListTag = "GetSmsList";

        public const string UpdateSmsTag = "UpdateSms";

        /// <summary>
        /// CreateSmsTag and GetSmsTag are used below only to name answers; this class builds no
        /// request or reader for them.
        /// </summary>
        public const string CreateSmsTag = "CreateSms";

        public const string DeleteSmsTag = "DeleteSms";

        public const string GetSmsTag = "GetSms";

        #region AddSmsToConfirm Metoden

        /// <summary>
        /// Puts the Sms properties directly under the message element, next to GroupAlias, Keyword
        /// and the CreateXmlElement trio, with no wrapper element, which is why
        /// GetAddSmsToConfirmData deserializes the Sms from the whole body element.
        /// </summary>
        public static Message CreateAddSmsToConfirmMessage(string serverId, string messageId, int groupAlias, Sms sms, string urlInfo, string keyword, int smsAccountAlias, int smsTemplateId)
        {
            var messageElement = Message.CreateMessageElement(serverId, messageId, AddSmsToConfirmTag);
            // All new elements must be created by the document that owns messageElement, since
            // XmlNode.AppendChild rejects nodes from another document.
            var doc = messageElement.OwnerDocument;

            var aliasElement = doc.CreateElement("GroupAlias");
            // Written with int.ToString, so the reader's int.TryParse gets the same number back,
            // e.g. 42 becomes the text "42".
            aliasElement.InnerText = groupAlias.ToString();
            messageElement.AppendChild(aliasElement);

            // This overload is called without the bool flag, and its result is enumerated as a set
            // of elements rather than appended as one node.
            var smsListElements = sms.SerializeObject(doc);
            if (smsListElements != null)
            {
                foreach (XmlElement element in smsListElements)
                {
                    // AppendChild would move a node out of any parent it already has, so each node
                    // is deep-cloned; the collection being enumerated is left unchanged during the
                    // loop.
                    messageElement.AppendChild(element.CloneNode(true));
                }
            }

            var keyWordElement = doc.CreateElement(TagLibrary.KeywordTag);
            keyWordElement.InnerText = keyword;
            messageElement.AppendChild(keyWordElement);

            // Appends SmsAccountAlias, the template id and the URL info; must come after the other
            // children only by convention, as the reader matches by name.
            CreateXmlElement(ref messageElement, doc, urlInfo, smsAccountAlias, smsTemplateId);

            return new Message(serverId, messageId, doc.InnerXml);
        }

        public static Message CreateAddSmsToConfirmAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// Reverse of CreateAddSmsToConfirmMessage: the Sms is read from the whole body, then the
        /// remaining values are picked out by name in one pass.
        /// </summary>
        public static void GetAddSmsToConfirmData(XmlElement element, out int groupAlias, out Sms sms, out string urlInfo,
                out string keyword, out int smsAccountAlias, out int smsTemplateId)
        {
            // Defaults for elements that are absent; int.TryParse also sets its out value to 0
            // when the text is not a number, so a bad GroupAlias reads as 0.
            groupAlias = 0;
            smsAccountAlias = 0;
            smsTemplateId = 0;
            urlInfo = null;
            keyword = null;
            // Called with false on the message body itself, because the Sms properties sit among
            // the other children rather than inside an Sms element.
            sms = Sms.DeSerializeObject(element, false);
            foreach (XmlElement smsPropertyElement in element)
            {
                if (smsPropertyElement.Name == "GroupAlias")
                {
                    int.TryParse(smsPropertyElement.InnerText, out groupAlias);
                }
                else if (smsPropertyElement.Name == TagLibrary.KeywordTag)
                {
                    keyword = smsPropertyElement.InnerText;
                }
                else
                {
                    // Any child not named GroupAlias or Keyword is offered to GetXmlInfo, which
                    // ignores names it does not know, so the Sms property elements pass through
                    // here harmlessly.
                    GetXmlInfo(smsPropertyElement, ref urlInfo, ref smsAccountAlias, ref smsTemplateId);
                }
            }
        }

        #endregion AddSmsToConfirm Metoden

        #region Confirm Methoden

        /// <summary>
        /// Carries only a phone number, a keyword and the CreateXmlElement trio; no Sms object is
        /// serialized.
        /// </summary>
        public static Message CreateConfirmSmsMessage(string serverId, string messageId, string phoneNumber,
                                                      string keyword, string urlInfo, int smsAccountAlias,
                                                      int smsTemplateId)
        {
            var messageElement = Message.CreateMessageElement(serverId, messageId, ConfirmSmsTag);
            var doc = messageElement.OwnerDocument;

            var topElement = doc.CreateElement("PhoneNumber");
            topElement.InnerText = phoneNumber;
            messageElement.AppendChild(topElement);

            var keyWordElement = doc.CreateElement(TagLibrary.KeywordTag);
            keyWordElement.InnerText = keyword;
            messageElement.AppendChild(keyWordElement);

            CreateXmlElement(ref messageElement, doc, urlInfo, smsAccountAlias, smsTemplateId);

            return new Message(serverId, messageId, doc.InnerXml);
        }

        public static Message CreateConfirmSmsAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// Values not present in the element stay null or 0; a repeated PhoneNumber or Keyword
        /// keeps the last one.
        /// </summary>
        public static void GetConfirmSmsData(XmlElement element, out string phoneNumber, out string keyword, out string urlInfo, out int smsAccountAlias, out int smsTemplateId)
        {
            smsAccountAlias = 0;
            smsTemplateId = 0;
            phoneNumber = null;
            keyword = null;
            urlInfo = null;
            foreach (XmlElement topElement in element)
            {
                if (topElement.Name == "PhoneNumber")
                {
                    phoneNumber = topElement.InnerText;
                }
                else if (topElement.Name == TagLibrary.KeywordTag)
                {
                    keyword = topElement.InnerText;
                }
                else
                {
                    GetXmlInfo(topElement, ref urlInfo, ref smsAccountAlias, ref smsTemplateId);
                }
            }
        }

        #endregion Confirm Methoden

        #region AddSmsToGroupByAlias Methoden

        /// <summary>
        /// Same layout as CreateAddSmsToConfirmMessage without the Keyword element: GroupAlias, the
        /// flattened Sms properties, then the CreateXmlElement trio.
        /// </summary>
        public static Message CreateAddSmsToGroupByAliasMessage(string serverId, string messageId, int groupAlias, Sms sms, string urlInfo, int smsAccountAlias, int smsTemplateId)
        {
            var messageElement = Message.CreateMessageElement(serverId, messageId, AddSmsToGroupByAliasTag);
            var doc = messageElement.OwnerDocument;

            var aliasElement = doc.CreateElement("GroupAlias");
            aliasElement.InnerText = groupAlias.ToString();
            messageElement.AppendChild(aliasElement);

            var smsListElements = sms.SerializeObject(doc);
            if (smsListElements != null)
            {
                foreach (XmlElement element in smsListElements)
                {
                    messageElement.AppendChild(element.CloneNode(true));
                }
            }

            CreateXmlElement(ref messageElement, doc, urlInfo, smsAccountAlias, smsTemplateId);

            return new Message(serverId, messageId, doc.InnerXml);
        }

        public static Message CreateAddSmsToGroupByAliasAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// Reverse of CreateAddSmsToGroupByAliasMessage; the Sms comes from the whole body and
        /// GroupAlias from its own child.
        /// </summary>
        public static void GetAddSmsToGroupByAliasData(XmlElement element, out int groupAlias, out Sms sms, out string urlInfo, out int smsAccountAlias, out int smsTemplateId)
        {
            smsAccountAlias = 0;
            smsTemplateId = 0;
            groupAlias = 0;
            urlInfo = null;
            sms = Sms.DeSerializeObject(element, false);
            foreach (XmlElement smsPropertyElement in element)
            {
                if (smsPropertyElement.Name == "GroupAlias")
                {
                    int.TryParse(smsPropertyElement.InnerText, out groupAlias);
                }
                else
                {
                    GetXmlInfo(smsPropertyElement, ref urlInfo, ref smsAccountAlias, ref smsTemplateId);
                }
            }
        }

        #endregion AddSmsToGroupByAlias Methoden

        #region AddSmsToGroup Methoden

        /// <summary>
        /// Unlike the alias variants, the Sms is serialized with the flag set to true and appended
        /// as one element; GetAddSmsToGroupData looks for it under the name "Sms".
        /// </summary>
        public static Message CreateAddSmsToGroupMessage(string serverId, string messageId, Sms sms)
        {
            var messageElement = Message.CreateMessageElement(serverId, messageId, AddSmsToGroupTag);
            var doc = messageElement.OwnerDocument;

            // A null sms yields a message with only the envelope element and no record.
            if (sms != null)
            {
                var smsElement = sms.SerializeObject(doc, true);
                if (smsElement != null)
                {
                    messageElement.AppendChild(smsElement);
                }
            }

            return new Message(serverId, messageId, doc.InnerXml);
        }

        /// <summary>
        /// The single Sms is wrapped in a one-item list so the answer has the same shape as a list
        /// answer, tagged AddSmsToGroup.
        /// </summary>
        public static Message CreateAddSmsToGroupAnswer(string serverId, string messageId, Sms sms)
        {
            return CreateGetSmsListAnswer(serverId, messageId, AddSmsToGroupTag, new List<Sms> { sms });
        }

        /// <summary>
        /// Only children named "Sms" are deserialized; if there are several, the last one is
        /// returned, and with none the result stays null.
        /// </summary>
        public static void GetAddSmsToGroupData(XmlElement element, out Sms sms)
        {
            sms = null;
            // Cast<XmlElement> casts every child node, so the body is expected to hold only
            // element children.
            foreach (var smsElement in element.Cast<XmlElement>().Where(childElement => childElement.Name == "Sms"))
            {
                sms = Sms.DeSerializeObject(smsElement);
            }
        }

        #endregion AddSmsToGroup Methoden

        #region AddSmsListToGroup Methoden

        /// <summary>
        /// GroupId is written first, followed by one serialized element per Sms; entries whose
        /// serialization returns null are left out.
        /// </summary>
        public static Message CreateAddSmsListToGroupMessage(string serverId, string messageId, int groupId, List<Sms> smsList)
        {
            var messageElement = Message.CreateMessageElement(serverId, messageId, AddSmsListToGroupTag);
            var doc = messageElement.OwnerDocument;

            var groupIdElement = doc.CreateElement("GroupId");
            groupIdElement.InnerText = groupId.ToString();
            messageElement.AppendChild(groupIdElement);

            if (smsList != null)
            {
                foreach (var sms in smsList)
                {
                    var smsElement = sms.SerializeObject(doc, true);
                    if (smsElement != null)
                    {
                        messageElement.AppendChild(smsElement);
                    }
                }
            }

            return new Message(serverId, messageId, doc.InnerXml);
        }

        /// <summary>
        /// Returns the list through the shared list-answer builder, tagged AddSmsListToGroup, so
        /// the caller can send back the stored records.
        /// </summary>
        public static Message CreateAddSmsListToGroupAnswer(string serverId, string messageId, List<Sms> smsList)
        {
            return CreateGetSmsListAnswer(serverId, messageId, AddSmsListToGroupTag, smsList);
        }

        /// <summary>
        /// A missing or non-numeric GroupId gives 0; Sms elements that deserialize to null are
        /// dropped, so the list can be shorter than the number of Sms children.
        /// </summary>
        public static void GetAddSmsListToGroupData(XmlElement element, out int groupId, out List<Sms> list)
        {
            groupId = 0;
            list = new List<Sms>();
            foreach (XmlElement smsPropertyElement in element)
            {
                if (smsPropertyElement.Name == "GroupId")
                {
                    int.TryParse(smsPropertyElement.InnerText, out groupId);
                }

                if (smsPropertyElement.Name == "Sms")
                {
                    var sms = Sms.DeSerializeObject(smsPropertyElement);
                    if (sms != null)
                    {
                        list.Add(sms);
                    }
                }
            }
        }

        #endregion AddSmsListToGroup Methoden

        #region DeleteSmsByGroupAliasAndPhoneNumber Methoden

        /// <summary>
        /// The GroupAliasList wrapper is only written when there is at least one alias; a null or
        /// empty list leaves it out and the reader then returns an empty list.
        /// </summary>
        public static Message CreateDeleteSmsByGroupAliasesAndPhoneNumberMessage(string serverId, string messageId, List<int> groupAliases, string phoneNumber, string urlInfo, int smsAccountAlias, int smsTemplateId)
        {
            var messageElement = Message.CreateMessageElement(serverId, messageId, DeleteSmsByGroupAliasAndPhoneNumberTag);
            var doc = messageElement.OwnerDocument;

            if (groupAliases != null && groupAliases.Count > 0)
            {
                var groupAliasesElement = doc.CreateElement(TagLibrary.GroupAliasListTag);
                messageElement.AppendChild(groupAliasesElement);
                // Each alias becomes its own GroupAlias child inside the wrapper, e.g. aliases 3
                // and 7 give two GroupAlias elements with texts "3" and "7".
                foreach (var groupAlias in groupAliases)
                {
                    var groupAliasElement = doc.CreateElement("GroupAlias");
                    groupAliasElement.InnerText = groupAlias.ToString();
                    groupAliasesElement.AppendChild(groupAliasElement);
                }
            }

            var phoneNumberElement = doc.CreateElement("PhoneNumber");
            phoneNumberElement.InnerText = phoneNumber;
            messageElement.AppendChild(phoneNumberElement);

            CreateXmlElement(ref messageElement, doc, urlInfo, smsAccountAlias, smsTemplateId);

            return new Message(serverId, messageId, doc.InnerXml);
        }

        public static Message CreateDeleteSmsFromGroupByPhoneNumberAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// Reads the aliases only from inside the GroupAliasList wrapper; GroupAlias children
        /// placed directly under the body are handed to GetXmlInfo and ignored.
        /// </summary>
        public static void GetDeleteSmsFromGroupByPhoneNumberData(XmlElement bodyElement, out List<int> groupAliasList, out string phoneNumber, out string urlInfo, out int smsAccountAlias, out int smsTemplateId)
        {
            smsAccountAlias = 0;
            smsTemplateId = 0;
            groupAliasList = new List<int>();
            phoneNumber = null;
            urlInfo = null;
            foreach (XmlElement childElement in bodyElement)
            {
                if (childElement.Name == TagLibrary.GroupAliasListTag)
                {
                    foreach (XmlElement groupAliasElement in childElement)
                    {
                        int groupAlias;
                        // An alias whose text does not parse is skipped rather than added as 0.
                        if (groupAliasElement.Name == "GroupAlias" && int.TryParse(groupAliasElement.InnerText, out groupAlias))
                        {
                            groupAliasList.Add(groupAlias);
                        }
                    }
                }
                else if (childElement.Name == "PhoneNumber")
                {
                    phoneNumber = childElement.InnerText;
                }
                else
                {
                    GetXmlInfo(childElement, ref urlInfo, ref smsAccountAlias, ref smsTemplateId);
                }
            }
        }

        #endregion DeleteSmsByGroupAliasAndPhoneNumber Methoden

        #region DeleteSmsList Methoden

        /// <summary>
        /// Each id is written as the text of an element named "Sms", the same name that other
        /// messages use for serialized Sms records.
        /// </summary>
        public static Message CreateDeleteSmsListMessage(string serverId, string messageId, List<int> smsIdList)
        {
            var messageElement = Message.CreateMessageElement(serverId, messageId, DeleteSmsListTag);
            var doc = messageElement.OwnerDocument;

            if (smsIdList != null)
            {
                foreach (var id in smsIdList)
                {
                    var idElement = doc.CreateElement("Sms");
                    idElement.InnerText = id.ToString();
                    messageElement.AppendChild(idElement);
                }
            }

            return new Message(serverId, messageId, doc.InnerXml);
        }

        public static Message CreateDeleteSmsListAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// Collects the text of every Sms child as an id.
        /// </summary>
        public static void GetDeleteSmsListData(XmlElement element, out List<int> smsIdList)
        {
            smsIdList = new List<int>();
            foreach (XmlElement smsPropertyElement in element)
            {
                if (smsPropertyElement.Name == "Sms")
                {
                    int smsId;
                    // The result of TryParse is not checked, so a non-numeric Sms element adds 0
                    // to the list instead of being skipped.
                    int.TryParse(smsPropertyElement.InnerText, out smsId);
                    smsIdList.Add(smsId);
                }
            }
        }

        #endregion DeleteSmsList Methoden

        #region AddSmsToSite Methoden

        /// <summary>
        /// Writes MSSiteId, PhoneNumber and Description as plain text elements; null strings set as
        /// InnerText yield empty elements.
        /// </summary>
        public static Message CreateAddSmsToSiteMessage(string serverId, string messageId, int msSiteId, string phoneNumber, string description)
        {
            var messageElement = Message.CreateMessageElement(serverId, messageId, AddSmsToSiteTag);
            var doc = messageElement.OwnerDocument;

            var mssiteIdElement = doc.CreateElement("MSSiteId");
            mssiteIdElement.InnerText = msSiteId.ToString();
            messageElement.AppendChild(mssiteIdElement);

            var phoneNumberElement = doc.CreateElement("PhoneNumber");
            phoneNumberElement.InnerText = phoneNumber;
            messageElement.AppendChild(phoneNumberElement);

            var descriptionElement = doc.CreateElement("Description");
            descriptionElement.InnerText = description;
            messageElement.AppendChild(descriptionElement);

            return new Message(serverId, messageId, doc.InnerXml);
        }

        public static Message CreateAddSmsToSiteAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// Unlike most readers, missing strings default to "" rather than null; the separate if
        /// blocks behave like else-if because the names differ.
        /// </summary>
        public static void GetAddSmsToSiteData(XmlElement element, out string phoneNumber, out string description, out int msSiteId)
        {
            phoneNumber = "";
            description = "";
            msSiteId = 0;
            foreach (XmlElement smsPropertyElement in element)
            {
                if (smsPropertyElement.Name == "MSSiteId")
                {
                    int.TryParse(smsPropertyElement.InnerText, out msSiteId);
                }

                if (smsPropertyElement.Name == "PhoneNumber")
                {
                    phoneNumber = smsPropertyElement.InnerText;
                }

                if (smsPropertyElement.Name == "Description")
                {
                    description = smsPropertyElement.InnerText;
                }
            }
        }

        #endregion AddSmsToSite Methoden

        #region DeleteSmsFromSite Methoden

        /// <summary>
        /// Same layout as CreateAddSmsToSiteMessage without the Description element.
        /// </summary>
        public static Message CreateDeleteSmsFromSiteMessage(string serverId, string messageId, int msSiteId, string phoneNumber)
        {
            var messageElement = Message.CreateMessageElement(serverId, messageId, DeleteSmsFromSiteTag);
            var doc = messageElement.OwnerDocument;

            var mssiteIdElement = doc.CreateElement("MSSiteId");
            mssiteIdElement.InnerText = msSiteId.ToString();
            messageElement.AppendChild(mssiteIdElement);

            var phoneNumberElement = doc.CreateElement("PhoneNumber");
            phoneNumberElement.InnerText = phoneNumber;
            messageElement.AppendChild(phoneNumberElement);

            return new Message(serverId, messageId, doc.InnerXml);
        }

        public static Message CreateDeleteSmsFromSiteAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// Missing elements leave msSiteId at 0 and phoneNumber at "".
        /// </summary>
        public static void GetDeleteSmsFromSiteData(XmlElement element, out string phoneNumber, out int msSiteId)
        {
            msSiteId = 0;
            phoneNumber = "";
            foreach (XmlElement smsPropertyElement in element)
            {
                if (smsPropertyElement.Name == "MSSiteId")
                {
                    int.TryParse(smsPropertyElement.InnerText, out msSiteId);
                }

                if (smsPropertyElement.Name == "PhoneNumber")
                {
                    phoneNumber = smsPropertyElement.InnerText;
                }
            }
        }

        #endregion DeleteSmsFromSite Methoden

        #region DeleteSmsListByGroupIdAndPhoneNumber Methoden

        /// <summary>
        /// Each Sms is serialized with the flag set to true and appended whole; null serializations
        /// are left out.
        /// </summary>
        public static Message CreateDeleteSmsListByGroupIdAndPhoneNumberMessage(string serverId, string messageId, List<Sms> smsList)
        {
            var messageElement = Message.CreateMessageElement(serverId, messageId, DeleteSmsListByGroupIdAndPhoneNumberTag);
            var doc = messageElement.OwnerDocument;

            if (smsList != null)
            {
                foreach (var sms in smsList)
                {
                    var smsElement = sms.SerializeObject(doc, true);
                    if (smsElement != null)
                    {
                        messageElement.AppendChild(smsElement);
                    }
                }
            }

            return new Message(serverId, messageId, doc.InnerXml);
        }

        /// <summary>
        /// Echoes the given list back through the shared list-answer builder, tagged with this
        /// operation's name.
        /// </summary>
        public static Message CreateDeleteSmsListByGroupIdAndPhoneNumberAnswer(string serverId, string messageId, List<Sms> smsList)
        {
            return CreateGetSmsListAnswer(serverId, messageId, DeleteSmsListByGroupIdAndPhoneNumberTag, smsList);
        }

        /// <summary>
        /// Only children named "Sms" are read, and records that deserialize to null are dropped.
        /// </summary>
        public static void GetDeleteSmsListByGroupIdAndPhoneNumberData(XmlElement element, out List<Sms> list)
        {
            list = new List<Sms>();
            foreach (XmlElement smsPropertyElement in element)
            {
                if (smsPropertyElement.Name == "Sms")
                {
                    var sms = Sms.DeSerializeObject(smsPropertyElement);
                    if (sms != null)
                    {
                        list.Add(sms);
                    }
                }
            }
        }

        #endregion DeleteSmsListByGroupIdAndPhoneNumber Methoden

        #region GetSmsListFromSite Methoden

        /// <summary>
        /// The request carries only the site id; the records come back in
        /// CreateGetSmsListFromSiteAnswer.
        /// </summary>
        public static Message CreateGetSmsListFromSiteMessage(string serverId, string messageId, int msSiteId)
        {
            var messageElement = Message.CreateMessageElement(serverId, messageId, GetSmsListFromSiteTag);
            var doc = messageElement.OwnerDocument;

            var mssiteIdElement = doc.CreateElement("MSSiteId");
            mssiteIdElement.InnerText = msSiteId.ToString();
            messageElement.AppendChild(mssiteIdElement);

            return new Message(serverId, messageId, doc.InnerXml);
        }

        /// <summary>
        /// Unlike the other list answers, the caller chooses the flag passed to SerializeObject
        /// through complete instead of it always being true.
        /// </summary>
        public static Message CreateGetSmsListFromSiteAnswer(string serverId, string messageId, IList<Sms> smsList, bool complete)
        {
            var messageElement = Message.CreateMessageElement(serverId, messageId, GetSmsListFromSiteTag);
            var doc = messageElement.OwnerDocument;

            // Error info is added before the records, the same order the shared list-answer
            // builder uses.
            StandardAnswerMessage.AddErrorInfo(messageElement);
            if (smsList != null)
            {
                // The Select is lazy, so each Sms is serialized only as the loop reaches it, and
                // null results are skipped.
                foreach (var element in smsList.Select(sms => sms.SerializeObject(doc, complete)))
                {
                    if (element != null)
                    {
                        messageElement.AppendChild(element);
                    }
                }
            }

            return new Message(serverId, messageId, doc.InnerXml);
        }

        /// <summary>
        /// A missing or non-numeric MSSiteId reads as 0.
        /// </summary>
        public static void GetSmsListFromSiteData(XmlElement element, out int msSiteId)
        {
            msSiteId = 0;
            foreach (XmlElement smsPropertyElement in element)
            {
                if (smsPropertyElement.Name == "MSSiteId")
                {
                    int.TryParse(smsPropertyElement.InnerText, out msSiteId);
                }
            }
        }

        #endregion GetSmsListFromSite Methoden

        #region GetSmsListBYGroupIdList Methoden

        /// <summary>
        /// StartIndex and Count are optional: a null value writes no element, which the reader
        /// turns back into null.
        /// </summary>
        public static Message CreateGetSmsListByGroupIdListMessage(string serverId, string messageId, List<int> groupIdList, int? startIndex, int? count)
        {
            var messageElement = Message.CreateMessageElement(serverId, messageId, GetSmsListByGroupIdListTag);
            var doc = messageElement.OwnerDocument;
            if (groupIdList != null)
            {
                foreach (var groupId in groupIdList)
                {
                    var idElement = doc.CreateElement("GroupId");
                    idElement.InnerText = groupId.ToString();
                    messageElement.AppendChild(idElement);
                }
            }

            if (startIndex != null)
            {
                var startIndexElement = doc.CreateElement(TagLibrary.StartIndexTag);
                // Calling ToString on a non-null int? gives the plain number, e.g. startIndex 20
                // writes "20".
                startIndexElement.InnerText = startIndex.ToString();
                messageElement.AppendChild(startIndexElement);
            }

            if (count != null)
            {
                var countElement = doc.CreateElement(TagLibrary.CountTag);
                countElement.InnerText = count.ToString();
                messageElement.AppendChild(countElement);
            }

            return new Message(serverId, messageId, doc.InnerXml);
        }

        /// <summary>
        /// Same as the shared list-answer builder except that it takes an IList and is tagged
        /// GetSmsListByGroupIdList.
        /// </summary>
        public static Message CreateGetSmsListByGroupIdListAnswer(string serverId, string messageId, IList<Sms> smsList)
        {
            var messageElement = Message.CreateMessageElement(serverId, messageId, GetSmsListByGroupIdListTag);
            var doc = messageElement.OwnerDocument;

            StandardAnswerMessage.AddErrorInfo(messageElement);
            if (smsList != null)
            {
                foreach (var element in smsList.Select(sms => sms.SerializeObject(doc, true)))
                {
                    if (element != null)
                    {
                        messageElement.AppendChild(element);
                    }
                }
            }

            return new Message(serverId, messageId, doc.InnerXml);
        }

        /// <summary>
        /// One pass checks each child against all three names; GroupId values that do not parse are
        /// skipped, and StartIndex or Count stays null when absent or not numeric.
        /// </summary>
        public static void GetGetSmsListByGroupIdListData(XmlElement element, out List<int> groupIdList, out int? startIndex, out int? count)
        {
            groupIdList = new List<int>();
            startIndex = null;
            count = null;
            foreach (XmlElement smsPropertyElement in element)
            {
                int id;
                if (smsPropertyElement.Name == "GroupId" && int.TryParse(smsPropertyElement.InnerText, out id))
                {
                    groupIdList.Add(id);
                }

                // Parsing into a plain int first is needed because int.TryParse cannot write into
                // an int? directly.
                int startIndexUnboxed;
                if (smsPropertyElement.Name == TagLibrary.StartIndexTag && int.TryParse(smsPropertyElement.InnerText, out startIndexUnboxed))
                {
                    startIndex = startIndexUnboxed;
                }

                int countUnboxed;
                if (smsPropertyElement.Name == TagLibrary.CountTag && int.TryParse(smsPropertyElement.InnerText, out countUnboxed))
                {
                    count = countUnboxed;
                }
            }
        }

        #endregion GetSmsListByGroupIdList Methoden

        #region GetSmsList Methoden

        /// <summary>
        /// The SmsList wrapper is always written, even for a null list, with one Id child per id.
        /// </summary>
        public static Message CreateGetSmsListMessage(string serverId, string messageId, List<int> smsIdList)
        {
            var messageElement = Message.CreateMessageElement(serverId, messageId, GetSmsListTag);
            var doc = messageElement.OwnerDocument;
            var idListElement = doc.CreateElement("SmsList");
            messageElement.AppendChild(idListElement);
            if (smsIdList != null)
            {
                foreach (var id in smsIdList)
                {
                    var idElement = doc.CreateElement("Id");
                    idElement.InnerText = id.ToString();
                    idListElement.AppendChild(idElement);
                }
            }

            return new Message(serverId, messageId, doc.InnerXml);
        }

        /// <summary>
        /// Public form of the list answer tagged GetSmsList; it forwards to the private overload
        /// that takes the tag name.
        /// </summary>
        public static Message CreateGetSmsListAnswer(string serverId, string messageId, IList<Sms> smsList)
        {
            return CreateGetSmsListAnswer(serverId, messageId, GetSmsListTag, smsList);
        }

        /// <summary>
        /// Reads Id children from every SmsList wrapper present, skipping ids that do not parse; Id
        /// elements outside a wrapper are not read.
        /// </summary>
        public static void GetGetSmsListData(XmlElement element, out List<int> smsIdList)
        {
            smsIdList = new List<int>();

            var idLists = element.Cast<XmlElement>().Where(child => child.Name == "SmsList");
            foreach (var idListElement in idLists)
            {
                var smsIds = idListElement.Cast<XmlElement>().Where(child => child.Name == "Id");
                foreach (var smsIdElement in smsIds)
                {
                    int smsId;
                    if (int.TryParse(smsIdElement.InnerText, out smsId))
                    {
                        smsIdList.Add(smsId);
                    }
                }
            }
        }

        #endregion GetSmsList Methoden

        #region UpdateSms Methoden

        /// <summary>
        /// Forwards to the private overload with UpdateSmsTag; accepts the ISms interface rather
        /// than the Sms class.
        /// </summary>
        public static Message CreateUpdateSmsMessage(string serverId, string messageId, ISms sms)
        {
            return CreateUpdateSmsMessage(serverId, messageId, UpdateSmsTag, sms);
        }

        /// <summary>
        /// A null sms gives an empty list, so the answer then holds only the error info.
        /// </summary>
        public static Message CreateUpdateSmsAnswer(string serverId, string messageId, Sms sms)
        {
            var smsList = new List<Sms>();
            if (sms != null)
            {
                smsList.Add(sms);
            }

            return CreateGetSmsListAnswer(serverId, messageId, UpdateSmsTag, smsList);
        }

        /// <summary>
        /// Every child element is deserialized regardless of its name, and the last one wins; an
        /// empty body leaves sms null.
        /// </summary>
        public static void GetUpdateSmsData(XmlElement element, out Sms sms)
        {
            sms = null;
            foreach (XmlElement smsElement in element)
            {
                sms = Sms.DeSerializeObject(smsElement);
            }
        }

        #endregion UpdateSms Methoden

        #region UpdateSmsListByGroupIdAndPhoneNumber Methoden

        /// <summary>
        /// Same layout as the DeleteSmsListByGroupIdAndPhoneNumber request: one serialized element
        /// per Sms, nulls left out.
        /// </summary>
        public static Message CreateUpdateSmsListByGroupIdAndPhoneNumberMessage(string serverId, string messageId, List<Sms> smsList)
        {
            var messageElement = Message.CreateMessageElement(serverId, messageId, UpdateSmsListByGroupIdAndPhoneNumberTag);
            var doc = messageElement.OwnerDocument;

            if (smsList != null)
            {
                foreach (var sms in smsList)
                {
                    var smsElement = sms.SerializeObject(doc, true);
                    if (smsElement != null)
                    {
                        messageElement.AppendChild(smsElement);
                    }
                }
            }

            return new Message(serverId, messageId, doc.InnerXml);
        }

        public static Message CreateUpdateSmsListByGroupIdAndPhoneNumberAnswer(string serverId, string messageId, List<Sms> smsList)
        {
            return CreateGetSmsListAnswer(serverId, messageId, UpdateSmsListByGroupIdAndPhoneNumberTag, smsList);
        }

        /// <summary>
        /// Only children named "Sms" are read, and records that deserialize to null are dropped.
        /// </summary>
        public static void GetUpdateSmsListByGroupIdAndPhoneNumberData(XmlElement element, out List<Sms> list)
        {
            list = new List<Sms>();
            foreach (XmlElement smsPropertyElement in element)
            {
                if (smsPropertyElement.Name == "Sms")
                {
                    var sms = Sms.DeSerializeObject(smsPropertyElement);
                    if (sms != null)
                    {
                        list.Add(sms);
                    }
                }
            }
        }

        #endregion UpdateSmsListByGroupIdAndPhoneNumber Methoden

        #region CreateSms

        /// <summary>
        /// Only an answer is built for CreateSms here; it returns the records through the shared
        /// list-answer builder.
        /// </summary>
        public static Message CreateCreateSmsAnswer(string serverId, string messageId, List<Sms> smsList)
        {
            return CreateGetSmsListAnswer(serverId, messageId, CreateSmsTag, smsList);
        }

        #endregion CreateSms

        #region GetSms

        /// <summary>
        /// Builds the GetSms answer through the shared list-answer builder, like
        /// CreateCreateSmsAnswer.
        /// </summary>
        public static Message CreateGetSmsAnswer(string serverId, string messageId, List<Sms> smsList)
        {
            return CreateGetSmsListAnswer(serverId, messageId, GetSmsTag, smsList);
        }

        #endregion GetSms

        #region Private Methoden

        /// <summary>
        /// Shared body for update requests: the message name is given by the caller, and the Sms is
        /// serialized with the flag set to true and appended whole unless it serializes to null.
        /// </summary>
        private static Message CreateUpdateSmsMessage(string serverId, string messageId, string messageName, ISms sms)
        {
            var messageElement = Message.CreateMessageElement(serverId, messageId, messageName);
            var doc = messageElement.OwnerDocument;

            var smsElement = sms.SerializeObject(doc, true);
            if (smsElement != null)
            {
                messageElement.AppendChild(smsElement);
            }

            return new Message(serverId, messageId, doc.InnerXml);
        }

        /// <summary>
        /// Writes SmsAccountAlias, then the template id and finally the URL info under
        /// commandElement; GetXmlInfo reads them back by the same names.
        /// </summary>
        private static void CreateXmlElement(ref XmlElement commandElement, XmlDocument document, string urlInfo, int smsAccountAlias, int smsTemplateId)
        {
            var smsAccountAliasElement = document.CreateElement("SmsAccountAlias");
            smsAccountAliasElement.InnerText = smsAccountAlias.ToString();
            commandElement.AppendChild(smsAccountAliasElement);

            // The same local variable is reused for each of the three elements; each assignment
            // creates a fresh element before it is appended.
            smsAccountAliasElement = document.CreateElement(TagLibrary.SmsTemplateIdTag);
            smsAccountAliasElement.InnerText = smsTemplateId.ToString();
            commandElement.AppendChild(smsAccountAliasElement);

            smsAccountAliasElement = document.CreateElement(TagLibrary.UrlInfoTag);
            smsAccountAliasElement.InnerText = urlInfo;
            commandElement.AppendChild(smsAccountAliasElement);
        }

        /// <summary>
        /// Sets at most one of the three values per call, chosen by the node's name; other names
        /// leave all three untouched, and a value that does not parse sets the number to 0.
        /// </summary>
        private static void GetXmlInfo(XmlNode childElement, ref string urlInfo, ref int smsAccountAlias, ref int smsTemplateId)
        {
            if (childElement.Name == TagLibrary.UrlInfoTag)
            {
                urlInfo = childElement.InnerText;
            }
            else if (childElement.Name == "SmsAccountAlias")
            {
                int.TryParse(childElement.InnerText, out smsAccountAlias);
            }
            else if (childElement.Name == TagLibrary.SmsTemplateIdTag)
            {
                int.TryParse(childElement.InnerText, out smsTemplateId);
            }
        }

        /// <summary>
        /// Shared answer for operations that return Sms records: error info first, then one element
        /// per Sms serialized with the flag set to true, nulls skipped.
        /// </summary>
        private static Message CreateGetSmsListAnswer(string serverId, string messageId, string messageName, IEnumerable<Sms> smsList)
        {
            var messageElement = Message.CreateMessageElement(serverId, messageId, messageName);
            var doc = messageElement.OwnerDocument;

            StandardAnswerMessage.AddErrorInfo(messageElement);
            if (smsList != null)
            {
                // The query is lazy, so each Sms is serialized only as the loop below reaches it.
                var elementList = smsList.Select(sms => sms.SerializeObject(doc, true)).Where(element => element != null);

                foreach (var element in elementList)
                {
                    messageElement.AppendChild(element);
                }
            }

            return new Message(serverId, messageId, doc.InnerXml);
        }

        #endregion Private Methoden
    }
}
