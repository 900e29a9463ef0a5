/*
 * One Wi-Fi access point filter entry: an SSID, empty by default, and a security string left null.
 */
using System;
using System.Runtime.Serialization;

namespace Mobile.Public.Configurations
{
    [DataContract]
    public class AccessPointFilter
    {
        public AccessPointFilter()
        {
            SSID = "";
        }

        [DataMember]
        public String SSID { get; set;}
        [DataMember]
        public String Security { get; set;}
    }
}
