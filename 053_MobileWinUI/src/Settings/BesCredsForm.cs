/*
 * Edits one messaging server's address, sign-in method, user name and password, and hands them
 * back through ServerInfo after the dialog closes with OK. A stored password is never put in the
 * text box: a placeholder is shown and the stored SecureString is returned unless the user edits
 * the field. Save runs every check, marks each failing field through the ErrorProvider and closes
 * only when none fail.
 */
using System;
using System.Linq;
using System.Security;
using System.Windows.Forms;
using Mobile.Public;
using Mobile.WinUI.Framework;

namespace Mobile.WinUI.Settings
{
    public partial class BesCredsForm : Form
    {
        /// <summary>
        /// Shown when a password is already stored; while it is shown, Password returns _password
        /// rather than the box's text.
        /// </summary>
        private const string UnknownPassword = "*********************************";
        private bool _showingDummyPassword;
        private SecureString _password;
        private IMobileServices _services;
        private string[] _existingServerNames;

        public BesCredsForm(IMobileServices services, string[] existingServerNames)
            : this(services, BESServer.GetDefault(services), existingServerNames)
        {
        }

        /// <summary>
        /// The method combo is filled before InitAuthMethod, which selects the entry whose source
        /// equals the server's; that selection fires the label handlers.
        /// </summary>
        public BesCredsForm(IMobileServices services, BESServer server, string[] existingServerNames)
        {
            InitializeComponent();
            _services = services;
            _existingServerNames = existingServerNames;

            _authMethodComboBox.Items.Add(
                new AuthSource()
                {
                    _s = _services.GetLocalizedString("Value_BAS"),
                    _auth = BESServer.AuthorizationSource.BlackBerryAdministrationService
                });
            _authMethodComboBox.Items.Add(
                new AuthSource()
                {
                    _s = _services.GetLocalizedString("Value_AD"), 
                    _auth = BESServer.AuthorizationSource.ActiveDirectory
                });

            InitAuthMethod(server);
            _serverAddressTextBox.Text = server.ServerName;
            _userTextBox.Text = server.UserName;

            InitPasswordStuff(server.Password);
        }

        private void InitAuthMethod(BESServer server)
        {
            foreach (AuthSource s in _authMethodComboBox.Items)
            {
                if (s._auth == server.AuthSource)
                {
                    this._authMethodComboBox.SelectedItem = s;
                    break;
                }
            }
        }

        /// <summary>
        /// The TextChanged handler is detached while the box is filled, because writing the
        /// placeholder would otherwise clear _showingDummyPassword and Password would return the
        /// asterisks. A null password gives an empty box and an empty SecureString.
        /// </summary>
        private void InitPasswordStuff(SecureString password)
        {
            _passwordTextBox.TextChanged -= textBoxPassword_TextChanged;

            if (password == null)
            {
                _showingDummyPassword = false;
                _password = new SecureString();
                _passwordTextBox.Text = "";
            }
            else
            {
                _showingDummyPassword = true;
                _password = password;
                _passwordTextBox.Text = UnknownPassword;
            }

            _passwordTextBox.TextChanged += textBoxPassword_TextChanged;
        }

        /// <summary>
        /// Built from the current fields on every read, with the password resolved through
        /// Password.
        /// </summary>
        public BESServer ServerInfo
        {
            get
            {
                return new BESServer()
                {
                    ServerName = this.ServerName,
                    UserName = this.UserName,
                    Password = this.Password
                };
            }
        }

        private BESServer.AuthorizationSource AuthorizationSource
        {
            get
            {
                return ((AuthSource)_authMethodComboBox.SelectedItem)._auth;
            }
        }

        /// <summary>
        /// An untouched stored password returns the stored SecureString; after any keystroke, even
        /// retyping the same text, the box's text is converted with ToSecureString.
        /// </summary>
        private SecureString Password
        {
            get
            {
                if (_showingDummyPassword)
                {
                    return _password;
                }
                else
                {
                    return _passwordTextBox.Text.ToSecureString();
                }
            }
        }

        public string UserName
        {
            get
            {
                return _userTextBox.Text;
            }
        }

