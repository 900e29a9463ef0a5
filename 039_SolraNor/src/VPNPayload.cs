/*
 * Models the VPN payload of a configuration profile as a key-value dictionary held by the
 * BasicPayload and Payload base classes, with typed properties that translate between .NET values
 * and stored strings, integers, booleans, data and nested dictionaries. Top-level keys such as
 * UserDefinedName, VPNType and VPNSubType live directly on VPNPayload. Proxies, IPv4, IPSec, PPP,
 * VPN and VendorConfig are each kept as the raw inner XML of a nested dict. Each nested dict has a
 * companion payload class: a Get method parses the stored XML into a fresh, detached instance, and
 * a matching Set method writes that instance's inner XML back. Several setters depend on an
 * earlier value, so AuthenticationMethod must be set before SharedSecret, LocalIdentifier before
 * HybridAuthentication, and VPNSubType Custom before CustomVPNSubTypeIdentifier.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace SolraNor
{
    /// <summary>
    /// Serializable payload whose type is fixed to com.apple.vpn.managed; the serialization
    /// constructor expects the whole payload as one XML string stored under the name XML.
    /// </summary>
    [Serializable]
    public class VPNPayload : BasicPayload, ISerializable
    {
        /// <summary>
        /// Type identifier returned by the PayloadType override and compared against when a generic
        /// BasicPayload is converted into a VPNPayload.
        /// </summary>
        public static string PAYLOAD_TYPE = "com.apple.vpn.managed";

        public VPNPayload()
            : base()
        {
        }

        /// <summary>
        /// Converts a generic payload by round-tripping it through its XML text, so the new object
        /// is built from a string and shares no storage with bp.
        /// </summary>
        public VPNPayload(BasicPayload bp)
            : base(bp.GetXmlString())
        {
            // The check runs after the base constructor has parsed the XML. Because the overridden
            // getter always returns PAYLOAD_TYPE, this compares bp's type against
            // com.apple.vpn.managed and throws PayloadTypeMismatch for anything else.
            if (bp.PayloadType != this.PayloadType)
                throw new PayloadTypeMismatch("Payload type mismatch.");
        }

        /// <summary>
        /// Reads the XML string stored under XML, wraps it in a BasicPayload and routes through the
        /// constructor above, so a serialized payload of another type is rejected with
        /// PayloadTypeMismatch as well.
        /// </summary>
        public VPNPayload(SerializationInfo info, StreamingContext ctxt)
            : this(new BasicPayload((string)info.GetString("XML")))
        {
        }

        /// <summary>
        /// The getter ignores any stored value and always reports the constant, so callers see
        /// com.apple.vpn.managed even if the underlying dictionary holds different text; the
        /// protected setter still writes through to the base.
        /// </summary>
        public override string PayloadType
        {
            get
            {
                return PAYLOAD_TYPE;
            }

            protected set
            {
                base.PayloadType = value;
            }
        }

        /// <summary>
        /// The name that appears in the connection list of Network Settings and the VPN menu in the menu bar
        /// </summary>
        public string UserDefinedName
        {
            get
            {
                return GetStringValue("UserDefinedName");
            }
            set
            {
                SetStringValue("UserDefinedName", value);
            }
        }

        /// <summary>
        /// Member names match the stored VPNType strings exactly; the getter and setter translate
        /// by spelling, so adding a member needs a case in both switches or it can neither be read
        /// nor written.
        /// </summary>
        public enum VPNTypes { L2TP, PPTP, IPSec, VPN };

        /// <summary>
        /// VPN types
        /// </summary>
        public VPNTypes VPNType
        {
            get
            {
                // The comparison is exact and case-sensitive: a stored ipsec, or any text other
                // than the four names, raises FormatException rather than falling back to a
                // default.
                switch (GetStringValue("VPNType"))
                {
                    case "L2TP":
                        return VPNTypes.L2TP;
                    case "PPTP":
                        return VPNTypes.PPTP;
                    case "IPSec":
                        return VPNTypes.IPSec;
                    case "VPN":
                        return VPNTypes.VPN;
                    default:
                        throw new FormatException("VPNType contains an invalid value");
                }
            }
            set
            {
                // A value outside the four named members, reachable only through a cast, matches
                // no case and leaves the stored VPNType unchanged without an error.
                switch (value)
                {
                    case VPNTypes.L2TP:
                        SetStringValue("VPNType", "L2TP");
                        break;
                    case VPNTypes.PPTP:
                        SetStringValue("VPNType", "PPTP");
                        break;
                    case VPNTypes.IPSec:
                        SetStringValue("VPNType", "IPSec");
                        break;
                    case VPNTypes.VPN:
                        SetStringValue("VPNType", "VPN");
                        break;
                }
            }
        }

        /// <summary>
        /// None stands for the absent VPNSubType key and Custom for any plug-in identifier other
        /// than the three known ones.
        /// </summary>
        public enum VPNSubTypes { None, Cisco, Juniper, F5Edge, Custom };

        /// <summary>
        /// Applies only to IPsec-based VPN payloads (currently F5 Firmware 11.2.0 or earlier).
        /// VPN Subtype
        /// </summary>
        public VPNSubTypes VPNSubType
        {
            get
            {
                // An absent key reads as None, and the None setter removes the key, so None is
                // never stored as text.
                if (KeyPresent("VPNSubType") == false)
                    return VPNSubTypes.None;

                // Only the three known identifiers map to named members; every other stored
                // string, including the placeholder Custom written by the setter and any
                // identifier written through CustomVPNSubTypeIdentifier, falls through to Custom.
                switch (GetStringValue("VPNSubType"))
                {
                    case "net.juniper.sslvpn":
                        return VPNSubTypes.Juniper;

                    case "com.cisco.anyconnect.applevpn.plugin":
                        return VPNSubTypes.Cisco;

                    case "com.f5.F5-Edge-Client.vpnplugin":
                        return VPNSubTypes.F5Edge;
                }

                return VPNSubTypes.Custom;
            }
            set
            {
                switch (value)
                {
                    case VPNSubTypes.Juniper:
                        SetStringValue("VPNSubType", "net.juniper.sslvpn");
                        break;

                    case VPNSubTypes.Cisco:
                        SetStringValue("VPNSubType", "com.cisco.anyconnect.applevpn.plugin");
                        break;

                    case VPNSubTypes.F5Edge:
                        SetStringValue("VPNSubType", "com.f5.F5-Edge-Client.vpnplugin");
                        break;

                    // Writes the placeholder text Custom so that the getter reports Custom and
                    // CustomVPNSubTypeIdentifier's guard passes; that property then replaces the
                    // placeholder with the real identifier in the same key.
                    case VPNSubTypes.Custom:
                        SetStringValue("VPNSubType", "Custom");
                        break;

                    case VPNSubTypes.None:
                        RemoveValue("VPNSubType");
                        break;
                }
            }
        }

        /// <summary>
        /// Applies only to IPsec-based custom VPN plugins
        /// Identifier for a custom VPN plug-in. Only valid with VPNType of IPSec.
        /// </summary>
        public string CustomVPNSubTypeIdentifier
        {
            // Returns whatever VPNSubType holds, so when read it can also yield one of the three
            // known vendor identifiers, or the placeholder Custom if no identifier was written
            // yet.
            get
            {
                return GetStringValue("VPNSubType");
            }
            set
            {
                // The guard reads VPNSubType through its getter, so any unrecognized stored text
                // already counts as Custom. Example: after setting VPNSubType to Custom, setting
                // this to plugin.a stores plugin.a and VPNSubType still reads Custom; setting it
                // to net.juniper.sslvpn would instead make VPNSubType read Juniper.
                if (this.VPNSubType != VPNSubTypes.Custom)
                    throw new KeyNotValidInCurrentState("CustomVPNSubTypeIdentifier cannot be set unless the property VPNSubType is set to VPNSubTypes.Custom");

                SetStringValue("VPNSubType", value);
            }
        }

        #region  Proxies - optional dictionary
        /// <summary>
        /// The Proxies dictionary provides configuration details for all of 
        /// the available forms of a device's proxy server.
        /// </summary>
        protected string Proxies
        {
            // Reading creates an empty Proxies dict when the key is missing, so even a read-only
            // call such as GetProxiesPayload adds the key to the profile. The value is the dict's
            // inner XML, without the enclosing dict tags.
            get
            {
                if (this.KeyPresent("Proxies") == false)
                {
                    Proxies = String.Empty;
                }

                return GetCustomValue("Proxies", true);
            }
            set
            {
                SetCustomValue("Proxies", "dict", value, true);
            }
        }

        /// <summary>
        /// Copies the nested payload's inner XML at the moment of the call, replacing the whole
        /// Proxies dict; later edits to pp are not seen until this is called again.
        /// </summary>
        public void SetProxiesPayload(ProxiesPayload pp)
        {
            this.Proxies = pp.GetInnerXmlString();
        }

        /// <summary>
        /// Wraps the stored inner XML in a dict element, parses it and selects the document node;
        /// that node's InnerXml is the whole dict element, so stored text X becomes
        /// &lt;dict&gt;X&lt;/dict&gt; for the new ProxiesPayload. The result is detached: changes
        /// to it must be written back with SetProxiesPayload. Stored text that is not well-formed
        /// makes LoadXml throw XmlException.
        /// </summary>
        public ProxiesPayload GetProxiesPayload()
        {
            XmlDocument x = new XmlDocument();
            x.LoadXml("<dict>" + this.Proxies + "</dict>");
            XmlNodeList tests = x.SelectNodes(@"/");

            return new ProxiesPayload(tests[0].InnerXml);
        }

        #region ProxiesPayload
        /// <summary>        
        /// The ProxiesPayload dictionary provides configuration details for all of 
        /// the available forms of a device's proxy server.
        ///  </summary>
        [Serializable()]
        public class ProxiesPayload : Payload
        {
            /// <summary>
            /// The parameterless and serialization constructors both funnel into the string
            /// constructor, the serialization one reading the XML string stored under XML.
            /// </summary>
            public ProxiesPayload()
                : this(String.Empty)
            {
            }

            public ProxiesPayload(String xmlPayloadNode)
                : base(xmlPayloadNode)
            {
            }

            public ProxiesPayload(SerializationInfo info, StreamingContext ctxt)
                : this((String)info.GetString("XML"))
            {
            }

            /// <summary>
            /// Defines whether the HTTP proxy is enabled.
            /// </summary>
            public bool HTTPEnable
            {
                get
                {
                    // Flags in this class are stored as integers: true is written as 1 and false
                    // as 0, and on reading any non-zero integer counts as true.
                    return Convert.ToBoolean(this.GetIntValue("HTTPEnable"));
                }
                set
                {
                    SetIntValue("HTTPEnable", Convert.ToInt32(value));
                }
            }

            /// <summary>
            /// Port number used for HTTP proxy.
            /// </summary>
            public UInt16 HTTPPort
            {
                get
                {
                    // Convert.ToUInt16 throws OverflowException when the stored number is negative
                    // or above 65535, before the following check is reached; a stored 8080 comes
                    // back as 8080.
                    UInt16 port = Convert.ToUInt16(this.GetIntValue("HTTPPort"));

                    if (port < 0 || port > 65536)
                        throw new System.FormatException("Port number must be between 1 and 65535 inclusive.");

                    return port;
                }
                set
                {
                    if (value < 0 || value > 65536)
                        throw new ArgumentOutOfRangeException("Port number must be between 1 and 65535 inclusive.");

                    // The UInt16 is widened to an integer for storage through SetIntValue, the
                    // same integer form the getter converts back.
                    SetIntValue("HTTPPort", value);
                }
            }

            /// <summary>
            /// Proxy server for HTTP
            /// </summary>
            public string HTTPProxy
            {
                get
                {
                    return GetStringValue("HTTPProxy");
                }
                set
                {
                    SetStringValue("HTTPProxy", value);
                }
            }

            /// <summary>
            /// Password for proxy authentication (if authentication is used).
            /// Requires HTTPProxyUsername
            /// </summary>
            public string HTTPProxyPassword
            {
                get
                {
                    return GetStringValue("HTTPProxyPassword");
                }
                set
                {
                    SetStringValue("HTTPProxyPassword", value);
                }
            }

            /// <summary>
            /// Username for proxy authentication, if proxy authentication is used.
            /// Requires HTTPProxyPassword 
            /// </summary>
            public string HTTPProxyUsername
            {
                get
                {
                    return GetStringValue("HTTPProxyUsername");
                }
                set
                {
                    SetStringValue("HTTPProxyUsername", value);
                }
            }

            /// <summary>
            /// Defines whether the HTTPS proxy is enabled.
            /// </summary>
            public bool HTTPSEnable
            {
                get
                {
                    // Integer-encoded like HTTPEnable: 1 for true, 0 for false, any non-zero read
                    // back as true.
                    return Convert.ToBoolean(this.GetIntValue("HTTPSEnable"));
                }
                set
                {
                    SetIntValue("HTTPSEnable", Convert.ToInt32(value));
                }
            }

            /// <summary>
            /// Port number used for HTTPS proxy.
            /// </summary>
            public UInt16 HTTPSPort
            {
                get
                {
                    // Same conversion as HTTPPort: a stored number outside 0 to 65535 fails inside
                    // Convert.ToUInt16 with OverflowException.
                    UInt16 port = Convert.ToUInt16(this.GetIntValue("HTTPSPort"));

                    if (port < 0 || port > 65536)
                        throw new System.FormatException("Port number must be between 1 and 65535 inclusive.");

                    return port;
                }
                set
                {
                    if (value < 0 || value > 655536)
                        throw new ArgumentException("Port number must be between 1 and 65535 inclusive.");

                    // Stored as a plain integer, the form the getter reads back.
                    SetIntValue("HTTPSPort", value);
                }
            }

            /// <summary>
            /// Proxy server for HTTPS.
            /// </summary>
            public string HTTPSProxy
            {
                get
                {
                    return GetStringValue("HTTPSProxy");
                }
                set
                {
                    SetStringValue("HTTPSProxy", value);
                }
            }

            /// <summary>
            /// Defines whether the device will use a proxy auto configuration file
            /// </summary>
            public bool ProxyAutoConfigEnable
            {
                get
                {
                    // Integer-encoded flag; this class does not require ProxyAutoConfigURLString
                    // to be set when the flag is true, nor clear it when false.
                    return Convert.ToBoolean(this.GetIntValue("ProxyAutoConfigEnable"));
                }
                set
                {
                    SetIntValue("ProxyAutoConfigEnable", Convert.ToInt32(value));
                }
            }

            /// <summary>
            /// URL for a file from which the proxy settings can be fetched.
            /// </summary>
            public string ProxyAutoConfigURLString
            {
                get
                {
                    return GetStringValue("ProxyAutoConfigURLString");
                }
                set
                {
                    SetStringValue("ProxyAutoConfigURLString", value);
                }
            }

            /// <summary>
            /// Defines whether the device will try and fetch the proxy auto configuration file
            /// by using DHCP.
            /// </summary>
            public bool ProxyAutoDiscoveryEnable
            {
                get
                {
                    // Integer-encoded flag, independent of ProxyAutoConfigEnable; both can be
                    // stored as 1 at the same time.
                    return Convert.ToBoolean(this.GetIntValue("ProxyAutoDiscoveryEnable"));
                }
                set
                {
                    SetIntValue("ProxyAutoDiscoveryEnable", Convert.ToInt32(value));
                }
            }
        }
        #endregion
        #endregion
        #region IPv4 - optional dictionary
        /// <summary>
        /// The IPv4 dictionary contains keys related to the settings for a device’s IPv4 networking.
        /// </summary>
        protected string IPv4
        {
            // Same lazy creation as Proxies: reading adds an empty IPv4 dict if none exists.
            get
            {
                if (this.KeyPresent("IPv4") == false)
                {
                    IPv4 = String.Empty;
                }

                return GetCustomValue("IPv4", true);
            }
            set
            {
                SetCustomValue("IPv4", "dict", value, true);
            }
        }

        /// <summary>
        /// Replaces the whole IPv4 dict with the inner XML of pp as it is at the moment of the
        /// call.
        /// </summary>
        public void SetIPv4Payload(IPv4Payload pp)
        {
            this.IPv4 = pp.GetInnerXmlString();
        }

        /// <summary>
        /// Same wrap-and-parse path as GetProxiesPayload, yielding a detached IPv4Payload built
        /// from &lt;dict&gt;stored text&lt;/dict&gt;.
        /// </summary>
        public IPv4Payload GetIPv4Payload()
        {
            XmlDocument x = new XmlDocument();
            x.LoadXml("<dict>" + this.IPv4 + "</dict>");
            XmlNodeList tests = x.SelectNodes(@"/");

            return new IPv4Payload(tests[0].InnerXml);
        }

        #region IPv4Payload
        /// <summary>
        /// IPv4Payload contains keys related to the settings for a device’s IPv4 networking.
        /// </summary>
        [Serializable()]
        public class IPv4Payload : Payload, ISerializable
        {
            public IPv4Payload()
                : this(String.Empty)
            {
            }

            public IPv4Payload(String xmlPayloadNode)
                : base(xmlPayloadNode)
            {
            }

            /// <summary>
            /// Rebuilds the nested payload from the XML string stored under XML by way of the
            /// string constructor.
            /// </summary>
            public IPv4Payload(SerializationInfo info, StreamingContext ctxt)
                : this((String)info.GetString("XML"))
            {
            }

            /// <summary>
            /// Defines whether an interface will be assigned a route. Not all interfaces use this.
            /// </summary>
            public bool OverridePrimary
            {
                get
                {
                    // Stored as integer 1 or 0 and read back with any non-zero value meaning true.
                    return Convert.ToBoolean(this.GetIntValue("OverridePrimary"));
                }
                set
                {
                    SetIntValue("OverridePrimary", Convert.ToInt32(value));
                }
            }
        }
        #endregion
        #endregion
        #region IPSec - optional dictionary
        /// <summary>
        /// The IPSec dictionary contains keys related to the settings for
        /// for the device’s IPSec networking.
        /// Required if VPNType is IPSec, this should be set by calling SetIPSecPayload() instead
        /// of directly manipulating the property.
        /// </summary>
        protected string IPSec
        {
            // Lazily creates an empty IPSec dict on read, like the other nested dicts;
            // SetIPSecPayload is the intended writer of its contents.
            get
            {
                if (this.KeyPresent("IPSec") == false)
                {
                    IPSec = String.Empty;
                }

                return GetCustomValue("IPSec", true);
            }
            set
            {
                SetCustomValue("IPSec", "dict", value, true);
            }
        }

        /// <summary>
        /// Replaces the whole IPSec dict with pp's current inner XML; any keys set on an earlier
        /// copy but not on pp are lost.
        /// </summary>
        public void SetIPSecPayload(IPSecPayload pp)
        {
            this.IPSec = pp.GetInnerXmlString();
        }

        /// <summary>
        /// Returns a detached copy parsed from the stored XML; edits such as setting SharedSecret
        /// on it reach this payload only after SetIPSecPayload.
        /// </summary>
        public IPSecPayload GetIPSecPayload()
        {
            XmlDocument x = new XmlDocument();
            x.LoadXml("<dict>" + this.IPSec + "</dict>");
            XmlNodeList tests = x.SelectNodes(@"/");

            return new IPSecPayload(tests[0].InnerXml);
        }

        #region IPSecPayload
        /// <summary>
        /// The IPSecPayload dictionary contains keys related to the settings for
        /// for the device’s IPSec networking.
        /// </summary>
        [Serializable()]
        public class IPSecPayload : Payload, ISerializable
        {
            public IPSecPayload()
                : this(String.Empty)
            {
            }

            public IPSecPayload(String xmlPayloadNode)
                : base(xmlPayloadNode)
            {
            }

            public IPSecPayload(SerializationInfo info, StreamingContext ctxt)
                : this((String)info.GetString("XML"))
            {
            }

            /// <summary>
            /// Member names equal the stored AuthenticationMethod strings.
            /// </summary>
            public enum AuthenticationMethods { SharedSecret, Certificate };

            /// <summary>
            /// Defines whether the VPN-Layer will use a shared secret or a certificate
            /// Must be one of “SharedSecret” or “Certificate”
            /// If set to Certificate, then the PayloadCertificateUUID key below must
            /// also be set.
            /// </summary>
            public AuthenticationMethods AuthenticationMethod
            {
                get
                {
                    // A stored value other than the two names throws FormatException.
                    // SharedSecret's setter calls this getter, so it cannot succeed until
                    // SharedSecret has been stored as the method.
                    switch (this.GetStringValue("AuthenticationMethod"))
                    {
                        case "SharedSecret":
                            return AuthenticationMethods.SharedSecret;
                        case "Certificate":
                            return AuthenticationMethods.Certificate;
                        default:
                            throw new FormatException("AuthenticationMethod contains an invalid value");
                    }
                }
                set
                {
                    switch (value)
                    {
                        case AuthenticationMethods.SharedSecret:
                            SetStringValue("AuthenticationMethod", "SharedSecret");
                            break;
                        case AuthenticationMethods.Certificate:
                            SetStringValue("AuthenticationMethod", "Certificate");
                            // Switching to Certificate drops any stored SharedSecret, so the dict
                            // does not keep a secret for a method it no longer uses; switching
                            // back to SharedSecret does not restore it, and it must be set again.
                            this.RemoveValue("SharedSecret");
                            break;
                    }
                }
            }

            /// <summary>
            // Should the connection be established and maintained based on certain criteria specified below?
            /// </summary>
            public bool OnDemandEnabled
            {
                get
                {
                    // Integer-encoded flag: true stored as 1, false as 0, any non-zero read as
                    // true.
                    return Convert.ToBoolean(this.GetIntValue("OnDemandEnabled"));
                }
                set
                {
                    SetIntValue("OnDemandEnabled", Convert.ToInt32(value));
                }
            }

            /// <summary>
            /// Local Identifier
            /// The Identifier for the local identity as an FQDN, KeyID or email address, depending upon LocalIdentifierType.  
            /// Reuired if the device is using EAP-RSA and AuthenticationMethod is "Certificate".
            /// Valid only for F5 and new Cisco IKE V2, not valid for IKE V1.
            /// In the case of SDL-style authentication (i.e. F5 firmware 11.0), this string must end in “[hybrid]”.
            /// In the case of stateless cookie-style authentication (F5 firmware 11.1 or later), this
            /// string must end in either “[password]” or “[token]”.
            /// </summary>
            public string LocalIdentifier
            {
                get
                {
                    return GetStringValue("LocalIdentifier");
                }
                set
                {
                    SetStringValue("LocalIdentifier", value);
                }
            }

            /// <summary>
            /// Is the given LocalIdentifier hybrid authentication?
            /// </summary>
            public bool HybridAuthentication
            {
                get
                {
                    // Detects hybrid mode only by the [hybrid] suffix, so an identifier that
                    // contains the marker elsewhere reads false here even though the setter treats
                    // the marker as already present.
                    return LocalIdentifier.EndsWith("[hybrid]");
                }
                set
                {
                    // The key must exist first because the setter edits the existing identifier
                    // rather than creating one.
                    if (KeyPresent("LocalIdentifier") == false)
                        throw new KeyNotValidInCurrentState("Hybrid Authentication cannot be set until the Local Identifier value has been set.");

                    // true appends [hybrid] once: abc becomes abc[hybrid], and a repeat call
                    // leaves it unchanged because Contains finds the marker. false removes every
                    // occurrence with Replace, so abc[hybrid] returns to abc, and an identifier
                    // without the marker is rewritten with the same text.
                    if (value == true)
                    {
                        if (LocalIdentifier.Contains("[hybrid]") == false)
                            SetStringValue("LocalIdentifier", LocalIdentifier + "[hybrid]");
                    }
                    else
                        SetStringValue("LocalIdentifier", LocalIdentifier.Replace("[hybrid]", ""));
                }
            }

            /// <summary>
            /// Determines what the LocalIdentifier key represents.
            /// Valid only for F5 and new Cisco IKE V2, not valid for IKE V1.
            /// </summary>
            public bool LocalIdentifierType
            {
                get
                {
                    // The boolean reports only key presence: any stored LocalIdentifierType reads
                    // true, true writes the single value KeyID, and false removes the key.
                    return KeyPresent("LocalIdentifierType");
                }
                set
                {
                    if (value == true)
                        SetStringValue("LocalIdentifierType", "KeyID");
                    else
                        RemoveValue("LocalIdentifierType");
                }
            }

            /// <summary>
            /// VPN Server hostname or IP address.
            /// </summary>
            public string RemoteAddress
            {
                get
                {
                    return GetStringValue("RemoteAddress");
                }
                set
                {
                    SetStringValue("RemoteAddress", value);
                }
            }

            /// <summary>
            /// Server authentication can use a variety of methods. Devices that use XAuth should set this
            /// key. If this key is set to true, VPNType must be IPSec
            /// </summary>
            public bool XAuthEnabled
            {
                get
                {
                    // Integer-encoded flag: 1 for true, 0 for false, any non-zero read back as
                    // true.
                    return Convert.ToBoolean(this.GetIntValue("XAuthEnabled"));
                }
                set
                {
                    SetIntValue("XAuthEnabled", Convert.ToInt32(value));
                }
            }


            /// <summary>
            /// VPN username.
            /// Currently, F5 VPN requires several colons ":" (maybe 4) in front of the name 
            /// of a VPN user when in hybrid authentication.
            /// </summary>
            public string XAuthName
            {
                get
                {
                    return GetStringValue("XAuthName");
                }
                set
                {
                    SetStringValue("XAuthName", value);
                }
            }

            /// <summary>
            /// Controls whether or not VPN users will be prompted for a password when the connection 
            /// is established. If this feature is enabled, the user is not prompted and cannot log 
            /// into the VPN server.
            /// </summary>
            public bool XAuthPasswordEncryption
            {
                get
                {
                    // Presence flag: true stores the text Prompt and false removes the key; any
                    // stored value, whatever its text, reads back as true.
                    return KeyPresent("XAuthPasswordEncryption");
                }
                set
                {
                    if (value == true)
                        SetStringValue("XAuthPasswordEncryption", "Prompt");
                    else
                        RemoveValue("XAuthPasswordEncryption");
                }
            }

            /// <summary>
            /// Controls whether or not VPN users will be prompted for a PIN when the connection 
            /// is established. This PIN is not the same as a password/passphrase. 
            /// </summary>
            public bool PromptForVPNPIN
            {
                get
                {
                    // Goes through GetBoolValue and SetBoolValue, unlike the integer-encoded flags
                    // in this class, so the two kinds of flag are written by different base
                    // methods.
                    return GetBoolValue("PromptForVPNPIN");
                }
                set
                {
                    SetBoolValue("PromptForVPNPIN", value);
                }
            }

            /// <summary>
            /// UUID of a Certificate in this payload's corresponding CertificatePayload
            /// Required if AuthenticationMethod is “Certificate”
            /// </summary>
            public string PayloadCertificateUUID
            {
                get
                {
                    return GetStringValue("PayloadCertificateUUID");
                }
                set
                {
                    SetStringValue("PayloadCertificateUUID", value);
                }
            }

            /// <summary>
            /// Shared Secret
            /// The key used to make the connection. Required if AuthenticationMethod is “SharedSecret”
            /// </summary>
            public string SharedSecret
            {
                get
                {
                    // This getter does no Base64 decoding of its own; what comes back depends on
                    // GetCustomValue reading the data value written by the setter.
                    return GetCustomValue("SharedSecret");
                }
                set
                {
                    // Requires AuthenticationMethod to read SharedSecret already; with Certificate
                    // stored this throws KeyNotValidInCurrentState, and with an unrecognized value
                    // the getter's FormatException surfaces first.
                    if (this.AuthenticationMethod.Equals(AuthenticationMethods.SharedSecret) == false)
                        throw new KeyNotValidInCurrentState("SharedSecret cannot be set until AuthenticationMethod has been set to SharedSecret");

                    // The secret is UTF-8 encoded and then Base64-encoded into a data value: abc
                    // gives bytes 61 62 63, stored as YWJj. A null value makes GetBytes throw
                    // ArgumentNullException before anything is written.
                    UTF8Encoding utf8 = new UTF8Encoding();
                    this.SetCustomValue("SharedSecret", "data", Convert.ToBase64String(utf8.GetBytes(value)));
                }
            }

            #region OnDemandMatchDomainsAlways - optional array
            /// <summary>
            /// The domains and hostnames that should be filtered through the connection. 
            /// Wildcard characters are not supported at this time.
            /// </summary>
            protected string OnDemandMatchDomainsAlways
            {
                // Reading creates an empty array when the key is missing, so
                // GetOnDemandMatchDomainsAlways on a fresh dict returns an empty list and leaves
                // an empty array behind.
                get
                {
                    if (KeyPresent("OnDemandMatchDomainsAlways") == false)
                    {
                        OnDemandMatchDomainsAlways = String.Empty;
                    }

                    return GetCustomValue("OnDemandMatchDomainsAlways", true);
                }
                set
                {
                    SetCustomValue("OnDemandMatchDomainsAlways", "array", value, true);
                }
            }

            /// <summary>
            /// Builds each domain as a string element under a scratch root and keeps only the
            /// root's InnerXml, so the root's name never reaches the profile. Example: [a, b] is
            /// stored as &lt;string&gt;a&lt;/string&gt;&lt;string&gt;b&lt;/string&gt;, and
            /// characters such as &amp; are escaped through InnerText. An empty list stores an
            /// empty array, replacing any previous one; a null list throws NullReferenceException
            /// in the foreach.
            /// </summary>
            public void SetOnDemandMatchDomainsAlways(List<string> dm)
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.AppendChild(xDoc.CreateNode(XmlNodeType.Element, "dict", null));

                foreach (string d in dm)
                {
                    XmlNode n = xDoc.CreateNode(XmlNodeType.Element, "string", null);
                    n.InnerText = d;
                    xDoc.DocumentElement.AppendChild(n);
                }

                OnDemandMatchDomainsAlways = xDoc.DocumentElement.InnerXml;
            }

            /// <summary>
            /// Wraps the stored items in an array element and collects the InnerText of each string
            /// child in document order, undoing the escaping done by the setter. Elements other
            /// than string are skipped, and duplicates are kept.
            /// </summary>
            public List<string> GetOnDemandMatchDomainsAlways()
            {
                XmlDocument x = new XmlDocument();
                List<string> listOD = new List<string>();

                x.LoadXml("<array>" + OnDemandMatchDomainsAlways + "</array>");
                XmlNodeList tests = x.SelectNodes(@"/array/string");

                for (int y = 0; y < tests.Count; y++)
                {
                    listOD.Add(tests[y].InnerText);
                }

                return listOD;
            }
            #endregion

            #region OnDemandMatchDomainsNever - optional array
            /// <summary>
            /// An array of domain name strings.
            /// An exception to any match domains defined in OnDemandMatchDomains.
            /// </summary>
            protected string OnDemandMatchDomainsNever
            {
                // Same lazy creation as OnDemandMatchDomainsAlways: a missing key becomes an empty
                // array on first read.
                get
                {
                    if (KeyPresent("OnDemandMatchDomainsNever") == false)
                    {
                        OnDemandMatchDomainsNever = String.Empty;
                    }

                    return GetCustomValue("OnDemandMatchDomainsNever", true);
                }
                set
                {
                    SetCustomValue("OnDemandMatchDomainsNever", "array", value, true);
                }
            }

            /// <summary>
            /// Same encoding as SetOnDemandMatchDomainsAlways, stored under
            /// OnDemandMatchDomainsNever; the whole array is replaced on each call.
            /// </summary>
            public void SetOnDemandMatchDomainsNever(List<string> dm)
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.AppendChild(xDoc.CreateNode(XmlNodeType.Element, "dict", null));

                foreach (string d in dm)
                {
                    XmlNode n = xDoc.CreateNode(XmlNodeType.Element, "string", null);
                    n.InnerText = d;
                    xDoc.DocumentElement.AppendChild(n);
                }

                OnDemandMatchDomainsNever = xDoc.DocumentElement.InnerXml;
            }

            /// <summary>
            /// Same parse as GetOnDemandMatchDomainsAlways; an absent key yields an empty list and
            /// creates the empty array.
            /// </summary>
            public List<string> GetOnDemandMatchDomainsNever()
            {
                XmlDocument x = new XmlDocument();
                List<string> listOD = new List<string>();

                x.LoadXml("<array>" + OnDemandMatchDomainsNever + "</array>");
                XmlNodeList tests = x.SelectNodes(@"/array/string");

                for (int y = 0; y < tests.Count; y++)
                {
                    listOD.Add(tests[y].InnerText);
                }

                return listOD;
            }
            #endregion

            #region OnDemandMatchDomainsOnRetry - optional array
            /// <summary>
            /// An array of domain name strings.
            /// If a previous connection attempt failed because the VPN server was unreachable, the 
            /// domains in this array will initiate a new connection attempt.
            /// </summary>
            protected string OnDemandMatchDomainsOnRetry
            {
                // Lazily created empty array on read, like the other domain lists.
                get
                {
                    if (KeyPresent("OnDemandMatchDomainsOnRetry") == false)
                    {
                        OnDemandMatchDomainsOnRetry = String.Empty;
                    }

                    return GetCustomValue("OnDemandMatchDomainsOnRetry", true);
                }
                set
                {
                    SetCustomValue("OnDemandMatchDomainsOnRetry", "array", value, true);
                }
            }

            /// <summary>
            /// Same string-element encoding as the other domain setters, replacing the stored
            /// OnDemandMatchDomainsOnRetry array in full.
            /// </summary>
            public void SetOnDemandMatchDomainsOnRetry(List<string> dm)
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.AppendChild(xDoc.CreateNode(XmlNodeType.Element, "dict", null));

                foreach (string d in dm)
                {
                    XmlNode n = xDoc.CreateNode(XmlNodeType.Element, "string", null);
                    n.InnerText = d;
                    xDoc.DocumentElement.AppendChild(n);
                }

                OnDemandMatchDomainsOnRetry = xDoc.DocumentElement.InnerXml;
            }

            /// <summary>
            /// Reads string children in order; entries written by hand as other element types are
            /// ignored.
            /// </summary>
            public List<string> GetOnDemandMatchDomainsOnRetry()
            {
                XmlDocument x = new XmlDocument();
                List<string> listOD = new List<string>();

                x.LoadXml("<array>" + OnDemandMatchDomainsOnRetry + "</array>");
                XmlNodeList tests = x.SelectNodes(@"/array/string");

                for (int y = 0; y < tests.Count; y++)
                {
                    listOD.Add(tests[y].InnerText);
                }

                return listOD;
            }
            #endregion
        }

        #endregion
        #endregion
        #region PPP - optional dictionary
        /// <summary>
        /// The PPP dictionary contains PPP settings for VPN on iPhone and iPad. 
        /// This dictionary is only necessary if the key VPNType is "L2TP", "PPTP".
        /// The "PPP" dictionary determines what kind of VPN the device is using.
        /// If the device is using XAuth for server authentication the property
        /// will remain null. If the device is using PPP authentication, the "PPP"
        /// dictionary will be required.
        /// </summary>
        protected string PPP
        {
            // Lazily adds an empty PPP dict on read, like the other nested dicts.
            get
            {
                if (this.KeyPresent("PPP") == false)
                {
                    PPP = String.Empty;
                }

                return GetCustomValue("PPP", true);
            }
            set
            {
                SetCustomValue("PPP", "dict", value, true);
            }
        }

        /// <summary>
        /// Replaces the whole PPP dict with ppp's current inner XML.
        /// </summary>
        public void SetPPPPayload(PPPPayload ppp)
        {
            this.PPP = ppp.GetInnerXmlString();
        }

        /// <summary>
        /// Same wrap-and-parse path as GetProxiesPayload, yielding a detached PPPPayload that must
        /// be written back with SetPPPPayload.
        /// </summary>
        public PPPPayload GetPPPPayload()
        {
            XmlDocument x = new XmlDocument();
            x.LoadXml("<dict>" + this.PPP + "</dict>");
            XmlNodeList tests = x.SelectNodes(@"/");

            return new PPPPayload(tests[0].InnerXml);
        }

        #region PPPPayload
        /// <summary>
        /// The "PPP" dictionary contains PPP settings for VPN on iPhone and iPad. 
        /// This dictionary is only necessary if the key VPNType is "L2TP", "PPTP".
        /// The "PPP" dictionary determines what kind of VPN the device is using.
        /// If the device is using XAuth for server authentication the property
        /// will remain null. If the device is using PPP authentication, the "PPP"
        /// dictionary will be required.
        /// </summary>
        [Serializable()]
        public class PPPPayload : Payload, ISerializable
        {
            public PPPPayload()
                : this(String.Empty)
            {
            }

            public PPPPayload(String xmlPayloadNode)
                : base(xmlPayloadNode)
            {
            }

            /// <summary>
            /// Rebuilds from the XML string stored under XML through the string constructor.
            /// </summary>
            public PPPPayload(SerializationInfo info, StreamingContext ctxt)
                : this((String)info.GetString("XML"))
            {
            }

            /// <summary>
            /// Required if AuthenticationMethod is “None”.
            /// </summary>
            public string AuthName
            {
                get
                {
                    return GetStringValue("AuthName");
                }
                set
                {
                    SetStringValue("AuthName", value);
                }
            }

            /// <summary>
            /// ONLY HONORED WHEN VPN TYPE IS L2TP
            /// Required if AuthenticationMethod is “None”.
            /// </summary>
            public string AuthPassword
            {
                get
                {
                    return GetStringValue("AuthPassword");
                }
                set
                {
                    SetStringValue("AuthPassword", value);
                }
            }

            /// <summary>
            /// Defines whether the VPN layer will be based on a token (e.g. secureID security fob)
            /// Requires AuthName
            /// </summary>
            public bool TokenCard
            {
                get
                {
                    // Uses GetBoolValue and SetBoolValue, while the CCP flags in this class are
                    // integer-encoded.
                    return GetBoolValue("TokenCard");
                }
                set
                {
                    SetBoolValue("TokenCard", value);
                }
            }

            /// <summary>
            /// VPN Server hostname or IP address.
            /// </summary>
            public string CommRemoteAddress
            {
                get
                {
                    return GetStringValue("CommRemoteAddress");
                }
                set
                {
                    SetStringValue("CommRemoteAddress", value);
                }
            }

            /// <summary>
            /// CCPMPPE40Enabled has no effect.
            /// </summary>
            public bool CCPMPPE40Enabled
            {
                get
                {
                    // Integer-encoded flag: 1 for true, 0 for false.
                    return Convert.ToBoolean(this.GetIntValue("CCPMPPE40Enabled"));
                }
                set
                {
                    SetIntValue("CCPMPPE40Enabled", Convert.ToInt32(value));
                }
            }

            /// <summary>
            /// Controls the use of Compression Control Protocol MPPE128(Microsoft® Point-to-Point Encryption protocol).
            /// </summary>
            public bool CCPMPPE128Enabled
            {
                get
                {
                    // Integer-encoded like CCPMPPE40Enabled; this class does not tie it to
                    // CCPEnabled.
                    return Convert.ToBoolean(this.GetIntValue("CCPMPPE128Enabled"));
                }
                set
                {
                    SetIntValue("CCPMPPE128Enabled", Convert.ToInt32(value));
                }
            }


            /// <summary>
            /// Controls the use of Compression Control Protocol (CCP).
            /// </summary>
            public bool CCPEnabled
            {
                get
                {
                    // Integer-encoded flag; stored independently of the two MPPE flags.
                    return Convert.ToBoolean(this.GetIntValue("CCPEnabled"));
                }
                set
                {
                    SetIntValue("CCPEnabled", Convert.ToInt32(value));
                }
            }

            /// <summary>
            /// If set to "EAP-RSA" the VPN connection will try to authenticate using digital signatures.
            /// If only key exists with no <string></string> value the digital signature option will be 
            /// presented to the user and they select which to use.
            /// </summary>
            public bool AuthEAPPlugins
            {
                get
                {
                    // Presence flag: any stored AuthEAPPlugins array reads true, whatever strings
                    // it holds.
                    return KeyPresent("AuthEAPPlugins");
                }
                set
                {
                    if (value == true)
                    {
                        // Writes an array holding the single string EAP-RSA, replacing any list
                        // already stored under the key.
                        SetCustomValue("AuthEAPPlugins", "array", "<string>EAP-RSA</string>", true);
                    }
                    else
                    {
                        RemoveValue("AuthEAPPlugins");
                    }
                }
            }

            /// <summary>
            /// If present it should only be set to <string>EAP</string>
            /// If missing, the default behaviour is the same as <string>EAP</string>
            /// Unsure why it's here.
            /// EAP stands for Extensible Authentication Protocol.
            /// </summary>
            public bool AuthProtocol
            {
                get
                {
                    // Presence flag: any stored AuthProtocol array reads true.
                    return KeyPresent("AuthProtocol");
                }
                set
                {
                    if (value == true)
                    {
                        // Writes an array holding the single string EAP, replacing any list
                        // already there; false removes the key entirely.
                        SetCustomValue("AuthProtocol", "array", "<string>EAP</string>", true);
                    }
                    else
                    {
                        RemoveValue("AuthProtocol");
                    }
                }
            }
        }



        #endregion
        #endregion

        #region EVPN - optional dictionary
        /// <summary>
        /// The EVPN dictionary contains IKEv2 settings for VPN. This dictionary is only necessary 
        /// if the key VPNType is "IPSec". The "IPSec" dictionary determines what kind of IKEV2 VPN
        /// the device is using. 
        /// </summary>
        protected string VPN
        {
            // Holds the IKEv2 settings under the key VPN, the same text as the VPNType value VPN;
            // lazily created as an empty dict on read like the other nested dicts.
            get
            {
                if (this.KeyPresent("VPN") == false)
                {
                    VPN = String.Empty;
                }

                return GetCustomValue("VPN", true);
            }
            set
            {
                SetCustomValue("VPN", "dict", value, true);
            }
        }

        /// <summary>
        /// Replaces the whole VPN dict with ep's current inner XML.
        /// </summary>
        public void SetEVPNPayload(EVPNPayload ep)
        {
            this.VPN = ep.GetInnerXmlString();
        }

        /// <summary>
        /// Same wrap-and-parse path as GetProxiesPayload, yielding a detached EVPNPayload.
        /// </summary>
        public EVPNPayload GetEVPNPayload()
        {
            XmlDocument x = new XmlDocument();
            x.LoadXml("<dict>" + this.VPN + "</dict>");
            XmlNodeList tests = x.SelectNodes(@"/");

            return new EVPNPayload(tests[0].InnerXml);
        }

        #region EVPNPayload
        /// <summary>
        /// The EVPN dictionary contains IKEv2 settings for VPN. This dictionary is only necessary 
        /// if the key VPNType is "IPSec". The "IPSec" dictionary determines what kind of IKEV2 VPN
        /// the device is using. 
        /// </summary>
        [Serializable()]
        public class EVPNPayload : Payload, ISerializable
        {
            public EVPNPayload()
                : this(String.Empty)
            {
            }

            public EVPNPayload(String xmlPayloadNode)
                : base(xmlPayloadNode)
            {
            }

            /// <summary>
            /// Rebuilds from the XML string stored under XML through the string constructor.
            /// </summary>
            public EVPNPayload(SerializationInfo info, StreamingContext ctxt)
                : this((String)info.GetString("XML"))
            {
            }

            /// <summary>
            /// Required if AuthenticationMethod is “None”.
            /// </summary>
            public string AuthName
            {
                get
                {
                    return GetStringValue("AuthName");
                }
                set
                {
                    SetStringValue("AuthName", value);
                }
            }

            /// <summary>
            /// ONLY HONORED WHEN VPN TYPE IS L2TP
            /// Required if AuthenticationMethod is “None”.
            /// </summary>
            public string AuthPassword
            {
                get
                {
                    return GetStringValue("AuthPassword");
                }
                set
                {
                    SetStringValue("AuthPassword", value);
                }
            }

            /// <summary>
            /// VPN Server hostname or IP address.
            /// </summary>
            public string RemoteAddress
            {
                get
                {
                    return GetStringValue("RemoteAddress");
                }
                set
                {
                    SetStringValue("RemoteAddress", value);
                }
            }

            /// <summary>
            // Should the connection be established and maintained based on certain criteria specified below?
            /// </summary>
            public bool OnDemandEnabled
            {
                get
                {
                    // Unlike the IPSec OnDemandEnabled, this is a presence flag: true writes
                    // integer 1, false removes the key, and any stored value, even 0, reads true.
                    return KeyPresent("OnDemandEnabled");
                }
                set
                {
                    if (value == true)
                        SetIntValue("OnDemandEnabled", 1);
                    else
                        RemoveValue("OnDemandEnabled");
                }
            }

            /// <summary>
            /// Password takes the place of the IPSec class's SharedSecret; member names equal the
            /// stored strings.
            /// </summary>
            public enum AuthenticationMethods { Password, Certificate };

            /// <summary>
            /// Defines whether the VPN-Layer will use a password or a certificate
            /// Must be one of “Password” or “Certificate”
            /// If set to Certificate, then the PayloadCertificateUUID key below must
            /// also be set.
            /// </summary>
            public AuthenticationMethods AuthenticationMethod
            {
                get
                {
                    // A stored value other than Password or Certificate throws FormatException.
                    switch (this.GetStringValue("AuthenticationMethod"))
                    {
                        case "Password":
                            return AuthenticationMethods.Password;
                        case "Certificate":
                            return AuthenticationMethods.Certificate;
                        default:
                            throw new FormatException("AuthenticationMethod contains an invalid value");
                    }
                }
                set
                {
                    // Unlike the IPSec setter, choosing Certificate removes no other key here.
                    switch (value)
                    {
                        case AuthenticationMethods.Password:
                            SetStringValue("AuthenticationMethod", "Password");
                            break;
                        case AuthenticationMethods.Certificate:
                            SetStringValue("AuthenticationMethod", "Certificate");
                            break;
                    }
                }
            }

            /// <summary>
            /// UUID of a Certificate in this payload's corresponding CertificatePayload
            /// Required if AuthenticationMethod is “Certificate”
            /// </summary>
            public string PayloadCertificateUUID
            {
                get
                {
                    return GetStringValue("PayloadCertificateUUID");
                }
                set
                {
                    SetStringValue("PayloadCertificateUUID", value);
                }
            }

            #region OnDemandMatchDomainsAlways - optional array
            /// <summary>
            /// The domains and hostnames that should be filtered through the connection. 
            /// Wildcard characters are not supported at this time.              
            /// </summary>
            protected string OnDemandMatchDomainsAlways
            {
                // Same lazy creation as the IPSec domain lists: a missing key becomes an empty
                // array on first read.
                get
                {
                    if (KeyPresent("OnDemandMatchDomainsAlways") == false)
                    {
                        OnDemandMatchDomainsAlways = String.Empty;
                    }

                    return GetCustomValue("OnDemandMatchDomainsAlways", true);
                }
                set
                {
                    SetCustomValue("OnDemandMatchDomainsAlways", "array", value, true);
                }
            }

            /// <summary>
            /// Same string-element encoding as the IPSec version; [a, b] is stored as
            /// &lt;string&gt;a&lt;/string&gt;&lt;string&gt;b&lt;/string&gt;.
            /// </summary>
            public void SetOnDemandMatchDomainsAlways(List<string> dm)
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.AppendChild(xDoc.CreateNode(XmlNodeType.Element, "dict", null));

                foreach (string d in dm)
                {
                    XmlNode n = xDoc.CreateNode(XmlNodeType.Element, "string", null);
                    n.InnerText = d;
                    xDoc.DocumentElement.AppendChild(n);
                }

                OnDemandMatchDomainsAlways = xDoc.DocumentElement.InnerXml;
            }

            /// <summary>
            /// Returns the InnerText of each string child in order; an absent key yields an empty
            /// list.
            /// </summary>
            public List<string> GetOnDemandMatchDomainsAlways()
            {
                XmlDocument x = new XmlDocument();
                List<string> listOD = new List<string>();

                x.LoadXml("<array>" + OnDemandMatchDomainsAlways + "</array>");
                XmlNodeList tests = x.SelectNodes(@"/array/string");

                for (int y = 0; y < tests.Count; y++)
                {
                    listOD.Add(tests[y].InnerText);
                }

                return listOD;
            }
            #endregion

            #region OnDemandMatchDomainsNever - optional array
            /// <summary>
            /// An array of domain name strings.
            /// An exception to any match domains defined in OnDemandMatchDomains.
            /// </summary>
            protected string OnDemandMatchDomainsNever
            {
                // Lazily created empty array on read.
                get
                {
                    if (KeyPresent("OnDemandMatchDomainsNever") == false)
                    {
                        OnDemandMatchDomainsNever = String.Empty;
                    }

                    return GetCustomValue("OnDemandMatchDomainsNever", true);
                }
                set
                {
                    SetCustomValue("OnDemandMatchDomainsNever", "array", value, true);
                }
            }

            /// <summary>
            /// Replaces the stored OnDemandMatchDomainsNever array in full; a null list throws
            /// NullReferenceException.
            /// </summary>
            public void SetOnDemandMatchDomainsNever(List<string> dm)
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.AppendChild(xDoc.CreateNode(XmlNodeType.Element, "dict", null));

                foreach (string d in dm)
                {
                    XmlNode n = xDoc.CreateNode(XmlNodeType.Element, "string", null);
                    n.InnerText = d;
                    xDoc.DocumentElement.AppendChild(n);
                }

                OnDemandMatchDomainsNever = xDoc.DocumentElement.InnerXml;
            }

            /// <summary>
            /// Same parse as GetOnDemandMatchDomainsAlways in this class.
            /// </summary>
            public List<string> GetOnDemandMatchDomainsNever()
            {
                XmlDocument x = new XmlDocument();
                List<string> listOD = new List<string>();

                x.LoadXml("<array>" + OnDemandMatchDomainsNever + "</array>");
                XmlNodeList tests = x.SelectNodes(@"/array/string");

                for (int y = 0; y < tests.Count; y++)
                {
                    listOD.Add(tests[y].InnerText);
                }

                return listOD;
            }
            #endregion

            #region OnDemandMatchDomainsOnRetry - optional array
            /// <summary>
            /// An array of domain name strings.
            /// If a previous connection attempt failed because the VPN server was unreachable, the 
            /// domains in this array will initiate a new connection attempt.
            /// </summary>
            protected string OnDemandMatchDomainsOnRetry
            {
                // Lazily created empty array on read.
                get
                {
                    if (KeyPresent("OnDemandMatchDomainsOnRetry") == false)
                    {
                        OnDemandMatchDomainsOnRetry = String.Empty;
                    }

                    return GetCustomValue("OnDemandMatchDomainsOnRetry", true);
                }
                set
                {
                    SetCustomValue("OnDemandMatchDomainsOnRetry", "array", value, true);
                }
            }

            /// <summary>
            /// Replaces the stored OnDemandMatchDomainsOnRetry array in full with one string
            /// element per entry.
            /// </summary>
            public void SetOnDemandMatchDomainsOnRetry(List<string> dm)
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.AppendChild(xDoc.CreateNode(XmlNodeType.Element, "dict", null));

                foreach (string d in dm)
                {
                    XmlNode n = xDoc.CreateNode(XmlNodeType.Element, "string", null);
                    n.InnerText = d;
                    xDoc.DocumentElement.AppendChild(n);
                }

                OnDemandMatchDomainsOnRetry = xDoc.DocumentElement.InnerXml;
            }

            /// <summary>
            /// Returns the entries in stored order, keeping duplicates.
            /// </summary>
            public List<string> GetOnDemandMatchDomainsOnRetry()
            {
                XmlDocument x = new XmlDocument();
                List<string> listOD = new List<string>();

                x.LoadXml("<array>" + OnDemandMatchDomainsOnRetry + "</array>");
                XmlNodeList tests = x.SelectNodes(@"/array/string");

                for (int y = 0; y < tests.Count; y++)
                {
                    listOD.Add(tests[y].InnerText);
                }

                return listOD;
            }
            #endregion
        }



        #endregion
        #endregion

        #region VendorConfig - optional dictionary
        /// <summary>
        /// The VendorConfig dictionary contains Cisco settings for VPN. This dictionary is only necessary 
        /// if the key VPNSubType is "com.cisco.anyconnect.applevpn.plugin". Key value pair items stored 
        /// in this dictionary is specific to the vendor and not part of the official specifications.
        /// </summary>
        protected string VendorConfig
        {
            // Lazily creates an empty VendorConfig dict on read; its contents are whatever keys
            // VendorConfigPayload writes, with no fixed set.
            get
            {
                if (this.KeyPresent("VendorConfig") == false)
                {
                    VendorConfig = String.Empty;
                }
                return GetCustomValue("VendorConfig", true);
            }
            set
            {
                SetCustomValue("VendorConfig", "dict", value, true);
            }
        }

        /// <summary>
        /// Replaces the whole VendorConfig dict with vc's current inner XML.
        /// </summary>
        public void SetVendorConfigPayload(VendorConfigPayload vc)
        {
            this.VendorConfig = vc.GetInnerXmlString();
        }

        /// <summary>
        /// Same wrap-and-parse path as GetProxiesPayload, yielding a detached VendorConfigPayload.
        /// </summary>
        public VendorConfigPayload GetVendorConfigPayload()
        {
            XmlDocument x = new XmlDocument();
            x.LoadXml("<dict>" + this.VendorConfig + "</dict>");
            XmlNodeList tests = x.SelectNodes(@"/");

            return new VendorConfigPayload(tests[0].InnerXml);
        }

        #region VendorConfigPayload
        /// <summary>
        /// The VendorConfig dictionary contains Cisco settings for VPN. This dictionary is only necessary 
        /// if the key VPNSubType is "com.cisco.anyconnect.applevpn.plugin". Key value pair items stored 
        /// in this dictionary is specific to the vendor and not part of the official specifications.
        /// </summary>
        [Serializable()]
        public class VendorConfigPayload : Payload, ISerializable
        {
            public VendorConfigPayload()
                : this(String.Empty)
            {
            }

            public VendorConfigPayload(String xmlPayloadNode)
                : base(xmlPayloadNode)
            {
            }

            /// <summary>
            /// Rebuilds from the XML string stored under XML through the string constructor.
            /// </summary>
            public VendorConfigPayload(SerializationInfo info, StreamingContext ctxt)
                : this((String)info.GetString("XML"))
            {
            }

            /// <summary>
            /// Group, Realm and Role are plain string keys in the same dictionary as the custom
            /// pairs below, so a custom pair named Group writes the same entry.
            /// </summary>
            public string Group
            {
                get
                {
                    return GetStringValue("Group");
                }
                set
                {
                    SetStringValue("Group", value);
                }
            }

            public string Realm
            {
                get
                {
                    return GetStringValue("Realm");
                }
                set
                {
                    SetStringValue("Realm", value);
                }
            }

            public string Role
            {
                get
                {
                    return GetStringValue("Role");
                }
                set
                {
                    SetStringValue("Role", value);
                }
            }

            /// <summary>
            /// Writes each pair as a string value in enumeration order; keys not in pairs are left
            /// as they are, so this adds or updates but never clears. A null dictionary throws
            /// NullReferenceException.
            /// </summary>
            public void SetCustomKeyValuePairs(Dictionary<string, string> pairs)
            {
                foreach (KeyValuePair<string, string> pair in pairs)
                {
                    SetStringValue(pair.Key, pair.Value);
                }
            }

            /// <summary>
            /// Delegates to the base MakeDictionary; this class adds no filtering, so Group, Realm
            /// and Role are not excluded here.
            /// </summary>
            public Dictionary<string, string> GetCustomKeyValuePairs()
            {
                return MakeDictionary();
            }

            /// <summary>
            /// Removes any key by name, including Group, Realm or Role, since they share the same
            /// dictionary.
            /// </summary>
            public void RemoveCustomKeyValuePair(string key)
            {
                RemoveValue(key);
            }
        }

        #endregion
        #endregion
    }
}
