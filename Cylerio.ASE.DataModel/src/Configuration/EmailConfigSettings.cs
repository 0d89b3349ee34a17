/*
 * Holds retry, recipient and template settings for sending email, each integer with a default and
 * a lower bound. Every integer setter first stores the new value and then, when it is below that
 * property's minimum, replaces it with the default rather than raising it to the minimum.
 * GetTemplate looks up an entry of EmailTemplateList by Id, and Clone copies every setting into a
 * fresh instance through those same setters.
 */
using Cylerio.ASE.CommonLibrary;
using System.Collections.Generic;


namespace Cylerio.ASE.DataModel.Configuration
{
    public class EmailConfigSettings
    {
        /// <summary>
        /// The backing fields are internal, so code in the same assembly can set them directly and
        /// skip the lower-bound check in the setter.
        /// </summary>
        internal int _initialSleepTime = 1000;
        public int InitialSleepTime
        {
            get => _initialSleepTime;

            set
            {
                // Assigning the current value again does nothing. Otherwise a value under 100
                // falls back to 1000, not to 100: setting 50 leaves 1000, while 100 is kept.
                if (_initialSleepTime != value)
                {
                    _initialSleepTime = value;
                    if (_initialSleepTime < 100)
                        _initialSleepTime = 1000;
                }
            }
        }

        internal int _maxSleepTime = 60000;
        public int MaxSleepTime
        {
            get => _maxSleepTime;

            set
            {
                if (_maxSleepTime != value)
                {
                    _maxSleepTime = value;
                    // Same rule with a 60000 default, so 99 becomes 60000. Nothing here keeps
                    // MaxSleepTime above InitialSleepTime.
                    if (_maxSleepTime < 100)
                        _maxSleepTime = 60000;
                }
            }
        }

        internal int _maxNumOfTries = 10;
        public int MaxNumOfTries
        {
            get => _maxNumOfTries;

            set
            {
                if (_maxNumOfTries != value)
                {
                    _maxNumOfTries = value;
                    // Zero or a negative count falls back to 10, so a value set through this
                    // setter is never below one try.
                    if (_maxNumOfTries < 1)
                        _maxNumOfTries = 10;
                }
            }
        }

        internal int _maxNumOfSmtpExceptions = 3;
        public int MaxNumOfSmtpExceptions
        {
            get => _maxNumOfSmtpExceptions;

            set
            {
                if (_maxNumOfSmtpExceptions != value)
                {
                    _maxNumOfSmtpExceptions = value;
                    if (_maxNumOfSmtpExceptions < 1)
                        _maxNumOfSmtpExceptions = 3;
                }
            }
        }

        internal int _maxNumOfRecipients = 1;
        public int MaxNumOfRecipients
        {
            get => _maxNumOfRecipients;

            set
            {
                if (_maxNumOfRecipients != value)
                {
                    _maxNumOfRecipients = value;
                    // Here the fallback equals the minimum, so 0 and -5 both become 1.
                    if (_maxNumOfRecipients < 1)
                        _maxNumOfRecipients = 1;
                }
            }
        }

        internal int _maxNumOfRecipientsInQueue = 100;
        public int MaxNumOfRecipientsInQueue
        {
            get => _maxNumOfRecipientsInQueue;

            set
            {
                if (_maxNumOfRecipientsInQueue != value)
                {
                    _maxNumOfRecipientsInQueue = value;
                    if (_maxNumOfRecipientsInQueue < 1)
                        _maxNumOfRecipientsInQueue = 100;
                }
            }
        }

        private string _defaultAlertTemplatePath = Constants.DefaultAlertTemplatePath;
        public string DefaultAlertTemplatePath
        {
            get => _defaultAlertTemplatePath;

            set => _defaultAlertTemplatePath = value;
        }

        private string _defaultEmailTemplatePath = Constants.DefaultEmailTemplatePath;
        public string DefaultEmailTemplatePath
        {
            get => _defaultEmailTemplatePath;

            set => _defaultEmailTemplatePath = value;
        }

        private string _defaultNewsletterTemplatePath = Constants.DefaultNewsletterTemplatePath;
        public string DefaultNewsletterTemplatePath
        {
            get => _defaultNewsletterTemplatePath;

            set => _defaultNewsletterTemplatePath = value;
        }

        private List<Template> _emailTemplateList = new List<Template>();
        public List<Template> EmailTemplateList
        {
            get => _emailTemplateList;

            set => _emailTemplateList = value;
        }

        public Template GetTemplate(int templateId)
        {
            // Linear scan in list order. With duplicate Ids the first match wins, and null means
            // no template has that Id. A null EmailTemplateList makes the foreach throw.
            foreach (var sTemplate in EmailTemplateList)
            {
                if (sTemplate.Id == templateId)
                    return sTemplate;
            }

            return null;
        }

        public EmailConfigSettings Clone()
        {
            // Values pass through the setters again, so a backing field set directly below its
            // minimum comes out as the default in the clone: a _initialSleepTime of 50 clones as
            // 1000. EmailTemplateList is assigned by reference, so the clone and the original
            // share one list and see each other's additions and removals.
            EmailConfigSettings retval = new EmailConfigSettings()
            {
                InitialSleepTime = this.InitialSleepTime,
                MaxSleepTime = this.MaxSleepTime,
                MaxNumOfTries = this.MaxNumOfTries,
                MaxNumOfSmtpExceptions = this.MaxNumOfSmtpExceptions,
                MaxNumOfRecipients = this.MaxNumOfRecipients,
                MaxNumOfRecipientsInQueue = this.MaxNumOfRecipientsInQueue,
                DefaultAlertTemplatePath = this.DefaultAlertTemplatePath,
                DefaultEmailTemplatePath = this.DefaultEmailTemplatePath,
                DefaultNewsletterTemplatePath = this.DefaultNewsletterTemplatePath,
                EmailTemplateList = this.EmailTemplateList
            };

            return retval;
        }
    }
}
