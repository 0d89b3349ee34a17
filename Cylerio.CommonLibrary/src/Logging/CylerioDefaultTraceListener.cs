using System.Diagnostics;
using System.Globalization;
using System.Security;
using System.Security.Permissions;

namespace Cylerio.CommonLibrary.Logging
{
    /// <summary>
    /// Summary description for CylerioDefaultTraceListener.
    /// FIX Messages output messagebox in release mode form CylerioDefaultTraceListener
    /// </summary>
    public class CylerioDefaultTraceListener : DefaultTraceListener
    {
        /// <summary>Writes trace information, a message, and event information to the listener specific output.</summary>
        /// <param name="eventCache">A <see cref="T:System.Diagnostics.TraceEventCache" /> object that contains the current process ID, thread ID, and stack trace information.</param>
        /// <param name="source">A name used to identify the output, typically the name of the application that generated the trace event.</param>
        /// <param name="eventType">One of the <see cref="T:System.Diagnostics.TraceEventType" /> values specifying the type of event that has caused the trace.</param><param name="id">A numeric identifier for the event.</param>
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id)
        {
            // An event without a message is written as its type followed by ":" and nothing else.
            TraceEvent(eventCache, source, eventType, id, string.Empty);
        }

        /// <summary>Writes trace information, a formatted array of objects and event information to the listener specific output.</summary>
        /// <param name="eventCache">A <see cref="T:System.Diagnostics.TraceEventCache" /> object that contains the current process ID, thread ID, and stack trace information.</param>
        /// <param name="source">A name used to identify the output, typically the name of the application that generated the trace event.</param>
        /// <param name="eventType">One of the <see cref="T:System.Diagnostics.TraceEventType" /> values specifying the type of event that has caused the trace.</param>
        /// <param name="id">A numeric identifier for the event.</param>
        /// <param name="format">A format string that contains zero or more format items, which correspond to objects in the <paramref name="args" /> array.</param>
        /// <param name="args">An object array containing zero or more objects to format.</param>
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            // With args, formatting uses the invariant culture, so numbers and dates do not depend
            // on machine settings. Without args, the text is used verbatim and braces in it are
            // not parsed.
            if (args != null)
            {
                TraceEvent(eventCache, source, eventType, id, string.Format(CultureInfo.InvariantCulture, format, args));
                return;
            }
            TraceEvent(eventCache, source, eventType, id, format);
        }

        /// <summary>Writes trace information, a message, and event information to the listener specific output.</summary>
        /// <param name="eventCache">A <see cref="T:System.Diagnostics.TraceEventCache" /> object that contains the current process ID, thread ID, and stack trace information.</param>
        /// <param name="source">A name used to identify the output, typically the name of the application that generated the trace event.</param>
        /// <param name="eventType">One of the <see cref="T:System.Diagnostics.TraceEventType" /> values specifying the type of event that has caused the trace.</param>
        /// <param name="id">A numeric identifier for the event.</param>
        /// <param name="message">A message to write.</param>
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            // A null Filter passes every event. The filter sees the final message but no args or
            // data.
            if (this.Filter == null || this.Filter.ShouldTrace(eventCache, source, eventType, id, message, null, null, null))
            {
                // The text is written as "Warning:message" straight through WriteLine, so the base
                // class header and footer are not written and TraceOutputOptions have no effect
                // here.
                this.WriteLine(eventType.ToString() + ":" + message);
            }
        }
    }
}
