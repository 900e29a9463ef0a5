/*
 * Translates each kind of settings object produced by the policy editor into the matching
 * profile-builder payload object, with one static Convert method for each payload kind. Every
 * method creates a fresh target and copies the six common Payload* identity fields. It then copies
 * the fields specific to that kind, often only when a controlling flag or enum selects them or
 * when an optional string is non-empty, so unset values keep the target's defaults. Nested
 * sections (EAP settings, SCEP settings, VPN sub-payloads, LDAP search settings) are built as
 * separate objects and attached through Set* calls. The methods share no state and may be called
 * in any order, but the certificate and icon conversions parse raw bytes and can throw on
 * malformed input.
 */
using SolraNor;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Drawing;
using VendorConfigPayload = SolraNor.VPNPayload.VendorConfigPayload;
using MasterPolicyEditorLib;

namespace Selmelin.MDM.Service
{
    /// <summary>
    /// Holds only stateless static methods: nothing is cached between calls, so each result depends
    /// only on its argument and the objects reachable from it.
    /// </summary>
    public static class OSIiOsPayloadNormalizer
    {
        /// <summary>
        /// Maps the editor's encryption choice onto the three-way Any/WEP/WPA target setting. For
        /// the choices that set eclRequired it also builds and attaches an EAP client
        /// configuration. For example, EapOnlyAny gives Encryption.Any with EAP settings, while
        /// None gives Encryption.Any without them, and WPA2MixedEnterprise gives Encryption.WPA
        /// with EAP settings.
        /// </summary>
        public static WiFiPayload ConvertWifi(MasterEditor.Web.WifiPayload payload)
        {
            var normalizedPayload = new WiFiPayload();

            // PayloadUUID and PayloadIdentifier are carried over unchanged, so the converted
            // payload keeps the identity the editor assigned, and other payloads can still refer
            // to it by that UUID.
            normalizedPayload.PayloadUUID = payload.PayloadUUID;
            normalizedPayload.PayloadVersion = payload.PayloadVersion;
            normalizedPayload.PayloadOrganization = payload.PayloadOrganization;
            normalizedPayload.PayloadIdentifier = payload.PayloadIdentifier;
            normalizedPayload.PayloadDisplayName = payload.PayloadDisplayName;
            normalizedPayload.PayloadDescription = payload.PayloadDescription;
            normalizedPayload.SSID = payload.SSID;

            // Set only by the three choices Any_Enterprise, WEP_Enterprise and WPA_WPA2_Enterprise. It
            // decides whether the EAP block near the end of the method is built at all.
            var eclRequired = false;

            // EnumVal is cast to the editor's own enum so each case can name an editor choice.
            // Several editor choices collapse onto one target value and differ only in
            // eclRequired.
            switch ((MasterEditor.Web.WifiPayload.Encryption)payload.EncryptionType.EnumVal)
            {
                //OSIAnyEncryption
                case MasterEditor.Web.WifiPayload.Encryption.Any_Enterprise:
                    eclRequired = true;
                    normalizedPayload.EncryptionType = WiFiPayload.Encryption.Any;
                    break;
                // The editor's Any_Personal maps to Any, not to Encryption.None, so the password
                // copy below still runs for it.
                case MasterEditor.Web.WifiPayload.Encryption.Any_Personal:
                    normalizedPayload.EncryptionType = WiFiPayload.Encryption.Any;
                    break;

                //OSIWEP
                case MasterEditor.Web.WifiPayload.Encryption.WEP:
                    normalizedPayload.EncryptionType = WiFiPayload.Encryption.WEP;
                    break;
                case MasterEditor.Web.WifiPayload.Encryption.WEP_Enterprise:
                    eclRequired = true;
                    normalizedPayload.EncryptionType = WiFiPayload.Encryption.WEP;
                    break;

                //OSIWPA
                case MasterEditor.Web.WifiPayload.Encryption.WPA_WPA2:    
                    normalizedPayload.EncryptionType = WiFiPayload.Encryption.WPA;
                    break;
                case MasterEditor.Web.WifiPayload.Encryption.WPA_WPA2_Enterprise:
                    eclRequired = true;
                    normalizedPayload.EncryptionType = WiFiPayload.Encryption.WPA;
                    break;

                // Any editor value not listed above yields Encryption.None. That is the only way
                // to reach None, and it also suppresses the password copy.
                default:
                    normalizedPayload.EncryptionType = WiFiPayload.Encryption.None;
                    break;
            }

            // Skipped only after the default branch, so the target keeps its default password when
            // no listed encryption choice was made.
            if (normalizedPayload.EncryptionType != WiFiPayload.Encryption.None)
            {
                normalizedPayload.Password = payload.Password;
            }
            normalizedPayload.HiddenNetwork = payload.HiddenNetwork;
            // The certificate reference is copied only when its Value string is non-null and
            // non-empty, so an unset reference leaves the target's default in place instead of an
            // empty UUID.
            if (payload.PayloadCertificateUUID.Value != null && payload.PayloadCertificateUUID.Value.Length > 0)
            {
                normalizedPayload.PayloadCertificateUUID = payload.PayloadCertificateUUID;
            }

            if (eclRequired)
            {
                // EAP settings are copied flag by flag from EAPClientConfig. Fields that apply
                // only to certain methods or credential modes are gated below.
                var eapClientConfiguration = new WiFiPayload.EAPClientConfiguration();

                eapClientConfiguration.AllowTrustExceptions = payload.EAPClientConfig.AllowTrustExceptions;
                eapClientConfiguration.EAPFAST = payload.EAPClientConfig.EAPFAST;
                eapClientConfiguration.EAPSIM = payload.EAPClientConfig.EAPSIM;
                eapClientConfiguration.LEAP = payload.EAPClientConfig.LEAP;
                eapClientConfiguration.Password = payload.EAPClientConfig.Password;
                eapClientConfiguration.PEAP = payload.EAPClientConfig.PEAP;
                eapClientConfiguration.RequestPasswordDuringConnection = payload.EAPClientConfig.RequestPasswordDuringConnection;
                eapClientConfiguration.TLS = payload.EAPClientConfig.TLS;
                eapClientConfiguration.TTLS = payload.EAPClientConfig.TTLS;

                // OuterIdentity is copied only when TTLS, EAPFAST or PEAP is enabled. With only
                // TLS, LEAP or EAPSIM enabled it stays at the target's default.
                if (eapClientConfiguration.TTLS || eapClientConfiguration.EAPFAST || eapClientConfiguration.PEAP)
                {
                    eapClientConfiguration.OuterIdentity = payload.EAPClientConfig.OuterIdentity;
                }
                if (eapClientConfiguration.TTLS)
                {
                    // InnerIdentity is read only for TTLS. The cast maps the editor's EnumVal by
                    // numeric value, so both enums need matching numbering.
                    eapClientConfiguration.InnerIdentity = (WiFiPayload.EAPClientConfiguration.InnerIdentities)payload.EAPClientConfig.InnerIdentity.EnumVal;
                }
                // The value passed on is a fresh List built from the editor's collection, so later
                // changes to that collection are not seen through it. A null collection makes the
                // List constructor throw ArgumentNullException.
                eapClientConfiguration.SetTrustedCertificates(new List<string>(payload.EAPClientConfig.TrustedCertificates));
                eapClientConfiguration.UseProtectedAccessCredential = payload.EAPClientConfig.UseProtectedAccessCredential;
                // Provisioning settings are nested in two levels: provisioning is read only when
                // protected access credentials are used, and the anonymous option only when
                // provisioning is on.
                if (eapClientConfiguration.UseProtectedAccessCredential)
                {
                    // The assignment is also the test: the copied provisioning flag is stored
                    // first, and the stored value then decides whether the anonymous flag is read.
                    if (eapClientConfiguration.ProvisionProtectedAccessCredential = payload.EAPClientConfig.ProvisionProtectedAccessCredential)
                    {
                        eapClientConfiguration.ProvisionProtectedAccessCredentialAnonymously = payload.EAPClientConfig.ProvisionProtectedAccessCredentialAnonymously;
                    }
                }
                eapClientConfiguration.UserName = payload.EAPClientConfig.UserName;

                // Attached only after every field is set, and never attached when eclRequired is
                // false.
                normalizedPayload.SetEAPClientConfiguration(eapClientConfiguration);
            }

            return normalizedPayload;
        }

