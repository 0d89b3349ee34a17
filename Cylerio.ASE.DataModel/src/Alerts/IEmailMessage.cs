/*
 * Email message contract: attach GIS information and add subject and body pairs per country and
 * language.
 */
using Cylerio.ASE.DataModel.Alerts.Location;

namespace Cylerio.ASE.DataModel.Alerts
{
    public interface IEmailMessage
    {
        bool SetGisInformation(IGis gisInformation);

        bool AddLanguageItem(string countryCode, string languageCode, string subject, string body);
    }
}
