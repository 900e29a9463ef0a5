// The service's data contracts (MasterEditor.Web), written from its contracts in 045.
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using MasterPolicyEditorLib;

[assembly: ContractNamespace("http://schemas.datacontract.org/2004/07/MasterEditor.Web", ClrNamespace = "MasterEditor.PasscodeService")]

namespace MasterEditor.PasscodeService
{
    [DataContract(Name = "BasicPayload", Namespace = "http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
    public class BasicPayload : WifiService.BasicPayload
    {
    }

    [DataContract]
    public class PasscodePayload : BasicPayload
    {
        [DataMember] public MPEBool AllowSimple { get; set; }
        [DataMember] public MPEBool ForcePIN { get; set; }
        [DataMember] public MPEInt MaxFailedAttempts { get; set; }
        [DataMember] public MPEEnum<GracePeriod> MaxGracePeriod { get; set; }
        [DataMember] public MPEInt MaxInactivity { get; set; }
        [DataMember] public MPEInt MaxPINAgeInDays { get; set; }
        [DataMember] public MPEInt MinComplexChars { get; set; }
        [DataMember] public MPEInt MinLength { get; set; }
        [DataMember] public MPEInt PINHistory { get; set; }
        [DataMember] public MPEBool RequireAlphanumeric { get; set; }
        [DataMember] public MPEInt MaximumEmailName { get; set; }
        [DataMember] public MPEInt MinimumLength { get; set; }
        [DataMember] public MPEInt MinimumLetters { get; set; }
        [DataMember] public MPEInt MinimumLowerCase { get; set; }
        [DataMember] public MPEInt MinimumNonLetter { get; set; }
        [DataMember] public MPEInt MinimumSymbols { get; set; }
        [DataMember] public MPEInt MinimumUpperCase { get; set; }
        [DataMember] public MPEInt PasscodeReuseInterval { get; set; }
        [DataMember] public MPEInt PasscodeReuseLimit { get; set; }
        [DataMember] public MPEInt MaximumFailedAttempts { get; set; }
        [DataMember] public MPEInt MaximumInactivity { get; set; }

        public enum GracePeriod { None = 0, Immediately = 1, OneMinute = 2, FiveMinutes = 3, FifteenMinutes = 4, OneHour = 5, FourHours = 6 }
    }
}
