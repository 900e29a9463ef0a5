/*
 * What a device gets: the contents of the user's catalogs for its platform, their categories and
 * each category's content ids.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using LaunchPad.Common.Data_Contracts;

namespace LaunchPad.Common.DataContracts
{
    [DataContract]
    public class Package
    {
        [DataMember] public string Lang { get; set; }
        [DataMember] public List<Content> Contents { get; set; }
        [DataMember] public List<Category> Categories { get; set; }
        [DataMember] public List<CategoryContents> CategoryContents { get; set; }
    }
}
