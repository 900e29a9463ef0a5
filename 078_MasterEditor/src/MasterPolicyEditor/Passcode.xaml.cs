/*
 * Edits a passcode payload: a display name, a description, whether a passcode is required, and the
 * rules under it for length, complexity, age, history, auto-lock, failed attempts and grace
 * period. On navigation the page takes the tree node context from the session, hooks the tree's
 * shared Save and Cancel buttons, and maps payload numbers onto combo box positions. Any edit
 * marks the shared page state dirty and enables both buttons. Save checks the name, the age and
 * the history, copies the controls back into the payload and updates the tree node; Cancel
 * refreshes a saved node or removes one never saved. Handlers are detached on leaving.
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
using MasterEditor.PasscodeService;
using MasterEditor.TreeViewObjects;

using MasterPolicyEditorLib;

using Converters;

namespace MasterPolicyEditor
{
    public partial class Passcode : Page
    {
        private TreeViewNodeContext context;
        private PageStateControl pageState;

        // "global" control references
        private Button btnSave;
        private Button btnCancel;
        private Brush tbDefaultBorderBrush;

        public Passcode()
        {
            InitializeComponent();

            // Taken before any validation has run, so it holds the untouched border; every
            // validator call gets this brush.
            tbDefaultBorderBrush = tbName.BorderBrush;

        }

        /// <summary>
        /// Payload numbers become combo box indexes, and index 0 is always the "--" entry.
        /// </summary>
        private void PopulatePage()
        {
            // Read before any control is set, because setting them can raise the change handlers
            // that call SetPageDirty(true); it is put back at the end.
            bool isDirty = this.pageState.IsDirty;

            PasscodePayload pPasscode = context.Payload as PasscodePayload;

            if (pPasscode != null)
            {
                this.tbName.Text = pPasscode.PayloadDisplayName;
                this.tbDesc.Text = pPasscode.PayloadDescription;
                this.cbReqPswd.IsChecked = pPasscode.ForcePIN;
                this.cbAllowSimpleVals.IsChecked = pPasscode.AllowSimple;
                this.cbReqAlphaNum.IsChecked = pPasscode.RequireAlphanumeric;
                // Index equals value in both lists, e.g. length 8 selects index 8 and 0 selects
                // "--".
                this.comboBoxMinPswdLen.SelectedIndex = pPasscode.MinLength;
                this.comboBoxMinComplexChars.SelectedIndex = pPasscode.MinComplexChars;
                this.tbMaxPswdAge.Text = pPasscode.MaxPINAgeInDays.ToString();
                // 10 and 15 minutes sit at positions 6 and 7 of the lookup list

                if (pPasscode.MaxInactivity == 10)
                {
                    this.comboBoxAutoLockHeader.SelectedIndex = 6;
                }
                else if (pPasscode.MaxInactivity == 15)
                {
                    this.comboBoxAutoLockHeader.SelectedIndex = 7;
                }
                else
                {
                    // From 0 to 5 minutes the index equals the value, e.g. 3 selects "3" and 0
                    // selects "--".
                    this.comboBoxAutoLockHeader.SelectedIndex = pPasscode.MaxInactivity;
                }
                this.tbPswdHistory.Text = pPasscode.PINHistory.ToString();
                // The items are loaded before the DataContext is set, so the value the two-way
                // SelectedItem binding pushes from EnumVal is already in the list.
                this.comboBoxDeviceLock.ItemsSource = Converters.EnumValueCache.GetValues(pPasscode.MaxGracePeriod.EnumVal.GetType());
                // Through the binding on EnumVal, a new selection is written straight into the
                // payload's MaxGracePeriod.
                this.comboBoxDeviceLock.DataContext = pPasscode.MaxGracePeriod;

                if (pPasscode.MaxFailedAttempts == 0)
                {
                    this.comboBoxMaxFailedAtt.SelectedIndex = 0;
                }
                else
                {
                    // The list runs "--", 4, 5 … 16, so a value sits at its value minus 3, e.g. 4
                    // selects index 1 and 16 selects index 13.
                    this.comboBoxMaxFailedAtt.SelectedIndex = pPasscode.MaxFailedAttempts - 3;
                }

                // While no passcode is required, every rule control inside this container is
                // disabled.
                this.ccPasscodeMain.IsEnabled = this.cbReqPswd.IsChecked.Value;

                SetPageDirty(isDirty);
            }

            // Runs even when the payload is not a PasscodePayload, so the page never opens with
            // errors left from before.
            context.RemoveAllErrors();
        }

        /// <summary>
        /// Top-row digits pass unless Shift alone is held; numpad digits, Backspace, Shift and Tab
        /// pass; every other key is swallowed.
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

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            //Retrieving the context for this page
            if (SessionManager.SessionObj.ContainsKey("context"))
            {
                this.context = (TreeViewNodeContext)SessionManager.SessionObj["context"];
                // if context isn't null - get the button references and wire up some events
                if (this.context != null)
                {
                    // Save and Cancel belong to the tree view and are shared by every editor page,
                    // so they are looked up by name.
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

        /// <summary>
        /// Old errors are cleared first, and HasBeenSaved is set only when validation passes;
        /// Cancel reads that flag.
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
        /// Each check runs even after one fails, so every bad box is flagged at once; the combo
        /// boxes and check boxes can only hold listed values, so they are not checked.
        /// </summary>
        private bool ValidatePage()
        {
            bool isGood = true;

            if (!OSIValidation.ValidateTextBoxNotEmpty((TextBox)this.tbName, "Name cannot be left blank", context, tbDefaultBorderBrush))
            {
                isGood = false;
            }

            if (!OSIValidation.ValidateTextBoxEntryInSpecifiedIntRange(tbMaxPswdAge, "Maximum passcode age must be between 0 and 730 inclusive", 0, 730, context, tbDefaultBorderBrush))
            {
                isGood = false;
            }

            if (!OSIValidation.ValidateTextBoxEntryInSpecifiedIntRange(tbPswdHistory, "Maximum passcode history must be between 0 and 50 inclusive", 0, 50, context, tbDefaultBorderBrush))
            {
                isGood = false;
            }

            return isGood;
        }


        /// <summary>
        /// The page state and both buttons are set together in OnNavigatedTo, so this does nothing
        /// until navigation has run.
        /// </summary>
        private void SetPageDirty(bool isDirty)
        {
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
                // A node that has never been saved is removed; its parent is read while the node
                // is still selected and then becomes the selection.
                TreeView tvTree = this.context.AssociatedNode.ParentTreeView;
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

        /// <summary>
        /// The controls are copied into the payload first, so the node update sends the edited
        /// values.
        /// </summary>
        private void SaveChanges()
        {
            this.DoDataExchange();    // save service specific parameters
            this.pageState.SetDirty(false);
            UpdateToServer();
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison of the payload name with the box.
        /// </summary>
        private bool DidNameChange()
        {
            BasicPayload pPayloadService = context.Payload as BasicPayload;

            bool returnVal = !pPayloadService.PayloadDisplayName.Equals(this.tbName.Text);
            return returnVal;
        }

        /// <summary>
        /// The node is found by using the payload's UUID as its element name; its caption then
        /// shows the payload's display name.
        /// </summary>
        private void UpdateName()
        {
            BasicPayload pPayloadService = context.Payload as BasicPayload;

            Object o = this.context.AssociatedNode.ParentTreeView.FindName(pPayloadService.PayloadUUID);
            TreeViewNode n = (TreeViewNode)o;

            n.Text = pPayloadService.PayloadDisplayName;
        }

        /// <summary>
        /// Removing the handlers stops the shared buttons from still calling this page after
        /// another editor page is shown.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (this.btnSave != null) this.btnSave.Click -= new RoutedEventHandler(this.btnSave_Click);
            if (this.btnCancel != null) this.btnCancel.Click -= new RoutedEventHandler(this.btnCancel_Click);
        }

        /// <summary>
        /// Only a non-empty, changed name reaches the payload, and it does so before Save.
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

        /// <summary>
        /// The check box controls whether the whole rules block can be edited, and clicking it also
        /// counts as an edit.
        /// </summary>
        private void cbReqPswd_Click(object sender, RoutedEventArgs e)
        {
            this.ccPasscodeMain.IsEnabled = (sender as CheckBox).IsChecked.Value;

            SetPageDirty(true);
        }

        /// <summary>
        /// Shows range errors when focus leaves the box; the result is not kept, and ValidatePage
        /// checks again on Save.
        /// </summary>
        private void tbMaxPswdAge_LostFocus(object sender, RoutedEventArgs e)
        {
            OSIValidation.ValidateTextBoxEntryInSpecifiedIntRange(tbMaxPswdAge, "Maximum passcode age must be between 0 and 730 inclusive", 0, 730, context, tbDefaultBorderBrush);
        }

        private void tbPswdHistory_LostFocus(object sender, RoutedEventArgs e)
        {
            OSIValidation.ValidateTextBoxEntryInSpecifiedIntRange(tbPswdHistory, "Maximum passcode history must be between 0 and 50 inclusive", 0, 50, context, tbDefaultBorderBrush);
        }
    }
}
