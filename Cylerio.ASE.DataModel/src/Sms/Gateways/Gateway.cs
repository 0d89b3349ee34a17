/*
 * Base for the SMS gateway classes. It holds the target URL, the raw parameters XML, the message
 * length limit and the network settings, and leaves request building, sending and parameter
 * parsing to subclasses. Assigning Parameters triggers the subclass's ReadParameters. DoSmsJob
 * implementations use CreateProxy and CreateCredentials for the HTTP request, TrimMessage for the
 * body, TranslateErrorCode for error text and HideSecret for log lines.
 */
using System;
using System.Collections.Generic;
using Cylerio.ASE.DataModel.Configuration;

namespace Cylerio.ASE.DataModel.Sms.Gateways
{
    public abstract class Gateway
    {
        /// <summary>
        /// Each subclass constructor sets this, and in some a url element in the parameters
        /// replaces it.
        /// </summary>
        protected string gateway;
        protected string parameters;
        protected int maxCharsOfSmsMessage;

        /// <summary>
        /// Subclasses dereference this while sending, so it has to be assigned before DoSmsJob in
        /// those that read it.
        /// </summary>
        protected NetworkSettings _networkSettings;

        public abstract string DoSmsJob(SmsJob job, IList<ISms> smsJobList, string userName, string password, string from);

        protected Gateway(int maxCharsOfSmsMessage)
        {
            this.maxCharsOfSmsMessage = maxCharsOfSmsMessage;
        }

        protected System.Net.IWebProxy CreateProxy(ProxySettings proxySettings)
        {
            System.Net.IWebProxy proxy = null;
            // Nothing is returned unless proxying is enabled. An empty address falls back to the
            // system default proxy, which may itself be null.
            if (proxySettings != null && proxySettings.ProxyEnabled)
            {
                if (String.IsNullOrEmpty(proxySettings.FullAddress))
                {
                    proxy = System.Net.WebRequest.DefaultWebProxy;
                }
                else
                {
                    proxy = new System.Net.WebProxy(proxySettings.FullAddress);
                }
                // AuthenticationSettings is read without a null check, so an enabled proxy needs
                // it set.
                if (proxy != null && proxySettings.AuthenticationSettings.Enabled)
                {
                    proxy.Credentials = CreateCredentials(proxySettings.AuthenticationSettings);
                }
            }

            return proxy;
        }

        protected static System.Net.ICredentials CreateCredentials(AuthenticationSettings authenticationSettings)
        {
            System.Net.ICredentials cred = null;
            if (authenticationSettings != null && authenticationSettings.Enabled)
            {
                // Empty strings count as present; only a null user name or password switches to
                // the process's default credentials.
                if (authenticationSettings.UserName != null && authenticationSettings.Password != null)
                {
                    cred = new System.Net.NetworkCredential(authenticationSettings.UserName, authenticationSettings.Password);
                }
                else
                {
                    cred = System.Net.CredentialCache.DefaultCredentials;
                }
            }
            return cred;
        }

        protected abstract string CreateParametersString(string message, IList<ISms> numbers, string userName, string password, string from);
        protected abstract void ReadParameters();

        public string Parameters
        {
            // ReadParameters runs only when the text changes, and subclasses assign just the
            // fields whose elements appear. A value read earlier therefore stays in place when a
            // later parameters string omits its element.
            set { if (parameters != value) { parameters = value; ReadParameters(); } }
            get { return parameters; }
        }

        public NetworkSettings NetworkSettings
        {
            set { _networkSettings = value; }
            get { return _networkSettings; }
        }

        protected static string TranslateErrorCode(SmsErrorCode code)
        {
            switch (code)
            {
                case SmsErrorCode.Insufficient_Credits:
                    return "Insufficient Credits";
                case SmsErrorCode.No_Message:
                    return "No Message";
                case SmsErrorCode.No_Originator:
                    return "No Originator";
                case SmsErrorCode.No_Password:
                    return "No Password";
                case SmsErrorCode.No_Recipients:
                    return "No Recipients";
                case SmsErrorCode.No_Username:
                    return "No Username";
                case SmsErrorCode.Success:
                    return "Success";
                case SmsErrorCode.Unknown_Error:
                    return "Unknown Error";
                case SmsErrorCode.Unreachable_Gateway:
                    return "Unreachable gateway";
                case SmsErrorCode.Wrong_Message:
                    return "Wrong Message";
                case SmsErrorCode.Wrong_Originator:
                    return "Wrong Originator";
                case SmsErrorCode.Wrong_Parameter:
                    return "Wrong Parameter";
                case SmsErrorCode.Wrong_Recipients:
                    return "Wrong Recipients";
                case SmsErrorCode.Wrong_Username_Password:
                    return "Wrong Username or Password";
                case SmsErrorCode.Invalid_Timestamp :
                    return "Invalid Timestamp";
                case SmsErrorCode.Invalid_Timestamp_Notation:
                    return "Invalid Timestamp Notation";
                case SmsErrorCode.Timestamp_Expired:
                    return "Timestamp Expired";
                case SmsErrorCode.Message_Too_Long:
                    return "Message Is Too Long";
                case SmsErrorCode.IpAddress_Not_Allowed :
                    return "IpAddress Not Allowed";
                // Values with no case here, such as SmsErrorCode.Unknown, give null.
                default:
                    return null;
            }
        }

        protected string TrimMessage(string originalMessage)
        {
            // Keeps the first maxCharsOfSmsMessage characters: with a limit of 160, a
            // 170-character message loses its last 10. A null message throws.
            if (originalMessage.Length > maxCharsOfSmsMessage)
                return originalMessage.Remove(maxCharsOfSmsMessage);
            return originalMessage;
        }

        protected static string HideSecret(string text, string secret)
        {
            // The empty-secret guard matters because String.Replace throws on an empty search
            // string; every occurrence of the secret is masked.
            if (String.IsNullOrEmpty(text) || String.IsNullOrEmpty(secret))
                return text;
            return text.Replace(secret, "*****");
        }
    }
}
