/*
 * Windows Forms page that moves the delivery manager's discovery settings into option buttons,
 * number spinners and checkboxes, and back again. The constructor builds the controls with values
 * from this type's resource file. OnLoad first replaces their text with localized strings and then
 * copies the manager's values and allowed ranges in. OnOk copies the edited values back out. Both
 * read the manager through the same cast, and both trace any exception and return false instead of
 * throwing it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages
{
    [System.ComponentModel.DesignerCategory("UserControl")]
    public class DiscoveryOptions : CyviVia.ManagementSuite.PanelObjectInterface.PanelObject
    {
        #region Fields
        private Container components;
        private CheckBox disableBroadcastCheckBox;
        private CheckBox disableLookupCheckbox;
        private RadioButton discoveryMethodUDP;
        private RadioButton discoveryMethodTCP;
        private RadioButton discoveryMethodBoth;
        private Label helpLabel;
        private Label discoveryTimeoutLabel;
        private Label discoveryMethodLabel;
        private Label discoveryRetriesLabel;
        private Label subnetBroadcastLabel;
        private Label millisecond1Label;
        private Label millisecond2Label;
        private NumericUpDown retriesNumericUpDown;
        private NumericUpDown timeoutNumericUpDown;
        private NumericUpDown broadcastNumericUpDown;
        #endregion

        /// <summary>
        /// The `as` cast gives null when PanelManager is another type; every member access in OnOk
        /// and OnLoad then throws, and their catch blocks turn that into a false result.
        /// </summary>
        private DeliveryMethodManager Manager
        {
            get
            {
                return this.PanelManager as DeliveryMethodManager;
            }
        }
		
        public DiscoveryOptions()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The container is released only on an explicit Dispose, not from a finalizer; the base
        /// call then releases the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code
        /// <summary>
        /// Layout, size and default text come from the resource file. Each spinner gets a maximum
        /// of int.MaxValue, so any value it holds converts to Int32 until OnLoad applies the
        /// manager's ranges.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DiscoveryOptions));
            this.helpLabel = new System.Windows.Forms.Label();
            this.discoveryMethodLabel = new System.Windows.Forms.Label();
            this.discoveryMethodUDP = new System.Windows.Forms.RadioButton();
            this.discoveryMethodTCP = new System.Windows.Forms.RadioButton();
            this.discoveryMethodBoth = new System.Windows.Forms.RadioButton();
            this.discoveryRetriesLabel = new System.Windows.Forms.Label();
            this.retriesNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.discoveryTimeoutLabel = new System.Windows.Forms.Label();
            this.timeoutNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.subnetBroadcastLabel = new System.Windows.Forms.Label();
            this.broadcastNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.disableBroadcastCheckBox = new System.Windows.Forms.CheckBox();
            this.disableLookupCheckbox = new System.Windows.Forms.CheckBox();
            this.millisecond1Label = new System.Windows.Forms.Label();
            this.millisecond2Label = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.retriesNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.timeoutNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.broadcastNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // helpLabel
            // 
            this.helpLabel.AccessibleDescription = ((string)(resources.GetObject("helpLabel.AccessibleDescription")));
            this.helpLabel.AccessibleName = ((string)(resources.GetObject("helpLabel.AccessibleName")));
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
            // discoveryMethodLabel
            // 
            this.discoveryMethodLabel.AccessibleDescription = ((string)(resources.GetObject("discoveryMethodLabel.AccessibleDescription")));
            this.discoveryMethodLabel.AccessibleName = ((string)(resources.GetObject("discoveryMethodLabel.AccessibleName")));
            this.discoveryMethodLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("discoveryMethodLabel.Anchor")));
            this.discoveryMethodLabel.AutoSize = ((bool)(resources.GetObject("discoveryMethodLabel.AutoSize")));
            this.discoveryMethodLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("discoveryMethodLabel.Dock")));
            this.discoveryMethodLabel.Enabled = ((bool)(resources.GetObject("discoveryMethodLabel.Enabled")));
            this.discoveryMethodLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.discoveryMethodLabel.Font = ((System.Drawing.Font)(resources.GetObject("discoveryMethodLabel.Font")));
            this.discoveryMethodLabel.Image = ((System.Drawing.Image)(resources.GetObject("discoveryMethodLabel.Image")));
            this.discoveryMethodLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("discoveryMethodLabel.ImageAlign")));
            this.discoveryMethodLabel.ImageIndex = ((int)(resources.GetObject("discoveryMethodLabel.ImageIndex")));
            this.discoveryMethodLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("discoveryMethodLabel.ImeMode")));
            this.discoveryMethodLabel.Location = ((System.Drawing.Point)(resources.GetObject("discoveryMethodLabel.Location")));
            this.discoveryMethodLabel.Name = "discoveryMethodLabel";
            this.discoveryMethodLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("discoveryMethodLabel.RightToLeft")));
            this.discoveryMethodLabel.Size = ((System.Drawing.Size)(resources.GetObject("discoveryMethodLabel.Size")));
            this.discoveryMethodLabel.TabIndex = ((int)(resources.GetObject("discoveryMethodLabel.TabIndex")));
            this.discoveryMethodLabel.Text = resources.GetString("discoveryMethodLabel.Text");
            this.discoveryMethodLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("discoveryMethodLabel.TextAlign")));
            this.discoveryMethodLabel.Visible = ((bool)(resources.GetObject("discoveryMethodLabel.Visible")));
            // 
            // discoveryMethodUDP
            // 
            this.discoveryMethodUDP.AccessibleDescription = ((string)(resources.GetObject("discoveryMethodUDP.AccessibleDescription")));
            this.discoveryMethodUDP.AccessibleName = ((string)(resources.GetObject("discoveryMethodUDP.AccessibleName")));
            this.discoveryMethodUDP.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("discoveryMethodUDP.Anchor")));
            this.discoveryMethodUDP.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("discoveryMethodUDP.Appearance")));
            this.discoveryMethodUDP.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("discoveryMethodUDP.BackgroundImage")));
            this.discoveryMethodUDP.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("discoveryMethodUDP.CheckAlign")));
            this.discoveryMethodUDP.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("discoveryMethodUDP.Dock")));
            this.discoveryMethodUDP.Enabled = ((bool)(resources.GetObject("discoveryMethodUDP.Enabled")));
            this.discoveryMethodUDP.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("discoveryMethodUDP.FlatStyle")));
            this.discoveryMethodUDP.Font = ((System.Drawing.Font)(resources.GetObject("discoveryMethodUDP.Font")));
            this.discoveryMethodUDP.Image = ((System.Drawing.Image)(resources.GetObject("discoveryMethodUDP.Image")));
            this.discoveryMethodUDP.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("discoveryMethodUDP.ImageAlign")));
            this.discoveryMethodUDP.ImageIndex = ((int)(resources.GetObject("discoveryMethodUDP.ImageIndex")));
            this.discoveryMethodUDP.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("discoveryMethodUDP.ImeMode")));
            this.discoveryMethodUDP.Location = ((System.Drawing.Point)(resources.GetObject("discoveryMethodUDP.Location")));
            this.discoveryMethodUDP.Name = "discoveryMethodUDP";
            this.discoveryMethodUDP.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("discoveryMethodUDP.RightToLeft")));
            this.discoveryMethodUDP.Size = ((System.Drawing.Size)(resources.GetObject("discoveryMethodUDP.Size")));
            this.discoveryMethodUDP.TabIndex = ((int)(resources.GetObject("discoveryMethodUDP.TabIndex")));
            this.discoveryMethodUDP.Text = resources.GetString("discoveryMethodUDP.Text");
            this.discoveryMethodUDP.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("discoveryMethodUDP.TextAlign")));
            this.discoveryMethodUDP.Visible = ((bool)(resources.GetObject("discoveryMethodUDP.Visible")));
            // 
            // discoveryMethodTCP
            // 
            this.discoveryMethodTCP.AccessibleDescription = ((string)(resources.GetObject("discoveryMethodTCP.AccessibleDescription")));
            this.discoveryMethodTCP.AccessibleName = ((string)(resources.GetObject("discoveryMethodTCP.AccessibleName")));
            this.discoveryMethodTCP.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("discoveryMethodTCP.Anchor")));
            this.discoveryMethodTCP.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("discoveryMethodTCP.Appearance")));
            this.discoveryMethodTCP.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("discoveryMethodTCP.BackgroundImage")));
            this.discoveryMethodTCP.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("discoveryMethodTCP.CheckAlign")));
            this.discoveryMethodTCP.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("discoveryMethodTCP.Dock")));
            this.discoveryMethodTCP.Enabled = ((bool)(resources.GetObject("discoveryMethodTCP.Enabled")));
            this.discoveryMethodTCP.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("discoveryMethodTCP.FlatStyle")));
            this.discoveryMethodTCP.Font = ((System.Drawing.Font)(resources.GetObject("discoveryMethodTCP.Font")));
            this.discoveryMethodTCP.Image = ((System.Drawing.Image)(resources.GetObject("discoveryMethodTCP.Image")));
            this.discoveryMethodTCP.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("discoveryMethodTCP.ImageAlign")));
            this.discoveryMethodTCP.ImageIndex = ((int)(resources.GetObject("discoveryMethodTCP.ImageIndex")));
            this.discoveryMethodTCP.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("discoveryMethodTCP.ImeMode")));
            this.discoveryMethodTCP.Location = ((System.Drawing.Point)(resources.GetObject("discoveryMethodTCP.Location")));
            this.discoveryMethodTCP.Name = "discoveryMethodTCP";
            this.discoveryMethodTCP.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("discoveryMethodTCP.RightToLeft")));
            this.discoveryMethodTCP.Size = ((System.Drawing.Size)(resources.GetObject("discoveryMethodTCP.Size")));
            this.discoveryMethodTCP.TabIndex = ((int)(resources.GetObject("discoveryMethodTCP.TabIndex")));
            this.discoveryMethodTCP.Text = resources.GetString("discoveryMethodTCP.Text");
            this.discoveryMethodTCP.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("discoveryMethodTCP.TextAlign")));
            this.discoveryMethodTCP.Visible = ((bool)(resources.GetObject("discoveryMethodTCP.Visible")));
            // 
            // discoveryMethodBoth
            // 
            this.discoveryMethodBoth.AccessibleDescription = ((string)(resources.GetObject("discoveryMethodBoth.AccessibleDescription")));
            this.discoveryMethodBoth.AccessibleName = ((string)(resources.GetObject("discoveryMethodBoth.AccessibleName")));
            this.discoveryMethodBoth.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("discoveryMethodBoth.Anchor")));
            this.discoveryMethodBoth.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("discoveryMethodBoth.Appearance")));
            this.discoveryMethodBoth.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("discoveryMethodBoth.BackgroundImage")));
            this.discoveryMethodBoth.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("discoveryMethodBoth.CheckAlign")));
            this.discoveryMethodBoth.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("discoveryMethodBoth.Dock")));
            this.discoveryMethodBoth.Enabled = ((bool)(resources.GetObject("discoveryMethodBoth.Enabled")));
            this.discoveryMethodBoth.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("discoveryMethodBoth.FlatStyle")));
            this.discoveryMethodBoth.Font = ((System.Drawing.Font)(resources.GetObject("discoveryMethodBoth.Font")));
            this.discoveryMethodBoth.Image = ((System.Drawing.Image)(resources.GetObject("discoveryMethodBoth.Image")));
            this.discoveryMethodBoth.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("discoveryMethodBoth.ImageAlign")));
            this.discoveryMethodBoth.ImageIndex = ((int)(resources.GetObject("discoveryMethodBoth.ImageIndex")));
            this.discoveryMethodBoth.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("discoveryMethodBoth.ImeMode")));
            this.discoveryMethodBoth.Location = ((System.Drawing.Point)(resources.GetObject("discoveryMethodBoth.Location")));
            this.discoveryMethodBoth.Name = "discoveryMethodBoth";
            this.discoveryMethodBoth.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("discoveryMethodBoth.RightToLeft")));
            this.discoveryMethodBoth.Size = ((System.Drawing.Size)(resources.GetObject("discoveryMethodBoth.Size")));
            this.discoveryMethodBoth.TabIndex = ((int)(resources.GetObject("discoveryMethodBoth.TabIndex")));
            this.discoveryMethodBoth.Text = resources.GetString("discoveryMethodBoth.Text");
            this.discoveryMethodBoth.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("discoveryMethodBoth.TextAlign")));
            this.discoveryMethodBoth.Visible = ((bool)(resources.GetObject("discoveryMethodBoth.Visible")));
            // 
            // discoveryRetriesLabel
            // 
            this.discoveryRetriesLabel.AccessibleDescription = ((string)(resources.GetObject("discoveryRetriesLabel.AccessibleDescription")));
            this.discoveryRetriesLabel.AccessibleName = ((string)(resources.GetObject("discoveryRetriesLabel.AccessibleName")));
            this.discoveryRetriesLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("discoveryRetriesLabel.Anchor")));
            this.discoveryRetriesLabel.AutoSize = ((bool)(resources.GetObject("discoveryRetriesLabel.AutoSize")));
            this.discoveryRetriesLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("discoveryRetriesLabel.Dock")));
            this.discoveryRetriesLabel.Enabled = ((bool)(resources.GetObject("discoveryRetriesLabel.Enabled")));
            this.discoveryRetriesLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.discoveryRetriesLabel.Font = ((System.Drawing.Font)(resources.GetObject("discoveryRetriesLabel.Font")));
            this.discoveryRetriesLabel.Image = ((System.Drawing.Image)(resources.GetObject("discoveryRetriesLabel.Image")));
            this.discoveryRetriesLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("discoveryRetriesLabel.ImageAlign")));
            this.discoveryRetriesLabel.ImageIndex = ((int)(resources.GetObject("discoveryRetriesLabel.ImageIndex")));
            this.discoveryRetriesLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("discoveryRetriesLabel.ImeMode")));
            this.discoveryRetriesLabel.Location = ((System.Drawing.Point)(resources.GetObject("discoveryRetriesLabel.Location")));
            this.discoveryRetriesLabel.Name = "discoveryRetriesLabel";
            this.discoveryRetriesLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("discoveryRetriesLabel.RightToLeft")));
            this.discoveryRetriesLabel.Size = ((System.Drawing.Size)(resources.GetObject("discoveryRetriesLabel.Size")));
            this.discoveryRetriesLabel.TabIndex = ((int)(resources.GetObject("discoveryRetriesLabel.TabIndex")));
            this.discoveryRetriesLabel.Text = resources.GetString("discoveryRetriesLabel.Text");
            this.discoveryRetriesLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("discoveryRetriesLabel.TextAlign")));
            this.discoveryRetriesLabel.Visible = ((bool)(resources.GetObject("discoveryRetriesLabel.Visible")));
            // 
            // retriesNumericUpDown
            // 
            this.retriesNumericUpDown.AccessibleDescription = ((string)(resources.GetObject("retriesNumericUpDown.AccessibleDescription")));
            this.retriesNumericUpDown.AccessibleName = ((string)(resources.GetObject("retriesNumericUpDown.AccessibleName")));
            this.retriesNumericUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("retriesNumericUpDown.Anchor")));
            this.retriesNumericUpDown.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("retriesNumericUpDown.Dock")));
            this.retriesNumericUpDown.Enabled = ((bool)(resources.GetObject("retriesNumericUpDown.Enabled")));
            this.retriesNumericUpDown.Font = ((System.Drawing.Font)(resources.GetObject("retriesNumericUpDown.Font")));
            this.retriesNumericUpDown.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("retriesNumericUpDown.ImeMode")));
            this.retriesNumericUpDown.Location = ((System.Drawing.Point)(resources.GetObject("retriesNumericUpDown.Location")));
            this.retriesNumericUpDown.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.retriesNumericUpDown.Name = "retriesNumericUpDown";
            this.retriesNumericUpDown.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("retriesNumericUpDown.RightToLeft")));
            this.retriesNumericUpDown.Size = ((System.Drawing.Size)(resources.GetObject("retriesNumericUpDown.Size")));
            this.retriesNumericUpDown.TabIndex = ((int)(resources.GetObject("retriesNumericUpDown.TabIndex")));
            this.retriesNumericUpDown.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("retriesNumericUpDown.TextAlign")));
            this.retriesNumericUpDown.ThousandsSeparator = ((bool)(resources.GetObject("retriesNumericUpDown.ThousandsSeparator")));
            this.retriesNumericUpDown.UpDownAlign = ((System.Windows.Forms.LeftRightAlignment)(resources.GetObject("retriesNumericUpDown.UpDownAlign")));
            this.retriesNumericUpDown.Visible = ((bool)(resources.GetObject("retriesNumericUpDown.Visible")));
            // 
            // discoveryTimeoutLabel
            // 
            this.discoveryTimeoutLabel.AccessibleDescription = ((string)(resources.GetObject("discoveryTimeoutLabel.AccessibleDescription")));
            this.discoveryTimeoutLabel.AccessibleName = ((string)(resources.GetObject("discoveryTimeoutLabel.AccessibleName")));
            this.discoveryTimeoutLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("discoveryTimeoutLabel.Anchor")));
            this.discoveryTimeoutLabel.AutoSize = ((bool)(resources.GetObject("discoveryTimeoutLabel.AutoSize")));
            this.discoveryTimeoutLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("discoveryTimeoutLabel.Dock")));
            this.discoveryTimeoutLabel.Enabled = ((bool)(resources.GetObject("discoveryTimeoutLabel.Enabled")));
            this.discoveryTimeoutLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.discoveryTimeoutLabel.Font = ((System.Drawing.Font)(resources.GetObject("discoveryTimeoutLabel.Font")));
            this.discoveryTimeoutLabel.Image = ((System.Drawing.Image)(resources.GetObject("discoveryTimeoutLabel.Image")));
            this.discoveryTimeoutLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("discoveryTimeoutLabel.ImageAlign")));
            this.discoveryTimeoutLabel.ImageIndex = ((int)(resources.GetObject("discoveryTimeoutLabel.ImageIndex")));
            this.discoveryTimeoutLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("discoveryTimeoutLabel.ImeMode")));
            this.discoveryTimeoutLabel.Location = ((System.Drawing.Point)(resources.GetObject("discoveryTimeoutLabel.Location")));
            this.discoveryTimeoutLabel.Name = "discoveryTimeoutLabel";
            this.discoveryTimeoutLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("discoveryTimeoutLabel.RightToLeft")));
            this.discoveryTimeoutLabel.Size = ((System.Drawing.Size)(resources.GetObject("discoveryTimeoutLabel.Size")));
            this.discoveryTimeoutLabel.TabIndex = ((int)(resources.GetObject("discoveryTimeoutLabel.TabIndex")));
            this.discoveryTimeoutLabel.Text = resources.GetString("discoveryTimeoutLabel.Text");
            this.discoveryTimeoutLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("discoveryTimeoutLabel.TextAlign")));
            this.discoveryTimeoutLabel.Visible = ((bool)(resources.GetObject("discoveryTimeoutLabel.Visible")));
            // 
            // timeoutNumericUpDown
            // 
            this.timeoutNumericUpDown.AccessibleDescription = ((string)(resources.GetObject("timeoutNumericUpDown.AccessibleDescription")));
            this.timeoutNumericUpDown.AccessibleName = ((string)(resources.GetObject("timeoutNumericUpDown.AccessibleName")));
            this.timeoutNumericUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("timeoutNumericUpDown.Anchor")));
            this.timeoutNumericUpDown.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("timeoutNumericUpDown.Dock")));
            this.timeoutNumericUpDown.Enabled = ((bool)(resources.GetObject("timeoutNumericUpDown.Enabled")));
            this.timeoutNumericUpDown.Font = ((System.Drawing.Font)(resources.GetObject("timeoutNumericUpDown.Font")));
            this.timeoutNumericUpDown.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("timeoutNumericUpDown.ImeMode")));
            this.timeoutNumericUpDown.Location = ((System.Drawing.Point)(resources.GetObject("timeoutNumericUpDown.Location")));
            this.timeoutNumericUpDown.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.timeoutNumericUpDown.Name = "timeoutNumericUpDown";
            this.timeoutNumericUpDown.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("timeoutNumericUpDown.RightToLeft")));
            this.timeoutNumericUpDown.Size = ((System.Drawing.Size)(resources.GetObject("timeoutNumericUpDown.Size")));
            this.timeoutNumericUpDown.TabIndex = ((int)(resources.GetObject("timeoutNumericUpDown.TabIndex")));
            this.timeoutNumericUpDown.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("timeoutNumericUpDown.TextAlign")));
            this.timeoutNumericUpDown.ThousandsSeparator = ((bool)(resources.GetObject("timeoutNumericUpDown.ThousandsSeparator")));
            this.timeoutNumericUpDown.UpDownAlign = ((System.Windows.Forms.LeftRightAlignment)(resources.GetObject("timeoutNumericUpDown.UpDownAlign")));
            this.timeoutNumericUpDown.Visible = ((bool)(resources.GetObject("timeoutNumericUpDown.Visible")));
            // 
            // subnetBroadcastLabel
            // 
            this.subnetBroadcastLabel.AccessibleDescription = ((string)(resources.GetObject("subnetBroadcastLabel.AccessibleDescription")));
            this.subnetBroadcastLabel.AccessibleName = ((string)(resources.GetObject("subnetBroadcastLabel.AccessibleName")));
            this.subnetBroadcastLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("subnetBroadcastLabel.Anchor")));
            this.subnetBroadcastLabel.AutoSize = ((bool)(resources.GetObject("subnetBroadcastLabel.AutoSize")));
            this.subnetBroadcastLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("subnetBroadcastLabel.Dock")));
            this.subnetBroadcastLabel.Enabled = ((bool)(resources.GetObject("subnetBroadcastLabel.Enabled")));
            this.subnetBroadcastLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.subnetBroadcastLabel.Font = ((System.Drawing.Font)(resources.GetObject("subnetBroadcastLabel.Font")));
            this.subnetBroadcastLabel.Image = ((System.Drawing.Image)(resources.GetObject("subnetBroadcastLabel.Image")));
            this.subnetBroadcastLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("subnetBroadcastLabel.ImageAlign")));
            this.subnetBroadcastLabel.ImageIndex = ((int)(resources.GetObject("subnetBroadcastLabel.ImageIndex")));
            this.subnetBroadcastLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("subnetBroadcastLabel.ImeMode")));
            this.subnetBroadcastLabel.Location = ((System.Drawing.Point)(resources.GetObject("subnetBroadcastLabel.Location")));
            this.subnetBroadcastLabel.Name = "subnetBroadcastLabel";
            this.subnetBroadcastLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("subnetBroadcastLabel.RightToLeft")));
            this.subnetBroadcastLabel.Size = ((System.Drawing.Size)(resources.GetObject("subnetBroadcastLabel.Size")));
            this.subnetBroadcastLabel.TabIndex = ((int)(resources.GetObject("subnetBroadcastLabel.TabIndex")));
            this.subnetBroadcastLabel.Text = resources.GetString("subnetBroadcastLabel.Text");
            this.subnetBroadcastLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("subnetBroadcastLabel.TextAlign")));
            this.subnetBroadcastLabel.Visible = ((bool)(resources.GetObject("subnetBroadcastLabel.Visible")));
            // 
            // broadcastNumericUpDown
            // 
            this.broadcastNumericUpDown.AccessibleDescription = ((string)(resources.GetObject("broadcastNumericUpDown.AccessibleDescription")));
            this.broadcastNumericUpDown.AccessibleName = ((string)(resources.GetObject("broadcastNumericUpDown.AccessibleName")));
            this.broadcastNumericUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("broadcastNumericUpDown.Anchor")));
            this.broadcastNumericUpDown.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("broadcastNumericUpDown.Dock")));
            this.broadcastNumericUpDown.Enabled = ((bool)(resources.GetObject("broadcastNumericUpDown.Enabled")));
            this.broadcastNumericUpDown.Font = ((System.Drawing.Font)(resources.GetObject("broadcastNumericUpDown.Font")));
            this.broadcastNumericUpDown.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("broadcastNumericUpDown.ImeMode")));
            this.broadcastNumericUpDown.Location = ((System.Drawing.Point)(resources.GetObject("broadcastNumericUpDown.Location")));
            this.broadcastNumericUpDown.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.broadcastNumericUpDown.Name = "broadcastNumericUpDown";
            this.broadcastNumericUpDown.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("broadcastNumericUpDown.RightToLeft")));
            this.broadcastNumericUpDown.Size = ((System.Drawing.Size)(resources.GetObject("broadcastNumericUpDown.Size")));
            this.broadcastNumericUpDown.TabIndex = ((int)(resources.GetObject("broadcastNumericUpDown.TabIndex")));
            this.broadcastNumericUpDown.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("broadcastNumericUpDown.TextAlign")));
            this.broadcastNumericUpDown.ThousandsSeparator = ((bool)(resources.GetObject("broadcastNumericUpDown.ThousandsSeparator")));
            this.broadcastNumericUpDown.UpDownAlign = ((System.Windows.Forms.LeftRightAlignment)(resources.GetObject("broadcastNumericUpDown.UpDownAlign")));
            this.broadcastNumericUpDown.Visible = ((bool)(resources.GetObject("broadcastNumericUpDown.Visible")));
            // 
            // disableBroadcastCheckBox
            // 
            this.disableBroadcastCheckBox.AccessibleDescription = ((string)(resources.GetObject("disableBroadcastCheckBox.AccessibleDescription")));
            this.disableBroadcastCheckBox.AccessibleName = ((string)(resources.GetObject("disableBroadcastCheckBox.AccessibleName")));
            this.disableBroadcastCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("disableBroadcastCheckBox.Anchor")));
            this.disableBroadcastCheckBox.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("disableBroadcastCheckBox.Appearance")));
            this.disableBroadcastCheckBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("disableBroadcastCheckBox.BackgroundImage")));
            this.disableBroadcastCheckBox.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("disableBroadcastCheckBox.CheckAlign")));
            this.disableBroadcastCheckBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("disableBroadcastCheckBox.Dock")));
            this.disableBroadcastCheckBox.Enabled = ((bool)(resources.GetObject("disableBroadcastCheckBox.Enabled")));
            this.disableBroadcastCheckBox.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("disableBroadcastCheckBox.FlatStyle")));
            this.disableBroadcastCheckBox.Font = ((System.Drawing.Font)(resources.GetObject("disableBroadcastCheckBox.Font")));
            this.disableBroadcastCheckBox.Image = ((System.Drawing.Image)(resources.GetObject("disableBroadcastCheckBox.Image")));
            this.disableBroadcastCheckBox.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("disableBroadcastCheckBox.ImageAlign")));
            this.disableBroadcastCheckBox.ImageIndex = ((int)(resources.GetObject("disableBroadcastCheckBox.ImageIndex")));
            this.disableBroadcastCheckBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("disableBroadcastCheckBox.ImeMode")));
            this.disableBroadcastCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("disableBroadcastCheckBox.Location")));
            this.disableBroadcastCheckBox.Name = "disableBroadcastCheckBox";
            this.disableBroadcastCheckBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("disableBroadcastCheckBox.RightToLeft")));
            this.disableBroadcastCheckBox.Size = ((System.Drawing.Size)(resources.GetObject("disableBroadcastCheckBox.Size")));
            this.disableBroadcastCheckBox.TabIndex = ((int)(resources.GetObject("disableBroadcastCheckBox.TabIndex")));
            this.disableBroadcastCheckBox.Text = resources.GetString("disableBroadcastCheckBox.Text");
            this.disableBroadcastCheckBox.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("disableBroadcastCheckBox.TextAlign")));
            this.disableBroadcastCheckBox.Visible = ((bool)(resources.GetObject("disableBroadcastCheckBox.Visible")));
            // 
            // disableLookupCheckbox
            // 
            this.disableLookupCheckbox.AccessibleDescription = ((string)(resources.GetObject("disableLookupCheckbox.AccessibleDescription")));
            this.disableLookupCheckbox.AccessibleName = ((string)(resources.GetObject("disableLookupCheckbox.AccessibleName")));
            this.disableLookupCheckbox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("disableLookupCheckbox.Anchor")));
            this.disableLookupCheckbox.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("disableLookupCheckbox.Appearance")));
            this.disableLookupCheckbox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("disableLookupCheckbox.BackgroundImage")));
            this.disableLookupCheckbox.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("disableLookupCheckbox.CheckAlign")));
            this.disableLookupCheckbox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("disableLookupCheckbox.Dock")));
            this.disableLookupCheckbox.Enabled = ((bool)(resources.GetObject("disableLookupCheckbox.Enabled")));
            this.disableLookupCheckbox.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("disableLookupCheckbox.FlatStyle")));
            this.disableLookupCheckbox.Font = ((System.Drawing.Font)(resources.GetObject("disableLookupCheckbox.Font")));
            this.disableLookupCheckbox.Image = ((System.Drawing.Image)(resources.GetObject("disableLookupCheckbox.Image")));
            this.disableLookupCheckbox.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("disableLookupCheckbox.ImageAlign")));
            this.disableLookupCheckbox.ImageIndex = ((int)(resources.GetObject("disableLookupCheckbox.ImageIndex")));
            this.disableLookupCheckbox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("disableLookupCheckbox.ImeMode")));
            this.disableLookupCheckbox.Location = ((System.Drawing.Point)(resources.GetObject("disableLookupCheckbox.Location")));
            this.disableLookupCheckbox.Name = "disableLookupCheckbox";
            this.disableLookupCheckbox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("disableLookupCheckbox.RightToLeft")));
            this.disableLookupCheckbox.Size = ((System.Drawing.Size)(resources.GetObject("disableLookupCheckbox.Size")));
            this.disableLookupCheckbox.TabIndex = ((int)(resources.GetObject("disableLookupCheckbox.TabIndex")));
            this.disableLookupCheckbox.Text = resources.GetString("disableLookupCheckbox.Text");
            this.disableLookupCheckbox.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("disableLookupCheckbox.TextAlign")));
            this.disableLookupCheckbox.Visible = ((bool)(resources.GetObject("disableLookupCheckbox.Visible")));
            // 
            // millisecond1Label
            // 
            this.millisecond1Label.AccessibleDescription = ((string)(resources.GetObject("millisecond1Label.AccessibleDescription")));
            this.millisecond1Label.AccessibleName = ((string)(resources.GetObject("millisecond1Label.AccessibleName")));
            this.millisecond1Label.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("millisecond1Label.Anchor")));
            this.millisecond1Label.AutoSize = ((bool)(resources.GetObject("millisecond1Label.AutoSize")));
            this.millisecond1Label.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("millisecond1Label.Dock")));
            this.millisecond1Label.Enabled = ((bool)(resources.GetObject("millisecond1Label.Enabled")));
            this.millisecond1Label.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.millisecond1Label.Font = ((System.Drawing.Font)(resources.GetObject("millisecond1Label.Font")));
            this.millisecond1Label.Image = ((System.Drawing.Image)(resources.GetObject("millisecond1Label.Image")));
            this.millisecond1Label.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("millisecond1Label.ImageAlign")));
            this.millisecond1Label.ImageIndex = ((int)(resources.GetObject("millisecond1Label.ImageIndex")));
            this.millisecond1Label.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("millisecond1Label.ImeMode")));
            this.millisecond1Label.Location = ((System.Drawing.Point)(resources.GetObject("millisecond1Label.Location")));
            this.millisecond1Label.Name = "millisecond1Label";
            this.millisecond1Label.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("millisecond1Label.RightToLeft")));
            this.millisecond1Label.Size = ((System.Drawing.Size)(resources.GetObject("millisecond1Label.Size")));
            this.millisecond1Label.TabIndex = ((int)(resources.GetObject("millisecond1Label.TabIndex")));
            this.millisecond1Label.Text = resources.GetString("millisecond1Label.Text");
            this.millisecond1Label.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("millisecond1Label.TextAlign")));
            this.millisecond1Label.Visible = ((bool)(resources.GetObject("millisecond1Label.Visible")));
            // 
            // millisecond2Label
            // 
            this.millisecond2Label.AccessibleDescription = ((string)(resources.GetObject("millisecond2Label.AccessibleDescription")));
            this.millisecond2Label.AccessibleName = ((string)(resources.GetObject("millisecond2Label.AccessibleName")));
            this.millisecond2Label.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("millisecond2Label.Anchor")));
            this.millisecond2Label.AutoSize = ((bool)(resources.GetObject("millisecond2Label.AutoSize")));
            this.millisecond2Label.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("millisecond2Label.Dock")));
            this.millisecond2Label.Enabled = ((bool)(resources.GetObject("millisecond2Label.Enabled")));
            this.millisecond2Label.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.millisecond2Label.Font = ((System.Drawing.Font)(resources.GetObject("millisecond2Label.Font")));
            this.millisecond2Label.Image = ((System.Drawing.Image)(resources.GetObject("millisecond2Label.Image")));
            this.millisecond2Label.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("millisecond2Label.ImageAlign")));
            this.millisecond2Label.ImageIndex = ((int)(resources.GetObject("millisecond2Label.ImageIndex")));
            this.millisecond2Label.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("millisecond2Label.ImeMode")));
            this.millisecond2Label.Location = ((System.Drawing.Point)(resources.GetObject("millisecond2Label.Location")));
            this.millisecond2Label.Name = "millisecond2Label";
            this.millisecond2Label.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("millisecond2Label.RightToLeft")));
            this.millisecond2Label.Size = ((System.Drawing.Size)(resources.GetObject("millisecond2Label.Size")));
            this.millisecond2Label.TabIndex = ((int)(resources.GetObject("millisecond2Label.TabIndex")));
            this.millisecond2Label.Text = resources.GetString("millisecond2Label.Text");
            this.millisecond2Label.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("millisecond2Label.TextAlign")));
            this.millisecond2Label.Visible = ((bool)(resources.GetObject("millisecond2Label.Visible")));
            // 
            // $this
            // 
            this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
            this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.millisecond2Label);
            this.Controls.Add(this.millisecond1Label);
            this.Controls.Add(this.disableBroadcastCheckBox);
            this.Controls.Add(this.broadcastNumericUpDown);
            this.Controls.Add(this.subnetBroadcastLabel);
            this.Controls.Add(this.timeoutNumericUpDown);
            this.Controls.Add(this.discoveryTimeoutLabel);
            this.Controls.Add(this.retriesNumericUpDown);
            this.Controls.Add(this.discoveryRetriesLabel);
            this.Controls.Add(this.discoveryMethodUDP);
            this.Controls.Add(this.discoveryMethodLabel);
            this.Controls.Add(this.helpLabel);
            this.Controls.Add(this.discoveryMethodTCP);
            this.Controls.Add(this.discoveryMethodBoth);
            this.Controls.Add(this.disableLookupCheckbox);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Name = "DiscoveryOptions";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
            ((System.ComponentModel.ISupportInitialize)(this.retriesNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.timeoutNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.broadcastNumericUpDown)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Runs at the start of every OnLoad, so localized strings replace the resource text each
        /// time the page loads; both millisecond labels share one key.
        /// </summary>
        protected void LocalizeComponent()
        {
            this.discoveryMethodLabel.Text = L10n.GetString("Label.DiscoveryOptions");
            this.discoveryRetriesLabel.Text = L10n.GetString("Label.DiscoveryRetries");
            this.discoveryTimeoutLabel.Text = L10n.GetString("Label.DiscoveryTimeout");
            this.subnetBroadcastLabel.Text = L10n.GetString("Label.BroadcastTimeout");
            this.disableBroadcastCheckBox.Text = L10n.GetString("Label.DisableBroadcast");
            this.disableLookupCheckbox.Text = L10n.GetString("Label.DisableLookup");
            this.millisecond1Label.Text = L10n.GetString("Label.Milliseconds");
            this.millisecond2Label.Text = L10n.GetString("Label.Milliseconds");

            this.discoveryMethodUDP.Text = L10n.GetString("DiscoveryMethods.UDP");
            this.discoveryMethodTCP.Text = L10n.GetString("DiscoveryMethods.TCP");
            this.discoveryMethodBoth.Text = L10n.GetString("DiscoveryMethods.Both");
            this.helpLabel.Text = L10n.GetString("DiscoveryOptionsPane.HelpText");
        }

        #region IPanelObject Implementation

        /// <summary>
        /// The three checks are independent; option buttons in one container exclude each other, so
        /// at most one assignment runs, and if none is checked the manager keeps its earlier
        /// method.
        /// </summary>
        public override bool OnOk()
        {
            try
            {
                if(this.discoveryMethodUDP.Checked)
                {
                    this.Manager.DiscoveryMethod = DiscoveryMethods.UDP;
                }
                if(this.discoveryMethodTCP.Checked)
                {
                    this.Manager.DiscoveryMethod = DiscoveryMethods.TCP;
                }
                if(this.discoveryMethodBoth.Checked)
                {
                    this.Manager.DiscoveryMethod = DiscoveryMethods.Both;
                }
                // Spinner values are decimals. A maximum from OnLoad above int.MaxValue would make
                // Convert.ToInt32 throw, and the catch block would return false.
                this.Manager.DiscoveryRetries = Convert.ToInt32(this.retriesNumericUpDown.Value);
                this.Manager.DiscoveryTimeout = Convert.ToInt32(this.timeoutNumericUpDown.Value);
                this.Manager.DiscoverySubnetBroadcastTimeout = Convert.ToInt32(this.broadcastNumericUpDown.Value);
                this.Manager.IsSubnetBroadcastDisabled = this.disableBroadcastCheckBox.Checked;
                this.Manager.IsDNSWINSLookupDisabled = this.disableLookupCheckbox.Checked;
                // When the catch block returns false instead, any assignments made before the
                // exception have already changed the manager.
                return true;
            }
            catch(Exception exc)
            {
                System.Diagnostics.Trace.WriteLine("Exception storing " + this.ToString() + " options " + exc.Message);
                return false;
            }
        }

        public override bool OnLoad()
        {
            try
            {
                this.LocalizeComponent();

                // A method value not listed here leaves the option buttons as they were, which is
                // none checked on a first load.
                switch(this.Manager.DiscoveryMethod)
                {
                    case DiscoveryMethods.UDP:
                        this.discoveryMethodUDP.Checked = true;
                        break;
                    case DiscoveryMethods.TCP:
                        this.discoveryMethodTCP.Checked = true;
                        break;
                    case DiscoveryMethods.Both:
                        this.discoveryMethodBoth.Checked = true;
                        break;
                }

                // Value is set while the designer limits still apply (0 to int.MaxValue), so a
                // negative stored value throws. Narrowing Minimum or Maximum afterwards clamps
                // Value: a stored 0 with a range minimum of 1 shows as 1.
                this.retriesNumericUpDown.Value = this.Manager.DiscoveryRetries;
                this.retriesNumericUpDown.Minimum = this.Manager.DiscoveryRetriesRange.Minimum;
                this.retriesNumericUpDown.Maximum = this.Manager.DiscoveryRetriesRange.Maximum;
                this.retriesNumericUpDown.Increment = this.Manager.DiscoveryRetriesRange.Increment;

                this.timeoutNumericUpDown.Value = this.Manager.DiscoveryTimeout;
                this.timeoutNumericUpDown.Minimum = this.Manager.DiscoveryTimeoutRange.Minimum;
                this.timeoutNumericUpDown.Maximum = this.Manager.DiscoveryTimeoutRange.Maximum;
                this.timeoutNumericUpDown.Increment = this.Manager.DiscoveryTimeoutRange.Increment;

                this.broadcastNumericUpDown.Value = this.Manager.DiscoverySubnetBroadcastTimeout;
                this.broadcastNumericUpDown.Minimum = this.Manager.DiscoverySubnetBroadcastTimeoutRange.Minimum;
                this.broadcastNumericUpDown.Maximum = this.Manager.DiscoverySubnetBroadcastTimeoutRange.Maximum;
                this.broadcastNumericUpDown.Increment = this.Manager.DiscoverySubnetBroadcastTimeoutRange.Increment;

                // These checkboxes only read and write the manager's flags; they do not enable or
                // disable the spinners.
                this.disableBroadcastCheckBox.Checked = this.Manager.IsSubnetBroadcastDisabled;
                this.disableLookupCheckbox.Checked = this.Manager.IsDNSWINSLookupDisabled;
                return true;
            }
            catch(Exception exc)
            {
                System.Diagnostics.Trace.WriteLine("Exception loading " + this.ToString() + " options " + exc.Message);
                return false;
            }
        }

        /// <summary>
        /// Fixed help topic for this page, whatever is selected.
        /// </summary>
        public override HelpIDs HelpID
        {
            get
            {
                return HelpIDs.idPackageLogDiscoveryOptions;
            }
        }

        public override void ShowPanel()
        {
            base.Show();
        }

        /// <summary>
        /// Read from the localization table on every access, so the tree label follows the current
        /// strings.
        /// </summary>
        public override string TreeNodeName
        {
            get
            {
                return L10n.GetString("DeliveryPages.Discovery");
            }
        }
        #endregion

    }
}
