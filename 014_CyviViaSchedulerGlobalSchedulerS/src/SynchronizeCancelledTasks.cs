/*
 * Clears cancelled delegated work from the rollup database. It first removes the delegated task
 * machines given to this machine for cancelled tasks. It then runs the cancel-tasks query once for
 * each of four cancel states. Every query text is logged before it runs, and any failure is logged
 * and returned as false.
 */
using System;
using CyviVia.ManagementSuite.Database;
using System.Data;

namespace CyviVia.Scheduler.GlobalScheduler.Synchronization
{
	/// <summary>
	/// Summary description for Synchronizer.
	/// </summary>
	public class SynchronizeCancelledTasks : DefaultSynchronizer
	{
		#region METHODS

		override protected bool DoWork(DataRow linkInfoRow, CyviViaDatabase rollupDatabase, IQueryFormatter queryFormatter)
		{
			string queryToExecute = "";
			
			string query = "";
			string myMachineName = "";
			try
			{
				myMachineName = System.Environment.MachineName.Replace("'", "''");
				//remove any DELEGATEDTASKMACHINES that have been allocated to us if the task has been cancelled.
				query = queryFormatter.Format(Sql.QueryId.CancelDelegatedTaskMachines);
				ManagementSuite.Database.RollingLog.Log(query);
				rollupDatabase.ExecuteNonQueryP(query, myMachineName);
				// The four cancel states are handled one at a time with the same query text, so
				// four statements run per pass.
				int[] taskStatus = new int[] {(int)TASKSTATUS.CancelPendingAcceptance, 
					(int)TASKSTATUS.CancelAccepted,
					(int)TASKSTATUS.CancelPaused,
					(int)TASKSTATUS.CancelWorking};
				//remove any DELEGATEDTASKS that have now become effectively cancelled in the status table (as opposed to the guistatus table)
				foreach(int status in taskStatus)
				{
					queryToExecute = queryFormatter.Format(Sql.QueryId.CancelDelegatedTasks);
					ManagementSuite.Database.RollingLog.Log(queryToExecute);
					// The status is bound twice, in the first and third positions with the machine
					// name between, so the query text must take three parameters in that order.
					rollupDatabase.ExecuteNonQueryP(queryToExecute, status, myMachineName, status);
				}
			}
			catch(Exception ex)
			{
				ManagementSuite.Database.RollingLog.Log(String.Format("SynchronizeCancelledTasks.Synchronize - {0}", ex.Message));
				ManagementSuite.Database.RollingLog.Log(String.Format("Sql being executed - {0}", queryToExecute));
				return false;
			}

			return true;
		}

		#endregion
	}
}
