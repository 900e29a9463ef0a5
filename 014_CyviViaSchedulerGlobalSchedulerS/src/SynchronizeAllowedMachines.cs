/*
 * Rebuilds the allowed-machine rows of delegated tasks for this core. It reads the delegated task
 * ids tied to this machine's name and deletes their allowed-machine rows in groups, using '?'
 * markers bound to the ids. It then inserts fresh rows for the link. Failures are logged with the
 * delete and insert texts and reported as false.
 */
using System;
using CyviVia.ManagementSuite.Database;
using System.Data;
using RollingLog = CyviVia.ManagementSuite.Diagnostics.RollingLog;

namespace CyviVia.Scheduler.GlobalScheduler.Synchronization
{
	/// <summary>
	/// Summary description for Synchronizer.
	/// </summary>
	public class SynchronizeAllowedMachines : DefaultSynchronizer
	{
		override protected bool DoWork(DataRow linkInfoRow, CyviViaDatabase rollupDatabase, IQueryFormatter queryFormatter)
		{
			string whereClause = "";
			string insertQuery = "";
			string deleteByTaskIdsQuery = "";
			string commaSepValues = "";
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
						// Ids collect until 100 are held or the last row is
						// reached. The marker list is sized from taskIds.Count before Clear, so
						// markers match the ids sent.
						if(taskIds.Count >= 100 || delegatedTaskCount == delegatedTasksTable.Rows.Count - 1)
						{
							commaSepValues = queryFormatter.BuildQuestionMarkStringByNumber(taskIds.Count);
							tasksToDelete = taskIds.ToArray();
							taskIds.Clear();
							deleteByTaskIdsQuery = queryFormatter.Format(Sql.QueryId.DeleteTaskAllowedMachines, commaSepValues);
							rollupDatabase.ExecuteNonQueryP(deleteByTaskIdsQuery, tasksToDelete);
						}
					}
					// Unlike the target-machine sync, the insert sits inside the row check, so
					// with no delegated tasks nothing is inserted. The machine name is bound first
					// and SYSTEM_IDN second, as an int.
					int linkId = Convert.ToInt32(linkInfoRow["SYSTEM_IDN"]);
					insertQuery = queryFormatter.Format(Sql.QueryId.InsertTaskAllowedMachines);
					rollupDatabase.ExecuteNonQueryP(insertQuery, System.Environment.MachineName, linkId);
				}
			}
			catch(Exception ex)
			{
				RollingLog.Log(String.Format("SynchronizeAllowedMachines.Synchronize - {0}", ex.Message));
				RollingLog.Log(String.Format("Sql being executed - {0}", deleteByTaskIdsQuery));
				RollingLog.Log(String.Format("Sql being executed - {0}", insertQuery));
				return false;
			}

			return true;	
		}
	}
}
