/*
 * Manages mobile devices and their ActiveSync access on an Exchange 2010 server by running
 * Exchange cmdlets over remote PowerShell. GetRunspace opens an authenticated remote session, and
 * the InvokeCommand/InvokeCommands overloads run cmdlets on it, either in a session they open and
 * dispose themselves or in one the caller passes in and later disposes. Device discovery reads the
 * CAS mailboxes, then reads each mailbox's device statistics and turns them into Device objects.
 * It then drops phantom partnerships and removes them on the server, and keeps one entry per
 * device ID. Per-mailbox allowed lists are changed by reading the current allowed and blocked
 * lists and writing both back. Organization-level access changes also rebuild the device-type
 * access rules. The static _defaultTime marks a missing date, and the date parsing, wipe-state and
 * phantom checks all depend on it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.ServiceModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Reflection;
using System.IO;
using System.Security;

using Mobile.Public;
using Mobile.Business;
using Mobile.Business.Database;
using Commands.Public;
using Mobile.Diagnostics;

namespace Mobile.Handler
{
    public class Exchange2010Handler : IExchange2010Handler
    {
        /// <summary>
        /// Marks a date as missing. GetDateTimeFieldValue returns it when a field is absent, null
        /// or default(DateTime), so Device date fields scraped here are never null. FieldsToDevice
        /// and IsPhantomDevice compare against it to mean "never happened".
        /// </summary>
        private static DateTime _defaultTime;

        static Exchange2010Handler()
        {
            // Ensure that exactly one day is added so that all time zones will evaluate to Jan 2, 1601
            DateTime minTime = DateTime.MinValue;
            // MinValue plus one day is 0001-01-02 00:00 with Kind Utc. DateTime equality and
            // DateTime.Compare look only at ticks and ignore Kind, so the comparisons elsewhere
            // match any value with those ticks.
            Exchange2010Handler._defaultTime = DateTime.SpecifyKind(minTime.AddDays(1), DateTimeKind.Utc);
        }

        #region IHandler Members

        /// <summary>
        /// A constant server type, so callers can tell which handler produced a Device or User.
        /// </summary>
        public Mobile.Public.ServerTypes Name
        {
            get { return Mobile.Public.ServerTypes.Exchange2010; }
        }

        string IHandler.Version
        {
            get
            {
                // Reads the version of the assembly this handler is compiled into, not the calling
                // application's version.
                Version version = Assembly.GetExecutingAssembly().GetName().Version;
                return version.ToString();
            }
        }

        void IHandler.Initialize()
        {
            // IHandler intialize method, nothing implemented.
        }

        void IHandler.Uninitialize()
        {
            // IHandler uninitialize method, nothing implemented.
        }

        /// <summary>
        /// Only the first credential set in data.Creds is used. Passing a null mailbox selects full
        /// discovery across every mailbox that has a partnership.
        /// </summary>
        void IHandler.QueryForDevices(GetDevicesCommandData data, out IEnumerable<Device> presentDevices)
        {
            Exchange2010Handler.QueryForDevices(data.Creds[0].ServerName, data.Creds[0].CombinedUserName, data.Creds[0].SecurePassword, null, out presentDevices);
        }

        /// <summary>
        /// Uses only the first credential set, as QueryForDevices does.
        /// </summary>
        void IHandler.QueryForUsers(GetUsersCommandData data, out IEnumerable<User> users)
        {
            Exchange2010Handler.QueryForUsers(data.Creds[0].ServerName, data.Creds[0].CombinedUserName, data.Creds[0].SecurePassword, out users);
        }

        /// <summary>
        /// Uses only the first credential set, as QueryForDevices does.
        /// </summary>
        void IHandler.QueryForGroups(GetGroupsCommandData data, out IEnumerable<ADEntry> groups)
        {
            Exchange2010Handler.QueryForGroups(data.Creds[0].ServerName, data.Creds[0].CombinedUserName, data.Creds[0].SecurePassword, out groups);
        }

        /// <summary>
        /// Wipe and cancel-wipe share one implementation. The flag only sets the cmdlet's Cancel
        /// parameter.
        /// </summary>
        Device IHandler.WipeDevice(WipeDeviceCommandData data)
        {
            return Exchange2010Handler.WipeDeviceImpl(data, false);
        }

        Device IHandler.CancelWipeDevice(WipeDeviceCommandData data)
        {
            return Exchange2010Handler.WipeDeviceImpl(data, true);
        }
        #endregion

        #region IExchange2007Handler Members
        /// <summary>
        /// The device is fetched before the partnership is removed, because after removal it would
        /// no longer be found. If GetDevice faults for an unknown identity, no removal is
        /// attempted.
        /// </summary>
        Device IExchange2007Handler.RemovePartnership(RemovePartnershipCommandData data)
        {
            string userName = data.Creds.CombinedUserName;
            SecureString password = data.Creds.SecurePassword;

            // GetDevice runs a single-mailbox discovery. That discovery also removes any phantom
            // partnerships it finds for this mailbox.
            Device deviceInfo = Exchange2010Handler.GetDevice(data.Creds.ServerName, userName, password, data.DeviceToRemove.SMTPAddress, data.DeviceToRemove.Identity);

            Exchange2010Handler.RemoveDeviceFromActiveSynch(data.Creds.ServerName, userName, password, data.DeviceToRemove.Identity);

            // Only the returned snapshot is marked as having no owner. Nothing is written back to
            // the server for this field.
            deviceInfo.Ownership = DeviceOwnership.None;

            return deviceInfo;
        }

        /// <summary>
        /// get-casmailbox must return exactly one mailbox. Zero results, or an ambiguous identity
        /// that matches several, throws a plain Exception with the count.
        /// </summary>
        bool IExchange2007Handler.GetMailboxActiveSyncPermission(MailboxData data)
        {
            Command cmd = new Command("get-casmailbox");
            cmd.Parameters.Add(new CommandParameter("Identity", data.SMTPAddress));
            ICollection<PSObject> results = InvokeCommand(data.Creds.ServerName, data.Creds.CombinedUserName, data.Creds.SecurePassword, cmd, false);
            if (results.Count != 1)
            {
                throw new Exception(String.Format("Result count is {0}", results.Count));
            }
            PSObject psObj = results.First();
            PSPropertyInfo prop = psObj.Properties["ActiveSyncEnabled"];
            // Casts the value straight to bool, so the property has to come back as a boolean.
            return (bool)prop.Value;
        }

        /// <summary>
        /// Only ActiveSyncEnabled is changed. The output is ignored, and failIfEmptyResults is
        /// false because set-casmailbox normally returns nothing.
        /// </summary>
        void IExchange2007Handler.SetMailboxActiveSyncPermission(ActiveSyncAllowedData data)
        {
            Command cmd = new Command("set-casmailbox");
            cmd.Parameters.Add(new CommandParameter("Identity", data.MailboxInfo.SMTPAddress));
            cmd.Parameters.Add(new CommandParameter("ActiveSyncEnabled", data.ActiveSyncAllowed));
            InvokeCommand(data.MailboxInfo.Creds.ServerName, data.MailboxInfo.Creds.CombinedUserName, data.MailboxInfo.Creds.SecurePassword, cmd, false);
        }

        /// <summary>
        /// Reuses the permission read and returns only the allowed list. If the mailbox has no
        /// allowed list, the property is left at the value the data object started with, so callers
        /// here check for null.
        /// </summary>
        public String[] GetMailboxActiveSyncDeviceWhiteList(MailboxData data)
        {
            ActiveSyncDevicePermissionData permissions = new ActiveSyncDevicePermissionData();
            permissions.MailboxInfo = data;
            (this as IExchange2010Handler).GetMailboxActiveSyncDevicePermission(permissions);
            return permissions.AllowedDeviceIDs;
        }

        /// <summary>
        /// Reads the current permissions first because the write below sends the allowed and
        /// blocked lists together. Without the read, the blocked list would be overwritten by
        /// whatever the new data object held. The allowed list is replaced wholesale, not merged.
        /// </summary>
        public void SetMailboxActiveSyncDeviceWhiteList(DeviceListData allowedDeviceIDs)
        {
            IExchange2010Handler me = this;
            ActiveSyncDevicePermissionData currentPermissions = new ActiveSyncDevicePermissionData();
            currentPermissions.MailboxInfo = allowedDeviceIDs.MailboxInfo;
            me.GetMailboxActiveSyncDevicePermission(currentPermissions);
            currentPermissions.AllowedDeviceIDs = allowedDeviceIDs.DeviceIDs;
            me.SetMailboxActiveSyncDevicePermission(currentPermissions);
        }

        /// <summary>
        /// Whitelists every discovered device whose first sync falls in the inclusive window
        /// [FirstSyncAfter, FirstSyncAfter + FirstSyncAfterSpan]. For example, a start 12 months
        /// ago with a 12-month span covers devices first seen in the last year. The first pass
        /// builds the target allowed set for each mailbox. The second pass writes each mailbox
        /// once.
        /// </summary>
        public void AddActiveSyncDevicesToWhiteList(AddToWhiteListData data)
        {
            IEnumerable<Device> devices;
            ILog log = LogForNet.GetLogger(ServerTypes.Exchange2010.ToString());
            log.InfoFormat("Exchange2010:AddActiveSyncDevicesToWhiteList Enter");
            // A null mailbox runs full discovery, which also removes phantom partnerships on the
            // server as a side effect.
            QueryForDevices(data.Creds.ServerName, data.Creds.CombinedUserName, data.Creds.SecurePassword, null, out devices);

            log.InfoFormat("Exchange2010:AddActiveSyncDevicesToWhiteList {0},{1},{2}", data.Creds.ServerName, data.Creds.CombinedUserName, data.Creds.SecurePassword);

            // Keyed by SMTP address. Each value is the complete allowed list to write: the
            // server's current entries plus every newly qualifying device ID.
            Dictionary<string, HashSet<string>> mailboxesToWhiteList = new Dictionary<string, HashSet<string>>();

            foreach (var device in devices)
            {
                log.InfoFormat("Exchange2010:AddActiveSyncDevicesToWhiteList mailbox {0}", device.SMTPAddress);
                try
                {
                    // FirstSyncTime from discovery is never null. A device with no recorded first
                    // sync carries _defaultTime, which falls outside any window that doesn't reach
                    // back to year 1.
                    if (device.FirstSyncTime.HasValue && device.FirstSyncTime.Value >= data.FirstSyncAfter && device.FirstSyncTime.Value <= (data.FirstSyncAfter + data.FirstSyncAfterSpan))
                    {
                        // Once a mailbox is in the map, its set already holds the server list, so
                        // the device ID is simply added without another get-casmailbox round trip.
                        if (mailboxesToWhiteList.ContainsKey(device.SMTPAddress))
                        {
                            log.ErrorFormat("Exchange2010:AddActiveSyncDevicesToWhiteList mailboxToWiteList contains {0}", device.SMTPAddress);
                            mailboxesToWhiteList[device.SMTPAddress].Add(device.DeviceID);
                            continue; // in most cases this wat faster then geting the whole white list
                        }

                        log.ErrorFormat("Exchange2010:AddActiveSyncDevicesToWhiteList geting mailbox white list for {0}", device.SMTPAddress);
                        MailboxData mailboxInfoPerUser = new MailboxData(device.SMTPAddress, data.Creds);
                   
                        // getting current white list, keeping in mind that black lists should be taken into consideration
                        var mailboxActiveSyncDeviceWhiteList = GetMailboxActiveSyncDeviceWhiteList(mailboxInfoPerUser);
                        // An already allowed device is skipped without adding its mailbox to the
                        // map. A later device of the same mailbox therefore reads the list again.
                        if (mailboxActiveSyncDeviceWhiteList != null && mailboxActiveSyncDeviceWhiteList.Contains(device.DeviceID))
                        {
                            continue;
                        }

                        log.ErrorFormat("Exchange2010:AddActiveSyncDevicesToWhiteList white list contains {0}", device.DeviceID);
                        // The HashSet collapses duplicate IDs, so a device listed twice is written
                        // once.
                        var currentDevices = new HashSet<string>();
                        if (mailboxActiveSyncDeviceWhiteList != null)
                        {
                            currentDevices.UnionWith(mailboxActiveSyncDeviceWhiteList);
                        }
                        currentDevices.Add(device.DeviceID);
                        mailboxesToWhiteList[device.SMTPAddress] = currentDevices;
                           
                    }
                    else
                    {
                        log.ErrorFormat("Exchange2010:AddActiveSyncDevicesToWhiteList failed sync time test");
                    }
                }

                catch (Exception ex)
                {
                    // A failure for one device is logged and the loop moves on, so one unreadable
                    // mailbox doesn't stop the rest.
                    log.ErrorFormat("Failed to determine ActiveSync white list for mailbox {0}. Reason: {1}", device.SMTPAddress, ex.Message);
                }
            }

            // Each write goes through SetMailboxActiveSyncDeviceWhiteList, which reads the mailbox
            // again to keep its blocked list. Failures are logged per mailbox.
            foreach (var kvp in mailboxesToWhiteList)
            {
                try
                {
                    MailboxData mailboxInfo = new MailboxData(kvp.Key, data.Creds);

                    log.ErrorFormat("Exchange2010:AddActiveSyncDevicesToWhiteList SetMailboxActiveSyncDeviceWhiteList");
                    SetMailboxActiveSyncDeviceWhiteList(new DeviceListData(mailboxInfo, kvp.Value.ToArray()));

                }
                catch (Exception ex)
                {
                    log.ErrorFormat("Failed to set ActiveSync white list for mailbox {0}. Reason: {1}", kvp.Key, ex.Message);
                }
            }
        }

        /// <summary>
        /// Sets the organization default to Allow, then clears the allowed and blocked device lists
        /// on every CAS mailbox and enables ActiveSync on each. The settings are read before they
        /// are written so that recipients and mail inserts are sent back unchanged.
        /// </summary>
        void IExchange2007Handler.AllowAllActiveSyncDevices(Credentials creds)
        {
            IExchange2010Handler me = this;
            // These constructor values are only starting values. GetActiveSyncOrganizationSettings
            // overwrites every field it finds on the server.
            ActiveSyncOrganizationSettingsData settings = new ActiveSyncOrganizationSettingsData(
                creds,
                ActiveSyncOrganizationSettingsData.AccessLevel.Allow,
                null,
                null);

            me.GetActiveSyncOrganizationSettings(settings);
            settings.Access = ActiveSyncOrganizationSettingsData.AccessLevel.Allow;
            // SetActiveSyncOrganizationSettings also deletes every device access rule. If the
            // grandfathering flag is "True", it also runs the whitelist pass for the last 12
            // months before this method clears the lists.
            me.SetActiveSyncOrganizationSettings(settings);

            ILog log = LogForNet.GetLogger(ServerTypes.Exchange2010.ToString());
            Command getCasMailboxCmd = new Command("get-casmailbox");
            getCasMailboxCmd.Parameters.Add(new CommandParameter("ResultSize", "unlimited"));
            // OPATH filter that leaves out mailboxes whose display name starts with "CAS_{". The
            // same filter is used in full discovery.
            getCasMailboxCmd.Parameters.Add(new CommandParameter("Filter", "-not DisplayName -like \"CAS_{*\""));

            // One runspace serves the mailbox query and every per-mailbox set-casmailbox. It is
            // disposed in the finally block.
            Runspace runspace = GetRunspace(creds.ServerName, creds.CombinedUserName, creds.SecurePassword);
            try
            {
                // Passing true means a run that reports errors and returns no mailboxes throws a
                // FaultException instead of silently doing nothing.
                ICollection<PSObject> casMailboxResults = InvokeCommand(runspace, getCasMailboxCmd, true);

                List<Device> devices = new List<Device>();
                DeviceInfoScraper scraper = GetDeviceInfoScraper();

                foreach (PSObject mailbox in casMailboxResults)
                {
                    try
                    {
                        // Empty lists passed as parameter values clear both device lists on the
                        // mailbox.
                        var blockedDeviceIds = new ArrayList();
                        var allowedDeviceIds = new ArrayList();

                        Command setCasMailboxCmd = new Command("set-casmailbox");
                        setCasMailboxCmd.Parameters.Add(new CommandParameter("Identity", mailbox.Members["Identity"].Value.ToString()));
                        setCasMailboxCmd.Parameters.Add(new CommandParameter("ActiveSyncAllowedDeviceIDs", allowedDeviceIds));
                        setCasMailboxCmd.Parameters.Add(new CommandParameter("ActiveSyncBlockedDeviceIDs", blockedDeviceIds));
                        setCasMailboxCmd.Parameters.Add(new CommandParameter("ActiveSyncEnabled", true));
                        InvokeCommand(runspace, setCasMailboxCmd, false);
                    }
                    catch (Exception e)
                    {
                        // Failures are logged at info level per mailbox, and the remaining
                        // mailboxes are still processed.
                        log.InfoFormat("Failed to allow ActiveSync access for all devices for mailbox {0}. Error: {1}", mailbox.Members["Identity"].Value.ToString(), e);
                    }
                }
            }
            finally { runspace.Dispose(); }
        }

        /// <summary>
        /// Merges the given device IDs into a mailbox's allowed list, keeping existing entries
        /// first and skipping null, empty and already present IDs. For example, existing [A, B]
        /// plus new [B, "", C] gives [A, B, C]. Errors are logged and rethrown.
        /// </summary>
        public void AddActiveSyncDevicesToWhiteList(DeviceListData data)
        {
            ILog log = LogForNet.GetLogger(ServerTypes.Exchange2010.ToString());
            log.ErrorFormat("Exchange2010:AddActiveSyncDevicesToWhiteList Enter");
            try
            {
                Credentials creds = Exchange2010Credentials.GetExchangeCredentials();

                // The read uses the credentials already on data.MailboxInfo. The write below uses
                // the stored Exchange credentials.
                var mailboxActiveSyncDeviceWhiteList = GetMailboxActiveSyncDeviceWhiteList(data.MailboxInfo);
                List<String> currentDevices = new List<string>();

                if (mailboxActiveSyncDeviceWhiteList != null)
                {
                    currentDevices.AddRange(mailboxActiveSyncDeviceWhiteList);
                }

                foreach (var newDevice in data.DeviceIDs)
                {
                    if (!String.IsNullOrEmpty(newDevice) && !currentDevices.Contains(newDevice))
                    {
                        currentDevices.Add(newDevice);
                    }
                }

                // Replaces the credentials on the caller's own MailboxInfo object, so the caller
                // sees the change after this returns.
                data.MailboxInfo.Creds = creds;
                SetMailboxActiveSyncDeviceWhiteList(new DeviceListData(data.MailboxInfo, currentDevices.ToArray()));
            }

            catch (Exception ex)
            {
                log.ErrorFormat("Failed to determine ActiveSync white list for mailbox {0}. Reason: {1}", data.MailboxInfo.SMTPAddress, ex.Message);
                throw;
            }
            log.InfoFormat("Exchange2010:AddActiveSyncDevicesToWhiteList Exit");
        }


        /// <summary>
        /// Removes the given IDs from a mailbox's allowed list and writes the rest back. For
        /// example, existing [A, B, C] with removals [B, X] gives [A, C], and X is ignored. The
        /// blocked list is kept because the write rereads it.
        /// </summary>
        public void RemoveActiveSyncDevicesFromWhiteList(DeviceListData data)
        {
            ILog log = LogForNet.GetLogger(ServerTypes.Exchange2010.ToString());
            log.InfoFormat("Exchange2010:RemoveActiveSyncDevicesFromWhiteList for {0} Enter", data.MailboxInfo.SMTPAddress);

            try
            {
                Credentials creds = Exchange2010Credentials.GetExchangeCredentials();

                var mailboxActiveSyncDeviceWhiteList = GetMailboxActiveSyncDeviceWhiteList(data.MailboxInfo);
                List<String> currentDevices = new List<string>();

                if (mailboxActiveSyncDeviceWhiteList != null)
                {
                    currentDevices.AddRange(mailboxActiveSyncDeviceWhiteList);
                }

                foreach (var DeviceToRemove in data.DeviceIDs)
                {
                    if (currentDevices.Contains(DeviceToRemove))
                    {
                        // List.Remove drops only the first occurrence, so an ID listed twice on
                        // the server keeps one copy.
                        currentDevices.Remove(DeviceToRemove);
                    }
                }

                // The read above used the caller's credentials. The write uses the stored Exchange
                // credentials and changes the caller's MailboxInfo.
                data.MailboxInfo.Creds = creds;
                SetMailboxActiveSyncDeviceWhiteList(new DeviceListData(data.MailboxInfo, currentDevices.ToArray()));
            }

            catch (Exception ex)
            {
                log.ErrorFormat("Failed to determine ActiveSync white list for mailbox {0}. Reason: {1}", data.MailboxInfo.SMTPAddress, ex.Message);
                throw;
            }

            log.InfoFormat("Exchange2010:RemoveActiveSyncDevicesFromWhiteList Exit");
        }
        #endregion

        #region IExchange2010Handler Members

        /// <summary>
        /// Fills the allowed and blocked ID arrays from a single get-casmailbox result, which must
        /// be exactly one mailbox. A property whose value is null leaves the matching array on data
        /// untouched.
        /// </summary>
        void IExchange2010Handler.GetMailboxActiveSyncDevicePermission(ActiveSyncDevicePermissionData data)
        {
            Command cmd = new Command("get-casmailbox");
            cmd.Parameters.Add(new CommandParameter("Identity", data.MailboxInfo.SMTPAddress));
            ICollection<PSObject> results = InvokeCommand(data.MailboxInfo.Creds.ServerName, data.MailboxInfo.Creds.CombinedUserName, data.MailboxInfo.Creds.SecurePassword, cmd, false);
            if (results.Count != 1)
            {
                throw new Exception(String.Format("Result count is {0}", results.Count));
            }
            PSObject psObj = results.First();

            PSPropertyInfo deniedIdsProp = psObj.Properties["ActiveSyncBlockedDeviceIDs"];
            if (deniedIdsProp.Value != null)
            {
                // The multi-valued property arrives wrapped in a PSObject. Its BaseObject is cast
                // to ICollection, and each element is cast to String as it is enumerated.
                PSObject ret = (PSObject)deniedIdsProp.Value;
                ICollection deniedIDsCollection = (System.Collections.ICollection)ret.BaseObject;
                List<String> deniedIDsList = new List<String>();
                foreach (String deniedID in deniedIDsCollection)
                {
                    deniedIDsList.Add(deniedID);
                }
                data.DeniedDeviceIDs = deniedIDsList.ToArray();
            }

            PSPropertyInfo allowedIdsProp = psObj.Properties["ActiveSyncAllowedDeviceIDs"];
            if (allowedIdsProp.Value != null)
            {
                // Unwrapped the same way as the blocked list. An element that isn't a string
                // throws InvalidCastException.
                PSObject ret = (PSObject)allowedIdsProp.Value;
                ICollection allowedIDsCollection = (System.Collections.ICollection)ret.BaseObject;
                List<String> allowedIDsList = new List<String>();
                foreach (String allowedID in allowedIDsCollection)
                {
                    allowedIDsList.Add(allowedID);
                }
                data.AllowedDeviceIDs = allowedIDsList.ToArray();
            }
        }

        /// <summary>
        /// When the database grandfathering flag is exactly "True" (case-sensitive), adds the
        /// server's current allowed IDs to permissions.AllowedDeviceIDs. The new entries come first
        /// and old entries not already present follow, so new [C, A] with old [A, B] gives [C, A,
        /// B]. The result is then passed to the mailbox rule list. Both arrays must be non-null
        /// here, since neither is checked.
        /// </summary>
        private void MergeForGrandfathering(ref ActiveSyncDevicePermissionData permissions)
        {
            #region Global Handling
            // For grandfathering, we need the old white list to be merged with the new set, if the flag is TRUE
            IConnectionRuleDb database = ConnectionRuleDb.GetInstance();
            if (database.GetGrandfathering().Equals("True"))
            {
                // Get the mailbox specific information first - External tool can modify it
                // Select the unique set to create the final list 
                String[] oldWhiteList = GetMailboxActiveSyncDeviceWhiteList(
                                       permissions.MailboxInfo);

                List<string> mergedWhiteList = permissions.AllowedDeviceIDs.ToList();
                foreach (var oldEntry in oldWhiteList)
                {
                    if (mergedWhiteList.Contains(oldEntry) == false)

                    {
                        mergedWhiteList.Add(oldEntry);
                    }
                }

                permissions.AllowedDeviceIDs = mergedWhiteList.ToArray();
        
            }
            #endregion

            #region Specific Handling
            // Looks up the mailbox's AD identity, then its exception entry, and records the
            // resulting permissions in the mailbox rule list.
            IDeviceIdentityConnectionRuleDb instance = DeviceIdentityConnectionRuleDb.GetInstance();
            IADEntryDb xEntryDb = new ADEntryDb();
            IADEntryExceptionsDb adExceptions = ADEntryExceptionsDb.GetInstance();
            MailboxRuleListDb mailboxExceptions = new MailboxRuleListDb();

            int mailboxExceptionID = xEntryDb.GetIdentity(permissions.MailboxInfo.SMTPAddress);
            // Keeps -1 unless FindException assigns the found exception ID through the ref
            // parameter. Whatever value remains is passed to UpdateMailboxRuleList.
            int exceptionIDMailbox = -1;
            adExceptions.FindException(mailboxExceptionID, ref exceptionIDMailbox);
            mailboxExceptions.UpdateMailboxRuleList(exceptionIDMailbox, permissions);
            #endregion
        }

        /// <summary>
        /// Writes both device lists in one set-casmailbox call, replacing whatever the mailbox had.
        /// Both arrays must be non-null because the ArrayList constructor rejects null. Callers
        /// that change only one list have to read the other first.
        /// </summary>
        void IExchange2010Handler.SetMailboxActiveSyncDevicePermission(ActiveSyncDevicePermissionData permissions)
        {
            ArrayList allowedDeviceIDsArray = new ArrayList(permissions.AllowedDeviceIDs);
            ArrayList deniedDeviceIDsArray = new ArrayList(permissions.DeniedDeviceIDs);

            Command cmd = new Command("set-casmailbox");
            cmd.Parameters.Add(new CommandParameter("Identity", permissions.MailboxInfo.SMTPAddress));
            cmd.Parameters.Add(new CommandParameter("ActiveSyncAllowedDeviceIDs", allowedDeviceIDsArray));
            cmd.Parameters.Add(new CommandParameter("ActiveSyncBlockedDeviceIDs", deniedDeviceIDsArray));

            InvokeCommand(permissions.MailboxInfo.Creds.ServerName, permissions.MailboxInfo.Creds.CombinedUserName, permissions.MailboxInfo.Creds.SecurePassword, cmd, false);
        }

        /// <summary>
        /// Reads the single organization settings object and copies the default access level, admin
        /// recipients and mail inserts into data. Passing true with the count check makes an empty
        /// result fail.
        /// </summary>
        void IExchange2010Handler.GetActiveSyncOrganizationSettings(ActiveSyncOrganizationSettingsData data)
        {
            Command cmd = new Command("Get-ActiveSyncOrganizationSettings");
            ICollection<PSObject> results = InvokeCommand(data.Creds.ServerName, data.Creds.CombinedUserName, data.Creds.SecurePassword, cmd, true);
            if (results.Count() != 1)
            {
                throw new Exception("ActiveSync organization settings not found");
            }
            PSObject setting = results.First();

            String defaultAccessLevel = (String)setting.Properties["DefaultAccessLevel"].Value;
            // Only these three exact, case-sensitive strings are mapped. For any other value,
            // Access keeps whatever it held when the method was entered.
            switch (defaultAccessLevel)
            {
                case "Allow":
                    data.Access = ActiveSyncOrganizationSettingsData.AccessLevel.Allow;
                    break;
                case "Block":
                    data.Access = ActiveSyncOrganizationSettingsData.AccessLevel.Block;
                    break;
                case "Quarantine":
                    data.Access = ActiveSyncOrganizationSettingsData.AccessLevel.Quarantine_New_Devices;
                    break;
                default:
                    // Do nothing, data.Access will be None
                    break;
            }

            PSPropertyInfo emailRecipientsProp = setting.Properties["AdminMailRecipients"];
            if (emailRecipientsProp.Value != null)
            {
                PSObject ret = (PSObject)emailRecipientsProp.Value;
                ICollection collection = (System.Collections.ICollection)ret.BaseObject;
                List<String>  stringList = new List<String>();
                foreach (String Entry in collection)
                {
                    stringList.Add(Entry);
                }
                data.MailRecipients = stringList.ToArray();
            }

            // This guards against the property being absent from the returned object.
            // UserMailInsert below is read without that guard.
            if (setting.Properties["OtaNotificationMailInsert"] != null)
            {
                data.OtaNotificationMailInsert = (String)setting.Properties["OtaNotificationMailInsert"].Value;
            }

            data.UserMailInsert = (String)setting.Properties["UserMailInsert"].Value;
        }

        /// <summary>
        /// Writes the organization settings, then rebuilds device access rules and any whitelists
        /// the chosen level needs. Three different levels all send "Quarantine" to the server. What
        /// sets them apart is the work done after the cmdlet runs.
        /// </summary>
        void IExchange2010Handler.SetActiveSyncOrganizationSettings(ActiveSyncOrganizationSettingsData data)
        {
            Command cmd = new Command("Set-ActiveSyncOrganizationSettings");

            switch (data.Access)
            {
                case ActiveSyncOrganizationSettingsData.AccessLevel.Allow:
                    cmd.Parameters.Add(new CommandParameter("DefaultAccessLevel", "Allow"));
                    break;
                case ActiveSyncOrganizationSettingsData.AccessLevel.Block:
                    cmd.Parameters.Add(new CommandParameter("DefaultAccessLevel", "Block"));
                    break;
                case ActiveSyncOrganizationSettingsData.AccessLevel.Quarantine_New_Devices:
                    cmd.Parameters.Add(new CommandParameter("DefaultAccessLevel", "Quarantine"));
                    break;
                case ActiveSyncOrganizationSettingsData.AccessLevel.Quarantine_All_Devices:
                    cmd.Parameters.Add(new CommandParameter("DefaultAccessLevel", "Quarantine"));
                    break;
                case ActiveSyncOrganizationSettingsData.AccessLevel.Allow_Managed_Devices_New:
                    cmd.Parameters.Add(new CommandParameter("DefaultAccessLevel", "Quarantine"));
                    break;
                default:
                    // Do nothing, command will return error
                    break;
            }

            // MailRecipients must be non-null. Recipients are sent only when the first entry is
            // not blank, so [" ", "a@b"] sends no recipients at all.
            ArrayList emailRecipient = new ArrayList(data.MailRecipients);
            if (emailRecipient.Count > 0 && emailRecipient[0].ToString().Trim().Length > 0)
            {
                cmd.Parameters.Add(new CommandParameter("AdminMailRecipients", emailRecipient));
            }

            if (data.OtaNotificationMailInsert != null && data.OtaNotificationMailInsert.Length > 0)
            {
                cmd.Parameters.Add(new CommandParameter("OtaNotificationMailInsert", data.OtaNotificationMailInsert));
            }

            IConnectionRuleDb database = ConnectionRuleDb.GetInstance();
            // An empty or null user mail insert is replaced by the MDM server value stored in the
            // database, so the parameter is always sent.
            if (data.UserMailInsert != null && data.UserMailInsert.Length > 0)
            {
                cmd.Parameters.Add(new CommandParameter("UserMailInsert", data.UserMailInsert));
            }
            else
            {
                cmd.Parameters.Add(new CommandParameter("UserMailInsert", database.GetMDMServer()));
            }

            InvokeCommand(data.Creds.ServerName, data.Creds.CombinedUserName, data.Creds.SecurePassword, cmd, false);

            ActiveSyncDeviceAccessRuleData rules = new ActiveSyncDeviceAccessRuleData();
            rules.Creds = data.Creds;

            // Removes every device access rule on the server, of any characteristic, before the
            // level-specific rules are added back.
            ClearActiveSyncDeviceAccessRules(rules);

            if (data.Access == ActiveSyncOrganizationSettingsData.AccessLevel.Quarantine_All_Devices)
            {
                // The window starts 12 months before now. The span is the difference from a second
                // UtcNow call, roughly 365 or 366 days plus the few milliseconds between the two
                // calls.
                DateTime startTime = DateTime.UtcNow;
                startTime = startTime.AddMonths(-12);
                TimeSpan diffTime = DateTime.UtcNow - startTime;

                // EnableAllManagedDevices uses only the credentials from this data. It whitelists
                // every managed device in the local database regardless of the time window.
                EnableAllManagedDevices(new AddToWhiteListData(startTime, diffTime, data.Creds));
            }
            else if (data.Access == ActiveSyncOrganizationSettingsData.AccessLevel.Allow_Managed_Devices_New)
            {
                // rules carries only the credentials set above, so the device types to allow come
                // from whatever AllowedDeviceTypes holds on that new object.
                NewActiveSyncDeviceAccessRules(rules);
            }

            // Grandfathering runs once. After a completed pass the flag becomes "Done" and this
            // test fails on later calls. If the pass throws, the flag stays "True" and the pass
            // runs again next time.
            if (database.GetGrandfathering().Equals("True"))
            {
                DateTime startTime = DateTime.UtcNow.AddMonths(-12);
                TimeSpan diffTime = DateTime.UtcNow - startTime;

                AddActiveSyncDevicesToWhiteList(new AddToWhiteListData(startTime, diffTime, data.Creds));
                database.SetGrandfathering("Done");
            }

 
        }

        /// <summary>
        /// Collects the query strings of DeviceType rules. Any access level other than "Allow" goes
        /// into the denied list. Only the allowed list is copied back onto data. Rules with other
        /// characteristics are ignored.
        /// </summary>
        void IExchange2010Handler.GetActiveSyncDeviceAccessRules(ActiveSyncDeviceAccessRuleData data)
        {
            Command cmd = new Command("Get-ActiveSyncDeviceAccessRule");
            ICollection<PSObject> results = InvokeCommand(data.Creds.ServerName, data.Creds.CombinedUserName, data.Creds.SecurePassword, cmd, true);

            List<String> deviceTypeAllowedList = new List<string>();
            List<String> deviceTypeDeniedList = new List<string>();

            foreach (PSObject result in results)
            {
                string Characteristic = (string)result.Properties["Characteristic"].Value;
                string accessLevel = (string)result.Properties["AccessLevel"].Value;
                string queryString = (string)result.Properties["QueryString"].Value;

                if (Characteristic == "DeviceType")
                {
                    if (accessLevel == "Allow")
                    {
                        deviceTypeAllowedList.Add(queryString);
                    }
                    else
                    {
                        deviceTypeDeniedList.Add(queryString);
                    }
                   
                }
            }

            data.AllowedDeviceTypes = deviceTypeAllowedList.ToArray();
        }

        /// <summary>
        /// Creates allow rules without checking for existing ones, so adding a type that is already
        /// allowed sends a second New-ActiveSyncDeviceAccessRule.
        /// </summary>
        void IExchange2010Handler.AddActiveSyncDeviceAccessRules(ActiveSyncDeviceAccessRuleData data)
        {
            NewActiveSyncDeviceAccessRules(data);
        }

        /// <summary>
        /// Clears every access rule of any kind, then recreates one DeviceType allow rule for each
        /// entry in data.AllowedDeviceTypes.
        /// </summary>
        void IExchange2010Handler.UpdateActiveSyncDeviceAccessRules(ActiveSyncDeviceAccessRuleData data)
        {
            ClearActiveSyncDeviceAccessRules(data);
            NewActiveSyncDeviceAccessRules(data);
        }

        /// <summary>
        /// Each device type gets its own invocation, and the string-credential overload opens and
        /// disposes a new runspace every time. Ten types mean ten remote sessions. Non-terminating
        /// errors are only logged, so one bad type doesn't stop the others.
        /// </summary>
        internal static void NewActiveSyncDeviceAccessRules(ActiveSyncDeviceAccessRuleData data)
        {
            foreach (string allowedDeviceType in data.AllowedDeviceTypes)
            {
                PSCommand newRuleCmds = new PSCommand();
                Command newRule = new Command("New-ActiveSyncDeviceAccessRule");
                newRule.Parameters.Add(new CommandParameter("AccessLevel", "Allow"));
                newRule.Parameters.Add(new CommandParameter("Characteristic", "DeviceType"));
                newRule.Parameters.Add(new CommandParameter("QueryString", allowedDeviceType));
                newRuleCmds.AddCommand(newRule);
                InvokeCommands(data.Creds.ServerName, data.Creds.CombinedUserName, data.Creds.SecurePassword, newRuleCmds, false);
            }
        }

        /// <summary>
        /// Lists all access rules, then removes each by Identity on the same runspace. Confirm
        /// false stops the cmdlet from waiting for a confirmation prompt that a remote session
        /// can't answer.
        /// </summary>
        internal static void ClearActiveSyncDeviceAccessRules(ActiveSyncDeviceAccessRuleData data)
        {
            Command cmd = new Command("Get-ActiveSyncDeviceAccessRule");
            Runspace runspace = GetRunspace(data.Creds.ServerName, data.Creds.CombinedUserName, data.Creds.SecurePassword);
            try
            {
                ICollection<PSObject> retObjects = InvokeCommand(runspace, cmd, false);
                foreach (PSObject ret in retObjects)
                {
                    PSCommand newRemoveRuleCmds = new PSCommand();
                    cmd = new Command("Remove-ActiveSyncDeviceAccessRule");
                    string identity = (string)ret.Properties["Identity"].Value;
                    cmd.Parameters.Add(new CommandParameter("Identity", identity));
                    cmd.Parameters.Add(new CommandParameter("Confirm", false));
                    newRemoveRuleCmds.AddCommand(cmd);

                    InvokeCommands(runspace, newRemoveRuleCmds, false);
                }
            }
            finally { runspace.Dispose(); }
        }

        /// <summary>
        /// Removes only DeviceType rules with access level Allow whose query string equals one of
        /// data.AllowedDeviceTypes. The remove command is built for every rule but run only on a
        /// match, and the break ensures each rule is removed at most once.
        /// </summary>
        void IExchange2010Handler.RemoveActiveSyncDeviceAccessRules(ActiveSyncDeviceAccessRuleData data)
        {
            Command cmd = new Command("Get-ActiveSyncDeviceAccessRule");
            Runspace runspace = GetRunspace(data.Creds.ServerName, data.Creds.CombinedUserName, data.Creds.SecurePassword);
            try
            {
                ICollection<PSObject> retObjects = InvokeCommand(runspace, cmd, false);
                foreach (PSObject ret in retObjects)
                {
                    PSCommand newRemoveRuleCmds = new PSCommand();
                    cmd = new Command("Remove-ActiveSyncDeviceAccessRule");
                    string identity = (string)ret.Properties["Identity"].Value;
                    cmd.Parameters.Add(new CommandParameter("Identity", identity));
                    cmd.Parameters.Add(new CommandParameter("Confirm", false));

                    string Characteristic = (string)ret.Properties["Characteristic"].Value;
                    string accessLevel = (string)ret.Properties["AccessLevel"].Value;
                    string queryString = (string)ret.Properties["QueryString"].Value;

                    if ((Characteristic == "DeviceType") && (accessLevel == "Allow"))
                    {
                        foreach (string allowedDeviceType in data.AllowedDeviceTypes)
                        {
                            if (allowedDeviceType == queryString)
                            {
                                newRemoveRuleCmds.AddCommand(cmd);
                                InvokeCommands(runspace, newRemoveRuleCmds, false);
                                break;
                            }
                        }
                    }
                }
            }
            finally { runspace.Dispose(); }
        }
        #endregion


        /// <summary>
        /// Opens a remote PowerShell session to the server's /powershell endpoint. A host name uses
        /// http with Kerberos or Negotiate. An IPv4 or IPv6 literal switches to https with
        /// Negotiate only. The caller owns the open runspace and must dispose it.
        /// </summary>
        internal static Runspace GetRunspace(string serverName, string userName, SecureString password)
        {
            string uriString = String.Format("http://{0}/powershell?serializationLevel=Full", serverName);
            Uri uri = new Uri(uriString);
            bool isIP = uri.HostNameType == UriHostNameType.IPv4 || uri.HostNameType == UriHostNameType.IPv6;
            if (isIP)
            {
                uriString = String.Format("https://{0}/powershell?serializationLevel=Full", serverName);
                uri = new Uri(uriString);
            }
            PSCredential psCreds = new PSCredential(userName, password);
            // This shell URI selects the Exchange management session configuration on the server,
            // which is where the Exchange cmdlets used here come from.
            WSManConnectionInfo connectionInfo = new WSManConnectionInfo(uri, "http://schemas.microsoft.com/powershell/Microsoft.Exchange", psCreds);
            // These three settings turn off CA, revocation and host-name validation of the server
            // certificate. That matters on the https path taken for IP hosts.
            connectionInfo.SkipCACheck = true;
            connectionInfo.SkipRevocationCheck = true;
            connectionInfo.SkipCNCheck = true;
            connectionInfo.AuthenticationMechanism = AuthenticationMechanism.Kerberos | AuthenticationMechanism.Negotiate;
            // Overrides the combined mechanism for IP hosts. Negotiate alone is used there.
            if (isIP)
            {
                connectionInfo.AuthenticationMechanism = AuthenticationMechanism.Negotiate;
            }
            try
            {
                Runspace runspace = RunspaceFactory.CreateRunspace(connectionInfo);
                runspace.Open();
                return runspace;
            }
            catch (Exception e2)
            {
                // For IP hosts, open failures are wrapped in a FaultInfoException built from a
                // resource string naming the server. Host-name failures are rethrown unchanged.
                if (isIP)
                {
                    ResourceStringData str = new ResourceStringData("Exchange2010Handler_ErrorGettingRunspace", new string[] { serverName });
                    string internalReason = e2.ToString();
                    FaultInfo faultInfo = new FaultInfo(str, internalReason, "");
                    throw new FaultInfoException(faultInfo, e2);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Opens a runspace, runs the commands as one pipeline, and disposes the runspace even when
        /// the run throws. Every call pays the cost of a new connection.
        /// </summary>
        internal static ICollection<PSObject> InvokeCommands(string serverName, string userName, SecureString password, IEnumerable<Command> commands, bool failIfEmptyResults)
        {
            Runspace runspace = GetRunspace(serverName, userName, password);
            try
            {
                return InvokeCommands(runspace, commands, failIfEmptyResults);
            }
            finally { runspace.Dispose(); }
        }

        /// <summary>
        /// Same as the overload above, but takes a prepared PSCommand.
        /// </summary>
        internal static ICollection<PSObject> InvokeCommands(string serverName, string userName, SecureString password, PSCommand psCommands, bool failIfEmptyResults)
        {
            Runspace runspace = GetRunspace(serverName, userName, password);
            try
            {
                return InvokeCommands(runspace, psCommands, failIfEmptyResults);
            }
            finally { runspace.Dispose(); }
        }

        /// <summary>
        /// AddCommand appends to one pipeline, so several commands passed here run chained, each
        /// taking the previous one's output. Every caller in this class passes a single command.
        /// </summary>
        internal static ICollection<PSObject> InvokeCommands(Runspace runspace, IEnumerable<Command> commands, bool failIfEmptyResults)
        {
            PSCommand psCommand = new PSCommand();
            foreach (Command cmd in commands)
            {
                psCommand.AddCommand(cmd);
            }

            return InvokeCommands(runspace, psCommand, failIfEmptyResults);
        }

        /// <summary>
        /// Runs the pipeline on the given runspace and logs warnings and non-terminating errors
        /// along with the commands' text. A terminating error propagates from Invoke. It throws
        /// FaultException&lt;FaultInfo&gt; only when failIfEmptyResults is true, errors were
        /// reported and no results came back. Empty output without errors returns an empty
        /// collection.
        /// </summary>
        internal static ICollection<PSObject> InvokeCommands(Runspace runspace, PSCommand psCommand, bool failIfEmptyResults)
        {
            ILog log = LogForNet.GetLogger(ServerTypes.Exchange2010.ToString());

            PowerShell shell = PowerShell.Create();
            ICollection<PSObject> results = null;
            try
            {
                shell.Commands = psCommand;
                shell.Runspace = runspace;

                results = shell.Invoke();
                if (shell.Streams.Warning.Count > 0)
                {
                    foreach (WarningRecord warning in shell.Streams.Warning)
                    {
                        log.InfoFormat("Warning processing commands: {0}", warning);
                    }
                    log.Info("Commands invoked:");
                    foreach (Command cmd in psCommand.Commands)
                    {
                        log.InfoFormat(cmd.ToString());
                    }
                }
                if (shell.Streams.Error.Count > 0)
                {
                    foreach (ErrorRecord errorRecord in shell.Streams.Error)
                    {
                        log.InfoFormat("Non-terminating failure processing commands listed below. Error: {0}", errorRecord);
                    }
                    log.Info("Commands invoked:");
                    foreach (Command cmd in psCommand.Commands)
                    {
                        log.InfoFormat(cmd.ToString());
                    }

                    // The fault message uses only the first error record. The others are only in
                    // the log.
                    if (failIfEmptyResults && results.Count == 0)
                    {
                        ResourceStringData str = new ResourceStringData("ExchangeHandler_ErrorInvokingCommands", new string[] { shell.Streams.Error[0].ToString() });
                        string internalReason = String.Format("Failure processing commands. {0}.", shell.Streams.Error[0]);
                        FaultInfo faultInfo = new FaultInfo(str, internalReason, "");
                        throw new FaultException<FaultInfo>(faultInfo);
                    }
                }
            }
            finally
            {
                // Only the PowerShell instance is disposed here. The runspace belongs to the
                // caller.
                shell.Dispose();
                shell = null;
            }
            return results;
        }

        /// <summary>
        /// Wraps a single command for the runspace overload.
        /// </summary>
        internal static ICollection<PSObject> InvokeCommand(Runspace runspace, Command command, bool failIfEmptyResults)
        {
            return InvokeCommands(runspace, new Command[] { command }, failIfEmptyResults);
        }

        /// <summary>
        /// Wraps a single command for the overload that opens its own runspace.
        /// </summary>
        internal static ICollection<PSObject> InvokeCommand(string serverName, string userName, SecureString password, Command command, bool failIfEmptyResults)
        {
            return InvokeCommands(serverName, userName, password, new Command[] { command }, failIfEmptyResults);
        }

        /// <summary>
        /// The two true arguments make the text run as a script in local scope, not as a bare
        /// cmdlet name.
        /// </summary>
        private static ICollection<PSObject> InvokeCommandLine(string serverName, string userName, SecureString password, string commandText, bool failIfEmptyResultsWithWarnings)
        {
            Command command = new Command(commandText, true, true);
            return InvokeCommand(serverName, userName, password, command, failIfEmptyResultsWithWarnings);
        }

        /// <summary>
        /// Returns first only when it has a value and is strictly later than second, or when second
        /// is null. Ties and a null first return second. For example, (10:00, 09:00) gives 10:00,
        /// and (null, 09:00) gives 09:00.
        /// </summary>
        private static DateTime? MoreRecent(DateTime? first, DateTime? second)
        {
            if (first.HasValue && (!second.HasValue || first.Value > second.Value))
            {
                return first;
            }
            return second;
        }

        /// <summary>
        /// Compares each device's latest of last and first sync. On a tie, result is the same value
        /// as firstSyncTime, so first is returned. When neither device has any time, both sides are
        /// null and first is returned too.
        /// </summary>
        private static Device MoreRecent(Device first, Device second)
        {
            DateTime? firstSyncTime = MoreRecent(first.LastSyncTime, first.FirstSyncTime);
            DateTime? secondSyncTime = MoreRecent(second.LastSyncTime, second.FirstSyncTime);
            DateTime? result = MoreRecent(firstSyncTime, secondSyncTime);
            if (result == firstSyncTime)
            {
                return first;
            }
            return second;
        }

        /// <summary>
        /// Keeps one Device per DeviceID, choosing the one synced most recently. DeviceID must be
        /// non-null because Dictionary rejects null keys. Since the device just reached is passed
        /// as first, a tie keeps the later one in the list.
        /// </summary>
        private static List<Device> FilterDuplicateDevices(List<Device> devices, ILog log)
        {
            Dictionary<string, Device> uniqueDevices = new Dictionary<string, Device>();
            foreach (Device device in devices)
            {
                if (uniqueDevices.ContainsKey(device.DeviceID))
                {
                    log.InfoFormat("Device {0} has multiple owners. Filtering out all but most recent owner.", device.DeviceID);
                    Device otherDevice = uniqueDevices[device.DeviceID];
                    uniqueDevices[device.DeviceID] = MoreRecent(device, otherDevice);
                }
                else
                {
                    uniqueDevices.Add(device.DeviceID, device);
                }
            }
            return uniqueDevices.Values.ToList();
        }

        /// <summary>
        /// A device ID of "validate" is always treated as a phantom. Otherwise a device counts as a
        /// phantom when it never synced successfully and never acknowledged a wipe, yet has a first
        /// sync time, and another device of the same owner has real first and last syncs with a
        /// first sync close to its own. For example, with a 60-second tolerance, 10:00:00 against
        /// 10:00:45 is 45 seconds, so it matches.
        /// </summary>
        private static bool IsPhantomDevice(TimeSpan firstSyncTimeCloseEnough, Device device, Dictionary<string, List<Device>> devicesByOwner)
        {
            if (device.DeviceID == "validate")
            {
                return true;
            }

            if (device.LastSyncTime == _defaultTime && device.WipeAckTime == _defaultTime && device.FirstSyncTime != _defaultTime)
            {
                // The owner map is built from the same list, so this lookup always finds an entry.
                // The device itself is never its own candidate, because its LastSyncTime equals
                // _defaultTime.
                List<Device> deviceList = devicesByOwner[device.SMTPAddress];
                foreach (Device candidateDevice in deviceList)
                {
                    if (candidateDevice.FirstSyncTime != _defaultTime && candidateDevice.LastSyncTime != _defaultTime)
                    {
                        // The .Value reads rely on FirstSyncTime never being null, which
                        // FieldsToDevice ensures. Duration makes the gap positive whichever device
                        // synced first.
                        TimeSpan span = (candidateDevice.FirstSyncTime.Value - device.FirstSyncTime.Value).Duration();
                        if (span <= firstSyncTimeCloseEnough)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Groups devices by owner, sorts each one as phantom or kept, and only then issues
        /// Remove-ActiveSyncDevice for the phantoms on the shared runspace. Phantoms are left out
        /// of the result whether or not their removal succeeds.
        /// </summary>
        private static List<Device> RemovePhantomDevices(Runspace runspace, List<Device> devices, ILog log)
        {
            Dictionary<string, List<Device>> devicesByOwner = new Dictionary<string, List<Device>>();
            foreach (Device device in devices)
            {
                List<Device> deviceList = null;
                if (devicesByOwner.TryGetValue(device.SMTPAddress, out deviceList))
                {
                    deviceList.Add(device);
                }
                else
                {
                    deviceList = new List<Device>();
                    deviceList.Add(device);
                    devicesByOwner.Add(device.SMTPAddress, deviceList);
                }
            }
            List<Device> filteredDevices = new List<Device>();
            // The tolerance is read in whole seconds from settings.
            TimeSpan firstSyncTimeCloseEnough = new TimeSpan(0, 0, Settings.Get().FirstSyncTimeSameSeconds);
            List<Command> removePartnershipCmds = new List<Command>();
            foreach (Device device in devices)
            {
                if (Exchange2010Handler.IsPhantomDevice(firstSyncTimeCloseEnough, device, devicesByOwner))
                {
                    log.InfoFormat("Removing phantom device  {0}", device.Identity);
                    Command cmd = new Command("Remove-ActiveSyncDevice");
                    cmd.Parameters.Add(new CommandParameter("Identity", device.Identity));
                    cmd.Parameters.Add(new CommandParameter("Confirm", false));
                    removePartnershipCmds.Add(cmd);
                }
                else
                {
                    filteredDevices.Add(device);
                }
            }
            // One try surrounds the whole loop, so the first failed removal skips the remaining
            // ones. That failure is logged as a warning, not thrown.
            try
            {
                foreach (Command removePartnershipCmd in removePartnershipCmds)
                {
                    InvokeCommand(runspace, removePartnershipCmd, false);
                }
            }
            catch (Exception e)
            {
                log.WarnFormat("Failed to remove partnerships of one or more phantom devices. {0}", e);
            }
            return filteredDevices;
        }

        /// <summary>
        /// Quotes every value and doubles embedded quotes. For example, [a, say "hi"] becomes
        /// "a","say ""hi""". Values must be non-null, which is why the callers substitute "" for
        /// null.
        /// </summary>
        private static string CSVLineFromValues(IEnumerable<string> values)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string val in values)
            {
                sb.AppendFormat("\"{0}\",", val.Replace("\"", "\"\""));
            }
            if (sb.Length > 0)
            {
                // Remove that pesky comma
                sb.Remove(sb.Length - 1, 1);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes one CSV line per row into the configured log folder, overwriting any earlier file
        /// of the same name.
        /// </summary>
        private static void SerializeEntries(List<List<string>> rows, string fileName)
        {
            string filePath = Path.Combine(Configuration.LogFolder, fileName);
            TextWriter writer = new StreamWriter(filePath, false);
            foreach (List<string> row in rows)
            {
                writer.WriteLine(CSVLineFromValues(row));
            }
            writer.Close();
        }

        /// <summary>
        /// Dumps devices as CSV using reflection. The first device's property names become the
        /// header row, and each device's property values, in the same GetProperties order, become a
        /// row. An empty input writes an empty file.
        /// </summary>
        private static void SerializeDevices(IEnumerable<Device> devices)
        {
            List<List<string>> deviceTable = new List<List<string>>();
            foreach (Device device in devices)
            {
                Type t = device.GetType();
                PropertyInfo[] deviceProperties = t.GetProperties();
                if (deviceTable.Count == 0)
                {
                    List<string> columns = new List<string>();
                    foreach (PropertyInfo deviceProperty in deviceProperties)
                    {
                        columns.Add(deviceProperty.Name);
                    }
                    deviceTable.Add(columns);
                }
                List<string> values = new List<string>();
                foreach (PropertyInfo deviceProperty in deviceProperties)
                {
                    object val = deviceProperty.GetValue(device, null);
                    if (val == null)
                    {
                        values.Add("");
                    }
                    else
                    {
                        values.Add(val.ToString());
                    }
                }
                deviceTable.Add(values);
            }
            SerializeEntries(deviceTable, "ExchangeDeviceDump.csv");
        }

        /// <summary>
        /// Adds a header row on the first call, then one data row. Both start with the SMTP address
        /// and skip unnamed properties in the same way, so the columns line up when every device
        /// reports the same property set.
        /// </summary>
        private static void AppendActiveSyncData(string smtpAddress, PSMemberInfoCollection<PSPropertyInfo> properties, List<List<string>> rows)
        {
            if (rows.Count == 0)
            {
                List<string> headerRow = new List<string>();
                headerRow.Add("PrimarySMTPAddress");
                foreach (PSPropertyInfo prop in properties)
                {
                    if (prop.Name != null)
                    {
                        headerRow.Add(prop.Name);
                    }
                }
                rows.Add(headerRow);
            }
            {
                List<string> dataRow = new List<string>();
                dataRow.Add(smtpAddress);
                foreach (PSPropertyInfo prop in properties)
                {
                    if (prop.Name != null)
                    {
                        if (prop.Value == null)
                        {
                            dataRow.Add("");
                        }
                        else
                        {
                            dataRow.Add(prop.Value.ToString());
                        }
                    }
                }
                rows.Add(dataRow);
            }
        }

        /// <summary>
        /// Passing a null mailbox searches every mailbox with a partnership, and the CSV dumps are
        /// optional. Passing a mailbox queries just that identity. One runspace carries the mailbox
        /// query, the per-mailbox statistics and the phantom removals.
        /// </summary>
        public static void QueryForDevices(string serverName, string userName, SecureString password, string mailbox, out IEnumerable<Device> presentDevices)
        {
            ILog log = LogForNet.GetLogger(ServerTypes.Exchange2010.ToString());
            Command cmd = new Command("get-casmailbox");
            bool dumpActiveSyncData = false;
            List<List<string>> deviceStatistics = null;

            if (mailbox == null)
            {
                dumpActiveSyncData = Settings.Get().DumpActiveSyncDiscoveryData;
                cmd.Parameters.Add(new CommandParameter("ResultSize", "unlimited"));
                // Limits full discovery to mailboxes that have a partnership and leaves out
                // display names starting with "CAS_{". ResultSize unlimited lifts the cmdlet's
                // default cap.
                cmd.Parameters.Add(new CommandParameter("Filter", "HasActiveSyncDevicePartnership -eq $true -and -not DisplayName -like \"CAS_{*\""));
                if (dumpActiveSyncData)
                {
                    deviceStatistics = new List<List<string>>();
                }
            }
            else
            {
                cmd.Parameters.Add(new CommandParameter("Identity", mailbox));
            }

            Runspace runspace = GetRunspace(serverName, userName, password);
            try
            {
                // Passing true makes an unknown mailbox identity, which reports an error and
                // returns nothing, throw a fault instead of returning an empty device list.
                ICollection<PSObject> results = InvokeCommand(runspace, cmd, true);
                List<Device> devices = new List<Device>();
                DeviceInfoScraper scraper = GetDeviceInfoScraper();
                
                Exception watchedException = null;
                foreach (PSObject casMailbox in results)
                {
                    Command getActiveSyncDevicesCmd = new Command("Get-ActiveSyncDeviceStatistics");
                    getActiveSyncDevicesCmd.Parameters.Add(new CommandParameter("Mailbox", casMailbox.Members["Identity"].Value.ToString()));
                    try
                    {
                        ICollection<PSObject> deviceResults = InvokeCommand(runspace, getActiveSyncDevicesCmd, false);
                        foreach (PSObject device in deviceResults)
                        {
                            if (device.Properties != null)
                            {
                                Device scrapedDevice = FieldsToDevice(device.Properties, scraper);
                                scrapedDevice.SMTPAddress = casMailbox.Members["PrimarySMTPAddress"].Value.ToString();
                                if (scrapedDevice.SMTPAddress != null && scrapedDevice.SMTPAddress.Length > 0)
                                {
                                    // A device is marked as used for email whenever its mailbox
                                    // has a primary SMTP address. Otherwise it is marked
                                    // available.
                                    scrapedDevice.Ownership = DeviceOwnership.UsedForEmail;
                                }
                                else
                                {
                                    scrapedDevice.Ownership = DeviceOwnership.Available;
                                }
                                if (dumpActiveSyncData)
                                {
                                    try
                                    {
                                        AppendActiveSyncData(scrapedDevice.SMTPAddress, device.Properties, deviceStatistics);
                                    }
                                    catch (Exception e)
                                    {
                                        log.WarnFormat("Failed to append active sync data. Aborting dumping info to file. {0}", e);
                                        // After the first append failure, dumping stops. The flag
                                        // also stops the final serialization, so no partial
                                        // statistics file is written.
                                        dumpActiveSyncData = false;
                                    }
                                }

                                devices.Add(scrapedDevice);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        log.InfoFormat("Failed to get ActiveSync device statistics for mailbox {0}. Error: {1}", casMailbox.Members["Identity"].Value.ToString(), e);
                        // Only the first per-mailbox failure is kept. It is rethrown below only
                        // when no device was collected at all. Partial success returns the devices
                        // found and leaves the failures in the log.
                        if (watchedException == null)
                        {
                            watchedException = e;
                        }
                    }
                }

                if ((devices.Count == 0) && (watchedException != null))
                {
                    throw watchedException;
                }

                // Phantom removal has to run before de-duplication. It compares each device with
                // all of its owner's other partnerships, including ones that share a DeviceID and
                // would be collapsed.
                devices = RemovePhantomDevices(runspace, devices, log);
                devices = FilterDuplicateDevices(devices, log);
                presentDevices = devices;
                if (dumpActiveSyncData)
                {
                    try
                    {
                        SerializeDevices(presentDevices);
                        SerializeEntries(deviceStatistics, "ExchangeActiveSyncDeviceDump.csv");
                    }
                    catch (Exception e)
                    {
                        log.WarnFormat("Failed to dump Exchange discovery data. {0}", e);
                    }
                }
                if (mailbox == null)
                {
                    log.InfoFormat("QueryForDevices got {0} devices", devices.Count);
                }
            }
            finally { runspace.Dispose(); }
        }

        /// <summary>
        /// Runs discovery for one mailbox and returns the device whose Identity equals identity
        /// with case-sensitive ordinal string equality. If there is no match, it throws a
        /// FaultException with the not-found resource string.
        /// </summary>
        public static Device GetDevice(string serverName, string userName, SecureString password, string mailbox, string identity)
        {
            IEnumerable<Device> devices;
            QueryForDevices(serverName, userName, password, mailbox, out devices);
            foreach (Device device in devices)
            {
                if (device.Identity == identity)
                {
                    return device;
                }
            }
            ResourceStringData str = new ResourceStringData("ExchangeHandler_DeviceNotFound", new string[] { identity });
            string localReason = String.Format("Device {0} not found", identity);
            FaultInfo info = new FaultInfo(str, localReason, "");
            throw new FaultException<FaultInfo>(info);
        }

        /// <summary>
        /// Converts one device statistics object into a Device. Missing dates become _defaultTime,
        /// and missing strings become null. The Identity field must be present, because its value
        /// is turned into a string.
        /// </summary>
        private static Device FieldsToDevice(PSMemberInfoCollection<PSPropertyInfo> fields, DeviceInfoScraper scraper)
        {
            Device device = new Device((Exchange2010Handler.GetFieldValue<Object>("Identity", fields)).ToString());
            device.FirstSyncTime = new DateTime?(GetDateTimeFieldValue("FirstSyncTime", fields));
            device.FriendlyName = GetFieldValue<string>("DeviceFriendlyName", fields);
            device.DeviceID = GetFieldValue<string>("DeviceID", fields);
            device.IMEI = GetFieldValue<string>("DeviceImei", fields);
            // GetFieldValue unboxes directly, so LastPingHeartbeat must arrive boxed as uint. Any
            // other numeric type throws InvalidCastException.
            device.LastPingHeartbeat = GetFieldValue<uint>("LastPingHeartbeat", fields);
            device.LastSyncAttemptTime = new DateTime?(GetDateTimeFieldValue("LastSyncAttemptTime", fields));
            device.LastSyncTime = new DateTime?(GetDateTimeFieldValue("LastSuccessSync", fields));
            device.OperatingSystemLanguage = GetFieldValue<string>("DeviceOSLanguage", fields);
            device.PhoneNumber = GetFieldValue<string>("DevicePhoneNumber", fields);
            device.WipeAckTime = new DateTime?(GetDateTimeFieldValue("DeviceWipeAckTime", fields));
            device.WipeRequestTime = new DateTime?(GetDateTimeFieldValue("DeviceWipeRequestTime", fields));
            device.WipeSentTime = new DateTime?(GetDateTimeFieldValue("DeviceWipeSentTime", fields));
            device.RawModel = GetFieldValue<string>("DeviceModel", fields);
            device.RawType = GetFieldValue<string>("DeviceType", fields);
            device.RawOS = GetFieldValue<string>("DeviceOS", fields);
            // The scraper uses the definitions file to turn the raw OS, type, ID, model, user
            // agent and friendly name into the normalized type, OS and model.
            DeviceDefinition def = scraper.IdentifyDevice(device.RawOS, device.RawType, device.DeviceID, device.RawModel, GetFieldValue<string>("DeviceUserAgent", fields), GetFieldValue<string>("DeviceFriendlyName", fields));
            device.Type = def.Type;
            device.OperatingSystem = def.OS;
            device.Model = def.Model;
            device.ServerType = ServerTypes.Exchange2010.ToString();
            // Wipe state follows from the two dates. No request gives None. A request without an
            // acknowledgement gives PendingWipe. Both present give Wiped. For example, a request
            // time set with an ack time at _defaultTime gives PendingWipe.
            if (DateTime.Compare(device.WipeRequestTime.Value, Exchange2010Handler._defaultTime) == 0)
            {
                device.WipeState = DeviceWipeState.None;
            }
            else if (DateTime.Compare(device.WipeAckTime.Value, Exchange2010Handler._defaultTime) == 0)
            {
                device.WipeState = DeviceWipeState.PendingWipe;
            }
            else
            {
                device.WipeState = DeviceWipeState.Wiped;
            }
            return device;
        }

        /// <summary>
        /// Lists every user with no result cap and keeps only those with both an email address and
        /// a display name. Each listed member must have a non-null value, because every value is
        /// turned into a string.
        /// </summary>
        public static void QueryForUsers(string serverName, string userName, SecureString password, out IEnumerable<User> users)
        {
            ILog log = LogForNet.GetLogger(ServerTypes.Exchange2010.ToString());
            Command cmd = new Command("get-user");
            cmd.Parameters.Add(new CommandParameter("ResultSize", "unlimited"));
            ICollection<PSObject> results = InvokeCommand(serverName, userName, password, cmd, true);
            List<User> userList = new List<User>();
            foreach (PSObject result in results)
            {
                User userx = new User(result.Members["Guid"].Value.ToString());
                userx.DisplayName = result.Members["DisplayName"].Value.ToString();
                userx.DistinguishedName = result.Members["DistinguishedName"].Value.ToString();
                userx.FirstName = result.Members["FirstName"].Value.ToString();
                userx.LastName = result.Members["LastName"].Value.ToString();
                userx.EmailAddress = result.Members["WindowsEmailAddress"].Value.ToString();
                userx.ServerName = serverName;
                userx.ServerType = ServerTypes.Exchange2010;
                if (!String.IsNullOrEmpty(userx.EmailAddress) && !String.IsNullOrEmpty(userx.DisplayName))
                {
                    userList.Add(userx);
                }
            }
            users = userList;
            log.InfoFormat("QueryForUsers found {0} users", userList.Count);
        }

        /// <summary>
        /// Lists every group with no result cap and keeps those with a non-empty name. The first
        /// and last constructor arguments are left null.
        /// </summary>
        public static void QueryForGroups(string serverName, string userName, SecureString password, out IEnumerable<ADEntry> groups)
        {
            ILog log = LogForNet.GetLogger(ServerTypes.Exchange2010.ToString());
            Command cmd = new Command("get-group");
            cmd.Parameters.Add(new CommandParameter("ResultSize", "unlimited"));
            ICollection<PSObject> results = InvokeCommand(serverName, userName, password, cmd, true);
            List<ADEntry> groupList = new List<ADEntry>();
            foreach (PSObject result in results)
            {
                ADEntry group = new ADEntry(null, result.Members["DistinguishedName"].Value.ToString(), result.Members["Name"].Value.ToString(), null);
                if (!String.IsNullOrEmpty(group.Name))
                {
                    groupList.Add(group);
                }
            }
            groups = groupList;
            log.InfoFormat("QueryForGroups found {0} users", groupList.Count);
        }

        /// <summary>
        /// Passing true means a removal that reports an error while returning nothing throws a
        /// fault, since Remove-ActiveSyncDevice normally produces no output.
        /// </summary>
        private static void RemoveDeviceFromActiveSynch(string serverName, string userName, SecureString password, string identity)
        {
            Command cmd = new Command("Remove-ActiveSyncDevice");
            cmd.Parameters.Add(new CommandParameter("Identity", identity));
            cmd.Parameters.Add(new CommandParameter("Confirm", false));
            ICollection<PSObject> results = InvokeCommand(serverName, userName, password, cmd, true);
        }

        /// <summary>
        /// Sends Clear-ActiveSyncDevice with the Cancel flag and no confirmation prompt, then runs
        /// discovery again for the device's mailbox. The returned Device therefore shows the wipe
        /// times as the server now reports them. Errors from the wipe cmdlet itself are only
        /// logged.
        /// </summary>
        private static Device WipeDeviceImpl(WipeDeviceCommandData data, bool cancel)
        {
            string userName = data.Creds.CombinedUserName;
            SecureString password = data.Creds.SecurePassword;

            Command cmd = new Command("Clear-ActiveSyncDevice");
            cmd.Parameters.Add(new CommandParameter("Identity", data.DeviceToWipe.Identity));
            cmd.Parameters.Add(new CommandParameter("Cancel", cancel));
            cmd.Parameters.Add(new CommandParameter("Confirm", false));

            // The notification parameter is sent only when an address is given.
            if (data.NotificationEmailAddress != null && data.NotificationEmailAddress.Length > 0)
            {
                cmd.Parameters.Add(new CommandParameter("NotificationEmailAddresses", data.NotificationEmailAddress));
            }
            ICollection<PSObject> results = InvokeCommand(data.Creds.ServerName, userName, password, cmd, false);
            return Exchange2010Handler.GetDevice(data.Creds.ServerName, userName, password, data.DeviceToWipe.SMTPAddress, data.DeviceToWipe.Identity);
        }

        /// <summary>
        /// Returns the value of the first property whose name matches exactly, using a linear scan.
        /// A null value or a missing property gives default(T), so null for strings and 0 for uint.
        /// A non-null value is unboxed, and its type must match T exactly.
        /// </summary>
        private static T GetFieldValue<T>(string fieldName, PSMemberInfoCollection<PSPropertyInfo> properties)
        {
            foreach (PSPropertyInfo prop in properties)
            {
                if (prop.Name != null && prop.Name == fieldName)
                {
                    if (prop.Value == null)
                    {
                        return default(T);
                    }
                    return (T)prop.Value;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Returns _defaultTime when the field is missing, null, or equal to default(DateTime)
        /// (0001-01-01). Any other value is returned unchanged, Kind included. The loop stops at
        /// the first matching name even when its value is null.
        /// </summary>
        private static DateTime GetDateTimeFieldValue(string fieldName, PSMemberInfoCollection<PSPropertyInfo> properties)
        {
            DateTime timestamp = _defaultTime;
            bool valueFound = false;
            PSPropertyInfo[] propertyArray = properties.ToArray<PSPropertyInfo>();
            if (propertyArray != null && propertyArray.Length > 0)
            {
                for (int i = 0; !valueFound && i < propertyArray.Length; i++)
                {
                    PSPropertyInfo prop = propertyArray[i];

                    if (prop.Name != null && prop.Name == fieldName)
                    {
                        if (prop.Value != null)
                        {
                            if ((DateTime)prop.Value != default(DateTime))
                            {
                                timestamp = (DateTime)prop.Value;
                            }
                        }

                        valueFound = true;
                    }
                }
            }
            return timestamp;
        }

        /// <summary>
        /// Loads the device definitions file from the folder that holds the executing assembly. A
        /// new scraper is built on every call.
        /// </summary>
        private static DeviceInfoScraper GetDeviceInfoScraper()
        {
            string assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            return new DeviceInfoScraper(Path.Combine(assemblyPath, "Mobile.DeviceDefinitions.xml"));
        }

        #region helper functions
        /// <summary>
        /// Whitelists every managed device recorded in the local computers database. Each device's
        /// Owner is used as the mailbox identity and its EASID as the device ID. It follows the
        /// same collect-then-write pattern as the discovery-based whitelist pass, and uses only the
        /// credentials from data.
        /// </summary>
        private void EnableAllManagedDevices(AddToWhiteListData data)
        {
            IComputersDb computersDb = ComputersDb.GetInstance();
            DeviceUIData[] devices = computersDb.GetAllManagedDevices();

            ILog log = LogForNet.GetLogger(ServerTypes.Exchange2010.ToString());
            Dictionary<string, HashSet<string>> mailboxesToWhiteList = new Dictionary<string, HashSet<string>>();
            foreach (var device in devices)
            {
                try
                {
                    // For a mailbox already in the map, the ID is added without reading its list
                    // again.
                    if (mailboxesToWhiteList.ContainsKey(device.Owner))
                    {
                        mailboxesToWhiteList[device.Owner].Add(device.EASID);
                        continue; // in most cases this swats faster then geting the whole white list
                    }

                    MailboxData mailboxInfoPerUser = new MailboxData(device.Owner, data.Creds);
                   
                    // getting current white list, keeping in mind that black lists should be taken into consideration
                    var mailboxActiveSyncDeviceWhiteList = GetMailboxActiveSyncDeviceWhiteList(mailboxInfoPerUser);
                    // A device already allowed is skipped, and its mailbox isn't added to the map,
                    // so a later device for that owner reads the list again.
                    if (mailboxActiveSyncDeviceWhiteList != null && mailboxActiveSyncDeviceWhiteList.Contains(device.EASID))
                    {
                        continue;
                    }

                    var currentDevices = mailboxActiveSyncDeviceWhiteList != null ? new HashSet<string>(mailboxActiveSyncDeviceWhiteList) : new HashSet<string>();
                    currentDevices.Add(device.EASID);
                    mailboxesToWhiteList[device.Owner] = currentDevices;
                }

                catch (Exception ex)
                {
                    log.ErrorFormat("Failed to determine ActiveSync white list for mailbox {0}. Reason: {1}", device.Owner, ex.Message);
                }
            }

            foreach (var kvp in mailboxesToWhiteList)
            {
                try
                {
                    MailboxData mailboxInfo = new MailboxData(kvp.Key, data.Creds);
                    SetMailboxActiveSyncDeviceWhiteList(new DeviceListData(mailboxInfo, kvp.Value.ToArray()));

                }
                catch (Exception ex)
                {
                    log.ErrorFormat("Failed to set ActiveSync white list for mailbox {0}. Reason: {1}", kvp.Key, ex.Message);
                }
            }
        }

        /// <summary>
        /// Lists ActiveSync devices with Get-ActiveSyncDevice and no parameters, then removes each
        /// returned partnership by Identity with its own invocation on one runspace. Errors from a
        /// removal are only logged.
        /// </summary>
        private static void DisalbeGrandfathering(string serverName, string userName, SecureString password)
        {
            // Get all the devices in the system
            Command cmd = new Command("Get-ActiveSyncDevice");
            Runspace runspace = GetRunspace(serverName, userName, password);
            ICollection<PSObject> retObjects = InvokeCommand(runspace, cmd, false);
            foreach (PSObject ret in retObjects)
            {
                PSCommand newRemoveRuleCmds = new PSCommand();
                cmd = new Command("Remove-ActiveSyncDevice");
                string identity = (string)ret.Properties["Identity"].Value;
                cmd.Parameters.Add(new CommandParameter("Identity", identity));
                cmd.Parameters.Add(new CommandParameter("Confirm", false));
                
                newRemoveRuleCmds.AddCommand(cmd);

                InvokeCommands(runspace, newRemoveRuleCmds, false);
            }
        }
        #endregion
    }
}
