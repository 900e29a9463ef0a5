/*
 * Describes a named device profile: ID, name, description, last-modified time, organization, an
 * optional block of iOS settings, and a list of general configuration payloads that callers fill
 * after construction.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using Mobile.Public.Configurations;
using Mobile.Public;
using Mobile.Public.IOSSettings;


namespace Mobile.Public.Profiles
{
    public class GeneralDeviceProfile
    {
        public GeneralDeviceProfile()
        {
            // Starting with an empty list lets callers add payloads without first checking for
            // null.
            GeneralPayloads = new List<GeneralDeviceConfigInfo>();
        }

        [DataMember]
        public Int32 ID { get; set; }

        [DataMember]
        public String Name { get; set; }

        [DataMember]
        public String Description { get; set; }

        [DataMember]
        public DateTime LastModified { get; set; }

        [DataMember]
        public String Organization { get; set; }

        [DataMember]
        public Mobile.Public.IOSSettings.iOSSettings iOSSettings { get; set; }

		[DataMember]
        public List<GeneralDeviceConfigInfo> GeneralPayloads { get; set; }
    }
}
