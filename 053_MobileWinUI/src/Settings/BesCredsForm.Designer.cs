namespace Mobile.WinUI.Settings
{
    partial class BesCredsForm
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BesCredsForm));
            this._saveButton = new System.Windows.Forms.Button();
            this._passwordTextBox = new System.Windows.Forms.TextBox();
            this.PasswordLable = new System.Windows.Forms.Label();
            this._userTextBox = new System.Windows.Forms.TextBox();
            this._domainAndUserNameLabel = new System.Windows.Forms.Label();
            this.ServerAddressExampleLable = new System.Windows.Forms.Label();
            this.ServerAddressLabel = new System.Windows.Forms.Label();
            this._serverAddressTextBox = new System.Windows.Forms.TextBox();
            this._cancelButton = new System.Windows.Forms.Button();
            this._authMethodComboBox = new System.Windows.Forms.ComboBox();
            this._userNameLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this._ep = new System.Windows.Forms.ErrorProvider(this.components);
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this._ep)).BeginInit();
            this.SuspendLayout();
            // 
            // _saveButton
            // 
            resources.ApplyResources(this._saveButton, "_saveButton");
            this._saveButton.ForeColor = System.Drawing.SystemColors.ControlText;
            this._saveButton.Name = "_saveButton";
            this._saveButton.UseVisualStyleBackColor = true;
            this._saveButton.Click += new System.EventHandler(this._saveButton_Click);
            // 
            // _passwordTextBox
            // 
            resources.ApplyResources(this._passwordTextBox, "_passwordTextBox");
            this._passwordTextBox.Name = "_passwordTextBox";
            this._passwordTextBox.UseSystemPasswordChar = true;
            this._passwordTextBox.TextChanged += new System.EventHandler(this.textBoxPassword_TextChanged);
            // 
            // PasswordLable
            // 
            resources.ApplyResources(this.PasswordLable, "PasswordLable");
            this.PasswordLable.ForeColor = System.Drawing.SystemColors.ControlText;
            this.PasswordLable.Name = "PasswordLable";
            // 
            // _userTextBox
            // 
            resources.ApplyResources(this._userTextBox, "_userTextBox");
            this._userTextBox.Name = "_userTextBox";
            // 
            // _domainAndUserNameLabel
            // 
            resources.ApplyResources(this._domainAndUserNameLabel, "_domainAndUserNameLabel");
            this._domainAndUserNameLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this._domainAndUserNameLabel.Name = "_domainAndUserNameLabel";
            // 
            // ServerAddressExampleLable
            // 
            resources.ApplyResources(this.ServerAddressExampleLable, "ServerAddressExampleLable");
            this.ServerAddressExampleLable.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ServerAddressExampleLable.Name = "ServerAddressExampleLable";
            // 
            // ServerAddressLabel
            // 
            resources.ApplyResources(this.ServerAddressLabel, "ServerAddressLabel");
            this.ServerAddressLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ServerAddressLabel.Name = "ServerAddressLabel";
            // 
            // _serverAddressTextBox
            // 
            resources.ApplyResources(this._serverAddressTextBox, "_serverAddressTextBox");
            this._serverAddressTextBox.Name = "_serverAddressTextBox";
            // 
            // _cancelButton
            // 
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.ForeColor = System.Drawing.SystemColors.ControlText;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            // 
            // _authMethodComboBox
            // 
            this._authMethodComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._authMethodComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._authMethodComboBox, "_authMethodComboBox");
            this._authMethodComboBox.Name = "_authMethodComboBox";
            this._authMethodComboBox.SelectedIndexChanged += new System.EventHandler(this._authMethodComboBox_SelectedIndexChanged);
            this._authMethodComboBox.SelectedValueChanged += new System.EventHandler(this._authMethodComboBox_SelectedValueChanged);
            // 
            // _userNameLabel
            // 
            resources.ApplyResources(this._userNameLabel, "_userNameLabel");
            this._userNameLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this._userNameLabel.Name = "_userNameLabel";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label1.Name = "label1";
            // 
            // _ep
            // 
            this._ep.ContainerControl = this;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label2.Name = "label2";
            // 
            // BesCredsForm
            // 
            this.AcceptButton = this._saveButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._userNameLabel);
            this.Controls.Add(this._authMethodComboBox);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._saveButton);
            this.Controls.Add(this._passwordTextBox);
            this.Controls.Add(this.PasswordLable);
            this.Controls.Add(this._userTextBox);
            this.Controls.Add(this._domainAndUserNameLabel);
            this.Controls.Add(this.ServerAddressExampleLable);
            this.Controls.Add(this.ServerAddressLabel);
            this.Controls.Add(this._serverAddressTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BesCredsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(this._ep)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button _saveButton;
        private System.Windows.Forms.TextBox _passwordTextBox;
        private System.Windows.Forms.Label PasswordLable;
        private System.Windows.Forms.TextBox _userTextBox;
        private System.Windows.Forms.Label _domainAndUserNameLabel;
        private System.Windows.Forms.Label ServerAddressExampleLable;
        private System.Windows.Forms.Label ServerAddressLabel;
        private System.Windows.Forms.TextBox _serverAddressTextBox;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.ComboBox _authMethodComboBox;
        private System.Windows.Forms.Label _userNameLabel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ErrorProvider _ep;
        private System.Windows.Forms.Label label2;
    }
}
