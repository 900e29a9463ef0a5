using Mobile.Public;
using System;
using Commands.Public;

namespace Mobile.Business
{
    /// <summary>
    /// comman extensions helps in the project to not duplicate the same information everywhere
    /// All of these helper functions take commands and de-serialize from xml to the proper object
    /// Lots of duplicate code is labeled for intellisense to help developers first stop so they
    /// can copy and paste the proper function to use on the Command being used.
    /// </summary>
    public static class CommandExtensions
    {
        /// <summary>
        /// Helper function to create the info for a command that goes in the results tab.
        /// Info that is generic for all command types.
        /// </summary>
        /// <param name="command">The command</param>
        /// <param name="results">Result of the command</param>
        /// <returns>A CommandUIDat object to place in the Result Viewer</returns>
        public static CommandUIData AsCommandUIData(this Command command, CommandResults results)
        {
            CommandUIData data = new CommandUIData() 
            {
                CommandOwner = command.Owner,
                DateCommandCreated = command.CreatedOn,
                DateCommandFinished = command.FinishedOn,
                Failed = command.Failed,
                ExceptionString = command.ExceptionString,
                StringData = XmlStringizer.Deserialize<ResourceStringData>(command.ResourceStringData),
                CommandState = command.State,
                CommandGuid = command.GUID,
                HasLogData = command.HasLogData,
            };

            switch (command.Type)
            {
                case "Mobile.GetDevices.Exchange2007":
                case "Mobile.WipeDevice.Exchange2007":
                case "Mobile.RemovePartnership.Exchange2007":
                case "Mobile.CancelWipeDevice.Exchange2007":                    
                    data.ServerType = ServerTypes.Exchange2007;
                    break;
                case "Mobile.GetDevices.Exchange2010":
                case "Mobile.WipeDevice.Exchange2010":
                case "Mobile.RemovePartnership.Exchange2010":
                case "Mobile.CancelWipeDevice.Exchange2010":
                    data.ServerType = ServerTypes.Exchange2010;
                    break;
                case "Mobile.GetDevices.BES5":
                case "Mobile.WipeDevice.BES5":                
                case "Mobile.CancelWipeDevice.BES5":
                    data.ServerType = ServerTypes.BES;
                    break;
            }

            return data;
        }

        /// <summary>
        /// Returns the common result of the command in its native format
        /// </summary>
        /// <param name="command">The command to extract the result from</param>        
        /// <returns>The Common Results</returns>
        public static CommandResults AsCommandResults(this Command command)
        {
            return DeserializeResults<CommandResults>(command);
        }

        /// <summary>
        /// Returns the Get Devices Results, or empty results if the returned data is an empty string
        /// </summary>
        /// <param name="command">The command to extract the result from</param>
        /// <returns>The Get Devices Results or empty if returned data is an empty string</returns>
        public static GetDevicesCommandResults AsGetDevicesCommandResults(this Command command)
        {
            return DeserializeResults<GetDevicesCommandResults>(command);
        }

        /// <summary>
        /// Returns all the UI data required to populate a command object in the UI
        /// </summary>
        /// <param name="command">The command to extract the result from</param>
        /// <returns>Structure that contains the UI data from the command</returns>
        public static GetDevicesUIData AsGetDevicesUIData(this Command command)        
        {
            GetDevicesCommandResults results = command.AsGetDevicesCommandResults();
            CommandUIData uiData = command.AsCommandUIData(results.CommonResults);
            return new GetDevicesUIData(uiData, results);
        }

        /// <summary>
        /// Returns the Wipe Device Command Data
        /// </summary>
        /// <param name="command">The command to extract the result from</param>
        /// <returns>The Wipe Device Command Data</returns>
        public static WipeDeviceCommandData AsWipeDeviceCommandData(this Command command)       
        {
            return DeserializeData<WipeDeviceCommandData>(command);
        }

        /// <summary>
        /// Returns all the UI data required to populate a command object in the early UI
        /// </summary>
        /// <param name="command">The command to extract the result from</param>
        /// <returns>Structure that contains the UI data from the command</returns>
        public static WipedDeviceUIData AsWipedDeviceUIData(this Command command)        
        {
            CommandResults results = command.AsCommandResults();
            CommandUIData uiData = command.AsCommandUIData(results);
            WipeDeviceCommandData ddata = command.AsWipeDeviceCommandData();
            return new WipedDeviceUIData(uiData, ddata);
        }

        /// <summary>
        /// Returns the Remove Partnership Command Data
        /// </summary>
        /// <param name="command">The command to extract the result from</param>
        /// <returns>The Remove Partnership Command Data</returns>
        public static RemovePartnershipCommandData AsRemovePartnershipCommandData(this Command command)        
        {
            return DeserializeData<RemovePartnershipCommandData>(command);
        }

        /// <summary>
        /// Returns all the UI data required to populate a command object in the Early UI
        /// </summary>
        /// <param name="command">The command to extract the result from</param>
        /// <returns>Structure that contains the UI data from the command</returns>
        public static RemovePartnershipUIData AsRemovePartnershipUIData(this Command command)        
        {            
            CommandResults results = command.AsCommandResults();
            CommandUIData uiData = command.AsCommandUIData(results);
            RemovePartnershipCommandData ddata = command.AsRemovePartnershipCommandData();
            return new RemovePartnershipUIData(uiData, ddata);
        }

