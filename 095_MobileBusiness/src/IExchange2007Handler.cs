using System.Management.Automation;
using System.Security;
using System.Management.Automation.Runspaces;
using Mobile.Business;
using Mobile.Public;

namespace Mobile.Business
{
    /// <summary>
    /// Implementation for the Exchange 2007 Business Logic. 
    /// </summary>
    public interface IExchange2007Handler : IHandler
    {
        /// <summary>
        /// Removes the partnership between an Exchange Activesync device and its mailbox.
        /// </summary>
        /// <param name="data">A RemovePartnershipCommandData object that contains data about the partnership and the half tunnel marker and command.</param>
        /// <returns>A Device object that contains current device information.</returns>
        Device RemovePartnership(Mobile.Public.RemovePartnershipCommandData data);

        /// <summary>
        /// Gets the ActiveSync permission that controls whether a mailbox is allowed to initiate partnerships with Exchange ActiveSync devices.
        /// </summary>
        /// <param name="data">A MailboxData object which list an Exchange 2007 users Mailbox name or email address to query.</param>
        /// <returns></returns>
        bool GetMailboxActiveSyncPermission(Mobile.Public.MailboxData data);

        /// <summary>
        /// Sets the ActiveSync permission that controls whether a mailbox is allowed to initiate partnerships with Exchange ActiveSync devices.
        /// </summary>
        /// <param name="data">An ActiveSyncAllowedData object that contains command information and the active sync allowed flag.</param>
        void SetMailboxActiveSyncPermission(Mobile.Public.ActiveSyncAllowedData data);

        /// <summary>
        /// Gets the IMEI or model ID values of each device allowed to synchronize with this mailbox by using Exchange ActiveSync.
        /// </summary>
        /// <param name="data">A MailboxData object which list an Exchange 2007 users Mailbox name or email address to query.</param>
        /// <returns></returns>
        string[] GetMailboxActiveSyncDeviceWhiteList(Mobile.Public.MailboxData data);

        /// <summary>
        /// Sets the IMEI or model ID values of each device allowed to synchronize with this mailbox by using Exchange ActiveSync.
        /// </summary>
        /// <param name="data">A DeviceListData objects that contains command information and the list of devices to manage per the command</param>
        void SetMailboxActiveSyncDeviceWhiteList(Mobile.Public.DeviceListData allowedDeviceIDs);

        /// <summary>
        /// Adds IMEI or model values for active sync devices to the Allowed Devices list by the organization active sync settings.
        /// </summary>
        /// <param name="data">A DeviceListData objects that contains command information and the list of devices to manage per the command.</param>
        void AddActiveSyncDevicesToWhiteList(Mobile.Public.DeviceListData data);

        /// <summary>
        /// Adds IMEI or model values for active sync devices to the Allowed Devices list by the organization active sync settings.
        /// </summary>
        /// <param name="data">An AddToWhiteListData objects that contains command information and the copy command agrument.</param>
        void AddActiveSyncDevicesToWhiteList(Mobile.Public.AddToWhiteListData data);

        /// <summary>
        /// Toggles all ActiveSync enabled boolean flags for all mailboxes in the exchange system. 
        /// </summary>
        /// <param name="creds">Credentials to authenticate under.</param>
        void AllowAllActiveSyncDevices(Mobile.Public.Credentials creds);

    } // End of Interface - IExchange2007Handler

} // End of Namespace
