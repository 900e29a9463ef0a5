/*
 * Creates scheduled tasks for patch work through the task and APM APIs. Scan and single-item
 * repair tasks encode their settings with TaskSettings.EncodeTaskSettings, store the UTF-8 bytes
 * as the config parameters, and bind to the "Patch Management" snapin executable from GetExeIdn.
 * Each follows the same order: AddTaskConfiguration, copy the returned cfgid into TASK_DATA, set
 * the console user, then AddTask. A bad config or task ID raises an exception with a localized
 * message. Group repair instead builds an APM policy configuration, upgrades it into a package,
 * and triggers the fix.
 */
using System;
using System.Data;
using System.Text;
using Microsoft.Win32;
using CyviVia.ManagementSuite.PatchBiz.Tasks;
using CyviVia.ManagementSuite.PatchBiz.AgentBehaviors;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.ApmUpgrade;

namespace CyviVia.ManagementSuite.PatchBiz.Business
{
	public class ScheduleTasks
	{
	
		public ScheduleTasks()
		{
		}
		/// <summary>
		/// Scans with auto-fix unless disableAutoFix is set. Spyware and antivirus scanning are
		/// switched off, and the other categories are switched on. The auto-close timeout is set
		/// only when autoClose is true. Returns the new task ID.
		/// </summary>
		public static int ScheduleVulscanTask(string jobName, bool overwriteScript, bool showProgress, bool allowCancel, bool disableAutoFix, bool peerDownload, bool allowUserCancelReboot, int autoRebootTimeout, bool autoClose, int autoCloseTimeout, int userID)
		{
			TaskApi api = new TaskApi();
			
			TASK_DATA td = new TASK_DATA();
			TASK_CFG_DATA tcfg = new TASK_CFG_DATA();

			tcfg.szCfgName = jobName; //title
			tcfg.exeid = GetExeIdn();
			
			ScanSettings scansettings = new ScanSettings();
			scansettings.AllowUserCancelScan = allowCancel;
			if (autoClose)
			{
				scansettings.AutoCloseTimeout = autoCloseTimeout;
			}
			scansettings.AutoFix = !disableAutoFix;
			scansettings.AutoRebootTimeout = autoRebootTimeout;
			scansettings.ShowUi = showProgress;
			scansettings.ScanBlocker = true;
			scansettings.ScanCustom = true;
			scansettings.ScanCyviviaUpdates = true;
			scansettings.ScanSecurityThreats = true;
			scansettings.ScanSpyware = false;
			scansettings.ScanAV = false;
			scansettings.ScanVulnerabilities = true;
			scansettings.ScanOtherSoftware = true;
			scansettings.ScanDrivers = true;
			string encodedsettings = CyviVia.ManagementSuite.PatchBiz.Tasks.TaskSettings.EncodeTaskSettings(scansettings);
			byte[] settingsbytes = Encoding.UTF8.GetBytes(encodedsettings);
			tcfg.sParams = settingsbytes;

			int cfgid = api.AddTaskConfiguration(tcfg);
			if(cfgid < 1)
			{
				throw new System.Exception(PatchResources.GetString("MessageText.TaskCreateFailed"));
			}
			td.cfgid = cfgid;

			td.taskName = jobName;
			td.weekFlags = 0;
			// The console user must be set on this api instance before AddTask, which creates the
			// task with it.
			api.SetCurrentConsoleUserIdn(userID);
	
			td.taskid = api.AddTask(td);
			if (td.taskid < 0)
			{
				string error = "";
				// The API's last exception text is added to the message to explain why AddTask
				// failed.
				api.GetLastException(out error);
				throw new System.Exception(PatchResources.GetString("MessageText.AddTaskFailed") + "\n" + error);
			}

			return td.taskid;
		}
		
