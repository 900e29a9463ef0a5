// The service's data contracts (MasterEditor.Web), written from its contracts in 045.
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using MasterPolicyEditorLib;

[assembly: ContractNamespace("http://schemas.datacontract.org/2004/07/MasterEditor.Web", ClrNamespace = "MasterEditor.EASService")]

namespace MasterEditor.EASService
{
    [DataContract(Name = "BasicPayload", Namespace = "http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
    public class BasicPayload : WifiService.BasicPayload
    {
    }

    [DataContract]
    public class EASPayload : BasicPayload
    {
        [DataMember] public MPEString CertificateName { get; set; }
        [DataMember] public MPEString CertificatePassword { get; set; }
        [DataMember] public byte[] CertificateRawData { get; set; }
        [DataMember] public MPEString EmailAddress { get; set; }
        [DataMember] public MPEString Host { get; set; }
        [DataMember] public MPEEnum<SyncDays> MailNumberOfPastDaysToSync { get; set; }
        [DataMember] public MPEString Password { get; set; }
        [DataMember] public MPEBool SSL { get; set; }
        [DataMember] public MPEString UserName { get; set; }
        [DataMember] public MPEBool IncCredentialPassphrase { get; set; }
        [DataMember] public MPEBool ActiveSyncAccount { get; set; }
        [DataMember] public MPEString ActiveSyncHost { get; set; }
        [DataMember] public MPEString ActiveSyncPassword { get; set; }
        [DataMember] public MPEString ActiveSyncUsername { get; set; }
        [DataMember] public MPEString DisplayName { get; set; }
        [DataMember] public MPEInt EmailDaysToSync { get; set; }
        [DataMember] public MPEBool EmailMemoryUI { get; set; }
        [DataMember] public MPEBool EmailSelectTheseEmails { get; set; }
        [DataMember] public MPEBool Enable3rdPartyAppSync { get; set; }
        [DataMember] public MPEString EASAccountDescription { get; set; }
        [DataMember] public MPEString EmailAccountType { get; set; }
        [DataMember] public MPEString EmailAccountDescription { get; set; }
        [DataMember] public MPEBool EnableEmail { get; set; }
        [DataMember] public MPEString SMIMECertificateUUID { get; set; }
        [DataMember] public MPEBool SMIMEUserOverrideable { get; set; }
        [DataMember] public MPEBool EnableSMIMI { get; set; }
        [DataMember] public MPEBool SMIMEEnablePerMessageSwitch { get; set; }
        [DataMember] public MPEBool SMIMEEnableEncryptionByDefault { get; set; }
        [DataMember] public MPEBool SMIMEEnableCertificateSignatureByDefault { get; set; }
        [DataMember] public MPEString SMIMESigningCertificateUUID { get; set; }
        [DataMember] public MPEString SMIMEEncryptionCertificateUUID { get; set; }

        public enum SyncDays { Unlimited, OneDay, ThreeDays, OneWeek, TwoWeeks, OneMonth }
    }
}
