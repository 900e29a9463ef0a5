// The service's data contracts (MasterEditor.Web.Services.Android), written from its contracts in 045.
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using MasterPolicyEditorLib;

[assembly: ContractNamespace("http://schemas.datacontract.org/2004/07/MasterEditor.Web.Services.Android", ClrNamespace = "MasterEditor.AndroidPasscodeService")]

namespace MasterEditor.AndroidPasscodeService
{
    [DataContract(Name = "BasicPayload", Namespace = "http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
    public class BasicPayload : WifiService.BasicPayload
    {
    }

    [DataContract]
    public class AndroidPasscodePayload : BasicPayload
    {
        [DataMember] public MPEEnum<AndroidPasswordQuality> MinPswdQuality { get; set; }
        [DataMember] public MPEInt MinLength { get; set; }
        [DataMember] public MPEInt MaxInactivity { get; set; }
        [DataMember] public MPEInt MaxFailedAttempts { get; set; }
        [DataMember] public MPEInt MaxPINAgeInSeconds { get; set; }
        [DataMember] public MPEInt PINHistory { get; set; }
        [DataMember] public MPEInt MinPswdLetters { get; set; }
        [DataMember] public MPEInt MinPswdNums { get; set; }
        [DataMember] public MPEInt MinPswdSymbols { get; set; }
        [DataMember] public MPEInt MinPswdNonLetters { get; set; }
        [DataMember] public MPEInt MinPswdUpperChars { get; set; }
        [DataMember] public MPEInt MinPswdLowerChars { get; set; }

        public enum AndroidPasswordQuality { UNSPECIFIED, SOMETHING, NUMERIC, ALPHABETIC, ALPHANUMERIC, COMPLEX }
    }
}
