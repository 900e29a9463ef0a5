/*
 * Carries a security payload: the certificate as raw bytes, which DataContractSerializer writes as
 * base64, and its password in an MPEString. The constructor stamps the payload type.
 */
using System.Runtime.Serialization;
using MasterPolicyEditorLib;


namespace MasterEditor.Web {
    /// <summary>
    /// Credentials payload.
    /// </summary>
    [DataContract]
    public class CredentialsPayload : BasicPayload {

        public const string PAYLOAD_TYPE = "com.apple.security";

        public CredentialsPayload()   : base()   {
            this.PayloadType = CredentialsPayload.PAYLOAD_TYPE;
        }

        [DataMember]
        public byte[] Certificate {
            get;
            set;
        }
       
        [DataMember]
        public MPEString Password {
            get;
            set;
        }
    }
}
