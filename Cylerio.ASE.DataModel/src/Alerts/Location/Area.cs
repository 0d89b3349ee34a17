/*
 * Describes a geographic area as an optional description plus any mix of a circle, a point and a
 * polygon, and moves it to and from XML. Serialize writes an Area element whose children come from
 * each shape's own Serialize. Deserialize walks the reader and hands each shape's subtree to that
 * shape's Deserialize. An error on a single node is logged and reading goes on, so a partly broken
 * document still yields an Area.
 */
using System;
using Cylerio.CommonLibrary.Logging;
using System.Xml;

namespace Cylerio.ASE.DataModel.Alerts.Location
{
    public class Area : IArea
    {
        private Circle _circle;
        private string _description;

        public Circle Circle
        {
            get { return _circle; }
            set { _circle = value; }
        }

        public Point Point { get; set; }

        public Polygon Polygon { get; set; }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public Area()
        {
        }

        public Area(string description)
        {
            _description = description;
        }

        /// <summary>
        /// The Set and Add methods return true in every case; each Set call replaces the previous
        /// shape of that kind.
        /// </summary>
        public bool SetCircle(double latitude, double longitude, double radius)
        {
            _circle = new Circle(latitude, longitude, radius);
            return true;
        }

        /// <summary>
        /// Creates the polygon on first use and then appends, so points keep the order in which
        /// they are added.
        /// </summary>
        public bool AddPolygonCoordinate(double latitude, double longitude)
        {
            if (Polygon == null)
            {
                Polygon = new Polygon();
            }
            Polygon.Points.Add(new Coordinate(latitude, longitude));
            return true;
        }

        public bool SetPoint(double latitude, double longitude)
        {
            Point = new Point(latitude, longitude);
            return true;
        }

        public static Area Deserialize(XmlReader reader)
        {
            var area = new Area();

            string currentName = null;
            // Reads every node up to the end of the reader, so callers normally pass a subtree
            // positioned on one Area element.
            while (reader.Read())
            {
                try
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        // Remembers the latest element name so that a following text node can be
                        // matched to its element.
                        currentName = reader.Name;
                        switch (reader.Name)
                        {
                            case "Circle":
                                {
                                    // ReadSubtree limits the shape's reader to this element and
                                    // its children; a null result leaves any earlier value in
                                    // place.
                                    var circle = Circle.Deserialize(reader.ReadSubtree());
                                    if (circle != null) area.Circle = circle;
                                    break;
                                }
                            case "Point":
                                {
                                    var point = Point.Deserialize(reader.ReadSubtree());
                                    if (point != null) area.Point = point;
                                    break;
                                }
                            case "Polygon":
                                {
                                    var polygon = Polygon.Deserialize(reader.ReadSubtree());
                                    if (polygon != null) area.Polygon = polygon;
                                    break;
                                }
                        }
                    }
                    else if (reader.NodeType == XmlNodeType.CDATA || reader.NodeType == XmlNodeType.Text)
                    {
                        // Text or CDATA that follows the Description element becomes the
                        // description; text after any other element is ignored.
                        if (currentName == "Description")
                        {
                            area.Description = reader.Value;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            }
            return area;
        }

        public void Serialize(ref XmlWriter writer)
        {
            writer.WriteStartElement("Area");
            // A null or empty description is left out and null shapes are skipped, so an empty
            // Area writes only its start and end tags.
            if (!string.IsNullOrEmpty(_description))
            {
                writer.WriteElementString("Description", _description);
            }
            if (_circle != null)
            {
                _circle.Serialize(ref writer);
            }
            if (Point != null)
            {
                Point.Serialize(ref writer);
            }
            if (Polygon != null)
            {
                Polygon.Serialize(ref writer);
            }
            writer.WriteEndElement();
        }
    }
}
