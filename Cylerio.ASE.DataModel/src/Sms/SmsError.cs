/*
 * AddressError for SMS failures; the message constructor passes its arguments on swapped, so its
 * second argument becomes Kind and its third Message.
 */
using System;
using Cylerio.ASE.DataModel.Errors;

namespace Cylerio.ASE.DataModel.Sms
{
   public class SmsError : AddressError
   {
      public SmsError(string id, string kind, Exception exception)
         : base(id, exception, kind)
      {
      }

      public SmsError(string id, string message, string kind)
         : base(id, kind, message)
      {
      }

      public SmsError(System.Xml.XmlElement element, string kind)
         : base(element, kind)
      {
      }
   }
}
