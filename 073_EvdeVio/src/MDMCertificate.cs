/*
 * Exposes a certificate dictionary's Data entry both as the stored text and as a parsed
 * X509Certificate2. The parsed form is built by removing carriage returns, line feeds and tabs,
 * base64-decoding the rest and loading the bytes.
 */
using SolraNor;
using System;
using System.Security.Cryptography.X509Certificates;

namespace EvdeVio
{
    /// <summary>
    /// Deserialization reruns the string constructor from the stored "XML" entry.
    /// </summary>
    [Serializable]
    public class MDMCertificate : SolraNor.Payload, System.Runtime.Serialization.ISerializable
    {
        #region Private Constructors
        // No default constructor without parameters, obviously
        private MDMCertificate() : base(String.Empty) { }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs a Certificate from the supplied XML fragment found within a Certificate dictionary
        /// </summary>
        /// <param name="xmlCommandNode">The XML fragment found within a Certificate dictionary, 
        /// optionally corresponding to this Certificate</param>
        public MDMCertificate(string xmlCommandNode)
            : base(xmlCommandNode) { }

        /// <summary>
        /// Reconstructs a Certificate from a SerializationInfo object from the serialization store
        /// </summary>
        /// <param name="info">A valid SerializationInfo node</param>
        /// <param name="ctxt">Ignored</param>
        public MDMCertificate(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
            : this(info.GetString("XML")) { }
        #endregion

        #region Certificate
        /// <summary>
        /// The Certificate itself when converted to an X509 certificate object.  This should rarely be null,
        /// but if it is, the data can be parsed from the RawCertificateData property
        /// </summary>
        public X509Certificate2 Certificate
        {
            // Any failure returns null: a missing Data key, invalid base64 or bytes that are not a
            // certificate. A new certificate object is created on every read.
            get { try { return new X509Certificate2(Convert.FromBase64String(this.GetCustomValue("Data").Replace("\r", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty))); } 
                catch { return null; } }
        }

        /// <summary>
        /// The base64-encoded string containing a representation of the actual certificate
        /// </summary>
        public string RawCertificateData
        {
            // Returns the text as stored, whitespace included, so it needs the same stripping
            // before base64 decoding.
            get { try { return GetCustomValue("Data"); } catch { return string.Empty; } }
        }
            #endregion
    }
}
