using System;
using System.Windows.Forms;

namespace CyviVia.ManagementSuite.WinConsole
{
    public delegate void SearchEventHandler(object sender, SearchEventArgs e);

    public class SearchEventArgs : EventArgs
    {
        public SearchEventArgs(string searchText, int searchColumnIndex)
        {
            SearchText = searchText;
            SearchColumnIndex = searchColumnIndex;
        }

        public string SearchText { get; private set; }

        /// <summary>The column to search; -1 for all.</summary>
        public int SearchColumnIndex { get; private set; }
    }

    /// <summary>
    /// A find box: Enter or the Find button raises Search with the text typed and the column
    /// chosen (-1: all columns).
    /// </summary>
    public class SearchBar : UserControl
    {
        private readonly TextBox _text = new TextBox();
        private readonly ComboBox _column = new ComboBox();

        public event SearchEventHandler Search;

        public SearchBar()
        {
            Button find = new Button();
            find.Text = "Find";
            find.Dock = DockStyle.Right;
            find.Click += delegate { OnSearch(); };
            _column.Dock = DockStyle.Left;
            _column.DropDownStyle = ComboBoxStyle.DropDownList;
            _column.Visible = false;
            _text.Dock = DockStyle.Fill;
            _text.KeyDown += delegate(object s, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Enter)
                    OnSearch();
            };
            Controls.Add(_text);
            Controls.Add(_column);
            Controls.Add(find);
            Height = _text.Height;
        }

        public string SearchText
        {
            get { return _text.Text; }
            set { _text.Text = value; }
        }

        /// <summary>The columns offered in the column box.</summary>
        public WinConsoleColumnHeaderCollection SearchColumnItems
        {
            set
            {
                _column.Items.Clear();
                foreach (ColumnHeader column in value)
                    _column.Items.Add(column.Text);
                _column.Visible = _column.Items.Count > 0;
            }
        }

        public int SearchColumnIndex
        {
            get { return _column.SelectedIndex; }
            set { _column.SelectedIndex = value < _column.Items.Count ? value : -1; }
        }

        /// <summary>The date range of a date search; the range is not used when the filter is off.</summary>
        public DateTime StartDatePicker { get; set; }
        public DateTime EndDatePicker { get; set; }
        public bool EnableDateFilterCheckBox { get; set; }

        protected virtual void OnSearch()
        {
            if (Search != null)
                Search(this, new SearchEventArgs(_text.Text, SearchColumnIndex));
        }
    }
}
