/*
 * Maps the multicast settings held by a DeliveryMethodManager onto this page's controls and back:
 * three radio buttons for the domain discovery option, a wake-on-LAN checkbox and a numeric wait
 * time. OnLoad localizes the text, caches the manager in _manager, sets the controls and returns
 * false if anything throws. ShowPanel then uses that cached manager to enable or disable the whole
 * page by MulticastEnabled. OnOk writes the values back only while multicast is enabled. OnLoad
 * must run before ShowPanel, or the page stays disabled.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages
{
	using System;
	using System.Diagnostics;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Represents the option page of the Config that we display the Multicast domain settings.
	/// </summary>
    [System.ComponentModel.DesignerCategory("UserControl")]
	public class MulticastDomains : CyviVia.ManagementSuite.PanelObjectInterface.PanelObject
	{
		private System.Windows.Forms.Label helpLabel;
		private System.Windows.Forms.GroupBox domainDiscoveryGroupBox;
		private System.Windows.Forms.RadioButton doDiscoveryRadioButton;
		private System.Windows.Forms.RadioButton saveDiscoveryRadioButton;
		private System.Windows.Forms.Label saveDiscoveryTipLabel;
		private System.Windows.Forms.RadioButton useSavedDiscoveryRadioButton;
		private System.Windows.Forms.GroupBox wakeOnLANGroupBox;
		private System.Windows.Forms.CheckBox wakeOnLANCheckBox;
		private System.Windows.Forms.Label wolWaitTimeLabel;
		private System.Windows.Forms.NumericUpDown wolWaitTimeNumericUpDown;
		/// <summary>
		/// Set in OnLoad and read by ShowPanel. It stays null until OnLoad succeeds, and ShowPanel
		/// treats null the same as multicast being disabled.
		/// </summary>
		private DeliveryMethodManager _manager;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

        /// <summary>
        /// Instantiates and initializes a MulticastDomains
        /// </summary>
		public MulticastDomains()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();


		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
        /// <summary>
        /// This method is required for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MulticastDomains));
            this.helpLabel = new System.Windows.Forms.Label();
            this.domainDiscoveryGroupBox = new System.Windows.Forms.GroupBox();
            this.useSavedDiscoveryRadioButton = new System.Windows.Forms.RadioButton();
            this.saveDiscoveryTipLabel = new System.Windows.Forms.Label();
            this.saveDiscoveryRadioButton = new System.Windows.Forms.RadioButton();
            this.doDiscoveryRadioButton = new System.Windows.Forms.RadioButton();
            this.wakeOnLANGroupBox = new System.Windows.Forms.GroupBox();
            this.wolWaitTimeNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.wolWaitTimeLabel = new System.Windows.Forms.Label();
            this.wakeOnLANCheckBox = new System.Windows.Forms.CheckBox();
            this.domainDiscoveryGroupBox.SuspendLayout();
            this.wakeOnLANGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.wolWaitTimeNumericUpDown)).BeginInit();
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
            // domainDiscoveryGroupBox
            // 
            this.domainDiscoveryGroupBox.AccessibleDescription = resources.GetString("domainDiscoveryGroupBox.AccessibleDescription");
            this.domainDiscoveryGroupBox.AccessibleName = resources.GetString("domainDiscoveryGroupBox.AccessibleName");
            this.domainDiscoveryGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("domainDiscoveryGroupBox.Anchor")));
            this.domainDiscoveryGroupBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("domainDiscoveryGroupBox.BackgroundImage")));
            this.domainDiscoveryGroupBox.Controls.Add(this.useSavedDiscoveryRadioButton);
            this.domainDiscoveryGroupBox.Controls.Add(this.saveDiscoveryTipLabel);
            this.domainDiscoveryGroupBox.Controls.Add(this.saveDiscoveryRadioButton);
            this.domainDiscoveryGroupBox.Controls.Add(this.doDiscoveryRadioButton);
            this.domainDiscoveryGroupBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("domainDiscoveryGroupBox.Dock")));
            this.domainDiscoveryGroupBox.Enabled = ((bool)(resources.GetObject("domainDiscoveryGroupBox.Enabled")));
            this.domainDiscoveryGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.domainDiscoveryGroupBox.Font = ((System.Drawing.Font)(resources.GetObject("domainDiscoveryGroupBox.Font")));
            this.domainDiscoveryGroupBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("domainDiscoveryGroupBox.ImeMode")));
            this.domainDiscoveryGroupBox.Location = ((System.Drawing.Point)(resources.GetObject("domainDiscoveryGroupBox.Location")));
            this.domainDiscoveryGroupBox.Name = "domainDiscoveryGroupBox";
            this.domainDiscoveryGroupBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("domainDiscoveryGroupBox.RightToLeft")));
            this.domainDiscoveryGroupBox.Size = ((System.Drawing.Size)(resources.GetObject("domainDiscoveryGroupBox.Size")));
            this.domainDiscoveryGroupBox.TabIndex = ((int)(resources.GetObject("domainDiscoveryGroupBox.TabIndex")));
            this.domainDiscoveryGroupBox.TabStop = false;
            this.domainDiscoveryGroupBox.Text = resources.GetString("domainDiscoveryGroupBox.Text");
            this.domainDiscoveryGroupBox.Visible = ((bool)(resources.GetObject("domainDiscoveryGroupBox.Visible")));
            // 
            // useSavedDiscoveryRadioButton
            // 
            this.useSavedDiscoveryRadioButton.AccessibleDescription = resources.GetString("useSavedDiscoveryRadioButton.AccessibleDescription");
            this.useSavedDiscoveryRadioButton.AccessibleName = resources.GetString("useSavedDiscoveryRadioButton.AccessibleName");
            this.useSavedDiscoveryRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("useSavedDiscoveryRadioButton.Anchor")));
            this.useSavedDiscoveryRadioButton.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("useSavedDiscoveryRadioButton.Appearance")));
            this.useSavedDiscoveryRadioButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("useSavedDiscoveryRadioButton.BackgroundImage")));
            this.useSavedDiscoveryRadioButton.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("useSavedDiscoveryRadioButton.CheckAlign")));
            this.useSavedDiscoveryRadioButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("useSavedDiscoveryRadioButton.Dock")));
            this.useSavedDiscoveryRadioButton.Enabled = ((bool)(resources.GetObject("useSavedDiscoveryRadioButton.Enabled")));
            this.useSavedDiscoveryRadioButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("useSavedDiscoveryRadioButton.FlatStyle")));
            this.useSavedDiscoveryRadioButton.Font = ((System.Drawing.Font)(resources.GetObject("useSavedDiscoveryRadioButton.Font")));
            this.useSavedDiscoveryRadioButton.Image = ((System.Drawing.Image)(resources.GetObject("useSavedDiscoveryRadioButton.Image")));
            this.useSavedDiscoveryRadioButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("useSavedDiscoveryRadioButton.ImageAlign")));
            this.useSavedDiscoveryRadioButton.ImageIndex = ((int)(resources.GetObject("useSavedDiscoveryRadioButton.ImageIndex")));
            this.useSavedDiscoveryRadioButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("useSavedDiscoveryRadioButton.ImeMode")));
            this.useSavedDiscoveryRadioButton.Location = ((System.Drawing.Point)(resources.GetObject("useSavedDiscoveryRadioButton.Location")));
            this.useSavedDiscoveryRadioButton.Name = "useSavedDiscoveryRadioButton";
            this.useSavedDiscoveryRadioButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("useSavedDiscoveryRadioButton.RightToLeft")));
            this.useSavedDiscoveryRadioButton.Size = ((System.Drawing.Size)(resources.GetObject("useSavedDiscoveryRadioButton.Size")));
            this.useSavedDiscoveryRadioButton.TabIndex = ((int)(resources.GetObject("useSavedDiscoveryRadioButton.TabIndex")));
            this.useSavedDiscoveryRadioButton.Text = resources.GetString("useSavedDiscoveryRadioButton.Text");
            this.useSavedDiscoveryRadioButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("useSavedDiscoveryRadioButton.TextAlign")));
            this.useSavedDiscoveryRadioButton.Visible = ((bool)(resources.GetObject("useSavedDiscoveryRadioButton.Visible")));
            // 
            // saveDiscoveryTipLabel
            // 
            this.saveDiscoveryTipLabel.AccessibleDescription = resources.GetString("saveDiscoveryTipLabel.AccessibleDescription");
            this.saveDiscoveryTipLabel.AccessibleName = resources.GetString("saveDiscoveryTipLabel.AccessibleName");
            this.saveDiscoveryTipLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("saveDiscoveryTipLabel.Anchor")));
            this.saveDiscoveryTipLabel.AutoSize = ((bool)(resources.GetObject("saveDiscoveryTipLabel.AutoSize")));
            this.saveDiscoveryTipLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("saveDiscoveryTipLabel.Dock")));
            this.saveDiscoveryTipLabel.Enabled = ((bool)(resources.GetObject("saveDiscoveryTipLabel.Enabled")));
            this.saveDiscoveryTipLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.saveDiscoveryTipLabel.Font = ((System.Drawing.Font)(resources.GetObject("saveDiscoveryTipLabel.Font")));
            this.saveDiscoveryTipLabel.Image = ((System.Drawing.Image)(resources.GetObject("saveDiscoveryTipLabel.Image")));
            this.saveDiscoveryTipLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("saveDiscoveryTipLabel.ImageAlign")));
            this.saveDiscoveryTipLabel.ImageIndex = ((int)(resources.GetObject("saveDiscoveryTipLabel.ImageIndex")));
            this.saveDiscoveryTipLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("saveDiscoveryTipLabel.ImeMode")));
            this.saveDiscoveryTipLabel.Location = ((System.Drawing.Point)(resources.GetObject("saveDiscoveryTipLabel.Location")));
            this.saveDiscoveryTipLabel.Name = "saveDiscoveryTipLabel";
            this.saveDiscoveryTipLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("saveDiscoveryTipLabel.RightToLeft")));
            this.saveDiscoveryTipLabel.Size = ((System.Drawing.Size)(resources.GetObject("saveDiscoveryTipLabel.Size")));
            this.saveDiscoveryTipLabel.TabIndex = ((int)(resources.GetObject("saveDiscoveryTipLabel.TabIndex")));
            this.saveDiscoveryTipLabel.Text = resources.GetString("saveDiscoveryTipLabel.Text");
            this.saveDiscoveryTipLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("saveDiscoveryTipLabel.TextAlign")));
            this.saveDiscoveryTipLabel.Visible = ((bool)(resources.GetObject("saveDiscoveryTipLabel.Visible")));
            // 
            // saveDiscoveryRadioButton
            // 
            this.saveDiscoveryRadioButton.AccessibleDescription = resources.GetString("saveDiscoveryRadioButton.AccessibleDescription");
            this.saveDiscoveryRadioButton.AccessibleName = resources.GetString("saveDiscoveryRadioButton.AccessibleName");
            this.saveDiscoveryRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("saveDiscoveryRadioButton.Anchor")));
            this.saveDiscoveryRadioButton.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("saveDiscoveryRadioButton.Appearance")));
            this.saveDiscoveryRadioButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("saveDiscoveryRadioButton.BackgroundImage")));
            this.saveDiscoveryRadioButton.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("saveDiscoveryRadioButton.CheckAlign")));
            this.saveDiscoveryRadioButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("saveDiscoveryRadioButton.Dock")));
            this.saveDiscoveryRadioButton.Enabled = ((bool)(resources.GetObject("saveDiscoveryRadioButton.Enabled")));
            this.saveDiscoveryRadioButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("saveDiscoveryRadioButton.FlatStyle")));
            this.saveDiscoveryRadioButton.Font = ((System.Drawing.Font)(resources.GetObject("saveDiscoveryRadioButton.Font")));
            this.saveDiscoveryRadioButton.Image = ((System.Drawing.Image)(resources.GetObject("saveDiscoveryRadioButton.Image")));
            this.saveDiscoveryRadioButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("saveDiscoveryRadioButton.ImageAlign")));
            this.saveDiscoveryRadioButton.ImageIndex = ((int)(resources.GetObject("saveDiscoveryRadioButton.ImageIndex")));
            this.saveDiscoveryRadioButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("saveDiscoveryRadioButton.ImeMode")));
            this.saveDiscoveryRadioButton.Location = ((System.Drawing.Point)(resources.GetObject("saveDiscoveryRadioButton.Location")));
            this.saveDiscoveryRadioButton.Name = "saveDiscoveryRadioButton";
            this.saveDiscoveryRadioButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("saveDiscoveryRadioButton.RightToLeft")));
            this.saveDiscoveryRadioButton.Size = ((System.Drawing.Size)(resources.GetObject("saveDiscoveryRadioButton.Size")));
            this.saveDiscoveryRadioButton.TabIndex = ((int)(resources.GetObject("saveDiscoveryRadioButton.TabIndex")));
            this.saveDiscoveryRadioButton.Text = resources.GetString("saveDiscoveryRadioButton.Text");
            this.saveDiscoveryRadioButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("saveDiscoveryRadioButton.TextAlign")));
            this.saveDiscoveryRadioButton.Visible = ((bool)(resources.GetObject("saveDiscoveryRadioButton.Visible")));
            // 
            // doDiscoveryRadioButton
            // 
            this.doDiscoveryRadioButton.AccessibleDescription = resources.GetString("doDiscoveryRadioButton.AccessibleDescription");
            this.doDiscoveryRadioButton.AccessibleName = resources.GetString("doDiscoveryRadioButton.AccessibleName");
            this.doDiscoveryRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("doDiscoveryRadioButton.Anchor")));
            this.doDiscoveryRadioButton.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("doDiscoveryRadioButton.Appearance")));
            this.doDiscoveryRadioButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("doDiscoveryRadioButton.BackgroundImage")));
            this.doDiscoveryRadioButton.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("doDiscoveryRadioButton.CheckAlign")));
            this.doDiscoveryRadioButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("doDiscoveryRadioButton.Dock")));
            this.doDiscoveryRadioButton.Enabled = ((bool)(resources.GetObject("doDiscoveryRadioButton.Enabled")));
            this.doDiscoveryRadioButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("doDiscoveryRadioButton.FlatStyle")));
            this.doDiscoveryRadioButton.Font = ((System.Drawing.Font)(resources.GetObject("doDiscoveryRadioButton.Font")));
            this.doDiscoveryRadioButton.Image = ((System.Drawing.Image)(resources.GetObject("doDiscoveryRadioButton.Image")));
            this.doDiscoveryRadioButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("doDiscoveryRadioButton.ImageAlign")));
            this.doDiscoveryRadioButton.ImageIndex = ((int)(resources.GetObject("doDiscoveryRadioButton.ImageIndex")));
            this.doDiscoveryRadioButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("doDiscoveryRadioButton.ImeMode")));
            this.doDiscoveryRadioButton.Location = ((System.Drawing.Point)(resources.GetObject("doDiscoveryRadioButton.Location")));
            this.doDiscoveryRadioButton.Name = "doDiscoveryRadioButton";
            this.doDiscoveryRadioButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("doDiscoveryRadioButton.RightToLeft")));
            this.doDiscoveryRadioButton.Size = ((System.Drawing.Size)(resources.GetObject("doDiscoveryRadioButton.Size")));
            this.doDiscoveryRadioButton.TabIndex = ((int)(resources.GetObject("doDiscoveryRadioButton.TabIndex")));
            this.doDiscoveryRadioButton.Text = resources.GetString("doDiscoveryRadioButton.Text");
            this.doDiscoveryRadioButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("doDiscoveryRadioButton.TextAlign")));
            this.doDiscoveryRadioButton.Visible = ((bool)(resources.GetObject("doDiscoveryRadioButton.Visible")));
            // 
            // wakeOnLANGroupBox
            // 
            this.wakeOnLANGroupBox.AccessibleDescription = resources.GetString("wakeOnLANGroupBox.AccessibleDescription");
            this.wakeOnLANGroupBox.AccessibleName = resources.GetString("wakeOnLANGroupBox.AccessibleName");
            this.wakeOnLANGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("wakeOnLANGroupBox.Anchor")));
            this.wakeOnLANGroupBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("wakeOnLANGroupBox.BackgroundImage")));
            this.wakeOnLANGroupBox.Controls.Add(this.wolWaitTimeNumericUpDown);
            this.wakeOnLANGroupBox.Controls.Add(this.wolWaitTimeLabel);
            this.wakeOnLANGroupBox.Controls.Add(this.wakeOnLANCheckBox);
            this.wakeOnLANGroupBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("wakeOnLANGroupBox.Dock")));
            this.wakeOnLANGroupBox.Enabled = ((bool)(resources.GetObject("wakeOnLANGroupBox.Enabled")));
            this.wakeOnLANGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.wakeOnLANGroupBox.Font = ((System.Drawing.Font)(resources.GetObject("wakeOnLANGroupBox.Font")));
            this.wakeOnLANGroupBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("wakeOnLANGroupBox.ImeMode")));
            this.wakeOnLANGroupBox.Location = ((System.Drawing.Point)(resources.GetObject("wakeOnLANGroupBox.Location")));
            this.wakeOnLANGroupBox.Name = "wakeOnLANGroupBox";
            this.wakeOnLANGroupBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("wakeOnLANGroupBox.RightToLeft")));
            this.wakeOnLANGroupBox.Size = ((System.Drawing.Size)(resources.GetObject("wakeOnLANGroupBox.Size")));
            this.wakeOnLANGroupBox.TabIndex = ((int)(resources.GetObject("wakeOnLANGroupBox.TabIndex")));
            this.wakeOnLANGroupBox.TabStop = false;
            this.wakeOnLANGroupBox.Text = resources.GetString("wakeOnLANGroupBox.Text");
            this.wakeOnLANGroupBox.Visible = ((bool)(resources.GetObject("wakeOnLANGroupBox.Visible")));
            // 
            // wolWaitTimeNumericUpDown
            // 
            this.wolWaitTimeNumericUpDown.AccessibleDescription = resources.GetString("wolWaitTimeNumericUpDown.AccessibleDescription");
            this.wolWaitTimeNumericUpDown.AccessibleName = resources.GetString("wolWaitTimeNumericUpDown.AccessibleName");
            this.wolWaitTimeNumericUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("wolWaitTimeNumericUpDown.Anchor")));
            this.wolWaitTimeNumericUpDown.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("wolWaitTimeNumericUpDown.Dock")));
            this.wolWaitTimeNumericUpDown.Enabled = ((bool)(resources.GetObject("wolWaitTimeNumericUpDown.Enabled")));
            this.wolWaitTimeNumericUpDown.Font = ((System.Drawing.Font)(resources.GetObject("wolWaitTimeNumericUpDown.Font")));
            this.wolWaitTimeNumericUpDown.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("wolWaitTimeNumericUpDown.ImeMode")));
            this.wolWaitTimeNumericUpDown.Location = ((System.Drawing.Point)(resources.GetObject("wolWaitTimeNumericUpDown.Location")));
            this.wolWaitTimeNumericUpDown.Name = "wolWaitTimeNumericUpDown";
            this.wolWaitTimeNumericUpDown.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("wolWaitTimeNumericUpDown.RightToLeft")));
            this.wolWaitTimeNumericUpDown.Size = ((System.Drawing.Size)(resources.GetObject("wolWaitTimeNumericUpDown.Size")));
            this.wolWaitTimeNumericUpDown.TabIndex = ((int)(resources.GetObject("wolWaitTimeNumericUpDown.TabIndex")));
            this.wolWaitTimeNumericUpDown.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("wolWaitTimeNumericUpDown.TextAlign")));
            this.wolWaitTimeNumericUpDown.ThousandsSeparator = ((bool)(resources.GetObject("wolWaitTimeNumericUpDown.ThousandsSeparator")));
            this.wolWaitTimeNumericUpDown.UpDownAlign = ((System.Windows.Forms.LeftRightAlignment)(resources.GetObject("wolWaitTimeNumericUpDown.UpDownAlign")));
            this.wolWaitTimeNumericUpDown.Visible = ((bool)(resources.GetObject("wolWaitTimeNumericUpDown.Visible")));
            // 
            // wolWaitTimeLabel
            // 
            this.wolWaitTimeLabel.AccessibleDescription = resources.GetString("wolWaitTimeLabel.AccessibleDescription");
            this.wolWaitTimeLabel.AccessibleName = resources.GetString("wolWaitTimeLabel.AccessibleName");
            this.wolWaitTimeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("wolWaitTimeLabel.Anchor")));
            this.wolWaitTimeLabel.AutoSize = ((bool)(resources.GetObject("wolWaitTimeLabel.AutoSize")));
            this.wolWaitTimeLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("wolWaitTimeLabel.Dock")));
            this.wolWaitTimeLabel.Enabled = ((bool)(resources.GetObject("wolWaitTimeLabel.Enabled")));
            this.wolWaitTimeLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.wolWaitTimeLabel.Font = ((System.Drawing.Font)(resources.GetObject("wolWaitTimeLabel.Font")));
            this.wolWaitTimeLabel.Image = ((System.Drawing.Image)(resources.GetObject("wolWaitTimeLabel.Image")));
            this.wolWaitTimeLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("wolWaitTimeLabel.ImageAlign")));
            this.wolWaitTimeLabel.ImageIndex = ((int)(resources.GetObject("wolWaitTimeLabel.ImageIndex")));
            this.wolWaitTimeLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("wolWaitTimeLabel.ImeMode")));
            this.wolWaitTimeLabel.Location = ((System.Drawing.Point)(resources.GetObject("wolWaitTimeLabel.Location")));
            this.wolWaitTimeLabel.Name = "wolWaitTimeLabel";
            this.wolWaitTimeLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("wolWaitTimeLabel.RightToLeft")));
            this.wolWaitTimeLabel.Size = ((System.Drawing.Size)(resources.GetObject("wolWaitTimeLabel.Size")));
            this.wolWaitTimeLabel.TabIndex = ((int)(resources.GetObject("wolWaitTimeLabel.TabIndex")));
            this.wolWaitTimeLabel.Text = resources.GetString("wolWaitTimeLabel.Text");
            this.wolWaitTimeLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("wolWaitTimeLabel.TextAlign")));
            this.wolWaitTimeLabel.Visible = ((bool)(resources.GetObject("wolWaitTimeLabel.Visible")));
            // 
            // wakeOnLANCheckBox
            // 
            this.wakeOnLANCheckBox.AccessibleDescription = resources.GetString("wakeOnLANCheckBox.AccessibleDescription");
            this.wakeOnLANCheckBox.AccessibleName = resources.GetString("wakeOnLANCheckBox.AccessibleName");
            this.wakeOnLANCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("wakeOnLANCheckBox.Anchor")));
            this.wakeOnLANCheckBox.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("wakeOnLANCheckBox.Appearance")));
            this.wakeOnLANCheckBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("wakeOnLANCheckBox.BackgroundImage")));
            this.wakeOnLANCheckBox.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("wakeOnLANCheckBox.CheckAlign")));
            this.wakeOnLANCheckBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("wakeOnLANCheckBox.Dock")));
            this.wakeOnLANCheckBox.Enabled = ((bool)(resources.GetObject("wakeOnLANCheckBox.Enabled")));
            this.wakeOnLANCheckBox.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("wakeOnLANCheckBox.FlatStyle")));
            this.wakeOnLANCheckBox.Font = ((System.Drawing.Font)(resources.GetObject("wakeOnLANCheckBox.Font")));
            this.wakeOnLANCheckBox.Image = ((System.Drawing.Image)(resources.GetObject("wakeOnLANCheckBox.Image")));
            this.wakeOnLANCheckBox.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("wakeOnLANCheckBox.ImageAlign")));
            this.wakeOnLANCheckBox.ImageIndex = ((int)(resources.GetObject("wakeOnLANCheckBox.ImageIndex")));
            this.wakeOnLANCheckBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("wakeOnLANCheckBox.ImeMode")));
            this.wakeOnLANCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("wakeOnLANCheckBox.Location")));
            this.wakeOnLANCheckBox.Name = "wakeOnLANCheckBox";
            this.wakeOnLANCheckBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("wakeOnLANCheckBox.RightToLeft")));
            this.wakeOnLANCheckBox.Size = ((System.Drawing.Size)(resources.GetObject("wakeOnLANCheckBox.Size")));
            this.wakeOnLANCheckBox.TabIndex = ((int)(resources.GetObject("wakeOnLANCheckBox.TabIndex")));
            this.wakeOnLANCheckBox.Text = resources.GetString("wakeOnLANCheckBox.Text");
            this.wakeOnLANCheckBox.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("wakeOnLANCheckBox.TextAlign")));
            this.wakeOnLANCheckBox.Visible = ((bool)(resources.GetObject("wakeOnLANCheckBox.Visible")));
            this.wakeOnLANCheckBox.CheckedChanged += new System.EventHandler(this.wakeOnLANCheckBox_CheckedChanged);
            // 
            // MulticastDomains
            // 
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.wakeOnLANGroupBox);
            this.Controls.Add(this.domainDiscoveryGroupBox);
            this.Controls.Add(this.helpLabel);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Name = "MulticastDomains";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
            this.domainDiscoveryGroupBox.ResumeLayout(false);
            this.wakeOnLANGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.wolWaitTimeNumericUpDown)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Localize each of the strings for this dialog.
        /// </summary>
        protected void LocalizeComponent()
        {
            
            // Replaces the Text values loaded from resources in InitializeComponent, so the L10n
            // strings are what the user sees.
            this.domainDiscoveryGroupBox.Text = Business.L10n.GetString("Label.MulticastDomains");
            this.doDiscoveryRadioButton.Text = Business.L10n.GetString("Button.DoDiscovery");
            this.saveDiscoveryRadioButton.Text = Business.L10n.GetString("Button.DoAndSaveDiscovery");
            this.saveDiscoveryTipLabel.Text = Business.L10n.GetString("Label.DoAndSaveDiscoveryTip");
            this.useSavedDiscoveryRadioButton.Text = Business.L10n.GetString("Button.UseSavedDiscovery");
            this.wakeOnLANGroupBox.Text = Business.L10n.GetString("Label.MulticastWakeOnLAN");
            this.wakeOnLANCheckBox.Text = Business.L10n.GetString("Button.MulticastWakeOnLAN");
            this.wolWaitTimeLabel.Text = Business.L10n.GetString("Button.MulticastWakeOnLANWait");

            this.helpLabel.Text = Business.L10n.GetString("HelpLabel.MulticastDomains");
        }


        /// <summary>
        /// Called when the user selects the OK button. The implementer should store any
        /// option page values.
        /// </summary>
        /// <returns>True if the data was valid; otherwise, false.</returns>
        public override bool OnOk()
        {
			try
			{

				// If PanelManager is not a DeliveryMethodManager, the cast yields null and the
				// next line throws. The catch below turns that into a false return.
				DeliveryMethodManager manager = PanelManager as DeliveryMethodManager;

				// When multicast is disabled, nothing is written and the manager keeps its earlier
				// values, yet the page still reports valid data.
				if(manager.MulticastEnabled == true)
				{
					// SAVE is tested before SAVED. If neither button is checked, the option falls
					// back to DO, which matches the default branch in OnLoad.
					if(saveDiscoveryRadioButton.Checked == true)
						manager.Multicast_DomainDiscoveryOption = SoftwareDistribution.Business.DOMAIN_DISCOVERY.SAVE;
					else if(useSavedDiscoveryRadioButton.Checked == true)
						manager.Multicast_DomainDiscoveryOption = SoftwareDistribution.Business.DOMAIN_DISCOVERY.SAVED;
					else
						manager.Multicast_DomainDiscoveryOption = SoftwareDistribution.Business.DOMAIN_DISCOVERY.DO;
				
					manager.Multicast_MCRepWakeOnLAN = wakeOnLANCheckBox.Checked;
					// The decimal is rounded to the nearest integer (a midpoint goes to the even
					// value, so 2.5 becomes 2). This matters only if the manager's range allows
					// fractional steps.
					manager.Multicast_WakeOnLANSleep = Convert.ToInt32( wolWaitTimeNumericUpDown.Value );
				}

				return true;
			}
			catch(System.Exception ex)
			{
				// Returning false tells the caller the data was not stored.
				System.Diagnostics.Trace.WriteLine("Exception storing " + this.ToString() + " options " + ex.Message);
				return false;
			}
        }

		/// <summary>
		/// Implement this method to perform final initialization on load.
		/// </summary>
		/// <returns>True implies success. False stops the wizard on the current page.</returns>
		public override bool OnLoad()
		{
			try
			{
				LocalizeComponent();
			   
				DeliveryMethodManager manager = PanelManager as DeliveryMethodManager;
				_manager = manager;

				// All three are cleared first so that the switch leaves exactly one checked.
				doDiscoveryRadioButton.Checked = false;
				saveDiscoveryRadioButton.Checked = false;
				useSavedDiscoveryRadioButton.Checked = false;

				switch(manager.Multicast_DomainDiscoveryOption)
				{
					case CyviVia.ManagementSuite.SoftwareDistribution.Business.DOMAIN_DISCOVERY.SAVE:
						saveDiscoveryRadioButton.Checked = true;
						break;
					case CyviVia.ManagementSuite.SoftwareDistribution.Business.DOMAIN_DISCOVERY.SAVED:
						useSavedDiscoveryRadioButton.Checked = true;
						break;
					// Any value other than SAVE or SAVED, DO included, selects plain discovery.
					default:
						doDiscoveryRadioButton.Checked = true;
						break;
				}

				wakeOnLANCheckBox.Checked = manager.Multicast_MCRepWakeOnLAN;
				// The range is set before Value because NumericUpDown rejects a Value outside
				// Minimum..Maximum. For example, with a range of 0..600, a stored 120 loads as
				// 120, but a stored 900 throws and OnLoad returns false.
				wolWaitTimeNumericUpDown.Minimum = (decimal)manager.Multicast_WakeOnLANSleepRange.Minimum;
				wolWaitTimeNumericUpDown.Maximum = (decimal)manager.Multicast_WakeOnLANSleepRange.Maximum;
				wolWaitTimeNumericUpDown.Increment = (decimal)manager.Multicast_WakeOnLANSleepRange.Increment;
				wolWaitTimeNumericUpDown.Value = (decimal)manager.Multicast_WakeOnLANSleep;

				// Setting Checked raises CheckedChanged only when the value actually changes, so
				// the handler is called directly to bring the wait field in line with the
				// checkbox. It ignores its arguments, so passing nulls is fine.
				wakeOnLANCheckBox_CheckedChanged(null,null);

				return true;
			}
			catch(System.Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception loading " + this.ToString() + " options " + ex.Message);
				return false;
			}

		}

        /// <summary>
        /// The unique help ID for the panel.
        /// </summary>
        /// <returns>A unique help ID.</returns>
		public override CyviVia.ManagementSuite.WinConsole.Help.HelpIDs HelpID 
		{
			get { return WinConsole.Help.HelpIDs.idcac_CfgDMMulticastDomain; }
		}

		/// <summary>
		/// Enables/disables all the childs controls 
		/// </summary>
		/// <param name="enable"></param>
		private void EnableAllControls(bool enable)
		{
			// Only the direct children (the help label and the two group boxes) are touched. Their
			// contents follow, because a disabled parent makes its children unusable.
			foreach(Control child in Controls)
			{
				child.Enabled = enable;
			}
		}

		/// <summary>
		/// Enables and disables the child controls depending on the value of the multicast checkbox.
		/// </summary>
		public override void ShowPanel()
		{
			// Before OnLoad has stored _manager, the whole page is disabled.
			EnableAllControls((_manager != null && _manager.MulticastEnabled == true)) ;
			// Runs after the page-wide enable, so that once the page is enabled again the wait
			// field follows the checkbox and not the blanket setting.
			wakeOnLANCheckBox_CheckedChanged(null,null);
			Show();
		}

        /// <summary>
        /// Represents the display name in a wizard TreeView.
        /// </summary>
        public override string TreeNodeName
        {
            get
            {
                return CyviVia.ManagementSuite.SoftwareDistribution.Business.L10n.GetString("DeliveryMethodPages.MulticastDomains");
            }
        }

		/// <summary>
		/// Enables or disables the wakeOnLANCheckBox sleepup field.
		/// </summary>
		/// <param name="sender">Object firing the event.</param>
		/// <param name="e">Event arguments.</param>
		private void wakeOnLANCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// Disabling the field does not stop OnOk from storing its value.
			wolWaitTimeNumericUpDown.Enabled = wakeOnLANCheckBox.Checked;
		}
	}
}
