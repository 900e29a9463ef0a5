/*
 * Defines the Android passcode policy payload served by the Android passcode service. The
 * constructor tags new instances with the Android passcode payload type, and the DataMember
 * properties are a minimum-quality enum plus eleven integer limits. Per their docs most limits use
 * -1 to switch a field off, but MaxPINAgeInSeconds uses 0, so code that treats -1 as the universal
 * off value would misread that field. The documented ranges are not checked in this class.
 * AndroidPasswordQuality is numbered implicitly in declaration order, from UNSPECIFIED = 0 through
 * COMPLEX = 5.
 */
using MasterPolicyEditorLib;
using System;
using System.Runtime.Serialization;

namespace MasterEditor.Web.Services.Android
{
    /// <summary>
    ///  Class used to represent a Android Passcode Payload that conforms
    ///  to the IME_AndroidPasscodeService interface.
    /// </summary>
    [DataContract]
    public class AndroidPasscodePayload : BasicPayload
    {
        /// <summary>
        /// Payload type string for the Android passcode payload, copied into PayloadType by the
        /// constructor. As a public const it is compiled into every assembly that uses it, so
        /// changing it requires those assemblies to be rebuilt.
        /// </summary>
        public const string PAYLOAD_TYPE = "com.android.passcode.managed";

        /// <summary>
        /// Constructor used to instantiate a new Android PasscodePayload class.
        /// </summary>
        public AndroidPasscodePayload()
        {
            // Only code-created instances get this value. DataContractSerializer skips
            // constructors, so a payload received through UpdatePayload carries whatever
            // PayloadType deserialization supplied. All limit properties start null, not -1, so an
            // unset field stays distinct from one explicitly switched off.
            PayloadType = PAYLOAD_TYPE;
        }

        /// <summary>
        /// Get or Set the Minimum quality enumerator
        /// </summary>
        [DataMember]
        public MPEEnum<AndroidPasswordQuality> MinPswdQuality { get; set; }

        /// <summary>
        /// Get or Set the Minimum length in characters
        /// valid range is 4 to 16
        /// -1 disables the field
        /// </summary>
        [DataMember]
        public MPEInt MinLength { get; set; }

        /// <summary>
        /// Get or Set the Maximum inactivity period in minutes
        /// valid range is 1 to 120
        /// -1 disables the field
        /// </summary>
        [DataMember]
        public MPEInt MaxInactivity { get; set; }

        /// <summary>
        /// Get or Set the Maximum number of failed attempts
        /// valid range is 1 to 16
        /// -1 disables the field
        /// </summary>
        [DataMember]
        public MPEInt MaxFailedAttempts { get; set; }

        /// <summary>
        /// Get or Set the maximum PIN age
        /// valid range is 1 to 365, 0 disables the field
        /// </summary>
        [DataMember]
        public MPEInt MaxPINAgeInSeconds { get; set; }

        /// <summary>
        /// Get or Set the PIN history length
        /// valid range is 1 to 16
        /// -1 disables the field
        /// </summary>
        [DataMember]
        public MPEInt PINHistory { get; set; }

        /// <summary>
        /// Get or Set the Minimum letters
        /// valid range is 1 to 16
        /// -1 disables the field        
        /// </summary>
        [DataMember]
        public MPEInt MinPswdLetters { get; set; }

        /// <summary>
        /// Get or Set the Minimum numeric
        /// valid range is 1 to 16
        /// -1 disables the field        
        /// </summary>
        [DataMember]
        public MPEInt MinPswdNums { get; set; }

        /// <summary>
        /// Get or Set the Minimum symbols
        /// valid range is 1 to 16
        /// -1 disables the field        
        /// </summary>
        [DataMember]
        public MPEInt MinPswdSymbols { get; set; }

        /// <summary>
        /// Get or Set the Minimum non-letters
        /// valid range is 1 to 16
        /// -1 disables the field        
        /// </summary>
        [DataMember]
        public MPEInt MinPswdNonLetters { get; set; }

        /// <summary>
        /// Get or Set the Minimum upper case characters
        /// valid range is 1 to 16
        /// -1 disables the field        
        /// </summary>
        [DataMember]
        public MPEInt MinPswdUpperChars { get; set; }

        /// <summary>
        /// Get or Set the Minimum lower case characters
        /// valid range is 1 to 16
        /// -1 disables the field        
        /// </summary>
        [DataMember]
        public MPEInt MinPswdLowerChars { get; set; }



        // Enum for password quality
        public enum AndroidPasswordQuality
        {
            // passwords can be any combination of characters
            UNSPECIFIED,

            // passwords must contain something
            SOMETHING,

            // passwords must be in number format
            NUMERIC,

            // passwords must be alphabetic
            ALPHABETIC,

            // passwords must contain both chars and numbers
            ALPHANUMERIC,

            // passwords must contain both chars and nums and special symbols
            COMPLEX
        }
    }
}
