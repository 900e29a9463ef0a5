/*
 * Rebuilds the per-computer status of a migrated policy task from the rows that the
 * LostApmLDAPStatus query returns. Each row becomes a completed or failed status, which is written
 * through TaskApi after the computer is resolved for the task.
 */
using System;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	/// <summary>
	/// This class helps out the migrated APM tasks 
	/// </summary>
	public class MigratedAPMStatus : TargetedApmTasks
	{
		/// <summary>
		/// The constructor is protected, so this is how callers create an instance.
		/// </summary>
		public static MigratedAPMStatus GetInstance()
		{
			return new MigratedAPMStatus();
		}

		protected MigratedAPMStatus () : base()
		{
		}

		internal void SetStatus(CyviViaDatabase database, int taskId, int computerId, int ldapId, int status, int retcode, DateTime statusTime)
		{
			// The computer is resolved for the task first; only then are the status, return code
			// and time recorded.
			base.ResolveComputerIfNeeded(database, taskId, computerId, new int [1] {ldapId});
			TaskApi.SetTaskMachineStatus(database, taskId, computerId, status, retcode, -1, ldapId, statusTime);
		}

		public static void RestoreLostLdapStatus(string connectionString, int taskId)
		{
			DatabaseProvider _provider = new DatabaseProvider(connectionString);
			using (CyviViaDatabase db = _provider.Database)
			{
				string sql = SqlLibrary.Get(db, Sql.LostApmLDAPStatus);
				// The task id fills two placeholders, followed by the numeric value of
				// default(MACSTATUS) and 0.
				System.Data.DataTable dt = db.ExecuteDataTableP(sql, taskId, taskId, (int) default(MACSTATUS), 0);
				if (0 == dt.Rows.Count)
					return;

				MigratedAPMStatus migratedAPMStatus = MigratedAPMStatus.GetInstance();
				
				foreach (System.Data.DataRow dr in dt.Rows)
				{
					int objectRootIdn = Convert.ToInt32(dr["OBJECT_ROOT_IDN"]);
					int apmPolicyUsersIdn = Convert.ToInt32(dr["APM_POLICY_USERS_IDN"]);
					DateTime utcTimestamp = Convert.ToDateTime(dr["STATUS_DATE"]);
					int policyStatus = Convert.ToInt32(dr["POLICY_STATUS"]);
					// A negative POLICY_STATUS marks the computer as failed, and anything else as
					// completed; the raw value is kept as the return code. For example, -3 gives
					// failed with code -3, while 0 gives completed with code 0.
					int status = (int) MACSTATUS.MACSTATUS_COMPLETED;
					if (policyStatus < 0)
						status = (int) MACSTATUS.MACSTATUS_FAILED;
										
					migratedAPMStatus.SetStatus(
						db,
						taskId,
						objectRootIdn,
						apmPolicyUsersIdn,
						status,
						policyStatus,
						utcTimestamp);
				}
			}
		}
	}
}
