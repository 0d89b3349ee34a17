/*
 * Holds one alert or message through its life: its XML source, the per-language outputs built from
 * it, and the jobs and errors gathered while it is sent. Setting XmlSource parses the XML: the
 * root Id and a few shared elements are handled here, and the rest goes to the subclass's abstract
 * readers. The Build methods render every language item and store all languages in one XML string
 * per output type. ParseOutput reads such a string back onto the matching language items, which
 * the Get methods then serve by country and language code. The job lists and the error list share
 * one lock, so jobs and errors can be added from other threads while counts are updated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Xml;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Alerts.Content;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Errors;
using Cylerio.ASE.DataModel.EventArgs;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.CommonLibrary.DataObjects;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Alerts
{
    /// <summary>
    /// Base of Alert, Message and EmailMessage. Setting XmlSource reads the XML that the sender
    /// gave; the Build methods turn each language item into the e-mail, SMS and smartphone outputs,
    /// kept per language as XML (OutputEmail, OutputSms, OutputSmartphone) so a stored alert can be
    /// read back with ParseOutputs. While it is sent, the alert tracks its jobs and errors.
    /// </summary>
    public abstract class AlertMessageBase : NotifyPropertyChangedObject
    {
        /// <summary>
        /// Tag names shared by WriteOutputs and ParseOutput, so the parser finds the same elements
        /// the writer wrote.
        /// </summary>
        private const string LanguageItemTag = "LanguageItem";
        private const string OutputTag = "Output";
        private const string SubjectTag = "Subject";

        private readonly List<EmailJob> _emailJobs = new List<EmailJob>();
        private readonly List<SmsJob> _smsJobs = new List<SmsJob>();
        private readonly List<IError> _errorList = new List<IError>();
        /// <summary>
        /// Guards _emailJobs, _smsJobs and _errorList; every access to them below takes this lock.
        /// </summary>
        private readonly object _syncObject = new object();
        /// <summary>
        /// Backing field, so SetValues can store the XML without parsing it again.
        /// </summary>
        private string _xmlSource;

        public event EventHandler<IErrorEventArgs> ErrorEvent;

        protected AlertMessageBase()
        {
            // Created up front so Status works on a new object.
            AlertInfo = new AlertInfo();
            LanguageItemList = new List<LanguageItemBase>();
        }

        protected AlertMessageBase(int msDomainId, string messageId) : this()
        {
            MsDomainId = msDomainId;
            MessageId = messageId;
        }

        #region Properties

        public int Id { get; set; }

        public int DomainId { get; set; }

        public int MsDomainId { get; set; }

        public string MessageId { get; set; }

        public ProgramType Program { get; set; }

        public AlertInfo AlertInfo { get; set; }

        public AlertStatus Status
        {
            // Status lives in AlertInfo, so replacing AlertInfo (as SetValues does) also replaces
            // the status.
            get { return AlertInfo.Status; }
            set { AlertInfo.Status = value; }
        }

        public int? SmsAccountId { get; set; }

        public string SmsAccountFrom { get; set; }

        public string OutputSms { get; set; }

        public string OutputEmail { get; set; }

        public string OutputSmartphone { get; set; }

        public Gis GisItem { get; set; }

        public string GisItemXml { get; set; }

        public IList<IError> ErrorList
        {
            // A copy taken under the lock, so callers can enumerate it while errors are being
            // added. Changing the copy does not change the alert.
            get { lock (_syncObject) return _errorList.ToList(); }
        }

        /// <summary>
        /// The XML the alert was sent as; setting it reads the alert's fields from it.
        /// </summary>
        public string XmlSource
        {
            get { return _xmlSource; }
            set
            {
                // The field is set before parsing because ReadXmlSource reads it. Every assignment
                // parses again, and the values read overwrite the current ones.
                _xmlSource = value;
                ReadXmlSource();
            }
        }

        protected List<LanguageItemBase> LanguageItemList { get; }

        #endregion

        #region Reading

        /// <summary>
        /// Sets the values of an alert read from the database; the stored outputs are parsed back
        /// into the language items.
        /// </summary>
        public void SetValues(int id, int domainId, string messageId, AlertInfo alertInfo, string xmlSource,
            string outputSms, string outputEmail, string outputSmartphone, string gisInformation,
            int? smsAccountId, string smsAccountFrom)
        {
            Id = id;
            DomainId = domainId;
            MessageId = messageId;
            AlertInfo = alertInfo;
            // Written to the field, not the property, so the stored XML is kept but not parsed.
            // The fields come from the arguments instead.
            _xmlSource = xmlSource;
            OutputSms = outputSms;
            OutputEmail = outputEmail;
            OutputSmartphone = outputSmartphone;
            SmsAccountId = smsAccountId;
            SmsAccountFrom = smsAccountFrom;
            // GisItemXml keeps the stored text as given. With no GIS information, GisItem and
            // GisItemXml keep whatever values they had.
            if (!string.IsNullOrEmpty(gisInformation))
            {
                GisItem = Gis.Deserialize(XmlReader.Create(new StringReader(gisInformation)));
                GisItemXml = gisInformation;
            }

            // Runs last, so the subclass parses the output strings set just above.
            ParseOutputs();
        }

        /// <summary>
        /// The Id attribute of the root is the message id; Gis, DomainId (the message server's),
        /// SmsAccountId and SmsAccountFrom are read here, other elements and texts by the subclass.
        /// </summary>
        private void ReadXmlSource()
        {
            // Null or empty XML leaves every field as it was.
            if (string.IsNullOrEmpty(_xmlSource))
            {
                return;
            }

            var xmlReader = XmlReader.Create(new StringReader(_xmlSource));
            string elementName = null;
            // Each node is handled inside its own try, so a bad value such as a non-numeric
            // DomainId is logged and reading goes on with the next node. An exception thrown by
            // Read() itself is outside the try and propagates.
            while (xmlReader.Read())
            {
                try
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        if (xmlReader.Depth == 0)
                        {
                            // Only the root's Id attribute is used. If it is missing, the
                            // MessageId from the constructor or SetValues is kept.
                            MessageId = xmlReader.GetAttribute("Id") ?? MessageId;
                            continue;
                        }

                        // Remembered so that the text nodes that follow are routed by this
                        // element's name.
                        elementName = xmlReader.Name;
                        if (elementName == "Gis")
                        {
                            // ReadSubtree hands the Gis element and its children to
                            // Gis.Deserialize. RebuildGisItemXml then reserializes it, so
                            // GisItemXml holds the serializer's output, not the source text.
                            GisItem = Gis.Deserialize(xmlReader.ReadSubtree());
                            RebuildGisItemXml();
                        }
                        else
                        {
                            ReadXmlElement(xmlReader);
                        }
                    }
                    else if (xmlReader.NodeType == XmlNodeType.Text || xmlReader.NodeType == XmlNodeType.CDATA)
                    {
                        switch (elementName)
                        {
                            // Sets MsDomainId. DomainId is only set through SetValues or its
                            // setter.
                            case "DomainId":
                                MsDomainId = XmlConvert.ToInt32(xmlReader.Value);
                                break;
                            case "SmsAccountId":
                                SmsAccountId = XmlConvert.ToInt32(xmlReader.Value);
                                break;
                            case "SmsAccountFrom":
                                SmsAccountFrom = xmlReader.Value;
                                break;
                            default:
                                // Any other text goes to the subclass together with the last
                                // element name seen.
                                ReadXmlElementInnerText(xmlReader, elementName);
                                break;
                        }
                    }
                }
                catch (Exception exception)
                {
                    Logger.LogException(exception);
                }
            }
        }

        protected abstract void ReadXmlElement(XmlReader xmlReader);

        protected abstract void ReadXmlElementInnerText(XmlReader xmlReader, string elementName);

        public void RebuildGisItemXml()
        {
            // With no GIS item the XML is cleared too, so the two stay in step.
            if (GisItem == null)
            {
                GisItemXml = null;
                return;
            }

            var stringWriter = new StringWriter();
            // No XML declaration, so the text is a bare fragment.
            var xmlWriter = XmlWriter.Create(stringWriter, new XmlWriterSettings { OmitXmlDeclaration = true });
            GisItem.Serialize(ref xmlWriter);
            // Closing flushes the writer; without it the StringWriter could be missing the end of
            // the XML.
            xmlWriter.Close();

            GisItemXml = stringWriter.ToString();
        }

        #endregion

        #region Outputs

        public LanguageItemBase GetLanguageItem(string countryCode, string languageCode)
        {
            // Codes are compared exactly, with case counting. If two items share a pair, the first
            // one wins; if none matches, the result is null.
            return LanguageItemList.FirstOrDefault(item => item.CountryCode == countryCode && item.LanguageCode == languageCode);
        }

        public abstract void ParseOutputs();

        public abstract void BuildEmailMessages(List<DomainEmailSettings> domainEmailSettings, int? defaultDomainEmailSettingsId, ConfigurationSettings configurationSettings);

        /// <summary>
        /// Builds the SMS text of each language item once; a language that gives none is an error.
        /// </summary>
        public virtual void BuildSmsMessages()
        {
            // Runs once: an OutputSms already set, e.g. by SetValues from stored data, is kept and
            // nothing is rebuilt.
            if (!string.IsNullOrEmpty(OutputSms))
            {
                return;
            }

            // If a language's build throws, BuildOutput records and raises the error and returns
            // null. WriteOutputs then drops the null, so that language gets no Output element.
            OutputSms = WriteOutputs(item => new[] { new KeyValuePair<string, string>(OutputTag, BuildOutput(item.BuildSmsMessage, "Sms")) });
        }

        /// <summary>
        /// Builds the iPhone and Android payloads of each language item once.
        /// </summary>
        public virtual void BuildSmartphoneMessages(SmartphoneConfigSettings smartphoneConfigSettings)
        {
            if (!string.IsNullOrEmpty(OutputSmartphone))
            {
                return;
            }

            // Each language item gets one element per smartphone kind, named with
            // SmartphoneKindConvertor's string, which ParseOutput looks up by the same name. A
            // kind whose build fails is left out while the other kind is still written.
            OutputSmartphone = WriteOutputs(item => new[] { SmartphoneKind.Iphone, SmartphoneKind.Android }.Select(kind =>
                new KeyValuePair<string, string>(SmartphoneKindConvertor.ToString(kind),
                    BuildOutput(() => item.BuildSmartphoneMessage(kind, smartphoneConfigSettings), "Smartphone"))));
        }

        /// <summary>
        /// Puts the outputs written by a Build method back into the language items.
        /// </summary>
        public void ParseOutput(string output, OutputType outputType)
        {
            // Null or empty output leaves the language items unchanged.
            if (string.IsNullOrEmpty(output))
            {
                return;
            }

            var document = new XmlDocument();
            // Malformed XML throws from LoadXml; nothing here catches it.
            document.LoadXml(output);
            foreach (XmlElement element in document.GetElementsByTagName(LanguageItemTag))
            {
                // Entries are matched to language items by their CountryCode and LanguageCode
                // children, and a missing child is passed as null. Entries with no matching item
                // in this alert are skipped.
                var item = GetLanguageItem(element["CountryCode"]?.InnerText, element["LanguageCode"]?.InnerText);
                if (item == null)
                {
                    continue;
                }

                switch (outputType)
                {
                    case OutputType.Email:
                        if (element[OutputTag] != null)
                        {
                            // E-mail output is base64 of UTF-8 text, while SMS and smartphone
                            // outputs are stored as plain text. The subject is read only when an
                            // Output element exists.
                            item.OutputEmail = Encoding.UTF8.GetString(Convert.FromBase64String(element[OutputTag].InnerText));
                            item.SubjectEmail = element[SubjectTag]?.InnerText;
                        }
                        break;
                    case OutputType.Sms:
                        item.OutputSms = element[OutputTag]?.InnerText;
                        break;
                    case OutputType.Smartphone:
                        item.OutputIphone = element[SmartphoneKindConvertor.ToString(SmartphoneKind.Iphone)]?.InnerText;
                        item.OutputAndroid = element[SmartphoneKindConvertor.ToString(SmartphoneKind.Android)]?.InnerText;
                        break;
                }
            }
        }

        public MailMessage GetEmailMessage(string countryCode, string languageCode)
        {
            var item = GetLanguageItem(countryCode, languageCode);
            // Returns null when the language is unknown or no e-mail was built for it.
            if (item == null || string.IsNullOrEmpty(item.OutputEmail))
            {
                return null;
            }

            return LanguageItemBase.CreateEmailMessage(item.OutputEmail, item.SubjectEmail);
        }

        public string GetSmsMessage(string countryCode, string languageCode)
        {
            return GetLanguageItem(countryCode, languageCode)?.OutputSms;
        }

        public string GetSmartphoneMessage(string countryCode, string languageCode, SmartphoneKind kind)
        {
            var item = GetLanguageItem(countryCode, languageCode);
            if (item == null)
            {
                return null;
            }

            return kind == SmartphoneKind.Iphone ? item.OutputIphone : item.OutputAndroid;
        }

        public string GetSocialMediaMessage(string countryCode, string languageCode, SocialMediaKind kind)
        {
            var item = GetLanguageItem(countryCode, languageCode);
            if (item == null)
            {
                return null;
            }

            // Twitter gets the item's TweetId rather than message text. Any other kind gets the
            // stored OutputFacebook or, if that is null, a message built on the spot.
            return kind == SocialMediaKind.Twitter ? item.TweetId : item.OutputFacebook ?? item.BuildFacebookMessage();
        }

        public bool HasSmartphoneOutput(SmartphoneKind kind)
        {
            // True if at least one language has output for that kind; false when there are no
            // language items.
            return LanguageItemList.Any(item => !string.IsNullOrEmpty(kind == SmartphoneKind.Iphone ? item.OutputIphone : item.OutputAndroid));
        }

        public static string GetStatusString(AlertStatus status)
        {
            // Only these three states get a string, which is their enum name; any other status
            // gives null.
            switch (status)
            {
                case AlertStatus.Running:
                case AlertStatus.Completed:
                case AlertStatus.Failed:
                    return status.ToString();
                default:
                    return null;
            }
        }

        private string BuildOutput(Func<string> build, string kind)
        {
            try
            {
                // Any exception becomes an Error tagged with MessageId and the kind name ("Sms" or
                // "Smartphone") and is raised through ErrorEvent at once. The method then returns
                // null so the caller leaves that output out.
                return build();
            }
            catch (Exception exception)
            {
                AddError(new Error(MessageId, kind, exception), true);
                return null;
            }
        }

        /// <summary>
        /// Writes one LanguageItem per item, in list order, each with CountryCode and LanguageCode
        /// children even when it has no outputs. Null output values are skipped, so an element is
        /// absent rather than empty. With no language items the result is just the empty root
        /// element.
        /// </summary>
        private string WriteOutputs(Func<LanguageItemBase, IEnumerable<KeyValuePair<string, string>>> outputs)
        {
            var stringWriter = new StringWriter();
            using (var writer = XmlWriter.Create(stringWriter, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement(TagLibrary.LanguageItemsTag);
                foreach (var item in LanguageItemList)
                {
                    writer.WriteStartElement(LanguageItemTag);
                    writer.WriteElementString("CountryCode", item.CountryCode);
                    writer.WriteElementString("LanguageCode", item.LanguageCode);
                    foreach (var output in outputs(item).Where(output => output.Value != null))
                    {
                        writer.WriteElementString(output.Key, output.Value);
                    }

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

            // Read after the using block ends, because disposing the writer flushes the closing
            // tags into stringWriter.
            return stringWriter.ToString();
        }

        #endregion

        #region Jobs and errors

        public void AddEmailJob(EmailJob job)
        {
            // Kept until UpdateCountAndErrors finds the job done and removes it.
            lock (_syncObject) _emailJobs.Add(job);
        }

        public void AddSmsJob(SmsJob job)
        {
            lock (_syncObject) _smsJobs.Add(job);
        }

        /// <summary>
        /// Takes the errors of a finished smartphone job; its counts are added by the caller.
        /// </summary>
        public void AddSmartphoneJob(SmartphoneJob job)
        {
            AddJobErrors(job);
        }

        public void AddSocialMediaJob(SocialMediaJob job)
        {
            // Social media jobs, like smartphone jobs, are not stored. Only their errors are
            // taken, each one raised through ErrorEvent, so the finished checks and count updates
            // cover only e-mail and SMS jobs.
            AddJobErrors(job);
        }

        public bool AreEmailJobsFinished
        {
            // All() is true for an empty list, so this also reports finished when there are no
            // e-mail jobs or all of them have been removed.
            get { lock (_syncObject) return _emailJobs.All(job => job.IsJobDone); }
        }

        public bool AreSmsJobsFinished
        {
            get { lock (_syncObject) return _smsJobs.All(job => job.IsJobDone); }
        }

        /// <summary>
        /// Adds the counts and errors of the finished e-mail jobs to the alert and forgets them.
        /// </summary>
        public void UpdateCountAndErrorsEmails()
        {
            // Jobs that are not done yet stay in the list for a later call.
            UpdateCountAndErrors(_emailJobs, AlertInfo.AllOutputs.CountOfEmails);
        }

        public void UpdateCountAndErrorsSmses()
        {
            UpdateCountAndErrors(_smsJobs, AlertInfo.AllOutputs.CountOfSms);
        }

        /// <summary>
        /// Keeps the error and, when raiseEvent is true, hands it to the ErrorEvent handlers.
        /// </summary>
        public void AddError(IError error, bool raiseEvent)
        {
            // Only the list change is locked. The event is raised outside the lock, so a slow
            // handler does not hold up other threads adding jobs or errors.
            lock (_syncObject) _errorList.Add(error);
            if (raiseEvent)
            {
                ErrorEvent?.Invoke(this, new IErrorEventArgs(error));
            }
        }

        /// <summary>
        /// Ends the alert: its status is Completed unless it failed, and it gets its stop time.
        /// </summary>
        public void StopAlert()
        {
            // A Failed status is kept; any other status becomes Completed. The stop time is local
            // time and is set on every call, so calling again moves it.
            if (Status != AlertStatus.Failed)
            {
                Status = AlertStatus.Completed;
            }

            AlertInfo.DateTimeStop = DateTime.Now;
        }

        private void UpdateCountAndErrors<T>(List<T> jobs, Output.CountOfOutputs countOfOutputs) where T : IJob
        {
            List<T> finished;
            lock (_syncObject)
            {
                // Done jobs are picked and removed inside the lock, so each finished job is
                // counted once even when two updates run at the same time. E.g. three jobs, two
                // done with DoneListCount 5 and 2 and DoneWithErrorListCount 1 and 0, add 7 to
                // Send and 1 to Failed, and the third job stays.
                finished = jobs.Where(job => job.IsJobDone).ToList();
                jobs.RemoveAll(finished.Contains);
            }

            foreach (var job in finished)
            {
                countOfOutputs.Send += job.DoneListCount;
                countOfOutputs.Failed += job.DoneWithErrorListCount;
                AddJobErrors(job);
            }
        }

        private void AddJobErrors(IJob job)
        {
            // Each job error is kept and raised one by one, the same path that BuildOutput's
            // errors take.
            foreach (var error in job.ErrorList)
            {
                AddError(error, true);
            }
        }

        #endregion
    }
}
