/*
 * Represents a CalDAV calendar account payload, exposing the account's connection and credential
 * settings as typed properties over keys in the payload XML. Strings and booleans pass straight
 * through the base class helpers, while the port is stored as an integer and converted to and from
 * UInt16. A CalDAVPayload can also be built from a BasicPayload of the same type, or from
 * serialized XML that goes through the same type check.
 */
using System;
using System.Text;

namespace SolraNor
{
    /// <summary>
    /// Provides the CalDAV account configuration
    /// </summary>
    [Serializable]
    public class CalDAVPayload : BasicPayload, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// The payload type of CalDAV Accounts
        /// </summary>
        public const String PAYLOAD_TYPE = "com.apple.caldav.account";

        /// <summary>
        /// Initializes a new instance of "CalDAVPayload" class
        /// </summary>
        public CalDAVPayload()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of "CalDAVPayload" class with a specified basic payload
        /// </summary>
        /// <param name="bp">A basic payload object</param>
        public CalDAVPayload(BasicPayload bp)
            : base(bp.GetXmlString())
        {
            // After copying the source XML, refuses any payload whose type is not the CalDAV
            // account constant.
            if (bp.PayloadType != this.PayloadType)
                throw new PayloadTypeMismatch("Payload type mismatch.");
        }

        /// <summary>
        /// Constructor as required when implementing ISerializable interface
        /// </summary>
        public CalDAVPayload(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) 
            : this(new BasicPayload(info.GetString("XML")))
        { }

        /// <summary>
        /// The payload type of CalDAV accounts
        /// </summary>
        public override String PayloadType
        {
            get
            {
                // Fixed to the CalDAV type, whatever the XML contains.
                return PAYLOAD_TYPE;
            }
            protected set
            {
                base.PayloadType = value;
            }
        }

        /// <summary>
        /// The display name of the account. Used only for display purposes.
        /// </summary>
        public String CalDAVAccountDescription
        {
            get
            {
                return GetStringValue("CalDAVAccountDescription");
            }
            set
            {
                SetStringValue("CalDAVAccountDescription", value);
            }
        }

        /// <summary>
        /// The host name for the CalDAV server.
        /// </summary>
        public String CalDAVHostName
        {
            get
            {
                return GetStringValue("CalDAVHostName");
            }
            set
            {
                SetStringValue("CalDAVHostName", value);
            }
        }

        /// <summary>
        /// The password for the CalDAV account.
        /// </summary>
        public String CalDAVPassword
        {
            get
            {
                return GetStringValue("CalDAVPassword");
            }
            set
            {
                SetStringValue("CalDAVPassword", value);
            }
        }

        /// <summary>
        /// The port number for the CalDAV server.
        /// </summary>
        public UInt16 CalDAVPort
        {
            get
            {
                // Convert.ToUInt16 throws OverflowException for a stored integer below 0 or above
                // 65535, so an out-of-range port fails here rather than being truncated.
                UInt16 retVal = Convert.ToUInt16(GetIntValue("CalDAVPort"));
                if(retVal < 0 || retVal > 65535)
                    throw new FormatException("Port number must be between 1 and 65535 inclusive.");

                return retVal;
            }
            set
            {
                if (value < 0 || value > 65535)
                    throw new ArgumentOutOfRangeException("Port number must be between 1 and 65535 inclusive.");
                
                // The UInt16 value widens to Int32 for storage, so every port from 0 to 65535 is
                // written unchanged.
                SetIntValue("CalDAVPort", value);
            }
        }

        /// <summary>
        /// The principal URL for the CalDAV account.
        /// </summary>
        public String CalDAVPrincipalURL
        {
            get
            {
                return GetStringValue("CalDAVPrincipalURL");
            }
            set
            {
                SetStringValue("CalDAVPrincipalURL", value);
            }
        }

        /// <summary>
        /// Enable Secure Socket Layer for calendar access, requiring a https URL.
        /// </summary>
        public Boolean CalDAVUseSSL
        {
            get
            {
                return GetBoolValue("CalDAVUseSSL");
            }
            set
            {
                SetBoolValue("CalDAVUseSSL", value);
            }
        }

        /// <summary>
        /// The username for the CalDAV account.
        /// </summary>
        public String CalDAVUsername
        {
            get
            {
                return GetStringValue("CalDAVUsername");
            }
            set
            {
                SetStringValue("CalDAVUsername", value);
            }
        }
    }
}
