/*
 * Security settings that a policy pushes to devices: three switches for encryption and screen
 * lock, each shown with localized text from DeviceConfigProperties. Its overrides report the type
 * key, that only one may exist per policy, and the targeted device kind.
 */
using System.Runtime.Serialization;

namespace Mobile.Public.Configurations
{
    [DataContract]
    public class SecurityConfig : DeviceConfig
    {
        public const string ConfigName = "ConfigType_Security";
        /// <summary>
        /// False, so a policy may hold at most one security config.
        /// </summary>
        public const bool MultipleAllowedPerPolicy = false;
        public const DeviceConfigInfo.PayloadSource.TargetDevice TargetedDevice = DeviceConfigInfo.PayloadSource.TargetDevice.ThinkSlate;

        /// <summary>
        /// All three switches start false, which matches the bool defaults anyway, so a new config
        /// requires nothing until an option is turned on.
        /// </summary>
        public SecurityConfig() : base()
        {
            RequireSDCardEncryption = false;
            RequireADScreenLock = false;
            RequireStorageEncryption = false;
        }

        [DataMember]
        [GlobalizedProperty("SecurityConfig_RequireSDCardEncryption_Name", Description = "SecurityConfig_RequireSDCardEncryption_Desc", Table = "DeviceConfigProperties")]
        public bool RequireSDCardEncryption { get; set; }

        [DataMember]
        [GlobalizedProperty("SecurityConfig_ADScreenLock_Name", Description = "SecurityConfig_ADScreenLock_Desc", Table = "DeviceConfigProperties")]
        public bool RequireADScreenLock { get; set; }

        [DataMember]
        [GlobalizedProperty("SecurityConfig_RequireStorageEncryption_Name", Description = "SecurityConfig_RequireStorageEncryption_Desc", Table = "DeviceConfigProperties")]
        public bool RequireStorageEncryption { get; set; }


        public override string ConfigTypeName()
        {
            return ConfigName;
        }

        public override bool MultipleOfThisTypeAllowedPerPolicy()
        {
            return MultipleAllowedPerPolicy;
        }

        public override DeviceConfigInfo.PayloadSource.TargetDevice TargetDevice()
        {
            return SecurityConfig.TargetedDevice;
        }
    }
}
