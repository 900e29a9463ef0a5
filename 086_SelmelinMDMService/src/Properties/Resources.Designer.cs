namespace Selmelin.MDM.Service.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Selmelin.MDM.Service.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string CmdSubType_CertificateList {
            get {
                return ResourceManager.GetString("CmdSubType_CertificateList", resourceCulture);
            }
        }

        internal static string CmdSubType_DeviceInformation {
            get {
                return ResourceManager.GetString("CmdSubType_DeviceInformation", resourceCulture);
            }
        }

        internal static string CmdSubType_InstalledApplicationList {
            get {
                return ResourceManager.GetString("CmdSubType_InstalledApplicationList", resourceCulture);
            }
        }
        
        internal static string CmdSubType_InstallProfile {
            get {
                return ResourceManager.GetString("CmdSubType_InstallProfile", resourceCulture);
            }
        }

        internal static string CmdSubType_InstallProvisionProfile {
            get {
                return ResourceManager.GetString("CmdSubType_InstallProvisionProfile", resourceCulture);
            }
        }

        internal static string CmdSubType_Lock {
            get {
                return ResourceManager.GetString("CmdSubType_Lock", resourceCulture);
            }
        }

        internal static string CmdSubType_ProfileList {
            get {
                return ResourceManager.GetString("CmdSubType_ProfileList", resourceCulture);
            }
        }

        internal static string CmdSubType_ProvisioningProfileList {
            get {
                return ResourceManager.GetString("CmdSubType_ProvisioningProfileList", resourceCulture);
            }
        }

        internal static string CmdSubType_RemovePasscode {
            get {
                return ResourceManager.GetString("CmdSubType_RemovePasscode", resourceCulture);
            }
        }
        
        internal static string CmdSubType_RemoveProfile {
            get {
                return ResourceManager.GetString("CmdSubType_RemoveProfile", resourceCulture);
            }
        }

        internal static string CmdSubType_RemoveProvisionProfile {
            get {
                return ResourceManager.GetString("CmdSubType_RemoveProvisionProfile", resourceCulture);
            }
        }

        internal static string CmdSubType_Restrictions {
            get {
                return ResourceManager.GetString("CmdSubType_Restrictions", resourceCulture);
            }
        }

        internal static string CmdSubType_SecurityInfo {
            get {
                return ResourceManager.GetString("CmdSubType_SecurityInfo", resourceCulture);
            }
        }

        internal static string CmdSubType_Wipe {
            get {
                return ResourceManager.GetString("CmdSubType_Wipe", resourceCulture);
            }
        }

        internal static string CmdType_DeleteAll {
            get {
                return ResourceManager.GetString("CmdType_DeleteAll", resourceCulture);
            }
        }
        
        internal static string CmdType_Inventory {
            get {
                return ResourceManager.GetString("CmdType_Inventory", resourceCulture);
            }
        }

        internal static string CmdType_Poke {
            get {
                return ResourceManager.GetString("CmdType_Poke", resourceCulture);
            }
        }

        internal static string CmdType_Policy {
            get {
                return ResourceManager.GetString("CmdType_Policy", resourceCulture);
            }
        }

        internal static string CmdType_PostPolicyInventory {
            get {
                return ResourceManager.GetString("CmdType_PostPolicyInventory", resourceCulture);
            }
        }

        internal static string CmdType_RealTime {
            get {
                return ResourceManager.GetString("CmdType_RealTime", resourceCulture);
            }
        }
    }
}