        /// <summary>
        /// Copies the policy fields only when ForcePIN is true. Otherwise the result carries just
        /// the identity fields with ForcePIN false, whatever else the editor holds.
        /// </summary>
        public static PasscodePayload ConvertPasscode(MasterEditor.Web.PasscodePayload payload)
        {
            PasscodePayload normalizedPayload = new PasscodePayload();

            normalizedPayload.PayloadUUID = payload.PayloadUUID;
            normalizedPayload.PayloadVersion = payload.PayloadVersion;
            normalizedPayload.PayloadOrganization = payload.PayloadOrganization;
            normalizedPayload.PayloadIdentifier = payload.PayloadIdentifier;
            normalizedPayload.PayloadDisplayName = payload.PayloadDisplayName;
            normalizedPayload.PayloadDescription = payload.PayloadDescription;

            normalizedPayload.ForcePIN = payload.ForcePIN;
            if (normalizedPayload.ForcePIN)
            {
                normalizedPayload.AllowSimple = payload.AllowSimple;
                // Count, time and length limits are copied only when positive, so zero in the
                // editor leaves the target's default. For example, MaxFailedAttempts 0 is skipped
                // while 10 is copied.
                if (payload.MaxFailedAttempts > 0)
                {
                    normalizedPayload.MaxFailedAttempts = payload.MaxFailedAttempts;
                }
                // The grace period is cast from the editor's EnumVal by numeric value and copied
                // unconditionally under ForcePIN, zero included.
                normalizedPayload.MaxGracePeriod = (PasscodePayload.MaxGracePeriodTimes)payload.MaxGracePeriod.EnumVal;
                if (payload.MaxInactivity > 0)
                {
                    normalizedPayload.MaxInactivity = payload.MaxInactivity;
                }
                if (payload.MaxPINAgeInDays > 0)
                {
                    normalizedPayload.MaxPINAgeInDays = payload.MaxPINAgeInDays;
                }
                // MinComplexChars, PINHistory and RequireAlphanumeric are copied as they stand,
                // zero included, unlike the guarded limits around them.
                normalizedPayload.MinComplexChars = payload.MinComplexChars;
                if (payload.MinLength > 0)
                {
                    normalizedPayload.MinLength = payload.MinLength;
                }
                normalizedPayload.PINHistory = payload.PINHistory;
                normalizedPayload.RequireAlphanumeric = payload.RequireAlphanumeric;
            }

            return normalizedPayload;
        }

        /// <summary>
        /// Copies the restriction flags and rating settings straight across, except for two groups
        /// that depend on a parent flag. Video conferencing is read only when the camera is
        /// allowed, and the Safari options only when Safari is allowed. Disabling the parent
        /// therefore leaves its children at the target's defaults.
        /// </summary>
        public static RestrictionPayload ConvertRestrictions(MasterEditor.Web.RestrictionsPayload payload)
        {
            RestrictionPayload normalizedPayload = new RestrictionPayload();

            normalizedPayload.PayloadUUID = payload.PayloadUUID;
            normalizedPayload.PayloadVersion = payload.PayloadVersion;
            normalizedPayload.PayloadOrganization = payload.PayloadOrganization;
            normalizedPayload.PayloadIdentifier = payload.PayloadIdentifier;
            normalizedPayload.PayloadDisplayName = payload.PayloadDisplayName;
            normalizedPayload.PayloadDescription = payload.PayloadDescription;

            normalizedPayload.AllowAddingGameCenterFriends = payload.AllowAddingGameCenterFriends;
            normalizedPayload.AllowAppInstallation = payload.AllowAppInstallation;
            // The assignment inside the condition stores AllowCamera and tests the stored value in
            // one step.
            if (normalizedPayload.AllowCamera = payload.AllowCamera)
            {
                normalizedPayload.AllowVideoConferencing = payload.AllowVideoConferencing;
            }
            normalizedPayload.AllowExplicitContent = payload.AllowExplicitContent;
            normalizedPayload.AllowGlobalBackgroundFetchWhenRoaming = payload.AllowGlobalBackgroundFetchWhenRoaming;
            normalizedPayload.AllowInAppPurchases = payload.AllowInAppPurchases;
            normalizedPayload.AllowiTunes = payload.AllowiTunes;
            normalizedPayload.AllowMultiplayerGaming = payload.AllowMultiplayerGaming;
            normalizedPayload.AllowScreenShot = payload.AllowScreenShot;
            normalizedPayload.AllowVoiceDialing = payload.AllowVoiceDialing;
            normalizedPayload.AllowYouTube = payload.AllowYouTube;
            normalizedPayload.ForceEncryptedBackup = payload.ForceEncryptedBackup;
            // The region and the three media ratings are each cast from EnumVal by numeric value
            // and copied independently, with no check that a rating belongs to the chosen region.
            normalizedPayload.RatingRegion = (SolraNor.Region)payload.RatingRegion.EnumVal;
            normalizedPayload.RatingApps = (AppRestrictionRating)payload.RatingApps.EnumVal;
            normalizedPayload.RatingMovies = (MovieRestrictionRating)payload.RatingMovies.EnumVal;
            normalizedPayload.RatingTVShows = (TVRestrictionRating)payload.RatingTVShows.EnumVal;
            // Uses the same assign-and-test pattern as the camera flag. The cookie setting inside
            // is cast from EnumVal like the ratings.
            if (normalizedPayload.AllowSafari = payload.AllowSafari)
            {
                normalizedPayload.SafariAcceptCookies = (RestrictionPayload.AcceptCookies)payload.SafariAcceptCookies.EnumVal;
                normalizedPayload.SafariAllowAutoFill = payload.SafariAllowAutoFill;
                normalizedPayload.SafariAllowJavaScript = payload.SafariAllowJavaScript;
                normalizedPayload.SafariAllowPopups = payload.SafariAllowPopups;
                normalizedPayload.SafariForceFraudWarning = payload.SafariForceFraudWarning;
            }

            return normalizedPayload;
        }

