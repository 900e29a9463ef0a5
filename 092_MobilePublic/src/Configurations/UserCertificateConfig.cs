/*
 * Two certificate payloads, both allowed several times per policy. The user certificate payload is
 * described by where the certificate is found, and the root certificate payload carries
 * certificate data. The user one returns a fixed target constant, while the root one returns a
 * per-instance field.
 */
using System;
using System.Runtime.Serialization;
using Mobile.Public.Configurations.VPN;
using Mobile.Public.Configurations.Wifi;
using Mobile.Public;
using System.Xml.Serialization;

namespace Mobile.Public.Configurations
{
    [DataContract]
	public class UserCertificateConfig : DeviceConfig
	{
        public const String ConfigName = "ConfigType_UserCertificate";
        public const bool   MultipleAllowedPerPolicy = true;
        public const DeviceConfigInfo.PayloadSource.TargetDevice TargetedDevice = DeviceConfigInfo.PayloadSource.TargetDevice.ThinkSlate;

        public UserCertificateConfig()
            : base()
        {
            // Starts with a non-null location, which itself defaults to the Active Directory user
            // certificate.
            CertLocationData = new CertificateLocationData();
        }

        [GlobalizedProperty("UserCertificateConfig_CertLocation_Name", Description = "UserCertificateConfig_CertLocation_Desc", Table = "DeviceConfigProperties")]
        [DataMember]
        public CertificateLocationData CertLocationData { get; set; }

        #region implement DeviceConfig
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
            return TargetedDevice;
        }

        #endregion

    }

    [DataContract]
    public class RootCertificateConfig : DeviceConfig
    {
        public const String ConfigName = "ConfigType_RootCertificate";
        public const bool MultipleAllowedPerPolicy = true;
        /// <summary>
        /// A plain field without DataMember, so WCF messages leave it out, while XmlSerializer
        /// writes it into the stored XML.
        /// </summary>
        public DeviceConfigInfo.PayloadSource.TargetDevice TargetedDevice;

        public RootCertificateConfig()
            : base()
        {
        }

        /// <summary>
        /// Passes the assembly on to the nested certificate data so its properties also get
        /// localized names. This is skipped while CertificateData is null, as it is right after
        /// construction.
        /// </summary>
        protected override void OnSetResourceAssembly(System.Reflection.Assembly assembly)
        {
            if (CertificateData != null)
            {
                CertificateData.SetResourceAssembly(assembly);
            }
        }



        [DataMember]
        [GlobalizedProperty("RootCertificateConfig_Base64CertificateData_Name", Description = "RootCertificateConfig_Base64CertificateData_Desc", Table = "DeviceConfigProperties")]
        public Base64CertificateData CertificateData { get; set; }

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
