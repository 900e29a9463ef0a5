/*
 * Lets the user pick the agent device for a source path and stores the choice on the source path
 * held by a SourcePathPanelManager. The constructor places the DeviceSelection control from
 * DeviceSelection.GetInstance inside panelDevices. OnLoad registers the panel with the manager and
 * either preselects the path's current agent or just loads the device list. OnOk copies the
 * selected device's id, name and address onto the source path.
 */
using System.Windows.Forms;

using CyviVia.ManagementSuite.FileReplUI.Controls;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace CyviVia.ManagementSuite.FileReplUI
{
    /// <summary>
    /// Panel that lets the user pick the agent device serving a source path.
    /// </summary>
    public class SourcePathAgentPanel : PanelObject
    {
        #region Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Label labelSourcePathAgentTitle;
        private Panel panelDevices;
        private Label label2;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SourcePathAgentPanel));
            this.labelSourcePathAgentTitle = new System.Windows.Forms.Label();
            this.panelDevices = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelSourcePathAgentTitle
            // 
            resources.ApplyResources(this.labelSourcePathAgentTitle, "labelSourcePathAgentTitle");
            this.labelSourcePathAgentTitle.Name = "labelSourcePathAgentTitle";
            // 
            // panelDevices
            // 
            resources.ApplyResources(this.panelDevices, "panelDevices");
            this.panelDevices.Name = "panelDevices";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // SourcePathAgentPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelDevices);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.labelSourcePathAgentTitle);
            this.Name = "SourcePathAgentPanel";
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Filled once by DeviceSelect and cached; the constructor's first access is what adds it
        /// to panelDevices.
        /// </summary>
        private DeviceSelection _ds;

        #region Properties

        /// <summary>
        /// Set only in OnLoad, to the path's agent id or -1 when there is none.
        /// </summary>
        private int SourceAgentId
        {
            get;
            set;
        }

        public DeviceSelection DeviceSelect
        {
            get
            {
                if (this._ds == null)
                {
                    this._ds = DeviceSelection.GetInstance();
                }

                return this._ds;
            }
        }

        /// <summary>
        /// An as-cast, so it is null unless the panel's PanelManager is a SourcePathPanelManager,
        /// and SourcePath depends on it.
        /// </summary>
        private SourcePathPanelManager Manager
        {
            get { return this.PanelManager as SourcePathPanelManager; }
        }

        public FileReplSourcePath SourcePath
        {
            get { return this.Manager.SourcePath; }
            set { this.Manager.SourcePath = value; }
        }

        #endregion Properties

        public SourcePathAgentPanel()
        {
            InitializeComponent();
            this.panelDevices.Controls.Add(this.DeviceSelect);
        }

        #region Overrides

        public override bool OnOk()
        {
            //take the selected device (if any) as the source path's agent
            TreeListNode device = this.DeviceSelect.Device;
            // With no selection the agent id becomes -1 and the host name and address become empty
            // strings. OnOk always returns true, so this panel never blocks the dialog.
            this.SourcePath.SourcePathAgentId = (device != null) ? device.ID : -1;
            this.SourcePath.SourceAgentHostName = (device != null) ? device.Name : string.Empty;
            this.SourcePath.SourceAgentIPAddress = (device != null) ? this.DeviceSelect.Device.IpAddress : string.Empty;
            return true;
        }

        public override bool OnLoad()
        {
            //let the manager know about this panel
            this.Manager.SourcePathAgentPanel = this;

            // A null nullable id compares false, so null, 0 or -1 all take the else branch and
            // load the list with nothing preselected.
            if (this.SourcePath.SourcePathAgentId > 0)
            {
                this.DeviceSelect.LoadAndSelect(this.SourcePath.SourcePathAgentId.Value);
                this.SourceAgentId = this.SourcePath.SourcePathAgentId.Value;
            }
            else
            {
                this.SourceAgentId = -1;
                this.DeviceSelect.Load();
            }

            return true;
        }

        public override string TreeNodeName
        {
            get { return CyviVia.ManagementSuite.FileReplBiz.Strings.TreeNode_SourcePathAgent; }
        }

        public override HelpIDs HelpID
        {
            get { return HelpIDs.FileRepl_SourcePathAgent; }
        }

        #endregion Overrides
    }
}
