/*
 * Defines the iOS LDAP account payload for the LDAP service. The constructor tags new instances
 * with the Apple LDAP payload type. The DataMember properties carry the account description, host,
 * credentials, SSL flag and a list of search settings, each entry built from the nested
 * LDAPSearchSetting and LDAPScope types.
 */
using MasterPolicyEditorLib;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MasterEditor.Web
{
    /// <summary>
    ///  Class used to represent an LDAP Payload that conforms
    ///  to the IMELDAPService interface.
    /// </summary>
    [DataContract]
    public class LDAPPayload : BasicPayload
    {
        /// <summary>
        /// Apple's payload type identifier for an LDAP account, copied into PayloadType by the
        /// constructor.
        /// </summary>
        public const string PAYLOAD_TYPE = "com.apple.ldap.account";

        /// <summary>
        ///  Constructor used to instantiate a new LDAP Payload class.
        /// </summary>
        public LDAPPayload()
        {
            // Only constructed instances get this; LDAPSearchSettings and every other member stay
            // null until set.
            PayloadType = PAYLOAD_TYPE;
        }

        /// <summary>
        /// A multi-line string that describes this LDAP account.
        /// </summary>
        [DataMember]
        public MPEString LDAPAccountDescription { get; set; }

        /// <summary>
        /// A persistent identifier for the LDAP server host.
        /// </summary>
        [DataMember]
        public MPEString LDAPAccountHostName { get; set; }

        /// <summary>
        /// The password for the LDAP account.
        /// </summary>
        [DataMember]
        public MPEString LDAPAccountPassword { get; set; }

        /// <summary>
        /// A persistent identifier for the user account credentials.
        /// </summary>
        [DataMember]
        public MPEString LDAPAccountUsername { get; set; }

        /// <summary>
        /// A Boolean value that indicates whether LDAP uses SSL for authentication.
        /// </summary>
        [DataMember]
        public MPEBool LDAPAccountUseSSL { get; set; }

        /// <summary>
        /// An array of dictionaries that describes an LDAP server.
        /// </summary>
        [DataMember]
        public List<LDAPSearchSetting> LDAPSearchSettings { get; set; }

        /// <summary>
        /// Has no DataContract attribute, so DataContractSerializer writes all three public
        /// read-write properties of each entry in LDAPSearchSettings. Renaming one of them changes
        /// its element name on the wire.
        /// </summary>
        public class LDAPSearchSetting
        {
            /// <summary>
            /// A human-readable string that describes the LDAP search setting.
            /// </summary>
            public MPEString LDAPSearchSettingDescription { get; set; }

            /// <summary>
            /// The level of search performed on an LDAP directory.
            /// </summary>
            public MPEEnum<LDAPScope> LDAPSearchSettingScope { get; set; }

            /// <summary>
            /// The path where LDAP search setting queries originate.
            /// </summary>
            public MPEString LDAPSearchSettingSearchBase { get; set; }
        }

        // THESE ENUM VALUES MATCH THE APPLE POLICY LIST - DO NOT CHANGE THE ORDER
        public enum LDAPScope
        {
            /// <summary>
            /// Base = 0, OneLevel = 1, Subtree = 2, and default(LDAPScope) is Base.
            /// </summary>
            Base, OneLevel, Subtree
        }
    }
}
