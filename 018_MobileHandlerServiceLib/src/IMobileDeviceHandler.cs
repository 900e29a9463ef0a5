/*
 * Declares the WCF contract for mobile-sync administration: lookups hand back their results
 * through out parameters in the reply, device actions return the affected Device, and mailbox
 * operations read or write sync permission and device whitelists. All operations except
 * Uninitialize declare FaultInfo, so errors arrive as typed faults.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Mobile.Business;
using Mobile.Public;

namespace Mobile.HandlerServiceLib
{
    /// <summary>
    /// The Namespace becomes the XML namespace of the contract's messages and metadata, so changing
    /// it breaks clients built against it.
    /// </summary>
    [ServiceContract(Namespace = "http://CyviVia.com")]
    public interface IMobileDeviceHandler
    {
        [OperationContract]
        [FaultContract(typeof(FaultInfo))]
        void Initialize();

        /// <summary>
        /// Declares no FaultContract, so any fault it raises reaches clients untyped rather than as
        /// FaultInfo.
        /// </summary>
        [OperationContract]
        void Uninitialize();

        /// <summary>
        /// WCF serializes the out parameter into the reply message alongside any return value.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FaultInfo))]
        void QueryForDevices(GetDevicesCommandData data, out IEnumerable<Device> presentDevices);

        [OperationContract]
        [FaultContract(typeof(FaultInfo))]
        Device WipeDevice(WipeDeviceCommandData data);

        [OperationContract]
        [FaultContract(typeof(FaultInfo))]
        Device CancelWipeDevice(WipeDeviceCommandData data);

        [OperationContract]
        [FaultContract(typeof(FaultInfo))]
        void QueryForUsers(GetUsersCommandData data, out IEnumerable<User> users);

        [OperationContract]
        [FaultContract(typeof(FaultInfo))]
        void QueryForGroups(GetGroupsCommandData data, out IEnumerable<ADEntry> groups);

        [OperationContract]
        [FaultContract(typeof(FaultInfo))]
        Device RemovePartnership(RemovePartnershipCommandData data);

        [OperationContract]
        [FaultContract(typeof(FaultInfo))]
        bool GetMailboxActiveSyncPermission(MailboxData data);

        [OperationContract]
        [FaultContract(typeof(FaultInfo))]
        void SetMailboxActiveSyncPermission(MailboxData data, bool allow);

        [OperationContract]
        [FaultContract(typeof(FaultInfo))]
        string[] GetMailboxActiveSyncDeviceWhiteList(MailboxData data);

        [OperationContract]
        [FaultContract(typeof(FaultInfo))]
        void SetMailboxActiveSyncDeviceWhiteList(MailboxData data, DeviceListData allowedDeviceIDs);

        [OperationContract]
        [FaultContract(typeof(FaultInfo))]
        void AddActiveSyncDevicesToWhiteList(AddToWhiteListData data);

        /// <summary>
        /// Unlike the mailbox operations, it takes no MailboxData, only Credentials.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FaultInfo))]
        void AllowAllActiveSyncDevices(Credentials creds);
    }
}
