/*
 * Maps each query identifier to two SQL text templates, one for Oracle and one for SQL Server, and
 * returns the one that matches the rollup database. A static constructor fills two private lookup
 * tables once, before any call to GetQuery, from string fields that C# has already initialized by
 * then. Templates reach the linked server either through Oracle database-link syntax (TABLE@{0})
 * or through SQL Server four-part names ([{0}].[{1}].[{2}].TABLE). The caller must therefore fill
 * the brace placeholders with arguments shaped for the dialect that was chosen, and then bind the
 * ? markers in the order they appear. Several inserts have no duplicate check, so the matching
 * delete has to run before them.
 */
using CyviVia.ManagementSuite.Database;
using System.Collections;

namespace CyviVia.Scheduler.GlobalScheduler.Synchronization
{
	/// <summary>
	/// Holds only static state, so no instance is ever needed; the first use of any member runs the
	/// static constructor that fills both lookup tables.
	/// </summary>
	public class Sql
	{
		/// <summary>
		/// Registers every QueryId in both tables. C# runs the static field initializers below
		/// before this body, so the template fields already hold their text when they are read
		/// here. Registering one id twice makes Dictionary.Add throw. That exception surfaces as a
		/// TypeInitializationException on the first use of Sql and leaves the whole class unusable.
		/// </summary>
		static Sql()
		{
			// This entry and the DeleteTaskAllowedMachinesByIds entry point at two fields whose
			// text is character-for-character the same; both expect a task id list in {1}.
			oracleQueries.Add(QueryId.DeleteTaskAllowedMachines, DeleteTaskAllowedMachinesOracle);
			oracleQueries.Add(QueryId.DeleteDelegatedApmCmdsByIds, DeleteDelegatedApmCmdsOracleByIds);
			oracleQueries.Add(QueryId.DeleteDelegatedBnfMacrosByIds, DeleteDelegatedBnfMacrosOracleByIds);
			oracleQueries.Add(QueryId.DeleteDelegatedLDAPTargetsByIds, DeleteDelegatedLDAPTargetsOracleByIds);
			oracleQueries.Add(QueryId.DeleteDelegatedTaskFilesByIds, DeleteDelegatedTaskFilesOracleByIds);
			oracleQueries.Add(QueryId.DeleteTaskAllowedMachinesByIds, DeleteTaskAllowedMachinesOracleByIds);
			oracleQueries.Add(QueryId.DeleteDelegatedTaskMachineLogByIds, DeleteDelegatedTaskMachineLogOracleByIds);
			oracleQueries.Add(QueryId.DeleteDelegatedTaskMachinesByIds, DeleteDelegatedTaskMachinesOracleByIds);
			oracleQueries.Add(QueryId.DeleteDelegatedStatusByIds, DeleteDelegatedStatusOracleByIds);
			oracleQueries.Add(QueryId.DeleteDeletedTasks, DeleteDeletedTasksOracle);
			oracleQueries.Add(QueryId.DeleteTaskFiles, DeleteTaskFilesOracle);
			oracleQueries.Add(QueryId.DeleteTaskMachines, DeleteTaskMachinesOracle);
			oracleQueries.Add(QueryId.DeleteTaskMachineLogs, DeleteTaskMachineLogsOracle);
			oracleQueries.Add(QueryId.DeleteTaskMachineLogsByTaskIds, DeleteTaskMachineLogsByTaskIdsOracle);
			oracleQueries.Add(QueryId.GetDeletedTasks, GetDeletedTasksOracle);
			oracleQueries.Add(QueryId.GetDelegatedTaskIdsByCoreName, GetDelegatedTaskIdsByCoreNameOracle);
			oracleQueries.Add(QueryId.GetDelegatedStatus, GetDelegatedStatusOracle);
			oracleQueries.Add(QueryId.GetDelegatedStatusByTaskId, GetDelegatedStatusByTaskIdOracle);
			oracleQueries.Add(QueryId.InsertTaskFiles, InsertTaskFilesOracle);
			oracleQueries.Add(QueryId.InsertTaskPolicyUsers, InsertTaskPolicyUsersOracle);
			oracleQueries.Add(QueryId.InsertTaskAllowedMachines, InsertTaskAllowedMachinesOracle);
			oracleQueries.Add(QueryId.InsertTaskLDAPTargets, InsertTaskLDAPTargetsOracle);
			oracleQueries.Add(QueryId.DeleteTaskLDAPTargets, DeleteTaskLDAPTargetsOracle);
			oracleQueries.Add(QueryId.InsertTaskMachines, InsertTaskMachinesOracle);
			oracleQueries.Add(QueryId.InsertTaskMachineLogs, InsertTaskMachineLogsOracle);
			oracleQueries.Add(QueryId.InsertTaskMachineLogsByTaskIds, InsertTaskMachineLogsByTaskIdsOracle);
			oracleQueries.Add(QueryId.InsertTaskStatus, InsertTaskStatusOracle);
			oracleQueries.Add(QueryId.UpdateDelegatedTaskStatus, UpdateDelegatedTaskStatusOracle);
			oracleQueries.Add(QueryId.CancelDelegatedTasks, CancelDelegatedTasksOracle);
			oracleQueries.Add(QueryId.CancelDelegatedTaskMachines, CancelDelegatedTaskMachinesOracle);
			// GetLinkInfo and GetTaskFiles carry no dialect-specific syntax, so the same field is
			// registered in both tables.
			oracleQueries.Add(QueryId.GetLinkInfo, GetLinkInfo);
			oracleQueries.Add(QueryId.GetTaskFiles, GetTaskFiles);

			// Mirrors the Oracle registrations id for id, so GetQuery finds an entry whichever
			// database is in use.
			sqlSvrQueries.Add(QueryId.DeleteTaskAllowedMachines, DeleteTaskAllowedMachinesSQL);
			sqlSvrQueries.Add(QueryId.DeleteDelegatedApmCmdsByIds, DeleteDelegatedApmCmdsSQLByIds);
			sqlSvrQueries.Add(QueryId.DeleteDelegatedBnfMacrosByIds, DeleteDelegatedBnfMacrosSQLByIds);
			sqlSvrQueries.Add(QueryId.DeleteDelegatedLDAPTargetsByIds, DeleteDelegatedLDAPTargetsSQLByIds);
			sqlSvrQueries.Add(QueryId.DeleteDelegatedTaskFilesByIds, DeleteDelegatedTaskFilesSQLByIds);
			sqlSvrQueries.Add(QueryId.DeleteTaskAllowedMachinesByIds, DeleteTaskAllowedMachinesSQLByIds);
			sqlSvrQueries.Add(QueryId.DeleteDelegatedTaskMachineLogByIds, DeleteDelegatedTaskMachineLogSQLByIds);
			sqlSvrQueries.Add(QueryId.DeleteDelegatedTaskMachinesByIds, DeleteDelegatedTaskMachinesSQLByIds);
			sqlSvrQueries.Add(QueryId.DeleteDelegatedStatusByIds, DeleteDelegatedStatusSQLByIds);
			sqlSvrQueries.Add(QueryId.DeleteDeletedTasks, DeleteDeletedTasksSQL);
			sqlSvrQueries.Add(QueryId.DeleteTaskFiles, DeleteTaskFilesSQL);
			sqlSvrQueries.Add(QueryId.DeleteTaskMachines, DeleteTaskMachinesSQL);
			sqlSvrQueries.Add(QueryId.DeleteTaskMachineLogs, DeleteTaskMachineLogsSQL);
			sqlSvrQueries.Add(QueryId.DeleteTaskMachineLogsByTaskIds, DeleteTaskMachineLogsByTaskIdsSQL);
			sqlSvrQueries.Add(QueryId.GetDeletedTasks, GetDeletedTasksSQL);
			sqlSvrQueries.Add(QueryId.GetDelegatedTaskIdsByCoreName, GetDelegatedTaskIdsByCoreNameSQL);
			sqlSvrQueries.Add(QueryId.GetDelegatedStatus, GetDelegatedStatusSQL);
			sqlSvrQueries.Add(QueryId.GetDelegatedStatusByTaskId, GetDelegatedStatusByTaskIdSQL);
			sqlSvrQueries.Add(QueryId.InsertTaskFiles, InsertTaskFilesSQL);
			sqlSvrQueries.Add(QueryId.InsertTaskPolicyUsers, InsertTaskPolicyUsersSQL);
			sqlSvrQueries.Add(QueryId.InsertTaskAllowedMachines, InsertTaskAllowedMachinesSQL);
			sqlSvrQueries.Add(QueryId.InsertTaskLDAPTargets, InsertTaskLDAPTargetsSQL);
			sqlSvrQueries.Add(QueryId.DeleteTaskLDAPTargets, DeleteTaskLDAPTargetsSQL);
			sqlSvrQueries.Add(QueryId.InsertTaskMachines, InsertTaskMachinesSQL);
			sqlSvrQueries.Add(QueryId.InsertTaskMachineLogs, InsertTaskMachineLogsSQL);
			sqlSvrQueries.Add(QueryId.InsertTaskMachineLogsByTaskIds, InsertTaskMachineLogsByTaskIdsSQL);
			sqlSvrQueries.Add(QueryId.InsertTaskStatus, InsertTaskStatusSQL);
			sqlSvrQueries.Add(QueryId.UpdateDelegatedTaskStatus, UpdateDelegatedTaskStatusSQL);
			sqlSvrQueries.Add(QueryId.CancelDelegatedTasks, CancelDelegatedTasksSQL);
			sqlSvrQueries.Add(QueryId.CancelDelegatedTaskMachines, CancelDelegatedTaskMachinesSQL);
			sqlSvrQueries.Add(QueryId.GetLinkInfo, GetLinkInfo);
			sqlSvrQueries.Add(QueryId.GetTaskFiles, GetTaskFiles);
		}

