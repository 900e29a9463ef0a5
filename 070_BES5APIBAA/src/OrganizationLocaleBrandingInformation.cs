namespace BES5API.BAA {
    using System;
    using System.Xml.Serialization;

    [Serializable()]
    [XmlType(Namespace = "http://www.rim.com/com.rim.bes.bas.dto")]
    [XmlInclude(typeof(OrganizationLocaleBrandingInformation))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public abstract class OrganizationLocaleBrandingInformationType: BASBaseDTO {
        
        private string localeField;
        
        private string localeDescriptionField;
        
        private int organizationIdField;
        
        private bool organizationIdFieldSpecified;
        
        private string webDesktopHelpURLField;
        
        private string webDesktopImageNameField;
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 0)]
        public string locale {
            get {
                return this.localeField;
            }
            set {
                this.localeField = value;
                this.RaisePropertyChanged("locale");
            }
        }
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 1)]
        public string localeDescription {
            get {
                return this.localeDescriptionField;
            }
            set {
                this.localeDescriptionField = value;
                this.RaisePropertyChanged("localeDescription");
            }
        }
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 2)]
        public int organizationId {
            get {
                return this.organizationIdField;
            }
            set {
                this.organizationIdField = value;
                this.RaisePropertyChanged("organizationId");
            }
        }
        
        [XmlIgnore()]
        public bool organizationIdSpecified {
            get {
                return this.organizationIdFieldSpecified;
            }
            set {
                this.organizationIdFieldSpecified = value;
                this.RaisePropertyChanged("organizationIdSpecified");
            }
        }
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 3)]
        public string webDesktopHelpURL {
            get {
                return this.webDesktopHelpURLField;
            }
            set {
                this.webDesktopHelpURLField = value;
                this.RaisePropertyChanged("webDesktopHelpURL");
            }
        }
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 4)]
        public string webDesktopImageName {
            get {
                return this.webDesktopImageNameField;
            }
            set {
                this.webDesktopImageNameField = value;
                this.RaisePropertyChanged("webDesktopImageName");
            }
        }
    }
    
    [Serializable()]
    [XmlType(Namespace = "http://www.rim.com/com.rim.bes.bas.dto")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OrganizationLocaleBrandingInformation: OrganizationLocaleBrandingInformationType {
    }
}
