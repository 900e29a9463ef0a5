namespace MasterEditor.VPNService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="BasicPayload", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(MasterEditor.VPNService.VPNPayload))]
    public class BasicPayload : object, System.ComponentModel.INotifyPropertyChanged {
        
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
}
