/*
 * Wraps a passcode policy payload over BasicPayload. Boolean and integer properties map directly
 * onto dictionary keys. The grace period is stored as a number of minutes that is translated to
 * and from the MaxGracePeriodTimes enum, whose numbering matches the policy editor's; None is kept
 * by leaving the key out.
 */
using System;
using System.Runtime.Serialization;

namespace SolraNor
{
    /// <summary>
    /// Represents a passcode policy payload.
    /// </summary>
    [Serializable]
    public class PasscodePayload : BasicPayload, ISerializable
    {
        /// <summary>
        /// The payload type string that corresponds to this class.
        /// </summary>
        public const string PAYLOAD_TYPE = "com.apple.mobiledevice.passwordpolicy";

        /// <summary>
        /// MaxGracePeriod stores these members as 0, 1, 5, 15, 60 and 240 minutes; None leaves the
        /// key out.
        /// </summary>
        public enum MaxGracePeriodTimes
        {
            None = 0,
            Immediately = 1,
            OneMinute = 2,
            FiveMinutes = 3,
            FifteenMinutes = 4,
            OneHour = 5,
            FourHours = 6
        }

        public PasscodePayload() : base() { }

        /// <summary>
        /// Loads the source payload's XML, then throws PayloadTypeMismatch unless its PayloadType
        /// equals this class's constant.
        /// </summary>
        public PasscodePayload(BasicPayload bp) : base(bp.GetXmlString())
        {
            if (bp.PayloadType != this.PayloadType)
                throw new PayloadTypeMismatch("Payload type mismatch.");
        }

        public PasscodePayload(SerializationInfo info, StreamingContext ctxt) : this(new BasicPayload(info.GetString("XML"))) { }

        /// <summary>
        /// The getter always reports the constant, regardless of the stored key.
        /// </summary>
        public override string PayloadType
        {
            get { return PasscodePayload.PAYLOAD_TYPE; }
            protected set { base.PayloadType = value; }
        }

        public bool AllowSimple
        {
            get { return this.GetBoolValue("allowSimple"); }
            set { this.SetBoolValue("allowSimple", value); }
        }

        public bool ForcePIN
        {
            get { return this.GetBoolValue("forcePIN"); }
            set { this.SetBoolValue("forcePIN", value); }
        }

        public int MaxFailedAttempts
        {
            get { return this.GetIntValue("maxFailedAttempts"); }
            set { this.SetIntValue("maxFailedAttempts", value); }
        }

        /// <summary>
        /// A missing key reads as None; a stored number other than the six listed throws
        /// FormatException.
        /// </summary>
        public MaxGracePeriodTimes MaxGracePeriod
        {
            get
            {
                if (!this.KeyPresent("maxGracePeriod"))
                    return MaxGracePeriodTimes.None;
                switch (this.GetIntValue("maxGracePeriod"))
                {
                    case 0: return MaxGracePeriodTimes.Immediately;
                    case 1: return MaxGracePeriodTimes.OneMinute;
                    case 5: return MaxGracePeriodTimes.FiveMinutes;
                    case 15: return MaxGracePeriodTimes.FifteenMinutes;
                    case 60: return MaxGracePeriodTimes.OneHour;
                    case 240: return MaxGracePeriodTimes.FourHours;
                    default:
                        throw new FormatException("maxGracePeriod contains an invalid value.");
                }
            }
            set
            {
                switch (value)
                {
                    case MaxGracePeriodTimes.None: this.RemoveValue("maxGracePeriod");
                        break;
                    case MaxGracePeriodTimes.Immediately: this.SetIntValue("maxGracePeriod", 0);
                        break;
                    case MaxGracePeriodTimes.OneMinute: this.SetIntValue("maxGracePeriod", 1);
                        break;
                    case MaxGracePeriodTimes.FiveMinutes: this.SetIntValue("maxGracePeriod", 5);
                        break;
                    case MaxGracePeriodTimes.FifteenMinutes: this.SetIntValue("maxGracePeriod", 15);
                        break;
                    case MaxGracePeriodTimes.OneHour: this.SetIntValue("maxGracePeriod", 60);
                        break;
                    case MaxGracePeriodTimes.FourHours: this.SetIntValue("maxGracePeriod", 240);
                        break;
                }
            }
        }

        public int MaxInactivity
        {
            get { return this.GetIntValue("maxInactivity"); }
            set { this.SetIntValue("maxInactivity", value); }
        }

        public int MaxPINAgeInDays
        {
            get { return this.GetIntValue("maxPINAgeInDays"); }
            set { this.SetIntValue("maxPINAgeInDays", value); }
        }

        public int MinComplexChars
        {
            get { return this.GetIntValue("minComplexChars"); }
            set { this.SetIntValue("minComplexChars", value); }
        }

        public int MinLength
        {
            get { return this.GetIntValue("minLength"); }
            set { this.SetIntValue("minLength", value); }
        }

        public int PINHistory
        {
            get { return this.GetIntValue("pinHistory"); }
            set { this.SetIntValue("pinHistory", value); }
        }

        public bool RequireAlphanumeric
        {
            get { return this.GetBoolValue("requireAlphanumeric"); }
            set { this.SetBoolValue("requireAlphanumeric", value); }
        }
    }
}