        public string ServerName
        {
            get
            {
                return _serverAddressTextBox.Text;
            }
        }

        /// <summary>
        /// Shows the user-name label for the administration-service method and the domain-and-user
        /// label for ActiveDirectory; both combo events call this.
        /// </summary>
        private void ShowProperLabel()
        {
            AuthSource selected = ((AuthSource)_authMethodComboBox.SelectedItem);
            if (selected._auth == BESServer.AuthorizationSource.ActiveDirectory)
            {

                _userNameLabel.Visible = false;
                _domainAndUserNameLabel.Visible = true;
                return;
            }

            if (selected._auth == BESServer.AuthorizationSource.BlackBerryAdministrationService)
            {
                _userNameLabel.Visible = true;
                _domainAndUserNameLabel.Visible = false;
            }

        }

        private void _authMethodComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            ShowProperLabel();
        }

        private void _authMethodComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowProperLabel();
        }

        /// <summary>
        /// Both checks always run, so every bad field is marked at once. The lambda clears a
        /// control's error when given an empty message ID; otherwise it shows the localized message
        /// and blocks saving. Setting DialogResult to OK closes the modal form.
        /// </summary>
        private void _saveButton_Click(object sender, EventArgs e)
        {
            bool shouldSave = true;

            Action<Control, string> setError = (control, messageId) =>
            {
                string message = "";
                if (!string.IsNullOrEmpty(messageId))
                {
                    shouldSave = false;
                    message = _services.GetLocalizedString(messageId);
                }

                this._ep.SetError(control, message);
            };

            ValidateServer(setError);
            ValidateUserName(setError);

            if (shouldSave)
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        private void ValidateUserName(Action<Control, string> setError)
        {
            setError(_userTextBox, "");

            if (_userTextBox.Text.Trim().Length == 0)
            {
                //no name
                setError(_userTextBox, "Message_UserNameEmpty");
                return;
            }

            AuthSource currentAuthentication = ((AuthSource)_authMethodComboBox.SelectedItem);
            if (currentAuthentication._auth == BESServer.AuthorizationSource.BlackBerryAdministrationService)
            {
                if (_userTextBox.Text.Contains('\\'))
                {
                    // no domain allowed if using blackberry auth
                    setError(_userTextBox, "Message_CantBeDomainName");
                }
                
            }
            else if (currentAuthentication._auth == BESServer.AuthorizationSource.ActiveDirectory)
            {
                if (!_userTextBox.Text.Contains('\\'))
                {
                    // need domain name with AD auth
                    setError(_userTextBox, "Message_RequiresDomainName");
                }
            }
        }

        /// <summary>
        /// A blank address, or one with a space or slash, is rejected. The duplicate check runs
        /// anyway and ignores case, so with an existing "Mail01" the entry "mail01" is refused, and
        /// its message replaces any earlier one.
        /// </summary>
        private void ValidateServer(Action<Control, string> setError)
        {
            setError(_serverAddressTextBox, "");
            if (_serverAddressTextBox.Text.Trim().Length <= 0)
            {
                //no name
                setError(_serverAddressTextBox, "Message_ServerNameEmpty");
            }
            else if (_serverAddressTextBox.Text.Contains(' ') ||
                _serverAddressTextBox.Text.Contains('/'))
            {
                setError(_serverAddressTextBox, "Message_InvalidServerName");
            }

            int existingServers = _existingServerNames
                .Count(serverName => 0 == string.Compare(serverName, _serverAddressTextBox.Text, true));

            if (existingServers != 0)
            {
                setError(_serverAddressTextBox, "Message_DuplicateServerName");
            }
        }

        /// <summary>
        /// Any edit, including clearing the box, drops the placeholder so the typed text becomes
        /// the password.
        /// </summary>
        private void textBoxPassword_TextChanged(object sender, EventArgs e)
        {
            _showingDummyPassword = false;
        }

        /// <summary>
        /// Combo entry: _s is the localized text shown through ToString, and _auth is the source it
        /// stands for.
        /// </summary>
        private class AuthSource
        {
            public string _s;
            public BESServer.AuthorizationSource _auth;

            public override string ToString()
            {
                return _s;
            }
        }
    }
}
