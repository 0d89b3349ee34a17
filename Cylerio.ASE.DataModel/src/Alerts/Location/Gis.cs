/*
 * Geographic scope of an alert: a list of areas plus an optional IncludeNoGis flag. It converts to
 * and from XML as a "Gis" element holding the optional flag element followed by one Area element
 * per area. External callers build it in two steps, CreateArea and then AddArea.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Cylerio.ASE.CommonLibrary;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Alerts.Location
{
    public class Gis : IGis
    {
        private List<Area> _areaList = new List<Area>();

        public List<Area> AreaList
        {
            get { return _areaList; }
            set { _areaList = value; }
        }

        /// <summary>
        /// Null means the flag is not written at all; Serialize only emits the element when a value
        /// is set.
        /// </summary>
        public bool? IncludeNoGis { get; set; }

        public Gis()
        { }

        public Gis(bool? includeNoGis)
        {
            IncludeNoGis = includeNoGis;
        }


        /// <summary>
        /// Remembers the last element name so that the following text node can be read as the
        /// IncludeNoGis value. XmlConvert.ToBoolean accepts "true", "false", "1" and "0"; other
        /// text throws, is logged, and leaves the flag null. Areas whose deserializer returns null
        /// are not added.
        /// </summary>
        public static Gis Deserialize(XmlReader reader)
        {
            var gis = new Gis();
            string element = null;
            while (reader.Read())
            {
                try
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        element = reader.Name;
                        switch (reader.Name)
                        {
                            case "Area":
                                Area area = Area.Deserialize(reader.ReadSubtree());
                                if (area != null)
                                {
                                    gis.AreaList.Add(area);
                                }
                                break;
                        }
                    }
                    else if (reader.NodeType == XmlNodeType.CDATA || reader.NodeType == XmlNodeType.Text)
                    {
                        if (element == TagLibrary.IncludeNoGisTag)
                        {
                            gis.IncludeNoGis = XmlConvert.ToBoolean(reader.Value);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            }

            return gis;
        }

        public void Serialize(ref XmlWriter writer)
        {
            writer.WriteStartElement("Gis");

            if (IncludeNoGis != null)
            {
                // XmlConvert writes lowercase "true" or "false", which Deserialize reads back.
                writer.WriteElementString(TagLibrary.IncludeNoGisTag, XmlConvert.ToString((bool)IncludeNoGis));
            }

            foreach (Area area in _areaList)
            {
                area.Serialize(ref writer);
            }
            
            writer.WriteEndElement();
        }

        /// <summary>
        /// Creates a detached area from the cleaned description; it is only part of this Gis after
        /// AddArea.
        /// </summary>
        public IArea CreateArea(string description)
        {
            description = Convertor.TrimPhpDotNetUtf8(description);
            return new Area(description);
        }

        /// <summary>
        /// Always returns true. The "as" cast means an IArea that is not an Area is added as a null
        /// entry.
        /// </summary>
        public bool AddArea(IArea area)
        {
            _areaList.Add(area as Area);
            return true;
        }
    }
}
