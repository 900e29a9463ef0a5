/*
 * The shapes the web console reads and sends: the library tree (categories with their contents in
 * three group buckets), a catalog's contents as listed in its detail view, and a content with
 * every category ticked where it is linked.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LaunchPad.Common.DataContracts
{
    [DataContract]
    public class CategoryWithContents
    {
        [DataMember] public int ID { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public List<ContentsByType> ContentsByType { get; set; }
    }

    [DataContract]
    public class ContentsByType
    {
        [DataMember] public GroupType GroupType { get; set; }
        [DataMember] public List<Content> Contents { get; set; }
    }

    [DataContract]
    public class ContentInDetailView
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public string Type { get; set; }
        [DataMember] public string CategoryName { get; set; }
    }

    [DataContract]
    public class ContentWithCategoryList
    {
        [DataMember] public Content content { get; set; }
        [DataMember] public List<CategoryForBinding> categoryForBinding { get; set; }
    }

    [DataContract]
    public class CategoryForBinding
    {
        [DataMember] public int ID { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public bool IsChecked { get; set; }
    }
}
