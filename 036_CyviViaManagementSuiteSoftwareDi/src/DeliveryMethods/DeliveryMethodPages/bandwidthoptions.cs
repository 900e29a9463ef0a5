/*
 * Shows and edits one page of delivery settings held by the panel's DeliveryMethodManager: a
 * bandwidth requirement and a SAD percentage. OnLoad localizes the texts, maps
 * manager.BandwidthOption onto one checkbox and two radio buttons, then calls InitSADOptions. OnOk
 * reverses that mapping and calls EnableSAD or DisableSAD. The two CheckedChanged handlers keep
 * dependent controls enabled only while their checkbox is ticked, and the load code calls them
 * directly so the enabled state matches the loaded values. Failures are reported by returning
 * false, not by throwing.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages
{
	using System;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Diagnostics;

    using CyviVia.ManagementSuite.PanelObjectInterface;
    using CyviVia.ManagementSuite.SoftwareDistribution.Business;

    using CyviVia.ManagementSuite.WinConsole.Help;

    /// <summary>
    /// Layout and first texts come from the resource file read in InitializeComponent; visible
    /// texts are replaced at load by LocalizeComponent.
    /// </summary>
    [System.ComponentModel.DesignerCategory("UserControl")]
    public class BandwidthOptions : CyviVia.ManagementSuite.PanelObjectInterface.PanelObject
    {
        private System.Windows.Forms.Label helpLabel;
        private System.Windows.Forms.Label bandwidthOptionsLabel;
        /// <summary>
        /// While unchecked, both radio buttons are disabled, and OnOk saves BANDWIDTH_NONE
        /// whichever one is selected.
        /// </summary>
        private System.Windows.Forms.CheckBox nonRasConnectionCheckBox;
        /// <summary>
        /// Both radio buttons sit directly on this control, so checking one unchecks the other.
        /// OnOk reads only this one; anything else counts as high speed.
        /// </summary>
        private System.Windows.Forms.RadioButton anyNonRASRadioButton;
        private System.Windows.Forms.GroupBox warningGroupBox;
        private System.Windows.Forms.PictureBox warningPictureBox;
        private System.Windows.Forms.RadioButton highSpeedOnlyRadioButton;
        private System.Windows.Forms.Label warningLabel;
        /// <summary>
        /// Enables or disables the up-down and its label, and chooses between EnableSAD and
        /// DisableSAD in OnOk.
        /// </summary>
        private System.Windows.Forms.CheckBox _sadPercentageCheckBox;
        /// <summary>
        /// Whole-number percentage with a designer minimum of 1 and the default maximum of 100;
        /// assigning a value outside that range throws.
        /// </summary>
        private System.Windows.Forms.NumericUpDown _sadPercentageUpDown;
        private System.Windows.Forms.Label _sadPercentageLabel;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public BandwidthOptions()
        {
            //
            // Required for Windows Form Designer support
            //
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
        private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BandwidthOptions));
			this.helpLabel = new System.Windows.Forms.Label();
			this.bandwidthOptionsLabel = new System.Windows.Forms.Label();
			this.nonRasConnectionCheckBox = new System.Windows.Forms.CheckBox();
			this.anyNonRASRadioButton = new System.Windows.Forms.RadioButton();
			this.highSpeedOnlyRadioButton = new System.Windows.Forms.RadioButton();
			this.warningGroupBox = new System.Windows.Forms.GroupBox();
			this.warningLabel = new System.Windows.Forms.Label();
			this.warningPictureBox = new System.Windows.Forms.PictureBox();
			this._sadPercentageCheckBox = new System.Windows.Forms.CheckBox();
			this._sadPercentageUpDown = new System.Windows.Forms.NumericUpDown();
			this._sadPercentageLabel = new System.Windows.Forms.Label();
			this.warningGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._sadPercentageUpDown)).BeginInit();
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
			// bandwidthOptionsLabel
			// 
			this.bandwidthOptionsLabel.AccessibleDescription = resources.GetString("bandwidthOptionsLabel.AccessibleDescription");
			this.bandwidthOptionsLabel.AccessibleName = resources.GetString("bandwidthOptionsLabel.AccessibleName");
			this.bandwidthOptionsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("bandwidthOptionsLabel.Anchor")));
			this.bandwidthOptionsLabel.AutoSize = ((bool)(resources.GetObject("bandwidthOptionsLabel.AutoSize")));
			this.bandwidthOptionsLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("bandwidthOptionsLabel.Dock")));
			this.bandwidthOptionsLabel.Enabled = ((bool)(resources.GetObject("bandwidthOptionsLabel.Enabled")));
			this.bandwidthOptionsLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bandwidthOptionsLabel.Font = ((System.Drawing.Font)(resources.GetObject("bandwidthOptionsLabel.Font")));
			this.bandwidthOptionsLabel.Image = ((System.Drawing.Image)(resources.GetObject("bandwidthOptionsLabel.Image")));
			this.bandwidthOptionsLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("bandwidthOptionsLabel.ImageAlign")));
			this.bandwidthOptionsLabel.ImageIndex = ((int)(resources.GetObject("bandwidthOptionsLabel.ImageIndex")));
			this.bandwidthOptionsLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("bandwidthOptionsLabel.ImeMode")));
			this.bandwidthOptionsLabel.Location = ((System.Drawing.Point)(resources.GetObject("bandwidthOptionsLabel.Location")));
			this.bandwidthOptionsLabel.Name = "bandwidthOptionsLabel";
			this.bandwidthOptionsLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("bandwidthOptionsLabel.RightToLeft")));
			this.bandwidthOptionsLabel.Size = ((System.Drawing.Size)(resources.GetObject("bandwidthOptionsLabel.Size")));
			this.bandwidthOptionsLabel.TabIndex = ((int)(resources.GetObject("bandwidthOptionsLabel.TabIndex")));
			this.bandwidthOptionsLabel.Text = resources.GetString("bandwidthOptionsLabel.Text");
			this.bandwidthOptionsLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("bandwidthOptionsLabel.TextAlign")));
			this.bandwidthOptionsLabel.Visible = ((bool)(resources.GetObject("bandwidthOptionsLabel.Visible")));
			// 
			// nonRasConnectionCheckBox
			// 
			this.nonRasConnectionCheckBox.AccessibleDescription = resources.GetString("nonRasConnectionCheckBox.AccessibleDescription");
			this.nonRasConnectionCheckBox.AccessibleName = resources.GetString("nonRasConnectionCheckBox.AccessibleName");
			this.nonRasConnectionCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("nonRasConnectionCheckBox.Anchor")));
			this.nonRasConnectionCheckBox.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("nonRasConnectionCheckBox.Appearance")));
			this.nonRasConnectionCheckBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("nonRasConnectionCheckBox.BackgroundImage")));
			this.nonRasConnectionCheckBox.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("nonRasConnectionCheckBox.CheckAlign")));
			this.nonRasConnectionCheckBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("nonRasConnectionCheckBox.Dock")));
			this.nonRasConnectionCheckBox.Enabled = ((bool)(resources.GetObject("nonRasConnectionCheckBox.Enabled")));
			this.nonRasConnectionCheckBox.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("nonRasConnectionCheckBox.FlatStyle")));
			this.nonRasConnectionCheckBox.Font = ((System.Drawing.Font)(resources.GetObject("nonRasConnectionCheckBox.Font")));
			this.nonRasConnectionCheckBox.Image = ((System.Drawing.Image)(resources.GetObject("nonRasConnectionCheckBox.Image")));
			this.nonRasConnectionCheckBox.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("nonRasConnectionCheckBox.ImageAlign")));
			this.nonRasConnectionCheckBox.ImageIndex = ((int)(resources.GetObject("nonRasConnectionCheckBox.ImageIndex")));
			this.nonRasConnectionCheckBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("nonRasConnectionCheckBox.ImeMode")));
			this.nonRasConnectionCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("nonRasConnectionCheckBox.Location")));
			this.nonRasConnectionCheckBox.Name = "nonRasConnectionCheckBox";
			this.nonRasConnectionCheckBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("nonRasConnectionCheckBox.RightToLeft")));
			this.nonRasConnectionCheckBox.Size = ((System.Drawing.Size)(resources.GetObject("nonRasConnectionCheckBox.Size")));
			this.nonRasConnectionCheckBox.TabIndex = ((int)(resources.GetObject("nonRasConnectionCheckBox.TabIndex")));
			this.nonRasConnectionCheckBox.Text = resources.GetString("nonRasConnectionCheckBox.Text");
			this.nonRasConnectionCheckBox.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("nonRasConnectionCheckBox.TextAlign")));
			this.nonRasConnectionCheckBox.Visible = ((bool)(resources.GetObject("nonRasConnectionCheckBox.Visible")));
			this.nonRasConnectionCheckBox.CheckedChanged += new System.EventHandler(this.nonRasConnectionCheckBox_CheckedChanged);
			// 
			// anyNonRASRadioButton
			// 
			this.anyNonRASRadioButton.AccessibleDescription = resources.GetString("anyNonRASRadioButton.AccessibleDescription");
			this.anyNonRASRadioButton.AccessibleName = resources.GetString("anyNonRASRadioButton.AccessibleName");
			this.anyNonRASRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("anyNonRASRadioButton.Anchor")));
			this.anyNonRASRadioButton.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("anyNonRASRadioButton.Appearance")));
			this.anyNonRASRadioButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("anyNonRASRadioButton.BackgroundImage")));
			this.anyNonRASRadioButton.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("anyNonRASRadioButton.CheckAlign")));
			this.anyNonRASRadioButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("anyNonRASRadioButton.Dock")));
			this.anyNonRASRadioButton.Enabled = ((bool)(resources.GetObject("anyNonRASRadioButton.Enabled")));
			this.anyNonRASRadioButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("anyNonRASRadioButton.FlatStyle")));
			this.anyNonRASRadioButton.Font = ((System.Drawing.Font)(resources.GetObject("anyNonRASRadioButton.Font")));
			this.anyNonRASRadioButton.Image = ((System.Drawing.Image)(resources.GetObject("anyNonRASRadioButton.Image")));
			this.anyNonRASRadioButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("anyNonRASRadioButton.ImageAlign")));
			this.anyNonRASRadioButton.ImageIndex = ((int)(resources.GetObject("anyNonRASRadioButton.ImageIndex")));
			this.anyNonRASRadioButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("anyNonRASRadioButton.ImeMode")));
			this.anyNonRASRadioButton.Location = ((System.Drawing.Point)(resources.GetObject("anyNonRASRadioButton.Location")));
			this.anyNonRASRadioButton.Name = "anyNonRASRadioButton";
			this.anyNonRASRadioButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("anyNonRASRadioButton.RightToLeft")));
			this.anyNonRASRadioButton.Size = ((System.Drawing.Size)(resources.GetObject("anyNonRASRadioButton.Size")));
			this.anyNonRASRadioButton.TabIndex = ((int)(resources.GetObject("anyNonRASRadioButton.TabIndex")));
			this.anyNonRASRadioButton.Text = resources.GetString("anyNonRASRadioButton.Text");
			this.anyNonRASRadioButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("anyNonRASRadioButton.TextAlign")));
			this.anyNonRASRadioButton.Visible = ((bool)(resources.GetObject("anyNonRASRadioButton.Visible")));
			// 
			// highSpeedOnlyRadioButton
			// 
			this.highSpeedOnlyRadioButton.AccessibleDescription = resources.GetString("highSpeedOnlyRadioButton.AccessibleDescription");
			this.highSpeedOnlyRadioButton.AccessibleName = resources.GetString("highSpeedOnlyRadioButton.AccessibleName");
			this.highSpeedOnlyRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("highSpeedOnlyRadioButton.Anchor")));
			this.highSpeedOnlyRadioButton.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("highSpeedOnlyRadioButton.Appearance")));
			this.highSpeedOnlyRadioButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("highSpeedOnlyRadioButton.BackgroundImage")));
			this.highSpeedOnlyRadioButton.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("highSpeedOnlyRadioButton.CheckAlign")));
			this.highSpeedOnlyRadioButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("highSpeedOnlyRadioButton.Dock")));
			this.highSpeedOnlyRadioButton.Enabled = ((bool)(resources.GetObject("highSpeedOnlyRadioButton.Enabled")));
			this.highSpeedOnlyRadioButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("highSpeedOnlyRadioButton.FlatStyle")));
			this.highSpeedOnlyRadioButton.Font = ((System.Drawing.Font)(resources.GetObject("highSpeedOnlyRadioButton.Font")));
			this.highSpeedOnlyRadioButton.Image = ((System.Drawing.Image)(resources.GetObject("highSpeedOnlyRadioButton.Image")));
			this.highSpeedOnlyRadioButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("highSpeedOnlyRadioButton.ImageAlign")));
			this.highSpeedOnlyRadioButton.ImageIndex = ((int)(resources.GetObject("highSpeedOnlyRadioButton.ImageIndex")));
			this.highSpeedOnlyRadioButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("highSpeedOnlyRadioButton.ImeMode")));
			this.highSpeedOnlyRadioButton.Location = ((System.Drawing.Point)(resources.GetObject("highSpeedOnlyRadioButton.Location")));
			this.highSpeedOnlyRadioButton.Name = "highSpeedOnlyRadioButton";
			this.highSpeedOnlyRadioButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("highSpeedOnlyRadioButton.RightToLeft")));
			this.highSpeedOnlyRadioButton.Size = ((System.Drawing.Size)(resources.GetObject("highSpeedOnlyRadioButton.Size")));
			this.highSpeedOnlyRadioButton.TabIndex = ((int)(resources.GetObject("highSpeedOnlyRadioButton.TabIndex")));
			this.highSpeedOnlyRadioButton.Text = resources.GetString("highSpeedOnlyRadioButton.Text");
			this.highSpeedOnlyRadioButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("highSpeedOnlyRadioButton.TextAlign")));
			this.highSpeedOnlyRadioButton.Visible = ((bool)(resources.GetObject("highSpeedOnlyRadioButton.Visible")));
			// 
			// warningGroupBox
			// 
			this.warningGroupBox.AccessibleDescription = resources.GetString("warningGroupBox.AccessibleDescription");
			this.warningGroupBox.AccessibleName = resources.GetString("warningGroupBox.AccessibleName");
			this.warningGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("warningGroupBox.Anchor")));
			this.warningGroupBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("warningGroupBox.BackgroundImage")));
			this.warningGroupBox.Controls.Add(this.warningLabel);
			this.warningGroupBox.Controls.Add(this.warningPictureBox);
			this.warningGroupBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("warningGroupBox.Dock")));
			this.warningGroupBox.Enabled = ((bool)(resources.GetObject("warningGroupBox.Enabled")));
			this.warningGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.warningGroupBox.Font = ((System.Drawing.Font)(resources.GetObject("warningGroupBox.Font")));
			this.warningGroupBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("warningGroupBox.ImeMode")));
			this.warningGroupBox.Location = ((System.Drawing.Point)(resources.GetObject("warningGroupBox.Location")));
			this.warningGroupBox.Name = "warningGroupBox";
			this.warningGroupBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("warningGroupBox.RightToLeft")));
			this.warningGroupBox.Size = ((System.Drawing.Size)(resources.GetObject("warningGroupBox.Size")));
			this.warningGroupBox.TabIndex = ((int)(resources.GetObject("warningGroupBox.TabIndex")));
			this.warningGroupBox.TabStop = false;
			this.warningGroupBox.Text = resources.GetString("warningGroupBox.Text");
			this.warningGroupBox.Visible = ((bool)(resources.GetObject("warningGroupBox.Visible")));
			// 
			// warningLabel
			// 
			this.warningLabel.AccessibleDescription = resources.GetString("warningLabel.AccessibleDescription");
			this.warningLabel.AccessibleName = resources.GetString("warningLabel.AccessibleName");
			this.warningLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("warningLabel.Anchor")));
			this.warningLabel.AutoSize = ((bool)(resources.GetObject("warningLabel.AutoSize")));
			this.warningLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("warningLabel.Dock")));
			this.warningLabel.Enabled = ((bool)(resources.GetObject("warningLabel.Enabled")));
			this.warningLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.warningLabel.Font = ((System.Drawing.Font)(resources.GetObject("warningLabel.Font")));
			this.warningLabel.Image = ((System.Drawing.Image)(resources.GetObject("warningLabel.Image")));
			this.warningLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("warningLabel.ImageAlign")));
			this.warningLabel.ImageIndex = ((int)(resources.GetObject("warningLabel.ImageIndex")));
			this.warningLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("warningLabel.ImeMode")));
			this.warningLabel.Location = ((System.Drawing.Point)(resources.GetObject("warningLabel.Location")));
			this.warningLabel.Name = "warningLabel";
			this.warningLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("warningLabel.RightToLeft")));
			this.warningLabel.Size = ((System.Drawing.Size)(resources.GetObject("warningLabel.Size")));
			this.warningLabel.TabIndex = ((int)(resources.GetObject("warningLabel.TabIndex")));
			this.warningLabel.Text = resources.GetString("warningLabel.Text");
			this.warningLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("warningLabel.TextAlign")));
			this.warningLabel.Visible = ((bool)(resources.GetObject("warningLabel.Visible")));
			// 
			// warningPictureBox
			// 
			this.warningPictureBox.AccessibleDescription = resources.GetString("warningPictureBox.AccessibleDescription");
			this.warningPictureBox.AccessibleName = resources.GetString("warningPictureBox.AccessibleName");
			this.warningPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("warningPictureBox.Anchor")));
			this.warningPictureBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("warningPictureBox.BackgroundImage")));
			this.warningPictureBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("warningPictureBox.Dock")));
			this.warningPictureBox.Enabled = ((bool)(resources.GetObject("warningPictureBox.Enabled")));
			this.warningPictureBox.Font = ((System.Drawing.Font)(resources.GetObject("warningPictureBox.Font")));
			this.warningPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("warningPictureBox.Image")));
			this.warningPictureBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("warningPictureBox.ImeMode")));
			this.warningPictureBox.Location = ((System.Drawing.Point)(resources.GetObject("warningPictureBox.Location")));
			this.warningPictureBox.Name = "warningPictureBox";
			this.warningPictureBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("warningPictureBox.RightToLeft")));
			this.warningPictureBox.Size = ((System.Drawing.Size)(resources.GetObject("warningPictureBox.Size")));
			this.warningPictureBox.SizeMode = ((System.Windows.Forms.PictureBoxSizeMode)(resources.GetObject("warningPictureBox.SizeMode")));
			this.warningPictureBox.TabIndex = ((int)(resources.GetObject("warningPictureBox.TabIndex")));
			this.warningPictureBox.TabStop = false;
			this.warningPictureBox.Text = resources.GetString("warningPictureBox.Text");
			this.warningPictureBox.Visible = ((bool)(resources.GetObject("warningPictureBox.Visible")));
			// 
			// _sadPercentageCheckBox
			// 
			this._sadPercentageCheckBox.AccessibleDescription = resources.GetString("_sadPercentageCheckBox.AccessibleDescription");
			this._sadPercentageCheckBox.AccessibleName = resources.GetString("_sadPercentageCheckBox.AccessibleName");
			this._sadPercentageCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_sadPercentageCheckBox.Anchor")));
			this._sadPercentageCheckBox.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("_sadPercentageCheckBox.Appearance")));
			this._sadPercentageCheckBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_sadPercentageCheckBox.BackgroundImage")));
			this._sadPercentageCheckBox.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_sadPercentageCheckBox.CheckAlign")));
			this._sadPercentageCheckBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_sadPercentageCheckBox.Dock")));
			this._sadPercentageCheckBox.Enabled = ((bool)(resources.GetObject("_sadPercentageCheckBox.Enabled")));
			this._sadPercentageCheckBox.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("_sadPercentageCheckBox.FlatStyle")));
			this._sadPercentageCheckBox.Font = ((System.Drawing.Font)(resources.GetObject("_sadPercentageCheckBox.Font")));
			this._sadPercentageCheckBox.Image = ((System.Drawing.Image)(resources.GetObject("_sadPercentageCheckBox.Image")));
			this._sadPercentageCheckBox.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_sadPercentageCheckBox.ImageAlign")));
			this._sadPercentageCheckBox.ImageIndex = ((int)(resources.GetObject("_sadPercentageCheckBox.ImageIndex")));
			this._sadPercentageCheckBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_sadPercentageCheckBox.ImeMode")));
			this._sadPercentageCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("_sadPercentageCheckBox.Location")));
			this._sadPercentageCheckBox.Name = "_sadPercentageCheckBox";
			this._sadPercentageCheckBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_sadPercentageCheckBox.RightToLeft")));
			this._sadPercentageCheckBox.Size = ((System.Drawing.Size)(resources.GetObject("_sadPercentageCheckBox.Size")));
			this._sadPercentageCheckBox.TabIndex = ((int)(resources.GetObject("_sadPercentageCheckBox.TabIndex")));
			this._sadPercentageCheckBox.Text = resources.GetString("_sadPercentageCheckBox.Text");
			this._sadPercentageCheckBox.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_sadPercentageCheckBox.TextAlign")));
			this._sadPercentageCheckBox.Visible = ((bool)(resources.GetObject("_sadPercentageCheckBox.Visible")));
			this._sadPercentageCheckBox.CheckedChanged += new System.EventHandler(this._sadPercentageCheckBox_CheckedChanged);
			// 
			// _sadPercentageUpDown
			// 
			this._sadPercentageUpDown.AccessibleDescription = resources.GetString("_sadPercentageUpDown.AccessibleDescription");
			this._sadPercentageUpDown.AccessibleName = resources.GetString("_sadPercentageUpDown.AccessibleName");
			this._sadPercentageUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_sadPercentageUpDown.Anchor")));
			this._sadPercentageUpDown.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_sadPercentageUpDown.Dock")));
			this._sadPercentageUpDown.Enabled = ((bool)(resources.GetObject("_sadPercentageUpDown.Enabled")));
			this._sadPercentageUpDown.Font = ((System.Drawing.Font)(resources.GetObject("_sadPercentageUpDown.Font")));
			this._sadPercentageUpDown.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_sadPercentageUpDown.ImeMode")));
			this._sadPercentageUpDown.Location = ((System.Drawing.Point)(resources.GetObject("_sadPercentageUpDown.Location")));
			this._sadPercentageUpDown.Minimum = new System.Decimal(new int[] {
																				 1,
																				 0,
																				 0,
																				 0});
			this._sadPercentageUpDown.Name = "_sadPercentageUpDown";
			this._sadPercentageUpDown.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_sadPercentageUpDown.RightToLeft")));
			this._sadPercentageUpDown.Size = ((System.Drawing.Size)(resources.GetObject("_sadPercentageUpDown.Size")));
			this._sadPercentageUpDown.TabIndex = ((int)(resources.GetObject("_sadPercentageUpDown.TabIndex")));
			this._sadPercentageUpDown.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("_sadPercentageUpDown.TextAlign")));
			this._sadPercentageUpDown.ThousandsSeparator = ((bool)(resources.GetObject("_sadPercentageUpDown.ThousandsSeparator")));
			this._sadPercentageUpDown.UpDownAlign = ((System.Windows.Forms.LeftRightAlignment)(resources.GetObject("_sadPercentageUpDown.UpDownAlign")));
			this._sadPercentageUpDown.Value = new System.Decimal(new int[] {
																			   1,
																			   0,
																			   0,
																			   0});
			this._sadPercentageUpDown.Visible = ((bool)(resources.GetObject("_sadPercentageUpDown.Visible")));
			// 
			// _sadPercentageLabel
			// 
			this._sadPercentageLabel.AccessibleDescription = resources.GetString("_sadPercentageLabel.AccessibleDescription");
			this._sadPercentageLabel.AccessibleName = resources.GetString("_sadPercentageLabel.AccessibleName");
			this._sadPercentageLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_sadPercentageLabel.Anchor")));
			this._sadPercentageLabel.AutoSize = ((bool)(resources.GetObject("_sadPercentageLabel.AutoSize")));
			this._sadPercentageLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_sadPercentageLabel.Dock")));
			this._sadPercentageLabel.Enabled = ((bool)(resources.GetObject("_sadPercentageLabel.Enabled")));
			this._sadPercentageLabel.Font = ((System.Drawing.Font)(resources.GetObject("_sadPercentageLabel.Font")));
			this._sadPercentageLabel.Image = ((System.Drawing.Image)(resources.GetObject("_sadPercentageLabel.Image")));
			this._sadPercentageLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_sadPercentageLabel.ImageAlign")));
			this._sadPercentageLabel.ImageIndex = ((int)(resources.GetObject("_sadPercentageLabel.ImageIndex")));
			this._sadPercentageLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_sadPercentageLabel.ImeMode")));
			this._sadPercentageLabel.Location = ((System.Drawing.Point)(resources.GetObject("_sadPercentageLabel.Location")));
			this._sadPercentageLabel.Name = "_sadPercentageLabel";
			this._sadPercentageLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_sadPercentageLabel.RightToLeft")));
			this._sadPercentageLabel.Size = ((System.Drawing.Size)(resources.GetObject("_sadPercentageLabel.Size")));
			this._sadPercentageLabel.TabIndex = ((int)(resources.GetObject("_sadPercentageLabel.TabIndex")));
			this._sadPercentageLabel.Text = resources.GetString("_sadPercentageLabel.Text");
			this._sadPercentageLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_sadPercentageLabel.TextAlign")));
			this._sadPercentageLabel.Visible = ((bool)(resources.GetObject("_sadPercentageLabel.Visible")));
			// 
			// BandwidthOptions
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this._sadPercentageLabel);
			this.Controls.Add(this._sadPercentageUpDown);
			this.Controls.Add(this._sadPercentageCheckBox);
			this.Controls.Add(this.warningGroupBox);
			this.Controls.Add(this.highSpeedOnlyRadioButton);
			this.Controls.Add(this.anyNonRASRadioButton);
			this.Controls.Add(this.nonRasConnectionCheckBox);
			this.Controls.Add(this.bandwidthOptionsLabel);
			this.Controls.Add(this.helpLabel);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "BandwidthOptions";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.warningGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._sadPercentageUpDown)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Overwrites the resource texts with L10n strings. OnLoad calls it before setting any
        /// values, so each load reads the strings again.
        /// </summary>
        protected void LocalizeComponent()
        {
            // global L10n.GetString() string references
            this.bandwidthOptionsLabel.Text = L10n.GetString("Label.Bandwidth");
            this.nonRasConnectionCheckBox.Text = L10n.GetString("Label.RequireNonRASConnection");
            this.anyNonRASRadioButton.Text = L10n.GetString("ListItem.AllowNonRASConnection");
            this.highSpeedOnlyRadioButton.Text = L10n.GetString("ListItem.RequireHighSpeed");
            this.warningLabel.Text = L10n.GetString("Label.BandwidthWarning");
            this.helpLabel.Text = L10n.GetString("HelpLabel.BandwidthOptions");

            // SAD Options
            this._sadPercentageCheckBox.Text = L10n.GetString("Label.UseSAD");
            this._sadPercentageLabel.Text = L10n.GetString("Label.SADBandwidthPercentageToUse");
        }

        //Function called when OK/Apply button is clicked
        public override bool OnOk()
        {
            try
            {
                DeliveryMethodManager dm = this.PanelManager as DeliveryMethodManager;
                // Mapping: unchecked gives NONE; checked with the first radio gives ANY; checked
                // with the second gives HIGH. OnLoad applies the inverse.
                if (this.nonRasConnectionCheckBox.Checked)
                {
                    if(this.anyNonRASRadioButton.Checked)
                    {
                        dm.BandwidthOption = BANDWIDTH.BANDWIDTH_ANY;
                    }
                    else
                    {
                        dm.BandwidthOption = BANDWIDTH.BANDWIDTH_HIGH;
                    }
                }
                else
                {
                    dm.BandwidthOption = BANDWIDTH.BANDWIDTH_NONE;
                }

                // SAD Options
                if(this._sadPercentageCheckBox.Checked)
                {
                    // The up-down holds whole values, so 75m converts to 75.
                    dm.EnableSAD(System.Convert.ToInt32(this._sadPercentageUpDown.Value));
                }
                else
                {
                    dm.DisableSAD();
                }

                return true;
            }
            catch(CyviVia.ManagementSuite.SoftwareDistribution.Business.WarningException we)
            {
                // A WarningException is shown with its own message under the delivery methods
                // title. If EnableSAD or DisableSAD raised it, BandwidthOption has already been
                // assigned.
                MessageBox.Show(we.Message, L10n.GetString("Tab.DeliveryMethods"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            catch(Exception e)
            {
                // Any other exception goes only to trace output; the user sees nothing, and the
                // method returns false.
                Trace.WriteLine("Exception storing " + ToString() + " options " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Copies the manager's SAD state into the controls. It runs after the bandwidth controls
        /// are set, inside OnLoad's try block.
        /// </summary>
        protected void InitSADOptions()
        {
            DeliveryMethodManager dm = this.PanelManager as DeliveryMethodManager;
            if(dm.SADEnabled)
            {
                this._sadPercentageCheckBox.Checked = true;
                this._sadPercentageLabel.Enabled = true;
                this._sadPercentageUpDown.Enabled = true;
                // SADPercentage must lie between 1 and 100, or this assignment throws and OnLoad
                // returns false.
                this._sadPercentageUpDown.Value = dm.SADPercentage;
            }
            else
            {
                this._sadPercentageCheckBox.Checked = false;
                this._sadPercentageLabel.Enabled = false;
                // A disabled page starts at 50, so ticking the checkbox later shows 50 rather than
                // a stale value.
                this._sadPercentageUpDown.Value = 50;
                this._sadPercentageUpDown.Enabled = false;
            }

            // Make sure this is initialized
            this._sadPercentageCheckBox_CheckedChanged(null,null);
        }

        //Function called when program is loaded.
        public override bool OnLoad()
        {
            try
            {
                LocalizeComponent();

                DeliveryMethodManager manager = this.PanelManager as DeliveryMethodManager;
                // The default branch covers BANDWIDTH_NONE and any other value. It preselects the
                // first radio, so ticking the checkbox later offers ANY first.
                switch (manager.BandwidthOption)
                {
                    case BANDWIDTH.BANDWIDTH_HIGH :
                        this.anyNonRASRadioButton.Checked = false;
                        this.highSpeedOnlyRadioButton.Checked = true;
                        this.nonRasConnectionCheckBox.Checked = true;
                        break;

                    case BANDWIDTH.BANDWIDTH_ANY :
                        this.anyNonRASRadioButton.Checked = true;
                        this.highSpeedOnlyRadioButton.Checked = false;
                        this.nonRasConnectionCheckBox.Checked = true;
                        break;

                    default :
                        this.anyNonRASRadioButton.Checked = true;
                        this.highSpeedOnlyRadioButton.Checked = false;
                        this.nonRasConnectionCheckBox.Checked = false;
                        break;
                }

                // Setting Checked to the value it already has raises no CheckedChanged, so this
                // direct call makes the radio enabled state match in every case.
                this.nonRasConnectionCheckBox_CheckedChanged(null, null);
                this.InitSADOptions();
                return true;
            }
            catch(Exception e)
            {
                Trace.WriteLine("Exception loading " + ToString() + " options " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Sets the help ID number for the help button
        /// </summary>
        public override CyviVia.ManagementSuite.WinConsole.Help.HelpIDs HelpID{
            // Fixed help topic for this page.
            get{return HelpIDs.DMBandwidth;}
        }

        /// <summary>
        /// Gets the string that is displayed on the tree node. 
        /// </summary>
        public override string TreeNodeName{
            // Read through L10n on every call, so the tree text follows the current localization.
            get{ return L10n.GetString("DeliveryPages.Bandwidth"); }
        }

        /// <summary>
        /// The load code calls this with null arguments, so it must not use sender or e.
        /// </summary>
        private void nonRasConnectionCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            this.anyNonRASRadioButton.Enabled = this.nonRasConnectionCheckBox.Checked;
            this.highSpeedOnlyRadioButton.Enabled = this.nonRasConnectionCheckBox.Checked;
        }

        /// <summary>
        /// Also called with null arguments from InitSADOptions; it reads only the checkbox state.
        /// </summary>
        private void _sadPercentageCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            this._sadPercentageUpDown.Enabled = this._sadPercentageCheckBox.Checked;
            this._sadPercentageLabel.Enabled = this._sadPercentageCheckBox.Checked;
        }
    }
}
