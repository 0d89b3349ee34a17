/*
 * Seven output channels, with Email as the default; only Email and Newsletter choose templates in
 * BuildEmailMessage.
 */
namespace Cylerio.ASE.DataModel.Alerts
{
    public enum MessageType
    {
        Email, Newsletter, Sms, Smartphone, EmailWithBody, SocialMedia, GIS
    }
}
