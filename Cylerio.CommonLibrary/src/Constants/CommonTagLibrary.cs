/*
 * Holds the tag names shared across the library as public static strings, plus one constant.
 * Callers read these values instead of repeating the literal text.
 */
namespace Cylerio.CommonLibrary.Constants
{
    public class CommonTagLibrary
    {
        public static string XmlTag = "XML";
        public static string ServerIdTag = "ServerId";
        public static string MessageIdTag = "MessageId";
        /// <summary>
        /// Unlike the other members, this is a compile-time constant, so it can be used where C#
        /// requires constants, such as switch case labels and attribute arguments.
        /// </summary>
        public const string IdTag = "Id";

        public static string DatabaseConnectionSettingsTag = "DatabaseConnectionSettings";
        public static string DatabaseTypeTag = "DatabaseType";
        public static string ServerNameTag = "ServerName";
        public static string DatabaseNameTag = "DatabaseName";
        public static string UserNameTag = "UserName";
        public static string PasswordTag = "Password";

        public static string HostTag = "Host";
        public static string PortTag = "Port";
        public static string AuthenticationEnabledTag = "AuthenticationEnabled";
        public static string IsDefaultTag = "IsDefault";
        public static string MailFromTag = "MailFrom";
        public static string SmtpServerTag = "SmtpServer";

        public static string SmsAccountTag = "SmsAccount";

        public static string AliasTag = "Alias";
        public static string GroupAliasTag = "GroupAlias";
    }
}
