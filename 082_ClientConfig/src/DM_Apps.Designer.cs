namespace ClientConfig
{
    partial class DM_Apps
    {
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DM_Apps));
            this.gBx_DMConfig = new System.Windows.Forms.GroupBox();
            this.gBx_Apps = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.buttonSelect = new System.Windows.Forms.Button();
            this.buttonDeselet = new System.Windows.Forms.Button();
            this.listBoxRight = new System.Windows.Forms.ListBox();
            this.listBoxLeft = new System.Windows.Forms.ListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.richTextBoxHelp = new System.Windows.Forms.RichTextBox();
            this.gBx_DMConfig.SuspendLayout();
            this.gBx_Apps.SuspendLayout();
            this.SuspendLayout();
            // 
            // gBx_DMConfig
            // 
            this.gBx_DMConfig.Controls.Add(this.gBx_Apps);
            resources.ApplyResources(this.gBx_DMConfig, "gBx_DMConfig");
            this.gBx_DMConfig.Name = "gBx_DMConfig";
            this.gBx_DMConfig.TabStop = false;
            // 
            // gBx_Apps
            // 
            resources.ApplyResources(this.gBx_Apps, "gBx_Apps");
            this.gBx_Apps.Controls.Add(this.label3);
            this.gBx_Apps.Controls.Add(this.buttonSelect);
            this.gBx_Apps.Controls.Add(this.buttonDeselet);
            this.gBx_Apps.Controls.Add(this.listBoxRight);
            this.gBx_Apps.Controls.Add(this.listBoxLeft);
            this.gBx_Apps.Controls.Add(this.label2);
            this.gBx_Apps.Controls.Add(this.richTextBoxHelp);
            this.gBx_Apps.Name = "gBx_Apps";
            this.gBx_Apps.TabStop = false;
            // 
            // label3
            // 
            this.label3.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // buttonSelect
            // 
            resources.ApplyResources(this.buttonSelect, "buttonSelect");
            this.buttonSelect.Name = "buttonSelect";
            this.buttonSelect.Click += new System.EventHandler(this.buttonSelect_Click);
            // 
            // buttonDeselet
            // 
            resources.ApplyResources(this.buttonDeselet, "buttonDeselet");
            this.buttonDeselet.Name = "buttonDeselet";
            this.buttonDeselet.Click += new System.EventHandler(this.buttonDeselet_Click);
            // 
            // listBoxRight
            // 
            resources.ApplyResources(this.listBoxRight, "listBoxRight");
            this.listBoxRight.Name = "listBoxRight";
            this.listBoxRight.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBoxRight.SelectedIndexChanged += new System.EventHandler(this.listBox_SelectedIndexChanged);
            this.listBoxRight.DoubleClick += new System.EventHandler(this.listBoxRight_DoubleClick);
            // 
            // listBoxLeft
            // 
            resources.ApplyResources(this.listBoxLeft, "listBoxLeft");
            this.listBoxLeft.Name = "listBoxLeft";
            this.listBoxLeft.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBoxLeft.SelectedIndexChanged += new System.EventHandler(this.listBox_SelectedIndexChanged);
            this.listBoxLeft.DoubleClick += new System.EventHandler(this.listBoxLeft_DoubleClick);
            // 
            // label2
            // 
            this.label2.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // richTextBoxHelp
            // 
            resources.ApplyResources(this.richTextBoxHelp, "richTextBoxHelp");
            this.richTextBoxHelp.BackColor = System.Drawing.SystemColors.Control;
            this.richTextBoxHelp.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBoxHelp.Cursor = System.Windows.Forms.Cursors.Default;
            this.richTextBoxHelp.Name = "richTextBoxHelp";
            this.richTextBoxHelp.ReadOnly = true;
            this.richTextBoxHelp.TabStop = false;
            // 
            // DM_Apps
            // 
            this.Controls.Add(this.gBx_DMConfig);
            this.Name = "DM_Apps";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.DM_Apps_Load);
            this.gBx_DMConfig.ResumeLayout(false);
            this.gBx_Apps.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #region Control Variables

        #region Variables for control on this UserControl
        /// <summary>
        /// Variable for access string resource
        /// </summary>
        private System.Resources.ResourceManager resource1;
        /// <summary>
        /// HashTable for map applet name
        /// </summary>
        private System.Collections.Hashtable m_htAppletNameMap;

        /// <summary>
        /// AppletList stores applet's infomation.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, AppletInfo> m_AppletList;

        #endregion

        #endregion

        private System.Windows.Forms.GroupBox gBx_Apps;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button buttonSelect;
        private System.Windows.Forms.Button buttonDeselet;
        private System.Windows.Forms.ListBox listBoxRight;
        private System.Windows.Forms.ListBox listBoxLeft;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RichTextBox richTextBoxHelp;
        private System.Windows.Forms.GroupBox gBx_DMConfig;
    }
}
