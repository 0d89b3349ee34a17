/*
 * Exception carrying an SmsErrorCode next to its message; SmsAccount reads the code to decide
 * whether a failed batch is resent one item at a time.
 */
using System;

namespace Cylerio.ASE.DataModel.Sms
{
   public class SmsException : Exception
   {
      readonly SmsErrorCode _smsErrorCode;

      public SmsException(string message, SmsErrorCode smsErrorCode)
         : base(message)
      {
         _smsErrorCode = smsErrorCode;
      }

      public SmsErrorCode SmsErrorCode
      {
         get { return (_smsErrorCode); }
      }
   }
}
