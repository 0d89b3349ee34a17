/*
 * Holds a Twitter id and a Facebook message text, and round-trips both through XML as two child
 * elements.
 */
using System;
using System.Xml;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Alerts
{
    public class SocialMediaAlertBody
    {
        public string TwitterId;

        public string FacebookMessage;

        /// <summary>
        /// Assigns each text or CDATA node to the field named by the last element started. Other
        /// element names are ignored, and an element without text leaves its field null.
        /// </summary>
        public static SocialMediaAlertBody Deserialize(XmlReader reader)
        {

            string elementName = null;
            var messageBody = new SocialMediaAlertBody();

            while (reader.Read())
            {
                try
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        elementName = reader.Name;
                    }
                    else if (reader.NodeType == XmlNodeType.CDATA || reader.NodeType == XmlNodeType.Text)
                    {
                        switch (elementName)
                        {
                            case "TwitterId":
                                messageBody.TwitterId = reader.Value;
                                break;
                            case "FacebookMessage":
                                messageBody.FacebookMessage = reader.Value;
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            }

            return messageBody;
        }

        /// <summary>
        /// Both elements are always written, even when a field is null, inside the element the
        /// caller has open.
        /// </summary>
        public void Serialize(ref XmlWriter writer)
        {
            writer.WriteElementString("TwitterId", TwitterId);
            writer.WriteElementString("FacebookMessage", FacebookMessage);
        }
    }
}