        /// <summary>
        /// Copies the account, host, SSL and sync-window settings; the password and user name are
        /// set only when non-empty. When raw certificate bytes are present, they are parsed with
        /// the certificate password into an X509Certificate2. That certificate is wrapped in a
        /// Pkcs12CertificatePayload and registered as the authentication credential together with
        /// IncCredentialPassphrase.
        /// </summary>
        public static EASPayload ConvertEAS(MasterEditor.Web.EASPayload payload)
        {
            EASPayload normalizedPayload = new EASPayload();

            normalizedPayload.PayloadUUID = payload.PayloadUUID;
            normalizedPayload.PayloadVersion = payload.PayloadVersion;
            normalizedPayload.PayloadOrganization = payload.PayloadOrganization;
            normalizedPayload.PayloadIdentifier = payload.PayloadIdentifier;
            normalizedPayload.PayloadDisplayName = payload.PayloadDisplayName;
            normalizedPayload.PayloadDescription = payload.PayloadDescription;

            normalizedPayload.EmailAddress = payload.EmailAddress;
            normalizedPayload.Host = payload.Host;
            // The sync window is cast from EnumVal by numeric value, so the editor and target
            // enums need matching numbering.
            normalizedPayload.MailNumberOfPastDaysToSync = (EASPayload.SyncDays)payload.MailNumberOfPastDaysToSync.EnumVal;
            if (!string.IsNullOrEmpty(payload.Password))
            {
                normalizedPayload.Password = payload.Password;
            }
            normalizedPayload.SSL = payload.SSL;
            if (!string.IsNullOrEmpty(payload.UserName))
            {
                normalizedPayload.UserName = payload.UserName;
            }

            // An empty array skips the credential entirely. Length is read directly, so a null
            // array would throw here.
            if (payload.CertificateRawData.Length > 0)
            {
                var normalizedCertPayload = new Pkcs12CertificatePayload();
                normalizedCertPayload.Password = payload.CertificatePassword;
                // The Exportable storage flag marks the imported private key as exportable.
                // Malformed bytes or a wrong password make the constructor throw
                // CryptographicException, which is not caught in this method.
                normalizedCertPayload.Certificate = new X509Certificate2(payload.CertificateRawData, payload.CertificatePassword, X509KeyStorageFlags.Exportable);

                // The certificate payload and the passphrase flag are handed over together;
                // EASPayload decides how they are used.
                normalizedPayload.SetAuthenticationCredentialCertificate(normalizedCertPayload, payload.IncCredentialPassphrase);
            }

            return normalizedPayload;
        }

        /// <summary>
        /// Copies incoming and outgoing server settings for one mail account. The IMAP path prefix
        /// is copied only for IMAP accounts, and optional user names and passwords only when
        /// non-empty. Authentication settings are cast from EnumVal by numeric value, and port
        /// numbers are cast to ushort.
        /// </summary>
        public static EmailPayload ConvertEmail(MasterEditor.Web.EmailPayload payload)
        {
            EmailPayload normalizedPayload = new EmailPayload();

            normalizedPayload.PayloadUUID = payload.PayloadUUID;
            normalizedPayload.PayloadVersion = payload.PayloadVersion;
            normalizedPayload.PayloadOrganization = payload.PayloadOrganization;
            normalizedPayload.PayloadIdentifier = payload.PayloadIdentifier;
            normalizedPayload.PayloadDisplayName = payload.PayloadDisplayName;
            normalizedPayload.PayloadDescription = payload.PayloadDescription;

            normalizedPayload.EmailAccountDescription = payload.PayloadDescription;
            normalizedPayload.EmailAccountName = payload.EmailAccountName;
            normalizedPayload.EmailAccountType = (EmailPayload.AccountType)payload.EmailAccountType.EnumVal;
            normalizedPayload.EmailAddress = payload.EmailAddress;
            normalizedPayload.IncomingMailServerAuthentication = (EmailPayload.AuthType)payload.IncomingMailServerAuthentication.EnumVal;
            normalizedPayload.IncomingMailServerHostName = payload.IncomingMailServerHostName;
            // Any other account type leaves the path prefix at the target's default.
            if (normalizedPayload.EmailAccountType == EmailPayload.AccountType.IMAP)
            {
                normalizedPayload.IncomingMailServerIMAPPathPrefix = payload.IncomingMailServerIMAPPathPrefix;
            }
            normalizedPayload.IncomingMailServerPortNumber = (ushort)payload.IncomingMailServerPortNumber;
            if (!string.IsNullOrEmpty(payload.IncomingMailServerUsername))
            {
                normalizedPayload.IncomingMailServerUsername = payload.IncomingMailServerUsername;
            }
            normalizedPayload.IncomingMailServerUseSSL = payload.IncomingMailServerUseSSL;
            if (!string.IsNullOrEmpty(payload.IncomingPassword))
            {
                normalizedPayload.IncomingPassword = payload.IncomingPassword;
            }
            normalizedPayload.OutgoingMailServerAuthentication = (EmailPayload.AuthType)payload.OutgoingMailServerAuthentication.EnumVal;
            normalizedPayload.OutgoingMailServerHostName = payload.OutgoingMailServerHostName;
            normalizedPayload.OutgoingMailServerPortNumber = (ushort)payload.OutgoingMailServerPortNumber;
            if (!string.IsNullOrEmpty(payload.OutgoingMailServerUsername))
            {
                normalizedPayload.OutgoingMailServerUsername = payload.OutgoingMailServerUsername;
            }
            normalizedPayload.OutgoingMailServerUseSSL = payload.OutgoingMailServerUseSSL;
            // The assignment stores the same-password flag, and its negation gates the copy. A
            // separate outgoing password is written only when the flag is false and the editor's
            // value is non-empty. When the flag is true, the outgoing password stays at its
            // default.
            if (!(normalizedPayload.OutgoingPasswordSameAsIncomingPassword = payload.OutgoingPasswordSameAsIncomingPassword) &&
                !string.IsNullOrEmpty(payload.OutgoingPassword))
            {
                normalizedPayload.OutgoingPassword = payload.OutgoingPassword;
            }

            return normalizedPayload;
        }

