/*
 * Generic event data carrying one item of type T, read-only after construction.
 */
using System;

namespace Cylerio.ASE.DataModel.EventArgs
{
   public class ItemChangedEventArgs<T> : System.EventArgs
   {
      private readonly T item;
      public ItemChangedEventArgs(T item)
      {
         this.item = item;
      }

      public T Item
      {
        get { return (item); }
      }
   }
}
