/*
 * Stores a certificate with its private key as PKCS#12 data, base64 text under the PayloadContent
 * data key. The Certificate getter decodes the stored text and the setter exports the certificate
 * in Pkcs12 form; both pass the Password key when it is present. RawCertificateData hands the
 * stored text on as it is, e.g. to an Exchange payload's credential.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;

namespace SolraNor
{
    /// <summary>
    /// Represents a PKCS#12 (identity) certificate payload.
    /// </summary>
    [Serializable]
    public class Pkcs12CertificatePayload : CertificatePayload, ISerializable
    {
        /// <summary>
        /// The payload type string that corresponds to this class.
        /// </summary>
        public const string PAYLOAD_TYPE = "com.apple.security.pkcs12";

        public Pkcs12CertificatePayload() : base() { }

        public Pkcs12CertificatePayload(BasicPayload bp) : base(bp) { }

        public Pkcs12CertificatePayload(SerializationInfo info, StreamingContext ctxt) : this(new BasicPayload(info.GetString("XML"))) { }

        /// <summary>
        /// Always returns Pkcs12CertificatePayload.PAYLOAD_TYPE.
        /// </summary>
        public override string PayloadType
        {
            get { return PAYLOAD_TYPE; }
            protected set { base.PayloadType = value; }
        }

        /// <summary>
        /// The base64 text stored under PayloadContent, line breaks and indents included.
        /// </summary>
        public string RawCertificateData
        {
            get { return this.GetCustomValue("PayloadContent"); }
        }

        /// <summary>
        /// Obtain or set the certificate, with its private key, that this payload represents.
        /// </summary>
        public X509Certificate2 Certificate
        {
            get
            {
                byte[] data = Convert.FromBase64String(this.RawCertificateData.Replace("\r", "").Replace("\n", "").Replace("\t", ""));
                if (this.KeyPresent("Password"))
                    return new X509Certificate2(data, this.Password, X509KeyStorageFlags.Exportable);
                return new X509Certificate2(data, (string)null, X509KeyStorageFlags.Exportable);
            }
            set
            {
                if (this.KeyPresent("Password"))
                    this.SetCustomValue("PayloadContent", "data", this.MakeBase64(value.Export(X509ContentType.Pkcs12, this.Password), 4, 52));
                else
                    this.SetCustomValue("PayloadContent", "data", this.MakeBase64(value.Export(X509ContentType.Pkcs12), 4, 52));
            }
        }
    }
}
