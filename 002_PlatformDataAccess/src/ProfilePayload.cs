/*
 * Holds one payload's identity and raw blob, plus the certificate thumbprint or provisioning file
 * contents derived from it, with value equality defined by the blob.
 */
using System;

namespace PlatformDataAccess
{
    public class ProfilePayload
    {
        /// <summary>
        /// String fields start empty rather than null, so hashing and comparing PayloadBlob work on
        /// a new object.
        /// </summary>
        public string PayloadUUID = string.Empty;
        public string PayloadType = string.Empty;
        public string PayloadIdentifier = string.Empty;
        public string PayloadDisplayName = string.Empty;
        public string PayloadBlob = string.Empty;
        public string Thumbprint = string.Empty;

        public byte[] ProvisioningProfileFileContents { get; set; }

        /// <summary>
        /// Equality depends only on PayloadBlob and the exact runtime type, so payloads with
        /// different UUIDs but the same blob are equal; GetHashCode hashes the same blob to stay
        /// consistent.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is ProfilePayload))
                return false;

            ProfilePayload p = obj as ProfilePayload;
            return (this == p);
        }

        public override int GetHashCode()
        {
            return PayloadBlob.GetHashCode();
        }

        public static bool operator ==(ProfilePayload po1, ProfilePayload po2)
        {
            if (Object.ReferenceEquals(po1, null))
                return Object.ReferenceEquals(po2, null);

            if (Object.ReferenceEquals(po2, null))
                return false;

            return ((po1.GetType() == po2.GetType()) &&
                (po1.PayloadBlob == po2.PayloadBlob));
        }

        public static bool operator !=(ProfilePayload po1, ProfilePayload po2)
        {
            if (Object.ReferenceEquals(po1, null))
                return (!Object.ReferenceEquals(po2, null));

            if (Object.ReferenceEquals(po2, null))
                return true;

            return ((po1.GetType() != po2.GetType()) ||
                (po1.PayloadBlob != po2.PayloadBlob));
        }
    }
}
