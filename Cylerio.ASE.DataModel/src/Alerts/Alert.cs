/*
 * Models an AS-program alert: a list of sites, each with its own per-channel send flags, plus
 * language items and optional GIS data kept in the base class. Sites are merged by id through
 * AddSite, and language items are replaced by country and language code through AddLanguageItem.
 * SerializeObject writes all of this into an element the caller has already opened. Deserialize
 * only keeps the raw Alert XML as XmlSource, while the ReadXmlElement override turns Site and
 * LanguageItem elements into objects. BuildEmailMessages renders the language items once into
 * OutputEmail, which ParseOutputs hands to the base with the other outputs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.Mail;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Alerts.Content;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;

namespace Cylerio.ASE.DataModel.Alerts
{
    public class Alert : AlertMessageBase, IAlert, INotifyPropertyChanged, IAlertExternal
    {
        /// <summary>
        /// Only the list instance is fixed; callers can add through AlertSiteList directly, which
        /// skips the merge by id in AddSite.
        /// </summary>
        private readonly List<AlertSite> _alertSiteList;

        public IList<AlertSite> AlertSiteList
        {
            get { return _alertSiteList; }
        }

        public string Kind { get; set; }

        public Alert()
        {
            Program = ProgramType.AS;
            _alertSiteList = new List<AlertSite>();
        }

        public Alert(int msDomainId, string messageId) : base(msDomainId, messageId)
        {
            Program = ProgramType.AS;
            _alertSiteList = new List<AlertSite>();
        }

        /// <summary>
        /// Merges a site by id: the first site with the same id has all four flags overwritten,
        /// otherwise a new site is appended. For example, with site 7 stored, AddSite(7, false,
        /// true, false, false) changes that entry and the count stays the same. The result is true
        /// either way.
        /// </summary>
        public bool AddSite(int id, bool sendEmail, bool sendSms, bool sendSmartphone, bool sendSocialMedia)
        {
            foreach (var site in _alertSiteList)
            {
                if (site.ID != id)
                    continue;
                site.SendEmail = sendEmail;
                site.SendSms = sendSms;
                site.SendSmartphone = sendSmartphone;
                site.SendSocialMedia = sendSocialMedia;
                return true;
            }
            _alertSiteList.Add(new AlertSite(id, sendEmail, sendSms, sendSmartphone, sendSocialMedia));
            return true;
        }

        /// <summary>
        /// The 'as' cast stores null for an IGis that is not a Gis, so SerializeObject then writes
        /// no GIS data; the result is true regardless.
        /// </summary>
        public bool SetGisInformation(IGis gisInformation)
        {
            GisItem = gisInformation as Gis;

            return true;
        }

        public IAlertLanguageItemExternal CreateLanguageItem(string countryCode, string languageCode)
        {
            return new AlertLanguageItem {CountryCode = countryCode, LanguageCode = languageCode};
        }

        public bool AddLanguageItem(IAlertLanguageItemExternal languageItem)
        {
            var alertLanguageItem = (LanguageItemBase) languageItem;

            var exisingLanguageItem = GetLanguageItem(alertLanguageItem.CountryCode,
                                                      alertLanguageItem.LanguageCode);

            // Removing the item with the same codes first means this method never adds a second
            // item for a pair; the new item goes to the end of the list.
            if (exisingLanguageItem != null)
                LanguageItemList.Remove(exisingLanguageItem);

            LanguageItemList.Add(alertLanguageItem);

            return true;
        }


        /// <summary>
        /// Writes into the element already open on xmlWriter, which is why the Id attribute must
        /// come before any child element. The order is DomainId, SmsAccountId, SmsAccountFrom, a
        /// Sites wrapper, a Message wrapper of language items, then GIS if set. An exception, such
        /// as an item that is not an AlertLanguageItem, is logged and not rethrown, so partial
        /// output stays in the writer.
        /// </summary>
        public void SerializeObject(XmlWriter xmlWriter)
        {
            try
            {
                xmlWriter.WriteAttributeString("Id", MessageId);

                xmlWriter.WriteElementString("DomainId", MsDomainId.ToString());
                xmlWriter.WriteElementString("SmsAccountId", SmsAccountId.ToString());
                xmlWriter.WriteElementString("SmsAccountFrom", SmsAccountFrom);

                xmlWriter.WriteStartElement("Sites");
                foreach (var site in _alertSiteList)
                {
                    site.Serialize(ref xmlWriter);
                }
                xmlWriter.WriteEndElement();

                xmlWriter.WriteStartElement("Message");
                foreach (var item in LanguageItemList)
                {
                    ((AlertLanguageItem) item).Serialize(xmlWriter);
                }
                xmlWriter.WriteEndElement();

                if (GisItem != null)
                    GisItem.Serialize(ref xmlWriter);
            }
            catch (Exception ex)
            {
                Cylerio.CommonLibrary.Logging.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// ReadOuterXml captures each Alert element and moves past it. Each one found replaces the
        /// previous result, so only the last Alert is returned, or null if there is none; errors
        /// are logged and the scan goes on.
        /// </summary>
        public static Alert Deserialize(XmlReader xmlReader)
        {
            Alert alert = null;
            try
            {
                while (xmlReader.Read())
                {
                    try
                    {
                        switch (xmlReader.Name)
                        {
                            case "Alert":
                                string messageContent = xmlReader.ReadOuterXml();
                                alert = new Alert {XmlSource = messageContent};
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Cylerio.CommonLibrary.Logging.Logger.LogException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Cylerio.CommonLibrary.Logging.Logger.LogException(ex);
            }

            return alert;
        }

        /// <summary>
        /// Runs once: a non-empty OutputEmail is kept, so it must be cleared to force a rebuild.
        /// </summary>
        public override void BuildEmailMessages(List<DomainEmailSettings> domainEmailSettings,  int? defaultDomainEmailSettingsId, ConfigurationSettings configurationSettings)
        {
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

                foreach (AlertLanguageItem item in LanguageItemList)
                {
                    writer.WriteStartElement("LanguageItem");
                    writer.WriteElementString("CountryCode", item.CountryCode);
                    writer.WriteElementString("LanguageCode", item.LanguageCode);

                    // The body is stored as Base64 of its UTF-8 bytes so its markup cannot break
                    // this XML; for example, "Hi" becomes bytes 0x48 0x69 and Output "SGk=". A
                    // null mail leaves only the two codes in this item.
                    MailMessage message = item.BuildEmailMessage(domainEmailSettings,
                                                                 defaultDomainEmailSettingsId,
                                                                 configurationSettings);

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

            // Read after the using block has disposed the writer, which flushes the closing tags.
            OutputEmail = reportWriter.ToString();
        }

        /// <summary>
        /// Site subtrees become AlertSite objects and LanguageItem subtrees become
        /// AlertLanguageItem objects, appended as read, so duplicate codes in the XML are not
        /// merged.
        /// </summary>
        protected override void ReadXmlElement(XmlReader xmlReader)
        {
            switch (xmlReader.Name)
            {
                case "Site":
                    var alertSite = AlertSite.Deserialize(xmlReader.ReadSubtree());
                    if (null != alertSite)
                    {
                        AlertSiteList.Add(alertSite);
                    }
                    break;

                case "LanguageItem":
                    var item = new AlertLanguageItem();
                    item.Deserialize(xmlReader.ReadSubtree());
                    LanguageItemList.Add(item);
                    break;
            }
        }

        protected override void ReadXmlElementInnerText(XmlReader xmlReader, string elementName)
        {            
        }

        /// <summary>
        /// Only the SMS, email and smartphone strings are parsed, each with its matching type.
        /// </summary>
        public override void ParseOutputs()
        {
            ParseOutput(OutputSms, OutputType.Sms);
            ParseOutput(OutputEmail, OutputType.Email);
            ParseOutput(OutputSmartphone, OutputType.Smartphone);
        }
    }
}
