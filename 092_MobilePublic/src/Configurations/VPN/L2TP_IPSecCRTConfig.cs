/*
 * L2TP over IPSec using certificates: a user certificate selection and a CA certificate selection,
 * with its own type key. The target device and L2TP secret come from L2TPConfig.
 */
using System.Runtime.Serialization;

namespace Mobile.Public.Configurations.VPN
{
    [DataContract]
    public class L2TP_IPSecCRTConfig : L2TPConfig
    {
        public const string ConfigName = "ConfigType_VPN_L2TP_IPSecCRT";

        public L2TP_IPSecCRTConfig()
            : base()
        { }

        /// <summary>
        /// The constructor sets neither certificate, so each holds its type's default until chosen.
        /// </summary>
        [DataMember]
        [GlobalizedProperty("VPNConfig_UserCertificate_Name", Description = "VPNConfig_UserCertificate_Desc", Table = "DeviceConfigProperties")]
        public UserCertSelection UserCertificate { get; set; }

        [DataMember]
        [GlobalizedProperty("VPNConfig_CACertificate_Name", Description = "VPNConfig_CACertificate_Desc", Table = "DeviceConfigProperties")]
        public RootCertSelection CACertificate { get; set; }

        public override string ConfigTypeName()
        {
            return ConfigName;
        }
    }
}
