/*
 * Describes a CardDAV account payload as a data contract. The constructor stamps its payload type,
 * and the members carry the account's description, server host, port, principal URL, credentials
 * and SSL switch. Because DataContractSerializer skips constructors, a deserialized instance keeps
 * the PayloadType that was stored in the stream.
 */
using System.Web;
using System.Runtime.Serialization;
using MasterPolicyEditorLib;

namespace MasterEditor.Web
{
    [DataContract]
    public class CardDAVPayload : BasicPayload
    {
        public const string PAYLOAD_TYPE = "com.apple.carddav.account";
        public CardDAVPayload()
        {
            PayloadType = PAYLOAD_TYPE;
        }

        [DataMember]
        public MPEString CardDAVAccountDescription { get; set; }
        [DataMember]
        public MPEString CardDAVHostName { get; set; }
        [DataMember]
        public MPEString CardDAVPassword { get; set; }
        [DataMember]
        public MPEInt CardDAVPort { get; set; }
        [DataMember]
        public MPEString CardDAVPrincipalURL { get; set; }
        [DataMember]
        public MPEString CardDAVUsername { get; set; }
        [DataMember]
        public MPEBool CardDAVUseSSL { get; set; }  

        /// <summary>
        /// Account description.
        /// </summary>
        [DataMember]
        public MPEString AccountDescription {
            get;
            set;
        }

        /// <summary>
        /// Server hostname
        /// </summary>
        [DataMember]
        public MPEString AccountHostName {
            get;
            set;
        }

        /// <summary>
        /// CardDAV password.
        /// </summary>
        [DataMember]
        public MPEString AccountPassword {
            get;
            set;
        }

        /// <summary>
        /// CardDAV username
        /// </summary>
        [DataMember]
        public MPEString AccountUserName {
            get;
            set;
        }

        /// <summary>
        /// Use SSL?
        /// </summary>
        [DataMember]
        public MPEBool UseSSL {
            get;
            set;
        }
    }
}
