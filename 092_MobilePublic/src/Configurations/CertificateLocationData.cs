/*
 * Says where a certificate comes from: either an Active Directory user certificate or a named file
 * on the device.
 */
using System;
using System.Runtime.Serialization;

namespace Mobile.Public.Configurations
{
    [DataContract]
    public class CertificateLocationData
    {
        public enum CertificateLocation
        {
            ActiveDirectoryUserCert,
            FileOnDevice
        };

        [DataMember]
        public CertificateLocation CertLocation { get; set; }
        [DataMember]
        public String FileName { get; set; }

        /// <summary>
        /// These defaults apply to new objects and to XmlSerializer reads, since
        /// DataContractSerializer skips constructors.
        /// </summary>
        public CertificateLocationData()
        {
            CertLocation = CertificateLocation.ActiveDirectoryUserCert;
            FileName = "";
        }

    }
}
