/*
 * Represents a single location as an optional Coordinate and reads and writes it as a Point
 * element with Latitude and Longitude attributes, the same attribute layout that Coordinate uses.
 */
using System;
using System.Xml;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Alerts.Location
{
    public class Point
    {
        public Coordinate Coordinate { get; set; }

        public Point()
        {
        }

        public Point(double latitude, double longitude)
        {
            Coordinate = new Coordinate(latitude, longitude);
        }

        public static Point Deserialize(XmlReader reader)
        {
            // Starts from a 0,0 coordinate, so the result has a Coordinate even when the element
            // carries no attributes.
            var point = new Point {Coordinate = new Coordinate()};

            // Any element in the reader may supply the attributes, and later ones overwrite
            // earlier ones; a value that does not parse is logged, and that axis keeps its
            // previous value.
            while (reader.Read())
            {
                try
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.MoveToAttribute("Latitude"))
                        {
                            point.Coordinate.Latitude = reader.ReadContentAsDouble();
                        }
                        if (reader.MoveToAttribute("Longitude"))
                        {
                            point.Coordinate.Longitude = reader.ReadContentAsDouble();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            }
            return point;
        }

        public void Serialize(ref XmlWriter writer)
        {
            writer.WriteStartElement("Point");
            // A point without a coordinate is written as an empty Point element, which Deserialize
            // reads back as 0,0.
            if (Coordinate != null)
            {
                writer.WriteAttributeString("Latitude", XmlConvert.ToString(Coordinate.Latitude));
                writer.WriteAttributeString("Longitude", XmlConvert.ToString(Coordinate.Longitude));
            }
            writer.WriteEndElement();
        }
    }
}
