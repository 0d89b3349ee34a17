/*
 * Describes a geographic point, given by latitude, longitude and an optional radius, and links it
 * through Kind and KindId to an output type and an item of that type. SerializeObject writes it as
 * one XML element named by TagLibrary.GisInformationTag, with one child element per field. The
 * static Deserialize builds an instance with the parameterless constructor and fills it in from
 * matching child text. Kind travels as a string through OutputTypeConverter in both directions.
 * Numbers go through XmlConvert on both sides, so the text does not depend on the current culture.
 */
using System;
using System.Xml;
using Cylerio.ASE.CommonLibrary;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.DataObject
{
    public class GisInformationObject : IdNameObject
    { 
        #region Specific properties

            public OutputType Kind { get; set; }

            public int KindId { get; set; }

            public double Latitude { get; set; }

            public double Longitude { get; set; }

            public double? Radius { get; set; }


        #endregion

        #region Constructor

            public GisInformationObject(int id, string name, OutputType kind, int kindId, double latitude, double longitude, double? radius)
                : base(id, name)
            {
                Kind = kind;
                KindId = kindId;
                Latitude = latitude;
                Longitude = longitude;
                Radius = radius;
            }

            /// <summary>
            /// Id, Kind and KindId are not set here and keep their default values.
            /// </summary>
            public GisInformationObject(double latitude, double longitude, double? radius, string name)
            {
                Latitude = latitude;
                Longitude = longitude;
                Radius = radius;
                Name = name;
            }

            public GisInformationObject()
            {
            }

        #endregion

        #region Public methods

            public void SerializeObject(XmlWriter xmlWriter)
            {
                try
                {
                    xmlWriter.WriteStartElement(TagLibrary.GisInformationTag);

                    xmlWriter.WriteElementString("Id", Id.ToString());
                    xmlWriter.WriteElementString("Name", Name);
                    // Kind is written as text and is turned back into the enum by
                    // StringToOutputType in Deserialize, so the two converter methods must stay in
                    // step.
                    xmlWriter.WriteElementString("Kind", OutputTypeConverter.OutputTypeToString(Kind));
                    xmlWriter.WriteElementString("KindId", KindId.ToString());
                    xmlWriter.WriteElementString("Latitude", XmlConvert.ToString(Latitude));
                    xmlWriter.WriteElementString("Longitude", XmlConvert.ToString(Longitude));

                    // When there is no radius the element is left out, so Deserialize leaves
                    // Radius null for such input.
                    if (Radius != null)
                    {
                        xmlWriter.WriteElementString("Radius", XmlConvert.ToString(Radius.Value));
                    }

                    xmlWriter.WriteEndElement();
                }
                catch (Exception ex)
                {
                    // Any failure while writing is logged and not rethrown, so the writer may be
                    // left with an element that was never closed.
                    Logger.LogException(ex);
                }
            }

            public static GisInformationObject Deserialize(XmlReader xmlReader)
            {
                // The result is created first and returned in every case, so Deserialize never
                // returns null, only an object that may be partly filled.
                var retVal = new GisInformationObject();
                try
                    {
                    string tagName = null;
                        // The loop runs until the reader has no more nodes, and the element name
                        // is never cleared on closing tags. Text is therefore assigned to
                        // whichever element was opened most recently.
                        while (xmlReader.Read())
                        {
                            try
                            {
                                switch (xmlReader.NodeType)
                                {
                                    case XmlNodeType.Element:
                                        tagName = xmlReader.Name;
                                        break;
                                    case XmlNodeType.Text:
                                        if (tagName != null)
                                        {
                                            switch (tagName)
                                            {
                                                case "Id":
                                                    retVal.Id = XmlConvert.ToInt32(xmlReader.Value);
                                                    break;
                                                case "Name":
                                                    retVal.Name = xmlReader.Value;
                                                    break;
                                                case "Kind":
                                                    retVal.Kind = OutputTypeConverter.StringToOutputType(xmlReader.Value);
                                                    break;
                                                case "KindId" :
                                                    retVal.KindId = XmlConvert.ToInt32(xmlReader.Value);
                                                    break;
                                                case "Latitude":
                                                    retVal.Latitude = XmlConvert.ToDouble(xmlReader.Value);
                                                    break;
                                                case "Longitude":
                                                    retVal.Longitude = XmlConvert.ToDouble(xmlReader.Value);
                                                    break;
                                                case "Radius":
                                                    retVal.Radius = XmlConvert.ToDouble(xmlReader.Value);
                                                    break;
                                            }
                                        }
                                        break;
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.LogException(ex);
                            }
                        }
                }
                catch (Exception ex)
                {
                    // The outer handler catches failures that escape the loop, such as an
                    // exception from Read itself, and the partly filled object is still returned.
                    Logger.LogException(ex);
                }
                return retVal;
            }


        #endregion
    }
}
