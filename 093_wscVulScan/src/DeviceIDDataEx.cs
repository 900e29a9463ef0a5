// What the vulnerability-scan web service hands ComputerManager for one device: its identifiers and
// the agent behaviours (settings) the device reports, one BehaviorInfo column group each.
namespace CyviVia.ManagementSuite.WSVulnerabilityCore
{
	public class DeviceIDDataEx
	{
		public string deviceID = "";
		public string deviceName = "";
		public string hostname = "";
		public string ipAddress = "";
		public string macAddress = "";
		public BehaviorInstance[] behaviorInstances = new BehaviorInstance[0];
	}

	/// <summary>
	/// One behaviour a device reports: the BehaviorInfo columns Prefix (its name), Prefix + "ID" (its
	/// guid, else its id) and Prefix + "Revision".
	/// </summary>
	public class BehaviorInstance
	{
		public string Prefix = "";
		public string Name = "";
		public string Guid = "";
		public int ID;
		public int Revision;
	}
}