		/// <summary>
		/// this creates an APM AutoFix Package 
		/// </summary>
		/// <returns>the id of the package that was created</returns>
		public static int ScheduleGroupRepairTask(string taskName, string patchGroupName, bool peerDownload, bool stageOnly, AgentBehavior behavior, int consoleUserId, string connectionString)
		{
			// Returns 0 when no vulnerability group has that name, and does so before any policy
			// configuration is added.
			APMAPI api = new APMAPI();

			POLICY_CFG_DATA pol_cfg = new POLICY_CFG_DATA();
			//creating apm polguid, just need an uniqueid, GUID is easiest and we're already using them...
			Guid polguid = Guid.NewGuid();
			pol_cfg.polguid = polguid.ToString(); 
					
			pol_cfg.polCat = PatchResources.GetString("Patch.PatchManager");
			pol_cfg.polType = "Repair";							//"Repair"
			pol_cfg.polCfgName = taskName;
			// Each option is added with its leading space. With peerDownload and stageOnly both
			// true this becomes " /l /stageOnly " followed by the behavior arguments.
			string extraOptions = string.Empty;
			if (peerDownload)
			{
				extraOptions += " /l";
			}
			if (stageOnly)
			{
				extraOptions += " /stageOnly";
			}
			extraOptions += " " + behavior.FormatAgentBehaviorForCommandline();
			
			CustomVulnerabilityGroup group = (CustomVulnerabilityGroup)ECustomGroup.Find(GroupMemberType.VulnerabilityGroup, patchGroupName);
			if (group == null)
			{
				return 0;
			}
			pol_cfg.polCfgInfo=string.Format(PatchResources.GetString("MessageText.PolicyRepairsGroup"), patchGroupName);
			// The group is passed by its numeric ID, not by name. Group ID 12 with peer download
			// gives: <qt/>%DALSALOR_CLIENT_DIR%\vulscan.exe<qt/> /0 /repair "group=12" /l plus the
			// behavior arguments.
			pol_cfg.cmdLine = string.Format("<qt/>%DALSALOR_CLIENT_DIR%\\vulscan.exe<qt/> /0 /repair \"group={0}\"{1}", group.ID, extraOptions);
			pol_cfg.polcfgid = api.AddPolicyConfiguration(pol_cfg);

			// The fix is triggered only when the upgrade returns a positive package ID, and that
			// ID is returned either way.
			int packageId = UpgradeApm.UpgradeOne(true, pol_cfg.polcfgid, consoleUserId);
			
			// Trigger the fix
			if (packageId > 0)
			{
				Tasks.TaskHelper.FixPackage(connectionString, consoleUserId, packageId);
			}

			return packageId;
		}

