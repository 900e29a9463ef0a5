/*
 * Defines the iOS email account payload exchanged through the email service. The constructor tags
 * each new instance with the Apple managed-mail payload type, and DataContractSerializer writes
 * and reads each DataMember property, wrapped in the MPE value types. Incoming and outgoing
 * servers have parallel host, port, username, password, SSL and authentication members.
 * OutgoingPasswordSameAsIncomingPassword is a separate flag, and nothing in this class copies the
 * incoming password across. Account and authentication types are enums numbered implicitly from
 * zero.
 */
using MasterPolicyEditorLib;
using System.Runtime.Serialization;

namespace MasterEditor.Web
{
    /// <summary>
    ///  Class used to represent an Email Payload that conforms
    ///  to the IMEEmailService interface.
    /// </summary>
    [DataContract]
    public class EmailPayload : BasicPayload
    {
        /// <summary>
        /// Apple's payload type identifier for a managed mail account, which the constructor copies
        /// into PayloadType. Being a public const, its text is baked into any assembly compiled
        /// against it.
        /// </summary>
        public const string PAYLOAD_TYPE = "com.apple.mail.managed";

        /// <summary>
        ///  Constructor used to instantiate a new Email Payload class.
        /// </summary>
        public EmailPayload()
        {
            // Runs only when code constructs the payload. DataContractSerializer builds received
            // instances without calling constructors, so a payload arriving in UpdatePayload gets
            // PayloadType from deserialization alone.
            PayloadType = PAYLOAD_TYPE;
        }

        /// <summary>
        ///  The full name of the email account.
        /// </summary>
        [DataMember]
        public MPEString EmailAccountName { get; set; }
        
        /// <summary>
        ///  The type of email account that it is.
        /// </summary>
        [DataMember]
        public MPEEnum<AccountType> EmailAccountType { get; set; }
        
        /// <summary>
        ///  The email address of the account.
        /// </summary>
        [DataMember]
        public MPEString EmailAddress { get; set; }
        
        /// <summary>
        ///  The type of authentication used for the incoming mail server.
        /// </summary>
        [DataMember]
        public MPEEnum<AuthType> IncomingMailServerAuthentication { get; set; }
        
        /// <summary>
        ///  The host name for the incoming mail server.
        /// </summary>
        [DataMember]
        public MPEString IncomingMailServerHostName { get; set; }
        
        /// <summary>
        ///  The path prefix for the mail server in IMAP.
        /// </summary>
        [DataMember]
        public MPEString IncomingMailServerIMAPPathPrefix { get; set; }
        
        /// <summary>
        ///  The port number that the incoming mail server uses.
        /// </summary>
        [DataMember]
        public MPEInt IncomingMailServerPortNumber { get; set; }
        
        /// <summary>
        ///  The username to use for incoming mail server authentication.
        /// </summary>
        [DataMember]
        public MPEString IncomingMailServerUsername { get; set; }
                
        /// <summary>
        /// Whether or not to use SSL when connecting to the incoming mail server.
        /// </summary>
        [DataMember]
        public MPEBool IncomingMailServerUseSSL { get; set; }
        
        /// <summary>
        ///  The password to use for incoming mail server authentication.
        /// </summary>
        [DataMember]
        public MPEString IncomingPassword { get; set; }
        
        /// <summary>
        ///  The type of authentication used for the outgoing mail server.
        /// </summary>
        [DataMember]
        public MPEEnum<AuthType> OutgoingMailServerAuthentication { get; set; }
        
        /// <summary>
        ///  The host name for the outgoing mail server.
        /// </summary>
        [DataMember]
        public MPEString OutgoingMailServerHostName { get; set; }
        
        /// <summary>
        ///  The port number that the outgoing mail server uses.
        /// </summary>
        [DataMember]
        public MPEInt OutgoingMailServerPortNumber { get; set; }
        
        /// <summary>
        ///  The username to use for outgoing mail server authentication.
        /// </summary>
        [DataMember] 
        public MPEString OutgoingMailServerUsername { get; set; }
        
        /// <summary>
        /// Whether or not to use SSL when connecting to the outgoing mail server.
        /// </summary>
        [DataMember]
        public MPEBool OutgoingMailServerUseSSL { get; set; }
        
        /// <summary>
        ///  The password to use for outgoing mail server authentication.
        /// </summary>
        [DataMember]
        public MPEString OutgoingPassword { get; set; }

        /// <summary>
        ///  Whether or not to use the incoming password for the outgoing password.
        /// </summary>
        [DataMember]
        public MPEBool OutgoingPasswordSameAsIncomingPassword { get; set; }

        // THESE ENUM VALUES MATCH THE APPLE POLICY LIST - DO NOT CHANGE THE ORDER
        public enum AccountType
        {
            /// <summary>
            /// Implicit numbering gives IMAP = 0 and POP = 1, and default(AccountType) is therefore
            /// IMAP.
            /// </summary>
            IMAP, POP
        }

        /// <summary>
        /// Shared by IncomingMailServerAuthentication and OutgoingMailServerAuthentication, so
        /// adding or moving a member changes the integer behind existing names for both servers at
        /// once.
        /// </summary>
        public enum AuthType
        {
            /// <summary>
            /// None = 0, Password = 1, MD5ChallengeResponse = 2, NTLM = 3 and HTTPMD5DIGEST = 4.
            /// Inserting a member before NTLM, for example, would move NTLM to 4 and make an
            /// existing 3 mean the new member.
            /// </summary>
            None, Password, MD5ChallengeResponse, NTLM, HTTPMD5DIGEST
        }
    }
}
