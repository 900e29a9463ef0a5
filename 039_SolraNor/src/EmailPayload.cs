/*
 * Wraps a managed mail account payload over BasicPayload, mapping typed properties onto string,
 * boolean and numeric dictionary keys. The account type and authentication enums are stored as
 * fixed token strings, and reading a value outside the known tokens throws FormatException. Some
 * keys depend on others, so the order of calls matters. The IMAP path prefix can be set only after
 * the account type reads as IMAP, and switching to POP deletes it. The outgoing password can be
 * set only while OutgoingPasswordSameAsIncomingPassword is false, and enabling that flag deletes
 * any stored outgoing password.
 */
using System;
using System.Runtime.Serialization;

namespace SolraNor
{
    /// <summary>
    /// Represents an E-Mail payload.
    /// </summary>
    [Serializable]
    public class EmailPayload : BasicPayload, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// The payload type string that corresponds to this class.
        /// </summary>
        public const string PAYLOAD_TYPE = "com.apple.mail.managed";

        /// <summary>
        /// Create a new EmailPayload.
        /// </summary>
        public EmailPayload()
            : base()
        {
        }
        /// <summary>
        /// Copies the source payload's XML, then rejects it with PayloadTypeMismatch unless its
        /// PayloadType equals this class's constant.
        /// </summary>
        public EmailPayload(BasicPayload bp)
            : base(bp.GetXmlString())
        {
            if (bp.PayloadType != this.PayloadType)
                throw new PayloadTypeMismatch("Payload type mismatch.");
        }

        /// <summary>
        /// Deserialization reuses the checking constructor with the "XML" entry, so a payload of
        /// another type fails here too.
        /// </summary>
        public EmailPayload(SerializationInfo info, StreamingContext ctxt)
            : this(new BasicPayload(info.GetString("XML")))
        {
        }

        /// <summary>
        /// The getter always returns the mail constant, independent of the stored key. The
        /// protected setter writes through to the base.
        /// </summary>
        public override string PayloadType
        {
            get
            {
                return EmailPayload.PAYLOAD_TYPE;
            }
            protected set
            {
                base.PayloadType = value;
            }
        }

        /// <summary>
        /// EmailAccountType stores these members as the strings "EmailTypeIMAP" and "EmailTypePOP".
        /// </summary>
        public enum AccountType
        {
            IMAP,
            POP
        }

        /// <summary>
        /// Both authentication properties store these members as "EmailAuthNone",
        /// "EmailAuthPassword", "EmailAuthCRAMMD5", "EmailAuthNTLM" and "EmailAuthHTTPMD5", in that
        /// order.
        /// </summary>
        public enum AuthType
        {
            None,
            Password,
            MD5ChallengeResponse,
            NTLM,
            HTTPMD5DIGEST
        }

        public string EmailAccountDescription
        {
            get { return this.GetStringValue("EmailAccountDescription"); }
            set { this.SetStringValue("EmailAccountDescription", value); }
        }

        public string EmailAccountName
        {
            get { return this.GetStringValue("EmailAccountName"); }
            set { this.SetStringValue("EmailAccountName", value); }
        }

        /// <summary>
        /// Any stored string other than the two type tokens makes the getter throw FormatException.
        /// Code that reads this property, such as the IMAP prefix setter, fails the same way.
        /// </summary>
        public AccountType EmailAccountType
        {
            get
            {
                switch (this.GetStringValue("EmailAccountType"))
                {
                    case "EmailTypeIMAP": return AccountType.IMAP;
                    case "EmailTypePOP": return AccountType.POP;
                    default:
                        throw new FormatException("EmailAccountType contains an invalid value.");
                }
            }
            set
            {
                switch (value)
                {
                    case AccountType.IMAP: this.SetStringValue("EmailAccountType", "EmailTypeIMAP");
                        break;
                    // Switching to POP deletes the IMAP path prefix, because that key is accepted
                    // only for IMAP accounts.
                    case AccountType.POP:
                        this.SetStringValue("EmailAccountType", "EmailTypePOP");
                        this.RemoveValue("IncomingMailServerIMAPPathPrefix");
                        break;
                }
            }
        }

