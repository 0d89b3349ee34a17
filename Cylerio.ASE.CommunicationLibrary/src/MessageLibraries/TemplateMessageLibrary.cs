using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Cylerio.ASE.DataModel.Communication;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
{
    /// <summary>
    /// Contains the names of the template messages.
    /// </summary>
    public class TemplateMessageLibrary
    {
        #region Constants

        public const string CreateTemplateTag = "CreateTemplate";
        public const string DeleteTemplatesTag = "DeleteTemplates";
        public const string UpdateTemplateTag = "UpdateTemplate";
        public const string GetTemplatesTag = "GetTemplates";
        /// <summary>
        /// The tag value ends in "Tag", unlike most constants here, so the element on the wire is
        /// literally named "GetAvailableTemplatesTag"; renaming it breaks peers that match on this
        /// string.
        /// </summary>
        public const string GetAvailableTemplatesTag = "GetAvailableTemplatesTag";
        /// <summary>
        /// As above, the element name includes the "Tag" suffix and the uppercase "ASE"; senders
        /// and receivers must use the identical string.
        /// </summary>
        public const string GetTemplatesByAseServersTag = "GetTemplatesByASEServersTag";
        public const string TemplateListChangedTag = "TemplateListChanged";

        #endregion

        #region Methods: Create

        /// <summary>
        /// Builds a CreateTemplate request holding one serialized template. If the template
        /// serializes to null, the message is sent with an empty CreateTemplate element.
        /// </summary>
        public static Message CreateCreateTemplateMessage(string serverId, string messageId, Template template)
        {
            /* An example message
             * <XML ServerId="Publisher" MessageId="5">
             *   <CreateTemplate>
             *     <Template Name="The name of the template" Width="400" Height="400">
             *       <RootArea Name="root">
             *         <Area Left="10" Top="10" Width="360" Height="360" Name="title"/>
             *       </RootArea>
             *     </Template>
             *   </CreateTemplate>
             * </XML>
             */

            // Create the main xml elements.
            XmlElement createTemplateElement = Message.CreateMessageElement(serverId, messageId, CreateTemplateTag);
            XmlDocument messageElement = createTemplateElement.OwnerDocument;

            // Add a child.
            XmlElement child = template.SerializeObject(messageElement);
            if (child != null)
                createTemplateElement.AppendChild(child);

            // InnerXml of the owner document is the whole message, with the XML root that
            // CreateMessageElement made.
            return new Message(serverId, messageId, messageElement.InnerXml);
        }

        /// <summary>
        /// Answer to CreateTemplate: standard error info followed by the id the server assigned to
        /// the new template.
        /// </summary>
        public static Message CreateCreateTemplateAnswer(string serverId, string messageId, int templateId)
        {
            /* An example message
             * <XML ServerId="Publisher" MessageId="5">
             *   <CreateTemplate>
             *     <Error Number="0"/>
             *     <Id>5</Id>
             *   </CreateTemplate>
             * </XML>
             */

            XmlElement createTemplateElement = Message.CreateMessageElement(serverId, messageId, CreateTemplateTag);
            XmlDocument messageElement = createTemplateElement.OwnerDocument;
            // Error info is added before the Id element, so it is the first child, as in the
            // example.
            StandardAnswerMessage.AddErrorInfo(createTemplateElement);

            // Add the template id.
            XmlElement idElement = messageElement.CreateElement("Id");
            idElement.InnerText = templateId.ToString();
            createTemplateElement.AppendChild(idElement);

            return new Message(serverId, messageId, messageElement.InnerXml);
        }

        /// <summary>
        /// Reads every child element of the CreateTemplate element as a template. Children that
        /// deserialize to null are dropped, so the list may be shorter than the number of children,
        /// or empty.
        /// </summary>
        public static void GetCreateTemplatesData(XmlElement element, out List<Template> templates)
        {
            templates = element.Cast<XmlElement>().Select(Template.DeSerializeObject).Where(template => template != null).ToList();
        }

        #endregion

        #region Methods: Delete

        /// <summary>
        /// A null or empty id list gives a DeleteTemplates element with no children.
        /// </summary>
        public static Message CreateDeleteTemplatesMessage(string serverId, string messageId, IList<int> idList)
        {
            /* An example message
             * <XML ServerId="Publisher" MessageId="5">
             *   <DeleteTemplates>
             *     <Id>1</Id>
             *     <Id>2</Id>
             *     <Id>3</Id>
             *     <Id>4</Id>
             *   </DeleteTemplates>
             * </XML>
             */

            // Create the main xml elements.
            XmlElement deleteTemplatesElement = Message.CreateMessageElement(serverId, messageId, DeleteTemplatesTag);
            XmlDocument messageElement = deleteTemplatesElement.OwnerDocument;

            // Add ids.
            if (idList != null && idList.Count > 0)
            {
                foreach (int id in idList)
                {
                    XmlElement idElement = messageElement.CreateElement("Id");
                    idElement.InnerText = id.ToString();
                    deleteTemplatesElement.AppendChild(idElement);
                }
            }

            return new Message(serverId, messageId, messageElement.InnerXml);
        }

        public static Message CreateDeleteTemplatesAnswer(string serverId, string messageId)
        {
            // This is a standard answer message. Use it.
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// Only children named "Id" are read; any other children are ignored.
        /// </summary>
        public static void GetDeleteTemplatesData(XmlElement element, out IList<int> idList)
        {
            idList = new List<int>();

            foreach (XmlElement child in element)
            {
                if (child.Name == "Id")
                {
                    int id;
                    // The TryParse result is ignored: an Id that is not a valid integer is added
                    // as 0, not skipped. For example, "<Id>abc</Id>" yields id 0.
                    int.TryParse(child.InnerText, out id);
                    idList.Add(id);
                }
            }
        }

        #endregion

        #region Methods: Update

        public static Message CreateUpdateTemplateMessage(string serverId, string messageId, Template template)
        {
            /* An example message
             * <XML ServerId="Publisher" MessageId="5">
             *   <UpdateTemplate>
             *     <Template Name="The name of the template" Width="400" Height="400">
             *       <RootArea Name="root">
             *         <Area Left="10" Top="10" Width="360" Height="360" Name="title"/>
             *       </RootArea>
             *     </Template>
             *   </UpdateTemplate>
             * </XML>
             */

            // Create the main xml elements.
            XmlElement updateTemplateElement = Message.CreateMessageElement(serverId, messageId, UpdateTemplateTag);
            XmlDocument messageElement = updateTemplateElement.OwnerDocument;

            // Add a child.
            XmlElement child = template.SerializeObject(messageElement);
            if (child != null)
                updateTemplateElement.AppendChild(child);

            return new Message(serverId, messageId, messageElement.InnerXml);
        }

        public static Message CreateUpdateTemplateAnswer(string serverId, string messageId)
        {
            // This is a standard answer message. Use it.
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// Parsed the same way as GetCreateTemplatesData: every child is a template candidate and
        /// null results are dropped.
        /// </summary>
        public static void GetUpdateTemplatesData(XmlElement element, out List<Template> templates)
        {
            templates = element.Cast<XmlElement>().Select(Template.DeSerializeObject).Where(template => template != null).ToList();
        }

        #endregion

        #region Methods: Get

        public static Message CreateGetTemplatesMessage(string serverId, string messageId, IList<int> idList)
        {
            /* An example message
             * <XML ServerId="Publisher" MessageId="5">
             *   <GetTemplates>
             *     <Id>1</Id>
             *     <Id>2</Id>
             *   </GetTemplates>
             * </XML>
             */

            return CreateGetMessage(serverId, messageId, idList, GetTemplatesTag);
        }

        public static Message CreateGetTemplatesAnswer(string serverId, string messageId, List<Template> list)
        {
            /* An example message
             * <XML ServerId="Publisher" MessageId="5">
             *   <GetTemplates>
             *     <Error Number="0"/>
             *     <Template Name="The name of the template" Width="400" Height="400">
             *       <RootArea Name="root">
             *         <Area Left="10" Top="10" Width="360" Height="360" Name="title"/>
             *       </RootArea>
             *     </Template>
             *   </GetTemplates>
             * </XML>
             */

            return CreateGetAnswer(serverId, messageId, list, GetTemplatesTag);
        }

        public static void GetGetTemplatesData(XmlElement element, out IList<int> idList)
        {
            GetGetData(element, out idList);
        }

        #endregion

        /// <summary>
        /// The ids in this request are server-name ids, not template ids. They are encoded the same
        /// way as GetTemplates ids.
        /// </summary>
        public static Message CreateGetAvailableTemplatesMessage(string serverId, string messageId, IList<int> serverNameIdList)
        {
            /* An example message
             * <XML ServerId="Publisher" MessageId="5">
             *   <GetAvailableTemplatesTag>
             *     <Id>1</Id>
             *     <Id>2</Id>
             *   </GetAvailableTemplatesTag>
             * </XML>
             */

            return CreateGetMessage(serverId, messageId, serverNameIdList, GetAvailableTemplatesTag);
        }

        public static Message CreateGetAvailableTemplatesAnswer(string serverId, string messageId, List<Template> list)
        {
            /* An example message
             * <XML ServerId="Publisher" MessageId="5">
             *   <GetAvailableTemplatesTag>
             *     <Error Number="0"/>
             *     <Template Name="The name of the template" Width="400" Height="400">
             *       <RootArea Name="root">
             *         <Area Left="10" Top="10" Width="360" Height="360" Name="title"/>
             *       </RootArea>
             *     </Template>
             *   </GetAvailableTemplatesTag>
             * </XML>
             */

            return CreateGetAnswer(serverId, messageId, list, GetAvailableTemplatesTag);
        }

        public static void GetGetAvailableTemplatesData(XmlElement element, out IList<int> serverNameIdList)
        {
            GetGetData(element, out serverNameIdList);
        }

        public static Message CreateGetTemplatesByAseServersMessage(string serverId, string messageId, IList<int> serverNameIdList)
        {
            /* An example message
             * <XML ServerId="Publisher" MessageId="5">
             *   <GetTemplatesByASEServersTag>
             *     <Id>1</Id>
             *     <Id>2</Id>
             *   </GetTemplatesByASEServersTag>
             * </XML>
             */

            return CreateGetMessage(serverId, messageId, serverNameIdList, GetTemplatesByAseServersTag);
        }

        public static Message CreateGetTemplatesByAseServersAnswer(string serverId, string messageId, List<Template> list)
        {
            /* An example message
             * <XML ServerId="Publisher" MessageId="5">
             *   <GetTemplatesByASEServersTag>
             *     <Error Number="0"/>
             *     <Template Name="The name of the template" Width="400" Height="400">
             *       <RootArea Name="root">
             *         <Area Left="10" Top="10" Width="360" Height="360" Name="title"/>
             *       </RootArea>
             *     </Template>
             *   </GetTemplatesByASEServersTag>
             * </XML>
             */

            return CreateGetAnswer(serverId, messageId, list, GetTemplatesByAseServersTag);
        }

        public static void GetGetTemplatesByAseServersData(XmlElement element, out IList<int> serverNameIdList)
        {
            GetGetData(element, out serverNameIdList);
        }

        #region Methods: TemplateListChanged

        /// <summary>
        /// The type picks the wrapper element: ItemAdded gives Added, ItemChanged gives Changed,
        /// ItemDeleted gives Removed, and Reset gives Reset.
        /// </summary>
        public static Message CreateTemplateListChangedMessage(string serverId, string messageId, List<Template> templateList, ListChangedType type)
        {
            /* An example message
             * <XML ServerId="Publisher" MessageId="5">
             *   <TemplateListChanged>
             *     <Added>
             *       <Template Name="The name of the template" Width="400" Height="400" isVisible="true">
             *         <RootArea Name="root" isVisible="true">
             *           <Area Left="10" Top="10" Width="360" Height="360" Name="title" isVisible="true"/>
             *         </RootArea>
             *       </Template>
             *     </Added>
             *   </TemplateListChanged>
             * </XML>
             */

            XmlElement templateListChangedElement = Message.CreateMessageElement(serverId, messageId, TemplateListChangedTag);
            XmlDocument messageElement = templateListChangedElement.OwnerDocument;
            XmlElement listChangedElement = null;

            // Any other ListChangedType (for example ItemMoved) creates no wrapper. The message
            // then goes out with an empty TemplateListChanged element and the templates are not
            // included.
            switch (type)
            {
                case ListChangedType.ItemAdded:
                    listChangedElement = messageElement.CreateElement("Added");
                    break;
                case ListChangedType.ItemChanged:
                    listChangedElement = messageElement.CreateElement("Changed");
                    break;
                case ListChangedType.ItemDeleted:
                    listChangedElement = messageElement.CreateElement("Removed");
                    break;
                case ListChangedType.Reset:
                    listChangedElement = messageElement.CreateElement("Reset");
                    break;
            }

            // Templates are only added inside the wrapper, never directly under
            // TemplateListChanged, because the reader expects them one level down.
            if (listChangedElement != null)
            {
                templateListChangedElement.AppendChild(listChangedElement);

                if (templateList != null)
                {
                    foreach (Template template in templateList)
                    {
                        if (template != null)
                        {
                            XmlElement child = template.SerializeObject(messageElement);
                            if (child != null)
                                listChangedElement.AppendChild(child);
                        }
                    }
                }
            }

            return new Message(serverId, messageId, messageElement.InnerXml);
        }

        public static Message CreateTemplateListChangedAnswer(string serverId, string messageId)
        {
            // This is a standard answer message. Use it.
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// Reads the wrapper elements under TemplateListChanged. If there is no wrapper, type stays
        /// Reset and the list stays empty.
        /// </summary>
        public static void GetTemplateListChangedData(XmlElement element, out List<Template> templates, out ListChangedType type)
        {
            templates = new List<Template>();
            type = ListChangedType.Reset;
            // With several wrappers, templates from all of them are combined, and type is taken
            // from the last wrapper with a known name.
            foreach (XmlElement templatesElement in element)
            {
                // Templates are collected before the wrapper name is checked, so templates under
                // an unknown wrapper are still returned.
                templates.AddRange(templatesElement.Cast<XmlElement>().Select(Template.DeSerializeObject).Where(template => template != null));

                if (templatesElement.Name == "Added")
                {
                    type = ListChangedType.ItemAdded;
                }
                else if (templatesElement.Name == "Removed")
                {
                    type = ListChangedType.ItemDeleted;
                }
                else if (templatesElement.Name == "Changed")
                {
                    type = ListChangedType.ItemChanged;
                }
                else if (templatesElement.Name == "Reset")
                {
                    type = ListChangedType.Reset;
                }
                else
                {
                    Logger.LogInformation("Unknown list changed type encountered: " + templatesElement.Name, "TemplateMessageLibrary", "GetTemplateListChangedData");
                }
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Shared builder for the Get requests: one Id element per entry under the element named
        /// messageName. A null or empty list gives an empty request.
        /// </summary>
        static Message CreateGetMessage(string serverId, string messageId, ICollection<int> list, string messageName)
        {
            /* An example message
             * <XML ServerId="Publisher" MessageId="5">
             *   <MessageName>
             *     <Id>1</Id>
             *     <Id>2</Id>
             *   </MessageName>
             * </XML>
             */

            // Create the main xml elements.
            XmlElement createSimpleElementsElement = Message.CreateMessageElement(serverId, messageId, messageName);
            XmlDocument messageElement = createSimpleElementsElement.OwnerDocument;

            // Add ids.
            if (list != null && list.Count > 0)
            {
                foreach (int id in list)
                {
                    XmlElement idElement = messageElement.CreateElement("Id");
                    idElement.InnerText = id.ToString();
                    createSimpleElementsElement.AppendChild(idElement);
                }
            }

            return new Message(serverId, messageId, messageElement.InnerXml);
        }

        /// <summary>
        /// Shared builder for the Get answers: standard error info first, then one serialized
        /// template per entry. Templates that serialize to null are left out.
        /// </summary>
        static Message CreateGetAnswer(string serverId, string messageId, ICollection<Template> list, string messageName)
        {
            /*An example answer
             * <XML ServerId="Publisher" MessageId="21">
             *   <MessageName>
             *     <Error Number="0"/>
             *        <Template Name="The name of the template" Width="400" Height="400">
             *          <RootArea Name="root">
             *            <Area Left="10" Top="10" Width="360" Height="360" Name="title"/>
             *          </RootArea>
             *        </Template>
             *   </MessageName>
             * </XML>
             */

            XmlElement getSimpleElementsAnswerElement = Message.CreateMessageElement(serverId, messageId, messageName);
            XmlDocument messageElement = getSimpleElementsAnswerElement.OwnerDocument;

            // Add error info.
            StandardAnswerMessage.AddErrorInfo(getSimpleElementsAnswerElement);

            // Add templates.
            if (list != null && list.Count > 0)
            {
                foreach (Template template in list)
                {
                    // A null entry in the list is not checked here, so it would throw.
                    XmlElement child = template.SerializeObject(messageElement);
                    if (child != null)
                        getSimpleElementsAnswerElement.AppendChild(child);
                }
            }

            return new Message(serverId, messageId, messageElement.InnerXml);
        }

        /// <summary>
        /// Same parsing rule as GetDeleteTemplatesData: only "Id" children are read, and text that
        /// cannot be parsed becomes 0.
        /// </summary>
        static void GetGetData(System.Collections.IEnumerable element, out IList<int> list)
        {
            list = new List<int>();

            // Cast<XmlElement> throws InvalidCastException if the element has non-element children
            // such as text or comments.
            foreach (XmlElement child in element.Cast<XmlElement>().Where(child => child.Name == "Id"))
            {
                int id;
                int.TryParse(child.InnerText, out id);
                list.Add(id);
            }
        }

        #endregion
    }
}
