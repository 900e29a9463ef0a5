namespace MasterEditor.VPNService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="VPNPayload", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
    public class VPNPayload : MasterEditor.VPNService.BasicPayload {
        
        private MasterEditor.VPNService.VPNPayload.EVPNPayload EVPNField;
        
        private MasterEditor.VPNService.VPNPayload.IPSecPayload IPSecField;
        
        private MasterEditor.VPNService.VPNPayload.IPv4Payload IPv4Field;
        
        private MasterEditor.VPNService.VPNPayload.PPPPayload PPPField;
        
        private MasterEditor.VPNService.VPNPayload.ProxiesPayload ProxiesField;
        
        private MasterPolicyEditorLib.MPEString UserDefinedNameField;
        
        private MasterEditor.VPNService.VPNPayload.VPNAllTypes VPNAllTypeField;
        
        private MasterEditor.VPNService.VPNPayload.VPNSubTypes VPNSubTypeField;
        
        private MasterEditor.VPNService.VPNPayload.VPNTypes VPNTypeField;
        
        private MasterEditor.VPNService.VPNPayload.VendorConfigPayload VendorConfigField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterEditor.VPNService.VPNPayload.EVPNPayload EVPN {
            get {
                return this.EVPNField;
            }
            set {
                if ((object.ReferenceEquals(this.EVPNField, value) != true)) {
                    this.EVPNField = value;
                    this.RaisePropertyChanged("EVPN");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterEditor.VPNService.VPNPayload.IPSecPayload IPSec {
            get {
                return this.IPSecField;
            }
            set {
                if ((object.ReferenceEquals(this.IPSecField, value) != true)) {
                    this.IPSecField = value;
                    this.RaisePropertyChanged("IPSec");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterEditor.VPNService.VPNPayload.IPv4Payload IPv4 {
            get {
                return this.IPv4Field;
            }
            set {
                if ((object.ReferenceEquals(this.IPv4Field, value) != true)) {
                    this.IPv4Field = value;
                    this.RaisePropertyChanged("IPv4");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterEditor.VPNService.VPNPayload.PPPPayload PPP {
            get {
                return this.PPPField;
            }
            set {
                if ((object.ReferenceEquals(this.PPPField, value) != true)) {
                    this.PPPField = value;
                    this.RaisePropertyChanged("PPP");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterEditor.VPNService.VPNPayload.ProxiesPayload Proxies {
            get {
                return this.ProxiesField;
            }
            set {
                if ((object.ReferenceEquals(this.ProxiesField, value) != true)) {
                    this.ProxiesField = value;
                    this.RaisePropertyChanged("Proxies");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterPolicyEditorLib.MPEString UserDefinedName {
            get {
                return this.UserDefinedNameField;
            }
            set {
                if ((object.ReferenceEquals(this.UserDefinedNameField, value) != true)) {
                    this.UserDefinedNameField = value;
                    this.RaisePropertyChanged("UserDefinedName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterEditor.VPNService.VPNPayload.VPNAllTypes VPNAllType {
            get {
                return this.VPNAllTypeField;
            }
            set {
                if ((this.VPNAllTypeField.Equals(value) != true)) {
                    this.VPNAllTypeField = value;
                    this.RaisePropertyChanged("VPNAllType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterEditor.VPNService.VPNPayload.VPNSubTypes VPNSubType {
            get {
                return this.VPNSubTypeField;
            }
            set {
                if ((this.VPNSubTypeField.Equals(value) != true)) {
                    this.VPNSubTypeField = value;
                    this.RaisePropertyChanged("VPNSubType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterEditor.VPNService.VPNPayload.VPNTypes VPNType {
            get {
                return this.VPNTypeField;
            }
            set {
                if ((this.VPNTypeField.Equals(value) != true)) {
                    this.VPNTypeField = value;
                    this.RaisePropertyChanged("VPNType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterEditor.VPNService.VPNPayload.VendorConfigPayload VendorConfig {
            get {
                return this.VendorConfigField;
            }
            set {
                if ((object.ReferenceEquals(this.VendorConfigField, value) != true)) {
                    this.VendorConfigField = value;
                    this.RaisePropertyChanged("VendorConfig");
                }
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="VPNPayload.EVPNPayload", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
        public class EVPNPayload : object, System.ComponentModel.INotifyPropertyChanged {
            
            private MasterPolicyEditorLib.MPEString AuthNameField;
            
            private MasterPolicyEditorLib.MPEString AuthPasswordField;
            
            private MasterPolicyEditorLib.MPEEnum<MasterEditor.VPNService.VPNPayload.EVPNPayload.AuthenticationMethods> AuthenticationMethodField;
            
            private MasterPolicyEditorLib.MPEBool OnDemandEnabledField;
            
            private System.Collections.ObjectModel.ObservableCollection<MasterEditor.VPNService.VPNPayload.EVPNPayload.OnDemandVPNEntry> OnDemandVPNEntryListField;
            
            private MasterPolicyEditorLib.MPEString PayloadCertificateUUIDField;
            
            private MasterPolicyEditorLib.MPEString RemoteAddressField;
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEString AuthName {
                get {
                    return this.AuthNameField;
                }
                set {
                    if ((object.ReferenceEquals(this.AuthNameField, value) != true)) {
                        this.AuthNameField = value;
                        this.RaisePropertyChanged("AuthName");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEString AuthPassword {
                get {
                    return this.AuthPasswordField;
                }
                set {
                    if ((object.ReferenceEquals(this.AuthPasswordField, value) != true)) {
                        this.AuthPasswordField = value;
                        this.RaisePropertyChanged("AuthPassword");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEEnum<MasterEditor.VPNService.VPNPayload.EVPNPayload.AuthenticationMethods> AuthenticationMethod {
                get {
                    return this.AuthenticationMethodField;
                }
                set {
                    if ((object.ReferenceEquals(this.AuthenticationMethodField, value) != true)) {
                        this.AuthenticationMethodField = value;
                        this.RaisePropertyChanged("AuthenticationMethod");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEBool OnDemandEnabled {
                get {
                    return this.OnDemandEnabledField;
                }
                set {
                    if ((object.ReferenceEquals(this.OnDemandEnabledField, value) != true)) {
                        this.OnDemandEnabledField = value;
                        this.RaisePropertyChanged("OnDemandEnabled");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Collections.ObjectModel.ObservableCollection<MasterEditor.VPNService.VPNPayload.EVPNPayload.OnDemandVPNEntry> OnDemandVPNEntryList {
                get {
                    return this.OnDemandVPNEntryListField;
                }
                set {
                    if ((object.ReferenceEquals(this.OnDemandVPNEntryListField, value) != true)) {
                        this.OnDemandVPNEntryListField = value;
                        this.RaisePropertyChanged("OnDemandVPNEntryList");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEString PayloadCertificateUUID {
                get {
                    return this.PayloadCertificateUUIDField;
                }
                set {
                    if ((object.ReferenceEquals(this.PayloadCertificateUUIDField, value) != true)) {
                        this.PayloadCertificateUUIDField = value;
                        this.RaisePropertyChanged("PayloadCertificateUUID");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEString RemoteAddress {
                get {
                    return this.RemoteAddressField;
                }
                set {
                    if ((object.ReferenceEquals(this.RemoteAddressField, value) != true)) {
                        this.RemoteAddressField = value;
                        this.RaisePropertyChanged("RemoteAddress");
                    }
                }
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            protected void RaisePropertyChanged(string propertyName) {
                System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
                if ((propertyChanged != null)) {
                    propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }

            [System.Diagnostics.DebuggerStepThroughAttribute()]
            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
            [System.Runtime.Serialization.DataContractAttribute(Name="VPNPayload.EVPNPayload.OnDemandVPNEntry", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
            public class OnDemandVPNEntry : object, System.ComponentModel.INotifyPropertyChanged {
                
                private MasterPolicyEditorLib.MPEString RemoteAddressField;
                
                private MasterPolicyEditorLib.MPEEnum<MasterEditor.VPNService.VPNPayload.EVPNPayload.OnDemandVPNEntryActions> VPNDemandActionField;
                
                [System.Runtime.Serialization.DataMemberAttribute()]
                public MasterPolicyEditorLib.MPEString RemoteAddress {
                    get {
                        return this.RemoteAddressField;
                    }
                    set {
                        if ((object.ReferenceEquals(this.RemoteAddressField, value) != true)) {
                            this.RemoteAddressField = value;
                            this.RaisePropertyChanged("RemoteAddress");
                        }
                    }
                }
                
                [System.Runtime.Serialization.DataMemberAttribute()]
                public MasterPolicyEditorLib.MPEEnum<MasterEditor.VPNService.VPNPayload.EVPNPayload.OnDemandVPNEntryActions> VPNDemandAction {
                    get {
                        return this.VPNDemandActionField;
                    }
                    set {
                        if ((object.ReferenceEquals(this.VPNDemandActionField, value) != true)) {
                            this.VPNDemandActionField = value;
                            this.RaisePropertyChanged("VPNDemandAction");
                        }
                    }
                }

                public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
                protected void RaisePropertyChanged(string propertyName) {
                    System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
                    if ((propertyChanged != null)) {
                        propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                    }
                }
            }

            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
            [System.Runtime.Serialization.DataContractAttribute(Name="VPNPayload.EVPNPayload.AuthenticationMethods", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
            public enum AuthenticationMethods {
                
                [System.Runtime.Serialization.EnumMemberAttribute()]
                Password = 0,
                
                [System.Runtime.Serialization.EnumMemberAttribute()]
                Certificate = 1,
            }

            [System.Runtime.Serialization.DataContractAttribute(Name="VPNPayload.EVPNPayload.OnDemandVPNEntryActions", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
            public enum OnDemandVPNEntryActions {
                
                [System.Runtime.Serialization.EnumMemberAttribute()]
                AlwaysEstablish = 0,
                
                [System.Runtime.Serialization.EnumMemberAttribute()]
                NeverEstablish = 1,
                
                [System.Runtime.Serialization.EnumMemberAttribute()]
                EstablishIfNeeded = 2,
            }
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="VPNPayload.IPSecPayload", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
        public class IPSecPayload : object, System.ComponentModel.INotifyPropertyChanged {
            
            private MasterPolicyEditorLib.MPEEnum<MasterEditor.VPNService.VPNPayload.IPSecPayload.AuthenticationMethods> AuthenticationMethodField;
            
            private MasterPolicyEditorLib.MPEBool HybridAuthenticationField;
            
            private MasterPolicyEditorLib.MPEString LocalIdentifierField;
            
            private MasterPolicyEditorLib.MPEBool LocalIdentifierTypeField;
            
            private MasterPolicyEditorLib.MPEBool OnDemandEnabledField;
            
            private System.Collections.ObjectModel.ObservableCollection<MasterEditor.VPNService.VPNPayload.IPSecPayload.OnDemandVPNEntry> OnDemandVPNEntryListField;
            
            private MasterPolicyEditorLib.MPEString PayloadCertificateUUIDField;
            
            private MasterPolicyEditorLib.MPEBool PromptForVPNPINField;
            
            private MasterPolicyEditorLib.MPEString RemoteAddressField;
            
            private MasterPolicyEditorLib.MPEString SharedSecretField;
            
            private MasterPolicyEditorLib.MPEBool XAuthEnabledField;
            
            private MasterPolicyEditorLib.MPEString XAuthNameField;
            
            private MasterPolicyEditorLib.MPEBool XAuthPasswordEncryptionField;
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEEnum<MasterEditor.VPNService.VPNPayload.IPSecPayload.AuthenticationMethods> AuthenticationMethod {
                get {
                    return this.AuthenticationMethodField;
                }
                set {
                    if ((object.ReferenceEquals(this.AuthenticationMethodField, value) != true)) {
                        this.AuthenticationMethodField = value;
                        this.RaisePropertyChanged("AuthenticationMethod");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEBool HybridAuthentication {
                get {
                    return this.HybridAuthenticationField;
                }
                set {
                    if ((object.ReferenceEquals(this.HybridAuthenticationField, value) != true)) {
                        this.HybridAuthenticationField = value;
                        this.RaisePropertyChanged("HybridAuthentication");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEString LocalIdentifier {
                get {
                    return this.LocalIdentifierField;
                }
                set {
                    if ((object.ReferenceEquals(this.LocalIdentifierField, value) != true)) {
                        this.LocalIdentifierField = value;
                        this.RaisePropertyChanged("LocalIdentifier");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEBool LocalIdentifierType {
                get {
                    return this.LocalIdentifierTypeField;
                }
                set {
                    if ((object.ReferenceEquals(this.LocalIdentifierTypeField, value) != true)) {
                        this.LocalIdentifierTypeField = value;
                        this.RaisePropertyChanged("LocalIdentifierType");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEBool OnDemandEnabled {
                get {
                    return this.OnDemandEnabledField;
                }
                set {
                    if ((object.ReferenceEquals(this.OnDemandEnabledField, value) != true)) {
                        this.OnDemandEnabledField = value;
                        this.RaisePropertyChanged("OnDemandEnabled");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Collections.ObjectModel.ObservableCollection<MasterEditor.VPNService.VPNPayload.IPSecPayload.OnDemandVPNEntry> OnDemandVPNEntryList {
                get {
                    return this.OnDemandVPNEntryListField;
                }
                set {
                    if ((object.ReferenceEquals(this.OnDemandVPNEntryListField, value) != true)) {
                        this.OnDemandVPNEntryListField = value;
                        this.RaisePropertyChanged("OnDemandVPNEntryList");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEString PayloadCertificateUUID {
                get {
                    return this.PayloadCertificateUUIDField;
                }
                set {
                    if ((object.ReferenceEquals(this.PayloadCertificateUUIDField, value) != true)) {
                        this.PayloadCertificateUUIDField = value;
                        this.RaisePropertyChanged("PayloadCertificateUUID");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEBool PromptForVPNPIN {
                get {
                    return this.PromptForVPNPINField;
                }
                set {
                    if ((object.ReferenceEquals(this.PromptForVPNPINField, value) != true)) {
                        this.PromptForVPNPINField = value;
                        this.RaisePropertyChanged("PromptForVPNPIN");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEString RemoteAddress {
                get {
                    return this.RemoteAddressField;
                }
                set {
                    if ((object.ReferenceEquals(this.RemoteAddressField, value) != true)) {
                        this.RemoteAddressField = value;
                        this.RaisePropertyChanged("RemoteAddress");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEString SharedSecret {
                get {
                    return this.SharedSecretField;
                }
                set {
                    if ((object.ReferenceEquals(this.SharedSecretField, value) != true)) {
                        this.SharedSecretField = value;
                        this.RaisePropertyChanged("SharedSecret");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEBool XAuthEnabled {
                get {
                    return this.XAuthEnabledField;
                }
                set {
                    if ((object.ReferenceEquals(this.XAuthEnabledField, value) != true)) {
                        this.XAuthEnabledField = value;
                        this.RaisePropertyChanged("XAuthEnabled");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEString XAuthName {
                get {
                    return this.XAuthNameField;
                }
                set {
                    if ((object.ReferenceEquals(this.XAuthNameField, value) != true)) {
                        this.XAuthNameField = value;
                        this.RaisePropertyChanged("XAuthName");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEBool XAuthPasswordEncryption {
                get {
                    return this.XAuthPasswordEncryptionField;
                }
                set {
                    if ((object.ReferenceEquals(this.XAuthPasswordEncryptionField, value) != true)) {
                        this.XAuthPasswordEncryptionField = value;
                        this.RaisePropertyChanged("XAuthPasswordEncryption");
                    }
                }
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            protected void RaisePropertyChanged(string propertyName) {
                System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
                if ((propertyChanged != null)) {
                    propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }

            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
            [System.Runtime.Serialization.DataContractAttribute(Name="VPNPayload.IPSecPayload.OnDemandVPNEntry", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
            [System.Diagnostics.DebuggerStepThroughAttribute()]
            public class OnDemandVPNEntry : object, System.ComponentModel.INotifyPropertyChanged {
                
                private MasterPolicyEditorLib.MPEString RemoteAddressField;
                
                private MasterPolicyEditorLib.MPEEnum<MasterEditor.VPNService.VPNPayload.IPSecPayload.OnDemandVPNEntryActions> VPNDemandActionField;
                
                [System.Runtime.Serialization.DataMemberAttribute()]
                public MasterPolicyEditorLib.MPEString RemoteAddress {
                    get {
                        return this.RemoteAddressField;
                    }
                    set {
                        if ((object.ReferenceEquals(this.RemoteAddressField, value) != true)) {
                            this.RemoteAddressField = value;
                            this.RaisePropertyChanged("RemoteAddress");
                        }
                    }
                }
                
                [System.Runtime.Serialization.DataMemberAttribute()]
                public MasterPolicyEditorLib.MPEEnum<MasterEditor.VPNService.VPNPayload.IPSecPayload.OnDemandVPNEntryActions> VPNDemandAction {
                    get {
                        return this.VPNDemandActionField;
                    }
                    set {
                        if ((object.ReferenceEquals(this.VPNDemandActionField, value) != true)) {
                            this.VPNDemandActionField = value;
                            this.RaisePropertyChanged("VPNDemandAction");
                        }
                    }
                }

                public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
                protected void RaisePropertyChanged(string propertyName) {
                    System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
                    if ((propertyChanged != null)) {
                        propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                    }
                }
            }

            [System.Runtime.Serialization.DataContractAttribute(Name="VPNPayload.IPSecPayload.AuthenticationMethods", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
            public enum AuthenticationMethods {
                
                [System.Runtime.Serialization.EnumMemberAttribute()]
                SharedSecret = 0,
                
                [System.Runtime.Serialization.EnumMemberAttribute()]
                Certificate = 1,
            }

            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
            [System.Runtime.Serialization.DataContractAttribute(Name="VPNPayload.IPSecPayload.OnDemandVPNEntryActions", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
            public enum OnDemandVPNEntryActions {
                
                [System.Runtime.Serialization.EnumMemberAttribute()]
                AlwaysEstablish = 0,
                
                [System.Runtime.Serialization.EnumMemberAttribute()]
                NeverEstablish = 1,
                
                [System.Runtime.Serialization.EnumMemberAttribute()]
                EstablishIfNeeded = 2,
            }
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="VPNPayload.IPv4Payload", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
        public class IPv4Payload : object, System.ComponentModel.INotifyPropertyChanged {
            
            private MasterPolicyEditorLib.MPEBool OverridePrimaryField;
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEBool OverridePrimary {
                get {
                    return this.OverridePrimaryField;
                }
                set {
                    if ((object.ReferenceEquals(this.OverridePrimaryField, value) != true)) {
                        this.OverridePrimaryField = value;
                        this.RaisePropertyChanged("OverridePrimary");
                    }
                }
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            protected void RaisePropertyChanged(string propertyName) {
                System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
                if ((propertyChanged != null)) {
                    propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="VPNPayload.PPPPayload", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
        public class PPPPayload : object, System.ComponentModel.INotifyPropertyChanged {
            
            private MasterPolicyEditorLib.MPEBool AuthEAPPluginsField;
            
            private MasterPolicyEditorLib.MPEString AuthNameField;
            
            private MasterPolicyEditorLib.MPEString AuthPasswordField;
            
            private MasterPolicyEditorLib.MPEBool AuthProtocolField;
            
            private MasterPolicyEditorLib.MPEBool CCPEnabledField;
            
            private MasterPolicyEditorLib.MPEBool CCPMPPE128EnabledField;
            
            private MasterPolicyEditorLib.MPEBool CCPMPPE40EnabledField;
            
            private MasterPolicyEditorLib.MPEString CommRemoteAddressField;
            
            private MasterPolicyEditorLib.MPEBool TokenCardField;
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEBool AuthEAPPlugins {
                get {
                    return this.AuthEAPPluginsField;
                }
                set {
                    if ((object.ReferenceEquals(this.AuthEAPPluginsField, value) != true)) {
                        this.AuthEAPPluginsField = value;
                        this.RaisePropertyChanged("AuthEAPPlugins");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEString AuthName {
                get {
                    return this.AuthNameField;
                }
                set {
                    if ((object.ReferenceEquals(this.AuthNameField, value) != true)) {
                        this.AuthNameField = value;
                        this.RaisePropertyChanged("AuthName");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEString AuthPassword {
                get {
                    return this.AuthPasswordField;
                }
                set {
                    if ((object.ReferenceEquals(this.AuthPasswordField, value) != true)) {
                        this.AuthPasswordField = value;
                        this.RaisePropertyChanged("AuthPassword");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEBool AuthProtocol {
                get {
                    return this.AuthProtocolField;
                }
                set {
                    if ((object.ReferenceEquals(this.AuthProtocolField, value) != true)) {
                        this.AuthProtocolField = value;
                        this.RaisePropertyChanged("AuthProtocol");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEBool CCPEnabled {
                get {
                    return this.CCPEnabledField;
                }
                set {
                    if ((object.ReferenceEquals(this.CCPEnabledField, value) != true)) {
                        this.CCPEnabledField = value;
                        this.RaisePropertyChanged("CCPEnabled");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEBool CCPMPPE128Enabled {
                get {
                    return this.CCPMPPE128EnabledField;
                }
                set {
                    if ((object.ReferenceEquals(this.CCPMPPE128EnabledField, value) != true)) {
                        this.CCPMPPE128EnabledField = value;
                        this.RaisePropertyChanged("CCPMPPE128Enabled");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEBool CCPMPPE40Enabled {
                get {
                    return this.CCPMPPE40EnabledField;
                }
                set {
                    if ((object.ReferenceEquals(this.CCPMPPE40EnabledField, value) != true)) {
                        this.CCPMPPE40EnabledField = value;
                        this.RaisePropertyChanged("CCPMPPE40Enabled");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEString CommRemoteAddress {
                get {
                    return this.CommRemoteAddressField;
                }
                set {
                    if ((object.ReferenceEquals(this.CommRemoteAddressField, value) != true)) {
                        this.CommRemoteAddressField = value;
                        this.RaisePropertyChanged("CommRemoteAddress");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEBool TokenCard {
                get {
                    return this.TokenCardField;
                }
                set {
                    if ((object.ReferenceEquals(this.TokenCardField, value) != true)) {
                        this.TokenCardField = value;
                        this.RaisePropertyChanged("TokenCard");
                    }
                }
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            protected void RaisePropertyChanged(string propertyName) {
                System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
                if ((propertyChanged != null)) {
                    propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="VPNPayload.ProxiesPayload", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
        public class ProxiesPayload : object, System.ComponentModel.INotifyPropertyChanged {
            
            private MasterPolicyEditorLib.MPEBool HTTPEnableField;
            
            private MasterPolicyEditorLib.MPEInt HTTPPortField;
            
            private MasterPolicyEditorLib.MPEString HTTPProxyField;
            
            private MasterPolicyEditorLib.MPEString HTTPProxyPasswordField;
            
            private MasterPolicyEditorLib.MPEString HTTPProxyUsernameField;
            
            private MasterPolicyEditorLib.MPEBool HTTPSEnableField;
            
            private MasterPolicyEditorLib.MPEInt HTTPSPortField;
            
            private MasterPolicyEditorLib.MPEString HTTPSProxyField;
            
            private MasterPolicyEditorLib.MPEBool ProxyAutoConfigEnableField;
            
            private MasterPolicyEditorLib.MPEString ProxyAutoConfigURLStringField;
            
            private MasterPolicyEditorLib.MPEBool ProxyAutoDiscoveryEnableField;
            
            private MasterPolicyEditorLib.MPEEnum<MasterEditor.VPNService.VPNPayload.ProxiesPayload.ProxyConfigTypes> ProxyConfigTypeField;
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEBool HTTPEnable {
                get {
                    return this.HTTPEnableField;
                }
                set {
                    if ((object.ReferenceEquals(this.HTTPEnableField, value) != true)) {
                        this.HTTPEnableField = value;
                        this.RaisePropertyChanged("HTTPEnable");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEInt HTTPPort {
                get {
                    return this.HTTPPortField;
                }
                set {
                    if ((object.ReferenceEquals(this.HTTPPortField, value) != true)) {
                        this.HTTPPortField = value;
                        this.RaisePropertyChanged("HTTPPort");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEString HTTPProxy {
                get {
                    return this.HTTPProxyField;
                }
                set {
                    if ((object.ReferenceEquals(this.HTTPProxyField, value) != true)) {
                        this.HTTPProxyField = value;
                        this.RaisePropertyChanged("HTTPProxy");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEString HTTPProxyPassword {
                get {
                    return this.HTTPProxyPasswordField;
                }
                set {
                    if ((object.ReferenceEquals(this.HTTPProxyPasswordField, value) != true)) {
                        this.HTTPProxyPasswordField = value;
                        this.RaisePropertyChanged("HTTPProxyPassword");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEString HTTPProxyUsername {
                get {
                    return this.HTTPProxyUsernameField;
                }
                set {
                    if ((object.ReferenceEquals(this.HTTPProxyUsernameField, value) != true)) {
                        this.HTTPProxyUsernameField = value;
                        this.RaisePropertyChanged("HTTPProxyUsername");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEBool HTTPSEnable {
                get {
                    return this.HTTPSEnableField;
                }
                set {
                    if ((object.ReferenceEquals(this.HTTPSEnableField, value) != true)) {
                        this.HTTPSEnableField = value;
                        this.RaisePropertyChanged("HTTPSEnable");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEInt HTTPSPort {
                get {
                    return this.HTTPSPortField;
                }
                set {
                    if ((object.ReferenceEquals(this.HTTPSPortField, value) != true)) {
                        this.HTTPSPortField = value;
                        this.RaisePropertyChanged("HTTPSPort");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEString HTTPSProxy {
                get {
                    return this.HTTPSProxyField;
                }
                set {
                    if ((object.ReferenceEquals(this.HTTPSProxyField, value) != true)) {
                        this.HTTPSProxyField = value;
                        this.RaisePropertyChanged("HTTPSProxy");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEBool ProxyAutoConfigEnable {
                get {
                    return this.ProxyAutoConfigEnableField;
                }
                set {
                    if ((object.ReferenceEquals(this.ProxyAutoConfigEnableField, value) != true)) {
                        this.ProxyAutoConfigEnableField = value;
                        this.RaisePropertyChanged("ProxyAutoConfigEnable");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEString ProxyAutoConfigURLString {
                get {
                    return this.ProxyAutoConfigURLStringField;
                }
                set {
                    if ((object.ReferenceEquals(this.ProxyAutoConfigURLStringField, value) != true)) {
                        this.ProxyAutoConfigURLStringField = value;
                        this.RaisePropertyChanged("ProxyAutoConfigURLString");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEBool ProxyAutoDiscoveryEnable {
                get {
                    return this.ProxyAutoDiscoveryEnableField;
                }
                set {
                    if ((object.ReferenceEquals(this.ProxyAutoDiscoveryEnableField, value) != true)) {
                        this.ProxyAutoDiscoveryEnableField = value;
                        this.RaisePropertyChanged("ProxyAutoDiscoveryEnable");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEEnum<MasterEditor.VPNService.VPNPayload.ProxiesPayload.ProxyConfigTypes> ProxyConfigType {
                get {
                    return this.ProxyConfigTypeField;
                }
                set {
                    if ((object.ReferenceEquals(this.ProxyConfigTypeField, value) != true)) {
                        this.ProxyConfigTypeField = value;
                        this.RaisePropertyChanged("ProxyConfigType");
                    }
                }
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            protected void RaisePropertyChanged(string propertyName) {
                System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
                if ((propertyChanged != null)) {
                    propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }

            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
            [System.Runtime.Serialization.DataContractAttribute(Name="VPNPayload.ProxiesPayload.ProxyConfigTypes", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
            public enum ProxyConfigTypes {
                
                [System.Runtime.Serialization.EnumMemberAttribute()]
                None = 0,
                
                [System.Runtime.Serialization.EnumMemberAttribute()]
                Manual = 1,
                
                [System.Runtime.Serialization.EnumMemberAttribute()]
                Automatic = 2,
            }
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="VPNPayload.VendorConfigPayload", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
        public class VendorConfigPayload : object, System.ComponentModel.INotifyPropertyChanged {
            
            private System.Collections.ObjectModel.ObservableCollection<MasterEditor.VPNService.VPNPayload.VendorConfigPayload.VendorConfigCustomDataItem> CustomDataDictField;
            
            private MasterPolicyEditorLib.MPEString GroupField;
            
            private MasterPolicyEditorLib.MPEString IdentifierField;
            
            private MasterPolicyEditorLib.MPEString RealmField;
            
            private MasterPolicyEditorLib.MPEString RoleField;
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Collections.ObjectModel.ObservableCollection<MasterEditor.VPNService.VPNPayload.VendorConfigPayload.VendorConfigCustomDataItem> CustomDataDict {
                get {
                    return this.CustomDataDictField;
                }
                set {
                    if ((object.ReferenceEquals(this.CustomDataDictField, value) != true)) {
                        this.CustomDataDictField = value;
                        this.RaisePropertyChanged("CustomDataDict");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEString Group {
                get {
                    return this.GroupField;
                }
                set {
                    if ((object.ReferenceEquals(this.GroupField, value) != true)) {
                        this.GroupField = value;
                        this.RaisePropertyChanged("Group");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEString Identifier {
                get {
                    return this.IdentifierField;
                }
                set {
                    if ((object.ReferenceEquals(this.IdentifierField, value) != true)) {
                        this.IdentifierField = value;
                        this.RaisePropertyChanged("Identifier");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEString Realm {
                get {
                    return this.RealmField;
                }
                set {
                    if ((object.ReferenceEquals(this.RealmField, value) != true)) {
                        this.RealmField = value;
                        this.RaisePropertyChanged("Realm");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEString Role {
                get {
                    return this.RoleField;
                }
                set {
                    if ((object.ReferenceEquals(this.RoleField, value) != true)) {
                        this.RoleField = value;
                        this.RaisePropertyChanged("Role");
                    }
                }
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            protected void RaisePropertyChanged(string propertyName) {
                System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
                if ((propertyChanged != null)) {
                    propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }

            [System.Runtime.Serialization.DataContractAttribute(Name="VPNPayload.VendorConfigPayload.VendorConfigCustomDataItem", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
            [System.Diagnostics.DebuggerStepThroughAttribute()]
            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
            public class VendorConfigCustomDataItem : object, System.ComponentModel.INotifyPropertyChanged {
                
                private string KeyField;
                
                private string ValueField;
                
                [System.Runtime.Serialization.DataMemberAttribute()]
                public string Key {
                    get {
                        return this.KeyField;
                    }
                    set {
                        if ((object.ReferenceEquals(this.KeyField, value) != true)) {
                            this.KeyField = value;
                            this.RaisePropertyChanged("Key");
                        }
                    }
                }
                
                [System.Runtime.Serialization.DataMemberAttribute()]
                public string Value {
                    get {
                        return this.ValueField;
                    }
                    set {
                        if ((object.ReferenceEquals(this.ValueField, value) != true)) {
                            this.ValueField = value;
                            this.RaisePropertyChanged("Value");
                        }
                    }
                }

                public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
                protected void RaisePropertyChanged(string propertyName) {
                    System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
                    if ((propertyChanged != null)) {
                        propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                    }
                }
            }
        }

        [System.Runtime.Serialization.DataContractAttribute(Name="VPNPayload.VPNAllTypes", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        public enum VPNAllTypes {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            L2TP = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            PPTP = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            IPSec = 2,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Cisco = 3,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Juniper = 4,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            F5Edge = 5,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Custom = 6,
        }

        [System.Runtime.Serialization.DataContractAttribute(Name="VPNPayload.VPNSubTypes", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        public enum VPNSubTypes {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            None = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Cisco = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Juniper = 2,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            F5Edge = 3,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Custom = 4,
        }

        [System.Runtime.Serialization.DataContractAttribute(Name="VPNPayload.VPNTypes", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        public enum VPNTypes {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            L2TP = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            PPTP = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            IPSec = 2,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            VPN = 3,
        }
    }
}
