/*
 * Marks a property with the resource keys for its localized name and description and the table
 * holding them. It may appear once per property and is inherited by overrides.
 */
using System;
using System.Runtime.Serialization;

namespace Mobile.Public.Configurations
{
    [DataContract]
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class GlobalizedPropertyAttribute : Attribute
    {
        public GlobalizedPropertyAttribute(string name)
        {
            Name = name;
        }

        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public string Table { get; set; }
    }
}
