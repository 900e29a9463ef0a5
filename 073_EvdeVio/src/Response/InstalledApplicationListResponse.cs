/*
 * Parses an installed-application list reply. The constructors insist on the
 * InstalledApplicationList response type. InstalledApplications wraps the raw array fragment in an
 * <array> root and builds one InstalledApplication per dict in it, rebuilt on every read. The
 * application getters never throw: strings fall back to an empty string and sizes to
 * long.MinValue.
 */
using SolraNor;
using System;
using System.Collections.Generic;
using System.Xml;

namespace EvdeVio.Response
{
    [Serializable]
    public class InstalledApplicationListResponse : EvdeVio.Response.Response, System.Runtime.Serialization.ISerializable
    {
        public InstalledApplicationListResponse(string xmlCommandNode) : base(xmlCommandNode)
        {
            if (this.Type != ResponseType.InstalledApplicationList)
            {
                throw new ResponseTypeMismatch("Given XML does not represent a valid InstalledApplicationList Response");
            }
        }

        public InstalledApplicationListResponse(EvdeVio.Response.Response r) : base(r.GetXmlString())
        {
            if (this.Type != ResponseType.InstalledApplicationList)
            {
                throw new ResponseTypeMismatch("Given Response does not represent a valid InstalledApplicationList Response");
            }
        }

        public InstalledApplicationListResponse(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
            : this(info.GetString("XML")) { }

        public List<InstalledApplication> InstalledApplications
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml("<array>" + GetCustomValue("InstalledApplicationList", true) + "</array>");
                List<InstalledApplication> retVal = new List<InstalledApplication>();
                foreach (XmlNode node in doc.SelectNodes("/array/dict"))
                {
                    retVal.Add(new InstalledApplication(node.OuterXml));
                }
                return retVal;
            }
        }

        /// <summary>
        /// One application from the InstalledApplicationList
        /// </summary>
        [Serializable]
        public class InstalledApplication : SolraNor.Payload, System.Runtime.Serialization.ISerializable
        {
            public InstalledApplication(string xmlCommandNode) : base(xmlCommandNode) { }

            public InstalledApplication(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
                : this(info.GetString("XML")) { }

            public string Name
            {
                get { try { return GetStringValue("Name"); } catch { return string.Empty; } }
            }

            public string Identifier
            {
                get { try { return GetStringValue("Identifier"); } catch { return string.Empty; } }
            }

            public string Version
            {
                get { try { return GetStringValue("Version"); } catch { return string.Empty; } }
            }

            public long BundleSize
            {
                get { try { return Int64.Parse(GetStringValue("BundleSize")); } catch { return long.MinValue; } }
            }

            public long DynamicSize
            {
                get { try { return Int64.Parse(GetStringValue("DynamicSize")); } catch { return long.MinValue; } }
            }
        }
    }
}
