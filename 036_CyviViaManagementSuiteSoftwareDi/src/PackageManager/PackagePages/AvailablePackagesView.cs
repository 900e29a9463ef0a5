/*
 * Builds a tree of package folders and packages for the chosen package type, and caches the
 * packages it adds. Initialize must be called first. It binds the tree and the type combo box,
 * fills the combo with an any-type entry plus either all types or only Windows types, and marks
 * the view loaded. LoadAvailablePackages then rebuilds the tree from a root node, walking the
 * folders of the user, of each of the user's teams, and of user ID 1. Packages come from the
 * database and go into the cache while Loaded is false; once Loaded is true they are read from the
 * cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.SWD.Package.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
	/// <summary>
	/// Summary description for AvailablePackagesView.
	/// </summary>
	class AvailablePackagesView
	{
		/// <summary>
		/// Created on the first read of PackageCache; assigning null makes the next read start a
		/// new, empty cache.
		/// </summary>
		private PackageItemCache _packageTypeCache = null;

		/// <summary>
		/// Falls back to AnyType when the combo box has no selection, so package queries and cache
		/// lookups always get a type.
		/// </summary>
		private TYPES CurrentPackageType
		{
			get
			{
				if (_packageTypeComboBox.SelectedItem != null)
					return (_packageTypeComboBox.SelectedItem as PackageTypes).Type;
				else
					return TYPES.AnyType;
			}
		}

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

		private bool _bLoaded = false;
		public bool Loaded
		{
			get { return _bLoaded; }
			set { _bLoaded = value; }
		}

		public AvailablePackagesView()
		{
			// Setting null here means the first read of PackageCache creates a fresh cache.
			this.PackageCache = null;
		}

		public void Initialize(TreeView MyTreeView, ComboBox MyPackageTypeComboBox, bool winTypesOnly)
		{
			availablePackagesView  = MyTreeView;
			_packageTypeComboBox = MyPackageTypeComboBox;
			InitPackageTypes(winTypesOnly);
			// Once this is true, AddChildPackages reads packages from the cache instead of
			// querying the database.
			this.Loaded = true;
		}

		protected void InitPackageTypes(bool winTypesOnly)
		{
			// The any-type entry is always added first and is selected at the end of this method,
			// so a new view starts unfiltered.
			this._packageTypeComboBox.Items.Add(new PackageTypes(Global.ConnectionString, TYPES.AnyType));
            System.Collections.ArrayList winTypes = new ArrayList(PackageTypes.WindowsTypes);
			foreach (PackageTypes pkgType in PackageTypes.GetTypes(Global.ConnectionString))
			{
				if (winTypesOnly)
				{
					// ArrayList.IndexOf compares with Equals, so a boxed type value matches an
					// equal TYPES value in the Windows list.
					if (winTypes.IndexOf(pkgType.Type) != -1)
					{
						this._packageTypeComboBox.Items.Add(pkgType);
					}
				}
				else
				{
					this._packageTypeComboBox.Items.Add(pkgType);
				}
			}
			this._packageTypeComboBox.SelectedItem = _packageTypeComboBox.Items[0];
		}

		private bool GroupIsVisible(int groupIdn, int groupParentIdn)
		{
			return true;
		}

		private void AddChildGroups(int group, int user, TreeNode parentNode, int published)
		{
			// Asks for the folders under this group that the user may use and delete; an empty
			// result ends the recursion on this branch.
			ArrayList childGroups = CustomGroup.GetCustomGroups(Global.ConnectionString, group, user, (int)PackageItemBase.AccessCodes.USE_DELETE, published);
			if (childGroups.Count > 0)
			{
				foreach (Int32 child in childGroups)
				{
					if (GroupIsVisible(child, group))
					{
						string sGroupText = String.Empty;
						CustomGroup.GetPackageGroupData(Global.ConnectionString, child, out sGroupText);
						TreeNode childNode = null;
						// Each folder node gets the folder ID as its Tag and is filled depth
						// first: all of its subfolders are added before its own packages.
						childNode = parentNode.Nodes.Add(sGroupText);
						childNode.SelectedImageIndex =
							childNode.ImageIndex = (int)PackageImages.ImageIndex.FolderIcon;
						// Store the nodes data
						childNode.Tag = child;
						// Recursively add children.
						AddChildGroups(child, user, childNode, published);
						// NOW add the package nodes...
						AddChildPackages(child, user, childNode);
					}
				}
			}
		}

		private void AddChildPackages(int group, int user, TreeNode parentNode)
		{
			TreeNode childNode = null;

			if (!this.Loaded)
			{
				List<TYPES> storedTypes = new List<TYPES>();
				storedTypes.Add(this.CurrentPackageType);
				// load packages...
				foreach (PackageSummary pkg in PackageSummaries.GetSummaries(Global.ConnectionString,
					storedTypes, VIEW_FILTERS.Published, user, group, true))
				{
					// Add the node
					childNode = parentNode.Nodes.Add(pkg.Name);
                    childNode.SelectedImageIndex = childNode.ImageIndex = (int)PackageImages.ImageIndexFromType(pkg.Type);
					childNode.Tag = pkg.Id;
					// Each package loaded from the database is also cached with its folder and
					// user, so a later rebuild can be served from the cache.
					PackageCache.AddCacheEntry(new PackageCacheItem(pkg.Name, pkg.Id, pkg.Type, group, user));
				}
			}
			else
			{
				// The cache lookup filters by folder and type only, so the user passed in does not
				// narrow the packages returned here.
				foreach (PackageCacheItem item in PackageCache.GetByTypeAndGroupFromCache(group, CurrentPackageType))
				{
					// Add the node
					childNode = parentNode.Nodes.Add(item.PackageName);
					childNode.SelectedImageIndex = childNode.ImageIndex = (int)PackageImages.ImageIndexFromType(item.PackageType);
					childNode.Tag = item.PackageID;
				}
			}
		}

		protected void LoadPackageGroups(int groupId, TreeNode parentNode)
		{
            // Folders are gathered under the same parent in three passes: the current user's, each
            // team's, and those of user ID 1.
            AddChildGroups(groupId, Global.MainForm.User.ID, parentNode, 0);
            List<DBConsoleUser> teamContainer = Global.MainForm.NTUser.Teams;
			foreach (DBConsoleUser team in teamContainer)
			{
				AddChildGroups(groupId, team.ID, parentNode, 0);
			}
			// Include the managers custom folders
			AddChildGroups(groupId, 1, parentNode, 0);
		}

		public void LoadAvailablePackages()
		{
			Cursor cur = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			availablePackagesView.Nodes.Clear();
			// The root uses image 0 and Tag 0, the same ID that is passed as the top folder to
			// LoadPackageGroups.
			_rootnodePackages = new TreeNode(L10n.GetString("Label.DistributionPackages"),0,0);
			_rootnodePackages.Tag = (int)0;
			// The whole branch is built while the root is detached, and the root is added to the
			// tree only once it is complete.
			LoadPackageGroups(0,_rootnodePackages);
			availablePackagesView.Nodes.Add(_rootnodePackages);
			_rootnodePackages.Expand();
			Cursor.Current = cur;
		}

		public Package GetPackageByName(string packageName)
		{
			Package pkg = new Package(Global.ConnectionString, packageName);
			return pkg;
		}

		private void packageTypeComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LoadAvailablePackages();
		}

		private void setPkgButton_Click(object sender, System.EventArgs e)
		{
			TreeNode node = availablePackagesView.SelectedNode;
			// Returns early when nothing is selected, or when the node has image 0 (the image the
			// root node uses) or image 7.
			if (node == null || node.ImageIndex == 0 || node.ImageIndex == 7)
				return;

			// Make sure the package still exists before accepting!
			Package pkg =GetPackageByName(node.Text);
			if (pkg.Name != null)
			{
				_setPackage = pkg;
			}
		}

		#region Misc Members
		TreeView availablePackagesView;
		ComboBox _packageTypeComboBox;
		TreeNode _rootnodePackages;
		Package _setPackage;
		#endregion

	}
}
