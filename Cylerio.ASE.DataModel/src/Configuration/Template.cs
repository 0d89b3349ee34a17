/*
 * Describes a template: a numeric Id and Identifier, a path, a kind, country and language codes,
 * and the ids of the servers it applies to. SerializeObject builds a Template element through an
 * XmlDocument. DeSerializeObject rebuilds a template from such an element by matching child names.
 * The Xml attributes on the properties apply only when XmlSerializer is used, and the two
 * hand-written methods ignore them.
 */
namespace Cylerio.ASE.DataModel.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.Xml.Serialization;

    using Cylerio.CommonLibrary.Logging;

    public class Template
    {
        private TemplateType _kind;

        private IList<int> _aseServers = new List<int>();

        public Template()
        {
        }

        /// <summary>
        /// A null server list is replaced by a new empty one, so AseServers is not null after this
        /// constructor.
        /// </summary>
        public Template(int id, int identifier, string path, TemplateType kind, string countryCode, string languageCode, IList<int> aseServers = null)
        {
            _kind = kind;
            Id = id;
            Identifier = identifier;
            Path = path;
            CountryCode = countryCode;
            LanguageCode = languageCode;
            _aseServers = aseServers ?? new List<int>();
        }

        /// <summary>
        /// Skipped by XmlSerializer, which writes Identifier as "id"; SerializeObject, by contrast,
        /// writes both Id and Identifier.
        /// </summary>
        [XmlIgnore]
        public int Id
        {
            get; set;
        }

        [XmlElement(ElementName="id")]
        public int Identifier
        {
            get; set;
        }

        [XmlElement(ElementName="path")]
        public string Path
        {
            get; set;
        }

        public string CountryCode
        {
            get; set;
        }

        public string LanguageCode
        {
            get; set;
        }
        
        [XmlIgnore]
        public TemplateType Kind
        {
            get { return _kind; }
            set { _kind = value; }
        }

        /// <summary>
        /// The getter's "G" format gives the enum member name, or the number for an undefined
        /// value. The setter parses names without regard to case and throws on a name that is not
        /// defined.
        /// </summary>
        [XmlIgnore]
        public string KindString
        {
            get { return _kind.ToString("G"); }
            set { _kind = (TemplateType)Enum.Parse(typeof(TemplateType), value, true); }
        }
        
        [XmlIgnore]
        public IList<int> AseServers
        {
            get { return _aseServers; }
            set { _aseServers = value; }
        }

        /// <summary>
        /// Writes the children in the order Id, Identifier, Path, Kind, ASEServers, CountryCode,
        /// LanguageCode, with each server id as an Id attribute on an ASEServer element. The
        /// element is created but not appended to the document; the caller does that. On failure
        /// the exception is logged and null is returned.
        /// </summary>
        public XmlElement SerializeObject(XmlDocument document)
        {
            try
            {
                XmlElement rootElement = document.CreateElement("Template");
                
                XmlElement xmlElementId = document.CreateElement("Id");
                xmlElementId.InnerText = Id.ToString();
                rootElement.AppendChild(xmlElementId);

                xmlElementId = document.CreateElement("Identifier");
                xmlElementId.InnerText = Identifier.ToString();
                rootElement.AppendChild(xmlElementId);

                xmlElementId = document.CreateElement("Path");
                xmlElementId.InnerText = Path;
                rootElement.AppendChild(xmlElementId);

                xmlElementId = document.CreateElement("Kind");
                xmlElementId.InnerText = KindString;
                rootElement.AppendChild(xmlElementId);

                XmlElement xmlElementASEServers = document.CreateElement("ASEServers");
                rootElement.AppendChild(xmlElementASEServers);
                foreach (int aseServerId in AseServers)
                {
                    XmlElement xmlASEServerId = document.CreateElement("ASEServer");
                    XmlAttribute idAttribute = document.CreateAttribute("Id");
                    idAttribute.Value = aseServerId.ToString();
                    xmlASEServerId.Attributes.Append(idAttribute);
                    xmlElementASEServers.AppendChild(xmlASEServerId);
                }

                xmlElementId = document.CreateElement("CountryCode");
                xmlElementId.InnerText = CountryCode;
                rootElement.AppendChild(xmlElementId);

                xmlElementId = document.CreateElement("LanguageCode");
                xmlElementId.InnerText = LanguageCode;
                rootElement.AppendChild(xmlElementId);
                
                return rootElement;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// Returns null when the element is missing or is not named Template. Children with unknown
        /// names are ignored, and missing children keep the defaults set just below.
        /// </summary>
        public static Template DeSerializeObject(XmlElement element)
        {
            if (element == null || element.Name != "Template")
            {
                return null;
            }

            int id = 0;
            int identifier = 0;
            string path = "";
            string kind = "";
            List<int> aseServers = new List<int>();
            string countryCode = "";
            string languageCode = "";

            foreach (XmlElement xmlChild in element)
            {
                var xmlName = xmlChild.Name;

                switch (xmlName)
                {
                    case "Id":
                        try
                        {
                            // int.Parse throws on text that is not a number; the catch logs it and
                            // the id stays 0.
                            id = int.Parse(xmlChild.InnerText);
                        }
                        catch (Exception ex)
                        {
                            Logger.LogException(ex);
                        }
                        break;

                    case "Identifier":
                        try
                        {
                            identifier = int.Parse(xmlChild.InnerText);
                        }
                        catch (Exception ex)
                        {
                            Logger.LogException(ex);
                        }
                        break;

                    case "Path":
                        path = xmlChild.InnerText;
                        break;

                    case "Kind":
                        kind = xmlChild.InnerText;
                        break;
                    
                    case "ASEServers":
                        // Starts a new list, so if more than one ASEServers element is present,
                        // the last one wins.
                        aseServers = new List<int>();
                        foreach (var innerChild in xmlChild.Cast<XmlElement>().Where(innerChild => innerChild.Name == "ASEServer" && innerChild.HasAttribute("Id")))
                        {
                            int aseId;
                            // Ids that do not parse are skipped without logging, unlike Id and
                            // Identifier.
                            if (int.TryParse(innerChild.GetAttribute("Id"), out aseId))
                            {
                                aseServers.Add(aseId);
                            }
                        }
                        break;

                    case "CountryCode":
                        countryCode = xmlChild.InnerText;
                        break;

                    case "LanguageCode":
                        languageCode = xmlChild.InnerText;
                        break;
                }
            }
            // Parses Kind case-sensitively, unlike the KindString setter. A parse failure,
            // including a missing Kind left as an empty string, is not caught here and reaches the
            // caller.
            var templateKind = (TemplateType)Enum.Parse(typeof(TemplateType), kind);

            return new Template(id, identifier, path, templateKind, countryCode, languageCode, aseServers);
        }

        public override string ToString()
        {
            // Joins the kind name and the Identifier with no separator. Identifier 7 with Path
            // a.xml gives the kind name, then 7 - a.xml.
            return KindString + Identifier + " - " + Path;
        }
    }
}
