/*
 * Contract for filling a message's per-language content: create body items and add them, and set
 * the tweet id, social payload and smartphone payloads. MessageLanguageItem implements it by
 * storing each value for its Build methods.
 */
namespace Cylerio.ASE.DataModel.Alerts.Content
{
    public interface IMessageLanguageItemExternal
    {
        IMessageBodyItem CreateItem(string title, string link, string description, string date);

        bool AddItem(IMessageBodyItem messageBodyItem);

        bool SetTwitterId(string tweetId);

        bool SetFacebookPayload(string payload);

        string AddSmartphonePayload(string payload, string kind);
    }
}