        /// <summary>
        /// Copies the CalDAV account settings. Password and user name are set only when non-empty,
        /// so a blank editor field leaves the target's default rather than an empty string.
        /// </summary>
        public static CalDAVPayload ConvertCalDAV(MasterEditor.Web.CalDAVPayload payload)
        {
            var normalizedPayload = new CalDAVPayload();

            normalizedPayload.PayloadUUID = payload.PayloadUUID;
            normalizedPayload.PayloadVersion = payload.PayloadVersion;
            normalizedPayload.PayloadOrganization = payload.PayloadOrganization;
            normalizedPayload.PayloadIdentifier = payload.PayloadIdentifier;
            normalizedPayload.PayloadDisplayName = payload.PayloadDisplayName;
            normalizedPayload.PayloadDescription = payload.PayloadDescription;

            normalizedPayload.CalDAVAccountDescription = payload.CalDAVAccountDescription;
            normalizedPayload.CalDAVHostName = payload.CalDAVHostName;
            if (!string.IsNullOrEmpty(payload.CalDAVPassword))
            {
                normalizedPayload.CalDAVPassword = payload.CalDAVPassword;
            }
            normalizedPayload.CalDAVPort = (ushort)payload.CalDAVPort;
            normalizedPayload.CalDAVPrincipalURL = payload.CalDAVPrincipalURL;
            if (!string.IsNullOrEmpty(payload.CalDAVUsername))
            {
                normalizedPayload.CalDAVUsername = payload.CalDAVUsername;
            }
            normalizedPayload.CalDAVUseSSL = payload.CalDAVUseSSL;

            return normalizedPayload;
        }

        /// <summary>
        /// Mirrors ConvertCalDAV field for field for a CardDAV contacts account, with the same rule
        /// that blank credentials are not copied.
        /// </summary>
        public static CardDAVPayload ConvertCardDAV(MasterEditor.Web.CardDAVPayload payload)
        {
            var normalizedPayload = new CardDAVPayload();

            normalizedPayload.PayloadUUID = payload.PayloadUUID;
            normalizedPayload.PayloadVersion = payload.PayloadVersion;
            normalizedPayload.PayloadOrganization = payload.PayloadOrganization;
            normalizedPayload.PayloadIdentifier = payload.PayloadIdentifier;
            normalizedPayload.PayloadDisplayName = payload.PayloadDisplayName;
            normalizedPayload.PayloadDescription = payload.PayloadDescription;

            normalizedPayload.CardDAVAccountDescription = payload.CardDAVAccountDescription;
            normalizedPayload.CardDAVHostName = payload.CardDAVHostName;
            if (!string.IsNullOrEmpty(payload.CardDAVPassword))
            {
                normalizedPayload.CardDAVPassword = payload.CardDAVPassword;
            }
            normalizedPayload.CardDAVPort = (ushort)payload.CardDAVPort;
            normalizedPayload.CardDAVPrincipalURL = payload.CardDAVPrincipalURL;
            if (!string.IsNullOrEmpty(payload.CardDAVUsername))
            {
                normalizedPayload.CardDAVUsername = payload.CardDAVUsername;
            }
            normalizedPayload.CardDAVUseSSL = payload.CardDAVUseSSL;

            return normalizedPayload;
        }

        /// <summary>
        /// Copies the directory account. Each search setting is then converted into a new
        /// LDAPSearchSetting, in the editor's order. With no search settings, SetSearchSettings is
        /// never called and the target keeps its default list.
        /// </summary>
        public static LDAPPayload ConvertLDAP(MasterEditor.Web.LDAPPayload payload)
        {
            var normalizedPayload = new LDAPPayload();

            normalizedPayload.PayloadUUID = payload.PayloadUUID;
            normalizedPayload.PayloadVersion = payload.PayloadVersion;
            normalizedPayload.PayloadOrganization = payload.PayloadOrganization;
            normalizedPayload.PayloadIdentifier = payload.PayloadIdentifier;
            normalizedPayload.PayloadDisplayName = payload.PayloadDisplayName;
            normalizedPayload.PayloadDescription = payload.PayloadDescription;

            normalizedPayload.LDAPAccountDescription = payload.LDAPAccountDescription;
            normalizedPayload.LDAPAccountHostName = payload.LDAPAccountHostName;
            if (!string.IsNullOrEmpty(payload.LDAPAccountPassword))
            {
                normalizedPayload.LDAPAccountPassword = payload.LDAPAccountPassword;
            }
            if (!string.IsNullOrEmpty(payload.LDAPAccountUsername))
            {
                normalizedPayload.LDAPAccountUsername = payload.LDAPAccountUsername;
            }
            normalizedPayload.LDAPAccountUseSSL = payload.LDAPAccountUseSSL;
            if (payload.LDAPSearchSettings.Count > 0)
            {
                var list = new List<LDAPPayload.LDAPSearchSetting>();
                foreach (var item in payload.LDAPSearchSettings)
                {
                    LDAPPayload.LDAPSearchSetting setting = new LDAPPayload.LDAPSearchSetting();
                    setting.LDAPSearchSettingDescription = item.LDAPSearchSettingDescription;
                    // The scope passes EnumVal through without a cast, unlike the other enum
                    // fields in this class.
                    setting.LDAPSearchSettingScope = (LDAPPayload.LDAPSearchSetting.LDAPScope)item.LDAPSearchSettingScope.EnumVal;
                    setting.LDAPSearchSettingSearchBase = item.LDAPSearchSettingSearchBase;
                    list.Add(setting);
                }

                normalizedPayload.SetSearchSettings(list);
            }

            return normalizedPayload;
        }

        /// <summary>
        /// Copies the subscription account. Password and user name are set only when non-empty.
        /// </summary>
        public static SubscribedCalendarPayload ConvertSubscribedCalendars(MasterEditor.Web.SubscribedCalsPayload payload)
        {
            var normalizedPayload = new SubscribedCalendarPayload();

            normalizedPayload.PayloadUUID = payload.PayloadUUID;
            normalizedPayload.PayloadVersion = payload.PayloadVersion;
            normalizedPayload.PayloadOrganization = payload.PayloadOrganization;
            normalizedPayload.PayloadIdentifier = payload.PayloadIdentifier;
            normalizedPayload.PayloadDisplayName = payload.PayloadDisplayName;
            normalizedPayload.PayloadDescription = payload.PayloadDescription;

            normalizedPayload.SubCalAccountDescription = payload.SubCalAccountDescription;
            normalizedPayload.SubCalAccountHostName = payload.SubCalAccountHostName;
            if (!string.IsNullOrEmpty(payload.SubCalAccountPassword))
            {
                normalizedPayload.SubCalAccountPassword = payload.SubCalAccountPassword;
            }
            if (!string.IsNullOrEmpty(payload.SubCalAccountUsername))
            {
                normalizedPayload.SubCalAccountUsername = payload.SubCalAccountUsername;
            }
            normalizedPayload.SubCalAccountUseSSL = payload.SubCalAccountUseSSL;

            return normalizedPayload;
        }