        /// <summary>
        /// Returns the ActiveSync Allowed Command Data
        /// </summary>
        /// <param name="command">The command to extract the result from</param>
        /// <returns>The ActiveSync Allowed Command Data</returns>
        public static ActiveSyncAllowedData AsActiveSyncAllowedData(this Command command)       
        {
            return DeserializeData<ActiveSyncAllowedData>(command);
        }

        /// <summary>
        /// Returns all the UI data required to populate a command object in the early UI
        /// </summary>
        /// <param name="command">The command to extract the result from</param>
        /// <returns>Structure that contains the UI data from the command</returns>
        public static ActiveSyncAllowedUIData AsActiveSyncAllowedUIData(this Command command)
        {
            CommandResults results = command.AsCommandResults();
            CommandUIData uiData = command.AsCommandUIData(results);
            ActiveSyncAllowedData ddata = command.AsActiveSyncAllowedData();
            return new ActiveSyncAllowedUIData(uiData, ddata);
        }

        /// <summary>
        /// Returns the Get Device List Command Data
        /// </summary>
        /// <param name="command">The command to extract the result from</param>
        /// <returns>The Get Device List Command Data</returns>
        public static DeviceListData AsDeviceListData(this Command command)   
        {
            return DeserializeData<DeviceListData>(command);
        }

        /// <summary>
        /// Returns all the UI data required to populate a command object in the early UI
        /// </summary>
        /// <param name="command">The command to extract the result from</param>
        /// <returns>Structure that contains the UI data from the command</returns>
        public static DeviceListUIData AsDeviceListUIData(this Command command)
        {            
            CommandResults results = command.AsCommandResults();            
            CommandUIData uiData = command.AsCommandUIData(results);
            DeviceListData ddata = command.AsDeviceListData();
            return new DeviceListUIData(uiData, ddata);
        }

        /// <summary>
        /// Returns the ActiveSync Device Permission Data
        /// </summary>
        /// <param name="command">The command to extract the result from</param>
        /// <returns>The ActiveSync Device Permission Data</returns>
        public static ActiveSyncDevicePermissionData AsActiveSyncDevicePermissionData(this Command command)
        {
            return DeserializeData<ActiveSyncDevicePermissionData>(command);
        }

        /// <summary>
        /// Returns all the UI data required to populate a command object in the early UI
        /// </summary>
        /// <param name="command">The command to extract the result from</param>
        /// <returns>Structure that contains the UI data from the command</returns>
        public static ActiveSyncDevicePermissionUIData AsActiveSyncDevicePermissionUIData(this Command command)
        {
            CommandResults results = command.AsCommandResults();
            CommandUIData uiData = command.AsCommandUIData(results);
            ActiveSyncDevicePermissionData ddata = command.AsActiveSyncDevicePermissionData();
            return new ActiveSyncDevicePermissionUIData(uiData, ddata);
        }

        /// <summary>
        /// Returns the ActiveSync Device Access Rule Data
        /// </summary>
        /// <param name="command">The command to extract the result from</param>
        /// <returns>The ActiveSync Device Access Rule Data</returns>
        public static ActiveSyncDeviceAccessRuleData AsActiveSyncDeviceAccessRuleData(this Command command)
        {
            return DeserializeData<ActiveSyncDeviceAccessRuleData>(command);
        }

        /// <summary>
        /// Returns all the UI data required to populate a command object in the early UI
        /// </summary>
        /// <param name="command">The command to extract the result from</param>
        /// <returns>Structure that contains the UI data from the command</returns>
        public static ActiveSyncDeviceAccessRuleUIData AsActiveSyncDeviceAccessRuleUIData(this Command command)
        {
            CommandResults results = command.AsCommandResults();
            CommandUIData uiData = command.AsCommandUIData(results);
            ActiveSyncDeviceAccessRuleData ddata = command.AsActiveSyncDeviceAccessRuleData();
            return new ActiveSyncDeviceAccessRuleUIData(uiData, ddata);
        }

        /// <summary>
        /// Helper function to re-serialize the resourced command to database format
        /// </summary>
        /// <typeparam name="T">The type to serialize obects</typeparam>
        /// <param name="command">The command to re-serialize</param>
        /// <param name="data">The new data to re-serialize to</param>
        /// <returns>The updated command</returns>
        public static Command ResaveData<T>(this Command command, T data) where T : class
        {
            command.Data = XmlStringizer.Serialize<T>(data);
            return command;
        }
        
        private static T DeserializeData<T>(Command command) where T : class, new()
        {            
            return string.IsNullOrEmpty(command.Data) ? new T() : XmlStringizer.Deserialize<T>(command.Data);
        }

        private static T DeserializeResults<T>(Command command) where T : class, new()
        {
            return string.IsNullOrEmpty(command.ReturnedData) ? new T() : XmlStringizer.Deserialize<T>(command.ReturnedData);
        }
    }
}
