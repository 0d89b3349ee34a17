/*
 * Sends an SMS batch as one XML document posted over HTTP and hands back the gateway's raw reply
 * text. ReadParameters takes the customer number and an optional replacement URL from the
 * parameters XML that Gateway.Parameters supplies. CreateParametersString then builds MESSAGES
 * with CUSTOMER, USER and a MSG element that holds the sender, the trimmed body and one TO per
 * recipient. DoSmsJob posts that document unless simulation is on, in which case it logs and
 * returns null.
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
    public class CMGateway : Gateway
    {
        private int customerId;                                 // Het klantnummer ontvangen van Clubmessage

        /// <summary>
        /// Starting parameter XML whose customerid of 0 matches the field's default before any
        /// parameters are read.
        /// </summary>
        public static string DefaultParameters
        {
            get
            {
                return
                    "<XML>" +
                    "<customerid>0</customerid>" +
                    "</XML>";
            }
        }

        public CMGateway(int maxCharsOfSmsMessage)
            : base(maxCharsOfSmsMessage)
        {
            gateway = "http://smssgateway.clubmessage.nl/CM/Gateway.ashx";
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
                        // LoadXml drops whitespace between elements because PreserveWhitespace
                        // stays false, but a comment or text node under the root fails the
                        // XmlElement cast. That exception, or a non-numeric customerid, lands in
                        // the catch, and elements already visited keep their new values.
                        foreach (XmlElement element in root)
                        {
                            if (element.Name == "customerid")
                                customerId = int.Parse(element.InnerText);
                            if (element.Name == "url")
                                gateway = element.InnerText;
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
            // _networkSettings must be assigned through NetworkSettings before this runs, since
            // both the logging and the request read it.
            string smsXmlRequest = CreateParametersString(job.Message, smsJobList, userName, password, from);
            // The request is rendered a second time with the password replaced by asterisks, so
            // the logged XML does not show it; the network settings are appended through their own
            // string form.
            if (Constants.LogSms)
            {
                string networkSettings = "";
                if (_networkSettings.AuthenticationSettings != null)
                    networkSettings += " " + _networkSettings.AuthenticationSettings;
                if (_networkSettings.ProxySettings != null)
                    networkSettings += " " + _networkSettings.ProxySettings;
                Logger.LogInformation(String.Format("Gateway: {0}; Xml: {1}{2}", gateway, CreateParametersString(job.Message, smsJobList, userName, "*****", from), networkSettings));
            }

            if (!Constants.SimulateSmsSending)
            {
                // ContentLength is the UTF-8 byte count, not the character count, so a body
                // containing "é" counts two bytes for it. A null from CreateParametersString makes
                // GetBytes throw here.
                byte[] data = Encoding.UTF8.GetBytes(smsXmlRequest);
                var httpRequest = (HttpWebRequest)WebRequest.Create(gateway);
                httpRequest.ContentLength = data.Length;
                httpRequest.Method = "POST";
                httpRequest.ContentType = "text/xml";
                // Ten seconds, covering GetRequestStream and GetResponse. A timeout or an HTTP
                // error status throws WebException out of this method.
                httpRequest.Timeout = 10000;
                httpRequest.Credentials = CreateCredentials(_networkSettings.AuthenticationSettings);
                httpRequest.Proxy = CreateProxy(_networkSettings.ProxySettings);
                using (Stream stream = httpRequest.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                    stream.Close();
                }
                using (var response = httpRequest.GetResponse())
                {
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        string result = Convert.ToString(reader.ReadToEnd());
                        if (Constants.LogSms)
                            Logger.LogInformation("Result From Gateway: " + result);
                        // The reply is returned unparsed, whatever it reports.
                        return result;
                    }
                }

            }
            
            Logger.LogInformation("Simulating sending sms.");
            return null;
        }

        protected override string CreateParametersString(string message, IList<ISms> numbers, string userName, string password,
                                                         string from)
        {
            try
            {
                var doc = new XmlDocument();
                // CreateNode with XmlDeclaration yields a version 1.0 declaration, which InnerXml
                // emits ahead of the MESSAGES element.
                XmlNode docNode = doc.CreateNode(XmlNodeType.XmlDeclaration, "", null);
                doc.AppendChild(docNode);

                var xmlMessages = doc.CreateElement("MESSAGES");
                xmlMessages.SetAttribute("PID", "25");
                doc.AppendChild(xmlMessages);

                XmlElement xmlCustomer = doc.CreateElement("CUSTOMER");
                xmlCustomer.SetAttribute("ID", customerId.ToString());
                xmlMessages.AppendChild(xmlCustomer);

                // xmlCustomer is reused for each new element, and the credentials go out as plain
                // attribute values.
                xmlCustomer = doc.CreateElement("USER");
                xmlCustomer.SetAttribute("LOGIN", userName);
                xmlCustomer.SetAttribute("PASSWORD", password);
                xmlMessages.AppendChild(xmlCustomer);

                var xmlMsg = doc.CreateElement("MSG");
                xmlMessages.AppendChild(xmlMsg);

                xmlCustomer = doc.CreateElement("FROM");
                // Setting InnerText escapes markup, so a sender or body containing "&" or "<"
                // keeps the document well formed.
                xmlCustomer.InnerText = from;
                xmlMsg.AppendChild(xmlCustomer);

                xmlCustomer = doc.CreateElement("BODY");
                xmlCustomer.InnerText = TrimMessage(message);
                xmlMsg.AppendChild(xmlCustomer);

                // Each recipient gets its own TO element in list order; an empty list produces a
                // MSG with no TO.
                foreach (ISms number in numbers)
                {
                    xmlCustomer = doc.CreateElement("TO");
                    xmlCustomer.InnerText = number.PhoneNumber;
                    xmlMsg.AppendChild(xmlCustomer);
                }
                return (doc.InnerXml);
            }
            catch (Exception x)
            {
                Logger.LogException(x);
            }
            // Any exception while building is logged, and null is returned in place of the XML.
            return null;
        }
    }
}
