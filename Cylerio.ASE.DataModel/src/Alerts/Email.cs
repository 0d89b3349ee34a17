/*
 * Carries an e-mail subject and body and moves them to and from XML by hand. Serialize writes an
 * E-mail element with Subject and Body as CDATA, and Deserialize reads those names back. The
 * XmlType attribute sets the type name and namespace used by XmlSerializer.
 */
using System.Xml;
using System.Xml.Serialization;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Alerts
{
    [XmlType(Namespace = "http://www.cylerio.com/schemas/Alerts", TypeName = "AlertsEmail")]
    public class Email
    {
        #region Properties

        public string Subject { get; set; }
        public string Body { get; set; }

        #endregion

        #region Constructor

        public Email(string subject, string body)
        {
            Subject = subject;
            Body = body;
        }

        #endregion

        #region De-Serialization

        /// <summary>
        /// Used by Deserialize, and needed by XmlSerializer, which requires a parameterless
        /// constructor.
        /// </summary>
        public Email()
        {
        }

        /// <summary>
        /// Reads to the end of the reader, remembering the last element name seen. Text or CDATA
        /// under a Subject or Body element sets that property, and all other elements are ignored,
        /// so the E-mail wrapper needs no check. Errors thrown inside the loop body are logged and
        /// reading continues, but an error from Read itself escapes.
        /// </summary>
        public static Email Deserialize(XmlReader reader)
        {
            var returnValue = new Email();
            string currentNode = null;

            while (reader.Read())
            {
                try
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        currentNode = reader.Name;
                    }
                    else if (reader.NodeType == XmlNodeType.CDATA || reader.NodeType == XmlNodeType.Text)
                    {
                        if (currentNode != null)
                        {
                            switch (currentNode)
                            {
                                case "Subject":
                                    returnValue.Subject = reader.Value;
                                    break;
                                case "Body":
                                    returnValue.Body = reader.Value;
                                    break;
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.LogException(ex);
                }
            }
            return returnValue;
        }


        #endregion

        #region Serialization

        public void Serialize(ref XmlWriter writer)
        {
            writer.WriteStartElement("E-mail");

            writer.WriteStartElement("Subject");
            writer.WriteCData(Subject);
            writer.WriteEndElement();

            writer.WriteStartElement("Body");
            writer.WriteCData(Body);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        #endregion Serialization

    }
}
