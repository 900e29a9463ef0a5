/*
 * Builds HP-UX agent configuration files from a saved settings XML string. The panel manager sets
 * the OS type to HPUX before creating its data objects. BuildConfigurationFiles parses the XML and
 * hands it to an HPUXConfigurationWriter, which reads templates from the ldlogon directory and
 * writes into it. The writer fills HP-UX specifics into the shared settings: the template INI
 * name, the core name, the install flags and the inventory scan period.
 */
using System.Xml;
using CyviVia.AgentConfig;
using ClientConfig;
using CyviVia.ManagementSuite.WinConsole;
using System.IO;

/// <summary>
/// Summary description for ClientConfigHPUX.
/// This class handles the management of data objects for the client config panel manager.
/// It builds the config files necessary to configure the agent.
/// </summary>
namespace ClientConfig
{
    public class HPUXClientCfgPanelManager : NixClientConfigPanelManager
    {
        public HPUXClientCfgPanelManager()
        {
            // OsType is set before InitializeDataObjects so the data objects are created for
            // HP-UX.
            OsType = OSType.HPUX;

            InitializeDataObjects();
        }

        public static bool BuildConfigurationFiles(string name, string settingsStr)
        {
            bool retVal = false;
            string hpuxCfgFile = Path.Combine(ClientCfgPanelManager.LDLogonDir, "hpuxcfg.ini");
            string agentConfigFile = Path.Combine(ClientCfgPanelManager.LDLogonDir, name + ".ini");
            string agentBootstrapFile = Path.Combine(ClientCfgPanelManager.LDLogonDir, name + ".sh");

            XmlDocument settings = new XmlDocument();
            // LoadXml throws XmlException on malformed text; nothing here catches it, so the
            // exception reaches the caller instead of becoming false.
            settings.LoadXml(settingsStr);

            // The template and destination paths are the same directory.
            HPUXConfigurationWriter wtr = new HPUXConfigurationWriter(name, settings, ClientCfgPanelManager.LDLogonDir, ClientCfgPanelManager.LDLogonDir);

            retVal = wtr.Write();

            return retVal;
        }
    }

    public class HPUXConfigurationWriter : NixConfigurationWriter
    {
        public HPUXConfigurationWriter(
            string ConfigurationName,
            XmlDocument dalsalorSettings,
            string templatePath,
            string destinationPath)
            : base(ConfigurationName, dalsalorSettings, templatePath, destinationPath)
        {
            // The template name is stored in settings before the writer instance is created.
            settings[ConfigSettings.KeyNameConstants.IniTemplateFilename] = TemplateIniBaseFilename;

            configWriter = GetAgentConfigWriterInstance();
        }

        protected override string TemplateIniBaseFilename
        {
            get { return "HPUXCFG.INI"; }
        }

        public override string CoreFQDN
        {
            get
            {
                // Falls back in order: the CoreName attribute of HPUXCba, then the core FQDN, then
                // the core IP address. A non-empty result is cached, while an empty one is
                // computed again on the next read.
                if (string.IsNullOrEmpty(_coreFQDN))
                {
                    _coreFQDN = GetAttribute("HPUXCba", "CoreName");

                    if (string.IsNullOrEmpty(_coreFQDN))
                    {
                        _coreFQDN = EClientConfig.GetCoreFQDN();

                        if (string.IsNullOrEmpty(_coreFQDN))
                        {
                            _coreFQDN = NixCBADataObject.CoreIPAddress;
                        }
                    }
                }

                return _coreFQDN;
            }
        }

        protected override ConfigWriter GetAgentConfigWriterInstance()
        {
            return getHpuxConfigWriterInstance();
        }

        protected static ConfigWriter getHpuxConfigWriterInstance()
        {
            return new HpuxConfigWriter();
        }

        protected override void SetupFlags()
        {
            base.SetupFlags();
            // Runs after base.SetupFlags, so these three HP-UX attributes replace whatever the
            // base set for the same keys.
            settings[ConfigSettings.KeyNameConstants.InstallVulnerabilityReporterAgentry] = XmlValToConfigSetting(
                GetAttribute("HPUXClientConfiguration", "InstallVulscan"));
            settings[ConfigSettings.KeyNameConstants.InstallMonitoringAgentry] = XmlValToConfigSetting(
                GetAttribute("HPUXClientConfiguration", "InstallMonitoring"));
            settings[ConfigSettings.KeyNameConstants.Install64BitAgent] = XmlValToConfigSetting(
                GetAttribute("HPUXClientConfiguration", "Is64Bit"));
        }

        protected override string GetInventoryScanPeriod()
        {
            string cronSetting = GetAttribute("HPUXInventory", "CronSetting");

            // A missing or empty CronSetting falls back to the name of the Daily enum value.
            if (string.IsNullOrEmpty(cronSetting))
            {
                cronSetting = NixInventoryDataObject.CronInventorySettings.Daily.ToString();
            }

            return cronSetting;
        }
    }
}
