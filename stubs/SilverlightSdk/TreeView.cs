namespace System.Windows.Controls
{
    /// <summary>A tree of TreeViewItem nodes; nothing is drawn or clicked here, so no node is picked.</summary>
    public class TreeView : ItemsControl
    {
        public event RoutedPropertyChangedEventHandler<object> SelectedItemChanged;
    }

    public class TreeViewItem : ItemsControl
    {
        public object Header { get; set; }
        public bool IsExpanded { get; set; }
    }
}
