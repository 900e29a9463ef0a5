/*
 * Hands pending device-management commands to workers and records their outcome through an
 * injectable command store. GetUnprocessedCommandsAndMarkInProgress claims the requested command
 * types in one store call and loads the supporting data once. It then reads each command's typed
 * payload and writes stored Exchange 2007, Exchange 2010 or BES credentials into it, chosen by the
 * command's type string, and puts the payload back on the command. MarkCommandInProgress and
 * MarkCommandFinished act on single commands by guid. Every operation gets its store through
 * GetCommandsDb, so overriding that one method changes the store for all of them.
 */
using System;
using Commands.Public;
using Mobile.Business;
using Mobile.Business.Database;
using Mobile.Public;

namespace Commands.WcfService
{
    /// <summary>
    /// Keeps no fields, so each call stands alone and all state lives in the store returned by
    /// GetCommandsDb.
    /// </summary>
    public class CommandsWS : ICommandsWS
    {
        public CommandsWS()
        {
        }
        // ICommandsWS Members
        public void MarkCommandFinished(string guid, bool failed, StatusData statusData)
        {
            // failed and statusData are passed through unchanged, so how a failure is recorded is
            // decided entirely by the store.
            ICommandsDb commandsDb = GetCommandsDb();
            commandsDb.MarkCommandFinished(guid, failed, statusData);
        }
        public void MarkCommandInProgress(string guid)
        {
            ICommandsDb commandsDb = GetCommandsDb();
            // Claims one command by guid, separately from the bulk claim in
            // GetUnprocessedCommandsAndMarkInProgress.
            commandsDb.MarkCommandInProgress(guid);
        }
        /// <summary>
        /// Virtual so a subclass or test can supply a different ICommandsDb. The default returns
        /// the shared instance from CommandsDb.GetInstance and is called afresh on every request
        /// rather than cached.
        /// </summary>
        protected virtual ICommandsDb GetCommandsDb()
        {
            return Mobile.Business.Database.CommandsDb.GetInstance();
        }
        /// <summary>
        /// Returns the claimed commands with credentials filled in. A command whose type matches no
        /// case below is returned exactly as fetched, so a new command type that needs credentials
        /// must get its own case here.
        /// </summary>
        public Command[] GetUnprocessedCommandsAndMarkInProgress(string[] typesToGet)
        {
            ICommandsDb commandsDb = GetCommandsDb();
            // The claim is made in this single store call, before any payload is touched, so an
            // exception in the loop below reaches the caller after this call has already run.
            var commands = commandsDb.GetUnprocessedCommandsAndMarkInProgress(typesToGet);
            // Supporting data is read once per request and shared by every credential lookup in
            // the loop, so all commands in one batch see the same stored credentials.
            var supportingData = commandsDb.GetSupportingData();
            foreach (var command in commands)
            {
                // The wrapper gives typed access to the command's payload through the As...
                // accessors used in each case.
                var mobileCommand = MobileCommand.WrapCommand(command);
                // Matching is on the exact, case-sensitive type string. The suffix (Exchange2007,
                // Exchange2010, BES5) selects which credential helper fills the payload.
                switch(command.Type)
                {
                    case "Mobile.GetDevices.Exchange2007":
                        var getDevices2007Data = (GetDevicesCommandData)mobileCommand.AsGetDevicesCommandData();
                        // Get commands carry an array of credentials and only the first slot is
                        // replaced. The payload must already hold at least one element, or the
                        // assignment throws IndexOutOfRangeException; any other slots are kept as
                        // sent.
                        getDevices2007Data.Creds[0] = Exchange2007Credentials.GetExchangeCredentials(supportingData);
                        // The edits are made on the object returned by the accessor, so
                        // ResaveCommandData is what puts them back on command before it is
                        // returned; every case ends with this step.
                        MobileCommand.ResaveCommandData<GetDevicesCommandData>(command, getDevices2007Data);
                        break;
                    case "Mobile.GetUsers.Exchange2007":
                        var getUsers2007Data = (GetUsersCommandData)mobileCommand.AsGetUsersCommandData();
                        getUsers2007Data.Creds[0] = Exchange2007Credentials.GetExchangeCredentials(supportingData);
                        MobileCommand.ResaveCommandData<GetUsersCommandData>(command, getUsers2007Data);
                        break;
                    case "Mobile.GetGroups.Exchange2007":
                        var getGroups2007Data = (GetGroupsCommandData)mobileCommand.AsGetGroupsCommandData();
                        getGroups2007Data.Creds[0] = Exchange2007Credentials.GetExchangeCredentials(supportingData);
                        MobileCommand.ResaveCommandData<GetGroupsCommandData>(command, getGroups2007Data);
                        break;
                    case "Mobile.WipeDevice.Exchange2007":
                        var wipeDevice2007Data = (WipeDeviceCommandData)mobileCommand.AsWipeDeviceCommandData();
                        // Wipe, cancel-wipe and remove-partnership payloads hold a single
                        // Credentials value, which is overwritten whole.
                        wipeDevice2007Data.Creds = Exchange2007Credentials.GetExchangeCredentials(supportingData);
                        MobileCommand.ResaveCommandData<WipeDeviceCommandData>(command, wipeDevice2007Data);
                        break;
                    // Cancelling a wipe reads the same WipeDeviceCommandData payload as a wipe;
                    // only the type string differs.
                    case "Mobile.CancelWipeDevice.Exchange2007":
                        var cancelWipeDevice2007Data = (WipeDeviceCommandData)mobileCommand.AsWipeDeviceCommandData();
                        cancelWipeDevice2007Data.Creds = Exchange2007Credentials.GetExchangeCredentials(supportingData);
                        MobileCommand.ResaveCommandData<WipeDeviceCommandData>(command, cancelWipeDevice2007Data);
                        break;
                    case "Mobile.RemovePartnership.Exchange2007":
                        var removePartnership2007Data = (RemovePartnershipCommandData)mobileCommand.AsRemovePartnershipCommandData();
                        removePartnership2007Data.Creds = Exchange2007Credentials.GetExchangeCredentials(supportingData);
                        MobileCommand.ResaveCommandData<RemovePartnershipCommandData>(command, removePartnership2007Data);
                        break;
                    // The Exchange 2010 cases mirror the 2007 ones above and differ only in the
                    // credential helper used.
                    case "Mobile.GetDevices.Exchange2010":
                        var getDevices2010Data = (GetDevicesCommandData)mobileCommand.AsGetDevicesCommandData();
                        getDevices2010Data.Creds[0] = Exchange2010Credentials.GetExchangeCredentials(supportingData);
                        MobileCommand.ResaveCommandData<GetDevicesCommandData>(command, getDevices2010Data);
                        break;
                    case "Mobile.GetUsers.Exchange2010":
                        var getUsers2010Data = (GetUsersCommandData)mobileCommand.AsGetUsersCommandData();
                        getUsers2010Data.Creds[0] = Exchange2010Credentials.GetExchangeCredentials(supportingData);
                        MobileCommand.ResaveCommandData<GetUsersCommandData>(command, getUsers2010Data);
                        break;
                    case "Mobile.GetGroups.Exchange2010":
                        var getGroups2010Data = (GetGroupsCommandData)mobileCommand.AsGetGroupsCommandData();
                        getGroups2010Data.Creds[0] = Exchange2010Credentials.GetExchangeCredentials(supportingData);
                        MobileCommand.ResaveCommandData<GetGroupsCommandData>(command, getGroups2010Data);
                        break;
                    case "Mobile.WipeDevice.Exchange2010":
                        var wipeDevice2010Data = (WipeDeviceCommandData)mobileCommand.AsWipeDeviceCommandData();
                        wipeDevice2010Data.Creds = Exchange2010Credentials.GetExchangeCredentials(supportingData);
                        MobileCommand.ResaveCommandData<WipeDeviceCommandData>(command, wipeDevice2010Data);
                        break;
                    case "Mobile.CancelWipeDevice.Exchange2010":
                        var cancelWipeDevice2010Data = (WipeDeviceCommandData)mobileCommand.AsWipeDeviceCommandData();
                        cancelWipeDevice2010Data.Creds = Exchange2010Credentials.GetExchangeCredentials(supportingData);
                        MobileCommand.ResaveCommandData<WipeDeviceCommandData>(command, cancelWipeDevice2010Data);
                        break;
                    case "Mobile.RemovePartnership.Exchange2010":
                        var removePartnership2010Data = (RemovePartnershipCommandData)mobileCommand.AsRemovePartnershipCommandData();
                        removePartnership2010Data.Creds = Exchange2010Credentials.GetExchangeCredentials(supportingData);
                        MobileCommand.ResaveCommandData<RemovePartnershipCommandData>(command, removePartnership2010Data);
                        break;
                    // Mailbox-level commands keep their credentials inside MailboxInfo instead of
                    // at the top level of the payload.
                    case "Mobile.SetMailboxActiveSyncPermission.Exchange2007":
                        var setACSPermission2007Data = (ActiveSyncAllowedData)mobileCommand.AsActiveSyncAllowedData();
                        setACSPermission2007Data.MailboxInfo.Creds = Exchange2007Credentials.GetExchangeCredentials(supportingData);
                        MobileCommand.ResaveCommandData<ActiveSyncAllowedData>(command, setACSPermission2007Data);
                        break;
                    case "Mobile.SetMailboxActiveSyncPermission.Exchange2010":
                        var setACSPermission2010Data = (ActiveSyncAllowedData)mobileCommand.AsActiveSyncAllowedData();
                        setACSPermission2010Data.MailboxInfo.Creds = Exchange2010Credentials.GetExchangeCredentials(supportingData);
                        MobileCommand.ResaveCommandData<ActiveSyncAllowedData>(command, setACSPermission2010Data);
                        break;
                    // Both SetMailboxActiveSyncDeviceWhiteList cases read the DeviceListData that
                    // the mobile web service queues them with, credentials on MailboxInfo.
                    case "Mobile.SetMailboxActiveSyncDeviceWhiteList.Exchange2007":
                        var setMailboxWhiteList2007Data = (DeviceListData)mobileCommand.AsDeviceListData();
                        setMailboxWhiteList2007Data.MailboxInfo.Creds = Exchange2007Credentials.GetExchangeCredentials(supportingData);
                        MobileCommand.ResaveCommandData<DeviceListData>(command, setMailboxWhiteList2007Data);
                        break;
                    case "Mobile.SetMailboxActiveSyncDeviceWhiteList.Exchange2010":
                        var setMailboxWhiteList2010Data = (DeviceListData)mobileCommand.AsDeviceListData();
                        setMailboxWhiteList2010Data.MailboxInfo.Creds = Exchange2010Credentials.GetExchangeCredentials(supportingData);
                        MobileCommand.ResaveCommandData<DeviceListData>(command, setMailboxWhiteList2010Data);
                        break;
                    case "Mobile.AllowAllActiveSyncDevices.Exchange2007":
                        // For these types the whole payload is a Credentials object, and it is
                        // replaced outright by the stored credentials rather than edited.
                        var allowAllActiveSyncDevices2007Data = (Credentials)mobileCommand.AsCredentials();
                        allowAllActiveSyncDevices2007Data = Exchange2007Credentials.GetExchangeCredentials(supportingData);
                        MobileCommand.ResaveCommandData<Credentials>(command, allowAllActiveSyncDevices2007Data);
                        break;
                    case "Mobile.AllowAllActiveSyncDevices.Exchange2010":
                        var allowAllActiveSyncDevices2010Data = (Credentials)mobileCommand.AsCredentials();
                        allowAllActiveSyncDevices2010Data = Exchange2010Credentials.GetExchangeCredentials(supportingData);
                        MobileCommand.ResaveCommandData<Credentials>(command, allowAllActiveSyncDevices2010Data);
                        break;
                    // Here 2007 uses AddToWhiteListData and 2010 uses DeviceListData.
                    case "Mobile.AddActiveSyncDevicesToWhiteList.Exchange2007":
                        var addToWhiteList2007Data = (AddToWhiteListData)mobileCommand.AsAddToWhiteListData();
                        addToWhiteList2007Data.Creds = Exchange2007Credentials.GetExchangeCredentials(supportingData);
                        MobileCommand.ResaveCommandData<AddToWhiteListData>(command, addToWhiteList2007Data);
                        break;
                    case "Mobile.AddActiveSyncDevicesToWhiteList.Exchange2010":
                        var addToWhiteList2010Data = (DeviceListData)mobileCommand.AsDeviceListData();
                        addToWhiteList2010Data.MailboxInfo.Creds = Exchange2010Credentials.GetExchangeCredentials(supportingData);
                        MobileCommand.ResaveCommandData<DeviceListData>(command, addToWhiteList2010Data);
                        break;
                    case "Mobile.RemoveActiveSyncDevicesFromWhiteList.Exchange2010":
                        var removeFromWhiteList2010Data = (DeviceListData)mobileCommand.AsDeviceListData();
                        removeFromWhiteList2010Data.MailboxInfo.Creds = Exchange2010Credentials.GetExchangeCredentials(supportingData);
                        MobileCommand.ResaveCommandData<DeviceListData>(command, removeFromWhiteList2010Data);
                        break;
                    // The device-access-rule commands exist only for Exchange 2010, and all of
                    // them share ActiveSyncDeviceAccessRuleData with top-level Creds.
                    case "Mobile.AddActiveSyncDeviceAccessRules.Exchange2010":
                        var addActiveSyncDeviceAccessRule2010Data = (ActiveSyncDeviceAccessRuleData)mobileCommand.AsActiveSyncDeviceAccessRuleData();
                        addActiveSyncDeviceAccessRule2010Data.Creds = Exchange2010Credentials.GetExchangeCredentials(supportingData);
                        MobileCommand.ResaveCommandData<ActiveSyncDeviceAccessRuleData>(command, addActiveSyncDeviceAccessRule2010Data);
                        break;
                    case "Mobile.UpdateActiveSyncDeviceAccessRules.Exchange2010":
                        var updateActiveSyncDeviceAccessRule2010Data = (ActiveSyncDeviceAccessRuleData)mobileCommand.AsActiveSyncDeviceAccessRuleData();
                        updateActiveSyncDeviceAccessRule2010Data.Creds = Exchange2010Credentials.GetExchangeCredentials(supportingData);
                        MobileCommand.ResaveCommandData<ActiveSyncDeviceAccessRuleData>(command, updateActiveSyncDeviceAccessRule2010Data);
                        break;
                    case "Mobile.RemoveActiveSyncDeviceAccessRules.Exchange2010":
                        var removeActiveSyncDeviceAccessRule2010Data = (ActiveSyncDeviceAccessRuleData)mobileCommand.AsActiveSyncDeviceAccessRuleData();
                        removeActiveSyncDeviceAccessRule2010Data.Creds = Exchange2010Credentials.GetExchangeCredentials(supportingData);
                        MobileCommand.ResaveCommandData<ActiveSyncDeviceAccessRuleData>(command, removeActiveSyncDeviceAccessRule2010Data);
                        break;
                    case "Mobile.SetMailboxActiveSyncDevicePermission.Exchange2010":
                        var setActiveSyncDevicePermission2010Data = (ActiveSyncDevicePermissionData)mobileCommand.AsActiveSyncDevicePermissionData();
                        setActiveSyncDevicePermission2010Data.MailboxInfo.Creds = Exchange2010Credentials.GetExchangeCredentials(supportingData);
                        MobileCommand.ResaveCommandData<ActiveSyncDevicePermissionData>(command, setActiveSyncDevicePermission2010Data);
                        break;
                    case "Mobile.GetDevices.BES5":
                        var getDevicesData = (GetDevicesCommandData)mobileCommand.AsGetDevicesCommandData();
                        // When the payload cannot be read, the BES cases skip the resave, and the
                        // command is still returned to the worker with its payload as fetched.
                        if (getDevicesData == null)
                        {
                            break;
                        }
                        // BES get commands receive the whole array returned by GetBESCredentials
                        // in place of Creds, not a single slot.
                        getDevicesData.Creds = BESCredentials.GetBESCredentials(supportingData);
                        MobileCommand.ResaveCommandData<GetDevicesCommandData>(command, getDevicesData);
                        break;
                    case "Mobile.GetUsers.BES5":
                        var getUsersData = (GetUsersCommandData)mobileCommand.AsGetUsersCommandData();
                        if (getUsersData == null)
                        {
                            break;
                        }
                        getUsersData.Creds = BESCredentials.GetBESCredentials(supportingData);
                        MobileCommand.ResaveCommandData<GetUsersCommandData>(command, getUsersData);
                        break;
                    case "Mobile.GetGroups.BES5":
                        var getGroupsData = (GetGroupsCommandData)mobileCommand.AsGetGroupsCommandData();
                        if (getGroupsData == null)
                        {
                            break;
                        }
                        getGroupsData.Creds = BESCredentials.GetBESCredentials(supportingData);
                        MobileCommand.ResaveCommandData<GetGroupsCommandData>(command, getGroupsData);
                        break;
                    case "Mobile.WipeDevice.BES5":
                        var wipeData = (WipeDeviceCommandData)mobileCommand.AsWipeDeviceCommandData();
                        if (wipeData == null)
                        {
                            break;
                        }
                        // A wipe needs only the credentials whose Domain equals the device's
                        // ManagmentServer, so the BES list is searched for that one entry.
                        Credentials[] creds = BESCredentials.GetBESCredentials(supportingData);
                        int i = 0;
                        // The loop continues while found is true and a match sets it false, so the
                        // first matching entry wins and later duplicates are ignored.
                        bool found = true;
                        while (found && i < creds.Length)
                        {
                            // The comparison is ordinal and case-sensitive. With Domains ["besA",
                            // "besB"] and ManagmentServer "besB", i=0 fails and i=1 matches, so
                            // Creds becomes creds[1] and the loop exits with i=2.
                            if (creds[i].Domain == wipeData.DeviceToWipe.ManagmentServer)
                            {
                                found = false;
                                wipeData.Creds = creds[i];
                            }
                            i++;
                        }
                        // When no Domain matches, Creds keeps whatever the payload already held,
                        // and the payload is resaved anyway.
                        MobileCommand.ResaveCommandData<WipeDeviceCommandData>(command, wipeData);
                        break;
                    case "Mobile.CancelWipeDevice.BES5":
                        var cancelWipeData = (WipeDeviceCommandData)mobileCommand.AsWipeDeviceCommandData();
                        if (cancelWipeData == null)
                        {
                            break;
                        }
                        // Exchange 2007 credentials are written first as a default. The loop below
                        // replaces them with the matching BES entry, so they remain only when no
                        // BES Domain equals the device's management server.
                        cancelWipeData.Creds = Exchange2007Credentials.GetExchangeCredentials(supportingData);
                        Credentials[] creds2 = BESCredentials.GetBESCredentials(supportingData);
                        int j = 0;
                        bool found2 = true;
                        // This is the same first-match search as in the wipe case, using its own
                        // counters.
                        while (found2 && j < creds2.Length)
                        {
                            if (creds2[j].Domain == cancelWipeData.DeviceToWipe.ManagmentServer)
                            {
                                found2 = false;
                                cancelWipeData.Creds = creds2[j];
                            }
                            j++;
                        }
                        MobileCommand.ResaveCommandData<WipeDeviceCommandData>(command, cancelWipeData);
                        MobileCommand.ResaveCommandData<WipeDeviceCommandData>(command, cancelWipeData);
                        break;
                    case "Mobile.SetActiveSyncOrganizationSettings.Exchange2010":
                        var actSyncOrgSettings2010Data = (ActiveSyncOrganizationSettingsData)mobileCommand.AsActiveSyncOrganizationSettingsData();
                        // The organisation-settings command exists only for Exchange 2010 and
                        // takes top-level Creds.
                        actSyncOrgSettings2010Data.Creds = Exchange2010Credentials.GetExchangeCredentials(supportingData);
                        MobileCommand.ResaveCommandData<ActiveSyncOrganizationSettingsData>(command, actSyncOrgSettings2010Data);
                        break;
                }
            }
            // Returns the same array the store produced, with each handled payload updated by the
            // cases above.
            return commands;
        }
    }
}
