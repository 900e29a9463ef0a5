/*
 * A settings page that loads the stored Exchange credentials into a user name box and a password
 * box, reports edits through a dirty flag, and stores the typed values on save. The host calls
 * Initialize to get the tree node, then SetupData before the page is used, then OnSave or
 * OnCancel. The test button checks the typed credentials without storing them.
 */
using System;
using System.Windows.Forms;
using Mobile.WinUI.Framework;
using Mobile.Public;
using static Mobile.WinUI.Settings.Configure_Dialog;
using CyviVia.ManagementSuite.Database;
using Mobile.Business;

namespace Mobile.WinUI.Settings
{
    public partial class ConfigureExchange2007 : UserControl, IMobileConfigurationPage
    {
        private IMobileServices _services;
        private TreeNode _node;
        private bool _dirty;
        private bool _initialized;
        private DirtyHandler _dirtyHandler;
        Credentials _creds;

        public TreeNode Node
        {
            get
            {
                return _node;
            }
        }

        public string DisplayName
        {
            get
            {
                return _services.GetLocalizedString("TreeNode_Exchange2007Server");
            }
        }

        /// <summary>
        /// Setting the flag, even to its current value, calls the handler given to SetupData with
        /// this control's ToString text and the new state.
        /// </summary>
        public bool Dirty
        {
            get
            {
                return _dirty;
            }
            set
            {
                _dirty = value;
                if (_dirtyHandler != null)
                    _dirtyHandler(new object(), new DirtyComponentEventArgs() { Component = this.ToString(), CurrentState = value });
            }
        }

        public bool DataSetup
        {
            get { return _initialized; }
        }

        public ConfigureExchange2007()
        {
            InitializeComponent();
        }

        private void _testCredentialsButton_Click(object sender, EventArgs e)
        {

        }
        #region IMobileConfigurationPage Members

        public void Initialize(IMobileServices mobileServices)
        {
            _services = mobileServices;
            _node = new TreeNode(this.DisplayName);
            _node.Tag = this;
        }
        public void SetupData(DirtyHandler dirtyHandler)
        {
            Cursor.Current = Cursors.WaitCursor;
            _creds = _services.GetMobileWSInstance().GetExchange2007Credentials();
            // A non-empty domain is joined with a backslash, so domain D and user U show as D\U.
            // OnSave later stores the box text in that joined form.
            if (!String.IsNullOrEmpty(_creds.Domain))
                _userNameTextBox.Text = _creds.Domain + "\\" + _creds.UserName;
            else
                _userNameTextBox.Text = _creds.UserName;
            _passwordTextBox.Text = _creds.Password;
            // Filling the boxes above fires TextChanged, which sets _dirty to true, so it is reset
            // here. The handler is stored only afterwards, so on a first call the loaded values
            // send no dirty notice.
            _dirty = false;
            _dirtyHandler = dirtyHandler;
            _initialized = true;
            Cursor.Current = Cursors.Default;
        }


        public void OnSave()
        {
            if (this.Dirty)
            {
                // The user name is trimmed as in OnTest; the password is passed exactly as typed.
                _services.GetMobileWSInstance().StoreExchange2007Credentials(_userNameTextBox.Text.Trim(), _passwordTextBox.Text);
            }
            // This runs even when nothing was saved, so the handler always hears a false state
            // after a save.
            Dirty = false;
        }

        public void OnCancel()
        {

        }

        public IMobileConfigurationPage[] GetChildPages()
        {
            return null;
        }

        public int GetChildPagesCount()
        {
            return 0;
        }

        #endregion

        private void _testCredentialButton_Click(object sender, EventArgs e)
        {
            // The button stays disabled while the blocking validation runs, so a second click
            // cannot start another test.
            _testCredentialButton.Enabled = false;
            string caption = _services.GetLocalizedString("Message_TestCredentialsTitle");
            if (OnTest())
            {
                string msg = _services.GetLocalizedString("Message_TestCredentialsOK");
                MessageBox.Show(msg, caption);

            }
            else
            {
                string msg = _services.GetLocalizedString("Message_TestCredentialsFailed");
                MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            _testCredentialButton.Enabled = true;
        }

        public  bool OnTest()
        {
            // Only the user name is trimmed; the password goes as typed.
            return Mobile.Business.Exchange2007Credentials.ValidateExchangeCredentials(_userNameTextBox.Text.Trim(), _passwordTextBox.Text);
        }

        private void _userNameTextBox_TextChanged(object sender, EventArgs e)
        {
            this.Dirty = true;
        }

        private void _passwordTextBox_TextChanged(object sender, EventArgs e)
        {
            this.Dirty = true;
        }
    }
}
