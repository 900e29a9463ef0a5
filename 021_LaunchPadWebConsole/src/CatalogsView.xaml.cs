/*
 * Shows catalogs fetched from the console web service in a Telerik grid, and turns drops of
 * library items or users onto a catalog row into assignment commands. Loading starts on
 * Page_Loaded: GetAllCatalogs clears the list and starts an asynchronous download, then
 * GetAllCatalogsCompleted parses the JSON, replaces Catalogs and selects the first row. Selection
 * flows through gridCatalogs_SelectionChanged into SelectedCatalog, the static selectedCatalogId
 * and the main page's detail panel. The property change it raises is what lets the edit command
 * re-check CanExecute. During a drag, oldDropItem holds the one highlighted row, and the Delete
 * key and cell double-click reuse the lazily created command objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Json;
using CyviVia.ManagementSuite.Controls.Extensions;
using LaunchPad.Common.DataContracts;
using LaunchPad.WebConsole.Commands;
using LaunchPad.WebConsole.Resources;
using Telerik.Windows.Controls.DragDrop;
using Telerik.Windows.Controls.GridView;


namespace LaunchPad.WebConsole
{
    public partial class CatalogsView : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so every instance shares it. The constructor sets it to 0, and selection changes
        /// set it to the selected catalog's ID, or -1 when nothing is selected.
        /// </summary>
        public static int selectedCatalogId { get; set; }

        /// <summary>
        /// Base URL for service calls, filled from Global.ConsoleServiceUrl in the constructor;
        /// operation names are appended directly with no separator added.
        /// </summary>
        private string servicePath = "";
        /// <summary>
        /// Fill for the row under an acceptable drag; alpha 255 makes it fully opaque.
        /// </summary>
        public Brush DropTargetHighlightBrush = new SolidColorBrush(Color.FromArgb(255, 253, 198, 113));
        public Brush WhiteBackgroundBrush = new SolidColorBrush(Colors.White);
        public Brush TransparentBackgroundBrush = new SolidColorBrush(Colors.Transparent);

        /// <summary>
        /// The single row currently painted with DropTargetHighlightBrush, or null; kept so the
        /// highlight can be removed when the drag moves to another row or ends.
        /// </summary>
        GridViewRow oldDropItem = null;
        ObservableCollection<Catalog> catalogs = new ObservableCollection<Catalog>();

        public const string SelectedCatalogPropertyName = "SelectedCatalog";
        public const string CatalogsPropertyName = "Catalogs";
        /// <summary>
        /// Backing field for SelectedCatalog; only the setter raises the change notification that
        /// EditCatalogCommand listens for.
        /// </summary>
        Catalog selectedCatalog = null;

        public CatalogsView()
        {
            InitializeComponent();
            
            // Without AllowDrop the drag-and-drop manager would not raise the query and info
            // handlers registered next for this grid.
            gridCatalogs.SetValue(RadDragAndDropManager.AllowDropProperty, true);
            RadDragAndDropManager.AddDropQueryHandler(gridCatalogs, gridCatalogs_OnDropQuery);
            RadDragAndDropManager.AddDropInfoHandler(gridCatalogs, gridCatalogs_OnDropInfo);
            servicePath = Global.ConsoleServiceUrl;

            gridCatalogs.KeyUp += DataGridKeyUp;
            // The final true subscribes even to events already marked handled, so double-clicks
            // still arrive if the grid handles them first.
            gridCatalogs.AddHandler(GridViewCell.CellDoubleClickEvent, new EventHandler<Telerik.Windows.RadRoutedEventArgs>(GridCatalogsOnCellDoubleClick), true);

            selectedCatalogId = 0;

            // The view binds to itself, so XAML bindings reach Catalogs, SelectedCatalog and the
            // command properties.
            DataContext = this;
        }

        public Catalog SelectedCatalog
        {
            get
            {
                return selectedCatalog;
            }

            set
            {
                // Reference comparison; setting the same catalog again raises no notification, so
                // commands are not re-queried needlessly.
                if (selectedCatalog == value)
                {
                    return;
                }
                selectedCatalog = value;
                RaisePropertyChanged(SelectedCatalogPropertyName);
            }
        }

        public ObservableCollection<Catalog> Catalogs
        {
            get
            {
                return catalogs;
            }

            set
            {
                if (catalogs == value)
                {
                    return;
                }
                // The whole collection is replaced rather than refilled, so the notification is
                // what makes the grid's binding switch to the new instance.
                catalogs = value;
                RaisePropertyChanged(CatalogsPropertyName);
            }
        }

        #region Event Handlers

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Keeps the designer from calling the web service.
            if (!Global.IsInDesignMode)
            {
                GetAllCatalogs();
            }
        }

        private void GridCatalogsOnCellDoubleClick(object sender, Telerik.Windows.RadRoutedEventArgs args)
        {
            // Only double-clicks that start on a cell open the editor; going through CanExecute
            // means nothing opens when no catalog is selected.
            if (args.OriginalSource is GridViewCell == false)
            {
                return;
            }

            if (EditCatalogCommand.CanExecute(null))
            {
                EditCatalogCommand.Execute(null);
            }
        }

        private void gridCatalogs_SelectionChanged(object sender, Telerik.Windows.Controls.SelectionChangeEventArgs e)
        {
            // Reads the grid's own selection rather than the event args, which is why the drop
            // completion handlers can call this with null args.
            Catalog selected = gridCatalogs.SelectedItem as Catalog;
            SelectedCatalog = selected;
            // For example, an empty grid after Catalogs.Clear gives selected == null and so -1.
            selectedCatalogId = selected != null ? selected.ID : -1;
            // If the root visual is not a MainPage, the detail panel is simply not updated.
            var main = Application.Current.RootVisual as MainPage;
            if (main != null)
            {
                main.CatalogsDetail.SelectedCatalog = selected;
            }
        }

        private void ContextMenuOpened(object sender, RoutedEventArgs e)
        {
            var menu = (Telerik.Windows.Controls.RadContextMenu)sender;
            menu.HandleOpenedEvent(gridCatalogs);
        }
        #endregion

        #region Keyboard Handling

        private void DataGridKeyUp(object sender, KeyEventArgs e)
        {
            // Only Delete is handled; CanExecute decides whether anything is deleted.
            switch (e.Key)
            {
                case System.Windows.Input.Key.Delete:
                    if (DeleteCatalogCommand.CanExecute(null))
                    {
                        DeleteCatalogCommand.Execute(null);
                    }
                    break;
            }
        }
        #endregion

        #region Telerik Drag and drop handling

        /// <summary>
        /// Accepts every drop query; whether a drop is really allowed is decided row by row in
        /// gridCatalogs_OnDropInfo.
        /// </summary>
        private void gridCatalogs_OnDropQuery(object sender, DragDropQueryEventArgs e)
        {
            e.QueryResult = true;
        }

        private void gridCatalogs_OnDropInfo(object sender, DragDropEventArgs e)
        {
            // Only drags carrying a TreeViewDragCue get feedback; other drags return early and
            // leave e unhandled.
            var dragCue = e.Options.DragCue as Telerik.Windows.Controls.TreeView.TreeViewDragCue;
            if (dragCue == null)
            {
                return;
            }
            var destination = e.Options.Destination as GridViewRow;
            if (destination == null)
            {
                MarkDropImpossible(dragCue);
                return;
            }
            var destinationRow = (e.Options.Destination as GridViewRow);
            // A row whose DataContext is not a Catalog, such as a non-data row, cannot take a
            // drop.
            if ((destinationRow.DataContext is Catalog) == false)
            {
                MarkDropImpossible(dragCue);
                return;
            }
            Catalog destinationCatalog = destinationRow.DataContext as Catalog;

            switch (e.Options.Status)
            {
                case Telerik.Windows.Controls.DragDrop.DragStatus.DropComplete:
                    // The highlight is cleared first; then the payload type chooses the command.
                    // Other payload types do nothing.
                    RemoveDropTargetHighlight();

                    if (e.Options.Payload is LibraryDragPayload)
                    {
                        var payload = e.Options.Payload as LibraryDragPayload;
                        // A library payload with no selected contents runs no command but still
                        // selects the row below.
                        if (payload.SelectedContents.Count() > 0)
                        {
                            DropLibraryItemCommand command = new DropLibraryItemCommand(destinationCatalog, payload);
                            // The completion handler reruns the selection logic so the detail
                            // panel reflects the new assignment.
                            command.DropLibraryItemCompleted += CommandDropLibraryItemCompleted;
                            if (command.CanExecute(null))
                            {
                                command.Execute(null);
                            }
                        }
                        // Selecting the row raises SelectionChanged, which updates
                        // SelectedCatalog, selectedCatalogId and the detail panel to the drop
                        // target.
                        destinationRow.IsSelected = true;
                    }
                    else if (e.Options.Payload is List<User>)
                    {
                        List<User> payload = e.Options.Payload as List<User>;
                        DropUserCommand command = new DropUserCommand(destinationCatalog, payload);
                        command.DropUserCompleted += CommandDropUserCompleted;
                        if (command.CanExecute(null))
                        {
                            command.Execute(null);
                        }
                        destinationRow.IsSelected = true;
                    }
                    break;
                case Telerik.Windows.Controls.DragDrop.DragStatus.DropPossible:
                    // IsDropPossible also writes the cue's action text. For example, dragging one
                    // user named Ann onto catalog Sales formats the single-user template with Ann
                    // and Sales.
                    if (Utils.IsDropPossible(dragCue, e.Options.Payload, destinationCatalog.Name) == false)
                    {
                        MarkDropImpossible(dragCue);
                        return;
                    }
                    dragCue.IsDropPossible = true;
                    AddDropTargetHighlight(destinationRow);
                    break;
                case Telerik.Windows.Controls.DragDrop.DragStatus.DropImpossible:
                    // The action text is cleared here, unlike in MarkDropImpossible, which leaves
                    // it as is.
                    dragCue.IsDropPossible = false;
                    dragCue.DragActionContent = null;
                    RemoveDropTargetHighlight();
                    break;
                default:
                    RemoveDropTargetHighlight();
                    break;

            }
            // Marks the drop info as handled for every status that reaches this point.
            e.Handled = true;
        }

        private void MarkDropImpossible(Telerik.Windows.Controls.TreeView.TreeViewDragCue cue)
        {
            cue.IsDropPossible = false;
            RemoveDropTargetHighlight();
        }

        #endregion

        /// <summary>
        /// Puts a transparent background back on the last highlighted row and forgets it; does
        /// nothing when no row is highlighted.
        /// </summary>
        private void RemoveDropTargetHighlight()
        {
            if (oldDropItem == null)
            {
                return;
            }
            oldDropItem.Background = TransparentBackgroundBrush;
            oldDropItem = null;
        }

        private void AddDropTargetHighlight(GridViewRow destinationRow)
        {
            // Clearing first keeps at most one row highlighted as the drag moves from row to row.
            RemoveDropTargetHighlight();
            if (destinationRow == null)
            {
                return;
            }
            oldDropItem = destinationRow;
            destinationRow.Background = DropTargetHighlightBrush;
        }
        #region Commands

        public void Refresh()
        {
            GetAllCatalogs();
        }

        /// <summary>
        /// The result arrives later in GetAllCatalogsCompleted; the list is emptied now so old rows
        /// do not show while loading.
        /// </summary>
        private void GetAllCatalogs()
        {
            ShowLoading();
            this.Catalogs.Clear();
            string url = servicePath + "GetAllCatalogs";
            var webclient = new WebClient();
            // Sends the current user's credentials with the request.
            webclient.UseDefaultCredentials = true;
            webclient.DownloadStringCompleted += GetAllCatalogsCompleted;
            webclient.DownloadStringAsync(new Uri(url));
        }

        private void GetAllCatalogsCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // On a transport failure the no-results text and an error dialog are shown, and the
            // current list stays empty.
            if (e.Error != null)
            {
                HideLoading();
                tbNoResultsFound.Visibility = Visibility.Visible;
                Utils.ShowError(MobilityWebConsoleStringResources.ErrorTitle, MobilityWebConsoleStringResources.UnableToReadCatalogsError, e.Error);
                return;
            }

            try
            {
                // Expects a JSON object whose GetAllCatalogsResult member is an array; any other
                // root type or member type fails the cast and ends in the catch below.
                JsonObject resObj = (JsonObject)JsonValue.Parse(e.Result);
                JsonArray result = (JsonArray)resObj["GetAllCatalogsResult"];
                if (result == null)
                {
                    HideLoading();
                    tbNoResultsFound.Visibility = Visibility.Visible;
                    return;
                }
                // The array is turned back into text and read with DataContractJsonSerializer, so
                // Catalog's data contract decides the field mapping.
                string temp = result.ToString();
                MemoryStream memoryStream = new MemoryStream(Encoding.Unicode.GetBytes(temp));
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(List<Catalog>));
                var obj2 = ser.ReadObject(memoryStream);
                List<Catalog> cats = obj2 as List<Catalog>;
                // Going through the property setter raises the Catalogs notification for the grid
                // binding.
                Catalogs = new ObservableCollection<Catalog>(cats);

                var catRows = gridCatalogs.Items;
                // Picking the first row triggers gridCatalogs_SelectionChanged, so the detail
                // panel and selectedCatalogId follow the new data.
                if (catRows.Count > 0)
                {
                    this.gridCatalogs.SelectedItem = catRows[0];
                }
            }
            catch (Exception ex)
            {
                Utils.ShowError(MobilityWebConsoleStringResources.ErrorTitle, MobilityWebConsoleStringResources.UnableToReadCatalogsError, ex);
            }
            finally
            {
                // The loading panel is hidden after success, parse failure and the null-result
                // path alike.
                HideLoading();
            }
        }

        /// <summary>
        /// Each command is created on first access and then reused, so EditCatalogCommand's
        /// constructor subscribes to PropertyChanged only once.
        /// </summary>
        public ICommand AddCatalogCommand
        {
            get
            {
                return addCatalogCommand ?? (addCatalogCommand = new AddCatalogCommand(this));
            }
        }
        private ICommand addCatalogCommand;

        public ICommand EditCatalogCommand
        {
            get
            {
                return editCatalogCommand ?? (editCatalogCommand = new EditCatalogCommand(this));
            }
        }
        private ICommand editCatalogCommand;

        public ICommand DeleteCatalogCommand
        {
            get
            {
                return deleteCatalogCommand ?? (deleteCatalogCommand = new DeleteCatalogCommand(this));
            }
        }
        private ICommand deleteCatalogCommand;

        public ICommand RefreshCatalogCommand
        {
            get
            {
                return refreshCatalogCommand ?? (refreshCatalogCommand = new RefreshCatalogCommand(this));
            }
        }
        private ICommand refreshCatalogCommand;

        /// <summary>
        /// Reruns the selection handler with null args; it reads the grid's selection, so the args
        /// are not needed.
        /// </summary>
        private void CommandDropLibraryItemCompleted(object sender, EventArgs e)
        {
            gridCatalogs_SelectionChanged(sender, null);
        }

        private void CommandDropUserCompleted(object sender, EventArgs e)
        {
            gridCatalogs_SelectionChanged(sender, null);
        }

        #endregion

        #region Progress Indicator
        /// <summary>
        /// Starting a load also hides any no-results text left from an earlier failed load.
        /// </summary>
        private void ShowLoading()
        {
            tbStatusPanel.Visibility = System.Windows.Visibility.Visible;
            tbNoResultsFound.Visibility = System.Windows.Visibility.Collapsed;
        }
        private void HideLoading()
        {
            tbStatusPanel.Visibility = System.Windows.Visibility.Collapsed;
        }
        #endregion
        #region INotifyPropertyChanged Interface

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion


        /// <summary>
        /// Hit-tests pt in grid coordinates. If nothing, or no cell, is under the point, the
        /// outputs stay -1, -1 and null. Otherwise the last DataGridRow hit supplies rowIndex and
        /// dataContext, and colIndex keeps -1.
        /// </summary>
        private void GetGridRowColumnIndex(Point pt, DataGrid grid, out int rowIndex, out int colIndex, out object dataContext)
        {
            rowIndex = -1;
            colIndex = -1;
            dataContext = null;

            var uiElement = (VisualTreeHelper.FindElementsInHostCoordinates(pt, grid));
            if (uiElement == null || uiElement.Count() == 0) { return; }


            var gridRows = uiElement.Where(gridRow => gridRow is DataGridRow).Select(gridRow => gridRow as DataGridRow);
            var gridCells = uiElement.Where(gridCell => gridCell is DataGridCell).Select(gridCell => gridCell as DataGridCell);
            var gridCellList = gridCells.ToList();
            if (gridCellList.Count == 0)
            {
                return;
            }

            foreach (DataGridRow gridRow in gridRows)
            {
                dataContext = gridRow.DataContext;
                rowIndex = gridRow.GetIndex();
            }

        }
    }
}
