/*
 * Implements IDSSearch for a server given only as a string, without opening any connection. It
 * keeps the server text and returns it as LdapUrl, and reports directory id 0. Every search,
 * abort, control check and ServerDNS read throws NotSupportedException.
 */
using System;
using System.DirectoryServices.Protocols;
namespace CyviVia.DirectoryService.Data {

	public class NTSearch : IDSSearch {

        string _server;

        NTSearch(string server) {
            _server = server;
        }

		#region static methods
		/// <summary>
		/// user and password are ignored and each call returns a new object; unlike DSSearch,
		/// nothing is cached.
		/// </summary>
		public static NTSearch MakeInstance(string server, string user, string password) {
            return new NTSearch(server);
		}
		#endregion

        public void AbortSearchRequest(System.IAsyncResult searchAsyncResult) {
            throw new NotSupportedException();
        }

        public System.IAsyncResult BeginSearchRequest(SearchRequest searchRequest) {
            // Returns null instead of throwing; passing that handle to EndSearchRequest throws
            // NotSupportedException.
            return null;
        }

        public int DirectoryIdn {
            get { return 0; }
        }

        public SearchResponse EndSearchRequest(System.IAsyncResult searchAsyncResult) {
            throw new NotSupportedException();
        }

        public bool IsSupportedServerControl(DirectoryControl control) {
            throw new NotSupportedException();
        }

        public bool IsSupportedServerControl(string controlOidString) {
            throw new NotSupportedException();
        }

        public string LdapUrl {
            get { return _server; }
        }

        public SearchResponse SendSearchRequest(SearchRequest searchRequest) {
            throw new NotSupportedException();
        }

        public SearchResultEntry SendSingleResultSearchRequest(SearchRequest searchRequest) {
            throw new NotSupportedException();
        }

        public string ServerDNS {
            get { throw new NotSupportedException(); }
        }
    }
}
