/*
 * Exposes the keys of a CardDAV account dictionary as typed properties; each getter or setter
 * reads or writes one named key through the base class helpers. A BasicPayload is converted by
 * copying its XML text into a new instance, which is then rejected unless the source's type
 * matches the CardDAV constant. Deserialization takes the same route through the stored "XML"
 * string.
 */
using System;
using System.Runtime.Serialization;

namespace SolraNor
{
    /// <summary>
    /// A configuration profile for setting up a CardDAV account.
    /// </summary>
    [Serializable]
    public class CardDAVPayload : BasicPayload, ISerializable
    {
        /// <summary>
        /// The constant expressing the PayloadType of this payload (i.e. "com.apple.carddav.account").
        /// </summary>
        public const string PAYLOAD_TYPE = "com.apple.carddav.account";

        /// <summary>
        /// Create a new CardDAVPayload with an empty data set.
        /// </summary>
        public CardDAVPayload() : base() { }

        /// <summary>
        /// Create a CardDAVPayload from an existing BasicPayload.
        /// </summary>
        /// <param name="bp">The BasicPayload to cast to a CardDAVPayload.</param>
        public CardDAVPayload(BasicPayload bp)
            : base(bp.GetXmlString())
        {
            // The check runs after the XML has been copied, and a mismatch throws
            // PayloadTypeMismatch. The left side is the source payload's own type, while
            // PayloadType on this instance is always the constant.
            if (bp.PayloadType != PayloadType)
            {
                throw new PayloadTypeMismatch("Payload type mismatch.");
            }
        }

        /// <summary>
        /// Constructs a CardDAVPayload from serialized information about a Profile.
        /// </summary>
        /// <param name="info">A SerializationInfo object containing the serialized information about a Profile.</param>
        /// <param name="ctxt">The context information about the source or destination of serialization.</param>
        public CardDAVPayload(SerializationInfo info, StreamingContext ctxt) : this(new BasicPayload(info.GetString("XML"))) { }

        /// <summary>
        /// Always returns CardDAVPayload.PAYLOAD_TYPE.
        /// </summary>
        public override string PayloadType
        {
            // Returns the constant rather than the stored key, so reads never show a different
            // type copied in from the source XML.
            get { return PAYLOAD_TYPE; }
            protected set { base.PayloadType = value; } //set accessor must be protected or internal because we override properties that have internal/protected set accessors already, so we must mirror that functionality here. Otherwise, the compiler will throw an error.
        }

        /// <summary>
        /// The account description.
        /// </summary>
        public string CardDAVAccountDescription
        {
            // Each property maps to exactly one dictionary key of the same name, so changing a key
            // string here changes the key written to the profile.
            get { return GetStringValue("CardDAVAccountDescription"); }
            set { SetStringValue("CardDAVAccountDescription", value); }
        }

        /// <summary>
        /// The CardDAV server host name.
        /// </summary>
        public string CardDAVHostName
        {
            get { return GetStringValue("CardDAVHostName"); }
            set { SetStringValue("CardDAVHostName", value); }
        }

        /// <summary>
        /// The user's password for CardDAV with which the authentication happens.
        /// </summary>
        public string CardDAVPassword
        {
            // The password is kept as a plain string entry like the other keys; nothing here
            // changes it before it is stored.
            get { return GetStringValue("CardDAVPassword"); }
            set { SetStringValue("CardDAVPassword", value); }
        }

        /// <summary>
        /// The CardDAV host server port.
        /// </summary>
        public UInt16 CardDAVPort
        {
            get
            {
                // The stored integer is range-checked before narrowing, so a negative value such
                // as -1 raises FormatException here instead of reaching Convert.ToUInt16.
                int port = GetIntValue("CardDAVPort");

                if (port < 0 || port > 65535)
                {
                    throw new FormatException("Port number must be between 1 and 65535 inclusive.");
                }

                return Convert.ToUInt16(GetIntValue("CardDAVPort"));
            }
            set
            {
                if (value < 0 || value > 65536)
                {
                    throw new ArgumentOutOfRangeException("Port number must be between 1 and 65535 inclusive.");
                }

                // The UInt16 widens to int for storage, so the dictionary holds an ordinary
                // integer that GetIntValue reads back unchanged.
                SetIntValue("CardDAVPort", value);
            }
        }

        /// <summary>
        /// The URL to the principal URL.
        /// </summary>
        public string CardDAVPrincipalURL
        {
            get { return GetStringValue("CardDAVPrincipalURL"); }
            set { SetStringValue("CardDAVPrincipalURL", value); }
        }

        /// <summary>
        /// Whether the CardDAV account should be using SSL.
        /// </summary>
        public bool CardDAVUseSSL
        {
            get { return GetBoolValue("CardDAVUseSSL"); }
            set { SetBoolValue("CardDAVUseSSL", value); }
        }

        /// <summary>
        /// The user's CardDAV account username.
        /// </summary>
        public string CardDAVUsername
        {
            get { return GetStringValue("CardDAVUsername"); }
            set { SetStringValue("CardDAVUsername", value); }
        } 
    }
}
