/*
 * Lets administrators pick which agent components a client configuration installs, limiting the
 * choices by licence and user rights. OnLoad fills the check boxes from the panel manager's
 * StartDataObject and RealTimeInventoryDataObject, then hides or locks boxes by licence and
 * rights. While the panel is shown, each CheckedChanged handler pushes its box's state into a
 * matching flag on the ClientCfgPanelManager. OnOk copies every box back into the StartDataObject.
 * The Select All, Clear and Defaults buttons change many boxes at once, so their handlers fire in
 * turn.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Resources;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Reflection;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace ClientConfig
{
	/// <summary>
	/// Settings panel built on ClientConfigPanelObject; PanelManager must be a
	/// ClientCfgPanelManager, because every handler and the load and save methods cast it to one.
	/// </summary>
	public class Start : ClientConfigPanelObject 
    {
        private System.Windows.Forms.ImageList imageList1;
        private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buttonDefaults;
		private System.Windows.Forms.RichTextBox richTextBox1;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.Button button4;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.CheckBox checkBoxRemoteControl;
		private System.Windows.Forms.CheckBox checkBoxCustDataForms;
		private System.Windows.Forms.CheckBox checkBoxSoftwareDist;
		private System.Windows.Forms.CheckBox checkBoxCba;
		private System.Windows.Forms.CheckBox checkBoxFullScan;
		private System.Windows.Forms.TextBox TargetDir;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox checkBoxAntiVirus;
        private System.Windows.Forms.CheckBox checkBoxShowMenu;
        private System.Windows.Forms.Label labelSecurity;
        private System.Windows.Forms.Label labelDistribution;
        private System.Windows.Forms.Label labelStandard;
        private System.Windows.Forms.Label TreeList;
        private System.Windows.Forms.CheckBox checkBoxProfileMigration;
        private System.Resources.ResourceManager resource1;
        private System.Windows.Forms.CheckBox checkBoxRTBase;
        private System.Windows.Forms.CheckBox checkBoxRTPlus;
        private System.Windows.Forms.Label labelRTInvMon;
        private System.Windows.Forms.CheckBox checkBoxPowerManagement;
        private System.Windows.Forms.Label labelPowerManagement;
        private CheckBox checkBoxHPM;
        private System.Windows.Forms.CheckBox checkBoxEndpointSecurity;

        /// <summary>
        /// Stays false while OnLoad sets the antivirus box from stored data, so that assignment
        /// raises no install prompt; OnLoad sets it true at its end and nothing resets it.
        /// </summary>
        private bool bAntivirusSettingsLoaded = false;

		public Start()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			ResourceManager MyResource = new ResourceManager(typeof(Start));
			resource1 = new System.Resources.ResourceManager("ClientConfig.Resource1", System.Reflection.Assembly.GetExecutingAssembly());
			tagName = StartDataObject.StartTagName;
		}

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Start));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.buttonDefaults = new System.Windows.Forms.Button();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.button3 = new System.Windows.Forms.Button();
            this.button4 = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.checkBoxEndpointSecurity = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.checkBoxHPM = new System.Windows.Forms.CheckBox();
            this.checkBoxPowerManagement = new System.Windows.Forms.CheckBox();
            this.labelPowerManagement = new System.Windows.Forms.Label();
            this.labelRTInvMon = new System.Windows.Forms.Label();
            this.labelSecurity = new System.Windows.Forms.Label();
            this.labelStandard = new System.Windows.Forms.Label();
            this.checkBoxRTPlus = new System.Windows.Forms.CheckBox();
            this.checkBoxRTBase = new System.Windows.Forms.CheckBox();
            this.checkBoxAntiVirus = new System.Windows.Forms.CheckBox();
            this.checkBoxProfileMigration = new System.Windows.Forms.CheckBox();
            this.checkBoxRemoteControl = new System.Windows.Forms.CheckBox();
            this.checkBoxCustDataForms = new System.Windows.Forms.CheckBox();
            this.checkBoxSoftwareDist = new System.Windows.Forms.CheckBox();
            this.checkBoxCba = new System.Windows.Forms.CheckBox();
            this.labelDistribution = new System.Windows.Forms.Label();
            this.checkBoxFullScan = new System.Windows.Forms.CheckBox();
            this.TargetDir = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBoxShowMenu = new System.Windows.Forms.CheckBox();
            this.TreeList = new System.Windows.Forms.Label();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.MediumAquamarine;
            this.imageList1.Images.SetKeyName(0, "");
            // 
            // buttonDefaults
            // 
            resources.ApplyResources(this.buttonDefaults, "buttonDefaults");
            this.buttonDefaults.Name = "buttonDefaults";
            this.buttonDefaults.Click += new System.EventHandler(this.buttonDefaults_Click);
            // 
            // richTextBox1
            // 
            this.richTextBox1.BackColor = System.Drawing.SystemColors.Control;
            this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBox1.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.richTextBox1, "richTextBox1");
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.TabStop = false;
            // 
            // button3
            // 
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.Click += new System.EventHandler(this.buttonClear_Click);
            // 
            // button4
            // 
            resources.ApplyResources(this.button4, "button4");
            this.button4.Name = "button4";
            this.button4.Click += new System.EventHandler(this.SelectAll_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.checkBoxEndpointSecurity);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.checkBoxHPM);
            this.groupBox3.Controls.Add(this.checkBoxPowerManagement);
            this.groupBox3.Controls.Add(this.labelPowerManagement);
            this.groupBox3.Controls.Add(this.labelRTInvMon);
            this.groupBox3.Controls.Add(this.labelSecurity);
            this.groupBox3.Controls.Add(this.labelStandard);
            this.groupBox3.Controls.Add(this.checkBoxRTPlus);
            this.groupBox3.Controls.Add(this.checkBoxAntiVirus);
            this.groupBox3.Controls.Add(this.checkBoxRTBase);
            this.groupBox3.Controls.Add(this.checkBoxProfileMigration);
            this.groupBox3.Controls.Add(this.checkBoxRemoteControl);
            this.groupBox3.Controls.Add(this.checkBoxCustDataForms);
            this.groupBox3.Controls.Add(this.checkBoxSoftwareDist);
            this.groupBox3.Controls.Add(this.checkBoxCba);
            this.groupBox3.Controls.Add(this.labelDistribution);
            this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // checkBoxEndpointSecurity
            // 
            resources.ApplyResources(this.checkBoxEndpointSecurity, "checkBoxEndpointSecurity");
            this.checkBoxEndpointSecurity.Name = "checkBoxEndpointSecurity";
            this.checkBoxEndpointSecurity.CheckedChanged += new System.EventHandler(this.checkBoxEndpointSecurity_CheckedChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // checkBoxHPM
            // 
            this.checkBoxHPM.Checked = true;
            this.checkBoxHPM.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxHPM, "checkBoxHPM");
            this.checkBoxHPM.Name = "checkBoxHPM";
            this.checkBoxHPM.CheckedChanged += new System.EventHandler(this.checkBoxHPM_CheckedChanged);
            // 
            // checkBoxPowerManagement
            // 
            this.checkBoxPowerManagement.Checked = true;
            this.checkBoxPowerManagement.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxPowerManagement, "checkBoxPowerManagement");
            this.checkBoxPowerManagement.Name = "checkBoxPowerManagement";
            this.checkBoxPowerManagement.UseVisualStyleBackColor = true;
            this.checkBoxPowerManagement.CheckedChanged += new System.EventHandler(this.checkBoxPowerManagement_CheckedChanged);
            // 
            // labelPowerManagement
            // 
            resources.ApplyResources(this.labelPowerManagement, "labelPowerManagement");
            this.labelPowerManagement.Name = "labelPowerManagement";
            // 
            // labelRTInvMon
            // 
            resources.ApplyResources(this.labelRTInvMon, "labelRTInvMon");
            this.labelRTInvMon.Name = "labelRTInvMon";
            // 
            // labelSecurity
            // 
            resources.ApplyResources(this.labelSecurity, "labelSecurity");
            this.labelSecurity.Name = "labelSecurity";
            // 
            // labelStandard
            // 
            resources.ApplyResources(this.labelStandard, "labelStandard");
            this.labelStandard.Name = "labelStandard";
            // 
            // checkBoxRTPlus
            // 
            this.checkBoxRTPlus.Enabled = this.checkBoxRTBase.Checked;
            resources.ApplyResources(this.checkBoxRTPlus, "checkBoxRTPlus");
            this.checkBoxRTPlus.Name = "checkBoxRTPlus";
            this.checkBoxRTPlus.CheckedChanged += new System.EventHandler(this.checkBoxRTPlus_CheckedChanged);
            // 
            // checkBoxRTBase
            // 
            resources.ApplyResources(this.checkBoxRTBase, "checkBoxRTBase");
            this.checkBoxRTBase.Name = "checkBoxRTBase";
            this.checkBoxRTBase.CheckedChanged += new System.EventHandler(this.checkBoxRTBase_CheckedChanged);
            // 
            // checkBoxAntiVirus
            // 
            resources.ApplyResources(this.checkBoxAntiVirus, "checkBoxAntiVirus");
            this.checkBoxAntiVirus.Name = "checkBoxAntiVirus";
            this.checkBoxAntiVirus.CheckedChanged += new System.EventHandler(this.checkBoxAntiVirus_CheckedChanged);
            // 
            // checkBoxProfileMigration
            // 
            resources.ApplyResources(this.checkBoxProfileMigration, "checkBoxProfileMigration");
            this.checkBoxProfileMigration.Name = "checkBoxProfileMigration";
            this.checkBoxProfileMigration.CheckedChanged += new System.EventHandler(this.checkBoxProfileMigration_CheckedChanged);
            // 
            // checkBoxRemoteControl
            // 
            this.checkBoxRemoteControl.Checked = true;
            this.checkBoxRemoteControl.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxRemoteControl, "checkBoxRemoteControl");
            this.checkBoxRemoteControl.Name = "checkBoxRemoteControl";
            this.checkBoxRemoteControl.CheckedChanged += new System.EventHandler(this.checkBoxRemoteControl_CheckedChanged);
            // 
            // checkBoxCustDataForms
            // 
            this.checkBoxCustDataForms.Checked = true;
            this.checkBoxCustDataForms.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxCustDataForms, "checkBoxCustDataForms");
            this.checkBoxCustDataForms.Name = "checkBoxCustDataForms";
            this.checkBoxCustDataForms.CheckedChanged += new System.EventHandler(this.checkBoxCustDataForms_CheckedChanged);
            // 
            // checkBoxSoftwareDist
            // 
            this.checkBoxSoftwareDist.Checked = true;
            this.checkBoxSoftwareDist.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxSoftwareDist, "checkBoxSoftwareDist");
            this.checkBoxSoftwareDist.Name = "checkBoxSoftwareDist";
            this.checkBoxSoftwareDist.CheckedChanged += new System.EventHandler(this.checkBoxSoftwareDist_CheckedChanged);
            // 
            // checkBoxCba
            // 
            this.checkBoxCba.Checked = true;
            this.checkBoxCba.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxCba, "checkBoxCba");
            this.checkBoxCba.Name = "checkBoxCba";
            // 
            // labelDistribution
            // 
            resources.ApplyResources(this.labelDistribution, "labelDistribution");
            this.labelDistribution.Name = "labelDistribution";
            // 
            // checkBoxFullScan
            // 
            this.checkBoxFullScan.Checked = true;
            this.checkBoxFullScan.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxFullScan, "checkBoxFullScan");
            this.checkBoxFullScan.Name = "checkBoxFullScan";
            // 
            // TargetDir
            // 
            resources.ApplyResources(this.TargetDir, "TargetDir");
            this.TargetDir.Name = "TargetDir";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // checkBoxShowMenu
            // 
            this.checkBoxShowMenu.Checked = true;
            this.checkBoxShowMenu.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxShowMenu, "checkBoxShowMenu");
            this.checkBoxShowMenu.Name = "checkBoxShowMenu";
            // 
            // TreeList
            // 
            resources.ApplyResources(this.TreeList, "TreeList");
            this.TreeList.Name = "TreeList";
            //
            // Start
            //
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.TreeList);
            this.Controls.Add(this.checkBoxShowMenu);
            this.Controls.Add(this.TargetDir);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkBoxFullScan);
            this.Controls.Add(this.buttonDefaults);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.richTextBox1);
            this.Name = "Start";
            resources.ApplyResources(this, "$this");
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
	
		/// <summary>
		/// Returns at once under the remote-control-only, RC-plus-inventory-only or
		/// RC-plus-inventory-plus-distribution-only licences, leaving the boxes OnLoad forced or
		/// hid untouched. Profile migration is never selected here, and unlicensed optional
		/// components are skipped.
		/// </summary>
		private void SelectAll_Click(object sender, System.EventArgs e)
		{
            if (IsLicenseRCOnly() || IsLicenseRcInvOnly() || IsLicenseRcInvSwdOnly())
                return;

            checkBoxCustDataForms.Checked		= true;
			checkBoxRemoteControl.Checked		= true;
			checkBoxSoftwareDist.Checked		= true;

            if (IsMonitoringLicensed())
            {
                checkBoxRTBase.Checked = true;
                // RTPlus is enabled before it is checked, so the add-on becomes usable in the same
                // step as its base.
                checkBoxRTPlus.Enabled = true;
                checkBoxRTPlus.Checked = true;
            }

            if (IsAntivirusLicensed())
			    checkBoxAntiVirus.Checked           = true;

            if (IsHIPSLicensed())
                checkBoxEndpointSecurity.Checked    = true;

            if (IsPowerManagementLicensed())
                checkBoxPowerManagement.Checked     = true;

            if (IsHardwarePasswordManagerLicensed())
                checkBoxHPM.Checked                 = true;
		}

		/// <summary>
		/// Unlike Select All, this also clears profile migration and clears hidden, unlicensed
		/// boxes. RTPlus is disabled to keep the rule that it is only usable while RTBase is
		/// checked.
		/// </summary>
		private void buttonClear_Click(object sender, System.EventArgs e)
		{
            if (IsLicenseRCOnly() || IsLicenseRcInvOnly() || IsLicenseRcInvSwdOnly())
                return;
		    
            checkBoxCustDataForms.Checked		= false;
			checkBoxRemoteControl.Checked		= false;
			checkBoxSoftwareDist.Checked		= false;
			checkBoxProfileMigration.Checked	= false;
			checkBoxAntiVirus.Checked			= false;
            checkBoxEndpointSecurity.Checked    = false;
            checkBoxPowerManagement.Checked     = false;
            checkBoxHPM.Checked                 = false;
            checkBoxPowerManagement.Checked     = false;
            checkBoxRTBase.Checked              = false;
            checkBoxRTPlus.Checked              = false;
            checkBoxRTPlus.Enabled              = false;
		}

		/// <summary>
		/// Core components go on and antivirus and endpoint security go off. Monitoring and power
		/// management then depend on whether the target is a server OS.
		/// </summary>
		private void buttonDefaults_Click(object sender, System.EventArgs e)
        {
            if (IsLicenseRCOnly() || IsLicenseRcInvOnly() || IsLicenseRcInvSwdOnly())
                return;

            checkBoxCustDataForms.Checked		= true;
			checkBoxRemoteControl.Checked		= true;
			checkBoxSoftwareDist.Checked		= true;
            checkBoxAntiVirus.Checked           = false;
            checkBoxEndpointSecurity.Checked    = false;

            // Example: _osType equal to genericServerClientOS gives true, so a licensed RTBase and
            // RTPlus become checked and enabled and power management is unchecked. Any other OS
            // gives the reverse.
            bool serverClient                   = ((ClientCfgPanelManager)_panelManager)._osType == OSType.genericServerClientOS;

            if (IsMonitoringLicensed())
            {
                checkBoxRTBase.Checked = serverClient;
                checkBoxRTPlus.Checked = serverClient;
                checkBoxRTPlus.Enabled = serverClient;
            }

            if (IsPowerManagementLicensed())
                checkBoxPowerManagement.Checked = !serverClient;

             if (IsHardwarePasswordManagerLicensed())
                 checkBoxHPM.Checked = false;
		}

		private void HelpButton_Click(object sender, System.EventArgs e)
		{
			Help();
		}

        /// <summary>
        /// This handler and the ones after it copy a box's state into a flag on the panel manager,
        /// so other panels can react. The null check skips the copy when no manager is attached.
        /// </summary>
        private void checkBoxSoftwareDist_CheckedChanged(object sender, System.EventArgs e)
        {
            if (PanelManager != null)
                ((ClientCfgPanelManager)this.PanelManager).SoftwareDistributionActive = checkBoxSoftwareDist.Checked;
        }

        private void checkBoxCustDataForms_CheckedChanged(object sender, System.EventArgs e)
        {
            if (PanelManager != null)
                ((ClientCfgPanelManager)PanelManager).CustomDataFormsActive = checkBoxCustDataForms.Checked;
        }

        private void checkBoxRemoteControl_CheckedChanged(object sender, System.EventArgs e)
        {
            if (PanelManager != null )
                ((ClientCfgPanelManager)PanelManager).RemoteControlActive = checkBoxRemoteControl.Checked;
        }

        public bool checkBoxRemoteControlChecked()
        {
            return checkBoxRemoteControl.Checked;
        }

        /// <summary>
        /// Setting Checked to a new value raises checkBoxRemoteControl_CheckedChanged, so
        /// RemoteControlActive on the manager follows.
        /// </summary>
        public void SetcheckBoxRemoteControl(bool bCheck)
        {
            checkBoxRemoteControl.Checked = bCheck;
        }

		private void checkBoxProfileMigration_CheckedChanged(object sender, System.EventArgs e)
		{
			if (PanelManager != null) 
				((ClientCfgPanelManager)this.PanelManager).ProfileMigrationActive = checkBoxProfileMigration.Checked;
		}

        /// <summary>
        /// The manager flag is set in both directions. The prompt appears only when the box becomes
        /// checked after loading has finished. A Yes answer sets RemoveOldAV true and any other
        /// answer sets it false.
        /// </summary>
        private void checkBoxAntiVirus_CheckedChanged(object sender, System.EventArgs e)
        {
            if (PanelManager != null)
            {
                ((ClientCfgPanelManager)PanelManager).AntiVirusActive = checkBoxAntiVirus.Checked;
                if(bAntivirusSettingsLoaded && checkBoxAntiVirus.Checked)
                {
                    DialogResult dr = MessageBox.Show(resource1.GetString("CyviViaAV.InstallWarning"), resource1.GetString("Antivirus.Name"), MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                    ((ClientCfgPanelManager)this.PanelManager).antiVirusDataObject.RemoveOldAV = (dr == DialogResult.Yes) ? true : false;
                }
            }
        }

        private void checkBoxEndpointSecurity_CheckedChanged(object sender, System.EventArgs e)
        {
            if (PanelManager != null)
                ((ClientCfgPanelManager)PanelManager).EndpointSecurityActive = checkBoxEndpointSecurity.Checked;
        }

        private void checkBoxPowerManagement_CheckedChanged(object sender, System.EventArgs e)
        {
            if (PanelManager != null)
                ((ClientCfgPanelManager)PanelManager).PowerManagementActive = checkBoxPowerManagement.Checked;
        }

        /// <summary>
        /// Keeps the rule that RTPlus needs RTBase: unchecking the base disables and clears the
        /// add-on.
        /// </summary>
        private void checkBoxRTBase_CheckedChanged(object sender, EventArgs e)
        {
            if (PanelManager != null)
            {
                checkBoxRTPlus.Enabled = checkBoxRTBase.Checked;
                if (checkBoxRTBase.Checked == false)
                    checkBoxRTPlus.Checked = false;
            }
        }
        /// <summary>
        /// The reverse direction: if RTPlus becomes checked while the base is off, for example when
        /// set from code, the base is checked too. That change runs the handler above, which
        /// enables RTPlus.
        /// </summary>
        private void checkBoxRTPlus_CheckedChanged(object sender, EventArgs e)
        {
            if (PanelManager != null && (checkBoxRTPlus.Checked == true && checkBoxRTBase.Checked == false))
                checkBoxRTBase.Checked = true;
        }

        private void checkBoxHPM_CheckedChanged(object sender, EventArgs e)
        {
            if (PanelManager != null)
                ((ClientCfgPanelManager)PanelManager).HardwarePasswordManagerActive = checkBoxHPM.Checked;
        }

        /// <summary>
        /// Overridden method for getting information from panel and setting dataobject.
        /// </summary>
        public override bool OnOk()
        {
            // Writes every box and the target directory into the shared StartDataObject.
            // TrustAgent is always written as false. Any exception, such as a failed cast or a
            // missing data object, makes the method return false instead of throwing.
            try
            {
                StartDataObject SO  = (StartDataObject)((ClientCfgPanelManager)this.PanelManager).startDataObject;
                SO.Pm               = (ClientCfgPanelManager)this.PanelManager;
                SO.Cba				= checkBoxCba.Checked;
                SO.CustDataForms	= checkBoxCustDataForms.Checked;
                SO.ProfileMigration	= checkBoxProfileMigration.Checked;
                SO.Rc				= checkBoxRemoteControl.Checked;
                SO.SoftwareDist		= checkBoxSoftwareDist.Checked;
                SO.FullScanOnInstall= checkBoxFullScan.Checked;
                SO.TargetDir		= TargetDir.Text;
                SO.TrustAgent		= false;
                SO.AntiVirus		= checkBoxAntiVirus.Checked;
                SO.EndpointSecurity = checkBoxEndpointSecurity.Checked;
                SO.RTBase			= checkBoxRTBase.Checked;
                SO.RTPlus			= checkBoxRTPlus.Checked;
                SO.ShowStartMenu	= checkBoxShowMenu.Checked;
                SO.PowerManagement  = checkBoxPowerManagement.Checked;
                SO.HardwarePasswordManager = checkBoxHPM.Checked;

                ((ClientCfgPanelManager)this.PanelManager).InstallCyviViaProgramGroup = checkBoxShowMenu.Checked;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Overridden method for loading panel with information from data object.
        /// </summary>
        public override bool OnLoad()
        {
            // Without a panel manager nothing is loaded and the method returns false.
            if (PanelManager != null)
            {
                try
                {
                    StartDataObject SO       = (StartDataObject)((ClientCfgPanelManager)this.PanelManager).startDataObject;
                    SO.Pm                       = (ClientCfgPanelManager)this.PanelManager;
                    checkBoxCba.Checked			= SO.Cba;
                    checkBoxCustDataForms.Checked= SO.CustDataForms;
                    checkBoxRemoteControl.Checked= SO.Rc;
                    checkBoxSoftwareDist.Checked = SO.SoftwareDist;
                    // Profile migration always starts unchecked, whatever was stored. The manager
                    // flag is set directly because assigning the same Checked value raises no
                    // CheckedChanged event, so the handler would not run.
                    checkBoxProfileMigration.Checked = false;
                    ((ClientCfgPanelManager)this.PanelManager).ProfileMigrationActive = checkBoxProfileMigration.Checked;
                    checkBoxFullScan.Checked	= SO.FullScanOnInstall;
                    TargetDir.Text              = SO.TargetDir;

                    // When the flag is still false, as on the first load, this assignment raises
                    // no install prompt.
                    checkBoxAntiVirus.Checked = SO.AntiVirus;
                    checkBoxAntiVirus.Visible                       = IsAntivirusLicensed();

                    checkBoxEndpointSecurity.Visible = IsHIPSLicensed();
                    checkBoxEndpointSecurity.Checked    = SO.EndpointSecurity;

                    // A chained assignment: the monitoring label and both monitoring boxes share
                    // one licence check.
                    labelRTInvMon.Visible = checkBoxRTPlus.Visible  = checkBoxRTBase.Visible = IsMonitoringLicensed();
                    RealTimeInventoryDataObject realtimeinventoryDataObject = ((ClientCfgPanelManager)this.PanelManager).realtimeinventoryDataObject;
                    // Monitoring choices come from the real-time inventory data object, not from
                    // the StartDataObject. RTPlus is read only when RTBase is set; otherwise it is
                    // forced off and disabled.
                    checkBoxRTBase.Checked  = realtimeinventoryDataObject.RTBaseSelected;
                    if (checkBoxRTBase.Checked)
                    {
                        checkBoxRTPlus.Enabled = true;
                        checkBoxRTPlus.Checked = realtimeinventoryDataObject.RTPlusSelected;
                    }
                    else
                    {
                        checkBoxRTPlus.Enabled = false;
                        checkBoxRTPlus.Checked = false;
                    }

                    checkBoxShowMenu.Checked = SO.ShowStartMenu;
                    checkBoxPowerManagement.Checked = SO.PowerManagement;
                    checkBoxPowerManagement.Visible = IsPowerManagementLicensed();
                    checkBoxHPM.Checked = SO.HardwarePasswordManager;
                    // Hardware password management is shown only when it is licensed, the main
                    // form exists and its showCMP flag is set.
                    checkBoxHPM.Visible = IsHardwarePasswordManagerLicensed() &&
                        CyviVia.ManagementSuite.WinConsole.Global.MainForm != null && CyviVia.ManagementSuite.WinConsole.Global.MainForm.showCMP;

                    ((ClientCfgPanelManager)this.PanelManager).InstallCyviViaProgramGroup = SO.ShowStartMenu;

                    // Restricted licences first hide remote control, distribution and profile
                    // migration, then the branch for the exact licence shows or locks what that
                    // licence allows.
                    if (IsLicenseRestricted())
                    {
                        checkBoxRemoteControl.Visible = false;
                        checkBoxSoftwareDist.Visible = false;
                        checkBoxProfileMigration.Visible = false;

                        if (IsLicensePatchOnly())
                        {
                            // Patch-only: software distribution is forced on and cannot be
                            // changed, and custom data forms are hidden.
                            checkBoxCustDataForms.Visible = false;
                            checkBoxSoftwareDist.Enabled = false;
                            checkBoxSoftwareDist.Checked = true;
                            checkBoxSoftwareDist.Visible = true;
                        }
                        else if (IsLicenseRCOnly())
                        {
                            // RC-only: remote control is shown checked and disabled, so it cannot
                            // be turned off.
                            checkBoxRemoteControl.Enabled = false;
                            checkBoxRemoteControl.Visible = true;
                            checkBoxRemoteControl.Checked = true;
                            checkBoxCustDataForms.Visible = false;
                        }
                        else if (IsLicenseRcInvOnly())
                        {
                            checkBoxProfileMigration.Checked = false;
                            checkBoxRemoteControl.Visible = true;
                            checkBoxSoftwareDist.Checked = false;
                        }
                        else if (IsLicenseRcInvSwdOnly())
                        {
                            checkBoxProfileMigration.Checked = false;
                            checkBoxRemoteControl.Visible = true;
                            checkBoxSoftwareDist.Visible = true;
                        }
                    }

                    CyviVia.ManagementSuite.WinConsole.Users.NTUser user = CyviVia.ManagementSuite.WinConsole.Global.MainForm.NTUser;
                    
                    // Without the custom-data right, the stored choice is overridden. SO is set at
                    // once as well as the box, so the data object holds false even if OnOk never
                    // runs.
                    if (!user.CheckRights(DALSALORRights.ClientCustomDataManage))
                    {
                        checkBoxCustDataForms.Checked = false;
                        checkBoxCustDataForms.Enabled = false;
                        SO.CustDataForms = false;
                    }
                    // The order matters: the antivirus prompt is switched on only after all
                    // programmatic changes. Headings and panel status are updated last, once every
                    // box has its final visibility.
                    bAntivirusSettingsLoaded = true;
                    SetHeadingVisibility();
                    SO.SetPanelsStatus();
                    return true;
                }
                catch (Exception)
                {
                    // Any exception during loading, including a cast or a missing data object,
                    // gives false.
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows a group heading only if at least one box in its group is visible. Example: with
        /// antivirus and endpoint security unlicensed and HPM hidden, the security heading hides.
        /// labelStandard is left as the designer set it.
        /// </summary>
        private void SetHeadingVisibility()
        {
            labelDistribution.Visible = checkBoxSoftwareDist.Visible || checkBoxProfileMigration.Visible;
            labelSecurity.Visible = checkBoxAntiVirus.Visible || checkBoxEndpointSecurity.Visible || checkBoxHPM.Visible;
            labelPowerManagement.Visible = checkBoxPowerManagement.Visible;
        }

        public override void ShowPanel()
        {
            // Headings are worked out again after the base class shows the panel, so they match
            // the boxes' current visibility.
            base.ShowPanel();
            SetHeadingVisibility();
        }

        public override CyviVia.ManagementSuite.WinConsole.Help.HelpIDs HelpID
        {
            get { return HelpIDs.ClientConfigurationGeneralPage; }
        }

        public override string TreeNodeName
        {
            get
            {
                // Reads the same resource key ApplyResources uses for the TreeList label's text,
                // so the tree node and the label show the same caption.
                ResourceManager MyResource = new ResourceManager(typeof(Start));
                return MyResource.GetString("TreeList.Text");
            }
        }

    }
}
