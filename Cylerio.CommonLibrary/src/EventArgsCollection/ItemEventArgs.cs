using System;

namespace Cylerio.CommonLibrary.EventArgsCollection
{
    /// <summary>
    /// Event payload carrying one item, as given.
    /// </summary>
    public class ItemEventArgs<T> : EventArgs
    {
        public ItemEventArgs(T item)
        {
            Item = item;
        }

        public T Item { get; }
    }
}
