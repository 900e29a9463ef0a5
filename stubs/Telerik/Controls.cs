using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows
{
    public class RadRoutedEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }
}

namespace Telerik.Windows.Controls
{
    public enum MaskType { None, Numeric }

    public class Theme { }
    public class Windows7Theme : Theme { }

    /// <summary>The theme the controls are drawn in; nothing is drawn here, so it is only kept.</summary>
    public static class StyleManager
    {
        public static Theme ApplicationTheme { get; set; }
    }

    public class WindowClosedEventArgs : EventArgs
    {
        public bool? DialogResult { get; set; }
    }

    /// <summary>
    /// A window over the page. ShowDialog opens it and raises Opened; setting DialogResult or Close
    /// closes it and raises Closed once, with the dialog result.
    /// </summary>
    public class RadWindow : ContentControl
    {
        bool? dialogResult;
        bool open;

        public object Header { get; set; }
        public Brush ModalBackground { get; set; }
        public event RoutedEventHandler Opened;
        public event EventHandler<WindowClosedEventArgs> Closed;

        public bool? DialogResult
        {
            get { return dialogResult; }
            set { dialogResult = value; Close(); }
        }

        public void ShowDialog()
        {
            if (open) return;
            open = true;
            Opened?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }

        public void Close()
        {
            if (!open) return;
            open = false;
            Closed?.Invoke(this, new WindowClosedEventArgs { DialogResult = dialogResult });
        }
    }

    /// <summary>A text box whose text follows a mask; with a numeric mask its value is a number.</summary>
    public class RadMaskedTextBox : Control
    {
        object value;

        public MaskType MaskType { get; set; }

        public object Value
        {
            get { return value; }
            set { this.value = MaskType == MaskType.Numeric && value != null ? Convert.ToDouble(value) : value; }
        }
    }

    public class SelectionChangedEventArgs : RadRoutedEventArgs { }

    public class SelectionChangeEventArgs : EventArgs { }

    /// <summary>
    /// A tree of RadTreeViewItem nodes (given, or made for the items of its source); selecting a
    /// node raises SelectionChanged.
    /// </summary>
    public class RadTreeView : ItemsControl
    {
        RadTreeViewItem selectedContainer;

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public RadTreeViewItem SelectedContainer { get { return selectedContainer; } }

        /// <summary>The selected node's item: its data item, or the node itself.</summary>
        public object SelectedItem { get { return selectedContainer == null ? null : selectedContainer.Item; } }

        /// <summary>Nothing is scrolled here.</summary>
        public void BringItemIntoView(object item) { }

        internal void Select(RadTreeViewItem item, bool selected)
        {
            if (selected == (selectedContainer == item)) return;
            if (selected && selectedContainer != null) selectedContainer.Deselect();
            selectedContainer = selected ? item : null;
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs { OriginalSource = this });
        }
    }

    public class RadTreeViewItem : ItemsControl
    {
        bool isSelected;

        public object Header { get; set; }
        public bool IsExpanded { get; set; }

        /// <summary>The item this node shows: the node itself, as nodes are made only for items that
        /// are nodes (no containers are generated for data items here).</summary>
        public object Item { get { return this; } }

        public bool HasItems { get { return Items.Count > 0; } }
        public RadTreeViewItem ParentItem { get { return Parent as RadTreeViewItem; } }

        RadTreeView ParentTreeView
        {
            get
            {
                DependencyObject p = Parent;
                while (p is RadTreeViewItem) p = ((RadTreeViewItem)p).Parent;
                return p as RadTreeView;
            }
        }

        /// <summary>The node after this one among its parent's nodes, or null.</summary>
        public RadTreeViewItem NextSiblingItem { get { return Sibling(1); } }

        /// <summary>The node above this one: its previous sibling, or else its parent.</summary>
        public RadTreeViewItem PreviousItem { get { return Sibling(-1) ?? ParentItem; } }

        RadTreeViewItem Sibling(int offset)
        {
            ItemsControl parent = Parent as ItemsControl;
            if (parent == null) return null;
            int index = parent.Items.IndexOf(this) + offset;
            return index >= 0 && index < parent.Items.Count ? parent.Items[index] as RadTreeViewItem : null;
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value) return;
                isSelected = value;
                RadTreeView tree = ParentTreeView;
                if (tree != null) tree.Select(this, value);
            }
        }

        internal void Deselect() { isSelected = false; }
    }

    /// <summary>A context menu; it opens over an element that was clicked, and none is clicked here.</summary>
    public class RadContextMenu : ItemsControl
    {
        public T GetClickedElement<T>() where T : FrameworkElement { return null; }
    }

    public class RadGridView : GridView.GridViewDataControl { }
}

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>A grid of the items of its source, any number of them selected.</summary>
    public class GridViewDataControl : ItemsControl
    {
        object selectedItem;

        public GridViewDataControl() { SelectedItems = new ObservableCollection<object>(); }

        public ObservableCollection<object> SelectedItems { get; private set; }
        public event EventHandler<SelectionChangeEventArgs> SelectionChanged;

        /// <summary>Selecting an item makes it the only one selected.</summary>
        public object SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (selectedItem == value) return;
                selectedItem = value;
                SelectedItems.Clear();
                if (value != null) SelectedItems.Add(value);
                SelectionChanged?.Invoke(this, new SelectionChangeEventArgs());
            }
        }
    }

    public class GridViewRow : Control
    {
        bool isSelected;

        public bool IsCurrent { get; set; }

        /// <summary>Selecting a row selects its item in its grid.</summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                GridViewDataControl grid = Parent as GridViewDataControl;
                if (grid == null) return;
                if (value) grid.SelectedItems.Add(DataContext); else grid.SelectedItems.Remove(DataContext);
            }
        }
    }

    public class GridViewCell : ContentControl
    {
        public static readonly RoutedEvent CellDoubleClickEvent = new RoutedEvent("CellDoubleClick", typeof(GridViewCell));
    }

    public class GridViewHeaderCell : ContentControl { }
}

