/*
 * Defines the device control configuration: eleven on/off permissions for hardware and features
 * such as the camera, storage card slot, microphone, radios, ports and debugging. Each flag is a
 * data member whose GlobalizedProperty names the resource keys for its display name and
 * description in the DeviceConfigProperties table. Three overrides report a fixed type name, that
 * only one such configuration is allowed per policy, and the target device kind.
 */
using System;
using System.Runtime.Serialization;

namespace Mobile.Public.Configurations
{
    [DataContract]
    public class DeviceControlConfig : DeviceConfig
    {
        public const string ConfigName = "ConfigType_DeviceControl";
        /// <summary>
        /// Reported by MultipleOfThisTypeAllowedPerPolicy, so instance readers and static readers
        /// see the same value.
        /// </summary>
        public const bool MultipleAllowedPerPolicy = false;
        public const DeviceConfigInfo.PayloadSource.TargetDevice TargetedDevice = DeviceConfigInfo.PayloadSource.TargetDevice.ThinkSlate;

        /// <summary>
        /// Every flag starts true, so a newly created configuration restricts nothing until a
        /// caller clears flags. A data contract deserializer does not run this constructor, so any
        /// flag missing from incoming data arrives as false instead.
        /// </summary>
        public DeviceControlConfig()
        {
            AllowBluetooth = true;
            AllowCamera = true;
            AllowDataRoaming = true;
            AllowMic = true;
            AllowMicroUSBPort = true;
            AllowSDCardSlot = true;
            AllowUnknownSources = true;
            AllowUSBDebugging = true;
            AllowUSBPort = true;
            AllowWifi = true;
            AllowHDMI = true;
        }

        /// <summary>
        /// Keys follow the pattern DeviceControlConfig_&lt;Property&gt;_Name and _Desc, all in the
        /// DeviceConfigProperties table. The constructor sets each flag explicitly, so a flag it
        /// leaves out starts false.
        /// </summary>
        [DataMember]
        [GlobalizedProperty(
            "DeviceControlConfig_AllowCamera_Name",
            Description = "DeviceControlConfig_AllowCamera_Desc",
            Table="DeviceConfigProperties")]
        public Boolean AllowCamera { get; set; }

        [DataMember]
        [GlobalizedProperty(
            "DeviceControlConfig_AllowSDCardSlot_Name",
            Description = "DeviceControlConfig_AllowSDCardSlot_Desc",
            Table="DeviceConfigProperties")]
        public Boolean AllowSDCardSlot { get; set; }

        [DataMember]
        [GlobalizedProperty(
            "DeviceControlConfig_AllowMic_Name",
            Description = "DeviceControlConfig_AllowMic_Desc",
            Table="DeviceConfigProperties")]
        public Boolean AllowMic { get; set; }

        [DataMember]
        [GlobalizedProperty(
            "DeviceControlConfig_AllowBluetooth_Name",
            Description = "DeviceControlConfig_AllowBluetooth_Desc",
            Table="DeviceConfigProperties")]
        public Boolean AllowBluetooth { get; set; }

        [DataMember]
        [GlobalizedProperty(
            "DeviceControlConfig_AllowDataRoaming_Name",
            Description = "DeviceControlConfig_AllowDataRoaming_Desc",
            Table="DeviceConfigProperties")]
        public Boolean AllowDataRoaming { get; set; }

        [DataMember]
        [GlobalizedProperty(
            "DeviceControlConfig_AllowUSBPort_Name",
            Description = "DeviceControlConfig_AllowUSBPort_Desc",
            Table="DeviceConfigProperties")]
        public Boolean AllowUSBPort { get; set; }

        [DataMember]
        [GlobalizedProperty(
            "DeviceControlConfig_AllowMicroUSBPort_Name",
            Description = "DeviceControlConfig_AllowMicroUSBPort_Desc",
            Table="DeviceConfigProperties")]
        public Boolean AllowMicroUSBPort { get; set; }

        [DataMember]
        [GlobalizedProperty(
            "DeviceControlConfig_AllowUnknownSources_Name",
            Description = "DeviceControlConfig_AllowUnknownSources_Desc",
            Table="DeviceConfigProperties")]
        public Boolean AllowUnknownSources { get; set; }

        [DataMember]
        [GlobalizedProperty(
            "DeviceControlConfig_AllowUSBDebugging_Name",
            Description = "DeviceControlConfig_AllowUSBDebugging_Desc",
            Table="DeviceConfigProperties")]
        public Boolean AllowUSBDebugging { get; set; }

        [DataMember]
        [GlobalizedProperty(
            "DeviceControlConfig_AllowWifi_Name",
            Description = "DeviceControlConfig_AllowWifi_Desc",
            Table="DeviceConfigProperties")]
        public Boolean AllowWifi { get; set; }

        [DataMember]
        [GlobalizedProperty(
            "DeviceControlConfig_AllowHDMI_Name",
            Description="DeviceControlConfig_AllowHDMI_Desc",
            Table="DeviceConfigProperties")]
        public Boolean AllowHDMI { get; set; }

        /// <summary>
        /// The three overrides return the class constants, so code holding only a DeviceConfig
        /// reference reads the same values as the static fields.
        /// </summary>
        public override String ConfigTypeName()
        {
            return ConfigName;
        }

        public override bool MultipleOfThisTypeAllowedPerPolicy()
        {
            return MultipleAllowedPerPolicy;
        }

        public override DeviceConfigInfo.PayloadSource.TargetDevice TargetDevice()
        {
            return TargetedDevice;
        }
    }
}
