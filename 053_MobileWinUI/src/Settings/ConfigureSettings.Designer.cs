namespace Mobile.WinUI.Settings
{
    partial class ConfigureSettings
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureSettings));
            this.label1 = new System.Windows.Forms.Label();
            this._recentlyDiscoveredComboBox = new System.Windows.Forms.ComboBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.startDiscoveryBtn = new System.Windows.Forms.Button();
            this.scheduleDiscoveryBtn = new System.Windows.Forms.Button();
            this.textBoxMessage = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _recentlyDiscoveredComboBox
            // 
            this._recentlyDiscoveredComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._recentlyDiscoveredComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._recentlyDiscoveredComboBox, "_recentlyDiscoveredComboBox");
            this._recentlyDiscoveredComboBox.Name = "_recentlyDiscoveredComboBox";
            this._recentlyDiscoveredComboBox.SelectedIndexChanged += new System.EventHandler(this._recentlyDiscoveredComboBox_SelectedIndexChanged);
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
            // startDiscoveryBtn
            // 
            resources.ApplyResources(this.startDiscoveryBtn, "startDiscoveryBtn");
            this.startDiscoveryBtn.Name = "startDiscoveryBtn";
            this.startDiscoveryBtn.UseVisualStyleBackColor = true;
            this.startDiscoveryBtn.Click += new System.EventHandler(this.startDiscoveryBtn_Click);
            // 
            // scheduleDiscoveryBtn
            // 
            resources.ApplyResources(this.scheduleDiscoveryBtn, "scheduleDiscoveryBtn");
            this.scheduleDiscoveryBtn.Name = "scheduleDiscoveryBtn";
            this.scheduleDiscoveryBtn.UseVisualStyleBackColor = true;
            this.scheduleDiscoveryBtn.Click += new System.EventHandler(this.scheduleDiscoveryBtn_Click);
            // 
            // textBoxMessage
            // 
            this.textBoxMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textBoxMessage, "textBoxMessage");
            this.textBoxMessage.Name = "textBoxMessage";
            this.textBoxMessage.ReadOnly = true;
            this.textBoxMessage.TabStop = false;
            // 
            // ConfigureSettings
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBoxMessage);
            this.Controls.Add(this.scheduleDiscoveryBtn);
            this.Controls.Add(this.startDiscoveryBtn);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this._recentlyDiscoveredComboBox);
            this.Controls.Add(this.label1);
            this.Name = "ConfigureSettings";
            this.VisibleChanged += new System.EventHandler(this.ConfigureSettings_VisibleChanged);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox _recentlyDiscoveredComboBox;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button startDiscoveryBtn;
        private System.Windows.Forms.Button scheduleDiscoveryBtn;
        private System.Windows.Forms.TextBox textBoxMessage;
    }
}
