/*
 * Models a single-channel MS-program message tied to one site and one MessageType kind, with
 * language items and optional GIS data held in the base class. The kind drives the rest of the
 * class. SerializeObject writes it as a lowercase tag, and ReadXmlElementInnerText turns it back
 * through MessageTypeConvertor. The Build overrides run only for the channel the kind names.
 * Unlike Alert, SerializeObject opens and closes its own Message element, so MessageList can write
 * messages one after another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Text;
using System.Xml;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Alerts.Content;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Alerts
{
    public class Message : AlertMessageBase, IMessage
    {
        public int SiteId { get; set; }

        public MessageType Kind { get; set; }

        /// <summary>
        /// A preview is sent under the message id "preview" (BaseOutgoingMessagesClient.GetPreview).
        /// </summary>
        public bool IsPreview => MessageId == "preview";

        public Message()
        {
            Program = ProgramType.MS;
        }

        public Message(int msDomainId, string messageId, int siteId, MessageType kind) : base(msDomainId, messageId)
        {
            SiteId = siteId;
            Kind = kind;
            Program = ProgramType.MS;
        }

        public IMessageLanguageItemExternal CreateLanguageItem(string countryCode, string languageCode)
        {
            return new MessageLanguageItem { CountryCode = countryCode, LanguageCode = languageCode };
        }

        /// <summary>
        /// Replaces any item with the same country and language codes, so the new item moves to the
        /// end of the list. An argument that is not a MessageLanguageItem throws
        /// InvalidCastException at the cast, before the list changes.
        /// </summary>
        public bool AddLanguageItem(IMessageLanguageItemExternal languageItem)
        {
            var messageLanguageItem = (MessageLanguageItem) languageItem;

            var exisingLanguageItem = GetLanguageItem(messageLanguageItem.CountryCode,
                                                      messageLanguageItem.LanguageCode);

            if (exisingLanguageItem != null)
                LanguageItemList.Remove(exisingLanguageItem);

            LanguageItemList.Add(messageLanguageItem);

            return true;
        }

        /// <summary>
        /// The 'as' cast stores null for any IGis that is not a Gis, which drops earlier GIS data;
        /// the result is true regardless.
        /// </summary>
        public bool SetGisInformation(IGis gisInformation)
        {
            GisItem = gisInformation as Gis;

            return true;
        }

        /// <summary>
        /// Layout: a Message element with an Id attribute, then DomainId, SiteId, Kind,
        /// SmsAccountId, SmsAccountFrom, GIS if set, and each language item directly inside with no
        /// wrapper. For example, Kind Sms with SiteId 3 gives
        /// &lt;SiteId&gt;3&lt;/SiteId&gt;&lt;Kind&gt;sms&lt;/Kind&gt;. An exception is logged and
        /// not rethrown, which can leave the Message element unclosed in the writer.
        /// </summary>
        public void SerializeObject(XmlWriter xmlWriter)
        {
            try
            {
                xmlWriter.WriteStartElement("Message");

                xmlWriter.WriteAttributeString("Id", MessageId);

                xmlWriter.WriteElementString("DomainId", MsDomainId.ToString());
                xmlWriter.WriteElementString("SiteId", SiteId.ToString());

                var kind = MessageTypeConvertor.ToString(Kind);

                xmlWriter.WriteElementString("Kind", kind);

                xmlWriter.WriteElementString("SmsAccountId", SmsAccountId.ToString());
                xmlWriter.WriteElementString("SmsAccountFrom", SmsAccountFrom);

                if (GisItem != null)
                    GisItem.Serialize(ref xmlWriter);

                foreach (var item in LanguageItemList)
                {
                    ((MessageLanguageItem) item).Serialize(xmlWriter);
                }

                xmlWriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Same scan as Alert.Deserialize, but for Message elements: the last one found is kept as
        /// XmlSource, and the result is null if there is none.
        /// </summary>
        public static Message Deserialize(XmlReader reader)
        {
            Message message = null;
            try
            {
                while (reader.Read())
                {
                    try
                    {
                        switch (reader.Name)
                        {
                            case "Message":
                                string messageContent = reader.ReadOuterXml();
                                message = new Message {XmlSource = messageContent};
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
                Logger.LogException(ex);
            }

            return message;
        }


        /// <summary>
        /// Only LanguageItem subtrees are handled here; they are appended as read, with no
        /// replace-by-code step.
        /// </summary>
        protected override void ReadXmlElement(XmlReader xmlReader)
        {
            switch (xmlReader.Name)
            {
                case "LanguageItem":
                    var item = new MessageLanguageItem();
                    item.Deserialize(xmlReader.ReadSubtree());
                    LanguageItemList.Add(item);
                    break;
            }
        }

        /// <summary>
        /// SiteId must be an integer, or XmlConvert throws FormatException. Kind is matched
        /// case-insensitively, so "SMS" and "sms" both give MessageType.Sms, and an unknown tag
        /// throws ArgumentException.
        /// </summary>
        protected override void ReadXmlElementInnerText(XmlReader xmlReader, string elementName)
        {
            switch (elementName)
            {
                case "SiteId":
                    SiteId = XmlConvert.ToInt32(xmlReader.Value);
                    break;
                case "Kind":
                    var type = xmlReader.Value;
                    Kind = MessageTypeConvertor.ToEnum(type);
                    break;
            }
        }

        /// <summary>
        /// SMS output is built only for kind Sms; any other kind leaves it untouched.
        /// </summary>
        public override void BuildSmsMessages()
        {
            if (Kind == MessageType.Sms)
                base.BuildSmsMessages();
        }

        public override void BuildEmailMessages(List<DomainEmailSettings> domainEmailSettings,
                                                int? defaultDomainEmailSettingsId,
                                                ConfigurationSettings configurationSettings)
        {
            // Email output applies to Email and Newsletter only, so EmailWithBody and the other
            // kinds return here.
            if (!((Kind == MessageType.Email) || (Kind == MessageType.Newsletter)))
                return;

            // Runs once: a non-empty OutputEmail is kept as it is.
            if (!string.IsNullOrEmpty(OutputEmail))
                return;

            var reportWriter = new StringWriter();
            var xmlSettings = new XmlWriterSettings
                {
                    Encoding = Encoding.UTF8,
                    OmitXmlDeclaration = true
                };

            using (var writer = XmlWriter.Create(reportWriter, xmlSettings))
            {
                writer.WriteStartElement(TagLibrary.LanguageItemsTag);

                foreach (MessageLanguageItem item in LanguageItemList)
                {
                    writer.WriteStartElement("LanguageItem");
                    writer.WriteElementString("CountryCode", item.CountryCode);
                    writer.WriteElementString("LanguageCode", item.LanguageCode);

                    // Kind is passed to the item together with the settings. The body is stored as
                    // Base64 of its UTF-8 bytes, for example "Hi" becomes "SGk=", and a null mail
                    // leaves only the codes in that item.
                    MailMessage message = item.BuildEmailMessage(domainEmailSettings,
                                                                 defaultDomainEmailSettingsId,
                                                                 configurationSettings,
                                                                 Kind);

                    if (message != null)
                    {
                        var be = Encoding.UTF8.GetBytes(message.Body);
                        writer.WriteElementString("Output", Convert.ToBase64String(be));
                        writer.WriteElementString("Subject", message.Subject);
                    }

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

            // Read after the using block so the writer has flushed its closing tags.
            OutputEmail = reportWriter.ToString();
        }

        /// <summary>
        /// Smartphone output is built only for kind Smartphone.
        /// </summary>
        public override void BuildSmartphoneMessages(SmartphoneConfigSettings smartphoneConfigSettings)
        {
            if (Kind == MessageType.Smartphone)
                base.BuildSmartphoneMessages(smartphoneConfigSettings);
        }

        /// <summary>
        /// Passes the SMS, email and smartphone output strings to the base ParseOutput, each with
        /// its type.
        /// </summary>
        public override void ParseOutputs()
        {
            ParseOutput(OutputSms, OutputType.Sms);
            ParseOutput(OutputEmail, OutputType.Email);
            ParseOutput(OutputSmartphone, OutputType.Smartphone);
        }
    }
}
