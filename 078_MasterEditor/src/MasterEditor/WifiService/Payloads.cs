// The service's data contracts (MasterEditor.Web), written from its contracts in 045.
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using MasterPolicyEditorLib;

[assembly: ContractNamespace("http://schemas.datacontract.org/2004/07/MasterEditor.Web", ClrNamespace = "MasterEditor.WifiService")]

namespace MasterEditor.WifiService
{
    /// <summary>
    /// The members every payload contract of the services starts with (045's BasicPayload). The
    /// BasicPayload of each service reference written here derives from this one, so the editor
    /// can read any of their payloads as a Wi-Fi BasicPayload.
    /// </summary>
    [DataContract(Name = "BasicPayload", Namespace = "http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
    public class BasicPayload
    {
        [DataMember] public string PayloadDescription { get; set; }
        [DataMember] public string PayloadDisplayName { get; set; }
        [DataMember] public string PayloadIdentifier { get; set; }
        [DataMember] public string PayloadOrganization { get; set; }
        [DataMember] public string PayloadType { get; set; }
        [DataMember] public string PayloadUUID { get; set; }
        [DataMember] public int PayloadVersion { get; set; }
    }

    [DataContract]
    public class WifiPayload : BasicPayload
    {
        [DataMember] public EAPClientConfiguration EAPClientConfig { get; set; }
        [DataMember] public MPEEnum<Encryption> EncryptionType { get; set; }
        [DataMember] public MPEBool HiddenNetwork { get; set; }
        [DataMember] public MPEString Password { get; set; }
        [DataMember] public MPEString SSID { get; set; }
        [DataMember] public MPEString PayloadCertificateUUID { get; set; }

        public enum Encryption { None, WEP, WPA_WPA2, Any_Personal, WEP_Enterprise, WPA_WPA2_Enterprise, Any_Enterprise }

        public class EAPClientConfiguration
        {
            public enum AcceptedTypes { EAPFAST = 43, EAPSIM = 18, LEAP = 17, PEAP = 25, TLS = 13, TTLS = 21 }

            public enum InnerIdentities { PAP, CHAP, MSCHAP, MSCHAPv2 }

            public MPEBool SupportedEAPTypes { get; set; }
            public MPEBool EAPFAST { get; set; }
            public MPEBool EAPSIM { get; set; }
            public MPEEnum<InnerIdentities> InnerIdentity { get; set; }
            public MPEBool LEAP { get; set; }
            public MPEString OuterIdentity { get; set; }
            public MPEString Password { get; set; }
            public MPEBool PEAP { get; set; }
            public MPEBool ProvisionProtectedAccessCredential { get; set; }
            public MPEBool ProvisionProtectedAccessCredentialAnonymously { get; set; }
            public MPEBool RequestPasswordDuringConnection { get; set; }
            public ObservableCollection<string> TrustedCertificates { get; set; }
            public MPEBool AllowTrustExceptions { get; set; }
            public ObservableCollection<MPEString> TrustedServerCertificateNames { get; set; }
            public MPEBool TLS { get; set; }
            public MPEBool TTLS { get; set; }
            public MPEBool UseProtectedAccessCredential { get; set; }
            public MPEString UserName { get; set; }
        }
    }
}
