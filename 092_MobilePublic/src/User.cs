/*
 * Describes a user passed between service and console: an identifier plus mail, name, directory
 * and server details.
 */
using System;
using System.Runtime.Serialization;

namespace Mobile.Public
{
    [DataContract]
	public class User
    {

        public User()
        {
        }

        /// <summary>
        /// Throws on a null or empty guid. The parameterless constructor, used by serializers,
        /// skips this check.
        /// </summary>
        public User(string guid)
        {
            if (string.IsNullOrEmpty(guid))
            {
                throw new Exception("GUID must not be null or empty.");
            }
            Guid = guid;
        }

        [DataMember]
        public string Guid { get; set; }
        [DataMember]
        public string EmailAddress { get; set; }
        [DataMember]
        public string LastName { get; set; }
        [DataMember]
        public string FirstName { get; set; }
        [DataMember]
        public string DisplayName { get; set; }
        /// <summary>
        /// These last three are optional, so messages without them still deserialize and leave them
        /// at their defaults.
        /// </summary>
        [DataMember(IsRequired=false)]
        public string DistinguishedName { get; set; }
        [DataMember(IsRequired=false)]
        public ServerTypes ServerType { get; set; }
        [DataMember(IsRequired=false)]
        public string ServerName { get; set; }
    }


}
