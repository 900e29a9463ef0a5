using System;
using System.Collections;

namespace Aga.Controls.Tree
{
    /// <summary>The rows of a TreeViewAdv: children by path, read when a node is first expanded.</summary>
    public interface ITreeModel
    {
        IEnumerable GetChildren(TreePath treePath);
        bool IsLeaf(TreePath treePath);
        event EventHandler<TreeModelEventArgs> NodesChanged;
        event EventHandler<TreeModelEventArgs> NodesInserted;
        event EventHandler<TreeModelEventArgs> NodesRemoved;
        event EventHandler<TreePathEventArgs> StructureChanged;
    }

    /// <summary>The model objects from the top down to one row; empty for the root.</summary>
    public class TreePath
    {
        public static readonly TreePath Empty = new TreePath();
        private readonly object[] _path;

        public TreePath()
        {
            _path = new object[0];
        }

        public TreePath(object[] path)
        {
            _path = path;
        }

        public object[] FullPath
        {
            get { return _path; }
        }

        public object FirstNode
        {
            get { return _path.Length > 0 ? _path[0] : null; }
        }

        public object LastNode
        {
            get { return _path.Length > 0 ? _path[_path.Length - 1] : null; }
        }

        public bool IsEmpty()
        {
            return _path.Length == 0;
        }
    }

    public class TreePathEventArgs : EventArgs
    {
        public TreePathEventArgs()
            : this(TreePath.Empty)
        {
        }

        public TreePathEventArgs(TreePath path)
        {
            Path = path;
        }

        public TreePath Path { get; private set; }
    }

    public class TreeModelEventArgs : TreePathEventArgs
    {
        public TreeModelEventArgs(TreePath parent, object[] children)
            : base(parent)
        {
            Children = children;
        }

        public object[] Children { get; private set; }
    }

    public class TreeNodeAdvMouseEventArgs : System.Windows.Forms.MouseEventArgs
    {
        public TreeNodeAdvMouseEventArgs(TreeNodeAdv node, System.Windows.Forms.MouseEventArgs e)
            : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
        {
            Node = node;
        }

        public TreeNodeAdv Node { get; private set; }
    }

    public enum GridLineStyle { None, Horizontal, Vertical, HorizontalAndVertical }

    public enum ImageScaleMode { Clip, Fit, ScaleDown, ScaleUp, AlwaysScale }
}
