/*
 * Two wrappers that carry lists of device profile IDs and of device profiles through
 * serialization.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Mobile.Public.Profiles
{
    [DataContract]
    public class GeneralDeviceProfileIDs
    {
        /// <summary>
        /// Each constructor starts with an empty list, so callers can add items without checking
        /// for null.
        /// </summary>
        public GeneralDeviceProfileIDs()
        {
            ProfileIDs = new List<int>();
        }
        [DataMember]
        public List<int> ProfileIDs { get; set; }
    }

    [DataContract]
    public class GeneralDeviceProfiles
    {
        public GeneralDeviceProfiles()
        {
            ProfileList = new List<GeneralDeviceProfile>();
        }
        [DataMember]
        public List<GeneralDeviceProfile> ProfileList { get; set; }
    }
}
