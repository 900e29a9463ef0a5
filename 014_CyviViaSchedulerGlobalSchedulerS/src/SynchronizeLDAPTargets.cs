/*
 * Refreshes policy users and directory-based targets in the rollup database for one link. It
 * inserts task policy users, deletes LDAP targets and then inserts them again, and each parameter
 * is the local machine name.
 */
using System;
using System.Data;

using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.Database;
using RollingLog = CyviVia.ManagementSuite.Diagnostics.RollingLog;

namespace CyviVia.Scheduler.GlobalScheduler.Synchronization
{
	public class SynchronizeLDAPTargets:DefaultSynchronizer
	{
		public SynchronizeLDAPTargets()
		{
		}

		protected override bool DoWork(DataRow linkInfoRow, CyviViaDatabase rollupDatabase, IQueryFormatter queryFormatter){
			string sql = "";
			string sql2 = "";
			string sql3 = "";
			// All three statements are formatted before any runs. When one fails, the catch logs
			// all three texts, and any not yet formatted log as empty.
			try{
				sql = queryFormatter.Format(Sql.QueryId.InsertTaskPolicyUsers);
				sql2 = queryFormatter.Format(Sql.QueryId.DeleteTaskLDAPTargets);
				sql3 = queryFormatter.Format(Sql.QueryId.InsertTaskLDAPTargets);

				rollupDatabase.ExecuteNonQuery(sql);
				// The delete binds two parameters and the insert binds one, and each is the
				// machine name.
				rollupDatabase.ExecuteNonQueryP(sql2, new object[]{Environment.MachineName,Environment.MachineName});
				rollupDatabase.ExecuteNonQueryP(sql3, new object[]{Environment.MachineName});
			}
			catch(Exception ex){
				RollingLog.Log("SynchronizeLDAPTargets.Synchronize - " + ex.Message);
				RollingLog.Log("Sql being executed - " + sql);
				RollingLog.Log("Sql being executed - " + sql2);
				RollingLog.Log("Sql being executed - " + sql3);
				// Errors are kept here and reported as false, while Synchronize rethrows what
				// reaches it.
				return false;
			}
			return true;
		}

	}
}
