/*
 * Edits the PEAP options of one Lta8021xDataObject in a modal dialog. OnLoad copies the object's
 * values into the controls, and OK writes them back. The validate-server checkbox gates the
 * server-name, certificate and no-prompt controls, and turning it off clears them. Browsing for a
 * certificate works outside that OK/Cancel cycle. It writes the chosen path to the data object,
 * copies the file to the core server's ldlogon share, and reads the subject, issuer and thumbprint
 * back from that copy, so Cancel does not undo it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ClientConfig
{
	/// <summary>
	/// This diaglog contains the PEAP setting for the LanLink wired 802.1x plugin.
	/// If Validate Server is checked, users need to specifiy the trusted root certification.
	/// </summary>
	public class ConfigPeapSettingsDlg : System.Windows.Forms.Form
	{	
		private string _peapTrustedRootCertPath = string.Empty;
		private string _peapTrustedRootCertThumbPrint = string.Empty;
		private string _peapTrustedRootCertName = string.Empty;

		#region Dialog construction and destruction
		/// <summary>
		/// Only stores the data object; the controls are filled later in OnLoad, so the object must
		/// be set up before the dialog is shown.
		/// </summary>
		public ConfigPeapSettingsDlg(Lta8021xDataObject dataObj)
		{
			_dataObj = dataObj;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion Dialog construction and destruction

		#region UI event handler
		protected override void OnLoad(EventArgs e) 
		{		
			// Controls are filled before the base OnLoad raises the Load event, so Load handlers
			// see the stored settings.
			InitControls();
			base.OnLoad(e);
		}
		

		/// <summary>
		/// The server-name box is enabled only when both this flag and the connect-to-server
		/// checkbox are on. Disabling also clears the name, certificate and checkbox values so they
		/// cannot hold stale entries.
		/// </summary>
		private void EnableValidateServerControls(bool enable)
		{
			connServerCheckBox.Enabled = enable;
			if(!enable)
			{
				connServerTextBox.Enabled = enable;
			}
			else
			{
				connServerTextBox.Enabled = connServerCheckBox.Checked; 
			}

			certBrowserButton.Enabled = enable;					
			noPromptCheckBox.Enabled = enable;	
			
			if(!enable)
			{
				connServerTextBox.Text = string.Empty;
				certNamesTextBox.Text = string.Empty;		
				connServerCheckBox.Checked = false;
				noPromptCheckBox.Checked = false;
			}
		}

		private void InitControls()
		{			
			validateServercheckBox.Checked = _dataObj.PeapValidateServer;
			fastReconnCheckBox.Checked = _dataObj.PeapFastReconn;
			useWinCredentialCheckBox.Checked = _dataObj.PeapUseWinUserPassword;

			// Server-side values are loaded only when validation is on; otherwise the dependent
			// controls are reset to empty and unchecked.
			if(_dataObj.PeapValidateServer)
			{
				connServerCheckBox.Checked = _dataObj.PeapConnServer;
				if(_dataObj.PeapConnServer)
				{
					connServerTextBox.Text = _dataObj.PeapConnServerNames;
				}
				else
				{
					connServerTextBox.Text = string.Empty;
				}

				certNamesTextBox.Text = _dataObj.PeapTrustedRootCertName;					
				noPromptCheckBox.Checked = _dataObj.PeapNoPrompt;						
			}
			else
			{			
				connServerCheckBox.Checked = false;
				connServerTextBox.Text = string.Empty;
				noPromptCheckBox.Checked = false;		
			}

			EnableValidateServerControls(_dataObj.PeapValidateServer);					
			// Runs after EnableValidateServerControls, so the stored validate-server and
			// connect-server flags together decide whether the name box is enabled.
			connServerTextBox.Enabled = _dataObj.PeapValidateServer && _dataObj.PeapConnServer;	
		}

		//Get the folder path to selected trusted root certificate
		private string SelectedCertFolder()
		{
			// For "C:\certs\root.cer", pos is 8 and the result is "C:\certs". A bare "root.cer"
			// gives -1, and a leading backslash gives 0; both fall back to "c:\".
			int pos = _dataObj.PeapTrustedRootCertPath.LastIndexOf("\\");
			if(pos > 0)
				return _dataObj.PeapTrustedRootCertPath.Substring(0, pos);
			else
				return "c:\\";					
		}

		//Copy the selected trusted root certification (cer file) to the client ldlogon folder on coreserver.
		private void CopyCertToLDLogonFolder()
		{		
			// Builds a UNC path on the core server's ldlogon share. The true argument overwrites
			// an existing file of the same name, and copy errors are not caught here.
			string remoteCertPath = string.Format(@"\\{0}\ldlogon\{1}", ClientCfgPanelManager.GetCoreName(), _dataObj.PeapTrustedCertFileName);
			System.IO.File.Copy(_dataObj.PeapTrustedRootCertPath, remoteCertPath, true);	
		}

		//Get the cert name and thumbprint
		private void GetCertNameAndThumbPrint()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager("ClientConfig.Resource1", System.Reflection.Assembly.GetExecutingAssembly());
			string frmtSubjectName = resources.GetString("Peap.CertSubjectNameFrmt");
			string frmtIssuerName = resources.GetString("Peap.CertIssuerNameFrmt");
			try
			{
				// Reads the certificate from the share copy rather than the local file, so
				// CopyCertToLDLogonFolder must run first.
				string remoteCertPath = string.Format(@"\\{0}\ldlogon\{1}", ClientCfgPanelManager.GetCoreName(), _dataObj.PeapTrustedCertFileName);				
				System.Security.Cryptography.X509Certificates.X509Certificate2 x509Cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(remoteCertPath);					
				// Both resource strings are format strings that take the distinguished name as
				// {0}; subject and issuer go on separate lines.
				_dataObj.PeapTrustedRootCertName = string.Format(frmtSubjectName, x509Cert.SubjectName.Name) + Environment.NewLine +
					string.Format(frmtIssuerName, x509Cert.IssuerName.Name);
				_dataObj.PeapTrustedRootCertThumbPrint = x509Cert.Thumbprint;
			}
			catch(Exception){
				throw;
			}
		}
		#endregion UI event handler
		void certBrowserButton_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog pBrowsDlg = new OpenFileDialog();
			// Starts in the folder of the last chosen certificate when one is recorded, else in
			// "c:\".
			pBrowsDlg.InitialDirectory = _dataObj.PeapTrustedRootCertPath.Length > 0? SelectedCertFolder():"c:\\" ;
			pBrowsDlg.Filter = "*.cer|*.cer|*.*|*.*"; 
			pBrowsDlg.FilterIndex = 0;
			pBrowsDlg.RestoreDirectory = true ;

			if(pBrowsDlg.ShowDialog() == DialogResult.OK)				
			{
				// The path, share copy, name and thumbprint are all written here, before OK or
				// Cancel is pressed.
				string previousCertPath = _dataObj.PeapTrustedRootCertPath;
				_dataObj.PeapTrustedRootCertPath = pBrowsDlg.FileName;
				try
				{
					CopyCertToLDLogonFolder();
					GetCertNameAndThumbPrint();
				}
				catch(Exception ex)
				{
					_dataObj.PeapTrustedRootCertPath = previousCertPath;
					MessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				certNamesTextBox.Text = _dataObj.PeapTrustedRootCertName;
			}			
			pBrowsDlg.Dispose();
		}

		void validateServercheckBox_Click(object sender, System.EventArgs e)
		{
			// Click is raised after the checkbox toggles, so Checked already holds the new state.
			EnableValidateServerControls(validateServercheckBox.Checked);
		}

		void connServerCheckBox_Click(object sender, System.EventArgs e)
		{
			connServerTextBox.Enabled = connServerCheckBox.Checked;
			if(!connServerCheckBox.Checked)
			{
				connServerTextBox.Text = string.Empty;
			}
		}

		void okButton_Click(object sender, System.EventArgs e)
		{			
			// The button's DialogResult is OK, so the form closes after this handler returns.
			_dataObj.PeapValidateServer = validateServercheckBox.Checked;			
			_dataObj.PeapFastReconn = fastReconnCheckBox.Checked;
			_dataObj.PeapUseWinUserPassword = useWinCredentialCheckBox.Checked;

			if(_dataObj.PeapValidateServer)
			{					
				_dataObj.PeapConnServer = connServerCheckBox.Checked;
				if(_dataObj.PeapConnServer)
				{
					_dataObj.PeapConnServerNames = connServerTextBox.Text;
				}
				else
				{
					connServerTextBox.Text = string.Empty;
				}					

				_dataObj.PeapTrustedRootCertName = certNamesTextBox.Text;							
				_dataObj.PeapNoPrompt = noPromptCheckBox.Checked;
			}
			else
			{
				// With validation off, all server-side settings are reset so no leftover values
				// stay in the data object.
				_dataObj.PeapConnServer = false;	
				_dataObj.PeapConnServerNames = string.Empty;	
				_dataObj.PeapTrustedRootCertName = string.Empty;															
				_dataObj.PeapNoPrompt = false;
			}		
		}

		#region Windows Form Designer generated code
		private Lta8021xDataObject _dataObj;
		private System.Windows.Forms.CheckBox noPromptCheckBox;
		private System.Windows.Forms.GroupBox groupPeapSettings;
		private System.Windows.Forms.CheckBox fastReconnCheckBox;
		private System.Windows.Forms.CheckBox useWinCredentialCheckBox;
		private System.Windows.Forms.GroupBox validateServerGroupBox;
		private System.Windows.Forms.Button certBrowserButton;
		private System.Windows.Forms.Label trustedCertLabel;
		private System.Windows.Forms.TextBox certNamesTextBox;
		private System.Windows.Forms.TextBox connServerTextBox;
		private System.Windows.Forms.CheckBox connServerCheckBox;
		private System.Windows.Forms.CheckBox validateServercheckBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#region UI Initialization logic																
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigPeapSettingsDlg));
			this.noPromptCheckBox = new System.Windows.Forms.CheckBox();
			this.groupPeapSettings = new System.Windows.Forms.GroupBox();
			this.fastReconnCheckBox = new System.Windows.Forms.CheckBox();
			this.useWinCredentialCheckBox = new System.Windows.Forms.CheckBox();
			this.validateServerGroupBox = new System.Windows.Forms.GroupBox();
			this.certNamesTextBox = new System.Windows.Forms.TextBox();
			this.certBrowserButton = new System.Windows.Forms.Button();
			this.trustedCertLabel = new System.Windows.Forms.Label();
			this.connServerTextBox = new System.Windows.Forms.TextBox();
			this.connServerCheckBox = new System.Windows.Forms.CheckBox();
			this.validateServercheckBox = new System.Windows.Forms.CheckBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.groupPeapSettings.SuspendLayout();
			this.validateServerGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// noPromptCheckBox
			// 
			resources.ApplyResources(this.noPromptCheckBox, "noPromptCheckBox");
			this.noPromptCheckBox.Name = "noPromptCheckBox";
			this.noPromptCheckBox.UseVisualStyleBackColor = true;
			// 
			// groupPeapSettings
			// 
			this.groupPeapSettings.Controls.Add(this.fastReconnCheckBox);
			this.groupPeapSettings.Controls.Add(this.useWinCredentialCheckBox);
			this.groupPeapSettings.Controls.Add(this.validateServerGroupBox);
			this.groupPeapSettings.Controls.Add(this.validateServercheckBox);
			resources.ApplyResources(this.groupPeapSettings, "groupPeapSettings");
			this.groupPeapSettings.Name = "groupPeapSettings";
			this.groupPeapSettings.TabStop = false;
			// 
			// fastReconnCheckBox
			// 
			resources.ApplyResources(this.fastReconnCheckBox, "fastReconnCheckBox");
			this.fastReconnCheckBox.Name = "fastReconnCheckBox";
			this.fastReconnCheckBox.UseVisualStyleBackColor = true;
			// 
			// useWinCredentialCheckBox
			// 
			resources.ApplyResources(this.useWinCredentialCheckBox, "useWinCredentialCheckBox");
			this.useWinCredentialCheckBox.Name = "useWinCredentialCheckBox";
			this.useWinCredentialCheckBox.UseVisualStyleBackColor = true;
			// 
			// validateServerGroupBox
			// 
			this.validateServerGroupBox.Controls.Add(this.certNamesTextBox);
			this.validateServerGroupBox.Controls.Add(this.noPromptCheckBox);
			this.validateServerGroupBox.Controls.Add(this.certBrowserButton);
			this.validateServerGroupBox.Controls.Add(this.trustedCertLabel);
			this.validateServerGroupBox.Controls.Add(this.connServerTextBox);
			this.validateServerGroupBox.Controls.Add(this.connServerCheckBox);
			resources.ApplyResources(this.validateServerGroupBox, "validateServerGroupBox");
			this.validateServerGroupBox.Name = "validateServerGroupBox";
			this.validateServerGroupBox.TabStop = false;
			// 
			// certNamesTextBox
			// 
			resources.ApplyResources(this.certNamesTextBox, "certNamesTextBox");
			this.certNamesTextBox.Name = "certNamesTextBox";
			this.certNamesTextBox.ReadOnly = true;
			this.certNamesTextBox.TabStop = false;
			// 
			// certBrowserButton
			// 
			resources.ApplyResources(this.certBrowserButton, "certBrowserButton");
			this.certBrowserButton.Name = "certBrowserButton";
			this.certBrowserButton.UseVisualStyleBackColor = true;
			this.certBrowserButton.Click += new System.EventHandler(this.certBrowserButton_Click);
			// 
			// trustedCertLabel
			// 
			resources.ApplyResources(this.trustedCertLabel, "trustedCertLabel");
			this.trustedCertLabel.Name = "trustedCertLabel";
			// 
			// connServerTextBox
			// 
			resources.ApplyResources(this.connServerTextBox, "connServerTextBox");
			this.connServerTextBox.Name = "connServerTextBox";
			// 
			// connServerCheckBox
			// 
			resources.ApplyResources(this.connServerCheckBox, "connServerCheckBox");
			this.connServerCheckBox.Name = "connServerCheckBox";
			this.connServerCheckBox.UseVisualStyleBackColor = true;
			this.connServerCheckBox.Click += new System.EventHandler(this.connServerCheckBox_Click);
			// 
			// validateServercheckBox
			// 
			resources.ApplyResources(this.validateServercheckBox, "validateServercheckBox");
			this.validateServercheckBox.Name = "validateServercheckBox";
			this.validateServercheckBox.UseVisualStyleBackColor = true;
			this.validateServercheckBox.Click += new System.EventHandler(this.validateServercheckBox_Click);
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// ConfigPeapSettingsDlg
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ControlBox = false;
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.groupPeapSettings);
			this.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.Name = "ConfigPeapSettingsDlg";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.groupPeapSettings.ResumeLayout(false);
			this.validateServerGroupBox.ResumeLayout(false);
			this.validateServerGroupBox.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion UI Initialization logic
		#endregion Windows Form Designer generated code
	}
}