        public string EmailAddress
        {
            get { return this.GetStringValue("EmailAddress"); }
            set { this.SetStringValue("EmailAddress", value); }
        }

        /// <summary>
        /// The getter maps each token back to its enum member. For example, "EmailAuthCRAMMD5"
        /// reads as MD5ChallengeResponse, and an unknown token throws FormatException.
        /// </summary>
        public AuthType IncomingMailServerAuthentication
        {
            get
            {
                switch (this.GetStringValue("IncomingMailServerAuthentication"))
                {
                    case "EmailAuthNone": return AuthType.None;
                    case "EmailAuthPassword": return AuthType.Password;
                    case "EmailAuthCRAMMD5": return AuthType.MD5ChallengeResponse;
                    case "EmailAuthNTLM": return AuthType.NTLM;
                    case "EmailAuthHTTPMD5": return AuthType.HTTPMD5DIGEST;
                    default:
                        throw new FormatException("IncomingMailServerAuthentication contains an invalid value.");
                }
            }
            // The switch has no default case, so an undeclared enum value leaves the stored token
            // unchanged.
            set
            {
                switch (value)
                {
                    case AuthType.None: this.SetStringValue("IncomingMailServerAuthentication", "EmailAuthNone");
                        break;
                    case AuthType.Password: this.SetStringValue("IncomingMailServerAuthentication", "EmailAuthPassword");
                        break;
                    case AuthType.MD5ChallengeResponse: this.SetStringValue("IncomingMailServerAuthentication", "EmailAuthCRAMMD5");
                        break;
                    case AuthType.NTLM: this.SetStringValue("IncomingMailServerAuthentication", "EmailAuthNTLM");
                        break;
                    case AuthType.HTTPMD5DIGEST: this.SetStringValue("IncomingMailServerAuthentication", "EmailAuthHTTPMD5");
                        break;
                }
            }
        }
        public string IncomingMailServerHostName
        {
            get { return this.GetStringValue("IncomingMailServerHostName"); }
            set { this.SetStringValue("IncomingMailServerHostName", value); }
        }

        /// <summary>
        /// The setter reads EmailAccountType first. EmailAccountType must already be set to IMAP,
        /// or this throws KeyNotValidInCurrentState, or FormatException if the type is missing or
        /// unrecognised.
        /// </summary>
        public string IncomingMailServerIMAPPathPrefix
        {
            get { return this.GetStringValue("IncomingMailServerIMAPPathPrefix"); }
            set
            {
                if (this.EmailAccountType != AccountType.IMAP)
                    throw new KeyNotValidInCurrentState("IncomingMailServerIMAPPathPrefix can only be set for email accounts of IMAP type.");

                this.SetStringValue("IncomingMailServerIMAPPathPrefix", value);
            }
        }

        /// <summary>
        /// The port is kept as text under a "real" key. The getter parses that text with
        /// Convert.ToInt32 and then narrows it to ushort. For example, a stored "993" reads back as
        /// 993.
        /// </summary>
        public ushort IncomingMailServerPortNumber
        {
            get
            {
                int i1 = Convert.ToInt32(this.GetCustomValue("IncomingMailServerPortNumber"));
                if (i1 < 1 || i1 > 65535)
                    throw new FormatException("Port number must be between 1 and 65535 inclusive.");
                else
                    return Convert.ToUInt16(i1);
            }
            // The value is stored as its decimal string, so 587 is written as "587".
            set
            {
                if (value < 0 || value > 65536)
                    throw new ArgumentOutOfRangeException("Port number must be between 1 and 65535 inclusive.");
                else
                    this.SetCustomValue("IncomingMailServerPortNumber", "real", Convert.ToString(value));
            }
        }

        public bool IncomingMailServerUseSSL
        {
            get { return this.GetBoolValue("IncomingMailServerUseSSL"); }
            set { this.SetBoolValue("IncomingMailServerUseSSL", value); }
        }

        public string IncomingMailServerUsername
        {
            get { return this.GetStringValue("IncomingMailServerUsername"); }
            set { this.SetStringValue("IncomingMailServerUsername", value); }
        }

        public string IncomingPassword
        {
            get { return this.GetStringValue("IncomingPassword"); }
            set { this.SetStringValue("IncomingPassword", value); }
        }

