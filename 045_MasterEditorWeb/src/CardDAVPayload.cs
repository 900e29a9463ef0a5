using System.Runtime.Serialization;
using MasterPolicyEditorLib;


namespace MasterEditor.Web {
    /// <summary>
    /// CardDAV payload.
    /// </summary>
    [DataContract]
    public class CardDAVPayload : BasicPayload {

        public const string PAYLOAD_TYPE = "com.apple.carddav.account";

        public CardDAVPayload(): base()   {
            this.PayloadType = CardDAVPayload.PAYLOAD_TYPE;
        }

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
