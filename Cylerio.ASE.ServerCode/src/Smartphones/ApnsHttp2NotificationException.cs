/*
 * Exception that carries a failed APNs HTTP/2 notification together with its failure reason; the
 * reason's ToString text becomes the exception message.
 */
using System;

namespace Cylerio.ASE.ServerCode.Smartphones
{
    public class ApnsHttp2NotificationException : Exception
    {
        public ApnsHttp2NotificationException(ApnsHttp2FailureReason reason, ApnsHttp2Notification notification)
            : base(reason.ToString())
        {
            Notification = notification;
            Reason = reason;
        }

        public ApnsHttp2Notification Notification { get; set; }
        public ApnsHttp2FailureReason Reason { get; set; }
    }
}
