/*
 * Builds and parses the XML messages that carry DomainEmailSettings objects for create, update,
 * delete and list requests. Create and update requests, and the update answer, all go through one
 * private builder. It writes a request or answer header, serializes each settings object into it
 * and closes the header; only the tag and the header kind differ. Delete and list requests carry
 * bare integer ids and reuse MessageLibraryHelperClass to write and read <Id> elements. Each
 * Get...Data reader walks its XmlReader to the end and logs failures instead of throwing, so one
 * reader can serve only one such call.
 */
using Cylerio.ASE.DataModel.Communication;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.CommonLibrary.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
{
    public class DomainEmailSettingsMessageLibrary
    {
        public const string CreateDomainEmailSettingsTag = "CreateDomainEmailSettings";
        /// <summary>
        /// Sends the list under the CreateDomainEmailSettings tag with a request header; a null
        /// list gives a message with the header only.
        /// </summary>
        public static Message CreateCreateDomainEmailSettingsMessage(string serverId, string messageId, List<DomainEmailSettings> domainEmailSettingsList)
        {
            return CreateUpdate_CreateDomainEmailSettingsMessage_Answer(serverId, messageId, CreateDomainEmailSettingsTag, domainEmailSettingsList);
        }

        /// <summary>
        /// Returns only the last DomainEmailSettings element met, because each match replaces the
        /// earlier object, and null when none is found. The object is given the outer reader itself
        /// rather than a subtree, so how far DeSerializeObject reads decides where the scan
        /// resumes. An exception from one node is logged and the scan goes on; one from Read itself
        /// ends the scan and keeps whatever was already assigned.
        /// </summary>
        public static void GetCreateDomainEmailSettingsData(XmlReader xmlReader, out DomainEmailSettings domainEmailSettings)
        {
            domainEmailSettings = null;
            try
            {
                while (xmlReader.Read())
                {
                    try
                    {
                        if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == nameof(DomainEmailSettings))
                        {
                            domainEmailSettings = new DomainEmailSettings();
                            domainEmailSettings.DeSerializeObject(xmlReader);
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

        public const string DeleteDomainEmailSettingsListTag = "DeleteDomainEmailSettingsList";
        /// <summary>
        /// Writes each id as an &lt;Id&gt; element under the delete tag;
        /// GetDeleteDomainEmailSettingssData reads the same element name back.
        /// </summary>
        public static Message CreateDeleteDomainEmailSettingsListMessage(string serverId, string messageId, List<int> idList)
        {
            return MessageLibraryHelperClass.CreateIntListMessage(serverId, messageId, idList, DeleteDomainEmailSettingsListTag, "Id");
        }

        public static void GetDeleteDomainEmailSettingssData(XmlReader xmlReader, out List<int> idList)
        {
            MessageLibraryHelperClass.GetIntListData(xmlReader, "Id", out idList);
        }

        public const string UpdateDomainEmailSettingsTag = "UpdateDomainEmailSettings";

        /// <summary>
        /// Shared by the create and update builders: isAnswer picks StandardAnswerMessage's answer
        /// header, with no result or error list, instead of the request header. If CreateXmlWriter
        /// returns null, nothing is written and the Message wraps a StringWriter that received no
        /// output.
        /// </summary>
        private static Message CreateUpdate_CreateDomainEmailSettingsMessage_Answer(string serverId, string messageId, string tag, IEnumerable<DomainEmailSettings> domainEmailSettingsList, bool isAnswer = false)
        {
            StringWriter stringWriter = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);
            if (xmlWriter != null)
            {
                if (isAnswer)
                {
                    StandardAnswerMessage.CreateAnswerHeader(serverId, messageId, tag, ref xmlWriter);
                }
                else
                {
                    Message.CreateMessageHeader(serverId, messageId, tag, ref xmlWriter);
                }

                if (domainEmailSettingsList != null)
                {
                    foreach (var domainEmailSettings in domainEmailSettingsList)
                    {
                        domainEmailSettings.SerializeObject(xmlWriter);
                    }
                }

                // The header must be closed before Close, and Close must come before ToString. The
                // writer may still hold buffered output that only reaches the StringWriter when it
                // is flushed.
                Message.CloseMessageHeader(ref xmlWriter);
                xmlWriter.Close();
            }


            return new Message(serverId, messageId, stringWriter.ToString());
        }

        public static Message CreateUpdateDomainEmailSettingsMessage(string serverId, string messageId, List<DomainEmailSettings> domainEmailSettingsList)
        {
            return CreateUpdate_CreateDomainEmailSettingsMessage_Answer(serverId, messageId, UpdateDomainEmailSettingsTag, domainEmailSettingsList);
        }

        /// <summary>
        /// Reuses the update tag but marks the result as an answer, so the reply carries the same
        /// element layout as the request.
        /// </summary>
        public static Message CreateUpdateDomainEmailSettingsAnswer(string serverId, string messageId, List<DomainEmailSettings> domainEmailSettingsList)
        {
            return CreateUpdate_CreateDomainEmailSettingsMessage_Answer(serverId, messageId, UpdateDomainEmailSettingsTag, domainEmailSettingsList, true);
        }

        /// <summary>
        /// Unlike the create reader, collects every DomainEmailSettings element in document order.
        /// Each object is handed ReadSubtree, so it sees only its own element. The list is never
        /// null: it is empty when nothing matched or when Read fails before the first match.
        /// </summary>
        public static void GetUpdateDomainEmailSettingsData(XmlReader xmlReader, out List<DomainEmailSettings> domainEmailSettingsList)
        {
            domainEmailSettingsList = new List<DomainEmailSettings>();
            try
            {
                while (xmlReader.Read())
                {
                    try
                    {
                        if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == nameof(DomainEmailSettings))
                        {
                            var domainEmailSettings = new DomainEmailSettings();
                            domainEmailSettings.DeSerializeObject(xmlReader.ReadSubtree());
                            domainEmailSettingsList.Add(domainEmailSettings);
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

        public const string GetDomainEmailSettingsListTag = "GetDomainEmailSettingsList";
        public const string DomainEmailSettingsIdTag = "DomainEmailSettingsId";
        public static Message CreateGetDomainEmailSettingsListMessage(string serverId, string messageId, List<int> idList)
        {
            return MessageLibraryHelperClass.CreateIntListMessage(serverId, messageId, idList, GetDomainEmailSettingsListTag, "Id");
        }

        /// <summary>
        /// Writes the answer header with the given result and error list ahead of the settings
        /// objects, so errors and items travel in the same reply.
        /// </summary>
        public static Message CreateGetDomainEmailSettingsListAnswer(string serverId, string messageId, AnswerResult answerResult, List<string> errorList, IList<DomainEmailSettings> domainEmailSettingsList)
        {
            StringWriter stringWriter = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);
            if (xmlWriter != null)
            {
                StandardAnswerMessage.CreateAnswerHeader(serverId, messageId, GetDomainEmailSettingsListTag, answerResult, errorList, ref xmlWriter);
                foreach (DomainEmailSettings domainEmailSettings in domainEmailSettingsList)
                {
                    domainEmailSettings.SerializeObject(xmlWriter);
                }

                Message.CloseMessageHeader(ref xmlWriter);
                xmlWriter.Close();
            }


            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// Reads the &lt;Id&gt; values written by CreateGetDomainEmailSettingsListMessage; ids
        /// whose text is not a valid integer are logged and left out.
        /// </summary>
        public static void GetGetDomainEmailSettingsListData(XmlReader reader, out List<int> idList)
        {
            MessageLibraryHelperClass.GetIntListData(reader, "Id", out idList);
        }
    }
}