		/// <summary>
		/// Returns template text that still contains its brace placeholders and ? markers. Asking
		/// for an id that was never registered returns null rather than throwing, because the
		/// lookup goes through DictionaryBase's Hashtable.
		/// </summary>
		public static string GetQuery(DatabaseInfo dbInfo, QueryId queryId)
		{
			// Only a value of exactly true selects the Oracle forms; any other value falls through
			// to the SQL Server forms.
			if(dbInfo.RollupDatabase.IsOracle == true)
			{
				return oracleQueries[queryId];
			}
			return sqlSvrQueries[queryId];
		}

		/// <summary>
		/// Typed wrapper over DictionaryBase that limits keys to QueryId and values to string, so
		/// neither lookup table needs casts at the call sites.
		/// </summary>
		private class QueryCollection : System.Collections.DictionaryBase
		{
			public string this[QueryId key]
			{
				get
				{
					// A key that is not present yields null from the underlying Hashtable, and the
					// cast passes that null through without an exception.
					return (string)Dictionary[key];
				}
			}

			public void Add(QueryId key, string value)
			{
				// A duplicate key throws ArgumentException; see the constructor for what that does
				// to the class.
				Dictionary.Add(key, value);
			}
		}

		/// <summary>
		/// Written only by the static constructor and read only by GetQuery afterwards.
		/// </summary>
		static QueryCollection oracleQueries = new QueryCollection();
		static QueryCollection sqlSvrQueries = new QueryCollection();


