/*
 * Panel manager for Solaris clients. Its static BuildConfigurationFiles turns a saved settings XML
 * string into Solaris agent configuration output in LDLogonDir through SolarisConfigurationWriter.
 */
namespace ClientConfig
{
    using System.IO;
    using System.Xml;

    /// <summary>
    /// Summary description for SolarisClientCfgPanelManager.
    /// </summary>
    public class SolarisClientCfgPanelManager : NixClientConfigPanelManager
	{
        public SolarisClientCfgPanelManager()
		{
            OsType = OSType.Solaris;
            // assign data objects to client config
            InitializeDataObjects();
		}

        public static bool BuildConfigurationFiles(string name, string settingsStr)
        {
            bool bSuccess = false;

            string iniPath = Path.Combine(ClientCfgPanelManager.LDLogonDir, "solariscfg.ini");
            string newConfigPath = Path.Combine(ClientCfgPanelManager.LDLogonDir, name + ".ini");
            string cfgExePath = Path.Combine(ClientCfgPanelManager.LDLogonDir, name + ".sh");

            XmlDocument settings = new XmlDocument();
            // Malformed XML throws XmlException here, and this method does not catch it.
            settings.LoadXml(settingsStr);

            // write the configuration file
            SolarisConfigurationWriter solarisWriter = new SolarisConfigurationWriter(name, settings, ClientCfgPanelManager.LDLogonDir, ClientCfgPanelManager.LDLogonDir);
            // LDLogonDir serves as both the template path and the destination path. The result is
            // the writer's own success flag.
            bSuccess = solarisWriter.Write();

            return bSuccess;
        }
    }
}
