/*
 * Edits how a broken installation of the package is healed and whether healing runs in the
 * background. The heal choice is stored as bit flags in the package's HealOptions. OnLoad tests
 * each flag to set two radio buttons and a check box, and OnOk rebuilds the value from those
 * controls. Both methods fetch the package from PanelManager each time, trace any exception and
 * return false instead of passing it on.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using CyviVia.ManagementSuite.PanelObjectInterface;
using business = CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
	[System.ComponentModel.DesignerCategory("UserControl")]
	public class ESWDOptions : PanelObject
	{
		private System.Windows.Forms.Label healIntroLabel;
		private System.Windows.Forms.GroupBox healOptionGroupBox;
		private System.Windows.Forms.CheckBox allowUserToChooseCheckBox;
		private System.Windows.Forms.RadioButton healRadioButton;
		private System.Windows.Forms.RadioButton reinstallRadioButton;
		private System.Windows.Forms.CheckBox backgroundCheckBox;
		private System.Windows.Forms.Label backgroundLabel;
		private System.Windows.Forms.Label helpLabel;
		private System.ComponentModel.Container components = null;

		public ESWDOptions()
		{
			// Do all the component setup
			InitializeComponent();
		}

		#region Component Designer generated code
		/// <summary>
		/// Called from OnLoad, so these localized strings replace the resource texts set in
		/// InitializeComponent.
		/// </summary>
		protected void LocalizeComponent()
		{
			healIntroLabel.Text = CyviVia.ManagementSuite.SoftwareDistribution.Business.L10n.GetString("Label.HealIntro");
			healOptionGroupBox.Text = CyviVia.ManagementSuite.SoftwareDistribution.Business.L10n.GetString("GroupBox.HealOption");
			allowUserToChooseCheckBox.Text = CyviVia.ManagementSuite.SoftwareDistribution.Business.L10n.GetString("Checkbox.UserDecision");
			healRadioButton.Text = CyviVia.ManagementSuite.SoftwareDistribution.Business.L10n.GetString("Label.Heal");
			reinstallRadioButton.Text = CyviVia.ManagementSuite.SoftwareDistribution.Business.L10n.GetString("RadioButton.Reinstall");
			backgroundCheckBox.Text = CyviVia.ManagementSuite.SoftwareDistribution.Business.L10n.GetString("Checkbox.DisplayBackground");
			backgroundLabel.Text = CyviVia.ManagementSuite.SoftwareDistribution.Business.L10n.GetString("Label.Background");
			helpLabel.Text = CyviVia.ManagementSuite.SoftwareDistribution.Business.L10n.GetString("HelpLabel.ESWDOptions");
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
		
		/// <summary>
		/// Every layout and text property is read from the resource set for ESWDOptions, so
		/// positions and default texts are kept there rather than in code.
		/// </summary>
		private void InitializeComponent()
		{
			ResourceManager resources = new ResourceManager(typeof(ESWDOptions));
			this.healIntroLabel = new System.Windows.Forms.Label();
			this.healOptionGroupBox = new System.Windows.Forms.GroupBox();
			this.reinstallRadioButton = new System.Windows.Forms.RadioButton();
			this.healRadioButton = new System.Windows.Forms.RadioButton();
			this.allowUserToChooseCheckBox = new System.Windows.Forms.CheckBox();
			this.backgroundCheckBox = new System.Windows.Forms.CheckBox();
			this.backgroundLabel = new System.Windows.Forms.Label();
			this.helpLabel = new System.Windows.Forms.Label();
			this.healOptionGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// healIntroLabel
			// 
			this.healIntroLabel.AccessibleDescription = resources.GetString("healIntroLabel.AccessibleDescription");
			this.healIntroLabel.AccessibleName = resources.GetString("healIntroLabel.AccessibleName");
			this.healIntroLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("healIntroLabel.Anchor")));
			this.healIntroLabel.AutoSize = ((bool)(resources.GetObject("healIntroLabel.AutoSize")));
			this.healIntroLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("healIntroLabel.Dock")));
			this.healIntroLabel.Enabled = ((bool)(resources.GetObject("healIntroLabel.Enabled")));
			this.healIntroLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.healIntroLabel.Font = ((System.Drawing.Font)(resources.GetObject("healIntroLabel.Font")));
			this.healIntroLabel.Image = ((System.Drawing.Image)(resources.GetObject("healIntroLabel.Image")));
			this.healIntroLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("healIntroLabel.ImageAlign")));
			this.healIntroLabel.ImageIndex = ((int)(resources.GetObject("healIntroLabel.ImageIndex")));
			this.healIntroLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("healIntroLabel.ImeMode")));
			this.healIntroLabel.Location = ((System.Drawing.Point)(resources.GetObject("healIntroLabel.Location")));
			this.healIntroLabel.Name = "healIntroLabel";
			this.healIntroLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("healIntroLabel.RightToLeft")));
			this.healIntroLabel.Size = ((System.Drawing.Size)(resources.GetObject("healIntroLabel.Size")));
			this.healIntroLabel.TabIndex = ((int)(resources.GetObject("healIntroLabel.TabIndex")));
			this.healIntroLabel.Text = resources.GetString("healIntroLabel.Text");
			this.healIntroLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("healIntroLabel.TextAlign")));
			this.healIntroLabel.Visible = ((bool)(resources.GetObject("healIntroLabel.Visible")));
			// 
			// healOptionGroupBox
			// 
			this.healOptionGroupBox.AccessibleDescription = resources.GetString("healOptionGroupBox.AccessibleDescription");
			this.healOptionGroupBox.AccessibleName = resources.GetString("healOptionGroupBox.AccessibleName");
			this.healOptionGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("healOptionGroupBox.Anchor")));
			this.healOptionGroupBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("healOptionGroupBox.BackgroundImage")));
			this.healOptionGroupBox.Controls.Add(this.reinstallRadioButton);
			this.healOptionGroupBox.Controls.Add(this.healRadioButton);
			this.healOptionGroupBox.Controls.Add(this.allowUserToChooseCheckBox);
			this.healOptionGroupBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("healOptionGroupBox.Dock")));
			this.healOptionGroupBox.Enabled = ((bool)(resources.GetObject("healOptionGroupBox.Enabled")));
			this.healOptionGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.healOptionGroupBox.Font = ((System.Drawing.Font)(resources.GetObject("healOptionGroupBox.Font")));
			this.healOptionGroupBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("healOptionGroupBox.ImeMode")));
			this.healOptionGroupBox.Location = ((System.Drawing.Point)(resources.GetObject("healOptionGroupBox.Location")));
			this.healOptionGroupBox.Name = "healOptionGroupBox";
			this.healOptionGroupBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("healOptionGroupBox.RightToLeft")));
			this.healOptionGroupBox.Size = ((System.Drawing.Size)(resources.GetObject("healOptionGroupBox.Size")));
			this.healOptionGroupBox.TabIndex = ((int)(resources.GetObject("healOptionGroupBox.TabIndex")));
			this.healOptionGroupBox.TabStop = false;
			this.healOptionGroupBox.Text = resources.GetString("healOptionGroupBox.Text");
			this.healOptionGroupBox.Visible = ((bool)(resources.GetObject("healOptionGroupBox.Visible")));
			// 
			// reinstallRadioButton
			// 
			this.reinstallRadioButton.AccessibleDescription = resources.GetString("reinstallRadioButton.AccessibleDescription");
			this.reinstallRadioButton.AccessibleName = resources.GetString("reinstallRadioButton.AccessibleName");
			this.reinstallRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("reinstallRadioButton.Anchor")));
			this.reinstallRadioButton.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("reinstallRadioButton.Appearance")));
			this.reinstallRadioButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("reinstallRadioButton.BackgroundImage")));
			this.reinstallRadioButton.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("reinstallRadioButton.CheckAlign")));
			this.reinstallRadioButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("reinstallRadioButton.Dock")));
			this.reinstallRadioButton.Enabled = ((bool)(resources.GetObject("reinstallRadioButton.Enabled")));
			this.reinstallRadioButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("reinstallRadioButton.FlatStyle")));
			this.reinstallRadioButton.Font = ((System.Drawing.Font)(resources.GetObject("reinstallRadioButton.Font")));
			this.reinstallRadioButton.Image = ((System.Drawing.Image)(resources.GetObject("reinstallRadioButton.Image")));
			this.reinstallRadioButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("reinstallRadioButton.ImageAlign")));
			this.reinstallRadioButton.ImageIndex = ((int)(resources.GetObject("reinstallRadioButton.ImageIndex")));
			this.reinstallRadioButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("reinstallRadioButton.ImeMode")));
			this.reinstallRadioButton.Location = ((System.Drawing.Point)(resources.GetObject("reinstallRadioButton.Location")));
			this.reinstallRadioButton.Name = "reinstallRadioButton";
			this.reinstallRadioButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("reinstallRadioButton.RightToLeft")));
			this.reinstallRadioButton.Size = ((System.Drawing.Size)(resources.GetObject("reinstallRadioButton.Size")));
			this.reinstallRadioButton.TabIndex = ((int)(resources.GetObject("reinstallRadioButton.TabIndex")));
			this.reinstallRadioButton.Text = resources.GetString("reinstallRadioButton.Text");
			this.reinstallRadioButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("reinstallRadioButton.TextAlign")));
			this.reinstallRadioButton.Visible = ((bool)(resources.GetObject("reinstallRadioButton.Visible")));
			// 
			// healRadioButton
			// 
			this.healRadioButton.AccessibleDescription = resources.GetString("healRadioButton.AccessibleDescription");
			this.healRadioButton.AccessibleName = resources.GetString("healRadioButton.AccessibleName");
			this.healRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("healRadioButton.Anchor")));
			this.healRadioButton.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("healRadioButton.Appearance")));
			this.healRadioButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("healRadioButton.BackgroundImage")));
			this.healRadioButton.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("healRadioButton.CheckAlign")));
			this.healRadioButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("healRadioButton.Dock")));
			this.healRadioButton.Enabled = ((bool)(resources.GetObject("healRadioButton.Enabled")));
			this.healRadioButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("healRadioButton.FlatStyle")));
			this.healRadioButton.Font = ((System.Drawing.Font)(resources.GetObject("healRadioButton.Font")));
			this.healRadioButton.Image = ((System.Drawing.Image)(resources.GetObject("healRadioButton.Image")));
			this.healRadioButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("healRadioButton.ImageAlign")));
			this.healRadioButton.ImageIndex = ((int)(resources.GetObject("healRadioButton.ImageIndex")));
			this.healRadioButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("healRadioButton.ImeMode")));
			this.healRadioButton.Location = ((System.Drawing.Point)(resources.GetObject("healRadioButton.Location")));
			this.healRadioButton.Name = "healRadioButton";
			this.healRadioButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("healRadioButton.RightToLeft")));
			this.healRadioButton.Size = ((System.Drawing.Size)(resources.GetObject("healRadioButton.Size")));
			this.healRadioButton.TabIndex = ((int)(resources.GetObject("healRadioButton.TabIndex")));
			this.healRadioButton.Text = resources.GetString("healRadioButton.Text");
			this.healRadioButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("healRadioButton.TextAlign")));
			this.healRadioButton.Visible = ((bool)(resources.GetObject("healRadioButton.Visible")));
			// 
			// allowUserToChooseCheckBox
			// 
			this.allowUserToChooseCheckBox.AccessibleDescription = resources.GetString("allowUserToChooseCheckBox.AccessibleDescription");
			this.allowUserToChooseCheckBox.AccessibleName = resources.GetString("allowUserToChooseCheckBox.AccessibleName");
			this.allowUserToChooseCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("allowUserToChooseCheckBox.Anchor")));
			this.allowUserToChooseCheckBox.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("allowUserToChooseCheckBox.Appearance")));
			this.allowUserToChooseCheckBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("allowUserToChooseCheckBox.BackgroundImage")));
			this.allowUserToChooseCheckBox.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("allowUserToChooseCheckBox.CheckAlign")));
			this.allowUserToChooseCheckBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("allowUserToChooseCheckBox.Dock")));
			this.allowUserToChooseCheckBox.Enabled = ((bool)(resources.GetObject("allowUserToChooseCheckBox.Enabled")));
			this.allowUserToChooseCheckBox.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("allowUserToChooseCheckBox.FlatStyle")));
			this.allowUserToChooseCheckBox.Font = ((System.Drawing.Font)(resources.GetObject("allowUserToChooseCheckBox.Font")));
			this.allowUserToChooseCheckBox.Image = ((System.Drawing.Image)(resources.GetObject("allowUserToChooseCheckBox.Image")));
			this.allowUserToChooseCheckBox.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("allowUserToChooseCheckBox.ImageAlign")));
			this.allowUserToChooseCheckBox.ImageIndex = ((int)(resources.GetObject("allowUserToChooseCheckBox.ImageIndex")));
			this.allowUserToChooseCheckBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("allowUserToChooseCheckBox.ImeMode")));
			this.allowUserToChooseCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("allowUserToChooseCheckBox.Location")));
			this.allowUserToChooseCheckBox.Name = "allowUserToChooseCheckBox";
			this.allowUserToChooseCheckBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("allowUserToChooseCheckBox.RightToLeft")));
			this.allowUserToChooseCheckBox.Size = ((System.Drawing.Size)(resources.GetObject("allowUserToChooseCheckBox.Size")));
			this.allowUserToChooseCheckBox.TabIndex = ((int)(resources.GetObject("allowUserToChooseCheckBox.TabIndex")));
			this.allowUserToChooseCheckBox.Text = resources.GetString("allowUserToChooseCheckBox.Text");
			this.allowUserToChooseCheckBox.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("allowUserToChooseCheckBox.TextAlign")));
			this.allowUserToChooseCheckBox.Visible = ((bool)(resources.GetObject("allowUserToChooseCheckBox.Visible")));
			// 
			// backgroundCheckBox
			// 
			this.backgroundCheckBox.AccessibleDescription = resources.GetString("backgroundCheckBox.AccessibleDescription");
			this.backgroundCheckBox.AccessibleName = resources.GetString("backgroundCheckBox.AccessibleName");
			this.backgroundCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("backgroundCheckBox.Anchor")));
			this.backgroundCheckBox.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("backgroundCheckBox.Appearance")));
			this.backgroundCheckBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("backgroundCheckBox.BackgroundImage")));
			this.backgroundCheckBox.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("backgroundCheckBox.CheckAlign")));
			this.backgroundCheckBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("backgroundCheckBox.Dock")));
			this.backgroundCheckBox.Enabled = ((bool)(resources.GetObject("backgroundCheckBox.Enabled")));
			this.backgroundCheckBox.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("backgroundCheckBox.FlatStyle")));
			this.backgroundCheckBox.Font = ((System.Drawing.Font)(resources.GetObject("backgroundCheckBox.Font")));
			this.backgroundCheckBox.Image = ((System.Drawing.Image)(resources.GetObject("backgroundCheckBox.Image")));
			this.backgroundCheckBox.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("backgroundCheckBox.ImageAlign")));
			this.backgroundCheckBox.ImageIndex = ((int)(resources.GetObject("backgroundCheckBox.ImageIndex")));
			this.backgroundCheckBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("backgroundCheckBox.ImeMode")));
			this.backgroundCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("backgroundCheckBox.Location")));
			this.backgroundCheckBox.Name = "backgroundCheckBox";
			this.backgroundCheckBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("backgroundCheckBox.RightToLeft")));
			this.backgroundCheckBox.Size = ((System.Drawing.Size)(resources.GetObject("backgroundCheckBox.Size")));
			this.backgroundCheckBox.TabIndex = ((int)(resources.GetObject("backgroundCheckBox.TabIndex")));
			this.backgroundCheckBox.Text = resources.GetString("backgroundCheckBox.Text");
			this.backgroundCheckBox.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("backgroundCheckBox.TextAlign")));
			this.backgroundCheckBox.Visible = ((bool)(resources.GetObject("backgroundCheckBox.Visible")));
			// 
			// backgroundLabel
			// 
			this.backgroundLabel.AccessibleDescription = resources.GetString("backgroundLabel.AccessibleDescription");
			this.backgroundLabel.AccessibleName = resources.GetString("backgroundLabel.AccessibleName");
			this.backgroundLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("backgroundLabel.Anchor")));
			this.backgroundLabel.AutoSize = ((bool)(resources.GetObject("backgroundLabel.AutoSize")));
			this.backgroundLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("backgroundLabel.Dock")));
			this.backgroundLabel.Enabled = ((bool)(resources.GetObject("backgroundLabel.Enabled")));
			this.backgroundLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.backgroundLabel.Font = ((System.Drawing.Font)(resources.GetObject("backgroundLabel.Font")));
			this.backgroundLabel.Image = ((System.Drawing.Image)(resources.GetObject("backgroundLabel.Image")));
			this.backgroundLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("backgroundLabel.ImageAlign")));
			this.backgroundLabel.ImageIndex = ((int)(resources.GetObject("backgroundLabel.ImageIndex")));
			this.backgroundLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("backgroundLabel.ImeMode")));
			this.backgroundLabel.Location = ((System.Drawing.Point)(resources.GetObject("backgroundLabel.Location")));
			this.backgroundLabel.Name = "backgroundLabel";
			this.backgroundLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("backgroundLabel.RightToLeft")));
			this.backgroundLabel.Size = ((System.Drawing.Size)(resources.GetObject("backgroundLabel.Size")));
			this.backgroundLabel.TabIndex = ((int)(resources.GetObject("backgroundLabel.TabIndex")));
			this.backgroundLabel.Text = resources.GetString("backgroundLabel.Text");
			this.backgroundLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("backgroundLabel.TextAlign")));
			this.backgroundLabel.Visible = ((bool)(resources.GetObject("backgroundLabel.Visible")));
			// 
			// helpLabel
			// 
			this.helpLabel.AccessibleDescription = resources.GetString("helpLabel.AccessibleDescription");
			this.helpLabel.AccessibleName = resources.GetString("helpLabel.AccessibleName");
			this.helpLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("helpLabel.Anchor")));
			this.helpLabel.AutoSize = ((bool)(resources.GetObject("helpLabel.AutoSize")));
			this.helpLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("helpLabel.Dock")));
			this.helpLabel.Enabled = ((bool)(resources.GetObject("helpLabel.Enabled")));
			this.helpLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpLabel.Font = ((System.Drawing.Font)(resources.GetObject("helpLabel.Font")));
			this.helpLabel.Image = ((System.Drawing.Image)(resources.GetObject("helpLabel.Image")));
			this.helpLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("helpLabel.ImageAlign")));
			this.helpLabel.ImageIndex = ((int)(resources.GetObject("helpLabel.ImageIndex")));
			this.helpLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("helpLabel.ImeMode")));
			this.helpLabel.Location = ((System.Drawing.Point)(resources.GetObject("helpLabel.Location")));
			this.helpLabel.Name = "helpLabel";
			this.helpLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("helpLabel.RightToLeft")));
			this.helpLabel.Size = ((System.Drawing.Size)(resources.GetObject("helpLabel.Size")));
			this.helpLabel.TabIndex = ((int)(resources.GetObject("helpLabel.TabIndex")));
			this.helpLabel.Text = resources.GetString("helpLabel.Text");
			this.helpLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("helpLabel.TextAlign")));
			this.helpLabel.Visible = ((bool)(resources.GetObject("helpLabel.Visible")));
			// 
			// ESWDOptions
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.helpLabel);
			this.Controls.Add(this.backgroundLabel);
			this.Controls.Add(this.backgroundCheckBox);
			this.Controls.Add(this.healOptionGroupBox);
			this.Controls.Add(this.healIntroLabel);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "ESWDOptions";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.healOptionGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Overrided Functions
		public override bool OnOk()
		{
			try
			{
				// If PanelManager is not a Package, this gives null, the next line throws, and the
				// catch returns false.
				business.Package package = this.PanelManager as CyviVia.ManagementSuite.SoftwareDistribution.Business.Package;
				package.HealOptions = 0;
				// HealOptions is cleared first so that no earlier flag survives. The result is the
				// OR of the checked options; for example, it holds Repair plus UserChoice when the
				// heal button and the check box are checked.
				if ( healRadioButton.Checked == true ) package.HealOptions |= (int)business.ESWDOptions.Repair;
				if ( reinstallRadioButton.Checked == true ) package.HealOptions |= (int)business.ESWDOptions.Reinstall;
				if ( allowUserToChooseCheckBox.Checked == true ) package.HealOptions |= (int)business.ESWDOptions.UserChoice;
				package.Background = backgroundCheckBox.Checked;
				return true;
			}
			catch ( Exception e )
			{
				Trace.WriteLine("Exception saving package " + e.Message );
				return false;
			}
		}
		#endregion

		public override bool OnLoad()
		{
			try
			{
				LocalizeComponent();
				business.Package package = this.PanelManager as CyviVia.ManagementSuite.SoftwareDistribution.Business.Package;
				// Convert.ToBoolean is true for any nonzero masked value, so each control shows
				// whether its flag is set. Both radio buttons sit in one group box, so if both
				// flags are set, the later reinstall assignment unchecks the heal button.
				healRadioButton.Checked = System.Convert.ToBoolean(((int)business.ESWDOptions.Repair) & package.HealOptions );
				reinstallRadioButton.Checked = System.Convert.ToBoolean(((int)business.ESWDOptions.Reinstall) & package.HealOptions);
				allowUserToChooseCheckBox.Checked = System.Convert.ToBoolean(((int)business.ESWDOptions.UserChoice) & package.HealOptions);
				backgroundCheckBox.Checked = package.Background;
				return true;
			}
			catch ( Exception e )
			{
				Trace.WriteLine("Exception loading package " + e.Message );
				return false;
			}
		}

		public override HelpIDs HelpID
		{
			get
			{ 
				return HelpIDs.PanelSwdPackageESWDOptions;
			}
		}
		
		public override string TreeNodeName
		{
			get
			{
				return CyviVia.ManagementSuite.SoftwareDistribution.Business.L10n.GetString("PackagePages.ESWDOptions");
			}
		}
	}
}
