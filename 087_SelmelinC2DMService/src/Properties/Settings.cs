/*
 * Exposes four read-only application-scoped settings through one shared instance: the message
 * queue path the push worker listens on, the C2DM send endpoint it posts to, the device
 * registration page it clears registrations on, and the LocalMachine registry subkey path that holds the sender's auth token. Each getter reads its value from the
 * application configuration and falls back to the attribute default when none is configured.
 */
namespace Selmelin.C2DMService.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the instance so the service thread and the worker threads can read it
        /// at the same time.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(".\\Private$\\C2dmQueue")]
        public string C2DMQueue {
            get {
                return ((string)(this["C2DMQueue"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://android.apis.google.com/c2dm/send")]
        public string C2DM_URL {
            get {
                return ((string)(this["C2DM_URL"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost/athenaservices/LD-C2DMRegister.aspx")]
        public string C2DMRegisterURL {
            get {
                return ((string)(this["C2DMRegisterURL"]));
            }
        }
        
        /// <summary>
        /// This path is relative to LocalMachine, and the worker both reads and writes the token
        /// beneath it.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Software\\Selmelin Software\\Athena\\AndroidAuthToken")]
        public string AuthTokenRegKey {
            get {
                return ((string)(this["AuthTokenRegKey"]));
            }
        }
    }
}
