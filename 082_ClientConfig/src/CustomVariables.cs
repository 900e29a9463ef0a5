/*
 * Shows a drop-down of custom-variable behaviours that the tool registered as "PatchForm"
 * supplies, and saves the chosen one with its local schedule. OnLoad copies the schedule from the
 * panel manager's shared data object, fills the list through SetEndUserSettings, then selects the
 * stored behaviour. OnOk writes them back to that object, keeping the stored behaviour when the
 * list never loaded. The configure button opens the
 * behaviour editor, rebuilds the list and then selects either the editor's returned behaviour or
 * the earlier one.
 */
namespace ClientConfig
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using CyviVia.ManagementSuite.WinConsole;
	using CyviVia.ManagementSuite.WinConsole.Tools;
	using CyviVia.ManagementSuite.WinConsole.Help;
	using System.Collections.Specialized;

	public class CustomVariables : LocalSchedulerEnabledObject
	{
		private System.Windows.Forms.ComboBox comboBoxSettings;
		private System.Windows.Forms.Button buttonConfigure;
		private System.Windows.Forms.Label labelCustomVariables;
		private System.Windows.Forms.Label TreeList;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;
		/// <summary>
		/// Data source of comboBoxSettings; GetAgentBehaviors clears and refills this same instance
		/// on every refresh.
		/// </summary>
		ArrayList cvSettings = new ArrayList();

		public CustomVariables()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CustomVariables));
			this.labelCustomVariables = new System.Windows.Forms.Label();
			this.comboBoxSettings = new System.Windows.Forms.ComboBox();
			this.buttonConfigure = new System.Windows.Forms.Button();
			this.TreeList = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelCustomVariables
			// 
			this.labelCustomVariables.AccessibleDescription = resources.GetString("labelCustomVariables.AccessibleDescription");
			this.labelCustomVariables.AccessibleName = resources.GetString("labelCustomVariables.AccessibleName");
			this.labelCustomVariables.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelCustomVariables.Anchor")));
			this.labelCustomVariables.AutoSize = ((bool)(resources.GetObject("labelCustomVariables.AutoSize")));
			this.labelCustomVariables.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelCustomVariables.Dock")));
			this.labelCustomVariables.Enabled = ((bool)(resources.GetObject("labelCustomVariables.Enabled")));
			this.labelCustomVariables.Font = ((System.Drawing.Font)(resources.GetObject("labelCustomVariables.Font")));
			this.labelCustomVariables.Image = ((System.Drawing.Image)(resources.GetObject("labelCustomVariables.Image")));
			this.labelCustomVariables.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelCustomVariables.ImageAlign")));
			this.labelCustomVariables.ImageIndex = ((int)(resources.GetObject("labelCustomVariables.ImageIndex")));
			this.labelCustomVariables.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelCustomVariables.ImeMode")));
			this.labelCustomVariables.Location = ((System.Drawing.Point)(resources.GetObject("labelCustomVariables.Location")));
			this.labelCustomVariables.Name = "labelCustomVariables";
			this.labelCustomVariables.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelCustomVariables.RightToLeft")));
			this.labelCustomVariables.Size = ((System.Drawing.Size)(resources.GetObject("labelCustomVariables.Size")));
			this.labelCustomVariables.TabIndex = ((int)(resources.GetObject("labelCustomVariables.TabIndex")));
			this.labelCustomVariables.Text = resources.GetString("labelCustomVariables.Text");
			this.labelCustomVariables.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelCustomVariables.TextAlign")));
			this.labelCustomVariables.Visible = ((bool)(resources.GetObject("labelCustomVariables.Visible")));
			// 
			// comboBoxSettings
			// 
			this.comboBoxSettings.AccessibleDescription = resources.GetString("comboBoxSettings.AccessibleDescription");
			this.comboBoxSettings.AccessibleName = resources.GetString("comboBoxSettings.AccessibleName");
			this.comboBoxSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("comboBoxSettings.Anchor")));
			this.comboBoxSettings.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("comboBoxSettings.BackgroundImage")));
			this.comboBoxSettings.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("comboBoxSettings.Dock")));
			this.comboBoxSettings.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSettings.Enabled = ((bool)(resources.GetObject("comboBoxSettings.Enabled")));
			this.comboBoxSettings.Font = ((System.Drawing.Font)(resources.GetObject("comboBoxSettings.Font")));
			this.comboBoxSettings.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("comboBoxSettings.ImeMode")));
			this.comboBoxSettings.IntegralHeight = ((bool)(resources.GetObject("comboBoxSettings.IntegralHeight")));
			this.comboBoxSettings.ItemHeight = ((int)(resources.GetObject("comboBoxSettings.ItemHeight")));
			this.comboBoxSettings.Location = ((System.Drawing.Point)(resources.GetObject("comboBoxSettings.Location")));
			this.comboBoxSettings.MaxDropDownItems = ((int)(resources.GetObject("comboBoxSettings.MaxDropDownItems")));
			this.comboBoxSettings.MaxLength = ((int)(resources.GetObject("comboBoxSettings.MaxLength")));
			this.comboBoxSettings.Name = "comboBoxSettings";
			this.comboBoxSettings.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("comboBoxSettings.RightToLeft")));
			this.comboBoxSettings.Size = ((System.Drawing.Size)(resources.GetObject("comboBoxSettings.Size")));
			this.comboBoxSettings.TabIndex = ((int)(resources.GetObject("comboBoxSettings.TabIndex")));
			this.comboBoxSettings.Text = resources.GetString("comboBoxSettings.Text");
			this.comboBoxSettings.Visible = ((bool)(resources.GetObject("comboBoxSettings.Visible")));
			// 
			// buttonConfigure
			// 
			this.buttonConfigure.AccessibleDescription = resources.GetString("buttonConfigure.AccessibleDescription");
			this.buttonConfigure.AccessibleName = resources.GetString("buttonConfigure.AccessibleName");
			this.buttonConfigure.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonConfigure.Anchor")));
			this.buttonConfigure.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonConfigure.BackgroundImage")));
			this.buttonConfigure.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonConfigure.Dock")));
			this.buttonConfigure.Enabled = ((bool)(resources.GetObject("buttonConfigure.Enabled")));
			this.buttonConfigure.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonConfigure.FlatStyle")));
			this.buttonConfigure.Font = ((System.Drawing.Font)(resources.GetObject("buttonConfigure.Font")));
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
			// TreeList
			// 
			this.TreeList.AccessibleDescription = resources.GetString("TreeList.AccessibleDescription");
			this.TreeList.AccessibleName = resources.GetString("TreeList.AccessibleName");
			this.TreeList.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("TreeList.Anchor")));
			this.TreeList.AutoSize = ((bool)(resources.GetObject("TreeList.AutoSize")));
			this.TreeList.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("TreeList.Dock")));
			this.TreeList.Enabled = ((bool)(resources.GetObject("TreeList.Enabled")));
			this.TreeList.Font = ((System.Drawing.Font)(resources.GetObject("TreeList.Font")));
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
			// label1
			// 
			this.label1.AccessibleDescription = resources.GetString("label1.AccessibleDescription");
			this.label1.AccessibleName = resources.GetString("label1.AccessibleName");
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("label1.Anchor")));
			this.label1.AutoSize = ((bool)(resources.GetObject("label1.AutoSize")));
			this.label1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("label1.Dock")));
			this.label1.Enabled = ((bool)(resources.GetObject("label1.Enabled")));
			this.label1.Font = ((System.Drawing.Font)(resources.GetObject("label1.Font")));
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
			// $this
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.label1);
			this.Controls.Add(this.TreeList);
			this.Controls.Add(this.buttonConfigure);
			this.Controls.Add(this.comboBoxSettings);
			this.Controls.Add(this.labelCustomVariables);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "CustomVariables";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.Load += new System.EventHandler(this.PatchCustomVariables_Load);
			this.ResumeLayout(false);

		}
		#endregion

		public string CVBehavior
		{
			get
			{
				// With no selection, for example an empty list, the result is an empty string
				// rather than null.
				if(comboBoxSettings.SelectedValue != null)
					return (comboBoxSettings.SelectedValue.ToString());
				return "";
			}
			set
			{
				comboBoxSettings.SelectedValue = value;
			}
		}

		public override bool OnOk()
		{
			bool result = false;
			try 
			{
				// Any exception here, such as a PanelManager of another type, makes OnOk return
				// false.
				CustomVariablesDataObject dataObject = ((ClientCfgPanelManager)PanelManager).customVariablesDataObject;
				dataObject.Component = component;
				dataObject.Pm = (ClientCfgPanelManager)PanelManager;
				// A list that never loaded keeps the stored behaviour.
				if (comboBoxSettings.DataSource != null)
					dataObject.CVBehavior = CVBehavior;
				dataObject.SchedulerItem = this.SchedulerItem;
				result = true;
			} 
			catch(Exception)
			{
				result = false;
			}

			return result;
		}

		public override bool OnLoad()
		{
			if(this.PanelManager != null)
			{
				try
				{
					// The schedule is loaded first, so a list that fails to load leaves it shown.
					// The list must be bound before CVBehavior is set, or the stored value has no
					// item to select.
					CustomVariablesDataObject dataObject = ((ClientCfgPanelManager)PanelManager).customVariablesDataObject;
					this.SchedulerItem = dataObject.SchedulerItem;
					SetEndUserSettings();
					this.CVBehavior = dataObject.CVBehavior;
					return (true);
				}
				catch(Exception)
				{
					return (false);
				}
			}
			else
			{
				return false;
			}
		}


		public override HelpIDs HelpID
		{
			get
			{
				return HelpIDs.AgentConfigurationTools_AgentBehavior_CustomVariables;
			}
			
		}

		public override string TreeNodeName
		{
			get
			{
				System.Resources.ResourceManager resources = new System.Resources.ResourceManager("ClientConfig.Resource1", System.Reflection.Assembly.GetExecutingAssembly());
				return (resources.GetString("CustomVariables.Name"));
			}
		}

		public void GetAgentBehaviors()
		{
			cvSettings.Clear();
			
			// If the tool is absent or isn't an IAgentBehavior, the list stays empty.
			IAgentBehavior abPlugin = FormMain.GetTool("PatchForm", false, true) as IAgentBehavior;
			if(abPlugin != null)
			{
				ListDictionary lstDictionary = abPlugin.GetCVBehaviors();			

				foreach(string behaviorKey in lstDictionary.Keys)
				{
					// Each dictionary entry yields one item built from its value's text and its
					// key.
					cvSettings.Add(new AgentBehaviorItem(lstDictionary[behaviorKey].ToString(), behaviorKey));
				}
			}
		}

				
		public void SetEndUserSettings()
		{
			try
			{
				GetAgentBehaviors();
			
				// Clearing first makes the combo rebind to the refilled list, since the same
				// reference is assigned again.
				comboBoxSettings.DataSource = null;
				comboBoxSettings.DataSource = cvSettings;
				comboBoxSettings.DisplayMember = "BehaviorName";
				comboBoxSettings.ValueMember = "BehaviorValue";
			}
			catch(Exception)
			{
				throw;
			}
		}

		private void buttonConfigure_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The selection is saved first because rebinding the list resets it.
				string behaviorValue = CVBehavior;

				IAgentBehavior abPlugin = FormMain.GetTool("PatchForm", false, true) as IAgentBehavior;
				if(abPlugin != null)
				{
					string newBehavior = abPlugin.ManageCVBehaviors();
					// An empty return keeps the prior choice: "A" selected and "" returned
					// restores "A", while "B" returned selects "B".
					behaviorValue = (newBehavior != String.Empty) ? newBehavior : behaviorValue;
				}

				this.SetEndUserSettings();
				this.CVBehavior = behaviorValue;
			}
			catch(Exception)
			{
			}
		}

		private void PatchCustomVariables_Load(object sender, System.EventArgs e)
		{
		
		}
	}	
}
