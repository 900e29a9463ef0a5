/*
 * Edits a subscribed calendar payload held in the selected tree node's context. OnNavigatedTo
 * takes that context from the session, wires the tree view's shared Save and Cancel buttons and
 * fills the controls, and every later edit marks the page dirty and enables those buttons. Save
 * checks that name and URL are filled in, copies the controls into the payload while flagging
 * changed fields as utilized, then updates the node on the server and its tree label. Cancel
 * refreshes a node saved before or removes a never-saved one and selects its parent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using MasterEditor;
using MasterEditor.Validation;
using MasterEditor.TreeViewObjects;
using MasterEditor.SubscribedCalsService;
using System.Windows.Media;

namespace MasterPolicyEditor
{
    public partial class SubscribedCalendar : Page
    {
        /// <summary>
        /// Node context from the session, source of the payload, tree node, state controller and
        /// error list.
        /// </summary>
        private TreeViewNodeContext context;
        /// <summary>
        /// Null until OnNavigatedTo; SetPageDirty ignores calls until then.
        /// </summary>
        private PageStateControl pageState;

        private Button btnSave;
        private Button btnCancel;

        /// <summary>
        /// tbName's border as first built, handed to each validation call as the normal border.
        /// </summary>
        private Brush tbDefaultBorderBrush;

        public SubscribedCalendar()
        {
            InitializeComponent();
            tbDefaultBorderBrush = tbName.BorderBrush;
        }

        /// <summary>
        /// Fills the controls from the payload and ends with the controller's stored dirty state,
        /// so pending edits keep Save and Cancel enabled.
        /// </summary>
        private void PopulatePage()
        {
            // lets cast to the payload
            SubscribedCalsPayload payload = (SubscribedCalsPayload)context.Payload;
            if (null != payload)
            {
                // Populate the Name
                tbName.Text = payload.PayloadDisplayName;

                // Populate the Description
                tbDesc.Text = payload.PayloadDescription;

                // Populate the Subscribed Cal URL.
                tbSubsCalURL.Text = (string)payload.SubCalAccountHostName;

                // Populate the Subscribed Cal User account
                tbSubsCalUserName.Text = (string)payload.SubCalAccountUsername;

                // Populate the Subscribed Cal Password
                tbSubsCalPswd.Password = (string)payload.SubCalAccountPassword;

                // Populate the Use SSL button
                cbSubsCalSSL.IsChecked = (bool)payload.SubCalAccountUseSSL;

                SetPageDirty(context.StateController.IsDirty);
            }
        }

        /// <summary>
        /// Copies the controls into the payload; called from SaveChanges after ValidatePage passes.
        /// </summary>
        public void DoDataExchange()
        {
            // lets cast to the payload
            SubscribedCalsPayload payload = (SubscribedCalsPayload)context.Payload;

            // Name & Description
            payload.PayloadDisplayName = tbName.Text;
            // The description box feeds both the payload description and the account description.
            payload.PayloadDescription = payload.SubCalAccountDescription = tbDesc.Text;

            // Each Utilized flag is sticky: it turns true when the box differs from the stored
            // value, and the old flag is OR'd in, so reverting later leaves it true. Example:
            // stored user u1, box u1, flag false gives false; box u2 gives true.
            payload.SubCalAccountHostName.Utilized = (payload.SubCalAccountHostName != tbSubsCalURL.Text || payload.SubCalAccountHostName.Utilized);
            payload.SubCalAccountHostName = tbSubsCalURL.Text;

            payload.SubCalAccountUsername.Utilized = (payload.SubCalAccountUsername != tbSubsCalUserName.Text || payload.SubCalAccountUsername.Utilized);
            payload.SubCalAccountUsername = tbSubsCalUserName.Text;

            payload.SubCalAccountPassword.Utilized = (payload.SubCalAccountPassword != tbSubsCalPswd.Password || payload.SubCalAccountPassword.Utilized);
            payload.SubCalAccountPassword = tbSubsCalPswd.Password;

            payload.SubCalAccountUseSSL.Utilized = (payload.SubCalAccountUseSSL != cbSubsCalSSL.IsChecked || payload.SubCalAccountUseSSL.Utilized);
            payload.SubCalAccountUseSSL = cbSubsCalSSL.IsChecked;

            if (DidNameChange()) UpdateName();
        }

      

        /// <summary>
        /// Without a "context" entry in the session nothing is wired or filled.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (SessionManager.SessionObj.ContainsKey("context"))
            {

                context = (TreeViewNodeContext)SessionManager.SessionObj["context"];
                if (null != context)
                {
                    btnSave = (Button)context.AssociatedNode.ParentTreeView.FindName("btnSave");
                    // The buttons belong to the tree view and outlive this page, so
                    // OnNavigatedFrom must detach these handlers.
                    btnSave.Click += new RoutedEventHandler(btnSave_Click);

                    btnCancel = (Button)context.AssociatedNode.ParentTreeView.FindName("btnCancel");
                    btnCancel.Click += new RoutedEventHandler(btnCancel_Click);

                    // Set before PopulatePage so its SetPageDirty call takes effect.
                    this.pageState = context.StateController;
                    PopulatePage();
                }
            }

        }

        /// <summary>
        /// Sends the node through UpdateNode, then syncs its tree label with the payload name.
        /// </summary>
        public void UpdateToServer()
        {
            MasterEditorTreeViewNode associatedTreeViewNode = (MasterEditorTreeViewNode)context.AssociatedNode;
            associatedTreeViewNode.UpdateNode();
            UpdateName();
        }

        /// <summary>
        /// Errors are cleared first; on success HasBeenSaved switches Cancel to refreshing the node
        /// instead of removing it, and the buttons are disabled before the save runs.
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
        /// Both checks always run, so each blank field gets its own message; only name and URL are
        /// required.
        /// </summary>
        private bool ValidatePage()
        {
            bool pageValid = true;

            // verify the Name field is filled in
            if (!ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush))
            {
                pageValid = false;
            }

            // verify the URL field is filled in
            if (!ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbSubsCalURL, "URL cannot be left blank", context, tbDefaultBorderBrush))
            {
                pageValid = false;
            }

            return pageValid;
        }


        /// <summary>
        /// Sets the controller flag and enables or disables Save and Cancel together.
        /// </summary>
        private void SetPageDirty(bool isDirty)
        {
            if (null != pageState)
            {
                pageState.SetDirty(isDirty);
                btnSave.IsEnabled = isDirty;
                btnCancel.IsEnabled = isDirty;
            }
        }



        /// <summary>
        /// A saved node is refreshed; an unsaved one is removed from its parent's Items (or the
        /// tree's when it has no parent), and its parent, read beforehand, becomes the selection.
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
                ComponentArt.Silverlight.UI.Navigation.TreeView treeView = context.AssociatedNode.ParentTreeView;

                ComponentArt.Silverlight.UI.Navigation.TreeViewNode newSelectedNode = treeView.SelectedNode.ParentNode;

                // remove from tree

                if (null != newSelectedNode)
                    newSelectedNode.Items.Remove(treeView.SelectedNode);
                else
                    treeView.Items.Remove(treeView.SelectedNode);

                SetPageDirty(false);

                // Navigate to parents page

                treeView.SelectedNode = newSelectedNode;


            }

            SetPageDirty(false);
        }


        /// <summary>
        /// The payload must be filled before UpdateToServer sends the node.
        /// </summary>
        private void SaveChanges()
        {
            DoDataExchange();
            pageState.SetDirty(false);
            UpdateToServer();
        }

        private bool DidNameChange()
        {
            bool changed = false;
            BasicPayload cera = (BasicPayload)context.Payload;

            if (!cera.PayloadDisplayName.Equals(tbName.Text))
                return true;

            return changed;
        }

        /// <summary>
        /// Finds the tree node by the payload's PayloadUUID and sets its label to the display name.
        /// </summary>
        private void UpdateName()
        {
            // Get the node from the tree
            BasicPayload cera = (BasicPayload)context.Payload;
            object nameNode = context.AssociatedNode.ParentTreeView.FindName(cera.PayloadUUID);
            ((ComponentArt.Silverlight.UI.Navigation.TreeViewNode)nameNode).Text = cera.PayloadDisplayName;
        }

        /// <summary>
        /// Detaches with new delegates, which equal the attached ones because they share method and
        /// target.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (null != btnSave)
                btnSave.Click -= new RoutedEventHandler(btnSave_Click);
            if (null != btnCancel)
                btnCancel.Click -= new RoutedEventHandler(btnCancel_Click);

        }

        /// <summary>
        /// Writes a non-blank, changed name to the payload right away and marks the page dirty.
        /// </summary>
        private void tbName_LostFocus(object sender, RoutedEventArgs e)
        {
            BasicPayload payload = (BasicPayload)context.Payload;

            // Make sure its not blank first
            if (ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush))
            {
                if (DidNameChange())
                {
                    SetPageDirty(true);
                    payload.PayloadDisplayName = tbName.Text;
                }
            }
        }

        #region dirtyTests

        /*
         * This region is for detecting when things on the page go dirty and activates the
         * Save/Cancel buttons
         * 
         */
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


        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            SetPageDirty(true);
        }
        #endregion

        /// <summary>
        /// Checks the URL when focus leaves so the blank-field message appears before Save.
        /// </summary>
        private void tbSubsCalURL_LostFocus(object sender, RoutedEventArgs e)
        {
            ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbSubsCalURL, "URL cannot be left blank", context, tbDefaultBorderBrush);
        }
    }
    
}
