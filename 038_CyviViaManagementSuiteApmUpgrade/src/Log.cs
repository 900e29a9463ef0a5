/*
 * The upgrade's log: its messages go to the suite's rolling log.
 */
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite
{
	public static class Log
	{
		public static void LogMessage(string message)
		{
			RollingLog.Log(message);
		}

		public static void LogMessage(string format, params object[] args)
		{
			RollingLog.Log(string.Format(format, args));
		}
	}
}
