/*
 * Reads and writes database connection settings kept as child elements of one XML element, each
 * holding its value in a "value" attribute. LoadSettings copies the recognised child elements into
 * an IDatabaseConnectionSettings object. SaveSettings writes the settings back, using GetElement
 * to find each child or create it if it is absent. The database type is stored as its integer
 * value, so a saved type loads back as the same enum value. Both public methods log any exception
 * and return without rethrowing.
 */
using System;
using System.Linq;
using System.Xml;

using Cylerio.CommonLibrary.Logging;

namespace Cylerio.CommonLibrary.Database
{
    public class XmlDatabaseConnectionSettings
    {
        private const string DatabaseNameTag = "databaseName";
        private const string DatabaseTypeTag = "type";
        private const string PasswordTag = "password";
        private const string ServerNameTag = "serverName";
        private const string UserNameTag = "userName";
        /// <summary>
        /// Both LoadSettings and SaveSettings act on this element. SaveSettings changes only the
        /// in-memory owner document and never writes it anywhere.
        /// </summary>
        private readonly XmlElement databaseElement;

        public XmlDatabaseConnectionSettings(XmlElement databaseElement)
        {
            this.databaseElement = databaseElement;
        }

        /// <summary>
        /// A property whose element is missing keeps its previous value. If a name appears twice,
        /// the later element overwrites the earlier one. Names are matched exactly and are
        /// case-sensitive.
        /// </summary>
        public void LoadSettings(IDatabaseConnectionSettings settings)
        {
            try
            {
                // Only child elements are visited; other node types such as comments or text are
                // skipped.
                foreach (XmlElement setting in databaseElement.ChildNodes.OfType<XmlElement>())
                {
                    switch (setting.Name)
                    {
                        case DatabaseTypeTag:
                            // If the attribute is not an integer, for example "abc", TryParse sets
                            // databaseType to 0, so the type becomes whichever DatabaseType has
                            // the value 0.
                            int.TryParse(setting.GetAttribute("value"), out int databaseType);
                            settings.DatabaseType = (DatabaseType)databaseType;
                            break;
                        case ServerNameTag:
                            settings.ServerName = setting.GetAttribute("value");
                            break;
                        case DatabaseNameTag:
                            settings.DatabaseName = setting.GetAttribute("value");
                            break;
                        case UserNameTag:
                            settings.UserName = setting.GetAttribute("value");
                            break;
                        case PasswordTag:
                            settings.Password = setting.GetAttribute("value");
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Settings assigned before the exception keep their new values, so the object may
                // be only partly loaded.
                Logger.LogException(ex);
            }
        }

        public void SaveSettings(IDatabaseConnectionSettings settings)
        {
            try
            {
                var doc = databaseElement.OwnerDocument;

                // Each missing element is created and appended in this order: type, serverName,
                // databaseName, userName, password. On a first save this fixes the order of the
                // children.
                GetElement(doc, databaseElement, DatabaseTypeTag).SetAttribute("value", ((int)settings.DatabaseType).ToString());
                GetElement(doc, databaseElement, ServerNameTag).SetAttribute("value", settings.ServerName);
                GetElement(doc, databaseElement, DatabaseNameTag).SetAttribute("value", settings.DatabaseName);
                GetElement(doc, databaseElement, UserNameTag).SetAttribute("value", settings.UserName);
                GetElement(doc, databaseElement, PasswordTag).SetAttribute("value", settings.Password);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Returns the first matching child if there is one; otherwise it appends a new empty
        /// element with that name. A name without a prefix, used as an XPath, selects only direct
        /// children with that name.
        /// </summary>
        private static XmlElement GetElement(XmlDocument doc, XmlNode parentElement, string elementName)
        {
            XmlElement element;

            if (parentElement == null)
            {
                // With no parent given, the search and any append are made at the document level
                // instead of under an element.
                element = doc.SelectSingleNode(elementName) as XmlElement;
            }
            else
            {
                element = parentElement.SelectSingleNode(elementName) as XmlElement;
            }

            if (element == null)
            {
                element = doc.CreateElement(elementName);

                if (parentElement == null)
                {
                    doc.AppendChild(element);
                }
                else
                {
                    parentElement.AppendChild(element);
                }
            }

            return element;
        }
    }
}
