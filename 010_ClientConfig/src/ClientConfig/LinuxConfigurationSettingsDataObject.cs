/*
 * Linux variant of the component settings: it stores them under "LinuxClientConfiguration" and
 * turns software distribution on by default.
 */
namespace ClientConfig
{
    public class LinuxConfigurationSettingsDataObject : NixConfigurationSettingsDataObject
    {
        public LinuxConfigurationSettingsDataObject()
        {
            tagName = "LinuxClientConfiguration";
        }

        public override void SetDefaultValues()
        {
            InstallVulscan = false;
            InstallRemoteControl = false;
            InstallSoftwareDistribution = true;
            InstallMonitoring = false;

            // Is64bit stays at its false field default unless the map-agent registry value is set.
            if (MapAgentRegistryCheck.EnableMapAgent.Value)
            {
                Is64bit = true;
            }
        }
    }
}
