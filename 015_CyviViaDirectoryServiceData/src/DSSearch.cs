/*
 * Opens and caches LDAP connections to directory servers and runs searches over them for IDSSearch
 * callers. MakeInstance checks a static map under a lock and builds a DSSearch only on the first
 * request for a key. A key is either a server string with explicit credentials, or a stored
 * directory id whose URL, account and encrypted password come from APMAPI. For a directory id, the
 * URL host and then every domain controller of the domain are tried in turn until one binds. After
 * that, every search, asynchronous call and control check goes through the single LdapConnection
 * the instance holds.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.DirectoryServices.Protocols;
using System.IO;
using System.Net;
using CyviVia.ManagementSuite.Database;
using System.Security.Authentication;

namespace CyviVia.DirectoryService.Data {
	/// <summary>
	/// DSSearch connects to a given directory service through LDAP.
	/// It supports synchronous and asynchronous search requests
	/// through the LDAP protocol.
	/// DSSearch objects are created lazily by MakeInstance() and cached,
	/// one per server and account or per directory id.  Later calls to MakeInstance()
	/// with the same key receive the cached DSSearch object.
	/// </summary>
	public class DSSearch : IDSSearch {
        /// <summary>
        /// Shared by both MakeInstance overloads and guarded by locking the map itself. Entries are
        /// only added, never replaced, so every caller with the same key gets the first instance
        /// built for it.
        /// </summary>
        private static Dictionary<string, DSSearch> _instanceMap = new Dictionary<string, DSSearch>();

        public string ServerDNS {
            get { return _serverDNS; }
        }
        public string LdapUrl {
            get { return _serverLdapUrl; }
        }

        private string _serverDNS       = string.Empty;
		private string _serverLdapUrl   = string.Empty;
        private LdapConnection _ldapConnection;
        /// <summary>
        /// Stays -1 for instances made from a server string; the directory-id constructor sets it
        /// to the id, which is always above zero.
        /// </summary>
        private int _directoryIdn = -1;
        private List<String> _serverDNSList;
        /// <summary>
        /// OIDs the server lists in supportedControl; IsSupportedServerControl fills this
        /// dictionary and also locks on it.
        /// </summary>
        private Dictionary<string, bool> _resolvedServerControls = new Dictionary<string, bool>(16);

        public int DirectoryIdn {
            get { return _directoryIdn; }
        }

		public static DSSearch MakeInstance(
            string server, 
            string user, 
            string password 
		) {
            // Construction, including the network bind, runs inside the lock, so callers of either
            // overload wait. If the constructor throws, nothing is stored and the next call tries
            // again.
            //Use the server and the caller's credentials as the key, so another account or password binds a connection of its own
            string key = server + "\0" + user + "\0" + password;
            lock (_instanceMap) {
                if (!_instanceMap.ContainsKey(key))
                {
                    _instanceMap[key] = new DSSearch(server, user, password);
                }
 
                return _instanceMap[key];
            }
		}

        public static DSSearch MakeInstance(string connectionString, int directoryIdn) {
            //Use the directory Id as the key into the dictionary
            string key = directoryIdn.ToString();
            lock (_instanceMap) {
                if (!_instanceMap.ContainsKey(key))
                {
                    _instanceMap[key] = new DSSearch(connectionString, directoryIdn);
                }

                return _instanceMap[key];
            }
        }

        private DSSearch(
            string server,
            string user,
            string password
		) {
			try {
                LdapDirectoryIdentifier ldapDirectoryIdentifier = new LdapDirectoryIdentifier(GetServerFromLdapUrl(server));

                NetworkCredential cred = new NetworkCredential(user, password);
                _ldapConnection = new LdapConnection(ldapDirectoryIdentifier, cred);
				// Binds at once, so bad credentials or an unreachable server surface here as a
				// DirectoryException and become a DSDataException.
				SetupSession();

				// keeping _serverLdapUrl with "LDAP://" because of
				// inconsistency w/ _serverDNS

				if (!server.StartsWith("LDAP://", StringComparison.InvariantCultureIgnoreCase))
				{
					_serverLdapUrl = "LDAP://"+server;
					_serverDNS = server;
				}
				else
				{
					_serverLdapUrl = server;
					_serverDNS = server.Substring("LDAP://".Length).Split('/')[0];
				}
				_directoryIdn = -1;
			}
			catch (DirectoryException e) {
                throw new DSDataException(Resource.DSSearchDirectoryExcpt, e);
			}
			catch (System.Runtime.InteropServices.COMException e) {
                RollingLog.Log("Exception while creating DSSearch object: {0}", e.Message);
				throw new DSDataException(Resource.DSSearchDirectoryExcpt, e);
			}
		}

        /// <summary>
        /// Returns the hosts to try, in order: first the host part of adsPath, then the name of
        /// each domain controller the domain reports. Each caught failure is only logged, and the
        /// list keeps the hosts gathered so far. That is always at least the URL host, so the
        /// caller has at least one host to attempt.
        /// </summary>
        private List<String> GetServer(string adsPath, string user, string password)
        {
            List<string> dcNames = new List<string>();

            string queryServerName = GetServerFromLdapUrl(adsPath);
            dcNames.Add(queryServerName); // default to the connection url

            try {
                DirectoryContext context = new DirectoryContext(
                    DirectoryContextType.Domain,
                    adsPath.StartsWith("LDAP://", StringComparison.InvariantCultureIgnoreCase) ? adsPath.Substring(7) : adsPath, // strip "LDAP://" out before passing it to Domain.GetDomain()
                    user,
                    password
                );
                Domain domain = Domain.GetDomain(context);
                foreach (DomainController controller in domain.DomainControllers) {
                    // The URL host may appear again here as a DC name; the caller stops at the
                    // first bind that works, so a repeat only costs another attempt after a
                    // failure.
                    dcNames.Add(controller.Name);
                }
            } catch (DirectoryException e) {
                RollingLog.Log(
                    "Directory exception while resolving domain controller for {0}, defaulting to '{1}': {2}",
                    adsPath,
                    queryServerName,
                    e.Message
                );
            } catch (IndexOutOfRangeException) {
                RollingLog.Log(
                    "Unable to find domain controller for {0}, defaulting to '{1}'",
                    adsPath,
                    queryServerName
                );
            } catch (AuthenticationException) {
                RollingLog.Log(
                    "Unable to login to '{0}' while resolving the domain",
                    adsPath
                );
            } catch (ActiveDirectoryObjectNotFoundException) {
                // when connecting to something that isn't a domain
                RollingLog.Log(
                    "Unable to enumerate domain for {0}",
                    adsPath
                );
            }

            return dcNames;
        }

        private String GetServerFromLdapUrl(string url) 
        {
            string serverName = string.Empty;

            if (url != null) {
                if (url.StartsWith("LDAP://", StringComparison.InvariantCultureIgnoreCase)) {
                    url = url.Substring("LDAP://".Length);
                }
                serverName = url.Split(new[] { '/' })[0];
            }

            return serverName;
        }

		private DSSearch(
			string connectionString,
			int directoryIdn
		) {
			if (directoryIdn <= 0) {
				throw new DSDataException(Resource.DSSearchNoDirectoryExcpt);
			}

			try {
                DirectoryManager director = new DirectoryManager(connectionString);
                Interop.DRMANAPILib.drmanapiclassClass drmanapi = new Interop.DRMANAPILib.drmanapiclassClass();
                APMAPI apmapi = new APMAPI(connectionString);
                LDAP_SERVER_DATA ldapServer = new LDAP_SERVER_DATA();
                // When no server record is found for the id, nothing inside this block runs. The
                // constructor then throws, so no instance is cached.
                if (apmapi.GetLdapServer(directoryIdn, out ldapServer)) {
                    // The decrypted password goes to GetServer for the domain lookup and into the
                    // credential below; it is not kept in a field.
                    string password = drmanapi.DecryptPassword(ldapServer.ldap_user_passwd);
                    _serverLdapUrl = ldapServer.urlData;
                    _serverDNSList = GetServer(ldapServer.urlData, ldapServer.ldap_user_name, password);

                    //try split to see if I am domain\username pattern
                    string[] split = ldapServer.ldap_user_name.Split(new char[] { '\\' });
                    NetworkCredential cred;
                    if (split.Length == 2) {
                        //I am domain\username pattern therefore construct credential in which
                        cred = new NetworkCredential(split[1], password, split[0]);
                    } else {
                        cred = new NetworkCredential(ldapServer.ldap_user_name, password);
                    }

                    // If there are multiple DCs involved, attempt to authenticate with each one until one works.
                    // (If it were a problem to authenicate w/ a given DC, then NonGC connections would fail more often.)
                    for (int index = 0; index < _serverDNSList.Count; index++) {
                        try {
                            LdapDirectoryIdentifier ldapDirectoryIdentifier = new LdapDirectoryIdentifier(_serverDNSList[index]);
                            _ldapConnection = new LdapConnection(ldapDirectoryIdentifier, cred);
                            // Set before binding, so while a host is failing this names that host
                            // until the next attempt overwrites it.
                            _serverDNS = _serverDNSList[index];
                            if (_ldapConnection != null) {
                                SetupSession();
                            } else {
                                RollingLog.Log("Unable to connect domain {0}", directoryIdn);
                            }
                            break;
                        } catch (DirectoryException e) {
                            RollingLog.Log("Unable to open ldap connection on {0}", _serverDNSList[index]);
                            if (_ldapConnection != null) {
                                _ldapConnection.Dispose();
                                _ldapConnection = null;
                            }
                            if (index + 1 == _serverDNSList.Count) {
                                throw new DSDataException(Resource.DSSearchDirectoryExcpt, e);
                            }
                        }
                    }
                } else {
                    throw new DSDataException(Resource.DSSearchNoDirectoryExcpt);
                }
			}
			catch (DirectoryException e) {
                throw new DSDataException(Resource.DSSearchDirectoryExcpt, e);
			}

            _directoryIdn = directoryIdn;
		}
            
        private void SetupSession() {
                // AutoBind and AutoReconnect let a long-lived cached connection bind and reconnect
                // on its own when a request finds it unbound or dropped.
                _ldapConnection.AutoBind = true;
                _ldapConnection.AuthType = AuthType.Negotiate;
                _ldapConnection.SessionOptions.AutoReconnect = true;
                _ldapConnection.SessionOptions.ProtocolVersion = 3;
                _ldapConnection.SessionOptions.ReferralChasing = ReferralChasingOptions.External;
                // The options are set before this call so the bind uses them. Bind throws a
                // DirectoryException subclass on failure, which both constructors catch.
                _ldapConnection.Bind();
        }

        #region implements IDSSearch
        public IAsyncResult BeginSearchRequest(SearchRequest searchRequest) {
            // Partial results are not delivered. The returned handle must go back to
            // EndSearchRequest or AbortSearchRequest on this same instance, since only this
            // connection issued it.
            IAsyncResult result = _ldapConnection.BeginSendRequest(searchRequest, PartialResultProcessing.NoPartialResultSupport, null, null);
            return result;
        }

        public SearchResponse EndSearchRequest(IAsyncResult searchAsyncResult) {
            // Waits for the search to finish; a response that is not a SearchResponse comes back
            // as null.
            return _ldapConnection.EndSendRequest(searchAsyncResult) as SearchResponse;
	    }

        public void AbortSearchRequest(IAsyncResult searchAsyncResult) {
		    if (searchAsyncResult != null && !searchAsyncResult.IsCompleted) {
                try {
                    _ldapConnection.Abort(searchAsyncResult);
                } catch (DirectoryException) {
                    //throws if the given result is completed, aborted, or was not sent
                }
		    }
        }

		public SearchResponse SendSearchRequest(SearchRequest searchRequest) {
            return _ldapConnection.SendRequest(searchRequest) as SearchResponse;
		}

        /// <summary>
        /// Sends the request synchronously and returns the first result entry, or null when the
        /// response holds none.
        /// </summary>
        public SearchResultEntry SendSingleResultSearchRequest(SearchRequest searchRequest) {
            SearchResultEntry firstFoundEntry = null;

            SearchResponse response = SendSearchRequest(searchRequest);
            foreach (Object entry in response.Entries) {
                firstFoundEntry = entry as SearchResultEntry;
                if (firstFoundEntry != null) {
                    break;
                }
                RollingLog.Log("DSSearch discarded SearchResultReference");
            }
        	
            return firstFoundEntry;
        }

        public bool IsSupportedServerControl(DirectoryControl control) {
            return IsSupportedServerControl(control.Type);
        }

        public bool IsSupportedServerControl(string controlOidString) {
            bool isSupportedServerControf;

            lock (_resolvedServerControls) {
                // The server is queried only while the cache is empty; once any OIDs are stored,
                // every later call answers from the cache alone.
                if (_resolvedServerControls.Count == 0) {
                    try {
                        // An empty base DN with base scope reads the server's root entry, and only
                        // the supportedControl attribute is requested.
                        SearchRequest searchRequest = new SearchRequest(
                            "",
                            string.Format("(supportedControl={0})", controlOidString),
                            System.DirectoryServices.Protocols.SearchScope.Base,
                            new string[] { "supportedControl" }
                        );
                        SearchResponse response = _ldapConnection.SendRequest((searchRequest)) as SearchResponse;

                        // at this point the server control was resolved
                        if (response.Entries.Count > 0) {
                            DirectoryAttribute attribute = response.Entries[0].Attributes["supportedControl"];
                            if (attribute != null) {
                                foreach (string controlString in attribute.GetValues(typeof(string))) {
                                    // Every OID the root entry lists is cached, not just the one
                                    // asked about.
                                    _resolvedServerControls[controlString] = true;
                                }
                            }
                        }
                    } catch (DirectoryException) {
                        // does not support search
                    }
                }

                // A failed or empty query leaves the cache empty, so the answer is false and the
                // next call queries again. The match is exact and case-sensitive.
                isSupportedServerControf = _resolvedServerControls.ContainsKey(controlOidString);
            }

            return isSupportedServerControf;
        }
		#endregion
	}
}
