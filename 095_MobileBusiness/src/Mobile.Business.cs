/*
 * Converts command payloads between typed objects and XML strings. CreateCommand and
 * ResaveCommandData serialize data into a command's Data field through XmlStringizer, while a
 * MobileCommand wrapper reads Data or ReturnedData back as a chosen type. Each As... method names
 * one payload type and delegates to GetCommandData, or to GetResultData for results, deserializing
 * anew on each call.
 */
using System;

using Mobile.Business.Database;
using Mobile.Public;
using Mobile.Public.Configurations;

namespace Mobile.Business
{
    #region class::MobileCommand

    /// <summary>
    /// Class::MobileCommand
    /// This class wraps a Commands.Public.Command and has helper methods
    /// for converting the Data from and to XML strings.
    /// </summary>
    /// 
    public class MobileCommand
    {
        /// <summary>
        /// The wrapped command is held by reference, so changes made elsewhere to its Data appear
        /// in later reads.
        /// </summary>
        private Commands.Public.Command _command;

        /// <summary>
        /// Protected, so outside code creates wrappers through WrapCommand.
        /// </summary>
        protected MobileCommand(Commands.Public.Command command)
        {
            _command = command;
        }

        public static MobileCommand WrapCommand(Commands.Public.Command command)
        {
            return new MobileCommand(command);
        }

        /// <summary>
        /// Overwrites Data on the passed command and returns that same instance, leaving Type and
        /// GUID as they were.
        /// </summary>
        public static Commands.Public.Command ResaveCommandData<T>(Commands.Public.Command command, T data) where T : class
        {
            command.Data = XmlStringizer.Serialize<T>(data);
            return command;
        }

        //
        // Convenience methods to make accessing the information within a command much easier.
        //
        public GetDevicesCommandData AsGetDevicesCommandData()
        {
            return this.GetCommandData<GetDevicesCommandData>();
        }
        /// <summary>
        /// Each accessor parses Data on every call, so repeated calls return separate objects.
        /// </summary>
        public GetUsersCommandData AsGetUsersCommandData()
        {
            return this.GetCommandData<GetUsersCommandData>();
        }
        public GetGroupsCommandData AsGetGroupsCommandData()
        {
            return this.GetCommandData<GetGroupsCommandData>();
        }
        public WipeDeviceCommandData AsWipeDeviceCommandData()
        {
            return this.GetCommandData<WipeDeviceCommandData>();
        }
        public RemovePartnershipCommandData AsRemovePartnershipCommandData()
        {
            return this.GetCommandData<RemovePartnershipCommandData>();
        }
        public ActiveSyncAllowedData AsActiveSyncAllowedData()
        {
            return this.GetCommandData<ActiveSyncAllowedData>();
        }
        public DeviceListData AsDeviceListData()
        {
            return this.GetCommandData<DeviceListData>();
        }
        public AddToWhiteListData AsAddToWhiteListData()
        {
            return this.GetCommandData<AddToWhiteListData>();
        }
        public Credentials AsCredentials()
        {
            return this.GetCommandData<Credentials>();
        }
        public ActiveSyncDeviceAccessRuleData AsActiveSyncDeviceAccessRuleData()
        {
            return this.GetCommandData<ActiveSyncDeviceAccessRuleData>();
        }
        public ActiveSyncDevicePermissionData AsActiveSyncDevicePermissionData()
        {
            return this.GetCommandData<ActiveSyncDevicePermissionData>();
        }
        public ActiveSyncOrganizationSettingsData AsActiveSyncOrganizationSettingsData()
        {
            return this.GetCommandData<ActiveSyncOrganizationSettingsData>();
        }

        /// <summary>
        /// Result accessors read ReturnedData instead of Data.
        /// </summary>
        public CommandResults AsCommandResults()
        {
            return this.GetResultData<CommandResults>();
        }

        public GetDevicesCommandResults AsGetDevicesCommandResults()
        {
            return this.GetResultData<GetDevicesCommandResults>();
        }

        //
        // Public convenience methods to create a command with its data attached.
        //
        public static Commands.Public.Command CreateCommand<T>(T data, string commandType) where T : class
        {
            // Each call makes a fresh GUID, so two commands built from equal data still differ.
            var retVal = new Commands.Public.Command();
            retVal.Data = XmlStringizer.Serialize<T>(data);
            retVal.Type = commandType;
            retVal.GUID = Guid.NewGuid().ToString();

            return retVal;
        }

        //
        // Private helper methods
        //
        private TCommandDataClass GetCommandData<TCommandDataClass>() where TCommandDataClass : class, new()
        {
            // A null or empty payload yields a new default instance without calling the
            // deserializer, which is why the type must have a parameterless constructor.
            if (string.IsNullOrEmpty(_command.Data))
                return new TCommandDataClass();

            return XmlStringizer.Deserialize<TCommandDataClass>(_command.Data);
        }
        /// <summary>
        /// Public, unlike GetCommandData, so callers can read ReturnedData as any result type with
        /// a parameterless constructor.
        /// </summary>
        public TCommandResultClass GetResultData<TCommandResultClass>() where TCommandResultClass : class, new()
        {
            if (string.IsNullOrEmpty(_command.ReturnedData))
                return new TCommandResultClass();

            return XmlStringizer.Deserialize<TCommandResultClass>(_command.ReturnedData);
        }
    }

    #endregion
}
