/*
 * Describes a passcode policy payload whose settings are all MPE wrapper values, each stored as a
 * data member in the payload XML. The code relies on implicit conversions between the wrappers and
 * plain bool, int, string and enum values. These let fields start from literals and let
 * PayloadType stay a string in the base contract while being kept as an MPEString here. The
 * constructor replaces most wrappers with new instances and routes the type through the override.
 */
using System;
using System.Runtime.Serialization;

using MasterPolicyEditorLib;

namespace MasterEditor.Web
{
    [DataContract]
    public class PasscodePayload : BasicPayload
    {
		public const String PAYLOAD_TYPE = "com.apple.passcode.managed";
        /// <summary>
        /// These literal initializers run before the constructor body, which reassigns every field.
        /// Deserialization runs neither, so missing members stay null.
        /// </summary>
        private MPEBool m_AllowSimple = false;
        private MPEBool m_ForcePIN = false;
        private MPEInt m_MaxFailedAttempts = 0;
        private MPEEnum<GracePeriod> m_MaxGracePeriod = GracePeriod.None;
        private MPEInt m_MaxInactivity = 0;
        private MPEInt m_MaxPINAgeInDays = 0; 
        private MPEInt m_MinComplexChars = 0;
        private MPEInt m_MinLength = 0;
        private MPEString m_PayloadType = PAYLOAD_TYPE;
        private MPEInt m_PINHistory = 0;
        private MPEBool m_RequireAlphanumeric = false;


        #region public enum GracePeriod
        /// <summary>
        /// Explicit values pin each member's number, so reordering members does not change what a
        /// stored number means.
        /// </summary>
        public enum GracePeriod
        {
            None = 0,
            Immediately = 1,
            OneMinute = 2,
            FiveMinutes = 3,
            FifteenMinutes = 4,
            OneHour = 5,
            FourHours = 6
    		}
        #endregion

        #region Constructors-Destructors
        public PasscodePayload()
        {
            m_AllowSimple = new MPEBool();
            m_ForcePIN = new MPEBool();
            m_MaxFailedAttempts = new MPEInt();
            m_MaxGracePeriod = GracePeriod.None;
            m_MaxInactivity = new MPEInt();
            m_MaxPINAgeInDays = new MPEInt();
            m_MinComplexChars = new MPEInt();
            m_MinLength = new MPEInt();
            m_PINHistory = new MPEInt();
            m_RequireAlphanumeric = new MPEBool();

            // This goes through the override below, so the value lands in m_PayloadType and the
            // base class field keeps its empty string.
            this.PayloadType = PasscodePayload.PAYLOAD_TYPE;
        }

        #endregion

        #region Data Properties
        [DataMember]
        public MPEBool AllowSimple
        {
            get { return m_AllowSimple; }
            set { m_AllowSimple = value; }
        }

        [DataMember]
        public MPEBool ForcePIN
        {
            get { return m_ForcePIN; }
            set { m_ForcePIN = value; }
        }

        [DataMember]
        public MPEInt MaxFailedAttempts
        {
            get { return m_MaxFailedAttempts; }
            set { m_MaxFailedAttempts = value; }
        }

        [DataMember]
        public MPEEnum<GracePeriod> MaxGracePeriod
        {
            get { return m_MaxGracePeriod; }
            set { m_MaxGracePeriod = value; }
        }

        [DataMember]
        public MPEInt MaxInactivity
        {
            get { return m_MaxInactivity; }
            set { m_MaxInactivity = value; }
        }

        [DataMember]
        public MPEInt MaxPINAgeInDays
        {
            get { return m_MaxPINAgeInDays; }
            set { m_MaxPINAgeInDays = value; }

        }

        [DataMember]
        public MPEInt MinComplexChars
        {
            get { return m_MinComplexChars; }
            set { m_MinComplexChars = value; }
        }

        [DataMember]
        public MPEInt MinLength
        {
            get { return m_MinLength; }
            set { m_MinLength = value; }
        }

        /// <summary>
        /// Keeps the type in an MPEString; the setter and getter each convert implicitly between
        /// string and MPEString.
        /// </summary>
        [DataMember]
        public override string PayloadType
        {
            set { m_PayloadType = value; }
            get { return m_PayloadType; }
        }

        [DataMember]
        public MPEInt PINHistory
        {
            get { return m_PINHistory; }
            set { m_PINHistory = value; }
        }

        [DataMember]
        public MPEBool RequireAlphanumeric
        {
            get { return m_RequireAlphanumeric; }
            set { m_RequireAlphanumeric = value; }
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
        #endregion
    }
}
