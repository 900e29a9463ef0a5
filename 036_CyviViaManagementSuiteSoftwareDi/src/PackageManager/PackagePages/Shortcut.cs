/*
 * Provides a package page that edits shortcut settings on the Package supplied as the panel
 * manager. OnLoad first replaces control texts with localized strings, then copies the package's
 * values into the controls. ShowPanel refreshes which controls are enabled. OnOk writes the
 * controls back to the package and runs validation only while shortcuts are enabled; validation
 * marks each failing control with an error icon. The enable check box switches both group boxes on
 * and off, and the start-menu check box switches the folder text box.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.Errors;
using CyviVia.ManagementSuite.WinConsole.Help;

using CyviVia.ManagementSuite.PanelObjectInterface;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
	/// <summary>
    /// Summary description for Shortcut.
	/// </summary>
    [DesignerCategory("UserControl")]
    public class Shortcut : PanelObject
    {
        private GroupBox shortcutNameGroupBox;
        private PictureBox shortcutNamePictureBox;
        private Label shortcutNameLabel;
        private TextBox shortcutNameTextBox;
        private GroupBox shortcutLocationGroupBox;
        private CheckBox shortcutLocationDesktopCheckBox;
        private CheckBox shortcutLocationStartMenuCheckBox;
        private Label shortcutLocationPathLabel;
        private TextBox shortcutLocationPathTextBox;
        private Label shortcutLocationFolderNameLabel;
        private ErrorProvider shortcutPanelErrorProvider;
        private CheckBox _enableShortcuts;
		private System.ComponentModel.IContainer components;

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="Shortcut"/> class.
        /// </summary>
		public Shortcut()
		{
			InitializeComponent();
		}

		/// <summary>
        /// Cleans up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Shortcut));
            this.shortcutNameGroupBox = new System.Windows.Forms.GroupBox();
            this.shortcutNameTextBox = new System.Windows.Forms.TextBox();
            this.shortcutNameLabel = new System.Windows.Forms.Label();
            this.shortcutNamePictureBox = new System.Windows.Forms.PictureBox();
            this.shortcutLocationGroupBox = new System.Windows.Forms.GroupBox();
            this.shortcutLocationFolderNameLabel = new System.Windows.Forms.Label();
            this.shortcutLocationPathTextBox = new System.Windows.Forms.TextBox();
            this.shortcutLocationPathLabel = new System.Windows.Forms.Label();
            this.shortcutLocationStartMenuCheckBox = new System.Windows.Forms.CheckBox();
            this.shortcutLocationDesktopCheckBox = new System.Windows.Forms.CheckBox();
            this.shortcutPanelErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this._enableShortcuts = new System.Windows.Forms.CheckBox();
            this.shortcutNameGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.shortcutNamePictureBox)).BeginInit();
            this.shortcutLocationGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.shortcutPanelErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // shortcutNameGroupBox
            // 
            this.shortcutNameGroupBox.Controls.Add(this.shortcutNameTextBox);
            this.shortcutNameGroupBox.Controls.Add(this.shortcutNameLabel);
            this.shortcutNameGroupBox.Controls.Add(this.shortcutNamePictureBox);
            resources.ApplyResources(this.shortcutNameGroupBox, "shortcutNameGroupBox");
            this.shortcutNameGroupBox.Name = "shortcutNameGroupBox";
            this.shortcutNameGroupBox.TabStop = false;
            // 
            // shortcutNameTextBox
            // 
            resources.ApplyResources(this.shortcutNameTextBox, "shortcutNameTextBox");
            this.shortcutNameTextBox.Name = "shortcutNameTextBox";
            // 
            // shortcutNameLabel
            // 
            resources.ApplyResources(this.shortcutNameLabel, "shortcutNameLabel");
            this.shortcutNameLabel.Name = "shortcutNameLabel";
            // 
            // shortcutNamePictureBox
            // 
            resources.ApplyResources(this.shortcutNamePictureBox, "shortcutNamePictureBox");
            this.shortcutNamePictureBox.Name = "shortcutNamePictureBox";
            this.shortcutNamePictureBox.TabStop = false;
            // 
            // shortcutLocationGroupBox
            // 
            this.shortcutLocationGroupBox.Controls.Add(this.shortcutLocationFolderNameLabel);
            this.shortcutLocationGroupBox.Controls.Add(this.shortcutLocationPathTextBox);
            this.shortcutLocationGroupBox.Controls.Add(this.shortcutLocationPathLabel);
            this.shortcutLocationGroupBox.Controls.Add(this.shortcutLocationStartMenuCheckBox);
            this.shortcutLocationGroupBox.Controls.Add(this.shortcutLocationDesktopCheckBox);
            resources.ApplyResources(this.shortcutLocationGroupBox, "shortcutLocationGroupBox");
            this.shortcutLocationGroupBox.Name = "shortcutLocationGroupBox";
            this.shortcutLocationGroupBox.TabStop = false;
            // 
            // shortcutLocationFolderNameLabel
            // 
            resources.ApplyResources(this.shortcutLocationFolderNameLabel, "shortcutLocationFolderNameLabel");
            this.shortcutLocationFolderNameLabel.Name = "shortcutLocationFolderNameLabel";
            // 
            // shortcutLocationPathTextBox
            // 
            resources.ApplyResources(this.shortcutLocationPathTextBox, "shortcutLocationPathTextBox");
            this.shortcutLocationPathTextBox.Name = "shortcutLocationPathTextBox";
            // 
            // shortcutLocationPathLabel
            // 
            resources.ApplyResources(this.shortcutLocationPathLabel, "shortcutLocationPathLabel");
            this.shortcutLocationPathLabel.Name = "shortcutLocationPathLabel";
            // 
            // shortcutLocationStartMenuCheckBox
            // 
            resources.ApplyResources(this.shortcutLocationStartMenuCheckBox, "shortcutLocationStartMenuCheckBox");
            this.shortcutLocationStartMenuCheckBox.Name = "shortcutLocationStartMenuCheckBox";
            this.shortcutLocationStartMenuCheckBox.CheckedChanged += new System.EventHandler(this.shortcutLocationStartMenuCheckBox_CheckedChanged);
            // 
            // shortcutLocationDesktopCheckBox
            // 
            resources.ApplyResources(this.shortcutLocationDesktopCheckBox, "shortcutLocationDesktopCheckBox");
            this.shortcutLocationDesktopCheckBox.Name = "shortcutLocationDesktopCheckBox";
            // 
            // shortcutPanelErrorProvider
            // 
            this.shortcutPanelErrorProvider.ContainerControl = this;
            resources.ApplyResources(this.shortcutPanelErrorProvider, "shortcutPanelErrorProvider");
            // 
            // _enableShortcuts
            // 
            resources.ApplyResources(this._enableShortcuts, "_enableShortcuts");
            this._enableShortcuts.Checked = true;
            this._enableShortcuts.CheckState = System.Windows.Forms.CheckState.Checked;
            this._enableShortcuts.Name = "_enableShortcuts";
            this._enableShortcuts.UseVisualStyleBackColor = true;
            this._enableShortcuts.CheckedChanged += new System.EventHandler(this.enableShortcuts_CheckedChanged);
            // 
            // Shortcut
            // 
            this.Controls.Add(this._enableShortcuts);
            this.Controls.Add(this.shortcutLocationGroupBox);
            this.Controls.Add(this.shortcutNameGroupBox);
            this.Name = "Shortcut";
            resources.ApplyResources(this, "$this");
            this.shortcutNameGroupBox.ResumeLayout(false);
            this.shortcutNameGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.shortcutNamePictureBox)).EndInit();
            this.shortcutLocationGroupBox.ResumeLayout(false);
            this.shortcutLocationGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.shortcutPanelErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        /// <summary>
        /// Replaces the texts loaded from designer resources with strings from L10n; OnLoad calls
        /// it before filling in values.
        /// </summary>
        private void LocalizeComponent()
        {
            this.shortcutNameGroupBox.Text = L10n.GetString("Package.Label.ShortcutName.GroupText");
            this.shortcutNameLabel.Text = L10n.GetString("Package.Label.ShortcutName.PromptText");
            this.shortcutLocationGroupBox.Text = L10n.GetString("Package.Label.ShortcutPlacement.GroupText");
            this.shortcutLocationDesktopCheckBox.Text = L10n.GetString("Package.Label.ShortcutPlacement.Desktop");
            this.shortcutLocationStartMenuCheckBox.Text = L10n.GetString("Package.Label.ShortcutPlacement.StartMenu");
            this.shortcutLocationPathLabel.Text = L10n.GetString("Package.Label.ShortcutPlacement.StartMenu.Description");
            this.shortcutLocationFolderNameLabel.Text = L10n.GetString("Package.Label.ShortcutPlacement.StartMenu.PromptText");
        }

        private void UpdateUI()
        {
            // Calls the handler directly with nulls, which is valid because it ignores both
            // arguments. This is needed because setting Checked in OnLoad raises CheckedChanged
            // only when the value actually changes.
            this.shortcutLocationStartMenuCheckBox_CheckedChanged( null, null );
        }

        private void shortcutLocationStartMenuCheckBox_CheckedChanged(object ignoredSender, EventArgs ignoredEventArgs)
        {
            // While the folder box is disabled it keeps its text, but OnOk stores that text only
            // when start menu placement is checked.
            this.shortcutLocationPathTextBox.Enabled = this.shortcutLocationStartMenuCheckBox.Checked;
        }

        /// <summary>
        /// An empty error clears the icon on the control, and any other text shows it. Returns true
        /// only for an empty error; a null error throws at Length.
        /// </summary>
        private bool DoesControlValidate(
            Control control,
            string error,
            ErrorIconAlignment iconAlignment)
        {
            this.shortcutPanelErrorProvider.SetIconAlignment(control, iconAlignment);
            this.shortcutPanelErrorProvider.SetError(control, error);

            return ( 0 == error.Length );
        }

        private bool ValidatePanel()
        {
            // Each check runs even after one fails, except that the folder check is skipped when
            // the path check has already marked the folder box, so every failing control shows its
            // icon at the same time.
            bool valid = true;

            // PanelManager must be a Package; otherwise package is null and the calls below throw.
            Package package = base.PanelManager as Package;

            if (!DoesControlValidate(this.shortcutNameTextBox, package.ValidateShortcutName(), ErrorIconAlignment.MiddleRight))
                valid = false;

            bool pathValid = DoesControlValidate(this.shortcutLocationPathTextBox, package.ValidateShortcutStartMenuPath(), ErrorIconAlignment.MiddleRight);
            if (!pathValid)
                valid = false;

            if (!DoesControlValidate(this.shortcutLocationDesktopCheckBox, package.ValidateShortcutSelection(), ErrorIconAlignment.MiddleLeft))
                valid = false;

            if (pathValid && !DoesControlValidate(this.shortcutLocationPathTextBox, ValidateProgramFolder(), ErrorIconAlignment.MiddleRight))
                valid = false;

            return valid;
        }

        private string ValidateProgramFolder()
        {
            // The folder is checked only for start menu placement; when that box is unchecked, any
            // text passes.
            if (shortcutLocationStartMenuCheckBox.Checked)
            {
                char[] invalidCharacters = new char[] { ':', '/', '*', '?', '\"', '<', '>', '|' };

                if (this.shortcutLocationPathTextBox.Text.Length == 0)
                    return L10n.GetString("Validation.ShortcutFolderMustBeSpecified");

                // Backslash is not in the list, so "Tools\Admin" passes while "Tools/Admin" fails.
                if (-1 != shortcutLocationPathTextBox.Text.IndexOfAny(invalidCharacters))
                    return L10n.GetString("Validation.ShortcutFolderInvalidPath");
            }

            return "";
        }

        /// <summary>
        /// A place for the panel to validate the data before it's saved.
        /// </summary>
        /// <returns>An empty string if data is valid, otherwise return the error.</returns>
        public string ValidateUI()
        {
            // Runs only the folder check, not the package's name, path and selection checks that
            // ValidatePanel adds.
            return ValidateProgramFolder();
        }

        /// <summary>
        /// Called before the tabs OK method is called.
        /// </summary>
        /// <returns>Return false to stop the TabsOk from continuing.</returns>
        public override bool OnOk()
        {
            try
            {
                // Values are written to the package before validation, so the package holds them
                // even when validation then returns false.
                Package package = base.PanelManager as Package;
                package.EnableVirtualAppShortcuts = this._enableShortcuts.Checked;
                package.ShortcutName = this.shortcutNameTextBox.Text;
                package.HasDesktopShortcut = this.shortcutLocationDesktopCheckBox.Checked;
                // Example: start menu checked with an empty folder stores "", and validation then
                // reports the missing folder.
                if (this.shortcutLocationStartMenuCheckBox.Checked && this.shortcutLocationPathTextBox.Text.Length != 0)
                    package.ShortcutStartMenuPath = this.shortcutLocationPathTextBox.Text;
                else
                    package.ShortcutStartMenuPath = "";
                if (package.EnableVirtualAppShortcuts)
                    return ValidatePanel();
                else
                    return true;   // Disabling shortcuts, so ignore the rest.
            }
            catch (Exception ex)
            {
                // Any failure, including a PanelManager that is not a Package, is traced and
                // blocks the OK by returning false.
                System.Diagnostics.Trace.WriteLine("Exception saving package " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Called before the tab is shown.
        /// </summary>
        public override void ShowPanel()
        {
            // Syncs the folder box's enabled state before the base class shows the panel.
            UpdateUI();
            base.ShowPanel();
        }

        /// <summary>
        /// Called after the constructor, when the tab is first loaded.
        /// </summary>
        /// <returns>Return false to stop the TabsOk from continuing.</returns>
        public override bool OnLoad()
        { 
            try
            {
                Package package = base.PanelManager as Package;
                LocalizeComponent();

                // The designer leaves this box checked, so CheckedChanged fires only when the
                // package value is false, and then it disables both groups.
                this._enableShortcuts.Checked = package.EnableVirtualAppShortcuts;
                this.shortcutNameTextBox.Text = package.ShortcutName;
                this.shortcutLocationDesktopCheckBox.Checked = package.HasDesktopShortcut;
                this.shortcutLocationStartMenuCheckBox.Checked = package.HasStartMenuShortcut;
                this.shortcutLocationPathTextBox.Text = package.ShortcutStartMenuPath;
                return true;
            }
            catch (Exception ex)
            {
                // Shows the failure and returns false instead of leaving the page half filled.
                ErrorForm.ShowError(ex, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Gets HelpID.
        /// </summary>
        public override HelpIDs HelpID
        {
            get { return HelpIDs.VirtualAppShortcut; }
        }

        public override string TreeNodeName
        {
            get { return L10n.GetString("PackagePages.Shortcut"); }
        }

        private void enableShortcuts_CheckedChanged(object sender, EventArgs e)
        {
            // Disabling a group box disables its children without changing their own Enabled
            // values, so the folder box's start-menu state returns when the group is enabled
            // again.
            this.shortcutNameGroupBox.Enabled = this._enableShortcuts.Checked;
            this.shortcutLocationGroupBox.Enabled = this._enableShortcuts.Checked;
        }
    }
}
