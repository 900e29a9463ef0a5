/*
 * The content ids of one category, as a device package lists them.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LaunchPad.Common.Data_Contracts
{
    [DataContract]
    public class CategoryContents
    {
        [DataMember] public int CategoryID { get; set; }
        [DataMember] public List<int> ContentIDs { get; set; }
    }
}