		/// <summary>
		/// Every member must be added to both tables in the constructor. Otherwise GetQuery returns
		/// null for that member under one of the two dialects.
		/// </summary>
		public enum QueryId
		{
			DeleteTaskAllowedMachines,
			/// <summary>
			/// This entry and the ByIds deletes below it each clear one remote child table for a
			/// pasted list of delegated task ids. The list goes into {1} on Oracle and {3} on SQL
			/// Server. An empty list produces IN (), which neither database accepts.
			/// </summary>
			DeleteDelegatedApmCmdsByIds,
			DeleteDelegatedBnfMacrosByIds,
			DeleteDelegatedLDAPTargetsByIds,
			DeleteDelegatedTaskFilesByIds,
			DeleteTaskAllowedMachinesByIds,
			DeleteDelegatedTaskMachineLogByIds,
			DeleteDelegatedTaskMachinesByIds,
			DeleteDelegatedStatusByIds,
			/// <summary>
			/// Removes the given rows from the remote DELEGATEDTASK table itself. The id list is
			/// usually the result of GetDeletedTasks, and running the child-table deletes first
			/// leaves no remote rows that refer to the removed tasks.
			/// </summary>
			DeleteDeletedTasks,
			/// <summary>
			/// Clears every remote file row that belongs to any delegated task of the core named by
			/// the single ? parameter, compared case-insensitively. InsertTaskFiles has no
			/// duplicate check, so this delete must run before it.
			/// </summary>
			DeleteTaskFiles,
			DeleteTaskMachines,
			/// <summary>
			/// Works only on the local DISTRIBUTIONTASKLOG table and takes no link placeholder. It
			/// removes rows whose COMPUTER_IDN ANDed with 2145386496 equals the ? value. With ? =
			/// 4194304, a row with COMPUTER_IDN 4194349 masks to 4194304 and is deleted, while a
			/// row with 45 masks to 0 and is kept.
			/// </summary>
			DeleteTaskMachineLogs,
			/// <summary>
			/// Same filter as DeleteTaskMachineLogs, further limited to LD_TASK_IDN values in the
			/// pasted list ({1} on Oracle, {3} on SQL Server).
			/// </summary>
			DeleteTaskMachineLogsByTaskIds,
			/// <summary>
			/// Anti-join that returns the remote delegated tasks whose DELEGATINGTASK_IDN has no
			/// row left in local LD_TASK. Here the core name is compared exactly, without the UPPER
			/// used in most other templates.
			/// </summary>
			GetDeletedTasks,
			/// <summary>
			/// Returns the distinct remote delegated task ids for one core, matched
			/// case-insensitively on the single ? parameter.
			/// </summary>
			GetDelegatedTaskIdsByCoreName,
			/// <summary>
			/// Despite its name, this writes rather than reads. It copies remote status columns
			/// into local LD_TASK_MACHINE rows whose COMPUTER_IDN, masked with 2097151, equals the
			/// remote COMPUTER_IDN. For example, local 4194349 masks to 45 and matches remote 45.
			/// Oracle does this with a MERGE that has only a WHEN MATCHED branch, and SQL Server
			/// with UPDATE ... FROM. In both forms, local rows without a remote match are left
			/// unchanged.
			/// </summary>
			GetDelegatedStatus,
			/// <summary>
			/// Same update as GetDelegatedStatus, restricted to local LD_TASK_IDN values in the
			/// pasted list ({1} on Oracle, {3} on SQL Server).
			/// </summary>
			GetDelegatedStatusByTaskId,
			/// <summary>
			/// Copies every local TASKFILES row to the remote table once for each delegated task of
			/// the core whose DELEGATINGTASK_IDN equals the file's task. The core name is compared
			/// exactly.
			/// </summary>
			InsertTaskFiles,
			/// <summary>
			/// Takes no ? parameters. Through a right outer join, it keeps only the local user name
			/// and object type pairs with no case-insensitive match on the remote side and inserts
			/// those pairs, so running it again adds nothing. InsertTaskLDAPTargets can only map
			/// users that already exist remotely, so this insert must run first.
			/// </summary>
			InsertTaskPolicyUsers,
			/// <summary>
			/// Binds two ? markers in this order: the core name, then a bit mask. A local row is
			/// copied when its COMPUTER_IDN shares any bit with that mask. The copied COMPUTER_IDN
			/// is masked with 2097151.
			/// </summary>
			InsertTaskAllowedMachines,
			/// <summary>
			/// Translates each local APM_POLICY_USERS_IDN into the remote id by matching USER_NAME
			/// and OBJECT_TYPE exactly. Targets whose user has no remote row are skipped without
			/// error. The NOT EXISTS check stops pairs that are already present from being inserted
			/// twice.
			/// </summary>
			InsertTaskLDAPTargets,
			/// <summary>
			/// Deletes the remote targets of the core whose task and user pair no longer has a
			/// matching local LD_LDAP_TARGETS row. The core name is bound twice, once for the outer
			/// query and once for the NOT EXISTS subquery. Oracle deletes through an inline view,
			/// while SQL Server joins the table to the derived set TOBEDELETED on both keys.
			/// </summary>
			DeleteTaskLDAPTargets,
			/// <summary>
			/// Binds two ? markers in this order: the value that COMPUTER_IDN masked with
			/// 2145386496 must equal, then the core name. This is the reverse of the order in
			/// InsertTaskAllowedMachines. With ? = 4194304, local machine 4194349 qualifies and is
			/// copied as 45.
			/// </summary>
			InsertTaskMachines,
			/// <summary>
			/// Copies remote machine logs into local DISTRIBUTIONTASKLOG under the local delegating
			/// task id. The local COMPUTER_IDN is rebuilt from the remote id masked with 2097151
			/// plus an offset: Oracle uses + with {1}, and SQL Server uses | with {3}. Both give
			/// the same result when the offset has no bits below 2097152; for example, remote 37
			/// with offset 4194304 gives 4194341 either way. There is no duplicate check, so
			/// DeleteTaskMachineLogs must run first.
			/// </summary>
			InsertTaskMachineLogs,
			/// <summary>
			/// Same copy as InsertTaskMachineLogs, limited to delegating task ids in a second
			/// pasted list ({2} on Oracle, {4} on SQL Server).
			/// </summary>
			InsertTaskMachineLogsByTaskIds,
			/// <summary>
			/// The core name is pasted inside single quotes through {1} on Oracle or {3} on SQL
			/// Server, so this template has no ? markers to bind.
			/// </summary>
			InsertTaskStatus,
			/// <summary>
			/// Both the new status and the delegating task id are pasted in ({1} and {2} on Oracle,
			/// {3} and {4} on SQL Server), and nothing is bound as a parameter.
			/// </summary>
			UpdateDelegatedTaskStatus,
			/// <summary>
			/// Binds three ? markers in this order: the new remote TaskStatus, the exact core name,
			/// and the local Task_Status that selects which LD_TASK rows count.
			/// </summary>
			CancelDelegatedTasks,
			/// <summary>
			/// Has no parameters and no core name filter, so it touches every matching status row
			/// behind the link. It sets MachineStatus to 8 only on rows whose current MachineStatus
			/// is in the listed set and whose task's TaskStatus is in the other listed set.
			/// </summary>
			CancelDelegatedTaskMachines,
			/// <summary>
			/// Reads the local METASYSTEMS table and skips rows with SYSTEM_IDN of 0 or less. It
			/// has no placeholders, so the text can be used as it stands.
			/// </summary>
			GetLinkInfo,
			/// <summary>
			/// Uses unqualified table names, so it reads DELEGATEDTASKFILES and DELEGATEDTASK in
			/// whatever database the command's connection points at. Each file row is returned with
			/// its task's core name and delegating task id.
			/// </summary>
			GetTaskFiles
		}


