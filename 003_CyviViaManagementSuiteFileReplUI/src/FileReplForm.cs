/*
 * Hosts the file replication tool panel: a toolbar, a schedule drop-down menu and a tree-with-list
 * control whose single root is a preferred servers node. Most toolbar buttons forward to the
 * context menu of the current selection through the tree-list control, and EnableButtons mirrors
 * that menu's enabled items onto the buttons each time the tree or list selection changes. A
 * static reference keeps one live panel: initializing a new one closes and disposes the previous
 * one, and the periodic job-list update reaches the panel through that reference. RefreshTree
 * rebuilds the tree while keeping expansion, the selected node and the focused list item. A
 * 15-second timer runs only while the form has focus, and only patches the list when a jobs node
 * is selected.
 */
#region namespaces

using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Resources;
using CyviVia.ManagementSuite;
using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Tools;
using CyviVia.ManagementSuite.WinConsole.Groups;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.FileReplBiz;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.FileReplUI.PreferredServers;

#endregion namespaces

namespace CyviVia.ManagementSuite.FileReplUI
{
    /// <summary>
    /// Spawns everything for the File Replicator tool.
    /// </summary>
    public class FileReplForm : ToolForm
    {
        #region static members
        /// <summary>
        /// The one live panel, set in OnInitialize and cleared in Dispose only when it still points
        /// at the instance being disposed, so disposing an older panel never clears a newer one.
        /// </summary>
        static FileReplForm _oldSelf = null;
        /// <summary>
        /// Static so the once-only block in the constructor runs for the first panel only; later
        /// panels see it already set.
        /// </summary>
        static bool bHookedContextMenusNotify = false;

        //events
        public delegate void ClosingDelegate(Object Sender, EventArgs args);
        /// <summary>
        /// Raised from Form_Closing with the closing panel as sender and empty arguments; nothing
        /// is raised when there are no subscribers.
        /// </summary>
        public static event ClosingDelegate closingHook = null;

        private delegate void DeferCloseDelegate();

        /// <summary>
        /// Bit flags with values 1, 2 and 4, so AllGroupTypes is 1 + 2 + 4 = 7, every flag set.
        /// </summary>
        private enum GroupsToRefreshEnum
        {
            None = 0,
            MyGroups = 1,
            AllGroups = 2,
            PublicGroups = 4,
            AllGroupTypes = MyGroups + AllGroups + PublicGroups
        }
		
        /// <summary>
        /// Static, so it is shared by all panels; -1 is its starting value.
        /// </summary>
        internal static int _updateTaskCfgID = -1;
        #endregion static members

        #region ctor (ing)

        /// <summary>
        /// Returns null between the current panel's disposal and the next OnInitialize.
        /// </summary>
        public static FileReplForm CurrentInstance
        {
            get { return _oldSelf; }
        }

        /// <summary>
        /// InitializeComponent sets the view image list to null, so the image list is assigned
        /// afterwards; the selection handlers hooked here are what keep the toolbar states current.
        /// </summary>
        public FileReplForm()
        {
            InitializeComponent();
            ((ListView)treeListControl.ListView).OwnerDraw = true;
            ((ListView)treeListControl.ListView).SelectedIndexChanged += new EventHandler(ListView_SelectedIndexChanged);

            ((TreeView)treeListControl.TreeView).AfterSelect += new TreeViewEventHandler(TreeView_AfterSelect);


            // Only hook ContextMenusNotify once.
            // the hook is application level, so the tool forms will inherit them.
            if (!bHookedContextMenusNotify)
            {
                bHookedContextMenusNotify = true;
            }


            treeListControl.ViewImageList = _viewImageList;
            SetContextMenu();
        }

        /// <summary>
        /// Builds only the controls; the owner draw setting, selection handlers and view image list
        /// applied by the parameterless constructor are not set up here.
        /// </summary>
        public FileReplForm(WinConsoleControl control) : base(control)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Always returns true.
        /// </summary>
        public static bool VerifyTaskConfigsExist()
        {
            return true;
        }

        #endregion ctor (ing)

        /// <summary>
        /// The console's refresh request takes the same path as the Refresh toolbar button.
        /// </summary>
        protected override void OnRefresh()
        {
            RefreshTree(); 
        }

        #region security rights
		
        /// <summary>
        /// Passes only the console-administration right to the rights check.
        /// </summary>
        public static bool HasAdminRight
        {
            get
            {
                // can't be reader only
                DALSALORRights[] rightsArray = {
                                               DALSALORRights.DALSALOR_ADMINISTER_CONSOLE
                                           };
                return ResolutionFactory.CheckRights(rightsArray);
            }
        }

        /// <summary>
        /// Passes only the read-only file replication configuration right; the Add and Delete
        /// buttons stay disabled when this check fails.
        /// </summary>
        public static bool HasRight
        {
            get
            {
                DALSALORRights[] rightsArray = {
                                               DALSALORRights.SD_FILE_REPL_CONFIG_RO
                                           };
                return ResolutionFactory.CheckRights(rightsArray);
            }
        }
		
        #endregion security rights

        /// <summary>
        /// Only the first selected node is examined; a null or empty selection gives false.
        /// </summary>
        protected bool IsPreferredServerNode
        {
            get
            {
                if (treeListControl.SelectedNodes == null || treeListControl.SelectedNodes.Count < 1)
                {
                    return false;
                }

                return treeListControl.SelectedNodes[0] is PreferredServersNode;
            }
        }

