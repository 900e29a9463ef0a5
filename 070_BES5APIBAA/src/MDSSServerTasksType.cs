using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
namespace BES5API.BAA {
    /// <remarks/>
    [XmlIncludeAttribute(typeof(MDSSServerTasks))]
    [GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [SerializableAttribute()]
    [DesignerCategoryAttribute("code")]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(Namespace = "http://www.rim.com/com.rim.bes.basplugin.mdss.dto")]
    public abstract class MDSSServerTasksType : BASBaseDTO {
        
        private ServerStatusEnumType serverStatusField;
        
        private bool serverStatusFieldSpecified;
        
        private RunningStatusEnumType runningStatusField;
        
        private bool runningStatusFieldSpecified;
        
        private string lastServerStopReasonField;
        /// <remarks/>
        [XmlElementAttribute(Order = 0, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ServerStatusEnumType serverStatus {
            get {
                return this.serverStatusField;
            }
            set {
                this.serverStatusField = value;
                this.RaisePropertyChanged("serverStatus");
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool serverStatusSpecified {
            get {
                return this.serverStatusFieldSpecified;
            }
            set {
                this.serverStatusFieldSpecified = value;
                this.RaisePropertyChanged("serverStatusSpecified");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Order = 1, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public RunningStatusEnumType runningStatus {
            get {
                return this.runningStatusField;
            }
            set {
                this.runningStatusField = value;
                this.RaisePropertyChanged("runningStatus");
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool runningStatusSpecified {
            get {
                return this.runningStatusFieldSpecified;
            }
            set {
                this.runningStatusFieldSpecified = value;
                this.RaisePropertyChanged("runningStatusSpecified");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Order = 2, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string lastServerStopReason {
            get {
                return this.lastServerStopReasonField;
            }
            set {
                this.lastServerStopReasonField = value;
                this.RaisePropertyChanged("lastServerStopReason");
            }
        }
    }
}
