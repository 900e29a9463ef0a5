using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mobile.WinUI.Settings
{
    partial class ConfigureiOSEnrollmentSettings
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureiOSEnrollmentSettings));
            this.pushCertSubjectTB = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.descriptionTB = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.profileNameTB = new System.Windows.Forms.TextBox();
            this.organizationTB = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.developmentChk = new System.Windows.Forms.CheckBox();
            this.cryptoCredentialCB = new System.Windows.Forms.ComboBox();
            this.payloadItemsCLB = new System.Windows.Forms.CheckedListBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox4 = new System.Windows.Forms.TextBox();
            this.payloadBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // pushCertSubjectTB
            // 
            resources.ApplyResources(this.pushCertSubjectTB, "pushCertSubjectTB");
            this.pushCertSubjectTB.Name = "pushCertSubjectTB";
            this.pushCertSubjectTB.TextChanged += new System.EventHandler(this.TB_TextChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // descriptionTB
            // 
            resources.ApplyResources(this.descriptionTB, "descriptionTB");
            this.descriptionTB.Name = "descriptionTB";
            this.descriptionTB.TextChanged += new System.EventHandler(this.TB_TextChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // profileNameTB
            // 
            resources.ApplyResources(this.profileNameTB, "profileNameTB");
            this.profileNameTB.Name = "profileNameTB";
            this.profileNameTB.TextChanged += new System.EventHandler(this.TB_TextChanged);
            // 
            // organizationTB
            // 
            resources.ApplyResources(this.organizationTB, "organizationTB");
            this.organizationTB.Name = "organizationTB";
            this.organizationTB.TextChanged += new System.EventHandler(this.TB_TextChanged);
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // developmentChk
            // 
            resources.ApplyResources(this.developmentChk, "developmentChk");
            this.developmentChk.Name = "developmentChk";
            this.developmentChk.UseVisualStyleBackColor = true;
            this.developmentChk.CheckedChanged += new System.EventHandler(this.developmentChk_CheckedChanged);
            // 
            // cryptoCredentialCB
            // 
            this.cryptoCredentialCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cryptoCredentialCB.FormattingEnabled = true;
            resources.ApplyResources(this.cryptoCredentialCB, "cryptoCredentialCB");
            this.cryptoCredentialCB.Name = "cryptoCredentialCB";
            this.cryptoCredentialCB.Sorted = true;
            this.cryptoCredentialCB.SelectedIndexChanged += new System.EventHandler(this.cryptoCredentialCB_SelectedIndexChanged);
            // 
            // payloadItemsCLB
            // 
            this.payloadItemsCLB.CheckOnClick = true;
            this.payloadItemsCLB.FormattingEnabled = true;
            resources.ApplyResources(this.payloadItemsCLB, "payloadItemsCLB");
            this.payloadItemsCLB.Name = "payloadItemsCLB";
            this.payloadItemsCLB.Sorted = true;
            this.payloadItemsCLB.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.payloadItemsCLB_ItemCheck);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // textBox4
            // 
            this.textBox4.BackColor = System.Drawing.SystemColors.Control;
            this.textBox4.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textBox4, "textBox4");
            this.textBox4.Name = "textBox4";
            this.textBox4.TabStop = false;
            // 
            // payloadBtn
            // 
            resources.ApplyResources(this.payloadBtn, "payloadBtn");
            this.payloadBtn.Name = "payloadBtn";
            this.payloadBtn.UseVisualStyleBackColor = true;
            this.payloadBtn.Click += new System.EventHandler(this.payloadBtn_Click);
            // 
            // ConfigureiOSEnrollmentSettings
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.payloadBtn);
            this.Controls.Add(this.textBox4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.payloadItemsCLB);
            this.Controls.Add(this.cryptoCredentialCB);
            this.Controls.Add(this.developmentChk);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.profileNameTB);
            this.Controls.Add(this.organizationTB);
            this.Controls.Add(this.descriptionTB);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pushCertSubjectTB);
            this.Name = "ConfigureiOSEnrollmentSettings";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private TextBox pushCertSubjectTB;
        private Label label4;
        private Label label5;
        private Label label1;
        private TextBox descriptionTB;
        private Label label2;
        private TextBox profileNameTB;
        private TextBox organizationTB;
        private Label label12;
        private CheckBox developmentChk;
        private ComboBox cryptoCredentialCB;
        private CheckedListBox payloadItemsCLB;
        private Label label3;
        private TextBox textBox4;
        private Button payloadBtn;
    }
}
