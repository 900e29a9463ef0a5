/*
 * Converts a list of stored policy entries into one serialized XML configuration document for
 * managed Android handsets. The single translation method walks the entries in order and
 * dispatches on each entry's type string. Each entry becomes a generated XML type, which goes into
 * one of three lists: configuration settings, vendor policy settings or Android policy settings.
 * VPN entries are collected apart and wrapped in one container at the end. After serialization, a
 * few exact element texts are widened into comma-separated value lists. Certificate names for
 * Wi-Fi and IPSec entries come from the device config settings database singleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using Mobile.Public.Configurations;
using Mobile.Business.Database;
using Mobile.Business.AndroidOem.Config.Evritra;
using Mobile.Public.Configurations.Wifi;
using Mobile.Public.Configurations.VPN;

namespace Mobile.Business.AndroidOem.Config
{
    /// <summary>
    /// Holds a policy name and its entries until TranslateToXml is called; the class keeps no other
    /// state, so each call rebuilds the whole document from the stored entries.
    /// </summary>
    public class EvritraConfig
    {
        /// <summary>
        /// Used only in the header description text of the generated document.
        /// </summary>
        private string _policyName;
        /// <summary>
        /// Entries are read in list order, so the XML keeps that order within each output list; a
        /// null list makes the foreach in TranslateToXml throw a NullReferenceException.
        /// </summary>
        private List<ConfigData> _configs;

        /// <summary>
        /// Only stores the arguments; nothing is checked or converted until TranslateToXml runs.
        /// </summary>
        public EvritraConfig(string policyName, List<ConfigData> configs)
        {
            _policyName = policyName;
            _configs = configs;
        }
        
        /// <summary>
        /// Builds the header, sorts every entry into one of three setting lists (VPN entries go
        /// into a fourth list that is wrapped afterwards), serializes the root object with
        /// XmlSerializer and then rewrites some element texts in the result string. Entry types not
        /// matched by the switch are skipped silently, so an unknown type string adds nothing to
        /// the document.
        /// </summary>
        public string TranslateToXml()
        {
            lenovoconfigtype document = new lenovoconfigtype();

            // The header is filled the same way for every policy; only the description varies,
            // through the policy name.
            document.Header = new headertype();
            document.Header.Author = "CyviVia";
            document.Header.Description = String.Format("CyviVia device policy {0}", _policyName);
            document.Header.DisplayName = "CyviVia mobile device policy";
            // With XmlSerializer, a value-type member that has a matching *Specified flag is
            // written only when that flag is true, so the flags here make both header options
            // always appear.
            document.Header.RebootOnApply = yesnotype.no;
            document.Header.RebootOnApplySpecified = true;
            document.Header.AllowUserRemove = yesnotype.yes;
            document.Header.AllowUserRemoveSpecified = true;

            // Receives accounts, Wi-Fi profiles, certificates, the access point filter and, last,
            // the VPN container.
            List<object> evritraConfigSettings = new List<object>();
            // Receives the device control and security policy blocks.
            List<object> evritraPolicySettings = new List<object>();
            // Receives the password rules and, from security entries, the bare SD card encryption
            // option value.
            List<object> androidPolicySettings = new List<object>();
            // VPN profiles are collected here rather than added one by one, so they can all be
            // wrapped in a single VPN element after the loop.
            List<basevpnsettingstype> vpnConfigs = new List<basevpnsettingstype>();

            // Each entry is handled on its own; two entries of the same type produce two separate
            // output elements, with no merging or deduplication.
            foreach (ConfigData config in _configs)
            {
                // Every case casts config.Config to the class that matches the type string, so an
                // entry whose object does not match its type string throws InvalidCastException
                // and stops the whole translation.
                switch (config.ConfigType)
                {
                    case "ConfigType_Domain":
                        DomainConfig domainConfig = (DomainConfig)config.Config;
                        
                        // Only the server address and user ID are carried over to the domain
                        // account element.
                        domainaccounttype domainAcct = new domainaccounttype();
                        domainAcct.ServerAddress = domainConfig.ServerAddress;
                        domainAcct.UserID = domainConfig.UserID;

                        evritraConfigSettings.Add(domainAcct);

                        break;

                    // Only Exchange servers produce an element; an email entry with any other
                    // server type is read but adds nothing.
                    case "ConfigType_EmailService":
                        EmailServiceConfig emailServiceConfig = (EmailServiceConfig)config.Config;

                        if (emailServiceConfig.ServerType == EmailServiceConfig.EmailServerType.Exchange)
                        {
                            emailserveraccounttype emailConfig = new emailserveraccounttype();
                            emailConfig.ServerAddress = emailServiceConfig.ServerAddress;
                            emailConfig.UserID = emailServiceConfig.UserID;
                            emailConfig.Password = emailServiceConfig.Password;
                            // The bool flags become the yes/no enum used throughout the schema,
                            // for example SSL true gives yesnotype.yes.
                            emailConfig.SSL = emailServiceConfig.SSL ? yesnotype.yes : yesnotype.no;
                            emailConfig.AcceptAllCerts = emailServiceConfig.AcceptAllCerts ? yesnotype.yes : yesnotype.no;
                            emailConfig.Type = emailservertype.Exchange;

                            evritraConfigSettings.Add(emailConfig);
                        }

                        break;

                    // These two entry types are recognized but produce no output, unlike unknown
                    // types, which never reach a case at all.
                    case "ConfigType_Ex2010":
                        break;

                    case "ConfigType_Ex2007":
                        break;

                    // Open networks get a full WLAN profile with fixed defaults; only the display
                    // name, SSID and hidden flag come from the entry.
                    case "ConfigType_Wifi_OpenNetwork":
                        OpenNetworkConfig openNetworkConfig = (OpenNetworkConfig)config.Config;

                        wirelessprofiletype openNetworkConfigType = new wirelessprofiletype();
                        openNetworkConfigType.version = "0.01";
                        openNetworkConfigType.type = wirelessnetworktype.WLAN;
                        openNetworkConfigType.name = openNetworkConfig.DisplayName;
                        openNetworkConfigType.SSID = new ssidtype();
                        // The hidden flag is cast to the SSID type enum by number: hidden gives
                        // the member with value 1, visible the member with value 0.
                        openNetworkConfigType.SSID.type = (ssidtypestype)(openNetworkConfig.SSIDHidden ? 1 : 0);
                        openNetworkConfigType.SSID.Value = openNetworkConfig.SSID;
                        openNetworkConfigType.networktype = networktypestype.Infrastructure;
                        // Since the flag is false, XmlSerializer leaves the network type out of
                        // this profile even though a value was assigned above.
                        openNetworkConfigType.networktypeSpecified = false;
                        openNetworkConfigType.AuthenticationAlgorithm = authenticationalgorthimtype.Open;
                        // A WEP key block with default index 0 and no keys is still attached, so
                        // the element is always present in open profiles.
                        openNetworkConfigType.WEPKeys = new wepkeystype() { DefaultKeyIndex = 0 };
                        // RSN, CCMP group and CCMP pairwise are set here as single values; the
                        // string rewrites after serialization turn each into a wider list, for
                        // example RSN becomes WPA, RSN.
                        openNetworkConfigType.protocol = protocoltype.RSN;
                        openNetworkConfigType.protocolSpecified = true;
                        openNetworkConfigType.priority = 1;
                        openNetworkConfigType.status = statustype.ENABLED;
                        openNetworkConfigType.groupCipher = groupciphertype.CCMP;
                        openNetworkConfigType.groupCipherSpecified = true;
                        openNetworkConfigType.pairwiseCipher = pairwiseciphertype.CCMP;
                        openNetworkConfigType.pairwiseCipherSpecified = true;

                        evritraConfigSettings.Add(openNetworkConfigType);

                        break;
                    // WPA2 profiles always carry an 802.1X settings block; only its credential
                    // type and contents vary with the entry's credentials.
                    case "ConfigType_Wifi_WPA2":
                        WPA2Config wpa2Config = (WPA2Config)config.Config;

                        wirelessprofiletype wpa2ConfigType = new wirelessprofiletype();
                        wpa2ConfigType.version = "0.01";
                        wpa2ConfigType.type = wirelessnetworktype.WLAN;
                        wpa2ConfigType.name = wpa2Config.DisplayName;
                        wpa2ConfigType.SSID = new ssidtype();
                        wpa2ConfigType.SSID.type = (ssidtypestype)(wpa2Config.SSIDHidden ? 1 : 0);
                        wpa2ConfigType.SSID.Value = wpa2Config.SSID;
                        wpa2ConfigType.networktype = networktypestype.Infrastructure;
                        wpa2ConfigType.networktypeSpecified = false;
                        wpa2ConfigType.AuthenticationAlgorithm = authenticationalgorthimtype.Open;
                        // Turning this flag off keeps the authentication algorithm out of WPA2
                        // profiles, while open and WEP profiles set a value for it.
                        wpa2ConfigType.AuthenticationAlgorithmSpecified = false;
                        // IEEE8021X acts as the fallback: the switch below replaces it only for
                        // the three listed key management values, so any other value keeps it, and
                        // after serialization it is rewritten to WPA_EAP, IEEE8021X.
                        wpa2ConfigType.keymgmt = keymgmttype.IEEE8021X;
                        wpa2ConfigType.protocol = protocoltype.RSN;
                        wpa2ConfigType.protocolSpecified = true;
                        wpa2ConfigType.priority = 1;
                        wpa2ConfigType.status = statustype.ENABLED;
                        wpa2ConfigType.groupCipher = groupciphertype.CCMP;
                        wpa2ConfigType.groupCipherSpecified = true;
                        wpa2ConfigType.pairwiseCipher = pairwiseciphertype.CCMP;
                        wpa2ConfigType.pairwiseCipherSpecified = true;
                        wpa2ConfigType.WEPKeys = new wepkeystype() { DefaultKeyIndex = 0 };
                        // The preshared key is copied whatever the key management type, so it is
                        // also written for 802.1X and enterprise profiles if the entry has one.
                        wpa2ConfigType.presharedkey = wpa2Config.PreSharedKey;

                        switch (wpa2Config.KeyManagementType)
                        {
                            case KeyManagement.IEEE8021X:
                                wpa2ConfigType.keymgmt = keymgmttype.IEEE8021X;
                                break;
                            case KeyManagement.WPA_EAP:
                                wpa2ConfigType.keymgmt = keymgmttype.WPA_EAP;
                                break;
                            case KeyManagement.WPA_PSK:
                                wpa2ConfigType.keymgmt = keymgmttype.WPA_PSK;
                                break;
                        }

                        // The PEAP block starts as certificate credentials with empty user ID and
                        // password; if neither branch below matches, it is written like that, with
                        // no certificate names.
                        wpa2ConfigType.Use8021XSettings = new use8021xsettingstype();
                        wpa2ConfigType.Use8021XSettings.EAPType = "PEAP";
                        wpa2ConfigType.Use8021XSettings.UseCredentials = new credentialstype()
                        {
                            type = credentialtypestype.Certificate,
                            UserID = "",
                            Password = ""
                        };

                        // Without credential info, the certificate-type default built above is
                        // kept unchanged.
                        if (wpa2Config.CredentialsInfo != null)
                        {
                            // Certificate mode needs both indexes to be something other than -1;
                            // with UseCert set but either index at -1, neither branch runs and the
                            // empty certificate default stays.
                            if (wpa2Config.CredentialsInfo.UseCert && wpa2Config.CredentialsInfo.CACertificateIndex != -1 && wpa2Config.CredentialsInfo.UserCertificateIndex != -1)
                            {
                                // The stored indexes are turned into configuration names through
                                // the database singleton, so the profile points at certificate
                                // entries by name rather than embedding their data.
                                IDeviceConfigSettingsDb db = DeviceConfigSettingsDb.GetInstance();
                                string caCertSetting = db.GetDeviceConfigName(wpa2Config.CredentialsInfo.CACertificateIndex);
                                string userCertSetting = db.GetDeviceConfigName(wpa2Config.CredentialsInfo.UserCertificateIndex);
                                wpa2ConfigType.Use8021XSettings.UseCredentials.CaCertificateName = caCertSetting;
                                wpa2ConfigType.Use8021XSettings.UseCredentials.userCertificateName = userCertSetting;
                            }
                            else if (!wpa2Config.CredentialsInfo.UseCert && !string.IsNullOrEmpty(wpa2Config.CredentialsInfo.UserID))
                            {
                                // This branch runs only when certificates are not in use and a
                                // user ID is present; it switches the type and fills the user ID
                                // and password, and the password may be empty or null.
                                wpa2ConfigType.Use8021XSettings.UseCredentials.type = credentialtypestype.UserIDPassword;
                                wpa2ConfigType.Use8021XSettings.UseCredentials.UserID = wpa2Config.CredentialsInfo.UserID;
                                wpa2ConfigType.Use8021XSettings.UseCredentials.Password = wpa2Config.CredentialsInfo.Password;
                            }
                        }

                        evritraConfigSettings.Add(wpa2ConfigType);
                        break;
        
                    // WEP profiles use shared-key authentication with no key management and place
                    // the single key from the entry in the first key slot with default index 0.
                    case "ConfigType_Wifi_Wep":
                        WepConfig wepConfig = (WepConfig)config.Config;

                        wirelessprofiletype wepConfigType = new wirelessprofiletype();
                        wepConfigType.version = "0.01";
                        wepConfigType.protocol = protocoltype.RSN;
                        wepConfigType.protocolSpecified = true;
                        wepConfigType.priority = 1;
                        wepConfigType.type = wirelessnetworktype.WLAN;
                        wepConfigType.name = wepConfig.DisplayName;
                        wepConfigType.SSID = new ssidtype();
                        wepConfigType.SSID.type = (ssidtypestype)(wepConfig.SSIDHidden ? 1 : 0);
                        wepConfigType.SSID.Value = wepConfig.SSID;
                        wepConfigType.networktype = networktypestype.Infrastructure;
                        wepConfigType.networktypeSpecified = false;
                        wepConfigType.AuthenticationAlgorithm = authenticationalgorthimtype.Shared;
                        wepConfigType.keymgmt = keymgmttype.NONE;
                        wepConfigType.WEPKeys = new wepkeystype() { DefaultKeyIndex = 0, key1 = wepConfig.WEPKey };
                        wepConfigType.status = statustype.ENABLED;
                        // CCMP ciphers and the RSN protocol are set here too, so the rewrites
                        // after serialization widen them in WEP profiles just as in the other
                        // profiles.
                        wepConfigType.groupCipher = groupciphertype.CCMP;
                        wepConfigType.groupCipherSpecified = true;
                        wepConfigType.pairwiseCipher = pairwiseciphertype.CCMP;
                        wepConfigType.pairwiseCipherSpecified = true;

                        evritraConfigSettings.Add(wepConfigType);
                        
                        break;

                    // The 802.1X entry is the only Wi-Fi type whose protocol, ciphers,
                    // authentication algorithm, key management, proxy and WEP keys all come from
                    // the entry instead of fixed defaults.
                    case "ConfigType_Wifi_8021x":
                        W8021xConfig Wifi8021xConfig = (W8021xConfig)config.Config;

                        wirelessprofiletype Wifi8021xConfigType = new wirelessprofiletype();
                        Wifi8021xConfigType.version = "0.01";
                        Wifi8021xConfigType.type = wirelessnetworktype.WLAN;
                        Wifi8021xConfigType.name = Wifi8021xConfig.DisplayName;
                        Wifi8021xConfigType.presharedkey = Wifi8021xConfig.PreSharedKey;
                        Wifi8021xConfigType.SSID = new ssidtype();
                        Wifi8021xConfigType.SSID.type = (ssidtypestype)(Wifi8021xConfig.SSIDHidden ? 1 : 0);
                        Wifi8021xConfigType.SSID.Value = Wifi8021xConfig.SSID;
                        
                        // BSSID is written only when the entry has one, so an empty BSSID is left
                        // out of the profile.
                        if (!string.IsNullOrEmpty(Wifi8021xConfig.BSSID))
                          Wifi8021xConfigType.BSSID = Wifi8021xConfig.BSSID;

                        Wifi8021xConfigType.networktype = networktypestype.Infrastructure;
                        // Unlike the other Wi-Fi profiles, this one sets the flag, so the
                        // infrastructure network type is written.
                        Wifi8021xConfigType.networktypeSpecified = true;
                        // Shared and any value not listed here both map to Shared authentication.
                        switch(Wifi8021xConfig.AuthenticationAlgo)
                        {
                            case W8021xConfig.AuthenticationAlgorithm.LEAP:
                                Wifi8021xConfigType.AuthenticationAlgorithm = authenticationalgorthimtype.LEAP;
                                break;
                            case W8021xConfig.AuthenticationAlgorithm.Open:
                                Wifi8021xConfigType.AuthenticationAlgorithm = authenticationalgorthimtype.Open;
                                break;
                            case W8021xConfig.AuthenticationAlgorithm.Shared:
                            default:
                                Wifi8021xConfigType.AuthenticationAlgorithm = authenticationalgorthimtype.Shared;
                                break;
                        }

                        // A key management value outside these three cases leaves keymgmt at the
                        // default value of its type; a result of IEEE8021X is later rewritten to
                        // WPA_EAP, IEEE8021X.
                        switch(Wifi8021xConfig.KeyManagementType)
                        {
                            case KeyManagement.IEEE8021X:
                                Wifi8021xConfigType.keymgmt = keymgmttype.IEEE8021X;
                                break;
                            case KeyManagement.WPA_EAP:
                                Wifi8021xConfigType.keymgmt = keymgmttype.WPA_EAP;
                                break;
                            case KeyManagement.WPA_PSK:
                                Wifi8021xConfigType.keymgmt = keymgmttype.WPA_PSK;
                                break;
                        }

                        // Values other than TKIP and CCMP become NONE; a CCMP result is later
                        // widened to TKIP, CCMP by the string rewrite.
                        switch(Wifi8021xConfig.PairwiseCipherType)
                        {
                            case W8021xConfig.PairwiseCipher.TKIP:
                                Wifi8021xConfigType.pairwiseCipher = pairwiseciphertype.TKIP;
                                break;
                            case W8021xConfig.PairwiseCipher.CCMP:
                                Wifi8021xConfigType.pairwiseCipher = pairwiseciphertype.CCMP;
                                break;
                            default:
                                Wifi8021xConfigType.pairwiseCipher = pairwiseciphertype.NONE;
                                break;
                        }

                        Wifi8021xConfigType.pairwiseCipherSpecified = true;
                        // Values outside CCMP, TKIP and Wep104 fall back to WEP40, so the group
                        // cipher is always written with some value.
                        switch (Wifi8021xConfig.GroupCipherType)
                        {
                            case W8021xConfig.GroupCipher.CCMP:
                                Wifi8021xConfigType.groupCipher = groupciphertype.CCMP;
                                break;
                            case W8021xConfig.GroupCipher.TKIP:
                                Wifi8021xConfigType.groupCipher = groupciphertype.TKIP;
                                break;
                            case W8021xConfig.GroupCipher.WEP104:
                                Wifi8021xConfigType.groupCipher = groupciphertype.WEP104;
                                break;
                            default:
                                Wifi8021xConfigType.groupCipher = groupciphertype.WEP40;
                                break;
                        }

                        Wifi8021xConfigType.groupCipherSpecified = true;
                        // Only RSN keeps RSN, and it is later widened to WPA, RSN; every other
                        // value becomes WPA.
                        switch(Wifi8021xConfig.ProtocolType)
                        {
                            case W8021xConfig.Protocol.RSN:
                                Wifi8021xConfigType.protocol = protocoltype.RSN;
                                break;
                            default:
                                Wifi8021xConfigType.protocol = protocoltype.WPA;
                                break;
                        }

                        Wifi8021xConfigType.protocolSpecified = true;

                        // A proxy is written only when proxy info exists and both address and port
                        // are non-empty; a missing port drops the whole proxy, including any
                        // credentials.
                        if (Wifi8021xConfig.ProxyInfo == null ||
                            string.IsNullOrEmpty(Wifi8021xConfig.ProxyInfo.Address) ||
                            string.IsNullOrEmpty(Wifi8021xConfig.ProxyInfo.Port))
                            Wifi8021xConfigType.proxy = null;
                        else
                        {
                            Wifi8021xConfigType.proxy = new proxytype();
                            Wifi8021xConfigType.proxy.address = Wifi8021xConfig.ProxyInfo.Address;
                            Wifi8021xConfigType.proxy.port = Wifi8021xConfig.ProxyInfo.Port;
                            Wifi8021xConfigType.proxy.requiresauth = Wifi8021xConfig.ProxyInfo.RequiresAuthentication ? yesnotype.yes : yesnotype.no;
                            Wifi8021xConfigType.proxy.UserID = Wifi8021xConfig.ProxyInfo.UserID;
                            Wifi8021xConfigType.proxy.Password = Wifi8021xConfig.ProxyInfo.Password;
                            // The proxy type is always HTTP; the entry has no field that chooses
                            // it.
                            Wifi8021xConfigType.proxy.type = proxytypestype.HTTP;
                        }

                        // Unlike the WPA2 case, an 802.1X profile gets settings only when one of
                        // the two credential branches matches; otherwise Use8021XSettings is null,
                        // so the block is left out.
                        if (Wifi8021xConfig.CredentialsInfo == null)
                            Wifi8021xConfigType.Use8021XSettings = null;
                        else if (Wifi8021xConfig.CredentialsInfo.UseCert && Wifi8021xConfig.CredentialsInfo.CACertificateIndex != -1 && Wifi8021xConfig.CredentialsInfo.UserCertificateIndex != -1)
                        {
                            // The certificate branch needs UseCert set and both indexes other than
                            // -1, and writes the looked-up names with the certificate credential
                            // type and PEAP.
                            IDeviceConfigSettingsDb db = DeviceConfigSettingsDb.GetInstance();
                            string caCertSetting = db.GetDeviceConfigName(Wifi8021xConfig.CredentialsInfo.CACertificateIndex);
                            string userCertSetting = db.GetDeviceConfigName(Wifi8021xConfig.CredentialsInfo.UserCertificateIndex);

                            Wifi8021xConfigType.Use8021XSettings = new use8021xsettingstype();
                            Wifi8021xConfigType.Use8021XSettings.EAPType = "PEAP";
                            Wifi8021xConfigType.Use8021XSettings.UseCredentials = new credentialstype()
                            {
                                CaCertificateName = caCertSetting,
                                userCertificateName = userCertSetting,
                                type = credentialtypestype.Certificate
                            };
                        }
                        else if (!Wifi8021xConfig.CredentialsInfo.UseCert && !string.IsNullOrEmpty(Wifi8021xConfig.CredentialsInfo.UserID))
                        {
                            // The password branch needs UseCert off and a non-empty user ID; EAP
                            // is PEAP here as well.
                            Wifi8021xConfigType.Use8021XSettings = new use8021xsettingstype();
                            Wifi8021xConfigType.Use8021XSettings.EAPType = "PEAP";
                            Wifi8021xConfigType.Use8021XSettings.UseCredentials = new credentialstype()
                            {
                                type = credentialtypestype.UserIDPassword,
                                UserID = Wifi8021xConfig.CredentialsInfo.UserID,
                                Password = Wifi8021xConfig.CredentialsInfo.Password
                            };
                        }
                        else
                             Wifi8021xConfigType.Use8021XSettings = null;
                     
                        // WEP keys are written only when the first key is set; keys 2 to 4 in the
                        // entry are ignored when key 1 is empty.
                        if (!string.IsNullOrEmpty(Wifi8021xConfig.WEPKey1))
                        {
                            Wifi8021xConfigType.WEPKeys = new wepkeystype();
                            // Changes the entry's one-based default index to the zero-based index
                            // the profile uses, for example a stored 1 becomes 0 and a stored 4
                            // becomes 3.
                            Wifi8021xConfigType.WEPKeys.DefaultKeyIndex = Wifi8021xConfig.WEPKeyDefaultIndex - 1;
                            Wifi8021xConfigType.WEPKeys.key1 = Wifi8021xConfig.WEPKey1;

                            if (!string.IsNullOrEmpty(Wifi8021xConfig.WEPKey1))
                                Wifi8021xConfigType.WEPKeys.key1 = Wifi8021xConfig.WEPKey1;
                            // Each of keys 2 to 4 is assigned only when non-empty, so blank slots
                            // stay unset in the key block.
                            if (!string.IsNullOrEmpty(Wifi8021xConfig.WEPKey2))
                                Wifi8021xConfigType.WEPKeys.key2 = Wifi8021xConfig.WEPKey2;
                            if (!string.IsNullOrEmpty(Wifi8021xConfig.WEPKey3))
                                Wifi8021xConfigType.WEPKeys.key3 = Wifi8021xConfig.WEPKey3;
                            if (!string.IsNullOrEmpty(Wifi8021xConfig.WEPKey4))
                                Wifi8021xConfigType.WEPKeys.key4 = Wifi8021xConfig.WEPKey4;
                        }

                        evritraConfigSettings.Add(Wifi8021xConfigType);

                        break;

                    // PPTP profiles carry their encryption choice as yes/no, with its flag set so
                    // the value is always written.
                    case "ConfigType_VPN_PPTP":
                        PPTPConfig pptpConfig = (PPTPConfig)config.Config;

                        pptptype pptpConfigType = new pptptype();
                        pptpConfigType.Name = pptpConfig.Name;
                        pptpConfigType.Server = pptpConfig.Server;
                        pptpConfigType.Encryption = pptpConfig.EnableEncryption ? yesnotype.yes : yesnotype.no;
                        pptpConfigType.EncryptionSpecified = true;
                        // Every VPN type sets OverwriteIfExists to yes with its flag on, so each
                        // profile is told to replace an existing one of the same name.
                        pptpConfigType.OverwriteIfExists = yesnotype.yes;
                        pptpConfigType.OverwriteIfExistsSpecified = true;
                        pptpConfigType.DNSSearchDomain = pptpConfig.DNSSearchDomains;

                        vpnConfigs.Add(pptpConfigType);

                        break;
                    // L2TP profiles add the L2TP secret to the name, server and DNS search
                    // domains.
                    case "ConfigType_VPN_L2TP":
                        L2TPConfig l2tpConfig = (L2TPConfig)config.Config;

                        l2tptype l2tpConfigType = new l2tptype();
                        l2tpConfigType.Name = l2tpConfig.Name;
                        l2tpConfigType.Server = l2tpConfig.Server;
                        l2tpConfigType.DNSSearchDomain = l2tpConfig.DNSSearchDomains;
                        l2tpConfigType.Secret = l2tpConfig.L2TPSecret;
                        l2tpConfigType.OverwriteIfExists = yesnotype.yes;
                        l2tpConfigType.OverwriteIfExistsSpecified = true;

                        vpnConfigs.Add(l2tpConfigType);

                        break;

                    // The IPSec preshared-key variant also carries the IPSec preshared key.
                    case "ConfigType_VPN_L2TP_IPSecPSK":
                        L2TP_IPSecPSKConfig l2tpipsecpskConfig = (L2TP_IPSecPSKConfig)config.Config;

                        l2tpipsecpsktype l2tpipsecpskConfigType = new l2tpipsecpsktype();
                        l2tpipsecpskConfigType.Name = l2tpipsecpskConfig.Name;
                        l2tpipsecpskConfigType.Server = l2tpipsecpskConfig.Server;
                        l2tpipsecpskConfigType.DNSSearchDomain = l2tpipsecpskConfig.DNSSearchDomains;
                        l2tpipsecpskConfigType.Secret = l2tpipsecpskConfig.L2TPSecret;
                        l2tpipsecpskConfigType.IPSecPresharedKey = l2tpipsecpskConfig.IPSecPreSharedKey;
                        l2tpipsecpskConfigType.OverwriteIfExists = yesnotype.yes;
                        l2tpipsecpskConfigType.OverwriteIfExistsSpecified = true;

                        vpnConfigs.Add(l2tpipsecpskConfigType);

                        break;

                    // The certificate element is named after the entry's ConfigName, which is the
                    // same name the Wi-Fi and IPSec lookups write into their profiles.
                    case "ConfigType_UserCertificate":
                        UserCertificateConfig userCertificateConfig = (UserCertificateConfig)config.Config;

                        certificatetype userCertConfig = new certificatetype();
                        userCertConfig.type = certificatetypetype.User;
                        userCertConfig.name = config.ConfigName;
                        
                        // ItemElementName tells XmlSerializer which element to write Item under:
                        // encoded writes the entry's certificate data string, and any other
                        // location writes the file name.
                        if (userCertificateConfig.CertLocationData.CertLocation == CertificateLocationData.CertificateLocation.ActiveDirectoryUserCert)
                        {
                            userCertConfig.ItemElementName = ItemChoiceType.encoded;
                            userCertConfig.Item = config.CertDataAsString;
                        }
                        else
                        {
                            userCertConfig.ItemElementName = ItemChoiceType.filename;
                            userCertConfig.Item = userCertificateConfig.CertLocationData.FileName;
                        }

                        evritraConfigSettings.Add(userCertConfig);
                        break;

                    // Root certificates are always written in encoded form from the stored
                    // certificate data, with no file name option.
                    case "ConfigType_RootCertificate":
                        RootCertificateConfig rootCertConfig = (RootCertificateConfig)config.Config;

                        certificatetype detoursUserCertConfig = new certificatetype();
                        detoursUserCertConfig.type = certificatetypetype.Root;
                        detoursUserCertConfig.name = config.ConfigName;
                        detoursUserCertConfig.ItemElementName = ItemChoiceType.encoded;
                        detoursUserCertConfig.Item = rootCertConfig.CertificateData.Data;

                        evritraConfigSettings.Add(detoursUserCertConfig);

                        break;

                    // The IPSec certificate variant names its user and CA certificates by
                    // configuration name rather than embedding them.
                    case "ConfigType_VPN_L2TP_IPSecCRT":
                        L2TP_IPSecCRTConfig l2tpipseccrtConfig = (L2TP_IPSecCRTConfig)config.Config;

                        l2tpipseccrttype l2tpipseccrtConfigType = new l2tpipseccrttype();
                        l2tpipseccrtConfigType.Name = l2tpipseccrtConfig.Name;
                        l2tpipseccrtConfigType.Server = l2tpipseccrtConfig.Server;
                        l2tpipseccrtConfigType.DNSSearchDomain = l2tpipseccrtConfig.DNSSearchDomains;
                        l2tpipseccrtConfigType.Secret = l2tpipseccrtConfig.L2TPSecret;
                        l2tpipseccrtConfigType.OverwriteIfExists = yesnotype.yes;
                        l2tpipseccrtConfigType.OverwriteIfExistsSpecified = true;

                        // The names are looked up only when both certificate selections are
                        // present; if either is null, both name fields stay unset and the profile
                        // is still added.
                        if(l2tpipseccrtConfig.UserCertificate != null && l2tpipseccrtConfig.CACertificate != null)
                        {
                            IDeviceConfigSettingsDb db = DeviceConfigSettingsDb.GetInstance();
                            string caCertificateConfigName = db.GetDeviceConfigName(l2tpipseccrtConfig.CACertificate.ChosenIndex);
                            string userCertificateConfigName = db.GetDeviceConfigName(l2tpipseccrtConfig.UserCertificate.ChosenIndex);

                            l2tpipseccrtConfigType.UserCertificate = userCertificateConfigName;
                            l2tpipseccrtConfigType.CaCertificate = caCertificateConfigName;
                        }

                        vpnConfigs.Add(l2tpipseccrtConfigType);

                        break;

                    // Device control options are written as two parallel arrays, where
                    // ItemsElementName[i] names the element for Items[i].
                    case "ConfigType_DeviceControl":
                        DeviceControlConfig deviceControlConfig = (DeviceControlConfig)config.Config;

                        
                        // These two lists must grow together in the same order: one entry type
                        // creates 11 pairs, Bluetooth first and HDMI last. A new option has to be
                        // added to both lists at the same point, or values would land under the
                        // wrong element names.
                        List<ItemsChoiceType1> deviceControlOptionsNames = new List<ItemsChoiceType1>();
                        List<controloptiontype> deviceControlOptions = new List<controloptiontype>();
                        
                        deviceControlOptions.Add(deviceControlConfig.AllowBluetooth ? controloptiontype.Allow : controloptiontype.Block);
                        deviceControlOptionsNames.Add(ItemsChoiceType1.Bluetooth);

                        deviceControlOptions.Add(deviceControlConfig.AllowCamera ? controloptiontype.Allow : controloptiontype.Block);
                        deviceControlOptionsNames.Add(ItemsChoiceType1.Camera);

                        deviceControlOptions.Add(deviceControlConfig.AllowDataRoaming ? controloptiontype.Allow : controloptiontype.Block);
                        deviceControlOptionsNames.Add(ItemsChoiceType1.DataRoaming);

                        deviceControlOptions.Add(deviceControlConfig.AllowMic ? controloptiontype.Allow : controloptiontype.Block);
                        deviceControlOptionsNames.Add(ItemsChoiceType1.Mic);

                        deviceControlOptions.Add(deviceControlConfig.AllowMicroUSBPort ? controloptiontype.Allow : controloptiontype.Block);
                        deviceControlOptionsNames.Add(ItemsChoiceType1.MicroUSBPort);

                        deviceControlOptions.Add(deviceControlConfig.AllowSDCardSlot ? controloptiontype.Allow : controloptiontype.Block);
                        deviceControlOptionsNames.Add(ItemsChoiceType1.SDCardSlot);

                        deviceControlOptions.Add(deviceControlConfig.AllowUnknownSources ? controloptiontype.Allow : controloptiontype.Block);
                        deviceControlOptionsNames.Add(ItemsChoiceType1.UnknownSources);

                        deviceControlOptions.Add(deviceControlConfig.AllowUSBDebugging ? controloptiontype.Allow : controloptiontype.Block);
                        deviceControlOptionsNames.Add(ItemsChoiceType1.USBDebugging);

                        deviceControlOptions.Add(deviceControlConfig.AllowUSBPort ? controloptiontype.Allow : controloptiontype.Block);
                        deviceControlOptionsNames.Add(ItemsChoiceType1.USBPort);

                        deviceControlOptions.Add(deviceControlConfig.AllowWifi ? controloptiontype.Allow : controloptiontype.Block);
                        deviceControlOptionsNames.Add(ItemsChoiceType1.Wifi);

                        deviceControlOptions.Add(deviceControlConfig.AllowHDMI ? controloptiontype.Allow : controloptiontype.Block);
                        deviceControlOptionsNames.Add(ItemsChoiceType1.HDMI);

                        // The lists are copied into arrays only after every pair is added, so both
                        // arrays have the same length.
                        devicecontroltype deviceControl = new devicecontroltype();
                        deviceControl.Items = deviceControlOptions.ToArray();
                        deviceControl.ItemsElementName = deviceControlOptionsNames.ToArray();
                        evritraPolicySettings.Add(deviceControl);

                        break;

                    // Security entries write two option pairs to the vendor policy block, using
                    // the same parallel-array pattern as device control.
                    case "ConfigType_Security":
                        SecurityConfig sConfig = (SecurityConfig)config.Config;

                        List<ItemsChoiceType2> securityOptionsNames = new List<ItemsChoiceType2>();
                        List<securitypolicyoptiontype> securityOptions = new List<securitypolicyoptiontype>();

                        securityOptions.Add(sConfig.RequireADScreenLock ? securitypolicyoptiontype.Required : securitypolicyoptiontype.Notrequired);
                        securityOptionsNames.Add(ItemsChoiceType2.ADScreenLock);

                        securityOptions.Add(sConfig.RequireSDCardEncryption ? securitypolicyoptiontype.Required : securitypolicyoptiontype.Notrequired);
                        securityOptionsNames.Add(ItemsChoiceType2.SDCardEncryption);
                        
                        securitypolicytype securityConfig = new securitypolicytype();
                        securityConfig.Items = securityOptions.ToArray();
                        securityConfig.ItemsElementName = securityOptionsNames.ToArray();
                        evritraPolicySettings.Add(securityConfig);


                        // The SD card encryption value is also added as a bare option value to the
                        // Android policy list, apart from the security block.
                        androidPolicySettings.Add(sConfig.RequireSDCardEncryption ? securitypolicyoptiontype.Required : securitypolicyoptiontype.Notrequired);
                        break;

                    // Allowed and denied access points go into one filter element; the choice enum
                    // marks each item as allow or deny.
                    case "ConfigType_AccessPointFilter":
                        AccessPointFilterConfig accessPointFilterConfig = (AccessPointFilterConfig)config.Config;

                        // A side counts as present only when its wrapper, its filter collection
                        // and at least one filter all exist.
                        bool hasAllowedAccessPointFilters = accessPointFilterConfig.AllowedAccessPoints != null
                            && accessPointFilterConfig.AllowedAccessPoints.Filters != null
                            && accessPointFilterConfig.AllowedAccessPoints.Filters.Count() > 0;

                        bool hasDeniedAccessPointFilters = accessPointFilterConfig.DeniedAccessPoints != null
                            && accessPointFilterConfig.DeniedAccessPoints.Filters != null
                            && accessPointFilterConfig.DeniedAccessPoints.Filters.Count() > 0;

                        // With no filters on either side, nothing is added for this entry, so no
                        // empty filter element is written.
                        if (!hasAllowedAccessPointFilters && !hasDeniedAccessPointFilters)
                            break;

                        // The arrays are sized to hold both sides, for example 2 allowed and 1
                        // denied give length 3.
                        int numFilters = hasAllowedAccessPointFilters ? accessPointFilterConfig.AllowedAccessPoints.Filters.Count() : 0;
                        numFilters += hasDeniedAccessPointFilters ? accessPointFilterConfig.DeniedAccessPoints.Filters.Count() : 0;

                        accesspointfiltertype accessPointFilter = new accesspointfiltertype();
                        accessPointFilter.Items = new apfiltertype[numFilters];
                        accessPointFilter.ItemsElementName = new ItemsChoiceType[numFilters];
                        
                        // One running index fills both loops, so allowed filters take the first
                        // slots and denied ones follow; in the example above, slots 0 and 1 are
                        // allow and slot 2 is deny.
                        int filterIdx = 0;

                        if (hasAllowedAccessPointFilters)
                        {
                            foreach (AccessPointFilter filter in accessPointFilterConfig.AllowedAccessPoints.Filters)
                            {
                                accessPointFilter.ItemsElementName[filterIdx] = ItemsChoiceType.allow;

                                accessPointFilter.Items[filterIdx] = new apfiltertype();
                                accessPointFilter.Items[filterIdx].SSID = filter.SSID;

                                // Security is written only when non-empty, so a filter can match
                                // by SSID alone.
                                if (!string.IsNullOrEmpty(filter.Security))
                                    accessPointFilter.Items[filterIdx].Security = filter.Security;

                                filterIdx++;
                            }
                        }
                        
                        if (hasDeniedAccessPointFilters)
                        {
                            foreach (AccessPointFilter filter in accessPointFilterConfig.DeniedAccessPoints.Filters)
                            {
                                accessPointFilter.ItemsElementName[filterIdx] = ItemsChoiceType.deny;

                                accessPointFilter.Items[filterIdx] = new apfiltertype();
                                accessPointFilter.Items[filterIdx].SSID = filter.SSID;

                                if (!string.IsNullOrEmpty(filter.Security))
                                    accessPointFilter.Items[filterIdx].Security = filter.Security;

                                filterIdx++;
                            }
                        }
                      
                        evritraConfigSettings.Add(accessPointFilter);
                        break;

                    // Every password field has its *Specified flag set, so all of them are
                    // written, including values of zero.
                    case "ConfigType_Password":
                        PasswordConfig passwordConfig = (PasswordConfig)config.Config;

                        passwordtype passwordSettings = new passwordtype();
                        // Days are multiplied into milliseconds, for example 7 days gives 7 × 24 ×
                        // 60 × 60 × 1000 = 604,800,000.
                        passwordSettings.expirationTimeout = passwordConfig.ExpirationTimeout * 24 * 60 * 60 * 1000; //From Days to Millisec
                        passwordSettings.expirationTimeoutSpecified = true;
                        passwordSettings.historyLength = passwordConfig.HistoryLength;
                        passwordSettings.historyLengthSpecified = true;
                        passwordSettings.maxFailuresForWipe = passwordConfig.MaxFailuresForWipe;
                        passwordSettings.maxFailuresForWipeSpecified = true;
                        // Seconds are multiplied by 1000, for example 60 seconds gives 60,000
                        // milliseconds.
                        passwordSettings.maxTimeToLock = passwordConfig.MaxSecondsToLock * 1000; //Seconds to Millisec
                        passwordSettings.maxTimeToLockSpecified = true;
                        passwordSettings.minLength = passwordConfig.MinLength;
                        passwordSettings.minLengthSpecified = true;
                        passwordSettings.minLetters = passwordConfig.MinLetters;
                        passwordSettings.minLettersSpecified = true;
                        passwordSettings.minLowercase = passwordConfig.MinLowerCase;
                        passwordSettings.minLowercaseSpecified = true;
                        passwordSettings.minNonLetters = passwordConfig.MinNonLetters;
                        passwordSettings.minNonLettersSpecified = true;
                        passwordSettings.minNumeric = passwordConfig.MinNumeric;
                        passwordSettings.minNumericSpecified = true;
                        passwordSettings.minSymbols = passwordConfig.MinSymbols;
                        passwordSettings.minSymbolsSpecified = true;
                        passwordSettings.minUppercase = passwordConfig.MinUpperCase;
                        passwordSettings.minUppercaseSpecified = true;
                        // The quality field receives the numeric value of the MinQuality enum
                        // member rather than its name.
                        passwordSettings.quality = (int)passwordConfig.MinQuality;
                        passwordSettings.qualitySpecified = true;

                        // The password block is part of the Android policy settings, not the
                        // vendor policy settings.
                        androidPolicySettings.Add(passwordSettings);

                        break;
                }

                
            }

            // The VPN container is built after the loop and always added, even when no VPN entries
            // exist, so the configuration-settings array always ends with it.
            vpntype vpnConfigDoc = new vpntype();
            vpnConfigDoc.Items = vpnConfigs.ToArray();
            evritraConfigSettings.Add(vpnConfigDoc);

            // Each list becomes the array that XmlSerializer writes; an empty list gives an empty
            // array, not a missing value.
            document.EvritraConfigSettings = evritraConfigSettings.ToArray();
            document.AndroidPolicySettings = androidPolicySettings.ToArray();
            document.EvritraPolicySettings = evritraPolicySettings.ToArray();

            // The serializer is built for the root document type, so the element types in the
            // object arrays must be known to it through the generated type's own attributes.
            XmlSerializer SerializerObj = new XmlSerializer(typeof(lenovoconfigtype));

            //Write to XML.
            StringWriter OutFileStream = new StringWriter();

            // Writing to a StringWriter gives the whole document in memory; the XML declaration
            // then reports UTF-16, the StringWriter's encoding.
            SerializerObj.Serialize(OutFileStream, document);

            string result = OutFileStream.ToString();
            // The rewrites work on the serialized text and change only exact matches of the whole
            // element, so every profile with IEEE8021X key management, whether a fixed WPA2
            // default or chosen in an 802.1X entry, ends as WPA_EAP, IEEE8021X.
            result = result.Replace("<keymgmt>IEEE8021X</keymgmt>", "<keymgmt>WPA_EAP, IEEE8021X</keymgmt>");
            // All open, WPA2 and WEP profiles set protocol RSN, so all of them become WPA, RSN;
            // 802.1X profiles change only when they chose RSN.
            result = result.Replace("<protocol>RSN</protocol>", "<protocol>WPA, RSN</protocol>");
            // Only CCMP group ciphers are widened to the full list, for example an 802.1X profile
            // with TKIP keeps TKIP unchanged.
            result = result.Replace("<groupCipher>CCMP</groupCipher>", "<groupCipher>WEP40, WEP104, TKIP, CCMP</groupCipher>");
            // CCMP pairwise ciphers become TKIP, CCMP, while NONE and TKIP values are left as they
            // are.
            result = result.Replace("<pairwiseCipher>CCMP</pairwiseCipher>", "<pairwiseCipher>TKIP, CCMP</pairwiseCipher>");

            // The string returned includes the XML declaration and all three setting arrays, with
            // the rewrites above applied.
            return result;
        }
    }
}
