/*
 * Holds one country and language variant of a message: a list of body items, plus optional
 * prepared payloads for the tweet id, each smartphone kind and the social post. Callers fill it
 * through the IMessageLanguageItemExternal methods. The Build methods then return a prepared
 * payload when one exists and otherwise derive text from the first body item. BuildEmailMessage
 * picks a template and subject prefix from domain email settings and passes them to the base
 * GetEmailMessage, which calls back into GetBody and GetSubject here. SerializeProperties and
 * Deserialize carry the items, codes and payloads through XML.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Xml;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.CommonLibrary.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Cylerio.ASE.DataModel.Alerts.Content
{
    public class MessageLanguageItem : LanguageItemBase, IMessageLanguageItemExternal
    {
        #region private variables

        /// <summary>
        /// Body items in insertion order. Index 0 alone feeds SMS, smartphone, social output and
        /// the email subject, while email bodies use every item.
        /// </summary>
        private readonly List<MessageBodyItem> _messageBodyItems;

        private string _tweetId;

        /// <summary>
        /// Prepared payloads keyed by kind; when present they replace generated smartphone text.
        /// They come from AddSmartphonePayload or Deserialize, and later values overwrite earlier
        /// ones.
        /// </summary>
        private readonly Dictionary<SmartphoneKind, string> _smartphonePayLoads = new Dictionary<SmartphoneKind, string>();

        /// <summary>
        /// Prepared social post text; when non-empty, BuildFacebookMessage returns it unchanged.
        /// </summary>
        private string _facebookMessage;

        #endregion
        #region get/set properties

        public override string TweetId => _tweetId;

        /// <summary>
        /// Exposes the live dictionary, so callers can change the stored payloads directly.
        /// </summary>
        public Dictionary<SmartphoneKind, string> SmartphonePayLoads => _smartphonePayLoads;
        
        public string FacebookMessage => _facebookMessage;
        #endregion
        #region public methods  

        public MessageLanguageItem()
        {
            _messageBodyItems = new List<MessageBodyItem>();
        }

        /// <summary>
        /// Writes OutputEmail, the items, the tweet id and the payloads in that order, leaving out
        /// empty values.
        /// </summary>
        protected override void SerializeProperties(XmlWriter xmlWriter)
        {
            if (OutputEmail != null)
            {
                xmlWriter.WriteElementString("OutputEmail", OutputEmail);
            }

            foreach (var item in _messageBodyItems)
            {
                xmlWriter.WriteStartElement("Item");
                item.Serialize(ref xmlWriter, false);
                xmlWriter.WriteEndElement();
            }

            if (!string.IsNullOrEmpty(TweetId))
            {
                xmlWriter.WriteElementString("TwitterId", TweetId);
            }

            string payload; 
            // TryGetValue sets payload to null when the kind is absent, so reusing the variable
            // never carries the Iphone value into the Android check.
            SmartphonePayLoads.TryGetValue(SmartphoneKind.Iphone, out payload);
            if (!string.IsNullOrEmpty(payload))
            {
                xmlWriter.WriteElementString("IphonePayload", payload);
            }

            SmartphonePayLoads.TryGetValue(SmartphoneKind.Android, out payload);
            if (!string.IsNullOrEmpty(payload))
            {
                xmlWriter.WriteElementString("AndroidPayload", payload);
            }

            if (!string.IsNullOrEmpty(_facebookMessage))
            {
                xmlWriter.WriteElementString("FacebookPayload", _facebookMessage);
            }
        }

        /// <summary>
        /// The stored body is written by SerializeProperties, but GetEmailMessage replaces it
        /// because GetBody here renders the template.
        /// </summary>
        public void SetMessageBody(string messageBody)
        {
            OutputEmail = messageBody;
        }

        /// <summary>
        /// Joins the first item's title, description and link with spaces and trims the result; a
        /// null part adds nothing. "Flood" with a null description and a null link gives "Flood".
        /// OutputSms is assigned before the check, so it is null when ApplicationException is
        /// thrown.
        /// </summary>
        public override string BuildSmsMessage()
        {
            string message = null;
            string messageContent = null;
            if ((_messageBodyItems != null) && _messageBodyItems.Count > 0)
            {
                var messageBodyItem = _messageBodyItems[0];
                if (messageBodyItem != null)
                {
                    message = messageBodyItem.Title + " " + messageBodyItem.Description + " " + messageBodyItem.Link;
                    message = message.Trim();
                }
            }

            OutputSms = message;
            if (string.IsNullOrEmpty(message))
            {
                throw new ApplicationException("Message could not be created: " + messageContent);
            }

            return message;
        }

        /// <summary>
        /// A prepared payload for the kind wins and is returned unchanged. Otherwise the first
        /// item's title and description are joined and wrapped by CreateSmartphoneMessage. Returns
        /// null, with the outputs untouched, when there is no item or the build fails.
        /// </summary>
        public override string BuildSmartphoneMessage(SmartphoneKind kind, SmartphoneConfigSettings smartphoneConfigSettings)
        {
            SmartphonePayLoads.TryGetValue(kind, out var payload);
            if (!string.IsNullOrEmpty(payload))
            {
                switch (kind)
                {
                    case SmartphoneKind.Iphone:
                        OutputIphone = payload;
                        break;
                    case SmartphoneKind.Android:
                        OutputAndroid = payload;
                        break;
                }

                return payload;
            }

            string messageContent = null;
            if ((_messageBodyItems != null) && _messageBodyItems.Count > 0)
            {
                var messageBodyItem = _messageBodyItems[0];
                if (messageBodyItem != null)
                {
                    messageContent = messageBodyItem.Title + " " + messageBodyItem.Description;
                    messageContent = CreateSmartphoneMessage(messageContent, kind, smartphoneConfigSettings);
                }
            }

            if (messageContent != null)
            {
                switch (kind)
                {
                    case SmartphoneKind.Iphone:
                        OutputIphone = messageContent;
                        break;
                    case SmartphoneKind.Android:
                        OutputAndroid = messageContent;
                        break;
                }
            }

            return messageContent;
        }

        /// <summary>
        /// A prepared payload wins. Otherwise the first item becomes a post with the title as
        /// message, plus the description, the link and the first image's source as picture; with no
        /// item the result is null.
        /// </summary>
        public override string BuildFacebookMessage()
        {
            if (!string.IsNullOrEmpty(_facebookMessage))
            {
                OutputFacebook = _facebookMessage;
                return OutputFacebook;
            }

            var fpm = new FacebookPostMessage();
            if ((_messageBodyItems != null) && _messageBodyItems.Count > 0)
            {
                var messageBodyItem = _messageBodyItems[0];
                if (messageBodyItem != null)
                {
                    fpm.Description = messageBodyItem.Description;
                    fpm.Link = messageBodyItem.Link;
                    fpm.Message = messageBodyItem.Title;
                    if (messageBodyItem.ImageList.Count > 0)
                    {
                        fpm.Picture = messageBodyItem.ImageList[0].Source;
                    }

                    // Property names are camel-cased, so Message is written as message and Picture
                    // as picture.
                    var serializerSettings = new JsonSerializerSettings {
                        ContractResolver = new CamelCasePropertyNamesContractResolver()
                    };

                    // Only include properties when they are NOT null
                    serializerSettings.NullValueHandling = NullValueHandling.Ignore;
                    OutputFacebook = JsonConvert.SerializeObject(fpm, serializerSettings);
                    return OutputFacebook;
                }
            }

            return null;
        }

        /// <summary>
        /// First looks for the settings entry whose CountryCode and LanguageCode equal this item's;
        /// string equality is exact and case-sensitive. Any exception on that path, a missing
        /// template file included, is logged and the entry matching defaultDomainEmailSettingsId is
        /// tried instead. Exceptions in that second pass reach the caller. Returns null when
        /// neither entry is found.
        /// </summary>
        public MailMessage BuildEmailMessage(List<DomainEmailSettings> domainEmailSettings, int? defaultDomainEmailSettingsId, ConfigurationSettings configurationSettings, MessageType kind)
        {
            try
            {
                foreach (var domainEmailSettingse in domainEmailSettings)
                {
                    if ((domainEmailSettingse.CountryCode == CountryCode) && (domainEmailSettingse.LanguageCode == LanguageCode))
                    {
                        string template = null;
                        string subject = null;
                        // Only Email and Newsletter choose a template. Any other kind leaves it
                        // null, and the template file check then throws FileNotFoundException.
                        switch (kind)
                        {
                            case MessageType.Email:
                                template = configurationSettings.GetFullPath(domainEmailSettingse.MailEmailSettings.Template);
                                subject = domainEmailSettingse.MailEmailSettings.SubjectPrefix;
                                break;
                            case MessageType.Newsletter:
                                template = configurationSettings.GetFullPath(domainEmailSettingse.NewsletterEmailSettings.Template);
                                subject = domainEmailSettingse.NewsletterEmailSettings.SubjectPrefix;
                                break;
                        }

                        return GetEmailMessage(template, subject, kind);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }

            if (defaultDomainEmailSettingsId != null)
            {
                foreach (var domainEmailSettingse in domainEmailSettings)
                {
                    if (domainEmailSettingse.Id == defaultDomainEmailSettingsId)
                    {
                        string template = null;
                        string subject = null;
                        switch (kind)
                        {
                            case MessageType.Email:
                                template = configurationSettings.GetFullPath(domainEmailSettingse.MailEmailSettings.Template);
                                subject = domainEmailSettingse.MailEmailSettings.SubjectPrefix;
                                break;
                            case MessageType.Newsletter:
                                template = configurationSettings.GetFullPath(domainEmailSettingse.NewsletterEmailSettings.Template);
                                subject = domainEmailSettingse.NewsletterEmailSettings.SubjectPrefix;
                                break;
                        }

                        return GetEmailMessage(template, subject, kind);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Reads nodes until the reader ends and remembers the latest element name, so each text or
        /// CDATA node is assigned by that name. Unknown names are ignored and repeats overwrite. An
        /// exception on one node is logged and reading goes on.
        /// </summary>
        public override void Deserialize(XmlReader xmlReader)
        {
            string nodeName = null;
            while (xmlReader.Read())
            {
                try
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        nodeName = xmlReader.Name;
                        switch (nodeName)
                        {
                            case "Item":
                                // ReadSubtree limits MessageBodyItem parsing to this Item element;
                                // a null result is skipped.
                                var item = MessageBodyItem.Deserialize(xmlReader.ReadSubtree());
                                if (item != null)
                                {
                                    _messageBodyItems.Add(item);
                                }

                                break;
                        }
                    }
                    else if (xmlReader.NodeType == XmlNodeType.CDATA || xmlReader.NodeType == XmlNodeType.Text)
                    {
                        switch (nodeName)
                        {
                            case "CountryCode":
                                CountryCode = xmlReader.Value;
                                break;
                            case "LanguageCode":
                                LanguageCode = xmlReader.Value;
                                break;
                            case "TwitterId":
                                _tweetId = xmlReader.Value;
                                break;
                            case "IphonePayload":
                                SmartphonePayLoads[SmartphoneKind.Iphone] = xmlReader.Value;
                                break;
                            case "AndroidPayload":
                                SmartphonePayLoads[SmartphoneKind.Android] = xmlReader.Value;
                                break;
                            case "FacebookPayload":
                                _facebookMessage = xmlReader.Value;
                                break;
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }
            }
        }
        #endregion
        #region IMessageLanguageItemExternal
        
        /// <summary>
        /// Cleans title, link and description with Convertor.TrimPhpDotNetUtf8 and parses date as
        /// an XML dateTime in UTC; text that cannot be parsed throws FormatException to the caller.
        /// The new item is returned but not stored; AddItem stores it.
        /// </summary>
        public IMessageBodyItem CreateItem(string title, string link, string description, string date)
        {
            title = Convertor.TrimPhpDotNetUtf8(title); 
            link = Convertor.TrimPhpDotNetUtf8(link);
            description = Convertor.TrimPhpDotNetUtf8(description);
            
            return new MessageBodyItem(title, link, description, XmlConvert.ToDateTime(date, XmlDateTimeSerializationMode.Utc), null);
        }

        /// <summary>
        /// Casts to MessageBodyItem, so any other IMessageBodyItem implementation is stored as
        /// null. Always returns true.
        /// </summary>
        public bool AddItem(IMessageBodyItem messageBodyItem)
        {
            _messageBodyItems.Add(messageBodyItem as MessageBodyItem);
            return true;
        }

        /// <summary>
        /// Always returns true; the value is serialized as TwitterId and read back through TweetId.
        /// </summary>
        public bool SetTwitterId(string tweetId)
        {
            _tweetId = tweetId;
            return true;
        }
        
        public bool SetFacebookPayload(string payload)
        {
            _facebookMessage = payload;
            return true;
        }

        /// <summary>
        /// Cleans the payload, maps the kind text to SmartphoneKind and checks the per-kind limit
        /// against the string length. It then stores the payload, replacing any earlier one for
        /// that kind. Returns the XML of a StandardAnswerMessage: the default form on success, or
        /// NOk with the exception message when any step throws.
        /// </summary>
        public string AddSmartphonePayload(string payload, string kind)
        {
            try
            {
                payload = Convertor.TrimPhpDotNetUtf8(payload);

                var smartPhoneKind = SmartphoneKindConvertor.ToEnum(kind);
                switch (smartPhoneKind)
                {
                    case SmartphoneKind.Iphone:
                        if (payload.Length > Constants.PayloadLengthIos)
                        {
                            throw new ArgumentException("Length of payload is greater than " + Constants.PayloadLengthIos + " bytes");
                        }

                        break;
                    case SmartphoneKind.Android:
                        if (payload.Length > Constants.PayloadLengthAndroid)
                        {
                            throw new ArgumentException("Length of payload is greater than " + Constants.PayloadLengthAndroid + " bytes");
                        }

                        break;
                }

                SmartphonePayLoads[smartPhoneKind] = payload;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return new Communication.StandardAnswerMessage(Environment.MachineName, Guid.NewGuid().ToString(), "AddSmartphonePayload", Communication.AnswerResult.NOk, new List<string> { e.Message }).XmlMessage;
            }

            return new Communication.StandardAnswerMessage(Environment.MachineName, Guid.NewGuid().ToString(), "AddSmartphonePayload").XmlMessage;
        }
        #endregion
        #region private methods

        /// <summary>
        /// Renders the template with every body item through the base CreateEmailBody.
        /// </summary>
        protected override string GetBody(string template)
        {
            return CreateEmailBody(template, _messageBodyItems);
        }

        /// <summary>
        /// Newsletter subjects are the prefix, or "Newsletter" when it is empty. Other kinds append
        /// the first item's title: prefix "Alert:" with title "Flood" gives "Alert: Flood". A null
        /// prefix with that title gives "Flood", and an empty prefix with no title falls back to
        /// "E-mail".
        /// </summary>
        protected override string GetSubject(string prefix, MessageType kind)
        {
            string subject;
            if (kind == MessageType.Newsletter)
            {
                subject = string.IsNullOrEmpty(prefix) ? "Newsletter" : prefix;
            }
            else
            {
                subject = prefix;
                if ((_messageBodyItems != null) && (_messageBodyItems.Count > 0) && !string.IsNullOrEmpty(_messageBodyItems[0].Title))
                {
                    subject = subject + " " + _messageBodyItems[0].Title;
                }
                
                subject = subject.Trim();
                if (string.IsNullOrEmpty(subject))
                {
                    subject = "E-mail";
                }
            }

            return subject;
        }
        #endregion
    }
}
