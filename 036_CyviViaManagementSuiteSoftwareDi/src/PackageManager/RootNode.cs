/*
 * Builds the package tree's root and fills it with package groups for the user, the user's teams,
 * public packages and all packages, each switched on or off by a flag. The constructor records the
 * instance in a static field and loads the package types, so the static members and RefreshType
 * act on the most recently constructed root. OnShowTreeNodes adds the groups inside one
 * TreeRefresh bracket, then refreshes each child. RefreshType later refreshes one type's group
 * under a user node and under the all-packages group.
 */
using System.Windows.Forms;
using TreeNode = System.Windows.Forms.TreeNode;
using L10n = CyviVia.ManagementSuite.SoftwareDistribution.Business.L10n;
using LVUI = CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager
{
	public class RootNode : LVUI.TreeListNode
	{
		static Business.PackageTypes[] _packageTypes;
		static RootNode _rootNode = null;
        /// <summary>
        /// Static and set only when the all-packages group is built, so it keeps an earlier value
        /// or stays null; RefreshType skips a null node.
        /// </summary>
        static PackageGroup _allPackagesNode;

		public static RootNode TheRootNode { get {return _rootNode; }}
		#region public properties
		/// <summary>
		/// Write-only switches read only by OnShowTreeNodes, so they must be set before the tree
		/// nodes are shown to take effect.
		/// </summary>
		public bool ShowMyPackages { set { _showMyPackages = value; } }
		public bool ShowPublicPackages { set { _showPublicPackages = value; } }
		public bool ShowAllPackages { set { _showAllPackages = value; } }
		public bool ShowPackagesInTree { set { _showPackagesInTree = value; } }
		public bool ShowGroupContextMenu { set { _showContextMenu = value; } }
		#endregion

		#region private members
		/// <summary>
		/// Defaults show every group, and packages stay out of the tree.
		/// </summary>
		private bool _showPackagesInTree = false;
		private bool _showMyPackages = true;
		private bool _showPublicPackages = true;
		private bool _showAllPackages = true;
		private bool _showContextMenu = true;
		#endregion

		public RootNode(string name)
            : base(name, 0, 0)
        {
			_rootNode = this;
			_packageTypes = Business.PackageTypes.GetTypes(LVUI.Global.ConnectionString);
		}

		protected override void OnInitializeColumns(LVUI.WinConsoleListView listView)
		{
			listView.Columns.Add(new string[]{"Name"}, L10n.GetString("ColumnHeader.Package.Name"), 200);
			listView.Columns.Add(new string[]{"SourceCore"}, L10n.GetString("ColumnHeader.SourceCore"), 200);
			listView.Columns.Add("Revision", CyviVia.ManagementSuite.WinConsole.Resources.GetString("ColumnHeader.Revision"), 45);
			listView.Columns.Add("SyncEnabledAsString", CyviVia.ManagementSuite.WinConsole.Resources.GetString("ColumnHeader.SyncEnabled"), 80 );
		}

		protected override void OnShowTreeNodes()
		{
			TreeRefresh tr = new TreeRefresh(this.TreeView, _rootNode);
			tr.BeginRefresh();
			// my packages node needs to have a child of each type in it and one parent node 
			if(_showMyPackages)
			{
				// The user's own group; team groups below are added only when this flag is on.
				PackageGroup pkgNode = new PackageGroup(Business.VIEW_FILTERS.USER_PACKAGES, new LVUI.Users.User(((LVUI.TreeListNode)LVUI.Global.MainForm.User).ID));
				pkgNode.ShowPackagesInTree = _showPackagesInTree;
				pkgNode.PackageGroupImageIndex = 6;
				this.Nodes.Add(pkgNode);
				// add nodes for teams I am in
				System.Collections.Generic.List<CyviVia.ManagementSuite.Data.DBConsoleUser> teamSubscriptions = LVUI.Global.MainForm.NTUser.Teams;
				foreach(CyviVia.ManagementSuite.Data.DBConsoleUser team in teamSubscriptions)
				{
					pkgNode = new PackageGroup(Business.VIEW_FILTERS.USER_PACKAGES, new LVUI.Users.User(team.ID));
					pkgNode.ShowPackagesInTree = _showPackagesInTree;
					pkgNode.PackageGroupImageIndex = 10;
					this.Nodes.Add(pkgNode);
				}
			}
            
			// public packages node
            if (_showPublicPackages)
            {
                PackageGroup pkgNode = new PackageGroup(Business.VIEW_FILTERS.PUBLIC_PACKAGES, new LVUI.Users.User(1));
                pkgNode.ShowPackagesInTree = _showPackagesInTree;
                pkgNode.PackageGroupImageIndex = 7;
                // Only the public and all-packages groups receive the context menu setting; user
                // and team groups keep their own default.
                pkgNode.ShowGroupContextMenu = _showContextMenu;
                this.Nodes.Add(pkgNode);
            }
            
			// all packages node
			if(_showAllPackages)
			{
				_allPackagesNode = new PackageGroup(Business.VIEW_FILTERS.SUBSCRIBED_PACKAGES, new LVUI.Users.User(-1));
				_allPackagesNode.ShowPackagesInTree = _showPackagesInTree;
				_allPackagesNode.PackageGroupImageIndex = 8;
				_allPackagesNode.ShowGroupContextMenu = _showContextMenu;
				((LVUI.TreeListNode)_allPackagesNode).Text = _allPackagesNode.Name = L10n.GetString("RootNode.AllPackages");
				this.Nodes.Add(_allPackagesNode);
			}
			
			// Children are refreshed only after all of them are added, still inside the
			// BeginRefresh and EndRefresh bracket.
			foreach(LVUI.TreeListNode child in this.Nodes)
			{
				child.Refresh();
			}
			tr.EndRefresh();
		}

		/// <summary>
		/// The return-code template button appears when the user may edit either private or public
		/// packages; otherwise no buttons are offered.
		/// </summary>
		public override string[] SupportedToolBarButtons { get { return (RightsHelper.CanEditPackage() || RightsHelper.CanEditPublicPackage()) ? new string[] {"Return code template manager"}: new string[] {}; } }

		public void RefreshType(int userId, Business.TYPES type)
		{
			// Always goes through the static root, so calling this on another instance still acts
			// on the latest root; a null result from FindUserNode makes that call do nothing.
			_rootNode.RefreshType(_rootNode.FindUserNode(_rootNode, userId), type);
			_rootNode.RefreshType(_allPackagesNode, type);
		}

		#region internal helper methods
		/// <summary>
		/// Each child of parentNode is cast to PackageGroup by the loop; only the first whose Types
		/// equals type is refreshed, then the method returns.
		/// </summary>
		internal void RefreshType(LVUI.TreeListNode parentNode, Business.TYPES type)
		{
			if(parentNode != null)
			{
				foreach(PackageGroup packageGroup in parentNode.Nodes)
				{
					if(type == packageGroup.Types)
					{
						TreeRefresh tr = new TreeRefresh(this.TreeView, _rootNode);
						tr.BeginRefresh();
						packageGroup.Refresh();
						tr.EndRefresh();
						return;
					}
				}
			}
		}

        /// <summary>
        /// Gets the user package node for the given user
        /// </summary>
        /// <param name="rootNode">rootnode to start search in</param>
        /// <param name="userId">user object id</param>
        /// <returns>the user node or null, if not found</returns>
		internal LVUI.TreeListNode FindUserNode(LVUI.TreeListNode rootNode, int userId)
		{
			LVUI.TreeListNode rv = null;

			foreach(LVUI.TreeListNode node in rootNode.Nodes)
			{
				if(node is UserPackagesGroup)
				{
					if(node.ID == userId)
					{
						return node;
					}
					rv = FindUserNode(node, userId);
					if(rv != null)
					{
                        return rv;
                    }
				}
			}
			return rv;
		}
		#endregion		

		public void SelectPackage(int userId, Business.TYPES type, string packageName)
		{
		}

		public static void RefreshAll()
		{
			// Requires a RootNode to have been constructed, since _rootNode is null until then.
			_rootNode.Refresh();
		}
	}
}
