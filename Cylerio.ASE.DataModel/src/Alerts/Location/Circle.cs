/*
 * A circle given by latitude, longitude and radius that converts to and from XML as a single
 * "Circle" element with those three values as attributes. XmlConvert keeps the numbers
 * culture-independent, so 50.85 is written as "50.85".
 */
using System;
using System.Xml;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Alerts.Location
{
    public class Circle
    {
        private double _latitude;
        private double _longitude;
        private double _radius;

        public double Latitude
        {
            get { return this._latitude; }
            set { this._latitude = value; }
        }

        public double Longitude
        {
            get { return this._longitude; }
            set { this._longitude = value; }
        }

        public double Radius
        {
            get { return this._radius; }
            set { this._radius = value; }
        }

        
        public Circle()
        { }

        
        public Circle(double latitude, double longitude, double radius)
        {
            this._latitude = latitude;
            this._longitude = longitude;
            this._radius = radius;
        }


        /// <summary>
        /// Checks the three attributes on every element it reads, so if several elements carry
        /// them, the last one wins. A missing attribute leaves the value at 0. A value that cannot
        /// be parsed as a double is logged and skipped, and reading continues.
        /// </summary>
        public static Circle Deserialize(XmlReader reader)
        {
            var circle = new Circle();
            while (reader.Read())
            {
                try
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.MoveToAttribute("Latitude"))
                        {
                            circle.Latitude = reader.ReadContentAsDouble();
                        }

                        if (reader.MoveToAttribute("Longitude"))
                        {
                            circle.Longitude = reader.ReadContentAsDouble();
                        }

                        if (reader.MoveToAttribute("Radius"))
                        {
                            circle.Radius = reader.ReadContentAsDouble();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            }

            return circle;
        }

        public void Serialize(ref XmlWriter writer)
        {
            writer.WriteStartElement("Circle");
            writer.WriteAttributeString("Latitude", XmlConvert.ToString(this._latitude));
            writer.WriteAttributeString("Longitude", XmlConvert.ToString(this._longitude));
            writer.WriteAttributeString("Radius", XmlConvert.ToString(this._radius));
            writer.WriteEndElement();
        }
    }
}
