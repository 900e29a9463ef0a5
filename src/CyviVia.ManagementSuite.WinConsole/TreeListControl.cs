using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace CyviVia.ManagementSuite.WinConsole
{
    /// <summary>The tree of a tool; its SelectedNode is always a TreeListNode.</summary>
    public class WinConsoleTreeView : TreeView
    {
        public new TreeListNode SelectedNode
        {
            get { return base.SelectedNode as TreeListNode; }
            set { base.SelectedNode = value; }
        }
    }

    /// <summary>
    /// A tool's body: a tree of TreeListNodes beside the list of the selected node's items. It
    /// fills children on expansion, shows the list on selection, builds the context menu of the
    /// selection, runs its commands by name and enables the tool bar buttons the node supports.
    /// </summary>
    public class TreeListControl : UserControl
    {
        private readonly WinConsoleTreeView _treeView = new WinConsoleTreeView();
        private readonly WinConsoleListView _listView = new WinConsoleListView();
        private ImageList _viewImageList;
        private ToolBar _toolBar;
        private string[] _fixedToolBarButtons = new string[0];
        private readonly ArrayList _expandedPaths = new ArrayList();
        private TreeListNodeCollection _pressedListNodes = new TreeListNodeCollection();

        public TreeListControl()
        {
            SplitContainer split = new SplitContainer();
            split.Dock = DockStyle.Fill;
            // The tree keeps its width as the control grows (the split starts smaller than it).
            split.Width = 800;
            split.FixedPanel = FixedPanel.Panel1;
            split.SplitterDistance = 200;
            _treeView.Dock = DockStyle.Fill;
            _treeView.HideSelection = false;
            _treeView.LabelEdit = true;
            _listView.Dock = DockStyle.Fill;
            split.Panel1.Controls.Add(_treeView);
            split.Panel2.Controls.Add(_listView);
            Controls.Add(split);

            _treeView.BeforeExpand += delegate(object s, TreeViewCancelEventArgs e) { ShowChildren(e.Node); };
            _treeView.AfterSelect += delegate(object s, TreeViewEventArgs e)
            {
                TreeListNode node = e.Node as TreeListNode;
                if (node != null)
                    node.ShowList();
            };
            _treeView.AfterLabelEdit += delegate(object s, NodeLabelEditEventArgs e)
            {
                TreeListNode node = e.Node as TreeListNode;
                if (node == null || e.Label == null || !node.RenameTo(e.Label))
                    e.CancelEdit = true;
            };
            _treeView.MouseUp += HandleTreeMouseUp;
            _listView.SelectedIndexChanged += delegate { UpdateToolBar(FirstSelected); };
            // Mono's list keeps only the pressed item selected (Ctrl unselects it) before a drag starts.
            _listView.MouseDown += delegate { _pressedListNodes = _listView.SelectedNodes; };

            _treeView.AllowDrop = true;
            _treeView.ItemDrag += HandleItemDrag;
            _listView.ItemDrag += HandleItemDrag;
            _treeView.DragOver += delegate(object s, DragEventArgs e)
            {
                TreeListNode target = DropTarget(e);
                TreeListNodeCollection nodes = e.Data.GetData(typeof(TreeListNodeCollection)) as TreeListNodeCollection;
                e.Effect = target != null && nodes != null ? target.DropEffects(e, nodes) : DragDropEffects.None;
            };
            _treeView.DragDrop += delegate(object s, DragEventArgs e)
            {
                TreeListNode target = DropTarget(e);
                TreeListNodeCollection nodes = e.Data.GetData(typeof(TreeListNodeCollection)) as TreeListNodeCollection;
                if (target != null && nodes != null)
                    target.Drop(e, nodes);
            };
        }

        private void HandleItemDrag(object sender, ItemDragEventArgs e)
        {
            // The dragged tree node; from the list, the items selected with the dragged one (as it was pressed).
            TreeListNodeCollection nodes = sender != _listView ? new TreeListNodeCollection((TreeListNode)e.Item)
                : _pressedListNodes.Contains(((WinConsoleListViewItem)e.Item).TreeNode) ? _pressedListNodes : _listView.SelectedNodes;
            if (nodes.Count > 0 && nodes[0].Draggable)
                DoDragDrop(nodes, DragDropEffects.Copy | DragDropEffects.Move);
        }

        private TreeListNode DropTarget(DragEventArgs e)
        {
            return _treeView.GetNodeAt(_treeView.PointToClient(new Point(e.X, e.Y))) as TreeListNode;
        }

        public WinConsoleTreeView TreeView
        {
            get { return _treeView; }
        }

        public WinConsoleListView ListView
        {
            get { return _listView; }
        }

        public ImageList ViewImageList
        {
            get { return _viewImageList; }
            set
            {
                _viewImageList = value;
                _treeView.ImageList = value;
                _listView.SmallImageList = value;
            }
        }

        /// <summary>The tool's tool bar; buttons are matched to the nodes' commands by their Tag.</summary>
        public ToolBar ToolBar
        {
            get { return _toolBar; }
            set { _toolBar = value; }
        }

        /// <summary>Tool bar buttons (by Tag) that stay enabled whatever is selected.</summary>
        public string[] FixedToolBarButtons
        {
            get { return _fixedToolBarButtons; }
            set { _fixedToolBarButtons = value ?? new string[0]; }
        }

        public bool CanKeyboardPaste { get; set; }

        /// <summary>The selected list items when the list has them, else the selected tree node.</summary>
        public TreeListNodeCollection SelectedNodes
        {
            get
            {
                TreeListNodeCollection nodes = _listView.SelectedNodes;
                if (nodes.Count > 0 && (_listView.ContainsFocus || !_treeView.ContainsFocus))
                    return nodes;
                return new TreeListNodeCollection(_treeView.SelectedNode);
            }
        }

        private TreeListNode FirstSelected
        {
            get
            {
                TreeListNodeCollection nodes = SelectedNodes;
                return nodes.Count > 0 ? nodes[0] : null;
            }
        }

        public void SetRootTreeNodes(params TreeListNode[] nodes)
        {
            _treeView.Nodes.Clear();
            foreach (TreeListNode node in nodes)
            {
                _treeView.Nodes.Add(node);
                node.ShowTreeNodes();
            }
            if (nodes.Length == 0)
                return;
            _treeView.SelectedNode = nodes[0];
            if (_listView.SelectedTreeNode != nodes[0])
                nodes[0].ShowList();
        }

        private static void ShowChildren(TreeNode node)
        {
            foreach (TreeNode child in node.Nodes)
            {
                TreeListNode listNode = child as TreeListNode;
                if (listNode != null)
                    listNode.ShowTreeNodes();
            }
        }

        public void SaveExpandedNodes()
        {
            _expandedPaths.Clear();
            foreach (TreeNode node in _treeView.Nodes)
                SaveExpanded(node);
        }

        private void SaveExpanded(TreeNode node)
        {
            if (node.IsExpanded)
                _expandedPaths.Add(node.FullPath);
            foreach (TreeNode child in node.Nodes)
                SaveExpanded(child);
        }

        /// <summary>Expands the saved nodes again; false when nothing was saved.</summary>
        public bool RestoreExpandedNodes()
        {
            if (_expandedPaths.Count == 0)
                return false;
            foreach (TreeNode node in _treeView.Nodes)
                RestoreExpanded(node);
            return true;
        }

        private void RestoreExpanded(TreeNode node)
        {
            if (_expandedPaths.Contains(node.FullPath))
                node.Expand();
            foreach (TreeNode child in node.Nodes)
                RestoreExpanded(child);
        }

        /// <summary>The context menu of the current selection, built but not shown.</summary>
        public WinConsoleContextMenu PopupContextMenu()
        {
            return WinConsoleContextMenu.Create(SelectedNodes, _treeView.SelectedNode);
        }

        public bool IsMenuItemEnabled(WinConsoleContextMenu menu, string name)
        {
            WinConsoleMenuItem item = menu.Find(name);
            return item != null && item.Enabled;
        }

        public void ExecuteCommand(string name)
        {
            ExecuteWinContextMenuItem(name);
        }

        /// <summary>Runs the selection's command of that name when it is there and enabled.</summary>
        public bool ExecuteWinContextMenuItem(string name)
        {
            return PopupContextMenu().Execute(name);
        }

        /// <summary>Runs the first of the names the selection offers.</summary>
        public bool ExecuteWinContextMenuItem(string[] names)
        {
            foreach (string name in names)
            {
                if (ExecuteWinContextMenuItem(name))
                    return true;
            }
            return false;
        }

        internal void UpdateToolBar(TreeListNode node)
        {
            if (_toolBar == null)
                return;
            string[] supported = node != null ? node.SupportedToolBarButtons : new string[0];
            foreach (ToolBarButton button in _toolBar.Buttons)
            {
                string tag = button.Tag as string;
                if (tag != null)
                    button.Enabled = Array.IndexOf(_fixedToolBarButtons, tag) >= 0 || Array.IndexOf(supported, tag) >= 0;
            }
        }

        private void HandleTreeMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;
            TreeNode node = _treeView.GetNodeAt(e.X, e.Y);
            if (node == null)
                return;
            _treeView.SelectedNode = (TreeListNode)node;
            WinConsoleContextMenu.Create(new TreeListNodeCollection((TreeListNode)node), null).Show(_treeView, new Point(e.X, e.Y));
        }
    }
}
