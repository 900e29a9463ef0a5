/*
 * Windows Forms panel that edits the SMTP settings stored for one scheduled task. At construction
 * the host drop-down is filled with the distinct host names read from the database. On load the
 * labels are localized and the current task's stored host is shown. Choosing a host copies port,
 * SSL and logon settings from the task ID that GetMostRecentTaskIDFromHostName returns for it. The
 * Smtp property rebuilds a settings object from the controls on every read; OnOk encrypts its
 * password and saves it, and the enable state of the logon controls follows the authentication box
 * and the Basic radio button.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.Business.PublishReport;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.SmtpEmail;
using CyviVia.ManagementSuite.WinConsole;
using System.Web.Mail;
using System.Text.RegularExpressions;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.ScheduledTaskFolder
{
	/// <summary>
	/// Panel for configuring the SMTP settings of a scheduled task.
	/// </summary>
	public class SmtpConfigure : PanelObject
	{
		private System.Windows.Forms.Label helpLabel;
		private System.Windows.Forms.Label hostLabel;
		private System.Windows.Forms.Label portLabel;
		private System.Windows.Forms.TextBox port;
		private System.Windows.Forms.CheckBox ssl;

		private System.Windows.Forms.Label userNameLabel;
		private System.Windows.Forms.TextBox userName;
		private System.Windows.Forms.CheckBox authentication;
		private System.Windows.Forms.RadioButton logOnBasic;
		private System.Windows.Forms.Label passwordLabel;
		private System.Windows.Forms.TextBox password;
		private System.Windows.Forms.RadioButton logOnNTLM;
		private System.Windows.Forms.GroupBox serverInfoFrame;
		private System.Windows.Forms.GroupBox logonInfoFrame;
		private System.Windows.Forms.ComboBox host;
		private System.Windows.Forms.TextBox testEmail;
		private System.Windows.Forms.Label testEmailLabel;
		private System.Windows.Forms.Button btnTestSettings;
		private System.Windows.Forms.GroupBox testSettingsFrame;
		// The container for our components
		private System.ComponentModel.Container components = null;

		public SmtpConfigure()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Grab our distinct hosts.
			ArrayList hosts = SmtpConfig.GetDistinctHostNames(Global.ConnectionString);
			// ToArray(typeof(string)) throws InvalidCastException if any returned item is not a
			// string, so the list must hold host names only.
			host.Items.AddRange((string[])hosts.ToArray(typeof(string)));

			// With authentication off, this disables both radio buttons and, through
			// EnableNamePassword, the name and password boxes too.
			EnableAuthentication(false);
		}


		/// <summary>
		/// Return our smtp settings
		/// </summary>
		public Smtp Smtp
		{
			// Nothing is cached, so each read reflects the controls as they are at that moment.
			get
			{
				Smtp smtp = new Smtp();

				// If the host is empty, we can't send direct

				if (host.Text == string.Empty)
					smtp.SendUsing = CdoSendUsing.cdoSendUsingPickup;
				else
					smtp.SendUsing = CdoSendUsing.cdoSendUsingPort;

				smtp.Host = host.Text;
				// Convert.ToInt32 throws FormatException for empty or non-numeric text and
				// OverflowException above Int32.MaxValue, so any reader of this property can fail
				// on a bad port entry.
				smtp.Port = Convert.ToInt32(port.Text);

				if(!authentication.Checked)
					smtp.AuthenticationProtocol = CdoProtocolsAuthentication.cdoAnonymous;
				else
				{
					// NTLM only when both authentication and the NTLM radio are checked; every
					// other authenticated state maps to Basic.
					if(logOnNTLM.Checked)
						smtp.AuthenticationProtocol = CdoProtocolsAuthentication.cdoNTLM;
					else
						smtp.AuthenticationProtocol = CdoProtocolsAuthentication.cdoBasic;
				}
				// Credentials are copied even for anonymous logon, so saved values survive
				// switching authentication off and on.
				smtp.UserName = userName.Text;
				smtp.Password = password.Text;
				smtp.UseSsl = ssl.Checked;

				return smtp;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SmtpConfigure));
			this.helpLabel = new System.Windows.Forms.Label();
			this.serverInfoFrame = new System.Windows.Forms.GroupBox();
			this.host = new System.Windows.Forms.ComboBox();
			this.ssl = new System.Windows.Forms.CheckBox();
			this.port = new System.Windows.Forms.TextBox();
			this.portLabel = new System.Windows.Forms.Label();
			this.hostLabel = new System.Windows.Forms.Label();
			this.testSettingsFrame = new System.Windows.Forms.GroupBox();
			this.btnTestSettings = new System.Windows.Forms.Button();
			this.testEmail = new System.Windows.Forms.TextBox();
			this.testEmailLabel = new System.Windows.Forms.Label();
			this.logonInfoFrame = new System.Windows.Forms.GroupBox();
			this.logOnNTLM = new System.Windows.Forms.RadioButton();
			this.password = new System.Windows.Forms.TextBox();
			this.passwordLabel = new System.Windows.Forms.Label();
			this.logOnBasic = new System.Windows.Forms.RadioButton();
			this.authentication = new System.Windows.Forms.CheckBox();
			this.userName = new System.Windows.Forms.TextBox();
			this.userNameLabel = new System.Windows.Forms.Label();
			this.serverInfoFrame.SuspendLayout();
			this.testSettingsFrame.SuspendLayout();
			this.logonInfoFrame.SuspendLayout();
			this.SuspendLayout();
			// 
			// helpLabel
			// 
			this.helpLabel.AccessibleDescription = ((string)(resources.GetObject("helpLabel.AccessibleDescription")));
			this.helpLabel.AccessibleName = ((string)(resources.GetObject("helpLabel.AccessibleName")));
			this.helpLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("helpLabel.Anchor")));
			this.helpLabel.AutoSize = ((bool)(resources.GetObject("helpLabel.AutoSize")));
			this.helpLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("helpLabel.Dock")));
			this.helpLabel.Enabled = ((bool)(resources.GetObject("helpLabel.Enabled")));
			this.helpLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpLabel.Font = ((System.Drawing.Font)(resources.GetObject("helpLabel.Font")));
			this.helpLabel.Image = ((System.Drawing.Image)(resources.GetObject("helpLabel.Image")));
			this.helpLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("helpLabel.ImageAlign")));
			this.helpLabel.ImageIndex = ((int)(resources.GetObject("helpLabel.ImageIndex")));
			this.helpLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("helpLabel.ImeMode")));
			this.helpLabel.Location = ((System.Drawing.Point)(resources.GetObject("helpLabel.Location")));
			this.helpLabel.Name = "helpLabel";
			this.helpLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("helpLabel.RightToLeft")));
			this.helpLabel.Size = ((System.Drawing.Size)(resources.GetObject("helpLabel.Size")));
			this.helpLabel.TabIndex = ((int)(resources.GetObject("helpLabel.TabIndex")));
			this.helpLabel.Text = resources.GetString("helpLabel.Text");
			this.helpLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("helpLabel.TextAlign")));
			this.helpLabel.Visible = ((bool)(resources.GetObject("helpLabel.Visible")));
			// 
			// serverInfoFrame
			// 
			this.serverInfoFrame.AccessibleDescription = ((string)(resources.GetObject("serverInfoFrame.AccessibleDescription")));
			this.serverInfoFrame.AccessibleName = ((string)(resources.GetObject("serverInfoFrame.AccessibleName")));
			this.serverInfoFrame.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("serverInfoFrame.Anchor")));
			this.serverInfoFrame.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("serverInfoFrame.BackgroundImage")));
			this.serverInfoFrame.Controls.Add(this.host);
			this.serverInfoFrame.Controls.Add(this.ssl);
			this.serverInfoFrame.Controls.Add(this.port);
			this.serverInfoFrame.Controls.Add(this.portLabel);
			this.serverInfoFrame.Controls.Add(this.hostLabel);
			this.serverInfoFrame.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("serverInfoFrame.Dock")));
			this.serverInfoFrame.Enabled = ((bool)(resources.GetObject("serverInfoFrame.Enabled")));
			this.serverInfoFrame.Font = ((System.Drawing.Font)(resources.GetObject("serverInfoFrame.Font")));
			this.serverInfoFrame.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("serverInfoFrame.ImeMode")));
			this.serverInfoFrame.Location = ((System.Drawing.Point)(resources.GetObject("serverInfoFrame.Location")));
			this.serverInfoFrame.Name = "serverInfoFrame";
			this.serverInfoFrame.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("serverInfoFrame.RightToLeft")));
			this.serverInfoFrame.Size = ((System.Drawing.Size)(resources.GetObject("serverInfoFrame.Size")));
			this.serverInfoFrame.TabIndex = ((int)(resources.GetObject("serverInfoFrame.TabIndex")));
			this.serverInfoFrame.TabStop = false;
			this.serverInfoFrame.Text = resources.GetString("serverInfoFrame.Text");
			this.serverInfoFrame.Visible = ((bool)(resources.GetObject("serverInfoFrame.Visible")));
			// 
			// host
			// 
			this.host.AccessibleDescription = ((string)(resources.GetObject("host.AccessibleDescription")));
			this.host.AccessibleName = ((string)(resources.GetObject("host.AccessibleName")));
			this.host.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("host.Anchor")));
			this.host.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("host.BackgroundImage")));
			this.host.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("host.Dock")));
			this.host.Enabled = ((bool)(resources.GetObject("host.Enabled")));
			this.host.Font = ((System.Drawing.Font)(resources.GetObject("host.Font")));
			this.host.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("host.ImeMode")));
			this.host.IntegralHeight = ((bool)(resources.GetObject("host.IntegralHeight")));
			this.host.ItemHeight = ((int)(resources.GetObject("host.ItemHeight")));
			this.host.Location = ((System.Drawing.Point)(resources.GetObject("host.Location")));
			this.host.MaxDropDownItems = ((int)(resources.GetObject("host.MaxDropDownItems")));
			this.host.MaxLength = ((int)(resources.GetObject("host.MaxLength")));
			this.host.Name = "host";
			this.host.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("host.RightToLeft")));
			this.host.Size = ((System.Drawing.Size)(resources.GetObject("host.Size")));
			this.host.TabIndex = ((int)(resources.GetObject("host.TabIndex")));
			this.host.Text = resources.GetString("host.Text");
			this.host.Visible = ((bool)(resources.GetObject("host.Visible")));
			this.host.SelectedIndexChanged += new System.EventHandler(this.host_SelectedIndexChanged);
			// 
			// ssl
			// 
			this.ssl.AccessibleDescription = ((string)(resources.GetObject("ssl.AccessibleDescription")));
			this.ssl.AccessibleName = ((string)(resources.GetObject("ssl.AccessibleName")));
			this.ssl.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("ssl.Anchor")));
			this.ssl.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("ssl.Appearance")));
			this.ssl.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ssl.BackgroundImage")));
			this.ssl.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("ssl.CheckAlign")));
			this.ssl.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("ssl.Dock")));
			this.ssl.Enabled = ((bool)(resources.GetObject("ssl.Enabled")));
			this.ssl.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("ssl.FlatStyle")));
			this.ssl.Font = ((System.Drawing.Font)(resources.GetObject("ssl.Font")));
			this.ssl.Image = ((System.Drawing.Image)(resources.GetObject("ssl.Image")));
			this.ssl.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("ssl.ImageAlign")));
			this.ssl.ImageIndex = ((int)(resources.GetObject("ssl.ImageIndex")));
			this.ssl.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("ssl.ImeMode")));
			this.ssl.Location = ((System.Drawing.Point)(resources.GetObject("ssl.Location")));
			this.ssl.Name = "ssl";
			this.ssl.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("ssl.RightToLeft")));
			this.ssl.Size = ((System.Drawing.Size)(resources.GetObject("ssl.Size")));
			this.ssl.TabIndex = ((int)(resources.GetObject("ssl.TabIndex")));
			this.ssl.Text = resources.GetString("ssl.Text");
			this.ssl.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("ssl.TextAlign")));
			this.ssl.Visible = ((bool)(resources.GetObject("ssl.Visible")));
			// 
			// port
			// 
			this.port.AccessibleDescription = ((string)(resources.GetObject("port.AccessibleDescription")));
			this.port.AccessibleName = ((string)(resources.GetObject("port.AccessibleName")));
			this.port.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("port.Anchor")));
			this.port.AutoSize = ((bool)(resources.GetObject("port.AutoSize")));
			this.port.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("port.BackgroundImage")));
			this.port.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("port.Dock")));
			this.port.Enabled = ((bool)(resources.GetObject("port.Enabled")));
			this.port.Font = ((System.Drawing.Font)(resources.GetObject("port.Font")));
			this.port.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("port.ImeMode")));
			this.port.Location = ((System.Drawing.Point)(resources.GetObject("port.Location")));
			this.port.MaxLength = ((int)(resources.GetObject("port.MaxLength")));
			this.port.Multiline = ((bool)(resources.GetObject("port.Multiline")));
			this.port.Name = "port";
			this.port.PasswordChar = ((char)(resources.GetObject("port.PasswordChar")));
			this.port.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("port.RightToLeft")));
			this.port.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("port.ScrollBars")));
			this.port.Size = ((System.Drawing.Size)(resources.GetObject("port.Size")));
			this.port.TabIndex = ((int)(resources.GetObject("port.TabIndex")));
			this.port.Text = resources.GetString("port.Text");
			this.port.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("port.TextAlign")));
			this.port.Visible = ((bool)(resources.GetObject("port.Visible")));
			this.port.WordWrap = ((bool)(resources.GetObject("port.WordWrap")));
			// 
			// portLabel
			// 
			this.portLabel.AccessibleDescription = ((string)(resources.GetObject("portLabel.AccessibleDescription")));
			this.portLabel.AccessibleName = ((string)(resources.GetObject("portLabel.AccessibleName")));
			this.portLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("portLabel.Anchor")));
			this.portLabel.AutoSize = ((bool)(resources.GetObject("portLabel.AutoSize")));
			this.portLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("portLabel.Dock")));
			this.portLabel.Enabled = ((bool)(resources.GetObject("portLabel.Enabled")));
			this.portLabel.Font = ((System.Drawing.Font)(resources.GetObject("portLabel.Font")));
			this.portLabel.Image = ((System.Drawing.Image)(resources.GetObject("portLabel.Image")));
			this.portLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("portLabel.ImageAlign")));
			this.portLabel.ImageIndex = ((int)(resources.GetObject("portLabel.ImageIndex")));
			this.portLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("portLabel.ImeMode")));
			this.portLabel.Location = ((System.Drawing.Point)(resources.GetObject("portLabel.Location")));
			this.portLabel.Name = "portLabel";
			this.portLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("portLabel.RightToLeft")));
			this.portLabel.Size = ((System.Drawing.Size)(resources.GetObject("portLabel.Size")));
			this.portLabel.TabIndex = ((int)(resources.GetObject("portLabel.TabIndex")));
			this.portLabel.Text = resources.GetString("portLabel.Text");
			this.portLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("portLabel.TextAlign")));
			this.portLabel.Visible = ((bool)(resources.GetObject("portLabel.Visible")));
			// 
			// hostLabel
			// 
			this.hostLabel.AccessibleDescription = ((string)(resources.GetObject("hostLabel.AccessibleDescription")));
			this.hostLabel.AccessibleName = ((string)(resources.GetObject("hostLabel.AccessibleName")));
			this.hostLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("hostLabel.Anchor")));
			this.hostLabel.AutoSize = ((bool)(resources.GetObject("hostLabel.AutoSize")));
			this.hostLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("hostLabel.Dock")));
			this.hostLabel.Enabled = ((bool)(resources.GetObject("hostLabel.Enabled")));
			this.hostLabel.Font = ((System.Drawing.Font)(resources.GetObject("hostLabel.Font")));
			this.hostLabel.Image = ((System.Drawing.Image)(resources.GetObject("hostLabel.Image")));
			this.hostLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("hostLabel.ImageAlign")));
			this.hostLabel.ImageIndex = ((int)(resources.GetObject("hostLabel.ImageIndex")));
			this.hostLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("hostLabel.ImeMode")));
			this.hostLabel.Location = ((System.Drawing.Point)(resources.GetObject("hostLabel.Location")));
			this.hostLabel.Name = "hostLabel";
			this.hostLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("hostLabel.RightToLeft")));
			this.hostLabel.Size = ((System.Drawing.Size)(resources.GetObject("hostLabel.Size")));
			this.hostLabel.TabIndex = ((int)(resources.GetObject("hostLabel.TabIndex")));
			this.hostLabel.Text = resources.GetString("hostLabel.Text");
			this.hostLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("hostLabel.TextAlign")));
			this.hostLabel.Visible = ((bool)(resources.GetObject("hostLabel.Visible")));
			// 
			// testSettingsFrame
			// 
			this.testSettingsFrame.AccessibleDescription = ((string)(resources.GetObject("testSettingsFrame.AccessibleDescription")));
			this.testSettingsFrame.AccessibleName = ((string)(resources.GetObject("testSettingsFrame.AccessibleName")));
			this.testSettingsFrame.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("testSettingsFrame.Anchor")));
			this.testSettingsFrame.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("testSettingsFrame.BackgroundImage")));
			this.testSettingsFrame.Controls.Add(this.btnTestSettings);
			this.testSettingsFrame.Controls.Add(this.testEmail);
			this.testSettingsFrame.Controls.Add(this.testEmailLabel);
			this.testSettingsFrame.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("testSettingsFrame.Dock")));
			this.testSettingsFrame.Enabled = ((bool)(resources.GetObject("testSettingsFrame.Enabled")));
			this.testSettingsFrame.Font = ((System.Drawing.Font)(resources.GetObject("testSettingsFrame.Font")));
			this.testSettingsFrame.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("testSettingsFrame.ImeMode")));
			this.testSettingsFrame.Location = ((System.Drawing.Point)(resources.GetObject("testSettingsFrame.Location")));
			this.testSettingsFrame.Name = "testSettingsFrame";
			this.testSettingsFrame.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("testSettingsFrame.RightToLeft")));
			this.testSettingsFrame.Size = ((System.Drawing.Size)(resources.GetObject("testSettingsFrame.Size")));
			this.testSettingsFrame.TabIndex = ((int)(resources.GetObject("testSettingsFrame.TabIndex")));
			this.testSettingsFrame.TabStop = false;
			this.testSettingsFrame.Text = resources.GetString("testSettingsFrame.Text");
			this.testSettingsFrame.Visible = ((bool)(resources.GetObject("testSettingsFrame.Visible")));
			// 
			// btnTestSettings
			// 
			this.btnTestSettings.AccessibleDescription = ((string)(resources.GetObject("btnTestSettings.AccessibleDescription")));
			this.btnTestSettings.AccessibleName = ((string)(resources.GetObject("btnTestSettings.AccessibleName")));
			this.btnTestSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("btnTestSettings.Anchor")));
			this.btnTestSettings.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnTestSettings.BackgroundImage")));
			this.btnTestSettings.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("btnTestSettings.Dock")));
			this.btnTestSettings.Enabled = ((bool)(resources.GetObject("btnTestSettings.Enabled")));
			this.btnTestSettings.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("btnTestSettings.FlatStyle")));
			this.btnTestSettings.Font = ((System.Drawing.Font)(resources.GetObject("btnTestSettings.Font")));
			this.btnTestSettings.Image = ((System.Drawing.Image)(resources.GetObject("btnTestSettings.Image")));
			this.btnTestSettings.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnTestSettings.ImageAlign")));
			this.btnTestSettings.ImageIndex = ((int)(resources.GetObject("btnTestSettings.ImageIndex")));
			this.btnTestSettings.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("btnTestSettings.ImeMode")));
			this.btnTestSettings.Location = ((System.Drawing.Point)(resources.GetObject("btnTestSettings.Location")));
			this.btnTestSettings.Name = "btnTestSettings";
			this.btnTestSettings.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("btnTestSettings.RightToLeft")));
			this.btnTestSettings.Size = ((System.Drawing.Size)(resources.GetObject("btnTestSettings.Size")));
			this.btnTestSettings.TabIndex = ((int)(resources.GetObject("btnTestSettings.TabIndex")));
			this.btnTestSettings.Text = resources.GetString("btnTestSettings.Text");
			this.btnTestSettings.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnTestSettings.TextAlign")));
			this.btnTestSettings.Visible = ((bool)(resources.GetObject("btnTestSettings.Visible")));
			this.btnTestSettings.Click += new System.EventHandler(this.btnTestSettings_Click);
			// 
			// testEmail
			// 
			this.testEmail.AccessibleDescription = ((string)(resources.GetObject("testEmail.AccessibleDescription")));
			this.testEmail.AccessibleName = ((string)(resources.GetObject("testEmail.AccessibleName")));
			this.testEmail.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("testEmail.Anchor")));
			this.testEmail.AutoSize = ((bool)(resources.GetObject("testEmail.AutoSize")));
			this.testEmail.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("testEmail.BackgroundImage")));
			this.testEmail.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("testEmail.Dock")));
			this.testEmail.Enabled = ((bool)(resources.GetObject("testEmail.Enabled")));
			this.testEmail.Font = ((System.Drawing.Font)(resources.GetObject("testEmail.Font")));
			this.testEmail.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("testEmail.ImeMode")));
			this.testEmail.Location = ((System.Drawing.Point)(resources.GetObject("testEmail.Location")));
			this.testEmail.MaxLength = ((int)(resources.GetObject("testEmail.MaxLength")));
			this.testEmail.Multiline = ((bool)(resources.GetObject("testEmail.Multiline")));
			this.testEmail.Name = "testEmail";
			this.testEmail.PasswordChar = ((char)(resources.GetObject("testEmail.PasswordChar")));
			this.testEmail.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("testEmail.RightToLeft")));
			this.testEmail.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("testEmail.ScrollBars")));
			this.testEmail.Size = ((System.Drawing.Size)(resources.GetObject("testEmail.Size")));
			this.testEmail.TabIndex = ((int)(resources.GetObject("testEmail.TabIndex")));
			this.testEmail.Text = resources.GetString("testEmail.Text");
			this.testEmail.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("testEmail.TextAlign")));
			this.testEmail.Visible = ((bool)(resources.GetObject("testEmail.Visible")));
			this.testEmail.WordWrap = ((bool)(resources.GetObject("testEmail.WordWrap")));
			this.testEmail.TextChanged += new System.EventHandler(this.testEmail_TextChanged);
			// 
			// testEmailLabel
			// 
			this.testEmailLabel.AccessibleDescription = ((string)(resources.GetObject("testEmailLabel.AccessibleDescription")));
			this.testEmailLabel.AccessibleName = ((string)(resources.GetObject("testEmailLabel.AccessibleName")));
			this.testEmailLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("testEmailLabel.Anchor")));
			this.testEmailLabel.AutoSize = ((bool)(resources.GetObject("testEmailLabel.AutoSize")));
			this.testEmailLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("testEmailLabel.Dock")));
			this.testEmailLabel.Enabled = ((bool)(resources.GetObject("testEmailLabel.Enabled")));
			this.testEmailLabel.Font = ((System.Drawing.Font)(resources.GetObject("testEmailLabel.Font")));
			this.testEmailLabel.Image = ((System.Drawing.Image)(resources.GetObject("testEmailLabel.Image")));
			this.testEmailLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("testEmailLabel.ImageAlign")));
			this.testEmailLabel.ImageIndex = ((int)(resources.GetObject("testEmailLabel.ImageIndex")));
			this.testEmailLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("testEmailLabel.ImeMode")));
			this.testEmailLabel.Location = ((System.Drawing.Point)(resources.GetObject("testEmailLabel.Location")));
			this.testEmailLabel.Name = "testEmailLabel";
			this.testEmailLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("testEmailLabel.RightToLeft")));
			this.testEmailLabel.Size = ((System.Drawing.Size)(resources.GetObject("testEmailLabel.Size")));
			this.testEmailLabel.TabIndex = ((int)(resources.GetObject("testEmailLabel.TabIndex")));
			this.testEmailLabel.Text = resources.GetString("testEmailLabel.Text");
			this.testEmailLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("testEmailLabel.TextAlign")));
			this.testEmailLabel.Visible = ((bool)(resources.GetObject("testEmailLabel.Visible")));
			// 
			// logonInfoFrame
			// 
			this.logonInfoFrame.AccessibleDescription = ((string)(resources.GetObject("logonInfoFrame.AccessibleDescription")));
			this.logonInfoFrame.AccessibleName = ((string)(resources.GetObject("logonInfoFrame.AccessibleName")));
			this.logonInfoFrame.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("logonInfoFrame.Anchor")));
			this.logonInfoFrame.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("logonInfoFrame.BackgroundImage")));
			this.logonInfoFrame.Controls.Add(this.logOnNTLM);
			this.logonInfoFrame.Controls.Add(this.password);
			this.logonInfoFrame.Controls.Add(this.passwordLabel);
			this.logonInfoFrame.Controls.Add(this.logOnBasic);
			this.logonInfoFrame.Controls.Add(this.authentication);
			this.logonInfoFrame.Controls.Add(this.userName);
			this.logonInfoFrame.Controls.Add(this.userNameLabel);
			this.logonInfoFrame.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("logonInfoFrame.Dock")));
			this.logonInfoFrame.Enabled = ((bool)(resources.GetObject("logonInfoFrame.Enabled")));
			this.logonInfoFrame.Font = ((System.Drawing.Font)(resources.GetObject("logonInfoFrame.Font")));
			this.logonInfoFrame.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("logonInfoFrame.ImeMode")));
			this.logonInfoFrame.Location = ((System.Drawing.Point)(resources.GetObject("logonInfoFrame.Location")));
			this.logonInfoFrame.Name = "logonInfoFrame";
			this.logonInfoFrame.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("logonInfoFrame.RightToLeft")));
			this.logonInfoFrame.Size = ((System.Drawing.Size)(resources.GetObject("logonInfoFrame.Size")));
			this.logonInfoFrame.TabIndex = ((int)(resources.GetObject("logonInfoFrame.TabIndex")));
			this.logonInfoFrame.TabStop = false;
			this.logonInfoFrame.Text = resources.GetString("logonInfoFrame.Text");
			this.logonInfoFrame.Visible = ((bool)(resources.GetObject("logonInfoFrame.Visible")));
			// 
			// logOnNTLM
			// 
			this.logOnNTLM.AccessibleDescription = ((string)(resources.GetObject("logOnNTLM.AccessibleDescription")));
			this.logOnNTLM.AccessibleName = ((string)(resources.GetObject("logOnNTLM.AccessibleName")));
			this.logOnNTLM.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("logOnNTLM.Anchor")));
			this.logOnNTLM.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("logOnNTLM.Appearance")));
			this.logOnNTLM.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("logOnNTLM.BackgroundImage")));
			this.logOnNTLM.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("logOnNTLM.CheckAlign")));
			this.logOnNTLM.Checked = true;
			this.logOnNTLM.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("logOnNTLM.Dock")));
			this.logOnNTLM.Enabled = ((bool)(resources.GetObject("logOnNTLM.Enabled")));
			this.logOnNTLM.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("logOnNTLM.FlatStyle")));
			this.logOnNTLM.Font = ((System.Drawing.Font)(resources.GetObject("logOnNTLM.Font")));
			this.logOnNTLM.Image = ((System.Drawing.Image)(resources.GetObject("logOnNTLM.Image")));
			this.logOnNTLM.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("logOnNTLM.ImageAlign")));
			this.logOnNTLM.ImageIndex = ((int)(resources.GetObject("logOnNTLM.ImageIndex")));
			this.logOnNTLM.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("logOnNTLM.ImeMode")));
			this.logOnNTLM.Location = ((System.Drawing.Point)(resources.GetObject("logOnNTLM.Location")));
			this.logOnNTLM.Name = "logOnNTLM";
			this.logOnNTLM.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("logOnNTLM.RightToLeft")));
			this.logOnNTLM.Size = ((System.Drawing.Size)(resources.GetObject("logOnNTLM.Size")));
			this.logOnNTLM.TabIndex = ((int)(resources.GetObject("logOnNTLM.TabIndex")));
			this.logOnNTLM.TabStop = true;
			this.logOnNTLM.Text = resources.GetString("logOnNTLM.Text");
			this.logOnNTLM.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("logOnNTLM.TextAlign")));
			this.logOnNTLM.Visible = ((bool)(resources.GetObject("logOnNTLM.Visible")));
			// 
			// password
			// 
			this.password.AccessibleDescription = ((string)(resources.GetObject("password.AccessibleDescription")));
			this.password.AccessibleName = ((string)(resources.GetObject("password.AccessibleName")));
			this.password.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("password.Anchor")));
			this.password.AutoSize = ((bool)(resources.GetObject("password.AutoSize")));
			this.password.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("password.BackgroundImage")));
			this.password.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("password.Dock")));
			this.password.Enabled = ((bool)(resources.GetObject("password.Enabled")));
			this.password.Font = ((System.Drawing.Font)(resources.GetObject("password.Font")));
			this.password.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("password.ImeMode")));
			this.password.Location = ((System.Drawing.Point)(resources.GetObject("password.Location")));
			this.password.MaxLength = ((int)(resources.GetObject("password.MaxLength")));
			this.password.Multiline = ((bool)(resources.GetObject("password.Multiline")));
			this.password.Name = "password";
			this.password.PasswordChar = ((char)(resources.GetObject("password.PasswordChar")));
			this.password.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("password.RightToLeft")));
			this.password.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("password.ScrollBars")));
			this.password.Size = ((System.Drawing.Size)(resources.GetObject("password.Size")));
			this.password.TabIndex = ((int)(resources.GetObject("password.TabIndex")));
			this.password.Text = resources.GetString("password.Text");
			this.password.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("password.TextAlign")));
			this.password.Visible = ((bool)(resources.GetObject("password.Visible")));
			this.password.WordWrap = ((bool)(resources.GetObject("password.WordWrap")));
			// 
			// passwordLabel
			// 
			this.passwordLabel.AccessibleDescription = ((string)(resources.GetObject("passwordLabel.AccessibleDescription")));
			this.passwordLabel.AccessibleName = ((string)(resources.GetObject("passwordLabel.AccessibleName")));
			this.passwordLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("passwordLabel.Anchor")));
			this.passwordLabel.AutoSize = ((bool)(resources.GetObject("passwordLabel.AutoSize")));
			this.passwordLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("passwordLabel.Dock")));
			this.passwordLabel.Enabled = ((bool)(resources.GetObject("passwordLabel.Enabled")));
			this.passwordLabel.Font = ((System.Drawing.Font)(resources.GetObject("passwordLabel.Font")));
			this.passwordLabel.Image = ((System.Drawing.Image)(resources.GetObject("passwordLabel.Image")));
			this.passwordLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("passwordLabel.ImageAlign")));
			this.passwordLabel.ImageIndex = ((int)(resources.GetObject("passwordLabel.ImageIndex")));
			this.passwordLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("passwordLabel.ImeMode")));
			this.passwordLabel.Location = ((System.Drawing.Point)(resources.GetObject("passwordLabel.Location")));
			this.passwordLabel.Name = "passwordLabel";
			this.passwordLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("passwordLabel.RightToLeft")));
			this.passwordLabel.Size = ((System.Drawing.Size)(resources.GetObject("passwordLabel.Size")));
			this.passwordLabel.TabIndex = ((int)(resources.GetObject("passwordLabel.TabIndex")));
			this.passwordLabel.Text = resources.GetString("passwordLabel.Text");
			this.passwordLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("passwordLabel.TextAlign")));
			this.passwordLabel.Visible = ((bool)(resources.GetObject("passwordLabel.Visible")));
			// 
			// logOnBasic
			// 
			this.logOnBasic.AccessibleDescription = ((string)(resources.GetObject("logOnBasic.AccessibleDescription")));
			this.logOnBasic.AccessibleName = ((string)(resources.GetObject("logOnBasic.AccessibleName")));
			this.logOnBasic.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("logOnBasic.Anchor")));
			this.logOnBasic.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("logOnBasic.Appearance")));
			this.logOnBasic.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("logOnBasic.BackgroundImage")));
			this.logOnBasic.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("logOnBasic.CheckAlign")));
			this.logOnBasic.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("logOnBasic.Dock")));
			this.logOnBasic.Enabled = ((bool)(resources.GetObject("logOnBasic.Enabled")));
			this.logOnBasic.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("logOnBasic.FlatStyle")));
			this.logOnBasic.Font = ((System.Drawing.Font)(resources.GetObject("logOnBasic.Font")));
			this.logOnBasic.Image = ((System.Drawing.Image)(resources.GetObject("logOnBasic.Image")));
			this.logOnBasic.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("logOnBasic.ImageAlign")));
			this.logOnBasic.ImageIndex = ((int)(resources.GetObject("logOnBasic.ImageIndex")));
			this.logOnBasic.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("logOnBasic.ImeMode")));
			this.logOnBasic.Location = ((System.Drawing.Point)(resources.GetObject("logOnBasic.Location")));
			this.logOnBasic.Name = "logOnBasic";
			this.logOnBasic.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("logOnBasic.RightToLeft")));
			this.logOnBasic.Size = ((System.Drawing.Size)(resources.GetObject("logOnBasic.Size")));
			this.logOnBasic.TabIndex = ((int)(resources.GetObject("logOnBasic.TabIndex")));
			this.logOnBasic.Text = resources.GetString("logOnBasic.Text");
			this.logOnBasic.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("logOnBasic.TextAlign")));
			this.logOnBasic.Visible = ((bool)(resources.GetObject("logOnBasic.Visible")));
			this.logOnBasic.CheckedChanged += new System.EventHandler(this.logOnBasic_CheckedChanged);
			// 
			// authentication
			// 
			this.authentication.AccessibleDescription = ((string)(resources.GetObject("authentication.AccessibleDescription")));
			this.authentication.AccessibleName = ((string)(resources.GetObject("authentication.AccessibleName")));
			this.authentication.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("authentication.Anchor")));
			this.authentication.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("authentication.Appearance")));
			this.authentication.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("authentication.BackgroundImage")));
			this.authentication.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("authentication.CheckAlign")));
			this.authentication.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("authentication.Dock")));
			this.authentication.Enabled = ((bool)(resources.GetObject("authentication.Enabled")));
			this.authentication.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("authentication.FlatStyle")));
			this.authentication.Font = ((System.Drawing.Font)(resources.GetObject("authentication.Font")));
			this.authentication.Image = ((System.Drawing.Image)(resources.GetObject("authentication.Image")));
			this.authentication.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("authentication.ImageAlign")));
			this.authentication.ImageIndex = ((int)(resources.GetObject("authentication.ImageIndex")));
			this.authentication.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("authentication.ImeMode")));
			this.authentication.Location = ((System.Drawing.Point)(resources.GetObject("authentication.Location")));
			this.authentication.Name = "authentication";
			this.authentication.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("authentication.RightToLeft")));
			this.authentication.Size = ((System.Drawing.Size)(resources.GetObject("authentication.Size")));
			this.authentication.TabIndex = ((int)(resources.GetObject("authentication.TabIndex")));
			this.authentication.Text = resources.GetString("authentication.Text");
			this.authentication.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("authentication.TextAlign")));
			this.authentication.Visible = ((bool)(resources.GetObject("authentication.Visible")));
			this.authentication.CheckedChanged += new System.EventHandler(this.authentication_CheckedChanged);
			// 
			// userName
			// 
			this.userName.AccessibleDescription = ((string)(resources.GetObject("userName.AccessibleDescription")));
			this.userName.AccessibleName = ((string)(resources.GetObject("userName.AccessibleName")));
			this.userName.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("userName.Anchor")));
			this.userName.AutoSize = ((bool)(resources.GetObject("userName.AutoSize")));
			this.userName.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("userName.BackgroundImage")));
			this.userName.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("userName.Dock")));
			this.userName.Enabled = ((bool)(resources.GetObject("userName.Enabled")));
			this.userName.Font = ((System.Drawing.Font)(resources.GetObject("userName.Font")));
			this.userName.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("userName.ImeMode")));
			this.userName.Location = ((System.Drawing.Point)(resources.GetObject("userName.Location")));
			this.userName.MaxLength = ((int)(resources.GetObject("userName.MaxLength")));
			this.userName.Multiline = ((bool)(resources.GetObject("userName.Multiline")));
			this.userName.Name = "userName";
			this.userName.PasswordChar = ((char)(resources.GetObject("userName.PasswordChar")));
			this.userName.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("userName.RightToLeft")));
			this.userName.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("userName.ScrollBars")));
			this.userName.Size = ((System.Drawing.Size)(resources.GetObject("userName.Size")));
			this.userName.TabIndex = ((int)(resources.GetObject("userName.TabIndex")));
			this.userName.Text = resources.GetString("userName.Text");
			this.userName.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("userName.TextAlign")));
			this.userName.Visible = ((bool)(resources.GetObject("userName.Visible")));
			this.userName.WordWrap = ((bool)(resources.GetObject("userName.WordWrap")));
			// 
			// userNameLabel
			// 
			this.userNameLabel.AccessibleDescription = ((string)(resources.GetObject("userNameLabel.AccessibleDescription")));
			this.userNameLabel.AccessibleName = ((string)(resources.GetObject("userNameLabel.AccessibleName")));
			this.userNameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("userNameLabel.Anchor")));
			this.userNameLabel.AutoSize = ((bool)(resources.GetObject("userNameLabel.AutoSize")));
			this.userNameLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("userNameLabel.Dock")));
			this.userNameLabel.Enabled = ((bool)(resources.GetObject("userNameLabel.Enabled")));
			this.userNameLabel.Font = ((System.Drawing.Font)(resources.GetObject("userNameLabel.Font")));
			this.userNameLabel.Image = ((System.Drawing.Image)(resources.GetObject("userNameLabel.Image")));
			this.userNameLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("userNameLabel.ImageAlign")));
			this.userNameLabel.ImageIndex = ((int)(resources.GetObject("userNameLabel.ImageIndex")));
			this.userNameLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("userNameLabel.ImeMode")));
			this.userNameLabel.Location = ((System.Drawing.Point)(resources.GetObject("userNameLabel.Location")));
			this.userNameLabel.Name = "userNameLabel";
			this.userNameLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("userNameLabel.RightToLeft")));
			this.userNameLabel.Size = ((System.Drawing.Size)(resources.GetObject("userNameLabel.Size")));
			this.userNameLabel.TabIndex = ((int)(resources.GetObject("userNameLabel.TabIndex")));
			this.userNameLabel.Text = resources.GetString("userNameLabel.Text");
			this.userNameLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("userNameLabel.TextAlign")));
			this.userNameLabel.Visible = ((bool)(resources.GetObject("userNameLabel.Visible")));
			// 
			// SmtpConfigure
			// 
			this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
			this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.logonInfoFrame);
			this.Controls.Add(this.testSettingsFrame);
			this.Controls.Add(this.serverInfoFrame);
			this.Controls.Add(this.helpLabel);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "SmtpConfigure";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.serverInfoFrame.ResumeLayout(false);
			this.testSettingsFrame.ResumeLayout(false);
			this.logonInfoFrame.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Localization

		/// <summary>
		/// Localize our component
		/// </summary>
		protected void LocalizeComponent()
		{
			// Overwrites the resource texts set in InitializeComponent, so it must run after the
			// constructor, as OnLoad does.
			helpLabel.Text = L10n.GetString("SmtpConfigure.HelpText");
			serverInfoFrame.Text = L10n.GetString("SmtpConfigure.ServerInformation");
			logonInfoFrame.Text = L10n.GetString("SmtpConfigure.LogonInformation");
			testSettingsFrame.Text = L10n.GetString("SmtpConfigure.TestSettingsFrame");
			hostLabel.Text = L10n.GetString("SmtpConfigure.Host");
			portLabel.Text = L10n.GetString("SmtpConfigure.PortNumber");
			ssl.Text = L10n.GetString("SmtpConfigure.UseSSL");
			authentication.Text = L10n.GetString("SmtpConfigure.Authentication");
			logOnNTLM.Text = L10n.GetString("SmtpConfigure.LogOnNTLM");
			logOnBasic.Text = L10n.GetString("SmtpConfigure.LogOnBasic");
			userNameLabel.Text = L10n.GetString("SmtpConfigure.UserName");
			passwordLabel.Text = L10n.GetString("SmtpConfigure.Password");
			btnTestSettings.Text = L10n.GetString("SmtpConfigure.TestSettings");
			testEmailLabel.Text = L10n.GetString("SmtpConfigure.TestEmail");

		}

		#endregion

		#region Smtp Section

		/// <summary>
		/// Shows the stored host, then fills the remaining fields from this task's own settings,
		/// replacing any values host_SelectedIndexChanged loaded for the matching host. A task
		/// without stored settings (no host read) keeps the panel's defaults.
		/// </summary>
		private void InitializeSmtp()
		{
			// Task.Id depends on PanelManager being a ScheduledTaskPanelManager; see the Task
			// property.
			SmtpConfig config = new SmtpConfig(Global.ConnectionString, Task.Id);

			Smtp smtp = config.GetTaskSmtp();

			smtp.Password = EncryptionHelper.Decrypt(smtp.Password);

			host.Text = smtp.Host;

			if (smtp.Host != null)
				InitializeSmtp(Task.Id);
		}

		/// <summary>
		/// Fills everything except the host from the stored settings of the given task.
		/// </summary>
		private void InitializeSmtp(int taskID)
		{
			SmtpConfig config = new SmtpConfig(Global.ConnectionString, taskID);

			Smtp smtp = config.GetTaskSmtp();

			// The stored password is encrypted. It is decrypted here so the box shows plain text,
			// and OnOk encrypts it again.
			smtp.Password = EncryptionHelper.Decrypt(smtp.Password);

            port.Text = string.Format("{0}", smtp.Port);

			ssl.Checked = smtp.UseSsl;
			// Any protocol other than anonymous counts as authenticated.
			authentication.Checked = !(smtp.AuthenticationProtocol == CdoProtocolsAuthentication.cdoAnonymous);

			userName.Text = smtp.UserName;
			password.Text = smtp.Password;

			// Set our logon options

			if(authentication.Checked)
			{
				// For a protocol that is neither NTLM nor Basic, both radios end up unchecked, and
				// the Smtp getter would then report Basic.
				logOnNTLM.Checked = smtp.AuthenticationProtocol == CdoProtocolsAuthentication.cdoNTLM;
				logOnBasic.Checked = smtp.AuthenticationProtocol == CdoProtocolsAuthentication.cdoBasic;
			}
			else
			{
				// If the username or password is non-blank, default to Basic
				if(userName.Text != string.Empty || password.Text != string.Empty)
					logOnBasic.Checked = true;
				else
					logOnNTLM.Checked = true;
			}
			// Called directly because the Checked assignment above raises CheckedChanged only when
			// the value actually changes.
			EnableAuthentication(authentication.Checked);
		}

		/// <summary>
		/// Show the panel.
		/// </summary>
		public override void ShowPanel()
		{
			base.ShowPanel();
		}

		public Task Task
		{
			// The as-cast yields null for any other manager type, and reading Task then throws
			// NullReferenceException.
			get { return (PanelManager as ScheduledTaskPanelManager).Task; }
		}

		/// <summary>
		/// Call this when our panel is loaded.
		/// </summary>
		public override bool OnLoad()
		{
			// Localize our controls
			LocalizeComponent();

			// Localization comes first so loading data cannot be overwritten by resource texts.
			InitializeSmtp();

			return true;
		}

		/// <summary>
		/// Return our tree node name
		/// </summary>
		public override string TreeNodeName
		{
			get { return L10n.GetString("Title.SmtpConfiguration"); }
		}

		/// <summary>
		/// Return our help ID
		/// </summary>
		public override CyviVia.ManagementSuite.WinConsole.Help.HelpIDs HelpID
		{
			get { return CyviVia.ManagementSuite.WinConsole.Help.HelpIDs.DistributeWANBandwidth; }
		}

		#endregion

		/// <summary>
		/// Call this when our panel has OK pressed
		/// </summary>
		public override bool OnOk()
		{
			// The password is encrypted on the copy returned by the getter, so the text box keeps
			// the plain value.
			SmtpConfig config = new SmtpConfig(Global.ConnectionString, Task.Id);
			Smtp smtp = this.Smtp;

			smtp.Password = EncryptionHelper.Encrypt(smtp.Password);

			// Exceptions from the port conversion or from Update propagate; otherwise the panel
			// always reports success.
			config.Update(smtp);

			// ok
			return true;
		}


		/// <summary>
		/// Send a test email.
		/// </summary>
		private void btnTestSettings_Click(object sender, System.EventArgs e)
		{
			// Create our message
			MailMessage message = new MailMessage();

			// Set our to and from

			message.To = testEmail.Text;
			// The same address is used as sender and recipient, so one valid address is enough for
			// the test.
			message.From = testEmail.Text;

			message.Subject = L10n.GetString("SmtpConfigure.TestEmail.Subject");
			message.Body = L10n.GetString("SmtpConfigure.TestEmail.Body");

			// Send our test note!

			try
			{
				// Any exception from sending is caught below and reported only as a generic
				// failure message, without its detail.
				Smtp.Send(message);

				MessageBox.Show(L10n.GetString("SmtpConfigure.TestEmail.Success"), L10n.GetString("SmtpConfigure.TestEmail.Title"), MessageBoxButtons.OK, MessageBoxIcon.None);
			}
			catch(Exception)
			{
				MessageBox.Show(L10n.GetString("SmtpConfigure.TestEmail.Failed"), L10n.GetString("SmtpConfigure.TestEmail.Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Update the test settings button when the address changes.
		/// </summary>
		private void testEmail_TextChanged(object sender, System.EventArgs e)
		{
			// The button therefore stays disabled until the address text changes to something that
			// passes the check.
			EnableTestSettingsButton();
		}

		/// <summary>
		/// Enable and disable our test settings button on changes
		/// </summary>
		private void EnableTestSettingsButton()
		{
			// Empty is empty!
			if(testEmail.Text == String.Empty)
			{
				btnTestSettings.Enabled = false;
				return;
			}

			// Our standard email regEx
			btnTestSettings.Enabled = Regex.IsMatch(testEmail.Text, @"^(\w|\+|\-|\.)+@((\w|\-)+\.)+[a-z]+$");
		}

		/// <summary>
		/// This goes hand in hand with the EnableAuthentication function below, and handles the check change
		/// </summary>
		private void authentication_CheckedChanged(object sender, System.EventArgs e)
		{
			// Handles user clicks; the constructor and InitializeSmtp(int) call
			// EnableAuthentication directly.
			EnableAuthentication(authentication.Checked);
		}

		/// <summary>
		/// Only enable logon options if it is checked
		/// </summary>
		private void EnableAuthentication(bool enable)
		{
			// Enable/disable appropriate ui controls
			logOnNTLM.Enabled = enable;
			// EnableNamePassword must run after this because it reads both the authentication box
			// and the Basic radio.
			logOnBasic.Enabled = enable;

			// Also make sure we did the name and password stuff
			EnableNamePassword();
		}

		/// <summary>
		/// Initialize our UI if we find a new selection
		/// </summary>
		private void host_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// A returned ID of zero is treated as no earlier task, leaving the controls as they
			// are.
			int taskid = SmtpConfig.GetMostRecentTaskIDFromHostName(Global.ConnectionString, host.Text);

			if(taskid != 0)
				InitializeSmtp(taskid);
		}

		/// <summary>
		/// Enable our userName and password controls if needed
		/// </summary>
		private void logOnBasic_CheckedChanged(object sender, System.EventArgs e)
		{
			// Only Basic is wired. Because the two radios share a group box, checking NTLM
			// unchecks Basic and still raises this event.
			EnableNamePassword();
		}

		/// <summary>
		/// Determine if our name and password controls need to be enabled.
		/// </summary>
		private void EnableNamePassword()
		{
			// The boxes are enabled only for Basic with authentication on: NTLM with
			// authentication on gives false, and Basic with authentication off gives false.
			bool enable = logOnBasic.Checked && authentication.Checked;

			userName.Enabled = enable;
			userNameLabel.Enabled = enable;
			password.Enabled = enable;
			passwordLabel.Enabled = enable;
		}
	}
}