		/// <summary>
		/// In the Oracle forms, {0} is the database link name after @, and id lists or offsets
		/// start at {1}. Tables without @ are local to the rollup database. The ? markers are bound
		/// positionally, in the order they appear in the text.
		/// </summary>
		internal static string
			DeleteTaskAllowedMachinesOracle = "DELETE FROM DELEGATEDALLOWEDMACHINES@{0} WHERE DELEGATEDTASK_IDN IN ({1})",
			DeleteDelegatedApmCmdsOracleByIds = "DELETE FROM DELEGATEDAPMCMDS@{0} WHERE DELEGATEDTASK_IDN IN ({1})",
			DeleteDelegatedBnfMacrosOracleByIds = "DELETE FROM DELEGATEDBNFMACROS@{0} WHERE DELEGATEDTASK_IDN IN ({1})",
			DeleteDelegatedLDAPTargetsOracleByIds = "DELETE FROM DELEGATEDLDAPTARGETS@{0} WHERE DELEGATEDTASK_IDN IN ({1})",
			DeleteDelegatedTaskFilesOracleByIds = "DELETE FROM DELEGATEDTASKFILES@{0} WHERE DELEGATEDTASK_IDN IN ({1})",
			DeleteTaskAllowedMachinesOracleByIds = "DELETE FROM DELEGATEDALLOWEDMACHINES@{0} WHERE DELEGATEDTASK_IDN IN ({1})",
			DeleteDelegatedTaskMachineLogOracleByIds = "DELETE FROM DELEGATEDTASKMACHINELOG@{0} WHERE DELEGATEDTASK_IDN IN ({1})",
			DeleteDelegatedTaskMachinesOracleByIds = "DELETE FROM DELEGATEDTASKMACHINES@{0} WHERE DELEGATEDTASK_IDN IN ({1})",
			DeleteDelegatedStatusOracleByIds = "DELETE FROM DELEGATEDSTATUS@{0} WHERE DELEGATEDTASK_IDN IN ({1})",
			DeleteDeletedTasksOracle = "DELETE FROM DELEGATEDTASK@{0} WHERE DELEGATEDTASK_IDN IN ({1})",
			DeleteTaskFilesOracle = "DELETE FROM DELEGATEDTASKFILES@{0} WHERE DELEGATEDTASK_IDN IN (SELECT DISTINCT DELEGATEDTASK_IDN FROM DELEGATEDTASK@{0} WHERE UPPER(DELEGATINGCORENAME) = UPPER(?))",
			DeleteTaskMachinesOracle = "DELETE FROM DELEGATEDTASKMACHINES@{0} WHERE DELEGATEDTASK_IDN IN ({1})",
			DeleteTaskMachineLogsOracle = "DELETE FROM DISTRIBUTIONTASKLOG WHERE COMPUTER_IDN IN (SELECT DISTINCT COMPUTER_IDN FROM DISTRIBUTIONTASKLOG WHERE BITAND(COMPUTER_IDN, 2145386496) = ?)",
			DeleteTaskMachineLogsByTaskIdsOracle = "DELETE FROM DISTRIBUTIONTASKLOG WHERE COMPUTER_IDN IN (SELECT DISTINCT COMPUTER_IDN FROM DISTRIBUTIONTASKLOG WHERE BITAND(COMPUTER_IDN, 2145386496) = ?) AND LD_TASK_IDN IN ({1})",


			GetDeletedTasksOracle = "SELECT DISTINCT DT.DELEGATEDTASK_IDN FROM " +
			"DELEGATEDTASK@{0} DT " +
			"LEFT OUTER JOIN LD_TASK LT ON DT.DELEGATINGTASK_IDN = LT.LD_TASK_IDN " +
			"WHERE LT.LD_TASK_IDN IS NULL AND DELEGATINGCORENAME = ?",

			GetDelegatedTaskIdsByCoreNameOracle = "SELECT DISTINCT DELEGATEDTASK_IDN " +
			"FROM DELEGATEDTASK@{0} " +
			"WHERE UPPER(DELEGATINGCORENAME) = UPPER(?)",

			GetDelegatedStatusByTaskIdOracle =
			"MERGE INTO LD_TASK_MACHINE USING " +
			"(SELECT DS.MACHINESTATUS, DS.MACHINERETCODE, DS.STATUSTIME, DS.CUSTOMMESSAGE, DS.APM_POLICY_USERS_IDN, DT.DELEGATINGTASK_IDN, DS.COMPUTER_IDN " +
			"FROM DELEGATEDSTATUS@{0} DS, DELEGATEDTASK@{0} DT, LD_TASK_MACHINE " +
			"WHERE DS.COMPUTER_IDN = BITAND(LD_TASK_MACHINE.COMPUTER_IDN, 2097151) " +
			"AND DT.DELEGATEDTASK_IDN = DS.DELEGATEDTASK_IDN " +
			"AND DT.DELEGATINGTASK_IDN = LD_TASK_MACHINE.LD_TASK_IDN " +
			"AND UPPER(DT.DELEGATINGCORENAME) = UPPER(?) " +
			"AND LD_TASK_MACHINE.LD_TASK_IDN IN ({1})) TEMP " +
			"ON (BITAND(LD_TASK_MACHINE.COMPUTER_IDN, 2097151) = TEMP.COMPUTER_IDN AND LD_TASK_IDN = TEMP.DELEGATINGTASK_IDN) " +
			"WHEN MATCHED THEN UPDATE SET MAC_STATUS = TEMP.MACHINESTATUS, MAC_RETCODE = TEMP.MACHINERETCODE, STATUS_TIME = TEMP.STATUSTIME, " +
			"CUSTOM_MESSAGE = TEMP.CUSTOMMESSAGE, APM_POLICY_USERS_IDN = TEMP.APM_POLICY_USERS_IDN",

			InsertTaskFilesOracle = "INSERT INTO DELEGATEDTASKFILES@{0} (DELEGATEDTASK_IDN, SOURCEURI, DESTINATIONPATH, HASH) " +
			"SELECT DT.DELEGATEDTASK_IDN, TF.SOURCEURI, TF.DESTINATIONPATH, TF.HASH " +
			"FROM TASKFILES TF, DELEGATEDTASK@{0} DT " +
			"WHERE TF.LD_TASK_IDN = DT.DELEGATINGTASK_IDN AND DT.DELEGATINGCORENAME = ? ",

			InsertTaskAllowedMachinesOracle = "INSERT INTO DELEGATEDALLOWEDMACHINES@{0} (DELEGATEDTASK_IDN,COMPUTER_IDN) " +
			"SELECT DT.DELEGATEDTASK_IDN, BITAND(TA.COMPUTER_IDN, 2097151) " +
			"FROM DELEGATEDTASK@{0} DT, TASKALLOWEDMACHINES TA " +
			"WHERE DT.DELEGATINGTASK_IDN = TA.LD_TASK_IDN " +
			"AND UPPER(DT.DELEGATINGCORENAME) = UPPER(?) " +
			"AND 0 <> BITAND(TA.COMPUTER_IDN, ?)",

			InsertTaskPolicyUsersOracle = "INSERT INTO APM_POLICY_USERS@{0} (USER_NAME, OBJECT_TYPE) " +
			"SELECT APUR.USER_NAME, APUR.OBJECT_TYPE " +
			"FROM APM_POLICY_USERS@{0} APUC RIGHT OUTER JOIN APM_POLICY_USERS APUR " +
			"ON UPPER(APUR.USER_NAME) = UPPER(APUC.USER_NAME) AND UPPER(APUR.OBJECT_TYPE) = UPPER(APUC.OBJECT_TYPE) " +
			"WHERE APUC.USER_NAME IS NULL AND APUC.OBJECT_TYPE IS NULL",