namespace Telerik.Windows.Controls.TreeView
{
    /// <summary>What a drag shows under the pointer: the dragged items and what a drop would do.</summary>
    public class TreeViewDragCue : ItemsControl
    {
        public object DragActionContent { get; set; }
        public bool IsDropPossible { get; set; }
    }
}

namespace Telerik.Windows.Controls.DragDrop
{
    public enum DragStatus { None, DragQuery, DragInProgress, DropPossible, DropImpossible, DropComplete }

    public class DragDropOptions
    {
        public object Payload { get; set; }
        public object DragCue { get; set; }
        public FrameworkElement Source { get; set; }
        public FrameworkElement Destination { get; set; }
        public DragStatus Status { get; set; }
        public Point MouseClickPoint { get; set; }
    }

    public class DragDropEventArgs : RadRoutedEventArgs
    {
        public DragDropEventArgs(DragDropOptions options) { Options = options; }
        public DragDropOptions Options { get; private set; }
    }

    public class DragDropQueryEventArgs : DragDropEventArgs
    {
        public DragDropQueryEventArgs(DragDropOptions options) : base(options) { }
        public bool? QueryResult { get; set; }

        /// <summary>The element of type T drawn at a point; nothing is drawn here, so none.</summary>
        public T GetElement<T>(Point point) where T : FrameworkElement { return null; }
    }

    /// <summary>
    /// Drag and drop between elements: the handlers are the elements' routed-event handlers, which
    /// a drag raises on its source (query, info) and on what it is over (drop query, drop info).
    /// No pointer drags here.
    /// </summary>
    public static class RadDragAndDropManager
    {
        public static readonly DependencyProperty AllowDropProperty = DependencyProperty.Register("AllowDrop", typeof(bool), typeof(RadDragAndDropManager), null);
        public static readonly RoutedEvent DragQueryEvent = new RoutedEvent("DragQuery", typeof(RadDragAndDropManager));
        public static readonly RoutedEvent DragInfoEvent = new RoutedEvent("DragInfo", typeof(RadDragAndDropManager));
        public static readonly RoutedEvent DropQueryEvent = new RoutedEvent("DropQuery", typeof(RadDragAndDropManager));
        public static readonly RoutedEvent DropInfoEvent = new RoutedEvent("DropInfo", typeof(RadDragAndDropManager));

        public static void AddDragQueryHandler(UIElement target, EventHandler<DragDropQueryEventArgs> handler) { target.AddHandler(DragQueryEvent, handler, false); }
        public static void AddDragInfoHandler(UIElement target, EventHandler<DragDropEventArgs> handler) { target.AddHandler(DragInfoEvent, handler, false); }
        public static void AddDropQueryHandler(UIElement target, EventHandler<DragDropQueryEventArgs> handler) { target.AddHandler(DropQueryEvent, handler, false); }
        public static void AddDropInfoHandler(UIElement target, EventHandler<DragDropEventArgs> handler) { target.AddHandler(DropInfoEvent, handler, false); }
    }
}
