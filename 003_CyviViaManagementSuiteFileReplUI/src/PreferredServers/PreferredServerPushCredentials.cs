/*
 * Lets an administrator enter and check the username and password a preferred server uses for
 * pushing. On Load, the panel copies the current preferred server's write username and password
 * into its boxes once. A single ErrorProvider flags a password/confirmation mismatch on the
 * password box, and OnOk returns false while that flag is set. The test button needs matching
 * passwords and at least one included source path on the source-paths panel, then opens
 * PreferredServerPathsTest with the entered credentials.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CyviVia.ManagementSuite.FileReplBiz;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Help;


namespace CyviVia.ManagementSuite.FileReplUI.PreferredServers
{
    public class PreferredServerPushCredentials : PreferredServerCustomPanelObject
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button testCredentialsButton;
        private System.Windows.Forms.TextBox confirmPasswordTextBox;
        private System.Windows.Forms.TextBox passwordTextBox;
        private System.Windows.Forms.TextBox userNameTextBox;
        private System.Windows.Forms.Label passwordLabel;
        private System.Windows.Forms.Label confirmPasswordLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        /// <summary>
        /// Every error in this panel is set on passwordTextBox, the mismatch included; nothing here
        /// sets one on the username box.
        /// </summary>
        private System.Windows.Forms.ErrorProvider PSConfigErrorProvider;
        private System.Windows.Forms.Label label9;
        /// <summary>
        /// Set after the first Load copies in the stored credentials, so later Load events leave
        /// the user's edits in place.
        /// </summary>
        public bool LoadedUsernameAndPassword = false;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if ((components != null))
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreferredServerPushCredentials));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.testCredentialsButton = new System.Windows.Forms.Button();
            this.confirmPasswordTextBox = new System.Windows.Forms.TextBox();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.userNameTextBox = new System.Windows.Forms.TextBox();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.confirmPasswordLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.PSConfigErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PSConfigErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.testCredentialsButton);
            this.groupBox1.Controls.Add(this.confirmPasswordTextBox);
            this.groupBox1.Controls.Add(this.passwordTextBox);
            this.groupBox1.Controls.Add(this.userNameTextBox);
            this.groupBox1.Controls.Add(this.passwordLabel);
            this.groupBox1.Controls.Add(this.confirmPasswordLabel);
            this.groupBox1.Controls.Add(this.label2);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // testCredentialsButton
            // 
            resources.ApplyResources(this.testCredentialsButton, "testCredentialsButton");
            this.testCredentialsButton.Name = "testCredentialsButton";
            this.testCredentialsButton.Click += new System.EventHandler(this.testCredentialsButton_Click);
            // 
            // confirmPasswordTextBox
            // 
            resources.ApplyResources(this.confirmPasswordTextBox, "confirmPasswordTextBox");
            this.confirmPasswordTextBox.Name = "confirmPasswordTextBox";
            this.confirmPasswordTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.confirmPasswordTextBox_Validating);
            // 
            // passwordTextBox
            // 
            resources.ApplyResources(this.passwordTextBox, "passwordTextBox");
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.passwordTextBox_Validating);
            // 
            // userNameTextBox
            // 
            resources.ApplyResources(this.userNameTextBox, "userNameTextBox");
            this.userNameTextBox.Name = "userNameTextBox";
            // 
            // passwordLabel
            // 
            resources.ApplyResources(this.passwordLabel, "passwordLabel");
            this.passwordLabel.Name = "passwordLabel";
            // 
            // confirmPasswordLabel
            // 
            resources.ApplyResources(this.confirmPasswordLabel, "confirmPasswordLabel");
            this.confirmPasswordLabel.Name = "confirmPasswordLabel";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // PSConfigErrorProvider
            // 
            this.PSConfigErrorProvider.ContainerControl = this;
            // 
            // PreferredServerPushCredentials
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label3);
            this.Name = "PreferredServerPushCredentials";
            this.Load += new System.EventHandler(this.PreferredServerPushCredentials_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PSConfigErrorProvider)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region Public Properties
        protected PreferredServerPanelManager Manager
        {
            get
            {
                // Null when the panel manager is of another type, because the cast uses as.
                return this.PanelManager as PreferredServerPanelManager;
            }
        }

        protected string ServerName
        {
            get
            {
                // Falls back to an empty string when there is no preferred-server manager.
                return Manager != null ? Manager.PSCredentials.ServerName : string.Empty;
            }
        }

        public string Username
        {
            get { return userNameTextBox.Text; }
            set { userNameTextBox.Text = value; }
        }

        public string Password
        {
            get { return passwordTextBox.Text; }
            // Writes both boxes, so a loaded or assigned password starts out confirmed and shows
            // no mismatch.
            set
            {
                passwordTextBox.Text = value;
                confirmPasswordTextBox.Text = value;
            }
        }

        public string ConfirmPassword
        {
            get { return confirmPasswordTextBox.Text; }
            set { confirmPasswordTextBox.Text = value; }
        }
        #endregion

        #region Inherited Methods
        //C'Tor
        public PreferredServerPushCredentials()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Load/Read Data
        /// </summary>
        /// <returns></returns>
        public override bool OnLoad()
        {
            // Nothing is read here; the credentials are copied in the Load event handler instead.
            return true;
        }

        /// <summary>
        /// Verify Data
        /// </summary>
        /// <returns></returns>
        bool ValidateData()
        {
            // Both handlers ignore their arguments, so they can be called directly with null. The
            // confirm handler sets or clears the mismatch; the password handler can only clear it.
            passwordTextBox_Validating(null, null);
            confirmPasswordTextBox_Validating(null, null);
            // An empty error string means no error; the username check passes unless some error is
            // set on that box.
            return PSConfigErrorProvider.GetError(passwordTextBox).Length == 0 && PSConfigErrorProvider.GetError(userNameTextBox).Length == 0;
        }

        /// <summary>
        /// Save Data
        /// </summary>
        /// <returns></returns>
        public override bool OnOk()
        {
            // Returns false on a password mismatch and true otherwise.
            if (ValidateData() == false)
                return false;
            return true;
        }

        public override string TreeNodeName
        {
            get { return Strings.PreferredServer_PushCredentialsNodeName; }
        }

        public override HelpIDs HelpID
        {
            get
            {
                return HelpIDs.PreferredServerPushCredentials;
            }
        }

        #endregion

        private void testCredentialsButton_Click(object sender, EventArgs e)
        {
            // Recomputes the mismatch flag from the current text before reading it.
            confirmPasswordTextBox_Validating(null, null);
            if (PSConfigErrorProvider.GetError(passwordTextBox).Length != 0)
            {
                MessageBox.Show(Strings.MessageText_PasswordsDontMatch, Strings.ToolTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Testing needs at least one included source path from the source-paths panel.
            if (Manager.PSSourcePathsPanel.IncludedSourcePaths.Items.Count == 0)
            {
                // Let user know they must chose AT LEAST 1 source path to test the credentials.                
                MessageBox.Show(Strings.Message_NoSourcesSelected, Strings.Title,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Only the credentials are passed on; the share path is empty, so the resulting
            // UNCShare is empty too.
            UNCShareInfo info = new UNCShareInfo(string.Empty, Username, Password);

            using (PreferredServerPathsTest tester = new PreferredServerPathsTest(Manager, info))
            {
                // Modal, so this returns only after the test dialog closes.
                tester.ShowDialog();
            }
        }

        private void PreferredServerPushCredentials_Load(object sender, EventArgs e)
        {
            Cursor c = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            if (LoadedUsernameAndPassword == false)
            {
                // The direct cast throws InvalidCastException if the panel manager is of another
                // type; the Password setter also fills the confirmation box.
                Username = ((PreferredServerPanelManager)PanelManager).CurrentPreferredServer.WriteUsername;
                Password = ((PreferredServerPanelManager)PanelManager).CurrentPreferredServer.WritePassword;
                LoadedUsernameAndPassword = true; 
            }
            
            Cursor.Current = c;
        }

        private void confirmPasswordTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // String.Equals is ordinal and case-sensitive, so "Abc" and "abc" count as a mismatch.
            if (passwordTextBox.Text.Equals(confirmPasswordTextBox.Text) == false)
                PSConfigErrorProvider.SetError(passwordTextBox, Strings.PSErrorPasswordMismatch);
            else
                PSConfigErrorProvider.SetError(passwordTextBox, "");
        }

        private void passwordTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only clears the error and never sets it, so a mismatch is flagged when the
            // confirmation box is validated or when OK or the test button runs.
            if (passwordTextBox.Text.Equals(confirmPasswordTextBox.Text))
                PSConfigErrorProvider.SetError(passwordTextBox, "");
        }
    }
}
