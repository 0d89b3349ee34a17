/*
 * Holds the shared event-kind label used for global exceptions.
 */
using System;

namespace Cylerio.ASE.DataModel.Alerts
{
    public class EventConstants
    {
        public EventConstants() { }
        public static string GlobalExceptionKind = "Global Exception";
    }
}
