/*
 * Builds Smartphone records from loosely typed input and stores each one paired with its SiteList,
 * in call order and with duplicates kept.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.DataObject;

namespace Cylerio.ASE.DataModel.Smartphones
{
    public class SiteSmartphoneList : ISiteSmartphoneList
    {
        private readonly List<KeyValuePair<Smartphone, SiteList>> _smartphoneList = new List<KeyValuePair<Smartphone, SiteList>>();
        public List<KeyValuePair<Smartphone, SiteList>> SmartphoneList => _smartphoneList;

        /// <summary>
        /// Description, identifiers, device and app data, push id and app name pass through
        /// Convertor.TrimPhpDotNetUtf8. Coordinates and radius go through GetNullableDouble.
        /// </summary>
        public bool AddSmartphone(string description, string kind, string uniqueIdentifier, string deviceId, string deviceName, string appId, string appVersion, object oLatitude, object oLongitude, object oRadius, string locationDateTime, string pushId, string smartphoneUniqueAppName, SiteList msSiteIdList, string countryCode, string languageCode)
        {
            description = Convertor.TrimPhpDotNetUtf8(description);
            uniqueIdentifier = Convertor.TrimPhpDotNetUtf8(uniqueIdentifier);
            deviceId = Convertor.TrimPhpDotNetUtf8(deviceId);
            deviceName = Convertor.TrimPhpDotNetUtf8(deviceName);
            appId = Convertor.TrimPhpDotNetUtf8(appId);
            appVersion = Convertor.TrimPhpDotNetUtf8(appVersion);
            pushId = Convertor.TrimPhpDotNetUtf8(pushId);
            smartphoneUniqueAppName = Convertor.TrimPhpDotNetUtf8(smartphoneUniqueAppName);

            var latitude = Convertor.GetNullableDouble(oLatitude);
            var longitude = Convertor.GetNullableDouble(oLongitude);
            var radius = Convertor.GetNullableDouble(oRadius);

            // An unknown kind throws ArgumentException and a null kind throws
            // NullReferenceException, so in either case nothing is added.
            var smartphoneKind = SmartphoneKindConvertor.ToEnum(kind);
            var lastLocationSendDateTime = DateTime.MinValue;

            // A null or empty date leaves DateTime.MinValue. Otherwise the text is parsed as an
            // XML date in UTC mode, and a malformed value throws FormatException.
            if (!string.IsNullOrEmpty(locationDateTime))
                lastLocationSendDateTime = XmlConvert.ToDateTime(locationDateTime, XmlDateTimeSerializationMode.Utc);

            // The record gets id -1, zero fails, no edpr, and DateTime.MinValue for both creation
            // and last update.
            var csmartphone = new Smartphone(-1, latitude, longitude, radius, description, countryCode, languageCode,
                smartphoneKind, uniqueIdentifier, deviceId, deviceName, appId, appVersion, pushId, DateTime.MinValue, lastLocationSendDateTime, DateTime.MinValue, 0, smartphoneUniqueAppName, null);

            _smartphoneList.Add(new KeyValuePair<Smartphone, SiteList>(csmartphone, msSiteIdList));

            return true;
        }
    }
}
