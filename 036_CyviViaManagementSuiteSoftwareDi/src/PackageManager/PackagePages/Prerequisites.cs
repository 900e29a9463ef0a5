/*
 * Edits a package's prerequisites: a public query that target computers must match, and an
 * optional file from the package to run first with its own command line. OnLoad localizes the
 * labels, caps the command line length, fills the file list and then the query list from the
 * package. ShowPanel refills the file list without replacing a typed command line, and UpdateUI
 * sets which controls are visible and enabled. The checkbox and file handlers write the chosen
 * file back as it changes, while OnOk stores the query id, the file and the command line. In both
 * combo boxes index 0 is a localized "None" entry inserted ahead of the real items, so index 0
 * means nothing chosen.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Data;
using System.Windows.Forms;
using CyviVia.ManagementSuite;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.Queries;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.Errors;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Groups;
using CyviVia.ManagementSuite.WinConsole.Queries;
using CyviVia.ManagementSuite.WinConsole.Users;
using User = CyviVia.ManagementSuite.WinConsole.Users.User;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
	[DesignerCategory("UserControl")]
	public class Prerequisites : PanelObject
	{
		#region WinForms Designer Variables

		private Label helpLabel;
		private Label chooseQueryLabel;
		private ComboBox chooseQueryComboBox;
		private CheckBox runFileCheckBox;
		private Label additionaFileLabel;
		private ComboBox fileComboBox;
		private Label commandLineLabel;
		private TextBox commandLineTextBox;
		private Button _createQueryButton;
		private ErrorProvider prereqCommandLineErrorProvider;

        private System.Windows.Forms.Label labelAdditionalFilesHelpText;
        private System.Windows.Forms.GroupBox groupBoxAdditionalFiles;
		private System.ComponentModel.Container components;

		#endregion

		public Prerequisites()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Prerequisites));
			this.helpLabel = new System.Windows.Forms.Label();
			this.chooseQueryLabel = new System.Windows.Forms.Label();
			this.chooseQueryComboBox = new System.Windows.Forms.ComboBox();
			this.runFileCheckBox = new System.Windows.Forms.CheckBox();
			this.additionaFileLabel = new System.Windows.Forms.Label();
			this.fileComboBox = new System.Windows.Forms.ComboBox();
			this.commandLineLabel = new System.Windows.Forms.Label();
			this.commandLineTextBox = new System.Windows.Forms.TextBox();
			this._createQueryButton = new System.Windows.Forms.Button();
			this.prereqCommandLineErrorProvider = new System.Windows.Forms.ErrorProvider();
			this.groupBoxAdditionalFiles = new System.Windows.Forms.GroupBox();
			this.labelAdditionalFilesHelpText = new System.Windows.Forms.Label();
			this.groupBoxAdditionalFiles.SuspendLayout();
			this.SuspendLayout();
			// 
			// helpLabel
			// 
			this.helpLabel.AccessibleDescription = resources.GetString("helpLabel.AccessibleDescription");
			this.helpLabel.AccessibleName = resources.GetString("helpLabel.AccessibleName");
			this.helpLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("helpLabel.Anchor")));
			this.helpLabel.AutoSize = ((bool)(resources.GetObject("helpLabel.AutoSize")));
			this.helpLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("helpLabel.Dock")));
			this.helpLabel.Enabled = ((bool)(resources.GetObject("helpLabel.Enabled")));
			this.prereqCommandLineErrorProvider.SetError(this.helpLabel, resources.GetString("helpLabel.Error"));
			this.helpLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpLabel.Font = ((System.Drawing.Font)(resources.GetObject("helpLabel.Font")));
			this.prereqCommandLineErrorProvider.SetIconAlignment(this.helpLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("helpLabel.IconAlignment"))));
			this.prereqCommandLineErrorProvider.SetIconPadding(this.helpLabel, ((int)(resources.GetObject("helpLabel.IconPadding"))));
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
			// chooseQueryLabel
			// 
			this.chooseQueryLabel.AccessibleDescription = resources.GetString("chooseQueryLabel.AccessibleDescription");
			this.chooseQueryLabel.AccessibleName = resources.GetString("chooseQueryLabel.AccessibleName");
			this.chooseQueryLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("chooseQueryLabel.Anchor")));
			this.chooseQueryLabel.AutoSize = ((bool)(resources.GetObject("chooseQueryLabel.AutoSize")));
			this.chooseQueryLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("chooseQueryLabel.Dock")));
			this.chooseQueryLabel.Enabled = ((bool)(resources.GetObject("chooseQueryLabel.Enabled")));
			this.prereqCommandLineErrorProvider.SetError(this.chooseQueryLabel, resources.GetString("chooseQueryLabel.Error"));
			this.chooseQueryLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chooseQueryLabel.Font = ((System.Drawing.Font)(resources.GetObject("chooseQueryLabel.Font")));
			this.prereqCommandLineErrorProvider.SetIconAlignment(this.chooseQueryLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("chooseQueryLabel.IconAlignment"))));
			this.prereqCommandLineErrorProvider.SetIconPadding(this.chooseQueryLabel, ((int)(resources.GetObject("chooseQueryLabel.IconPadding"))));
			this.chooseQueryLabel.Image = ((System.Drawing.Image)(resources.GetObject("chooseQueryLabel.Image")));
			this.chooseQueryLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("chooseQueryLabel.ImageAlign")));
			this.chooseQueryLabel.ImageIndex = ((int)(resources.GetObject("chooseQueryLabel.ImageIndex")));
			this.chooseQueryLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("chooseQueryLabel.ImeMode")));
			this.chooseQueryLabel.Location = ((System.Drawing.Point)(resources.GetObject("chooseQueryLabel.Location")));
			this.chooseQueryLabel.Name = "chooseQueryLabel";
			this.chooseQueryLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("chooseQueryLabel.RightToLeft")));
			this.chooseQueryLabel.Size = ((System.Drawing.Size)(resources.GetObject("chooseQueryLabel.Size")));
			this.chooseQueryLabel.TabIndex = ((int)(resources.GetObject("chooseQueryLabel.TabIndex")));
			this.chooseQueryLabel.Text = resources.GetString("chooseQueryLabel.Text");
			this.chooseQueryLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("chooseQueryLabel.TextAlign")));
			this.chooseQueryLabel.Visible = ((bool)(resources.GetObject("chooseQueryLabel.Visible")));
			// 
			// chooseQueryComboBox
			// 
			this.chooseQueryComboBox.AccessibleDescription = resources.GetString("chooseQueryComboBox.AccessibleDescription");
			this.chooseQueryComboBox.AccessibleName = resources.GetString("chooseQueryComboBox.AccessibleName");
			this.chooseQueryComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("chooseQueryComboBox.Anchor")));
			this.chooseQueryComboBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("chooseQueryComboBox.BackgroundImage")));
			this.chooseQueryComboBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("chooseQueryComboBox.Dock")));
			this.chooseQueryComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.chooseQueryComboBox.Enabled = ((bool)(resources.GetObject("chooseQueryComboBox.Enabled")));
			this.prereqCommandLineErrorProvider.SetError(this.chooseQueryComboBox, resources.GetString("chooseQueryComboBox.Error"));
			this.chooseQueryComboBox.Font = ((System.Drawing.Font)(resources.GetObject("chooseQueryComboBox.Font")));
			this.prereqCommandLineErrorProvider.SetIconAlignment(this.chooseQueryComboBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("chooseQueryComboBox.IconAlignment"))));
			this.prereqCommandLineErrorProvider.SetIconPadding(this.chooseQueryComboBox, ((int)(resources.GetObject("chooseQueryComboBox.IconPadding"))));
			this.chooseQueryComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("chooseQueryComboBox.ImeMode")));
			this.chooseQueryComboBox.IntegralHeight = ((bool)(resources.GetObject("chooseQueryComboBox.IntegralHeight")));
			this.chooseQueryComboBox.ItemHeight = ((int)(resources.GetObject("chooseQueryComboBox.ItemHeight")));
			this.chooseQueryComboBox.Location = ((System.Drawing.Point)(resources.GetObject("chooseQueryComboBox.Location")));
			this.chooseQueryComboBox.MaxDropDownItems = ((int)(resources.GetObject("chooseQueryComboBox.MaxDropDownItems")));
			this.chooseQueryComboBox.MaxLength = ((int)(resources.GetObject("chooseQueryComboBox.MaxLength")));
			this.chooseQueryComboBox.Name = "chooseQueryComboBox";
			this.chooseQueryComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("chooseQueryComboBox.RightToLeft")));
			this.chooseQueryComboBox.Size = ((System.Drawing.Size)(resources.GetObject("chooseQueryComboBox.Size")));
			this.chooseQueryComboBox.TabIndex = ((int)(resources.GetObject("chooseQueryComboBox.TabIndex")));
			this.chooseQueryComboBox.Text = resources.GetString("chooseQueryComboBox.Text");
			this.chooseQueryComboBox.Visible = ((bool)(resources.GetObject("chooseQueryComboBox.Visible")));
			// 
			// runFileCheckBox
			// 
			this.runFileCheckBox.AccessibleDescription = resources.GetString("runFileCheckBox.AccessibleDescription");
			this.runFileCheckBox.AccessibleName = resources.GetString("runFileCheckBox.AccessibleName");
			this.runFileCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("runFileCheckBox.Anchor")));
			this.runFileCheckBox.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("runFileCheckBox.Appearance")));
			this.runFileCheckBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("runFileCheckBox.BackgroundImage")));
			this.runFileCheckBox.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("runFileCheckBox.CheckAlign")));
			this.runFileCheckBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("runFileCheckBox.Dock")));
			this.runFileCheckBox.Enabled = ((bool)(resources.GetObject("runFileCheckBox.Enabled")));
			this.prereqCommandLineErrorProvider.SetError(this.runFileCheckBox, resources.GetString("runFileCheckBox.Error"));
			this.runFileCheckBox.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("runFileCheckBox.FlatStyle")));
			this.runFileCheckBox.Font = ((System.Drawing.Font)(resources.GetObject("runFileCheckBox.Font")));
			this.prereqCommandLineErrorProvider.SetIconAlignment(this.runFileCheckBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("runFileCheckBox.IconAlignment"))));
			this.prereqCommandLineErrorProvider.SetIconPadding(this.runFileCheckBox, ((int)(resources.GetObject("runFileCheckBox.IconPadding"))));
			this.runFileCheckBox.Image = ((System.Drawing.Image)(resources.GetObject("runFileCheckBox.Image")));
			this.runFileCheckBox.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("runFileCheckBox.ImageAlign")));
			this.runFileCheckBox.ImageIndex = ((int)(resources.GetObject("runFileCheckBox.ImageIndex")));
			this.runFileCheckBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("runFileCheckBox.ImeMode")));
			this.runFileCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("runFileCheckBox.Location")));
			this.runFileCheckBox.Name = "runFileCheckBox";
			this.runFileCheckBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("runFileCheckBox.RightToLeft")));
			this.runFileCheckBox.Size = ((System.Drawing.Size)(resources.GetObject("runFileCheckBox.Size")));
			this.runFileCheckBox.TabIndex = ((int)(resources.GetObject("runFileCheckBox.TabIndex")));
			this.runFileCheckBox.Text = resources.GetString("runFileCheckBox.Text");
			this.runFileCheckBox.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("runFileCheckBox.TextAlign")));
			this.runFileCheckBox.Visible = ((bool)(resources.GetObject("runFileCheckBox.Visible")));
			this.runFileCheckBox.CheckedChanged += new System.EventHandler(this.runFileCheckBox_CheckedChanged);
			// 
			// additionaFileLabel
			// 
			this.additionaFileLabel.AccessibleDescription = resources.GetString("additionaFileLabel.AccessibleDescription");
			this.additionaFileLabel.AccessibleName = resources.GetString("additionaFileLabel.AccessibleName");
			this.additionaFileLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("additionaFileLabel.Anchor")));
			this.additionaFileLabel.AutoSize = ((bool)(resources.GetObject("additionaFileLabel.AutoSize")));
			this.additionaFileLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("additionaFileLabel.Dock")));
			this.additionaFileLabel.Enabled = ((bool)(resources.GetObject("additionaFileLabel.Enabled")));
			this.prereqCommandLineErrorProvider.SetError(this.additionaFileLabel, resources.GetString("additionaFileLabel.Error"));
			this.additionaFileLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.additionaFileLabel.Font = ((System.Drawing.Font)(resources.GetObject("additionaFileLabel.Font")));
			this.prereqCommandLineErrorProvider.SetIconAlignment(this.additionaFileLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("additionaFileLabel.IconAlignment"))));
			this.prereqCommandLineErrorProvider.SetIconPadding(this.additionaFileLabel, ((int)(resources.GetObject("additionaFileLabel.IconPadding"))));
			this.additionaFileLabel.Image = ((System.Drawing.Image)(resources.GetObject("additionaFileLabel.Image")));
			this.additionaFileLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("additionaFileLabel.ImageAlign")));
			this.additionaFileLabel.ImageIndex = ((int)(resources.GetObject("additionaFileLabel.ImageIndex")));
			this.additionaFileLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("additionaFileLabel.ImeMode")));
			this.additionaFileLabel.Location = ((System.Drawing.Point)(resources.GetObject("additionaFileLabel.Location")));
			this.additionaFileLabel.Name = "additionaFileLabel";
			this.additionaFileLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("additionaFileLabel.RightToLeft")));
			this.additionaFileLabel.Size = ((System.Drawing.Size)(resources.GetObject("additionaFileLabel.Size")));
			this.additionaFileLabel.TabIndex = ((int)(resources.GetObject("additionaFileLabel.TabIndex")));
			this.additionaFileLabel.Text = resources.GetString("additionaFileLabel.Text");
			this.additionaFileLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("additionaFileLabel.TextAlign")));
			this.additionaFileLabel.Visible = ((bool)(resources.GetObject("additionaFileLabel.Visible")));
			// 
			// fileComboBox
			// 
			this.fileComboBox.AccessibleDescription = resources.GetString("fileComboBox.AccessibleDescription");
			this.fileComboBox.AccessibleName = resources.GetString("fileComboBox.AccessibleName");
			this.fileComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("fileComboBox.Anchor")));
			this.fileComboBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("fileComboBox.BackgroundImage")));
			this.fileComboBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("fileComboBox.Dock")));
			this.fileComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.fileComboBox.Enabled = ((bool)(resources.GetObject("fileComboBox.Enabled")));
			this.prereqCommandLineErrorProvider.SetError(this.fileComboBox, resources.GetString("fileComboBox.Error"));
			this.fileComboBox.Font = ((System.Drawing.Font)(resources.GetObject("fileComboBox.Font")));
			this.prereqCommandLineErrorProvider.SetIconAlignment(this.fileComboBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("fileComboBox.IconAlignment"))));
			this.prereqCommandLineErrorProvider.SetIconPadding(this.fileComboBox, ((int)(resources.GetObject("fileComboBox.IconPadding"))));
			this.fileComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("fileComboBox.ImeMode")));
			this.fileComboBox.IntegralHeight = ((bool)(resources.GetObject("fileComboBox.IntegralHeight")));
			this.fileComboBox.ItemHeight = ((int)(resources.GetObject("fileComboBox.ItemHeight")));
			this.fileComboBox.Location = ((System.Drawing.Point)(resources.GetObject("fileComboBox.Location")));
			this.fileComboBox.MaxDropDownItems = ((int)(resources.GetObject("fileComboBox.MaxDropDownItems")));
			this.fileComboBox.MaxLength = ((int)(resources.GetObject("fileComboBox.MaxLength")));
			this.fileComboBox.Name = "fileComboBox";
			this.fileComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("fileComboBox.RightToLeft")));
			this.fileComboBox.Size = ((System.Drawing.Size)(resources.GetObject("fileComboBox.Size")));
			this.fileComboBox.TabIndex = ((int)(resources.GetObject("fileComboBox.TabIndex")));
			this.fileComboBox.Text = resources.GetString("fileComboBox.Text");
			this.fileComboBox.Visible = ((bool)(resources.GetObject("fileComboBox.Visible")));
			this.fileComboBox.SelectedIndexChanged += new System.EventHandler(this.fileComboBox_SelectedIndexChanged);
			this.fileComboBox.DropDown += new System.EventHandler(this.AdjustWidth_fileComboBox_DropDown);
			// 
			// commandLineLabel
			// 
			this.commandLineLabel.AccessibleDescription = resources.GetString("commandLineLabel.AccessibleDescription");
			this.commandLineLabel.AccessibleName = resources.GetString("commandLineLabel.AccessibleName");
			this.commandLineLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("commandLineLabel.Anchor")));
			this.commandLineLabel.AutoSize = ((bool)(resources.GetObject("commandLineLabel.AutoSize")));
			this.commandLineLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("commandLineLabel.Dock")));
			this.commandLineLabel.Enabled = ((bool)(resources.GetObject("commandLineLabel.Enabled")));
			this.prereqCommandLineErrorProvider.SetError(this.commandLineLabel, resources.GetString("commandLineLabel.Error"));
			this.commandLineLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.commandLineLabel.Font = ((System.Drawing.Font)(resources.GetObject("commandLineLabel.Font")));
			this.prereqCommandLineErrorProvider.SetIconAlignment(this.commandLineLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("commandLineLabel.IconAlignment"))));
			this.prereqCommandLineErrorProvider.SetIconPadding(this.commandLineLabel, ((int)(resources.GetObject("commandLineLabel.IconPadding"))));
			this.commandLineLabel.Image = ((System.Drawing.Image)(resources.GetObject("commandLineLabel.Image")));
			this.commandLineLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("commandLineLabel.ImageAlign")));
			this.commandLineLabel.ImageIndex = ((int)(resources.GetObject("commandLineLabel.ImageIndex")));
			this.commandLineLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("commandLineLabel.ImeMode")));
			this.commandLineLabel.Location = ((System.Drawing.Point)(resources.GetObject("commandLineLabel.Location")));
			this.commandLineLabel.Name = "commandLineLabel";
			this.commandLineLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("commandLineLabel.RightToLeft")));
			this.commandLineLabel.Size = ((System.Drawing.Size)(resources.GetObject("commandLineLabel.Size")));
			this.commandLineLabel.TabIndex = ((int)(resources.GetObject("commandLineLabel.TabIndex")));
			this.commandLineLabel.Text = resources.GetString("commandLineLabel.Text");
			this.commandLineLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("commandLineLabel.TextAlign")));
			this.commandLineLabel.Visible = ((bool)(resources.GetObject("commandLineLabel.Visible")));
			// 
			// commandLineTextBox
			// 
			this.commandLineTextBox.AccessibleDescription = resources.GetString("commandLineTextBox.AccessibleDescription");
			this.commandLineTextBox.AccessibleName = resources.GetString("commandLineTextBox.AccessibleName");
			this.commandLineTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("commandLineTextBox.Anchor")));
			this.commandLineTextBox.AutoSize = ((bool)(resources.GetObject("commandLineTextBox.AutoSize")));
			this.commandLineTextBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("commandLineTextBox.BackgroundImage")));
			this.commandLineTextBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("commandLineTextBox.Dock")));
			this.commandLineTextBox.Enabled = ((bool)(resources.GetObject("commandLineTextBox.Enabled")));
			this.prereqCommandLineErrorProvider.SetError(this.commandLineTextBox, resources.GetString("commandLineTextBox.Error"));
			this.commandLineTextBox.Font = ((System.Drawing.Font)(resources.GetObject("commandLineTextBox.Font")));
			this.prereqCommandLineErrorProvider.SetIconAlignment(this.commandLineTextBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("commandLineTextBox.IconAlignment"))));
			this.prereqCommandLineErrorProvider.SetIconPadding(this.commandLineTextBox, ((int)(resources.GetObject("commandLineTextBox.IconPadding"))));
			this.commandLineTextBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("commandLineTextBox.ImeMode")));
			this.commandLineTextBox.Location = ((System.Drawing.Point)(resources.GetObject("commandLineTextBox.Location")));
			this.commandLineTextBox.MaxLength = ((int)(resources.GetObject("commandLineTextBox.MaxLength")));
			this.commandLineTextBox.Multiline = ((bool)(resources.GetObject("commandLineTextBox.Multiline")));
			this.commandLineTextBox.Name = "commandLineTextBox";
			this.commandLineTextBox.PasswordChar = ((char)(resources.GetObject("commandLineTextBox.PasswordChar")));
			this.commandLineTextBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("commandLineTextBox.RightToLeft")));
			this.commandLineTextBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("commandLineTextBox.ScrollBars")));
			this.commandLineTextBox.Size = ((System.Drawing.Size)(resources.GetObject("commandLineTextBox.Size")));
			this.commandLineTextBox.TabIndex = ((int)(resources.GetObject("commandLineTextBox.TabIndex")));
			this.commandLineTextBox.Text = resources.GetString("commandLineTextBox.Text");
			this.commandLineTextBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("commandLineTextBox.TextAlign")));
			this.commandLineTextBox.Visible = ((bool)(resources.GetObject("commandLineTextBox.Visible")));
			this.commandLineTextBox.WordWrap = ((bool)(resources.GetObject("commandLineTextBox.WordWrap")));
			// 
			// _createQueryButton
			// 
			this._createQueryButton.AccessibleDescription = resources.GetString("_createQueryButton.AccessibleDescription");
			this._createQueryButton.AccessibleName = resources.GetString("_createQueryButton.AccessibleName");
			this._createQueryButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_createQueryButton.Anchor")));
			this._createQueryButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_createQueryButton.BackgroundImage")));
			this._createQueryButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_createQueryButton.Dock")));
			this._createQueryButton.Enabled = ((bool)(resources.GetObject("_createQueryButton.Enabled")));
			this.prereqCommandLineErrorProvider.SetError(this._createQueryButton, resources.GetString("_createQueryButton.Error"));
			this._createQueryButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("_createQueryButton.FlatStyle")));
			this._createQueryButton.Font = ((System.Drawing.Font)(resources.GetObject("_createQueryButton.Font")));
			this.prereqCommandLineErrorProvider.SetIconAlignment(this._createQueryButton, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_createQueryButton.IconAlignment"))));
			this.prereqCommandLineErrorProvider.SetIconPadding(this._createQueryButton, ((int)(resources.GetObject("_createQueryButton.IconPadding"))));
			this._createQueryButton.Image = ((System.Drawing.Image)(resources.GetObject("_createQueryButton.Image")));
			this._createQueryButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_createQueryButton.ImageAlign")));
			this._createQueryButton.ImageIndex = ((int)(resources.GetObject("_createQueryButton.ImageIndex")));
			this._createQueryButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_createQueryButton.ImeMode")));
			this._createQueryButton.Location = ((System.Drawing.Point)(resources.GetObject("_createQueryButton.Location")));
			this._createQueryButton.Name = "_createQueryButton";
			this._createQueryButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_createQueryButton.RightToLeft")));
			this._createQueryButton.Size = ((System.Drawing.Size)(resources.GetObject("_createQueryButton.Size")));
			this._createQueryButton.TabIndex = ((int)(resources.GetObject("_createQueryButton.TabIndex")));
			this._createQueryButton.Text = resources.GetString("_createQueryButton.Text");
			this._createQueryButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_createQueryButton.TextAlign")));
			this._createQueryButton.Visible = ((bool)(resources.GetObject("_createQueryButton.Visible")));
			this._createQueryButton.Click += new System.EventHandler(this._createQueryButton_Click);
			// 
			// prereqCommandLineErrorProvider
			// 
			this.prereqCommandLineErrorProvider.ContainerControl = this;
			this.prereqCommandLineErrorProvider.Icon = ((System.Drawing.Icon)(resources.GetObject("prereqCommandLineErrorProvider.Icon")));
			// 
			// groupBoxAdditionalFiles
			// 
			this.groupBoxAdditionalFiles.AccessibleDescription = resources.GetString("groupBoxAdditionalFiles.AccessibleDescription");
			this.groupBoxAdditionalFiles.AccessibleName = resources.GetString("groupBoxAdditionalFiles.AccessibleName");
			this.groupBoxAdditionalFiles.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("groupBoxAdditionalFiles.Anchor")));
			this.groupBoxAdditionalFiles.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("groupBoxAdditionalFiles.BackgroundImage")));
			this.groupBoxAdditionalFiles.Controls.Add(this.labelAdditionalFilesHelpText);
			this.groupBoxAdditionalFiles.Controls.Add(this.commandLineLabel);
			this.groupBoxAdditionalFiles.Controls.Add(this.commandLineTextBox);
			this.groupBoxAdditionalFiles.Controls.Add(this.additionaFileLabel);
			this.groupBoxAdditionalFiles.Controls.Add(this.fileComboBox);
			this.groupBoxAdditionalFiles.Controls.Add(this.runFileCheckBox);
			this.groupBoxAdditionalFiles.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("groupBoxAdditionalFiles.Dock")));
			this.groupBoxAdditionalFiles.Enabled = ((bool)(resources.GetObject("groupBoxAdditionalFiles.Enabled")));
			this.prereqCommandLineErrorProvider.SetError(this.groupBoxAdditionalFiles, resources.GetString("groupBoxAdditionalFiles.Error"));
			this.groupBoxAdditionalFiles.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBoxAdditionalFiles.Font = ((System.Drawing.Font)(resources.GetObject("groupBoxAdditionalFiles.Font")));
			this.prereqCommandLineErrorProvider.SetIconAlignment(this.groupBoxAdditionalFiles, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("groupBoxAdditionalFiles.IconAlignment"))));
			this.prereqCommandLineErrorProvider.SetIconPadding(this.groupBoxAdditionalFiles, ((int)(resources.GetObject("groupBoxAdditionalFiles.IconPadding"))));
			this.groupBoxAdditionalFiles.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("groupBoxAdditionalFiles.ImeMode")));
			this.groupBoxAdditionalFiles.Location = ((System.Drawing.Point)(resources.GetObject("groupBoxAdditionalFiles.Location")));
			this.groupBoxAdditionalFiles.Name = "groupBoxAdditionalFiles";
			this.groupBoxAdditionalFiles.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("groupBoxAdditionalFiles.RightToLeft")));
			this.groupBoxAdditionalFiles.Size = ((System.Drawing.Size)(resources.GetObject("groupBoxAdditionalFiles.Size")));
			this.groupBoxAdditionalFiles.TabIndex = ((int)(resources.GetObject("groupBoxAdditionalFiles.TabIndex")));
			this.groupBoxAdditionalFiles.TabStop = false;
			this.groupBoxAdditionalFiles.Text = resources.GetString("groupBoxAdditionalFiles.Text");
			this.groupBoxAdditionalFiles.Visible = ((bool)(resources.GetObject("groupBoxAdditionalFiles.Visible")));
			// 
			// labelAdditionalFilesHelpText
			// 
			this.labelAdditionalFilesHelpText.AccessibleDescription = resources.GetString("labelAdditionalFilesHelpText.AccessibleDescription");
			this.labelAdditionalFilesHelpText.AccessibleName = resources.GetString("labelAdditionalFilesHelpText.AccessibleName");
			this.labelAdditionalFilesHelpText.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelAdditionalFilesHelpText.Anchor")));
			this.labelAdditionalFilesHelpText.AutoSize = ((bool)(resources.GetObject("labelAdditionalFilesHelpText.AutoSize")));
			this.labelAdditionalFilesHelpText.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelAdditionalFilesHelpText.Dock")));
			this.labelAdditionalFilesHelpText.Enabled = ((bool)(resources.GetObject("labelAdditionalFilesHelpText.Enabled")));
			this.prereqCommandLineErrorProvider.SetError(this.labelAdditionalFilesHelpText, resources.GetString("labelAdditionalFilesHelpText.Error"));
			this.labelAdditionalFilesHelpText.Font = ((System.Drawing.Font)(resources.GetObject("labelAdditionalFilesHelpText.Font")));
			this.prereqCommandLineErrorProvider.SetIconAlignment(this.labelAdditionalFilesHelpText, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelAdditionalFilesHelpText.IconAlignment"))));
			this.prereqCommandLineErrorProvider.SetIconPadding(this.labelAdditionalFilesHelpText, ((int)(resources.GetObject("labelAdditionalFilesHelpText.IconPadding"))));
			this.labelAdditionalFilesHelpText.Image = ((System.Drawing.Image)(resources.GetObject("labelAdditionalFilesHelpText.Image")));
			this.labelAdditionalFilesHelpText.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelAdditionalFilesHelpText.ImageAlign")));
			this.labelAdditionalFilesHelpText.ImageIndex = ((int)(resources.GetObject("labelAdditionalFilesHelpText.ImageIndex")));
			this.labelAdditionalFilesHelpText.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelAdditionalFilesHelpText.ImeMode")));
			this.labelAdditionalFilesHelpText.Location = ((System.Drawing.Point)(resources.GetObject("labelAdditionalFilesHelpText.Location")));
			this.labelAdditionalFilesHelpText.Name = "labelAdditionalFilesHelpText";
			this.labelAdditionalFilesHelpText.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelAdditionalFilesHelpText.RightToLeft")));
			this.labelAdditionalFilesHelpText.Size = ((System.Drawing.Size)(resources.GetObject("labelAdditionalFilesHelpText.Size")));
			this.labelAdditionalFilesHelpText.TabIndex = ((int)(resources.GetObject("labelAdditionalFilesHelpText.TabIndex")));
			this.labelAdditionalFilesHelpText.Text = resources.GetString("labelAdditionalFilesHelpText.Text");
			this.labelAdditionalFilesHelpText.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelAdditionalFilesHelpText.TextAlign")));
			this.labelAdditionalFilesHelpText.Visible = ((bool)(resources.GetObject("labelAdditionalFilesHelpText.Visible")));
			// 
			// Prerequisites
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.groupBoxAdditionalFiles);
			this.Controls.Add(this._createQueryButton);
			this.Controls.Add(this.chooseQueryComboBox);
			this.Controls.Add(this.chooseQueryLabel);
			this.Controls.Add(this.helpLabel);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.prereqCommandLineErrorProvider.SetError(this, resources.GetString("$this.Error"));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.prereqCommandLineErrorProvider.SetIconAlignment(this, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("$this.IconAlignment"))));
			this.prereqCommandLineErrorProvider.SetIconPadding(this, ((int)(resources.GetObject("$this.IconPadding"))));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "Prerequisites";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.groupBoxAdditionalFiles.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region WinUI Methods
		/// <summary>
		/// The panel manager viewed as a Package; every read and write of the stored prerequisite
		/// settings goes through it.
		/// </summary>
		private Package Package
		{
			get
			{
				return PanelManager as Package;
			}
		}

		/// <summary>
		/// Rebuilds the file list and selects the stored prerequisite file. isOnLoad copies the
		/// stored command line only on first load, so a later ShowPanel keeps what the user typed.
		/// Setting SelectedIndex and Checked here raises the change handlers, which sync the stored
		/// file and call UpdateUI.
		/// </summary>
		private void InitializeAdditionalFilesListBox(bool isOnLoad)
		{
			try
			{
				fileComboBox.Items.Clear();
				foreach (string FileString in Package.AdditionalFiles)
				{
					fileComboBox.Items.Add(FileString);
				}

				// Inserted after the loop, so real files shift to index 1 and up. Example: files
				// a.exe and b.bat with b.bat stored gives None, a.exe, b.bat, and b.bat is found
				// at index 2.
				fileComboBox.Items.Insert(0, L10n.GetString("None"));

				// setting this will highlight the chosen file
				int newIndex = fileComboBox.Items.IndexOf(Package.PrereqPackageFileString);
				// IndexOf gives -1 when the stored file is no longer in the package and 0 when it
				// matches "None"; both cases clear the stored file and command line.
				if (newIndex > 0)
				{
					fileComboBox.SelectedIndex = newIndex;
					if(isOnLoad)
					{
						commandLineTextBox.Text = Package.PrereqCommandLine;
					}
					runFileCheckBox.Checked = true;
					fileComboBox.Enabled = true;
					commandLineTextBox.Enabled = true;
				}
				else
				{
					Package.PrereqPackageFileString = "";
					Package.PrereqCommandLine = "";
					fileComboBox.SelectedIndex = 0;
					runFileCheckBox.Checked = false;
					fileComboBox.Enabled = false;
					commandLineTextBox.Enabled = false;
				}
			}
			catch (Exception e)
			{
				ErrorForm.ShowError(e,e.Message);
			}
		}

		/// <summary>
		/// Fills the query list with public queries and selects the one whose Id equals
		/// selectedQueryId; an id of 0 means no prerequisite query.
		/// </summary>
		private void GetPublicQueries(int selectedQueryId)
		{
			chooseQueryComboBox.Items.Clear();

			QueryInfo[] queryIdsAndNames = null;
			QueryInfo selectedItem = null;
			try
			{
				queryIdsAndNames = CyviVia.ManagementSuite.Queries.Query.GetSortedNamesAndIdsOfPublicUserQueries(Global.ConnectionString);
			}
			catch (Exception ex)
			{
				FriendlyExceptionThrower.Throw(ex);
			}

			foreach (QueryInfo queryIdPair in queryIdsAndNames)
			{
				chooseQueryComboBox.Items.Add(queryIdPair);
				if (queryIdPair.Id == selectedQueryId)
				{
					selectedItem = queryIdPair;
				}
			}

			// Because this insert comes after the loop, real queries sit at index 1 and up, and
			// OnOk maps index 0 to PrereqQueryId 0.
			chooseQueryComboBox.Items.Insert(0, L10n.GetString("None"));

			// Instead of trying to do an IndexOf with a QueryInfo instance, we'll check for null
			if (selectedItem == null)
			{
				chooseQueryComboBox.SelectedIndex = 0;

				// If the previously selected query has been deleted we need show it as well as making it 
				// possible to change it. 
				if (selectedQueryId != 0)
				{
					// The saved id was not among the public queries, so it is looked up directly
					// and appended at the end to stay selected and changeable. If the lookup
					// returns null, "None" stays selected and OnOk would then save 0.
					QueryInfo deletedQueryInfo = CyviVia.ManagementSuite.Queries.Query.GetQueryInfo(Global.ConnectionString, selectedQueryId);
					if (deletedQueryInfo != null)
					{
						chooseQueryComboBox.Items.Add(deletedQueryInfo); //Note: other users will be unable to read the query this uses. 
						chooseQueryComboBox.SelectedItem = deletedQueryInfo;
					}
				}
			}
			else
			{
				chooseQueryComboBox.SelectedItem = selectedItem;
			}
		}


		/// <summary>
		/// Blanks the command line; OnLoad refills it from the package right after, in
		/// InitializeAdditionalFilesListBox(true).
		/// </summary>
		protected void LocalizeComponent()
		{
			chooseQueryLabel.Text = L10n.GetString("Label.ChooseQuery");
			runFileCheckBox.Text = L10n.GetString("CheckBox.RunAdditionalFile");
			additionaFileLabel.Text = L10n.GetString("Label.ChooseAdditionalFile");
			commandLineLabel.Text = L10n.GetString("Label.CommandLine");
			_createQueryButton.Text = L10n.GetString("Button.CreateQuery");
			helpLabel.Text = L10n.GetString("Label.HelpText.Prerequisites");
            labelAdditionalFilesHelpText.Text = L10n.GetString("Label.HelpText.AddtionalFiles");
            groupBoxAdditionalFiles.Text = L10n.GetString("Label.Prerequisites.AddtionalFiles.Groupbox");
			commandLineTextBox.Text = "";
		}

		/// <summary>
		/// Counts list items rather than checking the selection: true when the package has at least
		/// one file besides "None".
		/// </summary>
		public bool AdditionalFilesSelected()
		{
			return fileComboBox.Items.Count > 1;
		}

		/// <summary>
		/// Visibility follows whether the panel manager supports additional files. Enabled state
		/// follows the list contents and the checkbox.
		/// </summary>
		private void UpdateUI()
		{
			PackagePanelManager panelManager = PanelManager as PackagePanelManager;

			runFileCheckBox.Visible = panelManager.AreAdditionalFilesSupported();
			additionaFileLabel.Visible = panelManager.AreAdditionalFilesSupported();
			fileComboBox.Visible = panelManager.AreAdditionalFilesSupported();

	        runFileCheckBox.Enabled = this.AdditionalFilesSelected();
			fileComboBox.Enabled = this.AdditionalFilesSelected() && runFileCheckBox.Checked;

            labelAdditionalFilesHelpText.Visible = panelManager.AreAdditionalFilesSupported();
            groupBoxAdditionalFiles.Visible = panelManager.AreAdditionalFilesSupported();
            commandLineLabel.Visible = panelManager.AreAdditionalFilesSupported();
            commandLineTextBox.Visible = panelManager.AreAdditionalFilesSupported();
			
			additionaFileLabel.Enabled = runFileCheckBox.Checked;
			
			// The command line is enabled only when the box is checked and a real file, not
			// "None", is selected.
			bool commandLineRelatedControlsEnabled = runFileCheckBox.Checked && ! (0 == GetSelectedFile().Length);
			commandLineLabel.Enabled = commandLineRelatedControlsEnabled;
			commandLineTextBox.Enabled = commandLineRelatedControlsEnabled;

	        NTUser user = Global.MainForm.NTUser;

	        // The create button is only ever disabled here, never re-enabled, for users without
	        // the PrivateQueryNew right.
	        if (!user.CheckRights(new DALSALORRights[] { DALSALORRights.PrivateQueryNew }))
	        {
	            _createQueryButton.Enabled = false;
	        }
	    }

		protected string GetSelectedFile()
		{
			if(fileComboBox.SelectedIndex == 0)
			{
				//no file is selected;
				return "";
			}
			return fileComboBox.SelectedItem.ToString();
		}

		#endregion

		#region PanelObject Overloads

		/// <summary>
		/// Index 0 saves query id 0. A checked box with "None" selected saves an empty file and
		/// command line. Any exception is traced and returns false.
		/// </summary>
		public override bool OnOk()
		{
			try
			{

				Package package = PanelManager as Package;

				if (chooseQueryComboBox.SelectedIndex == 0)
				{
					package.PrereqQueryId = 0;
				}
				else
				{
					QueryInfo q = chooseQueryComboBox.SelectedItem as QueryInfo;
					package.PrereqQueryId = q.Id;
				}

				if(runFileCheckBox.Checked)
				{
					package.PrereqPackageFileString = GetSelectedFile();

					// if a file is selected, then also save the command line text
					if (package.PrereqPackageFileString != "")
					{
						package.PrereqCommandLine = commandLineTextBox.Text;
						// The validation message is shown against the command line box, but the
						// method still returns true.
						prereqCommandLineErrorProvider.SetError(commandLineTextBox, package.ValidatePrereqCommandLine());
					}
					else
					{
						package.PrereqCommandLine = "";
					}

				}
				else
				{
					package.PrereqPackageFileString = "";
					package.PrereqCommandLine = "";
				}

				return true;

			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception saving package " + ex.Message);
				return false;
			}
		}

		public override void ShowPanel()
		{
			InitializeAdditionalFilesListBox(false);
			UpdateUI();
			base.ShowPanel();
		}
		/// <summary>
		/// Order matters: LocalizeComponent clears the command line before
		/// InitializeAdditionalFilesListBox restores it, and MaxLength is set first. A
		/// WarningException shows a warning box instead of the error form.
		/// </summary>
		public override bool OnLoad()
		{
			try
			{
				Package package = PanelManager as Package;
				
				LocalizeComponent();

				commandLineTextBox.MaxLength = Package.MaxCmdLineLength;
				InitializeAdditionalFilesListBox(true);
                
				GetPublicQueries(package.PrereqQueryId);

				return true;
			}
			catch (CyviVia.ManagementSuite.SoftwareDistribution.Business.WarningException e)
			{
                MessageBox.Show(e.Message, L10n.GetString("Tab.DistributionPackages"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			catch (Exception ex)
			{
				ErrorForm.ShowError(ex, ex.Message);
				return false;
			}
		}
		#endregion



		#region UI EventHandlers
		private void runFileCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Unchecking clears the stored file at once, even though the combo box keeps its
			// selection until the list is next rebuilt.
			if(!runFileCheckBox.Checked)
			{
				// uncheck, so blank out the prereq file
				((PanelManager as PackagePanelManager)).PrereqPackageFileString = "";
			}
			UpdateUI();
		}

		private void fileComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			SyncPrereqPackageFileString();
			UpdateUI();
		}

		/// <summary>
		/// Widens the drop-down to fit the longest item, adding the scrollbar width when there are
		/// more items than MaxDropDownItems. The width only grows. Example: width 120, longest item
		/// 180 and 12 items with a maximum of 8 gives 180 plus the scrollbar width.
		/// </summary>
		private void AdjustWidth_fileComboBox_DropDown(object sender, EventArgs e)
		{
			ComboBox senderComboBox = (ComboBox)sender;
			int width = senderComboBox.DropDownWidth;
			Graphics g = senderComboBox.CreateGraphics();
			Font font = senderComboBox.Font;

			int vertScrollBarWidth = (senderComboBox.Items.Count > senderComboBox.MaxDropDownItems) ? SystemInformation.VerticalScrollBarWidth : 0;

			int itemWidth;
			foreach (string s in ((ComboBox)sender).Items)
			{
				itemWidth = (int)g.MeasureString(s, font).Width + vertScrollBarWidth;
				if (width < itemWidth)
					width = itemWidth;
			}
			g.Dispose();
			senderComboBox.DropDownWidth = width;
		
		}

		private void SyncPrereqPackageFileString()
		{
			((PanelManager as PackagePanelManager)).PrereqPackageFileString = GetSelectedFile();
		}

		#endregion
		/// <summary>
		/// Opens the editor for a new query owned by the public user. If it is confirmed, the query
		/// is added to the public group, and a DuplicateNameException is ignored. The list is then
		/// reloaded with the package's saved query.
		/// </summary>
		private void _createQueryButton_Click(object sender, EventArgs e)
		{
			Int32 publicId = User.GetPublicUser().ID;
			string newName = CyviVia.ManagementSuite.WinConsole.Queries.Query.GetNewQueryName();

			CyviVia.ManagementSuite.WinConsole.Queries.Query query = new CyviVia.ManagementSuite.WinConsole.Queries.Query(newName, publicId, "",
			                        null, null, null, null, false);
			if (query.EditQuery())
			{
				QueryGroup publicQueryGroup = new QueryGroup(User.GetPublicUser());
				try
				{
					publicQueryGroup.NewMember(query);
				}
				catch(DuplicateNameException)
				{
					// it didn't properly insert into db, but it was already there
				}
				GetPublicQueries((PanelManager as Package).PrereqQueryId);

				// select it in the dropdown
				for (int i = 1; i < chooseQueryComboBox.Items.Count; i++)
				{
					if (((QueryInfo)chooseQueryComboBox.Items[i]).Name == query.Name)
					{
						chooseQueryComboBox.SelectedIndex = i;
						break;
					}
				}

			}
		}

		public override HelpIDs HelpID
		{ get { return HelpIDs.PolicyPackagePrereq; } }

		public override string TreeNodeName
		{
			get { return L10n.GetString("PackagePages.Prerequisites"); }
		}
	}
}
