namespace Mobile.WinUI.Settings
{
    partial class ConfigureExchange2007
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureExchange2007));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._testCredentialButton = new System.Windows.Forms.Button();
            this._passwordTextBox = new System.Windows.Forms.TextBox();
            this.PasswordLable = new System.Windows.Forms.Label();
            this._userNameTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.exchangeNoteLabel = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._testCredentialButton);
            this.groupBox1.Controls.Add(this._passwordTextBox);
            this.groupBox1.Controls.Add(this.PasswordLable);
            this.groupBox1.Controls.Add(this._userNameTextBox);
            this.groupBox1.Controls.Add(this.label1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // _testCredentialButton
            // 
            resources.ApplyResources(this._testCredentialButton, "_testCredentialButton");
            this._testCredentialButton.Name = "_testCredentialButton";
            this._testCredentialButton.UseVisualStyleBackColor = true;
            this._testCredentialButton.Click += new System.EventHandler(this._testCredentialButton_Click);
            // 
            // _passwordTextBox
            // 
            resources.ApplyResources(this._passwordTextBox, "_passwordTextBox");
            this._passwordTextBox.Name = "_passwordTextBox";
            this._passwordTextBox.TextChanged += new System.EventHandler(this._passwordTextBox_TextChanged);
            // 
            // PasswordLable
            // 
            resources.ApplyResources(this.PasswordLable, "PasswordLable");
            this.PasswordLable.ForeColor = System.Drawing.SystemColors.ControlText;
            this.PasswordLable.Name = "PasswordLable";
            // 
            // _userNameTextBox
            // 
            resources.ApplyResources(this._userNameTextBox, "_userNameTextBox");
            this._userNameTextBox.Name = "_userNameTextBox";
            this._userNameTextBox.TextChanged += new System.EventHandler(this._userNameTextBox_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label1.Name = "label1";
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
            // exchangeNoteLabel
            // 
            this.exchangeNoteLabel.BackColor = System.Drawing.SystemColors.Control;
            this.exchangeNoteLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.exchangeNoteLabel, "exchangeNoteLabel");
            this.exchangeNoteLabel.Name = "exchangeNoteLabel";
            this.exchangeNoteLabel.ReadOnly = true;
            this.exchangeNoteLabel.TabStop = false;
            // 
            // ConfigureExchange2007
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.exchangeNoteLabel);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.groupBox1);
            this.Name = "ConfigureExchange2007";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox _passwordTextBox;
        private System.Windows.Forms.Label PasswordLable;
        private System.Windows.Forms.TextBox _userNameTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button _testCredentialButton;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.TextBox exchangeNoteLabel;
    }
}
