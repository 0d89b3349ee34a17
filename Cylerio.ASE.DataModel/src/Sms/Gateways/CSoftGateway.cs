/*
 * Sends an SMS batch as a form-encoded POST and reduces the reply to its text or null.
 * CreateParametersString joins the user name, the PIN, the comma-separated numbers, a
 * percent-encoded message and the delivery option's description. DoSmsJob posts that body to the
 * first host in gateways and keeps the reply only when its leading integer is at least 1.
 * ReadParameters, run by Gateway.Parameters, sets the delivery option from the parameters XML.
 * Sending here does not consult the logging or simulation flags or the network settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using Cylerio.CommonLibrary.Logging;
using Cylerio.ASE.CommonLibrary;

namespace Cylerio.ASE.DataModel.Sms.Gateways
{
    public class CSoftGateway : Gateway
    {
        /// <summary>
        /// GetDescription places the Description texts, not the numeric values, in the request.
        /// </summary>
        public enum DeliveryServiceOption
        {
            [Description("Economy")] 
            Economy=0,
            [Description("Premier")]
            Premier,
            [Description("LeastCost")]
            LeastCost
        }

        public static string DefaultParameters
        {
            get { return 
                "<XML>" +
                    "<deliveryServiceOption>0</deliveryServiceOption>" +
                "</XML>"
                ; }
        }

        /// <summary>
        /// Defaults to Economy (0) until a deliveryServiceOption element is read.
        /// </summary>
        private DeliveryServiceOption deliveryServiceOption;

        private readonly string[] gateways = new string[2];

        public CSoftGateway(int maxCharsOfSmsMessage) : base(maxCharsOfSmsMessage)
        {
            gateways[0] = "www.csoft.co.uk/sendsms";
            gateways[1] = "www2.csoft.co.uk/sendsms";
        }

        public static string GetDescription(Enum value)
        {
            // Reflection finds the enum field named by ToString. An undefined value such as 7,
            // which ReadParameters can produce from "7", has no field of that name, so GetField
            // returns null and the call throws.
            var attributes = (DescriptionAttribute[])
                value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            // Fields without a DescriptionAttribute fall back to their enum name.
            if (attributes.Length == 0) return value.ToString();
                return attributes[0].Description;
        }

        public override string DoSmsJob(SmsJob job, IList<ISms> smsJobList, string userName, string password, string from)
        {
            string message = CreateParametersString(job.Message, smsJobList, userName, password, from);
            // l is the UTF-8 byte count. A StreamWriter over a stream writes UTF-8 without a
            // preamble, so the bytes written match this ContentLength.
            int l = Encoding.UTF8.GetByteCount(message);

            string gatewayUrl = gateways[0];

            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create("http://" + gatewayUrl);
            httpWebRequest.KeepAlive = false;
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "application/x-www-form-urlencoded; charset=\"utf-8\"";
            httpWebRequest.ContentLength = l;
            httpWebRequest.Timeout = 10000;
            var stOut = new StreamWriter(httpWebRequest.GetRequestStream());
            stOut.Write(message);
            stOut.Close();
            WebResponse myResponse = httpWebRequest.GetResponse();
            var stIn = new StreamReader(myResponse.GetResponseStream());

            string result = Convert.ToString(stIn.ReadToEnd());
            
            int number;
            // Only the text before the first space is parsed. "3 abc" gives 3 and the reply is
            // returned, while "0 abc" or a reply without a leading number leaves number at 0, and
            // null is returned.
            Int32.TryParse(result.Split(' ')[0], out number);

            if (number < 1)
                result = null;

            stIn.Close();
            myResponse.Close();

            return result;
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
                            if (element.Name == "deliveryServiceOption")
                                deliveryServiceOption = (DeliveryServiceOption)int.Parse(element.InnerText);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        protected override string CreateParametersString(string message, IList<ISms> numbers, string userName, string password, string from)
        {
            // This percent-encodes the characters listed below; other characters pass through
            // unchanged.
            string messageEncoded = EncodeMessage(message);

            // The user name and PIN go in unescaped. Only the message is encoded, and it is not
            // shortened by TrimMessage.
            var s = "Username=" + userName + "&PIN=" + password + "&SendTo=";
            for(int i=0; i < numbers.Count; i++)
            {
                var number = numbers[i];
        
                s +=  number.PhoneNumber;
                // A comma follows every number except the last, so numbers A and B give
                // "SendTo=A,B"; an empty list leaves SendTo empty.
                if(i < numbers.Count-1)
                    s += ",";
            }
    
            s += "&Message=" + messageEncoded + "&DeliveryServiceOption=" + GetDescription(deliveryServiceOption);

            return s;
        }

        private static string EncodeMessage(string msg)
        {
            var txt = "";
            // Works one character at a time, so "Hi 5%" becomes "Hi%205%25". Characters outside
            // the table, including other non-ASCII letters, are copied unchanged and later written
            // as UTF-8 by the request writer.
            for (int i = 0; i < msg.Length; i++)
            {
                string l = msg.Substring(i, 1);
                switch (l)
                {
                    case " ":
                        l = "%20";
                        break;
                    case "+":
                        l = "%2B";
                        break;
                    case "#":
                        l = "%23";
                        break;
                    case "%":
                        l = "%25";
                        break;
                    case "&":
                        l = "%26";
                        break;
                    case ",":
                        l = "%2C";
                        break;
                    case ".":
                        l = "%2E";
                        break;
                    case "/":
                        l = "%2F";
                        break;
                    case ":":
                        l = "%3A";
                        break;
                    case ";":
                        l = "%3B";
                        break;
                    case "<":
                        l = "%3C";
                        break;
                    case "=":
                        l = "%3D";
                        break;
                    case ">":
                        l = "%3E";
                        break;
                    case "?":
                        l = "%3F";
                        break;
                    // These two map to their single-byte Latin-1 codes rather than to UTF-8
                    // sequences.
                    case "¡":
                        l = "%A1";
                        break;
                    case "£":
                        l = "%A3";
                        break;
                }
                txt += l;
            }
            return txt;
        }
    }
}
