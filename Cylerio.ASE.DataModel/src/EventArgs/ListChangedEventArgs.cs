/*
 * Adds a Complete flag to the shared ListChangedEventArgs, so handlers can tell whether a reported
 * list change is finished or partial.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Cylerio.CommonLibrary.EventArgsCollection;

namespace Cylerio.ASE.DataModel.EventArgs
{
    public class ListChangedEventArgs<T> : Cylerio.CommonLibrary.EventArgsCollection.ListChangedEventArgs<T>
    {
        private readonly bool _complete;

        public ListChangedEventArgs(List<T> list, ListChangedType listChangedType, bool complete)
            : base(list, listChangedType)
        {
            _complete = complete;
        }

        /// <summary>
        /// Callers that leave out the flag get Complete set to true.
        /// </summary>
        public ListChangedEventArgs(List<T> list, ListChangedType listChangedType)
            : this(list, listChangedType, true)
        {
        }

        public bool Complete
        {
            get { return _complete; }
        }
    }
}
