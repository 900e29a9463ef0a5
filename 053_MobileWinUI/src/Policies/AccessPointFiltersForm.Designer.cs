namespace Mobile.WinUI.Policies
{
    partial class AccessPointFiltersForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccessPointFiltersForm));
            this.accessPointLV = new System.Windows.Forms.ListView();
            this.ssidHeader = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.securityHeader = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.addBtn = new System.Windows.Forms.Button();
            this.editBtn = new System.Windows.Forms.Button();
            this.deleteBtn = new System.Windows.Forms.Button();
            this.okBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // accessPointLV
            // 
            this.accessPointLV.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ssidHeader,
            this.securityHeader});
            this.accessPointLV.FullRowSelect = true;
            this.accessPointLV.GridLines = true;
            this.accessPointLV.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.accessPointLV.HideSelection = false;
            resources.ApplyResources(this.accessPointLV, "accessPointLV");
            this.accessPointLV.MultiSelect = false;
            this.accessPointLV.Name = "accessPointLV";
            this.accessPointLV.UseCompatibleStateImageBehavior = false;
            this.accessPointLV.View = System.Windows.Forms.View.Details;
            this.accessPointLV.SelectedIndexChanged += new System.EventHandler(this.accessPointLV_SelectedIndexChanged);
            // 
            // ssidHeader
            // 
            resources.ApplyResources(this.ssidHeader, "ssidHeader");
            // 
            // securityHeader
            // 
            resources.ApplyResources(this.securityHeader, "securityHeader");
            // 
            // addBtn
            // 
            resources.ApplyResources(this.addBtn, "addBtn");
            this.addBtn.Name = "addBtn";
            this.addBtn.UseVisualStyleBackColor = true;
            this.addBtn.Click += new System.EventHandler(this.addBtn_Click);
            // 
            // editBtn
            // 
            resources.ApplyResources(this.editBtn, "editBtn");
            this.editBtn.Name = "editBtn";
            this.editBtn.UseVisualStyleBackColor = true;
            this.editBtn.Click += new System.EventHandler(this.editBtn_Click);
            // 
            // deleteBtn
            // 
            resources.ApplyResources(this.deleteBtn, "deleteBtn");
            this.deleteBtn.Name = "deleteBtn";
            this.deleteBtn.UseVisualStyleBackColor = true;
            this.deleteBtn.Click += new System.EventHandler(this.deleteBtn_Click);
            // 
            // okBtn
            // 
            resources.ApplyResources(this.okBtn, "okBtn");
            this.okBtn.Name = "okBtn";
            this.okBtn.UseVisualStyleBackColor = true;
            this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
            // 
            // AccessPointFiltersForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.okBtn);
            this.Controls.Add(this.deleteBtn);
            this.Controls.Add(this.editBtn);
            this.Controls.Add(this.addBtn);
            this.Controls.Add(this.accessPointLV);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AccessPointFiltersForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Load += new System.EventHandler(this.AccessPointFiltersForm_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView accessPointLV;
        private System.Windows.Forms.ColumnHeader ssidHeader;
        private System.Windows.Forms.ColumnHeader securityHeader;
        private System.Windows.Forms.Button addBtn;
        private System.Windows.Forms.Button editBtn;
        private System.Windows.Forms.Button deleteBtn;
        private System.Windows.Forms.Button okBtn;
    }
}
