/*
 * Controls Exchange ActiveSync access for devices through a switch to allow it and lists of
 * allowed and blocked devices. Only one may appear in a policy.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Mobile.Public.Configurations.VPN;
using Mobile.Public.Configurations.Wifi;
using Mobile.Public;
using System.Xml.Serialization;

namespace Mobile.Public.Configurations
{
    [DataContract]
    public class Ex2010DeviceConnectConfig : DeviceConfig
    {
        public const String ConfigName = "ConfigType_Ex2010";
        public const bool MultipleAllowedPerPolicy = false;
        /// <summary>
        /// Not a DataMember, so only the stored XML form carries it.
        /// </summary>
        public DeviceConfigInfo.PayloadSource.TargetDevice TargetedDevice;

        /// <summary>
        /// Leaves both lists null, so readers must handle null as well as empty.
        /// </summary>
        public Ex2010DeviceConnectConfig()
            : base()
        {
        }

        [GlobalizedProperty("Ex2010DeviceConnectConfig_AllowActiveSync_Name", Description = "Ex2010DeviceConnectConfig_AllowActiveSync_Desc", Table = "DeviceConfigProperties")]
        [DataMember]
        public bool AllowActiveSync {get; set;}

        /// <summary>
        /// A HashSet drops duplicate entries. With its default comparer it matches strings
        /// case-sensitively, so "ABC" and "abc" are both kept.
        /// </summary>
        [GlobalizedProperty("Ex2010DeviceConnectConfig_ActiveSyncDeviceWhiteList_Name", Description = "Ex2010DeviceConnectConfig_ActiveSyncDeviceWhiteList_Desc", Table = "DeviceConfigProperties")]
        [DataMember]
        public HashSet<String> ActiveSyncDeviceWhiteList { get; set; }

        [GlobalizedProperty("Ex2010DeviceConnectConfig_ActiveSyncDeviceBlackList_Name", Description = "Ex2010DeviceConnectConfig_ActiveSyncDeviceBlackList_Desc", Table = "DeviceConfigProperties")]
        [DataMember]
        public HashSet<String> ActiveSyncDeviceBlackList { get; set; }


        #region implement DeviceConfig

        public override string ConfigTypeName()
        {
            return ConfigName;
        }
        public override bool MultipleOfThisTypeAllowedPerPolicy()
        {
            return MultipleAllowedPerPolicy;
        }
        /// <summary>
        /// Returns the field's current value; no constructor here assigns it.
        /// </summary>
        public override DeviceConfigInfo.PayloadSource.TargetDevice TargetDevice()
        {
            return TargetedDevice;
        }
        #endregion

    }

}
