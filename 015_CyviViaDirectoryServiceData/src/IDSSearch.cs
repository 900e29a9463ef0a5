/*
 * Defines what one directory's search endpoint must offer: its directory id, LDAP URL and server
 * DNS name, tests for supported server controls by object or OID string, and synchronous,
 * single-entry, asynchronous begin/end and abort forms of sending a search request.
 */
using System;
using System.DirectoryServices.Protocols;

namespace CyviVia.DirectoryService.Data
{
    /// <summary>
    /// A search target that services LDAP search requests for one directory.
    /// </summary>
    public interface IDSSearch
    {
        int DirectoryIdn { get; }

        string LdapUrl { get; }

        string ServerDNS { get; }

        bool IsSupportedServerControl(DirectoryControl control);

        bool IsSupportedServerControl(string controlOidString);

        SearchResponse SendSearchRequest(SearchRequest searchRequest);

        SearchResultEntry SendSingleResultSearchRequest(SearchRequest searchRequest);

        IAsyncResult BeginSearchRequest(SearchRequest searchRequest);

        SearchResponse EndSearchRequest(IAsyncResult searchAsyncResult);

        void AbortSearchRequest(IAsyncResult searchAsyncResult);
    }
}
