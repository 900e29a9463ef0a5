/*
 * Supplies the antivirus agent behavior's factory settings and restores saved settings from XML.
 * LoadBehaviorDefaults rebuilds the value set from scratch: real-time and manual scanning
 * switches, the list of file extensions to scan, an alternate update site taken from the first
 * enabled vulnerability source, quarantine handling and a daily update schedule.
 * OnDeserializeBehaviorXML accepts either this type's XML or the base AgentBehavior format and
 * copies the values across.
 */
#region

using System;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;

#endregion

namespace CyviVia.ManagementSuite.PatchBiz.AgentBehaviors
{
	/// <summary>
	/// Summary description for AVBehavior.
	/// </summary>
	public class AVBehavior : AgentBehavior
	{
		public AVBehavior()
		{
			BehaviorType = BehaviorTypeEnum.AntiVirus;
		}

		public static string[] LDDefaultExtensions
		{
			get
			{
				// A new array is built on every read, so a caller may change the returned array
				// without affecting later reads.
				var exts = new[]
					{
						"386", "ACM", "ACV", "ADT", "AX", "BAT", "BIN", "BTM", "CLA", "CMD", "COM", "CPL", "CSC", "CSH",
						"DLL", "DOC", "DOT", "DRV", "EXE", "HLP", "HTA", "HTM", "HTML", "HTT", "INF", "INI", "JS", "JSE", "JTD",
						"MDB", "MSO", "OBD", "OBT", "OCX", "PIF", "PL", "PM", "POT", "PPS", "PPT", "RTF", "SCR", "SH", "SHB", "SHS",
						"SMM", "SYS", "VBE", "VBS", "VSD", "VSS", "VST", "VXD", "WSF", "WSH", "DOCX", "DOCM", "DOTX", "DOTM", "XLSX",
						"XLSM", "XLTX", "XLTM", "XLSB", "XLAM", "PPTX", "PPTM", "POTX", "POTM", "PPAM", "PPSX", "PPSM", "ACCDB",
						"ACCDE", "ACCDT", "ACCDR"
					};
				return exts;
			}
		}
		/// <summary>
		/// Joins the entries with semicolons and no trailing separator: {"EXE","DLL"} gives
		/// "EXE;DLL". Null or empty input gives an empty string.
		/// </summary>
		public static string MakeExtensionString(string[] extentionList)
		{
			if (extentionList == null || extentionList.Length == 0)
			{
				return string.Empty;
			}
			var bigExt = string.Empty;
			foreach (string ext in extentionList)
			{
				bigExt += ext + ";";
			}
			bigExt = bigExt.TrimEnd(new[] { ';' });
			return bigExt;
		}
		/// <summary>
		/// Real-time and on-demand scanning get the same extension list.
		/// </summary>
		public void SetDefaultExtensions()
		{
			AddPair(REALTIME_EXTENSIONS, MakeExtensionString(LDDefaultExtensions));
			AddPair(VIRUSSCAN_EXTENSIONS, MakeExtensionString(LDDefaultExtensions));
		}

