namespace BES5API.BAA {
    using System;
    using System.Xml.Serialization;

    [Serializable()]
    [XmlType(Namespace = "http://www.rim.com/com.rim.bes.bas.dto")]
    [XmlInclude(typeof(OrganizationBrandingInformation))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public abstract class OrganizationBrandingInformationType: BASBaseDTO {
        
        private string fontColour1Field;
        
        private string fontColour2Field;
        
        private string fontColour3Field;
        
        private string fontColour4Field;
        
        private string fontColour5Field;
        
        private string fontColour6Field;
        
        private string fontColour7Field;
        
        private string fontColour8Field;
        
        private int organizationIdField;
        
        private bool organizationIdFieldSpecified;
        
        private OrganizationLocaleBrandingInformation[] organizationLocaleBrandingInformationField;
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 0)]
        public string fontColour1 {
            get {
                return this.fontColour1Field;
            }
            set {
                this.fontColour1Field = value;
                this.RaisePropertyChanged("fontColour1");
            }
        }
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 1)]
        public string fontColour2 {
            get {
                return this.fontColour2Field;
            }
            set {
                this.fontColour2Field = value;
                this.RaisePropertyChanged("fontColour2");
            }
        }
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 2)]
        public string fontColour3 {
            get {
                return this.fontColour3Field;
            }
            set {
                this.fontColour3Field = value;
                this.RaisePropertyChanged("fontColour3");
            }
        }
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 3)]
        public string fontColour4 {
            get {
                return this.fontColour4Field;
            }
            set {
                this.fontColour4Field = value;
                this.RaisePropertyChanged("fontColour4");
            }
        }
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 4)]
        public string fontColour5 {
            get {
                return this.fontColour5Field;
            }
            set {
                this.fontColour5Field = value;
                this.RaisePropertyChanged("fontColour5");
            }
        }
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 5)]
        public string fontColour6 {
            get {
                return this.fontColour6Field;
            }
            set {
                this.fontColour6Field = value;
                this.RaisePropertyChanged("fontColour6");
            }
        }
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 6)]
        public string fontColour7 {
            get {
                return this.fontColour7Field;
            }
            set {
                this.fontColour7Field = value;
                this.RaisePropertyChanged("fontColour7");
            }
        }
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 7)]
        public string fontColour8 {
            get {
                return this.fontColour8Field;
            }
            set {
                this.fontColour8Field = value;
                this.RaisePropertyChanged("fontColour8");
            }
        }
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 8)]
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
        
        [XmlElement("organizationLocaleBrandingInformation", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 9)]
        public OrganizationLocaleBrandingInformation[] organizationLocaleBrandingInformation {
            get {
                return this.organizationLocaleBrandingInformationField;
            }
            set {
                this.organizationLocaleBrandingInformationField = value;
                this.RaisePropertyChanged("organizationLocaleBrandingInformation");
            }
        }
    }
    
    [Serializable()]
    [XmlType(Namespace = "http://www.rim.com/com.rim.bes.bas.dto")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OrganizationBrandingInformation: OrganizationBrandingInformationType {
    }
}
