/*
 * The mobile parts' logging, handed on to CyviVia.ManagementSuite.Diagnostics: RollingLog lines
 * are filed under the mobile caller's assembly, and LogForNet gives named loggers writing to
 * <name>.log in the same log folder.
 */
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Mobile.Diagnostics
{
	public static class RollingLog
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Log(string fmt, params object[] args)
		{
			CyviVia.ManagementSuite.Diagnostics.CallingAssembly.Assembly = Assembly.GetCallingAssembly();
			CyviVia.ManagementSuite.Diagnostics.RollingLog.Log(fmt, args);
		}
	}

	public interface ILog : CyviVia.ManagementSuite.Diagnostics.ILog
	{
	}

	public static class LogForNet
	{
		public static ILog GetLogger(string name)
		{
			return new Logger(name);
		}

		private class Logger : CyviVia.ManagementSuite.Diagnostics.Logger, ILog
		{
			public Logger(string name) : base(name, null)
			{
			}
		}
	}
}

namespace Mobile.Diagnostics
{
	/// <summary>The folder the mobile parts' logs and dumps are written to.</summary>
	public static class Configuration
	{
		public static string LogFolder
		{
			get { return System.IO.Path.Combine(CyviVia.ManagementSuite.Diagnostics.Utility.GetLogPath(), "log"); }
		}
	}
}
