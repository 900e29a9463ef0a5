/*
 * Describes an iOS enrollment profile: name, organisation, push certificate subject and APNS
 * choice, a crypto credential given both by UUID and as a payload, and a list of further general
 * payloads. CertificatePayloadTypes only hosts the enum naming certificate payload kinds.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Mobile.Public.Configurations;

namespace Mobile.Public.Profiles {
	[DataContract]
	public class iOSEnrollmentSettings {
		public iOSEnrollmentSettings() {
			// Payloads starts empty, while CryptoCredentialPayload stays null until set.
			Payloads = new List<GeneralDeviceConfigInfo>();
		}

		[DataMember]
		public int ID { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public string Description { get; set; }

		[DataMember]
		public string Organization { get; set; }

		[DataMember]
		public string PushCertSubject { get; set; }

		[DataMember]
		public bool UseDevAPNS { get; set; }

		[DataMember]
		public string CryptoCredentialUUID { get; set; }

		[DataMember]
		public GeneralDeviceConfigInfo CryptoCredentialPayload { get; set; }

		[DataMember]
		public List<GeneralDeviceConfigInfo> Payloads { get; set; }
	}

	public class CertificatePayloadTypes {
		public CertificatePayloadTypes(){}

		public enum PayloadType {
			NONE,
			SCEP,
			ROOT,
			PKCS1,
			PKCS12,
			ENROLLMENT,
			ALL
		};

	}
}
