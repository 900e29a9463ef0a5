/*
 * Classifies every policy as a machine policy whose target is the inventory id given at
 * construction.
 */
using CyviVia.ManagementSuite.SoftwareDistribution.APMClientRequest;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;

namespace CyviVia.ManagementSuite.SoftwareDistribution.ApmService
{
	/// <summary>Classifies every policy as targeting a single computer.</summary>
	public class MachineClassification : IPolicyClassification
	{
		public MachineClassification(string inventoryId)
		{
			_inventoryId = inventoryId;
		}

		public ApmCategory GetCategory(PolicyData policyInfo)
		{
			return ApmCategory.MACHINE;
		}

		public string GetTarget(PolicyData policyInfo)
		{
			// The target is the same for every policy, whatever policyInfo holds.
			return _inventoryId;
		}

		private string _inventoryId = "";
	}
}
