/*
 * Holds one alert site: its id and four per-channel send flags, and round-trips them through XML.
 * Serialize writes a Site element with an Id attribute and one child each for E-mail, Sms,
 * Smartphone and SocialMedia. Each child carries "yes" or "no" in the TagLibrary.SendTag
 * attribute. Deserialize reads that shape back and treats anything other than a case-insensitive
 * "yes" as false.
 */
using System;
using System.Xml;

namespace Cylerio.ASE.DataModel.Alerts
{
    public class AlertSite
    {
        public AlertSite(int id, bool sendEmail, bool sendSms, bool sendSmartphone, bool sendSocialMedia)
        {
            ID = id;
            SendEmail = sendEmail;
            SendSms = sendSms;
            SendSmartphone = sendSmartphone;
            SendSocialMedia = sendSocialMedia;
        }

        /// <summary>
        /// Public fields that Alert.AddSite overwrites in place when a site id repeats.
        /// </summary>
        public int ID;
        public bool SendEmail;
        public bool SendSms;
        public bool SendSmartphone;
        public bool SendSocialMedia;

        /// <summary>
        /// Writes the complete Site element, so the caller supplies the surrounding wrapper; the
        /// writer is passed by ref but never replaced.
        /// </summary>
        public void Serialize(ref XmlWriter writer)
        {
            writer.WriteStartElement("Site");
            writer.WriteAttributeString("Id", ID.ToString());

            writer.WriteStartElement("E-mail");
            writer.WriteAttributeString(TagLibrary.SendTag, SendEmail ? "yes" : "no");
            writer.WriteEndElement();
            writer.WriteStartElement("Sms");
            writer.WriteAttributeString(TagLibrary.SendTag, SendSms ? "yes" : "no");
            writer.WriteEndElement();
            writer.WriteStartElement("Smartphone");
            writer.WriteAttributeString(TagLibrary.SendTag, SendSmartphone ? "yes" : "no");
            writer.WriteEndElement();
            writer.WriteStartElement("SocialMedia");
            writer.WriteAttributeString(TagLibrary.SendTag, SendSocialMedia ? "yes" : "no");
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads every node of the given reader, normally a subtree on one Site element, starting
        /// from id 0 with all flags false. Example: for Site Id 4 whose Sms child has the send
        /// attribute "YES", the result is id 4 with only SendSms true, because "YES" lowercases to
        /// "yes". A value such as "true", or no attribute at all, leaves a flag false.
        /// </summary>
        public static AlertSite Deserialize(XmlReader reader)
        {
            var sendEmail = false;
            var sendSms = false;
            var sendSmartphone = false;
            var sendSocialMedia = false;
            var id = 0;

            while (reader.Read())
            {
                try
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.Name)
                        {
                            case "Site":
                                // A non-integer Id makes ReadContentAsInt throw; the catch logs it
                                // and id stays 0.
                                if (reader.MoveToAttribute("Id"))
                                    id = reader.ReadContentAsInt();
                                break;                                
                            case "E-mail":
                                // With no send attribute, the flag keeps its false default and
                                // continue moves on to the next node.
                                if (!reader.MoveToAttribute(TagLibrary.SendTag))
                                    continue;
                                string value = reader.ReadContentAsString();
                                if ((!string.IsNullOrEmpty(value)) && (value.ToLower().Equals("yes")))
                                    sendEmail = true;
                                break;
                            case "Sms":
                                if (!reader.MoveToAttribute(TagLibrary.SendTag))
                                    continue;
                                value = reader.ReadContentAsString();
                                if ((!string.IsNullOrEmpty(value)) && (value.ToLower().Equals("yes")))
                                    sendSms = true;
                                break;
                            case "Smartphone":
                                if (!reader.MoveToAttribute(TagLibrary.SendTag))
                                    continue;
                                value = reader.ReadContentAsString();
                                if ((!string.IsNullOrEmpty(value)) && (value.ToLower().Equals("yes")))
                                    sendSmartphone = true;
                                break;
                            case "SocialMedia":
                                if (!reader.MoveToAttribute(TagLibrary.SendTag))
                                    continue;
                                value = reader.ReadContentAsString();
                                if ((!string.IsNullOrEmpty(value)) && (value.ToLower().Equals("yes")))
                                    sendSocialMedia = true;
                                break;                            
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one node is logged, and reading continues, so the rest of the
                    // site is still read.
                    Cylerio.CommonLibrary.Logging.Logger.LogException(ex);
                }
            }
            return new AlertSite(id, sendEmail, sendSms, sendSmartphone, sendSocialMedia);
        }

    }
}
