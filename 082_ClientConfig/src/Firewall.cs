/*
 * Shows a settings panel that switches firewall management on for an agent configuration and picks
 * one named firewall behavior from a drop-down. OnLoad fills the drop-down through
 * SetEndUserSettings and then copies the checkbox state, behavior and schedule from the firewall
 * data object held by the panel manager. OnOk copies them back. Both the behavior list and the
 * editing call come from the tool that FormMain.GetTool returns for "PatchForm", and the Configure
 * button reloads the list after editing. The group box follows the checkbox, and the button also
 * depends on the user's rights.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.WinConsole.Users;
using CyviVia.ManagementSuite.WinConsole.Tools;
using System.Collections.Specialized;
using CyviVia.ManagementSuite.UserManagement.Business;

namespace ClientConfig
{
	/// <summary>
	/// Panel for the Windows firewall agent settings
	/// </summary>
	public class Firewall : LocalSchedulerEnabledObject
	{
		/// <summary>
		/// Data source of comboBoxSettings. GetFirewallBehaviors clears and refills this same
		/// instance, so the combo box always points at it.
		/// </summary>
		private ArrayList firewallSettings = new ArrayList();
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox comboBoxSettings;
		private System.Windows.Forms.Button buttonConfigure;
		private System.Windows.Forms.Label TreeList;
		private System.Windows.Forms.GroupBox groupBoxFirewall;
		private System.Windows.Forms.CheckBox checkBoxFirewall;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Firewall()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			// Create a manager to retrieve Resources.
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Firewall));

			// Reference this control
			this.tagName = "Firewall";
			// The panel is used only when IsLicenseRCOnly returns false.
			this.UsePanel = !IsLicenseRCOnly();
			this.component = ComponentType.Firewall;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Firewall));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.comboBoxSettings = new System.Windows.Forms.ComboBox();
			this.buttonConfigure = new System.Windows.Forms.Button();
			this.TreeList = new System.Windows.Forms.Label();
			this.groupBoxFirewall = new System.Windows.Forms.GroupBox();
			this.checkBoxFirewall = new System.Windows.Forms.CheckBox();
			this.groupBoxFirewall.SuspendLayout();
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
			// groupBoxFirewall
			// 
			this.groupBoxFirewall.Controls.Add(this.buttonConfigure);
			this.groupBoxFirewall.Controls.Add(this.label2);
			this.groupBoxFirewall.Controls.Add(this.comboBoxSettings);
			resources.ApplyResources(this.groupBoxFirewall, "groupBoxFirewall");
			this.groupBoxFirewall.Name = "groupBoxFirewall";
			this.groupBoxFirewall.TabStop = false;
			// 
			// checkBoxFirewall
			// 
			resources.ApplyResources(this.checkBoxFirewall, "checkBoxFirewall");
			this.checkBoxFirewall.Name = "checkBoxFirewall";
			this.checkBoxFirewall.UseVisualStyleBackColor = true;
			this.checkBoxFirewall.CheckedChanged += new System.EventHandler(this.checkBoxFirewall_CheckedChanged);
			// 
			// Firewall
			// 
			this.Controls.Add(this.checkBoxFirewall);
			this.Controls.Add(this.groupBoxFirewall);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.TreeList);
			this.Name = "Firewall";
			resources.ApplyResources(this, "$this");
			this.groupBoxFirewall.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		public bool EnableConfigureFirewall
		{
			get
			{
				return this.checkBoxFirewall.Checked;
			}
			set
			{
				this.checkBoxFirewall.Checked = value;
			}
		}

		/// <summary>
		/// Returns the behavior value of the selected item, or an empty string when nothing is
		/// selected. The setter falls back to the first item for null, empty or unmatched values,
		/// and to no selection when the list is empty.
		/// </summary>
		public string FirewallBehavior
		{
			get
			{
				if (this.comboBoxSettings.SelectedValue != null)
				{
					return this.comboBoxSettings.SelectedValue.ToString();
				}
				else
				{
					return "";
				}
			}
			set
			{
				if ((value == null) || (value == ""))
				{
					if (this.comboBoxSettings.Items.Count > 0)
					{
						this.comboBoxSettings.SelectedIndex = 0;
					}
					else
					{
						this.comboBoxSettings.SelectedIndex = -1;
					}
				}
				else
				{
					// With a data source bound, a value that matches no item leaves SelectedValue
					// null, and the check below turns that into the first item. For example,
					// assigning a behavior that is no longer listed selects item 0.
					this.comboBoxSettings.SelectedValue = value;
					if ((this.comboBoxSettings.SelectedValue == null) || ("" == value))
					{
						if (this.comboBoxSettings.Items.Count > 0)
						{
							this.comboBoxSettings.SelectedIndex = 0;
						}
						else
						{
							this.comboBoxSettings.SelectedIndex = -1;
						}
					}
				}
			}
		}

		/// <summary>
		/// Collect, persist and validate the data from the panel
		/// </summary>
		/// <returns>true if data is sucessfully validated.  
		/// False otherwise.  If false, the panel will not be allowed to close</returns>
		public override bool OnOk()
		{
			bool ret = false;
			// The cast yields null when PanelManager is not a ClientCfgPanelManager. The exception
			// that follows is caught, so OnOk returns false instead of throwing.
			try
			{
				FirewallDataObject data = (this.PanelManager as ClientCfgPanelManager).firewallDataObject;

				data.Component = this.component;
				data.Pm = (this.PanelManager as ClientCfgPanelManager);
				data.EnableConfigureFirewall = EnableConfigureFirewall;
				// A list that never loaded keeps the stored behavior.
				if (comboBoxSettings.DataSource != null)
					data.FirewallBehavior = FirewallBehavior;

				data.SchedulerItem = SchedulerItem;
					
				ret = true; // Success is only reached if the above succeeds
			}
			catch (Exception)
			{	
				ret = false;
			}
			return ret;
		}

        public override void ShowPanel()
        {
            base.ShowPanel();
        }

        public override void HidePanel()
        {   
            base.HidePanel();
        }

		/// <summary>
		/// Load the data from the Data Object into the panel,
		/// or initialize data if necessary
		/// </summary>
		/// <returns>true on success</returns>
		public override bool OnLoad()
		{			
			// if the PanelManager reference is null
			// then we have not been registered - bail out 
			// no message or anything - cannot do default code
			// because that will eliminate any server overrides
			bool ret = false;	
			if (this.PanelManager != null)
			{
				try
				{
					// The drop-down must be filled before FirewallBehavior is assigned, because
					// the setter can only select a value already in the bound list. Otherwise the
					// saved behavior would be replaced by the first item or by no selection.
					this.SetEndUserSettings(); 

					// Initial load must be from the instance data object
					FirewallDataObject data = (this.PanelManager as ClientCfgPanelManager).firewallDataObject;
					

					EnableConfigureFirewall = data.EnableConfigureFirewall;
					FirewallBehavior = data.FirewallBehavior;
							
					SchedulerItem = data.SchedulerItem;
					ret = true;			// success
				}
				catch (Exception)
				{
					ret = false;
				}
			}
			else
			{
				return false;
			}
			return ret;
		}

		/// <summary>
		/// Returns the DBHelp ID for this panel
		/// </summary>
		/// <value></value>
		public override HelpIDs HelpID 
		{ 
			get { return HelpIDs.LaunchHeartbeatRemediatePanel;  } 
		}

		/// <summary>
		/// Returns the Tree Node Name for this panel
		/// </summary>
		/// <value></value>
		public override string TreeNodeName 
		{
			get 
			{
				// Create a manager to retrieve Resources.
				System.Resources.ResourceManager resources = new System.Resources.ResourceManager("ClientConfig.Resource1",
					System.Reflection.Assembly.GetExecutingAssembly());
            
				return resources.GetString("Firewall.WindowsFirewall");
			}
		}

		public void GetFirewallBehaviors()
		{
			// Clearing first means the list ends up empty, not stale, when the tool is
			// unavailable.
			firewallSettings.Clear();

			IAgentBehavior updatePropertyPage = FormMain.GetTool("PatchForm", false, true) as IAgentBehavior;
			if ( updatePropertyPage != null )
			{
				ListDictionary behaviors = updatePropertyPage.GetFirewallBehaviors();
				foreach (string key in behaviors.Keys)
				{
					AgentBehaviorItem item = new AgentBehaviorItem(behaviors[key].ToString(), (string)key);
					firewallSettings.Add( item );
				}
				// ArrayList.Sort uses the items' own comparison, so it throws if AgentBehaviorItem
				// is not comparable. SetEndUserSettings swallows that exception.
				firewallSettings.Sort();
			}	
		}

		public void SetEndUserSettings()
		{
			try
			{
				GetFirewallBehaviors();

				// Assigning the same list again would not refresh the bound items, so the data
				// source is cleared first to force a rebind to the refilled list.
				comboBoxSettings.DataSource = null;
				comboBoxSettings.DataSource = firewallSettings;
				comboBoxSettings.DisplayMember = "BehaviorName";
				comboBoxSettings.ValueMember = "BehaviorValue";
				
			}
			catch (Exception)
			{
			}
		}
		
		private void buttonConfigure_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Remember the current choice so it can be restored after the list is reloaded.
				string endUser = this.FirewallBehavior;

				IAgentBehavior updatePropertyPage = FormMain.GetTool("PatchForm", false, true) as IAgentBehavior;
				if ( updatePropertyPage != null )
				{
					string temp;
					// With a selection, ManageFirewallBehaviors gets that item's text and value;
					// otherwise it is called with no arguments.
					if (comboBoxSettings.SelectedItem != null)
					{
						temp = updatePropertyPage.ManageFirewallBehaviors( comboBoxSettings.SelectedItem.ToString(), comboBoxSettings.SelectedValue.ToString() );
					}
					else
					{
						temp = updatePropertyPage.ManageFirewallBehaviors();
					}

					// Any result other than an empty string, including null, replaces the
					// remembered choice. A null result then makes the FirewallBehavior setter
					// select the first item.
					endUser = ( temp != String.Empty )? temp: endUser;
				}

				// Reload so the list reflects any change made through the tool, then reselect. A
				// remembered value that is no longer listed falls back to the first item.
				this.SetEndUserSettings();
				this.FirewallBehavior = endUser;
			}
			catch (Exception)
			{
			}
		}

        public override void EnableControls()
        {            
            base.EnableControls();                                          
            // The checkbox can be changed only when the Windows firewall feature is licensed; its
            // checked state is kept either way.
            checkBoxFirewall.Enabled = IsWindowsFirewallLicensed();
            this.EnableConfigureFirewall = this.EnableConfigureFirewall;
            // Sync the group box here as well, since CheckedChanged does not fire when the checked
            // state is left unchanged.
            groupBoxFirewall.Enabled = this.checkBoxFirewall.Checked;

            // If the user does not have the rights to view endpoint firewall rules, grey out
            if (!Global.MainForm.NTUser.CheckRights(new DALSALORRights[2] { DALSALORRights.ViewEndpointFirewallRules, DALSALORRights.ControlEndpointsFirewall }))
            {
                // This step can only narrow access. The button's own state is turned off unless
                // CheckRights accepts the two listed rights, whatever the group box state.
                this.buttonConfigure.Enabled = false;
            }
        }

        private void checkBoxFirewall_CheckedChanged(object sender, System.EventArgs e)
        {
            groupBoxFirewall.Enabled = checkBoxFirewall.Checked;
        }
	}
}
