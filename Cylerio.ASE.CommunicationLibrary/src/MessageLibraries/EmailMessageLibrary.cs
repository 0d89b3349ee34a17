using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Communication;
using Cylerio.ASE.DataModel.Emails;

// ReSharper disable once CheckNamespace
namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
{
    /// <summary>
    /// Class to generate email messages
    /// </summary>
    public static class EmailMessageLibrary
    {
        #region Message specification

        /// <summary>
        /// The wire names below are what sender and receiver match on, so a change here must reach
        /// both sides.
        /// </summary>
        public const string AddEmailToConfirmTag = "AddEmailToConfirm";
        public const string AddEmailToSiteTag = "AddEmailToSite";
        public const string AddEmailListToGroupTag = "AddEmailListToGroup";
        /// <summary>
        /// This wire value ends in "Tag", unlike most of the others, so it does not equal the
        /// constant name minus its suffix.
        /// </summary>
        public const string AddEmailToGroupByAliasTag = "AddEmailToGroupByAliasTag";
        public const string AddEmailToGroupTag = "AddEmailToGroupTag";

        public const string ConfirmEmailTag = "ConfirmEmail";

        public const string DeleteEmailByGroupAliasesAndEmailAddressTag = "DeleteEmailByGroupAliasesAndEmailAddress";
        public const string DeleteEmailByGroupIdsAndEmailAddressTag = "DeleteEmailByGroupIdsAndEmailAddress";
        public const string DeleteEmailsTag = "DeleteEmails";
        public const string DeleteEmailTag = "DeleteEmail";
        public const string DeleteEmailFromSiteTag = "DeleteEmailBySiteId";

        public const string GetEmailListTag = "GetEmailList";
        public const string GetEmailsFromSiteTag = "GetEmailsFromSite";
        public const string GetEmailListByGroupIdListTag = "GetEmailListByGroupIdList";
        public const string UpdateEmailTag = "UpdateEmail";

        public const string CreateEmailTag = "CreateEmail";
        public const string GetEmailTag = "GetEmail";

        #endregion

        #region Message Creation

        /// <summary>
        /// Creates a new message xml-message string with specified parameters
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageId"></param>
        /// <param name="email"></param>
        /// <param name="smtpServerAlias"></param>
        /// <param name="emailTemplateId"></param>
        /// <returns></returns>
        public static Message CreateAddEmailToConfirmMessage(string serverId, string messageId, int groupAlias,
            Email email, int smtpServerAlias, int emailTemplateId)
        {
            // The body is built inside the document that holds the message envelope. Every node
            // appended below must be created from that same document.
            var document = Message.CreateMessageElement(serverId, messageId, AddEmailToConfirmTag);
            // OwnerDocument is used both to create child nodes and, at the end, to produce the
            // full message text.
            var xmlDocument = document.OwnerDocument;

            // Create group alias node
            var node = xmlDocument.CreateElement("GroupAlias");
            // The fields are written in this order: group alias, the e-mail's own fields, the SMTP
            // server alias, then the template id. The reader matches by name, so the order matters
            // to readers of the text, not to the parser.
            node.InnerText = groupAlias.ToString();
            document.AppendChild(node);

            // Create Email node
            node = email.SerializeObject(xmlDocument, false);
            // The serialized e-mail is flattened. Its children are copied straight under the body
            // rather than kept under one wrapper, which is why the reader deserializes the e-mail
            // from the body element itself.
            if (node != null)
                foreach (XmlElement element in node)
                    document.AppendChild(element.CloneNode(true));

            // create smtp server alias node
            node = xmlDocument.CreateElement("SmtpServerAlias");
            node.InnerText = smtpServerAlias.ToString();
            document.AppendChild(node);

            // create email template id node
            node = xmlDocument.CreateElement(TagLibrary.EmailTemplateIdTag);
            node.InnerText = emailTemplateId.ToString();
            document.AppendChild(node);

            // InnerXml of the whole document is used, so the text includes the envelope from
            // CreateMessageElement and not just the body.
            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        /// <summary>
        /// Creates a new message xml-message string with specified parameters (answer to CreateAddEmailToConfirmMessage)
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageId"></param>
        /// <returns></returns>
        public static Message CreateAddEmailToConfirmAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        public static void GetAddEmailToConfirmData(XmlElement element, out int groupAlias, out Email email,
            out int smtpServerAlias, out int emailTemplateId)
        {
            // Each number stays 0 when its field is missing. If a field appears twice, the later
            // one wins. int.TryParse sets its output to 0 on failure, so a malformed later value
            // also overwrites an earlier good one with 0.
            groupAlias = 0;
            smtpServerAlias = 0;
            emailTemplateId = 0;

            // The e-mail is read from the body itself, matching the flattened layout written by
            // CreateAddEmailToConfirmMessage.
            email = Email.DeSerializeObject(element, false);

            // Children with other names, such as the e-mail's own fields, are passed over here.
            foreach (XmlElement element2 in element)
                if (element2.Name == "GroupAlias")
                    int.TryParse(element2.InnerText, out groupAlias);
                else if (element2.Name == "SmtpServerAlias")
                    int.TryParse(element2.InnerText, out smtpServerAlias);
                else if (element2.Name == TagLibrary.EmailTemplateIdTag)
                    int.TryParse(element2.InnerText, out emailTemplateId);
        }

        /// <summary>
        /// Creates a new message xml-message string with specified parameters 
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageId"></param>
        /// <param name="emailGuid"></param>
        /// <returns></returns>
        public static Message CreateConfirmEmailMessage(string serverId, string messageId, System.Guid emailGuid)
        {
            var element = Message.CreateMessageElement(serverId, messageId, ConfirmEmailTag);
            var xmlDocument = element.OwnerDocument;

            // Create Email guid node
            var node = xmlDocument.CreateElement(TagLibrary.GuidTag);
            // The Guid is written in its default "D" form, which the Guid constructor in
            // GetConfirmEmailData accepts.
            node.InnerText = emailGuid.ToString();
            element.AppendChild(node);

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        public static Message CreateConfirmEmailAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        public static void GetConfirmEmailData(XmlElement element, out System.Guid emailGuid)
        {
            // A missing Guid field leaves Guid.Empty.
            emailGuid = System.Guid.Empty;

            // Unlike the int fields elsewhere, a Guid field with unreadable text throws
            // FormatException rather than falling back to a default.
            foreach (XmlElement element2 in element)
                if (element2.Name == TagLibrary.GuidTag)
                    emailGuid = new System.Guid(element2.InnerText);
        }

        /// <summary>
        /// Creates a new message xml-message string with specified parameters
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageId"></param>
        /// <param name="groupAlias"></param>
        /// <param name="email"></param>
        /// <returns></returns>
        public static Message CreateAddEmailToGroupByAliasMessage(string serverId, string messageId, int groupAlias,
            Email email)
        {
            // This uses the same flattened layout as the confirm message: group alias first, then
            // the e-mail's fields copied directly under the body.
            var document = Message.CreateMessageElement(serverId, messageId, AddEmailToGroupByAliasTag);
            var xmlDocument = document.OwnerDocument;

            // Create group alias node
            var node = xmlDocument.CreateElement("GroupAlias");
            node.InnerText = groupAlias.ToString();
            document.AppendChild(node);

            // Create Email node
            node = email.SerializeObject(xmlDocument, false);
            // Clone before appending so the source node's child list is not changed during
            // enumeration.
            foreach (XmlElement element in node)
                document.AppendChild(element.CloneNode(true));

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        /// <summary>
        /// Creates a new message xml-message string with specified parameters (answer to CreateAddEmailToGroupByAliasMessage)
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageId"></param>
        /// <returns></returns>
        public static Message CreateAddEmailToGroupByAliasAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// This is the reader for the flattened layout. The alias stays 0 if missing or unparsable.
        /// </summary>
        public static void GetAddEmailToGroupByAliasData(XmlElement element, out int alias, out Email email)
        {
            alias = 0;
            email = Email.DeSerializeObject(element, false);

            foreach (XmlElement element2 in element)
                if (element2.Name == "GroupAlias")
                    int.TryParse(element2.InnerText, out alias);
        }

        /// <summary>
        /// Creates a new message xml-message string with specified parameters
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageId"></param>
        /// <param name="email"></param>
        /// <returns></returns>
        public static Message CreateAddEmailToGroupMessage(string serverId, string messageId, Email email)
        {
            // Unlike the alias-based message, the e-mail here is kept whole under its own element.
            // It is not flattened.
            var element = Message.CreateMessageElement(serverId, messageId, AddEmailToGroupTag);
            var xmlDocument = element.OwnerDocument;

            // Create Email node
            if(!(email is null))
            {
                // true requests the complete serialization, as opposed to the reduced form used
                // for the flattened messages.
                var node = email.SerializeObject(xmlDocument, true);
                if (node != null)
                    element.AppendChild(node);
            }
            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        /// <summary>
        /// Creates a new message xml-message string with specified parameters (answer to CreateAddEmailToGroupMessage)
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageId"></param>
        /// <param name="email"></param>
        /// <returns></returns>
        public static Message CreateAddEmailToGroupAnswer(string serverId, string messageId, Email email)
        {
            // The answer carries the same tag as the request, with the one e-mail in the standard
            // list answer.
            return CreateGetEmailsAnswer(serverId, messageId, AddEmailToGroupTag,
                new List<Email>{ email });
        }

        public static void GetAddEmailToGroupData(XmlElement element, out Email email)
        {
            email = null;

            // Only children named "E-mail" count. If several are present, the last one wins.
            foreach (var childElement in element.Cast<XmlElement>().Where(childElement => childElement.Name == "E-mail"))
            {
                email = Email.DeSerializeObject(childElement);
            }
        }

        /// <summary>
        /// Creates a new message xml-message string with specified parameters
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageId"></param>
        /// <param name="groupId"></param>
        /// <param name="emailList"></param>
        /// <returns></returns>
        public static Message CreateAddEmailListToGroupMessage(string serverId, string messageId, int groupId, List<Email> emailList)
        {
            // The group id comes before the e-mails. The reader matches by name, so both fields
            // can appear in any order.
            var element = Message.CreateMessageElement(serverId, messageId, AddEmailListToGroupTag);
            var xmlDocument = element.OwnerDocument;

            // create the node
            var node = xmlDocument.CreateElement("GroupId");
            node.InnerText = groupId.ToString();
            element.AppendChild(node);

            // A null list sends the group id alone, and the reader then returns an empty list.
            if (emailList != null)
                foreach (var email in emailList)
                {
                    node = email.SerializeObject(xmlDocument, true);
                    // E-mails that serialize to null are left out, so the list received can be
                    // shorter than the one sent.
                    if (node != null)
                        element.AppendChild(node);
                }

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        /// <summary>
        /// Creates a new message xml-message string with specified parameters (answer to CreateAddEmailListToGroupMessage)
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageId"></param>
        /// <param name="emailList"></param>
        /// <returns></returns>
        public static Message CreateAddEmailListToGroupAnswer(string serverId, string messageId, List<Email> emailList)
        {
            return CreateGetEmailsAnswer(serverId, messageId, AddEmailListToGroupTag, emailList);
        }

        /// <summary>
        /// Retrieves Email data from email-command-Xml
        /// </summary>
        /// <param name="element"></param>
        /// <param name="groupId"></param>
        /// <param name="emailList"></param>
        public static void GetAddEmailListToGroupData(XmlElement element, out int groupId, out List<Email> emailList)
        {
            // The group id stays 0 if missing or unparsable. The list is never null, even when the
            // body has no e-mails.
            groupId = 0;
            emailList = new List<Email>();

            foreach (XmlElement element2 in element)
                switch (element2.Name)
                {
                    case "GroupId":
                        int.TryParse(element2.InnerText, out groupId);
                        break;

                    case "E-mail":
                        var email = Email.DeSerializeObject(element2);
                        // E-mails that fail to deserialize are dropped instead of being added as
                        // null.
                        if (email != null)
                            emailList.Add(email);
                        break;
                }
        }

        /// <summary>
        /// Creates a new message xml-message string with specified parameters
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageId"></param>
        /// <param name="msSiteId"></param>
        /// <param name="emailAddress"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        public static Message CreateAddEmailToSiteMessage(string serverId, string messageId, int msSiteId,
            string emailAddress, string description)
        {
            // The site add message carries plain text fields, not a serialized Email object.
            var document = Message.CreateMessageElement(serverId, messageId, AddEmailToSiteTag);
            var xmlDocument = document.OwnerDocument;

            // Create site id node
            var node = xmlDocument.CreateElement("MSSiteId");
            node.InnerText = msSiteId.ToString();
            document.AppendChild(node);

            node = xmlDocument.CreateElement("EmailAddress");
            node.InnerText = emailAddress;
            document.AppendChild(node);

            node = xmlDocument.CreateElement("Description");
            node.InnerText = description;
            document.AppendChild(node);

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        /// <summary>
        /// Creates a new message xml-message string with specified parameters (answer to CreateAddEmailToSiteMessage)
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageId"></param>
        /// <returns></returns>
        public static Message CreateAddEmailToSiteAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// Retrieves Email data from email-command-Xml
        /// </summary>
        /// <param name="element"></param>
        /// <param name="msSiteId"></param>
        /// <param name="emailAddress"></param>
        /// <param name="description"></param>
        public static void GetAddEmailToSiteData(XmlElement element, out int msSiteId, out string emailAddress,
            out string description)
        {
            // Missing text fields come back as empty strings here. The delete-by-group readers use
            // null instead.
            emailAddress = "";
            description = "";
            msSiteId = 0;

            foreach (XmlElement element2 in element)
            {
                // The checks are independent ifs, so each child is tested against every name. A
                // repeated field keeps its last value.
                if (element2.Name == "MSSiteId")
                    int.TryParse(element2.InnerText, out msSiteId);
                if (element2.Name == "EmailAddress")
                    emailAddress = element2.InnerText;
                if (element2.Name == "Description")
                    description = element2.InnerText;
            }
        }

        /// <summary>
        /// Creates a new message xml-message string with specified parameters
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageId"></param>
        /// <param name="groupAliases"></param>
        /// <param name="emailAddress"></param>
        /// <returns></returns>
        public static Message CreateDeleteEmailByGroupAliasAndEmailAddressMessage(string serverId, string messageId,
            List<int> groupAliases, string emailAddress)
        {
            var element = Message.CreateMessageElement(serverId, messageId, DeleteEmailByGroupAliasesAndEmailAddressTag);
            var xmlDocument = element.OwnerDocument;

            // <GroupAliasList>
            XmlElement groupAliasElement;
            // The list wrapper is left out entirely when there are no aliases. The reader then
            // returns an empty list, the same as for an empty wrapper.
            if (groupAliases != null && groupAliases.Count > 0)
            {
                groupAliasElement = xmlDocument.CreateElement(TagLibrary.GroupAliasListTag);
                element.AppendChild(groupAliasElement);

                // <GroupAlias>
                foreach (var groupAlias in groupAliases)
                {
                    XmlElement node = xmlDocument.CreateElement("GroupAlias");
                    node.InnerText = groupAlias.ToString();
                    groupAliasElement.AppendChild(node);
                }
            }

            // <EmailAddress>
            groupAliasElement = xmlDocument.CreateElement("EmailAddress");
            groupAliasElement.InnerText = emailAddress;
            element.AppendChild(groupAliasElement);

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        /// <summary>
        /// Creates a new message xml-message string with specified parameters (answer to CreateDeleteEmailByGroupAliasAndEmailAddressMessage)
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageId"></param>
        /// <returns></returns>
        public static Message CreateDeleteEmailByGroupIdAndEmailAddressAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// Retrieves GroupAlias and EmailAdress data from DeleteEmailByGroupAliasesAndEmailAddress-Xml
        /// </summary>
        /// <param name="bodyElement"></param>
        /// <param name="groupAliasList"></param>
        /// <param name="emailAddress"></param>
        public static void GetDeleteEmailByGroupIdAndEmailAddressData(XmlElement bodyElement,
            out List<int> groupAliasList,
            out string emailAddress)
        {
            // The list is never null. The address is null when no EmailAddress field is present.
            groupAliasList = new List<int>();
            emailAddress = null;

            foreach (XmlElement childElement1 in bodyElement)
            {
                if (childElement1.Name == TagLibrary.GroupAliasListTag)
                    foreach (XmlElement childElement2 in childElement1)
                    {
                        int temp;
                        if (int.TryParse(childElement2.InnerText, out temp))
                            groupAliasList.Add(temp);
                    }

                if (childElement1.Name == "EmailAddress")
                    emailAddress = childElement1.InnerText;
            }
        }

        /// <summary>
        /// Creates a new message xml-message string with specified parameters
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageId"></param>
        /// <param name="groupIds"></param>
        /// <param name="emailAddress"></param>
        /// <returns></returns>
        public static Message CreateDeleteEmailByGroupIdsAndEmailAddressMessage(string serverId, string messageId,
            List<int> groupIds, string emailAddress)
        {
            var element = Message.CreateMessageElement(serverId, messageId,
                DeleteEmailByGroupIdsAndEmailAddressTag);
            var xmlDocument = element.OwnerDocument;

            // <GroupIdList>
            XmlElement groupIdElement;
            // This follows the same rule as the alias variant: no GroupIdList wrapper when the
            // list is null or empty.
            if (groupIds != null && groupIds.Count > 0)
            {
                groupIdElement = xmlDocument.CreateElement(TagLibrary.GroupIdListTag);
                element.AppendChild(groupIdElement);

                // <GroupId>
                foreach (var groupId in groupIds)
                {
                    XmlElement node = xmlDocument.CreateElement("GroupId");
                    node.InnerText = groupId.ToString();
                    groupIdElement.AppendChild(node);
                }
            }

            // <EmailAddress>
            groupIdElement = xmlDocument.CreateElement("EmailAddress");
            groupIdElement.InnerText = emailAddress;
            element.AppendChild(groupIdElement);

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        /// <summary>
        /// Retrieves GroupId and EmailAdress data from CreateDeleteEmailByGroupIdsAndEmailAddressMessage-Xml
        /// </summary>
        /// <param name="bodyElement"></param>
        /// <param name="groupIdList"></param>
        /// <param name="emailAddress"></param>
        public static void GetDeleteEmailByGroupIdsAndEmailAddressData(XmlElement bodyElement,
            out List<int> groupIdList,
            out string emailAddress)
        {
            // The list is never null. The address is null when absent.
            groupIdList = new List<int>();
            emailAddress = null;

            foreach (XmlElement element2 in bodyElement)
            {
                if (element2.Name == TagLibrary.GroupIdListTag)
                    foreach (XmlElement element3 in element2)
                    {
                        int temp;
                        if (int.TryParse(element3.InnerText, out temp))
                            groupIdList.Add(temp);
                    }

                if (element2.Name == "EmailAddress")
                    emailAddress = element2.InnerText;
            }
        }

        /// <summary>
        /// Creates a new message xml-message string with specified parameters
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageId"></param>
        /// <param name="msSiteId"></param>
        /// <param name="emailAddress"></param>
        /// <returns></returns>
        public static Message CreateDeleteEmailFromSiteMessage(string serverId, string messageId, int msSiteId,
            string emailAddress)
        {
            var document = Message.CreateMessageElement(serverId, messageId, DeleteEmailFromSiteTag);
            var xmlDocument = document.OwnerDocument;

            // Create msSiteId node
            var node = xmlDocument.CreateElement("MSSiteId");
            node.InnerText = msSiteId.ToString();
            document.AppendChild(node);

            // Create E-mail adress node
            node = xmlDocument.CreateElement("EmailAddress");
            node.InnerText = emailAddress;
            document.AppendChild(node);

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        /// <summary>
        /// Creates a new message xml-message string with specified parameters (answer to CreateDeleteEmailFromSiteMessage)
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageId"></param>
        /// <returns></returns>
        public static Message CreateDeleteEmailFromSiteAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// The site id stays 0 and the address stays empty when their fields are absent.
        /// </summary>
        public static void GetDeleteEmailFromSiteData(XmlElement element, out int msSiteId,
            out string emailAddress)
        {
            msSiteId = 0;
            emailAddress = "";

            foreach (XmlElement element2 in element)
            {
                if (element2.Name == "MSSiteId")
                    int.TryParse(element2.InnerText, out msSiteId);
                if (element2.Name == "EmailAddress")
                    emailAddress = element2.InnerText;
            }
        }

        /// <summary>
        /// Creates a new message xml-message string with specified parameters
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageId"></param>
        /// <param name="msSiteId"></param>
        /// <returns></returns>
        public static Message CreateGetEmailsFromSiteMessage(string serverId, string messageId, int msSiteId)
        {
            var document = Message.CreateMessageElement(serverId, messageId, GetEmailsFromSiteTag);
            var xmlDocument = document.OwnerDocument;

            var node = xmlDocument.CreateElement("MSSiteId");
            node.InnerText = msSiteId.ToString();
            document.AppendChild(node);

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        /// <summary>
        /// Creates a new message xml-message string with specified parameters (answer to CreateGetEmailsFromSiteMessage)
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageId"></param>
        /// <param name="emailList"></param>
        /// <param name="complete"></param>
        /// <returns></returns>
        public static Message CreateGetEmailsFromSiteAnswer(string serverId, string messageId,
            IList<Email> emailList, bool complete)
        {
            // The answer reuses the request tag. The OK status is added before any e-mails, so the
            // status always comes first in the body.
            var element = Message.CreateMessageElement(serverId, messageId, GetEmailsFromSiteTag);
            var xmlDocument = element.OwnerDocument;

            StandardAnswerMessage.AddErrorInfo(element, AnswerResult.Ok, null);

            if (emailList != null)
                foreach (var email in emailList)
                {
                    // The caller chooses between full and reduced serialization through complete.
                    // The other list answers always send full data.
                    var emailNode = email.SerializeObject(xmlDocument, complete);
                    if (emailNode != null)
                        element.AppendChild(emailNode);
                }

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        /// <summary>
        /// Retrieves the site id from email-command-Xml
        /// </summary>
        /// <param name="element"></param>
        /// <param name="msSiteId"></param>
        public static void GetGetEmailsFromSiteData(XmlElement element, out int msSiteId)
        {
            // The site id stays 0 if the field is missing or unparsable.
            msSiteId = 0;

            foreach (XmlElement element2 in element)
                if (element2.Name == "MSSiteId")
                    int.TryParse(element2.InnerText, out msSiteId);
        }

        /// <summary>
        /// Creates a new message xml-message string with specified parameters
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageId"></param>
        /// <param name="groupIdList"></param>
        /// <param name="startIndex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static Message CreateGetEmailListByGroupIdListMessage(string serverId, string messageId, List<int> groupIdList, int? startIndex, int? count)
        {
            var element = Message.CreateMessageElement(serverId, messageId, GetEmailListByGroupIdListTag);
            var xmlDocument = element.OwnerDocument;

            // Group ids are appended directly under the body with no wrapper element, unlike the
            // delete messages' GroupIdList.
            if (groupIdList != null)
                foreach (var groupId in groupIdList)
                {
                    var node = xmlDocument.CreateElement("GroupId");
                    node.InnerText = groupId.ToString();
                    element.AppendChild(node);
                }

            // Paging fields are written only when given. Example: startIndex 20 with count null
            // sends StartIndex 20 and no Count field.
            if (startIndex.HasValue)
            {
                var node = xmlDocument.CreateElement(TagLibrary.StartIndexTag);
                // On a nullable int with a value, ToString gives the plain number, for example
                // "20".
                node.InnerText = startIndex.ToString();
                element.AppendChild(node);
            }

            if (count.HasValue)
            {
                var node = xmlDocument.CreateElement(TagLibrary.CountTag);
                node.InnerText = count.ToString();
                element.AppendChild(node);
            }

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        /// <summary>
        /// Creates a new message xml-message string with specified parameters (answer to CreateGetEmailListByGroupIdListMessage)
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageId"></param>
        /// <param name="emailList"></param>
        /// <returns></returns>
        public static Message CreateGetEmailListByGroupIdListAnswer(string serverId, string messageId, IList<Email> emailList)
        {
            return CreateGetEmailsAnswer(serverId, messageId, GetEmailListByGroupIdListTag, emailList);
        }

        /// <summary>
        /// Retrieves Email list data from email-command-Xml
        /// </summary>
        /// <param name="element"></param>
        /// <param name="groupIdList"></param>
        /// <param name="startIndex"></param>
        /// <param name="count"></param>
        public static void GetGetEmailListByGroupIdListData(XmlElement element, out List<int> groupIdList, out int? startIndex, out int? count)
        {

            // Missing or unparsable paging fields stay null rather than 0, so the receiver can
            // tell "not given" from zero.
            groupIdList = new List<int>();
            startIndex = null;
            count = null;

            foreach (XmlElement childElement in element)
            {
                int temp;

                // Group ids that do not parse are skipped. Repeated StartIndex or Count fields
                // keep the last parsable value.
                if (childElement.Name == "GroupId")
                    if (int.TryParse(childElement.InnerText, out temp))
                        groupIdList.Add(temp);

                if (childElement.Name == TagLibrary.StartIndexTag)
                    if (int.TryParse(childElement.InnerText, out temp))
                        startIndex = temp;

                if (childElement.Name == TagLibrary.CountTag)
                    if (int.TryParse(childElement.InnerText, out temp))
                        count = temp;
            }
        }

        /// <summary>
        /// Creates a new message xml-message string with specified parameters
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageId"></param>
        /// <param name="emailIdList"></param>
        /// <returns></returns>
        public static Message CreateGetEmailListMessage(string serverId, string messageId, List<int> emailIdList)
        {
            var document = Message.CreateMessageElement(serverId, messageId, GetEmailListTag);
            var xmlDocument = document.OwnerDocument;

            // The EmailList wrapper is always written, even for a null or empty id list. Ids go
            // inside it as Id elements.
            var node = xmlDocument.CreateElement("EmailList");
            document.AppendChild(node);

            if (emailIdList != null)
                foreach (var emailId in emailIdList)
                {
                    //create the id node
                    var currentNode = xmlDocument.CreateElement("Id");
                    currentNode.InnerText = emailId.ToString();
                    node.AppendChild(currentNode);
                }

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        /// <summary>
        /// Creates a new message xml-message string with specified parameters (answer to CreateGetEmailListMessage)
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageId"></param>
        /// <param name="emailList"></param>
        /// <returns></returns>
        public static Message CreateGetEmailListAnswer(string serverId, string messageId, IList<Email> emailList)
        {
            return CreateGetEmailsAnswer(serverId, messageId, GetEmailListTag, emailList);
        }

        /// <summary>
        /// Retrieves Email list data from email-command-Xml
        /// </summary>
        /// <param name="element"></param>
        /// <param name="emailIdList"></param>
        public static void GetGetEmailListData(XmlElement element, out List<int> emailIdList)
        {
            emailIdList = new List<int>();

            // The loop variable is an Id grandchild found inside an EmailList child. Ids outside
            // EmailList are ignored.
            foreach (var idElement in from XmlElement childElement in element where childElement.Name == "EmailList" from XmlElement 
                         grandChildElement in childElement where grandChildElement.Name == "Id" select grandChildElement)
            {
                // Ids that are not integers are skipped.
                if (int.TryParse(idElement.InnerText, out var temp))
                {
                    emailIdList.Add(temp);
                }
            }
        }

        /// <summary>
        /// Creates a new message xml-message string with specified parameters
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageId"></param>
        /// <param name="emailIdList"></param>
        /// <returns></returns>
        public static Message CreateDeleteEmailsMessage(string serverId, string messageId, List<int> emailIdList)
        {
            var element = Message.CreateMessageElement(serverId, messageId, DeleteEmailsTag);
            var xmlDocument = element.OwnerDocument;

            // Here each "E-mail" element holds just an integer id, not a serialized Email object
            // as in the add and list messages.
            if (emailIdList != null)
                foreach (var emailId in emailIdList)
                {
                    //create the email node
                    var node = xmlDocument.CreateElement("E-mail");
                    node.InnerText = emailId.ToString();
                    element.AppendChild(node);
                }

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        /// <summary>
        /// Creates a new message xml-message string with specified parameters (answer to CreateDeleteEmailsMessage)
        /// </summary>
        /// <param name="serverId"></param>
        /// <param name="messageId"></param>
        /// <returns></returns>
        public static Message CreateDeleteEmailsAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// Retrieves Email list data from email-command-Xml
        /// </summary>
        /// <param name="element"></param>
        /// <param name="emailIdList"></param>
        public static void GetDeleteEmailsData(XmlElement element, out List<int> emailIdList)
        {
            emailIdList = new List<int>();

            foreach (XmlElement element2 in element)
                if (element2.Name == "E-mail")
                {
                    int.TryParse(element2.InnerText, out var temp);
                    emailIdList.Add(temp);
                }
        }

        public static Message CreateUpdateEmailMessage(string serverId, string messageId, Email email)
        {
            // The public overload fixes the tag to UpdateEmail. The private overload takes the tag
            // as a parameter.
            return CreateUpdateEmailMessage(serverId, messageId, UpdateEmailTag, email);
        }

        public static Message CreateUpdateEmailAnswer(string serverId, string messageId, Email email)
        {
            var list = new List<Email>();
            // A null e-mail gives an OK answer with no e-mail nodes, instead of a list holding
            // null.
            if (email != null)
                list.Add(email);
            return CreateGetEmailsAnswer(serverId, messageId, UpdateEmailTag, list);
        }

        public static void GetUpdateEmailData(XmlElement element, out Email email)
        {
            email = null;
            // Every child is deserialized whatever its name, and the last one overwrites any
            // earlier result.
            foreach (XmlElement element2 in element) email = Email.DeSerializeObject(element2);
        }

        public static Message CreateGetEmailAnswer(string serverId, string messageId, List<Email> emailList)
        {
            return CreateGetEmailsAnswer(serverId, messageId, GetEmailTag, emailList);
        }

        public static Message CreateCreateEmailAnswer(string serverId, string messageId, List<Email> emailList)
        {
            return CreateGetEmailsAnswer(serverId, messageId, CreateEmailTag, emailList);
        }

        /// <summary>
        /// This is shared by the update message. The e-mail is kept whole under its own element
        /// with complete serialization.
        /// </summary>
        private static Message CreateUpdateEmailMessage(string serverId, string messageId, string messageName,
            Email email)
        {
            var document = Message.CreateMessageElement(serverId, messageId, messageName);
            var xmlDocument = document.OwnerDocument;

            // Create Email node
            var node = email.SerializeObject(xmlDocument, true);
            if (node != null)
                document.AppendChild(node);

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        /// <summary>
        /// complete defaults to true, so every list answer built here sends full e-mail data unless
        /// told otherwise.
        /// </summary>
        private static Message CreateGetEmailsAnswer(string serverId, string messageId, string messageName,
            IEnumerable<Email> emailList,
            bool complete = true)
        {
            var element = Message.CreateMessageElement(serverId, messageId, messageName);
            var xmlDocument = element.OwnerDocument;

            // The OK status goes in before the e-mails. Readers of every answer built here can
            // expect the status first.
            StandardAnswerMessage.AddErrorInfo(element, AnswerResult.Ok, null);

            if (emailList != null)
                foreach (var email in emailList.Select(email => email.SerializeObject(xmlDocument, complete)).Where(element2 => element2 != null))
                {
                    element.AppendChild(email);
                }

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        #endregion
    }
}
