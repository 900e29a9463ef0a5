/*
 * Declares the dual COM interface for the task database. It covers opening and closing the
 * connection, and creating, changing and canceling tasks and task configurations. It also assigns
 * machines to tasks and sets their status, finds machines by MAC address, name or machine data,
 * reads and writes machine attributes, stores scripts and checks access to them, and walks
 * directory-based policy targets. Most lookups return a bool and pass data out through
 * MACHINE_DATA, TASK_DATA and related structs. Enumerations are FindFirst/FindNext pairs whose
 * FindNext takes no position, so the cursor lives in the implementing object and the matching
 * FindFirst must run first.
 */
using System;
using System.Runtime.InteropServices;
using System.Data;

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// Summary description for ITaskApi.
	/// </summary>
	[Guid("EADB3A9C-73F4-4e3e-A76A-6EDB158E8308")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ITaskApi
	{
		[MTAThread]
		bool DoesTaskHaveFailedMachines(int taskId);

		/// <summary>
		/// FindObjidViaMachineDataEx differs from FindObjidViaMachineData only by its create flag;
		/// both return the object id through objId and report success as a bool.
		/// </summary>
		[MTAThread]
		bool FindObjidViaMachineDataEx(
			MACHINE_DATA macData,
			out int objId,
			bool create);

		[MTAThread]
		bool FindObjidViaMachineData(
			MACHINE_DATA macData,
			out int objId);
	
		[MTAThread]
		bool FindObjidViaMACAddress(
			string macAddress,
			out int objId);
	
		[MTAThread]
		bool FindObjidViaMACAddressAndName(
			string macAddress,
			string deviceName,
			out int objId);
	
		/// <summary>
		/// Status, return code and woke-up values are plain ints here, whereas
		/// SetTaskAllMachinesStatus types its status as MACSTATUS.
		/// </summary>
		[MTAThread]
		bool SetTaskMachineStatusWithObjid(
			int taskid,
			int objId,
			int status,
			int retCode,
			int wokeUp);

		[MTAThread]
		int GetMachinesInTaskCount(int taskId);

		[MTAThread]
		bool GetTaskMachineDataTurboOnly(
			int taskid,
			int objid,
			out MACHINE_DATA macData);

		[MTAThread]
		bool FindSnapin(
			string snapinName,
			out SNAPIN_DATA snapinData);

		[MTAThread]
		bool FindSnapinWithExeId(
			int exeId,
			out SNAPIN_DATA snapinData);

		[MTAThread]
		bool RegisterTaskSnapin(
			string szSnapinName,
			string szExeUNC,
			string szClsID);

		[MTAThread]
		bool UnregisterTaskSnapin(string szSnapinName);

		[MTAThread]
		bool FindTaskConfiguration(
			int cfgId,
			out TASK_CFG_DATA cfgData);

		/// <summary>
		/// FindFirstTaskConfiguration starts from a snap-in name, and FindNextTaskConfiguration
		/// continues with no arguments, so the two must run in that order on the same object.
		/// </summary>
		[MTAThread]
		bool FindFirstTaskConfiguration(
			string snapinName,
			out TASK_CFG_DATA cfgData);

		/// <summary>
		/// The search inputs are given only here; FindNextTaskForHandHeldMachine continues the same
		/// search and returns the next task id and configuration.
		/// </summary>
		[MTAThread]
		bool FindFirstTaskForHandHeldMachine(
			int handHeldExeId,
			int objectId,
			int machineStatus,
			int machineRetCode,
			out int TaskId,
			out TASK_CFG_DATA cfgData);

		[MTAThread]
		bool FindNextTaskForHandHeldMachine(
			out int taskId,
			out TASK_CFG_DATA cfgData);

		/// <summary>
		/// Returns an int rather than a bool, unlike most lookups in this interface.
		/// </summary>
		[MTAThread]
		int FindTaskConfigurationByName(
			string name,
			string scheduleExeName);

		[MTAThread]
		bool FindNextTaskConfiguration(out TASK_CFG_DATA cfgData);

		[MTAThread]
		int AddTaskConfiguration(TASK_CFG_DATA cfgData);

		[MTAThread]
		bool ModifyTaskConfiguration(TASK_CFG_DATA cfgData);

		[MTAThread]
		bool DeleteTaskConfiguration(int cfgId);

		[MTAThread]
		bool FindTask(
			int taskid,
			out TASK_DATA taskData);

		/// <summary>
		/// FindFirstTask and FindNextTask walk tasks without taking any filter.
		/// </summary>
		[MTAThread]
		bool FindFirstTask(out TASK_DATA taskData);

		[MTAThread]
		bool FindNextTask(out TASK_DATA taskData);

		[MTAThread]
		int AddTask(TASK_DATA taskData);

		[MTAThread]
		bool ModifyTask(TASK_DATA taskData);

		[MTAThread]
		bool DeleteTask(int taskid);

		[MTAThread]
		bool CancelTask(int taskid);

		[MTAThread]
		int AddEvent(
			int objId,
			int pkgId,
			EVENT_HEAL eventData);

		[MTAThread]
		bool DoesEventExist(
			int objectIdn,
			int pkgId,
			int eventCode,
			int eventTime);

		/// <summary>
		/// The date arrives as separate month, day and year ints rather than as a DateTime.
		/// </summary>
		[MTAThread]
		bool PurgeEvents(
			int month,
			int day,
			int year);

		[MTAThread]
		int AddPackage(
			string szPkgName,
			string szPkgSource);

		[MTAThread]
		int FindPackage(
			string szPkgName,
			string szPkgSource);

		[MTAThread]
		bool GetCoreServerName(out string szCoreServer);

		[MTAThread]
		bool IsTaskReportAvailable(int taskId);

		[MTAThread]
		bool AddMachineToTaskWithObjid(
			int taskid,
			int objid);

		[MTAThread]
		bool RemoveMachineFromTaskWithObjid(
			int taskid,
			int objid);

		/// <summary>
		/// The plain, Turbo and TurboOnly first-machine calls each have their own FindNext
		/// counterpart below, which continues from where that FindFirst left off.
		/// </summary>
		[MTAThread]
		bool FindFirstTaskMachine(
			int taskid,
			out MACHINE_DATA macData);

		[MTAThread]
		bool FindFirstTaskMachineTurbo(
			int taskid,
			out MACHINE_DATA macData);

		[MTAThread]
		bool FindFirstTaskMachineTurboOnly(
			int taskId,
			out MACHINE_DATA macData);

		/// <summary>
		/// Sleepable-machine enumeration takes no task id; SleepableMachineCount gives the total
		/// separately.
		/// </summary>
		[MTAThread]
		bool FindFirstSleepableMachine(out MACHINE_DATA macData);

		[MTAThread]
		bool FindFirstSleepableMachineTurbo(out MACHINE_DATA macData);

		[MTAThread]
		bool FindNextSleepableMachine(out MACHINE_DATA macData);

		[MTAThread]
		bool FindNextSleepableMachineTurbo(out MACHINE_DATA macData);

		[MTAThread]
		bool FindNextTaskMachine(out MACHINE_DATA macData);

		[MTAThread]
		bool FindNextTaskMachineTurbo(out MACHINE_DATA macData);

		[MTAThread]
		bool FindNextTaskMachineTurboOnly(out MACHINE_DATA macData);

		/// <summary>
		/// The value chosen by ATTRVAL comes back as a COM BSTR through szValue.
		/// </summary>
		[MTAThread]
		bool GetMachineAttributeValue(
			int objid,
			ATTRVAL enumWhichVal,
			[MarshalAs(UnmanagedType.BStr)] out string szValue);

		[MTAThread]
		bool FastGetAttributeValueStr(
			int objrootid,
			ATTRVAL enumWhichVal,
			out string value);

		[MTAThread]
		void GetConnectionString(out string connectionString);

		/// <summary>
		/// The database is opened either from registry settings or from an explicit connection
		/// string, and CloseDatabase ends the connection. IsDatabaseConnected and
		/// ConnectToDatabaseIfNeeded are the calls for checking the link before other work.
		/// </summary>
		[MTAThread]
		bool LoadDatabaseViaRegistry();

		[MTAThread]
		bool LoadDatabaseViaConnectionString(string connectionString);

		[MTAThread]
		void CloseDatabase();

		[MTAThread]
		bool FindFirstReadyTaskEx(out JOBDATA jobData);

		/// <summary>
		/// SetTaskStatusEx adds a reschedule flag to SetTaskStatus, and SetTaskStatusWithRetryDelay
		/// adds a retry delay on top of that flag.
		/// </summary>
		[MTAThread]
		bool SetTaskStatusEx(
			int taskid,
			STATUS iStatus,
			bool bReschedule);

		[MTAThread]
		bool SetTaskStatus(
			int taskid,
			STATUS iStatus);

		[MTAThread]
		int GetDoneMachinesInTaskCount(int taskId);

		[MTAThread]
		bool SetTaskStatusNoReschedule(
			int taskid,
			STATUS iStatus);

		/// <summary>
		/// Returns both an int result and a separate errRet out value, so callers should read
		/// errRet alongside the return value.
		/// </summary>
		[MTAThread]
		int FindAndUpdateMachine(
			DISCOVERY_DATA discoveryInfo,
			out int errRet);

		/// <summary>
		/// These five lookups share one signature and differ by the boot environment in their
		/// names; each returns one task id for the given object.
		/// </summary>
		[MTAThread]
		bool FindFirstIncompleteDOSTask(
			int objectId,
			out int taskId);
		
		[MTAThread]
		bool FindFirstIncompleteWinpeTask(
			int objectId,
			out int taskId);
		
		[MTAThread]
		bool FindFirstIncompleteLinuxpeTask(
			int objectId,
			out int taskId);

		[MTAThread]
		bool FindFirstIncompleteDOSorWinpeTask(
			int objectId,
			out int taskId);

		[MTAThread]
		bool FindFirstIncompletePETask(
			int objectId,
			out int taskId);

		[MTAThread]
		bool CanScriptBeRunFromDos(string scriptName);

		[MTAThread]
		bool CanScriptBeRunFromWinpe(string scriptName);

		[MTAThread]
		bool CanScriptBeRunFromLinuxpe(string scriptName);
		
		[MTAThread]
		bool FindFirstIncompleteScriptTask(
			int objid,
			out int taskId);

		[MTAThread]
		bool FindNextIncompleteScriptTask(out int taskId);

		[MTAThread]
		bool GetTaskMachineData(
			int taskid,
			int objid,
			out MACHINE_DATA macData);
		
		[MTAThread]
		bool GetComputerObjid(
			string szDeviceID,
			out int objid);
		
		[MTAThread]
		bool SetTaskAllWaitingMachinesStatusOnly(
			int taskid,
			MACSTATUS iStatus,
			bool bAll);
		
		/// <summary>
		/// Takes its status as MACSTATUS, so NOCHANGE (-1) is among the values a caller can pass.
		/// </summary>
		[MTAThread]
		bool SetTaskAllMachinesStatus(
			int taskid,
			MACSTATUS iStatus,
			int iRetCode,
			int iWokeUp);
		
		[MTAThread]
		bool IsDatabaseConnected();
		
		[MTAThread]
		int AddMachineEx(
			string deviceName,
			string displayName,
			string deviceId,
			string mac,
			string ipAddress,
			string type,
			string scanType,
			string inventoryServer);
		
		[MTAThread]
		bool GetMachineData(
			int objid,
			out MACHINE_DATA macData);
		
		[MTAThread]
		bool GetMachineMacAddresses(
			int objid,
			out string[] macAddresses);
		
		[MTAThread]
		bool UpdateAllActiveTaskMachines(
			int taskid,
			int iStatus,
			int iRetCode);
		
		[MTAThread]
		bool GetMachineAttributeValueStrEx(
			int objid,
			string component,
			string attribute,
			bool bCreateIfNotThere,
			out string attrValue);
		
		/// <summary>
		/// Here objid is a 64-bit long, while other methods take objid as a 32-bit int.
		/// </summary>
		[MTAThread]
		bool SetMachineAttributeValueStr(
			long objid,
			string szComponent,
			string szAttribute,
			string szValue);

		[MTAThread]
		bool GetMachineSubnetMask(
			int objectId,
			string ipAddress,
			out string subnetMask);
		
		[MTAThread]
		bool FindFirstMCRepMachine(out MACHINE_DATA macData);
		
		[MTAThread]
		bool FindNextMCRepMachine(out MACHINE_DATA macData);
		
		/// <summary>
		/// Most methods return only a bool or an int, so GetLastError and GetLastException are the
		/// separate calls for details once a call reports failure.
		/// </summary>
		[MTAThread]
		void GetLastException(out string exception);
		
		[MTAThread]
		TASKAPI_ERROR GetLastError();
		
		[MTAThread]
		bool SetPxeHoldingQueueStatus(
			int computerIdn,
			string pxeStatus);

		[MTAThread]
		bool ResetPXEHoldingQueueForTask(int nTId);

		[MTAThread]
		bool WriteScriptToDisk(int CUSTOM_SCRIPT_IDN);

		[MTAThread]
		int WriteScriptToDB(string FILE_PATH);

		/// <summary>
		/// The script comes back inside a System.Data.DataSet through the out parameter.
		/// </summary>
		[MTAThread]
		bool ReadScriptFromDB(
			int CUSTOM_SCRIPT_IDN,
			out System.Data.DataSet ds);

		[MTAThread]
		int GetExeIDForTask(int id);

		[MTAThread]
		bool SetTaskStatusWithRetryDelay(
			int taskid,
			STATUS iStatus,
			bool bReschedule,
			int retryDelay);
		
		[MTAThread]
		bool GetComputerI18NName(out string root);

		[MTAThread]
		bool GetMachineAttributeStrFromBNF(
			int objid,
			string bnf,
			out string attrValue);
		
		[MTAThread]
		bool GetTaskOwner(
			int taskId,
			out string owner);

		[MTAThread]
		int GetCurrentConsoleUserIdn();

		[MTAThread]
		int GetTaskOwnerIdn(int taskId);

		[MTAThread]
		int GetScriptFileOwnerIdn(string scriptFileName);

		[MTAThread]
		bool IsAdministrator();

		[MTAThread]
		int GetScriptFileState(string scriptFileName);

		[MTAThread]
		TCScript GetNextScriptTableEntry(int Script_Idn);

		[MTAThread]
		TCScript GetScriptTableEntry(int Script_Idn);

		/// <summary>
		/// CheckScriptAccess is overloaded by script name or by Script_Idn; type library export
		/// gives the second overload a suffixed name for COM clients.
		/// </summary>
		[MTAThread]
		int CheckScriptAccess(
			string scriptName,
			int CONSOLEUSER_IDN,
			bool bAdministrator);

		[MTAThread]
		int CheckScriptAccess(
			int Script_Idn,
			int CONSOLEUSER_IDN,
			bool bAdministrator);

		[MTAThread]
		int GetScriptID(string scriptName);

		/// <summary>
		/// Add, update and delete each take a whole TCScript plus the caller's administrator flag,
		/// and each returns an int.
		/// </summary>
		[MTAThread]
		int AddScriptTableEntry(
			TCScript script,
			bool bAdministrator);

		[MTAThread]
		int UpdateScriptTableEntry(
			TCScript script,
			bool bAdministrator);

		[MTAThread]
		int DeleteScriptTableEntry(
			TCScript script,
			bool bAdministrator);

		[MTAThread]
		void SetCurrentConsoleUserIdn(int userId);

		[MTAThread]
		bool IsTaskCanceled(int taskId);

		[MTAThread]
		bool FindFirstBoundAdapterAddress(
			int objectId,
			out BoundAdapterAddress boundAdapterAddress);

		[MTAThread]
		bool FindNextBoundAdapterAddress(out BoundAdapterAddress boundAdapterAddress);

		[MTAThread]
		bool ConnectToDatabaseIfNeeded();

		[MTAThread]
		int SleepableMachineCount();

		/// <summary>
		/// AddLdapObject and RemoveLdapObject take the same pair of task id and policy user id.
		/// </summary>
		[MTAThread]
		bool AddLdapObject(
			int taskId,
			int apmPolicyUserId);

		[MTAThread]
		bool RemoveLdapObject(
			int taskId,
			int apmPolicyUserId);

		/// <summary>
		/// Each directory-target enumeration below, for queries, users and machines, pairs a
		/// FindFirst with an argument-free FindNext that continues it.
		/// </summary>
		[MTAThread]
		bool FindFirstTargetedQuery(
			out QUERY_TGT_APM_DATA queryData);

		[MTAThread]
		bool FindNextTargetedQuery(out QUERY_TGT_APM_DATA queryData);

		[MTAThread]
		bool FindFirstTgUser(
			int taskId,
			out USER_APM_DATA apmUserData);

		[MTAThread]
		bool FindNextTgUser(out USER_APM_DATA apmUserData);

		[MTAThread]
		bool GetQuery(
			int taskIdn,
			out QUERY_APM_DATA queryData);

		[MTAThread]
		bool FindFirstTgMachine(
			int poltgid,
			out MACH_APM_DATA apmMachData);

		[MTAThread]
		bool FindNextTgMachine(out MACH_APM_DATA apmMachData);

		[MTAThread]
		void ResetTasksOnStart();

		/// <summary>
		/// Besides the bool, returns two strings, instance and tdname, through out parameters.
		/// </summary>
		[MTAThread]
		bool IsSDKTask(
			int taskId,
			out string instance,
			out string tdname);
	}
}
