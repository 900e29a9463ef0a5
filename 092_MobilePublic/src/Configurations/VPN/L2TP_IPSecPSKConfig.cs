/*
 * L2TP over IPSec with a pre-shared key; it inherits the L2TP secret and target device and reports
 * its own type key.
 */
using System.Runtime.Serialization;

namespace Mobile.Public.Configurations.VPN
{
    [DataContract]
    public class L2TP_IPSecPSKConfig : L2TPConfig
    {
        public const string ConfigName = "ConfigType_VPN_L2TP_IPSecPSK";

        public L2TP_IPSecPSKConfig()
            : base()
        {
            // Starts empty, just as the base constructor has already set L2TPSecret to empty.
            IPSecPreSharedKey = "";
        }

        [DataMember]
        [GlobalizedProperty("VPNConfig_IPSecPreSharedKey", Description = "VPNConfig_IPSecPreSharedKey_Desc", Table = "DeviceConfigProperties")]
        [System.ComponentModel.PasswordPropertyText(true)]
        public string IPSecPreSharedKey { get; set; }

        public override string ConfigTypeName()
        {
            return ConfigName;
        }
    }
}
