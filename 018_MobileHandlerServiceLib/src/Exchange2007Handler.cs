/*
 * Exposes Exchange 2007 ActiveSync user and device management as a WCF handler by building
 * Exchange PowerShell commands and running them in a runspace that loads the Exchange admin
 * snap-in. Every query and action goes through InvokeCommands, which logs non-terminating errors
 * and turns them into a FaultException only when the caller asks for that and no output came back.
 * Device discovery runs one script that returns device statistics and also writes each mailbox's
 * SMTP address and device count to a temporary file. That file is read back to pair owners with
 * results in order; results are then converted to Device objects, cleared of phantom entries
 * (which are also removed from Exchange) and reduced to one entry per device ID. Wipe, cancel-wipe
 * and partnership removal act by device identity and then re-read the device, while mailbox sync
 * permission and allowed-device lists go through get-casmailbox and set-casmailbox.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Collections;
using System.ServiceModel;
using System.IO;
using System.Reflection;
using Mobile.Public;
using Mobile.Handler;
using Mobile.Business;
using System.Collections.ObjectModel;
using Mobile.Diagnostics;
using Commands.Public;

namespace Mobile.HandlerServiceLib
{
    /// <summary>
    /// Setting MaxItemsInObjectGraph to int.MaxValue lifts WCF's limit on how many objects one
    /// message may serialize, so full user and device lists can be returned.
    /// </summary>
    [ServiceBehavior(MaxItemsInObjectGraph = int.MaxValue)]
    public class Exchange2007Handler : IMobileDeviceHandler
    {
        #region IMobileDeviceHandler Members

        /// <summary>
        /// Nothing is set up here because the handler keeps no state between calls; every command
        /// run opens its own runspace through GetRunspace.
        /// </summary>
        void IMobileDeviceHandler.Initialize()
        {
        }

        /// <summary>
        /// Nothing to release, for the same reason as Initialize.
        /// </summary>
        void IMobileDeviceHandler.Uninitialize()
        {
        }

        /// <summary>
        /// The command data is ignored and all mailboxes are scanned. The result is null, not
        /// empty, when no mailbox reports any device.
        /// </summary>
        void IMobileDeviceHandler.QueryForDevices(GetDevicesCommandData data, out IEnumerable<Device> presentDevices)
        {
            QueryForDevices(null, out presentDevices);
        }

        void IMobileDeviceHandler.QueryForUsers(GetUsersCommandData data, out IEnumerable<User> users)
        {
            // The logger is looked up by server type name, as in every other method here.
            ILog log = LogForNet.GetLogger(ServerTypes.Exchange2007.ToString());
            // get-user runs with an unlimited result size, so every directory user is returned,
            // not just the cmdlet's default page.
            Command cmd = new Command("get-user");
            cmd.Parameters.Add(new CommandParameter("ResultSize", "unlimited"));
            // Passing true makes a run that writes errors and returns no users end in a
            // FaultException instead of an empty list.
            ICollection<PSObject> results = InvokeCommand(cmd, true);
            List<User> resultsList = new List<User>();
            foreach (PSObject result in results)
            {
                // Values are read by member name and turned into strings; the user's Guid string
                // becomes the User identity.
                User user = new User(result.Members["Guid"].Value.ToString());
                user.DisplayName = result.Members["DisplayName"].Value.ToString();
                user.DistinguishedName = result.Members["DistinguishedName"].Value.ToString();
                user.FirstName = result.Members["FirstName"].Value.ToString();
                user.LastName = result.Members["LastName"].Value.ToString();
                user.EmailAddress = result.Members["WindowsEmailAddress"].Value.ToString();
                user.ServerType = ServerTypes.Exchange2007;
                // Only users that have both a Windows email address and a display name are
                // returned. For example, a user with a display name but no WindowsEmailAddress is
                // skipped.
                if((!string.IsNullOrEmpty(user.EmailAddress)) && (!string.IsNullOrEmpty(user.DisplayName)))
                {
                    resultsList.Add(user);
                }
            }
            // The log line reports the filtered count, not the raw get-user count.
            users = resultsList;
            log.InfoFormat("QueryForUsers found {0} users", resultsList.Count);
        }
        
        void IMobileDeviceHandler.QueryForGroups(GetGroupsCommandData data, out IEnumerable<ADEntry> groups)
        {
            // Group lookup is not supported for this server type, so callers always get a
            // NotImplementedException.
            throw new NotImplementedException("Mobile.Handler.Exchange2007Handler.QueryForGroups not implemented");
        }

        /// <summary>
        /// Builds a runspace configuration with the Exchange 2007 admin snap-in added, then opens a
        /// runspace from it and hands it to the caller. If AddPSSnapIn throws a
        /// PSArgumentException, the error and its ErrorRecord go into a FaultException with a
        /// resource key, so the WCF client gets a typed fault. A snap-in exception returned through
        /// the out parameter is only logged as a warning, and the runspace is still opened.
        /// </summary>
        internal static Runspace GetRunspace(ILog log)
        {
            RunspaceConfiguration rsConfig = RunspaceConfiguration.Create();

            // load Exchange specific commands
            PSSnapInException snapInEx = null;
            try
            {
                rsConfig.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.Admin", out snapInEx);
                log.Info("Loaded Exchange 2007 snap-in.");
            }
            catch (PSArgumentException pae)
            {
                ResourceStringData resourceStringData = new ResourceStringData("ExchangeHandler_FailedToLoadExchangeSnapIn");
                string details = string.Format("Failed to load Exchange Powershell snap-in. Reason: {0}. Details: {1}", pae.ToString(), pae.ErrorRecord.ToString());
                throw new FaultException<FaultInfo>(new FaultInfo(resourceStringData, details));
            }
            if (snapInEx != null)
            {
                log.WarnFormat("Warning during load of Exchange Powershell snap-in: {0}", snapInEx);
            }

            Runspace rs = RunspaceFactory.CreateRunspace(rsConfig);
            rs.Open();
            return rs;
        }

        /// <summary>
        /// Opens a fresh runspace for this one batch of commands and passes it to the overload that
        /// does the work.
        /// </summary>
        internal static ICollection<PSObject> InvokeCommands(IEnumerable<Command> commands, bool failIfEmptyResults)
        {
            ILog log = LogForNet.GetLogger(ServerTypes.Exchange2007.ToString());

            using (Runspace rs = GetRunspace(log))
            {
                return InvokeCommands(rs, commands, failIfEmptyResults);
            }
        }

        /// <summary>
        /// Adds the commands to one pipeline in the given order, so each command receives the
        /// output of the one before it, then runs them. Terminating errors are thrown by Invoke and
        /// pass through unchanged. After that the error stream is drained and every entry is logged
        /// along with the commands. Results are still returned in that case, except when
        /// failIfEmptyResults is true and nothing was output. For example, get-casmailbox on an
        /// unknown identity writes an error and outputs nothing, so with true it becomes a fault;
        /// set-casmailbox outputs nothing even on success, so with true only its errors do.
        /// </summary>
        internal static ICollection<PSObject> InvokeCommands(Runspace runSpace, IEnumerable<Command> commands, bool failIfEmptyResults)
        {
            ILog log = LogForNet.GetLogger(ServerTypes.Exchange2007.ToString());
            ICollection<PSObject> results = null;
            // The using block disposes the pipeline when the method leaves, whether it returns
            // normally or throws.
            using (Pipeline pl = runSpace.CreatePipeline())
            {
                foreach (Command cmd in commands)
                {
                    pl.Commands.Add(cmd);
                    log.InfoFormat("Added command {0} to pipeline", cmd.ToString());
                }
                results = pl.Invoke();
                
                // check for non-terminating errors
                PipelineReader<object> errorReader = pl.Error;
                // ReadToEnd collects all non-terminating errors written while the pipeline ran.
                Collection<object> errorResults = errorReader.ReadToEnd();
                if (errorResults.Count > 0)
                {
                    // dump out error messages
                    foreach (object error in errorResults)
                    {
                        log.InfoFormat("Non-terminating failure processing commands listed below. Error: {0}", error.ToString());
                    }
                    // dump out commands we're processing
                    log.Info("Commands invoked:");
                    foreach (Command cmd in commands)
                    {
                        log.InfoFormat(cmd.ToString());
                    }

                    // A fault is raised only if the caller asked for one and the pipeline produced
                    // no output. Partial output that comes with errors is returned as a success.
                    if (failIfEmptyResults && (results.Count == 0))
                    {
                        // Only the first error goes into the fault; the rest appear only in the
                        // log.
                        ResourceStringData errorResourceStringData = new ResourceStringData("ExchangeHandler_ErrorInvokingCommands", errorResults[0].ToString());
                        // When the first error wraps an ErrorRecord, the record's text is added to
                        // the fault details; otherwise the details hold just the error's string
                        // form.
                        if (errorResults[0] is PSObject)
                        {
                            PSObject psObj = (errorResults[0] as PSObject);
                            if (psObj.BaseObject is ErrorRecord)
                            {
                                ErrorRecord errRec = (ErrorRecord) psObj.BaseObject;
                                string errorDetails = string.Format("Failure processing commands. Reason: {0}. Details: {1}", errorResults[0].ToString(),
                                    errRec.ToString());
                                FaultInfo faultInfo = new FaultInfo(errorResourceStringData, errorDetails);
                                throw new FaultException<FaultInfo>(faultInfo);
                            }
                        }
                        string details = string.Format("Failure processing commands. Details: {0}", errorResults[0].ToString());
                        throw new FaultException<FaultInfo>(new FaultInfo(errorResourceStringData, details));
                    }
                }
            }
            log.Info("Pipeline invoke completed without terminating errors");
            return results;
        }

        /// <summary>
        /// Wraps a single command in an array so it runs through the same pipeline and error
        /// handling.
        /// </summary>
        internal static ICollection<PSObject> InvokeCommand(Command command, bool failIfEmptyResults)
        {
            Command[] commands = {command};
            return InvokeCommands(commands, failIfEmptyResults);
        }

        /// <summary>
        /// Command(text, true, true) treats the text as a script run in local scope, so it can hold
        /// several statements, variables and inline parameter syntax such as -Confirm:$false. The
        /// flag has the same meaning as failIfEmptyResults.
        /// </summary>
        private static ICollection<PSObject> InvokeCommandLine(string commandText, bool failIfEmptyResultsWithWarnings)
        {
            // create command as a command line to be parsed by PowerShell
            return InvokeCommand(new Command(commandText, true, true), failIfEmptyResultsWithWarnings);
        }

        // escapes a value for use inside a single-quoted PowerShell string
        private static string EscapeSingleQuoted(string value)
        {
            // PowerShell escapes a single quote inside a single-quoted string by doubling it, so
            // O'Brien becomes O''Brien and cannot end the literal early. Null passes through as
            // null.
            return value == null ? null : value.Replace("'", "''").Replace("\u2018", "\u2018\u2018").Replace("\u2019", "\u2019\u2019").Replace("\u201A", "\u201A\u201A").Replace("\u201B", "\u201B\u201B");
        }

        /// <summary>
        /// Returns the later of two optional times, treating a missing value as older than any
        /// present one. For example, (10:00, null) gives 10:00, and (null, 09:00) gives 09:00. On a
        /// tie, or when both are missing, second is returned.
        /// </summary>
        private static DateTime? MoreRecent(DateTime? first, DateTime? second)
        {
            if (first.HasValue)
            {
                if ((!second.HasValue) || (first.Value > second.Value))
                {
                    return first;
                }
            }
            return second;
        }

        /// <summary>
        /// Each device's latest activity is the later of its last successful sync and its first
        /// sync, so a device that never synced is judged by when it was added. Equal activity,
        /// including both devices having no times at all, compares equal to firstParameter, so
        /// first is returned.
        /// </summary>
        private static Device MoreRecent(Device first, Device second)
        {
            DateTime? firstParameter = MoreRecent(first.LastSyncTime, first.FirstSyncTime);
            DateTime? secondParameter = MoreRecent(second.LastSyncTime, second.FirstSyncTime);
            DateTime? result = MoreRecent(firstParameter, secondParameter);
            if (result == firstParameter)
            {
                return first;
            }
            return second;
        }

        /// <summary>
        /// Keeps one device per DeviceID. When an ID appears again, the entry with more recent
        /// activity wins. The returned list comes from the dictionary's values, so its order is not
        /// tied to the input order.
        /// </summary>
        private static List<Device> FilterDuplicateDevices(List<Device> devices, ILog log)
        {
            // associate by deviceID
            Dictionary<string, Device> deviceDictionary = new Dictionary<string, Device>();
            foreach (Device device in devices)
            {
                if (deviceDictionary.ContainsKey(device.DeviceID))
                {
                    log.InfoFormat("Device {0} has multiple owners. Filtering out all but most recent owner.", device.DeviceID);
                    // something already exists - pick most recently active
                    Device deviceToDiscard = deviceDictionary[device.DeviceID];
                    // For example, if an ID already maps to a device last synced at 10:00 and
                    // another owner's device with the same ID last synced at 11:00, the 11:00
                    // device replaces it. On equal activity the device now being visited wins,
                    // because it is passed as first.
                    deviceDictionary[device.DeviceID] = MoreRecent(device, deviceToDiscard);
                }
                else
                {
                    deviceDictionary.Add(device.DeviceID, device);
                }
            }
            return deviceDictionary.Values.ToList();
        }

        /// <summary>
        /// A device counts as a phantom in two cases. The first is when its ID is "validate". The
        /// second is when it has a first-sync time but no successful sync and no wipe
        /// acknowledgement, and another device of the same owner that has both times was first
        /// synced within the window. devicesByOwner must already contain the device's SMTPAddress,
        /// or the lookup throws KeyNotFoundException.
        /// </summary>
        private static bool IsPhantomDevice(TimeSpan firstSyncTimeCloseEnough, Device device, Dictionary<string, List<Device>> devicesByOwner)
        {
            if (device.DeviceID == "validate")
            {
                // test device - good enough to assume it's phantom without having to do get attempts against other devices
                return true;
            }
            if ((!device.LastSyncTime.HasValue) && (!device.WipeAckTime.HasValue) && (device.FirstSyncTime.HasValue)) 
            {
                // has been added but never truly synced
                List<Device> devices = devicesByOwner[device.SMTPAddress];
                foreach (Device deviceToCheck in devices)
                {
                    // The device under test is never matched against itself here, because it has
                    // no LastSyncTime and so fails the inner check.
                    if (deviceToCheck.FirstSyncTime.HasValue) // ignore if hasn't even added itself
                    {
                        if(deviceToCheck.LastSyncTime.HasValue) // ignore if it's also phantom
                        {
                            // Duration makes the difference absolute, so the order of the two
                            // first-sync times does not matter. For example, with a 30-second
                            // window, a candidate first synced at 12:00:00 and a syncing device
                            // first synced at 12:00:20 differ by 20 seconds, so the candidate is a
                            // phantom.
                            TimeSpan difference = (deviceToCheck.FirstSyncTime.Value - device.FirstSyncTime.Value).Duration();
                            if (difference <= firstSyncTimeCloseEnough)
                            {
                                // another device that's non-phantom added itself at about same time
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Groups devices by owner SMTP address, then checks each device against its owner's group.
        /// Phantoms are queued for Remove-ActiveSyncDevice and all other devices are kept in their
        /// input order. Phantoms are left out of the returned list even if removing them from
        /// Exchange fails.
        /// </summary>
        private static List<Device> RemovePhantomDevices(List<Device> devices, ILog log)
        {
            // build associations between owner and devices
            Dictionary<string, List<Device>> devicesByOwner = new Dictionary<string,List<Device>>();
            foreach (Device device in devices)
            {
                List<Device> devicesForOwner = null;
                // add to a list for this owner's devices
                if (devicesByOwner.TryGetValue(device.SMTPAddress, out devicesForOwner))
                {
                    devicesForOwner.Add(device);
                }
                else
                {
                    devicesForOwner = new List<Device>();
                    devicesForOwner.Add(device);
                    devicesByOwner.Add(device.SMTPAddress, devicesForOwner);
                }
            }

            // build list of devices w/ phantom devices removed
            List<Device> deviceListWithPhantomsRemoved = new List<Device>();

            // remove phantom devices, associated with owner
            TimeSpan firstSyncTimeCloseEnough = new TimeSpan(0, 0, Settings.Get().FirstSyncTimeSameSeconds);
            List<Command> commandsToRemovePhantoms = new List<Command>();
            foreach (Device device in devices)
            {
                if (IsPhantomDevice(firstSyncTimeCloseEnough, device, devicesByOwner))
                {
                    log.InfoFormat("Removing phantom device  {0}", device.Identity);
                    // remove from Exchange
                    Command removeCommand = new Command("Remove-ActiveSyncDevice");
                    removeCommand.Parameters.Add(new CommandParameter("Identity", device.Identity));
                    // Confirm set to false stops Remove-ActiveSyncDevice from asking for
                    // confirmation, which the runspace cannot answer.
                    removeCommand.Parameters.Add(new CommandParameter("Confirm", false));
                    commandsToRemovePhantoms.Add(removeCommand);
                }
                else
                {
                    // add device in 
                    deviceListWithPhantomsRemoved.Add(device);
                }
            }
            try
            {
                // When there are no phantoms, no runspace is opened at all.
                if(commandsToRemovePhantoms.Count > 0)
                {
                    // Each removal runs in its own pipeline, with failIfEmptyResults false because the
                    // removal cmdlet outputs nothing.
                    foreach (Command removeCommand in commandsToRemovePhantoms)
                    {
                        InvokeCommand(removeCommand, false);
                    }
                }
            }
            catch(Exception e)
            {
                // there are bugs trying to remove partnerships of phantom phrases. For now - ignore them.
                log.WarnFormat("Failed to remove partnerships of one or more phantom devices. {0}", e);
            }

            // Any exception from the removal is caught and logged as a warning above, so discovery
            // still returns its filtered list.
            return deviceListWithPhantomsRemoved;
        }

        /// <summary>
        /// Wraps each value in double quotes and doubles any quote inside it, joining the values
        /// with commas. For example, the values a and b"c give "a","b""c". The trailing comma is
        /// trimmed, and an empty sequence gives an empty string.
        /// </summary>
        private static string CSVLineFromValues(IEnumerable<string> values)
        {
            StringBuilder str = new StringBuilder();
            foreach (string item in values)
            {
                str.AppendFormat("\"{0}\",", item.Replace("\"", "\"\""));
            }
            if(str.Length > 0)
            {
                str.Remove(str.Length-1, 1);
            }
            return str.ToString();
        }

        /// <summary>
        /// Writes one CSV line per row to the named file in the configured log folder, replacing
        /// any existing file of that name.
        /// </summary>
        private static void SerializeEntries(List<List<string>> rows, string fileName)
        {
            string fileWholePath = Path.Combine(Configuration.LogFolder, fileName);
            TextWriter writer = new StreamWriter(fileWholePath, false);
            foreach(List<string> row in rows)
            {
                writer.WriteLine(CSVLineFromValues(row));
            }
            writer.Close();
        }
        /// <summary>
        /// Uses reflection to turn every public property of each Device into a CSV column. The
        /// header row is taken from the first device only, and null values become empty fields. The
        /// result goes to ExchangeDeviceDump.csv.
        /// </summary>
        private static void SerializeDevices(IEnumerable<Device> devices)
        {
            // dump ALL ActiveSync data except for binary blobs, which we're not interested in
            List<List<string>> deviceRows = new List<List<string>>();
            foreach (var device in devices)
            {
                Type type = device.GetType();
                PropertyInfo[] properties = type.GetProperties();
                // emit header row
                if(deviceRows.Count == 0)
                {
                    List<string> headerRow = new List<string>();
                    foreach (PropertyInfo property in properties)
                    {
                        headerRow.Add(property.Name);
                    }
                    deviceRows.Add(headerRow);
                }
                // emit value row
                List<string> valueRow = new List<string>();
                foreach (PropertyInfo property in properties)
                {
                    // emit device information
                    object propertyValue = property.GetValue(device, null);
                    if (propertyValue == null)
                    {
                        valueRow.Add("");
                    }
                    else
                    {
                        valueRow.Add(propertyValue.ToString());
                    }
                }
                // flush to device array
                deviceRows.Add(valueRow);
            }
            SerializeEntries(deviceRows, "ExchangeDeviceDump.csv");
        }
        /// <summary>
        /// Adds one CSV row of the raw PowerShell properties for a device, with the owner's SMTP
        /// address in the first column. The header is written only when the row list is empty, so
        /// every column follows the first result's property set. Properties without a name are
        /// skipped in both the header and the values, which keeps the two aligned.
        /// </summary>
        private static void AppendActiveSyncData(string smtpAddress, PSMemberInfoCollection<PSPropertyInfo> properties, List<List<string>> rows)
        {
            if (rows.Count == 0)
            {
                // emit header, if it needs emitting
                List<string> headerRow = new List<string>();
                headerRow.Add("PrimarySMTPAddress");
                foreach (PSPropertyInfo property in properties)
                {
                    if (property.Name != null)
                    {
                        headerRow.Add(property.Name);
                    }   
                }
                rows.Add(headerRow);
            }
            // emit value list
            List<string> valueRow = new List<string>();
            valueRow.Add(smtpAddress);
            foreach (PSPropertyInfo property in properties)
            {
                if (property.Name != null)
                {
                    if (property.Value == null)
                    {
                        valueRow.Add("");
                    }
                    else
                    {
                        valueRow.Add(property.Value.ToString());
                    }
                }
            }
            rows.Add(valueRow);
        }

        /// <summary>
        /// Reads the temporary file written by the discovery script. It holds pairs of lines: an
        /// SMTP address, then that mailbox's device count. Each address is repeated count times, so
        /// the list lines up with the device results. For example, the lines a@x, 2, b@x, 1 give
        /// [a@x, a@x, b@x]. Reading stops at the end of the file or at the first empty line.
        /// </summary>
        private static List<string> DetermineSMTPAddresses(string fileName)
        {
            List<string> smtpAddressesInOrder = new List<string>();
            using (TextReader reader = new StreamReader(fileName))
            {
                string smtpAddress = reader.ReadLine();
                while (smtpAddress != null)
                {
                    if(smtpAddress.Length == 0)
                    {
                        break;
                    }
                    // Convert.ToInt32 on a null string returns 0, so an address with no count line
                    // after it adds nothing.
                    int countDevices = Convert.ToInt32(reader.ReadLine());
                    for (int i = 0; i < countDevices; i++)
                    {
                        smtpAddressesInOrder.Add(smtpAddress);
                    }
                    smtpAddress = reader.ReadLine();
                }
            }
            return smtpAddressesInOrder;
        }

        /// <summary>
        /// Discovers ActiveSync devices either for every mailbox that has a device partnership
        /// (when mailbox is null) or for one mailbox. The result is filtered for phantoms and
        /// duplicate IDs. presentDevices is null when no mailbox reported any device.
        /// </summary>
        public static void QueryForDevices(string mailbox, out IEnumerable<Device> presentDevices)
        {
            ILog log = LogForNet.GetLogger(ServerTypes.Exchange2007.ToString());
            bool dump = false;
            List<List<string>> exchangeActiveSyncDeviceDump = null;
            // create devices from Exchange mailboxes
            string command = null;
            // GetTempFileName creates an empty file. The script appends owner data to it, and the
            // finally block deletes it.
            string temporaryFileName = Path.GetTempFileName();
            // The path goes into the script as a single-quoted literal, so any quotes in it are
            // escaped first.
            string quotedFileName = EscapeSingleQuoted(temporaryFileName);
            
            try
            {
                if (mailbox == null)
                {
                    // enumerate active sync devices from each mailbox
                    command = "$allDevices = @(); $mbx = get-casmailbox -ResultSize unlimited -Filter {HasActiveSyncDevicePartnership -eq $true -and -not DisplayName -like \"CAS_{*\"}; $mbx | foreach {if ($_.identity){$devices = get-activesyncdevicestatistics -Mailbox $_.identity; if ($devices) { $count = 1; if ($devices.Count -gt 0) { $count = $devices.Count; } out-file '" + quotedFileName + "' -append -inputobject $_.PrimarySMTPAddress.tostring(); out-file '" + quotedFileName + "' -append -inputobject $count; $allDevices += $devices; }}}; $allDevices;";
                    // Dumping discovery data to CSV is only possible for the all-mailbox scan, and
                    // only when the setting is on.
                    dump = Settings.Get().DumpActiveSyncDiscoveryData;
                    if(dump)
                    {
                        exchangeActiveSyncDeviceDump = new List<List<string>>();
                    }
                }
                else
                {
                    // This is the same script for one mailbox, found by its escaped identity. It
                    // does not filter on partnership or display name.
                    command = "$allDevices = @(); $mbx = get-casmailbox -Identity '" + EscapeSingleQuoted(mailbox) + "'; $mbx | foreach {$devices = get-activesyncdevicestatistics -Mailbox $_.identity; if ($devices) { $count = 1; if ($devices.Count -gt 0) { $count = $devices.Count; }out-file '" + quotedFileName + "' -append -inputobject $_.PrimarySMTPAddress.tostring(); out-file '" + quotedFileName + "' -append -inputobject $count; $allDevices += $devices; }}; $allDevices;";
                }

                List<Device> devices = new List<Device>();

                // With true, a script that writes errors and outputs no devices becomes a
                // FaultException, and the temporary file is still removed by the finally block.
                ICollection<PSObject> results = InvokeCommandLine(command, true);

                // build ordered list of SMTP addresses for devices - since PowerShell doesn't include this property
                List<string> smtpAddressesInOrder = DetermineSMTPAddresses(temporaryFileName);

                // When the file lists no devices, the results are not converted at all, and
                // presentDevices becomes null.
                if (smtpAddressesInOrder.Count > 0)
                {
                    // The scraper loads its definitions file once per discovery run and is shared
                    // by every conversion below.
                    DeviceInfoScraper scraper = GetDeviceInfoScraper();

                    int offset = 0;
                    foreach (PSObject result in results)
                    {
                        Device device = FieldsToDevice(result.Properties, scraper);
                        device.SMTPAddress = smtpAddressesInOrder[offset++];
                        device.Ownership = DeviceOwnership.Managed;
                        if (dump)
                        {
                            try
                            {
                                AppendActiveSyncData(device.SMTPAddress, result.Properties, exchangeActiveSyncDeviceDump);
                            }
                            catch (Exception e)
                            {
                                log.WarnFormat("Failed to append active sync data. Aborting dumping info to file. {0}", e);
                                // After the first failure the CSV dump is dropped for the rest of
                                // the run, but device discovery goes on.
                                dump = false;
                            }
                        }
                        devices.Add(device);
                    }

                    // work-around Exchange and AOS bugs
                    // a) Exchange may create duplicates of the devices in question, because of partnerships not being removed
                    devices = RemovePhantomDevices(devices, log);
                    // b) Nokias may have duplicates for some reason. 
                    // first element is left and second element deleted.
                    devices = FilterDuplicateDevices(devices, log);

                    presentDevices = devices;

                    // dump out CSV if requisite
                    if (dump)
                    {
                        // Errors while writing either CSV file are only logged, so the discovered
                        // devices are still returned.
                        try
                        {
                            SerializeDevices(presentDevices);
                            SerializeEntries(exchangeActiveSyncDeviceDump, "ExchangeActiveSyncDeviceDump.csv");
                        }
                        catch (Exception e)
                        {
                            log.WarnFormat("Failed to dump Exchange discovery data. {0}", e);
                        }

                    }
                    // The count is logged only for the all-mailbox scan.
                    if (mailbox == null)
                    {
                        log.InfoFormat("QueryForDevices got {0} devices", devices.Count);
                    } 
                }
                else
                {
                    presentDevices = null;
                }
            }
            finally
            {
                // The temporary file is deleted on every path out, including faults.
                File.Delete(temporaryFileName);
            }
        }

        /// <summary>
        /// Runs a full discovery for the mailbox and returns the first device whose Identity
        /// matches exactly. If discovery finds nothing, or no identity matches, it throws a
        /// FaultException with the device-not-found resource key. Because discovery removes phantom
        /// entries, a phantom device is reported as not found.
        /// </summary>
        public static Device GetDevice(string mailbox, string identity)
        {
            IEnumerable<Device> devices;

            QueryForDevices(mailbox, out devices);
            if (devices != null)
            {
                foreach (Device device in devices)
                {
                    if (device.Identity == identity)
                    {
                        return device;
                    }
                }
            }
            // device is not found
            ResourceStringData errorResourceStringData = new ResourceStringData("ExchangeHandler_DeviceNotFound", identity);
            string details = string.Format("Device {0} not found", identity);
            throw new FaultException<FaultInfo>(new FaultInfo(errorResourceStringData, details));
        }

        Device IMobileDeviceHandler.WipeDevice(WipeDeviceCommandData data)
        {
            // false sends a real wipe request.
            return WipeDeviceImpl(data, false);
        }

        Device IMobileDeviceHandler.CancelWipeDevice(WipeDeviceCommandData data)
        {
            // true sends the same command with -cancel:$true, which withdraws a pending wipe.
            return WipeDeviceImpl(data, true);
        }

        /// <summary>
        /// The device is looked up before removal, so a missing device ends in a fault before
        /// anything changes. The object returned is that earlier copy, marked Unmanaged.
        /// </summary>
        Device IMobileDeviceHandler.RemovePartnership(RemovePartnershipCommandData data)
        {
            Device device = GetDevice(data.DeviceToRemove.SMTPAddress, data.DeviceToRemove.Identity);
            RemoveDeviceFromActiveSynch(data.DeviceToRemove.Identity);

            device.Ownership = DeviceOwnership.Unmanaged;
            return device;
        }

        /// <summary>
        /// Reads the mailbox's ActiveSyncEnabled flag directly from a domain controller. Anything
        /// other than exactly one mailbox result throws a plain Exception with the count. The value
        /// is then cast straight to bool.
        /// </summary>
        bool IMobileDeviceHandler.GetMailboxActiveSyncPermission(MailboxData data)
        {
            Command getMbx = new Command("get-casmailbox");
            getMbx.Parameters.Add(new CommandParameter("Identity", data.SMTPAddress));
            getMbx.Parameters.Add(new CommandParameter("ReadFromDomainController", true));
            ICollection<PSObject> results = InvokeCommand(getMbx, true);
            if (results.Count != 1)
            {
                throw new Exception(string.Format("Result count is {0}", results.Count));
            }
            PSPropertyInfo property = results.First().Properties["ActiveSyncEnabled"];
            return (bool)property.Value;
        }

        /// <summary>
        /// Sets ActiveSyncEnabled to the given value. failIfEmptyResults is true: set-casmailbox
        /// outputs nothing, so any error it writes becomes a fault.
        /// </summary>
        void IMobileDeviceHandler.SetMailboxActiveSyncPermission(MailboxData data, bool allow)
        {
            Command cmd = new Command("set-casmailbox");
            cmd.Parameters.Add(new CommandParameter("Identity", data.SMTPAddress));
            cmd.Parameters.Add(new CommandParameter("ActiveSyncEnabled", allow));
            InvokeCommand(cmd, true);
        }

        /// <summary>
        /// Returns the mailbox's allowed device IDs, read from a domain controller. It requires
        /// exactly one mailbox result, like GetMailboxActiveSyncPermission. A null property value
        /// gives an empty array; otherwise the value is cast to ICollection&lt;string&gt; and
        /// copied into a new array.
        /// </summary>
        string[] IMobileDeviceHandler.GetMailboxActiveSyncDeviceWhiteList(MailboxData data)
        {
            Command getMbx = new Command("get-casmailbox");
            getMbx.Parameters.Add(new CommandParameter("Identity", data.SMTPAddress));
            getMbx.Parameters.Add(new CommandParameter("ReadFromDomainController", true));
            ICollection<PSObject> results = InvokeCommand(getMbx, true);
            if (results.Count != 1)
            {
                throw new Exception(string.Format("Result count is {0}", results.Count));
            }
            PSObject mailbox = results.First();
            PSPropertyInfo property = mailbox.Properties["ActiveSyncAllowedDeviceIDs"];
            if (property.Value == null)
            {
                return new string[0];
            }
            ICollection<string> stringEnumeration = (ICollection<string>)property.Value;
            List<string> deviceList = new List<string>();
            deviceList.AddRange(stringEnumeration);
            return deviceList.ToArray();
        }

        /// <summary>
        /// The IDs are copied into an ArrayList and passed as the whole ActiveSyncAllowedDeviceIDs
        /// value for the mailbox.
        /// </summary>
        void IMobileDeviceHandler.SetMailboxActiveSyncDeviceWhiteList(MailboxData data, DeviceListData allowedDeviceIDs)
        {
            ArrayList arrayOfStrings = new ArrayList(allowedDeviceIDs.DeviceIDs);
            Command updateMbx = new Command("set-casmailbox");
            updateMbx.Parameters.Add(new CommandParameter("Identity", data.SMTPAddress));
            updateMbx.Parameters.Add(new CommandParameter("ActiveSyncAllowedDeviceIDs", arrayOfStrings));
            InvokeCommand(updateMbx, true);
        }

        /// <summary>
        /// Runs a full discovery, then picks devices whose first sync lies within the inclusive
        /// range from FirstSyncAfter to FirstSyncAfter plus FirstSyncAfterSpan. For example, a
        /// start of 09:00 with a one-hour span accepts 09:00 through 10:00. Their IDs are grouped
        /// by owner, and each group is written through SetMailboxActiveSyncDeviceWhiteList. A
        /// failure for one device or mailbox is logged and the loop moves on.
        /// </summary>
        void IMobileDeviceHandler.AddActiveSyncDevicesToWhiteList(AddToWhiteListData data)
        {
            // Explicit interface members can only be called through the interface, so this
            // reference is needed to reach GetMailboxActiveSyncDeviceWhiteList and
            // SetMailboxActiveSyncDeviceWhiteList.
            IMobileDeviceHandler handler = this;
            IEnumerable<Device> presentDevices = null;
            QueryForDevices(null, out presentDevices);
            if (presentDevices == null)
            {
                presentDevices = new List<Device>();
            }
            ILog log = LogForNet.GetLogger(ServerTypes.Exchange2007.ToString());
            Dictionary<string, HashSet<string>> deviceIDsByMailbox = new Dictionary<string,HashSet<string>>();
            foreach (Device device in presentDevices)
            {
                try
                {
                    if (device.FirstSyncTime.HasValue)
                    {
                        if (device.FirstSyncTime.Value >= data.FirstSyncAfter)
                        {
                            if (device.FirstSyncTime.Value <= (data.FirstSyncAfter + data.FirstSyncAfterSpan))
                            {
                                // Once a mailbox has a set, later matching devices are added
                                // without reading the mailbox again; the HashSet drops repeated
                                // IDs.
                                if (deviceIDsByMailbox.ContainsKey(device.SMTPAddress))
                                {
                                    // add to list
                                    deviceIDsByMailbox[device.SMTPAddress].Add(device.DeviceID);
                                }
                                else
                                {
                                    // check it's not already there
                                    MailboxData mailboxData = new MailboxData(device.SMTPAddress, data.Creds);
                                    // The mailbox's current list is read only while it has no set
                                    // yet. If the device is already allowed, no set is created, so
                                    // the next matching device of that mailbox reads the list
                                    // again.
                                    string[] activeSyncWhiteList = handler.GetMailboxActiveSyncDeviceWhiteList(mailboxData);
                                    if (activeSyncWhiteList == null || (!activeSyncWhiteList.Contains(device.DeviceID)))
                                    {
                                        HashSet<string> deviceIDs = new HashSet<string>();
                                        if (activeSyncWhiteList != null)
                                        {
                                            deviceIDs.UnionWith(activeSyncWhiteList);
                                        }
                                        deviceIDs.Add(device.DeviceID);
                                        deviceIDsByMailbox[device.SMTPAddress] = deviceIDs;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    log.ErrorFormat("Failed to determine ActiveSync white list for mailbox {0}. Reason: {1}", device.SMTPAddress, e.Message);
                }
            }
            // Each mailbox is written separately, so one failure does not stop the others.
            foreach (KeyValuePair<string, HashSet<string>> mailboxAndDevices in deviceIDsByMailbox)
            {
                try
                {
                    MailboxData mailboxData = new MailboxData(mailboxAndDevices.Key, data.Creds);
                    DeviceListData deviceListData = new DeviceListData(mailboxData, mailboxAndDevices.Value.ToArray());
                    handler.SetMailboxActiveSyncDeviceWhiteList(mailboxData, deviceListData);
                }
                catch (Exception e)
                {
                    log.ErrorFormat("Failed to set ActiveSync white list for mailbox {0}. Reason: {1}", mailboxAndDevices.Key, e.Message);
                }
            }
        }

        /// <summary>
        /// For every client-access mailbox whose display name does not start with "CAS_{", this
        /// turns ActiveSync on and sets an empty allowed-device list. The empty list takes away any
        /// per-device restriction. Each mailbox is updated in its own call, and a failure is logged
        /// at info level before moving to the next.
        /// </summary>
        void IMobileDeviceHandler.AllowAllActiveSyncDevices(Credentials creds)
        {
            ILog log = LogForNet.GetLogger(ServerTypes.Exchange2007.ToString());
            Command getMbxs = new Command("get-casmailbox");
            getMbxs.Parameters.Add(new CommandParameter("ResultSize", "unlimited"));
            getMbxs.Parameters.Add(new CommandParameter("Filter", @"-not DisplayName -like ""CAS_{*"""));
            // With true, a fault is raised only if the mailbox query writes errors and returns
            // nothing.
            ICollection<PSObject> getMbxResults = InvokeCommand(getMbxs, true);
            foreach (PSObject mbxResult in getMbxResults)
            {
                try
                {
                    ArrayList alloweDeviceIDs = new ArrayList();
                    Command updateMbx = new Command("set-casmailbox");
                    updateMbx.Parameters.Add(new CommandParameter("Identity", mbxResult.Members["Identity"].Value.ToString()));
                    updateMbx.Parameters.Add(new CommandParameter("ActiveSyncAllowedDeviceIDs", alloweDeviceIDs));
                    updateMbx.Parameters.Add(new CommandParameter("ActiveSyncEnabled", true));
                    InvokeCommand(updateMbx, false);
                }
                catch (Exception e)
                {
                    log.InfoFormat("Failed to allow ActiveSync access for all devices for mailbox {0}. Error: {1}",
                        mbxResult.Members["Identity"].Value.ToString(), e);
                }
            }

        }

        #endregion

        /// <summary>
        /// Copies Exchange device statistics into a Device by property name, then passes the raw
        /// OS, type, ID, model, user agent and friendly name to the scraper to get the normalized
        /// type, OS and model. The wipe state comes from the timestamps. With no request time it is
        /// None. With a request but no acknowledgement it is WipePending. With both it is
        /// WipeCompleted. The owner address and ownership are set by the caller.
        /// </summary>
        private static Device FieldsToDevice(PSMemberInfoCollection<PSPropertyInfo> fields, DeviceInfoScraper scraper)
        {
            // existing
            Device d = new Device(GetFieldValue<object>("Identity", fields).ToString());
            d.FirstSyncTime = GetDateTimeFieldValue("FirstSyncTime", fields);
            d.FriendlyName = GetFieldValue<string>("DeviceFriendlyName", fields);
            d.DeviceID = GetFieldValue<string>("DeviceID", fields);
            d.IMEI = GetFieldValue<string>("DeviceImei", fields);
            // GetFieldValue casts by unboxing, so this works only if the stored value is a boxed
            // uint; an absent or null value gives 0.
            d.LastPingHeartbeat = GetFieldValue<uint>("LastPingHeartbeat", fields);
            d.LastSyncAttemptTime = GetDateTimeFieldValue("LastSyncAttemptTime", fields);
            // LastSuccessSync becomes LastSyncTime, which the phantom and recency rules depend on.
            d.LastSyncTime = GetDateTimeFieldValue("LastSuccessSync", fields);
            d.OperatingSystemLanguage = GetFieldValue<string>("DeviceOSLanguage", fields);
            d.PhoneNumber = GetFieldValue<string>("DevicePhoneNumber", fields);
            d.WipeAckTime = GetDateTimeFieldValue("DeviceWipeAckTime", fields);
            d.WipeRequestTime = GetDateTimeFieldValue("DeviceWipeRequestTime", fields);
            d.WipeSentTime = GetDateTimeFieldValue("DeviceWipeSentTime", fields);
            d.RawModel = GetFieldValue<string>("DeviceModel", fields);
            d.RawType = GetFieldValue<string>("DeviceType", fields);
            d.RawOS = GetFieldValue<string>("DeviceOS", fields);
            string userAgent = GetFieldValue<string>("DeviceUserAgent", fields);
            DeviceDefinition result = scraper.IdentifyDevice(d.RawOS, d.RawType, d.DeviceID, d.RawModel, userAgent, 
                GetFieldValue<string>("DeviceFriendlyName", fields));
            d.Type = result.Type;
            d.OperatingSystem = result.OS;
            d.Model = result.Model;
            d.ServerType = ServerTypes.Exchange2007.ToString();
            // For example, a request time with no acknowledgement time gives WipePending, and the
            // state becomes WipeCompleted once Exchange records the acknowledgement.
            if(!d.WipeRequestTime.HasValue)
            {
                d.WipeState = DeviceWipeState.None;
            }
            else if(!d.WipeAckTime.HasValue)
            {
                d.WipeState = DeviceWipeState.PendingWipe;
            }
            else
            {
                d.WipeState = DeviceWipeState.Wiped;
            }
            return d;
        }

        /// <summary>
        /// Removes the ActiveSync partnership by identity through a parsed command line, with the
        /// identity escaped for its single-quoted literal and confirmation turned off.
        /// </summary>
        private static void RemoveDeviceFromActiveSynch(string identity)
        {
            string command = String.Format("Remove-ActiveSyncDevice -Identity '{0}' -Confirm:$false", EscapeSingleQuoted(identity));
            // true raises a fault only when the removal writes an error, since a successful
            // removal outputs nothing.
            InvokeCommandLine(command, true);
        }

        /// <summary>
        /// Builds Clear-ActiveSyncDevice for the device identity. -cancel is $true when cancelling
        /// and $false for a wipe, and confirmation is turned off. A notification address is added
        /// only when one is given, and every quoted value is escaped. Afterwards the device is
        /// discovered again, so the returned wipe state is the one Exchange reports.
        /// </summary>
        private static Device WipeDeviceImpl(WipeDeviceCommandData data, bool cancel)
        {
            string yesConfirmText = "$true";
            string noConfirmText = "$false";
            StringBuilder command = new StringBuilder(String.Format("Clear-ActiveSyncDevice -Identity '{0}' -cancel:{1} -confirm:$false", EscapeSingleQuoted(data.DeviceToWipe.Identity), 
                cancel ? yesConfirmText : noConfirmText));
            // A null or empty notification address leaves the parameter out altogether.
            if ((data.NotificationEmailAddress != null) && (data.NotificationEmailAddress.Length > 0))
            {
                command.AppendFormat(" -NotificationEmailAddresses:'{0}'", EscapeSingleQuoted(data.NotificationEmailAddress));
            }
            InvokeCommandLine(command.ToString(), false);
            return GetDevice(data.DeviceToWipe.SMTPAddress, data.DeviceToWipe.Identity);
        }

        /// <summary>
        /// Returns the value of the first property with the given name, or default(T) when the
        /// property is absent or null; for a reference type that default is null. The cast is an
        /// unboxing or reference cast, so a value stored as a different type throws
        /// InvalidCastException.
        /// </summary>
        private static T GetFieldValue<T>(string fieldName, PSMemberInfoCollection<PSPropertyInfo> properties)
        {
            foreach (PSPropertyInfo info in properties)
            {
                if ((info.Name != null) && (info.Name == fieldName))
                {
                    if (info.Value == null)
                    {
                        return default(T);
                    }
                    return (T) info.Value;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Like GetFieldValue, but for DateTime. A null value and DateTime.MinValue (new
        /// DateTime()) both become null, so an unset time is never treated as a real one. For
        /// example, a FirstSyncTime of MinValue makes the device count as never added.
        /// </summary>
        private static DateTime? GetDateTimeFieldValue(string fieldName, PSMemberInfoCollection<PSPropertyInfo> properties)
        {
            foreach (PSPropertyInfo info in properties)
            {
                if ((info.Name != null) && (info.Name == fieldName))
                {
                    if ((info.Value == null) || ((DateTime)info.Value == new DateTime()))
                    {
                        return null;
                    }
                    return new Nullable<DateTime>((DateTime)info.Value);
                }
            }
            return null;
        }

        /// <summary>
        /// The device definitions XML is loaded from the folder that holds the running assembly,
        /// not from the process working directory.
        /// </summary>
        private static DeviceInfoScraper GetDeviceInfoScraper()
        {
            string assemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            return new DeviceInfoScraper(Path.Combine(assemblyDirectory, "Mobile.DeviceDefinitions.xml"));
        }
    }
}