        /// <summary>
        /// Decodes the icon bytes into a Bitmap when any are present, and falls back to the display
        /// name when the label is empty.
        /// </summary>
        public static WebClipsPayload ConvertWebClips(MasterEditor.Web.WebClipsPayload payload)
        {
            var normalizedPayload = new WebClipsPayload();

            normalizedPayload.PayloadUUID = payload.PayloadUUID;
            normalizedPayload.PayloadVersion = payload.PayloadVersion;
            normalizedPayload.PayloadOrganization = payload.PayloadOrganization;
            normalizedPayload.PayloadIdentifier = payload.PayloadIdentifier;
            normalizedPayload.PayloadDisplayName = payload.PayloadDisplayName;
            normalizedPayload.PayloadDescription = payload.PayloadDescription;

            normalizedPayload.FullScreen = payload.FullScreen;
            if (payload.Icon.Length > 0)
            {
                // The stream is left open: a GDI+ Bitmap built from a stream keeps reading from it
                // for as long as the image is used. Bytes that are not a supported image format
                // make the Bitmap constructor throw ArgumentException.
                var stream = new MemoryStream(payload.Icon);
                var bmpIcon = new Bitmap(stream);
                normalizedPayload.Icon = bmpIcon;
            }
            normalizedPayload.IsRemovable = payload.IsRemovable;
            normalizedPayload.Label = payload.Label;
            // Length is read on the copied label, so it must be non-null here. An empty label is
            // replaced by PayloadDisplayName; for example, label "" with display name "Intranet"
            // yields the label "Intranet".
            if (normalizedPayload.Label.Length <= 0)
            {
                normalizedPayload.Label = payload.PayloadDisplayName;
            }
            normalizedPayload.Precomposed = payload.Precomposed;
            normalizedPayload.URL = payload.URL;

            return normalizedPayload;
        }

        /// <summary>
        /// Sorts the uploaded certificate into one of three kinds: PKCS#12 when it has a private
        /// key, root when it is self-issued with a one-element chain, and PKCS#1 otherwise. It
        /// builds the matching payload subclass, then copies the identity fields onto whichever
        /// subclass was chosen. With no certificate bytes the kind stays "root", and a
        /// RootCertificatePayload without a certificate is returned.
        /// </summary>
        public static CertificatePayload ConvertCertificates(MasterEditor.Web.CredentialsPayload payload)
        {
            CertificatePayload normalizedPayload;
            X509Certificate2 cert = null;
            // Default kind, kept whenever no certificate bytes are supplied.
            var certType = "root";

            if (payload.Certificate.Length > 0)
            {
                // Parsing with the password lets password-protected PKCS#12 data load. This
                // instance drives the classification and, for the PKCS#1 and root kinds, becomes
                // the payload's certificate.
                cert = new X509Certificate2(payload.Certificate, payload.Password);
                
                // A private key alone selects the p12 kind; no chain is built for such
                // certificates.
                if (cert.HasPrivateKey)
                {
                    certType = "p12";
                }
                else
                {
                    var isRootCert = false;
                    try
                    {
                        // The chain is built only to count its elements, and Build's boolean
                        // result is ignored. A certificate counts as root when the chain has
                        // exactly one element and the issuer and subject names are equal. For
                        // example, a self-signed CA gives count 1 with matching names, while a
                        // leaf whose issuer can be located gives a count of 2 or more.
                        using (var chain = new X509Chain())
                        {
                            chain.Build(cert);
                            var issuerName = cert.IssuerName;
                            var subjectName = cert.SubjectName;
                            isRootCert = chain.ChainElements.Count == 1 && issuerName.Name.Equals(subjectName.Name);
                        }
                    }
                    catch (CryptographicException)
                    {
                        // this means the certificate has not yet been validated, thus it is not a root cert
                    }
                    if (isRootCert)
                    {
                        certType = "root";
                    }
                    else
                    {
                        // Neither keyed nor self-issued, so the certificate is carried as a PKCS#1
                        // payload.
                        certType = "p1";
                    }
                }
            }

            // A string comparison on the kind selects the payload subclass. Each of the three
            // branches copies the password only when its Value is non-null and non-empty.
            if (certType == "p12")
            {
                var newPayload = new Pkcs12CertificatePayload();
                if (payload.Password.Value != null && payload.Password.Value.Length > 0)
                {
                    newPayload.Password = payload.Password;
                }

                // The p12 kind re-imports the bytes into a fresh instance with Exportable storage,
                // replacing the instance used for classification.
                cert = new X509Certificate2();
                cert.Import(payload.Certificate, payload.Password, X509KeyStorageFlags.Exportable);
                if (cert != null)
                {
                    newPayload.Certificate = cert;
                }
                normalizedPayload = newPayload;
            }
            else if (certType == "p1")
            {
                var newPayload = new Pkcs1CertificatePayload();
                if (payload.Password.Value != null && payload.Password.Value.Length > 0)
                {
                    newPayload.Password = payload.Password;
                }
                if (cert != null)
                {
                    newPayload.Certificate = cert;
                }
                normalizedPayload = newPayload;            
            }
            else
            {
                var newPayload = new RootCertificatePayload();
                if (payload.Password.Value != null && payload.Password.Value.Length > 0)
                {
                    newPayload.Password = payload.Password;
                }
                if (cert != null)
                {
                    newPayload.Certificate = cert;
                }
                normalizedPayload = newPayload;
            }

            // The identity fields are copied after the branch, because the concrete payload object
            // exists only once the kind has been decided.
            normalizedPayload.PayloadUUID = payload.PayloadUUID;
            normalizedPayload.PayloadVersion = payload.PayloadVersion;
            normalizedPayload.PayloadOrganization = payload.PayloadOrganization;
            normalizedPayload.PayloadIdentifier = payload.PayloadIdentifier;
            normalizedPayload.PayloadDisplayName = payload.PayloadDisplayName;
            normalizedPayload.PayloadDescription = payload.PayloadDescription;

            return normalizedPayload;
        }

