/*
 * Holds one send/failed/total counter group per output channel and converts the whole set to and
 * from JSON with Json.NET. Each group starts as a fresh instance, but the setters accept null.
 * Readers such as AlertInfo.GetAlertInfo treat a null group as an absent channel.
 */
using System;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Alerts.Output;
using Cylerio.CommonLibrary.Logging;
using Newtonsoft.Json;

namespace Cylerio.ASE.DataModel.Alerts
{
    public class CountOfOutputsCollection
    {
        /// <summary>
        /// Initialised inline, so a new or deserialized collection needs no null checks until a
        /// setter assigns null.
        /// </summary>
        private CountOfOutputs _countOfIphones = new CountOfOutputs();
        private CountOfOutputs _countOfAndroids = new CountOfOutputs();
        private CountOfOutputs _countOfSms = new CountOfOutputs();
        private CountOfOutputs _countOfEmails = new CountOfOutputs();
        private CountOfOutputs _countOfTwitter = new CountOfOutputs();
        private CountOfOutputs _countOfFacebook = new CountOfOutputs();

        public CountOfOutputs CountOfSms
        {
            get { return _countOfSms; }
            set { _countOfSms = value; }
        }

        public CountOfOutputs CountOfEmails
        {
            get { return _countOfEmails; }
            set { _countOfEmails = value; }
        }

        public CountOfOutputs CountOfIphones
        {
            get { return _countOfIphones; }
            set { _countOfIphones = value; }
        }

        public CountOfOutputs CountOfAndroids
        {
            get { return _countOfAndroids; }
            set { _countOfAndroids = value; }
        }

        public CountOfOutputs CountOfTwitter
        {
            get { return _countOfTwitter; }
            set { _countOfTwitter = value; }
        }

        public CountOfOutputs CountOfFacebook
        {
            get { return _countOfFacebook; }
            set { _countOfFacebook = value; }
        }

        /// <summary>
        /// Maps an OutputType to its group. Any value outside the six handled cases returns null,
        /// so callers must check the result before using it.
        /// </summary>
        public CountOfOutputs GetCountOfOutputs(OutputType outputType)
        {
            switch (outputType)
            {
                case OutputType.Email:
                    return CountOfEmails;
                case OutputType.Sms:
                    return CountOfSms;
                case OutputType.Iphone:
                    return CountOfIphones;
                case OutputType.Android:
                    return CountOfAndroids;
                case OutputType.Twitter:
                    return CountOfTwitter;
                case OutputType.Facebook:
                    return CountOfFacebook;
            }
            return null;
        }

        /// <summary>
        /// Json.NET writes the six public count properties, and a null group is written as a JSON
        /// null.
        /// </summary>
        public string SerializeAllOutputs()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Null or empty input returns null without parsing. Malformed JSON is logged and also
        /// returns null, so callers cannot tell the two cases apart. Keys missing from the JSON
        /// keep the constructor's fresh groups, while an explicit null replaces them.
        /// </summary>
        public static CountOfOutputsCollection DeserializeAllOutputs(string input)
        {
            try
            {
                if (string.IsNullOrEmpty(input))
                {
                    return null;
                }
                else
                {
                    var returnValue = JsonConvert.DeserializeObject<CountOfOutputsCollection>(input);
                    return returnValue;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return null;
        }
    }
}
