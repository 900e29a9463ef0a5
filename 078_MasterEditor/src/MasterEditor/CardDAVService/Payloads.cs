// The service's data contracts (MasterEditor.Web), written from its contracts in 045.
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using MasterPolicyEditorLib;

[assembly: ContractNamespace("http://schemas.datacontract.org/2004/07/MasterEditor.Web", ClrNamespace = "MasterEditor.CardDAVService")]

namespace MasterEditor.CardDAVService
{
    [DataContract(Name = "BasicPayload", Namespace = "http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
    public class BasicPayload : WifiService.BasicPayload
    {
    }

    [DataContract]
    public class CardDAVPayload : BasicPayload
    {
        [DataMember] public MPEString CardDAVAccountDescription { get; set; }
        [DataMember] public MPEString CardDAVHostName { get; set; }
        [DataMember] public MPEString CardDAVPassword { get; set; }
        [DataMember] public MPEInt CardDAVPort { get; set; }
        [DataMember] public MPEString CardDAVPrincipalURL { get; set; }
        [DataMember] public MPEString CardDAVUsername { get; set; }
        [DataMember] public MPEBool CardDAVUseSSL { get; set; }
        [DataMember] public MPEString AccountDescription { get; set; }
        [DataMember] public MPEString AccountHostName { get; set; }
        [DataMember] public MPEString AccountPassword { get; set; }
        [DataMember] public MPEString AccountUserName { get; set; }
        [DataMember] public MPEBool UseSSL { get; set; }
    }
}