			InsertTaskLDAPTargetsOracle = "INSERT INTO DELEGATEDLDAPTARGETS@{0} (APM_POLICY_USERS_IDN, DELEGATEDTASK_IDN) " +
			"SELECT APMC.APM_POLICY_USERS_IDN, DT.DELEGATEDTASK_IDN FROM DELEGATEDTASK@{0} DT, LD_LDAP_TARGETS LLT, APM_POLICY_USERS@{0} APMC, APM_POLICY_USERS APMR " +
			"WHERE LLT.LD_TASK_IDN = DT.DELEGATINGTASK_IDN AND APMR.USER_NAME = APMC.USER_NAME AND APMR.OBJECT_TYPE = APMC.OBJECT_TYPE " +
			"AND APMR.APM_POLICY_USERS_IDN = LLT.APM_POLICY_USERS_IDN " +
			"AND UPPER(DT.DELEGATINGCORENAME) = UPPER(?) " +
			"AND NOT EXISTS (SELECT * FROM DELEGATEDLDAPTARGETS@{0} DLDT WHERE DLDT.APM_POLICY_USERS_IDN = APMC.APM_POLICY_USERS_IDN " +
			"AND DLDT.DELEGATEDTASK_IDN = DT.DELEGATEDTASK_IDN)",

			DeleteTaskLDAPTargetsOracle = "DELETE FROM (SELECT DLDT.APM_POLICY_USERS_IDN, DLDT.DELEGATEDTASK_IDN FROM DELEGATEDLDAPTARGETS@{0} DLDT, DELEGATEDTASK@{0} DTC " +
			"WHERE \tDLDT.DELEGATEDTASK_IDN = DTC.DELEGATEDTASK_IDN " +
			"AND UPPER(DTC.DELEGATINGCORENAME) = UPPER(?) " +
			"AND NOT EXISTS (SELECT * FROM DELEGATEDTASK@{0} DT, LD_LDAP_TARGETS LLT, APM_POLICY_USERS@{0} APMC, APM_POLICY_USERS APMR " +
			"WHERE LLT.LD_TASK_IDN = DT.DELEGATINGTASK_IDN AND APMR.USER_NAME = APMC.USER_NAME AND APMR.OBJECT_TYPE = APMC.OBJECT_TYPE " +
			"AND APMR.APM_POLICY_USERS_IDN = LLT.APM_POLICY_USERS_IDN " +
			"AND UPPER(DT.DELEGATINGCORENAME) = UPPER(?) " +
			"AND DLDT.APM_POLICY_USERS_IDN = APMC.APM_POLICY_USERS_IDN " +
			"and DLDT.DELEGATEDTASK_IDN = DT.DELEGATEDTASK_IDN))",

			InsertTaskMachinesOracle = "INSERT INTO DELEGATEDTASKMACHINES@{0} (DELEGATEDTASK_IDN, COMPUTER_IDN) " +
			"SELECT DT.DELEGATEDTASK_IDN, BITAND(LTM.COMPUTER_IDN, 2097151) " +
			"FROM LD_TASK_MACHINE LTM, DELEGATEDTASK@{0} DT " +
			"WHERE (BITAND(2145386496, LTM.COMPUTER_IDN)) = ? " +
			"AND DT.DELEGATINGTASK_IDN = LTM.LD_TASK_IDN " +
			"AND UPPER(DELEGATINGCORENAME) = UPPER(?)",

			InsertTaskMachineLogsOracle = "INSERT INTO DISTRIBUTIONTASKLOG (LD_TASK_IDN, COMPUTER_IDN, LOGDATA) " +
			"SELECT DT.DELEGATINGTASK_IDN, BITAND(COMPUTER_IDN, 2097151)+{1}, DTML.LOGDATA " +
			"FROM DELEGATEDTASK@{0} DT, DELEGATEDTASKMACHINELOG@{0} DTML " +
			"WHERE UPPER(DT.DELEGATINGCORENAME) = UPPER(?) AND DT.DELEGATEDTASK_IDN = DTML.DELEGATEDTASK_IDN",

			InsertTaskMachineLogsByTaskIdsOracle = "INSERT INTO DISTRIBUTIONTASKLOG (LD_TASK_IDN, COMPUTER_IDN, LOGDATA) " +
			"SELECT DT.DELEGATINGTASK_IDN, BITAND(COMPUTER_IDN, 2097151)+{1}, DTML.LOGDATA " +
			"FROM DELEGATEDTASK@{0} DT, DELEGATEDTASKMACHINELOG@{0} DTML " +
			"WHERE UPPER(DT.DELEGATINGCORENAME) = UPPER(?) AND DT.DELEGATEDTASK_IDN = DTML.DELEGATEDTASK_IDN " +
			"AND DT.DELEGATINGTASK_IDN IN ({2})",

			InsertTaskStatusOracle = "INSERT INTO LD_TASK_MACHINE (MAC_STATUS, MAC_RETCODE, STATUS_TIME, CUSTOM_MESSAGE, APM_POLICY_USERS_IDN) " +
			"SELECT DS.MACHINESTATUS, DS.MACHINERETCODE, DS.STATUSTIME, DS.CUSTOMMESSAGE, DS.APM_POLICY_USERS_IDN " +
			"FROM DELEGATEDSTATUS@{0} DS, DELEGATEDTASK@{0} DT, LD_TASK_MACHINE LTM " +
			"WHERE DS.COMPUTER_IDN = BITAND(LTM.COMPUTER_IDN, 2097151) AND DT.DELEGATEDTASK_IDN = DS.DELEGATEDTASK_IDN " +
			"AND DT.DELEGATINGTASK_IDN = LTM.LD_TASK_IDN AND UPPER(DT.DELEGATINGCORENAME) = UPPER('{1}')",

			InsertTaskStatusByTaskIdsOracle = "INSERT INTO LD_TASK_MACHINE (MAC_STATUS, MAC_RETCODE, STATUS_TIME, CUSTOM_MESSAGE, APM_POLICY_USERS_IDN) " +
			"SELECT DS.MACHINESTATUS, DS.MACHINERETCODE, DS.STATUSTIME, DS.CUSTOMMESSAGE, DS.APM_POLICY_USERS_IDN " +
			"FROM DELEGATEDSTATUS@{0} DS, DELEGATEDTASK@{0} DT, LD_TASK_MACHINE LTM " +
			"WHERE DS.COMPUTER_IDN = BITAND(LTM.COMPUTER_IDN, 2097151) AND DT.DELEGATEDTASK_IDN = DS.DELEGATEDTASK_IDN " +
			"AND DT.DELEGATINGTASK_IDN = LTM.LD_TASK_IDN AND UPPER(DT.DELEGATINGCORENAME) = UPPER('{1}') " +
			"AND LTM.LD_TASK_IDN IN ({2})",

			UpdateDelegatedTaskStatusOracle = "UPDATE DELEGATEDTASK@{0} " +
			"SET TASKSTATUS = {1} WHERE DELEGATINGTASK_IDN = {2}",

			CancelDelegatedTasksOracle = @"UPDATE DELEGATEDTASK@{0} SET TaskStatus = ? WHERE DelegatingCoreName = ? AND DelegatingTask_IDN IN (SELECT LD_TASK_IDN FROM LD_TASK where Task_Status = ?)",

