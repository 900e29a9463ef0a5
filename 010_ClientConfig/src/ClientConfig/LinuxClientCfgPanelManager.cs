/*
 * Turns a stored settings XML string into Linux agent configuration files in the logon directory.
 * The static BuildConfigurationFiles parses the string and passes the document to
 * LinuxConfigurationWriter, whose Write result becomes the method's result. The writer uses the
 * Linux template name and a Linux config writer instance. It takes the core name through a
 * fallback chain and sets agent install flags and the inventory schedule from attributes of the
 * settings document.
 */
using System.IO;
using System.Xml;

using CyviVia.ManagementSuite;
using CyviVia.ManagementSuite.XDD.WinConsole;
using CyviVia.ManagementSuite.Data;
using CyviVia.AgentConfig;
using static CyviVia.AgentConfig.ConfigSettings;


namespace ClientConfig
{
    public class LinuxClientCfgPanelManager : NixClientConfigPanelManager
    {
        public LinuxClientCfgPanelManager()
        {
            OsType = OSType.Linux;
            InitializeDataObjects();
        }

        public static bool BuildConfigurationFiles(string name, string settingsStr)
        {
            bool ret = false;

            string Linuxcfg = System.IO.Path.Combine(LDLogonDir, "linuxcfg.ini");
            string SettingsIni = System.IO.Path.Combine(LDLogonDir, name + ".ini");
            string ClientSh = System.IO.Path.Combine(LDLogonDir, name + ".sh");

            XmlDocument dalsalorSettingsDoc = new XmlDocument();
            // With the resolver cleared, the parser does not fetch external DTDs or entities that
            // the settings string refers to. LoadXml throws on malformed input, and nothing here
            // catches it, so the exception reaches the caller.
            dalsalorSettingsDoc.XmlResolver = null;
            dalsalorSettingsDoc.LoadXml(settingsStr);

            LinuxConfigurationWriter linuxConfigurationWriter =
                new LinuxConfigurationWriter(name, dalsalorSettingsDoc, LDLogonDir, LDLogonDir);
            ret = linuxConfigurationWriter.Write();

            return ret;
        }
    }


    public class LinuxConfigurationWriter : NixConfigurationWriter
    {
        public LinuxConfigurationWriter(string ConfigurationName, XmlDocument dalsalorSettings, string templatePath, string destinationPath)
            : base(ConfigurationName, dalsalorSettings, templatePath, destinationPath)
        {
            // Runs after the base constructor and stores the template name under the template key,
            // so the settings passed to the writer name LINUXCFG.INI.
            settings[ConfigSettings.KeyNameConstants.IniTemplateFilename] = TemplateIniBaseFilename;

            // The virtual call dispatches to the Linux override below, so configWriter is a new
            // LinuxConfigWriter.
            configWriter = GetAgentConfigWriterInstance();
        }


        protected override string TemplateIniBaseFilename
        {
            get { return "LINUXCFG.INI"; }
        }

        public override string CoreFQDN
        {
            get
            {
                // The result is cached in _coreFQDN. It tries, in order, the LinuxCba CoreName
                // attribute, then EClientConfig.GetCoreFQDN, then the stored core IP address. If
                // every step gives an empty value, the cache stays empty and the whole chain runs
                // again on the next read.
                if (string.IsNullOrEmpty(_coreFQDN))
                {
                    _coreFQDN = GetAttribute("LinuxCba", "CoreName");
                    if (string.IsNullOrEmpty(_coreFQDN))
                    {
                        _coreFQDN = EClientConfig.GetCoreFQDN();
                        if (string.IsNullOrEmpty(_coreFQDN))
                            _coreFQDN = NixCBADataObject.CoreIPAddress;
                    }
                }
                return _coreFQDN;
            }
        }

        protected override CyviVia.AgentConfig.ConfigWriter GetAgentConfigWriterInstance()
        {
            return getLinuxConfigWriterInstance();
        }

        protected static CyviVia.AgentConfig.ConfigWriter getLinuxConfigWriterInstance()
        {
            return new CyviVia.AgentConfig.LinuxConfigWriter();
        }

        protected override void SetupFlags()
        {
            // The base runs first, so the assignments below replace any value it set for the same
            // keys.
            base.SetupFlags();

            // The base client and scanner are always installed, whatever the document says.
            settings[KeyNameConstants.InstallBaseClientAgentry] = ValueConstants.True;
            settings[KeyNameConstants.InstallBaseScannerAgentry] = ValueConstants.True;

            // Optional components and the 64-bit choice come from LinuxClientConfiguration
            // attributes, converted through XmlValToConfigSetting.
            settings[KeyNameConstants.InstallVulnerabilityReporterAgentry] = XmlValToConfigSetting(GetAttribute("LinuxClientConfiguration", "InstallVulscan"));
            settings[KeyNameConstants.InstallMonitoringAgentry] = XmlValToConfigSetting(GetAttribute("LinuxClientConfiguration", "InstallMonitoring"));
            settings[KeyNameConstants.InstallSoftwareManagementAgentry] = XmlValToConfigSetting(GetAttribute("LinuxClientConfiguration", "InstallSoftwareDistribution"));

            settings[KeyNameConstants.Install64BitAgent] = XmlValToConfigSetting(GetAttribute("LinuxClientConfiguration", "Is64Bit"));
        }

        protected override string GetInventoryScanPeriod()
        {
            // A missing or empty CronSetting falls back to the name of the Daily enum value,
            // returned as a string.
            string specifiedCronValue = GetAttribute("LinuxInventory", "CronSetting");
            if (string.IsNullOrEmpty(specifiedCronValue))
            {
                specifiedCronValue = NixInventoryDataObject.CronInventorySettings.Daily.ToString();
            }

            return specifiedCronValue;
        }
    }
}
