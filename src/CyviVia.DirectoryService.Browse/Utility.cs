using System;
using System.DirectoryServices.Protocols;

namespace CyviVia.DirectoryService.Browse
{
    /// <summary>Directory helpers that 061 DirectoryManager calls by reflection.</summary>
    public class Utility
    {
        /// <summary>
        /// The NetBIOS name of a domain, as the directory keeps it: the nETBIOSName of the crossRef
        /// entry (under CN=Partitions of the configuration naming context the root entry names)
        /// whose nCName is the domain's naming context. The domain is an LDAP path
        /// (LDAP://server[/dn]; without a dn, the server's default naming context, else its first) or a DNS domain
        /// name (suite.test, asked of that name). Null when the directory holds none.
        /// </summary>
        public string GetDomainNetBiosName(string domainName)
        {
            string path = domainName ?? "";
            if (path.StartsWith("LDAP://", StringComparison.OrdinalIgnoreCase))
                path = path.Substring("LDAP://".Length);
            string[] parts = path.Split(new[] { '/' }, 2);
            string server = parts[0];
            string domainDn = parts.Length > 1 ? parts[1] : null;
            if (domainDn == null && domainName.IndexOf("://", StringComparison.Ordinal) < 0 && server.Contains("."))
                domainDn = "DC=" + server.Replace(".", ",DC=");

            using (LdapConnection connection = new LdapConnection(new LdapDirectoryIdentifier(server), null, AuthType.Anonymous))
            {
                connection.SessionOptions.ProtocolVersion = 3;
                SearchResultEntry root = First(connection.SendRequest(new SearchRequest("", "(objectClass=*)", SearchScope.Base,
                    "configurationNamingContext", "defaultNamingContext", "namingContexts")));
                string configuration = Text(root, "configurationNamingContext");
                if (string.IsNullOrEmpty(domainDn)) domainDn = Text(root, "defaultNamingContext") ?? Text(root, "namingContexts");
                if (string.IsNullOrEmpty(configuration) || string.IsNullOrEmpty(domainDn)) return null;

                SearchResultEntry crossRef = First(connection.SendRequest(new SearchRequest("CN=Partitions," + configuration,
                    "(&(objectClass=crossRef)(nCName=" + domainDn + ")(nETBIOSName=*))", SearchScope.OneLevel, "nETBIOSName")));
                return Text(crossRef, "nETBIOSName");
            }
        }

        private static SearchResultEntry First(DirectoryResponse response)
        {
            SearchResponse search = response as SearchResponse;
            return search != null && search.Entries.Count > 0 ? search.Entries[0] : null;
        }

        private static string Text(SearchResultEntry entry, string attribute)
        {
            DirectoryAttribute values = entry == null ? null : entry.Attributes[attribute];
            return values == null || values.Count == 0 ? null : (string)values.GetValues(typeof(string))[0];
        }
    }
}
