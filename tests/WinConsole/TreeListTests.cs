using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Users;
using Xunit;

namespace Tests.WinConsoleHost
{
    /// <summary>A node with a name, a size, child nodes and one command of its own.</summary>
    public class SampleNode : TreeListNode
    {
        public readonly List<TreeListNodeCollection> Ran = new List<TreeListNodeCollection>();
        private readonly string[] _children;
        public bool Allowed = true;
        public bool ListCommandsAllowed = true;

        public SampleNode(string text, params string[] children) : base(text)
        {
            _children = children;
        }

        public int Size { get { return Text.Length; } }

        protected override void OnShowTreeNodes()
        {
            foreach (string child in _children)
                Nodes.Add(new SampleNode(child));
        }

        protected override void OnInitializeColumns(WinConsoleListView listView)
        {
            listView.Columns.Add("Text", "Name", 100);
            listView.Columns.Add(new[] { "Missing", "Size" }, "Size", 50);
        }

        protected override void OnShowContextMenu(WinConsoleContextMenu menu)
        {
            menu.Add("@Run", delegate(object s, EventArgs e) { Ran.Add(((WinconsoleEventArgs)e).Nodes); }, false, Allowed);
        }

        protected override bool OnBeforeListViewContextMenuClick(WinConsoleMenuItem menuItem, TreeListNodeCollection nodes)
        {
            return ListCommandsAllowed;
        }
    }

    /// <summary>Needs an X display.</summary>
    [Collection("SuiteDatabase")]
    public class TreeListTests
    {
        [Fact]
        public void SelectingANodeListsItsChildrenInTheColumnsItNames()
        {
            using (TreeListControl control = new TreeListControl())
            {
                SampleNode root = new SampleNode("Root", "alpha", "be");
                control.SetRootTreeNodes(root);

                Assert.Same(root, control.TreeView.SelectedNode);
                Assert.Equal(2, control.ListView.Items.Count);
                ListViewItem item = control.ListView.Items[0];
                Assert.Equal(new[] { "alpha", "5" }, new[] { item.Text, item.SubItems[1].Text });
                Assert.Same(root, control.ListView.SelectedTreeNode);
                Assert.Equal(@"Root\alpha", ((SampleNode)root.Nodes[0]).FullyQualifiedPath);
                Assert.Same(root.Nodes[1], root.FindFullyQualifiedChild(@"Root\be", true));
            }
        }

        [Fact]
        public void AnOwnerDrawnListDrawsItsRowsOnTheScreen()
        {
            using (Form form = new Form { Size = new System.Drawing.Size(500, 300) })
            {
                TreeListControl control = new TreeListControl { Dock = DockStyle.Fill };
                form.Controls.Add(control);
                control.ListView.OwnerDraw = true; // as the content replication tool sets it
                control.SetRootTreeNodes(new SampleNode("Root", "alpha", "be"));
                form.Show();
                Application.DoEvents();
                control.ListView.Refresh();
                System.Drawing.Rectangle row = control.ListView.Items[0].Bounds;
                using (System.Drawing.Bitmap shot = new System.Drawing.Bitmap(row.Width, row.Height))
                {
                    using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(shot))
                        g.CopyFromScreen(control.ListView.PointToScreen(row.Location), System.Drawing.Point.Empty, row.Size);
                    int back = control.ListView.BackColor.ToArgb();
                    // The row is painted (its background) and holds its text (other colours).
                    int[] pixels = Enumerable.Range(0, row.Width * row.Height).Select(i => shot.GetPixel(i % row.Width, i / row.Width).ToArgb()).ToArray();
                    Assert.Contains(back, pixels);
                    Assert.Contains(pixels, p => p != back);
                }
            }
        }

        [Fact]
        public void ACommandRunsForTheSelectionOnlyWhenEnabledAndAllowedByTheListsNode()
        {
            using (TreeListControl control = new TreeListControl())
            {
                SampleNode root = new SampleNode("Root", "alpha", "be");
                control.SetRootTreeNodes(root);
                Assert.True(control.ExecuteWinContextMenuItem("@Run"));
                Assert.Same(root, root.Ran[0][0]);

                root.Allowed = false;
                Assert.False(control.IsMenuItemEnabled(control.PopupContextMenu(), "@Run"));
                Assert.False(control.ExecuteWinContextMenuItem(new[] { "@Run", "MenuItem.Delete" }));

                control.CreateControl();
                control.ListView.Items[0].Selected = true;
                SampleNode alpha = (SampleNode)root.Nodes[0];
                Assert.True(control.ListView.ExecuteCommand("@Run"));
                Assert.Same(alpha, alpha.Ran[0][0]);
                root.ListCommandsAllowed = false;
                control.ListView.ExecuteCommand("@Run");
                Assert.Single(alpha.Ran);
            }
        }

        [Fact]
        public void ASearchKeepsOutTheObjectsNotMatchingInTheSearchedColumn()
        {
            using (WinConsoleListView list = new WinConsoleListView())
            {
                list.Columns.Add("Name", "Name", 100);
                list.Columns.Add("Os", "OS", 100);
                list.DoSearch = true;
                list.SearchColumn = 1;
                list.SearchCriteria = "lin";
                list.AddItem(new Hashtable { { "Name", "linbox" }, { "Os", "Windows" } });
                list.AddItem(new Hashtable { { "Name", "pc2" }, { "Os", "Linux" } });
                Assert.Equal("pc2", Assert.Single(list.Items.Cast<ListViewItem>()).Text);

                list.SearchColumn = -1;
                list.AddItem(new Hashtable { { "Name", "linbox" }, { "Os", "Windows" } });
                Assert.Equal(2, list.Items.Count);

                list.SearchCriteria = "";
                list.ShowAllOnEmptySearch = false;
                list.AddItem(new Hashtable { { "Name", "pc3" } });
                Assert.Equal(2, list.Items.Count);
            }
        }

        [Fact]
        public void ARefreshedTreeGetsBackItsExpandedNodesAndSelection()
        {
            using (TreeView tree = new TreeView())
            {
                tree.CreateControl();
                SampleNode root = new SampleNode("Root", "alpha", "be");
                tree.Nodes.Add(root);
                root.Refresh();
                root.Expand();
                tree.SelectedNode = root.Nodes[1];

                TreeRefresh refresh = new TreeRefresh(tree, root);
                refresh.BeginRefresh();
                root.Collapse();
                root.Refresh();
                refresh.EndRefresh();

                Assert.True(root.IsExpanded);
                Assert.Equal(@"Root\be", tree.SelectedNode.FullPath);
            }
        }

        [Fact]
        public void AUserWithoutTheDefaultScopeSeesDevicesThroughItsScopesQueries()
        {
            UserScopes limited = new UserScopes(new List<CyviVia.ManagementSuite.UserManagement.Common.Containers.Scope>
            {
                new CyviVia.ManagementSuite.UserManagement.Common.Containers.Scope { Idn = 5, Bnf = "\"Computer\".\"Type\" = \"Server\"" },
                new CyviVia.ManagementSuite.UserManagement.Common.Containers.Scope { Idn = 6, Bnf = "" },
            });
            Assert.False(limited.HasAll);
            Assert.Equal("(Computer.ID in (1)) AND ((\"Computer\".\"Type\" = \"Server\"))", limited.Filter("Computer.ID in (1)"));
            Assert.True(new UserScopes(new List<CyviVia.ManagementSuite.UserManagement.Common.Containers.Scope> { new CyviVia.ManagementSuite.UserManagement.Common.Containers.Scope { Idn = 1 } }).HasAll);
        }
    }
}
