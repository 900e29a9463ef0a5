/*
 * Lets the user pick an antivirus behavior, set whether old antivirus is removed and whether virus
 * definitions are included, and set a schedule, all backed by the panel manager's
 * antiVirusDataObject. The behavior choices come from the patch tool as key/value pairs, and the
 * panel rebuilds them into a list bound to the combo box. The two check boxes are mirrored into
 * the data object on every change, and again in HidePanel, and are re-read in ShowPanel. OnOk
 * writes back only the behavior and the schedule. The combo box must be filled by
 * SetEndUserSettings before AVBehavior is set, because the setter selects from the items already
 * bound.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Resources;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;

using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.WinConsole.Tools;

namespace ClientConfig
{
	public class AntiVirus : LocalSchedulerEnabledObject
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox comboBoxSettings;
		private System.Windows.Forms.Button buttonConfigure;
		private System.Windows.Forms.Label TreeList;
		private System.Windows.Forms.CheckBox checkBoxUninstallOldAV;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckBox checkBoxIncludeVirusDefinitions;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        /// <summary>
        /// Holds AgentBehaviorItem entries. GetAgentBehaviors rebuilds it in place, and it is the
        /// combo box's DataSource.
        /// </summary>
        ArrayList avSettings = new System.Collections.ArrayList();


		public AntiVirus()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            ResourceManager resources = new ResourceManager(typeof(AntiVirus));
            this.tagName = "Antivirus";
            // The panel is shown only when the licensing check returns true.
            this.UsePanel = ClientConfigPanelObject.IsAntivirusLicensed();
            this.component = ComponentType.Antivirus;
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AntiVirus));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxSettings = new System.Windows.Forms.ComboBox();
            this.buttonConfigure = new System.Windows.Forms.Button();
            this.TreeList = new System.Windows.Forms.Label();
            this.checkBoxUninstallOldAV = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.checkBoxIncludeVirusDefinitions = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // comboBoxSettings
            // 
            this.comboBoxSettings.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxSettings, "comboBoxSettings");
            this.comboBoxSettings.Name = "comboBoxSettings";
            // 
            // buttonConfigure
            // 
            resources.ApplyResources(this.buttonConfigure, "buttonConfigure");
            this.buttonConfigure.Name = "buttonConfigure";
            this.buttonConfigure.Click += new System.EventHandler(this.buttonConfigure_Click);
            // 
            // TreeList
            // 
            resources.ApplyResources(this.TreeList, "TreeList");
            this.TreeList.Name = "TreeList";
            // 
            // checkBoxUninstallOldAV
            // 
            resources.ApplyResources(this.checkBoxUninstallOldAV, "checkBoxUninstallOldAV");
            this.checkBoxUninstallOldAV.Name = "checkBoxUninstallOldAV";
            this.checkBoxUninstallOldAV.CheckedChanged += new System.EventHandler(this.checkBoxUninstallOldAV_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.checkBoxIncludeVirusDefinitions);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // checkBoxIncludeVirusDefinitions
            // 
            resources.ApplyResources(this.checkBoxIncludeVirusDefinitions, "checkBoxIncludeVirusDefinitions");
            this.checkBoxIncludeVirusDefinitions.Name = "checkBoxIncludeVirusDefinitions";
            this.checkBoxIncludeVirusDefinitions.UseVisualStyleBackColor = true;
            this.checkBoxIncludeVirusDefinitions.CheckedChanged += new System.EventHandler(this.checkBoxIncludeVirusDefinitions_CheckedChanged);
            // 
            // AntiVirus
            // 
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.checkBoxUninstallOldAV);
            this.Controls.Add(this.TreeList);
            this.Controls.Add(this.buttonConfigure);
            this.Controls.Add(this.comboBoxSettings);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Name = "AntiVirus";
            resources.ApplyResources(this, "$this");
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// The getter returns the selected BehaviorValue as text, or an empty string when nothing
        /// is selected. The setter selects the first entry for a null or empty value when the
        /// combo box holds at least one item; otherwise it selects by value.
        /// </summary>
        public string AVBehavior
        {
            get
            {
                if (comboBoxSettings.SelectedValue != null)
                    return comboBoxSettings.SelectedValue.ToString();
                return "";
            }
            set
            {
                if (value == null || value == "")
                {
                    if (comboBoxSettings.Items.Count > 0)
                        comboBoxSettings.SelectedIndex = 0;
                    return;
                }
                comboBoxSettings.SelectedValue = value;
            }
        }

        /// <summary>
        /// The check box values are not written here, because the CheckedChanged handlers and
        /// HidePanel have already pushed them into the data object.
        /// </summary>
        public override bool OnOk()
        {
            // Fill the data object with the data from the panel
            bool returnFlag = false;
            try
            {
                AntiVirusDataObject antiVirusDataObject = ((ClientCfgPanelManager)PanelManager).antiVirusDataObject;
                {

                    ((ClientConfigDataObject)antiVirusDataObject).Component = this.component;
                    ((ClientConfigDataObject)antiVirusDataObject).Pm = ((ClientCfgPanelManager)PanelManager);

                    // A list that never loaded keeps the stored behavior.
                    if (comboBoxSettings.DataSource != null)
                        antiVirusDataObject.AVBehavior = AVBehavior;
                    ((ScheduleDataObject)antiVirusDataObject).SchedulerItem = this.SchedulerItem;
                    returnFlag = true;
                }
            }
            catch (Exception ex)
            {
                returnFlag = false;
            }
            return returnFlag;
        }

        public override bool OnLoad()
        {
            // Fill the panel from the data object
            AntiVirusDataObject antiVirusDataObject;
            bool returnFlag = false;
            if (PanelManager != null)
            {
                try
                {
                    // Must come first so that the AVBehavior setter below finds its value among
                    // the bound items.
                    SetEndUserSettings();
                    antiVirusDataObject = ((ClientCfgPanelManager)PanelManager).antiVirusDataObject;

                    AVBehavior = antiVirusDataObject.AVBehavior;
                    // Setting Checked raises CheckedChanged, which writes the same value straight
                    // back to the data object.
                    checkBoxUninstallOldAV.Checked = antiVirusDataObject.RemoveOldAV;
                    checkBoxIncludeVirusDefinitions.Checked = antiVirusDataObject.IncludeVirusDefinitions;

                    SchedulerItem = ((ScheduleDataObject)antiVirusDataObject).SchedulerItem;
                    returnFlag = true;
                }
                catch (Exception ex)
                {
                    returnFlag = false;
                }
            }
            else
            {
                return false;
            }
            return returnFlag;
        }

        public override CyviVia.ManagementSuite.WinConsole.Help.HelpIDs HelpID
        {
            get
            {
                return (CyviVia.ManagementSuite.WinConsole.Help.HelpIDs)HelpIDs.AgentProfile_Antivirus;
            }
        }

        public override string TreeNodeName
        {
            get
            {
                System.Resources.ResourceManager resources = new System.Resources.ResourceManager("ClientConfig.Resource1", System.Reflection.Assembly.GetExecutingAssembly());
                return resources.GetString("Antivirus.Name");
            }
        }

        /// <summary>
        /// Each dictionary entry becomes one AgentBehaviorItem, built from its value as text and
        /// its key. If the patch tool is not available, the list is left empty.
        /// </summary>
        public void GetAgentBehaviors()
        {
            avSettings.Clear();
            IAgentBehavior patch = FormMain.GetTool("PatchForm", false, true) as IAgentBehavior;
            if (patch != null)
            {
                ListDictionary settings = patch.GetAVBehaviors();
                foreach (string key in settings.Keys)
                    avSettings.Add(new AgentBehaviorItem(settings[key].ToString(), key));
            }
        }

        /// <summary>
        /// Reloads the check boxes from the data object before the panel appears, so values changed
        /// elsewhere while the panel was hidden are shown.
        /// </summary>
        public override void ShowPanel()
        {
            if (PanelManager != null)
            {
                checkBoxUninstallOldAV.Checked = ((ClientCfgPanelManager)PanelManager).antiVirusDataObject.RemoveOldAV;
                checkBoxIncludeVirusDefinitions.Checked = ((ClientCfgPanelManager)PanelManager).antiVirusDataObject.IncludeVirusDefinitions;
            }
            base.ShowPanel();
        }

        /// <summary>
        /// Saves the check boxes into the data object before hiding, the reverse of ShowPanel.
        /// </summary>
        public override void HidePanel()
        {
            if (PanelManager != null)
            {
                ((ClientCfgPanelManager)PanelManager).antiVirusDataObject.RemoveOldAV = checkBoxUninstallOldAV.Checked;
                ((ClientCfgPanelManager)PanelManager).antiVirusDataObject.IncludeVirusDefinitions = checkBoxIncludeVirusDefinitions.Checked;
            }
            base.HidePanel();
        }

        public void SetEndUserSettings()
        {
			try
			{
			GetAgentBehaviors();			
            // The same ArrayList instance was just refilled, so clearing DataSource first makes
            // the combo box re-read it.
            comboBoxSettings.DataSource = null;
            comboBoxSettings.DataSource = avSettings;
            comboBoxSettings.DisplayMember = "BehaviorName";
            comboBoxSettings.ValueMember = "BehaviorValue";

			}
			catch (Exception)
			{}
		}

        /// <summary>
        /// Keeps the current selection, lets the patch tool's manager edit the behaviors, then
        /// reloads the list and reselects. Example: if A is selected and the manager returns an
        /// empty string, A is reselected; if it returns B, B is selected.
        /// </summary>
        private void buttonConfigure_Click(object sender, EventArgs e)
        {
			try
			{
                string original = AVBehavior;
                IAgentBehavior patch = FormMain.GetTool("PatchForm", false, true) as IAgentBehavior;
                if (patch != null)
                    {
                        string settings = patch.ManageAVBehaviors();
                        original = settings != string.Empty ? settings : original;
                    }
                SetEndUserSettings();
                AVBehavior = original;
			}
			catch (Exception )
			{}
		}

        private void checkBoxUninstallOldAV_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                AntiVirusDataObject antiVirusDataObject = ((ClientCfgPanelManager)PanelManager).antiVirusDataObject;
                antiVirusDataObject.RemoveOldAV = checkBoxUninstallOldAV.Checked;
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// This can only narrow the base result. Configure stays enabled only if the base left it
        /// enabled and the user's rights check for managing patch behaviors and modifying the agent
        /// config passes.
        /// </summary>
        public override void EnableControls()
        {
            base.EnableControls();
            if (this.buttonConfigure.Enabled)
                this.buttonConfigure.Enabled = Global.MainForm.NTUser.CheckRights(new CyviVia.ManagementSuite.UserManagement.Business.DALSALORRights[]{CyviVia.ManagementSuite.UserManagement.Business.DALSALORRights.MANAGE_PATCH_BEHAVIORS, CyviVia.ManagementSuite.UserManagement.Business.DALSALORRights.MODIFY_AGENT_CONFIG});
        }

        /// <summary>
        /// Pushes the value immediately so that the data object stays current even if the panel is
        /// never hidden before OnOk.
        /// </summary>
        private void checkBoxIncludeVirusDefinitions_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                AntiVirusDataObject antiVirusDataObject = ((ClientCfgPanelManager)PanelManager).antiVirusDataObject;
                antiVirusDataObject.IncludeVirusDefinitions = checkBoxIncludeVirusDefinitions.Checked;
            }
            catch (Exception)
            { }
        }
    }
}
