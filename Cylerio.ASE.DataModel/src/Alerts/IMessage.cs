/*
 * Message contract: attach GIS information, create a language item for a country and language
 * code, and add language items.
 */
using Cylerio.ASE.DataModel.Alerts.Content;
using Cylerio.ASE.DataModel.Alerts.Location;

namespace Cylerio.ASE.DataModel.Alerts
{
    public interface IMessage
    {
        bool SetGisInformation(IGis gisInformation);
        
        IMessageLanguageItemExternal CreateLanguageItem(string countryCode, string languageCode);

        bool AddLanguageItem(IMessageLanguageItemExternal languageItem);
    }
}
