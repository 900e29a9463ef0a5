/*
 * Shows and edits one package setting, DisableWow64Redirect, through a single check box. OnLoad
 * puts localized captions on the controls, takes the package from PanelManager and copies the flag
 * into the check box. OnOk writes the check box state back to that package. OnLoad must run before
 * OnOk, because OnOk uses the package that OnLoad stored.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
	[System.ComponentModel.DesignerCategory("UserControl")]
	public class ScriptOptions : CyviVia.ManagementSuite.PanelObjectInterface.PanelObject
	{

		/// <summary>
		/// Set only by OnLoad and null until then, so calling OnOk before OnLoad would throw.
		/// </summary>
		private CyviVia.ManagementSuite.SoftwareDistribution.Business.Package package;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.GroupBox groupBoxExecutionEnvironment;
		private System.Windows.Forms.CheckBox checkBoxRunAs64BitApp;
		private System.Windows.Forms.TextBox textBox1;

		public ScriptOptions()
		{
			InitializeComponent();

		}

		#region Overrided Functions
		/// <summary>
		/// Replaces the captions that InitializeComponent applied from resources with localized
		/// strings, then loads the flag. If PanelManager is not a Package, the cast gives null and
		/// reading the flag throws.
		/// </summary>
		public override bool OnLoad()
		{
            textBox1.Text = L10n.GetString("Lable.RunAs64Bit");
            checkBoxRunAs64BitApp.Text = L10n.GetString("CheckBox.RunAs64Bit");
            groupBoxExecutionEnvironment.Text = L10n.GetString("Label.ExecutionEnvironment");

			// Store a copy of the package object to work with.
			package = this.PanelManager as CyviVia.ManagementSuite.SoftwareDistribution.Business.Package;
			checkBoxRunAs64BitApp.Checked = package.DisableWow64Redirect;
			// Return success
			return true;
		}

		/// <summary>
		/// Copies the check box state back without any checks and reports success whenever the
		/// assignment does not throw.
		/// </summary>
		public override bool OnOk()
		{

			package.DisableWow64Redirect = checkBoxRunAs64BitApp.Checked;
			// Return success
			return true;
		}
		#endregion

		#region Overrided Properties

		public override string TreeNodeName
		{
			get
			{
				return CyviVia.ManagementSuite.SoftwareDistribution.Business.L10n.GetString("PackagePages.ScriptOptions");
			}
		}

		public override HelpIDs HelpID
		{
			get
			{
				return HelpIDs.PanelSwdPackageScriptEnv;
			}
		}
		#endregion

	
		#region Overrided Functions
		public override void ShowPanel()
		{
			base.ShowPanel();
		}
		#endregion 
		#region Component Designer generated code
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
		

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScriptOptions));
            this.groupBoxExecutionEnvironment = new System.Windows.Forms.GroupBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.checkBoxRunAs64BitApp = new System.Windows.Forms.CheckBox();
            this.groupBoxExecutionEnvironment.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxExecutionEnvironment
            // 
            this.groupBoxExecutionEnvironment.Controls.Add(this.textBox1);
            this.groupBoxExecutionEnvironment.Controls.Add(this.checkBoxRunAs64BitApp);
            this.groupBoxExecutionEnvironment.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            resources.ApplyResources(this.groupBoxExecutionEnvironment, "groupBoxExecutionEnvironment");
            this.groupBoxExecutionEnvironment.Name = "groupBoxExecutionEnvironment";
            this.groupBoxExecutionEnvironment.TabStop = false;
            // 
            // textBox1
            // 
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textBox1, "textBox1");
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            // 
            // checkBoxRunAs64BitApp
            // 
            resources.ApplyResources(this.checkBoxRunAs64BitApp, "checkBoxRunAs64BitApp");
            this.checkBoxRunAs64BitApp.Name = "checkBoxRunAs64BitApp";
            this.checkBoxRunAs64BitApp.UseVisualStyleBackColor = true;
            // 
            // ScriptOptions
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxExecutionEnvironment);
            this.Name = "ScriptOptions";
            this.groupBoxExecutionEnvironment.ResumeLayout(false);
            this.groupBoxExecutionEnvironment.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
