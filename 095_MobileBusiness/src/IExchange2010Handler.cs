using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

using Mobile.Public;
using Mobile.Business;
using Mobile.Business.Database;


namespace Mobile.Business
{
    /// <summary>
    /// Implementation for the Exchange 2010 Business Logic.
    /// </summary>
    public interface IExchange2010Handler : IExchange2007Handler
    {
        /// <summary>
        /// Gets the IMEI or model ID values of each device allowed to synchronize with this mailbox by using Exchange ActiveSync.
        /// </summary>
        /// <param name="data">An ActiveSyncOrganizationSettingsData object which contains the required credentials.</param>
        void GetActiveSyncOrganizationSettings(Mobile.Public.ActiveSyncOrganizationSettingsData data);

        /// <summary>
        /// Sets the Organization-level ActiveSync permissions and settings.
        /// </summary>
        /// <param name="data">An ActiveSyncOrganizationSettingsData object which contains the required settings since the host organization was determined through the user's root organization.</param>
        void SetActiveSyncOrganizationSettings(Mobile.Public.ActiveSyncOrganizationSettingsData data);

        /// <summary>
        /// Gets the ActiveSync device permissions for either the DeviceIMEI or DeviceModel.
        /// </summary>
        /// <param name="data">An ActiveSyncDevicePermissionData object which contains specific mailbox account identity and the targeted settings device id.</param>
        void GetMailboxActiveSyncDevicePermission(Mobile.Public.ActiveSyncDevicePermissionData data);

        /// <summary>
        /// Sets the ActiveSync device permissions for selectively either the DeviceIMEI or DeviceModel.
        /// </summary>
        /// <param name="permissions">An ActiveSyncDevicePermissionData object which contains specific mailbox account identity and the targeted settings device id.</param>
        void SetMailboxActiveSyncDevicePermission(Mobile.Public.ActiveSyncDevicePermissionData permissions);

        /// <summary>
        /// Gets a list of any access rules used to apply to users nullifying default organizational settings.
        /// </summary>
        /// <param name="data">An ActiveSyncDeviceAccessRuleData object which contains specific mailbox account identity and the targeted settings device id.</param>
        void GetActiveSyncDeviceAccessRules(Mobile.Public.ActiveSyncDeviceAccessRuleData data);

        /// <summary>
        /// Adds an access rule to be used to apply to Users nullifying default organizational settings.
        /// </summary>
        /// <param name="data">An ActiveSyncDeviceAccessRuleData object which contains specific mailbox account identity and the targeted settings device id.</param>
        void AddActiveSyncDeviceAccessRules(Mobile.Public.ActiveSyncDeviceAccessRuleData data);

        /// <summary>
        /// Updates an access rule to be used to apply to Users nullifying default organizational settings.
        /// </summary>
        /// <param name="data">An ActiveSyncDeviceAccessRuleData object which contains specific mailbox account identity and the targeted settings device id.</param>
        void UpdateActiveSyncDeviceAccessRules(Mobile.Public.ActiveSyncDeviceAccessRuleData data);

        /// <summary>
        /// Removes an access rule to be used to apply to Users nullifying default organizational settings.
        /// </summary>
        /// <param name="data">An ActiveSyncDeviceAccessRuleData object which contains specific mailbox account identity and the targeted settings device id.</param>
        void RemoveActiveSyncDeviceAccessRules(Mobile.Public.ActiveSyncDeviceAccessRuleData data);

        /// <summary>
        /// Removes IMEI or model values for active sync devices from the Allowed Devices list by the organization active sync settings.
        /// </summary>
        /// <param name="data">A DeviceListData objects that contains command information and the list of devices to manage per the command.</param>
        void RemoveActiveSyncDevicesFromWhiteList(Mobile.Public.DeviceListData data);

    } // End of Interface - IExchange2010Handler

} // End of Namespace
