namespace System.Windows.Controls
{
    /// <summary>A tree of TreeViewItem nodes.</summary>
    public class TreeView : ItemsControl { }

    public class TreeViewItem : ItemsControl
    {
        public bool IsExpanded { get; set; }
    }
}
