namespace MasterEditor.MDMService {
    using System.Diagnostics;
    using System.ComponentModel;
    using System;
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="BasicPayload", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(MDMPayload))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class BasicPayload : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string payloadDescriptionField;
        
        private string payloadDisplayNameField;
        
        private string payloadIdentifierField;
        
        private string payloadOrganizationField;
        
        private string payloadTypeField;
        
        private string payloadUUIDField;
        
        private int payloadVersionField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PayloadDescription {
            get {
                return this.payloadDescriptionField;
            }
            set {
                if ((object.ReferenceEquals(this.payloadDescriptionField, value) != true)) {
                    this.payloadDescriptionField = value;
                    this.RaisePropertyChanged("PayloadDescription");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PayloadDisplayName {
            get {
                return this.payloadDisplayNameField;
            }
            set {
                if ((object.ReferenceEquals(this.payloadDisplayNameField, value) != true)) {
                    this.payloadDisplayNameField = value;
                    this.RaisePropertyChanged("PayloadDisplayName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PayloadIdentifier {
            get {
                return this.payloadIdentifierField;
            }
            set {
                if ((object.ReferenceEquals(this.payloadIdentifierField, value) != true)) {
                    this.payloadIdentifierField = value;
                    this.RaisePropertyChanged("PayloadIdentifier");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PayloadOrganization {
            get {
                return this.payloadOrganizationField;
            }
            set {
                if ((object.ReferenceEquals(this.payloadOrganizationField, value) != true)) {
                    this.payloadOrganizationField = value;
                    this.RaisePropertyChanged("PayloadOrganization");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PayloadType {
            get {
                return this.payloadTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.payloadTypeField, value) != true)) {
                    this.payloadTypeField = value;
                    this.RaisePropertyChanged("PayloadType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PayloadUUID {
            get {
                return this.payloadUUIDField;
            }
            set {
                if ((object.ReferenceEquals(this.payloadUUIDField, value) != true)) {
                    this.payloadUUIDField = value;
                    this.RaisePropertyChanged("PayloadUUID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int PayloadVersion {
            get {
                return this.payloadVersionField;
            }
            set {
                if ((this.payloadVersionField.Equals(value) != true)) {
                    this.payloadVersionField = value;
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="MDMPayload", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
    public class MDMPayload : BasicPayload {
        
        private MasterPolicyEditorLib.MPEBool addRemoveConfigurationProfilesField;
        
        private MasterPolicyEditorLib.MPEBool addRemoveProvisioningProfilesField;
        
        private MasterPolicyEditorLib.MPEBool applicationsField;
        
        private MasterPolicyEditorLib.MPEBool changePasswordField;
        
        private MasterPolicyEditorLib.MPEString checkInURLField;

        private MasterPolicyEditorLib.MPEBool generalField;

        private MasterPolicyEditorLib.MPEString identityCertificateUUIDField;
        
        private MasterPolicyEditorLib.MPEBool networkField;

        private MasterPolicyEditorLib.MPEBool queryConfigurationProfilesField;

        private MasterPolicyEditorLib.MPEBool queryProvisioningProfilesField;

        private MasterPolicyEditorLib.MPEBool remoteWipeField;

        private MasterPolicyEditorLib.MPEBool restrictionField;

        private MasterPolicyEditorLib.MPEBool securityField;

        private MasterPolicyEditorLib.MPEString serverURLField;
        
        private MasterPolicyEditorLib.MPEBool signMessageField;

        private MasterPolicyEditorLib.MPEString topicField;

        private MasterPolicyEditorLib.MPEBool useDevelopmentAPNSField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterPolicyEditorLib.MPEBool AddRemoveConfigurationProfiles {
            get {
                return this.addRemoveConfigurationProfilesField;
            }
            set {
                if ((object.ReferenceEquals(this.addRemoveConfigurationProfilesField, value) != true)) {
                    this.addRemoveConfigurationProfilesField = value;
                    this.RaisePropertyChanged("AddRemoveConfigurationProfiles");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterPolicyEditorLib.MPEBool AddRemoveProvisioningProfiles {
            get {
                return this.addRemoveProvisioningProfilesField;
            }
            set {
                if ((object.ReferenceEquals(this.addRemoveProvisioningProfilesField, value) != true)) {
                    this.addRemoveProvisioningProfilesField = value;
                    this.RaisePropertyChanged("AddRemoveProvisioningProfiles");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterPolicyEditorLib.MPEBool Applications {
            get {
                return this.applicationsField;
            }
            set {
                if ((object.ReferenceEquals(this.applicationsField, value) != true)) {
                    this.applicationsField = value;
                    this.RaisePropertyChanged("Applications");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterPolicyEditorLib.MPEBool ChangePassword {
            get {
                return this.changePasswordField;
            }
            set {
                if ((object.ReferenceEquals(this.changePasswordField, value) != true)) {
                    this.changePasswordField = value;
                    this.RaisePropertyChanged("ChangePassword");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterPolicyEditorLib.MPEString CheckInURL {
            get {
                return this.checkInURLField;
            }
            set {
                if ((object.ReferenceEquals(this.checkInURLField, value) != true)) {
                    this.checkInURLField = value;
                    this.RaisePropertyChanged("CheckInURL");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterPolicyEditorLib.MPEBool General {
            get {
                return this.generalField;
            }
            set {
                if ((object.ReferenceEquals(this.generalField, value) != true)) {
                    this.generalField = value;
                    this.RaisePropertyChanged("General");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterPolicyEditorLib.MPEString IdentityCertificateUUID {
            get {
                return this.identityCertificateUUIDField;
            }
            set {
                if ((object.ReferenceEquals(this.identityCertificateUUIDField, value) != true)) {
                    this.identityCertificateUUIDField = value;
                    this.RaisePropertyChanged("IdentityCertificateUUID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterPolicyEditorLib.MPEBool Network {
            get {
                return this.networkField;
            }
            set {
                if ((object.ReferenceEquals(this.networkField, value) != true)) {
                    this.networkField = value;
                    this.RaisePropertyChanged("Network");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterPolicyEditorLib.MPEBool QueryConfigurationProfiles {
            get {
                return this.queryConfigurationProfilesField;
            }
            set {
                if ((object.ReferenceEquals(this.queryConfigurationProfilesField, value) != true)) {
                    this.queryConfigurationProfilesField = value;
                    this.RaisePropertyChanged("QueryConfigurationProfiles");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterPolicyEditorLib.MPEBool QueryProvisioningProfiles {
            get {
                return this.queryProvisioningProfilesField;
            }
            set {
                if ((object.ReferenceEquals(this.queryProvisioningProfilesField, value) != true)) {
                    this.queryProvisioningProfilesField = value;
                    this.RaisePropertyChanged("QueryProvisioningProfiles");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterPolicyEditorLib.MPEBool RemoteWipe {
            get {
                return this.remoteWipeField;
            }
            set {
                if ((object.ReferenceEquals(this.remoteWipeField, value) != true)) {
                    this.remoteWipeField = value;
                    this.RaisePropertyChanged("RemoteWipe");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterPolicyEditorLib.MPEBool Restriction {
            get {
                return this.restrictionField;
            }
            set {
                if ((object.ReferenceEquals(this.restrictionField, value) != true)) {
                    this.restrictionField = value;
                    this.RaisePropertyChanged("Restriction");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterPolicyEditorLib.MPEBool Security {
            get {
                return this.securityField;
            }
            set {
                if ((object.ReferenceEquals(this.securityField, value) != true)) {
                    this.securityField = value;
                    this.RaisePropertyChanged("Security");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterPolicyEditorLib.MPEString ServerURL {
            get {
                return this.serverURLField;
            }
            set {
                if ((object.ReferenceEquals(this.serverURLField, value) != true)) {
                    this.serverURLField = value;
                    this.RaisePropertyChanged("ServerURL");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterPolicyEditorLib.MPEBool SignMessage {
            get {
                return this.signMessageField;
            }
            set {
                if ((object.ReferenceEquals(this.signMessageField, value) != true)) {
                    this.signMessageField = value;
                    this.RaisePropertyChanged("SignMessage");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterPolicyEditorLib.MPEString Topic {
            get {
                return this.topicField;
            }
            set {
                if ((object.ReferenceEquals(this.topicField, value) != true)) {
                    this.topicField = value;
                    this.RaisePropertyChanged("Topic");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MasterPolicyEditorLib.MPEBool UseDevelopmentAPNS {
            get {
                return this.useDevelopmentAPNSField;
            }
            set {
                if ((object.ReferenceEquals(this.useDevelopmentAPNSField, value) != true)) {
                    this.useDevelopmentAPNSField = value;
                    this.RaisePropertyChanged("UseDevelopmentAPNS");
                }
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class GetPayloadListCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GetPayloadListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public System.Collections.Generic.Dictionary<string, string> Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((System.Collections.Generic.Dictionary<string, string>)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetPayloadCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GetPayloadCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public MasterEditor.MDMService.MDMPayload Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((MasterEditor.MDMService.MDMPayload)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class UpdatePayloadCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public UpdatePayloadCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class RemovePayloadCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public RemovePayloadCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[0]));
            }
        }
    }
}
