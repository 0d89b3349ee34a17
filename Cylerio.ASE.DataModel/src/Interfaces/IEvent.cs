/*
 * Read-only event record holding an alert reference, kind, description and timestamp.
 */
using System;

namespace Cylerio.ASE.DataModel.Interfaces
{
    public interface IEvent
    {
        int Id { get; }

        string AlertId { get; }

        string Kind { get; }

        string Description { get; }

        DateTime DateTime { get; }
    }
}
