/*
 * Edits the Wi-Fi payload of a tree node. OnNavigatedTo takes the context from the session, hooks
 * the tree view's shared Save and Cancel buttons and calls PopulatePage. PopulatePage fills the
 * controls from the payload and starts a chain of three service calls: identity certificates, then
 * SCEP payloads, both feeding identityBank, and finally root certificates, which fill certBank and
 * close the loading window. Every edit handler marks the page dirty through SetPageDirty, which
 * also enables Save and Cancel. Save validates, copies the controls back with DoDataExchange and
 * pushes the node to the server; Cancel refreshes or drops the node.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using ComponentArt.Silverlight.UI.Layout;
using ComponentArt.Silverlight.UI.Navigation;
using MasterEditor;
using MasterEditor.CredentialsService;
using MasterEditor.SCEPService;
using MasterEditor.TreeViewObjects;
using MasterEditor.Validation;
using MasterEditor.WifiService;
using Window = ComponentArt.Silverlight.UI.Layout.Window;
using TreeView = ComponentArt.Silverlight.UI.Navigation.TreeView;
using CredentialsService = MasterEditor.CredentialsService;
using SCEPService = MasterEditor.SCEPService;
using BasicPayload = MasterEditor.WifiService.BasicPayload;
using GetPayloadListCompletedEventArgs = MasterEditor.SCEPService.GetPayloadListCompletedEventArgs;

#endregion

namespace MasterPolicyEditor
{
    public partial class Wi_Fi
    {
        /// <summary>
        /// One row of the trusted certificates grid; Included is bound two-way to the grid's check
        /// box column, and DoDataExchange collects the CertUUID of every row left checked.
        /// </summary>
        public class TrustedCertTableEntry
        {
            public bool Included { get; set; }
            public string CertUUID { get; set; }
            public string CertName { get; set; }

            /// <summary>
            /// Empty entry with no name, no UUID and not included.
            /// </summary>
            public TrustedCertTableEntry()
            {
                CertName = string.Empty;
                Included = false;
                CertUUID = string.Empty;
            }

            /// <summary>
            /// Note the argument order: display name first, then the certificate UUID, then whether
            /// the payload already trusts it.
            /// </summary>
            public TrustedCertTableEntry(string name, string certId, bool incl)
            {
                CertName = name;
                Included = incl;
                CertUUID = certId;
            }
        }

        #region Private Members
        /// <summary>
        /// Taken from the session in OnNavigatedTo; it is null until then, so the page must be
        /// navigated to before any handler that reads it runs.
        /// </summary>
        TreeViewNodeContext context;
        /// <summary>
        /// Dirty-state controller of the node; SetPageDirty does nothing while it is null.
        /// </summary>
        PageStateControl pageState;
        /// <summary>
        /// The Save and Cancel buttons belong to the parent tree view and are shared between pages,
        /// so this page only subscribes while it is shown.
        /// </summary>
        Button btnSave;
        Button btnCancel;
        Window loadingWindow;
        /// <summary>
        /// Created on first use in PopulatePage and reused if the page is populated again.
        /// </summary>
        CredentialsService.MECredentialsServiceClient credService;
        SCEPService.MESCEPServiceClient scepService;
        Brush tbDefaultBorderBrush;
        /// <summary>
        /// Rows for the trusted certificates grid, filled from the root certificate list.
        /// </summary>
        List<TrustedCertTableEntry> certBank = new List<TrustedCertTableEntry>();
        /// <summary>
        /// Maps display name to UUID for the identity combo box, whose items are the keys; both the
        /// identity certificate list and the SCEP payload list add to it, so a name may appear only
        /// once across both lists; a SCEP payload whose name is already listed is skipped.
        /// </summary>
        Dictionary<string, string> identityBank = new Dictionary<string, string>();
        bool credListFailed = false;

        #endregion

        #region Constructor and Page Event Handlers

        public Wi_Fi()
        {
            InitializeComponent();
            // Keeps the text box's normal border so validation can put it back after marking a
            // field in error.
            tbDefaultBorderBrush = tbName.BorderBrush;
        }

        /// <summary>
        /// Loads the payload into the controls and starts the asynchronous certificate loading.
        /// </summary>
        private void PopulatePage()
        {
            // Filling the controls fires their change handlers, which mark the page dirty; the
            // state from before is restored at the end so that merely opening the page does not
            // enable Save.
            bool savedState = pageState.IsDirty;

            WifiPayload payload = (WifiPayload)context.Payload;
            if (payload != null)
            {
                loadingWindow = (Window)FindName("wdwLoading");
                if (loadingWindow != null)
                {
                    // Stays open until the root certificate list, the last call in the chain, has
                    // completed.
                    loadingWindow.IsOpen = true;
                }

                if (credService == null)
                {
                    credService = ServiceClientNegotiator.GetCredentialServiceClient(Application.Current.Host.Source);
                    credService.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(credService.Endpoint.Address, MasterEditorTreeViewNode.DevicePlatformType.iOs);
                }
                if (scepService == null)
                {
                    scepService = ServiceClientNegotiator.GetSCEPServiceClient(Application.Current.Host.Source);
                    scepService.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(scepService.Endpoint.Address, MasterEditorTreeViewNode.DevicePlatformType.iOs);
                }

                tbName.Text = payload.PayloadDisplayName;
                tbDesc.Text = payload.PayloadDescription;
                // A null or empty SSID is shown as an empty box.
                tbWifiServiceId.Text = (string.IsNullOrEmpty(payload.SSID)) ? "" : (string)payload.SSID;
                cbWifiHiddenNetwork.IsChecked = payload.HiddenNetwork;
                // The combo box lists every value of the encryption enum; its SelectedItem is
                // bound two-way to EnumVal through the converter, so setting DataContext both
                // selects the current value and raises the selection handler that shows or hides
                // the password and enterprise sections.
                comboBoxWifiSecurityType.ItemsSource = Converters.EnumValueCache.GetValues(payload.EncryptionType.EnumVal.GetType());
                comboBoxWifiSecurityType.DataContext = payload.EncryptionType;
                tbWifiPwd.Password = (string.IsNullOrEmpty(payload.Password)) ? "" : (string)payload.Password;

                //EAP Client Configuration
                cbEapTLS.IsChecked = payload.EAPClientConfig.TLS;
                cbEAPTypeTTLS.IsChecked = payload.EAPClientConfig.TTLS;
                // The inner authentication choice only applies to TTLS, so it is shown only when
                // TTLS is set.
                spInnerId.Visibility = payload.EAPClientConfig.TTLS ? Visibility.Visible : Visibility.Collapsed;
                cbEapLEAP.IsChecked = payload.EAPClientConfig.LEAP;
                cbEAPTypePEAP.IsChecked = payload.EAPClientConfig.PEAP;
                cbEapEAPFast.IsChecked = payload.EAPClientConfig.EAPFAST;
                cbEAPTypeEASSim.IsChecked = payload.EAPClientConfig.EAPSIM;

                //EAP-FAST settings
                cbUsePac.IsChecked = payload.EAPClientConfig.UseProtectedAccessCredential;
                cbProvisionPac.IsChecked = payload.EAPClientConfig.ProvisionProtectedAccessCredential;
                cbProvisionPacAnonymously.IsChecked = payload.EAPClientConfig.ProvisionProtectedAccessCredentialAnonymously;

                //TTLS Inner Identity
                comboBoxWifiInnerIdent.SelectedIndex = (int)payload.EAPClientConfig.InnerIdentity.EnumVal;

                //Authentication
                tbWifiAuthUsername.Text = payload.EAPClientConfig.UserName;
                cbWifiPerConnectionPswd.IsChecked = payload.EAPClientConfig.RequestPasswordDuringConnection;
                tbWifiAuthPswd.Password = payload.EAPClientConfig.Password;

                tbWifiAuthOuterIdent.Text = payload.EAPClientConfig.OuterIdentity;

                //Trust
                dgTrustedCerts.ItemsSource = certBank;
                // The grid starts on the payload's own collection; the add and remove handlers
                // later replace it with copied lists.
                dgTrustedServers.ItemsSource = payload.EAPClientConfig.TrustedServerCertificateNames;
                try
                {
                    // Starts the loading chain; the completion handler requests the SCEP payload
                    // list, whose handler in turn requests the root certificates.
                    credService.GetIdentityCertListCompleted += credService_GetIdentityCertListCompleted;
                    credService.GetIdentityCertListAsync();
                }
                catch (Exception)
                {
                }

                cbWifiAllowTrustExc.IsChecked = payload.EAPClientConfig.AllowTrustExceptions;
                SetPageDirty(savedState);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Copies every control back into the payload. For each setting, Utilized is computed
        /// before the value is assigned, because it compares the stored value with the control;
        /// assigning first would always compare equal. Utilized stays true once set.
        /// </summary>
        public void DoDataExchange()
        {
            WifiPayload payload = (WifiPayload)context.Payload;

            payload.PayloadDisplayName = tbName.Text;
            payload.PayloadDescription = tbDesc.Text;

            // Example: stored SSID "Corp", box "Corp2" gives Utilized true; typing "Corp" again
            // later still leaves it true because of the OR with the old flag.
            payload.SSID.Utilized = (payload.SSID != tbWifiServiceId.Text || payload.SSID.Utilized);
            payload.SSID = tbWifiServiceId.Text;
            payload.HiddenNetwork.Utilized = (payload.HiddenNetwork != cbWifiHiddenNetwork.IsChecked || payload.HiddenNetwork.Utilized);
            payload.HiddenNetwork = cbWifiHiddenNetwork.IsChecked;
            payload.Password.Utilized = (payload.Password != tbWifiPwd.Password || payload.Password.Utilized);
            payload.Password = tbWifiPwd.Password;

            //EAP Client Configuration
            payload.EAPClientConfig.TLS.Utilized = (payload.EAPClientConfig.TLS != cbEapTLS.IsChecked || payload.EAPClientConfig.TLS.Utilized);
            payload.EAPClientConfig.TLS = cbEapTLS.IsChecked;
            payload.EAPClientConfig.TTLS.Utilized = (payload.EAPClientConfig.TTLS != cbEAPTypeTTLS.IsChecked ||
                                                payload.EAPClientConfig.TTLS.Utilized);
            payload.EAPClientConfig.TTLS = cbEAPTypeTTLS.IsChecked;
            payload.EAPClientConfig.LEAP.Utilized = (payload.EAPClientConfig.LEAP != cbEapLEAP.IsChecked ||
                                                payload.EAPClientConfig.LEAP.Utilized);
            payload.EAPClientConfig.LEAP = cbEapLEAP.IsChecked;
            payload.EAPClientConfig.PEAP.Utilized = (payload.EAPClientConfig.PEAP != cbEAPTypePEAP.IsChecked ||
                                                payload.EAPClientConfig.PEAP.Utilized);
            payload.EAPClientConfig.PEAP = cbEAPTypePEAP.IsChecked;
            payload.EAPClientConfig.EAPFAST.Utilized = (payload.EAPClientConfig.EAPFAST != cbEapEAPFast.IsChecked ||
                                                payload.EAPClientConfig.EAPFAST.Utilized);
            payload.EAPClientConfig.EAPFAST = cbEapEAPFast.IsChecked;
            payload.EAPClientConfig.EAPSIM.Utilized = (payload.EAPClientConfig.EAPSIM != cbEAPTypeEASSim.IsChecked ||
                                                payload.EAPClientConfig.EAPSIM.Utilized);
            payload.EAPClientConfig.EAPSIM = cbEAPTypeEASSim.IsChecked;

            //EAP-FAST settings
            payload.EAPClientConfig.UseProtectedAccessCredential.Utilized =
                (payload.EAPClientConfig.UseProtectedAccessCredential != cbUsePac.IsChecked ||
                 payload.EAPClientConfig.UseProtectedAccessCredential.Utilized);
            payload.EAPClientConfig.UseProtectedAccessCredential = cbUsePac.IsChecked;
            payload.EAPClientConfig.ProvisionProtectedAccessCredential.Utilized =
                (payload.EAPClientConfig.ProvisionProtectedAccessCredential != cbProvisionPac.IsChecked ||
                 payload.EAPClientConfig.ProvisionProtectedAccessCredential.Utilized);
            payload.EAPClientConfig.ProvisionProtectedAccessCredential = cbProvisionPac.IsChecked;
            payload.EAPClientConfig.ProvisionProtectedAccessCredentialAnonymously.Utilized =
                (payload.EAPClientConfig.ProvisionProtectedAccessCredentialAnonymously != cbProvisionPacAnonymously.IsChecked ||
                 payload.EAPClientConfig.ProvisionProtectedAccessCredentialAnonymously.Utilized);
            payload.EAPClientConfig.ProvisionProtectedAccessCredentialAnonymously = cbProvisionPacAnonymously.IsChecked;

            //TTLS Inner Identity
            payload.EAPClientConfig.InnerIdentity.Utilized = (payload.EAPClientConfig.InnerIdentity != (WifiPayload.EAPClientConfiguration.InnerIdentities)comboBoxWifiInnerIdent.SelectedIndex ||
                                                  payload.EAPClientConfig.InnerIdentity.Utilized);
            payload.EAPClientConfig.InnerIdentity = (WifiPayload.EAPClientConfiguration.InnerIdentities)comboBoxWifiInnerIdent.SelectedIndex;
            
            //Authentication
            payload.EAPClientConfig.UserName.Utilized = (payload.EAPClientConfig.UserName != tbWifiAuthUsername.Text || payload.EAPClientConfig.UserName.Utilized);
            payload.EAPClientConfig.UserName = tbWifiAuthUsername.Text;
            payload.EAPClientConfig.RequestPasswordDuringConnection.Utilized = (payload.EAPClientConfig.RequestPasswordDuringConnection != cbWifiPerConnectionPswd.IsChecked ||
                                                                                payload.EAPClientConfig.RequestPasswordDuringConnection.Utilized);
            payload.EAPClientConfig.RequestPasswordDuringConnection = cbWifiPerConnectionPswd.IsChecked;
            payload.EAPClientConfig.Password.Utilized = (payload.EAPClientConfig.Password != tbWifiAuthPswd.Password || payload.EAPClientConfig.Password.Utilized);
            payload.EAPClientConfig.Password = tbWifiAuthPswd.Password;

            //Identity
            if (comboBoxWifiAuthCert.SelectedValue != null)
            {
                payload.PayloadCertificateUUID.Utilized = (payload.PayloadCertificateUUID != identityBank[comboBoxWifiAuthCert.SelectedValue.ToString()] ||
                                                             payload.PayloadCertificateUUID.Utilized);
                payload.PayloadCertificateUUID = identityBank[comboBoxWifiAuthCert.SelectedValue.ToString()];
            }
            else
            {
                // With nothing selected the identity reference is cleared and marked unused; this
                // is how a reference to a credential that no longer exists is removed on save.
                payload.PayloadCertificateUUID.Utilized = false;
                payload.PayloadCertificateUUID = string.Empty;
            }
            
            payload.EAPClientConfig.OuterIdentity.Utilized = (payload.EAPClientConfig.OuterIdentity != tbWifiAuthOuterIdent.Text ||
                                                              payload.EAPClientConfig.OuterIdentity.Utilized);
            payload.EAPClientConfig.OuterIdentity = tbWifiAuthOuterIdent.Text;

            //Trust
            List<string> emailCertificates = new List<string>();
            foreach (TrustedCertTableEntry entry in dgTrustedCerts.ItemsSource)
            {
                if (entry.Included)
                {
                    emailCertificates.Add(entry.CertUUID);
                }
            }
            payload.EAPClientConfig.TrustedCertificates = new System.Collections.ObjectModel.ObservableCollection<string>(emailCertificates);

            // The grid's current list, possibly a copy made by the add or remove handler, is
            // copied into a new collection for the payload.
            List<MasterPolicyEditorLib.MPEString> serverList = new List<MasterPolicyEditorLib.MPEString>();
            foreach (MasterPolicyEditorLib.MPEString server in dgTrustedServers.ItemsSource)
            {
                serverList.Add(server);
            }
            payload.EAPClientConfig.TrustedServerCertificateNames = new System.Collections.ObjectModel.ObservableCollection<MasterPolicyEditorLib.MPEString>(serverList);

            payload.EAPClientConfig.AllowTrustExceptions.Utilized =
                (payload.EAPClientConfig.AllowTrustExceptions != cbWifiAllowTrustExc.IsChecked || payload.EAPClientConfig.AllowTrustExceptions.Utilized);
            payload.EAPClientConfig.AllowTrustExceptions = cbWifiAllowTrustExc.IsChecked;

            if (DidNameChange())
            {
                UpdateName();
            }
        }

        /// <summary>
        /// Last step of the loading chain: adds one grid row per root certificate, checked when the
        /// payload already trusts its UUID, then closes the loading window whether or not the call
        /// failed.
        /// </summary>
        void credService_GetRootCertListCompleted(object sender, GetRootCertListCompletedEventArgs e)
        {
            if (e.Error == null && e.Result != null)
            {
                WifiPayload thePayLoad = (WifiPayload)context.Payload;
                foreach (KeyValuePair<string, string> certItem in e.Result)
                {
                    // The result's key is the certificate UUID and its value the display name.
                    TrustedCertTableEntry certEntry = new TrustedCertTableEntry(certItem.Value, certItem.Key, thePayLoad.EAPClientConfig.TrustedCertificates.Contains(certItem.Key) ? true : false);
                    certBank.Add(certEntry);
                }
                // certBank is a plain List that raises no change notifications, so the grid is
                // detached and reattached to make it show the new rows.
                dgTrustedCerts.ItemsSource = null;
                dgTrustedCerts.ItemsSource = certBank;
            }

            if (loadingWindow != null)
            {
                loadingWindow.IsOpen = false;
            }

            if (e.Error != null)
            {
                LogErrrorToUser("Error while getting Root Certificates: " + e.Error.Message,
                                    MainPage.ZENBEVIAErrorType.Error);
            }
        }

        /// <summary>
        /// First step of the chain: adds the identity certificates to identityBank, selects the one
        /// the payload refers to, then requests the SCEP payload list even when this call failed.
        /// </summary>
        void credService_GetIdentityCertListCompleted(object sender, GetIdentityCertListCompletedEventArgs e)
        {
            credListFailed = e.Error != null || e.Result == null;
            if (e.Error == null && e.Result != null)
            {
                foreach (KeyValuePair<string, string> item in e.Result)
                {
                    // Stored as name to UUID, the reverse of the result's key and value.
                    identityBank.Add(item.Value, item.Key);
                }
                comboBoxWifiAuthCert.ItemsSource = null;
                comboBoxWifiAuthCert.ItemsSource = identityBank.Keys;

                WifiPayload thePayLoad = (WifiPayload) context.Payload;

                if (!thePayLoad.PayloadCertificateUUID.Equals(string.Empty) &&
                    identityBank.ContainsValue(thePayLoad.PayloadCertificateUUID))
                {
                    // Finds the name whose UUID equals the payload's reference; the check above
                    // ensures one exists.
                    comboBoxWifiAuthCert.SelectedValue = identityBank.Keys.SingleOrDefault(str => identityBank[str].Equals(thePayLoad.PayloadCertificateUUID));
                    // Selecting an item fires comboBox_SelectionChanged, which marks the page
                    // dirty, so the flag is cleared again.
                    SetPageDirty(false);
                }
            }

            try
            {
                // Removing the handler before adding it keeps a single subscription if the page is
                // populated more than once.
                scepService.GetPayloadListCompleted -= scepService_GetPayloadListCompleted;
                scepService.GetPayloadListCompleted += scepService_GetPayloadListCompleted;
                scepService.GetPayloadListAsync();
            }
            catch (Exception)
            {
            }

            if (e.Error != null)
            {
                LogErrrorToUser("Error while getting Identity Certificates: " + e.Error.Message,
                                    MainPage.ZENBEVIAErrorType.Error);
            }
        }


        /// <summary>
        /// Second step of the chain: adds SCEP payloads to the same identity list as the
        /// certificates, then requests the root certificates.
        /// </summary>
        void scepService_GetPayloadListCompleted(object sender, GetPayloadListCompletedEventArgs e)
        {
            WifiPayload thePayLoad = (WifiPayload)context.Payload;

            if (e.Error == null && e.Result != null)
            {
                foreach (KeyValuePair<string, string> item in e.Result)
                {
                    if (!identityBank.ContainsKey(item.Value))
                    {
                        identityBank.Add(item.Value, item.Key);
                    }
                }
                comboBoxWifiAuthCert.ItemsSource = null;
                comboBoxWifiAuthCert.ItemsSource = identityBank.Keys;

                if (!thePayLoad.PayloadCertificateUUID.Equals(string.Empty) &&
                    identityBank.ContainsValue(thePayLoad.PayloadCertificateUUID))
                {
                    // Same selection as in the identity certificate handler, now over both lists
                    // combined.
                    comboBoxWifiAuthCert.SelectedValue = identityBank.Keys.SingleOrDefault(str => identityBank[str].Equals(thePayLoad.PayloadCertificateUUID));
                    SetPageDirty(false);
                }
            }

            try
            {
                // Unsubscribing first keeps a single handler across repeated populates.
                credService.GetRootCertListCompleted -= credService_GetRootCertListCompleted;
                credService.GetRootCertListCompleted += credService_GetRootCertListCompleted;
                credService.GetRootCertListAsync();
            }
            catch (Exception)
            {
            }

            if (e.Error != null)
            {
                LogErrrorToUser("Error while gathering SCEP server list: " + e.Error.Message,
                                    MainPage.ZENBEVIAErrorType.Error);
            }
            else
            {
                // By now both sources of identities have been read, so a stored UUID that selected
                // nothing refers to a credential that no longer exists. The page is marked dirty
                // so the user can save, and DoDataExchange then clears the reference.
                if (!credListFailed && comboBoxWifiAuthCert.SelectedValue == null &&
                    !string.IsNullOrEmpty(thePayLoad.PayloadCertificateUUID))
                {
                    StringBuilder errMsg = new StringBuilder("The Credential or SCEP server with UUID of ");
                    errMsg.Append(thePayLoad.PayloadCertificateUUID);
                    errMsg.Append(" no longer exists.  This credential reference will be removed when a save is performed.");

                    LogErrrorToUser(errMsg.ToString(), MainPage.ZENBEVIAErrorType.Warning);

                    SetPageDirty(true);
                }
            }
        }

        /// <summary>
        /// Posts a message to the main page's status panel; it is dropped when there is no root
        /// visual.
        /// </summary>
        void LogErrrorToUser(string sErr, MainPage.ZENBEVIAErrorType eType)
        {
            MainPage mainPage = (MainPage)Application.Current.RootVisual;
            if (mainPage != null)
            {
                mainPage.AddErrorToStatusPanel(sErr, eType);
            }
        }

        /// <summary>
        /// Entry point of the page: without a context in the session nothing is loaded and no
        /// buttons are hooked.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (SessionManager.SessionObj.ContainsKey("context"))
            {
                context = (TreeViewNodeContext)SessionManager.SessionObj["context"];
                if (context != null)
                {
                    btnSave = (Button) context.AssociatedNode.ParentTreeView.FindName("btnSave");
                    btnSave.Click += btnSave_Click;
                    btnCancel = (Button) context.AssociatedNode.ParentTreeView.FindName("btnCancel");
                    btnCancel.Click += btnCancel_Click;
                    pageState = context.StateController;
                    PopulatePage();
                }
            }
        }

        /// <summary>
        /// Pushes the node to the server and refreshes its label in the tree.
        /// </summary>
        public void UpdateToServer()
        {
            ((MasterEditorTreeViewNode)context.AssociatedNode).UpdateNode();
            UpdateName();
        }

        /// <summary>
        /// Errors are cleared first so only the current validation results show; on success the
        /// node counts as saved, which changes what Cancel does later.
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
        /// Both checks always run, rather than stopping at the first failure, so every empty
        /// required field is marked at once.
        /// </summary>
        private bool ValidatePage()
        {
            bool isValid = true;

            if (!ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush))
            {
                isValid = false;
            }

            if (!ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbWifiServiceId, "Service Set Identifier cannot be left blank", context, tbDefaultBorderBrush))
            {
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Save and Cancel are enabled exactly when there are unsaved changes.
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
        /// For a node that was saved before, Cancel reloads it; for a node never saved, Cancel
        /// removes it from the tree and selects its parent. This assumes the selected tree node is
        /// the one this page edits.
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
                TreeView tv = context.AssociatedNode.ParentTreeView;
                TreeViewNode parentNode = tv.SelectedNode.ParentNode;

                if (parentNode != null)
                {
                    parentNode.Items.Remove(tv.SelectedNode);
                }
                else
                {
                    tv.Items.Remove(tv.SelectedNode);
                }
                SetPageDirty(false);
                tv.SelectedNode = parentNode;
            }
            SetPageDirty(false);
        }
        #endregion

        #region Control and Node Management

        /// <summary>
        /// The dirty flag is cleared after the data exchange, because the exchange itself changes
        /// nothing in the controls.
        /// </summary>
        private void SaveChanges()
        {
            DoDataExchange();
            pageState.SetDirty(false);
            UpdateToServer();
        }

        /// <summary>
        /// Compares the payload's stored name with the text box.
        /// </summary>
        private bool DidNameChange()
        {
            BasicPayload payload = (BasicPayload)context.Payload;
            bool didNameChange = !(payload.PayloadDisplayName.Equals(tbName.Text));
            return didNameChange;
        }

        /// <summary>
        /// Finds the tree node by the payload UUID, which is used as the node's name, and shows the
        /// payload's display name on it.
        /// </summary>
        private void UpdateName()
        {
            BasicPayload payload = (BasicPayload)context.Payload;

            Object foundNode = context.AssociatedNode.ParentTreeView.FindName(payload.PayloadUUID);
            ((TreeViewNode)foundNode).Text = payload.PayloadDisplayName;
        }
        #endregion

        #region Control Event Handlers

        /// <summary>
        /// Detaches from the shared Save and Cancel buttons so the next page's clicks do not reach
        /// this one.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (btnSave != null)
            {
                btnSave.Click -= btnSave_Click;
                btnCancel.Click -= btnCancel_Click;
            }
        }

        /// <summary>
        /// A valid, changed name is written to the payload at once, before any save.
        /// </summary>
        private void tbName_LostFocus(object sender, RoutedEventArgs e)
        {
            BasicPayload payload = (BasicPayload)context.Payload;

            if (ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush) &&
                DidNameChange())
            {
                SetPageDirty(true);
                payload.PayloadDisplayName = tbName.Text;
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
        /// Shows the fields that fit the chosen security type. Example: WEP shows only the network
        /// password; WPA_WPA2_Enterprise hides it and shows the EAP tabs; any other value, such as
        /// None, hides both.
        /// </summary>
        private void comboBoxWifiSecurityType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBoxSecType = sender as ComboBox;

            Converters.EnumValuesConverter eConv = new Converters.EnumValuesConverter();

            WifiPayload.Encryption eSecEnum = WifiPayload.Encryption.None;
            // The selected item is the converter's display text; ConvertBack turns it into an enum
            // value, whose string is then parsed.
            Enum.TryParse(eConv.ConvertBack(comboBoxSecType.SelectedItem.ToString(), typeof(WifiPayload.Encryption), null, null).ToString(), out eSecEnum);

            if (eSecEnum.Equals(WifiPayload.Encryption.Any_Personal) ||
                eSecEnum.Equals(WifiPayload.Encryption.WEP) ||
                eSecEnum.Equals(WifiPayload.Encryption.WPA_WPA2))
            {
                spPswd.Visibility = Visibility.Visible;
                tabCtrlTabControl.Visibility = Visibility.Collapsed;
            }
            else if (eSecEnum.Equals(WifiPayload.Encryption.Any_Enterprise) ||
                eSecEnum.Equals(WifiPayload.Encryption.WEP_Enterprise) ||
                eSecEnum.Equals(WifiPayload.Encryption.WPA_WPA2_Enterprise))
            {
                spPswd.Visibility = Visibility.Collapsed;
                tabCtrlTabControl.Visibility = Visibility.Visible;
            }
            else
            {
                spPswd.Visibility = Visibility.Collapsed;
                tabCtrlTabControl.Visibility = Visibility.Collapsed;
            }
            SetPageDirty(true);
        }

        //The only way to update the dataGrid is to create a completely new list.
        private void btnAddTrustedServer_Click(object sender, RoutedEventArgs e)
        {
            // The new row starts with a placeholder common name that the user edits in the grid;
            // enabling Remove lets the user delete it again.
            List<MasterPolicyEditorLib.MPEString> emailCerts = new List<MasterPolicyEditorLib.MPEString>(dgTrustedServers.ItemsSource.OfType<MasterPolicyEditorLib.MPEString>());
            emailCerts.Add(new MasterPolicyEditorLib.MPEString("Trusted Server Common Name"));
            dgTrustedServers.ItemsSource = null;
            dgTrustedServers.ItemsSource = emailCerts;
            btnRemoveTrustedServer.IsEnabled = true;
            SetPageDirty(true);
        }

        //The only way to update the dataGrid is to create a completely new list.
        private void btnRemoveTrustedServer_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens without a selected row.
            if (dgTrustedServers.SelectedIndex >= 0)
            {
                int indexToRemove = dgTrustedServers.SelectedIndex;
                List<MasterPolicyEditorLib.MPEString> serverList = new List<MasterPolicyEditorLib.MPEString>(dgTrustedServers.ItemsSource.OfType<MasterPolicyEditorLib.MPEString>());
                serverList.RemoveAt(indexToRemove);
                dgTrustedServers.ItemsSource = serverList;
                // The selection is cleared after removal, so Remove is disabled until another row
                // is selected.
                dgTrustedServers.SelectedIndex = -1;
                if (serverList.Count == 0 || dgTrustedServers.SelectedItems.Count == 0)
                {
                    btnRemoveTrustedServer.IsEnabled = false;
                }
                SetPageDirty(true);
            }
        }
        private void dgTrustedCerts_CellEditEnded(object sender, DataGridCellEditEndedEventArgs e)
        {
            SetPageDirty(true);
        }

        private void dgTrustedServers_CellEditEnded(object sender, DataGridCellEditEndedEventArgs e)
        {
            SetPageDirty(true);
        }

        /// <summary>
        /// Only enables Remove; disabling it is left to the remove handler.
        /// </summary>
        private void dgTrustedServers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid dgTrustedServers = sender as DataGrid;
            if (dgTrustedServers.SelectedItems.Count > 0)
            {
                btnRemoveTrustedServer.IsEnabled = true;
            }
        }

        #endregion

        //EAP Client Configuration
        private void cbEAPTypeTTLS_Clicked(object sender, RoutedEventArgs e)
        {
            // Shows the inner authentication choice only while TTLS is checked.
            CheckBox cbEAPTypeTTLS = sender as CheckBox;
            spInnerId.Visibility = cbEAPTypeTTLS.IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;
            SetPageDirty(true);
        }
        /// <summary>
        /// Only validates and marks the field; the dirty flag is set by the TextChanged handler.
        /// </summary>
        private void tbWifiServiceId_LostFocus(object sender, RoutedEventArgs e)
        {
            ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbWifiServiceId, "Service Set Identifier cannot be left blank", context, tbDefaultBorderBrush);
        }
    }
}
