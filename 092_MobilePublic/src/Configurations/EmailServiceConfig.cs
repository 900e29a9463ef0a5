/*
 * Configures an email account on the device: server address, user ID and password, server kind,
 * SSL, and whether to accept every server certificate. Only one may appear in a policy.
 */
using System;
using System.Runtime.Serialization;
using Mobile.Public.Configurations.VPN;
using Mobile.Public.Configurations.Wifi;
using Mobile.Public;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Mobile.Public.Configurations
{
    [DataContract]
	public class EmailServiceConfig : DeviceConfig
	{
        
        public const String ConfigName = "ConfigType_EmailService";
        public const bool   MultipleAllowedPerPolicy = false;
        /// <summary>
        /// Not a DataMember, so WCF messages leave it out while the stored XML includes it.
        /// </summary>
        public DeviceConfigInfo.PayloadSource.TargetDevice TargetedDevice;

        /// <summary>
        /// Exchange is the only named server kind.
        /// </summary>
        public enum EmailServerType
        {
            [System.Runtime.Serialization.EnumMember]
            Exchange = 0
        };

        /// <summary>
        /// The defaults are an empty address, Exchange, no SSL and certificates checked rather than all accepted,
        /// while UserID and Password stay null. XmlSerializer runs this before reading;
        /// DataContractSerializer does not.
        /// </summary>
        public EmailServiceConfig()
            : base()
        {
            ServerAddress = "";
            ServerType = EmailServerType.Exchange;
            SSL = false;
            AcceptAllCerts = false;
        }

        [GlobalizedProperty("EmailServiceConfig_ServerAddress_Name", Description = "EmailServiceConfig_ServerAddress_Desc", Table = "DeviceConfigProperties")]
        [DataMember]
        public string ServerAddress { get; set; }

        [GlobalizedProperty("EmailServiceConfig_UserID_Name", Description = "EmailServiceConfig_UserID_Desc", Table = "DeviceConfigProperties")]
        [DataMember]
        public string UserID { get; set; }

        /// <summary>
        /// PasswordPropertyText makes a property grid show the value masked.
        /// </summary>
        [GlobalizedProperty("EmailServiceConfig_Password_Name", Description = "EmailServiceConfig_Password_Desc", Table = "DeviceConfigProperties")]
        [PasswordPropertyText(true)]
        [DataMember]
        public string Password { get; set; }

        /// <summary>
        /// The resource key says ServiceType while the property is ServerType.
        /// </summary>
        [GlobalizedProperty("EmailServiceConfig_ServiceType_Name", Description = "EmailServiceConfig_ServiceType_Desc", Table = "DeviceConfigProperties")]
        [DataMember]
        public EmailServerType ServerType { get; set; }

        [GlobalizedProperty("EmailServiceConfig_SSL_Name", Description = "EmailServiceConfig_SSL_Desc", Table = "DeviceConfigProperties")]
        [DataMember]
        public bool SSL { get; set; }

        [GlobalizedProperty("EmailServiceConfig_AcceptAllCerts_Name", Description = "EmailServiceConfig_AcceptAllCerts_Desc", Table = "DeviceConfigProperties")]
        [DataMember]
        public bool AcceptAllCerts { get; set; }

        #region implement DeviceConfig
        public override string ConfigTypeName()
        {
            return ConfigName;
        }
        public override bool MultipleOfThisTypeAllowedPerPolicy()
        {
            return MultipleAllowedPerPolicy;
        }
        /// <summary>
        /// Returns the field's current value; no constructor here assigns it.
        /// </summary>
        public override DeviceConfigInfo.PayloadSource.TargetDevice TargetDevice()
        {
            return TargetedDevice;
        }
        #endregion
    }
}