        /// <summary>
        /// Uses the same token table as IncomingMailServerAuthentication, applied to the outgoing
        /// key.
        /// </summary>
        public AuthType OutgoingMailServerAuthentication
        {
            get
            {
                switch (this.GetStringValue("OutgoingMailServerAuthentication"))
                {
                    case "EmailAuthNone": return AuthType.None;
                    case "EmailAuthPassword": return AuthType.Password;
                    case "EmailAuthCRAMMD5": return AuthType.MD5ChallengeResponse;
                    case "EmailAuthNTLM": return AuthType.NTLM;
                    case "EmailAuthHTTPMD5": return AuthType.HTTPMD5DIGEST;
                    default:
                        throw new FormatException("OutgoingMailServerAuthentication contains an invalid value.");
                }
            }
            set
            {
                switch (value)
                {
                    case AuthType.None: this.SetStringValue("OutgoingMailServerAuthentication", "EmailAuthNone");
                        break;
                    case AuthType.Password: this.SetStringValue("OutgoingMailServerAuthentication", "EmailAuthPassword");
                        break;
                    case AuthType.MD5ChallengeResponse: this.SetStringValue("OutgoingMailServerAuthentication", "EmailAuthCRAMMD5");
                        break;
                    case AuthType.NTLM: this.SetStringValue("OutgoingMailServerAuthentication", "EmailAuthNTLM");
                        break;
                    case AuthType.HTTPMD5DIGEST: this.SetStringValue("OutgoingMailServerAuthentication", "EmailAuthHTTPMD5");
                        break;
                }
            }
        }
        public string OutgoingMailServerHostName
        {
            get { return this.GetStringValue("OutgoingMailServerHostName"); }
            set { this.SetStringValue("OutgoingMailServerHostName", value); }
        }

        /// <summary>
        /// Mirrors IncomingMailServerPortNumber: text stored under a "real" key, parsed back to an
        /// integer on read.
        /// </summary>
        public ushort OutgoingMailServerPortNumber
        {
            get
            {
                int i1 = Convert.ToInt32(this.GetCustomValue("OutgoingMailServerPortNumber"));
                if (i1 < 1 || i1 > 65535)
                    throw new FormatException("Port number must be between 1 and 65535 inclusive.");
                else
                    return Convert.ToUInt16(i1);
            }
            set
            {
                if (value < 0 || value > 65536)
                    throw new ArgumentOutOfRangeException("Port number must be between 1 and 65535 inclusive.");
                else
                    this.SetCustomValue("OutgoingMailServerPortNumber", "real", Convert.ToString(value));
            }
        }

        public bool OutgoingMailServerUseSSL
        {
            get { return this.GetBoolValue("OutgoingMailServerUseSSL"); }
            set { this.SetBoolValue("OutgoingMailServerUseSSL", value); }
        }

        public string OutgoingMailServerUsername
        {
            get { return this.GetStringValue("OutgoingMailServerUsername"); }
            set { this.SetStringValue("OutgoingMailServerUsername", value); }
        }

        /// <summary>
        /// Writing is refused while OutgoingPasswordSameAsIncomingPassword is true, so that flag
        /// must be cleared before an outgoing password can be stored.
        /// </summary>
        public string OutgoingPassword
        {
            get { return this.GetStringValue("OutgoingPassword"); }
            set
            {
                if (this.GetBoolValue("OutgoingPasswordSameAsIncomingPassword"))
                    throw new KeyNotValidInCurrentState("OutgoingPassword is not available when OutgoingPasswordSameAsIncomingPassword is enabled");
                else
                    this.SetStringValue("OutgoingPassword", value);
            }
        }

        /// <summary>
        /// Setting true deletes any stored OutgoingPassword before the flag is written. Setting
        /// false only clears the flag and does not restore a deleted password.
        /// </summary>
        public bool OutgoingPasswordSameAsIncomingPassword
        {
            get { return this.GetBoolValue("OutgoingPasswordSameAsIncomingPassword"); }
            set
            {
                if (value)
                    this.RemoveValue("OutgoingPassword");

                this.SetBoolValue("OutgoingPasswordSameAsIncomingPassword", value);
            }
        }
    }
}
