/*
 * Builds one inventory record for an iOS device as a block of key/value text lines and hands it to
 * the inventory writer. RegisterDevice first appends fixed values and fields taken from the
 * in-memory device record. It then reads every stored response row for the device from the VistaDB
 * Inventory table and routes each row's payload, by its type, to one of the Save methods, which
 * decode it with DecompressString, parse it and append their own lines. The shared StringBuilder
 * is the only state passed between them, so line order follows call order. Each Save method logs
 * and swallows its own errors, so a bad payload drops only its own section, and the record is
 * still exported when the database read fails.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Web;
using PelmeVio;
using System.Diagnostics;
using System.Data;
using System.IO.Compression;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Diagnostics.Eventing;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Messaging;
using VistaDB;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel;
using System.Data.Common;
using VistaDB.Provider;

namespace PelmeVio.iOSAthenaInfoDataTypes
{
    /// <summary>
    /// This class has methods that are used to build device inventory data
    /// in bnf format. It uses the same format as the CyviVia Management Agent.
    /// </summary>
    static public class ExportToLMM
    {
        /// <summary>
        /// Builds the full record in one StringBuilder and hands it to
        /// Exporting.WriteDeviceInfoToInventory with the device ID as message ID. The label only
        /// matters if its upper-cased form contains "IOSENROLL" (so "iosEnroll-1" matches): that
        /// adds the owner email and derives the Enrolled flag from the compliance checks instead of
        /// copying sample.Enrolled. The method returns true on every path that returns. Exceptions
        /// thrown before the database block, such as a failed numeric conversion of the memory or
        /// storage values, leave the method uncaught and nothing is exported.
        /// </summary>
        public static bool RegisterDevice(iOSAthenaDeviceRecord sample, string label)
        {
            Service1.WriteLog(Service1.LogType.DEBUG, "iOS Agent RegisterDevice: " + sample.DeviceID, EventLogEntryType.Information, 1001);

            // Fixed vendor and OS name written into Description, Manufacturer and OS - Name; the
            // OS name is upper-cased when written, giving "IOS".
            string vendor = "Apple";
            string oSNAME = "iOS";
            string deviceType = string.Empty;
            string sAvendor = string.Empty;

            StringBuilder sb = new StringBuilder();
            bool success = true;

            if (success)
            {
                // Reduces the OS version to digits and dots when it is not a plain integer. For
                // example "7.1b" fails IsNumber, loses its letters to become "7.1", and then
                // splits into "7" and "1"; "10" parses as an integer and is left as it is.
                // osVersion must not be null here, because Regex.Replace throws on null input and
                // there is no try block around this code.
                string version = sample.InventoryData.osVersion;

                if (!IsNumber(version))
                {
                    version = System.Text.RegularExpressions.Regex.Replace(version, "[a-zA-Z]", "");
                }

                string[] versionSplit = version.Split(new char[] { '.' });

                // The device ID doubles as the message ID passed to the inventory writer at the
                // end.
                string messageId = sample.DeviceID;

                // Maps the raw device type through the lookup table; an unmapped type comes back
                // unchanged, and the result fills both Description and Model.
                deviceType = GetIosDeviceType(sample.InventoryData.deviceType);
                sb.Length = 0;
                // Every AppendBnf call adds one line for one key to the shared builder, so later
                // calls, including those made by the Save methods, land after these base fields in
                // the final record.
                Exporting.AppendBnf(sb, "Device ID", sample.DeviceID);
                Exporting.AppendBnf(sb, "Primary Owner", sample.UserID);
                // The label test is case-insensitive because both sides are upper-cased; the owner
                // email is only written for labels containing "IOSENROLL".
                if (label.ToUpper().Contains("IOSENROLL"))
                {
                    Exporting.AppendBnf(sb, "Owner Email", sample.Email);
                }
                // "#amp;" sequences in the stored device name are turned back into "&" for this
                // key only; the Mobile Identification - Device Name entry below keeps the stored
                // text as it is.
                Exporting.AppendBnf(sb, "Device Name", System.Convert.ToString(sample.InventoryData.deviceName).Replace("#amp;", "&"));
                Exporting.AppendBnf(sb, "Description", vendor + " " + deviceType);
                Exporting.AppendBnf(sb, "Manufacturer", vendor);
                Exporting.AppendBnf(sb, "Model", deviceType);
                Exporting.AppendBnf(sb, "Domain Name", sample.Domain);
                // Fixed scanner and management values mark the record as coming from the mobile
                // agent rather than from a full management scan.
                Exporting.AppendBnf(sb, "Scan Type", "Mobile Agent");
                Exporting.AppendBnf(sb, "Type", "MobileDevice");
                Exporting.AppendBnf(sb, "CyviVia Management - Inventory - Scanner - Version", sample.InventoryData.clientVersion);
                Exporting.AppendBnf(sb, "CyviVia Management - Inventory - Scanner - Type", "Mobile Agent");
                Exporting.AppendBnf(sb, "CyviVia Management - Managed by Management Suite", "0");
                Exporting.AppendBnf(sb, "CyviVia Management - Real-Time Inventory and Monitoring Status", "0");
                // The same last-updated timestamp, turned into seconds since the Unix epoch, fills
                // the hardware scan, update scan and last sync keys, so the three always agree.
                Exporting.AppendBnf(sb, "Last Hardware Scan Date", Exporting.GetSecondsSinceUNIXEpochTime(sample.InventoryData.lastUpdatedDateTime).ToString());
                Exporting.AppendBnf(sb, "Last Update Scan Date", Exporting.GetSecondsSinceUNIXEpochTime(sample.InventoryData.lastUpdatedDateTime).ToString());
                Exporting.AppendBnf(sb, "Mobile Device Attributes - Wipe State", "None");
                Exporting.AppendBnf(sb, "Mobile Device Attributes - Last Sync Time", Exporting.GetSecondsSinceUNIXEpochTime(sample.InventoryData.lastUpdatedDateTime).ToString());
                Exporting.AppendBnf(sb, "Mobile Device Attributes - Model (Original)", deviceType);
                Exporting.AppendBnf(sb, "Mobile Device Attributes - Server Type", "MDM");
                // The user ID also fills the SMTP address and the primary owner, so for records
                // without an IOSENROLL label that value is the only address-like field written.
                Exporting.AppendBnf(sb, "Mobile Device Attributes - SMTP Address", sample.UserID);
                Exporting.AppendBnf(sb, "OS - Name", oSNAME.ToUpperInvariant());
                Exporting.AppendBnf(sb, "OS - Version", version);
                if(sample.InventoryData.ipAddr == "0.0.0.0")
                {
                    Exporting.AppendBnf(sb, "Network - TCPIP - Address", sample.InventoryData.wanIp);
                }
                else
                {
                    Exporting.AppendBnf(sb, "Network - NIC Address", sample.InventoryData.macAddr);
                    Exporting.AppendBnf(sb, "Network - TCPIP - Address", sample.InventoryData.ipAddr);
                }
                Exporting.AppendBnf(sb, "Network - TCPIP - Bound Adapter - (Number:0) - Description", "Wireless LAN");
                Exporting.AppendBnf(sb, "Network - TCPIP - Bound Adapter - (Number:0) - Physical Address", sample.InventoryData.macAddr);
                Exporting.AppendBnf(sb, "Network - TCPIP - Bound Adapter - (Number:0) - IP Address", sample.InventoryData.ipAddr);
                // A second adapter is added only when a WAN IP exists at all. An empty but
                // non-null WAN IP still passes this test.
                if (sample.InventoryData.wanIp != null)
                {
                    Exporting.AppendBnf(sb, "Network - TCPIP - Bound Adapter - (Number:1) - Description", "Wireless WAN");
                    Exporting.AppendBnf(sb, "Network - TCPIP - Bound Adapter - (Number:1) - IP Address", sample.InventoryData.wanIp);
                }
                Exporting.AppendBnf(sb, "Network Adapters - Network Adapter - (Number:0) - SSID", sample.InventoryData.ssid);
                Exporting.AppendBnf(sb, "Network Adapters - Network Adapter - (Number:0) - BSSID", sample.InventoryData.bssid);
                Exporting.AppendBnf(sb, "Network Adapters - Network Adapter - (Number:0) - Description", "Wireless LAN");
                Exporting.AppendBnf(sb, "Network Adapters - Network Adapter - (Number:0) - Connector Type", "Wireless LAN");
                Exporting.AppendBnf(sb, "Network Adapters - Network Adapter - (Number:0) - Network Type", "WIFI");
                Exporting.AppendBnf(sb, "Network Adapters - Network Adapter - (Number:0) - Physical Address", sample.InventoryData.macAddr);
                // Mirrors the adapter-1 condition above, so the TCP/IP and Network Adapters
                // sections always list the same number of adapters.
                if (sample.InventoryData.wanIp != null)
                {
                    Exporting.AppendBnf(sb, "Network Adapters - Network Adapter - (Number:1) - Description", "Wireless WAN");
                    Exporting.AppendBnf(sb, "Network Adapters - Network Adapter - (Number:1) - Connector Type", "Wireless WAN");
                    Exporting.AppendBnf(sb, "Network Adapters - Network Adapter - (Number:1) - Network Type", "WWAN");
                }
                Exporting.AppendBnf(sb, "Mobile Identification - Device ID", sample.DeviceID);
                Exporting.AppendBnf(sb, "Mobile Identification - User ID", sample.UserID);
                // Email, phone, serial and EAS ID are written empty here. When a DEVICEINFORMATION
                // row exists, SaveSystemInformation later appends Phone Number and EAS ID again
                // with real values, so the record then holds both lines for those keys.
                Exporting.AppendBnf(sb, "Mobile Identification - Email Address", "");
                Exporting.AppendBnf(sb, "Mobile Identification - Phone Number", "");
                Exporting.AppendBnf(sb, "Mobile Identification - Device Name", System.Convert.ToString(sample.InventoryData.deviceName));
                Exporting.AppendBnf(sb, "Mobile Identification - Device Type", System.Convert.ToString(sample.InventoryData.deviceType));
                Exporting.AppendBnf(sb, "Mobile Identification - Serial Number", "");
                // The agent's alternate ID is reported as the UDID here; SaveSystemInformation
                // adds the UDID from the device response under a separate key.
                Exporting.AppendBnf(sb, "Mobile Identification - UDID", sample.InventoryData.alternateId);
                Exporting.AppendBnf(sb, "Mobile Identification - EAS ID", "");
                Exporting.AppendBnf(sb, "Mobile Identification - Platform Type", sample.PlatformType.ToString());
                // Compromised is the inverse of validAgent: a valid agent gives "0", anything else
                // gives "1".
                if (sample.InventoryData.validAgent)
                {
                    Exporting.AppendBnf(sb, "Mobile Identification - Compromised", "0");
                }
                else
                {
                    Exporting.AppendBnf(sb, "Mobile Identification - Compromised", "1");
                }
                // For IOSENROLL labels, Enrolled is "1" only when the same five checks used for
                // Agent Status below all pass. Enrolled is then "1" exactly when Agent Status
                // reads "Enrolled". For other labels the stored Enrolled value is written as its
                // string form.
                if (label.ToUpper().Contains("IOSENROLL"))
                {
                    if (sample.InventoryData.jailbreakFlag || !(sample.InventoryData.eulaFlag) || !(sample.InventoryData.validUser) || !(sample.InventoryData.validOS) || !(sample.InventoryData.validDevice))
                    {
                        Exporting.AppendBnf(sb, "Mobile Identification - Enrolled", "0");
                    }
                    else
                    {
                        Exporting.AppendBnf(sb, "Mobile Identification - Enrolled", "1");
                    }
                }
                else
                {
                    Exporting.AppendBnf(sb, "Mobile Identification - Enrolled", sample.Enrolled.ToString());
                }
                // Booleans in this section are written as "1" or "0" strings rather than as their
                // default string form.
                if (sample.Managed)
                {
                    Exporting.AppendBnf(sb, "Mobile Identification - Managed", "1");
                }
                else
                {
                    Exporting.AppendBnf(sb, "Mobile Identification - Managed", "0");
                }
                if (sample.Registered)
                {
                    Exporting.AppendBnf(sb, "Mobile Identification - Registered", "1");
                }
                else
                {
                    Exporting.AppendBnf(sb, "Mobile Identification - Registered", "0");
                }
                // Tokens are written as stored, without encoding.
                Exporting.AppendBnf(sb, "Mobile Identification - Authentication Token", sample.InventoryData.authToken);
                Exporting.AppendBnf(sb, "Mobile Identification - Agent Device Token", sample.InventoryData.deviceToken);
                // This key reads eulaAccepted, while the compliance checks for Enrolled and Agent
                // Status read eulaFlag, so the two can disagree.
                if (sample.InventoryData.eulaAccepted)
                {
                    Exporting.AppendBnf(sb, "Mobile Identification - EULA Accepted", "1");
                }
                else
                {
                    Exporting.AppendBnf(sb, "Mobile Identification - EULA Accepted", "0");
                }
                if (sample.InventoryData.threeG)
                {
                    Exporting.AppendBnf(sb, "Mobile Identification - 3G Enabled", "1");
                }
                else
                {
                    Exporting.AppendBnf(sb, "Mobile Identification - 3G Enabled", "0");
                }
                if (sample.InventoryData.geoEnabled)
                {
                    Exporting.AppendBnf(sb, "Mobile Identification - GEO Enabled", "1");
                }
                else
                {
                    Exporting.AppendBnf(sb, "Mobile Identification - GEO Enabled", "0");
                }
                Exporting.AppendBnf(sb, "Mobile Identification - Language", sample.InventoryData.language);
                Exporting.AppendBnf(sb, "Mobile Identification - Up Time", sample.InventoryData.uptime);
                // MDM token and magic come from the device record itself, not from its
                // InventoryData.
                Exporting.AppendBnf(sb, "Mobile Identification - MDM Device Token", sample.MDMToken);
                Exporting.AppendBnf(sb, "Mobile Identification - MDM Magic", sample.MDMMagic);
                Exporting.AppendBnf(sb, "Mobile Identification - Latitude", sample.InventoryData.geoLat);
                Exporting.AppendBnf(sb, "Mobile Identification - Longitude", sample.InventoryData.geoLong);
                Exporting.AppendBnf(sb, "Mobile Identification - Management Server", sample.ManagementServer);
                // Memory and storage byte counts are converted to UInt64 before the megabyte
                // conversion. A negative or non-numeric value throws here, outside any try block,
                // and aborts the whole registration before anything is exported.
                Exporting.AppendBnf(sb, "Mobile Identification - Memory", Exporting.ConvertToMegabytes(Convert.ToUInt64(sample.InventoryData.memory)));
                Exporting.AppendBnf(sb, "Mobile Identification - Storage Free", Exporting.ConvertToMegabytes(Convert.ToUInt64(sample.InventoryData.freeStorage)));
                Exporting.AppendBnf(sb, "Mobile Identification - Storage Total", Exporting.ConvertToMegabytes(Convert.ToUInt64(sample.InventoryData.totalStorage)));
                // The battery level goes out raw here and as a percentage under Battery - Percent
                // Available.
                Exporting.AppendBnf(sb, "Mobile Identification - Battery Level", sample.InventoryData.batteryLevel);
                Exporting.AppendBnf(sb, "Mobile Identification - Battery Status", sample.InventoryData.batteryStatus);
                Exporting.AppendBnf(sb, "Battery - State", sample.InventoryData.batteryStatus);
                // The percentage uses decimal arithmetic, which keeps the scale of the input. A
                // level of 0.85 becomes 85.00 and is written as "85.00%", and a level of 1 becomes
                // "100%".
                Exporting.AppendBnf(sb, "Battery - Percent Available", ((Convert.ToDecimal(sample.InventoryData.batteryLevel)) * 100).ToString() + "%");
                Exporting.AppendBnf(sb, "Memory - Storage Total", Exporting.ConvertToMegabytes(Convert.ToUInt64(sample.InventoryData.totalStorage)));
                Exporting.AppendBnf(sb, "Memory - Storage Available", Exporting.ConvertToMegabytes(Convert.ToUInt64(sample.InventoryData.freeStorage)));
                // Only the first failing check is reported, in this fixed order: jailbreak, EULA,
                // user, OS, device. A jailbroken device that has also not accepted the EULA shows
                // only "** JAILBROKEN **". Reordering these branches changes which problem is
                // shown.
                if (sample.InventoryData.jailbreakFlag)
                {
                    Exporting.AppendBnf(sb, "Mobile Identification - Agent Status", "** JAILBROKEN **");
                }
                else if (!sample.InventoryData.eulaFlag)
                {
                    Exporting.AppendBnf(sb, "Mobile Identification - Agent Status", "** EULA NOT ACCEPTED **");
                }
                else if (!sample.InventoryData.validUser)
                {
                    Exporting.AppendBnf(sb, "Mobile Identification - Agent Status", "** USER NOT APPROVED **");
                }
                else if (!sample.InventoryData.validOS)
                {
                    Exporting.AppendBnf(sb, "Mobile Identification - Agent Status", "** OS VERSION NOT APPROVED **");
                }
                else if (!sample.InventoryData.validDevice)
                {
                    Exporting.AppendBnf(sb, "Mobile Identification - Agent Status", "** DEVICE TYPE NOT APPROVED **");
                }
                else
                {
                    Exporting.AppendBnf(sb, "Mobile Identification - Agent Status", "Enrolled");
                }


                //GET extended Information
                string myInventoryType = string.Empty;
                // Reader, command and connection are declared outside the try so the finally block
                // can release whichever of them were created before a failure.
                string myInventoryData = string.Empty;

                string c = null;
                VistaDBConnection vistaDBConnection = null;
                VistaDBCommand dataAdapter = null;
                VistaDBDataReader vistaDBDataReader = null;

                try
                {
                    // The connection string comes from Exporting; the connection is opened per
                    // call and closed in the finally block below.
                    c = Exporting.GetDBConnectionString();
                    vistaDBConnection = new VistaDBConnection(c);
                    vistaDBConnection.Open();

                    dataAdapter = new VistaDBCommand();
                    dataAdapter.Connection = vistaDBConnection;

                    // Returns every stored response row for the device. The query has no ORDER BY,
                    // so the order of sections in the record follows the reader's row order. Two
                    // rows of the same type are both processed, and their lines are both appended.
                    dataAdapter.CommandText = "SELECT InventoryType, InventoryData FROM Inventory WHERE DeviceID=@DeviceID";

                    // The device ID is bound as an NVarChar parameter of size 100 rather than
                    // concatenated into the SQL text.
                    dataAdapter.Parameters.Add("@DeviceID", VistaDBType.NVarChar, 100);

                    dataAdapter.Parameters["@DeviceID"].Value = sample.DeviceID;

                    vistaDBDataReader =  dataAdapter.ExecuteReader();


                    // With no rows the record is exported with only the base fields written above.
                    if (vistaDBDataReader.HasRows == true)
                    {
                        while (vistaDBDataReader.Read() == true)
                        {
                            // The row type is upper-cased before matching, so any letter case of a
                            // known name selects its handler. Each handler receives the compressed
                            // payload from the second column and appends to the same builder.
                            switch (vistaDBDataReader.GetString(0).ToUpperInvariant())
                            {
                                case "DEVICEINFORMATION":
                                    SaveSystemInformation(sample.DeviceID, vistaDBDataReader.GetString(1),sb);
                                    break;
                                case "PROFILELIST":
                                    SaveProfileInformation(sample.DeviceID, vistaDBDataReader.GetString(1), sb);
                                    break;
                                case "CERTIFICATELIST":
                                    SaveCertificateInformation(sample.DeviceID, vistaDBDataReader.GetString(1), sb);
                                    break;
                                case "INSTALLEDAPPLICATIONLIST":
                                    SaveApplicationInformation(sample.DeviceID, vistaDBDataReader.GetString(1), sb);
                                    break;
                                case "PROVISIONINGPROFILELIST":
                                    SaveProvisioningInformation(sample.DeviceID, vistaDBDataReader.GetString(1), sb);
                                    break;
                                case "RESTRICTIONS":
                                    SaveRestrictionInformation(sample.DeviceID, vistaDBDataReader.GetString(1), sb);
                                    break;
                                case "SECURITYINFO":
                                    SaveSecurityInformation(sample.DeviceID, vistaDBDataReader.GetString(1), sb);
                                    break;
                                // Unknown types are logged as warnings and skipped; they do not
                                // stop the remaining rows from being read.
                                default:
                                    Service1.WriteLog(Service1.LogType.WARNING, "iOS MDM Agent Unknown Inventory Type: " + sample.DeviceID + "-" + vistaDBDataReader.GetString(0), EventLogEntryType.Information, 1001);
                                    break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while opening, querying or reading ends the loop, so later rows
                    // are skipped. Lines already appended stay in the builder, and the record is
                    // still exported below with whatever was gathered.
                    Service1.WriteLog(Service1.LogType.ERROR, "iOS MDM Agent Inventory: " + sample.DeviceID + "-" + ex.Message, EventLogEntryType.Information, 1001);
                }
                finally
                {
                    // Releases the reader before the command and the connection. Each reference is
                    // set to null after release.
                    if (vistaDBDataReader != null)
                    {
                        vistaDBDataReader.Close();

                        vistaDBDataReader.Dispose();

                        vistaDBDataReader = null;
                    }

                    if (dataAdapter != null)
                    {
                        dataAdapter.Dispose();

                        dataAdapter = null;
                    }

                    if (vistaDBConnection != null)
                    {
                        vistaDBConnection.Close();

                        vistaDBConnection.Dispose();

                        vistaDBConnection = null;
                    }
                }

                // The before and after log entries bracket the export call. An exception from the
                // export leaves the "After" entry unwritten and propagates to the caller.
                Service1.WriteLog(Service1.LogType.DEBUG, "iOS Agent Before PostCGI: " + sample.DeviceID, EventLogEntryType.Information, 1001);
                // The record text, the device ID, the user ID and the HTML-encoded device name are
                // passed to the inventory writer along with the fixed tag "iOSINFOENROLL".
                Exporting.WriteDeviceInfoToInventory(sb.ToString(), messageId, sample.UserID, HttpUtility.HtmlEncode(System.Convert.ToString(sample.InventoryData.deviceName)), "iOSINFOENROLL");
                Service1.WriteLog(Service1.LogType.DEBUG, "iOS Agent After PostCGI: " + sample.DeviceID, EventLogEntryType.Information, 1001);
            }
            return success;
        }

        /// <summary>
        /// Decodes a DEVICEINFORMATION payload and appends identity, capacity and MAC fields, plus
        /// cellular fields when the device reports an equipment ID. A failure at any step is
        /// logged, and the lines appended before it stay in the record.
        /// </summary>
        private static void SaveSystemInformation(string deviceid, string logData, StringBuilder sb)
        {
            string modelid = string.Empty;
            string huid = string.Empty;

            try
            {
                string decompString = DecompressString(logData);
                EvdeVio.Response.DeviceInformationResponse devInfo = new EvdeVio.Response.DeviceInformationResponse(decompString);
                // The mobile device ID is the serial number prefixed with "Appl". A serial
                // "ABC123" becomes "ApplABC123", and the same value is written as both the Device
                // ID and the EAS ID.
                modelid = "Appl" + devInfo.QueryResponse.SerialNumber;
                // The device name is HTML-encoded for the iOS Device - Device Name key only, so
                // "Lab & Test" is written as "Lab &amp; Test".
                huid = HttpUtility.HtmlEncode(System.Convert.ToString(devInfo.QueryResponse.DeviceName));

                Exporting.AppendBnf(sb, "Mobile Device Attributes - Device ID", modelid);
                Exporting.AppendBnf(sb, "Mobile Device Attributes - Phone Number", System.Convert.ToString(devInfo.QueryResponse.PhoneNumber));
                Exporting.AppendBnf(sb, "Mobile Device Attributes - Mobile Carrier", System.Convert.ToString(devInfo.QueryResponse.SIMCarrierNetwork));
                // These lines are appended after the empty EAS ID and Phone Number placeholders
                // from RegisterDevice, so the record carries both lines for each key.
                Exporting.AppendBnf(sb, "Mobile Identification - EAS ID", modelid);
                Exporting.AppendBnf(sb, "Mobile Identification - Phone Number", System.Convert.ToString(devInfo.QueryResponse.PhoneNumber));
                Exporting.AppendBnf(sb, "Mobile iOS Device - Device ID", deviceid);
                Exporting.AppendBnf(sb, "Mobile iOS Device - UDID", devInfo.QueryResponse.UDID);
                Exporting.AppendBnf(sb, "Mobile iOS Device - Serial Number", System.Convert.ToString(devInfo.QueryResponse.SerialNumber));
                Exporting.AppendBnf(sb, "Mobile iOS Device - Device Name", huid);
                Exporting.AppendBnf(sb, "Mobile iOS Device - Device Model", System.Convert.ToString(devInfo.QueryResponse.Model));
                Exporting.AppendBnf(sb, "Mobile iOS Device - Model Name", System.Convert.ToString(devInfo.QueryResponse.ModelName));
                Exporting.AppendBnf(sb, "Mobile iOS Device - OS Version", System.Convert.ToString(devInfo.QueryResponse.OSVersion));
                Exporting.AppendBnf(sb, "Mobile iOS Device - Build Version", System.Convert.ToString(devInfo.QueryResponse.BuildVersion));
                Exporting.AppendBnf(sb, "Mobile iOS Device - Device Capacity", System.Convert.ToString(devInfo.QueryResponse.DeviceCapacity));
                Exporting.AppendBnf(sb, "Mobile iOS Device - Available Capacity", System.Convert.ToString(devInfo.QueryResponse.AvailableDeviceCapacity));
                Exporting.AppendBnf(sb, "Mobile iOS Device - Bluetooth MAC", System.Convert.ToString(devInfo.QueryResponse.BluetoothMAC));
                Exporting.AppendBnf(sb, "Mobile iOS Device - Wifi MAC", System.Convert.ToString(devInfo.QueryResponse.WiFiMAC));
                Exporting.AppendBnf(sb, "Mobile iOS Device - Product Name", System.Convert.ToString(devInfo.QueryResponse.ProductName));

                // Cellular fields are written only when IMEI or MEID differs from the empty
                // string. A null value also differs from "", so a response carrying neither field
                // still enters this block.
                if (devInfo.QueryResponse.IMEI != "" || devInfo.QueryResponse.MEID != "")
                {
                    Exporting.AppendBnf(sb, "Mobile Phone - Modem Firmware Version", System.Convert.ToString(devInfo.QueryResponse.ModemFirmwareVersion));
                    Exporting.AppendBnf(sb, "Mobile Phone - Carrier Settings Version", System.Convert.ToString(devInfo.QueryResponse.CarrierSettingsVersion));
                    Exporting.AppendBnf(sb, "Mobile Phone - Current Carrier Network", System.Convert.ToString(devInfo.QueryResponse.CurrentCarrierNetwork));
                    Exporting.AppendBnf(sb, "Mobile Phone - Current MCC", System.Convert.ToString(devInfo.QueryResponse.CurrentMCC));
                    Exporting.AppendBnf(sb, "Mobile Phone - Current MNC", System.Convert.ToString(devInfo.QueryResponse.CurrentMNC));
                    Exporting.AppendBnf(sb, "Mobile Phone - Data Roaming Enabled", System.Convert.ToString(devInfo.QueryResponse.DataRoamingEnabled));
                    Exporting.AppendBnf(sb, "Mobile Phone - ICCID", System.Convert.ToString(devInfo.QueryResponse.ICCID));

                    // IMEI is preferred; MEID is used only when IMEI is exactly the empty string.
                    if (devInfo.QueryResponse.IMEI != "")
                    {
                        Exporting.AppendBnf(sb, "Mobile Phone - Equipment ID", System.Convert.ToString(devInfo.QueryResponse.IMEI));
                    }
                    else
                    {
                        Exporting.AppendBnf(sb, "Mobile Phone - Equipment ID", System.Convert.ToString(devInfo.QueryResponse.MEID));
                    }

                    Exporting.AppendBnf(sb, "Mobile Phone - Phone Number", System.Convert.ToString(devInfo.QueryResponse.PhoneNumber));
                    Exporting.AppendBnf(sb, "Mobile Phone - SIM Carrier Network", System.Convert.ToString(devInfo.QueryResponse.SIMCarrierNetwork));

                    // Subscriber MCC and MNC fall back to the SIM values only when the subscriber
                    // value is null; an empty subscriber value is written as empty.
                    if (devInfo.QueryResponse.SubscriberMCC != null)
                    {
                        Exporting.AppendBnf(sb, "Mobile Phone - Subscriber MCC", System.Convert.ToString(devInfo.QueryResponse.SubscriberMCC));
                    }
                    else
                    {
                        Exporting.AppendBnf(sb, "Mobile Phone - Subscriber MCC", System.Convert.ToString(devInfo.QueryResponse.SIMMCC));
                    }

                    if (devInfo.QueryResponse.SubscriberMNC != null)
                    {
                        Exporting.AppendBnf(sb, "Mobile Phone - Subscriber MNC", System.Convert.ToString(devInfo.QueryResponse.SubscriberMNC));
                    }
                    else
                    {
                        Exporting.AppendBnf(sb, "Mobile Phone - Subscriber MNC", System.Convert.ToString(devInfo.QueryResponse.SIMMNC));
                    }

                    Exporting.AppendBnf(sb, "Mobile Phone - Roaming", System.Convert.ToString(devInfo.QueryResponse.isRoaming));
                    Exporting.AppendBnf(sb, "Mobile Phone - Cellular Technology", System.Convert.ToString(devInfo.QueryResponse.CellularTechnology));
                }
            }
            catch (Exception ex)
            {
                // Logged under the device ID; the caller continues with its next row.
                Service1.WriteLog(Service1.LogType.ERROR, "iOS MDM Agent Device Inventory: " + deviceid + "-" + ex.Message, EventLogEntryType.Information, 1001);
            }
        }

        /// <summary>
        /// Writes ten lines per installed configuration profile. The lines are keyed by the
        /// HTML-encoded payload identifier, so two profiles with the same identifier write to the
        /// same keys.
        /// </summary>
        private static void SaveProfileInformation(string deviceid, string logData, StringBuilder sb)
        {
            string modelid = string.Empty;
            string huid = string.Empty;

            try
            {
                string decompString = DecompressString(logData);
                EvdeVio.Response.ProfileListResponse profileList = new EvdeVio.Response.ProfileListResponse(decompString);

                foreach (EvdeVio.Response.ProfileListResponse.Profile iosProfile in profileList.Profiles)
                {
                    // Encoding keeps markup characters out of the key text; an identifier such as
                    // "a&b" becomes "a&amp;b" inside the key.
                    modelid = HttpUtility.HtmlEncode(System.Convert.ToString(iosProfile.PayloadIdentifier));
                    Exporting.AppendBnf(sb, "Mobile iOS Profile - (Payload Identifier:" + modelid + ") - Payload UUID", System.Convert.ToString(iosProfile.PayloadUUID));
                    Exporting.AppendBnf(sb, "Mobile iOS Profile - (Payload Identifier:" + modelid + ") - Payload Description", System.Convert.ToString(iosProfile.PayloadDescription));
                    Exporting.AppendBnf(sb, "Mobile iOS Profile - (Payload Identifier:" + modelid + ") - Payload Name", System.Convert.ToString(iosProfile.PayloadDisplayName));
                    Exporting.AppendBnf(sb, "Mobile iOS Profile - (Payload Identifier:" + modelid + ") - Payload Organization", System.Convert.ToString(iosProfile.PayloadOrganization));
                    Exporting.AppendBnf(sb, "Mobile iOS Profile - (Payload Identifier:" + modelid + ") - Payload Type", System.Convert.ToString(iosProfile.PayloadType));
                    Exporting.AppendBnf(sb, "Mobile iOS Profile - (Payload Identifier:" + modelid + ") - Payload Version", System.Convert.ToString(iosProfile.PayloadVersion));
                    Exporting.AppendBnf(sb, "Mobile iOS Profile - (Payload Identifier:" + modelid + ") - Removal Disallowed", System.Convert.ToString(iosProfile.PayloadRemovalDisallowed));
                    Exporting.AppendBnf(sb, "Mobile iOS Profile - (Payload Identifier:" + modelid + ") - Removal Passcode", System.Convert.ToString(iosProfile.HasRemovalPasscode));
                    Exporting.AppendBnf(sb, "Mobile iOS Profile - (Payload Identifier:" + modelid + ") - Encrypted", System.Convert.ToString(iosProfile.IsEncrypted));
                    Exporting.AppendBnf(sb, "Mobile iOS Profile - (Payload Identifier:" + modelid + ") - Managed", System.Convert.ToString(iosProfile.IsManaged));

                }
            }
            catch (Exception ex)
            {
                Service1.WriteLog(Service1.LogType.ERROR, "iOS MDM Agent Profile Inventory: " + deviceid + "-" + ex.Message, EventLogEntryType.Information, 1001);
            }
        }

        /// <summary>
        /// Writes one group of certificate details per certificate, keyed by the HTML-encoded
        /// common name, with validity dates in Unix seconds. A certificate that fails partway stops
        /// the loop, and the certificates after it are not written.
        /// </summary>
        private static void SaveCertificateInformation(string deviceid, string logData, StringBuilder sb)
        {
            string modelid = string.Empty;

            try
            {
                string decompString = DecompressString(logData);
                EvdeVio.Response.CertificateListResponse certList = new EvdeVio.Response.CertificateListResponse(decompString);

                foreach (EvdeVio.Response.CertificateListResponse.Certificate iosCert in certList.Certificates)
                {
                    modelid = HttpUtility.HtmlEncode(System.Convert.ToString(iosCert.CommonName));
                    Exporting.AppendBnf(sb, "Mobile iOS Certificate - (Common Name:" + modelid + ") - Certificate Data", System.Convert.ToString(iosCert.RawCertificateData));
                    Exporting.AppendBnf(sb, "Mobile iOS Certificate - (Common Name:" + modelid + ") - Certificate Identity", System.Convert.ToString(iosCert.IsIdentity));
                    Exporting.AppendBnf(sb, "Mobile iOS Certificate - (Common Name:" + modelid + ") - Friendly Name", System.Convert.ToString(iosCert.Certificate.FriendlyName));
                    Exporting.AppendBnf(sb, "Mobile iOS Certificate - (Common Name:" + modelid + ") - Private Key", System.Convert.ToString(iosCert.Certificate.HasPrivateKey));
                    Exporting.AppendBnf(sb, "Mobile iOS Certificate - (Common Name:" + modelid + ") - Issuer", System.Convert.ToString(iosCert.Certificate.Issuer));
                    Exporting.AppendBnf(sb, "Mobile iOS Certificate - (Common Name:" + modelid + ") - Issuer Name", System.Convert.ToString(iosCert.Certificate.IssuerName.Name));
                    // Validity bounds go through the same epoch-seconds conversion as the scan
                    // dates, so all time values in the record share one unit.
                    Exporting.AppendBnf(sb, "Mobile iOS Certificate - (Common Name:" + modelid + ") - Not After", Exporting.GetSecondsSinceUNIXEpochTime(iosCert.Certificate.NotAfter).ToString());
                    Exporting.AppendBnf(sb, "Mobile iOS Certificate - (Common Name:" + modelid + ") - Not Before", Exporting.GetSecondsSinceUNIXEpochTime(iosCert.Certificate.NotBefore).ToString());
                    Exporting.AppendBnf(sb, "Mobile iOS Certificate - (Common Name:" + modelid + ") - Serial Number", System.Convert.ToString(iosCert.Certificate.SerialNumber));
                    Exporting.AppendBnf(sb, "Mobile iOS Certificate - (Common Name:" + modelid + ") - Signature Algorithm", System.Convert.ToString(iosCert.Certificate.SignatureAlgorithm));
                    Exporting.AppendBnf(sb, "Mobile iOS Certificate - (Common Name:" + modelid + ") - Subject", System.Convert.ToString(iosCert.Certificate.Subject));
                    Exporting.AppendBnf(sb, "Mobile iOS Certificate - (Common Name:" + modelid + ") - Subject Name", System.Convert.ToString(iosCert.Certificate.SubjectName.Name));
                    Exporting.AppendBnf(sb, "Mobile iOS Certificate - (Common Name:" + modelid + ") - Thumbprint", System.Convert.ToString(iosCert.Certificate.Thumbprint));
                    Exporting.AppendBnf(sb, "Mobile iOS Certificate - (Common Name:" + modelid + ") - Version", System.Convert.ToString(iosCert.Certificate.Version));
                    Exporting.AppendBnf(sb, "Mobile iOS Certificate - (Common Name:" + modelid + ") - Archived", System.Convert.ToString(iosCert.Certificate.Archived));
                }
            }
            catch (Exception ex)
            {
                Service1.WriteLog(Service1.LogType.ERROR, "iOS MDM Agent Certificate Inventory: " + deviceid + "-" + ex.Message, EventLogEntryType.Information, 1001);
            }
        }

        /// <summary>
        /// Writes, for each installed app, program fields, a product definition block, and software
        /// package fields. All three are keyed by name plus bundle identifier.
        /// </summary>
        private static void SaveApplicationInformation(string deviceid, string logData, StringBuilder sb)
        {
            string modelid = string.Empty;
            string huid = string.Empty;

            try
            {
                string decompString = DecompressString(logData);
                EvdeVio.Response.InstalledApplicationListResponse appList = new EvdeVio.Response.InstalledApplicationListResponse(decompString);

                foreach (EvdeVio.Response.InstalledApplicationListResponse.InstalledApplication iosApp in appList.InstalledApplications)
                {
                    // The key joins name and identifier. Name "Notes", identifier
                    // "com.example.notes" and version "2.1" give the key "Notes-com.example.notes"
                    // and the product hash "iOS-Notes-com.example.notes-2.1". Two versions of the
                    // same app therefore share program and package keys but get separate product
                    // hashes.
                    modelid = Exporting.EncodeText(Convert.ToString(iosApp.Name)) + "-" + Exporting.EncodeText(Convert.ToString(iosApp.Identifier));
                    huid = "iOS-" + modelid + "-" + Exporting.EncodeText(System.Convert.ToString(iosApp.Version));
                    Exporting.AppendBnf(sb, "Mobile iOS Program - (Program Name:" + modelid + ") - Version", System.Convert.ToString(iosApp.Version));
                    Exporting.AppendBnf(sb, "Mobile iOS Program - (Program Name:" + modelid + ") - Identifier", System.Convert.ToString(iosApp.Identifier));
                    Exporting.AppendBnf(sb, "Mobile iOS Program - (Program Name:" + modelid + ") - Bundle Size", iosApp.BundleSize.ToString());
                    Exporting.AppendBnf(sb, "Mobile iOS Program - (Program Name:" + modelid + ") - Dynamic Size", iosApp.DynamicSize.ToString());
                    // The product definition is appended with raw Append calls rather than
                    // AppendBnf. It is a header line naming the hash, then "_BeginProdDef", the
                    // XML-style Product element with one File element, and "_EndContents", each
                    // ending in CRLF. These lines must stay together in this order.
                    sb.Append("Product - (Hash:" + huid + ") - Definition ID=" + huid + "\r\n");
                    sb.Append("_BeginProdDef\r\n");
                    // The company attribute carries the bundle identifier, and the product code
                    // carries the same hash as the header line.
                    sb.Append("<Product Name=\"" + Exporting.EncodeText(Convert.ToString(iosApp.Name)) + "\" Version=\"" + Exporting.EncodeText(Convert.ToString(iosApp.Version)) + "\" Company=\"" + Exporting.EncodeText(Convert.ToString(iosApp.Identifier)) + "\" productcode=\"" + huid + "\" > \r\n");
                    sb.Append("<File Name=\"" + Exporting.EncodeText(Convert.ToString(iosApp.Name)) + "\" Version=\"" + Exporting.EncodeText(Convert.ToString(iosApp.Version)) + "\" Size=\"" + iosApp.DynamicSize.ToString() + "\" Desc=\"" + modelid + "\" />\r\n");
                    sb.Append("</Product>\r\n");
                    sb.Append("_EndContents\r\n");
                    // Package fields reuse the program key as their Path, and the bundle
                    // identifier as the vendor.
                    Exporting.AppendBnf(sb, "Software - Package - (Path:" + modelid + ") - Name", Convert.ToString(iosApp.Name));
                    // The file date is the time of this export, not a date taken from the device,
                    // so it changes on every run.
                    Exporting.AppendBnf(sb, "Software - Package - (Path:" + modelid + ") - File Date", Exporting.GetSecondsSinceUNIXEpochTime(System.DateTime.Now).ToString());
                    Exporting.AppendBnf(sb, "Software - Package - (Path:" + modelid + ") - Version", System.Convert.ToString(iosApp.Version));
                    Exporting.AppendBnf(sb, "Software - Package - (Path:" + modelid + ") - Vendor", System.Convert.ToString(iosApp.Identifier));
                    Exporting.AppendBnf(sb, "Software - Package - (Path:" + modelid + ") - File Size", iosApp.DynamicSize.ToString());
                }
            }
            catch (Exception ex)
            {
                Service1.WriteLog(Service1.LogType.ERROR, "iOS MDM Agent Application Inventory: " + deviceid + "-" + ex.Message, EventLogEntryType.Information, 1001);
            }
        }

        /// <summary>
        /// Writes the expiry, in Unix seconds, and the UUID of each provisioning profile, keyed by
        /// its HTML-encoded name; profiles with equal names share keys.
        /// </summary>
        private static void SaveProvisioningInformation(string deviceid, string logData, StringBuilder sb)
        {
            string modelid = string.Empty;

            try
            {
                string decompString = DecompressString(logData);
                EvdeVio.Response.ProvisioningProfileListResponse provList = new EvdeVio.Response.ProvisioningProfileListResponse(decompString);

                foreach (EvdeVio.Response.ProvisioningProfileListResponse.ProvisioningProfile iosProvProfile in provList.ProvisioningProfiles)
                {
                    modelid = HttpUtility.HtmlEncode(System.Convert.ToString(iosProvProfile.Name));
                    Exporting.AppendBnf(sb, "Mobile iOS Provisioning Profile - (Payload Name:" + modelid + ") - Expiration Date", Exporting.GetSecondsSinceUNIXEpochTime(iosProvProfile.ExpiryDate).ToString());
                    Exporting.AppendBnf(sb, "Mobile iOS Provisioning Profile - (Payload Name:" + modelid + ") - Payload UUID", System.Convert.ToString(iosProvProfile.UUID));
                }
            }
            catch (Exception ex)
            {
                Service1.WriteLog(Service1.LogType.ERROR, "iOS MDM Agent Provisioning Profile Inventory: " + deviceid + "-" + ex.Message, EventLogEntryType.Information, 1001);
            }
        }

        /// <summary>
        /// Writes the global restriction set and then one set per profile restriction. Flags are
        /// written as "1" or "0", numeric limits only when present, and ratings always. A failure
        /// anywhere, including a missing global set, logs and drops the rest of this payload,
        /// profile sets included.
        /// </summary>
        private static void SaveRestrictionInformation(string deviceid, string logData, StringBuilder sb)
        {
            string modelid = string.Empty;

            try
            {
                string decompString = DecompressString(logData);
                EvdeVio.Response.RestrictionsResponse restrictions = new EvdeVio.Response.RestrictionsResponse(decompString);

                // Each flag goes through Convert.ToInt32 and then to a string, so true is written
                // as "1" and false as "0".
                Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Allow Adding Game Center Friends", System.Convert.ToString(Convert.ToInt32(restrictions.GlobalRestrictions.RestrictedBools.AllowAddingGameCenterFriends)));
                Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Allow App Installation", System.Convert.ToString(Convert.ToInt32(restrictions.GlobalRestrictions.RestrictedBools.AllowAppInstallation)));
                Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Allow Camera", System.Convert.ToString(Convert.ToInt32(restrictions.GlobalRestrictions.RestrictedBools.AllowCamera)));
                Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Allow Explicit Content", System.Convert.ToString(Convert.ToInt32(restrictions.GlobalRestrictions.RestrictedBools.AllowExplicitContent)));
                // The Background Fetch key is filled from the roaming-specific background-fetch
                // flag.
                Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Allow Background Fetch", System.Convert.ToString(Convert.ToInt32(restrictions.GlobalRestrictions.RestrictedBools.AllowGlobalBackgroundFetchWhenRoaming)));
                Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Allow In App Purchases", System.Convert.ToString(Convert.ToInt32(restrictions.GlobalRestrictions.RestrictedBools.AllowInAppPurchases)));
                Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Allow iTunes", System.Convert.ToString(Convert.ToInt32(restrictions.GlobalRestrictions.RestrictedBools.AllowiTunes)));
                Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Allow Multi-player Gaming", System.Convert.ToString(Convert.ToInt32(restrictions.GlobalRestrictions.RestrictedBools.AllowMultiplayerGaming)));
                Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Allow Safari", System.Convert.ToString(Convert.ToInt32(restrictions.GlobalRestrictions.RestrictedBools.AllowSafari)));
                Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Allow Screen Shot", System.Convert.ToString(Convert.ToInt32(restrictions.GlobalRestrictions.RestrictedBools.AllowScreenShot)));
                Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Allow Simple", System.Convert.ToString(Convert.ToInt32(restrictions.GlobalRestrictions.RestrictedBools.AllowSimple)));
                Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Allow Video Conferencing", System.Convert.ToString(Convert.ToInt32(restrictions.GlobalRestrictions.RestrictedBools.AllowVideoConferencing)));
                Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Allow Voice Dialing", System.Convert.ToString(Convert.ToInt32(restrictions.GlobalRestrictions.RestrictedBools.AllowVoiceDialing)));
                Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Allow YouTube", System.Convert.ToString(Convert.ToInt32(restrictions.GlobalRestrictions.RestrictedBools.AllowYouTube)));
                Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Force Encrypted Backup", System.Convert.ToString(Convert.ToInt32(restrictions.GlobalRestrictions.RestrictedBools.ForceEncryptedBackup)));
                Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Force PIN", System.Convert.ToString(Convert.ToInt32(restrictions.GlobalRestrictions.RestrictedBools.ForcePIN)));
                Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Require Alphanumeric", System.Convert.ToString(Convert.ToInt32(restrictions.GlobalRestrictions.RestrictedBools.RequireAlphanumeric)));
                Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Safari Allow Auto Fill", System.Convert.ToString(Convert.ToInt32(restrictions.GlobalRestrictions.RestrictedBools.SafariAllowAutoFill)));
                Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Safari Allow JavaScript", System.Convert.ToString(Convert.ToInt32(restrictions.GlobalRestrictions.RestrictedBools.SafariAllowJavaScript)));
                Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Safari Allow Popups", System.Convert.ToString(Convert.ToInt32(restrictions.GlobalRestrictions.RestrictedBools.SafariAllowPopups)));
                Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Safari Force Fraud Warning", System.Convert.ToString(Convert.ToInt32(restrictions.GlobalRestrictions.RestrictedBools.SafariForceFraudWarning)));

                // int.MinValue marks a limit the response did not set. Such limits are left out of
                // the record rather than written as that number, and the same rule applies to the
                // other six limits.
                if (restrictions.GlobalRestrictions.RestrictedValues.MaxFailedAttempts != int.MinValue)
                {
                    Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Max Failed Attempts", System.Convert.ToString(restrictions.GlobalRestrictions.RestrictedValues.MaxFailedAttempts));
                }
                if (restrictions.GlobalRestrictions.RestrictedValues.MaxGracePeriod != int.MinValue)
                {
                    Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Max Grace Period", System.Convert.ToString(restrictions.GlobalRestrictions.RestrictedValues.MaxGracePeriod));
                }
                if (restrictions.GlobalRestrictions.RestrictedValues.MaxInactivity != int.MinValue)
                {
                    Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Max Inactivity", System.Convert.ToString(restrictions.GlobalRestrictions.RestrictedValues.MaxInactivity));
                }
                if (restrictions.GlobalRestrictions.RestrictedValues.MaxPINAgeInDays != int.MinValue)
                {
                    Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Max PIN Age In Days", System.Convert.ToString(restrictions.GlobalRestrictions.RestrictedValues.MaxPINAgeInDays));
                }
                if (restrictions.GlobalRestrictions.RestrictedValues.MinComplexChars != int.MinValue)
                {
                    Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Min Complex Characters", System.Convert.ToString(restrictions.GlobalRestrictions.RestrictedValues.MinComplexChars));
                }
                if (restrictions.GlobalRestrictions.RestrictedValues.MinLength != int.MinValue)
                {
                    Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Min Length", System.Convert.ToString(restrictions.GlobalRestrictions.RestrictedValues.MinLength));
                }
                if (restrictions.GlobalRestrictions.RestrictedValues.PINHistory != int.MinValue)
                {
                    Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - PIN History", System.Convert.ToString(restrictions.GlobalRestrictions.RestrictedValues.PINHistory));
                }

                // Rating values are written without a presence check, so an absent rating appears
                // as its empty string form.
                Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Rating Apps", System.Convert.ToString(restrictions.GlobalRestrictions.RestrictedValues.RatingApps));
                Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Rating Movies", System.Convert.ToString(restrictions.GlobalRestrictions.RestrictedValues.RatingMovies));
                Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Rating Region", System.Convert.ToString(restrictions.GlobalRestrictions.RestrictedValues.RatingRegion));
                Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Rating TV Shows", System.Convert.ToString(restrictions.GlobalRestrictions.RestrictedValues.RatingTVShows));
                // Cookie acceptance goes through Convert.ToInt32, so it is written as a number.
                Exporting.AppendBnf(sb, "Mobile iOS Global Restrictions - Safari Accept Cookies", System.Convert.ToString(Convert.ToInt32(restrictions.GlobalRestrictions.RestrictedValues.SafariAcceptCookies)));


                // Profile-level restrictions are optional in the response; a null list skips this
                // section, while the global set above is always read.
                if (restrictions.ProfileRestrictions != null)
                {
                    foreach (EvdeVio.Response.RestrictionsResponse.ProfileRestriction iosProfileRestriction in restrictions.ProfileRestrictions)
                    {
                        // Keys are built from the HTML-encoded profile identifier, the same way as
                        // in the profile section, so entries for one profile can be matched across
                        // both sections.
                        modelid = HttpUtility.HtmlEncode(System.Convert.ToString(iosProfileRestriction.Identifier));

                        Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Allow Adding Game Center Friends", System.Convert.ToString(Convert.ToInt32(iosProfileRestriction.RestrictedBools.AllowAddingGameCenterFriends)));
                        Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Allow App Installation", System.Convert.ToString(Convert.ToInt32(iosProfileRestriction.RestrictedBools.AllowAppInstallation)));
                        Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Allow Camera", System.Convert.ToString(Convert.ToInt32(iosProfileRestriction.RestrictedBools.AllowCamera)));
                        Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Allow Explicit Content", System.Convert.ToString(Convert.ToInt32(iosProfileRestriction.RestrictedBools.AllowExplicitContent)));
                        Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Allow Background Fetch", System.Convert.ToString(Convert.ToInt32(iosProfileRestriction.RestrictedBools.AllowGlobalBackgroundFetchWhenRoaming)));
                        Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Allow In App Purchases", System.Convert.ToString(Convert.ToInt32(iosProfileRestriction.RestrictedBools.AllowInAppPurchases)));
                        Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Allow iTunes", System.Convert.ToString(Convert.ToInt32(iosProfileRestriction.RestrictedBools.AllowiTunes)));
                        Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Allow Multi-player Gaming", System.Convert.ToString(Convert.ToInt32(iosProfileRestriction.RestrictedBools.AllowMultiplayerGaming)));
                        Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Allow Safari", System.Convert.ToString(Convert.ToInt32(iosProfileRestriction.RestrictedBools.AllowSafari)));
                        Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Allow Screen Shot", System.Convert.ToString(Convert.ToInt32(iosProfileRestriction.RestrictedBools.AllowScreenShot)));
                        Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Allow Simple", System.Convert.ToString(Convert.ToInt32(iosProfileRestriction.RestrictedBools.AllowSimple)));
                        Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Allow Video Conferencing", System.Convert.ToString(Convert.ToInt32(iosProfileRestriction.RestrictedBools.AllowVideoConferencing)));
                        Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Allow Voice Dialing", System.Convert.ToString(Convert.ToInt32(iosProfileRestriction.RestrictedBools.AllowVoiceDialing)));
                        Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Allow YouTube", System.Convert.ToString(Convert.ToInt32(iosProfileRestriction.RestrictedBools.AllowYouTube)));
                        Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Force Encrypted Backup", System.Convert.ToString(Convert.ToInt32(iosProfileRestriction.RestrictedBools.ForceEncryptedBackup)));
                        Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Force PIN", System.Convert.ToString(Convert.ToInt32(iosProfileRestriction.RestrictedBools.ForcePIN)));
                        Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Require Alphanumeric", System.Convert.ToString(Convert.ToInt32(iosProfileRestriction.RestrictedBools.RequireAlphanumeric)));
                        Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Safari Allow Auto Fill", System.Convert.ToString(Convert.ToInt32(iosProfileRestriction.RestrictedBools.SafariAllowAutoFill)));
                        Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Safari Allow JavaScript", System.Convert.ToString(Convert.ToInt32(iosProfileRestriction.RestrictedBools.SafariAllowJavaScript)));
                        Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Safari Allow Popups", System.Convert.ToString(Convert.ToInt32(iosProfileRestriction.RestrictedBools.SafariAllowPopups)));
                        Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Safari Force Fraud Warning", System.Convert.ToString(Convert.ToInt32(iosProfileRestriction.RestrictedBools.SafariForceFraudWarning)));

                        // Same int.MinValue rule as for the global limits: an unset limit is left
                        // out for this profile.
                        if (iosProfileRestriction.RestrictedValues.MaxFailedAttempts != int.MinValue)
                        {
                            Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Max Failed Attempts", System.Convert.ToString(iosProfileRestriction.RestrictedValues.MaxFailedAttempts));
                        }
                        if (iosProfileRestriction.RestrictedValues.MaxGracePeriod != int.MinValue)
                        {
                            Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Max Grace Period", System.Convert.ToString(iosProfileRestriction.RestrictedValues.MaxGracePeriod));
                        }
                        if (iosProfileRestriction.RestrictedValues.MaxInactivity != int.MinValue)
                        {
                            Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Max Inactivity", System.Convert.ToString(iosProfileRestriction.RestrictedValues.MaxInactivity));
                        }
                        if (iosProfileRestriction.RestrictedValues.MaxPINAgeInDays != int.MinValue)
                        {
                            Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Max PIN Age In Days", System.Convert.ToString(iosProfileRestriction.RestrictedValues.MaxPINAgeInDays));
                        }
                        if (iosProfileRestriction.RestrictedValues.MinComplexChars != int.MinValue)
                        {
                            Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Min Complex Characters", System.Convert.ToString(iosProfileRestriction.RestrictedValues.MinComplexChars));
                        }
                        if (iosProfileRestriction.RestrictedValues.MinLength != int.MinValue)
                        {
                            Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Min Length", System.Convert.ToString(iosProfileRestriction.RestrictedValues.MinLength));
                        }
                        if (iosProfileRestriction.RestrictedValues.PINHistory != int.MinValue)
                        {
                            Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - PIN History", System.Convert.ToString(iosProfileRestriction.RestrictedValues.PINHistory));
                        }

                        Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Rating Apps", System.Convert.ToString(iosProfileRestriction.RestrictedValues.RatingApps));
                        Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Rating Movies", System.Convert.ToString(iosProfileRestriction.RestrictedValues.RatingMovies));
                        Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Rating Region", System.Convert.ToString(iosProfileRestriction.RestrictedValues.RatingRegion));
                        Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Rating TV Shows", System.Convert.ToString(iosProfileRestriction.RestrictedValues.RatingTVShows));
                        Exporting.AppendBnf(sb, "Mobile iOS Profile Restrictions - (Payload Identifier:" + modelid + ") - Safari Accept Cookies", System.Convert.ToString(Convert.ToInt32(iosProfileRestriction.RestrictedValues.SafariAcceptCookies)));
                    }
                }
            }
            catch (Exception ex)
            {
                Service1.WriteLog(Service1.LogType.ERROR, "iOS MDM Agent Restrictions: " + deviceid + "-" + ex.Message, EventLogEntryType.Information, 1001);
            }
        }

        /// <summary>
        /// Appends four security fields from a SECURITYINFO payload, each in its default string
        /// form; a decode or parse failure is logged and nothing from this payload is written.
        /// </summary>
        private static void SaveSecurityInformation(string deviceid, string logData, StringBuilder sb)
        {
            try
            {
                string decompString = DecompressString(logData);
                EvdeVio.Response.SecurityInfoResponse securityInfo = new EvdeVio.Response.SecurityInfoResponse(decompString);

                Exporting.AppendBnf(sb, "Mobile iOS Policy - Encryption Capabilities", System.Convert.ToString(securityInfo.SecurityInformation.HardwareEncryptionCaps));
                Exporting.AppendBnf(sb, "Mobile iOS Policy - Passcode Compliant", System.Convert.ToString(securityInfo.SecurityInformation.PasscodeIsCompliant));
                Exporting.AppendBnf(sb, "Mobile iOS Policy - Passcode Compliant with Profiles", System.Convert.ToString(securityInfo.SecurityInformation.PasscodeIsCompliantWithProfiles));
                Exporting.AppendBnf(sb, "Mobile iOS Policy - Passcode Present", System.Convert.ToString(securityInfo.SecurityInformation.PasscodePresent));
            }
            catch (Exception ex)
            {
                Service1.WriteLog(Service1.LogType.ERROR, "iOS MDM Agent Device Inventory: " + deviceid + "-" + ex.Message, EventLogEntryType.Information, 1001);
            }
        }

        /// <summary>
        /// Reverses a payload stored as Base64 text: a 4-byte length header followed by gzip data.
        /// Returns the UTF-8 text of at most the stated length. Bad Base64 throws FormatException,
        /// and a buffer shorter than four bytes throws from BitConverter. The Save methods catch
        /// and log both.
        /// </summary>
        public static string DecompressString(string compressedText)
        {
            byte[] gzBuffer = Convert.FromBase64String(compressedText);
            using (MemoryStream ms = new MemoryStream())
            {
                // The header is the expected uncompressed byte count, read in the machine's byte
                // order. A header of 0 skips the read loop and yields an empty string.
                int msgLength = BitConverter.ToInt32(gzBuffer, 0);
                // A negative length cannot be a byte count, so the payload is rejected before any
                // decompression.
                if (msgLength < 0)
                {
                    throw new InvalidDataException("Invalid length header.");
                }
                // Only the bytes after the header are gzip data, so the first four are left out of
                // the stream.
                ms.Write(gzBuffer, 4, gzBuffer.Length - 4);

                // The stream is rewound, since writing left its position at the end and GZipStream
                // reads from the current position.
                ms.Position = 0;
                using (MemoryStream output = new MemoryStream())
                {
                    using (GZipStream zip = new GZipStream(ms, CompressionMode.Decompress))
                    {
                        byte[] chunk = new byte[4096];
                        int read;
                        // Reads in chunks of at most 4096 bytes, never asking for more than the
                        // bytes still missing. With a header of 10000 the reads request 4096,
                        // 4096, then 1808. Output beyond the header length is never read, and a
                        // stream that ends early returns only the bytes produced.
                        while (output.Length < msgLength && (read = zip.Read(chunk, 0, (int)Math.Min(chunk.Length, msgLength - output.Length))) > 0)
                        {
                            output.Write(chunk, 0, read);
                        }
                    }

                    // GetBuffer may return a larger array than the data written, so only the first
                    // Length bytes are decoded.
                    return Encoding.UTF8.GetString(output.GetBuffer(), 0, (int)output.Length);
                }
            }
        }

        /// <summary>
        /// Translates a raw device type through the lookup table held by Service1. If the lookup
        /// throws for any reason, such as a key not in the table, the raw type string is returned
        /// unchanged.
        /// </summary>
        private static string GetIosDeviceType(string devType)
        {
            string sRet = "Unknown";
            
            try
            {
                sRet = Service1.openWith[devType];
            }
            catch
            {
                sRet = devType;
            }
        
            return sRet;        
        }

        /// <summary>
        /// Reports whether the whole string parses as a 32-bit integer in the current culture. "10"
        /// and " -3 " pass, while "7.1", null, and values beyond Int32 range such as "99999999999"
        /// fail.
        /// </summary>
        private static bool IsNumber(string value)
        {
            int x = 0;

            return int.TryParse(value, out x);
        }
    }
}
