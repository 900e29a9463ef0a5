/*
 * Defines the domain configuration type: a server address and a user ID, with fixed answers for
 * its type name, its one-per-policy rule and its target device kind.
 */
using System;
using System.Runtime.Serialization;

namespace Mobile.Public.Configurations
{
    [DataContract]
    public class DomainConfig : DeviceConfig
    {
        public const string ConfigName = "ConfigType_Domain";
        public const bool MultipleAllowedPerPolicy = false;
        public const DeviceConfigInfo.PayloadSource.TargetDevice TargetedDevice = DeviceConfigInfo.PayloadSource.TargetDevice.ThinkSlate;

        public DomainConfig()
        {
            // The empty-string default applies only to objects created with new. A data contract
            // deserializer skips constructors, so a missing ServerAddress arrives as null; UserID
            // has no default at all.
            ServerAddress = "";
        }

        [DataMember]
        [GlobalizedProperty(
            "DomainConfig_ServerAddress_Name",
            Description = "DomainConfig_ServerAddress_Desc",
            Table="DeviceConfigProperties")]
        public string ServerAddress { get; set; }

        [DataMember]
        [GlobalizedProperty(
            "DomainConfig_UserID_Name",
            Description = "DomainConfig_UserID_Desc",
            Table="DeviceConfigProperties")]
        public string UserID { get; set; }

        /// <summary>
        /// The overrides return the public constants, so code holding only a DeviceConfig reference
        /// gets the same values as code that reads them statically.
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
