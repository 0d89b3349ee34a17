using System;
using System.Xml;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.CommonLibrary
{
    /// <summary>
    /// Class providing methods for serializing objects to xml
    /// </summary>
    /// <remarks>The static methods need to be extended when the types for serializing change!</remarks>
    public static class XmlSerializerHelper
    {
        /// <summary>
        /// A null object appends nothing and counts as success. A parent with no owner document
        /// fails. The value is written with ToString(), so numbers follow the current culture.
        /// </summary>
        public static bool SerializeObject(XmlElement parentElement, string name, object serializeObject)
        {
            if (serializeObject == null) return true; // no Serialization
            if (parentElement == null || parentElement.OwnerDocument == null) return false;
            try
            {
                // CreateElement throws for a name that is not a valid XML name. The catch below
                // then logs it and returns false.
                XmlElement element = parentElement.OwnerDocument.CreateElement(name);
                element.InnerText = serializeObject.ToString();
                parentElement.AppendChild(element);
                return true;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return false;
        }

        /// <summary>
        /// Read the id value from an xml element
        /// </summary>
        /// <param name="xmlElement">The xmlelement to be deserialized</param>
        /// <returns>-1 if something went wrong; the id value as int else</returns>
        public static int DeserializeObject(XmlElement xmlElement)
        {
            int returnValue;
            try
            {
                if (!int.TryParse(xmlElement.InnerText, out returnValue))
                {
                    returnValue = -1;
                }
            }
            catch (Exception exception)
            {
                returnValue = -1;
                Logger.LogException(exception);
            }
            return returnValue;
        }
    }
}
