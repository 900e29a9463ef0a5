/*
 * Holds one device configuration entry: its type, name, target device, certificate text and
 * general settings. The constructor only sets some fields to null, which is already their default.
 */
using System.Management.Automation;

using Mobile.Diagnostics;
using Mobile.Public;
using Mobile.Public.Configurations;
using Mobile.Public.Profiles;

namespace Mobile.Business
{
    public class ConfigData
    {
        public DeviceConfig Config;
        public string ConfigType;
        public string ConfigName;
        public DeviceConfigInfo.PayloadSource.TargetDevice ConfigSource;
        public string CertDataAsString;
        public GeneralDeviceConfigInfo GeneralConfigData;

        public ConfigData()
        {
            this.Config = null;
            this.ConfigType = null;
            this.ConfigName = null;
            this.CertDataAsString = null;
        }
    }
}
