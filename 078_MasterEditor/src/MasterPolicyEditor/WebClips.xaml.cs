/*
 * Edits one web-shortcut payload taken from the tree node context that navigation left in
 * SessionManager. OnNavigatedTo picks up that context, attaches to the Save and Cancel buttons
 * that live on the tree's parent, and fills the controls. From then on, any text change or
 * checkbox click marks the page dirty, which enables both buttons. Save validates the name and
 * URL, copies every control back into the payload through DoDataExchange and hands it to the
 * node's UpdateNode. Cancel either reloads a node that was saved or deletes one that never was. A
 * chosen icon waits in iconBytes until the next save copies it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using MasterEditor;
using MasterEditor.WebClipsService;
using MasterEditor.TreeViewObjects;
using MasterEditor.Validation;
using MasterPolicyEditorLib;
using TreeView = ComponentArt.Silverlight.UI.Navigation.TreeView;
using TreeViewNode = ComponentArt.Silverlight.UI.Navigation.TreeViewNode;

namespace MasterPolicyEditor
{
    public partial class WebClips : Page
    {
        /// <summary>
        /// Shared with the tree node; it holds the payload, the error log and the dirty-state
        /// controller, and is null until OnNavigatedTo reads it from the session.
        /// </summary>
        private TreeViewNodeContext context;
        /// <summary>
        /// Same object as context.StateController; while it is null SetPageDirty does nothing, so
        /// events raised before navigation leave the buttons untouched.
        /// </summary>
        private PageStateControl pageState;

        /// <summary>
        /// Save and Cancel belong to the tree's parent rather than this page, so their handlers are
        /// attached on arrival and detached on leaving.
        /// </summary>
        private Button btnSave;
        private Button btnCancel;

        /// <summary>
        /// PNG bytes of a newly chosen icon; it stays null until a 59×60 file is picked, and
        /// DoDataExchange only replaces payload.Icon when it is set.
        /// </summary>
        byte[] iconBytes;

        /// <summary>
        /// Border brush captured before any validation can recolour the box; the validators get it
        /// to restore a box once its error clears.
        /// </summary>
        private Brush tbDefaultBorderBrush;

        public WebClips()
        {
            InitializeComponent();

            tbDefaultBorderBrush = tbName.BorderBrush;
        }

        /// <summary>
        /// Copies the payload into the controls and clears any errors shown for a previous node,
        /// even when the payload is null.
        /// </summary>
        private void PopulatePage()
        {
            WebClipsPayload payload = (WebClipsPayload)context.Payload;

            if (payload != null)
            {
                tbName.Text = payload.PayloadDisplayName;
                tbDesc.Text = payload.PayloadDescription;
                tbWebClipsURL.Text = (string)payload.URL;
                cbWebClipsRemovable.IsChecked = payload.IsRemovable;
                cbWebClipsPrecomposedIcon.IsChecked = payload.Precomposed;
                cbWebClipsFullScreen.IsChecked = payload.FullScreen;

                // An empty Icon array leaves the image control as it is; otherwise the stored
                // bytes are decoded into a bitmap.
                if ((payload.Icon.Length > 0))
                {
                    System.IO.MemoryStream mStream = new System.IO.MemoryStream(payload.Icon);
                    ImageSource imgSource = new BitmapImage();
                    ((BitmapSource)imgSource).SetSource(mStream);

                    iconWebClips.Source = imgSource;
                }

                // Setting the text boxes above raises TextChanged, which marks the page dirty, so
                // the controller's real state is reapplied here.
                SetPageDirty(context.StateController.IsDirty);
            }

            context.RemoveAllErrors();
        }

        /// <summary>
        /// Copies every control value into the payload and is called by SaveChanges just before the
        /// payload is sent; the display name and the tree label are set to the same text.
        /// </summary>
        public void DoDataExchange()
        {
            WebClipsPayload payload = (WebClipsPayload)context.Payload;

            payload.PayloadDisplayName = payload.Label = tbName.Text;
            payload.PayloadDescription = tbDesc.Text;

            // Each Utilized flag turns on when the control differs from the stored value and, once
            // on, stays on; it is computed from the old value, which is why it comes before the
            // assignment.
            payload.URL.Utilized = (payload.URL != tbWebClipsURL.Text || payload.URL.Utilized);
            payload.URL = tbWebClipsURL.Text;

            payload.IsRemovable.Utilized = (payload.IsRemovable != cbWebClipsRemovable.IsChecked || payload.IsRemovable.Utilized);
            // An indeterminate checkbox, with IsChecked null, stores null rather than false; the
            // same holds for the two checkboxes below.
            payload.IsRemovable = cbWebClipsRemovable.IsChecked.HasValue ? (MPEBool)cbWebClipsRemovable.IsChecked.Value : null;

            payload.Precomposed.Utilized = (payload.Precomposed != cbWebClipsPrecomposedIcon.IsChecked || payload.Precomposed.Utilized);
            payload.Precomposed = cbWebClipsPrecomposedIcon.IsChecked.HasValue ? (MPEBool)cbWebClipsPrecomposedIcon.IsChecked.Value : null;

            payload.FullScreen.Utilized = (payload.FullScreen != cbWebClipsFullScreen.IsChecked || payload.FullScreen.Utilized);
            payload.FullScreen = cbWebClipsFullScreen.IsChecked.HasValue ? (MPEBool)cbWebClipsFullScreen.IsChecked.Value : null;

            if (iconBytes != null)
            {
                payload.Icon = iconBytes;
            }

            if (DidNameChange())
            {
                UpdateName();
            }

            context.RemoveAllErrors();
        }

        /// <summary>
        /// Accepts only a file whose extension is exactly ".png" and whose decoded size is 59
        /// pixels wide by 60 high; anything else keeps the current icon and logs an error to the
        /// user.
        /// </summary>
        private void btnWebClipsIconChooser_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Multiselect = false;

            if (fileDialog.ShowDialog() ?? default(bool))
            {
                if (fileDialog.File.Extension.Equals(".png"))
                {
                    // save a reference to the file stream
                    System.IO.FileStream fileStream = fileDialog.File.OpenRead();

                    // save the file as a byte array
                    byte[] result = new byte[fileDialog.File.Length];
                    // The file is read into result; these bytes, not the bitmap, are what later
                    // reach the payload.
                    fileStream.Read(result, 0, (int)fileStream.Length);
                    fileStream.Position = 0;

                    // check the image size - set as a valid image if the size is correct
                    ImageSource imgSource = new BitmapImage();
                    ((BitmapSource)imgSource).SetSource(fileStream);
                    BitmapImage img = ((BitmapImage)imgSource);
                    fileStream.Close();

                    if (img.PixelWidth == 59 && img.PixelHeight == 60)
                    {
                        iconWebClips.Source = imgSource;
                        this.iconBytes = result;

                        // A new icon counts as an edit even though no text changed.
                        SetPageDirty(true);
                    }
                    else
                    {
                        context.LogErrorToUser("PNG image must be 59 x 60.", MainPage.ZENBEVIAErrorType.Error);
                    }
                }
                else
                {
                    context.LogErrorToUser("Selected image must be of type .png!", MainPage.ZENBEVIAErrorType.Error);
                }
            }
        }

        /// <summary>
        /// Runs on each navigation to the page and does nothing when the session holds no context.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (SessionManager.SessionObj.ContainsKey("context"))
            {
                context = (TreeViewNodeContext)SessionManager.SessionObj["context"];

                if (context != null)
                {
                    btnSave = (Button)context.AssociatedNode.ParentTreeView.FindName("btnSave");
                    btnSave.Click += new RoutedEventHandler(btnSave_Click);

                    btnCancel = (Button)context.AssociatedNode.ParentTreeView.FindName("btnCancel");
                    btnCancel.Click += new RoutedEventHandler(btnCancel_Click);

                    // pageState has to be set before PopulatePage, because SetPageDirty ignores
                    // calls while it is null.
                    pageState = context.StateController;

                    PopulatePage();
                }
            }
        }

        /// <summary>
        /// Sends the payload through the node's own service call, then sets the tree node's caption
        /// to the display name.
        /// </summary>
        public void UpdateToServer()
        {
            ((MasterEditorTreeViewNode)context.AssociatedNode).UpdateNode();
            UpdateName();
        }

        /// <summary>
        /// Nothing is written while validation fails, and the validators' errors stay visible;
        /// HasBeenSaved later decides whether Cancel reloads or deletes the node.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            context.RemoveAllErrors();

            if (ValidatePage())
            {
                context.HasBeenSaved = true;
                SetPageDirty(false);
                SaveChanges();
            }
        }

        /// <summary>
        /// Keeps the state controller and both buttons in step, so the buttons are enabled exactly
        /// when the page is dirty.
        /// </summary>
        private void SetPageDirty(bool isDirty)
        {
            if (pageState != null)
            {
                pageState.SetDirty(isDirty);
                btnSave.IsEnabled = isDirty;
                btnCancel.IsEnabled = isDirty;
            }
        }

        /// <summary>
        /// A node saved at least once is reloaded from the server; a node never saved is removed
        /// from the tree and its parent is selected instead.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            context.RemoveAllErrors();

            if (context.HasBeenSaved)
            {
                ((MasterEditorTreeViewNode)context.AssociatedNode).RefreshNode();
            }
            else
            {
                TreeView tree = context.AssociatedNode.ParentTreeView;
                TreeViewNode parent = tree.SelectedNode.ParentNode;
                // Removes the selected node, which is taken to be the node this page edits.
                if (parent != null)
                {
                    parent.Items.Remove(tree.SelectedNode);
                }
                else
                {
                    tree.Items.Remove(tree.SelectedNode);
                }

                // Dirty state is cleared before the selection moves to the parent.
                SetPageDirty(false);

                tree.SelectedNode = parent;
            }

            SetPageDirty(false);
        }

        /// <summary>
        /// Order matters: the payload is filled from the controls before UpdateToServer sends it.
        /// </summary>
        private void SaveChanges()
        {
            DoDataExchange();
            pageState.SetDirty(false);
            UpdateToServer();
        }

        /// <summary>
        /// Compares the payload's stored display name with the name box; once DoDataExchange or
        /// tbName_LostFocus has copied the text, the two are equal.
        /// </summary>
        private bool DidNameChange()
        {
            BasicPayload payload = (BasicPayload)context.Payload;
            bool changed = !payload.PayloadDisplayName.Equals(tbName.Text);
            return changed;
        }

        /// <summary>
        /// Finds the tree node whose Name is the payload UUID and sets its caption to the display
        /// name.
        /// </summary>
        private void UpdateName()
        {
            BasicPayload payload = (BasicPayload)context.Payload;
            object obj = context.AssociatedNode.ParentTreeView.FindName(payload.PayloadUUID);
            ((TreeViewNode)obj).Text = payload.PayloadDisplayName;
        }

        /// <summary>
        /// The new delegates point to the same methods and compare equal, so the handlers attached
        /// in OnNavigatedTo are removed and repeated visits do not stack them.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (btnSave != null)
            {
                btnSave.Click -= new RoutedEventHandler(btnSave_Click);
            }
            if (btnCancel != null)
            {
                btnCancel.Click -= new RoutedEventHandler(btnCancel_Click);
            }
        }

        /// <summary>
        /// A non-empty, changed name is written straight into the payload without waiting for Save,
        /// and the page is marked dirty.
        /// </summary>
        private void tbName_LostFocus(object sender, RoutedEventArgs e)
        {
            BasicPayload payload = (BasicPayload)context.Payload;

            if (ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush) && DidNameChange())
            {
                SetPageDirty(true);

                payload.PayloadDisplayName = tbName.Text;
            }
        }

        private void tbTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetPageDirty(true);
        }

        private void cbCheckBox_Click(object sender, RoutedEventArgs e)
        {
            SetPageDirty(true);
        }

        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetPageDirty(true);
        }

        /// <summary>
        /// Runs both checks even when the first fails, so both boxes show their errors at once.
        /// </summary>
        private Boolean ValidatePage()
        {
            Boolean result = true;

            if (!ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush))
            {
                result = false;
            }
            if (!ZENBEVIAValidation.ValidateTextBoxURL(tbWebClipsURL, "Invalid URL", context, tbDefaultBorderBrush))
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Gives immediate feedback on the URL; the result is ignored here, and ValidatePage
        /// repeats the check on save.
        /// </summary>
        private void URLTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ZENBEVIAValidation.ValidateTextBoxURL(tbWebClipsURL, "Invalid URL", context, tbDefaultBorderBrush);
        }
    }
}
