/*
 * Times one operation: construction records the start time, and disposal logs the message with the
 * elapsed milliseconds at debug level.
 */
using System;
using NLog;

namespace LDAndroidWebService
{
    class TimeLogging : IDisposable
    {
        private DateTime m_start;
        private DateTime m_end;
        private Logger m_logger;

        private string m_message;

        public TimeLogging(string message, Logger logger)
        {
            m_logger = logger;
            m_start = DateTime.Now;
            m_message = message;
        }

        /// <summary>
        /// Explicit implementation, reachable only through IDisposable, for example a using block;
        /// each call logs again.
        /// </summary>
        void IDisposable.Dispose()
        {
            m_end = DateTime.Now;
            TimeSpan span = m_end - m_start;

            m_logger.Debug(m_message + " :: (" + span.TotalMilliseconds + " ms)");
        }


    }
}
