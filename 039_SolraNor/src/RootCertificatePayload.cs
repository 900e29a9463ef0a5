/*
 * Carries a trusted root certificate as base64 data in PayloadContent and converts it to and from
 * an X509Certificate2. Construction and type handling come from CertificatePayload, and the
 * PayloadType override fixes the root-certificate constant. When a Password key is present, its
 * value is passed to both the import and the export.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;

namespace SolraNor
{
    /// <summary>
    /// A configuration profile for trusting root certificates.
    /// </summary>
    [Serializable]
    public class RootCertificatePayload : CertificatePayload, ISerializable
    {
        /// <summary>
        /// The constant expressing the PayloadType of this payload (i.e. "com.apple.security.root").
        /// </summary>
        public const string PAYLOAD_TYPE = "com.apple.security.root";

        /// <summary>
        /// Create a new RootCertificatePayload with an empty data set.
        /// </summary>
        public RootCertificatePayload() : base() { }

        /// <summary>
        /// Create a RootCertificatePayload from an existing BasicPayload.
        /// </summary>
        /// <param name="bp">The BasicPayload to cast to a RootCertificatePayload.</param>
        public RootCertificatePayload(BasicPayload bp) : base(bp) {  }

        /// <summary>
        /// Constructs a RootCertificatePayload from serialized information about a Profile.
        /// </summary>
        /// <param name="info">A SerializationInfo object containing the serialized information about a Profile.</param>
        /// <param name="ctxt">The context information about the source or destination of serialization.</param>
        public RootCertificatePayload(SerializationInfo info, StreamingContext ctxt) : this(new BasicPayload(info.GetString("XML"))) { }

        /// <summary>
        /// Always returns RootCertificatePayload.PAYLOAD_TYPE.
        /// </summary>
        public override string PayloadType
        {
            // The type is reported from the constant, whatever the copied dictionary holds.
            get { return PAYLOAD_TYPE; }
            protected set { base.PayloadType = value; } //set accessor must be protected or internal because we override properties that have internal/protected set accessors already, so we must mirror that functionality here. Otherwise, the compiler will throw an error.
        }
        
        /// <summary>
        /// The certificate to base the descriptive data on.
        /// </summary>
        public X509Certificate2 Certificate
        {
            get
            {
                // Whether the Password key exists, not its content, decides which constructor
                // overload is used.
                if (KeyPresent("Password"))
                {
                    // Carriage returns, line feeds and tabs are removed before decoding, so text
                    // laid out over several lines by MakeBase64 or by hand decodes to the same
                    // bytes.
                    return new X509Certificate2(Convert.FromBase64String(GetCustomValue("PayloadContent").Replace("\r", String.Empty).Replace("\n", String.Empty).Replace("\t", String.Empty)), Password);
                }

                return new X509Certificate2(Convert.FromBase64String(GetCustomValue("PayloadContent").Replace("\r", String.Empty).Replace("\n", String.Empty).Replace("\t", String.Empty)));
            }
            set
            {
                if (KeyPresent("Password"))
                {
                    // Exports the certificate in Cert form, without any private key, and stores
                    // MakeBase64's text as a data value.
                    SetCustomValue("PayloadContent", "data", MakeBase64(value.Export(X509ContentType.Cert, Password),4,52));
                }
                else
                {
                    // Without a Password key, the certificate is exported with no password
                    // argument.
                    SetCustomValue("PayloadContent", "data", MakeBase64(value.Export(X509ContentType.Cert),4,52));
                }
            }
        }
    }
}
