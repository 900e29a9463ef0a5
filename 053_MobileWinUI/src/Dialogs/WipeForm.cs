/*
 * Shows the devices chosen for wiping in a sortable list, with the wipe notes that apply to their
 * mail servers. The data constructor fills the list from the device array. It then counts BES
 * devices against ActiveSync/Traveler devices to choose which note controls go into the flow
 * panel. Finally it moves the buttons under that panel and sets the form height to fit. Each
 * column click flips that column's direction flag and installs a new comparer, which re-sorts the
 * items.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using Mobile.Public;
using Mobile.WinUI.Framework;

namespace Mobile.WinUI.Dialogs
{
    public partial class WipeForm : Form
    {
        /// <summary>
        /// One flag per list column. The array's default value is Ascending, so the first click on
        /// any column sorts it descending.
        /// </summary>
        private enum SortState { Ascending, Descending }
        private SortState[] _columnSortStates;

        public WipeForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Orders list items by the text of one subitem, using string.CompareTo. Index 0 is the
        /// item's own Text (the owner), and 1 to 4 are the device ID, model, OS and server type, in
        /// the order AddDevices adds them.
        /// </summary>
        private class ListComparer : IComparer
        {
            private int _subItemIndex;
            private SortState _sortState;

            public ListComparer( int subItemIndex, SortState sortState )
            {
                _subItemIndex = subItemIndex;
                _sortState = sortState;
            }

            public int Compare( object x, object y )
            {
                ListViewItem lviX = x as ListViewItem;
                ListViewItem lviY = y as ListViewItem;

                // Descending order comes from swapping the operands rather than negating the
                // result. For example, comparing "A" with "B" then returns "B".CompareTo("A"),
                // which is positive.
                if ( _sortState == SortState.Descending )
                {
                    ListViewItem swap;
                    swap = lviX;
                    lviX = lviY;
                    lviY = swap;
                }

                string strX = lviX.SubItems[ _subItemIndex ].Text;
                string strY = lviY.SubItems[ _subItemIndex ].Text;
                return strX.CompareTo( strY );
            }
        }

		
		public WipeForm( DeviceUIData[] devices, IMobileServices services )
        {
            InitializeComponent();

            // Sized from the designer's column count, so every column has its own flag.
            _columnSortStates = new SortState[_listView.Columns.Count];
            // The list starts sorted ascending by owner.
            _listView.ListViewItemSorter = new ListComparer( 0, SortState.Ascending );

            // Set before AddDevices so the image indexes it assigns resolve against this list.
            _listView.SmallImageList = new Icons( _imageList ).ImageList;
            AddDevices( devices, services );

            int numberOfBESDevices = 0;
            int numberOfExchangeDevices = 0;
            // ActiveSync and Traveler both count as Exchange, and any other server type is counted
            // in neither. For example, 2 BES devices and 1 Traveler device give counts of 2 and 1,
            // so all three notes are shown. An empty array, or one holding only other types, falls
            // through to the Exchange note.
            foreach ( DeviceUIData device in devices )
            {
                if ( device.ServerType == ServerTypes.BES )
                {
                    numberOfBESDevices++;
                }
                else if ( device.ServerType == ServerTypes.Exchange )
                {
                    numberOfExchangeDevices++;
                }
                else if ( device.ServerType == ServerTypes.Traveler )
                {
                    numberOfExchangeDevices++;
                }
            }

            if ( numberOfBESDevices > 0 && numberOfExchangeDevices > 0 )
            {
                ShowBesAndExchange();
            }
            else if ( numberOfBESDevices > 0 )
            {
                ShowBes();
            }
            else
            {
                ShowExchange();
            }

            // Read after the notes are added, so the buttons sit 10 pixels below the panel's
            // current bottom and the client area ends 10 pixels below the buttons.
            _wipeDevicesBtn.Top = _flowLayoutPanel.Bottom + 10;
            _cancelBtn.Top = _flowLayoutPanel.Bottom + 10;
            this.SetClientSizeCore( this.ClientSize.Width, _wipeDevicesBtn.Bottom + 10 );
        }

        private void ShowBesAndExchange()
        {
            _flowLayoutPanel.Controls.Add( new WarningWipingDifferenceDevicesControl() );
            _flowLayoutPanel.Controls.Add( new ExchangeWipeControl() );
            _flowLayoutPanel.Controls.Add( new BESWipeControl() );
        }

        private void ShowBes()
        {
            _flowLayoutPanel.Controls.Add( new BESWipeControl() );
        }

        private void ShowExchange()
        {
            _flowLayoutPanel.Controls.Add( new ExchangeWipeControl() );
        }

        private void _btnOK_Click( object sender, System.EventArgs e )
        {
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        private void btnCancel_Click( object sender, System.EventArgs e )
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        private void AddDevices( DeviceUIData[] devices, IMobileServices services )
        {
            foreach ( var device in devices )
            {
                var item = new ListViewItem();

                item.Text = device.Owner;
                item.Tag = device;
                item.ImageIndex = Icons.GetImageIndex( device );

                // Must follow the designer's column order, because ListComparer looks up subitems
                // by the clicked column's index.
                string[] subitems = { device.DeviceID, device.Model, services.GetLocalizedOS(device.OS), services.GetLocalizedServerType( device.ServerType ) };
                foreach ( var subitem in subitems )
                {
                    item.SubItems.Add( subitem );
                }

                this._listView.Items.Add( item );
            }
        }

        private void _listView_ColumnClick( object sender, ColumnClickEventArgs e )
        {
            // Only the clicked column's flag toggles; the other columns keep their last direction.
            _columnSortStates[ e.Column ] = _columnSortStates[ e.Column ] == SortState.Ascending ? SortState.Descending : SortState.Ascending;

            // Assigning a sorter makes the ListView re-sort its items at once.
            _listView.ListViewItemSorter = new ListComparer( e.Column, _columnSortStates[ e.Column ] );
        }

	}
}
