/*
 * A directory user or group a catalog is published to, by distinguished name; its name, which the
 * web console shows, is the value of the name's first part (cn=alice,ou=People,... gives alice).
 */
using System.Runtime.Serialization;

namespace LaunchPad.Common.DataContracts
{
    [DataContract]
    public class User
    {
        public User(string distinguishedName, UserType type)
        {
            DistinguishedName = distinguishedName;
            Name = (distinguishedName ?? "").Split(',')[0];
            Name = Name.Substring(Name.IndexOf('=') + 1);
            IsUserGroup = type == UserType.Group;
        }

        [DataMember] public string DistinguishedName { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public bool IsUserGroup { get; set; }
    }
}
