/*
 * Shows distribution packages in a tree-list under one static root node, with a toolbar whose
 * buttons depend on the current selection and on the user's rights. The constructor must run its
 * steps in order: InitializeComponent creates the controls, InitializeTreeView builds and
 * refreshes the root and hooks the list-selection handler, InitializeToolBar sets tags, tooltips,
 * images and menu texts, and UpdateToolBarButtons sets the first enabled state. Toolbar clicks are
 * matched by button reference, and package actions are handed to the selected PackageNode. New and
 * edited packages go through a PackagePanelManager shown in a modal property-sheet dialog. The
 * static helpers can be called without a form instance, but they use the static _rootNode, which
 * belongs to whichever form was built last.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Resources;
using System.Text;

using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.WinConsole.Tools;
using WarningException = CyviVia.ManagementSuite.SoftwareDistribution.Business.WarningException;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager
{        
	/// <summary>
	/// RefreshPackages is public and uses the same selection-based refresh as the refresh button,
	/// so outside callers only refresh what is selected in the tree.
	/// </summary>
	public class PackageManagerForm : ToolForm, IPackageManager
	{
        /// <summary>
        /// These rights properties ask RightsHelper on every read and cache nothing, so each
        /// UpdateToolBarButtons call sees the current rights.
        /// </summary>
        protected bool CanDeployPackages
        {
            get
            {
                return RightsHelper.CanDeployPackage();
            }
        }

        protected bool CanEditPackages
        {
            get
            {
                return RightsHelper.CanEditPackage();
            }
        }

        protected bool CanEditPublicPackages
        {
            get
            {
                return RightsHelper.CanEditPublicPackage();
            }
        }

        /// <summary>
        /// Refreshes only the node selected in the tree, not the whole tree; with no tree selection
        /// it does nothing.
        /// </summary>
        public void RefreshPackages()
        {
            RefreshSelectedNode();
        }

		private System.Windows.Forms.ToolBar toolBar;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList toolBarImageList;
		private System.Windows.Forms.ToolBarButton refreshButton;
		private System.Windows.Forms.ToolBarButton SeperatorOne;
		private System.Windows.Forms.ToolBarButton deleteButton;
		private System.Windows.Forms.ToolBarButton newPackageButton;
		private System.Windows.Forms.ContextMenu newPackageDropDownMenu;
		private System.Windows.Forms.MenuItem newMacintoshPackage;
		private System.Windows.Forms.MenuItem newMSIPackage;
		private System.Windows.Forms.MenuItem newESWDPackage;
		private System.Windows.Forms.MenuItem newGenericExePackage;
		private System.Windows.Forms.MenuItem newBatchFilePackage;
		private CyviVia.ManagementSuite.WinConsole.TreeListControl treeListControl;
		private System.Windows.Forms.ToolBarButton copyButton;
		/// <summary>
		/// Static, so all instances and the static dialog helpers share it; each new form replaces
		/// it in InitializeTreeView.
		/// </summary>
		private static RootNode _rootNode;
        private System.Windows.Forms.ToolBarButton propertiesButton;
        private System.Windows.Forms.ToolBarButton separatorTwo;
        private System.Windows.Forms.ToolBarButton _clearHashesPackageToolbarButton;
        private System.Windows.Forms.ToolBarButton createScheduledTaskButton;
        private MenuItem newLinuxPackage;
        private System.Windows.Forms.ToolBarButton packageReturnCodeTemplateManagerButton;
        private System.Windows.Forms.MenuItem newVirtualAppMenuItem;
        private System.Windows.Forms.MenuItem newWindowsScriptPkgItem;
        private System.Windows.Forms.MenuItem newPowerShellPackage;
        private System.Windows.Forms.ToolBarButton HelpBtn;

		public PackageManagerForm()
		{
			// Must come first, because every later step uses the controls created here.
			InitializeComponent();

			// Define the form's title
			this.Text = L10n.GetString( "Tab.DistributionPackages" );

			// Initialize objects
			InitializeTreeView();
			InitializeToolBar();
			// Sets the initial button state; with nothing selected, only the return-code template
			// button can be enabled, and only if the user has package edit rights.
			UpdateToolBarButtons();
		}


		// **************** BEGIN TOOLBAR CODE **************** 
		protected void InitializeToolBar()
		{
            // Tags are set here from ToolBarTags, but toolBar_ButtonClick compares button
            // references, so a Tag value only matters to code that reads Tag; HelpBtn gets no Tag.
            newPackageButton.Tag = ToolBarTags.NewTag;
			newPackageButton.ToolTipText = L10n.GetString("ToolBar.NewPackage");

			refreshButton.Tag = ToolBarTags.RefreshTag;
			refreshButton.ToolTipText = L10n.GetString( "ToolBar.Refresh" );

			deleteButton.Tag = ToolBarTags.DeleteTag;
			deleteButton.ToolTipText = L10n.GetString( "ToolBar.Delete" );

			// The literal "Copy" has the same value as ToolBarTags.CopyTag.
			copyButton.Tag = "Copy";
			copyButton.ToolTipText = L10n.GetString( "ToolBar.Copy" );

            propertiesButton.Tag = ToolBarTags.PropertiesTag;
			propertiesButton.ToolTipText = L10n.GetString( "ToolBar.Properties" );
            
            createScheduledTaskButton.ToolTipText = L10n.GetString("ToolBar.CreateScheduledTask");
            createScheduledTaskButton.Tag = ToolBarTags.CreateScheduledTask;

            packageReturnCodeTemplateManagerButton.ToolTipText = L10n.GetString("ToolBar.ReturnCodeTemplateManager");
            packageReturnCodeTemplateManagerButton.Tag = ToolBarTags.PackageReturnCodeTemplateManager;

            HelpBtn.ToolTipText = L10n.GetString("ToolBar.Help");

            // Each image's index in the list follows the order of the Add calls in
            // LoadToolbarImageList, so reordering those calls changes which image a given index
            // shows.
            LoadToolbarImageList();
            // "Refresh" is the same string as ToolBarTags.RefreshTag, the tag given to
            // refreshButton above.
            treeListControl.FixedToolBarButtons = new string[] { "Refresh" };
            
            _clearHashesPackageToolbarButton.ToolTipText = L10n.GetString("ToolBar.ClearFileHashes");
            _clearHashesPackageToolbarButton.Tag = ToolBarTags.ClearHashes;

            newMacintoshPackage.Text = L10n.GetString("ToolBar.NewPackage.Macintosh");
            newMSIPackage.Text = L10n.GetString("ToolBar.NewPackage.MSI");
            newESWDPackage.Text = L10n.GetString("ToolBar.NewPackage.ESWD");
            newGenericExePackage.Text = L10n.GetString("ToolBar.NewPackage.GenericExe");
            newBatchFilePackage.Text = L10n.GetString("ToolBar.NewPackage.BatchFile");

            newLinuxPackage.Text = L10n.GetString("ToolBar.NewPackage.Linux");
            newVirtualAppMenuItem.Text = L10n.GetString("ToolBar.NewPackage.Thinstall");
            newWindowsScriptPkgItem.Text = L10n.GetString("ToolBar.NewPackage.WSH");
            newPowerShellPackage.Text = L10n.GetString("ToolBar.NewPackage.PowerShell");
        }

		protected void LoadToolbarImageList()
		{
			// Image paths are built by plain concatenation under the application's startup folder,
			// so each file must sit in that subfolder.
			string ResourcePath = Application.StartupPath + @"\resources\softwaredistribution\";

			// These settings replace the designer's 8-bit depth and Transparent colour: images are
			// 18 by 18 pixels at 32 bits, and magenta pixels are drawn as transparent.
			toolBarImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			toolBarImageList.TransparentColor = System.Drawing.Color.Magenta;
			toolBarImageList.ImageSize = new System.Drawing.Size(18, 18);

			try
			{
				// Clearing first means a second call does not add duplicates and shift the image
				// indexes.
				toolBarImageList.Images.Clear();
				
				// New Package
				using(Bitmap image = new Bitmap(ResourcePath + "swdNewPackage.bmp")) toolBarImageList.Images.Add(new Bitmap(image));

				// Delete Package
				using(Bitmap image = new Bitmap(ResourcePath + "delete.bmp" )) toolBarImageList.Images.Add(new Bitmap(image));

                // Copy Package
				using(Bitmap image = new Bitmap(ResourcePath + "CopyfromClipboard.bmp" )) toolBarImageList.Images.Add(new Bitmap(image));
                
                // Properties
				using(Bitmap image = new Bitmap(ResourcePath + "Properties.bmp" )) toolBarImageList.Images.Add(new Bitmap(image));

                //Refresh
				using(Bitmap image = new Bitmap(ResourcePath + "refresh.bmp" )) toolBarImageList.Images.Add(new Bitmap(image));

                //Remove Hashes
                using(Bitmap image = new Bitmap(ResourcePath + "clearHash.bmp")) toolBarImageList.Images.Add(new Bitmap(image));
                
                //Create Scheduled Task
                using(Bitmap image = new Bitmap(ResourcePath + "createnewtask.bmp")) toolBarImageList.Images.Add(new Bitmap(image));

                //Return Code Mapping Templates
                using(Bitmap image = new Bitmap(ResourcePath + "ReturnCodeTemplateManager.bmp")) toolBarImageList.Images.Add(new Bitmap(image));
                
                //Help
                using(Bitmap image = new Bitmap(ResourcePath + "help.bmp")) toolBarImageList.Images.Add(new Bitmap(image));
            }
            catch(Exception e)
            {
                // If a bitmap fails to load, for example because its file is missing, the error is
                // logged and loading stops; images added before the failure stay and later ones
                // are absent.
                RollingLog.Log(e.Message);
            }								
		}

	
		// **************** END TOOLBAR CODE **************** 
		protected void InitializeTreeView()
		{
			treeListControl.ViewImageList = PackageImages.LoadTreeViewImageList();

			treeListControl.TreeView.Nodes.Clear();
			// Each console user's and the public package root (My packages, Public packages), as
			// the core's setup makes them: the task sheet's package page lists the packages under them.
			Business.CustomGroup.AddDefaultCustomPackageGroups( Global.ConnectionString );
			// Replaces the shared static root, so the static dialog helpers from then on select
			// packages in this form's tree.
			_rootNode = new RootNode( L10n.GetString( "RootNode.Packages" ) );
			treeListControl.SetRootTreeNodes( new TreeListNode[] { _rootNode } );
			treeListControl.TreeView.ShowPlusMinus = true;
			treeListControl.TreeView.ShowRootLines = true;
			
			// Add a listView SelectedIndexChanged event handler
			treeListControl.ListView.SelectedIndexChanged += new System.EventHandler( listSelectionChanged);
			
			// kick off the first refresh
			_rootNode.Refresh();
			// Refresh comes before Expand, so the root's children are loaded when it opens.
			_rootNode.Expand();		
		}


		private void RefreshSelectedNode()
		{

            if (treeListControl.TreeView.SelectedNode != null)
            {
                TreeListNode node = treeListControl.TreeView.SelectedNode;
                
                // Custom groups are refreshed through TriggerGroupRefresh with both flags true,
                // not through the plain node Refresh used for every other node.
                if (node is WinConsole.Groups.CustomGroup)
                {
                    ((WinConsole.Groups.CustomGroup)node).TriggerGroupRefresh(true, true);
                }
                else
                {
                    node.Refresh();
                }
            }
            else if (treeListControl.ListView.Focused && (treeListControl.TreeView.SelectedNode != null))
            {
                    treeListControl.TreeView.SelectedNode.Refresh();
            }
		}

        /// <summary>
        /// The base form's refresh hook follows the same selection-based path as the refresh
        /// button.
        /// </summary>
        protected override void  OnRefresh()
        {
 	         RefreshSelectedNode();
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

	    #region Windows Form Designer generated code
        private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PackageManagerForm));
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.newPackageButton = new System.Windows.Forms.ToolBarButton();
			this.newPackageDropDownMenu = new System.Windows.Forms.ContextMenu();
			this.newMacintoshPackage = new System.Windows.Forms.MenuItem();
			this.newMSIPackage = new System.Windows.Forms.MenuItem();
			this.newESWDPackage = new System.Windows.Forms.MenuItem();
			this.newGenericExePackage = new System.Windows.Forms.MenuItem();
			this.newBatchFilePackage = new System.Windows.Forms.MenuItem();
            this.newLinuxPackage = new System.Windows.Forms.MenuItem();
            this.newVirtualAppMenuItem = new System.Windows.Forms.MenuItem();
            this.newWindowsScriptPkgItem = new System.Windows.Forms.MenuItem();
            this.newPowerShellPackage = new System.Windows.Forms.MenuItem();
			this.deleteButton = new System.Windows.Forms.ToolBarButton();
			this.copyButton = new System.Windows.Forms.ToolBarButton();
			this.propertiesButton = new System.Windows.Forms.ToolBarButton();
			this.SeperatorOne = new System.Windows.Forms.ToolBarButton();
			this.refreshButton = new System.Windows.Forms.ToolBarButton();
			this.separatorTwo = new System.Windows.Forms.ToolBarButton();
            this._clearHashesPackageToolbarButton = new System.Windows.Forms.ToolBarButton();
            this.createScheduledTaskButton = new System.Windows.Forms.ToolBarButton();
            this.packageReturnCodeTemplateManagerButton = new System.Windows.Forms.ToolBarButton();
            this.HelpBtn = new System.Windows.Forms.ToolBarButton();
			this.toolBarImageList = new System.Windows.Forms.ImageList(this.components);
            this.treeListControl = new CyviVia.ManagementSuite.WinConsole.TreeListControl();
            this.SuspendLayout();
            // 
            // toolBar
            // 
            resources.ApplyResources(this.toolBar, "toolBar");
            this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.newPackageButton,
            this.deleteButton,
            this.copyButton,
            this.propertiesButton,
            this.SeperatorOne,
            this.refreshButton,
            this.separatorTwo,
            this._clearHashesPackageToolbarButton,
            this.createScheduledTaskButton,
            this.packageReturnCodeTemplateManagerButton,
            this.HelpBtn});
            this.toolBar.ImageList = this.toolBarImageList;
            this.toolBar.Name = "toolBar";
            this.toolBar.TabStop = true;
            this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
            // 
            // newPackageButton
            // 
            this.newPackageButton.DropDownMenu = this.newPackageDropDownMenu;
            resources.ApplyResources(this.newPackageButton, "newPackageButton");
            this.newPackageButton.Name = "newPackageButton";
            this.newPackageButton.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
            // 
            // newPackageDropDownMenu
            // 
            this.newPackageDropDownMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.newMacintoshPackage,
            this.newMSIPackage,
            this.newESWDPackage,
            this.newGenericExePackage,
            this.newBatchFilePackage,
            this.newLinuxPackage,
            this.newVirtualAppMenuItem,
            this.newWindowsScriptPkgItem,
            this.newPowerShellPackage});
            // 
            // newMacintoshPackage
            // 
            this.newMacintoshPackage.Index = 0;
            resources.ApplyResources(this.newMacintoshPackage, "newMacintoshPackage");
            this.newMacintoshPackage.Click += new System.EventHandler(this.newMacintoshPackage_Click);
            // 
            // newMSIPackage
            // 
            this.newMSIPackage.Index = 1;
            resources.ApplyResources(this.newMSIPackage, "newMSIPackage");
            this.newMSIPackage.Click += new System.EventHandler(this.newMSIPackage_Click);
            // 
            // newESWDPackage
            // 
            this.newESWDPackage.Index = 2;
            resources.ApplyResources(this.newESWDPackage, "newESWDPackage");
            this.newESWDPackage.Click += new System.EventHandler(this.newESWDPackage_Click);
            // 
            // newGenericExePackage
            // 
            this.newGenericExePackage.Index = 3;
            resources.ApplyResources(this.newGenericExePackage, "newGenericExePackage");
            this.newGenericExePackage.Click += new System.EventHandler(this.newGenericExePackage_Click);
            // 
            // newBatchFilePackage
            // 
            this.newBatchFilePackage.Index = 4;
            resources.ApplyResources(this.newBatchFilePackage, "newBatchFilePackage");
            this.newBatchFilePackage.Click += new System.EventHandler(this.newBatchFilePackage_Click);
            // 
            // newLinuxPackage
            // 
            this.newLinuxPackage.Index = 5;
            resources.ApplyResources(this.newLinuxPackage, "newLinuxPackage");
            this.newLinuxPackage.Click += new System.EventHandler(this.newLinuxPackage_Click);
            // 
            // newVirtualAppMenuItem
            // 
            this.newVirtualAppMenuItem.Index = 6;
            resources.ApplyResources(this.newVirtualAppMenuItem, "newVirtualAppMenuItem");
            this.newVirtualAppMenuItem.Click += new System.EventHandler(this.newVirtualAppMenuItem_Click);
            // 
            // newWindowsScriptPkgItem
            // 
            this.newWindowsScriptPkgItem.Index = 7;
            resources.ApplyResources(this.newWindowsScriptPkgItem, "newWindowsScriptPkgItem");
            this.newWindowsScriptPkgItem.Click += new System.EventHandler(this.newWindowsScriptPkgItem_Click);
            // 
            // newPowerShellPackage
            // 
            this.newPowerShellPackage.Index = 8;
            resources.ApplyResources(this.newPowerShellPackage, "newPowerShellPackage");
            this.newPowerShellPackage.Click += new System.EventHandler(this.newPowerShellPackage_Click);
            // 
            // deleteButton
            // 
            resources.ApplyResources(this.deleteButton, "deleteButton");
            this.deleteButton.Name = "deleteButton";
            // 
            // copyButton
            // 
            resources.ApplyResources(this.copyButton, "copyButton");
            this.copyButton.Name = "copyButton";
            // 
            // propertiesButton
            // 
            resources.ApplyResources(this.propertiesButton, "propertiesButton");
            this.propertiesButton.Name = "propertiesButton";
            // 
            // SeperatorOne
            // 
            this.SeperatorOne.Name = "SeperatorOne";
            this.SeperatorOne.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // refreshButton
            // 
            resources.ApplyResources(this.refreshButton, "refreshButton");
            this.refreshButton.Name = "refreshButton";
            // 
            // separatorTwo
            // 
            this.separatorTwo.Name = "separatorTwo";
            this.separatorTwo.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // _clearHashesPackageToolbarButton
            // 
            resources.ApplyResources(this._clearHashesPackageToolbarButton, "_clearHashesPackageToolbarButton");
            this._clearHashesPackageToolbarButton.Name = "_clearHashesPackageToolbarButton";
            // 
            // createScheduledTaskButton
            // 
            resources.ApplyResources(this.createScheduledTaskButton, "createScheduledTaskButton");
            this.createScheduledTaskButton.Name = "createScheduledTaskButton";
            // 
            // packageReturnCodeTemplateManagerButton
            // 
            resources.ApplyResources(this.packageReturnCodeTemplateManagerButton, "packageReturnCodeTemplateManagerButton");
            this.packageReturnCodeTemplateManagerButton.Name = "packageReturnCodeTemplateManagerButton";
            // 
            // HelpBtn
            // 
            resources.ApplyResources(this.HelpBtn, "HelpBtn");
            this.HelpBtn.Name = "HelpBtn";
            // 
            // toolBarImageList
            // 
            this.toolBarImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this.toolBarImageList, "toolBarImageList");
            this.toolBarImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // treeListControl
            // 
            this.treeListControl.CanKeyboardPaste = true;
            resources.ApplyResources(this.treeListControl, "treeListControl");
            this.treeListControl.FixedToolBarButtons = new string[0];
            this.treeListControl.Name = "treeListControl";
            this.treeListControl.ToolBar = this.toolBar;
            this.treeListControl.ViewImageList = null;
            // 
            // PackageManagerForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.treeListControl);
            this.Controls.Add(this.toolBar);
            this.Name = "PackageManagerForm";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        // **************** BEGIN TREELIST EVENTS ****************
        private int GetSelectedUser()
        {
            // Only the first selected list node is checked: a PackageGroup yields its
            // ConsoleUserIdn, and anything else falls back to the logged-in console user's ID.
            TreeListNodeCollection nodes = treeListControl.SelectedNodes;
            if (nodes != null && nodes.Count>0)
            {
                TreeListNode node = nodes[0];
                if (node is PackageGroup)
                    return (node as PackageGroup).ConsoleUserIdn;
            }
            return Global.MainForm.User.ID;
        }

        private PackageGroup GetSelectedGroup()
        {
            // With no list selection, the tree's selected node is wrapped as a one-node
            // collection, so a group chosen only in the tree still counts.
            TreeListNodeCollection nodes = treeListControl.SelectedNodes;
            if (nodes == null || nodes.Count == 0)
                nodes = new TreeListNodeCollection(treeListControl.TreeView.SelectedNode);

            if (nodes != null && nodes.Count > 0)
            {
                TreeListNode node = nodes[0];
                if (node is PackageGroup)
                    return node as PackageGroup;
                // If the first list node is not a group, the tree's selected node is tried next,
                // so a package selected inside a group still resolves to that group.
                if (treeListControl.TreeView.SelectedNode is PackageGroup)
                    return treeListControl.TreeView.SelectedNode as PackageGroup;
            }
            return null;
        }

        private bool IsPackageNodeSelected()
        {
            try
            {
                // Only the first selected node is tested; any exception thrown while reading the
                // selection is treated as "no package selected".
                if (treeListControl.SelectedNodes.Count <= 0)
                {
                    return false;
                }
                else
                {
                    return treeListControl.SelectedNodes[0] is PackageNode;
                }
            }
            catch (Exception)
            {
                return false;
            }
            
        }

        private void listSelectionChanged(object sender, System.EventArgs args)
        {
            UpdateToolBarButtons();
        }

        private void UpdateToolBarButtons()
        {
            // Exactly one node must be selected, so selecting two packages makes this false and
            // disables properties, copy, clear-hashes and scheduling.
            bool hasPackageSelected = treeListControl.SelectedNodes.Count == 1
                && treeListControl.SelectedNodes[0] is PackageNode;

            propertiesButton.Enabled = hasPackageSelected;
            copyButton.Enabled = hasPackageSelected && this.CanEditPackages;
            _clearHashesPackageToolbarButton.Enabled = hasPackageSelected;
            createScheduledTaskButton.Enabled = hasPackageSelected && this.CanDeployPackages;
            // This button depends only on rights, not on the selection, because the template
            // manager does not act on a particular package.
            packageReturnCodeTemplateManagerButton.Enabled = (this.CanEditPackages || this.CanEditPublicPackages);
        }

        private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            // Each branch handles its button and returns; the order of the checks does not matter,
            // because each compares against a different button.
            if (refreshButton == e.Button)
            {
                RefreshSelectedNode();
                return;
            }

            if (deleteButton == e.Button)
            {
				// Both menu-item keys are passed to the tree-list control's context-menu handling,
				// so one button covers removing and deleting.
				treeListControl.ExecuteWinContextMenuItem(new string[] {
					"MenuItem.Remove",
					"MenuItem.Delete" });
                return;
            }

            // New Package
            if ( newPackageButton == e.Button )
			{
				// The drop-down opens at the top-left corner of the tree-list control, not under
				// the clicked button.
				newPackageDropDownMenu.Show( treeListControl, new Point( 0, 0 ) );
                return;
			}

            // Copy
			if ( copyButton == e.Button )
			{
                // A selected package is copied directly; any other selection is passed to the
                // context menu's Copy item.
                if(IsPackageNodeSelected())
                {
                    PackageNode node = (treeListControl.SelectedNodes[0]) as PackageNode;
                    node.Copy();
                }
				else
				{
				    treeListControl.ExecuteWinContextMenuItem(new string[] { "MenuItem.Copy" });
				}

                return;
			}

            // Properties
            if (propertiesButton == e.Button)
            {
                // The selection is checked again even though the button is enabled only for a
                // single package, so the cast below never sees a non-package node.
                if (IsPackageNodeSelected())
                {
                    PackageNode node = (PackageNode)treeListControl.SelectedNodes[0];                    
                    node.Properties();
                }
                return;
            }

            // Clear File Hashes
            if (_clearHashesPackageToolbarButton == e.Button)
            {
                if (IsPackageNodeSelected())
                {
                    PackageNode node = (PackageNode)treeListControl.SelectedNodes[0];
                    node.ClearHashes();
                }
                return;
            }

            // Create Scheduled Task
            if (createScheduledTaskButton == e.Button)
            {
                if (IsPackageNodeSelected())
                {
                    PackageNode node = (PackageNode)treeListControl.SelectedNodes[0];
                    // The schedule handler receives null for sender and event arguments.
                    node.HandleSchedulePackage(null, null);
                }
                return;
            }

            // Return Code Template Manager
            if (packageReturnCodeTemplateManagerButton == e.Button)
            {
                // Opens the template manager modally from the instance returned by GetInstance.
                ReturnCodeMappingTemplateManager.GetInstance().ShowDialog();
                return;
            }

            // Help
            if (HelpBtn == e.Button)
            {
                LaunchHelp();
                return;
            }

            // Reached only for a button that has no branch above.
            throw new ArgumentException(); 
        }

        private void LaunchHelp()
        {
            // Show the corresponding help
            HelpApi.Help.ShowHelp(HelpIDs.ViewPackages);
        }
       
		/// <summary>
		/// Links the manager and the dialog both ways, loads the property-sheet layout XML chosen
		/// by the package type, and shows it modally. After it closes, a committed package is
		/// selected in the tree through the shared static root.
		/// </summary>
		private static void LaunchPackagePropertyDialog(PackagePanelManager manager)
		{
			ldPropertySheet.ldPropertySheetDialog  dialog = new ldPropertySheet.ldPropertySheetDialog();

			manager.Dialog = dialog;
			dialog.panelManager = manager;
			dialog.Text = PackageTypes.PackagePropertiesTitle(manager.Type);

			// Load the property sheet layout for the package type
			dialog.LoadXMLFile( Application.StartupPath + @"\resources\SoftwareDistribution\" + PackageTypes.PackageTypeXMLFile(manager.Type) );

			// Add the sheet title
			dialog.SheetTitle = L10n.GetString( "Label.DistributionPackageProperties" ) ;

			// Add the sheet image
			dialog.SetSheetTitleImage( Application.StartupPath +  @"\resources\SoftwareDistribution\swdHeader696.bmp" );
		
			// Show the dialog
			dialog.ShowDialog();

            if (manager.Committed)
            {
                _rootNode.SelectPackage(manager.ConsoleUserIdn, manager.Type, manager.Name);
            }

			// The manager's reference to the dialog is cleared before the dialog is closed, so it
			// no longer points to a closed dialog.
			manager.Dialog = null;
			dialog.CloseDialog();
			GC.Collect();
		}

		internal static bool EditPackage(Package package)
		{
			// Edits an existing package loaded by its Id; the result tells the caller whether the
			// user committed changes.
			PackagePanelManager manager = new PackagePanelManager( CyviVia.ManagementSuite.WinConsole.Global.ConnectionString, package.Id );
			PackageManagerForm.LaunchPackagePropertyDialog( manager );
			return manager.Committed;
		}

		internal static Package NewPackage(TYPES type, int userIdn, int group)
		{
			// A user ID of zero or below means the logged-in console user; for example, 0 becomes
			// Global.MainForm.User.ID before the existence check.
			if (userIdn <= 0)
			    userIdn = Global.MainForm.User.ID;
			if (!User.UserExists(userIdn))
			{
			    ShowWarning(L10n.GetString("Error.UserDoesNotExist"));
                // The whole tree is refreshed after the warning, so it no longer shows the user
                // that could not be found.
                RootNode.RefreshAll();
			    return null;
			}
			PackagePanelManager manager = new PackagePanelManager( CyviVia.ManagementSuite.WinConsole.Global.ConnectionString);
			manager.Type = type;
			manager.Name = manager.DefaultName;
			manager.Description = string.Empty;
			manager.ConsoleUserIdn = userIdn;
			PackageManagerForm.LaunchPackagePropertyDialog( manager );
			// The manager is returned as the Package whether or not the dialog was committed, so
			// callers must check Committed themselves.
			return manager;
		}

		private bool PublishPackages()
		{
			bool taskInstalled = false;
			SNAPIN_DATA SnapinData;
			// An exeid of -1 means no snapin was found; if it is still -1 after the lookup and
			// registration attempt, no task is created and the method returns false.
			SnapinData.exeid = -1;

			// Every field is assigned because a struct passed by ref to AddTaskConfiguration must
			// be definitely assigned in C#.
			TASK_CFG_DATA TaskConfigData;
			TaskConfigData.cfgid = 0;
			TaskConfigData.exeid = 0;
			TaskConfigData.szCfgName = null;
			TaskConfigData.szExeName = null;
			TaskConfigData.szDescription = null;
			TaskConfigData.TaskAutoExpireDurationSeconds = 0;
			TaskConfigData.sParams = null;
			TaskConfigData.scheduleData = null;
			TaskConfigData.EngineName = null;

			TaskApi api = new TaskApi();
			string taskName = L10n.GetString( "Packages.PublishTaskName" );

			try
			{
				if ( !api.FindSnapin( "Replication", out SnapinData ) )
				{
					// If the snapin is missing it is registered and then looked up again to get
					// its exeid.
					if ( api.RegisterTaskSnapin( "Replication", "Replicator.exe", "NO TARGETS" ) )
					{
						api.FindSnapin( "Replication", out SnapinData );
					}
				}

				// verify the snapin
				if ( SnapinData.exeid != -1 )
				{
					// add the taskconfig
					TaskConfigData.exeid    = SnapinData.exeid;
					TaskConfigData.szCfgName = taskName;	
					// The trailing "\0" ends the parameter string inside the byte array.
					TaskConfigData.sParams = System.Text.Encoding.ASCII.GetBytes("Publish\0");

					TaskConfigData.cfgid = api.AddTaskConfiguration( TaskConfigData );

					// A cfgid above zero means the configuration was added; otherwise no task is
					// created.
					if ( TaskConfigData.cfgid > 0 )
					{
                        ETask eTask = new ETask();
						eTask.cfgid			= TaskConfigData.cfgid;
						eTask.taskName		= taskName;
						eTask.taskStatus	= CyviVia.ManagementSuite.Database.STATUS.ENABLED;
						eTask.timeNextStart	= DateTime.Now;
						eTask.Modify();

						// Success means Modify gave the task a non-zero taskid.
						taskInstalled = ( eTask.taskid != 0 );
						// The scheduler is looked up by its full type name; the "as" cast gives
						// null when that tool is unavailable, and then the selection step is
						// skipped.
						IScheduler taskScheduler = FormMain.GetTool( "CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.TaskSchedulerForm" ) as IScheduler;
						if( taskScheduler != null )
						{
							taskScheduler.SelectTask( eTask.taskid );
						}
					}
				}
			}
			catch( Exception e )
			{

                // Any failure is shown to the user, and the method then returns false unless the
                // task was already installed.
                System.Windows.Forms.MessageBox.Show(e.Message);
			}
			return taskInstalled;
		}

		private void NewPackage(TYPES type)
		{
            // When no group is selected, GetSelectedUser makes the same first-node group check and
            // so falls back to the logged-in user, so the new package is created for that user
            // with group 0.
            PackageGroup node = GetSelectedGroup();
            if (node == null)
            {
                NewPackage(type, GetSelectedUser(), 0);                
            }
            else
            {
                node.HandleNewPackage(type);
            }            
		}

		/// <summary>
		/// Each menu handler only maps its item to a TYPES value; the Windows script item maps to
		/// TYPES.ScriptPackage.
		/// </summary>
		private void newMacintoshPackage_Click(object sender, System.EventArgs e)
		{
            NewPackage(TYPES.Macintosh);
		}
		private void newMSIPackage_Click(object sender, System.EventArgs e)
		{
            NewPackage(TYPES.MSI);
		}

		private void newESWDPackage_Click(object sender, System.EventArgs e)
		{
            NewPackage(TYPES.ESWD);
		}

		private void newGenericExePackage_Click(object sender, System.EventArgs e)
		{
            NewPackage(TYPES.GenericExe);
		}

		private void newBatchFilePackage_Click(object sender, System.EventArgs e)
		{
            NewPackage(TYPES.BatchFile);
		}

        private void newLinuxPackage_Click(object sender, System.EventArgs e)
        {
            NewPackage(TYPES.Linux);
        }

        private void newPowerShellPackage_Click(object sender, EventArgs e)
        {
            NewPackage(TYPES.PowerShell);
        }

        /// <summary>
        /// Errors and warnings both use the localized package tab title as the message box caption.
        /// </summary>
        internal static void ShowError(string message)
        {
            MessageBox.Show(message, L10n.GetString("Tab.DistributionPackages"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        internal static void ShowWarning(string message)
        {
            MessageBox.Show(message, L10n.GetString("Tab.DistributionPackages"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Validation failures show as errors and WarningException as warnings, each with only the
        /// message; any other exception goes to the error form, which also receives the exception
        /// itself.
        /// </summary>
        internal static void HandleException(Exception ex)
        {
            if (ex is ValidationException)
            {
                PackageManagerForm.ShowError(ex.Message);
            }
            else if (ex is WarningException)
            {
                PackageManagerForm.ShowWarning(ex.Message);
            }
            else
            {
                Errors.ErrorForm.ShowError(ex, ex.Message);
            }
        }

        private void newVirtualAppMenuItem_Click(object sender, EventArgs e)
        {
            NewPackage(TYPES.VirtualApp);
        }

        private void newWindowsScriptPkgItem_Click(object sender, EventArgs e)
        {
            NewPackage(TYPES.ScriptPackage);
        }

        /// <summary>
        /// Toolbar Tag values are plain strings; the return-code template manager's value contains
        /// spaces, unlike the others.
        /// </summary>
        public class ToolBarTags
        {
            public const string RefreshTag = "Refresh";
            public const string DeleteTag = "Delete";
            public const string CloneTag = "Clone";
            public const string PropertiesTag = "Properties";
            public const string NewTag = "New";
            public const string ClearHashes = "ClearHashes";
            public const string RenameTag = "Rename";
            public const string CopyTag = "Copy";
            public const string PublishTag = "Publish";
            public const string CreateScheduledTask = "CreateScheduledTask";
            public const string PackageReturnCodeTemplateManager = "Return code template manager";
            public const string Helptag = "Help";
        }
	}
    
}
