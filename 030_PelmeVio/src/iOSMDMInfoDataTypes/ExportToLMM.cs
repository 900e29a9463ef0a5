/*
 * Turns parsed iOS device reports into inventory submissions and sends a status or exception log
 * message for each one. Each public Log method skips a null report, takes the device id from the
 * report, calls a private Save method, and logs success only if that call returns; otherwise it
 * logs the exception and rethrows. Save methods build one of two payloads: key/value entries
 * through Exporting.AppendBnf, sent with WriteDeviceInfoToInventory, or a hand-built XML message
 * holding one dataClass of rows, sent with HttpPostEvent. Most Save methods catch their own
 * exceptions. The Common functions region looks up a device id on the management web server.
 */
using EvdeVio.Response;
using EvdeVio.Response.CheckIn;
using EvdeVio;
using System;
using System.Net;
using System.Text;
using EvdeVio.Command;
using System.Web;
using System.Xml;
using System.IO;

namespace PelmeVio.iOSMDMInfoDataTypes
{
    /// <summary>
    /// Class used to send calls to DB to enter data received from iOS devices
    /// </summary>
    public static class ExportToLMM
    {
        #region Add iOS MDM information to inventory

        /// <summary>
        /// Method that adds the log data information into the inventory, where applicable
        /// </summary>
        /// <param name="logData">Data from the device, consisting of either a response to a command, or a feedback of an operation status</param>
        public static void LogStatusInfo(EvdeVio.Command.Command logData, string uuid)
        {
            // A null report is skipped: nothing is logged and nothing is thrown, so the caller
            // gets no message for it. Unlike the other Log methods, this one writes nothing to the
            // inventory. It only records that a command of the given RequestType arrived.
            if (logData != null)
            {
                // The last argument is a tag built from the request type in upper case. For
                // example, a RequestType that prints as DeviceInformation gives
                // iOSMDMINFODEVICEINFORMATION. The same tag goes into the exception message, so
                // status and failure entries for one command type share a tag.
                try
                {
                    // send to mulitcast status message
                    Exporting.LogiOSMdmStatus(uuid, "Information", "900", "Success iOS-" + logData.RequestType, "", uuid, "iOSMDMINFO" + logData.RequestType.ToString().ToUpper());
                }
                catch (Exception ex)
                {
                    // send to multicast exception message
                    Exporting.LogiOSMdmException(ex, uuid, "Warning", "1900", "Log Data Missing iOS-" + logData.RequestType, "", uuid, "iOSMDMINFO" + logData.RequestType.ToString().ToUpper());

                    // A bare throw rethrows the original exception with its stack trace after the
                    // exception message has gone out. The caller therefore sees both the log entry
                    // and the failure.
                    throw;
                }   
                
            }
        }


        /// <summary>
        /// Handles a feedback report made of nothing but a device identifier string. That string
        /// serves as the device id for the inventory record and for both log messages, so no other
        /// field of the feedback is stored.
        /// </summary>
        public static void LogFeedbackInfo(string logData)
        {
            StringBuilder updateCommand = new StringBuilder();

            // Only null is skipped. An empty string passes this test and is saved and logged with
            // an empty device id.
            if (logData != null)
            {
                string guid = logData;

                try
                {
                    // SaveFeedbackInformation logs and drops every exception it meets. The
                    // catch below is therefore reached only when the status logging call itself
                    // throws.
                    SaveFeedbackInformation(logData, guid);

                    // send to mulitcast status message
                    Exporting.LogiOSMdmStatus(guid, "Warning", "1900", "Success iOS-MdmFeedbackInfo", "", guid, "iOSMDMINFOFEEDBACK");
                }
                catch (Exception ex)
                {
                   // send to multicast exception message
                    Exporting.LogiOSMdmException(ex, guid, "Warning", "1900", "Log Data Missing iOS-MdmFeedbackInfo", "", guid, "iOSMDMINFOFEEDBACK");

                    throw;
                }
            }
        }


        /// <summary>
        /// Method that saves the received device feedback information into the inventory
        /// </summary>
        /// <param name="sample">Device feedback information</param>
        /// <param name="uuid">UUID of the responding device</param>
        private static void SaveFeedbackInformation(string sample, string uuid)
        {
            // Builds a single record for the device: its id under two keys, the scan time and two
            // fixed enrollment values. The record is handed to WriteDeviceInfoToInventory in one
            // call.
            StringBuilder inventorydata = new StringBuilder();

            // Any exception while building or writing the record is caught, logged and discarded
            // here. It is not passed back to LogFeedbackInfo.
            try
            {
                // clear any commands from previous transactions
                inventorydata.Length = 0;

                // load insert command with device info
                Exporting.AppendBnf(inventorydata, "Device ID", uuid);
                // The scan time passes local DateTime.Now to
                // Exporting.GetSecondsSinceUNIXEpochTime and turns the result into text with
                // ToString. Every key/value record in this class stamps its scan date the same
                // way.
                Exporting.AppendBnf(inventorydata, "Last Hardware Scan Date", Exporting.GetSecondsSinceUNIXEpochTime(DateTime.Now).ToString());
                Exporting.AppendBnf(inventorydata, "Mobile Identification - Device ID", uuid);
                // The Enrolled and Managed values are fixed literals, not read from the feedback.
                // SaveTokenInformation writes the same Managed key as "1" for the same device id,
                // so the two record kinds set that key to different values.
                Exporting.AppendBnf(inventorydata, "Mobile Identification - Enrolled", "2");
                Exporting.AppendBnf(inventorydata, "Mobile Identification - Managed", "0");

                // The device id is passed twice, then an empty string and the source tag
                // iOSMDMINFO. The token record uses the tag iOSINFO, and the log messages for this
                // report use iOSMDMINFOFEEDBACK.
                Exporting.WriteDeviceInfoToInventory(inventorydata.ToString(), uuid, uuid, "", "iOSMDMINFO");
            }
            catch (Exception ex)
            {
                // send to multicast exception message
                Exporting.LogiOSMdmException(ex, uuid, "Warning", "1900", "Mobile Feedback Info iOS", "", uuid, "iOSMDMINFOFEEDBACK");
            }
        }


        /// <summary>
        /// Method that adds the token information into the inventory
        /// </summary>
        /// <param name="logData">Device token information</param>
        public static void LogTokenInfo(TokenUpdateResponse logData)
        {
            StringBuilder updateCommand = new StringBuilder();

            if (logData != null)
            {
                TokenUpdateResponse tkn = new TokenUpdateResponse(logData);

                // The UDID carried in the token report becomes the device id for the save and for
                // both log messages. It is not checked for null or empty before use.
                string guid = logData.UDID;

                try
                {
                    // SaveTokenInformation logs and discards its own exceptions, so this catch sees only
                    // failures from the status call. Those failures are logged with the
                    // iOSMDMINFOTOKEN tag and rethrown.
                    SaveTokenInformation(logData, guid);

                    // send to mulitcast status message
                    Exporting.LogiOSMdmStatus(guid, "Information", "900", "Success iOS-MdmTokenInfo", "", guid, "iOSMDMINFOTOKEN");
                }
                catch (Exception ex)
                {
                   // send to multicast exception message
                    Exporting.LogiOSMdmException(ex, guid, "Warning", "1900", "Log Data Missing iOS-MdmTokenInfo", "", guid, "iOSMDMINFOTOKEN");

                    throw;
                }
            }
        }


        /// <summary>
        /// Method that saves the received device token information into the inventory
        /// </summary>
        /// <param name="sample">Token information</param>
        /// <param name="uuid">UUID of the responding device</param>
        private static void SaveTokenInformation(TokenUpdateResponse sample, string uuid)
        {
            StringBuilder inventorydata = new StringBuilder();

            // Everything from reading the token fields to the inventory write runs inside this
            // try. Any exception is logged and dropped.
            try
            {
                // clear any commands from previous transactions
                inventorydata.Length = 0;

                // load insert command with device info
                Exporting.AppendBnf(inventorydata, "Device ID", uuid);
                Exporting.AppendBnf(inventorydata, "Last Hardware Scan Date", Exporting.GetSecondsSinceUNIXEpochTime(DateTime.Now).ToString());
                Exporting.AppendBnf(inventorydata, "Mobile Identification - Device ID", uuid);
                // Token, UnlockToken and PushMagic are stored exactly as the report gives them,
                // without the HtmlEncode step that most text values in this class pass through.
                Exporting.AppendBnf(inventorydata, "Mobile Identification - MDM Device Token", sample.Token);
                Exporting.AppendBnf(inventorydata, "Mobile Identification - MDM Lockout Code", sample.UnlockToken);
                Exporting.AppendBnf(inventorydata, "Mobile Identification - MDM Magic", sample.PushMagic);
                // Managed is written as "1" here and as "0" by SaveFeedbackInformation. Both
                // records use the same uuid as the device id.
                Exporting.AppendBnf(inventorydata, "Mobile Identification - Managed", "1");

                // The source tag for the write is iOSINFO. This differs from the iOSMDMINFOTOKEN
                // tag used in LogTokenInfo's log messages.
                Exporting.WriteDeviceInfoToInventory(inventorydata.ToString(), uuid, uuid, "", "iOSINFO");
            }
            catch (Exception ex)
            {
                // send to multicast exception message
                Exporting.LogiOSMdmException(ex, uuid, "Warning", "1900", "Mobile Token Info iOS", "", uuid, "iOSMDMINFOTOKEN");
            }
        }


