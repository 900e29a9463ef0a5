/*
 * Enumerates look-back windows for recent discovery, from one day to ninety days, as data-contract
 * members.
 */
using System.Runtime.Serialization;

namespace Mobile.Public
{
    [DataContract]
    public enum RecentlyDiscoveredInterval : int
    {
        /// <summary>
        /// Day is 0 and each later member counts up by one, so reordering changes the integer
        /// values.
        /// </summary>
        [EnumMember]
        Day,
        
        [EnumMember]
        Week,

        [EnumMember]
        TwoWeeks,

        [EnumMember]
        ThirtyDays,

        [EnumMember]
        SixtyDays,

        [EnumMember]
        NinetyDays
    }
}
