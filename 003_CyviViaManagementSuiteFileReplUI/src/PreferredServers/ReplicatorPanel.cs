/*
 * Lets an administrator pick the device that replicates content to the current preferred server,
 * using an embedded DeviceSelection control, and writes that choice back to the server on OK. The
 * constructor places the selection control in the panel and hooks its before and after selection
 * events. Before a selection changes, unsaved edits in the manager's replicator settings or
 * schedule panels go through the manager's save handling, and the change is cancelled if that
 * returns false. After a selection, the manager reloads replicator settings for the new device or
 * for none. Everything else is reached through PanelManager cast to PreferredServerPanelManager.
 */
using System.ComponentModel;
using System.Windows.Forms;

using CyviVia.ManagementSuite.UserManagement.Business;

using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.FileReplBiz;

using CyviVia.ManagementSuite.FileReplUI.Controls;

namespace CyviVia.ManagementSuite.FileReplUI.PreferredServers
{
    public class ReplicatorPanel : PreferredServerCustomPanelObject
    {
        #region controls

        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private Panel panelDevices;
        #endregion

        /// <summary>
        /// Id of the replicator whose settings were last loaded, or null for none;
        /// AfterSelectDevice compares against it to skip needless reloads.
        /// </summary>
        private int? _replicatorIdn;
        internal int? replicatorIdn
        {
            get { return _replicatorIdn; }
            set { _replicatorIdn = value; }
        }

        private DeviceSelection _ds;
        public DeviceSelection DeviceSelect
        {
            get
            {
                // Created on first use via GetInstance and then kept, so the constructor,
                // handlers, OnOk and OnLoad all work with the same control.
                if (_ds == null)
                {
                    _ds = DeviceSelection.GetInstance();
                }
                return _ds;
            }
        }

        private PreferredServerPanelManager Manager
        {
            get
            {
                // The as cast yields null when PanelManager is of another type.
                return (this.PanelManager as PreferredServerPanelManager);
            }
        }

        public ReplicatorPanel()
        {
            InitializeComponent();

            // The control is placed in the panel before its events are hooked.
            this.panelDevices.Controls.Add(this.DeviceSelect);
            DeviceSelect.BeforeSelectDevice += new DeviceSelection.BeforeSelectDeviceDelegate(DeviceSelect_BeforeSelectDevice);
            DeviceSelect.AfterSelectDevice += new DeviceSelection.AfterSelectDeviceDelegate(DeviceSelect_AfterSelectDevice);
        }

        private void DeviceSelect_AfterSelectDevice()
        {
            if (DeviceSelect.Device != null)
            {
                // Reloads only when the id changes, e.g. stored 5 and selected 5 again leaves
                // settings as they are.
                if (replicatorIdn != DeviceSelect.Device.ID || replicatorIdn == null)
                {
                    replicatorIdn = DeviceSelect.Device.ID;
                    Manager.LoadReplicatorSettings(DeviceSelect.Device.ID);
                }
            }
            else
            {
                replicatorIdn = null;
                // A cleared selection makes the manager load settings for no replicator.
                Manager.LoadReplicatorSettings(null);
            }
        }

        private void DeviceSelect_BeforeSelectDevice(ref bool cancel)
        {
            // Runs only when both panels exist; if either is missing, the selection goes ahead
            // with no save step.
            if (Manager.ReplicatorSettingsPanel != null && Manager.ReplicatorSchedulePanel != null)
            {
                if (Manager.ReplicatorSettingsPanel.SomethingChanged || Manager.ReplicatorSchedulePanel.SomethingChanged)
                {
                    // Saves against the previous replicatorIdn, which is not yet updated; a false
                    // result sets cancel so the old device stays selected.
                    if (!Manager.HandleSaveReplicatorSettingsIfNeeded(replicatorIdn))
                    {
                        cancel = true;
                    }
                }
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReplicatorPanel));
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.panelDevices = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // panelDevices
            // 
            resources.ApplyResources(this.panelDevices, "panelDevices");
            this.panelDevices.Name = "panelDevices";
            // 
            // ReplicatorPanel
            // 
            this.Controls.Add(this.panelDevices);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Name = "ReplicatorPanel";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }

        public override string TreeNodeName
        {
            get { return Strings.TreeNode_Replicator; }
        }

        /// <summary>
        /// Copies the selected device's id and name onto the current server, or clears both when
        /// nothing is selected; always returns true.
        /// </summary>
        public override bool OnOk()
        {
            if (Manager.CurrentPreferredServer != null)
            {
                if (DeviceSelect.Device != null)
                {
                    Manager.CurrentPreferredServer.Replicator_Idn = DeviceSelect.Device.ID;
                    Manager.CurrentPreferredServer.ReplicatorName = DeviceSelect.Device.Name;
                }
                else
                {
                    Manager.CurrentPreferredServer.Replicator_Idn = null;
                    Manager.CurrentPreferredServer.ReplicatorName = null;
                }
            }
            return true;
        }

        public override bool OnLoad()
        {
            // A null Replicator_Idn compares as not greater than 0, so a null or non-positive id
            // only loads the list with nothing preselected.
            if (this.Manager != null && Manager.CurrentPreferredServer != null && Manager.CurrentPreferredServer.Replicator_Idn > 0)
            {
                replicatorIdn = Manager.CurrentPreferredServer.Replicator_Idn;
                DeviceSelect.LoadAndSelect(replicatorIdn.Value);
            }
            else
            {
                DeviceSelect.Load();
            }

            return true;
        }

        public bool ValidateInput()
        {
            return true;
        }

        public override CyviVia.ManagementSuite.WinConsole.Help.HelpIDs HelpID
        {
            get { return CyviVia.ManagementSuite.WinConsole.Help.HelpIDs.FileRepl_Wizard_ReplicatorPanel_9404; }
        }
    }
}
