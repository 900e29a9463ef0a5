/*
 * Common base of the certificate payloads (root, PKCS#1, PKCS#12). The certificate itself lives as
 * base64 text under the PayloadContent data key, written and read by the subclasses; this class
 * holds the optional Password key they pass to the certificate APIs, and the type check for
 * payloads built from another BasicPayload.
 */
using System;
using System.Runtime.Serialization;

namespace SolraNor
{
    /// <summary>
    /// Base class of the payloads that carry one certificate.
    /// </summary>
    [Serializable]
    public class CertificatePayload : BasicPayload, ISerializable
    {
        /// <summary>
        /// The payload type string of a certificate whose kind is not known.
        /// </summary>
        public const string PAYLOAD_TYPE = "com.apple.security.unknown";

        /// <summary>
        /// Create a new CertificatePayload with an empty data set.
        /// </summary>
        public CertificatePayload() : base() { }

        /// <summary>
        /// Copies the source payload's XML; its type must equal the type reported by this class or
        /// the subclass being built.
        /// </summary>
        public CertificatePayload(BasicPayload bp) : base(bp.GetXmlString())
        {
            if (bp.PayloadType != this.PayloadType)
                throw new PayloadTypeMismatch("Payload type mismatch.");
        }

        public CertificatePayload(SerializationInfo info, StreamingContext ctxt) : this(new BasicPayload(info.GetString("XML"))) { }

        /// <summary>
        /// Always returns the constant of the class.
        /// </summary>
        public override string PayloadType
        {
            get { return PAYLOAD_TYPE; }
            protected set { base.PayloadType = value; }
        }

        /// <summary>
        /// The password protecting the certificate data; its presence decides whether the
        /// subclasses pass a password when they import or export the certificate.
        /// </summary>
        public string Password
        {
            get { return this.GetStringValue("Password"); }
            set { this.SetStringValue("Password", value); }
        }
    }
}
