using System.Collections;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }

    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class TextChangedEventArgs : RoutedEventArgs { }

    public class SelectionChangedEventArgs : RoutedEventArgs { }

    /// <summary>Children of an element; adding one makes the owner its parent.</summary>
    public class UIElementCollection : Collection<UIElement>
    {
        readonly FrameworkElement owner;
        internal UIElementCollection(FrameworkElement owner) { this.owner = owner; }
        protected override void InsertItem(int index, UIElement item) { base.InsertItem(index, item); owner.Adopt(item); }
        protected override void RemoveItem(int index) { FrameworkElement.Orphan(this[index]); base.RemoveItem(index); }
        protected override void ClearItems() { foreach (UIElement e in this) FrameworkElement.Orphan(e); base.ClearItems(); }
    }

    public class Control : FrameworkElement
    {
        public bool IsEnabled { get; set; } = true;
        public Brush BorderBrush { get; set; } = new SolidColorBrush(Colors.Gray);
        public Brush Background { get; set; }
        public int TabIndex { get; set; }

        /// <summary>Takes the focus, so the element that had it loses it first.</summary>
        public bool Focus()
        {
            if (focused != null && focused != this) focused.RaiseLostFocus();
            focused = this;
            return true;
        }

        static Control focused;
    }

    public class ContentControl : Control
    {
        object content;
        public object Content
        {
            get { return content; }
            set { content = value; Adopt(value); }
        }
        protected internal override IEnumerable LogicalChildren { get { return new[] { content }; } }
    }

    public class UserControl : ContentControl
    {
    }

    public class Label : ContentControl { }

    /// <summary>Nothing is drawn, so there is nothing to scroll.</summary>
    public class ScrollViewer : ContentControl
    {
        public void ScrollToVerticalOffset(double offset) { }
    }

    public class Panel : FrameworkElement
    {
        public Panel() { Children = new UIElementCollection(this); }
        public UIElementCollection Children { get; private set; }
        protected internal override IEnumerable LogicalChildren { get { return Children; } }
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class RowDefinition : DependencyObject { }
    public class ColumnDefinition : DependencyObject { }

    public class Grid : Panel
    {
        public Collection<RowDefinition> RowDefinitions { get; } = new Collection<RowDefinition>();
        public Collection<ColumnDefinition> ColumnDefinitions { get; } = new Collection<ColumnDefinition>();
    }

    public class Border : FrameworkElement
    {
        UIElement child;
        public UIElement Child { get { return child; } set { child = value; Adopt(value); } }
        public Thickness BorderThickness { get; set; }
        public Brush BorderBrush { get; set; }
        public Brush Background { get; set; }
        public CornerRadius CornerRadius { get; set; }
        protected internal override IEnumerable LogicalChildren { get { return new[] { child }; } }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
        public TextWrapping TextWrapping { get; set; }
    }

    public class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox), null);

        string text = "";

        /// <summary>Setting a different text raises TextChanged as Silverlight does: later, from
        /// the dispatcher, and only for a box that is loaded (not while its page is being
        /// navigated to).</summary>
        public string Text
        {
            get { return text; }
            set
            {
                value = value ?? "";
                if (value == text) return;
                text = value;
                if (IsLoaded) Dispatch(() => TextChanged?.Invoke(this, new TextChangedEventArgs { OriginalSource = this }));
            }
        }

        public event TextChangedEventHandler TextChanged;
        public event KeyEventHandler KeyDown;
    }

    public class PasswordBox : Control
    {
        string password = "";

        /// <summary>Setting a different password raises PasswordChanged, for a box that is loaded.</summary>
        public string Password
        {
            get { return password; }
            set
            {
                value = value ?? "";
                if (value == password) return;
                password = value;
                if (IsLoaded) PasswordChanged?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            }
        }

        public event RoutedEventHandler PasswordChanged;
    }

    public class Button : ButtonBase { }
    public class CheckBox : ToggleButton { }
    public class RadioButton : ToggleButton
    {
        public string GroupName { get; set; }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    /// <summary>Items of an items control: its own elements, or the items of its ItemsSource.</summary>
    public class ItemCollection : Collection<object>
    {
        readonly FrameworkElement owner;
        internal ItemCollection(FrameworkElement owner) { this.owner = owner; }
        protected override void InsertItem(int index, object item) { base.InsertItem(index, item); owner.Adopt(item); }
        protected override void RemoveItem(int index) { FrameworkElement.Orphan(this[index]); base.RemoveItem(index); }
        protected override void ClearItems() { foreach (object e in this) FrameworkElement.Orphan(e); base.ClearItems(); }
    }

    public class ItemsControl : Control
    {
        IEnumerable itemsSource;

        public ItemsControl()
        {
            Items = new ItemCollection(this);
            ItemContainerGenerator = new ItemContainerGenerator(this);
        }

        public ItemCollection Items { get; private set; }
        public ItemContainerGenerator ItemContainerGenerator { get; private set; }

        /// <summary>Replaces the items with those of the source (null leaves none).</summary>
        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                itemsSource = value;
                Items.Clear();
                if (value != null) foreach (object o in value) Items.Add(o);
                OnItemsChanged();
            }
        }

        protected virtual void OnItemsChanged() { }
        protected internal override IEnumerable LogicalChildren { get { return Items; } }
    }

    public class ComboBox : Selector { }
    public class ListBoxItem : ContentControl { }
    public class ComboBoxItem : ListBoxItem { }

    public class ListBox : Selector
    {
        public IList SelectedItems { get { return SelectedItem == null ? new object[0] : new[] { SelectedItem }; } }
    }

    public class TabItem : ContentControl { }

    public class TabControl : Selector { }

    public class DataGridColumn : DependencyObject { }
    public class DataGridTextColumn : DataGridColumn { }
    public class DataGridCheckBoxColumn : DataGridColumn { }

    public class DataGridCellEditEndedEventArgs : EventArgs { }

    public class DataGrid : Selector
    {
        public Collection<DataGridColumn> Columns { get; } = new Collection<DataGridColumn>();
        public IList SelectedItems { get { return SelectedItem == null ? new object[0] : new[] { SelectedItem }; } }
        public event EventHandler<DataGridCellEditEndedEventArgs> CellEditEnded;
    }

    /// <summary>A page shown in a Frame; the frame tells it when it is navigated to and from.</summary>
    public class Page : UserControl
    {
        /// <summary>Set by the frame from navigation until the page is loaded.</summary>
        internal bool Loading { get; set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e) { }
    }

    /// <summary>
    /// Shows pages by address: the page's XAML is a resource of the application's assembly (the
    /// address without its leading slash), whose root names the page class.
    /// </summary>
    public class Frame : ContentControl
    {
        Uri source;

        public Uri Source
        {
            get { return source; }
            set
            {
                source = value;
                Show(value);
            }
        }

        public Uri CurrentSource { get; private set; }

        /// <summary>Shows the current page again, as a new instance.</summary>
        public void Refresh()
        {
            Show(CurrentSource);
        }

        void Show(Uri uri)
        {
            Page old = Content as Page;
            Page page = (Page)XamlReader.CreatePage(Application.Current.GetType().Assembly, uri.OriginalString.TrimStart('/'));
            NavigationEventArgs e = new NavigationEventArgs(page, uri);
            if (old != null) old.OnNavigatedFrom(e);
            CurrentSource = uri;
            page.Loading = true;
            Content = page;
            page.OnNavigatedTo(e);
            // As in Silverlight, the page is loaded after OnNavigatedTo, from the dispatcher.
            Dispatch(() => page.Loading = false);
        }
    }

    /// <summary>
    /// The containers of an items control's items. Nothing is rendered here, so only items that
    /// are elements themselves (their own containers) have one; for other items it gives null, as
    /// for items whose containers have not been generated.
    /// </summary>
    public class ItemContainerGenerator
    {
        readonly ItemsControl owner;
        internal ItemContainerGenerator(ItemsControl owner) { this.owner = owner; }

        public DependencyObject ContainerFromIndex(int index)
        {
            return index >= 0 && index < owner.Items.Count ? owner.Items[index] as DependencyObject : null;
        }
    }

    public class HyperlinkButton : ButtonBase { }

    public class DatePicker : Control
    {
        public DateTime? SelectedDate { get; set; }
        public DateTime DisplayDate { get; set; } = DateTime.Today;
    }

    public class WrapPanel : Panel { }

    public class DockPanel : Panel { }

    public class Canvas : Panel { }

    public class Viewbox : FrameworkElement { }

    public class ContentPresenter : FrameworkElement { }

    public static class ToolTipService
    {
        public static readonly DependencyProperty ToolTipProperty = DependencyProperty.Register("ToolTip", typeof(object), typeof(ToolTipService), null);
    }

    /// <summary>A window over the page, answered by setting its result.</summary>
    public class ChildWindow : ContentControl
    {
        public bool? DialogResult { get; set; }
    }

    public class DataGridRow : Control
    {
        public int GetIndex()
        {
            DataGrid grid = Parent as DataGrid;
            return grid == null ? -1 : grid.Items.IndexOf(DataContext);
        }
    }

    public class DataGridCell : ContentControl { }

    /// <summary>A file chooser with no user to choose: the dialog answers with the file that whoever
    /// runs the application names in ChosenFile, or ends without a file while none is named.</summary>
    public class OpenFileDialog
    {
        /// <summary>The path the next dialogs answer with (not a Silverlight member).</summary>
        public static string ChosenFile { get; set; }

        public string Filter { get; set; }
        public bool Multiselect { get; set; }
        public FileInfo File { get; private set; }

        public bool? ShowDialog()
        {
            File = ChosenFile == null ? null : new FileInfo(ChosenFile);
            return File != null;
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>A click by the user; a disabled button takes none.</summary>
        public void PerformClick()
        {
            if (IsEnabled) OnClick();
        }

        protected virtual void OnClick() { Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this }); }
    }

    public class ScrollBar : Control { }

    public class ToggleButton : ButtonBase
    {
        public bool? IsChecked { get; set; } = false;

        protected override void OnClick()
        {
            IsChecked = IsChecked != true;
            base.OnClick();
        }
    }

    /// <summary>An items control with one selected item; a changed selection raises SelectionChanged
    /// and is written back through a two-way binding of SelectedItem.</summary>
    public class Selector : ItemsControl
    {
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(Selector), null);

        int selectedIndex = -1;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set { Select(value >= 0 && value < Items.Count ? value : -1); }
        }

        public object SelectedItem
        {
            get { return selectedIndex < 0 ? null : Items[selectedIndex]; }
            set { Select(Items.IndexOf(value)); }
        }

        public object SelectedValue
        {
            get { return SelectedItem; }
            set { SelectedItem = value; }
        }

        public event SelectionChangedEventHandler SelectionChanged;

        protected override void OnItemsChanged() { Select(-1); }

        void Select(int index)
        {
            if (index == selectedIndex) return;
            selectedIndex = index;
            UpdateSource("SelectedItem", SelectedItem);
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs { OriginalSource = this });
        }
    }
}
