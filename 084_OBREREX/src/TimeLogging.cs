/*
 * Times a span of work: construction records the start time, and disposal, reachable only through
 * IDisposable as in a using block, logs the message with elapsed milliseconds.
 */
using System;
using NLog;

namespace OBREREX
{
    internal class TimeLogging : IDisposable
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

        void IDisposable.Dispose()
        {
            m_end = DateTime.Now;
            TimeSpan elapsed = m_end - m_start;
            // A 12.5 ms span with message "Load" logs "Load :: (12.5 ms)".
            m_logger.Debug (m_message + " :: (" + elapsed.TotalMilliseconds + " ms)");
        }
    }
}
