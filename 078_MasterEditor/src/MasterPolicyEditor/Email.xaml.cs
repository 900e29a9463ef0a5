/*
 * Drives the email account page. OnNavigatedTo takes the tree node context from the session, hooks
 * the shared Save and Cancel buttons and fills the controls from the EmailPayload. Control events
 * only mark the page dirty or show and hide the password panels, and focus loss runs single-field
 * checks. Save clears errors and runs ValidatePage, then copies every control back into the
 * payload, flags each field Utilized once it has differed, and pushes the node update and name to
 * the tree. Cancel refreshes a node that was saved before, or removes a node that never was and
 * selects its parent.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Converters;
using ComponentArt.Silverlight.UI.Navigation;
using System.ServiceModel;
using MasterEditor;
using MasterEditor.EmailService;
using MasterEditor.TreeViewObjects;
using MasterEditor.Validation;
using MasterPolicyEditorLib;
using System.Collections.Generic;

namespace MasterPolicyEditor
{
    public partial class Email : System.Windows.Controls.Page
    {
        /// <summary>
        /// Node context taken from the session in OnNavigatedTo; it holds the payload, the tree
        /// node, the error list and the HasBeenSaved flag that every handler below relies on.
        /// </summary>
        TreeViewNodeContext context;
        /// <summary>
        /// Stays null until OnNavigatedTo runs, which is why SetPageDirty checks it before use.
        /// </summary>
        PageStateControl pageState;

        /// <summary>
        /// The Save and Cancel buttons belong to the parent tree view, not this page, so they are
        /// found by name on each navigation and their handlers must be removed again on leaving.
        /// </summary>
        Button btnSave;
        Button btnCancel;
        /// <summary>
        /// Border brush the text boxes start with, passed to every validation call so a field can
        /// get its normal border back once it is valid again.
        /// </summary>
        Brush tbDefaultBorderBrush;

        public Email()
        {
            // Must run first: tbName is only assigned inside InitializeComponent, so reading its
            // brush earlier would fail.
            InitializeComponent();

            //Save the default style of the text boxes
            tbDefaultBorderBrush = tbName.BorderBrush;
        }

        void PopulatePage()
        {
            // Kept aside because setting Text, Password, IsChecked and SelectedIndex below can
            // raise the change handlers at the end of this class, which mark the page dirty;
            // restoring this value at the end undoes that.
            bool isDirty = pageState.IsDirty;

            EmailPayload loadedEmailPayload = (EmailPayload)context.Payload;

            // With no payload nothing is filled and the dirty state is left as the handlers set
            // it.
            if (loadedEmailPayload != null)
            {
                tbName.Text = loadedEmailPayload.PayloadDisplayName;
                tbDesc.Text = loadedEmailPayload.PayloadDescription;

                // The combo position is the enum's numeric value; DoDataExchange casts
                // SelectedIndex back the same way, so item order must match the AccountType
                // numbering.
                comboBoxEmailAcctType.SelectedIndex = (int)loadedEmailPayload.EmailAccountType.EnumVal;

                //controls pathprefix visibility
                if (loadedEmailPayload.EmailAccountType.EnumVal.Equals(EmailPayload.AccountType.POP))
                    spAcctTypePathPrefix.Visibility = System.Windows.Visibility.Collapsed;
                else
                    spAcctTypePathPrefix.Visibility = System.Windows.Visibility.Visible;

                tbEmailPathPrefix.Text = (string)loadedEmailPayload.IncomingMailServerIMAPPathPrefix;

                tbEmailUserDisplayName.Text = (string)loadedEmailPayload.EmailAccountName;

                tbEmailAddy.Text = (string)loadedEmailPayload.EmailAddress;

                tbEmailIServerName.Text = (string)loadedEmailPayload.IncomingMailServerHostName;
                tbEmailIServerPort.Text = loadedEmailPayload.IncomingMailServerPortNumber.ToString();
                tbEmailIUserName.Text = (string)loadedEmailPayload.IncomingMailServerUsername;

                // The items are the enum values themselves, which lets the SelectionChanged
                // handler compare SelectedItem with AuthType.None directly.
                comboBoxEmailIAuthType.ItemsSource = EnumValueCache.GetValues(loadedEmailPayload.IncomingMailServerAuthentication.EnumVal.GetType());
                comboBoxEmailIAuthType.DataContext = loadedEmailPayload.IncomingMailServerAuthentication;

                tbEmailIPassword.Password = (string)loadedEmailPayload.IncomingPassword;
                cbEmailISSL.IsChecked = (bool)loadedEmailPayload.IncomingMailServerUseSSL;

                tbEmailOServerName.Text = (string)loadedEmailPayload.OutgoingMailServerHostName;
                tbEmailOServerPort.Text = loadedEmailPayload.OutgoingMailServerPortNumber.ToString();
                tbEmailOUserName.Text = (string)loadedEmailPayload.OutgoingMailServerUsername;

                comboBoxEmailOAuthType.ItemsSource = EnumValueCache.GetValues(loadedEmailPayload.OutgoingMailServerAuthentication.EnumVal.GetType());
                comboBoxEmailOAuthType.DataContext = loadedEmailPayload.OutgoingMailServerAuthentication;

                tbEmailOPassword.Password = (string)loadedEmailPayload.OutgoingPassword;
                // A set same-as-incoming flag disables the outgoing password box, the same rule
                // cbEmailOOutgoingPwdSSL_Click keeps when the box is clicked.
                tbEmailOPassword.IsEnabled = !(bool)loadedEmailPayload.OutgoingPasswordSameAsIncomingPassword;
                cbEmailOOutgoingPwd.IsChecked = (bool)loadedEmailPayload.OutgoingPasswordSameAsIncomingPassword;

                cbEmailOSSL.IsChecked = (bool)loadedEmailPayload.OutgoingMailServerUseSSL;

                SetPageDirty(isDirty);
            }
        }

        /// <summary>
        /// Copies every control into the payload. It runs only from SaveChanges, after ValidatePage
        /// has passed.
        /// </summary>
        public void DoDataExchange()
        {
            EmailPayload setEmailPayload = (EmailPayload)context.Payload;

            setEmailPayload.PayloadDisplayName = (string)tbName.Text;
            setEmailPayload.PayloadDescription = (string)tbDesc.Text;

            // Each field follows this pattern: Utilized becomes true if the control now differs
            // from the stored value, and once true it stays true. It must be worked out before the
            // assignment replaces the old value. For example, stored "imap" and text "imap" with
            // Utilized false stays false, while text "imap2" sets it true.
            setEmailPayload.EmailAccountType.Utilized = setEmailPayload.EmailAccountType != (EmailPayload.AccountType)comboBoxEmailAcctType.SelectedIndex || setEmailPayload.EmailAccountType.Utilized;
            setEmailPayload.EmailAccountType = (EmailPayload.AccountType)comboBoxEmailAcctType.SelectedIndex;

            setEmailPayload.IncomingMailServerIMAPPathPrefix.Utilized = setEmailPayload.IncomingMailServerIMAPPathPrefix != tbEmailPathPrefix.Text || setEmailPayload.IncomingMailServerIMAPPathPrefix.Utilized;
            setEmailPayload.IncomingMailServerIMAPPathPrefix = tbEmailPathPrefix.Text;

            setEmailPayload.EmailAccountName.Utilized = setEmailPayload.EmailAccountName != tbEmailUserDisplayName.Text || setEmailPayload.EmailAccountName.Utilized;
            setEmailPayload.EmailAccountName = tbEmailUserDisplayName.Text;

            setEmailPayload.EmailAddress.Utilized = setEmailPayload.EmailAddress != tbEmailAddy.Text || setEmailPayload.EmailAddress.Utilized;
            setEmailPayload.EmailAddress = tbEmailAddy.Text;


            setEmailPayload.IncomingMailServerHostName.Utilized = setEmailPayload.IncomingMailServerHostName != tbEmailIServerName.Text || setEmailPayload.IncomingMailServerHostName.Utilized;
            setEmailPayload.IncomingMailServerHostName = tbEmailIServerName.Text;

            // int.Parse takes the text as it is and throws on anything that is not a whole number,
            // so it depends on the range check in ValidatePage having passed first.
            int conversion;
            conversion = int.Parse(tbEmailIServerPort.Text);
            setEmailPayload.IncomingMailServerPortNumber.Utilized = setEmailPayload.IncomingMailServerPortNumber != conversion || setEmailPayload.IncomingMailServerPortNumber.Utilized;
            setEmailPayload.IncomingMailServerPortNumber = conversion;

            setEmailPayload.IncomingMailServerUsername.Utilized = setEmailPayload.IncomingMailServerUsername != tbEmailIUserName.Text || setEmailPayload.IncomingMailServerUsername.Utilized;
            setEmailPayload.IncomingMailServerUsername = tbEmailIUserName.Text;

            // The selected position is read as the AuthType value, so the list order from
            // EnumValueCache.GetValues must follow the enum's numbering.
            setEmailPayload.IncomingMailServerAuthentication.Utilized = setEmailPayload.IncomingMailServerAuthentication != (EmailPayload.AuthType)comboBoxEmailIAuthType.SelectedIndex || setEmailPayload.IncomingMailServerAuthentication.Utilized;
            setEmailPayload.IncomingMailServerAuthentication = (EmailPayload.AuthType)comboBoxEmailIAuthType.SelectedIndex;

            setEmailPayload.IncomingPassword.Utilized = setEmailPayload.IncomingPassword != tbEmailIPassword.Password || setEmailPayload.IncomingPassword.Utilized;
            setEmailPayload.IncomingPassword = tbEmailIPassword.Password;

            setEmailPayload.IncomingMailServerUseSSL.Utilized = setEmailPayload.IncomingMailServerUseSSL != cbEmailISSL.IsChecked || setEmailPayload.IncomingMailServerUseSSL.Utilized;
            // IsChecked is a nullable bool; an indeterminate check box is stored as null instead
            // of true or false.
            setEmailPayload.IncomingMailServerUseSSL = cbEmailISSL.IsChecked.HasValue ? (MPEBool)cbEmailISSL.IsChecked.Value : null;

            setEmailPayload.OutgoingMailServerHostName.Utilized = setEmailPayload.OutgoingMailServerHostName != tbEmailOServerName.Text || setEmailPayload.OutgoingMailServerHostName.Utilized;
            setEmailPayload.OutgoingMailServerHostName = tbEmailOServerName.Text;

            conversion = int.Parse(tbEmailOServerPort.Text);
            setEmailPayload.OutgoingMailServerPortNumber.Utilized = setEmailPayload.OutgoingMailServerPortNumber != conversion || setEmailPayload.OutgoingMailServerPortNumber.Utilized;
            setEmailPayload.OutgoingMailServerPortNumber = int.Parse(tbEmailOServerPort.Text);

            setEmailPayload.OutgoingMailServerUsername.Utilized = setEmailPayload.OutgoingMailServerUsername != tbEmailOUserName.Text || setEmailPayload.OutgoingMailServerUsername.Utilized;
            setEmailPayload.OutgoingMailServerUsername = tbEmailOUserName.Text;

            setEmailPayload.OutgoingMailServerAuthentication.Utilized = setEmailPayload.OutgoingMailServerAuthentication != (EmailPayload.AuthType)comboBoxEmailOAuthType.SelectedIndex || setEmailPayload.OutgoingMailServerAuthentication.Utilized;
            setEmailPayload.OutgoingMailServerAuthentication = (EmailPayload.AuthType)comboBoxEmailOAuthType.SelectedIndex;

            setEmailPayload.OutgoingPassword.Utilized = setEmailPayload.OutgoingPassword != tbEmailOPassword.Password || setEmailPayload.OutgoingPassword.Utilized;
            setEmailPayload.OutgoingPassword = tbEmailOPassword.Password;

            setEmailPayload.OutgoingPasswordSameAsIncomingPassword.Utilized = setEmailPayload.OutgoingPasswordSameAsIncomingPassword != cbEmailOOutgoingPwd.IsChecked || setEmailPayload.OutgoingPasswordSameAsIncomingPassword.Utilized;
            setEmailPayload.OutgoingPasswordSameAsIncomingPassword = cbEmailOOutgoingPwd.IsChecked.HasValue ? (MPEBool)cbEmailOOutgoingPwd.IsChecked.Value : null;

            setEmailPayload.OutgoingMailServerUseSSL.Utilized = setEmailPayload.OutgoingMailServerUseSSL != cbEmailOSSL.IsChecked || setEmailPayload.OutgoingMailServerUseSSL.Utilized;
            setEmailPayload.OutgoingMailServerUseSSL = cbEmailOSSL.IsChecked.HasValue ? (MPEBool)cbEmailOSSL.IsChecked.Value : null;

            // Updates the tree node's caption only when the payload name differs from the text
            // box.
            if (DidNameChange())
            {
                UpdateName();
            }           
        }

        //Numeric ONLY
        private void Numclient_KeyDown(object sender, KeyEventArgs e)
        {
            //because of the way these are mapped, it is easier to use bool logic here
            if ((((int)e.Key >= 20 && (int)e.Key <= 29) || ((int)e.Key >= 68 && (int)e.Key <= 77) || e.Key == System.Windows.Input.Key.Back || e.Key == System.Windows.Input.Key.Shift || e.Key == Key.Tab))
            {
                //just handle shift+# to avoid key presses getting trapped, such as * or ( being keycode for a number.
                if ((int)e.Key >= 20 && (int)e.Key <= 29)
                {
                    // Keys in the first allowed range are blocked when Shift is held, so Shift
                    // with such a key never reaches the box, while Shift alone, Back and Tab still
                    // pass.
                    if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Shift)
                    {
                        e.Handled = true;
                    }
                }
                //regular numbers and numpad works w/out issue
                return;
            }
            else
            {
                // Any other key is marked handled, so the box never receives it.
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Runs on every visit to the page; the context must be stored in the session under
        /// "context" beforehand, or the page stays empty and unhooked.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (SessionManager.SessionObj.ContainsKey("context"))
            {
                context = (TreeViewNodeContext)SessionManager.SessionObj["context"];

                if (context != null)
                {
					btnSave = (Button)context.AssociatedNode.ParentTreeView.FindName("btnSave");
                    // Attached on each visit and detached in OnNavigatedFrom; without the detach,
                    // every later visit would add another handler, and one click would save or
                    // cancel several times.
                    btnSave.Click += new RoutedEventHandler(btnSave_Click);

                    btnCancel = (Button)context.AssociatedNode.ParentTreeView.FindName("btnCancel");
                    btnCancel.Click += new RoutedEventHandler(btnCancel_Click);

                    // Assigned before PopulatePage because SetPageDirty inside it does nothing
                    // while pageState is null.
                    pageState = (PageStateControl)context.StateController;

                    PopulatePage();
                }
            }
        }

        /// <summary>
        /// Asks the tree node to write the payload out, then refreshes the node's caption from the
        /// payload name.
        /// </summary>
        public void UpdateToServer()
        {
            MasterEditorTreeViewNode node = (MasterEditorTreeViewNode)context.AssociatedNode;

            node.UpdateNode();

            UpdateName();
        }


        /// <summary>
        /// Errors from earlier attempts are cleared first, so the error list shows only what this
        /// pass finds.
        /// </summary>
        void btnSave_Click(object sender, RoutedEventArgs e)
        {
            context.RemoveAllErrors();
            if (ValidatePage())
            {
                // HasBeenSaved is what later tells Cancel to refresh this node instead of removing
                // it from the tree.
                context.HasBeenSaved = true;
                SetPageDirty(false);
                SaveChanges();
            }
        }

        /// <summary>
        /// Runs every check without stopping at the first failure, so every bad field is marked in
        /// one pass, and returns false if any check failed.
        /// </summary>
        private bool ValidatePage()
        {
            bool ret = true;

            if (!ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush))
            {
                ret = false;
            }
            if (!ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbEmailAddy, "Email Address cannot be left blank", context, tbDefaultBorderBrush))
            {
                ret = false;
            }
            else
            {
                // The pattern check runs only when the address is not empty, so a blank address
                // reports one error, not two. These patterns are repeated in tbEmailAddy_LostFocus
                // and both copies must be kept in step.
                string regExEmail = @"^(([^<>()[\]\\.,;:\s@\""]+(\.[^<>()[\]\\.,;:\s@\""]+)*)|(\"".+\""))@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+[a-zA-Z]{2,}))$";

                string secRegExDomain = @"^((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+[a-zA-Z]{2,}))$";

                if (!ZENBEVIAValidation.ValidateTextBoxMultiRegEx(tbEmailAddy, "Email Address is not of proper form", new string[] { secRegExDomain, regExEmail }, context, tbDefaultBorderBrush))
                {
                    ret = false;
                }
            }
            if (!ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbEmailIServerName, "Incoming Mail Server cannot be left blank", context, tbDefaultBorderBrush))
            {
                ret = false;
            }
            if (!ZENBEVIAValidation.ValidateTextBoxEntryInIntRange(tbEmailIServerPort, "Incoming Port must be from 0 - 65535", context, tbDefaultBorderBrush))
            {
                ret = false;
            }
            if (!ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbEmailOServerName, "Outgoing Mail Server cannot be left blank", context, tbDefaultBorderBrush))
            {
                ret = false;
            }
            if (!ZENBEVIAValidation.ValidateTextBoxEntryInIntRange(tbEmailOServerPort, "Outgoing Port must be from 0 - 65535", context, tbDefaultBorderBrush))
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Keeps the page state and the Save and Cancel buttons in step: both buttons are enabled
        /// only while there are unsaved changes.
        /// </summary>
        void SetPageDirty(bool isDirty)
        {
            if (pageState != null)
            {
                pageState.SetDirty(isDirty);
                btnSave.IsEnabled = isDirty;
                btnCancel.IsEnabled = isDirty;
            }
        }

        /// <summary>
        /// Drops unsaved edits. A node saved at least once is asked to refresh itself; a node never
        /// saved is taken out of the tree.
        /// </summary>
        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            context.RemoveAllErrors();
            if (context.HasBeenSaved)
            {
                MasterEditorTreeViewNode node = (MasterEditorTreeViewNode)context.AssociatedNode;
                node.RefreshNode();
            }
            else
            {

                ComponentArt.Silverlight.UI.Navigation.TreeView parentTreeView = context.AssociatedNode.ParentTreeView;
                // The parent is read before the node is removed, because it is the node that gets
                // selected once this one is gone.
                TreeViewNode newSelectedTreeViewNode = parentTreeView.SelectedNode.ParentNode;
                if (newSelectedTreeViewNode != null)
                    newSelectedTreeViewNode.Items.Remove(parentTreeView.SelectedNode);
                else
                    parentTreeView.Items.Remove(parentTreeView.SelectedNode);
                // The page is marked clean before the selection changes, so moving to the parent
                // does not leave it counted as having unsaved changes.
                SetPageDirty(false);
                parentTreeView.SelectedNode = newSelectedTreeViewNode;
            }

            SetPageDirty(false);
        }

        /// <summary>
        /// This function is called from the save btn being clicked.  it does all the work to save the page to the backend database.
        /// Use with caution and test cases out the wazzuu
        /// </summary>
        private void SaveChanges()
        {
            DoDataExchange();                     //Save the data to the backend object/model

            // Clears the state again after the copy, since the page state is cleared here even
            // though btnSave_Click already did so before this call.
            pageState.SetDirty(false);            //Turn dirty off

            UpdateToServer();                     //Call the treeviewnode update below to write the changes to the transient/backend   
        }

        /// <summary>
        /// Determines if the name of the payload was changed
        /// </summary>
        /// <returns></returns>
        private bool DidNameChange()
        {
            // Compares the stored name with the text box, case-sensitively and character for
            // character; the result is true only when they differ.
            BasicPayload basePayload = (BasicPayload)context.Payload;
            bool nameEdited = false;

            if (!basePayload.PayloadDisplayName.Equals(tbName.Text))
            {
                nameEdited = true;
            }
            return nameEdited;
        }

        /// <summary>
        /// This function will update the TreeViewNodes' name based on the edit to the Name property of the payload.
        /// </summary>
        private void UpdateName()
        {
            BasicPayload basePayload = (BasicPayload)context.Payload;
            object obj;
            TreeViewNode node;

            // The tree node is found by name using the payload's UUID, so the node must have been
            // registered under that UUID for the cast and caption update to work.
            obj = context.AssociatedNode.ParentTreeView.FindName(basePayload.PayloadUUID);
            node = (TreeViewNode)obj;
            node.Text = basePayload.PayloadDisplayName;
        }

        /// <summary>
        /// Page Navigation unloading.  clean up Events and Memory
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (btnSave != null) btnSave.Click -= this.btnSave_Click;
            if (btnCancel != null) btnCancel.Click -= this.btnCancel_Click;
        }

        #region control events

        private void tbName_LostFocus(object sender, RoutedEventArgs e)
        {
            // A non-empty, changed name is written straight into the payload on focus loss, before
            // any save, and marks the page dirty.
            BasicPayload loadedPayload = (BasicPayload)context.Payload;

            if (ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush) && DidNameChange())
            {
                SetPageDirty(true);
                loadedPayload.PayloadDisplayName = tbName.Text;
            }
        }

        /// <summary>
        /// The change handlers below only mark the page dirty; values reach the payload only when
        /// Save runs DoDataExchange.
        /// </summary>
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
        private void comboBoxEmailIAuthType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cbEmailIAuthType = sender as ComboBox;
            // SelectedItem holds an AuthType value because ItemsSource comes from the enum, so
            // None hides the password panel and any other type shows it.
            if (cbEmailIAuthType.SelectedItem.Equals(EmailPayload.AuthType.None))
                spIncomingPswd.Visibility = System.Windows.Visibility.Collapsed;
            else
                spIncomingPswd.Visibility = System.Windows.Visibility.Visible;

            SetPageDirty(true);
        }

        private void comboBoxEmailOAuthType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cbEmailOAuthType = sender as ComboBox;
            if (cbEmailOAuthType.SelectedItem.Equals(EmailPayload.AuthType.None))
                spOutgoingPswd.Visibility = System.Windows.Visibility.Collapsed;
            else
                spOutgoingPswd.Visibility = System.Windows.Visibility.Visible;
            SetPageDirty(true);
        }

        private void cbEmailOOutgoingPwdSSL_Click(object sender, RoutedEventArgs e)
        {
            // Two-state check box, so IsChecked always has a value; checked means the outgoing
            // password follows the incoming one and the box is disabled.
            tbEmailOPassword.IsEnabled = !(sender as CheckBox).IsChecked.Value;

            SetPageDirty(true);
        }

        /// <summary>
        /// The focus-loss checks below only mark the field and record an error; they do not change
        /// the dirty state or the payload.
        /// </summary>
        private void tbEmailOServerName_LostFocus(object sender, RoutedEventArgs e)
        {
            ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbEmailOServerName, "Outgoing Mail Server cannot be blank", context, tbDefaultBorderBrush);
        }

        private void tbEmailOServerPort_LostFocus(object sender, RoutedEventArgs e)
        {
            ZENBEVIAValidation.ValidateTextBoxEntryInIntRange(tbEmailOServerPort, "Outgoing Port must be from 0 - 65535", context, tbDefaultBorderBrush);
        }

        private void tbEmailIServerName_LostFocus(object sender, RoutedEventArgs e)
        {
            ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbEmailIServerName, "Incoming Mail Server cannot be blank", context, tbDefaultBorderBrush);
        }

        private void tbEmailIServerPort_LostFocus(object sender, RoutedEventArgs e)
        {
            ZENBEVIAValidation.ValidateTextBoxEntryInIntRange(tbEmailIServerPort, "Incoming Port must be from 0 - 65535", context, tbDefaultBorderBrush);
        }

        /// <summary>
        /// The empty check comes first and returns early, so a blank address gets only the blank
        /// error and never the format error.
        /// </summary>
        private void tbEmailAddy_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbEmailAddy, "Email Address cannot be left blank", context, tbDefaultBorderBrush))
            {
                return;
            }
            String regExEmail = @"^(([^<>()[\]\\.,;:\s@\""]+(\.[^<>()[\]\\.,;:\s@\""]+)*)|(\"".+\""))@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+[a-zA-Z]{2,}))$";

            String secRegExDomain = @"^((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+[a-zA-Z]{2,}))$";

            ZENBEVIAValidation.ValidateTextBoxMultiRegEx(tbEmailAddy, "Email Address is not of proper form", new string[] { secRegExDomain, regExEmail }, context, tbDefaultBorderBrush);
        }

        #endregion 
    }
}
