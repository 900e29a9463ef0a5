/*
 * HP-UX variant of the component settings, stored under "HPUXClientConfiguration" with every
 * component off by default.
 */
namespace ClientConfig
{
    public class HPUXConfigurationSettingsDataObject : NixConfigurationSettingsDataObject
    {
        public HPUXConfigurationSettingsDataObject()
        {
            tagName = "HPUXClientConfiguration";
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
