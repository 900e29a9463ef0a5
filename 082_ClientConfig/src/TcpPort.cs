/*
 * Edits the software distribution settings: a virtual applications path, a directory-group switch
 * and a list of advanced registry-backed settings. OnLoad fills the text box and checkbox from the
 * panel manager's swdDataObject and takes a private ArrayList copy of
 * swdSettingsDataObject.ClientSettings. The Advanced button hands that copy to a settings dialog
 * for editing. OnOk writes the path and the flag back, then copies each setting's Value from the
 * panel's list into the manager's list by matching Key. OnLoad must therefore run before the
 * Advanced button or OnOk can use the list.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace ClientConfig
{
	/// <summary>
	/// A panel used to set the software distribution parameters.
	/// </summary>
	public class TcpPort : CustomClientCfgPanelObject
	{
		#region Members
        private System.Windows.Forms.ImageList imageList1;
        /// <summary>
        /// the tree control List label
        /// </summary>
        private System.Windows.Forms.Label TreeList;
		/// <summary>
		/// the error provider control.
		/// </summary>
		private System.Windows.Forms.ErrorProvider errorProviderTCPPort;
        private System.Windows.Forms.Label labelSWDAdvanced;
        private System.Windows.Forms.Button buttonSWDAdvanced;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox textBoxVirtualLocation;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox EnableLDAPGroupcheckBox;
		private System.ComponentModel.IContainer components;
        /// <summary>
        /// The panel's own list of settings, filled only through SWDRegSettings in OnLoad.
        /// </summary>
        private System.Collections.ArrayList _swdregsettings;
		#endregion
		#region Constructor
        /// <summary>
        /// The constructor for the form.
        /// </summary>
        /// <returns></returns>
        public TcpPort()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
            this.component = ComponentType.PatchManagement;
            // Shown only when the license is neither inventory-only nor RC-only.
            this.UsePanel = !ClientConfigPanelObject.IsLicenseInventoryOnly() && !ClientConfigPanelObject.IsLicenseRCOnly();
        }
		#endregion
		#region Disposal and destructors
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Frees the image list and error provider, which were created with components as their
			// container.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
        private System.Collections.ArrayList SWDRegSettings
        {
            get
            {
                return _swdregsettings;
            }
            set
            {
                // Wraps the incoming collection in a new ArrayList, so adding to or removing from
                // this list does not change the manager's ClientSettings list.
                _swdregsettings = value == null ? null : new System.Collections.ArrayList(value);
            }
        }
        /// <summary>
        /// Linear search that returns the first setting whose Key equals the given key by ordinal,
        /// case-sensitive comparison, or null if none matches.
        /// </summary>
        private ClientRegSettings.IRegValueClient GetRegSettingByKey(string key)
        {
            foreach (ClientRegSettings.IRegValueClient setting in SWDRegSettings)
            {
                if (key == setting.Key)
                {
                    return setting;
                }
            }
            return null;
        }
		#region OnOk
		/// <summary>
		/// Write the settings in this form to the various RegValue objects.
		/// </summary>
		/// <returns></returns>
		public override bool OnOk()
		{
            try
            {
                ((ClientConfigDataObject)((ClientCfgPanelManager)PanelManager).swdDataObject).Component = component;
                ((ClientConfigDataObject)((ClientCfgPanelManager)PanelManager).swdDataObject).Pm = (ClientCfgPanelManager)PanelManager;
                ((ClientCfgPanelManager)PanelManager).swdDataObject.VirtualAppsPath = this.textBoxVirtualLocation.Text;
                ((ClientCfgPanelManager)PanelManager).swdDataObject.EnableLDAPGroup = this.EnableLDAPGroupcheckBox.Checked;
                // The manager's list drives the loop; each entry takes the Value of the setting
                // with the same Key in the panel's list. For example, a manager entry keyed "A"
                // takes the value of the panel's "A" entry.
                foreach (ClientRegSettings.IRegValueClient setting in ((ClientCfgPanelManager)PanelManager).swdSettingsDataObject.ClientSettings)
                {
                    ClientRegSettings.IRegValueClient settingClient = this.GetRegSettingByKey(setting.Key);
                    // If a key has no match, the lookup returns null, this line throws, and OnOk
                    // returns false after the earlier writes have already been applied.
                    setting.Value = settingClient.Value;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
		}
		#endregion
		#region OnLoad
		/// <summary>
		/// Load up the settings when the form is displayed.
		/// </summary>
		/// <returns></returns>
		public override bool OnLoad()
		{
			if (PanelManager != null)
			{
                try
                {
                    textBoxVirtualLocation.Text = ((ClientCfgPanelManager)PanelManager).swdDataObject.VirtualAppsPath;
                    this.EnableLDAPGroupcheckBox.Checked = ((ClientCfgPanelManager)PanelManager).swdDataObject.EnableLDAPGroup;
                    SWDRegSettings = ((ClientCfgPanelManager)PanelManager).swdSettingsDataObject.ClientSettings;
                    // With no advanced settings to edit, the Advanced button and its label are
                    // hidden.
                    if (SWDRegSettings == null || SWDRegSettings.Count == 0)
                    {
                        buttonSWDAdvanced.Visible = false;
                        labelSWDAdvanced.Visible = false;
                    }
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
			else
			{
				return false;
			}

		}
		#endregion
		#region HelpId
		/// <summary>
		/// Where to point for help
		/// </summary>
		public override HelpIDs HelpID
		{
			get  
			{ 
				return HelpIDs.TcpPort; 
			}
		}
		#endregion
		#region TreeNodeName
		/// <summary>
		/// The TreeNode Name.
		/// </summary>
		public override string TreeNodeName
		{
			get { System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TcpPort)); return resources.GetString("TreeList.Text"); }
		}
		#endregion
		#region Local methods and events
		#region HelpButton_Click
		private void HelpButton_Click(object sender, System.EventArgs e)
		{
            Help();
		}
		#endregion

        #region InitializeComponent
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TcpPort));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.TreeList = new System.Windows.Forms.Label();
            this.errorProviderTCPPort = new System.Windows.Forms.ErrorProvider(this.components);
            this.labelSWDAdvanced = new System.Windows.Forms.Label();
            this.buttonSWDAdvanced = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxVirtualLocation = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.EnableLDAPGroupcheckBox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderTCPPort)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
            this.imageList1.Images.SetKeyName(0, "");
            // 
            // TreeList
            // 
            this.TreeList.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.TreeList, "TreeList");
            this.TreeList.Name = "TreeList";
            // 
            // errorProviderTCPPort
            // 
            this.errorProviderTCPPort.ContainerControl = this;
            resources.ApplyResources(this.errorProviderTCPPort, "errorProviderTCPPort");
            // 
            // labelSWDAdvanced
            // 
            this.labelSWDAdvanced.ForeColor = System.Drawing.SystemColors.WindowText;
            resources.ApplyResources(this.labelSWDAdvanced, "labelSWDAdvanced");
            this.labelSWDAdvanced.Name = "labelSWDAdvanced";
            // 
            // buttonSWDAdvanced
            // 
            resources.ApplyResources(this.buttonSWDAdvanced, "buttonSWDAdvanced");
            this.buttonSWDAdvanced.Name = "buttonSWDAdvanced";
            this.buttonSWDAdvanced.Click += new System.EventHandler(this.buttonSWDAdvanced_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.textBoxVirtualLocation);
            this.groupBox1.Controls.Add(this.label1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textBoxVirtualLocation
            // 
            resources.ApplyResources(this.textBoxVirtualLocation, "textBoxVirtualLocation");
            this.textBoxVirtualLocation.Name = "textBoxVirtualLocation";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // EnableLDAPGroupcheckBox
            // 
            resources.ApplyResources(this.EnableLDAPGroupcheckBox, "EnableLDAPGroupcheckBox");
            this.EnableLDAPGroupcheckBox.Name = "EnableLDAPGroupcheckBox";
            this.EnableLDAPGroupcheckBox.UseVisualStyleBackColor = true;
            // 
            // TcpPort
            // 
            this.Controls.Add(this.EnableLDAPGroupcheckBox);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonSWDAdvanced);
            this.Controls.Add(this.labelSWDAdvanced);
            this.Controls.Add(this.TreeList);
            this.ForeColor = System.Drawing.SystemColors.WindowText;
            this.Name = "TcpPort";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.TcpPort_Load);
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderTCPPort)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
		#region ValidatePanel
		/// <summary>
		/// Validate the values in this panel.
		/// </summary>
		/// <param name="errorMsg"></param>
		/// <returns></returns>
		public override bool ValidatePanel(out string errorMsg)
		{
			// Always valid, with an empty message.
			bool retVal = true;
			errorMsg = string.Empty;
			
			//no validation on this panel.
			return retVal;
		}
		#endregion

        private void TcpPort_Load(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// The dialog works on the panel's list rather than on the manager's list, so nothing it
        /// changes reaches the data objects until OnOk copies values back by Key.
        /// </summary>
        private void buttonSWDAdvanced_Click(object sender, System.EventArgs e)
        {
            EditSWDistSettingsDialog rf = new EditSWDistSettingsDialog();
            rf.SettingsList = SWDRegSettings;
            // The dialog result is not checked.
            rf.ShowDialog();
            rf.Dispose();
        }
		#endregion
	}
}