        /// <summary>
        /// Queries the replicate jobs each time it is read, which is why EnableButtons reads it
        /// once into a local.
        /// </summary>
        protected bool JobsExist
        {
            get
            {
                return JobsNode.GetJobs(FileReplJobTypeEnum.Replicate).Count > 0;
            }
        }

        /// <summary>
        /// Clears the static instance before disposing the designer components, so CurrentInstance
        /// never returns a disposed panel that has since been replaced.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_oldSelf == this)
                {
                    _oldSelf = null;
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides building the controls, wires the Load, Enter, Leave, Closing and HelpRequested
        /// handlers and the toolbar click handler; the timer's 15000 ms interval means a 15-second
        /// gap between job-list updates.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileReplForm));
            this._toolbarImageList = new System.Windows.Forms.ImageList(this.components);
            this._viewImageList = new System.Windows.Forms.ImageList(this.components);
            this.bandToolbar = new CyviVia.ManagementSuite.Win32Api.CoolBar.BandControl();
            this.bandFilter = new CyviVia.ManagementSuite.Win32Api.CoolBar.BandControl();
            this.contextMenuSchedule = new System.Windows.Forms.ContextMenu();
            this.menuItemReplicateNow = new System.Windows.Forms.MenuItem();
            this.menuItemApplySettingsNow = new System.Windows.Forms.MenuItem();
            this.menuItemScheduleReplicate = new System.Windows.Forms.MenuItem();
            this.menuItemChangeSettings = new System.Windows.Forms.MenuItem();
            this.treeListControl = new CyviVia.ManagementSuite.WinConsole.TreeListControl();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panelToolbar = new System.Windows.Forms.Panel();
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.toolBarBtnAdd = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonProperties = new System.Windows.Forms.ToolBarButton();
            this.toolBarDelete = new System.Windows.Forms.ToolBarButton();
            this.RefreshBtn = new System.Windows.Forms.ToolBarButton();
            this.Seperator3 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonCopySourcePaths = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonPasteSourcePaths = new System.Windows.Forms.ToolBarButton();
            this.Separator4 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonSchedule = new System.Windows.Forms.ToolBarButton();
            this.Seperator = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonResume = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonPause = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonCancel = new System.Windows.Forms.ToolBarButton();
            this.Separator5 = new System.Windows.Forms.ToolBarButton();
            this.HelpBtn = new System.Windows.Forms.ToolBarButton();
            this.panelTop = new System.Windows.Forms.Panel();
            this.menuItemSecurityScan = new System.Windows.Forms.MenuItem();
            this.timerRefresh = new System.Windows.Forms.Timer(this.components);
            this.panelToolbar.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // _toolbarImageList
            // 
            this._toolbarImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_toolbarImageList.ImageStream")));
            this._toolbarImageList.TransparentColor = System.Drawing.Color.Fuchsia;
            this._toolbarImageList.Images.SetKeyName(0, "schedule_task.bmp");
            this._toolbarImageList.Images.SetKeyName(1, "refresh.bmp");
            this._toolbarImageList.Images.SetKeyName(2, "help.bmp");
            this._toolbarImageList.Images.SetKeyName(3, "new.png");
            this._toolbarImageList.Images.SetKeyName(4, "delete.bmp");
            this._toolbarImageList.Images.SetKeyName(5, "agentBehavior.bmp");
            this._toolbarImageList.Images.SetKeyName(6, "copy_source_path.png");
            this._toolbarImageList.Images.SetKeyName(7, "paste_source_path.png");
            this._toolbarImageList.Images.SetKeyName(8, "cancel.png");
            this._toolbarImageList.Images.SetKeyName(9, "pause.png");
            this._toolbarImageList.Images.SetKeyName(10, "resume.png");
            this._toolbarImageList.Images.SetKeyName(11, "properties.bmp");
            // 
            // _viewImageList
            // 
            this._viewImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_viewImageList.ImageStream")));
            this._viewImageList.TransparentColor = System.Drawing.Color.Fuchsia;
            this._viewImageList.Images.SetKeyName(0, "sources_folder.png");
            this._viewImageList.Images.SetKeyName(1, "preferred_server_no_sources_with_replicator.png");
            this._viewImageList.Images.SetKeyName(2, "preferred_server_folder.png");
            this._viewImageList.Images.SetKeyName(3, "preferred_server_no_sources_no_replicator.png");
            this._viewImageList.Images.SetKeyName(4, "replicators.png");
            this._viewImageList.Images.SetKeyName(5, "IndividualPolicy");
            this._viewImageList.Images.SetKeyName(6, "jobs.png");
            this._viewImageList.Images.SetKeyName(7, "job.png");
            this._viewImageList.Images.SetKeyName(8, "sources.png");
            this._viewImageList.Images.SetKeyName(9, "preferred_server_with_sources_no_replicator.png");
            this._viewImageList.Images.SetKeyName(10, "preferred_server_with_sources_with_replicator.png");
            this._viewImageList.Images.SetKeyName(11, "job_paused.png");
            this._viewImageList.Images.SetKeyName(12, "job_in_progress.png");
            this._viewImageList.Images.SetKeyName(13, "job_cancelled.png");
            this._viewImageList.Images.SetKeyName(14, "job_succeeded.png");
            this._viewImageList.Images.SetKeyName(15, "job_failed.png");
            // 
            // bandToolbar
            // 
            this.bandToolbar.AllowVertical = false;
            this.bandToolbar.Header = -1;
            this.bandToolbar.IdealWidth = 120;
            this.bandToolbar.Integral = 1;
            this.bandToolbar.MaxHeight = 0;
            // 
            // bandFilter
            // 
            this.bandFilter.Header = -1;
            this.bandFilter.Integral = 1;
            this.bandFilter.MaxHeight = 0;
            this.bandFilter.NewRow = false;
            // 
            // contextMenuSchedule
            // 
            this.contextMenuSchedule.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemReplicateNow,
            this.menuItemApplySettingsNow,
            this.menuItemScheduleReplicate,
            this.menuItemChangeSettings});
            // 
            // menuItemReplicateNow
            // 
            this.menuItemReplicateNow.Index = 0;
            resources.ApplyResources(this.menuItemReplicateNow, "menuItemReplicateNow");
            this.menuItemReplicateNow.Click += new System.EventHandler(this.menuItemReplicateNow_Click);
            // 
            // menuItemApplySettingsNow
            // 
            this.menuItemApplySettingsNow.Index = 1;
            resources.ApplyResources(this.menuItemApplySettingsNow, "menuItemApplySettingsNow");
            this.menuItemApplySettingsNow.Click += new System.EventHandler(this.menuItemApplySettingsNow_Click);
            // 
            // menuItemScheduleReplicate
            // 
            this.menuItemScheduleReplicate.Index = 2;
            resources.ApplyResources(this.menuItemScheduleReplicate, "menuItemScheduleReplicate");
            this.menuItemScheduleReplicate.Click += new System.EventHandler(this.menuItemScheduleReplicate_Click);
            // 
            // menuItemChangeSettings
            // 
            this.menuItemChangeSettings.Index = 3;
            resources.ApplyResources(this.menuItemChangeSettings, "menuItemChangeSettings");
            this.menuItemChangeSettings.Click += new System.EventHandler(this.menuItemChangeSettings_Click);
            // 
            // treeListControl
            // 
            this.treeListControl.CanKeyboardPaste = true;
            resources.ApplyResources(this.treeListControl, "treeListControl");
            this.treeListControl.FixedToolBarButtons = new string[0];
            this.treeListControl.Name = "treeListControl";
            this.treeListControl.ToolBar = null;
            this.treeListControl.ViewImageList = null;
            // 
            // splitter1
            // 
            resources.ApplyResources(this.splitter1, "splitter1");
            this.splitter1.Name = "splitter1";
            this.splitter1.TabStop = false;
            // 
            // panelToolbar
            // 
            this.panelToolbar.Controls.Add(this.toolBar1);
            resources.ApplyResources(this.panelToolbar, "panelToolbar");
            this.panelToolbar.Name = "panelToolbar";
            // 
            // toolBar1
            // 
            resources.ApplyResources(this.toolBar1, "toolBar1");
            this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.toolBarBtnAdd,
            this.toolBarButtonProperties,
            this.toolBarDelete,
            this.RefreshBtn,
            this.Seperator3,
            this.toolBarButtonCopySourcePaths,
            this.toolBarButtonPasteSourcePaths,
            this.Separator4,
            this.toolBarButtonSchedule,
            this.Seperator,
            this.toolBarButtonResume,
            this.toolBarButtonPause,
            this.toolBarButtonCancel,
            this.Separator5,
            this.HelpBtn});
            this.toolBar1.Divider = false;
            this.toolBar1.ImageList = this._toolbarImageList;
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
            // 
            // toolBarBtnAdd
            // 
            resources.ApplyResources(this.toolBarBtnAdd, "toolBarBtnAdd");
            this.toolBarBtnAdd.Name = "toolBarBtnAdd";
            // 
            // toolBarButtonProperties
            // 
            resources.ApplyResources(this.toolBarButtonProperties, "toolBarButtonProperties");
            this.toolBarButtonProperties.Name = "toolBarButtonProperties";
            // 
            // toolBarDelete
            // 
            resources.ApplyResources(this.toolBarDelete, "toolBarDelete");
            this.toolBarDelete.Name = "toolBarDelete";
            // 
            // RefreshBtn
            // 
            resources.ApplyResources(this.RefreshBtn, "RefreshBtn");
            this.RefreshBtn.Name = "RefreshBtn";
            // 
            // Seperator3
            // 
            this.Seperator3.Name = "Seperator3";
            this.Seperator3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButtonCopySourcePaths
            // 
            resources.ApplyResources(this.toolBarButtonCopySourcePaths, "toolBarButtonCopySourcePaths");
            this.toolBarButtonCopySourcePaths.Name = "toolBarButtonCopySourcePaths";
            // 
            // toolBarButtonPasteSourcePaths
            // 
            resources.ApplyResources(this.toolBarButtonPasteSourcePaths, "toolBarButtonPasteSourcePaths");
            this.toolBarButtonPasteSourcePaths.Name = "toolBarButtonPasteSourcePaths";
            // 
            // Separator4
            // 
            this.Separator4.Name = "Separator4";
            this.Separator4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButtonSchedule
            // 
            this.toolBarButtonSchedule.DropDownMenu = this.contextMenuSchedule;
            resources.ApplyResources(this.toolBarButtonSchedule, "toolBarButtonSchedule");
            this.toolBarButtonSchedule.Name = "toolBarButtonSchedule";
            this.toolBarButtonSchedule.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
            // 
            // Seperator
            // 
            this.Seperator.Name = "Seperator";
            this.Seperator.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButtonResume
            // 
            resources.ApplyResources(this.toolBarButtonResume, "toolBarButtonResume");
            this.toolBarButtonResume.Name = "toolBarButtonResume";
            // 
            // toolBarButtonPause
            // 
            resources.ApplyResources(this.toolBarButtonPause, "toolBarButtonPause");
            this.toolBarButtonPause.Name = "toolBarButtonPause";
            // 
            // toolBarButtonCancel
            // 
            resources.ApplyResources(this.toolBarButtonCancel, "toolBarButtonCancel");
            this.toolBarButtonCancel.Name = "toolBarButtonCancel";
            // 
            // Separator5
            // 
            this.Separator5.Name = "Separator5";
            this.Separator5.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // HelpBtn
            // 
            resources.ApplyResources(this.HelpBtn, "HelpBtn");
            this.HelpBtn.Name = "HelpBtn";
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.panelToolbar);
            this.panelTop.Controls.Add(this.splitter1);
            resources.ApplyResources(this.panelTop, "panelTop");
            this.panelTop.Name = "panelTop";
            // 
            // menuItemSecurityScan
            // 
            this.menuItemSecurityScan.Index = -1;
            resources.ApplyResources(this.menuItemSecurityScan, "menuItemSecurityScan");
            // 
            // timerRefresh
            // 
            this.timerRefresh.Interval = 15000;
            this.timerRefresh.Tick += new System.EventHandler(this.timerRefresh_Tick);
            // 
            // FileReplForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.treeListControl);
            this.Controls.Add(this.panelTop);
            this.Name = "FileReplForm";
            this.Load += new System.EventHandler(this.Form_Load);
            this.Enter += new System.EventHandler(this.Form_Enter);
            this.Leave += new System.EventHandler(this.Form_Leave);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Form_Closing);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.Form_HelpRequested);
            this.panelToolbar.ResumeLayout(false);
            this.panelToolbar.PerformLayout();
            this.panelTop.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #region private variables
        /// <summary>
        /// Stored and returned by Silent only; nothing else in this class reads it.
        /// </summary>
        private bool _bSilent = false;
        private System.Windows.Forms.ImageList _toolbarImageList;
        private System.Windows.Forms.ImageList _viewImageList;
        private CyviVia.ManagementSuite.Win32Api.CoolBar.BandControl bandToolbar;
        private CyviVia.ManagementSuite.Win32Api.CoolBar.BandControl bandFilter;
        /// <summary>
        /// Internal so other classes in the assembly can reach the tree and list.
        /// </summary>
        internal CyviVia.ManagementSuite.WinConsole.TreeListControl treeListControl;
        private System.Windows.Forms.ContextMenu contextMenuSchedule;
        internal System.Windows.Forms.MenuItem menuItemScheduleReplicate;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Panel panelToolbar;
        private System.Windows.Forms.ToolBar toolBar1;
        private System.Windows.Forms.ToolBarButton toolBarButtonSchedule;
        private System.Windows.Forms.ToolBarButton RefreshBtn;
        private System.Windows.Forms.ToolBarButton Seperator3;
        private System.Windows.Forms.ToolBarButton toolBarDelete;
        private System.Windows.Forms.ToolBarButton Seperator;
        private System.Windows.Forms.ToolBarButton HelpBtn;
        private System.Windows.Forms.Panel panelTop;
        private System.Windows.Forms.MenuItem menuItemSecurityScan;
        private System.Windows.Forms.ToolBarButton toolBarBtnAdd;
        private System.Windows.Forms.ToolBarButton toolBarButtonCopySourcePaths;
        private System.Windows.Forms.ToolBarButton toolBarButtonPasteSourcePaths;
        private System.Windows.Forms.ToolBarButton Separator4;
        private System.Windows.Forms.ToolBarButton toolBarButtonResume;
        private System.Windows.Forms.ToolBarButton toolBarButtonPause;
        private System.Windows.Forms.ToolBarButton toolBarButtonCancel;
        private System.Windows.Forms.ToolBarButton Separator5;
        private System.Windows.Forms.MenuItem menuItemReplicateNow;
        /// <summary>
        /// Started on Enter and stopped on Leave, so the job list updates only while the panel has
        /// focus.
        /// </summary>
        internal System.Windows.Forms.Timer timerRefresh;
        private System.Windows.Forms.ToolBarButton toolBarButtonProperties;
        private System.Windows.Forms.MenuItem menuItemApplySettingsNow;
        internal System.Windows.Forms.MenuItem menuItemChangeSettings;

        private IContainer components;
        #endregion

        #region public functions
        public bool Silent
        {
            get { return _bSilent; }
            set { _bSilent = value; }
        }

        /// <summary>
        /// Null means the core name has not been read yet.
        /// </summary>
        private string _coreName = null;

        /// <summary>
        /// Reads the name from a fresh database connection on first use, disposing the connection,
        /// and caches it; if the database returns null, the next read queries again.
        /// </summary>
        public string CoreName
        {
            get
            {
                if (_coreName == null)
                {
                    using (CyviViaDatabase db = CyviViaDatabase.GetFresh())
                    {
                        _coreName = db.CoreName;
                    }
                }
                return _coreName;
            }
        }
		
        protected override void SaveSize()
        {
            base.SaveSize();
        }

        /// <summary>
        /// Saves the expanded tree nodes along with the base settings, so that CreateTree can
        /// restore the same expansion next time.
        /// </summary>
        public override void OnSaveSettings()
        {
            base.OnSaveSettings();
            treeListControl.SaveExpandedNodes();
        }

        /// <summary>
        /// Checks the console-administration, read-only and global-edit file replication rights
        /// together, and also fails on a rollup database whatever the rights give; the auth plugin
        /// argument is not consulted.
        /// </summary>
        public static bool VerifyRights(IAuthPlugin authPlugin)
        {
            // At this point, the authentication succeeded.
            // Now we need to verify that the user has rights.
            DALSALORRights[] rightsArray = {
										   DALSALORRights.DALSALOR_ADMINISTER_CONSOLE,
                                           DALSALORRights.SD_FILE_REPL_CONFIG_RO,
										   DALSALORRights.SD_FILE_REPL_GLOBAL_EDIT
									   };
            return ResolutionFactory.CheckRights(rightsArray) && !DB.db.IsRollup;
        }

        /// <summary>
        /// Enforces a single panel: a previous instance is closed and disposed before this one
        /// becomes the static instance, then base initialization runs.
        /// </summary>
        protected override void OnInitialize()
        {
            // Close any older instances of this panel
            if (_oldSelf != null)
            {
                _oldSelf.Close();
                _oldSelf.Dispose();
            }
            _oldSelf = this;

            base.OnInitialize();
        }

        #endregion public functions

        #region private functions
			
        /// <summary>
        /// Asks the main form to close the tool registered as "PatchForm".
        /// </summary>
        private void DeferClose()
        {
            Global.MainForm.CloseTool("PatchForm");
        }

        /// <summary>
        /// This function enables and disables the various buttons
        /// </summary>
        internal void EnableButtons()
        {
            // Read once because JobsExist queries the jobs on every access; Pause, Cancel and
            // Resume all need it.
            bool jobsExist = JobsExist;

            // Schedule stays enabled whatever the selection, since its drop-down items are enabled
            // separately below.
            toolBarButtonSchedule.Enabled = true;

            bool deleteEnabled = this.DeleteableItemsAreSelected();
            // Any exception while deciding leaves Delete disabled rather than reaching the caller.
            try
            {
                toolBarDelete.Enabled = (deleteEnabled);
            }
            catch {
                toolBarDelete.Enabled = false; 
            }

            // The selection's context menu is the source of truth here: each button is enabled
            // exactly when its matching menu item is.
            WinConsoleContextMenu menu = treeListControl.PopupContextMenu();

            // Copy is allowed when the generic Copy item is enabled and the first selected node is
            // not a Computer, or when Copy Source Paths is enabled; the click handler runs both
            // commands to match this either-or.
            toolBarButtonCopySourcePaths.Enabled = ((treeListControl.IsMenuItemEnabled(menu, "MenuItem.Copy") && !(this.treeListControl.SelectedNodes[0] is Computer)) ||
                                                     treeListControl.IsMenuItemEnabled(menu, "@" + Strings.MenuItem_CopySourcePaths));

			// Properties is also allowed for a first selected node of type
			// ComputerWithNoGroupMenuOptions whose menu offers Replicator Status instead of
			// Properties.
			toolBarButtonProperties.Enabled = ((treeListControl.IsMenuItemEnabled(menu, "MenuItem.Properties")) ||
                (treeListControl.IsMenuItemEnabled(menu, "@" + Strings.MenuItem_ReplicatorStatus) && (this.treeListControl.SelectedNodes[0] is ComputerWithNoGroupMenuOptions)));

            // Each of these buttons follows the menu item of the same name.
            toolBarButtonPasteSourcePaths.Enabled = treeListControl.IsMenuItemEnabled(menu, "@" + Strings.MenuItem_PasteSourcePaths);
            toolBarButtonPause.Enabled = treeListControl.IsMenuItemEnabled(menu, "@" + Strings.MenuItem_Pause) && jobsExist;
            toolBarButtonCancel.Enabled = treeListControl.IsMenuItemEnabled(menu, "@" + Strings.MenuItem_Cancel) && jobsExist;
            toolBarButtonResume.Enabled = treeListControl.IsMenuItemEnabled(menu, "@" + Strings.MenuItem_Resume) && jobsExist;

            // The schedule drop-down items follow the same menu, so Replicate Now and Apply
            // Settings Now match what the context menu offers.
            menuItemReplicateNow.Enabled = treeListControl.IsMenuItemEnabled(menu, "@" + Strings.MenuItem_ReplicateNow);
            menuItemApplySettingsNow.Enabled = treeListControl.IsMenuItemEnabled(menu, "@" + Strings.MenuItem_ApplySettingsNow);

            // Add is decided by node type rather than by the context menu, because the click
            // handler dispatches on the same node types.
            toolBarBtnAdd.Enabled = ShouldAddButtonBeEnabled();
        }

        /// <summary>
        /// Checks the tree's selected node first and then the first selected list node, for the
        /// same types and in the same order as the Add branch of the click handler; a missing tree,
        /// tree view or tree selection, or a failed read-only rights check, gives false.
        /// </summary>
        private bool ShouldAddButtonBeEnabled()
        {
            if ((this.treeListControl == null) || (this.treeListControl.TreeView == null) ||
                (this.treeListControl.TreeView.SelectedNode == null))
            {
                return false;
            }

            // If the user doesn't have at least read only access, disable the button
            if (!HasRight)
            {
                return false;
            }

            if (this.treeListControl.TreeView.SelectedNode is SourcesNode)
            {
                return true;
            }

            if (this.treeListControl.SelectedNodes[0] is SourcesNode)
            {
                return true;
            }

            if (this.treeListControl.TreeView.SelectedNode is PreferredServersNode)
            {
                return true;
            }

            if (this.treeListControl.SelectedNodes[0] is PreferredServersNode)
            {
                return true;
            }


            if (this.treeListControl.TreeView.SelectedNode is ReplicatorsNode)
            {
                return true;
            }

            if (this.treeListControl.SelectedNodes[0] is ReplicatorsNode)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the button states before the tree is built, so they start from an empty selection;
        /// the log messages name the workflow form.
        /// </summary>
        private void Form_Load(object sender, System.EventArgs e)
        {
            RollingLog.Log("WorkflowForm Enter Load");
            EnableButtons();

            RollingLog.Log("WorkflowForm CreateTree()");
            CreateTree();

            RollingLog.Log("WorkflowForm LeaveLoad");
        }

        /// <summary>
        /// Only the first selected node's CanDelete is consulted, even when several list items are
        /// selected; an empty list selection or a failed rights check gives false.
        /// </summary>
        private bool DeleteableItemsAreSelected()
        {
            if (((ListView)treeListControl.ListView).SelectedItems.Count == 0)
                return false;

            // If you have no rights at all, you can't delete
            // any of the items.
            if (!HasRight)
                return false;

            return treeListControl.SelectedNodes[0].CanDelete;
        }

        /// <summary>
        /// True only when the selection is non-empty and every selected node is a CustomGroup that
        /// can be deleted; one node that fails either test makes it false.
        /// </summary>
        private bool CustomGroupsAreSelected()
        {
            if ((this.treeListControl.SelectedNodes == null) || (this.treeListControl.SelectedNodes.Count == 0))
                return false;
			
            foreach (TreeListNode node in this.treeListControl.SelectedNodes)
            {
                if (!(node is CustomGroup) || !node.CanDelete)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Gives true for any non-empty selection; the loop casts each entry to TreeListNode and
        /// checks nothing further.
        /// </summary>
        private bool DeleteableSettingsAreSelected()
        {
            if ((this.treeListControl.SelectedNodes == null) || (this.treeListControl.SelectedNodes.Count == 0))
                return false;
			
            foreach (object obj in this.treeListControl.SelectedNodes)
            {
                TreeListNode node = (TreeListNode)obj;
            }
			
            return true;
        }
        

        #region Event handlers
        /// <summary>
        /// Dispatches on which button was clicked; most branches forward to the selection's context
        /// menu through the tree-list control, so behavior matches right-clicking the same node.
        /// </summary>
        private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            if (e.Button == this.toolBarButtonSchedule)
            {
                // Opens the schedule drop-down under the button, aligned to the button's
                // bottom-left corner.
                this.contextMenuSchedule.Show(this.toolBar1, new Point(e.Button.Rectangle.Left, e.Button.Rectangle.Bottom));
            }
            else if (e.Button == this.RefreshBtn)
            {
                this.RefreshTree();
            }
            else if (e.Button == this.HelpBtn)
            {
                // The toolbar Help button opens the tool topic, while F1 help (Form_HelpRequested)
                // opens the settings topic.
                HelpApi.Help.ShowHelp(HelpIDs.FileReplicatorToolTopic);
            }
            else if (e.Button == this.toolBarDelete)
            {
                treeListControl.ExecuteCommand("MenuItem.Delete");
            }
            else if (e.Button == this.toolBarButtonCopySourcePaths)
            {
                // Both commands run; whichever of Copy and Copy Source Paths applies to the
                // selection takes effect.
                this.treeListControl.ExecuteCommand("MenuItem.Copy");
                this.treeListControl.ExecuteWinContextMenuItem("@" + Strings.MenuItem_CopySourcePaths);
            }
            else if (e.Button == this.toolBarButtonPasteSourcePaths)
            {
                this.treeListControl.ExecuteWinContextMenuItem("@" + Strings.MenuItem_PasteSourcePaths);
            }
            else if ( e.Button == this.toolBarBtnAdd )
            {
                // The tree selection wins over the list selection; for example, with the Sources
                // node selected in the tree, a Replicators item selected in the list is ignored.
                if (this.treeListControl.TreeView.SelectedNode is SourcesNode)
                {
                    ((SourcesNode)this.treeListControl.TreeView.SelectedNode).HandleNewMenuItemClick(null, null);
                }
                else if (this.treeListControl.SelectedNodes[0] is SourcesNode)
                {
                    ((SourcesNode)this.treeListControl.SelectedNodes[0]).HandleNewMenuItemClick(null, null);
                }
                else if (this.treeListControl.TreeView.SelectedNode is PreferredServersNode)
                {
                    // Only this branch refreshes the tree after the panel returns; the
                    // list-selection branch below does not.
                    LaunchPreferredServerPanel(null);
                    RefreshTree();
                }
                else if (this.treeListControl.SelectedNodes[0] is PreferredServersNode)
                {
                    LaunchPreferredServerPanel(null);
                }
                else if (this.treeListControl.TreeView.SelectedNode is ReplicatorsNode)
                {
                    ((ReplicatorsNode)this.treeListControl.TreeView.SelectedNode).HandleNewReplicatorClick(null, null);
                }
                else if (this.treeListControl.SelectedNodes[0] is ReplicatorsNode)
                {
                    ((ReplicatorsNode)this.treeListControl.SelectedNodes[0]).HandleNewReplicatorClick(null, null);
                }
            }
            else if (e.Button == this.toolBarButtonResume)
            {
                this.treeListControl.ExecuteWinContextMenuItem("@" + Strings.MenuItem_Resume);
            }
            else if (e.Button == this.toolBarButtonPause)
            {
                this.treeListControl.ExecuteWinContextMenuItem("@" + Strings.MenuItem_Pause);
            }
            else if (e.Button == this.toolBarButtonCancel)
            {
                treeListControl.ExecuteWinContextMenuItem("@" + Strings.MenuItem_Cancel);
            }
            else if(e.Button == this.toolBarButtonProperties)
            {
                treeListControl.ExecuteWinContextMenuItem("MenuItem.Properties");
            }
        }

        /// <summary>
        /// Builds the preferred-server panel manager, then initializes, shows and closes it in
        /// turn; the Add button passes null. Any exception is logged and swallowed, so callers
        /// always continue.
        /// </summary>
        public static void LaunchPreferredServerPanel(CyviVia.ManagementSuite.SoftwareDistribution.Business.PreferredServer ps)
        {
            try
            {
                PreferredServerPanelManager panelFactory = new PreferredServerPanelManager(ps);
                panelFactory.Initialize();
                panelFactory.Show();
                panelFactory.Close();
            }
            catch (Exception ex)
            {
                CyviVia.ManagementSuite.Diagnostics.RollingLog.Log(ex.Message);
            }
        }

        /// <summary>
        /// Replaces the whole tree with a single preferred servers root; when no saved expansion
        /// can be restored, expands the root, each Sources child and that child's first node.
        /// </summary>
        private void CreateTree()
        {
            ((TreeView)this.treeListControl.TreeView).Nodes.Clear();

            TreeListNode[] rootNodes = new TreeListNode[]
                                       {
										   new PreferredServersTopNode()
									   };
            treeListControl.SetRootTreeNodes(rootNodes);

            if (!treeListControl.RestoreExpandedNodes())
            {
                ((TreeListNode)rootNodes[0]).Expand();
                foreach (TreeListNode childNode in (TreeNodeCollection)((TreeListNode)rootNodes[0]).Nodes)
                {
                    if (childNode is SourcesNode)
                    {
                        ((TreeListNode)childNode).Expand();
                        if (((TreeListNode)childNode).Nodes.Count > 0)
                            ((TreeListNode)childNode).Nodes[0].Expand();
                    }                    
                }
            }
        }

        /// <summary>
        /// Rebuilds the tree from its root and tries to put the user back where they were: same
        /// expansion, same selected node found by its full path, and the same focused list item
        /// found by its text.
        /// </summary>
        internal void RefreshTree()
        {
            TreeListNode selected = treeListControl.TreeView.SelectedNode;
            if (selected != null)
            {
                // Captured before the refresh, because the rebuild replaces the list items.
                string SelectedListViewText = null;
                if (selected.ListView.FocusedItem != null)
                {
                    SelectedListViewText = ((ListViewItem)selected.ListView.FocusedItem).Text;
                }

                // Remember which node was selected and where it sits in the hierarchy.
                string fullPath = selected.FullPath;
                // Go to the root
                while (selected.Parent != null)
                {
                    // Walks up to the root, because the refresh is run on the root node.
                    selected = selected.Parent;
                }
                Hashtable expandedNodes = new Hashtable();
                // Expansion is saved before the refresh and restored after it, so the rebuild does
                // not collapse the tree.
                treeListControl.SaveExpandedNodes();

                // Re-initialize the subview tree
                selected.Refresh();

                treeListControl.RestoreExpandedNodes();

                // And re-find and reselect the node that was selected originally.				
                if (fullPath.Length > 0)
                {
                    // A node with an empty path is left as the root; if the search finds nothing,
                    // no node is reselected.
                    selected = selected.FindChild(fullPath);
                }
				
                if (selected != null)
                {
                    selected.TreeView.SelectedNode = selected;
                    selected.EnsureVisible();
                    if (SelectedListViewText != null)
                    {
                        SelectFocusedItem(selected, SelectedListViewText);
                    }
                }
            }
            // Runs whether or not there was a selection.
            UpdateStatusInfo();
        }

        /// <summary>
        /// Selects, focuses and scrolls to the first item whose text matches exactly, using an
        /// ordinal comparison, so of two items with the same text the earlier one wins; returns
        /// false when none matches.
        /// </summary>
        private bool SelectFocusedItem(TreeListNode node, string SelectedListViewText)
        {
            bool returnVal = false;
            for (int i = 0; i < node.ListView.Items.Count; i++)
            {
                if (String.Equals(node.ListView.Items[i].Text, SelectedListViewText))
                {
                    node.ListView.Items[i].Selected = true;
                    node.ListView.Items[i].Focused = true;
                    node.ListView.Items[i].EnsureVisible();
                    node.ListView.Focus();
                    returnVal = true;
                    break;
                }
            }
            return returnVal;
        }

        /// <summary>
        /// This function sets the Context menu for the File Repl window.
        /// </summary>
        private void SetContextMenu()
        {
        }

        /// <summary>
        /// The timer is started here and stopped in Form_Leave, so job updates run only while the
        /// panel has focus.
        /// </summary>
        private void Form_Enter(object sender, System.EventArgs e)
        {
            UpdateStatusInfo();
            this.timerRefresh.Start();
        }

        private void UpdateStatusInfo()
        {
        }

        private void Form_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            HelpApi.Help.ShowHelp(HelpIDs.FileReplicatorSettingsToolTopic);
        }

        /// <summary>
        /// Logs the close and lets subscribers react; the close is never cancelled here.
        /// </summary>
        private void Form_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            RollingLog.Log("FileReplUI: form closing");

            // notify others
            if (closingHook != null) closingHook(this, EventArgs.Empty);
        }

        // This function is hooked up to mulitple events, so if there is need to make this more efficient
        // It should be easy.
        internal void ListView_SelectedIndexChanged(Object sender, System.EventArgs e)
        {
            // Every selection change in the tree or list ends here so the toolbar matches the new
            // selection.
            EnableButtons();
        }

        /// <summary>
        /// Called when the tree selection changes
        /// </summary>
        /// <param name="sender">TreeView</param>
        /// <param name="e">An EventArgs object with details on the selection</param>
        private void TreeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            // A tree selection changes what the list shows, so the buttons are recomputed just as
            // for a list selection change.
            UpdateStatusInfo();
            ListView_SelectedIndexChanged(null, null);
        }

        private void TreeView_Click(object sender, System.EventArgs e)
        {
            ListView_SelectedIndexChanged(null, null);
        }

        private void Form_Leave(object sender, System.EventArgs e)
        {
            // Clears the status text, which the job update may have set, when focus leaves the
            // panel.
            if (this.StatusBarText != null && StatusBarText.Length > 0)
                this.StatusBarText = "";
            this.timerRefresh.Stop();

        }
        #endregion Event handlers

        #endregion private functions

        internal void menuItemChangeSettings_Click(object sender, System.EventArgs e)
        {					
            // Opens the settings dialog modally, owned by this panel.
            ApplySettingsForm dlg = new ApplySettingsForm();
            dlg.ShowDialog(this);
        }

        internal void menuItemScheduleReplicate_Click(object sender, System.EventArgs e)
        {
            // The dialog receives the current selection, so what is scheduled is whatever is
            // selected when the menu item is clicked.
            ReplicateForm dlg = new ReplicateForm(treeListControl.SelectedNodes);
            dlg.ShowDialog(this);
        }

        private void menuItemReplicateNow_Click(object sender, System.EventArgs e)
        {
            treeListControl.ExecuteWinContextMenuItem("@" + Strings.MenuItem_ReplicateNow);
        }

        /// <summary>
        /// Patches the list in place instead of rebuilding the tree, so selection and scroll
        /// position survive; it runs only when the tree's selected node is a jobs node.
        /// </summary>
        private void timerRefresh_Tick(object sender, System.EventArgs e)
        {
            TreeListNode node = treeListControl.TreeView.SelectedNode;
            if (node == null)
            {
                return;
            }

            if (!(node is JobsNode))
            {
                return;
            }
            // Stopped so no new tick starts while this update runs; it is restarted at the end,
            // also after a failure, so the 15-second gap is counted from the end of each update.
            timerRefresh.Stop();
            try
            {
                StatusBarText = String.Format(Strings.StatusText_UpdatingJobList, node.Text);
                List<JobNode> jobs = ((JobsNode)node).GetJobs();
                // Keyed by job ID; if two fetched jobs share an ID, the later one wins.
                Dictionary<int, JobNode> jobsSeen = new Dictionary<int, JobNode>();
                foreach (JobNode job in jobs)
                {
                    jobsSeen[job.ID] = job;
                }

                WinConsoleListView listView = (WinConsoleListView)this.treeListControl.ListView;
                listView.BeginUpdate();
                bool atLeastOneSelectedItemWasChanged = false;
                //Loop through the list
                foreach (WinConsoleListViewItem item in this.treeListControl.ListView.Items)
                {
                    JobNode jobNode = item.TreeNode as JobNode;
                    if (jobNode != null)
                    {
                        JobNode updatedJob;
                        if (jobsSeen.TryGetValue(jobNode.ID, out updatedJob))
                        {
                            // An item is redrawn only when its last contact or last result date
                            // moved, so unchanged jobs keep their list items untouched.
                            if (updatedJob.LastContactDate != jobNode.LastContactDate ||
                                updatedJob.LastResultDate != jobNode.LastResultDate)
                            {
                                jobNode._job = updatedJob._job;
                                jobNode.UpdateItemInList();
                                if (item.Selected)
                                {
                                    atLeastOneSelectedItemWasChanged = true;
                                }
                            }
                            // Matched jobs are taken out of the dictionary, so only jobs new to
                            // the list remain for the add loop.
                            jobsSeen.Remove(jobNode.ID);
                        }
                        else
                        {
                            //Need to remove if the job no longer exists
                            listView.RemoveItem(jobNode);
                        }
                    }
                }
                //Need to add any new jobs left in the dictionary
                foreach (JobNode job in jobsSeen.Values)
                {
                    // Jobs still in the dictionary had no list item and are appended.
                    this.treeListControl.ListView.AddItem(job);
                }
                listView.EndUpdate();
                // Shows the time of this successful update, formatted with the node's text.
                StatusBarText = String.Format(Strings.StatusText_LastUpdatedJobList, node.Text, DateTime.Now.ToLongTimeString());
                if (atLeastOneSelectedItemWasChanged)
                {
                    // The button states depend on the selected jobs' status, so they are
                    // recomputed only when a selected job changed.
                    CurrentInstance.EnableButtons();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and otherwise ignored, so a failed update never stops the next
                // one.
                RollingLog.Log(ex.ToString());
            }

            timerRefresh.Start();

        }

        private void menuItemApplySettingsNow_Click(object sender, System.EventArgs e)
        {
            // Runs the same action as Apply Settings Now in the selection's context menu.
            treeListControl.ExecuteWinContextMenuItem("@" + Strings.MenuItem_ApplySettingsNow);
        }


    } // end FileReplForm class declaration
}
