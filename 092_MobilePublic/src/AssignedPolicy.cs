/*
 * Pairs a directory entry with the Policy assigned to it, plus the integer MobilityADEntryDataID,
 * for data contract transfer.
 */
using System.Runtime.Serialization;

namespace Mobile.Public
{
    [DataContract]
    public class AssignedPolicy
    {
        [DataMember]
        public ADEntry ADUserInfo
        {
            get;
            set;
        }

        [DataMember]
        public Policy PolicyInfo
        {
            get;
            set;
        }

        [DataMember]
        public int MobilityADEntryDataID
        {
            get;
            set;
        }
    }
}
