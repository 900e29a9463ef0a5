/*
 * Loads the mail-server credentials and device access rules through the mobile web service, lets
 * the administrator edit them, and writes them back on save. Initialize must run first to set the
 * services and tree node. SetupData then reads the credentials, block type, grandfather setting,
 * MDM server and device-type list, fills the controls and starts dirty tracking. Control events
 * set Dirty or configureDirty and re-run SetConnectionRuleEnable, which gates the rule controls on
 * complete credentials and re-sorts the grid. OnSave validates and tests the credentials, stores
 * them only if they changed, then pushes the block type, device list and allowed device types to
 * the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;


using Mobile.Public;
using System.Security;
namespace Mobile.WinUI.Settings
{
    public partial class ConfigureExchange2010 : UserControl, IMobileConfigurationPage
    {
        /// <summary>
        /// The order matches grid columns 0 to 2, so devicesGV_ColumnHeaderMouseClick casts a
        /// clicked column index straight to this enum.
        /// </summary>
        private enum DeviceTypeColumns
        {
            Enabled, Name, Description
        }

        /// <summary>
        /// Server values read by LoadConnectionRule; they set the initial control state and are not
        /// read again when saving.
        /// </summary>
        private string _blockType = "";
        private string _grandFatherSetting = "";
        private string _mdmServer = "";

        /// <summary>
        /// Column the device grid was last sorted by; SortData stores it so later refreshes keep
        /// the same order, and Initialize starts it at Name.
        /// </summary>
        private DeviceTypeColumns _currentSortMethod { get; set; }

        //services
        private Mobile.WinUI.Framework.IMobileServices _services;
        private Credentials _creds;
        private IMobileWebService _webService;
        /// <summary>
        /// Device-type list bound to the grid; add, edit, delete and sorting change this one
        /// instance in place, and OnSave sends it to the server.
        /// </summary>
        private ActiveSyncDeviceTypeAccessDataList _deviceRules;
        /// <summary>
        /// Allowed device-type names, rebuilt by GetWhiteListDevices just before
        /// ApplyConnectionRuleList pushes them.
        /// </summary>
        private ActiveSyncDeviceAccessRuleData _uidata;

        //TreeNode
        private TreeNode _node;
        /// <summary>
        /// Designer header texts and names of the three grid columns, captured in the constructor.
        /// </summary>
        private string header1, header2, header3, name1, name2, name3;
        public TreeNode Node { get { return _node; } }
        public string DisplayName
        {
            get { return _services.GetLocalizedString("TreeNode_Exchange2010Server"); }
        }

        //dirty stuff	
        private bool _dirty;
        private bool _configureDirty;
        private bool _initialized;
        private Configure_Dialog.DirtyHandler _dirtyHandler;
        /// <summary>
        /// Setting this notifies the dialog's dirty handler once SetupData has registered one,
        /// passing this page's ToString as the component key and the new state.
        /// </summary>
        public bool Dirty
        {
            get { return _dirty; }
            set
            {
                _dirty = value;
                if (_dirtyHandler != null)
                    _dirtyHandler(new object(), new Configure_Dialog.DirtyComponentEventArgs { Component = this.ToString(), CurrentState = value });
            }
        }
        /// <summary>
        /// Marks credential or access-mode edits; setting it true also sets Dirty, but setting it
        /// false leaves Dirty unchanged, so OnSave can tell a credential change from other edits.
        /// </summary>
        private bool configureDirty
        {
            get { return _configureDirty; }
            set
            {
                _configureDirty = value;
                if (_configureDirty)
                    Dirty = true;
            }
        }

        /// <summary>
        /// True once SetupData has finished; event handlers check _initialized so control changes
        /// made while loading do not re-run SetConnectionRuleEnable.
        /// </summary>
        public bool DataSetup
        {
            get { return _initialized; }
        }


        //get the page started
        public ConfigureExchange2010()
        {
            InitializeComponent();
            header1 = devicesGV.Columns[0].HeaderText;
            header2 = devicesGV.Columns[1].HeaderText;
            header3 = devicesGV.Columns[2].HeaderText;
            name1 = devicesGV.Columns[0].Name;
            name2 = devicesGV.Columns[1].Name;
            name3 = devicesGV.Columns[2].Name;
        }

        public void Initialize(Mobile.WinUI.Framework.IMobileServices mobileServices)
        {
            _services = mobileServices;

            //initialize the treenode
            _node = new TreeNode(DisplayName);
            // The node carries this page in its Tag.
            _node.Tag = this;

            //initialize the label for the server box
            serverHelpTB.Visible = serverHelpLabel.Visible = _services.IsMDMLicensed();

            _currentSortMethod = DeviceTypeColumns.Name;
        }

        public void SetupData(Configure_Dialog.DirtyHandler dirtyHandler)
        {
            Cursor.Current = Cursors.WaitCursor;

            // Filling the text boxes fires Credentials_TextChanged, which sets configureDirty; no
            // handler is registered yet and _initialized is false, so this only changes the flags,
            // which are reset further down.
            _creds = _services.GetMobileWSInstance().GetExchange2010Credentials();
            if (_creds.ServerName != null)
            {
                _serverNameTextBox.Text = _creds.ServerName;
            }
            if (!string.IsNullOrEmpty(_creds.Domain))
            {
                _userNameTextBox.Text = _creds.Domain + '\\' + _creds.UserName;
            }
            else
            {
                _userNameTextBox.Text = _creds.UserName;
            }
            _passwordTextBox.Text = _creds.Password;

            _webService = _services.GetMobileWSInstance();
            _deviceRules = new ActiveSyncDeviceTypeAccessDataList();
            _uidata = new ActiveSyncDeviceAccessRuleData();
            // Order matters: LoadConnectionRule sets the radio buttons that
            // SetConnectionRuleEnable reads, and LoadConnectionRuleList must fill _deviceRules
            // before that method sorts and binds the grid.
            LoadConnectionRule();
            LoadConnectionRuleList();
            SetConnectionRuleEnable();

            // Clears the credential flag raised by the loading above, then registers the handler
            // so only later edits notify the dialog.
            configureDirty = false;
            _dirtyHandler = dirtyHandler;
            // Replaces the Dirty state set during loading with the result of a live credential
            // test, so a passing test leaves the page marked for saving.
            Dirty = OnTest();
            _initialized = true;

           

           Cursor.Current = Cursors.Default;
        }

        public void OnSave()
        {

            // All three fields blank is accepted: the test button is disabled and saving continues
            // without a credential check.
            if (_serverNameTextBox.Text.Length == 0 &&
                _userNameTextBox.Text.Length == 0 &&
                _passwordTextBox.Text.Length == 0)
            {
                _testCredentialsButton.Enabled = false;
            }
            else
            {
                // A partly filled set stops the save with an error and leaves Dirty set; a failed
                // test below only warns, and saving still goes ahead.
                if (_serverNameTextBox.Text.Length == 0 ||
                    _userNameTextBox.Text.Length == 0 ||
                    _passwordTextBox.Text.Length == 0)
                {
                    string message = _services.GetLocalizedString("Message_TestCredentialsBlank");
                    string title = _services.GetLocalizedString("Message_TestCredentialsTitle");
                    MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                if (!OnTest())
                {
                    string message = _services.GetLocalizedString("Message_TestCredentialsFailed");
                    string title = _services.GetLocalizedString("Message_TestCredentialsTitle");
                    MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            if (Dirty)
            {
                // Credentials are stored only when they or the access mode changed, not for
                // device-list-only edits.
                if (configureDirty)
                    _services.GetMobileWSInstance().StoreExchange2010Credentials(_serverNameTextBox.Text, _userNameTextBox.Text, _passwordTextBox.Text);

                try
                {
                    // Allow-all clears blocking and grandfathering and skips the MDM server and
                    // device list; the other modes write the block type, MDM server, device list
                    // and, when the checkbox is enabled, grandfathering.
                    if (allAllowRBtn.Checked == true)
                    {
                        _webService.SetBlockType(EnumBlockType.Allow.ToString());
                        _webService.SetGrandfather("False");
                    }
                    else
                    {
                        if (managedAllowRBtn.Checked == true)
                            _webService.SetBlockType(EnumBlockType.OnlyManaged.ToString());
                        else if (noAllowRBtn.Checked == true)
                            _webService.SetBlockType(EnumBlockType.Block.ToString());

                        _webService.SetMDMServer(serverHelpTB.Text);
                        _webService.UpdateDeviceTypeList(_deviceRules);

                        if (grandfatherChk.Enabled)
                            _webService.SetGrandfather(grandfatherChk.Checked ? "True" : "False");
                    }

                    // Runs after the settings above succeed; the allowed names must be rebuilt
                    // from _deviceRules before ApplyConnectionRuleList pushes them. Errors here
                    // are shown without undoing what was already written.
                    try
                    {
                        GetWhiteListDevices();
                        ApplyConnectionSetting2Exchange2010();
                        ApplyConnectionRuleList();
                    }
                    catch (Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show(ex.Message);
                    }

                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }
            // Reached after any save attempt that passed validation, including one that showed
            // errors, so the page reports clean either way.
            Dirty = false;
        }

        public void OnCancel()
        {
        }

        public IMobileConfigurationPage[] GetChildPages()
        {
            return null;
        }

        public int GetChildPagesCount()
        {
            return 0;
        }

        private void _testCredentialsButton_Click(object sender, EventArgs e)
        {
            // Disabled during the synchronous test so it cannot be clicked again, then re-enabled
            // whatever the result.
            _testCredentialsButton.Enabled = false;
            string title = _services.GetLocalizedString("Message_TestCredentialsTitle");
            if (OnTest())
            {
                string message = _services.GetLocalizedString("Message_TestCredentialsOK");
                MessageBox.Show(message, title);
            }
            else
            {
                string message = _services.GetLocalizedString("Message_TestCredentialsFailed");
                MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            _testCredentialsButton.Enabled = true;
        }

        public bool OnTest()
        {
            // The password goes to the service as a SecureString built by the ToSecureString
            // extension.
            SecureString password = _passwordTextBox.Text.ToSecureString();

            // Splits at the first backslash: CORP\admin gives domain CORP and user admin; admin
            // alone gives an empty domain; a\b\c gives domain a and user b\c.
            int indexSeparator = _userNameTextBox.Text.IndexOf('\\');
            string user;
            string domain;
            if (-1 != indexSeparator)
            {
                domain = _userNameTextBox.Text.Substring(0, indexSeparator);
                user = _userNameTextBox.Text.Substring(indexSeparator + 1);
            }
            else
            {
                domain = string.Empty;
                user = _userNameTextBox.Text;
            }

            Credentials creds = new Credentials(_serverNameTextBox.Text, domain, user, password);
            bool output = _services.GetMobileWSInstance().CheckExchange2010Credentials(creds);
            return output;
        }

        private void SetConnectionRuleEnable()
        {
            var exchange2010Level = managedAllowRBtn;
            var full = noAllowRBtn;
            var onlyIAmvB = allAllowRBtn;

            // All three access modes need all three credential fields filled; the device-list
            // controls also need a mode other than allow-all, since allAllowRBtn.Enabled mirrors
            // the credential check.
            bool enabled = _serverNameTextBox.Text.Length != 0 && _userNameTextBox.Text.Length != 0 && _passwordTextBox.Text.Length != 0;
            onlyIAmvB.Enabled = enabled;
            exchange2010Level.Enabled = full.Enabled = enabled;
            exceptionsLabel.Enabled = addBtn.Enabled = serverHelpTB.Enabled = serverHelpLabel.Enabled = !allAllowRBtn.Checked && allAllowRBtn.Enabled;

            // Re-sorting rebinds the device list to match the new state and also sets the edit and
            // delete buttons.
            SortData(_currentSortMethod);

            // This overrides the Enabled state LoadConnectionRule set from the server value.
            grandfatherChk.Enabled = !allAllowRBtn.Checked && allAllowRBtn.Enabled;
        }

        private void connectionRulesChk_CheckedChanged(object sender, EventArgs e)
        {
            // Each of the three radio buttons raises this both when it is unchecked and when it is
            // checked.
            configureDirty = true;
            if (_initialized)
                SetConnectionRuleEnable();
        }

        private void Credentials_TextChanged(object sender, EventArgs e)
        {
            configureDirty = true;
            _testCredentialsButton.Enabled = true;

            if (_initialized)
                SetConnectionRuleEnable();
        }

        private void LoadConnectionRule()
        {
            try
            {
                // Each radio button set below fires connectionRulesChk_CheckedChanged, and
                // grandfatherChk fires deviceTypeChk_CheckedChanged; SetupData resets the flags
                // afterwards.
                _blockType = _webService.GetBlockType();
               _grandFatherSetting = _webService.GetGrandfather();
               // Only true (in any case) or the exact string Done check the box; Done also disables
               // it so the setting cannot be changed here.
               grandfatherChk.Checked = _grandFatherSetting.Equals("true", StringComparison.OrdinalIgnoreCase) || _grandFatherSetting.Equals("Done");
               grandfatherChk.Enabled = !_grandFatherSetting.Equals("Done");
               _mdmServer = _webService.GetMDMServer();

               // Any block type other than Block or WhiteList, including an empty one, falls
               // through to allow-all, and only the restricting modes show the stored MDM server.
               if (_blockType == EnumBlockType.Block.ToString())
               {
                   allAllowRBtn.Checked = false;
                   managedAllowRBtn.Checked = false;
                   noAllowRBtn.Checked = true;
                   serverHelpTB.Text = _mdmServer;
               }
               else if (_blockType == EnumBlockType.OnlyManaged.ToString())
               {
                   allAllowRBtn.Checked = false;
                   managedAllowRBtn.Checked = true;
                   noAllowRBtn.Checked = false;
                   serverHelpTB.Text = _mdmServer;
               }
               else
               {
                   allAllowRBtn.Checked = true;
                   managedAllowRBtn.Checked = false;
                   noAllowRBtn.Checked = false;
               }
            }
            catch (Exception ex)
            {
                // After a failure the controls keep whatever state they had before this call.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        private void LoadConnectionRuleList()
        {
           try
            {
                // On failure _deviceRules stays the empty list SetupData created.
                _deviceRules = _webService.GetDeviceTypeList();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            
        }

        private bool ApplyConnectionSetting2Exchange2010()
        {
            try
            {
                ActiveSyncOrganizationSettingsData accessLevel = new ActiveSyncOrganizationSettingsData();

                // Restricting modes send two requests on the same object, first Block or WhiteList
                // and then always CheckApprovedDeviceList; allow-all sends one.
                if (allAllowRBtn.Checked == true)
                {
                    accessLevel.Access = ActiveSyncOrganizationSettingsData.AccessLevel.Allow;
                    _webService.PushSetActiveSyncOrganizationSettingsRequest(accessLevel, ServerTypes.Exchange);
                }
                else
                {
                    if (noAllowRBtn.Checked == true)
                    {
                        accessLevel.Access = ActiveSyncOrganizationSettingsData.AccessLevel.Block;
                        _webService.PushSetActiveSyncOrganizationSettingsRequest(accessLevel, ServerTypes.Exchange);
                    }
                    else if (managedAllowRBtn.Checked == true)
                    {
                        accessLevel.Access = ActiveSyncOrganizationSettingsData.AccessLevel.OnlyManaged;
                        _webService.PushSetActiveSyncOrganizationSettingsRequest(accessLevel, ServerTypes.Exchange);
                    }

                    accessLevel.Access = ActiveSyncOrganizationSettingsData.AccessLevel.AllowSelected;
                    _webService.PushSetActiveSyncOrganizationSettingsRequest(accessLevel, ServerTypes.Exchange);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                // The first failing request stops the rest, and false is returned after the
                // message.
                return false;
            }
            return true;
        }

        private void GetWhiteListDevices()
        {
            // A new object each call, so AllowedDeviceTypes stays unset for allow-all or an empty
            // list instead of keeping names from an earlier save.
            _uidata = new ActiveSyncDeviceAccessRuleData();
            if (!allAllowRBtn.Checked)
            {
                List<string> enabledList = new List<string>();
                if (_deviceRules.DeviceTypeRules.Count > 0)
                {
                    foreach (ActiveSyncDeviceTypeAccessData deviceRule in _deviceRules.DeviceTypeRules)
                    {
                        // Keeps each enabled name once, in list order: rules A on, A on, B off
                        // give [A].
                        if (!enabledList.Contains(deviceRule.Name) && deviceRule.Enabled)
                        {
                            enabledList.Add(deviceRule.Name);
                        }
                    }
                    _uidata.AllowedDeviceTypes = enabledList.ToArray();
                }
            }
        }

        private bool ApplyConnectionRuleList()
        {
            try
            {
                _webService.PushUpdateActiveSyncDeviceAccessRulesRequest(_uidata, ServerTypes.Exchange);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                return false;
            }
            return true;
        }

        private void deviceTypeChk_CheckedChanged(object sender, EventArgs e)
        {
            Dirty = true;
        }

        private void deviceBtn_Click(object sender, EventArgs e)
        {
            // Add and edit share this handler; the sender's name, compared without case, picks
            // edit mode, and a double-click passes editBtn.
            var editMode = ((sender as Button).Name.ToUpper().Equals("EDITBTN"));

            DeviceTypeForm addDevice = new DeviceTypeForm();

            addDevice.CurrentDeviceList = _deviceRules.DeviceTypeRules;
            if (editMode)
            {
                // Prefills from the current row; a null or false Enabled cell both give not
                // allowed.
                addDevice.CurrentAllowed = devicesGV["deviceEnabled", devicesGV.CurrentRow.Index].Value.Equals(true);
                addDevice.CurrentName = devicesGV["deviceTypeColumn", devicesGV.CurrentRow.Index].Value.ToString();
                addDevice.CurrentDescription = devicesGV["deviceDescriptionColumn", devicesGV.CurrentRow.Index].Value.ToString();
                addDevice.Text = string.Format(_services.GetLocalizedString("Title_EditDeviceTypeFormat"), addDevice.CurrentName);
            }

            if (DialogResult.OK == addDevice.ShowDialog())
            {
                // Edit replaces the row's bound item with a new entry rather than changing it;
                // cancelling leaves the list untouched.
                if(editMode)
                    _deviceRules.DeviceTypeRules.Remove(devicesGV.CurrentRow.DataBoundItem as ActiveSyncDeviceTypeAccessData);

                _deviceRules.DeviceTypeRules.Add(new ActiveSyncDeviceTypeAccessData { Name = addDevice.CurrentName, Description = addDevice.CurrentDescription, Enabled = addDevice.CurrentAllowed });
                // Passing the name re-selects and scrolls to the added or edited entry after
                // sorting.
                SortData(_currentSortMethod, addDevice.CurrentName);
            }
        }

        private void deleteBtn_Click(object sender, EventArgs e)
        {
                // Column 1 is the device name column, shown in the confirmation text.
                if (DialogResult.OK == MessageBox.Show(
                    string.Format(_services.GetLocalizedString("Message_DeleteDeviceType"),
                    devicesGV[1, devicesGV.CurrentRow.Index].Value.ToString()), 
                    _services.GetLocalizedString("Message_DeleteDeviceTypeTitle"), 
                    MessageBoxButtons.OKCancel))
                {
                    _deviceRules.DeviceTypeRules.Remove(devicesGV.CurrentRow.DataBoundItem as ActiveSyncDeviceTypeAccessData);
                    SortData(_currentSortMethod);
                }

        }
       private void devicesGV_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header double-clicks have row index -1 and are ignored.
            if (e.RowIndex >= 0)
                deviceBtn_Click(editBtn, e);
        }

       private void SortData(DeviceTypeColumns Column, string SelectedName = null)
       {
           _currentSortMethod = Column;

           devicesGV.AutoGenerateColumns = false;
           devicesGV.DataSource = typeof(System.Windows.Documents.List);

           // The list is bound only while a restricting mode is chosen and credentials are
           // complete.
           if (!allAllowRBtn.Checked && allAllowRBtn.Enabled && _deviceRules != null)
           {

                //alpahbatize the grid using a stable sort by key
                var keyed = new List<KeyValuePair<string, ActiveSyncDeviceTypeAccessData>>();
                foreach (var item in _deviceRules.DeviceTypeRules)
                    keyed.Add(new KeyValuePair<string, ActiveSyncDeviceTypeAccessData>(Column == DeviceTypeColumns.Name ? item.Name : item.Description + item.Name, item));
                var sorted = keyed.OrderBy(p => p.Key).ToList();

                // Refills the same list instance in key order, so both the grid and the list
                // OnSave sends see the sorted entries.
                _deviceRules.DeviceTypeRules.Clear();
                // Stays 0, selecting the first row, when no name is passed or none matches.
                int index = 0;
                foreach (var item in sorted)
                {
                    _deviceRules.DeviceTypeRules.Add(item.Value);
                    if (SelectedName != null && SelectedName.Equals(item.Value.Name))
                        index = _deviceRules.DeviceTypeRules.Count - 1;
                }

                //refresh the grid.
                devicesGV.DataSource = _deviceRules.DeviceTypeRules;
                if (devicesGV.Rows.Count > index)
                {
                    devicesGV.FirstDisplayedScrollingRowIndex = devicesGV.Rows[index].Index;
                    devicesGV.Refresh();

                    devicesGV.CurrentCell = devicesGV.Rows[index].Cells[0];
                    devicesGV.Rows[index].Selected = true;
                }
                // Every sort while the list is shown marks the page dirty, including the one run
                // during SetupData before Dirty is reset.
                Dirty = true;

            }
            // Edit and delete need a current row and the list shown.
            editBtn.Enabled = deleteBtn.Enabled = (devicesGV.CurrentRow != null && !allAllowRBtn.Checked && allAllowRBtn.Enabled);
            
        }

        private void devicesGV_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Only clicks on the Enabled checkbox column count as an edit.
            if (e.RowIndex >= 0 && e.ColumnIndex == 0)
                Dirty = true;
        }

        private void devicesGV_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Keeps the current row selected across the re-sort by passing its name.
            SortData((DeviceTypeColumns)e.ColumnIndex, devicesGV.CurrentRow != null ? devicesGV["deviceTypeColumn", devicesGV.CurrentRow.Index].Value.ToString() : null);
        }

        private void textBox2_TextChanged(object sender, EventArgs e)
        {
            // Wired to serverHelpTB, so editing the MDM server text marks the page dirty.
            Dirty = true;
        }
    }
}
