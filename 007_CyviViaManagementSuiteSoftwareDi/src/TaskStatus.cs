/*
 * Groups task STATUS values into active, failed, pending, succeeded, pull, do-now and on-hold
 * through static checks. Each check is a plain comparison with no shared state, so the checks can
 * be called in any order.
 */
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	/// <summary>
	///  A few utility status accessors
	/// </summary>
	public class TaskStatus
	{
		public static bool IsActive( STATUS status) { return ((STATUS.Bulk == status) || (STATUS.WOLBulk == status)); }

		/// <summary>
		/// Cancellations, interruptions and Issues count as failures alongside Failed, so none of
		/// these statuses is ever reported as succeeded.
		/// </summary>
		public static bool IsFailed(STATUS status) { return ((STATUS.Failed == status) ||
															(STATUS.MACCancel == status) ||
															(STATUS.Canceled == status) ||
															(STATUS.Issues == status) ||
															(STATUS.Interrupted == status) ||
															(STATUS.AgentCancel == status) ||
															(STATUS.InProgCanceled == status) ||
															(STATUS.BandwidthWindowExpired == status)); }

		public static bool IsPending(STATUS status) { return ((STATUS.Pending == status) || (STATUS.DoNow == status)); }

		/// <summary>
		/// Warning counts as success, so a task that finished with warnings is not treated as
		/// failed.
		/// </summary>
		public static bool IsSucceeded(STATUS status) {return ((STATUS.AllOK == status) || (STATUS.Warning == status));}

		/// <summary>
		/// Every status that is not pending is unscheduled, so OnHold, Failed and AllOK all return
		/// true here.
		/// </summary>
		public static bool IsUnscheduled( STATUS status ) { return !IsPending(status); }

		public static bool IsPull(STATUS status) { return (STATUS.Pull == status); }
		
		public static bool IsDoNow(STATUS status) { return (STATUS.DoNow == status); }

		public static bool IsTaskOnHold(STATUS status) { return (STATUS.OnHold == status); }
	}
}
