/*
 * Edits a payload holding a display name, a description, an access point name, its user name and
 * password, and a proxy server and port. On navigation the page takes the tree node context from
 * the session, hooks the tree's shared Save and Cancel buttons, and fills its boxes from the
 * payload. Any edit marks the shared page state dirty and enables both buttons. Save validates the
 * name and port, copies the boxes back into the payload and updates the tree node; Cancel
 * refreshes a saved node or removes one never saved. The button handlers are detached on leaving,
 * so the shared buttons only drive the page on screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;

using ComponentArt.Silverlight.UI.Navigation;

using MasterEditor;
using MasterEditor.Validation;
using OSIValidation = MasterEditor.Validation.ZENBEVIAValidation;
using MasterEditor.AdvancedService;
using MasterEditor.TreeViewObjects;
using MasterPolicyEditorLib;

namespace MasterPolicyEditor
{
    public partial class Advanced : Page
    {
        /// <summary>
        /// Read from the session in OnNavigatedTo; carries the payload, the state controller and
        /// the tree node, and stays null if the session holds no context.
        /// </summary>
        private TreeViewNodeContext context;
        private PageStateControl pageState;

        // "global" control references
        private Button btnSave;
        private Button btnCancel;
        /// <summary>
        /// Taken in the constructor before any validation has run, so it holds the box's untouched
        /// border; every validator call gets this brush.
        /// </summary>
        private Brush tbDefaultBorderBrush;

        public Advanced()
        {
            InitializeComponent();

            tbDefaultBorderBrush = tbName.BorderBrush;

        }

        /// <summary>
        /// Copies each payload field into its control; when the payload is not an AdvancedPayload
        /// nothing is filled and the dirty state is left as it was.
        /// </summary>
        private void PopulatePage()
        {
            AdvancedPayload pAdvanced = context.Payload as AdvancedPayload;

            if (pAdvanced != null)
            {
                this.tbName.Text = pAdvanced.PayloadDisplayName;
                this.tbAdvancedAccessPoint.Text = (string)pAdvanced.AccessPointName;
                this.tbDesc.Text = pAdvanced.PayloadDescription;
                this.tbAdvancedAPUserName.Text = (string)pAdvanced.AccessPointUserName;
                this.tbAdvancedAPPwd.Password = (string)pAdvanced.AccessPointPassword;
                this.tbAdvancedProxyServer.Text = (string)pAdvanced.ProxyServerURL;
                this.tbAdvancedProxyPort.Text = pAdvanced.ProxyServerPort.ToString();

                SetPageDirty(context.StateController.IsDirty);
            }
        }

        /// <summary>
        /// The reverse of PopulatePage: control values are written into the payload, which the tree
        /// node then sends on in UpdateToServer.
        /// </summary>
        public void DoDataExchange()
        {
            AdvancedPayload pAdvanced = context.Payload as AdvancedPayload;

            pAdvanced.PayloadDisplayName = this.tbName.Text;
            pAdvanced.PayloadDescription = this.tbDesc.Text;
            pAdvanced.AccessPointName = this.tbAdvancedAccessPoint.Text;
            pAdvanced.AccessPointUserName = this.tbAdvancedAPUserName.Text;
            pAdvanced.AccessPointPassword = this.tbAdvancedAPPwd.Password;
            pAdvanced.ProxyServerURL = this.tbAdvancedProxyServer.Text;
            // An empty port box becomes "0" so Parse gets a number, e.g. "" is stored as port 0;
            // on the Save path ValidatePage has already accepted the port text.
            if (this.tbAdvancedProxyPort.Text.Length <= 0)
            {
                this.tbAdvancedProxyPort.Text = "0";
            }
            pAdvanced.ProxyServerPort = System.Int32.Parse(this.tbAdvancedProxyPort.Text);

            if (DidNameChange())
            {
                UpdateName();
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            //Retrieving the context for this page
            if (SessionManager.SessionObj.ContainsKey("context"))
            {
                this.context = (TreeViewNodeContext)SessionManager.SessionObj["context"];
                // if context isn't null - get the button references and wire up some events
                if (this.context != null)
                {
                    // Save and Cancel belong to the tree view, not to this page, so they are
                    // looked up by name and shared by every editor page.
                    this.btnSave = (Button)this.context.AssociatedNode.ParentTreeView.FindName("btnSave");
                    this.btnSave.Click += new RoutedEventHandler(this.btnSave_Click);
                    this.btnCancel = (Button)this.context.AssociatedNode.ParentTreeView.FindName("btnCancel");
                    this.btnCancel.Click += new RoutedEventHandler(this.btnCancel_Click);

                    // get the pageState state object
                    this.pageState = this.context.StateController;
                    this.PopulatePage();
                }
            }
        }

        public void UpdateToServer()
        {
            ((MasterEditorTreeViewNode)this.context.AssociatedNode).UpdateNode();
            this.UpdateName();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Errors from an earlier attempt are cleared first, so only what this validation finds
            // is listed.
            context.RemoveAllErrors();
            if (ValidatePage())
            {
                // Set before saving; Cancel reads it to choose between refreshing the node and
                // removing it.
                context.HasBeenSaved = true;
                SetPageDirty(false);
                SaveChanges();
            }
        }

        private bool ValidatePage()
        {
            bool isGood = true;

            if (!OSIValidation.ValidateTextBoxNotEmpty((TextBox)this.tbName, "Name cannot be left blank", context, tbDefaultBorderBrush))
            {
                isGood = false;
            }

            if (!OSIValidation.ValidateTextBoxEntryInIntRange(tbAdvancedProxyPort, "Port must be from 0 - 65535", context, tbDefaultBorderBrush))
            {
                isGood = false;
            }

            return isGood;
        }

        /// <summary>
        /// Keeps the shared state and both buttons in step, so Save and Cancel are enabled only
        /// while there are unsaved edits.
        /// </summary>
        private void SetPageDirty(bool isDirty)
        {
            // The page state and both buttons are set in the same branch of OnNavigatedTo, so a
            // change event raised before navigation does nothing here.
            if (this.pageState != null)
            {
                this.pageState.SetDirty(isDirty);
                this.btnSave.IsEnabled = isDirty;
                this.btnCancel.IsEnabled = isDirty;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            context.RemoveAllErrors();
            // revert any Updates to the original state in the tree.

            // if it has been saved - Refresh the node.
            if (context.HasBeenSaved)
            {
                ((MasterEditorTreeViewNode)context.AssociatedNode).RefreshNode();
            }
            else  // else REMOVE the node from the list.
            {
                // A node that has never been saved is removed outright, and the selection moves to
                // its parent.
                TreeView tvTree = this.context.AssociatedNode.ParentTreeView;
                // The parent is read while the selected node is still in the tree.
                TreeViewNode tvnParent = tvTree.SelectedNode.ParentNode;

                if (tvnParent != null)
                {
                    tvnParent.Items.Remove(tvTree.SelectedNode);
                }
                else
                {
                    tvTree.Items.Remove(tvTree.SelectedNode);
                }
                SetPageDirty(false);
                tvTree.SelectedNode = tvnParent;
            }
            SetPageDirty(false);
        }

        private void SaveChanges()
        {
            this.DoDataExchange();    // save service specific parameters
            SetPageDirty(false);
            UpdateToServer();
        }

        /// <summary>
        /// string.Equals is ordinal and case-sensitive, so "Apn" against "APN" counts as a change.
        /// </summary>
        private bool DidNameChange()
        {
            BasicPayload pPayloadService = context.Payload as BasicPayload;

            bool returnVal = !pPayloadService.PayloadDisplayName.Equals(this.tbName.Text);
            return returnVal;
        }

        private void UpdateName()
        {
            BasicPayload pPayloadService = context.Payload as BasicPayload;

            // The tree node is found by using the payload's UUID as its element name, and its
            // caption is set to the payload's display name.
            Object o = this.context.AssociatedNode.ParentTreeView.FindName(pPayloadService.PayloadUUID);
            TreeViewNode n = (TreeViewNode)o;

            n.Text = pPayloadService.PayloadDisplayName;
        }

        /// <summary>
        /// The buttons outlive this page; a new delegate for the same method and target compares
        /// equal, so these lines remove the handlers added in OnNavigatedTo and the next page's
        /// Save does not also run this page's handler.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (this.btnSave != null)
            {
                this.btnSave.Click -= new RoutedEventHandler(this.btnSave_Click);
            }
            if (this.btnCancel != null)
            {
                this.btnCancel.Click -= new RoutedEventHandler(this.btnCancel_Click);
            }
        }
                                                        
        /// <summary>
        /// The payload name changes here only when the box is non-empty and differs from it; a
        /// blank name is left out of the payload and reported.
        /// </summary>
        private void tbName_LostFocus(object sender, RoutedEventArgs e)
        {
            BasicPayload pPayloadService = context.Payload as BasicPayload;

            if (OSIValidation.ValidateTextBoxNotEmpty((TextBox)this.tbName, "Name cannot be left blank", context, tbDefaultBorderBrush))
            {
                if (DidNameChange())
                {
                    SetPageDirty(true);
                    pPayloadService.PayloadDisplayName = this.tbName.Text;
                }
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

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            SetPageDirty(true);
        }

        /// <summary>
        /// Top-row digits pass unless Shift alone is held (Shift+5 is blocked); numpad digits,
        /// Backspace, Shift and Tab pass; every other key is swallowed by setting Handled.
        /// </summary>
        private void Numclient_KeyDown(object sender, KeyEventArgs e)
        {
            // Allow the digits 0 - 9
            if ((e.Key >= Key.D0) && (e.Key <= Key.D9))
            {
                //If Shift key is pressed, prevent that input
                //because it will enter symbols instead of numbers
                if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    e.Handled = true;
                }
            }
            // Allow numpad digits and the BackSpace, Shift and Tab keys
            else if (((e.Key >= Key.NumPad0) && (e.Key <= Key.NumPad9)) ||
                e.Key == Key.Back || e.Key == Key.Shift || e.Key == Key.Tab)
            {

            }
            else
            {
                // If not support key is pressed (letters, space, etc), prevent key input
                e.Handled = true;
            }
        }

        /// <summary>
        /// Shows a range error as soon as the port box loses focus; the result is not kept, and
        /// Save checks again.
        /// </summary>
        private void tbAdvancedProxyPort_LostFocus(object sender, RoutedEventArgs e)
        {
            OSIValidation.ValidateTextBoxEntryInIntRange(tbAdvancedProxyPort, "Port must be from 0 - 65535", context, tbDefaultBorderBrush);
        }
    }
}
