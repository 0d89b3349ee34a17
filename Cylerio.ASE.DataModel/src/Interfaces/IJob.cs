/*
 * Describes a job that exposes its done state, counts and collected errors, and raises both
 * property-change notifications and an ErrorEvent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Cylerio.ASE.DataModel.Errors;
using Cylerio.ASE.DataModel.EventArgs;

namespace Cylerio.ASE.DataModel.Interfaces
{
    public interface IJob : INotifyPropertyChanged
    {
        int Id { get; }
        bool IsJobDone { get; }
        IList<IError> ErrorList { get; }
        int DoneWithErrorListCount { get; }
        int DoneListCount { get; }
        event EventHandler<IErrorEventArgs> ErrorEvent;
    }
}
