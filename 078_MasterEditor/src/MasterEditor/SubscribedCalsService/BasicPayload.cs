namespace MasterEditor.SubscribedCalsService {
    using System.Runtime.Serialization;
    using System;
    
    
    /// <summary>
    /// Represents the BasicPayload data contract
    /// shared by all payload types
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="BasicPayload", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web")]    
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(MasterEditor.SubscribedCalsService.SubscribedCalsPayload))]
    public class BasicPayload : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string PayloadDescriptionField;
        
        private string PayloadDisplayNameField;
        
        private string PayloadIdentifierField;
        
        private string PayloadOrganizationField;
        
        private string PayloadTypeField;
        
        private string PayloadUUIDField;
        
        private int PayloadVersionField;
        
        /// <summary>
        /// Event handler for changed properties
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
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
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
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
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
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
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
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
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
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
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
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
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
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
        
        /// <summary>
        /// Raises PropertyChanged events
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
