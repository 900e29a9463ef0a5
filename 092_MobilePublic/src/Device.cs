/*
 * Holds one managed mobile device's identity, hardware, operating system, sync, wipe and network
 * details as a data contract. Equality and hashing rely on Identity alone, so two records with the
 * same Identity count as the same device in sets and dictionaries.
 */
using System;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace Mobile.Public
{
    [DataContract]
    public class Device
    {
        [DataMember]
        public string RawType;

        [DataMember]
        public string RawOS;

        [DataMember]
        public string RawModel;

        public Device()
        {
        }

        /// <summary>
        /// Rejects a null or empty identity. The parameterless constructor leaves Identity null,
        /// and such an object throws from GetHashCode and Equals until Identity is set.
        /// </summary>
        public Device(string identity)
        {
            if (string.IsNullOrEmpty(identity))
            {
                throw new Exception("Identity must not be null or empty.");
            }

            this.Identity = identity;
        }

        [DataMember]
        public string Identity { get; set; }

        [DataMember]
        public string DeviceID { get; set; }

        [DataMember]
        public string IMEI { get; set; }

        [DataMember]
        public string Protocol { get; set; }

        [DataMember]
        public string SMTPAddress { get; set; }

        [DataMember]
        public DeviceOwnership Ownership { get; set; }

        /// <summary>
        /// Matches type case-insensitively against the Types member names: "tablet" and
        /// "MOBILEDEVICE" return true, while "Phone" or null return false.
        /// </summary>
        public static bool IsMobileType(string type)
        {
            foreach (Mobile.Public.Device.Types deviceType in
                Enum.GetValues(typeof(Mobile.Public.Device.Types)))
            {
                if (string.Compare(deviceType.ToString("G"), type, true) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        [DataMember]
        public Mobile.Public.Device.Types Type { get; set; }

        [DataMember]
        public string Model { get; set; }

        [DataMember]
        public Mobile.Public.Device.OperatingSystems OperatingSystem { get; set; }

        [DataMember]
        public string OperatingSystemVersion { get; set; }

        [DataMember]
        public string OperatingSystemLanguage { get; set; }

        [DataMember]
        public string FriendlyName { get; set; }

        [DataMember]
        public string PhoneNumber { get; set; }

        /// <summary>
        /// A null sync or wipe time means no time is recorded for that event.
        /// </summary>
        [DataMember]
        public DateTime? FirstSyncTime { get; set; }

        [DataMember]
        public DateTime? LastSyncAttemptTime { get; set; }

        [DataMember]
        public DateTime? LastSyncTime { get; set; }

        [DataMember]
        public DateTime? WipeSentTime { get; set; }

        [DataMember]
        public DateTime? WipeRequestTime { get; set; }

        [DataMember]
        public DateTime? WipeAckTime { get; set; }

        [DataMember]
        public UInt32 LastPingHeartbeat { get; set; }

        [DataMember]
        public string ServerType { get; set; }

        [DataMember]
        public string ManagmentServer { get; set; }

        [DataMember]
        public Mobile.Public.DeviceWipeState WipeState { get; set; }

        [DataMember]
        public string Carrier { get; set; }

        [DataMember]
        public string SimID { get; set; }

        [DataMember]
        public int ManagedDevice { get; set; }

        /// <summary>
        /// Unknown is 0, so a device whose operating system was never set reads as Unknown.
        /// </summary>
        public enum OperatingSystems
        {
            [EnumMember]
            Unknown = 0,
            [EnumMember]
            IOS,
            [EnumMember]
            Android,
            [EnumMember]
            WindowsMobile,
            [EnumMember]
            BlackBerry,
            [EnumMember]
            Symbian,
            [EnumMember]
            Palm,
            [EnumMember]
            Linux,
            [EnumMember]
            Other
        }

        /// <summary>
        /// MobileDevice is 0 and is therefore the default type of a new Device.
        /// </summary>
        public enum Types
        {
            [EnumMember]
            MobileDevice = 0,
            [EnumMember]
            Tablet,
            [EnumMember]
            BES
        }

        /// <summary>
        /// Must agree with Equals, which also compares Identity only.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return this.Identity.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // A non-Device argument becomes null through the as cast and so compares unequal.
            return this.Equals(obj as Mobile.Public.Device);
        }

        public bool Equals(Mobile.Public.Device rhs)
        {
            if (null == rhs)
            {
                return false;
            }

            // The comparison is ordinal and case-sensitive, so identities that differ only in case
            // are different devices.
            return this.Identity.Equals(rhs.Identity);
        }
    }
}
