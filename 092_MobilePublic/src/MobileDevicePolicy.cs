/*
 * A named, ranked policy with a description, a last-modified time, and the set of configuration
 * IDs it includes.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Runtime.Serialization;

namespace Mobile.Public
{
    [DataContract]
    public class MobileDevicePolicy
    {
        public MobileDevicePolicy()
        {
            // Starts as an empty set. Because the IDs are held as object, duplicates collapse only
            // when the elements' own equality treats them as equal.
            ConfigurationIDs = new HashSet<Object>();
        }
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int Rank { get; set; }

        [DataMember]
        public HashSet<Object> ConfigurationIDs { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public DateTime LastModified { get; set; }
    }
}
