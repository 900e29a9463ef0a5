/*
 * Shows the devices an action will apply to in a sortable details list and lets the user confirm
 * or cancel; the buttons' DialogResult values close the form with OK or Cancel. The constructor
 * fills the list, installs a comparer, then places the buttons under the flow panel and sizes the
 * form around them. A column click swaps in a new comparer built from that column's own sort
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using Mobile.Public;
using Mobile.WinUI.Framework;

namespace Mobile.WinUI.Dialogs
{
    public partial class ActionConfirmationForm : Form
    {
        enum SortState
        {
            Ascending,
            Descending
        }
        /// <summary>
        /// Holds one entry per list column, indexed by column number. The default enum value is
        /// Ascending, so the first click on any column sorts it descending.
        /// </summary>
        private SortState[] _columnSortStates;

        class ListComparer : System.Collections.IComparer
        {
            private int _subItemIndex;
            private SortState _sortState;

            public ListComparer(int subItemIndex, SortState sortState)
            {
                _subItemIndex = subItemIndex;
                _sortState = sortState;
            }

            /// <summary>
            /// SubItems[0] is the item's own text, so index 0 compares owners. Descending order
            /// comes from swapping the two items before the culture-aware string comparison. For
            /// example, "B" against "A" returns a positive value when ascending and a negative one
            /// when descending.
            /// </summary>
            public int Compare(object x, object y)
            {
                ListViewItem itemX = x as ListViewItem;
                ListViewItem itemY = y as ListViewItem;

                if (_sortState == SortState.Descending)
                {
                    ListViewItem temp;
                    temp = itemX;
                    itemX = itemY;
                    itemY = temp;
                }

                string stringX = itemX.SubItems[_subItemIndex].Text;
                string stringY = itemY.SubItems[_subItemIndex].Text;

                return stringX.CompareTo(stringY);
            }
        }

        public ActionConfirmationForm()
        {
            InitializeComponent();
        }

        public ActionConfirmationForm(DeviceUIData[] devices, IMobileServices services)
        {
            InitializeComponent();

            _columnSortStates = new SortState[_listView.Columns.Count];
            // Assigning ListViewItemSorter sorts the list at once and keeps later additions in
            // order, so the devices added below appear in ascending owner order.
            _listView.ListViewItemSorter = new ListComparer(0, SortState.Ascending);
            _listView.SmallImageList = new Icons(_imageList).ImageList;
            AddDevices(devices, services);

            // The buttons sit 10 pixels under the flow panel, and the client height ends 10 pixels
            // under the OK button. For example, a panel bottom of 200 and a 23-pixel button give a
            // top of 210 and a height of 243.
            _performActionDevicesBtn.Top = _flowLayoutPanel.Bottom + 10;
            _cancelBtn.Top = _flowLayoutPanel.Bottom + 10;
            SetClientSizeCore(ClientSize.Width, _performActionDevicesBtn.Bottom + 10);
        }

        private void ShowBesAndExchange()
        {
            _flowLayoutPanel.Controls.Add(new WarningWipingDifferenceDevicesControl());
            _flowLayoutPanel.Controls.Add(new ExchangeWipeControl());
            _flowLayoutPanel.Controls.Add(new BESWipeControl());
        }

        private void ShowBes()
        {
            _flowLayoutPanel.Controls.Add(new BESWipeControl());
        }

        private void ShowExchange()
        {
            _flowLayoutPanel.Controls.Add(new ExchangeWipeControl());
        }

        #region Private methods

        private void _btnOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void AddDevices(DeviceUIData[] devices, IMobileServices services)
        {
            foreach (DeviceUIData device in devices)
            {
                ListViewItem item = new ListViewItem();
                item.Text = device.Owner;
                // The device data is kept on the item's Tag, so code holding the list item can get
                // back to the device it shows.
                item.Tag = device;
                item.ImageIndex = Icons.GetImageIndex(device);
                // These subitems must stay in the column order set in the designer (device ID,
                // model, OS, server type after the owner), because sorting uses the clicked column
                // index as the subitem index.
                string[] subitemStrings =
                    {
                        device.DeviceID,
                        device.Model,
                        services.GetLocalizedOS(device.OS),
                        services.GetLocalizedServerType(device.ServerType)
                    };

                foreach (string subItem in subitemStrings)
                {
                    item.SubItems.Add(subItem);
                }

                _listView.Items.Add(item);
            }
        }

        #endregion

        private void _listView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Sorting
            _columnSortStates[e.Column] = _columnSortStates[e.Column] == SortState.Ascending ? SortState.Descending : SortState.Ascending;
            // Only the clicked column's state flips. A new comparer is assigned rather than the
            // old one changed, so the setter re-sorts the list.
            _listView.ListViewItemSorter = new ListComparer(e.Column, _columnSortStates[e.Column]);
        }
    }
}
