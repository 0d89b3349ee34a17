/*
 * Registers a smartphone with its device, app, location and push details into the groups given in
 * an object array; latitude, longitude and radius are passed as untyped objects.
 */
using System;

namespace Cylerio.ASE.DataModel.Smartphones
{
    public interface IGroupSmartphoneList
    {
        bool AddSmartphone(string description, string kind, string uniqueIdentifier, string deviceId, string deviceName, string appId, string appVersion, 
            Object oLatitude, Object oLongitude, Object oRadius,
            string locationDateTime, string pushId, string smartphoneUniqueAppName, Object[] groupIdList, string countryCode, string languageCode);
    }
}
