/*
 * Holds an ordered list of coordinates, writes it as a Polygon element with one Coordinate element
 * per point, and reads it back in the same order.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Alerts.Location
{
    public class Polygon
    {
        /// <summary>
        /// The list instance never changes; callers add points to it through Points.
        /// </summary>
        private readonly List<Coordinate> _points = new List<Coordinate>();

        public List<Coordinate> Points
        {
            get { return _points; }
        }

        public static Polygon Deserialize(XmlReader reader)
        {
            var polygon = new Polygon();

            // Each Coordinate child is handed to Coordinate.Deserialize through ReadSubtree, and
            // other elements are ignored; an error on one node is logged without stopping the
            // loop.
            while (reader.Read())
            {
                try
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.Name)
                        {
                            case "Coordinate":
                                {
                                    Coordinate coordinate = Coordinate.Deserialize(reader.ReadSubtree());
                                    polygon.Points.Add(coordinate);
                                    break;
                                }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            }
            return polygon;
        }

        public void Serialize(ref XmlWriter writer)
        {
            // An empty list gives an empty Polygon element, which reads back as a polygon without
            // points.
            writer.WriteStartElement("Polygon");
            foreach (Coordinate coordinate in Points)
            {
                coordinate.Serialize(ref writer);
            }
            writer.WriteEndElement();
        }
    }
}
