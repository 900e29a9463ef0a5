/*
 * Wraps a device's profile-list response and turns its nested property-list XML into objects. The
 * constructors hand the XML to the base Response and then reject anything whose Type is not
 * ProfileList. Profiles takes the ProfileList value as raw XML, gives it an array root and builds
 * one Profile per top-level dict. Each Profile reads its own keys through the inherited Payload
 * getters and expands PayloadContent and SignerCertificates the same way. Every list property
 * parses again on each access, so nothing is cached between calls and changes to the lists are not
 * written back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Serialization;
using System.Security.Permissions;
using SolraNor;

namespace EvdeVio.Response
{
    /// <summary>
    /// Wrapper response class for ProfileListResponse
    /// </summary>
    [Serializable]
    public class ProfileListResponse : Response, ISerializable
    {
        /// <summary>
        /// Not callable from outside, so every instance comes from a public constructor that checks
        /// the response type.
        /// </summary>
        private ProfileListResponse() : base(string.Empty) { }

        /// <summary>
        /// Base Constructor accepting the inner node of the response XML as a string.
        /// </summary>
        /// <param name="xmlCommandNode">string representation of the inner &lt;dict&gt; XML node </param>
        public ProfileListResponse(string xmlCommandNode): base(xmlCommandNode)
        {
            // The base constructor has already parsed the XML, so Type reflects its content; a
            // mismatch throws instead of leaving a wrongly typed object.
            if (this.Type != ResponseType.ProfileList)
            {
                throw new ResponseTypeMismatch("Given XML does not represent a valid ProfileList Response");
            }
        }

        /// <summary>
        /// Constructor accepting a Response object and cloning it into a ProfileListResponse object
        /// </summary>
        /// <param name="r">Source Response object</param>
        public ProfileListResponse(Response r) : base(r.GetXmlString())
        {
            // The source response is turned back into its XML string and parsed afresh, then
            // checked exactly as in the string constructor.
            if (this.Type != ResponseType.ProfileList)
            {
                throw new ResponseTypeMismatch("Given Response does not represent a valid ProfileList Response");
            }
        }

        #region Serialization
        /// <summary>
        /// Constructor assuring ISerializable support
        /// </summary>
        /// <param name="info">Serialization information structure</param>
        /// <param name="ctxt">Serialization Context structure</param>
        public ProfileListResponse(SerializationInfo info, StreamingContext ctxt): this(info.GetString("XML")) { }
        #endregion

        /// <summary>
        /// Constructs and returns the ProfileList custom value from the payload dictionary.
        /// The value is only made avaiilable in its XML form and needs to be drilled down further for its contents (via Profiles)
        /// </summary>
        protected string ProfileList
        {
            get
            {
                // A missing key yields an empty string, which makes Profiles return an empty list
                // instead of failing.
                if(!(KeyPresent("ProfileList")))
                {
                    return string.Empty;
                }
                return GetCustomValue("ProfileList" ,true);
            }
        }

        /// <summary>
        /// Constructs and exposes the Profile payload as a List
        /// </summary>
        public List<Profile> Profiles
        {
            get
            {
                XmlDocument xd = new XmlDocument();
                // A fragment with several sibling dicts is not a well-formed document, so it gets
                // a single array root; two profiles "<dict>…</dict><dict>…</dict>" become
                // "<array><dict>…</dict><dict>…</dict></array>", while an empty value gives
                // "<array></array>".
                xd.LoadXml("<array>" + ProfileList + "</array>");
                // Only dicts directly under the root are taken; dicts nested deeper stay inside
                // their parent's markup and are reached through Payloads.
                XmlNodeList xn = xd.SelectNodes("/array/dict");
                List<Profile> profiles = new List<Profile>();
                foreach(XmlNode n in xn)
                {
                    // OuterXml keeps the enclosing dict tags, which is the form the Profile
                    // constructor is given.
                    profiles.Add(new Profile(n.OuterXml));
                }
                return profiles;
            }
        }     

        /// <summary>
        /// Represents a custom parser for the canned payload on the Profile list
        /// </summary>
        [Serializable]
        public class Profile : Payload, ISerializable
        {
            /// <summary>
            /// Keeps outside code from creating a Profile without XML; the public constructors
            /// always receive a dict node.
            /// </summary>
            private Profile()
                : base(string.Empty)
            { }

            /// <summary>
            /// Primary constructor
            /// </summary>
            /// <param name="xmlCommandNode">XML node to base the command off of, wrapped in &lt;dict&gt; tags</param>
            public Profile(string xmlCommandNode)
                : base(xmlCommandNode)
            { }

            #region ISerialization
            /// <summary>
            /// Constructor assuring ISerializable support
            /// </summary>
            /// <param name="info">Serialization information structure</param>
            /// <param name="ctxt">Serialization Context structure</param>
            public Profile(SerializationInfo info, StreamingContext ctxt)
                : this(info.GetString("XML"))
            { }
            #endregion

            #region Standard Profile Getters
            /// <summary>
            /// Any exception from the lookup is swallowed and reported as false, so an absent or
            /// unreadable key looks the same as an explicit false.
            /// </summary>
            public bool HasRemovalPasscode
            {
                get
                {
                    try
                    {
                        return GetBoolValue("HasRemovalPasscode");
                    }
                    catch
                    {
                        return false;
                    }
                }
            }
            
            
            public bool IsEncrypted
            {
                get
                {
                    try
                    {
                        return GetBoolValue("IsEncrypted");
                    }
                    catch
                    {
                        return false;
                    }
                }
            }

            public bool IsManaged
            {
                get
                {
                    try
                    {
                        return GetBoolValue("IsManaged");
                    }
                    catch
                    {
                        return false;
                    }
                }
            }

            /// <summary>
            /// Like the other string getters, a failed lookup returns an empty string, so callers
            /// cannot tell a missing key from an empty value.
            /// </summary>
            public string PayloadDescription
            {
                get
                {
                    try
                    {
                        return GetStringValue("PayloadDescription");
                    }
                    catch
                    {
                        return string.Empty;
                    }
                }
            }

            public string PayloadOrganization
            {
                get
                {
                    try
                    {
                        return GetStringValue("PayloadOrganization");
                    }
                    catch
                    {
                        return string.Empty;
                    }
                }
            }


            public string PayloadType
            {
                get
                {
                    try
                    {
                        return GetStringValue("PayloadType");
                    }
                    catch
                    {
                        return string.Empty;
                    }
                }
            }


            public string PayloadDisplayName
            {
                get
                {
                    try
                    {
                        return GetStringValue("PayloadDisplayName");
                    }
                    catch
                    {
                        return string.Empty;
                    }
                }
            }

            public string PayloadIdentifier
            {
                get
                {
                    try
                    {
                        return GetStringValue("PayloadIdentifier");
                    }
                    catch
                    {
                        return string.Empty;
                    }
                }
            }
            

            public bool PayloadRemovalDisallowed
            {
                get
                {
                    try
                    {
                        return GetBoolValue("PayloadRemovalDisallowed");
                    }
                    catch
                    {
                        return false;
                    }
                }
            }

            public string PayloadUUID
            {
                get
                {
                    try
                    {
                        return GetStringValue("PayloadUUID");
                    }
                    catch
                    {
                        return string.Empty;
                    }
                }
            }

            public int PayloadVersion
            {
                get
                {
                    try
                    {
                        return GetIntValue("PayloadVersion");
                    }
                    catch
                    {
                        // int.MinValue marks a missing or unreadable version and cannot collide
                        // with a real version such as 1, so check for it before comparing
                        // versions.
                        return int.MinValue;
                    }
                }
            }


            /// <summary>
            /// Constructs and returns the PayloadContent custom value from the payload dictionary.
            /// The value is only made avaiilable in its XML form and needs to be drilled down further for its contents (via Payloads)
            /// </summary>
            protected string PayloadContent
            {
                get
                {
                    // Without the key, Payloads wraps nothing and returns an empty list.
                    if(!(KeyPresent("PayloadContent")))
                    {
                        return string.Empty;
                    }
                    return GetCustomValue("PayloadContent" ,true);
                }
            }

            /// <summary>
            /// Constructs and exposes the PayloadContent payload as a List
            /// </summary>
            public List<Profile> Payloads
            {
                get
                {
                    List<Profile> pList = new List<Profile>();
                    XmlDocument xd = new XmlDocument();
                    // Children are built as Profile objects too, so each has the same getters and
                    // its own Payloads, letting nesting be followed to any depth.
                    xd.LoadXml("<array>" + this.PayloadContent + "</array>");
                    XmlNodeList xn = xd.SelectNodes("/array/dict");
                    foreach(XmlNode n in xn)
                    {
                        pList.Add(new Profile(n.OuterXml));
                    }

                    return pList;
                }
            }

            /// <summary>
            /// Constructs and returns the SignerCertificates custom value from the payload dictionary.
            /// The value is only made avaiilable in its XML form and needs to be drilled down further for its contents (via SignerCertificates)
            /// </summary>
            protected string SignerCertificatesXML
            {
                get
                {
                    // Without the key, SignerCertificates returns an empty list.
                    if (!(KeyPresent("SignerCertificates")))
                    {
                        return string.Empty;
                    }
                    return GetCustomValue("SignerCertificates", true);
                }
            }

            /// <summary>
            /// Constructs and exposes the SignerCertificates payload as a List
            /// </summary>
            public List<MDMCertificate> SignerCertificates
            {
                get
                {
                    XmlDocument xd = new XmlDocument();
                    xd.LoadXml("<array>" + SignerCertificatesXML + "</array>");
                    // Certificates sit in the array as data elements rather than dicts, so data is
                    // selected here.
                    XmlNodeList xn = xd.SelectNodes("/array/data");
                    List<MDMCertificate> certificates = new List<MDMCertificate>();
                    foreach (XmlNode n in xn)
                    {
                        // Each data element is placed in a one-key dict under Data, giving
                        // MDMCertificate a dict to parse; the base64 text is passed on without
                        // being decoded here.
                        certificates.Add(new MDMCertificate("<dict><key>Data</key>" + n.OuterXml + "</dict>"));
                    }
                    return certificates;
                }
            }
           
            #endregion
        }
    }
}
