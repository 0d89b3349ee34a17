/*
 * Holds one country and language variant of an alert as up to five bodies (common, e-mail, SMS,
 * smartphone and social media) and turns them into channel messages. Bodies come in through the
 * external setter methods or through Deserialize, and SerializeProperties writes them back under
 * the same element names that Deserialize and SetAlertBody use. The smartphone and Facebook
 * builders first return an explicit payload when one was stored. Otherwise, the e-mail, SMS and
 * smartphone paths call GetAlertBody, which prefers the channel's own body and falls back to the
 * common body, loading an external XML file when a body only names an ESource. Each builder also
 * stores its result in the matching Output property of the base class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Xml;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Communication;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.CommonLibrary.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Cylerio.ASE.DataModel.Alerts.Content
{
    public class AlertLanguageItem : LanguageItemBase, IAlertLanguageItemExternal
    {
        /// <summary>
        /// These fields back the public body properties; SetAlertBody and SerializeProperties use
        /// the fields directly rather than the properties.
        /// </summary>
        private AlertBody _commonAlertBody;
        private AlertBody _email;
        private AlertBody _sms;

        public AlertBody CommonAlertBody
        {
            get { return _commonAlertBody; }
            set { _commonAlertBody = value; }
        }

        public AlertBody EmailAlertBody
        {
            get { return _email; }
            set { _email = value; }
        }

        public AlertBody SmsAlertBody
        {
            get { return _sms; }
            set { _sms = value; }
        }

        public SmartphoneAlertBody SmartphoneAlertBody { get; set; }

        public SocialMediaAlertBody SocialMediaAlertBody { get; set; }

        /// <summary>
        /// Throws instead of returning null when no non-empty TwitterId has been set through
        /// SetTwitterId or Deserialize, so callers must only read it once a tweet id is known.
        /// </summary>
        public override string TweetId
        {
            get
            {
                if (SocialMediaAlertBody != null && !string.IsNullOrEmpty(SocialMediaAlertBody.TwitterId))
                {
                    return SocialMediaAlertBody.TwitterId;
                }
                
                throw new ApplicationException("No valid tweetid found");
            }
        }

        #region IAlertLanguageItemExternal Members

        /// <summary>
        /// Passes each of the four strings through Convertor.TrimPhpDotNetUtf8 and wraps title,
        /// link and description in a MessageBodyItem with DateTime.MinValue and a null last
        /// argument. The result is not stored here; the caller must hand it to SetAlertBody to
        /// attach it.
        /// </summary>
        public IAlertBody CreateAlertBody(string title, string link, string description, string eSource)
        {
            title = Convertor.TrimPhpDotNetUtf8(title);
            link = Convertor.TrimPhpDotNetUtf8(link);
            description = Convertor.TrimPhpDotNetUtf8(description);
            eSource = Convertor.TrimPhpDotNetUtf8(eSource);

            var messageBodyItem = new MessageBodyItem(title, link, description, DateTime.MinValue, null);
            return new AlertBody(eSource, messageBodyItem);
        }

        /// <summary>
        /// The kind strings match the XML element names. An unknown kind, including "SocialMedia",
        /// returns false and changes nothing. The "as" casts mean that a body of a non-matching
        /// type is stored as null while still returning true; for "Smartphone", a plain AlertBody
        /// becomes null.
        /// </summary>
        public bool SetAlertBody(IAlertBody alertBody, string kind)
        {
            switch (kind)
            {
                case "Common":
                    _commonAlertBody = alertBody as AlertBody;
                    break;
                case "E-mail":
                    _email = alertBody as AlertBody;
                    break;
                case "Sms":
                    _sms = alertBody as AlertBody;
                    break;
                case "Smartphone":
                    SmartphoneAlertBody = alertBody as SmartphoneAlertBody;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Creates the social media body on first use, so the tweet id and the Facebook payload can
        /// be set in either order without clearing each other; always returns true.
        /// </summary>
        public bool SetTwitterId(string tweetId)
        {
            if (SocialMediaAlertBody == null)
            {
                SocialMediaAlertBody = new SocialMediaAlertBody();
            }

            SocialMediaAlertBody.TwitterId = tweetId;
            return true;
        }

        public bool SetFacebookPayload(string payload)
        {
            if (SocialMediaAlertBody == null)
            {
                SocialMediaAlertBody = new SocialMediaAlertBody();
            }

            SocialMediaAlertBody.FacebookMessage = payload;
            return true;
        }

        /// <summary>
        /// Reports failure as an XML answer string rather than throwing. Any exception, including
        /// one from SmartphoneKindConvertor.ToEnum or from a length check, is logged and returned
        /// as an NOk answer carrying the exception message.
        /// </summary>
        public string AddSmartphonePayload(string payload, string kind)
        {
            try
            {
                payload = Convertor.TrimPhpDotNetUtf8(payload);
                SmartphoneKind smartphoneKind = SmartphoneKindConvertor.ToEnum(kind);
                // Only Iphone and Android have a length limit; any other kind is stored without a
                // check.
                switch (smartphoneKind)
                {
                    case SmartphoneKind.Iphone:
                        if (payload.Length > Constants.PayloadLengthIos)
                        {
                            throw new ArgumentException("Length of payload is too big (max. " + Constants.PayloadLengthIos + " bytes)");
                        }
                        break;
                    case SmartphoneKind.Android:
                        if (payload.Length > Constants.PayloadLengthAndroid)
                        {
                            throw new ArgumentException("Length of payload is too big (max. " + Constants.PayloadLengthAndroid + " bytes)");
                        }
                        break;
                }

                if (SmartphoneAlertBody == null)
                {
                    SmartphoneAlertBody = new SmartphoneAlertBody();
                }

                // The indexer adds or replaces, so a second payload for the same kind overwrites
                // the first.
                SmartphoneAlertBody.SmartphonePayLoads[smartphoneKind] = payload;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return new StandardAnswerMessage(Environment.MachineName, Guid.NewGuid().ToString(), "AddSmartphonePayload", AnswerResult.NOk, new List<string> { ex.Message }).XmlMessage;
            }

            return new StandardAnswerMessage(Environment.MachineName, Guid.NewGuid().ToString(), "AddSmartphonePayload").XmlMessage;
        }

        #endregion

        /// <summary>
        /// Searches the settings twice. The first pass looks for an exact CountryCode and
        /// LanguageCode match; only when that fails, the second pass looks for the entry whose Id
        /// equals defaultDomainEmailSettingsId. Example: item BE/nl with entries {Id 1, BE/fr} and
        /// {Id 2, NL/nl} and default 2 matches nothing in the first pass and picks entry 2. The
        /// method returns null when neither pass matches or no default id is given, and throws only
        /// when the list itself is null.
        /// </summary>
        public MailMessage BuildEmailMessage(List<DomainEmailSettings> domainEmailSettings, int? defaultDomainEmailSettingsId, ConfigurationSettings configurationSettings)
        {
            if (domainEmailSettings == null)
            {
                throw new ApplicationException("No DomainEmailSettings found.");
            }

            foreach (DomainEmailSettings domainSettings in domainEmailSettings)
            {
                if (domainSettings.CountryCode == CountryCode && domainSettings.LanguageCode == LanguageCode)
                {
                    // The template name from the settings is resolved to a full path before
                    // GetEmailMessage builds the message; the subject prefix is later passed to
                    // GetSubject.
                    string fullTemplateFileName = configurationSettings.GetFullPath(domainSettings.AlertEmailSettings.Template);
                    string subjectPrefix = domainSettings.AlertEmailSettings.SubjectPrefix;
                    return GetEmailMessage(fullTemplateFileName, subjectPrefix, MessageType.Email);
                }
            }

            if (defaultDomainEmailSettingsId != null)
            {
                foreach (DomainEmailSettings domainSettings in domainEmailSettings)
                {
                    if (domainSettings.Id == defaultDomainEmailSettingsId)
                    {
                        string fullTemplateFileName = configurationSettings.GetFullPath(domainSettings.AlertEmailSettings.Template);
                        string subjectPrefix = domainSettings.AlertEmailSettings.SubjectPrefix;
                        return GetEmailMessage(fullTemplateFileName, subjectPrefix, MessageType.Email);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike the smartphone and Facebook builders, this one throws when no text can be
        /// produced. The exception text carries the reasons gathered by GetAlertBody, which stay
        /// empty when a body was found but produced no text.
        /// </summary>
        public override string BuildSmsMessage()
        {
            string message = null;
            string errorMessage;
            AlertBody alertBody = GetAlertBody(OutputType.Sms, out errorMessage);
            if (alertBody != null)
            {
                message = CreateSmsMessageFromAlertBody(alertBody);
            }

            if (string.IsNullOrEmpty(message))
            {
                throw new ApplicationException("Message could not be created: " + errorMessage);
            }

            OutputSms = message;
            return message;
        }

        /// <summary>
        /// An explicit payload for the requested kind wins. TryGetValue leaves payLoad null for a
        /// missing kind, so the method then falls through to building the message from the alert
        /// body. OutputIphone or OutputAndroid is set only for those two kinds; other kinds are
        /// returned without being stored, and null is returned when no body resolves.
        /// </summary>
        public override string BuildSmartphoneMessage(SmartphoneKind kind, SmartphoneConfigSettings smartphoneConfigSettings)
        {
            //Payload is explicitly given
            if (SmartphoneAlertBody != null)
            {
                string payLoad;
                SmartphoneAlertBody.SmartphonePayLoads.TryGetValue(kind, out payLoad);
                if (!string.IsNullOrEmpty(payLoad))
                {
                    switch (kind)
                    {
                        case SmartphoneKind.Iphone:
                            OutputIphone = payLoad;
                            break;
                        case SmartphoneKind.Android:
                            OutputAndroid = payLoad;
                            break;
                    }
                    return payLoad;
                }
            }

            //Create payload based on alert message
            string message = null;
            string errorMessage;
            AlertBody alertBody = GetAlertBody(OutputType.Smartphone, out errorMessage);
            if (alertBody != null)
            {
                message = CreateSmartphoneMessageFromAlertBody(alertBody, kind, smartphoneConfigSettings);
            }
            if (message != null)
            {
                switch (kind)
                {
                    case SmartphoneKind.Iphone:
                        OutputIphone = message;
                        break;
                    case SmartphoneKind.Android:
                        OutputAndroid = message;
                        break;
                }
            }

            return message;
        }

        /// <summary>
        /// Reads CommonAlertBody directly, without the channel and ESource resolution that
        /// GetAlertBody applies. When there is neither a stored payload nor a common body, the
        /// method returns whatever OutputFacebook already held.
        /// </summary>
        public override string BuildFacebookMessage()
        {
            if (SocialMediaAlertBody != null && !string.IsNullOrEmpty(SocialMediaAlertBody.FacebookMessage))
            {
                OutputFacebook = SocialMediaAlertBody.FacebookMessage;
                return OutputFacebook;
            }

            AlertBody alertBody = CommonAlertBody;
            if (alertBody != null)
            {
                OutputFacebook = CreateFacebookMessageFromAlertBody(alertBody);
            }

            return OutputFacebook;
        }

        /// <summary>
        /// Reads to the end of the reader. Each known element's subtree goes to the matching
        /// deserializer, and a null result keeps the body already held. Text or CDATA is attributed
        /// to the last element name seen, which is how the CountryCode and LanguageCode values are
        /// picked up. An exception on one node is logged and reading continues, so a malformed
        /// section leaves the others intact.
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
                        switch (element)
                        {
                            case "Common":
                                AlertBody commonAlertBody = AlertBody.Deserialize(xmlReader.ReadSubtree());
                                if (commonAlertBody != null)
                                {
                                    CommonAlertBody = commonAlertBody;
                                }
                                break;
                            case "E-mail":
                                AlertBody emailAlertBody = AlertBody.Deserialize(xmlReader.ReadSubtree());
                                if (emailAlertBody != null)
                                {
                                    EmailAlertBody = emailAlertBody;
                                }
                                break;
                            case "Sms":
                                AlertBody smsAlertBody = AlertBody.Deserialize(xmlReader.ReadSubtree());
                                if (smsAlertBody != null)
                                {
                                    SmsAlertBody = smsAlertBody;
                                }
                                break;
                            case "Smartphone":
                                SmartphoneAlertBody smartphoneAlertBody = SmartphoneAlertBody.DeserializeSmartphoneAlertBody(xmlReader.ReadSubtree());
                                if (smartphoneAlertBody != null)
                                {
                                    SmartphoneAlertBody = smartphoneAlertBody;
                                }
                                break;
                            case "SocialMedia":
                                SocialMediaAlertBody socialMediaAlertBody = SocialMediaAlertBody.Deserialize(xmlReader.ReadSubtree());
                                if (socialMediaAlertBody != null)
                                {
                                    SocialMediaAlertBody = socialMediaAlertBody;
                                }
                                break;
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

        #region Private Methods

        /// <summary>
        /// The base result wins. Only when it is null or empty is a body built from the resolved
        /// e-mail alert body, whose single SourceMessageBodyItem is wrapped in a one-item list for
        /// CreateEmailBody. The base result is returned again when no alert body resolves.
        /// </summary>
        protected override string GetBody(string template)
        {
            string body = base.GetBody(template);
            if (string.IsNullOrEmpty(body))
            {
                string errorMessage;
                AlertBody alertBody = GetAlertBody(OutputType.Email, out errorMessage);
                if (alertBody != null)
                {
                    return CreateEmailBody(template, new List<MessageBodyItem> { alertBody.SourceMessageBodyItem });
                }
            }

            return body;
        }

        /// <summary>
        /// Joins the prefix and the title with a space and trims, so an empty prefix leaves no
        /// leading space (prefix "" and title "Flood" give "Flood"). The kind argument is not used.
        /// Returns null when no e-mail body resolves.
        /// </summary>
        protected override string GetSubject(string prefix, MessageType kind)
        {
            string errorMessage;
            AlertBody alertBody = GetAlertBody(OutputType.Email, out errorMessage);
            if (alertBody != null)
            {
                return (prefix + " " + alertBody.SourceMessageBodyItem.Title).Trim();
            }

            return null;
        }

        /// <summary>
        /// Bodies that are null are skipped entirely, so after a round trip through Deserialize
        /// they stay null rather than becoming empty bodies.
        /// </summary>
        protected override void SerializeProperties(XmlWriter xmlWriter)
        {
            if (_commonAlertBody != null)
            {
                xmlWriter.WriteStartElement("Common");
                _commonAlertBody.Serialize(ref xmlWriter);
                xmlWriter.WriteEndElement();
            }

            if (_email != null)
            {
                xmlWriter.WriteStartElement("E-mail");
                _email.Serialize(ref xmlWriter);
                xmlWriter.WriteEndElement();
            }

            if (_sms != null)
            {
                xmlWriter.WriteStartElement("Sms");
                _sms.Serialize(ref xmlWriter);
                xmlWriter.WriteEndElement();
            }

            if (SmartphoneAlertBody != null)
            {
                xmlWriter.WriteStartElement("Smartphone");
                SmartphoneAlertBody.Serialize(ref xmlWriter);
                xmlWriter.WriteEndElement();
            }

            if (SocialMediaAlertBody != null)
            {
                xmlWriter.WriteStartElement("SocialMedia");
                SocialMediaAlertBody.Serialize(ref xmlWriter);
                xmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Resolution order: first the channel's own body. It is used as is when IsISource is set;
        /// otherwise, when it names an ESource, that file is loaded. If neither gives a body, or
        /// the channel has no body, the common body is tried with the same two rules. errorMessage
        /// only gathers reasons from the common step, and each reason starts with a space. Example:
        /// an SMS body whose ESource file cannot be read leads to the common body, and if Common is
        /// missing the result is null with " No Common defined".
        /// </summary>
        private AlertBody GetAlertBody(OutputType outputType, out string errorMessage)
        {
            AlertBody alertBody = null;
            AlertBody customerAlertBody = null;
            errorMessage = null;
            bool getESource = true;

            switch (outputType)
            {
                case OutputType.Email:
                    customerAlertBody = EmailAlertBody;
                    break;
                case OutputType.Sms:
                    customerAlertBody = SmsAlertBody;
                    break;
                // This assignment compiles because SmartphoneAlertBody derives from AlertBody, so
                // a smartphone body goes through the same ISource/ESource rules.
                case OutputType.Smartphone:
                    customerAlertBody = SmartphoneAlertBody;
                    break;
            }

            if (customerAlertBody != null)
            {
                if (customerAlertBody.IsISource)
                {
                    alertBody = customerAlertBody;
                    getESource = false;
                }
                else if (!string.IsNullOrEmpty(customerAlertBody.ESource))
                {
                    alertBody = CreateMessageFromESource(customerAlertBody.ESource);
                    if (alertBody != null)
                    {
                        getESource = false;
                    }
                }
            }

            if (getESource)
            {
                if (CommonAlertBody != null)
                {
                    if (CommonAlertBody.IsISource)
                    {
                        alertBody = CommonAlertBody;
                    }
                    else if (!string.IsNullOrEmpty(CommonAlertBody.ESource))
                    {
                        alertBody = CreateMessageFromESource(CommonAlertBody.ESource);
                        if (alertBody == null)
                        {
                            errorMessage += " ESource information not available in Common";
                        }
                    }
                    else
                    {
                        errorMessage += " No ISource and ESource defined in Common";
                    }
                }
                else
                {
                    errorMessage += " No Common defined";
                }
            }

            return alertBody;
        }
        
        /// <summary>
        /// XmlReader.Create accepts a file path or a URI. Any failure to open or parse is logged
        /// and yields null, which GetAlertBody treats as "no body".
        /// </summary>
        private static AlertBody CreateMessageFromESource(string fileName)
        {
            try
            {
                XmlReader xmlReader = XmlReader.Create(fileName);

                AlertBody alertBody = AlertBody.Deserialize(xmlReader);
                xmlReader.Close();

                return alertBody;
            }
            catch(Exception ex)
            {
                Logger.LogException(ex);
            }
            return null;
        }
        
        /// <summary>
        /// Title, description and link are joined by single spaces and trimmed, so empty trailing
        /// parts leave no trailing spaces (title "A" with an empty description and link gives "A").
        /// Any exception is logged and turned into null, which BuildSmsMessage then reports as an
        /// exception.
        /// </summary>
        private static string CreateSmsMessageFromAlertBody(AlertBody alertBody)
        {
            try
            {
                return (alertBody.SourceMessageBodyItem.Title + " " + alertBody.SourceMessageBodyItem.Description + " " + alertBody.SourceMessageBodyItem.Link).Trim();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// Only the title and description are used; the link is left out, and
        /// CreateSmartphoneMessage applies the per-kind formatting and settings.
        /// </summary>
        private static string CreateSmartphoneMessageFromAlertBody(AlertBody alertBody, SmartphoneKind kind, SmartphoneConfigSettings smartphoneConfigSettings)
        {
            return CreateSmartphoneMessage(alertBody.SourceMessageBodyItem.Title + " " + alertBody.SourceMessageBodyItem.Description, kind, smartphoneConfigSettings);
        }

        /// <summary>
        /// Only the first image in the list becomes the picture. The serializer settings make
        /// property names camelCase (Message becomes "message") and leave unset properties out of
        /// the JSON.
        /// </summary>
        private static string CreateFacebookMessageFromAlertBody(AlertBody alertBody)
        {
            var facebookPostMessage = new FacebookPostMessage { Description = alertBody.SourceMessageBodyItem.Description, Link = alertBody.SourceMessageBodyItem.Link, Message = alertBody.SourceMessageBodyItem.Title };
            if (alertBody.SourceMessageBodyItem.ImageList.Count > 0)
            {
                facebookPostMessage.Picture = alertBody.SourceMessageBodyItem.ImageList[0].Source;
            }

            var settings = new JsonSerializerSettings
                        {
                            ContractResolver = new CamelCasePropertyNamesContractResolver(), 
                            NullValueHandling = NullValueHandling.Ignore
                        };
            return JsonConvert.SerializeObject(facebookPostMessage, settings);
        }

        #endregion
    }
}
