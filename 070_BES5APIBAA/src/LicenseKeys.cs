namespace BES5API.BAA {
    using System;
    using System.Xml.Serialization;

    [Serializable()]
    [XmlType(Namespace = "http://www.rim.com/com.rim.bes.bas.dto")]
    [XmlInclude(typeof(LicenseKeys))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public abstract class LicenseKeysType: BASBaseDTO {
        
        private LicenseKeyCategoryTypeEnumType typeField;
        
        private bool typeFieldSpecified;
        
        private int dispatcherLimitField;
        
        private bool dispatcherLimitFieldSpecified;
        
        private int evaluationLengthField;
        
        private bool evaluationLengthFieldSpecified;
        
        private int expiryDateField;
        
        private bool expiryDateFieldSpecified;
        
        private int expiryTimeLeftField;
        
        private bool expiryTimeLeftFieldSpecified;
        
        private int freeDispatcherSeatsField;
        
        private bool freeDispatcherSeatsFieldSpecified;
        
        private bool isEvaluationField;
        
        private bool isEvaluationFieldSpecified;
        
        private bool isUnlimitedDispatcherField;
        
        private bool isUnlimitedDispatcherFieldSpecified;
        
        private bool isUnlimitedMDSField;
        
        private bool isUnlimitedMDSFieldSpecified;
        
        private LicenseKeyProperties[] licenseKeyPropertiesField;
        
        private int mdsLimitField;
        
        private bool mdsLimitFieldSpecified;
        
        private int usedDispatcherSeatsField;
        
        private bool usedDispatcherSeatsFieldSpecified;
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 0)]
        public LicenseKeyCategoryTypeEnumType type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
                this.RaisePropertyChanged("type");
            }
        }
        
        [XmlIgnore()]
        public bool typeSpecified {
            get {
                return this.typeFieldSpecified;
            }
            set {
                this.typeFieldSpecified = value;
                this.RaisePropertyChanged("typeSpecified");
            }
        }
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 1)]
        public int dispatcherLimit {
            get {
                return this.dispatcherLimitField;
            }
            set {
                this.dispatcherLimitField = value;
                this.RaisePropertyChanged("dispatcherLimit");
            }
        }
        
        [XmlIgnore()]
        public bool dispatcherLimitSpecified {
            get {
                return this.dispatcherLimitFieldSpecified;
            }
            set {
                this.dispatcherLimitFieldSpecified = value;
                this.RaisePropertyChanged("dispatcherLimitSpecified");
            }
        }
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 2)]
        public int evaluationLength {
            get {
                return this.evaluationLengthField;
            }
            set {
                this.evaluationLengthField = value;
                this.RaisePropertyChanged("evaluationLength");
            }
        }
        
        [XmlIgnore()]
        public bool evaluationLengthSpecified {
            get {
                return this.evaluationLengthFieldSpecified;
            }
            set {
                this.evaluationLengthFieldSpecified = value;
                this.RaisePropertyChanged("evaluationLengthSpecified");
            }
        }
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 3)]
        public int expiryDate {
            get {
                return this.expiryDateField;
            }
            set {
                this.expiryDateField = value;
                this.RaisePropertyChanged("expiryDate");
            }
        }
        
        [XmlIgnore()]
        public bool expiryDateSpecified {
            get {
                return this.expiryDateFieldSpecified;
            }
            set {
                this.expiryDateFieldSpecified = value;
                this.RaisePropertyChanged("expiryDateSpecified");
            }
        }
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 4)]
        public int expiryTimeLeft {
            get {
                return this.expiryTimeLeftField;
            }
            set {
                this.expiryTimeLeftField = value;
                this.RaisePropertyChanged("expiryTimeLeft");
            }
        }
        
        [XmlIgnore()]
        public bool expiryTimeLeftSpecified {
            get {
                return this.expiryTimeLeftFieldSpecified;
            }
            set {
                this.expiryTimeLeftFieldSpecified = value;
                this.RaisePropertyChanged("expiryTimeLeftSpecified");
            }
        }
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 5)]
        public int freeDispatcherSeats {
            get {
                return this.freeDispatcherSeatsField;
            }
            set {
                this.freeDispatcherSeatsField = value;
                this.RaisePropertyChanged("freeDispatcherSeats");
            }
        }
        
        [XmlIgnore()]
        public bool freeDispatcherSeatsSpecified {
            get {
                return this.freeDispatcherSeatsFieldSpecified;
            }
            set {
                this.freeDispatcherSeatsFieldSpecified = value;
                this.RaisePropertyChanged("freeDispatcherSeatsSpecified");
            }
        }
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 6)]
        public bool isEvaluation {
            get {
                return this.isEvaluationField;
            }
            set {
                this.isEvaluationField = value;
                this.RaisePropertyChanged("isEvaluation");
            }
        }
        
        [XmlIgnore()]
        public bool isEvaluationSpecified {
            get {
                return this.isEvaluationFieldSpecified;
            }
            set {
                this.isEvaluationFieldSpecified = value;
                this.RaisePropertyChanged("isEvaluationSpecified");
            }
        }
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 7)]
        public bool isUnlimitedDispatcher {
            get {
                return this.isUnlimitedDispatcherField;
            }
            set {
                this.isUnlimitedDispatcherField = value;
                this.RaisePropertyChanged("isUnlimitedDispatcher");
            }
        }
        
        [XmlIgnore()]
        public bool isUnlimitedDispatcherSpecified {
            get {
                return this.isUnlimitedDispatcherFieldSpecified;
            }
            set {
                this.isUnlimitedDispatcherFieldSpecified = value;
                this.RaisePropertyChanged("isUnlimitedDispatcherSpecified");
            }
        }
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 8)]
        public bool isUnlimitedMDS {
            get {
                return this.isUnlimitedMDSField;
            }
            set {
                this.isUnlimitedMDSField = value;
                this.RaisePropertyChanged("isUnlimitedMDS");
            }
        }
        
        [XmlIgnore()]
        public bool isUnlimitedMDSSpecified {
            get {
                return this.isUnlimitedMDSFieldSpecified;
            }
            set {
                this.isUnlimitedMDSFieldSpecified = value;
                this.RaisePropertyChanged("isUnlimitedMDSSpecified");
            }
        }
        
        [XmlElement("licenseKeyProperties", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 9)]
        public LicenseKeyProperties[] licenseKeyProperties {
            get {
                return this.licenseKeyPropertiesField;
            }
            set {
                this.licenseKeyPropertiesField = value;
                this.RaisePropertyChanged("licenseKeyProperties");
            }
        }
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 10)]
        public int mdsLimit {
            get {
                return this.mdsLimitField;
            }
            set {
                this.mdsLimitField = value;
                this.RaisePropertyChanged("mdsLimit");
            }
        }
        
        [XmlIgnore()]
        public bool mdsLimitSpecified {
            get {
                return this.mdsLimitFieldSpecified;
            }
            set {
                this.mdsLimitFieldSpecified = value;
                this.RaisePropertyChanged("mdsLimitSpecified");
            }
        }
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 11)]
        public int usedDispatcherSeats {
            get {
                return this.usedDispatcherSeatsField;
            }
            set {
                this.usedDispatcherSeatsField = value;
                this.RaisePropertyChanged("usedDispatcherSeats");
            }
        }
        
        [XmlIgnore()]
        public bool usedDispatcherSeatsSpecified {
            get {
                return this.usedDispatcherSeatsFieldSpecified;
            }
            set {
                this.usedDispatcherSeatsFieldSpecified = value;
                this.RaisePropertyChanged("usedDispatcherSeatsSpecified");
            }
        }
    }
    
    [Serializable()]
    [XmlType(Namespace = "http://www.rim.com/com.rim.bes.bas.dto")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class LicenseKeys: LicenseKeysType {
    }
}
