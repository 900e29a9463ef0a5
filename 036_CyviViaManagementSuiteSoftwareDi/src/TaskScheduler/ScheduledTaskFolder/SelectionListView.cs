/*
 * Shows database rows as checkable list items, with one column per SelectionColumn, and keeps each
 * item findable by the position it was added at. AddItem puts the item in the list before filling
 * it, because SelectionItem.Initialize reads the list's columns and does nothing while the item
 * belongs to no list. The list is its own ListViewItemSorter, so every sort goes through Compare,
 * which hands each pair to SelectionItem.CompareTo. CompareTo reads the list's SortDataColumn and
 * Sorting on every call. With no sort column or no sort order, items keep the order they were
 * added in.
 */
using System;
using System.Data;
using System.Collections;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.ScheduledTaskFolder
{
	/// <summary>
    /// Summary description for SelectionListView.
	/// </summary>
    public class SelectionListView : ListViewEx, IComparer
    {
        /// <summary>
        /// The column we sort by.
        /// </summary>
        private string _sortDataColumn;

        /// <summary>
        /// Gets or sets SortDataColumn.
        /// </summary>
        public string SortDataColumn
        {
            get { return _sortDataColumn; }
            // Setting this only changes what later comparisons read; the items are reordered only
            // when the list sorts again.
            set { _sortDataColumn = value; }
        }

        /// <summary>
        /// Maps each item's OriginalIndex to the item, so ContainsItem and RemoveItem work by that
        /// index instead of scanning Items; Hashtable.Add throws when the key is already present.
        /// </summary>
        private Hashtable _items = new Hashtable();

        /// <summary>
        /// The index given to the next added item.
        /// </summary>
        private int _nextIndex;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="SelectionListView"/> class.
        /// </summary>
		public SelectionListView()
		{
            // Routes every sort of this list through Compare below.
            ListViewItemSorter = this;
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public void Reset()
        {
            Items.Clear();
            // Both collections are cleared together so ContainsItem stops reporting items that are
            // no longer shown.
            _items.Clear();
            _nextIndex = 0;
        }

        /// <summary>
        /// Adds the item.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="isChecked">if set to <c>true</c> [is checked].</param>
        /// <returns></returns>
        public SelectionItem AddItem(DataRow row, bool isChecked)
        {
            // The index counts items added since the last Reset, so the first item gets 0, the
            // second 1, and so on.
            SelectionItem item = new SelectionItem(_nextIndex++);
            // Added before Initialize because Initialize returns at once while the item has no
            // ListView, which would leave it without text or sub-items.
            Items.Add(item);
            item.Initialize(row);
            // A ConsoleUser_Idn of 1 gets image 0 and every other value gets image 1;
            // Convert.ToInt32 throws if the field is DBNull or not numeric.
            if (Convert.ToInt32(row["ConsoleUser_Idn"]) == 1)
            {
                item.ImageIndex = 0; 
            }
            else
            {
                item.ImageIndex = 1;
            }
            _items.Add(item.OriginalIndex, item);
            item.Checked = isChecked;
            return item;
        }

        /// <summary>
        /// Removes the item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void RemoveItem(SelectionItem item)
        {
            item.Remove();
            _items.Remove(item.OriginalIndex);
        }

        /// <summary>
        /// Determines whether the specified item contains item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>
        /// 	<c>true</c> if the specified item contains item; otherwise, <c>false</c>.
        /// </returns>
        public bool ContainsItem(SelectionItem item)
        {
            return _items.ContainsKey(item.OriginalIndex);
        }

        /// <summary>
        /// Compares to objects.
        /// </summary>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            // Casting to IComparable hands the comparison to SelectionItem.CompareTo; an item that
            // does not implement IComparable makes the cast throw.
            IComparable c1 = (IComparable) x;
            IComparable c2 = (IComparable) y;
            return c1.CompareTo(c2);
        }
    }

    // A SelectionItem represents an item in a SelectionListView.  It stores a 
    // reference to the record from which the item was created, as well as
    // the original index of the item in the data.  The original index is
    // so we can sort by who was chosen, as well as ascending
    // order.

    public class SelectionItem : ListViewItem, IComparable
    {
        /// <summary>
        /// The reference to the record from 
        /// which this item was created.
        /// </summary>
        private DataRow _row;

        /// <summary>
        /// The original index of the item in
        /// the data.
        /// </summary>
        private int _originalIndex;

        /// <summary>
        /// Gets DataRow.
        /// </summary>
        public DataRow DataRow
        {
            get { return _row; }
        }

        /// <summary>
        /// Gets OriginalIndex.
        /// </summary>
        public int OriginalIndex
        { 
            get { return _originalIndex; }
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="SelectionItem"/> class.
        /// </summary>
        /// <param name="originalIndex">Index of the original.</param>
        public SelectionItem(int originalIndex)
        {
            _originalIndex = originalIndex;
            // Lets sub-items keep their own font and colours instead of taking the item's.
            UseItemStyleForSubItems = false;
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="SelectionItem"/> class.
        /// </summary>
        /// <param name="item">The item.</param>
        public SelectionItem(SelectionItem item)
        {
            // Copies the row and original index but not the cell texts; call Initialize() once the
            // copy is in a list to fill its cells from the same row.
            _row = item._row;
            _originalIndex = item._originalIndex;
            UseItemStyleForSubItems = false;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            Initialize(_row);
        }

        /// <summary>
        /// Initializes the specified row.
        /// </summary>
        /// <param name="row">The row.</param>
        public void Initialize(DataRow row)
        {
            // This is okay.  Don't try to initialize with the list doesn't exist.
            if (ListView == null)
                return;

            _row = row;
            // Every column of the owning list must be a SelectionColumn, or the foreach cast
            // throws. Each cell is that column's DataColumn field, converted to text and trimmed;
            // DBNull becomes an empty string.
            foreach (SelectionColumn column in ListView.Columns)
            {
                string cellText = Convert.ToString(row[column.DataColumn]).Trim();
                // The first column fills the item's own Text, and later columns are appended as
                // sub-items in column order.
                if (column == ListView.Columns[0])
                    Text = cellText;
                else
                    SubItems.Add(cellText);
            }
        }

        /// <summary>
        /// Compares to the specified obj.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            SelectionListView list = (SelectionListView)ListView;

            // If no sort column or order is set, keep the original order.
            if (list.SortDataColumn == null || list.SortDataColumn == string.Empty || list.Sorting == SortOrder.None)
            {
                // Unsorted case: an item added third (index 2) comes before one added fifth (index
                // 4).
                return _originalIndex.CompareTo(((SelectionItem) obj)._originalIndex);
            }

            // Values are compared as strings with a culture-aware comparison, so numeric fields
            // order as text: "10" sorts before "9".
            string str1 = _row == null ? string.Empty : Convert.ToString(_row[list.SortDataColumn]);
            SelectionItem item = (SelectionItem) obj;

            // An item without a row counts as an empty string, which sorts before any non-empty
            // text.
            if (item._row == null)
                return str1.CompareTo(string.Empty);

            string str2 = Convert.ToString(((SelectionItem)obj)._row[list.SortDataColumn]);
            
            int ret = str1.CompareTo(str2);

            // return the "reverse" if descending.
            if (list.Sorting == SortOrder.Ascending)
                return ret;

            // Descending flips the sign: "Adams" against "Baker" gives a negative result, which is
            // returned as positive, so Baker is placed first.
            return -ret;
        }
    }

	/// <summary>
    /// Summary description for SelectionColumn.
	/// </summary>
    public class SelectionColumn : ColumnHeader
    {
        /// <summary>
        /// The data column.
        /// </summary>
        private string _dataColumn;

        /// <summary>
        /// Gets DataColumn.
        /// </summary>
        public string DataColumn
        {
            get { return _dataColumn; }
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="SelectionColumn"/> class.
        /// </summary>
        /// <param name="title">The title.</param>
        public SelectionColumn(string title)
            : this(title, 100, HorizontalAlignment.Left, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="SelectionColumn"/> class.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="width">The width.</param>
        /// <param name="alignment">The alignment.</param>
        /// <param name="dataColumn">The data column.</param>
        public SelectionColumn(
            string title,
            int width,
            HorizontalAlignment alignment,
            string dataColumn)
        {
            Text = title;
            Width = width;
            TextAlign = alignment;
            // Names the DataRow field that SelectionItem.Initialize reads for this column's cells;
            // the title-only constructor passes string.Empty.
            _dataColumn = dataColumn;
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.
        /// </returns>
        public override string ToString()
        {
            return Text;
        }
    }
}
