/*
 * Provides a package property page for editing which packages the current package depends on. The
 * left tree lists available packages under custom group folders. In the right tree, the direct
 * children of a root node are the dependencies, and each child is expanded with its own stored
 * dependencies. OnLoad fills the dependency tree, and every ShowPanel rebuilds the available tree,
 * leaving out the package itself, anything already in the dependency tree and incompatible types.
 * Add, remove and up/down edit the root's children and raise _bResetRelationship. OnOk writes the
 * children's ids, in order, to the parent Package. The first build of the available tree queries
 * the database and fills PackageCache; later builds read from the cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;

using CyviVia.ManagementSuite;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.WinConsole.Users;
using User = CyviVia.ManagementSuite.WinConsole.Users.User;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;


namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
	[System.ComponentModel.DesignerCategory ("UserControl")]
	public class Dependencies : CyviVia.ManagementSuite.PanelObjectInterface.PanelObject
	{
		private PackageItemCache _packageTypeCache;
		private bool _bLoaded;
		private System.Windows.Forms.Button addButton;
		private System.Windows.Forms.TreeView dependencyTreeView;
		private System.Windows.Forms.Button removeButton;
		private System.Windows.Forms.Label helpLabel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private int _packageId;
		/// <summary>
		/// Root of the dependency tree, with Tag 0; only its direct children are saved by OnOk, and
		/// deeper nodes are a view of transitive dependencies.
		/// </summary>
		private TreeNode _rootnode;
		private TreeView availablePackagesView;
		private Button depUpButton;
		private Button depDownButton;
		TreeNode _rootnodeAvailable;

		private PackageTooltipHandler _availablePackagesToolTips;
		private PackageTooltipHandler _dependentPackagesToolTips;
		/// <summary>
		/// Raised by every add, remove or reorder; OnOk passes it on as ResetPackageDependencies
		/// and then clears it.
		/// </summary>
		private bool _bResetRelationship;

		#region Overrides

		protected PackageItemCache PackageCache
		{
			get
			{
				if (_packageTypeCache == null)
				{
					_packageTypeCache = new PackageItemCache();
				}
				return _packageTypeCache;
			}
			set
			{
				_packageTypeCache = value;
			}
		}

		public bool Loaded
		{
			get
			{
				return _bLoaded;
			}
			set
			{
				_bLoaded = value;
			}
		}

		public Dependencies ()
		{
			InitializeComponent ();
			availablePackagesView.ImageList = PackageImages.LoadTreeViewImageList ();
            
			// Drops any existing cache; the next PackageCache get creates a new, empty one.
			PackageCache = null;
		}

		public PackageTooltipHandler AvailablePackagesToolTipHandler
		{
			get
			{
				if (_availablePackagesToolTips == null)
				{
					_availablePackagesToolTips = PackageTooltipHandler.GetInstance(availablePackagesView, this);
				}
				return _availablePackagesToolTips;
			}
		}

		public PackageTooltipHandler DependentPackagesToolTipHandler
		{
			get
			{
				if (_dependentPackagesToolTips == null)
				{
					_dependentPackagesToolTips = PackageTooltipHandler.GetInstance(dependencyTreeView, this);
				}
				return _dependentPackagesToolTips;
			}
		}

		public int PackageId
		{
			get
			{
				return _packageId;
			}
			set
			{
				_packageId = value;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Dependencies));
			this.helpLabel = new System.Windows.Forms.Label();
			this.addButton = new System.Windows.Forms.Button();
			this.removeButton = new System.Windows.Forms.Button();
			this.dependencyTreeView = new System.Windows.Forms.TreeView();
			this.availablePackagesView = new System.Windows.Forms.TreeView();
			this.depUpButton = new System.Windows.Forms.Button();
			this.depDownButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// helpLabel
			// 
			this.helpLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.helpLabel, "helpLabel");
			this.helpLabel.Name = "helpLabel";
			// 
			// addButton
			// 
			resources.ApplyResources(this.addButton, "addButton");
			this.addButton.Name = "addButton";
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
			// 
			// removeButton
			// 
			resources.ApplyResources(this.removeButton, "removeButton");
			this.removeButton.Name = "removeButton";
			this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
			// 
			// dependencyTreeView
			// 
			resources.ApplyResources(this.dependencyTreeView, "dependencyTreeView");
			this.dependencyTreeView.ItemHeight = 18;
			this.dependencyTreeView.Name = "dependencyTreeView";
			this.dependencyTreeView.DoubleClick += new System.EventHandler(this.dependencyTreeView_DoubleClick);
			this.dependencyTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.dependencyTreeView_AfterSelect);
			this.dependencyTreeView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.dependencyTreeView_MouseMove);
			// 
			// availablePackagesView
			// 
			resources.ApplyResources(this.availablePackagesView, "availablePackagesView");
			this.availablePackagesView.ItemHeight = 18;
			this.availablePackagesView.Name = "availablePackagesView";
			this.availablePackagesView.DoubleClick += new System.EventHandler(this.availablePackagesView_DoubleClick);
			this.availablePackagesView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.availablePackagesView_MouseMove);
			// 
			// depUpButton
			// 
			resources.ApplyResources(this.depUpButton, "depUpButton");
			this.depUpButton.Name = "depUpButton";
			this.depUpButton.UseVisualStyleBackColor = true;
			this.depUpButton.Click += new System.EventHandler(this.depUpButton_Click);
			// 
			// depDownButton
			// 
			resources.ApplyResources(this.depDownButton, "depDownButton");
			this.depDownButton.Name = "depDownButton";
			this.depDownButton.UseVisualStyleBackColor = true;
			this.depDownButton.Click += new System.EventHandler(this.depDownButton_Click);
			// 
			// Dependencies
			// 
			this.Controls.Add(this.depDownButton);
			this.Controls.Add(this.depUpButton);
			this.Controls.Add(this.availablePackagesView);
			this.Controls.Add(this.dependencyTreeView);
			this.Controls.Add(this.helpLabel);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.removeButton);
			this.Name = "Dependencies";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Collects the Tag ids of the root's direct children in display order, so a reordering
		/// made with Up/Down is kept.
		/// </summary>
		public override bool OnOk ()
		{
			
			bool success = false;

			List<int> dependencyList = new List<int>();
	
			Package parent = this.PanelManager as Package;
			IEnumerator childNodes = _rootnode.Nodes.GetEnumerator();
			while (childNodes.MoveNext())
			{
				dependencyList.Add(Convert.ToInt32 (((TreeNode) childNodes.Current).Tag));
			}
			
			parent.PackageDependencies = dependencyList;
			if (_bResetRelationship)
			{
				parent.ResetPackageDependencies = true;
				this._bResetRelationship = false;
			}
			success = true;

			return success;
		}


		public override bool OnLoad ()
		{
			bool success = false;

			LocalizeComponent ();

			// The id is stored before loading because IsPackageInDependencyList and
			// addButton_Click use it later.
			PackageId = ((PackagePanelManager)PanelManager).Id;
			LoadDependentPackages (PackageId);
			this.dependencyTreeView.HideSelection = false;
			this.depUpButton.Enabled = false;
			this.depDownButton.Enabled = false;
			this.removeButton.Enabled = false;

			success = true;
			_bResetRelationship = false;

			return success;
		}

		public override void ShowPanel()
		{
            // Runs on every show; Loaded becomes true only after the first build, so only that
            // build queries the database.
            LoadAvailablePackages();
            Loaded = true;
			base.ShowPanel();
		}


		#endregion

		#region Properties
		public override CyviVia.ManagementSuite.WinConsole.Help.HelpIDs HelpID
		{
			get
			{
				return (CyviVia.ManagementSuite.WinConsole.Help.HelpIDs.HELPID_SD_C_INTERNALDEPENDENCIES);
			}
		}

		public override String TreeNodeName 
		{
			get {return Business.L10n.GetString("PackagePages.Dependencies");}
		}

		#endregion

		protected void LocalizeComponent ()
		{
			this.addButton.Text = Business.L10n.GetString("Button.Add");
			this.removeButton.Text = Business.L10n.GetString("Button.Remove");
			this.helpLabel.Text = Business.L10n.GetString("HelpLabel.Dependencies");
			this.depUpButton.Text = Business.L10n.GetString("Button.Up");
			this.depDownButton.Text = Business.L10n.GetString("Button.Down");
		}

		/// <summary>
		/// Recursively adds a folder node for each child custom group of group, tagged with the
		/// group id. Each folder receives its subgroups first and then its packages, so the tree
		/// follows the group hierarchy depth first.
		/// </summary>
		private void AddChildGroups(int group, int user, TreeNode parentNode, int published)
		{
			ArrayList groups = CustomGroup.GetCustomGroups(Global.ConnectionString, group, user, 10, published);
            if(groups.Count>0)
			{
				foreach (int childGroupIdn in groups)
				{
					string childGroupName = string.Empty;
					CustomGroup.GetPackageGroupData(Global.ConnectionString, childGroupIdn, out childGroupName);

					TreeNode childNode = null;
					childNode = parentNode.Nodes.Add(childGroupName);
					childNode.SelectedImageIndex = childNode.ImageIndex = PackageImages.ImageIndexFromType(7);
					childNode.Tag = childGroupIdn;

					this.AddChildGroups(childGroupIdn, user, childNode, published);
					this.AddChildPackages(childGroupIdn, user, childNode);
				}
			}
		}

		/// <summary>
		/// Rejects the package being edited, any package already anywhere in the dependency tree
		/// (including transitive ones) and types that AreTypesCompatible refuses.
		/// </summary>
		private bool CanAddPackageToAvailableList(Package availablePkg)
		{
			Business.Package parent = this.PanelManager as Business.Package;
			if (availablePkg.Id == parent.Id)
				return false;

			if (IsPackageInDependencyList(availablePkg.Id, _rootnode))
				return false;

			return PackageTypes.AreTypesCompatible(parent.Type, availablePkg.Type);
		}

		private void AddChildPackages (int group, int user, TreeNode parentNode)
		{
						
			TreeNode childNode = null;

			// Before the first ShowPanel completes, packages come from the database, are cached
			// with their group, and are filtered. After that, every cached entry for the group is
			// filtered again against the current dependency tree.
			if (!this.Loaded)
			{

				PackageTypes packages = new PackageTypes(Global.ConnectionString, Business.TYPES.TYPE_PACKAGES);
				packages.ConsoleUserIdn = user;
				packages.Filter = VIEW_FILTERS.FILTERS_PCFONLY;
				packages.CustomGroupIdn = group;

				ArrayList pkglist = packages.GetPackages(Global.ConnectionString);
				foreach (Package item in pkglist)
				{
					PackageCache.AddCacheEntry (new PackageCacheItem (item.Name, item.Id, item.Type, group, user));

					// Don't add nodes that are already in the dependency list, or that are of incompatible type
					if (!CanAddPackageToAvailableList(item))
						continue;
           
					childNode = parentNode.Nodes.Add(item.Name);
					childNode.SelectedImageIndex = childNode.ImageIndex = PackageImages.ImageIndexFromType (item.Type);
					childNode.Tag = item.Id;
				}
			}
			else
			{
				Business.Package parent = this.PanelManager as Business.Package;
				foreach (PackageCacheItem item in PackageCache.GetByGroupFromCache(group))
				{
					if (item.PackageID == parent.Id || IsPackageInDependencyList(item.PackageID, _rootnode)
						|| !PackageTypes.AreTypesCompatible(parent.Type, item.PackageType))
						continue;
					childNode = parentNode.Nodes.Add (item.PackageName);
					childNode.SelectedImageIndex = childNode.ImageIndex = PackageImages.ImageIndexFromType (item.PackageType);
					childNode.Tag = item.PackageID;
				}
			}
		}

		protected void LoadAvailablePackages(int groupId, TreeNode parentNode)
		{
			// Groups are gathered for the console user, then for each of that user's teams, then
			// for user id 1, which the comment below marks as public; the results are merged under
			// one parent.
			this.AddChildGroups(groupId, ((TreeListNode)Global.MainForm.User).ID, parentNode, 0);
			List<DBConsoleUser> UserList = Global.MainForm.NTUser.Teams;
			foreach (DBConsoleUser user in UserList)
			{
				this.AddChildGroups(groupId, user.ID, parentNode, 0);
			}

			// add the public user groups 
			this.AddChildGroups(groupId, 1, parentNode, 0);
		}

		protected void LoadAvailablePackages ()
		{
			// The current cursor is saved so that it can be restored once the rebuild is finished.
			System.Windows.Forms.Cursor tmpCursor = System.Windows.Forms.Cursor.Current;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			int user = ((TreeListNode)User.GetPublicUser()).ID;
			availablePackagesView.Nodes.Clear ();
			_rootnodeAvailable = new TreeNode (Business.L10n.GetString("Label.AvailablePackages"), 0, 0);
			_rootnodeAvailable.Tag = 0;
			this.LoadAvailablePackages(0, _rootnodeAvailable);
			availablePackagesView.Nodes.Add(_rootnodeAvailable);
			_rootnodeAvailable.Expand();
			System.Windows.Forms.Cursor.Current = tmpCursor;
		}

		protected void LoadDependentPackages (int packageId)
		{
			dependencyTreeView.Nodes.Clear ();
			_rootnode = new TreeNode (Business.L10n.GetString("Label.DependentPackages"), 0, 0);
			_rootnode.Tag = 0;
			dependencyTreeView.Nodes.Add (_rootnode);
			// An id of zero or less loads no stored relations, leaving only the empty root.
			if (packageId > 0)
			{
				this.LoadDependentPackages(PackageId, _rootnode);
			}
			_rootnode.Expand ();
			// Up/Down are useful only when there are at least two direct dependencies to swap.
			if (_rootnode.Nodes.Count >= 2)
			{
				this.depUpButton.Enabled = true;
				this.depDownButton.Enabled = true;
			}
			else
			{
				this.depUpButton.Enabled = false;
				this.depDownButton.Enabled = false;
			}
		}

		/// <summary>
		/// Adds each stored dependency of packageId as a node and recurses into it; the recursion
		/// ends only at packages with no further dependency relations.
		/// </summary>
		protected void LoadDependentPackages(int packageId, TreeNode parentNode)
		{
			PackageRelationships packageDependencyControl = new PackageRelationships();
			ArrayList dependencies = packageDependencyControl.GetPackageRelations(packageId, System.Convert.ToInt32(Business.Relationships.DEPENDENCIES));
			foreach (PackageRelationships.Relationships item in dependencies)
			{
				TreeNode childNode = null;
				childNode = parentNode.Nodes.Add(item.name);
				childNode.ImageIndex = PackageImages.ImageIndexFromType (item.type);
				childNode.SelectedImageIndex = childNode.ImageIndex;
				childNode.Tag = item.packageId;
				LoadDependentPackages(item.packageId, childNode);
			}
		}

		/// <summary>
		/// Depth-first search that returns true if packageId is the page's own package or matches
		/// any Tag in the subtree, including the root. Example: for root 0 → 5 → 9, a search for 9
		/// checks 0, then 5, then 9 and returns true.
		/// </summary>
		private bool IsPackageInDependencyList(int packageId, TreeNode parentNode)
		{
			if (PackageId == packageId)
				return true;

			if ((int)parentNode.Tag == packageId)
				return true;

			if (parentNode.Nodes != null)
			{
				foreach (TreeNode node in parentNode.Nodes)
				{
					if (IsPackageInDependencyList(packageId, node)) 
						return true;
				}
			}

			return false;
		}

		private void addButton_Click(object sender, System.EventArgs e)
		{
			PackageRelationships relationshipRules = new PackageRelationships(Global.ConnectionString);

			TreeNode childNode = availablePackagesView.SelectedNode;
			if (childNode == null)
				return;
			// Folder nodes cannot become dependencies; only package nodes pass this check.
			if (childNode.ImageIndex == 0 || childNode.ImageIndex == 7) // don't add the 'Folder', or 'Associated' image item.
				return;

			// When the relation is refused, the package stays in the available tree and an error
			// is shown.
			if (relationshipRules.CanAddRelationship (PackageId, (int)childNode.Tag, System.Convert.ToInt32(Relationships.DEPENDENCIES)))
			{
				TreeNode parentNode = _rootnode.Nodes.Add(childNode.Text);
				parentNode.ImageIndex = childNode.ImageIndex;
				parentNode.SelectedImageIndex = childNode.ImageIndex;
				parentNode.Tag = childNode.Tag;
				// Shows the new dependency's own dependencies beneath it, just as
				// LoadDependentPackages does for stored ones.
				LoadDependentPackages (Convert.ToInt32 (parentNode.Tag), parentNode);

				//remove it from  available packages list
				availablePackagesView.Nodes.Remove (childNode);
                _bResetRelationship = true;
			}
			else
				MessageBox.Show (Business.L10n.GetString("Error.CircularDependency"), Business.L10n.GetString("PackageDialog.Title"), MessageBoxButtons.OK, MessageBoxIcon.Error);


			if (_rootnode.Nodes.Count >= 2)
			{
				this.depUpButton.Enabled = true;
				this.depDownButton.Enabled = true;
			}
			_rootnode.Expand ();

		}

		private void removeButton_Click(object sender, System.EventArgs e)
		{
			if (dependencyTreeView.SelectedNode == null)
				return;
			TreeNode childNode = dependencyTreeView.SelectedNode;
			// Only direct dependencies can be removed; transitive nodes are ignored. The available
			// tree is then rebuilt.
			if (_rootnode == childNode.Parent)
			{
                _rootnode.Nodes.Remove(childNode);
                LoadAvailablePackages();
				_bResetRelationship = true;
			}
            if (_rootnode.Nodes.Count < 2)
            {
                this.depUpButton.Enabled = false;
                this.depDownButton.Enabled = false;
            }
		}

		/// <summary>
		/// Moves a direct dependency one place within the root's children. Example: with [A,B,C]
		/// and B at index 1, delta +1 removes B, giving [A,C], then inserts it at 2, giving
		/// [A,C,B]. The bounds checks keep the first item from moving up and the last from moving
		/// down.
		/// </summary>
		private void ProcessUpDownClick(TreeNode node, int delta)
		{
			// delta should always be -1 or 1
			// Only dependency children allowed to be reordered
			if (node == null || node.Parent != _rootnode)
				return;

			int inx = _rootnode.Nodes.IndexOf(node);
			if (inx < 0)
				return;

			if (delta > 0 && inx == _rootnode.Nodes.Count - 1)
				return;

			if (delta < 0 && inx == 0)
				return;

			_rootnode.Nodes.RemoveAt(inx);
			_rootnode.Nodes.Insert(inx + delta, node);

			// Keeps B selected so that repeated clicks keep moving the same node.
			dependencyTreeView.SelectedNode = node;
			dependencyTreeView.Refresh();
			_bResetRelationship = true;
		}

		private void depDownButton_Click(object sender, System.EventArgs e)
		{
			TreeNode node = dependencyTreeView.SelectedNode;
			ProcessUpDownClick(node, 1);
		}

		private void depUpButton_Click(object sender, System.EventArgs e)
		{
			TreeNode node = dependencyTreeView.SelectedNode;
			ProcessUpDownClick(node, -1);
			this.depUpButton.Focus();
		}

		private void availablePackagesView_DoubleClick(object sender, System.EventArgs e)
		{
			addButton_Click(sender, e);
		}

		private void EnableButtons(bool bEnable)
		{
			this.depUpButton.Enabled = bEnable;
			this.depDownButton.Enabled = bEnable;
			this.removeButton.Enabled = bEnable;
		}

		private void dependencyTreeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			TreeNode node = dependencyTreeView.SelectedNode;
			// All three buttons are enabled only for a direct dependency; selecting the root or a
			// transitive node disables them. With a single child, Up/Down then do nothing because
			// of the bounds checks.
			EnableButtons(node.Parent == _rootnode);

		}

		private void dependencyTreeView_DoubleClick(object sender, System.EventArgs e)
		{
			// Follows the same rules as the Remove button, so double-clicking a transitive node
			// does nothing.
			removeButton_Click(null, null);
		}

		private void availablePackagesView_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The handler for this tree is created on the first mouse move and reused after that.
			AvailablePackagesToolTipHandler.HandleToolTip(e.X, e.Y);
		}

		private void dependencyTreeView_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			DependentPackagesToolTipHandler.HandleToolTip(e.X, e.Y);
		}
	}

}
