/*
 * Holds the location, description, country, language and Edpr values shared by output targets,
 * together with the Id from IdObject, and moves them to and from XML. GetXmlProperties turns each
 * value into an element name and text. Both write overloads use that list, one for an XmlWriter
 * and one for an XmlDocument element. SetXmlProperty does the reverse for one name at a time and
 * is reached through ReadXmlOutputBaseObjectProperties. Subclasses extend both virtual methods, so
 * one list of names drives writing and one switch drives reading.
 */
using System.Collections.Generic;
using System.Xml;
using Cylerio.ASE.DataModel.Interfaces;

namespace Cylerio.ASE.DataModel.DataObject
{
    /// <summary>
    /// Base of every output target (e-mail and SMS recipients, smartphones, social media accounts):
    /// its position, description, country and language, written to and read from XML under the
    /// property names.
    /// </summary>
    public class OutputBaseObject : IdObject, IOutputBaseObject
    {
        /// <summary>
        /// Leaves every value null so the object can be built empty and then filled through the
        /// setters or SetXmlProperty.
        /// </summary>
        public OutputBaseObject()
        {
        }

        public OutputBaseObject(int id, double? latitude, double? longitude, double? radius, string description,
            string countryCode, string languageCode, string edpr)
            : base(id)
        {
            Latitude = latitude;
            Longitude = longitude;
            Radius = radius;
            Description = description;
            CountryCode = countryCode;
            LanguageCode = languageCode;
            Edpr = edpr;
        }

        public string Description { get; set; }

        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        public double? Radius { get; set; }

        public string CountryCode { get; set; }

        public string LanguageCode { get; set; }

        public string Edpr { get; set; }

        /// <summary>
        /// Although virtual, this body always builds a plain OutputBaseObject; a subclass that does
        /// not override it gets a copy without its own properties.
        /// </summary>
        public virtual OutputBaseObject Clone()
        {
            return new OutputBaseObject(Id, Latitude, Longitude, Radius, Description, CountryCode, LanguageCode, Edpr);
        }

        /// <summary>
        /// The inherited Sync runs first, then the values here are copied one by one; the argument
        /// must not be null.
        /// </summary>
        public void SyncOutputBaseObject(OutputBaseObject outputBaseObject)
        {
            Sync(outputBaseObject);
            Latitude = outputBaseObject.Latitude;
            Longitude = outputBaseObject.Longitude;
            Radius = outputBaseObject.Radius;
            Description = outputBaseObject.Description;
            CountryCode = outputBaseObject.CountryCode;
            LanguageCode = outputBaseObject.LanguageCode;
            Edpr = outputBaseObject.Edpr;
        }

        /// <summary>
        /// Writes the properties as child elements; empty values only when complete is true.
        /// </summary>
        public void WriteXmlOutputBaseObjectProperties(XmlWriter xmlWriter, bool complete)
        {
            foreach (var property in GetXmlProperties())
            {
                // With complete false, a null Latitude writes no element at all; with complete
                // true it writes an empty element, which FromXml reads back as null.
                if (complete || !string.IsNullOrEmpty(property.Value))
                {
                    xmlWriter.WriteElementString(property.Key, property.Value ?? string.Empty);
                }
            }
        }

        public void WriteXmlOutputBaseObjectProperties(XmlElement xmlElement, bool complete)
        {
            foreach (var property in GetXmlProperties())
            {
                if (complete || !string.IsNullOrEmpty(property.Value))
                {
                    // The child is created through the element's OwnerDocument, so the element
                    // must belong to a document.
                    var element = xmlElement.OwnerDocument.CreateElement(property.Key);
                    element.InnerText = property.Value ?? string.Empty;
                    xmlElement.AppendChild(element);
                }
            }
        }

        /// <summary>
        /// Sets the property that nodeName names from the text the reader stands on.
        /// </summary>
        public static void ReadXmlOutputBaseObjectProperties(XmlReader xmlReader, string nodeName, OutputBaseObject outputBaseObject)
        {
            // The reader must stand on the element's text node for Value to hold its content; a
            // name that SetXmlProperty does not know changes nothing.
            outputBaseObject.SetXmlProperty(nodeName, xmlReader.Value);
        }

        protected virtual List<KeyValuePair<string, string>> GetXmlProperties()
        {
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("Id", XmlConvert.ToString(Id)),
                new KeyValuePair<string, string>("Description", Description),
                new KeyValuePair<string, string>("Latitude", ToXml(Latitude)),
                new KeyValuePair<string, string>("Longitude", ToXml(Longitude)),
                new KeyValuePair<string, string>("Radius", ToXml(Radius)),
                new KeyValuePair<string, string>("CountryCode", CountryCode),
                new KeyValuePair<string, string>("LanguageCode", LanguageCode),
                new KeyValuePair<string, string>("Edpr", Edpr)
            };
        }

        /// <summary>
        /// There is no default branch, so unknown names are ignored; a subclass handles its own
        /// names first and passes the rest here.
        /// </summary>
        protected virtual void SetXmlProperty(string name, string value)
        {
            switch (name)
            {
                case "Id":
                    // Unlike the double fields, empty or non-numeric Id text throws here instead
                    // of becoming null.
                    Id = XmlConvert.ToInt32(value);
                    break;
                case "Description":
                    Description = value;
                    break;
                case "Latitude":
                    Latitude = FromXml(value);
                    break;
                case "Longitude":
                    Longitude = FromXml(value);
                    break;
                case "Radius":
                    Radius = FromXml(value);
                    break;
                case "CountryCode":
                    CountryCode = value;
                    break;
                case "LanguageCode":
                    LanguageCode = value;
                    break;
                case "Edpr":
                    Edpr = value;
                    break;
            }
        }

        private static string ToXml(double? value)
        {
            // Null keeps a missing value apart from 0, so the writers can skip it.
            return value.HasValue ? XmlConvert.ToString(value.Value) : null;
        }

        private static double? FromXml(string value)
        {
            // Empty text reads as null, while text such as "abc" throws a FormatException.
            return string.IsNullOrEmpty(value) ? (double?)null : XmlConvert.ToDouble(value);
        }
    }
}
