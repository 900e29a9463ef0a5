namespace Mobile.WinUI.Settings
{
    partial class ConfigureiOSSettings
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose( );
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        private void InitializeComponent( )
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( ConfigureiOSSettings ) );
            this.userRemoveChk = new System.Windows.Forms.CheckBox( );
            this.passwordChk = new System.Windows.Forms.CheckBox( );
            this.password = new System.Windows.Forms.TextBox( );
            this.textBox2 = new System.Windows.Forms.TextBox( );
            this.label1 = new System.Windows.Forms.Label( );
            this.rootCertCB = new System.Windows.Forms.ComboBox( );
            this.label2 = new System.Windows.Forms.Label( );
            this.signCertCB = new System.Windows.Forms.ComboBox( );
            this.encryptCertCB = new System.Windows.Forms.ComboBox( );
            this.groupBox1 = new System.Windows.Forms.GroupBox( );
            this.label3 = new System.Windows.Forms.Label( );
            this.encryptionLbl = new System.Windows.Forms.TextBox( );
            this.showCharactersChk = new System.Windows.Forms.CheckBox( );
            this.label4 = new System.Windows.Forms.Label( );
            this.payloadBtn = new System.Windows.Forms.Button( );
            this.label5 = new System.Windows.Forms.Label( );
            this.groupBox1.SuspendLayout( );
            this.SuspendLayout( );
            // 
            // userRemoveChk
            // 
            resources.ApplyResources( this.userRemoveChk, "userRemoveChk" );
            this.userRemoveChk.Name = "userRemoveChk";
            this.userRemoveChk.UseVisualStyleBackColor = true;
            this.userRemoveChk.CheckedChanged += new System.EventHandler( this.userRemoveChk_CheckedChanged );
            // 
            // passwordChk
            // 
            resources.ApplyResources( this.passwordChk, "passwordChk" );
            this.passwordChk.Name = "passwordChk";
            this.passwordChk.UseVisualStyleBackColor = true;
            this.passwordChk.CheckedChanged += new System.EventHandler( this.passwordChk_CheckedChanged );
            // 
            // password
            // 
            resources.ApplyResources( this.password, "password" );
            this.password.Name = "password";
            this.password.UseSystemPasswordChar = true;
            this.password.TextChanged += new System.EventHandler( this.password_TextChanged );
            // 
            // textBox2
            // 
            this.textBox2.BackColor = System.Drawing.SystemColors.Control;
            this.textBox2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources( this.textBox2, "textBox2" );
            this.textBox2.Name = "textBox2";
            this.textBox2.ReadOnly = true;
            this.textBox2.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources( this.label1, "label1" );
            this.label1.Name = "label1";
            // 
            // rootCertCB
            // 
            this.rootCertCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.rootCertCB.FormattingEnabled = true;
            resources.ApplyResources( this.rootCertCB, "rootCertCB" );
            this.rootCertCB.Name = "rootCertCB";
            this.rootCertCB.Sorted = true;
            this.rootCertCB.Click += new System.EventHandler( this.rootCertCB_Click );
            // 
            // label2
            // 
            resources.ApplyResources( this.label2, "label2" );
            this.label2.Name = "label2";
            // 
            // signCertCB
            // 
            this.signCertCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.signCertCB.FormattingEnabled = true;
            resources.ApplyResources( this.signCertCB, "signCertCB" );
            this.signCertCB.Name = "signCertCB";
            this.signCertCB.Sorted = true;
            this.signCertCB.SelectedIndexChanged += new System.EventHandler( this.CertSignCB_SelectedIndexChanged );
            // 
            // encryptCertCB
            // 
            this.encryptCertCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.encryptCertCB.FormattingEnabled = true;
            resources.ApplyResources( this.encryptCertCB, "encryptCertCB" );
            this.encryptCertCB.Name = "encryptCertCB";
            this.encryptCertCB.Sorted = true;
            this.encryptCertCB.SelectedIndexChanged += new System.EventHandler( this.CertEncryptCB_SelectedIndexChanged );
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add( this.label3 );
            this.groupBox1.Controls.Add( this.encryptionLbl );
            this.groupBox1.Controls.Add( this.showCharactersChk );
            this.groupBox1.Controls.Add( this.password );
            this.groupBox1.Controls.Add( this.encryptCertCB );
            this.groupBox1.Controls.Add( this.passwordChk );
            this.groupBox1.Controls.Add( this.userRemoveChk );
            this.groupBox1.Controls.Add( this.signCertCB );
            this.groupBox1.Controls.Add( this.label2 );
            resources.ApplyResources( this.groupBox1, "groupBox1" );
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources( this.label3, "label3" );
            this.label3.Name = "label3";
            // 
            // encryptionLbl
            // 
            this.encryptionLbl.BackColor = System.Drawing.SystemColors.Control;
            this.encryptionLbl.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources( this.encryptionLbl, "encryptionLbl" );
            this.encryptionLbl.Name = "encryptionLbl";
            this.encryptionLbl.ReadOnly = true;
            this.encryptionLbl.TabStop = false;
            // 
            // showCharactersChk
            // 
            resources.ApplyResources( this.showCharactersChk, "showCharactersChk" );
            this.showCharactersChk.Name = "showCharactersChk";
            this.showCharactersChk.UseVisualStyleBackColor = true;
            this.showCharactersChk.CheckedChanged += new System.EventHandler( this.showCharactersChk_CheckedChanged );
            // 
            // label4
            // 
            resources.ApplyResources( this.label4, "label4" );
            this.label4.Name = "label4";
            // 
            // payloadBtn
            // 
            resources.ApplyResources( this.payloadBtn, "payloadBtn" );
            this.payloadBtn.Name = "payloadBtn";
            this.payloadBtn.UseVisualStyleBackColor = true;
            this.payloadBtn.Click += new System.EventHandler( this.payloadBtn_Click );
            // 
            // label5
            // 
            resources.ApplyResources( this.label5, "label5" );
            this.label5.Name = "label5";
            // 
            // ConfigureiOSSettings
            // 
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.label5 );
            this.Controls.Add( this.payloadBtn );
            this.Controls.Add( this.label4 );
            this.Controls.Add( this.groupBox1 );
            this.Controls.Add( this.rootCertCB );
            this.Controls.Add( this.label1 );
            this.Controls.Add( this.textBox2 );
            this.Name = "ConfigureiOSSettings";
            this.groupBox1.ResumeLayout( false );
            this.groupBox1.PerformLayout( );
            this.ResumeLayout( false );
            this.PerformLayout( );
        }

        #endregion

        private System.Windows.Forms.CheckBox userRemoveChk;
        private System.Windows.Forms.CheckBox passwordChk;
        private System.Windows.Forms.TextBox password;
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox rootCertCB;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox signCertCB;
        private System.Windows.Forms.ComboBox encryptCertCB;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button payloadBtn;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox showCharactersChk;
        private System.Windows.Forms.TextBox encryptionLbl;
        private System.Windows.Forms.Label label3;
    }
}
