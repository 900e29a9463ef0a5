/*
 * Purges every rollup record tied to deleted tasks for one link. It asks for the deleted task ids
 * for this machine and turns them into a parameter array and a placeholder list of the same size.
 * It then formats nine delete statements with that list and runs each one with the same ids. Any
 * failure logs every query text and returns false.
 */
using System;
using System.Data;

using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.Scheduler.GlobalScheduler.Synchronization
{
	public class SynchronizeDeletedTasks:DefaultSynchronizer
	{
		public SynchronizeDeletedTasks()
		{
		}

		protected override bool DoWork(DataRow linkInfoRow, CyviViaDatabase rollupDatabase, IQueryFormatter queryFormatter){
			// Each string starts empty, so the catch can log all of them even when the failure
			// comes before some are formatted.
			string getDeletedTasksSql = "";
			string deleteTasksSql = "";
			string deleteTaskLogsSql = "";
			string deleteTaskMachinesSql = "";
			string deleteTaskMachineLogsSql = "";
			string deleteTaskJobsSql = "";
			string deleteTaskJobLogsSql = "";
			string deleteTaskPolicyUsersSql = "";
			string deleteTaskLDAPTargetsSql = "";
			string deleteTaskManualTargetDevicesSql = "";
			DataTable deletedTasksTable;
			object[] taskIds;
			string idsSql;
			try{
				getDeletedTasksSql = queryFormatter.Format(Sql.QueryId.GetDeletedTasks);
				deletedTasksTable= rollupDatabase.ExecuteDataTableP(getDeletedTasksSql, new object[]{Environment.MachineName});

				// A null or empty result skips every delete and still returns true.
				if(deletedTasksTable != null && 0 < deletedTasksTable.Rows.Count)
				{
					// The placeholder list is sized from the id count. With three deleted tasks,
					// each delete gets three placeholders and binds the three ids in order.
					taskIds = queryFormatter.BuildObjectArrayFromDataTable(deletedTasksTable);
					idsSql = queryFormatter.BuildQuestionMarkStringByNumber(taskIds.GetLength(0));

					deleteTasksSql = queryFormatter.Format(Sql.QueryId.DeleteTasks,idsSql);
					deleteTaskLogsSql = queryFormatter.Format(Sql.QueryId.DeleteTaskLogs,idsSql);
					deleteTaskMachinesSql = queryFormatter.Format(Sql.QueryId.DeleteTaskMachines,idsSql);
					deleteTaskMachineLogsSql = queryFormatter.Format(Sql.QueryId.DeleteTaskMachineLogs,idsSql);
					deleteTaskJobsSql = queryFormatter.Format(Sql.QueryId.DeleteTaskJobs,idsSql);
					deleteTaskJobLogsSql = queryFormatter.Format(Sql.QueryId.DeleteTaskJobLogs,idsSql);
					deleteTaskPolicyUsersSql = queryFormatter.Format(Sql.QueryId.DeleteTaskPolicyUsers,idsSql);
					deleteTaskLDAPTargetsSql = queryFormatter.Format(Sql.QueryId.DeleteTaskLDAPTargets,idsSql);
					deleteTaskManualTargetDevicesSql = queryFormatter.Format(Sql.QueryId.DeleteTaskManualTargetDevices,idsSql);

					// Each statement is issued on its own. If one throws, the ones after it do not
					// run, and the earlier ones are not undone here.
					rollupDatabase.ExecuteNonQueryP(deleteTasksSql, taskIds);
					rollupDatabase.ExecuteNonQueryP(deleteTaskLogsSql, taskIds);
					rollupDatabase.ExecuteNonQueryP(deleteTaskMachinesSql, taskIds);
					rollupDatabase.ExecuteNonQueryP(deleteTaskMachineLogsSql, taskIds);
					rollupDatabase.ExecuteNonQueryP(deleteTaskJobsSql, taskIds);
					rollupDatabase.ExecuteNonQueryP(deleteTaskJobLogsSql, taskIds);
					rollupDatabase.ExecuteNonQueryP(deleteTaskPolicyUsersSql, taskIds);
					rollupDatabase.ExecuteNonQueryP(deleteTaskLDAPTargetsSql, taskIds);
					rollupDatabase.ExecuteNonQueryP(deleteTaskManualTargetDevicesSql, taskIds);
				}
			}
			catch(Exception ex){
				RollingLog.Log("SynchronizeDeletedTasks.Synchronize - " + ex.Message);
				RollingLog.Log("Sql being executed - " + getDeletedTasksSql);
				RollingLog.Log("Sql being executed - " + deleteTasksSql);
				RollingLog.Log("Sql being executed - " + deleteTaskLogsSql);
				RollingLog.Log("Sql being executed - " + deleteTaskMachinesSql);
				RollingLog.Log("Sql being executed - " + deleteTaskMachineLogsSql);
				RollingLog.Log("Sql being executed - " + deleteTaskJobsSql);
				RollingLog.Log("Sql being executed - " + deleteTaskJobLogsSql);
				RollingLog.Log("Sql being executed - " + deleteTaskPolicyUsersSql);
				RollingLog.Log("Sql being executed - " + deleteTaskLDAPTargetsSql);
				RollingLog.Log("Sql being executed - " + deleteTaskManualTargetDevicesSql);
				// Failure is reported as false rather than rethrown, so Synchronize goes on to the
				// next link.
				return false;
			}
			return true;
		}

	}
}
