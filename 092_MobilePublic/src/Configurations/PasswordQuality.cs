/*
 * Grades password strength with fixed integer values that callers store or exchange through data
 * contracts.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Mobile.Public.Configurations
{
    [DataContract]
    public enum PasswordQuality : int
    {
        /// <summary>
        /// Unspecified is 0, so a field that is never assigned holds this value.
        /// </summary>
        [EnumMember]
        Unspecified = 0,

        /// <summary>
        /// Each later quality sits a further 0x10000 above Something, from 0x10000 up to Complex at
        /// 0x60000.
        /// </summary>
        [EnumMember]
        Something = 0x10000,

        [EnumMember]
        Numeric = 0x20000,

        /// <summary>
        /// Contains alphabetic (or other symbol) characters.
        /// </summary>
        [EnumMember]
        Alphabetic = 0x40000,

        /// <summary>
        /// Contains at least a numeric and an alphabetic character (or other symbol)
        /// </summary>
        [EnumMember]
        AlphaNumberic = 0x50000,

        [EnumMember]
        Complex = 0x60000
    }
}
