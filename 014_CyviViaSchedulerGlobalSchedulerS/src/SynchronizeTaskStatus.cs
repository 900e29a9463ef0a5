/*
 * Pushes delegated task status between the rollup database and its linked servers. The two DoWork
 * overrides run the status query for this machine, either for all tasks or for a list of task ids
 * bound after the machine name. SetDelegatedTaskStatus opens its own connection. For every linked
 * server it writes the status and task id into an update's text and runs it, stopping at the first
 * link that fails.
 */
using System;
using System.Data;
using CyviVia.ManagementSuite.Database;
using Microsoft.Win32;
using RollingLog = CyviVia.ManagementSuite.Diagnostics.RollingLog;

namespace CyviVia.Scheduler.GlobalScheduler.Synchronization
{
	/// <summary>
	/// Summary description for SynchronizeTaskStatus.
	/// </summary>
	public class SynchronizeTaskStatus : DefaultSynchronizer
	{
		public SynchronizeTaskStatus()
		{
		}


		//This is used when the SQL Server returns a DBNull.Value
		protected int Int32FromRow(object rowValue)
		{
			// Turns DBNull into 0, so a missing value and a real zero look the same to callers.
			if(System.DBNull.Value == rowValue)
			{
				return 0;
			}
			else
			{
				return System.Convert.ToInt32(rowValue);
			}
		}
		override protected bool DoWork(DataRow linkInfoRow, CyviViaDatabase rollupDatabase, IQueryFormatter queryFormatter)
		{
			string whereClause = string.Empty;
			bool retVal = true;

			try
			{
				whereClause = queryFormatter.Format(Sql.QueryId.GetDelegatedStatus);
				// Only the machine name is bound. The query runs as a non-query and nothing is
				// read back.
				rollupDatabase.ExecuteNonQueryP(whereClause, System.Environment.MachineName);
			}
			catch(Exception ex)
			{
				RollingLog.Log(String.Format("SynchronizeTaskStatus.Synchronize - {0}", ex.Message));
				RollingLog.Log(String.Format("Sql being executed - {0}", whereClause));
				retVal = false;
			}

			return retVal;
		}

		override protected bool DoWork(DataRow linkInfoRow, CyviViaDatabase rollupDatabase, IQueryFormatter queryFormatter, int[] taskIds)
		{
			string whereClause = string.Empty;
			string commaSepValues;
			object[] obj;
			try
			{
				commaSepValues = queryFormatter.BuildQuestionMarkStringByNumber(taskIds.Length);
				whereClause = queryFormatter.Format(Sql.QueryId.GetDelegatedStatusByTaskId, commaSepValues);
				obj = new object[taskIds.Length + 1];
				obj[0] = System.Environment.MachineName;
				// The machine name takes the first marker and the boxed task ids follow, matching
				// the "?" list formatted into the query.
				Array.Copy(taskIds, 0, obj, 1, taskIds.Length);
				rollupDatabase.ExecuteNonQueryP(whereClause, obj);
			}
			catch(Exception ex)
			{
				RollingLog.Log(String.Format("SynchronizeByTaskIds.SynchronizeByTaskIds - {0}", ex.Message));
				RollingLog.Log(String.Format("Sql being executed - {0}", whereClause));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Method to update the delegated tasks
		/// </summary>
		/// <param name="connectionString"></param>
		/// <param name="taskId"></param>
		/// <param name="status"></param>
		/// <returns></returns>
		public static bool SetDelegatedTaskStatus(string connectionString, int taskId, STATUS status)
		{
			bool retVal = true;
			try
			{
				CyviVia.ManagementSuite.Data.DatabaseProvider dbProv = new CyviVia.ManagementSuite.Data.DatabaseProvider(connectionString);
				using(CyviViaDatabase rollupDB = dbProv.Database)
				{
					string query = "";
					// Sql.GetLinkInfo lists the linked servers. With no rows, nothing is updated
					// and true is returned.
					DataTable linkTable = rollupDB.ExecuteDataTable(Sql.GetLinkInfo);
					foreach (DataRow linkRow in linkTable.Rows)
					{
						try
						{
							// Built for every link, which opens an OLE DB connection to it. The
							// Oracle branch uses only the link name, but an unreachable link still
							// throws here.
							DatabaseInfo dbInfo = new DatabaseInfo(rollupDB, linkRow);
							if(rollupDB.IsOracle)
							{
								query = String.Format(Sql.UpdateDelegatedTaskStatusOracle, linkRow["LINKNAME"].ToString(), (int)status, taskId);
							}
							else
							{
								// Placeholders differ by platform. Oracle takes link, status and
								// task id, while SQL Server takes link, database, owner, status
								// and task id. In both, the status is sent as its numeric value.
								query = String.Format(Sql.UpdateDelegatedTaskStatusSQL, linkRow["LINKNAME"].ToString(), dbInfo.DatabaseName, dbInfo.DatabaseOwner, (int)status, taskId);
							}
							rollupDB.ExecuteNonQuery(query);
						}
						catch(Exception ex)
						{
							RollingLog.Log(String.Format("SynchronizeTaskStatus.SetDelegatedTaskStatus - {0}", ex.Message));
							RollingLog.Log(String.Format("Sql being executed - {0}", query));
							// Rethrowing ends the loop, so links after a failing one are not
							// updated. The outer catch logs the message a second time.
							throw ex;
						}
					}
				}
			}
			catch(Exception ex)
			{
				RollingLog.Log(String.Format("SynchronizeTaskStatus.SetDelegatedTaskStatus - {0}", ex.Message));
				throw ex;
			}
			// Reached only when every link was updated, so the result is always true. Failures
			// arrive as exceptions.
			return retVal;
		}
	}
}
