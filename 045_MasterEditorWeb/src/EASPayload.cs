/*
 * Describes a mail account payload whose constructor stamps the fixed type string, so listing and
 * saving see the right PayloadType. The other members carry account, server and certificate
 * settings in MPE wrapper types. Deserialization skips the constructor, so a loaded object's type
 * comes from the stored XML.
 */
using System;
using System.Runtime.Serialization;
using MasterPolicyEditorLib;

namespace MasterEditor.Web
{
    // http://developer.apple.com/library/ios/#featuredarticles/iPhoneConfigurationProfileRef/Introduction/Introduction.html
    [DataContract]
    public class EASPayload : BasicPayload
    {
		public const String PAYLOAD_TYPE = "com.apple.eas.account";

		public EASPayload ()
		{
			this.PayloadType = EASPayload.PAYLOAD_TYPE;
		}

        [DataMember]
        public MPEString CertificateName { get; set; }

        [DataMember]
        public MPEString CertificatePassword { get; set; }

        [DataMember]
        public byte[] CertificateRawData { get; set; }

        [DataMember]
        public MPEString EmailAddress { get; set; }

        [DataMember]
        public MPEString Host { get; set; }

        /// <summary>
        /// Without explicit values the members number 0 to 5 in declaration order, so inserting or
        /// reordering one renumbers every later member.
        /// </summary>
        public enum SyncDays
        {
            Unlimited,
            OneDay,
            ThreeDays,
            OneWeek,
            TwoWeeks,
            OneMonth
        }

        [DataMember]
        public MPEEnum<SyncDays> MailNumberOfPastDaysToSync {get;set;}

        [DataMember]
        public MPEString Password { get; set; }

        [DataMember]
        public MPEBool SSL { get; set; }

        [DataMember]
        public MPEString UserName { get; set; }

        [DataMember]
        public MPEBool IncCredentialPassphrase { get; set; }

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
