/*
 * Keeps the list of directory servers and checks their credentials. It walks directory trees, and
 * builds, saves and runs LDAP filter queries, creating a fresh data-layer manager for each call
 * and sending most failures through FriendlyExceptionThrower. Running a saved query reads its
 * server id, finds that server in the stored list, runs the filter with its credentials, and turns
 * each returned account into a database user or device id. For console accounts it finds the
 * directory principal by searching one stored server, then every server, then the local machine,
 * and writes back corrected domain id, SID, name, type, display name and email. Group data is read
 * through each principal's underlying DirectoryEntry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.IO;
using System.Security.Principal;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using CyviVia.ManagementSuite.Data;
using System.Data;
using CyviVia.DirectoryService.Data;
using Interop.DRMANAPILib;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.Text;
using ConsoleUser = CyviVia.ManagementSuite.UserManagement.Common.Containers.ConsoleUser;

namespace CyviVia.DirectoryService.Business
{
	public class DirectoryManager : IDisposable
	{
		/// <summary>
		/// Tree entry built from a directory listing. ListSubNodes fills path, name, type and the
		/// user and machine flags, and childNodes holds further Node values when the listing
		/// recurses.
		/// </summary>
		public struct Node
		{
			public bool remove;
			
			public int id;
			public int directoryId;
			public string path;
			public string type;
			public string name;
			public ArrayList childNodes;
			public object tag;
			public bool isUser;
			public bool isMachine;

			/// <summary>
			/// Only keys of the form LDAP_&lt;name&gt;_TYPE_&lt;type&gt; are parsed, so
			/// "LDAP_Sales_TYPE_group" gives name "Sales" and type "group", and other keys leave
			/// every string empty. A key that starts with LDAP_ but has no _TYPE_ makes IndexOf
			/// return -1, and Substring then throws ArgumentOutOfRangeException.
			/// </summary>
			public Node(string key)
			{
				this.id = 0;
				this.directoryId = 0;
				this.path = "";
				this.name = "";
				this.type = "";
				this.childNodes = new ArrayList();
				remove = false;
				tag = null;
				isUser = false;
				isMachine = false;

				const string LDAP_TYPE = "_TYPE_";
				const string LDAP_ = "LDAP_";

				if (key.StartsWith(LDAP_))
				{
					string newKey = key.Remove(0, LDAP_.Length);
					int ndx = newKey.IndexOf(LDAP_TYPE);
					this.name = newKey.Substring(0, ndx);
					this.type = newKey.Substring(ndx + LDAP_TYPE.Length);
				}
			}

			/// <summary>
			/// Returns true if the node represents a user or computer, i.e. an individual being scoped
			/// </summary>
			public bool IsIndividualTarget
			{
				get { return isUser || isMachine; }
			}
		};

		/// <summary>
		/// One stored directory server as read from the database. The password field keeps the
		/// stored LDAP_PASSWORD value, and the methods here that build a PrincipalContext or
		/// DirectoryEntry pass it through DecryptPassword first.
		/// </summary>
		public struct LDAPServerInfo
		{
			public int id;
			public string LDAPServer;
			public string userName;
			public string password;

            public object tag;
		};

        /// <summary>
        /// Defines a list of types of nodes that can exist in LDAP
        /// </summary>
        public enum NodeType
        {
            /// <summary>
            /// If this defines a node that does not fit in any other category then its type is unknown
            /// </summary>
            Unknown = 0,
            /// <summary>
            /// A node that represents a computer
            /// </summary>
            Computer = 1,
            /// <summary>
            /// This node represents a group and may contain computers, users, or other groups as children
            /// </summary>
            Group = 2,
            /// <summary>
            /// This node represents a person
            /// </summary>
            User = 3,
            /// <summary>
            /// Nodes that represent an Organizational Unit or Site or country names etc are all containers.
            /// </summary>
            Container = 4,
        }

        private string _server = null;

		/// <summary>
		/// Returns a default struct with id 0 and every string and the tag null.
		/// </summary>
		public LDAPServerInfo CreateLDAPServerInfo()
		{
			LDAPServerInfo info = new LDAPServerInfo();
			return info;
		}

		public string LDAPServer
		{
			get { return _server; }
			set { _server = value; }
		}

		/// <summary>
		/// Uses the connection string of the current CyviViaDatabase instance.
		/// </summary>
		public ArrayList LoadLDAPServers()
		{
			return LoadLDAPServers(((Database)CyviViaDatabase.Get()).ConnectionString);
		}

		/// <summary>
		/// Reads every server row and returns LDAPServerInfo values ordered by URL. Null columns
		/// come back from Convert.ToString as empty strings, and all text is trimmed before
		/// comparing. A null table yields an empty list.
		/// </summary>
		public ArrayList LoadLDAPServers(string connectionString)
		{
			ArrayList list = new ArrayList();

			try
			{
				CyviVia.DirectoryService.Data.DirectoryManager dirManager = new CyviVia.DirectoryService.Data.DirectoryManager(connectionString);

				DataTable dt = dirManager.LoadLDAPServers();

				if ((dt != null) && (dt.Rows != null))
				{
					foreach (DataRow directory in dt.Rows)
					{
                        LDAPServerInfo info = new LDAPServerInfo();
						info.id = Convert.ToInt32(directory["APM_LDAP_SERVER_IDN"]);
						info.LDAPServer = Convert.ToString(directory["LDAP_SERVER_URL"]).Trim();
						info.userName = Convert.ToString(directory["LDAP_USERNAME"]).Trim();
						info.password = Convert.ToString(directory["LDAP_PASSWORD"]).Trim();

						// Find the alphabetical spot to put this server in
						int i = 0;
						bool inserted = false;
						foreach(LDAPServerInfo entry in list)
						{
							if(entry.LDAPServer.CompareTo(info.LDAPServer) > 0)
							{
								list.Insert(i, info);
								inserted = true;
								break;
							}
							++i;
						}

						if(!inserted)
						{
							list.Add(info);
						}
					}
				}
			}
			catch (Exception exc)
			{
				FriendlyExceptionThrower.Throw(exc);
			}

			return list;
		}

		public bool AddLDAPServer(string connectionString, string url, string userName, string password)
		{
			return AddLDAPServer(connectionString, url, userName, password, false);
		}

		public bool AddLDAPServer(string connectionString, string url, string userName, string password, bool rbaDirectory)
		{
			bool result = false;

			try
			{
				if(FindLDAPServer(connectionString, FormatADPath(url))
                   != 0)
					throw (new ApplicationException(BusinessResource.ResourceManager.GetString("Directory name already exists")));

				CyviVia.DirectoryService.Data.DirectoryManager dirManager = new CyviVia.DirectoryService.Data.DirectoryManager(connectionString);

				result = dirManager.AddLDAPServer(FormatADPath(url), userName, password);
			}
			catch (Exception exc)
			{
				FriendlyExceptionThrower.Throw(exc);
			}

			return result;
		}

		public bool UpdateLDAPServer(string connectionString, int directoryId, string url, string userName, string password, bool rbaDirectory)
		{
			bool result = false;

			try
			{
				CyviVia.DirectoryService.Data.DirectoryManager dirManager = new CyviVia.DirectoryService.Data.DirectoryManager(connectionString);

				result = dirManager.UpdateLDAPServer(directoryId, FormatADPath(url), userName, password);
			}
			catch (Exception exc)
			{
				FriendlyExceptionThrower.Throw(exc);
			}
			return result;
		}

		/// <summary>
		/// Forwards with the flag set to false.
		/// </summary>
		public bool UpdateLDAPServer(string connectionString, int directoryId, string url, string userName, string password)
		{
            return UpdateLDAPServer(connectionString, directoryId, url, userName, password, false);
		}

        public bool GetLDAPServer(string connectionString, int directoryId)
        {
            bool result = false;
            string url = null;

            try
            {
                CyviVia.DirectoryService.Data.DirectoryManager dirManager = new CyviVia.DirectoryService.Data.DirectoryManager(connectionString);

                result = dirManager.GetLDAPServer(directoryId, out url);

                if (result)
                {
                    LDAPServer = url;
                    const string ldap = "LDAP://";
                    string temp = url.ToUpper();
                    if (temp.StartsWith(ldap))
                    {
                        LDAPServer = url.Substring(ldap.Length);
                    }
                }
            }
            catch (Exception exc)
            {
                FriendlyExceptionThrower.Throw(exc);
            }
            return result;
        }

        /// <summary>
        /// The row is deleted first, using the id that FindLDAPServer returns (0 when the URL is
        /// not listed). Then the matching ActiveDirectory row and its groups and scopes are
        /// removed. If the delete is refused because queries are used by tasks, that exception
        /// propagates and the second step does not run.
        /// </summary>
        public void DeleteLDAPServer(string connectionString, string url)
		{
			DeleteLDAPServer(connectionString, FindLDAPServer(connectionString, url));
            RemoveRBALDAPServer(url);
		}

		public void DeleteLDAPServer(string connectionString, int directoryId)
		{
			try
			{
				CyviVia.DirectoryService.Data.DirectoryManager dirManager = new CyviVia.DirectoryService.Data.DirectoryManager(connectionString);
				dirManager.DeleteLDAPServer(directoryId);
			}
			catch(Exception ex)
			{
                // Pass these exceptions up to the client
                if (ex.GetType() == typeof(CantDeleteDirectoryQueriesUsedByTask))
                {
                    throw ex;
                }
                // GetType is compared exactly, so types derived from
                // CantDeleteDirectoryQueriesUsedByTask land here with every other failure.
                FriendlyExceptionThrower.Throw(ex);
            }
		}

		/// <summary>
		/// Tests a stored server by id. An empty URL or password gives false without any bind, the
		/// stored password is decrypted before binding, and unknown ids or any exception also give
		/// false.
		/// </summary>
		public bool ValidateConnection(int ldapserveridn)
		{
			try
			{
				var info = GetServerInfo(ldapserveridn);
				if (info != null)
				{
					var value = info.Value;
					if (string.IsNullOrEmpty(value.LDAPServer))
					{
						RollingLog.Log("{0} has an empty server string", value.LDAPServer);
						return false;
					}
					if (string.IsNullOrEmpty(value.password))
					{
						RollingLog.Log("{0} has an empty password", value.LDAPServer);
						return false;
					}

					string userName = value.userName;
					try
					{
						var netbios = GetDomainNetBIOSName(value.LDAPServer);
						if (!userName.Contains("\\") && !string.IsNullOrEmpty(netbios))
							userName = netbios + "\\" + userName;
					}
					catch (Exception ex)
					{
						RollingLog.Log("Failed to lookup net bios name for domain {0}: {1}", value.LDAPServer, ex.Message);
					}
					return ValidateConnection(value.LDAPServer, userName, new Interop.DRMANAPILib.drmanapiclassClass().DecryptPassword(value.password));
				}

			}
			catch (Exception ex)
			{
				RollingLog.Log("Validating AD connection failure: {0}", ex.Message);
			}


			return false;
		}
		
        /// <summary>
        /// True means the domain context was created and the FindByIdentity query for the caller's
        /// own SAM account name ran without an exception. The search result is not examined, so a
        /// null result still counts as success.
        /// </summary>
        public bool CheckAccess(string url, string userName, string password)
        {
            bool result = false;
            try
            {
                using (PrincipalContext ctx = new PrincipalContext(ContextType.Domain, url, userName, password))
                {
                    Principal.FindByIdentity(ctx, IdentityType.SamAccountName, userName);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                RollingLog.Log(ex.Message);

                RollingLog.Log("The user probably does not have query privileges in the domain.  Check the permissions for the user in Active Directory Users and Computers");
            }

            return result;
        }

        public bool ValidateConnection(string url, string userName, string password)
		{
			bool connected = false;

			try
			{
				CyviVia.DirectoryService.Data.DirectoryManager dirManager = new CyviVia.DirectoryService.Data.DirectoryManager();

				connected = dirManager.ValidateConnection(FormatADPath(url), userName, password);
			}
			catch (Exception ex)
			{
				RollingLog.Log("Validating AD connection failure: {0}", ex.Message);
			}

			return connected;
		}

        /// <summary>
        /// Applies the same checks as ValidateConnection(int) and returns the decrypted stored
        /// password. It returns null for an unknown id, an empty URL or password, or a failure
        /// during decryption.
        /// </summary>
        public string ValidatePWD(int ldapserveridn)
        {
            try
            {
                var info = GetServerInfo(ldapserveridn);
                if (info != null)
                {
                    var value = info.Value;
                    if (string.IsNullOrEmpty(value.LDAPServer))
                    {
                        RollingLog.Log("{0} has an empty server string", value.LDAPServer);
                        return null;
                    }
                    if (string.IsNullOrEmpty(value.password))
                    {
                        RollingLog.Log("{0} has an empty password", value.LDAPServer);
                        return null;
                    }

                    string userName = value.userName;
                    try
                    {
                        var netbios = GetDomainNetBIOSName(value.LDAPServer);
                        if (!userName.Contains("\\") && !string.IsNullOrEmpty(netbios))
                            userName = netbios + "\\" + userName;
                    }
                    catch (Exception ex)
                    {
                        RollingLog.Log("Failed to lookup net bios name for domain {0}: {1}", value.LDAPServer, ex.Message);
                    }

                    return new Interop.DRMANAPILib.drmanapiclassClass().DecryptPassword(value.password);
                }

            }
            catch (Exception ex)
            {
                RollingLog.Log("Validating AD connection failure: {0}", ex.Message);
            }

            return null;
        }

		public int FindLDAPServer(string connectionString, string url)
		{
			int id = 0;

			ArrayList list = LoadLDAPServers(connectionString);

			foreach(LDAPServerInfo info in list)
			{
				if (info.LDAPServer.ToLower().Equals(FormatADPath(url).ToLower()))
				{
					id = info.id;
					break;
				}
			}

			return id;
		}

		public static ArrayList ListSubNodes(LDAPServerInfo info)
		{
			return ListSubNodes(info, true);
		}

        /// <summary>
        /// Walks the directory below info.LDAPServer. The data layer returns a two-dimensional
        /// array with three rows (path, name, type) and one column per entry. With
        /// returnChildNodes, each entry's path becomes the root of a recursive call with the same
        /// credentials, so the default overload lists the whole subtree with one directory call per
        /// node.
        /// </summary>
        public static ArrayList ListSubNodes(LDAPServerInfo info, bool returnChildNodes)
        {
            ArrayList nodes = new ArrayList();

            try
            {
                CyviVia.DirectoryService.Data.DirectoryManager dirManager = new CyviVia.DirectoryService.Data.DirectoryManager();

                Array query = dirManager.ListSubNodes(info.LDAPServer, info.userName, info.password);

                if (query != null)
                {
                    // Length/3 is the column count; a 3x8 array gives 8 entries, and the first
                    // column with a null path ends the list early.
                    for (int i = 0; i < query.Length / 3; i++)
                    {
                        if (query.GetValue(0, i) == null)
                            break;

                        // The parameterless struct constructor leaves every field at its default,
                        // so childNodes stays null when children are not requested.
                        Node node = new Node();
                        node.path = query.GetValue(0, i).ToString();
                        node.name = query.GetValue(1, i).ToString();
                        node.type = query.GetValue(2, i).ToString();
                        node.isUser = dirManager.IsLdapUser(node.type);
                        node.isMachine = dirManager.IsLdapMachine(node.type);

                        LDAPServerInfo childInfo = new LDAPServerInfo();
                        childInfo.LDAPServer = query.GetValue(0, i).ToString();
                        childInfo.userName = info.userName;
                        childInfo.password = info.password;
                        if (returnChildNodes)
                        {
                            node.childNodes = ListSubNodes(childInfo);
                        }

                        nodes.Add(node);
                    }
                }
            }
            catch (Exception exc)
            {
                FriendlyExceptionThrower.Throw(exc);
            }

            return nodes;
        }

        /// <summary>
        /// Case-insensitive map from a class name. Any string not listed, including "unknown", maps
        /// to Computer, and a null string throws on ToLower.
        /// </summary>
        public static NodeType GetNodeTypeFromString(string nodeType)
        {
            switch (nodeType.ToLower())
            {
                case "computer":
                    return NodeType.Computer;
                case "group":
                    return NodeType.Group;
                case "user":
                    return NodeType.User;
                case "container":
                    return NodeType.Container;
                default:
                    return NodeType.Computer;
            }
        }

        /// <summary>
        /// Reads attribute names under queryRoot. The array has two rows and only row 0 is read, up
        /// to the first null cell. Repeats are dropped by ArrayList.Contains, which compares
        /// ordinally, so "cn" and "CN" are both kept.
        /// </summary>
        public static ArrayList ListAttributes(LDAPServerInfo info, string queryRoot)
		{
			ArrayList queryAttribs = new ArrayList();
			try
			{
                string attrib = "";
                object temp = null;
                CyviVia.DirectoryService.Data.DirectoryManager dirManager = new CyviVia.DirectoryService.Data.DirectoryManager();
                Array columnData = dirManager.ListAttributes(info.LDAPServer, info.userName, info.password, queryRoot);
                for(int i = 0; i < columnData.Length/2; i++)
                {
                    temp = columnData.GetValue(0, i);
                    if (temp == null)
                        break;
                    attrib = temp.ToString();
                    if (!queryAttribs.Contains(attrib))
                        queryAttribs.Add(attrib);
                }
			}
			catch (Exception exc)
			{
				FriendlyExceptionThrower.Throw(exc);
			}

			return queryAttribs;
		}

		/// <summary>
		/// The comparison list becomes filter text through BuildLDAPQuery before it is saved.
		/// </summary>
		public static void SaveQuery(string connectionString, int serverId, string name, string LDAPRoot, ArrayList comparisonItems)
		{
			string query = BuildLDAPQuery(comparisonItems);

			SaveQuery(connectionString, serverId, name, LDAPRoot, query);
		}

		/// <summary>
		/// On failure the data layer reports a resource key in exceptionName, and the localised
		/// text for that key becomes the exception message. A failed save with an empty key raises
		/// nothing.
		/// </summary>
		public static void SaveQuery(string connectionString, int serverId, string name, string LDAPRoot, string query)
		{
			try
			{
				string exceptionName = "";
                CyviVia.DirectoryService.Data.DirectoryManager dirManager = new CyviVia.DirectoryService.Data.DirectoryManager(connectionString);
                if (!dirManager.SaveQuery(connectionString, serverId, name, LDAPRoot, query, out exceptionName)
                    && !exceptionName.Equals(""))
                {
                    throw new Exception(BusinessResource.ResourceManager.GetString(exceptionName));
                }
			}
			catch(Exception ex)
			{
				FriendlyExceptionThrower.Throw(ex);
			}
		}

		/// <summary>
		/// Turns an ordered list of comparisons into one LDAP filter. The first item is taken bare.
		/// Each later item counts as OR when its text begins with "OR"; any other item is treated
		/// as AND and loses its first four characters. Operators group from left to right: a run of
		/// the same operator grows one (| ...) or (&amp; ...) list, and a change of operator wraps
		/// everything built so far. An empty list returns an empty string.
		/// </summary>
		public static string BuildLDAPQuery(ArrayList comparisonList)
		{
			string OR = "OR";
			string AND = "AND";
			string andOrQuery = "";
			string query = "";
			string tempQuery = "";
			bool OrUsed = false;
			int i = 0;
			foreach (string comp in comparisonList)
			{
				// The first time through just set it to base
				if (i == 0)
				{
					andOrQuery = String.Format("({0})", comp);			
					query = andOrQuery;			
				}
				else
				{
					// Example: ["cn=a", "OR cn=b", "OR cn=c"]. After the second item the query is
					// "(|(cn=a)(cn=b))". For the third, the final ")" is cut off and "(cn=c))"
					// appended, giving "(|(cn=a)(cn=b)(cn=c))".
					int startInt = comp.IndexOf(OR);
					if(startInt == 0)
					{
						// The text after "OR " is kept, so "OR cn=b" contributes "cn=b".
						andOrQuery = comp.Substring(startInt + (OR.Length + 1));

						if(OrUsed)
						{
							if(i != 1)
								query = query.Substring(0, query.Length - 1);		// Strip off the last char on if this is not the 2nd query
							
							// Mash in the two pieces of the query
							if(i == 1)
							{
								tempQuery = query;
								query = "(|"+ tempQuery;
							}

							query = query + "(" + andOrQuery + "))";			// If using an or, just stick it on there
						}
						else
						{
							// Reached for an OR right after the first item or after an AND, and it
							// wraps the whole previous query. For example, ["cn=a", "AND cn=b",
							// "OR cn=c"] yields "(|(&(cn=a)(cn=b))(cn=c))".
							query = String.Format("(|{0}({1}))", query, andOrQuery);				// First time through						
						}

						OrUsed = true;
					}
					else
					{
						// Drops "AND " (four characters), so "AND cn=b" contributes "cn=b".
						andOrQuery = comp.Substring(AND.Length + 1);

						if(!OrUsed)
						{
							// For the second item the list is opened, so ["cn=a", "AND cn=b"]
							// gives "(&(cn=a)(cn=b))". Later AND items first lose the closing ")"
							// so the new comparison lands inside: adding "AND cn=c" gives
							// "(&(cn=a)(cn=b)(cn=c))".
							if(i != 1)
								query = query.Substring(0, query.Length - 1);		// Strip off the last char on if this is not the 2nd query

							// Mash in the two pieces of the query
							if(i == 1)
							{
								tempQuery = query;
								query = "(&" + tempQuery;
							}

							query = query + "(" + andOrQuery + "))";			// If using an and, just stick it on there
						}
						else
						{
							// An AND after an OR wraps the current query: ["cn=a", "OR cn=b", "AND
							// cn=c"] yields "(&(|(cn=a)(cn=b))(cn=c))".
							query = String.Format("(&{0}({1}))", query, andOrQuery);				// First time through						
						}

						OrUsed = false;
					}
				} 
				++i;
			}

			return query;
		}

        /// <summary>
        /// The empty dictionary is replaced only when the data layer call succeeds.
        /// </summary>
        public static HybridDictionary GetQueries(string connectionString)
		{
			HybridDictionary list = new HybridDictionary();

			try
			{
                CyviVia.DirectoryService.Data.DirectoryManager dirManager = new CyviVia.DirectoryService.Data.DirectoryManager(connectionString);
                list = dirManager.GetQueries(connectionString);
			}
			catch(Exception ex)
			{
				FriendlyExceptionThrower.Throw(ex);
			}

			return list;
		}
		
		/// <summary>
		/// Returns the names of tasks that reference the query, or null when there are none, never
		/// an empty array. Data-layer exceptions are not caught here.
		/// </summary>
		internal static string[] GetTasksByQuery(string connectionString, int queryType, int queryId)
		{
            DataTable taskData = CyviVia.DirectoryService.Data.DirectoryManager.GetTasksByQuery(connectionString, queryType, queryId);

			if (taskData == null || taskData.Rows == null || taskData.Rows.Count == 0) {
				return null;
			}

			ArrayList taskNames = new ArrayList(taskData.Rows.Count);
			foreach (DataRow task in taskData.Rows) {
				taskNames.Add(Convert.ToString(task["TASK_NAME"]));
			}

            return (string[])taskNames.ToArray(typeof(string));

		}

		/// <summary>
		/// The dependency check runs before the delete, so a query still referenced by an LDAPQuery
		/// task is never removed. The exception carries the names of those tasks.
		/// </summary>
		public static void DeleteQuery(string connectionString, int queryId)
		{
            try
            {
                string[] dependentTasks = GetTasksByQuery(connectionString, (int)CyviVia.ManagementSuite.Database.TaskType.LDAPQuery, queryId);
                if (dependentTasks != null)
                {
                    throw new CantDeleteQueryUsedByTask(dependentTasks);
                }


                CyviVia.DirectoryService.Data.DirectoryManager dirManager = new CyviVia.DirectoryService.Data.DirectoryManager(connectionString);
                dirManager.DeleteQuery(connectionString, queryId);
            }
            catch (Exception ex)
            {
                FriendlyExceptionThrower.Throw(ex);
            }
        }

		/// <summary>
		/// The outs are copied from locals that start as empty strings and 0, so every out has a
		/// value. ResolveLDAPQuery treats a server id of 0 as a missing query.
		/// </summary>
		public static void GetQuery(string connectionString, int queryId, out int LDAPServerId, out string queryName, out string queryRootData, out string queryData)
		{
			string queryRootOut = "";
			string queryOut = "";
			string nameOut = "";
			int serverOut = 0;

			try
			{
				CyviVia.DirectoryService.Data.DirectoryManager dirManager = new CyviVia.DirectoryService.Data.DirectoryManager(connectionString);
                dirManager.GetQuery(connectionString, queryId, out serverOut, out nameOut, out queryRootOut, out queryOut);
			}
			catch(Exception ex)
			{
				FriendlyExceptionThrower.Throw(ex);
			}

			queryRootData = queryRootOut;
			queryData = queryOut;
			queryName = nameOut;
			LDAPServerId = serverOut;
		}

		/// <summary>
		/// Changes only the name and filter text; the server and root stay as saved.
		/// </summary>
		public static void ModifyQuery(string connectionString, int queryId, string queryName, string queryData)
		{
			try
			{
                CyviVia.DirectoryService.Data.DirectoryManager dirManager = new CyviVia.DirectoryService.Data.DirectoryManager(connectionString);
				dirManager.ModifyQuery(connectionString, queryId, queryName, queryData);
			}
			catch(Exception ex)
			{
				FriendlyExceptionThrower.Throw(ex);
			}
		}

		/// <summary>
		/// Runs the filter under the root with the given credentials and returns the raw
		/// two-dimensional result. ResolveLDAPQuery reads row 0 as the account name and row 1 as
		/// the object class, and exceptions propagate from here.
		/// </summary>
		internal static Array ResolveQuery(string LDAPQueryRoot, string LDAPQuery, string userName, string password)
		{
			CyviVia.DirectoryService.Data.DirectoryManager dirManager = new CyviVia.DirectoryService.Data.DirectoryManager();
			return dirManager.ShowQueryResults(LDAPQueryRoot, LDAPQuery, userName, password);
		}

		/// <summary>
		/// Collects row 0 of each result column as text, using Length/2 as the column count. Cells
		/// that are null or print as System.Reflection.Missing are filler and are skipped, so the
		/// list can be shorter than the column count.
		/// </summary>
		public static ArrayList ShowQueryResults(string LDAPQueryRoot, string LDAPQuery, string userName, string password)
		{
			ArrayList items = new ArrayList();
			try
			{
				Array userData = ResolveQuery(LDAPQueryRoot, LDAPQuery, userName, password);
				if(userData != null)
				{
					for(int i = 0; i < userData.Length/2; i++)
					{
						if(userData.GetValue(0, i) != null && "System.Reflection.Missing" != userData.GetValue(0,i).ToString())
							items.Add(userData.GetValue(0, i).ToString());
					}
				}
			}
			catch(Exception ex)
			{
				FriendlyExceptionThrower.Throw(ex);
			}

			return items;
		}

		/// <summary>
		/// Classifies a comma-separated objectClass list. Any of computer, ncpserver or ldapserver,
		/// in any case, makes it a DEVICE; everything else, including null, is a USER. For example
		/// "top,person,organizationalperson,user,computer" gives DEVICE and "top,person,user" gives
		/// USER.
		/// </summary>
		protected static LDAP_OBJECT_TYPE GetLdapObjectType(string objectType)
		{
			if (objectType == null)
				return LDAP_OBJECT_TYPE.USER;

			string objectNames = objectType;
			var names = objectNames.Split(new []{','});
			foreach(var name in names)
			{
				switch (name.ToLower())
				{
					case "computer":
					case "ncpserver":
					case "ldapserver":
						return LDAP_OBJECT_TYPE.MACHINE;
				}
			}

			return LDAP_OBJECT_TYPE.USER;
		}

		/// <summary>
		/// Turns a saved query into database ids. It reads the query, finds its server in the
		/// stored list, and runs the filter with that server's stored user name and password. Each
		/// usable result column is then looked up or added as a user record. The result is null
		/// when the query or its server is not found or the filter returns nothing; otherwise it
		/// holds one id per usable column in result order.
		/// </summary>
		internal static int[] ResolveLDAPQuery(string connectionString, int queryId)
		{
            USER_APM_DATA dbUser = default(USER_APM_DATA);
           
			int serverId = 0;
			string queryName  = "";
			string queryRoot = "";
			string query = "";
			GetQuery(connectionString, queryId, out serverId, out queryName, out queryRoot, out query);

			if (0 == serverId)
			{
				RollingLog.Log("Failed to find LDAP query " + queryId.ToString());
				return null;
			}

            DatabaseProvider dbProvider = new DatabaseProvider(connectionString);
            using (CyviViaDatabase db = dbProvider.Database)
            {
                DirectoryManager dirmgt = new DirectoryManager();
                ArrayList servers = dirmgt.LoadLDAPServers(connectionString);
                foreach (LDAPServerInfo server in servers)
                {
                    if (server.id == serverId)
                    {
                        Array userData = ResolveQuery(queryRoot, query, server.userName, server.password);
                        // An empty result returns null rather than an empty id array.
                        if (userData == null || userData.Length == 0)
                        {
                            return null;
                        }
                        // Two rows per column, so a 2x5 result gives a count of 5.
                        int count = userData.Length / 2;
                        ArrayList users = new ArrayList();
                        for (int i = 0; i < count; i++)
                        {
                            // Convert.ToString turns a null cell into an empty string, so such
                            // columns fail the length test and are skipped, as are Missing filler
                            // cells.
                            var obSAMAccountName = Convert.ToString(userData.GetValue(0, i));
                            var objectClass = Convert.ToString(userData.GetValue(1, i)).ToLower();
                            const string MISSING = "System.Reflection.Missing";
                            if (obSAMAccountName != null && obSAMAccountName != MISSING && obSAMAccountName.Length > 0 && objectClass != null)
                            {
                                var type = GetLdapObjectType(objectClass);

                                // An existing record keeps its id, and only a changed DEVICE/USER
                                // classification is written back.
                                if (APMAPI.ApmLdapObjectGetUser(db, obSAMAccountName, out dbUser))
                                {
                                    if (type != dbUser.objectType)
                                    {
                                        dbUser.objectType = type;
                                        APMAPI.UpdateLdapObject(db, dbUser);
                                    }
                                    users.Add(dbUser.user_dbid);
                                }
                                else
                                {
                                    // New accounts are added with the computed type, and their new
                                    // ids are collected.
                                    users.Add(APMAPI.ApmPolicyUsersAdd(db, obSAMAccountName, type));
                                }
                            }
                        }
                        return (int[])users.ToArray(typeof(int));
                    }
                }
            }
            // Reached only when no stored server has the query's id.
            RollingLog.Log("Failed to find the LDAP server for query " + queryName);
				
			return null;
		}

        internal static string FormatADPath(string url)
        {
            if (String.Compare(url, 0, "LDAP://", 0, "LDAP://".Length, true) != 0)
            {
                return "LDAP://" + url;
            }
            return url;
        }

        /// <summary>
        /// Reads ServicePath from the first row the query returns; with no rows the result is an
        /// empty string.
        /// </summary>
        public string GetRBALDAPServer()
        {
            string server = String.Empty;
            var db = CyviViaDatabase.Get();
            DataRow row = db.ExecuteRowP("SELECT ServicePath FROM ActiveDirectory");
            if (row != null)
            {
                server = row["ServicePath"].ToString();
            }
            return server;
        }

        /// <summary>
        /// Gets the ActiveDirectory row key for an exact ServicePath; the unboxing cast needs the
        /// query to return an integer.
        /// </summary>
        private int GetRBALDAPServerId(string url)
        {
            CyviViaDatabase db = CyviViaDatabase.Get();
            return (int)db.ExecuteScalarP("SELECT ActiveDirectory_Idn FROM ActiveDirectory WHERE ServicePath = ?", url);
        }

        private void RemoveDependentADScope(int scopeId)
        {
            CyviViaDatabase db = CyviViaDatabase.Get();
            db.ExecuteNonQueryP("DELETE FROM ActiveDirectoryScope WHERE Scope_Idn = ?", scopeId);
        }

        /// <summary>
        /// Deletes every scope tied to the group, one statement per scope.
        /// </summary>
        private void RemoveDependentADScopes(int groupId)
        {
            CyviViaDatabase db = CyviViaDatabase.Get();
            DataTable dt = db.ExecuteDataTableP("SELECT Scope_Idn FROM ActiveDirectoryScope WHERE ActiveDirectoryGroup_Idn = ?", groupId);
            foreach (DataRow row in dt.Rows)
            {
                RemoveDependentADScope(Convert.ToInt32(row["Scope_Idn"]));
            }
        }

        /// <summary>
        /// Scopes go first so that no scope row points at a group that has been removed; then
        /// ExecuteDelete removes the group by id.
        /// </summary>
        private void RemoveDependentADGroup(int groupId)
        {
            CyviViaDatabase db = CyviViaDatabase.Get();
            RemoveDependentADScopes(groupId);
            db.ExecuteDelete("ActiveDirectoryGroup", groupId);
        }

        /// <summary>
        /// Removes every group, together with its scopes, that belongs to the ActiveDirectory row
        /// for this URL.
        /// </summary>
        private void RemoveDependentADGroups(string url)
        {
            CyviViaDatabase db = CyviViaDatabase.Get();
            DataTable dt = db.ExecuteDataTableP("SELECT ActiveDirectoryGroup_Idn FROM ActiveDirectoryGroup WHERE ActiveDirectory_Idn = ?", GetRBALDAPServerId(url));
            foreach (DataRow row in dt.Rows)
            {
                RemoveDependentADGroup(Convert.ToInt32(row["ActiveDirectoryGroup_Idn"]));
            }
        }

        public void RemoveRBALDAPServer(string url)
        {
            if (url == null || url == string.Empty) return;
            CyviViaDatabase db = CyviViaDatabase.Get();

            RemoveDependentADGroups(FormatADPath(url));
            db.ExecuteNonQueryP("DELETE FROM ActiveDirectory WHERE ServicePath = ?", FormatADPath(url));
        }

        public static string StripSchemeName(string url)
        {
            string scheme = string.Empty;
            if(null != url)
            {
                string[] tmp = url.Split(new string[] { "://" }, StringSplitOptions.RemoveEmptyEntries);
                if (tmp.Length > 1) return tmp[1];
                scheme = url;
            }
            return scheme;
        }
        /// <summary>
        /// Checks the permission and right for the user id of the current database DAL session; any
        /// exception is logged and treated as no access.
        /// </summary>
        public static bool CheckRBARight(CannedPermissions permission, CannedRights right)
        {
            try
            {
                var db = CyviViaDatabase.Get();
                return LDConsoleUser.CheckUserPermission(((IDALLib.IDal)db.IDal).UserID, (int)permission, (int)right, false);
            }
            catch (Exception ex)
            {
                RollingLog.Log(ex.ToString());
            }
            return false;
        }

        /// <summary>
        /// True only when a ConsoleUser row holds this exact SID; lookup errors count as not found.
        /// </summary>
        public static bool IsConsoleUser(string SID)
        {
            var db = CyviViaDatabase.Get();
            try
            {
                //check for existing console user
                DataRow row = db.ExecuteRowP("SELECT * FROM ConsoleUser WHERE ObjectSid=?", SID);
                return null != row ? true : false;
            }
            catch (Exception ex)
            {
            }
            return false;

        }

        /// <summary>
        /// Creates the console account row and then resolves its directory principal. GetPrincipal
        /// is called for its side effects, which can correct the stored directory id and sync SID,
        /// name, type, display name and email. The result is false when Add returns no positive Idn
        /// or anything throws.
        /// </summary>
        public static bool AddConsoleUser(string username, string displayname, string objectSid, string objectClass, long groupType, int directoryIdn)
        {
            string sid = string.Empty;
            CyviViaDatabase db = CyviViaDatabase.Get();

            try
            {
                var nodeType = DirectoryManager.GetNodeTypeFromString(objectClass);
                ConsoleUserType userType = ConsoleUserType.NOTSET;
                if (nodeType == DirectoryManager.NodeType.Group)
                {
                    // The top bit of groupType picks the type: clear gives DLG and set gives SLG.
                    // So 2 gives DLG and -2147483646 (0x80000002) gives SLG; classes other than
                    // group stay NOTSET.
                    userType = ((groupType & 0x80000000) == 0 ? ConsoleUserType.DLG : ConsoleUserType.SLG);
                }

                var user = new CyviVia.ManagementSuite.UserManagement.Common.Containers.ConsoleUser
                {
                    Usertype = (int)userType,
                    Username = username,
                    Displayname = displayname,
                    Objectsid = objectSid,
                    ApmLdapServerIdn = directoryIdn
                };

                user = LDConsoleUser.Add(user);

                if (user.Idn <= 0)
                {
                    return false;
                }

                DirectoryManager directory = new DirectoryManager();
                var principal = directory.GetPrincipal(user);

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Brings a stored console account into line with a found principal. Changes are gathered
        /// and written in a single update at the end. The record is resolved by id, SID or user
        /// name and then reloaded, and nothing happens when it cannot be found.
        /// </summary>
        private void UpdateConsoleUser(ConsoleUser user, Principal p)
        {
            if (p == null || user == null) return;
            if (user.Idn <= 0)
                user = GetUser(user);

            if (user == null || user.Idn <= 0)
                return;

            bool modified = false;

            user = LDConsoleUser.Get(user);

            // A group found for a record of type 0 becomes SLG. A user principal sets the type to
            // Ldap whenever it is null or not 0.
            if(p is GroupPrincipal)
            {
                if(user.Usertype == 0)
                {
                    user.Usertype = (int)ConsoleUserType.SLG;
                    modified = true;
                }
            }
            if(p is UserPrincipal)
            {
                if (user.Usertype != 0 || user.Usertype == null)
                {
                    user.Usertype = (int)ConsoleUserType.Ldap;
                    modified = true;
                }
            }
            //does the principal sid exist in the db with a different idn
            var dbUserSid = LDConsoleUser.GetBySid(p.Sid.ToString());
            // Stops without saving when another record already holds this principal's SID, so both
            // records stay as they are.
            if (dbUserSid != null && dbUserSid.Idn != user.Idn)
            {
                //shouldn't get here 
                return;
            }

            // Only records with a ShortName are renamed. A case-insensitive mismatch with the SAM
            // account name rebuilds Username as ServerName\SAM.
            if (!string.IsNullOrEmpty(user.ShortName))
            {
                if (user.ShortName.ToUpper() != p.SamAccountName.ToUpper())
                {
                    RollingLog.Log("Renaming User " + user.Username + " to " + user.ServerName + "\\" + p.SamAccountName);
                    user.Username = user.ServerName + "\\" + p.SamAccountName;
                    modified = true;
                }
            }

            if (string.IsNullOrEmpty(user.Objectsid))
            {
                RollingLog.Log("Saving sid for " + user.Username);
                user.Objectsid = p.Sid.ToString();
                modified = true;
            }

            // The directory-id test reduces to "not null and not 0", so display names are synced
            // only for type-0 records tied to a stored server. DisplayName falls back to Name when
            // it is null.
            if (user.Usertype == 0 && user.ApmLdapServerIdn != null && (user.ApmLdapServerIdn != 0 || user.ApmLdapServerIdn == null))
            {
                if (user.Displayname != (p.DisplayName != null ? p.DisplayName : p.Name))
                {
                    user.Displayname = (p.DisplayName != null ? p.DisplayName : p.Name);
                    RollingLog.Log("Saving display name for " + user.Displayname);
                    modified = true;
                }
            }

            // A missing directory id is filled by probing every server for the SID, and 0 is
            // stored when none answers.
            if (user.ApmLdapServerIdn == null)
            {
                user.ApmLdapServerIdn = GetUserDomain(user.Objectsid, IdentityType.Sid);
                modified = true;
            }
            // Email follows the display-name rule: a type-0 record with a non-null, non-zero
            // directory id, and a user principal that has an address.
            if (user.Usertype == 0 && p is UserPrincipal && ((UserPrincipal)p).EmailAddress != null)
            {
                if (user.ApmLdapServerIdn != null && (user.ApmLdapServerIdn != 0 || user.ApmLdapServerIdn == null))
                {
                    if (user.Email != ((UserPrincipal)p).EmailAddress)
                    {
                        RollingLog.Log("Saving email for " + user.Username);
                        user.Email = ((UserPrincipal)p).EmailAddress;
                        modified = true;
                    }
                }
            }

            if (modified)
                LDConsoleUser.Update(user.Idn, user);
        }

        /// <summary>
        /// Loads the full server list and returns the entry with this id, or null when none
        /// matches.
        /// </summary>
        private LDAPServerInfo? GetServerInfo(int apmLdapServerIdn)
        {
            ArrayList list = LoadLDAPServers(((Database)CyviViaDatabase.Get()).ConnectionString);
            foreach (LDAPServerInfo entry in list)
            {
                if (entry.id == apmLdapServerIdn)
                    return entry;
            }
            return null;
        }

        private LDAPServerInfo? GetServerInfo(string serverName)
        {
            if(!serverName.StartsWith("LDAP://"))
            {
                serverName = "LDAP://" + serverName;
            }

            ArrayList list = LoadLDAPServers(((Database)CyviViaDatabase.Get()).ConnectionString);
            foreach (LDAPServerInfo entry in list)
            {
                if (entry.LDAPServer.ToUpper().Equals(serverName.ToUpper()))
                {
                    return entry;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the id of the first stored server, in URL order, whose context finds the
        /// identity. It returns 0 for an empty identity or no match. A server with no URL or
        /// password gets a null context; the lookup then throws, the error is logged, and the loop
        /// moves on.
        /// </summary>
        private int GetUserDomain(string identity, IdentityType type)
        {
            if (string.IsNullOrEmpty(identity))
                return 0;

            var servers = LoadLDAPServers(CyviViaDatabase.Get().ConnectionString);
            foreach (LDAPServerInfo entry in servers)
            {
                var context = GetContext(entry);
                try
                {
                    var item = Principal.FindByIdentity(context, type, identity);

                    if (item != null)
                    {
                        return entry.id;
                    }
                }
                catch (Exception ex)
                {
                    RollingLog.Log("Exception in GetUserDomain: " + ex.Message + Environment.NewLine + ex.StackTrace);
                }
                finally
                {
                    if (context != null)
                        context.Dispose();
                }

            }
            return 0;
        }

        /// <summary>
        /// Finds the stored record by Idn first, then SID, then user name, each used only when
        /// present; null when all three fail.
        /// </summary>
        private ConsoleUser GetUser(CyviVia.ManagementSuite.UserManagement.Common.Containers.ConsoleUser user)
        {
            if (user == null)
                return null;

            CyviVia.ManagementSuite.UserManagement.Common.Containers.ConsoleUser ret = null;

            if (user.Idn > 0)
                ret = LDConsoleUser.Get(user);

            if (ret != null)
                return ret;

            if (!string.IsNullOrEmpty(user.Objectsid))
                ret = LDConsoleUser.GetBySid(user.Objectsid);

            if (ret != null)
                return ret;

            if (!string.IsNullOrEmpty(user.Username))
                ret = LDConsoleUser.GetByUserName(user.Username);

            return ret;
        }

        /// <summary>
        /// Loads the browse helper assembly from the setup folder on every call and invokes its
        /// GetDomainNetBiosName(string) on a new instance by reflection. Load and invoke failures
        /// are not caught here; each caller catches them and keeps the unqualified user name.
        /// </summary>
        public string GetDomainNetBIOSName(string domainName)
        {
            var path = Path.Combine(DB.SetupPath, "CyviVia.DirectoryService.Browse.dll");
            Assembly assembly = Assembly.LoadFile(path);
            Type utility = assembly.GetType("CyviVia.DirectoryService.Browse.Utility");
            MethodInfo mi = utility.GetMethod("GetDomainNetBiosName",
                new Type[1] {
            typeof(string)
            });
            var util = Activator.CreateInstance(utility);

            return (string)mi.Invoke(util, new object[] { domainName });
        }

        private PrincipalContext GetContext(LDAPServerInfo? info)
        {
            if (info == null)
                return new PrincipalContext(ContextType.Machine, CyviViaDatabase.Get().CoreName);

            var value = info.Value;
            if (string.IsNullOrEmpty(value.LDAPServer))
            {
                RollingLog.Log("{0} has an empty server string", value.LDAPServer);
                return null;
            }
            if (string.IsNullOrEmpty(value.password))
            {
                RollingLog.Log("{0} has an empty password", value.LDAPServer);
                return null;
            }

            string server = value.LDAPServer.ToUpper();
            server = server.Replace("LDAP://", "");
            
            string userName = value.userName;
            try
            {
                var netbios = GetDomainNetBIOSName(value.LDAPServer);
                if (!userName.Contains("\\") && !string.IsNullOrEmpty(netbios))
                    userName = netbios + "\\" + userName;
            }
            catch (Exception ex)
            {
                RollingLog.Log("Failed to lookup net bios name for domain {0}: {1}", value.LDAPServer, ex.Message);
            }

            return new PrincipalContext(ContextType.Domain, server, userName, new Interop.DRMANAPILib.drmanapiclassClass().DecryptPassword(value.password));
        }

        /// <summary>
        /// A null info gives the local machine's WinNT computer entry. Otherwise the entry binds to
        /// the stored URL with the stored user name as is (no NetBIOS prefix) and the decrypted
        /// password; an empty URL or password returns null.
        /// </summary>
        private DirectoryEntry GetDirectoryEntry(LDAPServerInfo? info)
        {
            if (info == null)
                return new DirectoryEntry("WinNT://" + CyviViaDatabase.Get().CoreName + ",Computer");

            var value = info.Value;
            if (string.IsNullOrEmpty(value.LDAPServer))
            {
                RollingLog.Log("{0} has an empty server string", value.LDAPServer);
                return null;
            }
            if (string.IsNullOrEmpty(value.password))
            {
                RollingLog.Log("{0} has an empty password", value.LDAPServer);
                return null;
            }

            DirectoryEntry principal = new DirectoryEntry(value.LDAPServer, value.userName, new Interop.DRMANAPILib.drmanapiclassClass().DecryptPassword(value.password));

            return principal;
        }

        /// <summary>
        /// Tries each identity type in the given order, returns the first hit and reports which
        /// type matched. Lookup exceptions are swallowed so that one failing type does not stop the
        /// rest. A null or empty identity returns null at once.
        /// </summary>
        private Principal FindPrincipal(PrincipalContext context, string identity, out IdentityType? foundInType, params IdentityType[] types)
        {
            if (string.IsNullOrEmpty(identity))
            {
                foundInType = null;
                return null;
            }
            foreach(var type in types)
            {
                try
                {
                    Principal p = null;
                    if( (p = Principal.FindByIdentity(context, type, identity)) != null)
                    {
                        foundInType = type;
                        return p;
                    }
                }
                catch
                { }

                // For IdentityType.Name, a DOMAIN\name identity is tried again with only the part
                // after the first backslash, so "DOM\jsmith" is searched as "jsmith".
                if (type == IdentityType.Name && identity.Contains("\\"))
                {
                    try
                    {
                        Principal p = null;
                        int index = identity.IndexOf('\\');
                        var sam = identity.Substring(index + 1);
                        if ((p = Principal.FindByIdentity(context, type, sam)) != null)
                        {
                            foundInType = IdentityType.Name;
                            return p;
                        }
                    }
                    catch
                    { }
                }
            }

            RollingLog.LogDebug("identity " + identity + " was not found in context " + context.Name + ". The user may have been deleted or the directory could not be contacted!");
            foundInType = null;
            return null;
        }
        /// <summary>
        /// Same search, without reporting which type matched.
        /// </summary>
        private Principal FindPrincipal(PrincipalContext context, string identity, params IdentityType[] types)
        {
            IdentityType? foundInType;
            return FindPrincipal(context, identity, out foundInType, types);
        }

        /// <summary>
        /// Searches every stored server in URL order, then the local machine. apmServerIdn is the
        /// id of the matching server and stays 0 for a machine match or no match. Per-server
        /// exceptions are logged and the next server is tried.
        /// </summary>
        private Principal FindPrincipal(string identity, out int apmServerIdn, params IdentityType[] types)
        {
            apmServerIdn = 0;
            if (string.IsNullOrEmpty(identity))
                return null;

            var directories = LoadLDAPServers(CyviViaDatabase.Get().ConnectionString);

            foreach (LDAPServerInfo lds in directories)
            {
                try
                {
                    PrincipalContext context = GetContext(lds);
                    Principal p = null;

                    if ((p = FindPrincipal(context, identity, types)) != null)
                    {
                        apmServerIdn = lds.id;
                        return p;
                    }
                    context.Dispose();
                }
                catch (Exception ex)
                {
                    RollingLog.Log("Exception in FindPrincipal: " + ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }

            PrincipalContext machinectx = GetContext(null);

            Principal machinep = null;
            if ((machinep = FindPrincipal(machinectx, identity, types)) != null)
            {
                return machinep;
            }
            machinectx.Dispose();

            return null;
        }

        /// <summary>
        /// Finds the principal behind a console account in up to three stages and writes back any
        /// corrected directory id. An account with no directory id is searched on the local machine
        /// by SID, or by user name when it has no SID. An account with an id is searched only on
        /// that server. If neither finds it, every server and then the machine are searched. A
        /// found principal goes to UpdateConsoleUser; otherwise null is returned and the miss is
        /// logged.
        /// </summary>
        public Principal GetPrincipal(ConsoleUser user)
        {
            Principal retPrincipal = null;
            if(user.ApmLdapServerIdn == null || user.ApmLdapServerIdn == 0)
            {
                if (!string.IsNullOrEmpty(user.Objectsid))
                    retPrincipal = FindPrincipal(GetContext(null), user.Objectsid, IdentityType.Sid);
                else if (!string.IsNullOrEmpty(user.Username))
                    retPrincipal = FindPrincipal(GetContext(null), user.Username, IdentityType.SamAccountName, IdentityType.UserPrincipalName, IdentityType.Name);

                if (retPrincipal == null && user.Usertype == 0)
                {
                    // For type-0 accounts the probe order is SID, SAM account name, Name, then
                    // Name with the part after the first backslash. Storing the found id does not
                    // set retPrincipal, so the wide search below still runs.
                    int foundDomain = GetUserDomain(user.Objectsid, IdentityType.Sid);
                    if (foundDomain == 0)
                        foundDomain = GetUserDomain(user.Username, IdentityType.SamAccountName);
                    if (foundDomain == 0)
                        foundDomain = GetUserDomain(user.Username, IdentityType.Name);
                    if (foundDomain == 0 && user.Username.Contains("\\"))
                    {
                        int index = user.Username.IndexOf('\\');
                        var sam = user.Username.Substring(index + 1);
                        foundDomain = GetUserDomain(sam, IdentityType.Name);
                    }

                    if(foundDomain > 0)
                    {
                        var userToUpdate = user;
                        if (userToUpdate.Idn <= 0)
                            userToUpdate = GetUser(user);

                        if (userToUpdate != null && userToUpdate.Idn > 0)
                        {
                            RollingLog.LogDebug("Updating User: " + userToUpdate.Username + " has an incorrect domain id, it should be " + foundDomain);

                            userToUpdate.ApmLdapServerIdn = foundDomain;
                            LDConsoleUser.Update(userToUpdate.Idn, userToUpdate);
                            user = userToUpdate;
                        }
                    }
                }
            }
            else
            {
                // An unknown id gives null info, and GetContext then falls back to the local
                // machine.
                var info = GetServerInfo((int)user.ApmLdapServerIdn);
                if (!string.IsNullOrEmpty(user.Objectsid))
                    retPrincipal = FindPrincipal(GetContext(info), user.Objectsid, IdentityType.Sid);
                else if (!string.IsNullOrEmpty(user.Username))
                    retPrincipal = FindPrincipal(GetContext(info), user.Username, IdentityType.SamAccountName, IdentityType.UserPrincipalName, IdentityType.Name);
            }

            if (retPrincipal == null)
            {
                int foundDomain = 0;
                // SID is tried before user name, and an empty SID returns null at once.
                // foundDomain comes from whichever search succeeds, and a machine match leaves it
                // 0, which is then stored as the directory id.
                retPrincipal = FindPrincipal(user.Objectsid, out foundDomain, IdentityType.Sid);

                if (retPrincipal == null)
                {
                    retPrincipal = FindPrincipal(user.Username, out foundDomain, IdentityType.SamAccountName, IdentityType.UserPrincipalName, IdentityType.Name);
                }

                if(retPrincipal != null)
                {
                    var userToUpdate = user;
                    if (userToUpdate.Idn <= 0)
                        userToUpdate = GetUser(user);

                    if (userToUpdate != null && userToUpdate.Idn > 0)
                    {
                        RollingLog.LogDebug("Updating User: " + userToUpdate.Username + " has an incorrect domain id, it should be " + foundDomain);

                        userToUpdate.ApmLdapServerIdn = foundDomain;
                        LDConsoleUser.Update(userToUpdate.Idn, userToUpdate);
                        user = userToUpdate;
                    }
                }
            }

            if (retPrincipal == null)
            {
                RollingLog.Log("User " + user.Username + " was not found. The user may have been deleted or the directory could not be contacted!");
                return null;
            }
            UpdateConsoleUser(user, retPrincipal);


            return retPrincipal;
        }


        /// <summary>
        /// isLocal limits the search to the local machine. Otherwise stored servers are tried in
        /// URL order and the machine is never consulted. The result is null for an empty identity
        /// or no match.
        /// </summary>
        public Principal GetPrincipal(string identity, IdentityType type, bool isLocal)
        {
            if (string.IsNullOrEmpty(identity))
                return null;

            if (isLocal)
            {
                PrincipalContext context = GetContext(null);
                Principal p = FindPrincipal(context, identity, type);
                return p;
            }

            ArrayList list = LoadLDAPServers(((Database)CyviViaDatabase.Get()).ConnectionString);
            foreach (LDAPServerInfo lds in list)
            {
                try
                {
                    PrincipalContext context = GetContext(lds);
                    Principal p = null;

                    if ((p = FindPrincipal(context, identity, type)) != null)
                    {
                        return p;
                    }
                    context.Dispose();
                }
                catch (Exception ex)
                {
                    RollingLog.Log("Exception in GetPrincipal: " + ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }
            return null;
        }

        /// <summary>
        /// Searches only the server with this id, with one identity type and no backslash retry.
        /// Unknown ids and lookup exceptions give null.
        /// </summary>
        public Principal GetPrincipal(string identity, IdentityType type, int apmLdapServerIdn)
        {
            LDAPServerInfo? info = GetServerInfo(apmLdapServerIdn);
            if (info != null)
            {
                var ldapInfo = info.Value;

                PrincipalContext context = GetContext(ldapInfo);
                try
                {
                    Principal p = null;
                    if ((p = Principal.FindByIdentity(context, type, identity)) != null)
                        return p;
                }
                catch (Exception ex)
                {
                    RollingLog.Log("Exception in GetPrincipal: " + ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the SIDs found in the account's tokenGroups attribute, as text. The principal is
        /// looked up once and kept on the user object. Any failure is logged, and whatever was
        /// collected so far is returned.
        /// </summary>
        public List<string> GetGroupMembershipSids(ConsoleUser user)
        {
            var list = new List<string>();
            try
            {

                if (user.Principal == null)
                    user.Principal = GetPrincipal(user);
                if (user.Principal != null)
                {
                    var entry = (DirectoryEntry)user.Principal.GetUnderlyingObject();
                    // tokenGroups is computed by the directory, so it is present only after
                    // RefreshCache asks for it by name. Each value is a binary SID converted to
                    // its S-1-... text form.
                    entry.RefreshCache(new[] { "tokenGroups" });
                    if (entry.Properties["tokenGroups"].Count > 0)
                    {
                        foreach (var objItem in entry.Properties["tokenGroups"])
                        {
                            var sid = new SecurityIdentifier((byte[])(objItem), 0);
                            list.Add(sid.ToString());
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                RollingLog.Log("Error in GetGroupMembershipSids: {0}, {1}", ex.Message, ex.StackTrace);
            }


            return list;
        }

        /// <summary>
        /// Only accounts typed SLG or DLG are read; for others the list is empty. The principal is
        /// cached on the account, and exceptions are not caught here.
        /// </summary>
        public List<string> GetMemberSids(ConsoleUser group)
        {
            List<string> list = new List<string>();
            if (group.Usertype == (int)ConsoleUserType.SLG || group.Usertype == (int)ConsoleUserType.DLG)
            {
                if (group.Principal == null)
                    group.Principal = GetPrincipal(group);
                if (group.Principal != null)
                {
                    DirectoryEntry entity = (DirectoryEntry)group.Principal.GetUnderlyingObject();
                    // The ADSI Members method enumerates the group's direct members, and each
                    // member's objectSid bytes are converted to text.
                    object members = entity.Invoke("Members", null);
                    foreach (object member in (IEnumerable)members)
                    {
                        DirectoryEntry dirEntry = new DirectoryEntry(member);
                        SecurityIdentifier sid = new SecurityIdentifier((byte[])dirEntry.Properties["objectSid"].Value, 0);
                        list.Add(sid.ToString());
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Searches only the local machine by SAM account name and returns the SID text, or an
        /// empty string when the group is not found.
        /// </summary>
        public static string GetLocalMachineGroupSid(string groupName)
        {
            var principal = new DirectoryManager().GetPrincipal(groupName, IdentityType.SamAccountName, true);
            if(principal != null)
            {
                return principal.Sid.Value;
            }
            return "";
        }
        /// <summary>
        /// Lists a group's members as DOMAIN\name keys, with true for groups and false for other
        /// members. An id of 0, or an id with no stored server, reads the group from the local
        /// machine. Hashtable.Add throws when two members map to the same key.
        /// </summary>
        public Hashtable GetGroupMembers(string groupSid, int apmLdapServerIdn)
        {
            Hashtable list = new Hashtable();

            LDAPServerInfo? info = apmLdapServerIdn != 0 ? GetServerInfo(apmLdapServerIdn) : null;
            PrincipalContext machineCon = GetContext(info);

            if (machineCon != null)
            {
                Principal machineP = FindPrincipal(machineCon, groupSid, IdentityType.Sid);
                if (machineP != null)
                {
                    DirectoryEntry entity = (DirectoryEntry)machineP.GetUnderlyingObject();
                    List<DirectoryEntry> members = new List<DirectoryEntry>();
                    object oMembers = entity.Invoke("Members", null);
                    foreach (object member in (IEnumerable)oMembers)
                    {
                        members.Add(new DirectoryEntry(member));
                    }
                    int added = 0;
                    foreach (DirectoryEntry user in members)
                    {
                        SecurityIdentifier sid = new SecurityIdentifier((byte[])user.Properties["objectSid"].Value, 0);
                        int a;
                        Principal dirP = FindPrincipal(sid.ToString(), out a, IdentityType.Sid);
                        if (dirP != null)
                        {
                            // The key joins the name of the context that matched with the SAM
                            // account name. Each member SID is resolved across all servers and
                            // then the machine.
                            string fullName = dirP.Context.Name + "\\" + dirP.SamAccountName;
                            list.Add(fullName, dirP is GroupPrincipal);
                            ++added;
                        }
                        else if (user.Path.ToUpper().StartsWith("WINNT://"))
                        {
                            string[] parts = user.Path.Split('/');
                            if (parts.Length > 2)
                            {
                                list.Add(parts[parts.Length - 2] + "\\" + parts[parts.Length - 1], (string.Compare(user.SchemaClassName, "Group", true) == 0));
                                ++added;
                            }
                        }
                        // After 500 names a marker key "<added>:<total members>", such as
                        // "500:1240", is stored with a null value and the loop ends. The null
                        // value sets it apart from real entries.
                        if (added >= 500)
                        {
                            list.Add("" + added + ":" + members.Count, null);
                            break;
                        }
                    }
                    // The group principal and then the context are disposed once the members are
                    // read.
                    machineP.Dispose();
                }
                machineCon.Dispose();
            }

            return list;
        }

        /// <summary>
        /// When TCM.Business.dll is present in the setup folder, calls its static
        /// User.UserExists(string) by reflection. Without the file the result is false and a log
        /// line is written.
        /// </summary>
        public static bool SMCUserExists(string sid)
        {
            var path = Path.Combine(DB.SetupPath, "TCM.Business.dll");

            if(File.Exists(path))
            {
                Assembly assembly = Assembly.LoadFile(path);

                Type utility = assembly.GetType("TCM.Business.User");
                MethodInfo mi = utility.GetMethod("UserExists",
                    new Type[1] {
                        typeof(string)
                    });

               return (bool)mi.Invoke(null, new object[] { sid });




            }
            RollingLog.Log("SMC assemblies don't exist");
            return false;
        }

        /// <summary>
        /// Same loading pattern, calling the static User.AddSMCUser(sid, dn); false and a log line
        /// when the assembly file is absent.
        /// </summary>
        public static bool AddSMCUser(string sid, string dn)
        {
            var path = Path.Combine(DB.SetupPath, "TCM.Business.dll");

            if(File.Exists(path))
            {
                Assembly assembly = Assembly.LoadFile(path);
                Type utility = assembly.GetType("TCM.Business.User");
                MethodInfo mi = utility.GetMethod("AddSMCUser",
                    new Type[2] {
                        typeof(string),typeof(string)
                    });

                return (bool)mi.Invoke(null, new object[] { sid, dn });
            }
            RollingLog.Log("SMC assemblies don't exist");
            return false;
        }

        #region IDisposable Members

        /// <summary>
        /// The only instance state is the server string, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
		
	}
}
