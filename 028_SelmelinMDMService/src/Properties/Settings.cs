/*
 * The settings the on-demand worker (079) and the policy loop (086) read besides those of the
 * inventory loop.
 */
namespace Selmelin.MDM.Service.Properties {

    internal sealed partial class Settings {

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int PolicyBlockSize {
            get { return ((int)(this["PolicyBlockSize"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("21")]
        public int PolicyWorkBlockSize {
            get { return ((int)(this["PolicyWorkBlockSize"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00:15:00")]
        public global::System.TimeSpan PolicyPollInterval {
            get { return ((global::System.TimeSpan)(this["PolicyPollInterval"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00:01:30")]
        public global::System.TimeSpan PolicyThreadTimeout {
            get { return ((global::System.TimeSpan)(this["PolicyThreadTimeout"])); }
        }

        /// <summary>Inventory operations an Android agent samples on an on-demand inventory.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("all")]
        public string AndroidInventoryOperationsList {
            get { return ((string)(this["AndroidInventoryOperationsList"])); }
        }

        /// <summary>Queue the demand-command web service sends on-demand requests to.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(".\\Private$\\DemandCommand")]
        public string DemandCommandQueue {
            get { return ((string)(this["DemandCommandQueue"])); }
        }

        /// <summary>Queue the C2DM service takes Android pushes from.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(".\\Private$\\C2dmQueue")]
        public string C2DMQueue {
            get { return ((string)(this["C2DMQueue"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00:01:30")]
        public global::System.TimeSpan DemandCommandThreadTimeout {
            get { return ((global::System.TimeSpan)(this["DemandCommandThreadTimeout"])); }
        }
    }
}
