/*
 * Rebuilds the delegated-task target machines for this core on the rollup database. It looks up
 * the delegated task ids tied to this machine's name and deletes their target-machine rows in
 * groups, using '?' markers bound to the ids. It then inserts fresh rows for the link's
 * SYSTEM_IDN. Any failure is logged with whichever queries were built and reported as false rather
 * than thrown.
 */
using System;
using CyviVia.ManagementSuite.Database;
using System.Data;
using CyviVia.ManagementSuite.Diagnostics;
using RollingLog = CyviVia.ManagementSuite.Diagnostics.RollingLog;

namespace CyviVia.Scheduler.GlobalScheduler.Synchronization
{
	/// <summary>
	/// Summary description for Synchronizer.
	/// </summary>
	public class SynchronizeMachineTargets : DefaultSynchronizer
	{
		#region METHODS

		override protected bool DoWork(DataRow linkInfoRow, CyviViaDatabase rollupDatabase, IQueryFormatter queryFormatter)
		{
			string deleteByTaskIdsQuery = "";
			string insertQuery = "";
			string whereClause = "";
			System.Collections.ArrayList taskIds = new System.Collections.ArrayList();

			try
			{
				whereClause = queryFormatter.Format(Sql.QueryId.GetDelegatedTaskIdsByCoreName);

				DataTable delegatedTasksTable = rollupDatabase.ExecuteDataTableP(whereClause, System.Environment.MachineName);

				if(delegatedTasksTable != null && delegatedTasksTable.Rows.Count > 0)
				{
					for(int delegatedTaskCount = 0; delegatedTasksTable.Rows.Count > delegatedTaskCount; delegatedTaskCount++)
					{
						object[] tasksToDelete = null;
						taskIds.Add(Convert.ToInt32(delegatedTasksTable.Rows[delegatedTaskCount]["DELEGATEDTASK_IDN"]));
						// Ids pile up in taskIds and are sent each time 100 have gathered
						// or at the last row, so the final row always flushes what is left. With 3
						// rows, the single delete happens at index 2 with three ids.
						if((delegatedTaskCount + 1) % 100 == 0 || delegatedTaskCount == delegatedTasksTable.Rows.Count - 1)
						{
							tasksToDelete = taskIds.ToArray();
							// The marker count is taken from the snapshot before Clear, so markers
							// and bound ids always match in number.
							string commaSepValues = queryFormatter.BuildQuestionMarkStringByNumber(tasksToDelete.Length);
							taskIds.Clear();
							deleteByTaskIdsQuery = queryFormatter.Format(Sql.QueryId.DeleteTaskMachines, commaSepValues);
							rollupDatabase.ExecuteNonQueryP(deleteByTaskIdsQuery, tasksToDelete);
						}
					}
				}

				insertQuery = queryFormatter.Format(Sql.QueryId.InsertTaskMachines);
				// Runs even when no delegated tasks were found. SYSTEM_IDN is passed as a string,
				// followed by the machine name.
				rollupDatabase.ExecuteNonQueryP(insertQuery, linkInfoRow["SYSTEM_IDN"].ToString(), System.Environment.MachineName);
			}
			catch(Exception ex)
			{
				RollingLog.Log(String.Format("SynchronizeMachineTargets.Synchronize - {0}", ex.Message));
				RollingLog.Log(String.Format("Sql being executed - {0}", whereClause));
				RollingLog.Log(String.Format("Sql being executed - {0}", deleteByTaskIdsQuery));
				RollingLog.Log(String.Format("Sql being executed - {0}", insertQuery));
				return false;
			}

			return true;	
		}

		#endregion
	}
}
