/*
 * Describes one configuration profile, installed or wanted, with its version UUID, signing and
 * encryption flags, certificate references and payloads. Three equality comparers let LINQ set
 * operations match profiles by identifier alone, by exact version, or as the same profile in a
 * changed version.
 */
using System;
using System.Collections.Generic;

namespace PlatformDataAccess
{
    public class ProfileInfo
    {
        public string ProfileIdentifier { get; set; }

        public string ProfileUUID { get; set; }

        public string ProfileDisplayName { get; set; }

        public string ProfileDescription { get; set; }

        public string ProfileOrganization { get; set; }

        public bool RemovalDisallowed { get; set; }

        public bool HasRemovalPasscode { get; set; }

        public bool Signed { get; set; }

        public bool IsEncrypted { get; set; }

        public string Passcode { get; set; }

        /// <summary>
        /// Timestamp folded into the derived ProfileUUID, so a new value yields a new version
        /// string.
        /// </summary>
        public DateTime dt { get; set; }

        public string RootCertUUID { get; set; }

        public string SigningCertUUID { get; set; }

        public string EncryptionCertUUID { get; set; }

        public string RootCertThumbPrint { get; set; }

        public string SigningCertThumbPrint { get; set; }

        public string EncryptionCertThumbPrint { get; set; }

        /// <summary>
        /// Payloads drive the derived UUID and certificate lookup, and ProvisioningPayloads feed
        /// the provisioning install list; the constructor creates both empty, so neither is null
        /// after construction.
        /// </summary>
        public List<ProfilePayload> Payloads { get; set; }

        public List<ProfilePayload> ProvisioningPayloads { get; set; }

        public ProfileInfo()
        {
            Payloads = new List<ProfilePayload>();
            ProvisioningPayloads = new List<ProfilePayload>();
        }

        /// <summary>
        /// The hash comes from ProfileUUID, so that must be set before the object is hashed; Equals
        /// is not overridden.
        /// </summary>
        public override int GetHashCode()
        {
            return ProfileUUID.GetHashCode();
        }

        /// <summary>
        /// Matches by identifier and ignores version; used to find profiles present on only one
        /// side.
        /// </summary>
        public class ProfileInfo_IdComparer : System.Collections.Generic.IEqualityComparer<ProfileInfo>
        {
            public bool Equals(ProfileInfo a, ProfileInfo b)
            {
                if (a == null)
                    return (b == null);

                if (b == null)
                    return false;

                if (a.ProfileIdentifier == b.ProfileIdentifier)
                    return true;

                return false;
            }

            public int GetHashCode(ProfileInfo profileinfo)
            {
                return profileinfo.ProfileIdentifier.GetHashCode();
            }
        }

        /// <summary>
        /// Matches exact versions by ProfileUUID.
        /// </summary>
        public class ProfileInfo_IdenticalComparer : System.Collections.Generic.IEqualityComparer<ProfileInfo>
        {
            public bool Equals(ProfileInfo a, ProfileInfo b)
            {
                if (a == null)
                    return (b == null);

                if (b == null)
                    return false;

                if (a.ProfileUUID == b.ProfileUUID)
                    return true;

                return false;
            }

            public int GetHashCode(ProfileInfo profileinfo)
            {
                return profileinfo.ProfileUUID.GetHashCode();
            }
        }

        /// <summary>
        /// True only for the same identifier with a different UUID, so a profile never equals
        /// itself; hashing by identifier puts such pairs in one bucket.
        /// </summary>
        public class ProfileInfo_AlteredComparer : System.Collections.Generic.IEqualityComparer<ProfileInfo>
        {
            public bool Equals(ProfileInfo a, ProfileInfo b)
            {
                if (a == null)
                    return (b == null);

                if (b == null)
                    return false;

                if (a.ProfileIdentifier == b.ProfileIdentifier &&
                    a.ProfileUUID != b.ProfileUUID)
                    return true;

                return false;
            }

            public int GetHashCode(ProfileInfo profileinfo)
            {
                return profileinfo.ProfileIdentifier.GetHashCode();
            }
        }
    }
}
