/*
 * Lists Wi-Fi key management schemes with fixed values 0 to 3, where None, being 0, is the
 * default.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Mobile.Public.Configurations.Wifi
{
    [DataContract]
    public enum KeyManagement : int
    {
        [EnumMember]
        None = 0,

        [EnumMember]
        WPA_PSK = 1,

        [EnumMember]
        WPA_EAP = 2,

        [EnumMember]
        IEEE8021X = 3
    }
}
