using System.Runtime.Serialization;
using MasterPolicyEditorLib;


namespace MasterEditor.Web {
    /// <summary>
    /// An EAS payload.
    /// </summary>
    [DataContract]
    public class EASPayload : BasicPayload {

        public const string PAYLOAD_TYPE = "com.apple.eas.account";

        public EASPayload()   : base() {
            this.PayloadType = EASPayload.PAYLOAD_TYPE;
        }
        /// <summary>
        /// An ActiveSync account.
        /// </summary>
        [DataMember]
        public MPEBool ActiveSyncAccount {
            get;
            set;
        }

        /// <summary>
        /// Active sync host.
        /// </summary>
        [DataMember]
        public MPEString ActiveSyncHost {
            get;
            set;
        }

        /// <summary>
        /// ActiveSync password.
        /// </summary>
        [DataMember]
        public MPEString ActiveSyncPassword {
            get;
            set;
        }

        /// <summary>
        /// ActiveSync username.
        /// </summary>
        [DataMember]
        public MPEString ActiveSyncUsername {
            get;
            set;
        }

        /// <summary>
        /// Display name.
        /// </summary>
        [DataMember]
        public MPEString DisplayName {
            get;
            set;
        }

        /// <summary>
        /// Email address.
        /// </summary>
        [DataMember]
        public MPEString EmailAddress {
            get;
            set;
        }

        /// <summary>
        /// Days of email to sync.
        /// </summary>
        [DataMember]
        public MPEInt EmailDaysToSync
        {
            get;
            set;
        }

        /// <summary>
        /// Email the user select on the iOS device.
        /// </summary>
        [DataMember]
        public MPEBool EmailMemoryUI {
            get;
            set;
        }

        /// <summary>
        /// Email the user select on the iOS device.
        /// </summary>
        [DataMember]
        public MPEBool EmailSelectTheseEmails {
            get;
            set;
        }


        /// <summary>
        /// Enable 3rd party app sync.
        /// </summary>
        [DataMember]
        public MPEBool Enable3rdPartyAppSync {
            get;
            set;
        }

        /// <summary>
        /// Account description.
        /// </summary>
        [DataMember]
        public MPEString EASAccountDescription {
            get;
            set;
        }

        /// <summary>
        /// Email account type.
        /// </summary>
        [DataMember]
        public MPEString EmailAccountType {
            get;
            set;
        }

        /// <summary>
        /// Email account description.
        /// </summary>
        [DataMember]
        public MPEString EmailAccountDescription {
            get;
            set;
        }

        /// <summary>
        /// Enable email
        /// </summary>
        [DataMember]
        public MPEBool EnableEmail {
            get;
            set;
        }
        /// <summary>
        /// SMIME Certificate UUID
        /// </summary>
        [DataMember]
        public MPEString SMIMECertificateUUID {
            get;
            set;
        }

        /// <summary>
        /// Allow the user to continue without a certificate
        /// </summary>
        [DataMember]
        public MPEBool SMIMEUserOverrideable {
            get;
            set;
        }

        /// <summary>
        /// Enable SMIMI
        /// </summary>
        [DataMember]
        public MPEBool EnableSMIMI {
            get;
            set;
        }

        /// <summary>
        /// SMIME encrypt by default.
        /// </summary>
        [DataMember]
        public MPEBool SMIMEEnablePerMessageSwitch {
            get;
            set;
        }

        /// <summary>
        /// SMIME encrypt all content.
        /// </summary>
        [DataMember]
        public MPEBool SMIMEEnableEncryptionByDefault {
            get;
            set;
        }

        /// <summary>
        /// SMIME Enable Intra Signatures by default.
        /// </summary>
        [DataMember]
        public MPEBool SMIMEEnableCertificateSignatureByDefault {
            get;
            set;
        }

        /// <summary>
        /// SMIME signing certificate UUID.
        /// </summary>
        [DataMember]
        public MPEString SMIMESigningCertificateUUID {
            get;
            set;
        }

        /// <summary>
        /// SMIME encryption certificate UUID.
        /// </summary>
        [DataMember]
        public MPEString SMIMEEncryptionCertificateUUID {
            get;
            set;
        }

    }
}
