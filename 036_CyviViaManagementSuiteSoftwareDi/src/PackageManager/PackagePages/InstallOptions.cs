/*
 * Windows Forms settings page that loads a package's install or uninstall choice and command line
 * into the controls, lets the user edit them, and writes them back to the package on OK. For
 * Windows Installer packages, when running msiexec directly is checked, the display, UI-level,
 * restart and log controls each rewrite their part of the command line text through the
 * MSIOptionsHelper matchers, and LoadMSIOptionsToUI parses the text back into the controls. The
 * command line text box is the shared state: every handler reads it, changes one kind of option
 * and writes it back. OnLoad must run before ShowPanel, OnOk or any handler, because it sets the
 * package and the button tags they depend on.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using CyviVia.ManagementSuite.PanelObjectInterface ;
using CyviVia.ManagementSuite.WinConsole.Help ;
using CyviVia.ManagementSuite.SoftwareDistribution.Business ;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
	/// <summary>
	/// Summary description for InstallOptions.
	/// </summary>
	[System.ComponentModel.DesignerCategory("UserControl")]
	public class InstallOptions : CyviVia.ManagementSuite.PanelObjectInterface.PanelObject
	{
		private System.Windows.Forms.RadioButton installRadioButton;
		private System.Windows.Forms.RadioButton uninstallRadioButton;
		private System.Windows.Forms.TextBox cmdLineTextBox;
		private System.Windows.Forms.Label cmdLineLabel;
		private System.Windows.Forms.Label installUninstallLabel;
		private System.Windows.Forms.Label helpLabel;
		/// <summary>
		/// Holds the package's validation message beside the command line box; OnOk reads it back
		/// to decide whether the page may close.
		/// </summary>
		private System.Windows.Forms.ErrorProvider errorProvider;
		private System.Windows.Forms.RadioButton quietModeRBtn;
		private System.Windows.Forms.GroupBox msiOptionsGroup;
		private System.Windows.Forms.RadioButton noUIRBtn;
		private System.Windows.Forms.RadioButton interfaceLevelRBtn;
		private System.Windows.Forms.RadioButton unattendedModeRBtn;
		private System.Windows.Forms.RadioButton fullUIRBtn;
		private System.Windows.Forms.RadioButton basicUIRBtn;
		private System.Windows.Forms.RadioButton reducedUIRBtn;
		private System.Windows.Forms.RadioButton promptRestartRBtn;
		private System.Windows.Forms.RadioButton noRestartRBtn;
		private System.Windows.Forms.TextBox logFilenameTextBox;
		private System.Windows.Forms.CheckBox logFileCheckBox;
		private System.Windows.Forms.RadioButton forceRestartRBtn;
		private System.Windows.Forms.Label displayOptionsLabel;
		private System.Windows.Forms.Label restartOptionsLabel;
		private System.Windows.Forms.Button msiHelpBtn;
		private System.Windows.Forms.Panel displayOptionsPanel;
		private System.Windows.Forms.Panel restartOptionsPanel;
		private System.Windows.Forms.Panel UILevelPanel;
		private System.Windows.Forms.CheckBox runMSIDirectlyCheckBox ;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label logFilenameLabel ;
		private System.Windows.Forms.Button CheckCmdBtn ;
		private System.Windows.Forms.ToolTip tooltip;

		/// <summary>
		/// Set only in OnLoad from PanelManager and null until then, so ShowPanel, OnOk and the
		/// handlers all depend on OnLoad having run first.
		/// </summary>
		private CyviVia.ManagementSuite.SoftwareDistribution.Business.Package package = null ;

		public InstallOptions()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Replaces the designer resource texts with localized strings, including the check
		/// button's tooltip; OnLoad calls it before anything else.
		/// </summary>
		protected void LocalizeComponent()
		{
			installRadioButton.Text = L10n.GetString("Label.Install");
			uninstallRadioButton.Text = L10n.GetString("Label.Uninstall");			
			cmdLineLabel.Text = L10n.GetString("Label.CommandLine");
			installUninstallLabel.Text = L10n.GetString("Label.InstallUninstall");
			helpLabel.Text = L10n.GetString("HelpLabel.InstallOptions");

			msiOptionsGroup.Text = L10n.GetString("Group.MSIOptions");
			displayOptionsLabel.Text = L10n.GetString("Label.DisplayOptions");
			quietModeRBtn.Text = L10n.GetString("Label.QuietMode");
			unattendedModeRBtn.Text = L10n.GetString("Label.UnattendedMode");
			noUIRBtn.Text = L10n.GetString("Label.NoUI");
			basicUIRBtn.Text = L10n.GetString("Label.BasicUI");
			reducedUIRBtn.Text = L10n.GetString("Label.ReducedUI");
			fullUIRBtn.Text = L10n.GetString("Label.FullUI");
			restartOptionsLabel.Text = L10n.GetString("Label.RestartOptions");
			noRestartRBtn.Text = L10n.GetString("Label.NoRestart");
			promptRestartRBtn.Text = L10n.GetString("Label.PromptRestart");
			forceRestartRBtn.Text = L10n.GetString("Label.ForceRestart");
			logFileCheckBox.Text = L10n.GetString("Label.LogOption");
			logFilenameLabel.Text = L10n.GetString("Label.LogFileName");
			msiHelpBtn.Text = L10n.GetString("Label.MSIHelp");
			runMSIDirectlyCheckBox.Text = L10n.GetString("Label.RunMSIDirectly");
			tooltip.SetToolTip(this.CheckCmdBtn, L10n.GetString("ToolTip.CheckMSICommandLine"));
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallOptions));
			this.installRadioButton = new System.Windows.Forms.RadioButton();
			this.uninstallRadioButton = new System.Windows.Forms.RadioButton();
			this.cmdLineTextBox = new System.Windows.Forms.TextBox();
			this.cmdLineLabel = new System.Windows.Forms.Label();
			this.installUninstallLabel = new System.Windows.Forms.Label();
			this.helpLabel = new System.Windows.Forms.Label();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.fullUIRBtn = new System.Windows.Forms.RadioButton();
			this.basicUIRBtn = new System.Windows.Forms.RadioButton();
			this.reducedUIRBtn = new System.Windows.Forms.RadioButton();
			this.noUIRBtn = new System.Windows.Forms.RadioButton();
			this.interfaceLevelRBtn = new System.Windows.Forms.RadioButton();
			this.unattendedModeRBtn = new System.Windows.Forms.RadioButton();
			this.quietModeRBtn = new System.Windows.Forms.RadioButton();
			this.promptRestartRBtn = new System.Windows.Forms.RadioButton();
			this.noRestartRBtn = new System.Windows.Forms.RadioButton();
			this.msiOptionsGroup = new System.Windows.Forms.GroupBox();
			this.logFilenameLabel = new System.Windows.Forms.Label();
			this.restartOptionsPanel = new System.Windows.Forms.Panel();
			this.forceRestartRBtn = new System.Windows.Forms.RadioButton();
			this.UILevelPanel = new System.Windows.Forms.Panel();
			this.logFileCheckBox = new System.Windows.Forms.CheckBox();
			this.displayOptionsPanel = new System.Windows.Forms.Panel();
			this.displayOptionsLabel = new System.Windows.Forms.Label();
			this.restartOptionsLabel = new System.Windows.Forms.Label();
			this.logFilenameTextBox = new System.Windows.Forms.TextBox();
			this.msiHelpBtn = new System.Windows.Forms.Button();
			this.runMSIDirectlyCheckBox = new System.Windows.Forms.CheckBox();
			this.CheckCmdBtn = new System.Windows.Forms.Button();
			this.tooltip = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.msiOptionsGroup.SuspendLayout();
			this.restartOptionsPanel.SuspendLayout();
			this.UILevelPanel.SuspendLayout();
			this.displayOptionsPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// installRadioButton
			// 
			resources.ApplyResources(this.installRadioButton, "installRadioButton");
			this.installRadioButton.Name = "installRadioButton";
			this.installRadioButton.Click += new System.EventHandler(this.installRadioButton_Click);
			// 
			// uninstallRadioButton
			// 
			resources.ApplyResources(this.uninstallRadioButton, "uninstallRadioButton");
			this.uninstallRadioButton.Name = "uninstallRadioButton";
			this.uninstallRadioButton.Click += new System.EventHandler(this.installRadioButton_Click);
			// 
			// cmdLineTextBox
			// 
			resources.ApplyResources(this.cmdLineTextBox, "cmdLineTextBox");
			this.cmdLineTextBox.Name = "cmdLineTextBox";
			// 
			// cmdLineLabel
			// 
			this.cmdLineLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.cmdLineLabel, "cmdLineLabel");
			this.cmdLineLabel.Name = "cmdLineLabel";
			// 
			// installUninstallLabel
			// 
			this.installUninstallLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.installUninstallLabel, "installUninstallLabel");
			this.installUninstallLabel.Name = "installUninstallLabel";
			// 
			// helpLabel
			// 
			this.helpLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.helpLabel, "helpLabel");
			this.helpLabel.Name = "helpLabel";
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			resources.ApplyResources(this.errorProvider, "errorProvider");
			// 
			// fullUIRBtn
			// 
			resources.ApplyResources(this.fullUIRBtn, "fullUIRBtn");
			this.fullUIRBtn.Name = "fullUIRBtn";
			this.fullUIRBtn.TabStop = true;
			this.fullUIRBtn.UseVisualStyleBackColor = true;
			this.fullUIRBtn.Click += new System.EventHandler(this.AddDisplayOption);
			// 
			// basicUIRBtn
			// 
			resources.ApplyResources(this.basicUIRBtn, "basicUIRBtn");
			this.basicUIRBtn.Name = "basicUIRBtn";
			this.basicUIRBtn.TabStop = true;
			this.basicUIRBtn.UseVisualStyleBackColor = true;
			this.basicUIRBtn.Click += new System.EventHandler(this.AddDisplayOption);
			// 
			// reducedUIRBtn
			// 
			resources.ApplyResources(this.reducedUIRBtn, "reducedUIRBtn");
			this.reducedUIRBtn.Name = "reducedUIRBtn";
			this.reducedUIRBtn.TabStop = true;
			this.reducedUIRBtn.UseVisualStyleBackColor = true;
			this.reducedUIRBtn.Click += new System.EventHandler(this.AddDisplayOption);
			// 
			// noUIRBtn
			// 
			resources.ApplyResources(this.noUIRBtn, "noUIRBtn");
			this.noUIRBtn.Name = "noUIRBtn";
			this.noUIRBtn.TabStop = true;
			this.noUIRBtn.UseVisualStyleBackColor = true;
			this.noUIRBtn.Click += new System.EventHandler(this.AddDisplayOption);
			// 
			// interfaceLevelRBtn
			// 
			resources.ApplyResources(this.interfaceLevelRBtn, "interfaceLevelRBtn");
			this.interfaceLevelRBtn.Name = "interfaceLevelRBtn";
			this.interfaceLevelRBtn.TabStop = true;
			this.interfaceLevelRBtn.UseVisualStyleBackColor = true;
			this.interfaceLevelRBtn.Click += new System.EventHandler(this.interfaceLevelRBtn_Click);
			// 
			// unattendedModeRBtn
			// 
			resources.ApplyResources(this.unattendedModeRBtn, "unattendedModeRBtn");
			this.unattendedModeRBtn.Name = "unattendedModeRBtn";
			this.unattendedModeRBtn.TabStop = true;
			this.unattendedModeRBtn.UseVisualStyleBackColor = true;
			this.unattendedModeRBtn.Click += new System.EventHandler(this.interfaceLevelRBtn_Click);
			// 
			// quietModeRBtn
			// 
			resources.ApplyResources(this.quietModeRBtn, "quietModeRBtn");
			this.quietModeRBtn.Name = "quietModeRBtn";
			this.quietModeRBtn.TabStop = true;
			this.quietModeRBtn.UseVisualStyleBackColor = true;
			this.quietModeRBtn.Click += new System.EventHandler(this.interfaceLevelRBtn_Click);
			// 
			// promptRestartRBtn
			// 
			resources.ApplyResources(this.promptRestartRBtn, "promptRestartRBtn");
			this.promptRestartRBtn.Name = "promptRestartRBtn";
			this.promptRestartRBtn.TabStop = true;
			this.promptRestartRBtn.UseVisualStyleBackColor = true;
			this.promptRestartRBtn.Click += new System.EventHandler(this.AddRestartOption);
			// 
			// noRestartRBtn
			// 
			resources.ApplyResources(this.noRestartRBtn, "noRestartRBtn");
			this.noRestartRBtn.Name = "noRestartRBtn";
			this.noRestartRBtn.TabStop = true;
			this.noRestartRBtn.UseVisualStyleBackColor = true;
			this.noRestartRBtn.Click += new System.EventHandler(this.AddRestartOption);
			// 
			// msiOptionsGroup
			// 
			this.msiOptionsGroup.Controls.Add(this.logFilenameLabel);
			this.msiOptionsGroup.Controls.Add(this.restartOptionsPanel);
			this.msiOptionsGroup.Controls.Add(this.UILevelPanel);
			this.msiOptionsGroup.Controls.Add(this.logFileCheckBox);
			this.msiOptionsGroup.Controls.Add(this.displayOptionsPanel);
			this.msiOptionsGroup.Controls.Add(this.displayOptionsLabel);
			this.msiOptionsGroup.Controls.Add(this.restartOptionsLabel);
			this.msiOptionsGroup.Controls.Add(this.logFilenameTextBox);
			resources.ApplyResources(this.msiOptionsGroup, "msiOptionsGroup");
			this.msiOptionsGroup.Name = "msiOptionsGroup";
			this.msiOptionsGroup.TabStop = false;
			// 
			// logFilenameLabel
			// 
			this.logFilenameLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.logFilenameLabel, "logFilenameLabel");
			this.logFilenameLabel.Name = "logFilenameLabel";
			// 
			// restartOptionsPanel
			// 
			this.restartOptionsPanel.Controls.Add(this.noRestartRBtn);
			this.restartOptionsPanel.Controls.Add(this.promptRestartRBtn);
			this.restartOptionsPanel.Controls.Add(this.forceRestartRBtn);
			resources.ApplyResources(this.restartOptionsPanel, "restartOptionsPanel");
			this.restartOptionsPanel.Name = "restartOptionsPanel";
			// 
			// forceRestartRBtn
			// 
			resources.ApplyResources(this.forceRestartRBtn, "forceRestartRBtn");
			this.forceRestartRBtn.Name = "forceRestartRBtn";
			this.forceRestartRBtn.TabStop = true;
			this.forceRestartRBtn.UseVisualStyleBackColor = true;
			this.forceRestartRBtn.Click += new System.EventHandler(this.AddRestartOption);
			// 
			// UILevelPanel
			// 
			this.UILevelPanel.Controls.Add(this.noUIRBtn);
			this.UILevelPanel.Controls.Add(this.basicUIRBtn);
			this.UILevelPanel.Controls.Add(this.reducedUIRBtn);
			this.UILevelPanel.Controls.Add(this.fullUIRBtn);
			resources.ApplyResources(this.UILevelPanel, "UILevelPanel");
			this.UILevelPanel.Name = "UILevelPanel";
			// 
			// logFileCheckBox
			// 
			resources.ApplyResources(this.logFileCheckBox, "logFileCheckBox");
			this.logFileCheckBox.Name = "logFileCheckBox";
			this.logFileCheckBox.UseVisualStyleBackColor = true;
			this.logFileCheckBox.Click += new System.EventHandler(this.logFileCheckBox_Click);
			// 
			// displayOptionsPanel
			// 
			this.displayOptionsPanel.Controls.Add(this.quietModeRBtn);
			this.displayOptionsPanel.Controls.Add(this.unattendedModeRBtn);
			this.displayOptionsPanel.Controls.Add(this.interfaceLevelRBtn);
			resources.ApplyResources(this.displayOptionsPanel, "displayOptionsPanel");
			this.displayOptionsPanel.Name = "displayOptionsPanel";
			// 
			// displayOptionsLabel
			// 
			this.displayOptionsLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.displayOptionsLabel, "displayOptionsLabel");
			this.displayOptionsLabel.Name = "displayOptionsLabel";
			// 
			// restartOptionsLabel
			// 
			this.restartOptionsLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.restartOptionsLabel, "restartOptionsLabel");
			this.restartOptionsLabel.Name = "restartOptionsLabel";
			// 
			// logFilenameTextBox
			// 
			resources.ApplyResources(this.logFilenameTextBox, "logFilenameTextBox");
			this.logFilenameTextBox.Name = "logFilenameTextBox";
			// 
			// msiHelpBtn
			// 
			resources.ApplyResources(this.msiHelpBtn, "msiHelpBtn");
			this.msiHelpBtn.Name = "msiHelpBtn";
			this.msiHelpBtn.UseVisualStyleBackColor = true;
			this.msiHelpBtn.Click += new System.EventHandler(this.msiHelpBtn_Click);
			// 
			// runMSIDirectlyCheckBox
			// 
			resources.ApplyResources(this.runMSIDirectlyCheckBox, "runMSIDirectlyCheckBox");
			this.runMSIDirectlyCheckBox.Name = "runMSIDirectlyCheckBox";
			this.runMSIDirectlyCheckBox.UseVisualStyleBackColor = true;
			this.runMSIDirectlyCheckBox.Click += new System.EventHandler(this.runMSIDirectlyCheckBox_Click);
			// 
			// CheckCmdBtn
			// 
			resources.ApplyResources(this.CheckCmdBtn, "CheckCmdBtn");
			this.CheckCmdBtn.Name = "CheckCmdBtn";
			this.tooltip.SetToolTip(this.CheckCmdBtn, resources.GetString("CheckCmdBtn.ToolTip"));
			this.CheckCmdBtn.UseVisualStyleBackColor = true;
			this.CheckCmdBtn.Click += new System.EventHandler(this.CheckCmdBtn_Click);
			// 
			// InstallOptions
			// 
			this.Controls.Add(this.CheckCmdBtn);
			this.Controls.Add(this.runMSIDirectlyCheckBox);
			this.Controls.Add(this.msiOptionsGroup);
			this.Controls.Add(this.helpLabel);
			this.Controls.Add(this.msiHelpBtn);
			this.Controls.Add(this.installUninstallLabel);
			this.Controls.Add(this.cmdLineLabel);
			this.Controls.Add(this.cmdLineTextBox);
			this.Controls.Add(this.uninstallRadioButton);
			this.Controls.Add(this.installRadioButton);
			this.Name = "InstallOptions";
			resources.ApplyResources(this, "$this");
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.msiOptionsGroup.ResumeLayout(false);
			this.msiOptionsGroup.PerformLayout();
			this.restartOptionsPanel.ResumeLayout(false);
			this.restartOptionsPanel.PerformLayout();
			this.UILevelPanel.ResumeLayout(false);
			this.UILevelPanel.PerformLayout();
			this.displayOptionsPanel.ResumeLayout(false);
			this.displayOptionsPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region override methods
		public override void ShowPanel()
		{
			// The options group was disabled in OnLoad and is enabled here only when direct
			// msiexec runs are checked, while the check button is enabled for every installer
			// package.
			if (package.Type == TYPES.WINDOWSINSTALLER)
			{
				if (runMSIDirectlyCheckBox.Checked)
				{
					msiOptionsGroup.Enabled = true;
				} 
				// if MSI package, add check commandline button always
				CheckCmdBtn.Enabled = true;
			}
			else
			{						
				// Non-installer packages get none of the msiexec controls; the options group stays
				// disabled from OnLoad.
				runMSIDirectlyCheckBox.Enabled = false;
				msiHelpBtn.Enabled = false;
				CheckCmdBtn.Enabled = false;
			}

			base.ShowPanel ();
		}

		/// <summary>
		/// Writes the page back to the package and returns true only when command line validation
		/// gives an empty message; any exception is traced and also returns false.
		/// </summary>
		public override bool OnOk()
		{
			try
			{
				// Each property is written only when the package supports it, matching the
				// controls that OnLoad disabled.
				if (package.IsInstallUninstallSupported())
				{
					package.Install = installRadioButton.Checked;
				}

				if (package.IsCommmandLineSupported())
				{
					package.CommandLine = cmdLineTextBox.Text;
				}

				if (package.Type == TYPES.WINDOWSINSTALLER )
				{
					package.RunMsiexecDirectly = runMSIDirectlyCheckBox.Checked;
					if (runMSIDirectlyCheckBox.Checked)
					{
						package.AppendInstallOptions();
					} 
				
				} // always try to validate the command line
				
				// Validation runs for every package type, and its message is shown beside the text
				// box and then read back as the result.
				errorProvider.SetError(cmdLineTextBox, package.ValidateCmdLine());
				return (errorProvider.GetError(cmdLineTextBox).Length == 0);
			}
			catch (Exception e)
			{
				Trace.WriteLine("Exception saving package " + e.Message);
				return false;
			}
		}
	
		public override bool OnLoad()
		{
			try
			{				
				// Localizing comes first so that the texts are set even if reading the package
				// fails later.
				LocalizeComponent();
				package = this.PanelManager as Package;
				
				if (package.IsInstallUninstallSupported())
				{					
					installRadioButton.Checked = package.Install;
					uninstallRadioButton.Checked = !package.Install;					
				}
				else
				{					
					// if one is disabled disable both (does not make sense to only have one)
					installRadioButton.Enabled = false;
					// The label is disabled with the buttons so that the whole choice appears
					// unavailable.
					uninstallRadioButton.Enabled = false;		
					installUninstallLabel.Enabled = false;
				}
				
				if (package.IsCommmandLineSupported())
				{
					cmdLineTextBox.Text = package.CommandLine;
				}
				else
				{
					cmdLineTextBox.Enabled = false;
					cmdLineLabel.Enabled = false;
				}

				// Starts disabled for every package; ShowPanel enables it when direct msiexec runs
				// are checked.
				msiOptionsGroup.Enabled = false;

				if (package.Type == TYPES.WINDOWSINSTALLER)
				{
					// Tags must be assigned before LoadMSIOptionsToUI, because matching and the
					// option handlers compare against them and return early when a tag is null.
					AddTagForControl();
					
					// An Id of 0 marks a new package, which defaults to running msiexec directly;
					// saved packages keep their stored choice.
					if (package.Id == 0)
					{
						// new package
						runMSIDirectlyCheckBox.Checked = true;
					}
					else
					{
						runMSIDirectlyCheckBox.Checked = package.RunMsiexecDirectly;						
					}

					// Parses the loaded command line into the option controls; with an empty line
					// it first writes the default "/i /passive /norestart" (/x when uninstall is chosen).
					if (runMSIDirectlyCheckBox.Checked)
					{
						LoadMSIOptionsToUI();
					}					
				}

				// Limits typed input to the package's maximum command line length.
				cmdLineTextBox.MaxLength = Package.MaxCmdLineLength;
				return true;				
			}
			catch (Exception e)
			{
				Trace.WriteLine("Exception loading package " + e.Message);
				return false;
			}
		}

		public override HelpIDs HelpID
		{
			get
			{
				return HelpIDs.PackagePagesInstalloptions;
			}
		}

		/// <summary>
		/// Also used as the caption of this page's message boxes.
		/// </summary>
		public override string TreeNodeName
		{
			get 
			{ 
				return L10n.GetString("PackagePages.InstallOptions"); 
			}
		}
		#endregion

		#region InstallOptions members

		/// <summary>
		/// True only for Windows Installer packages that have direct msiexec runs checked.
		/// </summary>
		private bool MSIOptionsEnabled
		{
			get 
			{
				return ((package.Type == TYPES.WINDOWSINSTALLER) && runMSIDirectlyCheckBox.Checked);
			}				
		}

		
		#region MSI options related functions
		
		/// <summary>
		/// Each tag is the exact switch its control writes to the command line, and
		/// MapOptionToRadioButton matches parsed switches against these strings.
		/// </summary>
		private void AddTagForControl()
		{
			// the value used in command line
			quietModeRBtn.Tag = "/quiet";
			unattendedModeRBtn.Tag = "/passive";
			noUIRBtn.Tag = "/qn";
			basicUIRBtn.Tag = "/qb";
			reducedUIRBtn.Tag = "/qr";
			fullUIRBtn.Tag = "/qf";

			noRestartRBtn.Tag = "/norestart";
			promptRestartRBtn.Tag = "/promptrestart";
			forceRestartRBtn.Tag = "/forcerestart";

			logFileCheckBox.Tag = "/log";
		}

		/// <summary>
		/// Writes the default direct-run command, with /x when uninstall is chosen, and checks the
		/// matching buttons; the UI level panel is disabled because /passive is a display option,
		/// not a UI level.
		/// </summary>
		private void AddDefaultCmd()
		{
			unattendedModeRBtn.Checked = true;
			noRestartRBtn.Checked = true;
			UILevelPanel.Enabled = false;
			cmdLineTextBox.Text = (uninstallRadioButton.Checked ? "/x" : "/i") + " /passive /norestart";
		}

		/// <summary>
		/// Sets the install or uninstall buttons from the whole line, then walks the
		/// space-separated tokens and checks the button whose tag matches each switch.
		/// </summary>
		private void LoadMSIOptionsToUI()
		{
			string cmdline = cmdLineTextBox.Text.Trim();
			if (cmdline.Length == 0)
			{
				AddDefaultCmd();
			}

			// Load values;
			if (MSIOptionsHelper.UninstallMatcher.IsMatch(cmdline))
			{
				// The uninstall test runs first; when neither matcher matches, both buttons keep
				// their current state.
				installRadioButton.Checked = false;
				uninstallRadioButton.Checked = true;								
			}
			else if (MSIOptionsHelper.InstallUninstallMatcher.IsMatch(cmdline))
			{
				installRadioButton.Checked = true;
				uninstallRadioButton.Checked = false;
			}
			
			string[] options = cmdline.Split (' ');			
			for (int i=0; i<options.Length; i++)
			{				
				string option = options[i];
				option.Trim();
								
				// The branches are exclusive, so each token sets at most one kind of option, tried
				// in the order log, restart, UI level, display. The log matcher wants whitespace after
				// the switch (where the file follows), so the lone token is tried with a space.
				if (MSIOptionsHelper.LogMatcher.IsMatch(option + " "))
				{
					logFileCheckBox.Checked = true;
					// The next space-separated token is taken as the log file name; a trailing
					// /log with nothing after it only checks the box.
					if (i < options.Length -1)
					{
						logFilenameTextBox.Text = options[i+1].Trim('"');
					}					
				}	
				else if (MSIOptionsHelper.RestartMatcher.IsMatch(option))
				{					
					MapOptionToRadioButton(option, restartOptionsPanel.Controls);
				}
				else if (MSIOptionsHelper.UILevelMatcher.IsMatch(option))
				{						
					// A UI-level switch such as /qb selects the interface level button and enables
					// its panel before the matching level button is checked.
					UILevelPanel.Enabled =true;
					interfaceLevelRBtn.Checked = true;						

					MapOptionToRadioButton(option, UILevelPanel.Controls);
				}
				else if (MSIOptionsHelper.DisplayMatcher.IsMatch(option))
				{						
					// A display switch such as /passive disables the UI level panel, since the two
					// kinds of option are set by separate buttons.
					UILevelPanel.Enabled =false;						

					MapOptionToRadioButton(option, displayOptionsPanel.Controls);
				}
			} // for

		} 

		/// <summary>
		/// Checks the first radio button in the collection whose tag equals the option; controls
		/// that are not radio buttons or have no string tag are skipped.
		/// </summary>
		private bool MapOptionToRadioButton(string option, Control.ControlCollection collection)
		{
			foreach (Control c in collection)
			{
				if ((c is RadioButton) && (c.Tag!=null))
				{
					string tag = c.Tag as string;
					if ((tag!=null) && (tag!=""))
					{
						// A dash prefix is accepted as well: "-QN" becomes "/QN", which lowercases
						// to "/qn" and checks noUIRBtn.
						if ( option[0] == '-')
						{
							option = option.Replace('-', '/');
						}
						
						if (tag == option.ToLower())
						{							
							RadioButton rb = c as RadioButton;
							rb.Checked = true;								
							return true;
						}
					}
				}
			} // for		
			// False means no button matched, and the current selection is left as it was.
			return false;
		}


		/// <summary>
		/// Opens the msiexec help screen with "/?"; any failure to start the process is ignored.
		/// </summary>
		private void msiHelpBtn_Click(object sender, System.EventArgs e)
		{
			System.Diagnostics.Process proc = new System.Diagnostics.Process();

			proc.StartInfo.FileName = "msiexec.exe";
			proc.StartInfo.Arguments = "/?";
			try
			{
				proc.Start();
			}
			catch
			{}			
		}

		/// <summary>
		/// Shared by the quiet, unattended and interface level buttons, so the sender is whichever
		/// of the three was clicked.
		/// </summary>
		private void interfaceLevelRBtn_Click(object sender, System.EventArgs e)
		{			
			if (interfaceLevelRBtn.Checked)
			{
				UILevelPanel.Enabled = true;

				//default to Full UI, /qf
				fullUIRBtn.Checked = true;
				// Choosing interface level defaults to full UI, which writes /qf in place of the
				// current display switch.
				AddDisplayOption(fullUIRBtn, e);
			}
			else
			{
				UILevelPanel.Enabled = false;
				fullUIRBtn.Checked = false;
				noUIRBtn.Checked = false;
				basicUIRBtn.Checked = false;
				reducedUIRBtn.Checked = false;
				// Clears every UI-level button and writes the sender's tag, /quiet or /passive,
				// into the command line.
				AddDisplayOption(sender, e);  // also replace the existing /qx				
			}			
		}

		// for both quiet and unattended
		private void AddDisplayOption(object sender, EventArgs e)
		{
			// Shared by the UI-level and display buttons; a sender without a string tag leaves the
			// text unchanged.
			RadioButton rBtn = sender as RadioButton;
			if (rBtn == null)
			{
				return;
			}

			string thisTag = rBtn.Tag as string;
			if (thisTag == null)
			{
				return;
			}
			
			// The helper's DisplayMatcher.ReplaceOptions result, built from the trimmed text and
			// this tag, becomes the new command line.
			cmdLineTextBox.Text = MSIOptionsHelper.DisplayMatcher.ReplaceOptions(cmdLineTextBox.Text.Trim(), thisTag);
		}

		private void AddRestartOption(object sender, EventArgs e)
		{
			RadioButton rBtn = sender as RadioButton;
			if (rBtn == null)
			{
				return;
			}

			string thisTag = rBtn.Tag as string;
			if (thisTag == null)
			{
				return;
			}

			// The chosen restart switch is written only if the user accepts it; if the user
			// declines, CheckNoRestartOption has already written /norestart instead.
			if (!CheckNoRestartOption(thisTag))
			{
				cmdLineTextBox.Text = MSIOptionsHelper.RestartMatcher.ReplaceOptions(cmdLineTextBox.Text.Trim(), thisTag);			
			}	
			
		}

		/// <summary>
		/// Returns true only when the option is not no-restart and the user answers No to the
		/// restart warning, after switching the line back to /norestart.
		/// </summary>
		private bool CheckNoRestartOption(string option)
		{
			// Choosing /norestart never shows the warning.
			if (!(MSIOptionsHelper.IsNoRestart(option))	&& 
				(DialogResult.No == MessageBox.Show(L10n.GetString("Confirm.PackageRebootOptions"), 
				TreeNodeName, MessageBoxButtons.YesNo))) 				
			{
				noRestartRBtn.Checked = true;
				cmdLineTextBox.Text = MSIOptionsHelper.RestartMatcher.ReplaceOptions(cmdLineTextBox.Text.Trim(), "/norestart");
				return true;
			}
			return false;
		}
		/// <summary>
		/// Quotes the trimmed file name, so a name such as C:\logs\a.log is written as /log
		/// "C:\logs\a.log".
		/// </summary>
		private void AddLogOption()
		{
			cmdLineTextBox.Text = MSIOptionsHelper.LogMatcher.ReplaceOptions(cmdLineTextBox.Text.Trim(), 
				String.Format("/log \"{0}\"", logFilenameTextBox.Text.Trim()));
		}
		#endregion

		#endregion

		#region event handlers
		
		private void logFileCheckBox_Click(object sender, System.EventArgs e)
		{
			if (logFileCheckBox.Checked)
			{
				string filename = logFilenameTextBox.Text.Trim();
				// The package validates the name; any non-empty message blocks adding the log
				// option.
				string error = package.ValidateFilename(filename);
				if (error.Length == 0)
				{
					AddLogOption();
				}
				else
				{
					MessageBox.Show(error, TreeNodeName);
					// Unchecking after a rejected name keeps the box consistent with a command
					// line that has no log option, and focus moves to the name so it can be
					// corrected.
					logFileCheckBox.Checked = false;
					logFilenameTextBox.Focus();
				}
			}
			else
			{
				// Unchecking removes the log switch through the helper's LogMatcher.
				cmdLineTextBox.Text = MSIOptionsHelper.LogMatcher.RemoveMatchedOptions(cmdLineTextBox.Text.Trim());	
			}
		}

		/// <summary>
		/// Turning direct runs on discards any typed command and writes the default one; turning
		/// them off clears the text box.
		/// </summary>
		private void runMSIDirectlyCheckBox_Click(object sender, System.EventArgs e)
		{
			msiOptionsGroup.Enabled = runMSIDirectlyCheckBox.Checked;
			CheckCmdBtn.Enabled = runMSIDirectlyCheckBox.Checked;

			if (runMSIDirectlyCheckBox.Checked)
			{
				AddDefaultCmd();
			}
			else
			{
				cmdLineTextBox.Text = "";
			}
		}

		/// <summary>
		/// Saves the current choices into the package before validating, so the package holds them
		/// even when validation fails.
		/// </summary>
		private void CheckCmdBtn_Click(object sender, System.EventArgs e)
		{
			if (package.Type != TYPES.WINDOWSINSTALLER)
			{
				return;
			}

			// Passes the whole command line to the restart check, and its result is ignored here.
			CheckNoRestartOption(cmdLineTextBox.Text.Trim());

			package.Install = installRadioButton.Checked;
			package.RunMsiexecDirectly = runMSIDirectlyCheckBox.Checked;
			package.CommandLine = cmdLineTextBox.Text.Trim();

			string error = package.ValidateCmdLine();
			errorProvider.SetError(cmdLineTextBox, error);

			if (error.Length != 0)
			{
				MessageBox.Show(error, TreeNodeName);
				cmdLineTextBox.Focus();
				return;
			}
			
			// A valid line is parsed back into the controls, so switches typed by hand are shown
			// as button choices.
			LoadMSIOptionsToUI();
		}

		/// <summary>
		/// Both the install and uninstall buttons call this handler, so it reads installRadioButton
		/// to tell which one is chosen.
		/// </summary>
		private void installRadioButton_Click(object sender, System.EventArgs e)
		{
			if (!runMSIDirectlyCheckBox.Checked)
			{
				return;
			}
			string thisTag;
			if (installRadioButton.Checked)
			{
				thisTag = "/i";
			}
			else
			{
				thisTag = "/x";
			}

			// Swaps the install or uninstall switch in the untrimmed text, for example /i becomes
			// /x when uninstall is picked.
			cmdLineTextBox.Text = MSIOptionsHelper.InstallUninstallMatcher.ReplaceOptions(
				cmdLineTextBox.Text, thisTag);
		}
		#endregion

	}

}
