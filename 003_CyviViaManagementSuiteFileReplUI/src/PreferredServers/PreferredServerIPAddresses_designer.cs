/*
 * Lays out the IP range panel: a group box holding a starting and an ending IP address control,
 * Add and Remove buttons, and a details list with a start column and an end column, with text and
 * placement taken from the resources. The field-changed, click, selection and Delete-key events
 * are wired to handlers in the other half of the class, which keep the button states in step with
 * the inputs.
 */
namespace CyviVia.ManagementSuite.FileReplUI.PreferredServers
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using CyviVia.WinForms.Control.IPAddressControlLib;

    /// <summary>
    /// Summary description for PreferredServerIPAddresses.
    /// </summary>
    public partial class PreferredServerIPAddresses : PreferredServerCustomPanelObject
    {
        /// <summary>
        /// Releases the component container only on an explicit dispose and only when it exists,
        /// then lets the base panel release its own resources.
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreferredServerIPAddresses));
            this.ipRangesGroupBox = new System.Windows.Forms.GroupBox();
            this.endingIpAddressControl = new CyviVia.WinForms.Control.IPAddressControlLib.IPAddressControl();
            this.startingIpAddressControl = new CyviVia.WinForms.Control.IPAddressControlLib.IPAddressControl();
            this.removeIpAddress = new System.Windows.Forms.Button();
            this.addIpAddressButton = new System.Windows.Forms.Button();
            this.ipAddressListView = new System.Windows.Forms.ListView();
            this.startingIpColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.endingIpColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.endingIPLabel = new System.Windows.Forms.Label();
            this.startingIPLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.ipRangesGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // ipRangesGroupBox
            // 
            this.ipRangesGroupBox.Controls.Add(this.endingIpAddressControl);
            this.ipRangesGroupBox.Controls.Add(this.startingIpAddressControl);
            this.ipRangesGroupBox.Controls.Add(this.removeIpAddress);
            this.ipRangesGroupBox.Controls.Add(this.addIpAddressButton);
            this.ipRangesGroupBox.Controls.Add(this.ipAddressListView);
            this.ipRangesGroupBox.Controls.Add(this.endingIPLabel);
            this.ipRangesGroupBox.Controls.Add(this.startingIPLabel);
            resources.ApplyResources(this.ipRangesGroupBox, "ipRangesGroupBox");
            this.ipRangesGroupBox.Name = "ipRangesGroupBox";
            this.ipRangesGroupBox.TabStop = false;
            // 
            // endingIpAddressControl
            // 
            this.endingIpAddressControl.BackColor = System.Drawing.SystemColors.Window;
            this.endingIpAddressControl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.endingIpAddressControl, "endingIpAddressControl");
            this.endingIpAddressControl.Name = "endingIpAddressControl";
            this.endingIpAddressControl.ReadOnly = false;
            this.endingIpAddressControl.FieldChangedEvent += new FieldChangedHandler(this.ipAddressFieldChangedEvent);
            // 
            // startingIpAddressControl
            // 
            this.startingIpAddressControl.BackColor = System.Drawing.SystemColors.Window;
            this.startingIpAddressControl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.startingIpAddressControl, "startingIpAddressControl");
            this.startingIpAddressControl.Name = "startingIpAddressControl";
            this.startingIpAddressControl.ReadOnly = false;
            this.startingIpAddressControl.FieldChangedEvent += new FieldChangedHandler(this.ipAddressFieldChangedEvent);
            // 
            // removeIpAddress
            // 
            resources.ApplyResources(this.removeIpAddress, "removeIpAddress");
            this.removeIpAddress.Name = "removeIpAddress";
            this.removeIpAddress.Click += new System.EventHandler(this.removeIpAddress_Click);
            // 
            // addIpAddressButton
            // 
            resources.ApplyResources(this.addIpAddressButton, "addIpAddressButton");
            this.addIpAddressButton.Name = "addIpAddressButton";
            this.addIpAddressButton.Click += new System.EventHandler(this.addIpAddressButton_Click);
            // 
            // ipAddressListView
            // 
            this.ipAddressListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.startingIpColumnHeader,
            this.endingIpColumnHeader});
            resources.ApplyResources(this.ipAddressListView, "ipAddressListView");
            this.ipAddressListView.Name = "ipAddressListView";
            this.ipAddressListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.ipAddressListView.UseCompatibleStateImageBehavior = false;
            this.ipAddressListView.View = System.Windows.Forms.View.Details;
            this.ipAddressListView.SelectedIndexChanged += new EventHandler(ipAddressListView_SelectedIndexChanged);
            this.ipAddressListView.KeyDown += new KeyEventHandler(ipAddressListView_KeyDown);
            // 
            // startingIpColumnHeader
            // 
            resources.ApplyResources(this.startingIpColumnHeader, "startingIpColumnHeader");
            // 
            // endingIpColumnHeader
            // 
            resources.ApplyResources(this.endingIpColumnHeader, "endingIpColumnHeader");
            // 
            // endingIPLabel
            // 
            resources.ApplyResources(this.endingIPLabel, "endingIPLabel");
            this.endingIPLabel.Name = "endingIPLabel";
            // 
            // startingIPLabel
            // 
            resources.ApplyResources(this.startingIPLabel, "startingIPLabel");
            this.startingIPLabel.Name = "startingIPLabel";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // PreferredServerIPAddresses
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.ipRangesGroupBox);
            this.Name = "PreferredServerIPAddresses";
            this.ipRangesGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox ipRangesGroupBox;
        private CyviVia.WinForms.Control.IPAddressControlLib.IPAddressControl endingIpAddressControl;
        private CyviVia.WinForms.Control.IPAddressControlLib.IPAddressControl startingIpAddressControl;
        private System.Windows.Forms.Button removeIpAddress;
        private System.Windows.Forms.Button addIpAddressButton;
        /// <summary>
        /// Sorted ascending on the item text, which is the start address, so rows appear in string
        /// order, not numeric address order.
        /// </summary>
        private System.Windows.Forms.ListView ipAddressListView;
        private System.Windows.Forms.ColumnHeader startingIpColumnHeader;
        private System.Windows.Forms.ColumnHeader endingIpColumnHeader;
        private System.Windows.Forms.Label endingIPLabel;
        private System.Windows.Forms.Label startingIPLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
    }
}
