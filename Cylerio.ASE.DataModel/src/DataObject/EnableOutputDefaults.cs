/*
 * Holds four on/off flags, one per output channel. They are converted to and from JSON with
 * Json.NET and can be copied from another instance with Sync.
 */
using System;
using Cylerio.CommonLibrary.Logging;
using Newtonsoft.Json;

namespace Cylerio.ASE.DataModel.DataObject
{
    public class EnableOutputDefaults
    {
        public bool EnableEmail { get; set; }

        public bool EnableSms { get; set; }

        public bool EnableSmartphone { get; set; }

        public bool EnableSocialMedia { get; set; }

        public string SerializeToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static EnableOutputDefaults DeserializeFromJson(string input)
        {
            try
            {
                // Null or empty input returns null without logging anything. Malformed JSON is
                // logged and also returns null, so callers must handle a null result.
                if (!string.IsNullOrEmpty(input))
                {
                    var instance = JsonConvert.DeserializeObject<EnableOutputDefaults>(input);
                    return instance;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        public void Sync(EnableOutputDefaults idObject)
        {
            // A null source leaves all four flags as they were.
            if (idObject != null)
            {
                EnableEmail = idObject.EnableEmail;
                EnableSms = idObject.EnableSms;
                EnableSmartphone = idObject.EnableSmartphone;
                EnableSocialMedia = idObject.EnableSocialMedia;
            }
        }
    }
}
