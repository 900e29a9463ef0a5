/*
 * Wraps a device check-in of the Authenticate kind and adds no properties of its own. Its
 * constructors only check the reply and throw ResponseTypeMismatch when the XML is not a check-in
 * or its check-in kind differs.
 */
using SolraNor;
using System;

namespace EvdeVio.Response.CheckIn
{
    [Serializable]
    public class AuthenticateResponse : EvdeVio.Response.CheckIn.CheckInResponse, System.Runtime.Serialization.ISerializable
    {
        #region Private Constructors
        // No default constructor without parameters, obviously
        private AuthenticateResponse() : base(String.Empty) { }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs a AuthenticateResponse from the supplied XML fragment found within a plist
        /// </summary>
        /// <param name="xmlCommandNode">The XML fragment found within another parent plist, corresponding to this Response</param>
        public AuthenticateResponse(string xmlCommandNode) : base(xmlCommandNode)
        {
            // Both conditions must hold: the reply must be a check-in, and its kind must be
            // Authenticate. A TokenUpdate check-in is therefore rejected.
            if ((this.Type != ResponseType.CheckIn) || (this.CheckInType != CheckInResponseType.Authenticate))
            {
                throw new ResponseTypeMismatch("Given XML does not represent a valid Authenticate Response");
            }
        }

        /// <summary>
        /// Constructs a AuthenticateResponse subclass from the general Response passed in
        /// </summary>
        /// <param name="r">A base class of Response defining a valid AuthenticateResponse</param>
        public AuthenticateResponse(EvdeVio.Response.Response r) : base(r.GetXmlString())
        {
            // The object is rebuilt from the XML text of r and held to the same checks. The
            // serialization constructor also passes through the string constructor and these
            // checks.
            if ((this.Type != ResponseType.CheckIn) || (this.CheckInType != CheckInResponseType.Authenticate))
            {
                throw new ResponseTypeMismatch("Given Response does not represent a valid Authenticate Response");
            }
        }

        /// <summary>
        /// Reconstructs a AuthenticateResponse from a SerializationInfo object from the serialization store
        /// </summary>
        /// <param name="info">A valid SerializationInfo node</param>
        /// <param name="ctxt">Ignored</param>
        public AuthenticateResponse(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
            : this(info.GetString("XML")) { }
        #endregion
    }
}
