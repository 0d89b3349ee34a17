/*
 * Adds a group id and an optional user id to the output base values. It takes part in the same XML
 * round trip by appending to the base list of element names and by putting its own cases ahead of
 * the base name switch.
 */
using System.Collections.Generic;
using System.Xml;

namespace Cylerio.ASE.DataModel.DataObject
{
    /// <summary>
    /// Output target that belongs to one group and may belong to a user: e-mail and SMS recipients.
    /// </summary>
    public class OutputBaseObjectExt : OutputBaseObject
    {
        public OutputBaseObjectExt()
        {
        }

        public OutputBaseObjectExt(int id, double? latitude, double? longitude, double? radius, string description,
            string countryCode, string languageCode, int groupId, int? userId, string edpr)
            : base(id, latitude, longitude, radius, description, countryCode, languageCode, edpr)
        {
            GroupId = groupId;
            UserId = userId;
        }

        public int GroupId { get; set; }

        public int? UserId { get; set; }

        /// <summary>
        /// Sets the property that the child element names; other elements are left alone.
        /// </summary>
        public static void ReadXmlOutputBaseObjectExtProperties(XmlElement childElement, OutputBaseObjectExt outputBaseObjectExt)
        {
            // The element's whole inner text is taken as the value, whereas the base reader works
            // on an XmlReader instead of an element.
            outputBaseObjectExt.SetXmlProperty(childElement.Name, childElement.InnerText);
        }

        protected override List<KeyValuePair<string, string>> GetXmlProperties()
        {
            var properties = base.GetXmlProperties();
            properties.Add(new KeyValuePair<string, string>("GroupId", XmlConvert.ToString(GroupId)));
            // GroupId always has text, so it is written even when complete is false; a null UserId
            // gives null text, which the writers skip or write as an empty element.
            properties.Add(new KeyValuePair<string, string>("UserId", UserId.HasValue ? XmlConvert.ToString(UserId.Value) : null));
            return properties;
        }

        protected override void SetXmlProperty(string name, string value)
        {
            switch (name)
            {
                case "GroupId":
                    GroupId = XmlConvert.ToInt32(value);
                    break;
                case "UserId":
                    // Empty text reads back as null, matching how a null UserId is written;
                    // GroupId has no such case and throws on empty text.
                    UserId = string.IsNullOrEmpty(value) ? (int?)null : XmlConvert.ToInt32(value);
                    break;
                default:
                    base.SetXmlProperty(name, value);
                    break;
            }
        }
    }
}
