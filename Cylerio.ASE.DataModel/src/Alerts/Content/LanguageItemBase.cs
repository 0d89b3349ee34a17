/*
 * Base for one country and language variant of content. It keeps the rendered output for each
 * channel and turns body items into email HTML, smartphone JSON payloads and XML. Serialize writes
 * a LanguageItem element holding the codes, and subclasses add their own children through
 * SerializeProperties. GetEmailMessage runs GetBody, then GetSubject, then CreateEmailMessage;
 * subclasses override the first two to render templates. CreateEmailBody fills a template file's
 * ##keyword## placeholders once per body item through ReplaceKeywords, and CreateSmartphoneMessage
 * shortens payloads to fit size caps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Xml;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.CommonLibrary.DataObjects;
using Cylerio.CommonLibrary.Logging;
using Newtonsoft.Json;

namespace Cylerio.ASE.DataModel.Alerts.Content
{
    public abstract class LanguageItemBase : NotifyPropertyChangedObject
    {
        #region protected variables

        /// <summary>
        /// Placeholder names are matched by prefix in ReplaceKeywords, so ##title##,
        /// ##description:100## and ##image2## all match. begin_ and end_ variants wrap optional
        /// sections.
        /// </summary>
        protected const string Title = "title";
        protected const string Link = "link";
        protected const string Description = "description";
        protected const string Image = "image";
        protected const string Date = "date";
        /// <summary>
        /// These markers delimit the template part repeated once per body item; text before and
        /// after them is emitted once.
        /// </summary>
        protected const string BeginBlock = "##begin_block##";
        protected const string EndBlock = "##end_block##";
        /// <summary>
        /// Element name that wraps each serialized language item.
        /// </summary>
        public const string LanguageItemTag = "LanguageItem";

        #endregion

        #region get/set properties

        public abstract string TweetId { get; }
        public string CountryCode { get; set; }

        public string LanguageCode { get; set; }

        public string OutputSms { get; set; }

        public string OutputEmail { get; set; }

        public string SubjectEmail { get; set; }

        public string OutputIphone { get; set; }

        public string OutputAndroid { get; set; }

        public string OutputFacebook { get; set; }

        /// <summary>
        /// True only when both codes are null or empty; either code on its own makes the item
        /// non-empty.
        /// </summary>
        public bool IsEmpty => string.IsNullOrEmpty(LanguageCode) && string.IsNullOrEmpty(CountryCode);
        
        #endregion

        #region public methods

        public abstract string BuildSmsMessage();

        public abstract string BuildSmartphoneMessage(SmartphoneKind kind, SmartphoneConfigSettings smartphoneConfigSettings);

        public abstract string BuildFacebookMessage();

        public abstract void Deserialize(XmlReader reader);

        /// <summary>
        /// Codes are written before the subclass elements and left out when null or empty, so
        /// readers must treat them as optional.
        /// </summary>
        public void Serialize(XmlWriter writer)
        {
            writer.WriteStartElement(LanguageItemTag);
            
            if (!string.IsNullOrEmpty(LanguageCode))
            {
                writer.WriteElementString("LanguageCode", LanguageCode);
            }
            if (!string.IsNullOrEmpty(CountryCode))
            {
                writer.WriteElementString("CountryCode", CountryCode);
            }

            SerializeProperties(writer);
            
            writer.WriteEndElement();
        }

        /// <summary>
        /// The kind reaches only GetSubject. An empty body makes CreateEmailMessage throw
        /// ArgumentException, and the outputs are assigned only after success, so a failure leaves
        /// OutputEmail and SubjectEmail unchanged.
        /// </summary>
        public virtual MailMessage GetEmailMessage(string emailTemplate, string subjectPrefix, MessageType kind)
        {
            var body = GetBody(emailTemplate);
            var subject = GetSubject(subjectPrefix, kind);
            var emailMessage = CreateEmailMessage(body, subject);
            if (emailMessage == null)
            {
                throw new ApplicationException("Email message is empty");
            }
            
            OutputEmail = emailMessage.Body;
            SubjectEmail = subject;
            return emailMessage;
        }

        /// <summary>
        /// Builds an HTML MailMessage with no sender or recipients set; a null or empty body throws
        /// ArgumentException instead of returning null.
        /// </summary>
        public static MailMessage CreateEmailMessage(string body, string subject)
        {
            MailMessage returnValue;
            if (!string.IsNullOrEmpty(body))
            {
                returnValue = new MailMessage
                {
                    Subject = subject,
                    IsBodyHtml = true,
                    Body = body
                }; 
            }
            else
            {
                throw new ArgumentException("Body is empty");
            }

            return returnValue;
        }

        #endregion
        #region protected methods

        /// <summary>
        /// Subclasses write their child elements here, inside the LanguageItem element that
        /// Serialize has already opened.
        /// </summary>
        protected abstract void SerializeProperties(XmlWriter writer);

        protected string CreateBodyFromTemplate(string template, List<MessageBodyItem> bodyItems)
        {
            return CreateEmailBody(template, bodyItems);
        }

        /// <summary>
        /// Reads the whole template file. A missing file throws FileNotFoundException and an empty
        /// one throws ArgumentException. Text before ##begin_block## is copied once, the block is
        /// filled once per item in list order, and the text after ##end_block## follows once. When
        /// either marker is missing, the entire template is the block and repeats per item. With no
        /// markers and an empty list, the result is null.
        /// </summary>
        protected string CreateEmailBody(string emailTemplate, List<MessageBodyItem> itemList)
        {
            string body = null;
            if (File.Exists(emailTemplate))
            {
                string template;
                using (var sr = new StreamReader(emailTemplate))
                {
                    template = sr.ReadToEnd();
                }

                if (!string.IsNullOrEmpty(template))
                {
                    var idx1 = template.IndexOf(BeginBlock);
                    var idx2 = template.IndexOf(EndBlock);
                    string block;
                    if ((idx1 >= 0) && (idx2 > 0))
                    {
                        body += template.Substring(0, idx1);

                        // The block starts right after the begin marker and stops just before the
                        // end marker, so neither marker reaches the output.
                        block = template.Substring(idx1 + BeginBlock.Length, idx2 - (idx1 + BeginBlock.Length));
                    }
                    else
                    {
                        block = template;
                    }

                    foreach (var messageBodyItem in itemList)
                    {
                        // Records every ## position in a fresh copy of the block. Each scan
                        // resumes two past the last hit, so "####" yields two markers, not three.
                        var indexes = new List<int>();
                        var newBlock = block;
                        var idx = -2;
                        do
                        {
                            idx = newBlock.IndexOf("##", idx + 2);
                            if (idx >= 0)
                            {
                                indexes.Add(idx);
                            }
                        } while (idx >= 0);

                        // Adjacent markers are paired from the end backwards. Each replacement
                        // then only changes text after positions still to be visited, so earlier
                        // indexes stay valid. Plain text lying between two placeholders is also
                        // tried as a pair and simply matches no keyword.
                        for (var i = indexes.Count - 1; i > 0; i--)
                        {
                            var index1 = indexes[i - 1];
                            var index2 = indexes[i];
                            var keyword = newBlock.Substring(index1 + 2, index2 - (index1 + 2));
                            
                            var endBegin1 = 0;
                            var endBegin2 = 0;
                            string endKeyword = null;
                            // The marker pair just after the keyword is its possible end tag, and
                            // the pair two back is its begin tag. A tag is therefore recognised
                            // only when one stretch of plain text separates it from the keyword.
                            // In ##begin_title##<b>##title##</b>##end_title## the markers sit at
                            // 0, 13, 18, 25, 31 and 42. At i = 3 the keyword is title, the end tag
                            // spans 31–42 and the begin tag spans 0–13.
                            if (i + 2 < indexes.Count)
                            {
                                endBegin1 = indexes[i+1];
                                endBegin2 = indexes[i+2];
                                endKeyword = newBlock.Substring(endBegin1+2, endBegin2-endBegin1-2);
                            }

                            var beginBegin1 = 0;
                            var beginBegin2 = 0;
                            string beginKeyword = null;
                            if (i - 3 >= 0)
                            {
                                beginBegin1 = indexes[i-3];
                                beginBegin2 = indexes[i-2];
                                beginKeyword = newBlock.Substring(beginBegin1+2, beginBegin2-beginBegin1-2);
                            }
                            
                            // All five names are tried on the same pair. No name is a prefix of
                            // another, so at most one matches and the other calls return the block
                            // unchanged.
                            newBlock = ReplaceKeywords(Title, newBlock, messageBodyItem, keyword, index1, index2, beginKeyword, beginBegin1, beginBegin2, endKeyword, endBegin1, endBegin2);
                            newBlock = ReplaceKeywords(Description, newBlock, messageBodyItem, keyword, index1, index2, beginKeyword, beginBegin1, beginBegin2, endKeyword, endBegin1, endBegin2);
                            newBlock = ReplaceKeywords(Link, newBlock, messageBodyItem, keyword, index1, index2, beginKeyword, beginBegin1, beginBegin2, endKeyword, endBegin1, endBegin2);
                            newBlock = ReplaceKeywords(Date, newBlock, messageBodyItem, keyword, index1, index2, beginKeyword, beginBegin1, beginBegin2, endKeyword, endBegin1, endBegin2);
                            newBlock = ReplaceKeywords(Image, newBlock, messageBodyItem, keyword, index1, index2, beginKeyword, beginBegin1, beginBegin2, endKeyword, endBegin1, endBegin2);
                        }

                        body += newBlock;
                    }
                    
                    if (idx2 > 0)
                    {
                        body += template.Substring(idx2 + EndBlock.Length);
                    }
                }
                else
                {
                    throw new ArgumentException("Template Is Empty", template);
                }
            }
            else
            {
                throw new FileNotFoundException("No Template Found", emailTemplate);
            }

            return body;
        }

        /// <summary>
        /// CRLF is replaced first so that it yields a single &lt;br&gt;; the later passes catch
        /// lone LF and lone CR. "a\r\nb\nc" becomes "a&lt;br&gt;b&lt;br&gt;c".
        /// </summary>
        protected static string ConvertTextToHtml(string text)
        {
            var regex = new Regex($@"\r\n");
            var html1 = regex.Replace(text, @"<br>");

            regex = new Regex($@"\n");
            var html2 = regex.Replace(html1, @"<br>");

            regex = new Regex($@"\r");
            return regex.Replace(html2, @"<br>");
        }

        /// <summary>
        /// Acts only when keyword starts with searchKeyword; every index points at a ## marker in
        /// content. With a value, the placeholder becomes the value, and adjacent begin_ and end_
        /// tags for the same name are stripped while their inner text stays. Without a value, a
        /// matching begin/end pair deletes everything from the begin tag through the end tag. With
        /// no such pair, the placeholder stays in the output.
        /// </summary>
        protected static string ReplaceKeywords(string searchKeyword, string content, MessageBodyItem messageBodyItem, string keyword, int index1, int index2, string beginKeyword, int beginKeywordIndex1, int beginKeywordIndex2, string endKeyword, int endKeywordIndex1, int endKeywordIndex2)
        {
            if (keyword.StartsWith(searchKeyword))
            {
                string word = null;
                if (searchKeyword == Title)
                {
                    word = messageBodyItem.Title;
                }
                else if (searchKeyword == Link)
                {
                    word = messageBodyItem.Link;
                }
                else if (searchKeyword == Description)
                {
                    if (messageBodyItem.Description != null)
                    {
                        var newDescription = ConvertTextToHtml(messageBodyItem.Description);
                        word = newDescription;
                        // A ":N" suffix keeps the first N characters of the HTML description, then
                        // cuts back to the last space. For "Storm warning for the coast" and
                        // description:10, the text becomes "Storm warn" and then "Storm". If N is
                        // not a number or lies outside 1 to length−1, the full text is kept.
                        var idx = keyword.IndexOf(':') + 1;
                        if (idx > 0)
                        {
                            if ((int.TryParse(keyword.Substring(idx), out var amount)) && (amount > 0) && (amount < word.Length))
                            {
                                word = newDescription.Remove(amount);
                                var idx2 = word.LastIndexOf(' ');
                                if (idx2 > 0)
                                {
                                    word = word.Remove(idx2);
                                }
                            }
                        }
                    }
                }
                else if (searchKeyword == Date)
                {
                    // DateTime.MinValue counts as no date and leaves word null, so an optional
                    // section is dropped.
                    if (messageBodyItem.Date != DateTime.MinValue)
                    {
                        // Text after the first colon is a composite format for string.Format, such
                        // as date:{0:yyyy-MM-dd}. Without it, DateTime.ToString uses the current
                        // culture.
                        var idx = keyword.IndexOf(':') + 1;
                        string format = null;
                        if (idx > 0)
                        {
                            format = keyword.Substring(idx, keyword.Length - idx);
                        }

                        word = string.IsNullOrEmpty(format) ? messageBodyItem.Date.ToString() : string.Format(format, messageBodyItem.Date);
                    }
                }
                else if (searchKeyword == Image && Int32.TryParse(keyword.Substring(Image.Length), out var id) && id > 0)
                {
                    foreach (var alertImage in messageBodyItem.ImageList)
                    {
                        if (alertImage.Id == id)
                        {
                            word = alertImage.Source;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(word))
                {
                    // Always remove first the end keyword, otherwise chances that the begin-end tag is in reverse order
                    if (endKeyword != null && endKeyword.StartsWith("end_" + searchKeyword))
                    {
                        content = content.Remove(endKeywordIndex1, endKeywordIndex2 - endKeywordIndex1 + 2);
                    }
                    
                    // The length index2 − index1 + 2 covers the whole placeholder, both ## pairs
                    // included; the value is inserted at the same offset.
                    content = content.Remove(index1, index2 - index1 + 2);
                    content = content.Insert(index1, word);

                    // The begin tag lies before index1, so removing it last leaves the offsets
                    // used by the earlier edits intact.
                    if (beginKeyword != null && beginKeyword.StartsWith("begin_" + searchKeyword))
                    {
                        content = content.Remove(beginKeywordIndex1, beginKeywordIndex2 - beginKeywordIndex1 + 2);
                    }
                }
                else 
                {
                    if (beginKeyword != null
                        && endKeyword != null
                        && beginKeyword.StartsWith("begin_" + searchKeyword)
                        && endKeyword.StartsWith("end_" + searchKeyword))
                    {
                        // Begin and end tags found. Remove all
                        content = content.Remove(beginKeywordIndex1, endKeywordIndex2 - beginKeywordIndex1 + 2);
                    }
                }
            }

            return content;
        }

        /// <summary>
        /// Trims the text and wraps it as a JSON payload for the given kind; any other kind gives
        /// null. When the payload exceeds its cap, the message is shortened by the overflow and the
        /// payload is rebuilt. JSON escaping only lengthens text, so dropping n message characters
        /// removes at least n payload characters and the result fits. Any exception, such as an
        /// overflow longer than the message, is logged and null is returned.
        /// </summary>
        protected static string CreateSmartphoneMessage(string content, SmartphoneKind kind, SmartphoneConfigSettings smartphoneConfigSettings)
        {
            try
            {
                var message = content;
                message = message.Trim();

                string json = null;
                switch (kind)
                {
                    case SmartphoneKind.Iphone:
                       // https://developer.apple.com/library/content/documentation/NetworkingInternet/Conceptual/RemoteNotificationsPG/PayloadKeyReference.html
                           json = CreateIphonePayload(message, smartphoneConfigSettings);
                           // For example, a 300-character payload drops the last 44 message
                           // characters before it is rebuilt.
                           if (json.Length > 256)
                           {
                               message = message.Remove(message.Length - (json.Length - 256));
                               json = CreateIphonePayload(message, smartphoneConfigSettings);
                           }
                           break;

                    case SmartphoneKind.Android:
                        //https://firebase.google.com/docs/cloud-messaging/concept-options
                        json = "{\"data\":{\"body\":" + JsonConvert.ToString(message) + "}}";

                        if (json.Length > 4096)
                        {
                            message = message.Remove(message.Length - (json.Length - 4096));
                            json = "{\"data\":{\"body\":" + JsonConvert.ToString(message) + "}}";
                        }
                        break;
                }

                return json;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }

            return null;
        }

        /// <summary>
        /// The base body is the current OutputEmail and ignores the template, while the base
        /// subject is just the prefix. MessageLanguageItem overrides both.
        /// </summary>
        protected virtual string GetBody(string template)
        {
            return OutputEmail;
        }

        protected virtual string GetSubject(string prefix, MessageType kind)
        {
            return prefix;
        }
        #endregion
        #region private methods

        /// <summary>
        /// Builds an aps object whose alert is the JSON-quoted, escaped message. It adds "badge":1
        /// and "sound":"default" only when the settings enable them.
        /// </summary>
        private static string CreateIphonePayload(string smartphoneMessage, SmartphoneConfigSettings smartphoneConfigSettings)
        {
            var message = "{\"aps\":{\"alert\":" + JsonConvert.ToString(smartphoneMessage);
            if (smartphoneConfigSettings.DefaultBadgeEnabled)
            {
                message += ",\"badge\":1";
            }

            if (smartphoneConfigSettings.DefaultSoundEnabled)
            {
                message += ",\"sound\":\"default\"";
            }

            message += "}}";
            return message;
        }

        #endregion
    }
}
