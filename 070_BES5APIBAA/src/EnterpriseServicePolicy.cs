namespace BES5API.BAA {
    using System;
    using System.Xml.Serialization;

    [Serializable()]
    [XmlType(Namespace = "http://www.rim.com/com.rim.bes.basplugin.dispatcher.dto")]
    [XmlInclude(typeof(EnterpriseServicePolicy))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public abstract class EnterpriseServicePolicyType: BASBaseDTO {
        
        private EnterpriseServicePolicyManufacturers[] enterpriseServicePolicyManufacturersField;
        
        private EnterpriseServicePolicyModels[] enterpriseServicePolicyModelsField;
        
        private EnterpriseServicePolicyPINRanges[] enterpriseServicePolicyPINRangesField;
        
        private EnterpriseServicePolicyPINs[] enterpriseServicePolicyPINsField;
        
        private EnterpriseServicePolicyPINsForUpdate[] enterpriseServicePolicyPINsForUpdateField;
        
        private bool isEnabledField;
        
        private bool isEnabledFieldSpecified;
        
        [XmlElement("enterpriseServicePolicyManufacturers", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 0)]
        public EnterpriseServicePolicyManufacturers[] enterpriseServicePolicyManufacturers {
            get {
                return this.enterpriseServicePolicyManufacturersField;
            }
            set {
                this.enterpriseServicePolicyManufacturersField = value;
                this.RaisePropertyChanged("enterpriseServicePolicyManufacturers");
            }
        }
        
        [XmlElement("enterpriseServicePolicyModels", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 1)]
        public EnterpriseServicePolicyModels[] enterpriseServicePolicyModels {
            get {
                return this.enterpriseServicePolicyModelsField;
            }
            set {
                this.enterpriseServicePolicyModelsField = value;
                this.RaisePropertyChanged("enterpriseServicePolicyModels");
            }
        }
        
        [XmlElement("enterpriseServicePolicyPINRanges", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 2)]
        public EnterpriseServicePolicyPINRanges[] enterpriseServicePolicyPINRanges {
            get {
                return this.enterpriseServicePolicyPINRangesField;
            }
            set {
                this.enterpriseServicePolicyPINRangesField = value;
                this.RaisePropertyChanged("enterpriseServicePolicyPINRanges");
            }
        }
        
        [XmlElement("enterpriseServicePolicyPINs", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 3)]
        public EnterpriseServicePolicyPINs[] enterpriseServicePolicyPINs {
            get {
                return this.enterpriseServicePolicyPINsField;
            }
            set {
                this.enterpriseServicePolicyPINsField = value;
                this.RaisePropertyChanged("enterpriseServicePolicyPINs");
            }
        }
        
        [XmlElement("enterpriseServicePolicyPINsForUpdate", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 4)]
        public EnterpriseServicePolicyPINsForUpdate[] enterpriseServicePolicyPINsForUpdate {
            get {
                return this.enterpriseServicePolicyPINsForUpdateField;
            }
            set {
                this.enterpriseServicePolicyPINsForUpdateField = value;
                this.RaisePropertyChanged("enterpriseServicePolicyPINsForUpdate");
            }
        }
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 5)]
        public bool isEnabled {
            get {
                return this.isEnabledField;
            }
            set {
                this.isEnabledField = value;
                this.RaisePropertyChanged("isEnabled");
            }
        }
        
        [XmlIgnore()]
        public bool isEnabledSpecified {
            get {
                return this.isEnabledFieldSpecified;
            }
            set {
                this.isEnabledFieldSpecified = value;
                this.RaisePropertyChanged("isEnabledSpecified");
            }
        }
    }
    
    [Serializable()]
    [XmlType(Namespace = "http://www.rim.com/com.rim.bes.basplugin.dispatcher.dto")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class EnterpriseServicePolicy: EnterpriseServicePolicyType {
    }
}
