/*
 * Creates, loads, saves, copies and deletes endpoint settings profiles of many types, each held as
 * a list of name/value pairs that are persisted through the base entity's database load and save
 * and through an exportable-object loader. A new profile gets a name built from a resource format
 * and the next row key, then defaults that are either added here for Agent and Compliance or
 * supplied by a subclass override. Which profile is the default for each type lives outside the
 * database, in a defaults.txt file under the logon share. Saving rewrites that file so it agrees
 * with the Default flag, and loading recomputes Default by comparing the Guid with the file.
 * Static helpers encrypt pair values with a shared key and Base64, build command-line switches,
 * and check whether the current console user may edit a profile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using ICSharpCode.SharpZipLib.Zip;

using CyviVia.ManagementSuite.PatchBiz.AgentBehaviors;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.PatchBiz.AgentBehaviors
{
	/// <summary>
	/// Profile entity that also exposes its type through the BehaviorType interface; settings are
	/// read and written as named pairs through GetValue, SetPair and AddPair rather than as fields.
	/// </summary>
	public class AgentBehavior : EAgentBehavior, BehaviorType
	{
		/// <summary>
		/// Pair names used as keys in the values list; lookups go by the exact string, so renaming
		/// a constant leaves values already stored under the old name unreachable.
		/// </summary>
		public const string REALTIME_EXTENSIONS = "RealtimeExtensions";
		public const string VIRUSSCAN_EXTENSIONS = "VirusScanExtensions";
		public const string SHOW_IN_SYSTEM_TRAY = "ShowSystemTray";
		
		public const string ENABLE_REAL_TIME_FILE = "RealTimeFileProtection";
		public const string ENABLE_REAL_TIME_UI = "RealTimeUI";
		public const string ENABLE_REAL_TIME_UI_EX = "RealTimeUIEx";
		public const string ENABLE_REAL_TIME_UI_ALWAYS = "always";
		public const string ENABLE_REAL_TIME_UI_NEVER = "never";
		public const string ENABLE_REAL_TIME_UI_WHEN_ACT_REQ = "OnlyWhenActionIsRequired";
		public const string EXCLUDE_NETWORK_PATHS = "ExcludeNetworkPaths";
		public const string ALLOW_USER_DISABLE_RT = "AllowUserDisableRT";
		public const string ENABLE_REAL_TIME_EMAIL = "RealTimeMailProtection";
		public const string ENABLE_REAL_TIME_VBA = "EnableRealTimeVBA";
		public const string ENABLE_REAL_TIME_SCRIPT = "RealTimeScriptProtection";
		public const string ENABLE_RIGHTCLICK_SCAN = "EnableRightClickScan";
		
		public const string COMPLIANCE_SCAN_ON_FAIL = "ComplianceScanOnFailure";
        public const string LTA_SCAN_ON_FAIL = "LTAScanOnFailure";

		//For Manual Virus Scanning
		public const string ENABLE_HEURISTICS = "EnableHeuristics";
		public const string ENABLE_EXTENDED_DB = "EnableExtendedDB";
        public const string ENABLE_CLEANUP_REGISTRY = "EnableCleanupRegistry";
		
		public const string SCAN_EXCLUDED_FILES_AND_DIRS = "ExcludedFilesAndDirs";

		public const string SUSPICIOUS_OBJECTS_ACTION = "SuspiciousObjectsAction";
		public const string INFECTED_OBJECTS_ACTION = "InfectedObjectsAction";
		public const string INFECTED_OBJECTS_ACTION_QUARANTINE = "CleanElseQuarantine";
		public const string SCAN_ALL_FILES = "ScanAllFiles";

		public const string AV_QUARANTINE_FOLDER_ENABLED = "QuarantineFolderLimitEnabled";
		public const string AV_QUARANTINE_FOLDER_LIMIT = "QuarantineFolderLimit";
		public const string AV_QUARANTINE_PURGE_ENABLED = "QuarantineFilePurgeEnabled";
		public const string AV_QUARANTINE_MAX_FILE_AGE = "QuarantineMaxFileAge";
		public const string AV_BACKUP_PURGE_ENABLED = "BackupFilePurgeEnabled";
		public const string AV_BACKUP_MAX_FILE_AGE = "BackupMaxFileAge";

		public const string AV_RESTORE_SUSPICIOUS_OBJ_ENABLED = "AVRestoreSuspiciousObjEnabled";
		public const string AV_RESTORE_INFECTED_OBJ_ENABLED = "AVRestoreInfectedObjEnabled";
		public const string AV_RESTORE_PWD_REQUIRED = "AVRestorePwdRequired";
		public const string AV_RESTORE_PWD = "AVRestorePwd";

		public const string AV_TRUSTITEMS_ENABLED = "AVTrustItemsEnabled";

		public const string AV_PILOT = "AVPilot";
		public const string AV_SCHED_UPDATE_ENABLED = "AVSchedUpdateEnabled";
		public const string AV_SCHED_SCAN_ENABLED = "AVSchedScanEnabled";
		public const string AV_CPU_USAGE = "AVCPUUsage";
		public const string AV_IDLE_CPU_USAGE = "AVIdleCPUUsage";
		public const string AV_USERS_DOWNLOAD_UPDATES = "AVUsersCanDownloadUpdates";
		public const string AV_LOC_SCHED_COMMAND = "AVLocalSchedCommand";
		public const string AV_LOC_SCHED_PARAMETER = "AVLocalSchedParameter";
		public const string AV_LOC_SCHED_START_TIME_ENABLED = "AVLocalSchedStartTimeEnabled";
		public const string AV_LOC_SCHED_START_TIME_T = "AVLocalSchedStartTimeT";
		public const string AV_LOC_SCHED_FREQ_ENABLED = "AVLocalSchedFreqEnabled";
		public const string AV_LOC_SCHED_FREQ_TYPE = "AVLocalSchedFreqType";
		public const string AV_LOC_SCHED_FREQ_VAL = "AVLocalSchedFreqVal";
		public const string AV_LOC_SCHED_FREQ_SECONDS = "AVLocalSchedFreqSeconds";
		public const string AV_LOC_SCHED_BANDWIDTH_ENABLED = "AVLocalSchedBandwidthEnabled";
		public const string AV_LOC_SCHED_BANDWIDTH_TYPE = "AVLocalSchedBandwidthType";
		public const string AV_LOC_SCHED_BANDWIDTH_MACH = "AVLocalSchedBandwidthMach";
		public const string AV_LOC_SCHED_BANDWIDTH_CLIENT_VAL = "AVLocalSchedBandwidthClientVal";
		public const string AV_LOC_SCHED_TIME_OF_DAY_ENABLED = "AVLocalSchedTimeOfDayEnabled";
		public const string AV_LOC_SCHED_TIME_OF_DAY_RANDOM_ENABLED = "LTAPITimeOfDayRandomEnabled";
		public const string AV_LOC_SCHED_TimeOfNextDayRandomEnabled = "LTAPITimeOfNextDayRandomEnabled";
		public const string AV_LOC_SCHED_START_HOUR_OF_DAY = "AVLocalSchedStartHourOfDay";
		public const string AV_LOC_SCHED_END_HOUR_OF_DAY = "AVLocalSchedEndHourOfDay";
		public const string AV_LOC_SCHED_DAY_OF_WEEK_ENABLED = "AVLocalSchedDayOfWeekEnabled";
		public const string AV_LOC_SCHED_START_DAY_OF_WEEK = "AVLocalSchedStartDayOfWeek";
		public const string AV_LOC_SCHED_END_DAY_OF_WEEK = "AVLocalSchedEndDayOfWeek";
		public const string AV_LOC_SCHED_DAY_OF_MONTH_ENABLED = "AVLocalSchedDayOfMonthEnabled";
		public const string AV_LOC_SCHED_START_DAY_OF_MONTH = "AVLocalSchedStartDayOfMonth";
		public const string AV_LOC_SCHED_END_DAY_OF_MONTH = "AVLocalSchedEndDayOfMonth";
		public const string AV_LOC_SCHED_USER_ENABLED = "AVLocalSchedUserEnabled";
		public const string LOC_SCHED_MACHINE_STATE = "LocSchedMachineState";
		public const string LOC_SCHED_LOGIN_EVENT = "LocSchedUserLoginEvent";
		public const string LOC_SCHED_RANDOM_DELAY = "locSchedRandomDelayMinutes";
		public const string LOC_SCHED_MIN_DELAY = "locSchedMinDelayMinutes";
		public const string AV_LOC_SCHED_IP_CHANGED_ENABLED = "AVLocalSchedIpChangedEnabled";
		public const string AV_ALTERNATE_UPDATE_SITES = "AVAltUpdateSites";
		public const string ALLOW_USER_SCHED_SCAN = "AllowUserSchedScan";
		public const string AV_BASES_DOWNLOAD_ORDER = "BasesDownloadOrder";

		public const string AV_NOPEER = "nopeer";
		public const string AV_NOREDIR = "noredir";
		public const string AV_CABLEVEL = "cablevel";

		public const string ScanScheduleSuffix = "_Scan";
		public const string UpdateScheduleSuffix = "_Update";
		public const string RealTimeSuffix = "_RealTime";
		public const string ManualScanSuffix = "_Manual";

		public const string FirewallConfigurationXML = "FirewallConfigurationXML";
		public const string FirewallConfigurationOSType = "OSType";
		public const string FirewallConfigurationBlockAll = "BlockAll";
		public const string FirewallConfigurationEnable = "Enable";

		public enum TaskSettingsTypeEnum {Scan, Repair, ChangeSettings, Reboot, Uninstall, Install};
		
		public enum FirewallType { WindowsXP, Vista };

		/// <summary>
		/// Kept out of XML serialization; reading or writing it goes straight to Guid, so the two
		/// can never disagree.
		/// </summary>
		[XmlIgnore]
		public string UniqueID
		{
			get
			{
				return Guid;
			}
			set
			{
				Guid = value;
			}
		}

		public AgentBehavior()
		{
		}

		/// <summary>
		/// Backed by the OSType pair in values rather than a field, so serializing or deserializing
		/// this attribute reads or writes that pair.
		/// </summary>
		[XmlAttribute]
		public string OSType
		{
			get
			{
				return GetValue(FirewallConfigurationOSType);
			}
			set
			{
				SetPair(FirewallConfigurationOSType, value);
			}
		}

		/// <summary>
		/// Builds a backslash-separated path of group names from the top ancestor down to groupID
		/// by walking parents. Example: group Servers under HQ gives ret Servers on the first pass,
		/// HQ\Servers after the parent step, and stops when GetParent returns null. Ids -1 and -2
		/// map to localized names instead, and if Find returns null the result is an empty string.
		/// </summary>
		public static string GetDistinguishedGroupName(int groupID)
		{
			CyviViaDatabase db = DB.db;
			if (groupID == -1)
				return PatchResources.GetString("Vulnerability.Alert");
			if (groupID == -2)
				return PatchResources.GetString("Vulnerability.Compliance");

			ECustomGroup cg = ECustomGroup.Find( groupID );
			string ret = "";
			while (cg != null)
			{
				string gname = cg.Name;
				if (string.IsNullOrEmpty(ret))
					ret = gname;
				else
					ret = gname + "\\" + ret;
				cg = cg.GetParent();
			}
			return ret;
		}

		/// <summary>
		/// Most types use this base class, while antivirus, firewall and the newer security types
		/// get their own subclass or factory object, so later default loading and saving resolve to
		/// the right class.
		/// </summary>
		public static AgentBehavior GetNewBehavior(BehaviorTypeEnum behaviorType)
		{
			AgentBehavior ab = new AgentBehavior();
			ab.BehaviorType = behaviorType;
			// The Agent format stays as the fallback for types with no case, such as Unknown or
			// Agent8021x.
			string format = "EditAgentBehavior.DefaultName";
			switch(behaviorType)
			{
				case BehaviorTypeEnum.Agent:
					format = "EditAgentBehavior.DefaultName";
					break;
				case BehaviorTypeEnum.Compliance:
					format = "EditComplianceBehavior.DefaultName";
					break;
				case BehaviorTypeEnum.AntiVirus:
					format = "EditAVBehavior.DefaultName";
					ab = new AVBehavior();
					break;
				case BehaviorTypeEnum.CV:
					format = "CustomVariableOverride.DefaultName";
					break;
				case BehaviorTypeEnum.Firewall:
					format = "EditFWBehavior.DefaultName";
					ab = new FirewallBehavior();
					break;
				case BehaviorTypeEnum.EndpointSecurity:
					format = "EndpointSecurity.SettingsDefaultName";
					ab = EndpointSecurity.GetNewBehavior();
					break;
				case BehaviorTypeEnum.HIPS:
					format = "Hips.DefaultName";
					ab = HipsState.GetNewBehavior();
					break;
				case BehaviorTypeEnum.DeviceControl:
					format = "DeviceControlSettings.DefaultName";
					ab = DeviceControl.GetNewBehavior();
					break;
				case BehaviorTypeEnum.LdFirewall:
					format = "CyviViaFirewallSettings.DefaultName";
					ab = CyviViaFirewall.GetNewBehavior();
					break;
				case BehaviorTypeEnum.TrustedFileList:
					format = "TrustedFileList.DefaultName";
					ab = TrustedFileList.GetNewBehavior();
					break;
			}

			// The resource format's {0} takes the next row key, so a table whose highest key is 11
			// gives a name ending in 12; when GetNextID fails it returns 0 and the name carries 0.
			ab.Name = String.Format(PatchResources.GetString(format), GetNextID());
			GetBehaviorDefaults(ab);
			return ab;
		}

		/// <summary>
		/// Firewall profiles keep whatever pairs they already hold because the clear is skipped for
		/// them; every other type starts from an empty list. Agent and Compliance share one default
		/// set, the listed newer types get no pairs here, and every other type, AntiVirus and
		/// Firewall included, must override LoadBehaviorDefaults or the base method throws.
		/// </summary>
		public static void GetBehaviorDefaults(AgentBehavior b)
		{
            if (b.BehaviorType != BehaviorTypeEnum.Firewall)
            {
                b.values.Clear();
            }
			switch (b.BehaviorType)
			{
				case BehaviorTypeEnum.Agent:
				case BehaviorTypeEnum.Compliance:
					b.AddPair("showui", "false");
					b.AddPair("AllowUserCancelScan", "false");
					b.AddPair("AutoCloseTimeout", "60");
					b.AddPair("autofix", "true");
					b.AddPair("Compliance_ScanAfterNetworkEvent", "true");
					b.AddPair("RepairPrompt", "");
					b.AddPair("AllowUserCancelRepair", "false");
					b.AddPair("AutoRepairTimeout", "60");
					b.AddPair("DefaultRepairTimeoutAction", "start");
                    b.AddPair("RebootMessage", PatchResources.GetString("EditAgentBehvior.Reboot.DefaultUserPrompt"));
					b.AddPair("RebootIfNoOneLoggedIn", true);
					b.AddPair("RebootAction", "");
					b.AddPair("AllowUserCancelReboot", "false");
					b.AddPair("DefaultRebootTimeoutAction", "reboot");
					b.AddPair("AutoRebootTimeout", "60");
					b.AddPair("CheckGroupScan", "false");
					b.AddPair("put", "true");
					if (b.BehaviorType == BehaviorTypeEnum.Agent)
					{
						// The scan key comes from the ScanTypes setting, with a built-in key used
						// when the setting is null or empty.
						string key = PatchSettings.GetStringValue("ScanTypes");
						if(string.IsNullOrEmpty(key))
							key = "034";
						b.AddPair("scan", key);
					}
					else
					{
						// Compliance profiles point at group -2, which GetDistinguishedGroupName
						// maps to the localized compliance name.
						b.AddPair("group", "-2");
						b.AddPair("fixnow", "true");
					}
					break;
				case BehaviorTypeEnum.CV:
				case BehaviorTypeEnum.HIPS:
				case BehaviorTypeEnum.EndpointSecurity:
				case BehaviorTypeEnum.DeviceControl:
				case BehaviorTypeEnum.LdFirewall:
				case BehaviorTypeEnum.TrustedFileList:
					break;
				default:
					b.LoadBehaviorDefaults();
					break;
			}
		}

        /// <summary>
        /// The base version throws, so any type that reaches the default branch of
        /// GetBehaviorDefaults must be a subclass that overrides this.
        /// </summary>
        protected virtual void LoadBehaviorDefaults()
        {
            throw new Exception("Derived AgentBehavior class did not implement LoadBehaviorDefaults");
        }

		private static void SetSuffixPair(string key, string val)
		{
		}

        /// <summary>
        /// Builds a pipe-separated list of update URLs, each with the relative AV path appended.
        /// The chosen source comes first, and with fallback every other vulnerability site whose
        /// URL differs follows. Example: chosen A and other site B give A+path|B+path. The trailing
        /// pipe is then trimmed, every kvirus-8.0 segment is rewritten to kvirus-5.7, and the
        /// result is logged.
        /// </summary>
        public static string FormatAlternateUpdateSites(PatchSource ps, bool fallback)
        {
            string ret = ps.URL + PatchSources.Sources.LDAVRelativePath + "|";
            if (fallback)
            {
                foreach (PatchSource source in PatchSources.Sources.VulnerabilitySites)
                {
                    if (source.URL != ps.URL)
                        ret += source.URL + PatchSources.Sources.LDAVRelativePath + "|";
                }
            }
            ret = ret.TrimEnd(new Char[] { '|' });
            ret = ret.Replace("kvirus-8.0", "kvirus-5.7");
            RollingLog.Log("AlternateUpdateSites: {0}", ret);
            return ret;
        }

		/// <summary>
		/// Saves every Agent profile again through Save, which bumps each revision and keeps each
		/// profile's default status; the result of each save is ignored.
		/// </summary>
		public static void ReSaveBehaviors()
		{
			ArrayList abs = GetBehaviors(BehaviorTypeEnum.Agent);
			if (abs == null)
				return;
			foreach (AgentBehavior ab in abs)
				ab.Save();
		}

		/// <summary>
		/// The subject name of the active IPSec CA certificate for this Core.
		/// </summary>
		public static string CACertName
		{
			// Opens a fresh connection on every read and takes the first active issuer row for the
			// application, in no set order; no row or any exception gives an empty string.
			get
			{
				string lta_application_name = "LTA-IPSec-CA";
				string ret = "";
				try
				{
					using (CyviViaDatabase db = (CyviViaDatabase)CyviVia.ManagementSuite.Data.DB.GetFresh())
					{
						DataTable dt = db.ExecuteDataTableP("select SubjectName from CAIssuer where Active != 0 AND Application = ?", lta_application_name);
						if (dt != null && dt.Rows.Count > 0)
							ret = Convert.ToString(dt.Rows[0]["SubjectName"]);
					}
				}
				catch {}

				return ret;
			}
		}

		/// <summary>
		/// The name of the "name=val" pair that stores the CA Cert name.
		/// </summary>
		public static string CACertNVPName
		{
			get
			{
				return "IPSecIssuer";
			}
		}

		/// <summary>
		/// Updates the "name=val" pair that stores CA cert information.
		/// </summary>
		public void UpdateCACertPair()
		{
			bool found = false;
			if (this.values == null)
				return;
			// Every read of CACertName runs a database query.
			string certName = CACertName;
			// Overwrites the first IPSecIssuer pair in place when a name was read, or appends one
			// when none exists, so repeated calls never add duplicates; a null values list is left
			// alone.
			foreach (NameValuePair pair in this.values)
				if (CACertNVPName == pair.Name)
				{
					if (!string.IsNullOrEmpty(certName))
						pair.Val = certName;
					found = true;
					break;
				}
			if (!found)
				AddPair(CACertNVPName, certName);
		}

		/// <summary>
		/// Refreshes the CA pair on each Compliance profile and saves it. It stops at the first
		/// failed save and returns false, leaving later profiles unsaved; true means every profile
		/// saved or there were none.
		/// </summary>
		public static bool ReSaveComplianceBehaviors()
		{
			bool ret = true;
			ArrayList abs = GetBehaviors(BehaviorTypeEnum.Compliance);
			if (abs != null)
			{
				foreach (AgentBehavior ab in abs)
				{
					ab.UpdateCACertPair();
					if (!ab.Save())
					{
						ret = false;
						break;
					}
				}
			}
			return ret;
		}

		public string FormatAgentBehaviorForCommandline()
		{
			return FormatAgentBehaviorForCommandline(false);
		}

		/// <summary>
		/// Builds a /key=id switch, using Guid when it is set and the numeric ID otherwise; an
		/// antivirus profile with Guid G gives /avbehavior=G. Types with no case, HIPS among them,
		/// use agentbehavior, and EndpointSecurity uses hipsbehavior. For Agent and Compliance, the
		/// first pair whose lower-cased name is coreserver appends " /coreserver=value", so with
		/// leaveOffAgentBehavior true the result starts with a space.
		/// </summary>
		public string FormatAgentBehaviorForCommandline(bool leaveOffAgentBehavior)
		{
			string agentBehaviorText = "";
			if (!leaveOffAgentBehavior)
			{
				string behaviorKeyName = "agentbehavior";
				if (BehaviorType == BehaviorTypeEnum.AntiVirus)
					behaviorKeyName = "avbehavior";
				else if (BehaviorType == BehaviorTypeEnum.CV)
					behaviorKeyName = "cvbehavior";
				else if (BehaviorType == BehaviorTypeEnum.Compliance)
					behaviorKeyName = "compliancebehavior";
				else if (BehaviorType == BehaviorTypeEnum.Firewall)
					behaviorKeyName = "firewallbehavior";
                else if (BehaviorType == BehaviorTypeEnum.EndpointSecurity)
                    behaviorKeyName = "hipsbehavior";
				string behaviorFormat = "/{0}={1}";
				string id = "";
				if (Guid == null)
					id = ID.ToString();
				else
					id = Guid;
				agentBehaviorText = String.Format(behaviorFormat, behaviorKeyName, id);
			}
			if(BehaviorType == BehaviorTypeEnum.Agent || BehaviorType == BehaviorTypeEnum.Compliance)
				foreach(NameValuePair val in values)
				{
					if(val.Name.ToLower().CompareTo("coreserver") == 0)
					{
						agentBehaviorText += String.Format(" /coreserver={0}", val.Val);
						return agentBehaviorText;
					}
				}

			return agentBehaviorText;
		}

		/// <summary>
		/// Converts the string to UTF-8 bytes, passes them through Encrypterizer.Crypt with the
		/// shared key and Base64-encodes the output so it can be stored as a text pair value.
		/// </summary>
		public static string EncryptString(string val)
		{
			byte[] vals = Encrypterizer.Crypt(Encrypterizer.GetKey(), Encoding.UTF8.GetBytes(val));
			string ret = Convert.ToBase64String(vals);
			return ret;
		}

		/// <summary>
		/// Reverses EncryptString by Base64-decoding and passing the bytes through the same Crypt
		/// call with the same key; any exception, such as input that is not Base64, gives an empty
		/// string.
		/// </summary>
		public static string DecryptString(string val)
		{
            try
            {
                byte[] vals = Convert.FromBase64String(val);
                byte[] orig = Encrypterizer.Crypt(Encrypterizer.GetKey(), vals);
                string ret = Encoding.UTF8.GetString(orig);
                return ret;
            }
            catch
            {
                return "";
            }
		}

		/// <summary>
		/// Adds a pair whose value is stored encrypted.
		/// </summary>
		public void AddPairEncrypted(string name, string val)
		{
			AddPair(name, EncryptString(val));
		}

		/// <summary>
		/// Encrypts the first pair named Password in place; running it on a value that is already
		/// encrypted encrypts it a second time, so it must run once per plain-text value.
		/// </summary>
		internal void UpgradePassword()
		{
			foreach(NameValuePair nvp in this.values)
			{
				if(nvp.Name == "Password")
				{
					nvp.Val = EncryptString(nvp.Val);
					break;
				}
			}
		}

		/// <summary>
		/// Returns null when the pair is absent; unlike DecryptString it has no catch, so a value
		/// that is not valid Base64 throws a FormatException to the caller.
		/// </summary>
		public string GetUnEncryptedValue(string name)
		{
			string s = GetValue(name);
			if(s == null)
				return null;
			byte[] vals = Convert.FromBase64String(s);
			byte[] orig = Encrypterizer.Crypt(Encrypterizer.GetKey(), vals);
			return Encoding.UTF8.GetString(orig);
		}
		/// <summary>
		/// 802.1x profiles come from their own factory; every other type is created by the base New
		/// and cast to this class, so New must return an AgentBehavior subclass for that type.
		/// </summary>
		public static BehaviorType GetInstance(BehaviorTypeEnum behaviorType)
		{
			if (behaviorType == BehaviorTypeEnum.Agent8021x)
				return Lta8021xBehavior.GetInstance();
			return (AgentBehavior)EAgentBehavior.New(behaviorType);
		}

		/// <summary>
		/// Reloads all columns into this object on a fresh connection, which also recomputes
		/// Default; unsaved objects (ID 0 or less) and rows no longer present are left untouched.
		/// </summary>
		public void Refresh()
		{
			if (ID <= 0)
				return;
			using (CyviViaDatabase db = DB.GetFresh())
			{
				DataRow row = FindRow(db, ID);
				if (row == null)
					return;
				OnLoadFromDB(new RowHelper(row), DBLoadSaveLevel.All);
			}
		}
		public static AgentBehavior Find(string name, BehaviorTypeEnum behaviorType)
		{
			using (CyviViaDatabase db = (CyviViaDatabase)DB.GetFresh())
				return Find(db, name, behaviorType);
		}

		/// <summary>
		/// Uses the shared DB.db connection rather than a fresh one, and does not dispose it.
		/// </summary>
		public static AgentBehavior FindWithGuid(BehaviorTypeEnum behaviorType, string guid)
		{
			CyviViaDatabase db = DB.db;
			return FindWithGuid(db, behaviorType, guid);
		}

		/// <summary>
		/// Returns null for an empty guid, for any exception, and when the loaded object's type
		/// differs from the requested one. With Unknown, the type is first read from the row by
		/// guid so that the matching subclass loads it.
		/// </summary>
		public static AgentBehavior FindWithGuid(CyviViaDatabase db, BehaviorTypeEnum behaviorType, string guid)
		{
			try
			{
				if (string.IsNullOrEmpty(guid))
				{
					return null;
				}

				if (behaviorType == BehaviorTypeEnum.Unknown)
				{
					// If no row matches, the scalar cannot be unboxed to the enum, and the catch
					// below turns that into null.
					behaviorType = (BehaviorTypeEnum)db.ExecuteScalarP("Select BehaviorType from AgentBehavior where Guid = ?", guid);
				}

				AgentBehavior obj = (AgentBehavior)EAgentBehavior.New(behaviorType);
				// Loading through the subclass's runtime type makes the result come back as that
				// class.
				AgentBehavior ret = (AgentBehavior)Exportable.LoadFromDB(obj.GetType(), guid);
				if (ret.BehaviorType != behaviorType)
				{
					RollingLog.Log("FindWithGuid found requested guid {0} but it did not match requested type {1}.  It was of type {2}.  Returning null.", guid, behaviorType, ret.BehaviorType);
					return null;
				}

				return ret;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Matches both name and type using the subclass's select prefix; when several rows share
		/// the name, the first one returned is used.
		/// </summary>
		public static AgentBehavior Find(CyviViaDatabase database, string name, BehaviorTypeEnum behaviorType)
		{
			AgentBehavior obj = (AgentBehavior)EAgentBehavior.New(behaviorType);
			string where = obj.SelectPrefix + "where e.Name = ? and e.BehaviorType = ?";
			List<Exportable> exportables = Exportable.LoadFromDBWithSQL(obj.GetType(), where, name, Convert.ToInt32(behaviorType));
			if (exportables != null && exportables.Count != 0)
				return exportables[0] as AgentBehavior;
			return null;
		}

		[Obsolete("Finding agent behavior by index is obsolete. Try finding AgentBehavior by name instead: Find(string name, BehaviorTypeEnum behaviorType).", false)]
		public static AgentBehavior Find(int id)
		{
			return Find(id, BehaviorTypeEnum.Agent);
		}

		/// <summary>
		/// Fetches the AgentBehavior row by key; Refresh uses it to reload in place.
		/// </summary>
		private static DataRow FindRow(CyviViaDatabase database, int id)
		{
			DataRow ret = database.ExecuteRow("AgentBehavior", id);
			return ret;
		}

		[Obsolete("Finding agent behavior by index is obsolete. Try finding AgentBehavior by name instead: Find(string name, BehaviorTypeEnum behaviorType).", false)]
		public static AgentBehavior Find(int id, BehaviorTypeEnum behaviorType)
		{
			using (CyviViaDatabase db = (CyviViaDatabase)DB.GetFresh())
			{
				DataRow r = db.ExecuteRowP("Select guid from AgentBehavior a where a.AgentBehavior_Idn = ?", id);
				if (r == null)
					return null;
				string guid = r["guid"].ToString().Trim();
				if (string.IsNullOrEmpty(guid))
					return null;

				AgentBehavior obj = (AgentBehavior)EAgentBehavior.New(behaviorType);
				AgentBehavior ret = (AgentBehavior)Exportable.LoadFromDB(obj.GetType(), guid);

				return ret;
			}
		}

		/// <summary>
		/// After the base load, Default comes from the defaults file and not from a stored column;
		/// Base-level loads skip the file read. This comparison is case-sensitive, while Save and
		/// OnSaveToDB ignore case.
		/// </summary>
		public override void OnLoadFromDB(RowHelper rh, DBLoadSaveLevel whatToLoad)
		{
			base.OnLoadFromDB(rh, whatToLoad);
			if (whatToLoad != DBLoadSaveLevel.Base)
				Default = 0 == string.Compare(Guid, GetDefaultBehaviorID(base.BehaviorType));
		}

		/// <summary>
		/// Returns the value after the last = on the first line that starts with this type's key,
		/// trimmed; AVBehavior = G gives G. A missing file, a missing line, a value of -1 or any
		/// read error gives an empty string.
		/// </summary>
		public static string GetDefaultBehaviorID(BehaviorTypeEnum behaviorType)
		{
			string s = "";
			// Types with no case search for undefined and so normally find nothing.
			string behaviorID = "undefined";
			switch (behaviorType)
			{
				case BehaviorTypeEnum.Agent:
					behaviorID = "AgentBehavior";
					break;
				case BehaviorTypeEnum.AntiVirus:
					behaviorID = "AVBehavior";
					break;
				case BehaviorTypeEnum.CV:
					behaviorID = "CVBehavior";
					break;
				case BehaviorTypeEnum.Compliance:
					behaviorID = "ComplianceBehavior";
					break;
				case BehaviorTypeEnum.HIPS:
					behaviorID = "HostIntrusion";
					break;
				case BehaviorTypeEnum.Firewall:
					behaviorID = "FirewallBehavior";
					break;
				case BehaviorTypeEnum.EndpointSecurity:
					behaviorID = "HipsBehavior";
					break;
				case BehaviorTypeEnum.DeviceControl:
					behaviorID = "DCMBehavior";
					break;
				case BehaviorTypeEnum.LdFirewall:
					behaviorID = "LDFBehavior";
					break;
				case BehaviorTypeEnum.TrustedFileList:
					behaviorID = "TrustedFileList";
					break;
			}

			string path = GlobalBiz.LDLogon + "AgentBehaviors\\defaults.txt";
			if (File.Exists(path) == true)
			{
				try
				{
					using (StreamReader sr = new StreamReader(path))
					{
						string line;
						while ((line = sr.ReadLine()) != null)
						{
							line.Trim();
							// Matching is a case-sensitive prefix test; the keys
							// SetDefaultBehaviorID writes share no prefix, so each line matches
							// only one type.
							if (line.StartsWith(behaviorID))
							{
								// A line with no = gives LastIndexOf -1, so the whole trimmed line
								// is returned.
								s = line.Substring(line.LastIndexOf("=") + 1).Trim();
								if (s == "-1")
									s = "";
								break;
							}
						}
					}
				}
				catch (Exception e)
				{
					RollingLog.Log(e.ToString());
				}
			}
			return s;
		}

		/// <summary>
		/// Rewrites the whole defaults file: it reads the current value of all ten keys, replaces
		/// the one for behaviorType and writes all ten lines back in a fixed order, so any other
		/// lines are dropped. It returns true only when the write completes, and any exception
		/// gives false.
		/// </summary>
		public static bool SetDefaultBehaviorID(BehaviorTypeEnum behaviorType, string defID)
		{
			bool ret = false;
			string path = GlobalBiz.LDLogon + "AgentBehaviors\\defaults.txt";
			// s1 to s10 follow the write order below; EndpointSecurity maps to s9 (HipsBehavior)
			// and HIPS maps to s5 (HostIntrusion).
			string s1 = "";
			string s2 = "";
			string s3 = "";
			string s4 = "";
			string s5 = "";
			string s6 = "";
			string s7 = "";
			string s8 = "";
			string s9 = "";
			string s10 = "";

			try
			{
				// Creates the AgentBehaviors folder on first use so that File.CreateText below can
				// open the file.
				if (!Directory.Exists(Path.GetDirectoryName(path)))
					Directory.CreateDirectory(Path.GetDirectoryName(path));

				if (File.Exists(path) == true)
				{
					using (StreamReader sr = File.OpenText(path))
					{
						string line;
						while ((line = sr.ReadLine()) != null)
						{
							line.Trim();
							if (line.StartsWith("AgentBehavior"))
								s1 = line.Substring(line.LastIndexOf("=") + 1).Trim();
							else if (line.StartsWith("AVBehavior"))
								s2 = line.Substring(line.LastIndexOf("=") + 1).Trim();
							else if (line.StartsWith("CVBehavior"))
								s3 = line.Substring(line.LastIndexOf("=") + 1).Trim();
							else if (line.StartsWith("ComplianceBehavior"))
								s4 = line.Substring(line.LastIndexOf("=") + 1).Trim();
							else if (line.StartsWith("HostIntrusion"))
								s5 = line.Substring(line.LastIndexOf("=") + 1).Trim();
							else if (line.StartsWith("FirewallBehavior"))
								s6 = line.Substring(line.LastIndexOf("=") + 1).Trim();
                            else if (line.StartsWith("DCMBehavior"))
                                s7 = line.Substring(line.LastIndexOf("=") + 1).Trim();
						    else if (line.StartsWith("LDFBehavior"))
							    s8 = line.Substring(line.LastIndexOf("=") + 1).Trim();
						    else if (line.StartsWith("HipsBehavior"))
							    s9 = line.Substring(line.LastIndexOf("=") + 1).Trim();
						    else if (line.StartsWith("TrustedFileList"))
							    s10 = line.Substring(line.LastIndexOf("=") + 1).Trim();
						}
					}
				}

				// A type with no case changes nothing, so the file is rewritten with its existing
				// values.
				switch (behaviorType)
				{
					case BehaviorTypeEnum.Agent:
						s1 = defID;
						break;
					case BehaviorTypeEnum.AntiVirus:
						s2 = defID;
						break;
					case BehaviorTypeEnum.CV:
						s3 = defID;
						break;
					case BehaviorTypeEnum.Compliance:
						s4 = defID;
						break;
					case BehaviorTypeEnum.HIPS:
						s5 = defID;
						break;
					case BehaviorTypeEnum.Firewall:
						s6 = defID;
						break;
                    case BehaviorTypeEnum.EndpointSecurity:
                        s9 = defID;
                        break;
                    case BehaviorTypeEnum.DeviceControl:
                        s7 = defID;
                        break;
                    case BehaviorTypeEnum.LdFirewall:
                        s8 = defID;
                        break;
					case BehaviorTypeEnum.TrustedFileList:
						s10 = defID;
						break;
				}

				// CreateText truncates the file first; an empty defID writes "Key = ", which
				// GetDefaultBehaviorID reads back as empty.
				using (StreamWriter sw = File.CreateText(path))
				{
					sw.WriteLine("AgentBehavior = {0}", s1);
					sw.WriteLine("AVBehavior = {0}", s2);
					sw.WriteLine("CVBehavior = {0}", s3);
					sw.WriteLine("ComplianceBehavior = {0}", s4);
					sw.WriteLine("HostIntrusion = {0}", s5);
					sw.WriteLine("FirewallBehavior = {0}", s6);
                    sw.WriteLine("DCMBehavior = {0}", s7);
					sw.WriteLine("LDFBehavior = {0}", s8);
					sw.WriteLine("HipsBehavior = {0}", s9);
					sw.WriteLine("TrustedFileList = {0}", s10);
				}

				ret = true;
			}
			catch (Exception )
			{		
			}
			return ret;
		}

		/// <summary>
		/// Four of the newer types come from their own lists; every other type enumerates rows
		/// through its subclass, and each item is cast to AgentBehavior as it is copied into the
		/// ArrayList.
		/// </summary>
		public static ArrayList GetBehaviors(BehaviorTypeEnum behaviorType)
		{
			if (behaviorType == BehaviorTypeEnum.EndpointSecurity)
				return EndpointSecurity.GetBehaviors();
			if (behaviorType == BehaviorTypeEnum.HIPS)
				return HipsState.GetBehaviors();
			if (behaviorType == BehaviorTypeEnum.DeviceControl)
				return DeviceControl.GetBehaviors();
			if (behaviorType == BehaviorTypeEnum.LdFirewall)
				return CyviViaFirewall.GetBehaviors();
			ArrayList ret = new ArrayList();
			AgentBehavior obj = (AgentBehavior)EAgentBehavior.New(behaviorType);
			List<Exportable> exportables = obj.EnumerateInDB();
			foreach (AgentBehavior r in exportables)
				ret.Add(r);
			return ret;
		}
		/// <summary>
		/// Returns false without touching the database when there is no Guid; a deleted default
		/// profile is not cleared from defaults.txt here.
		/// </summary>
		public bool Delete()
		{
			if (string.IsNullOrEmpty(Guid))
				return false;

			DeleteFromDB();
			return true;
		}

		/// <summary>
		/// One more than the largest key in the table, used to number default names; it reserves
		/// nothing, and errors are logged and give 0.
		/// </summary>
		public static int GetNextID()
		{
			try
			{
				using (CyviViaDatabase db = (CyviViaDatabase)DB.GetFresh())
					return 1 + db.ExecuteScalar("select max(AgentBehavior_Idn) from AgentBehavior");
			}
			catch (Exception e)
			{
				RollingLog.Log(e.ToString());
			}

			return 0;
		}

		public bool IsTitleUnique()
		{
			return true;
		}

		/// <summary>
		/// Keeps the current default status: the profile is saved as default only when its Guid
		/// matches the one in defaults.txt, ignoring case.
		/// </summary>
		public bool Save()
		{
			string guid = GetDefaultBehaviorID(base.BehaviorType);
			return Save(0 == string.Compare(guid, Guid, true));
		}

		/// <summary>
		/// Default is set and Revision incremented before the write, so the revision rises even
		/// when the save fails; the result is true only when no exception occurred and a Guid
		/// exists afterward.
		/// </summary>
		public bool Save(bool makeDefault)
		{
			Default = makeDefault;
			Revision++;
			try
			{
				SaveToDB();				
				return !string.IsNullOrEmpty(Guid);
			}
			catch (Exception e)
			{
				RollingLog.Log(e.ToString());
				return false;
			}
		}

		/// <summary>
		/// Replaces the last three characters with zip, so a.xml becomes a.zip; a.json becomes
		/// a.jzip, and paths of three or fewer characters get .zip appended instead, so abc becomes
		/// abc.zip.
		/// </summary>
		public string FilePathZip(string filepath)
		{
			string zippathname = filepath;
			if (zippathname.Length > 3)
				zippathname = zippathname.Substring(0,zippathname.Length - 3) + "zip";
			else
				zippathname = filepath + ".zip";
			return zippathname;
		}

		public bool UserHasEditRight()
		{
			return UserHasEditRight(false);
		}

		/// <summary>
		/// Checks if the currently logged in user has the proper rights to edit this behavior.
		/// </summary>
		/// <returns>True if success, false if not.</returns>
		public bool UserHasEditRight(bool ignoreOwner)
		{
			//Stick-up for Default Console Users
			if (this.OwnerID != null && this.OwnerID == -1)
				ignoreOwner = true;

			// An OwnerID of -1 forces ignoreOwner, so such profiles are judged only by the
			// caller's rights; an OwnerID of 1 sets ownerIsAdmin unless ignoreOwner is true.
			bool ownerIsAdmin = !ignoreOwner && this.OwnerID != null && 1 == this.OwnerID;

			// Both groups follow the same order. The RightsManager right always allows; for an
			// ownerIsAdmin profile the administrator-manages flag and RightsManager go into one
			// check; the caller's own profile, or any profile when the owner is ignored, needs the
			// owner-manages right; anyone else is refused. Types that are not listed are always
			// editable.
			switch (base.BehaviorType)
			{
				case BehaviorTypeEnum.Agent:
				case BehaviorTypeEnum.CV:
				case BehaviorTypeEnum.Compliance:
				case BehaviorTypeEnum.Agent8021x:
					if (ResolutionFactory.CheckRights(DALSALORRights.RightsManager))
						return true;

					if (ownerIsAdmin)
					{
						return ResolutionFactory.CheckRights(DALSALORRights.VulnerabilityPolicies_AdministratorManages | DALSALORRights.RightsManager);
					}

					if (ignoreOwner || DBConsoleUser.IsMine(OwnerID))
					{
						return ResolutionFactory.CheckRights(DALSALORRights.VulnerabilityPolicies_OwnerManages);
					}
					break;
				case BehaviorTypeEnum.AntiVirus:
				case BehaviorTypeEnum.HIPS:
				case BehaviorTypeEnum.Firewall:
				case BehaviorTypeEnum.EndpointSecurity:
				case BehaviorTypeEnum.DeviceControl:
				case BehaviorTypeEnum.LdFirewall:
				case BehaviorTypeEnum.TrustedFileList:
					if (ResolutionFactory.CheckRights(DALSALORRights.RightsManager))
						return true;

					if (ownerIsAdmin)
					{
						return ResolutionFactory.CheckRights(DALSALORRights.SecPolicyAdminMgsPol | DALSALORRights.RightsManager);
					}

					if (ignoreOwner || DBConsoleUser.IsMine(OwnerID))
					{
						return ResolutionFactory.CheckRights(DALSALORRights.SecPolicyOwnerMgsPol);
					}
					break;
				default:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Copies by exporting to bytes and importing as the same runtime type, then clears the
		/// identity (ID -1, null Guid, revision 0, no last saver) so the copy is not tied to the
		/// source's row. Ownership is kept, sync is turned off, and Default is cleared so that
		/// saving the copy does not take over the defaults entry. The name becomes the resource
		/// format with the old name in {0}.
		/// </summary>
		public virtual AgentBehavior MakeCopy()
		{
			AgentBehavior ret = (AgentBehavior)EAgentBehavior.ImportFromByteArray(this.ExportToByteArray(), this.GetType());
			if (ret == null)
			{
				RollingLog.Log("AgentBehavior.MakeCopy failed to find id {0}", ID);
				return null;
			}
			ret.Owner = this.Owner;
			ret.OwnerID = this.OwnerID;
			ret.ID = -1;
			ret.Guid = null;
			ret.LastSavedBy = null;
			ret.Revision = 0;
			ret.Name = string.Format(PatchResources.GetString("Name.CopyOfAgentBehavior"), ret.Name);
			ret.SyncEnabled = SyncEnabledEnum.No;
			ret.Default = false;
			return ret;
		}

		/// <summary>
		/// Explicit interface implementation that forwards to the base BehaviorType, so both views
		/// share one value.
		/// </summary>
		BehaviorTypeEnum BehaviorType.BehaviorType
		{
			get
			{
				return base.BehaviorType;
			}
			set
			{
				base.BehaviorType = value;
			}
		}
		/// <summary>
		/// Rejects a null or empty name before writing; any exception is logged, its text is kept
		/// in _lastErrorMessage, and false is returned.
		/// </summary>
		private bool InternalSaveToDB(CyviViaDatabase db)
		{
			try
			{
				if (this.Name == null || this.Name.Length == 0)
				{
					RollingLog.Log("AgentBehavior.Save failure: Name cannot be empty");
					return false;
				}

				// The base. prefix is required: an unqualified OnSaveToDB call would re-enter the
				// override below and recurse.
				base.OnSaveToDB(false, DBLoadSaveLevel.All);
				return true;
			}
			catch (Exception e)
			{
				_lastErrorMessage = e.ToString();
				RollingLog.Log("AgentBehavior.Save: " + e.ToString());
				return false;
			}
		}

		/// <summary>
		/// Turns a false result into an exception so that Save's catch reports the failure. After
		/// the row is written, the defaults file is synced: a default profile records its Guid, and
		/// a non-default profile that is currently recorded (matched ignoring case) clears the
		/// entry, so demoting the default leaves the type with none.
		/// </summary>
		protected override void OnSaveToDB(bool failIfCoresDontMatch, DBLoadSaveLevel whatToSave)
		{
			if (!InternalSaveToDB((CyviViaDatabase)DB.db))
				throw new Exception("SaveToDB failed");

			if (Default)
			{
				if (!SetDefaultBehaviorID(base.BehaviorType, Guid))
					throw new Exception("SetDefaultBehaviorID failed");
			}
			else
			{
				string defaultID = GetDefaultBehaviorID(base.BehaviorType);
				if (0 == string.Compare(defaultID, Guid, true))
				{
					if (!SetDefaultBehaviorID(base.BehaviorType, ""))
						throw new Exception("SetDefaultBehaviorID failed");
				}
			}
		}

		/// <summary>
		/// Appends the owner through a resource format when the profile belongs to someone other
		/// than the current console user and has a non-empty Owner; a null OwnerID never equals the
		/// user's ID, so it also shows a named owner.
		/// </summary>
		public override string ToString()
		{
			int? ownerID = OwnerID;

			if (ownerID != DBConsoleUser.CurrentUser.ID
				&& !String.IsNullOrEmpty(Owner))
			{
				return String.Format(PatchResources.GetString("AppendOwnerName"), Name, Owner);
			}
			return Name;
		}
	}
}
