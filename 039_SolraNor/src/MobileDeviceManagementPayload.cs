/*
 * Models a device-management enrollment payload on top of the shared key/value dictionary. String
 * and boolean settings each map to one dictionary key. Eleven access permissions share a single
 * integer key, "AccessRights", which is read and written through a private flag property whose
 * setter toggles bits instead of assigning them. Each public boolean setter calls that setter only
 * when the requested state differs from the current one, so exactly the intended bit flips. The
 * two profile-management flags depend on their query flags: clearing a query flag clears its
 * dependent first, and a dependent cannot be changed while its parent is off.
 */
using System;

namespace SolraNor
{
    [Serializable]
    public class MobileDeviceManagementPayload : BasicPayload
    {
        /// <summary>
        /// Bit positions within the stored "AccessRights" integer; combined with |, Configuration |
        /// ConfigurationProfiles stores 1 + 2 = 3, and all eleven flags store 2047.
        /// </summary>
        private enum AccessFlags
        {
            None = 0,
            Configuration = 1 << 0,
            ConfigurationProfiles = 1 << 1,
            ChangePassword = 1 << 2,
            RemoteWipe = 1 << 3,
            General = 1 << 4,
            Network = 1 << 5,
            Provisioning = 1 << 6,
            ProvisioningProfiles = 1 << 7,
            Applications = 1 << 8,
            Restriction = 1 << 9,
            Security = 1 << 10
        }

        public const string PAYLOAD_TYPE = "com.apple.mdm";


        public MobileDeviceManagementPayload() : base() { }

        /// <summary>
        /// Copies the source's XML, then throws PayloadTypeMismatch unless the source's stored
        /// PayloadType equals "com.apple.mdm"; a source with no stored type reads as "unknown" and
        /// also fails.
        /// </summary>
        public MobileDeviceManagementPayload(BasicPayload bp)
            : base(bp.GetXmlString())
        {
            if (bp.PayloadType != this.PayloadType)
            {
                throw new PayloadTypeMismatch("Payload type mismatch.");
            }
        }

