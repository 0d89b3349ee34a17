/*
 * Reasons an Apple Push Notification service HTTP/2 request can be rejected, with member names
 * mirroring that service's reason strings.
 */
namespace Cylerio.ASE.ServerCode.Smartphones
{
    public enum ApnsHttp2FailureReason
    {
        /// <summary>
        /// Members carry implicit values counting up from zero, so inserting or reordering members
        /// changes any stored or compared numeric value.
        /// </summary>
        PayloadEmpty,
        PayloadTooLarge,
        BadTopic,
        TopicDisallowed,
        BadMessageId,
        BadExpirationDate,
        BadPriority,
        MissingDeviceToken,
        BadDeviceToken,
        DeviceTokenNotForTopic,
        Unregistered,
        DuplicateHeaders,
        BadCertificateEnvironment,
        BadCertificate,
        Forbidden,
        BadPath,
        MethodNotAllowed,
        TooManyRequests,
        IdleTimeout,
        Shutdown,
        InternalServerError,
        ServiceUnavailable,
        MissingTopic,
    }
}
