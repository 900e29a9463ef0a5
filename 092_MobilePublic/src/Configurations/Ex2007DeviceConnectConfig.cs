/*
 * Exchange connection config that says whether ActiveSync is allowed and which devices are
 * whitelisted. Unlike the other configs, its target device is an instance field, so TargetDevice
 * returns whatever a caller stored there.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Mobile.Public.Configurations
{
    public class Ex2007DeviceConnectConfig : DeviceConfig
    {
        public const string ConfigName = "ConfigType_Ex2007";
        /// <summary>
        /// False, so a policy holds at most one such config.
        /// </summary>
        public const bool MultipleAllowedPerPolicy = false;

        /// <summary>
        /// Not set by the constructor, so it holds the enum's default value until assigned.
        /// </summary>
        public DeviceConfigInfo.PayloadSource.TargetDevice TargetedDevice;
        public Ex2007DeviceConnectConfig()
            : base()
        { }

        [DataMember]
        [GlobalizedProperty("Ex2007DeviceConnectConfig_AllowActiveSync_Name", Description = "Ex2007DeviceConnectConfig_AllowActiveSync_Desc", Table = "DeviceConfigProperties")]
        public bool AllowActiveSync { get; set; }

        /// <summary>
        /// Not created by the constructor, so it is null until set; as a HashSet, duplicate device
        /// IDs collapse to one entry.
        /// </summary>
        [DataMember]
        [GlobalizedProperty("Ex2007DeviceConnectConfig_ActiveSyncDeviceWhiteList_Name", Description = "Ex2007DeviceConnectConfig_ActiveSyncDeviceWhiteList_Desc", Table = "DeviceConfigProperties")]
        public HashSet<string> ActiveSyncDeviceWhiteList { get; set; }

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
            return this.TargetedDevice;
        }
    }
}
