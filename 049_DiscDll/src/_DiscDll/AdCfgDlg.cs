/*
 * The directory (LDAP) entries a discovery configuration scans: each names a directory path
 * (LDAP://server/container), with the account to bind with (none: the current one). Add binds to
 * the path through AdTree and asks before adding one that does not answer; OK writes the list
 * back into the settings it was given, Cancel leaves them as they were.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using INIReaderAPI;

namespace _DiscDll
{
    public class AdCfgDlg : Form
    {
        public const int MAX_ENTRY = 16;

        private readonly SCANSettings _settings;
        private readonly List<LDAPSettings> _entries = new List<LDAPSettings>();
        private readonly TextBox textPath = new TextBox();
        private readonly TextBox textUser = new TextBox();
        private readonly TextBox textPassword = new TextBox();
        private readonly ListView listView = new ListView();
        private readonly Button buttonAdd = new Button();
        private readonly Button buttonRemove = new Button();
        private readonly Button buttonOK = new Button();
        private readonly Button buttonCancel = new Button();

        public AdCfgDlg(SCANSettings settings)
        {
            _settings = settings;
            Name = "AdCfgDlg";
            Text = "LDAP directories";
            ClientSize = new Size(460, 300);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            Field("Directory path:", textPath, "textPath", 10);
            Field("User name:", textUser, "textUser", 40);
            Field("Password:", textPassword, "textPassword", 70);
            textPassword.UseSystemPasswordChar = true;
            Place(buttonAdd, "buttonAdd", "Add", 370, 68);
            listView.Name = "listView";
            listView.Bounds = new Rectangle(10, 105, 350, 185);
            listView.View = View.Details;
            listView.FullRowSelect = true;
            listView.Columns.Add("Directory", 250);
            listView.Columns.Add("User", 95);
            Controls.Add(listView);
            Place(buttonRemove, "buttonRemove", "Remove", 370, 105);
            Place(buttonOK, "buttonOK", "OK", 370, 235);
            Place(buttonCancel, "buttonCancel", "Cancel", 370, 265);
            buttonOK.DialogResult = DialogResult.OK;
            buttonCancel.DialogResult = DialogResult.Cancel;
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            buttonAdd.Click += delegate { Add(); };
            buttonRemove.Click += delegate { Remove(); };
            buttonOK.Click += delegate { _settings.ldapsettingList = new List<LDAPSettings>(_entries); };
            foreach (LDAPSettings entry in settings.ldapsettingList)
            {
                _entries.Add(entry);
                Show(entry);
            }
        }

        /// <summary>Without the edit right the dialog opens read-only: OK, Add and Remove are off.</summary>
        public bool CanEdit
        {
            set { buttonOK.Enabled = buttonAdd.Enabled = buttonRemove.Enabled = value; }
        }

        private void Add()
        {
            string path = textPath.Text.Trim();
            if (path.Length == 0)
                return;
            if (_entries.Count >= MAX_ENTRY)
            {
                MessageBox.Show(this, Resources.GetString("AD_FULL"), Resources.GetString("MSGBOXTITLE"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            LDAPSettings entry = new LDAPSettings();
            entry.orgainzeunit = Searcher.BuildServerPath(AdSearcher.schemeName, path);
            entry.servername = ServerOf(entry.orgainzeunit);
            entry.username = textUser.Text.Trim();
            entry.password = textPassword.Text;
            foreach (LDAPSettings existing in _entries)
            {
                if (existing.IsEqualEx(entry))
                    return;
            }
            Cursor.Current = Cursors.WaitCursor;
            AdTree tree = new AdTree();
            bool answered = tree.Search(entry.orgainzeunit, entry.username, entry.password, new TreeNode());
            Cursor.Current = Cursors.Default;
            if (!answered)
            {
                string message = Resources.GetString("AD_ERROR") + "\r\n" + tree.strError.TrimEnd('.', '\r', '\n') + "\r\n\r\n" + Resources.GetString("AD_ADDANYWAY");
                if (MessageBox.Show(this, message, Resources.GetString("MSGBOXTITLE"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                    return;
            }
            _entries.Add(entry);
            Show(entry);
        }

        private void Remove()
        {
            for (int i = listView.Items.Count - 1; i >= 0; i--)
            {
                if (listView.Items[i].Selected)
                {
                    listView.Items.RemoveAt(i);
                    _entries.RemoveAt(i);
                }
            }
        }

        private void Show(LDAPSettings entry)
        {
            ListViewItem item = new ListViewItem(entry.orgainzeunit);
            item.SubItems.Add(entry.username);
            listView.Items.Add(item);
        }

        /// <summary>"LDAP://host:port/dc=x" gives "host:port".</summary>
        private static string ServerOf(string path)
        {
            string rest = path.Substring(path.IndexOf("://", StringComparison.Ordinal) + 3);
            int slash = rest.IndexOf('/');
            return slash < 0 ? rest : rest.Substring(0, slash);
        }

        private void Field(string label, TextBox box, string name, int top)
        {
            Label caption = new Label();
            caption.Text = label;
            caption.Bounds = new Rectangle(10, top + 3, 120, 20);
            caption.AutoEllipsis = true;
            Controls.Add(caption);
            box.Name = name;
            box.Bounds = new Rectangle(135, top, 225, 22);
            Controls.Add(box);
        }

        private void Place(Button button, string name, string text, int left, int top)
        {
            button.Name = name;
            button.Text = text;
            button.Bounds = new Rectangle(left, top, 80, 25);
            Controls.Add(button);
        }
    }
}
