namespace Mobile.WinUI.Settings
{
    partial class ConfigureExchange2010
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureExchange2010));
            this._testCredentialsButton = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._serverNameTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this._passwordTextBox = new System.Windows.Forms.TextBox();
            this.PasswordLable = new System.Windows.Forms.Label();
            this._userNameTextBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.serverHelpLabel = new System.Windows.Forms.TextBox();
            this.serverHelpTB = new System.Windows.Forms.TextBox();
            this.exceptionsLabel = new System.Windows.Forms.TextBox();
            this.devicesGV = new System.Windows.Forms.DataGridView();
            this.deviceEnabled = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.deviceTypeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.deviceDescriptionColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.grandfatherChk = new System.Windows.Forms.CheckBox();
            this.allAllowRBtn = new System.Windows.Forms.RadioButton();
            this.noAllowRBtn = new System.Windows.Forms.RadioButton();
            this.managedAllowRBtn = new System.Windows.Forms.RadioButton();
            this.addBtn = new System.Windows.Forms.Button();
            this.deleteBtn = new System.Windows.Forms.Button();
            this.editBtn = new System.Windows.Forms.Button();
            this.enrollmentServiceTT = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.devicesGV)).BeginInit();
            this.SuspendLayout();
            // 
            // _testCredentialsButton
            // 
            resources.ApplyResources(this._testCredentialsButton, "_testCredentialsButton");
            this._testCredentialsButton.Name = "_testCredentialsButton";
            this._testCredentialsButton.UseVisualStyleBackColor = true;
            this._testCredentialsButton.Click += new System.EventHandler(this._testCredentialsButton_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._testCredentialsButton);
            this.groupBox1.Controls.Add(this._serverNameTextBox);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this._passwordTextBox);
            this.groupBox1.Controls.Add(this.PasswordLable);
            this.groupBox1.Controls.Add(this._userNameTextBox);
            this.groupBox1.Controls.Add(this.label4);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // _serverNameTextBox
            // 
            resources.ApplyResources(this._serverNameTextBox, "_serverNameTextBox");
            this._serverNameTextBox.Name = "_serverNameTextBox";
            this._serverNameTextBox.TextChanged += new System.EventHandler(this.Credentials_TextChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // _passwordTextBox
            // 
            resources.ApplyResources(this._passwordTextBox, "_passwordTextBox");
            this._passwordTextBox.Name = "_passwordTextBox";
            this._passwordTextBox.TextChanged += new System.EventHandler(this.Credentials_TextChanged);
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
            this._userNameTextBox.TextChanged += new System.EventHandler(this.Credentials_TextChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label4.Name = "label4";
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
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.serverHelpLabel);
            this.groupBox2.Controls.Add(this.serverHelpTB);
            this.groupBox2.Controls.Add(this.exceptionsLabel);
            this.groupBox2.Controls.Add(this.devicesGV);
            this.groupBox2.Controls.Add(this.grandfatherChk);
            this.groupBox2.Controls.Add(this.allAllowRBtn);
            this.groupBox2.Controls.Add(this.noAllowRBtn);
            this.groupBox2.Controls.Add(this.managedAllowRBtn);
            this.groupBox2.Controls.Add(this.addBtn);
            this.groupBox2.Controls.Add(this.deleteBtn);
            this.groupBox2.Controls.Add(this.editBtn);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // serverHelpLabel
            // 
            this.serverHelpLabel.BackColor = System.Drawing.SystemColors.Control;
            this.serverHelpLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.serverHelpLabel, "serverHelpLabel");
            this.serverHelpLabel.Name = "serverHelpLabel";
            this.serverHelpLabel.ReadOnly = true;
            this.serverHelpLabel.TabStop = false;
            // 
            // serverHelpTB
            // 
            resources.ApplyResources(this.serverHelpTB, "serverHelpTB");
            this.serverHelpTB.Name = "serverHelpTB";
            this.enrollmentServiceTT.SetToolTip(this.serverHelpTB, resources.GetString("serverHelpTB.ToolTip"));
            this.serverHelpTB.TextChanged += new System.EventHandler(this.textBox2_TextChanged);
            // 
            // exceptionsLabel
            // 
            this.exceptionsLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.exceptionsLabel, "exceptionsLabel");
            this.exceptionsLabel.Name = "exceptionsLabel";
            this.exceptionsLabel.ReadOnly = true;
            this.exceptionsLabel.TabStop = false;
            // 
            // devicesGV
            // 
            this.devicesGV.AllowUserToAddRows = false;
            this.devicesGV.AllowUserToDeleteRows = false;
            this.devicesGV.AllowUserToResizeColumns = false;
            this.devicesGV.AllowUserToResizeRows = false;
            this.devicesGV.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.devicesGV.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.deviceEnabled,
            this.deviceTypeColumn,
            this.deviceDescriptionColumn});
            resources.ApplyResources(this.devicesGV, "devicesGV");
            this.devicesGV.MultiSelect = false;
            this.devicesGV.Name = "devicesGV";
            this.devicesGV.RowHeadersVisible = false;
            this.devicesGV.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.devicesGV.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.devicesGV.ShowEditingIcon = false;
            this.devicesGV.ShowRowErrors = false;
            this.devicesGV.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.devicesGV_CellContentClick);
            this.devicesGV.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.devicesGV_CellDoubleClick);
            this.devicesGV.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.devicesGV_ColumnHeaderMouseClick);
            // 
            // deviceEnabled
            // 
            this.deviceEnabled.DataPropertyName = "Enabled";
            this.deviceEnabled.Frozen = true;
            resources.ApplyResources(this.deviceEnabled, "deviceEnabled");
            this.deviceEnabled.Name = "deviceEnabled";
            this.deviceEnabled.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // deviceTypeColumn
            // 
            this.deviceTypeColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.deviceTypeColumn.DataPropertyName = "Name";
            resources.ApplyResources(this.deviceTypeColumn, "deviceTypeColumn");
            this.deviceTypeColumn.Name = "deviceTypeColumn";
            this.deviceTypeColumn.ReadOnly = true;
            // 
            // deviceDescriptionColumn
            // 
            this.deviceDescriptionColumn.DataPropertyName = "Description";
            resources.ApplyResources(this.deviceDescriptionColumn, "deviceDescriptionColumn");
            this.deviceDescriptionColumn.Name = "deviceDescriptionColumn";
            this.deviceDescriptionColumn.ReadOnly = true;
            // 
            // grandfatherChk
            // 
            resources.ApplyResources(this.grandfatherChk, "grandfatherChk");
            this.grandfatherChk.Name = "grandfatherChk";
            this.grandfatherChk.UseVisualStyleBackColor = true;
            this.grandfatherChk.CheckedChanged += new System.EventHandler(this.deviceTypeChk_CheckedChanged);
            // 
            // allAllowRBtn
            // 
            resources.ApplyResources(this.allAllowRBtn, "allAllowRBtn");
            this.allAllowRBtn.Name = "allAllowRBtn";
            this.allAllowRBtn.TabStop = true;
            this.allAllowRBtn.UseVisualStyleBackColor = true;
            this.allAllowRBtn.CheckedChanged += new System.EventHandler(this.connectionRulesChk_CheckedChanged);
            // 
            // noAllowRBtn
            // 
            resources.ApplyResources(this.noAllowRBtn, "noAllowRBtn");
            this.noAllowRBtn.Name = "noAllowRBtn";
            this.noAllowRBtn.TabStop = true;
            this.noAllowRBtn.UseVisualStyleBackColor = true;
            this.noAllowRBtn.CheckedChanged += new System.EventHandler(this.connectionRulesChk_CheckedChanged);
            // 
            // managedAllowRBtn
            // 
            resources.ApplyResources(this.managedAllowRBtn, "managedAllowRBtn");
            this.managedAllowRBtn.Name = "managedAllowRBtn";
            this.managedAllowRBtn.TabStop = true;
            this.managedAllowRBtn.UseVisualStyleBackColor = true;
            this.managedAllowRBtn.CheckedChanged += new System.EventHandler(this.connectionRulesChk_CheckedChanged);
            // 
            // addBtn
            // 
            resources.ApplyResources(this.addBtn, "addBtn");
            this.addBtn.Name = "addBtn";
            this.addBtn.UseVisualStyleBackColor = true;
            this.addBtn.Click += new System.EventHandler(this.deviceBtn_Click);
            // 
            // deleteBtn
            // 
            resources.ApplyResources(this.deleteBtn, "deleteBtn");
            this.deleteBtn.Name = "deleteBtn";
            this.deleteBtn.UseVisualStyleBackColor = true;
            this.deleteBtn.Click += new System.EventHandler(this.deleteBtn_Click);
            // 
            // editBtn
            // 
            resources.ApplyResources(this.editBtn, "editBtn");
            this.editBtn.Name = "editBtn";
            this.editBtn.UseVisualStyleBackColor = true;
            this.editBtn.Click += new System.EventHandler(this.deviceBtn_Click);
            // 
            // ConfigureExchange2010
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.groupBox2);
            this.Name = "ConfigureExchange2010";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.devicesGV)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button _testCredentialsButton;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox _serverNameTextBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox _passwordTextBox;
        private System.Windows.Forms.Label PasswordLable;
        private System.Windows.Forms.TextBox _userNameTextBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox grandfatherChk;
        private System.Windows.Forms.RadioButton noAllowRBtn;
        private System.Windows.Forms.RadioButton managedAllowRBtn;
        private System.Windows.Forms.RadioButton allAllowRBtn;
        private System.Windows.Forms.DataGridView devicesGV;
        private System.Windows.Forms.Button addBtn;
        private System.Windows.Forms.Button deleteBtn;
        private System.Windows.Forms.Button editBtn;
        private System.Windows.Forms.TextBox exceptionsLabel;
        private System.Windows.Forms.DataGridViewCheckBoxColumn deviceEnabled;
        private System.Windows.Forms.DataGridViewTextBoxColumn deviceTypeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn deviceDescriptionColumn;
        private System.Windows.Forms.TextBox serverHelpTB;
        private System.Windows.Forms.TextBox serverHelpLabel;
        private System.Windows.Forms.ToolTip enrollmentServiceTT;
    }
}
