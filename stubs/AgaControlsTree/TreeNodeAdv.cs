using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Aga.Controls.Tree
{
    /// <summary>One row: its model object (Tag), its parent row and the child rows read so far.</summary>
    public class TreeNodeAdv
    {
        private readonly List<TreeNodeAdv> _children = new List<TreeNodeAdv>();

        internal TreeNodeAdv(TreeViewAdv tree, TreeNodeAdv parent, object tag)
        {
            Tree = tree;
            Parent = parent;
            Tag = tag;
        }

        public object Tag { get; private set; }
        public TreeViewAdv Tree { get; private set; }
        public TreeNodeAdv Parent { get; private set; }
        public bool IsExpanded { get; private set; }
        public bool IsExpandedOnce { get; private set; }

        public ReadOnlyCollection<TreeNodeAdv> Children
        {
            get { return _children.AsReadOnly(); }
        }

        internal List<TreeNodeAdv> Nodes
        {
            get { return _children; }
        }

        public TreeNodeAdv NextNode
        {
            get
            {
                if (Parent == null)
                    return null;
                int index = Parent._children.IndexOf(this);
                return index + 1 < Parent._children.Count ? Parent._children[index + 1] : null;
            }
        }

        public bool IsLeaf
        {
            get { return Parent != null && Tree.Model != null && Tree.Model.IsLeaf(Path); }
        }

        public bool CanExpand
        {
            get { return !IsLeaf; }
        }

        internal TreePath Path
        {
            get
            {
                List<object> path = new List<object>();
                for (TreeNodeAdv node = this; node.Parent != null; node = node.Parent)
                    path.Insert(0, node.Tag);
                return new TreePath(path.ToArray());
            }
        }

        /// <summary>Shows the children, reading them from the model the first time.</summary>
        public void Expand()
        {
            if (!IsExpandedOnce)
            {
                IsExpandedOnce = true;
                Tree.ReadChildren(this);
            }
            IsExpanded = true;
            Tree.Invalidate();
        }

        public void Collapse()
        {
            IsExpanded = false;
            Tree.Invalidate();
        }
    }
}
