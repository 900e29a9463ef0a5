/*
 * Exposes a per-call WCF web service that lists and runs remote commands for managed mobile
 * devices. GetRightClickMenu looks a device up in O_MobileIdentity through GetDeviceInfo and
 * returns the menu entries its platform allows, each carrying a DEVICE_OPERATION number.
 * ExecuteRightClickMenu reads a JSON device id and operation number, looks the device up again,
 * resolves the command web service address and starts the matching asynchronous call on it.
 * UnmanageDevice maps an MDM token to a device id and routes an Unmanage request through
 * ExecuteRightClickMenu. Every step reports through LogToErrorFile, which filters by the
 * MCSDebugLevel app setting and writes to the Windows Application event log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using System.Web;
using System.Configuration;

using CyviVia.DataServices;
using System.Runtime.Serialization.Json;
using System.Security;
using System.IO;
using System.Data;
using System.Diagnostics;

namespace MobileCommandService
{
    /// <summary>
    /// PerCall gives each request a fresh instance, and the class keeps no instance state, so
    /// nothing carries over between requests.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    [ServiceContract]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class MobileCommandService
    {
        /// <summary>
        /// These are the integers stored in the PlatformType column; GetDeviceInfo casts the parsed
        /// number directly, so a stored number not listed here still becomes a DEVICE_TYPE value
        /// and reaches the default branches.
        /// </summary>
        private enum DEVICE_TYPE { reserved = 0, WinMobile = 1, Symbian = 2, Blackberry = 3, iPhone = 4, Android = 5, PalmWebOS = 6, WindowsPhone = 7 };

        /// <summary>
        /// Members are numbered 0 to 10 by position; that number is the operationId sent in menus
        /// and received back, and also the index into DemandCommandIds, so inserting or reordering
        /// members shifts both.
        /// </summary>
        private enum DEVICE_OPERATION
        {
            FORCE_CHECKIN = 0,				// Heartbeat
            GET_INVENTORY,				// Inventory Scan Now
            LOCK,						// Lock
            REMOVE_PASSCODE,			// Remove Device Lockout code
            UNMANAGE,					// Unmanage the device
            UPDATE_POLICIES,			// Update mobile client policies
            WIPE,						// Wipe the device
            RESET_PASSCODE,
            UNMANAGE_AND_PUSH,
            RESET_AGENT,                //Reset agent on device
            DELETE_ALL_COMMANDS         //Deletes all the commands queued for the device.
        }

        // The command id 060's Command takes for each DEVICE_OPERATION (060's AthenaCommandType,
        // the numbers the MDM service reads): check-in 9, inventory 4, lock 2, remove passcode 3,
        // unmanage 6, policies 5, wipe 1, reset passcode 3, unmanage and push 7, reset agent 8,
        // delete all 10.
        private static readonly int[] DemandCommandIds = { 9, 4, 2, 3, 6, 5, 1, 3, 7, 8, 10 };

        [WebGet(UriTemplate = "GetRightClickMenu?deviceId={deviceId}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract]
        public Dictionary<string, KeyValuePair<int, bool>> GetRightClickMenu(string deviceId)
        {
            LogToErrorFile("Starting GetRightClickMenu action.", DebugLevel.Debug);
            Dictionary<string, KeyValuePair<int, bool>> menu = null;
            DeviceInfo di = GetDeviceInfo(deviceId);
            if (di != null && di.IsRegistered)
            {
                LogToErrorFile("Device is Registered!", DebugLevel.Debug);
                DEVICE_TYPE nDeviceType = di.DeviceType;
                LogToErrorFile("got device type!" + nDeviceType.ToString(), DebugLevel.Debug);
                menu = new Dictionary<string, KeyValuePair<int, bool>>();
                if (menu != null)
                {
                    switch (nDeviceType)
                    {
                        // The seven iPhone entries each map to an operation that
                        // ExecuteRightClickMenu's iPhone switch handles.
                        case DEVICE_TYPE.iPhone:
                            menu.Add("ContextMenu_Wipe", new KeyValuePair<int, bool>((int)DEVICE_OPERATION.WIPE, true));
                            menu.Add("ContextMenu_Lock", new KeyValuePair<int, bool>((int)DEVICE_OPERATION.LOCK, false));
                            menu.Add("ContextMenu_Unlock", new KeyValuePair<int, bool>((int)DEVICE_OPERATION.REMOVE_PASSCODE, true));
                            menu.Add("ContextMenu_ScanNow", new KeyValuePair<int, bool>((int)DEVICE_OPERATION.GET_INVENTORY, false));
                            menu.Add("ContextMenu_ForceCheckin", new KeyValuePair<int, bool>((int)DEVICE_OPERATION.FORCE_CHECKIN, false));
                            menu.Add("ContextMenu_Unmanage", new KeyValuePair<int, bool>((int)DEVICE_OPERATION.UNMANAGE, true));
                            menu.Add("ContextMenu_UpdatePolicies", new KeyValuePair<int, bool>((int)DEVICE_OPERATION.UPDATE_POLICIES, true));
                            break;
                        // Android gets six entries and no check-in; every entry is later sent
                        // through CommandAsync using the id from DemandCommandIds.
                        case DEVICE_TYPE.Android:
                            menu.Add("ContextMenu_Wipe", new KeyValuePair<int, bool>((int)DEVICE_OPERATION.WIPE, true));
                            menu.Add("ContextMenu_Lock", new KeyValuePair<int, bool>((int)DEVICE_OPERATION.LOCK, false));
                            menu.Add("ContextMenu_ScanNow", new KeyValuePair<int, bool>((int)DEVICE_OPERATION.GET_INVENTORY, false));
                            menu.Add("ContextMenu_Unmanage", new KeyValuePair<int, bool>((int)DEVICE_OPERATION.UNMANAGE, true));
                            menu.Add("ContextMenu_UpdatePolicies", new KeyValuePair<int, bool>((int)DEVICE_OPERATION.UPDATE_POLICIES, true));
                            menu.Add("ContextMenu_RemovePasscode", new KeyValuePair<int, bool>((int)DEVICE_OPERATION.REMOVE_PASSCODE, true));
                            break;
                        default:
                            menu = null;
                            break;
                    }
                }
            }
            else
            {
                // The "Device Info fetched" field prints true when the lookup returned null, and
                // the registered field then reads "unknown".
                LogToErrorFile(string.Format("GetRightClickMenu: Device {0}: Device Info fetched:{1} | diRegistered:{2}",deviceId, (di == null),(di!=null?di.IsRegistered.ToString():"unknown")),DebugLevel.Informational);
            }
            return menu;
        }


        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Wrapped, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract]
        public void ExecuteRightClickMenu(Stream stream)
        {
            LogToErrorFile("Starting ExecuteRightClickMenu Action.", DebugLevel.Debug);
            try
            {
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(ExecuteRightClickMembers));
                ExecuteRightClickMembers obj = (ExecuteRightClickMembers)ser.ReadObject(stream);

                LogToErrorFile("Getting DeviceInfo ...", DebugLevel.Debug);


                DeviceInfo info = GetDeviceInfo(obj.deviceId);
                LogToErrorFile("Got Device info.  info==null:" + (info == null).ToString(), DebugLevel.Debug);
                // The address is taken from the app setting first, else from the device's stored
                // management server, else localhost.
                string url = System.Configuration.ConfigurationManager.AppSettings["DemandCommandWebServiceURL"] != null ? System.Configuration.ConfigurationManager.AppSettings["DemandCommandWebServiceURL"].ToString() : string.Empty;
                if (!string.IsNullOrEmpty(url))
                {
                    if (!url.EndsWith("/demandcommandws.asmx", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (!url.EndsWith("/"))
                        {
                            url += "/DemandCommandWS.asmx";
                        }
                        else
                        {
                            url += "DemandCommandWS.asmx";
                        }
                    }
                }
                else
                {
                    // get the core url from the device info.
                    if (info != null && !string.IsNullOrEmpty(info.MDMServer))
                    {
                        url = "http://" + info.MDMServer + "/mplocal/DemandCommandWS.asmx";
                    }
                    else
                    {
                        url = "http://localhost/mplocal/DemandCommandWS.asmx";
                    }

                }
                DemandCommandWS.DemandCommandWS demandCommandObj = new DemandCommandWS.DemandCommandWS();
                demandCommandObj.Url = url;
                LogToErrorFile("DemandCommandWS url is: " + demandCommandObj.Url, DebugLevel.Debug);
                if (info != null)
                {
                    LogToErrorFile("Info was not null.  Doing operation: " + obj.operationId, DebugLevel.Debug);
                    // The upper bound is the largest DEVICE_OPERATION value, 10, which is also the
                    // last index of DemandCommandIds, so the Android lookup below stays in range.
                    // Negative or larger ids are only logged as unknown.
                    if (obj.operationId >= 0 && obj.operationId <= (int)Enum.GetValues(typeof(DEVICE_OPERATION)).Cast<int>().Max())
                    {
                        DEVICE_OPERATION operation = (DEVICE_OPERATION)obj.operationId;
                        LogToErrorFile(string.Format("Operation is within parameters: DeviceType={2}: DeviceId={0} : OperationId={1}", info.DeviceId, obj.operationId, info.DeviceType), DebugLevel.Debug);
                        if (info.DeviceType.Equals(DEVICE_TYPE.iPhone))
                        {

                                // iPhone calls pass the stored UDID, token and magic; only
                                // REMOVE_PASSCODE adds the stored lockout code. RESET_PASSCODE,
                                // UNMANAGE_AND_PUSH, RESET_AGENT and DELETE_ALL_COMMANDS reach the
                                // default branch and send nothing.
                                switch (operation)
                                {
                                    case DEVICE_OPERATION.FORCE_CHECKIN:
                                        demandCommandObj.ForceDeviceCheckinAsync(info.UDID, info.Token, info.Magic);
                                        break;
                                    case DEVICE_OPERATION.GET_INVENTORY:
                                        demandCommandObj.GetInventoryAsync(info.UDID, string.Empty, info.Token, info.Magic);
                                        break;
                                    case DEVICE_OPERATION.LOCK:
                                        demandCommandObj.LockAsync(info.UDID, info.Token, info.Magic);
                                        break;
                                    case DEVICE_OPERATION.REMOVE_PASSCODE:
                                        demandCommandObj.RemovePasscodeAsync(info.UDID, info.Token, info.Magic, info.UnlockToken);
                                        break;
                                    case DEVICE_OPERATION.UNMANAGE:
                                        demandCommandObj.UnManageDeviceAsync(info.UDID, info.Token, info.Magic);
                                        break;
                                    case DEVICE_OPERATION.UPDATE_POLICIES:
                                        demandCommandObj.UpdatePoliciesAsync(info.UDID, info.Token, info.Magic);
                                        break;
                                    case DEVICE_OPERATION.WIPE:
                                        demandCommandObj.WipeAsync(info.UDID, info.Token, info.Magic);
                                        break;
                                    default:
                                        break;
                                }

                        }
                        if (info.DeviceType.Equals(DEVICE_TYPE.Android))
                        {
                            // Every in-range operation is translated for Android. Example:
                            // operationId 6 (WIPE) gives DemandCommandIds[6] = 1, so the call is
                            // CommandAsync(5, deviceId, 1, null).
                            demandCommandObj.CommandAsync((int)info.DeviceType, info.DeviceId, DemandCommandIds[obj.operationId], null);
                        }

                            // This runs once the call has merely been started, and also for device
                            // types that sent nothing.
                            LogToErrorFile("Successfully completed Async call for operation: " + operation, DebugLevel.Debug);
                    }
                    else
                    {
                        LogToErrorFile(string.Format("Operation ID {0} is unknown;", obj.operationId));
                    }
                }
                else
                {
                    LogToErrorFile("Device Information look up returned null: deviceid=" + obj.deviceId + " :: operationid=" + obj.operationId);
                }
            }
            catch (Exception ex)
            {
                LogToErrorFile("Exception occurred: " + ex.Message);
                throw;
            }
        }
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Wrapped, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract]
        public void UnmanageDevice(string mdmToken)
        {
            LogToErrorFile("Starting UnmanageDevice Action.", DebugLevel.Debug);
            // The device of the token (033 posts it once it has marked the device unmanaged) is
            // unmanaged through the command web service, as its context menu's Unmanage does.
            DataTable oList = DBProvider.GetDatabaseInstance().ExecuteDataTable("SELECT DeviceID FROM O_MobileIdentity WHERE MdmDeviceToken = ?", new object[] { mdmToken });
            if (oList != null && oList.Rows.Count == 1)
            {
                // Builds the same JSON body a client would post, so the unmanage goes through the
                // same lookup, address resolution and platform dispatch.
                MemoryStream request = new MemoryStream();
                new DataContractJsonSerializer(typeof(ExecuteRightClickMembers)).WriteObject(request,
                    new ExecuteRightClickMembers { deviceId = oList.Rows[0]["DeviceID"].ToString(), operationId = (int)DEVICE_OPERATION.UNMANAGE });
                // Writing leaves the stream at its end; rewinding lets ReadObject read the body
                // from the start instead of failing on an empty read.
                request.Position = 0;
                ExecuteRightClickMenu(request);
            }
            else
            {
                LogToErrorFile("UnmanageDevice: no single device holds the token.");
            }
        }

        /// <summary>
        /// Holds one O_MobileIdentity row as read by GetDeviceInfo; DeviceId is the lookup key
        /// copied from the caller.
        /// </summary>
        private class DeviceInfo
        {
            public string DeviceId { get; set; }
            public DEVICE_TYPE DeviceType { get; set; }
            public string Token { get; set; }
            public string UnlockToken { get; set; }
            public string Magic { get; set; }
            public string UDID { get; set; }
            public bool IsRegistered { get; set; }
            public string MDMServer { get; set; }
        }

        /// <summary>
        /// Returns a filled DeviceInfo only when exactly one row matches; no row, several rows or a
        /// null database instance give null. Columns are read with ToString, so database nulls
        /// become empty strings, and PlatformType must parse as an integer or a FormatException is
        /// thrown. Each catch level logs and rethrows, so the caller receives the original
        /// exception after it has been logged more than once.
        /// </summary>
        private DeviceInfo GetDeviceInfo(string id)
        {
            DeviceInfo oResult = new DeviceInfo();
            oResult.DeviceId = id;
            try
            {
                IDatabase database = DBProvider.GetDatabaseInstance();
                if (database != null)
                {
                    string sSQL = string.Empty;
                    try
                    {
                        sSQL = "SELECT MdmDeviceToken, MdmMagic, UDID, MdmLockoutCode, PlatformType, Registered, ManagmentServer FROM O_MobileIdentity WHERE DeviceID = ?";
                        DataTable oList = null;
                        try
                        {
                            oList = database.ExecuteDataTable(sSQL, new object[] { id });
                        }
                        catch (Exception ex)
                        {
                            LogToErrorFile("Error:" + ex.Message);
                            throw;
                        }
                        if (oList != null && oList.Rows.Count == 1)
                        {
                            oResult.Token = oList.Rows[0]["MdmDeviceToken"].ToString();
                            oResult.Magic = oList.Rows[0]["MdmMagic"].ToString();
                            oResult.UDID = oList.Rows[0]["UDID"].ToString();
                            oResult.UnlockToken = oList.Rows[0]["MdmLockoutCode"].ToString();
                            oResult.DeviceType = (DEVICE_TYPE)int.Parse(oList.Rows[0]["PlatformType"].ToString());
                            // Only the exact text "1" counts as registered; any other text,
                            // including an empty string from a null, reads as not registered.
                            oResult.IsRegistered = (oList.Rows[0]["Registered"].ToString().Equals("1") ? true : false);
                            oResult.MDMServer = oList.Rows[0]["ManagmentServer"].ToString();
                        }
                        else
                        {
                            oResult = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogToErrorFile("Exception getting list: " + ex.Message);
                        LogToErrorFile("StackTrace: " + ex.StackTrace.ToString());
                        oResult = null;
                        throw;
                    }
                }
                else
                {
                    LogToErrorFile("Database is not open: ");
                    oResult = null;
                }
            }
            catch (Exception ex)
            {
                LogToErrorFile("Exception getting list: " + ex.Message);
                oResult = null;
                throw;
            }
            return oResult;
        }

        /// <summary>
        /// A lower number is more severe; a message is written when its level is at or below the
        /// configured threshold.
        /// </summary>
        public enum DebugLevel
        {
            Error = 0,
            Warning = 1,
            Informational = 2,
            Debug = 3
        }

        /// <summary>
        /// The threshold comes from MCSDebugLevel through Enum.Parse, which accepts a member name
        /// such as "Debug" or a number; a missing, empty or unparsable setting uses Informational.
        /// Example: "Warning" writes Error and Warning messages and drops Informational and Debug
        /// ones. Entries are written with "Application" as the event source.
        /// </summary>
        private void LogToErrorFile(string sLog, DebugLevel dbgLvl)
        {
            String debugLevel = System.Configuration.ConfigurationManager.AppSettings["MCSDebugLevel"];
            if (!String.IsNullOrEmpty(debugLevel))
            {
                try
                {
                    if ((int)dbgLvl <= (int)Enum.Parse(typeof(DebugLevel), debugLevel))
                    {
                        EventLog.WriteEntry("Application", sLog);
                    }
                }
                catch (Exception)
                {
                    // Reached when Enum.Parse rejects the setting, or when the write above throws;
                    // the message is then written if its level is at or below Informational.
                    if ((int)dbgLvl <= (int)DebugLevel.Informational)
                    {
                        EventLog.WriteEntry("Application", sLog);
                    }
                }
            }
            else
            {
                if ((int)dbgLvl <= (int)DebugLevel.Informational)
                {
                    EventLog.WriteEntry("Application", sLog);
                }
            }
        }

        /// <summary>
        /// Messages logged without a level count as Error, so they are written under every named
        /// threshold.
        /// </summary>
        private void LogToErrorFile(string sLog)
        {
            LogToErrorFile(sLog, DebugLevel.Error);
        }

    }

    /// <summary>
    /// JSON body for ExecuteRightClickMenu; the property names are the JSON keys as written. A body
    /// without operationId yields 0, which is FORCE_CHECKIN, and one without deviceId yields null.
    /// </summary>
    [DataContract]
    public class ExecuteRightClickMembers
    {
        [DataMember]
        public int operationId { get; set; }

        [DataMember]
        public string deviceId { get; set; }
    }


}
