/*
 * Lets the user pick the connection-control behavior for agents and schedule when the setting is
 * refreshed. SetEndUserSettings asks the tool returned by FormMain.GetTool for its behavior list,
 * wraps each entry as a BehaviorItem and binds the items to the combo box, whose selected value
 * Behavior exposes. OnLoad fills the combo, then copies the schedule, behavior, delay and
 * logged-in flag from the panel manager's connControlDataObject into the controls; OnOk writes
 * them back. The schedule itself is edited in a LocalSchedulerCommandForm and kept in the
 * inherited SchedulerItem.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;
using CyviVia.ManagementSuite.WinConsole.Tools;
using CyviVia.ManagementSuite.WinConsole.Tools.Scripts;
using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.WinConsole;

namespace ClientConfig
{
	public class ConnectionControlConfig : LocalSchedulerEnabledObject
	{
		private System.Windows.Forms.GroupBox machineGroupBox;
		private System.Windows.Forms.ComboBox comboBoxSettings;
		private System.Windows.Forms.Button buttonConfigure;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBoxScheduleUpdate;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.NumericUpDown numericUpDownDelay;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button buttonSchedule;
		private System.Windows.Forms.CheckBox checkBoxUserLoggedIn;
		private System.Windows.Forms.TextBox textBoxSchedulerItems;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Backing list for the combo box, cleared and refilled in place by GetBehaviors;
		/// SetEndUserSettings therefore resets DataSource so the combo picks up the changed
		/// contents.
		/// </summary>
		private System.Collections.ArrayList _ccmSettings = new System.Collections.ArrayList();
	
		/// <summary>
		/// Reads the selected BehaviorValue key rather than the display name. Assigning null or an
		/// empty string selects the first entry when the combo holds one.
		/// </summary>
		public string Behavior
		{
			get 
			{
				// Verify selection is not null.  Since this may be called prior to OnLoad where the combobox is populated.
				return comboBoxSettings.SelectedValue != null ? comboBoxSettings.SelectedValue.ToString() : "";
			}
			set
			{
				if ((value == null) || (value == ""))
				{
					if (comboBoxSettings.Items.Count > 0)
						comboBoxSettings.SelectedIndex = 0;
				}
				else
				{
					comboBoxSettings.SelectedValue = value;
				}
			}
		}

		/// <summary>
		/// One combo entry, holding the name shown to the user and the key stored as the behavior.
		/// CompareTo orders entries by name and casts its argument, so comparing with any other
		/// type throws InvalidCastException.
		/// </summary>
		public class BehaviorItem: IComparable
		{
			public string BehaviorName
			{
				get
				{
					return _behaviorName;
				}
			}
			
			public string BehaviorValue
			{
				get
				{
					return _behaviorValue;
				}
			}
			
			public override string ToString()
			{
				return _behaviorName;
			}
			
			public int CompareTo(object obj) 
			{
				return _behaviorName.CompareTo(((BehaviorItem)obj)._behaviorName);
			}
			
			public BehaviorItem(string behaviorName, string behaviorValue) 
			{
				_behaviorName = behaviorName;
				_behaviorValue = behaviorValue;
			}
			
			private string _behaviorName;
			private string _behaviorValue;
		}

		/// <summary>
		/// Construct object
		/// </summary>
		public ConnectionControlConfig()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			// This tag name has been obsolete in the config XML for a while.
			tagName = "EndpointSecurity";
			UsePanel = !ClientConfigPanelObject.IsLicenseRCOnly();
			UsePanel = !ClientConfigPanelObject.IsLicenseInventoryOnly();

			component = ComponentType.EndpointSecurity;
		}

		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}


		private void buttonConfigure_Click(object sender, System.EventArgs e)
		{
			// A non-empty value returned by ManageCCMBehaviors replaces the current selection,
			// while an empty string keeps it; for example, current X with an empty return stays X,
			// and a return of Y selects Y. Rebinding the list resets the combo's selection, so the
			// chosen value is reapplied after SetEndUserSettings. Any exception is ignored.
			try
			{
				// Obtain the current connection control setting from the combo box.
				string behavior = Behavior;
				
				// Make a call to CCM to run and return the behavior selected by the user.
				CyviVia.ManagementSuite.WinConsole.Tools.IAgentBehavior agentBehavior = CyviVia.ManagementSuite.WinConsole.FormMain.GetTool("PatchForm", false, true) as CyviVia.ManagementSuite.WinConsole.Tools.IAgentBehavior;
				if (null != agentBehavior)
				{
					string returnBehavior = agentBehavior.ManageCCMBehaviors();
					behavior = returnBehavior != string.Empty ? returnBehavior : behavior;
				}
				
				// Refresh the settings and set the connection control behavior
				SetEndUserSettings();
				Behavior = behavior;
			}
			catch
			{
			}
		}
		
		//From PanelObjectInterface
		public override CyviVia.ManagementSuite.WinConsole.Help.HelpIDs HelpID
		{
			get
			{
				return CyviVia.ManagementSuite.WinConsole.Help.HelpIDs.ClientConfig_ConnectionControlConfigTab;
			}
		}

		//From PanelObjectInterface
		public override bool OnOk()
		{
			// Enabled comes from the start page's EndpointSecurity flag rather than from this
			// page. If connControlDataObject is not an LDSecurityDataObject, the as-cast yields
			// null and the first property access throws, so OnOk returns false.
			try
			{
				LDSecurityDataObject lDSecData = ((ClientCfgPanelManager)PanelManager).connControlDataObject as LDSecurityDataObject;
				((ClientConfigDataObject)lDSecData).Component = base.component;
				((ClientConfigDataObject)lDSecData).Pm = (ClientCfgPanelManager)PanelManager;
				lDSecData.Enabled = ((ClientCfgPanelManager)PanelManager).startDataObject.EndpointSecurity;
				// A list that never loaded keeps the stored behavior.
				if (comboBoxSettings.DataSource != null)
					lDSecData.Behavior = Behavior;
				lDSecData.SchedulerItem = SchedulerItem;
				// The up-down has a maximum of 23 from its designer settings, so the conversion
				// stays within int range.
				lDSecData.DelayAfterLogin = System.Convert.ToInt32(numericUpDownDelay.Value);
				lDSecData.UserLoggedIn = checkBoxUserLoggedIn.Checked;

				return true;
			}
			catch
			{
			}

			return false;
		}

		//From PanelObjectInterface
		public override bool OnLoad()
		{
			if (null == PanelManager) 
			{
				return false;
			}
			try
			{
				// Gather information specific to endpoint security.
				// Refresh the settings and set the connection control behavior
				SetEndUserSettings();
				LDSecurityDataObject lDSecData = ((ClientCfgPanelManager)PanelManager).connControlDataObject as LDSecurityDataObject;
				SchedulerItem = lDSecData.SchedulerItem;
				SetDescriptionText(this.textBoxSchedulerItems);
				
				// Should the behavior not be found, set the default to end user control.
				Behavior = lDSecData.Behavior;
				// A stored delay outside the up-down's range throws here, so OnLoad returns false
				// before the logged-in flag is applied.
				numericUpDownDelay.Value = lDSecData.DelayAfterLogin;
				checkBoxUserLoggedIn.Checked = lDSecData.UserLoggedIn;

				return true;
			}
			catch
			{
			}
			
			return false;
		}

		//From PanelObjectInterface
		public override string TreeNodeName
		{
			get
			{
				// The tree node name is not used for Endpoint security because this tab should never be included in a normal
				// paneling tree node.  This tab is only seen from the advance settings/endpoint security button.
				ResourceManager tempResourceManager = new ResourceManager("ClientConfig.Resource1",System.Reflection.Assembly.GetExecutingAssembly());
				// Reads ConnCtrlConfig.Name from the ClientConfig.Resource1 resources of the
				// executing assembly.
				return tempResourceManager.GetString("ConnCtrlConfig.Name");
			}
		}

		/// <summary>
		/// Rebuilds _ccmSettings from the dictionary returned by GetCCMBehaviors, in its
		/// enumeration order, using each key as the stored value and the entry's text as the
		/// display name. If GetTool returns nothing that implements IAgentBehavior, the list stays
		/// empty.
		/// </summary>
		public void GetBehaviors()
		{
			_ccmSettings.Clear();

			// This call will open CCM opening the security tab and return the behaviors
			CyviVia.ManagementSuite.WinConsole.Tools.IAgentBehavior agentBehavior = CyviVia.ManagementSuite.WinConsole.FormMain.GetTool("PatchForm", false, true) as CyviVia.ManagementSuite.WinConsole.Tools.IAgentBehavior;
			if (null != agentBehavior)
			{
				ListDictionary list = agentBehavior.GetCCMBehaviors();
				foreach (string key in list.Keys)
				{
					_ccmSettings.Add(new BehaviorItem(list[key].ToString(),key));
				}
			}
		}
		
		public void SetEndUserSettings()
		{
			// Set the settings in the combo box
			try
			{
				GetBehaviors();
				// Setting DataSource to null first forces a rebind to the same, refilled list
				// object. Setting DisplayMember and ValueMember afterwards makes Behavior read and
				// write BehaviorValue keys.
				this.comboBoxSettings.DataSource = null;
				this.comboBoxSettings.DataSource = _ccmSettings;
				this.comboBoxSettings.DisplayMember = "BehaviorName";
				this.comboBoxSettings.ValueMember = "BehaviorValue";
			}
			catch
			{
			}
		}

		/// <summary>
		/// The combo is a drop-down list, so only bound behaviors can be chosen; the delay up-down
		/// gets a maximum of 23.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectionControlConfig));
			this.machineGroupBox = new System.Windows.Forms.GroupBox();
			this.buttonConfigure = new System.Windows.Forms.Button();
			this.comboBoxSettings = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBoxScheduleUpdate = new System.Windows.Forms.GroupBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.numericUpDownDelay = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.buttonSchedule = new System.Windows.Forms.Button();
			this.checkBoxUserLoggedIn = new System.Windows.Forms.CheckBox();
			this.textBoxSchedulerItems = new System.Windows.Forms.TextBox();
			this.machineGroupBox.SuspendLayout();
			this.groupBoxScheduleUpdate.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDelay)).BeginInit();
			this.SuspendLayout();
			// 
			// machineGroupBox
			// 
			this.machineGroupBox.Controls.Add(this.buttonConfigure);
			this.machineGroupBox.Controls.Add(this.comboBoxSettings);
			resources.ApplyResources(this.machineGroupBox, "machineGroupBox");
			this.machineGroupBox.Name = "machineGroupBox";
			this.machineGroupBox.TabStop = false;
			// 
			// buttonConfigure
			// 
			resources.ApplyResources(this.buttonConfigure, "buttonConfigure");
			this.buttonConfigure.Name = "buttonConfigure";
			this.buttonConfigure.UseVisualStyleBackColor = true;
			this.buttonConfigure.Click += new System.EventHandler(this.buttonConfigure_Click);
			// 
			// comboBoxSettings
			// 
			this.comboBoxSettings.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSettings.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxSettings, "comboBoxSettings");
			this.comboBoxSettings.Name = "comboBoxSettings";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// groupBoxScheduleUpdate
			// 
			this.groupBoxScheduleUpdate.Controls.Add(this.label5);
			this.groupBoxScheduleUpdate.Controls.Add(this.label3);
			this.groupBoxScheduleUpdate.Controls.Add(this.numericUpDownDelay);
			this.groupBoxScheduleUpdate.Controls.Add(this.label4);
			this.groupBoxScheduleUpdate.Controls.Add(this.label2);
			this.groupBoxScheduleUpdate.Controls.Add(this.buttonSchedule);
			this.groupBoxScheduleUpdate.Controls.Add(this.checkBoxUserLoggedIn);
			this.groupBoxScheduleUpdate.Controls.Add(this.textBoxSchedulerItems);
			resources.ApplyResources(this.groupBoxScheduleUpdate, "groupBoxScheduleUpdate");
			this.groupBoxScheduleUpdate.Name = "groupBoxScheduleUpdate";
			this.groupBoxScheduleUpdate.TabStop = false;
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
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
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// buttonSchedule
			// 
			resources.ApplyResources(this.buttonSchedule, "buttonSchedule");
			this.buttonSchedule.Name = "buttonSchedule";
			this.buttonSchedule.Click += new System.EventHandler(this.buttonSchedule_Click);
			// 
			// checkBoxUserLoggedIn
			// 
			resources.ApplyResources(this.checkBoxUserLoggedIn, "checkBoxUserLoggedIn");
			this.checkBoxUserLoggedIn.Name = "checkBoxUserLoggedIn";
			// 
			// textBoxSchedulerItems
			// 
			this.textBoxSchedulerItems.BackColor = System.Drawing.SystemColors.Control;
			this.textBoxSchedulerItems.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxSchedulerItems.Cursor = System.Windows.Forms.Cursors.Arrow;
			resources.ApplyResources(this.textBoxSchedulerItems, "textBoxSchedulerItems");
			this.textBoxSchedulerItems.Name = "textBoxSchedulerItems";
			this.textBoxSchedulerItems.ReadOnly = true;
			this.textBoxSchedulerItems.TabStop = false;
			// 
			// ConnectionControlConfig
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBoxScheduleUpdate);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.machineGroupBox);
			this.Name = "ConnectionControlConfig";
			this.machineGroupBox.ResumeLayout(false);
			this.groupBoxScheduleUpdate.ResumeLayout(false);
			this.groupBoxScheduleUpdate.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDelay)).EndInit();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Opens the scheduler form on the current SchedulerItem with the command line locked. When
		/// both the command and the parameter are empty, it pre-fills vulscan.exe with
		/// "/changesettings /showui=false". Only OK copies the form's data back and refreshes the
		/// schedule description; any other result leaves SchedulerItem untouched.
		/// </summary>
		private void buttonSchedule_Click(object sender, System.EventArgs e)
		{
			CyviVia.ManagementSuite.WinConsole.Tools.Scripts.LocalSchedulerCommandForm frm = new CyviVia.ManagementSuite.WinConsole.Tools.Scripts.LocalSchedulerCommandForm(SchedulerItem);
			frm.EnableForClientConfig();

			if ("" == frm.Command && "" == frm.Parameter)
			{
				frm.Command = "vulscan.exe";
				frm.Parameter = "/changesettings /showui=false";
			}
			frm.CommandlineEnabled = false;
			
			ResourceManager rm = new ResourceManager("ClientConfig.Resource1", System.Reflection.Assembly.GetExecutingAssembly());
			frm.Text = rm.GetString("EndpointSecurity.Schedule_Title");

			if(frm.ShowDialog() == DialogResult.OK)
			{
				GetLocalSchedulerCommandFormData(frm);
				SetDescriptionText(this.textBoxSchedulerItems);
			}
			frm.Dispose();
		}
	}
}
