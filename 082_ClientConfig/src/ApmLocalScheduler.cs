/*
 * Schedules the local sync task for the Patch and Compliance component in the client configuration
 * console. OnLoad copies the schedule item, the IP-change and logged-on-user flags and the login
 * delay from the panel manager's apmLocalSchedulerDataObject into the controls. OnOk writes them
 * back to that same object and stamps it with the component and the panel manager. The Schedule
 * button opens the shared command dialog on the current SchedulerItem and refreshes the read-only
 * summary when the user confirms. OnLoad and OnOk report any failure by returning false rather
 * than throwing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace ClientConfig
{
    /// <summary>
    /// Local scheduler object for Patch and Compliance
    /// </summary>
    public class ApmLocalScheduler : LocalSchedulerEnabledObject
    {
        #region Members
        /// <summary>
        /// the tree control List label
        /// </summary>
        private System.Windows.Forms.Label TreeList;
        private System.Windows.Forms.RichTextBox richTextBox;
        private System.Windows.Forms.Panel panelLocalSchedulerFrequency;
        private System.Windows.Forms.Button buttonSchedule;
        /// <summary>
        /// Read-only, borderless summary box that SetDescriptionText refreshes after the schedule
        /// is loaded or edited.
        /// </summary>
        private System.Windows.Forms.TextBox textBoxSchedulerItems;
        private System.Windows.Forms.GroupBox groupBoxScheduleAgent;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Checked by default in the designer, but OnLoad overwrites it from the data object.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxIPChange;
        private System.Windows.Forms.CheckBox checkBoxUserLoggedOn;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Login delay with a designer maximum of 23; OnOk stores it as an int and OnLoad reads it
        /// back as a decimal.
        /// </summary>
        private System.Windows.Forms.NumericUpDown numericUpDownDelay;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ErrorProvider errorProviderFrequency;
        #endregion
        #region Properties
        
        #region LocalSchedulerRunLogonSync
        /// <summary>
        /// Always reports false, whatever the checkbox or schedule settings are.
        /// </summary>
        public bool LocalSchedulerRunLogonSync
        {
            get
            {
                return false;
            }
        }
        #endregion

        #endregion
        #region Constructor
        /// <summary>
        /// The constructor for the form
        /// </summary>
        /// <returns></returns>
        public ApmLocalScheduler()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
            // Tell the panel if it should display
            this.UsePanel = !ClientConfigPanelObject.IsLicenseInventoryOnly();
            // Set after InitializeComponent and before OnOk runs, because OnOk writes this value
            // into the data object's Component.
            this.component = ComponentType.PatchManagement;

        }
        #endregion

        #region Disposal and destructors
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>                
        protected override void Dispose( bool disposing )
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
        #endregion

        #region OnOk
        public override bool OnOk()
        {
            // All writes go to the one shared apmLocalSchedulerDataObject, cast to each base type
            // as needed; an invalid cast or a null PanelManager throws and is turned into a false
            // return.
            try
            {
                ((ClientConfigDataObject) ((ClientCfgPanelManager) PanelManager).apmLocalSchedulerDataObject).Component = component;
                ((ClientConfigDataObject) ((ClientCfgPanelManager) PanelManager).apmLocalSchedulerDataObject).Pm = (ClientCfgPanelManager) PanelManager;
                // Save the data from the form into the local scheduler data object
                ((ScheduleDataObject) ((ClientCfgPanelManager) PanelManager).apmLocalSchedulerDataObject).SchedulerItem = SchedulerItem;
                ((ScheduleDataObject) ((ClientCfgPanelManager) PanelManager).apmLocalSchedulerDataObject).DelayAfterLogin = System.Convert.ToInt32(numericUpDownDelay.Value);
                ((ScheduleDataObject) ((ClientCfgPanelManager) PanelManager).apmLocalSchedulerDataObject).UserLoggedIn = checkBoxUserLoggedOn.Checked;
                ((ScheduleDataObject) ((ClientCfgPanelManager) PanelManager).apmLocalSchedulerDataObject).IPCheck= checkBoxIPChange.Checked;
                return true;
            }
            catch (Exception)
            {
                // Writes made before the exception are not rolled back, so the data object can
                // hold a mix of old and new values.
                return false;
            }
        }
        #endregion

        #region OnLoad
        public override bool OnLoad()
        {
            bool loaded;
            // Without a panel manager there is nothing to load from, so the panel reports failure
            // at once.
            if (PanelManager != null)
            {
                try
                {
                    // SchedulerItem is assigned before SetDescriptionText runs so that the summary
                    // box is refreshed after the loaded schedule is in place.
                    SchedulerItem = ((ScheduleDataObject) ((ClientCfgPanelManager) PanelManager).apmLocalSchedulerDataObject).SchedulerItem;
                    SetDescriptionText(this.textBoxSchedulerItems);            
                    checkBoxIPChange.Checked = ((ScheduleDataObject) ((ClientCfgPanelManager) PanelManager).apmLocalSchedulerDataObject).IPCheck;
                    checkBoxUserLoggedOn.Checked = ((ScheduleDataObject) ((ClientCfgPanelManager) PanelManager).apmLocalSchedulerDataObject).UserLoggedIn;
                    // A stored delay above 23 or below the control's minimum makes this assignment
                    // throw, so OnLoad returns false after the earlier controls are already
                    // filled.
                    numericUpDownDelay.Value = (decimal)((ScheduleDataObject) ((ClientCfgPanelManager) PanelManager).apmLocalSchedulerDataObject).DelayAfterLogin;
                    loaded = true;
                }
                catch (Exception)
                {
                    loaded = false;
                }
            }
            else
            {
                return false;
            }
            return loaded;
        }
        #endregion

        #region HelpId
        /// <summary>
        /// Where to point for help
        /// </summary>
        public override HelpIDs HelpID
        {
            get { return HelpIDs.ApmLocalScheduler; }
        }
        #endregion

        #region TreeNodeName
        /// <summary>
        /// The TreeNode Name.
        /// </summary>
        public override string TreeNodeName
        {
            // Reads the same "TreeList.Text" resource that InitializeComponent applies to the
            // TreeList label, building a new ResourceManager on every access.
            get { System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ApmLocalScheduler)); return resources.GetString("TreeList.Text"); }
        }
        #endregion

        #region Local methods and events
        #region HelpButton_Click
        /// <summary>
        /// launch WinConsole help
        /// </summary>
        /// <param name="sender">the sender of this event</param>
        /// <param name="e">arguments of this event</param>
        private void HelpButton_Click(object sender, System.EventArgs e)
        {
            // Delegates to the inherited Help, which is pointed at HelpID.
            Help();
        }
        #endregion
        #region buttonHelp_Click
        /// <summary>
        /// launch WinConsole help
        /// </summary>
        /// <param name="sender">the sender of this event</param>
        /// <param name="e">arguments of this event</param>
        private void buttonHelp_Click(object sender, System.EventArgs e)
        {
            Help();
        }
        #endregion
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ApmLocalScheduler));
            this.errorProviderFrequency = new System.Windows.Forms.ErrorProvider(this.components);
            this.TreeList = new System.Windows.Forms.Label();
            this.richTextBox = new System.Windows.Forms.RichTextBox();
            this.panelLocalSchedulerFrequency = new System.Windows.Forms.Panel();
            this.groupBoxScheduleAgent = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.numericUpDownDelay = new System.Windows.Forms.NumericUpDown();
            this.checkBoxIPChange = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBoxUserLoggedOn = new System.Windows.Forms.CheckBox();
            this.buttonSchedule = new System.Windows.Forms.Button();
            this.textBoxSchedulerItems = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderFrequency)).BeginInit();
            this.groupBoxScheduleAgent.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDelay)).BeginInit();
            this.SuspendLayout();
            // 
            // errorProviderFrequency
            // 
            this.errorProviderFrequency.ContainerControl = this;
            resources.ApplyResources(this.errorProviderFrequency, "errorProviderFrequency");
            // 
            // TreeList
            // 
            resources.ApplyResources(this.TreeList, "TreeList");
            this.TreeList.Name = "TreeList";
            // 
            // richTextBox
            // 
            this.richTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.richTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBox.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.richTextBox, "richTextBox");
            this.richTextBox.Name = "richTextBox";
            this.richTextBox.ReadOnly = true;
            this.richTextBox.TabStop = false;
            // 
            // panelLocalSchedulerFrequency
            // 
            resources.ApplyResources(this.panelLocalSchedulerFrequency, "panelLocalSchedulerFrequency");
            this.panelLocalSchedulerFrequency.Name = "panelLocalSchedulerFrequency";
            // 
            // groupBoxScheduleAgent
            // 
            this.groupBoxScheduleAgent.Controls.Add(this.label4);
            this.groupBoxScheduleAgent.Controls.Add(this.label3);
            this.groupBoxScheduleAgent.Controls.Add(this.label2);
            this.groupBoxScheduleAgent.Controls.Add(this.numericUpDownDelay);
            this.groupBoxScheduleAgent.Controls.Add(this.checkBoxIPChange);
            this.groupBoxScheduleAgent.Controls.Add(this.label1);
            this.groupBoxScheduleAgent.Controls.Add(this.checkBoxUserLoggedOn);
            this.groupBoxScheduleAgent.Controls.Add(this.buttonSchedule);
            this.groupBoxScheduleAgent.Controls.Add(this.textBoxSchedulerItems);
            resources.ApplyResources(this.groupBoxScheduleAgent, "groupBoxScheduleAgent");
            this.groupBoxScheduleAgent.Name = "groupBoxScheduleAgent";
            this.groupBoxScheduleAgent.TabStop = false;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // numericUpDownDelay
            // 
            resources.ApplyResources(this.numericUpDownDelay, "numericUpDownDelay");
            this.numericUpDownDelay.Maximum = new decimal(new int[] {
            23,
            0,
            0,
            0});
            this.numericUpDownDelay.Name = "numericUpDownDelay";
            // 
            // checkBoxIPChange
            // 
            resources.ApplyResources(this.checkBoxIPChange, "checkBoxIPChange");
            this.checkBoxIPChange.Checked = true;
            this.checkBoxIPChange.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxIPChange.Name = "checkBoxIPChange";
            this.checkBoxIPChange.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // checkBoxUserLoggedOn
            // 
            resources.ApplyResources(this.checkBoxUserLoggedOn, "checkBoxUserLoggedOn");
            this.checkBoxUserLoggedOn.Checked = true;
            this.checkBoxUserLoggedOn.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxUserLoggedOn.Name = "checkBoxUserLoggedOn";
            this.checkBoxUserLoggedOn.UseVisualStyleBackColor = true;
            // 
            // buttonSchedule
            // 
            resources.ApplyResources(this.buttonSchedule, "buttonSchedule");
            this.buttonSchedule.Name = "buttonSchedule";
            this.buttonSchedule.Click += new System.EventHandler(this.buttonSchedule_Click);
            // 
            // textBoxSchedulerItems
            // 
            this.textBoxSchedulerItems.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxSchedulerItems.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxSchedulerItems.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.textBoxSchedulerItems, "textBoxSchedulerItems");
            this.textBoxSchedulerItems.Name = "textBoxSchedulerItems";
            this.textBoxSchedulerItems.ReadOnly = true;
            this.textBoxSchedulerItems.TabStop = false;
            // 
            // ApmLocalScheduler
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.groupBoxScheduleAgent);
            this.Controls.Add(this.panelLocalSchedulerFrequency);
            this.Controls.Add(this.richTextBox);
            this.Controls.Add(this.TreeList);
            this.Name = "ApmLocalScheduler";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderFrequency)).EndInit();
            this.groupBoxScheduleAgent.ResumeLayout(false);
            this.groupBoxScheduleAgent.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDelay)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        private void buttonSchedule_Click(object sender, System.EventArgs e)
        {
            // The dialog starts from the panel's current SchedulerItem, so it shows the existing
            // schedule and command.
            CyviVia.ManagementSuite.WinConsole.Tools.Scripts.LocalSchedulerCommandForm dlg = new CyviVia.ManagementSuite.WinConsole.Tools.Scripts.LocalSchedulerCommandForm(this.SchedulerItem);
            dlg.EnableForClientConfig();

            // The default is used only when both fields are exactly empty strings; for example, a
            // null Command does not match this test and is left as it is.
            if("" == dlg.Command && "" == dlg.Parameter)
            {
                dlg.Command = "policy.sync.exe";
                dlg.Parameter = "";
            }
            
            // Set after the default command is filled in.
            dlg.CommandlineEnabled = false;

            // The title comes from the ClientConfig.Resource1 table in this assembly rather than
            // from this class's own resources.
            System.Resources.ResourceManager rm = new System.Resources.ResourceManager("ClientConfig.Resource1", System.Reflection.Assembly.GetExecutingAssembly());
            dlg.Text = rm.GetString("Apm.Schedule_Title");
            // Only OK copies the dialog's data into the panel; Cancel leaves SchedulerItem and the
            // summary unchanged.
            if(dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                GetLocalSchedulerCommandFormData(dlg);
                SetDescriptionText(this.textBoxSchedulerItems);
            }
            dlg.Dispose();
        }
        #endregion
   
   
    }
}
