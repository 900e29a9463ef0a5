/*
 * Describes a subscribed calendar account payload as a data contract. It holds the description,
 * host name, user name, password and an SSL switch, each in an MPE wrapper.
 */
using System.Runtime.Serialization;
using MasterPolicyEditorLib;


namespace MasterEditor.Web {
    [DataContract]
    public class SubscribedCalsPayload : BasicPayload {
        public const string PAYLOAD_TYPE = "com.apple.subscribedcalendar.account";

        /// <summary>
        /// There is no explicit base() call, but C# still runs BasicPayload's parameterless
        /// constructor before this body stamps the payload type.
        /// </summary>
        public SubscribedCalsPayload() {
            this.PayloadType = SubscribedCalsPayload.PAYLOAD_TYPE;
        }

        [DataMember]
        public MPEString SubCalAccountDescription {
            get;
            set;
        }

        [DataMember]
        public MPEString SubCalAccountHostName {
            get;
            set;
        }

        [DataMember]
        public MPEString SubCalAccountPassword {
            get;
            set;
        }

        [DataMember]
        public MPEString SubCalAccountUsername {
            get;
            set;
        }

        [DataMember]
        public MPEBool SubCalAccountUseSSL {
            get;
            set;
        }

    }
}
