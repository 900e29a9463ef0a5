/*
 * A catalog (a named set of library items published to directory users and groups); CatalogInfo
 * also carries the users and groups it is published to.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LaunchPad.Common.DataContracts
{
    [DataContract]
    public class Catalog
    {
        [DataMember] public int ID { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public List<Content> Contents { get; set; }
    }

    [DataContract]
    public class CatalogInfo : Catalog
    {
        [DataMember] public List<User> Users { get; set; }
    }
}
