/*
 * Holds one event belonging to an alert, with a numeric id, an alert id, a kind, a free
 * description and a timestamp, and converts it to and from an XmlElement. SerializeObject builds
 * one child element per value, and DeSerializeObject reads them back by element name, so the tag
 * names used in both methods must stay identical for a round trip. Both methods log any exception
 * and return null instead of throwing.
 */
using System;
using System.Xml;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Alerts
{
    public partial class Event :  IEvent
    {
        /// <summary>
        /// Every value except Description is fixed at construction; Description alone can change
        /// later through its setter.
        /// </summary>
        private readonly int _id;
        private readonly string _alertId;
        private readonly string _kind;
        private readonly DateTime _dateTime;
       
        public int Id
        {
            get { return _id; }
        }

        public string AlertId
        {
            get { return _alertId; }
        }

        public string Kind
        {
            get { return _kind; }
        }

        public string Description { get; set; }

        public DateTime DateTime
        {
            get { return _dateTime; }
        }

        /// <summary>
        /// Text gives the same string as Kind, so anything that shows Text shows the kind.
        /// </summary>
        public string Text
        {
            get { return Kind; }
        }

        public Event(int id, string alertId, string kind, string description, DateTime dateTime)
        {
            _id = id;
            _alertId = alertId;
            _kind = kind;
            Description = description;
            _dateTime = dateTime;
        }

        /// <summary>
        /// Stamps the event with the local clock time; SerializeObject converts it to UTC when
        /// writing.
        /// </summary>
        public Event(int id, string alertId, string kind, string description)
            : this(id, alertId, kind, description, DateTime.Now)
        {
        }

        /// <summary>
        /// Creates the element in the given document but does not insert it, so the caller must
        /// append the returned element. On failure the exception is logged and null comes back.
        /// </summary>
        public XmlElement SerializeObject(XmlDocument document)
        {
            try
            {
                var element = document.CreateElement(TagLibrary.EventTag);

                var subElement = document.CreateElement("Id");
                subElement.InnerText = Id.ToString();
                element.AppendChild(subElement);

                subElement = document.CreateElement(TagLibrary.AlertIdTag);
                subElement.InnerText = AlertId;
                element.AppendChild(subElement);

                subElement = document.CreateElement("Kind");
                subElement.InnerText = Kind;
                element.AppendChild(subElement);

                subElement = document.CreateElement("Description");
                subElement.InnerText = Description;
                element.AppendChild(subElement);

                subElement = document.CreateElement(TagLibrary.DateTimeTag);
                // Local times are converted to UTC before formatting, so a local time read back by
                // DeSerializeObject arrives as a UTC value for the same instant.
                subElement.InnerText = XmlConvert.ToString(DateTime, XmlDateTimeSerializationMode.Utc);
                element.AppendChild(subElement);

                return element;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return null;
        }

        public static Event DeSerializeObject(XmlElement element)
        {
            try
            {
                // A null element, or one with another tag name, gives null without logging.
                if (element != null && element.Name == TagLibrary.EventTag)
                {
                    // These defaults stand for any missing child element: id 0, empty strings and
                    // DateTime's default value.
                    var id = 0;
                    var alertId = "";
                    var kind = "";
                    var description = "";
                    var dateTime = default(DateTime);

                    // The loop casts every child node to XmlElement, so a text or comment child
                    // throws and the catch turns that into a logged null. Child order does not
                    // matter, and a repeated tag keeps its last value.
                    foreach (XmlElement e in element)
                    {
                        if (e.Name == "Id")
                        {
                            // A non-numeric id leaves id at 0 rather than failing.
                            int.TryParse(e.InnerText, out id);
                        }

                        if (e.Name == TagLibrary.AlertIdTag)
                        {
                            alertId = e.InnerText;
                        }
                        if (e.Name == "Kind")
                        {
                            kind = e.InnerText;
                        }

                        if (e.Name == "Description")
                        {
                            description = e.InnerText;
                        }

                        if (e.Name == TagLibrary.DateTimeTag)
                        {
                            // A malformed date throws here, and the whole event is logged and
                            // returned as null.
                            dateTime = XmlConvert.ToDateTime(e.InnerText, XmlDateTimeSerializationMode.Utc);
                        }
                    }

                    return new Event(id,alertId, kind, description, dateTime);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }
    }
}
