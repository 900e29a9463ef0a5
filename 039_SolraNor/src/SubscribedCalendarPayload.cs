/*
 * Models a subscribed-calendar account payload: five account settings, each read and written as a
 * single dictionary key, on top of the general payload fields. A payload copied in must already
 * carry this class's type constant, and reading a setting before it has been set throws
 * KeyNotPresent.
 */
using System;

namespace SolraNor
{
    [Serializable]
    public class SubscribedCalendarPayload : BasicPayload
    {
        public const string PAYLOAD_TYPE = "com.apple.subscribedcalendar.account";

        public SubscribedCalendarPayload() : base() { }

        /// <summary>
        /// Copies the source's XML and throws PayloadTypeMismatch unless its stored PayloadType is
        /// "com.apple.subscribedcalendar.account".
        /// </summary>
        public SubscribedCalendarPayload(BasicPayload bp)
            : base(bp.GetXmlString())
        {
            if (bp.PayloadType != this.PayloadType)
            {
                throw new PayloadTypeMismatch("Payload type mismatch.");
            }
        }

        public SubscribedCalendarPayload(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
            : this(new BasicPayload(info.GetString("XML"))) { }

        /// <summary>
        /// Returns the constant regardless of the stored key; the setter lets the base constructors
        /// write the key when it is absent.
        /// </summary>
        public override string PayloadType { get { return PAYLOAD_TYPE; } protected set { base.PayloadType = value; } }

#region Variable details for this payload type
        public string SubCalAccountDescription
        {
            get { return this.GetStringValue("SubCalAccountDescription"); }
            set { this.SetStringValue("SubCalAccountDescription", value); }
        }

        public string SubCalAccountHostName
        {
            get { return this.GetStringValue("SubCalAccountHostName"); }
            set { this.SetStringValue("SubCalAccountHostName", value); }
        }

        public string SubCalAccountPassword
        {
            get { return this.GetStringValue("SubCalAccountPassword"); }
            set { this.SetStringValue("SubCalAccountPassword", value); }
        }

        /// <summary>
        /// Stored as an empty true or false element; setting it moves the pair to the end of the
        /// dictionary.
        /// </summary>
        public bool SubCalAccountUseSSL
        {
            get { return this.GetBoolValue("SubCalAccountUseSSL"); }
            set { this.SetBoolValue("SubCalAccountUseSSL", value); }
        }

        public string SubCalAccountUsername
        {
            get { return this.GetStringValue("SubCalAccountUsername"); }
            set { this.SetStringValue("SubCalAccountUsername", value); }
        }
#endregion
    }
}
