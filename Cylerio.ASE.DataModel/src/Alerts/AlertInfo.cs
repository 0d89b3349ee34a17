/*
 * Tracks one alert's status, its start and stop times and its per-channel send counts, and writes
 * them as flat XML elements through a caller's XmlWriter. The start time is stamped at
 * construction. Changing the start clears the stop time, so the stop time only holds a value set
 * after the latest start. GetAlertInfo reads the shared CountOfOutputsCollection and skips any
 * channel group that has been set to null.
 */
using System;
using System.Globalization;
using System.Xml;

namespace Cylerio.ASE.DataModel.Alerts
{
	public class AlertInfo
    {
        #region Fields

        private DateTime _dateTimeStart;
        private DateTime _dateTimeStop;
        private AlertStatus _status;

        #endregion

        #region Properties

        public CountOfOutputsCollection AllOutputs { get; set; }
        /// <summary>
        /// Assigning a different start resets the stop time to DateTime.MinValue, so DateTimeStop
        /// must be set after DateTimeStart. Assigning the same value leaves the stop time
        /// untouched.
        /// </summary>
        public DateTime DateTimeStart
        {
            get
            {
                return _dateTimeStart;
            }
            set
            {
                if (_dateTimeStart != value)
                {
                    _dateTimeStart = value;
                    _dateTimeStop = DateTime.MinValue;
                }
            }
        }
        public DateTime DateTimeStop
        {
            get
            { 
                return _dateTimeStop; 
            }
            set
            {
                _dateTimeStop = value;
            }
        }
        public AlertStatus Status
        {
            get
            { 
                return _status; 
            }
            set
            {
                _status = value;
            }
        }
        
        #endregion

        #region Constructors

        /// <summary>
        /// Writes the field directly, bypassing the setter, so the stop time keeps its default
        /// DateTime.MinValue.
        /// </summary>
        public AlertInfo()
        {
            _dateTimeStart = DateTime.Now;
            AllOutputs = new CountOfOutputsCollection();
        }

        #endregion
        
        #region Methods

        /// <summary>
        /// Writes sibling elements at the writer's current position, so the caller must already
        /// have an element open. AllOutputs must be non-null, or the first group check throws.
        /// </summary>
        public void GetAlertInfo(ref XmlWriter xmlWriter)
        {
            xmlWriter.WriteElementString(TagLibrary.CurrentStatusTag, Status.ToString());

            // Each channel writes Send, Failed and Total in that order. A null group writes none
            // of its three elements.
            if (AllOutputs.CountOfEmails != null)
            {
                xmlWriter.WriteElementString(TagLibrary.SendEmailTag, AllOutputs.CountOfEmails.Send.ToString());
                xmlWriter.WriteElementString(TagLibrary.ErrorEmailTag, AllOutputs.CountOfEmails.Failed.ToString());
                xmlWriter.WriteElementString(TagLibrary.TotalEmailTag, AllOutputs.CountOfEmails.Total.ToString());
            }

            if (AllOutputs.CountOfSms != null)
            {
                xmlWriter.WriteElementString(TagLibrary.SendSmsTag, AllOutputs.CountOfSms.Send.ToString());
                xmlWriter.WriteElementString(TagLibrary.ErrorSmsTag, AllOutputs.CountOfSms.Failed.ToString());
                xmlWriter.WriteElementString(TagLibrary.TotalSmsTag, AllOutputs.CountOfSms.Total.ToString());
            }

            if (AllOutputs.CountOfIphones != null)
            {
                xmlWriter.WriteElementString(TagLibrary.SendIphoneTag, AllOutputs.CountOfIphones.Send.ToString());
                xmlWriter.WriteElementString(TagLibrary.ErrorIphoneTag, AllOutputs.CountOfIphones.Failed.ToString());
                xmlWriter.WriteElementString(TagLibrary.TotalIphoneTag, AllOutputs.CountOfIphones.Total.ToString());
            }

            if (AllOutputs.CountOfAndroids != null)
            {
                xmlWriter.WriteElementString(TagLibrary.SendAndroidTag, AllOutputs.CountOfAndroids.Send.ToString());
                xmlWriter.WriteElementString(TagLibrary.ErrorAndroidTag, AllOutputs.CountOfAndroids.Failed.ToString());
                xmlWriter.WriteElementString(TagLibrary.TotalAndroidTag, AllOutputs.CountOfAndroids.Total.ToString());
            }

            if (AllOutputs.CountOfTwitter != null)
            {
                xmlWriter.WriteElementString(TagLibrary.SendTwitterTag, AllOutputs.CountOfTwitter.Send.ToString());
                xmlWriter.WriteElementString(TagLibrary.ErrorTwitterTag, AllOutputs.CountOfTwitter.Failed.ToString());
                xmlWriter.WriteElementString(TagLibrary.TotalTwitterTag, AllOutputs.CountOfTwitter.Total.ToString());
            }

            if (AllOutputs.CountOfFacebook != null)
            {
                // Facebook tag names are built from the generic send and error tags plus the
                // channel name, and its total tag is a literal.
                xmlWriter.WriteElementString(TagLibrary.SendTag + "Facebook", AllOutputs.CountOfFacebook.Send.ToString());
                xmlWriter.WriteElementString(TagLibrary.ErrorTag + "Facebook", AllOutputs.CountOfFacebook.Failed.ToString());
                xmlWriter.WriteElementString("TotalFacebook", AllOutputs.CountOfFacebook.Total.ToString());
            }

            // The format gives the unpadded month, day and 12-hour hour, two-digit minutes,
            // unpadded seconds and an AM/PM marker. The invariant culture keeps the pattern and
            // the marker the same on every machine. A stop time that was never set is written as
            // DateTime.MinValue in this format.
            xmlWriter.WriteElementString(TagLibrary.DateTimeStartedTag, DateTimeStart.ToString("M/d/yyyy h:mm s tt", CultureInfo.InvariantCulture));
            xmlWriter.WriteElementString(TagLibrary.DateTimeEndedTag, DateTimeStop.ToString("M/d/yyyy h:mm s tt", CultureInfo.InvariantCulture));
        }

        #endregion
    }
}
