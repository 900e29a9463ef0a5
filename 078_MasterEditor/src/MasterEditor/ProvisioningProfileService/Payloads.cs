// The service's data contracts (MasterEditor.Web), written from its contracts in 045.
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using MasterPolicyEditorLib;

[assembly: ContractNamespace("http://schemas.datacontract.org/2004/07/MasterEditor.Web", ClrNamespace = "MasterEditor.ProvisioningProfileService")]

namespace MasterEditor.ProvisioningProfileService
{
    [DataContract(Name = "BasicPayload", Namespace = "http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
    public class BasicPayload : WifiService.BasicPayload
    {
    }

    [DataContract]
    public class ProvisioningProfilePayload : BasicPayload
    {
        [DataMember] public byte[] FileContents { get; set; }
        [DataMember] public string ExpirationDate { get; set; }
        [DataMember] public string CreationDate { get; set; }
        [DataMember] public string ApplicationId { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string ProfileUUID { get; set; }
        [DataMember] public string Version { get; set; }
        [DataMember] public ObservableCollection<MPEString> ProvisionedDevices { get; set; }
        [DataMember] public int TimeToLive { get; set; }
    }
}
