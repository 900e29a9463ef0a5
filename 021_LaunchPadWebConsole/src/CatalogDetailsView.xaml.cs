/*
 * Shows one catalog in a tabbed view and lets the user add or remove its content and users.
 * Setting SelectedCatalog calls Refresh. Refresh fills the name and description at once, then
 * starts two independent asynchronous HTTP requests: one returns the content list, which is split
 * into All, Apps, Docs and Links collections, and the other returns the catalog's users. The
 * control is its own DataContext, so XAML binds to the collection properties, and each replaced
 * collection raises PropertyChanged. Grid selections are copied into SelectedLibraryItems or
 * SelectedUsers for the delete commands, which get this view. A completed drop runs a drop command
 * and then calls Refresh again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Json;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using LaunchPad.Common.DataContracts;
using LaunchPad.WebConsole.Commands;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.DragDrop;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.TreeView;

namespace LaunchPad.WebConsole
{
	public partial class CatalogDetailsView : UserControl, INotifyPropertyChanged
	{
		#region Instance Variables

		/// <summary>
		/// Base service URL. Endpoint names are appended straight after it, so it must already end
		/// with whatever separator the service expects.
		/// </summary>
		string servicePath = "";
		/// <summary>
		/// Index of the tab that Page_Loaded selects in contentsTab.
		/// </summary>
		int tabID;
		/// <summary>
		/// Tab header pattern "text (count)". For example, a header text H and a count of 3 give "H
		/// (3)".
		/// </summary>
		string tabHeaderFormat = "{0} ({1})";
		MainPage mainpage;

		/// <summary>
		/// Backing field for SelectedCatalog. Assign through the property so that Refresh runs.
		/// </summary>
		Catalog selectedCatalog;
		/// <summary>
		/// Selection in whichever content grid is visible, or null when nothing is selected; the
		/// grid selection handlers rebuild it.
		/// </summary>
		ObservableCollection<ContentInDetailView> selectedLibraryItems;
		ObservableCollection<User> selectedUsers;

		/// <summary>
		/// Created lazily by DeleteCatalogLibraryItemCommand and then reused, so every Delete
		/// keypress uses the same command instance.
		/// </summary>
		ICommand deleteCatalogLibraryItemCommand;
		ICommand deleteCatalogUsersCommand;
		#endregion
		
		#region Constructor
		public CatalogDetailsView()
		{
			InitializeComponent();
			servicePath = Global.ConsoleServiceUrl;
			// The view binds to itself, so XAML bindings resolve against the properties below and
			// listen to this class's PropertyChanged.
			DataContext = this;

			// All four content grids share one Delete-key handler; the users grid has its own,
			// because users and library items are removed by different commands.
			gridAll.KeyUp += LibraryItemDataGridKeyUp;
			gridApps.KeyUp += LibraryItemDataGridKeyUp;
			gridDocs.KeyUp += LibraryItemDataGridKeyUp;
			gridLinks.KeyUp += LibraryItemDataGridKeyUp;
			gridUsers.KeyUp += UsersDataGridKeyUp;

			// Registered on the layout root, so drags dropped anywhere on the view reach
			// OnDropQuery and OnDropInfo.
			RadDragAndDropManager.AddDropQueryHandler(LayoutRootDetails, OnDropQuery);
			RadDragAndDropManager.AddDropInfoHandler(LayoutRootDetails, OnDropInfo);

			// No catalog has been assigned yet, so this call takes Refresh's empty branch and sets
			// every tab header to a count of 0.
			Refresh();
		}

		#endregion

		#region Event Handlers
		void Page_Loaded(object sender, RoutedEventArgs e)
		{
			mainpage = Application.Current.RootVisual as MainPage;
			// The tab can only be selected once the visual tree has loaded, which is why this
			// happens here and not in the constructor.
			contentsTab.SelectedIndex = tabID;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Every assignment, including one of the same catalog, triggers a full reload from the
		/// service.
		/// </summary>
		public Catalog SelectedCatalog 
		{
			get
			{
				return selectedCatalog;
			}
			set
			{
				selectedCatalog = value;
				Refresh();
			}
		}

		public CatalogInfo SelectedCatalogInfo { get; set; }		
		public int TabID { get { return tabID; } set { tabID = value; } }		
		public ObservableCollection<ContentInDetailView> SelectedLibraryItems
		{
			get
			{
				return selectedLibraryItems;
			}
			set
			{
				// Raises PropertyChanged only when a different collection instance is assigned.
				// Assigning the same instance again does nothing, and item changes inside the
				// collection are reported by ObservableCollection itself.
				if (selectedLibraryItems == value)
				{
					return;
				}

				selectedLibraryItems = value;

				RaisePropertyChanged(SelectedLibraryItemsPropertyName);
			}
		}		
		public ObservableCollection<User> SelectedUsers
		{
			get
			{
				return selectedUsers;
			}
			set
			{
				if (selectedUsers == value)
				{
					return;
				}

				selectedUsers = value;

				RaisePropertyChanged(SelectedUsersPropertyName);
			}
		}		
		
		public const string SelectedLibraryItemsPropertyName = "SelectedLibraryItems";
		public const string SelectedUsersPropertyName = "SelectedUsers";
		#region
		/// <summary>
		/// The General tab's grid (gridAll) shows every item in the catalog, whatever its type.
		/// </summary>
		ObservableCollection<ContentInDetailView> allContent = new ObservableCollection<ContentInDetailView>();
		public const string AllContentPropertyName = "AllContent";
		public ObservableCollection<ContentInDetailView> AllContent
		{
			get
			{
				return allContent;
			}
			set
			{
				if (allContent == value)
				{
					return;
				}

				allContent = value;

				RaisePropertyChanged(AllContentPropertyName);
			}
		}
		#endregion
		#region
		ObservableCollection<ContentInDetailView> appsContent = new ObservableCollection<ContentInDetailView>();
		public const string AppsContentPropertyName = "AppsContent";
		public ObservableCollection<ContentInDetailView> AppsContent
		{
			get
			{
				return appsContent;
			}
			set
			{
				if (appsContent == value)
				{
					return;
				}

				appsContent = value;

				RaisePropertyChanged(AppsContentPropertyName);
			}
		}
		#endregion
		#region
		ObservableCollection<ContentInDetailView> docsContent = new ObservableCollection<ContentInDetailView>();
		public const string DocsContentPropertyName = "DocsContent";
		public ObservableCollection<ContentInDetailView> DocsContent
		{
			get
			{
				return docsContent;
			}
			set
			{
				if (docsContent == value)
				{
					return;
				}

				docsContent = value;

				RaisePropertyChanged(DocsContentPropertyName);
			}
		}
		#endregion
		#region
		ObservableCollection<ContentInDetailView> linksContent = new ObservableCollection<ContentInDetailView>();
		public const string LinksContentPropertyName = "LinksContent";
		public ObservableCollection<ContentInDetailView> LinksContent
		{
			get
			{
				return linksContent;
			}
			set
			{
				if (linksContent == value)
				{
					return;
				}

				linksContent = value;

				RaisePropertyChanged(LinksContentPropertyName);
			}
		}
		#endregion
		#region
		ObservableCollection<User> usersContent = new ObservableCollection<User>();		
		public const string UsersContentPropertyName = "UsersContent";
		public ObservableCollection<User> UsersContent
		{
			get
			{
				return usersContent;
			}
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
		#endregion
		#endregion

		#region Public Methods
		/// <summary>
		/// Reloads the whole view for the current SelectedCatalog. Selections are cleared first so
		/// that no delete command acts on items from a previous catalog.
		/// </summary>
		public void Refresh()
		{
			SelectedUsers = null;
			SelectedLibraryItems = null;
			
			if (SelectedCatalog != null)
			{
				// Runs synchronously. The next two calls only start requests, and their results
				// arrive later in any order; each completion handler writes only its own
				// collections and tab headers.
				GetCatalogGeneralInfo();
				GetContentDetails();
				GetCatalogWithContents();
			}
			else
			{
				#region Clear when no catalog selected
				// No catalog is selected: every text and collection is emptied and every header
				// reads zero, so nothing from the last catalog is left on screen.
				textCatalogDetailsTitle.Text = string.Empty;
				textCatalogDescription.Text = string.Empty;					
				AllContent.Clear();
				AppsContent.Clear();
				DocsContent.Clear();
				LinksContent.Clear();
				UsersContent.Clear();

				GeneralTabText.Text = string.Format(tabHeaderFormat, LaunchPad.WebConsole.Resources.MobilityWebConsoleStringResources.CatalogDetailsGeneralHeader, 0);
				AppsTabText.Text = string.Format(tabHeaderFormat, LaunchPad.WebConsole.Resources.MobilityWebConsoleStringResources.CatalogDetailsAppsHeader, 0);
				DocsTabText.Text = string.Format(tabHeaderFormat, LaunchPad.WebConsole.Resources.MobilityWebConsoleStringResources.CatalogDetailsDocsHeader, 0);
				LinksTabText.Text = string.Format(tabHeaderFormat, LaunchPad.WebConsole.Resources.MobilityWebConsoleStringResources.CatalogDetailsLinksHeader, 0);
				UsersTabText.Text = string.Format(tabHeaderFormat, LaunchPad.WebConsole.Resources.MobilityWebConsoleStringResources.CatalogDetailsUsersHeader, 0);
				#endregion
			}
		}

		#endregion

		/// <summary>
		/// Only Delete does anything. The command is run only if CanExecute allows it, and both are
		/// passed null, so the command must find its targets through this view.
		/// </summary>
		void LibraryItemDataGridKeyUp(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Delete:
					{
						if (DeleteCatalogLibraryItemCommand.CanExecute(null))
						{
							DeleteCatalogLibraryItemCommand.Execute(null);
						}

						break;
					}

				default:
					{
						break;
					}
			}
		}
		/// <summary>
		/// Same as LibraryItemDataGridKeyUp, but for the users grid, and it uses the user delete
		/// command.
		/// </summary>
		void UsersDataGridKeyUp(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Delete:
					{
						if (DeleteCatalogUsersCommand.CanExecute(null))
						{
							DeleteCatalogUsersCommand.Execute(null);
						}

						break;
					}

				default:
					{
						break;
					}
			}
		}

		void GetCatalogGeneralInfo()
		{
			textCatalogDetailsTitle.Text = SelectedCatalog.Name;
			textCatalogDescription.Text = SelectedCatalog.Description;
		}
		
		/// <summary>
		/// The lists are emptied before the request starts, so the grids show nothing until
		/// GetContentDetailsCompleted puts in the new collections.
		/// </summary>
		void GetContentDetails()
		{
			AllContent.Clear();
			AppsContent.Clear();
			DocsContent.Clear();
			LinksContent.Clear();

			// contentType is left empty in the query, and the response is split by type on the
			// client.
			string url = servicePath + "GetContentsByCatalogIdAndContentType?catalogId=" + SelectedCatalog.ID + "&contentType=";
			WebClient webClient = new WebClient();
			// The request carries the browser user's default credentials.
			webClient.UseDefaultCredentials = true;
			webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(GetContentDetailsCompleted);
			webClient.DownloadStringAsync(new Uri(url));
		}

		/// <summary>
		/// Runs when the content request completes. A transport error or any parse failure shows
		/// the same "unable to read catalog" error and leaves the collections empty.
		/// </summary>
		void GetContentDetailsCompleted(object sender, DownloadStringCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				Utils.ShowError(LaunchPad.WebConsole.Resources.MobilityWebConsoleStringResources.ErrorTitle, LaunchPad.WebConsole.Resources.MobilityWebConsoleStringResources.UnableToReadCatalogError, e.Error);
				return;
			}
			try
			{
				JsonObject jsonprofile = (JsonObject)JsonValue.Parse(e.Result);
				// The response is a JSON object whose only property read here is the result array,
				// named after the service method.
				JsonArray jsonresults = (JsonArray)jsonprofile["GetContentsByCatalogIdAndContentTypeResult"];
				string jsonString = jsonresults.ToString();

				// The array is serialized back to text and read again with
				// DataContractJsonSerializer, so each element becomes a ContentInDetailView
				// through its data contract.
				MemoryStream stream = new MemoryStream(Encoding.Unicode.GetBytes(jsonString));
				DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(List<ContentInDetailView>));
				List<ContentInDetailView> contents = ser.ReadObject(stream) as List<ContentInDetailView>;

				// Assigning new collections, rather than filling the existing ones, raises
				// PropertyChanged so the bindings pick up the new instances.
				AllContent = new ObservableCollection<ContentInDetailView>(contents);
				AppsContent = new ObservableCollection<ContentInDetailView>(FilterContentsByType(contents, GroupType.Application));
				DocsContent = new ObservableCollection<ContentInDetailView>(FilterContentsByType(contents, GroupType.Document));
				LinksContent = new ObservableCollection<ContentInDetailView>(FilterContentsByType(contents, GroupType.Link));

				// The General count is the total, so an item whose Type matches none of the three
				// groups is counted here but appears in no other tab.
				GeneralTabText.Text = string.Format(tabHeaderFormat, LaunchPad.WebConsole.Resources.MobilityWebConsoleStringResources.CatalogDetailsGeneralHeader, AllContent.Count);
				AppsTabText.Text = string.Format(tabHeaderFormat, LaunchPad.WebConsole.Resources.MobilityWebConsoleStringResources.CatalogDetailsAppsHeader, AppsContent.Count);
				DocsTabText.Text = string.Format(tabHeaderFormat, LaunchPad.WebConsole.Resources.MobilityWebConsoleStringResources.CatalogDetailsDocsHeader, DocsContent.Count);
				LinksTabText.Text = string.Format(tabHeaderFormat, LaunchPad.WebConsole.Resources.MobilityWebConsoleStringResources.CatalogDetailsLinksHeader, LinksContent.Count);
			}
			catch (Exception ex)
			{
				Utils.ShowError(LaunchPad.WebConsole.Resources.MobilityWebConsoleStringResources.ErrorTitle, LaunchPad.WebConsole.Resources.MobilityWebConsoleStringResources.UnableToReadCatalogError, ex);
			}
		}

		/// <summary>
		/// Shows the "On" image for the selected tab and the "Normal" image for all others.
		/// </summary>
		void ContentsTabSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (contentsTab == null || contentsTab.SelectedItem == null)
			{
				return;
			}

			#region General Tab selected
			if (contentsTab.SelectedItem == GeneralTab)
			{
				GeneralTabImage.Source = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/GeneralOn.png", UriKind.Relative));
				AppsTabImage.Source = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/AppsNormal.png", UriKind.Relative));
				DocsTabImage.Source = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/DocsNormal.png", UriKind.Relative));
				LinksTabImage.Source = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/LinksNormal.png", UriKind.Relative));
				UsersTabImage.Source = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/UsersNormal.png", UriKind.Relative));

				// Runs the visible grid's selection handler so that SelectedLibraryItems follows
				// the grid now shown, not one that is hidden. The handlers ignore their arguments,
				// so passing null is enough.
				GridAllSelectionChanged(null, null);
			}
			#endregion

			#region Apps Tab selected
			else if (contentsTab.SelectedItem == AppsTab)
			{
				GeneralTabImage.Source = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/GeneralNormal.png", UriKind.Relative));
				AppsTabImage.Source = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/AppsOn.png", UriKind.Relative));
				DocsTabImage.Source = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/DocsNormal.png", UriKind.Relative));
				LinksTabImage.Source = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/LinksNormal.png", UriKind.Relative));
				UsersTabImage.Source = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/UsersNormal.png", UriKind.Relative));

				GridAppsSelectionChanged(null, null);
			}
			#endregion

			#region Documents Tab selected
			else if (contentsTab.SelectedItem == DocsTab)
			{
				GeneralTabImage.Source = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/GeneralNormal.png", UriKind.Relative));
				AppsTabImage.Source = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/AppsNormal.png", UriKind.Relative));
				DocsTabImage.Source = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/DocsOn.png", UriKind.Relative));
				LinksTabImage.Source = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/LinksNormal.png", UriKind.Relative));
				UsersTabImage.Source = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/UsersNormal.png", UriKind.Relative));

				GridDocsSelectionChanged(null, null);
			}
			#endregion

			#region Links Tab selected
			else if (contentsTab.SelectedItem == LinksTab)
			{
				GeneralTabImage.Source = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/GeneralNormal.png", UriKind.Relative));
				AppsTabImage.Source = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/AppsNormal.png", UriKind.Relative));
				DocsTabImage.Source = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/DocsNormal.png", UriKind.Relative));
				LinksTabImage.Source = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/LinksOn.png", UriKind.Relative));
				UsersTabImage.Source = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/UsersNormal.png", UriKind.Relative));

				GridLinksSelectionChanged(null, null);
			}
			#endregion

			#region Users Tab selected
			else if (contentsTab.SelectedItem == UsersTab)
			{
				GeneralTabImage.Source = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/GeneralNormal.png", UriKind.Relative));
				AppsTabImage.Source = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/AppsNormal.png", UriKind.Relative));
				DocsTabImage.Source = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/DocsNormal.png", UriKind.Relative));
				LinksTabImage.Source = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/LinksNormal.png", UriKind.Relative));
				UsersTabImage.Source = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/UsersOn.png", UriKind.Relative));
				
			}
			#endregion
		}
		
		/// <summary>
		/// Starts the second request, for the catalog record, which includes its assigned users.
		/// The old info and users are cleared first.
		/// </summary>
		void GetCatalogWithContents()
		{
			SelectedCatalogInfo = null;
			UsersContent.Clear();

			// Unlike the content request, this URL is a path with the catalog ID at the end rather
			// than a query string.
			string url = servicePath + "LaunchPad/catalog/" + SelectedCatalog.ID;
			WebClient webClient = new WebClient();
			webClient.UseDefaultCredentials = true;
			webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(GetCatalogWithContentsCompleted);
			webClient.DownloadStringAsync(new Uri(url));
		}

		/// <summary>
		/// Runs when the catalog request completes. The whole response is deserialized into a
		/// CatalogInfo, and only its Users fill the users tab and header.
		/// </summary>
		void GetCatalogWithContentsCompleted(object sender, DownloadStringCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				Utils.ShowError(LaunchPad.WebConsole.Resources.MobilityWebConsoleStringResources.ErrorTitle, LaunchPad.WebConsole.Resources.MobilityWebConsoleStringResources.UnableToReadCatalogError, e.Error);
				return;
			}
			try
			{
				JsonObject jsonprofile = (JsonObject)JsonValue.Parse(e.Result);
				string jsonString = jsonprofile.ToString();

				MemoryStream stream = new MemoryStream(Encoding.Unicode.GetBytes(jsonString));
				DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(CatalogInfo));
				SelectedCatalogInfo = ser.ReadObject(stream) as CatalogInfo;

				// If the cast gives null, the users tab stays empty and its header keeps its
				// earlier text.
				if (SelectedCatalogInfo != null)
				{
					// If Users is null, the ObservableCollection constructor throws
					// ArgumentNullException, and the catch below reports it as an unreadable
					// catalog.
					UsersContent = new ObservableCollection<User>(SelectedCatalogInfo.Users);
					UsersTabText.Text = string.Format(tabHeaderFormat, LaunchPad.WebConsole.Resources.MobilityWebConsoleStringResources.CatalogDetailsUsersHeader, UsersContent.Count);
				}
			}
			catch (Exception ex)
			{
				Utils.ShowError(LaunchPad.WebConsole.Resources.MobilityWebConsoleStringResources.ErrorTitle, LaunchPad.WebConsole.Resources.MobilityWebConsoleStringResources.UnableToReadCatalogError, ex);
			}
		}

		/// <summary>
		/// Keeps the items whose Type string exactly equals the enum member's name
		/// (case-sensitive), in their original order. For example, GroupType.Document keeps only
		/// items with Type "Document". An item with a null Type throws, and the caller's catch
		/// reports it.
		/// </summary>
		List<ContentInDetailView> FilterContentsByType(List<ContentInDetailView> contents, GroupType type)
		{
			List<ContentInDetailView> fileredContents = new List<ContentInDetailView>();
			foreach (ContentInDetailView cidv in contents)
			{
				if (cidv.Type.Equals(type.ToString()))
				{
					fileredContents.Add(cidv);
				}
			}

			return fileredContents;
		}

		/// <summary>
		/// Copies the grid's current selection into a new collection, or sets null when nothing is
		/// selected, so the delete command sees either null or at least one item.
		/// </summary>
		void GridAllSelectionChanged(object sender, SelectionChangeEventArgs e)
		{
			var items = from cidv 
						in gridAll.SelectedItems.Cast<ContentInDetailView>() 
						select cidv;
			SelectedLibraryItems = (items.Count() > 0) ? new ObservableCollection<ContentInDetailView>(items) : null;
		}
		void GridAppsSelectionChanged(object sender, SelectionChangeEventArgs e)
		{
			var items = from cidv 
						in gridApps.SelectedItems.Cast<ContentInDetailView>() 
						select cidv;
			SelectedLibraryItems = (items.Count() > 0) ? new ObservableCollection<ContentInDetailView>(items) : null;
		}
		void GridDocsSelectionChanged(object sender, SelectionChangeEventArgs e)
		{
			var items = from cidv 
						in gridDocs.SelectedItems.Cast<ContentInDetailView>() 
						select cidv;
			SelectedLibraryItems = (items.Count() > 0) ? new ObservableCollection<ContentInDetailView>(items) : null;
		}
		void GridLinksSelectionChanged(object sender, SelectionChangeEventArgs e)
		{
			var items = from cidv 
						in gridLinks.SelectedItems.Cast<ContentInDetailView>() 
						select cidv;
			SelectedLibraryItems = (items.Count() > 0) ? new ObservableCollection<ContentInDetailView>(items) : null;
		}

		/// <summary>
		/// Same pattern for the users grid. The result goes to SelectedUsers, which the user delete
		/// command depends on.
		/// </summary>
		void GridUsersSelectionChanged(object sender, SelectionChangeEventArgs e)
		{
			var items = from cidv
						in gridUsers.SelectedItems.Cast<User>()
						select cidv;
			SelectedUsers = (items.Count() > 0) ? new ObservableCollection<User>(items) : null;
		}

		#region Command Implementation

		/// <summary>
		/// Created on first use with a reference to this view and then cached in the backing field.
		/// </summary>
		public ICommand DeleteCatalogLibraryItemCommand
		{
			get
			{
				return deleteCatalogLibraryItemCommand ?? (deleteCatalogLibraryItemCommand = new DeleteCatalogLibraryItemCommand(this));
			}
		}

		public ICommand DeleteCatalogUsersCommand
		{
			get
			{
				return deleteCatalogUsersCommand ?? (deleteCatalogUsersCommand = new DeleteCatalogUsersCommand(this));
			}
		}

		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;
		#endregion
		/// <summary>
		/// Copy-free null check before raising: when no binding has subscribed, nothing is raised.
		/// </summary>
		public void RaisePropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#region IDropTarget Members
		/// <summary>
		/// Accepts every drop query, so OnDropInfo always receives the drag statuses and makes the
		/// real decision.
		/// </summary>
		public void OnDropQuery(object sender, DragDropQueryEventArgs e)
		{
			e.QueryResult = true;
		}
		/// <summary>
		/// Drop feedback and drop handling. Only drags showing a TreeViewDragCue are handled, and
		/// when no catalog is selected every drop is refused and its action text cleared.
		/// </summary>
		public void OnDropInfo(object sender, DragDropEventArgs e)
		{
			var cue = e.Options.DragCue as TreeViewDragCue;
			if (cue == null)
			{
				return;
			}
			if (this.SelectedCatalog == null)
			{
				cue.IsDropPossible = false;
				cue.DragActionContent = null;
				e.Handled = true;
				return;
			}

			switch (e.Options.Status)
			{
				#region Drop
				case DragStatus.DropComplete:
					{
						// Library items are added only when the payload has at least one selected
						// content. An empty payload is ignored without a message.
						if (e.Options.Payload is LibraryDragPayload)
						{
							LibraryDragPayload payload = e.Options.Payload as LibraryDragPayload;
							if (payload.SelectedContents.Count() > 0)
							{
								DropLibraryItemCommand cmd = new DropLibraryItemCommand(this.SelectedCatalog, payload);
								// When the command reports completion, the view reloads so that
								// the new items and counts appear.
								cmd.DropLibraryItemCompleted += new EventHandler(CommandDropLibraryItemCompleted);

								if (cmd.CanExecute(null))
								{
									cmd.Execute(null);
								}
							}
						}
						else if (e.Options.Payload is List<User>)
						{
							List<User> users = e.Options.Payload as List<User>;

							DropUserCommand cmd = new DropUserCommand(this.SelectedCatalog, users);
							cmd.DropUserCompleted += new EventHandler(CommandDropUserCompleted);

							if (cmd.CanExecute(null))
							{
								cmd.Execute(null);
							}
						}

						break;
					}
				#endregion

				#region DropPossible
				case DragStatus.DropPossible:
					{
						// Utils.IsDropPossible decides from the cue, payload and catalog name.
						// When it refuses, the method returns early, so this event is left
						// unhandled.
						if (!Utils.IsDropPossible(cue, e.Options.Payload, this.SelectedCatalog.Name))
						{
							this.MarkDropImpossible(cue);
							return;
						}
						cue.IsDropPossible = true;
						break;
					}
				#endregion

				#region DropImpossible
				case DragStatus.DropImpossible:
					{
						cue.IsDropPossible = false;
						cue.DragActionContent = null;
						break;
					}
				#endregion
			}
			// Marks the event handled on every path that reaches the end of the switch, including
			// statuses with no case of their own.
			e.Handled = true;
		}
		/// <summary>
		/// Unlike the DropImpossible case, this leaves DragActionContent as it is and only turns
		/// off the drop indicator.
		/// </summary>
		private void MarkDropImpossible(TreeViewDragCue cue)
		{
			cue.IsDropPossible = false;
		}
		/// <summary>
		/// Reloads the whole view, including the users request, after library items are added.
		/// </summary>
		private void CommandDropLibraryItemCompleted(object sender, EventArgs e)
		{
			Refresh();
		}

		/// <summary>
		/// Reloads the whole view, including the content request, after users are added.
		/// </summary>
		private void CommandDropUserCompleted(object sender, EventArgs e)
		{
			Refresh();
		}
		#endregion
	}
}
