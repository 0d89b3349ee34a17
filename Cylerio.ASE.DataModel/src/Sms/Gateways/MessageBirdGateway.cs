/*
 * Sends an SMS batch as a form-encoded POST and turns the numeric reply into an error text.
 * ReadParameters, run by Gateway.Parameters, fills optional settings from the parameters XML.
 * CreateParametersString puts the credentials, the sender, the comma-separated recipients, the
 * trimmed body and those non-empty settings into the body. DoSmsJob posts it unless simulation is
 * on and parses the reply with GetErrorCode. It returns null on success or in simulation, returns
 * the translated message for most failures, and throws SmsException when no valid recipients are
 * reported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using Cylerio.ASE.CommonLibrary;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Sms.Gateways
{
    public class MessageBirdGateway : Gateway
    {
        /// <summary>
        /// The root is empty, so all optional settings start unset and are left out of requests.
        /// </summary>
        public static string DefaultParameters
        {
            get { return "<XML></XML>"; }
        }

        private string _reference;
        private readonly string _timestamp;
        private string _responsetype;
        private string _replacechars;
        private string _inbox;
        private string _type;
        private string _udh;
        private string _test;
        private string _dlrUrl;

        public MessageBirdGateway(int maxCharsOfSmsMessage)
            : base(maxCharsOfSmsMessage)
        {
            gateway = "http://api.messagebird.com/api/sms";
        }

        protected override void ReadParameters()
        {
            try
            {
                if (!String.IsNullOrEmpty(parameters))
                {
                    var doc = new XmlDocument();
                    doc.LoadXml(parameters);

                    var root = doc.DocumentElement;
                    if (root != null)
                    {
                        // A comment or text node under the root fails the XmlElement cast; the
                        // catch logs it, and later elements stay unread.
                        foreach (XmlElement element in root)
                        {
                            if (element.Name == "reference")
                                _reference = element.InnerText;
                            if (element.Name == "responsetype")
                                _responsetype = element.InnerText;
                            if (element.Name == "replacechars")
                                _replacechars = element.InnerText;
                            if (element.Name == "inbox")
                                _inbox = element.InnerText;
                            if (element.Name == "type")
                                _type = element.InnerText;
                            if (element.Name == "udh")
                                _udh = element.InnerText;
                            if (element.Name == "test")
                                _test = element.InnerText;
                            // The element is named dlr_url, while CreateParametersString sends the
                            // value as dlrurl.
                            if (element.Name == "dlr_url")
                                _dlrUrl = element.InnerText;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        public override string DoSmsJob(SmsJob job, IList<ISms> smsJobList, string userName, string password, string from)
        {
            string errorMessage = null;

            // The body is built and logged before the simulation check, and an exception while
            // building it propagates even in simulation.
            string body = CreateParametersString(job.Message, smsJobList, userName, password, from);
            if (Constants.LogSms)
            {
                string networkSettings = "";
                if (_networkSettings.AuthenticationSettings != null)
                    networkSettings += " " + _networkSettings.AuthenticationSettings;
                if (_networkSettings.ProxySettings != null)
                    networkSettings += " " + _networkSettings.ProxySettings;
                // The body carries the password in Uri.EscapeDataString form, so that form is what
                // HideSecret masks: a password "a&b" appears as "a%26b" and is replaced by
                // asterisks. A null password throws here.
                Logger.LogInformation(String.Format("Gateway: {0}; Body: {1}{2}", gateway, HideSecret(body, Uri.EscapeDataString(password)), networkSettings));
            }

            if (!Constants.SimulateSmsSending)
            {
                byte[] data = Encoding.UTF8.GetBytes(body);
                // No Timeout is set, so the HttpWebRequest default of 100 seconds applies.
                var httpRequest = (HttpWebRequest)WebRequest.Create(gateway);
                httpRequest.ContentLength = data.Length;
                httpRequest.Method = "POST";
                httpRequest.ContentType = "application/x-www-form-urlencoded";
                httpRequest.Credentials = CreateCredentials(_networkSettings.AuthenticationSettings);
                httpRequest.Proxy = CreateProxy(_networkSettings.ProxySettings);
                using (Stream stream = httpRequest.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                    stream.Close();
                }
                using (var httpResponse = httpRequest.GetResponse())
                {
                    using (var reader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        string result = Convert.ToString(reader.ReadToEnd());
                        // The whole reply must be an integer, and any other text throws
                        // FormatException out of DoSmsJob. "1" gives Success and a null result,
                        // and "96" gives Insufficient_Credits, so "Insufficient Credits" is
                        // returned. An unlisted number maps to Unknown, which TranslateErrorCode
                        // turns into null.
                        SmsErrorCode resultCode = GetErrorCode(int.Parse(result));
                        errorMessage = resultCode == SmsErrorCode.Success ? null : TranslateErrorCode(resultCode);
                        // Only this code is raised as an exception; every other failure is
                        // returned as text.
                        if (resultCode == SmsErrorCode.Wrong_Recipients)
                        {
                            throw new SmsException(errorMessage, resultCode);
                        }
                        if (Constants.LogSms)
                            Logger.LogInformation("Result From Gateway: " + errorMessage);
                    }
                }
            }
            else
            {
                Logger.LogInformation("Simulating sending sms.");
            }

            return errorMessage;
        }

        protected override string CreateParametersString(string message, IList<ISms> numbers, string userName, string password,
            string from)
        {
            // Only password, sender and body are URI-escaped; user name, numbers and the optional
            // settings go in verbatim, so they must not contain '&' or '='.
            string parametersString = "username=" + userName + "&password=" + Uri.EscapeDataString(password) + "&sender=" + Uri.EscapeDataString(from) +
                   "&destination=";
            // Recipients are joined with commas in list order, so numbers A, B and C give
            // "destination=A,B,C".
            for (int i = 0; i < numbers.Count; i++)
            {
                ISms number = numbers[i];
                parametersString += number.PhoneNumber;
                if (i < numbers.Count - 1)
                    parametersString += ",";
            }
            // The message is trimmed before escaping, so the limit counts characters, not escaped
            // text.
            parametersString += "&body=" + Uri.EscapeDataString(TrimMessage(message));
            // The optional settings are appended in this fixed order and only when non-empty.
            if (!String.IsNullOrEmpty(_reference))
                parametersString += "&reference=" + _reference;
            if (!String.IsNullOrEmpty(_timestamp))
                parametersString += "&timestamp=" + _timestamp;
            if (!String.IsNullOrEmpty(_responsetype))
                parametersString += "&responsetype=" + _responsetype;
            if (!String.IsNullOrEmpty(_replacechars))
                parametersString += "&replacechars=" + _replacechars;
            if (!String.IsNullOrEmpty(_inbox))
                parametersString += "&inbox=" + _inbox;
            if (!String.IsNullOrEmpty(_type))
                parametersString += "&type=" + _type;
            if (!String.IsNullOrEmpty(_udh))
                parametersString += "&udh=" + _udh;
            if (!String.IsNullOrEmpty(_test))
                parametersString += "&test=" + _test;
            if (!String.IsNullOrEmpty(_dlrUrl))
                parametersString += "&dlrurl=" + _dlrUrl;
            return parametersString;
        }

        /// <summary>
        /// Translates the reply number into the shared SmsErrorCode set so that TranslateErrorCode
        /// can word it; numbers without a case become Unknown.
        /// </summary>
        private static SmsErrorCode GetErrorCode(int code)
        {
            switch (code)
            {
                case 1: // Successful SMS
                    return SmsErrorCode.Success;
                case 69: // Invalid timestamp
                    return SmsErrorCode.Invalid_Timestamp;
                case 70: // Invalid timestamp notation
                    return SmsErrorCode.Invalid_Timestamp_Notation;
                case 71: // Timestamp expired
                    return SmsErrorCode.Timestamp_Expired;
                case 72: // Message too long
                    return SmsErrorCode.Message_Too_Long;
                case 89: // For security, please use a non-mobile number as sender
			        return SmsErrorCode.Wrong_Originator; 
                case 93: // No valid recipients
                    return SmsErrorCode.Wrong_Recipients;
                case 95: // No valid body
                    return SmsErrorCode.No_Message;
                case 96: // Insufficient credit
                    return SmsErrorCode.Insufficient_Credits;
                case 97: // Wrong username / password
                    return SmsErrorCode.Wrong_Username_Password;
                case 98: // API is ip-restricted and IP not allowed
                    return SmsErrorCode.IpAddress_Not_Allowed;
                case 99: // Internal error
                    return SmsErrorCode.Unreachable_Gateway;
                default:
                    return SmsErrorCode.Unknown;
            }
        }
    }
}
