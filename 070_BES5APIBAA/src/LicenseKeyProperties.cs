namespace BES5API.BAA {
    using System;
    using System.Xml.Serialization;

    [Serializable()]
    [XmlType(Namespace = "http://www.rim.com/com.rim.bes.bas.dto")]
    [XmlInclude(typeof(LicenseKeyProperties))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public abstract class LicenseKeyPropertiesInfoType: BASBaseDTO {
        
        private int dispatcherLimitField;
        
        private bool dispatcherLimitFieldSpecified;
        
        private int evaluationLengthField;
        
        private bool evaluationLengthFieldSpecified;
        
        private bool isEvaluationField;
        
        private bool isEvaluationFieldSpecified;
        
        private bool isUnlimitedDispatcherField;
        
        private bool isUnlimitedDispatcherFieldSpecified;
        
        private bool isUnlimitedMDSField;
        
        private bool isUnlimitedMDSFieldSpecified;
        
        private string keyField;
        
        private int mdsLimitField;
        
        private bool mdsLimitFieldSpecified;
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 0)]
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
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 1)]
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
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 2)]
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
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 3)]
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
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 4)]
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
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 5)]
        public string key {
            get {
                return this.keyField;
            }
            set {
                this.keyField = value;
                this.RaisePropertyChanged("key");
            }
        }
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 6)]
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
    }
    
    [Serializable()]
    [XmlType(Namespace = "http://www.rim.com/com.rim.bes.bas.dto")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class LicenseKeyProperties: LicenseKeyPropertiesInfoType {
    }
}
