/*
 * Fills a Windows Forms tree with one level of a directory server's children. Search builds the
 * server path and opens the root entry, using secure credentials when a user name is set. It
 * labels the root node, and BuildTree then adds each child beneath it. Every node's Tag holds the
 * entry's directory path, and a failure is reported through strError.
 */
namespace _DiscDll
{
	using System;
	using System.Drawing;
	using System.DirectoryServices;
	using System.Windows.Forms;
	using System.Collections;
	
	public class AdTree
	{

		private TreeNode rootNode;		
		public ArrayList  listTemp=new ArrayList();
		protected string strAdServer="directory.example";
		protected string strUser="";
		protected string strPassword="";
		public string strError="";
		public AdTree()
		{
		}
		public AdTree(string str)
		{
			strAdServer=str;
		}
		/// <summary>
		/// Adds one node per child, grays any that are not organizational units, and always returns
		/// true, even when children fail.
		/// </summary>
		public bool BuildTree(DirectoryEntry entry,TreeNode node)
		{
			int i=0;
			foreach (DirectoryEntry child in entry.Children) 
			{
				try
				{
					TreeNode newNode=new TreeNode(child.Name);
					if(child.SchemaClassName!="organizationalUnit") 
					{ 
						newNode.ForeColor = Color.Gray; 
					} 
					newNode.Tag=child.Path;					
					node.Nodes.Add(newNode);
					// An empty child node makes the tree draw an expand marker before any real
					// children are loaded.
					newNode.Nodes.Add(new TreeNode());					
					child.Close(); 
					child.Dispose();
					i++;
				}
				catch(Exception ex)
				{
				    
					// A child that throws is closed and skipped; the loop moves on to the next
					// child.
					child.Close();
					child.Dispose();
					string str=ex.Message;
				}
			}			
			return true;
		}
		/// <summary>
		/// Stores the server, credentials and target node in fields that the parameterless Search
		/// reads.
		/// </summary>
		public bool Search(string server,string user,string password,TreeNode tree)
		{	
			strAdServer=server;
			strUser=user;
			strPassword=password;
			rootNode=tree;
			return Search();
		}
		public bool Search() 
		{
			string path = Searcher.BuildServerPath(AdSearcher.schemeName, strAdServer);
			DirectoryEntry rootEntry =null;
		
			try
			{
				// An empty user name opens the entry under the current process's credentials.
				if(strUser=="")
				{
					rootEntry = new DirectoryEntry(path);				
				}
				else
				{
					rootEntry = new DirectoryEntry( path,strUser,strPassword,AuthenticationTypes.Secure);
				}
				rootNode.Text=rootEntry.Name;				
				rootNode.Tag=rootEntry.Path;
		       BuildTree(rootEntry,rootNode);
			   rootEntry.Close(); 
			   rootEntry.Dispose();
			   return true;
			}
			catch (Exception  ex)
			{
				rootEntry.Close(); 
				rootEntry.Dispose();
				strError=ex.Message;
				
			}
			return false;
		}
	}
}
