using System;

namespace Cylerio.ASE.CommonLibrary
{
    public class Constants
    {
        public static readonly Version CurrentVersion = new Version(4, 0, 1, 0);
        public static bool SimulateEmailSending = false;
        public static bool SimulateSmsSending = false;
        public static bool SimulateSmartphoneSending = false;
        public static bool SimulateSocialMediaSending = false;

        /// <summary>
        /// Indicates whether the application is running stand alone
        /// Stand alone is intended for single user / small organisations
        /// The webserver itself starts, stops and monitors the queue
        /// </summary>
        public static bool IsStandAlone = false;

        public static string DefaultDomainName = "Default";
        public static int DefaultDomainId = 1;

        /// <summary>
        /// The template paths below are built from this keyword once, when the class is first used,
        /// so assigning a new keyword later does not change them.
        /// </summary>
        public static string InstallationPathKeyword = "[InstallationPath]";
        public static string WorkFolderPath = "";

        public static string DefaultAlertTemplatePath = InstallationPathKeyword + "\\Data\\Templates\\Email\\template.html";
        public static string DefaultEmailTemplatePath = InstallationPathKeyword + "\\Data\\Templates\\Email\\emailTemplate.html";
        public static string DefaultNewsletterTemplatePath = InstallationPathKeyword + "\\Data\\Templates\\Email\\newsletterTemplate.html";

        // Werkelijke lengtes: 4096 (PushSharp code) - 33 (silent push code) = 4063 (Android), 4096 - 45 = 4051 (IOS)
        public static int PayloadLengthAndroid = 4096;
        public static int PayloadLengthIos = 4096;

        public static string ApsHost = "gateway.push.apple.com";
        public static string ApsHostSandbox = "gateway.sandbox.push.apple.com";

        /// <summary>
        /// Doubled quotes in these verbatim strings each stand for one quote in the JSON payload.
        /// </summary>
        public static string SilentPushPayloadAndroid = @"{""data"":{""key"":""istillalive""}}";
        public static string SilentPushPayloadIOS = @"{""aps"":{""content-available"":1}}";

        public static bool LogSms;
        public static bool LogEmail;
    }
}
