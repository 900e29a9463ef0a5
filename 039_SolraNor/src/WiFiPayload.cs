/*
 * Models a managed Wi-Fi network dictionary and its nested EAP client configuration, turning typed
 * properties into string, boolean and array keys. The EAP part is kept as raw XML under
 * EAPClientConfiguration and rebuilt into a new object on every read, so changes to that object
 * must be written back with SetEAPClientConfiguration. Setters enforce dependencies between keys:
 * Password needs an encryption type other than None, and PAC provisioning needs PAC use. The inner
 * identity needs TTLS, and the outer identity needs TTLS, PEAP or EAP-FAST. Switching off a
 * prerequisite removes or resets the keys that depend on it, so set prerequisites first.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;

namespace SolraNor
{
    /// <summary>
    /// A configuration profile for setting up a Wi-Fi network on iOS devices.
    /// </summary>
    [Serializable]
    public class WiFiPayload : BasicPayload, ISerializable
    {
        /// <summary>
        /// The constant expressing the PayloadType of this payload (i.e. "com.apple.wifi.managed").
        /// </summary>
        public const string PAYLOAD_TYPE = "com.apple.wifi.managed";

        /// <summary>
        /// Create a new WiFiPayload with an empty data set.
        /// </summary>
        public WiFiPayload() : base() { }

        /// <summary>
        /// Create a WiFiPayload from an existing BasicPayload.
        /// </summary>
        /// <param name="bp">The BasicPayload to cast to a WiFiPayload.</param>
        public WiFiPayload(BasicPayload bp)
            : base(bp.GetXmlString())
        {
            // Only the source's stored type is compared, because PayloadType on this instance is
            // the constant. The XML has already been copied when a mismatch throws.
            if (bp.PayloadType != PayloadType)
            {
                throw new PayloadTypeMismatch("Payload type mismatch.");
            }
        }

        /// <summary>
        /// Constructs a WiFiPayload from serialized information about a Profile.
        /// </summary>
        /// <param name="info">A SerializationInfo object containing the serialized information about a Profile.</param>
        /// <param name="ctxt">The context information about the source or destination of serialization.</param>
        public WiFiPayload(SerializationInfo info, StreamingContext ctxt) : this(new BasicPayload(info.GetString("XML"))) { }

        /// <summary>
        /// Always returns WiFiPayload.PAYLOAD_TYPE.
        /// </summary>
        public override string PayloadType
        {
            // Reporting the constant keeps the type fixed even if the copied XML held another
            // PayloadType value.
            get { return PAYLOAD_TYPE; }
            protected set { base.PayloadType = value; } //set accessor must be protected or internal because we override properties that have internal/protected set accessors already, so we must mirror that functionality here. Otherwise, the compiler will throw an error.
        }

        /// <summary>
        /// The type of encryption used. One of Any, WEP, WPA, or None.
        /// </summary>
        public Encryption EncryptionType
        {
            get
            {
                // The stored string must be exactly WEP, WPA, None or Any, with matching case;
                // anything else throws FormatException. Password reads this property first, so an
                // unrecognised value blocks Password too.
                switch (GetStringValue("EncryptionType"))
                {
                    case "WEP":
                        {
                            return Encryption.WEP;
                        }
                    case "WPA":
                        {
                            return Encryption.WPA;
                        }
                    case "None":
                        {
                            return Encryption.None;
                        }
                    case "Any":
                        {
                            return Encryption.Any;
                        }
                    default:
                        {
                            throw new FormatException("EncryptionType contains an invalid value.");
                        }
                }
            }
            set
            {
                // Each enum member is written as its own name. A value outside the four declared
                // members matches no case and leaves EncryptionType unchanged.
                switch (value)
                {
                    case Encryption.WEP:
                        {
                            SetStringValue("EncryptionType", "WEP");
                            break;
                        }
                    case Encryption.WPA:
                        {
                            SetStringValue("EncryptionType", "WPA");
                            break;
                        }
                    case Encryption.Any:
                        {
                            SetStringValue("EncryptionType", "Any");
                            break;
                        }
                    case Encryption.None:
                        {
                            SetStringValue("EncryptionType", "None");

                            // Choosing None removes any stored password, so switching back to WEP
                            // or WPA later needs Password to be set again.
                            RemoveValue("Password");

                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Whether the WiFi network has a hidden SSID.
        /// </summary>
        public bool HiddenNetwork
        {
            // The dictionary key is HIDDEN_NETWORK, not the property name; likewise SSID below is
            // stored under SSID_STR.
            get { return GetBoolValue("HIDDEN_NETWORK"); }
            set { SetBoolValue("HIDDEN_NETWORK", value); }
        }

        /// <summary>
        /// The name of the WiFi network's SSID.
        /// </summary>
        public string SSID
        {
            get { return GetStringValue("SSID_STR"); }
            set { SetStringValue("SSID_STR", value); }
        }

        /// <summary>
        /// The password to connect to the WiFi network's SSID. Cannot be used if EncryptionType is set to None.
        /// </summary>
        public string Password
        {
            get
            {
                // Reads EncryptionType, so the encryption type must be set before Password can be
                // read or written. With None this throws KeyNotValidInCurrentState.
                if (EncryptionType == Encryption.None)
                {
                    throw new KeyNotValidInCurrentState("Password is not available when EncryptionType is None.");
                }
                return GetStringValue("Password");
            }
            set
            {
                if (EncryptionType == Encryption.None)
                {
                    throw new KeyNotValidInCurrentState("Password is not available when EncryptionType is None.");
                }
                // Stored as a plain string entry, which stays until EncryptionType is later set to
                // None.
                SetStringValue("Password", value);
            }
        }

        /// <summary>
        /// The UUID of the certificate used for authentication. The certificate must exist in the same profile.
        /// </summary>
        public string PayloadCertificateUUID
        {
            // Only the UUID string is stored here.
            get { return GetStringValue("PayloadCertificateUUID"); }
            set { SetStringValue("PayloadCertificateUUID", value); }
        }

        #region EAPClientConfiguration
        /// <summary>
        /// The raw XML EAPClientConfiguration dictionary.
        /// </summary>
        protected string EAPClientConfigurationXML
        {
            get
            {
                // When the key is absent, an empty dict is written first, so even a read adds
                // EAPClientConfiguration to the network dictionary.
                if (!KeyPresent("EAPClientConfiguration"))
                {
                    EAPClientConfigurationXML = String.Empty;
                }

                return GetCustomValue("EAPClientConfiguration", true);
            }
            set
            {
                // Written as a dict, so the value is the dictionary's contents without its own
                // dict tag. This matches the wrapper that GetEAPClientConfiguration adds back when
                // parsing.
                SetCustomValue("EAPClientConfiguration", "dict", value, true);
            }
        }

        /// <summary>
        /// Sets the EAP client configuration.
        /// </summary>
        /// <param name="ecc">The EAPClientConfiguration to use.</param>
        public void SetEAPClientConfiguration(EAPClientConfiguration ecc)
        {
            // Stores only the children of the EAP dictionary, as a snapshot of ecc at call time;
            // later edits to ecc need another call.
            EAPClientConfigurationXML = ecc.GetInnerXmlString();
        }

        /// <summary>
        /// Gets the EAPClientConfiguration dictionary.
        /// </summary>
        /// <returns>The EAPClientConfiguration dictionary stored.</returns>
        public EAPClientConfiguration GetEAPClientConfiguration()
        {
            //Load EAP client configuration into an XmlDocument.
            XmlDocument xd = new XmlDocument();
            // The dict wrapper restores the element removed on storing and lets an empty
            // configuration parse as an empty dict.
            xd.LoadXml("<dict>" + EAPClientConfigurationXML + "</dict>");

            //Get all nodes.
            XmlNodeList xnl = xd.SelectNodes("/");

            // The InnerXml of the document node is the complete dict element, which becomes the
            // new object's data. Each call returns a fresh, independent object.
            return new EAPClientConfiguration(xnl[0].InnerXml);
        }

        #region EAPClientConfiguration SubPayload
        /// <summary>
        /// Controls EAP settings on the device.
        /// </summary>
        [Serializable]
        public class EAPClientConfiguration : Payload
        {
            /// <summary>
            /// Create a new EAPClientConfiguration with an empty data set.
            /// </summary>
            public EAPClientConfiguration() : this(String.Empty) { }

            /// <summary>
            /// Create a EAPClientConfiguration with the XML data passed.
            /// </summary>
            /// <param name="xmlPayloadNode"></param>
            public EAPClientConfiguration(string xmlPayloadNode) : base(xmlPayloadNode) { }

            /// <summary>
            /// Create a new EAPClientConfiguration from serialized information about a Profile.
            /// </summary>
            /// <param name="info">A SerializationInfo object containing the serialized information about a Profile.</param>
            /// <param name="ctxt">The context information about the source or destination of serialization.</param>
            public EAPClientConfiguration(SerializationInfo info, StreamingContext ctxt) : this(info.GetString("XML")) { }

            /// <summary>
            /// Whether to use the Protected Access Credential as opposed to a username and password. EAPFASTUsePAC
            /// </summary>
            public bool UseProtectedAccessCredential
            {
                // The three EAPFAST-prefixed keys form a chain of flags, and each later flag's
                // setter checks the one before it.
                get { return GetBoolValue("EAPFASTUsePAC"); }
                set
                {
                    // Turning PAC use off also writes false to both provisioning keys, which keeps
                    // the chain Use, Provision, ProvisionAnonymously consistent. Turning it on
                    // leaves them as they were.
                    if (!value)
                    {
                        SetBoolValue("EAPFASTProvisionPAC", value);
                        SetBoolValue("EAPFASTProvisionPACAnonymously", value);
                    }

                    // Written last, after any cascade, so PAC use reads back as the value just
                    // given.
                    SetBoolValue("EAPFASTUsePAC", value);
                }
            }

            /// <summary>
            /// Whether to obtain a new Protected Access Credential. EAPFASTProvisionPAC.
            /// </summary>
            public bool ProvisionProtectedAccessCredential
            {
                get { return GetBoolValue("EAPFASTProvisionPAC"); }
                set
                {
                    // Provisioning can only change while PAC use is on, so set
                    // UseProtectedAccessCredential to true first. Otherwise
                    // KeyNotValidInCurrentState is thrown, even when writing false.
                    if (!UseProtectedAccessCredential)
                    {
                        throw new KeyNotValidInCurrentState("ProvisionProtectedAccessCredential cannot be set unless UseProtectedAccessCredential is enabled");
                    }

                    // Switching provisioning off also writes false to anonymous provisioning, so
                    // through these setters the anonymous flag cannot stay true without
                    // provisioning.
                    if (!value)
                    {
                        SetBoolValue("EAPFASTProvisionPACAnonymously", value);
                    }

                    SetBoolValue("EAPFASTProvisionPAC", value);
                }
            }

            /// <summary>
            /// Whether to allow anonymously provisioning obtaining a new Protected Access Credential. EAPFASTProvisionPACAnonymously.
            /// </summary>
            public bool ProvisionProtectedAccessCredentialAnonymously
            {
                get { return GetBoolValue("EAPFASTProvisionPACAnonymously"); }
                set
                {
                    // Reads the provisioning flag, so the full order is
                    // UseProtectedAccessCredential, then ProvisionProtectedAccessCredential, then
                    // this.
                    if (!ProvisionProtectedAccessCredential)
                    {
                        throw new KeyNotValidInCurrentState("ProvisionProtectedAccessCredentialAnonymously cannot be set unless ProvisionProtectedAccessCredential is enabled");
                    }

                    // Writing false here changes only this key; the two earlier flags keep their
                    // values.
                    SetBoolValue("EAPFASTProvisionPACAnonymously", value);
                }
            }

            /// <summary>
            /// The UserName to use. UserName.
            /// </summary>
            public string UserName
            {
                // UserName has no dependency checks and is stored as a plain string.
                get { return GetStringValue("UserName"); }
                set { SetStringValue("UserName", value); }
            }

            /// <summary>
            /// The user's password. UserPassword.
            /// </summary>
            public string Password
            {
                get { return GetStringValue("UserPassword"); }
                set
                {
                    // While OneTimeUserPassword is present, a stored password is refused. The
                    // check is on whether the key exists, not on its boolean value.
                    if (KeyPresent("OneTimeUserPassword"))
                    {
                        throw new KeyNotValidInCurrentState("Password cannot be set unless RequestPasswordDuringConnection is disabled");
                    }

                    // Stored as UserPassword, although the property is named Password.
                    SetStringValue("UserPassword", value);
                }
            }

            /// <summary>
            /// Whether to request a new password during connection. Enabling it removes any stored Password value.
            /// </summary>
            public bool RequestPasswordDuringConnection
            {
                // Only whether the key exists decides the result. The setter writes the key only
                // with true and removes it for false, so the two stay in step.
                get { return KeyPresent("OneTimeUserPassword"); }
                set
                {
                    if (value)
                    {
                        // The stored password is removed first, so enabling the prompt discards an
                        // earlier Password, and disabling it later does not bring it back.
                        RemoveValue("UserPassword");

                        // Written as a boolean true, although only the key's existence is read
                        // back.
                        SetBoolValue("OneTimeUserPassword", value);
                    }
                    else
                    {
                        // Disabling only removes the flag; if a password is wanted, it must be set
                        // again explicitly.
                        RemoveValue("OneTimeUserPassword");
                    }
                }
            }

            /// <summary>
            /// The authentication protocol to use for encrypted EAP types.
            /// </summary>
            public InnerIdentities InnerIdentity
            {
                get
                {
                    // Maps the four accepted strings to the enum; a value matching none of them
                    // throws FormatException.
                    switch (GetStringValue("TTLSInnerAuthentication"))
                    {
                        case "PAP":
                            {
                                return InnerIdentities.PAP;
                            }
                        case "CHAP":
                            {
                                return InnerIdentities.CHAP;
                            }
                        case "MSCHAP":
                            {
                                return InnerIdentities.MSCHAP;
                            }
                        case "MSCHAPv2":
                            {
                                return InnerIdentities.MSCHAPv2;
                            }
                        default:
                            {
                                throw new FormatException("InnerIdentity contains an invalid value");
                            }
                    }
                }

                set
                {
                    // Can only be set while TTLS is in AcceptEAPTypes; turning TTLS off later
                    // removes this key.
                    if (!TTLS)
                    {
                        throw new KeyNotValidInCurrentState("InnerIdentity cannot be set unless TTLS is enabled");
                    }

                    // A value outside the four enum members matches no case and leaves the stored
                    // string unchanged.
                    switch (value)
                    {
                        case InnerIdentities.PAP:
                            {
                                SetStringValue("TTLSInnerAuthentication", "PAP");

                                //Exit switch statement.
                                break;
                            }
                        case InnerIdentities.CHAP:
                            {
                                SetStringValue("TTLSInnerAuthentication", "CHAP");

                                //Exit switch statement.
                                break;
                            }
                        case InnerIdentities.MSCHAP:
                            {
                                SetStringValue("TTLSInnerAuthentication", "MSCHAP");

                                //Exit switch statement.
                                break;
                            }
                        case InnerIdentities.MSCHAPv2:
                            {
                                SetStringValue("TTLSInnerAuthentication", "MSCHAPv2");

                                //Exit switch statement.
                                break;
                            }
                    }
                }
            }

            /// <summary>
            /// Readable at any time, but it can only be set while at least one of TTLS, PEAP or
            /// EAP-FAST is accepted. Clearing the last of those three removes the key.
            /// </summary>
            public string OuterIdentity
            {
                get { return GetStringValue("OuterIdentity"); }
                set
                {
                    // Each of these three reads parses the accepted-type list, so OuterIdentity
                    // must be set after at least one of them is enabled.
                    if (!TTLS && !PEAP && !EAPFAST)
                    {
                        throw new KeyNotValidInCurrentState("OuterIdentity cannot be set unless one or more of TTLS, PEAP, and EAPFAST are enabled");
                    }

                    SetStringValue("OuterIdentity",value);
                }
            }

            /// <summary>
            /// Allow exceptions for invalid certificates. TLSAllowTrustExceptions.
            /// </summary>
            public bool AllowTrustExceptions
            {
                // A plain boolean key with no dependency on the accepted EAP types.
                get { return GetBoolValue("TLSAllowTrustExceptions"); }
                set { SetBoolValue("TLSAllowTrustExceptions", value); }
            }

            /// <summary>
            /// Whether to use the EAP-TLS authentication protocol.
            /// </summary>
            public bool TLS
            {
                // Each of these type flags parses AcceptEAPTypes on every read, so every property
                // access costs one XML parse.
                get { return GetSupportedEAPTypes().Contains(AcceptedTypes.TLS); }
                set
                {
                    // Works on a fresh list and writes it back whole, with new types going to the
                    // end. Enabling TLS on a stored [25] gives [25, 13]; setting a flag to its
                    // current value rewrites the same list.
                    List<AcceptedTypes> types = GetSupportedEAPTypes();

                    if (value && !GetSupportedEAPTypes().Contains(AcceptedTypes.TLS))
                    {
                        types.Add(AcceptedTypes.TLS);
                    }

                    if (!value && GetSupportedEAPTypes().Contains(AcceptedTypes.TLS))
                    {
                        types.Remove(AcceptedTypes.TLS);
                    }
                    // Writes the whole list back through SetSupportedEAPTypes even when nothing
                    // changed, replacing the stored array text.
                    SetSupportedEAPTypes(types);
                }
            }

            /// <summary>
            /// Whether to use the EAP-LEAP authentication protocol.
            /// </summary>
            public bool LEAP
            {
                get { return GetSupportedEAPTypes().Contains(AcceptedTypes.LEAP); }
                set
                {
                    // LEAP has no dependent keys; like TLS, it only adds or removes its number,
                    // 17, from the list.
                    List<AcceptedTypes> types = GetSupportedEAPTypes();

                    if (value && !GetSupportedEAPTypes().Contains(AcceptedTypes.LEAP))
                    {
                        types.Add(AcceptedTypes.LEAP);
                    }

                    if (!value && GetSupportedEAPTypes().Contains(AcceptedTypes.LEAP))
                    {
                        types.Remove(AcceptedTypes.LEAP);
                    }
                    SetSupportedEAPTypes(types);
                }
            }

            /// <summary>
            /// Whether to use the EAP-FAST authentication protocol.
            /// </summary>
            public bool EAPFAST
            {
                get { return GetSupportedEAPTypes().Contains(AcceptedTypes.EAPFAST); }
                set
                {
                    // EAP-FAST's number, 43, is appended when it is enabled; when it is disabled,
                    // the outer identity may be removed first.
                    List<AcceptedTypes> types = GetSupportedEAPTypes();

                    if (value && !GetSupportedEAPTypes().Contains(AcceptedTypes.EAPFAST))
                    {
                        types.Add(AcceptedTypes.EAPFAST);
                    }

                    // Before EAP-FAST is removed, OuterIdentity is dropped only if neither PEAP
                    // nor TTLS remains, since either of those still allows it.
                    if (!value && GetSupportedEAPTypes().Contains(AcceptedTypes.EAPFAST))
                    {
                        if (!value && !PEAP && !TTLS)
                        {
                            RemoveValue("OuterIdentity");
                        }

                        types.Remove(AcceptedTypes.EAPFAST);
                    }
                    SetSupportedEAPTypes(types);
                }
            }

            /// <summary>
            /// Whether to use the EAP-TTLS authentication protocol.
            /// </summary>
            public bool TTLS
            {
                get { return GetSupportedEAPTypes().Contains(AcceptedTypes.TTLS); }
                set
                {
                    // TTLS, number 21, has two dependent keys: the inner authentication, and
                    // OuterIdentity when TTLS is the last of the three types that allow it.
                    List<AcceptedTypes> types = GetSupportedEAPTypes();

                    if (value && !GetSupportedEAPTypes().Contains(AcceptedTypes.TTLS))
                    {
                        types.Add(AcceptedTypes.TTLS);
                    }

                    if (!value && GetSupportedEAPTypes().Contains(AcceptedTypes.TTLS))
                    {
                        // Turning TTLS off always removes the inner authentication key, because
                        // InnerIdentity depends on TTLS alone.
                        RemoveValue("TTLSInnerAuthentication");

                        // OuterIdentity stays if PEAP or EAP-FAST is still accepted. These checks
                        // read the list as stored, before TTLS is removed from the local copy.
                        if (!value && !PEAP && !EAPFAST)
                        {
                            RemoveValue("OuterIdentity");
                        }

                        types.Remove(AcceptedTypes.TTLS);
                    }
                    SetSupportedEAPTypes(types);
                }
            }

            /// <summary>
            /// Whether to use the PEAP authentication protocol.
            /// </summary>
            public bool PEAP
            {
                get { return GetSupportedEAPTypes().Contains(AcceptedTypes.PEAP); }
                set
                {
                    // PEAP's number, 25, is appended when it is enabled; disabling it may also
                    // remove OuterIdentity.
                    List<AcceptedTypes> types = GetSupportedEAPTypes();

                    if (value && !GetSupportedEAPTypes().Contains(AcceptedTypes.PEAP))
                    {
                        types.Add(AcceptedTypes.PEAP);
                    }

                    if (!value && GetSupportedEAPTypes().Contains(AcceptedTypes.PEAP))
                    {
                        // Same rule as for EAP-FAST and TTLS: the outer identity is removed only
                        // with the last of the three types that allow it.
                        if (!value && !TTLS && !EAPFAST)
                        {
                            RemoveValue("OuterIdentity");
                        }

                        types.Remove(AcceptedTypes.PEAP);
                    }
                    SetSupportedEAPTypes(types);
                }
            }

            /// <summary>
            /// Whether to use the EAP-SIM authentication protocol.
            /// </summary>
            public bool EAPSIM
            {
                get { return GetSupportedEAPTypes().Contains(AcceptedTypes.EAPSIM); }
                set
                {
                    List<AcceptedTypes> types = GetSupportedEAPTypes();

                    // EAP-SIM, like TLS and LEAP, has no dependent keys, so toggling it only edits
                    // the list.
                    if (value && !GetSupportedEAPTypes().Contains(AcceptedTypes.EAPSIM))
                    {
                        types.Add(AcceptedTypes.EAPSIM);
                    }

                    if (!value && GetSupportedEAPTypes().Contains(AcceptedTypes.EAPSIM))
                    {
                        types.Remove(AcceptedTypes.EAPSIM);
                    }
                    SetSupportedEAPTypes(types);
                }
            }

            /// <summary>
            /// A raw XML array of the accepted authentication protocols. AcceptEAPTypes.
            /// </summary>
            protected string SupportedEAPTypes
            {
                get
                {
                    // An absent AcceptEAPTypes key is first written as an empty array, so even the
                    // type-flag getters add this key to the dictionary.
                    if (!KeyPresent("AcceptEAPTypes"))
                    {
                        SupportedEAPTypes = String.Empty;
                    }

                    return GetCustomValue("AcceptEAPTypes", true);
                }
                set
                {
                    // Written as an array; SetSupportedEAPTypes supplies only the integer
                    // children, which GetSupportedEAPTypes wraps in array tags again before
                    // parsing.
                    SetCustomValue("AcceptEAPTypes", "array", value, true);
                }
            }

            /// <summary>
            /// Set the supported EAP authenication protocols.
            /// </summary>
            /// <param name="st">The List of AcceptedTypes for supported protocols.</param>
            protected void SetSupportedEAPTypes(List<AcceptedTypes> st)
            {
                XmlDocument xd = new XmlDocument();
                XmlNode arrayNode, integerNode;
                // Builds the array in a scratch document and stores only its InnerXml. For TLS and
                // PEAP that is "<integer>13</integer><integer>25</integer>".
                arrayNode = xd.CreateNode(XmlNodeType.Element, "array", null);

                foreach (AcceptedTypes t in st)
                {
                    integerNode = xd.CreateNode(XmlNodeType.Element, "integer", null);
                    // The enum's numeric value is what goes into the profile, so changing the
                    // numbers in AcceptedTypes changes the emitted types.
                    integerNode.InnerText = Convert.ToString((int)t);
                    arrayNode.AppendChild(integerNode);
                }
                // The array must be attached as the document element before DocumentElement can be
                // read below.
                xd.AppendChild(arrayNode);

                SupportedEAPTypes = xd.DocumentElement.InnerXml;
            }

            /// <summary>
            /// Get the List of AcceptedTypes for the EAPClientConfiguration.
            /// </summary>
            /// <returns>List of AcceptedTypes defining the authentication protocols to be used.</returns>
            protected List<AcceptedTypes> GetSupportedEAPTypes()
            {
                XmlDocument xd = new XmlDocument();
                // Created before the try so that the catch block can return it, still empty, if
                // parsing fails.
                List<AcceptedTypes> types = new List<AcceptedTypes>();
                try
                {
                    // The array tags give LoadXml the single root it needs; an empty stored list
                    // parses to an empty result.
                    xd.LoadXml("<array>" + SupportedEAPTypes + "</array>");

                    XmlNodeList xnl = xd.SelectNodes("/array/integer");

                    for (int i = 0; i < xnl.Count; i++)
                    {
                        // Convert.ToInt32 throws FormatException on non-numeric text, and that
                        // exception is not caught here. A number with no enum member, such as 99,
                        // is still cast and kept in the list.
                        types.Add((AcceptedTypes)Convert.ToInt32(xnl[i].InnerText));
                    }
                }
                catch (XmlException)
                {
                    // Malformed stored XML gives an empty list, because LoadXml fails before any
                    // entry is added.
                    return types;
                }

                return types;
            }

            /// <summary>
            /// Raw XML Array of trusted certificates. PayloadCertificateAnchorUUID.
            /// </summary>
            protected string TrustedCertificates
            {
                get
                {
                    // Same lazy initialisation: reading with the key absent first writes an empty
                    // array.
                    if (!KeyPresent("PayloadCertificateAnchorUUID"))
                    {
                        TrustedCertificates = String.Empty;
                    }

                    // Returns the stored array children as raw text, which the list methods wrap
                    // and parse.
                    return GetCustomValue("PayloadCertificateAnchorUUID", true);
                }
                set
                {
                    // Written as an array; SetTrustedCertificates supplies only the string
                    // children.
                    SetCustomValue("PayloadCertificateAnchorUUID", "array", value, true);
                }
            }

            /// <summary>
            /// Set the trusted certificates used for the EAP client configuration.
            /// </summary>
            /// <param name="tc">A list of certificate UUIDs for the trusted certificates.</param>
            public void SetTrustedCertificates(List<string> tc)
            {
                // Replaces the whole list; an empty list stores an empty array rather than
                // removing the key.
                XmlDocument xd = new XmlDocument();
                XmlNode arrayNode, stringNode;
                arrayNode = xd.CreateNode(XmlNodeType.Element, "array", null);

                foreach (string s in tc)
                {
                    stringNode = xd.CreateNode(XmlNodeType.Element, "string", null);
                    // Setting InnerText escapes characters such as < and &, and reading InnerText
                    // in GetTrustedCertificates turns them back.
                    stringNode.InnerText = s;
                    arrayNode.AppendChild(stringNode);
                }
                xd.AppendChild(arrayNode);

                TrustedCertificates = xd.DocumentElement.InnerXml;
            }

            /// <summary>
            /// Get the trusted certificate UUIDs.
            /// </summary>
            /// <returns>The list of trusted certificate UUIDs.</returns>
            public List<string> GetTrustedCertificates()
            {
                //Define XML parsers / arrays.
                XmlDocument xd = new XmlDocument();

                //Define return variable.
                List<string> lResults = new List<string>();

                //Load the trusted certificates as an array into a new XmlDocument object.
                xd.LoadXml("<array>" + TrustedCertificates + "</array>");

                //Load all 'string' nodes into the XmlNodeList.
                XmlNodeList xnl = xd.SelectNodes("/array/string");

                //Iterate through each node and add the InnerText values to the List.
                for (int i = 0; i < xnl.Count; i++)
                {
                    // Only string children are collected; any other element in the stored array is
                    // ignored.
                    lResults.Add(xnl[i].InnerText);
                }

                //Return the List of values.
                return lResults;
            }

            /// <summary>
            /// Raw XML Array of trusted server certificates. TLSTrustedServerNames.
            /// </summary>
            protected string TrustedServerCertificateNames
            {
                get
                {
                    if (!KeyPresent("TLSTrustedServerNames"))
                    {
                        // Reading with the key absent first stores an empty TLSTrustedServerNames
                        // array.
                        TrustedServerCertificateNames = String.Empty;
                    }

                    return GetCustomValue("TLSTrustedServerNames", true);
                }
                set
                {
                    SetCustomValue("TLSTrustedServerNames", "array", value, true);
                }
            }

            /// <summary>
            /// Set the trusted server certificates used for the EAP client configuration.
            /// </summary>
            /// <param name="tscn">A list of certificate names for the trusted certificates.</param>
            public void SetTrustedServerCertificateNames(List<string> tscn)
            {
                // Built the same way as the trusted certificate array, replacing any previous
                // names with the given ones in list order.
                XmlDocument xd = new XmlDocument();
                XmlNode arrayNode, stringNode;
                arrayNode = xd.CreateNode(XmlNodeType.Element, "array", null);

                foreach (string s in tscn)
                {
                    stringNode = xd.CreateNode(XmlNodeType.Element, "string", null);
                    stringNode.InnerText = s;
                    arrayNode.AppendChild(stringNode);
                }
                xd.AppendChild(arrayNode);

                // Stores only the string children; the getter wraps them in array tags again to
                // parse them.
                TrustedServerCertificateNames = xd.DocumentElement.InnerXml;
            }

            /// <summary>
            /// Get the trusted server certificate names.
            /// </summary>
            /// <returns>The list of trusted certificate names.</returns>
            public List<string> GetTrustedServerCertificateNames()
            {
                //Define XML parsers / arrays.
                XmlDocument xd = new XmlDocument();

                //Define return variable.
                List<string> lResults = new List<string>();

                //Load the trusted server names as an array into a new XmlDocument object.
                xd.LoadXml("<array>" + TrustedServerCertificateNames + "</array>");

                //Load all 'string' nodes into the XmlNodeList.
                XmlNodeList xnl = xd.SelectNodes("/array/string");

                //Iterate through each node and add the InnerText values to the List.
                for (int i = 0; i < xnl.Count; i++)
                {
                    // Names come back in the order they were stored, with XML escaping undone by
                    // InnerText.
                    lResults.Add(xnl[i].InnerText);
                }

                //Return the List of values.
                return lResults;
            }

            /// <summary>
            /// A list of supported authentication protocols.
            /// </summary>
            public enum AcceptedTypes
            {
                /// <summary>
                /// These numbers are written as they are into AcceptEAPTypes and parsed back by
                /// value, so they must not be renumbered.
                /// </summary>
                TLS = 13,
                LEAP = 17,
                EAPSIM = 18,
                TTLS = 21,
                PEAP = 25,
                EAPFAST = 43
            }

            /// <summary>
            /// The accepted inner identity types.
            /// </summary>
            public enum InnerIdentities
            {
                /// <summary>
                /// Only the names are stored, as TTLSInnerAuthentication strings, so these numbers
                /// are not written to the profile by this class.
                /// </summary>
                PAP = 0,
                CHAP = 1,
                MSCHAP = 2,
                MSCHAPv2 = 3
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// The encryption types.
        /// </summary>
        public enum Encryption
        {
            /// <summary>
            /// Members are numbered from zero by default, but only their names are written to
            /// EncryptionType.
            /// </summary>
            Any, WEP, WPA, None
        }
    }
}
