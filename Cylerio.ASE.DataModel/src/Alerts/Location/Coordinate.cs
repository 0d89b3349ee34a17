/*
 * Holds a latitude and longitude pair, with helpers that parse and format the values in invariant
 * culture and fold out-of-range values back into normal ranges. Serialize and Deserialize write
 * and read a Coordinate element that carries the values in Latitude and Longitude attributes.
 */
using System;
using System.Globalization;
using System.Xml;
using Cylerio.ASE.CommonLibrary;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Alerts.Location
{
    public class Coordinate : ICoordinate
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        /// <summary>
        /// The string properties format through ToFloatingPointString, in invariant culture and
        /// without exponent notation, and parse through GetDouble when set.
        /// </summary>
        public string LatitudeString
        {
            get { return ToFloatingPointString(Latitude); }
            set { Latitude = GetDouble(value); }
        }

        public string LongitudeString
        {
            get { return ToFloatingPointString(Longitude); }
            set { Longitude = GetDouble(value); }
        }

        public bool IsValid
        {
            get
            {
                return true;
            }
        }

        public Coordinate()
        {
            Latitude = Longitude = 0d;
        }

        public Coordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>
        /// When Convertor.GetNullableDouble yields null, the value becomes 0.
        /// </summary>
        public static double GetDouble(string value)
        {
            double? nullableValue = Convertor.GetNullableDouble(value);

            return nullableValue ?? 0d;
        }

        /// <summary>
        /// A null value gives an empty string.
        /// </summary>
        public static string ToFloatingPointString(double? nullableValue)
        {
            if (!nullableValue.HasValue)
            {
                return string.Empty;
            }
            return ToFloatingPointString(nullableValue.Value);
        }

        /// <summary>
        /// A value whose invariant text uses exponent form is rewritten with twenty decimals and
        /// its trailing zeros are removed; for example 1E-05 becomes 0.00001000000000000000 and
        /// then 0.00001. Any other value keeps its usual invariant text.
        /// </summary>
        public static string ToFloatingPointString(double value)
        {
            string stringValue = value.ToString(CultureInfo.InvariantCulture).ToUpper();
            if (stringValue.Contains("E"))
            {
                return string.Format(CultureInfo.InvariantCulture, "{0:F20}", value).TrimEnd('0');
            }
            return stringValue;
        }

        /// <summary>
        /// Folds latitude into -90..90 and longitude into -180..180 in place, treating a latitude
        /// past a pole as crossing over to the far side of the globe. Example: latitude 100 with
        /// longitude 10 becomes -80 after subtracting 180, longitude becomes 190, and negation
        /// makes latitude 80; longitude 190 then wraps to -170. Null values stay null, and a null
        /// longitude just skips the half-turn shift.
        /// </summary>
        public static void ValidateCoordinate(ref double? latitude, ref double? longitude)
        {
            // See http://support.google.com/mapsengine/bin/answer.py?hl=en&answer=1066670&topic=2010597&ctx=topic
            if (latitude.HasValue)
            {
                // First removes whole turns so that latitude lies below 270; for example 300
                // becomes -60.
                while (latitude >= 270)
                {
                    latitude = latitude - 360; // [-90..90]
                }
                // Crossing a pole also shifts longitude by half a turn, and the longitude loops
                // below wrap that shift back into range.
                while (latitude > 90)
                {
                    latitude = latitude - 180;
                    if (longitude.HasValue)
                    {
                        longitude = longitude + 180;
                    }
                    latitude = -(latitude);
                }
                while (latitude <= -270)
                {
                    latitude = latitude + 360; // [-90..90]
                }
                while (latitude < -90)
                {
                    latitude = latitude + 180;
                    if (longitude.HasValue)
                    {
                        longitude = longitude + 180;
                    }
                    latitude = -(latitude);
                }
            }
            if (longitude.HasValue)
            {
                while (longitude > 180)
                {
                    longitude = longitude - 360; // [-180..180]
                }
                while (longitude < -180)
                {
                    longitude = longitude + 360; // [-180..180]
                }
            }
        }

        /// <summary>
        /// XmlConvert writes culture-independent text, which ReadContentAsDouble in Deserialize
        /// reads back.
        /// </summary>
        public void Serialize(ref XmlWriter writer)
        {
            writer.WriteStartElement("Coordinate");
            writer.WriteAttributeString("Latitude", XmlConvert.ToString(Latitude));
            writer.WriteAttributeString("Longitude", XmlConvert.ToString(Longitude));
            writer.WriteEndElement();
        }

        public static Coordinate Deserialize(XmlReader reader)
        {
            var coordinate = new Coordinate();

            // Any element in the reader may supply the attributes, and a later element overwrites
            // earlier values; an absent attribute leaves that value at 0.
            while (reader.Read())
            {
                try
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.MoveToAttribute("Latitude"))
                        {
                            coordinate.Latitude = reader.ReadContentAsDouble();
                        }
                        if (reader.MoveToAttribute("Longitude"))
                        {
                            coordinate.Longitude = reader.ReadContentAsDouble();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A value that does not parse is logged and skipped, and that axis keeps its
                    // previous value.
                    Logger.LogException(ex);
                }
            }
            return coordinate;
        }
    }
}
