/*
 * Models an alert message sent by e-mail for one site, held as language variants plus optional GIS
 * data, and moves it to and from XML. The base class parses through the ReadXmlElement and
 * ReadXmlElementInnerText overrides. The static Deserialize only captures the raw EmailMessage
 * markup into XmlSource. AddLanguageItem replaces, rather than duplicates, an item for the same
 * country and language pair.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Alerts.Content;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Alerts
{
    public class EmailMessage : AlertMessageBase, IEmailMessage
    {
        public int SiteId { get; set; }

        #region Constructors

        public EmailMessage()
        {
            Program = ProgramType.All;
        }

        /// <summary>
        /// Only the AS and MS program types are accepted, and any other value throws
        /// ArgumentException. The parameterless constructor instead defaults Program to All.
        /// </summary>
        public EmailMessage(string messageId, int siteId, ProgramType programType)
            : base(-1, messageId)
        {
            SiteId = siteId;
            Program = programType;
            if (programType != ProgramType.AS && programType != ProgramType.MS)
                throw new ArgumentException("Program Type " + programType + " is not valid.");
        }

        #endregion


        #region De-Serialization

        /// <summary>
        /// Each LanguageItem element is parsed from its own subtree and appended without the
        /// duplicate check that AddLanguageItem applies.
        /// </summary>
        protected override void ReadXmlElement(XmlReader xmlReader)
        {
            switch (xmlReader.Name)
            {
                case "LanguageItem":
                    var item = new EmailMessageLanguageItem();
                    item.Deserialize(xmlReader.ReadSubtree());
                    LanguageItemList.Add(item);
                    break;
            }
        }

        /// <summary>
        /// SiteId text must be a valid xs:int, or XmlConvert throws a FormatException.
        /// </summary>
        protected override void ReadXmlElementInnerText(XmlReader xmlReader, string elementName)
        {
            switch (elementName)
            {
                case "SiteId":
                    SiteId = XmlConvert.ToInt32(xmlReader.Value);
                    break;
                case "ProgramType":
                    Program = ProgramTypeConvertor.ToEnum(xmlReader.Value);
                    break;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Both texts pass through Convertor.TrimPhpDotNetUtf8 first. Any item matching the new
        /// item's country and language codes is removed before the new one is appended, so the
        /// latest call wins and the item moves to the end of the list. Always returns true.
        /// </summary>
        public bool AddLanguageItem(string countryCode, string languageCode, string subject, string body)
        {
            subject = Convertor.TrimPhpDotNetUtf8(subject);
            body = Convertor.TrimPhpDotNetUtf8(body);

            var languageItem = new EmailMessageLanguageItem(countryCode, languageCode, subject, body);
            var existingLanguageItem = GetLanguageItem(languageItem.CountryCode, languageItem.LanguageCode);
            if (existingLanguageItem != null)
            {
                LanguageItemList.Remove(existingLanguageItem);
            }
            LanguageItemList.Add(languageItem);
            return true;
        }

        /// <summary>
        /// The as cast turns any IGis that is not a Gis into null, clearing GisItem, yet the method
        /// still returns true.
        /// </summary>
        public bool SetGisInformation(IGis gisInformation)
        {
            GisItem = gisInformation as Gis;
            return true;
        }

        /// <summary>
        /// Writes EmailMessage with an Id attribute, then SiteId, ProgramType, each language item
        /// and the optional GIS data. Every list item must be an EmailMessageLanguageItem for the
        /// cast to succeed. Exceptions are logged and swallowed.
        /// </summary>
        public void SerializeObject(XmlWriter xmlWriter)
        {
            try
            {

                xmlWriter.WriteStartElement("EmailMessage");
                xmlWriter.WriteAttributeString("Id", MessageId);
                xmlWriter.WriteElementString("SiteId", SiteId.ToString());
                xmlWriter.WriteElementString("ProgramType", ProgramTypeConvertor.ToString(Program));

                foreach (var languageItem in LanguageItemList)
                {
                    ((EmailMessageLanguageItem) languageItem).Serialize(xmlWriter);
                }
                if (GisItem != null)
                {
                    GisItem.Serialize(ref xmlWriter);
                }

                xmlWriter.WriteEndElement();
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
        }


        /// <summary>
        /// Scans the whole reader and, for each EmailMessage element, stores its full markup in
        /// XmlSource on a new instance. If several such elements occur the last one wins, and if
        /// none occurs the result is null. ReadOuterXml moves the reader past the element it
        /// copies.
        /// </summary>
        public static EmailMessage Deserialize(XmlReader reader)
        {
            EmailMessage item = null;
            try
            {
                while (reader.Read())
                {
                    try
                    {
                        switch (reader.Name)
                        {
                            case "EmailMessage":
                                var s = reader.ReadOuterXml();
                                item = new EmailMessage {XmlSource = s};
                                break;
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger.LogException(exception);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            return item;
        }

        public override void ParseOutputs()
        {
            ParseOutput(OutputEmail, OutputType.Email);
        }

        public override void BuildSmsMessages()
        {
        }

        public override void BuildSmartphoneMessages(SmartphoneConfigSettings smartphoneConfigSettings)
        {
        }

        public override void BuildEmailMessages(List<DomainEmailSettings> domainEmailSettings, int? defaultDomainEmailSettingsId, ConfigurationSettings configurationSettings)
        {
        }

        #endregion
    }
}
