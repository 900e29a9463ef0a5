/*
 * Data contract for a stored policy: its Idn, name, rank, description, last-modified time, and a
 * set of configuration IDs carried as one XML string rather than as a list.
 */
using System;
using System.Runtime.Serialization;

namespace Mobile.Public
{
    [DataContract]
    public class Policy
    {
        [DataMember]
        public int Idn
        {
            get;
            set;
        }

        [DataMember]
        public string PolicyName
        {
            get;
            set;
        }

        [DataMember]
        public int PolicyRank
        {
            get;
            set;
        }

        [DataMember]
        public string ConfigIDsSetXml
        {
            get;
            set;
        }

        [DataMember]
        public string Description
        {
            get;
            set;
        }

        [DataMember]
        public DateTime LastModified
        {
            get;
            set;
        }
    }
}
