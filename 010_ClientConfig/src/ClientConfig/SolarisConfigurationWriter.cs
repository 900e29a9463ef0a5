/*
 * Produces the Solaris agent configuration from the console's saved settings document, building on
 * NixConfigurationWriter. It reads its inputs from the "SolarisClientConfiguration", "SolarisCba"
 * and "SolarisInventory" elements written by the matching data objects. It also supplies the
 * Solaris template name and the Solaris-specific config writer.
 */
using System;
using System.Xml;

using CyviVia.AgentConfig;
using static CyviVia.AgentConfig.ConfigSettings;

namespace ClientConfig
{
    public class SolarisConfigurationWriter : NixConfigurationWriter
    {
        public SolarisConfigurationWriter(string ConfigurationName, XmlDocument dalsalorSettings, string templatePath, string destinationPath)
            : base(ConfigurationName, dalsalorSettings, templatePath, destinationPath)
        {
            // Runs after the base constructor, so the template file name is in the settings
            // collection before the config writer is created.
            settings[KeyNameConstants.IniTemplateFilename] = TemplateIniBaseFilename;

            configWriter = GetAgentConfigWriterInstance();
        }

        protected override string TemplateIniBaseFilename { get { return "SOLARISCFG.INI"; } }
        public override String CoreFQDN
        {
            get
            {
                // Resolved once and cached. It uses the CoreName saved in SolarisCba first, then
                // the core's fully qualified name, then this machine's first IPv4 address.
                if (string.IsNullOrEmpty(_coreFQDN))
                {
                    _coreFQDN = GetAttribute("SolarisCba", "CoreName");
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
            return getSolarisConfigWriterInstance();
        }

        protected static ConfigWriter getSolarisConfigWriterInstance()
        {
            return new SolarisConfigWriter();
        }

        /// <summary>
        /// The base flags are set first. The three Solaris entries are then added from the
        /// attributes NixConfigurationSettingsDataObject.OnOk writes, including its "Is64Bit"
        /// spelling.
        /// </summary>
        protected override void SetupFlags()
        {

            //Call - Required
            base.SetupFlags();

            //VULNERABILITY REPORTER
            settings[KeyNameConstants.InstallVulnerabilityReporterAgentry] = XmlValToConfigSetting(GetAttribute("SolarisClientConfiguration", "InstallVulscan"));

            //MONITORING 
            settings[KeyNameConstants.InstallMonitoringAgentry] = XmlValToConfigSetting(GetAttribute("SolarisClientConfiguration", "InstallMonitoring"));

            //INSTALL 64 bit AGENTRY IF Supported
            settings[KeyNameConstants.Install64BitAgent] = XmlValToConfigSetting(GetAttribute("SolarisClientConfiguration", "Is64Bit"));
        }

        protected override String GetInventoryScanPeriod()
        {
            String retVal = GetAttribute("SolarisInventory", "CronSetting");
            // A missing or empty CronSetting falls back to "Daily", the same default as
            // NixInventoryDataObject.
            if (string.IsNullOrEmpty(retVal))
            {
                retVal = NixInventoryDataObject.CronInventorySettings.Daily.ToString();
            }
            return retVal;
        }
    }
}
