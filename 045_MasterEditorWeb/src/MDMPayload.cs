/*
 * Describes an MDM payload as a data contract. It has thirteen MPEBool switches and four MPEString
 * values: the check-in URL, the server URL, the topic and the identity certificate UUID. No member
 * sets Order, so DataContractSerializer writes any BasicPayload data members first. It then writes
 * these in alphabetical order, which here is also their declared order.
 */
using System.Runtime.Serialization;
using MasterPolicyEditorLib;


namespace MasterEditor.Web {
    /// <summary>
    /// MDM payload content.
    /// </summary>
    [DataContract]
    public class MDMPayload : BasicPayload {
        public const string PAYLOAD_TYPE = "com.apple.mdm";

        /// <summary>
        /// Stamps PayloadType only on instances built with new. DataContractSerializer skips
        /// constructors, so a deserialized instance keeps whatever type the stream carried.
        /// </summary>
        public MDMPayload()   : base()   {
            this.PayloadType = MDMPayload.PAYLOAD_TYPE;
        }


        /// <summary>
        /// Every member is an automatic property with no initializer. Each one stays at its type's
        /// default until it is set or deserialized.
        /// </summary>
        [DataMember]
        public MPEBool AddRemoveConfigurationProfiles {
            get;
            set;
        }
        [DataMember]
        public MPEBool AddRemoveProvisioningProfiles {
            get;
            set;
        }
        [DataMember]
        public MPEBool Applications {
            get;
            set;
        }
        [DataMember]
        public MPEBool ChangePassword {
            get;
            set;
        }
        [DataMember]
        public MPEString CheckInURL {
            get;
            set;
        }
        [DataMember]
        public MPEBool General {
            get;
            set;
        }
        [DataMember]
        public MPEString IdentityCertificateUUID {
            get;
            set;
        }
        [DataMember]
        public MPEBool Network {
            get;
            set;
        }
        [DataMember]
        public MPEBool QueryConfigurationProfiles {
            get;
            set;
        }
        [DataMember]
        public MPEBool QueryProvisioningProfiles {
            get;
            set;
        }
        [DataMember]
        public MPEBool RemoteWipe {
            get;
            set;
        }
        [DataMember]
        public MPEBool Restriction {
            get;
            set;
        }
        [DataMember]
        public MPEBool Security {
            get;
            set;
        }
        [DataMember]
        public MPEString ServerURL {
            get;
            set;
        }
        [DataMember]
        public MPEBool SignMessage {
            get;
            set;
        }
        [DataMember]
        public MPEString Topic {
            get;
            set;
        }
        [DataMember]
        public MPEBool UseDevelopmentAPNS {
            get;
            set;
        }

    }
}
