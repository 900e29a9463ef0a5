/*
 * Runs a background thread that, once per poll interval, loads every enrolled device and builds
 * seven inventory query commands for each device that has a UDID, push token and push magic. It
 * writes those commands to the command queue in work blocks. Each block first deletes the devices'
 * earlier queued inventory commands, then queues the new ones, then asks the APNS web service to
 * push to those devices so they check in. Devices are handled in chunks of the get size, with a
 * chunking pause between chunks. One ManualResetEvent both paces every wait and ends the thread.
 * Callers must call Start, then Stop to signal the thread, then Stopped to wait for it; all
 * settings are read once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Reflection;
using System.Threading;
using System.Security.Principal;

using PlatformDataAccess; // PlatformDataAccessClass, DeviceInfo
using CommandQueueAccess; // CommandQueueAccessClass, iOSCommand
using CommMgr = EvdeVio;

using Selmelin.MDM.Service.Properties;
using System.Web.Services;
using NLog;
using Selmelin.MDM.Service;

namespace Selmelin.MDM.Service
{
    /// <summary>
    /// One instance owns one worker thread, but the logger is static, so every instance and both
    /// data access singletons write through the same logger.
    /// </summary>
    public class InventoryThreadManager
    {
        /// <summary>
        /// Set by Start and cleared by Stopped; it is null before any Start and after Stopped
        /// returns.
        /// </summary>
        private Thread _InventoryInternalThread = null;
        /// <summary>
        /// Stays unsignalled while the thread runs; setting it wakes every wait in the worker loop
        /// at once, so a stop need not sit out a chunking pause or a poll interval.
        /// </summary>
        private ManualResetEvent _InventoryQueryStopEvent;
        /// <summary>
        /// Number of devices taken from the full list per chunk (default 100).
        /// </summary>
        private int _InventoryGetBlockSize;
        /// <summary>
        /// Queue size, counted in commands and not devices, at which pending commands are written
        /// out; with the default 21 and seven commands per device, a block is written every three
        /// devices.
        /// </summary>
        private int _InventoryWorkBlockSize;
        /// <summary>
        /// Target time from the start of one pass to the start of the next (default one hour).
        /// </summary>
        private TimeSpan _InventoryPollInterval;
        /// <summary>
        /// Pause after every chunk, the last one included; it counts toward the pass time.
        /// </summary>
        private TimeSpan _InventoryChunkingInterval;
        /// <summary>
        /// How long Stopped waits for the thread before giving up.
        /// </summary>
        private TimeSpan _InventoryThreadTimeout;

        // APNS web service
        private APNSWebRef.APNSWS _APNSWebService = null;
        private TimeSpan _APNSWebServiceTimeout;

        private static NLog.Logger InventoryLogger { get; set; }

        /// <summary>
        /// Sent with every device query and every push request.
        /// </summary>
        private string _SiteServerId = string.Empty;

        public InventoryThreadManager()
        {
            // A failure to create the logger is ignored; the Log wrappers check for null, so
            // logging then does nothing.
            try
            {
                // Initialize NLog
                InventoryLogger = NLog.LogManager.GetCurrentClassLogger();
            }
            catch (Exception)
            {
            }

            // log the service version
            Log(LogLevel.Info, string.Format("Version: {0}", Assembly.GetExecutingAssembly().GetName().Version));

            // The data access and command queue classes get the same logger, so their messages
            // appear alongside this class's.
            PlatformDataAccessClass.logger = InventoryLogger;
            CommandQueueAccessClass.Instance.logger = InventoryLogger;

            // Created unsignalled here; Start resets it again so the manager can be restarted
            // after Stop.
            _InventoryQueryStopEvent = new ManualResetEvent(false);

            _APNSWebServiceTimeout = Settings.Default.APNSWebServiceTimeout;
            _InventoryGetBlockSize = Settings.Default.InventoryGetBlockSize;
            _InventoryWorkBlockSize = Settings.Default.InventoryWorkBlockSize;
            _InventoryPollInterval = Settings.Default.InventoryPollInterval;
            _InventoryChunkingInterval = Settings.Default.InventoryChunkingInterval;
            _InventoryThreadTimeout = Settings.Default.InventoryThreadTimeout;

            _APNSWebService = new APNSWebRef.APNSWS();
            // Convert.ToInt32 rounds the millisecond double; a timeout above Int32.MaxValue
            // milliseconds (about 24.8 days) throws OverflowException here.
            _APNSWebService.Timeout = Convert.ToInt32(_APNSWebServiceTimeout.TotalMilliseconds);
            _APNSWebService.Credentials = System.Net.CredentialCache.DefaultCredentials;
            Log(LogLevel.Trace, "_APNSWebService created: {0}", _APNSWebService.Url);
        }

        // thread proc for class
        private void ThreadCallBack()
        {
            // Each pass of the worker loop fetches the devices, processes them chunk by chunk,
            // then sleeps for the rest of the poll interval; it runs until the stop event is set.
            int deviceCount = 0;
            TimeSpan ts = TimeSpan.Zero;

            // A do-while, so the first pass runs as soon as the thread starts, without waiting a
            // poll interval.
            do
            {
                // UTC start of the pass; the pass's own duration is later subtracted from the poll
                // interval.
                DateTime beginExecution = DateTime.UtcNow;

                // Any exception abandons the rest of the pass, including commands gathered but not
                // yet written, and the loop goes on to the next pass.
                try
                {
                    List<DeviceInfo> deviceList = null;
                    // The whole device list is loaded in one call; the chunking below only limits
                    // how many devices are processed between pauses, not how many are read.
                    deviceList = PlatformDataAccessClass.Instance.GetDevices(_SiteServerId, 4, 0, Int32.MaxValue);
                    deviceCount = deviceList.Count;

                    Log(LogLevel.Trace, @"InventoryThread Polling: GetDeviceCount [{0}]", deviceCount);
                    if (deviceCount > 0)
                    {
                        // process large lists in chunks
                        // commands are 7 per device

                        List<DeviceInfo> range=null;
                        // del, queue and pushList stay in step: a device enters all three
                        // together, so each written block deletes, queues and pushes for the same
                        // devices.
                        List<string> del = new List<string>();
                        List<iOSCommand> queue = new List<iOSCommand>();
                        List<APNSWebRef.DeviceInfo> pushList = new List<APNSWebRef.DeviceInfo>();
                        range = new List<DeviceInfo>();

                        // Steps through the list by the get size; with 250 devices and a size of
                        // 100, the chunks start at 0, 100 and 200.
                        for (int i=0;
                            i < deviceCount;
                            i += _InventoryGetBlockSize)
                        {
                            // The last chunk is clipped to what is left: at i = 200 of 250 the
                            // count is Math.Min(100, 50) = 50, which keeps GetRange inside the
                            // list.
                            range = deviceList.GetRange(i, (Math.Min(_InventoryGetBlockSize, deviceList.Count - i)));

                            Log(LogLevel.Trace, @"InventoryThread Processing: DeviceList.Count [{0}]:{1}-{2}",
                                range.Count,
                                i,
                                i + range.Count - 1
                                );

                            // for each device that can receive commands, queue inventory
                            for (int j = 0; j < range.Count; j++)
                            {

                                // Only devices with a UDID, a token and a magic value can be
                                // pushed to, so the others get no commands this pass.
                                if (!string.IsNullOrEmpty(range[j].Udid) &&
                                        !string.IsNullOrEmpty(range[j].MdmToken) &&
                                        !string.IsNullOrEmpty(range[j].MdmMagic))
                                {
                                    // A failure partway through returns only the commands built so
                                    // far; an empty list leaves the device out of all three lists.
                                    List<iOSCommand> request = CreateInventoryCommandsForDevice(_SiteServerId, range[j].Udid);
                                    if (request.Count > 0)
                                    {
                                        del.Add(range[j].Udid); // now we know device has commands queued
                                        queue.AddRange(request);
                                        APNSWebRef.DeviceInfo info = new APNSWebRef.DeviceInfo();
                                        info.Udid = range[j].Udid;
                                        info.Token = range[j].MdmToken;
                                        info.Magic = range[j].MdmMagic;
                                        pushList.Add(info);
                                    }
                                }

                                // break loop and save thread
                                if (_InventoryQueryStopEvent.WaitOne(0, false))
                                {
                                    break;
                                }

                                // write a work block of device commands
                                if (queue.Count >= _InventoryWorkBlockSize)
                                {
                                    // The earlier inventory commands are deleted before the new
                                    // ones are queued, and the push goes last, so devices are
                                    // woken only after their commands are in the queue.
                                    if (del.Count > 0)
                                    {
                                        CommandQueueAccessClass.Instance.DeleteQueuedInventoryCommands(del);
                                    }
                                    if (queue.Count > 0)
                                    {
                                        CommandQueueAccessClass.Instance.Queue_Commands(queue);
                                    }
                                    if (pushList.Count > 0)
                                    {
                                        APNS_Push_Devices(pushList);
                                    }

                                    // Cleared after every write, so no device is deleted, queued
                                    // or pushed twice in a pass.
                                    del.Clear();
                                    queue.Clear();
                                    pushList.Clear();
                                }

                            } // for j = 0 to range.Count - 1

                            // write a work block of device commands
                            if (queue.Count > 0)
                            {
                                if (del.Count > 0)
                                {
                                    CommandQueueAccessClass.Instance.DeleteQueuedInventoryCommands(del);
                                }
                                if (queue.Count > 0)
                                {
                                    CommandQueueAccessClass.Instance.Queue_Commands(queue);
                                }
                                if (pushList.Count > 0)
                                {
                                    APNS_Push_Devices(pushList);
                                }

                                del.Clear();
                                queue.Clear();
                                pushList.Clear();
                            }

                            // Pauses between chunks and doubles as the stop check; it returns true
                            // at once if Stop has already been called.
                            if (_InventoryQueryStopEvent.WaitOne(_InventoryChunkingInterval, false))
                            {
                                break;
                            }


                        } // for i = 0 to deviceCount - 1

                    }

                }
                catch (Exception x)
                {
                    // swallow here because thread needs to keep on fetching new info
                    LogException(LogLevel.Error, @"InventoryThread: encountered an exception.", x);
                }

                // Includes the chunk pauses, so each pass is timed from the start of the previous
                // one.
                TimeSpan processTime = DateTime.UtcNow - beginExecution;

                // With a one-hour interval and a 12-minute pass, the thread waits 48 minutes; a
                // 70-minute pass gives a zero wait and a warning.
                if (processTime < _InventoryPollInterval)
                {
                    ts = _InventoryPollInterval - processTime;
                    Log(LogLevel.Debug, @"InventoryThread Polling: Execution [{0} ms] : Wait [{1} ms] : PollInterval [{2} ms].",
                        processTime.TotalMilliseconds,
                        ts.TotalMilliseconds,
                        _InventoryPollInterval.TotalMilliseconds);
                }
                else
                {
                    // A zero wait still checks the stop event without blocking, so the next pass
                    // starts at once unless Stop has been called.
                    ts = TimeSpan.Zero;
                    Log(LogLevel.Warn, @"InventoryThread Polling: Execution [{0} ms] : Wait [{1} ms] : PollInterval [{2} ms].",
                        processTime.TotalMilliseconds,
                        ts.TotalMilliseconds,
                        _InventoryPollInterval.TotalMilliseconds);
                }

            } while (!_InventoryQueryStopEvent.WaitOne(ts, false));

            // Every stop path falls through to the loop condition, which sees the signalled event
            // and ends up here.
            Log(LogLevel.Info, @"InventoryThread: Stopping.");
        }


        // Create Inventory commands for a device.
        // These are needed to keep the inventory of the device current, as changes are made by end users on the endpoint.
        private List<iOSCommand> CreateInventoryCommandsForDevice(string siteServerId, string udid)
        {
            // Builds the seven commands in a fixed order with priorities 41 to 47. Each is
            // serialised to XML by its builder and tagged with the builder's CommandUUID, the
            // device's UDID, and the inventory type and subtype; the capacity of 7 matches that
            // count.
            List<iOSCommand> list = new List<iOSCommand>(7);
            iOSCommand command = null;

            // An exception from any builder skips the commands that follow it, but the ones
            // already added are still returned, and the caller handles any non-empty list like a
            // full one.
            try
            {
                // profile list
                command = new iOSCommand();
                CommMgr.Command.ProfileListCommand profile = new CommMgr.Command.ProfileListCommand();
                command.CommandId = profile.CommandUUID;
                command.Command = profile.GetXmlString();
                command.DeviceId = udid;
                command.CommandType = Resources.CmdType_Inventory;
                command.CommandSubType = Resources.CmdSubType_ProfileList;
                command.Priority = 41;
                list.Add(command);

                // provisioning profile list
                command = new iOSCommand();
                CommMgr.Command.ProvisioningProfileListCommand profprov = new CommMgr.Command.ProvisioningProfileListCommand();
                command.CommandId = profprov.CommandUUID;
                command.Command = profprov.GetXmlString();
                command.DeviceId = udid;
                command.CommandType = Resources.CmdType_Inventory;
                command.CommandSubType = Resources.CmdSubType_ProvisioningProfileList;
                command.Priority = 42;
                list.Add(command);

                // certificate list
                command = new iOSCommand();
                CommMgr.Command.CertificateListCommand cert = new CommMgr.Command.CertificateListCommand();
                command.CommandId = cert.CommandUUID;
                command.Command = cert.GetXmlString();
                command.DeviceId = udid;
                command.CommandType = Resources.CmdType_Inventory;
                command.CommandSubType = Resources.CmdSubType_CertificateList;
                command.Priority = 43;
                list.Add(command);

                // device information
                command = new iOSCommand();
                CommMgr.Command.DeviceInformationCommand info = new CommMgr.Command.DeviceInformationCommand();
                // Set before GetXmlString, because the XML is taken once and stored in the
                // command.
                info.AllQueries = true;
                command.CommandId = info.CommandUUID;
                command.Command = info.GetXmlString();
                command.DeviceId = udid;
                command.CommandType = Resources.CmdType_Inventory;
                command.CommandSubType = Resources.CmdSubType_DeviceInformation;
                command.Priority = 44;
                list.Add(command);

                // installed applications
                command = new iOSCommand();
                CommMgr.Command.InstalledApplicationListCommand appl = new CommMgr.Command.InstalledApplicationListCommand();
                command.CommandId = appl.CommandUUID;
                command.Command = appl.GetXmlString();
                command.DeviceId = udid;
                command.CommandType = Resources.CmdType_Inventory;
                command.CommandSubType = Resources.CmdSubType_InstalledApplicationList;
                command.Priority = 45;
                list.Add(command);

                // restrictions
                command = new iOSCommand();
                CommMgr.Command.RestrictionsCommand restrict = new CommMgr.Command.RestrictionsCommand();
                // As with AllQueries, set before the XML is taken.
                restrict.ProfileRestrictions = true;
                command.CommandId = restrict.CommandUUID;
                command.Command = restrict.GetXmlString();
                command.DeviceId = udid;
                command.CommandType = Resources.CmdType_Inventory;
                command.CommandSubType = Resources.CmdSubType_Restrictions;
                command.Priority = 46;
                list.Add(command);

                // security information
                command = new iOSCommand();
                CommMgr.Command.SecurityInfoCommand security = new CommMgr.Command.SecurityInfoCommand();
                command.CommandId = security.CommandUUID;
                command.Command = security.GetXmlString();
                command.DeviceId = udid;
                command.CommandType = Resources.CmdType_Inventory;
                command.CommandSubType = Resources.CmdSubType_SecurityInfo;
                command.Priority = 47;
                list.Add(command);
            }
            catch (Exception x)
            {
                // swallow here because thread needs to keep on fetching new info
                LogException(LogLevel.Error, @"CreateInventoryCommandsForDevice: encountered an exception.", x);
            }

            return list;
        }

        // *** Manager object start/stop section ***

        public bool Start()
        {
            // Returns true without checking anything.
            Log(LogLevel.Info, "Service starting Inventory thread manager as [{0}].", WindowsIdentity.GetCurrent().Name);

            // The reset must come before the thread starts; otherwise a thread started after an
            // earlier Stop would see the event set and end during its first pass.
            _InventoryQueryStopEvent.Reset();

            _InventoryInternalThread = new Thread(new ThreadStart(ThreadCallBack));
            _InventoryInternalThread.Name = "InventoryThreadManagerThread";

            _InventoryInternalThread.Start();

            return true;
        }

        public bool Stop()
        {
            Log(LogLevel.Info, "Service stopping Inventory thread manager as [{0}].", WindowsIdentity.GetCurrent().Name);

            // Only signals the event and returns; the thread may still be running, so callers then
            // wait with Stopped.
            _InventoryQueryStopEvent.Set();

            return true;
        }

        // wrap thread.join in code that handles exceptions
        public bool Stopped()
        {
            // Waits up to the thread timeout for the worker to end and logs the outcome; it
            // returns true even when the wait times out.
            try
            {
                if (_InventoryInternalThread != null)
                {
                    if (_InventoryInternalThread.Join(_InventoryThreadTimeout) == true)
                    {
                        Log(LogLevel.Info, "Service stoppped Inventory thread manager as [{0}].", WindowsIdentity.GetCurrent().Name);
                    }
                    else
                    {
                        Log(LogLevel.Error, "Service timeout [{0} ms] waiting for stoppped Inventory thread manager as [{1}].",
                            _InventoryThreadTimeout.TotalMilliseconds, WindowsIdentity.GetCurrent().Name);
                    }
                }
            }
            catch
            {
                //swallow thread errors
            }
            finally
            {
                // Cleared in finally, so a later Stopped without a new Start does no join.
                _InventoryInternalThread = null;
            }
            return true;
        }

        // logging wrappers
        internal static void Log(LogLevel level, string message, params object[] args)
        {
            // Guards against a logger that failed to initialise in the constructor; args are NLog
            // format arguments.
            if (InventoryLogger != null)
            {
                InventoryLogger.Log(level, message, args);
            }
        }

        internal static void LogException(LogLevel level, string message, Exception exception)
        {
            if (InventoryLogger != null)
            {
                InventoryLogger.LogException(level, message, exception);
            }
        }

        #region Inventory worker functions

        private void APNS_Push_Devices(List<APNSWebRef.DeviceInfo> apnsList)
        {
            // Sends one push request covering all devices of a block and reads the returned count:
            // a negative count is an error code, a count below the list size is a partial result,
            // and anything else is success.
            TimeSpan ts = TimeSpan.Zero;

            DateTime beginExecution = DateTime.Now;
            DateTime endExecution = DateTime.Now;

            try
            {
                // Timeout and credentials are applied again before each call, with the same values
                // the constructor sets.
                _APNSWebService.Timeout = Convert.ToInt32(_APNSWebServiceTimeout.TotalMilliseconds);
                _APNSWebService.Credentials = System.Net.CredentialCache.DefaultCredentials;

                beginExecution = DateTime.Now;
                // With 3 devices and a status of 2, the log reports a failure for 1 of 3; a status
                // of -1 logs the error code instead.
                int status = _APNSWebService.PushDevices(_SiteServerId, apnsList.ToArray());
                endExecution = DateTime.Now;
                ts = endExecution - beginExecution;

                if (status < 0)
                {
                    Log(LogLevel.Error, @"InventoryThread : WS APNS.SendMDMPush() failed with error code {0}.", status);
                }
                else if (status < apnsList.Count)
                {
                    Log(LogLevel.Error, @"InventoryThread : WS APNS.SendMDMPush() failed for {0} of {1} devices.", apnsList.Count - status, apnsList.Count);
                }
                else
                {
                    Log(LogLevel.Debug, @"InventoryThread : WS APNS.SendMDMPush() succeeded for {0} devices.", status);
                }
            }
            catch (Exception x)
            {
                // Exceptions, timeouts included, are logged and not rethrown, so the worker loop
                // keeps going; ts then stays zero in the timing log below.
                LogException(LogLevel.Error, @"InventoryThread : WS APNS.SendMDMPush() exception.", x);
            }

            Log(LogLevel.Trace, @"APNS_Push_Devices() Time: {0} ms", ts.TotalMilliseconds);
            
        }

        #endregion
    }
}
