/*
 * Parses a provisioning-profile list reply. The constructors insist on the ProvisioningProfileList
 * response type. ProvisioningProfiles wraps the raw array fragment in an <array> root and builds
 * one ProvisioningProfile per dict in it, rebuilt on every read. The profile getters never throw:
 * strings fall back to an empty string and the expiry date to DateTime.MinValue.
 */
using SolraNor;
using System;
using System.Collections.Generic;
using System.Xml;

namespace EvdeVio.Response
{
    [Serializable]
    public class ProvisioningProfileListResponse : EvdeVio.Response.Response, System.Runtime.Serialization.ISerializable
    {
        public ProvisioningProfileListResponse(string xmlCommandNode) : base(xmlCommandNode)
        {
            if (this.Type != ResponseType.ProvisioningProfileList)
            {
                throw new ResponseTypeMismatch("Given XML does not represent a valid ProvisioningProfileList Response");
            }
        }

        public ProvisioningProfileListResponse(EvdeVio.Response.Response r) : base(r.GetXmlString())
        {
            if (this.Type != ResponseType.ProvisioningProfileList)
            {
                throw new ResponseTypeMismatch("Given Response does not represent a valid ProvisioningProfileList Response");
            }
        }

        public ProvisioningProfileListResponse(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
            : this(info.GetString("XML")) { }

        public List<ProvisioningProfile> ProvisioningProfiles
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml("<array>" + GetCustomValue("ProvisioningProfileList", true) + "</array>");
                List<ProvisioningProfile> retVal = new List<ProvisioningProfile>();
                foreach (XmlNode node in doc.SelectNodes("/array/dict"))
                {
                    retVal.Add(new ProvisioningProfile(node.OuterXml));
                }
                return retVal;
            }
        }

        /// <summary>
        /// One provisioning profile from the ProvisioningProfileList
        /// </summary>
        [Serializable]
        public class ProvisioningProfile : SolraNor.Payload, System.Runtime.Serialization.ISerializable
        {
            public ProvisioningProfile(string xmlCommandNode) : base(xmlCommandNode) { }

            public ProvisioningProfile(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
                : this(info.GetString("XML")) { }

            public string Name
            {
                get { try { return GetStringValue("Name"); } catch { return string.Empty; } }
            }

            public string UUID
            {
                get { try { return GetStringValue("UUID"); } catch { return string.Empty; } }
            }

            /// <summary>
            /// The plist date (ISO 8601, UTC) as a UTC DateTime.
            /// </summary>
            public DateTime ExpiryDate
            {
                get { try { return XmlConvert.ToDateTime(GetStringValue("ExpiryDate"), XmlDateTimeSerializationMode.Utc); } catch { return DateTime.MinValue; } }
            }
        }
    }
}
