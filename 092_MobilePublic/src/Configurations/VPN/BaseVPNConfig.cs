/*
 * Abstract base for VPN configs, holding the name, server and DNS search domains they all share.
 * It fixes MultipleOfThisTypeAllowedPerPolicy to true and leaves subclasses to supply the type
 * name and target device.
 */
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.DirectoryServices;
using Mobile.Public;

namespace Mobile.Public.Configurations.VPN
{
    [DataContract]
    public abstract class BaseVPNConfig : DeviceConfig
    {
        public const bool MultipleAllowedPerPolicy = true;

        public BaseVPNConfig()
            : base()
        {}

        [DataMember]
        [GlobalizedProperty("VPNConfig_Name", Description = "VPNConfig_Name_Desc", Table = "DeviceConfigProperties")]
        public string Name { get; set; }

        [DataMember]
        [GlobalizedProperty("VPNConfig_Server", Description = "VPNConfig_Server_Desc", Table = "DeviceConfigProperties")]
        public string Server { get; set; }

        /// <summary>
        /// Not initialized by the constructor, so it stays null until assigned or deserialized.
        /// </summary>
        [DataMember]
        [GlobalizedProperty("VPNConfig_DNSSearchDomains", Description = "VPNConfig_DNSSearchDomains_Desc", Table = "DeviceConfigProperties")]
        public string[] DNSSearchDomains { get; set; }

        public override bool MultipleOfThisTypeAllowedPerPolicy()
        {
            return MultipleAllowedPerPolicy;
        }
    }
}
