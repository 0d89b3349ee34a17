/*
 * Holds an email template and a subject prefix and moves them to and from XML. SerializeObject
 * writes an element whose name the caller supplies, containing only the fields that are not empty.
 * DeSerializeObject reads them back by remembering the name of the element most recently opened
 * and assigning any text node found under "Template" or "SubjectPrefix".
 */
using System;
using System.Xml;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.DataObject
{
    public class EmailSettings
    {
        public string Template { get; set; }

        public string SubjectPrefix { get; set; }

        public void SerializeObject(XmlWriter writer, string emailSettingsName)
        {
            writer.WriteStartElement(emailSettingsName);
            // Null or empty fields are left out entirely, so reading the XML back leaves those
            // properties untouched rather than set to an empty string.
            if (!String.IsNullOrEmpty(Template))
            {
                writer.WriteElementString("Template", Template);
            }
            if (!String.IsNullOrEmpty(SubjectPrefix))
            {
                writer.WriteElementString("SubjectPrefix", SubjectPrefix);
            }
            writer.WriteEndElement();
        }

        public void DeSerializeObject(XmlReader xmlReader)
        {
            string tagName = null;
            // Reading continues until Read returns false, so every remaining node of the reader is
            // consumed, not just the settings element.
            while (xmlReader.Read())
            {
                try
                {
                    switch (xmlReader.NodeType)
                    {
                        case XmlNodeType.Element:
                            tagName = xmlReader.Name;
                            break;
                        case XmlNodeType.EndElement:
                            // Clearing the name on each closing tag stops text that follows a
                            // closed element from being assigned to the field that element named.
                            tagName = null;
                            break;
                        case XmlNodeType.Text:
                            if (tagName != null)
                            {
                                switch (tagName)
                                {
                                    case "Template":
                                        Template = xmlReader.Value;
                                        break;
                                    case "SubjectPrefix":
                                        SubjectPrefix = xmlReader.Value;
                                        break;
                                }
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one node is logged and the loop moves on to the next node.
                    Logger.LogException(ex);
                }
            }
        }
    }



}
