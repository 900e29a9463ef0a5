namespace CyviVia.ManagementSuite.FileReplUI.PreferredServers
{
    partial class PreferredServerIPAddresses
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreferredServerIPAddresses));
            this.btnRemoveAddress = new System.Windows.Forms.Button();
            this.btnAddAddress = new System.Windows.Forms.Button();
            this.listViewAddress = new System.Windows.Forms.ListView();
            this.columnIPAddress = new System.Windows.Forms.ColumnHeader();
            this.columnSubnetMask = new System.Windows.Forms.ColumnHeader();
            this.columnNetworkBandwidth = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            this.ip1ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ip2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ip3ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.labelAddressesSubTitle = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnNetworkBandwidth = new System.Windows.Forms.Button();
            this.btnDown = new System.Windows.Forms.Button();
            this.btnUp = new System.Windows.Forms.Button();
            this.contextMenuStrip.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnRemoveAddress
            // 
            resources.ApplyResources(this.btnRemoveAddress, "btnRemoveAddress");
            this.btnRemoveAddress.Name = "btnRemoveAddress";
            this.btnRemoveAddress.UseVisualStyleBackColor = true;
            this.btnRemoveAddress.Click += new System.EventHandler(this.btnRemoveAddress_Click);
            // 
            // btnAddAddress
            // 
            resources.ApplyResources(this.btnAddAddress, "btnAddAddress");
            this.btnAddAddress.Name = "btnAddAddress";
            this.btnAddAddress.UseVisualStyleBackColor = true;
            this.btnAddAddress.Click += new System.EventHandler(this.btnAddAddress_Click);
            // 
            // listViewAddress
            // 
            this.listViewAddress.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnIPAddress,
            this.columnSubnetMask,
            this.columnNetworkBandwidth});
            resources.ApplyResources(this.listViewAddress, "listViewAddress");
            this.listViewAddress.ForeColor = System.Drawing.SystemColors.WindowText;
            this.listViewAddress.FullRowSelect = true;
            this.listViewAddress.MultiSelect = false;
            this.listViewAddress.Name = "listViewAddress";
            this.listViewAddress.UseCompatibleStateImageBehavior = false;
            this.listViewAddress.View = System.Windows.Forms.View.Details;
            this.listViewAddress.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listViewAddress_ItemSelectionChanged);
            this.listViewAddress.MouseClick += new System.Windows.Forms.MouseEventHandler(this.listViewAddress_MouseClick);
            // 
            // columnIPAddress
            // 
            resources.ApplyResources(this.columnIPAddress, "columnIPAddress");
            // 
            // columnSubnetMask
            // 
            resources.ApplyResources(this.columnSubnetMask, "columnSubnetMask");
            // 
            // columnNetworkBandwidth
            // 
            resources.ApplyResources(this.columnNetworkBandwidth, "columnNetworkBandwidth");
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ip1ToolStripMenuItem,
            this.ip2ToolStripMenuItem,
            this.ip3ToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
            // 
            // ip1ToolStripMenuItem
            // 
            this.ip1ToolStripMenuItem.Name = "ip1ToolStripMenuItem";
            resources.ApplyResources(this.ip1ToolStripMenuItem, "ip1ToolStripMenuItem");
            this.ip1ToolStripMenuItem.Click += new System.EventHandler(this.ipMenuItem_Clicked);
            // 
            // ip2ToolStripMenuItem
            // 
            this.ip2ToolStripMenuItem.Name = "ip2ToolStripMenuItem";
            resources.ApplyResources(this.ip2ToolStripMenuItem, "ip2ToolStripMenuItem");
            this.ip2ToolStripMenuItem.Click += new System.EventHandler(this.ipMenuItem_Clicked);
            // 
            // ip3ToolStripMenuItem
            // 
            this.ip3ToolStripMenuItem.Name = "ip3ToolStripMenuItem";
            resources.ApplyResources(this.ip3ToolStripMenuItem, "ip3ToolStripMenuItem");
            this.ip3ToolStripMenuItem.Click += new System.EventHandler(this.ipMenuItem_Clicked);
            // 
            // labelAddressesSubTitle
            // 
            resources.ApplyResources(this.labelAddressesSubTitle, "labelAddressesSubTitle");
            this.labelAddressesSubTitle.Name = "labelAddressesSubTitle";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnNetworkBandwidth);
            this.groupBox1.Controls.Add(this.btnDown);
            this.groupBox1.Controls.Add(this.btnUp);
            this.groupBox1.Controls.Add(this.btnRemoveAddress);
            this.groupBox1.Controls.Add(this.btnAddAddress);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // btnNetworkBandwidth
            // 
            resources.ApplyResources(this.btnNetworkBandwidth, "btnNetworkBandwidth");
            this.btnNetworkBandwidth.Name = "btnNetworkBandwidth";
            this.btnNetworkBandwidth.UseVisualStyleBackColor = true;
            this.btnNetworkBandwidth.Click += new System.EventHandler(this.btnNetworkBandwidth_Click);
            // 
            // btnDown
            // 
            resources.ApplyResources(this.btnDown, "btnDown");
            this.btnDown.Name = "btnDown";
            this.btnDown.UseVisualStyleBackColor = true;
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // btnUp
            // 
            resources.ApplyResources(this.btnUp, "btnUp");
            this.btnUp.Name = "btnUp";
            this.btnUp.UseVisualStyleBackColor = true;
            this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
            // 
            // PreferredServerIPAddresses
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelAddressesSubTitle);
            this.Controls.Add(this.listViewAddress);
            this.Controls.Add(this.groupBox1);
            this.Name = "PreferredServerIPAddresses";
            this.contextMenuStrip.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnRemoveAddress;
        private System.Windows.Forms.Button btnAddAddress;
        private System.Windows.Forms.ListView listViewAddress;
        private System.Windows.Forms.ColumnHeader columnIPAddress;
        private System.Windows.Forms.ColumnHeader columnSubnetMask;
        private System.Windows.Forms.ColumnHeader columnNetworkBandwidth;
        private System.Windows.Forms.ToolStripMenuItem ip1ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ip2ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ip3ToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.Label labelAddressesSubTitle;
        private System.Windows.Forms.Button btnDown;
        private System.Windows.Forms.Button btnUp;
        private System.Windows.Forms.Button btnNetworkBandwidth;
        private System.Windows.Forms.GroupBox groupBox1;
    }
}
