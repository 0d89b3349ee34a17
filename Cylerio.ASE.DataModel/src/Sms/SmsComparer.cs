using System.Collections.Generic;

namespace Cylerio.ASE.DataModel.Sms
{
   /// <summary>
   /// Used to sort the list by length of phonenumber, then by ascending phonenumber
   /// </summary>
   public class SmsComparer : IComparer<Sms>
   {
      /// <summary>
      /// Nulls and null phone numbers sort first; then shorter numbers come first, e.g. "12345"
      /// before "0123456".
      /// </summary>
      public int Compare(Sms x, Sms y)
      {
         if (x == null || x.PhoneNumber == null)
         {
            if (y != null && y.PhoneNumber != null)
            {
               return (-1);
            }
            return (0);
         }

         if (y == null || y.PhoneNumber == null)
         {
            return (1);
         }

         int lengthResult = x.PhoneNumber.Length.CompareTo(y.PhoneNumber.Length);
         if (lengthResult == 0)
         {
            return x.PhoneNumber.CompareTo(y.PhoneNumber);
         }
         return (lengthResult);
      }
   }
}
