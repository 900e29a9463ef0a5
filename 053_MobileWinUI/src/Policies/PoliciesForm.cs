/*
 * Drives the policy dialog. On load it reads the ordered policy list and every available
 * configuration from the mobile web service, then keeps the checkbox list in step with whichever
 * policy is selected. Each policy sits in a PolicyListBoxItem that carries the service record.
 * Ticking or unticking a configuration edits that record's ConfigurationIDs and writes the whole
 * policy back at once. The _initialized flag separates user clicks from check changes made by
 * code, so refreshes never trigger writes. Add, rename, delete and reorder go to the service first
 * and then refresh or adjust the list, and the handlers show exceptions in a message box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Mobile.Public;
using Mobile.WinUI.Framework;
using Mobile.Public.Configurations;
using System.Linq;
using Mobile.WinUI.Policies.Athena;

namespace Mobile.WinUI.Policies
{
    public partial class PoliciesForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Selects which editor the split button's own click opens when both menu entries exist;
        /// General is chosen whenever the first licence check passes.
        /// </summary>
        private enum PAYLOADHANDLERS
        {
            General,
            ThinkPad
        }

        private Mobile.Public.IMobileWebService _webService;
        private Mobile.WinUI.Framework.IMobileServices _services;
        /// <summary>
        /// Holds the label's designer text, used as a composite format with the policy name at {0}
        /// and the description at {1}; it must be read in Init, before the first selection
        /// overwrites the label.
        /// </summary>
        private string _policyFormat { get; set; }

        /// <summary>
        /// Pairs a policy with its service identity; ToString gives the policy name, which is both
        /// what the list box shows and what SelectPolicyName matches on.
        /// </summary>
        private class PolicyListBoxItem
        {
            public PolicyListBoxItem(int id, MobileDevicePolicy policy)
            {
                Identity = id;
                Policy = policy;
            }

            public int Identity { get; set; }
            public MobileDevicePolicy Policy { get; set; }

            public override string ToString()
            {
                return Policy.Name;
            }
        }

        /// <summary>
        /// False while code changes checkboxes, so configLV_ItemChecked ignores those events and
        /// only real user ticks reach the web service.
        /// </summary>
        bool _initialized { get; set; }
        /// <summary>
        /// Localized name and description for the default policy; they are passed to nearly every
        /// service call and shown instead of the stored values when the default policy is selected.
        /// </summary>
        private string _prettyDefaultPolicyName;
        private string _prettyDefaultPolicyDescription;
        /// <summary>
        /// Name to select once loading finishes; null leaves the first policy selected.
        /// </summary>
        private string _policyToSelect;

        /// <summary>
        /// Shared by both constructors: caches the services, then rebuilds the split button's
        /// drop-down from the two licence checks. Entries are added in a fixed order, and the main
        /// click gets its handler from the first check if it passes, otherwise from the second.
        /// </summary>
        private void Init(IMobileServices services)
        {
            _webService = services.GetMobileWSInstance();
            _services = services;

            // Clears the designer-supplied options so only licensed editors are offered.
            this.ConfigurationSplitBtn.PayloadCreators.Items.Clear();
            PAYLOADHANDLERS defaultPayloadHandler;

            if (services.IsMDMLicensed())
            {
                this.ConfigurationSplitBtn.PayloadCreators.Items.Add(services.GetLocalizedString("ContextMenu_ViewSelmelinPayloads"), null, new EventHandler(this.configMgrSelmelinBtn_Click));
                // Wires the button face as well as the menu entry, so clicking the button body
                // opens the same editor.
                this.ConfigurationSplitBtn.Click += new EventHandler(this.configMgrSelmelinBtn_Click);
                defaultPayloadHandler = PAYLOADHANDLERS.General;
            }
            else
            {
                defaultPayloadHandler = PAYLOADHANDLERS.ThinkPad;
            }

            if (services.IsEvritraLicensed())
            {
                this.ConfigurationSplitBtn.PayloadCreators.Items.Add(services.GetLocalizedString("ContextMenu_ViewPayloads"), null, new EventHandler(this.configMgrBtn_Click));
                // Attached only when the first check failed, so the main click never opens two
                // editors one after the other.
                if (PAYLOADHANDLERS.ThinkPad == defaultPayloadHandler)
                {
                    this.ConfigurationSplitBtn.Click += new EventHandler(this.configMgrBtn_Click);
                }
            }

            // The caption comes from the first entry added, which is also the editor the main
            // click opens.
            this.ConfigurationSplitBtn.Text = this.ConfigurationSplitBtn.PayloadCreators.Items[0].Text;

            _policyFormat = PolicyPayloadLbl.Text;
            // Stays false until PoliciesForm_Load completes, so checkbox events during setup are
            // ignored.
            _initialized = false;
        }

        public PoliciesForm(IMobileServices services)
        {
            InitializeComponent();
            Init(services);
        }

        /// <summary>
        /// policyToSelect is only stored here and applied in PoliciesForm_Load, because the list is
        /// still empty at construction.
        /// </summary>
        public PoliciesForm(IMobileServices services, string policyToSelect)
        {
            InitializeComponent();
            Init(services);
            _policyToSelect = policyToSelect;
        }

        /// <summary>
        /// Maps the target enum of an int-tagged configuration to a localized label; Unknown and
        /// any value not listed both get the unknown label.
        /// </summary>
        private string GetTargetedDeviceStringFromEnum(Mobile.Public.Configurations.DeviceConfigInfo.PayloadSource.TargetDevice targetedDeviceEnum)
        {
            string targetedDevice;
            IMobileServices services = MobileServices.GetInstance();
            switch (targetedDeviceEnum)
            {
                case Mobile.Public.Configurations.DeviceConfigInfo.PayloadSource.TargetDevice.General:
                    targetedDevice = services.GetLocalizedString("TargetDevice_General");
                    break;
                case Mobile.Public.Configurations.DeviceConfigInfo.PayloadSource.TargetDevice.ThinkSlate:
                    targetedDevice = services.GetLocalizedString("TargetDevice_ThinkSlate");
                    break;
                case Mobile.Public.Configurations.DeviceConfigInfo.PayloadSource.TargetDevice.All:
                default:
                    targetedDevice = services.GetLocalizedString("TargetDevice_Unknown");
                    break;
            }

            return targetedDevice;
        }

        /// <summary>
        /// Rebuilds configLV from one GetDeviceConfigInformation call: int-tagged entries first,
        /// then string-tagged general payloads. Each row has name, type and target columns, and its
        /// Tag carries the ID that policies store in ConfigurationIDs. Whether that Tag is an int
        /// or a string later decides which service lookups configLV_ItemChecked uses.
        /// </summary>
        private void UpdateConfigList()
        {
            // The wait cursor is restored in finally even when the service call throws; the
            // exception itself still reaches the caller.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                configLV.Items.Clear();
                // Labels are fetched once per refresh rather than once per row.
                string configType_Domain        = _services.GetLocalizedString("ConfigType_Domain");
                string configType_EmailService  = _services.GetLocalizedString("ConfigType_EmailService");
                string configType_Ex2007        = _services.GetLocalizedString("ConfigType_Ex2007");
                string configType_Ex2010        = _services.GetLocalizedString("ConfigType_Ex2010");
                string configType_RootCert      = _services.GetLocalizedString("ConfigType_RootCertificate");
                string configType_UserCert      = _services.GetLocalizedString("ConfigType_UserCertificate");
                string configType_DeviceCtrl    = _services.GetLocalizedString("ConfigType_DeviceControl");
                string configType_Security      = _services.GetLocalizedString("ConfigType_Security");
                string configType_Password      = _services.GetLocalizedString("ConfigType_Password");
                string configType_WifiOpen      = _services.GetLocalizedString("ConfigType_Wifi_OpenNetwork");
                string configType_WifiWep       = _services.GetLocalizedString("ConfigType_Wifi_Wep");
                string configType_WifiWPA2      = _services.GetLocalizedString("ConfigType_Wifi_WPA2");
                string configType_Wifi8021x     = _services.GetLocalizedString("ConfigType_Wifi_8021x");
                string configType_APFilter      = _services.GetLocalizedString("ConfigType_AccessPointFilter");
                string configType_PPTP          = _services.GetLocalizedString("ConfigType_VPN_PPTP");
                string configType_L2TP          = _services.GetLocalizedString("ConfigType_VPN_L2TP");
                string configType_L2TP_IPSecPSK = _services.GetLocalizedString("ConfigType_VPN_L2TP_IPSecPSK");
                string configType_L2TP_IPSecCTR = _services.GetLocalizedString("ConfigType_VPN_L2TP_IPSecCRT");

                DeviceConfigInfo configData = _webService.GetDeviceConfigInformation();

                foreach (EvritraDeviceConfigInfo config in configData.EvritraConfigList)
                {
                    ListViewItem lvItem = configLV.Items.Add(config.Name);

                    // A boxed int; RefreshConfigsAndUsers matches it against the policy's IDs with
                    // Equals, which is true only for an int of the same value.
                    lvItem.Tag = config.Identity;
                    switch (config.ConfigType)
                    {
                        case "ConfigType_Domain":
                            lvItem.SubItems.Add(configType_Domain);
                            break;
                        case "ConfigType_EmailService":
                            lvItem.SubItems.Add(configType_EmailService);
                            break;
                        case "ConfigType_Ex2010":
                            lvItem.SubItems.Add(configType_Ex2010);
                            break;
                        case "ConfigType_Ex2007":
                            lvItem.SubItems.Add(configType_Ex2007);
                            break;
                        case "ConfigType_RootCertificate":
                            lvItem.SubItems.Add(configType_RootCert);
                            break;
                        case "ConfigType_UserCertificate":
                            lvItem.SubItems.Add(configType_UserCert);
                            break;
                        case "ConfigType_DeviceControl":
                            lvItem.SubItems.Add(configType_DeviceCtrl);
                            break;
                        case "ConfigType_Password":
                            lvItem.SubItems.Add(configType_Password);
                            break;
                        case "ConfigType_Security":
                            lvItem.SubItems.Add(configType_Security);
                            break;
                        case "ConfigType_Wifi_OpenNetwork":
                            lvItem.SubItems.Add(configType_WifiOpen);
                            break;
                        case "ConfigType_Wifi_Wep":
                            lvItem.SubItems.Add(configType_WifiWep);
                            break;
                        case "ConfigType_Wifi_WPA2":
                            lvItem.SubItems.Add(configType_WifiWPA2);
                            break;
                        case "ConfigType_Wifi_8021x":
                            lvItem.SubItems.Add(configType_Wifi8021x);
                            break;
                        case "ConfigType_AccessPointFilter":
                            lvItem.SubItems.Add(configType_APFilter);
                            break;
                        case "ConfigType_VPN_L2TP":
                            lvItem.SubItems.Add(configType_L2TP);
                            break;
                        case "ConfigType_VPN_L2TP_IPSecPSK":
                            lvItem.SubItems.Add(configType_L2TP_IPSecPSK);
                            break;
                        case "ConfigType_VPN_L2TP_IPSecCRT":
                            lvItem.SubItems.Add(configType_L2TP_IPSecCTR);
                            break;
                        case "ConfigType_VPN_PPTP":
                            lvItem.SubItems.Add(configType_PPTP);
                            break;
                    }

                    string targetedDevice = GetTargetedDeviceStringFromEnum(config.ConfigDevice);
                    lvItem.SubItems.Add(targetedDevice);
                }

                foreach (GeneralDeviceConfigInfo config in configData.GeneralConfigList)
                {
                    ListViewItem lvItem = configLV.Items.Add(config.PayloadDisplayName);

                    // A string UUID, so general payloads never equal an int ID held in the same
                    // ConfigurationIDs list.
                    lvItem.Tag = config.PayloadUUID;


                    // The payload type becomes a resource key by turning dots into underscores and
                    // lowercasing; for example a type "a.B.c" is looked up as "a_b_c".
                    string dataToAdd = config.PayloadType.Replace('.', '_').ToLower();
                    lvItem.SubItems.Add(_services.GetLocalizedString(dataToAdd));

                    string targetedDevice;
                    // The target comes from the first vendor substring found in that key, tested
                    // in this fixed order; when none matches, the unknown label is used.
                    if (dataToAdd.Contains("apple"))
                    {
                        targetedDevice = _services.GetLocalizedString("TargetDevice_Apple");
                    }
                    else if (dataToAdd.Contains("android"))
                    {
                        targetedDevice = _services.GetLocalizedString("TargetDevice_Android");
                    }
                    else if (dataToAdd.Contains("microsoft"))
                    {
                        targetedDevice = _services.GetLocalizedString("TargetDevice_Microsoft");
                    }
                    else if (dataToAdd.Contains("rim"))
                    {
                        targetedDevice = _services.GetLocalizedString("TargetDevice_RIM");
                    }
                    else
                    {
                         targetedDevice = _services.GetLocalizedString("TargetDevice_Unknown");
                    }
                    lvItem.SubItems.Add(targetedDevice);
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Selects the first item whose name equals policyName exactly, case included; if none
        /// matches, the current selection is left as it was.
        /// </summary>
        private void SelectPolicyName(string policyName)
        {
            foreach (PolicyListBoxItem item in policiesLB.Items)
            {
                if (item.ToString() == policyName)
                {
                    policiesLB.SelectedItem = item;
                    break;
                }
            }
        }

        /// <summary>
        /// Reloads all policies from the service in service order, fetching each one by identity,
        /// then reselects the previous choice by name. Because the match is by name, a renamed
        /// policy is not found here, so the rename handler selects the new name itself.
        /// </summary>
        private void RefreshPolicyList()
        {
            PolicyListBoxItem currentItem = (PolicyListBoxItem)policiesLB.SelectedItem;
            string currentPolicyName = currentItem == null ? null : currentItem.ToString();
            policiesLB.Items.Clear();

            // The order of these identities is the display order, which SwapPolicyRanks changes.
            int[] policyIDs = _webService.GetDevicePolicyIdentities(_prettyDefaultPolicyName, _prettyDefaultPolicyDescription);
            foreach (int id in policyIDs)
            {
                var item = new PolicyListBoxItem(id, _webService.GetDevicePolicy(id, _prettyDefaultPolicyName, _prettyDefaultPolicyDescription, Mobile.Public.Configurations.DeviceConfigInfo.PayloadSource.TargetDevice.All));
                policiesLB.Items.Add(item);
            }

            //restore current selection
            if (currentPolicyName != null)
            {
                SelectPolicyName(currentPolicyName);
            }
        }

        /// <summary>
        /// Order matters: the config list must be filled before a policy is selected, because
        /// selecting runs RefreshConfigsAndUsers to tick that policy's rows.
        /// </summary>
        private void PoliciesForm_Load(object sender, EventArgs e)
        {
            _prettyDefaultPolicyName = _services.GetLocalizedString("Value_PrettyDefaultPolicyName");
            _prettyDefaultPolicyDescription = _services.GetLocalizedString("Value_PrettyDefaultPolicyDescription");

            RefreshPolicyList();
            UpdateConfigList();
            if (policiesLB.Items.Count > 0)
            {
                policiesLB.SelectedIndex = 0;
            }
            // A requested name overrides the default first selection only if it matches an item;
            // otherwise item 0 stays selected.
            if (_policyToSelect != null)
            {
                SelectPolicyName(_policyToSelect);
            }
            _initialized = true;
        }

        /// <summary>
        /// Runs on every selection change, including ones made by SwapImpl, delete and refresh.
        /// Each time, it asks the service for the default policy's ID, sets the button states,
        /// reticks the configurations and rewrites the summary label.
        /// </summary>
        private void policiesLB_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                int defaultPolicyID = _webService.GetDefaultPolicyID(_prettyDefaultPolicyName, _prettyDefaultPolicyDescription);

                // The default policy can be neither renamed nor deleted.
                renamePolicyBtn.Enabled = policiesLB.SelectedIndex != -1 &&
                    ((PolicyListBoxItem)policiesLB.SelectedItem).Identity != defaultPolicyID;

                deletePolicyBtn.Enabled = policiesLB.SelectedIndex != -1 &&
                    ((PolicyListBoxItem)policiesLB.SelectedItem).Identity != defaultPolicyID;

                // With four items, up is enabled at indices 1 and 2 and down at indices 0 and 1,
                // so the last item is never enabled to move either way.
                moveUpBtn.Enabled = policiesLB.SelectedIndex > 0 && policiesLB.SelectedIndex < (policiesLB.Items.Count - 1);
                moveDownBtn.Enabled = policiesLB.SelectedIndex > -1 && policiesLB.SelectedIndex < (policiesLB.Items.Count - 2);
                // With no selection the checkbox list is disabled, so a tick cannot arrive without
                // a policy to apply it to.
                configLV.Enabled = policiesLB.SelectedIndex != -1;

                RefreshConfigsAndUsers();

                if (policiesLB.SelectedIndex != -1)
                {
                    string policyName, policyDescription;
                    // The default policy is shown with the localized pretty name and description;
                    // any other policy uses its stored values, with a localized placeholder when
                    // the description is null or empty.
                    if (defaultPolicyID == (policiesLB.SelectedItem as PolicyListBoxItem).Policy.ID)
                    {
                        policyName = _prettyDefaultPolicyName;
                        policyDescription = _prettyDefaultPolicyDescription;
                    }
                    else
                    {
                        policyDescription = string.IsNullOrEmpty((policiesLB.SelectedItem as PolicyListBoxItem).Policy.Description) ? _services.GetLocalizedString("Title_PolicyDescriptionMissing") : (policiesLB.SelectedItem as PolicyListBoxItem).Policy.Description;
                        policyName = policiesLB.SelectedItem.ToString();
                    }
                    PolicyPayloadLbl.Text = string.Format(_policyFormat, policyName, policyDescription);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Shows the name dialog, adds the policy through the service and keeps the returned ID.
        /// The new item is selected locally before RefreshPolicyList, so the refresh captures its
        /// name and reselects it at its position in service order.
        /// </summary>
        private void addPolicyBtn_Click(object sender, EventArgs e)
        {
            try
            {
                var policyNameForm = new PolicyNameForm(_services, _prettyDefaultPolicyName, _prettyDefaultPolicyDescription);

                if (policyNameForm.ShowDialog(this) == DialogResult.OK)
                {
                    var policy = new Mobile.Public.MobileDevicePolicy
                    {
                        Name = policyNameForm.policyNameTB.Text,
                        Description = policyNameForm.descriptionTB.Text,
                        LastModified = DateTime.Now
                    };

                    policy.ID = _webService.AddDevicePolicy(policy, _prettyDefaultPolicyName, _prettyDefaultPolicyDescription);

                    policiesLB.SelectedIndex = policiesLB.Items.Add(new PolicyListBoxItem(policy.ID, policy));

                    RefreshPolicyList();
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Sets every row's checkbox from the selected policy's ConfigurationIDs, or clears them
        /// all when nothing is selected. _initialized is dropped meanwhile, because each Checked
        /// assignment fires ItemChecked and would otherwise be written back to the service.
        /// </summary>
        private void RefreshConfigsAndUsers()
        {
            _initialized = false;

            if (policiesLB.SelectedIndex == -1)
            {
                foreach (ListViewItem configItem in configLV.Items)
                {
                    configItem.Checked = false;
                }
            }
            else
            {
                var policy = (PolicyListBoxItem)policiesLB.SelectedItem;

                foreach (ListViewItem configItem in configLV.Items)
                {
                    // Cleared first, so a row stays unticked unless one of the policy's IDs equals
                    // its Tag.
                    configItem.Checked = false;
                    foreach (var id in policy.Policy.ConfigurationIDs)
                    {
                        if (id.Equals(configItem.Tag))
                        {
                            configItem.Checked = true;
                            break;
                        }
                    }
                }
            }

            _initialized = true;
        }    

        /// <summary>
        /// Prefills the dialog with the current name and description. After the service rename, the
        /// list is reloaded and the new name selected, because the reload can only restore the old
        /// name.
        /// </summary>
        private void renamePolicyBtn_Click(object sender, EventArgs e)
        {
            try
            {
                var policy = (PolicyListBoxItem)policiesLB.SelectedItem;

                var policyNameForm = new PolicyNameForm(_services, _prettyDefaultPolicyName, _prettyDefaultPolicyDescription, policy.Identity);

                policyNameForm.policyNameTB.Text = policy.Policy.Name;
                policyNameForm.descriptionTB.Text = policy.Policy.Description;

                if (policyNameForm.ShowDialog(this) == DialogResult.OK)
                {
                    _webService.RenameDevicePolicy(policy.Identity, policyNameForm.policyNameTB.Text, policyNameForm.descriptionTB.Text, _prettyDefaultPolicyName, _prettyDefaultPolicyDescription);
                    RefreshPolicyList();
                    SelectPolicyName(policyNameForm.policyNameTB.Text);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Asks for confirmation, then deletes through PolicyDeletion; the item leaves the list
        /// only when that call returns true. The first item is selected afterwards either way,
        /// which refreshes the buttons and checkboxes.
        /// </summary>
        private void deletePolicyBtn_Click(object sender, EventArgs e)
        {
            try
            {
                IMobileServices services = MobileServices.GetInstance();
                var bodyText = String.Format(_services.GetLocalizedString("Message_DeletePolicy"));

                if (services.MessageBox(bodyText, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    var policy = (PolicyListBoxItem)policiesLB.SelectedItem;

                    PolicyDeletion policyDel = new PolicyDeletion(_services);
                    if (policyDel.DeletePolicy(policy.Identity))
                    {
                        policiesLB.Items.RemoveAt(policiesLB.SelectedIndex);
                    }
                    if (policiesLB.Items.Count > 0)
                    {
                        policiesLB.SelectedIndex = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Writes a user's tick or untick to the service. Before adding, it enforces per-type
        /// limits. An int-tagged configuration whose type allows only one per policy is refused if
        /// the policy already holds another of that type. A string-tagged payload is refused once
        /// the policy already has MaxPayloads of its type. A refusal unticks the row, shows a
        /// message and returns before the service is touched.
        /// </summary>
        private void configLV_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (_initialized)
            {
                PolicyListBoxItem addedToPolicyItem = null;
                try
                {
                    PolicyListBoxItem selectedPolicyItem = (PolicyListBoxItem)policiesLB.SelectedItem;
                    if (selectedPolicyItem != null && e.Item.Tag != null)
                    {
                        if (e.Item.Checked)
                        {
                            //possible rule violation!
                            if (e.Item.Tag is Int32)
                            {
                                // configMgr payloads
                                EvritraDeviceConfigInfo newConfigInfo = _webService.GetEvritraDeviceConfigInfo((int)e.Item.Tag);
                                // Only types flagged as single per policy are checked; any other
                                // int-tagged configuration is added without looking at the policy.
                                if (!newConfigInfo.MultipleOfThisTypeAllowedPerPolicy)
                                {
                                    foreach (var id in selectedPolicyItem.Policy.ConfigurationIDs)
                                    {
                                        if (id is Int32)
                                        {
                                            // Skips the row's own ID so a configuration never
                                            // conflicts with itself.
                                            if (!id.Equals(e.Item.Tag))
                                            {
                                                EvritraDeviceConfigInfo foundConfig = _webService.GetEvritraDeviceConfigInfo((int)id);
                                                // Each existing int ID costs one service lookup, and
                                                // the first one with the same ConfigType causes the
                                                // refusal.
                                                if (newConfigInfo.ConfigType == foundConfig.ConfigType)
                                                {
                                                    string caption = _services.GetLocalizedString("Message_DefaultCaption");
                                                    e.Item.Checked = false;
                                                    string dataToUse = _services.GetLocalizedString("Message_ConfigTypeAlreadyInPolicy");
                                                    System.Windows.Forms.MessageBox.Show(string.Format(dataToUse, foundConfig.Name), caption);
                                                    return;  // do not update webservice!
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (e.Item.Tag is string)
                            {
                                // General payloads - we need to track max payloads for each payload type.
                                GeneralDeviceConfigAll newConfigAll = _webService.GetGeneralDeviceConfigAll((string)e.Item.Tag);
                                // A MaxPayloads of -1 skips counting entirely, and 0 shows a
                                // database error message.
                                if (newConfigAll.Details.MaxPayloads != 0)
                                {
                                    if (-1 != newConfigAll.Details.MaxPayloads)
                                    {
                                        // Counts the policy's existing payloads of the same type.
                                        // For example, with MaxPayloads 2 and two already present,
                                        // the count reaches 2 on the second match and the tick is
                                        // refused; with only one present, the count stops at 1 and
                                        // the new payload is added.
                                        int numExistingPayloads = 0;
                                        foreach (var id in selectedPolicyItem.Policy.ConfigurationIDs)
                                        {
                                            if (id is string)
                                            {
                                                GeneralDeviceConfigInfo existingConfig = _webService.GetGeneralDeviceConfigInfo((string)id);
                                                if (newConfigAll.Info.PayloadType.Equals(existingConfig.PayloadType))
                                                {
                                                    numExistingPayloads++;
                                                    if (numExistingPayloads >= newConfigAll.Details.MaxPayloads)
                                                    {
                                                        string caption = _services.GetLocalizedString("Message_DefaultCaption");
                                                        e.Item.Checked = false;
                                                        string dataToUse = _services.GetLocalizedString("Message_ConfigTypeAlreadyInPolicy1");
                                                        System.Windows.Forms.MessageBox.Show(string.Format(dataToUse, _services.GetLocalizedString(newConfigAll.Info.PayloadType.Replace('.', '_').ToLower()), newConfigAll.Details.MaxPayloads, existingConfig.PayloadDisplayName), caption);
                                                        return;  // do not update webservice!
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    System.Windows.Forms.MessageBox.Show("Database error:  Invalid number or payloads.");
                                }
                            }

                            // The cached policy is edited in place and then sent whole, so the
                            // list item and the stored policy hold the same IDs.
                            selectedPolicyItem.Policy.ConfigurationIDs.Add(e.Item.Tag);
                            addedToPolicyItem = selectedPolicyItem;
                        }
                        else
                        {
                            selectedPolicyItem.Policy.ConfigurationIDs.Remove(e.Item.Tag);
                        }

                        _webService.OverwriteDevicePolicy(selectedPolicyItem.Identity, selectedPolicyItem.Policy, _prettyDefaultPolicyName, _prettyDefaultPolicyDescription);
                    }
                }
                catch (Exception ex)
                {
                    // On failure the tick is reverted with _initialized cleared, so the revert
                    // does not re-enter this handler and send another write; the flag is then put
                    // back as it was.
                    if (addedToPolicyItem != null)
                    {
                        addedToPolicyItem.Policy.ConfigurationIDs.Remove(e.Item.Tag);
                    }
                    bool wasInitialized = _initialized;
                    _initialized = false;
                    e.Item.Checked = !e.Item.Checked;
                    _initialized = wasInitialized;

                    System.Windows.Forms.MessageBox.Show(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Opens the general payload editor modally, then makes the service's follow-up call.
        /// Policies, configurations and ticks are reloaded in that order, since the editor may have
        /// added or removed payloads.
        /// </summary>
        private void configMgrSelmelinBtn_Click(object sender, EventArgs e)
        {
            AthenaContainerForm dlg = new AthenaContainerForm(_services);
            dlg.ShowDialog();
            _webService.CheckupOnSelmelin();
            RefreshPolicyList();
            UpdateConfigList();
            RefreshConfigsAndUsers();
        }

        /// <summary>
        /// Runs the same reload sequence after the other configuration editor closes, with failures
        /// caught and shown.
        /// </summary>
        private void configMgrBtn_Click(object sender, EventArgs e)
        {
            try
            {
                ConfigurationsForm config = new ConfigurationsForm(_services);
                config.ShowDialog(this);

                RefreshPolicyList();
                UpdateConfigList();
                RefreshConfigsAndUsers();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Moves the selected policy by direction, -1 for up and +1 for down. The service swaps the
        /// two ranks first, and only if that succeeds are the list entries exchanged and the
        /// selection moved. For example, selected index 2 with -1 swaps with index 1 and selects 1.
        /// Setting SelectedIndex reruns the selection handler, which updates the move buttons.
        /// </summary>
        private void SwapImpl(int direction)
        {
            try
            {
                int toIndex = policiesLB.SelectedIndex + direction;

                PolicyListBoxItem fromItem = (PolicyListBoxItem)policiesLB.SelectedItem;
                PolicyListBoxItem toItem = (PolicyListBoxItem)policiesLB.Items[toIndex];

                _webService.SwapPolicyRanks(fromItem.Identity, toItem.Identity);
                policiesLB.Items[policiesLB.SelectedIndex] = toItem;
                policiesLB.Items[toIndex] = fromItem;
                policiesLB.SelectedIndex = toIndex;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }

        private void moveUpBtn_Click(object sender, EventArgs e)
        {
            SwapImpl(-1);
        }

        private void moveDownBtn_Click(object sender, EventArgs e)
        {
            SwapImpl(1);
        }
    }
}
