/*
 * Edits an Android passcode policy held in the payload of the tree node context that navigation
 * stores in the session under "context". OnNavigatedTo takes that context, borrows the shared Save
 * and Cancel buttons from the parent tree view and fills the controls from the payload. Edits mark
 * the page dirty, which enables those buttons. Save validates every field, runs the data exchange,
 * sends the node update and renames the tree node. Cancel either refreshes a saved node or removes
 * a node that was never saved. OnNavigatedFrom must detach the button handlers, because the
 * buttons outlive the page.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Input;
using System.Windows.Media;
using MasterEditor;
using MasterEditor.TreeViewObjects;
using MasterEditor.Validation;
using Converters;
using MasterEditor.AndroidPasscodeService;
using TreeView = ComponentArt.Silverlight.UI.Navigation.TreeView;
using TreeViewNode = ComponentArt.Silverlight.UI.Navigation.TreeViewNode;

namespace MasterPolicyEditor
{
    public partial class AndroidPasscode : Page
    {
        /// <summary>
        /// Set only in OnNavigatedTo, and every handler assumes it is non-null, so the page works
        /// only after navigation that found a context in the session.
        /// </summary>
        private TreeViewNodeContext context;
        /// <summary>
        /// Dirty-state controller taken from the context. It is assigned after both buttons, so
        /// whenever it is non-null, SetPageDirty can also toggle the buttons.
        /// </summary>
        private PageStateControl pageState;

        //navigation bar buttons from homepage here 
        Button btnSave;
        Button btnCancel;

        /// <summary>
        /// Border brush of tbName as first created, handed to every validation call together with
        /// the box being checked.
        /// </summary>
        private Brush tbDefaultBorderBrush;

        public AndroidPasscode()
        {
            InitializeComponent();
            tbDefaultBorderBrush = tbName.BorderBrush;
        }

        private void PopulatePage()
        {
            // Filling the controls raises TextChanged and SelectionChanged, which mark the page
            // dirty, so the state from before loading is captured here and restored once the
            // payload has been copied in.
            bool pageDirty = pageState.IsDirty;

            AndroidPasscodePayload payload = (AndroidPasscodePayload)context.Payload; // has all getters so create individual objects so we are not passing pointer
            MasterEditor.Validation.ZENBEVIAValidation.ClearTextBoxPropertyList();
            if (payload != null)
            {
                tbName.Text = payload.PayloadDisplayName;
                tbDesc.Text = payload.PayloadDescription;
                tbAutoLock.Text = payload.MaxInactivity.ToString();
                // The length list holds 0 to 16 in order, so the index equals the value; a stored
                // length of 8 selects the item "8".
                comboBoxMinPswdLen.SelectedIndex = (int)payload.MinLength;
                tbMaxPswdAge.Text = payload.MaxPINAgeInSeconds.ToString();
                tbPswdHistory.Text = payload.PINHistory.ToString();
                // The quality list is built from the enum type of the stored quality. Setting
                // DataContext lets the XAML two-way binding select EnumVal, which raises the
                // quality selection handler and so shows or hides the complexity boxes for the
                // loaded value.
                comboBoxPswdQuality.ItemsSource = EnumValueCache.GetValues(payload.MinPswdQuality.EnumVal.GetType());
                comboBoxPswdQuality.DataContext = payload.MinPswdQuality;

                //present to user 1-5 but we save from 3-7, if it is zero we set the dropdown to reflect no selection
                if (payload.MaxFailedAttempts == 0)
                {
                    comboBoxMaxFailedAtt.SelectedIndex = -1;
                }
                else
                {
                    // Stored values 3 to 7 map to indexes 0 to 4, displayed as 1 to 5; a stored 6
                    // gives index 3, which is the item "4".
                    comboBoxMaxFailedAtt.SelectedIndex = (int)payload.MaxFailedAttempts - 3;
                }

                tbMinPswdLetters.Text = payload.MinPswdLetters.ToString();
                tbMinPswdNums.Text = payload.MinPswdNums.ToString();
                tbMinPswdSymbols.Text = payload.MinPswdSymbols.ToString();
                tbMinPswdNonLetters.Text = payload.MinPswdNonLetters.ToString();
                tbMinPswdUpper.Text = payload.MinPswdUpperChars.ToString();
                tbMinPswdLower.Text = payload.MinPswdLowerChars.ToString();
                SetPageDirty(pageDirty); // reset state to not dirty,
            }
            context.RemoveAllErrors();
        }

        private void Numclient_KeyDown(object sender, KeyEventArgs e) // to prevent non numbers from being entered in the text box
        {
            // Swallows every key except top-row and keypad digits, Backspace, Shift and Tab, so
            // letters, Delete and arrows are all blocked. Tab stays allowed so focus can leave and
            // the LostFocus range checks run. A top-row digit pressed with Shift alone is also
            // blocked, since it would type a symbol.
            if (((e.Key < Key.D0 || e.Key > Key.D9)) && ((e.Key < Key.NumPad0 || e.Key > Key.NumPad9)) && (e.Key != Key.Back) && (e.Key != Key.Shift) && (e.Key != Key.Tab))
            {
                e.Handled = true;
            }
            else
                if ((e.Key >= Key.D0 && e.Key <= Key.D9) && (Keyboard.Modifiers == ModifierKeys.Shift))
                    e.Handled = true;
        }


        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Without a "context" entry nothing is wired up: the page stays blank and Save and
            // Cancel have no handlers from it.
            if (SessionManager.SessionObj.ContainsKey("context"))// check to see incase user did a direct url lookup
            {

                context = (TreeViewNodeContext)SessionManager.SessionObj["context"];
                if (context != null)
                {
                    // Save and Cancel live on the parent tree view's page and are shared by every
                    // editor page, so they are found by name here and their handlers are removed
                    // again in OnNavigatedFrom.
                    btnSave = (Button)context.AssociatedNode.ParentTreeView.FindName("btnSave");
                    btnSave.Click += new RoutedEventHandler(btnSave_Click);

                    btnCancel = (Button)context.AssociatedNode.ParentTreeView.FindName("btnCancel");
                    btnCancel.Click += new RoutedEventHandler(btnCancel_Click);

                    pageState = context.StateController;


                    // Population runs last, once pageState exists, so the dirty state it saves and
                    // restores belongs to this context's controller.
                    PopulatePage();
                }
            }
        }

        /// <summary>
        /// Sends the payload through the node's UpdateNode, then copies the payload's display name
        /// onto the tree node text; tbName_LostFocus has already written that name into the
        /// payload.
        /// </summary>
        public void UpdateToServer()
        {
            ((MasterEditorTreeViewNode)context.AssociatedNode).UpdateNode();
            UpdateName();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            context.RemoveAllErrors();
            // Nothing is saved or marked as saved unless every check passes.
            if (ValidatePage())
            {
                // HasBeenSaved makes a later Cancel refresh the node instead of deleting it from
                // the tree.
                context.HasBeenSaved = true;
                SetPageDirty(false); // reset state to not dirty before updating
                SaveChanges();
            }
        }

        private bool ValidatePage()
        {
            // Every check runs even after one fails, rather than stopping at the first, so all
            // invalid fields are reported in one pass.
            bool isValid = true;
            if (!ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush))
            {
                isValid = false;
            }
            if (!ZENBEVIAValidation.ValidateTextBoxEntryInSpecifiedIntRange(tbMaxPswdAge, "Maximum passcode age must be between 0 and 730 inclusive", 0, 730, context, tbDefaultBorderBrush))
            {
                isValid = false;
            }
            if (!ZENBEVIAValidation.ValidateTextBoxEntryInSpecifiedIntRange(tbPswdHistory, "Maximum passcode history must be between 0 and 50 inclusive", 0, 50, context, tbDefaultBorderBrush))
            {
                isValid = false;
            }
            if (!ZENBEVIAValidation.ValidateTextBoxEntryInSpecifiedIntRange(tbAutoLock, "Auto Lock time period must be between 0 and 6000 inclusive", 0, 6000, context, tbDefaultBorderBrush))
            {
                isValid = false;
            }
            // The six complexity counts use the fixed-range check whose message states 0 to 65535;
            // they are validated even while the complexity panel is collapsed.
            if (!ZENBEVIAValidation.ValidateTextBoxEntryInIntRange(tbMinPswdLetters, "Value must be from 0 - 65535", context, tbDefaultBorderBrush))
            {
                isValid = false;
            }
            if (!ZENBEVIAValidation.ValidateTextBoxEntryInIntRange(tbMinPswdLower, "Value must be from 0 - 65535", context, tbDefaultBorderBrush))
            {
                isValid = false;
            }
            if (!ZENBEVIAValidation.ValidateTextBoxEntryInIntRange(tbMinPswdNonLetters, "Value must be from 0 - 65535", context, tbDefaultBorderBrush))
            {
                isValid = false;
            }
            if (!ZENBEVIAValidation.ValidateTextBoxEntryInIntRange(tbMinPswdNums, "Value must be from 0 - 65535", context, tbDefaultBorderBrush))
            {
                isValid = false;
            }
            if (!ZENBEVIAValidation.ValidateTextBoxEntryInIntRange(tbMinPswdSymbols, "Value must be from 0 - 65535", context, tbDefaultBorderBrush))
            {
                isValid = false;
            }
            if (!ZENBEVIAValidation.ValidateTextBoxEntryInIntRange(tbMinPswdUpper, "Value must be from 0 - 65535", context, tbDefaultBorderBrush))
            {
                isValid = false;
            }
            return isValid;
        }

        private void SetPageDirty(bool isDirty)
        {
            // Events that arrive before OnNavigatedTo has set pageState change nothing. Afterwards
            // Save and Cancel are enabled exactly while the page is dirty.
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

            if (context.HasBeenSaved)// If we have already hit save reset values to what they were
            {
                ((MasterEditorTreeViewNode)context.AssociatedNode).RefreshNode();
            }
            else // If we have not hit save make it like we hit the add button again
            {
                // The parent is captured first so that selection can return to it once the unsaved
                // node is gone.
                TreeView tree = context.AssociatedNode.ParentTreeView;
                TreeViewNode selectedParent = tree.SelectedNode.ParentNode; // grab selected tree parent
                if (selectedParent != null)
                    selectedParent.Items.Remove(tree.SelectedNode); // use proper remove because we never saved this node, and our routed event will go looking for data incorrectly
                else
                    tree.Items.Remove(tree.SelectedNode);
                SetPageDirty(false);
                tree.SelectedNode = selectedParent; // reset tree view to past selected
            }
            SetPageDirty(false); // reset so doesn't care if we reselect from tree view
        }

        /// <summary>
        /// DoDataExchange runs before UpdateToServer, so the update goes out after it. Only the
        /// controller flag is cleared here; btnSave_Click has already disabled the buttons.
        /// </summary>
        private void SaveChanges()
        {
            DoDataExchange();
            pageState.SetDirty(false);
            UpdateToServer();
        }

        private bool DidNameChange()
        {
            BasicPayload pl = ((BasicPayload)context.Payload);
            // Equals is an exact, case-sensitive comparison, so changing "Passcode" to "passcode"
            // counts as a change.
            bool didChange = !(pl.PayloadDisplayName.Equals(tbName.Text));
            return didChange;
        }

        private void UpdateName()
        {
            BasicPayload pl = ((BasicPayload)context.Payload);
            // Tree nodes carry the payload UUID as their Name, so FindName reaches this policy's
            // node.
            TreeViewNode node = (TreeViewNode)context.AssociatedNode.ParentTreeView.FindName(pl.PayloadUUID); // This already has the new name, so we find the node with this uuid
            node.Text = pl.PayloadDisplayName; // Now update the text with the new name
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // The buttons outlive this page, so without removing the handlers a later click would
            // also save or cancel through this page's old context. A new delegate for the same
            // method and instance equals the one that was added, so -= removes it.
            if (btnSave != null)
                btnSave.Click -= new RoutedEventHandler(btnSave_Click);
            if (btnCancel != null)
                btnCancel.Click -= new RoutedEventHandler(btnCancel_Click);
        }

        #region TextBox methods

        private void tbName_LostFocus(object sender, RoutedEventArgs e)
        {
            //gets current context payload, the extends basic payload so it has the base stuff
            BasicPayload pl = ((BasicPayload)context.Payload);
            // The name is written into the payload at once, not at save, and only when it is
            // non-empty and different; an unchanged name leaves the dirty state alone.
            if (ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush) && DidNameChange()) // this means the data has been edited and will be different
            {
                SetPageDirty(true);
                pl.PayloadDisplayName = tbName.Text; // set the context name
            }
        }


        /// <summary>
        /// Shared by every text box; any change, even retyping the same value, marks the page
        /// dirty.
        /// </summary>
        private void tbTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetPageDirty(true);
        }

        private void cbCheckBox_Click(object sender, RoutedEventArgs e)
        {
            SetPageDirty(true);
        }

        private void comboBox_PswdComplexitySelectionChanged(object sender, SelectionChangedEventArgs e) // This is used to show and hide XpercentYother textboxes based on user selection changes
        {
            SetPageDirty(true);

            if (spComplexityXtras != null)
            {
                EnumValuesConverter env = new EnumValuesConverter();
                AndroidPasscodePayload.AndroidPasswordQuality aq = AndroidPasscodePayload.AndroidPasswordQuality.UNSPECIFIED;
                // The selected item's text is converted back to the enum through
                // EnumValuesConverter and parsed again. Only COMPLEX shows the six count boxes;
                // any other quality collapses them, but their values remain and are still
                // validated on save.
                Enum.TryParse((env.ConvertBack((sender as ComboBox).SelectedItem.ToString(), typeof(AndroidPasscodePayload.AndroidPasswordQuality), null, null)).ToString(), out aq);
                if (aq.Equals(AndroidPasscodePayload.AndroidPasswordQuality.COMPLEX)) //Checks to see if complex was selected to show the extra complexity text boxes
                {
                    spComplexityXtras.Visibility = Visibility.Visible;
                }
                else
                {
                    spComplexityXtras.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetPageDirty(true);
        }

        private void tbMaxPswdAge_LostFocus(object sender, RoutedEventArgs e)
        {
            // Checks this one field as soon as it loses focus and ignores the result, as the
            // history and auto-lock handlers below also do. ValidatePage repeats the same ranges
            // on save, so each range must be kept the same in both places.
            ZENBEVIAValidation.ValidateTextBoxEntryInSpecifiedIntRange(tbMaxPswdAge, "Maximum passcode age must be between 0 and 730 inclusive", 0, 730, context, tbDefaultBorderBrush);
        }

        private void tbPswdHistory_LostFocus(object sender, RoutedEventArgs e)
        {
            ZENBEVIAValidation.ValidateTextBoxEntryInSpecifiedIntRange(tbPswdHistory, "Maximum passcode history must be between 0 and 50 inclusive", 0, 50, context, tbDefaultBorderBrush);
        }

        private void tbAutoLock_LostFocus(object sender, RoutedEventArgs e)
        {
            ZENBEVIAValidation.ValidateTextBoxEntryInSpecifiedIntRange(tbAutoLock, "Auto Lock time period must be between 0 and 6000 inclusive", 0, 6000, context, tbDefaultBorderBrush);
        }

        #endregion 
    }
}
