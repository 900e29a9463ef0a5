/*
 * Mirrors one on/off monitoring choice between a check box and the shared softMonDataObject held
 * by the ClientCfgPanelManager. OnLoad copies the stored flag into the check box, and OnOk writes
 * it back together with the panel's component and manager references. Both reach the data object
 * through PanelManager, so a manager must be attached before either runs.
 */
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using CyviVia.
ManagementSuite.WinConsole.Help;

namespace ClientConfig
{
	/// <summary>
	/// Configuration panel for software monitoring.
	/// </summary>
	public class SoftMon : ClientConfigPanelObject
	{
		private System.Windows.Forms.CheckBox checkBoxDoMonitor;
		private System.Windows.Forms.Label labelDescription;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label labelItem1;
		private System.Windows.Forms.Label labelItem3;
		private System.Windows.Forms.Label labelItem2;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public SoftMon()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public override bool OnOk()
		{
			// The cast assumes the attached manager is a ClientCfgPanelManager; any other manager
			// type throws InvalidCastException.
			SoftMonDataObj data = ((ClientCfgPanelManager)base.PanelManager).softMonDataObject;
			data.Component = component;
			data.Pm = (ClientCfgPanelManager)base.PanelManager;
			data.ShouldMonitor = checkBoxDoMonitor.Checked;
			
			// Always true: no check is made on the check box state, so OK is never refused by this
			// panel.
			return true;
		}

		/// <summary>
		/// This method will set the current config state to match the dataobject value.
		/// </summary>
		/// <returns></returns>
		public override bool OnLoad()
		{
			// Without a manager there is no data object to read, so the check box keeps whatever
			// state it had and false is returned.
			if ( base.PanelManager == null )
				return false;

			SoftMonDataObj data = ((ClientCfgPanelManager)base.PanelManager).softMonDataObject;
			checkBoxDoMonitor.Checked = data.ShouldMonitor;
			return true;
		}
		
		public override HelpIDs HelpID
		{
			get{ return HelpIDs.SoftMon; }
		}
		
		public override string TreeNodeName
		{
			get
			{
				// A new resource manager is built on every read, and the label comes from the
				// assembly's Resource1 table under SoftMon.Name.
				System.Resources.ResourceManager resources = new System.Resources.ResourceManager("ClientConfig.Resource1", System.Reflection.Assembly.GetExecutingAssembly());
				return resources.GetString("SoftMon.Name");
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Child components are released only on an explicit Dispose, not when called from a
			// finalizer.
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SoftMon));
			this.checkBoxDoMonitor = new System.Windows.Forms.CheckBox();
			this.labelDescription = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.labelItem1 = new System.Windows.Forms.Label();
			this.labelItem2 = new System.Windows.Forms.Label();
			this.labelItem3 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// checkBoxDoMonitor
			// 
			resources.ApplyResources(this.checkBoxDoMonitor, "checkBoxDoMonitor");
			this.checkBoxDoMonitor.Name = "checkBoxDoMonitor";
			this.checkBoxDoMonitor.UseVisualStyleBackColor = true;
			// 
			// labelDescription
			// 
			resources.ApplyResources(this.labelDescription, "labelDescription");
			this.labelDescription.Name = "labelDescription";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.labelItem3);
			this.groupBox1.Controls.Add(this.labelItem2);
			this.groupBox1.Controls.Add(this.labelItem1);
			this.groupBox1.Controls.Add(this.labelDescription);
			this.groupBox1.Controls.Add(this.checkBoxDoMonitor);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// labelItem1
			// 
			resources.ApplyResources(this.labelItem1, "labelItem1");
			this.labelItem1.Name = "labelItem1";
			// 
			// labelItem2
			// 
			resources.ApplyResources(this.labelItem2, "labelItem2");
			this.labelItem2.Name = "labelItem2";
			// 
			// labelItem3
			// 
			resources.ApplyResources(this.labelItem3, "labelItem3");
			this.labelItem3.Name = "labelItem3";
			// 
			// SoftMon
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox1);
			this.Name = "SoftMon";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
