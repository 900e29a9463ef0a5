/*
 * Chooses the category and the target text that are reported for one policy.
 */
using CyviVia.ManagementSuite.SoftwareDistribution.APMClientRequest;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;

namespace CyviVia.ManagementSuite.SoftwareDistribution.ApmService
{
	public interface IPolicyClassification
	{
		ApmCategory GetCategory(PolicyData policyInfo);
		string GetTarget(PolicyData policyInfo);
	}
}
