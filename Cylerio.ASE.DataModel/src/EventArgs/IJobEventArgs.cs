/*
 * Event data carrying a single job instance, exposed read-only through the Job property.
 */
using System;
using Cylerio.ASE.DataModel.Interfaces;

namespace Cylerio.ASE.DataModel.EventArgs
{
   public class IJobEventArgs : System.EventArgs
   {
      private readonly IJob job;

      public IJobEventArgs(IJob job)
      {
         this.job = job;
      }

      public IJob Job
      {
        get { return (job); }
      }
   }
}
