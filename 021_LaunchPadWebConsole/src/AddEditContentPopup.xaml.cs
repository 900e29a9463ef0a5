/*
 * Runs the add and edit dialog for one library item. In add mode it builds the category ticks from
 * the tree's CategoryCollection; in edit mode it fetches a content record by ID. It then checks
 * the input and posts the item with its category ticks as JSON. After that, control runs through
 * asynchronous callbacks: SaveCompleted takes the new ID from the reply and may post the icon
 * bytes, then FinishSave returns to the UI thread to raise SubmitClicked, patch the shared
 * category tree in place, and either close or reset for the next item. The bindingCategories list
 * is shared by the category combo, the read-only tip list, validation, saving and the tree update,
 * and its order must match CategoryCollection. iconBytesBase64String holds whichever icon will be
 * uploaded, and every icon action writes to it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Json;
using System.IO;
using System.Runtime.Serialization.Json;
using Telerik.Windows.Controls;
using System.Net;
using System.Windows.Browser;
using System.Text;
using Telerik.Windows;
using LaunchPad.Common.DataContracts;
using LaunchPad.WebConsole.Resources;
using CyviVia.ManagementSuite.Controls;
using CyviVia.ManagementSuite.Controls.Extensions;
using Version = LaunchPad.Common.DataContracts.Version;

namespace LaunchPad.WebConsole
{
    public partial class AddEditContentPopup : RadWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Names passed to RaisePropertyChanged so that bindings on this dialog, which is its own
        /// DataContext, refresh.
        /// </summary>
        public static string BindingCategoriesPropertyName = "BindingCategories";
        public static string LaunchPathWatermarkPropertyName = "LaunchPathWatermark";
        public static string PreviewIconPropertyName = "PreviewIcon";
        /// <summary>
        /// Raised on the UI thread once the save, and the icon upload if there is one, has
        /// succeeded, just before the tree is patched and the dialog closes or resets.
        /// </summary>
        public event EventHandler SubmitClicked;
        /// <summary>
        /// The library tree whose CategoryCollection supplies the categories, feeds the
        /// duplicate-name check and is patched in place after each save.
        /// </summary>
        private readonly CategoryContentsTreeView categoryContentsTreeView;
        /// <summary>
        /// Times of the last Save and Save and New clicks, seeded at construction. A click less
        /// than the interval after the previous click on the same button is ignored, but its time
        /// is still stored. So clicks at 2000, 2300 and 2600 ms after opening save only once,
        /// because each later click is 300 ms after the one before it.
        /// </summary>
        private DateTime _lastClickedTimeSave = DateTime.Now;
        private DateTime _lastClickedTimeSaveAndNew = DateTime.Now;
        /// <summary>
        /// Half a second, shared by the click filters of both save buttons.
        /// </summary>
        private double _doubleClickIntervalTimeInMillisecond = 500;
        /// <summary>
        /// One entry per category with its tick state. In add mode it is built in
        /// CategoryCollection order, and in edit mode it comes from the server. UpdateContents uses
        /// each entry's position as its index into CategoryCollection.
        /// </summary>
        private List<CategoryForBinding> bindingCategories;
        private string launchPathWatermark;
        /// <summary>
        /// The icon that will be uploaded after a save, as Base64 text that SaveCompleted decodes;
        /// an empty string means no upload. It is written by the file picker, the default-icon
        /// previews and the loaded content.
        /// </summary>
        private string iconBytesBase64String = "";
        /// <summary>
        /// Backing field for PreviewIcon, which the thumbnail image binds to.
        /// </summary>
        private BitmapImage previewIcon;
        /// <summary>
        /// Caches for the four built-in icons, each filled once from its embedded resource by the
        /// matching property below.
        /// </summary>
        private string previewAppsIconBytes;
        private string previewDocsIconBytes;
        private string previewLinksIconBytes;
        private string previewDefaultIconBytes;
        /// <summary>
        /// Icon used when the default box is ticked and Apps is chosen; the first read loads it and
        /// later reads reuse the cached string.
        /// </summary>
        private string PreviewAppsIconBytes
        {
            get
            {
                if (previewAppsIconBytes == null)
                {
                    previewAppsIconBytes = Helper.GetImageBase64Bytes("/LaunchPad.WebConsole;component/Images/defaultApp64.png");
                }
                return previewAppsIconBytes;
            }
        }
        /// <summary>
        /// Icon used when the default box is ticked and Documents is chosen, loaded once and then
        /// reused.
        /// </summary>
        private string PreviewDocsIconBytes
        {
            get
            {
                if (previewDocsIconBytes == null)
                {
                    previewDocsIconBytes = Helper.GetImageBase64Bytes("/LaunchPad.WebConsole;component/Images/defaultDoc64.png");
                }
                return previewDocsIconBytes;
            }
        }

        /// <summary>
        /// Icon used when the default box is ticked and Links is chosen, loaded once and then
        /// reused.
        /// </summary>
        private string PreviewLinksIconBytes
        {
            get
            {
                if (previewLinksIconBytes == null)
                {
                    previewLinksIconBytes = Helper.GetImageBase64Bytes("/LaunchPad.WebConsole;component/Images/defaultLink64.png");
                }
                return previewLinksIconBytes;
            }
        }

        /// <summary>
        /// Placeholder shown whenever the default-icon box is unticked and after Save and New
        /// resets the form.
        /// </summary>
        private string PreviewDefaultIconBytes
        {
            get
            {
                if (previewDefaultIconBytes == null)
                {
                    previewDefaultIconBytes = Helper.GetImageBase64Bytes("/LaunchPad.WebConsole;component/Images/appThumbTemp.png");
                }
                return previewDefaultIconBytes;
            }
        }
        
        /// <summary>
        /// OS and target for the item, taken from the loaded content in edit mode and rebuilt from
        /// the combo boxes on every save.
        /// </summary>
        private Platform platform;
        /// <summary>
        /// The item last loaded or saved. Save replaces it with a new object, SaveCompleted stamps
        /// the server's ID on it, and UpdateContents copies it into the tree.
        /// </summary>
        private Content content;
        /// <summary>
        /// True for Save and New, which makes FinishSave clear the form instead of closing the
        /// dialog.
        /// </summary>
        private bool nextAdd = true;
        private bool isEdit = false;
        /// <summary>
        /// Sent to the service on load and save, and passed to the duplicate-name check together
        /// with the name.
        /// </summary>
        private int selectedContentId = 0;
        /// <summary>
        /// Index of the first ticked category, set in Save and used by UpdateTreeView when the
        /// tree's selected category is no longer ticked.
        /// </summary>
        private int firstCheckedCategory;

        /// <summary>
        /// Edit mode changes the header, hides Save and New, and shows the version row with its
        /// Update button. Setting DataContext to the dialog itself is what lets the XAML bindings
        /// to PreviewIcon and LaunchPathWatermark resolve.
        /// </summary>
        public AddEditContentPopup(int _selectedContentId, CategoryContentsTreeView _view,bool _isEdit)
        {
            InitializeComponent();
            categoryContentsTreeView = _view;
            selectedContentId = _selectedContentId;
            isEdit = _isEdit;

            if (isEdit)
            {
                Header = MobilityWebConsoleStringResources.AddEditContentEditTitle;
                NextButton.Visibility = Visibility.Collapsed;
                gridUpdate.Visibility = Visibility.Visible;
            }

            DataContext = this;
        }

        /// <summary>
        /// Read-only. Because the list is replaced rather than edited when loaded,
        /// RaisePropertyChanged is called by hand after each replacement.
        /// </summary>
        public List<CategoryForBinding> BindingCategories
        {
            get
            {
                return bindingCategories;
            }
        }

        public string LaunchPathWatermark
        {
            get
            {
                return launchPathWatermark;
            }
            set
            {
                // Skips the notification when the text is unchanged.
                if (this.launchPathWatermark == value) return;
                this.launchPathWatermark = value;
                this.RaisePropertyChanged(LaunchPathWatermarkPropertyName);
            }
        }

        /// <summary>
        /// Bound as the Source of the thumbnail image and set through SetIcon.
        /// </summary>
        public BitmapImage PreviewIcon
        {
            get
            {
                return previewIcon;
            }
            set
            {
                // Compares references, so assigning the same BitmapImage again raises nothing.
                if (this.previewIcon == value)
                {
                    return;
                }
                this.previewIcon = value;
                this.RaisePropertyChanged(PreviewIconPropertyName);
            }
        }

        #region callback functions

        /// <summary>
        /// Saves and then closes. A click closer than the interval to the previous Save click is
        /// dropped, so one double click does not post the item twice. The check against zero also
        /// drops a click whose interval is zero or negative.
        /// </summary>
        void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DateTime now = DateTime.Now;
            double clickedInterval = now.Subtract(this._lastClickedTimeSave).TotalMilliseconds;
            if(clickedInterval < this._doubleClickIntervalTimeInMillisecond && clickedInterval > 0)
            {
                //Double Click
            }
            else
                {
                // Tells FinishSave to close the dialog once the save succeeds.
                nextAdd = false;
                Save();
                }
            
            this._lastClickedTimeSave = DateTime.Now;
            
        }

        /// <summary>
        /// Uses the same click filter as OKButton_Click with its own timestamp, but keeps the
        /// dialog open and resets the form after a successful save.
        /// </summary>
        void NextButton_Click(object sender, RoutedEventArgs e)
        {

            DateTime now = DateTime.Now;
            double clickedInterval = now.Subtract(this._lastClickedTimeSaveAndNew).TotalMilliseconds;
            if (clickedInterval < this._doubleClickIntervalTimeInMillisecond && clickedInterval > 0)
            {
                //Double Click
            }
            else
            {
                nextAdd = true;
                Save();
            }
            this._lastClickedTimeSaveAndNew = DateTime.Now;
        }

        void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // A false DialogResult reports the dialog as cancelled when it closes.
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Filling the OS combo and selecting index 0 fires cbOSType_SelectionChanged, which loads
        /// the target list and the watermark before anything else runs. Add mode builds the
        /// category ticks from the tree and picks the group from the tree's selection, while edit
        /// mode starts an asynchronous load instead.
        /// </summary>
        void ChildWindow_Loaded(object sender, RoutedEventArgs e)
        {
            
            cbOSType.ItemsSource = OSTypeStringPairs;
            cbOSType.SelectedIndex = 0;


            if (!isEdit)
            {

                // Entries are added in CategoryCollection order, which UpdateContents and
                // UpdateTreeView rely on when they use a position in this list as a tree index.
                bindingCategories = new List<CategoryForBinding>();
                if (categoryContentsTreeView.CategoryCollection != null)
                {

                    foreach (var category in categoryContentsTreeView.CategoryCollection)
                    {
                        CategoryForBinding cfb = new CategoryForBinding();
                        cfb.ID = category.ID;
                        cfb.Name = category.Name;
                        // Pre-ticks the category selected in the tree, so a new item lands there
                        // unless the user changes it; with no selection every box starts unticked.
                        OBCCategoryWithContents ocwc = CategoryContentsTreeView.SelectedCategoryWithContents;
                        if (ocwc!= null && ocwc.ID==category.ID)
                        {
                            cfb.IsChecked = true;
                        }
                        else
                        {
                            cfb.IsChecked = false;
                        }
                        bindingCategories.Add(cfb);
                    }
                }
                
                // Both controls show the same objects, so a tick made in the drop-down shows up in
                // the disabled tip list through the two-way binding.
                comboCategory.ItemsSource = bindingCategories;
                this.tip.ItemsSource = bindingCategories;
                RaisePropertyChanged("BindingCategories");
                //check what type can be checked by default.
                switch (CategoryContentsTreeView.SelectedGroupType)
                {
                    // Checking a radio button runs its Checked handler, which swaps the type
                    // panels and the preview icon to match the tree's selected group. For any
                    // other group type, Apps stays checked as set in the XAML.
                    case GroupType.Apps:
                        appRadiobutton.IsChecked = true;
                        break;
                    case GroupType.Docs:
                        docRadiobutton.IsChecked = true;
                        break;
                    case GroupType.Links:
                        linkRadiobutton.IsChecked = true;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Asynchronous: the fields are filled in later by
                // GetContentAndCategoryListCompleted.
                GetContentAndCategoryList();
            }
            // This runs before an edit load completes, and the loaded icon later overwrites what
            // it sets.
            DisplayPreviewIcon();
        }

        /// <summary>
        /// Retrieves libary content from the LaunchPadWebconsoleservice and populates new collections to bind to UI.
        /// </summary>
        private void GetContentAndCategoryList()
        {
            // GET request for one item with its category ticks, sent with the browser's
            // credentials.
            String url = Global.ConsoleServiceUrl + "LaunchPad/content?contentId=" + selectedContentId;

            WebClient webClient = new WebClient();
            webClient.UseDefaultCredentials = true;
            webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(GetContentAndCategoryListCompleted);
            webClient.DownloadStringAsync(new Uri(url));
            
        }

        /// <summary>
        /// Reading e.Result throws when the download failed, so network errors as well as malformed
        /// JSON end up in the catch and show an error dialog. The reply wraps the payload in
        /// GetContentResult. That object is turned back into text and read by
        /// DataContractJsonSerializer as a ContentWithCategoryList.
        /// </summary>
        void GetContentAndCategoryListCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                JsonObject jsonValue = (JsonObject)JsonObject.Parse(e.Result);
                JsonObject jsonContent = (JsonObject)jsonValue["GetContentResult"];
                string jsonContentString = jsonContent.ToString();

                // The text is handed to the reader as UTF-16 bytes from Encoding.Unicode.
                var ms = new System.IO.MemoryStream(Encoding.Unicode.GetBytes(jsonContentString));
                var serializer = new DataContractJsonSerializer(typeof(ContentWithCategoryList));
                ContentWithCategoryList contentWithCategoryList = serializer.ReadObject(ms) as ContentWithCategoryList;

                content = contentWithCategoryList.content;

                // Checking the group radio fires its handler, which sets the panel visibility and
                // calls DisplayPreviewIcon. The sub-type radio is then set from ResourceType, and
                // any value other than the first option selects the second.
                switch (content.GroupType)
                {
                    case GroupType.Apps:
                        appRadiobutton.IsChecked = true;
                        appPanel.Visibility = Visibility.Visible;
                        getAppButton.Text = MobilityWebConsoleStringResources.GetAppButton;
                        if (content.ResourceType == ResourceType.AppStoreApp)
                        {
                            appStoreType.IsChecked = true;
                        }
                        else
                        {
                            enterpriseAppType.IsChecked = true;
                        }
                        break;
                    case GroupType.Docs:
                        docRadiobutton.IsChecked = true;

                        documentPanel.Visibility = Visibility.Visible;
                        getAppButton.Text = MobilityWebConsoleStringResources.ViewButton;
                        if (content.ResourceType == ResourceType.Document)
                        {
                            document.IsChecked = true;
                        }
                        else
                        {
                            media.IsChecked = true;
                        }
                        break;
                    case GroupType.Links:
                        linkRadiobutton.IsChecked = true;
                        linkPanel.Visibility = Visibility.Visible;
                        getAppButton.Text = MobilityWebConsoleStringResources.ViewButton;
                        if (content.ResourceType == ResourceType.Browser)
                        {
                            browserLink.IsChecked = true;
                        }
                        else
                        {
                            applicationLink.IsChecked = true;
                        }
                        break;
                }

                // Null fields leave the controls as they were.
                if (content.Url != null)
                {
                    this.textUrl.Value = content.Url;
                }
                if (content.Name != null)
                {
                    this.textName.Text = content.Name;
                }
                if (content.Identifier != null)
                {
                    this.textLaunch.Value = content.Identifier;
                }
                if (content.Publisher != null)
                {
                    this.textPublisher.Text = content.Publisher;
                }
                if (content.Description != null)
                {
                    this.textDescription.Text = content.Description;
                }

                // DateTime.MinValue marks a missing version and shows the not-defined text, which
                // Save checks for when deciding to stamp a fresh date.
                if (content.Version == DateTime.MinValue)
                {
                    textblockVersion.Text = MobilityWebConsoleStringResources.AddEditContentNotDefined;
                }
                else
                {
                    textblockVersion.Text = content.Version.ToString();
                }

                // Must come after the group radio checks above, because their handlers call
                // DisplayPreviewIcon, which overwrites iconBytesBase64String with a built-in icon.
                iconBytesBase64String = content.Icon;
                // The loaded icon is pushed straight into the image control rather than through
                // PreviewIcon.
                Helper.DisplayImage(iconBytesBase64String, imageThumbnail);

                // The server's category list is shown in both category controls and is what
                // validation, saving and the tree update use from now on.
                bindingCategories = contentWithCategoryList.categoryForBinding;
                comboCategory.ItemsSource = bindingCategories;
                this.tip.ItemsSource = bindingCategories;
                RaisePropertyChanged("BindingCategories");

                platform = content.platform;
                // Selecting the saved OS runs cbOSType_SelectionChanged, which resets the target
                // to index 0. The target list is then rebuilt for that OS, and the saved target is
                // searched for and selected. If the saved OS is not in the list, the Android entry
                // chosen in ChildWindow_Loaded stays selected.
                if (content.GroupType == GroupType.Apps && cbOSType != null)
                {
                    foreach (OSTypeStringPair pair in cbOSType.Items)
                    {
                        if (pair.OSType == platform.OS)
                        {
                            cbOSType.SelectedItem = pair;
                            break;
                        }
                    }
                    if (cbOSType.SelectedItem != null)
                    {
                        cbOSTarget.ItemsSource = GetTargetStringPairs(((OSTypeStringPair)cbOSType.SelectedItem).OSType);
                        foreach (TargetStringPair pair in cbOSTarget.Items)
                        {
                            if (pair.Target == platform.Target)
                            {
                                cbOSTarget.SelectedItem = pair;
                                break;
                            }
                        }


                        // Refreshes the launch path hint for the OS now selected.
                        SetLaunchPathWatermark();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while parsing or filling leaves the form partly filled and shows a
                // caution dialog with the exception.
                MessageDialog.MessageDialogButton buttons = MessageDialog.MessageDialogButton.OK;
                MessageDialog.MessageDialogIcon icon = MessageDialog.MessageDialogIcon.Caution;
                MessageDialog.MessageDialogDefaultButton defaultButton = MessageDialog.MessageDialogDefaultButton.OK;
                MessageDialog dialog = MessageDialog.ShowDialog(MobilityWebConsoleStringResources.ErrorTitle, null, MobilityWebConsoleStringResources.UnableToReadContentError, ex, buttons, icon, defaultButton, null);
                dialog.ModalBackground = Constants.DialogBackgroundBrush;
            }

        }

        /// <summary>
        /// Clears old errors first so a fixed field does not keep its message. It then checks every
        /// rule instead of stopping at the first, so all bad fields are flagged at once. The rules
        /// are a non-blank name, at least one ticked category, and for apps a selected OS type and
        /// target. The duplicate-name check runs only when all of these pass, using the trimmed
        /// name and the item's own ID.
        /// </summary>
        private bool CheckInput()
        {
            textName.ClearValidationError();
            comboCategory.ClearValidationError();
            cbOSType.ClearValidationError();
            cbOSTarget.ClearValidationError();
            bool validated = true;


            // A name of only spaces, such as "   ", trims to empty and fails the same way an empty
            // name does.
            if (String.IsNullOrEmpty(textName.Text) || String.IsNullOrEmpty(textName.Text.Trim()))
            {
                textName.SetValidation(
                    MobilityWebConsoleStringResources.ContentNameRequiredError);
                textName.RaiseValidationError();
                validated = false;
            }

            bool categoryChecked = false;

            // Stops at the first ticked category; an empty list leaves nothing ticked and fails.
            foreach (CategoryForBinding cat in bindingCategories ?? new List<CategoryForBinding>())
            {

                if (cat.IsChecked)
                {
                    categoryChecked = true;
                    break;
                }

            }

            if (!categoryChecked)
            {
                comboCategory.SetValidation(
                    MobilityWebConsoleStringResources.CategoryRequiredError);
                comboCategory.RaiseValidationError();
                validated = false;
            }

            // The OS fields count only while the app panel is shown, that is, for the Apps group.
            if (appPanel.Visibility == Visibility.Visible)
            {
                if (cbOSType.SelectedItem == null)
                {
                    cbOSType.SetValidation(
                        MobilityWebConsoleStringResources.OSTypeRequiredError);
                    cbOSType.RaiseValidationError();
                    validated = false;
                }

                if (cbOSTarget.SelectedItem == null)
                {
                    cbOSTarget.SetValidation(
                        MobilityWebConsoleStringResources.OSTargetRequiredError);
                    cbOSTarget.RaiseValidationError();
                    validated = false;
                }
            }
            
            //duplicact name checker
            if (validated)
            {
                if (Helper.CheckNameDuplicated(selectedContentId, textName.Text.Trim(), categoryContentsTreeView.CategoryCollection))
                {
                    textName.SetValidation(string.Format(MobilityWebConsoleStringResources.LibraryItemExistsError, textName.Text.Trim()));
                    textName.RaiseValidationError();
                    validated = false;
                }
            }
            return validated;
        }

        /// <summary>
        /// Builds a Content from the form, wraps it with the category ticks, serializes it with
        /// DataContractJsonSerializer and posts it; SaveCompleted handles the reply. Nothing is
        /// sent if CheckInput fails.
        /// </summary>
        private void Save()
        {
            // Validate input
            if (!CheckInput()) return;

            // CheckInput guarantees at least one tick, so this loop ends below Count; with ticks
            // off, on, on it stops at 1.
            firstCheckedCategory = 0;
            while (firstCheckedCategory < bindingCategories.Count)
            {
                if (bindingCategories[firstCheckedCategory].IsChecked)
                {
                    break;
                }
                firstCheckedCategory++;
            }
            

            // A fresh object each time, so the copies already placed in the tree by an earlier
            // save are not changed.
            content = new Content();
            if (appRadiobutton.IsChecked == true)
            {
                content.GroupType = GroupType.Apps;
                // A null IsChecked counts as the first sub-type: app store, document or browser.
                content.ResourceType = appStoreType.IsChecked ?? true ? ResourceType.AppStoreApp : ResourceType.EnterpriseApp;
            }
            else if (docRadiobutton.IsChecked == true)
            {
                content.GroupType = GroupType.Docs;
                content.ResourceType = document.IsChecked ?? true ? ResourceType.Document : ResourceType.Media;
            }
            else if (linkRadiobutton.IsChecked == true)
            {
                content.GroupType = GroupType.Links;
                content.ResourceType = browserLink.IsChecked ?? true ? ResourceType.Browser : ResourceType.Application;
            }
            // This is the ID the dialog was opened with; SaveCompleted replaces it with the ID the
            // service returns.
            content.ID = selectedContentId;
            // An empty masked box gives a null Value, which is sent as an empty string.
            content.Url = this.textUrl.Value != null ? this.textUrl.Value.ToString() : string.Empty;
            content.Name = this.textName.Text.Trim();
            content.Identifier = this.textLaunch.Value != null ? this.textLaunch.Value.ToString() : string.Empty;
            content.Description = this.textDescription.Text;
            content.Publisher = this.textPublisher.Text;
            // New items, and edited ones whose version shows the not-defined text, get the current
            // time. Otherwise the text in the version row, set on load or by Update, is parsed
            // back, so the saved version carries only what that text shows.
            if (!isEdit)//if not edit
            {
                content.Version = DateTime.Now;//Add the date
            }
            else
                if (textblockVersion.Text.Equals(MobilityWebConsoleStringResources.AddEditContentNotDefined))
                {//if there is no modified date
                    content.Version = DateTime.Now;//Add the date
                }
                else
                {
                    content.Version = DateTime.Parse(textblockVersion.Text);
                }
            // Only apps get an OS and target; other groups send a Platform with nothing set here.
            platform = new Platform();
            if (content.GroupType == GroupType.Apps)
            {

                platform.OS = ((OSTypeStringPair)cbOSType.SelectedItem).OSType;
                platform.Target = ((TargetStringPair)cbOSTarget.SelectedItem).Target;
                
                // The version is not chosen in this dialog and is always sent as all.
                platform.Version = Version.all; //defaults to version 1... not displayed on web console, but sent/received via web service
            }
            content.platform = platform;

            ContentWithCategoryList contentWithCategoryList = new ContentWithCategoryList();
            contentWithCategoryList.content = content;
            contentWithCategoryList.categoryForBinding = this.bindingCategories;

            var serializer = new DataContractJsonSerializer(typeof(ContentWithCategoryList));
            MemoryStream ms = new MemoryStream();
            serializer.WriteObject(ms, contentWithCategoryList);
            // The serializer writes UTF-8, so the bytes are decoded the same way, with the stream
            // length cast to int for GetString.
            string json = System.Text.Encoding.UTF8.GetString(ms.ToArray(), 0, (int)ms.Length);
            
            string saveServiceUrl = Global.ConsoleServiceUrl + "LaunchPad/SaveContent";

            WebClient wc = new WebClient();
            // Posts with the browser's credentials and a JSON content type; the reply goes to
            // SaveCompleted.
            wc.UseDefaultCredentials = true;
            wc.Headers["Content-type"] = "application/json";
            wc.UploadStringCompleted += new UploadStringCompletedEventHandler(SaveCompleted);
            wc.UploadStringAsync(new Uri(saveServiceUrl), json);
        }

        private void Refresh()
        {
            
            // Reaches the library through the application's root visual, which must be a MainPage.
            MainPage mainPage = Application.Current.RootVisual as MainPage;
            mainPage.paletteControl.Library.Refresh();
        }

        /// <summary>
        /// Clears the text fields and the default-icon tick for Save and New, keeping the chosen
        /// group, categories and OS. The icon string is reset to the placeholder, so the next item
        /// uploads it unless the user picks another icon.
        /// </summary>
        private void SetInitialValues()
        {
            this.textUrl.Value = string.Empty;
            this.textName.Text = string.Empty;
            this.textPublisher.Text = string.Empty;
            this.textDescription.Text = string.Empty;
            this.textLaunch.Value = string.Empty;
            // If the box was ticked, unticking it runs checkboxIcon_Unchecked, which re-enables
            // the button and shows the placeholder as well.
            this.checkboxIcon.IsChecked = false;
            this.buttonChange.IsEnabled = true;

            SetIcon(this.PreviewDefaultIconBytes);
            this.imageThumbnail.Source = new BitmapImage(new Uri(@"/LaunchPad.WebConsole;component/Images/appThumbTemp.png", UriKind.Relative));
        }

        /// <summary>
        /// Runs when the save POST returns. A transport error, an empty reply or "-1" shows an
        /// error and leaves the dialog open; otherwise the reply is read as the saved item's ID. If
        /// an icon is pending, its Base64 text is decoded and posted to the item's icon address;
        /// otherwise the save finishes at once.
        /// </summary>
        private void SaveCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Utils.ShowError(MobilityWebConsoleStringResources.ErrorTitle, MobilityWebConsoleStringResources.UnableToSaveLibraryItemError, e.Error);
                return;
            }

            string result = e.Result;
            if (string.IsNullOrEmpty(result) || result.Equals("-1"))
            {
                Utils.ShowError(MobilityWebConsoleStringResources.ErrorTitle, MobilityWebConsoleStringResources.UnableToSaveLibraryItemError, e.Error);
                return;
            }

            // int.Parse throws for a reply that is not a number, such as "abc".
            content.ID = int.Parse(result);
            // Upload icon
            if (!String.IsNullOrEmpty(iconBytesBase64String))
            {
                // The ID text from the reply fills {0}, so a reply of 42 gives
                // LaunchPad/content/42/icon.
                string writeServiceUrl = Global.ConsoleServiceUrl + "LaunchPad/content/{0}/icon";
                writeServiceUrl = String.Format(writeServiceUrl, result);

                HttpWebRequest webRequest = WebRequest.Create(writeServiceUrl) as HttpWebRequest;
                webRequest.Method = "POST";
                webRequest.ContentType = "text/raw";

                // The request stream is opened asynchronously. The callback writes the decoded raw
                // bytes, closes the stream, and only then asks for the response.
                webRequest.BeginGetRequestStream(asyncCallback =>
                {
                    try
                    {
                        HttpWebRequest request = asyncCallback.AsyncState as HttpWebRequest;
                        Stream stream = request.EndGetRequestStream(asyncCallback);
                        byte[] buffer = System.Convert.FromBase64String(iconBytesBase64String);
                        stream.Write(buffer, 0, buffer.Length);
                        stream.Close();
                        request.BeginGetResponse(new AsyncCallback(IconUploadCompleted), request);
                    }
                    catch (System.Exception ex)
                    {
                        Utils.ShowError(MobilityWebConsoleStringResources.ErrorTitle, MobilityWebConsoleStringResources.UnableToSaveLibraryItemError, ex);
                    }
                }, webRequest);
            }
            else
            {
                FinishSave();
            }
        }

        /// <summary>
        /// Runs on a background thread once the icon POST has answered. EndGetResponse throws for a
        /// failed request, which skips FinishSave and shows the save error instead.
        /// </summary>
        private void IconUploadCompleted(IAsyncResult result)
        {
            try
            {
                HttpWebRequest request = result.AsyncState as HttpWebRequest;
                request.EndGetResponse(result).Close();

                FinishSave();
            }
            catch (System.Exception ex)
            {
                Utils.ShowError(MobilityWebConsoleStringResources.ErrorTitle, MobilityWebConsoleStringResources.UnableToSaveLibraryItemError, ex);
            }
        }

        /// <summary>
        /// Moves to the UI thread through the Dispatcher, since it can be called from the icon
        /// upload callback. It then raises SubmitClicked, copies the uploaded icon onto content,
        /// patches the tree, and closes or resets depending on which button started the save.
        /// </summary>
        private void FinishSave()
        {
            this.Dispatcher.BeginInvoke(
                delegate
                {
                    if (SubmitClicked != null)
                    {
                        SubmitClicked(this, new EventArgs());
                    }

                    // Set only at this point so the clones placed in the tree carry the icon.
                    if (!String.IsNullOrEmpty(iconBytesBase64String))
                    {
                        content.Icon = iconBytesBase64String;
                    }

                    // update library tree
                    UpdateContents();

                    if (!nextAdd)
                    {
                        this.DialogResult = true;
                        this.Close();
                    }
                    else
                    {
                        SetInitialValues();
                    }
                });
        }

        /// <summary>
        /// Update library view based on currently selected content.
        /// </summary>
        private void UpdateContents()
        {
            // In edit mode, every tree copy with the same ID is removed first, since the item may
            // no longer belong to some categories. Matches are collected in one pass and removed
            // in a second, because an ObservableCollection cannot change while a foreach walks it.
            if (isEdit)
            {
                List<Content> itemsToRemove = new List<Content>();
                foreach (OBCCategoryWithContents cwc in categoryContentsTreeView.CategoryCollection)
                {
                    if (cwc.ContentsByType != null)
                    {
                        foreach (OBCContentsByType ct in cwc.ContentsByType)
                        {
                            foreach (Content c in ct.Contents)
                            {
                                if (c.ID==content.ID)
                                {
                                    itemsToRemove.Add(c);
                                }
                            }
                        }
                    }
                }
                foreach (OBCCategoryWithContents cwc in categoryContentsTreeView.CategoryCollection)
                {
                    if (cwc.ContentsByType != null)
                    {
                        // Removes at most one matching object from each group, because the loop
                        // breaks after the first successful Remove.
                        foreach (OBCContentsByType ct in cwc.ContentsByType)
                        {
                            foreach (Content c in itemsToRemove)
                            {
                                if (ct.Contents.Remove(c))
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Walks the ticks in step with CategoryCollection, so the n-th tick decides the n-th
            // category; both lists must have the same order and at least as many categories as
            // ticks.
            int index = -1;
            foreach (CategoryForBinding cfb in bindingCategories)
            {
                index++;
                if (cfb.IsChecked)
                {
                    // Add to library
                    if (categoryContentsTreeView.CategoryCollection[index].ContentsByType == null)
                    {
                        categoryContentsTreeView.CategoryCollection[index].ContentsByType =
                            new ObservableCollection<OBCContentsByType>();
                    }
                    // A category with no groups gets Apps, Docs and Links in that order, because
                    // the lines below pick a group by (int)content.GroupType.
                    if (categoryContentsTreeView.CategoryCollection[index].ContentsByType.Count == 0)
                    {
                        categoryContentsTreeView.CategoryCollection[index].ContentsByType.Add(
                            new OBCContentsByType { GroupType = GroupType.Apps });
                        categoryContentsTreeView.CategoryCollection[index].ContentsByType.Add(
                            new OBCContentsByType { GroupType = GroupType.Docs });
                        categoryContentsTreeView.CategoryCollection[index].ContentsByType.Add(
                            new OBCContentsByType { GroupType = GroupType.Links });
                    }
                    if (categoryContentsTreeView.CategoryCollection[index].ContentsByType[(int)content.GroupType].Contents == null)
                    {
                        categoryContentsTreeView.CategoryCollection[index].ContentsByType[(int)content.GroupType].Contents =
                            new ObservableCollection<Content>();
                    }
                    // Each category gets its own clone, so removing one tree entry does not remove
                    // another.
                    categoryContentsTreeView.CategoryCollection[index].ContentsByType[(int)content.GroupType].Contents.Add(CloneContent(content));
                
                }
            }

            UpdateTreeView();
        }

        /// <summary>
        /// Update tree view & ensure visible item selected.
        /// </summary>
        private void UpdateTreeView()
        {
            // Picks the category to reveal: the tree's selected category if it is still ticked,
            // otherwise the first ticked one from Save. A value equal to count means none was
            // found. For example, with 3 categories and the selected one unticked, the loop runs
            // to 3 and the fallback is used.
            int count = bindingCategories.Count();
            int checkedCategory = count;
            // Check if originally selected category is still checked.
            if (CategoryContentsTreeView.SelectedCategoryWithContents != null)
            {
                checkedCategory = 0;
                for(; checkedCategory < count; checkedCategory++)
                {
                    if (
                        bindingCategories[checkedCategory].ID==CategoryContentsTreeView.SelectedCategoryWithContents.ID &&
                        bindingCategories[checkedCategory].IsChecked)
                    {
                        break;
                    }
                }
            }
            // Otherwise, move to first selected category. 
            if (checkedCategory >= count)
            {
                checkedCategory = firstCheckedCategory;
            }
            if (checkedCategory >= count)
            {
                return;
            }
            RadTreeView tree = categoryContentsTreeView.TreeCategories;
            // The tree's container index is taken to equal the category's position in
            // bindingCategories; a container that has not been generated returns null and ends the
            // method.
            RadTreeViewItem treeViewItemCategory = (RadTreeViewItem)tree.ItemContainerGenerator.ContainerFromIndex(checkedCategory);
            if (treeViewItemCategory == null)
            {
                return;
            }
            treeViewItemCategory.IsExpanded = true;

            // UpdateLayout makes the expanded node generate its child containers, so
            // ContainerFromIndex below can find them.
            tree.UpdateLayout();
            // The group node index is the enum value, matching the Apps, Docs, Links order used in
            // UpdateContents.
            int groupType = (int)content.GroupType;
            if (groupType == -1) return;

            RadTreeViewItem treeViewItemContentGroup = null;
            treeViewItemContentGroup = (RadTreeViewItem)treeViewItemCategory.ItemContainerGenerator.ContainerFromIndex(groupType);

            if (treeViewItemContentGroup == null) return;
            treeViewItemContentGroup.IsExpanded = true;            
   
            tree.UpdateLayout();
            // Finds the item by name. The first match wins, and no match ends the method without
            // selecting anything.
            int i = 0;
            for (; i < treeViewItemContentGroup.Items.Count; i++)
            {
                if (((Content)treeViewItemContentGroup.Items[i]).Name.Equals(content.Name))
                {
                    break;
                }
            }
            if (i >= treeViewItemContentGroup.Items.Count) return;//fix the index out of boundary error
            RadTreeViewItem treeViewItemContent = (RadTreeViewItem)treeViewItemContentGroup.ItemContainerGenerator
                .ContainerFromIndex(i);

            if (treeViewItemContent != null)
            {
                treeViewItemContent.IsSelected = true;
                tree.BringItemIntoView(treeViewItemContent.Item);
            }
        }


        /// <summary>
        /// Shallow copy: the platform object is shared with the original, not duplicated.
        /// </summary>
        private Content CloneContent(Content original)
        {
            Content clone = new Content()
            {
                ID = original.ID,
                Name = original.Name,
                Description = original.Description,
                GroupType = original.GroupType,
                ResourceType = original.ResourceType,
                Url = original.Url,
                Identifier = original.Identifier,
                Icon = original.Icon,
                Version = original.Version,
                Publisher = original.Publisher,
                platform = original.platform
            };

            return clone;
        }

        /// <summary>
        /// Chooses the launch path hint from the selected OS, and the text reaches the box through
        /// the EmptyContent binding. It needs an OS item to be selected.
        /// </summary>
        private void SetLaunchPathWatermark()
        {
            OS selectedOSType = ((OSTypeStringPair)cbOSType.SelectedItem).OSType;
            if (selectedOSType == OS.Android)
            {
                LaunchPathWatermark = MobilityWebConsoleStringResources.AddEditContentAndroidLaunchPathWatermark;
            }
            else if (selectedOSType == OS.IOS)
            {
                LaunchPathWatermark = MobilityWebConsoleStringResources.AddEditContentIOSLaunchPathWatermark;
            }
            else
            {
                LaunchPathWatermark = "";
            }
        }

        /// <summary>
        /// When the default-icon box is ticked, the icon follows the chosen group; otherwise the
        /// general placeholder is used. Either way SetIcon replaces iconBytesBase64String, so
        /// unticking the box drops an icon picked earlier and the placeholder is what gets
        /// uploaded.
        /// </summary>
        private void DisplayPreviewIcon()
        {
            if (this.checkboxIcon != null && this.checkboxIcon.IsChecked == true)
            {
                if (this.appRadiobutton != null && this.appRadiobutton.IsChecked == true)
                {
                    this.SetIcon(this.PreviewAppsIconBytes);
                    return;
                }

                if (this.docRadiobutton != null && this.docRadiobutton.IsChecked == true)
                {
                    this.SetIcon(this.PreviewDocsIconBytes);
                    return;
                }

                if (this.linkRadiobutton != null && this.linkRadiobutton.IsChecked == true)
                {
                    this.SetIcon(this.PreviewLinksIconBytes);
                }
                return;
            }

            this.SetIcon(this.PreviewDefaultIconBytes);
        }

        /// <summary>
        /// Keeps the upload string and the preview in step: the same text is stored and turned into
        /// the bound image.
        /// </summary>
        private void SetIcon(string imageByteString)
        {
            this.iconBytesBase64String = imageByteString;
            this.PreviewIcon = Helper.GetImage(this.iconBytesBase64String);
        }

        /// <summary>
        /// A non-empty result of Helper.GetIconBytes replaces the stored icon and is shown. An
        /// empty result leaves both the stored icon and the picture on screen as they were.
        /// </summary>
        private void buttonThumbnail_Click(object sender, RoutedEventArgs e)
        {
            // Displays open file dialog box and loads into large resolution image
            string pickedIconBytes = Helper.GetIconBytes();

            if (pickedIconBytes.Length > 0)
            {
                iconBytesBase64String = pickedIconBytes;
                Helper.DisplayImage(iconBytesBase64String, imageThumbnail);
            }
        }

        /// <summary>
        /// While the default icon is in use the picker button is disabled, so a picked file cannot
        /// replace it.
        /// </summary>
        private void checkboxIcon_Checked(object sender, RoutedEventArgs e)
        {
            this.buttonChange.IsEnabled = false;
            this.DisplayPreviewIcon();
        }

        private void checkboxIcon_Unchecked(object sender, RoutedEventArgs e)
        {
            this.buttonChange.IsEnabled = true;
            this.DisplayPreviewIcon();
        }

        /// <summary>
        /// Shows the app fields, the get-app caption and, in edit mode, the version row, then
        /// refreshes the default icon for the new group.
        /// </summary>
        private void appRadiobutton_Checked(object sender, RoutedEventArgs e)
        {
            if (this.linkPanel != null)
            {
                this.linkPanel.Visibility = Visibility.Collapsed;
            }

            if (this.documentPanel != null)
            {
                this.documentPanel.Visibility = Visibility.Collapsed;

            }

            if (this.appPanel != null)
            {
                this.appPanel.Visibility = Visibility.Visible;
            }

            if (this.getAppButton != null)
            {
                this.getAppButton.Text = MobilityWebConsoleStringResources.GetAppButton;
            }

            if (isEdit)
            {
                
                this.gridUpdate.Visibility = Visibility.Visible;

            }
            
            this.DisplayPreviewIcon();
        }

        /// <summary>
        /// Documents have no OS fields or version row, and the preview button reads as view.
        /// </summary>
        private void docRadiobutton_Checked(object sender, RoutedEventArgs e)
        {
            this.linkPanel.Visibility = Visibility.Collapsed;
            this.documentPanel.Visibility = Visibility.Visible;
            this.appPanel.Visibility = Visibility.Collapsed;

            this.gridUpdate.Visibility = Visibility.Collapsed;
            

            this.getAppButton.Text = MobilityWebConsoleStringResources.ViewButton;            

            this.DisplayPreviewIcon();
        }

        /// <summary>
        /// Like the document case, but shows the browser or application choice instead.
        /// </summary>
        private void linkRadiobutton_Checked(object sender, RoutedEventArgs e)
        {
            this.linkPanel.Visibility = Visibility.Visible;
            this.documentPanel.Visibility = Visibility.Collapsed;
            this.appPanel.Visibility = Visibility.Collapsed;

            this.getAppButton.Text = MobilityWebConsoleStringResources.ViewButton;

            this.gridUpdate.Visibility = Visibility.Collapsed;
            
            this.DisplayPreviewIcon();
        }

        /// <summary>
        /// Stamps the version with the current time as text, which Save parses back into the item's
        /// Version.
        /// </summary>
        private void buttonUpdate_Click(object sender, RoutedEventArgs e)
        {
            textblockVersion.Text = DateTime.Now.ToString();
        }

        private void ChildWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Built on first use and shared by all dialogs. Android comes first, which makes it the
        /// entry that ChildWindow_Loaded selects at index 0.
        /// </summary>
        public static List<OSTypeStringPair> OSTypeStringPairs
        {
            get
            {
                if (osTypeStringPairs == null)
                {
                    osTypeStringPairs = new List<OSTypeStringPair>()
                    {

                        new OSTypeStringPair() { 
                            OSType = OS.Android,
                            OSTypeString = MobilityWebConsoleStringResources.ContentOSTypeAndroid
                        },
                        new OSTypeStringPair() { 
                            OSType = OS.IOS, 
                            OSTypeString = MobilityWebConsoleStringResources.ContentOSTypeiOS
                        }
                    };
                }

                return osTypeStringPairs;
            }
        }


        /// <summary>
        /// All five targets in one cached list; the target combo in this dialog is filled from
        /// GetTargetStringPairs instead, which narrows them per OS.
        /// </summary>
        public static List<TargetStringPair> TargetStringPairs
        {
            get
            {
                if (targetStringPairs == null)
                {
                    targetStringPairs = new List<TargetStringPair>()
                    {
                        
                        new TargetStringPair()
                        {
                            Target = Target.any,
                            TargetString = MobilityWebConsoleStringResources.ContentOSTypeAll

                        },
                        new TargetStringPair()
                        {
                            Target = Target.AndroidPhone, 
                            TargetString = MobilityWebConsoleStringResources.ContentOSTargetAndroidPhone
                        },
                        new TargetStringPair()
                        {
                            Target = Target.AndroidTablet,
                            TargetString = MobilityWebConsoleStringResources.ContentOSTargetAndroidTablet
                        },
                        new TargetStringPair() 
                        {
                            Target = Target.iOSPhone, 
                            TargetString = MobilityWebConsoleStringResources.ContentOSTargetiPhone
                        },
                        new TargetStringPair() 
                        { 
                            Target = Target.iOSTablet, 
                            TargetString = MobilityWebConsoleStringResources.ContentOSTargetiPad 
                        }
                    };
                }

                return targetStringPairs;
            }
        }


        /// <summary>
        /// Returns applicable/valid target string pairs given the OS type.
        /// </summary>
        /// <param name="selectedOSType"></param>
        /// <returns></returns>
        public List<TargetStringPair> GetTargetStringPairs(OS selectedOSType)
        {
            // Builds a new list on every call, always starting with the any target at index 0,
            // which cbOSType_SelectionChanged selects by default. Android gets the two Android
            // targets, and every other OS gets the two iOS ones.
            List<TargetStringPair> tPairList = new List<TargetStringPair>();

            tPairList.Add(new TargetStringPair()
            {
                Target = Target.any,
                TargetString = MobilityWebConsoleStringResources.ContentOSTypeAll

            });
            if (selectedOSType == OS.Android)
            {
                tPairList.Add(
                new TargetStringPair()
                {
                    Target = Target.AndroidPhone,
                    TargetString = MobilityWebConsoleStringResources.ContentOSTargetAndroidPhone
                });
                tPairList.Add(
                new TargetStringPair()
                {
                    Target = Target.AndroidTablet,
                    TargetString = MobilityWebConsoleStringResources.ContentOSTargetAndroidTablet
                });
            }
            else
            {
                tPairList.Add(
                new TargetStringPair()
                {
                    Target = Target.iOSPhone,
                    TargetString = MobilityWebConsoleStringResources.ContentOSTargetiPhone
                });
                tPairList.Add(
                new TargetStringPair()
                {
                    Target = Target.iOSTablet,
                    TargetString = MobilityWebConsoleStringResources.ContentOSTargetiPad
                });
            }
            return tPairList;
        }

        /// <summary>
        /// String pairs to aid binding for position of Version pulldowns
        /// </summary>
        public static Dictionary<Version, VersionStringPair> VersionStringPairs
        {
            // Maps each known version to one cached pair. Add would throw on a repeated key, so
            // each version appears only once.
            get
            {
                if (versionStringPairs == null)
                {
                    versionStringPairs = new Dictionary<Version, VersionStringPair>();
                    versionStringPairs.Add(Version.Unknown, new VersionStringPair()
                    {
                        Version = Version.Unknown,
                        VersionString = MobilityWebConsoleStringResources.ContentOSVersionUnknown
                    });
                    versionStringPairs.Add(Version.all, new VersionStringPair()
                    {
                        Version = Version.all,
                        VersionString = MobilityWebConsoleStringResources.ContentOSVersionAll
                    });
                    //android APIs
                    versionStringPairs.Add(Version.GingerBread2_3, new VersionStringPair()
                    {
                        Version = Version.GingerBread2_3,
                        VersionString = MobilityWebConsoleStringResources.ContentOSVersionGingerBread2_3
                    });
                    versionStringPairs.Add(Version.Honeycomb3_0, new VersionStringPair()
                    {
                        Version = Version.Honeycomb3_0,
                        VersionString = MobilityWebConsoleStringResources.ContentOSVersionHoneycomb3_0
                    });
                    versionStringPairs.Add(Version.Honeycomb3_1, new VersionStringPair()
                    {
                        Version = Version.Honeycomb3_1,
                        VersionString = MobilityWebConsoleStringResources.ContentOSVersionHoneycomb3_1
                    });
                    versionStringPairs.Add(Version.Honeycomb3_2, new VersionStringPair()
                    {
                        Version = Version.Honeycomb3_2,
                        VersionString = MobilityWebConsoleStringResources.ContentOSVersionHoneycomb3_2
                    });
                    versionStringPairs.Add(Version.IceCreamSandwich4_0, new VersionStringPair()
                    {
                        Version = Version.IceCreamSandwich4_0,
                        VersionString = MobilityWebConsoleStringResources.ContentOSVersionIceCreamSandwich4_0
                    });

                    //iOS versions
                    versionStringPairs.Add(Version.IOS4_0, new VersionStringPair()
                    {
                        Version = Version.IOS4_0,
                        VersionString = MobilityWebConsoleStringResources.ContentOSVersionIOS4_0
                    });
                    versionStringPairs.Add(Version.IOS4_1, new VersionStringPair()
                    {
                        Version = Version.IOS4_1,
                        VersionString = MobilityWebConsoleStringResources.ContentOSVersionIOS4_1
                    });
                    versionStringPairs.Add(Version.IOS4_2, new VersionStringPair()
                    {
                        Version = Version.IOS4_2,
                        VersionString = MobilityWebConsoleStringResources.ContentOSVersionIOS4_2
                    });
                    versionStringPairs.Add(Version.IOS4_3, new VersionStringPair()
                    {
                        Version = Version.IOS4_3,
                        VersionString = MobilityWebConsoleStringResources.ContentOSVersionIOS4_3
                    });
                    versionStringPairs.Add(Version.IOS5_0, new VersionStringPair()
                    {
                        Version = Version.IOS5_0,
                        VersionString = MobilityWebConsoleStringResources.ContentOSVersionIOS5_0
                    });
                                      
                }

                return versionStringPairs;
            }
        }


        /// <summary>
        /// Returns applicable/valid version string pairs given the OS type and platformlist.
        /// </summary>
        /// <param name="selectedOSType"></param>
        /// <returns></returns>
        public List<VersionStringPair> GetVersionStringPairs(List<LaunchPad.Common.DataContracts.Platform> platformList, Target selectedOSType)
        {
            // Keeps the version pairs of platforms whose target equals the given one, in
            // first-seen order without repeats. Contains compares references, which works because
            // every lookup returns the same cached pair for a version; two platforms with IOS5_0
            // add one entry. A platform whose version has no entry in VersionStringPairs makes the
            // indexer throw.
            List<VersionStringPair> vPairList = new List<VersionStringPair>();

            foreach (LaunchPad.Common.DataContracts.Platform p in platformList)
            {
                if (p.Target == selectedOSType && !(vPairList.Contains(VersionStringPairs[p.Version])))
                {
                    vPairList.Add(VersionStringPairs[p.Version]);
                }
            }

            return vPairList;
        }



        /// <summary>
        /// Pairs an enum value with its display text; the combo boxes show the text through
        /// DisplayMemberPath.
        /// </summary>
        public class OSTypeStringPair
        {
            public OS OSType { get; set; }
            public string OSTypeString { get; set; }
        }


        public class TargetStringPair
        {
            public Target Target { get; set; }
            public string TargetString { get; set; }
        }

        public class VersionStringPair
        {
            public Version Version { get; set; }
            public string VersionString { get; set; }
        }

        /// <summary>
        /// Reloads the targets for the newly chosen OS, selects the any entry and updates the
        /// launch path hint. It runs for user picks and for selections made in code alike.
        /// </summary>
        private void cbOSType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ComboBox comboBoxControl = sender as ComboBox;
            if (comboBoxControl == null)
            {
                return;
            }

            cbOSTarget.ItemsSource = GetTargetStringPairs(((OSTypeStringPair)comboBoxControl.SelectedItem).OSType);
            cbOSTarget.SelectedIndex = 0;
            SetLaunchPathWatermark();
        }



        #endregion
        /// <summary>
        /// Clears the selection right away so the combo acts as a list of check boxes rather than a
        /// picker; the nested change this causes only sets null again.
        /// </summary>
        private void comboCategory_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            this.comboCategory.SelectedItem = null;
        }


        /// <summary>
        /// Static caches shared by every dialog instance, filled on first read by the properties
        /// above.
        /// </summary>
        private static List<OSTypeStringPair> osTypeStringPairs;
        private static List<TargetStringPair> targetStringPairs;
        private static Dictionary<Version, VersionStringPair> versionStringPairs;


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when there is a subscriber.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// Announces BindingCategories once the drop-down closes, when the ticks made inside it are
        /// final.
        /// </summary>
        private void comboCategory_DropDownClosed(object sender, EventArgs e)
        {
            this.RaisePropertyChanged("BindingCategories");
        }
    }

}
