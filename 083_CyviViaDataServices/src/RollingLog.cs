/*
 * Exposes static logging settings and write calls that all forward to
 * CyviVia.ManagementSuite.Diagnostics.RollingLog. The class holds no state of its own, so the size
 * and path set here are process-wide settings shared with every other user of that class.
 */
namespace CyviVia.DataServices
{
	using System.Diagnostics.Contracts;

	public class RollingLog
	{
		/// <summary>
		/// Sets the roll-over size for the AMI Roll-Over log
		/// </summary>
		/// <remarks>
		/// Default setting is 100k (102400)
		/// </remarks>
		public static int RollOverSize
		{
			get
			{
				return CyviVia.ManagementSuite.Diagnostics.RollingLog.RollOverSize;

			}
			set
			{
				// Changes the shared setting for every caller in the process, not only for code
				// that goes through this class.
				CyviVia.ManagementSuite.Diagnostics.RollingLog.RollOverSize = value;
			}
		}

		/// <summary>
		/// Instructs AMI to write to a certin log file path
		/// </summary>
		/// <remarks> 
		/// AMI's default path is the ProgramFiles folder
		/// plus CyviVia\ManagementSuite
		/// uses only log name (v7.7 4789c)
		/// </remarks>
		public static string LogPath
		{
			get
			{
				return CyviVia.ManagementSuite.Diagnostics.RollingLog.LogPath;
			}
			set
			{
				CyviVia.ManagementSuite.Diagnostics.RollingLog.LogPath = value;
			}
		}
	
		/// <summary>
		/// Writes a line into the AMI Roll-Over log file
		/// </summary>
		/// <param name="fmt">format</param>
		/// <param name="args">arguments</param>
		public static void Log( string fmt, params object[] args )
		{
			CyviVia.ManagementSuite.Diagnostics.RollingLog.Log(fmt, args);
		}

		/// <summary>
		/// Similar to appendLog, useful in debugging, but
		/// provides the option of having the log written to only 
		/// in the debug build 
		/// </summary>
		/// <param name="fmt">format</param>
		/// <param name="args">arguments</param>
		public static void LogDebug( string fmt, params object[] args )
		{
			CyviVia.ManagementSuite.Diagnostics.RollingLog.LogDebug(fmt, args);
		}
	}
}
