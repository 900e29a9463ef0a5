/*
 * Parses a certificate list reply into Certificate objects. The constructor insists on the
 * CertificateList response type. Certificates wraps the raw array fragment in an <array> root,
 * picks each dictionary inside it and hands each one to a Certificate. A Certificate reads its
 * name and identity flag, and through MDMCertificate its data. The list is rebuilt from the XML on
 * every read.
 */
using SolraNor;
using System;
using System.Collections.Generic;
using System.Xml;

namespace EvdeVio.Response
{
    /// <summary>
    /// Deserialization reruns the string constructor, so restored objects pass the same type check.
    /// </summary>
    [Serializable]
    public class CertificateListResponse : EvdeVio.Response.Response, System.Runtime.Serialization.ISerializable
    {
        #region Private Constructors
        // No default constructor without parameters, obviously
        private CertificateListResponse() : base(String.Empty) { }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs a CertificateListResponse from the supplied XML fragment found within a plist
        /// </summary>
        /// <param name="xmlCommandNode">The XML fragment found within another parent plist, corresponding to this Response</param>
        public CertificateListResponse(string xmlCommandNode) : base(xmlCommandNode)
        {
            // Type is read after the base constructor has parsed the XML. A reply of any other
            // kind throws ResponseTypeMismatch.
            if (this.Type != ResponseType.CertificateList)
            {
                throw new ResponseTypeMismatch("Given XML does not represent a valid CertificateList Response");
            }
        }

        /// <summary>
        /// Constructs a CertificateListResponse subclass from the general Response passed in
        /// </summary>
        /// <param name="r">A base class of Response defining a valid CertificateListResponse</param>
        public CertificateListResponse(EvdeVio.Response.Response r) : base(r.GetXmlString())
        {
            // The object is rebuilt from the XML text of r and checked the same way.
            if (this.Type != ResponseType.CertificateList)
            {
                throw new ResponseTypeMismatch("Given Response does not represent a valid CertificateList Response");
            }
        }

        /// <summary>
        /// Reconstructs a CertificateListResponse from a SerializationInfo object from the serialization store
        /// </summary>
        /// <param name="info">A valid SerializationInfo node</param>
        /// <param name="ctxt">Ignored</param>
        public CertificateListResponse(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
            : this(info.GetString("XML")) { }
        #endregion

        #region CertificateList
        /// <summary>
        /// Raw XML fragment from the /dict/array element of the Response
        /// </summary>
        protected string CertificateList
        {
            // Returns an empty string when the key is absent, which makes Certificates return an
            // empty list rather than throw.
            get { if (!KeyPresent("CertificateList")) { return String.Empty; } return GetCustomValue("CertificateList", true); }
        }

        /// <summary>
        /// A list of Certificates from this CertificateListResponse
        /// </summary>
        public List<Certificate> Certificates
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                // The fragment holds only the array's items, so it is wrapped in an <array> root.
                // Malformed text makes LoadXml throw an XmlException, which is not caught.
                doc.LoadXml("<array>" + CertificateList + "</array>");
                // Only dictionary items are taken; entries of any other kind in the array are
                // skipped.
                XmlNodeList list = doc.SelectNodes("/array/dict");
                List<Certificate> retVal = new List<Certificate>();
                foreach (XmlNode node in list)
                {
                    // Each dictionary's full markup, root included, becomes one Certificate, in
                    // document order.
                    retVal.Add(new Certificate(node.OuterXml));
                }
                // Returns a new list on every read, so changes to it do not affect the response.
                return retVal;
            }
        }

        /// <summary>
        /// A specific Certificate from the CertificateList response encapsulating a single Certificate
        /// </summary>
        [Serializable]
        public class Certificate : EvdeVio.MDMCertificate, System.Runtime.Serialization.ISerializable
        {
            #region Private Constructors
            // No default constructor without parameters, obviously
            private Certificate() : base(String.Empty) { }
            #endregion

            #region Constructors
            /// <summary>
            /// Constructs a Certificate from the supplied XML fragment found within a Certificate dictionary
            /// </summary>
            /// <param name="xmlCommandNode">The XML fragment found within a Certificate dictionary, 
            /// optionally corresponding to this Certificate</param>
            public Certificate(string xmlCommandNode) : base(xmlCommandNode) { }

            /// <summary>
            /// Reconstructs a Certificate from a SerializationInfo object from the serialization store
            /// </summary>
            /// <param name="info">A valid SerializationInfo node</param>
            /// <param name="ctxt">Ignored</param>
            public Certificate(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
                : this(info.GetString("XML")) { }
            #endregion

            #region CommonName
            /// <summary>
            /// Common Name of this Certificate
            /// </summary>
            public string CommonName
            {
                // Returns an empty string when CommonName is missing or unreadable.
                get { try { return GetStringValue("CommonName"); } catch { return string.Empty; } }
            }
            #endregion

            #region IsIdentity
            /// <summary>
            /// Represents whether this Certificate is installed as an identity certificate (for SSL communication w/ other providers)
            /// </summary>
            public bool IsIdentity
            {
                // Returns false when IsIdentity is missing or not a boolean, so absence reads as
                // not an identity certificate.
                get { try { return GetBoolValue("IsIdentity"); } catch { return false; } }
            }
            #endregion
        }
        #endregion
    }
}
