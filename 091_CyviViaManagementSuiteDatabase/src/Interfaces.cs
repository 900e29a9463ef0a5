/*
 * Defines the numeric codes and COM-visible records that the database layer and its COM clients
 * exchange: task phases, schedule frequencies, task and job result codes, error codes, status
 * values, user and task configuration records, and script-table results. Every type is marked
 * ComVisible, so enum values and struct field orders form a binary contract with unmanaged
 * callers, and renumbering a member or reordering a field changes what those callers read. The
 * second namespace adds a dual COM interface whose resolve methods return ResolvedTaskMachine
 * arrays, each pairing a policy-user id with a computer id.
 */
using System;
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{

/// <summary>
/// Values start at 1351 and run consecutively, above every result code defined below (the highest
/// is 1243), so an int from this enum never matches one of those codes.
/// </summary>
[ComVisible(true)]
public enum TASK_PROC
{
	DISOCVERING		=	1351,
	DISCOVERED		=	1352,
	CHECKING_VERSION =	1353
}

/// <summary>
/// Zero-based consecutive values, so a stored int of 0, 1 or 2 maps straight to daily, weekly or
/// monthly; any other int casts to an unnamed value rather than failing.
/// </summary>
[ComVisible(true)]
public enum TASK_FREQUENCY
{
	TASK_DAILY		=	0,
	TASK_WEEKLY		=	1,
	TASK_MONTHLY	=	2
}

// following structure used for DB task query results   
[System.Runtime.InteropServices.ComVisible(true)]
[System.Runtime.InteropServices.Guid("A67ECE94-F98D-4b99-84DE-B5D07E786ABB")]
public struct TASK_CFG_DATA
{
	/// <summary>
	/// szCfgName crosses to COM as a BSTR per its MarshalAs, while sParams has no MarshalAs and so
	/// gets the runtime's default marshaling for a byte array field.
	/// </summary>
	public int cfgid;
	public int exeid;
	[MarshalAs(UnmanagedType.BStr)]
	public string szCfgName;
	public Byte[] sParams;
	// 036's fields, which it sets before it adds a configuration (AddTaskConfiguration stores
	// the four above).
	[MarshalAs(UnmanagedType.BStr)]
	public string szExeName;
	[MarshalAs(UnmanagedType.BStr)]
	public string szDescription;
	public int TaskAutoExpireDurationSeconds;
	public Byte[] scheduleData;
	[MarshalAs(UnmanagedType.BStr)]
	public string EngineName;
}

[ComVisible(true)]
public struct USER_APM_DATA
{
	public int user_dbid;
	[MarshalAs(UnmanagedType.BStr)]
	public string szUserName;
	public LDAP_OBJECT_TYPE objectType;
}

/// <summary>
/// Repeats USER_APM_DATA's three fields in the same order and appends statusDate and policyStatus,
/// so the leading fields of both layouts line up one for one.
/// </summary>
[ComVisible(true)]
public struct USER_APM_DATA_WITH_STATUS
{
	public int user_dbid;
	[MarshalAs(UnmanagedType.BStr)]
	public string szUserName;
	public LDAP_OBJECT_TYPE objectType;
	/// <summary>
	/// I4 only states the 4-byte integer layout explicitly; statusDate stays a plain int rather
	/// than a DateTime, so both sides must agree on how it encodes a date.
	/// </summary>
	[MarshalAs(UnmanagedType.I4)]
	public int statusDate;
	public int policyStatus;
}

//----------------------------------------------------------------------
// TaskAPI retcodes 

[ComVisible(true)]
public enum TASK_API_RETCODE
{
	/// <summary>
	/// Success codes 1001-1009 pair with failure codes 1021-1029 at an offset of 20, for example
	/// trTaskQ_Success 1002 and trTaskQ_Failure 1022; gaps such as 1010-1020 and 1058-1069 have no
	/// member.
	/// </summary>
	BASE								=	1000,
	trPullAvailable_Success				=	1001,
	trTaskQ_Success						=	1002,
	trTransportQ_Success				=	1003,
	trTransported_Success				=	1004,
	trTransportReturned_Success			=	1005,
	trLaunched_Success					=	1006,
	trLaunchReturned_Success			=	1007,
	trPullAccepted_Success				=	1008,
	trPullRejected_Success				=	1009,
	trPullAvailable_Failure				=	1021,
	trTaskQ_Failure						=	1022,
	trTransportQ_Failure				=	1023,
	trTransported_Failure				=	1024,
	trTransportReturned_Failure			=	1025,
	trLaunched_Failure					=	1026,
	trLaunchReturned_Failure			=	1027,
	trPullAccepted_Failure				=	1028,
	trPullRejected_Failure				=	1029,
	/// <summary>
	/// Launch-return failures continue past 1029 at 1031-1037, 1051-1055 and 1094, so a range test
	/// on 1021-1029 alone misses them.
	/// </summary>
	trLaunchReturned_Failure_NoRetFile	=	1031,	
	trLaunchReturned_Failure_OSMismatch =	1032,
	trLaunchReturned_Failure_PARTIALLY_COMPLETED = 1033,
	trLaunchReturned_Failure_DISABLED_INSTALL = 1034,
	trLaunchReturned_Failure_FATAL_ERRORS = 1035,
	trLaunchReturned_Failure_CANCELLED = 1036,
	trLaunchReturned_Failure_STATUS_UNKNOWN	=	1037,
	trTaskQ_Failure_NO_DEVICE_ID        =       1038,
	trInvitation_Failure				= 		1039,
	/// <summary>
	/// The DC variants sit at 1044-1049, after the 1038-1039 failures, not beside their non-DC
	/// counterparts.
	/// </summary>
	trTransported_DC_Success			=	1044,
	trTransported_DC_Failure			=	1045,
	trTransportCancelled			=	1046,
	trTransportCancelled_DC			=	1047,
	trTaskQ_DC_Success	= 1048,
	trTaskQ_DC_Failure	= 1049,
	trPullAccepted_Duplicate_Success = 1050,
	trLaunchReturned_Failure_ExecInProgress = 1051,
	trLaunchReturned_Failure_InvalidDrone = 1052,
	trLaunchReturned_Failure_CanceledPrevious = 1053,
	trLaunchReturned_Failure_NoLogFile = 1054,
	trLaunchReturned_Failure_DiskSpace = 1055,
	trDCNotResponding = 1056,
	trComputerNotFoundInDatabase = 1057,

    trNotADistributionCenter =		1070,
	trPackageTransferedToClient =	1071,
	trUnableToConnectToNetWareServer =	1072,
	trErrorWhileCopyingPackage =	1073,	
	trCopyingPackage =		1074,
	trNoValidTargets =		1075,
	trClientDowngradeError =	1076,
	trOSDowngradeError = 1077,
	trClientDoesNotSupportOption = 1078,
	trClientDoesNotSupportBatchPackages = 1079,
	trFailedToBuildDependencyManifest = 1080,
	trAgentTransfer_Failed = 1081,
	/// <summary>
	/// Agent results alternate failed then succeeded, for example 1081 failed and 1082 succeeded.
	/// </summary>
	trAgentTransfer_Succeeded = 1082,
	trAgentSetup_Failed = 1083,
	trAgentSetup_Succeeded = 1084,
	trAgentReboot_Failed = 1085,
	trAgentReboot_Succeeded = 1086,
	trAgentUnreachable = 1087,
	trClientDoesNotSupportMultiplePackages = 1088,
	trPackageNotSupportRunFromSource = 1089,
	trClientNotSupportRunFromSource = 1090,

	trLaunchReturned_Failure_LegacyClient = 1094,

	/// <summary>
	/// These values fall in the 1100s used by TASK_API_BIGJOB_RETCODE but match none of its members
	/// (1100-1116), so an int from 1150 to 1164 is still unambiguous.
	/// </summary>
	trProvisioningTargetStarted = 1150,
	trProvisioningDeployImageStarted = 1151,
	trProvisioningScriptedInstallStarted = 1152,
	trProvisioningDeployImageEnded = 1153,
	trProvisioningScriptedInstallEnded = 1154,
	trProvisioningBootingNewOS = 1155,
	trProvisioningImagingComplete = 1156,
	trProvisioningBootMenu = 1157,
	trProvisioningWrongPreboot = 1158,
	trProvisioningPXEConfigFailed = 1159,
	trProvisioningWrongModel = 1160,
	trProvisioningShutdownComplete = 1161,
	trProvisioningSuccess = 1162,
	trProvisioningActionFailed = 1163,
	trProvisioningCanceled = 1164,
}



[ComVisible(true)]
public enum TASK_API_BIGJOB_RETCODE
{
	/// <summary>
	/// Members 1100-1116 recur with identical names and numbers in TASKLOG_ERRORS, so casting a
	/// value between the two enums keeps its name; 1114 and 1115 are unnamed in both.
	/// </summary>
	BASE							=	1100,
	bjNoError						=	1101,
	bjJobTerminated						=	1102,
	bjOutOfMemory						=	1103,
	bjBadParameter						=	1104,
	bjBadJobHandle						=	1105,
	bjBadAddressBlob					=	1106,
	bjBadCBAAddress						=	1107,
	bjCantCreateDir						=	1108,
	bjCantCopyFile						=	1109,
	bjCantFindAgent						=	1110,
	bjCantTransferFile				=	1111,
	bjCantExecuteFile					=	1112,
	bjCantCleanUp						=	1113,
	bjAccessDenied						=	1116
}

[ComVisible(true)]
public enum TASKAPI_ERROR
{
		/// <summary>
		/// Nonzero values are the base plus an offset: 33554433 is 0x02000001, offset 1; offset 6
		/// (33554438) has no member.
		/// </summary>
		NO_ERROR						=	0x0,
		// base error code is 0x02000000 for all TaskApi_ERROR enums 
		USER_ERROR						=	33554432,	// generic/unlisted client debug error/exception 
		TASKAPI_EXCEPTION				=	33554433,	// TaskAPI exception 
		TASKAPI_MACHINE_ALREADY_IN_TASK	=	33554434,	// machine already in task  
		NONE_FOUND						=	33554435, 	// no pull available from DC 
		INVALID_REGISTRY				=	33554436,	// get params from registry failed
		INVALID_FIND_HANDLE				=	33554437,
		DB_NOT_INITIALIZED				=	33554439,	// DB connection not initialized
		TASKAPI_INVALIDOCAID			=	33554440,
		NO_CONNECTION_AVAILABLE			=	33554441,   // connection string contains no data
		UNABLE_TO_OPRN_RECORD_SET		=	33554442,   // error returning from script ado.recordset.open
		NON_DATABASE_EXCEPTION			=	33554443,   // non-database exception
		CAN_NOT_ACCESS_DATABASE			=	33554444,    // can not access database
		// 054's names: no error, a failure while the database answers, and a database it cannot reach.
		ERR_NOERROR = NO_ERROR,
		ERR_TASKWEBAPI_SPOKEN_ON = TASKAPI_EXCEPTION,
		ERR_TASKWEBAPI_CANT_INIT = CAN_NOT_ACCESS_DATABASE,
}

[ComVisible(true)]
public enum TASKLOG_ERRORS
{
	/// <summary>
	/// Holds the big-job codes 1100-1116, adds bjRemoteCoreIsOutOfDate at 1117, and then the
	/// custom-job codes from 1200.
	/// </summary>
	TASK_API_BIGJOB_RETCODE_BASE	=	1100,
	bjNoError						=	1101,
	bjJobTerminated					=	1102,
	bjOutOfMemory					=	1103,
	bjBadParameter					=	1104,
	bjBadJobHandle					=	1105,
	bjBadAddressBlob				=	1106,
	bjBadCBAAddress					=	1107,
	bjCantCreateDir					=	1108,
	bjCantCopyFile					=	1109,
	bjCantFindAgent					=	1110,
	bjCantTransferFile				=	1111,
	bjCantExecuteFile				=	1112,
	bjCantCleanUp					=	1113,
	bjAccessDenied					=	1116,
	bjRemoteCoreIsOutOfDate			=	1117,
	TASK_API_CUSTJOB_RETCODE_BASE	=	1200,
	cjNoError						=	1201,
	cjJobCanceled					=	1202,
	cjMultipleFail					=	1203,
	cjRemoteExecFail				=	1204,
	cjRemoteCopyFail				=	1205,
	cjLocalExecFail					=	1206,
	cjAccessDenied					=	1207,
	cjInternalFailure				=	1208,
	cjDuplicateComputer				=	1209,
	cjComputerMismatch				=	1210,
	/// <summary>
	/// From here, codes come in success and failure pairs with success on the odd number, for
	/// example 1211 and 1212; 1239-1241 break the pattern before the last pair, 1242 and 1243.
	/// </summary>
	cjRemCopySuccess				=	1211,
	cjRemCopyFailure				=	1212,
	cjRemExecSuccess				=	1213,
	cjRemExecFailure				=	1214,
	cjRemExecDistSuccess			=	1215,
	cjRemExecDistFailure			=	1216,
	cjRemExecRebooting				=	1217,
	cjRemExecRebootFailed			=	1218,
	cjRemDelSuccess					=	1219,
	cjRemDelFailure					=	1220,
	cjRemMkDirSuccess				=	1221,
	cjRemMkDirFailure				=	1222,
	cjRemRemoveDirSuccess			=	1223,
	cjRemRemoveDirFailure			=	1224,
	cjLocExecSuccess				=	1225,
	cjLocExecFailure				=	1226,
	cjLocDelSuccess					=	1227,
	cjLocDelFailure					=	1228,
	cjLocMkDirSuccess				=	1229,
	cjLocMkDirFailure				=	1230,
	cjLocRemoveDirSuccess			=	1231,
	cjLocRemoveDirFailure			=	1232,
	cjRemPingSuccess				=	1233,
	cjRemPingFailure				=	1234,
	cjRemPingDOSSuccess				=	1235,
	cjRemPingDOSFailure				=	1236,
	cjRemPingWinSuccess				=	1237,
	cjRemPingWinFailure				=	1238,
	cjInvalidCommand				=	1239,
	cjWindowsNTRequired				=	1240,
	cjNoDOSCommand					=	1241,
	cjRemPingMacSuccess				=	1242,
	cjRemPingMacFailure				=	1243
}

[ComVisible(true)]
public enum STATUS
{
	/// <summary>
	/// NOCHANGE is -1, outside the 0-15 range of the other members, so it never equals any of them.
	/// </summary>
	NOCHANGE = -1,
	WAITING = 0,
	WORKING = 1,
	DONE = 2, //  Success !
	FAILED = 3,
	SERVICESTOP = 4,
	/// <summary>
	/// DONEALL through DONEUNKNOWN (5-8) are distinct from DONE (2), so a test for DONE alone does
	/// not match them.
	/// </summary>
	DONEALL= 5,
	DONEPARTIAL =6,
	DONENONE = 7,
	DONEUNKNOWN =8,
	HOLD = 9,
	DO_NOW = 10,
	FAILED_DONTRETRY = 11, // A transaction failed for a machine and should not retry again
	PULL_AVAILABLE = 12,
	INVALID = 13,
	CANCEL_REQUESTED = 14,
	FAILED_EXCEPTION = 15,
	ENABLED,
	DISABLED,
	/// <summary>
	/// A task the scheduler has started: the same value as WORKING.
	/// </summary>
	STARTED = WORKING,

	// The names the software-distribution parts give these states (aliases come after the names
	// they stand for). A policy task stays active (PULL_AVAILABLE) while clients pull it; a task
	// whose machines finished is re-evaluated from the DONE* states as later results arrive.
	STATUS_PENDING = WAITING,
	// 037's names: a task waiting for its start, and one created but held unscheduled.
	Waiting = WAITING,
	Unscheduled = HOLD,
	STATUS_RUNNING = WORKING,
	STATUS_COMPLETE = DONE,
	STATUS_FAILED = FAILED,
	STATUS_SUCCESSEFUL = DONEALL,
	STATUS_DELAYED = DONEPARTIAL,
	STATUS_PARTIAL_FAILURE = DONEPARTIAL,
	STATUS_EXPIRED = DONENONE,
	STATUS_NOT_FOUND = DONENONE,
	STATUS_AWAITING = DONEUNKNOWN,
	STATUS_TIMED_OUT_OFFLINE = DONEUNKNOWN,
	STATUS_UNSCHEDULED = HOLD,
	STATUS_UNSENT = HOLD,
	STATUS_DO_NOW = DO_NOW,
	STATUS_CANCELED_BY_USER = FAILED_DONTRETRY,
	STATUS_ACTIVE = PULL_AVAILABLE,
	STATUS_NO_NOTIFY_DEVICE = INVALID,
	CANCELED = CANCEL_REQUESTED,
	STATUS_CORRUPTED = FAILED_EXCEPTION,
	STATUS_ARCHIVED = DISABLED,
	STATUS_CANCELED = CANCEL_REQUESTED,
	// The names 007's task status checks use: active (being handed out), failed, pending,
	// succeeded (all, or some with a warning), pull, do now and on hold.
	Bulk = WORKING,
	WOLBulk = WORKING,
	Failed = FAILED,
	MACCancel = FAILED_DONTRETRY,
	AgentCancel = FAILED_DONTRETRY,
	Canceled = CANCEL_REQUESTED,
	InProgCanceled = CANCEL_REQUESTED,
	Interrupted = SERVICESTOP,
	Issues = DONENONE,
	BandwidthWindowExpired = DONEUNKNOWN,
	Pending = WAITING,
	DoNow = DO_NOW,
	AllOK = DONEALL,
	Warning = DONEPARTIAL,
	Pull = PULL_AVAILABLE,
	OnHold = HOLD,
	// 038's name for a task given no status yet.
	NO_STATUS = WAITING,
	// 097's names: a task made available for pull, pushed to its machines, or aborted.
	STATUS_PULLED = PULL_AVAILABLE,
	STATUS_PUSHED = DONE,
	STATUS_ABORTED = FAILED
}
[ComVisible(true)]
public enum WOKEUP
{
	/// <summary>
	/// FALSE and TRUE take 0 and 1, so they line up with an int converted from a bool; 2 and 3
	/// carry states a bool cannot.
	/// </summary>
	FALSE =0,
	TRUE=1,
	TRUE_NEED_SLEEP=2,
	SLEEP_FAILED=3
}
[ComVisible(true)] 
public enum ScriptTableResults {
        /// <summary>
        /// OK is 0 and every other result is negative, so any result below zero marks failure.
        /// </summary>
        OK = 0, 
        DOES_NOT_EXIST = -1, 
        ACCESS_DENIED = -2,
        ERROR = -3
}

} // end Databse namespace

