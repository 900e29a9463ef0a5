// The service's data contracts (MasterEditor.Web), written from its contracts in 045.
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using MasterPolicyEditorLib;

[assembly: ContractNamespace("http://schemas.datacontract.org/2004/07/MasterEditor.Web", ClrNamespace = "MasterEditor.CalDAVService")]

namespace MasterEditor.CalDAVService
{
    [DataContract(Name = "BasicPayload", Namespace = "http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
    public class BasicPayload : WifiService.BasicPayload
    {
    }

    [DataContract]
    public class CalDAVPayload : BasicPayload
    {
        [DataMember] public MPEString CalDAVAccountDescription { get; set; }
        [DataMember] public MPEString CalDAVHostName { get; set; }
        [DataMember] public MPEString CalDAVPassword { get; set; }
        [DataMember] public MPEInt CalDAVPort { get; set; }
        [DataMember] public MPEString CalDAVPrincipalURL { get; set; }
        [DataMember] public MPEString CalDAVUsername { get; set; }
        [DataMember] public MPEBool CalDAVUseSSL { get; set; }
    }
}
