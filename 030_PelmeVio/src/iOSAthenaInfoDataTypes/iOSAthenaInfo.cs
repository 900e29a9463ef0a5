/*
 * Looks up one device row in the VistaDB Device table by its identifier and copies its columns
 * into an iOSAthenaDeviceRecord. The XML inventory report stored in that row is then parsed into
 * an iOSAthenaInventory and attached to the record. ReadFileInfo opens a connection for each call,
 * runs a parameterized SELECT, reads only the first row and passes the InventoryData column text
 * to LoadInventory. Both methods report failures through Exporting.LogiOSException and return null
 * instead of throwing. When parsing fails inside LoadInventory, the caller still gets a record,
 * but its InventoryData is null.
 */
using System;
using System.Text;
using System.Xml;
using VistaDB;
using VistaDB.Diagnostic;
using VistaDB.Provider;
using System.Data;
using System.Data.Common;

namespace PelmeVio.iOSAthenaInfoDataTypes
{
    /// <summary>
    /// Holds one row of the Device table as public fields. Serializable marks it for the .NET
    /// runtime serializers, which include every public field, including the nested inventory.
    /// </summary>
    [Serializable]
    public class iOSAthenaDeviceRecord
    {
        public string DeviceID;
        public string UDID;
        public string UserID;
        public string Domain;
        public string Email;
        public Int32 PlatformType;
        public string ManagementServer;
        /// <summary>
        /// Stays 0 when the Enrolled column is NULL, so 0 here cannot tell "not enrolled" apart
        /// from "no value stored".
        /// </summary>
        public Int32 Enrolled;
        public Boolean Managed;
        public Boolean Registered;
        /// <summary>
        /// This field and the three token fields after it become an empty string rather than null
        /// when their columns are NULL.
        /// </summary>
        public string AgentToken;
        public string AuthToken;
        public string MDMToken;
        public string MDMMagic;
        public string UnlockToken;
        /// <summary>
        /// Built by LoadInventory from column 14. It is null when the XML fails to load or any
        /// element or attribute in it fails to convert.
        /// </summary>
        public iOSAthenaInventory InventoryData;
    }

    /// <summary>
    /// Flattened view of the inventory XML. Each field keeps its type default (null, false, 0) when
    /// its element is absent, except ipAddr, deviceId and deviceName, which get fallbacks at the
    /// end of LoadInventory.
    /// </summary>
    [Serializable]
    public class iOSAthenaInventory
    {
        public String userId;
        public String userPass;
        public String deviceType;
        public String osVersion;
        public String osBuild;
        /// <summary>
        /// Filled from the "cookie" element, not from any authToken element.
        /// </summary>
        public String authToken;
        /// <summary>
        /// Filled from the "udid" element.
        /// </summary>
        public String alternateId;
        public String deviceId;
        /// <summary>
        /// True unless the "jailbreak" element text is exactly "no". Contrast with jailbreakFlag,
        /// which goes through Convert.ToBoolean.
        /// </summary>
        public Boolean jailbreak;
        /// <summary>
        /// Filled from the "integrity" element. True only when its text is exactly "yes".
        /// </summary>
        public Boolean validAgent;
        public Boolean geoEnabled;
        public Boolean eulaAccepted;
        public Boolean threeG;
        public String deviceToken;
        public String language;
        public String uptime;
        public String deviceName;
        /// <summary>
        /// Filled from the "agent-version" element.
        /// </summary>
        public String clientVersion;
        public String memory;
        public String totalStorage;
        public String freeStorage;
        public String batteryLevel;
        public String batteryStatus;
        /// <summary>
        /// Filled from the carrier element's "code" attribute.
        /// </summary>
        public String carrierName;
        public String carrierCountry;
        public String carrierNetwork;
        public String geoLat;
        public String geoLong;
        public String ipAddr;
        public String ssid;
        public String bssid;
        public String macAddr;
        public String wifiIn;
        public String wifiOut;
        public String wanIp;
        public String wanIn;
        public String wanOut;
        /// <summary>
        /// This field and lastUpdatedDateTime hold the local time at which LoadInventory ran, not
        /// any time taken from the stored report.
        /// </summary>
        public DateTime createdDateTime;
        public DateTime lastUpdatedDateTime;
        public string email;
        public bool jailbreakFlag;
        public bool eulaFlag;
        public bool validDevice;
        public bool validOS;
        public bool validUser;
        /// <summary>
        /// Parsed with Convert.ToInt16, so only values from -32768 to 32767 are accepted before
        /// being widened to int.
        /// </summary>
        public int agentStatus;
        public bool isManaged;
        public bool isRegistered;
    }