		/// <summary>
		/// Id names either a group or a single vulnerability. For a group, only IsGroup is set and
		/// no platform lookup is made. For a vulnerability, IsWindows is set from its associated
		/// platforms. User cancel of reboot is always allowed, and the reboot happens only if
		/// needed.
		/// </summary>
		public static int ScheduleRepairTask(string taskTitle, string Id, int userID, bool peerDownload, bool showUI, bool autoClose, int autoCloseTimeout, bool IsGroup)
		{
			TaskApi api = new TaskApi();
			
			TASK_DATA td = new TASK_DATA();
			TASK_CFG_DATA tcfg = new TASK_CFG_DATA();
	
			tcfg.szCfgName = taskTitle;
			tcfg.exeid = GetExeIdn();
			RepairSettings repairsettings = new RepairSettings();
			if (autoClose)
			{
				repairsettings.AutoCloseTimeout = autoCloseTimeout;
			}
			repairsettings.AllowUserCancelReboot = true;
			repairsettings.PeerDownload = peerDownload;
			repairsettings.ShowUi = showUI;
			repairsettings.RebootAction = RepairSettings.RebootActions.RebootIfNeeded;
			repairsettings.Id = Id;

			if (IsGroup)
			{
				repairsettings.IsGroup = IsGroup;
			}
			else
			{
				if (IsWindowsVulnerability(Id))
				{
					repairsettings.IsWindows = true;
				}
				else
				{
					repairsettings.IsWindows = false;
				}
			}

			string encodedsettings = CyviVia.ManagementSuite.PatchBiz.Tasks.TaskSettings.EncodeTaskSettings(repairsettings);
			byte[] settingsbytes = Encoding.UTF8.GetBytes(encodedsettings);
			tcfg.sParams = settingsbytes;

			int cfgid = api.AddTaskConfiguration(tcfg);
			if(cfgid < 1)
			{
				throw new System.Exception(PatchResources.GetString("MessageText.TaskCreateFailed"));
			}
			td.cfgid = cfgid;
	
			td.taskName = taskTitle;
			td.weekFlags = 0;
			api.SetCurrentConsoleUserIdn(userID);
	
			td.taskid = api.AddTask(td);
			if (td.taskid < 0)
			{
				string error = "";
				api.GetLastException(out error);
				throw new System.Exception(PatchResources.GetString("MessageText.AddTaskFailed") + "\n" + error);
			}

			return td.taskid;
		}
		
		
		/// <summary>
		/// Creates a task that runs vaminer.exe through the "Update Vulnerability Information"
		/// snapin. The snapin is registered if it is missing and then looked up again, so its exeid
		/// is known before the config is built.
		/// </summary>
		public static int ScheduleUpdateTask(int userID)
		{
			string taskname = PatchResources.GetString("Patch.UpdateTask");// "Update Vulnerability Information";

			SNAPIN_DATA snAppInData = new SNAPIN_DATA();
			TASK_CFG_DATA tcfg = new TASK_CFG_DATA();
			
			TaskApi api = new TaskApi();
			// Find the snapin. 
			if (!api.FindSnapin("Update Vulnerability Information", out snAppInData))
			{
				// Can't find it, so register it
				if (!api.RegisterTaskSnapin("Update Vulnerability Information", "vaminer.exe", "NO TARGETS"))	
				{	
					throw new System.Exception(PatchResources.GetString("MessageText.TaskCreateFailed"));
				}
				// Find again
				if (!api.FindSnapin("Update Vulnerability Information", out snAppInData))
				{
					throw new System.Exception(PatchResources.GetString("MessageText.TaskCreateFailed"));
				}
			}
			
			// Create the config for the task we're going to create.
			tcfg.cfgid = -1;
			tcfg.exeid = snAppInData.exeid;															
			tcfg.szCfgName = taskname;
			// The parameters are ASCII with a trailing NUL character, unlike the UTF-8 settings of
			// the other tasks.
			tcfg.sParams = Encoding.ASCII.GetBytes("AutoClose DontPrompt\0");
			tcfg.cfgid = api.AddTaskConfiguration(tcfg);
			if (tcfg.cfgid <= 0)
			{
				throw new System.Exception(PatchResources.GetString("MessageText.TaskCreateFailed"));
			}
			
			// Schedule the Task to be run daily 

			TASK_DATA td = new TASK_DATA();	
			td.cfgid = tcfg.cfgid;
			td.taskName = PatchResources.GetString("Patch.UpdateTask");
			td.weekFlags = 0xFF;    // Set task to run daily
			api.SetCurrentConsoleUserIdn(userID);
			td.taskid = api.AddTask(td);
			if (td.taskid < 0)
			{
				throw new System.Exception(PatchResources.GetString("MessageText.AddTaskFailed"));
			}

			return td.taskid;
		}
		#region Get Exeidn's
		/// <summary>
		/// Looks up the "Patch Management" snapin and registers it with ScheduledTaskHandler.exe if
		/// it is missing. Returns 0 if it still cannot be found after registering.
		/// </summary>
		public static int GetExeIdn()
		{
			TaskApi api = new TaskApi();
			SNAPIN_DATA data = new SNAPIN_DATA();
			if (!api.FindSnapin("Patch Management", out data))
			{
				api.RegisterTaskSnapin("Patch Management", "ScheduledTaskHandler.exe", "{1DB1F5C8-D49A-46A0-8F08-A7E4D54E1CEF}");
				if (!api.FindSnapin("Patch Management", out data))
					return 0;
			}
			return data.exeid;
		}
		#endregion Get Exeidn's
		private static string LDMainPath()
		{
			return DB.LDMainPath;
		}
		/// <summary>
		/// True only when PlatformsAreWindows reports IsWindows for the vulnerability's associated
		/// platforms; every other result gives false.
		/// </summary>
		private static bool IsWindowsVulnerability(string vuln_id)
		{
			System.Collections.ArrayList platformArray = Vulnerability.GetAssociatedPlatforms(vuln_id);
			Platform.PlatformTypeRet ret = Platform.PlatformsAreWindows(platformArray);
			if (ret == Platform.PlatformTypeRet.IsWindows)
			{
				return true;
			}
			else return false;
		}
	}
}
