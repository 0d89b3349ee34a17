/*
 * Event data carrying a single group instance, exposed read-only through the Group property.
 */
using System;
using Cylerio.ASE.DataModel.Interfaces;

namespace Cylerio.ASE.DataModel.EventArgs
{
   public class IGroupEventArgs : System.EventArgs
   {
      private readonly IGroup group;

      public IGroupEventArgs(IGroup group)
      {
         this.group = group;
      }

      public IGroup Group
      {
        get { return (group); }
      }
   }
}
