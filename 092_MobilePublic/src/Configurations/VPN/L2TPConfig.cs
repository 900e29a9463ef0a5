/*
 * L2TP VPN config that adds a shared secret. The two IPSec variants derive from it, keep its
 * target device and replace its type name.
 */
using System.Runtime.Serialization;
using System.DirectoryServices;

namespace Mobile.Public.Configurations.VPN
{
    [DataContract]
    public class L2TPConfig : BaseVPNConfig
    {
        public const string L2TPConfigName = "ConfigType_VPN_L2TP";
        public const DeviceConfigInfo.PayloadSource.TargetDevice TargetedDevice = DeviceConfigInfo.PayloadSource.TargetDevice.ThinkSlate;

        public L2TPConfig()
            : base()
        {
            L2TPSecret = "";
        }

        /// <summary>
        /// PasswordPropertyText makes property grids mask the value; the constructor starts the
        /// secret as an empty string.
        /// </summary>
        [DataMember]
        [GlobalizedProperty("VPNConfig_L2TPSecret", Description = "VPNConfig_L2TPSecret_Desc", Table = "DeviceConfigProperties")]
        [System.ComponentModel.PasswordPropertyText(true)]
        public string L2TPSecret { get; set; }

        public override string ConfigTypeName()
        {
            return L2TPConfigName;
        }

        public override DeviceConfigInfo.PayloadSource.TargetDevice TargetDevice()
        {
            return L2TPConfig.TargetedDevice;
        }
    }
}
