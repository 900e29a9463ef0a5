/*
 * Loads the whole catalogue from the console service as JSON, rebuilds it into category, type and
 * content nodes bound to the tree, and tracks the current selection. Loading starts on PageLoaded
 * or Refresh: GetLibrary empties the tree and begins an asynchronous download, then
 * GetLibraryCompleted parses the reply, binds it and raises TreeViewLoaded. Selection changes fill
 * the static SelectedCategoryWithContents, SelectedGroupType and SelectedContentId, which every
 * instance shares, as well as the SelectedContent property. The drag handlers build a payload from
 * the selected node, and the commands are created on first use with this view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Json;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using LaunchPad.Common.DataContracts;
using LaunchPad.WebConsole.Commands;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.DragDrop;
using LaunchPad.WebConsole.Resources;

namespace LaunchPad.WebConsole
{
	/// <summary>
	/// Shows all the contents and categories
	/// </summary>
	public partial class CategoryContentsTreeView:  UserControl, INotifyPropertyChanged 
	{
		/// <summary>
		/// Names passed in PropertyChanged so bindings on CategoryCollection and SelectedContent
		/// refresh.
		/// </summary>
		public const string CategoryCollectionPropertyName = "CategoryCollection";
		public const string SelectedContentPropertyName = "SelectedContent";
		private ObservableCollection<OBCCategoryWithContents> categoryCollection = new ObservableCollection<OBCCategoryWithContents>();
		private Content selectedContent;
		public static OBCCategoryWithContents SelectedCategoryWithContents;
		/// <summary>
		/// GroupType cast from -1 marks that no type node or content is selected;
		/// TreeCategoriesSelectionChanged resets it to this value when a category is picked.
		/// </summary>
		public static GroupType SelectedGroupType = unchecked((GroupType)(-1));

		#region Constructor
		public CategoryContentsTreeView()
		{
			InitializeComponent();

			// Static, so creating any instance resets the selected content id shared by all
			// instances.
			SelectedContentId = -1;
			RadDragAndDropManager.AddDragInfoHandler(this.tvTreeCategories, OnDragInfo);
			RadDragAndDropManager.AddDragQueryHandler(this.tvTreeCategories, OnDragQuery);
			tvTreeCategories.KeyUp += TreeCategoriesKeyUp;
			// The XAML binds the tree's ItemsSource to CategoryCollection, so the control must be
			// its own data context.
			this.DataContext = this;
		}

		#endregion

		#region Events
		public event EventHandler TreeViewLoaded;
		#endregion

		#region Methods
		private void PageLoaded(object sender, RoutedEventArgs e)
		{
			// Skips the web request in the designer, where the service cannot be reached.
			if (!Global.IsInDesignMode)
			{
				GetLibrary();
			}
		}

		public void Refresh()
		{
			this.GetLibrary();
		}

		void TreeCategoriesKeyUp(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Delete:
					// The Delete key goes through the same command as the menu, so CanExecute
					// decides whether the current selection can be deleted.
					if (DeleteLibraryItemCommand.CanExecute(null))
						DeleteLibraryItemCommand.Execute(null);
					break;
			}
		}
		private void tvTreeCategories_ItemDoubleClick(object sender, RadRoutedEventArgs e)
		{
			RadTreeViewItem selectedItem = this.tvTreeCategories.SelectedContainer;

			Content content = selectedItem.Item as Content;
			// Only content leaves react; double-clicking a category or type node does nothing.
			if (content != null)
			{
				// Hands the refresh-details command to the edit command as its parameter.
				EditLibraryItemCommand.Execute(RefreshCatalogDetailsCommand);
			}
		}

		private void ShowLoading()
		{
			this.tbStatusPanel.Visibility = System.Windows.Visibility.Visible;
			this.tbNoResultsFound.Visibility = System.Windows.Visibility.Collapsed;
		}
		private void HideLoading()
		{
			this.tbStatusPanel.Visibility = System.Windows.Visibility.Collapsed;
		}
		private void GetLibrary()
		{
			this.ShowLoading();

			// Empties the bound collection at once so the tree stays blank while the new data
			// downloads; the selection is cleared with it.
			this.CategoryCollection.Clear();
			this.SelectedContent = null;
			string url = Global.ConsoleServiceUrl + "LaunchPad/AllCategoriesWithContents";

			WebClient client = new WebClient();
			// Sends the browser user's credentials with the request.
			client.UseDefaultCredentials = true;
			client.DownloadStringCompleted += GetLibraryCompleted;
			client.DownloadStringAsync(new Uri(url));
		}
		private void GetLibraryCompleted(object sender, DownloadStringCompletedEventArgs e)
		{
			// Download failures return before the try block, so the loading panel is hidden here
			// rather than by the finally clause.
			if (e.Error != null)
			{
				this.HideLoading();
				this.tbNoResultsFound.Visibility = Visibility.Visible;
				Utils.ShowError(MobilityWebConsoleStringResources.ErrorTitle,
				MobilityWebConsoleStringResources.UnableToReadLibraryError, e.Error);
				return;
			}

			try
			{
				JsonObject obj = (JsonObject)JsonValue.Parse(e.Result);
				if (obj == null)
				{
					this.HideLoading();
					this.tbNoResultsFound.Visibility = Visibility.Visible;
					return;
				}
				// The service wraps the array in an object under this key; the array is written
				// back to text and deserialized into typed contracts.
				JsonArray jsonResult = (JsonArray)obj["GetAllCategoriesWithContentsResult"];
				if (jsonResult == null)
				{
					this.HideLoading();
					this.tbNoResultsFound.Visibility = Visibility.Visible;
					return;
				}
				string res = jsonResult.ToString();
				// The text is encoded as UTF-16 bytes so the serializer can read it from a stream.
				var ms = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(res));

				var serializer = new DataContractJsonSerializer(typeof(List<CategoryWithContents>));

				var categories = serializer.ReadObject(ms) as List<CategoryWithContents>;

				// An empty list shows the no-results text; the finally clause still hides the
				// loading panel.
				if (categories == null || categories.Count == 0)
				{
					this.tbNoResultsFound.Visibility = Visibility.Visible;
				}
				else
				{
					this.BindingCategoryCollection(categories);

					if (this.TreeViewLoaded != null)
					{
						// Raised only when at least one category was bound.
						TreeViewLoaded(sender, new EventArgs());
					}
				}
			}
			catch (Exception ex)
			{
				Utils.ShowError(MobilityWebConsoleStringResources.ErrorTitle, MobilityWebConsoleStringResources.UnableToReadLibraryError, ex);
			}
			finally
			{
				this.HideLoading();
			}
		}
		/// <summary>
		/// Copies each contract into observable wrappers, keeping category, type and content order;
		/// null type or content lists become empty nodes rather than failing.
		/// </summary>
		private void BindingCategoryCollection(IEnumerable<CategoryWithContents> categories)
		{
			ObservableCollection<OBCCategoryWithContents> list = new ObservableCollection<OBCCategoryWithContents>();

			foreach (CategoryWithContents categoryWithContents in categories)
			{
				OBCCategoryWithContents cate = new OBCCategoryWithContents();
				cate.ID = categoryWithContents.ID;
				cate.Name = categoryWithContents.Name;
				if (categoryWithContents.ContentsByType != null)
				{
					foreach (ContentsByType contentType in categoryWithContents.ContentsByType)
					{
						OBCContentsByType contentByType = new OBCContentsByType();
						contentByType.GroupType = contentType.GroupType;

						if (contentType.Contents != null)
						{
							contentType.Contents.ForEach(x => contentByType.Contents.Add(x));
						}

						cate.ContentsByType.Add(contentByType);
					}
				}

				list.Add(cate);
			}
			// Replaces the whole collection, so the setter raises PropertyChanged and the tree
			// rebinds once instead of once per item.
			this.CategoryCollection = list;
		}

		private void OnDragInfo(object sender, DragDropEventArgs e)
		{
			RadTreeViewItem dragItem = e.Options.Source as RadTreeViewItem;

			if (dragItem == null)
			{
				return;
			}

			// The payload and cue are rebuilt on each in-progress update from the tree's selected
			// item, not from the node under the pointer.
			if (e.Options.Status == DragStatus.DragInProgress)
			{
				OBCCategoryWithContents category = null;
				List<Content> contents = new List<Content>();
				Telerik.Windows.Controls.TreeView.TreeViewDragCue cue = new Telerik.Windows.Controls.TreeView.TreeViewDragCue();
				var selectedItem = tvTreeCategories.SelectedItem;

				// Dragging a category carries every content of all its type nodes, for example two
				// types holding 3 and 2 items give 5 contents.
				if (selectedItem is OBCCategoryWithContents)
				{
					category = selectedItem as OBCCategoryWithContents;
					var contentTypes = ((OBCCategoryWithContents)selectedItem).ContentsByType;
					if (contentTypes != null)
					{
						foreach (var contentType in contentTypes)
						{
							if (contentType.Contents != null)
							{
								contents.AddRange(contentType.Contents);
							}
						}
					}
					cue.Style = Application.Current.Resources["CategoryContentsTreeViewDragCueStyle"] as Style;
				}
				else if (selectedItem is OBCContentsByType)
				{
					// A type node is one level below its category, a content two levels below, so
					// the category is found by walking up ParentItem.
					category = dragItem.ParentItem.Item as OBCCategoryWithContents;
					if (((OBCContentsByType)selectedItem).Contents != null)
					{
						contents.AddRange(((OBCContentsByType)selectedItem).Contents);
					}
					cue.Style = Application.Current.Resources["CategoryContentsTreeViewDragCueStyle"] as Style;
				}
				else if (selectedItem is Content)
				{
					category = dragItem.ParentItem.ParentItem.Item as OBCCategoryWithContents;
					contents.Add((Content)selectedItem);

					var content = selectedItem as Content;
					// A single content picks a cue style by its group type; other types fall back
					// to the category cue style.
					if (content.GroupType == GroupType.OTA)
					{
						cue.Style = Application.Current.Resources["AppContentsTreeViewDragCueStyle"] as Style;
					}
					else if (content.GroupType == GroupType.Document)
					{
						cue.Style = Application.Current.Resources["DocContentsTreeViewDragCueStyle"] as Style;
					}
					else if (content.GroupType == GroupType.Link)
					{
						cue.Style = Application.Current.Resources["LinkContentsTreeViewDragCueStyle"] as Style;
					}
					else
					{
						cue.Style = Application.Current.Resources["CategoryContentsTreeViewDragCueStyle"] as Style;
					}
				}

				LibraryDragPayload payload = new LibraryDragPayload
				{
					Category = category,
					SelectedContents = contents
				};

				e.Options.Payload = payload;
				cue.ItemsSource = contents as IEnumerable<Content>;
				e.Options.DragCue = cue;
			}

		}
		private void OnDragQuery(object sender, DragDropQueryEventArgs e)
		{
			// A press on the tree's scrollbar must not start a drag, so the query is refused
			// there.
			if (e.GetElement<ScrollBar>(e.Options.MouseClickPoint) != null)
			{
				e.QueryResult = false;
				return;
			}
			e.QueryResult = true;
			e.Handled = true;
		}

		#endregion

		#region Properties

		public RadTreeView TreeCategories
		{
			get
			{
				return this.tvTreeCategories;
			}
		}

		public ObservableCollection<OBCCategoryWithContents> CategoryCollection
		{
			get
			{
				return this.categoryCollection;
			}
			// Raises PropertyChanged on every assignment, even when the same collection is set
			// again.
			set
			{
				this.categoryCollection = value;

				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs(CategoryCollectionPropertyName));
				}
			}
		}
		/// <summary>
		/// Should flush when user selects a new Content in the console, 
		/// Or Deselect currently selected Content
		/// </summary>
		public Content SelectedContent
		{
			get
			{
				return this.selectedContent;
			}

			set
			{
				// Reference comparison, so reassigning the same instance raises no change
				// notification.
				if ((object)selectedContent == (object)value)
				{
					return;
				}
				selectedContent = value;
				RaisePropertyChanged(CategoryContentsTreeView.SelectedContentPropertyName);
			}
		}
		/// <summary>
		/// Helps me keep track of selected content while I refresh the catalog, can reset it to -1 when needed
		/// </summary>
		public static int SelectedContentId
		{
			get;
			set;
		}
		private void TreeCategoriesSelectionChanged(object sender, Telerik.Windows.Controls.SelectionChangedEventArgs e)
		{
			RadTreeViewItem selectedItem = tvTreeCategories.SelectedContainer;

			if (selectedItem == null)
			{
				return;
			}
			// Picking a category or type node clears the selected content and its id; a category
			// also clears the group type, while a type node keeps its own.
			if (selectedItem.Item is OBCCategoryWithContents)
			{
				CategoryContentsTreeView.SelectedCategoryWithContents = selectedItem.Item as OBCCategoryWithContents;
				CategoryContentsTreeView.SelectedContentId = -1;
				this.SelectedContent = null;
				CategoryContentsTreeView.SelectedGroupType = unchecked((GroupType)(-1));
				return;
			}
			if (selectedItem.Item is OBCContentsByType)
			{
				CategoryContentsTreeView.SelectedCategoryWithContents = selectedItem.ParentItem.Item as OBCCategoryWithContents;
				CategoryContentsTreeView.SelectedContentId = -1;
				this.SelectedContent = null;
				CategoryContentsTreeView.SelectedGroupType = ((OBCContentsByType)selectedItem.Item).GroupType;
				return;
			}
			if (selectedItem.Item is Content)  // content item
			{
				this.SelectedContent = selectedItem.Item as Content;
				// Content selection records the id, its group type and the category two levels up.
				CategoryContentsTreeView.SelectedContentId = SelectedContent.ID;
				CategoryContentsTreeView.SelectedGroupType = SelectedContent.GroupType;
				CategoryContentsTreeView.SelectedCategoryWithContents = selectedItem.ParentItem.ParentItem.Item as OBCCategoryWithContents;
			}
		}

		#endregion

		#region Commands

		public event PropertyChangedEventHandler PropertyChanged;
		public void RaisePropertyChanged(string propertyName) 
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private System.Windows.Input.ICommand addLibraryItemCommand;
		public System.Windows.Input.ICommand AddLibraryItemCommand
		{
			get 
			{
				// Each command is created once, on first read, and bound to this view.
				return this.addLibraryItemCommand ?? (this.addLibraryItemCommand = new AddLibraryItemCommand(this));
			}
		}

		private System.Windows.Input.ICommand editLibraryItemCommand;
		public System.Windows.Input.ICommand EditLibraryItemCommand
		{
			get 
			{
				return this.editLibraryItemCommand ?? (this.editLibraryItemCommand = new EditLibraryItemCommand(this));
			}
		}

		private System.Windows.Input.ICommand deleteLibraryItemCommand;
		public System.Windows.Input.ICommand DeleteLibraryItemCommand
		{
			get 
			{
				return this.deleteLibraryItemCommand ?? (this.deleteLibraryItemCommand = new DeleteLibraryItemCommand(this));
			}
		}

		private System.Windows.Input.ICommand refreshLibraryItemCommand;
		public System.Windows.Input.ICommand RefreshLibraryItemCommand
		{
			get
			{
				return this.refreshLibraryItemCommand ?? (this.refreshLibraryItemCommand = new RefreshLibraryItemCommand(this));
			}
		}

		private System.Windows.Input.ICommand refreshCatalogDetailsCommand;
		public System.Windows.Input.ICommand RefreshCatalogDetailsCommand
		{
			get
			{
				return this.refreshCatalogDetailsCommand ?? (this.refreshCatalogDetailsCommand = new RefreshCatalogDetailsCommand(this));
			}
		}
		#endregion
	}
}
