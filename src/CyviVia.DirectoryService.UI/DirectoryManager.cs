using System;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Database;
using Business = CyviVia.DirectoryService.Business;

namespace CyviVia.DirectoryService.UI
{
    /// <summary>
    /// Lists the core's directory servers and adds or removes one: a server is its LDAP URL with
    /// the account that reads it; the password is stored encrypted by the business layer.
    /// </summary>
    public class DirectoryManager : Form
    {
        private readonly ListView _servers = new ListView();
        private readonly TextBox _url = new TextBox();
        private readonly TextBox _user = new TextBox();
        private readonly TextBox _password = new TextBox();
        private readonly Business.DirectoryManager _manager = new Business.DirectoryManager();

        public DirectoryManager()
        {
            Text = "Directory servers";
            Width = 520;
            Height = 380;
            _servers.Dock = DockStyle.Fill;
            _servers.View = View.Details;
            _servers.FullRowSelect = true;
            _servers.Columns.Add("Server", 300);
            _servers.Columns.Add("User", 180);
            _password.UseSystemPasswordChar = true;
            FlowLayoutPanel edit = new FlowLayoutPanel();
            edit.Dock = DockStyle.Bottom;
            edit.Height = 64;
            edit.Controls.AddRange(new Control[] { new Label { Text = "LDAP URL", AutoSize = true }, _url, new Label { Text = "User", AutoSize = true }, _user, new Label { Text = "Password", AutoSize = true }, _password });
            Button add = new Button { Text = "Add" };
            add.Click += delegate { AddServer(_url.Text, _user.Text, _password.Text); };
            Button remove = new Button { Text = "Remove" };
            remove.Click += delegate
            {
                if (_servers.SelectedItems.Count > 0)
                    RemoveServer((int)_servers.SelectedItems[0].Tag);
            };
            Button close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            edit.Controls.AddRange(new Control[] { add, remove, close });
            CancelButton = close;
            Controls.Add(_servers);
            Controls.Add(edit);
            Load += delegate { LoadServers(); };
        }

        public ListView Servers
        {
            get { return _servers; }
        }

        private static string ConnectionString
        {
            get { return CyviViaDatabase.Get().ConnectionString; }
        }

        public void LoadServers()
        {
            _servers.Items.Clear();
            foreach (Business.DirectoryManager.LDAPServerInfo server in _manager.LoadLDAPServers())
            {
                ListViewItem item = _servers.Items.Add(server.LDAPServer);
                item.SubItems.Add(server.userName);
                item.Tag = server.id;
            }
        }

        public void AddServer(string url, string userName, string password)
        {
            if (url.Trim().Length == 0)
                return;
            Run(delegate { _manager.AddLDAPServer(ConnectionString, url.Trim(), userName, password); });
            LoadServers();
        }

        public void RemoveServer(int directoryId)
        {
            Run(delegate { _manager.DeleteLDAPServer(ConnectionString, directoryId); });
            LoadServers();
        }

        /// <summary>Runs a change; the business layer's refusal (a server already listed, ...) is shown to the user.</summary>
        private void Run(MethodInvoker change)
        {
            try
            {
                change();
            }
            catch (Business.FriendlyException ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
