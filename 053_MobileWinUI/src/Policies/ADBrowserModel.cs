/*
 * Supplies the tree model behind a TreeViewAdv that lists directory entries under one domain
 * server, leaving out machines, and fills in each entry's policy name and inheritance text in the
 * background. GetChildren loads the children of a node, caches the list by path and pushes its
 * nodes onto the front of a shared queue. A BackgroundWorker drains that queue, asks the web
 * service for each node's policy and reports every finished node back through ProgressChanged,
 * which raises NodesChanged. RefreshPolicyEvaluations resets affected nodes and queues them again.
 * FindNext searches forward from a node with directory queries and a tree walk, and stops at a
 * given node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.ComponentModel;
using System.Reflection;
using Mobile.WinUI.Framework;
using Aga.Controls;
using Aga.Controls.Tree;
using System.Collections;
using System.Drawing;
using CyviVia.DirectoryService.Data;
using System.Threading;
using CyviVia.ManagementSuite.Diagnostics;
using System.DirectoryServices;

namespace Mobile.WinUI.Policies
{
	/// <summary>
	/// One row of the tree: a directory entry, a link to its parent row, an icon and the two policy
	/// texts that the worker fills in.
	/// </summary>
	public class ADTreeNodeData
	{
		public Mobile.Public.ADEntry _data;
		/// <summary>
		/// Null for top-level entries; GetPath and Depth walk these links up to the root.
		/// </summary>
		public ADTreeNodeData _parent;

		/// <summary>
		/// Both texts start as the localized calculating text. RefreshPolicyEvaluations compares
		/// PolicyName with that text to tell which nodes are still waiting.
		/// </summary>
		public ADTreeNodeData(Mobile.Public.ADEntry data, ADTreeNodeData parent, Image icon, IMobileServices services)
		{
			_data = data;
			_parent = parent;
			Icon = icon;
			string calculating = services.GetLocalizedString("Value_Calculating");
			PolicyName = calculating;
			Inherited = calculating;
		}

		/// <summary>
		/// Counts this node and each ancestor, so a top-level node gives 1 and its grandchild gives
		/// 3.
		/// </summary>
		public int Depth()
		{
			int depth = 0;
			ADTreeNodeData currentNode = this;
			while ( currentNode != null )
			{
				currentNode = currentNode._parent;
				depth += 1;
			}
			return depth;
		}

		public Image Icon { get; set; }

		/// <summary>
		/// Paths are compared by Name in PathsSame and IsParent and joined into cache keys by
		/// PathAsString, so two siblings with the same Name count as the same position.
		/// </summary>
		public string Name { get { return _data.Name; } }

		public string PolicyName { get; set; }

		public string Inherited { get; set; }

		public string DistinguishedName { get { return _data.DistinguishedName; } }
	}

	/// <summary>
	/// Implements ITreeModel for TreeViewAdv. _itemsToRead is both the work queue and the lock for
	/// the queue, the refresh flag and every write to a node's policy texts.
	/// </summary>
	public class ADBrowserModel : ITreeModel
	{
		private IMobileServices _services = null;
		private Mobile.Public.IMobileWebService _webService = null;
		private string _domainServer = null;
		private string _userName = null;
		private string _password = null;
		/// <summary>
		/// The decrypted password is used for the web service and DirectorySearcher binds, while
		/// ListSubNodes passes the stored _password on unchanged.
		/// </summary>
		private string _decryptedPassword = null;
		private BackgroundWorker _worker;
		/// <summary>
		/// New work goes on the front, so the most recently expanded or refreshed nodes are
		/// evaluated first.
		/// </summary>
		private LinkedList<ADTreeNodeData> _itemsToRead;
		/// <summary>
		/// Set under the lock by RefreshPolicyEvaluations and cleared by the worker after it
		/// fetches a fresh map.
		/// </summary>
		private bool _refreshDNCache;
		/// <summary>
		/// The worker resets this when it starts and sets it when it returns, and
		/// CancelWorkerThread waits on it.
		/// </summary>
		AutoResetEvent _workerDoneEvent = new AutoResetEvent(false);

		/// <summary>
		/// Key is PathAsString of the parent's path, or the plain LDAP string for the root. The
		/// same list instance is handed to the tree every time, so the node objects keep their
		/// identity.
		/// </summary>
		private Dictionary<string, List<ADTreeNodeData>> _cache = new Dictionary<string, List<ADTreeNodeData>>();
		private DirectoryManager _dirMan = new DirectoryManager();

		private Image _userBitmap;
		private Image _groupBitmap;

		public ADBrowserModel(IMobileServices services, string domainServer, string userName, string password)
		{
			CancelFind = false;
			_services = services;
			_webService = _services.GetMobileWSInstance();
			// create an instance of the Mobility web service to avoid the 840MS hit when we needed one below
			_domainServer = domainServer;
			_userName = userName;
			_password = password;
			// The password is decrypted once here and reused for every policy lookup and search.
			_decryptedPassword = new Interop.DRMANAPILib.drmanapiclassClass().DecryptPassword(_password);
			
			// The icons are loaded from a resources folder beside the executing assembly; if a
			// file is missing, the Bitmap constructor throws and the model is not created.
			string exeLoc = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			string bitmapDir = Path.Combine(exeLoc, "resources", "Mobility", "bmps") + Path.DirectorySeparatorChar;
			_userBitmap = new Bitmap(bitmapDir + "user.png");
			_groupBitmap = new Bitmap(bitmapDir + "groups.png");

			_itemsToRead = new LinkedList<ADTreeNodeData>();
			_refreshDNCache = false;
			_worker = new BackgroundWorker();
			_worker.WorkerReportsProgress = true;
			_worker.WorkerSupportsCancellation = true;
			// DoWork runs ReadEntryProperties on a pool thread; ProgressChanged carries each
			// finished node back to OnNodesChanged.
			_worker.DoWork += new DoWorkEventHandler(ReadEntryProperties);
			_worker.ProgressChanged += new ProgressChangedEventHandler(ProgressChanged);
			_worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(WorkerCompleted);
		}

		// I wish I could just do something like:
		// 1) mark changedNode as out-of-date
		// 2) mark ancestors of changed node as out-of-date
		// 3) queue up new policy calculations
		// Because the changed node and its ancestors are the only ones affected. But nooooo. How is a 
		// group nested in another group, or group user is inside of or a machine or definitely the user or 
		// a user who belongs to that group going to know that it, too, has out-of-date policy instructions?
		// Well the actual technical reason why I can't do (1) -- (3) is how the TreeViewAdv works. When a state
		// change occurs, it checks if the node's state is the same. If so, it returns. No refresh. If I
		// create new OpenPolicy objects for n'th descendants, the TreeViewAdv has no way of knowing they're
		// different. I could try and make a deep greater-than comparison in Data.Equals. Doesn't seem to work
		// since the UpdateView stuff doesn't compare on data. It compares privately on such items using
		// CompareNodes.
		// Better idea might be to just recalculate the whole tree from this node. Mark as out of date
		// the changedNode first and IN THE SAME STEP delete the cache associated with the node.
		// Then just regenerate all the children. I don't think the object would be destroyed.
		private void RefreshPolicyEvaluations(ADTreeNodeData changedNode, List<ADTreeNodeData> itemsToUpdate)
		{
			// have to check if this is a user because Domain Users group is used for the non-inherited policy for users
			bool changedIsUser = _dirMan.IsLdapUser(changedNode._data.EntryType);

			// Fills itemsToUpdate with the changed node first, then the other nodes whose
			// evaluation may differ, and resets each node to the calculating text under the lock.
			string calculating = _services.GetLocalizedString("Value_Calculating");

			lock (_itemsToRead)
			{
				// clear the changed node
				changedNode.PolicyName = calculating;
				changedNode.Inherited = calculating;

				// force a fresh grab of the DN from server; any policy changes could have affected
				// policy membership.
				_refreshDNCache = true;
			}
			itemsToUpdate.Add(changedNode);

			// For a user, only other tree rows with the same DN are reset, such as the same user
			// shown under several groups. Rows already pending are skipped.
			if ( changedIsUser )
			{
				// just need to update things with this DN
				foreach ( List<ADTreeNodeData> list in _cache.Values )
				{
					foreach ( ADTreeNodeData node in list )
					{
						if ( ( node != changedNode ) && 
							 ( node.DistinguishedName == changedNode.DistinguishedName ) &&
							 ( node.PolicyName != calculating ) )
						{
							lock (_itemsToRead)
							{
								// clear the changed node
								node.PolicyName = calculating;
								node.Inherited = calculating;
							}
							itemsToUpdate.Add(node);
						}
					}
				}
			}
			else
			{
				// This sorting is to deal with the fact that collapsing the 
				// top level items in the tree throws an exception if you
				// try to collapse one expanded higher in the tree first
				SortedDictionary<int, List<ADTreeNodeData>> sortedNodes = new SortedDictionary<int, List<ADTreeNodeData>>();
				// can't just update the ancestors of changed since groups both in and out of a group
				// might have nested groups that need updating
				foreach ( List<ADTreeNodeData> list in _cache.Values )
				{
					foreach ( ADTreeNodeData node in list )
					{
						// For a group, every cached node that is not already pending is reset,
						// because nesting can reach entries anywhere in the tree.
						if ( ( node != changedNode ) && node.PolicyName != calculating )
						{
							lock (_itemsToRead)
							{
								// clear the changed node
								node.PolicyName = calculating;
								node.Inherited = calculating;
							}

							// Depth is the sort key, so shallower nodes come first: nodes at
							// depths 3, 1 and 2 are appended in the order 1, 2, 3.
							int depth = node.Depth();
							if ( sortedNodes.ContainsKey(depth) )
							{
								sortedNodes[depth].Add(node);
							}
							else
							{
								List<ADTreeNodeData> toAdd = new List<ADTreeNodeData>();
								toAdd.Add(node);
								sortedNodes.Add( depth, toAdd );
							}
						}
					}
				}
				// now we have a collection of nodes sorted by levels in the tree
				foreach( KeyValuePair<int, List<ADTreeNodeData>> pair in sortedNodes )
				{
					foreach( ADTreeNodeData node in pair.Value )
					{
						itemsToUpdate.Add(node);
					}
				}
			}
		}

		/// <summary>
		/// Entry point after a policy change: gathers the nodes, puts them at the head of the queue
		/// and starts the worker if it is idle.
		/// </summary>
		public void RefreshPolicyEvaluations(ADTreeNodeData changedNode)
		{
			List<ADTreeNodeData> itemsToUpdate = new List<ADTreeNodeData>();
			RefreshPolicyEvaluations(changedNode, itemsToUpdate);
			lock (_itemsToRead)
			{
				// needed to reverse the items in the group order
				for (int i = itemsToUpdate.Count-1; i >=0 ; --i)
				{
					_itemsToRead.AddFirst(itemsToUpdate[i]);
				}
				// if the policy group worker thread aren't busy, tell them to start processing queue
				if ( !_worker.IsBusy )
				{
					_worker.RunWorkerAsync();
				}
			}
		}

		/// <summary>
		/// Moves an already queued node to the front so it is evaluated next. A node that is not
		/// queued is left alone.
		/// </summary>
		public void RefreshPolicyEvaluation(ADTreeNodeData node)
		{
			lock (_itemsToRead)
			{
				if ( _itemsToRead.Remove(node) )
				{
					_itemsToRead.AddFirst(node);
				}
			}
		}

		// Should only be called by _worker
		private void ReadEntryProperties(object sender, DoWorkEventArgs e)
		{
			_workerDoneEvent.Reset();
			try
			{
			// The DN-to-policy map is fetched once per run and fetched again only when
			// _refreshDNCache is set.
			Dictionary<string, int> dnToPolicy = _webService.GetDistinguishedNameToPolicyMap();

			int todo = 0;
			lock (_itemsToRead)
			{
				todo = _itemsToRead.Count;
			}
			// The loop ends when the queue is found empty at the count check after an item.
			while ( todo > 0 )
			{
				// check after each item if a CancelWorkerThread() call is outstanding
				if ( _worker.CancellationPending )
				{
					e.Cancel = true;
					_workerDoneEvent.Set();
					return;
				}

				ADTreeNodeData node = null;
				lock (_itemsToRead)
				{
					// The map is refreshed before taking the next item, so nodes reset by
					// RefreshPolicyEvaluations are evaluated against the new map.
					if ( _refreshDNCache )
					{
						dnToPolicy = _webService.GetDistinguishedNameToPolicyMap();
						_refreshDNCache = false;
					}
					node = _itemsToRead.First();	// use First and RemoveFirst instead of Dequeue as it's Queue class is an
					_itemsToRead.RemoveFirst();		// ICollection, not a LinkedList<T>
				}

				string inherited = null;
				try
				{
					string policyName;
					// A false return is turned into an exception so the catch below writes the
					// failure texts.
					if ( !_webService.GetPolicyName(_domainServer, _userName, _decryptedPassword, node.DistinguishedName, _services.GetLocalizedString("Value_PrettyDefaultPolicyName"), _services.GetLocalizedString("Value_PrettyDefaultPolicyDescription"), dnToPolicy, out policyName, out inherited) )
					{
						throw new Exception(string.Format("User {0} not found in domain {1}", _userName, _domainServer));
					}
					if ( inherited == null )	// marshaling bug sometimes sets it to null
					{
						inherited = "";
					}
					lock (_itemsToRead)
					{
						node.PolicyName = policyName;
						node.Inherited = inherited;
					}
				}
				catch( Exception ex )
				{
					// The node gets localized failure texts so it does not stay at calculating,
					// and it is still reported below.
					ILog logger = LogForNet.GetLogger("Mobile.DevicePolicy");
					logger.ErrorFormat( "Error determining policy for {0}. {1}", node.DistinguishedName, ex.Message );
					node.PolicyName = _services.GetLocalizedString("Message_CantDeterminePolicy");
					node.Inherited = _services.GetLocalizedString("Value_Unknown");
				}
				// The node travels as the user state and the percentage is unused. ProgressChanged
				// turns it into a NodesChanged event.
				_worker.ReportProgress(0, node);

				// see how many items are left
				lock (_itemsToRead)
				{
					todo = _itemsToRead.Count;
				}
			}
			}
			finally
			{
				_workerDoneEvent.Set();
			}
		}

		private void WorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			lock (_itemsToRead)
			{
				if ( e.Error == null && !e.Cancelled && !_worker.IsBusy && _itemsToRead.Count > 0 )
				{
					_worker.RunWorkerAsync();
				}
			}
		}

		private void ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// here's where we move the changed node(s) over to the right
			ADTreeNodeData changed = e.UserState as ADTreeNodeData;
			OnNodesChanged( changed );
		}

		/// <summary>
		/// Pushes the node and then its ancestors. ToArray returns the top of the stack first, so
		/// for C under B under A the path is [A, B, C]. A null item gives the empty path.
		/// </summary>
		private static TreePath GetPath( ADTreeNodeData item )
		{
			if (item == null)
				return TreePath.Empty;
			Stack<object> stack = new Stack<object>();
			while (item != null)
			{
				stack.Push( item );
				item = item._parent;
			}
			return new TreePath( stack.ToArray() );
		}

		/// <summary>
		/// Calls PutSourceTypeEx with source type 1 and the stored credentials, then lists the
		/// entries under the given LDAP string as an array.
		/// </summary>
		private Array ListSubNodes( string LDAPConnectionString )
		{
			Interop.DRMANAPILib.drmanapiclassClass DRManAPI = new Interop.DRMANAPILib.drmanapiclassClass();
			DRManAPI.PutSourceTypeEx(1, _userName, _password);
			Array Result = DRManAPI.ListTables(LDAPConnectionString);

			return Result;
		}

		private List<Mobile.Public.ADEntry> GetChildADEntries ( string path )
		{
			List<Mobile.Public.ADEntry> entries = new List<Mobile.Public.ADEntry>();
			Array children = ListSubNodes(path);
			if (children != null)
			{
				// The array is read as three rows of path, name and type, with one column per
				// entry, so a Length of 15 gives 5 entries. Reading stops at the first null path.
				for(int i=0; i < children.Length/3; i++)
				{
					if(children.GetValue(0, i) == null)
					{
						break;
					}
					string entryType = children.GetValue(2, i).ToString();
					// we want to filter out computers
					if ( !_dirMan.IsLdapMachine(entryType) )
					{
						// The DN is taken from the listed LDAP path, and the entry keeps the
						// listed name and type.
						string dn = Mobile.Public.LDAPQuerier.DistinguishedNameFromLDAPPath(children.GetValue(0, i).ToString());
						Mobile.Public.ADEntry entry = new Mobile.Public.ADEntry(_domainServer, dn, children.GetValue(1, i).ToString(), entryType);
						entries.Add(entry);
					}
				}
			}
			return entries;
		}

		private List<ADTreeNodeData> GetSubNodes(ADTreeNodeData parent, bool addToCache)
		{
			List<ADTreeNodeData> nodes = new List<ADTreeNodeData>();
			// The root lists the domain itself, and any other node lists its own DN. The cache key
			// for the path A, B is "A\B\".
			string path = parent == null ? "LDAP://" + _domainServer : string.Format("LDAP://{0}/{1}", _domainServer, parent.DistinguishedName);
			// dangit. I pass in the LDAP thing, but Name will be blank sometimes
			string pathAsString = parent == null ? path : PathAsString( GetPath(parent) );
			// A cached list is returned without asking the directory again, even when addToCache
			// is false.
			if ( _cache.ContainsKey(pathAsString) )
			{
				return _cache[pathAsString];
			}

			List<Mobile.Public.ADEntry> entries = GetChildADEntries(path);
			foreach( Mobile.Public.ADEntry entry in entries )
			{
				Image icon = null;
				if ( _dirMan.IsLdapUser(entry.EntryType) )
				{
					icon = _userBitmap;
				}
				else
				{
					icon = _groupBitmap;
				}
				ADTreeNodeData newNode = new ADTreeNodeData(entry, parent, icon, _services);
				nodes.Add(newNode);
			}
			// Search calls pass false, so nodes visited only while searching are neither cached
			// nor queued for policy evaluation.
			if ( addToCache )
			{
				// make the treeview functionality happy
				if ( !_cache.ContainsKey(pathAsString) )
				{
					_cache.Add(pathAsString, nodes);

					// put these items at the front of the line
					lock (_itemsToRead)
					{
						// reverse them here
						for (int i = nodes.Count-1; i >= 0; --i)
						{
							// Reversed for the same reason as in RefreshPolicyEvaluations, so the
							// children are read in list order.
							_itemsToRead.AddFirst(nodes[i]);
						}
					}
					// if the policy group worker thread aren't busy, tell them to start processing queue
					if ( !_worker.IsBusy )
					{
						_worker.RunWorkerAsync();
					}
				}
			}
			return nodes;
		}

		/// <summary>
		/// True when test is a strict prefix of child by Name. For child [A, B, C], test [A, B]
		/// gives true and test [A, B, C] gives false because the counts are equal.
		/// </summary>
		public static bool IsParent( TreePath child, TreePath test )
		{
			int childCount = child.FullPath.Count();
			int testCount = test.FullPath.Count();
			if ( testCount >= childCount )
			{
				return false;
			}
			for(int i=0; i < testCount; i++)
			{
				ADTreeNodeData childItem = (ADTreeNodeData)child.FullPath.ElementAt(i);
				ADTreeNodeData testItem = (ADTreeNodeData)test.FullPath.ElementAt(i);
				if ( childItem.Name != testItem.Name )
				{
					return false;	// earlier item mismatch
				}
			}
			return true;
		}

		/// <summary>
		/// Equal when both are null, or when both have the same length and the same Name at every
		/// position.
		/// </summary>
		private static bool PathsSame( TreePath first, TreePath second )
		{
			if ( first == null && second == null )
			{
				return true;
			}
			if ( ( first == null ) || ( second == null ) )
			{
				return false;
			}
			int firstCount = first.FullPath.Count();
			int secondCount = second.FullPath.Count();
			if ( firstCount != secondCount )
			{
				return false;
			}
			for(int i=0; i < firstCount; i++)
			{
				ADTreeNodeData firstItem = (ADTreeNodeData)first.FullPath[i];
				ADTreeNodeData secondItem = (ADTreeNodeData)second.FullPath[i];
				if ( firstItem.Name != secondItem.Name )
				{
					return false;	// item mismatch
				}
			}
			return true;
		}

		// search for the next node that looks like the search string
		public static TreeNodeAdv FindNode(TreePath parentPath, TreePath lookForPath, TreeViewAdv treeView)
		{
			// Finds the tree node for parentPath. If that is the target it is returned; otherwise
			// its children are scanned and the search recurses into the child whose path is a
			// prefix of the target.
			TreeNodeAdv parentNode = treeView.FindNode(parentPath, true);	// there's no equality operator for these things
			if ( PathsSame(parentPath, lookForPath) )
			{
				// the root is the node being sought
				return parentNode;
			}
			bool needsCollapse = parentNode.IsExpandedOnce;
			// Expanding a node that was never expanded makes the tree call GetChildren, so
			// Children is filled before the scan.
			if ( !needsCollapse && parentNode.CanExpand )
			{
				parentNode.Expand();
			}
			foreach ( TreeNodeAdv node in parentNode.Children )
			{
				ADTreeNodeData lookedInData = (ADTreeNodeData)node.Tag;
				TreePath curPath = GetPath(lookedInData);
				if ( PathsSame(curPath, lookForPath) )
				{
					return node;
				}
				else if ( IsParent(lookForPath, curPath) )
				{
					return FindNode(curPath, lookForPath, treeView);
				}
			}
			// should never hit this
			System.Windows.Forms.MessageBox.Show("Uh oh");
			return null;
		}

		// search for the next node that looks like the search string
		public static TreeNodeAdv FindNode(TreePath path, TreeViewAdv treeView)
		{
			// Starts from a one-element path holding only the root of the target path.
			ADTreeNodeData rootData = (ADTreeNodeData)path.FirstNode;
			TreePath rootPath = GetPath(rootData);
			return FindNode(rootPath, path, treeView);
		}

		/// <summary>
		/// Joins every Name with a trailing backslash, so [A, B] becomes "A\B\". This is the cache
		/// key format.
		/// </summary>
		private static string PathAsString(TreePath path)
		{
			string result = "";
			foreach ( ADTreeNodeData node in path.FullPath )
			{
				result += node.Name + "\\";
			}
			return result;
		}

		/// <summary>
		/// Depth-first search below searchWithin, returning the first descendant whose Name
		/// contains searchFor, ignoring case. notFoundIn holds the DNs of groups already searched
		/// without a match, so the same group reached under another parent is skipped.
		/// </summary>
		private TreePath FindNextWithin( TreePath searchWithin, TreePath stopAfter, string searchFor, HashSet<string> notFoundIn )
		{
			if ( CancelFind )
			{
				return null;
			}
			ADTreeNodeData searchWithinNode = (ADTreeNodeData)searchWithin.LastNode;
			if ( !_dirMan.IsLdapUser( searchWithinNode._data.EntryType ) && notFoundIn.Contains(searchWithinNode.DistinguishedName) )
			{
				return null;
			}
			List<ADTreeNodeData> children = GetSubNodes( searchWithinNode, false );
			foreach( ADTreeNodeData child in children )
			{
				if ( CancelFind )
				{
					return null;
				}
				TreePath childPath = GetPath(child);
				if ( child._data.Name.IndexOf(searchFor, StringComparison.OrdinalIgnoreCase) >= 0 )
				{
					return childPath;
				}
                else if (PathsSame(childPath, stopAfter))
                {
                    // Reaching the stop node throws EncounteredStartAfter, which FindNext turns
                    // into null and so ends the whole search.
                    throw new EncounteredStartAfter();
                }
				TreePath subtree = FindNextWithin( childPath, stopAfter, searchFor, notFoundIn );
				if ( subtree != null )
				{
					return subtree;
				}
			}
			// Users are leaves and are not recorded, since they have nothing below them to search
			// again.
			if ( !_dirMan.IsLdapUser( searchWithinNode._data.EntryType ) )
			{
				notFoundIn.Add(searchWithinNode.DistinguishedName);
			}
			return null;
		}

		private TreePath FindNextWithin( ADTreeNodeData searchWithin, TreePath stopAfter, string searchFor, HashSet<string> notFoundIn )
		{
			return FindNextWithin( GetPath(searchWithin), stopAfter, searchFor, notFoundIn );
		}

		/// <summary>
		/// Replaces backslash, asterisk, parentheses and NUL with a backslash and two hex digits,
		/// so "a*b" becomes "a\2ab". Null or empty input is returned unchanged.
		/// </summary>
		private static string EscapeLdapFilter( string value )
		{
			if ( string.IsNullOrEmpty(value) )
			{
				return value;
			}
			StringBuilder escaped = new StringBuilder();
			foreach ( char c in value )
			{
				switch ( c )
				{
					case '\\': escaped.Append("\\5c"); break;
					case '*': escaped.Append("\\2a"); break;
					case '(': escaped.Append("\\28"); break;
					case ')': escaped.Append("\\29"); break;
					case '\0': escaped.Append("\\00"); break;
					default: escaped.Append(c); break;
				}
			}
			return escaped.ToString();
		}

		private SearchResult FindADObject( ADTreeNodeData startADNode, string findText )
		{
			SearchResult result = null;
			if ( !CancelFind )
			{
				// An empty DN binds to the domain root.
				string path = "LDAP://" + _domainServer + (String.IsNullOrEmpty(startADNode.DistinguishedName) ? string.Empty : "/" + startADNode.DistinguishedName);
				using ( DirectoryEntry child = new DirectoryEntry(path, _userName, _decryptedPassword) )
				using ( DirectorySearcher searcher = new DirectorySearcher(child) )
				{
					string escapedText = EscapeLdapFilter(findText);
					// For the text "ab", the filter is "(|(cn=*ab*)(dn=*ab*)(ou=*ab*))".
					// DirectorySearcher searches the whole subtree by default, so any match below the
					// start counts.
					searcher.Filter = "(|(cn=*" + escapedText + "*)(dn=*" + escapedText + "*)(ou=*" + escapedText + "*))";
					result = searcher.FindOne();	// positions to first matching child, at least for our purposes
				}
			}
			return result;
		}

		/// <summary>
		/// Uses the directory query as a quick test of whether a subtree holds any match. When the
		/// start's subtree has one, the tree is walked sequentially from the start. Otherwise the
		/// following siblings are tried, then the node after the nearest ancestor that has a next
		/// sibling.
		/// </summary>
		private TreePath FindNextMatchAD(TreeNodeAdv startAfterNode, TreeNodeAdv stopAfterNode, string searchFor)
		{
			TreePath result = null;
			if ( !CancelFind )
			{
				SearchResult searchResult = null;
				searchResult = FindADObject( (ADTreeNodeData)startAfterNode.Tag, searchFor );	// FindOne() will give the first child, so it should work
				if ( searchResult == null )
				{
					// startAfterNode.NextNode is brain-dead about this. The algorithm is in TreeViewAdv.FindNextNode
					// SLOW when expanding on-demand nodes on startAfterNode.Parent that were opened after the start node
					for ( TreeNodeAdv node = startAfterNode.NextNode; node != null; node = node.NextNode )
					{
						if ( node == stopAfterNode )
						{
                            throw new EncounteredStartAfter();
						}
						searchResult = FindADObject( (ADTreeNodeData)node.Tag, searchFor );
						if ( searchResult != null )
						{
							// This test ignores case. When the sibling's own DN does not
							// contain the text, the match is somewhere below it, so the search
							// walks sequentially from that sibling.
							if ( ((ADTreeNodeData)node.Tag).DistinguishedName.IndexOf(searchFor, StringComparison.OrdinalIgnoreCase) >= 0 )
							{
								result = GetPath((ADTreeNodeData)node.Tag);
							}
							else
							{
								result = FindNextMatchSequential(node, stopAfterNode, searchFor, new HashSet<string>());
							}
							break;
						}
						if ( CancelFind )
						{
							return null;
						}
					}
					if ( result == null )
					{
						// keep looking up the tree until we find something
						TreeNodeAdv parentNode = startAfterNode.Parent;
						TreeNodeAdv nextNode = parentNode.NextNode;
						while ( nextNode == null )
						{
							parentNode = parentNode.Parent;
							if ( parentNode == null )
							{
								break;
							}
							nextNode = parentNode.NextNode;
						}
						if ( nextNode != null )
						{
							ADTreeNodeData nextNodeData = (ADTreeNodeData)nextNode.Tag;
							if ( nextNodeData.Name.IndexOf(searchFor, StringComparison.OrdinalIgnoreCase) >= 0 )
							{
								result = GetPath(nextNodeData);
							}
							else if ( nextNode == stopAfterNode )
							{
                                throw new EncounteredStartAfter();
							}
							else
							{
								result = FindNextMatchAD(nextNode, stopAfterNode, searchFor);
							}
						}
					}
				}
				else
				{
					result = FindNextMatchSequential(startAfterNode, stopAfterNode, searchFor, new HashSet<string>());
				}
			}
			return result;
		}

		/// <summary>
		/// Searches in this order: searchFrom's subtree, then each following sibling and its
		/// subtree, then the next sibling of the nearest ancestor that has one, recursing from
		/// there. Returns null when the climb reaches the top.
		/// </summary>
		private TreePath FindNextMatchSequential(TreeNodeAdv startAfterNode, TreeNodeAdv stopAfterNode, string searchFor, HashSet<string> notFoundIn)
		{
			if ( CancelFind )
			{
				return null;
			}
			TreeViewAdv treeView = startAfterNode.Tree;
			ADTreeNodeData searchFrom = (ADTreeNodeData)startAfterNode.Tag;
			TreePath stopAfterPath = null;
			if ( stopAfterNode != null )
			{
				ADTreeNodeData stopAfterData = (ADTreeNodeData)stopAfterNode.Tag;
				stopAfterPath = GetPath(stopAfterData);
			}
			TreePath subtree = FindNextWithin( searchFrom, stopAfterPath, searchFor, notFoundIn );
			if ( subtree != null )
			{
				return subtree;
			}
			for ( TreeNodeAdv node = startAfterNode.NextNode; node != null; node = node.NextNode )
			{
				if ( CancelFind )
				{
					return null;
				}
				ADTreeNodeData data = (ADTreeNodeData)node.Tag;
				if ( data.Name.IndexOf(searchFor, StringComparison.OrdinalIgnoreCase) >= 0 )
				{
					return GetPath(data);
				}
				else if ( node == stopAfterNode )
                {
                    throw new EncounteredStartAfter();
                }
				subtree = FindNextWithin( data, stopAfterPath, searchFor, notFoundIn );
				if ( subtree != null )
				{
					return subtree;
				}
			}
			TreeNodeAdv parentNode = startAfterNode.Parent;
			if( parentNode == null )
				return null;
			TreeNodeAdv nextNode = parentNode.NextNode;
			while ( nextNode == null )
			{
				parentNode = parentNode.Parent;
				if ( parentNode == null )
				{
					return null;
				}
				nextNode = parentNode.NextNode;
			}
			ADTreeNodeData nextNodeData = (ADTreeNodeData)nextNode.Tag;
			// The ancestor's next sibling is tested by name before the recursion searches below it
			// and past it.
			if ( nextNodeData.Name.IndexOf(searchFor, StringComparison.OrdinalIgnoreCase) >= 0 )
			{
				return GetPath(nextNodeData);
			}
			else if ( nextNode == stopAfterNode )
            {
                throw new EncounteredStartAfter();
            }
			return FindNextMatchSequential( nextNode, stopAfterNode, searchFor, notFoundIn );
		}

		/// <summary>
		/// Public search entry. Reaching the stop node ends the search with null, meaning no match
		/// was found before it.
		/// </summary>
		public TreePath FindNext( TreeNodeAdv startAfterNode, TreeNodeAdv stopAfterNode, string searchFor )
		{
			try
			{
				return FindNextMatchAD( startAfterNode, stopAfterNode, searchFor );
			}
            catch (EncounteredStartAfter)
            {
                return null;
            }
		}

		/// <summary>
		/// Every search step checks this flag; setting it to true makes the search methods return
		/// null at their next check.
		/// </summary>
		public bool CancelFind { get; set; }

		// before a "new" operation on the manager
		public void CancelWorkerThread()
		{
			// CancelAsync only sets CancellationPending, which the worker checks before each item,
			// so the wait can last until the current web service call returns.
			_worker.CancelAsync();
			_workerDoneEvent.WaitOne();
		}
		
		#region TreeModel Members

		/// <summary>
		/// An empty path lists the domain's top-level entries. Both branches cache the children and
		/// queue them for evaluation. The result is null when the last node is not an
		/// ADTreeNodeData.
		/// </summary>
		public IEnumerable GetChildren(TreePath treePath)
		{
			List<ADTreeNodeData> children = null;
			if ( treePath.IsEmpty() )
			{
				children = GetSubNodes(null, true);
			}
			else
			{
				ADTreeNodeData parent = treePath.LastNode as ADTreeNodeData;
				if ( parent != null )
				{
					children = GetSubNodes(parent, true);
				}
			}
			return children;
		}

		/// <summary>
		/// Users have no expander; every other entry type is treated as expandable.
		/// </summary>
		public bool IsLeaf(TreePath treePath)
		{
			return _dirMan.IsLdapUser( ((ADTreeNodeData)treePath.LastNode)._data.EntryType );
		}

		public event EventHandler<TreeModelEventArgs> NodesChanged;
		/// <summary>
		/// TreeViewAdv expects the parent's path together with the changed child, so a top-level
		/// node is reported under the empty path.
		/// </summary>
		internal void OnNodesChanged( ADTreeNodeData item )
		{
			if(NodesChanged != null)
			{
				TreePath path = GetPath(item._parent);
				NodesChanged(this, new TreeModelEventArgs(path, new object[] { item }));
			}
		}

		public event EventHandler<TreeModelEventArgs> NodesInserted;
		public event EventHandler<TreeModelEventArgs> NodesRemoved;

		public event EventHandler<TreePathEventArgs> StructureChanged;
		/// <summary>
		/// Raised with an empty path, which asks the tree to reload from the root.
		/// </summary>
		public void OnStructureChanged()
		{
			if ( StructureChanged != null )
			{
				StructureChanged( this, new TreePathEventArgs() );
			}
		}
		#endregion
	}
}
