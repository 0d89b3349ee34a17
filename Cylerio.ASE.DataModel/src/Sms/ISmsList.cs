/*
 * Offers three ways to add an SMS recipient: with a description and untyped coordinates, the same
 * for a given group id, or just a group id and phone number.
 */
using System;

namespace Cylerio.ASE.DataModel.Sms
{
    public interface ISmsList
    {
        bool AddSms(string description, string phoneNumber, Object oLatitude, Object oLongitude, string countryCode, string languageCode);
        bool AddSmsWithGroupId(int groupId, string description, string phoneNumber, Object oLatitude, Object oLongitude, string countryCode, string languageCode);

        bool AddSms_GroupId_PhoneNumber(int groupId, string phoneNumber);
    }
}
