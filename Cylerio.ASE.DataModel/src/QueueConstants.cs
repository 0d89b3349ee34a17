/*
 * Holds lowercase string tags for fields such as description, device, app, location, contact and
 * group data, for other code to use as keys.
 */
namespace Cylerio.ASE.DataModel
{
    public class QueueConstants
    {
        /// <summary>
        /// Every value is its field name without "Tag", in lowercase; for example DeviceidTag is
        /// "deviceid". These are public static fields, not constants, so any code can reassign them
        /// at run time.
        /// </summary>
        public static string DescriptionTag = "description";

        public static string KindTag = "kind";

        public static string UniqueidentifierTag = "uniqueidentifier";

        public static string DeviceidTag = "deviceid";

        public static string DevicenameTag = "devicename";

        public static string AppidTag = "appid";

        public static string AppversionTag = "appversion";

        public static string LatitudeTag = "latitude";

        public static string LongitudeTag = "longitude";

        public static string RadiusTag = "radius";
                        
        public static string LocationdatetimeTag = "locationdatetime";

        public static string PushidTag = "pushid";

        public static string SmartphoneappuniquenameTag = "smartphoneappuniquename";

        public static string GroupidlistTag = "groupidlist";

        public static string CountryTag = "country";
        public static string LanguageTag = "language";

        public static string LocationsTag = "locations";

        public static string NameTag = "name";
        public static string PhoneNumberTag = "phonenumber";
        public static string EmailAddressTag = "emailaddress";

        public static string EdprTag = "edpr";
    }
}
