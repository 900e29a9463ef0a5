/*
 * Builds a SCEP enrollment payload as a BasicPayload whose PayloadContent key holds a nested
 * dictionary. The nested SCEPSettingsPayload models that dictionary, and it in turn holds a
 * SubjectAltName dictionary and a Subject array. Nested levels travel as XML markup. A Set method
 * stores a child object's inner XML under a dict or array key. The matching Get method wraps the
 * stored markup in a root element again and builds a new child object from that string, so changes
 * to a returned child reach the parent only when it is passed back through the Set method.
 */
using System;
using System.Xml;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace SolraNor
{
    /// <summary>
    /// Represents a SCEP auto-cert enrollment payload.
    /// </summary>
    [Serializable]
    public class SCEPPayload : BasicPayload, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// The payload type string that corresponds to this class.
        /// </summary>
        public const string PAYLOAD_TYPE = "com.apple.security.scep";

        /// <summary>
        /// Create a new SCEPPayload.
        /// </summary>
        public SCEPPayload()
            : base()
        {
        }
        /// <summary>
        /// Copies the source payload's XML into this object, then compares the source's PayloadType
        /// with the fixed constant returned by this class's override.
        /// </summary>
        public SCEPPayload(BasicPayload bp)
            : base(bp.GetXmlString())
        {
            // A source whose type string differs from PAYLOAD_TYPE is rejected with
            // PayloadTypeMismatch, even though its XML has already been loaded.
            if (bp.PayloadType != this.PayloadType)
                throw new PayloadTypeMismatch("Payload type mismatch.");
        }

        /// <summary>
        /// Deserialization reads the "XML" entry and routes it through the checking constructor, so
        /// a payload of another type also fails to deserialize.
        /// </summary>
        public SCEPPayload(SerializationInfo info, StreamingContext ctxt)
            : this(new BasicPayload(info.GetString("XML")))
        {
        }

        /// <summary>
        /// The getter always returns the constant, whatever the stored PayloadType key holds. The
        /// setter still forwards to the base so that derived or base code can write the key.
        /// </summary>
        public override string PayloadType
        {
            get
            {
                return SCEPPayload.PAYLOAD_TYPE;
            }
            protected set
            {
                base.PayloadType = value;
            }
        }

        /// <summary>
        /// Reading this property has a side effect. If the key is absent, the getter first stores
        /// an empty dict so that GetCustomValue finds an entry.
        /// </summary>
        protected string PayloadContent
        {
            get
            {
                if (!this.KeyPresent("PayloadContent"))
                    this.PayloadContent = String.Empty;

                return this.GetCustomValue("PayloadContent", true);
            }
            set
            {
                this.SetCustomValue("PayloadContent", "dict", value, true);
            }
        }

        /// <summary>
        /// Replaces the whole nested dictionary with the settings object's current inner XML. Later
        /// edits to that object are not reflected until this is called again.
        /// </summary>
        public void SetPayloadContent(SCEPSettingsPayload ssp)
        {
            this.PayloadContent = ssp.GetInnerXmlString();
        }

        /// <summary>
        /// Wraps the stored markup in a dict element so that it parses as a single-rooted document.
        /// </summary>
        public SCEPSettingsPayload GetSCEPSettingsPayload()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<dict>" + this.PayloadContent + "</dict>");

            // Selecting "/" returns the document node itself. Its InnerXml is the whole
            // "<dict>…</dict>" element, and that is the markup handed to the settings constructor.
            XmlNodeList nodes = doc.SelectNodes("/");

            return (new SCEPSettingsPayload(nodes[0].InnerXml));
        }

        /// <summary>
        /// Models the SCEP settings dictionary. Each property maps to one key, and enum properties
        /// convert to and from the integers stored under those keys.
        /// </summary>
        [Serializable]
        public class SCEPSettingsPayload : SolraNor.Payload
        {
            /// <summary>
            /// Chains to the string constructor with an empty payload. That constructor already
            /// applies the same "Key Type" default.
            /// </summary>
            public SCEPSettingsPayload()
                : this(String.Empty)
            {
                if (!this.KeyPresent("Key Type"))
                    this.KeyType = "RSA";
            }
            public SCEPSettingsPayload(string xmlPayloadNode)
                : base(xmlPayloadNode)
            {
                if (!this.KeyPresent("Key Type"))
                    this.KeyType = "RSA";
            }

            public SCEPSettingsPayload(SerializationInfo info, StreamingContext ctxt) :
                this(info.GetString("XML"))
            {

            }

            /// <summary>
            /// The getter and setter of KeySize map these members to the stored integers 1024 and
            /// 2048.
            /// </summary>
            public enum KeySizes
            {
                B1024,
                B2048
            }

            /// <summary>
            /// KeyUsage stores these members as 0, 1, 4 and 5. Both is stored as 5, which is
            /// Signing's 1 and Encryption's 4 combined.
            /// </summary>
            public enum KeyUsages
            {
                None,
                Signing,
                Encryption,
                Both
            }

            public string URL
            {
                get { return this.GetStringValue("URL"); }
                set { this.SetStringValue("URL", value); }
            }

            public string Name
            {
                get { return this.GetStringValue("Name"); }
                set { this.SetStringValue("Name", value); }
            }

            /// <summary>
            /// Any stored Keysize other than 1024 or 2048 makes the getter throw FormatException.
            /// Reading the property before it is set therefore depends on what GetIntValue returns
            /// for a missing key.
            /// </summary>
            public KeySizes KeySize
            {
                get
                {
                    switch (this.GetIntValue("Keysize"))
                    {
                        case 1024: return KeySizes.B1024;
                        case 2048: return KeySizes.B2048;
                        default:
                            throw new FormatException("KeySize contains an invalid value");
                    }
                }
                // The switch has no default case, so an enum value outside the two declared
                // members writes nothing and leaves any earlier Keysize in place.
                set
                {
                    switch (value)
                    {
                        case KeySizes.B1024: this.SetIntValue("Keysize", 1024);
                            break;
                        case KeySizes.B2048: this.SetIntValue("Keysize", 2048);
                            break;
                    }
                }
            }

            protected string KeyType
            {
                get { return this.GetStringValue("Key Type"); }
                set { this.SetStringValue("Key Type", value); }
            }

            public string Challenge
            {
                get { return this.GetStringValue("Challenge"); }
                set { this.SetStringValue("Challenge", value); }
            }

            /// <summary>
            /// Only the integers 0, 1, 4 and 5 are accepted. For example, a stored 4 reads back as
            /// Encryption, and a stored 2 throws FormatException.
            /// </summary>
            public KeyUsages KeyUsage
            {
                get
                {
                    switch (this.GetIntValue("Key Usage"))
                    {
                        case 0: return KeyUsages.None;
                        case 1: return KeyUsages.Signing;
                        case 4: return KeyUsages.Encryption;
                        case 5: return KeyUsages.Both;
                        default:
                            throw new FormatException("Key Usage contains an invalid value.");
                    }
                }
                // As with KeySize, an undeclared enum value falls through the switch and leaves
                // the stored Key Usage unchanged.
                set
                {
                    switch (value)
                    {
                        case KeyUsages.None: this.SetIntValue("Key Usage", 0);
                            break;
                        case KeyUsages.Signing: this.SetIntValue("Key Usage", 1);
                            break;
                        case KeyUsages.Encryption: this.SetIntValue("Key Usage", 4);
                            break;
                        case KeyUsages.Both: this.SetIntValue("Key Usage", 5);
                            break;
                    }
                }
            }

            public string CAFingerprint
            {
                get { return this.GetCustomValue("CAFingerprint", false); }
                set { this.SetCustomValue("CAFingerprint", "data", value); }
            }

            /// <summary>
            /// Follows the same pattern as PayloadContent: the getter inserts an empty dict under
            /// "SubjectAltName" when the key is missing, then reads it back.
            /// </summary>
            protected string SubjectAltNameXML
            {
                get
                {
                    if (!this.KeyPresent("SubjectAltName"))
                        this.SubjectAltNameXML = String.Empty;

                    return this.GetCustomValue("SubjectAltName", true);
                }
                set
                {
                    this.SetCustomValue("SubjectAltName", "dict", value, true);
                }
            }

            /// <summary>
            /// Stores the alternative-name object's inner XML as the nested dict. Only the most
            /// recent call's content is kept.
            /// </summary>
            public void SetSubjectAltName(SubjectAltName san)
            {
                this.SubjectAltNameXML = san.GetInnerXmlString();
            }

            /// <summary>
            /// Rebuilds a SubjectAltName from the stored markup in the same way that
            /// GetSCEPSettingsPayload does. The "/" node's InnerXml is the wrapped dict element.
            /// </summary>
            public SubjectAltName GetSubjectAltName()
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml("<dict>" + this.SubjectAltNameXML + "</dict>");

                XmlNodeList nodes = doc.SelectNodes("/");

                return (new SubjectAltName(nodes[0].InnerXml));
            }

            /// <summary>
            /// Stored as an "array" key. The getter inserts an empty value first when the key is
            /// missing.
            /// </summary>
            protected string Subject
            {
                get
                {
                    if (!this.KeyPresent("Subject"))
                        this.Subject = String.Empty;

                    return this.GetCustomValue("Subject", true);
                }
                set
                {
                    this.SetCustomValue("Subject", "array", value, true);
                }
            }

            /// <summary>
            /// Converts a list of string lists into nested arrays. For example,
            /// [["C","X"],["O","Y"]] becomes
            /// &lt;array&gt;&lt;array&gt;&lt;string&gt;C&lt;/string&gt;&lt;string&gt;X&lt;/string&gt;&lt;/array&gt;&lt;array&gt;&lt;string&gt;O&lt;/string&gt;&lt;string&gt;Y&lt;/string&gt;&lt;/array&gt;&lt;/array&gt;.
            /// </summary>
            public void SetSubject(List<List<string>> sc)
            {
                XmlDocument doc = new XmlDocument();
                XmlNode n1 = doc.CreateNode(XmlNodeType.Element, "array", null);
                doc.AppendChild(n1);

                foreach (List<string> l1 in sc)
                {
                    XmlNode n2 = doc.CreateNode(XmlNodeType.Element, "array", null);

                    foreach (string s1 in l1)
                    {
                        XmlNode n3 = doc.CreateNode(XmlNodeType.Element, "string", null);
                        n3.InnerText = s1;
                        n2.AppendChild(n3);
                    }

                    // Each inner array is appended to the single root array created above, so the
                    // outer list order is kept.
                    doc.SelectSingleNode("/array").AppendChild(n2);
                }

                // OuterXml keeps the enclosing array element. This is unlike SetCACaps, which
                // stores only the inner XML.
                this.Subject = doc.OuterXml;
            }

            /// <summary>
            /// Parses the stored Subject as it is, without wrapping, because SetSubject stored the
            /// outer array element too. Each second-level array becomes one inner list.
            /// </summary>
            public List<List<string>> GetSubject()
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(this.Subject);

                XmlNodeList o1 = doc.SelectNodes("/array/array");

                List<List<string>> l1 = new List<List<string>>();

                foreach (XmlNode n1 in o1)
                {
                    List<string> l2 = new List<string>();

                    // Every child node of an inner array contributes its InnerText. Child elements
                    // are not checked for the string tag.
                    foreach (XmlNode n2 in n1)
                    {
                        l2.Add(n2.InnerText);
                    }
                    l1.Add(l2);
                }

                return l1;
            }

            /// <summary>
            /// Convenience overload that stores a fixed list of three capability strings:
            /// GETPKIOperation, Renewal and SHA-1.
            /// </summary>
            public void SetCACaps()
            {
                List<string> l1 = new List<string>();
                l1.Add("GETPKIOperation");
                l1.Add("Renewal");
                l1.Add("SHA-1");

                this.SetCACaps(l1);
            }

            /// <summary>
            /// Builds string elements under a temporary array root. Only those elements are kept
            /// afterwards.
            /// </summary>
            public void SetCACaps(List<string> caps)
            {
                XmlDocument doc = new XmlDocument();
                doc.AppendChild(doc.CreateNode(XmlNodeType.Element, "array", null));
                foreach (string s1 in caps)
                {
                    XmlNode n1 = doc.CreateNode(XmlNodeType.Element, "string", null);
                    n1.InnerText = s1;
                    doc.DocumentElement.AppendChild(n1);
                }

                // Stores the root's InnerXml, meaning just the string elements. This is why
                // GetCACaps must wrap the value in an array element again before parsing.
                this.SetCustomValue("GetCACaps", "array", doc.DocumentElement.InnerXml, true);
            }

            /// <summary>
            /// Restores the array root that SetCACaps dropped, then collects the text of each
            /// string element in document order.
            /// </summary>
            public List<string> GetCACaps()
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml("<array>" + this.GetCustomValue("GetCACaps", true) + "</array>");

                XmlNodeList nodes = doc.SelectNodes("/array/string");
                List<string> l1 = new List<string>();
                for (int i = 0; i < nodes.Count; i++)
                {
                    l1.Add(nodes[i].InnerText);
                }

                return l1;
            }

            /// <summary>
            /// Models the alternative-name dictionary nested inside the SCEP settings, with one
            /// string property per name kind.
            /// </summary>
            [Serializable]
            public class SubjectAltName : SolraNor.Payload
            {
                public SubjectAltName()
                    : this(String.Empty)
                {
                }
                public SubjectAltName(string xmlPayloadNode)
                    : base(xmlPayloadNode)
                {
                }

                public SubjectAltName(SerializationInfo info, StreamingContext ctxt) :
                    this(info.GetString("XML"))
                {

                }

                /// <summary>
                /// The setter removes the dNSName, uniformResourceIdentifier and ntPrincipalName
                /// keys before writing, so at that moment rfc822Name is the only one of the four
                /// present. DNSName and UniformResourceIdentifier follow the same pattern for their
                /// own keys.
                /// </summary>
                public string RFC822Name
                {
                    get { return this.GetStringValue("rfc822Name"); }
                    set
                    {
                        this.RemoveValue("dNSName");
                        this.RemoveValue("uniformResourceIdentifier");
                        this.RemoveValue("ntPrincipalName");
                        this.SetStringValue("rfc822Name", value);
                    }
                }

                public string DNSName
                {
                    get { return this.GetStringValue("dNSName"); }
                    set
                    {
                        this.RemoveValue("rfc822Name");
                        this.RemoveValue("uniformResourceIdentifier");
                        this.RemoveValue("ntPrincipalName");
                        this.SetStringValue("dNSName", value);
                    }
                }

                public string UniformResourceIdentifier
                {
                    get { return this.GetStringValue("uniformResourceIdentifier"); }
                    set
                    {
                        this.RemoveValue("rfc822Name");
                        this.RemoveValue("dNSName");
                        this.RemoveValue("ntPrincipalName");
                        this.SetStringValue("uniformResourceIdentifier", value);
                    }
                }

                public string NTPrincipalName
                {
                    get { return this.GetStringValue("ntPrincipalName"); }
                    set
                    {
                        this.SetStringValue("ntPrincipalName", value);
                    }
                }
            }
        }
    }
}
