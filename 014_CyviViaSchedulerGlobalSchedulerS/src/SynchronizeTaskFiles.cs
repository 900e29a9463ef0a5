/*
 * Replaces this machine's task file rows on the rollup database with a delete followed by an
 * insert, both bound only to the machine name. Failures are logged and turned into false.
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
	public class SynchronizeTaskFiles : DefaultSynchronizer
	{
		#region METHODS

		override protected bool DoWork(DataRow linkInfoRow, CyviViaDatabase rollupDatabase, IQueryFormatter queryFormatter)
		{
			string deleteByTaskIdsQuery = "";
			string insertQuery = "";

			try
			{
				deleteByTaskIdsQuery = queryFormatter.Format(Sql.QueryId.DeleteTaskFiles);
				insertQuery = queryFormatter.Format(Sql.QueryId.InsertTaskFiles);

				// The delete runs first so the insert does not leave old rows beside new ones. If
				// the insert fails, the deleted rows are not restored here.
				rollupDatabase.ExecuteNonQueryP(deleteByTaskIdsQuery, Environment.MachineName);
				rollupDatabase.ExecuteNonQueryP(insertQuery, Environment.MachineName);

			}
			catch(Exception ex)
			{
				RollingLog.Log(String.Format("SynchronizeTaskFiles.Synchronize - {0}", ex.Message));
				RollingLog.Log(String.Format("Sql being executed - {0}", deleteByTaskIdsQuery));
				RollingLog.Log(String.Format("Sql being executed - {0}", insertQuery));
				return false;
			}

			return true;
		}

		#endregion
	}
}
