/*
 * Event data carrying a single error instance, exposed read-only through the Error property.
 */
using System;
using Cylerio.ASE.DataModel.Errors;

namespace Cylerio.ASE.DataModel.EventArgs
{
   public class IErrorEventArgs : System.EventArgs
   {
      private readonly IError error;

      public IErrorEventArgs(IError error)
      {
         this.error = error;
      }

      public IError Error
      {
        get { return (error); }
      }
   }
}
