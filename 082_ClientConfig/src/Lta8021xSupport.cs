/*
 * Edits the 802.1X settings held in the panel manager's lta8021xDataObject. OnLoad reads the
 * install status, quarantine mode, remediation server and timeout into the controls, and fetches
 * the server list when the feature checkbox is active. When EapType is 25 it also copies the PEAP
 * options into this panel's properties, and OnOk writes checkbox, mode, server names and timeout
 * back. The chosen server is tracked in _remediationServer, kept in step by the combo box events,
 * with each backup name looked up from _serverInfoList. ValidatePanel requires a known server name
 * when DHCP quarantine is in effect.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using System.Resources;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace ClientConfig
{
	/// <summary>
	/// Summary description for Lta8021xSupport.
	/// </summary>
	internal class Lta8021xSupport : ClientConfigPanelObject 
	{
		private System.Windows.Forms.GroupBox lta8021xGroupBox;
		private System.Windows.Forms.Label remediationLabel;
		private System.Windows.Forms.ComboBox remediationServerComboBox;
		private System.Windows.Forms.CheckBox lta8021xCheckBox;
		private System.Windows.Forms.Button configButton;
		private System.Windows.Forms.Label timeOut;
		/// <summary>
		/// The designer limits the quarantine timeout to 4 through 720, with a starting value of 4.
		/// </summary>
		private System.Windows.Forms.NumericUpDown timeoutUpDown;
		private System.Windows.Forms.GroupBox quarantineGroupBox;
		private System.Windows.Forms.RadioButton useSelfAssignedRadioButton;
		private System.Windows.Forms.RadioButton useDHCPRadioButton;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label backupServerLabel;
		/// <summary>
		/// Read-only; text comes only from the backupServer of a matched ServerInfo entry, or is
		/// cleared.
		/// </summary>
		private System.Windows.Forms.TextBox backupServerTextBox;
		private System.Windows.Forms.GroupBox peapConfigGroupBox;
		private System.Windows.Forms.Button configPeapButton;
		private System.Windows.Forms.Label configPeapLabel;
		private System.Windows.Forms.Label hourLabel;
		private System.Windows.Forms.ErrorProvider errorProvider;

		/// <summary>
		/// Lta8021xDataObject.ServerInfo entries last fetched from the data object, and the source
		/// for backup-server lookups; it stays null until the checkbox path or the config dialog
		/// fetches it.
		/// </summary>
		private ArrayList _serverInfoList = null;

		// Peap settings
		private bool   _peapValidateServer = false;
		/// <summary>
		/// The PEAP option fields are filled by OnLoad only when EapType is 25 and are exposed
		/// through the properties below.
		/// </summary>
		private bool   _peapFastReconn = false;
		private bool   _peapUseWinUserPassword = false;
		private bool   _peapConnServer = false;
		private bool   _peapNoPrompt = false;
		private String _peapConnServerNames = string.Empty;
		private String _peapTrustedRootCertName = string.Empty;
		private String _peapTrustedRootCertThumbPrint = string.Empty;
		private String _peapTrustedRootCertPath = string.Empty;

		/// <summary>
		/// UpdateServerList uses this name to choose the combo box entry and backup name; OnLoad
		/// loads it, and the combo box events and config dialog change it.
		/// </summary>
		private string _remediationServer = string.Empty;

		public Lta8021xSupport()
		{
			InitializeComponent();
		}

		public bool PeapValidateServer
		{ 
			get
			{
				return _peapValidateServer;
			}
			set
			{
				_peapValidateServer = value;
			}
		}
		public bool PeapFastReconn
		{
			get
			{
				return _peapFastReconn;
			}
			set
			{
				_peapFastReconn = value;
			}
		}

		public bool PeapUseWinUserPassword
		{
			get
			{
				return _peapUseWinUserPassword;
			}
			set
			{
				_peapUseWinUserPassword = value;
			}
		}

		public bool PeapConnServer
		{
			get
			{
				return _peapConnServer;
			}
			set
			{
				_peapConnServer = value;
			}
		}

		public String PeapConnServerNames
		{
			get
			{
				return _peapConnServerNames;
			}
			set
			{
				_peapConnServerNames = value;
			}
		}

		public String PeapTrustedRootCertName
		{
			get
			{
				return _peapTrustedRootCertName;
			}
			set
			{
				_peapTrustedRootCertName = value;
			}
		}
		public String PeapTrustedRootCertThumbPrint
		{
			get
			{
				return _peapTrustedRootCertThumbPrint;
			}
			set
			{
				_peapTrustedRootCertThumbPrint = value;
			}
		}
		public String PeapTrustedRootCertPath
		{
			get
			{
				return _peapTrustedRootCertPath;
			}
			set
			{
				_peapTrustedRootCertPath = value;
			}
		}

		public bool PeapNoPrompt
		{
			get
			{
				return _peapNoPrompt;
			}
			set
			{
				_peapNoPrompt = value;
			}
		}

        #region GUI Methods
        /// <summary>
        /// The mode radios and the timeout follow the feature checkbox alone, while the server
        /// combo box and config button also need DHCP. For example, with the checkbox on and
        /// self-assigned chosen, the radios and timeout are enabled but server selection is not.
        /// </summary>
        private void EnableUIControls()
        {
			useSelfAssignedRadioButton.Enabled = lta8021xCheckBox.Checked;
			useDHCPRadioButton.Enabled = lta8021xCheckBox.Checked;
			remediationServerComboBox.Enabled = useDHCPRadioButton.Checked && lta8021xCheckBox.Checked;
			configButton.Enabled = useDHCPRadioButton.Checked && lta8021xCheckBox.Checked;
			timeoutUpDown.Enabled = lta8021xCheckBox.Checked;

        }

        /// <summary>
        /// Rebuilds the combo box from _serverInfoList and selects the entry whose name exactly
        /// equals _remediationServer (case-sensitive), falling back to index 0. A null or empty
        /// list leaves both the combo box and the backup box untouched.
        /// </summary>
        private void UpdateServerList()
        {
			if( _serverInfoList != null && _serverInfoList.Count > 0)
			{
				Lta8021xDataObject.ServerInfo serverInfo = default(Lta8021xDataObject.ServerInfo);

				int index = 0;
				
				// First, remove the old info
				remediationServerComboBox.Items.Clear();

				for(int i = 0; i < _serverInfoList.Count; ++i)
				{
					serverInfo = ( Lta8021xDataObject.ServerInfo)_serverInfoList[i];

					remediationServerComboBox.Items.Add( serverInfo.serverName );

					if ( serverInfo.serverName == _remediationServer )
					{
						// If several entries share the name, the last one wins for both the backup
						// text and the index.
						backupServerTextBox.Text = serverInfo.backupServer;
						index = i;
					}
				}

				// When this changes the text, TextChanged runs UpdateBackupServerName; with no
				// match, index 0 makes entry 0 the new _remediationServer and shows its backup
				// server.
				remediationServerComboBox.SelectedIndex = index;
			}
        }
        #endregion

		/////////////////////////////////////////overloaded methods
		/// <summary>
		/// 
		/// </summary>
		public override HelpIDs HelpID
		{
			get
			{
				return HelpIDs.DeployPlatformOptions_802_1x;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public override bool OnOk()
		{
			try
			{
				// Names are stored exactly as displayed, so a name ValidatePanel accepted
				// case-insensitively, e.g. "SRV1" for "srv1", is saved as typed.
				Lta8021xDataObject dataObject = ((ClientCfgPanelManager)PanelManager).lta8021xDataObject;

				dataObject.LtaEap = lta8021xCheckBox.Checked;
				dataObject.UseDHCP = useDHCPRadioButton.Checked;
				dataObject.RemediationServer = remediationServerComboBox.Text;
				dataObject.RemediationServer2 = backupServerTextBox.Text;
				// Value is a decimal kept within 4 to 720, so the conversion cannot overflow; any
				// exception in this block makes OnOk return false.
				dataObject.QuarantineTimeout = Convert.ToInt32(timeoutUpDown.Value);

				return true;
			}
			catch
			{
			}

			return false;
		}//OnOk()

		/// <summary>
		///
		/// </summary>
		public override bool OnLoad()
		{
			// Note: PanelManager is set after constructor, so Panels should wait
			// till OnLoad to try and talk to the PM
			if(PanelManager == null)
				return false;

			try
			{
				Lta8021xDataObject dataObject = ((ClientCfgPanelManager)PanelManager).lta8021xDataObject;
				dataObject.Pm = (ClientCfgPanelManager)PanelManager;

				// With no agent installed, the checkbox is hidden and disabled. SUPPORTED leaves
				// it visible but locked. Any other status restores the stored checked state. The
				// first two keep the designer default of unchecked, so EnableUIControls later
				// disables the dependent controls.
				if (dataObject.Has802_1xSupport == LTA_802_1x_Status.NO_LTA_INSTALLED )
				{
					lta8021xCheckBox.Visible = false;
					lta8021xCheckBox.Enabled = false;
				}
				else if (dataObject.Has802_1xSupport == LTA_802_1x_Status.SUPPORTED)
				{
					lta8021xCheckBox.Enabled = false;
				}
				else
				{
					// A change here raises lta8021xCheckBox_CheckedChanged, which fetches the list
					// before _remediationServer is loaded; its fallback to entry 0 can overwrite
					// _remediationServer until the assignment below resets it.
					lta8021xCheckBox.Checked = dataObject.LtaEap;
				}

				// The PEAP button is set here because EnableUIControls does not touch it.
				configPeapButton.Enabled = (dataObject.EapType == 25) && lta8021xCheckBox.Checked;
				// Both radios are set so the stored mode wins. Checking DHCP raises
				// useDHCPRadioButton_CheckedChanged, whose enabling ignores the checkbox, and
				// EnableUIControls below recomputes it with the checkbox included.
				useDHCPRadioButton.Checked = dataObject.UseDHCP;
				useSelfAssignedRadioButton.Checked = !dataObject.UseDHCP;
				_remediationServer = dataObject.RemediationServer;
				// A value outside 4 to 720 makes NumericUpDown throw; the exception is swallowed
				// and the later steps are skipped.
				timeoutUpDown.Value = dataObject.QuarantineTimeout;
				
				EnableUIControls();

				// BT - 21475, updated server list
				if (lta8021xCheckBox.Enabled && lta8021xCheckBox.Checked)
				{
					// The list is refetched only after _remediationServer has been loaded, so
					// UpdateServerList selects the stored server rather than entry 0.
					_serverInfoList = dataObject.GetRememdiationServerNames();
					UpdateServerList();
				}
				else
				{
					remediationServerComboBox.Items.Clear();
					backupServerTextBox.Text = string.Empty;
				}

				// PEAP values are copied into this panel only for EapType 25.
				if (dataObject.EapType == 25)
				{
					PeapValidateServer		= dataObject.PeapValidateServer;
					PeapFastReconn			= dataObject.PeapFastReconn;
					PeapUseWinUserPassword  = dataObject.PeapUseWinUserPassword;
					PeapConnServer			= dataObject.PeapConnServer;
					PeapConnServerNames		= dataObject.PeapConnServerNames;
					PeapTrustedRootCertName = dataObject.PeapTrustedRootCertName;
					PeapNoPrompt			= dataObject.PeapNoPrompt;
					PeapTrustedRootCertName = dataObject.PeapTrustedRootCertName;
					PeapTrustedRootCertPath = dataObject.PeapTrustedRootCertPath;
					PeapTrustedRootCertThumbPrint = dataObject.PeapTrustedRootCertThumbPrint;
				}
				return true;
			}
			catch 
			{
			}
		
			return false;
		}//OnLoad()
	
		public override string TreeNodeName
		{
			get
			{ 
				// The tree name comes from the shared ClientConfig.Resource1 table rather than
				// this panel's own resources.
				ResourceManager resources = new System.Resources.ResourceManager("ClientConfig.Resource1",System.Reflection.Assembly.GetExecutingAssembly());    
				return resources.GetString("LTA8021x.Name");
			}
		}

		/// <summary>
		/// Compares the combo box text, ignoring case, against a fresh fetch of the server list, so
		/// "Srv1" matches "srv1". On no match it sets errorMsg and shows the error icon on the
		/// combo box.
		/// </summary>
		private bool IsValidRemediationServerName(ref string errorMsg)
		{
			bool result = false;

			Lta8021xDataObject dataObject = ((ClientCfgPanelManager)PanelManager).lta8021xDataObject;

			if ( dataObject != null)
			{
				string name = remediationServerComboBox.Text.ToLower();
				ArrayList serverInfoList = dataObject.GetRememdiationServerNames();

				foreach(Lta8021xDataObject.ServerInfo serverInfo in serverInfoList)
				{
					if ( serverInfo.serverName.ToLower() == name )
					{
						result = true;
						break;
					}
				}

				if (!result)
				{
					ResourceManager resources = new System.Resources.ResourceManager("ClientConfig.Resource1",System.Reflection.Assembly.GetExecutingAssembly());    
					errorMsg = resources.GetString("LTA8021x.ServerNameError");

					this.errorProvider.SetError(this.remediationServerComboBox, errorMsg);
				}
			}
		
			return result;
		}

		public override bool ValidatePanel(out string errorMsg)
		{
			errorMsg = string.Empty;
			// Only an enabled, checked box with DHCP quarantine is validated; every other state
			// passes with an empty message, and success clears an icon left by an earlier failure.
			if ( lta8021xCheckBox.Enabled && lta8021xCheckBox.Checked && !useSelfAssignedRadioButton.Checked)
			{
				if(!IsValidRemediationServerName(ref errorMsg))
					return false;
				
				//BT - 21777, clear the error
				errorProvider.SetError(this.remediationServerComboBox, null);
			}
		
			return true;
		}

        #region GUI Event Methods
        /// <summary>
        /// Runs on every change of Checked, including those OnLoad makes. Checking fetches the
        /// server list and enables PEAP configuration only for EapType 25. Unchecking clears the
        /// list and backup name and disables the PEAP button.
        /// </summary>
        private void lta8021xCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			Lta8021xDataObject dataObject = ((ClientCfgPanelManager)PanelManager).lta8021xDataObject;

			EnableUIControls();

			// BT, 21475: updated server list
			if (lta8021xCheckBox.Checked)
			{
				_serverInfoList = dataObject.GetRememdiationServerNames();
				UpdateServerList();

				if ( dataObject.EapType == 25)
				{
					configPeapButton.Enabled = true;
				}
				else
				{
					configPeapButton.Enabled = false;
				}
			}
			else
			{
				remediationServerComboBox.Items.Clear();
				backupServerTextBox.Text = string.Empty;
				configPeapButton.Enabled = false;
			}
		}

		private void configButton_Click(object sender, System.EventArgs e)
		{			
			// The dialog is created by type name from a separate assembly; if the unwrapped object
			// is not a Form, nothing further happens.
			System.Runtime.Remoting.ObjectHandle o = Activator.CreateInstance(
				"CyviVia.ManagementSuite.ScanAndBlock.Winconsole",
				"CyviVia.ManagementSuite.ScanAndBlock.Winconsole.Remediation8021xForm");
			System.Windows.Forms.Form configDialog = o.Unwrap() as System.Windows.Forms.Form;

			using (configDialog)
			if (configDialog != null && configDialog.ShowDialog() == DialogResult.OK)
			{
				Lta8021xDataObject dataObject = ((ClientCfgPanelManager)PanelManager).lta8021xDataObject;
				// After OK, _remediationServer follows whatever UpdateServerList selected, so a
				// server removed in the dialog falls back to the first entry. An empty refetched
				// list leaves the old items in place.
				_serverInfoList = dataObject.GetRememdiationServerNames();

				UpdateServerList();

				if (remediationServerComboBox.SelectedItem != null)
				{
					_remediationServer = remediationServerComboBox.SelectedItem.ToString();
				}
				else
				{
					_remediationServer = string.Empty;
				}
				
			}

		}

		/// <summary>
		/// Enables server selection from the DHCP radio alone, without looking at the checkbox.
		/// </summary>
		private void useDHCPRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			// Disable the remediation server when select self assigned IP.
			remediationServerComboBox.Enabled = useDHCPRadioButton.Checked;
			configButton.Enabled = useDHCPRadioButton.Checked;
		}

		/// <summary>
		/// Finds the entry whose name equals serverName ignoring case, stores serverName as typed
		/// and shows that entry's backup server. Each non-matching entry before it clears the
		/// backup box, so with no match the box ends empty and _remediationServer is unchanged. For
		/// example, with entries "a" and "b", typing "B" clears the box at "a", then sets b's
		/// backup and stores "B".
		/// </summary>
		private void UpdateBackupServerName(string serverName)
		{
			if ( _serverInfoList != null)
			{
				// Search the backup server name by user selected remediation server name

				string selectedName = serverName.ToLower();

				foreach(Lta8021xDataObject.ServerInfo serverInfo in _serverInfoList)
				{
					if ( selectedName == serverInfo.serverName.ToLower() )
					{
						_remediationServer = serverName; 
						backupServerTextBox.Text = serverInfo.backupServer;
						break;
					}
					else
					{
						backupServerTextBox.Text = string.Empty;
					}
				}
			}
		}

		// Called when user is using the mouse to select an item from the list
		private void remediationServerComboBox_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			// Fires only for a user pick, so SelectedItem holds the chosen name; TextChanged may
			// then run the same lookup again for that name.
			_remediationServer = remediationServerComboBox.SelectedItem.ToString();
			UpdateBackupServerName(_remediationServer);
		}

		private void remediationServerComboBox_TextChanged(object sender, System.EventArgs e)
		{
			// Runs on each keystroke and on programmatic text changes such as setting
			// SelectedIndex.
			string serverName = remediationServerComboBox.Text;
			UpdateBackupServerName(serverName);

		}

		private void configPeapButton_Click(object sender, System.EventArgs e)
		{
			// The dialog gets the shared data object rather than this panel's Peap properties, and
			// its result is ignored.
			Lta8021xDataObject dataObject = ((ClientCfgPanelManager)PanelManager).lta8021xDataObject;
			ConfigPeapSettingsDlg dlg = new ConfigPeapSettingsDlg(dataObject);

			 dlg.StartPosition = FormStartPosition.CenterParent;
			dlg.ShowDialog();
			dlg.Dispose();
		}
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Lta8021xSupport));
			this.lta8021xGroupBox = new System.Windows.Forms.GroupBox();
			this.peapConfigGroupBox = new System.Windows.Forms.GroupBox();
			this.configPeapButton = new System.Windows.Forms.Button();
			this.configPeapLabel = new System.Windows.Forms.Label();
			this.quarantineGroupBox = new System.Windows.Forms.GroupBox();
			this.backupServerTextBox = new System.Windows.Forms.TextBox();
			this.backupServerLabel = new System.Windows.Forms.Label();
			this.useDHCPRadioButton = new System.Windows.Forms.RadioButton();
			this.useSelfAssignedRadioButton = new System.Windows.Forms.RadioButton();
			this.configButton = new System.Windows.Forms.Button();
			this.remediationLabel = new System.Windows.Forms.Label();
			this.remediationServerComboBox = new System.Windows.Forms.ComboBox();
			this.timeoutUpDown = new System.Windows.Forms.NumericUpDown();
			this.timeOut = new System.Windows.Forms.Label();
			this.lta8021xCheckBox = new System.Windows.Forms.CheckBox();
			this.hourLabel = new System.Windows.Forms.Label();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.lta8021xGroupBox.SuspendLayout();
			this.peapConfigGroupBox.SuspendLayout();
			this.quarantineGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.timeoutUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// lta8021xGroupBox
			// 
			this.lta8021xGroupBox.Controls.Add(this.peapConfigGroupBox);
			this.lta8021xGroupBox.Controls.Add(this.quarantineGroupBox);
			this.lta8021xGroupBox.Controls.Add(this.hourLabel);
			this.lta8021xGroupBox.Controls.Add(this.timeoutUpDown);
			this.lta8021xGroupBox.Controls.Add(this.timeOut);
			this.lta8021xGroupBox.Controls.Add(this.lta8021xCheckBox);
			resources.ApplyResources(this.lta8021xGroupBox, "lta8021xGroupBox");
			this.lta8021xGroupBox.Name = "lta8021xGroupBox";
			this.lta8021xGroupBox.TabStop = false;
			// 
			// peapConfigGroupBox
			// 
			this.peapConfigGroupBox.Controls.Add(this.configPeapButton);
			this.peapConfigGroupBox.Controls.Add(this.configPeapLabel);
			resources.ApplyResources(this.peapConfigGroupBox, "peapConfigGroupBox");
			this.peapConfigGroupBox.Name = "peapConfigGroupBox";
			this.peapConfigGroupBox.TabStop = false;
			// 
			// configPeapButton
			// 
			resources.ApplyResources(this.configPeapButton, "configPeapButton");
			this.configPeapButton.Name = "configPeapButton";
			this.configPeapButton.UseVisualStyleBackColor = true;
			this.configPeapButton.Click += new System.EventHandler(this.configPeapButton_Click);
			// 
			// configPeapLabel
			// 
			resources.ApplyResources(this.configPeapLabel, "configPeapLabel");
			this.configPeapLabel.Name = "configPeapLabel";
			// 
			// quarantineGroupBox
			// 
			this.quarantineGroupBox.Controls.Add(this.backupServerTextBox);
			this.quarantineGroupBox.Controls.Add(this.backupServerLabel);
			this.quarantineGroupBox.Controls.Add(this.useDHCPRadioButton);
			this.quarantineGroupBox.Controls.Add(this.useSelfAssignedRadioButton);
			this.quarantineGroupBox.Controls.Add(this.configButton);
			this.quarantineGroupBox.Controls.Add(this.remediationLabel);
			this.quarantineGroupBox.Controls.Add(this.remediationServerComboBox);
			resources.ApplyResources(this.quarantineGroupBox, "quarantineGroupBox");
			this.quarantineGroupBox.Name = "quarantineGroupBox";
			this.quarantineGroupBox.TabStop = false;
			// 
			// backupServerTextBox
			// 
			resources.ApplyResources(this.backupServerTextBox, "backupServerTextBox");
			this.backupServerTextBox.Name = "backupServerTextBox";
			this.backupServerTextBox.ReadOnly = true;
			this.backupServerTextBox.TabStop = false;
			// 
			// backupServerLabel
			// 
			resources.ApplyResources(this.backupServerLabel, "backupServerLabel");
			this.backupServerLabel.Name = "backupServerLabel";
			// 
			// useDHCPRadioButton
			// 
			resources.ApplyResources(this.useDHCPRadioButton, "useDHCPRadioButton");
			this.useDHCPRadioButton.Name = "useDHCPRadioButton";
			this.useDHCPRadioButton.TabStop = true;
			this.useDHCPRadioButton.UseVisualStyleBackColor = true;
			this.useDHCPRadioButton.CheckedChanged += new System.EventHandler(this.useDHCPRadioButton_CheckedChanged);
			// 
			// useSelfAssignedRadioButton
			// 
			resources.ApplyResources(this.useSelfAssignedRadioButton, "useSelfAssignedRadioButton");
			this.useSelfAssignedRadioButton.Name = "useSelfAssignedRadioButton";
			this.useSelfAssignedRadioButton.TabStop = true;
			this.useSelfAssignedRadioButton.UseVisualStyleBackColor = true;
			// 
			// configButton
			// 
			resources.ApplyResources(this.configButton, "configButton");
			this.configButton.Name = "configButton";
			this.configButton.UseVisualStyleBackColor = true;
			this.configButton.Click += new System.EventHandler(this.configButton_Click);
			// 
			// remediationLabel
			// 
			resources.ApplyResources(this.remediationLabel, "remediationLabel");
			this.remediationLabel.Name = "remediationLabel";
			// 
			// remediationServerComboBox
			// 
			this.remediationServerComboBox.FormattingEnabled = true;
			resources.ApplyResources(this.remediationServerComboBox, "remediationServerComboBox");
			this.remediationServerComboBox.Name = "remediationServerComboBox";
			this.remediationServerComboBox.SelectionChangeCommitted += new System.EventHandler(this.remediationServerComboBox_SelectionChangeCommitted);
			this.remediationServerComboBox.TextChanged += new System.EventHandler(this.remediationServerComboBox_TextChanged);
			// 
			// timeoutUpDown
			// 
			resources.ApplyResources(this.timeoutUpDown, "timeoutUpDown");
			this.timeoutUpDown.Maximum = new decimal(new int[] {
            720,
            0,
            0,
            0});
			this.timeoutUpDown.Minimum = new decimal(new int[] {
            4,
            0,
            0,
            0});
			this.timeoutUpDown.Name = "timeoutUpDown";
			this.timeoutUpDown.Value = new decimal(new int[] {
            4,
            0,
            0,
            0});
			// 
			// timeOut
			// 
			resources.ApplyResources(this.timeOut, "timeOut");
			this.timeOut.Name = "timeOut";
			// 
			// lta8021xCheckBox
			// 
			resources.ApplyResources(this.lta8021xCheckBox, "lta8021xCheckBox");
			this.lta8021xCheckBox.Name = "lta8021xCheckBox";
			this.lta8021xCheckBox.UseVisualStyleBackColor = true;
			this.lta8021xCheckBox.CheckedChanged += new System.EventHandler(this.lta8021xCheckBox_CheckedChanged);
			// 
			// hourLabel
			// 
			resources.ApplyResources(this.hourLabel, "hourLabel");
			this.hourLabel.Name = "hourLabel";
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// Lta8021xSupport
			// 
			this.Controls.Add(this.lta8021xGroupBox);
			this.Name = "Lta8021xSupport";
			resources.ApplyResources(this, "$this");
			this.lta8021xGroupBox.ResumeLayout(false);
			this.lta8021xGroupBox.PerformLayout();
			this.peapConfigGroupBox.ResumeLayout(false);
			this.quarantineGroupBox.ResumeLayout(false);
			this.quarantineGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.timeoutUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
