/*
 * Job of ISms items that also carries the SMS text; the id, items and maximum number of tries go
 * to the generic Job base.
 */
using System.Collections.Generic;
using Cylerio.ASE.DataModel.DataObject;

namespace Cylerio.ASE.DataModel.Sms
{
   public class SmsJob : Job<ISms>
   {
      private readonly string message;

      public SmsJob(string message, int id, IEnumerable<ISms> list, int maxNumOfTries)
         : base(id, list, maxNumOfTries)
      {
         this.message = message;
      }

      public string Message
      {
         get { return message; }
      }
   }
}
