/*
 * Provides the panel that sets when Mac clients run a patch scan. The schedule lives in the
 * inherited scheduler item: OnLoad fills it from the panel manager's MacPatchDataObject, and the
 * schedule dialog edits it. OnOk hands that same instance back to the data object. A read-only
 * text box shows the schedule's description and is refreshed after each load or edit.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Resources;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.WinConsole.Tools.Scripts;

namespace ClientConfig
{
    /// <summary>
    /// This class is responsible for the MacPatch management of the Management Portal on the policy side. 
    /// </summary>
    public class MacPatch : MacClientConfigPanelObject
    {
        #region Form Elements
        private Button btnSchedule;
        private TextBox textBox;
        private Label TreeList;
        private GroupBox groupBox1;
        #endregion
        public MacPatch()
        {
            InitializeComponent();
        }
          #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MacPatch));
            this.btnSchedule = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.TreeList = new System.Windows.Forms.Label();
            this.textBox = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnSchedule
            // 
            resources.ApplyResources(this.btnSchedule, "btnSchedule");
            this.btnSchedule.Name = "btnSchedule";
            this.btnSchedule.UseVisualStyleBackColor = true;
            this.btnSchedule.Click += new System.EventHandler(this.OnClickScheduleButton);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.TreeList);
            this.groupBox1.Controls.Add(this.textBox);
            this.groupBox1.Controls.Add(this.btnSchedule);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // TreeList
            // 
            resources.ApplyResources(this.TreeList, "TreeList");
            this.TreeList.Name = "TreeList";
            // 
            // textBox
            // 
            this.textBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textBox, "textBox");
            this.textBox.Name = "textBox";
            this.textBox.ReadOnly = true;
            // 
            // MacPatch
            // 
            this.Controls.Add(this.groupBox1);
            this.Name = "MacPatch";
            resources.ApplyResources(this, "$this");
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        
        #region PanelObjectInterface Members
        public override bool OnLoad()
        {
            bool result = false;
            if (this.PanelManager != null)
            {
                try
                {
                    // The manager is cast to MacClientCfgPanelManager. A different type of manager
                    // throws and ends up as a false result.
                    MacPatchDataObject mpd = ((MacClientCfgPanelManager)this.PanelManager).macPatchDataObject;
                    // The setter copies the stored schedule into the panel's own item. It does not
                    // adopt the data object's instance.
                    this.SchedulerItem = mpd.SchedulerItem;
                    SetDescriptionText(textBox);//set the description text
                    result = true;
                }
                catch (Exception)
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Save the form's data as it gets killed off.
        /// </summary>
        public override bool OnOk()
        {
            if (this.PanelManager == null)
            {
                return false;
            }

            bool result = false;
            try
            {
                MacPatchDataObject mpd = ((MacClientCfgPanelManager)this.PanelManager).macPatchDataObject;
                // This passes the panel's own instance rather than a copy.
                mpd.SchedulerItem = _schedulerItem;
                result = true;
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// When the schedule button is clicked lets load
        /// the schedule dialog.
        /// </summary>
        private void OnClickScheduleButton(object sender, EventArgs e)
        {
            // The dialog starts from the current schedule.
            LocalSchedulerCommandForm aForm = new LocalSchedulerCommandForm(SchedulerItem);
// setup defaults for the command item process.
            if (("" == aForm.Command) && ("" == aForm.Parameter))
            {
                aForm.Command = @"/Library/Application\ Support/CyviVia/bin/ldpatch";
                aForm.Parameter = "";
            }

            // The command line is not shown as editable, so the command stays fixed.
            aForm.CommandlineEnabled = false;
            ResourceManager rm = new ResourceManager("ClientConfig.Resource1", System.Reflection.Assembly.GetExecutingAssembly());
            aForm.Text = rm.GetString("Vulnerability.Schedule_Title");
            aForm.EnableForMACClientConfig();
            if (DialogResult.OK == aForm.ShowDialog())
            {
                // Values are copied back only when the user confirms with OK. Cancelling leaves
                // the schedule and the description unchanged.
                GetLocalSchedulerCommandFormData(aForm);
                SetDescriptionText(textBox);
            }
            aForm.Dispose();
        }
        public void SetDescriptionText(Control textBox)
        {
            string desc = SchedulerItem.DescriptionNoName;
            textBox.Text = desc;
            // An empty description means no schedule, and the text box is then disabled.
            textBox.Enabled = (desc != "");
        }

        public override HelpIDs HelpID
        {
            get { return HelpIDs.MacPatch; }
        }

        /// <summary>
        /// What is the panels name.
        /// Display text in the tree
        /// </summary>
        public override string TreeNodeName
        {
            get
            {
                // The name is read from this class's own resources, using the same "TreeList.Text"
                // entry that the designer applies to the TreeList label.
                System.Resources.ResourceManager languageResourceManager = new System.Resources.ResourceManager(typeof(MacPatch));
                return languageResourceManager.GetString("TreeList.Text");
            }
        }
        #endregion
        private void HelpButton_Click(object sender, EventArgs e)
        {
            Help();
        }
    }
}
