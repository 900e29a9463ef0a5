/*
 * Identifiers for Android and Apple configuration payload types, each value being its constant
 * name in lower case. Matches on these strings are exact, so case and underscores must stay as
 * written; a new entry can follow the same name-to-value pattern.
 */
namespace Mobile.WinUI
{
    public class GenericPayloadTypes
    {
        public const string COM_ANDROID_PASSCODE_MANAGED = "com_android_passcode_managed";
        public const string COM_ANDROID_DEVICEOPTIONS = "com_android_deviceoptions";
        public const string COM_APPLE_APN_MANAGED = "com_apple_apn_managed";
        public const string COM_APPLE_APPLICATIONACCESS = "com_apple_applicationaccess";
        public const string COM_APPLE_CALDAV_ACCOUNT = "com_apple_caldav_account";
        public const string COM_APPLE_CARDDAV_ACCOUNT = "com_apple_carddav_account";
        public const string COM_APPLE_EAS_ACCOUNT = "com_apple_eas_account";
        public const string COM_APPLE_LDAP_ACCOUNT = "com_apple_ldap_account";
        public const string COM_APPLE_MAIL_MANAGED = "com_apple_mail_managed";
        public const string COM_APPLE_MDM = "com_apple_mdm";
        public const string COM_APPLE_PASSCODE_MANAGED = "com_apple_passcode_managed";
        /// <summary>
        /// There are four security payload keys, one each for PKCS1, PKCS12, root and SCEP.
        /// </summary>
        public const string COM_APPLE_SECURITY_PKCS1 = "com_apple_security_pkcs1";
        public const string COM_APPLE_SECURITY_PKCS12 = "com_apple_security_pkcs12";
        public const string COM_APPLE_SECURITY_ROOT = "com_apple_security_root";
        public const string COM_APPLE_SECURITY_SCEP = "com_apple_security_scep";
        public const string COM_APPLE_SUBSCRIBEDCALENDAR_ACCOUNT = "com_apple_subscribedcalendar_account";
        public const string COM_APPLE_VPN_MANAGED = "com_apple_vpn_managed";
        public const string COM_APPLE_WEBCLIP_MANAGED = "com_apple_webclip_managed";
        public const string COM_APPLE_WIFI_MANAGED = "com_apple_wifi_managed";
        /// <summary>
        /// This provisioning-profile key is the only Apple key placed out of alphabetical order.
        /// </summary>
        public const string COM_APPLE_PROFILE_PROVISION = "com_apple_profile_provision";
    }
}