        /// <summary>
        /// Method that adds the system information into the inventory
        /// </summary>
        /// <param name="logData">Device system information</param>
        public static void LogSystemInfo(DeviceInformationResponse logData)
        {
            StringBuilder updateCommand = new StringBuilder();

            if (logData != null)
            {
                DeviceInformationResponse command = new DeviceInformationResponse(logData);

                string guid = logData.UDID;
                // The EAS id is the literal prefix "Appl" joined to the serial number. For
                // example, serial F2LX9 gives ApplF2LX9. A null serial gives just "Appl", because
                // C# string concatenation treats null as empty.
                string easid = "Appl" + logData.QueryResponse.SerialNumber;
                // The device name is HTML-encoded once and reused in both log messages and in
                // SaveSystemInformation's exception message. For example, Lab iPad & Co becomes
                // Lab iPad &amp; Co. Convert.ToString first turns a non-string value into text.
                string devicename = HttpUtility.HtmlEncode(Convert.ToString(logData.QueryResponse.DeviceName));

                try
                {
                    // SaveSystemInformation logs and swallows its own failures, using the same
                    // tag, device name and EAS id. The catch below is mainly reached by a failure
                    // of the status call that follows.
                    SaveSystemInformation(logData, guid, devicename, easid);

                    // send to mulitcast status message
                    Exporting.LogiOSMdm2Status(guid, "Information", "900", "Success iOS-MdmSystemInfo", devicename, guid, "iOSMDMSYSTEMINFO", easid);

                }
                catch (Exception ex)
                {
                    // send to multicast exception message
                    Exporting.LogiOSMdm2Exception(ex, guid, "Warning", "1900", "Log Data Missing iOS-MdmSystemInfo", devicename, guid, "iOSMDMSYSTEMINFO", easid);

                    throw;
                }
            }
        }


