/*
 * Certificate settings for iOS devices: a name, sign and encrypt switches, removal and password
 * options, and UUIDs that link the root, signing and encryption certificates.
 */
using System.Runtime.Serialization;

namespace Mobile.Public.IOSSettings
{
    /// <summary>
    /// iOS证书配置类
    /// </summary>
    [DataContract]
    public class iOSSettings
    {
        public iOSSettings() 
        { 
            // Only UserRemovable starts true; the other switches start false and all strings,
            // Password included, start null.
            UserRemovable = true;
        }
        /// <summary>
        /// 证书标识，根证书/个人证书/加密证书
        /// </summary>
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// 是否签名
        /// </summary>
        [DataMember]
        public bool DoSign { get; set; }
        /// <summary>
        /// 是否加密
        /// </summary>
        [DataMember]
        public bool DoEncrypt { get; set; }
        /// <summary>
        /// 用户是否可以删除证书（根证书）
        /// </summary>
        [DataMember]
        public bool UserRemovable { get; set; }
        /// <summary>
        /// 个人证书是否需要设置密码
        /// </summary>
        [DataMember]
        public bool RequirePassword { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        [DataMember]
        public string Password { get; set; }
        /// <summary>
        /// 根证书UUID
        /// </summary>
        [DataMember]
        public string RootCertUUID { get; set; }
        /// <summary>
        /// 签名证书UUID
        /// </summary>
        [DataMember]
        public string SigningCertUUID { get; set; }
        /// <summary>
        /// 加密证书UUID
        /// </summary>
        [DataMember]
        public string EncryptionCertUUID { get; set; }
    }
}
