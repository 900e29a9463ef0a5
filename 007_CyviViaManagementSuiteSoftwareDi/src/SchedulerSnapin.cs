/*
 * Decides whether a scheduler snap-in needs target devices. The six listed names, compared exactly
 * and case-sensitively, need none, and any other name, null included, does.
 */
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.Scheduler.Interfaces;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	internal class SchedulerSnapin
	{
		internal static bool TargetsRequired(string snapinName)
		{
			if(snapinName == "Unmanaged Device Discovery" ||
				snapinName == "Update Vulnerability Information" ||
				snapinName == "Database Rollup Task" ||
				snapinName == "PublishReport" ||
				snapinName == "Replication" ||
				snapinName == "SLM Update Active Directory information"
				)
			{
				return false;
			}

			return true;
		}
	}
}
