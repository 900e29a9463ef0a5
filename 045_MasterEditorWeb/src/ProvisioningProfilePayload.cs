/*
 * Describes a provisioning profile payload as a data contract. It holds the profile file as raw
 * bytes plus its name, UUID, application id, version, creation and expiration dates, device list
 * and time to live. Most members are plain strings, bytes or an int rather than MPE wrappers. Only
 * ProvisionedDevices uses them, as an MPEString array.
 */
using System;
using System.Runtime.Serialization;
using MasterPolicyEditorLib;


namespace MasterEditor.Web {
    /// <summary>
    /// Provisioning payload
    /// </summary>
    [DataContract]
    public class ProvisioningProfilePayload : BasicPayload {

        public const string PAYLOAD_TYPE = "com.apple.profile.provision";

        public ProvisioningProfilePayload(): base()   {
            this.PayloadType = ProvisioningProfilePayload.PAYLOAD_TYPE;
        }

        [DataMember]
        public Byte[] FileContents {
            get;
            set;
        }

        /// <summary>
        /// Both dates are kept as strings, and nothing in this class parses them.
        /// </summary>
        [DataMember]
        public string ExpirationDate {
            get;
            set;
        }

        [DataMember]
        public string CreationDate {
            get;
            set;
        }

        [DataMember]
        public string ApplicationId {
            get;
            set;
        }

        [DataMember]
        public string Name {
            get;
            set;
        }

        [DataMember]
        public string ProfileUUID {
            get;
            set;
        }

        [DataMember]
        public string Version {
            get;
            set;
        }

        [DataMember]
        public MPEString[] ProvisionedDevices {
            get;
            set;
        }

        /// <summary>
        /// This is a plain int, so an unset value still serializes, as 0.
        /// </summary>
        [DataMember]
        public int TimeToLive {
            get;
            set;
        }
    }
}
