/*
 * Adds the general fields every payload carries and makes sure they exist: each constructor fills
 * in any missing key, so later getters do not throw KeyNotPresent. Subclasses reuse these
 * constructors and override PayloadType, which the defaults read through virtual calls.
 */
using System;

namespace SolraNor
{
	[Serializable]
	public class BasicPayload : Payload
	{
        public const string PAYLOAD_TYPE = "unknown";
        
		public string PayloadDescription {
			get { return this.GetStringValue("PayloadDescription"); }
			set { this.SetStringValue("PayloadDescription", value); }
		}
		
		public string PayloadDisplayName {
			get { return this.GetStringValue("PayloadDisplayName"); }
			set { this.SetStringValue("PayloadDisplayName", value); }
		}
		
		public string PayloadIdentifier {
			get { return this.GetStringValue("PayloadIdentifier"); }
			set { this.SetStringValue("PayloadIdentifier", value); }
		}
		
		public string PayloadOrganization {
			get { return this.GetStringValue("PayloadOrganization"); }
			set { this.SetStringValue("PayloadOrganization", value); }
		}

        /// <summary>
        /// Falls back to "unknown" instead of throwing, so it can be read while defaults are still
        /// being filled in.
        /// </summary>
        public virtual string PayloadType {
            get { try { return this.GetStringValue("PayloadType"); } catch(KeyNotPresent) { return PAYLOAD_TYPE; } }
            protected set { this.SetStringValue("PayloadType", value); }
		}
		
		public string PayloadUUID {
			get { return this.GetStringValue("PayloadUUID"); }
			set { this.SetStringValue("PayloadUUID", value); }
		}
		
		public int PayloadVersion {
			get { return this.GetIntValue("PayloadVersion"); }
			set { this.SetIntValue("PayloadVersion", value); }
		}
		
		/// <summary>
		/// Starts from an empty dict. The UUID is generated before the identifier because the
		/// identifier concatenates type and UUID, e.g. "unknown" plus a new GUID, or a subclass's
		/// constant plus the GUID, since PayloadType is virtual.
		/// </summary>
		public BasicPayload() : base()
		{
			if(!KeyPresent("PayloadUUID"))
			{
				this.PayloadUUID = System.Guid.NewGuid().ToString();
			}
			if(!this.KeyPresent("PayloadIdentifier"))
			{
				this.PayloadIdentifier = this.PayloadType + this.PayloadUUID;
			}
			if(!(this.KeyPresent("PayloadDisplayName")))
			{
				this.PayloadDisplayName = string.Empty;
			}
			if(!this.KeyPresent("PayloadOrganization"))
			{
				this.PayloadOrganization = string.Empty;
			}
			if(!this.KeyPresent("PayloadDescription"))
			{
				this.PayloadDescription = string.Empty;
			}
            if (!this.KeyPresent("PayloadType"))
            {
                // Reads the fallback value and writes it back, so the type key is stored
                // explicitly; a subclass stores its own constant through the overridden setter.
                this.PayloadType = this.PayloadType;
            }
			if(!this.KeyPresent("PayloadVersion"))
			{
				this.PayloadVersion = 1;
			}
		}
		
		/// <summary>
		/// Applies the same defaults to parsed XML; keys already present keep their values, so a
		/// loaded payload is completed, never reset.
		/// </summary>
		public BasicPayload(string xmlPayloadNode) : base(xmlPayloadNode)
		{
			if(!KeyPresent("PayloadUUID"))
			{
				this.PayloadUUID = System.Guid.NewGuid().ToString();
			}
			if(!this.KeyPresent("PayloadIdentifier"))
			{
				this.PayloadIdentifier = this.PayloadType + this.PayloadUUID;
			}
			if(!(this.KeyPresent("PayloadDisplayName")))
			{
				this.PayloadDisplayName = string.Empty;
			}
			if(!this.KeyPresent("PayloadOrganization"))
			{
				this.PayloadOrganization = string.Empty;
			}
			if(!this.KeyPresent("PayloadDescription"))
			{
				this.PayloadDescription = string.Empty;
			}
            if (!this.KeyPresent("PayloadType"))
            {
                this.PayloadType = this.PayloadType;
            }
			if(!this.KeyPresent("PayloadVersion"))
			{
				this.PayloadVersion = 1;
			}
		}
		
		/// <summary>
		/// Serializes the source and parses the result again, so the two objects share no XML
		/// nodes.
		/// </summary>
		public BasicPayload(SolraNor.BasicPayload bp) : this(bp.GetXmlString())
		{
		}
		
		public BasicPayload(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) 
			: this(new SolraNor.BasicPayload(info.GetString("XML"))) {}
	}
}