			CancelDelegatedTaskMachinesOracle = @"UPDATE DelegatedStatus@{0} SET MachineStatus = 8 WHERE DelegatedTask_IDN in (select dt.DelegatedTask_Idn from  DELEGATEDTASK@{0} dt WHERE dt.TaskStatus in (5,6,7,9)) AND MachineStatus in (0,1,4,10)";


		/// <summary>
		/// In the SQL Server forms, {0}, {1} and {2} are the linked server, database and schema
		/// parts of a four-part name. Every later placeholder therefore sits two numbers higher
		/// than in the Oracle form; for example, an id list moves from {1} to {3}. BITAND becomes
		/// the &amp; operator, and USER_NAME and HASH are bracketed so they parse as column names.
		/// The embedded line breaks and tabs count only as whitespace to the parser.
		/// </summary>
		internal static string
			DeleteTaskAllowedMachinesSQL = "DELETE FROM [{0}].[{1}].[{2}].DELEGATEDALLOWEDMACHINES WHERE DELEGATEDTASK_IDN IN ({3})",
			DeleteDelegatedApmCmdsSQLByIds = "DELETE FROM [{0}].[{1}].[{2}].DELEGATEDAPMCMDS WHERE DELEGATEDTASK_IDN IN ({3})",
			DeleteDelegatedBnfMacrosSQLByIds = "DELETE FROM [{0}].[{1}].[{2}].DELEGATEDBNFMACROS WHERE DELEGATEDTASK_IDN IN ({3})",
			DeleteDelegatedLDAPTargetsSQLByIds = "DELETE FROM [{0}].[{1}].[{2}].DELEGATEDLDAPTARGETS WHERE DELEGATEDTASK_IDN IN ({3})",
			DeleteDelegatedTaskFilesSQLByIds = "DELETE FROM [{0}].[{1}].[{2}].DELEGATEDTASKFILES WHERE DELEGATEDTASK_IDN IN ({3})",
			DeleteTaskAllowedMachinesSQLByIds = "DELETE FROM [{0}].[{1}].[{2}].DELEGATEDALLOWEDMACHINES WHERE DELEGATEDTASK_IDN IN ({3})",
			DeleteDelegatedTaskMachineLogSQLByIds = "DELETE FROM [{0}].[{1}].[{2}].DELEGATEDTASKMACHINELOG WHERE DELEGATEDTASK_IDN IN ({3})",
			DeleteDelegatedTaskMachinesSQLByIds = "DELETE FROM [{0}].[{1}].[{2}].DELEGATEDTASKMACHINES WHERE DELEGATEDTASK_IDN IN ({3})",
			DeleteDelegatedStatusSQLByIds = "DELETE FROM [{0}].[{1}].[{2}].DELEGATEDSTATUS WHERE DELEGATEDTASK_IDN IN ({3})",

			DeleteDeletedTasksSQL = "DELETE FROM [{0}].[{1}].[{2}].DELEGATEDTASK WHERE DELEGATEDTASK_IDN IN ({3})",
			DeleteTaskFilesSQL = "DELETE FROM [{0}].[{1}].[{2}].DELEGATEDTASKFILES WHERE DELEGATEDTASK_IDN IN (SELECT DISTINCT DELEGATEDTASK_IDN FROM [{0}].[{1}].[{2}].DELEGATEDTASK WHERE UPPER(DELEGATINGCORENAME) = UPPER(?))",
			DeleteTaskMachinesSQL = "DELETE FROM [{0}].[{1}].[{2}].DELEGATEDTASKMACHINES WHERE DELEGATEDTASK_IDN IN ({3})",
			DeleteTaskMachineLogsSQL = "DELETE FROM DISTRIBUTIONTASKLOG WHERE COMPUTER_IDN IN (SELECT DISTINCT COMPUTER_IDN FROM DISTRIBUTIONTASKLOG WHERE (COMPUTER_IDN & 2145386496) = ?)",
			DeleteTaskMachineLogsByTaskIdsSQL = "DELETE FROM DISTRIBUTIONTASKLOG WHERE COMPUTER_IDN IN (SELECT DISTINCT COMPUTER_IDN FROM DISTRIBUTIONTASKLOG WHERE (COMPUTER_IDN & 2145386496) = ?) AND LD_TASK_IDN IN ({3})",

			GetDelegatedTaskIdsByCoreNameSQL = "SELECT DISTINCT DELEGATEDTASK_IDN " +
			"FROM [{0}].[{1}].[{2}].DELEGATEDTASK " +
			"WHERE UPPER(DELEGATINGCORENAME) = UPPER(?)",

			GetDelegatedStatusSQL = "UPDATE LD_TASK_MACHINE SET LD_TASK_MACHINE.MAC_STATUS = DS.MACHINESTATUS, LD_TASK_MACHINE.MAC_RETCODE = DS.MACHINERETCODE, LD_TASK_MACHINE.STATUS_TIME = DS.STATUSTIME, LD_TASK_MACHINE.CUSTOM_MESSAGE = DS.CUSTOMMESSAGE, LD_TASK_MACHINE.APM_POLICY_USERS_IDN =  DS.APM_POLICY_USERS_IDN FROM " +
			"[{0}].[{1}].[{2}].DELEGATEDSTATUS DS, " +
			"[{0}].[{1}].[{2}].DELEGATEDTASK DT " +
			"WHERE (LD_TASK_MACHINE.COMPUTER_IDN & 2097151) = DS.COMPUTER_IDN " +
			"AND LD_TASK_MACHINE.LD_TASK_IDN = DT.DELEGATINGTASK_IDN " +
			"AND DT.DELEGATEDTASK_IDN = DS.DELEGATEDTASK_IDN AND DT.DELEGATINGTASK_IDN = LD_TASK_MACHINE.LD_TASK_IDN " +
			"AND UPPER(DT.DELEGATINGCORENAME) = UPPER(?)",

			GetDelegatedStatusOracle = "MERGE INTO LD_TASK_MACHINE USING " +
			"(SELECT DS.MACHINESTATUS, DS.MACHINERETCODE, DS.STATUSTIME, DS.CUSTOMMESSAGE, DS.APM_POLICY_USERS_IDN, DT.DELEGATINGTASK_IDN, DS.COMPUTER_IDN " +
			"FROM DELEGATEDSTATUS@{0} DS, DELEGATEDTASK@{0} DT, LD_TASK_MACHINE " +
			"WHERE DS.COMPUTER_IDN = BITAND(LD_TASK_MACHINE.COMPUTER_IDN, 2097151) " +
			"AND DT.DELEGATEDTASK_IDN = DS.DELEGATEDTASK_IDN " +
			"AND DT.DELEGATINGTASK_IDN = LD_TASK_MACHINE.LD_TASK_IDN " +
			"AND UPPER(DT.DELEGATINGCORENAME) = UPPER(?)) TEMP " +
			"ON (BITAND(LD_TASK_MACHINE.COMPUTER_IDN, 2097151) = TEMP.COMPUTER_IDN AND LD_TASK_IDN = TEMP.DELEGATINGTASK_IDN) " +
			"WHEN MATCHED THEN UPDATE SET MAC_STATUS = TEMP.MACHINESTATUS, MAC_RETCODE = TEMP.MACHINERETCODE, STATUS_TIME = TEMP.STATUSTIME, " +
			"CUSTOM_MESSAGE = TEMP.CUSTOMMESSAGE, APM_POLICY_USERS_IDN = TEMP.APM_POLICY_USERS_IDN",

