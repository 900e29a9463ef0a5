/*
 * A tree-list group node that keeps a view filter and three user ids from construction. Subclasses
 * can call AddSorted, which scans the child nodes by text to find where a package name falls
 * alphabetically, or appends the name at the end.
 */
#region Using Directives

using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using System;

#endregion

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager
{
	/// <summary>
	/// Summary description for UserPackagesGroup.
	/// </summary>
	public class UserPackagesGroup : CyviVia.ManagementSuite.WinConsole.TreeListNode
	{
		/// <summary>
		/// Initializes a new instance of <see cref="UserPackagesGroup"/>
		/// </summary>
		/// <param name="filter"><see cref="VIEW_FILTERS"/></param>
		/// <param name="consoleUserId">Console user</param>
		/// <param name="templateUserId">Template user</param>
		/// <param name="publicUserId">Public user</param>
		/// <param name="nodeName">Node name</param>
		/// <param name="imageIndex">Image index</param>
		public UserPackagesGroup(VIEW_FILTERS filter, int consoleUserId, int templateUserId, int publicUserId, string nodeName, int imageIndex) : base(nodeName, imageIndex, imageIndex) 
		{
			_filter = filter;
			_consoleUserId = consoleUserId;
			_templateUserId = templateUserId;
			_publicUserId = publicUserId;
		}

		protected void AddSorted(Package packageNode)
		{
			// The count taken before the scan lets the method tell afterwards whether the loop
			// changed the child collection.
			int nodeCount = this.Nodes.Count;

			for(int i=0; i<this.Nodes.Count; i++)
			{
				// A positive result means the existing text sorts after the package name, for
				// example "Zip" against "Acrobat".
				if (String.Compare(this.Nodes[i].Text, packageNode.Name) > 0)
				{
					this.Nodes.Insert(i,packageNode.Name);
					break;
				}				
			}
			//If we have not been added we need to put us on the end
			if (nodeCount == this.Nodes.Count)
			{
				// Reached on an empty group, or when no existing text sorts after the name; only
				// the name string becomes the new node.
				this.Nodes.Add(packageNode.Name);
			}
		}

		private VIEW_FILTERS _filter;
		protected int _consoleUserId;
		protected int _templateUserId;
		protected int _publicUserId;
	}
}