        /// <summary>
        /// Builds the nested SCEP settings object. It defaults the name to "SCEP", splits the
        /// subject string into a flat token list, and copies only the subject-alternative-name
        /// field that matches the chosen type. The NT principal name is always copied as well. The
        /// settings object is attached last, with SetPayloadContent.
        /// </summary>
        public static SCEPPayload ConvertSCEP(MasterEditor.Web.SCEPPayload payload)
        {
            var normalizedPayload = new SCEPPayload();

            normalizedPayload.PayloadUUID = payload.PayloadUUID;
            normalizedPayload.PayloadVersion = payload.PayloadVersion;
            normalizedPayload.PayloadOrganization = payload.PayloadOrganization;
            normalizedPayload.PayloadIdentifier = payload.PayloadIdentifier;
            normalizedPayload.PayloadDisplayName = payload.PayloadDisplayName;
            normalizedPayload.PayloadDescription = payload.PayloadDescription;

            var normPayloadContent = new SCEPPayload.SCEPSettingsPayload();
            // An empty fingerprint counts as absent and leaves the target's default in place.
            if (payload.PayloadContent.CAFingerprint.Length > 0)
            {
                normPayloadContent.CAFingerprint = payload.PayloadContent.CAFingerprint;
            }
            normPayloadContent.Challenge = payload.PayloadContent.Challenge;
            // Key size and key usage are cast from the editor's EnumVal by numeric value.
            normPayloadContent.KeySize = (SCEPPayload.SCEPSettingsPayload.KeySizes)payload.PayloadContent.KeySize.EnumVal;
            normPayloadContent.KeyUsage = (SCEPPayload.SCEPSettingsPayload.KeyUsages)payload.PayloadContent.KeyUsage.EnumVal;
            normPayloadContent.Name = payload.PayloadContent.Name;
            // An empty name falls back to the literal "SCEP".
            if (normPayloadContent.Name.Length == 0)
            {
                normPayloadContent.Name = "SCEP";
            }
            normPayloadContent.SetCACaps();

            // The subject is a list of lists with a single inner list, and every key and value
            // lands in that list in order. Splitting on both '=' and ',' flattens the pairs: for
            // example, "CN=Device,O=Example" becomes ["CN", "Device", "O", "Example"]. Spaces are
            // kept, so ", O" yields the token " O", and a value that contains '=' or ',' is split
            // as well.
            List<List<string>> subject = new List<List<string>>();
            subject.Add(new List<string>());
            string subj = payload.PayloadContent.Subject.Value;
            foreach (var item in subj.Split(new char[] {'=',','}))
            {
                subject[0].Add(item);
            }
            normPayloadContent.SetSubject(subject);

            SCEPPayload.SCEPSettingsPayload.SubjectAltName altName = new SCEPPayload.SCEPSettingsPayload.SubjectAltName();

            altName.NTPrincipalName = payload.PayloadContent.SubjAltName.NTPrincipalName;
            // Only one alternative-name kind is copied, chosen by AltNameType, and the other two
            // stay at their defaults. A type value that matches none of the three cases copies
            // none of them.
            switch (payload.PayloadContent.AltNameType.EnumVal)
            {
                case MasterEditor.Web.SCEPPayload.SCEPSettingsPayload.SubjectAltNameTypes.DNS:
                    altName.DNSName = payload.PayloadContent.SubjAltName.DNSName;
                    break;
                case MasterEditor.Web.SCEPPayload.SCEPSettingsPayload.SubjectAltNameTypes.RFC_822:
                    altName.RFC822Name = payload.PayloadContent.SubjAltName.RFC822Name;
                    break;
                case MasterEditor.Web.SCEPPayload.SCEPSettingsPayload.SubjectAltNameTypes.URI:
                    altName.UniformResourceIdentifier = payload.PayloadContent.SubjAltName.UniformResourceIdentifier;
                    break;
            }
            normPayloadContent.SetSubjectAltName(altName);

            normPayloadContent.URL = payload.PayloadContent.URL;
            normalizedPayload.SetPayloadContent(normPayloadContent);

            return normalizedPayload;
        }

        /// <summary>
        /// Copies every management setting straight across, with no conditions, casts or defaults
        /// applied.
        /// </summary>
        public static MobileDeviceManagementPayload ConvertMDM(MasterEditor.Web.MDMPayload payload)
        {
            MobileDeviceManagementPayload normalizedPayload = new MobileDeviceManagementPayload();

            normalizedPayload.PayloadUUID = payload.PayloadUUID;
            normalizedPayload.PayloadVersion = payload.PayloadVersion;
            normalizedPayload.PayloadOrganization = payload.PayloadOrganization;
            normalizedPayload.PayloadIdentifier = payload.PayloadIdentifier;
            normalizedPayload.PayloadDisplayName = payload.PayloadDisplayName;
            normalizedPayload.PayloadDescription = payload.PayloadDescription;

            normalizedPayload.AddRemoveConfigurationProfiles = payload.AddRemoveConfigurationProfiles;
            normalizedPayload.AddRemoveProvisioningProfiles = payload.AddRemoveProvisioningProfiles;
            normalizedPayload.Applications = payload.Applications;
            normalizedPayload.ChangePassword = payload.ChangePassword;
            normalizedPayload.CheckInURL = payload.CheckInURL;
            normalizedPayload.General = payload.General;
            normalizedPayload.IdentityCertificateUUID = payload.IdentityCertificateUUID;
            normalizedPayload.Network = payload.Network;
            normalizedPayload.QueryConfigurationProfiles = payload.QueryConfigurationProfiles;
            normalizedPayload.QueryProvisioningProfiles = payload.QueryProvisioningProfiles;
            normalizedPayload.RemoteWipe = payload.RemoteWipe;
            normalizedPayload.Restriction = payload.Restriction;
            normalizedPayload.Security = payload.Security;
            normalizedPayload.ServerURL = payload.ServerURL;
            normalizedPayload.SignMessage = payload.SignMessage;
            normalizedPayload.Topic = payload.Topic;
            normalizedPayload.UseDevelopmentAPNS = payload.UseDevelopmentAPNS;

            return normalizedPayload;
        }

        /// <summary>
        /// Copies the identity fields and builds one APN setting from the access point fields. That
        /// setting is wrapped in a settings list, then an APN settings payload, then a defaults
        /// data setting. Credentials are copied only when non-empty, and the proxy port is cast to
        /// ushort.
        /// </summary>
        public static AdvancedPayload ConvertAdvanced(MasterEditor.Web.AdvancedPayload payload)
        {
            AdvancedPayload normalizedPayload = new AdvancedPayload();

            normalizedPayload.PayloadUUID = payload.PayloadUUID;
            normalizedPayload.PayloadVersion = payload.PayloadVersion;
            normalizedPayload.PayloadOrganization = payload.PayloadOrganization;
            normalizedPayload.PayloadIdentifier = payload.PayloadIdentifier;
            normalizedPayload.PayloadDisplayName = payload.PayloadDisplayName;
            normalizedPayload.PayloadDescription = payload.PayloadDescription;

            AdvancedPayload.DefaultsDataSetting defaultsDataSetting = new AdvancedPayload.DefaultsDataSetting();
            AdvancedPayload.DefaultsDataSetting.APNSettingsPayload apnSettings = new AdvancedPayload.DefaultsDataSetting.APNSettingsPayload();
            // The list always holds exactly one entry, built from the single set of access point
            // fields.
            var apnSettingList = new List<AdvancedPayload.DefaultsDataSetting.APNSettingsPayload.APNSetting>();
            AdvancedPayload.DefaultsDataSetting.APNSettingsPayload.APNSetting apnSetting = new AdvancedPayload.DefaultsDataSetting.APNSettingsPayload.APNSetting();
            apnSetting.AccessPointName = payload.AccessPointName;
            if (!string.IsNullOrEmpty(payload.AccessPointPassword))
            {
                apnSetting.AccessPointPassword = payload.AccessPointPassword;
            }
            if (!string.IsNullOrEmpty(payload.AccessPointUserName))
            {
                apnSetting.AccessPointUserName = payload.AccessPointUserName;
            }
            apnSetting.ProxyServerPort = (ushort)payload.ProxyServerPort;
            apnSetting.ProxyServerURL = payload.ProxyServerURL;
            apnSettingList.Add(apnSetting);
            apnSettings.SetSearchSettings(apnSettingList);
            defaultsDataSetting.SetAPNSettingsPayload(apnSettings);
            normalizedPayload.SetPayloadContent(defaultsDataSetting);

            return normalizedPayload;
        }

