/*
 * Describes one 802.1X Wi-Fi network setting that a policy can push to a device: the network
 * identity, key management, authentication and cipher choices, WEP keys, a proxy and credentials.
 * Each data member is serialized through the data contract and carries resource keys in the
 * DeviceConfigProperties table, so the console can show a localized name and description for it.
 * The three overrides return the class's constants to the DeviceConfig base. Callers can then ask
 * any config for its type name, whether several may share a policy, and which device kind it
 * targets, without knowing the concrete class.
 */
using System.Runtime.Serialization;
using ConfigurationHelper;
using System.DirectoryServices;

namespace Mobile.Public.Configurations.Wifi
{
    /// <summary>
    /// 8021X WiFi Policy Configuration类
    /// </summary>
    /// 
    [DataContract]
    public class W8021xConfig : DeviceConfig
    {
        /// <summary>
        /// Returned by ConfigTypeName, so the constant and any instance always give the same type
        /// key.
        /// </summary>
        public const string ConfigName = "ConfigType_Wifi_8021x";
        /// <summary>
        /// True, so MultipleOfThisTypeAllowedPerPolicy reports that one policy may hold more than
        /// one instance of this config.
        /// </summary>
        public const bool MultipleAllowedPerPolicy = true;
        /// <summary>
        /// Returned by TargetDevice for every instance; being const, it cannot differ between
        /// instances.
        /// </summary>
        public const DeviceConfigInfo.PayloadSource.TargetDevice TargetedDevice = DeviceConfigInfo.PayloadSource.TargetDevice.ThinkSlate;

        /// <summary>
        /// Only ProxyInfo is created here. CredentialsInfo and all strings stay null,
        /// WEPKeyDefaultIndex is 0, and the enums declared below start at their first member until
        /// set.
        /// </summary>
        public W8021xConfig()
            : base()
        {
            // Gives ProxyInfo a non-null object whose Address and Port are empty strings. The data
            // contract serializer does not run constructors, so a deserialized instance gets
            // ProxyInfo only from the incoming data.
            ProxyInfo = new W8021xConfig.Proxy();
        }
        /// <summary>
        /// 名称
        /// </summary>
        [DataMember]
        [GlobalizedProperty("WifiConfig_DisplayName_Name", Description = "WifiConfig_DisplayName_Desc", Table = "DeviceConfigProperties")]
        public string DisplayName { get; set; }

        /// <summary>
        /// WiFi SSID
        /// </summary>
        [DataMember]
        [GlobalizedProperty("WifiConfig_SSID_Name", Description = "WifiConfig_SSID_Desc", Table = "DeviceConfigProperties")]
        public string SSID { get; set; }

        /// <summary>
        /// SSID Hidden
        /// </summary>
        [DataMember]
        [GlobalizedProperty("WifiConfig_SSIDHidden_Name", Description = "WifiConfig_SSIDHidden_Desc", Table = "DeviceConfigProperties")]
        public bool SSIDHidden { get; set; }

        /// <summary>
        /// BSSID
        /// </summary>
        [DataMember]
        [GlobalizedProperty("WifiConfig_BSSID_Name", Description = "WifiConfig_BSSID_Desc", Table = "DeviceConfigProperties")]
        public string BSSID { get; set; }

        [DataMember]
        [GlobalizedProperty("WifiConfig_KeyManagementType_Name", Description = "WifiConfig_KeyManagementType_Desc", Table = "DeviceConfigProperties")]
        public KeyManagement KeyManagementType { get; set; }

        /// <summary>
        /// Defaults to Open, the first AuthenticationAlgorithm member, when never set.
        /// </summary>
        [DataMember]
        [GlobalizedProperty("WifiConfig_AuthenticationAlgo_Name", Description = "WifiConfig_AuthenticationAlgo_Desc", Table = "DeviceConfigProperties")]
        public AuthenticationAlgorithm AuthenticationAlgo { get; set; }

        /// <summary>
        /// PairwiseCipher（WPA）
        /// </summary>
        [DataMember]
        [GlobalizedProperty("WifiConfig_PairwiseCipherType_Name", Description = "WifiConfig_PairwiseCipherType_Desc", Table = "DeviceConfigProperties")]
        public PairwiseCipher PairwiseCipherType { get; set; }

        /// <summary>
        /// GroupCipher（802.11i)
        /// </summary>
        [DataMember]
        [GlobalizedProperty("WifiConfig_GroupCipherType_Name", Description = "WifiConfig_GroupCipherType_Desc", Table = "DeviceConfigProperties")]
        public GroupCipher GroupCipherType { get; set; }

        /// <summary>
        /// PreSharedKey（WEPAuth,WPAAuth)
        /// </summary>
        [DataMember]
        [GlobalizedProperty("WifiConfig_PreSharedKey_Name", Description = "WifiConfig_PreSharedKey_Desc", Table = "DeviceConfigProperties")]
        public string PreSharedKey { get; set; }

        /// <summary>
        /// Defaults to WPA, the first Protocol member; PairwiseCipherType and GroupCipherType
        /// likewise start at NONE and WEP40.
        /// </summary>
        [DataMember]
        [GlobalizedProperty("WifiConfig_Protocol_Name", Description = "WifiConfig_Protocol_Desc", Table = "DeviceConfigProperties")]
        public Protocol ProtocolType { get; set; }

