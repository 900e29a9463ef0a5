using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
namespace BES5API.BAA {
    /// <remarks/>
    [XmlIncludeAttribute(typeof(CollaborationServiceInstance))]
    [GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [SerializableAttribute()]
    [DesignerCategoryAttribute("code")]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(Namespace = "http://www.rim.com/com.rim.bes.basplugin.collaboration.dto")]
    public abstract class CollaborationServiceInstanceType : ServiceInstanceType {
        
        private bool bBIMLoggingField;
        
        private bool bBIMLoggingFieldSpecified;
        
        private string domainNameField;
        
        private bool gMELoggingField;
        
        private bool gMELoggingFieldSpecified;
        
        private string hostField;
        
        private int inactivityTimeoutField;
        
        private bool inactivityTimeoutFieldSpecified;
        
        private int maximumSessionsField;
        
        private bool maximumSessionsFieldSpecified;
        
        private int portField;
        
        private bool portFieldSpecified;
        
        private bool primaryInstallationField;
        
        private bool primaryInstallationFieldSpecified;
        
        private ProxyConfig[] proxyConfigField;
        
        private bool readOnlyBaseField;
        
        private bool readOnlyBaseFieldSpecified;
        
        private bool readOnlyHostField;
        
        private bool readOnlyHostFieldSpecified;
        
        private bool readOnlyLoggingField;
        
        private bool readOnlyLoggingFieldSpecified;
        
        private bool readOnlyMaximumSessionsField;
        
        private bool readOnlyMaximumSessionsFieldSpecified;
        
        private bool readOnlyTimeoutsField;
        
        private bool readOnlyTimeoutsFieldSpecified;
        
        private bool sRPLoggingField;
        
        private bool sRPLoggingFieldSpecified;
        
        private bool showIconField;
        
        private bool showIconFieldSpecified;
        
        private int transportTypeField;
        
