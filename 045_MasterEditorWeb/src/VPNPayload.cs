/*
 * Describes a managed VPN payload as a data contract. The constructor tags each new instance with
 * the VPN payload type. The top-level properties select the connection kind and hold one settings
 * object per section: IPSec, IPv4, PPP, proxies, vendor data and EVPN. The connection kind can be
 * recorded two ways: as a VPNType/VPNSubType pair, or as the flat VPNAllType. Only the top-level
 * properties carry DataMember attributes; the nested settings classes carry no contract attributes
 * of their own.
 */
using System.Web;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MasterPolicyEditorLib;

namespace MasterEditor.Web
{
    [DataContract]
    public class VPNPayload:BasicPayload
    {
        /// <summary>
        /// The type identifier the constructor writes into PayloadType. The services that store or
        /// look up payloads by PayloadType use this value to tell VPN payloads apart from other
        /// kinds.
        /// </summary>
        public const string PAYLOAD_TYPE = "com.apple.vpn.managed";
        public VPNPayload()
        {
            // DataContractSerializer does not run constructors when it deserializes, so a
            // deserialized instance gets its PayloadType from the stream, not from this
            // assignment.
            PayloadType = PAYLOAD_TYPE;
        }

        [DataMember]public MPEString UserDefinedName{get;set;}
        /// <summary>
        /// Holds the vendor flavour and is meant to pair with VPNTypes.VPN; for L2TP, PPTP and
        /// IPSec the None member applies.
        /// </summary>
        [DataMember] public VPNSubTypes VPNSubType { get; set; }
        [DataMember] public VPNTypes VPNType { get; set; }
        /// <summary>
        /// Holds the same choice as the VPNType/VPNSubType pair, flattened into one value. Nothing
        /// here keeps the two forms in agreement.
        /// </summary>
        [DataMember] public VPNAllTypes VPNAllType { get; set; } 
        [DataMember] public IPSecPayload IPSec { get; set; }
        [DataMember] public IPv4Payload IPv4 { get; set; }
        [DataMember] public PPPPayload PPP { get; set; }
        [DataMember] public ProxiesPayload Proxies { get; set; }
        [DataMember] public VendorConfigPayload VendorConfig { get; set; }
        [DataMember] public EVPNPayload EVPN { get; set; }
        /// <summary>
        /// The VPN member stands for every vendor-specific connection; VPNSubTypes says which
        /// vendor.
        /// </summary>
        public enum VPNTypes
        {
            L2TP,  PPTP, IPSec, VPN       
        }

        public enum VPNSubTypes
        {
            None, Cisco, Juniper, F5Edge, Custom
        }
        /// <summary>
        /// The first three members of VPNTypes, followed by the non-None members of VPNSubTypes.
        /// The member order differs from both source enums, so numeric values do not line up with
        /// either.
        /// </summary>
        public enum VPNAllTypes
        {
         L2TP,PPTP, IPSec, Cisco, Juniper, F5Edge, Custom

        }
        /// <summary>
        /// Settings for the vendor-style connection. It authenticates with either a password
        /// (AuthName and AuthPassword) or a certificate, which PayloadCertificateUUID refers to by
        /// UUID.
        /// </summary>
        public class EVPNPayload
        {
            public MPEEnum<AuthenticationMethods> AuthenticationMethod { get; set; }
            public MPEString AuthName { get; set; }
            public MPEString AuthPassword { get; set; }
            public MPEBool OnDemandEnabled { get; set; }
            public MPEString PayloadCertificateUUID { get; set; }
            public MPEString RemoteAddress { get; set; }
            /// <summary>
            /// Each entry pairs a remote address with an action that decides whether the tunnel is
            /// raised on demand. The list only applies when OnDemandEnabled is set.
            /// </summary>
            public List<OnDemandVPNEntry> OnDemandVPNEntryList { get; set; }


            /// <summary>
            /// A type separate from IPSecPayload.OnDemandVPNEntry even though both have the same
            /// shape, so entries cannot be assigned from one list to the other.
            /// </summary>
            public class OnDemandVPNEntry
            {
                public MPEEnum<OnDemandVPNEntryActions> VPNDemandAction { get; set; }
                public MPEString RemoteAddress { get; set; }
            }
            public enum AuthenticationMethods
            {
                Password, Certificate
            }

