/*
 * Stores a single X.509 certificate as base64 text under the PayloadContent data key and exposes
 * it as an X509Certificate2. The Certificate getter decodes the stored text, and the setter
 * exports the certificate in Cert format and encodes it with MakeBase64. Both pass the Password
 * key to the certificate APIs whenever that key is present.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;

namespace SolraNor
{
    /// <summary>
    /// Represents a PKCS#1 certificate payload.
    /// </summary>
    [Serializable]
    public class Pkcs1CertificatePayload : CertificatePayload, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// The payload type string that corresponds to this class.
        /// </summary>
        public const string PAYLOAD_TYPE = "com.apple.security.pkcs1";

        /// <summary>
        /// Create a new Pkcs1CertificatePayload.
        /// </summary>
        public Pkcs1CertificatePayload()
            : base()
        {
        }
        /// <summary>
        /// Passes the source straight to the CertificatePayload constructor. No type check is done
        /// in this class.
        /// </summary>
        public Pkcs1CertificatePayload(BasicPayload bp)
            : base(bp)
        {
        }

        public Pkcs1CertificatePayload(SerializationInfo info, StreamingContext ctxt)
            : this(new BasicPayload(info.GetString("XML")))
        {
        }

        /// <summary>
        /// The getter always returns the PKCS#1 constant. The setter forwards to the base.
        /// </summary>
        public override string PayloadType
        {
            get
            {
                return Pkcs1CertificatePayload.PAYLOAD_TYPE;
            }
            protected set
            {
                base.PayloadType = value;
            }
        }

        /// <summary>
        /// Obtain or set the certificate that this payload represents.
        /// </summary>
        public X509Certificate2 Certificate
        {
            // Removes carriage returns, line feeds and tabs from the stored text before base64
            // decoding. When a Password key exists, it is supplied to the X509Certificate2
            // constructor.
            get
            {
                if (this.KeyPresent("Password"))
                    return new X509Certificate2(Convert.FromBase64String(this.GetCustomValue("PayloadContent").Replace("\r", "").Replace("\n", "").Replace("\t", "")), this.Password);
                else
                    return new X509Certificate2(Convert.FromBase64String(this.GetCustomValue("PayloadContent").Replace("\r", "").Replace("\n", "").Replace("\t", "")));
            }
            // Exports with X509ContentType.Cert and stores the result as data. The Password key,
            // when present, is passed to Export.
            set
            {
                if (KeyPresent("Password"))
                    this.SetCustomValue("PayloadContent", "data", this.MakeBase64(value.Export(X509ContentType.Cert, this.Password), 4, 52));
                else
                    this.SetCustomValue("PayloadContent", "data", this.MakeBase64(value.Export(X509ContentType.Cert), 4, 52));
            }
        }
    }
}
