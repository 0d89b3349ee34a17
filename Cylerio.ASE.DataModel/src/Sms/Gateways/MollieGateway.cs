/*
 * Sends an SMS batch as a GET request with every field in the query string and reduces the XML
 * reply to an error text. ReadParameters, run by Gateway.Parameters, can replace the URL and fills
 * an MD5 password, a gateway id and other optional settings. CreateParametersString turns these,
 * with the recipients and the escaped, trimmed message, into the query. DoSmsJob sends it unless
 * simulation is on, then InterpreteResult reads the sms item's result code, which GetErrorCode
 * maps to SmsErrorCode. The method returns null on success or in simulation and the translated
 * text otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;
using Cylerio.CommonLibrary.Logging;
using Cylerio.ASE.CommonLibrary;

namespace Cylerio.ASE.DataModel.Sms.Gateways
{
    /// <summary>
    /// Class for Mollie Gateway
    /// </summary>
    public class MollieGateway : Gateway
    {
        /// <summary>
        /// The root is empty, so every optional setting starts unset and requests carry the plain
        /// password and no extra fields.
        /// </summary>
        public static string DefaultParameters
        {
            get 
            {
                return
                    "<XML>" +
                    "</XML>"
                    ;
            }
        }

        /// <summary>
        /// When non-empty, this is sent in place of the password passed to DoSmsJob.
        /// </summary>
        private string md5_password;
        private string reference;
        private string dlrurl;
        private string deliverydate;
        private string charset;
        private string type;
        private string udh;
        private string returnString;
        private string cut;
        private string replace_illegal_chars;

        /// <summary>
        /// Holds the value of the gateway element and is sent as the gateway query field; it is
        /// separate from the URL held in the base gateway field.
        /// </summary>
        private string gatewayId;

        /// <summary>
        /// Constructor
        /// </summary>
        public MollieGateway(int maxCharsOfSmsMessage)
            : base(maxCharsOfSmsMessage)
        {
            gateway = "http://www.mollie.nl/xml/sms/";
        }

        public override string DoSmsJob(SmsJob job, IList<ISms> smsJobList, string userName, string password, string from)
        {
            string errorMessage = null;

            string request = CreateParametersString(job.Message, smsJobList, userName, password, from);

            if (Constants.LogSms)
            {
                string networkSettings = "";
                if (_networkSettings.AuthenticationSettings != null)
                    networkSettings += " " + _networkSettings.AuthenticationSettings;
                if (_networkSettings.ProxySettings != null)
                    networkSettings += " " + _networkSettings.ProxySettings;
                // Both the plain password and md5_password are masked, since either may appear in
                // the query; both go in unescaped, so their raw values match.
                Logger.LogInformation(String.Format("Gateway: {0}?{1}{2}", gateway, HideSecret(HideSecret(request, password), md5_password), networkSettings));
            }

            if (!Constants.SimulateSmsSending)
            {
                // All parameters travel in the query string of a GET request; the message is
                // URL-escaped.
                var httpRequest = (HttpWebRequest)WebRequest.Create(gateway + "?" + request);
                // No Timeout is set, so the HttpWebRequest default of 100 seconds applies, and a
                // WebException from GetResponse propagates to the caller.
                httpRequest.Method = "GET";
                httpRequest.Credentials = CreateCredentials(_networkSettings.AuthenticationSettings);
                httpRequest.Proxy = CreateProxy(_networkSettings.ProxySettings);
                using (var response = httpRequest.GetResponse())
                {
                    var reader = new StreamReader(response.GetResponseStream());
                    // errorMessage first holds the raw reply for logging and is then overwritten
                    // with the translated result.
                    errorMessage = Convert.ToString(reader.ReadToEnd());
                    if (Constants.LogSms)
                        Logger.LogInformation("Result From Gateway: " + errorMessage);

                    //Here we can parse the result and do suitable actions based on the errorCode
                    int numberOfRecipients;
                    SmsErrorCode resultCode;
                    // Malformed XML or a reply without an sms item leaves resultCode at Unknown,
                    // for which TranslateErrorCode gives null.
                    InterpreteResult(errorMessage, out numberOfRecipients, out resultCode);

                    errorMessage = resultCode == SmsErrorCode.Success ? null : TranslateErrorCode(resultCode);

                    reader.Close();
                    response.Close();
                }
            }
            else
            {
                Logger.LogInformation("Simulating sending sms.");
            }

            return errorMessage;
        }

        protected override void ReadParameters()
        {
            try
            {
                if (!String.IsNullOrEmpty(parameters))
                {
                    var doc = new XmlDocument();
                    doc.LoadXml(parameters);

                    XmlElement root = doc.DocumentElement;
                    if (root != null)
                    {
                        foreach (XmlElement element in root)
                        {
                            // url replaces the endpoint set in the constructor, while gateway
                            // fills gatewayId and leaves the URL alone.
                            if (element.Name == "url")
                                gateway = element.InnerText;
                            if (element.Name == "md5_password")
                                md5_password = element.InnerText;
                            if (element.Name == "gateway")
                                gatewayId = element.InnerText;

                            if (element.Name == "reference")
                                reference = element.InnerText;
                            if (element.Name == "dlrurl")
                                dlrurl = element.InnerText;
                            if (element.Name == "deliverydate")
                                deliverydate = element.InnerText;
                            if (element.Name == "charset")
                                charset = element.InnerText;
                            if (element.Name == "type")
                                type = element.InnerText;
                            if (element.Name == "udh")
                                udh = element.InnerText;
                            if (element.Name == "return")
                                returnString = element.InnerText;
                            if (element.Name == "cut")
                                cut = element.InnerText;
                            if (element.Name == "replace_illegal_chars")
                                replace_illegal_chars = element.InnerText;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        protected override string CreateParametersString(string message, IList<ISms> numbers, string userName, string password,
                                                         string from)
        {
            // Only the message is escaped. The user name, sender, numbers and optional values go
            // in verbatim, so they must not contain '&' or '='.
            string requestParameters = "username=" + userName + "&originator=" + from + "&recipients=";
            for (int i = 0; i < numbers.Count; i++)
            {
                ISms number = numbers[i];
                requestParameters += number.PhoneNumber;
                // Numbers are comma-joined in list order, so A and B give "recipients=A,B".
                if (i < numbers.Count - 1)
                    requestParameters += ",";
            }
            // The message is trimmed before escaping, so the length limit applies to characters,
            // not to the escaped text.
            requestParameters += "&message=" + Uri.EscapeDataString(TrimMessage(message));
            // A non-empty md5_password takes precedence, and the plain password is then left out
            // of the request.
            if (!string.IsNullOrEmpty(md5_password))
                requestParameters += "&md5_password=" + md5_password;
            else
                requestParameters += "&password=" + password;

            if (!string.IsNullOrEmpty(gatewayId))
                requestParameters += "&gateway=" + gatewayId;
            if (!String.IsNullOrEmpty(reference))
                requestParameters += "&reference=" + reference;
            if (!String.IsNullOrEmpty(dlrurl))
                requestParameters += "&dlrurl=" + dlrurl;
            if (!String.IsNullOrEmpty(deliverydate))
                requestParameters += "&deliverydate=" + deliverydate;
            if (!String.IsNullOrEmpty(charset))
                requestParameters += "&charset=" + charset;
            if (!String.IsNullOrEmpty(type))
                requestParameters += "&type=" + type;
            if (!String.IsNullOrEmpty(udh))
                requestParameters += "&udh=" + udh;
            if (!String.IsNullOrEmpty(returnString))
                requestParameters += "&return=" + returnString;
            if (!String.IsNullOrEmpty(cut))
                requestParameters += "&cut=" + cut;
            if (!String.IsNullOrEmpty(replace_illegal_chars))
                requestParameters += "&replace_illegal_chars=" + replace_illegal_chars;

            return requestParameters;
        }

        /// <summary>
        /// Walks the root's children for item elements whose type attribute is "sms" and reads
        /// their recipients and resultcode children. For example, an item with recipients 2 and
        /// resultcode 10 yields 2 and Success. The root's own name is not checked, and with several
        /// sms items the last values read win.
        /// </summary>
        private static void InterpreteResult(string result, out int numberOfRecipients, out SmsErrorCode resultCode)
        {
            numberOfRecipients = 0;
            resultCode = SmsErrorCode.Unknown;
            try
            {
                var doc = new XmlDocument();
                // Malformed XML or a non-numeric count or code is caught and logged; the defaults
                // of 0 and Unknown remain for anything not read before the failure.
                doc.LoadXml(result);

                XmlElement root = doc.DocumentElement;
                if (root != null)
                {
                    foreach (XmlElement element in root)
                    {
                        if (element.Name == "item")
                        {
                            if (element.GetAttribute("type") == "sms")
                            {
                                foreach (XmlElement element1 in element)
                                {
                                    if (element1.Name == "recipients")
                                        numberOfRecipients = int.Parse(element1.InnerText);
                                    if (element1.Name == "resultcode")
                                    {
                                        int code = int.Parse(element1.InnerText);
                                        resultCode = GetErrorCode(code);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Translates the gateway's numeric result into the shared SmsErrorCode set so that
        /// TranslateErrorCode can word it; numbers without a case here, such as 28, become Unknown.
        /// </summary>
        private static SmsErrorCode GetErrorCode(int code)
        {
            switch (code)
            {
                case 10:
                    return SmsErrorCode.Success;
                case 20:
                    return SmsErrorCode.No_Username;
                case 21:
                    return SmsErrorCode.No_Password;
                case 22:
                    return SmsErrorCode.No_Originator;
                case 23:
                    return SmsErrorCode.No_Recipients;
                case 24:
                    return SmsErrorCode.No_Message;
                case 25:
                    return SmsErrorCode.Wrong_Recipients;
                case 26:
                    return SmsErrorCode.Wrong_Originator;
                case 27:
                    return SmsErrorCode.Wrong_Message;
                case 29:
                    return SmsErrorCode.Wrong_Parameter;
                case 30:
                    return SmsErrorCode.Wrong_Username_Password;
                case 31:
                    return SmsErrorCode.Insufficient_Credits;
                case 98:
                    return SmsErrorCode.Unreachable_Gateway;
                case 99:
                    return SmsErrorCode.Unknown_Error;
                default:
                    return SmsErrorCode.Unknown;
            }
        }
    }
}