            public enum OnDemandVPNEntryActions
            {
                AlwaysEstablish, NeverEstablish, EstablishIfNeeded
            }
        }
        /// <summary>
        /// IPSec settings. They mirror EVPNPayload, but the choice is between a shared secret and a
        /// certificate, and XAuth fields are added for extended user authentication. The nested
        /// enums and entry class are separate types from EVPN's.
        /// </summary>
        public class IPSecPayload
        {
            public MPEEnum<AuthenticationMethods> AuthenticationMethod { get; set; }
            public MPEBool HybridAuthentication { get; set; }
            public MPEString LocalIdentifier { get; set; }
            public MPEBool LocalIdentifierType { get; set; }
            public MPEBool OnDemandEnabled { get; set; }
            public MPEString PayloadCertificateUUID { get; set; }
           
            public MPEBool PromptForVPNPIN { get; set; }
            public MPEString RemoteAddress { get; set; }
            public MPEString SharedSecret { get; set; }
            
            public MPEBool XAuthEnabled { get; set; }
            public MPEString XAuthName { get; set; }
            public MPEBool XAuthPasswordEncryption { get; set; }
            public List<OnDemandVPNEntry> OnDemandVPNEntryList { get; set; }

            public class OnDemandVPNEntry
            {
                public MPEEnum<OnDemandVPNEntryActions> VPNDemandAction { get; set; }
                public MPEString RemoteAddress { get; set; }
            }
            public enum AuthenticationMethods
            {
                SharedSecret, Certificate
            }

            public enum OnDemandVPNEntryActions
            {
                AlwaysEstablish, NeverEstablish, EstablishIfNeeded
            }
        }

        public class IPv4Payload
        {
            public MPEBool OverridePrimary{get;set;}
        }

        /// <summary>
        /// PPP-level settings used by the L2TP and PPTP kinds: credentials, compression/encryption
        /// switches and the server address.
        /// </summary>
        public class PPPPayload
        {
            public MPEBool AuthEAPPlugins { get; set; }
            public MPEString AuthName { get; set; }
            public MPEString AuthPassword { get; set; }
            public MPEBool AuthProtocol { get; set; }
            public MPEBool CCPEnabled { get; set; }
            public MPEBool CCPMPPE128Enabled { get; set; }
            public MPEBool CCPMPPE40Enabled { get; set; }
            public MPEString CommRemoteAddress { get; set; }
            public MPEBool TokenCard { get; set; }

        }

        /// <summary>
        /// Proxy settings. ProxyConfigType picks between manual and automatic configuration; the
        /// matching enable flags, host, port and auto-config URL fields hold the details.
        /// </summary>
        public class ProxiesPayload
        {
            public MPEBool HTTPEnable { get; set; }
            public MPEInt HTTPPort { get; set; }
            public MPEString HTTPProxy { get; set; }
            public MPEString HTTPProxyPassword { get; set; }
            public MPEString HTTPProxyUsername { get; set; }
            public MPEBool HTTPSEnable { get; set; }
            public MPEInt HTTPSPort { get; set; }
            public MPEString HTTPSProxy { get; set; }
            public MPEBool ProxyAutoConfigEnable { get; set; }
            public MPEString ProxyAutoConfigURLString { get; set; }
            public MPEBool ProxyAutoDiscoveryEnable { get; set; }
            public MPEEnum<ProxyConfigTypes> ProxyConfigType { get; set; }
            public enum ProxyConfigTypes
            {
                None, Manual, Automatic
            }
        }

        public class VendorConfigPayload
        {
            public MPEString Group { get; set; }
            public MPEString Realm { get; set; }
            public MPEString Role { get; set; }
            /// <summary>
            /// Vendor key/value pairs held as a list rather than a dictionary, so order is kept and
            /// duplicate keys are not rejected.
            /// </summary>
            public List<VendorConfigCustomDataItem> CustomDataDict { get; set; }
            public MPEString Identifier { get; set; }
            public class VendorConfigCustomDataItem
            {
                /// <summary>
                /// Plain strings, unlike the MPE-wrapped fields elsewhere in this payload.
                /// </summary>
                public string Key { get; set; }
                public string Value { get; set; }
            }
        }
    }
}
