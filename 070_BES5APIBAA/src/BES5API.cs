namespace BES5API.BAA {
    using System.Xml.Serialization;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rim.com/com.rim.bes.basplugin.mdscs.dto")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MDSCSServiceInstance))]
    public abstract class MDSCSServiceInstanceType : ServiceInstanceType {
        
        private bool allowUntrustedHTTPSConnectionsField;
        
        private bool allowUntrustedHTTPSConnectionsFieldSpecified;
        
        private bool allowUntrustedTLSConnectionsField;
        
        private bool allowUntrustedTLSConnectionsFieldSpecified;
        
        private DevicePorts[] devicePortsField;
        
        private bool domainHasVersion5ServersField;
        
        private bool domainHasVersion5ServersFieldSpecified;
        
        private bool enablePullAuthorizationField;
        
        private bool enablePullAuthorizationFieldSpecified;
        
        private bool enablePushAuthenticationField;
        
        private bool enablePushAuthenticationFieldSpecified;
        
        private bool enablePushAuthorizationField;
        
        private bool enablePushAuthorizationFieldSpecified;
        
        private bool enablePushEncryptionField;
        
        private bool enablePushEncryptionFieldSpecified;
        
        private bool enableRSAAuthenticationSupportField;
        
        private bool enableRSAAuthenticationSupportFieldSpecified;
        
        private GeneralSettings1 generalSettingsField;
        
        private HTTPSettings hTTPSettingsField;
        
        private bool isPushServerField;
        
        private bool isPushServerFieldSpecified;
        
        private bool isReadOnlyPushServerField;
        
        private bool isReadOnlyPushServerFieldSpecified;
        
        private LDAPServerSettings lDAPServerSettingsField;
        
        private LoggingSettings loggingSettingsField;
        
        private MDSCSServiceConfigurationSet mDSCSServiceConfigurationSetField;
        
        private int maxNumberOfActiveConnectionsField;
        
        private bool maxNumberOfActiveConnectionsFieldSpecified;
        
        private int maxNumberOfQueuedConnectionsField;
        
        private bool maxNumberOfQueuedConnectionsFieldSpecified;
        
        private OCSPSettings oCSPSettingsField;
        
        private ProxyConfig[] proxyConfigField;
        
        private int rSAAuthenticationTimeoutField;
        
        private bool rSAAuthenticationTimeoutFieldSpecified;
        
        private int rSAInactivityTimeoutField;
        
        private bool rSAInactivityTimeoutFieldSpecified;
        
        private StatisticsConfiguration statisticsConfigurationField;
        
        private bool storePushSubmissionsField;
        
        private bool storePushSubmissionsFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public bool allowUntrustedHTTPSConnections {
            get {
                return this.allowUntrustedHTTPSConnectionsField;
            }
            set {
                this.allowUntrustedHTTPSConnectionsField = value;
                this.RaisePropertyChanged("allowUntrustedHTTPSConnections");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool allowUntrustedHTTPSConnectionsSpecified {
            get {
                return this.allowUntrustedHTTPSConnectionsFieldSpecified;
            }
            set {
                this.allowUntrustedHTTPSConnectionsFieldSpecified = value;
                this.RaisePropertyChanged("allowUntrustedHTTPSConnectionsSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=1)]
        public bool allowUntrustedTLSConnections {
            get {
                return this.allowUntrustedTLSConnectionsField;
            }
            set {
                this.allowUntrustedTLSConnectionsField = value;
                this.RaisePropertyChanged("allowUntrustedTLSConnections");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool allowUntrustedTLSConnectionsSpecified {
            get {
                return this.allowUntrustedTLSConnectionsFieldSpecified;
            }
            set {
                this.allowUntrustedTLSConnectionsFieldSpecified = value;
                this.RaisePropertyChanged("allowUntrustedTLSConnectionsSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("devicePorts", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=2)]
        public DevicePorts[] devicePorts {
            get {
                return this.devicePortsField;
            }
            set {
                this.devicePortsField = value;
                this.RaisePropertyChanged("devicePorts");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=3)]
        public bool domainHasVersion5Servers {
            get {
                return this.domainHasVersion5ServersField;
            }
            set {
                this.domainHasVersion5ServersField = value;
                this.RaisePropertyChanged("domainHasVersion5Servers");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool domainHasVersion5ServersSpecified {
            get {
                return this.domainHasVersion5ServersFieldSpecified;
            }
            set {
                this.domainHasVersion5ServersFieldSpecified = value;
                this.RaisePropertyChanged("domainHasVersion5ServersSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=4)]
        public bool enablePullAuthorization {
            get {
                return this.enablePullAuthorizationField;
            }
            set {
                this.enablePullAuthorizationField = value;
                this.RaisePropertyChanged("enablePullAuthorization");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool enablePullAuthorizationSpecified {
            get {
                return this.enablePullAuthorizationFieldSpecified;
            }
            set {
                this.enablePullAuthorizationFieldSpecified = value;
                this.RaisePropertyChanged("enablePullAuthorizationSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=5)]
        public bool enablePushAuthentication {
            get {
                return this.enablePushAuthenticationField;
            }
            set {
                this.enablePushAuthenticationField = value;
                this.RaisePropertyChanged("enablePushAuthentication");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool enablePushAuthenticationSpecified {
            get {
                return this.enablePushAuthenticationFieldSpecified;
            }
            set {
                this.enablePushAuthenticationFieldSpecified = value;
                this.RaisePropertyChanged("enablePushAuthenticationSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=6)]
        public bool enablePushAuthorization {
            get {
                return this.enablePushAuthorizationField;
            }
            set {
                this.enablePushAuthorizationField = value;
                this.RaisePropertyChanged("enablePushAuthorization");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool enablePushAuthorizationSpecified {
            get {
                return this.enablePushAuthorizationFieldSpecified;
            }
            set {
                this.enablePushAuthorizationFieldSpecified = value;
                this.RaisePropertyChanged("enablePushAuthorizationSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=7)]
        public bool enablePushEncryption {
            get {
                return this.enablePushEncryptionField;
            }
            set {
                this.enablePushEncryptionField = value;
                this.RaisePropertyChanged("enablePushEncryption");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool enablePushEncryptionSpecified {
            get {
                return this.enablePushEncryptionFieldSpecified;
            }
            set {
                this.enablePushEncryptionFieldSpecified = value;
                this.RaisePropertyChanged("enablePushEncryptionSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=8)]
        public bool enableRSAAuthenticationSupport {
            get {
                return this.enableRSAAuthenticationSupportField;
            }
            set {
                this.enableRSAAuthenticationSupportField = value;
                this.RaisePropertyChanged("enableRSAAuthenticationSupport");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool enableRSAAuthenticationSupportSpecified {
            get {
                return this.enableRSAAuthenticationSupportFieldSpecified;
            }
            set {
                this.enableRSAAuthenticationSupportFieldSpecified = value;
                this.RaisePropertyChanged("enableRSAAuthenticationSupportSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=9)]
        public GeneralSettings1 generalSettings {
            get {
                return this.generalSettingsField;
            }
            set {
                this.generalSettingsField = value;
                this.RaisePropertyChanged("generalSettings");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=10)]
        public HTTPSettings HTTPSettings {
            get {
                return this.hTTPSettingsField;
            }
            set {
                this.hTTPSettingsField = value;
                this.RaisePropertyChanged("HTTPSettings");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=11)]
        public bool isPushServer {
            get {
                return this.isPushServerField;
            }
            set {
                this.isPushServerField = value;
                this.RaisePropertyChanged("isPushServer");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isPushServerSpecified {
            get {
                return this.isPushServerFieldSpecified;
            }
            set {
                this.isPushServerFieldSpecified = value;
                this.RaisePropertyChanged("isPushServerSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=12)]
        public bool isReadOnlyPushServer {
            get {
                return this.isReadOnlyPushServerField;
            }
            set {
                this.isReadOnlyPushServerField = value;
                this.RaisePropertyChanged("isReadOnlyPushServer");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isReadOnlyPushServerSpecified {
            get {
                return this.isReadOnlyPushServerFieldSpecified;
            }
            set {
                this.isReadOnlyPushServerFieldSpecified = value;
                this.RaisePropertyChanged("isReadOnlyPushServerSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=13)]
        public LDAPServerSettings LDAPServerSettings {
            get {
                return this.lDAPServerSettingsField;
            }
            set {
                this.lDAPServerSettingsField = value;
                this.RaisePropertyChanged("LDAPServerSettings");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=14)]
        public LoggingSettings loggingSettings {
            get {
                return this.loggingSettingsField;
            }
            set {
                this.loggingSettingsField = value;
                this.RaisePropertyChanged("loggingSettings");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=15)]
        public MDSCSServiceConfigurationSet MDSCSServiceConfigurationSet {
            get {
                return this.mDSCSServiceConfigurationSetField;
            }
            set {
                this.mDSCSServiceConfigurationSetField = value;
                this.RaisePropertyChanged("MDSCSServiceConfigurationSet");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=16)]
        public int maxNumberOfActiveConnections {
            get {
                return this.maxNumberOfActiveConnectionsField;
            }
            set {
                this.maxNumberOfActiveConnectionsField = value;
                this.RaisePropertyChanged("maxNumberOfActiveConnections");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool maxNumberOfActiveConnectionsSpecified {
            get {
                return this.maxNumberOfActiveConnectionsFieldSpecified;
            }
            set {
                this.maxNumberOfActiveConnectionsFieldSpecified = value;
                this.RaisePropertyChanged("maxNumberOfActiveConnectionsSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=17)]
        public int maxNumberOfQueuedConnections {
            get {
                return this.maxNumberOfQueuedConnectionsField;
            }
            set {
                this.maxNumberOfQueuedConnectionsField = value;
                this.RaisePropertyChanged("maxNumberOfQueuedConnections");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool maxNumberOfQueuedConnectionsSpecified {
            get {
                return this.maxNumberOfQueuedConnectionsFieldSpecified;
            }
            set {
                this.maxNumberOfQueuedConnectionsFieldSpecified = value;
                this.RaisePropertyChanged("maxNumberOfQueuedConnectionsSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=18)]
        public OCSPSettings OCSPSettings {
            get {
                return this.oCSPSettingsField;
            }
            set {
                this.oCSPSettingsField = value;
                this.RaisePropertyChanged("OCSPSettings");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("proxyConfig", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=19)]
        public ProxyConfig[] proxyConfig {
            get {
                return this.proxyConfigField;
            }
            set {
                this.proxyConfigField = value;
                this.RaisePropertyChanged("proxyConfig");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=20)]
        public int RSAAuthenticationTimeout {
            get {
                return this.rSAAuthenticationTimeoutField;
            }
            set {
                this.rSAAuthenticationTimeoutField = value;
                this.RaisePropertyChanged("RSAAuthenticationTimeout");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RSAAuthenticationTimeoutSpecified {
            get {
                return this.rSAAuthenticationTimeoutFieldSpecified;
            }
            set {
                this.rSAAuthenticationTimeoutFieldSpecified = value;
                this.RaisePropertyChanged("RSAAuthenticationTimeoutSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=21)]
        public int RSAInactivityTimeout {
            get {
                return this.rSAInactivityTimeoutField;
            }
            set {
                this.rSAInactivityTimeoutField = value;
                this.RaisePropertyChanged("RSAInactivityTimeout");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RSAInactivityTimeoutSpecified {
            get {
                return this.rSAInactivityTimeoutFieldSpecified;
            }
            set {
                this.rSAInactivityTimeoutFieldSpecified = value;
                this.RaisePropertyChanged("RSAInactivityTimeoutSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=22)]
        public StatisticsConfiguration statisticsConfiguration {
            get {
                return this.statisticsConfigurationField;
            }
            set {
                this.statisticsConfigurationField = value;
                this.RaisePropertyChanged("statisticsConfiguration");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=23)]
        public bool storePushSubmissions {
            get {
                return this.storePushSubmissionsField;
            }
            set {
                this.storePushSubmissionsField = value;
                this.RaisePropertyChanged("storePushSubmissions");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool storePushSubmissionsSpecified {
            get {
                return this.storePushSubmissionsFieldSpecified;
            }
            set {
                this.storePushSubmissionsFieldSpecified = value;
                this.RaisePropertyChanged("storePushSubmissionsSpecified");
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rim.com/com.rim.bes.basplugin.mdscs.dto")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DevicePorts))]
    public abstract class EnabledDevicePortType : BASBaseDTO {
        
        private int devicePortField;
        
        private bool devicePortFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public int devicePort {
            get {
                return this.devicePortField;
            }
            set {
                this.devicePortField = value;
                this.RaisePropertyChanged("devicePort");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool devicePortSpecified {
            get {
                return this.devicePortFieldSpecified;
            }
            set {
                this.devicePortFieldSpecified = value;
                this.RaisePropertyChanged("devicePortSpecified");
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rim.com/com.rim.bes.basplugin.mdscs.dto")]
    public class DevicePorts : EnabledDevicePortType {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="GeneralSettingsType", Namespace="http://www.rim.com/com.rim.bes.basplugin.mdscs.dto")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GeneralSettings1))]
    public abstract class GeneralSettingsType1 : BASBaseDTO {
        
        private int adminConfigurationCycleTimerField;
        
        private bool adminConfigurationCycleTimerFieldSpecified;
        
        private int flowControlTimeoutField;
        
        private bool flowControlTimeoutFieldSpecified;
        
        private int maximumConnectionField;
        
        private bool maximumConnectionFieldSpecified;
        
        private int maximumSimultaneousPersistentSocketsField;
        
        private bool maximumSimultaneousPersistentSocketsFieldSpecified;
        
        private int threadPoolSizeField;
        
        private bool threadPoolSizeFieldSpecified;
        
        private bool usePersistentSocketField;
        
        private bool usePersistentSocketFieldSpecified;
        
        private bool useScalableHTTPField;
        
        private bool useScalableHTTPFieldSpecified;
        
        private int webServerListenPortField;
        
        private bool webServerListenPortFieldSpecified;
        
        private int webServerSSLListenPortField;
        
        private bool webServerSSLListenPortFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public int adminConfigurationCycleTimer {
            get {
                return this.adminConfigurationCycleTimerField;
            }
            set {
                this.adminConfigurationCycleTimerField = value;
                this.RaisePropertyChanged("adminConfigurationCycleTimer");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool adminConfigurationCycleTimerSpecified {
            get {
                return this.adminConfigurationCycleTimerFieldSpecified;
            }
            set {
                this.adminConfigurationCycleTimerFieldSpecified = value;
                this.RaisePropertyChanged("adminConfigurationCycleTimerSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=1)]
        public int flowControlTimeout {
            get {
                return this.flowControlTimeoutField;
            }
            set {
                this.flowControlTimeoutField = value;
                this.RaisePropertyChanged("flowControlTimeout");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool flowControlTimeoutSpecified {
            get {
                return this.flowControlTimeoutFieldSpecified;
            }
            set {
                this.flowControlTimeoutFieldSpecified = value;
                this.RaisePropertyChanged("flowControlTimeoutSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=2)]
        public int maximumConnection {
            get {
                return this.maximumConnectionField;
            }
            set {
                this.maximumConnectionField = value;
                this.RaisePropertyChanged("maximumConnection");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool maximumConnectionSpecified {
            get {
                return this.maximumConnectionFieldSpecified;
            }
            set {
                this.maximumConnectionFieldSpecified = value;
                this.RaisePropertyChanged("maximumConnectionSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=3)]
        public int maximumSimultaneousPersistentSockets {
            get {
                return this.maximumSimultaneousPersistentSocketsField;
            }
            set {
                this.maximumSimultaneousPersistentSocketsField = value;
                this.RaisePropertyChanged("maximumSimultaneousPersistentSockets");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool maximumSimultaneousPersistentSocketsSpecified {
            get {
                return this.maximumSimultaneousPersistentSocketsFieldSpecified;
            }
            set {
                this.maximumSimultaneousPersistentSocketsFieldSpecified = value;
                this.RaisePropertyChanged("maximumSimultaneousPersistentSocketsSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=4)]
        public int threadPoolSize {
            get {
                return this.threadPoolSizeField;
            }
            set {
                this.threadPoolSizeField = value;
                this.RaisePropertyChanged("threadPoolSize");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool threadPoolSizeSpecified {
            get {
                return this.threadPoolSizeFieldSpecified;
            }
            set {
                this.threadPoolSizeFieldSpecified = value;
                this.RaisePropertyChanged("threadPoolSizeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=5)]
        public bool usePersistentSocket {
            get {
                return this.usePersistentSocketField;
            }
            set {
                this.usePersistentSocketField = value;
                this.RaisePropertyChanged("usePersistentSocket");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool usePersistentSocketSpecified {
            get {
                return this.usePersistentSocketFieldSpecified;
            }
            set {
                this.usePersistentSocketFieldSpecified = value;
                this.RaisePropertyChanged("usePersistentSocketSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=6)]
        public bool useScalableHTTP {
            get {
                return this.useScalableHTTPField;
            }
            set {
                this.useScalableHTTPField = value;
                this.RaisePropertyChanged("useScalableHTTP");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool useScalableHTTPSpecified {
            get {
                return this.useScalableHTTPFieldSpecified;
            }
            set {
                this.useScalableHTTPFieldSpecified = value;
                this.RaisePropertyChanged("useScalableHTTPSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=7)]
        public int webServerListenPort {
            get {
                return this.webServerListenPortField;
            }
            set {
                this.webServerListenPortField = value;
                this.RaisePropertyChanged("webServerListenPort");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool webServerListenPortSpecified {
            get {
                return this.webServerListenPortFieldSpecified;
            }
            set {
                this.webServerListenPortFieldSpecified = value;
                this.RaisePropertyChanged("webServerListenPortSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=8)]
        public int webServerSSLListenPort {
            get {
                return this.webServerSSLListenPortField;
            }
            set {
                this.webServerSSLListenPortField = value;
                this.RaisePropertyChanged("webServerSSLListenPort");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool webServerSSLListenPortSpecified {
            get {
                return this.webServerSSLListenPortFieldSpecified;
            }
            set {
                this.webServerSSLListenPortFieldSpecified = value;
                this.RaisePropertyChanged("webServerSSLListenPortSpecified");
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="GeneralSettings", Namespace="http://www.rim.com/com.rim.bes.basplugin.mdscs.dto")]
    public class GeneralSettings1 : GeneralSettingsType1 {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rim.com/com.rim.bes.basplugin.mdscs.dto")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HTTPSettings))]
    public abstract class HTTPSettingsType : BASBaseDTO {
        
        private int authenticationTimeoutField;
        
        private bool authenticationTimeoutFieldSpecified;
        
        private int deviceConnectionTimeoutsField;
        
        private bool deviceConnectionTimeoutsFieldSpecified;
        
        private int maximumNumberOfRedirectsField;
        
        private bool maximumNumberOfRedirectsFieldSpecified;
        
        private int serverConnectionTimeoutsField;
        
        private bool serverConnectionTimeoutsFieldSpecified;
        
        private bool supportHTTPAuthenticationField;
        
        private bool supportHTTPAuthenticationFieldSpecified;
        
        private bool supportHTTPCookieStorageField;
        
        private bool supportHTTPCookieStorageFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public int authenticationTimeout {
            get {
                return this.authenticationTimeoutField;
            }
            set {
                this.authenticationTimeoutField = value;
                this.RaisePropertyChanged("authenticationTimeout");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool authenticationTimeoutSpecified {
            get {
                return this.authenticationTimeoutFieldSpecified;
            }
            set {
                this.authenticationTimeoutFieldSpecified = value;
                this.RaisePropertyChanged("authenticationTimeoutSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=1)]
        public int deviceConnectionTimeouts {
            get {
                return this.deviceConnectionTimeoutsField;
            }
            set {
                this.deviceConnectionTimeoutsField = value;
                this.RaisePropertyChanged("deviceConnectionTimeouts");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool deviceConnectionTimeoutsSpecified {
            get {
                return this.deviceConnectionTimeoutsFieldSpecified;
            }
            set {
                this.deviceConnectionTimeoutsFieldSpecified = value;
                this.RaisePropertyChanged("deviceConnectionTimeoutsSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=2)]
        public int maximumNumberOfRedirects {
            get {
                return this.maximumNumberOfRedirectsField;
            }
            set {
                this.maximumNumberOfRedirectsField = value;
                this.RaisePropertyChanged("maximumNumberOfRedirects");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool maximumNumberOfRedirectsSpecified {
            get {
                return this.maximumNumberOfRedirectsFieldSpecified;
            }
            set {
                this.maximumNumberOfRedirectsFieldSpecified = value;
                this.RaisePropertyChanged("maximumNumberOfRedirectsSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=3)]
        public int serverConnectionTimeouts {
            get {
                return this.serverConnectionTimeoutsField;
            }
            set {
                this.serverConnectionTimeoutsField = value;
                this.RaisePropertyChanged("serverConnectionTimeouts");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool serverConnectionTimeoutsSpecified {
            get {
                return this.serverConnectionTimeoutsFieldSpecified;
            }
            set {
                this.serverConnectionTimeoutsFieldSpecified = value;
                this.RaisePropertyChanged("serverConnectionTimeoutsSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=4)]
        public bool supportHTTPAuthentication {
            get {
                return this.supportHTTPAuthenticationField;
            }
            set {
                this.supportHTTPAuthenticationField = value;
                this.RaisePropertyChanged("supportHTTPAuthentication");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool supportHTTPAuthenticationSpecified {
            get {
                return this.supportHTTPAuthenticationFieldSpecified;
            }
            set {
                this.supportHTTPAuthenticationFieldSpecified = value;
                this.RaisePropertyChanged("supportHTTPAuthenticationSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=5)]
        public bool supportHTTPCookieStorage {
            get {
                return this.supportHTTPCookieStorageField;
            }
            set {
                this.supportHTTPCookieStorageField = value;
                this.RaisePropertyChanged("supportHTTPCookieStorage");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool supportHTTPCookieStorageSpecified {
            get {
                return this.supportHTTPCookieStorageFieldSpecified;
            }
            set {
                this.supportHTTPCookieStorageFieldSpecified = value;
                this.RaisePropertyChanged("supportHTTPCookieStorageSpecified");
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rim.com/com.rim.bes.basplugin.mdscs.dto")]
    public class HTTPSettings : HTTPSettingsType {
    }
}
