/*
 * Declares two empty handlers matching the settings-changing and settings-saving event signatures;
 * each returns without acting.
 */
using System.Configuration;

namespace DataDynamics.Reports.Samples.CustomToolbar.Properties {
    internal sealed class Settings {
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }
        
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
    }
}
