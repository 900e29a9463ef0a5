/*
 * Hosts the mobile-management console tool: a toolbar and a tree list whose single root wraps a
 * RootNode and is expanded when the form loads. On load, the edit-settings right decides whether
 * the configure and schedule buttons are enabled. The load also builds the icon set from the image
 * list and installs the root before it assigns the tree's image list. Refresh re-reads the
 * selected subtree and keeps expansion and selection by path. Schedule creates a recurring
 * discovery task through the web service and passes its id to the task-scheduler tool if that tool
 * is found. Static members report the last constructed form, the view right, and whether either of
 * two licences is held.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole.Tools;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.Diagnostics;
using Mobile.Public;

namespace Mobile.WinUI
{
    /// <summary>
    /// the mobility plugin form
    /// </summary>
    public class MobilityPluginForm : ToolForm
    {
        //form controls, like buttons, TreeViews, and icons

        private System.ComponentModel.IContainer components;

        #region Visual elements

        /// <summary>
        /// Holds, in order, the configure, schedule, refresh and help buttons; only the first two
        /// depend on a rights check.
        /// </summary>
        private System.Windows.Forms.ToolStrip toolStrip1;
        private global::CyviVia.ManagementSuite.WinConsole.TreeListControl treeView1;
        private ToolStripButton toolStripButtonRefresh;
        private ToolStripButton toolStripButtonConfigure;
        /// <summary>
        /// Created with the components container, so disposing components also disposes it; the
        /// Icons object built on load wraps it and supplies the tree's image list.
        /// </summary>
        private System.Windows.Forms.ImageList _imageList;
        private ToolStripButton _ScheduleGetDevicesButton;
        private ToolStripButton _helpButton;

        #endregion Visual elements

        /// <summary>
        /// Set once in the constructor; the schedule handler and the static methods fetch their own
        /// instance instead of reading this field.
        /// </summary>
        private Framework.IMobileServices _services;

        //this is the current MobilityForm
        private static MobilityPluginForm _sMobilityForm;
        //the TreeView root node
        private Framework.MobileTreeListNodeWrapper _rootNode;
        //icons for the TreeView
        private Icons _icons;

        /// <summary>
        /// dispose of any used resources
        /// </summary>
        /// <remarks>
        /// The basic recipe for resource cleanup is to clean up our own resources but leave other objects alone
        /// unless we absolutely know what to do with them.  This recipe should work in all
        /// situations (well, except memory corruption, but our code doesn't do any memory corruption).
        /// The basic recipe for resource cleanup is as follows: 
        ///     1) In Dispose(true):
        ///        * Call Dispose() for all class level IDisposable-derived objects that are members of THIS class.
        ///        * Don't call Dispose() for class level object that are managed outside of THIS class.
        ///     2) Clean up any unmanaged resources that THIS class had sole responsibility for.
        /// </remarks>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Only the managed path disposes components (and with it the image list); when
            // disposing is false only the base class runs.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MobilityPluginForm));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonRefresh = new System.Windows.Forms.ToolStripButton();
            this._ScheduleGetDevicesButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonConfigure = new System.Windows.Forms.ToolStripButton();
            this._helpButton = new System.Windows.Forms.ToolStripButton();
            this.treeView1 = new CyviVia.ManagementSuite.WinConsole.TreeListControl();
            this._imageList = new System.Windows.Forms.ImageList(this.components);
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonConfigure,
            this._ScheduleGetDevicesButton,
            this.toolStripButtonRefresh,
            this._helpButton});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Stretch = true;
            // 
            // toolStripButtonRefresh
            // 
            this.toolStripButtonRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonRefresh, "toolStripButtonRefresh");
            this.toolStripButtonRefresh.Name = "toolStripButtonRefresh";
            this.toolStripButtonRefresh.Click += new System.EventHandler(this.toolStripButtonRefresh_Click);
            // 
            // _ScheduleGetDevicesButton
            // 
            this._ScheduleGetDevicesButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._ScheduleGetDevicesButton, "_ScheduleGetDevicesButton");
            this._ScheduleGetDevicesButton.Name = "_ScheduleGetDevicesButton";
            this._ScheduleGetDevicesButton.Click += new System.EventHandler(this._ScheduleGetDevicesButton_Click);
            // 
            // toolStripButtonConfigure
            // 
            this.toolStripButtonConfigure.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonConfigure, "toolStripButtonConfigure");
            this.toolStripButtonConfigure.Name = "toolStripButtonConfigure";
            this.toolStripButtonConfigure.Click += new System.EventHandler(this.toolStripButtonConfigure_Click);
            // 
            // _helpButton
            // 
            this._helpButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._helpButton, "_helpButton");
            this._helpButton.Image = global::Mobile.WinUI.Resources.help18blue;
            this._helpButton.Name = "_helpButton";
            this._helpButton.Click += new System.EventHandler(this._helpButton_Click);
            // 
            // treeView1
            // 
            this.treeView1.CanKeyboardPaste = true;
            resources.ApplyResources(this.treeView1, "treeView1");
            this.treeView1.FixedToolBarButtons = new string[0];
            this.treeView1.Name = "treeView1";
            this.treeView1.ToolBar = null;
            this.treeView1.ViewImageList = null;
            this.treeView1.Load += new System.EventHandler(this._treeListControl_Load);

            // 
            // _imageList
            // 
            this._imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this._imageList, "_imageList");
            this._imageList.TransparentColor = System.Drawing.Color.Magenta;
            // 
            // MobilityPluginForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeView1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "MobilityPluginForm";
            this.Load += new System.EventHandler(this.MobilityPluginForm_Load);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// constructor
        /// </summary>
        public MobilityPluginForm()
        {
            // Load reads this instance for the edit-settings rights check.
            _services = Mobile.WinUI.Framework.MobileServices.GetInstance();

            //record this instance so that we can easily find it later
            _sMobilityForm = this;

            InitializeComponent();
        }

        /// <summary>
        /// return the most recently instantiated instance of the form
        /// </summary>
        static public MobilityPluginForm Form
        {
            get
            {
                // Returns the form from the most recent constructor call, or null if none was
                // created; nothing here clears it when that form is disposed.
                return _sMobilityForm;
            }
        }

        /// <summary>
        /// Empty; all tree set-up happens in the form's Load handler.
        /// </summary>
        private void _treeListControl_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// called when the form is loaded
        /// initialices the icons and adds the root lists to the tree view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MobilityPluginForm_Load(object sender, EventArgs e)
        {
            // Only this right gates configure and schedule; refresh and help stay enabled either
            // way.
            if (_services.RightCheckEditSettings())
            {
                this.toolStripButtonConfigure.Enabled = true;
                this._ScheduleGetDevicesButton.Enabled = true;
            }
            else
            {
                RollingLog.Log("Settings permission denied");
                this.toolStripButtonConfigure.Enabled = false;
                this._ScheduleGetDevicesButton.Enabled = false;
            }

            //initialize the icons for the TreeView
            _icons= new Icons(this._imageList);

            //create the root node and tell the TreeView about it
            _rootNode = new Framework.MobileTreeListNodeWrapper(new RootNode(), null);
            // The wrapper around RootNode, built with a null second argument, becomes the tree's
            // only root; RefreshForm searches paths from it and falls back to it.
            treeView1.SetRootTreeNodes(new TreeListNode[] { _rootNode });

            // Assigned after the roots are set, from Icons, which was built over _imageList just
            // above.
            treeView1.ViewImageList = _icons.ImageList;

            // Opens the first level on load so the user does not have to expand the root.
            _rootNode.Expand();
        }

        /// <summary>
        /// called when the user clicks on the refresh button
        /// collapses all the nodes and then refreshes them
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripButtonRefresh_Click(object sender, EventArgs e)
        {
            RefreshForm();
        }

        /// <summary>
        /// Refreshes only the selected node's subtree, or the whole tree when nothing is selected,
        /// and then restores the selection.
        /// </summary>
        public void RefreshForm()
        {
            TreeListNode oldSelectedNode = treeView1.TreeView.SelectedNode;
            if (oldSelectedNode == null)
            {
                oldSelectedNode = _rootNode;
            }

            // Expanded state is saved before and restored after the refresh so rebuilt children
            // reopen as they were.
            treeView1.SaveExpandedNodes();
            // The path is captured before Refresh because the node is looked up again by that path
            // afterwards rather than reusing the old object.
            string path = oldSelectedNode.FullyQualifiedPath;
            oldSelectedNode.Refresh();
            treeView1.RestoreExpandedNodes();

            TreeListNode refreshedNode = _rootNode.FindFullyQualifiedChild(path, true);
            // When no node exists at the old path after the refresh, selection falls back to the
            // root.
            if (refreshedNode == null)
            {
                refreshedNode = _rootNode;
            }

            treeView1.TreeView.SelectedNode = refreshedNode;
            refreshedNode.EnsureVisible();
        }

        /// <summary>
        /// called when the configure button is clicked
        /// will open the configure dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripButtonConfigure_Click(object sender, EventArgs e)
        {
            // Modal, and its result is ignored; the tree is not refreshed after it closes.
            Settings.Configure_Dialog dlg = new Mobile.WinUI.Settings.Configure_Dialog();
            dlg.ShowDialog();
            dlg.Dispose();
        }

        /// <summary>
        /// called when the schedule button is clicked
        /// schedules a recurring device discovery and selects it in the task scheduler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _ScheduleGetDevicesButton_Click(object sender, EventArgs e)
        {
            Framework.IMobileServices services = Framework.MobileServices.GetInstance();
            IMobileWebService webService = services.GetMobileWSInstance();
            // With no web service instance the click does nothing and shows no message.
            if (webService != null)
            {
                // The task is named from the localized DiscoveryTaskName string and tied to the ID
                // of the console's current user node; the returned id is what the scheduler is
                // asked to select.
                int taskId = webService.ScheduleRecurringDiscovery(services.GetLocalizedString("DiscoveryTaskName"), ((TreeListNode)Global.MainForm.User).ID);
                // The scheduler tool is looked up by full type name; if it is not found or is not
                // an IScheduler, the task is still scheduled but not selected.
                object tool = FormMain.GetTool("CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.TaskSchedulerForm");
                IScheduler scheduler = tool as IScheduler;
                if (scheduler != null)
                {
                    scheduler.SelectAndScheduleTask(taskId);
                }
            }
        }

        /// <summary>
        /// called when the help button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _helpButton_Click(object sender, EventArgs e)
        {
            HelpApi.Help.ShowHelp(HelpIDs.MobileManagement);
        }

        #region System Plugin methods

        /// <summary>
        /// verifies whether the user is allowed to run the plugin
        /// CyviVia.ManagementSuite.WinConsole.IPluginCheckRights
        /// </summary>
        static public bool VerifyRights( IAuthPlugin AuthPlugin )
        {
            Framework.IMobileServices services = Framework.MobileServices.GetInstance();
            // The AuthPlugin argument is not used; the answer comes only from the view-plugin
            // right check.
            return services.RightCheckViewPlugin();
        }

        /// <summary>
        /// check if the product is licensed
        /// </summary>
        /// <returns></returns>
        static public bool IsLicenseAuthorized()
        {
            bool isAuthorized = false;

            Framework.IMobileServices services = Framework.MobileServices.GetInstance();
            // The second licence check runs only when the first fails, because || short-circuits;
            // either licence is enough.
            if (services.IsEvritraLicensed() || services.IsMDMLicensed())
            {
                isAuthorized = true;
            } 
            else
            {
                // The failure is only logged; the caller just sees false.
                RollingLog.Log("Mobile Management is not licensed");
            }

            return isAuthorized; 
        }
        #endregion
    }
}
