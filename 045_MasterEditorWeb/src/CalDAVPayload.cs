/*
 * Describes a CalDAV account payload as a data contract. The constructor stamps its payload type,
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
    public class CalDAVPayload : BasicPayload
    {
        public const string PAYLOAD_TYPE = "com.apple.caldav.account";
        public CalDAVPayload()
        {
            PayloadType = PAYLOAD_TYPE;
        }

        [DataMember]
        public MPEString CalDAVAccountDescription { get; set; }
        [DataMember]
        public MPEString CalDAVHostName { get; set; }
        [DataMember]
        public MPEString CalDAVPassword { get; set; }
        [DataMember]
        public MPEInt CalDAVPort { get; set; }
        [DataMember]
        public MPEString CalDAVPrincipalURL { get; set; }
        [DataMember]
        public MPEString CalDAVUsername { get; set; }
        [DataMember]
        public MPEBool CalDAVUseSSL { get; set; }  
    }
}
