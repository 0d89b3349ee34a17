/*
 * Contract that adds one email recipient with location objects and country and language codes.
 */
namespace Cylerio.ASE.DataModel.Emails
{
    public interface IEmailList
    {
        bool AddEmail(string description, string emailAddress, object oLatitude, object oLongitude, string countryCode, string languageCode);
    }
}
