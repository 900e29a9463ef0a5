namespace MasterEditor.LDAPService {
    using System.Runtime.Serialization;
    using System;
    using System.ComponentModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(MasterEditor.LDAPService.LDAPPayload))]
    [System.Runtime.Serialization.DataContractAttribute(Name="BasicPayload", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
    public partial class BasicPayload : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string PayloadDescriptionField;
        
        private string PayloadDisplayNameField;
        
        private string PayloadIdentifierField;
        
        private string PayloadOrganizationField;
        
        private string PayloadTypeField;
        
        private string PayloadUUIDField;
        
        private int PayloadVersionField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PayloadDescription {
            get {
                return this.PayloadDescriptionField;
            }
            set {
                if ((object.ReferenceEquals(this.PayloadDescriptionField, value) != true)) {
                    this.PayloadDescriptionField = value;
                    this.RaisePropertyChanged("PayloadDescription");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PayloadDisplayName {
            get {
                return this.PayloadDisplayNameField;
            }
            set {
                if ((object.ReferenceEquals(this.PayloadDisplayNameField, value) != true)) {
                    this.PayloadDisplayNameField = value;
                    this.RaisePropertyChanged("PayloadDisplayName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PayloadIdentifier {
            get {
                return this.PayloadIdentifierField;
            }
            set {
                if ((object.ReferenceEquals(this.PayloadIdentifierField, value) != true)) {
                    this.PayloadIdentifierField = value;
                    this.RaisePropertyChanged("PayloadIdentifier");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PayloadOrganization {
            get {
                return this.PayloadOrganizationField;
            }
            set {
                if ((object.ReferenceEquals(this.PayloadOrganizationField, value) != true)) {
                    this.PayloadOrganizationField = value;
                    this.RaisePropertyChanged("PayloadOrganization");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PayloadType {
            get {
                return this.PayloadTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.PayloadTypeField, value) != true)) {
                    this.PayloadTypeField = value;
                    this.RaisePropertyChanged("PayloadType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PayloadUUID {
            get {
                return this.PayloadUUIDField;
            }
            set {
                if ((object.ReferenceEquals(this.PayloadUUIDField, value) != true)) {
                    this.PayloadUUIDField = value;
                    this.RaisePropertyChanged("PayloadUUID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int PayloadVersion {
            get {
                return this.PayloadVersionField;
            }
            set {
                if ((this.PayloadVersionField.Equals(value) != true)) {
                    this.PayloadVersionField = value;
                    this.RaisePropertyChanged("PayloadVersion");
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="LDAPPayload", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
    public partial class LDAPPayload : MasterEditor.LDAPService.BasicPayload {
        
        private MasterPolicyEditorLib.MPEString LDAPAccountDescriptionField;
        
        private MasterPolicyEditorLib.MPEString LDAPAccountHostNameField;
        
        private MasterPolicyEditorLib.MPEString LDAPAccountPasswordField;
        
        private MasterPolicyEditorLib.MPEBool LDAPAccountUseSSLField;
        
        private MasterPolicyEditorLib.MPEString LDAPAccountUsernameField;
        
        private System.Collections.ObjectModel.ObservableCollection<MasterEditor.LDAPService.LDAPPayload.LDAPSearchSetting> LDAPSearchSettingsField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterPolicyEditorLib.MPEString LDAPAccountDescription {
            get {
                return this.LDAPAccountDescriptionField;
            }
            set {
                if ((object.ReferenceEquals(this.LDAPAccountDescriptionField, value) != true)) {
                    this.LDAPAccountDescriptionField = value;
                    this.RaisePropertyChanged("LDAPAccountDescription");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterPolicyEditorLib.MPEString LDAPAccountHostName {
            get {
                return this.LDAPAccountHostNameField;
            }
            set {
                if ((object.ReferenceEquals(this.LDAPAccountHostNameField, value) != true)) {
                    this.LDAPAccountHostNameField = value;
                    this.RaisePropertyChanged("LDAPAccountHostName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterPolicyEditorLib.MPEString LDAPAccountPassword {
            get {
                return this.LDAPAccountPasswordField;
            }
            set {
                if ((object.ReferenceEquals(this.LDAPAccountPasswordField, value) != true)) {
                    this.LDAPAccountPasswordField = value;
                    this.RaisePropertyChanged("LDAPAccountPassword");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterPolicyEditorLib.MPEBool LDAPAccountUseSSL {
            get {
                return this.LDAPAccountUseSSLField;
            }
            set {
                if ((object.ReferenceEquals(this.LDAPAccountUseSSLField, value) != true)) {
                    this.LDAPAccountUseSSLField = value;
                    this.RaisePropertyChanged("LDAPAccountUseSSL");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterPolicyEditorLib.MPEString LDAPAccountUsername {
            get {
                return this.LDAPAccountUsernameField;
            }
            set {
                if ((object.ReferenceEquals(this.LDAPAccountUsernameField, value) != true)) {
                    this.LDAPAccountUsernameField = value;
                    this.RaisePropertyChanged("LDAPAccountUsername");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.ObjectModel.ObservableCollection<MasterEditor.LDAPService.LDAPPayload.LDAPSearchSetting> LDAPSearchSettings {
            get {
                return this.LDAPSearchSettingsField;
            }
            set {
                if ((object.ReferenceEquals(this.LDAPSearchSettingsField, value) != true)) {
                    this.LDAPSearchSettingsField = value;
                    this.RaisePropertyChanged("LDAPSearchSettings");
                }
            }
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="LDAPPayload.LDAPSearchSetting", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
        public partial class LDAPSearchSetting : object, System.ComponentModel.INotifyPropertyChanged {
            
            private MasterPolicyEditorLib.MPEString LDAPSearchSettingDescriptionField;
            
            private MasterPolicyEditorLib.MPEEnum<MasterEditor.LDAPService.LDAPPayload.LDAPScope> LDAPSearchSettingScopeField;
            
            private MasterPolicyEditorLib.MPEString LDAPSearchSettingSearchBaseField;
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEString LDAPSearchSettingDescription {
                get {
                    return this.LDAPSearchSettingDescriptionField;
                }
                set {
                    if ((object.ReferenceEquals(this.LDAPSearchSettingDescriptionField, value) != true)) {
                        this.LDAPSearchSettingDescriptionField = value;
                        this.RaisePropertyChanged("LDAPSearchSettingDescription");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEEnum<MasterEditor.LDAPService.LDAPPayload.LDAPScope> LDAPSearchSettingScope {
                get {
                    return this.LDAPSearchSettingScopeField;
                }
                set {
                    if ((object.ReferenceEquals(this.LDAPSearchSettingScopeField, value) != true)) {
                        this.LDAPSearchSettingScopeField = value;
                        this.RaisePropertyChanged("LDAPSearchSettingScope");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public MasterPolicyEditorLib.MPEString LDAPSearchSettingSearchBase {
                get {
                    return this.LDAPSearchSettingSearchBaseField;
                }
                set {
                    if ((object.ReferenceEquals(this.LDAPSearchSettingSearchBaseField, value) != true)) {
                        this.LDAPSearchSettingSearchBaseField = value;
                        this.RaisePropertyChanged("LDAPSearchSettingSearchBase");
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
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="LDAPPayload.LDAPScope", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
        public enum LDAPScope : int {
            
            /// <remarks/>
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Base = 0,
            
            /// <remarks/>
            [System.Runtime.Serialization.EnumMemberAttribute()]
            OneLevel = 1,
            
            /// <remarks/>
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Subtree = 2,
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetPayloadListCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GetPayloadListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public System.Collections.Generic.Dictionary<string, string> Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((System.Collections.Generic.Dictionary<string, string>)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetPayloadCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GetPayloadCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public MasterEditor.LDAPService.LDAPPayload Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((MasterEditor.LDAPService.LDAPPayload)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class UpdatePayloadCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public UpdatePayloadCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class RemovePayloadCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public RemovePayloadCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[0]));
            }
        }
    }
}
