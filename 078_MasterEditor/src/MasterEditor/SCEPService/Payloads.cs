// The service's data contracts (MasterEditor.Web), written from its contracts in 045.
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using MasterPolicyEditorLib;

[assembly: ContractNamespace("http://schemas.datacontract.org/2004/07/MasterEditor.Web", ClrNamespace = "MasterEditor.SCEPService")]

namespace MasterEditor.SCEPService
{
    [DataContract(Name = "BasicPayload", Namespace = "http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
    public class BasicPayload : WifiService.BasicPayload
    {
    }

    [DataContract]
    public class SCEPPayload : BasicPayload
    {
        [DataMember] public SCEPSettingsPayload PayloadContent { get; set; }

        public class SCEPSettingsPayload
        {
            public enum KeySizes { B1024, B2048 }

            public enum KeyUsages { None, Signing, Encryption, Both }

            public class SubjectAltName
            {
                public enum SubjectAltNameTypes { None, RFC_822, DNS, URI }

                public MPEString DNSName { get; set; }
                public MPEString NTPrincipalName { get; set; }
                public MPEString RFC822Name { get; set; }
                public MPEString UniformResourceIdentifier { get; set; }
            }

            public MPEString CAFingerprint { get; set; }
            public MPEString Challenge { get; set; }
            public MPEEnum<KeySizes> KeySize { get; set; }
            public MPEString KeyType { get; set; }
            public MPEEnum<KeyUsages> KeyUsage { get; set; }
            public MPEString Name { get; set; }
            public MPEString Subject { get; set; }
            public SubjectAltName SubjAltName { get; set; }
            public MPEString URL { get; set; }
            public MPEEnum<SubjectAltName.SubjectAltNameTypes> AltNameType { get; set; }
        }
    }
}
