using System;
using System.Diagnostics;
using System.Text;
using System.Threading;

namespace Cylerio.CommonLibrary.Logging
{
    /// <summary>
    /// Static front over System.Diagnostics.Trace; entries go to whatever listeners are configured.
    /// Errors while writing are swallowed, so these calls do not throw from the trace write.
    /// </summary>
    public sealed class Logger
    {
        private static readonly object syncObject = new object();

        /// <summary>
        /// write in log error with custom notes
        /// </summary>
        /// <param name="message">error description</param>
        /// <param name="className">class generating error (recommended to be GetType().Name)</param>
        /// <param name="methodName">method name (recommended to be MethodBase.GetCurrentMethod().Name)</param>
        public static void LogError(string message, string className, string methodName)
        {
            try
            {
                // One lock for all levels, so building and writing one entry happen as a single
                // step relative to other threads.
                lock (syncObject)
                {
                    Trace.TraceError(BuildMessage(message, className, methodName));
                }
            }
            catch (Exception)
            {
                //No please, Don't !!
            }
        }

        public static void LogError(string message)
        {
            // Frame 1 is the direct caller of this overload; its class and method name become the
            // entry prefix.
            StackFrame sf = new StackTrace().GetFrame(1);
            var message2 = sf.GetMethod();
            string calleeMethodName = message2.Name;
            string calleeClassName = message2.ReflectedType.Name;
            LogError(message, calleeClassName, calleeMethodName);
        }


        /// <summary>
        /// write in log warning with custom notes
        /// </summary>
        /// <param name="message">warning description</param>
        /// <param name="className">class generating warning (recommended to be GetType().Name)</param>
        /// <param name="methodName">method name (recommended to be MethodBase.GetCurrentMethod().Name)</param>
        public static void LogWarning(string message, string className, string methodName)
        {
            try
            {
                lock (syncObject)
                {
                    Trace.TraceWarning(BuildMessage(message, className, methodName));
                }
            }
            catch (Exception)
            {
                //No please, Don't !!
            }
        }

        public static void LogWarning(string message)
        {
            StackFrame sf = new StackTrace().GetFrame(1);
            var message2 = sf.GetMethod();
            string calleeMethodName = message2.Name;
            string calleeClassName = message2.ReflectedType.Name;
            LogWarning(message, calleeClassName, calleeMethodName);
        }

        /// <summary>
        /// write in log message with custom notes
        /// </summary>
        /// <param name="message">information</param>
        /// <param name="className">class generating message (recommended to be GetType().Name)</param>
        /// <param name="methodName">method name (recommended to be MethodBase.GetCurrentMethod().Name)</param>
        public static void LogInformation(string message, string className, string methodName)
        {
            try
            {
                lock (syncObject)
                {
                    Trace.TraceInformation(BuildMessage(message, className, methodName));
                }
            }
            catch (Exception)
            {
                //No please, Don't !!
            }
        }

        public static void LogInformation(string message)
        {
            // Frame 2 skips two frames: frame 0 is LogInformation(string, int), frame 1 is this
            // method, and frame 2 is the caller.
            LogInformation(message, 2);
        }

        public static void LogInformation(string message, int frameIndex)
        {
            // frameIndex counts from this method, where 1 is its direct caller. An index past the
            // top of the stack yields no frame, and the next line then throws.
            StackFrame sf = new StackTrace().GetFrame(frameIndex);
            var message2 = sf.GetMethod();
            string calleeMethodName = message2.Name;
            string calleeClassName = message2.ReflectedType.Name;
            LogInformation(message, calleeClassName, calleeMethodName);
        }

        /// <summary>
        /// These switches are process-wide and apply to every message built after they change.
        /// </summary>
        public static bool AddDateTime = true;
        public static bool AddProcessAndThreadId = true;


        /// <summary>
        /// write in log exception with custom notes
        /// </summary>
        /// <param name="exc">Exception</param>
        /// <param name="className">class generating exception (recommended to be GetType().Name)</param>
        /// <param name="methodName">method name (recommended to be MethodBase.GetCurrentMethod().Name)</param>
        public static void LogException(Exception exc, string className, string methodName, bool complete)
        {
            try
            {
                lock (syncObject)
                {
                    if (complete)
                        Trace.TraceError(BuildMessage(exc.ToString(), className, methodName));
                    else
                        Trace.TraceError(BuildMessage(exc.Message, className, methodName));
                }
            }
            catch (Exception)
            {
                //No please, Don't !!
            }
        }

        public static void LogException(Exception exc, string className, string methodName)
        {
            LogException(exc, className, methodName, LogcompleteException);
        }

        /// <summary>
        /// true logs exc.ToString() with inner exceptions and stack trace; false logs only
        /// exc.Message.
        /// </summary>
        public static bool LogcompleteException = true;

        public static void LogException(Exception exc)
        {
            StackFrame sf = new StackTrace().GetFrame(1);
            var message2 = sf.GetMethod();
            string calleeMethodName = message2.Name;
            string calleeClassName = message2.ReflectedType.Name;
            LogException(exc, calleeClassName, calleeMethodName);
        }

        public static void LogException(Exception exc, bool complete)
        {
            StackFrame sf = new StackTrace().GetFrame(1);
            var message2 = sf.GetMethod();
            string calleeMethodName = message2.Name;
            string calleeClassName = message2.ReflectedType.Name;
            LogException(exc, calleeClassName, calleeMethodName, complete);
        }

        /// <summary>
        /// build a create string with custom notes
        /// </summary>
        /// <param name="message">message description</param>
        /// <param name="className">class generating message (recommended to be GetType().Name)</param>
        /// <param name="methodName">method name (recommended to be MethodBase.GetCurrentMethod().Name)</param>
        private static string BuildMessage(string message, string className, string methodName)
        {
            // Callers already hold this lock. Monitor locks are re-entrant, so taking it again on
            // the same thread does not block.
            lock (syncObject)
            {
                StringBuilder sb = new StringBuilder();
                if (AddDateTime)
                {
                    // The date is written day/month/year with two-digit day and month, then
                    // TimeOfDay as hh:mm:ss.fffffff.
                    DateTime rightNow = DateTime.Now;
                    sb.Append(
                        rightNow.Day.ToString("00") + "/" +
                        rightNow.Month.ToString("00") + "/" +
                        rightNow.Year.ToString() + " ");
                    sb.Append(DateTime.Now.TimeOfDay.ToString() + "; ");
                }
                if (AddProcessAndThreadId)
                    sb.Append("PId: " +
                         Process.GetCurrentProcess().Id.ToString("0000") + "; " + 
                        "TId: " + Thread.CurrentThread.ManagedThreadId.ToString("000") + "; ");

                // The layout is "Class::Method:message"; an empty part is dropped together with
                // its separator.
                if (!String.IsNullOrEmpty(className))
                    sb.Append(className + "::");

                if (!String.IsNullOrEmpty(methodName))
                    sb.Append(methodName + ":");

                if (!String.IsNullOrEmpty(message))
                    sb.Append(message);

                return sb.ToString();
            }
        }
    }
}
