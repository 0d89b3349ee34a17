using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Cylerio.ASE.DataModel.Communication;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
{
    /// <summary>
    /// Stateless helpers that build and parse the configuration messages and answers. Each Create
    /// method makes its own writer or document, so calls can run in parallel. Builders and parsers
    /// for one message must agree on element names, which is why the tag strings live here as
    /// constants.
    /// </summary>
    public static class ConfigurationMessageLibrary
    {
        public const string GetConfigurationSettingsTag = "GetConfigurationSettings";
        public const string UpdateConfigurationSettingsTag = "UpdateConfigurationSettings";
        public const string GetProxySettingsTag = "GetProxySettings";
        public const string UpdateProxySettingsTag = "UpdateProxySettings";
        public const string ProxySettingsChangedTag = "ProxySettingsChanged";
        public const string GetAuthenticationSettingsTag = "GetAuthenticationSettings";
        public const string UpdateAuthenticationSettingsTag = "UpdateAuthenticationSettings";
        public const string AuthenticationSettingsChangedTag = "AuthenticationSettingsChanged";
        public const string UpdateDatabaseConnectionSettingsTag = "UpdateDatabaseConnectionSettings";
        public const string GetDatabaseConnectionSettingsTag = "GetDatabaseConnectionSettings";
        public const string UpdateGisSettingsTag = "UpdateGisSettings";
        public const string GetGisSettingsTag = "GetGisSettings";
        public const string GetCommunicationLibraryVersionTag = "GetCommunicationLibraryVersion";
        public const string GetAseVersionTag = "GetASEVersion";
        public const string InitializeTag = "Initialize";
        private const string ConfigurationTypeTag = "ConfigurationType";
        private const string ConnectionStringTag = "ConnectionString";
        private const string DatabaseTypeTag = "DatabaseType";
        public const string GetAseStatusesTag = "GetAseStatuses";

        #region Create ...

        /// <summary>
        /// Creates a string that comply with the "Initialize" answer.
        /// </summary>
        /// <param name="answerResult">The answer result to the request.</param>
        /// <param name="errorList">Contains the errors.</param>
        /// <returns>A string that comply with the "Initialize" answer.</returns>
        public static string CreateInitializeAnswer(AnswerResult answerResult, List<string> errorList)
        {
            // Any exception while writing is logged and turns into a null return, so callers must
            // check for null as well as for an empty string.
            try
            {
                StringWriter stringWriter = new StringWriter();
                XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);
                // When no writer can be created, the method returns an empty string, not null.
                // Null is returned only after an exception has been logged.
                if (xmlWriter != null)
                {
                    xmlWriter.WriteStartDocument();
                    xmlWriter.WriteStartElement("XML");

                    // The error information is written before the payload element, so readers meet
                    // the result and errors first, as siblings under the "XML" root.
                    StandardAnswerMessage.AddErrorInfo(ref xmlWriter, answerResult, errorList);

                    // The Initialize element is written empty. It only marks which request this
                    // answer belongs to.
                    xmlWriter.WriteStartElement(InitializeTag);
                    xmlWriter.WriteEndElement();

                    xmlWriter.WriteEndElement();
                    // Close flushes the writer and writes any end tags still open. The
                    // StringWriter is read only after this, otherwise the text could be cut off.
                    xmlWriter.Close();
                }
                // ToString runs after the writer is closed, so it sees all flushed output.
                return stringWriter.ToString();
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                return null;
            }
        }


        /// <summary>
        /// Creates a message that comply with the "GetAseVersion" message.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <returns>A message that comply with the "GetAseVersion" message.</returns>
        public static Message CreateGetAseVersionMessage(string serverId, string messageId)
        {
            StringWriter stringWriter = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);

            // The request has no body, so the header is closed at once.
            Message.CreateMessageHeader(serverId, messageId, GetAseVersionTag, ref xmlWriter);

            Message.CloseMessageHeader(ref xmlWriter);
            // Closing before ToString makes sure the buffered XML reaches the StringWriter.
            xmlWriter.Close();
            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// Creates a message that comply with the "GetAseVersion" answer.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <param name="version">The version of the ASE.</param>
        /// <returns>A message that comply with the "GetAseVersion" answer.</returns>
        public static Message CreateGetAseVersionAnswer(
            string serverId,
            string messageId,
            string version)
        {
            StringWriter stringWriter = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);

            // The result is always Ok with no errors. Failures are not reported through this
            // answer.
            StandardAnswerMessage.CreateAnswerHeader(
                serverId,
                messageId,
                GetAseVersionTag,
                AnswerResult.Ok,
                null,
                ref xmlWriter);

            // A null version leaves out the Version element entirely, so readers must handle its
            // absence.
            if (version != null)
			{
                xmlWriter.WriteElementString("Version", version);
            }
            Message.CloseMessageHeader(ref xmlWriter);
            xmlWriter.Close();
            return new Message(serverId, messageId, stringWriter.ToString());
        }


        /// <summary>
        /// Creates a string that comply with the "GetCommunicationLibraryVersion" answer.
        /// </summary>
        /// <param name="answerResult">The answer result to the request.</param>
        /// <param name="errorList">Contains the errors.</param>
        /// <param name="version">The communication library version.</param>
        /// <returns>A string that comply with the "GetCommunicationLibraryVersion" answer.</returns>
        public static string CreateGetCommunicationLibraryVersionAnswer(AnswerResult answerResult, List<string> errorList, string version)
        {
            try
            {
                StringWriter stringWriter = new StringWriter();
                XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);
                if (xmlWriter != null)
                {
                    xmlWriter.WriteStartDocument();
                    xmlWriter.WriteStartElement("XML");

                    // Errors come before the payload, in the same order as the other string
                    // answers.
                    StandardAnswerMessage.AddErrorInfo(ref xmlWriter, answerResult, errorList);

                    xmlWriter.WriteStartElement(GetCommunicationLibraryVersionTag);
                    // Version is written even when null, in which case XmlWriter emits an empty
                    // Version element rather than skipping it.
                    xmlWriter.WriteElementString("Version", version);
                    xmlWriter.WriteEndElement();

                    xmlWriter.WriteEndElement();
                    xmlWriter.Close();
                }
                return stringWriter.ToString();
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                return null;
            }
        }

        /// <summary>
        /// Creates a string that comply with the "GetDatabaseConnectionSettings" answer.
        /// </summary>
        /// <param name="answerResult">The answer result to the request.</param>
        /// <param name="errorList">Contains the errors.</param>
        /// <param name="connectionString">The database connection string.</param>
        /// <param name="databaseType">The database type.</param>
        /// <returns>A string that comply with the "GetDatabaseConnectionSettings" answer.</returns>
        public static string CreateGetDatabaseConnectionSettingsAnswer(
            AnswerResult answerResult,
            List<string> errorList,
            string connectionString,
            DatabaseType databaseType)
        {
            try
            {
                StringWriter stringWriter = new StringWriter();
                XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);
                if (xmlWriter != null)
                {
                    xmlWriter.WriteStartDocument();
                    xmlWriter.WriteStartElement("XML");

                    StandardAnswerMessage.AddErrorInfo(ref xmlWriter, answerResult, errorList);

                    xmlWriter.WriteStartElement(GetDatabaseConnectionSettingsTag);

                    // A null connection string gives an empty ConnectionString element, not a
                    // missing one.
                    xmlWriter.WriteElementString(ConnectionStringTag, connectionString);
                    // The enum is written through DatabaseTypeConvertor, so the reading side must
                    // convert the text back with the same convertor.
                    xmlWriter.WriteElementString(DatabaseTypeTag, DatabaseTypeConvertor.ToString(databaseType));

                    xmlWriter.WriteEndElement();

                    xmlWriter.WriteEndElement();
                    xmlWriter.Close();
                }
                return stringWriter.ToString();
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                return null;
            }
        }


        /// <summary>
        /// Creates a message that comply with the "GetConfigurationSettings" message.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <param name="configurationType">Specifies the kind of data requested.</param>
        /// <returns>A message that comply with the "GetConfigurationSettings" message.</returns>
        public static Message CreateGetConfigurationSettingsMessage(string serverId, string messageId, ConfigurationType configurationType)
        {
            // CreateMessageElement returns the message element inside a new document. Children are
            // added to it, and the whole document is serialized afterwards.
            XmlElement element = Message.CreateMessageElement(serverId, messageId, GetConfigurationSettingsTag);
            XmlDocument document = element.OwnerDocument;

            XmlElement configurationTypeElement = document.CreateElement(ConfigurationTypeTag);
            // The enum travels as text produced by ConfigurationTypeConvertor. ToEnum on the
            // reading side must accept the same strings.
            configurationTypeElement.InnerText = ConfigurationTypeConvertor.ToString(configurationType);
            element.AppendChild(configurationTypeElement);

            // InnerXml of the owner document is sent, so everything appended to element above is
            // included.
            return new Message(serverId, messageId, document.InnerXml);
        }

        /// <summary>
        /// Creates a message that comply with the "GetConfigurationSettings" answer.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <param name="configurationSettings">The ConfigurationSettings object to be transported.</param>
        /// <returns>A message that comply with the "GetConfigurationSettings" answer.</returns>
        public static Message CreateGetConfigurationSettingsAnswer(string serverId, string messageId, ConfigurationSettings configurationSettings)
        {
            StringWriter stringWriter = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);

            // The answer always reports Ok with no error list.
            StandardAnswerMessage.CreateAnswerHeader(serverId, messageId, GetConfigurationSettingsTag, AnswerResult.Ok, null, ref xmlWriter);

            // A null settings object gives an answer that holds only the header.
            if (configurationSettings != null)
            {
                // The settings write themselves into the open message element. This must happen
                // before CloseMessageHeader ends it.
                configurationSettings.SerializeObject(xmlWriter);
            }

            Message.CloseMessageHeader(ref xmlWriter);
            xmlWriter.Close();
            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// Gets the content in a "GetConfigurationSettings" answer.
        /// </summary>
        /// <param name="xmlReader">The reader to get data from.</param>
        /// <param name="configurationSettings">The configuration type data in the "GetConfigurationSettings" answer.</param>
        public static void GetGetConfigurationSettingsData(XmlReader xmlReader, out ConfigurationSettings configurationSettings)
        {
            // The reader is handed on unchanged, so its position when the call is made decides
            // what DeSerializeObject sees.
            configurationSettings = GetConfigurationSettings(xmlReader);
        }

        private static ConfigurationSettings GetConfigurationSettings(XmlReader xmlReader)
        {
            // Shared by the GetConfigurationSettings answer and the UpdateConfigurationSettings
            // message, which use the same body format.
            return ConfigurationSettings.DeSerializeObject(xmlReader);
        }

        /// <summary>
        /// Gets the content in a "GetConfigurationSettings" message.
        /// </summary>
        /// <param name="xmlReader">The reader to get data from.</param>
        /// <param name="configurationType">Specifies the data requested.</param>
        public static void GetGetConfigurationSettingsData(XmlReader xmlReader, out ConfigurationType configurationType)
        {
            // This default is returned when no ConfigurationType element is present or when every
            // value under it fails to convert.
            configurationType = ConfigurationType.All;
            try
            {
                string tag = null;
                while (xmlReader.Read())
                {
                    // Conversion errors are caught for each node, so a bad value is logged and
                    // skipped without stopping the loop. If the element appears more than once,
                    // the last value that converts wins.
                    try
                    {
                        switch (xmlReader.NodeType)
                        {
                            case XmlNodeType.Element:
                                // tag holds the name of the most recent start element. It is not
                                // cleared at end tags, so it marks which element any following
                                // text belongs to.
                                tag = xmlReader.Name;
                                break;
                            // CDATA is handled the same as plain text, so the value may be sent
                            // either way.
                            case XmlNodeType.Text:
                            case XmlNodeType.CDATA:
                                if (tag == ConfigurationTypeTag)
                                {
                                    configurationType = ConfigurationTypeConvertor.ToEnum(xmlReader.Value);
                                }
                                break;
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger.LogException(exception);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
        }

        /// <summary>
        /// Creates a message that comply with the "UpdateConfigurationSettings" message.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <param name="configurationSettings">The object's settings.</param>
        /// <returns>A message that comply with the "UpdateConfigurationSettings" message.</returns>
        public static Message CreateUpdateConfigurationSettingsMessage(string serverId, string messageId, ConfigurationSettings configurationSettings)
        {
            StringWriter stringWriter = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);
            // The header stays open until CloseMessageHeader, so the settings are written inside
            // the message element.
            Message.CreateMessageHeader(serverId, messageId, UpdateConfigurationSettingsTag, ref xmlWriter);

            // A null settings object sends an update with an empty body.
            if (configurationSettings != null)
            {
                configurationSettings.SerializeObject(xmlWriter);
            }

            Message.CloseMessageHeader(ref xmlWriter);
            xmlWriter.Close();
            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// Creates a message that comply with the "UpdateConfigurationSettings" answer.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <returns>A message that comply with the "UpdateConfigurationSettings" answer.</returns>
        public static Message CreateUpdateConfigurationSettingsAnswer(string serverId, string messageId)
        {
            // Update answers carry no payload, only the standard answer.
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// Gets the content in a "UpdateConfigurationSettings" message.
        /// </summary>
        /// <param name="xmlReader">The reader to get data from.</param>
        /// <param name="configurationSettings">The configuration data in the "UpdateConfigurationSettings" message.</param>
        public static void GetUpdateConfigurationSettingsData(XmlReader xmlReader, out ConfigurationSettings configurationSettings)
        {
            configurationSettings = GetConfigurationSettings(xmlReader);
        }


        /// <summary>
        /// Creates a message that comply with the "GetProxySettings" message.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <returns>A message that comply with the "GetProxySettings" message.</returns>
        public static Message CreateGetProxySettingsMessage(string serverId, string messageId)
        {
            // A request with no body is just the bare message element.
            XmlElement element = Message.CreateMessageElement(serverId, messageId, GetProxySettingsTag);
            XmlDocument document = element.OwnerDocument;
            return new Message(serverId, messageId, document.InnerXml);
        }

        /// <summary>
        /// Creates a message that comply with the "GetProxySettings" answer.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <param name="proxySettings">The proxy settings.</param>
        /// <returns>A message that comply with the "GetProxySettings" answer.</returns>
        public static Message CreateGetProxySettingsAnswer(
            string serverId,
            string messageId,
            ProxySettings proxySettings)
        {
            StringWriter stringWriter = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);
            // This answer is built with the message header rather than an answer header, so it
            // carries no result or error list.
            Message.CreateMessageHeader(serverId, messageId, GetProxySettingsTag, ref xmlWriter);

            // A null proxySettings gives a body without settings.
            if (proxySettings != null)
            {
                proxySettings.SerializeObject(xmlWriter);
            }

            Message.CloseMessageHeader(ref xmlWriter);
            xmlWriter.Close();
            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// Gets the content in a "GetProxySettings" answer.
        /// </summary>
        /// <param name="xmlReader">The reader to get data from.</param>
        /// <param name="proxySettings">The proxy settings.</param>
        public static void GetGetProxySettingsData(XmlReader xmlReader, out ProxySettings proxySettings)
        {
            // Used for the GetProxySettings answer, the UpdateProxySettings message and the
            // ProxySettingsChanged message, which share one body format.
            proxySettings = GetProxySettings(xmlReader);
        }


        /// <summary>
        /// Creates a message that comply with the "UpdateProxySettings" message.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <param name="proxySettings">The proxy settings.</param>
        /// <returns>A message that comply with the "UpdateProxySettings" message.</returns>
        public static Message CreateUpdateProxySettingsMessage(
            string serverId,
            string messageId,
            ProxySettings proxySettings)
        {
            XmlElement element = Message.CreateMessageElement(serverId, messageId, UpdateProxySettingsTag);
            XmlDocument document = element.OwnerDocument;

            // proxySettings must not be null here, because SerializeObject is called on it
            // directly. A null element from it leaves the message body empty.
            XmlElement proxySettingsElement = proxySettings.SerializeObject(document);
            if (proxySettingsElement != null)
            {
                element.AppendChild(proxySettingsElement);
            }

            return new Message(serverId, messageId, document.InnerXml);
        }

        /// <summary>
        /// Creates a message that comply with the "UpdateProxySettings" answer.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <returns>A message that comply with the "UpdateProxySettings" answer.</returns>
        public static Message CreateUpdateProxySettingsAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// Gets the content in a "UpdateProxySettings" message.
        /// </summary>
        /// <param name="xmlReader">The reader to get data from.</param>
        /// <param name="proxySettings">The proxy settings.</param>
        public static void GetUpdateProxySettingsData(XmlReader xmlReader, out ProxySettings proxySettings)
        {
            proxySettings = GetProxySettings(xmlReader);
        }


        /// <summary>
        /// Creates a message that comply with the "ProxySettingsChangedTag" message.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <param name="settings">The proxy settings.</param>
        /// <returns>A message that comply with the "ProxySettingsChangedTag" message.</returns>
        public static Message CreateProxySettingsChangedMessage(string serverId, string messageId, ProxySettings settings)
        {
            XmlElement element = Message.CreateMessageElement(serverId, messageId, ProxySettingsChangedTag);
            XmlDocument document = element.OwnerDocument;

            // settings must not be null. The serialized element is appended without a check.
            XmlElement proxySettingsElement = settings.SerializeObject(document);
            element.AppendChild(proxySettingsElement);

            return new Message(serverId, messageId, document.InnerXml);
        }

        /// <summary>
        /// Creates a message that comply with the "ProxySettingsChangedTag" answer.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <returns>A message that comply with the "ProxySettingsChangedTag" answer.</returns>
        public static Message CreateProxySettingsChangedAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// Gets the content in a "ProxySettingsChangedTag" message.
        /// </summary>
        /// <param name="xmlReader">The reader to get data from.</param>
        /// <param name="proxySettings">The proxy settings.</param>
        public static void GetProxySettingsChangedData(XmlReader xmlReader, out ProxySettings proxySettings)
        {
            proxySettings = GetProxySettings(xmlReader);
        }


        /// <summary>
        /// Creates a message that comply with the "GetAuthenticationSettings" message.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <returns>A message that comply with the "GetAuthenticationSettings" message.</returns>
        public static Message CreateGetAuthenticationSettingsMessage(string serverId, string messageId)
        {
            XmlElement element = Message.CreateMessageElement(serverId, messageId, GetAuthenticationSettingsTag);
            XmlDocument document = element.OwnerDocument;
            return new Message(serverId, messageId, document.InnerXml);
        }

        /// <summary>
        /// Creates a message that comply with the "GetAuthenticationSettings" answer.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <param name="authenticationSettings">The authentication settings (If null only the type is saved).</param>
        /// <returns>A message that comply with the "GetAuthenticationSettings" answer.</returns>
        public static Message CreateGetAuthenticationSettingsAnswer(
            string serverId,
            string messageId,
            AuthenticationSettings authenticationSettings)
        {
            // The answer is built on a message element, without a result field. A null settings
            // object sends only the bare tag.
            XmlElement element = Message.CreateMessageElement(serverId, messageId, GetAuthenticationSettingsTag);
            XmlDocument document = element.OwnerDocument;
            if (authenticationSettings != null)
			{
                XmlElement authenticationSettingsElement = authenticationSettings.SerializeObject(document);
                // A null element from SerializeObject is skipped, so the answer then carries no
                // settings.
                if (authenticationSettingsElement != null)
				{
                    element.AppendChild(authenticationSettingsElement);
                }
            }
            return new Message(serverId, messageId, document.InnerXml);
        }


        /// <summary>
        /// Gets the content in a "GetAuthenticationSettings" message.
        /// </summary>
        /// <param name="element">The element to get data from.</param>
        /// <param name="authenticationSettings">Specifies the data in the message.</param>
        public static void GetGetAuthenticationSettingsData(XmlElement element, out AuthenticationSettings authenticationSettings)
        {
            // The settings element must be the first child of the given element. See
            // GetAuthenticationSettings.
            authenticationSettings = GetAuthenticationSettings(element);
        }


        /// <summary>
        /// Creates a message that comply with the "UpdateAuthenticationSettings" message.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <param name="authenticationSettings">The authentication settings.</param>
        /// <returns>A message that comply with the "UpdateAuthenticationSettings" message.</returns>
        public static Message CreateUpdateAuthenticationSettingsMessage(
            string serverId,
            string messageId,
            AuthenticationSettings authenticationSettings)
        {
            XmlElement element = Message.CreateMessageElement(serverId, messageId, UpdateAuthenticationSettingsTag);
            XmlDocument document = element.OwnerDocument;

            // authenticationSettings must not be null, because SerializeObject is called on it
            // directly.
            XmlElement authenticationSettingsElement = authenticationSettings.SerializeObject(document);
            if (authenticationSettingsElement != null)
            {
                element.AppendChild(authenticationSettingsElement);
            }

            return new Message(serverId, messageId, document.InnerXml);
        }

        /// <summary>
        /// Creates a message that comply with the "UpdateAuthenticationSettings" answer.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <returns>A message that comply with the "UpdateAuthenticationSettings" answer.</returns>
        public static Message CreateUpdateAuthenticationSettingsAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// Gets the content in a "UpdateAuthenticationSettings" message.
        /// </summary>
        /// <param name="element">The element to get data from.</param>
        /// <param name="authenticationSettings">The authentication settings.</param>
        public static void GetUpdateAuthenticationSettingsData(XmlElement element, out AuthenticationSettings authenticationSettings)
        {
            authenticationSettings = GetAuthenticationSettings(element);
        }


        /// <summary>
        /// Creates a message that comply with the "AuthenticationSettingsChangedTag" message.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <param name="settings">The authentication settings.</param>
        /// <returns>A message that comply with the "AuthenticationSettingsChangedTag" message.</returns>
        public static Message CreateAuthenticationSettingsChangedMessage(
            string serverId,
            string messageId,
            AuthenticationSettings settings)
        {
            XmlElement element = Message.CreateMessageElement(serverId, messageId, AuthenticationSettingsChangedTag);
            XmlDocument document = element.OwnerDocument;

            // settings must not be null. The serialized element is appended without a check.
            XmlElement authenticationSettingsElement = settings.SerializeObject(document);
            element.AppendChild(authenticationSettingsElement);

            return new Message(serverId, messageId, document.InnerXml);
        }

        /// <summary>
        /// Creates a message that comply with the "AuthenticationSettingsChangedTag" answer.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <returns>A message that comply with the "AuthenticationSettingsChangedTag" answer.</returns>
        public static Message CreateAuthenticationSettingsChangedAnswer(string serverId, string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// Gets the content in a "AuthenticationSettingsChangedTag" message.
        /// </summary>
        /// <param name="element">The element to get data from.</param>
        /// <param name="authenticationSettings">The authentication settings.</param>
        public static void GetAuthenticationSettingsChangedData(XmlElement element, out AuthenticationSettings authenticationSettings)
        {
            // Same body layout as the Get and Update authentication messages, so the same helper
            // is used.
            authenticationSettings = GetAuthenticationSettings(element);
        }


        /// <summary>
        /// Creates a message that comply with the "GetDatabaseConnectionSettings" message.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <returns>A message that comply with the "GetDatabaseConnectionSettings" message.</returns>
        public static Message CreateGetDatabaseConnectionSettingsMessage(string serverId, string messageId)
        {
            XmlElement element = Message.CreateMessageElement(serverId, messageId, GetDatabaseConnectionSettingsTag);
            XmlDocument document = element.OwnerDocument;
            return new Message(serverId, messageId, document.InnerXml);
        }

        /// <summary>
        /// Creates a message that comply with the "GetDatabaseConnectionSettings" answer.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <param name="databaseConnectionSettings">The database connection settings.</param>
        /// <returns>A message that comply with the "GetDatabaseConnectionSettings" answer.</returns>
        public static Message CreateGetDatabaseConnectionSettingsAnswer(
            string serverId,
            string messageId,
            DatabaseConnectionSettings databaseConnectionSettings)
        {
            StringWriter stringWriter = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);

            // The result is always Ok. Errors are not reported through this overload.
            StandardAnswerMessage.CreateAnswerHeader(serverId, messageId, GetDatabaseConnectionSettingsTag, AnswerResult.Ok, null, ref xmlWriter);

            // A null settings object gives an answer with only the header.
            if (databaseConnectionSettings != null)
            {
                databaseConnectionSettings.SerializeObject(xmlWriter);
            }

            Message.CloseMessageHeader(ref xmlWriter);
            xmlWriter.Close();
            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// Gets the content in a "GetDatabaseConnectionSettings" answer.
        /// </summary>
        /// <param name="xmlReader">The reader to get data from.</param>
        /// <param name="databaseConnectionSettings">The database connection settings data in the "GetDatabaseConnectionSettings" answer.</param>
        public static void GetGetDatabaseConnectionSettingsData(
            XmlReader xmlReader,
            out DatabaseConnectionSettings databaseConnectionSettings)
        {
            // Shared with the UpdateDatabaseConnectionSettings message, which uses the same body.
            databaseConnectionSettings = GetDatabaseConnectionSettings(xmlReader);
        }

        private static DatabaseConnectionSettings GetDatabaseConnectionSettings(XmlReader xmlReader)
        {
            return DatabaseConnectionSettings.DeSerializeObject(xmlReader);
        }


        /// <summary>
        /// Creates a message that comply with the "UpdateDatabaseConnectionSettings" message.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <param name="databaseConnectionSettings">The database connection settings.</param>
        /// <returns>A message that comply with the "UpdateDatabaseConnectionSettings" message.</returns>
        public static Message CreateUpdateDatabaseConnectionSettingsMessage(
            string serverId,
            string messageId,
            DatabaseConnectionSettings databaseConnectionSettings)
        {
            StringWriter stringWriter = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);
            // The header stays open so the settings are written inside the message element.
            Message.CreateMessageHeader(serverId, messageId, UpdateDatabaseConnectionSettingsTag, ref xmlWriter);

            if (databaseConnectionSettings != null)
            {
                databaseConnectionSettings.SerializeObject(xmlWriter);
            }

            Message.CloseMessageHeader(ref xmlWriter);
            xmlWriter.Close();
            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// Creates a message that comply with the "UpdateDatabaseConnectionSettings" answer.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <returns>A message that comply with the "UpdateDatabaseConnectionSettings" answer.</returns>
        public static Message CreateUpdateDatabaseConnectionSettingsAnswer(
            string serverId,
            string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// Gets the content in a "UpdateDatabaseConnectionSettings" message.
        /// </summary>
        /// <param name="xmlReader">The reader to get data from.</param>
        /// <param name="databaseConnectionSettings">The database connection settings data in the "UpdateDatabaseConnectionSettings" answer.</param>
        public static void GetUpdateDatabaseConnectionSettingsData(
            XmlReader xmlReader,
            out DatabaseConnectionSettings databaseConnectionSettings)
        {
            databaseConnectionSettings = GetDatabaseConnectionSettings(xmlReader);
        }


        /// <summary>
        /// Creates a message that comply with the "GetGisSettings" message.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <returns> A message that comply with the "GetGisSettings" message.</returns>
        public static Message CreateGetGisSettingsMessage(string serverId, string messageId)
        {
            XmlElement element = Message.CreateMessageElement(serverId, messageId, GetGisSettingsTag);
            XmlDocument document = element.OwnerDocument;
            return new Message(serverId, messageId, document.InnerXml);
        }

        /// <summary>
        /// Creates a message that comply with the "GetGisSettings" answer.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <param name="gisSettings">The Gis settings (If null only the type is saved).</param>
        /// <returns>A message that comply with the "GetGisSettings" answer.</returns>
        public static Message CreateGetGisSettingsAnswer(
            string serverId,
            string messageId,
            GisSettings gisSettings)
        {
            StringWriter stringWriter = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);

            // The result is always Ok with no error list. A null gisSettings leaves only the
            // header.
            StandardAnswerMessage.CreateAnswerHeader(serverId, messageId, GetGisSettingsTag, AnswerResult.Ok, null, ref xmlWriter);

            if (gisSettings != null)
            {
                gisSettings.SerializeObject(xmlWriter);
            }

            Message.CloseMessageHeader(ref xmlWriter);
            xmlWriter.Close();
            return new Message(serverId, messageId, stringWriter.ToString());
        }


        /// <summary>
        /// Gets the content in a "GetGisSettings" message.
        /// </summary>
        /// <param name="xmlReader">The reader to get data from.</param>
        /// <param name="gisSettings">The Gis settings in the "GetGisSettings" message.</param>
        public static void GetGetGisSettingsData(XmlReader xmlReader, out GisSettings gisSettings)
        {
            // Shared with the UpdateGisSettings message, which uses the same body format.
            gisSettings = GetGisSettings(xmlReader);
        }

        private static GisSettings GetGisSettings(XmlReader xmlReader)
        {
            return GisSettings.DeSerializeObject(xmlReader);
        }


        /// <summary>
        /// Creates a message that comply with the "UpdateGisSettings" message.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <param name="gisSettings">The Gis settings.</param>
        /// <returns>A message that comply with the "UpdateGisSettings" message.</returns>
        public static Message CreateUpdateGisSettingsMessage(
            string serverId,
            string messageId,
            GisSettings gisSettings)
        {
            StringWriter stringWriter = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);
            // The header stays open until CloseMessageHeader, so the GIS settings are written
            // inside it.
            Message.CreateMessageHeader(serverId, messageId, UpdateGisSettingsTag, ref xmlWriter);

            if (gisSettings != null)
            {
                gisSettings.SerializeObject(xmlWriter);
            }

            Message.CloseMessageHeader(ref xmlWriter);
            xmlWriter.Close();
            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// Creates a message that comply with the "UpdateGisSettings" answer.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <returns>A message that comply with the "UpdateGisSettings" answer.</returns>
        public static Message CreateUpdateGisSettingsAnswer(
            string serverId,
            string messageId)
        {
            return Message.CreateStandardAnswer(serverId, messageId);
        }

        /// <summary>
        /// Gets the content in a "UpdateGisSettings" message.
        /// </summary>
        /// <param name="xmlReader">The reader to get data from.</param>
        /// <param name="gisSettings">The Gis settings in the "UpdateGisSettings" message.</param>
        public static void GetUpdateGisSettingsData(XmlReader xmlReader, out GisSettings gisSettings)
        {
            gisSettings = GetGisSettings(xmlReader);
        }

        /// <summary>
        /// Creates a message that comply with the "GetAseStatuses" message.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <returns>A message that comply with the "GetAseStatuses" message.</returns>
        public static Message CreateGetAseStatusesMessage(string serverId, string messageId)
        {
            StringWriter stringWriter = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);
            Message.CreateMessageHeader(serverId, messageId, GetAseStatusesTag, ref xmlWriter);
            // The request has no body, so the header is closed straight after it is opened.
            Message.CloseMessageHeader(ref xmlWriter);
            xmlWriter.Close();

            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// Creates a message that comply with the "GetAseStatuses" answer.
        /// </summary>
        /// <param name="serverId">The sender ID.</param>
        /// <param name="messageId">The message ID.</param>
        /// <param name="answerResult">The result of the operation.</param>
        /// <param name="errorList">The errors which result in a AnswerResult.NOk or AnswerResult.FatalError.</param>
        /// <param name="statuses">The ASE mechanisms statuses.</param>
        /// <returns>A message that comply with the "GetAseStatuses" answer.</returns>
        public static Message CreateGetAseStatusesAnswer(string serverId, string messageId, AnswerResult answerResult, List<string> errorList, string statuses)
        {
            StringWriter stringWriter = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);
            // Unlike the other answers here, the caller's result and error list are passed on, so
            // failures reach the requester.
            StandardAnswerMessage.CreateAnswerHeader(serverId, messageId, GetAseStatusesTag, answerResult, errorList, ref xmlWriter);

            // Null statuses leave the answer without a status body. The reader then returns null.
            if (statuses != null)
            {
                // WriteRaw copies statuses into the output without escaping or checking it. The
                // string must already be a well-formed XML fragment, or the whole answer becomes
                // unreadable. GetGetAseStatusesData reads it back by looking for an "Ase" element,
                // so the fragment should contain one.
                xmlWriter.WriteRaw(statuses);
            }

            Message.CloseMessageHeader(ref xmlWriter);
            xmlWriter.Close();

            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// Gets the ASE statuses data in a "GetAseStatuses" answer.
        /// </summary>
        /// <param name="reader">The reader to get data from.</param>
        /// <param name="aseStatus">The statuses of the ASE mechansims.</param>
        public static void GetGetAseStatusesData(XmlReader reader, out string aseStatus)
        {
            // Stays null when no "Ase" element is found.
            aseStatus = null;
            while (reader.Read())
            {
                // The try is inside the loop, so an exception on one node is logged and reading
                // goes on with the next Read call.
                try
                {
                    // ReadOuterXml returns the whole "Ase" element with its children and moves the
                    // reader past its end tag. If several "Ase" elements occur, the last one read
                    // is kept. If none occurs, the result stays null.
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "Ase")
                    {
                        aseStatus = reader.ReadOuterXml();
                    }
                }
                catch (Exception exception)
                {
                    Logger.LogException(exception);
                }
            }
        }

        #endregion

        /// <summary>
        /// XmlNode is accepted so that any node can be passed. All callers here pass the message
        /// element, whose first child is expected to be the serialized settings.
        /// </summary>
        private static AuthenticationSettings GetAuthenticationSettings(XmlNode element)
        {
            AuthenticationSettings authenticationSettings = null;
            // Only the first child node is used. The cast yields null when that child is not an
            // element, for example whitespace or a comment, and the result then depends on how
            // DeSerializeObject handles null. A null element, or one with no children, returns
            // null.
            if (element != null && element.ChildNodes.Count > 0)
			{
                authenticationSettings = AuthenticationSettings.DeSerializeObject(element.ChildNodes[0] as XmlElement);
            }
            return authenticationSettings;
        }

        /// <summary>
        /// Reads from the reader's current position. The caller must place it where the proxy
        /// settings start.
        /// </summary>
        private static ProxySettings GetProxySettings(XmlReader xmlReader)
        {
            return ProxySettings.DeSerializeObject(xmlReader);
        }
    }
}
