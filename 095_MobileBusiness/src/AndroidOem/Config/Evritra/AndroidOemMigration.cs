using System;
using System.Xml.Serialization;
using Mobile.Business.Database;
using System.Xml;
using Mobile.Diagnostics;
using System.DirectoryServices.AccountManagement;
using Interop.DRMANAPILib;

namespace Mobile.Business.AndroidOem.Config.Evritra
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class use8021xsettingstype
    {
        
        private string eAPTypeField;

        private string phase2Field;

        private credentialstype useCredentialsField;

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string EAPType
        {
            get
            {
                return this.eAPTypeField;
            }
            set
            {
                this.eAPTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Phase2
        {
            get
            {
                return this.phase2Field;
            }
            set
            {
                this.phase2Field = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public credentialstype UseCredentials
        {
            get
            {
                return this.useCredentialsField;
            }
            set
            {
                this.useCredentialsField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class wepkeystype
    {
        
        private int defaultKeyIndexField;

        private string key1Field;

        private string key2Field;

        private string key3Field;

        private string key4Field;

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int DefaultKeyIndex
        {
            get
            {
                return this.defaultKeyIndexField;
            }
            set
            {
                this.defaultKeyIndexField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string key1
        {
            get
            {
                return this.key1Field;
            }
            set
            {
                this.key1Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string key2
        {
            get
            {
                return this.key2Field;
            }
            set
            {
                this.key2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string key3
        {
            get
            {
                return this.key3Field;
            }
            set
            {
                this.key3Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string key4
        {
            get
            {
                return this.key4Field;
            }
            set
            {
                this.key4Field = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ssidtype
    {
        private ssidtypestype typeField;

        private string valueField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ssidtypestype type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class wirelessprofiletype
    {
        
        private string nameField;

        private ssidtype sSIDField;

        private string bSSIDField;

        private networktypestype networktypeField;

        private bool networktypeFieldSpecified;

        private authenticationalgorthimtype authenticationAlgorithmField;

        private bool authenticationAlgorithmFieldSpecified;

        private keymgmttype keymgmtField;

        private pairwiseciphertype pairwiseCipherField;

        private bool pairwiseCipherFieldSpecified;

        private groupciphertype groupCipherField;

        private bool groupCipherFieldSpecified;

        private wepkeystype wEPKeysField;

        private string presharedkeyField;

        private protocoltype protocolField;

        private bool protocolFieldSpecified;

        private statustype statusField;

        private use8021xsettingstype use8021XSettingsField;

        private proxytype proxyField;

        private int priorityField;

        private string versionField;

        private wirelessnetworktype typeField;

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ssidtype SSID
        {
            get
            {
                return this.sSIDField;
            }
            set
            {
                this.sSIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string BSSID
        {
            get
            {
                return this.bSSIDField;
            }
            set
            {
                this.bSSIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public networktypestype networktype
        {
            get
            {
                return this.networktypeField;
            }
            set
            {
                this.networktypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool networktypeSpecified
        {
            get
            {
                return this.networktypeFieldSpecified;
            }
            set
            {
                this.networktypeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public authenticationalgorthimtype AuthenticationAlgorithm
        {
            get
            {
                return this.authenticationAlgorithmField;
            }
            set
            {
                this.authenticationAlgorithmField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AuthenticationAlgorithmSpecified
        {
            get
            {
                return this.authenticationAlgorithmFieldSpecified;
            }
            set
            {
                this.authenticationAlgorithmFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public keymgmttype keymgmt
        {
            get
            {
                return this.keymgmtField;
            }
            set
            {
                this.keymgmtField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public pairwiseciphertype pairwiseCipher
        {
            get
            {
                return this.pairwiseCipherField;
            }
            set
            {
                this.pairwiseCipherField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool pairwiseCipherSpecified
        {
            get
            {
                return this.pairwiseCipherFieldSpecified;
            }
            set
            {
                this.pairwiseCipherFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public groupciphertype groupCipher
        {
            get
            {
                return this.groupCipherField;
            }
            set
            {
                this.groupCipherField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool groupCipherSpecified
        {
            get
            {
                return this.groupCipherFieldSpecified;
            }
            set
            {
                this.groupCipherFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public wepkeystype WEPKeys
        {
            get
            {
                return this.wEPKeysField;
            }
            set
            {
                this.wEPKeysField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string presharedkey
        {
            get
            {
                return this.presharedkeyField;
            }
            set
            {
                this.presharedkeyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public protocoltype protocol
        {
            get
            {
                return this.protocolField;
            }
            set
            {
                this.protocolField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool protocolSpecified
        {
            get
            {
                return this.protocolFieldSpecified;
            }
            set
            {
                this.protocolFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public statustype status
        {
            get
            {
                return this.statusField;
            }
            set
            {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public use8021xsettingstype Use8021XSettings
        {
            get
            {
                return this.use8021XSettingsField;
            }
            set
            {
                this.use8021XSettingsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public proxytype proxy
        {
            get
            {
                return this.proxyField;
            }
            set
            {
                this.proxyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int priority
        {
            get
            {
                return this.priorityField;
            }
            set
            {
                this.priorityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public wirelessnetworktype type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class vpntype
    {
        
        private basevpnsettingstype[] itemsField;

        [System.Xml.Serialization.XmlElementAttribute("L2TP", typeof(l2tptype), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("L2TPIPSecCRT", typeof(l2tpipseccrttype), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("L2TPIPSecPSK", typeof(l2tpipsecpsktype), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("PPTP", typeof(pptptype), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public basevpnsettingstype[] Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(l2tptype))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(l2tpipseccrttype))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(l2tpipsecpsktype))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(pptptype))]
    public class basevpnsettingstype
    {
        
        private string nameField;

        private string serverField;

        private yesnotype overwriteIfExistsField;

        private bool overwriteIfExistsFieldSpecified;

        private string[] dNSSearchDomainField;

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Server
        {
            get
            {
                return this.serverField;
            }
            set
            {
                this.serverField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public yesnotype OverwriteIfExists
        {
            get
            {
                return this.overwriteIfExistsField;
            }
            set
            {
                this.overwriteIfExistsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OverwriteIfExistsSpecified
        {
            get
            {
                return this.overwriteIfExistsFieldSpecified;
            }
            set
            {
                this.overwriteIfExistsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("DNSSearchDomain", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string[] DNSSearchDomain
        {
            get
            {
                return this.dNSSearchDomainField;
            }
            set
            {
                this.dNSSearchDomainField = value;
            }
        }
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(l2tpipsecpsktype))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(l2tpipseccrttype))]
    public class l2tptype : basevpnsettingstype {
        
        private string secretField;

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Secret {
            get {
                return this.secretField;
            }
            set {
                this.secretField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class pptptype : basevpnsettingstype {
        
        private yesnotype encryptionField;

        private bool encryptionFieldSpecified;

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public yesnotype Encryption {
            get {
                return this.encryptionField;
            }
            set {
                this.encryptionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EncryptionSpecified {
            get {
                return this.encryptionFieldSpecified;
            }
            set {
                this.encryptionFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class l2tpipseccrttype : l2tptype {
        
        private string userCertificateField;

        private string caCertificateField;

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string UserCertificate {
            get {
                return this.userCertificateField;
            }
            set {
                this.userCertificateField = value;

            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string CaCertificate {
            get {
                return this.caCertificateField;
            }
            set {
                this.caCertificateField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class l2tpipsecpsktype : l2tptype {
        
        private string iPSecPresharedKeyField;

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string IPSecPresharedKey {
            get {
                return this.iPSecPresharedKeyField;
            }
            set {
                this.iPSecPresharedKeyField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class domainaccounttype {
        
        private string serverAddressField;

        private string userIDField;

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ServerAddress {
            get {
                return this.serverAddressField;
            }
            set {
                this.serverAddressField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string UserID {
            get {
                return this.userIDField;
            }
            set {
                this.userIDField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class emailserveraccounttype {
        
        private string serverAddressField;

        private string userIDField;

        private string passwordField;

        private emailservertype typeField;

        private yesnotype sSLField;

        private yesnotype acceptAllCertsField;

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ServerAddress {
            get {
                return this.serverAddressField;
            }
            set {
                this.serverAddressField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string UserID {
            get {
                return this.userIDField;
            }
            set {
                this.userIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Password {
            get {
                return this.passwordField;
            }
            set {
                this.passwordField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public emailservertype Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public yesnotype SSL {
            get {
                return this.sSLField;
            }
            set {
                this.sSLField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public yesnotype AcceptAllCerts {
            get {
                return this.acceptAllCertsField;
            }
            set {
                this.acceptAllCertsField = value;
            }
        }
    }
}
