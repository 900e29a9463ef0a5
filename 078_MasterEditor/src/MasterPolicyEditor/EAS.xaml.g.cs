#pragma warning disable 1591

namespace MasterPolicyEditor {
    
    
    /// <summary>
    /// EAS
    /// </summary>
    public partial class EAS : System.Windows.Controls.Page {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Controls.Label lblEasHeader;
        
        internal System.Windows.Controls.Label lblEasAcctNameHeader;
        
        internal System.Windows.Controls.TextBlock lblEasAcctNameDesc;
        
        internal System.Windows.Controls.TextBox tbName;
        
        internal System.Windows.Controls.Label lblDescHeader;
        
        internal System.Windows.Controls.TextBlock lblDescDesc;
        
        internal System.Windows.Controls.TextBox tbDesc;
        
        internal System.Windows.Controls.Label lblEasHostHeader;
        
        internal System.Windows.Controls.TextBlock lblEasHostDesc;
        
        internal System.Windows.Controls.TextBox tbEasHost;
        
        internal System.Windows.Controls.CheckBox cbEasSSL;
        
        internal System.Windows.Controls.TextBlock lblEasSSLDesc;
        
        internal System.Windows.Controls.Label lblEasDomainHeader;
        
        internal System.Windows.Controls.TextBlock lblEasDomainDesc;
        
        internal System.Windows.Controls.TextBox tbEasDomain;
        
        internal System.Windows.Controls.Label lblEasUserHeader;
        
        internal System.Windows.Controls.TextBlock lblEasUserDesc;
        
        internal System.Windows.Controls.TextBox tbEasUser;
        
        internal System.Windows.Controls.Label lblEasEmailAddyHeader;
        
        internal System.Windows.Controls.TextBlock lblEasEmailAddyDesc;
        
        internal System.Windows.Controls.TextBox tbEasEmail;
        
        internal System.Windows.Controls.Label lblEasPswdHeader;
        
        internal System.Windows.Controls.TextBlock lblEasPswdDesc;
        
        internal System.Windows.Controls.PasswordBox tbEasPswd;
        
        internal System.Windows.Controls.Label lblEASNumDaysSyncHeader;
        
        internal System.Windows.Controls.TextBlock lblEASNumDaysSyncDesc;
        
        internal System.Windows.Controls.ComboBox comboBoxEasNumPastDaysSync;
        
        internal System.Windows.Controls.Label lblEasCertNameHeader;
        
        internal System.Windows.Controls.ContentControl ccCredentials;
        
        internal System.Windows.Controls.TextBlock lblEasCertNameDesc;
        
        internal System.Windows.Controls.TextBox tbEasCertName;
        
        internal System.Windows.Controls.Button btnAddCert;
        
        internal System.Windows.Controls.Button btnRemoveCert;
        
        internal System.Windows.Controls.Button btnCertDetails;
        
        internal System.Windows.Controls.CheckBox cbEasIncludeCertPassphrase;
        
        internal System.Windows.Controls.TextBlock lblEasIncludeCertPassphraseDesc;
        
        internal ComponentArt.Silverlight.UI.Layout.Window wdwCredPswd;
        
        internal System.Windows.Controls.TextBlock tblckErrorMsg;
        
        internal System.Windows.Controls.PasswordBox pswBox;
        
        internal System.Windows.Controls.PasswordBox pswConfirm;
        
        internal System.Windows.Controls.Button btnWdwCredPswdOK;
        
        internal System.Windows.Controls.Button btnWdwCredPswdCancel;
        
        internal ComponentArt.Silverlight.UI.Layout.Window wdwNotification;
        
        internal System.Windows.Controls.TextBlock tblckNotificationBlock;
        
        internal ComponentArt.Silverlight.UI.Layout.Window wdwDetails;
        
        internal System.Windows.Controls.ListBox lbDetailsList;
        
        internal System.Windows.Controls.TextBlock tbDetails;
        
