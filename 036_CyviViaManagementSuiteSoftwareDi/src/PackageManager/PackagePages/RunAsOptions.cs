/*
 * Edits a package's run-as account and its elevation flag as a page whose panel manager is cast to
 * Package. OnLoad localizes the texts, selects a radio button from package.RunAs, and shows the
 * elevation checkbox only for ExecuteCommand packages. ShowPanel then sets the enabled state of
 * the warning label and checkbox, and OnOk writes the radio choice and checkbox back to the same
 * Package.
 */
using System;
using System.Data;
using System.Windows.Forms;


using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.Errors;

using System.Diagnostics;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
	/// <summary>
	/// Summary description for RunAsOptions.
	/// </summary>
	[System.ComponentModel.DesignerCategory("UserControl")]
	public class RunAsOptions : CyviVia.ManagementSuite.PanelObjectInterface.PanelObject
	{
		#region PageLabels and local components

		private System.Windows.Forms.Label labelWarning;
		private System.Windows.Forms.Label labelAccountPrompt;
		private System.Windows.Forms.RadioButton radioButtonRunAsUser;
		private System.Windows.Forms.RadioButton radioButtonRunAsSystem;
		private System.Windows.Forms.Label labelAccounts;
		private System.Windows.Forms.CheckBox uacElevationCheckBox;
		
		// Required designer variable.
		private System.ComponentModel.Container components = null;
		#endregion

		public RunAsOptions()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelWarning = new System.Windows.Forms.Label();
			this.labelAccountPrompt = new System.Windows.Forms.Label();
			this.radioButtonRunAsUser = new System.Windows.Forms.RadioButton();
			this.radioButtonRunAsSystem = new System.Windows.Forms.RadioButton();
			this.labelAccounts = new System.Windows.Forms.Label();
			this.uacElevationCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// labelWarning
			// 
			this.labelWarning.Location = new System.Drawing.Point(38, 168);
			this.labelWarning.Name = "labelWarning";
			this.labelWarning.Size = new System.Drawing.Size(432, 80);
			this.labelWarning.TabIndex = 7;
			this.labelWarning.Text = "<do not localize>The task will fail if no user is logged in to the machine.  If the software being distributed requires a reboot, the task might also fail since no user is logged in.";
			this.labelWarning.Click += new System.EventHandler(this.labelWarning_Click);
			// 
			// labelAccountPrompt
			// 
			this.labelAccountPrompt.Location = new System.Drawing.Point(8, 16);
			this.labelAccountPrompt.Name = "labelAccountPrompt";
			this.labelAccountPrompt.Size = new System.Drawing.Size(432, 23);
			this.labelAccountPrompt.TabIndex = 6;
			this.labelAccountPrompt.Text = "<do not localize>Run packages using the following account:";
			// 
			// radioButtonRunAsUser
			// 
			this.radioButtonRunAsUser.Location = new System.Drawing.Point(24, 104);
			this.radioButtonRunAsUser.Name = "radioButtonRunAsUser";
			this.radioButtonRunAsUser.Size = new System.Drawing.Size(432, 24);
			this.radioButtonRunAsUser.TabIndex = 5;
			this.radioButtonRunAsUser.Text = "<do not localize>Currently logged on user account.";
			this.radioButtonRunAsUser.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// radioButtonRunAsSystem
			// 
			this.radioButtonRunAsSystem.Location = new System.Drawing.Point(24, 72);
			this.radioButtonRunAsSystem.Name = "radioButtonRunAsSystem";
			this.radioButtonRunAsSystem.Size = new System.Drawing.Size(432, 24);
			this.radioButtonRunAsSystem.TabIndex = 4;
			this.radioButtonRunAsSystem.Text = "<do not localize>LocalSystem account.";
			this.radioButtonRunAsSystem.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// labelAccounts
			// 
			this.labelAccounts.Location = new System.Drawing.Point(8, 48);
			this.labelAccounts.Name = "labelAccounts";
			this.labelAccounts.Size = new System.Drawing.Size(432, 23);
			this.labelAccounts.TabIndex = 8;
			this.labelAccounts.Text = "<do not localize>Accounts:";
			//
			// uacElevationCheckBox
			//

			this.uacElevationCheckBox.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.uacElevationCheckBox.Location = new System.Drawing.Point(41, 128);
			this.uacElevationCheckBox.Name = "uacElevationCheckBox";
			this.uacElevationCheckBox.Size = new System.Drawing.Size(421, 32);
			this.uacElevationCheckBox.TabIndex = 9;
			this.uacElevationCheckBox.Text = "<do not localize> Elevate user who is not in local adminstrator group";
			this.uacElevationCheckBox.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			this.uacElevationCheckBox.UseVisualStyleBackColor = true;
			// 
			// RunAsOptions
			// 

			this.Controls.Add(this.uacElevationCheckBox);
			this.Controls.Add(this.labelAccounts);
			this.Controls.Add(this.labelWarning);
			this.Controls.Add(this.labelAccountPrompt);
			this.Controls.Add(this.radioButtonRunAsUser);
			this.Controls.Add(this.radioButtonRunAsSystem);
			this.Name = "RunAsOptions";
			this.Size = new System.Drawing.Size(489, 374);
			this.ResumeLayout(false);
		}
		#endregion

		#region Local non-localized components

		/// <summary>
		/// Replaces the designer placeholder texts with localized strings; OnLoad calls it before
		/// setting any values.
		/// </summary>
		protected void LocalizeComponent()
		{
			this.labelAccountPrompt.Text = L10n.GetString("PackagePages.RunAsPrompt");
			this.labelAccounts.Text = L10n.GetString("PackagePages.AccountsLabel");
			this.radioButtonRunAsSystem.Text = L10n.GetString("PackagePages.RunAsSystemRadioButton");
			this.radioButtonRunAsUser.Text = L10n.GetString("PackagePages.RunAsUserRadioButton");
			this.labelWarning.Text = L10n.GetString("PackagePages.RunAsWarning");
			this.uacElevationCheckBox.Text = L10n.GetString("PackagePages.UACElevation");
		}

		#endregion

		#region Local (non-inherited) methods

		private void radioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			// The warning applies only to the logged-on user choice, so it is enabled only then.
			this.labelWarning.Enabled = this.radioButtonRunAsUser.Checked;
			// A hidden checkbox keeps its enabled state, so for non-command packages only
			// visibility and the cleared value from OnLoad matter.
			if (uacElevationCheckBox.Visible)
			{
				this.uacElevationCheckBox.Enabled = this.radioButtonRunAsUser.Checked;
			}
		}

		#endregion

		#region Panel Object interface methods

		public override bool OnOk()
		{
			try
			{
				// If PanelManager is not a Package, package is null and the next access throws,
				// which the catch turns into a false return.
				Package package = this.PanelManager as Package;

				// Only the system radio is tested, so any other state, including neither button
				// checked, saves LoggedInUser; UACElevation is saved even when the checkbox is
				// hidden, where OnLoad has cleared it to false.
				if(this.radioButtonRunAsSystem.Checked)
					package.RunAs = RUN_AS.LocalSystem;
				else
					package.RunAs = RUN_AS.LoggedInUser;

				package.UACElevation = this.uacElevationCheckBox.Checked;
			
				return true;
			}
			catch(Exception e)
			{
				// Save errors are only traced, unlike OnLoad which shows them to the user.
				Trace.WriteLine("Exception saving package " + e.Message);
				return false;
			}
		}

		public override void ShowPanel()
		{
			// Enable or disable the label and UAC checkbox 
			radioButton_CheckedChanged( null, null );
			// The handler reads only the radio buttons, so null sender and args are harmless here.
			base.ShowPanel ();
		}

		public override bool OnLoad()
		{
			try
			{
				Package package = this.PanelManager as Package;

				LocalizeComponent();

				// Any RunAs other than LocalSystem selects the user radio; each Checked change
				// also fires radioButton_CheckedChanged.
				if(package.RunAs == RUN_AS.LocalSystem)
				{
					this.radioButtonRunAsSystem.Checked = true;
					this.radioButtonRunAsUser.Checked = false;
				}
				else
				{
					this.radioButtonRunAsSystem.Checked = false;
					this.radioButtonRunAsUser.Checked = true;
				}

				// Only display UAC Elevation option for execute command package.
				if (package.Type == TYPES.ExecuteCommand) 
				{
					this.uacElevationCheckBox.Visible = true;
					this.uacElevationCheckBox.Checked = package.UACElevation;
				}
				else 
				{
					// Hidden and cleared so OnOk stores false for packages that are not command
					// packages.
					this.uacElevationCheckBox.Visible = false;
					this.uacElevationCheckBox.Checked = false;
				}

				return true;
			}
			catch(Exception e)
			{
				ErrorForm.ShowError(e,e.Message);
				return false;
			}
		}

		public override HelpIDs HelpID
		{
			get 
			{
				return HelpIDs.PackagePages_RunAs;
			}
		}

		public override string TreeNodeName
		{
			get 
			{
				// Looked up on every read, so the name follows the current localization.
				return L10n.GetString("PackagePages.RunAsTreeNode");
			}
		}
		#endregion

		private void labelWarning_Click(object sender, System.EventArgs e)
		{
		}
	}
}
