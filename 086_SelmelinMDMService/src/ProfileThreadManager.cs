/*
 * Runs one background thread that on each poll fetches devices, asks ProfileEvaluation for the
 * profile commands each needs, and sends the results chunk by chunk. For every chunk it deletes
 * queued inventory commands for the devices that got new commands, queues those commands, then
 * pushes those devices through the APNS web service. Start creates the thread, Stop signals the
 * shared stop event, and Stopped joins the thread with a timeout, so they are called in that
 * order.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using CommandQueueAccess;
using Selmelin.MDM.Service.APNSWebRef;
using PlatformDataAccess;
using EvdeVio;
using NLog;
using Selmelin.MDM.Service.Properties;
using SolraNor;

namespace Selmelin.MDM.Service {
  public class ProfileThreadManager {

    /// <summary>
    /// May stay null if the constructor could not get a logger; Log and LogException check for that
    /// before writing.
    /// </summary>
    static Logger PolicyLogger {
      get;
      set;
    }
    Thread _PolicyInternalThread;
    /// <summary>
    /// Signalled by Stop; the worker checks it between devices and chunks and waits on it between
    /// polls, so a stop also cuts a wait short.
    /// </summary>
    ManualResetEvent _PolicyQueryStopEvent = null;
    int _PolicyGetBlockSize = 0;
    int _PolicyWorkBlockSize = 0;
    TimeSpan _PolicyPollInterval = TimeSpan.Zero;
    TimeSpan _PolicyThreadTimeout = TimeSpan.Zero;
    ProfileEvaluation _iOSProfileEvaluation;
    TimeSpan _APNSWebServiceTimeout = TimeSpan.Zero;
    APNSWS _APNSWebService;
    string _SiteServerId = string.Empty;

    /// <summary>
    /// Settings are read only here, so changed values take effect after a restart. A failure to get
    /// the logger is swallowed and the service runs without logging.
    /// </summary>
    public ProfileThreadManager() {

      try {
        PolicyLogger = LogManager.GetCurrentClassLogger();
      }
      catch (Exception) {
      }
      Log(LogLevel.Info, string.Format("Version: {0}", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version));
      // The data access and queue singletons share this logger, so their messages land in the same
      // log.
      PlatformDataAccess.PlatformDataAccessClass.logger = PolicyLogger;
      CommandQueueAccess.CommandQueueAccessClass.Instance.logger = PolicyLogger;
      _iOSProfileEvaluation = new ProfileEvaluation(PolicyLogger);
      _iOSProfileEvaluation.DataAccess = PlatformDataAccess.PlatformDataAccessClass.Instance;
      _PolicyQueryStopEvent = new ManualResetEvent(false);
      _APNSWebServiceTimeout = Properties.Settings.Default.APNSWebServiceTimeout;
      _PolicyGetBlockSize = Properties.Settings.Default.PolicyBlockSize;
      _PolicyWorkBlockSize = Properties.Settings.Default.PolicyWorkBlockSize;
      _PolicyPollInterval = Properties.Settings.Default.PolicyPollInterval;
      _PolicyThreadTimeout = Properties.Settings.Default.PolicyThreadTimeout;
      // The client's timeout is in whole milliseconds: a TimeSpan of 30 seconds becomes 30000.
      _APNSWebService = new APNSWS();
      _APNSWebService.Timeout = Convert.ToInt32(_APNSWebServiceTimeout.TotalMilliseconds);
      _APNSWebService.Credentials = CredentialCache.DefaultCredentials;
    }

    /// <summary>
    /// One pass of the outer loop is one poll. An exception ends the pass but not the loop, so a
    /// failing database or web call is tried again on the next poll.
    /// </summary>
    void ThreadCallBack() {
      int deviceCount = 0;
      TimeSpan waitTime = TimeSpan.Zero;
      do {
        DateTime dtstart = DateTime.UtcNow;
        try {
          List<PlatformDataAccess.DeviceInfo> devices = null;
          PlatformDataAccess.PlatformDataAccessClass.Instance.Clear();
          devices = PlatformDataAccess.PlatformDataAccessClass.Instance.GetDevices(_SiteServerId, 4, 0, int.MaxValue);
          deviceCount = devices.Count;
          if (deviceCount > 0) {
            List<PlatformDataAccess.DeviceInfo> tempDevices = null;
            List<string> deviceUdids = new List<string>();
            List<CommandQueueAccess.iOSCommand> iosCommands = new List<CommandQueueAccess.iOSCommand>();
            List<Selmelin.MDM.Service.APNSWebRef.DeviceInfo> _PolicyDeviceMagicTokenPairs = new List<Selmelin.MDM.Service.APNSWebRef.DeviceInfo>();

            tempDevices = new List<PlatformDataAccess.DeviceInfo>();
            // pi is the start index of the current chunk; workingSet counts chunks only for
            // logging.
            int pi = 0;
            int devicesProcessed = 0;
            int workingSet = 0;
            do {
              Log(LogLevel.Debug, "PolicyEval: Have {0} devices to process, working on chunk {1}", deviceCount, workingSet);
              // A stop seen here ends processing before the next chunk is taken.
              if (_PolicyQueryStopEvent.WaitOne(0, false)) break;
              // Math.Min trims the last chunk: 250 devices with a block size of 100 give chunks of
              // 100, 100 and 50, starting at 0, 100 and 200.
              tempDevices = devices.GetRange(pi, Math.Min(_PolicyGetBlockSize, devices.Count - pi));
              foreach (PlatformDataAccess.DeviceInfo tempDevice in tempDevices)
              {
                Log(LogLevel.Debug, "PolicyEval: Processing device {0}", tempDevice.Udid);
                // This break leaves only the device loop, so the commands already gathered for
                // this chunk are still queued and pushed below.
                if (_PolicyQueryStopEvent.WaitOne(0, false)) break;
                  List<iOSCommand> iOSProfileCommandList = _iOSProfileEvaluation.CreateProfileCommandsForDevice(tempDevice);
                  iosCommands.AddRange(iOSProfileCommandList);
                  Log(LogLevel.Debug, "PolicyEval: Generated {0} commands for device {1} (commandlist contains {2} commands total)", iOSProfileCommandList.Count, tempDevice.Udid, iosCommands.Count);
                  // Devices with no new commands are neither cleared of inventory commands nor
                  // pushed.
                  if (iOSProfileCommandList.Count > 0)
                  {
                    deviceUdids.Add(tempDevice.Udid);
                    Selmelin.MDM.Service.APNSWebRef.DeviceInfo deviceMagicTokenPair = new Selmelin.MDM.Service.APNSWebRef.DeviceInfo();
                    deviceMagicTokenPair.Udid = tempDevice.Udid;
                    deviceMagicTokenPair.Magic = tempDevice.MdmMagic;
                    deviceMagicTokenPair.Token = tempDevice.MdmToken;
                    _PolicyDeviceMagicTokenPairs.Add(deviceMagicTokenPair);
                  }
                devicesProcessed++;
              }
              Log(LogLevel.Debug, "PolicyEval: Done processing devices for chunk {0}.  {1} devices processed so far", workingSet, devicesProcessed);
              workingSet++;
              // The push comes after queueing, so a device that checks in at once finds its
              // commands waiting.
              if (iosCommands.Count > 0)
              {
                if (deviceUdids.Count > 0)
                  CommandQueueAccessClass.Instance.DeleteQueuedInventoryCommands(deviceUdids);

                if (iosCommands.Count > 0)
                  CommandQueueAccessClass.Instance.Queue_Commands(iosCommands);

                if (_PolicyDeviceMagicTokenPairs.Count > 0)
                  APNS_Push_Devices(_PolicyDeviceMagicTokenPairs);
                // clear lists
                deviceUdids.Clear();
                // Clearing after each chunk keeps one chunk's commands and devices from being sent
                // again with the next.
                iosCommands.Clear();
                _PolicyDeviceMagicTokenPairs.Clear();
              }
              if (_PolicyQueryStopEvent.WaitOne(0, false)) break;
              Log(LogLevel.Debug, "PolicyEval: {0} {1} {2} {3}", workingSet, _PolicyGetBlockSize, deviceCount, workingSet * _PolicyGetBlockSize > deviceCount);
              pi += _PolicyGetBlockSize;
            } while (pi < devices.Count);
            Log(LogLevel.Debug, "PolicyEval: Done processing chunks");
          }
        }
        catch (Exception e) {
          LogException(LogLevel.Error, "PolicyThread: encountered an exception.", e);
        }
        // The thread waits only for what remains of the poll interval: with 60 seconds and a 45
        // second pass it waits 15 seconds, while a 70 second pass waits zero and logs a warning.
        TimeSpan dtused = DateTime.UtcNow - dtstart;
        if (dtused < _PolicyPollInterval) {
          waitTime = _PolicyPollInterval - dtused;
          Log(LogLevel.Debug, "PolicyThread Polling: Execution [{0} ms] : Wait [{1} ms] : PollInterval [{2} ms].", dtused.TotalMilliseconds, waitTime.TotalMilliseconds, _PolicyPollInterval.TotalMilliseconds);
        }
        else {
          // With zero wait the loop condition only checks the stop event, and the next poll starts
          // at once.
          waitTime = TimeSpan.Zero;
          Log(LogLevel.Warn, "PolicyThread Polling: Execution [{0} ms] : Wait [{1} ms] : PollInterval [{2} ms].", dtused.TotalMilliseconds, waitTime.TotalMilliseconds, _PolicyPollInterval.TotalMilliseconds);
        }
      } while (!_PolicyQueryStopEvent.WaitOne(waitTime, false));
      Log(LogLevel.Info, "PolicyThread: Stopping.");
    }

    /// <summary>
    /// Resetting the event lets the manager start again after a Stop; each call starts a new worker
    /// thread.
    /// </summary>
    public bool Start() {

      Log(LogLevel.Info, "Service starting Policy thread manager as [{0}].", WindowsIdentity.GetCurrent().Name);
      _PolicyQueryStopEvent.Reset();
      _PolicyInternalThread = new Thread(new ThreadStart(ThreadCallBack));
      _PolicyInternalThread.Name = "PolicyThreadManagerThread";
      _PolicyInternalThread.Start();
      return true;
    }

    /// <summary>
    /// The worker may still be in a device or web call after this, so Stopped is what waits for it.
    /// </summary>
    public bool Stop() {
      Log(LogLevel.Info, "Service stopping Policy thread manager as [{0}].", WindowsIdentity.GetCurrent().Name);
      _PolicyQueryStopEvent.Set();
      return true;
    }

    /// <summary>
    /// Waits up to the thread timeout for the worker to exit; on timeout or exception the thread
    /// reference is dropped anyway and true is still returned.
    /// </summary>
    public bool Stopped() {
      try {
        if (_PolicyInternalThread != null) {
          if (_PolicyInternalThread.Join(_PolicyThreadTimeout)) {
            Log(LogLevel.Info, "Service stoppped Policy thread manager as [{0}].", WindowsIdentity.GetCurrent().Name);
          }
          else {
            Log(LogLevel.Error, "Service timeout [{0} ms] waiting for stoppped Policy thread manager as [{1}].", _PolicyThreadTimeout.TotalMilliseconds, WindowsIdentity.GetCurrent().Name);
          }
        }
      }
      catch { }
      _PolicyInternalThread = null;
      return true;
    }

    internal static void Log(LogLevel level, string message, params object[] args) {
      if (PolicyLogger != null)
        PolicyLogger.Log(level, message, args);
    }

    internal static void LogException(LogLevel level, string message, Exception exception) {
      if (PolicyLogger != null)
        PolicyLogger.LogException(level, message, exception);
    }

    /// <summary>
    /// Sends one push request for the whole chunk. Failures are only logged, so commands already
    /// queued stay queued.
    /// </summary>
    private void APNS_Push_Devices(List<Selmelin.MDM.Service.APNSWebRef.DeviceInfo> apnsList) {

      TimeSpan dtused = TimeSpan.Zero;
      DateTime time1 = DateTime.Now;
      DateTime time2 = DateTime.Now;

      try {
        _APNSWebService.Timeout = Convert.ToInt32(_APNSWebServiceTimeout.TotalMilliseconds);
        _APNSWebService.Credentials = CredentialCache.DefaultCredentials;
        time1 = DateTime.Now;
        int pushedDevices = _APNSWebService.PushDevices(_SiteServerId, apnsList.ToArray());
        time2 = DateTime.Now;
        dtused = time2 - time1;
        // A negative result is an error code; a count short of the list, such as 8 of 10, means 2
        // devices failed.
        if (pushedDevices < 0) {
          Log(LogLevel.Error, "PolicyThread : WS APNS.SendMDMPush() failed with error code {0}.", pushedDevices);
        }
        else if (pushedDevices < apnsList.Count) {
          Log(LogLevel.Error, "PolicyThread : WS APNS.SendMDMPush() failed for {0} of {1} devices.", (apnsList.Count - pushedDevices), apnsList.Count);
        }
        else {
          Log(LogLevel.Debug, "PolicyThread : WS APNS.SendMDMPush() succeeded for {0} devices.", pushedDevices);
        }
      }
      catch (Exception e) {
        LogException(LogLevel.Error, "PolicyThread : WS APNS.SendMDMPush() exception.", e);
      }
      // dtused stays zero when the call throws.
      Log(LogLevel.Trace, "APNS_Push_Devices() Time: {0} ms", dtused.TotalMilliseconds);
    }
  }
}
