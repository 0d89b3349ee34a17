namespace Cylerio.ASE.ServerCode.Smartphones
{
    /// <summary>
    /// A push notification sent over APNs HTTP/2, as ApnsHttp2NotificationException keeps it.
    /// </summary>
    public class ApnsHttp2Notification
    {
    }
}
