namespace Mobile.WinUI.Policies
{
    partial class PoliciesForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PoliciesForm));
            this.label1 = new System.Windows.Forms.Label();
            this.policiesLB = new System.Windows.Forms.ListBox();
            this.addPolicyBtn = new System.Windows.Forms.Button();
            this.renamePolicyBtn = new System.Windows.Forms.Button();
            this.deletePolicyBtn = new System.Windows.Forms.Button();
            this.PolicyPayloadLbl = new System.Windows.Forms.Label();
            this.configLV = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.closeBtn = new System.Windows.Forms.Button();
            this.moveUpBtn = new System.Windows.Forms.Button();
            this.moveDownBtn = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.ConfigurationSplitBtn = new MobilitySplitButton.LDSplitButton();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // policiesLB
            // 
            resources.ApplyResources(this.policiesLB, "policiesLB");
            this.policiesLB.FormattingEnabled = true;
            this.policiesLB.Name = "policiesLB";
            this.policiesLB.SelectedIndexChanged += new System.EventHandler(this.policiesLB_SelectedIndexChanged);
            // 
            // addPolicyBtn
            // 
            resources.ApplyResources(this.addPolicyBtn, "addPolicyBtn");
            this.addPolicyBtn.Name = "addPolicyBtn";
            this.addPolicyBtn.UseVisualStyleBackColor = true;
            this.addPolicyBtn.Click += new System.EventHandler(this.addPolicyBtn_Click);
            // 
            // renamePolicyBtn
            // 
            resources.ApplyResources(this.renamePolicyBtn, "renamePolicyBtn");
            this.renamePolicyBtn.Name = "renamePolicyBtn";
            this.renamePolicyBtn.UseVisualStyleBackColor = true;
            this.renamePolicyBtn.Click += new System.EventHandler(this.renamePolicyBtn_Click);
            // 
            // deletePolicyBtn
            // 
            resources.ApplyResources(this.deletePolicyBtn, "deletePolicyBtn");
            this.deletePolicyBtn.Name = "deletePolicyBtn";
            this.deletePolicyBtn.UseVisualStyleBackColor = true;
            this.deletePolicyBtn.Click += new System.EventHandler(this.deletePolicyBtn_Click);
            // 
            // PolicyPayloadLbl
            // 
            resources.ApplyResources(this.PolicyPayloadLbl, "PolicyPayloadLbl");
            this.PolicyPayloadLbl.Name = "PolicyPayloadLbl";
            // 
            // configLV
            // 
            resources.ApplyResources(this.configLV, "configLV");
            this.configLV.CheckBoxes = true;
            this.configLV.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.configLV.GridLines = true;
            this.configLV.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.configLV.HideSelection = false;
            this.configLV.Name = "configLV";
            this.configLV.UseCompatibleStateImageBehavior = false;
            this.configLV.View = System.Windows.Forms.View.Details;
            this.configLV.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.configLV_ItemChecked);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // closeBtn
            // 
            resources.ApplyResources(this.closeBtn, "closeBtn");
            this.closeBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeBtn.Name = "closeBtn";
            this.closeBtn.UseVisualStyleBackColor = true;
            // 
            // moveUpBtn
            // 
            resources.ApplyResources(this.moveUpBtn, "moveUpBtn");
            this.moveUpBtn.Name = "moveUpBtn";
            this.moveUpBtn.UseVisualStyleBackColor = true;
            this.moveUpBtn.Click += new System.EventHandler(this.moveUpBtn_Click);
            // 
            // moveDownBtn
            // 
            resources.ApplyResources(this.moveDownBtn, "moveDownBtn");
            this.moveDownBtn.Name = "moveDownBtn";
            this.moveDownBtn.UseVisualStyleBackColor = true;
            this.moveDownBtn.Click += new System.EventHandler(this.moveDownBtn_Click);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // ConfigurationSplitBtn
            // 
            resources.ApplyResources(this.ConfigurationSplitBtn, "ConfigurationSplitBtn");
            this.ConfigurationSplitBtn.ButtonOptions = new[] {
        "General payloads...",
        "Evritra ThinkSlate payloads..."};
            this.ConfigurationSplitBtn.Name = "ConfigurationSplitBtn";
            this.ConfigurationSplitBtn.UseVisualStyleBackColor = true;
            // 
            // PoliciesForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ConfigurationSplitBtn);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.moveDownBtn);
            this.Controls.Add(this.moveUpBtn);
            this.Controls.Add(this.closeBtn);
            this.Controls.Add(this.configLV);
            this.Controls.Add(this.PolicyPayloadLbl);
            this.Controls.Add(this.deletePolicyBtn);
            this.Controls.Add(this.renamePolicyBtn);
            this.Controls.Add(this.addPolicyBtn);
            this.Controls.Add(this.policiesLB);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PoliciesForm";
            this.Load += new System.EventHandler(this.PoliciesForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListBox policiesLB;
        private System.Windows.Forms.Button addPolicyBtn;
        private System.Windows.Forms.Button renamePolicyBtn;
        private System.Windows.Forms.Button deletePolicyBtn;
        private System.Windows.Forms.Label PolicyPayloadLbl;
        private System.Windows.Forms.ListView configLV;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.Button closeBtn;
        private System.Windows.Forms.Button moveUpBtn;
        private System.Windows.Forms.Button moveDownBtn;
        private System.Windows.Forms.Label label3;
        private MobilitySplitButton.LDSplitButton ConfigurationSplitBtn;
        private System.Windows.Forms.ColumnHeader columnHeader3;
    }
}
