/*
 * Named loggers. LogForNet.GetLogger(name) gives a Logger that writes to <name>.log in the log
 * folder of RollingLog, or in the folder given as logPath. Lines carry the level and the logger
 * name; an exception passed with a message follows it. Debug output is kept to the debug build,
 * as RollingLog.LogDebug is; the other levels are always on.
 */
using System;
using System.IO;

namespace CyviVia.ManagementSuite.Diagnostics
{
	public interface ILog
	{
		bool IsDebugEnabled { get; }
		bool IsInfoEnabled { get; }
		bool IsWarnEnabled { get; }
		bool IsErrorEnabled { get; }
		bool IsFatalEnabled { get; }

		void Debug(object message);
		void Debug(object message, Exception exception);
		void DebugFormat(string format, params object[] args);
		void Info(object message);
		void Info(object message, Exception exception);
		void InfoFormat(string format, params object[] args);
		void Warn(object message);
		void Warn(object message, Exception exception);
		void WarnFormat(string format, params object[] args);
		void Error(object message);
		void Error(object message, Exception exception);
		void ErrorFormat(string format, params object[] args);
		void Fatal(object message);
		void Fatal(object message, Exception exception);
		void FatalFormat(string format, params object[] args);
	}

	public static class LogForNet
	{
		public static ILog GetLogger(string name)
		{
			return new Logger(name, null);
		}

		public static ILog GetLogger(string name, string logPath)
		{
			return new Logger(name, logPath);
		}
	}

	public class Logger : ILog
	{
		private readonly string _name;
		private readonly string _file;

		public Logger(string name, string logPath)
		{
			string folder = string.IsNullOrEmpty(logPath)
				? RollingLog.LogFolder
				: logPath.Replace('\\', Path.DirectorySeparatorChar);
			_name = name;
			_file = Path.Combine(folder, name + ".log");
		}

		public bool IsDebugEnabled { get { return RollingLog.DebugBuild; } }
		public bool IsInfoEnabled { get { return true; } }
		public bool IsWarnEnabled { get { return true; } }
		public bool IsErrorEnabled { get { return true; } }
		public bool IsFatalEnabled { get { return true; } }

		private void Write(bool enabled, string level, object message, Exception exception)
		{
			if (!enabled)
				return;
			string text = level + " " + _name + " - " + message;
			if (exception != null)
				text += Environment.NewLine + exception;
			RollingLog.Append(_file, text);
		}

		public void Debug(object message) { Write(IsDebugEnabled, "DEBUG", message, null); }
		public void Debug(object message, Exception exception) { Write(IsDebugEnabled, "DEBUG", message, exception); }
		public void DebugFormat(string format, params object[] args) { Write(IsDebugEnabled, "DEBUG", RollingLog.Format(format, args), null); }
		public void Info(object message) { Write(true, "INFO", message, null); }
		public void Info(object message, Exception exception) { Write(true, "INFO", message, exception); }
		public void InfoFormat(string format, params object[] args) { Write(true, "INFO", RollingLog.Format(format, args), null); }
		public void Warn(object message) { Write(true, "WARN", message, null); }
		public void Warn(object message, Exception exception) { Write(true, "WARN", message, exception); }
		public void WarnFormat(string format, params object[] args) { Write(true, "WARN", RollingLog.Format(format, args), null); }
		public void Error(object message) { Write(true, "ERROR", message, null); }
		public void Error(object message, Exception exception) { Write(true, "ERROR", message, exception); }
		public void ErrorFormat(string format, params object[] args) { Write(true, "ERROR", RollingLog.Format(format, args), null); }
		public void Fatal(object message) { Write(true, "FATAL", message, null); }
		public void Fatal(object message, Exception exception) { Write(true, "FATAL", message, exception); }
		public void FatalFormat(string format, params object[] args) { Write(true, "FATAL", RollingLog.Format(format, args), null); }
	}
}
