/*
 * Edits a device-management payload held in the tree-node context that was stored in the session.
 * On navigation it takes that context and the tree's shared Save and Cancel buttons, copies the
 * payload into the controls, then loads identity choices in a chain: the credential list request,
 * whose handler starts the SCEP list request, whose handler closes the loading window and warns
 * about a stored identity that is no longer offered. Both lists fill one name-to-UUID map that
 * feeds the identity combo box. Edits only mark the page dirty. Save validates, copies the
 * controls back into the payload and updates the node, while Cancel refreshes a saved node or
 * removes an unsaved one.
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
using DevMan = MasterEditor.MDMService;
using CredService = MasterEditor.CredentialsService;
using SCEPService = MasterEditor.SCEPService;
using ComponentArt.Silverlight.UI.Navigation;
using ComponentArt.Silverlight.UI.Layout;
using System.Windows.Navigation;
using MasterEditor;
using MasterEditor.Validation;
using OSIValidation = MasterEditor.Validation.ZENBEVIAValidation;
using System.Windows.Controls.Data.Input;
using System.Text;
using MasterPolicyEditorLib;
using MasterEditor.TreeViewObjects;
using Window = ComponentArt.Silverlight.UI.Layout.Window;
using TreeView = ComponentArt.Silverlight.UI.Navigation.TreeView;


namespace MasterPolicyEditor
{
    public partial class MobileDevMan : Page
    {
        /// <summary>
        /// Taken from the session in OnNavigatedTo; every other method casts its Payload, so
        /// nothing here works before navigation has set it.
        /// </summary>
        private TreeViewNodeContext context = null;

        /// <summary>
        /// Set in OnNavigatedTo together with the two buttons, so a non-null value here also means
        /// btnSave and btnCancel are set, which SetPageDirty relies on.
        /// </summary>
        private PageStateControl pageState = null;

        /// <summary>
        /// Both buttons belong to the parent tree view rather than this page, so the Click handlers
        /// attached here must be detached again in OnNavigatedFrom.
        /// </summary>
        private Button btnSave = null;
        private Button btnCancel = null;

        private Window loadingWindow = null;

        private bool credListFailed = false;

        /// <summary>
        /// Maps the display text shown in the combo box to the certificate UUID stored in the
        /// payload. Both service results arrive as UUID-to-name pairs and are stored reversed: an
        /// entry {"1234", "My Cert"} becomes identityBank["My Cert"] = "1234". A SCEP entry whose
        /// display text is already listed is skipped.
        /// </summary>
        private Dictionary<string, string> identityBank = new Dictionary<string,string>();

        /// <summary>
        /// Created once, on the first PopulatePage, and reused after that.
        /// </summary>
        private CredService.MECredentialsServiceClient credService = null;
        private SCEPService.MESCEPServiceClient scepService = null;

        /// <summary>
        /// Captured before any validation runs, so OSIValidation can put the normal border back
        /// once a field that was flagged as empty is filled in.
        /// </summary>
        private Brush tbDefaultBorderBrush;

        public MobileDevMan()
        {
            InitializeComponent();
            // tbName's border stands in for all the text boxes, which the XAML gives the same
            // default style.
            tbDefaultBorderBrush = tbName.BorderBrush;
        }


        private void PopulatePage()
        {
            DevMan.MDMPayload payload = (DevMan.MDMPayload)context.Payload;
            // With no payload the page stays blank, the loading window is never opened and no
            // identity lists are requested.
            if (payload != null)
            {
                //Get reference to the loading window control from xaml
                loadingWindow = (Window)this.FindName("wdwLoading");
                //Check to see if the loading window exists
                if (loadingWindow != null)
                {
                    //Open the loading window
                    loadingWindow.IsOpen = true;
                }
                bool wasDirty = context.StateController.IsDirty;

                //Set the fields of the page to their corresponding values.  We use the property version of the fields to get the value of the 
                //MPE fields, otherwise we get the object back (such as MPEString)
                tbName.Text = payload.PayloadDisplayName;
                tbDesc.Text = payload.PayloadDescription;
                tbMobileDevManServerUrl.Text = payload.ServerURL;
                tbMobileDevManCheckInUrl.Text = payload.CheckInURL;
                tbMobileDevManTopic.Text = payload.Topic;
                // The map may still be empty here; the completion handlers rebind the combo box
                // once the service entries have arrived.
                comboBoxMobileDevManIdentity.ItemsSource = identityBank.Keys;
                cbMobileDevManSignMsgs.IsChecked = payload.SignMessage;
                cbMobileDevManGenSettings.IsChecked = payload.General;
                cbMobileDevManNetSettings.IsChecked = payload.Network;
                cbMobileDevManSecSettings.IsChecked = payload.Security;
                cbMobileDevManRestrictionSettings.IsChecked = payload.Restriction;
                cbMobileDevManQConfigProfiles.IsChecked = payload.QueryConfigurationProfiles;
                cbMobileDevManQProvProfiles.IsChecked = payload.QueryProvisioningProfiles;
                cbMobileDevManApps.IsChecked = payload.Applications;
                cbMobileDevManAddConfigProf.IsChecked = payload.AddRemoveConfigurationProfiles;
                cbMobileDevManAddProvProfiles.IsChecked = payload.AddRemoveProvisioningProfiles;
                cbMobileDevManChangeDevPswd.IsChecked = payload.ChangePassword;
                cbMobileDevManRemoteWipe.IsChecked = payload.RemoteWipe;
                cbMobileDevManUseDevAPNS.IsChecked = payload.UseDevelopmentAPNS;

                if (credService == null)
                {
                    // The client is built from the address the application was loaded from, and
                    // its endpoint is then adjusted for the iOS platform.
                    credService = ServiceClientNegotiator.GetCredentialServiceClient(Application.Current.Host.Source);
                    credService.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(credService.Endpoint.Address, MasterEditorTreeViewNode.DevicePlatformType.iOs);
                }

                if (scepService == null)
                {
                    scepService = ServiceClientNegotiator.GetSCEPServiceClient(Application.Current.Host.Source);
                    scepService.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(scepService.Endpoint.Address, MasterEditorTreeViewNode.DevicePlatformType.iOs);
                }

                // The handler is attached before the async call starts so the completion cannot be
                // missed. That handler then starts the SCEP request, so the two lists load one
                // after the other and never at the same time.
                credService.GetIdentityCertListCompleted += new EventHandler<CredService.GetIdentityCertListCompletedEventArgs>(credService_GetIdentityCertListCompleted);
                credService.GetIdentityCertListAsync();

                // Setting the controls above fired change handlers that marked the page dirty, so
                // the state the node's controller held before they were set is applied again. A payload that was
                // unchanged when the page opened therefore shows disabled Save and Cancel buttons.
                SetPageDirty(wasDirty);
            }
        }


        //This method sets the values of the controls back to the MPE object within the payload object.  The programmer
        //uses the property version of the MDM object because we need the value of the MDM object, whereas, everywhere else
        //we need the actual reference to the MPEString object
        public void DoDataExchange()
        {
            // Called from SaveChanges after validation has passed, so the name, server URL and
            // topic are known to be non-empty here.
            DevMan.MDMPayload payload = (DevMan.MDMPayload)context.Payload;

            payload.PayloadDisplayName = tbName.Text;
            payload.PayloadDescription = tbDesc.Text;
            // The comparison runs before the assignment on the next line, so it sees the old
            // value. Utilized becomes true once the field differs from the stored value and is
            // never cleared here. For example, stored "a" with text "a" and Utilized false stays
            // false; text "b" sets it true, and it stays true even if the text later goes back to
            // "a".
            payload.ServerURL.Utilized = payload.ServerURL != tbMobileDevManServerUrl.Text || payload.ServerURL.Utilized;
            payload.ServerURL = tbMobileDevManServerUrl.Text;
            payload.CheckInURL.Utilized = payload.CheckInURL != tbMobileDevManCheckInUrl.Text || payload.CheckInURL.Utilized;
            payload.CheckInURL = tbMobileDevManCheckInUrl.Text;
            payload.Topic.Utilized = payload.Topic != tbMobileDevManTopic.Text || payload.Topic.Utilized;
            payload.Topic = tbMobileDevManTopic.Text;
            // The combo box is bound to identityBank.Keys, so SelectedValue is a display text and
            // is looked up to get the UUID that is stored.
            if (comboBoxMobileDevManIdentity.SelectedValue != null)
            {
                payload.IdentityCertificateUUID = identityBank[comboBoxMobileDevManIdentity.SelectedValue.ToString()];
            }
            else
            {
                // With nothing selected the identity reference is cleared. This is how a UUID that
                // neither service returned is dropped on the next save.
                payload.IdentityCertificateUUID = string.Empty;
            }
            // The check boxes give bool? values; the same compare-then-assign pattern records
            // whether each flag was ever changed.
            payload.SignMessage.Utilized = payload.SignMessage != cbMobileDevManSignMsgs.IsChecked || payload.SignMessage.Utilized;
            payload.SignMessage = cbMobileDevManSignMsgs.IsChecked;
            payload.General.Utilized = payload.General != cbMobileDevManGenSettings.IsChecked || payload.General.Utilized;
            payload.General = cbMobileDevManGenSettings.IsChecked;
            payload.Network.Utilized = payload.Network != cbMobileDevManNetSettings.IsChecked || payload.Network.Utilized;
            payload.Network = cbMobileDevManNetSettings.IsChecked;
            payload.Security.Utilized = payload.Security != cbMobileDevManSecSettings.IsChecked || payload.Security.Utilized;
            payload.Security = cbMobileDevManSecSettings.IsChecked;
            payload.Restriction.Utilized = payload.Restriction != cbMobileDevManRestrictionSettings.IsChecked || payload.Restriction.Utilized;
            payload.Restriction = cbMobileDevManRestrictionSettings.IsChecked;
            payload.QueryConfigurationProfiles.Utilized = payload.QueryConfigurationProfiles != cbMobileDevManQConfigProfiles.IsChecked || payload.QueryConfigurationProfiles.Utilized;
            payload.QueryConfigurationProfiles = cbMobileDevManQConfigProfiles.IsChecked;
            payload.QueryProvisioningProfiles.Utilized = payload.QueryProvisioningProfiles != cbMobileDevManQProvProfiles.IsChecked || payload.QueryProvisioningProfiles.Utilized;
            payload.QueryProvisioningProfiles = cbMobileDevManQProvProfiles.IsChecked;
            payload.Applications.Utilized = payload.Applications != cbMobileDevManApps.IsChecked || payload.Applications.Utilized;
            payload.Applications = cbMobileDevManApps.IsChecked;
            payload.AddRemoveConfigurationProfiles.Utilized = payload.AddRemoveConfigurationProfiles != cbMobileDevManAddConfigProf.IsChecked || payload.AddRemoveConfigurationProfiles.Utilized;
            payload.AddRemoveConfigurationProfiles = cbMobileDevManAddConfigProf.IsChecked;
            payload.AddRemoveProvisioningProfiles.Utilized = payload.AddRemoveProvisioningProfiles != cbMobileDevManAddProvProfiles.IsChecked || payload.AddRemoveProvisioningProfiles.Utilized;
            payload.AddRemoveProvisioningProfiles = cbMobileDevManAddProvProfiles.IsChecked;
            payload.ChangePassword.Utilized = payload.ChangePassword != cbMobileDevManChangeDevPswd.IsChecked || payload.ChangePassword.Utilized;
            payload.ChangePassword = cbMobileDevManChangeDevPswd.IsChecked;
            payload.RemoteWipe.Utilized = payload.RemoteWipe != cbMobileDevManRemoteWipe.IsChecked || payload.RemoteWipe.Utilized;
            payload.RemoteWipe = cbMobileDevManRemoteWipe.IsChecked;
            payload.UseDevelopmentAPNS.Utilized = payload.UseDevelopmentAPNS != cbMobileDevManUseDevAPNS.IsChecked || payload.UseDevelopmentAPNS.Utilized;
            payload.UseDevelopmentAPNS = cbMobileDevManUseDevAPNS.IsChecked;

            if (DidNameChange())
            {
                UpdateName();
            }
        }

        /// <summary>
        /// First link of the loading chain. It runs on the UI thread, so it can touch the controls
        /// and identityBank directly.
        /// </summary>
        private void credService_GetIdentityCertListCompleted(object sender, CredService.GetIdentityCertListCompletedEventArgs e)
        {
            credListFailed = e.Error != null || e.Result == null;
            if( e.Error == null && e.Result != null )
            {
                // Credential entries go in first and SCEP entries are added after them, so the
                // combo box lists credentials before SCEP servers.
                foreach( KeyValuePair<string, string> unit in e.Result )
                {
                    identityBank.Add(unit.Value, unit.Key);
                }

                // Dictionary keys raise no change notifications, so the source is cleared and set
                // again to make the combo box read the new keys.
                comboBoxMobileDevManIdentity.ItemsSource = null;
                comboBoxMobileDevManIdentity.ItemsSource = identityBank.Keys;

                DevMan.MDMPayload thePayload = (DevMan.MDMPayload)context.Payload;

                // The stored UUID is matched against the map's values. An empty UUID means no
                // identity was chosen and is skipped.
                if (!thePayload.IdentityCertificateUUID.Equals(string.Empty) && identityBank.ContainsValue((string)thePayload.IdentityCertificateUUID))
                {
                    // SingleOrDefault throws if two display texts map to the same UUID.
                    comboBoxMobileDevManIdentity.SelectedValue = identityBank.Keys.SingleOrDefault(str => identityBank[str].Equals((string)thePayload.IdentityCertificateUUID));

                    // Selecting the value raised comboBox_SelectionChanged, which marked the page
                    // dirty; restoring a saved choice is not an edit, so the flag is cleared
                    // again.
                    SetPageDirty(false);
                }
            }

            // The SCEP request starts whether or not the credential request failed, so the SCEP
            // handler still runs and the loading window still closes after an error here.
            scepService.GetPayloadListCompleted += new EventHandler<SCEPService.GetPayloadListCompletedEventArgs>(scepService_GetPayloadListCompleted);
            scepService.GetPayloadListAsync();
            //If there is an error, report it to the user
            if( e.Error != null )
            {
                LogErrrorToUser("Error while getting Identity Certificates: " + e.Error.Message, MainPage.ZENBEVIAErrorType.Error);
            }
        }

        /// <summary>
        /// Last link of the loading chain. It fills in the SCEP entries and then decides whether
        /// the stored identity still exists.
        /// </summary>
        private void scepService_GetPayloadListCompleted(object sender, SCEPService.GetPayloadListCompletedEventArgs e)
        {
            DevMan.MDMPayload thePayload = (DevMan.MDMPayload)context.Payload;

            // Runs only on success; on failure the map keeps just the credential entries and the
            // loading window still closes below.
            if (e.Error == null && e.Result != null)
            {
                foreach (KeyValuePair<string, string> unit in e.Result)
                {
                    if (!identityBank.ContainsKey(unit.Value))
                    {
                        identityBank.Add(unit.Value, unit.Key);
                    }
                }

                comboBoxMobileDevManIdentity.ItemsSource = null;
                comboBoxMobileDevManIdentity.ItemsSource = identityBank.Keys;

                // Repeats the match now that the SCEP entries are present, so a UUID that belongs
                // to an SCEP server is also selected.
                if (!thePayload.IdentityCertificateUUID.Equals(string.Empty) && identityBank.ContainsValue((string)thePayload.IdentityCertificateUUID))
                {
                    comboBoxMobileDevManIdentity.SelectedValue = identityBank.Keys.SingleOrDefault(str => identityBank[str].Equals((string)thePayload.IdentityCertificateUUID));

                    SetPageDirty(false);
                }
            }

             //Check to see if the loading window exists
             if (loadingWindow != null)
             {
                  //Close the loading window
                  loadingWindow.IsOpen = false;
             }

             //If there is an error, report it to the user
             if (e.Error != null)
             {
                  // The return skips the missing-identity check below, because a failed SCEP
                  // request does not show that the UUID is gone.
                  LogErrrorToUser("Error while gathering SCEP server list: " + e.Error.Message, MainPage.ZENBEVIAErrorType.Error);
                  // Past this point both lists have loaded, or the credential list failed while
                  // the SCEP list succeeded.
                  return;
             }

             // Nothing is selected even though the payload names a UUID, so neither list contains
             // it. Marking the page dirty enables Save, and saving stores an empty UUID.
             if( !credListFailed && comboBoxMobileDevManIdentity.SelectedValue == null && !string.IsNullOrEmpty((string)thePayload.IdentityCertificateUUID) )
             {
                 StringBuilder warningBuilder= new StringBuilder("The Credential or SCEP server with UUID of ");
                 warningBuilder.Append( (string)thePayload.IdentityCertificateUUID );
                 warningBuilder.Append(" no longer exists.  This credential reference will be removed when a save is performed.");
                 LogErrrorToUser(warningBuilder.ToString(), MainPage.ZENBEVIAErrorType.Warning);
                 SetPageDirty(true);
             }
        }

        /// <summary>
        /// Sends the message to the main page's status panel. If there is no root visual the
        /// message is dropped without notice.
        /// </summary>
        private void LogErrrorToUser(string sErr, MainPage.ZENBEVIAErrorType eType)
        {
            MainPage mainPage = (MainPage)Application.Current.RootVisual;

            //Check to see if the MainPage is exists
            if (mainPage != null)
            {
                mainPage.AddErrorToStatusPanel( sErr, eType );
            }
        }

        /// <summary>
        /// Handles grabbing the context, whcih contains a reference to the context menu (thereby allowing us to find our buttons), 
        /// and defining our PageState object which we use to keep track of "Dirty" states.
        /// </summary>
        /// <param name="e">Arguments that assist with navigating to the page</param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            //If the session manager object contains a context
            if (SessionManager.SessionObj.ContainsKey("context"))
            {
                // The context is read from the session on every navigation and is not removed
                // here, so the same entry stays available to later pages.
                context = (TreeViewNodeContext)SessionManager.SessionObj["context"];

                if (context != null)
                {
                    // The buttons are looked up by name in the tree view that owns the node, which
                    // shares them with the other payload pages.
                    btnSave = (Button)context.AssociatedNode.ParentTreeView.FindName("btnSave");
                    btnSave.Click += new RoutedEventHandler(btnSave_Click);

                    btnCancel = (Button)context.AssociatedNode.ParentTreeView.FindName("btnCancel");
                    btnCancel.Click += new RoutedEventHandler(btnCancel_Click);

                    // Must be assigned before PopulatePage, because SetPageDirty does nothing
                    // while pageState is null.
                    pageState = context.StateController;

                    PopulatePage();
                }
            }
        }

        /// <summary>
        /// Sends the node to the server through the tree node, then renames it. UpdateName runs
        /// here every time, whether or not the name changed.
        /// </summary>
        public void UpdateToServer()
        {
            ((MasterEditorTreeViewNode)context.AssociatedNode).UpdateNode();

            UpdateName();
        }

        /// <summary>
        /// Handles sending the objects in the payload to the server to save to disk.  If an error occurs, error handling notifies
        /// the user to look in the error display window.
        /// </summary>
        /// <param name="sender">Save button</param>
        /// <param name="e">Mouse button click</param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Clears the errors from the previous attempt so that only the problems from this
            // validation are shown.
            context.RemoveAllErrors();

            if (ValidatePage())
            {
                // HasBeenSaved makes a later Cancel refresh this node instead of deleting it from
                // the tree.
                context.HasBeenSaved = true;
                SetPageDirty(false);
                SaveChanges();
            }
        }

        /// <summary>
        /// Handles "validating" the user input.  "Validation" is a loose term: sometimes it just means to output an error
        /// if the field is left empty.  Sometimes it also means outputting an error if a required precondition isn't met.
        /// All the work is done in the OSIValidation class which is housed in the Validation folder.
        /// </summary>
        /// <returns>True - Validation passed.  False - Validation failed.</returns>
        private bool ValidatePage()
        {
            // Each check runs even after one fails, so every empty required field is flagged and
            // listed at the same time. For example, a blank name and a blank topic give two errors
            // in one pass.
            bool valid = true;

            if (!OSIValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush))
            {
                valid = false;
            }
            if (!OSIValidation.ValidateTextBoxNotEmpty(tbMobileDevManServerUrl, "Server URL cannot be left blank", context, tbDefaultBorderBrush))
            {
                valid = false;
            }
            if (!OSIValidation.ValidateTextBoxNotEmpty(tbMobileDevManTopic, "Topic cannot be left blank", context, tbDefaultBorderBrush))
            {
                valid = false;
            }

            return valid;
        }
        /// <summary>
        /// Handles setting the page's "Dirty" state and enabling or disabling the save and cancel buttons to match it.
        /// </summary>
        /// <param name="isDirty">True if the page has unsaved changes</param>
        private void SetPageDirty(Boolean isDirty)
        {
            // Before OnNavigatedTo has run, pageState and the buttons are all null, and the call
            // does nothing.
            if (pageState != null)
            {
                pageState.SetDirty(isDirty);
                // Save and Cancel are enabled only while there are unsaved changes.
                btnSave.IsEnabled = isDirty;
                btnCancel.IsEnabled = isDirty;
            }
        }

        /// <summary>
        /// Handles canceling changes in a previously saved payload, or deleting a new payload from existance.
        /// </summary>
        /// <param name="sender">Cancel button</param>
        /// <param name="e">Mouse button click</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            context.RemoveAllErrors();

            // A node that was never saved has nothing to go back to, so it is removed from the
            // tree rather than refreshed.
            if (context.HasBeenSaved)
            {
                ((MasterEditorTreeViewNode)context.AssociatedNode).RefreshNode();
            }
            else
            {
                // The page's node is taken to be the tree's selected node; its parent is stored
                // first because it cannot be reached once the node is removed.
                TreeView currentTreeView = context.AssociatedNode.ParentTreeView;
                TreeViewNode parentNode = currentTreeView.SelectedNode.ParentNode;
                if (parentNode != null)
                    parentNode.Items.Remove(currentTreeView.SelectedNode);
                else
                    currentTreeView.Items.Remove(currentTreeView.SelectedNode);
                SetPageDirty(false);
                // Selecting the parent moves the editor away from the node that was just removed.
                currentTreeView.SelectedNode = parentNode;
            }

            SetPageDirty(false);
        }

        /// <summary>
        /// Handles updating the payload with the current data and make the UI and payload "in sync" with each other, then saves the 
        /// list payload to server
        /// </summary>
        private void SaveChanges()
        {
            // Copies the controls into the payload before UpdateToServer, so the server receives
            // the edited values and not the ones loaded at navigation.
            DoDataExchange();
            // The buttons were already disabled by btnSave_Click, so only the controller's flag is
            // updated here.
            pageState.SetDirty(false);
            UpdateToServer();
        }

        private bool DidNameChange()
        {
            // Only the display name is read, so the BasicPayload cast is enough here.
            DevMan.BasicPayload payload = (DevMan.BasicPayload)context.Payload;

            // Compares the payload's stored name with the text box. Equals is called on the stored
            // name, so a null name would throw.
            bool nameChg = !payload.PayloadDisplayName.Equals(tbName.Text);
            return nameChg;
        }

        /// <summary>
        /// Handles updating the TreeView's node's text field with the new name of the payload
        /// </summary>
        private void UpdateName()
        {
            // The tree node is found by the payload's UUID, which is the name the node is
            // registered under in the tree view.
            DevMan.BasicPayload payload = (DevMan.BasicPayload)context.Payload;
            //get the node out of the tree so we can update the title.
            TreeViewNode node = (TreeViewNode)context.AssociatedNode.ParentTreeView.FindName(payload.PayloadUUID);
            node.Text = payload.PayloadDisplayName;
        }

        /// <summary>
        /// Handles cleaning up after leaving this page: removal of event handlers on buttons, SessionObjects, etc.
        /// </summary>
        /// <param name="e">Navigation class</param>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Removing a new delegate works because delegates are equal when they have the same
            // target and method. Without this step, every visit would add another handler to the
            // shared buttons, and one click would also reach pages that are no longer shown.
            if (btnSave != null) btnSave.Click -= new RoutedEventHandler(btnSave_Click);

            if (btnCancel != null) btnCancel.Click -= new RoutedEventHandler(btnCancel_Click);
        }

        /// <summary>
        /// Handles setting the "Dirty" flag to true when the field loses focus (such as when the mouse clicks elsewhere)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbName_LostFocus(object sender, RoutedEventArgs e)
        {
            // The name is written into the payload as soon as the field loses focus, and only when
            // it is non-empty and differs from the stored name.
            DevMan.BasicPayload payload = (DevMan.BasicPayload)context.Payload;

            if (OSIValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush))
            {
                if (DidNameChange())
                {
                    SetPageDirty(true);
                    payload.PayloadDisplayName = tbName.Text;
                }
            }
        }

        /// <summary>
        /// Handles setting the "Dirty" flag to true when the field had text changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Shared by all text boxes. Any text change marks the page dirty, including text set
            // by code, which PopulatePage undoes afterwards.
            SetPageDirty(true);
        }

        /// <summary>
        /// Handles setting the "Dirty" flag to true when the field is clicked on
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Click fires only for user clicks and not when IsChecked is set from code, so loading
            // the payload does not mark the page dirty through this handler.
            SetPageDirty(true);
        }

        /// <summary>
        /// Handles setting the "Dirty" flag to true when a new ComboBox selection is made.
        /// </summary>
        /// <param name="sender">ComboBox that had a selection change</param>
        /// <param name="e">ComboBox selection arguments</param>
        private void comboBox_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            // Also fires when code selects the stored identity, which is why the completion
            // handlers clear the dirty flag again after selecting.
            SetPageDirty(true);
        }

        private void tbMobileDevManServerUrl_LostFocus(object sender, RoutedEventArgs e)
        {
            // Only flags or clears the empty-field error; the dirty state is left to the
            // TextChanged handler.
            OSIValidation.ValidateTextBoxNotEmpty(tbMobileDevManServerUrl, "Server URL cannot be left blank", context, tbDefaultBorderBrush);
        }

        private void tbMobileDevManTopic_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same as the server URL check: the error is shown on leaving the field, but only
            // ValidatePage can block a save.
            OSIValidation.ValidateTextBoxNotEmpty(tbMobileDevManTopic, "Topic cannot be left blank", context, tbDefaultBorderBrush);
        }
    }
}
