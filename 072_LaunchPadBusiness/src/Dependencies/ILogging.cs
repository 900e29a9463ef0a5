/*
 * Declares a leveled logger with five levels: Debug, Info, Warn, Error and Fatal. Each level
 * offers a plain message, a message with an exception, and a format string with arguments.
 */
using System;

namespace LaunchPad.Business.Dependencies
{
    public interface ILogging
    {
        /// <summary>
        /// Each level has a matching flag, so callers can check it before building a costly message
        /// or format argument list.
        /// </summary>
        bool IsDebugEnabled { get; }
        bool IsErrorEnabled { get; }
        bool IsFatalEnabled { get; }
        bool IsWarnEnabled { get; }
        bool IsInfoEnabled { get; }

        void Debug(object obj);
        void Debug(object obj, Exception exception);
        void DebugFormat(string format, params object[] objects);

        void Error(object obj);
        void Error(object obj, Exception exception);
        void ErrorFormat(string format, params object[] objects);

        void Fatal(object obj);
        void Fatal(object obj, Exception exception);
        void FatalFormat(string format, params object[] objects);

        void Info(object obj);
        void Info(object obj, Exception exception);
        void InfoFormat(string format, params object[] objects);

        void Warn(object obj);
        void Warn(object obj, Exception exception);
        void WarnFormat(string format, params object[] objects);
    }
}
