using System;
using Cylerio.ASE.DataModel.Interfaces;

namespace Cylerio.ASE.DataModel.EventArgs
{
   public class ISiteEventArgs : System.EventArgs
   {
      private readonly ISite site;

      public ISiteEventArgs(ISite site)
      {
         this.site = site;
      }

      public ISite Site
      {
        get { return (site); }
      }
   }
}
