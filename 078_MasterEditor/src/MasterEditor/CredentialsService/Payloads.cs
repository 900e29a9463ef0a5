// The service's data contracts (MasterEditor.Web), written from its contracts in 045.
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using MasterPolicyEditorLib;

[assembly: ContractNamespace("http://schemas.datacontract.org/2004/07/MasterEditor.Web", ClrNamespace = "MasterEditor.CredentialsService")]

namespace MasterEditor.CredentialsService
{
    [DataContract(Name = "BasicPayload", Namespace = "http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
    public class BasicPayload : WifiService.BasicPayload
    {
    }

    [DataContract]
    public class CredentialsPayload : BasicPayload
    {
        [DataMember] public byte[] Certificate { get; set; }
        [DataMember] public MPEString Password { get; set; }
    }

    [DataContract]
    public class CertificateDetails
    {
        [DataMember] public string FriendlyName { get; set; }
        [DataMember] public bool HasPrivateKey { get; set; }
        [DataMember] public string IssuerName { get; set; }
        [DataMember] public DateTime NotAfter { get; set; }
        [DataMember] public DateTime NotBefore { get; set; }
        [DataMember] public string PublicKey { get; set; }
        [DataMember] public string SerialNumber { get; set; }
        [DataMember] public string SignatureAlgorithm { get; set; }
        [DataMember] public string SubjectName { get; set; }
        [DataMember] public string Thumbprint { get; set; }
        [DataMember] public int Version { get; set; }
    }
}
