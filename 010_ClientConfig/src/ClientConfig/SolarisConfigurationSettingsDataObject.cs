/*
 * Solaris variant of the component settings, stored under "SolarisClientConfiguration", the
 * element SolarisConfigurationWriter reads; every component is off by default.
 */
using DALSALOR = CyviVia.ManagementSuite.Data;

namespace ClientConfig
{
	/// <summary>
	/// Summary description for SolarisConfigurationSettingsDataObject.
	/// </summary>
    public class SolarisConfigurationSettingsDataObject : NixConfigurationSettingsDataObject
	{
        public SolarisConfigurationSettingsDataObject()
        {
            tagName = "SolarisClientConfiguration";
        }

		public override void SetDefaultValues()
		{
			InstallVulscan = false;
			InstallRemoteControl = false;
			InstallSoftwareDistribution = false;
			InstallMonitoring = false;

            // Is64bit keeps its false field default unless the map-agent registry value is set.
            if (MapAgentRegistryCheck.EnableMapAgent.Value)
            {
                Is64bit = true;
            }
		}
	}
}
