/*
 * Describes a managed access point payload as a data contract. It carries the access point name,
 * the user name, the password and a proxy URL and port, each in an MPE wrapper. The constructor
 * copies PAYLOAD_TYPE into PayloadType.
 */
using System.Runtime.Serialization;
using MasterPolicyEditorLib;


namespace MasterEditor.Web {
    /// <summary>
    /// Advanced features.
    /// </summary>
    [DataContract]
    public class AdvancedPayload: BasicPayload
    {
        /// <summary>
        /// This is an instance field, not a const like the other payload types. Its initializer
        /// runs before the constructor body, which reads it.
        /// </summary>
        protected string PAYLOAD_TYPE = "com.apple.apn.managed";

        public AdvancedPayload()   : base() {
            this.PayloadType = PAYLOAD_TYPE;
        }

        [DataMember]
        public MPEString AccessPointName {
            get;
            set;
        }

        [DataMember]
        public MPEString AccessPointPassword {
            get;
            set;
        }
        [DataMember]
        public MPEString AccessPointUserName {
            get;
            set;
        }
        [DataMember]
        public MPEInt ProxyServerPort {
            get;
            set;
        }
        [DataMember]
        public MPEString ProxyServerURL {
            get;
            set;
        }


    }
}
