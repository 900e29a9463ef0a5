/*
 * Holds the string identifiers for mobile commands, each written as Mobile.<operation>.<server
 * variant>, so a caller picks the constant that matches both the action and the target server.
 * Being const, these values are copied into every assembly that uses them when it is compiled, so
 * changing one means rebuilding those callers too.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Mobile.Public
{
    public static class MobileCommandTypes
    {
        #region Device Management
        /// <summary>
        /// Device, user and group queries each have one identifier per variant: Exchange2007,
        /// Exchange2010 and BES5.
        /// </summary>
        public const string GetDevices_Exchange2007 = "Mobile.GetDevices.Exchange2007";
        public const string GetDevices_Exchange2010 = "Mobile.GetDevices.Exchange2010";
        public const string GetDevices_BES5 = "Mobile.GetDevices.BES5";

        public const string GetUsers_Exchange2007 = "Mobile.GetUsers.Exchange2007";
        public const string GetUsers_Exchange2010 = "Mobile.GetUsers.Exchange2010";
        public const string GetUsers_BES5 = "Mobile.GetUsers.BES5";

        public const string GetGroups_Exchange2007 = "Mobile.GetGroups.Exchange2007";
        public const string GetGroups_Exchange2010 = "Mobile.GetGroups.Exchange2010";
        public const string GetGroups_BES5 = "Mobile.GetGroups.BES5";

        /// <summary>
        /// Wipe and cancel-wipe come in matching sets for the same three variants, and a cancel
        /// string differs from its wipe string only in the operation segment.
        /// </summary>
        public const string WipeDevice_Exchange2007 = "Mobile.WipeDevice.Exchange2007";
        public const string WipeDevice_Exchange2010 = "Mobile.WipeDevice.Exchange2010";
        public const string WipeDevice_BES5 = "Mobile.WipeDevice.BES5";

        public const string CancelWipeDevice_Exchange2007 = "Mobile.CancelWipeDevice.Exchange2007";
        public const string CancelWipeDevice_Exchange2010 = "Mobile.CancelWipeDevice.Exchange2010";
        public const string CancelWipeDevice_BES5 = "Mobile.CancelWipeDevice.BES5";

        /// <summary>
        /// Partnership removal and every access command below target Exchange servers alone, and
        /// none of them uses the BES5 segment.
        /// </summary>
        public const string RemovePartnership_Exchange2007 = "Mobile.RemovePartnership.Exchange2007";
        public const string RemovePartnership_Exchange2010 = "Mobile.RemovePartnership.Exchange2010";
        #endregion

        #region Access
        /// <summary>
        /// Mailbox-level permission, whitelist setting, whitelist addition and allow-all commands
        /// are defined for both Exchange versions.
        /// </summary>
        public const string SetMailboxActiveSyncPermission_Exchange2007 = "Mobile.SetMailboxActiveSyncPermission.Exchange2007";
        public const string SetMailboxActiveSyncPermission_Exchange2010 = "Mobile.SetMailboxActiveSyncPermission.Exchange2010";

        public const string SetMailboxActiveSyncDeviceWhiteList_Exchange2007 = "Mobile.SetMailboxActiveSyncDeviceWhiteList.Exchange2007";
        public const string SetMailboxActiveSyncDeviceWhiteList_Exchange2010 = "Mobile.SetMailboxActiveSyncDeviceWhiteList.Exchange2010";

        public const string AddActiveSyncDevicesToWhiteList_Exchange2007 = "Mobile.AddActiveSyncDevicesToWhiteList.Exchange2007";
        public const string AddActiveSyncDevicesToWhiteList_Exchange2010 = "Mobile.AddActiveSyncDevicesToWhiteList.Exchange2010";

        /// <summary>
        /// Whitelist removal, per-device permission, access rules and organization settings are
        /// defined for Exchange2010 only.
        /// </summary>
        public const string RemoveActiveSyncDevicesFromWhiteList_Exchange2010 = "Mobile.RemoveActiveSyncDevicesFromWhiteList.Exchange2010";

        public const string AllowAllActiveSyncDevices_Exchange2007 = "Mobile.AllowAllActiveSyncDevices.Exchange2007";
        public const string AllowAllActiveSyncDevices_Exchange2010 = "Mobile.AllowAllActiveSyncDevices.Exchange2010";

        public const string SetMailboxActiveSyncDevicePermission_Exchange2010 = "Mobile.SetMailboxActiveSyncDevicePermission.Exchange2010";

        /// <summary>
        /// The access-rule commands cover add, update, remove and get, while organization settings
        /// pair a get with a set.
        /// </summary>
        public const string AddActiveSyncDeviceAccessRules_Exchange2010 = "Mobile.AddActiveSyncDeviceAccessRules.Exchange2010";
        public const string UpdateActiveSyncDeviceAccessRules_Exchange2010 = "Mobile.UpdateActiveSyncDeviceAccessRules.Exchange2010";
        public const string RemoveActiveSyncDeviceAccessRules_Exchange2010 = "Mobile.RemoveActiveSyncDeviceAccessRules.Exchange2010";
        public const string GetActiveSyncDeviceAccessRules_Exchange2010 = "Mobile.GetActiveSyncDeviceAccessRules.Exchange2010";

        public const string GetActiveSyncOrganizationSettings_Exchange2010 = "Mobile.GetActiveSyncOrganizationSettings.Exchange2010";
        public const string SetActiveSyncOrganizationSettings_Exchange2010 = "Mobile.SetActiveSyncOrganizationSettings.Exchange2010";
        #endregion
    }
}
