using Quariza.Utils;
using System;

namespace Quariza.Utils.Diagnostics
{
    /// <summary>
    /// Summary description for EventLogLogger.
    /// </summary>
    public class EventLogLogger : IExceptionSubscriber
    {
        /// <summary>
        /// Every OnError writes as an error entry through this log.
        /// </summary>
        private CustomEventLog m_Log;

        /// <summary>
        /// Overloads the constructor, initializes the event log
        /// </summary>
        /// <param name="eventLog">Event Log to use, i.e. System Management Server OR PatchLink Update</param>
        public EventLogLogger(CustomEventLog eventLog)
        {
            m_Log = eventLog;
        }

        #region IExceptionSubscriber Members

        /// <summary>
        /// Writes the error of an event logged exception to the event log
        /// </summary>
        /// <param name="source"></param>
        public void OnError(Exception source)
        {
            //just swallow exceptions when we fail to log to the event log.
            try
            {
                // An exception that does not implement IEventLoggedException fails the cast and is
                // ignored by the empty catch, so nothing is logged.
                IEventLoggedException exception = (IEventLoggedException)source;
                m_Log.WriteError(exception.CategoryId, exception.MessageId, exception.InsertionStrings);
            }
            catch { }
        }

        #endregion
    }
}
