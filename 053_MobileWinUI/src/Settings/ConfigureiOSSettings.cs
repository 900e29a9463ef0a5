/*
 * Shows and edits the iOS profile delivery settings that the mobile web service returns: whether
 * users may remove profiles, an optional removal password, and the root, signing and encryption
 * certificate choices. Initialize must run first to set the services and tree node. SetupData then
 * loads settings 0 into the controls and fills each certificate combo box with a none entry plus
 * the payloads the service lists. Control events either run UpdateUI or set Dirty, whose setter
 * reports the state to the stored dirty handler. OnSave rebuilds an iOSSettings from the controls
 * and sends it only when Dirty is set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Mobile.Public;
using Mobile.Public.Configurations;
using Mobile.Public.IOSSettings;
using Mobile.Public.Profiles;
using Mobile.WinUI.Framework;
using Mobile.WinUI.Policies;
using Mobile.WinUI.Policies.Athena;

namespace Mobile.WinUI.Settings
{
    public partial class ConfigureiOSSettings : UserControl, IMobileConfigurationPage

    {
        /// <summary>
        /// Combo box item that pairs a certificate payload UUID with its label; ToString supplies
        /// the text the combo box shows and sorts by.
        /// </summary>
        private class PayloadInfo
        {
            public string UUID { get; set; }
            public string DisplayName { get; set; }
            public override string ToString()
            {
                return DisplayName;
            }
        }

        #region Member Variables
        IMobileServices _services;
        TreeNode _node;
        iOSSettings _iosSettings;
        /// <summary>
        /// Set by any edit and cleared after a load or a save; writing it through Dirty also
        /// notifies _dirtyHandler.
        /// </summary>
        bool _dirty;
        /// <summary>
        /// False until SetupData has filled the controls, so UpdateUI ignores the change events
        /// fired while they are filled.
        /// </summary>
        bool _initialized;
        Configure_Dialog.DirtyHandler _dirtyHandler;
        #endregion

        #region Public Properties
        public TreeNode Node
        {
            get { return _node; }
        }
        public string DisplayName
        {
            get { return _services.GetLocalizedString( "TreeNode_iOS" ); }
        }

        public bool Dirty
        {
            get { return _dirty; }
            set
            {
                _dirty = value;
                if ( _dirtyHandler != null )
                {
                    _dirtyHandler.Invoke( new object(), new Configure_Dialog.DirtyComponentEventArgs { Component = ToString(), CurrentState = value } );
                }
            }
        }

        public bool DataSetup
        {
            get { return _initialized; }
        }
        #endregion

        #region Constructor
        public ConfigureiOSSettings( )
        {
            InitializeComponent( );
            rootCertCB.SelectedIndexChanged += rootCertCB_Click;
        }
        #endregion

        #region Interface Implementation
        /// <summary>
        /// Must be called before DisplayName, Node or SetupData, since each of them relies on
        /// _services or _node.
        /// </summary>
        public void Initialize( IMobileServices mobileServices )
        {
            _services = mobileServices;
            _node = new TreeNode( DisplayName );
            _node.Tag = this; // store myself as the tag
        }


        /// <summary>
        /// Searches from the last item down to index 1 for the payload with the given UUID and
        /// returns its index. When nothing matches, the loop ends with i at 0, so 0 is returned.
        /// Example: with three items and a match only at index 2, the loop stops at i = 2.
        /// </summary>
        int FindCert( ComboBox.ObjectCollection certs, string uuid )
        {
            int i = certs.Count - 1;
            for ( ; i > 0; i-- )
            {
                if ( ( certs[i] as PayloadInfo ).UUID.Equals( uuid ) )
                    break;
            }

            return i;
        }

        /// <summary>
        /// Appends one item for each root certificate payload the web service returns; the signing
        /// and encryption variants below do the same for their own payload types.
        /// </summary>
        private void GetRootCertOptions( )
        {
            List<GeneralDeviceConfigInfo> lst = _services.GetMobileWSInstance().GetCertificatePayloads( CertificatePayloadTypes.PayloadType.ROOT );
            foreach ( GeneralDeviceConfigInfo gdc in lst )
            {
                rootCertCB.Items.Add( new PayloadInfo { DisplayName = gdc.PayloadDisplayName, UUID = gdc.PayloadUUID } );
            }
        }

        private void GetSignCertOptions( )
        {
            List<GeneralDeviceConfigInfo> lst = _services.GetMobileWSInstance().GetCertificatePayloads( CertificatePayloadTypes.PayloadType.PKCS12 );
            foreach ( GeneralDeviceConfigInfo gdc in lst )
            {
                signCertCB.Items.Add( new PayloadInfo { DisplayName = gdc.PayloadDisplayName, UUID = gdc.PayloadUUID } ); ;
            }
        }

        private void GetEncryptCertOptions( )
        {
            List<GeneralDeviceConfigInfo> lst = _services.GetMobileWSInstance().GetCertificatePayloads( CertificatePayloadTypes.PayloadType.PKCS1 );
            foreach ( GeneralDeviceConfigInfo gdc in lst )
            {
                encryptCertCB.Items.Add( new PayloadInfo { DisplayName = gdc.PayloadDisplayName, UUID = gdc.PayloadUUID } );
            }
        }

        /// <summary>
        /// Chooses the payload list and the stored UUID by the combo box's Name, then selects the
        /// stored certificate, or index 0 when no UUID is stored. An unknown name gets only the
        /// none entry, with index 0 selected.
        /// </summary>
        void SetupCertCombobox( ComboBox certCB )
        {
            // initialize with a "none selected" entry
            certCB.Items.Add( new PayloadInfo { DisplayName = _services.GetLocalizedString( "CB_None_Selected_Item" ), UUID = null } );

            string uuid;
            switch ( certCB.Name )
            {
                case "rootCertCB":
                    {
                        GetRootCertOptions( );
                        uuid = _iosSettings.RootCertUUID;
                    }
                    break;
                case "signCertCB":
                    {
                        GetSignCertOptions( );
                        uuid = _iosSettings.SigningCertUUID;
                    }
                    break;
                case "encryptCertCB":
                    {
                        GetEncryptCertOptions( );
                        uuid = _iosSettings.EncryptionCertUUID;
                    }
                    break;
                default:
                    uuid = string.Empty;
                    break;
            }

            certCB.SelectedIndex = string.IsNullOrEmpty( uuid ) ? 0 : FindCert( certCB.Items, uuid );
        }

        /// <summary>
        /// Reloads every control from the stored settings. Filling the controls fires their change
        /// events, which set Dirty, so the handler is stored only at the end and _dirty is reset;
        /// loading therefore is not reported as an edit.
        /// </summary>
        public void SetupData( Configure_Dialog.DirtyHandler dirtyHandler )
        {
            // remove in case we have come back here after going to setup cert profiles
            signCertCB.Items.Clear( );
            encryptCertCB.Items.Clear( );
            rootCertCB.Items.Clear( );
            _initialized = false;



            // Settings are always read with argument 0.
            _iosSettings = _services.GetMobileWSInstance( ).GetIOSSettings( 0 );
            password.Text = _iosSettings.Password;
            passwordChk.Checked = _iosSettings.RequirePassword;
            userRemoveChk.Checked = _iosSettings.UserRemovable;

            // The encryption box is filled before the signing box because selecting a signing
            // entry runs CertSignCB_SelectedIndexChanged. That handler enables or disables the
            // encryption box and resets it to index 0 when signing is below index 1.
            SetupCertCombobox( encryptCertCB );
            
            SetupCertCombobox( signCertCB );

            SetupCertCombobox( rootCertCB );

            // UpdateUI applies the password rules to the loaded values; it also sets Dirty, which
            // is cleared two lines later.
            _initialized = true;
            UpdateUI( );

            _dirty = false;
            _dirtyHandler = dirtyHandler;
        }

        /// <summary>
        /// Writes only when something changed. DoEncrypt and DoSign are true when the matching
        /// combo box has an item past index 0 selected, and the three UUIDs come from the selected
        /// PayloadInfo items.
        /// </summary>
        public void OnSave()
        {
            if (Dirty)
            {
                _iosSettings = new iOSSettings( ) { 
                                                   DoEncrypt    = (encryptCertCB.SelectedIndex > 0),
                                                   DoSign       = (signCertCB.SelectedIndex > 0),
                                                   Name         = null,
                                                   Password     = password.Text,
                                                   RequirePassword = passwordChk.Checked,
                                                   UserRemovable= userRemoveChk.Checked,
                                                   RootCertUUID = (rootCertCB.SelectedItem as PayloadInfo).UUID,
                                                   SigningCertUUID = (signCertCB.SelectedItem as PayloadInfo).UUID,
                                                   EncryptionCertUUID = (encryptCertCB.SelectedItem as PayloadInfo).UUID,
                                                };

                _services.GetMobileWSInstance( ).UpdateIOSSettings( _iosSettings );
            }

            // Cleared through the property so the dirty handler learns that the page is saved,
            // even when nothing was written.
            Dirty = false;
        }

        public void OnCancel()
        {
        }

        public bool OnTest()
        {
            return true;
        }

        #endregion

        #region Settings Page Children
        public IMobileConfigurationPage[] GetChildPages()
        {
            return null;
        }

        public int GetChildPagesCount()
        {
            return 0;
        }
        #endregion

        #region UI Methods


        /// <summary>
        /// Keeps the password controls consistent: the password checkbox is usable only while
        /// profiles are user removable, and the password box only while that checkbox is also
        /// checked; each disabled control is cleared. Clearing passwordChk raises its
        /// CheckedChanged, which runs this method again with the new state.
        /// </summary>
        void UpdateUI()
        {
            if ( _initialized )
            {
                Dirty = true;

                if (userRemoveChk.Checked)
                {
                    passwordChk.Enabled = true;
                    if (passwordChk.Checked)
                    {
                        password.Enabled = true;
                    }
                    else
                    {
                        password.Enabled = false;
                        password.Text = string.Empty;
                    }
                }
                else
                {
                    passwordChk.Enabled = false;
                    passwordChk.Checked = false;
                    password.Text = string.Empty;
                    password.Enabled = false;
                }
            }
        }

        #endregion

        #region UI Event Handlers

        private void passwordChk_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void userRemoveChk_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void password_TextChanged(object sender, EventArgs e)
        {
            Dirty = true;
        }

        private void signProfileChk_CheckedChanged(object sender, EventArgs e)
        {
            Dirty = true;
        }

        private void encryptChk_CheckedChanged(object sender, EventArgs e)
        {
            Dirty = true;
        }

        /// <summary>
        /// Encryption can be chosen only with a signing certificate. An index below 1 on the
        /// signing box disables the encryption box and its label and resets encryption to index 0.
        /// </summary>
        private void CertSignCB_SelectedIndexChanged(object sender, EventArgs e)
        {
            Dirty = true;
            encryptionLbl.Enabled = encryptCertCB.Enabled = ( signCertCB.SelectedIndex > 0 );
            if ( signCertCB.SelectedIndex < 1 )
            {
                encryptCertCB.SelectedIndex = 0;
            }
        }

        private void CertEncryptCB_SelectedIndexChanged(object sender, EventArgs e)
        {
            Dirty = true;
        }


        /// <summary>
        /// The root certificate box is wired to Click and to SelectedIndexChanged, so opening it
        /// or changing its selection counts as an edit.
        /// </summary>
        private void rootCertCB_Click(object sender, EventArgs e)
        {
            Dirty = true;
        }

        #endregion

        /// <summary>
        /// Opens the payload editor modally, then asks the service to refresh and reloads the page,
        /// so the certificate lists show any payloads added or removed there.
        /// </summary>
        private void payloadBtn_Click( object sender, EventArgs e )
        {
            AthenaContainerForm af = new AthenaContainerForm( _services );
            af.ShowDialog( );
            af.Dispose( );

            // we now need to refresh
            _services.GetMobileWSInstance( ).CheckupOnSelmelin( );

            Configure_Dialog.DirtyHandler saveHandler = _dirtyHandler; // save this off, since resetting the data will clear it
            _dirtyHandler = null;   // clear stored copy of Dirty Handler to make sure that we do not fires things off

            // Cleared directly rather than through Dirty, so no notification fires before
            // SetupData restores the handler.
            _dirty = false;


            SetupData( saveHandler );
        }

        /// <summary>
        /// Checking the box shows the password as plain text; unchecking it masks the password
        /// again.
        /// </summary>
        private void showCharactersChk_CheckedChanged( object sender, EventArgs e )
        {
            password.UseSystemPasswordChar = !( sender as CheckBox ).Checked;
        }
    }
}
