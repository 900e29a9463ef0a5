/*
 * Describes a directory object (its domain server, distinguished name, name and entry type) plus
 * an optional email address, for data contract transfer.
 */
using System;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace Mobile.Public
{
    [DataContract]
    public class ADEntry
    {
        /// <summary>
        /// This form leaves every field null and skips the check made by the other constructor.
        /// </summary>
        public ADEntry()
        {
        }

        /// <summary>
        /// All four identifying values must be non-empty, or a plain Exception is thrown;
        /// EmailAddress is left for the caller to set afterwards.
        /// </summary>
        public ADEntry(
            string domainServer,
            string distinguishedName,
            string name,
            string entryType)
        {
            if (string.IsNullOrEmpty(domainServer) ||
                string.IsNullOrEmpty(distinguishedName) ||
                string.IsNullOrEmpty(name) ||
                string.IsNullOrEmpty(entryType))
            {
                throw new Exception("Domain server name, distinguished name, name and entry type must not be null or empty.");
            }

            this.DomainServer = domainServer;
            this.DistinguishedName = distinguishedName;
            this.Name = name;
            this.EntryType = entryType;
        }

        [DataMember]
        public string DomainServer { get; set; }

        [DataMember]
        public string DistinguishedName { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string EntryType { get; set; }

        [DataMember]
        public string EmailAddress { get; set; }
    }
}
