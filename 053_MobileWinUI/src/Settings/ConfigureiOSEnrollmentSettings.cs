/*
 * Loads the one enrollment profile from the mobile web service into the page's fields, tracks
 * edits through Dirty, and on save writes the profile and its checked configuration items back.
 * Initialize must run before SetupData, because DisplayName and every service call read _services.
 * SetupData fills the credential combo before the payload list, because the list leaves out
 * whichever credential is selected. While SetupData fills the controls, _initialized stays false,
 * so the change handlers skip their payload work and limit checks. Dirty changes go to the handler
 * passed to SetupData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Mobile.WinUI.Framework;
using Mobile.Public.Configurations;

namespace Mobile.WinUI.Settings
{
    public partial class ConfigureiOSEnrollmentSettings : UserControl, IMobileConfigurationPage
    {
        /// <summary>
        /// Combo entry that pairs a payload UUID with its display text; ToString supplies the text
        /// the combo shows and sorts by.
        /// </summary>
        private class PayloadInfo
        {
            public string UUID { get; set; }
            public string DisplayName { get; set; }

            public override string ToString()
            {
                return this.DisplayName;
            }
        }

        #region IMobileConfigurationPage Members

        private IMobileServices _services;
        private TreeNode _node;
        private Mobile.Public.Profiles.iOSEnrollmentSettings _enrollmentSettings;
        private bool _dirty = false;
        private bool _initialized = false;
        /// <summary>
        /// Set only at the end of SetupData; while it is null, Dirty assignments notify no one.
        /// </summary>
        private Configure_Dialog.DirtyHandler _dirtyHandler;

        public TreeNode Node
        {
            get { return this._node; }
        }

        public string DisplayName
        {
            get { return _services.GetLocalizedString("TreeNode_MDMSettings"); }
        }

        /// <summary>
        /// The setter calls the handler on every assignment, even when the value is unchanged,
        /// passing this page's ToString and the new state.
        /// </summary>
        public bool Dirty
        {
            get
            {
                return this._dirty;
            }
            set
            {
                this._dirty = value;
                if (_dirtyHandler != null)
                {
                    _dirtyHandler(new object(),
                        new Configure_Dialog.DirtyComponentEventArgs() {Component = this.ToString(), CurrentState = value});
                }
            }
        }

        public bool DataSetup
        {
            get { return this._initialized; }
        }

        #endregion

        public ConfigureiOSEnrollmentSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must run before DisplayName is read, since that needs _services; the node's Tag points
        /// back at this page.
        /// </summary>
        public void Initialize(IMobileServices mobileServices)
        {
            this._services = mobileServices;
            this._node = new TreeNode(DisplayName);
            this._node.Tag = this;
        }

        /// <summary>
        /// Rebuilds both lists from the service and overwrites the controls with the stored
        /// profile. Setting the text boxes fires TB_TextChanged and sets _dirty, which is why
        /// _dirty is cleared near the end.
        /// </summary>
        public void SetupData(Configure_Dialog.DirtyHandler dirtyHandler)
        {
            cryptoCredentialCB.Items.Clear();
            payloadItemsCLB.Items.Clear();
            bool firstTimeSetup = false;
            _enrollmentSettings = _services.GetMobileWSInstance().GetIOSEnrollmentSettings(0);
            // An empty name, description or organization gets a localized default and marks the
            // page dirty so the default gets saved; a new profile with no name ends with Dirty
            // true.
            if (string.IsNullOrEmpty(_enrollmentSettings.Name))
            {
                _enrollmentSettings.Name =
                    _services.GetLocalizedString("IOS_Enrollment_Default_Name");
                firstTimeSetup = true;
            }

            if (string.IsNullOrEmpty(_enrollmentSettings.Description))
            {
                _enrollmentSettings.Description =
                    _services.GetLocalizedString("IOS_Enrollment_Default_Description");
                firstTimeSetup = true;
            }

            if (string.IsNullOrEmpty(_enrollmentSettings.Organization))
            {
                _enrollmentSettings.Organization =
                    _services.GetLocalizedString("IOS_Enrollment_Default_Organization");
                firstTimeSetup = true;
            }

            profileNameTB.Text = _enrollmentSettings.Name;
            descriptionTB.Text = _enrollmentSettings.Description;
            organizationTB.Text = _enrollmentSettings.Organization;
            // When no subject is stored, the box shows a localized prompt that is not copied into
            // _enrollmentSettings; OnSave saves an empty subject while the box still holds it.
            pushCertSubjectTB.Text = string.IsNullOrEmpty(_enrollmentSettings.PushCertSubject)
                ? _services.GetLocalizedString("IOS_Enrollment_Default_PushCertPrompt")
                : _enrollmentSettings.PushCertSubject;
            developmentChk.Checked = _enrollmentSettings.UseDevAPNS;
            cryptoCredentialCB.Items.Add(new PayloadInfo()
            {
                DisplayName = _services.GetLocalizedString("CB_None_Selected_Item"),
                UUID = String.Empty
            });
            List<GeneralDeviceConfigInfo> availcerts = _services.GetMobileWSInstance()
                .GetCertificatePayloads(Mobile.Public.Profiles.CertificatePayloadTypes.PayloadType.ENROLLMENT);
            // Index 0 is set while None is the only entry, so None is selected whatever the sort
            // order; the index-changed handler this fires only sets Dirty, because _initialized is
            // false.
            cryptoCredentialCB.SelectedIndex = 0;

            foreach (GeneralDeviceConfigInfo cert in availcerts)
            {
                cryptoCredentialCB.Items.Add(new PayloadInfo()
                {
                    DisplayName = cert.PayloadDisplayName,
                    UUID = cert.PayloadUUID
                });
            }
            // Selects the stored credential by UUID; a stored empty UUID matches the None entry,
            // and with no match None stays selected.
            foreach (PayloadInfo cert in cryptoCredentialCB.Items)
            {
                if (cert.UUID.Equals(_enrollmentSettings.CryptoCredentialUUID))
                {
                    cryptoCredentialCB.SelectedItem = cert;
                    break;
                }
            }             
            // Must follow the credential selection, since SetupPayloadList omits the selected
            // credential. _initialized is set only afterwards, so the SetItemChecked calls there
            // skip the limit check in payloadItemsCLB_ItemCheck.
            this.SetupPayloadList();
            this._initialized = true;
            this._dirty = false;
            this._dirtyHandler = dirtyHandler;
            // With _dirty cleared and the handler stored, this reports true only when defaults
            // were filled in above.
            Dirty = firstTimeSetup;
        }

        /// <summary>
        /// Adds every iOS payload except the selected credential, then checks the items the service
        /// lists for this profile; a saved UUID missing from the list is skipped.
        /// </summary>
        private void SetupPayloadList()
        {
            List<GeneralDeviceConfigInfo> availpayloads = _services.GetMobileWSInstance().GetiOSPayloads(true);
            foreach (GeneralDeviceConfigInfo payload in availpayloads)
            {
                if (!(cryptoCredentialCB.SelectedItem as PayloadInfo).UUID.Equals(payload.PayloadUUID))
                {
                    payloadItemsCLB.Items.Add(payload);
                }
            }
            List<string> payloads = _services.GetMobileWSInstance().GetEnrollmentPayloads(_enrollmentSettings.ID);
            foreach (string UUID in payloads)
            {
                for (int i = 0; i < payloadItemsCLB.Items.Count; i++)
                {
                    if ((payloadItemsCLB.Items[i] as GeneralDeviceConfigInfo).PayloadUUID.Equals(UUID))
                    {
                        payloadItemsCLB.SetItemChecked(i, true);
                        break;
                    }
                }
            }  
			       
        }

        /// <summary>
        /// UUIDs of the checked items in list order; empty when nothing is checked.
        /// </summary>
        private List<string> GetPayloads()
        {
            List<string> UUIDS = new List<string>();
            for (int i = 0; i < payloadItemsCLB.Items.Count; i++)
            {
                if (payloadItemsCLB.GetItemChecked(i).Equals(true))
                {
                    UUIDS.Add((payloadItemsCLB.Items[i] as GeneralDeviceConfigInfo).PayloadUUID);
                }
            }
            return UUIDS;
        }

        /// <summary>
        /// Saves only when Dirty, building a fresh object from the controls with ID 0 and an empty
        /// Payloads list; the checked items go through the separate UpdateEnrollmentPayloads call.
        /// A SelectedIndex of -1 saves an empty credential UUID.
        /// </summary>
        public void OnSave()
        {
            if (Dirty)
            {
                _enrollmentSettings
                    = new Mobile.Public.Profiles.iOSEnrollmentSettings()
                          {
                              ID = 0,
                              Name = profileNameTB.Text,
                              Description = descriptionTB.Text,
                              Organization = organizationTB.Text,
                              PushCertSubject = pushCertSubjectTB.Text == _services.GetLocalizedString("IOS_Enrollment_Default_PushCertPrompt") ? String.Empty : pushCertSubjectTB.Text,
                              UseDevAPNS = developmentChk.Checked,
                              CryptoCredentialUUID = cryptoCredentialCB.SelectedIndex != -1 ? (cryptoCredentialCB.SelectedItem as PayloadInfo).UUID : String.Empty,
                              Payloads = new List<GeneralDeviceConfigInfo>()
                          };
                _services.GetMobileWSInstance().UpdateIOSEnrollmentSettings(_enrollmentSettings);
                _services.GetMobileWSInstance().UpdateEnrollmentPayloads(GetPayloads());
            }
            Dirty = false;
        }

        public void OnCancel()
        {
        }

        public bool OnTest()
        {
            return true;
        }

        public IMobileConfigurationPage[] GetChildPages()
        {
            return null;
        }

        public int GetChildPagesCount()
        {
            return 0;
        }

        #region Change Detection

        private void TB_TextChanged(object sender, EventArgs e)
        {
            Dirty = true;
        }

        /// <summary>
        /// True when ID equals any combo entry's UUID; an empty or null ID gives false, so the None
        /// entry never matches.
        /// </summary>
        private bool InCredentialsCB(string ID)
        {
            if (!String.IsNullOrEmpty(ID))
            {
                foreach (PayloadInfo cert in cryptoCredentialCB.Items)
                {
                    if (cert.UUID.Equals(ID))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        private bool InPayloadList(string ID)
        {
            if (!String.IsNullOrEmpty(ID))
            {
                foreach (GeneralDeviceConfigInfo payload in payloadItemsCLB.Items)
                {
                    if (payload.PayloadUUID.Equals(ID))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// After loading, every iOS payload that is also a credential is added back unchecked if
        /// missing, then the entry for the new selection is removed. Example: switching from
        /// credential A to B puts A back in the list and takes B out. Dirty is set even during
        /// loading.
        /// </summary>
        private void cryptoCredentialCB_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this._initialized)
            {
                List<GeneralDeviceConfigInfo> availpayloads = _services.GetMobileWSInstance().GetiOSPayloads(true);
                foreach (GeneralDeviceConfigInfo payload in availpayloads)
                {
                    if (InCredentialsCB(payload.PayloadUUID))
                    {
                        if (!InPayloadList(payload.PayloadUUID))
                        {
                            payloadItemsCLB.Items.Add(payload, false);
                        }                       
						for (int x = 0; x < payloadItemsCLB.Items.Count; x++)
						{
							if ((payloadItemsCLB.Items[x] as GeneralDeviceConfigInfo).PayloadUUID.Equals((cryptoCredentialCB.SelectedItem as PayloadInfo).UUID))
							{
								payloadItemsCLB.Items.RemoveAt(x);
								break;
							}
						}
					}
                }
            }
            Dirty = true;
        }

        private void developmentChk_CheckedChanged(object sender, EventArgs e)
        {
            Dirty = true;
        }

        #endregion

        #region Payload Handling

        /// <summary>
        /// Opens the payload editor modally, calls CheckupOnSelmelin, then reloads so changed
        /// payloads appear. The handler is kept while _initialized, _dirtyHandler and _dirty are
        /// cleared, so the events SetupData fires skip the payload work and report nothing; unsaved
        /// edits on this page are replaced by the service's values.
        /// </summary>
        private void payloadBtn_Click(object sender, EventArgs e)
        {
            Mobile.WinUI.Policies.Athena.AthenaContainerForm AthenaForm = new Mobile.WinUI.Policies.Athena.AthenaContainerForm(_services);
            AthenaForm.ShowDialog();
            AthenaForm.Dispose();
            _services.GetMobileWSInstance().CheckupOnSelmelin();
            Configure_Dialog.DirtyHandler oldDirtyHand = _dirtyHandler;
            this._initialized = false;
            this._dirtyHandler = null;
            this._dirty = false;
            this.SetupData(oldDirtyHand);
        }

        /// <summary>
        /// ItemCheck fires before the state changes, so CheckedItems does not yet hold the item
        /// being checked; that item is read from SelectedItem. MaxPayloads of -1 skips the limit
        /// check, and 0 only shows an error message.
        /// </summary>
        private void payloadItemsCLB_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (this._initialized)
            {
                if (e.NewValue == CheckState.Checked)
                {
                    Mobile.Public.IMobileWebService MWS = _services.GetMobileWSInstance();
                    GeneralDeviceConfigAll newPayloadDetails =
                        _services.GetMobileWSInstance().GetGeneralDeviceConfigAll(((GeneralDeviceConfigInfo)((ListBox)sender).SelectedItem).PayloadUUID);
                    if (newPayloadDetails.Details.MaxPayloads != 0)
                    {
                        if (-1 != newPayloadDetails.Details.MaxPayloads)
                        {
                            // Counts checked items of the same type, fetching each from the
                            // service. Example: MaxPayloads 1 and one checked item of that type
                            // gives typeMatch 1, which reaches the cap, so NewValue is set back to
                            // Unchecked and Dirty is left unchanged.
                            int typeMatch = 0;
                            foreach (GeneralDeviceConfigInfo checkedItem in payloadItemsCLB.CheckedItems)
                            {
                                GeneralDeviceConfigInfo payloadInfo = MWS.GetGeneralDeviceConfigInfo(checkedItem.PayloadUUID);
                                if (newPayloadDetails.Info.PayloadType.Equals(payloadInfo.PayloadType))
                                {
                                    typeMatch++;
                                    if (typeMatch >= newPayloadDetails.Details.MaxPayloads)
                                    {
                                        string header = _services.GetLocalizedString("Message_DefaultCaption");
                                        string bodyFormat = _services.GetLocalizedString("Message_ConfigTypeAlreadyInPolicy1");
                                        // The localized key for the type name is the payload type
                                        // lowercased, with dots turned into underscores.
                                        MessageBox.Show(string.Format(bodyFormat,
                                            _services.GetLocalizedString(newPayloadDetails.Info.PayloadType.Replace('.', '_').ToLower()),
                                            newPayloadDetails.Details.MaxPayloads,
                                            payloadInfo.PayloadDisplayName), header);
                                        e.NewValue = CheckState.Unchecked;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("Database error:  Invalid number of payloads");
                    }
                }
                Dirty = true;
            }
        }

        #endregion
    }
}
