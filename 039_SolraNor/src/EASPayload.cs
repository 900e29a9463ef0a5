/*
 * Wraps a corporate mail sync account payload over BasicPayload. Plain string and boolean
 * properties map directly onto dictionary keys. The mail sync window is stored as a day count that
 * is translated to and from the SyncDays enum. SetAuthenticationCredentialCertificate copies the
 * subject, raw data and, optionally, the password of a PKCS#12 certificate payload into three
 * protected keys.
 */
using System;
using System.Runtime.Serialization;

namespace SolraNor
{
    /// <summary>
    /// Represents an Exchange ActiveSync payload.
    /// </summary>
    [Serializable]
    public class EASPayload : BasicPayload, ISerializable
    {
        /// <summary>
        /// The payload type string that corresponds to this class.
        /// </summary>
        public const string PAYLOAD_TYPE = "com.apple.eas.account";

        /// <summary>
        /// Create a new EASPayload.
        /// </summary>
        public EASPayload()
            : base()
        {
        }
        /// <summary>
        /// Loads the source payload's XML, then throws PayloadTypeMismatch unless its PayloadType
        /// equals this class's constant.
        /// </summary>
        public EASPayload(BasicPayload bp)
            : base(bp.GetXmlString())
        {
            if (bp.PayloadType != this.PayloadType)
                throw new PayloadTypeMismatch("Payload type mismatch.");
        }

        /// <summary>
        /// Deserialization sends the "XML" entry through the checking constructor.
        /// </summary>
        public EASPayload(SerializationInfo info, StreamingContext ctxt)
            : this(new BasicPayload(info.GetString("XML")))
        {
        }

        /// <summary>
        /// The getter always reports the constant, regardless of the stored key.
        /// </summary>
        public override string PayloadType
        {
            get
            {
                return EASPayload.PAYLOAD_TYPE;
            }
            protected set
            {
                base.PayloadType = value;
            }
        }

        /// <summary>
        /// MailNumberOfPastDaysToSync stores these members as 0, 1, 3, 7, 14 and 31 days. Unlimited
        /// is stored as 0.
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

        public string EmailAddress
        {
            get { return this.GetStringValue("EmailAddress"); }
            set { this.SetStringValue("EmailAddress", value); }
        }

        public string Host
        {
            get { return this.GetStringValue("Host"); }
            set { this.SetStringValue("Host", value); }
        }

        /// <summary>
        /// Only the six listed day counts are accepted. For example, a stored 14 reads as TwoWeeks,
        /// and a stored 30 throws FormatException.
        /// </summary>
        public SyncDays MailNumberOfPastDaysToSync
        {
            get 
            {
                switch (this.GetIntValue("MailNumberOfPastDaysToSync"))
                {
                    case 31: return SyncDays.OneMonth;
                    case 14: return SyncDays.TwoWeeks;
                    case 7: return SyncDays.OneWeek;
                    case 3: return SyncDays.ThreeDays;
                    case 1: return SyncDays.OneDay;
                    case 0: return SyncDays.Unlimited;
                    default:
                        throw new FormatException("MailNumberOfPastDaysToSync contains an invalid value.");
                }
            }
            // Cases appear in a different order from the getter, but each member writes the same
            // number that the getter maps back to it.
            set
            {
                switch (value)
                {
                    case SyncDays.Unlimited: this.SetIntValue("MailNumberOfPastDaysToSync", 0);
                        break;
                    case SyncDays.TwoWeeks: this.SetIntValue("MailNumberOfPastDaysToSync", 14);
                        break;
                    case SyncDays.ThreeDays: this.SetIntValue("MailNumberOfPastDaysToSync", 3);
                        break;
                    case SyncDays.OneWeek: this.SetIntValue("MailNumberOfPastDaysToSync", 7);
                        break;
                    case SyncDays.OneMonth: this.SetIntValue("MailNumberOfPastDaysToSync", 31);
                        break;
                    case SyncDays.OneDay: this.SetIntValue("MailNumberOfPastDaysToSync", 1);
                        break;
                }
            }
        }

        public string Password
        {
            get { return this.GetStringValue("Password"); }
            set { this.SetStringValue("Password", value); }
        }

        public bool SSL
        {
            get { return this.GetBoolValue("SSL"); }
            set { this.SetBoolValue("SSL", value); }
        }
        
        public string UserName
        {
            get { return this.GetStringValue("UserName"); }
            set { this.SetStringValue("UserName", value); }
        }

        protected string CertificateName
        {
            get { return this.GetStringValue("CertificateName"); }
            set { this.SetStringValue("CertificateName", value); }
        }

        protected string CertificatePassword
        {
            get { return this.GetStringValue("CertificatePassword"); }
            set { this.SetStringValue("CertificatePassword", value); }
        }

        /// <summary>
        /// Exposes the "Certificate" key, stored with the data type, under a different property
        /// name.
        /// </summary>
        protected string CertificateRawData
        {
            get { return this.GetCustomValue("Certificate"); }
            set { this.SetCustomValue("Certificate", "data", value); }
        }

        /// <summary>
        /// Copies the certificate's subject as the name and its raw data into the payload. The
        /// certificate password is copied only when promptUserForPassword is false, so with true no
        /// password is written by this call.
        /// </summary>
        public void SetAuthenticationCredentialCertificate(Pkcs12CertificatePayload cp, bool promptUserForPassword)
        {
            this.CertificateName = cp.Certificate.Subject;
            this.CertificateRawData = cp.RawCertificateData;
            if (!promptUserForPassword)
                this.CertificatePassword = cp.Password;
        }
    }
}