        /// <summary>
        /// Copies the common VPN settings, the IPv4 override and the proxies for every VPN type. It
        /// then adds sub-payloads by VPNType: PPP for L2TP and PPTP, IPSec for L2TP and IPSec, and
        /// EVPN plus vendor configuration for Vendor. L2TP therefore gets both a PPP block and an
        /// IPSec block, but its IPSec block holds only the authentication method and the shared
        /// secret.
        /// </summary>
        public static VPNPayload ConvertVPN(MasterEditor.Web.VPNPayload payload)
        {
            var normalizedPayload = new VPNPayload();

            normalizedPayload.PayloadUUID = payload.PayloadUUID;
            normalizedPayload.PayloadVersion = payload.PayloadVersion;
            normalizedPayload.PayloadOrganization = payload.PayloadOrganization;
            normalizedPayload.PayloadIdentifier = payload.PayloadIdentifier;
            normalizedPayload.PayloadDisplayName = payload.PayloadDisplayName;
            normalizedPayload.PayloadDescription = payload.PayloadDescription;

            // VPNType is assigned directly rather than through EnumVal, and every later branch
            // tests the copied value, not the editor's.
            normalizedPayload.VPNType = (VPNPayload.VPNTypes)payload.VPNType;
            normalizedPayload.UserDefinedName = payload.UserDefinedName;

            var normalizedIPv4Payload = new VPNPayload.IPv4Payload();

            normalizedIPv4Payload.OverridePrimary = payload.IPv4.OverridePrimary;
            normalizedPayload.SetIPv4Payload(normalizedIPv4Payload);

            var normalizedProxiesPayload = new VPNPayload.ProxiesPayload();

            normalizedProxiesPayload.HTTPEnable = payload.Proxies.HTTPEnable;
            // The proxy host and port follow the enable flag, while the proxy credentials below
            // follow the Manual configuration type instead.
            if (payload.Proxies.HTTPEnable)
            {
                normalizedProxiesPayload.HTTPPort = (ushort)payload.Proxies.HTTPPort;
                normalizedProxiesPayload.HTTPProxy = payload.Proxies.HTTPProxy;
            }
            // Credentials are copied for the Manual configuration type whether or not HTTPEnable
            // is set.
            if (payload.Proxies.ProxyConfigType.Equals(MasterEditor.Web.VPNPayload.ProxiesPayload.ProxyConfigTypes.Manual))
            {
                normalizedProxiesPayload.HTTPProxyPassword = payload.Proxies.HTTPProxyPassword;
                normalizedProxiesPayload.HTTPProxyUsername = payload.Proxies.HTTPProxyUsername;
            }

            normalizedProxiesPayload.HTTPSEnable = payload.Proxies.HTTPSEnable;
            if (payload.Proxies.HTTPSEnable)
            {
                normalizedProxiesPayload.HTTPSPort = (ushort)payload.Proxies.HTTPSPort;
                normalizedProxiesPayload.HTTPSProxy = payload.Proxies.HTTPSProxy;
            }
            // Both auto flags are copied as they stand. The auto-config URL is taken only for the
            // Auto configuration type.
            normalizedProxiesPayload.ProxyAutoConfigEnable = payload.Proxies.ProxyAutoConfigEnable;
            normalizedProxiesPayload.ProxyAutoDiscoveryEnable = payload.Proxies.ProxyAutoDiscoveryEnable;
            if (payload.Proxies.ProxyConfigType.Equals(MasterEditor.Web.VPNPayload.ProxiesPayload.ProxyConfigTypes.Automatic))
            {
                normalizedProxiesPayload.ProxyAutoConfigURLString = payload.Proxies.ProxyAutoConfigURLString;
            }

            normalizedPayload.SetProxiesPayload(normalizedProxiesPayload);

            // The PPP block is built only for L2TP and PPTP.
            if (normalizedPayload.VPNType.Equals(VPNPayload.VPNTypes.L2TP) ||
                normalizedPayload.VPNType.Equals(VPNPayload.VPNTypes.PPTP))
            {
                var normalizedPPPPayload = new VPNPayload.PPPPayload();

                normalizedPPPPayload.AuthEAPPlugins = payload.PPP.AuthEAPPlugins;
                // An empty account name or password is left unset rather than copied as an empty
                // string.
                if (!string.IsNullOrEmpty(payload.PPP.AuthName))
                {
                    normalizedPPPPayload.AuthName = payload.PPP.AuthName;
                }
                if (!string.IsNullOrEmpty(payload.PPP.AuthPassword))
                {
                    normalizedPPPPayload.AuthPassword = payload.PPP.AuthPassword;
                }

                normalizedPPPPayload.AuthProtocol = payload.PPP.AuthProtocol;
                normalizedPPPPayload.CommRemoteAddress = payload.PPP.CommRemoteAddress;
                normalizedPPPPayload.TokenCard = payload.PPP.TokenCard;

                // The CCP and MPPE compression flags are read only for PPTP, so L2TP gets the PPP
                // block without them.
                if (normalizedPayload.VPNType.Equals(VPNPayload.VPNTypes.PPTP))
                {
                    normalizedPPPPayload.CCPEnabled = payload.PPP.CCPEnabled;
                    normalizedPPPPayload.CCPMPPE128Enabled = payload.PPP.CCPMPPE128Enabled;
                    normalizedPPPPayload.CCPMPPE40Enabled = payload.PPP.CCPMPPE40Enabled;
                }

                normalizedPayload.SetPPPPayload(normalizedPPPPayload);
            }

            // The IPSec block is built for L2TP and IPSec. Its remaining fields are filled further
            // down only when the type is IPSec.
            if (normalizedPayload.VPNType.Equals(VPNPayload.VPNTypes.L2TP) ||
                normalizedPayload.VPNType.Equals(VPNPayload.VPNTypes.IPSec))
            {
                var ipsecPayload = new VPNPayload.IPSecPayload();

                ipsecPayload.AuthenticationMethod = (VPNPayload.IPSecPayload.AuthenticationMethods)payload.IPSec.AuthenticationMethod.EnumVal;
                // The shared secret is copied only for SharedSecret authentication. For
                // Certificate authentication the certificate reference is copied instead, and only
                // when the type is IPSec.
                if (ipsecPayload.AuthenticationMethod.Equals(VPNPayload.IPSecPayload.AuthenticationMethods.SharedSecret))
                {
                    ipsecPayload.SharedSecret = payload.IPSec.SharedSecret;
                }

                if (normalizedPayload.VPNType.Equals(VPNPayload.VPNTypes.IPSec))
                {
                    // The local identifier and its type are copied together, and only when the
                    // identifier's Value is non-empty.
                    if (!string.IsNullOrEmpty(payload.IPSec.LocalIdentifier.Value))
                    {
                        ipsecPayload.LocalIdentifier = payload.IPSec.LocalIdentifier;
                        ipsecPayload.LocalIdentifierType = payload.IPSec.LocalIdentifierType;
                        // Hybrid authentication is read only when the identifier contains the
                        // literal "[hybrid]". For example, "group[hybrid]" copies the flag, while
                        // "group" leaves it at its default.
                        if (ipsecPayload.LocalIdentifier.IndexOf("[hybrid]") >= 0)
                        {
                            ipsecPayload.HybridAuthentication = payload.IPSec.HybridAuthentication;
                        }
                    }
                    ipsecPayload.OnDemandEnabled = payload.IPSec.OnDemandEnabled;
                    if (ipsecPayload.AuthenticationMethod == VPNPayload.IPSecPayload.AuthenticationMethods.Certificate)
                    {
                        ipsecPayload.PayloadCertificateUUID = payload.IPSec.PayloadCertificateUUID;
                    }
                    ipsecPayload.PromptForVPNPIN = payload.IPSec.PromptForVPNPIN;
                    ipsecPayload.RemoteAddress = payload.IPSec.RemoteAddress;

                    // On-demand entries are grouped by action into three address lists, keeping
                    // the editor's order within each list. NeverConnect and OnDemandRetry go to
                    // their own lists, and every other action counts as always. For example,
                    // entries A(never), B(always), C(retry), D(always) give always [B, D], never
                    // [A] and retry [C].
                    List<string> always = new List<string>();
                    List<string> never = new List<string>();
                    List<string> retry = new List<string>();
                    foreach (var item in payload.IPSec.OnDemandVPNEntryList)
                    {
                        if (item.VPNDemandAction.Equals(MasterEditor.Web.VPNPayload.IPSecPayload.OnDemandVPNEntryActions.NeverEstablish))
                            never.Add(item.RemoteAddress);
                        else if (item.VPNDemandAction.Equals(MasterEditor.Web.VPNPayload.IPSecPayload.OnDemandVPNEntryActions.EstablishIfNeeded))
                            retry.Add(item.RemoteAddress);
                        else
                            always.Add(item.RemoteAddress);
                    }
                    // Each list is handed over only when non-empty, so an action with no entries
                    // never gets a setter call.
                    if (always.Count > 0)
                    {
                        ipsecPayload.SetOnDemandMatchDomainsAlways(always);
                    }
                    if (never.Count > 0)
                    {
                        ipsecPayload.SetOnDemandMatchDomainsNever(never);
                    }
                    if (retry.Count > 0)
                    {
                        ipsecPayload.SetOnDemandMatchDomainsOnRetry(retry);
                    }

                    // The XAuth fields are copied as they stand, whatever the authentication
                    // method.
                    ipsecPayload.XAuthEnabled = payload.IPSec.XAuthEnabled;
                    ipsecPayload.XAuthName = payload.IPSec.XAuthName;
                    ipsecPayload.XAuthPasswordEncryption = payload.IPSec.XAuthPasswordEncryption;

                }
            
                // Attached for both L2TP and IPSec, after whichever fields their branch filled.
                normalizedPayload.SetIPSecPayload(ipsecPayload);
            }

            // A Vendor VPN carries a sub-type, an EVPN block and a vendor configuration. The
            // custom sub-type also takes its identifier from the vendor configuration.
            if (normalizedPayload.VPNType.Equals(VPNPayload.VPNTypes.VPN))
            {
                normalizedPayload.VPNSubType = (VPNPayload.VPNSubTypes)payload.VPNSubType;
                if (normalizedPayload.VPNSubType.Equals(VPNPayload.VPNSubTypes.Custom))
                {
                    normalizedPayload.CustomVPNSubTypeIdentifier = payload.VendorConfig.Identifier;
                }

                var eVPNpayload = new VPNPayload.EVPNPayload();
                            
                // The authentication method is cast by numeric value. The password is copied for
                // Password authentication and the certificate reference for any other method, so
                // exactly one of the two is set.
                eVPNpayload.AuthenticationMethod = (VPNPayload.EVPNPayload.AuthenticationMethods)payload.EVPN.AuthenticationMethod.EnumVal;
                eVPNpayload.AuthName = payload.EVPN.AuthName;
                if (payload.EVPN.AuthenticationMethod.EnumVal.Equals(MasterEditor.Web.VPNPayload.EVPNPayload.AuthenticationMethods.Password))
                {
                    eVPNpayload.AuthPassword = payload.EVPN.AuthPassword;
                }
                else { eVPNpayload.PayloadCertificateUUID = payload.EVPN.PayloadCertificateUUID; }

                eVPNpayload.OnDemandEnabled = payload.EVPN.OnDemandEnabled;
                eVPNpayload.RemoteAddress = payload.EVPN.RemoteAddress;

                // Uses the same three-way grouping of on-demand entries as the IPSec branch, with
                // the EVPN entry list and its own action enum. Unknown actions again count as
                // always.
                List<string> always = new List<string>();
                List<string> never = new List<string>();
                List<string> retry = new List<string>();
                foreach (var item in payload.EVPN.OnDemandVPNEntryList)
                {
                    if (item.VPNDemandAction.Equals(MasterEditor.Web.VPNPayload.EVPNPayload.OnDemandVPNEntryActions.NeverEstablish))
                        never.Add(item.RemoteAddress);
                    else if (item.VPNDemandAction.Equals(MasterEditor.Web.VPNPayload.EVPNPayload.OnDemandVPNEntryActions.EstablishIfNeeded))
                        retry.Add(item.RemoteAddress);
                    else
                        always.Add(item.RemoteAddress);
                }
                if (always.Count > 0)
                {
                    eVPNpayload.SetOnDemandMatchDomainsAlways(always);
                }
                if (never.Count > 0)
                {
                    eVPNpayload.SetOnDemandMatchDomainsNever(never);
                }
                if (retry.Count > 0)
                {
                    eVPNpayload.SetOnDemandMatchDomainsOnRetry(retry);
                }

                normalizedPayload.SetEVPNPayload(eVPNpayload);

                var normalizedVendorConfigPayload = new VendorConfigPayload();
                
                // Group, realm and role are copied for every vendor kind except Citrix, which
                // leaves these three at their defaults.
                if (!payload.VPNAllType.ToString().Equals("Citrix"))
                {
                    normalizedVendorConfigPayload.Group = payload.VendorConfig.Group;
                    normalizedVendorConfigPayload.Realm = payload.VendorConfig.Realm;
                    normalizedVendorConfigPayload.Role = payload.VendorConfig.Role;
                }
                // Custom key-value pairs are copied into a new Dictionary only when the source is
                // non-null and non-empty. Dictionary.Add throws ArgumentException if the source
                // yields the same key twice.
                if (payload.VendorConfig.CustomDataDict != null && payload.VendorConfig.CustomDataDict.Count > 0)
                {
                    var d= new Dictionary<string, string>();
                    foreach (var item in payload.VendorConfig.CustomDataDict)
                    {
                        d.Add(item.Key, item.Value);
                    }

                    normalizedVendorConfigPayload.SetCustomKeyValuePairs(d);
                }

                // Attached even when nothing was copied into it, so every Vendor VPN gets a vendor
                // configuration object.
                normalizedPayload.SetVendorConfigPayload(normalizedVendorConfigPayload);
            }

            return normalizedPayload;
        }

    }
}
