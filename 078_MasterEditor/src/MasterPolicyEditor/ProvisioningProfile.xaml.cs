/*
 * Attaches an iOS provisioning profile to the policy tree node passed in through the session
 * "context" entry. OnNavigatedTo hooks the tree view's shared Save and Cancel buttons and fills
 * the page from the node's payload. Picking a file scans its embedded plist text for the app id,
 * dates, name, UUID and device list, and shows them in labels and the grid. On Save,
 * DoDataExchange copies those labels, the raw file bytes and the devices back into the payload,
 * then the tree node is renamed to the payload UUID, updated and retitled. Cancel reloads a saved
 * node or removes an unsaved one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Collections.ObjectModel;
using MasterPolicyEditorLib;
using MasterEditor;
using MasterEditor.ProvisioningProfileService;
using ComponentArt.Silverlight.UI.Navigation;
using ComponentArt.Silverlight.UI;
using MasterEditor.TreeViewObjects;
using System.IO;


namespace MasterPolicyEditor
{
    public partial class ProvisioningProfile : Page
    {
        /// <summary>
        /// Set only in OnNavigatedTo; every other method assumes it is non-null, so none of them
        /// may run before navigation.
        /// </summary>
        private TreeViewNodeContext context = null;
        /// <summary>
        /// Stays null until navigation, which is why SetPageDirty does nothing before then.
        /// </summary>
        private PageStateControl pageState = null;
        private Button btnSave = null;
        private Button btnCancel = null;
        /// <summary>
        /// Last known payload UUID, used to find the tree node whose Name is that UUID. It starts
        /// empty for a profile that has never been loaded, so the first save always counts as a
        /// UUID change in DoDataExchange.
        /// </summary>
        private string ProvisioningProfileUUID = string.Empty;
        /// <summary>
        /// Raw bytes of the chosen file, written unchanged into the payload's FileContents on save.
        /// </summary>
        private byte[] ProfileContents = null;
        private bool uuidUpdateFailed = false;

        public ProvisioningProfile()
        {
            InitializeComponent();
        }

        private void PopulatePage()
        {
            ProvisioningProfilePayload provProfile = (ProvisioningProfilePayload)context.Payload;

            if (provProfile != null)
            {
                lblProvProfileNameValue.Text = provProfile.PayloadDisplayName;
                ProfileContents = provProfile.FileContents;

                // An empty byte array marks a node with no profile yet: the details panel is
                // hidden and the select button stays visible.
                if (ProfileContents.Length == 0)
                {
                    spProvisioningProfileDetails.Visibility = Visibility.Collapsed;
                }
                else
                {
                    try
                    {
                        btnSelectProvProfile.Visibility = Visibility.Collapsed;
                        ProvisioningProfileUUID = provProfile.PayloadUUID;
                        lblProvProfileNameValue.Text = provProfile.PayloadDisplayName;
                        lblProvProfileAppIDValue.Text = provProfile.ApplicationId;
                        // Dates are parsed and reformatted in the current culture, so after a
                        // reload the labels, and what DoDataExchange later saves, hold this
                        // reformatted text rather than the file's original date strings.
                        lblProvProfileCreationDateValue.Text = DateTime.Parse(provProfile.CreationDate).ToString();
                        lblProvProfileExpDateValue.Text = DateTime.Parse(provProfile.ExpirationDate).ToString();
                        lblProvProfileProfileIDValue.Text = provProfile.ProfileUUID;
                        dgProvDevices.ItemsSource = provProfile.ProvisionedDevices;
                    }
                    catch (Exception exc)
                    {
                        // Don't allow the exception to prevent resetting the DirtyPage, but at least log it.
                        System.Diagnostics.Debug.WriteLine("Loading Prov Profile Details Err " + exc.Message);
                    }
                    
                }        
                            

                // Loading values into the controls must not count as an edit, so Save and Cancel
                // start disabled.
                SetPageDirty(false);
            }
        }

        public void DoDataExchange()
        {
            ProvisioningProfilePayload provProfile = (ProvisioningProfilePayload)context.Payload;

            // Values are read back from the display labels, so whatever the labels show is exactly
            // what gets stored.
            provProfile.Name = provProfile.PayloadDisplayName = lblProvProfileNameValue.Text;
            provProfile.ApplicationId = lblProvProfileAppIDValue.Text;
            provProfile.CreationDate = lblProvProfileCreationDateValue.Text;
            provProfile.ExpirationDate = lblProvProfileExpDateValue.Text;
            provProfile.FileContents = ProfileContents;
            provProfile.ProfileUUID = lblProvProfileProfileIDValue.Text;

            // Example: for a new node the field is empty, so the branch runs. The field takes the
            // old payload UUID, which still names the tree node, and the payload UUID is replaced
            // by the profile's own UUID. UpdateUUID then renames the node from the old value to
            // the new one.
            if (!ProvisioningProfileUUID.Equals(provProfile.PayloadUUID))
            {
                // Profile UUID was changed from the previous point, so update the
                // ProvisioningProfileUUID with latest value.
                ProvisioningProfileUUID = provProfile.PayloadUUID;
                provProfile.PayloadUUID = provProfile.ProfileUUID;   
            }

            // The grid's current rows are copied into a fresh collection, whether they came from
            // the payload or from a newly picked file.
            List<MPEString> lstProvUDIDS = new List<MPEString>();

            if (dgProvDevices.ItemsSource != null)
            {
                foreach (MPEString udidStr in dgProvDevices.ItemsSource)
                {
                    lstProvUDIDS.Add(udidStr);
                }
            }
            provProfile.ProvisionedDevices = new ObservableCollection<MPEString>(lstProvUDIDS);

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
                    // Get ref to cntrols on page
                    btnSave = (Button)context.AssociatedNode.ParentTreeView.FindName("btnSave");
                    // These buttons belong to the tree view and are shared by every editor page,
                    // so OnNavigatedFrom must detach these handlers or they would pile up across
                    // visits.
                    btnSave.Click += (new RoutedEventHandler(this.btnSave_Click));
                    btnCancel = (Button)context.AssociatedNode.ParentTreeView.FindName("btnCancel");
                    btnCancel.Click += (new RoutedEventHandler(this.btnCancel_Click));
                    pageState = context.StateController;

                    // Set Values from payload into control.
                    PopulatePage();
                }
            }
        }

        public void UpdateToServer()
        {
            // Order matters: the node is first renamed to the new PayloadUUID, then updated, and
            // UpdateName finds the node by PayloadUUID, so it only works after the rename.
            UpdateUUID();
            if (uuidUpdateFailed)
            {
                return;
            }
            ((MasterEditorTreeViewNode)context.AssociatedNode).UpdateNode();
            UpdateName();
        }

        void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Marking the node as saved makes a later Cancel reload it instead of deleting it.
            context.HasBeenSaved = true;
            SetPageDirty(false);
            SaveChanges();
        }

        private void SetPageDirty(bool isDirty)
        {
            if (pageState != null)
            {
                pageState.SetDirty(isDirty);
                // Save and Cancel are enabled only while there are unsaved edits.
                btnSave.IsEnabled = isDirty;
                btnCancel.IsEnabled = isDirty;
            }
        }

        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (context.HasBeenSaved)
            {
                //if true then refresh the node to refresh the DB for the tree and the page
                ((MasterEditorTreeViewNode)context.AssociatedNode).RefreshNode();
            }
            else
            {
                // remove the node from the tree and select the parent node.
                ComponentArt.Silverlight.UI.Navigation.TreeView tv = context.AssociatedNode.ParentTreeView;
                // The parent is captured before removal because removing the node changes the
                // tree's selection.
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

        private void SaveChanges()
        {
            // The payload must be filled from the page before UpdateToServer sends it.
            DoDataExchange();
            pageState.SetDirty(false);
            UpdateToServer();
        }

        private bool DidNameChange()
        {
            return false;
        }

        private void UpdateUUID()
        {
            BasicPayload basicProfile = (BasicPayload)context.Payload;
            uuidUpdateFailed = false;

            try
            {
                // Looks up the node by the previous UUID kept in the field, which DoDataExchange
                // set just before.
                object o = context.AssociatedNode.ParentTreeView.FindName(this.ProvisioningProfileUUID);

                // change the name of the node from the db
                ((TreeViewNode)o).Name = basicProfile.PayloadUUID;
                this.ProvisioningProfileUUID = basicProfile.PayloadUUID;
            }
            catch (Exception exc)
            {
                // Don't allow the exception to prevent resetting the DirtyPage, but at least log it.
                System.Diagnostics.Debug.WriteLine("UpdateUUID " + exc.Message);
                uuidUpdateFailed = true;
                // Any failure in the lookup or rename lands here: the user sees a warning, the
                // node counts as unsaved again and Cancel is re-enabled so it can be backed out.
                context.LogErrorToUser("Sorry, this profile has already been added!", MainPage.ZENBEVIAErrorType.Warning);
                context.HasBeenSaved = false;
                btnCancel.IsEnabled = true;
            }
        }

        private void UpdateName()
        {
            BasicPayload basicProfile = (BasicPayload)context.Payload;

            // change the name of the node from the db
            object o = context.AssociatedNode.ParentTreeView.FindName(basicProfile.PayloadUUID);
            ((TreeViewNode)o).Text = basicProfile.PayloadDisplayName;
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Removing a new delegate instance works because delegates compare equal by target and
            // method.
            if (btnSave != null) btnSave.Click -= (new RoutedEventHandler(this.btnSave_Click));
            if (btnCancel != null) btnCancel.Click -= (new RoutedEventHandler(this.btnCancel_Click));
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

        private void btnSelectProvProfile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Provisioning Profiles (*.mobileprovision)|*.mobileprovision";
            ofd.Multiselect = false;

            if (ofd.ShowDialog() == true)
            {
                byte[] fileContents = new byte[ofd.File.Length];
                using (FileStream fs = ofd.File.OpenRead())
                {
                    // The whole file is read into memory; its raw bytes are kept later for saving.
                    fs.Read(fileContents, 0, (int)fs.Length);
                }

                // The file is decoded as UTF-8 only to find the XML plist embedded in it; bytes
                // outside the plist are ignored.
                string strFileContents = System.Text.Encoding.UTF8.GetString(fileContents, 0, fileContents.Length);
                int plistIndexEnd = strFileContents.IndexOf("</plist>");
                int plistindex = strFileContents.IndexOf("<plist");

                // Without both tags nothing on the page changes. The end index excludes the
                // closing tag, e.g. start 40 and end 900 give an 860-character plist.
                if (plistIndexEnd > 0 && plistindex >= 0)
                {
                    string plist = strFileContents.Substring(plistindex , (plistIndexEnd - plistindex));
                    // Stripping line breaks, tabs and backslashes puts each key and its value tag
                    // side by side, so the literal searches below match however the plist was
                    // indented.
                    plist = plist.Replace("\r", "");
                    plist = plist.Replace("\n" , "");
                    plist = plist.Replace("\t", "");
                    plist = plist.Replace("\\", "");

                    string sTempStr = string.Empty;
                    string toFind = "<key>application-identifier</key><string>";
                    int tempIndex = 0;
                    
                    tempIndex = plist.IndexOf(toFind);
                    // Index 0 cannot hold a key because the plist starts with its opening tag, so
                    // > 0 only means found. A key that is missing leaves the label's previous
                    // text.
                    if (tempIndex > 0)
                    {
                        // Everything after the search text is taken and then cut at the first
                        // closing tag. Example: a 41-character search text found at 100 makes the
                        // value start at 141.
                        sTempStr = plist.Substring(tempIndex + toFind.Length, plist.Length - tempIndex - toFind.Length);
                        sTempStr = sTempStr.Substring(0, sTempStr.IndexOf("</string>"));
                        lblProvProfileAppIDValue.Text = sTempStr;
                    }

                    sTempStr = string.Empty;
                    toFind = "<key>CreationDate</key><date>";
                    tempIndex = 0;

                    tempIndex = plist.IndexOf(toFind);
                    if (tempIndex > 0)
                    {
                        sTempStr = plist.Substring(tempIndex + toFind.Length, plist.Length - tempIndex - toFind.Length);
                        sTempStr = sTempStr.Substring(0, sTempStr.IndexOf("</date>"));
                        lblProvProfileCreationDateValue.Text = sTempStr;
                    }

                    sTempStr = string.Empty;
                    toFind = "<key>ExpirationDate</key><date>";
                    tempIndex = 0;

                    tempIndex = plist.IndexOf(toFind);
                    if (tempIndex > 0)
                    {
                        sTempStr = plist.Substring(tempIndex + toFind.Length, plist.Length - tempIndex - toFind.Length);
                        sTempStr = sTempStr.Substring(0, sTempStr.IndexOf("</date>"));
                        lblProvProfileExpDateValue.Text = sTempStr;
                    }

                    sTempStr = string.Empty;
                    toFind = "<key>Name</key><string>";
                    tempIndex = 0;

                    tempIndex = plist.IndexOf(toFind);
                    if (tempIndex > 0)
                    {
                        sTempStr = plist.Substring(tempIndex + toFind.Length, plist.Length - tempIndex - toFind.Length);
                        sTempStr = sTempStr.Substring(0, sTempStr.IndexOf("</string>"));
                        lblProvProfileNameValue.Text = sTempStr;
                    }

                    sTempStr = string.Empty;
                    toFind = "<key>UUID</key><string>";
                    tempIndex = 0;

                    tempIndex = plist.IndexOf(toFind);
                    if (tempIndex > 0)
                    {
                        sTempStr = plist.Substring(tempIndex + toFind.Length, plist.Length - tempIndex - toFind.Length);
                        sTempStr = sTempStr.Substring(0, sTempStr.IndexOf("</string>"));
                        lblProvProfileProfileIDValue.Text = sTempStr;
                    }

                    sTempStr = string.Empty;
                    toFind = "<key>ProvisionedDevices</key><array>";
                    tempIndex = 0;
                    List<MPEString> lstUDIDs = new List<MPEString>();

                    tempIndex = plist.IndexOf(toFind);
                    if (tempIndex > 0)
                    {
                        sTempStr = plist.Substring(tempIndex + toFind.Length, plist.Length - tempIndex - toFind.Length);
                        sTempStr = sTempStr.Substring(0, sTempStr.IndexOf("</array>"));
                        // Splitting on both tags and dropping empty entries leaves only the
                        // values, e.g. "<string>a</string><string>b</string>" gives "a" and "b".
                        string[] tempSplitStr = sTempStr.Split(new string[]{"<string>","</string>"}, StringSplitOptions.RemoveEmptyEntries);

                        foreach (string s in tempSplitStr)
                        {
                            lstUDIDs.Add(new MPEString(s));
                        }

                        dgProvDevices.ItemsSource = lstUDIDs;
                    }else{
                        sTempStr = string.Empty;
                        toFind = "<key>ProvisionsAllDevices</key>";
                        tempIndex = 0;

                        // Only the key's presence is checked, not its value; one placeholder row
                        // stands in for the device list. If neither key is found, the grid keeps
                        // its earlier rows.
                        tempIndex = plist.IndexOf(toFind);
                        if (tempIndex > 0)
                        {
                            lstUDIDs.Add(new MPEString("Provisions all Devices"));
                            dgProvDevices.ItemsSource = lstUDIDs;
                        }
                    }



                    // Hiding the select button allows only one pick per page visit; the new bytes
                    // and values are saved only once Save is pressed.
                    btnSelectProvProfile.Visibility = Visibility.Collapsed;
                    spProvisioningProfileDetails.Visibility = Visibility.Visible;
                    ProfileContents = fileContents;
                    SetPageDirty(true);
                }
            }
        }
    }
}
