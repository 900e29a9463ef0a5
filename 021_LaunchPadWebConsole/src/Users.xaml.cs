/*
 * Searches directory users and groups through the console service and lets the administrator drag
 * the selected results away. Enter in the search box, or the search button, clears the list, shows
 * the status panel and sends an asynchronous GET. The completion handler deserializes the result
 * array into UsersContent, which the grid is bound to through DataContext. The drag handlers
 * package the grid selection as a List<User> payload with a cue styled for users or for groups.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Json;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using LaunchPad.Common.DataContracts;
using LaunchPad.WebConsole.Resources;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.DragDrop;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.TreeView;

namespace LaunchPad.WebConsole
{
    public partial class Users : INotifyPropertyChanged
    {
        public const string UsersContentPropertyName = "UsersContent";

        /// <summary>
        /// Setting a new collection raises PropertyChanged so that the bound grid switches to it.
        /// Clear on the current collection updates the grid directly.
        /// </summary>
        private ObservableCollection<User> usersContent = new ObservableCollection<User>();
        public ObservableCollection<User> UsersContent
        {
            get { return usersContent; }
            set
            {
                if (usersContent == value)
                {
                    return;
                }

                usersContent = value;
                RaisePropertyChanged(UsersContentPropertyName);
            }
        }

        public Users()
        {
            InitializeComponent();

            // Attached after InitializeComponent, once gridSearchUsers exists.
            RadDragAndDropManager.AddDragInfoHandler(gridSearchUsers, RadGridView_OnDragInfo);
            RadDragAndDropManager.AddDragQueryHandler(gridSearchUsers, RadGridView_OnDragQuery);

            // Needed so that the grid's {Binding UsersContent} resolves against this control.
            DataContext = this;
        }

        private void RadGridView_OnDragQuery(object sender, DragDropQueryEventArgs e)
        {
            // A press on a scrollbar refuses the drag so that scrolling still works.
            if (e.GetElement<ScrollBar>(e.Options.MouseClickPoint) != null)
            {
                e.QueryResult = false;
                return;
            }

            if (e.Options.Source is GridViewHeaderCell) return;

            // Later phases of the drag are simply accepted; the payload is built only at the
            // initial query.
            if (e.Options.Status != DragStatus.DragQuery)
            {
                e.QueryResult = true;
                return;
            }

            // With nothing selected the drag is accepted but carries no payload.
            if ((gridSearchUsers.SelectedItems == null) || (gridSearchUsers.SelectedItems.Count<=0))
            {
                e.QueryResult = true;
                return;
            }

            var paletteContent = new List<User>();
            var noUserGroups = true;

            // One group anywhere in the selection switches the cue style: two users plus one group
            // get the group cue.
            foreach (User selItem in gridSearchUsers.SelectedItems)
            {
                if (selItem.IsUserGroup)
                    noUserGroups = false;
                paletteContent.Add(selItem);
            }
            e.Options.Payload = paletteContent;

            TreeViewDragCue dragCue = new TreeViewDragCue
            {
                Style = noUserGroups ? Application.Current.Resources["UserContentsTreeViewDragCueStyle"] as Style : Application.Current.Resources["UserGroupContentsTreeViewDragCueStyle"] as Style,
                ItemsSource = paletteContent,
            };
            e.Options.DragCue = dragCue;
            e.QueryResult = true;
        }

        private void RadGridView_OnDragInfo(object sender, DragDropEventArgs e)
        {
            e.Handled = true;
        }

        private void SearchUsers()
        {
            ShowLoading();

            // Clearing first leaves the grid empty while the request runs, and it stays empty if
            // the request fails.
            UsersContent.Clear();

            // The search text is URL-encoded so that spaces and symbols survive the query string.
            string url =String.Format("{0}SearchADUser?username={1}",Global.ConsoleServiceUrl, HttpUtility.UrlEncode((string)tbSearch.Value));

            WebClient wc = new WebClient { UseDefaultCredentials = true };
            wc.DownloadStringCompleted += SearchUsersCompleted;
            wc.DownloadStringAsync(new Uri(url));
        }

        private void SearchUsersCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null )
            {
                HideLoading();
                tbNoResultsFound.Visibility = Visibility.Visible;
                Utils.ShowError(MobilityWebConsoleStringResources.ErrorTitle, MobilityWebConsoleStringResources.UnableToReadUsersError, e.Error);
            }
            else
            {
                try
                {
                    // A JSON null result leaves search null and is shown as no results. A reply
                    // that is not an object, or a result that is not an array, fails the cast and
                    // goes to the catch.
                    var json = (JsonObject)JsonValue.Parse(e.Result);
                    var search = (JsonArray)json["SearchADUserResult"];

                    if (search == null)
                    {
                        HideLoading();
                        tbNoResultsFound.Visibility = Visibility.Visible;
                        return;
                    }
                    

                    // The array is written back to text and read again with
                    // DataContractJsonSerializer to get typed User objects. That serializer
                    // detects the UTF-16 bytes.
                    var strSearch = search.ToString();
                    var memStream = new MemoryStream(Encoding.Unicode.GetBytes(strSearch));

                    var catalogInfos = new DataContractJsonSerializer(typeof(List<User>));
                    UsersContent = new ObservableCollection<User>(catalogInfos.ReadObject(memStream) as List<User>);
                    // An empty array shows the no-results text.
                    tbNoResultsFound.Visibility = UsersContent.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                }
                catch (Exception ex)
                {
                    Utils.ShowError(MobilityWebConsoleStringResources.ErrorTitle, MobilityWebConsoleStringResources.UnableToReadUsersError, ex);
                } 
                finally
                {
                    // Also runs on the early return for a null result.
                    HideLoading();
                }
            }
        }

        void ShowLoading()
        {
            tbStatusPanel.Visibility = Visibility.Visible;
            tbNoResultsFound.Visibility = Visibility.Collapsed;
        }

        void HideLoading()
        {
            tbStatusPanel.Visibility = Visibility.Collapsed;
        }

        private void SearchKeyUp(object sender, KeyEventArgs e)
        {
            if(e == null)
                return;

            switch (e.Key)
            {
                case Key.Enter:
                    // Enter reuses the button handler, which ignores its event args, so passing
                    // null is fine.
                    SearchButtonClick(this,null);
                    break;
            }
        }

        private void SearchButtonClick(object sender, RoutedEventArgs e)
        {
            SearchUsers();
        }

        #region PropertyChanged members
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
