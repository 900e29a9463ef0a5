namespace Mobile.WinUI.Policies
{
	partial class CredentialsInfoForm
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

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CredentialsInfoForm));
			this.noneRB = new System.Windows.Forms.RadioButton();
			this.useCredsRB = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.userNameTB = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.passwordTB = new System.Windows.Forms.TextBox();
			this.useCertRB = new System.Windows.Forms.RadioButton();
			this.label3 = new System.Windows.Forms.Label();
			this.rootCertCB = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.userCertCB = new System.Windows.Forms.ComboBox();
			this.okBtn = new System.Windows.Forms.Button();
			this.cancelBtn = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// noneRB
			// 
			resources.ApplyResources(this.noneRB, "noneRB");
			this.noneRB.Checked = true;
			this.noneRB.Name = "noneRB";
			this.noneRB.TabStop = true;
			this.noneRB.UseVisualStyleBackColor = true;
			this.noneRB.CheckedChanged += new System.EventHandler(this.noneRB_CheckedChanged);
			// 
			// useCredsRB
			// 
			resources.ApplyResources(this.useCredsRB, "useCredsRB");
			this.useCredsRB.Name = "useCredsRB";
			this.useCredsRB.TabStop = true;
			this.useCredsRB.UseVisualStyleBackColor = true;
			this.useCredsRB.CheckedChanged += new System.EventHandler(this.useCredsRB_CheckedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// userNameTB
			// 
			resources.ApplyResources(this.userNameTB, "userNameTB");
			this.userNameTB.Name = "userNameTB";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// passwordTB
			// 
			resources.ApplyResources(this.passwordTB, "passwordTB");
			this.passwordTB.Name = "passwordTB";
			// 
			// useCertRB
			// 
			resources.ApplyResources(this.useCertRB, "useCertRB");
			this.useCertRB.Name = "useCertRB";
			this.useCertRB.TabStop = true;
			this.useCertRB.UseVisualStyleBackColor = true;
			this.useCertRB.CheckedChanged += new System.EventHandler(this.useCertRB_CheckedChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// rootCertCB
			// 
			this.rootCertCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.rootCertCB, "rootCertCB");
			this.rootCertCB.FormattingEnabled = true;
			this.rootCertCB.Name = "rootCertCB";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// userCertCB
			// 
			this.userCertCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.userCertCB, "userCertCB");
			this.userCertCB.FormattingEnabled = true;
			this.userCertCB.Name = "userCertCB";
			// 
			// okBtn
			// 
			resources.ApplyResources(this.okBtn, "okBtn");
			this.okBtn.Name = "okBtn";
			this.okBtn.UseVisualStyleBackColor = true;
			this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
			// 
			// cancelBtn
			// 
			this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.cancelBtn, "cancelBtn");
			this.cancelBtn.Name = "cancelBtn";
			this.cancelBtn.UseVisualStyleBackColor = true;
			// 
			// CredentialsInfoForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.cancelBtn);
			this.Controls.Add(this.okBtn);
			this.Controls.Add(this.userCertCB);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.rootCertCB);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.useCertRB);
			this.Controls.Add(this.passwordTB);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.userNameTB);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.useCredsRB);
			this.Controls.Add(this.noneRB);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CredentialsInfoForm";
			this.ShowIcon = false;
			this.Load += new System.EventHandler(this.CredentialsInfoForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.RadioButton noneRB;
		private System.Windows.Forms.RadioButton useCredsRB;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox userNameTB;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox passwordTB;
		private System.Windows.Forms.RadioButton useCertRB;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox rootCertCB;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox userCertCB;
		private System.Windows.Forms.Button okBtn;
		private System.Windows.Forms.Button cancelBtn;
	}
}