namespace CyviVia.ManagementSuite.Database.Tasks
{

/// <summary>
/// The interface is dual, so COM clients may call it through IDispatch or the vtable, and the fixed
/// Guid is its COM identity. The three Resolve methods return arrays of the same id pair that
/// InsertResolvedMachine takes along with a task id.
/// </summary>
[Guid("C22B8430-99A8-4bf0-8A50-C62F2469C508")]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[ComVisible(true)] 
public interface ITaskMachineResolution
{
	ResolvedTaskMachine[] ResolveLDAPUsers(int taskId);
	ResolvedTaskMachine[] ResolveLDAPMachines(int taskId, bool useCanonicalNames);
	ResolvedTaskMachine[] ResolveLDAPGroups(int taskId);
	bool InsertResolvedMachine(int apmPolicyUsersIdn, int computerIdn, int taskId);
	bool CleanupOrphanedLDAPTaskMachines(int taskId, bool useCanonicalNames);
	bool InsertStatusOnlyTaskMachine(int computerIdn, int taskId);
	bool ResolveCanonicalNamesForMachines(int taskid);
	bool ResolveCanonicalNamesForAllComputers();
	bool UpgradeCanonicalNamesToUpperCase();
}

[ComVisible(true)] 
public struct ResolvedTaskMachine
{
	/// <summary>
	/// Both fields are ints whose names match InsertResolvedMachine's first two parameters.
	/// </summary>
	public int apmPolicyUsersIdn;
	public int computerIdn;
}

}
