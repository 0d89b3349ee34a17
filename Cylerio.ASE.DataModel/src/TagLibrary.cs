/*
 * Holds the element and attribute names of the XML messages as compile-time constants, so the code
 * that writes a message and the code that reads it use one shared string for each name. Because
 * these are const, each value is copied into every assembly that uses it when that assembly is
 * built. Changing a value therefore changes the names in the XML, and a build of a user made
 * before the change keeps writing the old name until it is rebuilt.
 */
namespace Cylerio.ASE.DataModel
{
    /// <summary>
    /// Element and attribute names shared by the XML messages of the server, the manager and their
    /// libraries; each value is its name without "Tag".
    /// </summary>
    public static class TagLibrary
    {
        /// <summary>
        /// The constants follow the ordinal order of their names, with upper case before lower
        /// case, so HasMSnewsletterTag sorts before HasMsEmailTag.
        /// </summary>
        public const string AddressListTag = "AddressList";
        public const string AlertIdTag = "AlertId";
        public const string CountTag = "Count";
        public const string CurrentStatusTag = "CurrentStatus";
        public const string DateTimeEndedTag = "DateTimeEnded";
        public const string DateTimeStartedTag = "DateTimeStarted";
        public const string DateTimeTag = "DateTime";
        public const string DefaultGroupAsIdTag = "DefaultGroupAsId";
        public const string DefaultGroupIdTag = "DefaultGroupId";
        public const string DefaultGroupMsIdTag = "DefaultGroupMsId";
        public const string EmailTemplateIdTag = "EmailTemplateId";
        /// <summary>
        /// ErrorTag and SendTag sit beside per-channel forms for Android, Email, Iphone, Sms and
        /// Twitter. The Total names cover the same five channels and have no plain form.
        /// </summary>
        public const string ErrorAndroidTag = "ErrorAndroid";
        public const string ErrorEmailTag = "ErrorEmail";
        public const string ErrorInfoTag = "ErrorInfo";
        public const string ErrorIphoneTag = "ErrorIphone";
        public const string ErrorSmsTag = "ErrorSms";
        public const string ErrorTag = "Error";
        public const string ErrorTwitterTag = "ErrorTwitter";
        public const string EventTag = "Event";
        public const string GisInformationTag = "GisInformation";
        public const string GroupAliasListTag = "GroupAliasList";
        public const string GroupIdListTag = "GroupIdList";
        public const string GroupIdTag = "GroupId";
        public const string GroupListTag = "GroupList";
        public const string GuidTag = "Guid";
        public const string HasEmailTag = "HasEmail";
        /// <summary>
        /// HasMSnewsletter and HasMsEmail differ in the case of "MS". XML names are case-sensitive,
        /// so each value must be written exactly as it stands.
        /// </summary>
        public const string HasMSnewsletterTag = "HasMSnewsletter";
        public const string HasMsEmailTag = "HasMsEmail";
        public const string HasSmartphoneTag = "HasSmartphone";
        public const string HasSmsTag = "HasSms";
        public const string HasSocialMediaTag = "HasSocialMedia";
        public const string IncludeNoGisTag = "IncludeNoGis";
        public const string InfoTag = "Info";
        public const string KeywordTag = "Keyword";
        public const string KindIdsTag = "KindIds";
        public const string LanguageItemsTag = "LanguageItems";
        public const string MessageServerSiteTag = "MessageServerSite";
        public const string SendAndroidTag = "SendAndroid";
        public const string SendEmailTag = "SendEmail";
        public const string SendIphoneTag = "SendIphone";
        public const string SendSmsTag = "SendSms";
        public const string SendTag = "Send";
        public const string SendTwitterTag = "SendTwitter";
        public const string SmartphoneAppTag = "SmartphoneApp";
        public const string SmsTemplateIdTag = "SmsTemplateId";
        public const string SmtpServerIdTag = "SmtpServerId";
        public const string SocialMediaAppTag = "SocialMediaApp";
        public const string StartIndexTag = "StartIndex";
        public const string TotalAndroidTag = "TotalAndroid";
        public const string TotalEmailTag = "TotalEmail";
        public const string TotalIphoneTag = "TotalIphone";
        public const string TotalSmsTag = "TotalSms";
        public const string TotalTwitterTag = "TotalTwitter";
        public const string UniqueIdentifierTag = "UniqueIdentifier";
        public const string UrlInfoTag = "UrlInfo";
    }
}