        internal ComponentArt.Silverlight.UI.Layout.Window wdwPopUp;
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/MasterEditor;component/UI/iOs/EAS.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.lblEasHeader = ((System.Windows.Controls.Label)(this.FindName("lblEasHeader")));
            this.lblEasAcctNameHeader = ((System.Windows.Controls.Label)(this.FindName("lblEasAcctNameHeader")));
            this.lblEasAcctNameDesc = ((System.Windows.Controls.TextBlock)(this.FindName("lblEasAcctNameDesc")));
            this.tbName = ((System.Windows.Controls.TextBox)(this.FindName("tbName")));
            this.lblDescHeader = ((System.Windows.Controls.Label)(this.FindName("lblDescHeader")));
            this.lblDescDesc = ((System.Windows.Controls.TextBlock)(this.FindName("lblDescDesc")));
            this.tbDesc = ((System.Windows.Controls.TextBox)(this.FindName("tbDesc")));
            this.lblEasHostHeader = ((System.Windows.Controls.Label)(this.FindName("lblEasHostHeader")));
            this.lblEasHostDesc = ((System.Windows.Controls.TextBlock)(this.FindName("lblEasHostDesc")));
            this.tbEasHost = ((System.Windows.Controls.TextBox)(this.FindName("tbEasHost")));
            this.cbEasSSL = ((System.Windows.Controls.CheckBox)(this.FindName("cbEasSSL")));
            this.lblEasSSLDesc = ((System.Windows.Controls.TextBlock)(this.FindName("lblEasSSLDesc")));
            this.lblEasDomainHeader = ((System.Windows.Controls.Label)(this.FindName("lblEasDomainHeader")));
            this.lblEasDomainDesc = ((System.Windows.Controls.TextBlock)(this.FindName("lblEasDomainDesc")));
            this.tbEasDomain = ((System.Windows.Controls.TextBox)(this.FindName("tbEasDomain")));
            this.lblEasUserHeader = ((System.Windows.Controls.Label)(this.FindName("lblEasUserHeader")));
            this.lblEasUserDesc = ((System.Windows.Controls.TextBlock)(this.FindName("lblEasUserDesc")));
            this.tbEasUser = ((System.Windows.Controls.TextBox)(this.FindName("tbEasUser")));
            this.lblEasEmailAddyHeader = ((System.Windows.Controls.Label)(this.FindName("lblEasEmailAddyHeader")));
            this.lblEasEmailAddyDesc = ((System.Windows.Controls.TextBlock)(this.FindName("lblEasEmailAddyDesc")));
            this.tbEasEmail = ((System.Windows.Controls.TextBox)(this.FindName("tbEasEmail")));
            this.lblEasPswdHeader = ((System.Windows.Controls.Label)(this.FindName("lblEasPswdHeader")));
            this.lblEasPswdDesc = ((System.Windows.Controls.TextBlock)(this.FindName("lblEasPswdDesc")));
            this.tbEasPswd = ((System.Windows.Controls.PasswordBox)(this.FindName("tbEasPswd")));
            this.lblEASNumDaysSyncHeader = ((System.Windows.Controls.Label)(this.FindName("lblEASNumDaysSyncHeader")));
            this.lblEASNumDaysSyncDesc = ((System.Windows.Controls.TextBlock)(this.FindName("lblEASNumDaysSyncDesc")));
            this.comboBoxEasNumPastDaysSync = ((System.Windows.Controls.ComboBox)(this.FindName("comboBoxEasNumPastDaysSync")));
            this.lblEasCertNameHeader = ((System.Windows.Controls.Label)(this.FindName("lblEasCertNameHeader")));
            this.ccCredentials = ((System.Windows.Controls.ContentControl)(this.FindName("ccCredentials")));
            this.lblEasCertNameDesc = ((System.Windows.Controls.TextBlock)(this.FindName("lblEasCertNameDesc")));
            this.tbEasCertName = ((System.Windows.Controls.TextBox)(this.FindName("tbEasCertName")));
            this.btnAddCert = ((System.Windows.Controls.Button)(this.FindName("btnAddCert")));
            this.btnRemoveCert = ((System.Windows.Controls.Button)(this.FindName("btnRemoveCert")));
            this.btnCertDetails = ((System.Windows.Controls.Button)(this.FindName("btnCertDetails")));
            this.cbEasIncludeCertPassphrase = ((System.Windows.Controls.CheckBox)(this.FindName("cbEasIncludeCertPassphrase")));
            this.lblEasIncludeCertPassphraseDesc = ((System.Windows.Controls.TextBlock)(this.FindName("lblEasIncludeCertPassphraseDesc")));
            this.wdwCredPswd = ((ComponentArt.Silverlight.UI.Layout.Window)(this.FindName("wdwCredPswd")));
            this.tblckErrorMsg = ((System.Windows.Controls.TextBlock)(this.FindName("tblckErrorMsg")));
            this.pswBox = ((System.Windows.Controls.PasswordBox)(this.FindName("pswBox")));
            this.pswConfirm = ((System.Windows.Controls.PasswordBox)(this.FindName("pswConfirm")));
            this.btnWdwCredPswdOK = ((System.Windows.Controls.Button)(this.FindName("btnWdwCredPswdOK")));
            this.btnWdwCredPswdCancel = ((System.Windows.Controls.Button)(this.FindName("btnWdwCredPswdCancel")));
            this.wdwNotification = ((ComponentArt.Silverlight.UI.Layout.Window)(this.FindName("wdwNotification")));
            this.tblckNotificationBlock = ((System.Windows.Controls.TextBlock)(this.FindName("tblckNotificationBlock")));
            this.wdwDetails = ((ComponentArt.Silverlight.UI.Layout.Window)(this.FindName("wdwDetails")));
            this.lbDetailsList = ((System.Windows.Controls.ListBox)(this.FindName("lbDetailsList")));
            this.tbDetails = ((System.Windows.Controls.TextBlock)(this.FindName("tbDetails")));
            this.wdwPopUp = ((ComponentArt.Silverlight.UI.Layout.Window)(this.FindName("wdwPopUp")));
        }
    }
}

#pragma warning restore 1591
