using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using CyviVia.DirectoryService.Data;

namespace CyviVia.DirectoryService.Browse
{
    /// <summary>A failure of the directory browse library (007 DirectoryManager catches it).</summary>
    public class DSBrowseException : Exception
    {
        public DSBrowseException(string message) : base(message) { }
        public DSBrowseException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Runs a saved LDAP query (a new-style one: its filter under its root) on the directory
    /// server it was saved for, through that server's stored connection.
    /// </summary>
    public class LdapSavedQueryExec
    {
        private readonly IDSSearch _search;
        private readonly LdapSavedQueryData _query;

        private LdapSavedQueryExec(IDSSearch search, LdapSavedQueryData query)
        {
            _search = search;
            _query = query;
        }

        /// <summary>The executor for a saved query on the directory server with this id.</summary>
        public static LdapSavedQueryExec NewFromLdapServerIdn(string connectionString, int ldapServerIdn, LdapSavedQueryData query)
        {
            if (query == null) throw new DSBrowseException("No saved query to run.");
            try
            {
                return new LdapSavedQueryExec(DSSearch.MakeInstance(connectionString, ldapServerIdn), query);
            }
            catch (DSDataException e)
            {
                throw new DSBrowseException(e.Message, e);
            }
        }

        /// <summary>
        /// The objects the query finds, one column each: row 0 the SAM account name, row 1 the
        /// object classes joined by commas (as 007's target mapping reads them).
        /// </summary>
        public Array ResolveQueryToDnAndClass()
        {
            var found = new List<string[]>();
            try
            {
                SearchRequest request = new SearchRequest(_query.RootDN ?? "", _query.QueryData, SearchScope.Subtree, "sAMAccountName", "objectClass");
                SearchResponse response = _search.SendSearchRequest(request);
                if (response != null)
                    foreach (SearchResultEntry entry in response.Entries)
                    {
                        DirectoryAttribute sam = entry.Attributes["sAMAccountName"];
                        DirectoryAttribute classes = entry.Attributes["objectClass"];
                        if (sam == null || sam.Count == 0) continue;
                        found.Add(new[] { (string)sam.GetValues(typeof(string))[0],
                            classes == null ? "" : string.Join(",", (string[])classes.GetValues(typeof(string))) });
                    }
            }
            catch (DirectoryException e)
            {
                throw new DSBrowseException(e.Message, e);
            }
            object[,] result = new object[2, found.Count];
            for (int i = 0; i < found.Count; i++)
            {
                result[0, i] = found[i][0];
                result[1, i] = found[i][1];
            }
            return result;
        }
    }
}
