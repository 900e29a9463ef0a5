/*
 * Lists the identifiers used to pick SQL statements, which TaskLog passes to DelegatedSql.GetSql.
 * Only the first member has an explicit value, 0, and each later member is one more than the
 * member before it. The numeric values therefore depend only on declaration order, not on the
 * grouping comments.
 */
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Database.Tasks;
using TaskObj = CyviVia.ManagementSuite.SoftwareDistribution.Data.DelegatedTasks.DelegatedTask;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	/// <summary>
	/// Because values are implicit, inserting or removing a member shifts every value after it. For
	/// example, TaskLogInsertByTaskId is 9, following UniqueMethodNameForUser at 8, and adding a
	/// member above it would make it 10. Any code or stored data that relies on the numbers would
	/// then change meaning.
	/// </summary>
	public enum Sql
	{
		PackageFilesDeleteByPackageId = 0,
		MethodById,
		MulticastById,
		UniquePackageName,
		UniquePackageNameExceptItem,
		UniquePackageNameForUser,
		UniqueMethodName,
		UniqueMethodNameExceptItem,
		UniqueMethodNameForUser,
	
		/// <summary>
		/// TaskLog.WriteLog sends insert parameters as task id, computer id, log and update
		/// parameters as log, task id, computer id. The get statement receives task id then
		/// computer id, and the computers statement receives only the task id.
		/// </summary>
		TaskLogInsertByTaskId,
		TaskLogUpdateByTaskId,
		TaskLogGetByTaskId,
		ComputersWithLogsByTaskId,
	
		CmdLineUpdate,
		CmdLineInsert,
		CmdLineDeleteAll,
		CmdLineSelect,
		CmdLineSelectAll,

		TaskMachineCountByStatus,
		TaskMachineCountByStatusScoped,
		GetAllTargetedPreReqQueries,
		GetTaskCountByQueryId,
		RemoveNonLdapResolvedMachinesFromTask,
		SelectLastHashClearTime,
		UpdateLastHashClearTime,
		GetDependentPreReqPackages,
		GetDependentPreReqQueries,

		GetScheduledQueries,
		RemoveScheduledQuery,
		GetUnresolvedMachineQueryCount,
		GetUnresolvedLDAPQueryCount,
		DeleteScheduledQueriesTemp,
		InsertScheduledQueriesTemp,
		SelectScheduledQueriesTargets,
		DeletePreviouslyTargetedMachines,
		DeletePreviouslyTargetedMachineLogs,
		SelectScheduledQueriesTemp,
		UpdatePreviouslyTargetedMachines,
		SelectldTaskMachineWhereNotInScheduledQueriesTemp,
		InsertTaskMachine,
		UpdateStatusOnlyMachines,
		DeleteComputerOfPreviouslyTargetedLdapObjects,
		DeletePreviouslyTargetedLdapObjects,
		SelectLdapObjectsNotInScheduledQueriesTemp,
		InsertLdapObject,
		UpdatePreviouslyTargetedLdapObjects,
		ScheduledQueryLdapObjectToUpdate,
		RemoveUnlinkedSatusOnlyMachineLogs,
		RemoveUnlinkedStatusOnlyMachines,
		FindTasksAssociatedWithQuery,
		DeviceGroupExists,
		DatabaseQueryExists,
		LDAPQueryExists,

		GetTaskConfigurations,
		GetSnapins,
		DoesTaskContentExist,
		InsertTaskContent,
		UpdateTaskContent,
		DeleteAllTaskContent,
		DeleteTaskContentByType,
		PurgeTaskContentType,
		GetOrderedTaskContent,
		TaskContentUsageCheck,

		TaskSummarySelectBase,
		UserTaskSummaryClause,
		UserAndCommonTaskSummaryClause,
		AllTaskSummaryClause,
		CommonTaskSummaryClause,
		AllPoliciesTaskSummaryClause,
		IndividualTaskSummaryClause,
		GetScheduledQueriesByTaskStatus,
		GetScheduledTaskIdsByStatus,

		GetPreferredServerByName,
		GetAllPreferredServerNamesAndIPAddressRanges,
		FindPreferredServerIPLimitByIPAddress,
		InsertPreferredServerIPLimit,
		UpdatePreferredServerIPLimit,
		DeletePreferredServerIPLimit,
		DeleteAllPreferredServerIPLimit,
		SelectAllPreferredServerIPLimit,
		GetAllPreferredServersWithIPAddress,

		// For dynamic group interface use
		FindGroupByName,
		FindGroupByNameAndUser,

		//////////////////////////////////////////
		// Tasks
		GetTaskSnapin,
		GetTaskSnapinByName,

		//////////////////////////////////////////
		// Delegation
		InsertDelegatedTask,
		UpdateDelegatedTask,
		FindDelegatedTaskByDelegator,
		FindDelegatedTaskById,
		FindDelegatedStatus,
		InsertDelegatedStatus,
		UpdateDelegatedStatus,
		GetCoreBySystemId,
		SchemaVersionBySystemId,

		DelegatedStatusSelectComputers,
		DelegatedStatusMachineInsert,

		DelegatedStatusUpdateMachineStatus,
		DelegatedStatusUpdateWorkingMachines,

		DelegatedTaskPxeStatusAddMachines,
		DelegatedTaskPxeStatusUpdate,

		/// <summary>
		/// TaskLog.DeleteLog passes this identifier with TaskLogId as the single parameter. The
		/// Delegated entries that follow repeat the task log names above under separate values.
		/// </summary>
		TaskLogDeleteEntry,
		DelegatedTaskLogInsertByTaskId,
		DelegatedTaskLogUpdateByTaskId,
		DelegatedTaskLogGetByTaskId,
		DelegatedTaskLogDeleteEntry,
		DelegatedComputersWithLogsByTaskId,
		DelegatedTaskUpdateStatus,
		GetAllCores,

		//OSDHW specific sql
		DelegatedTaskUpdate,

		//RemoteOperation specific sql
		DelegatedTaskRemoteOperationUpdate,

		/// <summary>
		/// These sit after the delegation block, so their values follow from everything declared
		/// above them, not from the matching CmdLine group earlier.
		/// </summary>
		DelegatedCmdLineInsert,
		DelegatedCmdLineUpdate,
		DelegatedCmdLineSelect,
		DelegatedCmdLineSelectAll,

		TaskFilesSelectForTask,
		TaskFilesUpdate,
		TaskFilesInsert,
		TaskFilesDelete,
		TaskFilesDeleteTask,
		TaskFilesSelectAllFiles,

		TaskAllowedMachinesSelect,
		TaskAllowedMachinesInsert,
		TaskAllowedMachinesByScope,
		PreReqResolvedComputers,
		TaskAllowedMachinesDelete,

		DelegatedTaskAllTasksForPolicy,
		DelegatedTaskUpdateNonCanceledStatus,
		TaskUpdateNonCanceledStatus,

		GetCountOfLDAPUserResolvedTargets,
		GlobalSchedulerLoadMachines,

		TaskSummaryExeFilterClause,
		TaskSummaryScriptTypeClause,

		ProxyTaskGet,
		ProxyTaskGetCount,
		ProxyTaskGetById,
		ProxyTaskAdd,
		ProxyTaskUpdate,
		ProxyTaskDelete,

		UpdateTaskLimitByAllowedMachines,

		SWDTaskPolicyInfo,
		/// <summary>
		/// The trailing comma is allowed; new members appended here keep every existing value
		/// unchanged.
		/// </summary>
		LostApmLDAPStatus,

		DelegatedCmdLineDeleteAll,
	}
}
