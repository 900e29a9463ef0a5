/*
 * Writes log messages to the console's diagnostics log. Debug and Error messages are also echoed
 * to System.Diagnostics.Trace. GetDefault lazily creates one process-wide logger named "LaunchPad"
 * and then reuses it. Callers can also build their own instance around an existing ILog or a
 * logger name. Fatal, Info and Warn go only to the wrapped log.
 */
using System;

namespace LaunchPad.Dependencies
{
    public class Logging : LaunchPad.Business.Dependencies.ILogging
    {
        /// <summary>
        /// Cached default logger returned by GetDefault; it stays null until the first call and is
        /// then shared by every caller of GetDefault.
        /// </summary>
        private static LaunchPad.Business.Dependencies.ILogging Instance;

        public static LaunchPad.Business.Dependencies.ILogging GetDefault()
        {
            // The ?? assignment builds the logger only when Instance is null; every later call
            // returns that same object.
            return Instance ?? (Instance = new Logging("LaunchPad"));
        }

        /// <summary>
        /// The wrapped console log; every level method and every Is*Enabled flag forwards to it.
        /// </summary>
        private readonly CyviVia.ManagementSuite.Diagnostics.ILog log;

        public Logging(CyviVia.ManagementSuite.Diagnostics.ILog log)
        {
            // A trace line is written for each construction, so the trace shows every time a
            // logger is made.
            System.Diagnostics.Trace.WriteLine("Logging Started");
            this.log = log;
        }


        public Logging(string loggerName)
        {
            System.Diagnostics.Trace.WriteLine("Logging Started");
            this.log = CyviVia.ManagementSuite.Diagnostics.LogForNet.GetLogger(loggerName);
        }

        /// <summary>
        /// These flags come from the wrapped log only; the Trace writes below ignore them, so the
        /// trace receives Debug and Error text even when that level is off in the log.
        /// </summary>
        public bool IsDebugEnabled { get { return log.IsDebugEnabled; } }
        public bool IsErrorEnabled { get { return log.IsErrorEnabled; } }
        public bool IsFatalEnabled { get { return log.IsFatalEnabled; } }
        public bool IsWarnEnabled { get { return log.IsWarnEnabled; } }
        public bool IsInfoEnabled { get { return log.IsInfoEnabled; } }

        public void Debug(object obj)
        {
            System.Diagnostics.Trace.WriteLine(obj);
            this.log.Debug(obj);
        }

        public void Debug(object obj, System.Exception exception)
        {
            // The trace gets the message and the exception text joined by " - ", for example "Save
            // failed - System.IO.IOException: ...".
            System.Diagnostics.Trace.WriteLine(String.Format("{0} - {1}", obj, exception));
            this.log.Debug(obj, exception);
        }

		public void DebugFormat(string format, params object[] objects)
		{
			// The format is expanded here only for the trace; the wrapped log receives the format
			// and arguments separately. A placeholder with no matching argument makes
			// string.Format throw FormatException before the log call runs.
			System.Diagnostics.Trace.WriteLine(string.Format(format,objects));
			this.log.DebugFormat(format, objects);
		}

        public void Error(object obj)
        {
            System.Diagnostics.Trace.WriteLine(obj);
            this.log.Error(obj);
        }

        public void Error(object obj, System.Exception exception)
        {
            System.Diagnostics.Trace.WriteLine(String.Format("{0} - {1}", obj, exception));
            this.log.Error(obj, exception);
        }

		public void ErrorFormat(string format, params object[] objects)
		{
			System.Diagnostics.Trace.WriteLine(string.Format(format, objects));
			this.log.ErrorFormat(format, objects);
		}

        public void Fatal(object obj)
        {
            // Fatal, Info and Warn messages go only to the wrapped log and never reach the trace.
            this.log.Fatal(obj);
        }

        public void Fatal(object obj, System.Exception exception)
        {
            this.log.Fatal(obj, exception);
        }

        public void FatalFormat(string format, params object[] objects)
        {
            this.log.FatalFormat(format, objects);
        }

        public void Info(object obj)
        {
            this.log.Info(obj);
        }

        public void Info(object obj, System.Exception exception)
        {
            this.log.Info(obj, exception);
        }

        public void InfoFormat(string format, params object[] objects)
        {
            this.log.InfoFormat(format, objects);
        }

        public void Warn(object obj)
        {
            this.log.Warn(obj);
        }

        public void Warn(object obj, System.Exception exception)
        {
            this.log.Warn(obj, exception);
        }

		public void WarnFormat(string format, params object[] objects)
		{
			this.log.WarnFormat(format, objects);
		}
    }
}
