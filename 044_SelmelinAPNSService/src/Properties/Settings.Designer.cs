namespace Selmelin.APNSService.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string APNSAuthCertThumbPrint {
            get {
                return ((string)(this["APNSAuthCertThumbPrint"]));
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("gateway.sandbox.push.apple.com")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string APNSHost {
            get {
                return ((string)(this["APNSHost"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2195")]
        public int APNSPort {
            get {
                return ((int)(this["APNSPort"]));
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("C:\\Program Files\\Alvovio\\Mobile Management\\NTServices\\iosfeedback")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string FeedbackPath {
            get {
                return ((string)(this["FeedbackPath"]));
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute(".\\Private$\\APNSQueue")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string APNSQueue {
            get {
                return ((string)(this["APNSQueue"]));
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("1440")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public int FeedbackInterval {
            get {
                return ((int)(this["FeedbackInterval"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("15")]
        public int APNSReconnectInterval {
            get {
                return ((int)(this["APNSReconnectInterval"]));
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("feedback.sandbox.push.apple.com")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string APNSFeedbackHost {
            get {
                return ((string)(this["APNSFeedbackHost"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2196")]
        public int APNSFeedbackPort {
            get {
                return ((int)(this["APNSFeedbackPort"]));
            }
        }
    }
}
