/*
 * Records a software-delivery result that a client reports for one computer, in the database. The
 * public entry points CommitSDStatus and CommitApmTaskStatus open the database into _db on first
 * use and map the reported return code to a machine status through MacStatusFromRetCode. They then
 * store a custom message, match tasks by package name on the taskless path, or go straight to
 * CommitTaskStatus with a known task id. Each path resolves the device id to a computer id and
 * turns the newline-separated directory targets into policy-user ids. It then links the computer
 * to the task in ResolveComputerIfNeeded, writes the machine row and recounts the task state in
 * UpdateTaskAndMachineStatus. Delegated task ids, recognised through TaskDelegation, go to the
 * DelegatedStatus table instead, and failures are logged to RollingLog and returned as false
 * rather than thrown.
 */
using System;
using System.IO;
using System.Data;
using System.Collections;
using System.Data.SqlClient;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Collections.Specialized;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Database.Tasks;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Apm
{
    /// <summary>
    /// Exposed to COM with no generated class interface, so COM clients reach it only through
    /// ITargetedApmTasks; one instance keeps one database handle in _db across calls.
    /// </summary>
    [ClassInterface( ClassInterfaceType.None )]
    [ComVisible(true)]
    [Guid("1945649C-A95D-4b0e-AA89-DBF40D5B31FB")]
    public class TargetedApmTasks : ITargetedApmTasks
    {	
		/// <summary>
		/// Passed as the fourth argument of TaskMachine.AddComputersToTask when
		/// ResolveComputerIfNeeded links a computer that was found through a directory target of
		/// the task.
		/// </summary>
		public const int cStatusOnly = 5;
		
        // Figure out our macstatus based on the return code
        // Definitely pretty kludgey, but fits in better
        //  with the legacy APM return code model
        public const int SD_STATUS_INPROGRESS = 229392397;
        /// <summary>
        /// MacStatusFromRetCode matches these codes before anything else: the in-progress,
        /// reboot-continuation and queued codes map to machine status 4, and the
        /// delayed-till-login, user-delayed and portal codes map to 10.
        /// </summary>
        public const int SD_DELAYED_TILL_LOGIN  = 229392414;
        public const int SD_CONTINUE_AFTER_REBOOT = 229392420;
        public const int SD_SDCD_USER_DELAYED  = 229392413;
        public const int SD_SDCD_PORTAL_ADVERTISEMENT = 229392433;	// SD_SDCD_TOOL_IS_PORTAL_ADVERTISEMENT
        public const int SDCD_CLIENT_TASK_QUEUED = 229392437;	// SD_SDCD_CLIENT_TASK_QUEUED

		/// <summary>
		/// Set by the public entry points with GetFresh the first time they run and reused
		/// afterwards; the protected helpers take the database as a parameter instead of reading
		/// this field.
		/// </summary>
		private CyviViaDatabase _db = null;
		
        /// <summary>
        /// Merges each row's LD_TASK_IDN into tasks as key, with ldapId as value; an id that is
        /// already present keeps its first value, so the earliest query to find a task decides its
        /// directory id. A null or empty table leaves tasks unchanged.
        /// </summary>
        protected void AddTasksToList( int ldapId, DataTable table, ref HybridDictionary tasks)
        {
            if(table == null || table.Rows == null || table.Rows.Count == 0) return;
            foreach( DataRow row in table.Rows)
            {
                int taskId = Convert.ToInt32(row["LD_TASK_IDN"]);
                if( !tasks.Contains(taskId) )
                {
                    tasks.Add(taskId, ldapId);
                }
            }
        }
        /// <summary>
        /// Same merge as AddTasksToList, but each DelegatedTask_IDN is first converted with
        /// TaskIdForDelegatedTask, so delegated and ordinary tasks share one key space and
        /// TaskDelegation.IsDelegatedTask can tell them apart later.
        /// </summary>
        protected void AddDelegatedTasksToList( int ldapId, DataTable table, ref HybridDictionary tasks)
        {
            if (table == null || table.Rows == null || table.Rows.Count == 0) return;
            foreach (DataRow row in table.Rows)
            {
                int dlegatedTaskId = CyviVia.ManagementSuite.Database.Tasks.TaskDelegation.TaskIdForDelegatedTask(Convert.ToInt32(row["DelegatedTask_IDN"]));
                if (!tasks.Contains(dlegatedTaskId))
                {
                    tasks.Add(dlegatedTaskId, ldapId);
                }
            }
        }

		/// <summary>
		/// Finds active tasks that list computerId directly and deliver a package whose Name or
		/// LegacyApmName equals policyName (hence it is bound twice), limited to the console users
		/// in consoleUserFilter. That filter is pasted into the statement text, so it must already
		/// be a comma-separated id list.
		/// </summary>
		protected void GetTasksForPolicyByComputerId(CyviViaDatabase database,int computerId, string policyName,string consoleUserFilter,string unUsed,ref HybridDictionary tasks)
		{
             string sqlQuery = "select T.LD_TASK_IDN from LD_TASK T, LD_TASK_MACHINE TM, Package P \r\n"
                    +"                    where T.LD_TASK_IDN = TM.LD_TASK_IDN \r\n"
                    +"                    and T.TASK_STATUS = ? \r\n"
                    +"                    and T.Package_Idn = P.Package_Idn \r\n"
                    +"                    and (P.Name = ? or P.LegacyApmName =  ?) \r\n"
                    +"                    and TM.Computer_Idn = ? and T.CONSOLEUSER_IDN in ("+ consoleUserFilter + ")";
             DataTable table = database.ExecuteDataTableP(sqlQuery, (int) STATUS.STATUS_ACTIVE, policyName,policyName,computerId);

            // Direct targets are stored with directory id 0, since no directory object led to
            // them.
            AddTasksToList(0,table,ref tasks);
		}

        /// <summary>
        /// Delegated counterpart of the direct lookup: active delegated tasks whose PackageName is
        /// policyName and whose machine list holds computerId, with no console-user filter.
        /// </summary>
        protected void GetDelegatedTasksForPolicyByComputerId(CyviViaDatabase database, int computerId, string policyName, ref HybridDictionary tasks)
        {
            string sqlQuery = "select DT.DelegatedTask_IDN \r\n"
                   + "                    from DelegatedTask DT, DelegatedTaskMachines DTM \r\n"
                   + "                    where DT.DelegatedTask_IDN = DTM.DelegatedTask_IDN \r\n"
                   + "                    and DT.TaskStatus = ? \r\n"
                   + "                    and DT.PackageName = ? \r\n"
                   + "                    and DTM.Computer_Idn = ?";
            DataTable table = database.ExecuteDataTableP(sqlQuery, (int)STATUS.STATUS_ACTIVE, policyName, computerId);

            AddDelegatedTasksToList(0, table, ref tasks);
        }

        /// <summary>
        /// Finds tasks aimed at directory object ldapId for a package named policyName (current or
        /// legacy name), filtered by consoleUserFilter like the direct lookup; this query places no
        /// condition on the task status.
        /// </summary>
        protected void GetTasksForPolicyByLdapId(CyviViaDatabase database,int ldapId, string policyName,string consoleUserFilter,string unUsed, ref HybridDictionary tasks)
        {
            string sqlQuery = "select T.LD_TASK_IDN from LD_TASK T, LD_LDAP_TARGETS LLT, Package P \r\n"
                    + "                    where T.LD_TASK_IDN = LLT.LD_TASK_IDN \r\n"
                    + "                    and T.Package_Idn = P.Package_Idn \r\n"
                    + "                    and (P.Name = ? or P.LegacyApmName = ?) \r\n"
                    + "                    and LLT.APM_POLICY_USERS_IDN = ? and T.CONSOLEUSER_IDN in ("+ consoleUserFilter + ")"; 
            DataTable table = database.ExecuteDataTableP(sqlQuery, policyName, policyName, ldapId);
            
            // Here each newly found task records the directory id that led to it.
            AddTasksToList(ldapId,table,ref tasks);
        }
        /// <summary>
        /// Active delegated tasks for policyName that target directory object ldapId, keyed through
        /// TaskIdForDelegatedTask like the other delegated lookup.
        /// </summary>
        protected void GetDelegatedTasksForPolicyByLdapId(CyviViaDatabase database, int ldapId, string policyName,string consoleUserFilter, ref HybridDictionary tasks)
        {
            string sqlQuery = "select DT.DelegatedTask_IDN \r\n"
                    + "                    from DelegatedTask DT, DelegatedLDAPTargets DLT \r\n"
                    + "                    where DT.DelegatedTask_IDN = DLT.DelegatedTask_IDN \r\n"
                    + "                    and DT.TaskStatus = ? \r\n"
                    + "                    and DT.PackageName = ? \r\n"
                    + "                    and DLT.APM_POLICY_USERS_IDN = ?";
            DataTable table = database.ExecuteDataTableP(sqlQuery, (int)STATUS.STATUS_ACTIVE, policyName, ldapId);

            AddDelegatedTasksToList(ldapId, table, ref tasks);
        }

		/// <summary>
		/// Reads Rows[0] without a count check, so an unknown packageId throws; the inner catch in
		/// CommitSDStatus logs that and returns false.
		/// </summary>
		protected string GetPackageName( CyviViaDatabase database, int packageId)
        {
            string sqlQuery = "select Name from Package where Package_idn = ?";
            DataTable table = database.ExecuteDataTableP(sqlQuery, packageId);
            return Convert.ToString(table.Rows[0]["Name"]).Trim();
        }

		// returns TRUE if the custom message was stored
		protected bool UpdateCustomMessage( CyviViaDatabase database, int taskId, string deviceId, string message, ref int oldMacStatus)
		{
			// If the device id does not resolve to a computer, nothing is written and false is
			// returned, which makes CommitSDStatus return false as well.
			int computerId = 0;
            TaskApi api = new TaskApi();
			if( ! api.GetComputerObjid( database, deviceId, out computerId))
			{
				RollingLog.Log("Failed to find computer " + deviceId + ", custom message not set");
				return false;
			}

			string updateCustomMessageSql;
            string getMacStatusSql;
            // A delegated id is converted to its DelegatedTask_Idn, and the message and the
            // earlier status come from DelegatedStatus; any other id uses its LD_TASK_MACHINE row.
            if (CyviVia.ManagementSuite.Database.Tasks.TaskDelegation.IsDelegatedTask(taskId))
            {
                taskId = CyviVia.ManagementSuite.Database.Tasks.TaskDelegation.DelegatedTaskId(taskId);
                updateCustomMessageSql = "update DelegatedStatus set CustomMessage = ? where DelegatedTask_Idn = ? and Computer_Idn = ?";
                getMacStatusSql = "select MachineRetcode from DelegatedStatus where DelegatedTask_IDN = ? and Computer_IDN= ?";
            }
            else
            {
                updateCustomMessageSql = "update LD_TASK_MACHINE set CUSTOM_MESSAGE = ? where LD_TASK_IDN = ? and Computer_Idn = ?";
                getMacStatusSql = "select MAC_STATUS from LD_TASK_MACHINE where LD_TASK_IDN = ? and Computer_Idn = ?";
            }

			database.ExecuteNonQueryP(updateCustomMessageSql,message,taskId,computerId);	

			// The update above changes only the message column, so this read still returns the
			// status stored before this report; for delegated tasks it is the MachineRetcode
			// column.
			oldMacStatus = database.ExecuteScalarP(getMacStatusSql, new object[] { taskId, computerId });

			// true means only that the computer was found; if it has no row for the task, the
			// update and the read match no row.
			return true;
		}

		/// <summary>
		/// True when LD_LDAP_TARGETS has at least one row that links taskId to directory object
		/// ldapId.
		/// </summary>
		protected bool IsLDAPObjectTargetedToTask( CyviViaDatabase database, int taskId, int ldapId)
		{
			string sqlQuery = "select count(*) from LD_LDAP_TARGETS \r\n"
				+ "                where LD_TASK_IDN = ? and APM_POLICY_USERS_IDN = ?";
			return 0 != database.ExecuteScalarP(sqlQuery, 0, taskId, ldapId);
		}

		/// <summary>
		/// Parses a multiline string of LDAP targets (i.e. "COMPANYNAME\\Domain Users")
		/// and converts them into database Id which can be searched for in 
		/// LD_LDAP_TARGETS
		/// </summary>
		/// <param name="ldapInfo">input string containing a list of objects separated by \n</param>
		/// <returns>return a list of database ldap ids</returns>
		protected int[] LdapInfoToApmPolicyUsersIdns( CyviViaDatabase database, string ldapInfo)
		{
			ArrayList apmUserIds = new ArrayList();
			// Each line is passed to GetUser exactly as split, and lines it does not recognise are
			// dropped, so the result can be empty but is an array rather than null; a null
			// ldapInfo throws here.
			string[] ldaps = ldapInfo.Split('\n');
			CyviVia.ManagementSuite.Database.USER_APM_DATA apmUserData;
			foreach( string ldap in ldaps)
			{
				if(ApmLdapObject.GetUser(database, ldap, out apmUserData))
				{
					apmUserIds.Add(apmUserData.user_dbid);
				}
			}

			// The ids keep the order of the lines in ldapInfo, and UpdateTaskAndMachineStatus
			// treats the first one as the primary directory object.
			return (int[]) apmUserIds.ToArray(typeof(int));
		}
		
		/// <summary>
		/// Based on a list of information about how a computerId was resolved (if it was), patch
		/// up the LD_TASK_MACHINE_RESOLUTION table
		/// </summary>
		public bool ResolveComputerIfNeeded( CyviViaDatabase database, int taskId, int computerId, int[] apmUserIds)
		{
            // Add Machine resolution and EveryDeviceMacreflect information if computer found in ldap info (not dbquery or machine group)      
            TaskMachineResolution resolve = new TaskMachineResolution();
            // Tries each directory id in order; the first one that targets taskId and for which
            // InsertResolvedMachine succeeds adds the computer to the task with cStatusOnly, and
            // the method returns true.
            if( null != apmUserIds)
            {
                foreach (int ldapId in apmUserIds)
                {
                    if (IsLDAPObjectTargetedToTask(database, taskId, ldapId))
                    {
                        if (resolve.InsertResolvedMachine( database, ldapId, computerId, taskId))
                        {
                            TaskMachine.AddComputersToTask(database, taskId, new int[] { computerId }, cStatusOnly, 0);
                            return true;
                        }
                    }
                }
            }

			// Reached when no directory id matched or none was given, as for query or
			// machine-group targets. An unresolved computer gets a status-only row and true; an
			// already resolved one gets a log line and false. Callers in this class ignore the
			// result, so the status is written in either case.
			if(!resolve.IsMachineResolved( computerId, taskId) )
			{
				// Tried to reflect a dbquery or a machine group task
				resolve.InsertStatusOnlyTaskMachine( computerId, taskId);
				RollingLog.Log("Added entry for computer "+computerId + ", for task " + taskId.ToString());
                return true;
			}
            else
            {
                RollingLog.Log("failed to resolve ldap targets  to computer " + computerId + ", for task " + taskId.ToString());
                return false;
            }
        }

		/// <summary>
		/// Abstracted helper function required for the 
		/// case of task status only, which is subclassed in FormatGroup.
		/// If the subclass is reporting status (i.e., FormatGroup), this function
		/// will get called to do the real work, which is to set status,
        ///	 do ldap resolution etc.
		/// </summary>
		/// <param name="taskId">
		/// task argument to UpdateTaskAndMachineStatus( );
		/// </param>
		/// <param name="computerId">
		/// computer argument to UpdateTaskAndMachineStatus( );	
		/// </param>
		/// <param name="ldapIds">
		/// ldap argument to UpdateTaskAndMachineStatus( ); zeroth entry
		/// represents the relevent primary ldap id
		/// </param>
		/// <param name="macStatus">
		/// macStatus argument to UpdateTaskAndMachineStatus( );
		/// </param>
		/// <param name="status">
		/// status argument to UpdateTaskAndMachineStatus( );
		/// </param>
		protected virtual bool UpdateTaskAndMachineStatus( CyviViaDatabase database, TaskApi taskapi, int taskId, int computerId, int[] ldapIds, 
			int macStatus, int status, System.DateTime statusTime)
		{
            // The path used by CommitTaskStatus and CommitApmTaskStatus; passing true selects
            // Task.GetTaskStatusBasedOnMachines for the task-state recount.
            return UpdateTaskAndMachineStatus(database, taskapi, taskId, computerId, ldapIds,  macStatus,  status,  statusTime, true);
        }

        /// <summary>
        /// Same update, but the task state comes from Task.GetTaskStatusBasedOnMachinesNoScope.
        /// </summary>
        protected bool UpdateTaskAndMachineStatusNoScope(CyviViaDatabase database, TaskApi taskapi, int taskId, int computerId, int[] ldapIds,
            int macStatus, int status, System.DateTime statusTime)
        {
            return UpdateTaskAndMachineStatus(database, taskapi, taskId, computerId, ldapIds, macStatus, status, statusTime, false);
        }

        /// <summary>
        /// Writes this machine's status first, then derives the task state from all of its
        /// machines, so the new row is already counted. Example: with ldapIds {12, 30}, the machine
        /// row is stored with primary directory id 12.
        /// </summary>
        private bool UpdateTaskAndMachineStatus(CyviViaDatabase database, TaskApi taskapi, int taskId, int computerId, int[] ldapIds,
            int macStatus, int status, System.DateTime statusTime, bool bUseScope)
        {
            // Stays 0 when ldapIds is null or empty, and SetTaskMachineStatus then receives 0 as
            // the directory id.
            int primaryLdapId = 0;

			// ZERO-th index in the array contains the PRIMARY ldapId
			if( null != ldapIds && ldapIds.Length > 0 )
			{
				primaryLdapId = ldapIds[0];
			}

			// ESTABLISH: Registered vs. Initial/Resolved (Status, Resolution)
			// Resolved (Status)
			if( ! TaskApi.SetTaskMachineStatus( database, taskId, computerId, macStatus, status, - 1, primaryLdapId, statusTime))
			{
				// If the machine row cannot be set, the task state is not touched.
				return false;
			}
            // Computed only after SetTaskMachineStatus succeeds, so the new machine status takes
            // part in the derived task state.
            STATUS taskStatus;
            if (bUseScope)
            {
                taskStatus = Task.GetTaskStatusBasedOnMachines(database, taskId);
            }
            else
            {
                taskStatus = Task.GetTaskStatusBasedOnMachinesNoScope(database, taskId);
            }

			// ESTABLISH: Final Phase Transition, based on the rules of transition eval.
			const string cEvaluateTransitionSql = 
				 "update LD_TASK set TASK_STATUS = ? \r\n"
				+"                 where LD_TASK_IDN = ?\r\n"
				+"                 and TASK_STATUS in (?, ?, ?, ?)" ;

			// UPDATE: Commit Phase Transition
			database.ExecuteNonQueryP(cEvaluateTransitionSql, 
				Convert.ToInt32(taskStatus), 
			    taskId, 
				Convert.ToInt32(STATUS.STATUS_RUNNING),
			    Convert.ToInt32(STATUS.STATUS_EXPIRED),
			    Convert.ToInt32(STATUS.STATUS_AWAITING),
			    Convert.ToInt32(STATUS.STATUS_DELAYED));

			// The update changes only tasks that are running, expired, awaiting or delayed, so a
			// task in any other state keeps it; true is returned whether or not a row changed.
			return true;
		}
		
		
		/// <summary>
		/// Path for a known task id. It resolves the device to a computer (false if that fails),
		/// replaces a status of 0 and turns ldapInfo into directory ids, then passes the log file
		/// to logCallback and writes the status. Delegated ids skip machine resolution but still go
		/// through UpdateTaskAndMachineStatus.
		/// </summary>
		protected bool CommitTaskStatus( CyviViaDatabase database, int taskId, string deviceId, string ldapInfo,
			int macStatus, int status, System.DateTime statusTime, string logFile, ITaskLogCallback logCallback)
		{
			int computerId = 0;
			TaskApi api = new TaskApi();
			if( ! api.GetComputerObjid( database, deviceId, out computerId))
			{
				RollingLog.Log("Failed to find computer " + deviceId + ", task status not updated");
				return false;
			}

			status = UpdateStatusValue(status);
			int[] apmUserIds = LdapInfoToApmPolicyUsersIdns( database, ldapInfo);
            // Machine resolution runs only for ordinary tasks, whose targets live in
            // LD_LDAP_TARGETS.
            if (!CyviVia.ManagementSuite.Database.Tasks.TaskDelegation.IsDelegatedTask(taskId))
            {
                ResolveComputerIfNeeded(database, taskId, computerId, apmUserIds);
            }
			if(logCallback != null)
			{
				logCallback.UpdateLogFile(taskId,computerId,logFile);		
			}
			return UpdateTaskAndMachineStatus( database, api, taskId, computerId, apmUserIds, macStatus, status, statusTime);
		}

		// Patches up status == 0 by making it check for legacy APM status codes
		protected int UpdateStatusValue( int status )
		{
			// Check for Impact timeout
            if (0 == status)
            {
                return 1101;
            }
			// Any status other than 0, negatives included, is returned unchanged.
			return status;
		}	

		/// <summary>
		/// Maps a client return code to a machine status. The fixed SD_ codes are checked first;
		/// for a positive taskId the task's mapping is then loaded by reflection from the business
		/// assembly next to this one. If that fails, or taskId is 0 or less, negative codes become
		/// 3 and others 2. Example: retCode -5 with taskId 0 gives 3, and retCode 0 with taskId 0
		/// gives 2.
		/// </summary>
		public static int MacStatusFromRetCode( int retCode, int taskId )
		{
			int macStatus = -1;	// undefined
			switch( retCode)
			{
				case SD_STATUS_INPROGRESS:	// 4
				case SD_CONTINUE_AFTER_REBOOT:
				case SDCD_CLIENT_TASK_QUEUED:	// status only for sdcd (4)
					macStatus = 4; break;	// client is working on it

				case SD_DELAYED_TILL_LOGIN:	// 10
				case SD_SDCD_USER_DELAYED:
				case SD_SDCD_PORTAL_ADVERTISEMENT:
					macStatus = 10; break;
                default:
				{
					if (taskId > 0)
					{
						// evaluate based on the delivery runmae
						string config_dll_path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "CyviVia.ManagementSuite.SoftwareDistribution.Business.dll");
						// The assembly is loaded from the folder of the running assembly on every
						// call; a missing file, type or method, or a result that is not an int,
						// throws into the catch below.
						try
						{
							Assembly ass = Assembly.LoadFrom(config_dll_path);
							Type cfg_typ = ass.GetType("CyviVia.ManagementSuite.SoftwareDistribution.Business.ReturnCodeTemplateItem");
							// Calls MapReturnCodeToMacStatus with the arguments (taskId, retCode)
							// and casts its result to int.
							macStatus = (int) cfg_typ.InvokeMember("MapReturnCodeToMacStatus",
								BindingFlags.InvokeMethod,
								null,
								cfg_typ,
								new object[] { taskId, retCode});
						}
						catch (Exception ex)
						{
							// On any reflection failure the sign rule applies, as for a taskless
							// call, and the cause is logged.
							macStatus = (retCode < 0) ? 3 : 2;
							RollingLog.Log("Failed reflect call MapReturnCodeToMacStatus - " + ex.Message);
						}
					}
					else
					{
						macStatus = (retCode < 0) ? 3 : 2;
					}
					break;
				}
			}
			return macStatus;
		}
		#region TargetedApmTaskV2 methods.

		/// <summary>
		/// Commit a delegated task status. This is the remote device status, not the task status.
		/// (which is automatically reflected upthis chain)
		/// </summary>
		/// <param name="database"></param>
		/// <param name="delegatedTaskId"></param>
		/// <param name="computerId"></param>
		/// <param name="status"></param>
		/// <param name="retcode"></param>
		protected void CommitDelegatedTaskStatus( CyviViaDatabase database, int delegatedTaskId, int computerId, int status, int retcode)
		{
            // Writes the machine status and return code straight into the DelegatedStatus row for
            // the DelegatedTask_Idn (not the combined task id) and the computer; nothing at task
            // level is recounted here.
            const string updateTaskStatusSql = "update DelegatedStatus set MachineStatus = ?, MachineRetcode = ? \r\n"
				+"                where DelegatedTask_Idn = ? and Computer_IDN = ?";
			database.ExecuteNonQueryP(updateTaskStatusSql, 
				status,retcode,delegatedTaskId,computerId);	
		}

		// Handles taskless status updates in the inventory's history table
		protected bool CommitApmTaskStatus( CyviViaDatabase database,string deviceId, string ldapInfo, string name,
			int macStatus, int status, System.DateTime statusTime, string logFile, ITaskLogCallback logCallback)
		{
			// Any exception in this path is logged and turned into false.
			try
			{
				int computerId = 0;
				TaskApi api = new TaskApi();
				if( ! api.GetComputerObjid( database, deviceId, out computerId))
				{
					RollingLog.Log("Failed to find computer " + deviceId + ", apm status not updated");
					return false;
				}

                // Get a list of all tasks
				string consoleUserFilter = ApmPolicies.ConsoleUsersWhoCanSeeComputer(computerId.ToString());
				// Keys are task ids, with delegated ones encoded by TaskIdForDelegatedTask; values
				// are the directory id that found the task, or 0 for direct targets. A task found
				// by several queries appears once.
				HybridDictionary tasks = new HybridDictionary();
				// First, find the tasks that were sent to this computer directly
				GetTasksForPolicyByComputerId( database, computerId, name, consoleUserFilter, string.Empty /*guid not relevent for this verb*/,ref tasks); 
                //...and any delegated tasks that were sent to this computer directly
                GetDelegatedTasksForPolicyByComputerId(database, computerId, name, ref tasks);
                
				// ...and also the To KEYS that the ldap relates too
				int[] apmUserIds = LdapInfoToApmPolicyUsersIdns( database, ldapInfo);
				// Get all the tasks that were sent to the ldap info provided by computerID
				if( null != apmUserIds)
				{
					// Each directory id adds its tasks for this package name, and tasks already
					// collected keep their earlier entry.
					foreach (int ldapId in apmUserIds)
					{
						GetTasksForPolicyByLdapId( database, ldapId, name, consoleUserFilter,string.Empty, ref tasks);
						GetDelegatedTasksForPolicyByLdapId( database, ldapId, name, consoleUserFilter, ref tasks);
					}
				}

				status = UpdateStatusValue(status);

				TaskMachineResolution resolve = new TaskMachineResolution();
				// With no matching task nothing is written and false is returned, which lets
				// CommitSDStatus fall back to its own task id.
				if (tasks.Keys.Count > 0)
				{
					// for everydevice tasks, apm api is the ONLY way to resolve a computer for 
					// these tasks, unless it failed because the device was not record owner
					IDictionaryEnumerator iter = tasks.GetEnumerator();
					while( true == iter.MoveNext())
					{
						int taskId = (int) iter.Key;

                        // Is this a delegated task:
                        if (TaskDelegation.IsDelegatedTask(taskId))
                        {
                            // For delegated tasks, macStatus is written as MachineStatus and the
                            // reported status as MachineRetcode; the log file and the task-state
                            // recount are not applied to them.
                            CommitDelegatedTaskStatus(database, TaskDelegation.DelegatedTaskId(taskId), computerId, macStatus, status);
                        }
                        else
                        {
                            ResolveComputerIfNeeded(database, taskId, computerId, apmUserIds);
                            if (logCallback != null)
                            {
                                logCallback.UpdateLogFile(taskId, computerId, logFile);
                            }

                            // ESTABLISH: Registered vs. Initial/Resolved (Status, Resolution)
                            UpdateTaskAndMachineStatus(database, api, taskId, computerId, apmUserIds, macStatus, status, statusTime);
                        }
					}
				}
                else
                {
                    return false;
                }
                // Reached after every matched task has been processed; the results of the per-task
                // calls are not checked.
                return true;
            }
            catch (Exception ex)
            {
                RollingLog.Log(ex.ToString());
            }
            return false;
        }
		#endregion

		#region ACTUAL Callbacks that do the work on the SDCD side of SDClient

		// Update APM status for a computer
        public bool CommitApmTaskStatus(string deviceId, string ldapInfo, string name, int status, int statusTime)
        {
            try
            {
				// The database is opened only on the first call and kept in _db for later calls on
				// this object.
				if( null == _db)
				{
					_db = CyviViaDatabase.GetFresh();
				}
				// taskId 0 means the per-task mapping is never consulted, so only the fixed codes
				// and the sign rule apply; the raw status is used both to derive macStatus and as
				// the status value.
				int macStatus = MacStatusFromRetCode(status, 0);
				// statusTime is an integer time converted with Database.TimeTToDateTime; no log
				// file and no callback are passed.
				return CommitApmTaskStatus(_db, deviceId, ldapInfo, name, 
					macStatus, // macStatus
					status, // status
					CyviVia.ManagementSuite.Database.Database.TimeTToDateTime(statusTime), "", null);
			}
			catch(Exception ex)
			{
				RollingLog.Log("Unable to access database " + ex.ToString());
			}
			return false;
		}

        // Update the status for specific task/computer/ldap
        public bool CommitSDStatus(int taskId, int packageId, int status, string deviceId, string ldapInfo, string message, string statusTime)
        {
            // This overload always logs and returns false; status has to come through one of the
            // overloads that take logFile.
            RollingLog.Log("COM implementation of CommitSDStatus is no longer supported");
            return false;
        }

        // Update the status for specific task/computer/ldap
        public bool CommitSDStatus(int taskId, int packageId, int status, string deviceId, string ldapInfo, string message, string statusTime, string logFile, ITaskLogCallback logCallback)
        {
            // Treats every report through this overload as complete.
            return CommitSDStatus(taskId, packageId, true, status, deviceId, ldapInfo, message, statusTime, logFile, logCallback);
        }
        
        // Update the status for specific task/computer/ldap
        public bool CommitSDStatus(int taskId, int packageId, bool bComplete, int status, string deviceId, string ldapInfo, string message, string statusTime, string logFile, ITaskLogCallback logCallback)
        {
            try
            {
				if( null == _db)
				{
					_db = CyviViaDatabase.GetFresh();
				}
                // do it directly against the DB
                try
                {
					// A non-empty message is stored first. If the computer is unknown the call
					// fails, and if the reported status equals the stored one nothing more is
					// written.
					if( null != message && message.Length > 0)
					{
						int oldStatus = 0;
						// First update the task message
						bool bLegacy = UpdateCustomMessage(_db,taskId,deviceId,message,ref oldStatus);
						if(bLegacy)
						{
							// Only update the status if they've set one
							if(status == oldStatus)
							{
								// if the status didn't change, we don't have to do anything else
								return true;
							}
						}
						else
						{
							return false;
						}
					}
					// taskId is passed so that the task's own mapping applies; statusTime is
					// parsed later with Convert.ToDateTime in the current culture, and an
					// unparsable string throws into the inner catch.
					int macStatus = MacStatusFromRetCode(status, taskId);
					
					// Need to resolve any legacy vs. non-legacy flags from the task,
					//  since legacy packages MAY only have impact & delivery
					//  rows sitting out there in the file system but are complete nonetheless
					// For not complete (current MAC status == "In Progress")
					if( STATUS.STATUS_COMPLETE != (STATUS) macStatus  && !bComplete)
					{
						// Runs only when bComplete is false: a mapped status equal to the numeric
						// value of STATUS_COMPLETE is kept, and any other becomes in progress.
						macStatus = (int) MACSTATUS.MACSTATUS_INPROGRESS;	// "In progress"
					}
					// Logfile issue, if we're updating a legacy task, do it by package, since the
					// package is immutable and runfile can get deleted by then.
					if( 0 != packageId && !TaskDelegation.IsDelegatedTask(taskId) )
					{
						// For an ordinary task with a package id, the taskless path runs first and
						// matches tasks by the package's name. Success ends the call; after a
						// failure, the task-id path runs only for a positive taskId. Example:
						// packageId 7 and taskId 0 with no task matching the name gives false.
						if(this.CommitApmTaskStatus(_db,deviceId,ldapInfo,GetPackageName(_db, packageId),
							macStatus, status, Convert.ToDateTime(statusTime),logFile, logCallback))
						{
							return true;
						}
						else if( 0 >= taskId)
						{
							return false;
						}
						// If taskless failed, and we have a taskId, use that instead
					}

					// Reached for package id 0, for delegated ids, or after the taskless path
					// found nothing and taskId is positive.
					return CommitTaskStatus( _db, taskId, deviceId, ldapInfo, macStatus, status, Convert.ToDateTime(statusTime), logFile, logCallback);
                }
                catch(Exception ex)
                {
                    RollingLog.Log(ex.ToString());
                }
                return false;
            }
			catch(Exception ex)
			{
				// The inner catch covers everything after the database is opened, so only a
				// failure in GetFresh reaches this handler.
				RollingLog.Log("Unable to access database " + ex.ToString());
			}
			return false;	
        }

		#endregion
    }
}
