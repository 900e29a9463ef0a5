using System.Runtime.Serialization;

namespace MasterEditor
{
    /// <summary>
    /// The members every payload contract of the services starts with (045's BasicPayload). The
    /// BasicPayload class of each service reference derives from it and adds nothing, so the wire
    /// form is the service's.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
    public class PayloadHeader
    {
        [DataMember] public string PayloadDescription { get; set; }
        [DataMember] public string PayloadDisplayName { get; set; }
        [DataMember] public string PayloadIdentifier { get; set; }
        [DataMember] public string PayloadOrganization { get; set; }
        [DataMember] public string PayloadType { get; set; }
        [DataMember] public string PayloadUUID { get; set; }
        [DataMember] public int PayloadVersion { get; set; }
    }
}
