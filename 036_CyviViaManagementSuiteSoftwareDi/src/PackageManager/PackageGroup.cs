/*
 * Shows a console tree node for one group of deployment packages and lets users create, copy,
 * move, paste and add packages in it. Menus and toolbar buttons are gated by RightsHelper checks
 * against the group's owner. Pastes first pass CanAcceptPaste, which blocks cycles and dependency
 * moves. The base class then calls CopyGroup or UpdateGroup and OnAfterItemPaste, and these
 * persist the new ownership. Members and subgroups are loaded on demand by FillMembers and
 * FillGroups, and Make passes this node's display settings on to each child group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Text;

using CyviVia.ManagementSuite;
using CyviVia.ManagementSuite.WinConsole.Groups;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Users;
using User = CyviVia.ManagementSuite.WinConsole.Users.User;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.SWD.Package.Business;
using CyviVia.SWD.Package.Data;
using CustomGroup = CyviVia.ManagementSuite.WinConsole.Groups.CustomGroup;
using Package = CyviVia.ManagementSuite.SoftwareDistribution.Business.Package;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager
{
	public class PackageGroup : CustomGroup
	{
		PackageTypes _packages = null;
		/// <summary>
		/// Package type list loaded from the database by every constructor, so each new node costs
		/// one query.
		/// </summary>
		PackageTypes [] _methods = null;

		#region Constructors
		/// <summary>
		/// When false, OnShowContextMenu adds nothing at all, not even the base class entries; Make
		/// copies it to child groups.
		/// </summary>
		bool _showContextMenu = true;

		public PackageGroup(VIEW_FILTERS filter, User owner) : base(owner)
		{
			_filter = filter;
			_methods = PackageTypes.GetTypes(Global.ConnectionString);
		}

		public PackageGroup(ECustomGroup g, User owner) : base(g, owner)
		{
			_methods = PackageTypes.GetTypes(Global.ConnectionString);
		}

		public PackageGroup(User owner) : base(owner)
		{
			// The group takes its caption from the owner node's text.
			Text = ((TreeListNodeEx)owner).Text;
			_methods = PackageTypes.GetTypes(Global.ConnectionString);
		}
		#endregion

		public TYPES Types {
			get { return _packages.Type; }
		}

		public int ConsoleUserIdn
		{
			get { return ((TreeListNode)this.Owner).ID; }
		}

		int _imageIndex = 10;

		VIEW_FILTERS _filter = VIEW_FILTERS.ALL;

		public VIEW_FILTERS Filter
		{
			set{ _filter = value; }
		}

		public bool ShowGroupContextMenu
		{
			set{_showContextMenu = value;}
		}

		/// <summary>
		/// Only real groups (ID above zero) get menu entries, and the new-package submenu also
		/// needs the right to edit either private or public packages.
		/// </summary>
		override protected void OnShowContextMenu(WinConsoleContextMenu menu)
		{
			if (!_showContextMenu)
				return;

			if (ID > 0)
			{
				base.OnShowContextMenu(menu);

				if ( RightsHelper.CanEditPackage() ||
                     RightsHelper.CanEditPublicPackage())
				{
                    // Every create item is passed this node's HasRight, and all of them route to
                    // HandleNewPackage with a different TYPES value.
                    menu.Add("@" + L10n.GetString("ToolTip.NewPayload"), new MenuItem[] {
                        new WinConsoleMenuItem("@" + L10n.GetString("ToolBar.NewPackage.Macintosh"), new EventHandler(HandleNewMacintoshPackage), false, HasRight),
				        new WinConsoleMenuItem("@" + L10n.GetString("ToolBar.NewPackage.MSI"), new EventHandler(HandleNewMSIPackage), false, HasRight),
                        new WinConsoleMenuItem("@" + L10n.GetString("ToolBar.NewPackage.ESWD"), new EventHandler(HandleNewESWDPackage), false, HasRight),
                        new WinConsoleMenuItem("@" + L10n.GetString("ToolBar.NewPackage.GenericExe"), new EventHandler(HandleNewGenericExePackage), false, HasRight),
                        new WinConsoleMenuItem("@" + L10n.GetString("ToolBar.NewPackage.BatchFile"), new EventHandler(HandleNewBatchFilePackage), false, HasRight),
				        new WinConsoleMenuItem("@" + L10n.GetString("ToolBar.NewPackage.Linux"), new EventHandler(HandleNewLinuxPackage), false, HasRight),
                        new WinConsoleMenuItem("@" + L10n.GetString("ToolBar.NewPackage.Thinstall"), new EventHandler(HandleNewThinstallPackage), false, HasRight),
                        new WinConsoleMenuItem("@" + L10n.GetString("ToolBar.NewPackage.WSH"), new EventHandler(HandleNewWindowsScriptHostPackage), false, HasRight),
				        new WinConsoleMenuItem("@" + L10n.GetString("ToolBar.NewPackage.PowerShell"), new EventHandler(HandleNewPowerShellPackage), false, HasRight)}
                        );
				}
			}
		}

		public override bool CanSearch
		{
			get { return true; }
		}

		#region New Members
		/// <summary>
		/// Creates a package through the package form for this owner and group, and continues only
		/// if it was saved with a positive Id.
		/// </summary>
		public void HandleNewPackage(TYPES type)
		{
			// Items is read before NewMember runs, and the new node is then added to this list.
			ArrayList items = Items;
			Package p = PackageManagerForm.NewPackage(type, ((TreeListNode)Owner).ID, ID);

			if (p != null && p.Id > 0)
			{
				PackageNode newmem = new PackageNode(PackageSummary.GetInstance(p));

				try
				{
					// A duplicate name is swallowed here, and the node is still added to the item
					// list and the view below.
					NewMember(newmem);
				}
				catch (DuplicateNameException)
				{
				}

				items.Add(newmem);

				// The list view is only updated when this group is the selected tree node, since
				// otherwise it shows another group's items.
				if (TreeView != null && TreeView.SelectedNode == this && ListView != null)
				{
					ListView.AddItem(newmem);
					ListView.SelectItem(newmem, true);
				}

				TriggerGroupRefresh(false);
			}
		}

		void HandleNewMacintoshPackage(object sender, EventArgs e)
		{
			HandleNewPackage(TYPES.MAC);
		}

		void HandleNewMSIPackage(object sender, EventArgs e)
		{
			HandleNewPackage(TYPES.MSI);
		}

		void HandleNewESWDPackage(object sender, EventArgs e)
		{
			HandleNewPackage(TYPES.ESWD);
		}

        void HandleNewGenericExePackage(object sender, EventArgs e)
        {
            HandleNewPackage(TYPES.GENERIC_EXE);
        }

		void HandleNewBatchFilePackage(object sender, EventArgs e)
		{
			HandleNewPackage(TYPES.BATCH);
		}

		void HandleNewLinuxPackage(object sender, EventArgs e)
		{
			HandleNewPackage(TYPES.LINUX);
		}

		void HandleNewThinstallPackage(object sender, EventArgs e)
		{
			HandleNewPackage(TYPES.THINSTALL);
		}

		void HandleNewWindowsScriptHostPackage(object sender, EventArgs e)
		{
			HandleNewPackage(TYPES.WINDOWSSCRIPTHOST);
		}

		void HandleNewPowerShellPackage(object sender, EventArgs e)
		{
			HandleNewPackage(TYPES.POWERSHELL);
		}
		#endregion


		#region ListView
        /// <summary>
        /// Static so other package views can build the same columns; the first seven columns use a
        /// string-array key and L10n text, and the last two use a plain key and Resources text.
        /// </summary>
        internal static void AddColumnsForPackageList(WinConsoleListView listView)
        {
            listView.Columns.Add(new string[]{"Name"}, L10n.GetString("ColumnHeader.Package.Name"), 200);
            listView.Columns.Add(new string[] { "Description" }, L10n.GetString("ColumnHeader.Package.Description"), 300);
            listView.Columns.Add(new string[]{"Type"}, L10n.GetString("ColumnHeader.Package.Type"), 100);
            listView.Columns.Add(new string[] { "OwnerAsString" }, L10n.GetString("ColumnHeader.Owner"), 200);
            listView.Columns.Add(new string[] { "LastSavedBy" }, L10n.GetString("ColumnHeader.LastSavedBy"), 200);
            listView.Columns.Add(new string[] { "LastSavedDate" }, L10n.GetString("ColumnHeader.LastSavedDate"), 150);
            listView.Columns.Add(new string[] { "SourceCore" }, L10n.GetString("ColumnHeader.SourceCore"), 200);
            listView.Columns.Add("Revision", Resources.GetString("ColumnHeader.Revision"), 45);
            listView.Columns.Add("SyncEnabledAsString", Resources.GetString("ColumnHeader.SyncEnabled"), 80);
        }

		override protected void OnInitializeColumns(WinConsoleListView listView)
		{
			AddColumnsForPackageList(listView);
		}
		#endregion

		#region Overridden Property Accessors
		override public bool OnAskDeleteMultiple(TreeListNodeCollection nodes)
		{
			// The selected count fills the message format, and the method returns true only when
			// the user answers Yes.
			string message = String.Format(Resources.GetString("Message.AskDeleteMultiple"), SelectedNodesCount);
			return DialogResult.Yes == 
				MessageBox.Show(message, Global.ApplicationTitle,
				MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
		}

		override public string[] SupportedToolBarButtons
		{
			// Buttons are gathered by rights; for example, an owner with ID 5, a user who can edit
			// packages and a group at level 2 get Copy, the template manager, Delete and New.
			get
			{
				System.Collections.ArrayList buttonList = new System.Collections.ArrayList();
				if (( RightsHelper.CanEditPublicPackage() ||
                      RightsHelper.CanEditPackage()))
				{
					buttonList.Add("Copy");
					buttonList.Add("Return code template manager");
				}

				// For the owner with ID 1, Delete and New need CanEditPublicPackage rather than
				// CanEditPackage, and an owner ID of -1 gets neither.
				if (Owner.ID == 1)
				{
					if (RightsHelper.CanEditPublicPackage())
					{
						if (CanDelete)
							buttonList.Add("Delete");
						buttonList.Add("New");
					}
				}
				else if(Owner.ID != -1 &&
                        RightsHelper.CanEditPackage())
				{
					if (CanDelete)
						buttonList.Add("Delete");
					buttonList.Add("New");
					if (!buttonList.Contains("Return code template manager"))
						buttonList.Add("Return code template manager");
				}

				return (string[]) buttonList.ToArray(typeof(string));
			}
		}
		#endregion

        #region Drag and drop packages
        override protected DragDropEffects GetDragDropEffects(System.Windows.Forms.DragEventArgs e, TreeListNodeCollection nodes)
        {
            // Nodes whose owner ID is zero or negative never accept a drop.
            if (Owner.ID <= 0)
                return DragDropEffects.None;

            return base.GetDragDropEffects(e, nodes);
        }
        #endregion

		#region Copy-and-paste
		override public bool CanAcceptPaste
		{
			get
			{
				// Rejects a paste when there is no valid owner or the clipboard is empty, or when
				// a group would be pasted into itself or into one of its descendants.
				if (Owner.ID <= 0)
					return false;

				if (TreeListNode.CutCopyNodes == null)
					return false;


				foreach (TreeListNode node in TreeListNode.CutCopyNodes)
				{
					if (node is PackageGroup)
					{
						if (node.ID == ID) // Paste into self
							return false;

						// Walks up from the parent; for example, if group 7 is cut and this group
						// sits under 7, the walk finds parent ID 7 and refuses the paste.
						for(TreeListNode parent = Parent; parent != null; parent = parent.Parent)
							if(parent.ID == node.ID) // Paste into child-of-self
								return false;
					}
				}

				// If one of the objects to be cut is protected as a dependency,
				// check to see if it will move from one owner to another
				// If it will, do not allow this
				if (Owner.ID != 1 && IsCutting)
				{
					if (OneOfTheseNodesIsADependency(TreeListNode.CutCopyNodes))
						return false;
				}

				if (!AllowChildGroups && TreeListNode.CutCopyNodes.ContainsType(GroupType))
					return false;

				if (!AllowMembers && TreeListNode.CutCopyNodes.ContainsType(MemberType))
					return false;

				// The paste is allowed only if the user may edit packages of this owner and the
				// clipboard holds at least one member or group.
				if (RightsHelper.CanEditPackage((Owner as TreeListNodeEx).ID))
					return (TreeListNode.CutCopyNodes.ContainsType(MemberType) ||
                            TreeListNode.CutCopyNodes.ContainsType(GroupType));
				else
					return false;
			}
		}

		override protected bool CanItemPaste
		{
			get { return true; }
		}

		override protected bool CanItemDrag
		{
			// Only subgroups can be dragged; a top-level group under a non-package parent cannot.
			get { return Parent is PackageGroup; }
		}

		override public bool CanDelete
		{
			get 
			{
				// Read-only groups can never be deleted, and groups at level 0 or 1 cannot be
				// deleted either, so deletion is allowed only from level 2 down.
				if (_eCustomGroup.ExportableReadOnly)
					return false;

				if (Level > 1)
					return true;
				else
					return false;
			}
		}

		public override bool HasRight 
		{
			get 
			{
				// Both the base right and edit rights for this owner's ID are required.
				if (!base.HasRight)
					return false;

				return RightsHelper.CanEditPackage((Owner as TreeListNodeEx).ID);
			}
		}
		#endregion

		#region Paste Implementation
		/// <summary>
		/// Copies a group tree recursively: it creates a same-named subgroup under the parent,
		/// copies every package into it, then recurses into child groups.
		/// </summary>
		override protected void CopyGroup(CustomGroup parent, CustomGroup child)
		{
			CustomGroup newgroup = parent.NewGroup(child.Name);

			foreach (PackageNode node in child.Items)
			{
				// Passing false makes CreateNewMemberNode clone the package instead of reusing it.
				PackageNode newmem = (PackageNode)CreateNewMemberNode(((TreeListNode)node).ID, false);

				Package np = newmem.Package.FullPackage;

				// The copy is reassigned to the owner of the new group and committed without
				// validation before it is added as a member.
				np.ConsoleUserIdn = ((TreeListNode)newgroup.Owner).ID;
				np.CommitNoValidate();
				newgroup.NewMember(new PackageNode(PackageSummary.GetInstance(np)));
			}

			foreach (TreeListNode groupnode in child.Nodes)
			{
				if (groupnode is CustomGroup)
					CopyGroup(newgroup, (CustomGroup)groupnode);
			}
		}

		/// <summary>
		/// Used after a cut-paste: it refreshes the member rows of this group and, recursively, of
		/// every subgroup.
		/// </summary>
		override protected void UpdateGroup(CustomGroup group)
		{
			UpdateMembers((PackageGroup)group);

			foreach (TreeListNode groupnode in group.Nodes)
			{
				if (groupnode is CustomGroup)
					UpdateGroup((CustomGroup)groupnode);
			}
		}
		#endregion

		#region Dependency check functions
		void UpdateMembers(PackageGroup group)
		{
			// Updates the stored group membership rows for this group ID; the lookups below then
			// read the parent and grandparent IDs into newparentid.
			Package.UpdateGroupMembers(Global.ConnectionString, group.ID);

			int newparentid = 0;
			Business.CustomGroup.GetCustomGroupParent(Global.ConnectionString, group.ID, out newparentid);

			Business.CustomGroup.GetCustomGroupParent(Global.ConnectionString, newparentid, out newparentid);
		}

		/// <summary>
		/// Brings a pasted package into line with this group's owner and saves the result at the
		/// Basic level.
		/// </summary>
		override protected void OnAfterItemPaste(TreeListNode oldMember, TreeListNode newMember)
		{
			try
			{
				PackageNode p = (PackageNode)newMember;
				
				Package tmpPack = p.Package.FullPackage;
				
				// A save is needed when the owner differs or a LegacyApmGuid is set; the guid is
				// only cleared when the pasted node has a new ID, meaning a copy rather than a
				// move.
				if (tmpPack.ConsoleUserIdn != ((TreeListNode)Owner).ID ||
                    tmpPack.LegacyApmGuid != null)
				{
					tmpPack.ConsoleUserIdn = ((TreeListNode)Owner).ID;
                    if (oldMember.ID != newMember.ID)
                        tmpPack.LegacyApmGuid = null;
					tmpPack._PackageData.SaveToDB(DBLoadSaveLevel.Basic);
					p.Package = PackageSummary.GetInstance(tmpPack);
				}
			}
			catch (Exception exc)
			{
				// Failures are only shown as a warning, and the selection reset below still runs.
				MessageBox.Show(exc.Message, L10n.GetString("Error.MovingPackage"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}

			TreeView.SelectedNode = this; // Triggers any event handler hooked to change property of this group
		}
		#endregion

		#region Paste - Members
		/// <summary>
		/// Returns true as soon as one node would break a dependency: packages are checked with
		/// IsADependency, and groups are checked with CanPackageGroupMove.
		/// </summary>
		bool OneOfTheseNodesIsADependency(TreeListNodeCollection nodes)
		{
			foreach (TreeListNode node in nodes)
			{
				if (node is PackageNode)
				{
					if ((node as PackageNode).Package.FullPackage.IsADependency())
						return true;
				}
				else
				{
					if (node is PackageGroup)
					{
						try {
							// The last argument is true only when the moving group's owner differs
							// from this group's owner and the moving owner's ID is 1.
							if (!Business.CustomGroup.CanPackageGroupMove(Global.ConnectionString, (node as PackageGroup).ID, ID,
                                                                 ((TreeListNodeEx)(node as PackageGroup).Owner).ID,
                                                                 ((TreeListNodeEx)(node as PackageGroup).Owner).ID != ((TreeListNodeEx)Owner).ID &&
                                                                 ((TreeListNodeEx)(node as PackageGroup).Owner).ID == 1))
								return true;
						}
						catch (PackageDependencyException)
						{
							// A dependency exception during the check is treated as a blocking
							// dependency.
							return true;
						}
					}
				}
			}

			return false;
		}

		override protected ArrayList FillMembers()
		{
			ArrayList arrayList = new ArrayList();

			List<Exportable> list;
            // Groups marked "fake" or without a positive owner list every package in the database;
            // non-admin users see that list filtered through DBConsoleUser.GetMineAndPublic.
            if (_eCustomGroup.Guid == "fake" || _eCustomGroup.OwnerIDAsInt <= 0)
            {
                list = Exportable.EnumerateInDB(typeof(EPackage));
                if (!((TreeListNodeEx)Global.MainForm.User).IsAdmin)
                    list = DBConsoleUser.GetMineAndPublic(list);
            }
            else
            {
                list = _eCustomGroup.GetMembers();
            }
			foreach (EPackage em in list)
				arrayList.Add(new PackageNode(new PackageSummary(em)));
			
			return arrayList;
		}
		#endregion

		#region Group Functions
		/// <summary>
		/// Loads direct subgroups, starting from the owner's package root when this node has no
		/// positive ID, and returns an empty list if no such group exists.
		/// </summary>
		override public ArrayList FillGroups()
		{
			ECustomGroup parentGroup;
			ArrayList arrayList = new ArrayList();
			if (ID <= 0)
			{
				parentGroup = ECustomGroup.GetRoot(GroupMemberType.Package, ((TreeListNode)Owner).ID);
			}
			else
			{
				parentGroup = ECustomGroup.Find(ID);
			}

			if (parentGroup == null)
				return arrayList;

			List<ECustomGroup> groupsList = parentGroup.FindSubGroups();

			foreach (ECustomGroup g in groupsList)
			{
				// Each subgroup gets a User built from its own owner ID, which can differ from
				// this node's owner.
				arrayList.Add (new PackageGroup(g, new User(g.OwnerIDAsInt)));
			}

			return arrayList;
		}
        
		/// <summary>
		/// Builds a child group that takes on this node's tree, image and context-menu settings, so
		/// the whole subtree shows the same way, and then loads it with Refresh.
		/// </summary>
		override public CustomGroup Make(ECustomGroup g, User owner)
		{
			CustomGroup group = new PackageGroup(g, owner);

			((PackageGroup)group).ShowPackagesInTree = this._showMembersInTree;

			((PackageGroup)group).PackageGroupImageIndex = this._imageIndex;

			((PackageGroup)group).ShowGroupContextMenu = this._showContextMenu;

			group.Refresh();
			
			int newparentid = 0;
			Business.CustomGroup.GetCustomGroupParent(Global.ConnectionString, group.ID, out newparentid);

			// THIS IS THE GRANDPARENT OF THIS GROUP, WHICH WILL BE CHANGED, NOT THIS GROUP
			Business.CustomGroup.GetCustomGroupParent(Global.ConnectionString, newparentid, out newparentid);

			return group;
		}

		/// <summary>
		/// Cutting reuses the stored package as it is, while copying works on a clone and calls
		/// Remove on it, so the new node never shares the source's identity.
		/// </summary>
		override protected TreeListNode CreateNewMemberNode(int memberId, bool cutting)
		{
			Package source = new Package(Global.ConnectionString, memberId);

			if (!cutting)
			{
				source = source.Clone();
				source.Remove();
			}

			return new PackageNode(PackageSummary.GetInstance(source));
		}
		#endregion

		#region Implementation of abstract properties
		override protected GroupMemberType GroupMemberType
		{
			get { return GroupMemberType.Package; }
		}

		override protected System.Type GroupType
		{
			get { return typeof(PackageGroup); }
		}

		override protected Type MemberType
		{
			get { return typeof(PackageNode); }
		}

		bool _showMembersInTree = false;

		/// <summary>
		/// Read by the base class to decide whether package nodes appear in the tree as well as in
		/// the list.
		/// </summary>
		override protected bool ShowMembersInTree
		{
			get { return _showMembersInTree; }
		}

		/// <summary>
		/// Setting this property causes the control to add packages to the tree control
		/// </summary>
		public bool ShowPackagesInTree
		{
			set { _showMembersInTree = value; }
		}
		#endregion

		#region Implementation of abstract properties
		/// <summary>
		/// The same index serves for the normal and selected image, so a selected group looks the
		/// same.
		/// </summary>
		override protected int ImageIndex
		{
			get { return _imageIndex; }
		}

		/// <summary>
		/// Setting this property gives the PackageGroup the index of the image list it should use as its image.
		/// </summary>
		public int PackageGroupImageIndex
		{
			set { _imageIndex = value; }
		}

		override protected int SelectedImageIndex
		{
			get { return _imageIndex; }
		}
		#endregion

		#region Add member screen
		override protected string AddMemberMenuItem
		{
			get { return "MenuItem.AddPackageToGroup"; }
		}

		override protected TreeListNode AddMemberRootNode 
		{
			// Users who may edit public packages choose from all packages, with a flag set when
			// this owner's ID is 1, and everyone else only sees the SELF filter.
			get 
			{
                if (RightsHelper.CanEditPublicPackage())
                {
                    return new FilteredPackagesGroup(VIEW_FILTERS.ALL, ((TreeListNode)Owner).ID == 1);
                }
				else
                {
					return new FilteredPackagesGroup(VIEW_FILTERS.SELF);
                }
			}
		}

		override protected string MemberFormText
		{
			get { return L10n.GetString("Packages.MemberFormText"); }
		}

		/// <summary>
		/// Name of the table that holds the group-to-package rows.
		/// </summary>
		public override string MemberTable
		{
			get { return "CustomGroupPackage"; }
		}
		#endregion

		public string Title
		{
			get { return "Package group title"; }
		}

		public override void HandleAddMemberMenuClick(object sender, EventArgs e)
		{
			TreeListNode addMemberRootNode = AddMemberRootNode;
			// The picker root is refreshed before the dialog opens so that it lists current
			// packages.
			addMemberRootNode.Refresh();

			AddMemberForm addMemberForm = new AddMemberForm( addMemberRootNode );
			addMemberForm.ImageList = TreeView.ImageList;
			addMemberForm.Text = MemberFormText;
			addMemberForm.ImageList = TreeListControl.ViewImageList;

			if ( DialogResult.OK == addMemberForm.ShowDialog() )
			{
				foreach(TreeListNode listItem in addMemberForm.SelectedMembers)
				{
					try
					{
						// Each chosen package runs Remove before AddToGroup with this group's ID,
						// and the list node then gets a fresh summary.
						Package p = ((PackageNode)listItem).Package.FullPackage;
						p.Remove();
						p.AddToGroup(ID);
						((PackageNode)listItem).Package = PackageSummary.GetInstance(p);
					}
					catch(DuplicateNameException)
					{
						//ignore
					}	
				}
				// Membership rows are updated once after the loop, and Refresh reloads the group
				// so the added packages appear.
				UpdateMembers(this);
				Refresh();
			}
			addMemberForm.Dispose();
		}
    }
}
