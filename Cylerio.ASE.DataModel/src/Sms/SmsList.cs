/*
 * Collects Sms recipients for a send, keeping at most one entry per phone number; every add method
 * funnels into AddSmsWithGroupId and always reports true.
 */
using Cylerio.ASE.CommonLibrary;
using System.Collections.Generic;

namespace Cylerio.ASE.DataModel.Sms
{
   public class SmsList : ISmsList
   {
      private readonly List<Sms> _smsList = new List<Sms>();

      /// <summary>
      /// Returns the live internal list, so callers can change it directly.
      /// </summary>
      public List<Sms> SmsList1
      {
         get { return _smsList; }
      }

      public bool AddSms(string description, string phoneNumber, object oLatitude, object oLongitude, string countryCode, string languageCode)
      {
         description = Convertor.TrimPhpDotNetUtf8(description);
         return (AddSmsWithGroupId(0, description, phoneNumber, oLatitude, oLongitude, countryCode, languageCode));
      }

      public bool AddSms_GroupId_PhoneNumber(int groupId, string phoneNumber)
      {
         // Creates an entry with only a group id and a phone number; description, coordinates,
         // country and language stay null.
         return (AddSmsWithGroupId(groupId, null, phoneNumber, null, null, null, null));
      }

      public bool AddSmsWithGroupId(int groupId, string description, string phoneNumber, object oLatitude,
         object oLongitude, string countryCode, string languageCode)
      {
         description = Convertor.TrimPhpDotNetUtf8(description);
         double? latitude = Convertor.GetNullableDouble(oLatitude);
         double? longitude = Convertor.GetNullableDouble(oLongitude);
         Sms sms = new Sms(0, latitude, longitude, null, description, countryCode, languageCode, groupId, null,
            phoneNumber, null, null);

         // Phone numbers are compared as exact strings, so a later entry with the same number is
         // dropped, the first one's description stays, and true is still returned.
         bool exist = false;
         foreach (Sms iSms in _smsList)
         {
            if (iSms.PhoneNumber == sms.PhoneNumber)
            {
               exist = true;
            }
         }
         if (!exist)
         {
            _smsList.Add(sms);
         }
         return (true);
      }
   }
}
