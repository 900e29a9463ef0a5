/*
 * Lets the user pick one of three cron inventory settings from a drop-down list, and the selected
 * index is cast directly to NixInventoryDataObject.CronInventorySettings. OnLoad and OnOk move
 * that value between the combo box and the data object, which is fetched lazily from the panel
 * manager. Both return false while no data object is available. Subclasses supply the help ID
 * through CurrentHelpID.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Resources;
using System.Windows.Forms;

using CyviVia.ManagementSuite.WinConsole.Help;

namespace ClientConfig
{
	public class NixInventory : CustomClientCfgPanelObject
	{
		#region Windows Form Designer generated code
		private System.ComponentModel.IContainer components;

		protected System.Windows.Forms.Label label1;
		protected System.Windows.Forms.ComboBox comboBox1;
		protected System.Windows.Forms.Button buttonDefaults;
		protected System.Windows.Forms.Label TreeList;

		private NixInventoryDataObject _data;
		private CyviVia.ManagementSuite.WinConsole.Help.HelpIDs _help = 0;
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

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NixInventory));
			this.label1 = new System.Windows.Forms.Label();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.buttonDefaults = new System.Windows.Forms.Button();
			this.TreeList = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// comboBox1
			// 
			this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBox1, "comboBox1");
			this.comboBox1.Items.AddRange(new object[] {
													   resources.GetString("comboBox1.Items"),
													   resources.GetString("comboBox1.Items1"),
													   resources.GetString("comboBox1.Items2")});
			this.comboBox1.Name = "comboBox1";
			// 
			// buttonDefaults
			// 
			resources.ApplyResources(this.buttonDefaults, "buttonDefaults");
			this.buttonDefaults.Name = "buttonDefaults";
			this.buttonDefaults.Click += new System.EventHandler(this.buttonDefaults_Click);
			// 
			// TreeList
			// 
			resources.ApplyResources(this.TreeList, "TreeList");
			this.TreeList.Name = "TreeList";
			// 
			// NixInventory
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.comboBox1);
			this.Controls.Add(this.buttonDefaults);
			this.Controls.Add(this.TreeList);
			this.Name = "NixInventory";
			this.ResumeLayout(false);

		}
		#endregion

		public NixInventoryDataObject Data
		{
			get
			{
				// The object is cached after the first successful fetch; while PanelManager is
				// null the getter returns null and tries again on the next call.
				if(_data == null )
				{
					//check to make sure permissions are correct
					if(base.PanelManager != null)
					{
						_data = (PanelManager as NixClientConfigPanelManager).NixInventoryDataObject;
					}
				}
				return _data;
			}
		}

		public CyviVia.ManagementSuite.WinConsole.Help.HelpIDs CurrentHelpID
		{
			get{ return _help; }
			set{ _help = value; }
		}

		public NixInventory()
		{
			InitializeComponent();
			SetDefaultValues();
		}

		#region Methods
		protected void SetDefaultValues()
		{
			// Index 0, the first combo item, is the default and corresponds to enum value 0.
			comboBox1.SelectedIndex = 0;
		}
		#endregion

		#region Events
		private void buttonDefaults_Click(object sender, System.EventArgs e)
		{
			SetDefaultValues();
		}
		#endregion

		#region Overrides
		private bool ApplyChosenOptions()
		{
			if(Data == null)
			{
				return false;
			}
			// Index maps to enum value one to one; for example, the third item stores value 2.
			Data.CronSettings = (NixInventoryDataObject.CronInventorySettings)comboBox1.SelectedIndex;
			return true;
		}
		private bool ApplyPreviousOptions()
		{
			if(Data == null)
			{
				return false;
			}
			// The stored value must be 0, 1 or 2 to match one of the three combo items.
			comboBox1.SelectedIndex = (int)Data.CronSettings;
			return true;
		}
		public override bool OnLoad()
		{
			return ApplyPreviousOptions();
		}

		public override bool OnOk()
		{
			return ApplyChosenOptions();
		}

		public override HelpIDs HelpID
		{
			get
			{
				return CurrentHelpID;
			}
		}

		public override string TreeNodeName
		{
			get
			{
				// Reads the tree label from the resources of the Inventory type, not from this
				// class.
				ResourceManager resources = new System.Resources.ResourceManager(typeof(Inventory));
				return resources.GetString("TreeList.Text");
			}
		}
		#endregion
	}
}
