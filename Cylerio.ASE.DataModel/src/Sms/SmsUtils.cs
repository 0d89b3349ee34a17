/*
 * Lists SMS result codes and SMS provider types. Unknown is zero and Success is one, so an unset
 * SmsErrorCode reads as Unknown, not Success.
 */
namespace Cylerio.ASE.DataModel.Sms
{
    public enum SmsErrorCode
    {
        Unknown = 0,
        Success = 1,
        No_Username = 2,
        No_Password = 3,
        No_Originator = 4,
        No_Recipients = 5,
        No_Message = 6,
        Wrong_Recipients = 7,
        Wrong_Originator = 8,
        Wrong_Message = 9,
        Wrong_Parameter = 10,
        Wrong_Username_Password = 11,
        Insufficient_Credits = 12,
        Unreachable_Gateway = 13,
        Unknown_Error = 14,
        Invalid_Timestamp = 15,
        Invalid_Timestamp_Notation = 16,
        Timestamp_Expired = 17,
        Message_Too_Long = 18,
        IpAddress_Not_Allowed = 19
    }

    /// <summary>
    /// Unknown is the first member and therefore zero, so an unset ProviderType reads as Unknown.
    /// </summary>
    public enum ProviderType
    {
        Unknown,
        CM,
        Mollie,
        CSoft,
        MessageBird
    }
}
