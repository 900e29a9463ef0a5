/*
 * Editor page that copies a certificate enrollment payload from the selected tree node's context
 * into its controls, and writes the controls back into the payload on save. OnNavigatedTo takes
 * the context from the session store, hooks the parent tree view's shared Save and Cancel buttons
 * and fills the page; OnNavigatedFrom unhooks them. Any edit marks the page dirty, which enables
 * both buttons. Save validates the name and URL, runs DoDataExchange and asks the tree node to
 * update the server; Cancel either refreshes a saved node or removes one that was never saved.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using MasterEditor;
using ComponentArt.Silverlight.UI.Navigation;
using ComponentArt.Silverlight;
using ComponentArt.Silverlight.UI;
using MasterEditor.Validation;
using OSIValidation = MasterEditor.Validation.ZENBEVIAValidation;
using MasterEditor.SCEPService;
using MasterEditor.TreeViewObjects;

namespace MasterPolicyEditor
{
    public partial class SCEP : Page
    {
        /// <summary>
        /// Taken from the session store in OnNavigatedTo; its Payload is cast to SCEPPayload or
        /// BasicPayload wherever the page reads or writes data.
        /// </summary>
        private TreeViewNodeContext context;
        /// <summary>
        /// Dirty-state holder from the context; SetPageDirty skips all its work while this is null.
        /// </summary>
        private PageStateControl pageState;
        /// <summary>
        /// The Save and Cancel buttons belong to the parent tree view, not this page, so their
        /// handlers must be removed again in OnNavigatedFrom.
        /// </summary>
        private Button btnSave;
        private Button btnCancel;
        /// <summary>
        /// Border brush of a text box in its normal state, handed to every validation call.
        /// </summary>
        private Brush tbDefaultBorderBrush;

        public SCEP()
        {
            InitializeComponent();
            // Captured after InitializeComponent, before any validation can recolor a border.
            tbDefaultBorderBrush = tbName.BorderBrush;
        }

        private void PopulatePage()
        {
            // Filling the controls raises TextChanged and SelectionChanged, which set the page
            // dirty; the state is saved here and restored at the end so loading alone never marks
            // the page dirty.
            bool isDirty = pageState.IsDirty;
            SCEPPayload scepPayload = (SCEPPayload)context.Payload;
            if (scepPayload != null)
            {
                tbName.Text = scepPayload.PayloadDisplayName;
                tbDesc.Text = scepPayload.PayloadDescription;
                tbSCEPURL.Text = scepPayload.PayloadContent.URL;
                tbSCEPSubject.Text = scepPayload.PayloadContent.Subject;
                // The DataContext set next drives the TwoWay SelectedItem binding to EnumVal, so a
                // user's choice updates AltNameType in the payload directly, without
                // DoDataExchange.
                comboBoxSubjectAltType.ItemsSource = Converters.EnumValueCache.GetValues(scepPayload.PayloadContent.AltNameType.EnumVal.GetType());
                comboBoxSubjectAltType.DataContext = scepPayload.PayloadContent.AltNameType;
                // The selected index picks which alternative name is shown: 1 shows RFC822Name, 2
                // DNSName, 3 UniformResourceIdentifier; any other index, including -1 for no
                // selection, shows an empty value.
                tbAltValue.Text = (comboBoxSubjectAltType.SelectedIndex == 1) ? scepPayload.PayloadContent.SubjAltName.RFC822Name :
                    (comboBoxSubjectAltType.SelectedIndex == 2) ? scepPayload.PayloadContent.SubjAltName.DNSName :
                    (comboBoxSubjectAltType.SelectedIndex == 3) ? scepPayload.PayloadContent.SubjAltName.UniformResourceIdentifier : new MasterPolicyEditorLib.MPEString(string.Empty);
                tbSCEPNTName.Text = scepPayload.PayloadContent.SubjAltName.NTPrincipalName;
                tbSCEPChallenge.Text = scepPayload.PayloadContent.Challenge;
                comboBoxSCEPKeySize.ItemsSource = Converters.EnumValueCache.GetValues(scepPayload.PayloadContent.KeySize.EnumVal.GetType());
                comboBoxSCEPKeySize.DataContext = scepPayload.PayloadContent.KeySize;
                // Both turns on both check boxes; Signing turns on only the signature box and
                // Encryption only the encipherment box.
                cbSCEPUseDigSig.IsChecked = (scepPayload.PayloadContent.KeyUsage == SCEPPayload.SCEPSettingsPayload.KeyUsages.Both || scepPayload.PayloadContent.KeyUsage == SCEPPayload.SCEPSettingsPayload.KeyUsages.Signing);
                cbSCEPUseKeyEncipher.IsChecked = (scepPayload.PayloadContent.KeyUsage == SCEPPayload.SCEPSettingsPayload.KeyUsages.Both || scepPayload.PayloadContent.KeyUsage == SCEPPayload.SCEPSettingsPayload.KeyUsages.Encryption);
                tbSCEPFingerprint.Text = scepPayload.PayloadContent.CAFingerprint;
                SetPageDirty(isDirty);
            }
        }

        public void DoDataExchange()
        {
            SCEPPayload scepPayload = (SCEPPayload)context.Payload;
            scepPayload.PayloadDisplayName = tbName.Text;
            scepPayload.PayloadDescription = tbDesc.Text;
            // Utilized is sticky: it becomes true when the stored value differs from the text box
            // and never turns false here. It is computed before the value is overwritten because
            // the comparison needs the old value. Example: stored "a", text "a", flag false leaves
            // it false; text "b" makes it true.
            scepPayload.PayloadContent.URL.Utilized = (scepPayload.PayloadContent.URL != tbSCEPURL.Text) || scepPayload.PayloadContent.URL.Utilized;
            scepPayload.PayloadContent.URL = tbSCEPURL.Text;
            scepPayload.PayloadContent.Subject.Utilized = (scepPayload.PayloadContent.Subject != tbSCEPSubject.Text) || (scepPayload.PayloadContent.Subject.Utilized);
            scepPayload.PayloadContent.Subject = tbSCEPSubject.Text;
            // Uses the same index mapping as PopulatePage; the selected type keeps its value and
            // flag, and the other two names are emptied and marked unused.
            comboBoxSubjectAltType.DataContext = scepPayload.PayloadContent.AltNameType;
            if (comboBoxSubjectAltType.SelectedIndex == 1)
            {
                scepPayload.PayloadContent.SubjAltName.RFC822Name.Utilized = (scepPayload.PayloadContent.SubjAltName.RFC822Name != tbAltValue.Text) || (scepPayload.PayloadContent.SubjAltName.RFC822Name.Utilized);
                scepPayload.PayloadContent.SubjAltName.RFC822Name = tbAltValue.Text;
                scepPayload.PayloadContent.SubjAltName.DNSName = string.Empty;
                scepPayload.PayloadContent.SubjAltName.DNSName.Utilized = false;
                scepPayload.PayloadContent.SubjAltName.UniformResourceIdentifier = string.Empty;
                scepPayload.PayloadContent.SubjAltName.UniformResourceIdentifier.Utilized = false;
            }
            else if (comboBoxSubjectAltType.SelectedIndex == 2)
            {
                scepPayload.PayloadContent.SubjAltName.DNSName.Utilized = (scepPayload.PayloadContent.SubjAltName.DNSName != tbAltValue.Text) || (scepPayload.PayloadContent.SubjAltName.DNSName.Utilized);
                scepPayload.PayloadContent.SubjAltName.DNSName = tbAltValue.Text;
                scepPayload.PayloadContent.SubjAltName.RFC822Name = string.Empty;
                scepPayload.PayloadContent.SubjAltName.RFC822Name.Utilized = false;
                scepPayload.PayloadContent.SubjAltName.UniformResourceIdentifier = string.Empty;
                scepPayload.PayloadContent.SubjAltName.UniformResourceIdentifier.Utilized = false;
            }
            else if (comboBoxSubjectAltType.SelectedIndex == 3)
            {
                scepPayload.PayloadContent.SubjAltName.UniformResourceIdentifier.Utilized = (scepPayload.PayloadContent.SubjAltName.UniformResourceIdentifier != tbAltValue.Text) || (scepPayload.PayloadContent.SubjAltName.UniformResourceIdentifier.Utilized);
                scepPayload.PayloadContent.SubjAltName.UniformResourceIdentifier = tbAltValue.Text;
                scepPayload.PayloadContent.SubjAltName.DNSName = string.Empty;
                scepPayload.PayloadContent.SubjAltName.DNSName.Utilized = false;
                scepPayload.PayloadContent.SubjAltName.RFC822Name = string.Empty;
                scepPayload.PayloadContent.SubjAltName.RFC822Name.Utilized = false;
            }
            else
            {
                // No known type is selected, so every alternative name is cleared, including the
                // NT principal name, which the lines after this block then set from its own text
                // box.
                scepPayload.PayloadContent.SubjAltName.DNSName = string.Empty;
                scepPayload.PayloadContent.SubjAltName.DNSName.Utilized = false;
                scepPayload.PayloadContent.SubjAltName.RFC822Name = string.Empty;
                scepPayload.PayloadContent.SubjAltName.RFC822Name.Utilized = false;
                scepPayload.PayloadContent.SubjAltName.NTPrincipalName = string.Empty;
                scepPayload.PayloadContent.SubjAltName.NTPrincipalName.Utilized = false;
                scepPayload.PayloadContent.SubjAltName.UniformResourceIdentifier = string.Empty;
                scepPayload.PayloadContent.SubjAltName.UniformResourceIdentifier.Utilized = false;
            }
            // Runs for every branch above, so the NT principal name always ends up equal to its
            // text box.
            scepPayload.PayloadContent.SubjAltName.NTPrincipalName.Utilized = (scepPayload.PayloadContent.SubjAltName.NTPrincipalName != tbSCEPNTName.Text) || (scepPayload.PayloadContent.SubjAltName.NTPrincipalName.Utilized);
            scepPayload.PayloadContent.SubjAltName.NTPrincipalName = tbSCEPNTName.Text;
            scepPayload.PayloadContent.Challenge.Utilized = (scepPayload.PayloadContent.Challenge != tbSCEPChallenge.Text) || (scepPayload.PayloadContent.Challenge.Utilized);
            scepPayload.PayloadContent.Challenge = tbSCEPChallenge.Text;
            // Maps the two check boxes to one value: both checked gives Both, only signature gives
            // Signing, only encipherment gives Encryption, none gives None. Each branch builds a
            // new enum object marked as used.
            if (cbSCEPUseDigSig.IsChecked == true && cbSCEPUseKeyEncipher.IsChecked == true)
            {
                MasterPolicyEditorLib.MPEEnum<SCEPPayload.SCEPSettingsPayload.KeyUsages> enumClass = new MasterPolicyEditorLib.MPEEnum<SCEPPayload.SCEPSettingsPayload.KeyUsages>(SCEPPayload.SCEPSettingsPayload.KeyUsages.Both);
                enumClass.Utilized = true;
                scepPayload.PayloadContent.KeyUsage = enumClass;
            }
            else if (cbSCEPUseDigSig.IsChecked == true)
            {
                MasterPolicyEditorLib.MPEEnum<SCEPPayload.SCEPSettingsPayload.KeyUsages> enumClass = new MasterPolicyEditorLib.MPEEnum<SCEPPayload.SCEPSettingsPayload.KeyUsages>(SCEPPayload.SCEPSettingsPayload.KeyUsages.Signing);
                enumClass.Utilized = true;
                scepPayload.PayloadContent.KeyUsage = enumClass;
            }
            else if (cbSCEPUseKeyEncipher.IsChecked == true)
            {
                MasterPolicyEditorLib.MPEEnum<SCEPPayload.SCEPSettingsPayload.KeyUsages> enumClass = new MasterPolicyEditorLib.MPEEnum<SCEPPayload.SCEPSettingsPayload.KeyUsages>(SCEPPayload.SCEPSettingsPayload.KeyUsages.Encryption);
                enumClass.Utilized = true;
                scepPayload.PayloadContent.KeyUsage = enumClass;
            }
            else
            {
                MasterPolicyEditorLib.MPEEnum<SCEPPayload.SCEPSettingsPayload.KeyUsages> enumClass = new MasterPolicyEditorLib.MPEEnum<SCEPPayload.SCEPSettingsPayload.KeyUsages>(SCEPPayload.SCEPSettingsPayload.KeyUsages.None);
                enumClass.Utilized = true;
                scepPayload.PayloadContent.KeyUsage = enumClass;
            }
            scepPayload.PayloadContent.CAFingerprint.Utilized = (scepPayload.PayloadContent.CAFingerprint != tbSCEPFingerprint.Text) || (scepPayload.PayloadContent.CAFingerprint.Utilized);
            scepPayload.PayloadContent.CAFingerprint = tbSCEPFingerprint.Text;

            // DidNameChange compares the payload's display name with the text box; UpdateName
            // copies that name onto the tree node.
            if (DidNameChange())
            {
                UpdateName();
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Without a stored context nothing is set up, and the fields stay null.
            if (SessionManager.SessionObj.ContainsKey("context"))
            {
                context = (TreeViewNodeContext)SessionManager.SessionObj["context"];
                if (context != null)
                {

                    // A handler is added on every visit; without the removal in OnNavigatedFrom,
                    // returning to the page would run each save or cancel once per earlier visit.
                    btnSave = (Button)context.AssociatedNode.ParentTreeView.FindName("btnSave");
                    btnSave.Click += new RoutedEventHandler(btnSave_Click);
                    btnCancel = (Button)context.AssociatedNode.ParentTreeView.FindName("btnCancel");
                    btnCancel.Click += new RoutedEventHandler(btnCancel_Click);
                    pageState = context.StateController;
                    PopulatePage();
                }
            }
        }

        public void UpdateToServer()
        {
            ((MasterEditor.TreeViewObjects.MasterEditorTreeViewNode)context.AssociatedNode).UpdateNode();
            UpdateName();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Errors from an earlier attempt are cleared first, so only this validation's errors
            // remain.
            context.RemoveAllErrors();
            if (ValidatePage() == true)
            {
                // HasBeenSaved is what later lets Cancel refresh this node instead of deleting it.
                context.HasBeenSaved = true;
                SetPageDirty(false);
                SaveChanges();
            }
        }

        private void SetPageDirty(bool isDirty)
        {
            // The null check covers calls made before OnNavigatedTo has found a state controller.
            if (pageState != null)
            {
                pageState.SetDirty(isDirty);
                // Save and Cancel are enabled only while there are unsaved edits.
                btnSave.IsEnabled = isDirty;
                btnCancel.IsEnabled = isDirty;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            context.RemoveAllErrors();
            // A node saved at least once is refreshed; otherwise it is treated as new and removed
            // from the tree.
            if (context.HasBeenSaved == true)
            {
                ((MasterEditor.TreeViewObjects.MasterEditorTreeViewNode)context.AssociatedNode).RefreshNode();
            }
            else
            {
                ComponentArt.Silverlight.UI.Navigation.TreeView parentTV = context.AssociatedNode.ParentTreeView;
                // The parent is read before the removal, so it can be selected once the node is
                // gone.
                TreeViewNode nodeToMakeSelected = parentTV.SelectedNode.ParentNode;
                if (nodeToMakeSelected != null)
                    nodeToMakeSelected.Items.Remove(parentTV.SelectedNode);
                else
                    parentTV.Items.Remove(parentTV.SelectedNode);
                SetPageDirty(false);
                parentTV.SelectedNode = nodeToMakeSelected;
            }
            SetPageDirty(false);
        }
        private void SaveChanges()
        {
            // The controls are copied into the payload before the server update, so the update
            // carries the edited values.
            DoDataExchange();
            pageState.SetDirty(false);
            UpdateToServer();
        }
        private bool DidNameChange()
        {
            BasicPayload config = (BasicPayload)context.Payload;
            // The result is true when the text box holds a name different from the payload's
            // display name.
            return (!config.PayloadDisplayName.Equals(tbName.Text));
        }
        private void UpdateName()
        {
            BasicPayload config = (BasicPayload)context.Payload;
            // The tree node is found by the payload's UUID.
            TreeViewNode node = (TreeViewNode)context.AssociatedNode.ParentTreeView.FindName(config.PayloadUUID);
            node.Text = config.PayloadDisplayName;
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Undoes the subscriptions made in OnNavigatedTo.
            if (btnSave != null)
            {
                btnSave.Click -= btnSave_Click;
            }
            if (btnCancel != null)
            {
                btnCancel.Click -= btnCancel_Click;
            }
        }

        private void tbName_LostFocus(object sender, RoutedEventArgs e)
        {
            BasicPayload config = (BasicPayload)context.Payload;
            // The name is written straight into the payload here, once it is known to be non-empty
            // and different from the stored name.
            if (OSIValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush) && DidNameChange())
            {
                SetPageDirty(true);
                config.PayloadDisplayName = tbName.Text;
            }
        }

        /// <summary>
        /// Shared by all text boxes; any change in text enables Save and Cancel.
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

        private void URLTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Only the field is checked; the page's dirty state is left as it is.
            OSIValidation.ValidateTextBoxNotEmpty(tbSCEPURL, "SCEP URL is required", context, tbDefaultBorderBrush);
        }

        private bool ValidatePage()
        {
            bool valid = true;
            // Both checks always run, with no early return, so an empty name and an empty URL are
            // both marked in one pass.
            if (!(OSIValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush)))
            {
                valid = false;
            }
            if (!(OSIValidation.ValidateTextBoxNotEmpty(tbSCEPURL, "SCEP URL is required", context, tbDefaultBorderBrush)))
            {
                valid = false;
            }
            // The result is true only if the name and the URL are both filled.
            return valid;
        }
    }
}
