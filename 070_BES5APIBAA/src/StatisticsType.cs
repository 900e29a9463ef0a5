using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
namespace BES5API.BAA {
    /// <remarks/>
    [XmlIncludeAttribute(typeof(Statistics))]
    [GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [SerializableAttribute()]
    [DesignerCategoryAttribute("code")]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(Namespace = "http://www.rim.com/com.rim.bes.basplugin.mdss.dto")]
    public abstract class StatisticsType : BASBaseDTO {
        
        private int applicationsInstalledField;
        
        private bool applicationsInstalledFieldSpecified;
        
        private int devicesOfflineField;
        
        private bool devicesOfflineFieldSpecified;
        
        private int devicesOnlineField;
        
        private bool devicesOnlineFieldSpecified;
        
        private int loadRateField;
        
        private bool loadRateFieldSpecified;
        /// <remarks/>
        [XmlElementAttribute(Order = 0, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int applicationsInstalled {
            get {
                return this.applicationsInstalledField;
            }
            set {
                this.applicationsInstalledField = value;
                this.RaisePropertyChanged("applicationsInstalled");
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool applicationsInstalledSpecified {
            get {
                return this.applicationsInstalledFieldSpecified;
            }
            set {
                this.applicationsInstalledFieldSpecified = value;
                this.RaisePropertyChanged("applicationsInstalledSpecified");
            }
        }
        /// <remarks/>
        [XmlElementAttribute(Order = 1, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int devicesOffline {
            get {
                return this.devicesOfflineField;
            }
            set {
                this.devicesOfflineField = value;
                this.RaisePropertyChanged("devicesOffline");
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool devicesOfflineSpecified {
            get {
                return this.devicesOfflineFieldSpecified;
            }
            set {
                this.devicesOfflineFieldSpecified = value;
                this.RaisePropertyChanged("devicesOfflineSpecified");
            }
        }
        /// <remarks/>
        [XmlElementAttribute(Order = 2, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int devicesOnline {
            get {
                return this.devicesOnlineField;
            }
            set {
                this.devicesOnlineField = value;
                this.RaisePropertyChanged("devicesOnline");
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool devicesOnlineSpecified {
            get {
                return this.devicesOnlineFieldSpecified;
            }
            set {
                this.devicesOnlineFieldSpecified = value;
                this.RaisePropertyChanged("devicesOnlineSpecified");
            }
        }
        /// <remarks/>
        [XmlElementAttribute(Order = 3, Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int loadRate {
            get {
                return this.loadRateField;
            }
            set {
                this.loadRateField = value;
                this.RaisePropertyChanged("loadRate");
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool loadRateSpecified {
            get {
                return this.loadRateFieldSpecified;
            }
            set {
                this.loadRateFieldSpecified = value;
                this.RaisePropertyChanged("loadRateSpecified");
            }
        }
    }
}
