using System;
using System.Collections;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.WinConsole
{
    /// <summary>
    /// A node of a tool's tree. Selecting it fills the tool's list with its items (its child nodes
    /// unless it says otherwise), right-clicking it builds its context menu, and the standard
    /// commands (delete, copy, cut, paste, rename, properties) reach it through the virtual members.
    /// </summary>
    public class TreeListNode : TreeNode
    {
        private static TreeListNodeCollection _cutCopyNodes;
        /// <summary>True when the nodes waiting for a paste were cut rather than copied.</summary>
        protected static bool _cutting;
        private bool _treeNodesShown;
        private readonly ArrayList _listItems = new ArrayList();
        private int _id;
        private bool _canDelete;
        private WinConsoleListView _listView;
        private TreeListNode _listParent;

        public TreeListNode() { }

        public TreeListNode(string text) : base(text) { }

        public TreeListNode(string text, int imageIndex, int selectedImageIndex) : base(text, imageIndex, selectedImageIndex) { }

        public virtual int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>The node's name as the tools read it: its key, else its text.</summary>
        public new string Name
        {
            get { return string.IsNullOrEmpty(base.Name) ? Text : base.Name; }
            set { base.Name = value; }
        }

        /// <summary>The parent in the tree; a node shown only in a list has the node whose list shows it.</summary>
        public new TreeListNode Parent
        {
            get { return base.Parent as TreeListNode ?? _listParent; }
        }

        /// <summary>The tree the node is in; a node shown only in a list has the tree of that list's tool.</summary>
        public new TreeView TreeView
        {
            get
            {
                if (base.TreeView != null || _listParent != null)
                    return base.TreeView ?? _listParent.TreeView;
                for (Control c = _listView; c != null; c = c.Parent)
                {
                    if (c is TreeListControl)
                        return ((TreeListControl)c).TreeView;
                }
                return null;
            }
        }

        /// <summary>The object whose properties fill this node's columns when it is a list item.</summary>
        public virtual object ListViewData
        {
            get { return this; }
        }

        public virtual object ListViewSortData
        {
            get { return ListViewData; }
        }

        public virtual string Quantity
        {
            get { return string.Empty; }
        }

        public virtual string UniqueQualifier
        {
            get { return Text; }
        }

        public virtual bool SortChildren { get { return true; } }
        public virtual bool HasRight { get { return true; } }
        public virtual bool CanSearch { get { return false; } }
        public virtual bool CanDelete
        {
            get { return _canDelete; }
            set { _canDelete = value; }
        }
        public virtual bool CanProperties { get { return false; } }
        public virtual bool CanRename { get { return false; } }
        public virtual bool CanExport { get { return false; } }
        public virtual bool CanImport { get { return false; } }
        public virtual bool CanCoreSync { get { return false; } }
        public virtual bool CanInfo { get { return false; } }
        public virtual bool CanEditInfo { get { return false; } }
        public virtual bool CanItemCopy { get { return false; } }
        public virtual bool CanItemCut { get { return false; } }
        public virtual bool CanAcceptPaste { get { return CutCopyNodes != null && CanItemPaste; } }
        public virtual bool AllowMultiSelectExport { get { return false; } }
        protected virtual bool CanItemPaste { get { return false; } }
        protected virtual bool CanItemDrag { get { return false; } }

        public virtual string[] SupportedToolBarButtons
        {
            get { return new string[0]; }
        }

        public virtual Exportable ExportableItem
        {
            get { return null; }
        }

        public virtual Exportable ExportableItemNoChildrenNeeded
        {
            get { return ExportableItem; }
        }

        /// <summary>The nodes last copied or cut, waiting for a paste.</summary>
        public static TreeListNodeCollection CutCopyNodes
        {
            get { return _cutCopyNodes; }
            set { _cutCopyNodes = value; }
        }

        /// <summary>The items this node put in the list the last time it was shown.</summary>
        public ArrayList ListItems
        {
            get { return _listItems; }
        }

        public TreeListControl TreeListControl
        {
            get
            {
                for (Control c = TreeView; c != null; c = c.Parent)
                {
                    if (c is TreeListControl)
                        return (TreeListControl)c;
                }
                return null;
            }
        }

        /// <summary>The list showing this node's items: its tool's, or one it was attached to.</summary>
        public WinConsoleListView ListView
        {
            get { return _listView ?? (TreeListControl == null ? null : TreeListControl.ListView); }
            set { _listView = value; }
        }

        /// <summary>The nodes selected in this node's list, else in its tree.</summary>
        public TreeListNodeCollection SelectedNodes
        {
            get
            {
                if (TreeListControl != null)
                    return TreeListControl.SelectedNodes;
                if (ListView != null && ListView.SelectedItems.Count > 0)
                    return ListView.SelectedNodes;
                return new TreeListNodeCollection(this);
            }
        }

        public int SelectedNodesCount
        {
            get { return SelectedNodes.Count; }
        }

        /// <summary>
        /// The UniqueQualifier of each node from the root down, separated by backslashes; a node shown only in a
        /// list has the path of the node whose list shows it, the folder a tool selects again to show it.
        /// </summary>
        public string FullyQualifiedPath
        {
            get
            {
                if (base.Parent == null && _listParent != null)
                    return _listParent.FullyQualifiedPath;
                TreeListNode parent = Parent;
                return parent == null ? UniqueQualifier : parent.FullyQualifiedPath + "\\" + UniqueQualifier;
            }
        }

        /// <summary>This node or the descendant with that qualified path, filling children on the way.</summary>
        public TreeListNode FindFullyQualifiedChild(string fullyQualifiedPath, bool expand)
        {
            if (FullyQualifiedPath == fullyQualifiedPath)
                return this;
            if (!fullyQualifiedPath.StartsWith(FullyQualifiedPath + "\\"))
                return null;
            ShowTreeNodes();
            foreach (TreeNode child in Nodes)
            {
                TreeListNode found = child is TreeListNode ? ((TreeListNode)child).FindFullyQualifiedChild(fullyQualifiedPath, expand) : null;
                if (found != null)
                {
                    if (expand)
                        Expand();
                    return found;
                }
            }
            return null;
        }

        /// <summary>This node or the descendant with that tree path (TreeNode.FullPath).</summary>
        public TreeListNode FindChild(string fullPath)
        {
            if (FullPath == fullPath)
                return this;
            ShowTreeNodes();
            foreach (TreeNode child in Nodes)
            {
                TreeListNode found = child is TreeListNode ? ((TreeListNode)child).FindChild(fullPath) : null;
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>Children are filled on first expansion or selection.</summary>
        protected virtual void OnShowTreeNodes() { }

        protected virtual void OnInitializeColumns(WinConsoleListView listView)
        {
            listView.Columns.Add("Text", "Name", 250);
        }

        protected virtual void OnShowListItems(ArrayList items)
        {
            foreach (TreeNode node in Nodes)
                items.Add(node);
        }

        protected virtual void OnShowContextMenu(WinConsoleContextMenu menu) { }

        protected virtual void OnProperties() { }

        /// <summary>Opens the node's properties, as its Properties menu item does.</summary>
        public void Properties()
        {
            OnProperties();
        }

        protected virtual void OnUpdateImage() { }

        protected virtual bool OnRename(string text)
        {
            return false;
        }

        public virtual void OnInfoChanged(bool changedOwner) { }

        public virtual bool OnDelete()
        {
            return false;
        }

        protected virtual bool OnDeleteChildren(TreeListNodeCollection nodes)
        {
            return false;
        }

        public virtual bool OnAskDeleteSingle()
        {
            return MessageBox.Show(string.Format("Delete {0}?", Text), Global.ApplicationTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public virtual bool OnAskDeleteMultiple(TreeListNodeCollection nodes)
        {
            return MessageBox.Show(string.Format("Delete the {0} selected items?", nodes.Count), Global.ApplicationTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        /// <summary>Asks once, then lets the parent delete the children it can, or each node itself.</summary>
        public virtual void HandleDelete(TreeListNodeCollection nodes)
        {
            if (nodes.Count == 0)
                return;
            bool ask = nodes.Count == 1 ? nodes[0].OnAskDeleteSingle() : nodes[0].OnAskDeleteMultiple(nodes);
            if (!ask)
                return;
            TreeListNode parent = nodes[0].Parent;
            if (parent != null && parent.OnDeleteChildren(nodes))
            {
                parent.Refresh();
                return;
            }
            foreach (TreeListNode node in nodes)
            {
                if (node.CanDelete && node.OnDelete())
                {
                    // A deleted node leaves the list that shows it (a package in its group's list, a
                    // schedule in its page's list) and its tree.
                    if (node.ListView != null)
                        node.ListView.RemoveItem(node);
                    if (node.TreeView != null)
                        node.Remove();
                }
            }
        }

        protected virtual DragDropEffects GetDragDropEffects(DragEventArgs e, TreeListNodeCollection nodes)
        {
            return DragDropEffects.None;
        }

        protected virtual void DragDrop(DragEventArgs e, TreeListNodeCollection nodes) { }

        protected virtual bool ItemCopy()
        {
            return true;
        }

        protected virtual void ItemPaste(bool cutting, TreeListNodeCollection nodes) { }

        /// <summary>Imports exported items under this node (nodes that CanImport).</summary>
        public virtual void HandleImportClick(object sender, EventArgs e) { }

        /// <summary>Called before a list item's menu command runs; false cancels it.</summary>
        protected virtual bool OnBeforeListViewContextMenuClick(WinConsoleMenuItem menuItem, TreeListNodeCollection nodes)
        {
            return true;
        }

        /// <summary>The tool's tree fills a node's children when it is expanded (every node's).</summary>
        public bool ShowOnExpand { get; set; }

        /// <summary>When set, Refresh keeps the child nodes and only shows the list again.</summary>
        public bool RefreshNoClear { get; set; }

        /// <summary>Re-reads the children and, when this node is selected, its list.</summary>
        public virtual void Refresh()
        {
            if (!RefreshNoClear)
                _treeNodesShown = false;
            ShowTreeNodes();
            if (TreeView != null && TreeView.SelectedNode == this)
                ShowListItems();
        }

        /// <summary>
        /// Expands the node with its children filled (and theirs, for their expand signs), as the
        /// tree's expansion does; a node not in a shown tree gets no expansion event to fill it.
        /// </summary>
        public new void Expand()
        {
            ShowTreeNodes();
            foreach (TreeNode child in Nodes)
            {
                if (child is TreeListNode)
                    ((TreeListNode)child).ShowTreeNodes();
            }
            base.Expand();
        }

        internal void ShowTreeNodes()
        {
            if (_treeNodesShown)
                return;
            _treeNodesShown = true;
            Nodes.Clear();
            OnShowTreeNodes();
            if (SortChildren && TreeView != null)
                TreeView.Sort();
        }

        /// <summary>Fills the tool's list with this node's columns and items.</summary>
        protected virtual void ShowListItems()
        {
            WinConsoleListView listView = ListView;
            if (listView == null)
                return;
            ShowTreeNodes();
            listView.BeginUpdate();
            listView.Items.Clear();
            listView.Columns.Clear();
            OnInitializeColumns(listView);
            _listItems.Clear();
            OnShowListItems(_listItems);
            foreach (object item in _listItems)
            {
                if (item is TreeListNode && ((TreeNode)item).Parent == null)
                    ((TreeListNode)item)._listParent = this;
                listView.AddItem(item);
            }
            listView.EndUpdate();
            listView.SelectedTreeNode = this;
            if (TreeListControl != null)
                TreeListControl.UpdateToolBar(this);
        }

        /// <summary>The standard commands this node offers, then its own.</summary>
        public virtual void ShowContextMenu(WinConsoleContextMenu menu)
        {
            menu.Add("MenuItem.Copy", delegate { Copy(false); }, false, CanItemCopy);
            menu.Add("MenuItem.Cut", delegate { Copy(true); }, false, CanItemCut);
            menu.Add("MenuItem.Paste", delegate { Paste(); }, false, CanAcceptPaste);
            menu.Add("MenuItem.Delete", HandleDeleteClick, false, CanDelete);
            menu.Add("MenuItem.Rename", delegate { BeginEdit(); }, false, CanRename);
            menu.Add("MenuItem.Properties", delegate { OnProperties(); }, false, CanProperties);
            OnShowContextMenu(menu);
        }

        private void HandleDeleteClick(object sender, EventArgs e)
        {
            WinconsoleEventArgs args = e as WinconsoleEventArgs;
            HandleDelete(args != null ? args.Nodes : new TreeListNodeCollection(this));
        }

        /// <summary>The Copy command on this node's selection.</summary>
        public void Copy()
        {
            Copy(false);
        }

        /// <summary>True when the nodes waiting for a paste were cut.</summary>
        protected static bool IsCutting
        {
            get { return _cutting; }
        }

        private void Copy(bool cutting)
        {
            TreeListNodeCollection nodes = SelectedNodes;
            if (ItemCopy())
            {
                _cutCopyNodes = nodes;
                _cutting = cutting;
            }
        }

        public void Paste()
        {
            ItemPaste(_cutting, _cutCopyNodes);
            if (_cutting)
                _cutCopyNodes = null;
        }

        internal bool RenameTo(string text)
        {
            return OnRename(text);
        }

        internal bool BeforeListViewContextMenuClick(WinConsoleMenuItem item, TreeListNodeCollection nodes)
        {
            return OnBeforeListViewContextMenuClick(item, nodes);
        }

        internal DragDropEffects DropEffects(DragEventArgs e, TreeListNodeCollection nodes)
        {
            return GetDragDropEffects(e, nodes);
        }

        internal void Drop(DragEventArgs e, TreeListNodeCollection nodes)
        {
            DragDrop(e, nodes);
        }

        internal bool Draggable
        {
            get { return CanItemDrag; }
        }

        internal void ShowList()
        {
            ShowListItems();
        }
    }

    /// <summary>A node that stands for a console user or team: its rights and scopes.</summary>
    public class TreeListNodeEx : TreeListNode
    {
        public TreeListNodeEx() { }

        public TreeListNodeEx(string text) : base(text) { }

        public virtual bool IsAdmin
        {
            get { return false; }
        }

        public virtual Users.UserScopes Scopes
        {
            get { return new Users.UserScopes(null); }
        }
    }

    /// <summary>A list of nodes: a selection, or the nodes a command acts on.</summary>
    public class TreeListNodeCollection : CollectionBase
    {
        public TreeListNodeCollection() { }

        public TreeListNodeCollection(params TreeListNode[] nodes)
        {
            foreach (TreeListNode node in nodes)
            {
                if (node != null)
                    Add(node);
            }
        }

        public bool ContainsType(Type type)
        {
            foreach (object node in List)
            {
                if (type.IsInstanceOfType(node))
                    return true;
            }
            return false;
        }

        public TreeListNode this[int index]
        {
            get { return (TreeListNode)List[index]; }
        }

        public int Add(TreeListNode node)
        {
            return List.Add(node);
        }

        public bool Contains(TreeListNode node)
        {
            return List.Contains(node);
        }
    }

    /// <summary>What a menu command's handler receives: the nodes it acts on.</summary>
    public class WinconsoleEventArgs : EventArgs
    {
        public TreeListNodeCollection Nodes;
        public bool bFirstHandler = true;

        public WinconsoleEventArgs(TreeListNodeCollection nodes)
        {
            Nodes = nodes;
        }
    }

    /// <summary>
    /// Keeps a tree's expanded nodes and selection across a rebuild: BeginRefresh notes them by
    /// path, EndRefresh expands and selects the nodes found again under the same path.
    /// </summary>
    public class TreeRefresh
    {
        private readonly TreeView _treeView;
        private readonly TreeNode _root;
        private readonly ArrayList _expanded = new ArrayList();
        private string _selected;

        public TreeRefresh(TreeView treeView, TreeNode root)
        {
            _treeView = treeView;
            _root = root;
        }

        public void BeginRefresh()
        {
            _expanded.Clear();
            // Mono's tree keeps a removed node as its selected one (Windows clears it): such a node has no path.
            _selected = _treeView != null && _treeView.SelectedNode != null && _treeView.SelectedNode.TreeView != null ? _treeView.SelectedNode.FullPath : null;
            if (_root != null)
                Collect(_root);
            if (_treeView != null)
                _treeView.BeginUpdate();
        }

        public void EndRefresh()
        {
            if (_root != null)
                Restore(_root);
            if (_treeView != null)
                _treeView.EndUpdate();
        }

        private void Collect(TreeNode node)
        {
            if (node.IsExpanded)
                _expanded.Add(node.FullPath);
            foreach (TreeNode child in node.Nodes)
                Collect(child);
        }

        private void Restore(TreeNode node)
        {
            if (_expanded.Contains(node.FullPath))
                node.Expand();
            if (_treeView != null && node.FullPath == _selected)
                _treeView.SelectedNode = node;
            foreach (TreeNode child in node.Nodes)
                Restore(child);
        }
    }

    /// <summary>A TreeRefresh of a node's tree for the length of a using block.</summary>
    public sealed class DisposableTreeRefresh : IDisposable
    {
        private readonly TreeRefresh _refresh;

        public DisposableTreeRefresh(TreeNode root)
        {
            _refresh = new TreeRefresh(root == null ? null : root.TreeView, root);
            _refresh.BeginRefresh();
        }

        public void Dispose()
        {
            _refresh.EndRefresh();
        }
    }
}
