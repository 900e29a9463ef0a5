/*
 * Runs one sync pass over every linked scheduling database. It opens the rollup database from a
 * connection string and reads the link-info table. For each link row it builds a DatabaseInfo and
 * a query formatter, then hands both to the subclass's DoWork. The two Synchronize overloads are
 * the same, except that the second passes a task-id array on to the four-argument DoWork; both
 * return false if DoWork fails for any link. A null
 * link table returns false, and an empty one returns true without calling DoWork. Any exception is
 * logged and rethrown.
 */
using System;
using System.Data;

using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Diagnostics;
using RollingLog = CyviVia.ManagementSuite.Diagnostics.RollingLog;

namespace CyviVia.Scheduler.GlobalScheduler.Synchronization
{
	public abstract class Synchronizer
	{
		protected Synchronizer()
		{
		}
		/// <summary>
		/// Subclasses override this hook, which runs once per link row with a formatter already
		/// built for that row's database. A false result for any link makes Synchronize return
		/// false.
		/// </summary>
		protected abstract bool DoWork(DataRow linkInfoRow, CyviViaDatabase rollupDatabase, IQueryFormatter queryFormatter);
		protected abstract bool DoWork(DataRow linkInfoRow, CyviViaDatabase rollupDatabase, IQueryFormatter queryFormatter,int[] taskIds);

		public bool Synchronize(string connectionString)
		{
			bool retVal = true;
			try{
				DatabaseProvider rollupProvider = new DatabaseProvider(connectionString);
				// The rollup database is disposed when this block ends, including on the early
				// returns and when an exception escapes.
				using(CyviViaDatabase rollupDatabase = rollupProvider.Database)
				{
					DataTable linkInfoTable = rollupDatabase.ExecuteDataTable(Sql.GetLinkInfo);
					if(linkInfoTable == null)
					{
						RollingLog.Log("Error: {0} returned a null table",Sql.GetLinkInfo);
						return false;
					}
					if(linkInfoTable.Rows.Count == 0)
					{
						RollingLog.Log("Warning: No link entries were returned.  No tasks will be synchronized");
						return true;
					}
					foreach(DataRow linkInfoRow in linkInfoTable.Rows)
					{
						string rollupLinkName = linkInfoRow["LINKNAME"].ToString();
						DatabaseInfo ldSchedulerDatabaseInfo = new DatabaseInfo(rollupDatabase,linkInfoRow) ;
						// The formatter is picked from the per-link DatabaseInfo, so each link can
						// get SQL text shaped for its own database.
						IQueryFormatter queryFormatter = QueryFormatter.GetFormatter(ldSchedulerDatabaseInfo);

						RollingLog.Log("Synchronizing with {0} {1} {2}",rollupLinkName,ldSchedulerDatabaseInfo.DatabaseName,ldSchedulerDatabaseInfo.DatabaseOwner);
						// A failure on any link is kept, even when a later link succeeds.
						retVal = this.DoWork(linkInfoRow,rollupDatabase,queryFormatter) && retVal;
						RollingLog.Log("Completed.");
					}
				}
			}
			catch(Exception ex){
				RollingLog.Log("SynchronizeTaskMachineLogs.Synchronize - " + ex.Message);
				// The exception is logged and then rethrown, so callers see it instead of a false
				// result.
				throw ex;
			}
			return retVal;
		}

		
		public bool Synchronize(string connectionString,int[] taskIds)
		{
			bool retVal = true;
			try{
				DatabaseProvider rollupProvider = new DatabaseProvider(connectionString);
				using(CyviViaDatabase rollupDatabase = rollupProvider.Database)
				{
					DataTable linkInfoTable = rollupDatabase.ExecuteDataTable(Sql.GetLinkInfo);
					if(linkInfoTable == null)
					{
						RollingLog.Log("Error: {0} returned a null table",Sql.GetLinkInfo);
						return false;
					}
					if(linkInfoTable.Rows.Count == 0)
					{
						RollingLog.Log("Warning: No link entries were returned.  No tasks will be synchronized");
						return true;
					}
					foreach(DataRow linkInfoRow in linkInfoTable.Rows)
					{
						string rollupLinkName = linkInfoRow["LINKNAME"].ToString();
						DatabaseInfo ldSchedulerDatabaseInfo = new DatabaseInfo(rollupDatabase,linkInfoRow) ;
						IQueryFormatter queryFormatter = QueryFormatter.GetFormatter(ldSchedulerDatabaseInfo);

						RollingLog.Log("Synchronizing with {0} {1} {2}",rollupLinkName,ldSchedulerDatabaseInfo.DatabaseName,ldSchedulerDatabaseInfo.DatabaseOwner);
						// Same loop as the other overload, but taskIds is passed unchanged to the
						// DoWork of every link, and a failure on any link is kept.
						retVal = this.DoWork(linkInfoRow,rollupDatabase,queryFormatter,taskIds) && retVal;
						RollingLog.Log("Completed.");
					}
				}
			}
			catch(Exception ex){
				RollingLog.Log("SynchronizeTaskMachineLogs.Synchronize - " + ex.Message);
				throw ex;
			}
			return retVal;
		}


	}

}