		protected override void LoadBehaviorDefaults()
		{
			// Clearing first makes the defaults replace every value held before instead of merging
			// with them.
			values.Clear();
			//Show in system tray
			AddPair(SHOW_IN_SYSTEM_TRAY, true);
			AddPair(ENABLE_REAL_TIME_FILE, true);
			AddPair(ENABLE_REAL_TIME_EMAIL, true);
			AddPair(ENABLE_REAL_TIME_VBA, true);
			AddPair(ENABLE_REAL_TIME_SCRIPT, true);
			AddPair(ENABLE_REAL_TIME_UI, true);
			AddPair(ENABLE_REAL_TIME_UI_EX, ENABLE_REAL_TIME_UI_ALWAYS);
			AddPair(ENABLE_RIGHTCLICK_SCAN, true);
			AddPair(ALLOW_USER_SCHED_SCAN, true);
			AddPair("ScanAllFiles_Manual", true);
			AddPair("ScanAllFiles_RealTime", true);
			AddPair("EnableHeuristics_Manual", true);
			AddPair("EnableHeuristics_RealTime", true);
			AddPair("ScanAllFiles_Manual", true);
			AddPair("ScanAllFiles_RealTime", true);
			SetDefaultExtensions();

			try
			{
				// Starts with the first vulnerability site and replaces it with the first enabled
				// one; if none is enabled, the first site is still used. An empty site list
				// throws, which is logged and leaves the alternate update sites entry unset.
				PatchSource pSource = PatchSources.Sources.VulnerabilitySites[0] as PatchSource;
				foreach (PatchSource source in PatchSources.Sources.VulnerabilitySites)
				{
					if (source.Enabled)
					{
						pSource = source;
						break;
					}
				}
				AddPair(AV_ALTERNATE_UPDATE_SITES, FormatAlternateUpdateSites(pSource, true));
			}
			catch (Exception e)
			{
				RollingLog.Log(e.ToString());
			}

			AddPair(INFECTED_OBJECTS_ACTION, INFECTED_OBJECTS_ACTION_QUARANTINE);

			AddPair(AV_QUARANTINE_FOLDER_LIMIT, "50");

			AddPair(AV_USERS_DOWNLOAD_UPDATES, true);

			//schedule
			AddPair(AV_SCHED_UPDATE_ENABLED, true);

			AddPair("AVLocalSchedCommand_Update", "");
			AddPair("AVLocalSchedParameter_Update", "");
			AddPair("AVLocalSchedStartTimeEnabled_Update", true);
			// The update start time is noon today, stored as a time_t value in string form.
			AddPair("AVLocalSchedStartTimeT_Update",
					Database.Database.DateTimeToTimeT(DateTime.Today + new TimeSpan(12, 0, 0)).ToString());
			AddPair("AVLocalSchedFreqEnabled_Update", true);
			AddPair("AVLocalSchedFreqType_Update", "2");
			AddPair("AVLocalSchedFreqVal_Update", "1");
			// 86400 seconds is 24 × 60 × 60, one day.
			AddPair("AVLocalSchedFreqSeconds_Update", "86400");
			AddPair("locSchedRandomDelayMinutes_Update", "60");
			AddPair("AVLocalSchedBandwidthEnabled_Update", false);
			AddPair("AVLocalSchedBandwidthType_Update", "0");
			AddPair("AVLocalSchedBandwidthClientVal_Update", "R");
			AddPair("AVLocalSchedDayOfWeekEnabled_Update", false);
			AddPair("AVLocalSchedStartDayOfWeek_Update", "0");
			AddPair("AVLocalSchedEndDayOfWeek_Update", "0");
			AddPair("AVLocalSchedDayOfMonthEnabled_Update", false);
			AddPair("AVLocalSchedStartDayOfMonth_Update", "1");
			AddPair("AVLocalSchedEndDayOfMonth_Update", "1");
			AddPair("AVLocalSchedUserEnabled_Update", "DontCare");
			AddPair("LocSchedMachineState_Update", "DontCare");
			AddPair("AVLocalSchedIpChangedEnabled_Update", false);
		}


		protected override void OnDeserializeBehaviorXML()
		{
			EAgentBehavior behavior;
			try
			{
				// Tries the XML as this concrete type first, then as the base AgentBehavior type.
				// If both fail, the error is logged and the current values are left as they are.
				behavior = (EAgentBehavior)Exportable.ImportFromString(BehaviorXML, GetType());
			}
			catch(Exception)
			{
				//probably old format. Lets try that
				try
				{
					behavior = (EAgentBehavior)Exportable.ImportFromString(BehaviorXML, typeof(AgentBehavior));
				}
				catch (Exception e)
				{
					RollingLog.Log(e.ToString());
					return;
				}
			}
			//Copy the old settings to this type
			CopyValues(behavior);
		}
	}
}
