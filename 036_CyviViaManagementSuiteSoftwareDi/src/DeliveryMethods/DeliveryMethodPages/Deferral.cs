/*
 * Maps deferral and timeout settings between the DeliveryMethodManager behind PanelManager and a
 * Windows Forms page. OnLoad fills the combo boxes with localized items, then copies manager
 * values into the controls, always setting each numeric range before its value. ShowPanel and the
 * change handlers decide which controls are enabled from the manager's UserDeferralEnabled flag,
 * the limit check box and the wait radio button. The unit combo handlers write the chosen period
 * to the manager at once and recompute the numeric range. OnOk writes the remaining values back.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages
{
	using CyviVia.ManagementSuite.PanelObjectInterface;
	using CyviVia.ManagementSuite.SoftwareDistribution.Business;
	using CyviVia.ManagementSuite.WinConsole.Help;

	using System;
	using System.Diagnostics;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Resources;
	using System.Threading;

	/// <summary>
	/// Delivery method page holding the deferral and timeout options.
	/// </summary>
	[DesignerCategory("UserControl")]
	public class Deferral : PanelObject
	{
		private System.Windows.Forms.GroupBox timeoutOptionGroup;
		private System.Windows.Forms.Label feedbackExpectedlabel;
		private System.Windows.Forms.RadioButton waitForUserRButton;
		private System.Windows.Forms.RadioButton delayChoiceRButton;
		private System.Windows.Forms.Label waitForUserNote;
		private System.Windows.Forms.Label timeoutLabel;
		private System.Windows.Forms.NumericUpDown delayTimeoutUpDown;
		private System.Windows.Forms.ComboBox delayTimeUnitComboBox;
		private System.Windows.Forms.ComboBox timeoutOptionComboBox;
		private System.Windows.Forms.GroupBox groupBoxDeferralLimits;
		private System.Windows.Forms.NumericUpDown numberTimesUpDown;
		private System.Windows.Forms.Label numberTimesLabel;
		private System.Windows.Forms.ComboBox deployTimeUnitComboBox;
		private System.Windows.Forms.NumericUpDown deployTimeUpDown;
		private System.Windows.Forms.Label labelDeferralTimePeriodTitle;
		private System.Windows.Forms.CheckBox checkBoxLimitDeferrral;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Builds every control from the resource file; the localized texts and combo items are
		/// only filled in later, when OnLoad calls LocalizeComponent.
		/// </summary>
		public Deferral()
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Deferral));
			this.groupBoxDeferralLimits = new System.Windows.Forms.GroupBox();
			this.checkBoxLimitDeferrral = new System.Windows.Forms.CheckBox();
			this.labelDeferralTimePeriodTitle = new System.Windows.Forms.Label();
			this.numberTimesUpDown = new System.Windows.Forms.NumericUpDown();
			this.numberTimesLabel = new System.Windows.Forms.Label();
			this.deployTimeUnitComboBox = new System.Windows.Forms.ComboBox();
			this.deployTimeUpDown = new System.Windows.Forms.NumericUpDown();
			this.timeoutOptionGroup = new System.Windows.Forms.GroupBox();
			this.timeoutOptionComboBox = new System.Windows.Forms.ComboBox();
			this.delayTimeUnitComboBox = new System.Windows.Forms.ComboBox();
			this.delayTimeoutUpDown = new System.Windows.Forms.NumericUpDown();
			this.timeoutLabel = new System.Windows.Forms.Label();
			this.waitForUserNote = new System.Windows.Forms.Label();
			this.delayChoiceRButton = new System.Windows.Forms.RadioButton();
			this.waitForUserRButton = new System.Windows.Forms.RadioButton();
			this.feedbackExpectedlabel = new System.Windows.Forms.Label();
			this.groupBoxDeferralLimits.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numberTimesUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.deployTimeUpDown)).BeginInit();
			this.timeoutOptionGroup.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.delayTimeoutUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBoxDeferralLimits
			// 
			this.groupBoxDeferralLimits.AccessibleDescription = resources.GetString("groupBoxDeferralLimits.AccessibleDescription");
			this.groupBoxDeferralLimits.AccessibleName = resources.GetString("groupBoxDeferralLimits.AccessibleName");
			this.groupBoxDeferralLimits.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("groupBoxDeferralLimits.Anchor")));
			this.groupBoxDeferralLimits.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("groupBoxDeferralLimits.BackgroundImage")));
			this.groupBoxDeferralLimits.Controls.Add(this.checkBoxLimitDeferrral);
			this.groupBoxDeferralLimits.Controls.Add(this.labelDeferralTimePeriodTitle);
			this.groupBoxDeferralLimits.Controls.Add(this.numberTimesUpDown);
			this.groupBoxDeferralLimits.Controls.Add(this.numberTimesLabel);
			this.groupBoxDeferralLimits.Controls.Add(this.deployTimeUnitComboBox);
			this.groupBoxDeferralLimits.Controls.Add(this.deployTimeUpDown);
			this.groupBoxDeferralLimits.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("groupBoxDeferralLimits.Dock")));
			this.groupBoxDeferralLimits.Enabled = ((bool)(resources.GetObject("groupBoxDeferralLimits.Enabled")));
			this.groupBoxDeferralLimits.Font = ((System.Drawing.Font)(resources.GetObject("groupBoxDeferralLimits.Font")));
			this.groupBoxDeferralLimits.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("groupBoxDeferralLimits.ImeMode")));
			this.groupBoxDeferralLimits.Location = ((System.Drawing.Point)(resources.GetObject("groupBoxDeferralLimits.Location")));
			this.groupBoxDeferralLimits.Name = "groupBoxDeferralLimits";
			this.groupBoxDeferralLimits.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("groupBoxDeferralLimits.RightToLeft")));
			this.groupBoxDeferralLimits.Size = ((System.Drawing.Size)(resources.GetObject("groupBoxDeferralLimits.Size")));
			this.groupBoxDeferralLimits.TabIndex = ((int)(resources.GetObject("groupBoxDeferralLimits.TabIndex")));
			this.groupBoxDeferralLimits.TabStop = false;
			this.groupBoxDeferralLimits.Text = resources.GetString("groupBoxDeferralLimits.Text");
			this.groupBoxDeferralLimits.Visible = ((bool)(resources.GetObject("groupBoxDeferralLimits.Visible")));
			// 
			// checkBoxLimitDeferrral
			// 
			this.checkBoxLimitDeferrral.AccessibleDescription = resources.GetString("checkBoxLimitDeferrral.AccessibleDescription");
			this.checkBoxLimitDeferrral.AccessibleName = resources.GetString("checkBoxLimitDeferrral.AccessibleName");
			this.checkBoxLimitDeferrral.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("checkBoxLimitDeferrral.Anchor")));
			this.checkBoxLimitDeferrral.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("checkBoxLimitDeferrral.Appearance")));
			this.checkBoxLimitDeferrral.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("checkBoxLimitDeferrral.BackgroundImage")));
			this.checkBoxLimitDeferrral.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxLimitDeferrral.CheckAlign")));
			this.checkBoxLimitDeferrral.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("checkBoxLimitDeferrral.Dock")));
			this.checkBoxLimitDeferrral.Enabled = ((bool)(resources.GetObject("checkBoxLimitDeferrral.Enabled")));
			this.checkBoxLimitDeferrral.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("checkBoxLimitDeferrral.FlatStyle")));
			this.checkBoxLimitDeferrral.Font = ((System.Drawing.Font)(resources.GetObject("checkBoxLimitDeferrral.Font")));
			this.checkBoxLimitDeferrral.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxLimitDeferrral.Image")));
			this.checkBoxLimitDeferrral.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxLimitDeferrral.ImageAlign")));
			this.checkBoxLimitDeferrral.ImageIndex = ((int)(resources.GetObject("checkBoxLimitDeferrral.ImageIndex")));
			this.checkBoxLimitDeferrral.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("checkBoxLimitDeferrral.ImeMode")));
			this.checkBoxLimitDeferrral.Location = ((System.Drawing.Point)(resources.GetObject("checkBoxLimitDeferrral.Location")));
			this.checkBoxLimitDeferrral.Name = "checkBoxLimitDeferrral";
			this.checkBoxLimitDeferrral.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("checkBoxLimitDeferrral.RightToLeft")));
			this.checkBoxLimitDeferrral.Size = ((System.Drawing.Size)(resources.GetObject("checkBoxLimitDeferrral.Size")));
			this.checkBoxLimitDeferrral.TabIndex = ((int)(resources.GetObject("checkBoxLimitDeferrral.TabIndex")));
			this.checkBoxLimitDeferrral.Text = resources.GetString("checkBoxLimitDeferrral.Text");
			this.checkBoxLimitDeferrral.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxLimitDeferrral.TextAlign")));
			this.checkBoxLimitDeferrral.Visible = ((bool)(resources.GetObject("checkBoxLimitDeferrral.Visible")));
			this.checkBoxLimitDeferrral.CheckedChanged += new System.EventHandler(this.checkBoxLimitDeferrral_CheckedChanged);
			// 
			// labelDeferralTimePeriodTitle
			// 
			this.labelDeferralTimePeriodTitle.AccessibleDescription = resources.GetString("labelDeferralTimePeriodTitle.AccessibleDescription");
			this.labelDeferralTimePeriodTitle.AccessibleName = resources.GetString("labelDeferralTimePeriodTitle.AccessibleName");
			this.labelDeferralTimePeriodTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelDeferralTimePeriodTitle.Anchor")));
			this.labelDeferralTimePeriodTitle.AutoSize = ((bool)(resources.GetObject("labelDeferralTimePeriodTitle.AutoSize")));
			this.labelDeferralTimePeriodTitle.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelDeferralTimePeriodTitle.Dock")));
			this.labelDeferralTimePeriodTitle.Enabled = ((bool)(resources.GetObject("labelDeferralTimePeriodTitle.Enabled")));
			this.labelDeferralTimePeriodTitle.Font = ((System.Drawing.Font)(resources.GetObject("labelDeferralTimePeriodTitle.Font")));
			this.labelDeferralTimePeriodTitle.Image = ((System.Drawing.Image)(resources.GetObject("labelDeferralTimePeriodTitle.Image")));
			this.labelDeferralTimePeriodTitle.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelDeferralTimePeriodTitle.ImageAlign")));
			this.labelDeferralTimePeriodTitle.ImageIndex = ((int)(resources.GetObject("labelDeferralTimePeriodTitle.ImageIndex")));
			this.labelDeferralTimePeriodTitle.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelDeferralTimePeriodTitle.ImeMode")));
			this.labelDeferralTimePeriodTitle.Location = ((System.Drawing.Point)(resources.GetObject("labelDeferralTimePeriodTitle.Location")));
			this.labelDeferralTimePeriodTitle.Name = "labelDeferralTimePeriodTitle";
			this.labelDeferralTimePeriodTitle.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelDeferralTimePeriodTitle.RightToLeft")));
			this.labelDeferralTimePeriodTitle.Size = ((System.Drawing.Size)(resources.GetObject("labelDeferralTimePeriodTitle.Size")));
			this.labelDeferralTimePeriodTitle.TabIndex = ((int)(resources.GetObject("labelDeferralTimePeriodTitle.TabIndex")));
			this.labelDeferralTimePeriodTitle.Text = resources.GetString("labelDeferralTimePeriodTitle.Text");
			this.labelDeferralTimePeriodTitle.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelDeferralTimePeriodTitle.TextAlign")));
			this.labelDeferralTimePeriodTitle.Visible = ((bool)(resources.GetObject("labelDeferralTimePeriodTitle.Visible")));
			// 
			// numberTimesUpDown
			// 
			this.numberTimesUpDown.AccessibleDescription = resources.GetString("numberTimesUpDown.AccessibleDescription");
			this.numberTimesUpDown.AccessibleName = resources.GetString("numberTimesUpDown.AccessibleName");
			this.numberTimesUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("numberTimesUpDown.Anchor")));
			this.numberTimesUpDown.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("numberTimesUpDown.Dock")));
			this.numberTimesUpDown.Enabled = ((bool)(resources.GetObject("numberTimesUpDown.Enabled")));
			this.numberTimesUpDown.Font = ((System.Drawing.Font)(resources.GetObject("numberTimesUpDown.Font")));
			this.numberTimesUpDown.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("numberTimesUpDown.ImeMode")));
			this.numberTimesUpDown.Location = ((System.Drawing.Point)(resources.GetObject("numberTimesUpDown.Location")));
			this.numberTimesUpDown.Name = "numberTimesUpDown";
			this.numberTimesUpDown.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("numberTimesUpDown.RightToLeft")));
			this.numberTimesUpDown.Size = ((System.Drawing.Size)(resources.GetObject("numberTimesUpDown.Size")));
			this.numberTimesUpDown.TabIndex = ((int)(resources.GetObject("numberTimesUpDown.TabIndex")));
			this.numberTimesUpDown.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("numberTimesUpDown.TextAlign")));
			this.numberTimesUpDown.ThousandsSeparator = ((bool)(resources.GetObject("numberTimesUpDown.ThousandsSeparator")));
			this.numberTimesUpDown.UpDownAlign = ((System.Windows.Forms.LeftRightAlignment)(resources.GetObject("numberTimesUpDown.UpDownAlign")));
			this.numberTimesUpDown.Value = new System.Decimal(new int[] {
																			1,
																			0,
																			0,
																			0});
			this.numberTimesUpDown.Visible = ((bool)(resources.GetObject("numberTimesUpDown.Visible")));
			// 
			// numberTimesLabel
			// 
			this.numberTimesLabel.AccessibleDescription = resources.GetString("numberTimesLabel.AccessibleDescription");
			this.numberTimesLabel.AccessibleName = resources.GetString("numberTimesLabel.AccessibleName");
			this.numberTimesLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("numberTimesLabel.Anchor")));
			this.numberTimesLabel.AutoSize = ((bool)(resources.GetObject("numberTimesLabel.AutoSize")));
			this.numberTimesLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("numberTimesLabel.Dock")));
			this.numberTimesLabel.Enabled = ((bool)(resources.GetObject("numberTimesLabel.Enabled")));
			this.numberTimesLabel.Font = ((System.Drawing.Font)(resources.GetObject("numberTimesLabel.Font")));
			this.numberTimesLabel.Image = ((System.Drawing.Image)(resources.GetObject("numberTimesLabel.Image")));
			this.numberTimesLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("numberTimesLabel.ImageAlign")));
			this.numberTimesLabel.ImageIndex = ((int)(resources.GetObject("numberTimesLabel.ImageIndex")));
			this.numberTimesLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("numberTimesLabel.ImeMode")));
			this.numberTimesLabel.Location = ((System.Drawing.Point)(resources.GetObject("numberTimesLabel.Location")));
			this.numberTimesLabel.Name = "numberTimesLabel";
			this.numberTimesLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("numberTimesLabel.RightToLeft")));
			this.numberTimesLabel.Size = ((System.Drawing.Size)(resources.GetObject("numberTimesLabel.Size")));
			this.numberTimesLabel.TabIndex = ((int)(resources.GetObject("numberTimesLabel.TabIndex")));
			this.numberTimesLabel.Text = resources.GetString("numberTimesLabel.Text");
			this.numberTimesLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("numberTimesLabel.TextAlign")));
			this.numberTimesLabel.Visible = ((bool)(resources.GetObject("numberTimesLabel.Visible")));
			// 
			// deployTimeUnitComboBox
			// 
			this.deployTimeUnitComboBox.AccessibleDescription = resources.GetString("deployTimeUnitComboBox.AccessibleDescription");
			this.deployTimeUnitComboBox.AccessibleName = resources.GetString("deployTimeUnitComboBox.AccessibleName");
			this.deployTimeUnitComboBox.AllowDrop = true;
			this.deployTimeUnitComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("deployTimeUnitComboBox.Anchor")));
			this.deployTimeUnitComboBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("deployTimeUnitComboBox.BackgroundImage")));
			this.deployTimeUnitComboBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("deployTimeUnitComboBox.Dock")));
			this.deployTimeUnitComboBox.Enabled = ((bool)(resources.GetObject("deployTimeUnitComboBox.Enabled")));
			this.deployTimeUnitComboBox.Font = ((System.Drawing.Font)(resources.GetObject("deployTimeUnitComboBox.Font")));
			this.deployTimeUnitComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("deployTimeUnitComboBox.ImeMode")));
			this.deployTimeUnitComboBox.IntegralHeight = ((bool)(resources.GetObject("deployTimeUnitComboBox.IntegralHeight")));
			this.deployTimeUnitComboBox.ItemHeight = ((int)(resources.GetObject("deployTimeUnitComboBox.ItemHeight")));
			this.deployTimeUnitComboBox.Location = ((System.Drawing.Point)(resources.GetObject("deployTimeUnitComboBox.Location")));
			this.deployTimeUnitComboBox.MaxDropDownItems = ((int)(resources.GetObject("deployTimeUnitComboBox.MaxDropDownItems")));
			this.deployTimeUnitComboBox.MaxLength = ((int)(resources.GetObject("deployTimeUnitComboBox.MaxLength")));
			this.deployTimeUnitComboBox.Name = "deployTimeUnitComboBox";
			this.deployTimeUnitComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("deployTimeUnitComboBox.RightToLeft")));
			this.deployTimeUnitComboBox.Size = ((System.Drawing.Size)(resources.GetObject("deployTimeUnitComboBox.Size")));
			this.deployTimeUnitComboBox.TabIndex = ((int)(resources.GetObject("deployTimeUnitComboBox.TabIndex")));
			this.deployTimeUnitComboBox.Text = resources.GetString("deployTimeUnitComboBox.Text");
			this.deployTimeUnitComboBox.Visible = ((bool)(resources.GetObject("deployTimeUnitComboBox.Visible")));
			this.deployTimeUnitComboBox.SelectedIndexChanged += new System.EventHandler(this.deployTimeUnitComboBox_SelectedIndexChanged);
			// 
			// deployTimeUpDown
			// 
			this.deployTimeUpDown.AccessibleDescription = resources.GetString("deployTimeUpDown.AccessibleDescription");
			this.deployTimeUpDown.AccessibleName = resources.GetString("deployTimeUpDown.AccessibleName");
			this.deployTimeUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("deployTimeUpDown.Anchor")));
			this.deployTimeUpDown.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("deployTimeUpDown.Dock")));
			this.deployTimeUpDown.Enabled = ((bool)(resources.GetObject("deployTimeUpDown.Enabled")));
			this.deployTimeUpDown.Font = ((System.Drawing.Font)(resources.GetObject("deployTimeUpDown.Font")));
			this.deployTimeUpDown.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("deployTimeUpDown.ImeMode")));
			this.deployTimeUpDown.Location = ((System.Drawing.Point)(resources.GetObject("deployTimeUpDown.Location")));
			this.deployTimeUpDown.Name = "deployTimeUpDown";
			this.deployTimeUpDown.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("deployTimeUpDown.RightToLeft")));
			this.deployTimeUpDown.Size = ((System.Drawing.Size)(resources.GetObject("deployTimeUpDown.Size")));
			this.deployTimeUpDown.TabIndex = ((int)(resources.GetObject("deployTimeUpDown.TabIndex")));
			this.deployTimeUpDown.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("deployTimeUpDown.TextAlign")));
			this.deployTimeUpDown.ThousandsSeparator = ((bool)(resources.GetObject("deployTimeUpDown.ThousandsSeparator")));
			this.deployTimeUpDown.UpDownAlign = ((System.Windows.Forms.LeftRightAlignment)(resources.GetObject("deployTimeUpDown.UpDownAlign")));
			this.deployTimeUpDown.Visible = ((bool)(resources.GetObject("deployTimeUpDown.Visible")));
			// 
			// timeoutOptionGroup
			// 
			this.timeoutOptionGroup.AccessibleDescription = resources.GetString("timeoutOptionGroup.AccessibleDescription");
			this.timeoutOptionGroup.AccessibleName = resources.GetString("timeoutOptionGroup.AccessibleName");
			this.timeoutOptionGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("timeoutOptionGroup.Anchor")));
			this.timeoutOptionGroup.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("timeoutOptionGroup.BackgroundImage")));
			this.timeoutOptionGroup.Controls.Add(this.timeoutOptionComboBox);
			this.timeoutOptionGroup.Controls.Add(this.delayTimeUnitComboBox);
			this.timeoutOptionGroup.Controls.Add(this.delayTimeoutUpDown);
			this.timeoutOptionGroup.Controls.Add(this.timeoutLabel);
			this.timeoutOptionGroup.Controls.Add(this.waitForUserNote);
			this.timeoutOptionGroup.Controls.Add(this.delayChoiceRButton);
			this.timeoutOptionGroup.Controls.Add(this.waitForUserRButton);
			this.timeoutOptionGroup.Controls.Add(this.feedbackExpectedlabel);
			this.timeoutOptionGroup.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("timeoutOptionGroup.Dock")));
			this.timeoutOptionGroup.Enabled = ((bool)(resources.GetObject("timeoutOptionGroup.Enabled")));
			this.timeoutOptionGroup.Font = ((System.Drawing.Font)(resources.GetObject("timeoutOptionGroup.Font")));
			this.timeoutOptionGroup.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("timeoutOptionGroup.ImeMode")));
			this.timeoutOptionGroup.Location = ((System.Drawing.Point)(resources.GetObject("timeoutOptionGroup.Location")));
			this.timeoutOptionGroup.Name = "timeoutOptionGroup";
			this.timeoutOptionGroup.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("timeoutOptionGroup.RightToLeft")));
			this.timeoutOptionGroup.Size = ((System.Drawing.Size)(resources.GetObject("timeoutOptionGroup.Size")));
			this.timeoutOptionGroup.TabIndex = ((int)(resources.GetObject("timeoutOptionGroup.TabIndex")));
			this.timeoutOptionGroup.TabStop = false;
			this.timeoutOptionGroup.Text = resources.GetString("timeoutOptionGroup.Text");
			this.timeoutOptionGroup.Visible = ((bool)(resources.GetObject("timeoutOptionGroup.Visible")));
			// 
			// timeoutOptionComboBox
			// 
			this.timeoutOptionComboBox.AccessibleDescription = resources.GetString("timeoutOptionComboBox.AccessibleDescription");
			this.timeoutOptionComboBox.AccessibleName = resources.GetString("timeoutOptionComboBox.AccessibleName");
			this.timeoutOptionComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("timeoutOptionComboBox.Anchor")));
			this.timeoutOptionComboBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("timeoutOptionComboBox.BackgroundImage")));
			this.timeoutOptionComboBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("timeoutOptionComboBox.Dock")));
			this.timeoutOptionComboBox.Enabled = ((bool)(resources.GetObject("timeoutOptionComboBox.Enabled")));
			this.timeoutOptionComboBox.Font = ((System.Drawing.Font)(resources.GetObject("timeoutOptionComboBox.Font")));
			this.timeoutOptionComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("timeoutOptionComboBox.ImeMode")));
			this.timeoutOptionComboBox.IntegralHeight = ((bool)(resources.GetObject("timeoutOptionComboBox.IntegralHeight")));
			this.timeoutOptionComboBox.ItemHeight = ((int)(resources.GetObject("timeoutOptionComboBox.ItemHeight")));
			this.timeoutOptionComboBox.Location = ((System.Drawing.Point)(resources.GetObject("timeoutOptionComboBox.Location")));
			this.timeoutOptionComboBox.MaxDropDownItems = ((int)(resources.GetObject("timeoutOptionComboBox.MaxDropDownItems")));
			this.timeoutOptionComboBox.MaxLength = ((int)(resources.GetObject("timeoutOptionComboBox.MaxLength")));
			this.timeoutOptionComboBox.Name = "timeoutOptionComboBox";
			this.timeoutOptionComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("timeoutOptionComboBox.RightToLeft")));
			this.timeoutOptionComboBox.Size = ((System.Drawing.Size)(resources.GetObject("timeoutOptionComboBox.Size")));
			this.timeoutOptionComboBox.TabIndex = ((int)(resources.GetObject("timeoutOptionComboBox.TabIndex")));
			this.timeoutOptionComboBox.Text = resources.GetString("timeoutOptionComboBox.Text");
			this.timeoutOptionComboBox.Visible = ((bool)(resources.GetObject("timeoutOptionComboBox.Visible")));
			// 
			// delayTimeUnitComboBox
			// 
			this.delayTimeUnitComboBox.AccessibleDescription = resources.GetString("delayTimeUnitComboBox.AccessibleDescription");
			this.delayTimeUnitComboBox.AccessibleName = resources.GetString("delayTimeUnitComboBox.AccessibleName");
			this.delayTimeUnitComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("delayTimeUnitComboBox.Anchor")));
			this.delayTimeUnitComboBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("delayTimeUnitComboBox.BackgroundImage")));
			this.delayTimeUnitComboBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("delayTimeUnitComboBox.Dock")));
			this.delayTimeUnitComboBox.Enabled = ((bool)(resources.GetObject("delayTimeUnitComboBox.Enabled")));
			this.delayTimeUnitComboBox.Font = ((System.Drawing.Font)(resources.GetObject("delayTimeUnitComboBox.Font")));
			this.delayTimeUnitComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("delayTimeUnitComboBox.ImeMode")));
			this.delayTimeUnitComboBox.IntegralHeight = ((bool)(resources.GetObject("delayTimeUnitComboBox.IntegralHeight")));
			this.delayTimeUnitComboBox.ItemHeight = ((int)(resources.GetObject("delayTimeUnitComboBox.ItemHeight")));
			this.delayTimeUnitComboBox.Location = ((System.Drawing.Point)(resources.GetObject("delayTimeUnitComboBox.Location")));
			this.delayTimeUnitComboBox.MaxDropDownItems = ((int)(resources.GetObject("delayTimeUnitComboBox.MaxDropDownItems")));
			this.delayTimeUnitComboBox.MaxLength = ((int)(resources.GetObject("delayTimeUnitComboBox.MaxLength")));
			this.delayTimeUnitComboBox.Name = "delayTimeUnitComboBox";
			this.delayTimeUnitComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("delayTimeUnitComboBox.RightToLeft")));
			this.delayTimeUnitComboBox.Size = ((System.Drawing.Size)(resources.GetObject("delayTimeUnitComboBox.Size")));
			this.delayTimeUnitComboBox.TabIndex = ((int)(resources.GetObject("delayTimeUnitComboBox.TabIndex")));
			this.delayTimeUnitComboBox.Text = resources.GetString("delayTimeUnitComboBox.Text");
			this.delayTimeUnitComboBox.Visible = ((bool)(resources.GetObject("delayTimeUnitComboBox.Visible")));
			this.delayTimeUnitComboBox.SelectedIndexChanged += new System.EventHandler(this.delayTimeUnitComboBox_SelectedIndexChanged);
			// 
			// delayTimeoutUpDown
			// 
			this.delayTimeoutUpDown.AccessibleDescription = resources.GetString("delayTimeoutUpDown.AccessibleDescription");
			this.delayTimeoutUpDown.AccessibleName = resources.GetString("delayTimeoutUpDown.AccessibleName");
			this.delayTimeoutUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("delayTimeoutUpDown.Anchor")));
			this.delayTimeoutUpDown.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("delayTimeoutUpDown.Dock")));
			this.delayTimeoutUpDown.Enabled = ((bool)(resources.GetObject("delayTimeoutUpDown.Enabled")));
			this.delayTimeoutUpDown.Font = ((System.Drawing.Font)(resources.GetObject("delayTimeoutUpDown.Font")));
			this.delayTimeoutUpDown.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("delayTimeoutUpDown.ImeMode")));
			this.delayTimeoutUpDown.Location = ((System.Drawing.Point)(resources.GetObject("delayTimeoutUpDown.Location")));
			this.delayTimeoutUpDown.Name = "delayTimeoutUpDown";
			this.delayTimeoutUpDown.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("delayTimeoutUpDown.RightToLeft")));
			this.delayTimeoutUpDown.Size = ((System.Drawing.Size)(resources.GetObject("delayTimeoutUpDown.Size")));
			this.delayTimeoutUpDown.TabIndex = ((int)(resources.GetObject("delayTimeoutUpDown.TabIndex")));
			this.delayTimeoutUpDown.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("delayTimeoutUpDown.TextAlign")));
			this.delayTimeoutUpDown.ThousandsSeparator = ((bool)(resources.GetObject("delayTimeoutUpDown.ThousandsSeparator")));
			this.delayTimeoutUpDown.UpDownAlign = ((System.Windows.Forms.LeftRightAlignment)(resources.GetObject("delayTimeoutUpDown.UpDownAlign")));
			this.delayTimeoutUpDown.Visible = ((bool)(resources.GetObject("delayTimeoutUpDown.Visible")));
			// 
			// timeoutLabel
			// 
			this.timeoutLabel.AccessibleDescription = resources.GetString("timeoutLabel.AccessibleDescription");
			this.timeoutLabel.AccessibleName = resources.GetString("timeoutLabel.AccessibleName");
			this.timeoutLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("timeoutLabel.Anchor")));
			this.timeoutLabel.AutoSize = ((bool)(resources.GetObject("timeoutLabel.AutoSize")));
			this.timeoutLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("timeoutLabel.Dock")));
			this.timeoutLabel.Enabled = ((bool)(resources.GetObject("timeoutLabel.Enabled")));
			this.timeoutLabel.Font = ((System.Drawing.Font)(resources.GetObject("timeoutLabel.Font")));
			this.timeoutLabel.Image = ((System.Drawing.Image)(resources.GetObject("timeoutLabel.Image")));
			this.timeoutLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("timeoutLabel.ImageAlign")));
			this.timeoutLabel.ImageIndex = ((int)(resources.GetObject("timeoutLabel.ImageIndex")));
			this.timeoutLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("timeoutLabel.ImeMode")));
			this.timeoutLabel.Location = ((System.Drawing.Point)(resources.GetObject("timeoutLabel.Location")));
			this.timeoutLabel.Name = "timeoutLabel";
			this.timeoutLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("timeoutLabel.RightToLeft")));
			this.timeoutLabel.Size = ((System.Drawing.Size)(resources.GetObject("timeoutLabel.Size")));
			this.timeoutLabel.TabIndex = ((int)(resources.GetObject("timeoutLabel.TabIndex")));
			this.timeoutLabel.Text = resources.GetString("timeoutLabel.Text");
			this.timeoutLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("timeoutLabel.TextAlign")));
			this.timeoutLabel.Visible = ((bool)(resources.GetObject("timeoutLabel.Visible")));
			this.timeoutLabel.Click += new System.EventHandler(this.timeoutLabel_Click);
			// 
			// waitForUserNote
			// 
			this.waitForUserNote.AccessibleDescription = resources.GetString("waitForUserNote.AccessibleDescription");
			this.waitForUserNote.AccessibleName = resources.GetString("waitForUserNote.AccessibleName");
			this.waitForUserNote.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("waitForUserNote.Anchor")));
			this.waitForUserNote.AutoSize = ((bool)(resources.GetObject("waitForUserNote.AutoSize")));
			this.waitForUserNote.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("waitForUserNote.Dock")));
			this.waitForUserNote.Enabled = ((bool)(resources.GetObject("waitForUserNote.Enabled")));
			this.waitForUserNote.Font = ((System.Drawing.Font)(resources.GetObject("waitForUserNote.Font")));
			this.waitForUserNote.Image = ((System.Drawing.Image)(resources.GetObject("waitForUserNote.Image")));
			this.waitForUserNote.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("waitForUserNote.ImageAlign")));
			this.waitForUserNote.ImageIndex = ((int)(resources.GetObject("waitForUserNote.ImageIndex")));
			this.waitForUserNote.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("waitForUserNote.ImeMode")));
			this.waitForUserNote.Location = ((System.Drawing.Point)(resources.GetObject("waitForUserNote.Location")));
			this.waitForUserNote.Name = "waitForUserNote";
			this.waitForUserNote.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("waitForUserNote.RightToLeft")));
			this.waitForUserNote.Size = ((System.Drawing.Size)(resources.GetObject("waitForUserNote.Size")));
			this.waitForUserNote.TabIndex = ((int)(resources.GetObject("waitForUserNote.TabIndex")));
			this.waitForUserNote.Text = resources.GetString("waitForUserNote.Text");
			this.waitForUserNote.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("waitForUserNote.TextAlign")));
			this.waitForUserNote.Visible = ((bool)(resources.GetObject("waitForUserNote.Visible")));
			// 
			// delayChoiceRButton
			// 
			this.delayChoiceRButton.AccessibleDescription = resources.GetString("delayChoiceRButton.AccessibleDescription");
			this.delayChoiceRButton.AccessibleName = resources.GetString("delayChoiceRButton.AccessibleName");
			this.delayChoiceRButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("delayChoiceRButton.Anchor")));
			this.delayChoiceRButton.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("delayChoiceRButton.Appearance")));
			this.delayChoiceRButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("delayChoiceRButton.BackgroundImage")));
			this.delayChoiceRButton.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("delayChoiceRButton.CheckAlign")));
			this.delayChoiceRButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("delayChoiceRButton.Dock")));
			this.delayChoiceRButton.Enabled = ((bool)(resources.GetObject("delayChoiceRButton.Enabled")));
			this.delayChoiceRButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("delayChoiceRButton.FlatStyle")));
			this.delayChoiceRButton.Font = ((System.Drawing.Font)(resources.GetObject("delayChoiceRButton.Font")));
			this.delayChoiceRButton.Image = ((System.Drawing.Image)(resources.GetObject("delayChoiceRButton.Image")));
			this.delayChoiceRButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("delayChoiceRButton.ImageAlign")));
			this.delayChoiceRButton.ImageIndex = ((int)(resources.GetObject("delayChoiceRButton.ImageIndex")));
			this.delayChoiceRButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("delayChoiceRButton.ImeMode")));
			this.delayChoiceRButton.Location = ((System.Drawing.Point)(resources.GetObject("delayChoiceRButton.Location")));
			this.delayChoiceRButton.Name = "delayChoiceRButton";
			this.delayChoiceRButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("delayChoiceRButton.RightToLeft")));
			this.delayChoiceRButton.Size = ((System.Drawing.Size)(resources.GetObject("delayChoiceRButton.Size")));
			this.delayChoiceRButton.TabIndex = ((int)(resources.GetObject("delayChoiceRButton.TabIndex")));
			this.delayChoiceRButton.Text = resources.GetString("delayChoiceRButton.Text");
			this.delayChoiceRButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("delayChoiceRButton.TextAlign")));
			this.delayChoiceRButton.Visible = ((bool)(resources.GetObject("delayChoiceRButton.Visible")));
			// 
			// waitForUserRButton
			// 
			this.waitForUserRButton.AccessibleDescription = resources.GetString("waitForUserRButton.AccessibleDescription");
			this.waitForUserRButton.AccessibleName = resources.GetString("waitForUserRButton.AccessibleName");
			this.waitForUserRButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("waitForUserRButton.Anchor")));
			this.waitForUserRButton.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("waitForUserRButton.Appearance")));
			this.waitForUserRButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("waitForUserRButton.BackgroundImage")));
			this.waitForUserRButton.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("waitForUserRButton.CheckAlign")));
			this.waitForUserRButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("waitForUserRButton.Dock")));
			this.waitForUserRButton.Enabled = ((bool)(resources.GetObject("waitForUserRButton.Enabled")));
			this.waitForUserRButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("waitForUserRButton.FlatStyle")));
			this.waitForUserRButton.Font = ((System.Drawing.Font)(resources.GetObject("waitForUserRButton.Font")));
			this.waitForUserRButton.Image = ((System.Drawing.Image)(resources.GetObject("waitForUserRButton.Image")));
			this.waitForUserRButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("waitForUserRButton.ImageAlign")));
			this.waitForUserRButton.ImageIndex = ((int)(resources.GetObject("waitForUserRButton.ImageIndex")));
			this.waitForUserRButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("waitForUserRButton.ImeMode")));
			this.waitForUserRButton.Location = ((System.Drawing.Point)(resources.GetObject("waitForUserRButton.Location")));
			this.waitForUserRButton.Name = "waitForUserRButton";
			this.waitForUserRButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("waitForUserRButton.RightToLeft")));
			this.waitForUserRButton.Size = ((System.Drawing.Size)(resources.GetObject("waitForUserRButton.Size")));
			this.waitForUserRButton.TabIndex = ((int)(resources.GetObject("waitForUserRButton.TabIndex")));
			this.waitForUserRButton.Text = resources.GetString("waitForUserRButton.Text");
			this.waitForUserRButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("waitForUserRButton.TextAlign")));
			this.waitForUserRButton.Visible = ((bool)(resources.GetObject("waitForUserRButton.Visible")));
			this.waitForUserRButton.CheckedChanged += new System.EventHandler(this.waitForUserRButton_CheckedChanged);
			// 
			// feedbackExpectedlabel
			// 
			this.feedbackExpectedlabel.AccessibleDescription = resources.GetString("feedbackExpectedlabel.AccessibleDescription");
			this.feedbackExpectedlabel.AccessibleName = resources.GetString("feedbackExpectedlabel.AccessibleName");
			this.feedbackExpectedlabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("feedbackExpectedlabel.Anchor")));
			this.feedbackExpectedlabel.AutoSize = ((bool)(resources.GetObject("feedbackExpectedlabel.AutoSize")));
			this.feedbackExpectedlabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("feedbackExpectedlabel.Dock")));
			this.feedbackExpectedlabel.Enabled = ((bool)(resources.GetObject("feedbackExpectedlabel.Enabled")));
			this.feedbackExpectedlabel.Font = ((System.Drawing.Font)(resources.GetObject("feedbackExpectedlabel.Font")));
			this.feedbackExpectedlabel.Image = ((System.Drawing.Image)(resources.GetObject("feedbackExpectedlabel.Image")));
			this.feedbackExpectedlabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("feedbackExpectedlabel.ImageAlign")));
			this.feedbackExpectedlabel.ImageIndex = ((int)(resources.GetObject("feedbackExpectedlabel.ImageIndex")));
			this.feedbackExpectedlabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("feedbackExpectedlabel.ImeMode")));
			this.feedbackExpectedlabel.Location = ((System.Drawing.Point)(resources.GetObject("feedbackExpectedlabel.Location")));
			this.feedbackExpectedlabel.Name = "feedbackExpectedlabel";
			this.feedbackExpectedlabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("feedbackExpectedlabel.RightToLeft")));
			this.feedbackExpectedlabel.Size = ((System.Drawing.Size)(resources.GetObject("feedbackExpectedlabel.Size")));
			this.feedbackExpectedlabel.TabIndex = ((int)(resources.GetObject("feedbackExpectedlabel.TabIndex")));
			this.feedbackExpectedlabel.Text = resources.GetString("feedbackExpectedlabel.Text");
			this.feedbackExpectedlabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("feedbackExpectedlabel.TextAlign")));
			this.feedbackExpectedlabel.Visible = ((bool)(resources.GetObject("feedbackExpectedlabel.Visible")));
			// 
			// Deferral
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.timeoutOptionGroup);
			this.Controls.Add(this.groupBoxDeferralLimits);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "Deferral";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.groupBoxDeferralLimits.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numberTimesUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.deployTimeUpDown)).EndInit();
			this.timeoutOptionGroup.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.delayTimeoutUpDown)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Need to re-localize at run time when we change languages.
		/// </summary>
		protected void LocalizeComponent()
		{
			// Replaces resource-file texts with L10n strings; OnLoad calls this first because its
			// item searches below need the combo lists filled.
			this.groupBoxDeferralLimits.Text = L10n.GetString("DeferralOptions.DeferralLimits");
			this.labelDeferralTimePeriodTitle.Text = L10n.GetString("DeferralOptions.TimeForUserDelay");
			this.checkBoxLimitDeferrral.Text = L10n.GetString("CheckBox.LimitDeferrals");
			this.numberTimesLabel.Text = L10n.GetString("DeployAdmin.AllowDelay.UserSelects.NumberTimes");

			// User Interface text
			this.timeoutOptionGroup.Text = L10n.GetString("Timeout.Name");
			this.feedbackExpectedlabel.Text = L10n.GetString("Timeout.FeedbackLabel");
			this.waitForUserRButton.Text = L10n.GetString("Timeout.WaitResponse");
			this.waitForUserNote.Text = L10n.GetString("Timeout.WaitResponse.Note");
			this.timeoutLabel.Text = L10n.GetString("Timeout.Deferral.Label");

			// Items are cleared before refilling so that repeated calls do not duplicate entries.
			deployTimeUnitComboBox.Items.Clear();
			foreach (TimeoutPeriod p in TimeoutPeriod.GetPeriods())
			{
				// The manager's snooze period must be something other than SECONDS. Otherwise
				// OnLoad finds no matching item, no item is selected, and OnOk's cast yields null,
				// so the save returns false.
				if (p.Timeout != TIMEOUT_PERIOD.SECONDS)	// no seconds in this cbox
					this.deployTimeUnitComboBox.Items.Add(p);
			}

			this.delayTimeUnitComboBox.Items.Clear();
			foreach(TimeoutPeriod p in TimeoutPeriod.GetPeriods())
			{
				this.delayTimeUnitComboBox.Items.Add(p);
			}

			// OnLoad matches these items by Action, not by position, so this order only affects
			// what is displayed.
			this.timeoutOptionComboBox.Items.Clear();
			this.timeoutOptionComboBox.Items.Add(
				new TimeoutActionSelection(TimeoutAction.CANCEL));
			this.timeoutOptionComboBox.Items.Add(
				new TimeoutActionSelection(TimeoutAction.FORCE));
			this.timeoutOptionComboBox.Items.Add(
				new TimeoutActionSelection(TimeoutAction.DEFER));

			this.delayTimeUnitComboBox.Items.Clear();
			foreach(TimeoutPeriod p in TimeoutPeriod.GetPeriods())
			{
				this.delayTimeUnitComboBox.Items.Add(p);
			}
		}

		/// <summary>
		/// This is called by the DMContainer to illustrate the panel.
		/// Each panel shows its controls.
		/// </summary>
		public override void ShowPanel()
		{
			// PanelManager must be a DeliveryMethodManager; otherwise the as-cast yields null and
			// the next line throws.
			DeliveryMethodManager manager = this.PanelManager as DeliveryMethodManager;

			deployTimeUpDown.Enabled = manager.UserDeferralEnabled;
			deployTimeUnitComboBox.Enabled = manager.UserDeferralEnabled;
			numberTimesUpDown.Enabled = manager.UserDeferralEnabled;
			checkBoxLimitDeferrral.Enabled = manager.UserDeferralEnabled;
			waitForUserRButton.Enabled = manager.UserDeferralEnabled;
			waitForUserNote.Enabled = manager.UserDeferralEnabled;
			delayChoiceRButton.Enabled = manager.UserDeferralEnabled;
			timeoutOptionComboBox.Enabled = manager.UserDeferralEnabled;
			timeoutLabel.Enabled = manager.UserDeferralEnabled;
			delayTimeoutUpDown.Enabled = manager.UserDeferralEnabled;
			delayTimeUnitComboBox.Enabled = manager.UserDeferralEnabled;

			// The handlers run after the blanket enabling above so that their narrower rules win.
			// waitForUserRButton_CheckedChanged ignores UserDeferralEnabled, so it is called only
			// when deferral is on; otherwise it would re-enable the timeout controls.
			if (manager.UserDeferralEnabled)
				waitForUserRButton_CheckedChanged(null, null);

			// This runs in both cases because it combines both flags itself; with deferral off it
			// disables the count box and its label.
			checkBoxLimitDeferrral_CheckedChanged(null, null);
			
			
			Show();
		}

		/// <summary>
		/// Sets the min, max and increment of the deployTimeUpDown NumericUpDown control
		/// </summary>
		protected void SetDeployTimeUpDownRange()
		{
			// Reads the current DeferralSnoozeTimePeriod, which
			// deployTimeUnitComboBox_SelectedIndexChanged updates before calling this.
			DeliveryMethodManager manager = this.PanelManager as DeliveryMethodManager;
			this.deployTimeUpDown.Increment = manager.DeferralSnoozeTimeRange.Increment;
			// For MINUTES the floor is fixed at 10, whatever the range says. For example, a range
			// of 1..60 gives 10..60 in minutes but 1..60 for any other period.
			if(TIMEOUT_PERIOD.MINUTES == manager.DeferralSnoozeTimePeriod)
				this.deployTimeUpDown.Minimum = 10;
			else
			this.deployTimeUpDown.Minimum = manager.DeferralSnoozeTimeRange.Minimum;
			this.deployTimeUpDown.Maximum = manager.DeferralSnoozeTimeRange.Maximum;
		}

		/// <summary>
		/// Sets the min, max and increment of the delayTimeoutUpDown NumericUpDown control
		/// </summary>
		protected void SetDelayTimeUpDownRange()
		{
			// Unlike the snooze range, this ignores the selected period and always uses the
			// manager's range as given.
			DeliveryMethodManager manager = this.PanelManager as DeliveryMethodManager;
			this.delayTimeoutUpDown.Increment = manager.CustomMessageTimeoutRange.Increment;
			this.delayTimeoutUpDown.Minimum = manager.CustomMessageTimeoutRange.Minimum;
			this.delayTimeoutUpDown.Maximum = manager.CustomMessageTimeoutRange.Maximum;
		}

		/// <summary>
		/// Get Edit defaults
		/// </summary>
		/// <returns>bool</returns>
		public override bool OnLoad()
		{
			// Any exception in loading is logged through Trace and reported as false instead of
			// propagating.
			try
			{
				LocalizeComponent();
				DeliveryMethodManager manager = this.PanelManager as DeliveryMethodManager;

				// The range must come first because NumericUpDown throws
				// ArgumentOutOfRangeException when Value falls outside Minimum..Maximum.
				SetDeployTimeUpDownRange();
				deployTimeUpDown.Value = manager.DeferralSnoozeTime;

				foreach( object o in deployTimeUnitComboBox.Items)
				{
					TimeoutPeriod tp = o as TimeoutPeriod;
					if (tp.Timeout == manager.DeferralSnoozeTimePeriod)
					{
						// Selecting an item raises deployTimeUnitComboBox_SelectedIndexChanged.
						// That handler writes the same period back to the manager and recomputes
						// the range.
						deployTimeUnitComboBox.SelectedItem = o;
						break;
					}
				}

				// Range before value, for the same reason as the snooze control.
				numberTimesUpDown.Increment = manager.MaximumNumberOfDeferralsRange.Increment;
				numberTimesUpDown.Minimum = manager.MaximumNumberOfDeferralsRange.Minimum;
				numberTimesUpDown.Maximum = manager.MaximumNumberOfDeferralsRange.Maximum;
				numberTimesUpDown.Value = manager.MaximumNumberOfDeferrals;

				// Setting Checked raises checkBoxLimitDeferrral_CheckedChanged, which updates
				// whether the count box is enabled.
				checkBoxLimitDeferrral.Checked = !manager.UnlimitedDeferrals;

				// Both buttons are set explicitly rather than relying on the group box to clear
				// the other one.
				waitForUserRButton.Checked = manager.WaitForUserResponse;
				delayChoiceRButton.Checked = !manager.WaitForUserResponse;

				foreach(object o in timeoutOptionComboBox.Items)
				{
					// Every item in this list is a TimeoutActionSelection, so the cast cannot
					// yield null here. If no action matches, nothing is selected.
					if (manager.DefaultTimeoutAction == (o as TimeoutActionSelection).Action)
					{
						timeoutOptionComboBox.SelectedItem = o;
						break;
					}
				}

				// The range is set before the value, and the unit selection below triggers the
				// handler, which recomputes this same range.
				SetDelayTimeUpDownRange();
				delayTimeoutUpDown.Value = manager.CustomMessageTimeout;

				foreach(object o in delayTimeUnitComboBox.Items)
				{
					TimeoutPeriod tp = o as TimeoutPeriod;
					if (tp.Timeout == manager.CustomMessageTimeoutPeriod)
					{
						delayTimeUnitComboBox.SelectedItem = o;
						break;
					}
				}

				return true;
			}
			catch(Exception e)
			{
				Trace.WriteLine("Exception loading " + this.ToString() + " options " + e.Message);
				return false;
			}


		}

		/// <summary>
		/// Save changes to manager
		/// </summary>
		/// <returns>true if succesful, false otherwise</returns>
		public override bool OnOk()
		{
			try
			{
				DeliveryMethodManager manager = this.PanelManager as DeliveryMethodManager;

				// NumericUpDown.Value is a decimal, so it is converted to int for the manager.
				manager.DeferralSnoozeTime = System.Convert.ToInt32(deployTimeUpDown.Value);
				manager.DeferralSnoozeTimePeriod = (deployTimeUnitComboBox.SelectedItem as TimeoutPeriod).Timeout;

				// When the box is unchecked, whatever the count control shows is discarded in
				// favour of 0.
				if (checkBoxLimitDeferrral.Checked)
				{
					manager.MaximumNumberOfDeferrals = System.Convert.ToInt32(numberTimesUpDown.Value);
				}
				else
				{
					//0 represents unlimited deferrals
					manager.MaximumNumberOfDeferrals = 0;
				}

				//save the actions and waits
				manager.WaitForUserResponse = waitForUserRButton.Checked;
				// When waiting for the user, the action and timeout value stay as they were in the
				// manager. The timeout period may already have changed, because
				// delayTimeUnitComboBox_SelectedIndexChanged writes it on every selection.
				if(!waitForUserRButton.Checked)
				{
					TimeoutActionSelection action = timeoutOptionComboBox.SelectedItem as TimeoutActionSelection;
					manager.DefaultTimeoutAction = action.Action;

					manager.CustomMessageTimeoutPeriod = (delayTimeUnitComboBox.SelectedItem as TimeoutPeriod).Timeout;
					manager.CustomMessageTimeout = System.Convert.ToInt32(delayTimeoutUpDown.Value);
				}

				return true;	
			}
			catch(Exception e)
			{
				Trace.WriteLine("Exception storing " + this.ToString() + " options " + e.Message);
				return false;
			}
		}

		private void timeoutLabel_Click(object sender, EventArgs e)
		{

		}


		/// <summary>
		/// Identifies the help topic for this page.
		/// </summary>
		public override WinConsole.Help.HelpIDs  HelpID
		{
			get
			{
				return HelpIDs.TASK_DELIVERY_METHOD_DEFERRAL;
			}
		}

		/// <summary>
		/// Looked up through L10n on every read, so the node text follows the current language.
		/// </summary>
		public override string TreeNodeName
		{
			get
			{
				return L10n.GetString("Deferral.Name");
			}
		}

		/// <summary>
		/// Toggles only the snooze and count controls; the timeout controls are left alone.
		/// </summary>
		private void EnableMessageTimeout(bool enabled)
		{
			this.deployTimeUpDown.Enabled = enabled;
			this.deployTimeUnitComboBox.Enabled = enabled;
			this.numberTimesUpDown.Enabled = enabled;
		}



		/// <summary>
		/// Re-syncs those controls with the manager's UserDeferralEnabled flag.
		/// </summary>
		private void userSelectionCheck_Click(object sender, System.EventArgs e)
		{
			DeliveryMethodManager manager = this.PanelManager as DeliveryMethodManager;
			EnableMessageTimeout(manager.UserDeferralEnabled);
		}

		/// <summary>
		/// The action, timeout value and unit are editable only when the delay choice is selected.
		/// </summary>
		private void waitForUserRButton_CheckedChanged(object sender, System.EventArgs e)
		{
			timeoutOptionComboBox.Enabled = !waitForUserRButton.Checked;
			delayTimeoutUpDown.Enabled = !waitForUserRButton.Checked;
			delayTimeUnitComboBox.Enabled = !waitForUserRButton.Checked;
		}

		/// <summary>
		/// Writes the period to the manager immediately rather than in OnOk, then recomputes the
		/// range. For example, switching to minutes raises the minimum to 10.
		/// </summary>
		private void deployTimeUnitComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			DeliveryMethodManager manager = this.PanelManager as DeliveryMethodManager;
			manager.DeferralSnoozeTimePeriod = (deployTimeUnitComboBox.SelectedItem as TimeoutPeriod).Timeout;
			SetDeployTimeUpDownRange();
		}

		/// <summary>
		/// As with the snooze unit, the period reaches the manager as soon as the selection
		/// changes.
		/// </summary>
		private void delayTimeUnitComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			DeliveryMethodManager manager = this.PanelManager as DeliveryMethodManager;
			manager.CustomMessageTimeoutPeriod =
				(delayTimeUnitComboBox.SelectedItem as TimeoutPeriod).Timeout;
			SetDelayTimeUpDownRange();
		}

		/// <summary>
		/// The count controls need both deferral to be enabled in the manager and the limit box to
		/// be checked.
		/// </summary>
		private void checkBoxLimitDeferrral_CheckedChanged(object sender, EventArgs e)
		{
			DeliveryMethodManager manager = this.PanelManager as DeliveryMethodManager;
			numberTimesUpDown.Enabled = 
				manager.UserDeferralEnabled && checkBoxLimitDeferrral.Checked;
			numberTimesLabel.Enabled = 
				manager.UserDeferralEnabled && checkBoxLimitDeferrral.Checked;
		}

		//helper class for the timeout selection combo box.
		private class TimeoutActionSelection
		{
			/// <summary>
			/// The combo box displays each item through ToString, so this wrapper pairs the action
			/// with its localized text.
			/// </summary>
			private TimeoutAction _action;

			public TimeoutActionSelection(TimeoutAction act)
			{
				_action = act;
			}

			public override string ToString()
			{
				switch(_action)
				{
					case TimeoutAction.CANCEL:
						return L10n.GetString("Timeout.Cancel");
					case TimeoutAction.FORCE:
						return L10n.GetString("Timeout.Deploy");
					case TimeoutAction.DEFER:
					// Any action not listed above is shown with the delay text.
					default:
						return L10n.GetString("Timeout.Delay");
				}
			}

			public TimeoutAction Action
			{
				get
				{
					return _action;
				}
			}
		}
	}
}
