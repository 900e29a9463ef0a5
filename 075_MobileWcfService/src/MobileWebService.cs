/*
 * Exposes the mobile-management service contract. It merges uploaded device discoveries into
 * inventory, queues commands for mobile devices, and forwards configuration, policy, credential
 * and exception calls to stores obtained from MobileFactory.Get(). Each public command request
 * first passes a permission check (CanDoAction or CanSet), which maps the caller to a console
 * user. A NoThump helper then turns the ServerTypes value into a command type string, and
 * PushCommand writes that command to the commands database under the requesting user's name. After
 * queuing, ThumpCommandService asks the remote command service to look for new commands, retrying
 * on failure. Batch variants resolve user names to computer idns, run a delegate per device, and
 * thump once at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading;
using Commands.Public;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.UserManagement.Business;
using Mobile.Business;
using Mobile.Business.Database;
using Mobile.Public;
using Mobile.Public.Configurations;
using Mobile.Public.Profiles;

namespace Mobile.WcfService
{
    /// <summary>
    /// Its only instance field is the logger, and stores are fetched from MobileFactory.Get() on
    /// each call, so no data is carried between service calls in this class.
    /// </summary>
    public class MobileWebService : IMobileWebService
    {
        /// <summary>
        /// Named logger used by the command, permission and whitelist paths; the discovery and
        /// upload paths log through the static RollingLog instead.
        /// </summary>
        private ILog _logger = LogForNet.GetLogger("MobileWebService");
        /// <summary>
        /// Supporting-data key under which the recently-discovered interval is kept as the enum
        /// member's name; GetRecentlyDiscoveredInterval and SetRecentlyDiscoveredInterval must use
        /// the same key to see each other's value.
        /// </summary>
        private const string RecentlyDiscoveredIntervalKey = "RecentlyDiscoveredInterval";

        /// <summary>
        /// Checks whether or not Selmelin is managing some device. 
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        private bool IsSelmelinManaged(String deviceId)
        {
            var bReturnValue = true;
            return bReturnValue;
        }

        /// <summary>
        /// This is currently only called from MDM.  It uploads discoveries coming from ActiveSync which is EAS devices(e.g. ios, android, etc.)
        /// </summary>
        /// <param name="presentDevices"></param>
        /// <param name="HandlerName"></param>
        /// <param name="HandlerVersion"></param>
        /// <returns></returns>
        public ErrorCodes UploadDeviceDiscovery(List<Device> presentDevices, string HandlerName, string HandlerVersion)
        {
            RollingLog.Log("UploadDeviceDiscovery Enter");
            // Starts pessimistic so that the empty-input branch, a failed write and a caught
            // exception all report DataFormatError without further assignments.
            ErrorCodes retVal = ErrorCodes.DataFormatError;

            try
            {
                // An empty upload takes the same branch as null, so nothing is marked unowned; an
                // empty list therefore cannot turn the whole stored inventory of a handler into
                // unowned devices.
                if (presentDevices != null &&  presentDevices.Count()>0 )
                {
                    RollingLog.Log("UploadDeviceDiscovery: {0} new devices", presentDevices.Count());

                    //////
                    //we now need to merge these devices with what we have already discovered.
                    //we also need to mark devices that are no longer present as not being present any longer(e.g. un-owned)
                    RollingLog.Log("UploadDeviceDiscovery checking existing inventory for duplicates");
                    // GetAllDevices returns the full inventory across server types; the loop below
                    // skips rows whose ServerType text differs from HandlerName, so only this
                    // handler's devices can be marked unowned.
                    var existing_Devices = GetAllDevices();
                    if (existing_Devices != null)
                    {
                        RollingLog.LogDebug("UploadDeviceDiscovery found {0} existing devices", existing_Devices.Length);
                        // The inner search is linear, so the cost is stored devices times uploaded
                        // devices. Example: 200 stored devices for this handler checked against
                        // 150 uploaded ones means up to 30,000 DeviceID comparisons.
                        foreach (var existingDevice in existing_Devices)
                        {
                            //if the type is not for this operator don't process it.
                            if (existingDevice.ServerType.ToString() != HandlerName)
                                continue;

                            // Set when an entry in presentDevices has an equal DeviceID (compared
                            // with ==). Unowned entries appended further down are also part of
                            // presentDevices, so a later stored record sharing their DeviceID
                            // counts as found.
                            var found = false;
                            // The inner loop finishes, via break or by running out, before
                            // presentDevices is appended to, so the list is never changed while
                            // this enumeration is active.
                            foreach (var newDevice in presentDevices)
                            {
                                if (newDevice.DeviceID == existingDevice.DeviceID)
                                {
                                    found = true;
                                    break;
                                }
                            }

                            // Reaching here means the stored device's DeviceID was absent from the
                            // upload. The device is treated as no longer present and is queued for
                            // an ownership change rather than deleted.
                            if (!found)
                            {
                                RollingLog.Log("UploadDeviceDiscovery device {0} was missing from last discovery, setting it to un-owned", existingDevice.DeviceID);
                                try
                                {
                                    // The full Device is reloaded by Computer_Idn instead of
                                    // reusing the UI row, so the record written back carries all
                                    // stored fields with only Ownership changed.
                                    var mFactory = MobileFactory.Get();
                                    var device = mFactory.ComputersDb.GetDevice(existingDevice.Computer_Idn);
                                    // The change is not saved here; it is persisted only when
                                    // WriteToInventory processes the extended list below.
                                    device.Ownership = DeviceOwnership.Unowned;
                                    presentDevices.Add(device);//add to the dataset for future writing.
                                }
                                catch (Exception ex)
                                {
                                    RollingLog.Log("UploadDeviceDiscovery: Exception: {0}", ex.Message);
                                    RollingLog.Log("UploadDeviceDiscovery: Exception Stack:{0}", ex.StackTrace);
                                }
                            }
                        }
                        RollingLog.Log("UploadDeviceDiscovery finished checking existing inventory for duplicates");
                    }

                    //write all the new present devices to the database.
                    RollingLog.Log("UploadDeviceDiscovery writing new devices to inventory");
                    // The uploaded devices and the appended unowned ones are written in a single
                    // pass. A false result means at least one DeviceWriter insert failed, even if
                    // the other devices were written, and retVal stays DataFormatError.
                    if (WriteToInventory(presentDevices, HandlerName, HandlerVersion))
                    {
                        RollingLog.Log("UploadDeviceDiscovery wrote new devices to inventory");
                        retVal = ErrorCodes.Success;
                    }
                }
                else
                {
                    RollingLog.Log("UploadDeviceDiscovery presentDevices is null");
                }
            }
            catch (Exception ex)
            {
                RollingLog.Log("UploadDeviceDiscovery: Exception: {0}", ex.Message);
                RollingLog.Log("UploadDeviceDiscovery: Exception Stack:{0}", ex.StackTrace);
            }
            finally
            {
                RollingLog.Log("UploadDeviceDiscovery exit");
            }

            return retVal;
        }

        /// <summary>
        /// Write discovery's discoveries
        /// </summary>
        /// <param name="devices"></param>
        /// <param name="HandlerName"></param>
        /// <param name="HandlerVersion"></param>
        /// <returns></returns>
        protected virtual bool WriteToInventory(List<Device> devices, string HandlerName, string HandlerVersion)
        {
            bool retVal = true;

            RollingLog.Log("WriteToInventory with list called");
            if (devices != null && devices.Count > 0)
            {
                IMobileDevice md;
                foreach (var inDevice in devices)
                {
                    // Reset on each iteration so that, when the lookup throws, a match from the
                    // previous device cannot carry over and receive this device's merge.
                    md = null;
                    try
                    {
                        md = MobileDevice.GetMobileDevice(inDevice);
                    }
                    catch (Exception e)
                    {
                        RollingLog.Log("GetMobileDevice with error:{0}", e.ToString());
                    }

                    if (md != null)
                    {
                        RollingLog.Log("WriteToInventory merging records");
                        md.MergeDevice(inDevice);
                    }
                    else if (!DeviceWriter.WriteToInventory(inDevice, HandlerName, HandlerVersion))
                    {
                        // The loop does not break on a failed insert, so later devices are still
                        // merged or written and the batch reports false as a whole.
                        retVal = false;
                    }
                }
                RollingLog.Log("WriteToInventory exit");
            }

            return retVal;
        }

        /// <summary>
        /// Single-device counterpart of WriteToInventory: merge into an existing record when one is
        /// found, otherwise insert through DeviceWriter. Unlike the batch path, an exception from
        /// GetMobileDevice or MergeDevice is not caught here and reaches the caller. A false
        /// DeviceWriter result maps to DataFormatError; a merge always reports Success.
        /// </summary>
        public ErrorCodes UploadDevice(Device device, string HandlerName, string HandlerVersion)
        {
            ErrorCodes retVal = ErrorCodes.Success;

            RollingLog.Log("UploadDevice with device called");
            IMobileDevice md = MobileDevice.GetMobileDevice(device);
            if (md != null)
            {
                RollingLog.Log("UploadDevice merging records");
                md.MergeDevice(device);
            }
            else
            {
                RollingLog.Log("UploadDevice Writing to inventory");
                if (!DeviceWriter.WriteToInventory(device, HandlerName, HandlerVersion))
                {
                    retVal = ErrorCodes.DataFormatError;
                }
            }
            RollingLog.Log("UploadDevice exit");

            return retVal;
        }

        /// <summary>
        /// Queues a GetDevices command for each configured back end: BES when at least one BES
        /// credential is stored, and each Exchange server type whose credentials exist and pass
        /// AreValid. The thump runs once after the checks, even when no command was queued.
        /// </summary>
        public void PushGetDevicesRequest()
        {
            _logger.InfoFormat("PushGetDevicesRequest called");

            Credentials[] bESCreds = this.GetBESCredentials();

            if (bESCreds != null && bESCreds.Length > 0)
            {
                PushCommand(MobileCommand.CreateCommand<GetDevicesCommandData>(new GetDevicesCommandData(), "Mobile.GetDevices.BES5"));
            }

            // A null credentials object and one that fails AreValid are treated the same: that
            // server type is skipped without logging.
            Credentials exchange2007CredentialsData = GetExchange2007Credentials();

            if (exchange2007CredentialsData!=null && exchange2007CredentialsData.AreValid())
            {
                PushCommand(MobileCommand.CreateCommand<GetDevicesCommandData>(new GetDevicesCommandData(), "Mobile.GetDevices.Exchange2007"));
            }

            Credentials exchange2010CredentialsData = GetExchange2010Credentials();

            if (exchange2010CredentialsData!=null && exchange2010CredentialsData.AreValid())
            {
                PushCommand(MobileCommand.CreateCommand<GetDevicesCommandData>(new GetDevicesCommandData(), "Mobile.GetDevices.Exchange2010"));
            }

            ThumpCommandService();
        }

        /// <summary>
        /// Adds the device's EAS id to its owner's whitelist on the Exchange2010 server type,
        /// whatever block type is configured. Returns true once the add request has been queued,
        /// and false when the idn does not resolve to exactly one record or any step throws.
        /// </summary>
        public Boolean UnblockDevice(int deviceIdentity)
        {
            bool bReturnValue = false;
            try
            {
                RollingLog.Log("Mobility:UnblockDevice Getting Block Type");
                RollingLog.Log("Mobility:UnblockDevice Getting device record");
                var devicesArray = this.GetDevicesForComputerIds(new[] { deviceIdentity });
                // Exactly one row is required; an unknown idn returning no rows and a result with
                // several rows are both logged as not found.
                if (devicesArray != null && devicesArray.Length == 1)
                {
                    _logger.InfoFormat("adding device {0} to white list on server {1}", deviceIdentity, ServerTypes.Exchange2010);

                    DeviceListData deviceListData = new DeviceListData();
                    // MailboxInfo is replaced with one built from the owner, and its SMTP address
                    // is then filled from the same record, so the command carries both identifiers
                    // for the mailbox.
                    deviceListData.MailboxInfo = new MailboxData(devicesArray[0].Owner, null);
                    deviceListData.MailboxInfo.SMTPAddress = devicesArray[0].SMTPAddress;
                    // The whitelist entry is the device's EAS id, not its inventory idn or
                    // DeviceID.
                    deviceListData.DeviceIDs = new[] { devicesArray[0].EASID };

                    // This helper queues and thumps by itself, so no separate ThumpCommandService
                    // call follows here.
                    this.PushAddActiveSyncDevicesToWhiteListRequest(deviceListData, ServerTypes.Exchange2010);

                    bReturnValue = true;
                }
                else
                {
                    _logger.InfoFormat("unable to find device data for device {0}", deviceIdentity);
                }
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged, not the message; the method then returns false.
                RollingLog.Log("Exception while adding device to white list {0}", ex.StackTrace);
            }


            RollingLog.Log("Mobility:UnblockDevice Exit");
            return bReturnValue;
        }

        /// <summary>
        /// Recurses to the innermost exception before logging, so messages come out innermost
        /// first. Example: an outer exception wrapping one inner exception logs the inner message,
        /// then the outer one.
        /// </summary>
        private void LogExceptionStack(Exception e)
        {
            if (e.InnerException != null)
            {
                LogExceptionStack(e.InnerException);
            }
            _logger.InfoFormat(e.Message);
        }

        /// <summary>
        /// Maps the caller's name to a console user idn and asks LDConsoleUser whether that user
        /// holds the given right on the permission. Any exception in the lookup is logged through
        /// LogExceptionStack and yields false, so the guarded request is skipped without reporting
        /// an error to the caller.
        /// </summary>
        private Boolean CanDoAction(MobileRBAConstants.Permissions action, MobileRBAConstants.Rights rights)
        {
            Boolean hasPerm = false;
            try
            {
                //Moved the use of ServiceSecurityContext.Current.WindowsIdentity.Name into a variable
                //to fix LE-33475 - Service console crashes on .NET 4
                string userName =
                    CallerIdentity.Name;

                // The enum values are cast to int for CheckUserPermission; the final false
                // argument is passed through unchanged.
                int user = Users.GetConsoleUserIdnFromName(userName);
                if (LDConsoleUser.CheckUserPermission(user, (int)action, (int)rights, false))
                {
                    hasPerm = true;
                }
                else
                {
                    _logger.InfoFormat("Permission denied for {0}", action);
                }
            }
            catch (Exception e)
            {
                LogExceptionStack(e);
            }
            return hasPerm;
        }

        /// <summary>
        /// Wipe and cancel-wipe requests share this check, so a user allowed to wipe devices may
        /// also cancel a wipe.
        /// </summary>
        private Boolean CanWipe()
        {
            return CanDoAction(MobileRBAConstants.Permissions.Wipe, MobileRBAConstants.Rights.Edit);
        }

        /// <summary>
        /// Guards the single, per-idn and per-user remove-partnership requests with Edit rights on
        /// RemovePartnership.
        /// </summary>
        private Boolean CanRemovePartnership()
        {
            return CanDoAction(MobileRBAConstants.Permissions.RemovePartnership, MobileRBAConstants.Rights.Edit);
        }

        /// <summary>
        /// Guards the public ActiveSync permission, whitelist, device-permission, access-rule and
        /// organization-settings requests, including the Get requests for rules and settings.
        /// </summary>
        private Boolean CanSetConnectionPolicy()
        {
            return CanDoAction(MobileRBAConstants.Permissions.SetConnectionPolicy, MobileRBAConstants.Rights.Edit);
        }

        /// <summary>
        /// Same lookup as CanDoAction but fixed to the Mobility permission with Edit rights. It
        /// guards settings writes: handler info, stored credentials and scheduled discovery. A
        /// failed lookup is logged through LogExceptionStack and produces false.
        /// </summary>
        private Boolean CanSet()
        {
            Boolean hasPerm = false;
            try
            {
                //Moved the use of ServiceSecurityContext.Current.WindowsIdentity.Name into a variable
                //to fix LE-33475 - Service console crashes on .NET 4
                string userName =
                    CallerIdentity.Name;

                int user = Users.GetConsoleUserIdnFromName(userName);
                if (LDConsoleUser.CheckUserPermission(user, (int)MobileRBAConstants.Permissions.Mobility, 
                                                            (int)MobileRBAConstants.Rights.Edit, false))
                {
                    hasPerm = true;
                }
                else
                {
                    _logger.InfoFormat("CanSet: permission denied");
                }
            }
            catch (Exception e)
            {
                LogExceptionStack(e);
            }
            return hasPerm;
        }

        /// <summary>
        /// Permission check, queue, then thump. When CanWipe is false the call returns without
        /// queuing anything or telling the caller.
        /// </summary>
        public void PushWipeDeviceRequest(WipeDeviceCommandData deviceToWipe, ServerTypes serverType)
        {
            if (CanWipe())
            {
                PushWipeDeviceRequestNoThump(deviceToWipe, serverType);
                ThumpCommandService();
            }
        }

        /// <summary>
        /// Resolves user names to computer idns and hands them to the idn variant, which checks
        /// CanWipe a second time and thumps once for the whole batch.
        /// </summary>
        public void PushWipeDeviceRequestForUsers(string[] userNames)
        {
            if (CanWipe())
            {
                IComputersDb computersDb = GetComputersDb();

                int[] computerIdns = computersDb.GetComputerIdnsForUserNames(userNames);
                this.PushWipeDeviceRequestUsingComputerIdns(computerIdns);
            }
        }

        /// <summary>
        /// Builds a wipe payload per device, with an empty string as the second argument, and
        /// queues it without thumping, so N devices produce N commands and one thump. An
        /// unsupported server type throws from the helper, which stops the loop: earlier devices
        /// stay queued and the thump is skipped.
        /// </summary>
        public void PushWipeDeviceRequestUsingComputerIdns(int[] computerIdns)
        {
            if (CanWipe())
            {
                this.RunDelegateForDevices(computerIdns, (Device device, ServerTypes serverType) =>
                {
                    WipeDeviceCommandData deviceToWipe = new WipeDeviceCommandData(device, "");
                    this.PushWipeDeviceRequestNoThump(deviceToWipe, serverType);
                });
                ThumpCommandService();
            }
        }

        /// <summary>
        /// Maps the server type to a wipe command type: BES, Exchange2007 and Exchange2010 each
        /// have their own name, and any other value throws NotImplementedException before anything
        /// is queued.
        /// </summary>
        private void PushWipeDeviceRequestNoThump(WipeDeviceCommandData deviceToWipe, ServerTypes serverType)
        {
            this._logger.InfoFormat("PushWipeDeviceRequest called for {0}", deviceToWipe.DeviceToWipe.Identity);

            switch (serverType)
            {
                case ServerTypes.BES:
                    PushCommand(MobileCommand.CreateCommand<WipeDeviceCommandData>(deviceToWipe, "Mobile.WipeDevice.BES5"));
                    break;
                case ServerTypes.Exchange2007:
                    PushCommand(MobileCommand.CreateCommand<WipeDeviceCommandData>(deviceToWipe, "Mobile.WipeDevice.Exchange2007"));
                    break;
                case ServerTypes.Exchange2010:
                    PushCommand(MobileCommand.CreateCommand<WipeDeviceCommandData>(deviceToWipe, "Mobile.WipeDevice.Exchange2010"));
                    break;
                default:
                    throw new NotImplementedException(string.Format("Wipe not implemented for server type {0}", serverType));
            }
        }

        /// <summary>
        /// Batch cancel-wipe for computer idns: one cancel command per device and a single thump. A
        /// BES device makes the helper throw, which ends the batch early.
        /// </summary>
        public void PushCancelWipeDeviceRequestUsingComputerIdns(int[] computerIdns)
        {
            if (CanWipe())
            {
                this.RunDelegateForDevices(computerIdns, (Device device, ServerTypes serverType) =>
                {
                    WipeDeviceCommandData deviceToCancelWipe = new WipeDeviceCommandData(device, "");
                    this.PushCancelWipeDeviceRequestNoThump(deviceToCancelWipe, serverType);
                });
                ThumpCommandService();
            }
        }

        /// <summary>
        /// Single cancel-wipe request; the payload type is the same WipeDeviceCommandData used for
        /// wiping, and only the command type name differs.
        /// </summary>
        public void PushCancelWipeDeviceRequest(WipeDeviceCommandData deviceToCancelWipe, ServerTypes serverType)
        {
            if (CanWipe())
            {
                PushCancelWipeDeviceRequestNoThump(deviceToCancelWipe, serverType);
                ThumpCommandService();
            }
        }

        /// <summary>
        /// Resolves user names to idns and reuses the idn batch path, which repeats the CanWipe
        /// check.
        /// </summary>
        public void PushCancelWipeDeviceRequestForUsers(string[] userNames)
        {
            if (CanWipe())
            {
                IComputersDb computersDb = GetComputersDb();

                int[] computerIdns = computersDb.GetComputerIdnsForUserNames(userNames);
                this.PushCancelWipeDeviceRequestUsingComputerIdns(computerIdns);
            }
        }

        /// <summary>
        /// Unlike the wipe helper there is no BES case here, so cancelling a wipe on a BES device
        /// throws NotImplementedException.
        /// </summary>
        private void PushCancelWipeDeviceRequestNoThump(WipeDeviceCommandData deviceToCancelWipe, ServerTypes serverType)
        {
            this._logger.InfoFormat("PushCancelWipeDeviceRequest called for {0}", deviceToCancelWipe.DeviceToWipe.Identity);

            switch (serverType)
            {
                case ServerTypes.Exchange2007:
                    PushCommand(MobileCommand.CreateCommand<WipeDeviceCommandData>(deviceToCancelWipe, "Mobile.CancelWipeDevice.Exchange2007"));
                    break;
                case ServerTypes.Exchange2010:
                    PushCommand(MobileCommand.CreateCommand<WipeDeviceCommandData>(deviceToCancelWipe, "Mobile.CancelWipeDevice.Exchange2010"));
                    break;
                default:
                    throw new NotImplementedException(string.Format("Cancel wipe not implemented for server type {0}", serverType));
            }
        }

        /// <summary>
        /// Removes the partnership based on the computerIidn
        /// </summary>
        /// <param name="computerIdns"></param>
        public void PushRemovePartnershipRequestUsingComputerIdns(int[] computerIdns)
        {
            if (CanRemovePartnership())
            {
                this.RunDelegateForDevices(computerIdns, (Device device, ServerTypes serverType) =>
                {
                    RemovePartnershipCommandData deviceToRemove = new RemovePartnershipCommandData(device);
                    this.PushRemovePartnershipRequestNoThump(deviceToRemove, serverType);
                });
                ThumpCommandService();
            }
        }

        public void PushRemovePartnershipRequest(RemovePartnershipCommandData deviceToRemove, ServerTypes serverType)
        {
            if (CanRemovePartnership())
            {
                PushRemovePartnershipRequestNoThump(deviceToRemove, serverType);
                ThumpCommandService();
            }
        }

        /// <summary>
        /// Resolves user names to idns and delegates to the idn variant, which checks
        /// CanRemovePartnership again.
        /// </summary>
        public void PushRemovePartnershipRequestForUsers(string[] userNames)
        {
            if (CanRemovePartnership())
            {
                IComputersDb computersDb = GetComputersDb();

                int[] computerIdns = computersDb.GetComputerIdnsForUserNames(userNames);
                this.PushRemovePartnershipRequestUsingComputerIdns(computerIdns);
            }
        }

        /// <summary>
        /// Supports Exchange2007 and Exchange2010; any other server type throws before a command is
        /// queued.
        /// </summary>
        private void PushRemovePartnershipRequestNoThump(RemovePartnershipCommandData deviceToRemove, ServerTypes serverType)
        {
            this._logger.InfoFormat("PushRemovePartnershipRequest called for {0}", deviceToRemove.DeviceToRemove.Identity);

            switch (serverType)
            {
                case ServerTypes.Exchange2007:
                    PushCommand(MobileCommand.CreateCommand<RemovePartnershipCommandData>(deviceToRemove, "Mobile.RemovePartnership.Exchange2007"));
                    break;
                case ServerTypes.Exchange2010:
                    PushCommand(MobileCommand.CreateCommand<RemovePartnershipCommandData>(deviceToRemove, "Mobile.RemovePartnership.Exchange2010"));
                    break;
                default:
                    throw new NotImplementedException(string.Format("Remove partnership not implemented for server type {0}", serverType));
            }
        }
        
        /// <summary>
        /// allowed is captured by the lambda, so every device in the batch gets the same flag. The
        /// target mailbox comes from each device's SMTPAddress, so two devices of one owner queue
        /// the same mailbox change twice.
        /// </summary>
        public void PushSetMailboxActiveSyncPermissionRequestUsingComputerIdns(int[] computerIdns, bool allowed)
        {
            if (this.CanSetConnectionPolicy())
            {
                this.RunDelegateForDevices(computerIdns, (Device device, ServerTypes serverType) =>
                {
                    ActiveSyncAllowedData activeSyncAllowedData = new ActiveSyncAllowedData();
                    activeSyncAllowedData.MailboxInfo.SMTPAddress = device.SMTPAddress;
                    activeSyncAllowedData.ActiveSyncAllowed = allowed;
                    this.PushSetMailboxActiveSyncPermissionRequestNoThump(activeSyncAllowedData, serverType);
                });
                this.ThumpCommandService();
            }
        }

        /// <summary>
        /// Single-mailbox form: the caller supplies the ActiveSyncAllowedData, including the
        /// mailbox, directly.
        /// </summary>
        public void PushSetMailboxActiveSyncPermissionRequest(ActiveSyncAllowedData allowedData, ServerTypes serverType)
        {
            if (this.CanSetConnectionPolicy())
            {
                this.PushSetMailboxActiveSyncPermissionRequestNoThump(allowedData, serverType);
                this.ThumpCommandService();
            }
        }

        /// <summary>
        /// Resolves user names to idns, then runs the per-device batch, so a user with several
        /// devices gets one command per device.
        /// </summary>
        public void PushSetMailboxActiveSyncPermissionRequestForUsers(string[] userNames, bool allowed)
        {
            if (CanSetConnectionPolicy())
            {
                IComputersDb computersDb = this.GetComputersDb();

                int[] computerIdns = computersDb.GetComputerIdnsForUserNames(userNames);
                this.PushSetMailboxActiveSyncPermissionRequestUsingComputerIdns(computerIdns, allowed);
            }
        }

        /// <summary>
        /// Supports Exchange2007 and Exchange2010; the log line records the mailbox address and the
        /// requested flag before dispatch.
        /// </summary>
        private void PushSetMailboxActiveSyncPermissionRequestNoThump(ActiveSyncAllowedData allowedData, ServerTypes serverType)
        {
            this._logger.InfoFormat("PushSetMailboxActiveSyncPermissionRequest called for mailbox {0}. Permission is {1}", allowedData.MailboxInfo.SMTPAddress, allowedData.ActiveSyncAllowed);

            switch (serverType)
            {
                case ServerTypes.Exchange2007:
                    PushCommand(MobileCommand.CreateCommand<ActiveSyncAllowedData>(allowedData, "Mobile.SetMailboxActiveSyncPermission.Exchange2007"));
                    break;
                case ServerTypes.Exchange2010:
                    PushCommand(MobileCommand.CreateCommand<ActiveSyncAllowedData>(allowedData, "Mobile.SetMailboxActiveSyncPermission.Exchange2010"));
                    break;
                default:
                    throw new NotImplementedException(string.Format("Set active sync permission not implemented for server type {0}", serverType));
            }
        }

        /// <summary>
        /// The same allowedDeviceIDs array reference is assigned to every device's payload, and the
        /// mailbox is taken from each device's SMTPAddress.
        /// </summary>
        public void PushSetMailboxActiveSyncDeviceWhiteListRequestUsingComputerIdns(int[] computerIdns, string[] allowedDeviceIDs)
        {
            if (this.CanSetConnectionPolicy())
            {
                this.RunDelegateForDevices(computerIdns, (Device device, ServerTypes serverType) =>
                {
                    DeviceListData deviceListData = new DeviceListData();
                    deviceListData.MailboxInfo.SMTPAddress = device.SMTPAddress;
                    deviceListData.DeviceIDs = allowedDeviceIDs;
                    this.PushSetMailboxActiveSyncDeviceWhiteListRequestNoThump(deviceListData, serverType);
                });
                this.ThumpCommandService();
            }
        }

        /// <summary>
        /// Single-mailbox form of the whitelist request; the caller fills both MailboxInfo and
        /// DeviceIDs.
        /// </summary>
        public void PushSetMailboxActiveSyncDeviceWhiteListRequest(DeviceListData allowedDevices, ServerTypes serverType)
        {
            if (this.CanSetConnectionPolicy())
            {
                this.PushSetMailboxActiveSyncDeviceWhiteListRequestNoThump(allowedDevices, serverType);
                this.ThumpCommandService();
            }
        }

        /// <summary>
        /// Resolves user names to idns and forwards them with the shared allowed-id list to the
        /// batch variant.
        /// </summary>
        public void PushSetMailboxActiveSyncDeviceWhiteListRequestForUsers(string[] userNames, string[] allowedDeviceIDs)
        {
            if (this.CanSetConnectionPolicy())
            {
                IComputersDb computersDb = this.GetComputersDb();

                int[] computerIdns = computersDb.GetComputerIdnsForUserNames(userNames);
                this.PushSetMailboxActiveSyncDeviceWhiteListRequestUsingComputerIdns(computerIdns, allowedDeviceIDs);
            }
        }

        /// <summary>
        /// Supports Exchange2007 and Exchange2010; the Exchange2010 case writes an extra log line
        /// naming the server type before queuing.
        /// </summary>
        private void PushSetMailboxActiveSyncDeviceWhiteListRequestNoThump(DeviceListData allowedDevices, ServerTypes serverType)
        {
            _logger.InfoFormat("PushSetMailboxActiveSyncDeviceWhiteListRequestNoThump called for mailbox {0}.", allowedDevices.MailboxInfo.SMTPAddress);

            switch (serverType)
            {
                case ServerTypes.Exchange2007:
                    PushCommand(MobileCommand.CreateCommand<DeviceListData>(allowedDevices, "Mobile.SetMailboxActiveSyncDeviceWhiteList.Exchange2007"));
                    break;
                case ServerTypes.Exchange2010:
                    _logger.InfoFormat("PushSetMailboxActiveSyncDeviceWhiteListRequestNoThump called for server type {0}", ServerTypes.Exchange2010.ToString());
                    PushCommand(MobileCommand.CreateCommand<DeviceListData>(allowedDevices, "Mobile.SetMailboxActiveSyncDeviceWhiteList.Exchange2010"));
                    break;
                default:
                    throw new NotImplementedException(string.Format("Set active sync device white list not implemented for server type {0}", serverType));
            }
        }

        /// <summary>
        /// This will add devices to an existing white-list.  
        /// </summary>
        /// <param name="allowedDevices"></param>
        /// <param name="serverType"></param>
        private void PushAddActiveSyncDevicesToWhiteListRequest(DeviceListData allowedDevices, ServerTypes serverType)
        {
            _logger.InfoFormat("PushAddActiveSyncDevicesToWhiteListRequest called for mailbox {0}.", allowedDevices.MailboxInfo.SMTPAddress);

            switch (serverType)
            {
                case ServerTypes.Exchange2007:
                    PushCommand(MobileCommand.CreateCommand<DeviceListData>(allowedDevices, "Mobile.AddActiveSyncDevicesToWhiteList.Exchange2007"));
                    ThumpCommandService();
                    break;
                case ServerTypes.Exchange2010:
                    _logger.InfoFormat("PushAddActiveSyncDevicesToWhiteListRequest called for server type {0}", ServerTypes.Exchange2010.ToString());
                    PushCommand(MobileCommand.CreateCommand<DeviceListData>(allowedDevices, "Mobile.AddActiveSyncDevicesToWhiteList.Exchange2010"));
                    ThumpCommandService();
                    break;
                default:
                    throw new NotImplementedException(string.Format("Set active sync device white list not implemented for server type {0}", serverType));
            }
        }

        /// <summary>
        /// This will remove devices from the white-list
        /// </summary>
        /// <param name="allowedDevices"></param>
        /// <param name="serverType"></param>
        private void PushRemoveActiveSyncDevicesFromWhiteListRequest(DeviceListData allowedDevices, ServerTypes serverType)
        {
            _logger.InfoFormat("PushRemoveActiveSyncDevicesFromWhiteListRequest called for mailbox {0}.", allowedDevices.MailboxInfo.SMTPAddress);

            switch (serverType)
            {
                case ServerTypes.Exchange2007:
                    PushCommand(MobileCommand.CreateCommand<DeviceListData>(allowedDevices, "Mobile.AddActiveSyncDevicesToWhiteList.Exchange2007"));
                    ThumpCommandService();
                    break;
                case ServerTypes.Exchange2010:
                    _logger.InfoFormat("PushRemoveActiveSyncDevicesFromWhiteListRequest called for server type {0}", ServerTypes.Exchange2010.ToString());
                    PushCommand(MobileCommand.CreateCommand<DeviceListData>(allowedDevices, "Mobile.RemoveActiveSyncDevicesFromWhiteList.Exchange2010"));
                    ThumpCommandService();
                    break;
                default:
                    throw new NotImplementedException(string.Format("Set active sync device white list not implemented for server type {0}", serverType));
            }
        }

        /// <summary>
        /// Each device's mailbox gets the same allowed and denied arrays. Only Exchange2010 is
        /// handled by the helper, so a batch that reaches an Exchange2007 device throws partway
        /// through, leaving earlier commands queued and skipping the thump.
        /// </summary>
        public void PushSetMailboxActiveSyncDevicePermissionRequestUsingComputerIdns(int[] computerIdns, string[] allowedDeviceIDs, string[] deniedDeviceIDs)
        {
            if (this.CanSetConnectionPolicy())
            {
                this.RunDelegateForDevices(computerIdns, (Device device, ServerTypes serverType) =>
                {
                    ActiveSyncDevicePermissionData devicePermission = new ActiveSyncDevicePermissionData();
                    devicePermission.MailboxInfo.SMTPAddress = device.SMTPAddress;
                    devicePermission.AllowedDeviceIDs = allowedDeviceIDs;
                    devicePermission.DeniedDeviceIDs = deniedDeviceIDs;
                    this.PushSetMailboxActiveSyncDevicePermissionRequestNoThump(devicePermission, serverType);
                });
                this.ThumpCommandService();
            }
        }

        /// <summary>
        /// Single-mailbox form; the caller supplies the complete ActiveSyncDevicePermissionData.
        /// </summary>
        public void PushSetMailboxActiveSyncDevicePermissionRequest(ActiveSyncDevicePermissionData data, ServerTypes serverType)
        {
            if (this.CanSetConnectionPolicy())
            {
                this.PushSetMailboxActiveSyncDevicePermissionRequestNoThump(data, serverType);
                this.ThumpCommandService();
            }
        }

        /// <summary>
        /// Resolves user names to idns and runs the batch variant with the shared allowed and
        /// denied lists.
        /// </summary>
        public void PushSetMailboxActiveSyncDevicePermissionRequestForUsers(string[] userNames, string[] allowedDeviceIDs, string[] deniedDeviceIDs)
        {
            if (this.CanSetConnectionPolicy())
            {
                IComputersDb computersDb = this.GetComputersDb();

                int[] computerIdns = computersDb.GetComputerIdnsForUserNames(userNames);
                this.PushSetMailboxActiveSyncDevicePermissionRequestUsingComputerIdns(computerIdns, allowedDeviceIDs, deniedDeviceIDs);
            }
        }

        /// <summary>
        /// Exchange2010 is the only accepted server type; any other value throws
        /// NotImplementedException.
        /// </summary>
        private void PushSetMailboxActiveSyncDevicePermissionRequestNoThump(ActiveSyncDevicePermissionData devicePermission, ServerTypes serverType)
        {
            _logger.InfoFormat("SetMailboxActiveSyncDevicePermissionRequest called for mailbox {0}.", devicePermission.MailboxInfo.SMTPAddress);

            switch (serverType)
            {
                case ServerTypes.Exchange2010:
                    PushCommand(MobileCommand.CreateCommand<ActiveSyncDevicePermissionData>(devicePermission, "Mobile.SetMailboxActiveSyncDevicePermission.Exchange2010"));
                    break;
                default:
                    throw new NotImplementedException(string.Format("Set active sync device permission not implemented for server type {0}", serverType));
            }
        }

        /// <summary>
        /// Access-rule requests are queued with the caller's ActiveSyncDeviceAccessRuleData
        /// unchanged; the helpers accept only Exchange2010.
        /// </summary>
        public void PushAddActiveSyncDeviceAccessRulesRequest(ActiveSyncDeviceAccessRuleData ruleData, ServerTypes serverType)
        {
            if (this.CanSetConnectionPolicy())
            {
                this.PushAddActiveSyncDeviceAccessRulesRequestNoThump(ruleData, serverType);
                this.ThumpCommandService();
            }
        }

        /// <summary>
        /// Exchange2010 is the only accepted server type; any other value throws before queuing.
        /// </summary>
        private void PushAddActiveSyncDeviceAccessRulesRequestNoThump(ActiveSyncDeviceAccessRuleData ruleData, ServerTypes serverType)
        {
            this._logger.Info("AddActiveSyncDeviceAccessRulesRequest called.");

            switch (serverType)
            {
                case ServerTypes.Exchange2010:
                    PushCommand(MobileCommand.CreateCommand<ActiveSyncDeviceAccessRuleData>(ruleData, "Mobile.AddActiveSyncDeviceAccessRules.Exchange2010"));
                    break;
                default:
                    throw new NotImplementedException(string.Format("Add active sync access rules not implemented for server type {0}", serverType));
            }
        }

        /// <summary>
        /// Same pattern as adding rules: permission check, queue an Exchange2010 update command,
        /// thump.
        /// </summary>
        public void PushUpdateActiveSyncDeviceAccessRulesRequest(ActiveSyncDeviceAccessRuleData ruleData, ServerTypes serverType)
        {
            if (this.CanSetConnectionPolicy())
            {
                this.PushUpdateActiveSyncDeviceAccessRulesRequestNoThump(ruleData, serverType);
                this.ThumpCommandService();
            }
        }

        private void PushUpdateActiveSyncDeviceAccessRulesRequestNoThump(ActiveSyncDeviceAccessRuleData ruleData, ServerTypes serverType)
        {
            this._logger.Info("UpdateActiveSyncDeviceAccessRulesRequest called.");

            switch (serverType)
            {
                case ServerTypes.Exchange2010:
                    PushCommand(MobileCommand.CreateCommand<ActiveSyncDeviceAccessRuleData>(ruleData, "Mobile.UpdateActiveSyncDeviceAccessRules.Exchange2010"));
                    break;
                default:
                    throw new NotImplementedException(string.Format("Update active sync access rules not implemented for server type {0}", serverType));
            }
        }

        /// <summary>
        /// Same pattern: permission check, queue an Exchange2010 remove command, thump.
        /// </summary>
        public void PushRemoveActiveSyncDeviceAccessRulesRequest(ActiveSyncDeviceAccessRuleData ruleData, ServerTypes serverType)
        {
            if (this.CanSetConnectionPolicy())
            {
                this.PushRemoveActiveSyncDeviceAccessRulesRequestNoThump(ruleData, serverType);
                this.ThumpCommandService();
            }
        }

        private void PushRemoveActiveSyncDeviceAccessRulesRequestNoThump(ActiveSyncDeviceAccessRuleData ruleData, ServerTypes serverType)
        {
            this._logger.Info("RemoveActiveSyncDeviceAccessRulesRequest called.");

            switch (serverType)
            {
                case ServerTypes.Exchange2010:
                    PushCommand(MobileCommand.CreateCommand<ActiveSyncDeviceAccessRuleData>(ruleData, "Mobile.RemoveActiveSyncDeviceAccessRules.Exchange2010"));
                    break;
                default:
                    throw new NotImplementedException(string.Format("Remove active sync device access rules not implemented for server type {0}", serverType));
            }
        }

        /// <summary>
        /// Reading rules also goes through the command queue. The request is queued like a write
        /// and requires the connection-policy permission.
        /// </summary>
        public void PushGetActiveSyncDeviceAccessRulesRequest(ActiveSyncDeviceAccessRuleData ruleData, ServerTypes serverType)
        {
            if (this.CanSetConnectionPolicy())
            {
                this.PushGetActiveSyncDeviceAccessRulesRequestNoThump(ruleData, serverType);
                this.ThumpCommandService();
            }
        }

        private void PushGetActiveSyncDeviceAccessRulesRequestNoThump(ActiveSyncDeviceAccessRuleData ruleData, ServerTypes serverType)
        {
            this._logger.Info("GetActiveSyncDeviceAccessRulesRequest called.");

            switch (serverType)
            {
                case ServerTypes.Exchange2010:
                    PushCommand(MobileCommand.CreateCommand<ActiveSyncDeviceAccessRuleData>(ruleData, "Mobile.GetActiveSyncDeviceAccessRules.Exchange2010"));
                    break;
                default:
                    throw new NotImplementedException(string.Format("Add active sync access rules not implemented for server type {0}", serverType));
            }
        }

        /// <summary>
        /// Reading organization settings is queued as a command too, under the connection-policy
        /// permission.
        /// </summary>
        public void PushGetActiveSyncOrganizationSettingsRequest(ActiveSyncOrganizationSettingsData settingData, ServerTypes serverType)
        {
            if (this.CanSetConnectionPolicy())
            {
                this.PushGetActiveSyncOrganizationSettingsRequestNoThump(settingData, serverType);
                this.ThumpCommandService();
            }
        }

        private void PushGetActiveSyncOrganizationSettingsRequestNoThump(ActiveSyncOrganizationSettingsData settingData, ServerTypes serverType)
        {
            this._logger.Info("GetActiveSyncOrganizationSettingsRequest called.");

            switch (serverType)
            {
                case ServerTypes.Exchange2010:
                    PushCommand(MobileCommand.CreateCommand<ActiveSyncOrganizationSettingsData>(settingData, "Mobile.GetActiveSyncOrganizationSettings.Exchange2010"));
                    break;
                default:
                    throw new NotImplementedException(string.Format("Get active sync organization settings not implemented for server type {0}", serverType));
            }
        }

        /// <summary>
        /// Queues the settings command and, inside the helper, also saves part of the data to the
        /// local connection-rule store before thumping.
        /// </summary>
        public void PushSetActiveSyncOrganizationSettingsRequest(ActiveSyncOrganizationSettingsData settingData, ServerTypes serverType)
        {
            if (this.CanSetConnectionPolicy())
            {
                this.PushSetActiveSyncOrganizationSettingsRequestNoThump(settingData, serverType);
                this.ThumpCommandService();
            }
        }

        private void PushSetActiveSyncOrganizationSettingsRequestNoThump(ActiveSyncOrganizationSettingsData settingData, ServerTypes serverType)
        {
            this._logger.Info("SetActiveSyncOrganizationSettingsRequest called.");

            switch (serverType)
            {
                case ServerTypes.Exchange2010:
                    PushCommand(MobileCommand.CreateCommand<ActiveSyncOrganizationSettingsData>(settingData, "Mobile.SetActiveSyncOrganizationSettings.Exchange2010"));
                    // Runs after the command is queued. The first mail recipient becomes the
                    // notification address and MDMServer is saved too, but only when at least one
                    // recipient exists; with no recipients the MDM server value is not stored
                    // either. The boolean results of both setters are ignored.
                    if(settingData.MailRecipients!=null && settingData.MailRecipients.Count()>0)
                    {
                        SetNotificationEmailAddress(settingData.MailRecipients[0]);
                        SetMDMServer(settingData.MDMServer);
                    }
                    break;
                default:
                    throw new NotImplementedException(string.Format("Set active sync organization settings not implemented for server type {0}", serverType));
            }
        }

        /// <summary>
        /// Makes up to NumberRetriesThumpCommandsService attempts, sleeping
        /// WaitMSBetweenThumpRetries after each failure; the first successful CheckCommandsNow ends
        /// the loop. A sleep also follows the last failed attempt. Example: 3 retries with a 500 ms
        /// wait is at most 3 attempts and 1.5 s of sleeping. With 0 retries no attempt is made. A
        /// final failure is only logged, and commands already queued are not removed.
        /// </summary>
        private void ThumpCommandService()
        {
            // A Command can be pushed from here or from the Mobile QMCollectors. This method will
            // try to thump the Command Service which will check for Commands that need to be
            // pushed to the QualityManager. The commandsService.CheckCommandsNow() method below
            // will only ask the service to check for new Commands if the service knows about the
            // currently registered Mobile Handler service and Mobile Devices have been discovered.  
            // To ensure that the Mobile Handler is known to the Command Service, we save the 
            // Mobile Handler info along with any discovered Mobile Devices. Since the Mobile 
            // Discovery service only pushes Commands for Mobile Devices that have already been discovered, 
            // the Mobile Handler info is guaranteed to be known to the Mobile Command Service at this time 
            // and we don't have to worry about saving the Mobile Handler info here.
            for (int retries = 0; retries < Mobile.Public.Settings.Get().NumberRetriesThumpCommandsService; retries++)
            {
                try
                {
                    // Settings.Get() is called again on each attempt rather than cached here, and
                    // a new client is obtained per attempt.
                    ICommandCheckStarter commandsService = CommandServiceProxy.GetCommandCheckStarter(Mobile.Public.Settings.Get().CommandsServiceHostName);
                    try
                    {
                        commandsService.CheckCommandsNow();
                    }
                    finally
                    {
                        // Closing in finally releases the client even when CheckCommandsNow
                        // throws; the exception still reaches the outer catch, which logs it and
                        // retries.
                        CommandServiceProxy.CloseClient(commandsService);
                    }
                }
                catch (Exception e)
                {
                    // If the Colback is not running - It throws an exception here
                    _logger.ErrorFormat("Failed to thump the remote command service({0}) : {1}", retries, e.ToString());
                    Thread.Sleep(Mobile.Public.Settings.Get().WaitMSBetweenThumpRetries);
                    // continue skips the break below, so a failed attempt moves on to the next
                    // one.
                    continue;
                }
                // Reached only after CheckCommandsNow returns without throwing.
                break;
            }           
        }

        /// <summary>
        /// Resolves each computer idn to a Device and its server type and calls the delegate in
        /// array order. There is no try/catch, so an exception from the lookup or the delegate ends
        /// the loop and propagates, leaving earlier commands queued. An empty array runs nothing,
        /// while a null array throws when enumerated.
        /// </summary>
        private void RunDelegateForDevices(int[] computerIdns, Action<Device, ServerTypes> handleDevice)
        {
            var factory = MobileFactory.Get();            
            foreach (var computerID in computerIdns)
            {
                Device device = null;
                ServerTypes serverType;
                factory.ComputersDb.GetDevice(computerID, out device, out serverType);
                handleDevice(device, serverType);                
            }
        }

        
        /// <summary>
        /// Queues the command's type and data with a user name. Inside a service call the caller's
        /// Windows identity name is used, with "Anon" when it is empty. Outside a service context,
        /// such as on an internal thread, the process's own Windows identity is recorded instead.
        /// </summary>
        private void PushCommand(Command command)
        {
            ICommandsDb commandsDb = GetCommandsDb();
            string userName=null;
            if (ServiceSecurityContext.Current != null)
            {
                userName = ServiceSecurityContext.Current.WindowsIdentity.Name;
                if (String.IsNullOrEmpty(userName))
                {
                    userName = "Anon";
                }
            }
            else
            {
                userName = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
            }
            
            commandsDb.QueueCommand(command.Type, command.Data,userName);
        }

        /// <summary>
        /// Serializes the handler info with XmlStringizer and stores the text in the commands
        /// database's supporting data under the handler name. When CanSet is false nothing is
        /// written and no error is returned.
        /// </summary>
        public void SetHandlerInfo(string handlerName, HandlerInfo handlerInfo)
        {
            if (CanSet())
            {
                ICommandsDb commandsDb = this.GetCommandsDb();
                string serialHandler = Mobile.Business.XmlStringizer.Serialize<HandlerInfo>(handlerInfo);
                commandsDb.InsertSupportingData(handlerName, serialHandler);
            }
        }

        /// <summary>
        /// Converts each stored command of the three wipe types into a UI row, in the order
        /// GetCommandsOfTypes returns them. Cancel-wipe commands use other type names and are not
        /// included.
        /// </summary>
        public WipedDeviceUIData[] GetWipedDevicesInfo()
        {
            ICommandsDb commandsDb = GetCommandsDb();
            List<WipedDeviceUIData> wipedDeviceInfoList = new List<WipedDeviceUIData>();
            string[] cmdTypes = new string[] { "Mobile.WipeDevice.Exchange2007", "Mobile.WipeDevice.Exchange2010", "Mobile.WipeDevice.BES5" };
            Commands.Public.Command[] wipeCmdArray = commandsDb.GetCommandsOfTypes(cmdTypes);
            foreach (Commands.Public.Command wipeCmd in wipeCmdArray)
            {
                wipedDeviceInfoList.Add(wipeCmd.AsWipedDeviceUIData());
            }

            return  wipedDeviceInfoList.ToArray();
        }

        /// <summary>
        /// Same pattern as GetWipedDevicesInfo, but for the three GetDevices command types queued
        /// by PushGetDevicesRequest.
        /// </summary>
        public GetDevicesUIData[] Get_GetDevices_Info()
        {
            ICommandsDb commandsDb = GetCommandsDb();
            List<GetDevicesUIData> getDevicesInfoList = new List<GetDevicesUIData>();
            string[] cmdTypes = new string[] { "Mobile.GetDevices.Exchange2007", "Mobile.GetDevices.Exchange2010", "Mobile.GetDevices.BES5" };
            Commands.Public.Command[] getDevicesCmdArray = commandsDb.GetCommandsOfTypes(cmdTypes);
            foreach (Commands.Public.Command getDevicesCmd in getDevicesCmdArray)
            {
                getDevicesInfoList.Add(getDevicesCmd.AsGetDevicesUIData());
            }

            return getDevicesInfoList.ToArray();
        }

        /// <summary>
        /// These device reads go straight to MobileFactory.Get().ComputersDb instead of the
        /// overridable GetComputersDb, so overriding that accessor does not change them.
        /// </summary>
        public string[] GetUsersNames()
        {
            IMobileFactory mobileFactory = MobileFactory.Get();
            return mobileFactory.ComputersDb.GetUserNames();
        }

        public DeviceUIData[] GetDevicesForUserName(string userName)
        {
            IMobileFactory mobileFactory = MobileFactory.Get();
            return mobileFactory.ComputersDb.GetDeviceDatasForUserName(userName);
        }

        public DeviceUIData[] GetDevicesForUserNames(string[] userNames)
        {
            IMobileFactory mobileFactory = MobileFactory.Get();
            return mobileFactory.ComputersDb.GetDeviceDatasForUserNames(userNames);
        }

        /// <summary>
        /// Maps each RecentlyDiscoveredInterval member to a day count; the order of the cases does
        /// not matter. Example: TwoWeeks gives 14 and SixtyDays gives 60.
        /// </summary>
        public static int ConvertIntervalToDays(RecentlyDiscoveredInterval interval)
        {
            switch (interval)
            {
                case RecentlyDiscoveredInterval.Day:
                    return 1;
                case RecentlyDiscoveredInterval.NinetyDays:
                    return 90;
                case RecentlyDiscoveredInterval.SixtyDays:
                    return 60;
                case RecentlyDiscoveredInterval.ThirtyDays:
                    return 30;
                case RecentlyDiscoveredInterval.TwoWeeks:
                    return 14;
                case RecentlyDiscoveredInterval.Week:
                    return 7;
                default:
                    throw new ArgumentException("Unknown enumeration value : {0}", interval.ToString());
            }
        }

        /// <summary>
        /// The cutoff is the current UTC time minus the configured interval. Example: with Week
        /// stored, a call at noon UTC asks for devices discovered since noon UTC seven days
        /// earlier.
        /// </summary>
        public DeviceUIData[] GetRecentlyDiscoveredDevices()
        {
            IMobileFactory mobileFactory = MobileFactory.Get();
            RecentlyDiscoveredInterval interval = this.GetRecentlyDiscoveredInterval();
            DateTime sinceDate = DateTime.UtcNow - TimeSpan.FromDays(ConvertIntervalToDays(interval));
            return mobileFactory.ComputersDb.GetDevicesDiscoveredSinceDate(sinceDate);
        }

        public DeviceUIData[] GetOwnedDevices()
        {
            IMobileFactory mobileFactory = MobileFactory.Get();
            return mobileFactory.ComputersDb.GetOwnedDevices();
        }

        public DeviceUIData[] GetDevicesNotOwned()
        {
            IMobileFactory mobileFactory = MobileFactory.Get();
            return mobileFactory.ComputersDb.GetDevicesNotOwned();
        }

        public DeviceUIData[] GetDevicesAboutToBeWiped()
        {
            IMobileFactory mobileFactory = MobileFactory.Get();
            return mobileFactory.ComputersDb.GetDevicesAboutToBeWiped();
        }

        public DeviceUIData[] GetDevicesThatHaveBeenWiped()
        {
            IMobileFactory mobileFactory = MobileFactory.Get();
            return mobileFactory.ComputersDb.GetDevicesThatHaveBeenWiped();
        }

        /// <summary>
        /// Also used by UploadDeviceDiscovery to find stored devices missing from a new discovery.
        /// </summary>
        public DeviceUIData[] GetAllDevices()
        {
            IMobileFactory mobileFactory = MobileFactory.Get();
            return mobileFactory.ComputersDb.GetAllDevices();
        }

        /// <summary>
        /// UnblockDevice, DeviceHasEnrolled and DeviceHasUnEnrolled pass a one-element array and
        /// expect exactly one row back.
        /// </summary>
        public DeviceUIData[] GetDevicesForComputerIds(int[] computerIds)
        {
            return MobileFactory.Get().ComputersDb.GetDevicesForComputerIds(computerIds);
            
        }

        public DeviceUIData[] GetAllManagedDevices()
        {
            return MobileFactory.Get().ComputersDb.GetAllManagedDevices();
        }

        public void DeleteMobileDevices(int[] computerIdns)
        {
            IComputersDb computersDb = GetComputersDb();
            computersDb.DeleteMobileDevices(computerIdns);
        }

        public void DeleteCommands(string[] commandGuids)
        {
            ICommandsDb commandsDb = GetCommandsDb();
            commandsDb.DeleteCommands(commandGuids);
        }

        public String GetLogData(String commandGuid)
        {
            ICommandsDb commandsDb = GetCommandsDb();
            return commandsDb.GetLogDataForCommand(commandGuid);  
        }

        /// <summary>
        /// GetPolicyName takes a map of this kind as its distinguishedNameToPolicyMap argument, so
        /// one fetched map can serve many policy lookups.
        /// </summary>
        public Dictionary<string, int> GetDistinguishedNameToPolicyMap()
        {
            IUserPolicyLookup userPolocyLookup = UserPolicyLookup.GetInstance();
            return userPolocyLookup.GetDistinguishedNameToPolicyMap();
        }

        /// <summary>
        /// Asks the policy lookup to resolve a policy idn from the given credentials, distinguished
        /// name and map. On success the idn is turned into a display name through
        /// GetDevicePolicyName, with the default name and description passed through. On failure
        /// policyName is null and inheritedFrom holds whatever LookupPolicy set.
        /// </summary>
        public bool GetPolicyName(string domainName, string userName, string password, string distinguishedName, string prettyDefaultPolicyName, string prettyDefaultPolicyDescription, Dictionary<string, int> distinguishedNameToPolicyMap, out string policyName, out string inheritedFrom)
        {
            IUserPolicyLookup userPolocyLookup = UserPolicyLookup.GetInstance();
            int policyIdn;
            if (userPolocyLookup.LookupPolicy(domainName, userName, password, distinguishedName, distinguishedNameToPolicyMap, out policyIdn, out inheritedFrom))
            {
                policyName = GetDevicePolicyName(policyIdn, prettyDefaultPolicyName, prettyDefaultPolicyDescription);
                return true;
            }

            policyName = null;
            return false;
        }

        public List<AssignedPolicy> GetPoliciesAssignment(string adIdentity)
        {
            List<AssignedPolicy> policies = new List<AssignedPolicy>();
            IADEntryPoliciesDb aDEntryPoliciesDb = this.GetADEntryPoliciesDb();
            policies=aDEntryPoliciesDb.GetPolicyAssignments(adIdentity);
            return policies;
        }

        public int[] GetActiveDirectoryEntryIDsWithPolicy(ADTypeFilter filter)
        {
            IADEntryPoliciesDb aDEntryPoliciesDb = this.GetADEntryPoliciesDb();
            return aDEntryPoliciesDb.GetIdentitiesWithPolicy(filter);
        }

        /// <summary>
        /// Starts at -1 and returns whatever FindPolicy writes through the ref; if FindPolicy
        /// leaves it unchanged, the caller gets -1.
        /// </summary>
        public int GetActiveDirectoryPolicyID(int adIdentity)
        {
            IADEntryPoliciesDb aDEntryPoliciesDb = this.GetADEntryPoliciesDb();
            int policyID = -1;
            aDEntryPoliciesDb.FindPolicy(adIdentity, ref policyID);
            return policyID;
        }

        public ADEntry GetActiveDirectoryEntry(int identity)
        {
            IADEntryDb aDEntryDb = this.GetADEntryDb();
            return aDEntryDb.Get(identity);
        }

        /// <summary>
        /// Looks up the entry by distinguished name and adds it when missing, so a policy can be
        /// assigned to an entry that is not yet stored. The assignment goes through
        /// ADEntryPoliciesDb.GetInstance() rather than the overridable GetADEntryPoliciesDb
        /// accessor.
        /// </summary>
        public void SetADEntryPolicy(ADEntry entry, int policyID)
        {
            IADEntryDb aDEntryDb = this.GetADEntryDb();
            int aDEntryId = 0;
            if (aDEntryDb.Find(entry.DistinguishedName, ref aDEntryId) == false)
            {
                aDEntryId = aDEntryDb.Add(entry);
            }
            ADEntryPoliciesDb.GetInstance().SetPolicy(aDEntryId, policyID);
        }

        /// <summary>
        /// Uses ADEntryPoliciesDb.GetInstance() directly, like SetADEntryPolicy, so an override of
        /// GetADEntryPoliciesDb does not apply.
        /// </summary>
        public void DeleteADEntryPolicy(int identity)
        {
            ADEntryPoliciesDb.GetInstance().DeletePolicy(identity);
        }

        /// <summary>
        /// Each policy call builds the settings store from the factory with the caller's default
        /// policy name and description, then makes one call on it.
        /// </summary>
        public int[] GetDevicePolicyIdentities(string prettyDefaultPolicyName, string prettyDefaultPolicyDescription)
        {
            IDevicePolicySettingsDb devicePolicySettingsDb = this.GetDevicePolicySettingsDb(prettyDefaultPolicyName, prettyDefaultPolicyDescription);
            return devicePolicySettingsDb.GetDevicePolicyIdentities(true);
        }

        public int GetDefaultPolicyID(string prettyDefaultPolicyName, string prettyDefaultPolicyDescription)
        {
            IDevicePolicySettingsDb devicePolicySettingsDb = this.GetDevicePolicySettingsDb(prettyDefaultPolicyName, prettyDefaultPolicyDescription);
            return devicePolicySettingsDb.GetDefaultPolicyID();
        }

        public int AddDevicePolicy(MobileDevicePolicy policy, string prettyDefaultPolicyName, string prettyDefaultPolicyDescription)
        {
            IDevicePolicySettingsDb devicePolicySettingsDb = this.GetDevicePolicySettingsDb(prettyDefaultPolicyName, prettyDefaultPolicyDescription);
            return devicePolicySettingsDb.AddDevicePolicy(policy);
        }

        public void OverwriteDevicePolicy(int identity, MobileDevicePolicy policy, string prettyDefaultPolicyName, string prettyDefaultPolicyDescription)
        {
            IDevicePolicySettingsDb devicePolicySettingsDb = this.GetDevicePolicySettingsDb(prettyDefaultPolicyName, prettyDefaultPolicyDescription);
            devicePolicySettingsDb.OverwriteDevicePolicy(identity, policy);
        }

        public void DeleteDevicePolicy(int identity, string prettyDefaultPolicyName, string prettyDefaultPolicyDescription)
        {
            IDevicePolicySettingsDb devicePolicySettingsDb = this.GetDevicePolicySettingsDb(prettyDefaultPolicyName, prettyDefaultPolicyDescription);
            devicePolicySettingsDb.DeleteDevicePolicy(identity);
        }

        public string GetDevicePolicyName(int identity, string prettyDefaultPolicyName, string prettyDefaultPolicyDescription)
        {
            IDevicePolicySettingsDb devicePolicySettingsDb = this.GetDevicePolicySettingsDb(prettyDefaultPolicyName, prettyDefaultPolicyDescription);
            return devicePolicySettingsDb.GetDevicePolicyName(identity);
        }

        public void RenameDevicePolicy(int identity, string newName, string newDescription, string prettyDefaultPolicyName, string prettyDefaultPolicyDescription)
        {
            IDevicePolicySettingsDb devicePolicySettingsDb = this.GetDevicePolicySettingsDb(prettyDefaultPolicyName, prettyDefaultPolicyDescription);
            devicePolicySettingsDb.RenamePolicy(identity, newName, newDescription);
        }

        public MobileDevicePolicy GetDevicePolicy(int identity, string prettyDefaultPolicyName, string prettyDefaultPolicyDescription, DeviceConfigInfo.PayloadSource.TargetDevice deviceTypeFilter)
        {
            IDevicePolicySettingsDb devicePolicySettingsDb = this.GetDevicePolicySettingsDb(prettyDefaultPolicyName, prettyDefaultPolicyDescription);
            return devicePolicySettingsDb.GetDevicePolicy(identity, deviceTypeFilter);
        }

        /// <summary>
        /// Requests the store with null default name and description, as CheckupOnSelmelin does.
        /// </summary>
        public void SwapPolicyRanks(int firstIdentity, int secondIdentity)
        {
            IDevicePolicySettingsDb devicePolicySettingsDb = this.GetDevicePolicySettingsDb(null, null);
            devicePolicySettingsDb.SwapRank(firstIdentity, secondIdentity);
        }

        public bool CheckupOnSelmelin()
        {
            IDevicePolicySettingsDb devicePolicySettingsDb = this.GetDevicePolicySettingsDb(null, null);
            return devicePolicySettingsDb.CheckupOnSelmelin();
        }

        /// <summary>
        /// Runs two independent steps, each with its own catch. First the device object is told
        /// about the enrollment through hasEnrolled; a failure there does not stop the second step.
        /// Then, when the block type is AllowSelected, the device's EAS id is whitelisted on the
        /// Exchange2010 server type. Returns true only when that whitelist request was queued.
        /// </summary>
        public Boolean DeviceHasEnrolled(int deviceIdentity)
        {
            bool bReturnValue = false;
             
            try
            {
                RollingLog.Log("Mobility:DeviceHasEnrolled Enter");
                IMobileDevice mobileDevice = MobileDevice.GetMobileDevice(deviceIdentity);
                if (mobileDevice != null)
                {
                    RollingLog.Log("Mobility:DeviceHasEnrolled calling MobileDevice:DeviceHasEnrolled");
                    mobileDevice.hasEnrolled();
                }
            }
            catch (Exception ex)
            {
                RollingLog.Log("Exception while enrolling device {0}", ex.StackTrace);
            }
            
            try
            {
                RollingLog.Log("Mobility:DeviceHasEnrolled Getting Block Type");
                var blockType = this.GetBlockType();
                // A null block type is logged and returns false. The block type is stored as text,
                // so it is matched against the name of EnumBlockType.AllowSelected.
                if (blockType != null)
                {
                    RollingLog.Log("Mobility:DeviceHasEnrolled Got Block Type");
                    //LE-33893 yesterday we added the ability to have profiles applied without ActiveSync blocking.  
                    //so if we check blocking type and we are at no-blocking we need to do nothing special.
                    if (blockType.CompareTo(EnumBlockType.AllowSelected.ToString()) == 0)
                    {
                        RollingLog.Log("Mobility:DeviceHasEnrolled Getting device record");
                        var devicesArray = this.GetDevicesForComputerIds(new[] { deviceIdentity });
                        if (devicesArray != null && devicesArray.Length == 1)
                        {
                            _logger.InfoFormat("adding device {0} to white list on server {1}", deviceIdentity, ServerTypes.Exchange2010);

                            DeviceListData deviceListData = new DeviceListData();
                            deviceListData.MailboxInfo = new MailboxData(devicesArray[0].Owner, null);
                            deviceListData.MailboxInfo.SMTPAddress = devicesArray[0].SMTPAddress;
                            deviceListData.DeviceIDs = new[] { devicesArray[0].EASID };

                            // Queues and thumps in one call; any other block type leaves the
                            // mailbox whitelist untouched.
                            this.PushAddActiveSyncDevicesToWhiteListRequest(deviceListData, ServerTypes.Exchange2010);

                            bReturnValue = true;
                        }
                        else
                        {
                            _logger.InfoFormat("unable to find device data for device {0}", deviceIdentity);
                        }
                    }
                    else
                    {
                        _logger.InfoFormat("device has enrolled but block type is {0}", blockType);
                    }
                }
                else
                {
                    _logger.InfoFormat("could not determine the type of blocking that is enabled");
                }
            }
            catch(Exception ex)
            {
                RollingLog.Log("Exception while adding device to white list {0}", ex.StackTrace);
            }

            RollingLog.Log("Mobility:DeviceHasEnrolled Exit");
            return bReturnValue;
        }

        /// <summary>
        /// Mirrors the whitelist step of DeviceHasEnrolled: under AllowSelected it queues removal
        /// of the device's EAS id from its mailbox whitelist on the Exchange2010 server type.
        /// Unlike DeviceHasEnrolled, nothing here catches exceptions, so a failing lookup
        /// propagates to the caller.
        /// </summary>
        public Boolean DeviceHasUnEnrolled(int deviceIdentity)
        {
            bool bReturnValue = false;
            var blockType = this.GetBlockType();
            if (blockType != null)
            {
                if (blockType.CompareTo(EnumBlockType.AllowSelected.ToString()) == 0)
                {
                    var devicesArray = this.GetDevicesForComputerIds(new[] { deviceIdentity });
                    if (devicesArray != null && devicesArray.Length == 1)
                    {
                        _logger.InfoFormat("Removing device {0} from white list on server {1}", deviceIdentity, ServerTypes.Exchange2010.ToString());

                        DeviceListData deviceListData = new DeviceListData();
                        // MailboxData is built here from the device's SMTP address, and the
                        // SMTPAddress property is then set to that same value.
                        deviceListData.MailboxInfo = new MailboxData(devicesArray[0].SMTPAddress, null);
                        deviceListData.MailboxInfo.SMTPAddress = devicesArray[0].SMTPAddress;
                        deviceListData.DeviceIDs = new[] { devicesArray[0].EASID };

                        this.PushRemoveActiveSyncDevicesFromWhiteListRequest(deviceListData, ServerTypes.Exchange2010);

                        bReturnValue = true;
                    }
                    else
                    {
                        _logger.InfoFormat("unable to find device data for device {0}", deviceIdentity);
                    }
                }
                else
                {
                    _logger.InfoFormat("device has enrolled but block type is {0}", blockType);
                }
            }
            else
            {
                _logger.InfoFormat("could not determine the type of blocking that is enabled");
            }
            
            return bReturnValue;
        }
        
        /// <summary>
        /// This routes to the route that uses the http-proxy and the mdm-engine
        /// we don't want to complicate this service... they are separate.
        /// </summary>
        /// <param name="deviceInfo"></param>
        /// <returns></returns>
        public Boolean CanEnroll(string deviceInfo)
        {
            return true;
        }
        public void UnEnroll(int deviceIdentity)
        {
        }

        public String MDMGetDeviceConfiguration(int deviceIdentity)
        {
            String deviceConfig = "default";
            return deviceConfig;
        }

        /// <summary>
        /// Returns device config info from database. Returns null if device config info was not
        /// found.
        /// </summary>
        /// <returns> Returns device config info if found otherwise null.</returns>
        public DeviceConfigInfo GetDeviceConfigInformation()
        {
            IDeviceConfigSettingsDb deviceConfigSettingsDb = this.GetDeviceConfigSettingsDb();
            return deviceConfigSettingsDb.GetDeviceConfigInformation();
        }

        /// <summary>
        /// Configuration reads, AddDeviceConfig, OverwriteDeviceConfig and GetDeviceConfig pass the
        /// factory's SecurityProvider to the store; rename, delete and name or identity lookups do
        /// not take it.
        /// </summary>
        public void GetDeviceConfigurations(out DeviceConfigInfo info, out DeviceConfig[] configs)
        {
            IDeviceConfigSettingsDb deviceConfigSettingsDb = this.GetDeviceConfigSettingsDb();
            deviceConfigSettingsDb.GetDeviceConfigurations(MobileFactory.Get().SecurityProvider, out info, out configs);
        }

        public int AddDeviceConfig(string configName, DeviceConfig config)
        {
            IDeviceConfigSettingsDb deviceConfigSettingsDb = this.GetDeviceConfigSettingsDb();
            return deviceConfigSettingsDb.AddDeviceConfig(configName, config, MobileFactory.Get().SecurityProvider);
        }

        public void RenameDeviceConfig(int identity, string newName)
        {
            IDeviceConfigSettingsDb deviceConfigSettingsDb = this.GetDeviceConfigSettingsDb();
            deviceConfigSettingsDb.RenameDeviceConfig(identity, newName);
        }

        public void OverwriteDeviceConfig(int identity, DeviceConfig config)
        {
            IDeviceConfigSettingsDb deviceConfigSettingsDb = this.GetDeviceConfigSettingsDb();
            deviceConfigSettingsDb.OverwriteDeviceConfig(identity, config, MobileFactory.Get().SecurityProvider);
        }

        public void DeleteDeviceConfig(int identity)
        {
            IDeviceConfigSettingsDb deviceConfigSettingsDb = this.GetDeviceConfigSettingsDb();
            deviceConfigSettingsDb.DeleteDeviceConfig(identity);
        }

        /// <summary>
        /// The string-identity overloads address general configurations and the int-identity
        /// overloads the numbered ones; both delete through DeleteDeviceConfig overloads on the
        /// same store.
        /// </summary>
        public void DeleteDeviceGeneralConfig(string identity)
        {
            IDeviceConfigSettingsDb deviceConfigSettingsDb = this.GetDeviceConfigSettingsDb();
            deviceConfigSettingsDb.DeleteDeviceConfig(identity);
        }

        public string GetDeviceGeneralConfigName(string identity)
        {
            IDeviceConfigSettingsDb deviceConfigSettingsDb = this.GetDeviceConfigSettingsDb();
            return deviceConfigSettingsDb.GetDeviceConfigName(identity);
        }

        public string GetDeviceConfigName(int identity)
        {
            IDeviceConfigSettingsDb deviceConfigSettingsDb = this.GetDeviceConfigSettingsDb();
            return deviceConfigSettingsDb.GetDeviceConfigName(identity);
        }

        public EvritraDeviceConfigInfo GetEvritraDeviceConfigInfo(int identity)
        {
            IDeviceConfigSettingsDb deviceConfigSettingsDb = this.GetDeviceConfigSettingsDb();
            return deviceConfigSettingsDb.GetEvritraDeviceConfigInfo(identity);
        }

        public GeneralDeviceConfigInfo GetGeneralDeviceConfigInfo(string identity)
        {
            IDeviceConfigSettingsDb deviceConfigSettingsDb = this.GetDeviceConfigSettingsDb();
            return deviceConfigSettingsDb.GetGeneralDeviceConfigInfo(identity);
        }

        public GeneralDeviceConfigDetails GetGeneralDeviceConfigDetails(string type)
        {
            IDeviceConfigSettingsDb deviceConfigSettingsDb = this.GetDeviceConfigSettingsDb();
            return deviceConfigSettingsDb.GetGeneralDeviceConfigDetails(type);
        }

        public GeneralDeviceConfigAll GetGeneralDeviceConfigAll(string identity)
        {
            IDeviceConfigSettingsDb deviceConfigSettingsDb = this.GetDeviceConfigSettingsDb();
            return deviceConfigSettingsDb.GetGeneralDeviceConfigAll(identity);
        }

        public DeviceConfig GetDeviceConfig(int identity, out EvritraDeviceConfigInfo configInfo)
        {
            IDeviceConfigSettingsDb deviceConfigSettingsDb = this.GetDeviceConfigSettingsDb();
            return deviceConfigSettingsDb.GetEvritraDeviceConfig(identity, MobileFactory.Get().SecurityProvider, out configInfo);
        }

        public int GetDeviceConfigIdentity(string deviceConfigName)
        {
            IDeviceConfigSettingsDb deviceConfigSettingsDb = this.GetDeviceConfigSettingsDb();
            return deviceConfigSettingsDb.GetDeviceConfigIdentity(deviceConfigName);
        }

        /// <summary>
        /// Calls Db class that manipulates a list detailing certain allowed device types.
        /// </summary>
        /// <param name="data"></param>
        public void UpdateDeviceTypeList(ActiveSyncDeviceTypeAccessDataList data)
        {
            IConnectionRuleDb connection = this.GetConnectionRuleDb();
            connection.UpdateDeviceTypeList(data);
        }

        public ActiveSyncDeviceTypeAccessDataList GetDeviceTypeList()
        {
            IConnectionRuleDb connection = this.GetConnectionRuleDb();
            return connection.GetDeviceTypeList();
        }

        /// <summary>
        /// Returns the block type as stored text. DeviceHasEnrolled and DeviceHasUnEnrolled compare
        /// it with the AllowSelected name, and SetBlockType takes the same textual form.
        /// </summary>
        public string GetBlockType()
        {
            IConnectionRuleDb connection = this.GetConnectionRuleDb();
            return connection.GetBlockType();
        }

        public bool SetBlockType(String enumBlockType)
        {
            IConnectionRuleDb connection = this.GetConnectionRuleDb();
            return connection.SetBlockType(enumBlockType);
        }

        public string GetNotificationEmailAddress()
        {
            IConnectionRuleDb connection = this.GetConnectionRuleDb();
            return connection.GetNotificationEmailAddress();
        }

        /// <summary>
        /// Also called from the organization-settings helper with the first mail recipient when
        /// such settings are pushed.
        /// </summary>
        public bool SetNotificationEmailAddress(String emailAddress)
        {
            IConnectionRuleDb connection = this.GetConnectionRuleDb();
            return connection.SetNotificationEmailAddress(emailAddress);
        }

        public string GetGrandfather()
        {
            IConnectionRuleDb connection = this.GetConnectionRuleDb();
            return connection.GetGrandfathering();
        }

        public bool SetGrandfather(String grandFather)
        {
            IConnectionRuleDb connection = this.GetConnectionRuleDb();
            return connection.SetGrandfathering(grandFather);
        }

        public string GetMDMServer()
        {
            IConnectionRuleDb connection = this.GetConnectionRuleDb();
            return connection.GetMDMServer();
        }

        /// <summary>
        /// Also called from the organization-settings helper, but only when the settings carry at
        /// least one mail recipient.
        /// </summary>
        public bool SetMDMServer(String mdmServer)
        {
            IConnectionRuleDb connection = this.GetConnectionRuleDb();
            return connection.SetMDMServer(mdmServer);
        }

        /// <summary>
        /// Assignments between AD identities and mailbox exception ids; these calls read and write
        /// through the overridable GetADEntryExceptionsDb accessor.
        /// </summary>
        public int[] GetIdentitiesWithException(ADTypeFilter filter)
        {
            IADEntryExceptionsDb exceptionsDb = this.GetADEntryExceptionsDb();
            return exceptionsDb.GetIdentitiesWithException(filter);
        }

        public void SetException(int identity, int exceptionID)
        {
            IADEntryExceptionsDb exceptionsDb = this.GetADEntryExceptionsDb();
            exceptionsDb.SetException(identity, exceptionID);
        }

        /// <summary>
        /// Returns the store's result and passes exceptionID by ref, so the caller's variable may
        /// be updated by the lookup.
        /// </summary>
        public bool FindException(int identity, ref int exceptionID)
        {
            IADEntryExceptionsDb exceptionsDb = this.GetADEntryExceptionsDb();
            return exceptionsDb.FindException(identity, ref exceptionID);
        }

        public void DeleteException(int identity)
        {
            IADEntryExceptionsDb exceptionsDb = this.GetADEntryExceptionsDb();
            exceptionsDb.DeleteException(identity);
        }

        public void DeleteAllWithExceptionID(int exceptionID)
        {
            IADEntryExceptionsDb exceptionsDb = this.GetADEntryExceptionsDb();
            exceptionsDb.DeleteAllWithExceptionID(exceptionID);
        }

        /// <summary>
        /// The mailbox exception definitions themselves (name, server type, data) live in this
        /// store, separate from the identity assignments above.
        /// </summary>
        public int GetDefaultExceptionIdentity()
        {
            IMailboxExceptionDb mailboxExceptionDb = this.GetMailboxExceptionDb();
            return mailboxExceptionDb.GetDefaultExceptionIdentity();
        }

        public string[] GetExceptionNames()
        {
            IMailboxExceptionDb mailboxExceptionDb = this.GetMailboxExceptionDb();
            return mailboxExceptionDb.GetExceptionNames();
        }

        public int GetIdentityByName(string name)
        {
            IMailboxExceptionDb mailboxExceptionDb = this.GetMailboxExceptionDb();
            return mailboxExceptionDb.GetIdentityByName(name);
        }

        public MailboxException GetMailboxException(int identity)
        {
            IMailboxExceptionDb mailboxExceptionDb = this.GetMailboxExceptionDb();
            return mailboxExceptionDb.GetMailboxException(identity);
        }

        public int AddMailboxException(string exceptionName, string serverType)
        {
            IMailboxExceptionDb mailboxExceptionDb = this.GetMailboxExceptionDb();
            return mailboxExceptionDb.AddMailboxException(exceptionName, serverType);
        }

        public void DeleteMailboxException(string name)
        {
            IMailboxExceptionDb mailboxExceptionDb = this.GetMailboxExceptionDb();
            mailboxExceptionDb.DeleteMailboxException(name);
        }

        public void UpdateMailboxException(int identity, MailboxException data)
        {
            IMailboxExceptionDb mailboxExceptionDb = this.GetMailboxExceptionDb();
            mailboxExceptionDb.UpdateMailboxException(identity, data);
        }

        /// <summary>
        /// Rule lists are keyed by the mailbox exception idn and use the same
        /// ActiveSyncDevicePermissionData shape as device-permission requests.
        /// </summary>
        public ActiveSyncDevicePermissionData GetMailboxRuleList(int exceptionIdn)
        {
            IMailboxRuleListDb mailboxRuleListDb = this.GetMailboxRuleListDb();
            return mailboxRuleListDb.GetMailboxRuleList(exceptionIdn);
        }

        public void UpdateMailboxRuleList(int exceptionIdn, ActiveSyncDevicePermissionData data)
        {
            IMailboxRuleListDb mailboxRuleListDb = this.GetMailboxRuleListDb();
            mailboxRuleListDb.UpdateMailboxRuleList(exceptionIdn, data);
        }

        public void ClearMailboxRuleList(int exceptionIdn)
        {
            IMailboxRuleListDb mailboxRuleListDb = this.GetMailboxRuleListDb();
            mailboxRuleListDb.ClearMailboxRuleList(exceptionIdn);
        }


        /// <summary>
        /// Returns -1 when CanSet denies the caller; otherwise it returns the value from
        /// ScheduleRecurringDiscovery on a new Settings object.
        /// </summary>
        public int ScheduleRecurringDiscovery(string taskName, int userId)
        {
            int retVal = -1;
            if (CanSet())
            {
                _logger.InfoFormat("ScheduleRecurringDiscovery called");
                Mobile.Business.Database.Settings settings = new Mobile.Business.Database.Settings();
                retVal = settings.ScheduleRecurringDiscovery(taskName, userId);
            }
            return retVal;
        }

        /// <summary>
        /// Credential writes require CanSet; a denied caller gets no error and nothing is stored.
        /// </summary>
        public void StoreExchange2007Credentials(string userName, string password)
        {
            if (CanSet())
            {
                Exchange2007Credentials.StoreExchangeCredentials(userName, password);
            }
        }

        /// <summary>
        /// PushGetDevicesRequest queues an Exchange2007 GetDevices command only when this returns
        /// non-null credentials that pass AreValid.
        /// </summary>
        public Credentials GetExchange2007Credentials()
        {
            return Exchange2007Credentials.GetExchangeCredentials();
        }

        /// <summary>
        /// The iOS profile and enrollment calls go straight to static helpers in Mobile.Business
        /// and bypass MobileFactory, so the overridable accessors at the end of the class do not
        /// affect them.
        /// </summary>
        public Mobile.Public.IOSSettings.iOSSettings GetIOSSettings(int identity)
        {
            return Mobile.Business.IOSProfileSettings.GetIOSSettings(identity);
        }

        public void UpdateIOSSettings(Mobile.Public.IOSSettings.iOSSettings settings)
        {
            Mobile.Business.IOSProfileSettings.UpdateIOSSettings(settings);
        }

        public iOSEnrollmentSettings GetIOSEnrollmentSettings(int identity)
        {
            return Mobile.Business.IOSEnrollmentProfileSettings.GetIOSEnrollmentSettings(identity);
        }

        public void UpdateIOSEnrollmentSettings(iOSEnrollmentSettings settings)
        {
            Mobile.Business.IOSEnrollmentProfileSettings.UpdateIOSEnrollmentSettings(settings);
        }

        public List<GeneralDeviceConfigInfo> GetCertificatePayloads(CertificatePayloadTypes.PayloadType type)
        {
            return Mobile.Business.IOSEnrollmentProfileSettings.GetCertificatePayloads(type);
        }

        public List<string> GetEnrollmentPayloads(int identity)
        {
            return Mobile.Business.IOSEnrollmentProfileSettings.GetEnrollmentPayloads(identity);
        }

        public void UpdateEnrollmentPayloads(List<string> payloads)
        {
            Mobile.Business.IOSEnrollmentProfileSettings.UpdateEnrollmentPayloads(payloads);
        }

        public List<GeneralDeviceConfigInfo> GetiOSPayloads(bool filtered)
        {
            return Mobile.Business.IOSEnrollmentProfileSettings.GetiOSPayloads(filtered);
        }

        /// <summary>
        /// Validates the supplied credentials without storing them; storing goes through
        /// StoreExchange2007Credentials.
        /// </summary>
        public Boolean CheckExchange2007Credentials(Credentials credentials)
        {
            Boolean bIsValid = false;
            bIsValid = Exchange2007Credentials.ValidateExchangeCredentials(credentials);
            return bIsValid;
        }

        /// <summary>
        /// Exchange2010 credentials also take a server name; the write is skipped when CanSet is
        /// false.
        /// </summary>
        public void StoreExchange2010Credentials(string serverName, string userName, string password)
        {
            if (CanSet())
            {
                Exchange2010Credentials.StoreExchangeCredentials(serverName, userName, password);
            }
        }

        public Credentials GetExchange2010Credentials()
        {
            return Exchange2010Credentials.GetExchangeCredentials();
        }

        /// <summary>
        /// Validation only; nothing is stored.
        /// </summary>
        public Boolean CheckExchange2010Credentials(Credentials credentials)
        {
            Boolean bIsValid = false;
            bIsValid = Exchange2010Credentials.ValidateExchangeCredentials(credentials);
            return bIsValid;
        }

        /// <summary>
        /// PushGetDevicesRequest queues a BES GetDevices command when this returns a non-null,
        /// non-empty array.
        /// </summary>
        public Credentials[] GetBESCredentials()
        {
            return BESCredentials.GetBESCredentials();
        }

        /// <summary>
        /// Replaces the stored BES credentials with the given array when CanSet allows it.
        /// </summary>
        public void StoreBESCredentials(Credentials[] Creds)
        {
            if (CanSet())
            {
                BESCredentials.StoreBESCredentials(Creds);
            }
        }

        /// <summary>
        /// Validation only, for a single credential entry.
        /// </summary>
        public Boolean CheckBESCredentials(Credentials credentials)
        {
            var bIsValid = false;
            bIsValid = BESCredentials.ValidateCredentials(credentials);
            return bIsValid;
        }

        /// <summary>
        /// Requires CanSet, like the other credential writes.
        /// </summary>
        public void DeleteAllBESCredentials()
        {
            if (CanSet())
            {
                BESCredentials.DeleteAllBESCredentials();
            }
        }

        /// <summary>
        /// Reads the stored interval name from the commands database, passing the name of TwoWeeks
        /// along with the key, and parses it back into the enum. Enum.Parse here is case-sensitive
        /// and also accepts numeric strings; text matching no member makes it throw
        /// ArgumentException. The store comes from MobileFactory directly rather than
        /// GetCommandsDb.
        /// </summary>
        public RecentlyDiscoveredInterval GetRecentlyDiscoveredInterval()
        {
            var commandsDb = MobileFactory.Get().CommandDb;
            var value = commandsDb.GetSupportingDataForKey(RecentlyDiscoveredIntervalKey, RecentlyDiscoveredInterval.TwoWeeks.ToString());
            return (RecentlyDiscoveredInterval) Enum.Parse(typeof (RecentlyDiscoveredInterval), value);
        }

        /// <summary>
        /// Stores interval.ToString(), the member name such as "ThirtyDays", which
        /// GetRecentlyDiscoveredInterval parses back.
        /// </summary>
        public void SetRecentlyDiscoveredInterval(RecentlyDiscoveredInterval interval)
        {
            var commandsDb = this.GetCommandsDb();
            commandsDb.InsertSupportingData(RecentlyDiscoveredIntervalKey, interval.ToString());
        }

        /// <summary>
        /// A derived class can override these accessors to supply other stores. Methods that call
        /// MobileFactory.Get() or a static instance directly are not affected by such overrides.
        /// </summary>
        protected virtual IComputersDb GetComputersDb()
        {
            IMobileFactory mobileFactory = MobileFactory.Get();
            return mobileFactory.ComputersDb;
        }

        protected virtual ICommandsDb GetCommandsDb()
        {
            IMobileFactory mobileFactory = MobileFactory.Get();
            return mobileFactory.CommandDb;
        }

        protected virtual IADEntryPoliciesDb GetADEntryPoliciesDb()
        {
            IMobileFactory mobileFactory = MobileFactory.Get();
            return mobileFactory.ADEntryPoliciesDb;
        }

        protected virtual IADEntryDb GetADEntryDb()
        {
            IMobileFactory mobileFactory = MobileFactory.Get();
            return mobileFactory.ADEntryDb;
        }

        /// <summary>
        /// Forwards the default policy name and description to the factory; SwapPolicyRanks and
        /// CheckupOnSelmelin pass null for both.
        /// </summary>
        protected virtual IDevicePolicySettingsDb GetDevicePolicySettingsDb(string prettyDefaultPolicyName, string prettyDefaultPolicyDescription)
        {
            IMobileFactory mobileFactory = MobileFactory.Get();
            return mobileFactory.GetDevicePolicySettingsDb(prettyDefaultPolicyName, prettyDefaultPolicyDescription);
        }

        protected virtual IDeviceConfigSettingsDb GetDeviceConfigSettingsDb()
        {
            IMobileFactory mobileFactory = MobileFactory.Get();
            return mobileFactory.DeviceConfigSettingsDb();
            
        }

        /// <summary>
        /// Backs block type, device type list, notification address, grandfathering and MDM server
        /// reads and writes, including the writes made by the organization-settings helper.
        /// </summary>
        protected virtual IConnectionRuleDb GetConnectionRuleDb()
        {
            IMobileFactory mobileFactory = MobileFactory.Get();
            return mobileFactory.GetConnectionRuleDb();
        }

        protected virtual IADEntryExceptionsDb GetADEntryExceptionsDb()
        {
            IMobileFactory mobileFactory = MobileFactory.Get();
            return mobileFactory.GetADEntryExceptionsDb();
        }

        protected virtual IMailboxExceptionDb GetMailboxExceptionDb()
        {
            IMobileFactory mobileFactory = MobileFactory.Get();
            return mobileFactory.GetMailboxExceptionDb();
        }

        protected virtual IMailboxRuleListDb GetMailboxRuleListDb()
        {
            IMobileFactory mobileFactory = MobileFactory.Get();
            return mobileFactory.GetMailboxRuleListDb();
        }

        public string WindowsAuthSvc()
        {
            string result = "Success";

            return result;
        }
    }
}
