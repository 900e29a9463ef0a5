using System;
using System.Xml.Serialization;

namespace Mobile.Business.AndroidOem.Config.Evritra
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum yesnotype {
        
        /// <remarks/>
        yes,
        
        /// <remarks/>
        no,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum controloptiontype {
        
        /// <remarks/>
        Allow,
        
        /// <remarks/>
        Block,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum securitypolicyoptiontype {
        
        /// <remarks/>
        Required,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Not required")]
        Notrequired,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum networktypestype {
        
        /// <remarks/>
        Infrastructure,
        
        /// <remarks/>
        AdHoc,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum protocoltype {
        
        /// <remarks/>
        WPA,
        
        /// <remarks/>
        RSN,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum keymgmttype {
        
        /// <remarks/>
        NONE,
        
        /// <remarks/>
        WPA_PSK,
        
        /// <remarks/>
        WPA_EAP,
        
        /// <remarks/>
        IEEE8021X,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum authenticationalgorthimtype {
        
        /// <remarks/>
        Open,
        
        /// <remarks/>
        Shared,
        
        /// <remarks/>
        LEAP,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum pairwiseciphertype {
        
        /// <remarks/>
        NONE,
        
        /// <remarks/>
        TKIP,
        
        /// <remarks/>
        CCMP,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum groupciphertype {
        
        /// <remarks/>
        WEP40,
        
        /// <remarks/>
        WEP104,
        
        /// <remarks/>
        TKIP,
        
        /// <remarks/>
        CCMP,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum ssidtypestype {
        
        /// <remarks/>
        Normal,
        
        /// <remarks/>
        Hidden,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum statustype {
        
        /// <remarks/>
        CURRENT,
        
        /// <remarks/>
        DISABLED,
        
        /// <remarks/>
        ENABLED,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum credentialtypestype {
        
        /// <remarks/>
        Certificate,
        
        /// <remarks/>
        UserIDPassword,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum certificatetypetype {
        
        /// <remarks/>
        Root,
        
        /// <remarks/>
        User,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum proxytypestype {
        
        /// <remarks/>
        HTTP,
        
        /// <remarks/>
        SOCKS,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum emailservertype {
        
        /// <remarks/>
        Exchange,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum wirelessnetworktype {
        
        /// <remarks/>
        WLAN,
        
        /// <remarks/>
        WWAN,
        
        /// <remarks/>
        WiMax,
        
        /// <remarks/>
        Bluetooth,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
    public enum ItemsChoiceType1 {
        
        /// <remarks/>
        Bluetooth,
        
        /// <remarks/>
        Camera,
        
        /// <remarks/>
        DataRoaming,
        
        /// <remarks/>
        HDMI,
        
        /// <remarks/>
        Mic,
        
        /// <remarks/>
        MicroUSBPort,
        
        /// <remarks/>
        SDCardSlot,
        
        /// <remarks/>
        USBDebugging,
        
        /// <remarks/>
        USBPort,
        
        /// <remarks/>
        UnknownSources,
        
        /// <remarks/>
        Wifi,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
    public enum ItemsChoiceType2 {
        
        /// <remarks/>
        ADScreenLock,
        
        /// <remarks/>
        SDCardEncryption,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
    public enum ItemChoiceType {
        
        /// <remarks/>
        encoded,
        
        /// <remarks/>
        filename,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
    public enum ItemsChoiceType {
        
        /// <remarks/>
        allow,
        
        /// <remarks/>
        deny,
    }
}
