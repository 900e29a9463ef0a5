/*
 * Names server kinds, numbered 0 for Unknown through 5 for BES; data contracts serialize member
 * names, so renaming breaks exchanged data.
 */
using System.Runtime.Serialization;

namespace Mobile.Public
{
    [DataContract]
    public enum ServerTypes : int
    {
        [EnumMember]
        Unknown,

        [EnumMember]
        Exchange,

        [EnumMember]
        Exchange2007,

        [EnumMember]
        Exchange2010,

        [EnumMember]
        MDM,

        [EnumMember]
        BES,

        [EnumMember]
        Traveler
    }
}
