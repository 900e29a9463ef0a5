/*
 * Holds a directory user's distinguished name and the distinguished names of their groups.
 */
using System.Collections.Generic;

namespace LaunchPad.Business.Dependencies
{
    /// <summary>
    ///     LDAP logged in user containing its distinguished name and groups.
    /// </summary>
    public class LDAPUser
    {
        public string DistinguishedName { get; set; }
        public List<string> Groups { get; set; }
    }
}
