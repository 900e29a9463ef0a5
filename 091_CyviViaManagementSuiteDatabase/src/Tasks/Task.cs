/*
 * Reads and writes scheduled tasks in the LD_TASK table and its satellite tables, and drives a
 * task's status through its lifecycle. Lookups build one shared SELECT that joins each task to its
 * config, its executable and an optional script row, and every reader turns rows into TASK_DATA
 * through GetTaskDataFromRow. SetTaskStatus is the central state machine: it counts attempts,
 * turns failures into retries while retries remain, and moves recurring tasks to their next future
 * run before saving through Modify. HandleCanceledTasks and UpdateTaskStatusBasedOnMachines sweep
 * for tasks whose state must be settled from per-machine results. Tasks for which
 * TaskDelegation.IsDelegatedTask holds are read and written in the DelegatedTask table, reached on
 * a linked server through the prefix or suffix that GetLinkInfo builds.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Diagnostics; // Managing processes
using System.Text;
using System.Windows.Forms;

namespace CyviVia.ManagementSuite.Database.Tasks
{
	/// <summary/>
	public class Task
	{
        /// <summary/>
        public enum ScriptType
        {
            /// <summary/>
            SCRIPTTYPE_ANY = -1,

            /// <summary/>
            SCRIPTTYPE_OTHER = 0,

            /// <summary/>
            SCRIPTTYPE_OSD = 1,

            /// <summary>No script type asked for (071's and 007's names).</summary>
            UNSET = SCRIPTTYPE_ANY,
            Unknown = SCRIPTTYPE_ANY
        }

		/// <summary/>
		public static TASK_DATA Find(CyviViaDatabase database, int taskid)
		{
			// Loads one task with the same joins as SelectTaskTableSql but filtered by id. The
			// Oracle text uses the (+) outer-join form and the other text uses LEFT OUTER JOIN, so
			// in both a task whose config has no SCRIPT row is still returned, with SCRIPTTYPE
			// null.
			DataRow oRow = null;

			if (database.IsOracle)
				oRow = database.ExecuteRowP("SELECT a.*, exe.exe_clsid, c.SCRIPTTYPE FROM LD_SCHEDULE_EXE exe, LD_TASK a, LD_TASK_CONFIG b, SCRIPT c WHERE exe.LD_SCHEDULE_EXE_IDN = b.LD_SCHEDULE_EXE_IDN AND a.LD_TASK_CONFIG_IDN = b.LD_TASK_CONFIG_IDN AND b.CFG_NAME = c.FILENAME(+) AND a.LD_TASK_IDN = ?", taskid);
			else
				oRow = database.ExecuteRowP("SELECT a.*, exe.exe_clsid, c.SCRIPTTYPE FROM LD_SCHEDULE_EXE exe, LD_TASK a, LD_TASK_CONFIG b LEFT OUTER JOIN SCRIPT c ON b.CFG_NAME = c.FILENAME WHERE a.LD_TASK_CONFIG_IDN = b.LD_TASK_CONFIG_IDN  AND exe.LD_SCHEDULE_EXE_IDN = b.LD_SCHEDULE_EXE_IDN AND a.LD_TASK_IDN = ?", taskid);

			// A missing task is an exception rather than a null result, so callers such as
			// GetTaskOwner and SetTaskStatus fail fast on an unknown id.
			if (oRow == null)
			{
				throw new TaskNotFoundException();
			}

			return GetTaskDataFromRow(oRow);
		}

		/// <summary/>
		public static int Add(CyviViaDatabase database, TASK_DATA taskData)
		{
			// A zero start time means no run time has been set; the hold status is written on the
			// caller's TASK_DATA before the insert, so the caller's copy reflects it too.
			if (taskData.timeNextStart == 0)
			{
				// If it is a one time task, and never has a run date/time, than
				// we need to place it on hold.
				taskData.taskStatus = STATUS.HOLD;
			}
			// Columns and Values both come from TASK_DATA, which keeps the column list and the
			// value list aligned by position.
			return database.ExecuteInsertP("LD_TASK", Task.Columns, Task.Values(taskData));
		}

		/// <summary/>
		public static void Modify(CyviViaDatabase database, TASK_DATA taskData)
		{
			// Rewrites every TASK_DATA column of the row keyed by taskid, so fields the caller
			// left at defaults overwrite the stored values.
			database.ExecuteUpdateP("LD_TASK", Task.Columns, Task.Values(taskData), taskData.taskid);
		}

		/// <summary/>
		public static void Delete(CyviViaDatabase database, int taskId)
		{
			// Removes the task and every dependent row inside one transaction; if any statement
			// throws, all deletions are rolled back and the exception is rethrown, so a task is
			// never left half-deleted.
			try
			{
				database.BeginTransaction();
				// Dependent rows go first and the LD_TASK row last, so no child row ever points at
				// a task that is already gone.
				Computer.DeleteUddMachines(database, taskId);
				TaskMachine.DeleteTaskMachines(database, taskId);
				APMAPI.DeleteTaskPolicy(database, taskId); // Must be before we delete the Query Targets because we need that information for the cache
				database.ExecuteNonQueryP("DELETE FROM SCHEDULEDQUERIES WHERE LD_TASK_IDN = ?", database.Timeout, taskId);
				database.ExecuteNonQueryP("DELETE FROM LD_TASK_USER WHERE LD_TASK_IDN = ?",database.Timeout,taskId);
				database.ExecuteNonQueryP("DELETE FROM LD_TASK_SMTP WHERE LD_TASK_IDN = ?",database.Timeout,taskId);
				database.ExecuteNonQueryP("DELETE FROM ApmCommandLines WHERE LD_TASK_IDN = ?",database.Timeout,taskId);
				database.ExecuteNonQueryP("DELETE FROM TaskBnfMacros WHERE LD_TASK_IDN = ?",database.Timeout,taskId);
				database.ExecuteNonQueryP("DELETE FROM LD_ASYNC_REPLY WHERE LD_TASK_IDN = ?",database.Timeout,taskId);
				database.ExecuteNonQueryP("DELETE FROM TaskAllowedMachines WHERE LD_TASK_IDN = ?",database.Timeout,taskId);

				// Delete Extra APM Tables
				database.ExecuteNonQueryP("delete from ApmTaskObjects where LD_TASK_IDN = ?", database.Timeout, taskId);
				database.ExecuteNonQueryP("delete from TaskContent where LD_TASK_IDN = ?", database.Timeout, taskId);
				database.ExecuteNonQueryP("delete from taskfiles where LD_TASK_IDN = ?", database.Timeout, taskId);
	
				// Deleting LD_TASK only after all its child tables, and then committing, makes the
				// whole removal take effect at once.
				database.ExecuteDelete("LD_TASK", taskId);
				database.CommitTransaction();
			}
			catch (Exception e)
			{
				database.RollbackTransaction();
				throw e;
			}
		}

		/// <summary>
		/// Cancel the specified task
		/// </summary>
        /// <param name="database">A handle on the database connection</param>
		/// <param name="taskId">The task Id to cancel</param>	
		public static void Cancel(CyviViaDatabase database, int taskId)
		{
			// Only flags the task as CANCEL_REQUESTED in its own transaction; stopping the work is
			// left to whoever reads that status, such as HandleCanceledTasks and IsTaskCanceled.
			try
			{
				database.BeginTransaction();
				database.ExecuteUpdateP("LD_TASK", "TASK_STATUS", ((int)STATUS.CANCEL_REQUESTED).ToString(), taskId);
				database.CommitTransaction();
			}
			catch (Exception e)
			{
				database.RollbackTransaction();
				throw e;
			}
		}

		/// <summary>
		/// Detect whether the Console user is a CyviVia Administrator or not
		/// </summary>
		/// <param name="database">CyviViaDatabase that administrator rights will be checked against</param>
		/// <param name="consoleUserId">IDN of the console user</param>
		/// <returns></returns>
		public static bool IsAdministrator(CyviViaDatabase database, int consoleUserId)
		{
			// An administrator is a console user whose Rights value equals int.MaxValue; the count
			// must be exactly 1, so an unknown id, or a user with any other Rights value, yields
			// false.
			string sql = "select count(*) from ConsoleUser where ConsoleUser_Idn = ? and Rights = ?";
			int count = database.ExecuteScalarP(sql, new object[] { consoleUserId, int.MaxValue });
			return count == 1;
		}

		/// <summary>
		/// Access the Task Owner from the console user IDN associated with the task.
		/// </summary>
		/// <param name="database">CyviViaDatabase that the task resides in</param>
		/// <param name="taskId">The ID for the task</param>
		/// <returns></returns>
		public static string GetTaskOwner(CyviViaDatabase database, int taskId)
		{
			string userName = string.Empty;
			// Find throws when the task does not exist; a task with no owner (consoleuserid zero
			// or below) returns an empty string without touching ConsoleUser.
			TASK_DATA taskData = Find(database, taskId);
			if (taskData.consoleuserid > 0)
			{
				DataRow row = database.ExecuteRow("ConsoleUser", taskData.consoleuserid);
				userName = row["UserName"].ToString();
			}
			return userName;
		}

		/// <summary/>
		protected static TASK_DATA[] DataTableToTaskData(DataTable table)
		{
			// Converts rows in table order; an empty table yields an empty array, not null.
			ArrayList list = new ArrayList();
			foreach (DataRow row in table.Rows)
			{
				list.Add(GetTaskDataFromRow(row));
			}
			return (TASK_DATA[])list.ToArray(typeof(TASK_DATA));
		}

		/// <summary/>
		public static TASK_DATA[] GetTasks(CyviViaDatabase database, int consoleUserId)
		{
			return DataTableToTaskData(GetTasksTable( database, consoleUserId));
		}

		/// <summary/>
		public static TASK_DATA[] GetTasksByExeName(CyviViaDatabase database, int consoleUserId, string exeName, ScriptType iScriptType)
		{
			return DataTableToTaskData(GetTasksTableByExeName(database, consoleUserId, exeName, iScriptType));
		}

		/// <summary />
		protected static string SelectTaskTableSql(CyviViaDatabase database)
		{
			// Shared base query with no trailing filter, so callers append further conditions that
			// start with " AND ".
			string sql;
			if (database.IsOracle)
				sql = @"SELECT a.*, exe.exe_clsid, c.SCRIPTTYPE FROM LD_SCHEDULE_EXE exe, LD_TASK a, LD_TASK_CONFIG b, SCRIPT c 
					WHERE exe.LD_SCHEDULE_EXE_IDN = b.LD_SCHEDULE_EXE_IDN 
					AND a.LD_TASK_CONFIG_IDN = b.LD_TASK_CONFIG_IDN 
					AND b.CFG_NAME = c.FILENAME(+)";
			else
				sql = @"SELECT a.*, exe.exe_clsid, c.SCRIPTTYPE FROM LD_SCHEDULE_EXE exe, LD_TASK a, LD_TASK_CONFIG b 
						LEFT OUTER JOIN SCRIPT c ON b.CFG_NAME = c.FILENAME 
						WHERE a.LD_TASK_CONFIG_IDN = b.LD_TASK_CONFIG_IDN 
						AND exe.LD_SCHEDULE_EXE_IDN = b.LD_SCHEDULE_EXE_IDN";
			return sql;
		}


		/// <summary />
		protected static string GetTasksTableSql(CyviViaDatabase database, int consoleUserId)
		{
			// A null list selects the branch of the overload below that writes the user id
			// straight into the SQL text instead of adding a placeholder.
			ArrayList parameter = null;
			return GetTasksTableSql(database, consoleUserId, ref parameter);
		}

		/// <summary />
        protected static string GetTasksTableSql(CyviViaDatabase database, int consoleUserId, ref ArrayList parameter)
        {
              string sql = SelectTaskTableSql(database);
              // Administrators get the unfiltered list; everyone else sees only tasks they own
              // plus tasks flagged public.
              if (!IsAdministrator(database, consoleUserId))
              {
                  // When the caller collects parameters, the user id is bound as the first
                  // placeholder, so any parameters appended later must follow it in the same order
                  // as their placeholders.
                  if (parameter != null)
                  {
                      sql += " AND (a.CONSOLEUSER_IDN = ? OR a.ISPUBLIC = 1)";
                      parameter.Add(consoleUserId);
                  }
                  else
                  {
                      sql += string.Format(" AND (a.CONSOLEUSER_IDN = {0} OR a.ISPUBLIC = 1)", consoleUserId);
                  }
              }

			  return sql;
        }

		/// <summary>Returns a recordset containing tasks that CANCELS are requested for</summary>
		public static DataTable GetCancelRequestedTasksTable(CyviViaDatabase database)
		{
			// Returns only the LD_TASK columns of tasks whose status is CANCEL_REQUESTED; the
			// format calls have no arguments and leave the text as it is.
			string sql;
			if (database.IsOracle)
				sql = string.Format(@"SELECT a.* FROM LD_SCHEDULE_EXE exe, LD_TASK a, LD_TASK_CONFIG b, SCRIPT c 
					WHERE exe.LD_SCHEDULE_EXE_IDN = b.LD_SCHEDULE_EXE_IDN AND a.LD_TASK_CONFIG_IDN = b.LD_TASK_CONFIG_IDN 
					AND b.CFG_NAME = c.FILENAME(+) AND a.TASK_STATUS = ?");
			else
				sql = string.Format(@"SELECT a.* FROM LD_SCHEDULE_EXE exe, LD_TASK a, LD_TASK_CONFIG b 
						LEFT OUTER JOIN SCRIPT c ON b.CFG_NAME = c.FILENAME WHERE a.LD_TASK_CONFIG_IDN = b.LD_TASK_CONFIG_IDN 
						AND exe.LD_SCHEDULE_EXE_IDN = b.LD_SCHEDULE_EXE_IDN AND a.TASK_STATUS = ?");
			return database.ExecuteDataTableP(sql, (int)STATUS.CANCEL_REQUESTED);
		}

		/// <summary />
		public static DataTable GetTasksTable(CyviViaDatabase database, int consoleUserId)
		{
			// Uses the null-list overload, so the user id is already part of the SQL text when it
			// reaches ExecuteDataTableP.
			return database.ExecuteDataTableP(GetTasksTableSql(database, consoleUserId), consoleUserId);
		}

		/// <summary />
		public static DataTable GetTasksTableByExeName(CyviViaDatabase database, int consoleUserId, string exeName, ScriptType scriptType)
		{
			// The list starts empty and the overload may add the user id, so the exe name added
			// next lines up with the final placeholder.
			ArrayList parameters = new ArrayList();
			string sql = GetTasksTableSql(database, consoleUserId, ref parameters);
			// SCRIPTTYPE_ANY (-1) skips the script filter; any other value is written into the SQL
			// as its integer, for example SCRIPTTYPE_OSD becomes " AND c.SCRIPTTYPE = 1".
			if (scriptType  != ScriptType.SCRIPTTYPE_ANY)
			{
				string scriptFilter = string.Format(" AND c.SCRIPTTYPE = {0}", (int)scriptType);
				sql += scriptFilter;
			}
			sql += " AND exe.EXE_NAME = ?";
			parameters.Add(exeName);
			// Example for a non-administrator: the SQL ends "... = ? OR a.ISPUBLIC = 1) AND
			// exe.EXE_NAME = ?" and the bound values are { consoleUserId, exeName }.
			return database.ExecuteDataTableP(sql, (object[])parameters.ToArray(typeof(object)));
		}

		/// <summary />
		public static TASK_DATA[] GetAllTasks(CyviViaDatabase database)
		{
			return DataTableToTaskData(GetAllTasksTable(database));
		}

		/// <summary />
		public static DataTable GetAllTasksTable(CyviViaDatabase database)
		{
			// Applies no ownership filter, so every task is returned whatever the caller's rights.
			return database.ExecuteDataTable(SelectTaskTableSql(database));
		}

		/// <summary />
		public static DataTable GetScriptTasks(CyviViaDatabase database)
		{
            // Selects every task whose executable is named "Execute INI Script", with the script
            // type when a matching SCRIPT row exists; DISTINCT collapses rows the joins repeat.
            string sql = "";
            if (database.IsOracle)
                sql = "SELECT DISTINCT T.*, S.ScriptType FROM ld_task T, ld_task_config C, script S, ld_schedule_exe E WHERE T.ld_task_config_idn = C.ld_task_config_idn AND C.ld_schedule_exe_idn = E.ld_schedule_exe_idn AND E.exe_name = ? AND C.CFG_NAME = S.FILENAME(+)";
            else
                sql = "SELECT DISTINCT T.*, S.ScriptType FROM ld_task T, ld_task_config C left outer join script S on C.cfg_name = S.filename, ld_schedule_exe E WHERE T.ld_task_config_idn = C.ld_task_config_idn AND C.ld_schedule_exe_idn = E.ld_schedule_exe_idn AND E.exe_name = ?";
            return database.ExecuteDataTableP(sql, "Execute INI Script");
        }

		/// <summary />
		public static STATUS GetTaskStatusBasedOnMachines(CyviViaDatabase database, int taskId)
		{
			int iSuccessTargetCount = 0;
			int iFailedTargetCount = 0;
			int iTargetPendingCount = 0;

			// The out arguments come in the order failed, success, pending, which differs from the
			// order the counters are declared in.
			TaskMachine.GetTaskMachineStats(database, taskId, out iFailedTargetCount, out iSuccessTargetCount, out iTargetPendingCount);

			// Rules are checked in order and the first match wins. Examples: 0/0/0 machines gives
			// DONENONE; 5 succeeded with none pending or failed gives DONEALL; 3 succeeded with 2
			// failed gives DONEPARTIAL; 0 succeeded with 4 failed and none pending gives DONENONE.
			if (iSuccessTargetCount + iTargetPendingCount + iFailedTargetCount == 0)
				return STATUS.DONENONE;
			else
			if (iTargetPendingCount == 0 && iFailedTargetCount == 0) 
				return STATUS.DONEALL;
			else
			if (iSuccessTargetCount != 0) 
				return STATUS.DONEPARTIAL;
			else
			if (iFailedTargetCount != 0 && iTargetPendingCount == 0) 
				return STATUS.DONENONE;
			else
			if (Tasks.TaskMachine.GetIncompleteMachineCount(database, taskId) != 0) //CHECK TO SEE IF IT IS WAITING ON OTHERS
				return STATUS.DONEPARTIAL;
				
			//we don't the state, something must have gone wrong
			return STATUS.DONEUNKNOWN;
		}

		/// <summary>
		/// The same rules over all of the task's machines, whatever the scope of its owner.
		/// </summary>
		public static STATUS GetTaskStatusBasedOnMachinesNoScope(CyviViaDatabase database, int taskId)
		{
			const string sql = "SELECT COUNT(*) FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ? AND MAC_STATUS IN (?, ?)";
			int failed = database.ExecuteScalarP(sql, taskId, (int)MACSTATUS.FAILED, (int)MACSTATUS.FAILED_DONTRETRY);
			int successful = database.ExecuteScalarP(sql, taskId, (int)MACSTATUS.DONE, (int)MACSTATUS.DONE);
			int other = database.ExecuteScalarP("SELECT COUNT(*) FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ? AND MAC_STATUS NOT IN (?, ?, ?)",
				taskId, (int)MACSTATUS.FAILED, (int)MACSTATUS.FAILED_DONTRETRY, (int)MACSTATUS.DONE);
			if (successful + other + failed == 0 || (successful == 0 && other == 0))
				return STATUS.DONENONE;
			if (other == 0 && failed == 0)
				return STATUS.DONEALL;
			if (successful != 0 || Tasks.TaskMachine.GetIncompleteMachineCount(database, taskId) != 0)
				return STATUS.DONEPARTIAL;
			return STATUS.DONEUNKNOWN;
		}

		/// <summary />
		public static bool IsTaskCanceled(CyviViaDatabase database, int taskId)
		{
			// True when exactly this task exists with status CANCEL_REQUESTED; a missing task
			// reads as not canceled.
			const string sql = @"select count(LD_TASK_IDN) from LD_TASK where LD_TASK_IDN = ? and TASK_STATUS = ?";
			int count = database.ExecuteScalarP(sql, new object[] { taskId, (int)STATUS.CANCEL_REQUESTED });
			return (0 != count);
		}

		/// <summary />
		public static TASK_DATA GetTaskDataFromRow(DataRow row)
		{
			TASK_DATA result = new TASK_DATA();
			result.InitFromDataRow( row );
			return result;
		}

		/// <summary />
		protected static string[] Columns
		{
			get 	
			{
				// Delegates to TASK_DATA so the column order always matches the array that Values
				// returns.
				return TASK_DATA.Columns;
			}
		}

		/// <summary />
		protected static object[] Values(TASK_DATA taskData)
		{
			return taskData.Values();
		}

		public static string[] AssociatedDistributionPackages(CyviViaDatabase database, int queryId)
		{
			// Lists the names of packages whose prerequisite query is queryId; an empty or null
			// result gives an empty array.
			ArrayList list = new ArrayList();
			string sql = "select Name from PACKAGE where pre_req_query_idn = ?";
			DataTable table = database.ExecuteDataTableP(sql, queryId);

			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					list.Add(row["Name"]);
				}
			}

			return (string[])list.ToArray(typeof(string));
		}

		public static string[] AssociatedDistributionTasks(CyviViaDatabase database, int queryId, int queryType)
		{
			ArrayList list = new ArrayList();
			// Default lookup: names of tasks that target the given query id with the given query
			// type.
			string sql = "SELECT TASK_NAME FROM LD_TASK WHERE LD_TASK_IDN IN (SELECT LD_TASK_IDN FROM SCHEDULEDQUERIES WHERE QUERY_TYPE = ? AND QUERY_IDN = ?)";
			object[] parameters = new object[] { queryType, queryId };
			// For query type 3 the id is expanded to itself and all of its descendants in
			// CUSTOMGROUP, with one placeholder for each id.
			if (queryType == 3)
			{
				sql = "SELECT TASK_NAME FROM LD_TASK WHERE LD_TASK_IDN IN (SELECT LD_TASK_IDN FROM SCHEDULEDQUERIES WHERE QUERY_TYPE = ? AND QUERY_IDN IN (";
				// Example: group 7 with children 9 and 12 yields "7, 9, 12", which splits into
				// three elements and three "?" placeholders.
				string[] deviceGroupIds = GetDeviceGroupChildIds(database, queryId).Split(',');
				foreach (string id in deviceGroupIds)
				{
					sql += "?,";
				}

				// Removes the comma left after the last "?" and closes both IN lists.
				sql = sql.TrimEnd(',') + ") )";

				ArrayList collection = new ArrayList();
				collection.Add(queryType);
				collection.AddRange(deviceGroupIds);
				// Bound values are the query type followed by every group id, matching the
				// placeholder order.
				parameters = collection.ToArray();
			}

			DataTable table = database.ExecuteDataTableP(sql, parameters);

			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					list.Add(row["TASK_NAME"]);
				}
			}

			return (string[])list.ToArray(typeof(string));
		}

		private static string GetDeviceGroupChildIds(CyviViaDatabase database, int queryId)
		{
			// The recursive builder leaves a trailing ", "; removing the last two characters turns
			// "7, 9, 12, " into "7, 9, 12".
			string ids = GetDeviceGroupIdsRecursive(database, queryId);
			return ids.Substring(0, ids.Length - 2);
		}

		private static string GetDeviceGroupIdsRecursive(CyviViaDatabase database, int queryId)
		{
			StringBuilder sb = new StringBuilder();
			// Depth-first: each id is written before its children, so a parent comes before its
			// subtree, followed by the next sibling's subtree.
			sb.Append(queryId + ", ");
			// One query per group visited; recursion ends at groups with no children.
			DataTable table = database.ExecuteDataTableP("SELECT CUSTOMGROUP_IDN FROM CUSTOMGROUP WHERE PARENTCUSTOMGROUP_IDN = ?", queryId);
			foreach (DataRow row in table.Rows)
			{
				sb.Append(GetDeviceGroupIdsRecursive(database, Convert.ToInt32(row["CUSTOMGROUP_IDN"])));
			}

			return sb.ToString();
		}

		/// <summary>
		/// Update all machines of the task that are currently reporting the given status
		/// </summary>
		protected static bool UpdateAllMachinesByCurrentStatus(CyviViaDatabase database, int taskid, int iStatus, int iRetCode, int currentStatus)
		{
			try
			{
				// NOCHANGE means leave machines as they are, so it reports success without running
				// any update.
				if (iStatus == Convert.ToInt32(MACSTATUS.NOCHANGE))
				{
					return true;
				}

				// Only rows of this task whose MAC_STATUS equals currentStatus are changed, and
				// each gets the new status and return code.
				string sql = "UPDATE LD_TASK_MACHINE SET MAC_STATUS = ?, MAC_RETCODE = ? WHERE LD_TASK_IDN = ? AND MAC_STATUS = ?";
				object[] parameters = new object[] { iStatus.ToString(), iRetCode.ToString(), taskid.ToString(), currentStatus.ToString() };
				database.ExecuteNonQueryP(sql, parameters);
								
				return true;
			
			}
			catch(Exception ex)
			{
				// Failures are logged and reported as false instead of thrown, so callers such as
				// HandleCanceledTasks continue with the next step.
				RollingLog.Log("Exception: {0}", ex.ToString());
				return false;
			}
		}


		/// <summary>
		/// Update all machines of the task if they are currently reporting as active not to NOT active
		/// </summary>
		public static bool UpdateAllActiveMachines(CyviViaDatabase database, int taskid, int iStatus, int iRetCode)
		{
			// Moves every machine still marked ACTIVE for the task to the given status and return
			// code.
			return UpdateAllMachinesByCurrentStatus(database, taskid, iStatus, iRetCode, Convert.ToInt32(MACSTATUS.ACTIVE));
		}

		/// <summary>
		/// Update all machines of the task if they are currently reporting as WAITING not to WAITING
		/// </summary>
		public static bool UpdateAllPendingMachines(CyviViaDatabase database, int taskid, int iStatus, int iRetCode)
		{
			// Moves every machine still marked WAITING for the task to the given status and return
			// code.
			return UpdateAllMachinesByCurrentStatus(database, taskid, iStatus, iRetCode, Convert.ToInt32(MACSTATUS.WAITING));
		}

		/// <summary>
		/// Helper function to identify tasks that are canceled but that no one is paying attention to.
		/// This typically happens while agents are running and the console has been shut down.
		/// This function allows us to transition these abandoned canceled tasks to a proper state.
		/// </summary>
		/// <param name="database"></param>
		/// <param name="runningTaskIds">The active task ids on the ManageAgent</param>
		internal static void HandleCanceledTasks(CyviViaDatabase database, int[] runningTaskIds)
		{
			// Collects the ids of settled tasks so their delegated copies can be canceled in one
			// process launch at the end.
			ArrayList taskIdsToCancelOnDelegates = new ArrayList();
			
			DataTable table = GetCancelRequestedTasksTable(database);
			// Nothing is pending cancel, so nothing is settled and no process is started.
			if (table == null || table.Rows == null || table.Rows.Count == 0)
				return;
			TASK_DATA[] tasksDataArray = DataTableToTaskData(table);

			
			foreach (TASK_DATA taskData in tasksDataArray)
			{
				bool bTaskIdFound = false;
				// Linear search: a task that the agent still runs is left alone for the agent to
				// cancel itself.
				foreach (int id in runningTaskIds)
				{
					if (taskData.taskid == id)
					{
						bTaskIdFound = true;
						break;
					}
				}
				if (! bTaskIdFound )
				{
					taskIdsToCancelOnDelegates.Add(taskData.taskid);

					TaskApi api = new TaskApi();
					// A task that has never started has no machine results, so it goes straight to
					// HOLD.
					if (taskData.timeLastStart == 0)
					{
						// Task Is Waiting On Retry.
						api.InnerSetTaskStatusWithRetryDelay(database, taskData.taskid, STATUS.HOLD, false, 0); //game over - put the task on hold
					}
					else
					{
						// Active and waiting machines are both marked canceled before the status
						// is worked out, so GetTaskStatusBasedOnMachines sees final machine
						// states.
						UpdateAllActiveMachines(database, taskData.taskid, Convert.ToInt32(MACSTATUS.CANCELED), Convert.ToInt32(TASKLOG_ERRORS.cjJobCanceled)); //this assumes that any machines which are still active were just too late to get the cancel, for whatever reason
				
						//update all the machines that are still waiting
						UpdateAllPendingMachines(database, taskData.taskid, Convert.ToInt32(MACSTATUS.CANCELED), Convert.ToInt32(TASKLOG_ERRORS.cjJobCanceled));

						// With no targeted machines there are no results to summarize, so the task
						// is parked on HOLD.
						if (TaskMachine.GetTargetedMachinesCount(database, taskData.taskid) == 0)
						{
							// no machines are targeted, then there is there is no point in leaving this task in STATUS.CANCEL_REQUESTED 
							api.InnerSetTaskStatusWithRetryDelay(database, taskData.taskid, STATUS.HOLD, false, 0); //game over - put the task on hold
						}
						else
						{
							api.InnerSetTaskStatusWithRetryDelay(database, taskData.taskid, Tasks.Task.GetTaskStatusBasedOnMachines(database, taskData.taskid), false, 0); //figure out which machines actually failed
						}
					}
				}
			}

			// Runs once after the loop; an empty list returns at once without starting a process.
			CancelTasksOnDelegates(database, taskIdsToCancelOnDelegates);
		}

		/// <summary />
		internal static string ConvertArrayListToCommaDelimitedString(ArrayList input)
		{
			// Example: [12, 15] becomes "12,15"; an empty list becomes "".
			string outputStr = "";

			foreach (object obj in input)
			{
				outputStr += string.Format("{0},", obj);
			}

			return outputStr.TrimEnd(',');
		}

		/// <summary>Spin off a process that will cancel the task on delegates</summary>
		internal static void CancelTasksOnDelegates(CyviViaDatabase db, ArrayList taskIDsToCancelOnDelegates)
		{
			// No ids means there is nothing to cancel, so no process is launched.
			if (taskIDsToCancelOnDelegates.Count == 0)
				return;

			try
			{
				// Launches CancelTasksOnDelegates.exe from the path GetLDMainPath gives, with the
				// comma-separated ids as its only argument. Failure to start is logged and
				// swallowed so that status handling is not interrupted.
				string taskCancelPath = db.GetLDMainPath( "CancelTasksOnDelegates.exe" );
				Process.Start(taskCancelPath, ConvertArrayListToCommaDelimitedString(taskIDsToCancelOnDelegates) );
			}
			catch(Exception ex)
			{
				RollingLog.Log("Failed to CancelTasksOnDelegates: {0}", ex.ToString() );
			}
		}

		protected static TimeSpan TimeSpanForTask(TASK_DATA td)
		{
			// The week flags choose the repeat interval that SetTaskStatus adds to push a
			// recurring task past the current time.
			uint iWeek = td.weekFlags;
			switch (iWeek)
			{
				case 0: // This is a monthly event
				{ 
					// first we need to find the number of seconds in this month
 					DateTime dtNext = Database.TimeTToDateTime(td.timeNextStart);
					// Uses the real length of the month that starts at the next run time, so a run
					// on Jan 15 steps 31 days to Feb 15 and a run on Feb 15 steps 28 or 29 days.
					DateTime dtPlusMonth = dtNext.AddMonths(1);
					return dtPlusMonth - dtNext;
				}
				case 255: //This is a week day event
				{
					// we only need to do a 'day off the month' fixup if it is a weekday based task.
					return new TimeSpan(1, 0, 0, 0);  
				} 
				case 0x00008000: // This is an hourly event
				{
					return new TimeSpan(0,1,0,0);
				}
				default: // This is just a plain old weekly event
				{
					return new TimeSpan(7, 0, 0, 0); 
				}
			}
		}

		/// <summary>
		/// Set the Task Status of a specific task identifier
		/// </summary>
		public static void SetTaskStatus(CyviViaDatabase myDb, int taskid, STATUS iStatus, bool bReschedule, int retryDelay)
		{
			//Find the task we are setting the status on
			if (iStatus == STATUS.NOCHANGE)
				return;

			// Find throws for an unknown id, so a missing task surfaces as an exception before
			// anything is written.
			TASK_DATA td = Tasks.Task.Find(myDb, taskid);

			// An unchanged status is skipped only when no reschedule is asked for; with
			// bReschedule set, the rest still runs so the run times are updated.
			if (td.taskStatus == iStatus && ! bReschedule) //SECOND CONDITION WAS ADDED FOR INI TASKS, WHICH NEED THEIR TIME SET TO OBTAIN THE ORIGINAL TIME THE TASK WAS STARTED
				return; //just update the same status stuph.

			// set the last status
			td.lastStatus = Convert.ToInt32(td.taskStatus);
			td.taskStatus = iStatus;

			// Entering WORKING stamps the current time as the start of this run.
			if (STATUS.WORKING == td.taskStatus)
			{
				td.lastStatus = Convert.ToInt32(STATUS.WORKING);
				td.timeLastStart = Database.DateTimeToTimeT(DateTime.Now);
			}

			// determine whether this is the end of a task
			bool bTaskHasEnded = false;
			bool bTaskIsFailed = false;
			// Sorts the new status into clean endings and failures that may retry; every other
			// status leaves both flags false.
			switch (iStatus)
			{
				case STATUS.DONE:				//Various end of task statuses
				case STATUS.DONEALL:
				case STATUS.FAILED_DONTRETRY:
				case STATUS.PULL_AVAILABLE:
					bTaskHasEnded = true;
					break;
				case STATUS.FAILED:					//Anything that needs to retry
				case STATUS.SERVICESTOP:
				case STATUS.DONEPARTIAL:
				case STATUS.DONENONE:
				case STATUS.DONEUNKNOWN:
					bTaskIsFailed = true;
					bTaskHasEnded = true;
					break;
				case STATUS.WAITING:
					break;
				case STATUS.WORKING:
					break;
				case STATUS.INVALID:
					break;
			}

			// Every ending, clean or failed, counts as one attempt and records the end time.
			if (bTaskHasEnded)
			{
				td.timeLastEnd = Database.DateTimeToTimeT(DateTime.Now);
				td.timesTried = td.timesTried + 1;
			}

			//if we can retry, then it's not really failed yet, is it??
			if (bTaskIsFailed && td.timesTried <= td.maxRetries) 
			{
				//Don't change the task status here, so it will be selected for retry.
				td.lastStatus = Convert.ToInt32(td.taskStatus);
				td.taskStatus = STATUS.WAITING;
				td.timeNextStart = Database.DateTimeToTimeT(DateTime.Now) + retryDelay;
				bTaskHasEnded = false;
			}
			
			if (bTaskHasEnded)
			{
				// Only tasks with week or day flags recur; tasks with neither keep their final
				// status.
				if (td.weekFlags != 0u || td.dayFlags != 0u) //if the task is schedule based (as opposed to always and hold)
				{
					td.lastStatus = Convert.ToInt32(td.taskStatus);
					if (bReschedule)
					{
						td.taskStatus = STATUS.WAITING;
						td.timesTried = 0;
					    
						//fix up missing start time
						if (td.timeNextStart == 0)
							td.timeNextStart = Database.DateTimeToTimeT(DateTime.Now);
						
						//Make sure we don't start this event in the past
						if (td.timeLastEnd > td.timeNextStart)
						{
							td.timeLastStart = td.timeNextStart;
							DateTime dt = Database.TimeTToDateTime(td.timeNextStart);
							DateTime dtNow = myDb.DatabaseDateNow;

							// Steps by whole intervals until the time is past the database's
							// current time. Example: weekly, next start 10 days ago: after one
							// step it is 3 days ago, still not past, so after two steps it is 4
							// days ahead.
							do
							{
								dt += TimeSpanForTask(td);
							} 
								while (dt <= dtNow);

							td.timeNextStart = Database.DateTimeToTimeT(dt);
						}

						// Records when the reschedule happened for the scheduler.
						SchedulerTasks.SetLastRescheduleTimeToNow(myDb, td.taskid);
					}
				}
			}

			// All changes go back in one full-row update through Modify.
			Tasks.Task.Modify(myDb, td);
		}

		/// <summary>
		/// Return a count of all query targets for the specified task.
		/// </summary>
		public static int QueryTargetCount(CyviViaDatabase database, int taskid)
		{
			// Counts query targets of any type attached to the task; the 0 passed with the
			// parameters is part of the ExecuteScalarP call.
			string		sql			= "select count(*) from ScheduledQueries where LD_TASK_IDN = ?";
			object[]	parameters	= new object[] { taskid.ToString() };

			return database.ExecuteScalarP(sql, 0, parameters);
		}

		/// <summary>
		/// Return a count of all query targets for the specified task.
		/// </summary>
		public static int QueryTargetCountByType(CyviViaDatabase database, int taskid, int queryType)
		{
			// Same count as QueryTargetCount, limited to one query type; the values are bound in
			// the order task id, then type.
			object[] parameters = new object[] { taskid.ToString(), queryType.ToString() };
			string sql = "select count(*) from ScheduledQueries where LD_TASK_IDN = ? and Query_Type = ?";

			return database.ExecuteScalarP(sql, 0, parameters);
		}

		public static int LdapTargetCount(CyviViaDatabase database, int taskid)
		{
			// Counts the LDAP targets stored for the task.
			string sql = "select count(*) from LD_LDAP_TARGETS where LD_TASK_IDN = ?";
			object[] parameters = new object[] { taskid.ToString() };

			return database.ExecuteScalarP(sql, 0, parameters);
		}

		protected static void SetSkeletonState(CyviViaDatabase database, string core, int state, int taskId)
		{
			string sql = string.Empty;
            if (database.IsOracle)
            {
                // Oracle reaches a linked table by putting "@link" after the table name, while
                // other databases put "[link].[catalog].[schema]." before it, hence the two forms.
                sql = "update LD_TASK" + GetLinkInfo(database, core) + " set SKELETON_COMPLETE = ? where LD_TASK_IDN = ?";
            }
            else
            {
                sql = "update " + GetLinkInfo(database, core) + "LD_TASK set SKELETON_COMPLETE = ? where LD_TASK_IDN = ?";
            }

			string taskID = taskId.ToString();

			// Delegated tasks store the flag on their DelegatedTask row, keyed by the id that
			// TaskDelegation.DelegatedTaskId gives.
			if (TaskDelegation.IsDelegatedTask(taskId))
			{
                if (database.IsOracle)
                {
                    sql = "update DelegatedTask" + GetLinkInfo(database, core) + " set SkeletonComplete = ? where DelegatedTask_Idn = ?";
                }
                else
                {
                    sql = "update " + GetLinkInfo(database, core) + "DelegatedTask set SkeletonComplete = ? where DelegatedTask_Idn = ?";
                }
				taskID = TaskDelegation.DelegatedTaskId(taskId).ToString();
			}

			object[] parameters = new object[] { state.ToString(), taskID };

			database.ExecuteNonQueryP(sql, parameters);
		}

		public static void SetSkeletonComplete(CyviViaDatabase database, int taskId)
		{
			// Overloads without a core pass string.Empty for it; state 1 sets the flag and 0
			// clears it.
			SetSkeletonState(database, string.Empty, 1, taskId);
		}

		public static void ClearSkeletonComplete(CyviViaDatabase database, int taskId)
		{
			SetSkeletonState(database, string.Empty, 0, taskId);
		}

		public static void SetSkeletonComplete(CyviViaDatabase database, string core, int taskId)
		{
			SetSkeletonState(database, core, 1, taskId);
		}

		public static void ClearSkeletonComplete(CyviViaDatabase database, string core, int taskId)
		{
			SetSkeletonState(database, core, 0, taskId);
		}

		public static string GetLinkInfo(CyviViaDatabase database, string core)
		{
			string sql = "SELECT SYSTEM_IDN, CONNECTINFO, LINKNAME FROM METASYSTEMS WHERE CORESERVER = ?";
            // Finds the linked-server entry for the core; no row, an empty link name or no
            // COMPUTER table all give string.Empty, and table names are then used unqualified.
            DataRow row = database.ExecuteRowP(sql, core);

            if (row != null)
            {
                string linkName = row["LINKNAME"].ToString();
                if (linkName.Length > 0)
                {
                    // Opens a separate connection with the stored connection string only to read
                    // the catalog and schema of the remote COMPUTER table.
                    using (OleDbConnection connection = new OleDbConnection(row["CONNECTINFO"].ToString()))
                    {
                        connection.Open();
                        DataTable dt = connection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, "COMPUTER", "TABLE" });
                        // Only the first matching table is used; the loop returns on its first
                        // pass.
                        foreach (DataRow oRow in dt.Rows)
                        {
                            if (database.IsOracle)
                            {
                                return string.Format("@{0}", linkName);
                            }
                            else
                            {

                                return string.Format("[{0}].[{1}].[{2}].", linkName, oRow["TABLE_CATALOG"].ToString(), oRow["TABLE_SCHEMA"].ToString());
                            }
                        }
                    }
                }
            }
			return string.Empty;
		}

		public static bool IsSkeletonComplete(CyviViaDatabase database, string core, int taskId)
		{
			string sql = string.Empty;
            // Built the same way as in SetSkeletonState, so the flag is read from the same table
            // it is written to.
            if (database.IsOracle)
            {
                sql = "select SKELETON_COMPLETE from LD_TASK" + GetLinkInfo(database, core) + " where LD_TASK_IDN = ?";
            }
            else
            {
                sql = "select SKELETON_COMPLETE from " + GetLinkInfo(database, core) + "LD_TASK where LD_TASK_IDN = ?";
            }
			string taskID = taskId.ToString();

			if (TaskDelegation.IsDelegatedTask(taskId))
			{
                if (database.IsOracle)
                {
                    // Aliases the delegated column to SKELETON_COMPLETE so that one read path
                    // below serves both tables.
                    sql = "select SkeletonComplete as SKELETON_COMPLETE from DelegatedTask" + GetLinkInfo(database, core) + " where DelegatedTask_Idn = ?";
                }
                else 
                {
                    sql = "select SkeletonComplete as SKELETON_COMPLETE from " + GetLinkInfo(database, core) + "DelegatedTask where DelegatedTask_Idn = ?";
                }
				taskID = TaskDelegation.DelegatedTaskId(taskId).ToString();
			}

			object[] parameters = new object[] { taskID };

			DataRow row = database.ExecuteRowP(sql, parameters);

			// A missing row, a NULL value or 0 all count as not complete; any nonzero value counts
			// as complete.
			if (row == null)
				return false;

			if (DBNull.Value == row["SKELETON_COMPLETE"])
				return false;

			int completed = Convert.ToInt32(row["SKELETON_COMPLETE"]);

			if (0 == completed)
				return false;

			return true;
		}

		public static void UpdateTaskStatusBasedOnMachines(CyviViaDatabase db)
		{
			try
			{				
					STATUS eNewTaskStatus;
				
					int iTaskId;

					//make sure delegated tasks are skipped by the 'computer_idn > 2097151' criterion
					const string sql = "select ld_task_idn from ld_task where task_status in (?, ?) and ld_task_idn in (select distinct ld_task_idn from ld_task_machine where computer_idn > 2097151)";

					DataTable table = db.ExecuteDataTableP(sql, (int)STATUS.DONEPARTIAL, (int)STATUS.DONENONE);

					if (table != null)
					{
						TaskApi api = new TaskApi();
						// Each task's status is worked out again from its machines and saved
						// without rescheduling. The try block encloses the whole loop, so an
						// exception stops the remaining tasks after it is logged.
						for(int i = 0; i < table.Rows.Count; i++)
						{
							iTaskId = Convert.ToInt32(table.Rows[i][0]);
							eNewTaskStatus = Tasks.Task.GetTaskStatusBasedOnMachines(db, iTaskId);
							Tasks.Task.SetTaskStatus(db, iTaskId, eNewTaskStatus, false, 0);
						}
					}
			}
			catch (Exception ex)
			{
				RollingLog.Log("Exception: {0}", ex.ToString() );
				RollingLog.Log("Stack: {0}", ex.StackTrace);
			}
		}

		public static void CancelDelegatedTask(CyviViaDatabase db, string core, int taskId)
		{
			// Marks the delegated copy on the core's linked server as CANCEL_REQUESTED, keyed by
			// DelegatedTask id.
			string sql = string.Format("UPDATE {0}DELEGATEDTASK SET TASKSTATUS = ? WHERE DELEGATEDTASK_IDN = ?", GetLinkInfo(db, core));

			db.ExecuteNonQueryP(sql, (int)STATUS.CANCEL_REQUESTED, taskId);
		}

		public static void CheckTaskProgress(CyviViaDatabase database, string core, int taskId, out bool bComplete, out DateTime lastCheckpointTime)
		{
            string sql = "";
			ArrayList parameters = null;

			// A delegated task is found by the delegating task id plus this database's core name
			// in upper case, so the row matches whatever the case of the stored name.
			if (TaskDelegation.IsDelegatedTask(taskId))
			{
                if (database.IsOracle)
                {
                    sql = "select SkeletonComplete as SKELETON_COMPLETE, ProcessingCheckpoint as PROCESSING_CHECKPOINT from DelegatedTask" + GetLinkInfo(database, core) + " where DelegatingTask_IDN = ? and UPPER(DelegatingCoreName) = ?";
                }
                else 
                {
                    sql = "select SkeletonComplete as SKELETON_COMPLETE, ProcessingCheckpoint as PROCESSING_CHECKPOINT from " + GetLinkInfo(database, core) + "DelegatedTask where DelegatingTask_IDN = ? and UPPER(DelegatingCoreName) = ?";
                }
				int delegatedTaskId = TaskDelegation.DelegatedTaskId(taskId);

				parameters = new ArrayList(new string[] { delegatedTaskId.ToString(), database.CoreName.ToUpper() });
			}
			else
			{
				sql = "select SKELETON_COMPLETE, PROCESSING_CHECKPOINT from LD_TASK where LD_TASK_IDN = ?";
				parameters = new ArrayList(new string[] { taskId.ToString() });
			}

			DataRow row = database.ExecuteRowP(sql, (object[])parameters.ToArray(typeof(object)));

			// A missing row or either column being NULL is logged together with the SQL and its
			// parameters; the outputs are then false and DateTime.MinValue, so a caller cannot
			// tell this case from no progress.
			if (row == null || DBNull.Value == row["SKELETON_COMPLETE"] || DBNull.Value == row["PROCESSING_CHECKPOINT"])
			{
				string message = "Failed to find the delegated task, '" + sql + "', parameters";
				foreach (string s in parameters)
				{
					message = message + " " + s;
				}

				RollingLog.Log(message);
				bComplete = false;
				lastCheckpointTime = DateTime.MinValue;
			}
			else
			{			
				int completed = Convert.ToInt32(row["SKELETON_COMPLETE"]);
				bComplete = (0 != completed);
				// The checkpoint is the database time stored by UpdateTaskProcessingCheckpoint.
				lastCheckpointTime = Convert.ToDateTime(row["PROCESSING_CHECKPOINT"]);
			}
		}

		public static void UpdateTaskProcessingCheckpoint(CyviViaDatabase database, string core, int taskId)
		{
			// Stamps the checkpoint with the database server's clock, not the local clock; for
			// delegated tasks the stamp goes on the DelegatedTask row.
			string sql = "update LD_TASK set PROCESSING_CHECKPOINT = getdate() where LD_TASK_IDN = ?";
			string taskID = taskId.ToString();

			if (TaskDelegation.IsDelegatedTask(taskId))
			{
                if (database.IsOracle)
                {
                    sql = "update DelegatedTask" + GetLinkInfo(database, core) + " set ProcessingCheckpoint = getdate() where DelegatedTask_Idn = ?";
                }
                else 
                {
                    sql = "update " + GetLinkInfo(database, core) + "DelegatedTask set ProcessingCheckpoint = getdate() where DelegatedTask_Idn = ?";
                }
				taskID = TaskDelegation.DelegatedTaskId(taskId).ToString();
			}
		    // Runs after the table is chosen, so both the LD_TASK and the DelegatedTask statements
		    // use sysdate on Oracle.
		    if (database.IsOracle)
                sql = sql.Replace("getdate()", "sysdate");
			object[] parameters = new object[] { taskID };

			database.ExecuteNonQueryP(sql, parameters);
		}

	}
}
