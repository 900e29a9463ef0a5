/*
 * Edits a CardDAV account payload held in the selected tree node's context. On navigation the page
 * takes that context from the session, hooks the tree view's shared Save and Cancel buttons and
 * copies payload values into the controls. Any edit marks the page dirty, which enables both
 * buttons. Save clears old errors, checks name, host and port, then copies the controls back into
 * the payload, flags changed fields as utilized, and updates the node and its tree label. Cancel
 * either refreshes a node saved before or drops an unsaved one from the tree and selects its
 * parent, and leaving the page unhooks the buttons.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using MasterEditor;
using MasterPolicyEditorLib;
using System.Windows.Input;
using MasterEditor.Validation;
using MasterEditor.TreeViewObjects;
using MasterEditor.CardDAVService;
using System.Windows.Media;

namespace MasterPolicyEditor
{
    public partial class CardDAV : Page
    {
        /// <summary>
        /// Node context taken from the session in OnNavigatedTo; it supplies the payload, the tree
        /// node, the state controller and the error list used by validation.
        /// </summary>
        private TreeViewNodeContext context;
        /// <summary>
        /// Same object as context.StateController; it stays null until OnNavigatedTo, which
        /// SetPageDirty relies on.
        /// </summary>
        private PageStateControl pageState;

        /// <summary>
        /// Save and Cancel belong to the tree view, not this page, and are looked up by name each
        /// time the page is shown.
        /// </summary>
        private Button btnSave;
        private Button btnCancel;

        /// <summary>
        /// Border brush of tbName as first created, passed to every validation call as the normal
        /// look for a field.
        /// </summary>
        private Brush tbDefaultBorderBrush;


        public CardDAV()
        {
            InitializeComponent();
            tbDefaultBorderBrush = tbName.BorderBrush;
        }

        /// <summary>
        /// Copies payload values into the controls; runs from OnNavigatedTo after pageState is set,
        /// and a null payload leaves the controls as they are.
        /// </summary>
        private void PopulatePage()
        {
            // lets cast to the payload
            CardDAVPayload payload = (CardDAVPayload)context.Payload;
            if (null != payload)
            {
                // Populate the Name
                tbName.Text = payload.PayloadDisplayName;

                // Populate the Description
                tbDesc.Text = payload.PayloadDescription;

                // Populate the CardDav host name
                tbCardDavHostName.Text = (string)payload.CardDAVHostName;

                // Populate the CardDav Host Port
                tbCardDAVHostNamePort.Text = payload.CardDAVPort.ToString();

                // Populate the CardDav Resource path
                tbCardDavPrincipalURL.Text = (string)payload.CardDAVPrincipalURL;

                // Populate the CardDav User account
                tbCardDavAcctUserName.Text = (string)payload.CardDAVUsername;

                // Populate the CardDav Password
                tbCardDavPswd.Password = (string)payload.CardDAVPassword;

                // Populate the Use SSL button
                cbCardDAVSSL.IsChecked = (bool)payload.CardDAVUseSSL;

                // Restores the dirty state the controller already held, so returning to a node
                // with pending edits keeps Save and Cancel enabled.
                SetPageDirty(context.StateController.IsDirty);
            }
        }

        /// <summary>
        /// Writes the controls back into the payload; within this page it runs only from
        /// SaveChanges, after ValidatePage has passed.
        /// </summary>
        public void DoDataExchange()
        {
            // lets cast to the payload
            CardDAVPayload payload = (CardDAVPayload)context.Payload;

            // Name & Description
            payload.PayloadDisplayName = payload.CardDAVAccountDescription = tbName.Text;
            payload.PayloadDescription = tbDesc.Text;

            // Utilized turns true once the box differs from the stored value and then stays true,
            // because its old value is OR'd in. Example: stored host1, box host1, flag false gives
            // false; box host2 gives true, and a later save back to host1 keeps true.
            payload.CardDAVHostName.Utilized  = ( payload.CardDAVHostName != tbCardDavHostName.Text || payload.CardDAVHostName.Utilized );
            payload.CardDAVHostName = tbCardDavHostName.Text;

            // Int32.Parse throws on text that is not a whole number, which is why the port check
            // in ValidatePage must pass first.
            Int32 cdavHostPort = Int32.Parse( tbCardDAVHostNamePort.Text);
            payload.CardDAVPort.Utilized = ( payload.CardDAVPort != cdavHostPort || payload.CardDAVPort.Utilized );
            payload.CardDAVPort = cdavHostPort;

            payload.CardDAVPrincipalURL.Utilized = ( payload.CardDAVPrincipalURL != tbCardDavPrincipalURL.Text || payload.CardDAVPrincipalURL.Utilized );
            payload.CardDAVPrincipalURL = tbCardDavPrincipalURL.Text;

            payload.CardDAVUsername.Utilized = ( payload.CardDAVUsername != tbCardDavAcctUserName.Text || payload.CardDAVUsername.Utilized );
            payload.CardDAVUsername = tbCardDavAcctUserName.Text;

            payload.CardDAVPassword.Utilized = ( payload.CardDAVPassword != tbCardDavPswd.Password || payload.CardDAVPassword.Utilized );
            payload.CardDAVPassword = tbCardDavPswd.Password;

            payload.CardDAVUseSSL.Utilized = ( payload.CardDAVUseSSL != cbCardDAVSSL.IsChecked || payload.CardDAVUseSSL.Utilized );
            payload.CardDAVUseSSL = cbCardDAVSSL.IsChecked;

            if (DidNameChange()) UpdateName();
        }



        /// <summary>
        /// Key filter for the port box: top-row digits without Shift, numpad digits, Shift,
        /// Backspace and Tab pass; any other key is marked handled so the box ignores it.
        /// </summary>
        private void Numclient_KeyDown(object sender, KeyEventArgs e)
        {
            // This disallows anything but numbers to be entered

            if (e.Key >= Key.D0 && e.Key <= Key.D9)
            {
                // Shift with a top-row digit types a symbol, so that combination is blocked; the
                // test is an exact match, so only Shift alone counts.
                if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    e.Handled = true;
                }
            }
            else if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
            {
                // Allowed
            }
            else if (e.Key == Key.Shift || e.Key == Key.Back || e.Key == Key.Tab)
            {
                // Allowed
            }
            else
            {
                e.Handled = true;
            }

        }

        /// <summary>
        /// Reads the node context stored in the session under "context"; without it the page stays
        /// empty and the buttons stay unhooked.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (SessionManager.SessionObj.ContainsKey("context"))
            {

                context = (TreeViewNodeContext)SessionManager.SessionObj["context"];
                if (null != context)
                {
                    btnSave = (Button)context.AssociatedNode.ParentTreeView.FindName("btnSave");
                    // Handlers added here must be removed in OnNavigatedFrom, since the buttons
                    // outlive the page and would otherwise keep calling pages shown earlier.
                    btnSave.Click += new RoutedEventHandler(btnSave_Click);

                    btnCancel = (Button)context.AssociatedNode.ParentTreeView.FindName("btnCancel");
                    btnCancel.Click += new RoutedEventHandler(btnCancel_Click);

                    // pageState has to be set before PopulatePage, because SetPageDirty does
                    // nothing while it is null.
                    this.pageState = context.StateController;
                    PopulatePage();
                }
            }

        }

        /// <summary>
        /// Pushes the node through UpdateNode, then sets its tree label to the payload's display
        /// name.
        /// </summary>
        public void UpdateToServer()
        {
            MasterEditorTreeViewNode associatedTreeViewNode = (MasterEditorTreeViewNode)context.AssociatedNode;
            associatedTreeViewNode.UpdateNode();
            UpdateName();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Clears markers from an earlier attempt so only current failures show.
            context.RemoveAllErrors();

            if (ValidatePage())
            {
                // HasBeenSaved tells Cancel to refresh this node instead of deleting it from the
                // tree.
                context.HasBeenSaved = true;
                SetPageDirty(false);
                SaveChanges();
            }
        }


        /// <summary>
        /// Runs every check without stopping at the first failure, so each bad field gets its own
        /// message and border; returns true only when name and host are filled in and the port
        /// passes the range check.
        /// </summary>
        private bool ValidatePage()
        {
            bool pageValid = true;

            // verify the Name field is filled in
            if (!ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush))
            {
                pageValid = false;
            }

            // verify the Host name field is filled in
            if (!ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbCardDavHostName, "Account Host Name cannot be left blank", context, tbDefaultBorderBrush))
            {
                pageValid = false;
            }

            // Ensure the port is within range
            if (!ZENBEVIAValidation.ValidateTextBoxEntryInIntRange(tbCardDAVHostNamePort, "Account Host Port must be from 0 - 65535", context, tbDefaultBorderBrush))
            {
                pageValid = false;
            }

            return pageValid;
        }


        /// <summary>
        /// Keeps the controller's flag and the enabled state of Save and Cancel in step.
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
        /// A node saved at least once is refreshed; one never saved is removed from the tree and
        /// its parent becomes the selection.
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

                // The parent is read before removal, while the selected node is still in the tree.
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
        /// Order matters: the payload is filled from the controls before UpdateToServer sends the
        /// node.
        /// </summary>
        private void SaveChanges()
        {
            DoDataExchange();
            pageState.SetDirty(false);
            UpdateToServer();
        }

        /// <summary>
        /// True when the payload's display name no longer matches the text in tbName.
        /// </summary>
        private bool DidNameChange()
        {
            bool changed = false;
            BasicPayload cera = (BasicPayload)context.Payload;

            if (!cera.PayloadDisplayName.Equals(tbName.Text))
                return true;

            return changed;
        }

        /// <summary>
        /// The tree node for this payload is named after its PayloadUUID, so FindName locates it
        /// and its label takes the current display name.
        /// </summary>
        private void UpdateName()
        {
            // Get the node from the tree
            BasicPayload cera = (BasicPayload)context.Payload;
            object nameNode = context.AssociatedNode.ParentTreeView.FindName(cera.PayloadUUID);
            ((ComponentArt.Silverlight.UI.Navigation.TreeViewNode)nameNode).Text = cera.PayloadDisplayName;
        }

        /// <summary>
        /// A non-blank, changed name is written to the payload at once and marks the page dirty; a
        /// blank one only gets the validation message.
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

        /// <summary>
        /// Removing a new delegate works because delegates for the same method and target compare
        /// equal.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (null != btnSave) btnSave.Click -= new RoutedEventHandler(btnSave_Click);
            if (null != btnCancel) btnCancel.Click -= new RoutedEventHandler(btnCancel_Click);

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
        /// Checks the host, and below it the port, as soon as focus leaves the box, with the same
        /// messages ValidatePage uses.
        /// </summary>
        private void tbCardDavHostName_LostFocus(object sender, RoutedEventArgs e)
        {
            ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbCardDavHostName, "Account Host Name cannot be left blank", context, tbDefaultBorderBrush);
        }

        private void tbCardDAVHostNamePort_LostFocus(object sender, RoutedEventArgs e)
        {
            ZENBEVIAValidation.ValidateTextBoxEntryInIntRange(tbCardDAVHostNamePort, "Account Host Port must be from 0 - 65535", context, tbDefaultBorderBrush);
        }
    }
}
