/*
 * Wraps the directory data layer with list, lookup and save operations for directory servers and
 * saved queries, and turns query results into numeric delivery targets. Each public method creates
 * its own data-layer object from the connection string it is given. The only state kept between
 * calls is the server, user and password that GetLDAPServer stores in the instance properties.
 * Most failures are passed to FriendlyExceptionThrower.Throw. Deletions first ask the task
 * component whether a query is still referenced, and refuse if it is. Resolution reads a saved
 * query, runs it through either the saved-query executor or the older ResolveQuery path, and maps
 * each returned account name to a database id, adding missing users or machines as it goes.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	using System;
	using System.Data;
	using System.IO;
	using System.Collections;
	using System.Web;
	using System.Web.Services;
	using System.Web.Services.Protocols;
	using System.Collections.Specialized;
	using CyviVia.ManagementSuite.SoftwareDistribution.Data;
	using CyviVia.ManagementSuite.TaskHandler;
	using CyviVia.ManagementSuite.APM.Interfaces;

	/// <summary>
	/// This class is use to manage directory in CyviVia.
	/// </summary>
	public class DirectoryManager
	{
		#region protected data members
		/// <summary>
		/// Backing fields for the LDAPServer, Username and Password properties. GetLDAPServer is
		/// the only method here that fills them from the database, so they hold whichever server
		/// was loaded last.
		/// </summary>
		private string _server;
		private string _user;
		private string _password;
		#endregion

		#region properties
		/// <summary>
		/// Returns a zeroed struct with id 0 and every string and tag null. This is the same shape
		/// GetLDAPServerInfo returns when nothing matches.
		/// </summary>
		public LDAPServerInfo CreateLDAPServerInfo()
		{
			return new LDAPServerInfo();
		}

		/// <summary>
		/// Sets the the server name to a LDAP server.
		/// </summary>
		public string LDAPServer 
		{
			get { return _server;}
			set {_server = value;}
		}

		/// <summary>
		/// Sets the user name to use to connecto to a LDAP serer.
		/// </summary>
		public string Username 
		{
			get { return _user;}
			set {_user = value;}
		}

		/// <summary>
		/// Sets the password to use to connect to a LDAP server.
		/// </summary>
		public string Password 
		{
			get { return _password;}
			set {_password = value;}
		}
		#endregion

		#region Remote Directories
		/// <summary>
		/// This structure is used to store information for a node using the Searching and
		/// Resolution provider (ADSI).  The defined fields list the common properties a node may have.
		/// </summary>
		public struct Node
		{
			#region Node Data Members
			/// <summary>
			/// Node is a value type, so a Node read back out of an ArrayList is an unboxed copy.
			/// Changing its fields has no effect on the stored entry until the copy is put back
			/// into the list.
			/// </summary>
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
			#endregion

			#region Construction
			/// <summary>
			/// Parses a key of the form LDAP_ name _TYPE_ type. Example: 'LDAP_MACHINE1_TYPE_user'
			/// loses its 5-character 'LDAP_' prefix to give 'MACHINE1_TYPE_user'; '_TYPE_' is found
			/// at index 8, so name becomes 'MACHINE1' and type 'user'. A key without the prefix
			/// leaves name and type empty. Every field is assigned first because a struct
			/// constructor must set all fields before it returns.
			/// </summary>
			public Node(string key)
			{
				this.id = 0;
				this.directoryId = 0;
				this.path = "";
				this.name = "";
				this.type = "";
				this.childNodes = new ArrayList();
				this.remove = false;
				this.tag = null;
				this.isUser = false;
				this.isMachine = false;

				// the key is something like "LDAP_MACHINE1_TYPE_user"
				string TYPE = "_TYPE_";
				string LDAP_ = "LDAP_";
				if( key.StartsWith( LDAP_ ) )
				{
					// strip off the label to get machine_type
					string machineAndType = key.Remove( 0, LDAP_.Length );

					// find the type in the string
					int index = machineAndType.IndexOf( TYPE );

					// the node name is the first part of the string
					this.name = machineAndType.Substring( 0, index );

					// the object type is the last part
					this.type = machineAndType.Substring( index + TYPE.Length );
				}
			}
			#endregion

			/// <summary>
			/// True when the node was flagged as a user or a machine. Containers and groups with
			/// neither flag give false.
			/// </summary>
			public bool IsIndividualTarget
			{
				get {return this.isUser || this.isMachine;}
			}
		}

		/// <summary>
		/// This structure represents the information for the LDAP server.
		/// </summary>
		public struct LDAPServerInfo
		{
			#region LDAP Server Data Members
			public int id;
			public string LDAPServer;
			public string userName;
			public string password;
			public object tag;
			#endregion
		}

		/// <summary>
		/// This enumerator is used by display logic for the different types of nodes.
		/// </summary>
		public enum NodeType
		{
			/// <summary>
			/// Values used by display code. GetNodeTypeFromString never returns Unknown.
			/// </summary>
			Unknown		= 0,
			Computer	= 1,
			Group		= 2,
			User		= 3,
			Container	= 4
		}

		/// <summary>
		/// This method is used to convert a string for the node type in the data to the 
		/// NodeType enumerator.
		/// </summary>
		/// <param name="nodeType"></param>
		/// <returns></returns>
		public static NodeType GetNodeTypeFromString( string nodeType )
		{
			// Matching is case-insensitive through ToLower, so 'User' and 'USER' both map to User.
			// Any unmatched string, including 'unknown', falls through to Computer.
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
					return NodeType.Computer;				// default to computer icon
			}
		}

		/// <summary>
		/// This method is used to load the directory servers from the main CyviVia database.
		/// "connectionString" must be in the form of SQLOLEDB:DatabaseServer:DatabaseName:DatabaseUser:DatabasePassword.
		/// </summary>
		/// <param name="connectionString">The connection to use to load the directories from.</param>
		/// <returns></returns>
		public ArrayList LoadLDAPServers(string connectionString)
		{
			//create a list of current directory servers
			ArrayList list = new ArrayList();

			// Each row becomes an LDAPServerInfo with its URL, user name and password trimmed.
			// Rows are placed into the list by insertion, so the result comes out sorted by URL.
			try
			{
				//	instantiate the data layer
				CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager dm = new CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager(connectionString);

				//load directory servers from the database
				DataTable dt = dm.LoadLDAPServers();
				if (dt != null && dt.Rows != null)
				{
					foreach (DataRow row in dt.Rows)
					{
						//add a well formed object to our list
						LDAPServerInfo info = new LDAPServerInfo();

						// Convert.ToString turns a DBNull column into an empty string, so the Trim
						// calls here never see null. Convert.ToInt32 throws on a DBNull id.
						info.id = Convert.ToInt32(row["APM_LDAP_SERVER_IDN"]);
						info.LDAPServer = Convert.ToString(row["LDAP_SERVER_URL"]).Trim();
						info.userName = Convert.ToString(row["LDAP_USERNAME"]).Trim();
						info.password = Convert.ToString(row["LDAP_PASSWORD"]).Trim();

						//insert this directory server info into the list	
						//sort the list by name, ascending
						int insertIndex = 0;
						// This is an insertion sort: walk the sorted list and insert before the
						// first entry whose URL compares greater. Example: with [a, c] and a new
						// b, a compares lower so insertIndex becomes 1, then c compares greater
						// and b goes in at 1, giving [a, b, c]. Equal URLs never compare greater,
						// so a duplicate lands after the existing ones. A URL greater than all
						// others falls through to Add.
						bool bInserted = false;
						foreach(LDAPServerInfo tmp in list)
						{
							// String.CompareTo is culture-sensitive, so the order follows the
							// current culture rather than ordinal character codes.
							if(tmp.LDAPServer.CompareTo(info.LDAPServer) > 0)
							{
								list.Insert(insertIndex, info);
								bInserted = true;
								break;
							}
							insertIndex++;
						}
						if(!bInserted)
						{
							list.Add(info);
						}
					}
				}
			}
			catch (Exception e)
			{
				FriendlyExceptionThrower.Throw(e);
			}

			return list;
		}

		/// <summary>
		/// Reloads and sorts every server from the database on each call, then returns the first
		/// one with the given id. With no match it returns a struct with id 0 and null strings,
		/// which ResolveLDAPQuery treats as not found.
		/// </summary>
		public LDAPServerInfo GetLDAPServerInfo(string connectionString, int ldapServerIdn)
		{
			ArrayList list = LoadLDAPServers(connectionString);

			if (null != list)
			{
			    foreach(LDAPServerInfo info in list)
			    {
				    if (info.id == ldapServerIdn)
				    {
					    return info;
				    }
			    }
			}

			LDAPServerInfo empty;
			empty.id = 0;
			empty.LDAPServer = null;
			empty.userName = null;
			empty.password = null;
			empty.tag = null;

			return empty;
		}

		/// <summary>
		/// This method is used to add a directory server to the CyviVia directory servers.
		/// "connectionString" must be in the form of SQLOLEDB:DatabaseServer:DatabaseName:DatabaseUser:DatabasePassword.
		/// </summary>
		/// <param name="connectionString">The connection to use to add the directory to.</param>
		/// <param name="url">url for the LDAP server.</param>
		/// <param name="userName">user name to use for authentication.</param>
		/// <param name="password">password to use for authentication.</param>
		/// <returns></returns>
		public bool AddLDAPServer(string connectionString, string url, string userName, string password)
		{
			// Stays false unless the data layer reports a successful insert.
			bool rc = false;
			try
			{
				//First check to see if the directory already exists in db
				int id = FindLDAPServer(connectionString, url);
				if(id != 0)
				{
					throw new System.ApplicationException(L10n.GetString(true, "Directory name already exists"));
				}
				//instantiate the data layer
				CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager dm = new CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager(connectionString);
				rc = dm.AddLDAPServer(url, userName, password);
			}
			catch (Exception e)
			{
				FriendlyExceptionThrower.Throw(e);
			}
			return rc;
		}

		/// <summary>
		/// This method is used to update information for an existing directory server to the CyviVia directory servers.
		/// "connectionString" must be in the form of SQLOLEDB:DatabaseServer:DatabaseName:DatabaseUser:DatabasePassword.
		/// </summary>
		/// <param name="connectionString">The connection to use to add the directory to.</param>
		/// <param name="directoryId">id of the directory server in the APM_LDAP_SERVERTABLE</param>
		/// <param name="url">url for the LDAP server.</param>
		/// <param name="userName">user name to use for authentication.</param>
		/// <param name="password">password to use for authentication.</param>
		/// <returns></returns>
		public bool UpdateLDAPServer(string connectionString, int directoryId, string url, string userName, string password)
		{
			bool rc = false;
			try
			{
				//instantiate the data layer
				CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager dm = new CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager(connectionString);
				// The row is chosen by directoryId, and the result is the data layer's success
				// flag.
				rc = dm.UpdateLDAPServer(directoryId, url, userName, password);
			}
			catch (Exception e)
			{
				FriendlyExceptionThrower.Throw(e);
			}
			return rc;
		}

		/// <summary>
		/// This method is used to get the information for an existing directory server in the CyviVia directory servers.
		/// "connectionString" must be in the form of SQLOLEDB:DatabaseServer:DatabaseName:DatabaseUser:DatabasePassword.
		/// </summary>
		/// <param name="connectionString">The connection to use to get the directory.</param>
		/// <param name="directoryId">id of the directory server in the APM_LDAP_SERVERTABLE</param>
		/// <returns></returns>
		public bool GetLDAPServer(string connectionString, int directoryId)
		{
			// Returns true only when the data layer finds the row. On false, the instance
			// properties keep their earlier values.
			bool rc = false;
			try
			{
				string url;
				string userName;
				string password;
				//instantiate the data layer
				CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager dm = new CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager(connectionString);
				if (dm.GetLDAPServer(directoryId, out url, out userName, out password))
				{
					LDAPServer = url;
					Username = userName;
					Password = password;

					string PREFIX = "LDAP://";
					string tempUrl = url.ToUpper();
					if (tempUrl.StartsWith(PREFIX))
					{
						LDAPServer = url.Substring(PREFIX.Length);
					}
					rc = true;
				}
			}
			catch (Exception e)
			{
				FriendlyExceptionThrower.Throw(e);
			}
			return rc;
		}

		/// <summary>
		/// This methid is used to delete a directory server row from the provided data source.
		/// A directory server whose queries are used by a task cannot be deleted.
		/// </summary>
		/// <param name="connectionString">The connection to use to load the directories from.</param>
		/// <param name="directoryId">ID of the directory to delete.</param>
		/// <returns></returns>
		public void DeleteLDAPServer(string connectionString, int directoryId)
		{
			// Collects the names of this server's queries that a task still references, and
			// deletes the server only when that list is empty.
			try
			{
				ArrayList list = new ArrayList();

				//instantiate the data layer
				CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager dm = new CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager(connectionString);

				//get list of queries using this directory
				HybridDictionary queries = dm.GetQueriesForLdapServer(connectionString, directoryId);
				ITargetedTasks cls = new TargetedTasks();
				// The dictionary keys are query ids and its values are query names. Any non-null
				// array from GetTasksByLDAPQuery counts as a dependency, even an empty one.
				foreach(int queryId in queries.Keys)
				{
					//see if this query is used by a task
					if(cls.GetTasksByLDAPQuery(connectionString, queryId) != null)
					{
						list.Add(Convert.ToString(queries[queryId]));
					}
				}
				// The exception carries every blocking query name at once. It is thrown inside the
				// try, so it also goes through FriendlyExceptionThrower, and the delete below is
				// never reached.
				if (list.Count > 0)
				{
					//can't delete a directory server that has dependencies, return exception
					throw new CantDeleteDirectoryQueriesUsedByTask(list);
				}

				//remove the directory from the list delete
				dm.DeleteLDAPServer(directoryId);

			}
			catch (Exception e)
			{
				FriendlyExceptionThrower.Throw(e);
			}
		}

		/// <summary>
		/// This method is used to Validate a directory connection.
		/// Returns false if we are unable to connect to the server with the specified parameters
		/// </summary>
		/// <param name="url">url for the LDAP server.</param>
		/// <param name="userName">user name to use for authentication.</param>
		/// <param name="password">password to use for authentication.</param>
		/// <returns></returns>
		public bool ValidateConnection(string url, string userName, string password)
		{
			// Uses the data layer without a connection string, because only the directory server
			// is contacted. Any exception is swallowed and reported as false.
			bool rc = false;
			try
			{
				//instantiate the data layer
				CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager dm = new CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager();
				rc =  dm.ValidateConnection(url, userName, password);
			}
			catch (Exception)
			{
				// No connection.
			}
			return rc;
		}

		/// <summary>
		/// This method is used to search for existing directory server in the CyviVia database.  If the directory
		/// server is found, the corresponding directory ID is returned.  If the directory server is not found,
		/// 0 is returned.
		/// "connectionString" must be in the form of SQLOLEDB:DatabaseServer:DatabaseName:DatabaseUser:DatabasePassword.
		/// </summary>
		/// <param name="connectionString">the connection to use to search in.</param>
		/// <param name="url">The URL to the LDAP server.</param>
		/// <returns>If the directory server is not found, 0 is returned; otherwise return the directory ID
		/// for the server.</returns>
		public int FindLDAPServer(string connectionString, string url)
		{
			// Compares the given URL with the trimmed stored URLs, lower-casing both sides. The
			// argument itself is not trimmed, so 'host ' does not match 'host'. Returns the id of
			// the first match in sorted order, or 0 when there is none.
			int directoryId = 0;

			//load existing directory servers from the database
			ArrayList list = LoadLDAPServers(connectionString);

			//check to see if current directory server is in the list.
			foreach(LDAPServerInfo info in list)
			{
				if(info.LDAPServer.ToLower().Equals(url.ToLower()))
				{
					directoryId = info.id;
					break;
				}
			}

			return directoryId;
		}
		#endregion

		/// <summary>
		/// Always asks for child nodes, so it walks the whole subtree below the server.
		/// </summary>
		public static ArrayList ListSubNodes(LDAPServerInfo info)
		{
			return ListSubNodes(info, true);
		}
		
		/// <summary>
		/// This method is used to list all sub nodes in a LDAP directory server.
		/// </summary>
		/// <param name="info">LDAP server information.</param>
		/// <param name="returnChildNodes">If this is false, LDAP server sub nodes only returned, no child nodes.</param>
		/// <returns></returns>
		public static ArrayList ListSubNodes(LDAPServerInfo info, bool returnChildNodes)
		{
			//load existing directory servers from the database
			ArrayList list = new ArrayList();

			// The data layer returns a two-dimensional array with three rows per entry: row 0 is
			// the path, row 1 the name and row 2 the type, with one column per child. Length/3 is
			// therefore the column count.
			try
			{
				//instantiate the data layer
				CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager dm = new CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager();
				Array result = dm.ListSubNodes(info.LDAPServer, info.userName, info.password);
				if (null != result)
				{
					for(int i = 0; i < result.Length/3; i++)
					{
						//construct a node
						if (result.GetValue(0, i) == null)
							break;

						// The loop stops at the first column with a null path and treats the rest
						// as empty slots. The parameterless struct constructor is used here, so
						// childNodes stays null rather than an empty list when returnChildNodes is
						// false.
						Node node = new Node();
						node.path = result.GetValue(0, i).ToString();
						node.name = result.GetValue(1, i).ToString();
						node.type = result.GetValue(2, i).ToString();
						// Both flags are derived from the type string by the data layer and feed
						// IsIndividualTarget.
						node.isUser = dm.IsLdapUser( node.type );
						node.isMachine = dm.IsLdapMachine( node.type );
					
						//construct sub node
						LDAPServerInfo subNodeInfo = new LDAPServerInfo();
						// The child's path becomes the server address for the next call, and the
						// parent's credentials are reused. This is how each call descends one
						// level.
						subNodeInfo.LDAPServer = result.GetValue(0, i).ToString();
						subNodeInfo.userName = info.userName;
						subNodeInfo.password = info.password;

						// The recursive call uses the one-argument overload, so once child nodes
						// are requested, every level below is listed too. Each level makes its own
						// directory request.
						if (returnChildNodes)
							node.childNodes = DirectoryManager.ListSubNodes(subNodeInfo);

						//finally, add node to the List
						list.Add(node);
					}
				}
			}
			catch (Exception e)
			{
				FriendlyExceptionThrower.Throw(e);
			}

			return list;
		}

		/// <summary>
		/// This method is used to get a list of attribute names for the LDAP server below the query root.
		/// </summary>
		/// <param name="info">An LDAPServerInfo struct containing needed information to connect
		/// to the LDAP server.</param>
		/// <returns></returns>
		public static ArrayList ListAttributes(LDAPServerInfo info, string queryRoot)
		{
			//load existing directory servers from the database
			ArrayList list = new ArrayList();

			// The result has two rows per column, and only row 0, the attribute name, is read. The
			// loop stops at the first null name.
			try
			{
				//instantiate the data layer
				string name = "";
				object attrValue = null;
				CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager dm = new CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager();
				Array result = dm.ListAttributes(info.LDAPServer, info.userName, info.password, queryRoot);
				for(int i = 0; i < result.Length/2; i++)
				{
					attrValue = result.GetValue(0, i);
					if (attrValue == null)
						break;
						
					// list.Contains uses case-sensitive string equality, so 'cn' and 'CN' are both
					// kept while exact repeats across objects are dropped. Contains scans the
					// whole list, so the cost grows with the square of the attribute count.
					name = attrValue.ToString();
				
					//insert attributes into the list if it doesn't already exist.
					if (!list.Contains(name))
						list.Add(name);
				}				
			}
			catch (Exception e)
			{
				FriendlyExceptionThrower.Throw(e);
			}

			return list;
		}

		/// <summary>
		/// Turns the comparison sentences into one filter string through BuildLDAPQuery before
		/// saving.
		/// </summary>
		public static void SaveQuery(string connectionString, int serverId, string name, string LDAPRoot, ArrayList comparisonItems)
		{
			string query = BuildLDAPQuery(comparisonItems);
			SaveQuery(connectionString, serverId, name, LDAPRoot, query);
		}

		public static void SaveQuery(string connectionString, int serverId, string name, string LDAPRoot, string query)
		{
			try
			{
				string valid = "";
				CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager dm = new CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager(connectionString);
				// The data layer reports a rejected save by returning false and putting a message
				// key in valid; that key is translated and thrown. A false result with an empty
				// key raises nothing.
				if (!dm.SaveQuery(connectionString, serverId, name, LDAPRoot, query, out valid))
				{
					if (!valid.Equals(""))
					{
						throw new Exception( L10n.GetString(valid) );
					}
				}
			}
			catch (Exception e)
			{
				FriendlyExceptionThrower.Throw(e);
			}
		}

		/// <summary>
		/// This method is used to build an LDAP query string from a list of comparison objects.
		/// </summary>
		/// <param name="comparisonList"></param>
		/// <returns></returns>
		public static string BuildLDAPQuery(ArrayList comparisonList)
		{
			// Items are folded left to right into one prefix-notation filter. The first item is
			// wrapped as it is. Each later item either starts with 'OR' or has its first four
			// characters dropped as if it began with 'AND '. Example: 'cn=a', 'OR cn=b', 'OR
			// cn=c', 'AND cn=d' gives (cn=a), then (|(cn=a)(cn=b)), then (|(cn=a)(cn=b)(cn=c)),
			// then (&(|(cn=a)(cn=b)(cn=c))(cn=d)). An empty list returns an empty string.
			string orToken = "OR";
			string notToken = "AND";
			string value = "";
			string query = "";
			string tempQuery = "";
			// Records whether the last operator was OR. A run of the same operator extends the
			// current group, while a change of operator wraps the whole query so far as the first
			// operand of a new group.
			bool usedOrToken = false;

			int itemCount = 0;
			int orIndex;
			foreach(string sentence in comparisonList)
			{
				if (itemCount == 0)
				{
					value = String.Format("({0})", sentence);
					query = value;
					itemCount++;
					continue;
				}

				// otherwise, figure out operator preceding item
				orIndex = sentence.IndexOf(orToken);
				// Only a sentence beginning with 'OR' takes this path. The Substring skips the
				// token and the space after it, so 'OR cn=b' yields 'cn=b'.
				if (orIndex == 0)
				{
					// Replace "OR" with "("
					value = sentence.Substring(orIndex+orToken.Length+1);

					if (usedOrToken)
					{
						// Continuing an OR run: the final ')' of the open group is cut off, the
						// new term is appended and the group is closed again. For example,
						// (|(cn=a)(cn=b)) becomes (|(cn=a)(cn=b)(cn=c)).
						if (itemCount > 1)
							query = query.Substring(0, query.Length-1);

						if (itemCount == 1)
						{
							tempQuery = query;
							query = "(|" + tempQuery;
						}

						query = query + "(" + value + "))";
					}					
					else
						query = String.Format("(|{0}({1}))", query, value);

					usedOrToken = true;
				}
				else
				{
					// Remove the "AND" entirely.
					value = sentence.Substring(notToken.Length+1);

					// Remove ")" to prep string for inserting &
					
					if (!usedOrToken)
					{
						// Continuing an AND run. On the second item the single term is opened as
						// (& without trimming, giving (&(cn=a)(cn=b)). On later items the closing
						// ')' is trimmed and re-added after the new term, so (&(cn=a)(cn=b))
						// becomes (&(cn=a)(cn=b)(cn=e)).
						if (itemCount > 1)
							query = query.Substring(0, query.Length-1);

						if (itemCount == 1)
						{
							tempQuery = query;
							query = "(&" + tempQuery;
						}

						query = query + "(" + value + "))";
					}
					else
						query = String.Format("(&{0}({1}))", query, value);

					usedOrToken = false;
				}
				itemCount++;
			}

			return (query);
		}

		/// <summary>
		/// This method is used to return all saved queries from the database.
		/// </summary>
		/// <param name="connectionString"></param>
		/// <returns></returns>
		public static HybridDictionary GetQueries(string connectionString)
		{
			// Starts as an empty dictionary and is replaced by the data layer's dictionary when
			// the call succeeds.
			HybridDictionary list = new HybridDictionary();
			try
			{
				CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager dm = new CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager(connectionString);
				list = dm.GetQueries(connectionString);
			}
			catch (Exception e)
			{
				FriendlyExceptionThrower.Throw(e);
			}
			return (list);
		}

		/// <summary>
		/// This method is used to delete an existing query by id.
		/// </summary>
		/// <param name="connectionString"></param>
		/// <param name="queryId"></param>
		public static void DeleteQuery(string connectionString, int queryId)
		{
			try
			{
				//see if this query is used by a task first
				ITargetedTasks cls = new TargetedTasks();
				// Any non-null task-name array blocks the delete, and the names travel in the
				// exception so the dependent tasks can be listed. The query row is removed only
				// after this check passes.
				string[] taskNames = cls.GetTasksByLDAPQuery(connectionString, queryId);
				if (null != taskNames)
				{
					throw new CantDeleteQueryUsedByTask(taskNames);
				}
				CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager dm = new CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager(connectionString);
				dm.DeleteQuery(connectionString, queryId);
			}
			catch (Exception e)
			{
				FriendlyExceptionThrower.Throw(e);
			}
		}

		/// <summary>
		/// This method is used to retreive information for an existing query by id.
		/// </summary>
		/// <param name="connectionString"></param>
		/// <param name="queryId"></param>
		/// <param name="LDAPServerId"></param>
		/// <param name="queryName"></param>
		/// <param name="queryRootData"></param>
		/// <param name="queryData"></param>
		public static void GetQuery(string connectionString, int queryId, out int LDAPServerId, out string queryName, out string queryRootData, out string queryData)
		{
			// The out parameters are assigned from these locals after the try, so they keep these
			// defaults if the data-layer call does not fill them. ResolveLDAPQuery reads a server
			// id of 0 as query not found.
			string qRootData = "", qData = "", qName = "";
			int qLDAPServerId = 0;
			try
			{
				CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager dm = new CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager(connectionString);
				dm.GetQuery(connectionString, queryId, out qLDAPServerId, out qName, out qRootData, out qData);
			}
			catch (Exception e)
			{
				FriendlyExceptionThrower.Throw(e);
			}
			queryRootData = qRootData;
			queryData = qData;
			queryName = qName;
			LDAPServerId = qLDAPServerId;
		}

		/// <summary>
		/// This method is used to modify an existing query by id.
		/// </summary>
		/// <param name="connectionString"></param>
		/// <param name="queryId"></param>
		/// <param name="queryName"></param>
		/// <param name="queryData"></param>
		public static void ModifyQuery(string connectionString, int queryId, string queryName, string queryData)
		{
			try
			{
				CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager dm = new CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager(connectionString);
				// Only the name and filter text are passed, so the query's root and server stay as
				// stored.
				dm.ModifyQuery(connectionString, queryId, queryName, queryData);
			}
			catch (Exception e)
			{
				FriendlyExceptionThrower.Throw(e);
			}
		}

		/// <summary>
		/// This should be the only method that calls the Directory Service to
		/// search attribute information.
		/// </summary>
		/// <param name="LDAPQueryRoot"></param>
		/// <param name="LDAPQuery"></param>
		/// <param name="userName"></param>
		/// <param name="password"></param>
		/// <returns></returns>
		static internal Array ResolveQuery(string LDAPQueryRoot, string LDAPQuery, string userName, string password)
		{
			// Has no exception handling, so directory errors propagate to the caller.
			// ShowQueryResults wraps them; ResolveLDAPQuery does not.
			CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager dm = new CyviVia.ManagementSuite.SoftwareDistribution.Data.DirectoryManager();
			return dm.ShowQueryResults(LDAPQueryRoot, LDAPQuery, userName, password);
		}

		/// <summary>
		/// This method is used to return a list of attributes, rolled up by machine.  This call should
		/// invoke ResolveQuery.
		/// </summary>
		/// <param name="LDAPQueryRoot"></param>
		/// <param name="LDAPQuery"></param>
		/// <param name="userName"></param>
		/// <param name="password"></param>
		/// <returns></returns>
		static public ArrayList ShowQueryResults(string LDAPQueryRoot, string LDAPQuery, string userName, string password)
		{
			ArrayList list = new ArrayList();
			try
			{
				Array result = ResolveQuery( LDAPQueryRoot, LDAPQuery, userName, password);
				if (result != null)
				{
					// The result has two rows per column, and only row 0 is read. Empty slots
					// appear either as null or as a Missing value whose text is
					// 'System.Reflection.Missing'. Both are skipped without stopping the loop.
					for(int i = 0; i < result.Length/2; i++)
					{
						if(result.GetValue(0, i) != null && "System.Reflection.Missing" != result.GetValue(0, i).ToString())
							list.Add(result.GetValue(0, i).ToString());
					}
				}
			}
			catch (Exception e)
			{
				FriendlyExceptionThrower.Throw(e);
			}
			return list;
		}

		/// <summary>
		/// This method is used to figure out if an object is a machine or a user.
		/// If the LDAP object type contains any of the types computer, ncpserver or
		/// LDAPserver, then assume it is a machine.
		/// If a user has a machine object type, then it will never get to the database
		/// and it won't be associated with a machine, workbench will run it once
		/// and they will never get the package again.
		/// </summary>
		/// <param name="objectType">String of object types as defined by the directory
		/// server.</param>
		/// <returns>Returns an object type.</returns>
		protected static CyviVia.ManagementSuite.Database.LDAP_OBJECT_TYPE GetLdapObjectType(string objectType)
		{
			// objectType is a comma-separated class list. The first entry that is computer,
			// ncpserver or ldapserver, in any letter case, makes the object a machine; everything
			// else, including null, is a user. Entries are not trimmed, so 'top,computer' is a
			// machine but 'top, computer' is a user.
			if (null != objectType)
			{
				string[] types = objectType.Split(',');
				foreach (string type in types)
				{
					switch (type.ToLower())
					{
						case "computer":
						case "ncpserver":
						case "ldapserver":
							return CyviVia.ManagementSuite.Database.LDAP_OBJECT_TYPE.MACHINE;
					}
				}
			}
			return CyviVia.ManagementSuite.Database.LDAP_OBJECT_TYPE.USER;
		}

		/// <summary>
		/// Returns the target ids for a saved query. It returns null when the saved query data is
		/// null or when one of the two directory exception types below is raised. Other exception
		/// types are not caught here and propagate.
		/// </summary>
		public static int[] ResolveLDAPQueryEx(string connectionString, int queryId)
		{
			int[] rc = null;

			CyviVia.ManagementSuite.Data.DatabaseProvider provider = new CyviVia.ManagementSuite.Data.DatabaseProvider(connectionString);

			if (null != provider)
			{
				CyviVia.ManagementSuite.Database.CyviViaDatabase cyviviaDatabase = provider.Database;

				// Here, query target is fetched from _one_ of the two different tables
				// in the Database. _Old_Style_ query targets are fetched from the LDAP_SAVED_QUERY_TABLE
				// while _New_Style_ query targets are fetched from the LDAPSavedQueries table.
				// The branching decision is based on the query flags of the saved query.
				try
				{
					CyviVia.DirectoryService.Data.LdapSavedQueryData ssqa = CyviVia.DirectoryService.Data.LdapSavedQueryData.NewFromQueryId( cyviviaDatabase, queryId );
					if (null != ssqa)
					{
						// Any flag value other than exactly OLDSTYLE takes the new-style branch,
						// because this is an equality test rather than a bit test.
						if (CyviVia.DirectoryService.Data.LdapSavedQueryFlags.OLDSTYLE != ssqa.QueryFlags)
						{
							// New Style
							// Here, the new searchout routine is used. This flavor of seachout
							// is seamless and efficient but can only connect to directories that
							// are capable of providing samaccount names and computer names.
							// Examples of these directories are:
							//  - Active Directory: 2000, 2003
							//  - Novell eDirectory: 8.7 and above
							CyviVia.DirectoryService.Browse.LdapSavedQueryExec lsqe = CyviVia.DirectoryService.Browse.LdapSavedQueryExec.NewFromLdapServerIdn( connectionString, ssqa.QueryApmData.ldap_server_id, ssqa );
							// The executor is built for the server id stored in the saved query.
							// Its two-row result goes through the same target mapping as the old
							// path.
							Array res = lsqe.ResolveQueryToDnAndClass();
							rc = ResolveLdapObjectsToTargets(res, connectionString);
						}
						else
						{
							// Old Style
							// Here, the old fixed query branch is used. Since this branch
							// doesn't make use of samaccount names or machine names (hence
							// precludes use of the Directory Service)  it can be used on
							// all directory servers.
							rc = ResolveLDAPQuery(connectionString, queryId);
						}
					}
				}
				catch(CyviVia.DirectoryService.Browse.DSBrowseException directoryServiceException)
				{
					// Directory and data errors are logged and leave rc null instead of
					// propagating.
					CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("ERROR: ResolveLdapQueryEx exception '{0}'", directoryServiceException.Message);
				}
				catch(CyviVia.DirectoryService.Data.DSDataException directoryServiceDataException)
				{
					CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("ERROR: ResolveLdapQueryEx exception '{0}'", directoryServiceDataException.Message);
				}
			}
			else
			{
				CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("ERROR: ResolveLdapQueryEx could not open database");
			}

			return rc;
		}

		internal static int[] ResolveLDAPQuery(string connectionString, int queryId)
		{
			// Old-style resolution: the saved root and filter are run with the credentials of the
			// query's server, which is looked up by id in the full server list.
			int[] targets = null;

			int id = 0;
			string queryName = "";
			string queryRootData = "";
			string queryData = "";

			// get the saved query parameters
			GetQuery(connectionString, queryId, out id, out queryName, out queryRootData, out queryData);

			// GetQuery leaves id at 0 when no row is found, and that case ends here with a log
			// entry and null.
			if( id > 0 )
			{
				// get the directory info
				DirectoryManager dm = new DirectoryManager();
				LDAPServerInfo info = dm.GetLDAPServerInfo( connectionString, id);
					
				// if one was found, use it to resolve the query
				if (info.id > 0)
				{
					// An info id of 0 means the server row was not found. In that case, and when
					// the query returns nothing, targets stays null.
					Array results = null;
					// Only the user name and password come from the server record. The root passed
					// to ResolveQuery is the saved root string.
					results = ResolveQuery( queryRootData, queryData, info.userName, info.password );
					if (results != null && results.Length > 0)
					{
						targets = ResolveLdapObjectsToTargets(results, connectionString);
					}
				}
			}
			else
			{
				CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("Failed to find LDAP query "+queryId.ToString( ) );
				return null;
			}

			// This message is logged for every null result, including a known server whose query
			// matched nothing.
			if( null == targets )
			{
				CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("Failed to find the LDAP server for query "+queryName );
			}
			return targets;
		}

		private static int[] ResolveLdapObjectsToTargets(Array results, string connectionString)
		{
			// Build an array of targets and return it.
			ArrayList targets = new ArrayList();
			// Reused as the ref buffer for every lookup. GetUser fills it for an existing object,
			// and its objectType is then compared with the type derived from the directory.
			CyviVia.ManagementSuite.Database.USER_APM_DATA pk = default(CyviVia.ManagementSuite.Database.USER_APM_DATA);

			// Only a two-dimensional result is mapped. Any other rank yields an empty array, not
			// null.
			if(results.Rank == 2)
			{
				CyviVia.ManagementSuite.Data.DatabaseProvider provider = new CyviVia.ManagementSuite.Data.DatabaseProvider(connectionString);
				CyviVia.ManagementSuite.Database.CyviViaDatabase cyviviaDatabase = provider.Database;

				// Columns are walked by their actual bounds, so arrays with a non-zero lower bound
				// are handled. Row 0 holds the account name and row 1 the object class list.
				for (int index=results.GetLowerBound(1) ; index <= results.GetUpperBound(1); index++)
				{
					// For each sam name in the results, determine if
					// a target machine exists for that name. Add it if it doesn't,
					// find it if it does.
					// No Machine (that participates in APM) is same as no target.
					string samName = System.Convert.ToString(results.GetValue(0, index));
					string objectType = System.Convert.ToString(results.GetValue(1, index)).ToLower();
					string missingString = "System.Reflection.Missing";
					// Convert.ToString turns a null cell into an empty string, so blank names are
					// dropped by the length test. Missing placeholders are dropped by the string
					// compare.
					if (null != samName && missingString != samName && samName.Length > 0 && null != objectType)
					{
						CyviVia.ManagementSuite.Database.LDAP_OBJECT_TYPE apmObjType = GetLdapObjectType(objectType);

						if (CyviVia.ManagementSuite.SoftwareDistribution.Apm.ApmLdapObject.GetUser(cyviviaDatabase, samName, out pk))
						{
							// Update the attributes of this object if we need to
							if (pk.objectType != apmObjType)
							{
								// A stored object whose type no longer matches the directory is
								// rewritten, so later machine or user handling follows the
								// directory's current class.
								pk.objectType = apmObjType;
								CyviVia.ManagementSuite.SoftwareDistribution.Apm.ApmLdapObject.UpdateLdapObject(cyviviaDatabase, pk);
							}
							targets.Add(pk.user_dbid);
						}
						else
						{
							// It didn't exist and we need to add it. Increment
							// the target count.
							switch (apmObjType)
							{
								// A name not yet in the database is inserted as a machine or a
								// user according to its class. The id returned by the add call
								// becomes the target.
								case CyviVia.ManagementSuite.Database.LDAP_OBJECT_TYPE.MACHINE:
									targets.Add(CyviVia.ManagementSuite.SoftwareDistribution.Apm.ApmLdapObject.AddMachine(cyviviaDatabase, samName));
									break;
								default:
									targets.Add(CyviVia.ManagementSuite.SoftwareDistribution.Apm.ApmLdapObject.AddUser(cyviviaDatabase, samName));
									break;
							}
						}
					}
				}
			}

			// ToArray with typeof(int) requires every collected value to be an int; a value of any
			// other type makes it throw InvalidCastException.
			return (int[])targets.ToArray(typeof(int));
		}
	}
}
