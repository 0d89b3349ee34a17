namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
{
    using System.IO;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    using Cylerio.ASE.CommonLibrary;
    using Cylerio.ASE.DataModel;
    using Cylerio.ASE.DataModel.Communication;

    /// <summary>
    ///     MessageLibrary to support Database messages (export,import,create)
    /// </summary>
    public static class DbMessageLibrary
    {
        /// <summary>
        /// Not a const like the other tags, so this name can be reassigned at run time and both
        /// builder and reader follow the new value.
        /// </summary>
        public static string DbStatusTag = "DbStatus";

        public const string GetDbStatusTag = "GetDbStatus";

        public const string CreateDbTag = "CreateDb";

        public const string ExportDbTag = "ExportDb";

        public const string ImportDbTag = "ImportDb";

        /// <summary>
        ///     Creates a message to request the ase db status.
        /// </summary>
        /// <param name="serverId">The id of the server.</param>
        /// <param name="messageId">The id of the message.</param>
        /// <returns>A message with the request</returns>
        public static Message CreateGetDbStatusMessage(string serverId, string messageId)
        {
            return Message.CreateMessage(serverId, messageId, GetDbStatusTag);
        }

        /// <summary>
        ///     Creates a message with the database status as answer to a GetDbStatusInput
        /// </summary>
        /// <param name="serverId">The id of the server.</param>
        /// <param name="messageId">The id of the message.</param>
        /// <param name="dbStatus">The database status.</param>
        /// <returns>A message with the request</returns>
        public static Message CreateGetDbStatusAnswer(string serverId, string messageId, DbStatus dbStatus, string errorInfo)
        {
            XmlElement element = Message.CreateMessageElement(serverId, messageId, GetDbStatusTag);

            XmlDocument xmlDocument = element.OwnerDocument;

            // The answer always reports success; a failure is only visible through DbStatus and
            // the optional ErrorInfo element appended after it.
            StandardAnswerMessage.AddErrorInfo(element, AnswerResult.Ok, null);

            XmlElement dbStatusElement = xmlDocument.CreateElement(DbStatusTag);
            // Written as the enum member name so the reader can turn it back with Enum.Parse.
            dbStatusElement.InnerText = dbStatus.ToString();
            element.AppendChild(dbStatusElement);

            if (errorInfo != null)
            {
                dbStatusElement = xmlDocument.CreateElement(TagLibrary.ErrorInfoTag);
                dbStatusElement.InnerText = errorInfo;
                element.AppendChild(dbStatusElement);
            }

            return new Message(serverId, messageId, xmlDocument.InnerXml);
        }

        /// <summary>
        ///     Gets the data of the GetDbStatus.
        /// </summary>
        /// <param name="element">The containing element of the db status.</param>
        /// <param name="dbStatus">The db status.</param>
        /// <param name="errorInfo">Info about any errors</param>
        public static void GetGetDbStatusData(XmlElement element, out DbStatus dbStatus, out string errorInfo)
        {
            // NoConnection is what the caller gets when the answer has no DbStatus element.
            dbStatus = DbStatus.NotConnected;
            errorInfo = null;
            foreach (XmlElement child in element)
            {
                if (child.Name == DbStatusTag)
                {
                    // Enum.Parse throws on text that is not a member name or number, so an unknown
                    // status from a peer fails the whole read.
                    dbStatus = (DbStatus)System.Enum.Parse(typeof(CommonLibrary.DbStatus), child.InnerText);
                }

                if (child.Name == TagLibrary.ErrorInfoTag)
                {
                    errorInfo = child.InnerText;
                }
            }
        }

        /// <summary>
        ///     Creates a message to create the ase db
        /// </summary>
        /// <param name="serverId">The id of the server.</param>
        /// <param name="messageId">The id of the message.</param>
        /// <returns>A message with the request</returns>
        public static Message CreateCreateDbMessage(string serverId, string messageId)
        {
            return Message.CreateMessage(serverId, messageId, CreateDbTag);
        }

        /// <summary>
        ///     Creates a message to export the ase db
        /// </summary>
        /// <param name="serverId">The id of the server.</param>
        /// <param name="messageId">The id of the message.</param>
        /// <returns>A message with the request</returns>
        public static Message CreateExportDbMessage(string serverId, string messageId)
        {
            return Message.CreateMessage(serverId, messageId, ExportDbTag);
        }

        /// <summary>
        ///     Creates the answer to an export of the ase db
        /// </summary>
        /// <param name="serverId">The id of the server.</param>
        /// <param name="messageId">The id of the message.</param>
        /// <param name="exportData">The ase db as base64 encoded zip string.</param>
        /// <returns>A message with the answer.</returns>
        public static Message CreateExportDbAnswer(string serverId, string messageId, string exportData)
        {
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            // Registering an empty prefix with an empty namespace stops XmlSerializer from writing
            // its default xsi and xsd declarations on the root.
            namespaces.Add(string.Empty, string.Empty);

            StringWriter stringWriter = new StringWriter();
            using (XmlWriter writer = Message.CreateXmlWriter(stringWriter))
            {
                Database.ExportDatabaseAnswer export = new Database.ExportDatabaseAnswer
                {
                    ServerId = serverId,
                    MessageId = messageId,
                    ExportDb = exportData
                };

                // XmlSerializer builds the whole answer, so the element names come from the
                // attributes on ExportDatabaseAnswer rather than from the tag constants.
                XmlSerializer serializer = new XmlSerializer(typeof(Database.ExportDatabaseAnswer));
                serializer.Serialize(writer, export, namespaces);
                // The writer is closed before the string is read so every buffered character is
                // flushed into stringWriter.
                writer.Close();
            }

            return new Message(serverId, messageId, stringWriter.ToString());
        }

        public static string GetExportDbData(XmlReader xmlReader)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Database.ExportDatabaseAnswer));

            // "as" gives null instead of throwing if another type comes back; in that case null is
            // returned instead of the data.
            var answer = serializer.Deserialize(xmlReader) as Database.ExportDatabaseAnswer;
            return answer?.ExportDb;
        }


        public static Message CreateImportDbMessage(string serverId, string messageId, string data)
        {
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);

            StringWriter stringWriter = new StringWriter();
            using (XmlWriter writer = Message.CreateXmlWriter(stringWriter))
            {
                Database.ImportDatabaseMessage import = new Database.ImportDatabaseMessage
                {
                    ServerId = serverId,
                    MessageId = messageId,
                    ImportDb = data
                };


                // The import payload is a single string field; its size is bounded only by what
                // the message transport accepts.
                XmlSerializer serializer = new XmlSerializer(typeof(Database.ImportDatabaseMessage));
                serializer.Serialize(writer, import, namespaces);
                writer.Close();
            }

            return new Message(serverId, messageId, stringWriter.ToString());

        }

        public static string GetImportDbData(XmlReader xmlReader)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Database.ImportDatabaseMessage));

            var answer = serializer.Deserialize(xmlReader) as Database.ImportDatabaseMessage;
            return answer?.ImportDb;
        }
    }
}
