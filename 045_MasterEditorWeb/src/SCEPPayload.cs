/*
 * Describes a certificate enrollment payload: the constructor stamps the fixed type string, and
 * all enrollment settings live in one nested PayloadContent object. SCEPSettingsPayload and
 * SubjectAltName carry no DataContract attribute. DataContractSerializer therefore serializes
 * their public read/write properties, and every such property, including SubjAltName and
 * AltNameType, becomes part of the stored XML.
 */
using System;
using System.Runtime.Serialization;
using MasterPolicyEditorLib;

namespace MasterEditor.Web
{
    [DataContract]
    public class SCEPPayload : BasicPayload
    {
		public const String PAYLOAD_TYPE = "com.apple.security.scep";

		public SCEPPayload ()
		{
			this.PayloadType = SCEPPayload.PAYLOAD_TYPE;
		}

        /// <summary>
        /// Neither constructor creates this object, so a new payload is saved with no settings
        /// until one is assigned.
        /// </summary>
        [DataMember]
        public SCEPSettingsPayload PayloadContent { get; set; }

        /// <summary>
        /// Without DataMember attributes each property name is its element name in stored blobs.
        /// Renaming a property means older blobs lose that value on load.
        /// </summary>
        public class SCEPSettingsPayload
        {
            // Fingerprint of the CA issuing certificate
            public MPEString CAFingerprint { get; set; }

            // String sent to the CA along with the certificate enrollment request. 
            // This string can be a one-time use password provided by a server-side 
            // certificate management utility.
            public MPEString Challenge { get; set; }

            /// <summary>
            /// Members have implicit values 0 and 1; the bit count appears only in the names, not
            /// in the numbers.
            /// </summary>
            public enum KeySizes
            {
                B1024,
                B2048
            }

            // The size of the requested key in bits.
            public MPEEnum<KeySizes> KeySize { get; set; }

            // The type of private key to generate
            public MPEString KeyType { get; set; }

            public enum KeyUsages
            {
                None, // Seems to be the default value if not set.
                Signing,
                Encryption,
                Both
            }
            // The value indicates how the certificate’s key can be used. 
            // Specify 0 to enable support for signing, 2 to enable support 
            // for encryption, or 3 to enable support for both signing 
            // and encryption. The default value is 0.
            public MPEEnum<KeyUsages> KeyUsage { get; set; }

            // Common Name of the subject of the certificate.
            public MPEString Name { get; set; }

            // Forms the basis for the numeric portion of the OID of a custom 
            // certificate extension. The first element in the array is interpreted 
            // as the type, with valid options being number or string. For example, 
            // [“number”, “1.2.240.113635.100.6.3.1”] in six bytes.
            public MPEString Subject { get; set; }


            //NOT in EAP Spec - new optoin.
            public class SubjectAltName
            {
                // For example, [“string”, “foo.example.com”].
                public MPEString DNSName { get; set; }

                // For example, [“string”, “foo@example.com”].
                public MPEString NTPrincipalName { get; set; }

                public MPEString RFC822Name { get; set; }

                // For example, [“string”, “urn:foo/bar”].
                public MPEString UniformResourceIdentifier { get; set; }
            }

            /// <summary>
            /// AltNameType holds one of these values alongside the SubjAltName object that carries
            /// the string values.
            /// </summary>
            public enum SubjectAltNameTypes
            {
                None,
                RFC_822,
                DNS,
                URI
            }

            public SubjectAltName SubjAltName { get; set; }

            // URL that the certificate enrollment request is sent to. For example:
            // 
            // http://example.com/CertService/CertRequest?
            // operation=GetCACert&message=identifier-for-ca-certificate
            public MPEString URL { get; set; }

            public MPEEnum<SubjectAltNameTypes> AltNameType { get; set; }
        }
    }
}
