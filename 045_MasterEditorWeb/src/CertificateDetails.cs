/*
 * Carries descriptive fields of a certificate as a data contract: names, validity dates, serial
 * number, thumbprint, signature algorithm, version, public key, and whether a private key exists.
 * It holds no logic. Callers fill the properties, and DataContractSerializer sends only the
 * members marked DataMember.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using MasterPolicyEditorLib;


namespace MasterEditor.Web {
    [DataContract]
    public class CertificateDetails  {
        public CertificateDetails() {
        }

        [DataMember]
        public string FriendlyName {
            get;
            set;
        }

        [DataMember]
        public bool HasPrivateKey {
            get;
            set;
        }

        [DataMember]
        public string IssuerName {
            get;
            set;
        }


        [DataMember]
        public DateTime NotAfter {
            get;
            set;
        }


        [DataMember]
        public DateTime NotBefore {
            get;
            set;
        }


        /// <summary>
        /// This property has no DataMember attribute. Because DataContract serialization is opt-in,
        /// DataContractSerializer does not write this value.
        /// </summary>
        public string PrivateKey {
            get;
            set;
        }


        [DataMember]
        public string PublicKey {
            get;
            set;
        }

        /// <summary>
        /// RawData is also left out of the data contract, so it is not serialized with the other
        /// members.
        /// </summary>
        public byte[] RawData {
            get;
            set;
        }

        [DataMember]
        public string SerialNumber {
            get;
            set;
        }


        [DataMember]
        public string SignatureAlgorithm {
            get;
            set;
        }


        [DataMember]
        public string SubjectName {
            get;
            set;
        }


        [DataMember]
        public string Thumbprint {
            get;
            set;
        }


        [DataMember]
        public int Version {
            get;
            set;
        }

    }
}
