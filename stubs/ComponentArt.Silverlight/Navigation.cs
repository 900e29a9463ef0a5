using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace ComponentArt.Silverlight.UI.Navigation
{
    public class TreeViewNodeMouseEventArgs : EventArgs
    {
        public TreeViewNodeMouseEventArgs(TreeViewNode node) { Node = node; }
        public TreeViewNode Node { get; private set; }
        public bool Cancel { get; set; }
    }

    /// <summary>A node of a TreeView; its Items are its child nodes.</summary>
    public class TreeViewNode : ItemsControl
    {
        public object Header { get; set; }
        public string Text { get; set; }
        public bool IsExpanded { get; set; }
        public ImageSource IconSource { get; set; }

        public TreeViewNode ParentNode { get { return Parent as TreeViewNode; } }

        public TreeView ParentTreeView
        {
            get
            {
                DependencyObject p = Parent;
                while (p is TreeViewNode) p = ((TreeViewNode)p).Parent;
                return p as TreeView;
            }
        }
    }

    /// <summary>A tree of nodes with one selected node. Selecting a node raises BeforeNodeSelect,
    /// whose handlers may cancel it, then NodeSelected.</summary>
    public class TreeView : ItemsControl
    {
        TreeViewNode selected;

        public TreeViewNode SelectedNode
        {
            get { return selected; }
            set
            {
                if (value == null) { selected = null; return; }
                TreeViewNodeMouseEventArgs e = new TreeViewNodeMouseEventArgs(value);
                BeforeNodeSelect?.Invoke(this, e);
                if (e.Cancel) return;
                selected = value;
                NodeSelected?.Invoke(this, e);
            }
        }

        public event EventHandler<TreeViewNodeMouseEventArgs> BeforeNodeSelect;
        public event EventHandler<TreeViewNodeMouseEventArgs> NodeSelected;
    }

    public class NavBarItemEventArgs : EventArgs
    {
        public NavBarItemEventArgs(NavBarItem item) { Item = item; }
        public NavBarItem Item { get; private set; }
    }

    public class NavBarItemCancelEventArgs : NavBarItemEventArgs
    {
        public NavBarItemCancelEventArgs(NavBarItem item) : base(item) { }
        public bool Cancel { get; set; }
    }

    /// <summary>A group of the NavBar; selecting it goes through the NavBar.</summary>
    public class NavBarItem : ContentControl
    {
        bool selected;
        public object Header { get; set; }

        public bool IsSelected
        {
            get { return selected; }
            set
            {
                NavBar bar = Parent as NavBar;
                if (value && bar != null) bar.Select(this);
                else selected = value;
            }
        }

        internal void SetSelected(bool value) { selected = value; }
    }

    /// <summary>Groups of which one is open: BeforeItemSelect may cancel a change, GroupExpanded
    /// follows it.</summary>
    public class NavBar : ItemsControl
    {
        public event EventHandler<NavBarItemCancelEventArgs> BeforeItemSelect;
        public event EventHandler<NavBarItemEventArgs> GroupExpanded;

        internal void Select(NavBarItem item)
        {
            NavBarItemCancelEventArgs e = new NavBarItemCancelEventArgs(item);
            BeforeItemSelect?.Invoke(this, e);
            if (e.Cancel) return;
            foreach (object o in Items) ((NavBarItem)o).SetSelected(o == item);
            GroupExpanded?.Invoke(this, e);
        }
    }

    public class ToolBar : ItemsControl { }

    public class ToolBarItem : ButtonBase
    {
        public string Text { get; set; }
        public object ToolTipContent { get; set; }
    }
}

namespace ComponentArt.Silverlight.UI.Layout
{
    public enum WindowResult { None, OK, Cancel }

    public class WindowClosedEventArgs : EventArgs
    {
        public WindowClosedEventArgs(WindowResult result) { Result = result; }
        public WindowResult Result { get; private set; }
    }

    /// <summary>A window inside the page, shown while IsOpen; the user closes it with a result.</summary>
    public class Window : ContentControl
    {
        public bool IsOpen { get; set; }
        public event EventHandler<WindowClosedEventArgs> Closed;

        public void Close(WindowResult result)
        {
            IsOpen = false;
            Closed?.Invoke(this, new WindowClosedEventArgs(result));
        }
    }

    public class Splitter : Control { }
}

// Namespaces the code imports without using their types.
namespace ComponentArt.Silverlight.UI { internal static class NamespaceMarker { } }
