/*
 * Language item for a ready-made e-mail: the subject and body are supplied directly instead of
 * being built from alert bodies. The body is kept twice, as plain text in OutputEmail, which
 * GetBody returns, and as UTF-8 Base64 inside the Email object, which is what gets serialized;
 * Deserialize decodes it back into OutputEmail. The SMS, smartphone and Facebook builders throw
 * NotImplementedException, so this item only serves the e-mail path.
 */
using System;
using System.Text;
using System.Xml;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Alerts.Content
{
    public class EmailMessageLanguageItem : LanguageItemBase
    {
        private Email _email;

        /// <summary>
        /// Returns null, where AlertLanguageItem throws when no tweet id exists.
        /// </summary>
        public override string TweetId
        {
            get { return null; }
        }

        /// <summary>
        /// Encodes the body as UTF-8 and then Base64 for storage; for example, "Hi" becomes bytes
        /// 0x48 0x69 and then "SGk=".
        /// </summary>
        public EmailMessageLanguageItem(string countryCode, string languageCode, string subject, string body)
        {
            CountryCode = countryCode;
            LanguageCode = languageCode;
            _email = new Email(subject, Convert.ToBase64String(Encoding.UTF8.GetBytes(body)));
            OutputEmail = body;
            SubjectEmail = subject;
        }

        /// <summary>
        /// Leaves _email null until Deserialize fills it.
        /// </summary>
        public EmailMessageLanguageItem()
        { }

        public override string BuildSmsMessage()
        {
            throw new NotImplementedException();
        }

        public override string BuildSmartphoneMessage(SmartphoneKind kind, SmartphoneConfigSettings smartphoneConfigSettings)
        {
            throw new NotImplementedException();
        }

        public override string BuildFacebookMessage()
        {
            throw new NotImplementedException();
        }

        protected override string GetBody(string template)
        {
            return OutputEmail;
        }

        /// <summary>
        /// Ignores the prefix and kind, so domain subject prefixes are never applied to these
        /// messages.
        /// </summary>
        protected override string GetSubject(string prefix, MessageType kind)
        {
            return _email.Subject;
        }

        protected override void SerializeProperties(XmlWriter writer)
        {
            if (_email != null)
            {
                _email.Serialize(ref writer);
            }
        }

        /// <summary>
        /// The "E-mail" subtree gives the Email object, and its Base64 body is decoded back to
        /// UTF-8 text. Invalid Base64 throws a FormatException that is caught and logged; _email
        /// has already been replaced at that point, while OutputEmail and SubjectEmail keep their
        /// earlier values.
        /// </summary>
        public override void Deserialize(XmlReader xmlReader)
        {
            string element = null;
            while (xmlReader.Read())
            {
                try
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        element = xmlReader.Name;
                        if (element == "E-mail")
                        {
                            _email = Email.Deserialize(xmlReader.ReadSubtree());
                            Byte[] bodyInBytes = Convert.FromBase64String(_email.Body);
                            OutputEmail = Encoding.UTF8.GetString(bodyInBytes);
                            SubjectEmail = _email.Subject;
                        }
                    }
                    else if (xmlReader.NodeType == XmlNodeType.CDATA || xmlReader.NodeType == XmlNodeType.Text)
                    {
                        if (element != null)
                        {
                            switch (element)
                            {
                                case "CountryCode":
                                    CountryCode = xmlReader.Value;
                                    break;
                                case "LanguageCode":
                                    LanguageCode = xmlReader.Value;
                                    break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            }
        }
    }
}
