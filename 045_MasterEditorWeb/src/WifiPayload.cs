/*
 * Defines the iOS Wi-Fi payload exchanged through the Wi-Fi service. The constructor tags each new
 * instance with the Apple Wi-Fi payload type. The DataMember properties are what
 * DataContractSerializer sends and receives: encryption choice, network name, hidden flag,
 * password, certificate UUID and an EAP block. The nested EAPClientConfiguration has no
 * DataContract attribute, so the serializer falls back to writing all of its public read-write
 * properties, and every EAP flag, identity and trust list becomes part of the wire format.
 * AcceptedTypes pins each EAP method to its standard EAP type number (TLS 13, LEAP 17, SIM 18,
 * TTLS 21, PEAP 25, FAST 43), while Encryption and InnerIdentities are numbered implicitly from
 * zero.
 */
using MasterPolicyEditorLib;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MasterEditor.Web
{
    /// <summary>
    ///  Class used to represent a Wifi Payload that conforms
    ///  to the IMEWifiService interface.
    /// </summary>
    [DataContract]
    public class WifiPayload : BasicPayload
    {
        /// <summary>
        /// Apple's configuration-profile identifier for a managed Wi-Fi payload, which the
        /// constructor copies into PayloadType. As a public const, its text is compiled into every
        /// assembly that reads it. A changed value therefore reaches other assemblies only after
        /// they are rebuilt. Any comparison against PayloadType has to match this exact text, and
        /// .NET string equality is case-sensitive by default.
        /// </summary>
        public const string PAYLOAD_TYPE = "com.apple.wifi.managed";
        /// <summary>
        ///  Constructor used to instantiate a new Wifi Payload class.
        /// </summary>
        public WifiPayload()
        {
            // Runs only when code constructs the object. DataContractSerializer builds received
            // instances without calling constructors, so for a payload arriving through
            // UpdatePayload this line never runs and PayloadType holds only what deserialization
            // put there. A fresh new WifiPayload() reports com.apple.wifi.managed at once, while
            // every other property stays null until assigned. That includes EAPClientConfig, so
            // code that reads EAPClientConfig.TrustedCertificates must check both levels for null
            // first.
            PayloadType = PAYLOAD_TYPE;
        }

        /// <summary>
        ///  An object representing an EAPClientConfiguration used to
        ///  configure an enterprise WiFi network based on
        ///  EAP (Extensible Authentication Protocol).
        /// </summary>
        [DataMember]
        public EAPClientConfiguration EAPClientConfig { get; set; }

        /// <summary>
        ///  Enum that controls the type of encryption that
        ///  the Wifi network will use to connect.
        /// </summary>
        [DataMember]
        public MPEEnum<Encryption> EncryptionType { get; set; }

        /// <summary>
        ///  Whether the Wifi network has a non-public SSID.
        /// </summary>
        [DataMember]
        public MPEBool HiddenNetwork { get; set; }

        /// <summary>
        ///  The password for connecting to the Wifi network.
        /// </summary>
        [DataMember]
        public MPEString Password { get; set; }

        /// <summary>
        /// The string identifier of the Wifi network's SSID.
        /// </summary>
        [DataMember]
        public MPEString SSID { get; set; }

        /// <summary>
        ///  The identity certificate to use for EAP-based Wifi networks.
        /// </summary>
        [DataMember]
        public MPEString PayloadCertificateUUID { get; set; }

        /// <summary>
        ///  Enum used to represent the type of encryption used
        ///  in the Wifi network.
        /// </summary>
        public enum Encryption
        {
            /// <summary>
            ///  None
            /// </summary>
            None,
            /// <summary>
            ///  WEP
            /// </summary>
            WEP,
            /// <summary>
            ///  WPA/WPA2 shared
            /// </summary>
            WPA_WPA2,
            /// <summary>
            ///  WPA/WPA2
            /// </summary>
            Any_Personal,
            /// <summary>
            ///  WEP Enterprise
            /// </summary>
            WEP_Enterprise,
            /// <summary>
            ///  WPA/WPA2 Enterprise
            /// </summary>
            WPA_WPA2_Enterprise,
            /// <summary>
            ///  Any Enterprise
            /// </summary>
            Any_Enterprise
        }

        /// <summary>
        /// Class used to hold EAP client configurations for WPA and WPA2
        /// </summary>
        public class EAPClientConfiguration
        {
            /// <summary>
            /// The accepted EAP types
            /// </summary>
            public enum AcceptedTypes
            {
                /// <summary>
                /// EAP-FAST
                /// </summary>
                EAPFAST = 43,
                /// <summary>
                /// EAP-SIM
                /// </summary>
                EAPSIM = 18,
                /// <summary>
                /// EAP-LEAP
                /// </summary>
                LEAP = 17,
                /// <summary>
                /// EAP-PEAP
                /// </summary>
                PEAP = 25,
                /// <summary>
                /// EAP-TLS
                /// </summary>
                TLS = 13,
                /// <summary>
                /// EAP-TTLS
                /// </summary>
                TTLS = 21
            }

            /// <summary>
            /// EAP Inner Identities
            /// </summary>
            public enum InnerIdentities
            {
                /// <summary>
                /// The password authentication protocol
                /// </summary>
                PAP,
                /// <summary>
                /// The challenge handshake authentication protocol
                /// </summary>
                CHAP,
                /// <summary>
                /// The Microsoft challenge handshake authentication protocol
                /// </summary>
                MSCHAP,
                /// <summary>
                /// The Microsoft challenge handshake authentication protocol version 2
                /// </summary>
                MSCHAPv2
            }

            /// <summary>
            /// Supported EAP types
            /// </summary>
            public MPEBool SupportedEAPTypes { get; set; }

            /// <summary>
            ///  EAP-FAST
            /// </summary>
            public MPEBool EAPFAST { get; set; }
            /// <summary>
            ///  EAP-SIM
            /// </summary>
            public MPEBool EAPSIM { get; set; }
            /// <summary>
            ///  Inner identity for EAP authentication
            /// </summary>
            public MPEEnum<InnerIdentities> InnerIdentity { get; set; }
            /// <summary>
            ///  EAP-LEAP
            /// </summary>
            public MPEBool LEAP { get; set; }
            /// <summary>
            ///  Outer identity (username) for EAP authentication
            /// </summary>
            public MPEString OuterIdentity { get; set; }
            /// <summary>
            ///  Password for EAP authentication
            /// </summary>
            public MPEString Password { get; set; }
            /// <summary>
            ///  EAP-PEAP
            /// </summary>
            public MPEBool PEAP { get; set; }
            /// <summary>
            ///  Boolean that states whether or not to use a protected access credential (PAC) in the EAP-FAST
            /// </summary>
            public MPEBool ProvisionProtectedAccessCredential { get; set; }
            /// <summary>
            ///  Boolean that states whether or not to automatically provision the PAC in the EAP-FAST
            /// </summary>
            public MPEBool ProvisionProtectedAccessCredentialAnonymously { get; set; }
            /// <summary>
            ///  Whether or not the user will be prompted for a password during connection
            /// </summary>
            public MPEBool RequestPasswordDuringConnection { get; set; }
            /// <summary>
            ///  Certificates that the user trusts
            /// </summary>
            public List<string> TrustedCertificates { get; set; }
            /// <summary>
            ///  Allow the user to accept certificate names not found in the TrustedServerCertificateNames array
            /// </summary>
            public MPEBool AllowTrustExceptions { get; set; }
            /// <summary>
            ///  List of server certificate names the user trusts
            /// </summary>
            public List<MPEString> TrustedServerCertificateNames { get; set; }
            /// <summary>
            ///  EAP-TLS
            /// </summary>
            public MPEBool TLS { get; set; }
            /// <summary>
            ///  EAP-TTLS
            /// </summary>
            public MPEBool TTLS { get; set; }
            /// <summary>
            ///  Whether or not to use a protected access credential (PAC) in the EAP-FAST
            /// </summary>
            public MPEBool UseProtectedAccessCredential { get; set; }
            /// <summary>
            ///  User name for EAP authentication
            /// </summary>
            public MPEString UserName { get; set; }
        }
    }
}
