using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace CyviVia.ManagementSuite.WinConsole
{
    /// <summary>
    /// The list half of a tool: a details view whose columns name the properties (or dictionary
    /// keys, or row columns) of the objects added to it. Its commands come from the selected
    /// items' nodes, or from SelectedTreeNode, the node whose items it shows; a search set on it
    /// keeps out the objects that do not match when they are added.
    /// </summary>
    public class WinConsoleListView : ListViewEx
    {
        private readonly WinConsoleColumnHeaderCollection _columns;
        private object _lastSelected;
        private object _dataSource;

        public WinConsoleListView()
        {
            _columns = new WinConsoleColumnHeaderCollection(this);
            View = View.Details;
            FullRowSelect = true;
            HideSelection = false;
            ShowAllOnEmptySearch = true;
        }

        public new WinConsoleColumnHeaderCollection Columns
        {
            get { return _columns; }
        }

        /// <summary>The node whose items the list shows and whose commands it offers.</summary>
        public TreeListNode SelectedTreeNode { get; set; }

        /// <summary>The tree the list is shown with, if any.</summary>
        public TreeView TreeView { get; set; }

        public bool HideContextMenu { get; set; }
        public bool AcceptsKeyboardInput { get; set; }
        public bool CanKeyboardPaste { get; set; }
        public bool CanDiscover { get; set; }
        public bool IsAgentList { get; set; }

        public bool DoSearch { get; set; }
        /// <summary>The column searched; -1 searches them all.</summary>
        public int SearchColumn { get; set; }
        public string SearchCriteria { get; set; }
        public bool ShowAllOnEmptySearch { get; set; }
        public bool ShowAllOnEmptySearchEnabled { get; set; }

        public string DataMember { get; set; }

        /// <summary>A table, view or list whose rows or objects fill the list.</summary>
        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                IList rows = null;
                if (value is IListSource)
                {
                    DataSet set = value as DataSet;
                    rows = set != null && !string.IsNullOrEmpty(DataMember) ? ((IListSource)set.Tables[DataMember]).GetList() : ((IListSource)value).GetList();
                }
                else
                {
                    rows = value as IList;
                }
                if (rows == null)
                    return;
                Items.Clear();
                foreach (object row in rows)
                    AddItem(row is DataRowView ? ((DataRowView)row).Row : row);
            }
        }

        /// <summary>Adds a row for the object, unless a search is set that it does not match.</summary>
        public WinConsoleListViewItem AddItem(object data)
        {
            WinConsoleListViewItem item = new WinConsoleListViewItem(data);
            // A node listed here and not in a tree updates its row through this list.
            if (item.TreeNode != null && item.TreeNode.ListView == null)
                item.TreeNode.ListView = this;
            item.Fill(_columns);
            if (DoSearch && !Matches(item))
                return item;
            Items.Add(item);
            return item;
        }

        private bool Matches(WinConsoleListViewItem item)
        {
            if (string.IsNullOrEmpty(SearchCriteria))
                return ShowAllOnEmptySearch;
            for (int i = 0; i < item.SubItems.Count; i++)
            {
                if ((SearchColumn < 0 || SearchColumn == i) && item.SubItems[i].Text.IndexOf(SearchCriteria, StringComparison.CurrentCultureIgnoreCase) >= 0)
                    return true;
            }
            return false;
        }

        public void RemoveItem(object data)
        {
            WinConsoleListViewItem item = FindItem(data);
            if (item != null)
                Items.Remove(item);
        }

        /// <summary>Re-reads the columns of the item that shows this object.</summary>
        public void UpdateItem(object data)
        {
            WinConsoleListViewItem item = FindItem(data);
            if (item != null)
                item.Fill(_columns);
        }

        /// <summary>Re-reads the item's columns, and sorts the list again when asked.</summary>
        public void UpdateItem(object data, bool sort)
        {
            UpdateItem(data);
            if (sort)
                Sort();
        }

        public WinConsoleListViewItem FindItem(object data)
        {
            foreach (WinConsoleListViewItem item in Items)
            {
                if (Equals(item.Data, data))
                    return item;
            }
            return null;
        }

        public void SelectItem(object data, bool ensureVisible)
        {
            WinConsoleListViewItem item = FindItem(data);
            if (item == null)
                return;
            item.Selected = true;
            item.Focused = true;
            // Mono's EnsureVisible throws on a list that has no columns yet.
            if (ensureVisible && _columns.Count > 0)
                item.EnsureVisible();
        }

        public void SelectFirstListItem()
        {
            if (Items.Count > 0)
                SelectItem(((WinConsoleListViewItem)Items[0]).Data, true);
        }

        /// <summary>Selects again the object selected before the list was refilled.</summary>
        public void ReselectLastSelectedListViewItem()
        {
            if (_lastSelected != null)
                SelectItem(_lastSelected, true);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (SelectedItems.Count > 0)
                _lastSelected = ((WinConsoleListViewItem)SelectedItems[0]).Data;
            base.OnSelectedIndexChanged(e);
        }

        /// <summary>The tree nodes among the selected items.</summary>
        public TreeListNodeCollection SelectedNodes
        {
            get
            {
                TreeListNodeCollection nodes = new TreeListNodeCollection();
                foreach (ListViewItem item in SelectedItems)
                {
                    TreeListNode node = ((WinConsoleListViewItem)item).TreeNode;
                    if (node != null)
                        nodes.Add(node);
                }
                return nodes;
            }
        }

        /// <summary>The menu of the selected items, or of SelectedTreeNode when none is selected.</summary>
        public WinConsoleContextMenu PopupContextMenu()
        {
            TreeListNodeCollection nodes = SelectedNodes;
            if (nodes.Count == 0)
                return WinConsoleContextMenu.Create(new TreeListNodeCollection(SelectedTreeNode), null);
            return WinConsoleContextMenu.Create(nodes, SelectedTreeNode);
        }

        public bool ExecuteCommand(string name)
        {
            return PopupContextMenu().Execute(name);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Right && !HideContextMenu)
                PopupContextMenu().Show(this, new Point(e.X, e.Y));
        }

        private EventHandler _doubleClick;

        /// <summary>A list whose owner handles its double click (a page moving the item to its other list) does only that; any other opens the item's properties.</summary>
        public new event EventHandler DoubleClick
        {
            add { _doubleClick += value; }
            remove { _doubleClick -= value; }
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            if (_doubleClick != null)
                _doubleClick(this, e);
            else
                ExecuteCommand("MenuItem.Properties");
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (AcceptsKeyboardInput && e.KeyCode == Keys.Delete)
                ExecuteCommand("MenuItem.Delete");
            else if (CanKeyboardPaste && e.Control && e.KeyCode == Keys.V)
                ExecuteCommand("MenuItem.Paste");
        }
    }

    /// <summary>A row of a WinConsoleListView, showing one object.</summary>
    public class WinConsoleListViewItem : ListViewItem
    {
        private readonly object _data;

        public WinConsoleListViewItem(object data)
        {
            _data = data;
        }

        public object Data
        {
            get { return _data; }
        }

        public TreeListNode TreeNode
        {
            get { return _data as TreeListNode; }
        }

        internal void Fill(WinConsoleColumnHeaderCollection columns)
        {
            TreeListNode node = _data as TreeListNode;
            object source = node != null ? node.ListViewData : _data;
            if (node != null)
                ImageIndex = node.ImageIndex;
            SubItems.Clear();
            for (int i = 0; i < columns.Count; i++)
            {
                string text = Convert.ToString(columns[i].GetValue(source));
                if (i == 0)
                    Text = text;
                else
                    SubItems.Add(text);
            }
            if (columns.Count == 0)
                Text = node != null ? node.Text : Convert.ToString(_data);
        }
    }

    /// <summary>A column and the property names (first found wins) it shows.</summary>
    public class WinConsoleColumnHeader : ColumnHeader
    {
        private readonly string[] _properties;

        public WinConsoleColumnHeader(string[] properties, string text, int width)
        {
            _properties = properties ?? new string[0];
            Text = text;
            Width = width;
        }

        public string[] Properties
        {
            get { return _properties; }
        }

        /// <summary>The property whose value orders the column (a date rather than its text).</summary>
        public string SortProperty { get; set; }

        public object GetValue(object source)
        {
            foreach (string property in _properties)
            {
                object value;
                if (TryGetValue(source, property, out value))
                    return value;
            }
            return null;
        }

        private static bool TryGetValue(object source, string name, out object value)
        {
            value = null;
            if (source == null || name == null)
                return false;
            IDictionary dictionary = source as IDictionary;
            if (dictionary != null)
            {
                value = dictionary[name];
                return dictionary.Contains(name);
            }
            DataRow row = source as DataRow;
            if (row != null)
            {
                if (!row.Table.Columns.Contains(name))
                    return false;
                value = row[name] == DBNull.Value ? null : row[name];
                return true;
            }
            PropertyInfo property = source.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (property != null && property.GetIndexParameters().Length == 0)
            {
                value = property.GetValue(source, null);
                return true;
            }
            FieldInfo field = source.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (field != null)
            {
                value = field.GetValue(source);
                return true;
            }
            return false;
        }
    }

    /// <summary>The columns of a WinConsoleListView, or a free set of them to add later.</summary>
    public class WinConsoleColumnHeaderCollection : IEnumerable
    {
        private readonly List<WinConsoleColumnHeader> _headers = new List<WinConsoleColumnHeader>();
        private readonly ListView _owner;

        public WinConsoleColumnHeaderCollection() { }

        internal WinConsoleColumnHeaderCollection(ListView owner)
        {
            _owner = owner;
        }

        public int Count
        {
            get { return _headers.Count; }
        }

        public WinConsoleColumnHeader this[int index]
        {
            get { return _headers[index]; }
        }

        public WinConsoleColumnHeader Add(WinConsoleColumnHeader header)
        {
            _headers.Add(header);
            if (_owner != null)
            {
                _owner.Columns.Add(header);
                // Rows listed before their columns (a page's list its sheet's manager fills first) show them too.
                foreach (ListViewItem item in _owner.Items)
                {
                    if (item is WinConsoleListViewItem)
                        ((WinConsoleListViewItem)item).Fill(this);
                }
            }
            return header;
        }

        public WinConsoleColumnHeader Add(string property, string text, int width)
        {
            return Add(new string[] { property }, text, width);
        }

        public WinConsoleColumnHeader Add(string[] properties, string text, int width)
        {
            return Add(new WinConsoleColumnHeader(properties, text, width));
        }

        public WinConsoleColumnHeader Add(string property, string sortProperty, string text, int width)
        {
            WinConsoleColumnHeader header = Add(property, text, width);
            header.SortProperty = sortProperty;
            return header;
        }

        public void Clear()
        {
            _headers.Clear();
            if (_owner != null)
                _owner.Columns.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return _headers.GetEnumerator();
        }
    }

    /// <summary>A details list view that sorts on a column header click when ColumnSorting is set.</summary>
    public class ListViewEx : ListView
    {
        public ListViewEx()
        {
            View = View.Details;
            ColumnSorting = true;
            SortAscending = true;
        }

        public bool ColumnSorting { get; set; }
        public int SortColumn { get; set; }
        public bool SortAscending { get; set; }
        public Color SortColumnColor { get; set; }
        public ImageList HeaderImageList { get; set; }

        // An owner-drawn list (a tool may set OwnerDraw) draws its headers, items and columns as usual.
        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawColumnHeader(e);
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawItem(e);
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawSubItem(e);
        }

        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            if (ColumnSorting)
            {
                SortAscending = e.Column != SortColumn || !SortAscending;
                SortColumn = e.Column;
                if (ListViewItemSorter == null || ListViewItemSorter is ColumnSorter)
                    ListViewItemSorter = new ColumnSorter(this);
                Sort();
            }
            base.OnColumnClick(e);
        }

        private class ColumnSorter : IComparer
        {
            private readonly ListViewEx _owner;

            public ColumnSorter(ListViewEx owner)
            {
                _owner = owner;
            }

            public int Compare(object x, object y)
            {
                IComparable a = SortValue(x), b = SortValue(y);
                int result = a != null && b != null && a.GetType() == b.GetType() ? a.CompareTo(b)
                    : string.Compare(Text(x), Text(y), StringComparison.CurrentCultureIgnoreCase);
                return _owner.SortAscending ? result : -result;
            }

            private IComparable SortValue(object item)
            {
                WinConsoleColumnHeader header = _owner.SortColumn < _owner.Columns.Count ? _owner.Columns[_owner.SortColumn] as WinConsoleColumnHeader : null;
                WinConsoleListViewItem listItem = item as WinConsoleListViewItem;
                if (header == null || header.SortProperty == null || listItem == null)
                    return null;
                return new WinConsoleColumnHeader(new string[] { header.SortProperty }, null, 0).GetValue(listItem.Data) as IComparable;
            }

            private string Text(object item)
            {
                ListViewItem listItem = (ListViewItem)item;
                return _owner.SortColumn < listItem.SubItems.Count ? listItem.SubItems[_owner.SortColumn].Text : "";
            }
        }
    }
}
