using System.Runtime.Serialization;
using MasterPolicyEditorLib;


namespace MasterEditor.Web {
    /// <summary>
    /// A passcode payload.
    /// </summary>
    [DataContract]
    public class PasscodePayload : BasicPayload {
        public const string PAYLOAD_TYPE = "com.apple.mobiledevice.passwordpolicy";

        public PasscodePayload(): base()   {
            this.PayloadType = PasscodePayload.PAYLOAD_TYPE;
        }

        /// <summary>
        /// Allow simple value passwords (1234, 6666, etc).
        /// </summary>
        [DataMember]
        public MPEBool AllowSimple {
            get;
            set;
        }

        [DataMember]
        public MPEInt MaximumEmailName {
            get;
            set;
        }
 
        /// <summary>
        /// Minimum password length.
        /// </summary>
        [DataMember]
        public MPEInt MinimumLength {
            get;
            set;
        }

        /// <summary>
        /// Minimum number of letters.
        /// </summary>
        [DataMember]
        public MPEInt MinimumLetters {
            get;
            set;
        }

        /// <summary>
        /// Minimum number of lower case characters.
        /// </summary>
        [DataMember]
        public MPEInt MinimumLowerCase {
            get;
            set;
        }

        /// <summary>
        /// The minimum number of complex characters that a password must contain.
        /// </summary>
        [DataMember]
        public MPEInt MinimumNonLetter {
            get;
            set;
        }

        /// <summary>
        /// Minimum number of special characters.
        /// </summary>
        [DataMember]
        public MPEInt MinimumSymbols {
            get;
            set;
        }

        /// <summary>
        /// Minimum number of upper case characters.
        /// </summary>
        [DataMember]
        public MPEInt MinimumUpperCase {
            get;
            set;
        }
        /// <summary>
        /// Require the OS to force the user to change his/her password periodically,
        /// measured in days.
        /// </summary>
        [DataMember]
        public MPEInt PasscodeReuseInterval {
            get;
            set;
        }
        /// <summary>
        /// Dictates how long the passcode can stay the same (measured in days).
        /// </summary>
        [DataMember]
        public MPEInt PasscodeReuseLimit {
            get;
            set;
        }
        /// <summary>
        /// Maximum number of password failures before the device is wiped.
        /// </summary>
        [DataMember]
        public MPEInt MaximumFailedAttempts {
            get;
            set;
        }
        /// <summary>
        /// Seconds of inactivity the device can be idle before the screen locks and
        /// the user must login with his passcode again.
        /// </summary>
        [DataMember]
        public MPEInt MaximumInactivity {
            get;
            set;
        }
    }
}