    /// <summary>
    /// Static helpers that turn a device identifier into a populated iOSAthenaDeviceRecord.
    /// LoadInventory is only reachable through ReadFileInfo.
    /// </summary>
    public static class ReadSerialized
    { 
        /// <summary>
        /// Returns the record typed as Object, so callers must cast. It returns null for a null or
        /// empty id, a null connection string, no matching row, or any exception.
        /// </summary>
        public static Object ReadFileInfo(String deviceid)
        {
            iOSAthenaDeviceRecord deviceRecord = null;

            try
            {
                string vdbConStr = null;
                VistaDBConnection VDBcon = null;
                VistaDBCommand VDBcommand = null;
                VistaDBDataReader vReader = null;

                if (!string.IsNullOrEmpty(deviceid))
                {
                    // When this returns null, no connection is attempted and the method falls
                    // through to return a null deviceRecord.
                    vdbConStr = Exporting.GetDBConnectionString();

                    if (vdbConStr != null)
                    {
                        try
                        {
                            VDBcon = new VistaDBConnection(vdbConStr);
                            VDBcon.Open();
                            VDBcommand = new VistaDBCommand();
                            VDBcommand.Connection = VDBcon;

                            // The Get* calls below use column ordinals, so the order of this
                            // SELECT list must match them. InventoryData is ordinal 14 and Email
                            // ordinal 15 even though Email comes last in the table's logical
                            // grouping.
                            VDBcommand.CommandText = "SELECT DeviceID, UDID, UserID, Domain, PlatformType, ManagementServer, Enrolled, Managed, Registered, AgentToken, " +
                                                    "AuthToken, MDMToken, MDMMagic, UnlockToken, InventoryData, Email FROM Device WHERE DeviceID=@DeviceID";
                            // The id is bound as an NVarChar(100) parameter rather than
                            // concatenated into the SQL text.
                            VDBcommand.Parameters.Add("@DeviceID", VistaDBType.NVarChar, 100);
                            VDBcommand.Parameters["@DeviceID"].Value = deviceid;

                            vReader = VDBcommand.ExecuteReader();

                            // Only the first row is read. If several rows share the DeviceID, the
                            // rest are ignored.
                            if (vReader.HasRows)
                            {
                                if (vReader.Read())
                                {
                                    deviceRecord = new iOSAthenaDeviceRecord();

                                    // Columns 0 to 5, 7 and 8 are read without an IsDBNull
                                    // check. Only Enrolled, the token columns, InventoryData and
                                    // Email have NULL fallbacks.
                                    deviceRecord.DeviceID = vReader.GetString(0);
                                    deviceRecord.UDID = vReader.GetString(1);
                                    deviceRecord.UserID = vReader.GetString(2);
                                    deviceRecord.Domain = vReader.GetString(3);
                                    deviceRecord.PlatformType = vReader.GetInt32(4);
                                    deviceRecord.ManagementServer = vReader.GetString(5);

                                    if (vReader.IsDBNull(6))
                                        deviceRecord.Enrolled = 0;
                                    else
                                        deviceRecord.Enrolled = vReader.GetInt32(6);

                                    deviceRecord.Managed = vReader.GetBoolean(7);
                                    deviceRecord.Registered = vReader.GetBoolean(8);

                                    if (vReader.IsDBNull(9))
                                        deviceRecord.AgentToken = "";
                                    else
                                        deviceRecord.AgentToken = vReader.GetString(9);

                                    if (vReader.IsDBNull(10))
                                        deviceRecord.AuthToken = "";
                                    else
                                        deviceRecord.AuthToken = vReader.GetString(10);

                                    if (vReader.IsDBNull(11))
                                        deviceRecord.MDMToken = "";
                                    else
                                        deviceRecord.MDMToken = vReader.GetString(11);

                                    if (vReader.IsDBNull(12))
                                        deviceRecord.MDMMagic = "";
                                    else
                                        deviceRecord.MDMMagic = vReader.GetString(12);

                                    if (vReader.IsDBNull(13))
                                        deviceRecord.UnlockToken = "";
                                    else
                                        deviceRecord.UnlockToken = vReader.GetString(13);

                                    // LoadInventory logs its own errors and returns null, so a bad
                                    // inventory report does not stop the record from being
                                    // returned.
                                    deviceRecord.InventoryData = vReader.IsDBNull(14) ? null : LoadInventory(vReader.GetString(14));
                                    deviceRecord.Email = vReader.IsDBNull(15) ? null : vReader.GetString(15);

                                }
                            }
                        }
                        catch (VistaDBDataTableException ex)
                        {
                            // The database-specific catch logs the error and then returns null.
                            // The finally block still runs before the method exits.
                            Exporting.LogiOSException(ex, deviceid, "Error", "102", "iOSAthenaInfo-ReadFileInfo() DBException", deviceid, deviceid, "iOSINFO",  deviceid);
                            return null;
                        }
                        catch (Exception ex)
                        {
                            // Any other failure inside the query block is logged with the device
                            // id in every id slot, then null is returned.
                            Exporting.LogiOSException(ex, deviceid, "Error", "102", "iOSAthenaInfo-ReadFileInfo() Exception", deviceid, deviceid, "iOSINFO", deviceid);
                            return null;
                        }
                        finally
                        {
                          // The reader is closed first, then the command and then the connection,
                          // reversing the order they were opened. Each is nulled after disposal.
                          if (vReader != null)
                            {
                                vReader.Close();
                                vReader.Dispose();
                                vReader = null;
                            }

                          if (VDBcommand != null)
                            {
                                VDBcommand.Dispose();
                                VDBcommand = null;
                            }

                          if (VDBcon != null)
                            {
                              VDBcon.Close();
                              VDBcon.Dispose();
                              VDBcon = null;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner try, such as an exception thrown by
                // Exporting.GetDBConnectionString. No device id is logged, only "UNKNOWN".
                Exporting.LogiOSException(ex, "Device", "Error", "102", "iOS Info Sample Extraction error: " + ex.Message, "UNKNOWN", "UNKNOWN", "iOSINFO", "UNKNOWN");
                return null;
            }

            return deviceRecord;
        }

        /// <summary>
        /// Fills a fresh iOSAthenaInventory from the inventory XML text. It returns null if the
        /// text cannot be loaded as XML or any extraction step throws. Both failure paths log
        /// first.
        /// </summary>
        private static iOSAthenaInventory LoadInventory(string invData)
        {
            iOSAthenaInventory inventoryData = new iOSAthenaInventory();

            try
            {
                XmlDocument xmlDoc = null;
                xmlDoc = new XmlDocument();
                // With no resolver, LoadXml does not fetch external DTDs or entities that the
                // stored text may reference.
                xmlDoc.XmlResolver = null;
                // A null or malformed invData throws here and is handled by the outer catch, which
                // logs a LoadInventory message instead of the extraction message.
                xmlDoc.LoadXml(invData);

                //UID, PW, Device, Os-Version, Os-Build, Cookie, UDID, Device-ID, Jailbreak, Integrity, 3G, 
                //Geo-enabled, EULA, Device-token, Language, Uptime, Device-Name, Agent-version
                //find the node: iosdevice

                try
                {
                    // The iosdevice element is only checked for presence. Every lookup below
                    // searches the whole document by exact tag name, not just under iosdevice, and
                    // takes the first match in document order.
                    XmlNodeList devList = xmlDoc.GetElementsByTagName("iosdevice");

                    if (devList.Count > 0)
                    {
                        XmlNodeList jailbreakFlag = xmlDoc.GetElementsByTagName("jailbreakFlag");

                        if (jailbreakFlag.Count > 0)
                            inventoryData.jailbreakFlag = Convert.ToBoolean(jailbreakFlag.Item(0).InnerText.Trim());

                        XmlNodeList eulaFlag = xmlDoc.GetElementsByTagName("eulaFlag");

                        if (eulaFlag.Count > 0)
                            inventoryData.eulaFlag = Convert.ToBoolean(eulaFlag.Item(0).InnerText.Trim());

                        XmlNodeList validDevice = xmlDoc.GetElementsByTagName("validDevice");

                        if (validDevice.Count > 0)
                            inventoryData.validDevice = Convert.ToBoolean(validDevice.Item(0).InnerText.Trim());

                        XmlNodeList validOS = xmlDoc.GetElementsByTagName("validOS");

                        if (validOS.Count > 0)
                            inventoryData.validOS = Convert.ToBoolean(validOS.Item(0).InnerText.Trim());

                        XmlNodeList validUser = xmlDoc.GetElementsByTagName("validUser");

                        if (validUser.Count > 0)
                            inventoryData.validUser = Convert.ToBoolean(validUser.Item(0).InnerText.Trim());

                        XmlNodeList agentStatus = xmlDoc.GetElementsByTagName("agentStatus");

                        if (agentStatus.Count > 0)
                            inventoryData.agentStatus = Convert.ToInt16(agentStatus.Item(0).InnerText.Trim());

                        XmlNodeList managed = xmlDoc.GetElementsByTagName("managed");

                        if (managed.Count > 0)
                            inventoryData.isManaged = Convert.ToBoolean(managed.Item(0).InnerText.Trim());

                        XmlNodeList registered = xmlDoc.GetElementsByTagName("registered");

                        if (registered.Count > 0)
                            inventoryData.isRegistered = Convert.ToBoolean(registered.Item(0).InnerText.Trim());

                        XmlNodeList uid = xmlDoc.GetElementsByTagName("uid");

                        if (uid.Count > 0)
                            inventoryData.userId = uid.Item(0).InnerText.Trim();

                        XmlNodeList pw = xmlDoc.GetElementsByTagName("pw");

                        if (pw.Count > 0)
                            inventoryData.userPass = pw.Item(0).InnerText.Trim();

                        XmlNodeList email = xmlDoc.GetElementsByTagName("email");

                        if (email.Count > 0)
                            inventoryData.email = email.Item(0).InnerText.Trim();

                        // GetElementsByTagName matches whole names, so this finds only "device"
                        // elements and not "device-id" or "device-name".
                        XmlNodeList device = xmlDoc.GetElementsByTagName("device");

                        if (device.Count > 0)
                            inventoryData.deviceType = device.Item(0).InnerText.Trim();

                        XmlNodeList osVersion = xmlDoc.GetElementsByTagName("os-version");

                        if (osVersion.Count > 0)
                            inventoryData.osVersion = osVersion.Item(0).InnerText.Trim();

                        XmlNodeList osBuild = xmlDoc.GetElementsByTagName("os-build");

                        if (osBuild.Count > 0)
                            inventoryData.osBuild = osBuild.Item(0).InnerText.Trim();

                        XmlNodeList cookie = xmlDoc.GetElementsByTagName("cookie");

                        if (cookie.Count > 0)
                            inventoryData.authToken = cookie.Item(0).InnerText.Trim();

                        XmlNodeList udid = xmlDoc.GetElementsByTagName("udid");

                        if (udid.Count > 0)
                            inventoryData.alternateId = udid.Item(0).InnerText.Trim();

                        XmlNodeList devid = xmlDoc.GetElementsByTagName("device-id");

                        if (devid.Count > 0)
                            inventoryData.deviceId = devid.Item(0).InnerText.Trim();

                        XmlNodeList jailbreak = xmlDoc.GetElementsByTagName("jailbreak");

                        if (jailbreak.Count > 0)
                        {
                            // The comparison is case-sensitive, so "No" or "false" still sets
                            // jailbreak to true. three-g, geo-enabled and eula below follow the
                            // same rule.
                            if (jailbreak.Item(0).InnerText.Trim() == "no")
                                inventoryData.jailbreak = false;
                            else
                                inventoryData.jailbreak = true;
                        }

                        XmlNodeList integrity = xmlDoc.GetElementsByTagName("integrity");

                        if (integrity.Count > 0)
                        {
                            // Unlike the checks around it, this defaults to false: only exact
                            // "yes" sets validAgent.
                            if (integrity.Item(0).InnerText.Trim() == "yes")
                                inventoryData.validAgent = true;
                            else
                                inventoryData.validAgent = false;
                        }

                        XmlNodeList threeG = xmlDoc.GetElementsByTagName("three-g");

                        if (threeG.Count > 0)
                        {
                            if (threeG.Item(0).InnerText.Trim() == "no")
                                inventoryData.threeG = false;
                            else
                                inventoryData.threeG = true;
                        }

                        XmlNodeList geo = xmlDoc.GetElementsByTagName("geo-enabled");

                        if (geo.Count > 0)
                        {
                            if (geo.Item(0).InnerText.Trim() == "no")
                                inventoryData.geoEnabled = false;
                            else
                                inventoryData.geoEnabled = true;
                        }

                        XmlNodeList eula = xmlDoc.GetElementsByTagName("eula");

                        if (eula.Count > 0)
                        {
                            if (eula.Item(0).InnerText.Trim() == "no")
                                inventoryData.eulaAccepted = false;
                            else
                                inventoryData.eulaAccepted = true;
                        }

                        XmlNodeList token = xmlDoc.GetElementsByTagName("device-token");

                        if (token.Count > 0)
                            inventoryData.deviceToken = token.Item(0).InnerText.Trim();

                        XmlNodeList lang = xmlDoc.GetElementsByTagName("language");

                        if (lang.Count > 0)
                            inventoryData.language = lang.Item(0).InnerText.Trim();

                        XmlNodeList uptime = xmlDoc.GetElementsByTagName("uptime");

                        if (uptime.Count > 0)
                            inventoryData.uptime = uptime.Item(0).InnerText.Trim();

                        XmlNodeList devName = xmlDoc.GetElementsByTagName("device-name");

                        if (devName.Count > 0)
                            inventoryData.deviceName = devName.Item(0).InnerText.Trim();

                        XmlNodeList agentVersion = xmlDoc.GetElementsByTagName("agent-version");

                        if (agentVersion.Count > 0)
                            inventoryData.clientVersion = agentVersion.Item(0).InnerText.Trim();

                        XmlNodeList memory = xmlDoc.GetElementsByTagName("memory");

                        if (memory.Count > 0)
                            inventoryData.memory = memory.Item(0).InnerText.Trim();

                        XmlNodeList storage = xmlDoc.GetElementsByTagName("storage");

                        if (storage.Count > 0)
                        {
                            // The storage, battery, carrier, location and network elements carry
                            // their data in attributes. A missing attribute makes the indexer
                            // return null, and reading InnerText then throws into the inner catch.
                            inventoryData.totalStorage = storage[0].Attributes["total"].InnerText.Trim();
                            inventoryData.freeStorage = storage[0].Attributes["free"].InnerText.Trim();
                        }

                        XmlNodeList battery = xmlDoc.GetElementsByTagName("battery");

                        if (battery.Count > 0)
                        {
                            inventoryData.batteryLevel = battery[0].Attributes["level"].InnerText.Trim();
                            inventoryData.batteryStatus = battery[0].Attributes["status"].InnerText.Trim();
                        }

                        XmlNodeList carrier = xmlDoc.GetElementsByTagName("carrier");

                        if (carrier.Count > 0)
                        {
                            inventoryData.carrierName = carrier[0].Attributes["code"].InnerText.Trim();
                            inventoryData.carrierCountry = carrier[0].Attributes["country"].InnerText.Trim();
                            inventoryData.carrierNetwork = carrier[0].Attributes["network"].InnerText.Trim();
                        }

                        XmlNodeList location = xmlDoc.GetElementsByTagName("location");

                        if (location.Count > 0)
                        {
                            inventoryData.geoLat = location[0].Attributes["lat"].InnerText.Trim();
                            inventoryData.geoLong = location[0].Attributes["lon"].InnerText.Trim();
                        }

                        // Every network element is visited in document order. A later element with
                        // the same name overwrites the fields set by an earlier one.
                        XmlNodeList networks = xmlDoc.GetElementsByTagName("network");

                        for (int i = 0; i < networks.Count; i++)
                        {
                            // The name is upper-cased before comparing, so "wifi", "WiFi" and
                            // "WIFI" all match. Elements whose name is neither WIFI nor WWAN are
                            // skipped.
                            if (networks[i].Attributes["name"].InnerText.Trim().ToUpperInvariant() == "WIFI")
                            {
                                inventoryData.ipAddr = networks[i].Attributes["ip"].InnerText.Trim();
                                inventoryData.ssid = networks[i].Attributes["ssid"].InnerText.Trim();
                                inventoryData.bssid = networks[i].Attributes["bssid"].InnerText.Trim();
                                inventoryData.macAddr = networks[i].Attributes["mac"].InnerText.Trim();
                                inventoryData.wifiIn = networks[i].Attributes["in"].InnerText.Trim();
                                inventoryData.wifiOut = networks[i].Attributes["out"].InnerText.Trim();
                            }

                            // A WWAN entry supplies only ip, in and out. It has no ssid, bssid or
                            // mac fields.
                            if (networks[i].Attributes["name"].InnerText.Trim().ToUpper() == "WWAN")
                            {
                                inventoryData.wanIp = networks[i].Attributes["ip"].InnerText.Trim();
                                inventoryData.wanIn = networks[i].Attributes["in"].InnerText.Trim();
                                inventoryData.wanOut = networks[i].Attributes["out"].InnerText.Trim();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logs the error and returns null. This makes the caller's InventoryData null
                    // even though the XML loaded, so values already filled in are dropped.
                    Exporting.LogiOSException(ex, "Device", "Error", "102", "iOS Info Sample Extraction error: " + ex.Message, "UNKNOWN", "UNKNOWN", "iOSINFO", "UNKNOWN");
                    return null;
                }


                // Both timestamps are set only after extraction succeeds. They come from the local
                // clock, not from the report.
                inventoryData.createdDateTime = DateTime.Now;
                inventoryData.lastUpdatedDateTime = DateTime.Now;

                // The fallback only applies when no WIFI network was found. An empty ip attribute
                // stays as the empty string.
                if (inventoryData.ipAddr == null)
                    inventoryData.ipAddr = "0.0.0.0";

                // This also covers reports that have no iosdevice element at all. Such a report
                // yields an inventory with only these fallbacks and the timestamps set.
                if (inventoryData.deviceId == null)
                    inventoryData.deviceId = "UNKNOWN";

                if (inventoryData.deviceName == null)
                    inventoryData.deviceName = "UNKNOWN";
            }
            catch (Exception ex)
            {
                // Reached when the XML does not load. It logs with empty id slots, since the
                // device id is not passed to this method.
                Exporting.LogiOSException(ex, "", "Error", "102", "iOSAthenaInfo-LoadInventory() Exception", "", "", "iOSINFO", "");
                return null;
            }

            // Returned only when both the load and every extraction step completed without an
            // exception.
            return inventoryData;
        }
    }
}
