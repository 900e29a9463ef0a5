using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Aga.Controls.Tree.NodeControls;

namespace Aga.Controls.Tree
{
    public class TreeColumn : Component
    {
        public TreeColumn()
        {
            Width = 100;
        }

        public string Header { get; set; }
        public int Width { get; set; }
        public SortOrder SortOrder { get; set; }
    }

    /// <summary>
    /// A tree with columns over an ITreeModel: the top rows are read when the model is set, a
    /// row's children when it is first expanded; each column shows its node controls' values.
    /// </summary>
    public class TreeViewAdv : Control
    {
        private const int RowHeight = 18;
        private const int Indent = 16;
        private readonly Collection<TreeColumn> _columns = new Collection<TreeColumn>();
        private readonly Collection<NodeControl> _nodeControls = new Collection<NodeControl>();
        private TreeNodeAdv _root;
        private ITreeModel _model;
        private TreeNodeAdv _selectedNode;

        public event EventHandler<TreeNodeAdvMouseEventArgs> NodeMouseClick;
        public event EventHandler<TreeNodeAdvMouseEventArgs> NodeMouseDoubleClick;
        public event EventHandler SelectionChanged;

        public TreeViewAdv()
        {
            _root = new TreeNodeAdv(this, null, null);
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        public Collection<TreeColumn> Columns { get { return _columns; } }
        public Collection<NodeControl> NodeControls { get { return _nodeControls; } }
        public object DefaultToolTipProvider { get; set; }
        public Color DragDropMarkColor { get; set; }
        public bool FullRowSelect { get; set; }
        public GridLineStyle GridLineStyle { get; set; }
        public Color LineColor { get; set; }
        public bool LoadOnDemand { get; set; }
        public bool UseColumns { get; set; }

        public TreeNodeAdv Root { get { return _root; } }

        public ITreeModel Model
        {
            get { return _model; }
            set
            {
                if (_model != null)
                {
                    _model.NodesChanged -= OnModelChanged;
                    _model.StructureChanged -= OnStructureChanged;
                }
                _model = value;
                if (_model != null)
                {
                    _model.NodesChanged += OnModelChanged;
                    _model.StructureChanged += OnStructureChanged;
                }
                Reload();
            }
        }

        public TreeNodeAdv SelectedNode
        {
            get { return _selectedNode; }
            set
            {
                if (_selectedNode == value)
                    return;
                _selectedNode = value;
                for (TreeNodeAdv node = value == null ? null : value.Parent; node != null; node = node.Parent)
                    node.Expand();
                Invalidate();
                if (SelectionChanged != null)
                    SelectionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>Every row read so far, depth first.</summary>
        public IEnumerable<TreeNodeAdv> AllNodes
        {
            get { return Walk(_root, false); }
        }

        /// <summary>The row of that path; readChilds reads children not read yet on the way.</summary>
        public TreeNodeAdv FindNode(TreePath path, bool readChilds)
        {
            TreeNodeAdv node = _root;
            foreach (object tag in path.FullPath)
            {
                if (readChilds && !node.IsExpandedOnce && node != _root)
                    node.Expand();
                TreeNodeAdv found = null;
                foreach (TreeNodeAdv child in node.Nodes)
                {
                    if (Equals(child.Tag, tag))
                    {
                        found = child;
                        break;
                    }
                }
                if (found == null)
                    return null;
                node = found;
            }
            return node;
        }

        internal void ReadChildren(TreeNodeAdv parent)
        {
            parent.Nodes.Clear();
            IEnumerable children = _model == null ? null : _model.GetChildren(parent.Path);
            if (children != null)
            {
                foreach (object child in children)
                    parent.Nodes.Add(new TreeNodeAdv(this, parent, child));
            }
        }

        private void Reload()
        {
            _root = new TreeNodeAdv(this, null, null);
            _selectedNode = null;
            if (_model != null)
                _root.Expand();
            Invalidate();
        }

        private void OnModelChanged(object sender, TreeModelEventArgs e)
        {
            Invalidate();
        }

        private void OnStructureChanged(object sender, TreePathEventArgs e)
        {
            Reload();
        }

        private static IEnumerable<TreeNodeAdv> Walk(TreeNodeAdv parent, bool expandedOnly)
        {
            foreach (TreeNodeAdv node in parent.Nodes.ToArray())
            {
                yield return node;
                if (!expandedOnly || node.IsExpanded)
                {
                    foreach (TreeNodeAdv child in Walk(node, expandedOnly))
                        yield return child;
                }
            }
        }

        private static int Level(TreeNodeAdv node)
        {
            int level = -1;
            for (; node.Parent != null; node = node.Parent)
                level++;
            return level;
        }

        private TreeNodeAdv RowAt(int y)
        {
            int row = y / RowHeight - (UseColumns ? 1 : 0);
            int i = 0;
            foreach (TreeNodeAdv node in Walk(_root, true))
            {
                if (i++ == row)
                    return node;
            }
            return null;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            int y = 0;
            if (UseColumns)
            {
                int x = 0;
                foreach (TreeColumn column in _columns)
                {
                    e.Graphics.DrawString(column.Header ?? string.Empty, Font, SystemBrushes.ControlText, x, y);
                    x += column.Width;
                }
                y += RowHeight;
            }
            foreach (TreeNodeAdv node in Walk(_root, true))
            {
                if (node == _selectedNode)
                    e.Graphics.FillRectangle(SystemBrushes.Highlight, 0, y, Width, RowHeight);
                int x = 0;
                foreach (TreeColumn column in UseColumns ? _columns : new Collection<TreeColumn> { null })
                {
                    int left = x + (column == _columns.FirstOrDefault() ? Level(node) * Indent + Indent : 0);
                    foreach (NodeControl control in _nodeControls)
                    {
                        if (UseColumns && control.ParentColumn != column)
                            continue;
                        left += control.LeftMargin;
                        left = control.Draw(node, e.Graphics, Font, new Rectangle(left, y, (column == null ? Width : x + column.Width) - left, RowHeight));
                    }
                    if (column != null)
                        x += column.Width;
                }
                if (node.CanExpand && !node.IsExpanded)
                    e.Graphics.DrawString("+", Font, SystemBrushes.ControlText, Level(node) * Indent, y);
                y += RowHeight;
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            TreeNodeAdv node = RowAt(e.Y);
            if (node == null)
                return;
            if (e.X < (Level(node) + 1) * Indent && node.CanExpand)
            {
                if (node.IsExpanded)
                    node.Collapse();
                else
                    node.Expand();
            }
            SelectedNode = node;
            if (NodeMouseClick != null)
                NodeMouseClick(this, new TreeNodeAdvMouseEventArgs(node, e));
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            TreeNodeAdv node = RowAt(e.Y);
            if (node != null && NodeMouseDoubleClick != null)
                NodeMouseDoubleClick(this, new TreeNodeAdvMouseEventArgs(node, e));
        }
    }

    internal static class ColumnExtensions
    {
        public static TreeColumn FirstOrDefault(this Collection<TreeColumn> columns)
        {
            return columns.Count > 0 ? columns[0] : null;
        }
    }
}