			GetDelegatedStatusByTaskIdSQL = "UPDATE LD_TASK_MACHINE SET LD_TASK_MACHINE.MAC_STATUS = DS.MACHINESTATUS, LD_TASK_MACHINE.MAC_RETCODE = DS.MACHINERETCODE, LD_TASK_MACHINE.STATUS_TIME " +
			"= DS.STATUSTIME, LD_TASK_MACHINE.CUSTOM_MESSAGE = DS.CUSTOMMESSAGE, LD_TASK_MACHINE.APM_POLICY_USERS_IDN =  DS.APM_POLICY_USERS_IDN FROM " +
			"[{0}].[{1}].[{2}].DELEGATEDSTATUS DS, " +
			"[{0}].[{1}].[{2}].DELEGATEDTASK DT " +
			"WHERE DS.COMPUTER_IDN = (LD_TASK_MACHINE.COMPUTER_IDN & 2097151) " +
			"AND DT.DELEGATEDTASK_IDN = DS.DELEGATEDTASK_IDN " +
			"AND DT.DELEGATINGTASK_IDN = LD_TASK_MACHINE.LD_TASK_IDN " +
			"AND UPPER(DT.DELEGATINGCORENAME) = UPPER(?) " +
			"AND LD_TASK_MACHINE.LD_TASK_IDN IN ({3})",

			GetDeletedTasksSQL = "SELECT DISTINCT DT.DELEGATEDTASK_IDN FROM " +
			"[{0}].[{1}].[{2}].DELEGATEDTASK DT " +
			"LEFT OUTER JOIN LD_TASK LT ON DT.DELEGATINGTASK_IDN = LT.LD_TASK_IDN " +
			"WHERE LT.LD_TASK_IDN IS NULL AND DELEGATINGCORENAME = ?",

			InsertTaskFilesSQL = "INSERT INTO [{0}].[{1}].[{2}].DELEGATEDTASKFILES (DELEGATEDTASK_IDN, SOURCEURI, DESTINATIONPATH, [HASH]) " +
			"SELECT DT.DELEGATEDTASK_IDN, TF.SOURCEURI, TF.DESTINATIONPATH, TF.[HASH] " +
			"FROM TASKFILES TF, [{0}].[{1}].[{2}].DELEGATEDTASK DT " +
			"WHERE TF.LD_TASK_IDN = DT.DELEGATINGTASK_IDN AND DT.DELEGATINGCORENAME = ? ",

			InsertTaskAllowedMachinesSQL = "INSERT INTO [{0}].[{1}].[{2}].DELEGATEDALLOWEDMACHINES (DELEGATEDTASK_IDN,COMPUTER_IDN) " +
			"SELECT DT.DELEGATEDTASK_IDN, (TA.COMPUTER_IDN & 2097151) " +
			"FROM [{0}].[{1}].[{2}].DELEGATEDTASK DT, TASKALLOWEDMACHINES TA " +
			"WHERE DT.DELEGATINGTASK_IDN = TA.LD_TASK_IDN " +
			"AND UPPER(DT.DELEGATINGCORENAME) = UPPER(?) " +
			"AND 0 <> (TA.COMPUTER_IDN & ?)",

			InsertTaskPolicyUsersSQL = "INSERT INTO [{0}].[{1}].[{2}].APM_POLICY_USERS ([USER_NAME], OBJECT_TYPE) " +
			"SELECT APUR.[USER_NAME], APUR.OBJECT_TYPE " +
			"FROM [{0}].[{1}].[{2}].APM_POLICY_USERS APUC RIGHT OUTER JOIN APM_POLICY_USERS APUR " +
			"ON UPPER(APUR.[USER_NAME]) = UPPER(APUC.[USER_NAME]) AND UPPER(APUR.OBJECT_TYPE) = UPPER(APUC.OBJECT_TYPE) " +
			"WHERE APUC.[USER_NAME] IS NULL AND APUC.OBJECT_TYPE IS NULL",


			InsertTaskLDAPTargetsSQL = "INSERT INTO [{0}].[{1}].[{2}].DELEGATEDLDAPTARGETS (APM_POLICY_USERS_IDN, DELEGATEDTASK_IDN) " +
			"SELECT APMC.APM_POLICY_USERS_IDN, DT.DELEGATEDTASK_IDN FROM [{0}].[{1}].[{2}].DELEGATEDTASK DT, LD_LDAP_TARGETS LLT, [{0}].[{1}].[{2}].APM_POLICY_USERS APMC, " +
			"APM_POLICY_USERS APMR " +
			"WHERE LLT.LD_TASK_IDN = DT.DELEGATINGTASK_IDN AND APMR.[USER_NAME] = APMC.[USER_NAME] AND APMR.OBJECT_TYPE = APMC.OBJECT_TYPE " +
			"AND APMR.APM_POLICY_USERS_IDN = LLT.APM_POLICY_USERS_IDN " +
			"AND UPPER(DT.DELEGATINGCORENAME) = UPPER(?) " +
			"AND NOT EXISTS (SELECT * FROM [{0}].[{1}].[{2}].DELEGATEDLDAPTARGETS DLDT WHERE DLDT.APM_POLICY_USERS_IDN = APMC.APM_POLICY_USERS_IDN " +
			"AND DLDT.DELEGATEDTASK_IDN = DT.DELEGATEDTASK_IDN)",

			DeleteTaskLDAPTargetsSQL = "DELETE [{0}].[{1}].[{2}].DELEGATEDLDAPTARGETS FROM " +
			"(SELECT DLDT.APM_POLICY_USERS_IDN AS POLICYUSER, DLDT.DELEGATEDTASK_IDN AS DELEGATEDTASK " +
			"FROM [{0}].[{1}].[{2}].DELEGATEDLDAPTARGETS AS DLDT, " +
			"[{0}].[{1}].[{2}].DELEGATEDTASK AS DTC " +
			"WHERE DLDT.DELEGATEDTASK_IDN = DTC.DELEGATEDTASK_IDN AND UPPER(DTC.DELEGATINGCORENAME) = UPPER(?) " +
			"AND NOT EXISTS " +
			"(SELECT * FROM [{0}].[{1}].[{2}].DELEGATEDTASK DT, LD_LDAP_TARGETS LLT, [{0}].[{1}].[{2}].APM_POLICY_USERS APMC, " +
			"APM_POLICY_USERS APMR " +
			"WHERE LLT.LD_TASK_IDN = DT.DELEGATINGTASK_IDN AND APMR.[USER_NAME] = APMC.[USER_NAME] AND APMR.OBJECT_TYPE = APMC.OBJECT_TYPE " +
			"AND APMR.APM_POLICY_USERS_IDN = LLT.APM_POLICY_USERS_IDN " +
			"AND UPPER(DT.DELEGATINGCORENAME) = UPPER(?) " +
			"AND DLDT.APM_POLICY_USERS_IDN = APMC.APM_POLICY_USERS_IDN AND DLDT.DELEGATEDTASK_IDN = DT.DELEGATEDTASK_IDN)) AS TOBEDELETED " +
			"WHERE APM_POLICY_USERS_IDN = TOBEDELETED.POLICYUSER AND DELEGATEDTASK_IDN = TOBEDELETED.DELEGATEDTASK",

