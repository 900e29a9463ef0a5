/*
 * The suite's rolling text log. Each line goes to the log subfolder of Utility.GetLogPath(), in
 * the file that LogPath names (only its file name is used), or, while LogPath is unset, in a file
 * named after the calling assembly. A file that has reached RollOverSize is moved to <file>.old
 * before the next line is written. Writers that forward to this class put their own caller in
 * CallingAssembly.Assembly first, so the line is filed under the real caller.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace CyviVia.ManagementSuite.Diagnostics
{
	public static class CallingAssembly
	{
		[ThreadStatic]
		private static Assembly _assembly;

		public static Assembly Assembly
		{
			get { return _assembly; }
			set { _assembly = value; }
		}
	}

	public static class RollingLog
	{
#if DEBUG
		internal const bool DebugBuild = true;
#else
		internal const bool DebugBuild = false;
#endif
		private static readonly object _sync = new object();

		/// <summary>
		/// Size in bytes at which the log file rolls over; 100k by default.
		/// </summary>
		public static int RollOverSize { get; set; } = 102400;

		/// <summary>
		/// Names the log file; only the part after the last slash or backslash is used.
		/// </summary>
		public static string LogPath { get; set; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Log(string fmt, params object[] args)
		{
			Write(Assembly.GetCallingAssembly(), fmt, args);
		}

		/// <summary>
		/// Writes like Log, in the debug build only.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void LogDebug(string fmt, params object[] args)
		{
			if (DebugBuild)
				Write(Assembly.GetCallingAssembly(), fmt, args);
		}

		private static void Write(Assembly caller, string fmt, object[] args)
		{
			caller = CallingAssembly.Assembly ?? caller;
			CallingAssembly.Assembly = null;
			string path = LogPath;
			string name = string.IsNullOrEmpty(path)
				? caller.GetName().Name + ".log"
				: path.Substring(path.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
			Append(Path.Combine(LogFolder, name), Format(fmt, args));
		}

		internal static string LogFolder
		{
			get { return Path.Combine(Utility.GetLogPath(), "log"); }
		}

		internal static string Format(string fmt, object[] args)
		{
			if (args == null || args.Length == 0)
				return fmt;
			try
			{
				return string.Format(fmt, args);
			}
			catch (FormatException)
			{
				return fmt + " " + string.Join(", ", args);
			}
		}

		/// <summary>
		/// Appends one time-stamped line, rolling the file over first when it is full. A log that
		/// cannot be written is skipped: logging never fails the caller.
		/// </summary>
		internal static void Append(string file, string text)
		{
			lock (_sync)
			{
				try
				{
					Directory.CreateDirectory(Path.GetDirectoryName(file));
					FileInfo info = new FileInfo(file);
					if (info.Exists && info.Length >= RollOverSize)
					{
						File.Delete(file + ".old");
						File.Move(file, file + ".old");
					}
					File.AppendAllText(file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text + Environment.NewLine);
				}
				catch (IOException)
				{
				}
				catch (UnauthorizedAccessException)
				{
				}
			}
		}
	}
}
