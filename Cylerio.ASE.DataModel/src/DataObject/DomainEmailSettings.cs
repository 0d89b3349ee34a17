/*
 * Groups three EmailSettings blocks (alert, newsletter and mail) with a country code and a
 * language code under an id and name, and reads and writes them as a DomainEmailSettings XML
 * element. SerializeObject has each settings block write itself under its own tag through
 * EmailSettings.SerializeObject, then writes the plain fields and ends with Id. DeSerializeObject
 * walks the reader, hands each nested settings element to EmailSettings.DeSerializeObject through
 * a subtree reader, and takes the text of Id, Name, CountryCode and LanguageCode. Exceptions in
 * either direction are logged and not rethrown.
 */
using System;
using System.Xml;
using Cylerio.ASE.CommonLibrary;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.DataObject
{
    public class DomainEmailSettings : IdNameObject
    {
        /// <summary>
        /// Name of the wrapping element that SerializeObject writes.
        /// </summary>
        public const string DomainEmailSettingsTag = "DomainEmailSettings";

        #region Non DB Fields
        /// <summary>
        /// Each block starts as an empty EmailSettings, so it is non-null unless a property setter
        /// later assigns null.
        /// </summary>
        private EmailSettings _alertEmailSettings = new EmailSettings();
        private EmailSettings _newsletterEmailSettings = new EmailSettings();
        private EmailSettings _mailEmailSettings = new EmailSettings();
        #endregion

        #region Constructors
        public DomainEmailSettings(int id, string name, string countryCode, string languageCode, EmailSettings alertEmailSettings, EmailSettings newsletterEmailSettings, EmailSettings mailEmailSettings)
            : base(id, name)
        {
            CountryCode = countryCode;
            LanguageCode = languageCode;

            // A null argument keeps the default empty EmailSettings rather than storing null.
            if (alertEmailSettings != null)
            {
                _alertEmailSettings = alertEmailSettings;
            }

            if (mailEmailSettings != null)
            {
                _mailEmailSettings = mailEmailSettings;
            }

            if (newsletterEmailSettings != null)
            {
                _newsletterEmailSettings = newsletterEmailSettings;
            }
        }

        public DomainEmailSettings()
        {
        }

        /// <summary>
        /// Creates settings with only an id; Name is null and all three blocks are empty defaults.
        /// </summary>
        public DomainEmailSettings(int id)
            : base(id, null)
        {
        }
        #endregion

        #region Public Properties
        public EmailSettings AlertEmailSettings
        {
            get { return _alertEmailSettings; }
            set { _alertEmailSettings = value; }
        }

        public EmailSettings NewsletterEmailSettings
        {
            get { return _newsletterEmailSettings; }
            set { _newsletterEmailSettings = value; }
        }

        public EmailSettings MailEmailSettings
        {
            get { return _mailEmailSettings; }
            set { _mailEmailSettings = value; }
        }

	    public string CountryCode { get; set; }

	    public string LanguageCode { get; set; }

        #endregion

        #region Public Methods
        public void SerializeObject(XmlWriter writer)
        {
            try
            {
                writer.WriteStartElement(DomainEmailSettingsTag);

                // Needed because the setters accept null; a null block is simply left out of the
                // XML.
                if (_alertEmailSettings != null)
                {
                    _alertEmailSettings.SerializeObject(writer, "AlertEmailSettings");
                }

                if (_mailEmailSettings != null)
                {
                    _mailEmailSettings.SerializeObject(writer, "MailEmailSettings");
                }

                if (_newsletterEmailSettings != null)
                {
                    _newsletterEmailSettings.SerializeObject(writer, "NewsletterEmailSettings");
                }

                // A null or empty code is left out, so reading the XML back leaves that property
                // at whatever value it already had.
                if (!string.IsNullOrEmpty(CountryCode))
                {
                    writer.WriteElementString("CountryCode", CountryCode);
                }

                if (!string.IsNullOrEmpty(LanguageCode))
                {
                    writer.WriteElementString("LanguageCode", LanguageCode);
                }

                if (!string.IsNullOrEmpty(Name))
                {
                    writer.WriteElementString("Name", Name);
                }

                // Id is always written, even when it is 0 or negative.
                writer.WriteElementString("Id", Id.ToString());

                writer.WriteEndElement();
            }
            catch (Exception ex)
            {
                // If writing fails partway, the exception is only logged, so the writer may be
                // left with the DomainEmailSettings element still open.
                Logger.LogException(ex);
            }
        }

        public void DeSerializeObject(XmlReader xmlReader)
        {
            // Remembers the name of the last element started, so that the Text node after it can
            // be matched to the right field.
            string xmlCurrentTag = null;

            // Loops until the reader is used up, not until the DomainEmailSettings end tag, so any
            // later elements in the same reader are also examined.
            while (xmlReader.Read())
            {
                try
                {
                    switch (xmlReader.NodeType)
                    {
                        case XmlNodeType.Element:

                            xmlCurrentTag = xmlReader.Name;

                            switch (xmlCurrentTag)
                            {
                                case "AlertEmailSettings":
                                    // Replaces any earlier block with a fresh instance, and
                                    // ReadSubtree gives EmailSettings only this element and its
                                    // descendants.
                                    AlertEmailSettings = new EmailSettings();
                                    AlertEmailSettings.DeSerializeObject(xmlReader.ReadSubtree());
                                    break;

                                case "MailEmailSettings":
                                    MailEmailSettings = new EmailSettings();
                                    MailEmailSettings.DeSerializeObject(xmlReader.ReadSubtree());
                                    break;

                                case "NewsletterEmailSettings":
                                    NewsletterEmailSettings = new EmailSettings();
                                    NewsletterEmailSettings.DeSerializeObject(xmlReader.ReadSubtree());
                                    break;
                            }
                            break;

                        case XmlNodeType.Text:
                        case XmlNodeType.CDATA:

                            // Text that comes before any element has no tag to match and is
                            // ignored.
                            if (xmlCurrentTag != null)
                            {
                                switch (xmlCurrentTag)
                                {
                                    case "Id":
                                        // For example, <Id>42</Id> sets Id to 42. Text that is not
                                        // an integer makes XmlConvert throw, and that exception is
                                        // caught below.
                                        Id = XmlConvert.ToInt32(xmlReader.Value);
                                        break;

                                    case "Name":
                                        Name = xmlReader.Value;
                                        break;

                                    case "CountryCode":
                                        CountryCode = xmlReader.Value;
                                        break;

                                    case "LanguageCode":
                                        LanguageCode = xmlReader.Value;
                                        break;
                                }
                            }

                            break;
                    }
                }

                catch (Exception ex)
                {
                    // The try sits inside the loop, so one bad node is logged and reading goes on
                    // with the next node instead of stopping.
                    Logger.LogException(ex);
                }
            }
        }

        #endregion
    }
}