        /// <summary>
        /// Serialized as a nested data contract; it can still be null if a caller assigns null or
        /// the incoming data omits it.
        /// </summary>
        [DataMember]
        [GlobalizedProperty("WifiConfig_ProxyInfo_Name", Description = "WifiConfig_ProxyInfo_Desc", Table = "DeviceConfigProperties")]
        public Proxy ProxyInfo { get; set; }

        /// <summary>
        /// Not set by the constructor, so it is null until assigned or deserialized.
        /// </summary>
        [DataMember]
        [GlobalizedProperty("WifiConfig_CredentialsInfo_Name", Description = "WifiConfig_CredentialsInfo_Desc", Table = "DeviceConfigProperties")]
        public Credentials CredentialsInfo { get; set; }

        /// <summary>
        /// WEPKeyDefaultIndex
        /// </summary>
        [DataMember]
        [GlobalizedProperty("WifiConfig_WEPKeyDefaultIndex_Name", Description = "WifiConfig_WEPKeyDefaultIndex_Desc", Table = "DeviceConfigProperties")]
        public int WEPKeyDefaultIndex { get; set; }

        /// <summary>
        /// WEPKey1 to WEPKey4 are four separate string slots. WEPKeyDefaultIndex is a plain int
        /// starting at 0, and nothing in this class ties its value to these slots.
        /// </summary>
        [DataMember]
        [GlobalizedProperty("WifiConfig_WEPKey1_Name", Description = "WifiConfig_WEPKey1_Desc", Table = "DeviceConfigProperties")]
        public string WEPKey1 { get; set; }

        [DataMember]
        [GlobalizedProperty("WifiConfig_WEPKey2_Name", Description = "WifiConfig_WEPKey2_Desc", Table = "DeviceConfigProperties")]
        public string WEPKey2 { get; set; }

        [DataMember]
        [GlobalizedProperty("WifiConfig_WEPKey3_Name", Description = "WifiConfig_WEPKey3_Desc", Table = "DeviceConfigProperties")]
        public string WEPKey3 { get; set; }

        [DataMember]
        [GlobalizedProperty("WifiConfig_WEPKey4_Name", Description = "WifiConfig_WEPKey4_Desc", Table = "DeviceConfigProperties")]
        public string WEPKey4 { get; set; }

        /// <summary>
        /// These overrides return the constants above, so the static and instance views always
        /// agree.
        /// </summary>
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
            return W8021xConfig.TargetedDevice;
        }


        /// <summary>
        /// 802.1x认证方式
        /// </summary>
        [DataContract]
        public enum AuthenticationAlgorithm
        {
            /// <summary>
            /// Open
            /// </summary>
            [EnumMember]
            Open,
            /// <summary>
            /// Shared
            /// </summary>
            [EnumMember]
            Shared,
            /// <summary>
            /// LEAP
            /// </summary>
            [EnumMember]
            LEAP
        }

        /// <summary>
        /// Pairwise 加密方式
        /// </summary>
        [DataContract]
        public enum PairwiseCipher
        {
            /// <summary>
            /// None
            /// </summary>
            [EnumMember]
            NONE,
            /// <summary>
            /// TKIP
            /// </summary>
            [EnumMember]
            TKIP,
            /// <summary>
            /// CCMP
            /// </summary>
            [EnumMember]
            CCMP
        }

        /// <summary>
        /// Group加密方式
        /// </summary>
        [DataContract]
        public enum GroupCipher
        {
            /// <summary>
            /// WEP-40(40-bit static WEP keys)
            /// </summary>
            [EnumMember]
            WEP40,
            /// <summary>
            /// WEP-104(104-bit static WEP keys)
            /// </summary>
            [EnumMember]
            WEP104,
            /// <summary>
            /// TKIP
            /// </summary>
            [EnumMember]
            TKIP,
            /// <summary>
            /// CCMP
            /// </summary>
            [EnumMember]
            CCMP,
        }

        /// <summary>
        /// 802.11 协议
        /// </summary>
        [DataContract]
        public enum Protocol
        {
            /// <summary>
            /// WPA
            /// </summary>
            [EnumMember]
            WPA,
            /// <summary>
            /// RSN
            /// </summary>
            [EnumMember]
            RSN,
        }

        /// <summary>
        /// 代理配置信息
        /// </summary>
        [DataContract]
        public class Proxy
        {
            /// <summary>
            /// Address and Port start as empty strings, while UserID and Password start null and
            /// RequiresAuthentication starts false; Port is held as text, not a number.
            /// </summary>
            public Proxy()
            {
                Address = "";
                Port = "";
            }
            /// <summary>
            /// 地址
            /// </summary>
            [DataMember]
            public string Address { get; set; }
            /// <summary>
            /// 端口
            /// </summary>
            [DataMember]
            public string Port { get; set; }
            /// <summary>
            /// 用户名
            /// </summary>
            [DataMember]
            public string UserID { get; set; }
            /// <summary>
            /// 密码
            /// </summary>
            [DataMember]
            public string Password { get; set; }
            /// <summary>
            /// 是否验证
            /// </summary>
            [DataMember]
            public bool RequiresAuthentication { get; set; }
        }
    }


}
