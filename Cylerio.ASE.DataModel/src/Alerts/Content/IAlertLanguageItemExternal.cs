/*
 * Contract for filling an alert's per-language content from outside: a tweet id, a social payload,
 * smartphone payloads keyed by kind text, and alert bodies created and then attached by kind.
 */
namespace Cylerio.ASE.DataModel.Alerts.Content
{
    public interface IAlertLanguageItemExternal
    {
        bool SetTwitterId(string tweetId);

        bool SetFacebookPayload(string payload);

        string AddSmartphonePayload(string payload, string kind);

        IAlertBody CreateAlertBody(string title, string link, string description, string eSource);

        bool SetAlertBody(IAlertBody alertBody, string kind);
    }
}
