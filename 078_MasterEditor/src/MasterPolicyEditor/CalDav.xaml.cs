/*
 * Binds one CalDAV payload, taken from the tree node context in the session, to this page's
 * controls and writes the controls back on save. OnNavigatedTo finds the context, attaches
 * handlers to the Save and Cancel buttons that belong to the parent tree view, and fills the
 * controls. Every edit marks the page dirty, which enables both buttons. Save validates the page,
 * then DoDataExchange copies the values into the payload before the node is updated. Cancel
 * reloads or removes the node, and OnNavigatedFrom detaches the button handlers that OnNavigatedTo
 * attached.
 */
namespace MasterPolicyEditor
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Collections.Generic;
    
    using MasterEditor;
    using MasterEditor.Validation;
    using OSIValidation = MasterEditor.Validation.ZENBEVIAValidation;
    using MasterEditor.TreeViewObjects;
    using MasterEditor.CalDAVService;
    using ComponentArt.Silverlight.UI.Navigation;

    using MasterPolicyEditorLib;
    
    public partial class CalDAV : Page
    {
        /// <summary>
        /// Set only by OnNavigatedTo from the session; nearly every handler dereferences it, so it
        /// must be set before the page is used.
        /// </summary>
        private MasterEditor.TreeViewObjects.TreeViewNodeContext context = null;
        /// <summary>
        /// The context's state controller; while it is null, SetPageDirty does nothing at all.
        /// </summary>
        private PageStateControl pageState;
        /// <summary>
        /// Both buttons belong to the parent tree view, not this page, so their handlers must be
        /// detached when leaving.
        /// </summary>
        private Button btnSave = null;
        private Button btnCancel = null;
        /// <summary>
        /// Captured once and passed to every validation call along with the box being checked.
        /// </summary>
        private Brush tbDefaultBorderBrush = null;

         public CalDAV()
        {
            InitializeComponent();

            // Read right after InitializeComponent, before any validation can touch a border.
            tbDefaultBorderBrush = tbName.BorderBrush;
        }

        private void PopulatePage()
        {
            // A payload of another type throws InvalidCastException here; a null payload leaves
            // every control empty.
            CalDAVPayload CalDAV = (CalDAVPayload)context.Payload;

            if (CalDAV != null)
            {
                tbName.Text = CalDAV.PayloadDisplayName;
                tbDesc.Text = CalDAV.PayloadDescription;

                tbCalDavHostName.Text = CalDAV.CalDAVHostName;
                tbCalDavHostNamePort.Text = CalDAV.CalDAVPort.ToString();
                tbCalDavPrincipalURL.Text = CalDAV.CalDAVPrincipalURL;
                tbCalDavAcctUserName.Text = CalDAV.CalDAVUsername;
                tbCalDavPswd.Password = CalDAV.CalDAVPassword;
                cbCalDAVSSL.IsChecked = CalDAV.CalDAVUseSSL;

                // Setting Text and Password above raises TextChanged and PasswordChanged, which
                // mark the page dirty; this resets the flag to the controller's stored state.
                SetPageDirty(context.StateController.IsDirty);
            }
        }

        /// <summary>
        /// Each Utilized flag works as a latch: it is set when the new value differs from the
        /// stored one and is never cleared here. For example, host "a" changed to "b" sets it, and
        /// changing back to "a" leaves it set.
        /// </summary>
        public void DoDataExchange()
        {
            CalDAVPayload CalDAV = (CalDAVPayload)context.Payload;

            // The one name box feeds both the display name and the account description.
            CalDAV.PayloadDisplayName = 
                CalDAV.CalDAVAccountDescription = tbName.Text;

            CalDAV.PayloadDescription = tbDesc.Text;

            // The comparison runs before the assignment on the next line, so it sees the old
            // value.
            CalDAV.CalDAVHostName.Utilized = 
                CalDAV.CalDAVHostName != tbCalDavHostName.Text ||
                CalDAV.CalDAVHostName.Utilized;
            CalDAV.CalDAVHostName = tbCalDavHostName.Text;

            // Throws on empty, non-numeric or oversized text; btnSave_Click reaches this only
            // after ValidatePage has checked the port range.
            Int32 iCalDAVport = Int32.Parse(tbCalDavHostNamePort.Text);

            CalDAV.CalDAVPort.Utilized =
                CalDAV.CalDAVPort != iCalDAVport ||
                CalDAV.CalDAVPort.Utilized;
            CalDAV.CalDAVPort = iCalDAVport;

            CalDAV.CalDAVPrincipalURL.Utilized = 
                CalDAV.CalDAVPrincipalURL != tbCalDavPrincipalURL.Text ||
                CalDAV.CalDAVPrincipalURL.Utilized;
            CalDAV.CalDAVPrincipalURL = tbCalDavPrincipalURL.Text;

            CalDAV.CalDAVUsername.Utilized =
                CalDAV.CalDAVUsername != tbCalDavAcctUserName.Text ||
                CalDAV.CalDAVUsername.Utilized;
            CalDAV.CalDAVUsername = tbCalDavAcctUserName.Text;

            CalDAV.CalDAVPassword.Utilized =
                CalDAV.CalDAVPassword != tbCalDavPswd.Password ||
                CalDAV.CalDAVPassword.Utilized;
            CalDAV.CalDAVPassword = tbCalDavPswd.Password;

            CalDAV.CalDAVUseSSL.Utilized =
                CalDAV.CalDAVUseSSL != cbCalDAVSSL.IsChecked ||
                CalDAV.CalDAVUseSSL.Utilized;
            CalDAV.CalDAVUseSSL = cbCalDAVSSL.IsChecked;

            if (DidNameChange())
            {
                UpdateName();
            }
        }

        /// <summary>
        /// The port box accepts only top-row digits, keypad digits, Backspace, Tab and Shift. A
        /// top-row digit with Shift alone held is blocked, since it types a symbol rather than a
        /// digit.
        /// </summary>
        private void Numclient_KeyDown(object sender, KeyEventArgs e)
        {
            if (((e.Key < Key.D0 || e.Key > Key.D9) && (e.Key < Key.NumPad0 || e.Key > Key.NumPad9) &&
                ((e.Key != Key.Back) && (e.Key != Key.Tab) && (e.Key != Key.Shift))))
            {
                e.Handled = true;
            }
            else
            {
                if ((e.Key >= Key.D0 && e.Key <= Key.D9) && true == (Keyboard.Modifiers == ModifierKeys.Shift))
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// If the session has no context or holds null, no handlers are attached and the controls
        /// stay blank.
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

                    // Assigned before PopulatePage so that its SetPageDirty call can act.
                    pageState = context.StateController;

                    PopulatePage();
                }
            }
        }

        /// <summary>
        /// The node update runs first; the tree label is then refreshed from the payload's display
        /// name.
        /// </summary>
        public void UpdateToServer()
        {
            ((MasterEditorTreeViewNode)context.AssociatedNode).UpdateNode();
            UpdateName();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Old errors are cleared first so that only this validation's errors stay on the
            // context.
            context.RemoveAllErrors();
            if (ValidatePage())
            {
                // Set before saving so that a later Cancel reloads the node instead of deleting
                // it.
                context.HasBeenSaved = true;
                SetPageDirty(false);
                SaveChanges();
            }
        }
        
        // Helper function that actually trips the errors in the context
        private bool ValidatePage()
        {
            // All three checks always run, so every bad field gets its error in a single pass.
            bool fRetVal = true;

            // Validate the name attribute
            if (!OSIValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush))
            {
                // Notify calling function
                fRetVal = false;
            }

            // Validate the host name for the CalDav account
            if (!OSIValidation.ValidateTextBoxNotEmpty(tbCalDavHostName, "Account Host Name cannot be left blank", context, tbDefaultBorderBrush))
            {
                // Notify calling function
                fRetVal = false;
            }

            // Validate the host port for the CalDav account
            if (!OSIValidation.ValidateTextBoxEntryInIntRange(tbCalDavHostNamePort, "Account Host Port must be from 0 - 65535", context, tbDefaultBorderBrush))
            {
                // Notify calling function
                fRetVal = false;
            }


            return fRetVal;
        }

        /// <summary>
        /// Keeps the controller's flag and both buttons' enabled state in step; typing one
        /// character calls this with true and enables Save and Cancel.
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

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            context.RemoveAllErrors();
            if (context.HasBeenSaved)
            {
                // The node has been saved once before so we
                // must refresh back to the last successfully saved
                // payload
                ((MasterEditorTreeViewNode)context.AssociatedNode).RefreshNode();
            }
            else
            {
                // The node has never been saved so we need to
                // remove it altogether and reset back to the parent node
                TreeView tv = context.AssociatedNode.ParentTreeView;
                // The parent is read while SelectedNode still points at the node that is about to
                // be removed.
                TreeViewNode tvnParent = tv.SelectedNode.ParentNode;

                if (tvnParent != null)
                    tvnParent.Items.Remove(tv.SelectedNode);
                else
                    tv.Items.Remove(tv.SelectedNode);
                SetPageDirty(false);
                tv.SelectedNode = tvnParent;
            }

            // Whichever branch runs, both buttons end up disabled.
            SetPageDirty(false);
        }

        /// <summary>
        /// The payload is filled before UpdateToServer, so the update carries the new values;
        /// btnSave_Click has already disabled the buttons.
        /// </summary>
        private void SaveChanges()
        {
            DoDataExchange();
            pageState.SetDirty(false);
            UpdateToServer();
        }

        /// <summary>
        /// String.Equals is ordinal and case-sensitive, so "Home" and "home" count as a change.
        /// </summary>
        private bool DidNameChange()
        {
            BasicPayload bp = (BasicPayload)context.Payload;
            bool fRetVal = false;

            if (false == bp.PayloadDisplayName.Equals(tbName.Text))
            {
                fRetVal = true;
            }

            return fRetVal;
        }

        private void UpdateName()
        {
            BasicPayload bp = (BasicPayload)context.Payload;
            // The tree node is found by using the payload's UUID as its element name.
            TreeViewNode tvn = (TreeViewNode)context.AssociatedNode.ParentTreeView.FindName(bp.PayloadUUID);

            // Set the node to reflect the new Name
            tvn.Text = bp.PayloadDisplayName;
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (btnSave != null)
            {
                btnSave.Click -= btnSave_Click;
            }
            if (btnCancel != null)
            {
                btnCancel.Click -= btnCancel_Click;
            }
        }

        /// <summary>
        /// Only a non-empty, changed name marks the page dirty, and it is written into the payload
        /// now, before any Save.
        /// </summary>
        private void tbName_LostFocus(object sender, RoutedEventArgs e)
        {
            BasicPayload bp = (BasicPayload)context.Payload;

            if (OSIValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush))
            {
                if (DidNameChange())
                {
                    SetPageDirty(true);
                    bp.PayloadDisplayName = tbName.Text;
                }
            }
        }

        /// <summary>
        /// Shared by every text box in the markup.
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

        private void tbCalDavHostName_LostFocus(object sender, RoutedEventArgs e)
        {
            // Only shows or clears the error; it neither keeps focus in the box nor changes the
            // dirty state.
            OSIValidation.ValidateTextBoxNotEmpty(tbCalDavHostName, "Account Host Name cannot be left blank", context, tbDefaultBorderBrush);
        }

        private void tbCalDavHostNamePort_LostFocus(object sender, RoutedEventArgs e)
        {
            OSIValidation.ValidateTextBoxEntryInIntRange(tbCalDavHostNamePort, "Account Host Port must be from 0 - 65535", context, tbDefaultBorderBrush);
        }
    }
}
