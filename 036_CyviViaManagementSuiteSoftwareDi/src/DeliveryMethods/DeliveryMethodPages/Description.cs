/*
 * Turns the delivery method held as PanelManager into the content of this tab and back again.
 * OnLoad localizes the labels, fills the controls from the DeliveryMethodManager and builds the
 * owner list. OnOk writes the description and the chosen owner back, then validates them. The push
 * limit is read and checked only when the manager supports it; otherwise its controls are hidden.
 * OnOk returns false on any validation message or exception, which keeps the tab open.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Resources;
    using System.Data;
    using System.Diagnostics;
    using System.Windows.Forms;
    using CyviVia.ManagementSuite.PanelObjectInterface;
	using CyviVia.ManagementSuite.SoftwareDistribution.Business;
	using WC = CyviVia.ManagementSuite.WinConsole;
	using WH = CyviVia.ManagementSuite.WinConsole.Help;
    using CyviVia.ManagementSuite;

	// Base description tab for all delivery methods.  Includes
	//	description edit and delivery method type
	[System.ComponentModel.DesignerCategory("UserControl")]
	public class Description : CyviVia.ManagementSuite.PanelObjectInterface.PanelObject
	{
		private System.Windows.Forms.Label helpLabel;
		private System.Windows.Forms.Label descriptionLabel;
		private System.Windows.Forms.TextBox descriptionTextBox;
		private System.Windows.Forms.Label deliveryMethodLabel;
		private System.Windows.Forms.Label typeLabel;
		private System.Windows.Forms.Label pushDistLimitLabel;
		private System.Windows.Forms.NumericUpDown pushDistLimitNumericUpDown;
		/// <summary>
		/// Shows validation text beside the description box and the push limit box; OnOk sets it,
		/// and an empty message clears the icon.
		/// </summary>
		private System.Windows.Forms.ErrorProvider errorProvider;
		private System.Windows.Forms.ComboBox ownerComboBox;
		private System.Windows.Forms.Label ownerLabel;
		private System.ComponentModel.Container components;

		public Description()
		{
			InitializeComponent();
		}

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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Description));
            this.helpLabel = new System.Windows.Forms.Label();
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.descriptionTextBox = new System.Windows.Forms.TextBox();
            this.deliveryMethodLabel = new System.Windows.Forms.Label();
            this.typeLabel = new System.Windows.Forms.Label();
            this.pushDistLimitLabel = new System.Windows.Forms.Label();
            this.pushDistLimitNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.errorProvider = new System.Windows.Forms.ErrorProvider();
            this.ownerComboBox = new System.Windows.Forms.ComboBox();
            this.ownerLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pushDistLimitNumericUpDown)).BeginInit();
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
            this.errorProvider.SetError(this.helpLabel, resources.GetString("helpLabel.Error"));
            this.helpLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.helpLabel.Font = ((System.Drawing.Font)(resources.GetObject("helpLabel.Font")));
            this.errorProvider.SetIconAlignment(this.helpLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("helpLabel.IconAlignment"))));
            this.errorProvider.SetIconPadding(this.helpLabel, ((int)(resources.GetObject("helpLabel.IconPadding"))));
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
            // descriptionLabel
            // 
            this.descriptionLabel.AccessibleDescription = resources.GetString("descriptionLabel.AccessibleDescription");
            this.descriptionLabel.AccessibleName = resources.GetString("descriptionLabel.AccessibleName");
            this.descriptionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("descriptionLabel.Anchor")));
            this.descriptionLabel.AutoSize = ((bool)(resources.GetObject("descriptionLabel.AutoSize")));
            this.descriptionLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("descriptionLabel.Dock")));
            this.descriptionLabel.Enabled = ((bool)(resources.GetObject("descriptionLabel.Enabled")));
            this.errorProvider.SetError(this.descriptionLabel, resources.GetString("descriptionLabel.Error"));
            this.descriptionLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.descriptionLabel.Font = ((System.Drawing.Font)(resources.GetObject("descriptionLabel.Font")));
            this.errorProvider.SetIconAlignment(this.descriptionLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("descriptionLabel.IconAlignment"))));
            this.errorProvider.SetIconPadding(this.descriptionLabel, ((int)(resources.GetObject("descriptionLabel.IconPadding"))));
            this.descriptionLabel.Image = ((System.Drawing.Image)(resources.GetObject("descriptionLabel.Image")));
            this.descriptionLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("descriptionLabel.ImageAlign")));
            this.descriptionLabel.ImageIndex = ((int)(resources.GetObject("descriptionLabel.ImageIndex")));
            this.descriptionLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("descriptionLabel.ImeMode")));
            this.descriptionLabel.Location = ((System.Drawing.Point)(resources.GetObject("descriptionLabel.Location")));
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("descriptionLabel.RightToLeft")));
            this.descriptionLabel.Size = ((System.Drawing.Size)(resources.GetObject("descriptionLabel.Size")));
            this.descriptionLabel.TabIndex = ((int)(resources.GetObject("descriptionLabel.TabIndex")));
            this.descriptionLabel.Text = resources.GetString("descriptionLabel.Text");
            this.descriptionLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("descriptionLabel.TextAlign")));
            this.descriptionLabel.Visible = ((bool)(resources.GetObject("descriptionLabel.Visible")));
            // 
            // descriptionTextBox
            // 
            this.descriptionTextBox.AccessibleDescription = resources.GetString("descriptionTextBox.AccessibleDescription");
            this.descriptionTextBox.AccessibleName = resources.GetString("descriptionTextBox.AccessibleName");
            this.descriptionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("descriptionTextBox.Anchor")));
            this.descriptionTextBox.AutoSize = ((bool)(resources.GetObject("descriptionTextBox.AutoSize")));
            this.descriptionTextBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("descriptionTextBox.BackgroundImage")));
            this.descriptionTextBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("descriptionTextBox.Dock")));
            this.descriptionTextBox.Enabled = ((bool)(resources.GetObject("descriptionTextBox.Enabled")));
            this.errorProvider.SetError(this.descriptionTextBox, resources.GetString("descriptionTextBox.Error"));
            this.descriptionTextBox.Font = ((System.Drawing.Font)(resources.GetObject("descriptionTextBox.Font")));
            this.errorProvider.SetIconAlignment(this.descriptionTextBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("descriptionTextBox.IconAlignment"))));
            this.errorProvider.SetIconPadding(this.descriptionTextBox, ((int)(resources.GetObject("descriptionTextBox.IconPadding"))));
            this.descriptionTextBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("descriptionTextBox.ImeMode")));
            this.descriptionTextBox.Location = ((System.Drawing.Point)(resources.GetObject("descriptionTextBox.Location")));
            this.descriptionTextBox.MaxLength = ((int)(resources.GetObject("descriptionTextBox.MaxLength")));
            this.descriptionTextBox.Multiline = ((bool)(resources.GetObject("descriptionTextBox.Multiline")));
            this.descriptionTextBox.Name = "descriptionTextBox";
            this.descriptionTextBox.PasswordChar = ((char)(resources.GetObject("descriptionTextBox.PasswordChar")));
            this.descriptionTextBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("descriptionTextBox.RightToLeft")));
            this.descriptionTextBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("descriptionTextBox.ScrollBars")));
            this.descriptionTextBox.Size = ((System.Drawing.Size)(resources.GetObject("descriptionTextBox.Size")));
            this.descriptionTextBox.TabIndex = ((int)(resources.GetObject("descriptionTextBox.TabIndex")));
            this.descriptionTextBox.Text = resources.GetString("descriptionTextBox.Text");
            this.descriptionTextBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("descriptionTextBox.TextAlign")));
            this.descriptionTextBox.Visible = ((bool)(resources.GetObject("descriptionTextBox.Visible")));
            this.descriptionTextBox.WordWrap = ((bool)(resources.GetObject("descriptionTextBox.WordWrap")));
            // 
            // deliveryMethodLabel
            // 
            this.deliveryMethodLabel.AccessibleDescription = resources.GetString("deliveryMethodLabel.AccessibleDescription");
            this.deliveryMethodLabel.AccessibleName = resources.GetString("deliveryMethodLabel.AccessibleName");
            this.deliveryMethodLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("deliveryMethodLabel.Anchor")));
            this.deliveryMethodLabel.AutoSize = ((bool)(resources.GetObject("deliveryMethodLabel.AutoSize")));
            this.deliveryMethodLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("deliveryMethodLabel.Dock")));
            this.deliveryMethodLabel.Enabled = ((bool)(resources.GetObject("deliveryMethodLabel.Enabled")));
            this.errorProvider.SetError(this.deliveryMethodLabel, resources.GetString("deliveryMethodLabel.Error"));
            this.deliveryMethodLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.deliveryMethodLabel.Font = ((System.Drawing.Font)(resources.GetObject("deliveryMethodLabel.Font")));
            this.errorProvider.SetIconAlignment(this.deliveryMethodLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("deliveryMethodLabel.IconAlignment"))));
            this.errorProvider.SetIconPadding(this.deliveryMethodLabel, ((int)(resources.GetObject("deliveryMethodLabel.IconPadding"))));
            this.deliveryMethodLabel.Image = ((System.Drawing.Image)(resources.GetObject("deliveryMethodLabel.Image")));
            this.deliveryMethodLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("deliveryMethodLabel.ImageAlign")));
            this.deliveryMethodLabel.ImageIndex = ((int)(resources.GetObject("deliveryMethodLabel.ImageIndex")));
            this.deliveryMethodLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("deliveryMethodLabel.ImeMode")));
            this.deliveryMethodLabel.Location = ((System.Drawing.Point)(resources.GetObject("deliveryMethodLabel.Location")));
            this.deliveryMethodLabel.Name = "deliveryMethodLabel";
            this.deliveryMethodLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("deliveryMethodLabel.RightToLeft")));
            this.deliveryMethodLabel.Size = ((System.Drawing.Size)(resources.GetObject("deliveryMethodLabel.Size")));
            this.deliveryMethodLabel.TabIndex = ((int)(resources.GetObject("deliveryMethodLabel.TabIndex")));
            this.deliveryMethodLabel.Text = resources.GetString("deliveryMethodLabel.Text");
            this.deliveryMethodLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("deliveryMethodLabel.TextAlign")));
            this.deliveryMethodLabel.Visible = ((bool)(resources.GetObject("deliveryMethodLabel.Visible")));
            // 
            // typeLabel
            // 
            this.typeLabel.AccessibleDescription = resources.GetString("typeLabel.AccessibleDescription");
            this.typeLabel.AccessibleName = resources.GetString("typeLabel.AccessibleName");
            this.typeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("typeLabel.Anchor")));
            this.typeLabel.AutoSize = ((bool)(resources.GetObject("typeLabel.AutoSize")));
            this.typeLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("typeLabel.Dock")));
            this.typeLabel.Enabled = ((bool)(resources.GetObject("typeLabel.Enabled")));
            this.errorProvider.SetError(this.typeLabel, resources.GetString("typeLabel.Error"));
            this.typeLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.typeLabel.Font = ((System.Drawing.Font)(resources.GetObject("typeLabel.Font")));
            this.errorProvider.SetIconAlignment(this.typeLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("typeLabel.IconAlignment"))));
            this.errorProvider.SetIconPadding(this.typeLabel, ((int)(resources.GetObject("typeLabel.IconPadding"))));
            this.typeLabel.Image = ((System.Drawing.Image)(resources.GetObject("typeLabel.Image")));
            this.typeLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("typeLabel.ImageAlign")));
            this.typeLabel.ImageIndex = ((int)(resources.GetObject("typeLabel.ImageIndex")));
            this.typeLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("typeLabel.ImeMode")));
            this.typeLabel.Location = ((System.Drawing.Point)(resources.GetObject("typeLabel.Location")));
            this.typeLabel.Name = "typeLabel";
            this.typeLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("typeLabel.RightToLeft")));
            this.typeLabel.Size = ((System.Drawing.Size)(resources.GetObject("typeLabel.Size")));
            this.typeLabel.TabIndex = ((int)(resources.GetObject("typeLabel.TabIndex")));
            this.typeLabel.Text = resources.GetString("typeLabel.Text");
            this.typeLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("typeLabel.TextAlign")));
            this.typeLabel.Visible = ((bool)(resources.GetObject("typeLabel.Visible")));
            // 
            // pushDistLimitLabel
            // 
            this.pushDistLimitLabel.AccessibleDescription = resources.GetString("pushDistLimitLabel.AccessibleDescription");
            this.pushDistLimitLabel.AccessibleName = resources.GetString("pushDistLimitLabel.AccessibleName");
            this.pushDistLimitLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("pushDistLimitLabel.Anchor")));
            this.pushDistLimitLabel.AutoSize = ((bool)(resources.GetObject("pushDistLimitLabel.AutoSize")));
            this.pushDistLimitLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("pushDistLimitLabel.Dock")));
            this.pushDistLimitLabel.Enabled = ((bool)(resources.GetObject("pushDistLimitLabel.Enabled")));
            this.errorProvider.SetError(this.pushDistLimitLabel, resources.GetString("pushDistLimitLabel.Error"));
            this.pushDistLimitLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pushDistLimitLabel.Font = ((System.Drawing.Font)(resources.GetObject("pushDistLimitLabel.Font")));
            this.errorProvider.SetIconAlignment(this.pushDistLimitLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("pushDistLimitLabel.IconAlignment"))));
            this.errorProvider.SetIconPadding(this.pushDistLimitLabel, ((int)(resources.GetObject("pushDistLimitLabel.IconPadding"))));
            this.pushDistLimitLabel.Image = ((System.Drawing.Image)(resources.GetObject("pushDistLimitLabel.Image")));
            this.pushDistLimitLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("pushDistLimitLabel.ImageAlign")));
            this.pushDistLimitLabel.ImageIndex = ((int)(resources.GetObject("pushDistLimitLabel.ImageIndex")));
            this.pushDistLimitLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("pushDistLimitLabel.ImeMode")));
            this.pushDistLimitLabel.Location = ((System.Drawing.Point)(resources.GetObject("pushDistLimitLabel.Location")));
            this.pushDistLimitLabel.Name = "pushDistLimitLabel";
            this.pushDistLimitLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("pushDistLimitLabel.RightToLeft")));
            this.pushDistLimitLabel.Size = ((System.Drawing.Size)(resources.GetObject("pushDistLimitLabel.Size")));
            this.pushDistLimitLabel.TabIndex = ((int)(resources.GetObject("pushDistLimitLabel.TabIndex")));
            this.pushDistLimitLabel.Text = resources.GetString("pushDistLimitLabel.Text");
            this.pushDistLimitLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("pushDistLimitLabel.TextAlign")));
            this.pushDistLimitLabel.Visible = ((bool)(resources.GetObject("pushDistLimitLabel.Visible")));
            // 
            // pushDistLimitNumericUpDown
            // 
            this.pushDistLimitNumericUpDown.AccessibleDescription = resources.GetString("pushDistLimitNumericUpDown.AccessibleDescription");
            this.pushDistLimitNumericUpDown.AccessibleName = resources.GetString("pushDistLimitNumericUpDown.AccessibleName");
            this.pushDistLimitNumericUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("pushDistLimitNumericUpDown.Anchor")));
            this.pushDistLimitNumericUpDown.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("pushDistLimitNumericUpDown.Dock")));
            this.pushDistLimitNumericUpDown.Enabled = ((bool)(resources.GetObject("pushDistLimitNumericUpDown.Enabled")));
            this.errorProvider.SetError(this.pushDistLimitNumericUpDown, resources.GetString("pushDistLimitNumericUpDown.Error"));
            this.pushDistLimitNumericUpDown.Font = ((System.Drawing.Font)(resources.GetObject("pushDistLimitNumericUpDown.Font")));
            this.errorProvider.SetIconAlignment(this.pushDistLimitNumericUpDown, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("pushDistLimitNumericUpDown.IconAlignment"))));
            this.errorProvider.SetIconPadding(this.pushDistLimitNumericUpDown, ((int)(resources.GetObject("pushDistLimitNumericUpDown.IconPadding"))));
            this.pushDistLimitNumericUpDown.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("pushDistLimitNumericUpDown.ImeMode")));
            this.pushDistLimitNumericUpDown.Location = ((System.Drawing.Point)(resources.GetObject("pushDistLimitNumericUpDown.Location")));
            this.pushDistLimitNumericUpDown.Name = "pushDistLimitNumericUpDown";
            this.pushDistLimitNumericUpDown.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("pushDistLimitNumericUpDown.RightToLeft")));
            this.pushDistLimitNumericUpDown.Size = ((System.Drawing.Size)(resources.GetObject("pushDistLimitNumericUpDown.Size")));
            this.pushDistLimitNumericUpDown.TabIndex = ((int)(resources.GetObject("pushDistLimitNumericUpDown.TabIndex")));
            this.pushDistLimitNumericUpDown.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("pushDistLimitNumericUpDown.TextAlign")));
            this.pushDistLimitNumericUpDown.ThousandsSeparator = ((bool)(resources.GetObject("pushDistLimitNumericUpDown.ThousandsSeparator")));
            this.pushDistLimitNumericUpDown.UpDownAlign = ((System.Windows.Forms.LeftRightAlignment)(resources.GetObject("pushDistLimitNumericUpDown.UpDownAlign")));
            this.pushDistLimitNumericUpDown.Visible = ((bool)(resources.GetObject("pushDistLimitNumericUpDown.Visible")));
            this.pushDistLimitNumericUpDown.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.pushDistLimitNumericUpDown_KeyPress);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            this.errorProvider.Icon = ((System.Drawing.Icon)(resources.GetObject("errorProvider.Icon")));
            // 
            // ownerComboBox
            // 
            this.ownerComboBox.AccessibleDescription = resources.GetString("ownerComboBox.AccessibleDescription");
            this.ownerComboBox.AccessibleName = resources.GetString("ownerComboBox.AccessibleName");
            this.ownerComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("ownerComboBox.Anchor")));
            this.ownerComboBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ownerComboBox.BackgroundImage")));
            this.ownerComboBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("ownerComboBox.Dock")));
            this.ownerComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ownerComboBox.Enabled = ((bool)(resources.GetObject("ownerComboBox.Enabled")));
            this.errorProvider.SetError(this.ownerComboBox, resources.GetString("ownerComboBox.Error"));
            this.ownerComboBox.Font = ((System.Drawing.Font)(resources.GetObject("ownerComboBox.Font")));
            this.errorProvider.SetIconAlignment(this.ownerComboBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("ownerComboBox.IconAlignment"))));
            this.errorProvider.SetIconPadding(this.ownerComboBox, ((int)(resources.GetObject("ownerComboBox.IconPadding"))));
            this.ownerComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("ownerComboBox.ImeMode")));
            this.ownerComboBox.IntegralHeight = ((bool)(resources.GetObject("ownerComboBox.IntegralHeight")));
            this.ownerComboBox.ItemHeight = ((int)(resources.GetObject("ownerComboBox.ItemHeight")));
            this.ownerComboBox.Location = ((System.Drawing.Point)(resources.GetObject("ownerComboBox.Location")));
            this.ownerComboBox.MaxDropDownItems = ((int)(resources.GetObject("ownerComboBox.MaxDropDownItems")));
            this.ownerComboBox.MaxLength = ((int)(resources.GetObject("ownerComboBox.MaxLength")));
            this.ownerComboBox.Name = "ownerComboBox";
            this.ownerComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("ownerComboBox.RightToLeft")));
            this.ownerComboBox.Size = ((System.Drawing.Size)(resources.GetObject("ownerComboBox.Size")));
            this.ownerComboBox.TabIndex = ((int)(resources.GetObject("ownerComboBox.TabIndex")));
            this.ownerComboBox.Text = resources.GetString("ownerComboBox.Text");
            this.ownerComboBox.Visible = ((bool)(resources.GetObject("ownerComboBox.Visible")));
            // 
            // ownerLabel
            // 
            this.ownerLabel.AccessibleDescription = resources.GetString("ownerLabel.AccessibleDescription");
            this.ownerLabel.AccessibleName = resources.GetString("ownerLabel.AccessibleName");
            this.ownerLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("ownerLabel.Anchor")));
            this.ownerLabel.AutoSize = ((bool)(resources.GetObject("ownerLabel.AutoSize")));
            this.ownerLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("ownerLabel.Dock")));
            this.ownerLabel.Enabled = ((bool)(resources.GetObject("ownerLabel.Enabled")));
            this.errorProvider.SetError(this.ownerLabel, resources.GetString("ownerLabel.Error"));
            this.ownerLabel.Font = ((System.Drawing.Font)(resources.GetObject("ownerLabel.Font")));
            this.errorProvider.SetIconAlignment(this.ownerLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("ownerLabel.IconAlignment"))));
            this.errorProvider.SetIconPadding(this.ownerLabel, ((int)(resources.GetObject("ownerLabel.IconPadding"))));
            this.ownerLabel.Image = ((System.Drawing.Image)(resources.GetObject("ownerLabel.Image")));
            this.ownerLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("ownerLabel.ImageAlign")));
            this.ownerLabel.ImageIndex = ((int)(resources.GetObject("ownerLabel.ImageIndex")));
            this.ownerLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("ownerLabel.ImeMode")));
            this.ownerLabel.Location = ((System.Drawing.Point)(resources.GetObject("ownerLabel.Location")));
            this.ownerLabel.Name = "ownerLabel";
            this.ownerLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("ownerLabel.RightToLeft")));
            this.ownerLabel.Size = ((System.Drawing.Size)(resources.GetObject("ownerLabel.Size")));
            this.ownerLabel.TabIndex = ((int)(resources.GetObject("ownerLabel.TabIndex")));
            this.ownerLabel.Text = resources.GetString("ownerLabel.Text");
            this.ownerLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("ownerLabel.TextAlign")));
            this.ownerLabel.Visible = ((bool)(resources.GetObject("ownerLabel.Visible")));
            // 
            // Description
            // 
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.ownerLabel);
            this.Controls.Add(this.ownerComboBox);
            this.Controls.Add(this.pushDistLimitNumericUpDown);
            this.Controls.Add(this.pushDistLimitLabel);
            this.Controls.Add(this.typeLabel);
            this.Controls.Add(this.deliveryMethodLabel);
            this.Controls.Add(this.descriptionTextBox);
            this.Controls.Add(this.descriptionLabel);
            this.Controls.Add(this.helpLabel);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.errorProvider.SetError(this, resources.GetString("$this.Error"));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.errorProvider.SetIconAlignment(this, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("$this.IconAlignment"))));
            this.errorProvider.SetIconPadding(this, ((int)(resources.GetObject("$this.IconPadding"))));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Name = "Description";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
            ((System.ComponentModel.ISupportInitialize)(this.pushDistLimitNumericUpDown)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// Replaces the resource text on the labels; OnLoad calls it before filling any data.
		/// </summary>
		protected void LocalizeComponent()
		{
			deliveryMethodLabel.Text = L10n.GetString("Label.DeliveryMethodType");
			descriptionLabel.Text = L10n.GetString("Label.MethodDescription");
			pushDistLimitLabel.Text = L10n.GetString("Label.PushDistLimit");
			helpLabel.Text = L10n.GetString("HelpLabel.MethodDescription");
			ownerLabel.Text = L10n.GetString("ColumnHeader.Owner") + ":";
		}

		/// <summary>
		/// Reads the selected owner entry; with nothing selected the cast gives null, and the
		/// property access throws, which OnOk catches and reports as failure.
		/// </summary>
		public int ConsoleUserIdn
		{
			get
			{
				UserInfo			userInfo;

				userInfo = (UserInfo)ownerComboBox.SelectedItem;

				return userInfo.ConsoleUserIdn;
			}
		}

		public override bool OnOk()
		{
			try
			{
				DeliveryMethodManager manager = this.PanelManager as DeliveryMethodManager;

				// Values go into the manager before validation, so the manager holds them even
				// when validation fails.
				manager.Description = descriptionTextBox.Text;
				manager.ConsoleUserIdn = ConsoleUserIdn;

				errorProvider.SetError(descriptionTextBox, manager.ValidateDescription());
				
				// Stays empty when the push limit isn't supported, so then only the description
				// decides the result.
				string strMaxDistError = string.Empty;

				if(manager.SupportsMaxDistThreads())
				{	
					manager.MaxDistThreads = Convert.ToInt32(pushDistLimitNumericUpDown.Value);
				
					strMaxDistError = manager.ValidateMaxDistThreads();
					errorProvider.SetError(pushDistLimitNumericUpDown, strMaxDistError);
				}

				// True only when both validation messages are empty.
				return (manager.ValidateDescription().Length == 0 && 0 == strMaxDistError.Length);
			}
			catch(Exception exDescription)
			{
				Trace.WriteLine("Exception storing " + this.ToString() + " options " + exDescription.Message);
				return false;	// Cancel - don't close
			}
		}

		/// <summary>
		/// Blocks a digit once the box text already has three or more characters, and blocks '-' in
		/// all cases; other keys such as backspace pass through.
		/// </summary>
		private void pushDistLimitNumericUpDown_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs eventArgs)
		{
			NumericUpDown numericUpDown = sender as NumericUpDown;
			if (null != numericUpDown)
			{
				// this prevents the user from entering more than three digits or a minus
				// sign in the edit box.
				if ((Char.IsDigit(eventArgs.KeyChar) && (numericUpDown.Text.Length >= 3)) || eventArgs.KeyChar.Equals('-'))
				{
					eventArgs.Handled = true;
				}
			}
		}

		public override bool OnLoad()
		{
			try
			{
				LocalizeComponent();

				// Get Data from Base Object
				DeliveryMethodManager manager = this.PanelManager as DeliveryMethodManager;

				typeLabel.Text = DeliveryMethodTypes.MethodTypeName(manager.Type);
	
				descriptionTextBox.Text = manager.Description;
				
				InitOwnerComboBox();

				// Minimum and Maximum are set before Value, because NumericUpDown throws when
				// Value falls outside its current range; that exception makes OnLoad return false.
				pushDistLimitNumericUpDown.Minimum = manager.MaxDistThreadsRange.Minimum;
				pushDistLimitNumericUpDown.Maximum = manager.MaxDistThreadsRange.Maximum;
				pushDistLimitNumericUpDown.Increment = manager.MaxDistThreadsRange.Increment;
				pushDistLimitNumericUpDown.Value = manager.MaxDistThreads;

				descriptionTextBox.MaxLength = DeliveryMethod.MaxDescriptionLength;

				// The limit controls are still filled above and are only hidden here, so OnOk
				// skips them through the same SupportsMaxDistThreads check.
				if(!manager.SupportsMaxDistThreads())
				{
					pushDistLimitLabel.Hide();
					pushDistLimitNumericUpDown.Hide();
				}

				return true;
			}
			catch(Exception exStr)
			{
				Trace.WriteLine("Exception loading " + this.ToString() + " options " + exStr.Message);
				return false;	// Cancel - don't close
			}
		}

		/// <summary>
		/// Public entry first, then the current user, then, for admins or users that IsMine
		/// accepts, others; the entry matching the method's owner becomes selected.
		/// </summary>
		protected void InitOwnerComboBox()
		{
			User user = new User(WC.Global.MainForm.User.ID);
			bool					bIsAdmin = user.HasAdminRights();

			int nSelItem = 0;

			ownerComboBox.Items.Clear();		
			UserInfo userInfo;
			userInfo = user.GetUserById(1);
			// The Public entry is added only when the lookup really returned id 1, and it is shown
			// under a localized name.
			if(userInfo.ConsoleUserIdn == 1)
			{
				userInfo.UserName = L10n.GetString("Public");
				// Items.Add returns the new entry's index, which is then used to select it.
				nSelItem = ownerComboBox.Items.Add(userInfo);
				if((this.PanelManager as DeliveryMethod).ConsoleUserIdn == 1)
				{
					ownerComboBox.SelectedIndex = nSelItem;
				}
			}
			foreach(UserInfo userInfo1 in user.GetUsers())
			{
				if(userInfo1.ConsoleUserIdn == WC.Global.MainForm.User.ID)
				{
					// Always include owner, even if now they aren't an admin
					nSelItem = ownerComboBox.Items.Add(userInfo1);
					// An owner of 0 falls back to the current user; for example, a new method with
					// owner 0 preselects the signed-in user's entry.
					if((this.PanelManager as DeliveryMethod).ConsoleUserIdn == 0 || 
						(this.PanelManager as DeliveryMethod).ConsoleUserIdn == userInfo1.ConsoleUserIdn)
					{
						ownerComboBox.SelectedIndex = nSelItem;
					}
				}
				else if(bIsAdmin || CyviVia.ManagementSuite.Data.DBConsoleUser.IsMine(userInfo1.ConsoleUserIdn))
				{
					nSelItem = ownerComboBox.Items.Add(userInfo1);
					if((this.PanelManager as DeliveryMethod).ConsoleUserIdn == userInfo1.ConsoleUserIdn)
					{
						ownerComboBox.SelectedIndex = nSelItem;
					}
				}
			}
		}

		/// <summary>
		/// Fixed help topic for this tab.
		/// </summary>
		public override WH.HelpIDs HelpID
		{
			get
			{
				return WH.HelpIDs.DeliveryMethodDescriptionTabWithOptions;
			}
		}

		public override string TreeNodeName
		{
			get
			{
				return L10n.GetString("DeliveryMethodPages.Description");
			}
		}
	}
}
