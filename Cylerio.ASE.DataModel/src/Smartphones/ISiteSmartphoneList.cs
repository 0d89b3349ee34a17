/*
 * Takes the same smartphone registration fields as IGroupSmartphoneList, but the target is a
 * SiteList passed as msSiteIdList instead of an object array of group ids.
 */
using Cylerio.ASE.DataModel.DataObject;
using System;

namespace Cylerio.ASE.DataModel.Smartphones
{
    public interface ISiteSmartphoneList
    {
        bool AddSmartphone(string description, string kind, string uniqueIdentifier, string deviceId, string deviceName, string appId, string appVersion,
            Object oLatitude, Object oLongitude, Object oRadius,
            string locationDateTime, string pushId, string smartphoneUniqueAppName, SiteList msSiteIdList, string countryCode, string languageCode);
    }
}
