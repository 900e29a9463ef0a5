namespace BES5API.BAA {
    using System;
    using System.Xml.Serialization;

    [Serializable()]
    [XmlType(Namespace = "http://www.rim.com/com.rim.bes.bas.dto")]
    [XmlInclude(typeof(DeviceBackupDomains))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public abstract class DeviceBackupDomainsType: BASBaseDTO {
        
        private string domainField;
        
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 0)]
        public string domain {
            get {
                return this.domainField;
            }
            set {
                this.domainField = value;
                this.RaisePropertyChanged("domain");
            }
        }
    }
    
    [Serializable()]
    [XmlType(Namespace = "http://www.rim.com/com.rim.bes.bas.dto")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DeviceBackupDomains: DeviceBackupDomainsType {
    }
}
