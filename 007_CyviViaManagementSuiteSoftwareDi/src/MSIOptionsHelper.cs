/*
 * Finds, lists, removes and replaces Windows Installer command-line options using case-insensitive
 * regular expressions. Each option must start the line or follow whitespace, and must end the line
 * or be followed by whitespace, so text inside paths or properties is not taken for an option.
 * Every matcher property builds a new compiled pattern on each call. The restart helpers detect a
 * REBOOT suppression property that lacks the matching /norestart switch.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public abstract class MSIOptionsHelper
	{
		/// <summary>
		/// Accepts a slash or dash prefix, so /i and -I both match; j[um] covers ju and jm.
		/// </summary>
		private static string installOptinsPattern =
			@"(^|\s)[/-](package|i|a|j[um]|uninstall|x)(?=\s|\z)";

		private static string uninstallOptionsPattern =
			@"(^|\s)[/-](uninstall|x)(?=\s|\z)";

		/// <summary>
		/// Quiet levels with modifiers such as /qn+ or /qb! match, but /qx does not, because only
		/// whitespace or the end may follow.
		/// </summary>
		private static string displayOptionsPattern =
			@"(^|\s)[/-](quiet|passive|(q((n[+]?)|(b[!+-]?)|r|f)?)|help)(?=\s|\z)";

		private static string restartOptionsPattern =
			@"(^|\s)[/-](norestart|promptrestart|forcerestart)(?=\s|\z)";

		/// <summary>
		/// A log switch must be followed by its file: a bare token without slash, space or quote,
		/// or a quoted string, as in /l*v "C:\a b.log".
		/// </summary>
		private static string logOptionsPattern = 
			@"(^|\s)[/-]((l[iwearucmopvx+!*]*)|(log))\s+(([^/\s""]*)|(""[^""]*""))(?=\s|\z)";

		private static string otherOptionsPattern =
			@"(^|\s)[/-](update\s+[^/\s]*|f[pecmsodauv]?\s+[^/\s]*|t|g)(?=\s|\z)";

		private static string uiLevelPattern =
			@"(^|\s)[/-](q((n[+]?)|(b[!+-]?)|r|f)?)(?=\s|\z)";

		public class MSIOptionsMatcher
		{
			Regex ex;

			public MSIOptionsMatcher(String pattern)
			{
				if (pattern == null)
					pattern = "";

				ex = new Regex(pattern,RegexOptions.IgnoreCase);
			}

			public bool IsMatch(String cmdLine)
			{
				if (cmdLine == null || cmdLine == "")
					return false;
				return ex.IsMatch(cmdLine);
			}

			/// <summary>
			/// Returns null for empty input; otherwise a list, empty when nothing matches, of each
			/// match with its surrounding whitespace trimmed.
			/// </summary>
			public List<String> GetMatchedOptions(String cmdLine)
			{
				if (cmdLine == null || cmdLine == "")
					return null;

				List<String> ret = new List<string>();
				MatchCollection matches = ex.Matches(cmdLine);
				if (matches.Count > 0)
				{
					ret = new List<string>();
					foreach (Match match in matches)
					{
						ret.Add(match.Value.Trim());
					}
				}

				return ret;
			}

			// Remove any matches (like norestart, uiLevel etc.).
			public String RemoveMatchedOptions(String cmdLine)
			{
				if( cmdLine == null || cmdLine == "")
					return cmdLine;

				cmdLine = ex.Replace(cmdLine, " ");
				Regex spaces = new Regex(@"\s{2,}");
				return spaces.Replace(cmdLine,  " ").Trim();
			}

			/// <summary>
			/// Removes the matcher's options, then appends the new one: UILevelMatcher with "/i
			/// a.msi /qb" and "/qn" gives "/i a.msi /qn".
			/// </summary>
			public String ReplaceOptions(String cmdLine, String newOption)
			{
				if( cmdLine == null || cmdLine == "")
					return newOption;

				cmdLine = RemoveMatchedOptions(cmdLine);
				if (cmdLine.Length == 0)
				{
					cmdLine = newOption;
				}
				else
				{
					cmdLine = cmdLine + ' ' + newOption;
				}

				return cmdLine;
			}
		}
		public static MSIOptionsMatcher RestartMatcher
		{
			get
			{
				return new MSIOptionsMatcher(restartOptionsPattern);
			}
		}

		public static MSIOptionsMatcher InstallUninstallMatcher
		{
			get
			{
				return new MSIOptionsMatcher(installOptinsPattern);
			}
		}

		public static MSIOptionsMatcher UninstallMatcher
		{
			get
			{
				return new MSIOptionsMatcher(uninstallOptionsPattern);
			}
		}

		public static MSIOptionsMatcher DisplayMatcher
		{
			get
			{
				return new MSIOptionsMatcher(displayOptionsPattern);
			}
		}

		public static MSIOptionsMatcher LogMatcher
		{
			get
			{
				return new MSIOptionsMatcher(logOptionsPattern);
			}
		}

		public static MSIOptionsMatcher UILevelMatcher
		{
			get
			{
				return new MSIOptionsMatcher(uiLevelPattern);
			}
		}

		/// <summary>
		/// One alternation of all option groups, including the update, repair, transform and g
		/// switches that have no matcher of their own.
		/// </summary>
		public static MSIOptionsMatcher OptionsMatcher
		{
			get
			{
				String pattern = 
					@"(" + installOptinsPattern +
					@")|(" + displayOptionsPattern +
					@")|(" + restartOptionsPattern +
					@")|(" + logOptionsPattern +
					@")|(" + otherOptionsPattern +
					@")";

				return new MSIOptionsMatcher(pattern);
			}
		}

		public static bool IsNoRestart(String option)
		{
			Regex re = new Regex(@"(^|\s)[/-]norestart(\s|\z)", RegexOptions.IgnoreCase);
			return re.IsMatch(option);
		}

		/// <summary>
		/// Returns false only when REBOOT=Suppress or REBOOT=ReallySuppress appears without
		/// /norestart. For example, "REBOOT=ReallySuppress /qn" gives false; adding /norestart, or
		/// having no REBOOT property, gives true.
		/// </summary>
		public static bool CheckRestartOptions(String cmdLine)
		{
			Regex reboot = new Regex(@"(^|\s)reboot=(reallysuppress|suppress)(\s|\z)", RegexOptions.IgnoreCase);
			if (reboot.Match(cmdLine).Success && !IsNoRestart(cmdLine))
			{
				return false;
			}
			return true;
		}

		// Hide the constructor because there's only a single point of entry to this class.
		protected MSIOptionsHelper ()
		{
		}
	}
}
