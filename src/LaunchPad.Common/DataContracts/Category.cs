/*
 * A library category with its two icons (normal and selected) as base64 text.
 */
using System.Runtime.Serialization;

namespace LaunchPad.Common.DataContracts
{
    [DataContract]
    public class Category
    {
        [DataMember] public int ID { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Icon { get; set; }
        [DataMember] public string SelectedIcon { get; set; }
    }
}
