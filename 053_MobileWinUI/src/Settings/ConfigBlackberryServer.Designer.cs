namespace Mobile.WinUI.Settings
{
	partial class ConfigBlackberryServer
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

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigBlackberryServer));
			this.configureGroupBox1 = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.testCredentialsButton = new System.Windows.Forms.Button();
			this.textBoxAuthSource = new System.Windows.Forms.TextBox();
			this.textBoxUser = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.ServerAddressLabel = new System.Windows.Forms.Label();
			this.textBoxServerAddress = new System.Windows.Forms.TextBox();
			this.listBoxServers = new System.Windows.Forms.ListBox();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.editBtn = new System.Windows.Forms.Button();
			this.deleteBtn = new System.Windows.Forms.Button();
			this.addBtn = new System.Windows.Forms.Button();
			this.blackberryTT = new System.Windows.Forms.ToolTip(this.components);
			this.configureGroupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// configureGroupBox1
			// 
			this.configureGroupBox1.Controls.Add(this.label2);
			this.configureGroupBox1.Controls.Add(this.testCredentialsButton);
			this.configureGroupBox1.Controls.Add(this.textBoxAuthSource);
			this.configureGroupBox1.Controls.Add(this.textBoxUser);
			this.configureGroupBox1.Controls.Add(this.label1);
			this.configureGroupBox1.Controls.Add(this.ServerAddressLabel);
			this.configureGroupBox1.Controls.Add(this.textBoxServerAddress);
			resources.ApplyResources(this.configureGroupBox1, "configureGroupBox1");
			this.configureGroupBox1.Name = "configureGroupBox1";
			this.configureGroupBox1.TabStop = false;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// testCredentialsButton
			// 
			resources.ApplyResources(this.testCredentialsButton, "testCredentialsButton");
			this.testCredentialsButton.Name = "testCredentialsButton";
			this.blackberryTT.SetToolTip(this.testCredentialsButton, resources.GetString("testCredentialsButton.ToolTip"));
			this.testCredentialsButton.UseVisualStyleBackColor = true;
			this.testCredentialsButton.Click += new System.EventHandler(this.testCredentialsButton_Click);
			// 
			// textBoxAuthSource
			// 
			resources.ApplyResources(this.textBoxAuthSource, "textBoxAuthSource");
			this.textBoxAuthSource.Name = "textBoxAuthSource";
			this.textBoxAuthSource.ReadOnly = true;
			this.textBoxAuthSource.TabStop = false;
			// 
			// textBoxUser
			// 
			resources.ApplyResources(this.textBoxUser, "textBoxUser");
			this.textBoxUser.Name = "textBoxUser";
			this.textBoxUser.ReadOnly = true;
			this.textBoxUser.TabStop = false;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label1.Name = "label1";
			// 
			// ServerAddressLabel
			// 
			resources.ApplyResources(this.ServerAddressLabel, "ServerAddressLabel");
			this.ServerAddressLabel.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ServerAddressLabel.Name = "ServerAddressLabel";
			// 
			// textBoxServerAddress
			// 
			resources.ApplyResources(this.textBoxServerAddress, "textBoxServerAddress");
			this.textBoxServerAddress.Name = "textBoxServerAddress";
			this.textBoxServerAddress.ReadOnly = true;
			// 
			// listBoxServers
			// 
			this.listBoxServers.FormattingEnabled = true;
			resources.ApplyResources(this.listBoxServers, "listBoxServers");
			this.listBoxServers.Name = "listBoxServers";
			this.listBoxServers.SelectedIndexChanged += new System.EventHandler(this.listBoxServers_SelectedIndexChanged);
			this.listBoxServers.SelectedValueChanged += new System.EventHandler(this.listBoxServers_SelectedValueChanged);
			this.listBoxServers.DoubleClick += new System.EventHandler(this.listBoxServers_DoubleClick);
			this.listBoxServers.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listBoxServers_KeyUp);
			// 
			// textBox1
			// 
			this.textBox1.BackColor = System.Drawing.SystemColors.Control;
			this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.textBox1, "textBox1");
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.TabStop = false;
			// 
			// editBtn
			// 
			resources.ApplyResources(this.editBtn, "editBtn");
			this.editBtn.Name = "editBtn";
			this.blackberryTT.SetToolTip(this.editBtn, resources.GetString("editBtn.ToolTip"));
			this.editBtn.UseVisualStyleBackColor = true;
			this.editBtn.Click += new System.EventHandler(this.editBtn_Click);
			// 
			// deleteBtn
			// 
			resources.ApplyResources(this.deleteBtn, "deleteBtn");
			this.deleteBtn.Name = "deleteBtn";
			this.blackberryTT.SetToolTip(this.deleteBtn, resources.GetString("deleteBtn.ToolTip"));
			this.deleteBtn.UseVisualStyleBackColor = true;
			this.deleteBtn.Click += new System.EventHandler(this.deleteBtn_Click);
			// 
			// addBtn
			// 
			resources.ApplyResources(this.addBtn, "addBtn");
			this.addBtn.Name = "addBtn";
			this.blackberryTT.SetToolTip(this.addBtn, resources.GetString("addBtn.ToolTip"));
			this.addBtn.UseVisualStyleBackColor = true;
			this.addBtn.Click += new System.EventHandler(this.addBtn_Click);
			// 
			// ConfigBlackberryServer
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.addBtn);
			this.Controls.Add(this.deleteBtn);
			this.Controls.Add(this.editBtn);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.listBoxServers);
			this.Controls.Add(this.configureGroupBox1);
			this.Name = "ConfigBlackberryServer";
			this.configureGroupBox1.ResumeLayout(false);
			this.configureGroupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.GroupBox configureGroupBox1;
		private System.Windows.Forms.TextBox textBoxUser;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBoxServerAddress;
		private System.Windows.Forms.Label ServerAddressLabel;
		private System.Windows.Forms.ListBox listBoxServers;
		private System.Windows.Forms.Button testCredentialsButton;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Button editBtn;
		private System.Windows.Forms.Button deleteBtn;
		private System.Windows.Forms.Button addBtn;
		private System.Windows.Forms.ToolTip blackberryTT;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textBoxAuthSource;
	}
}
