/*
 * Edits one directory-account payload held in the shared tree-node context and saves it back to
 * the policy tree. On navigation it takes the context from the session, attaches to the host's
 * Save and Cancel buttons, and fills the controls from the payload. Each edit marks the page
 * dirty, and the shared state controller enables Save and Cancel. Save validates the name and
 * hostname, copies the controls into the payload, then updates the tree node. Cancel refreshes a
 * saved node or removes a new one from the tree.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using ComponentArt.Silverlight.UI.Navigation;
using MasterEditor;
using MasterEditor.TreeViewObjects;
using MasterEditor.Validation;
using OSIValidation = MasterEditor.Validation.ZENBEVIAValidation;
using MasterPolicyEditor;
using LDAPService = MasterEditor.LDAPService;
using TreeView = ComponentArt.Silverlight.UI.Navigation.TreeView;

namespace MasterPolicyEditor
{
    public partial class LDAP : Page
    {
        #region "Member Variables"

        TreeViewNodeContext context;
        PageStateControl pageState;

        Button btnSave;
        Button btnCancel;

        /// <summary>
        /// Holds the text box border as it is before any validation, so the validation calls can
        /// restore it once a field is valid again.
        /// </summary>
        System.Windows.Media.Brush tbDefaultBorderBrush;

        #endregion

        #region "Page Setup and Navigation"
        public LDAP()
        {
            InitializeComponent();
            tbDefaultBorderBrush = tbName.BorderBrush;

        }

        #region Populate Page
        /// <summary>
        /// Leaves the controls untouched when the context holds no payload.
        /// </summary>
        private void PopulatePage()
        {
            //DDM Payloads
            var payload = (LDAPService.LDAPPayload)context.Payload;
            if (payload != null)
            {
                tbName.Text = payload.PayloadDisplayName;
                tbDesc.Text = payload.PayloadDescription; //DDM Payloads  

                tbUserName.Text = payload.LDAPAccountUsername;
                tbLdapAcctPswd.Password = payload.LDAPAccountPassword;
                tbLdapAcctHost.Text = payload.LDAPAccountHostName;
                cbLdapSSL.IsChecked = payload.LDAPAccountUseSSL;

                // search settings
                dgSearchGrid.ItemsSource = payload.LDAPSearchSettings;
                // The copy is only used for its count, so the remove button starts disabled when
                // there are no search settings.
                var template1 = new System.Collections.Generic.List<LDAPService.LDAPPayload.LDAPSearchSetting>(payload.LDAPSearchSettings);

                if (template1.Count <= 0)
                {
                    btnRemoveSearchSetting.IsEnabled = false;
                }

                // Takes the dirty state from the shared controller instead of assuming clean, so
                // unsaved edits made on an earlier visit stay enabled for Save.
                SetPageDirty(context.StateController.IsDirty);

            }
        }
        #endregion

        #region Do Data Exchange

        /// <summary>
        /// Move the UI data to the payload object.
        /// </summary>
        public void DoDataExchange()
        {

            var payload = (LDAPService.LDAPPayload)context.Payload;

            //DDM Payloads
            payload.PayloadDisplayName = payload.LDAPAccountDescription = tbName.Text;
            payload.PayloadDescription = tbDesc.Text; //DDM Payloads
            // Utilized is sticky: it becomes true when the control differs from the stored value
            // and then stays true, even if a later edit restores the old value.
            payload.LDAPAccountUsername.Utilized = ((payload.LDAPAccountUsername != tbUserName.Text) || payload.LDAPAccountUsername.Utilized);
            payload.LDAPAccountUsername = tbUserName.Text;

            payload.LDAPAccountPassword.Utilized = ((payload.LDAPAccountPassword != tbLdapAcctPswd.Password) || payload.LDAPAccountPassword.Utilized);
            payload.LDAPAccountPassword = tbLdapAcctPswd.Password;

            payload.LDAPAccountHostName.Utilized = ((payload.LDAPAccountHostName != tbLdapAcctHost.Text) || payload.LDAPAccountHostName.Utilized);
            payload.LDAPAccountHostName = tbLdapAcctHost.Text;

            payload.LDAPAccountUseSSL.Utilized = ((payload.LDAPAccountUseSSL != cbLdapSSL.IsChecked) || payload.LDAPAccountUseSSL.Utilized);
            // An indeterminate check box clears the SSL setting to null instead of storing false.
            payload.LDAPAccountUseSSL = cbLdapSSL.IsChecked.HasValue ? (MasterPolicyEditorLib.MPEBool)cbLdapSSL.IsChecked.Value : null;

            // Rebuilds the collection from whatever list the grid now shows, because add and
            // remove swap the grid's ItemsSource for a fresh list.
            payload.LDAPSearchSettings = new System.Collections.ObjectModel.ObservableCollection<LDAPService.LDAPPayload.LDAPSearchSetting>(dgSearchGrid.ItemsSource.OfType<LDAPService.LDAPPayload.LDAPSearchSetting>());

            if (DidNameChange())
                UpdateName();
        }
        #endregion

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // With no context in the session, no buttons are hooked and the page stays empty.
            if (SessionManager.SessionObj.ContainsKey("context"))
            {
                context = (TreeViewNodeContext)SessionManager.SessionObj["context"];
                if (context != null)
                {
                    // Save and Cancel live on the tree view's host and are shared between pages,
                    // so this page subscribes here and unsubscribes in OnNavigatedFrom.
                    btnSave = context.AssociatedNode.ParentTreeView.FindName("btnSave") as Button;
                    btnSave.Click += btnSave_Click;

                    btnCancel = context.AssociatedNode.ParentTreeView.FindName("btnCancel") as Button;
                    btnCancel.Click += btnCancel_Click;

                    // Must be set before PopulatePage, because SetPageDirty does nothing while
                    // pageState is null.
                    pageState = context.StateController;

                    PopulatePage();
                }//if
            }
        }

        /// <summary>
        /// Sends the node update first and then copies the payload's display name onto the tree
        /// node's text.
        /// </summary>
        public void UpdateToServer()
        {
            (context.AssociatedNode as MasterEditorTreeViewNode).UpdateNode();
            UpdateName();
        }

        #endregion

        #region "Event Handling"

        #region btnSave Event
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Clears errors from earlier attempts so only the current validation results are
            // shown.
            context.RemoveAllErrors();
            if (ValidatePage())
            {
                // Marks the entry as saved, so a later Cancel refreshes this node instead of
                // deleting it.
                context.HasBeenSaved = true;
                SetPageDirty(false);
                SaveChanges();
            }//if

        }
        #endregion

        #region Validate Page

        private bool ValidatePage()
        {
            // Both fields are checked even when the first fails, so each empty field is flagged in
            // one pass.
            bool result = true;

            // Name
            result = OSIValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush);

            // LDAP Account Hostname
            if (!OSIValidation.ValidateTextBoxNotEmpty(tbLdapAcctHost, "Account Hostname cannot be left blank", context, tbDefaultBorderBrush))
                result = false;

            return result;
        }

        #endregion

        #region Set Page Dirty
        /// <summary>
        /// Control when btnSave turns on and off.
        /// </summary>
        /// <param name="isDirty"></param>
        private void SetPageDirty(bool isDirty)
        {
            // Before navigation sets pageState this does nothing, which also avoids touching
            // buttons that are not yet found.
            if (pageState != null)
            {
                pageState.SetDirty(isDirty);
                btnSave.IsEnabled = isDirty;
                btnCancel.IsEnabled = isDirty;
            }
        }
        #endregion

        #region btnCancel Event

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            context.RemoveAllErrors();
            // A saved entry is reloaded into its previous state, while a never-saved entry is
            // removed from the tree.
            if (context.HasBeenSaved)
            {
                (context.AssociatedNode as MasterEditorTreeViewNode).RefreshNode();
            }
            else
            {
                // The parent is taken before removing the selected node, so selection can move
                // back to it afterwards.
                TreeView tv = context.AssociatedNode.ParentTreeView;
                TreeViewNode tvn = tv.SelectedNode.ParentNode;
                if (tvn != null)
                    tvn.Items.Remove(tv.SelectedNode);
                else
                    tv.Items.Remove(tv.SelectedNode);
                SetPageDirty(false);
                tv.SelectedNode = tvn;
            }
            SetPageDirty(false);
        }
        #endregion

        #region SaveChanges
        /// <summary>
        /// Perform the save logic.
        /// </summary>
        private void SaveChanges()
        {
            // The payload must be filled from the controls before UpdateToServer, or the node
            // would be updated with stale values.
            DoDataExchange();

            pageState.SetDirty(false);

            UpdateToServer();

        }

        #region DidNameChange / UpdateName

        private bool DidNameChange()
        {
            //DDM Payloads
            var payload = (context.Payload as LDAPService.BasicPayload);
            // True when the text box differs from the payload's display name, for example "Corp"
            // against "Corp LDAP".
            var bo = (!payload.PayloadDisplayName.Equals(tbName.Text));

            return bo;
        }

        private void UpdateName()
        {
            //DDM Payloads
            var payload = (context.Payload as LDAPService.BasicPayload);
            // The tree node is found by the payload's UUID used as its element name.
            var obj = context.AssociatedNode.ParentTreeView.FindName(payload.PayloadUUID);
            (obj as TreeViewNode).Text = payload.PayloadDisplayName;
        }
        #endregion

        #endregion

        #region OnNavigatedFrom
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (btnSave != null)
                btnSave.Click -= btnSave_Click;
            if (btnCancel != null)
                btnCancel.Click -= btnCancel_Click;
        }
        #endregion

        #region tbName - LostFocus

        private void tbName_LostFocus(object sender, RoutedEventArgs e)
        {
            // Marks the page dirty and stores the new name only when the name is not empty and
            // differs from the payload.
            if (OSIValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush))
            {
                if (DidNameChange())
                {
                    SetPageDirty(true);
                    var payload = (context.Payload as LDAPService.BasicPayload);
                    payload.PayloadDisplayName = tbName.Text;
                }
            }
        }

        #endregion

        #region tbTextBox_TextChanged
        private void tbTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetPageDirty(true);
        }
        #endregion

        #region cbCheckBox_Click()
        private void cbCheckBox_Click(object sender, RoutedEventArgs e)
        {
            SetPageDirty(true);
        }
        #endregion

        #region comboBox_SelectionChanged()
        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetPageDirty(true);
        }
        #endregion

        #region PasswordBox_PasswordChanged()
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            SetPageDirty(true);
        }
        #endregion

        #region btnAddSearchSetting_Click()
        private void btnAddSearchSetting_Click(object sender, RoutedEventArgs e)
        {
            //add a new row to the grid and make dirty
            var template1 = new System.Collections.Generic.List<LDAPService.LDAPPayload.LDAPSearchSetting>(dgSearchGrid.ItemsSource.OfType<LDAPService.LDAPPayload.LDAPSearchSetting>());
            // Each new row starts with a base scope and a placeholder search base that the user
            // edits in the grid.
            var template2 = new LDAPService.LDAPPayload.LDAPSearchSetting();
            template2.LDAPSearchSettingDescription = "New Search";
            template2.LDAPSearchSettingScope = LDAPService.LDAPPayload.LDAPScope.Base;
            template2.LDAPSearchSettingSearchBase = "o=My Company";
            template1.Add(template2);

            // Assigning a new list makes the grid show the added row; for example, two rows become
            // three.
            dgSearchGrid.ItemsSource = template1;
            btnRemoveSearchSetting.IsEnabled = true;

            SetPageDirty(true);
        }
        #endregion

        #region btnRemoveSearchSetting_Click()
        private void btnRemoveSearchSetting_Click(object sender, RoutedEventArgs e)
        {
            //remove the selected row from the grid and make dirty
            if (dgSearchGrid.SelectedIndex >= 0)
            {
                // For example, selecting index 1 of three rows leaves rows 0 and 2, so the count
                // is two and Remove stays enabled.
                int selected = dgSearchGrid.SelectedIndex;
                var template1 = new System.Collections.Generic.List<LDAPService.LDAPPayload.LDAPSearchSetting>(dgSearchGrid.ItemsSource.OfType<LDAPService.LDAPPayload.LDAPSearchSetting>());

                template1.RemoveAt(selected);
                dgSearchGrid.ItemsSource = template1;

                //if the last row is removed, disable the remove button
                if (template1.Count == 0)
                {
                    // Disabled here because an empty grid has nothing left to remove.
                    btnRemoveSearchSetting.IsEnabled = false;
                }

                SetPageDirty(true);
            }
        }
        #endregion

        private void combo1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Only enables Remove; disabling is left to the remove handler and to PopulatePage.
        /// </summary>
        private void dgSearchGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var s = sender as DataGrid;
            if (s.SelectedItems.Count > 0)
                btnRemoveSearchSetting.IsEnabled = true;
        }

        /// <summary>
        /// Cell edits change the bound setting objects directly, so only the dirty flag needs
        /// updating.
        /// </summary>
        private void dgSearchGrid_CellEditEnded(object sender, DataGridCellEditEndedEventArgs e)
        {
            SetPageDirty(true);
        }

        #endregion //Event Handling



        /// <summary>
        /// Flags an empty hostname when the box loses focus without changing the dirty state.
        /// </summary>
        private void tbLdapAcctHost_LostFocus(object sender, RoutedEventArgs e)
        {
            OSIValidation.ValidateTextBoxNotEmpty(tbLdapAcctHost, "Account Hostname cannot be left blank", context, tbDefaultBorderBrush);
        }
    }
}