        private bool transportTypeFieldSpecified;
        /// <remarks/>
        [XmlElementAttribute(Order = 0, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool BBIMLogging {
            get {
                return this.bBIMLoggingField;
            }
            set {
                this.bBIMLoggingField = value;
                this.RaisePropertyChanged("BBIMLogging");
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool BBIMLoggingSpecified {
            get {
                return this.bBIMLoggingFieldSpecified;
            }
            set {
                this.bBIMLoggingFieldSpecified = value;
                this.RaisePropertyChanged("BBIMLoggingSpecified");
            }
        }
        /// <remarks/>
        [XmlElementAttribute(Order = 1, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string domainName {
            get {
                return this.domainNameField;
            }
            set {
                this.domainNameField = value;
                this.RaisePropertyChanged("domainName");
            }
        }
        /// <remarks/>
        [XmlElementAttribute(Order = 2, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool GMELogging {
            get {
                return this.gMELoggingField;
            }
            set {
                this.gMELoggingField = value;
                this.RaisePropertyChanged("GMELogging");
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool GMELoggingSpecified {
            get {
                return this.gMELoggingFieldSpecified;
            }
            set {
                this.gMELoggingFieldSpecified = value;
                this.RaisePropertyChanged("GMELoggingSpecified");
            }
        }
        /// <remarks/>
        [XmlElementAttribute(Order = 3, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string host {
            get {
                return this.hostField;
            }
            set {
                this.hostField = value;
                this.RaisePropertyChanged("host");
            }
        }
        /// <remarks/>
        [XmlElementAttribute(Order = 4, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int inactivityTimeout {
            get {
                return this.inactivityTimeoutField;
            }
            set {
                this.inactivityTimeoutField = value;
                this.RaisePropertyChanged("inactivityTimeout");
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool inactivityTimeoutSpecified {
            get {
                return this.inactivityTimeoutFieldSpecified;
            }
            set {
                this.inactivityTimeoutFieldSpecified = value;
                this.RaisePropertyChanged("inactivityTimeoutSpecified");
            }
        }
        /// <remarks/>
        [XmlElementAttribute(Order = 5, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int maximumSessions {
            get {
                return this.maximumSessionsField;
            }
            set {
                this.maximumSessionsField = value;
                this.RaisePropertyChanged("maximumSessions");
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool maximumSessionsSpecified {
            get {
                return this.maximumSessionsFieldSpecified;
            }
            set {
                this.maximumSessionsFieldSpecified = value;
                this.RaisePropertyChanged("maximumSessionsSpecified");
            }
        }
        /// <remarks/>
        [XmlElementAttribute(Order = 6, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int port {
            get {
                return this.portField;
            }
            set {
                this.portField = value;
                this.RaisePropertyChanged("port");
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool portSpecified {
            get {
                return this.portFieldSpecified;
            }
            set {
                this.portFieldSpecified = value;
                this.RaisePropertyChanged("portSpecified");
            }
        }
        /// <remarks/>
        [XmlElementAttribute(Order = 7, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool primaryInstallation {
            get {
                return this.primaryInstallationField;
            }
            set {
                this.primaryInstallationField = value;
                this.RaisePropertyChanged("primaryInstallation");
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool primaryInstallationSpecified {
            get {
                return this.primaryInstallationFieldSpecified;
            }
            set {
                this.primaryInstallationFieldSpecified = value;
                this.RaisePropertyChanged("primaryInstallationSpecified");
            }
        }
        /// <remarks/>
        [XmlElementAttribute("proxyConfig", Order = 8, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ProxyConfig[] proxyConfig {
            get {
                return this.proxyConfigField;
            }
            set {
                this.proxyConfigField = value;
                this.RaisePropertyChanged("proxyConfig");
            }
        }
        /// <remarks/>
        [XmlElementAttribute(Order = 9, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool readOnlyBase {
            get {
                return this.readOnlyBaseField;
            }
            set {
                this.readOnlyBaseField = value;
                this.RaisePropertyChanged("readOnlyBase");
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool readOnlyBaseSpecified {
            get {
                return this.readOnlyBaseFieldSpecified;
            }
            set {
                this.readOnlyBaseFieldSpecified = value;
                this.RaisePropertyChanged("readOnlyBaseSpecified");
            }
        }
        /// <remarks/>
        [XmlElementAttribute(Order = 10, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool readOnlyHost {
            get {
                return this.readOnlyHostField;
            }
            set {
                this.readOnlyHostField = value;
                this.RaisePropertyChanged("readOnlyHost");
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool readOnlyHostSpecified {
            get {
                return this.readOnlyHostFieldSpecified;
            }
            set {
                this.readOnlyHostFieldSpecified = value;
                this.RaisePropertyChanged("readOnlyHostSpecified");
            }
        }
        /// <remarks/>
        [XmlElementAttribute(Order = 11, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool readOnlyLogging {
            get {
                return this.readOnlyLoggingField;
            }
            set {
                this.readOnlyLoggingField = value;
                this.RaisePropertyChanged("readOnlyLogging");
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool readOnlyLoggingSpecified {
            get {
                return this.readOnlyLoggingFieldSpecified;
            }
            set {
                this.readOnlyLoggingFieldSpecified = value;
                this.RaisePropertyChanged("readOnlyLoggingSpecified");
            }
        }
        /// <remarks/>
        [XmlElementAttribute(Order = 12, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool readOnlyMaximumSessions {
            get {
                return this.readOnlyMaximumSessionsField;
            }
            set {
                this.readOnlyMaximumSessionsField = value;
                this.RaisePropertyChanged("readOnlyMaximumSessions");
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool readOnlyMaximumSessionsSpecified {
            get {
                return this.readOnlyMaximumSessionsFieldSpecified;
            }
            set {
                this.readOnlyMaximumSessionsFieldSpecified = value;
                this.RaisePropertyChanged("readOnlyMaximumSessionsSpecified");
            }
        }
        /// <remarks/>
        [XmlElementAttribute(Order = 13, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool readOnlyTimeouts {
            get {
                return this.readOnlyTimeoutsField;
            }
            set {
                this.readOnlyTimeoutsField = value;
                this.RaisePropertyChanged("readOnlyTimeouts");
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool readOnlyTimeoutsSpecified {
            get {
                return this.readOnlyTimeoutsFieldSpecified;
            }
            set {
                this.readOnlyTimeoutsFieldSpecified = value;
                this.RaisePropertyChanged("readOnlyTimeoutsSpecified");
            }
        }
        /// <remarks/>
        [XmlElementAttribute(Order = 14, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool SRPLogging {
            get {
                return this.sRPLoggingField;
            }
            set {
                this.sRPLoggingField = value;
                this.RaisePropertyChanged("SRPLogging");
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool SRPLoggingSpecified {
            get {
                return this.sRPLoggingFieldSpecified;
            }
            set {
                this.sRPLoggingFieldSpecified = value;
                this.RaisePropertyChanged("SRPLoggingSpecified");
            }
        }
        /// <remarks/>
        [XmlElementAttribute(Order = 15, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool showIcon {
            get {
                return this.showIconField;
            }
            set {
                this.showIconField = value;
                this.RaisePropertyChanged("showIcon");
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool showIconSpecified {
            get {
                return this.showIconFieldSpecified;
            }
            set {
                this.showIconFieldSpecified = value;
                this.RaisePropertyChanged("showIconSpecified");
            }
        }
        /// <remarks/>
        [XmlElementAttribute(Order = 16, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int transportType {
            get {
                return this.transportTypeField;
            }
            set {
                this.transportTypeField = value;
                this.RaisePropertyChanged("transportType");
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool transportTypeSpecified {
            get {
                return this.transportTypeFieldSpecified;
            }
            set {
                this.transportTypeFieldSpecified = value;
                this.RaisePropertyChanged("transportTypeSpecified");
            }
        }
    }
}
