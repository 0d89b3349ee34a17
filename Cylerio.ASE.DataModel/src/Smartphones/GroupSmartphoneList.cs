/*
 * Collects Smartphone objects built from loosely typed input. AddSmartphone normalises the
 * strings, turns the location objects into nullable doubles and the kind text into an enum, parses
 * an optional timestamp, and appends the result to the list that SmartphoneList exposes. Nothing
 * is deduplicated, so adding the same device twice gives two entries.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Cylerio.ASE.CommonLibrary;

namespace Cylerio.ASE.DataModel.Smartphones
{
    public class GroupSmartphoneList : IGroupSmartphoneList
    {
        private readonly List<Smartphone> _smartphoneList = new List<Smartphone>();

        /// <summary>
        /// Returns the live backing list, so callers see later additions and can change its
        /// contents directly.
        /// </summary>
        public List<Smartphone> SmartphoneList
        {
            get { return _smartphoneList; }
        }

        public bool AddSmartphone(string description, string kind, string uniqueIdentifier, string deviceId, string deviceName, string appId, string appVersion, object oLatitude, object oLongitude, object oRadius, string locationDateTime, string pushId, string smartphoneUniqueAppName, object[] groupIdList, string countryCode, string languageCode)
        {
            // Only these eight strings pass through Convertor.TrimPhpDotNetUtf8; kind, countryCode
            // and languageCode are used as given.
            description = Convertor.TrimPhpDotNetUtf8(description);
            uniqueIdentifier = Convertor.TrimPhpDotNetUtf8(uniqueIdentifier);
            deviceId = Convertor.TrimPhpDotNetUtf8(deviceId);
            deviceName = Convertor.TrimPhpDotNetUtf8(deviceName);
            appId = Convertor.TrimPhpDotNetUtf8(appId);
            appVersion = Convertor.TrimPhpDotNetUtf8(appVersion);
            pushId = Convertor.TrimPhpDotNetUtf8(pushId);
            smartphoneUniqueAppName = Convertor.TrimPhpDotNetUtf8(smartphoneUniqueAppName);

            double? latitude = Convertor.GetNullableDouble(oLatitude);
            double? longitude = Convertor.GetNullableDouble(oLongitude);
            double? radius = Convertor.GetNullableDouble(oRadius);

            var smartphoneKind = SmartphoneKindConvertor.ToEnum(kind);

            DateTime localLocationDateTime = DateTime.MinValue;
            // A null or empty timestamp leaves DateTime.MinValue. Otherwise XmlConvert parses an
            // XML Schema date-time and converts it to UTC, so an offset of +02:00 moves the time
            // back two hours. Text in any other format throws FormatException before anything is
            // added.
            if (!String.IsNullOrEmpty(locationDateTime))
                localLocationDateTime = XmlConvert.ToDateTime(locationDateTime, XmlDateTimeSerializationMode.Utc);
            List<int> groups = Convertor.CastObjectArrayToIntList(groupIdList);
            var smartphone = new Smartphone(-1, latitude, longitude, radius, description, countryCode, languageCode, smartphoneKind, uniqueIdentifier, deviceId, deviceName, appId, appVersion, pushId, DateTime.MinValue, localLocationDateTime, DateTime.MinValue, 0, smartphoneUniqueAppName, null) { GroupIdList = groups };
            _smartphoneList.Add(smartphone);
            // The result is true whenever execution reaches this line; a failing conversion above
            // throws instead of returning false.
            return true;
        }
    }
}
