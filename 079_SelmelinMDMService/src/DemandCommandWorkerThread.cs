/*
 * Carries out one on-demand device management request on a thread-pool thread, then signals a
 * shared event. ThreadCallBack picks one of two ProcessRequest overloads from the request's
 * runtime type. The DemandCommand overload works only with Apple devices and is keyed by strings.
 * The DemandCommand_2 overload loads the device by id and branches on an integer platform and
 * command id. Android requests become a single C2dmCommand sent to a message queue held by
 * DemandCommandThreadManager. Apple requests become iOSCommand records that replace queued
 * commands of the same kind, followed by a push through the APNS web service;
 * _iOSProfileEvaluation is created by the DemandCommand path and by the DemandCommand_2 POLICY
 * branch, and read by both POLICY branches.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.ServiceProcess;
using System.Data;
using System.Security.Cryptography;
using System.Messaging;
using System.Web;
using NLog;
using SolraNor;
using EvdeVio;
using EvdeVio.Command;
using PlatformDataAccess;
using Selmelin.CommandClassLibrary;
using CommandQueueAccess;

namespace Selmelin.MDM.Service
{
    /// <summary>
    /// Each instance carries one thread id, one done event and one APNS proxy, and all its state
    /// lives in instance fields.
    /// </summary>
    class DemandCommandWorkerThread
    {
        /// <summary>
        /// Used only in log messages, to tell the output of one worker from another's.
        /// </summary>
        int _ThreadId;
        /// <summary>
        /// Passed as the first argument of every PushDevice call, alongside the device's push item.
        /// </summary>
        string _SiteServerId = string.Empty;
        /// <summary>
        /// Set exactly once per callback, in the finally block of ThreadCallBack, so whoever waits
        /// on it is released even when processing throws.
        /// </summary>
        System.Threading.AutoResetEvent _JobDoneEvent;
        object _WorkItem;
        /// <summary>
        /// Read once from application settings. It is converted to whole milliseconds because the
        /// proxy's Timeout property is an int; for example, 30 seconds becomes 30000.
        /// </summary>
        TimeSpan _APNSWebServiceTimeout;

        /// <summary>
        /// Assigned a new instance at the start of every ProcessRequest(DemandCommand) call,
        /// together with a fresh data access object; the POLICY branches read it from here.
        /// </summary>
        ProfileEvaluation _iOSProfileEvaluation;

        /// <summary>
        /// The proxy is built here with the configured timeout and DefaultCredentials, so web
        /// service calls authenticate as the Windows identity the service process runs under.
        /// </summary>
        public DemandCommandWorkerThread(int threadId, System.Threading.AutoResetEvent jobDoneEvent, object workitem, string siteServerId)
        {
            this._ThreadId = threadId;
            this._SiteServerId = siteServerId;
            this._JobDoneEvent = jobDoneEvent;
            this._WorkItem = workitem;
            _APNSWebServiceTimeout = Selmelin.MDM.Service.Properties.Settings.Default.APNSWebServiceTimeout;

            _APNSWebService = new Selmelin.MDM.Service.APNSWebRef.APNSWS();
            _APNSWebService.Timeout = System.Convert.ToInt32(_APNSWebServiceTimeout.TotalMilliseconds);
            _APNSWebService.Credentials = System.Net.CredentialCache.DefaultCredentials;
        }

        /// <summary>
        /// Returns the ThreadPool's answer on whether the callback was queued. The callback
        /// receives the workitem argument passed here, not the one given to the constructor. If
        /// queuing fails, ThreadCallBack never runs and the done event is not set by this call.
        /// </summary>
        public bool Start(object workitem)
        {
            return System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.ThreadCallBack), workitem);
        }

        /// <summary>
        /// Dispatches on the runtime type of the request. A null request, or an object of any other
        /// type, matches neither branch; it is skipped silently, but the done event is still set.
        /// </summary>
        void ThreadCallBack(object commandrequest)
        {
            DemandCommandThreadManager.Log(LogLevel.Debug, "ThreadCallBack().");
            try
            {
                if (commandrequest is DemandCommand)
                    ProcessRequest(commandrequest as DemandCommand);
                else if (commandrequest is DemandCommand_2)
                    ProcessRequest(commandrequest as DemandCommand_2);
            }
            catch (Exception ex)
            {
                // Exceptions are logged here and not rethrown, because an unhandled exception on a
                // thread-pool thread would end the whole service process.
                DemandCommandThreadManager.LogException(NLog.LogLevel.Error, string.Format("DemandCommandWorkerThread [{0}] encountered an exception.", _ThreadId), ex);
            }
            finally
            {
                DemandCommandThreadManager.Log(LogLevel.Debug, "DemandCommandWorkerThread [{0}] completed.", _ThreadId);
                // The event is set in finally so the waiting side is signalled on success, on a
                // handled failure and on an unknown request type alike.
                _JobDoneEvent.Set();
            }
        }

        /// <summary>
        /// Works from the numeric PlatformType and CommandId, compared against enum values cast to
        /// int. Device details come from the database record rather than from the request.
        /// </summary>
        void ProcessRequest(DemandCommand_2 commandrequest)
        {
            DemandCommandThreadManager.Log(LogLevel.Debug, "ProcessRequest(DemandCommand_2).");
            // This one record supplies the agent token for Android. For Apple it supplies Udid,
            // MdmToken, MdmMagic and UnlockToken.
            DeviceInfo device = PlatformDataAccessClass.Instance.GetDeviceByDeviceId(commandrequest.DeviceId);
            switch (commandrequest.PlatformType)
            {
                case (int)PlatformType.ePlatformType.ANDROID:
                    {
                        // It stays null when no case builds a message, for example UNMANAGE with
                        // zero rows changed or an unlisted command id; nothing is sent then.
                        C2dmCommand c2dmCommand = null;
                        string idToken = device.AgentToken;
                        string athenaCommand = string.Empty;
                        string athenaCommandArgs = string.Empty;

                        // Each case pairs a command name, taken from the AthenaCommandType member
                        // name by ToString, with an argument string. For WIPE that gives the name
                        // "policy_wipe" and the arguments "policy wipe".
                        switch (commandrequest.CommandId)
                        {
                            case (int)DemandCommandType.eDemandCommandType.WIPE:
                                athenaCommand = PlatformDataAccess.AthenaCommandType.policy_wipe.ToString();
                                athenaCommandArgs = "policy wipe";
                                c2dmCommand = new C2dmCommand(device.DeviceId, idToken, athenaCommand, athenaCommandArgs, null);
                                break;
                            case (int)DemandCommandType.eDemandCommandType.LOCK:
                                athenaCommand = PlatformDataAccess.AthenaCommandType.policy_lock.ToString();
                                athenaCommandArgs = "policy lock";
                                c2dmCommand = new C2dmCommand(device.DeviceId, idToken, athenaCommand, athenaCommandArgs, null);
                                break;
                            case (int)DemandCommandType.eDemandCommandType.REMOVE_PASSCODE:
                                athenaCommand = PlatformDataAccess.AthenaCommandType.policy.ToString();
                                athenaCommandArgs = "policy pass";
                                c2dmCommand = new C2dmCommand(device.DeviceId, idToken, athenaCommand, athenaCommandArgs, null);
                                break;
                            case (int)DemandCommandType.eDemandCommandType.CHANGE_PASSCODE:
                                {
                                    athenaCommand = PlatformDataAccess.AthenaCommandType.policy.ToString();
                                    athenaCommandArgs = "policy pass";
                                    // Only the first element of Args is used, appended after a
                                    // single space. For example, Args of {"1234"} gives "policy
                                    // pass 1234". Null or empty Args leaves plain "policy pass",
                                    // the same string REMOVE_PASSCODE sends.
                                    if (commandrequest.Args != null && commandrequest.Args.Length > 0)
                                        athenaCommandArgs = athenaCommandArgs + " " + commandrequest.Args[0];
                                    c2dmCommand = new C2dmCommand(device.DeviceId, idToken, athenaCommand, athenaCommandArgs, null);
                                }
                                break;
                            case (int)DemandCommandType.eDemandCommandType.INVENTORY:
                                {
                                    athenaCommand = PlatformDataAccess.AthenaCommandType.collector.ToString();
                                    // The settings value is inserted verbatim after "collector
                                    // sample ". A setting of "a b" yields the arguments "collector
                                    // sample a b".
                                    string invOps = Selmelin.MDM.Service.Properties.Settings.Default.AndroidInventoryOperationsList;
                                    athenaCommandArgs = string.Format("collector sample {0}", invOps);
                                    c2dmCommand = new C2dmCommand(device.DeviceId, idToken, athenaCommand, athenaCommandArgs, null);
                                }
                                break;
                            case (int)DemandCommandType.eDemandCommandType.POLICY:
                                {
                                    athenaCommand = PlatformDataAccess.AthenaCommandType.updater.ToString();
                                    athenaCommandArgs = "updater poll";
                                    c2dmCommand = new C2dmCommand(device.DeviceId, idToken, athenaCommand, athenaCommandArgs, null);
                                }
                                break;
                            case (int)DemandCommandType.eDemandCommandType.UNMANAGE:
                                {
                                    athenaCommand = PlatformDataAccess.AthenaCommandType.unmanage.ToString();
                                    // The database is updated first. The message is built only
                                    // when the update reports at least one affected row, so a
                                    // zero-row result sends nothing.
                                    int rowsAffected = PlatformDataAccess.PlatformDataAccessClass.Instance.SetDeviceUnmanaged(device.DeviceId);
                                    if (rowsAffected > 0)
                                    {
                                        athenaCommandArgs = "updater poll";
                                        c2dmCommand = new C2dmCommand(device.DeviceId, idToken, athenaCommand, athenaCommandArgs, null);
                                    }
                                }
                                break;
                            case (int)DemandCommandType.eDemandCommandType.POKE:
                                {
                                    // POKE makes no database change; it only sends an updater poll
                                    // message to the agent.
                                    athenaCommand = PlatformDataAccess.AthenaCommandType.updater.ToString();
                                    athenaCommandArgs = "updater poll";
                                    c2dmCommand = new C2dmCommand(device.DeviceId, idToken, athenaCommand, athenaCommandArgs, null);
                                }
                                break;
                        }

                        try
                        {
                            // The queue object is a static member of DemandCommandThreadManager
                            // shared by every worker. A send failure is logged here and not
                            // retried.
                            if (c2dmCommand != null)
                                DemandCommandThreadManager._mq_C2dmCommand.Send(c2dmCommand);
                        }
                        catch (Exception ex)
                        {
                            // The auth token slot in this log line is filled with a fixed mask
                            // instead of a value.
                            DemandCommandThreadManager.LogException(LogLevel.Error, string.Format("C2dmCommand.Send( DeviceRegistrationId[ {0} ], CollapseKey[ {1} ], Payload[ {2}], AuthToken[ {3} ]) : Exception.", c2dmCommand.DeviceRegistrationId, c2dmCommand.CollapseKey, c2dmCommand.Payload, "***"), ex);
                        }
                    }
                    break;
                case (int)PlatformType.ePlatformType.APPLE:
                    {
                        // type and subType pick which commands already queued for this device are
                        // deleted before the new list is queued.
                        string type = string.Empty;
                        string subType = string.Empty;

                        iOSCommand cmd = null;
                        List<iOSCommand> cmdlist = new List<iOSCommand>();

                        // Pushing is decided apart from queuing. UNMANAGE can push with nothing
                        // queued, and an empty list never triggers a delete.
                        bool sendpush = false;

                        switch (commandrequest.CommandId)
                        {
                            case (int)DemandCommandType.eDemandCommandType.WIPE:
                                {
                                    // Priorities give each command kind a distinct number: 10 for
                                    // wipe, 20 for lock, 30 for passcode removal and 41 to 47 for
                                    // inventory items. How those numbers order delivery is up to
                                    // the command queue.
                                    cmd = new iOSCommand();
                                    EraseDeviceCommand erasedevicecommand = new EraseDeviceCommand();
                                    cmd.CommandId = erasedevicecommand.CommandUUID;
                                    cmd.Command = erasedevicecommand.GetXmlString();
                                    cmd.DeviceId = device.Udid;

                                    // These are the same resource strings written onto the
                                    // command. The delete before queuing therefore targets earlier
                                    // pending wipes of the same type and subtype.
                                    type = Selmelin.MDM.Service.Properties.Resources.CmdType_RealTime;
                                    subType = Selmelin.MDM.Service.Properties.Resources.CmdSubType_Wipe;

                                    cmd.CommandType = Selmelin.MDM.Service.Properties.Resources.CmdType_RealTime;
                                    cmd.CommandSubType = Selmelin.MDM.Service.Properties.Resources.CmdSubType_Wipe;
                                    cmd.Priority = 10;
                                    cmdlist.Add(cmd);

                                    sendpush = true;
                                }
                                break;
                            case (int)DemandCommandType.eDemandCommandType.LOCK:
                                {
                                    cmd = new iOSCommand();
                                    DeviceLockCommand devicelockcommand = new DeviceLockCommand();
                                    cmd.CommandId = devicelockcommand.CommandUUID;
                                    cmd.Command = devicelockcommand.GetXmlString();
                                    cmd.DeviceId = device.Udid;

                                    type = Selmelin.MDM.Service.Properties.Resources.CmdType_RealTime;
                                    subType = Selmelin.MDM.Service.Properties.Resources.CmdSubType_Lock;

                                    cmd.CommandType = Selmelin.MDM.Service.Properties.Resources.CmdType_RealTime;
                                    cmd.CommandSubType = Selmelin.MDM.Service.Properties.Resources.CmdSubType_Lock;
                                    cmd.Priority = 20;
                                    cmdlist.Add(cmd);

                                    sendpush = true;
                                }
                                break;
                            case (int)DemandCommandType.eDemandCommandType.REMOVE_PASSCODE:
                                {
                                    cmd = new iOSCommand();
                                    ClearPasscodeCommand clearpasscodecommand = new ClearPasscodeCommand();
                                    // The unlock token comes from the stored device record and is
                                    // embedded in the command XML.
                                    clearpasscodecommand.UnlockToken = device.UnlockToken;
                                    cmd.CommandId = clearpasscodecommand.CommandUUID;
                                    cmd.Command = clearpasscodecommand.GetXmlString();
                                    cmd.DeviceId = device.Udid;

                                    type = Selmelin.MDM.Service.Properties.Resources.CmdType_RealTime;
                                    subType = Selmelin.MDM.Service.Properties.Resources.CmdSubType_RemovePasscode;

                                    cmd.CommandType = Selmelin.MDM.Service.Properties.Resources.CmdType_RealTime;
                                    cmd.CommandSubType = Selmelin.MDM.Service.Properties.Resources.CmdSubType_RemovePasscode;
                                    cmd.Priority = 30;
                                    cmdlist.Add(cmd);

                                    sendpush = true;
                                }
                                break;
                            case (int)DemandCommandType.eDemandCommandType.INVENTORY:
                                {
                                    // The subtype is empty here, so the later delete is called
                                    // with the inventory type and an empty subtype. The list
                                    // normally holds seven commands, or fewer if building them
                                    // threw.
                                    type = Selmelin.MDM.Service.Properties.Resources.CmdType_Inventory;
                                    subType = string.Empty;
                                    cmdlist = CreateInventoryCommandsForDevice(device.Udid);
                                    if (cmdlist.Count > 0)
                                        sendpush = true;
                                }
                                break;
                            case (int)DemandCommandType.eDemandCommandType.POLICY:
                                {
                                    type = Selmelin.MDM.Service.Properties.Resources.CmdType_Policy;
                                    subType = string.Empty;
                                    // A null result is treated the same as an empty list: nothing
                                    // is queued and no push is sent.
                                    _iOSProfileEvaluation = new ProfileEvaluation(DemandCommandThreadManager.DemandLogger);
                                    _iOSProfileEvaluation.DataAccess = PlatformDataAccessClass.NewDataAccessClass();
                                    List<iOSCommand> pcList = _iOSProfileEvaluation.CreateProfileCommandsForDevice(device.Udid);
                                    if (pcList != null)
                                    {
                                        DemandCommandThreadManager.Log(LogLevel.Debug, "ProfileCommand.Count: {0}", pcList.Count);
                                        cmdlist.AddRange(pcList);
                                    }
                                    if (cmdlist.Count > 0)
                                    {
                                        // When profile commands exist, queued post-policy
                                        // inventory commands for the device are removed first.
                                        // Then the general delete for the policy type runs before
                                        // queuing.
                                        CommandQueueAccess.CommandQueueAccessClass.Instance.DeleteQueuedCommands(device.Udid, Selmelin.MDM.Service.Properties.Resources.CmdType_PostPolicyInventory, string.Empty);
                                        sendpush = true;
                                    }
                                }
                                break;
                            case (int)DemandCommandType.eDemandCommandType.UNMANAGE:
                                {
                                    // Apple UNMANAGE queues nothing. It pushes only when the
                                    // database update changed a row and the device has a non-empty
                                    // MdmMagic, which the push item carries.
                                    int rowsAffected = PlatformDataAccess.PlatformDataAccessClass.Instance.SetDeviceUnmanaged(device.DeviceId);
                                    if (rowsAffected > 0 && !string.IsNullOrEmpty(device.MdmMagic))
                                        sendpush = true;
                                }
                                break;
                            // These ids, and any unlisted one, leave cmdlist empty and sendpush
                            // false, so neither queuing nor a push happens.
                            case (int)DemandCommandType.eDemandCommandType.CHANGE_PASSCODE:
                            case (int)DemandCommandType.eDemandCommandType.POKE:
                            case (int)DemandCommandType.eDemandCommandType.DELETE_ALL:
                            default:
                                break;
                        }
                        try
                        {
                            // Old commands are deleted, new ones queued, and only then is the push
                            // sent. When the woken device checks in, the new commands are already
                            // waiting.
                            if (cmdlist.Count > 0)
                            {
                                CommandQueueAccess.CommandQueueAccessClass.Instance.DeleteQueuedCommands(device.Udid, type, subType);
                                queue(cmdlist);
                            }
                            if (sendpush)
                            {
                                // The push item is built from the stored device record: Udid,
                                // MdmToken and MdmMagic.
                                Selmelin.MDM.Service.APNSWebRef.DeviceInfo pushItem = new Selmelin.MDM.Service.APNSWebRef.DeviceInfo();
                                pushItem.Udid = device.Udid;
                                pushItem.Token = device.MdmToken;
                                pushItem.Magic = device.MdmMagic;

                                push(pushItem);
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception from delete, queue or push ends the Apple branch here.
                            // Commands queued before a push failure stay queued.
                            DemandCommandThreadManager.LogException(LogLevel.Error, string.Format("ProcessRequest(): PlatformType: {0} : Exception.", commandrequest.PlatformType), ex);
                        }
                    }
                    break;
                case (int)PlatformType.ePlatformType.BLACKBERRY:
                    {
                        switch (commandrequest.CommandId)
                        {
                            case (int)DemandCommandType.eDemandCommandType.WIPE:
                                break;
                            case (int)DemandCommandType.eDemandCommandType.LOCK:
                                break;
                            case (int)DemandCommandType.eDemandCommandType.REMOVE_PASSCODE:
                                break;
                            case (int)DemandCommandType.eDemandCommandType.CHANGE_PASSCODE:
                                break;
                            case (int)DemandCommandType.eDemandCommandType.INVENTORY:
                                break;
                            case (int)DemandCommandType.eDemandCommandType.POLICY:
                                break;
                            case (int)DemandCommandType.eDemandCommandType.UNMANAGE:
                                break;
                            case (int)DemandCommandType.eDemandCommandType.POKE:
                                break;
                            case (int)DemandCommandType.eDemandCommandType.DELETE_ALL:
                                break;
                        }
                    }
                    break;
                default:
                    // An unrecognised platform value is only logged; nothing is queued or sent.
                    DemandCommandThreadManager.Log(NLog.LogLevel.Error, "ProcessRequest(): Unknown PlatformType: {0}", commandrequest.PlatformType);
                    break;
            }
            return;
        }

        /// <summary>
        /// Works from the string fields CommandType and CommandSubType, which are upper-cased
        /// before matching so any letter case selects the same branch. UDID, Token and Magic come
        /// from the request itself; the database is read only for REMOVEPASSCODE and UNMANAGE.
        /// </summary>
        void ProcessRequest(DemandCommand commandrequest)
        {
            DemandCommandThreadManager.Log(LogLevel.Debug, "ProcessRequest(DemandCommand).");
            DemandCommand request = commandrequest;
            PlatformDataAccess.DeviceInfo device = null;
            List<iOSCommand> cmdlist = new List<iOSCommand>();
            bool sendpush = false;
            // A fresh evaluator with its own data access object is created on every call and kept
            // in the field, where the POLICY branches read it.
            _iOSProfileEvaluation = new ProfileEvaluation(DemandCommandThreadManager.DemandLogger);
            _iOSProfileEvaluation.DataAccess = PlatformDataAccessClass.NewDataAccessClass();
            // Logs the Windows identity the thread runs under, which is also the identity
            // DefaultCredentials presents to the APNS web service.
            DemandCommandThreadManager.Log(LogLevel.Debug, "DemandCommandWorkerThread [{0}] starting as [{1}].", _ThreadId, System.Security.Principal.WindowsIdentity.GetCurrent().Name);

            // This placeholder is replaced by each case that builds a command. The INVENTORY
            // branch with an empty subtype replaces the whole list instead.
            iOSCommand cmd = new iOSCommand();
            switch (request.CommandType.ToUpper())
            {
                case "REALTIME":
                    // Only WIPE, LOCK and REMOVEPASSCODE are handled. Any other realtime subtype
                    // leaves the list empty and sends no push.
                    switch (request.CommandSubType.ToUpper())
                    {
                        case "WIPE":
                            {
                                cmd = new iOSCommand();
                                EraseDeviceCommand erasedevicecommand = new EraseDeviceCommand();
                                cmd.CommandId = erasedevicecommand.CommandUUID;
                                cmd.Command = erasedevicecommand.GetXmlString();
                                cmd.DeviceId = request.UDID;
                                // Type and subtype are stored upper-cased on the command, whatever
                                // case the request used.
                                cmd.CommandType = request.CommandType.ToUpper();
                                cmd.CommandSubType = request.CommandSubType.ToUpper();

                                cmd.Priority = 10;
                                cmdlist.Add(cmd);
                                sendpush = true;
                            }
                            break;
                        case "LOCK":
                            {
                                cmd = new iOSCommand();
                                DeviceLockCommand devicelockcommand = new DeviceLockCommand();
                                cmd.CommandId = devicelockcommand.CommandUUID;
                                cmd.Command = devicelockcommand.GetXmlString();
                                cmd.DeviceId = request.UDID;
                                cmd.CommandType = request.CommandType.ToUpper();
                                cmd.CommandSubType = request.CommandSubType.ToUpper();

                                cmd.Priority = 20;
                                cmdlist.Add(cmd);
                                sendpush = true;
                            }
                            break;
                        case "REMOVEPASSCODE":
                            {
                                cmd = new iOSCommand();
                                ClearPasscodeCommand clearpasscodecommand = new ClearPasscodeCommand();
                                // The token from the request is applied first, then replaced by
                                // the stored device token whenever the UDID lookup finds a device.
                                // The stored value therefore wins when both exist.
                                if (request.UnlockToken.Length > 0)
                                    clearpasscodecommand.UnlockToken = request.UnlockToken;
                                device = PlatformDataAccess.PlatformDataAccessClass.Instance.GetDeviceByUdId(commandrequest.UDID);
                                if (device != null)
                                    clearpasscodecommand.UnlockToken = device.UnlockToken;
                                cmd.CommandId = clearpasscodecommand.CommandUUID;
                                cmd.Command = clearpasscodecommand.GetXmlString();
                                cmd.DeviceId = request.UDID;
                                cmd.CommandType = request.CommandType.ToUpper();
                                cmd.CommandSubType = request.CommandSubType.ToUpper();

                                cmd.Priority = 30;
                                cmdlist.Add(cmd);
                                sendpush = true;
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                case "INVENTORY":
                    // A null or empty subtype builds all seven inventory commands. Any other value
                    // asks for just the one named item.
                    if (string.IsNullOrEmpty(request.CommandSubType))
                        cmdlist = CreateInventoryCommandsForDevice(request.UDID);
                    else
                    {
                        cmd = CreateInventoryCommandForDevice(request.UDID, request.CommandSubType);
                        if (cmd != null)
                            cmdlist.Add(cmd);
                    }
                    // A push is sent whenever the list is non-empty, that is, whenever any
                    // inventory command was produced.
                    if (cmdlist.Count > 0)
                        sendpush = true;
                    break;

                case "POLICY":
                    // Same as the DemandCommand_2 POLICY branch, but keyed by the request's UDID
                    // instead of a stored record.
                    List<iOSCommand> pcList = _iOSProfileEvaluation.CreateProfileCommandsForDevice(request.UDID);
                    if (pcList != null)
                    {
                        DemandCommandThreadManager.Log(LogLevel.Debug, "ProfileCommand.Count: {0}", pcList.Count);
                        cmdlist.AddRange(pcList);
                    }
                    if (cmdlist.Count > 0)
                    {
                        CommandQueueAccess.CommandQueueAccessClass.Instance.DeleteQueuedCommands(request.UDID, Selmelin.MDM.Service.Properties.Resources.CmdType_PostPolicyInventory, string.Empty);
                        sendpush = true;
                    }
                    break;
                case "UNMANAGE":
                    // The device is looked up by UDID to get the DeviceId the update needs. The
                    // push also requires the request to carry a non-empty Magic.
                    device = PlatformDataAccess.PlatformDataAccessClass.Instance.GetDeviceByUdId(commandrequest.UDID);
                    if (device != null)
                    {
                        int rowsAffected = PlatformDataAccess.PlatformDataAccessClass.Instance.SetDeviceUnmanaged(device.DeviceId);
                        if (rowsAffected > 0 && !string.IsNullOrEmpty(commandrequest.Magic))
                            sendpush = true;
                    }
                    break;
                // POKE queues nothing and only wakes the device, so it checks in for whatever is
                // already queued.
                case "POKE":
                    sendpush = true;
                    break;
                case "DELETEALL":
                    // Removes every queued command for the device and sends no push.
                    CommandQueueAccess.CommandQueueAccessClass.Instance.DeleteAllCommandsForDevice(request.UDID);
                    break;
                default:
                    break;
            }
            if (cmdlist.Count > 0)
            {
                // The delete uses the request's own CommandType and CommandSubType strings, as
                // received and not upper-cased. For an INVENTORY request with no subtype, the
                // subtype passed is that null or empty value.
                CommandQueueAccess.CommandQueueAccessClass.Instance.DeleteQueuedCommands(request.UDID, request.CommandType, request.CommandSubType);
                queue(cmdlist);
            }
            if (sendpush)
            {
                // The push item is taken straight from the request's UDID, Token and Magic, with
                // no database lookup.
                Selmelin.MDM.Service.APNSWebRef.DeviceInfo pushItem = new Selmelin.MDM.Service.APNSWebRef.DeviceInfo();
                pushItem.Udid = request.UDID;
                pushItem.Token = request.Token;
                pushItem.Magic = request.Magic;

                push(pushItem);
            }
        }

        /// <summary>
        /// Hands the whole list to the command queue in a single call.
        /// </summary>
        void queue(List<iOSCommand> cmds)
        {
            CommandQueueAccess.CommandQueueAccessClass.Instance.Queue_Commands(cmds);
        }

        /// <summary>
        /// Created in the constructor and reused for every push this worker makes.
        /// </summary>
        Selmelin.MDM.Service.APNSWebRef.APNSWS _APNSWebService;
        /// <summary>
        /// Timeout and credentials are set again on every call, with the same values the
        /// constructor used. The integer result is only logged: negative is an error code, zero is
        /// a failure for this device, and positive is success. No exception is raised and the
        /// caller never sees the result.
        /// </summary>
        void push(Selmelin.MDM.Service.APNSWebRef.DeviceInfo pushItem)
        {
            _APNSWebService.Timeout = System.Convert.ToInt32(_APNSWebServiceTimeout.TotalMilliseconds);
            _APNSWebService.Credentials = System.Net.CredentialCache.DefaultCredentials;

            int pushRes = _APNSWebService.PushDevice(_SiteServerId, pushItem);
            if (pushRes < 0)
            {
                DemandCommandThreadManager.Log(LogLevel.Error, "DemandCommandWorkerThread : WS APNS.SendMDMPush() failed with error code {0}.", pushRes);
            }
            else if (pushRes == 0)
            {
                DemandCommandThreadManager.Log(LogLevel.Error, "DemandCommandWorkerThread : WS APNS.SendMDMPush() failed for device [{0}].", pushItem.Udid);
            }
            else
            {
                DemandCommandThreadManager.Log(LogLevel.Debug, "DemandCommandWorkerThread : WS APNS.SendMDMPush() succeeded for device [{0}].", pushItem.Udid);
            }
        }

        /// <summary>
        /// Matches the subtype without regard to case, but stores it on the command exactly as
        /// given; "deviceinformation" is saved in lower case. Each item gets the same priority it
        /// has in the full inventory list. An unknown subtype returns null.
        /// </summary>
        iOSCommand CreateInventoryCommandForDevice(string udid, string commandSubType)
        {
            iOSCommand cmd = new iOSCommand();
            
            try
            {
                cmd.DeviceId = udid;
                cmd.CommandType = Selmelin.MDM.Service.Properties.Resources.CmdType_Inventory;
                cmd.CommandSubType = commandSubType;

                // Call ToUpper directly on the subtype; callers reach here only with a non-empty
                // value.
                switch (commandSubType.ToUpper())
                {
                    case "PROFILELIST":
                        {
                            ProfileListCommand profilelistcommand = new ProfileListCommand();
                            cmd.CommandId = profilelistcommand.CommandUUID;
                            cmd.Command = profilelistcommand.GetXmlString();
                            cmd.Priority = 41;
                        }
                        break;
                    case "PROVISIONINGPROFILELIST":
                        {
                            ProvisioningProfileListCommand provisioningprofilelistcommand = new ProvisioningProfileListCommand();
                            cmd.CommandId = provisioningprofilelistcommand.CommandUUID;
                            cmd.Command = provisioningprofilelistcommand.GetXmlString();
                            cmd.Priority = 42;
                        }
                        break;
                    case "CERTIFICATELIST":
                        {
                            CertificateListCommand certificatelistcommand = new CertificateListCommand();
                            cmd.CommandId = certificatelistcommand.CommandUUID;
                            cmd.Command = certificatelistcommand.GetXmlString();
                            cmd.Priority = 43;
                        }
                        break;
                    case "DEVICEINFORMATION":
                        {
                            DeviceInformationCommand deviceinformationcommand = new DeviceInformationCommand();
                            // AllQueries is set the same way as in the full inventory list, so
                            // both paths build the same device information request.
                            deviceinformationcommand.AllQueries = true;
                            cmd.CommandId = deviceinformationcommand.CommandUUID;
                            cmd.Command = deviceinformationcommand.GetXmlString();
                            cmd.Priority = 44;
                        }
                        break;
                    case "INSTALLEDAPPLICATIONLIST":
                        {
                            InstalledApplicationListCommand installedapplicationlistcommand = new InstalledApplicationListCommand();
                            cmd.CommandId = installedapplicationlistcommand.CommandUUID;
                            cmd.Command = installedapplicationlistcommand.GetXmlString();
                            cmd.Priority = 45;
                        }
                        break;
                    case "RESTRICTIONS":
                        {
                            RestrictionsCommand restrictionscommand = new RestrictionsCommand();
                            // ProfileRestrictions is set just as in the full inventory list.
                            restrictionscommand.ProfileRestrictions = true;
                            cmd.CommandId = restrictionscommand.CommandUUID;
                            cmd.Command = restrictionscommand.GetXmlString();
                            cmd.Priority = 46;
                        }
                        break;
                    case "SECURITYINFO":
                        {
                            SecurityInfoCommand securityinfocommand = new SecurityInfoCommand();
                            cmd.CommandId = securityinfocommand.CommandUUID;
                            cmd.Command = securityinfocommand.GetXmlString();
                            cmd.Priority = 47;
                        }
                        break;
                    default:
                        cmd = null;
                        break;
                }
            }
            catch (Exception ex)
            {
                // After a logged exception, the command is returned in whatever state it had
                // reached.
                DemandCommandThreadManager.LogException(LogLevel.Error, "CreateInventoryCommandForDevice: encountered an exception.", ex);
            }
            return cmd;
        }

        /// <summary>
        /// Builds the seven inventory commands in a fixed order, with priorities 41 through 47; the
        /// initial capacity of 7 matches that count. If any step throws, the commands added before
        /// it are still returned, so callers can receive fewer than seven.
        /// </summary>
        List<iOSCommand> CreateInventoryCommandsForDevice(string udid)
        {
            List<iOSCommand> cmdlist = new List<iOSCommand>(7);
            iOSCommand cmd = null;
            try
            {
                cmd = new iOSCommand();
                ProfileListCommand profilelistcommand = new ProfileListCommand();
                cmd.CommandId = profilelistcommand.CommandUUID;
                cmd.Command = profilelistcommand.GetXmlString();
                cmd.DeviceId = udid;
                // Each full-inventory item gets its subtype from resource strings, while the
                // single-item path uses the caller's string.
                cmd.CommandType = Selmelin.MDM.Service.Properties.Resources.CmdType_Inventory;
                cmd.CommandSubType = Selmelin.MDM.Service.Properties.Resources.CmdSubType_ProfileList;
                cmd.Priority = 41;
                cmdlist.Add(cmd);
                
                cmd = new iOSCommand();
                ProvisioningProfileListCommand provisioningprofilelistcommand = new ProvisioningProfileListCommand();
                cmd.CommandId = provisioningprofilelistcommand.CommandUUID;
                cmd.Command = provisioningprofilelistcommand.GetXmlString();
                cmd.DeviceId = udid;
                cmd.CommandType = Selmelin.MDM.Service.Properties.Resources.CmdType_Inventory;
                cmd.CommandSubType = Selmelin.MDM.Service.Properties.Resources.CmdSubType_ProvisioningProfileList;
                cmd.Priority = 42;
                cmdlist.Add(cmd);

                cmd = new iOSCommand();
                CertificateListCommand certificatelistcommand = new CertificateListCommand();
                cmd.CommandId = certificatelistcommand.CommandUUID;
                cmd.Command = certificatelistcommand.GetXmlString();
                cmd.DeviceId = udid;
                cmd.CommandType = Selmelin.MDM.Service.Properties.Resources.CmdType_Inventory;
                cmd.CommandSubType = Selmelin.MDM.Service.Properties.Resources.CmdSubType_CertificateList;
                cmd.Priority = 43;
                cmdlist.Add(cmd);

                cmd = new iOSCommand();
                DeviceInformationCommand deviceinformationcommand = new DeviceInformationCommand();
                deviceinformationcommand.AllQueries = true;
                cmd.CommandId = deviceinformationcommand.CommandUUID;
                cmd.Command = deviceinformationcommand.GetXmlString();
                cmd.DeviceId = udid;
                cmd.CommandType = Selmelin.MDM.Service.Properties.Resources.CmdType_Inventory;
                cmd.CommandSubType = Selmelin.MDM.Service.Properties.Resources.CmdSubType_DeviceInformation;
                cmd.Priority = 44;
                cmdlist.Add(cmd);

                cmd = new iOSCommand();
                InstalledApplicationListCommand installedapplicationlistcommand = new InstalledApplicationListCommand();
                cmd.CommandId = installedapplicationlistcommand.CommandUUID;
                cmd.Command = installedapplicationlistcommand.GetXmlString();
                cmd.DeviceId = udid;
                cmd.CommandType = Selmelin.MDM.Service.Properties.Resources.CmdType_Inventory;
                cmd.CommandSubType = Selmelin.MDM.Service.Properties.Resources.CmdSubType_InstalledApplicationList;
                cmd.Priority = 45;
                cmdlist.Add(cmd);

                cmd = new iOSCommand();
                RestrictionsCommand restrictionscommand = new RestrictionsCommand();
                restrictionscommand.ProfileRestrictions = true;
                cmd.CommandId = restrictionscommand.CommandUUID;
                cmd.Command = restrictionscommand.GetXmlString();
                cmd.DeviceId = udid;
                cmd.CommandType = Selmelin.MDM.Service.Properties.Resources.CmdType_Inventory;
                cmd.CommandSubType = Selmelin.MDM.Service.Properties.Resources.CmdSubType_Restrictions;
                cmd.Priority = 46;
                cmdlist.Add(cmd);

                cmd = new iOSCommand();
                SecurityInfoCommand securityinfocommand = new SecurityInfoCommand();
                cmd.CommandId = securityinfocommand.CommandUUID;
                cmd.Command = securityinfocommand.GetXmlString();
                cmd.DeviceId = udid;
                cmd.CommandType = Selmelin.MDM.Service.Properties.Resources.CmdType_Inventory;
                cmd.CommandSubType = Selmelin.MDM.Service.Properties.Resources.CmdSubType_SecurityInfo;
                cmd.Priority = 47;
                cmdlist.Add(cmd);
            }
            catch (Exception ex)
            {
                // The exception is swallowed, and the partial list below is returned as the
                // result.
                DemandCommandThreadManager.LogException(LogLevel.Error, "CreateInventoryCommandsForDevice: encountered an exception.", ex);
            }
            return cmdlist;
        }
    }
}
