/*
 * Edits one credential payload taken from the tree node context stored in the session.
 * OnNavigatedTo loads that context, attaches handlers to the tree view's shared Save and Cancel
 * buttons, and fills the fields from the payload. Choosing a certificate file loads its bytes,
 * names the credential after the file, and shows the password field only for .pfx and .p12 files.
 * Save validates the name, copies the fields into the payload through DoDataExchange and asks the
 * node to update itself on the server; the result arrives in Credentials_NodeUpdated. Dirty state
 * is kept in the context's PageStateControl and decides whether Save and Cancel are enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using MasterEditor;
using MasterEditor.Validation;
using ComponentArt.Silverlight.UI.Navigation;
using MasterEditor.CredentialsService;
using MasterEditor.TreeViewObjects;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using MasterPolicyEditorLib;
using System.Security.Cryptography;
namespace MasterPolicyEditor
{
    public partial class Credentials : Page
    {
        /// <summary>
        /// Set only in OnNavigatedTo; every handler assumes it is set and that its Payload is a
        /// CredentialsPayload.
        /// </summary>
        private TreeViewNodeContext context;
        /// <summary>
        /// Null until navigation, and SetPageDirty does nothing while it is null.
        /// </summary>
        private PageStateControl pageState;
        /// <summary>
        /// Save and Cancel belong to the parent tree view and are found by name; this page only
        /// adds handlers to them and removes them again in OnNavigatedFrom.
        /// </summary>
        private Button btnSave;
        private Button btnCancel;
        /// <summary>
        /// Raw bytes of the stored or newly chosen certificate; DoDataExchange writes them to the
        /// payload only when this is non-null.
        /// </summary>
        private byte[] certFile;
        private Brush tbDefaultBorderBrush;

        public Credentials()
        {
            InitializeComponent();
            // Kept so validation can put the original border back after marking the box as
            // invalid.
            tbDefaultBorderBrush = tbName.BorderBrush;
        }

        /// <summary>
        /// Shows one of two layouts. With an empty stored certificate only the Select Certificate
        /// button is shown. With a stored certificate the select button is hidden, so a credential
        /// keeps its certificate, and the details button appears only if the boxed name matches the
        /// tree node text.
        /// </summary>
        private void PopulatePage() 
        {
            CredentialsPayload payload = (CredentialsPayload)context.Payload;
            if (payload != null)
            {
                tbName.Text = payload.PayloadDisplayName;
                tbDesc.Text = payload.PayloadDescription;
                tbCredPswd.Password = payload.Password;
                certFile = payload.Certificate;
                if (certFile.Length == 0) 
                {
                    spnlCredInfo.Visibility = Visibility.Collapsed; 
                }
                else
                {
                    btnSelectCert.Visibility = Visibility.Collapsed;
                    
                    try   // Test if a cert object can be created with the stored password.
                    {
                        // The object is built only to test the stored password and is then
                        // dropped; success means no password panel is needed.
                        X509Certificate x = new X509Certificate(certFile, ((CredentialsPayload)context.Payload).Password);
                        spCredPswd.Visibility = Visibility.Collapsed;
                    }
                    catch (Exception) //Will return an exception when no password was entered, i.e. used for pfx.
                    {
                        spCredPswd.Visibility = Visibility.Visible;
                    }
                    
                    
                    if(tbName.Text.Equals(context.AssociatedNode.Text))
                        btnViewCertDetail.Visibility = Visibility.Visible;
                    else
                        btnViewCertDetail.Visibility = Visibility.Collapsed;
                    
                }

                // Setting the boxes above raises TextChanged and PasswordChanged, which mark the
                // page dirty, so the flag is cleared after filling.
                SetPageDirty(false);
                context.RemoveAllErrors();
            }
        }

        // Populate the info into the policy settings object
        public void DoDataExchange()
        {
            // Called by SaveChanges before the payload is sent, so the server receives the current
            // box values.
            CredentialsPayload credsPayload = (CredentialsPayload)context.Payload;
            credsPayload.PayloadDisplayName = tbName.Text;
            credsPayload.Password = tbCredPswd.Password;
            credsPayload.PayloadDescription = tbDesc.Text;
            // When no certificate has been loaded, the payload's existing certificate is left as
            // it is.
            if (certFile != null)
                credsPayload.Certificate = certFile;

            if (DidNameChange()) //update the tree
                UpdateName();
            context.RemoveAllErrors();
        }

        /// <summary>
        /// Accepts one file. Whatever the outcome, a failed or cancelled selection leaves certFile
        /// and the panel layout as they were.
        /// </summary>
        private void SelectCertBtn_Click(object sender, RoutedEventArgs e) 
        {
            context.RemoveAllErrors();
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.Multiselect = false;

            if (openFile.ShowDialog() == true) 
            {
                // The match ignores case; any other extension is ignored with no message.
                if (openFile.File.Extension.Equals(".cer", StringComparison.OrdinalIgnoreCase) || openFile.File.Extension.Equals(".pfx", StringComparison.OrdinalIgnoreCase) || openFile.File.Extension.Equals(".p12", StringComparison.OrdinalIgnoreCase))
                {
                    FileStream fs = openFile.File.OpenRead();
                    // The buffer is sized from the file length and filled in a single Read call.
                    byte[] filecontents = new byte[openFile.File.Length];
                    fs.Read(filecontents, 0, (int)fs.Length);
                    fs.Close();

                    // Cuts the name at the last dot, so "device.p12" gives "device".
                    if (!openFile.File.Extension.Equals(string.Empty))
                        tbName.Text = openFile.File.Name.Remove(openFile.File.Name.LastIndexOf('.'));
                    else
                        tbName.Text = openFile.File.Name;

                    // Only .cer files are parsed here, because they need no password; for .pfx and
                    // .p12 the password panel is shown.
                    if (openFile.File.Extension.Equals(".cer", StringComparison.OrdinalIgnoreCase))
                    {
                        X509Certificate cert = null;
                        try   
                        {
                            cert = new X509Certificate(filecontents);
                        }
                        catch (CryptographicException eX)
                        {
                            // An error whose message has this text gets a hint that the file must
                            // be DER encoded rather than Base64.
                            if (eX.Message.Contains("Cannot find the requested object"))
                                context.LogErrorToUser("Error creating Certificate from file: " +
                                    "Ensure that your Certificate is DER encoded.  Base64 is not supported.", MainPage.ZENBEVIAErrorType.Error);
                            else
                             context.LogErrorToUser("Error creating Certificate from file: " + eX.Message, MainPage.ZENBEVIAErrorType.Error);

                            // Returning here leaves certFile unset, so a rejected file is never
                            // stored.
                            return;
                        }
                        catch (Exception ex)
                        {
                            context.LogErrorToUser("Error creating Certificate from file: " + ex.Message, MainPage.ZENBEVIAErrorType.Error);
                            return;
                        }

                        spCredPswd.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        spCredPswd.Visibility = Visibility.Visible;
                    }

                    // The certificate is stored and the details button stays hidden until a
                    // successful server update shows it in Credentials_NodeUpdated.
                    certFile = filecontents;
                    spnlCredInfo.Visibility = Visibility.Visible;
                    btnSelectCert.Visibility = Visibility.Collapsed;
                    btnViewCertDetail.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Asks the iOS credential service for details of the certificate stored under the payload
        /// UUID. The handler is removed before it is added, so a reused client never has it twice.
        /// </summary>
        private void btnViewCertDetail_Click(object sender, RoutedEventArgs e)
        {
            MECredentialsServiceClient client = ServiceClientNegotiator.GetCredentialServiceClient(Application.Current.Host.Source);
            client.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(client.Endpoint.Address, MasterEditorTreeViewNode.DevicePlatformType.iOs);
            client.GetCredDetailsCompleted -= new EventHandler<GetCredDetailsCompletedEventArgs>(client_GetCredDetailsCompleted);
            client.GetCredDetailsCompleted += new EventHandler<GetCredDetailsCompletedEventArgs>(client_GetCredDetailsCompleted);
            client.GetCredDetailsAsync((((CredentialsPayload)context.Payload).PayloadUUID));
        }


        /// <summary>
        /// Lists every public property of CertificateDetails as "Name: value" and opens the window.
        /// A null result gives a single apology line in a shorter window.
        /// </summary>
        private void client_GetCredDetailsCompleted(object sender, GetCredDetailsCompletedEventArgs e)
        {
            List<string> detailsList = new List<string>();
            
            if (e.Error == null && e.Result != null)
            {
                wdwDetails.Width = 400;
                wdwDetails.Height = 290;
                foreach (var property in typeof(CertificateDetails).GetProperties())
                {
                    try
                    {
                        string temp = property.Name + ": " + property.GetValue(e.Result, null).ToString();
                        detailsList.Add(temp);
                    }
                    catch (Exception)
                    {
                        // A property whose value is null makes ToString throw, so that property is
                        // listed as unavailable instead of ending the loop.
                        detailsList.Add(property.Name + ": certificate detail unavailable.");
                    }
                }
            }
            else
            {
                wdwDetails.Width = 400;
                wdwDetails.Height = 75;
                detailsList.Add("Sorry, unable to get certificate details.");
            }

            lbDetailsList.ItemsSource = detailsList;
            wdwDetails.IsOpen = true;
        }


        //Load the context and match node name
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
             // Without a session context the page stays empty and no buttons are hooked.
             if (SessionManager.SessionObj.ContainsKey("context")) 
             {
                 this.context = (TreeViewNodeContext)SessionManager.SessionObj["context"];
                 if (this.context != null)
                 {
                     // The handlers are added on every navigation and removed in OnNavigatedFrom,
                     // so each visit has exactly one subscription.
                     btnSave = (Button)context.AssociatedNode.ParentTreeView.FindName("btnSave");
                     btnSave.Click += new RoutedEventHandler(btnSave_Click);
                     btnCancel = (Button)context.AssociatedNode.ParentTreeView.FindName("btnCancel");
                     btnCancel.Click += new RoutedEventHandler(btnCancel_Click);

                     this.pageState = context.StateController;
                     // pageState is set before PopulatePage runs, so its SetPageDirty(false) takes
                     // effect.
                     PopulatePage();
                 }
             }
        }

        //Update the individual policy node
        public void UpdateToServer()
        {
            (this.context.AssociatedNode as MasterEditorTreeViewNode).NodeUpdated -= new MasterEditorNodeUpdatedHandler(Credentials_NodeUpdated);
            (this.context.AssociatedNode as MasterEditorTreeViewNode).NodeUpdated += new MasterEditorNodeUpdatedHandler(Credentials_NodeUpdated);
            (this.context.AssociatedNode as MasterEditorTreeViewNode).UpdateNode();
        }

        /// <summary>
        /// A failed call (reported by the main page), a result of -100, reported as a password
        /// mismatch, and -9999, an internal error, all hide the details button and mark the page
        /// dirty again so the save can be retried. Any other result counts as success.
        /// </summary>
        private void Credentials_NodeUpdated(object sender, MEUpdatePayloadCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                btnViewCertDetail.Visibility = Visibility.Collapsed;
                SetPageDirty(true);
                return;
            }
            // Credential cannot be updated or added - Error 
            if (e.Result == -100)
            {
                context.LogErrorToUser("Password entered does not match Credential password.", MasterEditor.MainPage.ZENBEVIAErrorType.Error);
                btnViewCertDetail.Visibility = Visibility.Collapsed;
                SetPageDirty(true);
                return;
            }
            else if (e.Result == -9999)
            {
                context.LogErrorToUser("Unknown internal error within the credential.", MasterEditor.MainPage.ZENBEVIAErrorType.Error);
                btnViewCertDetail.Visibility = Visibility.Collapsed;
                SetPageDirty(true);
                return;
            }

            //Credential was successful at adding or updating, simply need to update UI.
            UpdateName();
            btnViewCertDetail.Visibility = Visibility.Visible;
        }
        
        /// <summary>
        /// When validation fails nothing is saved and the dirty state is unchanged. HasBeenSaved
        /// makes a later Cancel refresh the node instead of removing it.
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

        // Check to ensure required fields are not left blank.
        private bool ValidatePage()
        {
            bool Validated = true;
            // Only the name is checked, so the result depends on that check alone.
            Validated= ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush);
            return Validated;
        }

        /// <summary>
        /// Save and Cancel are enabled exactly when the page is dirty.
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

        // If it was a new node and get cancelled, it should be removed from the tree. 
        // If the node has been saved and try to make changes. It should discard all changes made. 
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            context.RemoveAllErrors();
            if (context.HasBeenSaved)
                (this.context.AssociatedNode as MasterEditorTreeViewNode).RefreshNode();
            else
            {
                // An unsaved node is removed from the tree and the selection moves to its parent;
                // this relies on the selected node being this page's node.
                ComponentArt.Silverlight.UI.Navigation.TreeView Tree = this.context.AssociatedNode.ParentTreeView;
                TreeViewNode ParentNode = Tree.SelectedNode.ParentNode;
                if (ParentNode != null)
                    ParentNode.Items.Remove(Tree.SelectedNode);
                else
                    Tree.Items.Remove(Tree.SelectedNode);
                SetPageDirty(false);
                Tree.SelectedNode = ParentNode;                         
            }
            SetPageDirty(false);
        }

        // Write data back to server
        private void SaveChanges()
        {
            // The payload must be filled before UpdateToServer, which sends the node's payload to
            // the server.
            DoDataExchange();
            this.pageState.SetDirty(false);
            UpdateToServer();
        }

        // Check if there is a change in the Name textbox
        private bool DidNameChange()
        {
            BasicPayload basicPayload = (BasicPayload)context.Payload;
            // Compares the payload name with the text box; a difference counts as a change.
            bool res = !(basicPayload.PayloadDisplayName.Equals(tbName.Text));
            return res;
        }

        // Update the UI with the new name
        private void UpdateName()
        {
            BasicPayload basicPayload = (BasicPayload)context.Payload;
            // Finds the tree node named by the payload UUID and shows the payload's display name
            // on it.
            object node = context.AssociatedNode.ParentTreeView.FindName(basicPayload.PayloadUUID);
            (node as TreeViewNode).Text = basicPayload.PayloadDisplayName;
        }

        //Unsubscribing to Events
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Removing the handlers stops a page that is no longer shown from reacting to the
            // shared buttons.
            if (btnSave != null)
                btnSave.Click -= new RoutedEventHandler(btnSave_Click);
            if (btnCancel != null)
                btnCancel.Click -= new RoutedEventHandler(btnCancel_Click);
        }

        #region IsDirty Checks

        /// <summary>
        /// When the name is non-empty and differs from the payload, the page is marked dirty and
        /// the new name is written straight into the payload before any save.
        /// </summary>
        private void tbName_LostFocus(object sender, RoutedEventArgs e)
        {
            BasicPayload p = ((BasicPayload)context.Payload);
            if (ZENBEVIAValidation.ValidateTextBoxNotEmpty(tbName, "Name cannot be left blank", context, tbDefaultBorderBrush) && DidNameChange()) 
            {
                SetPageDirty(true);
                p.PayloadDisplayName = tbName.Text;
            }
        }

        /// <summary>
        /// Shared by the name and description boxes.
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

        /// <summary>
        /// A changed password marks the page dirty so it can be saved.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            SetPageDirty(true);
        }
        #endregion
    }
}
