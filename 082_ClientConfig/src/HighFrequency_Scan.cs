/*
 * Holds the settings for the high-frequency vulnerability scan in Windows Forms controls and
 * copies them to and from the HighFreqVulScanDataObject held by the ClientCfgPanelManager. OnLoad
 * first fills the behaviour combo box from the PatchForm tool, then pushes the stored values into
 * the controls through the public properties. OnOk reads the same properties back into the data
 * object. The controls themselves are the panel's only state. checkBoxEnabled gates every other
 * input, and ValidatePanel rejects an enabled scan that has no behaviour selected.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using Microsoft.Win32;

using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.WinConsole.Tools;
using CyviVia.ManagementSuite.WinConsole.Tools.Scripts;
using CyviVia.ManagementSuite.WinConsole;
using System.Collections.Specialized;
using CyviVia.ManagementSuite.Diagnostics;


namespace ClientConfig
{
	/// <summary>
	/// Configuration panel for the high frequency vulnerability scan.
	/// </summary>
	public class HighFrequency_Scan : CustomClientCfgPanelObject
	{
		private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.RichTextBox richTextBox1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ErrorProvider errorProviderBetweenhourto;
		private System.Windows.Forms.ErrorProvider errorProviderBetweenHourfrom;
		private System.Windows.Forms.ErrorProvider errorProviderFrquency;
		private System.Windows.Forms.Label TreeList;
        private System.Windows.Forms.CheckBox checkBoxEnabled;
        private Panel panel;
        private ComboBox comboBoxEndUserSettings;
        private Button buttonConfigure;
        private ComboBox comboBoxFrequency;
        private Label labelSetting;
        private Label labelEvery;
        private CheckBox checkBoxUser;
        private Label label1;
        private int _customGroup;
        /// <summary>
        /// Rebuilt in place by GetAgentBehaviors and bound as the DataSource of
        /// comboBoxEndUserSettings, so its contents are what the combo box can select.
        /// </summary>
        private ArrayList agentBehaviors = new ArrayList();
          
		public HighFrequency_Scan()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			ResourceManager resources = new ResourceManager(typeof(HighFrequency_Scan));
			tagName = "HighFreqVulScan";
			
            // Going through the property setter unchecks checkBoxUser, so a new panel starts
            // without the logged-in restriction.
            LoggedInState = CyviVia.ManagementSuite.WinConsole.Tools.Scripts.LocalSchedulerListItem.MachineLockedStateEnum.LockedOutNoUnscheduledScript;
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

        public override bool ValidatePanel(out string errorMsg)
        {
            // Stays empty whenever the method returns true.
            errorMsg = "";

            
            //Error if the scan is enabled but no behavior group is chosen.
            if (HighFreqValScanEnabled && AgentBehavior.Length == 0)
            {
                // The message text comes from the ClientConfig.Resource1 resources in this
                // assembly, not from the panel's own resources.
                System.Resources.ResourceManager resources = new System.Resources.ResourceManager("ClientConfig.Resource1", System.Reflection.Assembly.GetExecutingAssembly());
                string fill_field = resources.GetString("HighFrequency_Scan_ChooseGroup");
                string field_name = resources.GetString("HighFrequency_Scan");
                errorMsg = fill_field;
                return false;
            }
            return true;
            
        }

		/// <summary>
		/// Save object values to data object
		/// </summary>
		public override bool OnOk()
		{
            bool retVal = false;
            
            try
            {               
                // Writes straight into the manager's shared data object. Any exception, such as a
                // failed cast or a property that throws, makes OnOk return false, and fields
                // assigned before the throw keep their new values.
                HighFreqVulScanDataObject highFreqObject = ((ClientCfgPanelManager)PanelManager).highFreqVulScanDataObject;
                //set base object values
                highFreqObject.Component = component;
                highFreqObject.Pm = (ClientCfgPanelManager)PanelManager;

                //set high frequency scan values
                highFreqObject.HighFreqVulScanEnable = HighFreqValScanEnabled;

                highFreqObject.AgentBehavior = AgentBehavior;
                highFreqObject.FrequencyNumber = FrequencyNumber;
                highFreqObject.LoggedInState = LoggedInState;

                retVal = true;
            }
            catch (Exception)
            {
                retVal = false;
            }

            return retVal;

		}

       
		/// <summary>
		/// Set object properties with those stored in data object, Called from inherited class
		/// </summary>
		public override bool OnLoad()
		{
			//load object from base data class
            bool retVal = false;
            
			if( PanelManager != null )
			{
				try
				{

                    // Must run before AgentBehavior is assigned below, because SelectedValue can
                    // only match an item once the combo box is bound to the behaviour list.
                    SetEndUserSettings();

                    HighFreqVulScanDataObject highFreqObject = ((ClientCfgPanelManager)PanelManager).highFreqVulScanDataObject;
									
					HighFreqValScanEnabled = highFreqObject.HighFreqVulScanEnable;
                    LoggedInState = highFreqObject.LoggedInState;
                    FrequencyNumber = highFreqObject.FrequencyNumber;
                    // Called directly because setting Checked to the value it already has raises
                    // no CheckedChanged, and the dependent controls would otherwise keep their
                    // designer enabled state. When the scan is disabled, this also clears
                    // checkBoxUser.
                    checkBoxEnabled_CheckedChanged(null, null);

                    AgentBehavior = highFreqObject.AgentBehavior;
                    // Reapplies the stored state after the handler may have cleared it. While the
                    // scan is disabled, the getter still reports LockedOutNoUnscheduledScript
                    // because it also requires checkBoxUser.Enabled.
                    LoggedInState = highFreqObject.LoggedInState;                    

                    retVal = true;
				}
				catch (Exception)
				{
                    retVal = false;
				}
			}
			else
			{
				// Without a panel manager there is no data object, so no control is touched.
				return false;
			}
            
            return retVal;
		}

        /// <summary>
        /// Builds one AgentBehaviorItem per entry in the ListDictionary that the PatchForm tool
        /// returns. If that tool is unavailable or does not implement IAgentBehavior, the list is
        /// left empty.
        /// </summary>
        public void GetAgentBehaviors()
        {
            agentBehaviors.Clear();

            IAgentBehavior iface = FormMain.GetTool("PatchForm", false, true) as IAgentBehavior;
            if (iface != null)
            {
                ListDictionary ss = iface.GetAgentBehaviorsWithGroup();
                foreach (string sKey in ss.Keys)
                {

                    AgentBehaviorItem item = new AgentBehaviorItem(ss[sKey].ToString(), sKey);
                    agentBehaviors.Add(item);
                }

                try
                {
                    // Sorting depends on how AgentBehaviorItem compares items. A failure is
                    // ignored, and the list is still used in whatever order it has.
                    agentBehaviors.Sort();
                }
                catch (Exception) { }

            }
        }

        public void SetEndUserSettings()
        {
            try
            {
                GetAgentBehaviors();

				// Clearing the DataSource first forces a rebind. Assigning the same ArrayList
				// reference again would not refresh the items after the list was rebuilt in place.
				// Rebinding resets the selection, so callers set AgentBehavior again afterwards.
				comboBoxEndUserSettings.DataSource = null; 
                comboBoxEndUserSettings.DataSource = agentBehaviors;
                comboBoxEndUserSettings.DisplayMember = "BehaviorName";
                comboBoxEndUserSettings.ValueMember = "BehaviorValue";
            }
            catch (Exception)
            {
            }
        }

		public override CyviVia.ManagementSuite.WinConsole.Help.HelpIDs HelpID
		{
			get
			{
				return HelpIDs.Config_HighFreqVulScan;
			}
		}

		public override string TreeNodeName
		{
			get
			{
				// Uses the same resource key as the TreeList label, so the tree node and the panel
				// heading show the same text.
				ResourceManager resources = new ResourceManager(typeof(HighFrequency_Scan));	
			
				return resources.GetString("TreeList.Text");
			}
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            ResourceManager resources = new ResourceManager(typeof(HighFrequency_Scan));
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.errorProviderBetweenhourto = new System.Windows.Forms.ErrorProvider();
			this.TreeList = new System.Windows.Forms.Label();
            this.checkBoxEnabled = new System.Windows.Forms.CheckBox();
            this.panel = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBoxUser = new System.Windows.Forms.CheckBox();
            this.comboBoxEndUserSettings = new System.Windows.Forms.ComboBox();
            this.buttonConfigure = new System.Windows.Forms.Button();
            this.labelSetting = new System.Windows.Forms.Label();
            this.labelEvery = new System.Windows.Forms.Label();
            this.comboBoxFrequency = new System.Windows.Forms.ComboBox();
			this.errorProviderBetweenHourfrom = new System.Windows.Forms.ErrorProvider();
			this.errorProviderFrquency = new System.Windows.Forms.ErrorProvider();
            this.panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageSize = ((System.Drawing.Size)(resources.GetObject("imageList1.ImageSize")));
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
            // 
            // richTextBox1
            // 
            this.richTextBox1.AccessibleDescription = resources.GetString("richTextBox1.AccessibleDescription");
            this.richTextBox1.AccessibleName = resources.GetString("richTextBox1.AccessibleName");
            this.richTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("richTextBox1.Anchor")));
            this.richTextBox1.AutoSize = ((bool)(resources.GetObject("richTextBox1.AutoSize")));
            this.richTextBox1.BackColor = System.Drawing.SystemColors.Control;
            this.richTextBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("richTextBox1.BackgroundImage")));
            this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBox1.BulletIndent = ((int)(resources.GetObject("richTextBox1.BulletIndent")));
            this.richTextBox1.Cursor = System.Windows.Forms.Cursors.Default;
            this.richTextBox1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("richTextBox1.Dock")));
            this.richTextBox1.Enabled = ((bool)(resources.GetObject("richTextBox1.Enabled")));
			this.errorProviderBetweenhourto.SetError(this.richTextBox1, resources.GetString("richTextBox1.Error"));
			this.errorProviderBetweenHourfrom.SetError(this.richTextBox1, resources.GetString("richTextBox1.Error1"));
			this.errorProviderFrquency.SetError(this.richTextBox1, resources.GetString("richTextBox1.Error2"));
            this.richTextBox1.Font = ((System.Drawing.Font)(resources.GetObject("richTextBox1.Font")));
			this.errorProviderBetweenHourfrom.SetIconAlignment(this.richTextBox1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("richTextBox1.IconAlignment"))));
			this.errorProviderFrquency.SetIconAlignment(this.richTextBox1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("richTextBox1.IconAlignment1"))));
			this.errorProviderBetweenhourto.SetIconAlignment(this.richTextBox1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("richTextBox1.IconAlignment2"))));
			this.errorProviderFrquency.SetIconPadding(this.richTextBox1, ((int)(resources.GetObject("richTextBox1.IconPadding"))));
			this.errorProviderBetweenHourfrom.SetIconPadding(this.richTextBox1, ((int)(resources.GetObject("richTextBox1.IconPadding1"))));
			this.errorProviderBetweenhourto.SetIconPadding(this.richTextBox1, ((int)(resources.GetObject("richTextBox1.IconPadding2"))));
            this.richTextBox1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("richTextBox1.ImeMode")));
            this.richTextBox1.Location = ((System.Drawing.Point)(resources.GetObject("richTextBox1.Location")));
            this.richTextBox1.MaxLength = ((int)(resources.GetObject("richTextBox1.MaxLength")));
            this.richTextBox1.Multiline = ((bool)(resources.GetObject("richTextBox1.Multiline")));
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.RightMargin = ((int)(resources.GetObject("richTextBox1.RightMargin")));
            this.richTextBox1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("richTextBox1.RightToLeft")));
            this.richTextBox1.ScrollBars = ((System.Windows.Forms.RichTextBoxScrollBars)(resources.GetObject("richTextBox1.ScrollBars")));
            this.richTextBox1.Size = ((System.Drawing.Size)(resources.GetObject("richTextBox1.Size")));
            this.richTextBox1.TabIndex = ((int)(resources.GetObject("richTextBox1.TabIndex")));
            this.richTextBox1.TabStop = false;
            this.richTextBox1.Text = resources.GetString("richTextBox1.Text");
            this.richTextBox1.Visible = ((bool)(resources.GetObject("richTextBox1.Visible")));
            this.richTextBox1.WordWrap = ((bool)(resources.GetObject("richTextBox1.WordWrap")));
            this.richTextBox1.ZoomFactor = ((float)(resources.GetObject("richTextBox1.ZoomFactor")));
            // 
            // errorProviderBetweenhourto
            // 
			this.errorProviderBetweenhourto.ContainerControl = this;
			this.errorProviderBetweenhourto.Icon = ((System.Drawing.Icon)(resources.GetObject("errorProviderBetweenhourto.Icon")));
            // 
            // TreeList
            // 
            this.TreeList.AccessibleDescription = resources.GetString("TreeList.AccessibleDescription");
            this.TreeList.AccessibleName = resources.GetString("TreeList.AccessibleName");
            this.TreeList.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("TreeList.Anchor")));
            this.TreeList.AutoSize = ((bool)(resources.GetObject("TreeList.AutoSize")));
            this.TreeList.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("TreeList.Dock")));
            this.TreeList.Enabled = ((bool)(resources.GetObject("TreeList.Enabled")));
			this.errorProviderBetweenHourfrom.SetError(this.TreeList, resources.GetString("TreeList.Error"));
			this.errorProviderFrquency.SetError(this.TreeList, resources.GetString("TreeList.Error1"));
			this.errorProviderBetweenhourto.SetError(this.TreeList, resources.GetString("TreeList.Error2"));
            this.TreeList.Font = ((System.Drawing.Font)(resources.GetObject("TreeList.Font")));
			this.errorProviderBetweenHourfrom.SetIconAlignment(this.TreeList, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("TreeList.IconAlignment"))));
			this.errorProviderFrquency.SetIconAlignment(this.TreeList, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("TreeList.IconAlignment1"))));
			this.errorProviderBetweenhourto.SetIconAlignment(this.TreeList, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("TreeList.IconAlignment2"))));
			this.errorProviderBetweenhourto.SetIconPadding(this.TreeList, ((int)(resources.GetObject("TreeList.IconPadding"))));
			this.errorProviderBetweenHourfrom.SetIconPadding(this.TreeList, ((int)(resources.GetObject("TreeList.IconPadding1"))));
			this.errorProviderFrquency.SetIconPadding(this.TreeList, ((int)(resources.GetObject("TreeList.IconPadding2"))));
            this.TreeList.Image = ((System.Drawing.Image)(resources.GetObject("TreeList.Image")));
            this.TreeList.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("TreeList.ImageAlign")));
            this.TreeList.ImageIndex = ((int)(resources.GetObject("TreeList.ImageIndex")));
            this.TreeList.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("TreeList.ImeMode")));
            this.TreeList.Location = ((System.Drawing.Point)(resources.GetObject("TreeList.Location")));
            this.TreeList.Name = "TreeList";
            this.TreeList.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("TreeList.RightToLeft")));
            this.TreeList.Size = ((System.Drawing.Size)(resources.GetObject("TreeList.Size")));
            this.TreeList.TabIndex = ((int)(resources.GetObject("TreeList.TabIndex")));
            this.TreeList.Text = resources.GetString("TreeList.Text");
            this.TreeList.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("TreeList.TextAlign")));
            this.TreeList.Visible = ((bool)(resources.GetObject("TreeList.Visible")));
            // 
            // checkBoxEnabled
            // 
            this.checkBoxEnabled.AccessibleDescription = resources.GetString("checkBoxEnabled.AccessibleDescription");
            this.checkBoxEnabled.AccessibleName = resources.GetString("checkBoxEnabled.AccessibleName");
            this.checkBoxEnabled.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("checkBoxEnabled.Anchor")));
            this.checkBoxEnabled.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("checkBoxEnabled.Appearance")));
            this.checkBoxEnabled.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("checkBoxEnabled.BackgroundImage")));
            this.checkBoxEnabled.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxEnabled.CheckAlign")));
            this.checkBoxEnabled.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("checkBoxEnabled.Dock")));
            this.checkBoxEnabled.Enabled = ((bool)(resources.GetObject("checkBoxEnabled.Enabled")));
			this.errorProviderBetweenHourfrom.SetError(this.checkBoxEnabled, resources.GetString("checkBoxEnabled.Error"));
			this.errorProviderFrquency.SetError(this.checkBoxEnabled, resources.GetString("checkBoxEnabled.Error1"));
			this.errorProviderBetweenhourto.SetError(this.checkBoxEnabled, resources.GetString("checkBoxEnabled.Error2"));
            this.checkBoxEnabled.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("checkBoxEnabled.FlatStyle")));
            this.checkBoxEnabled.Font = ((System.Drawing.Font)(resources.GetObject("checkBoxEnabled.Font")));
			this.errorProviderBetweenHourfrom.SetIconAlignment(this.checkBoxEnabled, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("checkBoxEnabled.IconAlignment"))));
			this.errorProviderBetweenhourto.SetIconAlignment(this.checkBoxEnabled, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("checkBoxEnabled.IconAlignment1"))));
			this.errorProviderFrquency.SetIconAlignment(this.checkBoxEnabled, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("checkBoxEnabled.IconAlignment2"))));
			this.errorProviderFrquency.SetIconPadding(this.checkBoxEnabled, ((int)(resources.GetObject("checkBoxEnabled.IconPadding"))));
			this.errorProviderBetweenhourto.SetIconPadding(this.checkBoxEnabled, ((int)(resources.GetObject("checkBoxEnabled.IconPadding1"))));
			this.errorProviderBetweenHourfrom.SetIconPadding(this.checkBoxEnabled, ((int)(resources.GetObject("checkBoxEnabled.IconPadding2"))));
            this.checkBoxEnabled.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxEnabled.Image")));
            this.checkBoxEnabled.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxEnabled.ImageAlign")));
            this.checkBoxEnabled.ImageIndex = ((int)(resources.GetObject("checkBoxEnabled.ImageIndex")));
            this.checkBoxEnabled.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("checkBoxEnabled.ImeMode")));
            this.checkBoxEnabled.Location = ((System.Drawing.Point)(resources.GetObject("checkBoxEnabled.Location")));
            this.checkBoxEnabled.Name = "checkBoxEnabled";
            this.checkBoxEnabled.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("checkBoxEnabled.RightToLeft")));
            this.checkBoxEnabled.Size = ((System.Drawing.Size)(resources.GetObject("checkBoxEnabled.Size")));
            this.checkBoxEnabled.TabIndex = ((int)(resources.GetObject("checkBoxEnabled.TabIndex")));
            this.checkBoxEnabled.Text = resources.GetString("checkBoxEnabled.Text");
            this.checkBoxEnabled.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxEnabled.TextAlign")));
            this.checkBoxEnabled.Visible = ((bool)(resources.GetObject("checkBoxEnabled.Visible")));
            this.checkBoxEnabled.CheckedChanged += new System.EventHandler(this.checkBoxEnabled_CheckedChanged);
            // 
            // panel
            // 
            this.panel.AccessibleDescription = resources.GetString("panel.AccessibleDescription");
            this.panel.AccessibleName = resources.GetString("panel.AccessibleName");
            this.panel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("panel.Anchor")));
            this.panel.AutoScroll = ((bool)(resources.GetObject("panel.AutoScroll")));
            this.panel.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("panel.AutoScrollMargin")));
            this.panel.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("panel.AutoScrollMinSize")));
            this.panel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel.BackgroundImage")));
            this.panel.Controls.Add(this.label1);
            this.panel.Controls.Add(this.checkBoxUser);
            this.panel.Controls.Add(this.comboBoxEndUserSettings);
            this.panel.Controls.Add(this.buttonConfigure);
            this.panel.Controls.Add(this.labelSetting);
            this.panel.Controls.Add(this.labelEvery);
            this.panel.Controls.Add(this.comboBoxFrequency);
            this.panel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("panel.Dock")));
            this.panel.Enabled = ((bool)(resources.GetObject("panel.Enabled")));
			this.errorProviderBetweenhourto.SetError(this.panel, resources.GetString("panel.Error"));
			this.errorProviderFrquency.SetError(this.panel, resources.GetString("panel.Error1"));
			this.errorProviderBetweenHourfrom.SetError(this.panel, resources.GetString("panel.Error2"));
            this.panel.Font = ((System.Drawing.Font)(resources.GetObject("panel.Font")));
			this.errorProviderBetweenhourto.SetIconAlignment(this.panel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("panel.IconAlignment"))));
			this.errorProviderBetweenHourfrom.SetIconAlignment(this.panel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("panel.IconAlignment1"))));
			this.errorProviderFrquency.SetIconAlignment(this.panel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("panel.IconAlignment2"))));
			this.errorProviderBetweenhourto.SetIconPadding(this.panel, ((int)(resources.GetObject("panel.IconPadding"))));
			this.errorProviderFrquency.SetIconPadding(this.panel, ((int)(resources.GetObject("panel.IconPadding1"))));
			this.errorProviderBetweenHourfrom.SetIconPadding(this.panel, ((int)(resources.GetObject("panel.IconPadding2"))));
            this.panel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("panel.ImeMode")));
            this.panel.Location = ((System.Drawing.Point)(resources.GetObject("panel.Location")));
            this.panel.Name = "panel";
            this.panel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("panel.RightToLeft")));
            this.panel.Size = ((System.Drawing.Size)(resources.GetObject("panel.Size")));
            this.panel.TabIndex = ((int)(resources.GetObject("panel.TabIndex")));
            this.panel.Text = resources.GetString("panel.Text");
            this.panel.Visible = ((bool)(resources.GetObject("panel.Visible")));
            // 
            // label1
            // 
            this.label1.AccessibleDescription = resources.GetString("label1.AccessibleDescription");
            this.label1.AccessibleName = resources.GetString("label1.AccessibleName");
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("label1.Anchor")));
            this.label1.AutoSize = ((bool)(resources.GetObject("label1.AutoSize")));
            this.label1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("label1.Dock")));
            this.label1.Enabled = ((bool)(resources.GetObject("label1.Enabled")));
			this.errorProviderBetweenHourfrom.SetError(this.label1, resources.GetString("label1.Error"));
			this.errorProviderFrquency.SetError(this.label1, resources.GetString("label1.Error1"));
			this.errorProviderBetweenhourto.SetError(this.label1, resources.GetString("label1.Error2"));
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label1.Font = ((System.Drawing.Font)(resources.GetObject("label1.Font")));
			this.errorProviderBetweenHourfrom.SetIconAlignment(this.label1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label1.IconAlignment"))));
			this.errorProviderFrquency.SetIconAlignment(this.label1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label1.IconAlignment1"))));
			this.errorProviderBetweenhourto.SetIconAlignment(this.label1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label1.IconAlignment2"))));
			this.errorProviderBetweenhourto.SetIconPadding(this.label1, ((int)(resources.GetObject("label1.IconPadding"))));
			this.errorProviderBetweenHourfrom.SetIconPadding(this.label1, ((int)(resources.GetObject("label1.IconPadding1"))));
			this.errorProviderFrquency.SetIconPadding(this.label1, ((int)(resources.GetObject("label1.IconPadding2"))));
            this.label1.Image = ((System.Drawing.Image)(resources.GetObject("label1.Image")));
            this.label1.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label1.ImageAlign")));
            this.label1.ImageIndex = ((int)(resources.GetObject("label1.ImageIndex")));
            this.label1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("label1.ImeMode")));
            this.label1.Location = ((System.Drawing.Point)(resources.GetObject("label1.Location")));
            this.label1.Name = "label1";
            this.label1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("label1.RightToLeft")));
            this.label1.Size = ((System.Drawing.Size)(resources.GetObject("label1.Size")));
            this.label1.TabIndex = ((int)(resources.GetObject("label1.TabIndex")));
            this.label1.Text = resources.GetString("label1.Text");
            this.label1.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label1.TextAlign")));
            this.label1.Visible = ((bool)(resources.GetObject("label1.Visible")));
            // 
            // checkBoxUser
            // 
            this.checkBoxUser.AccessibleDescription = resources.GetString("checkBoxUser.AccessibleDescription");
            this.checkBoxUser.AccessibleName = resources.GetString("checkBoxUser.AccessibleName");
            this.checkBoxUser.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("checkBoxUser.Anchor")));
            this.checkBoxUser.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("checkBoxUser.Appearance")));
            this.checkBoxUser.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("checkBoxUser.BackgroundImage")));
            this.checkBoxUser.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxUser.CheckAlign")));
            this.checkBoxUser.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("checkBoxUser.Dock")));
            this.checkBoxUser.Enabled = ((bool)(resources.GetObject("checkBoxUser.Enabled")));
			this.errorProviderBetweenHourfrom.SetError(this.checkBoxUser, resources.GetString("checkBoxUser.Error"));
			this.errorProviderFrquency.SetError(this.checkBoxUser, resources.GetString("checkBoxUser.Error1"));
			this.errorProviderBetweenhourto.SetError(this.checkBoxUser, resources.GetString("checkBoxUser.Error2"));
            this.checkBoxUser.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("checkBoxUser.FlatStyle")));
            this.checkBoxUser.Font = ((System.Drawing.Font)(resources.GetObject("checkBoxUser.Font")));
			this.errorProviderBetweenHourfrom.SetIconAlignment(this.checkBoxUser, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("checkBoxUser.IconAlignment"))));
			this.errorProviderBetweenhourto.SetIconAlignment(this.checkBoxUser, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("checkBoxUser.IconAlignment1"))));
			this.errorProviderFrquency.SetIconAlignment(this.checkBoxUser, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("checkBoxUser.IconAlignment2"))));
			this.errorProviderFrquency.SetIconPadding(this.checkBoxUser, ((int)(resources.GetObject("checkBoxUser.IconPadding"))));
			this.errorProviderBetweenhourto.SetIconPadding(this.checkBoxUser, ((int)(resources.GetObject("checkBoxUser.IconPadding1"))));
			this.errorProviderBetweenHourfrom.SetIconPadding(this.checkBoxUser, ((int)(resources.GetObject("checkBoxUser.IconPadding2"))));
            this.checkBoxUser.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxUser.Image")));
            this.checkBoxUser.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxUser.ImageAlign")));
            this.checkBoxUser.ImageIndex = ((int)(resources.GetObject("checkBoxUser.ImageIndex")));
            this.checkBoxUser.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("checkBoxUser.ImeMode")));
            this.checkBoxUser.Location = ((System.Drawing.Point)(resources.GetObject("checkBoxUser.Location")));
            this.checkBoxUser.Name = "checkBoxUser";
            this.checkBoxUser.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("checkBoxUser.RightToLeft")));
            this.checkBoxUser.Size = ((System.Drawing.Size)(resources.GetObject("checkBoxUser.Size")));
            this.checkBoxUser.TabIndex = ((int)(resources.GetObject("checkBoxUser.TabIndex")));
            this.checkBoxUser.Text = resources.GetString("checkBoxUser.Text");
            this.checkBoxUser.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxUser.TextAlign")));
            this.checkBoxUser.Visible = ((bool)(resources.GetObject("checkBoxUser.Visible")));
            // 
            // comboBoxEndUserSettings
            // 
            this.comboBoxEndUserSettings.AccessibleDescription = resources.GetString("comboBoxEndUserSettings.AccessibleDescription");
            this.comboBoxEndUserSettings.AccessibleName = resources.GetString("comboBoxEndUserSettings.AccessibleName");
            this.comboBoxEndUserSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("comboBoxEndUserSettings.Anchor")));
            this.comboBoxEndUserSettings.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("comboBoxEndUserSettings.BackgroundImage")));
            this.comboBoxEndUserSettings.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("comboBoxEndUserSettings.Dock")));
            this.comboBoxEndUserSettings.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxEndUserSettings.Enabled = ((bool)(resources.GetObject("comboBoxEndUserSettings.Enabled")));
			this.errorProviderBetweenhourto.SetError(this.comboBoxEndUserSettings, resources.GetString("comboBoxEndUserSettings.Error"));
			this.errorProviderBetweenHourfrom.SetError(this.comboBoxEndUserSettings, resources.GetString("comboBoxEndUserSettings.Error1"));
			this.errorProviderFrquency.SetError(this.comboBoxEndUserSettings, resources.GetString("comboBoxEndUserSettings.Error2"));
            this.comboBoxEndUserSettings.Font = ((System.Drawing.Font)(resources.GetObject("comboBoxEndUserSettings.Font")));
			this.errorProviderBetweenhourto.SetIconAlignment(this.comboBoxEndUserSettings, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("comboBoxEndUserSettings.IconAlignment"))));
			this.errorProviderFrquency.SetIconAlignment(this.comboBoxEndUserSettings, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("comboBoxEndUserSettings.IconAlignment1"))));
			this.errorProviderBetweenHourfrom.SetIconAlignment(this.comboBoxEndUserSettings, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("comboBoxEndUserSettings.IconAlignment2"))));
			this.errorProviderFrquency.SetIconPadding(this.comboBoxEndUserSettings, ((int)(resources.GetObject("comboBoxEndUserSettings.IconPadding"))));
			this.errorProviderBetweenhourto.SetIconPadding(this.comboBoxEndUserSettings, ((int)(resources.GetObject("comboBoxEndUserSettings.IconPadding1"))));
			this.errorProviderBetweenHourfrom.SetIconPadding(this.comboBoxEndUserSettings, ((int)(resources.GetObject("comboBoxEndUserSettings.IconPadding2"))));
            this.comboBoxEndUserSettings.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("comboBoxEndUserSettings.ImeMode")));
            this.comboBoxEndUserSettings.IntegralHeight = ((bool)(resources.GetObject("comboBoxEndUserSettings.IntegralHeight")));
            this.comboBoxEndUserSettings.ItemHeight = ((int)(resources.GetObject("comboBoxEndUserSettings.ItemHeight")));
            this.comboBoxEndUserSettings.Location = ((System.Drawing.Point)(resources.GetObject("comboBoxEndUserSettings.Location")));
            this.comboBoxEndUserSettings.MaxDropDownItems = ((int)(resources.GetObject("comboBoxEndUserSettings.MaxDropDownItems")));
            this.comboBoxEndUserSettings.MaxLength = ((int)(resources.GetObject("comboBoxEndUserSettings.MaxLength")));
            this.comboBoxEndUserSettings.Name = "comboBoxEndUserSettings";
            this.comboBoxEndUserSettings.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("comboBoxEndUserSettings.RightToLeft")));
            this.comboBoxEndUserSettings.Size = ((System.Drawing.Size)(resources.GetObject("comboBoxEndUserSettings.Size")));
            this.comboBoxEndUserSettings.TabIndex = ((int)(resources.GetObject("comboBoxEndUserSettings.TabIndex")));
            this.comboBoxEndUserSettings.Text = resources.GetString("comboBoxEndUserSettings.Text");
            this.comboBoxEndUserSettings.Visible = ((bool)(resources.GetObject("comboBoxEndUserSettings.Visible")));
            // 
            // buttonConfigure
            // 
            this.buttonConfigure.AccessibleDescription = resources.GetString("buttonConfigure.AccessibleDescription");
            this.buttonConfigure.AccessibleName = resources.GetString("buttonConfigure.AccessibleName");
            this.buttonConfigure.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonConfigure.Anchor")));
            this.buttonConfigure.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonConfigure.BackgroundImage")));
            this.buttonConfigure.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonConfigure.Dock")));
            this.buttonConfigure.Enabled = ((bool)(resources.GetObject("buttonConfigure.Enabled")));
			this.errorProviderBetweenhourto.SetError(this.buttonConfigure, resources.GetString("buttonConfigure.Error"));
			this.errorProviderFrquency.SetError(this.buttonConfigure, resources.GetString("buttonConfigure.Error1"));
			this.errorProviderBetweenHourfrom.SetError(this.buttonConfigure, resources.GetString("buttonConfigure.Error2"));
            this.buttonConfigure.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonConfigure.FlatStyle")));
            this.buttonConfigure.Font = ((System.Drawing.Font)(resources.GetObject("buttonConfigure.Font")));
			this.errorProviderBetweenHourfrom.SetIconAlignment(this.buttonConfigure, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("buttonConfigure.IconAlignment"))));
			this.errorProviderBetweenhourto.SetIconAlignment(this.buttonConfigure, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("buttonConfigure.IconAlignment1"))));
			this.errorProviderFrquency.SetIconAlignment(this.buttonConfigure, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("buttonConfigure.IconAlignment2"))));
			this.errorProviderBetweenhourto.SetIconPadding(this.buttonConfigure, ((int)(resources.GetObject("buttonConfigure.IconPadding"))));
			this.errorProviderBetweenHourfrom.SetIconPadding(this.buttonConfigure, ((int)(resources.GetObject("buttonConfigure.IconPadding1"))));
			this.errorProviderFrquency.SetIconPadding(this.buttonConfigure, ((int)(resources.GetObject("buttonConfigure.IconPadding2"))));
            this.buttonConfigure.Image = ((System.Drawing.Image)(resources.GetObject("buttonConfigure.Image")));
            this.buttonConfigure.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonConfigure.ImageAlign")));
            this.buttonConfigure.ImageIndex = ((int)(resources.GetObject("buttonConfigure.ImageIndex")));
            this.buttonConfigure.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonConfigure.ImeMode")));
            this.buttonConfigure.Location = ((System.Drawing.Point)(resources.GetObject("buttonConfigure.Location")));
            this.buttonConfigure.Name = "buttonConfigure";
            this.buttonConfigure.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonConfigure.RightToLeft")));
            this.buttonConfigure.Size = ((System.Drawing.Size)(resources.GetObject("buttonConfigure.Size")));
            this.buttonConfigure.TabIndex = ((int)(resources.GetObject("buttonConfigure.TabIndex")));
            this.buttonConfigure.Text = resources.GetString("buttonConfigure.Text");
            this.buttonConfigure.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonConfigure.TextAlign")));
            this.buttonConfigure.Visible = ((bool)(resources.GetObject("buttonConfigure.Visible")));
            this.buttonConfigure.Click += new System.EventHandler(this.buttonConfigure_Click);
            // 
            // labelSetting
            // 
            this.labelSetting.AccessibleDescription = resources.GetString("labelSetting.AccessibleDescription");
            this.labelSetting.AccessibleName = resources.GetString("labelSetting.AccessibleName");
            this.labelSetting.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelSetting.Anchor")));
            this.labelSetting.AutoSize = ((bool)(resources.GetObject("labelSetting.AutoSize")));
            this.labelSetting.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelSetting.Dock")));
            this.labelSetting.Enabled = ((bool)(resources.GetObject("labelSetting.Enabled")));
			this.errorProviderBetweenHourfrom.SetError(this.labelSetting, resources.GetString("labelSetting.Error"));
			this.errorProviderFrquency.SetError(this.labelSetting, resources.GetString("labelSetting.Error1"));
			this.errorProviderBetweenhourto.SetError(this.labelSetting, resources.GetString("labelSetting.Error2"));
            this.labelSetting.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelSetting.Font = ((System.Drawing.Font)(resources.GetObject("labelSetting.Font")));
			this.errorProviderBetweenHourfrom.SetIconAlignment(this.labelSetting, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelSetting.IconAlignment"))));
			this.errorProviderFrquency.SetIconAlignment(this.labelSetting, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelSetting.IconAlignment1"))));
			this.errorProviderBetweenhourto.SetIconAlignment(this.labelSetting, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelSetting.IconAlignment2"))));
			this.errorProviderBetweenhourto.SetIconPadding(this.labelSetting, ((int)(resources.GetObject("labelSetting.IconPadding"))));
			this.errorProviderBetweenHourfrom.SetIconPadding(this.labelSetting, ((int)(resources.GetObject("labelSetting.IconPadding1"))));
			this.errorProviderFrquency.SetIconPadding(this.labelSetting, ((int)(resources.GetObject("labelSetting.IconPadding2"))));
            this.labelSetting.Image = ((System.Drawing.Image)(resources.GetObject("labelSetting.Image")));
            this.labelSetting.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelSetting.ImageAlign")));
            this.labelSetting.ImageIndex = ((int)(resources.GetObject("labelSetting.ImageIndex")));
            this.labelSetting.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelSetting.ImeMode")));
            this.labelSetting.Location = ((System.Drawing.Point)(resources.GetObject("labelSetting.Location")));
            this.labelSetting.Name = "labelSetting";
            this.labelSetting.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelSetting.RightToLeft")));
            this.labelSetting.Size = ((System.Drawing.Size)(resources.GetObject("labelSetting.Size")));
            this.labelSetting.TabIndex = ((int)(resources.GetObject("labelSetting.TabIndex")));
            this.labelSetting.Text = resources.GetString("labelSetting.Text");
            this.labelSetting.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelSetting.TextAlign")));
            this.labelSetting.Visible = ((bool)(resources.GetObject("labelSetting.Visible")));
            // 
            // labelEvery
            // 
            this.labelEvery.AccessibleDescription = resources.GetString("labelEvery.AccessibleDescription");
            this.labelEvery.AccessibleName = resources.GetString("labelEvery.AccessibleName");
            this.labelEvery.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelEvery.Anchor")));
            this.labelEvery.AutoSize = ((bool)(resources.GetObject("labelEvery.AutoSize")));
            this.labelEvery.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelEvery.Dock")));
            this.labelEvery.Enabled = ((bool)(resources.GetObject("labelEvery.Enabled")));
			this.errorProviderBetweenHourfrom.SetError(this.labelEvery, resources.GetString("labelEvery.Error"));
			this.errorProviderFrquency.SetError(this.labelEvery, resources.GetString("labelEvery.Error1"));
			this.errorProviderBetweenhourto.SetError(this.labelEvery, resources.GetString("labelEvery.Error2"));
            this.labelEvery.Font = ((System.Drawing.Font)(resources.GetObject("labelEvery.Font")));
			this.errorProviderBetweenHourfrom.SetIconAlignment(this.labelEvery, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelEvery.IconAlignment"))));
			this.errorProviderFrquency.SetIconAlignment(this.labelEvery, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelEvery.IconAlignment1"))));
			this.errorProviderBetweenhourto.SetIconAlignment(this.labelEvery, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelEvery.IconAlignment2"))));
			this.errorProviderBetweenhourto.SetIconPadding(this.labelEvery, ((int)(resources.GetObject("labelEvery.IconPadding"))));
			this.errorProviderBetweenHourfrom.SetIconPadding(this.labelEvery, ((int)(resources.GetObject("labelEvery.IconPadding1"))));
			this.errorProviderFrquency.SetIconPadding(this.labelEvery, ((int)(resources.GetObject("labelEvery.IconPadding2"))));
            this.labelEvery.Image = ((System.Drawing.Image)(resources.GetObject("labelEvery.Image")));
            this.labelEvery.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelEvery.ImageAlign")));
            this.labelEvery.ImageIndex = ((int)(resources.GetObject("labelEvery.ImageIndex")));
            this.labelEvery.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelEvery.ImeMode")));
            this.labelEvery.Location = ((System.Drawing.Point)(resources.GetObject("labelEvery.Location")));
            this.labelEvery.Name = "labelEvery";
            this.labelEvery.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelEvery.RightToLeft")));
            this.labelEvery.Size = ((System.Drawing.Size)(resources.GetObject("labelEvery.Size")));
            this.labelEvery.TabIndex = ((int)(resources.GetObject("labelEvery.TabIndex")));
            this.labelEvery.Text = resources.GetString("labelEvery.Text");
            this.labelEvery.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelEvery.TextAlign")));
            this.labelEvery.Visible = ((bool)(resources.GetObject("labelEvery.Visible")));
            // 
            // comboBoxFrequency
            // 
            this.comboBoxFrequency.AccessibleDescription = resources.GetString("comboBoxFrequency.AccessibleDescription");
            this.comboBoxFrequency.AccessibleName = resources.GetString("comboBoxFrequency.AccessibleName");
            this.comboBoxFrequency.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("comboBoxFrequency.Anchor")));
            this.comboBoxFrequency.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("comboBoxFrequency.BackgroundImage")));
            this.comboBoxFrequency.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("comboBoxFrequency.Dock")));
            this.comboBoxFrequency.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFrequency.Enabled = ((bool)(resources.GetObject("comboBoxFrequency.Enabled")));
			this.errorProviderBetweenhourto.SetError(this.comboBoxFrequency, resources.GetString("comboBoxFrequency.Error"));
			this.errorProviderBetweenHourfrom.SetError(this.comboBoxFrequency, resources.GetString("comboBoxFrequency.Error1"));
			this.errorProviderFrquency.SetError(this.comboBoxFrequency, resources.GetString("comboBoxFrequency.Error2"));
            this.comboBoxFrequency.Font = ((System.Drawing.Font)(resources.GetObject("comboBoxFrequency.Font")));
			this.errorProviderBetweenhourto.SetIconAlignment(this.comboBoxFrequency, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("comboBoxFrequency.IconAlignment"))));
			this.errorProviderFrquency.SetIconAlignment(this.comboBoxFrequency, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("comboBoxFrequency.IconAlignment1"))));
			this.errorProviderBetweenHourfrom.SetIconAlignment(this.comboBoxFrequency, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("comboBoxFrequency.IconAlignment2"))));
			this.errorProviderFrquency.SetIconPadding(this.comboBoxFrequency, ((int)(resources.GetObject("comboBoxFrequency.IconPadding"))));
			this.errorProviderBetweenhourto.SetIconPadding(this.comboBoxFrequency, ((int)(resources.GetObject("comboBoxFrequency.IconPadding1"))));
			this.errorProviderBetweenHourfrom.SetIconPadding(this.comboBoxFrequency, ((int)(resources.GetObject("comboBoxFrequency.IconPadding2"))));
            this.comboBoxFrequency.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("comboBoxFrequency.ImeMode")));
            this.comboBoxFrequency.IntegralHeight = ((bool)(resources.GetObject("comboBoxFrequency.IntegralHeight")));
            this.comboBoxFrequency.ItemHeight = ((int)(resources.GetObject("comboBoxFrequency.ItemHeight")));
            this.comboBoxFrequency.Items.AddRange(new object[] {
            resources.GetString("comboBoxFrequency.Items"),
            resources.GetString("comboBoxFrequency.Items1"),
            resources.GetString("comboBoxFrequency.Items2"),
            resources.GetString("comboBoxFrequency.Items3"),
            resources.GetString("comboBoxFrequency.Items4"),
            resources.GetString("comboBoxFrequency.Items5")});
            this.comboBoxFrequency.Location = ((System.Drawing.Point)(resources.GetObject("comboBoxFrequency.Location")));
            this.comboBoxFrequency.MaxDropDownItems = ((int)(resources.GetObject("comboBoxFrequency.MaxDropDownItems")));
            this.comboBoxFrequency.MaxLength = ((int)(resources.GetObject("comboBoxFrequency.MaxLength")));
            this.comboBoxFrequency.Name = "comboBoxFrequency";
            this.comboBoxFrequency.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("comboBoxFrequency.RightToLeft")));
            this.comboBoxFrequency.Size = ((System.Drawing.Size)(resources.GetObject("comboBoxFrequency.Size")));
            this.comboBoxFrequency.TabIndex = ((int)(resources.GetObject("comboBoxFrequency.TabIndex")));
            this.comboBoxFrequency.Text = resources.GetString("comboBoxFrequency.Text");
            this.comboBoxFrequency.Visible = ((bool)(resources.GetObject("comboBoxFrequency.Visible")));
            // 
            // errorProviderBetweenHourfrom
            // 
			this.errorProviderBetweenHourfrom.ContainerControl = this;
			this.errorProviderBetweenHourfrom.Icon = ((System.Drawing.Icon)(resources.GetObject("errorProviderBetweenHourfrom.Icon")));
            // 
            // errorProviderFrquency
            // 
			this.errorProviderFrquency.ContainerControl = this;
			this.errorProviderFrquency.Icon = ((System.Drawing.Icon)(resources.GetObject("errorProviderFrquency.Icon")));
            // 
            // HighFrequency_Scan
            // 
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.panel);
            this.Controls.Add(this.TreeList);
            this.Controls.Add(this.checkBoxEnabled);
            this.Controls.Add(this.richTextBox1);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.errorProviderBetweenHourfrom.SetError(this, resources.GetString("$this.Error"));
			this.errorProviderFrquency.SetError(this, resources.GetString("$this.Error1"));
			this.errorProviderBetweenhourto.SetError(this, resources.GetString("$this.Error2"));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.errorProviderBetweenHourfrom.SetIconAlignment(this, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("$this.IconAlignment"))));
			this.errorProviderFrquency.SetIconAlignment(this, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("$this.IconAlignment1"))));
			this.errorProviderBetweenhourto.SetIconAlignment(this, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("$this.IconAlignment2"))));
			this.errorProviderBetweenHourfrom.SetIconPadding(this, ((int)(resources.GetObject("$this.IconPadding"))));
			this.errorProviderBetweenhourto.SetIconPadding(this, ((int)(resources.GetObject("$this.IconPadding1"))));
			this.errorProviderFrquency.SetIconPadding(this, ((int)(resources.GetObject("$this.IconPadding2"))));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Name = "HighFrequency_Scan";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
            this.panel.ResumeLayout(false);
            this.ResumeLayout(false);

		}




		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			Help();
		}


        /// <summary>
        /// Remembers the current selection and opens the behaviour manager. A non-empty name
        /// returned from it replaces the selection. The list is then reloaded and the chosen value
        /// is selected again, because rebinding drops the previous selection.
        /// </summary>
        private void buttonConfigure_Click(object sender, EventArgs e)
        {
            try
            {
                string behaviorName = AgentBehavior;
                IAgentBehavior iface = FormMain.GetTool("PatchForm", false, true) as IAgentBehavior;
                if (iface != null)
                {
                    string configuredName = iface.ManageAgentBehaviors(true);
                    behaviorName = configuredName != string.Empty ? configuredName : behaviorName;   
                }

                SetEndUserSettings();
                AgentBehavior = behaviorName;
                
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Every input on the panel follows checkBoxEnabled. Unchecking it also clears
        /// checkBoxUser, so a disabled scan carries no logged-in restriction.
        /// </summary>
        private void checkBoxEnabled_CheckedChanged(object sender, EventArgs e)
        {
            comboBoxFrequency.Enabled = checkBoxEnabled.Checked;
            comboBoxEndUserSettings.Enabled = checkBoxEnabled.Checked;
            buttonConfigure.Enabled = checkBoxEnabled.Checked;
            labelEvery.Enabled = checkBoxEnabled.Checked;
            labelSetting.Enabled = checkBoxEnabled.Checked;
            checkBoxUser.Enabled = checkBoxEnabled.Checked;
            if (!(checkBoxEnabled.Checked))
            {
                checkBoxUser.Checked = false;
            }
        }

        

        #region properties

		public bool HighFreqValScanEnabled
		{
			get
			{
                return checkBoxEnabled.Checked;
			}
			set
			{
                checkBoxEnabled.Checked = value;
			}
		}


        public string AgentBehavior
        {
            get 
            {

                // SelectedValue is null when the list is empty or nothing is selected. The empty
                // string returned then is what ValidatePanel treats as no behaviour chosen.
                if (null != comboBoxEndUserSettings.SelectedValue)
                {                    
                    return comboBoxEndUserSettings.SelectedValue.ToString();
                }
                else
                    return "";                
            }
            set 
            {
                comboBoxEndUserSettings.SelectedValue = value;
            }
        }

        public LocalSchedulerListItem.MachineLockedStateEnum LoggedInState
        {
            get 
            {
                // Both Enabled and Checked are required, so the restriction applies only while the
                // scan itself is enabled.
                if (checkBoxUser.Enabled && checkBoxUser.Checked)
                    return LocalSchedulerListItem.MachineLockedStateEnum.LockedOutNoUserLoggedIn;
                else
                    return LocalSchedulerListItem.MachineLockedStateEnum.LockedOutNoUnscheduledScript;
            }
            set 
            {
                checkBoxUser.Checked = (value == LocalSchedulerListItem.MachineLockedStateEnum.LockedOutNoUserLoggedIn);                
                
            }
        }

        public string FrequencyNumber 
        {
            get 
            {
                // The combo box items come from six resource strings and map to frequencyOptions
                // by position, so both must stay in the same order. For example, choosing the
                // third item returns frequencyOptions[2]. With nothing selected, the index is -1
                // and the lookup throws.
                return HighFreqVulScanDataObject.frequencyOptions[comboBoxFrequency.SelectedIndex];
            }

            set 
            {
                // Linear search for an exact string match. A value that is not among the options
                // leaves the current selection unchanged, and a null value throws on Equals.
                for (int i = 0; i < HighFreqVulScanDataObject.frequencyOptions.Length; i++)
                {
                    string freqOption = HighFreqVulScanDataObject.frequencyOptions[i];
                    if (value.Equals(freqOption))
                    {
                        comboBoxFrequency.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        public int CustomGroup
        {
            get { return _customGroup; }
            set { _customGroup = value; }
        }

        #endregion properties

    }
}
