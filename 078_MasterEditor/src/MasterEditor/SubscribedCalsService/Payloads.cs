// The service's data contracts (MasterEditor.Web), written from its contracts in 045.
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using MasterPolicyEditorLib;

[assembly: ContractNamespace("http://schemas.datacontract.org/2004/07/MasterEditor.Web", ClrNamespace = "MasterEditor.SubscribedCalsService")]

namespace MasterEditor.SubscribedCalsService
{
    [DataContract]
    public class SubscribedCalsPayload : BasicPayload
    {
        [DataMember] public MPEString SubCalAccountDescription { get; set; }
        [DataMember] public MPEString SubCalAccountHostName { get; set; }
        [DataMember] public MPEString SubCalAccountPassword { get; set; }
        [DataMember] public MPEString SubCalAccountUsername { get; set; }
        [DataMember] public MPEBool SubCalAccountUseSSL { get; set; }
    }
}
