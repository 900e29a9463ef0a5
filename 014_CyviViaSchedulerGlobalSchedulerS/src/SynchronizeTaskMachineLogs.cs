/*
 * Refreshes machine log rows on the rollup database for one link, either for all tasks or for a
 * given list of task ids. Each pass deletes the existing rows for the link's SYSTEM_IDN and then
 * inserts current ones for this machine, so the delete must run first. Errors are logged with the
 * built query texts and become a false result.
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
	public class SynchronizeTaskMachineLogs : DefaultSynchronizer
	{
		#region METHODS

		override protected bool DoWork(DataRow linkInfoRow, CyviViaDatabase rollupDatabase, IQueryFormatter queryFormatter)
		{
			string deleteByTaskIdsQuery = "";
			string insertQuery = "";

			try
			{
				deleteByTaskIdsQuery = queryFormatter.Format(Sql.QueryId.DeleteTaskMachineLogs);
				insertQuery = queryFormatter.Format(Sql.QueryId.InsertTaskMachineLogs, Convert.ToInt32(linkInfoRow["SYSTEM_IDN"]));

				// The delete is bound to the link's SYSTEM_IDN, and the insert to this machine's
				// name.
				rollupDatabase.ExecuteNonQueryP(deleteByTaskIdsQuery, System.Convert.ToInt32(linkInfoRow["SYSTEM_IDN"]));
				rollupDatabase.ExecuteNonQueryP(insertQuery, System.Environment.MachineName);
			}
			catch(Exception ex)
			{
				RollingLog.Log(String.Format("SynchronizeTaskMachineLogs.Synchronize - {0}", ex.Message));
				RollingLog.Log(String.Format("Sql being executed - {0}", deleteByTaskIdsQuery));
				RollingLog.Log(String.Format("Sql being executed - {0}", insertQuery));
				return false;
			}

			return true;
		}

		override protected bool DoWork(DataRow linkInfoRow, CyviViaDatabase rollupDatabase, IQueryFormatter queryFormatter, int[] taskIds)
		{
			string deleteByTaskIdsQuery = "";
			string insertQuery = "";
			string commaSepValues;
			object[] obj;
			try
			{
				commaSepValues = queryFormatter.BuildQuestionMarkStringByNumber(taskIds.Length);
				obj = new object[taskIds.Length + 1];
				obj[0] = Convert.ToInt32(linkInfoRow["SYSTEM_IDN"]);
				
				// Array.Copy boxes each int into the object array. For ids {5, 9} and SYSTEM_IDN
				// 2, the delete gets {2, 5, 9} against markers "?,?".
				Array.Copy(taskIds, 0, obj, 1, taskIds.Length);

				deleteByTaskIdsQuery = queryFormatter.Format(Sql.QueryId.DeleteTaskMachineLogsByTaskIds, commaSepValues);
				// Here SYSTEM_IDN is written into the query text, and the markers follow it as the
				// next placeholder.
				insertQuery = queryFormatter.Format(Sql.QueryId.InsertTaskMachineLogsByTaskIds, Convert.ToInt32(linkInfoRow["SYSTEM_IDN"]), commaSepValues);

				rollupDatabase.ExecuteNonQueryP(deleteByTaskIdsQuery, obj);
				// The same array is reused with slot 0 switched to the machine name, so the insert
				// gets {machine, 5, 9}. That swap must happen after the delete has run.
				obj[0] = Environment.MachineName;
				rollupDatabase.ExecuteNonQueryP(insertQuery, obj);
			}
			catch(Exception ex)
			{
				RollingLog.Log(String.Format("SynchronizeTaskMachineLogs.SynchronizeByTaskIds - {0}", ex.Message));
				RollingLog.Log(String.Format("Sql being executed - {0}", deleteByTaskIdsQuery));
				RollingLog.Log(String.Format("Sql being executed - {0}", insertQuery));
				return false;
			}

			return true;
		}

		#endregion
	}
}
