/*
 * Backs the Exchange ActiveSync settings page. On navigation it takes the selected tree node's
 * context from the session, hooks the shared Save and Cancel buttons and copies the EASPayload
 * into the controls. Edits only mark the page dirty. Save validates, copies the controls back
 * through DoDataExchange and sends the node to the server. A certificate file is read into
 * certFile, its passphrase is entered twice in a pop-up window, and both go to the credentials
 * service, whose reply fills certDetails and the certificate name.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows;
using System.Windows.Media;
using System.IO;
using System.Linq;

using ComponentArt.Silverlight.UI.Navigation;
using ComponentArt.Silverlight.UI.Layout;

using MasterEditor;
using MasterEditor.TreeViewObjects;
using MasterEditor.EASService;
using MasterEditor.CredentialsService;
using BasicPayload = MasterEditor.EASService.BasicPayload;
using MasterEditor.Validation;
using OSIValidation = MasterEditor.Validation.ZENBEVIAValidation;

namespace MasterPolicyEditor
{
    public partial class EAS : Page
    {
        /// <summary>
        /// Node context taken from the session in OnNavigatedTo; every handler reads the payload
        /// and the error log through it, so they assume navigation has already set it.
        /// </summary>
        private TreeViewNodeContext context;
        private PageStateControl pageState;
        /// <summary>
        /// Save and Cancel belong to the parent tree view, not this page; their Click handlers are
        /// attached on arrival and detached on leaving.
        /// </summary>
        private Button btnSave;
        private Button btnCancel;

        /// <summary>
        /// Raw bytes of the identity certificate; an empty array means no certificate, which
        /// PopulatePage tests by length.
        /// </summary>
        private byte[] certFile;
        /// <summary>
        /// Last successful result from the credentials service; it is null until a check succeeds
        /// and again after removal, which makes the details window show its fallback line.
        /// </summary>
        private CertificateDetails certDetails;
        private Brush tbDefaultBorderBrush;
        /// <summary>
        /// Certificate passphrase confirmed in the pop-up window and sent with certFile to the
        /// service; cleared when the service reply is an error.
        /// </summary>
        private string sCertPswd = string.Empty;

        public EAS()
        {
            InitializeComponent();
            tbDefaultBorderBrush = tbName.BorderBrush; // this is used to return a 'validated' tb back to its default
        }

        private void PopulatePage()
        {
            // Setting control values fires the change handlers that mark the page dirty, so the
            // prior state is kept here and restored at the end; loading does not by itself leave
            // the page dirty.
            bool save = pageState.IsDirty;

            EASPayload p = (EASPayload)context.Payload;

            if (p != null)
            {
                tbName.Text = p.PayloadDisplayName;
                tbDesc.Text = p.PayloadDescription;
                tbEasHost.Text = p.Host;
                 cbEasSSL.IsChecked = p.SSL;
                
                //EAS User, Domain
                String user = p.UserName;
                String domain = String.Empty;

                if (p.UserName.Value.Contains('\\'))
                {
                     String[] usrDmn = p.UserName.Value.Split('\\');
                     domain = usrDmn[0];
                     user = usrDmn[1];
                }
                    tbEasUser.Text = user;
                    tbEasDomain.Text = domain;
                
                tbEasEmail.Text = p.EmailAddress;
                tbEasPswd.Password = p.Password;

                // number of days past to sync
                var numVals = (System.Collections.IEnumerable)Converters.EnumValueCache.GetValues(p.MailNumberOfPastDaysToSync.EnumVal.GetType());
                // The combo lists every value of the SyncDays enum type, and the payload property
                // itself is the DataContext for the selection binding.
                comboBoxEasNumPastDaysSync.ItemsSource = numVals;
                comboBoxEasNumPastDaysSync.DataContext = p.MailNumberOfPastDaysToSync;
               
                //Credentails
                tbEasCertName.Text = p.CertificateName;
                certFile = p.CertificateRawData;
                sCertPswd = p.CertificatePassword;
                // A stored certificate is sent to the service again on load so certDetails and the
                // name field are refreshed; the buttons are set to the certificate-present state
                // first.
                if (certFile.Length > 0)
                {
                    btnAddCert.IsEnabled = false;
                    tbEasCertName.IsEnabled = true;
                    btnRemoveCert.IsEnabled = true;
                    btnCertDetails.IsEnabled = true;
                    var client = ServiceClientNegotiator.GetCredentialServiceClient(Application.Current.Host.Source);

                    //to make the service address usable
                    client.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(client.Endpoint.Address, MasterEditorTreeViewNode.DevicePlatformType.iOs);
                    // Removing before adding keeps the handler attached at most once to this
                    // client.
                    client.GetDetailsFromByteArrCompleted  -= new EventHandler<GetDetailsFromByteArrCompletedEventArgs>(client_GetDetailsFromByteArrCompleted);
                    client.GetDetailsFromByteArrCompleted += new EventHandler<GetDetailsFromByteArrCompletedEventArgs>(client_GetDetailsFromByteArrCompleted);
                    client.GetDetailsFromByteArrAsync(certFile, sCertPswd);
                }
                cbEasIncludeCertPassphrase.IsChecked = p.IncCredentialPassphrase;
                // The passphrase option is editable on load only if it is checked; entering a
                // passphrase in the pop-up window enables it again.
                cbEasIncludeCertPassphrase.IsEnabled = cbEasIncludeCertPassphrase.IsChecked.Value;
                
                //Set the dirty state back to true if the page was already dirty
                SetPageDirty(save);
            }
        }

        /// <summary>
        /// Copies the controls into the payload. Each field's Utilized flag is computed before the
        /// value is assigned, since it compares against the old value, and is ORed with its
        /// previous state, so once true it stays true: changing the host from empty to some name
        /// sets it, and changing it back later does not clear it.
        /// </summary>
        public void DoDataExchange()
        {
            EASPayload p = (EASPayload)context.Payload;

            p.PayloadDisplayName = tbName.Text;
            p.PayloadDescription = tbDesc.Text;
            p.Host.Utilized = p.Host != tbEasHost.Text || p.Host.Utilized;
            p.Host = tbEasHost.Text;
            p.SSL.Utilized = p.SSL != cbEasSSL.IsChecked || p.SSL.Utilized;
            p.SSL = cbEasSSL.IsChecked;
            p.UserName.Utilized = p.UserName != tbEasDomain.Text.Trim().Replace("\\", "") + "\\" + tbEasUser.Text.Trim().Replace("\\", "") || p.UserName.Utilized;
            
            // Backslashes are stripped from both parts because one is inserted as the separator
            // below; a domain typed as " CORP\ " becomes CORP.
            String domain = tbEasDomain.Text.Trim().Replace("\\", "");
            String user = tbEasUser.Text.Trim().Replace("\\","");
            if (tbEasDomain.Text.Contains('\\') || tbEasUser.Text.Contains('\\'))
            {
                context.LogErrorToUser("Domain and User entries cannot contain backslashes (\\).  These have been removed.", MainPage.ZENBEVIAErrorType.Warning);
                
                // The TextChanged handlers are detached while the cleaned text is written back, so
                // this correction does not mark the page dirty.
                tbEasDomain.TextChanged -= tbTextBox_TextChanged;
                tbEasUser.TextChanged -= tbTextBox_TextChanged;
                
                tbEasDomain.Text = domain;
                tbEasUser.Text = user;

                tbEasDomain.TextChanged += tbTextBox_TextChanged;
                tbEasUser.TextChanged += tbTextBox_TextChanged;
            }
            // With an empty domain the stored value still starts with the separator, as in
            // \jsmith, which PopulatePage splits back into an empty domain and jsmith.
            p.UserName = domain + "\\" + user;
            p.EmailAddress.Utilized = p.EmailAddress != tbEasEmail.Text || p.EmailAddress.Utilized;
            p.EmailAddress = tbEasEmail.Text;
            p.Password.Utilized = p.Password != tbEasPswd.Password || p.Password.Utilized;
            p.Password = tbEasPswd.Password;
            // The selected index is cast straight to SyncDays, so this relies on the enum's values
            // running 0, 1, 2 and so on in the combo's item order.
            p.MailNumberOfPastDaysToSync.Utilized = p.MailNumberOfPastDaysToSync != (EASPayload.SyncDays)comboBoxEasNumPastDaysSync.SelectedIndex || p.MailNumberOfPastDaysToSync.Utilized;
            p.MailNumberOfPastDaysToSync = (EASPayload.SyncDays)comboBoxEasNumPastDaysSync.SelectedIndex;

            p.IncCredentialPassphrase.Utilized = p.IncCredentialPassphrase != cbEasIncludeCertPassphrase.IsChecked || p.IncCredentialPassphrase.Utilized;
            p.IncCredentialPassphrase = cbEasIncludeCertPassphrase.IsChecked;
            p.CertificateName.Utilized = p.CertificateName != tbEasCertName.Text || p.CertificateName.Utilized;
            p.CertificateName = tbEasCertName.Text;
            p.CertificateRawData = certFile;
            p.CertificatePassword.Utilized = p.CertificatePassword != sCertPswd || p.CertificatePassword.Utilized;
            p.CertificatePassword = this.sCertPswd;

            if (DidNameChange())
            {
                UpdateName();
            }
        }
        
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (SessionManager.SessionObj.ContainsKey("context"))
            {
                context = (TreeViewNodeContext)SessionManager.SessionObj["context"];
                if (context != null)
                {
                    // The buttons are found by name in the parent tree view and shared between
                    // pages, so each page attaches its own handlers here.
                    btnSave = (Button)(context.AssociatedNode.ParentTreeView.FindName("btnSave"));
                    btnSave.Click += new RoutedEventHandler(btnSave_Click);
                    btnCancel = (Button)(context.AssociatedNode.ParentTreeView.FindName("btnCancel"));
                    btnCancel.Click += new RoutedEventHandler(btnCancel_Click);
                    pageState = context.StateController;
                    // pageState must be set before PopulatePage, because SetPageDirty does nothing
                    // while it is null.
                    PopulatePage();
                }
            }
        }

        /// <summary>
        /// Sends the node to the server through the tree node, then renames the tree entry to the
        /// payload's display name.
        /// </summary>
        public void UpdateToServer()
        {
            ((MasterEditorTreeViewNode)context.AssociatedNode).UpdateNode();
            UpdateName();
        }

        /// <summary>
        /// Errors from earlier attempts are cleared first so only this save's messages show; a
        /// failed validation leaves the page dirty and the payload untouched.
        /// </summary>
        void btnSave_Click(object sender, RoutedEventArgs e)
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
        /// Both checks always run so each empty box gets its own message and border; valid ends
        /// false if either fails.
        /// </summary>
        private bool ValidatePage()
        {
            bool valid = true;
            
            valid = OSIValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush); 
            if (!OSIValidation.ValidateTextBoxNotEmpty(tbEasHost, "Exchange ActiveSync Host cannot be left blank", context, tbDefaultBorderBrush))
            {
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Keeps the page state and the shared buttons in step: Save and Cancel are enabled only
        /// while there are unsaved edits.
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

        /// <summary>
        /// A node saved before is reloaded from its stored data; a node never saved is taken out of
        /// the tree and selection moves to its parent.
        /// </summary>
        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            context.RemoveAllErrors();
            if (context.HasBeenSaved)
            {
                ((MasterEditorTreeViewNode)context.AssociatedNode).RefreshNode();
            }
            else
            {
                ComponentArt.Silverlight.UI.Navigation.TreeView tv = context.AssociatedNode.ParentTreeView;
                TreeViewNode parent = tv.SelectedNode.ParentNode;
                if (parent != null)
                    parent.Items.Remove(tv.SelectedNode);
                else
                    tv.Items.Remove(tv.SelectedNode);
                SetPageDirty(false);
                tv.SelectedNode = parent;
            }
            SetPageDirty(false);
        }
        
        /// <summary>
        /// The payload is filled first, then the state is marked clean, then the node is sent, so
        /// the server receives the edited values.
        /// </summary>
        private void SaveChanges()
        {
            DoDataExchange();
            pageState.SetDirty(false);
            UpdateToServer();
        }

        /// <summary>
        /// True when the name box differs from the payload's display name, by an ordinal,
        /// case-sensitive comparison.
        /// </summary>
        bool DidNameChange()
        {
            BasicPayload bp = (BasicPayload)context.Payload;
            bool ret = !bp.PayloadDisplayName.Equals(tbName.Text);
            return ret;
        }

        void UpdateName()
        {
            BasicPayload bp = (BasicPayload)context.Payload;
            // The tree node is looked up by the payload's UUID, so the node's name in the tree
            // must equal that UUID.
            TreeViewNode tvn = (TreeViewNode)context.AssociatedNode.ParentTreeView.FindName(bp.PayloadUUID);
            tvn.Text = bp.PayloadDisplayName;
        }

        /// <summary>
        /// Detaching here keeps the shared buttons from calling this page after another node's page
        /// is shown.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (btnSave != null) btnSave.Click -= new RoutedEventHandler(btnSave_Click);
            if (btnCancel != null) btnCancel.Click -= new RoutedEventHandler(btnCancel_Click);
        }

        /// <summary>
        /// The name is written into the payload as soon as the box loses focus, before any Save,
        /// but only when it is non-empty and differs.
        /// </summary>
        private void tbName_LostFocus(object sender, RoutedEventArgs e)
        {
            BasicPayload bp = (BasicPayload)context.Payload;
            if (OSIValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush) && DidNameChange())
            {
                SetPageDirty(true);
                bp.PayloadDisplayName = tbName.Text;
            }
        }

        void tbTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
           SetPageDirty(true);
        }

        void cbCheckBox_Click(object sender, RoutedEventArgs e)
        {
            SetPageDirty(true);
        }

        void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetPageDirty(true);
        }

        void btnAddCert_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fod = new OpenFileDialog();
            fod.Filter = "Identity Certificates (*.pfx,*.p12)|*.pfx;*.p12";
            fod.Multiselect = false;

            bool? filePicked = fod.ShowDialog();
            if (filePicked != null && filePicked.Value)
            {
                // The extension test ignores case.
                if (fod.File.Extension.Equals(".pfx", StringComparison.OrdinalIgnoreCase) || fod.File.Extension.Equals(".p12", StringComparison.OrdinalIgnoreCase))
                {
                    ccCredentials.IsEnabled = true;
                    using (FileStream fs = fod.File.OpenRead())
                    {
                        // The whole file goes into one buffer sized by the file length, then the
                        // passphrase window opens; the service check waits for its OK button.
                        byte[] bytes = new byte[fod.File.Length];

                        fs.Read(bytes, 0, (int)fs.Length);

                        certFile = bytes;
                    }
                    wdwCredPswd.IsOpen = true;
                }
            }
        }

        void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            SetPageDirty(true);
        }

        /// <summary>
        /// An OK result sends the current bytes and passphrase to the service again; any other
        /// result drops the picked file and the passphrase.
        /// </summary>
        void pswdWindow_Closed(object sender, WindowClosedEventArgs e)
        {
            if (e.Result == WindowResult.OK)
            {
                var client = new MECredentialsServiceClient();

                //to make the service address usable
                client.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(client.Endpoint.Address, MasterEditorTreeViewNode.DevicePlatformType.iOs);
                client.GetDetailsFromByteArrCompleted  -= new EventHandler<GetDetailsFromByteArrCompletedEventArgs>(client_GetDetailsFromByteArrCompleted);
                client.GetDetailsFromByteArrCompleted += new EventHandler<GetDetailsFromByteArrCompletedEventArgs>(client_GetDetailsFromByteArrCompleted);
                client.GetDetailsFromByteArrAsync(certFile, sCertPswd);
                SetPageDirty(true);
            }
            else
            {
                certFile = new byte[0];
                sCertPswd = string.Empty;
            }
        }

        /// <summary>
        /// Resets all certificate state to no certificate, using an empty array rather than null
        /// since PopulatePage tests the length, and unchecks and locks the passphrase option.
        /// </summary>
        void btnRemoveCert_Click(object sender, RoutedEventArgs e)
        {
            certDetails = null;
            certFile = new byte[0];
            sCertPswd = string.Empty;
            tbEasCertName.Text = string.Empty;
            tbEasCertName.IsEnabled = false;
            btnRemoveCert.IsEnabled = false;
            btnCertDetails.IsEnabled = false;
            btnAddCert.IsEnabled = true;
            cbEasIncludeCertPassphrase.IsChecked = false;
            cbEasIncludeCertPassphrase.IsEnabled = false;
            SetPageDirty(true);
        }

        /// <summary>
        /// On success the details are kept, the subject name becomes the certificate name, and
        /// Remove and Details are enabled. A service error, or an exception while reading the
        /// result, shows the mismatch notice and clears sCertPswd while certFile is kept.
        /// </summary>
        void client_GetDetailsFromByteArrCompleted(object sender, GetDetailsFromByteArrCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null)
                {
                    certDetails = e.Result;
                    tbEasCertName.Text = certDetails.SubjectName;
                    tbEasCertName.IsEnabled = false;
                    btnAddCert.IsEnabled = false;
                    
                    tbEasCertName.IsEnabled = true;
                    btnRemoveCert.IsEnabled = true;
                    btnCertDetails.IsEnabled = true;
                }
                else 
                {
                    wdwNotification.Width = 400;
                    wdwNotification.Height = 75;

                    sCertPswd = string.Empty;
                    tblckNotificationBlock.Text = "Password entered does not match Certificate Password.";
                    wdwNotification.IsOpen = true;
                }
            }
            catch (Exception)
            {
                wdwNotification.Width = 400;
                wdwNotification.Height = 75;

                sCertPswd = string.Empty;
                tblckNotificationBlock.Text = "Password entered does not match Certificate Password.";
                wdwNotification.IsOpen = true;
            }
        }

        /// <summary>
        /// The include-passphrase option is usable only while the passphrase box is non-empty;
        /// clearing the box also unchecks it.
        /// </summary>
        private void pswdCredPswd_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox pb = (PasswordBox)e.OriginalSource;

            if (!string.IsNullOrEmpty(pb.Password))
            {
                cbEasIncludeCertPassphrase.IsEnabled = true;
                return;
            }
         
            cbEasIncludeCertPassphrase.IsChecked = false;
            cbEasIncludeCertPassphrase.IsEnabled = false;
            
        }
     
        #region UI events

        /// <summary>
        /// Lists each public property of CertificateDetails as "Name: value" by reflection; a
        /// property that is null or throws gets a fallback line instead of ending the list.
        /// </summary>
        private void btnCertDetails_Click(object sender, RoutedEventArgs e)
        {
            List<string> selectedItems = new List<string>();
            if (certDetails != null)
            {
                foreach (PropertyInfo s in typeof(CertificateDetails).GetProperties())
                {
                    try
                    {
                        string detail = s.Name + ": " + s.GetValue(certDetails, null).ToString();
                        selectedItems.Add(detail);
                    }
                    catch (Exception)
                    {
                        selectedItems.Add(s.Name + ": certificate detail unavailable.");
                    }
                }
            }
            else
            {
                // Without details only one line is shown, so the window is shrunk to fit it.
                wdwDetails.Width = 400;
                wdwDetails.Height = 75;
                selectedItems.Add("Sorry, unable to get certificate details.");
            }
            lbDetailsList.ItemsSource = selectedItems;
            wdwDetails.IsOpen = true;
        }

        private void wdwNotificationOKButton_Click(object sender, RoutedEventArgs e)
        {
            if (wdwNotification.IsOpen)
            {
                wdwNotification.IsOpen = false;
            }
        }

        /// <summary>
        /// The two entries must match exactly; on a match the passphrase is kept and sent with
        /// certFile to the service. Both boxes are wiped in either branch, so the entries do not
        /// stay in the window.
        /// </summary>
        private void btnWdwCredPswdOK_Click(object sender, RoutedEventArgs e)
        {
            if (pswBox.Password.Equals(pswConfirm.Password))
            {
                sCertPswd = pswBox.Password;
                wdwCredPswd.IsOpen = false;

                var client = ServiceClientNegotiator.GetCredentialServiceClient(Application.Current.Host.Source);

                //to make the service address usable
                client.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(client.Endpoint.Address, MasterEditorTreeViewNode.DevicePlatformType.iOs);
                client.GetDetailsFromByteArrCompleted  -= new EventHandler<GetDetailsFromByteArrCompletedEventArgs>(client_GetDetailsFromByteArrCompleted);
                client.GetDetailsFromByteArrCompleted += new EventHandler<GetDetailsFromByteArrCompletedEventArgs>(client_GetDetailsFromByteArrCompleted);
                client.GetDetailsFromByteArrAsync(certFile, sCertPswd);
                cbEasIncludeCertPassphrase.IsEnabled = true;

                SetPageDirty(true);
                tblckErrorMsg.Text = string.Empty;
                pswBox.Password = string.Empty;
                pswConfirm.Password = string.Empty;
            }
            else
            {
                cbEasIncludeCertPassphrase.IsEnabled = false;
                tblckErrorMsg.Text = "* Passwords did not match, please re-enter.";
                pswBox.Password = string.Empty;
                pswConfirm.Password = string.Empty;
            }
        }

        private void btnWdwCredPswdCancel_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the entries and the error text makes the next opening start blank.
            wdwCredPswd.IsOpen = false;
            tblckErrorMsg.Text = string.Empty;
            pswBox.Password = string.Empty;
            pswConfirm.Password = string.Empty;
        }

        #endregion

        private void tbEasHost_LostFocus(object sender, RoutedEventArgs e)
        {
            // Gives early feedback on a blank host; the result is ignored here and checked again
            // on Save.
            OSIValidation.ValidateTextBoxNotEmpty(tbEasHost, "Exchange ActiveSync Host cannot be left blank", context, tbDefaultBorderBrush);
        }
    }
}
