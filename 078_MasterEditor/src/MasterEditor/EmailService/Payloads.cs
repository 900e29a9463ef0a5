// The service's data contracts (MasterEditor.Web), written from its contracts in 045.
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using MasterPolicyEditorLib;

[assembly: ContractNamespace("http://schemas.datacontract.org/2004/07/MasterEditor.Web", ClrNamespace = "MasterEditor.EmailService")]

namespace MasterEditor.EmailService
{
    [DataContract(Name = "BasicPayload", Namespace = "http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
    public class BasicPayload : WifiService.BasicPayload
    {
    }

    [DataContract]
    public class EmailPayload : BasicPayload
    {
        [DataMember] public MPEString EmailAccountName { get; set; }
        [DataMember] public MPEEnum<AccountType> EmailAccountType { get; set; }
        [DataMember] public MPEString EmailAddress { get; set; }
        [DataMember] public MPEEnum<AuthType> IncomingMailServerAuthentication { get; set; }
        [DataMember] public MPEString IncomingMailServerHostName { get; set; }
        [DataMember] public MPEString IncomingMailServerIMAPPathPrefix { get; set; }
        [DataMember] public MPEInt IncomingMailServerPortNumber { get; set; }
        [DataMember] public MPEString IncomingMailServerUsername { get; set; }
        [DataMember] public MPEBool IncomingMailServerUseSSL { get; set; }
        [DataMember] public MPEString IncomingPassword { get; set; }
        [DataMember] public MPEEnum<AuthType> OutgoingMailServerAuthentication { get; set; }
        [DataMember] public MPEString OutgoingMailServerHostName { get; set; }
        [DataMember] public MPEInt OutgoingMailServerPortNumber { get; set; }
        [DataMember] public MPEString OutgoingMailServerUsername { get; set; }
        [DataMember] public MPEBool OutgoingMailServerUseSSL { get; set; }
        [DataMember] public MPEString OutgoingPassword { get; set; }
        [DataMember] public MPEBool OutgoingPasswordSameAsIncomingPassword { get; set; }

        public enum AccountType { IMAP, POP }

        public enum AuthType { None, Password, MD5ChallengeResponse, NTLM, HTTPMD5DIGEST }
    }
}
