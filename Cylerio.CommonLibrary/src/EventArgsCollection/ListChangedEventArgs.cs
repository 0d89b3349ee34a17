using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Cylerio.CommonLibrary.EventArgsCollection
{
    /// <summary>
    /// Event payload carrying the items of a list that changed and how they changed.
    /// </summary>
    public class ListChangedEventArgs<T> : EventArgs
    {
        public ListChangedEventArgs(List<T> list, ListChangedType listChangedType)
        {
            List = list;
            ListChangedType = listChangedType;
        }

        public List<T> List { get; }

        public ListChangedType ListChangedType { get; }
    }
}
