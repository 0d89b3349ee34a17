/*
 * Contract for assembling an alert from outside: add sites with send flags for email, SMS,
 * smartphone and social media, attach GIS data, and create and add language items.
 */
using Cylerio.ASE.DataModel.Alerts.Content;
using Cylerio.ASE.DataModel.Alerts.Location;

namespace Cylerio.ASE.DataModel.Alerts
{
    public interface IAlertExternal
    {
        bool AddSite(int id, bool sendEmail, bool sendSms, bool sendSmartphone, bool sendSocialMedia);

        bool SetGisInformation(IGis gisInformation);

        IAlertLanguageItemExternal CreateLanguageItem(string countryCode, string languageCode);

        bool AddLanguageItem(IAlertLanguageItemExternal languageItem);
    }
}
