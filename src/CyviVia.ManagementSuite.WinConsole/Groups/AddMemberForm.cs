using System.Windows.Forms;

namespace CyviVia.ManagementSuite.WinConsole.Groups
{
    /// <summary>
    /// Picks records to add to a custom group: the list of the root node's items (its subgroups and
    /// members); OK returns the selected ones.
    /// </summary>
    public class AddMemberForm : Form
    {
        private readonly WinConsoleListView _listView = new WinConsoleListView();
        private readonly TreeListNode _root;

        public AddMemberForm(TreeListNode root)
        {
            _root = root;
            Width = 500;
            Height = 400;
            StartPosition = FormStartPosition.CenterParent;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            _listView.Dock = DockStyle.Fill;
            Controls.Add(_listView);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            _root.ListView = _listView;
            _root.ShowList();
        }

        public ImageList ImageList
        {
            get { return _listView.SmallImageList; }
            set { _listView.SmallImageList = value; }
        }

        /// <summary>The chosen items that are records, not groups.</summary>
        public TreeListNodeCollection SelectedMembers
        {
            get
            {
                TreeListNodeCollection members = new TreeListNodeCollection();
                foreach (TreeListNode node in _listView.SelectedNodes)
                {
                    if (!(node is CustomGroup))
                        members.Add(node);
                }
                return members;
            }
        }
    }
}