			InsertTaskMachinesSQL = "INSERT INTO [{0}].[{1}].[{2}].DELEGATEDTASKMACHINES (DELEGATEDTASK_IDN, COMPUTER_IDN) " +
			"SELECT DT.DELEGATEDTASK_IDN, (LTM.COMPUTER_IDN & 2097151) " +
			"FROM LD_TASK_MACHINE LTM, [{0}].[{1}].[{2}].DELEGATEDTASK DT " +
			"WHERE ((LTM.COMPUTER_IDN & 2145386496) = ?) AND DT.DELEGATINGTASK_IDN = LTM.LD_TASK_IDN AND UPPER(DELEGATINGCORENAME) = UPPER(?)",

			InsertTaskMachineLogsSQL = "INSERT INTO DISTRIBUTIONTASKLOG (LD_TASK_IDN, COMPUTER_IDN, LOGDATA) " +
			"SELECT DT.DELEGATINGTASK_IDN, ((DTML.COMPUTER_IDN & 2097151) | {3}), DTML.LOGDATA " +
			"FROM [{0}].[{1}].[{2}].DELEGATEDTASK DT, [{0}].[{1}].[{2}].DELEGATEDTASKMACHINELOG DTML " +
			"WHERE UPPER(DT.DELEGATINGCORENAME) = UPPER(?) AND DT.DELEGATEDTASK_IDN = DTML.DELEGATEDTASK_IDN",

			InsertTaskMachineLogsByTaskIdsSQL = "INSERT INTO DISTRIBUTIONTASKLOG (LD_TASK_IDN, COMPUTER_IDN, LOGDATA) " +
			"SELECT DT.DELEGATINGTASK_IDN, ((DTML.COMPUTER_IDN & 2097151) | {3}), DTML.LOGDATA FROM [{0}].[{1}].[{2}].DELEGATEDTASK DT, " +
			"[{0}].[{1}].[{2}].DELEGATEDTASKMACHINELOG DTML WHERE UPPER(DT.DELEGATINGCORENAME) = UPPER(?) AND DT.DELEGATEDTASK_IDN = DTML.DELEGATEDTASK_IDN " +
			"AND DT.DELEGATINGTASK_IDN IN ({4})",

			InsertTaskStatusSQL = "INSERT INTO LD_TASK_MACHINE (MAC_STATUS, MAC_RETCODE, STATUS_TIME, CUSTOM_MESSAGE, APM_POLICY_USERS_IDN) " +
			"SELECT DS.MACHINESTATUS, DS.MACHINERETCODE, DS.STATUSTIME, DS.CUSTOMMESSAGE, DS.APM_POLICY_USERS_IDN " +
			"FROM [{0}].[{1}].[{2}].DELEGATEDSTATUS DS, [{0}].[{1}].[{2}].DELEGATEDTASK DT, LD_TASK_MACHINE LTM " +
			"WHERE DS.COMPUTER_IDN = (LTM.COMPUTER_IDN & 2097151) AND DT.DELEGATEDTASK_IDN = DS.DELEGATEDTASK_IDN " +
			"AND DT.DELEGATINGTASK_IDN = LTM.LD_TASK_IDN AND UPPER(DT.DELEGATINGCORENAME) = UPPER('{3}')",

			InsertTaskStatusByTaskIdsSQL = "INSERT INTO LD_TASK_MACHINE (MAC_STATUS, MAC_RETCODE, STATUS_TIME, CUSTOM_MESSAGE, APM_POLICY_USERS_IDN) " +
			"SELECT DS.MACHINESTATUS, DS.MACHINERETCODE, DS.STATUSTIME, DS.CUSTOMMESSAGE, DS.APM_POLICY_USERS_IDN " +
			"FROM [{0}].[{1}].[{2}].DELEGATEDSTATUS DS, [{0}].[{1}].[{2}].DELEGATEDTASK DT, LD_TASK_MACHINE LTM " +
			"WHERE DS.COMPUTER_IDN = (LTM.COMPUTER_IDN & 2097151) AND DT.DELEGATEDTASK_IDN = DS.DELEGATEDTASK_IDN " +
			"AND DT.DELEGATINGTASK_IDN = LTM.LD_TASK_IDN AND UPPER(DT.DELEGATINGCORENAME) = UPPER('{3}') AND LTM.LD_TASK_IDN IN ({4})",

			UpdateDelegatedTaskStatusSQL = "UPDATE [{0}].[{1}].[{2}].DELEGATEDTASK " +
			"SET TASKSTATUS = {3} WHERE DELEGATINGTASK_IDN = {4}",

			CancelDelegatedTasksSQL = "UPDATE [{0}].[{1}].[{2}].DELEGATEDTASK\r\n" +
									"\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tSET TaskStatus = ?\r\n" +
									"\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tWHERE DelegatingCoreName = ? AND  DelegatingTask_IDN IN (SELECT LD_TASK_IDN FROM LD_TASK where Task_Status = ?)",

			CancelDelegatedTaskMachinesSQL = "UPDATE [{0}].[{1}].[{2}].DelegatedStatus\r\n"+
	                                         "\t            SET MachineStatus = 8\r\n" +
											 "\t\t\t\tWHERE DelegatedTask_IDN in (select dt.DelegatedTask_Idn from  [{0}].[{1}].[{2}].DELEGATEDTASK dt WHERE dt.TaskStatus in (5,6,7,9)) AND MachineStatus in (0,1,4,10)",


			GetLinkInfo  = "SELECT SYSTEM_IDN, CONNECTINFO, LINKNAME FROM METASYSTEMS WHERE SYSTEM_IDN > 0",

			GetTaskFiles = "SELECT DTF.DELEGATEDTASK_IDN, DTF.SOURCEURI, DTF.DESTINATIONPATH, DTF.HASH, DT.DELEGATINGCORENAME, DT.DELEGATINGTASK_IDN " +
			"FROM DELEGATEDTASKFILES DTF, DELEGATEDTASK DT " +
			"WHERE DT.DELEGATEDTASK_IDN = DTF.DELEGATEDTASK_IDN";
	}
}
