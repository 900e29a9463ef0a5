using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
namespace BES5API.BAA {
    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [SerializableAttribute()]
    [DesignerCategoryAttribute("code")]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(Namespace = "http://www.rim.com/com.rim.bes.basplugin.mdss.dto")]
    public class Statistics : StatisticsType {
    }
}
