/*
 * Callback through which a caller hears how many policies have been converted so far.
 */
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.ApmUpgrade
{
	public interface IUpgradeApmProgress
	{
		void ReportPolicyProgress( int policyIndex, int totalPolicies );
	}
}
