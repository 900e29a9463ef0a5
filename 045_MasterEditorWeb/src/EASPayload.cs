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
    }
}
