/*
 * Exception with a fixed message that stamps ExpiredAt with the UTC time of construction and lets
 * the caller attach the old and new subscription ids.
 */
using System;

namespace Cylerio.ASE.ServerCode.Smartphones
{
    public class DeviceSubscriptionExpiredException : Exception
    {
        public DeviceSubscriptionExpiredException()
            : base("Device Subscription has Expired")
        {
            ExpiredAt = DateTime.UtcNow;
        }

        public string OldSubscriptionId { get; set; }
        public string NewSubscriptionId { get; set; }
        public DateTime ExpiredAt { get; set; }
    }
}
