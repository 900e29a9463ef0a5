/*
 * Builds one flat text inventory record for an Android device and hands it to
 * Exporting.WriteDeviceInfoToInventory. RegisterDevice first writes identity, enrolment and
 * compliance keys taken from the AndroidAthenaDeviceRecord. It then reads every stored Inventory
 * row for the same DeviceID and routes each row, by its type, to one of the Save methods. Each
 * Save method decodes its row with DecompressString, deserializes an XML array of samples and
 * appends more keys to the same StringBuilder, so the order in which rows come back sets the order
 * of sections. A failure in the database read or in any one Save method is logged and swallowed,
 * and the record is still posted with whatever had been appended by then.
 */
using System;
using System.Text;
using System.Web;
using System.IO;
using System.IO.Compression;
using System.Xml.Serialization;
using System.ServiceProcess;

namespace PelmeVio.AndroidAthenaInfoDataTypes
{
    /// <summary>
    /// Holds no fields, so every piece of state travels in the StringBuilder that RegisterDevice
    /// creates and passes down to the Save methods.
    /// </summary>
    public static class ExportToLMM
    {
        /// <summary>
        /// Builds the record from sample and the stored inventory rows, then posts it. A label
        /// containing ANDROIDENROLL in any letter case, such as "AndroidEnroll2", switches the
        /// Owner Email and Enrolled handling to the enrolment path.
        /// </summary>
        public static bool RegisterDevice(PelmeVio.AndroidAthenaInfoDataTypes.AndroidAthenaDeviceRecord sample, string label)
        {
            Service1.WriteLog(Service1.LogType.DEBUG, "Android Agent RegisterDevice: " + sample.DeviceID,System.Diagnostics.EventLogEntryType.Information, 1001);
                // Both strings hold the same text, but they are used differently. Manufacturer and
                // Description receive "Android" as written, while OS - Name receives
                // platformLower.ToUpperInvariant(), which is "ANDROID".
                string platform = "Android";
                string platformLower = "Android";
                // success is set to true here and nothing later changes it, so the block below
                // always runs and the method returns true unless an exception escapes.
                bool success = true;
                if (success)
                {
                    //
                    // mold the OS data
                    //
                    string deviceOSVersNumber = sample.InventoryData.device_version;

                    // int.TryParse accepts only a whole integer, so a dotted version such as "4.4"
                    // also lands here. The Regex strips ASCII letters only, so "2.3.6b" becomes
                    // "2.3.6" and "4.4" stays as it is.
                    if (!IsNumber(deviceOSVersNumber))
                    {
                        // filter alpha chars out
                        deviceOSVersNumber = System.Text.RegularExpressions.Regex.Replace(deviceOSVersNumber, "[a-zA-Z]", "");
                    }

                    // Copied once so that the log messages and the final post all use the same
                    // identifier.
                    string deviceID = sample.DeviceID;

                    // The one builder that every AppendBnf call and every Save method writes into;
                    // its ToString result is the record that gets posted.
                    System.Text.StringBuilder bnf = new System.Text.StringBuilder();


                bnf.Length = 0;

                    //
                // Write core device data first, as other inventory types are not updated
                // until core device data is available
                //
                Exporting.AppendBnf(bnf, "Device ID", sample.DeviceID);
                        // UserID fills several keys, including Primary Owner, the SMTP Address,
                        // both Device Name variants and Mobile Identification - User ID.
                        Exporting.AppendBnf(bnf, "Primary Owner", sample.UserID);

                    //
                    // these three fields are only provided on enroll, so appended if enroll client exists
                    //

                    // check for enroll client
                    if (label.ToUpper().Contains("ANDROIDENROLL"))
                    {
                        // For labels that are not enrolment labels, the Owner Email key is left
                        // out entirely rather than sent empty.
                        Exporting.AppendBnf(bnf, "Owner Email", sample.Email);
                    }
                    
                    
                        // A non-empty phone number gives "UserID-phone", for example
                        // "jdoe-5551234". An empty phone number falls back to "UserID-model". A
                        // null phone number is not equal to "", so it takes the phone branch.
                        if (sample.InventoryData.device_phone != "")
                        {
                            Exporting.AppendBnf(bnf, "Device Name", sample.UserID + "-" + Convert.ToString(sample.InventoryData.device_phone));
                        }
                        else
                        {
                            Exporting.AppendBnf(bnf, "Device Name", sample.UserID + "-" + Convert.ToString(sample.InventoryData.device_model));
                        }

                        // Description joins the platform and the model, for example "Android
                        // Pixel". Manufacturer is the fixed platform string, not a value read from
                        // the device.
                        Exporting.AppendBnf(bnf, "Description", platform + " " + Convert.ToString(sample.InventoryData.device_model));
                        Exporting.AppendBnf(bnf, "Manufacturer", platform );
                        Exporting.AppendBnf(bnf, "Model", Convert.ToString(sample.InventoryData.device_model));
                            Exporting.AppendBnf(bnf, "Domain Name", sample.Domain);

                        Exporting.AppendBnf(bnf, "Scan Type", "Mobile Agent");

                        Exporting.AppendBnf(bnf, "Type", "MobileDevice");
                        Exporting.AppendBnf(bnf, "CyviVia Management - Inventory - Scanner - Version", sample.InventoryData.app_version);
                        Exporting.AppendBnf(bnf, "CyviVia Management - Inventory - Scanner - Type", "Mobile Agent");
                        // These two status keys are always sent as the text "0", whatever the
                        // sample contains.
                        Exporting.AppendBnf(bnf, "CyviVia Management - Managed by Management Suite", Convert.ToString(0));
                        Exporting.AppendBnf(bnf, "CyviVia Management - Real-Time Inventory and Monitoring Status", Convert.ToString(0));
                        // Each scan-date key calls DateTime.Now separately, so the three
                        // timestamps can differ if a second boundary passes between the calls.
                        Exporting.AppendBnf(bnf, "Last Hardware Scan Date", Exporting.GetSecondsSinceUNIXEpochTime(DateTime.Now).ToString());
                        Exporting.AppendBnf(bnf, "Last Update Scan Date", Exporting.GetSecondsSinceUNIXEpochTime(DateTime.Now).ToString());
                        Exporting.AppendBnf(bnf, "Mobile Device Attributes - Phone Number", Convert.ToString(sample.InventoryData.device_phone));
                        // android_id feeds this key and, further down, both the UDID and the EAS
                        // ID keys, so all three always carry the same value.
                        Exporting.AppendBnf(bnf, "Mobile Device Attributes - Device ID", sample.InventoryData.android_id);
                        Exporting.AppendBnf(bnf, "Mobile Device Attributes - Wipe State", "None");
                        Exporting.AppendBnf(bnf, "Mobile Device Attributes - Last Sync Time", Exporting.GetSecondsSinceUNIXEpochTime(DateTime.Now).ToString());
                        Exporting.AppendBnf(bnf, "Mobile Device Attributes - Model (Original)", Convert.ToString(sample.InventoryData.device_model));

                        Exporting.AppendBnf(bnf, "Mobile Device Attributes - Server Type", "MDM");
                        // The SMTP Address key takes the UserID and not the user_email field;
                        // user_email is written separately under Mobile Identification - Email
                        // Address.
                        Exporting.AppendBnf(bnf, "Mobile Device Attributes - SMTP Address", sample.UserID);

                        //OS Name
                        Exporting.AppendBnf(bnf, "OS - Name", platformLower.ToUpperInvariant());
                        //OS Version
                        Exporting.AppendBnf(bnf, "OS - Version", deviceOSVersNumber);
                        //IP address
                        Exporting.AppendBnf(bnf, "Network - TCPIP - Address", sample.InventoryData.inet_addresses);

                        //
                        // to be located in CyviVia Management - Inventory registry space
                        //
                        Exporting.AppendBnf(bnf, "Mobile Identification - Device ID", sample.DeviceID);
                        // The keys from here on form the Mobile Identification group. Its Device
                        // Name is the bare UserID, unlike the earlier Device Name, which carries a
                        // phone or model suffix.
                        Exporting.AppendBnf(bnf, "Mobile Identification - User ID", sample.UserID);
                        Exporting.AppendBnf(bnf, "Mobile Identification - Email Address", Convert.ToString(sample.InventoryData.user_email));
                        Exporting.AppendBnf(bnf, "Mobile Identification - Phone Number", Convert.ToString(sample.InventoryData.device_phone));
                        Exporting.AppendBnf(bnf, "Mobile Identification - Device Name", sample.UserID);
                        Exporting.AppendBnf(bnf, "Mobile Identification - Device Type", Convert.ToString(sample.InventoryData.device_model));
                        // The serial number is taken from the check-in data as given, with no
                        // checking or formatting.
                        Exporting.AppendBnf(bnf, "Mobile Identification - Serial Number", sample.InventoryData.device_serial);
                        Exporting.AppendBnf(bnf, "Mobile Identification - UDID", sample.InventoryData.android_id);
                        Exporting.AppendBnf(bnf, "Mobile Identification - EAS ID", sample.InventoryData.android_id);
                        // The text comes from PlatformType's own ToString, so it matches whatever
                        // form that type prints.
                        Exporting.AppendBnf(bnf, "Mobile Identification - Platform Type", sample.PlatformType.ToString());

                    //
                    // this field IS derived in Admin, and used to allow/disallow agent access, so should not be taken from the record
                    //
                    if (label.ToUpper().Contains("ANDROIDENROLL"))
                    {
                        // On the enrolment path, Enrolled is computed from the same five flags
                        // that decide Agent Status below. It is 1 exactly when Agent Status will
                        // read "Enrolled", and 0 when any check fails.
                        if (sample.InventoryData.jailbreakFlag || !sample.InventoryData.eulaFlag || !sample.InventoryData.validUser || !sample.InventoryData.validOS || !sample.InventoryData.validDevice)
                            {
                                Exporting.AppendBnf(bnf, "Mobile Identification - Enrolled", Convert.ToString(0));
                            }
                            else
                            {
                                Exporting.AppendBnf(bnf, "Mobile Identification - Enrolled", Convert.ToString(1));
                            }
                    }
                    else
                    {
                        // Outside enrolment, the record's own Enrolled value is written as text
                        // and the compliance flags are not consulted.
                        Exporting.AppendBnf(bnf, "Mobile Identification - Enrolled", sample.Enrolled.ToString());
                    }
                    //
                    // this field is NOT derived in Admin, and used to allow/disallow agent access, so should be taken from the record
                    //
                    if (sample.Managed)
                        {
                            // The bool Managed is written as "1" or "0", not as "True" or "False".
                            Exporting.AppendBnf(bnf, "Mobile Identification - Managed", Convert.ToString(1));
                        }
                        else
                        {
                            Exporting.AppendBnf(bnf, "Mobile Identification - Managed", Convert.ToString(0));
                        }
                        //
                        // only if registration is sucessful, an authtoken with subsequent agent token will be sent in the
                        // InformationReportResponse
                        //
                        if (sample.Registered)
                        {
                            // Registered is encoded the same way as Managed, as "1" or "0".
                            Exporting.AppendBnf(bnf, "Mobile Identification - Registered", Convert.ToString(1));
                        }
                        else
                        {
                            Exporting.AppendBnf(bnf, "Mobile Identification - Registered", Convert.ToString(0));
                        }
                        // Both tokens are copied from the record unchanged; nothing here validates
                        // them or checks whether they are empty.
                        Exporting.AppendBnf(bnf, "Mobile Identification - Authentication Token", sample.AuthToken);
                        Exporting.AppendBnf(bnf, "Mobile Identification - Agent Device Token", sample.AgentToken);
                        Exporting.AppendBnf(bnf, "Mobile Identification - Language", sample.InventoryData.user_locale);
                        Exporting.AppendBnf(bnf, "Mobile Identification - Management Server", sample.ManagementServer);
                    //Added requirement to indicate the reason the agent is not managed
                    if (sample.InventoryData.jailbreakFlag)
                    {
                        // The checks run in a fixed order and only the first failing one is
                        // reported. A device that is jailbroken and has also not accepted the EULA
                        // shows only "** JAILBROKEN **".
                        Exporting.AppendBnf(bnf, "Mobile Identification - Agent Status", "** JAILBROKEN **");
                    }
                    else if (!sample.InventoryData.eulaFlag)
                    { 
                        Exporting.AppendBnf(bnf, "Mobile Identification - Agent Status", "** EULA NOT ACCEPTED **");       
                    }
                    else if (!sample.InventoryData.validUser)
                    {
                        Exporting.AppendBnf(bnf, "Mobile Identification - Agent Status", "** USER NOT APPROVED **");
                    }
                    else if (!sample.InventoryData.validOS)
                    {
                        Exporting.AppendBnf(bnf, "Mobile Identification - Agent Status", "** OS VERSION NOT APPROVED **");
                    }
                    else if (!sample.InventoryData.validDevice)
                    {
                        Exporting.AppendBnf(bnf, "Mobile Identification - Agent Status", "** DEVICE TYPE NOT APPROVED **");
                    }
                    else
                    {
                        Exporting.AppendBnf(bnf, "Mobile Identification - Agent Status", "Enrolled");
                    }


                    //
                    // get the other inventory data from the database, if available
                    //
                    VistaDB.Provider.VistaDBConnection vistaDbConnection = null;
                    // The reader, command and connection are declared outside the try block so
                    // that the finally block can release whichever of them got created before an
                    // exception.
                    VistaDB.Provider.VistaDBCommand vistaDbCommand = null;
                    VistaDB.Provider.VistaDBDataReader vistaDbDataReader = null;

                    try
                    {
                        // The connection string is supplied by Exporting, and a new connection is
                        // opened and closed on every call.
                        string connectionString = Exporting.GetDBConnectionString();
                        vistaDbConnection = new VistaDB.Provider.VistaDBConnection(connectionString);
                        vistaDbConnection.Open();
                        vistaDbCommand = new VistaDB.Provider.VistaDBCommand();
                        vistaDbCommand.Connection = vistaDbConnection;
                        // There is no ORDER BY, so rows, and therefore sections of the record,
                        // arrive in whatever order the database returns them. Two rows of the same
                        // type append their keys twice.
                        vistaDbCommand.CommandText = "SELECT InventoryType, InventoryData FROM Inventory WHERE DeviceID=@DeviceID";
                        // DeviceID is bound as a parameter and not concatenated into the SQL text.
                        vistaDbCommand.Parameters.Add("@DeviceID", VistaDB.VistaDBType.NVarChar, 100);
                        vistaDbCommand.Parameters["@DeviceID"].Value = sample.DeviceID;
                        vistaDbDataReader = vistaDbCommand.ExecuteReader();

                        // With no rows, the record keeps only the core device keys written above,
                        // and it is still posted.
                        if (vistaDbDataReader.HasRows == true)
                        {
                            while (vistaDbDataReader.Read() == true)
                            {
                                // The type is upper-cased before matching, so "RecordAppList" and
                                // "RECORDAPPLIST" reach the same case. Column 1 holds the
                                // compressed payload that each Save method decodes.
                                switch (vistaDbDataReader.GetString(0).ToUpperInvariant())
                                {
                                    case "RECORDSYSTEMINFORMATION":
                                        SaveSystemInformation(sample.DeviceID, vistaDbDataReader.GetString(1), bnf);
                                        break;
                                    case "RECORDPOLICYSTATUS":
                                        SavePolicyInformation(sample.DeviceID, vistaDbDataReader.GetString(1), bnf);
                                        break;
                                    case "RECORDAUTHENTICATORLIST":
                                        SaveAuthenticatorInformation(sample.DeviceID, vistaDbDataReader.GetString(1), bnf);
                                        break;
                                    case "RECORDAPPLIST":
                                        SaveApplicationInformation(sample.DeviceID, vistaDbDataReader.GetString(1), bnf);
                                        break;
                                    default:
                                        // An unrecognised type is logged as a warning and skipped;
                                        // the remaining rows are still processed.
                                        Service1.WriteLog(Service1.LogType.WARNING, "Android Agent Unknown Inventory Type: " + deviceID + "-" + vistaDbDataReader.GetString(0), System.Diagnostics.EventLogEntryType.Information, 1001);
                                        break;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Catches failures to open, query or read. Keys already appended stay in
                        // bnf, and execution continues to the post below.
                        Service1.WriteLog(Service1.LogType.ERROR, "Android MDM Agent Inventory: " + deviceID + "-" + e.Message, System.Diagnostics.EventLogEntryType.Information, 1001);
                    }
                    finally
                    {
                        // The reader is closed before the command and the connection are disposed,
                        // which is the reverse order of creation.
                        if (vistaDbDataReader != null)
                        {
                            vistaDbDataReader.Close();
                            vistaDbDataReader.Dispose();
                            vistaDbDataReader = null;
                        }
                        if (vistaDbCommand != null)
                        {
                            vistaDbCommand.Dispose();
                            vistaDbCommand = null;
                        }
                        if (vistaDbConnection != null)
                        {
                            vistaDbConnection.Close();
                            vistaDbConnection.Dispose();
                            vistaDbConnection = null;
                        }
                    }

                    // These two debug lines bracket the post, so the log shows whether the call
                    // returned for this device.
                    Service1.WriteLog(Service1.LogType.DEBUG, "Android Agent Before PostCGI: " + deviceID, System.Diagnostics.EventLogEntryType.Information, 1001);
                    // This call runs even after a database failure. The phone number is
                    // HTML-encoded for this argument only; the copies inside bnf stay raw.
                    Exporting.WriteDeviceInfoToInventory(bnf.ToString(), deviceID, sample.UserID, HttpUtility.HtmlEncode(Convert.ToString(sample.InventoryData.device_phone)), "ANDROIDINFO");
                    Service1.WriteLog(Service1.LogType.DEBUG, "Android Agent After PostCGI: " + deviceID, System.Diagnostics.EventLogEntryType.Information, 1001);
                    
                }

            // Always true at this point, because success is never reassigned; failures show up
            // only in the log.
            return success;
            }

        /// <summary>
        /// Decodes the system-information payload and appends processor, battery, memory, Wi-Fi and
        /// cellular keys. An exception part way through leaves the keys already appended in sb, and
        /// they are still posted.
        /// </summary>
        static void SaveSystemInformation(string deviceid, string logData, StringBuilder sb)
        {
            SystemInformationSample[] sampleArray;

            try
            {
                // The payload is decompressed to a string, turned back into UTF-8 bytes and
                // deserialized as an XML array of SystemInformationSample.
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(DecompressString(logData));
                MemoryStream memStream = new MemoryStream(bytes);
                XmlSerializer deserializer = new XmlSerializer(typeof(SystemInformationSample[]));
                sampleArray = (SystemInformationSample[])deserializer.Deserialize(memStream);

                // Every sample in the array appends its full set of keys, so an array with two
                // samples repeats each key twice in the record.
                foreach (SystemInformationSample sampleItem in sampleArray)
                {
                        Exporting.AppendBnf(sb, "Processor - Type", Convert.ToString(sampleItem.SampleData.DeviceCPU));
                        Exporting.AppendBnf(sb, "Processor - Model", Convert.ToString(sampleItem.SampleData.DeviceBuild));
                        Exporting.AppendBnf(sb, "Battery - Voltage (mV)", Convert.ToString(sampleItem.SampleData.BatteryVoltage));
                        Exporting.AppendBnf(sb, "Battery - Temperature (Celsius)", Convert.ToString(sampleItem.SampleData.BatteryTemperature));
                        Exporting.AppendBnf(sb, "Battery - Chemistry", Convert.ToString(sampleItem.SampleData.BatteryType));
                        Exporting.AppendBnf(sb, "Battery - State", Convert.ToString(sampleItem.SampleData.BatteryStatus));
                        Exporting.AppendBnf(sb, "Battery - Battery Condition", Convert.ToString(sampleItem.SampleData.BatteryHealth));
                        // A "%" is appended to the level, so a level of 85 becomes "85%".
                        Exporting.AppendBnf(sb, "Battery - Percent Available", Convert.ToString(sampleItem.SampleData.BatteryLevel) + "%");

                    // Only null counts as offline. Any non-null ExternalPower value, whatever it
                    // contains, reports "Online".
                    if (sampleItem.SampleData.ExternalPower == null)
                    {
                        Exporting.AppendBnf(sb, "Battery - AC Line Status", "Offline");
                    }
                    else{
                    Exporting.AppendBnf(sb, "Battery - AC Line Status", "Online");
                    }

                    // The RAM keys come from internal storage and the Storage keys from external
                    // storage. Convert.ToUInt64 throws on negative or non-numeric input, which
                    // ends this method's output through the catch below.
                    Exporting.AppendBnf(sb, "Memory - RAM Total", Exporting.ConvertToMegabytes(Convert.ToUInt64(sampleItem.SampleData.InternalStorageTotal)));
                    Exporting.AppendBnf(sb, "Memory - RAM Available", Exporting.ConvertToMegabytes(Convert.ToUInt64(sampleItem.SampleData.InternalStorageFree)));
                    Exporting.AppendBnf(sb, "Memory - Storage Total", Exporting.ConvertToMegabytes(Convert.ToUInt64(sampleItem.SampleData.ExternalStorageTotal)));
                    Exporting.AppendBnf(sb, "Memory - Storage Available", Exporting.ConvertToMegabytes(Convert.ToUInt64(sampleItem.SampleData.ExternalStorageFree)));

                    // The comparison is exact and case-sensitive, so only "ENABLED" writes the
                    // adapter keys. The adapter is always numbered 0.
                    if (sampleItem.SampleData.WifiState == "ENABLED"){
                        Exporting.AppendBnf(sb, "Network Adapters - Network Adapter - (Number:0) - SSID", sampleItem.SampleData.WifiNetworkName);
                        Exporting.AppendBnf(sb, "Network Adapters - Network Adapter - (Number:0) - BSSID", sampleItem.SampleData.WifiNetworkID);
                        Exporting.AppendBnf(sb, "Network Adapters - Network Adapter - (Number:0) - Description", "Wireless LAN");
                        Exporting.AppendBnf(sb, "Network Adapters - Network Adapter - (Number:0) - Connector Type", "Wireless LAN");
                        Exporting.AppendBnf(sb, "Network Adapters - Network Adapter - (Number:0) - Network Type", "WIFI");
                        Exporting.AppendBnf(sb, "Network Adapters - Network Adapter - (Number:0) - Physical Address", sampleItem.SampleData.WifiAdapterID);
                        Exporting.AppendBnf(sb, "Network Adapters - Network Adapter - (Number:0) - Received Signal Strength", Convert.ToString(sampleItem.SampleData.WifiSignalStrength));
                        } 

                        // The cellular keys are written whether or not Wi-Fi was enabled.
                        Exporting.AppendBnf(sb, "Mobile Phone - Equipment ID", Convert.ToString(sampleItem.SampleData.MobileEquipmentID));
                        Exporting.AppendBnf(sb, "Mobile Phone - Subscriber ID", Convert.ToString(sampleItem.SampleData.MobileSubscriberID));
                        Exporting.AppendBnf(sb, "Mobile Phone - Phone Number", Convert.ToString(sampleItem.SampleData.DevicePhone));
                        Exporting.AppendBnf(sb, "Mobile Phone - Current Carrier Network", Convert.ToString(sampleItem.SampleData.MobileOperatorName));
                        Exporting.AppendBnf(sb, "Mobile Phone - Roaming", Convert.ToString(sampleItem.SampleData.MobileServiceRoaming));
                        Exporting.AppendBnf(sb, "Mobile Phone - Cellular Technology", Convert.ToString(sampleItem.SampleData.MobilePhoneType));
                        Exporting.AppendBnf(sb, "Mobile Phone - Signal Strength", Convert.ToString(sampleItem.SampleData.MobileSignalStrength));
                        Exporting.AppendBnf(sb, "Mobile Phone - Service State", Convert.ToString(sampleItem.SampleData.MobileServiceState));
                        Exporting.AppendBnf(sb, "Mobile Phone - Network Type", Convert.ToString(sampleItem.SampleData.MobileNetworkType));
                        Exporting.AppendBnf(sb, "Mobile Phone - Operator Code", Convert.ToString(sampleItem.SampleData.MobileOperatorCode));

                    // The operator name is written a second time, here under Mobile Device
                    // Attributes as well as under Mobile Phone.
                    Exporting.AppendBnf(sb, "Mobile Device Attributes - Mobile Carrier", Convert.ToString(sampleItem.SampleData.MobileOperatorName));
                }
            }
            catch (Exception e)
            {
                // The error is logged with the device id, and RegisterDevice carries on with the
                // next row.
                Service1.WriteLog(Service1.LogType.ERROR, "Android MDM Agent Device Inventory: " + deviceid + "-" + e.Message, System.Diagnostics.EventLogEntryType.Information, 1001);
            }        
        }
        /// <summary>
        /// For each installed app, writes a raw product-definition block straight into sb, followed
        /// by Software - Package keys and Mobile Android Program keys that all share one label.
        /// </summary>
        static void SaveApplicationInformation(string deviceid, string logData, StringBuilder sb)
        {
            // Declared once and overwritten for every app; it identifies the app in every key path
            // written below.
            string label = string.Empty;
            AppListSample[] sampleArray;

            try
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(DecompressString(logData));
                MemoryStream memStream = new MemoryStream(bytes);
                XmlSerializer deserializer = new XmlSerializer(typeof(AppListSample[]));
                sampleArray = (AppListSample[])deserializer.Deserialize(memStream);

                foreach (AppListSample sampleItem in sampleArray)
                {
                    // Each sample carries a list of apps, so the record gets one block of keys per
                    // app per sample.
                    foreach (AppInfo sample in sampleItem.SampleData)
                    {
                        // Android products capture the name in this format
                        label = Convert.ToString(sample.AppName) + '-' + Convert.ToString(sample.PackageName);
                        // For AppName "Maps", PackageName "com.example.maps" and VersionName
                        // "9.1", label is "Maps-com.example.maps" and productCode is
                        // "Android-Maps-com.example.maps-9.1". Two apps with the same name and
                        // package share a label, so their package and program keys repeat.
                        string productCode = "Android" + '-' + Exporting.EncodeText(label) + '-' + Exporting.EncodeText(Convert.ToString(sample.VersionName));

                        // This block bypasses AppendBnf. It writes the definition line, then
                        // _BeginProdDef, a Product element holding one File element, and
                        // _EndContents, each line ending in CRLF.
                        sb.Append("Product - (Hash:" + productCode + ") - Definition ID=" + productCode + "\r\n");
                        sb.Append("_BeginProdDef" + "\r\n");

                        sb.Append("<Product Name=\"" + Exporting.EncodeText(Convert.ToString(sample.AppName)) + "\" Version=\"" + Exporting.EncodeText(Convert.ToString(sample.VersionName)) + "\" Company=\"" + Exporting.EncodeText(Convert.ToString(sample.PackageName)) + "\" productcode=\"" + productCode + "\" > \r\n");
                        // The package name goes into the Company attribute, and the label into the
                        // File element's Desc attribute.
                        sb.Append("<File Name=\"" + Exporting.EncodeText(Convert.ToString(sample.AppName)) + "\" Version=\"" + Exporting.EncodeText(Convert.ToString(sample.VersionName)) + "\" Size=\"" + sample.DataSize.ToString() + "\" Desc=\"" + Exporting.EncodeText(label) + "\" />" + "\r\n");

                        sb.Append("</Product>" + "\r\n");
                        sb.Append("_EndContents" + "\r\n");

                        //
                        // Write the software inventory data
                        //
                        Exporting.AppendBnf(sb, "Software - Package - (Path:" + label + ") - Name", Convert.ToString(sample.AppName));
                        // The File Date key uses LastUpdate, so it carries the same seconds value
                        // as the Updated key below.
                        Exporting.AppendBnf(sb, "Software - Package - (Path:" + label + ") - File Date", Exporting.GetSecondsSinceUNIXEpochTime(sample.LastUpdate).ToString());
                        Exporting.AppendBnf(sb, "Software - Package - (Path:" + label + ") - Version", Convert.ToString(sample.VersionName));
                        Exporting.AppendBnf(sb, "Software - Package - (Path:" + label + ") - Vendor", Convert.ToString(sample.PackageName));
                        Exporting.AppendBnf(sb, "Software - Package - (Path:" + label + ") - File Size", sample.DataSize.ToString());

                        //
                        // Write the Android specific inventory data
                        //
                        Exporting.AppendBnf(sb, "Mobile Android Program - (Program Name:" + label + ") - Application Name", Convert.ToString(sample.AppName));
                        Exporting.AppendBnf(sb, "Mobile Android Program - (Program Name:" + label + ") - Package Name", Convert.ToString(sample.PackageName));
                        Exporting.AppendBnf(sb, "Mobile Android Program - (Program Name:" + label + ") - Version Code", Convert.ToString(sample.VersionCode));
                        Exporting.AppendBnf(sb, "Mobile Android Program - (Program Name:" + label + ") - Version Name", Convert.ToString(sample.VersionName));
                        // FirstInstall and LastUpdate are both converted to seconds since the Unix
                        // epoch by Exporting.GetSecondsSinceUNIXEpochTime.
                        Exporting.AppendBnf(sb, "Mobile Android Program - (Program Name:" + label + ") - Installed", Exporting.GetSecondsSinceUNIXEpochTime(sample.FirstInstall).ToString());
                        Exporting.AppendBnf(sb, "Mobile Android Program - (Program Name:" + label + ") - Updated", Exporting.GetSecondsSinceUNIXEpochTime(sample.LastUpdate).ToString());
                        Exporting.AppendBnf(sb, "Mobile Android Program - (Program Name:" + label + ") - Target Level", sample.TargetLevel.ToString());
                        Exporting.AppendBnf(sb, "Mobile Android Program - (Program Name:" + label + ") - Data Path", Convert.ToString(sample.DataPath));
                        Exporting.AppendBnf(sb, "Mobile Android Program - (Program Name:" + label + ") - Source Path", Convert.ToString(sample.SourcePath));
                        Exporting.AppendBnf(sb, "Mobile Android Program - (Program Name:" + label + ") - Public Path", Convert.ToString(sample.PublicPath));
                        Exporting.AppendBnf(sb, "Mobile Android Program - (Program Name:" + label + ") - Code Size", sample.CodeSize.ToString());
                        Exporting.AppendBnf(sb, "Mobile Android Program - (Program Name:" + label + ") - Data Size", sample.DataSize.ToString());
                        Exporting.AppendBnf(sb, "Mobile Android Program - (Program Name:" + label + ") - Cache Size", sample.CacheSize.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                // The error is logged with the device id; product blocks already written for
                // earlier apps stay in sb.
                Service1.WriteLog(Service1.LogType.ERROR, "Android MDM Agent Application Inventory: " + deviceid + "-" + e.Message, System.Diagnostics.EventLogEntryType.Information, 1001);
            }
        }

        /// <summary>
        /// Writes one Authenticator Type key per authenticator, keyed by its Name, plus at most one
        /// account.
        /// </summary>
        static void SaveAuthenticatorInformation(string deviceid, string logData, StringBuilder sb)
        {
            AuthenticatorListSample[] sampleArray;

            try
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(DecompressString(logData));
                MemoryStream memStream = new MemoryStream(bytes);
                XmlSerializer deserializer = new XmlSerializer(typeof(AuthenticatorListSample[]));
                sampleArray = (AuthenticatorListSample[])deserializer.Deserialize(memStream);

                foreach (AuthenticatorListSample sampleItem in sampleArray)
                {
                    foreach (AuthenticatorInfo authenticatorItem in sampleItem.SampleData)
                    {
                        Exporting.AppendBnf(sb, "Mobile Android Account - (Authenticator Name:" + authenticatorItem.Name + ") - Authenticator Type", authenticatorItem.Type);
                        // Only the first account is written, so an authenticator with three
                        // accounts reports just Accounts[0]. An empty array writes the type key
                        // alone.
                        if (authenticatorItem.Accounts.Length > 0)
                        {
                            Exporting.AppendBnf(sb, "Mobile Android Account - (Authenticator Name:" + authenticatorItem.Name + ") - Authenticator Account", authenticatorItem.Accounts[0]);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The error is logged, and keys from earlier authenticators remain in sb.
                Service1.WriteLog(Service1.LogType.ERROR, "Android MDM Agent Authenticator Inventory: " + deviceid + "-" + e.Message, System.Diagnostics.EventLogEntryType.Information, 1001);
            }
        }

        /// <summary>
        /// Appends the device-policy keys, pairing each Effective value with the Requested value of
        /// the same name, and writes one key per active administrator.
        /// </summary>
        static void SavePolicyInformation(string deviceid, string logData, StringBuilder sb)
        {
            PolicyStatusSample[] sampleArray;

            try
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(DecompressString(logData));
                MemoryStream memStream = new MemoryStream(bytes);
                XmlSerializer deserializer = new XmlSerializer(typeof(PolicyStatusSample[]));
                sampleArray = (PolicyStatusSample[])deserializer.Deserialize(memStream);

                foreach (PolicyStatusSample sampleItem in sampleArray)
                {
                    // Both time values are converted to seconds since the Unix epoch; every other
                    // policy value is written through Convert.ToString.
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Current Time", Exporting.GetSecondsSinceUNIXEpochTime(sampleItem.SampleData.CurrentTime).ToString());
                    // The Effective keys and the Requested keys run through the same list of
                    // settings in the same order, so entries for the same setting can be matched
                    // by name.
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Admin Active", Convert.ToString(sampleItem.SampleData.IsAdminActive));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Password Sufficient", Convert.ToString(sampleItem.SampleData.IsPasswordSufficient));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Failed Password Attempts", Convert.ToString(sampleItem.SampleData.FailedPasswordAttempts));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Password Expiration Date", Exporting.GetSecondsSinceUNIXEpochTime(sampleItem.SampleData.PasswordExpirationTime).ToString());
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Storage Encryption Status", Convert.ToString(sampleItem.SampleData.StorageEncryptionStatus));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Effective Minimum Password Quality", Convert.ToString(sampleItem.SampleData.EffectiveMinimumPasswordQuality));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Effective Minimum Password Length", Convert.ToString(sampleItem.SampleData.EffectiveMinimumPasswordLength));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Effective Maximum Inactivity Time", Convert.ToString(sampleItem.SampleData.EffectiveMaximumInactivityTime));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Effective Maximum Failed Passwords", Convert.ToString(sampleItem.SampleData.EffectiveMaximumFailedPasswords));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Effective Maximum Password Age", Convert.ToString(sampleItem.SampleData.EffectiveMaximumPasswordAge));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Effective Password History Length", Convert.ToString(sampleItem.SampleData.EffectivePasswordHistoryLength));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Effective Storage Encryption Level", Convert.ToString(sampleItem.SampleData.EffectiveStorageEncryptionLevel));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Effective Minimum Password Letters", Convert.ToString(sampleItem.SampleData.EffectiveMinimumPasswordLetters));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Effective Minimum Password Numbers", Convert.ToString(sampleItem.SampleData.EffectiveMinimumPasswordNumbers));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Effective Minimum Password Symbols", Convert.ToString(sampleItem.SampleData.EffectiveMinimumPasswordSymbols));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Effective Minimum Password NonLetter", Convert.ToString(sampleItem.SampleData.EffectiveMinimumPasswordNonLetter));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Effective Minimum Password UpperCase", Convert.ToString(sampleItem.SampleData.EffectiveMinimumPasswordUpperCase));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Effective Minimum Password LowerCase", Convert.ToString(sampleItem.SampleData.EffectiveMinimumPasswordLowerCase));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Effective Device Cameras Disabled", Convert.ToString(sampleItem.SampleData.EffectiveDeviceCamerasDisabled));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Requested Minimum Password Quality", Convert.ToString(sampleItem.SampleData.RequestedMinimumPasswordQuality));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Requested Minimum Password Length", Convert.ToString(sampleItem.SampleData.RequestedMinimumPasswordLength));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Requested Maximum Inactivity Time", Convert.ToString(sampleItem.SampleData.RequestedMaximumInactivityTime));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Requested Maximum Failed Passwords", Convert.ToString(sampleItem.SampleData.RequestedMaximumFailedPasswords));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Requested Maximum Password Age", Convert.ToString(sampleItem.SampleData.RequestedMaximumPasswordAge));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Requested Password History Length", Convert.ToString(sampleItem.SampleData.RequestedPasswordHistoryLength));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Requested Storage Encryption Level", Convert.ToString(sampleItem.SampleData.RequestedStorageEncryptionLevel));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Requested Minimum Password Letters", Convert.ToString(sampleItem.SampleData.RequestedMinimumPasswordLetters));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Requested Minimum Password Numbers", Convert.ToString(sampleItem.SampleData.RequestedMinimumPasswordNumbers));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Requested Minimum Password Symbols", Convert.ToString(sampleItem.SampleData.RequestedMinimumPasswordSymbols));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Requested Minimum Password NonLetter", Convert.ToString(sampleItem.SampleData.RequestedMinimumPasswordNonLetter));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Requested Minimum Password UpperCase", Convert.ToString(sampleItem.SampleData.RequestedMinimumPasswordUpperCase));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Requested Minimum Password LowerCase", Convert.ToString(sampleItem.SampleData.RequestedMinimumPasswordLowerCase));
                    Exporting.AppendBnf(sb, "Mobile Android Policy - Requested Device Cameras Disabled", Convert.ToString(sampleItem.SampleData.RequestedDeviceCamerasDisabled));
                    // Each administrator name becomes part of a key path, and its value is
                    // Convert.ToString(true), which is "True".
                    foreach (string adminItem in sampleItem.SampleData.ActiveAdmins)
                    {
                        Exporting.AppendBnf(sb, "Mobile Android Administrator - (Administrator Name:" + adminItem + ") - Admin Active", Convert.ToString(true));
                    }
                }
            }
            catch (Exception e)
            {
                // The error is logged, and any policy keys appended before the failure stay in sb.
                Service1.WriteLog(Service1.LogType.ERROR, "Android MDM Agent Policy Status: " + deviceid + "-" + e.Message, System.Diagnostics.EventLogEntryType.Information, 1001);
            }
        }

        /// <summary>
        /// Expects Base64 text that decodes to a 4-byte length of the uncompressed data followed by
        /// a GZip stream. It returns at most that many bytes, decoded as UTF-8. Invalid Base64, a
        /// prefix shorter than 4 bytes, a negative length or corrupt GZip data all throw, and every
        /// caller catches and logs the exception.
        /// </summary>
        public static string DecompressString(String compressedText)
        {
            byte[] gZipBuffer = Convert.FromBase64String(compressedText);
            using (var memorySteam = new MemoryStream())
            {
                // The length is read in the host's byte order. It limits how much output is
                // produced; it does not size a buffer for the whole result.
                int dataLength = BitConverter.ToInt32(gZipBuffer, 0);
                if (dataLength < 0)
                {
                    throw new InvalidDataException("Invalid decompressed data length.");
                }
                // Only the bytes after the 4-byte prefix are copied, so the GZip stream starts at
                // its own header.
                memorySteam.Write(gZipBuffer, 4, gZipBuffer.Length - 4);

                // Writing left the position at the end; without this reset, GZipStream would read
                // nothing and the result would be empty.
                memorySteam.Position = 0;
                using (var output = new MemoryStream())
                {
                    using (var gZipStream = new GZipStream(memorySteam, CompressionMode.Decompress))
                    {
                        // The buffer is capped at 81920 bytes. A length of 200000 is read in
                        // chunks of up to 81920, while a length of 0 gives an empty buffer, skips
                        // the loop and returns "".
                        var buffer = new byte[Math.Min(dataLength, 81920)];
                        int remaining = dataLength;
                        int read;
                        // The loop stops once dataLength bytes are read or the stream ends,
                        // whichever comes first. Extra decompressed bytes are ignored, and a short
                        // stream yields a shorter string.
                        while (remaining > 0 && (read = gZipStream.Read(buffer, 0, Math.Min(buffer.Length, remaining))) > 0)
                        {
                            output.Write(buffer, 0, read);
                            remaining -= read;
                        }
                    }

                    // GetBuffer can return an array longer than the data written, so output.Length
                    // bounds the decode to the bytes actually written.
                    return Encoding.UTF8.GetString(output.GetBuffer(), 0, (int)output.Length);
                }
            }
        }

        /// <summary>
        /// Uses int.TryParse with default integer styles, so "44" and " -3 " pass, while "4.4" and
        /// anything outside the int range fail.
        /// </summary>
        static bool IsNumber(string value)
        {
            int num;

            return int.TryParse(value, out num);
        }
    }
}
