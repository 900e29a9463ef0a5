/*
 * Enumerations for device ownership, wipe progress, and which kinds of directory object a query
 * covers.
 */
using System;
using System.Runtime.Serialization;

namespace Mobile.Public
{
	/// <summary>
	/// The zero members are the defaults, so an unset field reads as Unknown or None.
	/// </summary>
	public enum DeviceOwnership
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        Unowned,
        [EnumMember]
        Owned,
        [EnumMember]
        Stolen,
        // The ownership the device handlers (077, 018) report.
        [EnumMember]
        None,
        [EnumMember]
        Available,
        [EnumMember]
        UsedForEmail,
        [EnumMember]
        Corporate,
        [EnumMember]
        CorporateIndividual,
        [EnumMember]
        Managed,
        [EnumMember]
        Unmanaged
    }

    public enum DeviceWipeState
    {
        [EnumMember]
        None = 0,
        [EnumMember]
        PendingWipe,
        [EnumMember]
        Wiped,
        [EnumMember]
        WipeBlocked
    }

    /// <summary>
    /// ADTypeFilter - an enum type containing flags to denote one or both of users and groups.
    /// </summary>
    [Flags]
    public enum ADTypeFilter
    {
        Users = 0x1,
        Groups = 0x2,
        /// <summary>
        /// All equals 3, with both flags set.
        /// </summary>
        All = Groups | Users,
        BuiltInEntries = 0x4
    }
}
