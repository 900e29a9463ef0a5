/*
 * PPTP VPN config that adds an encryption switch to the shared VPN fields and reports its own type
 * key and target device.
 */
using System.Runtime.Serialization;
using System.DirectoryServices;

namespace Mobile.Public.Configurations.VPN
{
    [DataContract]
    public class PPTPConfig : BaseVPNConfig
    {
        public const string ConfigName = "ConfigType_VPN_PPTP";
        public const DeviceConfigInfo.PayloadSource.TargetDevice TargetedDevice = DeviceConfigInfo.PayloadSource.TargetDevice.ThinkSlate;

        /// <summary>
        /// EnableEncryption starts true, so a new PPTP config asks for encryption unless it is
        /// turned off.
        /// </summary>
        public PPTPConfig()
            : base()
        {
            EnableEncryption = true;
        }

        [DataMember]
        [GlobalizedProperty("VPNConfig_EnableEncryption", Description = "VPNConfig_EnableEncryption_Desc", Table = "DeviceConfigProperties")]
        public bool EnableEncryption { get; set; }

        public override string ConfigTypeName()
        {
            return ConfigName;
        }

        public override DeviceConfigInfo.PayloadSource.TargetDevice TargetDevice()
        {
            return PPTPConfig.TargetedDevice;
        }
    }
}
