/*
 * Wraps a device check-in of the TokenUpdate kind and rejects every other reply at construction.
 * It exposes the Token, PushMagic and UnlockToken values, with carriage returns, line feeds and
 * tabs removed from Token and UnlockToken; every value is empty when its key is missing.
 */
using SolraNor;
using System;

namespace EvdeVio.Response.CheckIn
{
    [Serializable]
    public class TokenUpdateResponse : EvdeVio.Response.CheckIn.CheckInResponse, System.Runtime.Serialization.ISerializable
    {
        #region Private Constructors
        // No default constructor without parameters, obviously
        private TokenUpdateResponse() : base(String.Empty) { }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs a TokenUpdateResponse from the supplied XML fragment found within a plist
        /// </summary>
        /// <param name="xmlCommandNode">The XML fragment found within another parent plist, corresponding to this Response</param>
        public TokenUpdateResponse(string xmlCommandNode) : base(xmlCommandNode)
        {
            // Both checks must pass: the reply must be a check-in, and its check-in kind must be
            // TokenUpdate. An Authenticate check-in is rejected here.
            if ((this.Type != ResponseType.CheckIn) || (this.CheckInType != CheckInResponseType.TokenUpdate))
            {
                throw new ResponseTypeMismatch("Given XML does not represent a valid TokenUpdate Response");
            }
        }

        /// <summary>
        /// Constructs a TokenUpdateResponse subclass from the general Response passed in
        /// </summary>
        /// <param name="r">A base class of Response defining a valid TokenUpdateResponse</param>
        public TokenUpdateResponse(EvdeVio.Response.Response r) : base(r.GetXmlString())
        {
            // The object is rebuilt from the XML text of r and held to the same two checks;
            // deserialization also passes through them via the string constructor.
            if ((this.Type != ResponseType.CheckIn) || (this.CheckInType != CheckInResponseType.TokenUpdate))
            {
                throw new ResponseTypeMismatch("Given Response does not represent a valid TokenUpdate Response");
            }
        }

        /// <summary>
        /// Reconstructs a TokenUpdateResponse from a SerializationInfo object from the serialization store
        /// </summary>
        /// <param name="info">A valid SerializationInfo node</param>
        /// <param name="ctxt">Ignored</param>
        public TokenUpdateResponse(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
            : this(info.GetString("XML")) { }
        #endregion

        #region Token
        /// <summary>
        /// Text string representing the device's push token on the MDM server
        /// </summary>
        public string Token
        {
            // Reads the raw value with GetCustomValue and strips carriage returns, line feeds and
            // tabs, so a value wrapped over several lines comes back as one unbroken string. A
            // missing key gives an empty string.
            get { try { return GetCustomValue("Token").Replace("\r", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty); } catch { return string.Empty; } }
        }
        #endregion

        #region PushMagic
        /// <summary>
        /// Text string representing the device's push magic on the MDM server
        /// </summary>
        public string PushMagic
        {
            // Reads a plain string value with no whitespace stripping; it is empty when PushMagic
            // is absent.
            get { try { return GetStringValue("PushMagic"); } catch { return string.Empty; } }
        }
        #endregion

        #region UnlockToken
        /// <summary>
        /// Text string representing the device's UnlockToken
        /// </summary>
        public string UnlockToken
        {
            // Applies the same raw read and whitespace stripping as Token, returning an empty
            // string when UnlockToken is missing.
            get { try { return GetCustomValue("UnlockToken").Replace("\r", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty); } 
                catch { return string.Empty; } }
        }
        #endregion
    }
}
