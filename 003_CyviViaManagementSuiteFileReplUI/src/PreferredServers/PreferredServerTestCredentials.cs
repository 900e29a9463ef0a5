/*
 * Tests whether a preferred server accepts a username and password over a UNC share connection, an
 * HTTP HEAD request, or both, as chosen by two check boxes. The caller sets Server, Username,
 * Password and optionally TestUri, TestMode and TestModeUNCOnly before showing the form. OK runs
 * the chosen tests in order and shows one combined message, closing with OK only when every chosen
 * test passes. The form is also the IAuthProvider handed to HttpAuthWebRequest, so the HTTP test
 * answers credential requests with the same Username and Password.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Help=CyviVia.ManagementSuite.WinConsole.Help;
using Business = CyviVia.ManagementSuite.SoftwareDistribution.Business;
using Diagnostics = CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite.FileReplUI.PreferredServers
{
	public class PreferredServerTestCredentials : System.Windows.Forms.Form, CyviVia.ManagementSuite.SoftwareDistribution.Business.IAuthProvider
	{
        /// <summary>
        /// When true, the HTTP choice and its path controls are hidden and HTTP stays unchecked,
        /// leaving only the UNC test.
        /// </summary>
        private bool _bTestModeUNCOnly = false;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label labelURIHelp;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.TextBox textBoxUri;
		private System.Windows.Forms.Label labelPath;
		private System.Windows.Forms.CheckBox checkBoxTestHttp;
		private System.Windows.Forms.CheckBox checkBoxTestUnc;
		private System.Windows.Forms.Label labelPrompt;

        #region Ctor
		public PreferredServerTestCredentials()
		{
			InitializeComponent();
		}
        #endregion
        #region Accessors
        public bool TestModeUNCOnly
        {
            get { return _bTestModeUNCOnly; }
            set { _bTestModeUNCOnly = value; UpdateUI(); }
        }
        /// <summary>
        /// Reads the pair of check boxes as one mode. An unchecked pair gives None, which also
        /// leaves OK disabled.
        /// </summary>
        public Business.TestingModes TestMode
        {
            get
            {
                if (checkBoxTestHttp.Checked && checkBoxTestUnc.Checked)
                {
                    return Business.TestingModes.BOTH;
                }
                if (checkBoxTestUnc.Checked)
                {
                    return Business.TestingModes.UNC;
                }
                if (checkBoxTestHttp.Checked)
                {
                    return Business.TestingModes.HTTP;
                }
                return Business.TestingModes.None;
            }
            // Any value other than Both, UNC or HTTP clears both boxes. In UNC-only mode the
            // closing UpdateUI unchecks HTTP again, so setting Both there reads back as UNC.
            set
            {
                switch (value)
                {
                    case (Business.TestingModes.BOTH): 
                        checkBoxTestHttp.Checked = true;
                        checkBoxTestUnc.Checked = true;
                        break;
                    case (Business.TestingModes.UNC): 
                        checkBoxTestHttp.Checked = false;
                        checkBoxTestUnc.Checked = true;
                        break;
                    case (Business.TestingModes.HTTP): 
                        checkBoxTestHttp.Checked = true;
                        checkBoxTestUnc.Checked = false;
                        break;
                    default: 
                        checkBoxTestHttp.Checked = false;
                        checkBoxTestUnc.Checked = false;
                        break;
                }
                UpdateUI();
            }
        }


        protected string _server = "";
        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }

        protected string _username = "";
        public string Username
        {
            get { return _username; }
            set { _username = value; }
        }

        protected string _password = "";
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        public string TestUri
        {
            get { return textBoxUri.Text; }
            set { textBoxUri.Text = value; }
        }

        protected string TestUrl
        {
            get { return "http://" + Server + TestUri; }
        }
        #endregion

        #region Validators       
        /// <summary>
        /// Authenticates against the share root \\Server. A missing authentication object or any
        /// exception is reported in a message box and counts as failure. Cleanup runs in finally
        /// whenever an object was obtained, whatever the exit path.
        /// </summary>
        protected bool ValidateUNC()
        {
            Scheduler.Interfaces.IUNCAuthentication auth = null;
            try
            {
                auth = Scheduler.Interfaces.SchedulerFactory.UNCAuthentication();
                if (auth != null)
                {
                    auth.Initialize();
                    if (auth.Authenticate(@"\\" + Server, Username, Password))
                    {
                        return true;
                    }
                    return false;
                }
                MessageBox.Show(this, Business.L10n.GetString("Message.CouldNotGetAuthenticationObject"), Business.L10n.GetString("Caption.Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            catch (System.Exception e)
            {
                MessageBox.Show(this, e.Message, Business.L10n.GetString("Caption.Error"));
                return false;
            }
            finally
            {
                if (auth != null)
                {
                    auth.Cleanup();
                }
            }
        }
        protected bool ValidateHttp(ref bool bAnonymous)
        {
            string url = TestUrl;
            if (ValidateHttp(TestUrl, ref bAnonymous)) return true;
            if (url.EndsWith("/")) return false;

            url = url + '/';
            return ValidateHttp(url, ref bAnonymous);
        }
        /// <summary>
        /// Sends a HEAD request, passing this form as the credential source. Success needs a
        /// response, a status below 400 and returned credentials. A 200 with no credentials means
        /// the server answered anonymously; that case is flagged and still counts as failure.
        /// Exceptions are logged and give false.
        /// </summary>
        protected bool ValidateHttp(string url, ref bool bAnonymous)
        {
            try
            {
                System.Net.ICredentials creds = null;
                System.Net.HttpWebResponse response = Business.HttpAuthWebRequest.Request("HEAD", url, ref creds, this);

                if (response == null || Convert.ToInt32(response.StatusCode) >= 400 || creds == null)
                {
                    Diagnostics.RollingLog.Log("Failure authenticating to " + Server );
                    if (response != null && System.Net.HttpStatusCode.OK == (response.StatusCode) && creds == null)
                    {
                        bAnonymous = true;
                        Diagnostics.RollingLog.Log("The server " + Server + " does not require authentication.");
                    }
                    return false;
                }
                return true;
            }
            catch (System.Net.WebException e)
            {
                Diagnostics.RollingLog.Log("Exception authenticating to " + url + " as " + Username);
                Diagnostics.RollingLog.Log(e.ToString());
                return false;
            }
            catch (System.Exception e)
            {
                Diagnostics.RollingLog.Log("Unexpected exception authenticating to " + url + " as " + Username);
                Diagnostics.RollingLog.Log(e.ToString());
                return false;
            }
        }
        #endregion

        #region Helpers
        private bool DoesUsernameIncludeDomain()
        {
            return Username.IndexOf('\\') > 0;
        }
        protected void UpdateUI()
        {
            // OK needs at least one test chosen. In UNC-only mode, unchecking a checked HTTP box
            // fires its CheckedChanged, which re-enters this method and recomputes OK with HTTP
            // off.
            buttonOK.Enabled = checkBoxTestUnc.Checked || checkBoxTestHttp.Checked;
            if (TestModeUNCOnly)
            {
                textBoxUri.Visible = false;
                checkBoxTestHttp.Checked = false;
                checkBoxTestHttp.Visible = false;
                labelURIHelp.Visible = false;
                labelPath.Visible = false;
                return;
            }
            textBoxUri.Visible = true;
            // The path box stays visible but is editable only while HTTP is chosen.
            textBoxUri.Enabled = checkBoxTestHttp.Checked;
            labelURIHelp.Visible = true;
            labelPath.Visible = true;
        }
        #endregion


        #region CyviVia.ManagementSuite.SoftwareDistribution.Business.IAuthProvider       
        /// <summary>
        /// Hands back the form's credentials for any URL and always reports success, so the HTTP
        /// test never prompts the user.
        /// </summary>
        public bool GetHttpAuthCredentils(string url, out string username, out string password)
        {
            username = Username; 
            password = Password;
            return true;
        }
        #endregion

        #region Event Handlers
        private void checkBoxTestUnc_CheckedChanged(object sender, System.EventArgs e)
        {
            UpdateUI();
        }

        private void checkBoxTestHttp_CheckedChanged(object sender, System.EventArgs e)
        {
            UpdateUI();
        }

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            Cursor _saveCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                bool success = true;
                string message = "";
                string message2 = "";

                // UNC runs first. A passing UNC test with a username lacking a domain prefix
                // queues a warning that is appended after all results.
                if (checkBoxTestUnc.Checked)
                {
                    if (ValidateUNC())
                    {
                        message += FileReplBiz.Strings.MessageAuthenticationUNCSuccessful;
                        if (!DoesUsernameIncludeDomain())
                        {
                            message2 = FileReplBiz.Strings.MessageAuthenticationDomainNameWarning;
                        }
                    }
                    else
                    {
                        success = false;
                        message += string.Format(FileReplBiz.Strings.MessageAuthenticationUNCFailed, @"\\" + Server);
                    }
                }
                if (checkBoxTestHttp.Checked)
                {
                    // A newline separates the UNC and HTTP results only when a UNC result was
                    // written.
                    if (message.Length > 0)
                    {
                        message += Environment.NewLine;
                    }
                    bool bAnonResult = false;
                    if (ValidateHttp(ref bAnonResult))
                    {
                        message += FileReplBiz.Strings.MessageAuthenticationHTTPSuccessful;
                    }
                    else
                    {
                        success = false;
                        // The anonymous case gets its own message because the server answered
                        // without asking for credentials, so the entered ones went untested.
                        if (bAnonResult)
                        {
                            message += string.Format(FileReplBiz.Strings.MessageAuthenticationAnonHTTPerror, TestUrl);
                        }
                        else
                        {
                            message += string.Format(FileReplBiz.Strings.MessageAuthenticationHTTPFailed, TestUrl);
                        }
                    }
                }
                if (message2.Length > 0)
                {
                    message += Environment.NewLine;
                    message += message2;
                }

                // Error takes priority: any failure shows Error, all passed with a missing domain
                // shows Warning, and otherwise no icon is shown.
                MessageBoxIcon mbi = MessageBoxIcon.None;
                if (!success)
                {
                    mbi = MessageBoxIcon.Error;
                }
                else if (message2.Length > 0)
                {
                    mbi = MessageBoxIcon.Warning;
                }
                MessageBox.Show(this, message, FileReplBiz.Strings.MessageAuthenticationCaption, MessageBoxButtons.OK, mbi);
                // On failure the form stays open so the user can change the choices and retry.
                if (success)
                {
                    DialogResult = DialogResult.OK;
                    this.Close();
                }
            }
            finally
            {
                // The cursor is restored in finally, so an exception from a test still brings it
                // back.
                Cursor.Current = _saveCursor;
            }
        }

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            // The designer also gives this button DialogResult Cancel. Setting it here keeps that
            // result when Close is called directly.
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			Help.HelpApi.Help.ShowHelp(Help.HelpIDs.TestPreferredServerForm);
		}
		#endregion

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreferredServerTestCredentials));
			this.labelURIHelp = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.textBoxUri = new System.Windows.Forms.TextBox();
			this.labelPath = new System.Windows.Forms.Label();
			this.checkBoxTestHttp = new System.Windows.Forms.CheckBox();
			this.checkBoxTestUnc = new System.Windows.Forms.CheckBox();
			this.labelPrompt = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelURIHelp
			// 
			resources.ApplyResources(this.labelURIHelp, "labelURIHelp");
			this.labelURIHelp.Name = "labelURIHelp";
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonHelp
			// 
			resources.ApplyResources(this.buttonHelp, "buttonHelp");
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// textBoxUri
			// 
			resources.ApplyResources(this.textBoxUri, "textBoxUri");
			this.textBoxUri.Name = "textBoxUri";
			// 
			// labelPath
			// 
			resources.ApplyResources(this.labelPath, "labelPath");
			this.labelPath.Name = "labelPath";
			// 
			// checkBoxTestHttp
			// 
			resources.ApplyResources(this.checkBoxTestHttp, "checkBoxTestHttp");
			this.checkBoxTestHttp.Name = "checkBoxTestHttp";
			this.checkBoxTestHttp.CheckedChanged += new System.EventHandler(this.checkBoxTestHttp_CheckedChanged);
			// 
			// checkBoxTestUnc
			// 
			resources.ApplyResources(this.checkBoxTestUnc, "checkBoxTestUnc");
			this.checkBoxTestUnc.Name = "checkBoxTestUnc";
			this.checkBoxTestUnc.CheckedChanged += new System.EventHandler(this.checkBoxTestUnc_CheckedChanged);
			// 
			// labelPrompt
			// 
			resources.ApplyResources(this.labelPrompt, "labelPrompt");
			this.labelPrompt.Name = "labelPrompt";
			// 
			// PreferredServerTestCredentials
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.labelURIHelp);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.textBoxUri);
			this.Controls.Add(this.labelPath);
			this.Controls.Add(this.checkBoxTestHttp);
			this.Controls.Add(this.checkBoxTestUnc);
			this.Controls.Add(this.labelPrompt);
			this.Name = "PreferredServerTestCredentials";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
