using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace BES5API.BAA {
    /// <remarks/>
    [XmlIncludeAttribute(typeof(JDBCDrivers))]
    [GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [SerializableAttribute()]
    [DesignerCategoryAttribute("code")]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(Namespace = "http://www.rim.com/com.rim.bes.basplugin.mdss.dto")]
    public abstract class JDBCDriverType : BASBaseDTO {
        
        private DatabaseTypeEnumType typeField;
        
        private bool typeFieldSpecified;
        
        private string classnameField;
        
        private string descriptionField;
        
        private string downloadURLField;
        
        private string filePathField;
        
        private string idField;
        
        private bool isModifyNotAllowedField;
        
        private bool isModifyNotAllowedFieldSpecified;
        
        private string jarNameField;
        /// <remarks/>
        [XmlElementAttribute(Order = 0, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DatabaseTypeEnumType type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
                this.RaisePropertyChanged("type");
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool typeSpecified {
            get {
                return this.typeFieldSpecified;
            }
            set {
                this.typeFieldSpecified = value;
                this.RaisePropertyChanged("typeSpecified");
            }
        }
        /// <remarks/>
        [XmlElementAttribute(Order = 1, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string classname {
            get {
                return this.classnameField;
            }
            set {
                this.classnameField = value;
                this.RaisePropertyChanged("classname");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Order = 2, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
                this.RaisePropertyChanged("description");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Order = 3, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string downloadURL {
            get {
                return this.downloadURLField;
            }
            set {
                this.downloadURLField = value;
                this.RaisePropertyChanged("downloadURL");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Order = 4, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string filePath {
            get {
                return this.filePathField;
            }
            set {
                this.filePathField = value;
                this.RaisePropertyChanged("filePath");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Order = 5, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
                this.RaisePropertyChanged("id");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Order = 6, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool isModifyNotAllowed {
            get {
                return this.isModifyNotAllowedField;
            }
            set {
                this.isModifyNotAllowedField = value;
                this.RaisePropertyChanged("isModifyNotAllowed");
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool isModifyNotAllowedSpecified {
            get {
                return this.isModifyNotAllowedFieldSpecified;
            }
            set {
                this.isModifyNotAllowedFieldSpecified = value;
                this.RaisePropertyChanged("isModifyNotAllowedSpecified");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Order = 7, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string jarName {
            get {
                return this.jarNameField;
            }
            set {
                this.jarNameField = value;
                this.RaisePropertyChanged("jarName");
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [SerializableAttribute()]
    [DesignerCategoryAttribute("code")]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(Namespace = "http://www.rim.com/com.rim.bes.basplugin.mdss.dto")]
    public class JDBCDrivers : JDBCDriverType {
    }
}