        /// <summary>
        /// Method that saves the received device system information into the inventory
        /// </summary>
        /// <param name="sample">System information</param>
        /// <param name="uuid">UUID of the responding device</param>
        private static void SaveSystemInformation(DeviceInformationResponse sample, string uuid, string devicename, string easid)
        {
            StringBuilder inventorydata = new StringBuilder();

            string agentuuid;

            agentuuid = uuid;   // default to orig if error occurs

            // GetIosDeviceId sends a web request and returns the input uuid on every failure path,
            // logging the failure itself. It runs before the try, and since it catches its own
            // errors, nothing from it reaches the catch below.
            agentuuid = GetIosDeviceId(uuid);

            // A failure anywhere in reading the query response or writing the record is logged
            // through LogiOSMdm2Exception, with the device name and EAS id, and then dropped.
            try
            {
                // clear any commands from previous transactions
                inventorydata.Length = 0;

                // load insert command with device info
                Exporting.AppendBnf(inventorydata, "Device ID", uuid);
                Exporting.AppendBnf(inventorydata, "Last Hardware Scan Date", Exporting.GetSecondsSinceUNIXEpochTime(DateTime.Now).ToString());
                Exporting.AppendBnf(inventorydata, "Mobile Identification - Device ID", uuid);
                // This is the Appl-prefixed value built in LogSystemInfo from the serial number.
                // It is not read again from the query response here.
                Exporting.AppendBnf(inventorydata, "Mobile Identification - EAS ID", easid);
                // The phone number is stored under the identification group for every device. It
                // is written again under the Mobile iOS Phone group only when the IMEI test below
                // passes.
                Exporting.AppendBnf(inventorydata, "Mobile Identification - Phone Number", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.PhoneNumber)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Device - Device ID", uuid);
                // UDID comes from the query response and is stored without encoding. Device ID
                // comes from the uuid parameter, so the two keys hold whatever each source
                // supplies.
                Exporting.AppendBnf(inventorydata, "Mobile iOS Device - UDID", sample.QueryResponse.UDID);
                Exporting.AppendBnf(inventorydata, "Mobile iOS Device - Serial Number", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.SerialNumber)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Device - Device Name", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.DeviceName)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Device - Device Model", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.Model)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Device - Model Name", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.ModelName)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Device - OS Version", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.OSVersion)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Device - Build Version", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.BuildVersion)));
                // Capacities go through Convert.ToString, which formats numbers with the service's
                // current culture. If a capacity is a floating-point number such as 29.8, a
                // comma-decimal culture writes it as 29,8.
                Exporting.AppendBnf(inventorydata, "Mobile iOS Device - Device Capacity", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.DeviceCapacity)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Device - Available Capacity", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.AvailableDeviceCapacity)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Device - Bluetooth MAC", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.BluetoothMAC)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Device - Wifi MAC", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.WiFiMAC)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Device - Product Name", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.ProductName)));

                // The whole phone group depends on this test. A device reporting an empty IMEI
                // skips every Mobile iOS Phone key, while a null IMEI compares unequal to "" and
                // still enters the block.
                if (sample.QueryResponse.IMEI != "")
                {
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Phone - Modem Firmware Version", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.ModemFirmwareVersion)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Phone - Carrier Settings Version", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.CarrierSettingsVersion)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Phone - Current Carrier Network", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.CurrentCarrierNetwork)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Phone - Current MCC", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.CurrentMCC)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Phone - Current MNC", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.CurrentMNC)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Phone - Data Roaming Enabled", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.DataRoamingEnabled)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Phone - ICCID", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.ICCID)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Phone - IMEI", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.IMEI)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Phone - Phone Number", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.PhoneNumber)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Phone - SIM Carrier Network", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.SIMCarrierNetwork)));

                    // The Subscriber MCC key is written on both branches. It takes SubscriberMCC
                    // when that is not null and otherwise falls back to SIMMCC. For example, a
                    // null SubscriberMCC with SIMMCC 310 stores 310.
                    if (sample.QueryResponse.SubscriberMCC != null)
                    {
                        Exporting.AppendBnf(inventorydata, "Mobile iOS Phone - Subscriber MCC", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.SubscriberMCC)));
                    }
                    else
                    {
                        Exporting.AppendBnf(inventorydata, "Mobile iOS Phone - Subscriber MCC", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.SIMMCC)));
                    }

                    // Same fallback for the network code: SubscriberMNC when it is present,
                    // otherwise SIMMNC, always under the Subscriber MNC key.
                    if (sample.QueryResponse.SubscriberMNC != null)
                    {
                        Exporting.AppendBnf(inventorydata, "Mobile iOS Phone - Subscriber MNC", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.SubscriberMNC)));
                    }
                    else
                    {
                        Exporting.AppendBnf(inventorydata, "Mobile iOS Phone - Subscriber MNC", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.SIMMNC)));
                    }
                    // Roaming flags are passed through Convert.ToString, so a boolean is stored as
                    // True or False. Restriction flags, by contrast, are stored as 1 or 0.
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Phone - Roaming", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.isRoaming)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Phone - MEID", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.MEID)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Phone - Cellular Technology", HttpUtility.HtmlEncode(Convert.ToString(sample.QueryResponse.CellularTechnology)));
                }

                // The whole record goes out in one write tagged iOSMDMSYSTEMINFO, whether or not
                // it contains the phone group.
                Exporting.WriteDeviceInfoToInventory(inventorydata.ToString(), uuid, uuid, "", "iOSMDMSYSTEMINFO");
            }
            catch (Exception ex)
            {
                // send to multicast exception message
                Exporting.LogiOSMdm2Exception(ex, uuid, "Warning", "1900", "Mobile Device iOS MDM", devicename, uuid, "iOSMDMSYSTEMINFO", easid);
            }
        }


        /// <summary>
        /// Method that adds the security information into the inventory
        /// </summary>
        /// <param name="logData">Device security information</param>
        public static void LogSecurityInfo(SecurityInfoResponse logData)
        {
            StringBuilder updateCommand = new StringBuilder();

            if (logData != null)
            {
                SecurityInfoResponse command = new SecurityInfoResponse(logData);

                string guid = logData.UDID;

                try
                {
                    // The original report is passed, not the copy made above.
                    // SaveSecurityInformation logs and swallows its own failures, so a rethrow
                    // here comes from the status call.
                    SaveSecurityInformation(logData, guid);

                    // send to mulitcast status message
                    Exporting.LogiOSMdmStatus(guid, "Information", "900", "Success iOS-MdmSecurityInfo", "", guid, "iOSMDMSECURITYINFO");
                }
                catch (Exception ex)
                {
                    // send to multicast exception message
                    Exporting.LogiOSMdmException(ex, guid, "Warning", "1900", "Log Data Missing iOS-MdmSecurityInfo", "", guid, "iOSMDMSECURITYINFO");

                    throw;
                }
            }
        }


        /// <summary>
        /// Method that saves the received device security information into the inventory
        /// </summary>
        /// <param name="sample">Security policy information</param>
        /// <param name="uuid">UUID of the responding device</param>
        private static void SaveSecurityInformation(SecurityInfoResponse sample, string uuid)
        {
            StringBuilder inventorydata = new StringBuilder();

            try
            {
                // clear any commands from previous transactions
                inventorydata.Length = 0;

                // load insert command with device info
                Exporting.AppendBnf(inventorydata, "Device ID", uuid);
                Exporting.AppendBnf(inventorydata, "Last Hardware Scan Date", Exporting.GetSecondsSinceUNIXEpochTime(DateTime.Now).ToString());
                // Key names are passed verbatim, so editing the text of any key stores the value
                // under a new name. The values go through Convert.ToString, so a boolean such as
                // PasscodePresent is stored as True or False rather than 1 or 0.
                Exporting.AppendBnf(inventorydata, "Mobile iOS Policy - Enryption Capabilities", HttpUtility.HtmlEncode(Convert.ToString(sample.SecurityInformation.HardwareEncryptionCaps)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Policy - Passcode Compliant", HttpUtility.HtmlEncode(Convert.ToString(sample.SecurityInformation.PasscodeIsCompliant)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Policy - Passcode Compliant with Profiles", HttpUtility.HtmlEncode(Convert.ToString(sample.SecurityInformation.PasscodeIsCompliantWithProfiles)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Policy - Passcode Present", HttpUtility.HtmlEncode(Convert.ToString(sample.SecurityInformation.PasscodePresent)));

                // The security record is written with the tag iOSMDMSECURITYINFO, the same tag as
                // its log messages.
                Exporting.WriteDeviceInfoToInventory(inventorydata.ToString(), uuid, uuid, "", "iOSMDMSECURITYINFO");
            }
            catch (Exception ex)
            {
                // send to multicast exception message
                Exporting.LogiOSMdmException(ex, uuid, "Warning", "1900", "Mobile SecurityInfo iOS", "", uuid, "iOSMDMSECURITYINFO");
            }
        }


        /// <summary>
        /// Method that adds the applications information into the inventory
        /// </summary>
        /// <param name="logData">Device application information</param>
        public static void LogProgramInfo(InstalledApplicationListResponse logData)
        {
            StringBuilder updateCommand = new StringBuilder();

            if (logData != null)
            {
                // LogProgramInfo hands the copy made from logData to the save method, while the
                // device id is read from the original report.
                InstalledApplicationListResponse command = new InstalledApplicationListResponse(logData);

                string guid = logData.UDID;

                try
                {
                    SaveProgramInformation(command, guid);

                    // send to mulitcast status message
                    Exporting.LogiOSMdmStatus(guid, "Information", "900", "Success iOS-MdmProgramInfo", "", guid, "iOSMDMPROGRAMINFO");
                }
                catch (Exception ex)
                {
                    // send to multicast exception message
                    Exporting.LogiOSMdmException(ex, guid, "Warning", "1900", "Log Data Missing iOS-MdmProgramInfo", "", guid, "iOSMDMPROGRAMINFO");

                    throw;
                }
            }
        }


        /// <summary>
        /// Method that saves the received device application information into the inventory
        /// </summary>
        /// <param name="sample">Application information</param>
        /// <param name="uuid">UUID of the responding device</param>
        private static void SaveProgramInformation(InstalledApplicationListResponse sample, string uuid)
        {
            // name and hash are rebuilt for each app. name is the key fragment that separates one
            // app's entries from another's, and hash is the product code and definition id.
            string name = string.Empty;
            string hash = string.Empty;

            StringBuilder inventorydata = new StringBuilder();

            try
            {
                // clear any commands from previous transactions
                inventorydata.Length = 0;

                // load insert command with device info
                Exporting.AppendBnf(inventorydata, "Device ID", uuid);
                // One scan date covers the whole list. Each package's File Date below is read from
                // the clock separately, once per app.
                Exporting.AppendBnf(inventorydata, "Last Hardware Scan Date", Exporting.GetSecondsSinceUNIXEpochTime(DateTime.Now).ToString());

                // Each app adds four program keys, a raw product-definition block and five package
                // keys, all in one record. An empty list leaves only the device id and scan date,
                // and that record is still written.
                foreach (InstalledApplicationListResponse.InstalledApplication app in sample.InstalledApplications)
                {
                    // name joins the encoded app name and identifier with a dash. For example,
                    // Notes and com.example.notes give Notes-com.example.notes. Two apps with the
                    // same name and identifier produce identical keys.
                    name = HttpUtility.HtmlEncode(Convert.ToString(app.Name)) + "-" + HttpUtility.HtmlEncode(Convert.ToString(app.Identifier));
                    // hash is plain text, not a digest: iOS-, then name, then the version. For
                    // example, version 2.1 gives iOS-Notes-com.example.notes-2.1, so a new version
                    // yields a new product code.
                    hash = "iOS-" + name + "-" + HttpUtility.HtmlEncode(Convert.ToString(app.Version));

                    // The combined name is placed inside the key text itself, so every app gets
                    // its own set of Mobile iOS Program keys rather than overwriting a shared one.
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Program - (Program Name:" + name + ") - Version", HttpUtility.HtmlEncode(Convert.ToString(app.Version)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Program - (Program Name:" + name + ") - Identifier", HttpUtility.HtmlEncode(Convert.ToString(app.Identifier)));
                    // BundleSize and DynamicSize are written with their own ToString, without
                    // encoding. Package File Size and the File element's Size below also use
                    // DynamicSize.
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Program - (Program Name:" + name + ") - Bundle Size", app.BundleSize.ToString());
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Program - (Program Name:" + name + ") - Dynamic Size", app.DynamicSize.ToString());

                    // The product definition is appended directly, not through AppendBnf. It is
                    // made of a Definition ID line keyed by the hash, a _BeginProdDef marker,
                    // three lines of XML and an _EndContents marker, each ending in CRLF.
                    inventorydata.Append("Product - (Hash:" + hash + ") - Definition ID=" + hash + "\r\n");
                    inventorydata.Append("_BeginProdDef" + "\r\n");
                    // The app identifier fills the Company attribute and the hash fills
                    // productcode. Values are HTML-encoded so that a quote or ampersand in an app
                    // name cannot end an attribute early.
                    inventorydata.Append("<Product Name=\"" + HttpUtility.HtmlEncode(Convert.ToString(app.Name)) + "\" Version=\"" + HttpUtility.HtmlEncode(Convert.ToString(app.Version)) + "\" Company=\"" + HttpUtility.HtmlEncode(Convert.ToString(app.Identifier)) + "\" productcode=\"" + hash + "\" > \r\n");
                    // Desc takes the combined name, which was already built from encoded parts, so
                    // it is not encoded a second time.
                    inventorydata.Append("<File Name=\"" + HttpUtility.HtmlEncode(Convert.ToString(app.Name)) + "\" Version=\"" + HttpUtility.HtmlEncode(Convert.ToString(app.Version)) + "\" Size=\"" + app.DynamicSize.ToString() + "\" Desc=\"" + name + "\" />\r\n");
                    inventorydata.Append("</Product>\r\n");
                    inventorydata.Append("_EndContents" + "\r\n");

                    // Package keys use the combined name as their Path, and the identifier also
                    // fills the Vendor key.
                    Exporting.AppendBnf(inventorydata, "Software - Package - (Path:" + name + ") - Name", HttpUtility.HtmlEncode(Convert.ToString(app.Name)));
                    // File Date is the current time when the record is built, not a date reported
                    // by the device.
                    Exporting.AppendBnf(inventorydata, "Software - Package - (Path:" + name + ") - File Date", Exporting.GetSecondsSinceUNIXEpochTime(DateTime.Now).ToString());
                    Exporting.AppendBnf(inventorydata, "Software - Package - (Path:" + name + ") - Version", HttpUtility.HtmlEncode(Convert.ToString(app.Version)));
                    Exporting.AppendBnf(inventorydata, "Software - Package - (Path:" + name + ") - Vendor", HttpUtility.HtmlEncode(Convert.ToString(app.Identifier)));
                    Exporting.AppendBnf(inventorydata, "Software - Package - (Path:" + name + ") - File Size", app.DynamicSize.ToString());
                }

                // This write is tagged iOSPROGRAMINFO, while LogProgramInfo's messages use
                // iOSMDMPROGRAMINFO.
                Exporting.WriteDeviceInfoToInventory(inventorydata.ToString(), uuid, uuid, "", "iOSPROGRAMINFO");
            }
            catch (Exception ex)
            {
                // send to multicast exception message
                Exporting.LogiOSMdmException(ex, uuid, "Warning", "1900", "Mobile Program Info iOS", "", uuid, "iOSMDMPROGRAMINFO");
            }
        }


        /// <summary>
        /// Method that adds the certificate information into the inventory
        /// </summary>
        /// <param name="logData">Device certificate information</param>
        public static void LogCertificateInfo(CertificateListResponse logData)
        {
            StringBuilder updateCommand = new StringBuilder();

            if (logData != null)
            {
                CertificateListResponse command = new CertificateListResponse(logData);

                string guid = logData.UDID;

                try
                {
                    SaveCertificateInformation(command, guid);

                    // send to mulitcast status message
                    Exporting.LogiOSMdmStatus(guid, "Information", "900", "Success iOS-MdmCertificateInfo", "", guid, "iOSMDMCERTIFICATEINFO");
                }
                catch (Exception ex)
                {
                   // send to multicast exception message
                    Exporting.LogiOSMdmException(ex, guid, "Warning", "1900", "Log Data Missing iOS-MdmCertificateInfo", "", guid, "iOSMDMCERTIFICATEINFO");

                    throw;
                }
            }
        }


        /// <summary>
        /// Method that saves the received device certificate information into the inventory
        /// </summary>
        /// <param name="sample">Certificate information</param>
        /// <param name="uuid">UUID of the responding device</param>
        private static void SaveCertificateInformation(CertificateListResponse sample, string uuid)
        {
            StringBuilder inventorydata = new StringBuilder();

            try
            {
                // clear any commands from previous transactions
                inventorydata.Length = 0;

                // Unlike the key/value records, this builds a complete XML message by hand. It has
                // a header with a fixed recipient, a from resource keyed by mobile.iosid, creation
                // and send times, then one dataClass whose rows describe the certificates.
                inventorydata.Append("<?xml version=\"1.0\" ?>");
                inventorydata.Append("<message>");
                // The recipient and the resource typeGuid are fixed literals shared by every XML
                // message in this class. Only the subject and the dataClass guid change from one
                // report kind to another.
                inventorydata.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
                inventorydata.Append("<subject>Mobile Certificate IOS</subject>");

                inventorydata.Append("<from>");
                inventorydata.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                // The uuid is HTML-encoded so that a quote or ampersand in it cannot end the value
                // attribute early.
                inventorydata.Append("<key name=\"mobile.iosid\" value=\"" + HttpUtility.HtmlEncode(uuid) + "\" />");
                inventorydata.Append("</resource>");
                inventorydata.Append("</from>");

                // Times are UTC in the sortable "s" format, yyyy-MM-ddTHH:mm:ss, with no zone
                // suffix. DateTime.Now is read separately for each stamp, so dateCreated and
                // dateSent can differ by a second.
                inventorydata.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                inventorydata.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");

                inventorydata.Append("<body>");
                inventorydata.Append("<inventory>");


                // Apart from the subject, this dataClass guid is the only part of the wrapper that
                // differs between the certificate, profile, profile content and provisioning
                // messages.
                inventorydata.Append("<dataClass guid=\"b8659727-949c-41d5-b957-9348eb01530f\" >");
                inventorydata.Append("<data>");

                // Each certificate becomes one resource with partialUpdate false and a single row.
                // With no certificates the data element stays empty, but the message is still
                // posted.
                foreach (EvdeVio.Response.CertificateListResponse.Certificate data in sample.Certificates)
                {

                    inventorydata.Append("<resource partialUpdate=\"false\" >");
                    inventorydata.Append("<row DeviceId=\"" + HttpUtility.HtmlEncode(uuid) + "\" ");
                    // SampleDateTime is read from the clock again for each row, so rows in one
                    // message can carry different seconds.
                    inventorydata.Append("SampleDateTime=\"" + DateTime.Now.ToUniversalTime().ToString("s") + "\" ");
                    inventorydata.Append("CName=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.CommonName)) + "\" ");
                    inventorydata.Append("Data=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.RawCertificateData)) + "\" ");
                    inventorydata.Append("Ident=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.IsIdentity)) + "\" ");
                    // The attributes from here on read properties of data.Certificate. If one of
                    // them throws, the catch below drops the whole message, including certificates
                    // already appended.
                    inventorydata.Append("FName=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.Certificate.FriendlyName)) + "\" ");
                    inventorydata.Append("PKey=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.Certificate.HasPrivateKey)) + "\" ");
                    inventorydata.Append("Issuer=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.Certificate.Issuer)) + "\" ");
                    // IssName and SName take the Name of the distinguished-name objects, while
                    // Issuer and Subject use the plain string properties.
                    inventorydata.Append("IssName=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.Certificate.IssuerName.Name)) + "\" ");
                    // Validity dates use the "s" format on the values as stored, without the UTC
                    // conversion applied to SampleDateTime.
                    inventorydata.Append("After=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.Certificate.NotAfter.ToString("s"))) + "\" ");
                    inventorydata.Append("Before=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.Certificate.NotBefore.ToString("s"))) + "\" ");
                    inventorydata.Append("Serial=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.Certificate.SerialNumber)) + "\" ");
                    inventorydata.Append("SigAlgo=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.Certificate.SignatureAlgorithm.FriendlyName)) + "\" ");
                    inventorydata.Append("Subject=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.Certificate.Subject)) + "\" ");
                    inventorydata.Append("SName=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.Certificate.SubjectName.Name)) + "\" ");
                    inventorydata.Append("Thumb=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.Certificate.Thumbprint)) + "\" ");
                    inventorydata.Append("Version=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.Certificate.Version)) + "\" ");
                    inventorydata.Append("Archive=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.Certificate.Archived)) + "\" ");                   
                    // The row element closes itself, so every attribute above has to end with a
                    // closing quote and a space for the tag to stay well formed.
                    inventorydata.Append("/>");
                    inventorydata.Append("</resource>");
                    
                }

                // The closing tags mirror the opening ones in reverse order. Leaving one out or
                // reordering them produces malformed XML.
                inventorydata.Append("</data>");
                inventorydata.Append("</dataClass>");

                inventorydata.Append("</inventory>");
                inventorydata.Append("</body>");
                inventorydata.Append("</message>");

                // XML messages in this class are sent through HttpPostEvent, while key/value
                // records go through WriteDeviceInfoToInventory.
                Exporting.HttpPostEvent(inventorydata.ToString(), uuid, uuid, "", "iOSCERTIFICATEINFO");
            }
            catch (Exception ex)
            {
                // send to multicast exception message
                Exporting.LogiOSMdmException(ex, uuid, "Warning", "1900", "Mobile Certificate Info iOS", "", uuid, "iOSMDMCERTIFICATEINFO");
            }
        }


        /// <summary>
        /// Method that adds the profile information into the inventory
        /// </summary>
        /// <param name="logData">Device profile information</param>
        public static void LogProfileInfo(ProfileListResponse logData)
        {
            StringBuilder updateCommand = new StringBuilder();

            if (logData != null)
            {
                ProfileListResponse command = new ProfileListResponse(logData);

                string guid = logData.UDID;

                try
                {
                    SaveProfileInformation(command, guid);

                    // send to mulitcast status message
                    Exporting.LogiOSMdmStatus(guid, "Information", "900", "Success iOS-MdmProfileInfo", "", guid, "iOSMDMPROFILEINFO");
                }
                catch (Exception ex)
                {
                    // send to multicast exception message
                    Exporting.LogiOSMdmException(ex, guid, "Warning", "1900", "Log Data Missing iOS-MdmProfileInfo", "", guid, "iOSMDMPROFILEINFO");

                    throw;
                }
            }
        }


        /// <summary>
        /// Method that saves the received device profile information into the inventory
        /// </summary>
        /// <param name="sample">Profile Information</param>
        /// <param name="uuid">UUID of the responding device</param>
        private static void SaveProfileInformation(ProfileListResponse sample, string uuid)
        {
            // Both headers are built before the try. An exception there reaches LogProfileInfo's
            // catch and rethrow instead of the handler below.
            StringBuilder inventorydata = BuildProfileHeader(uuid);

            // The second builder collects payload rows for all profiles. It stays open for the
            // whole loop and is closed only after the first message has been posted.
            StringBuilder inventorydata2 = BuildProfileContentHeader(uuid);

            try
            {
                // Each profile adds one row to the first message, and each of its payloads adds
                // one row to the second. For example, two profiles with three payloads and one
                // payload give 2 rows and 4 rows.
                foreach (ProfileListResponse.Profile data in sample.Profiles)
                {
                    inventorydata.Append("<resource partialUpdate=\"false\" >");
                    inventorydata.Append("<row DeviceId=\"" + HttpUtility.HtmlEncode(uuid) + "\" ");
                    inventorydata.Append("SampleDateTime=\"" + DateTime.Now.ToUniversalTime().ToString("s") + "\" ");
                    inventorydata.Append("PayIdent=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.PayloadIdentifier)) + "\" ");
                    inventorydata.Append("PayDesc=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.PayloadDescription)) + "\" ");
                    inventorydata.Append("PayName=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.PayloadDisplayName)) + "\" ");
                    inventorydata.Append("PayOrg=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.PayloadOrganization)) + "\" ");
                    inventorydata.Append("PayType=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.PayloadType)) + "\" ");
                    inventorydata.Append("PayUUID=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.PayloadUUID)) + "\" ");
                    inventorydata.Append("PayVers=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.PayloadVersion)) + "\" ");
                    // PayRemv, RemPass, Encrypt and Manage appear only in profile rows. Payload
                    // rows carry just the identifying and descriptive Pay fields.
                    inventorydata.Append("PayRemv=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.PayloadRemovalDisallowed)) + "\" ");
                    inventorydata.Append("RemPass=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.HasRemovalPasscode)) + "\" ");
                    inventorydata.Append("Encrypt=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.IsEncrypted)) + "\" ");
                    inventorydata.Append("Manage=\"" + HttpUtility.HtmlEncode(Convert.ToString(data.IsManaged)) + "\" ");
                    inventorydata.Append("/>");
                    inventorydata.Append("</resource>");

                    // Payloads are themselves Profile objects. Each one is appended to the second
                    // builder along with the parent's PayloadUUID, which ties every content row
                    // back to this profile.
                    foreach (ProfileListResponse.Profile data2 in data.Payloads)
                    {
                        // SaveProfileContentInformation appends to the builder it receives and
                        // returns it, so this assignment keeps the same instance.
                        inventorydata2 = SaveProfileContentInformation(inventorydata2, data2, uuid, Convert.ToString(data.PayloadUUID));
                    }

                }

                // The footer closes data, dataClass, inventory, body and message, in that order.
                inventorydata = BuildProfileFooter(inventorydata);

                // The profile message is posted first. If this post throws, the payload message is
                // never sent, and the failure is logged as Error with code 2900 rather than the
                // Warning and 1900 used elsewhere.
                Exporting.HttpPostEvent(inventorydata.ToString(), uuid, uuid, "", "iOSMDMPROFILEINFO");

                inventorydata2 = BuildProfileContentFooter(inventorydata2);

                // The content message carries the same source tag as the profile message,
                // iOSMDMPROFILEINFO.
                Exporting.HttpPostEvent(inventorydata2.ToString(), uuid, uuid, "", "iOSMDMPROFILEINFO");
            }
            catch (Exception ex)
            {
                // send to multicast exception message
                Exporting.LogiOSMdmException(ex, uuid, "Error", "2900", "Mobile-Profile-IOS error:", "", uuid, "iOSMDMPROFILEINFO");
            }
        }


        /// <summary>
        /// Method that saves the received device profile content information into the inventory
        /// </summary>
        /// <param name="sb">StringBuilder to hold the profile content inventory</param>
        /// <param name="profile">payload profile information to be added to the inventory </param>
        /// <param name="uuid">UUID of the responding device</param>
        /// <param name="puuid">UUID of the profile that the payload is from</param>
        private static StringBuilder SaveProfileContentInformation(StringBuilder sb, ProfileListResponse.Profile profile, string uuid, string puuid)
        {
            // Appends one self-closed row for a payload. PayUUID holds the parent profile's UUID,
            // passed in as puuid, and the payload's own PayloadUUID is not written.
            sb.Append("<resource partialUpdate=\"false\" >");
            sb.Append("<row DeviceId=\"" + HttpUtility.HtmlEncode(uuid) + "\" ");
            sb.Append("SampleDateTime=\"" + DateTime.Now.ToUniversalTime().ToString("s") + "\" ");
            sb.Append("PayUUID=\"" + HttpUtility.HtmlEncode(puuid) + "\" ");
            sb.Append("PayIdent=\"" + HttpUtility.HtmlEncode(Convert.ToString(profile.PayloadIdentifier)) + "\" ");
            sb.Append("PayDesc=\"" + HttpUtility.HtmlEncode(Convert.ToString(profile.PayloadDescription)) + "\" ");
            sb.Append("PayName=\"" + HttpUtility.HtmlEncode(Convert.ToString(profile.PayloadDisplayName)) + "\" ");
            sb.Append("PayOrg=\"" + HttpUtility.HtmlEncode(Convert.ToString(profile.PayloadOrganization)) + "\" ");
            sb.Append("PayType=\"" + HttpUtility.HtmlEncode(Convert.ToString(profile.PayloadType)) + "\" ");
            sb.Append("PayVers=\"" + HttpUtility.HtmlEncode(Convert.ToString(profile.PayloadVersion)) + "\" ");
            sb.Append("/>");
            sb.Append("</resource>");

            // Returns the builder it was given and creates no new one.
            return sb;
        }


        /// <summary>
        /// Method that build the header for the XML string of profile payloads actually attached to the device in the inventory
        /// </summary>
        /// <param name="uuid">UUID of the responding device</param>
        private static StringBuilder BuildProfileHeader(string uuid)
        {
            // Starts an XML message with the subject Mobile Profile IOS. It opens inventory,
            // dataClass and data and leaves them open for rows, so BuildProfileFooter must be
            // called to complete it.
            StringBuilder sb = new StringBuilder();

            // clear any previous commands
            sb.Length = 0;

            sb.Append("<?xml version=\"1.0\" ?>");
            sb.Append("<message>");
            sb.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
            sb.Append("<subject>Mobile Profile IOS</subject>");

            sb.Append("<from>");
            sb.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
            sb.Append("<key name=\"mobile.iosid\" value=\"" + HttpUtility.HtmlEncode(uuid) + "\" />");
            sb.Append("</resource>");
            sb.Append("</from>");

            sb.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
            sb.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");

            sb.Append("<body>");
            sb.Append("<inventory>");
            // Along with the subject, this dataClass guid is what separates profile rows from the
            // payload rows sent under BuildProfileContentHeader's guid.
            sb.Append("<dataClass guid=\"ddc72894-da11-413c-a2b5-3b1ce847061c\" >");
            sb.Append("<data>");

            return sb;
        }


        /// <summary>
        /// Method that builds the footer for the XML string of profiles attached to the device in the inventory
        /// </summary>
        /// <param name="sb">StringBuilder holding the message</param>
        private static StringBuilder BuildProfileFooter(StringBuilder sb)
        {
            // Appends closing tags for the elements BuildProfileHeader left open, in reverse
            // order, and returns the same builder.
            sb.Append("</data>");
            sb.Append("</dataClass>");
            sb.Append("</inventory>");
            sb.Append("</body>");
            sb.Append("</message>");

            return sb;
        }


        /// <summary>
        /// Method that build the header for the XML string of profile payload content attached to the device in the inventory from the sample structure
        /// </summary>
        /// <param name="uuid">UUID of the responding device</param>
        private static StringBuilder BuildProfileContentHeader(string uuid)
        {
            // Builds the same wrapper as BuildProfileHeader, except for the subject Mobile
            // ProfileContent IOS and its own dataClass guid.
            StringBuilder sb = new StringBuilder();

            // clear any previous commands
            sb.Length = 0;

            sb.Append("<?xml version=\"1.0\" ?>");
            sb.Append("<message>");
            sb.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
            sb.Append("<subject>Mobile ProfileContent IOS</subject>");

            sb.Append("<from>");
            sb.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
            sb.Append("<key name=\"mobile.iosid\" value=\"" + HttpUtility.HtmlEncode(uuid) + "\" />");
            sb.Append("</resource>");
            sb.Append("</from>");

            sb.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
            sb.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");

            sb.Append("<body>");
            sb.Append("<inventory>");
            sb.Append("<dataClass guid=\"bae0089a-2bd9-4f28-8616-7ea19a4451b7\" >");
            sb.Append("<data>");

            return sb;
        }


        /// <summary>
        /// Method that builds the footer for the XML string of profile payload content attached to the device in the inventory
        /// </summary>
        /// <param name="sb">StringBuilder holding the message</param>
        private static StringBuilder BuildProfileContentFooter(StringBuilder sb)
        {
            // Closes the same five elements as BuildProfileFooter; the two footers produce
            // identical text.
            sb.Append("</data>");
            sb.Append("</dataClass>");
            sb.Append("</inventory>");
            sb.Append("</body>");
            sb.Append("</message>");

            return sb;
        }


        /// <summary>
        /// Method that adds the provisioning profile information into the inventory
        /// </summary>
        /// <param name="logData">Device provisioning profile information</param>
        public static void LogProvisioningProfileInfo(ProvisioningProfileListResponse logData)
        {
            StringBuilder updateCommand = new StringBuilder();

            if (logData != null)
            {
                ProvisioningProfileListResponse command = new ProvisioningProfileListResponse(logData);

                string guid = logData.UDID;

                try
                {
                    // The save method logs and discards its own exceptions, so only a failure of the status
                    // call below leads to the exception message and rethrow.
                    SaveProvisioningProfileInformation(command, guid);

                    // send to mulitcast status message
                    Exporting.LogiOSMdmStatus(guid, "Information", "900", "Success iOS-MdmProvisioningInfo", "", guid, "iOSMDMPROVPROFILEINFO");
                }
                catch (Exception ex)
                {
                    // send to multicast exception message
                    Exporting.LogiOSMdmException(ex, guid, "Warning", "1900", "Log Data Missing iOS-MdmProvisioningInfo", "", guid, "iOSMDMPROVPROFILEINFO");   
                    throw;     
                }
            }
        }


        /// <summary>
        /// Method that saves the received device provisioning profile information into the inventory
        /// </summary>
        /// <param name="sample">Provisioning profile information</param>
        /// <param name="uuid">UUID of the responding device</param>
        private static void SaveProvisioningProfileInformation(ProvisioningProfileListResponse sample, string uuid)
        {
            StringBuilder inventorydata = new StringBuilder();

            try
            {
                // clear any commands from previous transactions
                inventorydata.Length = 0;

                // Builds the full message inline, with the same fixed recipient and typeGuid as
                // the other XML messages, the subject Mobile Provisioning Profile IOS, and its own
                // dataClass guid.
                inventorydata.Append("<?xml version=\"1.0\" ?>");
                inventorydata.Append("<message>");
                inventorydata.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
                inventorydata.Append("<subject>Mobile Provisioning Profile IOS</subject>");

                inventorydata.Append("<from>");
                inventorydata.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                inventorydata.Append("<key name=\"mobile.iosid\" value=\"" + HttpUtility.HtmlEncode(uuid) + "\" />");
                inventorydata.Append("</resource>");
                inventorydata.Append("</from>");

                inventorydata.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                inventorydata.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");

                inventorydata.Append("<body>");
                inventorydata.Append("<inventory>");
                inventorydata.Append("<dataClass guid=\"1411cd99-fa2a-4eb8-8161-96c4c806db68\" >");
                inventorydata.Append("<data>");

                // Each provisioning profile adds one row with its name, expiry and UUID. An empty
                // list still posts a message whose data element is empty.
                foreach (ProvisioningProfileListResponse.ProvisioningProfile prof in sample.ProvisioningProfiles)
                {

                    inventorydata.Append("<resource partialUpdate=\"false\" >");
                    inventorydata.Append("<row DeviceId=\"" + HttpUtility.HtmlEncode(uuid) + "\" ");
                    inventorydata.Append("SampleDateTime=\"" + DateTime.Now.ToUniversalTime().ToString("s") + "\" ");
                    inventorydata.Append("Name=\"" + HttpUtility.HtmlEncode(Convert.ToString(prof.Name)) + "\" ");
                    // Expiry applies the "s" format to ExpiryDate as stored, without converting it
                    // to UTC.
                    inventorydata.Append("Expiry=\"" + HttpUtility.HtmlEncode(Convert.ToString(prof.ExpiryDate.ToString("s"))) + "\" ");
                    inventorydata.Append("UUID=\"" + HttpUtility.HtmlEncode(Convert.ToString(prof.UUID)) + "\" ");
                    inventorydata.Append("/>");
                    inventorydata.Append("</resource>");

                }
                inventorydata.Append("</data>");
                inventorydata.Append("</dataClass>");

                inventorydata.Append("</inventory>");
                inventorydata.Append("</body>");
                inventorydata.Append("</message>");

                // A failure in building or posting is logged and swallowed by the catch below.
                Exporting.HttpPostEvent(inventorydata.ToString(), uuid, uuid, "", "iOSMDMPROVPROFILEINFO");
            }
            catch (Exception ex)
            {
                // send to multicast exception message
                Exporting.LogiOSMdmException(ex, uuid, "Warning", "1900", "Mobile Provisioning Profile Info iOS", "", uuid, "iOSMDMPROVPROFILEINFO");
            }
        }
        #endregion


        #region Add iOS Restriction information to inventory
        /// <summary>
        /// Method that adds the restriction information into the inventory
        /// </summary>
        /// <param name="logData">Device restriction information</param>
        public static void LogRestrictionInfo(RestrictionsResponse logData)
        {
            StringBuilder updateCommand = new StringBuilder();

            if (logData != null)
            {
                RestrictionsResponse command = new RestrictionsResponse(logData);

                string guid = logData.UDID;

                try
                {
                    // The global record is always saved. The per-profile record is saved only when
                    // the report has a ProfileRestrictions list. Both saves receive the original
                    // logData, while the null test reads the copy.
                    SaveGlobalRestrictionInformation(logData, guid);

                    // A null list skips the second write entirely. An empty list still writes a
                    // record that holds only the device header keys.
                    if (command.ProfileRestrictions != null)
                    {
                        SaveProfileRestrictionInformation(logData, guid);
                    }

                    // send to mulitcast status message
                    Exporting.LogiOSMdmStatus(guid, "Information", "900", "Success iOS-MdmRestrictionInfo", "", guid, "iOSMDMRESTRICTIONINFO");
                }
                catch (Exception ex)
                {
                    // send to multicast exception message
                    Exporting.LogiOSMdmException(ex, guid, "Warning", "1900", "Log Data Missing iOS-MdmRestrictionInfo", "", guid, "iOSMDMRESTRICTIONINFO");

                    throw;
                }
            }
        }


        /// <summary>
        /// Method that saves the received device global restriction information into the inventory
        /// </summary>
        /// <param name="sample">Restriction information</param>
        /// <param name="uuid">UUID of the responding device</param>
        private static void SaveGlobalRestrictionInformation(RestrictionsResponse sample, string uuid)
        {
            StringBuilder inventorydata = new StringBuilder();

            try
            {
                // clear any commands from previous transactions
                inventorydata.Length = 0;

                // load insert command with device info
                Exporting.AppendBnf(inventorydata, "Device ID", uuid);
                // These header keys are the same in both restriction records, so each write also
                // sets the device's domain, scan type, type, management flags and wipe state.
                Exporting.AppendBnf(inventorydata, "Domain Name", "");
                Exporting.AppendBnf(inventorydata, "Scan Type", "Mobile Agent");
                Exporting.AppendBnf(inventorydata, "Type", "MobileDevice");
                Exporting.AppendBnf(inventorydata, "CyviVia Management - Inventory - Scanner - Type", "Mobile Agent");
                Exporting.AppendBnf(inventorydata, "CyviVia Management - Managed by Management Suite", "0");
                Exporting.AppendBnf(inventorydata, "CyviVia Management - Real-Time Inventory and Monitoring Status", "0");
                Exporting.AppendBnf(inventorydata, "Last Hardware Scan Date", Exporting.GetSecondsSinceUNIXEpochTime(DateTime.Now).ToString());
                Exporting.AppendBnf(inventorydata, "Mobile Device Attributes - Wipe State", "None");
                // Each boolean restriction is stored as a number through Convert.ToInt32. For
                // example, AllowCamera true becomes "1" and false becomes "0".
                Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Allow Adding Game Center Friends", Convert.ToString(Convert.ToInt32(sample.GlobalRestrictions.RestrictedBools.AllowAddingGameCenterFriends)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Allow App Installation", Convert.ToString(Convert.ToInt32(sample.GlobalRestrictions.RestrictedBools.AllowAppInstallation)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Allow Camera", Convert.ToString(Convert.ToInt32(sample.GlobalRestrictions.RestrictedBools.AllowCamera)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Allow Explicit Content", Convert.ToString(Convert.ToInt32(sample.GlobalRestrictions.RestrictedBools.AllowExplicitContent)));
                // The Allow Background Fetch key is filled from
                // AllowGlobalBackgroundFetchWhenRoaming.
                Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Allow Background Fetch", Convert.ToString(Convert.ToInt32(sample.GlobalRestrictions.RestrictedBools.AllowGlobalBackgroundFetchWhenRoaming)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Allow In App Purchases", Convert.ToString(Convert.ToInt32(sample.GlobalRestrictions.RestrictedBools.AllowInAppPurchases)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Allow iTunes", Convert.ToString(Convert.ToInt32(sample.GlobalRestrictions.RestrictedBools.AllowiTunes)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Allow Multi-player Gaming", Convert.ToString(Convert.ToInt32(sample.GlobalRestrictions.RestrictedBools.AllowMultiplayerGaming)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Allow Safari", Convert.ToString(Convert.ToInt32(sample.GlobalRestrictions.RestrictedBools.AllowSafari)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Allow Screen Shot", Convert.ToString(Convert.ToInt32(sample.GlobalRestrictions.RestrictedBools.AllowScreenShot)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Allow Simple", Convert.ToString(Convert.ToInt32(sample.GlobalRestrictions.RestrictedBools.AllowSimple)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Allow Video Conferencing", Convert.ToString(Convert.ToInt32(sample.GlobalRestrictions.RestrictedBools.AllowVideoConferencing)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Allow Voice Dialing", Convert.ToString(Convert.ToInt32(sample.GlobalRestrictions.RestrictedBools.AllowVoiceDialing)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Allow YouTube", Convert.ToString(Convert.ToInt32(sample.GlobalRestrictions.RestrictedBools.AllowYouTube)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Force Encrypted Backup", Convert.ToString(Convert.ToInt32(sample.GlobalRestrictions.RestrictedBools.ForceEncryptedBackup)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Force PIN", Convert.ToString(Convert.ToInt32(sample.GlobalRestrictions.RestrictedBools.ForcePIN)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Require Alphanumeric", Convert.ToString(Convert.ToInt32(sample.GlobalRestrictions.RestrictedBools.RequireAlphanumeric)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Safari Allow Auto Fill", Convert.ToString(Convert.ToInt32(sample.GlobalRestrictions.RestrictedBools.SafariAllowAutoFill)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Safari Allow JavaScript", Convert.ToString(Convert.ToInt32(sample.GlobalRestrictions.RestrictedBools.SafariAllowJavaScript)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Safari Allow Popups", Convert.ToString(Convert.ToInt32(sample.GlobalRestrictions.RestrictedBools.SafariAllowPopups)));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Safari Force Fraud Warning", Convert.ToString(Convert.ToInt32(sample.GlobalRestrictions.RestrictedBools.SafariForceFraudWarning)));

                // Int32.MinValue marks a numeric limit the device did not report, and the key is
                // then left out. For example, MinLength 6 writes "6", while MinLength at
                // Int32.MinValue writes nothing for that key.
                if (sample.GlobalRestrictions.RestrictedValues.MaxFailedAttempts != Int32.MinValue)
                {
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Max Failed Attempts", Convert.ToString(sample.GlobalRestrictions.RestrictedValues.MaxFailedAttempts));
                }

                if (sample.GlobalRestrictions.RestrictedValues.MaxGracePeriod != Int32.MinValue)
                {
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Max Grace Period", Convert.ToString(sample.GlobalRestrictions.RestrictedValues.MaxGracePeriod));
                }

                if (sample.GlobalRestrictions.RestrictedValues.MaxInactivity != Int32.MinValue)
                {
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Max Inactivity", Convert.ToString(sample.GlobalRestrictions.RestrictedValues.MaxInactivity));
                }

                if (sample.GlobalRestrictions.RestrictedValues.MaxPINAgeInDays != Int32.MinValue)
                {
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Max PIN Age In Days", Convert.ToString(sample.GlobalRestrictions.RestrictedValues.MaxPINAgeInDays));
                }

                if (sample.GlobalRestrictions.RestrictedValues.MinComplexChars != Int32.MinValue)
                {
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Min Complex Characters", Convert.ToString(sample.GlobalRestrictions.RestrictedValues.MinComplexChars));
                }

                if (sample.GlobalRestrictions.RestrictedValues.MinLength != Int32.MinValue)
                {
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Min Length", Convert.ToString(sample.GlobalRestrictions.RestrictedValues.MinLength));
                }

                if (sample.GlobalRestrictions.RestrictedValues.PINHistory != Int32.MinValue)
                {
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - PIN History", Convert.ToString(sample.GlobalRestrictions.RestrictedValues.PINHistory));
                }

                // Rating values are written whatever they hold, with no sentinel test.
                Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Rating Apps", Convert.ToString(sample.GlobalRestrictions.RestrictedValues.RatingApps));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Rating Movies", Convert.ToString(sample.GlobalRestrictions.RestrictedValues.RatingMovies));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Rating Region", Convert.ToString(sample.GlobalRestrictions.RestrictedValues.RatingRegion));
                Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Rating TV Shows", Convert.ToString(sample.GlobalRestrictions.RestrictedValues.RatingTVShows));
                // SafariAcceptCookies sits among the values but goes through Convert.ToInt32, like
                // the boolean flags.
                Exporting.AppendBnf(inventorydata, "Mobile iOS Global Restrictions - Safari Accept Cookies", Convert.ToString(Convert.ToInt32(sample.GlobalRestrictions.RestrictedValues.SafariAcceptCookies)));

                // Both restriction records are written with the tag iOSMDMRESTRICTIONINFO, the
                // same tag as LogRestrictionInfo's messages.
                Exporting.WriteDeviceInfoToInventory(inventorydata.ToString(), uuid, uuid, "", "iOSMDMRESTRICTIONINFO");
            }
            catch (Exception ex)
            {
                // send to multicast exception message
                Exporting.LogiOSMdmException(ex, uuid, "Warning", "1900", "Mobile Global Restriction Info iOS", "", uuid, "iOSMDMRESTRICTIONINFO");
            }
        }


        /// <summary>
        /// Method that saves the received device profile restriction information into the inventory
        /// </summary>
        /// <param name="sample">Restriction information</param>
        /// <param name="uuid">UUID of the responding device</param>
        private static void SaveProfileRestrictionInformation(RestrictionsResponse sample, string uuid)
        {
            StringBuilder inventorydata = new StringBuilder();

            try
            {
                // clear any commands from previous transactions
                inventorydata.Length = 0;

                // load insert command with device info
                Exporting.AppendBnf(inventorydata, "Device ID", uuid);
                // Repeats the header keys of the global record, so this record carries the same
                // device attributes on its own.
                Exporting.AppendBnf(inventorydata, "Domain Name", "");
                Exporting.AppendBnf(inventorydata, "Scan Type", "Mobile Agent");
                Exporting.AppendBnf(inventorydata, "Type", "MobileDevice");
                Exporting.AppendBnf(inventorydata, "CyviVia Management - Inventory - Scanner - Type", "Mobile Agent");
                Exporting.AppendBnf(inventorydata, "CyviVia Management - Managed by Management Suite", "0");
                Exporting.AppendBnf(inventorydata, "CyviVia Management - Real-Time Inventory and Monitoring Status", "0");
                Exporting.AppendBnf(inventorydata, "Last Hardware Scan Date", Exporting.GetSecondsSinceUNIXEpochTime(DateTime.Now).ToString());
                Exporting.AppendBnf(inventorydata, "Mobile Device Attributes - Wipe State", "None");

                // Each profile restriction adds its own Identifier, then the same keys as the
                // global block, read from that profile's own restrictions. All entries go into one
                // record, so the key names repeat once per entry.
                foreach (EvdeVio.Response.RestrictionsResponse.ProfileRestriction data in sample.ProfileRestrictions)
                {
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Payload Identifier", Convert.ToString(data.Identifier));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Allow Adding Game Center Friends", Convert.ToString(Convert.ToInt32(data.RestrictedBools.AllowAddingGameCenterFriends)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Allow App Installation", Convert.ToString(Convert.ToInt32(data.RestrictedBools.AllowAppInstallation)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Allow Camera", Convert.ToString(Convert.ToInt32(data.RestrictedBools.AllowCamera)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Allow Explicit Content", Convert.ToString(Convert.ToInt32(data.RestrictedBools.AllowExplicitContent)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Allow Background Fetch", Convert.ToString(Convert.ToInt32(data.RestrictedBools.AllowGlobalBackgroundFetchWhenRoaming)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Allow In App Purchases", Convert.ToString(Convert.ToInt32(data.RestrictedBools.AllowInAppPurchases)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Allow iTunes", Convert.ToString(Convert.ToInt32(data.RestrictedBools.AllowiTunes)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Allow Multi-player Gaming", Convert.ToString(Convert.ToInt32(data.RestrictedBools.AllowMultiplayerGaming)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Allow Safari", Convert.ToString(Convert.ToInt32(data.RestrictedBools.AllowSafari)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Allow Screen Shot", Convert.ToString(Convert.ToInt32(data.RestrictedBools.AllowScreenShot)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Allow Simple", Convert.ToString(Convert.ToInt32(data.RestrictedBools.AllowSimple)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Allow Video Conferencing", Convert.ToString(Convert.ToInt32(data.RestrictedBools.AllowVideoConferencing)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Allow Voice Dialing", Convert.ToString(Convert.ToInt32(data.RestrictedBools.AllowVoiceDialing)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Allow YouTube", Convert.ToString(Convert.ToInt32(data.RestrictedBools.AllowYouTube)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Force Encrypted Backup", Convert.ToString(Convert.ToInt32(data.RestrictedBools.ForceEncryptedBackup)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Force PIN", Convert.ToString(Convert.ToInt32(data.RestrictedBools.ForcePIN)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Require Alphanumeric", Convert.ToString(Convert.ToInt32(data.RestrictedBools.RequireAlphanumeric)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Safari Allow Auto Fill", Convert.ToString(Convert.ToInt32(data.RestrictedBools.SafariAllowAutoFill)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Safari Allow JavaScript", Convert.ToString(Convert.ToInt32(data.RestrictedBools.SafariAllowJavaScript)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Safari Allow Popups", Convert.ToString(Convert.ToInt32(data.RestrictedBools.SafariAllowPopups)));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Safari Force Fraud Warning", Convert.ToString(Convert.ToInt32(data.RestrictedBools.SafariForceFraudWarning)));

                    // The same Int32.MinValue test as in the global block decides whether each
                    // limit key is written.
                    if (data.RestrictedValues.MaxFailedAttempts != Int32.MinValue)
                    {
                        Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Max Failed Attempts", Convert.ToString(data.RestrictedValues.MaxFailedAttempts));
                    }

                    if (data.RestrictedValues.MaxGracePeriod != Int32.MinValue)
                    {
                        Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Max Grace Period", Convert.ToString(data.RestrictedValues.MaxGracePeriod));
                    }

                    if (data.RestrictedValues.MaxInactivity != Int32.MinValue)
                    {
                        Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Max Inactivity", Convert.ToString(data.RestrictedValues.MaxInactivity));
                    }

                    if (data.RestrictedValues.MaxPINAgeInDays != Int32.MinValue)
                    {
                        Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Max PIN Age In Days", Convert.ToString(data.RestrictedValues.MaxPINAgeInDays));
                    }

                    if (data.RestrictedValues.MinComplexChars != Int32.MinValue)
                    {
                        Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Min Complex Characters", Convert.ToString(data.RestrictedValues.MinComplexChars));
                    }

                    if (data.RestrictedValues.MinLength != Int32.MinValue)
                    {
                        Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Min Length", Convert.ToString(data.RestrictedValues.MinLength));
                    }

                    if (data.RestrictedValues.PINHistory != Int32.MinValue)
                    {
                        Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - PIN History", Convert.ToString(data.RestrictedValues.PINHistory));
                    }

                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Rating Apps", Convert.ToString(data.RestrictedValues.RatingApps));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Rating Movies", Convert.ToString(data.RestrictedValues.RatingMovies));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Rating Region", Convert.ToString(data.RestrictedValues.RatingRegion));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Rating TV Shows", Convert.ToString(data.RestrictedValues.RatingTVShows));
                    Exporting.AppendBnf(inventorydata, "Mobile iOS Restrictions - Safari Accept Cookies", Convert.ToString(Convert.ToInt32(data.RestrictedValues.SafariAcceptCookies)));
                }

                // One write carries every entry. A failure while building any entry drops the
                // whole record after the exception message is sent.
                Exporting.WriteDeviceInfoToInventory(inventorydata.ToString(), uuid, uuid, "", "iOSMDMRESTRICTIONINFO");
            }
            catch (Exception ex)
            {
                // send to multicast exception message
                Exporting.LogiOSMdmException(ex, uuid, "Warning", "1900", "Mobile Profile Restriction Info iOS", "", uuid, "iOSMDMRESTRICTIONINFO");
            }
        }
        #endregion


        #region Common functions

        /// <summary>
        /// Asks the management server for the device id that matches an iOS uuid, using the key
        /// mobile.iosid. Every failure path returns the input uuid unchanged.
        /// </summary>
        private static string GetIosDeviceId(string deviceid)
        {
            // agent starts as the input, so any path that finds no deviceid attribute returns the
            // uuid it was given.
            string agent = deviceid;

            try
            {
            // GetDeviceIosInfo returns null instead of throwing when the request or the XML load
            // fails, which leads to the Null payload branch below.
            XmlDocument xmlDoc = GetDeviceIosInfo("mobile.iosid", deviceid);


                if (xmlDoc != null)
                {
                    // //device finds the first device element anywhere in the reply. Only that
                    // element is read, even if there are several.
                    XmlNode resultIndexNode = xmlDoc.SelectSingleNode("//device");

                    if (resultIndexNode != null)
                    {
                       // If the device element has no deviceid attribute, the indexer returns null
                       // and reading Value throws. The outer catch then logs it and falls back to
                       // the input.
                       agent = resultIndexNode.Attributes["deviceid"].Value;
                    }
                    else
                    {
                       agent = deviceid;

                       // The exception is created only to carry the reason into the log message;
                       // it is never thrown.
                       Exception myexp = new Exception("Empty node"); 
                       Exporting.LogiOSMdmException(myexp, deviceid, "Warning", "1900", "GetIosDeviceId()",deviceid, deviceid, "iOSMDMSYSTEMINFO");     
                    }
                }
                else
                {
                    agent = deviceid;

                    // A null here usually follows an exception already logged inside
                    // GetDeviceIosInfo, so one failed lookup can produce two log messages.
                    Exception myexp = new Exception("Null payload"); 
                    Exporting.LogiOSMdmException(myexp, deviceid, "Warning", "1900", "GetIosDeviceId()",deviceid, deviceid, "iOSMDMSYSTEMINFO");
                }
            }
            catch (Exception ex)
            {
                agent = deviceid;

                // send to multicast exception message
                Exporting.LogiOSMdmException(ex, deviceid, "Warning", "1900", "GetIosDeviceId()",deviceid, deviceid, "iOSMDMSYSTEMINFO");
            }

                // Returns either the server's deviceid or the input unchanged; callers cannot tell
                // which one they got.
                return agent;
        }

        
        /// <summary>
        /// Sends a GET request to the server's iosdeviceInfo page with the key and value as query
        /// parameters, and loads the reply as XML. If anything fails it logs the failure and
        /// returns null.
        /// </summary>
        public static XmlDocument GetDeviceIosInfo(string key, string value)
        {
            StringBuilder recievestring = new StringBuilder();

            try
            {
                string NsUrl = string.Empty;
                // The base address comes from Exporting.GetNsUrl and the page path is appended as
                // fixed text, so a base that ends in a slash gives a double slash in the path.
                NsUrl = Exporting.GetNsUrl() + "/mobilemanagement/ssi/iosdeviceInfo.aspx";

                recievestring.Append(NsUrl);
                // Both query values are URL-encoded. For example, the value A B&C becomes A+B%26C,
                // so spaces and ampersands cannot split the query string.
                recievestring.Append("?key=" + HttpUtility.UrlEncode(key) + "&value=" + HttpUtility.UrlEncode(value));

                // Creates an HttpWebRequest with the specified URL. 
                HttpWebRequest myHttpWebRequest = (HttpWebRequest)WebRequest.Create(recievestring.ToString());
                // GetResponse throws a WebException for error status codes. The catch below logs
                // it, so a reply is parsed only after a successful answer.
                myHttpWebRequest.Method = "GET";

                // Sends the HttpWebRequest and waits for the response.			
                using (HttpWebResponse myHttpWebResponse = myHttpWebRequest.GetResponse() as HttpWebResponse)
                using (Stream myStream = myHttpWebResponse.GetResponseStream())
                {
                XmlDocument xmlDoc = new XmlDocument();
                // With XmlResolver set to null, external DTDs and entities named in the reply are
                // not fetched while the document loads.
                xmlDoc.XmlResolver = null;
                // Load throws on malformed XML. That also ends in the catch and a null result.
                xmlDoc.Load(myStream);

                return xmlDoc;
                }
            }
            catch (Exception ex)
            {
                // send to multicast exception message
                Exporting.LogiOSMdmException(ex, value, "Warning", "1900", "GetDeviceIosStatus()-" + recievestring.ToString(), value, value, "iOSMDMSYSTEMINFO");     
            }

            // Reached only after an exception. The logged message includes the address built so
            // far, which may be partial if the failure happened while building it.
            return null;
        }

    #endregion // Common functions
    }
}
