namespace ClientConfig
{
    partial class DM_Customization
    {
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DM_Customization));
            this.gBx_Customization = new System.Windows.Forms.GroupBox();
            this.gBx_Options = new System.Windows.Forms.GroupBox();
            this.checkBoxAllowLockDown = new System.Windows.Forms.CheckBox();
            this.checkBoxRunOnLogon = new System.Windows.Forms.CheckBox();
            this.gBx_ShortcutConfig = new System.Windows.Forms.GroupBox();
            this.labelCMLocation = new System.Windows.Forms.Label();
            this.checkBoxProgramGroup = new System.Windows.Forms.CheckBox();
            this.checkBoxStartMenu = new System.Windows.Forms.CheckBox();
            this.checkBoxDesktop = new System.Windows.Forms.CheckBox();
            this.gBx_Customization.SuspendLayout();
            this.gBx_Options.SuspendLayout();
            this.gBx_ShortcutConfig.SuspendLayout();
            this.SuspendLayout();
            // 
            // gBx_Customization
            // 
            this.gBx_Customization.Controls.Add(this.gBx_Options);
            this.gBx_Customization.Controls.Add(this.gBx_ShortcutConfig);
            resources.ApplyResources(this.gBx_Customization, "gBx_Customization");
            this.gBx_Customization.Name = "gBx_Customization";
            this.gBx_Customization.TabStop = false;
            // 
            // gBx_Options
            // 
            this.gBx_Options.Controls.Add(this.checkBoxAllowLockDown);
            this.gBx_Options.Controls.Add(this.checkBoxRunOnLogon);
            resources.ApplyResources(this.gBx_Options, "gBx_Options");
            this.gBx_Options.Name = "gBx_Options";
            this.gBx_Options.TabStop = false;
            // 
            // checkBoxAllowLockDown
            // 
            resources.ApplyResources(this.checkBoxAllowLockDown, "checkBoxAllowLockDown");
            this.checkBoxAllowLockDown.Name = "checkBoxAllowLockDown";
            this.checkBoxAllowLockDown.UseVisualStyleBackColor = true;
            // 
            // checkBoxRunOnLogon
            // 
            resources.ApplyResources(this.checkBoxRunOnLogon, "checkBoxRunOnLogon");
            this.checkBoxRunOnLogon.Name = "checkBoxRunOnLogon";
            this.checkBoxRunOnLogon.UseVisualStyleBackColor = true;
            // 
            // gBx_ShortcutConfig
            // 
            this.gBx_ShortcutConfig.Controls.Add(this.labelCMLocation);
            this.gBx_ShortcutConfig.Controls.Add(this.checkBoxProgramGroup);
            this.gBx_ShortcutConfig.Controls.Add(this.checkBoxStartMenu);
            this.gBx_ShortcutConfig.Controls.Add(this.checkBoxDesktop);
            resources.ApplyResources(this.gBx_ShortcutConfig, "gBx_ShortcutConfig");
            this.gBx_ShortcutConfig.Name = "gBx_ShortcutConfig";
            this.gBx_ShortcutConfig.TabStop = false;
            // 
            // labelCMLocation
            // 
            resources.ApplyResources(this.labelCMLocation, "labelCMLocation");
            this.labelCMLocation.Name = "labelCMLocation";
            // 
            // checkBoxProgramGroup
            // 
            resources.ApplyResources(this.checkBoxProgramGroup, "checkBoxProgramGroup");
            this.checkBoxProgramGroup.Checked = true;
            this.checkBoxProgramGroup.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxProgramGroup.Name = "checkBoxProgramGroup";
            this.checkBoxProgramGroup.UseVisualStyleBackColor = true;
            // 
            // checkBoxStartMenu
            // 
            resources.ApplyResources(this.checkBoxStartMenu, "checkBoxStartMenu");
            this.checkBoxStartMenu.Name = "checkBoxStartMenu";
            this.checkBoxStartMenu.UseVisualStyleBackColor = true;
            // 
            // checkBoxDesktop
            // 
            resources.ApplyResources(this.checkBoxDesktop, "checkBoxDesktop");
            this.checkBoxDesktop.Name = "checkBoxDesktop";
            this.checkBoxDesktop.UseVisualStyleBackColor = true;
            // 
            // DM_Customization
            // 
            this.Controls.Add(this.gBx_Customization);
            this.Name = "DM_Customization";
            resources.ApplyResources(this, "$this");
            this.gBx_Customization.ResumeLayout(false);
            this.gBx_Options.ResumeLayout(false);
            this.gBx_ShortcutConfig.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox gBx_ShortcutConfig;
        private System.Windows.Forms.Label labelCMLocation;
        private System.Windows.Forms.CheckBox checkBoxProgramGroup;
        private System.Windows.Forms.CheckBox checkBoxStartMenu;
        private System.Windows.Forms.CheckBox checkBoxDesktop;
        private System.Windows.Forms.GroupBox gBx_Options;
        private System.Windows.Forms.CheckBox checkBoxAllowLockDown;
        private System.Windows.Forms.CheckBox checkBoxRunOnLogon;
        private System.Windows.Forms.GroupBox gBx_Customization;
    }
}
