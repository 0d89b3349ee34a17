/*
 * Exposes a single event for subscribing to changes in a list of Group objects.
 */
using System;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.EventArgs;

namespace Cylerio.ASE.DataModel.Interfaces
{
    public interface IIncomingMethodsFacade
    {
        /// <summary>
        /// Handlers receive the raising object and a ListChangedEventArgs typed to Group.
        /// </summary>
        event EventHandler<ListChangedEventArgs<Group>> GroupListChanged;
    }
}
