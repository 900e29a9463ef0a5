/*
 * Wraps a payload dictionary as a profile-service entry and fixes its reported type to the
 * "Profile Service" constant. Every way in, including deserialization from the stored "XML"
 * string, goes through the BasicPayload constructor, so the type check there always runs.
 */
using System;
using System.Runtime.Serialization;

namespace SolraNor
{
    /// <summary>
    /// A configuration profile for retrieving new MDM profiles over the air.
    /// </summary>
    [Serializable]
    public class OTAPayload : GeneralPayload, ISerializable
    {
        /// <summary>
        /// The constant expressing the PayloadType of this payload (i.e. "Profile Service").
        /// </summary>
        public const string PAYLOAD_TYPE = "Profile Service";

        /// <summary>
        /// Create a new OTAPayload with an empty data set.
        /// </summary>
        public OTAPayload() : base() { }

        /// <summary>
        /// Create an OTAPayload from an existing BasicPayload.
        /// </summary>
        /// <param name="bp">The BasicPayload to cast to a OTAPayload.</param>
        public OTAPayload(BasicPayload bp) : base(bp)
        {
            // PayloadType here is this class's override, so the incoming type must equal "Profile
            // Service" or the GeneralPayload constant. Any other type stops construction with
            // PayloadTypeMismatch.
            if (bp.PayloadType != PayloadType && bp.PayloadType != GeneralPayload.PAYLOAD_TYPE)
            {
                throw new PayloadTypeMismatch("Payload type mismatch.");
            }
        }

        /// <summary>
        /// Constructs a OTAPayload from serialized information about a Profile.
        /// </summary>
        /// <param name="info">A SerializationInfo object containing the serialized information about a Profile.</param>
        /// <param name="ctxt">The context information about the source or destination of serialization.</param>
        public OTAPayload(SerializationInfo info, StreamingContext ctxt) : this(new BasicPayload(info.GetString("XML"))) { }

        /// <summary>
        /// Always returns OTAPayload.PAYLOAD_TYPE.
        /// </summary>
        public override string PayloadType
        {
            // The getter ignores whatever type key the dictionary holds, so a constructed instance
            // always reports the constant.
            get { return PAYLOAD_TYPE; }
            protected set { base.PayloadType = value; } //set accessor must be protected or internal because we override properties that have internal/protected set accessors already, so we must mirror that functionality here. Otherwise, the compiler will throw an error.
        }
    }
}
