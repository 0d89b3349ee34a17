/*
 * Holds the SMS retry limits, the message length limit, a confirmation flag and a list of
 * templates. Each numeric setter replaces input below 1 with that field's default. Templates can
 * be looked up by Identifier, and Clone copies the settings into a new instance.
 */
namespace Cylerio.ASE.DataModel.Configuration
{
    using System.Collections.Generic;
    using System.Linq;

    public class SmsConfigSettings
    {
        /// <summary>
        /// These internal fields can be written from inside the assembly without going through the
        /// setters' checks.
        /// </summary>
        internal int initialSleepTime = 1000;
        internal int maxSleepTime = 60000;
        internal int maxNumOfTries = 10;
        internal int maxCharsOfSmsMessage = 160;
        internal bool sendConfirmationSms = false;

        private List<Template> smsTemplateList = new List<Template>();

        /// <summary>
        /// Input below 1 becomes 1000; setting the current value is a no-op.
        /// </summary>
        public int InitialSleepTime
        {
            get { return initialSleepTime; }
            set
            {
                if (initialSleepTime != value)
                {
                    initialSleepTime = value;

                    if (initialSleepTime < 1)
                        initialSleepTime = 1000;
                }
            }
        }

        /// <summary>
        /// Input below 1 becomes 60000.
        /// </summary>
        public int MaxSleepTime
        {
            get { return maxSleepTime; }
            set
            {
                if (maxSleepTime != value)
                {
                    maxSleepTime = value;

                    if (maxSleepTime < 1)
                        maxSleepTime = 60000;
                }
            }
        }

        /// <summary>
        /// Input below 1 becomes 10.
        /// </summary>
        public int MaxNumOfTries
        {
            get { return maxNumOfTries; }
            set
            {
                if (maxNumOfTries != value)
                {
                    maxNumOfTries = value;

                    if (maxNumOfTries < 1)
                        maxNumOfTries = 10;
                }
            }
        }

        /// <summary>
        /// Input below 1 becomes 160.
        /// </summary>
        public int MaxCharsOfSmsMessage
        {
            get { return maxCharsOfSmsMessage; }
            set
            {
                if (maxCharsOfSmsMessage != value)
                {
                    maxCharsOfSmsMessage = value;

                    if (maxCharsOfSmsMessage < 1)
                        maxCharsOfSmsMessage = 160;
                }
            }
        }

        public bool SendConfirmationSms
        {
            get { return sendConfirmationSms; }
            set
            {
                sendConfirmationSms = value;
            }
        }

        public List<Template> SmsTemplateList
        {
            get { return smsTemplateList; }
            set { smsTemplateList = value; }
        }

        /// <summary>
        /// Matches on Identifier, not Id, and returns the first match, or null when none matches.
        /// With two templates of Identifier 4, the one earlier in the list wins.
        /// </summary>
        public Template GetTemplate(int templateId)
        {
            return SmsTemplateList.FirstOrDefault(template => template.Identifier == templateId);
        }
        
        /// <summary>
        /// The clone receives the same list instance as the source, so adding or removing templates
        /// through either object shows in both.
        /// </summary>
        public SmsConfigSettings Clone()
        {
            var result = new SmsConfigSettings
                         {
                             InitialSleepTime = InitialSleepTime,
                             MaxSleepTime = MaxSleepTime,
                             MaxNumOfTries = MaxNumOfTries,
                             MaxCharsOfSmsMessage = MaxCharsOfSmsMessage,
                             SendConfirmationSms = SendConfirmationSms,
                             SmsTemplateList = SmsTemplateList
                         };
            return result;
        }
    }
}
