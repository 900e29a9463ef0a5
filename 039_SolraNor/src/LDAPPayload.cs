/*
 * Represents an LDAP account payload whose account fields are simple keys in the payload XML and
 * whose search settings are kept as an array of dict elements. SetSearchSettings rebuilds that
 * array from the XML of each LDAPSearchSetting, and GetSearchSettings parses the array back into
 * new LDAPSearchSetting objects, each wrapping one dict. The nested LDAPSearchSetting class reads
 * and writes its own keys inside its dict, mapping the scope enum to and from fixed strings. Edits
 * to a returned search setting reach the account only when the list is passed back to
 * SetSearchSettings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Microsoft.Win32;

namespace SolraNor
{
    /// <summary>
    /// Provides the LDAP account configuration
    /// </summary>
    [Serializable]
    public class LDAPPayload : BasicPayload, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// The payload type of LDAP accounts
        /// </summary>
        public const String PAYLOAD_TYPE = "com.apple.ldap.account";

        /// <summary>
        /// Initializes a new instance of "LDAPPayload" class
        /// </summary>
        public LDAPPayload()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of "LDAPPayload" class with a specified basic payload
        /// </summary>
        /// <param name="bp">A basic payload object</param>
        public LDAPPayload(BasicPayload bp)
            : base(bp.GetXmlString())
        {
            // Rejects any source payload whose type differs from the LDAP account constant, after
            // its XML has been copied into this instance.
            if (bp.PayloadType != this.PayloadType)
                throw new PayloadTypeMismatch("Payload type mismatch.");
        }

        /// <summary>
        /// Constructor as required when implementing ISerializable interface
        /// </summary>
        public LDAPPayload(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) 
            : this(new BasicPayload(info.GetString("XML")))
        { }

        /// <summary>
        /// The payload type of LDAP accounts
        /// </summary>
        public override String PayloadType
        {
            get
            {
                // Always the LDAP account type, independent of the XML contents.
                return PAYLOAD_TYPE;
            }
            protected set
            {
                base.PayloadType = value;
            }
        }

        /// <summary>
        /// The LDAP account's description.
        /// </summary>
        public String LDAPAccountDescription
        {
            get
            {
                return GetStringValue("LDAPAccountDescription");
            }
            set
            {
                SetStringValue("LDAPAccountDescription", value);
            }
        }

        /// <summary>
        /// The host name for the LDAP account.
        /// </summary>
        public String LDAPAccountHostName
        {
            get
            {
                return GetStringValue("LDAPAccountHostName");
            }
            set
            {
                SetStringValue("LDAPAccountHostName", value);
            }
        }

        /// <summary>
        /// The user name for the LDAP account.
        /// </summary>
        public String LDAPAccountUsername
        {
            get
            {
                // The stored key is spelled LDAPAccountUserName, with a capital N unlike the
                // property name; the getter and setter both use that spelling.
                return GetStringValue("LDAPAccountUserName");
            }
            set
            {
                SetStringValue("LDAPAccountUserName", value);
            }
        }

        /// <summary>
        /// The password for the LDAP account.
        /// </summary>
        public String LDAPAccountPassword
        {
            get
            {
                return GetStringValue("LDAPAccountPassword");
            }
            set
            {
                SetStringValue("LDAPAccountPassword", value);
            }
        }

        /// <summary>
        /// Enables SSL for the LDAP account.
        /// </summary>
        public Boolean LDAPAccountUseSSL
        {
            get
            {
                return GetBoolValue("LDAPAccountUseSSL");
            }
            set
            {
                SetBoolValue("LDAPAccountUseSSL", value);
            }
        }

        /// <summary>
        /// The search settings for this LDAP account.
        /// </summary>
        protected String LDAPSearchSettings
        {
            get
            {
                // When the key is absent, a read first writes an empty array through the setter,
                // so even reading leaves an LDAPSearchSettings key in the payload.
                if (this.KeyPresent("LDAPSearchSettings") == false) this.LDAPSearchSettings = String.Empty;
                return GetCustomValue("LDAPSearchSettings", true);
            }
            set
            {
                // The string is the inner content of an array value: a run of dict elements with
                // no wrapping element.
                SetCustomValue("LDAPSearchSettings", "array", value, true);
            }
        }

        /// <summary>
        /// Sets the configured LDAP search settings.
        /// </summary>
        /// <param name="lss">A list of LDAPSearchSetting objects</param>
        public void SetSearchSettings(List<LDAPSearchSetting> lss)
        {
            // Clearing first makes the list replace, not extend, whatever search settings were
            // stored; an empty list leaves an empty array.
            this.LDAPSearchSettings = String.Empty;
            foreach (LDAPSearchSetting lsearch in lss)
            {
                // Each append reads the current array text and writes it back with one more dict,
                // so the stored settings keep the list's order.
                this.LDAPSearchSettings += lsearch.GetXmlString();
            }
        }

        /// <summary>
        /// Returns the configured LDAP search settings.
        /// </summary>
        /// <returns>A list of LDAPSearchSetting objects</returns>
        public List<LDAPSearchSetting> GetSearchSettings()
        {
            XmlDocument xDoc = new XmlDocument();
            // The stored text is a sequence of dict elements without a single root, so it is
            // wrapped in an array element to load as one XML document; an empty array yields an
            // empty list.
            xDoc.LoadXml("<array>" + LDAPSearchSettings + "</array>");

            // Only dict elements directly under the wrapper are taken, and each one's outer XML
            // becomes a separate LDAPSearchSetting built from its own copy of the text.
            XmlNodeList xnlDICTs = xDoc.SelectNodes("/array/dict");

            List<LDAPSearchSetting> retVal = new List<LDAPSearchSetting>();
            foreach (XmlNode n in xnlDICTs)
            {
                retVal.Add(new LDAPSearchSetting(n.OuterXml));
            }

            return retVal;
        }

        /// <summary>
        /// Represents a LDAP search setting.
        /// </summary>
        [Serializable]
        public class LDAPSearchSetting : Payload, System.Runtime.Serialization.ISerializable
        {
            /// <summary>
            /// Describes a LDAP search scope.
            /// </summary>
            public enum LDAPScope
            {
                /// <summary>
                /// Base
                /// </summary>
                Base,

                /// <summary>
                /// One Level
                /// </summary>
                OneLevel,

                /// <summary>
                /// Subtree
                /// </summary>
                Subtree
            }

            /// <summary>
            /// Initializes a new instance of "LDAPSearchSetting" class
            /// </summary>
            public LDAPSearchSetting() : this(String.Empty) { }

            /// <summary>
            /// Initializes a new instance of "LDAPSearchSetting" class with a specified XML payload node
            /// </summary>
            /// <param name="xmlPayloadNode">An XML representation of a LDAP search setting</param>
            public LDAPSearchSetting(String xmlPayloadNode)
                : base(xmlPayloadNode)
            { }

            /// <summary>
            /// Constructor as required when implementing ISerializable interface
            /// </summary>
            public LDAPSearchSetting(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) 
                : this(info.GetString("XML"))
            { }

            /// <summary>
            /// Description for this entry in the Search Preferences pane. Defaults to the search base if the description is not provided.
            /// </summary>
            public String LDAPSearchSettingDescription
            {
                get
                {
                    return GetStringValue("LDAPSearchSettingDescription");
                }
                set
                {
                    SetStringValue("LDAPSearchSettingDescription", value);
                }
            }

            /// <summary>
            /// The search scope. Defaults to Base.
            /// </summary>
            public LDAPScope LDAPSearchSettingScope
            {
                get
                {
                    // Only the three fixed scope strings are recognised; any other stored text
                    // falls through to the FormatException below.
                    switch(GetStringValue("LDAPSearchSettingScope"))
                    {
                        case "LDAPSearchSettingScopeBase": return LDAPScope.Base;
                        case "LDAPSearchSettingScopeOneLevel": return LDAPScope.OneLevel;
                        case "LDAPSearchSettingScopeSubtree": return LDAPScope.Subtree;
                    }
                    throw new FormatException("LDAPSearchSettingScope contains an invalid value");
                }
                set
                {
                    // Each enum member is written as its fixed key string, the same three the
                    // getter accepts.
                    switch(value)
                    {
                        case LDAPScope.Base: SetStringValue("LDAPSearchSettingScope", "LDAPSearchSettingScopeBase"); break;
                        case LDAPScope.OneLevel: SetStringValue("LDAPSearchSettingScope", "LDAPSearchSettingScopeOneLevel"); break;
                        case LDAPScope.Subtree: SetStringValue("LDAPSearchSettingScope", "LDAPSearchSettingScopeSubtree"); break;
                    }
                }
            }

            /// <summary>
            /// The top level of the search. Typically of the form DC=company, DC=com.
            /// </summary>
            public String LDAPSearchSettingSearchBase
            {
                get
                {
                    return GetStringValue("LDAPSearchSettingSearchBase");
                }
                set
                {
                    SetStringValue("LDAPSearchSettingSearchBase", value);
                }
            }
        }
    }
}