        /// <summary>
        /// Rebuilds from the "XML" entry written by Payload.GetObjectData and goes through the
        /// type-checking constructor, so stored data of another payload type throws.
        /// </summary>
        public MobileDeviceManagementPayload(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
            : this(new BasicPayload(info.GetString("XML"))) { }

        /// <summary>
        /// Always reports the constant, whatever the dictionary holds; the setter still writes the
        /// key, so the base constructors store this constant when the key is missing.
        /// </summary>
        public override string PayloadType { get { return PAYLOAD_TYPE; } protected set { base.PayloadType = value; } }


        public string IdentityCertificateUUID
        {
            get { return this.GetStringValue("IdentityCertificateUUID"); }
            set { this.SetStringValue("IdentityCertificateUUID", value); }
        }

        public string CheckInURL
        {
            get { return this.GetStringValue("CheckInURL"); }
            set { this.SetStringValue("CheckInURL", value); }
        }

        public string ServerURL
        {
            get { return this.GetStringValue("ServerURL"); }
            set { this.SetStringValue("ServerURL", value); }
        }

        public string Topic
        {
            get { return this.GetStringValue("Topic"); }
            set { this.SetStringValue("Topic", value); }
        }

        /// <summary>
        /// Reading before the key is set throws KeyNotPresent; writing removes and re-appends the
        /// pair, which moves it to the end of the dictionary.
        /// </summary>
        public bool SignMessage
        {
            get { return this.GetBoolValue("SignMessage"); }
            set { this.SetBoolValue("SignMessage", value); }
        }

        public bool UseDevelopmentAPNS
        {
            get { return this.GetBoolValue("UseDevelopmentAPNS"); }
            set { this.SetBoolValue("UseDevelopmentAPNS", value); }
        }

        /// <summary>
        /// A missing key reads as None, so the boolean getters work on a fresh payload. The setter
        /// toggles: if every bit of value is already set, XOR clears them, otherwise OR adds them.
        /// Example: stored 5 (Configuration | ChangePassword); assigning ChangePassword gives 5
        /// &amp; 4 == 4, so 5 ^ 4 = 1; assigning it again gives 1 | 4 = 5.
        /// </summary>
        private MobileDeviceManagementPayload.AccessFlags AccessRights
        {
            get
            {
                try
                {
                    return (MobileDeviceManagementPayload.AccessFlags)GetIntValue("AccessRights");
                }
                catch (KeyNotPresent)
                {
                    return MobileDeviceManagementPayload.AccessFlags.None;
                }
            }

            set
            {
                if ((AccessRights & value) == value)
                {
                    SetIntValue("AccessRights", ((Int32)AccessRights ^ (Int32)value));
                }
                else
                {
                    SetIntValue("AccessRights", ((Int32)AccessRights | (Int32)value));
                }
            }
        }

        /// <summary>
        /// Setting false while AddRemoveConfigurationProfiles is on first toggles bit 2 off, so the
        /// dependent bit is never left set alone; Configuration is then toggled only if it differs
        /// from value. Example: from 3, setting false gives 3 ^ 2 = 1, then 1 ^ 1 = 0.
        /// </summary>
        public bool QueryConfigurationProfiles
        {
            get { return (AccessRights & MobileDeviceManagementPayload.AccessFlags.Configuration) == MobileDeviceManagementPayload.AccessFlags.Configuration; }
            set
            {
                if (!value && QueryConfigurationProfiles && AddRemoveConfigurationProfiles)
                {
                    AccessRights = MobileDeviceManagementPayload.AccessFlags.ConfigurationProfiles;
                }

                if ((value && !QueryConfigurationProfiles) || (!value && QueryConfigurationProfiles))
                {
                    AccessRights = MobileDeviceManagementPayload.AccessFlags.Configuration;
                }
            }
        }

        /// <summary>
        /// Throws KeyNotValidInCurrentState for either value, false included, whenever
        /// Configuration is off. Otherwise the bit is toggled only if it differs, since assigning a
        /// matching bit would flip it the wrong way.
        /// </summary>
        public bool AddRemoveConfigurationProfiles
        {
            get { return (AccessRights & MobileDeviceManagementPayload.AccessFlags.ConfigurationProfiles) == MobileDeviceManagementPayload.AccessFlags.ConfigurationProfiles; }
            set {
                if (QueryConfigurationProfiles)
                {
                    if ((value && !AddRemoveConfigurationProfiles) || (!value && AddRemoveConfigurationProfiles))
                    {
                        AccessRights = MobileDeviceManagementPayload.AccessFlags.ConfigurationProfiles;
                    }
                }
                else
                {
                    throw new KeyNotValidInCurrentState("Configuration Profiles cannot be enabled while Configuration is disabled");
                }
            }
        }

        /// <summary>
        /// The independent flags share this pattern: setting true twice leaves the bit on, because
        /// the toggle only runs on a change.
        /// </summary>
        public bool ChangePassword
        {
            get { return (AccessRights & MobileDeviceManagementPayload.AccessFlags.ChangePassword) == MobileDeviceManagementPayload.AccessFlags.ChangePassword; }
            set
            {
                if ((value && !ChangePassword) || (!value && ChangePassword))
                {
                    AccessRights = MobileDeviceManagementPayload.AccessFlags.ChangePassword;
                }
            }
        }

        public bool RemoteWipe
        {
            get { return (AccessRights & MobileDeviceManagementPayload.AccessFlags.RemoteWipe) == MobileDeviceManagementPayload.AccessFlags.RemoteWipe; }
            set
            {
                if ((value && !RemoteWipe) || (!value && RemoteWipe))
                {
                    AccessRights = MobileDeviceManagementPayload.AccessFlags.RemoteWipe;
                }
            }
        }
        
        public bool General
        {
            get { return (AccessRights & MobileDeviceManagementPayload.AccessFlags.General) == MobileDeviceManagementPayload.AccessFlags.General; }
            set
            {
                if ((value && !General) || (!value && General))
                {
                    AccessRights = MobileDeviceManagementPayload.AccessFlags.General;
                }
            }
        }
        
        public bool Network
        {
            get { return (AccessRights & MobileDeviceManagementPayload.AccessFlags.Network) == MobileDeviceManagementPayload.AccessFlags.Network; }
            set
            {
                if ((value && !Network) || (!value && Network))
                {
                    AccessRights = MobileDeviceManagementPayload.AccessFlags.Network;
                }
            }
        }
        
        /// <summary>
        /// Mirrors the configuration pair: clearing this flag first clears ProvisioningProfiles
        /// (128) if set, then toggles Provisioning (64).
        /// </summary>
        public bool QueryProvisioningProfiles
        {
            get { return (AccessRights & MobileDeviceManagementPayload.AccessFlags.Provisioning) == MobileDeviceManagementPayload.AccessFlags.Provisioning; }
            set
            {
                if (!value && QueryProvisioningProfiles && AddRemoveProvisioningProfiles)
                {
                    AccessRights = MobileDeviceManagementPayload.AccessFlags.ProvisioningProfiles;
                }

                if ((value && !QueryProvisioningProfiles) || (!value && QueryProvisioningProfiles))
                {
                    AccessRights = MobileDeviceManagementPayload.AccessFlags.Provisioning;
                }
            }
        }
        
        /// <summary>
        /// Throws whenever Provisioning is off, even for false; setting QueryProvisioningProfiles
        /// to false clears both flags instead.
        /// </summary>
        public bool AddRemoveProvisioningProfiles
        {
            get { return (AccessRights & MobileDeviceManagementPayload.AccessFlags.ProvisioningProfiles) == MobileDeviceManagementPayload.AccessFlags.ProvisioningProfiles; }
            set {
                if (QueryProvisioningProfiles)
                {
                    if ((value && !AddRemoveProvisioningProfiles) || (!value && AddRemoveProvisioningProfiles))
                    {
                        AccessRights = MobileDeviceManagementPayload.AccessFlags.ProvisioningProfiles;
                    }
                }
                else
                {
                    throw new KeyNotValidInCurrentState("Provisioning Profiles cannot be enabled while Provisioning is disabled");
                }
            }
        }
        
        public bool Applications
        {
            get { return (AccessRights & MobileDeviceManagementPayload.AccessFlags.Applications) == MobileDeviceManagementPayload.AccessFlags.Applications; }
            set
            {
                if ((value && !Applications) || (!value && Applications))
                {
                    AccessRights = MobileDeviceManagementPayload.AccessFlags.Applications;
                }
            }
        }
        
        public bool Restriction
        {
            get { return (AccessRights & MobileDeviceManagementPayload.AccessFlags.Restriction) == MobileDeviceManagementPayload.AccessFlags.Restriction; }
            set
            {
                if ((value && !Restriction) || (!value && Restriction))
                {
                    AccessRights = MobileDeviceManagementPayload.AccessFlags.Restriction;
                }
            }
        }
        
        public bool Security
        {
            get { return (AccessRights & MobileDeviceManagementPayload.AccessFlags.Security) == MobileDeviceManagementPayload.AccessFlags.Security; }
            set
            {
                if ((value && !Security) || (!value && Security))
                {
                    AccessRights = MobileDeviceManagementPayload.AccessFlags.Security;
                }
            }
        }
    }
}
