/*
 * Receives four kinds of device upload through SOAP web methods and stores each upload as one row
 * in an Inventory table, keyed by device ID and upload type. Every web method follows the same
 * path: it XML-serializes the sample array, compresses the text with CompressString, and inserts
 * or updates the row. It then asks FullInventory whether the device now has the configured number
 * of rows for its platform, and if so posts the device ID to an MSMQ queue. The database, queue,
 * event-log and e-mail settings come from appSettings. Failures are logged through NLog, and
 * request-level failures also go to the Windows event log and an e-mail notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Services;
using System.IO;
using System.IO.Compression;
using System.Xml.Serialization;
using System.Configuration;
using System.Security.Cryptography;
using VistaDB.Provider;
using VistaDB;
using VistaDB.Diagnostic;
using AthenaAndroidDataTypes;
using System.Messaging;
using Selmelin.SoapCompression;

namespace LDAndroidWebService
{
    /// <summary>
    /// SOAP endpoint in the "urn:Recorder" namespace. Its instance fields carry the current call's
    /// device ID and queue name from a web method into the helpers it calls, so each helper reads
    /// what the web method set earlier in the same call.
    /// </summary>
    [WebService(Namespace = "urn:Recorder")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]

    public class AssetInventoryService : System.Web.Services.WebService
    {
        #region Variable Declarations

        /// <summary>
        /// Class-level NLog logger, named after this class. It is shared by the Log and
        /// LogException wrappers and the direct Trace, Debug and Warn calls.
        /// </summary>
        private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Each web method sets this from the first sample of its upload. The save, the inventory
        /// check, the queue post and the error messages for that call all read it.
        /// </summary>
        protected string deviceId = string.Empty;
        protected string uuid = string.Empty;
        protected string smsId = string.Empty;
        protected string domain = string.Empty;
        protected string siteCode = string.Empty;
        protected string mpHost = string.Empty;
        protected string mpPort = string.Empty;
        protected string username = string.Empty;
        protected string platformId = string.Empty;
        protected string deviceName = string.Empty;
        protected string deviceIdentity = string.Empty;
        protected string userAgent = string.Empty;
        protected string processor = string.Empty;
        protected string clientSubnet = string.Empty;

        /// <summary>
        /// Resolved by GetMSMQ at the start of each web method, before any database work, so the
        /// queue step and its error log both see the same name.
        /// </summary>
        private string msgQueueName = string.Empty;
        /// <summary>
        /// Opened only for a single post and disposed and reset to null in that post's finally
        /// block, so each post opens the queue afresh.
        /// </summary>
        private MessageQueue msgQueue;

        /// <summary>
        /// Separates the device/name/IP header from the description in event-log messages built by
        /// the detailed LogException.
        /// </summary>
        const string crlf = "\r\n";
        const string deg = "\u00b0";

        #endregion Variable Declarations

        #region WebMethods

        /// <summary>
        /// Stores an array of system-information samples as the device's "RecordSystemInformation"
        /// row. Order matters: the upsert runs before FullInventory, so the row count it checks
        /// already includes this upload's type. No exception reaches the SOAP caller from the
        /// method's own handlers; the result of the save is visible only in the logs.
        /// </summary>
        [WebMethod]
        [SoapCompression]
        public void RecordSystemInformation(SystemInformationSample[] logData) {
            try {
                // A null or empty array skips all storage and falls to the else branch, which
                // records a synthetic "Device Data Missing" error.
                if (logData != null && logData.Length > 0) {
                    // Only the first sample's DeviceID is used; the whole array is stored under
                    // that ID even if later samples carry different IDs.
                    deviceId    = logData[0].DeviceID;

                    // Without a configured queue setting this falls back to a local private queue
                    // path, so the name is never null.
                    msgQueueName = GetMSMQ();

                    try {
                        // The using block ends TimeLogging's span when both the save and the
                        // optional queue post finish, whether they succeed or throw.
                        using (TimeLogging tl = new TimeLogging("response file (RecordSystemInformation) write for " + deviceId, this.logger)) {
                            logger.Trace("Creating file {0} for device {1}.", "RecordSystemInformation", deviceId);

                            string connString = null;
                            VistaDBConnection conn = null;
                            VistaDBCommand cmd = null;
                            int i = -1;
                            MemoryStream ms1 = null;
                            MemoryStream ms2 = null;
                            GZipStream gzip = null;
                            string msgdata;

                            try {
                                // The serializer is built for the exact array type, so the stored
                                // XML has the array's root element and can be read back with the
                                // same type.
                                XmlSerializer serializer = new XmlSerializer(typeof(SystemInformationSample[]));

                                ms1 = new MemoryStream();
                                // The samples are serialized into memory first. The bytes are
                                // decoded as UTF-8 to produce the string that CompressString
                                // re-encodes as UTF-8 before compressing it.
                                serializer.Serialize(ms1, (object)logData);
                                byte[] data = ms1.ToArray();
                                msgdata = Encoding.UTF8.GetString(data);

                                // May return null when the setting is missing. In that case the
                                // connection constructor or Open fails, and the failure is caught
                                // and logged by the handlers below.
                                connString = GetDBConnectionString();                                
                                conn = new VistaDBConnection(connString);
                                conn.Open();

                                cmd = new VistaDBCommand();
                                cmd.Connection = conn;
                                // One statement inserts the row if none exists for this device and
                                // type, and otherwise overwrites its data. This keeps one row per
                                // device and type for rows written here, which is what
                                // FullInventory counts.
                                cmd.CommandText = "IF NOT EXISTS (SELECT [DeviceID] FROM [Inventory] WHERE [DeviceID] = @DeviceID AND [InventoryType] = @InventoryType) INSERT INTO [Inventory] ([DeviceID], [InventoryType], [InventoryData]) VALUES (@DeviceID, @InventoryType, @InventoryData) ELSE UPDATE [Inventory] SET [InventoryData] = @InventoryData WHERE [DeviceID] = @DeviceID AND [InventoryType] = @InventoryType";
                                // The device ID and type are bound as parameters of at most 100
                                // characters, not spliced into the SQL text. The compressed
                                // payload goes into an unbounded Text column.
                                cmd.Parameters.Add("@DeviceID", VistaDBType.NVarChar, 100);
                                cmd.Parameters.Add("@InventoryType", VistaDBType.NVarChar, 100);
                                cmd.Parameters.Add("@InventoryData", VistaDBType.Text);

                                cmd.Parameters["@DeviceID"].Value = deviceId;
                                // The type key is the method's own name. A second upload of the
                                // same type replaces the earlier data instead of adding a row, so
                                // the row count only grows with new types.
                                cmd.Parameters["@InventoryType"].Value = "RecordSystemInformation";
                                // Stores Base64 text of a 4-byte uncompressed length followed by
                                // gzip data. Anything reading InventoryData must strip those 4
                                // bytes before decompressing.
                                cmd.Parameters["@InventoryData"].Value = CompressString(msgdata);
                                i = cmd.ExecuteNonQuery();
                            }
                            catch (VistaDBDataTableException vex) {
                                LogException(NLog.LogLevel.Error, string.Format("Save RecordSystemInformation (DeviceID[{0}], Type[{1}]) : DBException.", deviceId, "RecordSystemInformation"), vex);
                            }
                            catch (Exception ex) {
                                LogException(NLog.LogLevel.Error, string.Format("Save RecordSystemInformation (DeviceID[{0}], Type[{1}]) : Exception.", deviceId, "RecordSystemInformation"), ex);
                            }
                            finally {
                                if (cmd != null) {
                                    cmd.Dispose();
                                    cmd = null;
                                }

                                if (conn != null) {
                                    conn.Close();
                                    conn.Dispose();
                                    conn = null;
                                }

                                if (ms1 != null) {
                                    ms1.Close();
                                }

                                if (ms2 != null) {
                                    ms2.Close();
                                }

                                if (gzip != null) {
                                    gzip.Close();
                                }
                            }

                            // The platform number comes from the first two characters of the
                            // device ID. For example, "05..." parses to 5 and uses the Android
                            // count. An ID shorter than two characters or with a non-numeric
                            // prefix throws here, and the throw lands in the "File Creation
                            // Failure" handler, so no queue post happens.
                            if ( FullInventory(deviceId, Convert.ToInt32(deviceId.Substring(0, 2))) ) {

                                // Add an item to the queue
                                logger.Debug("Posting Full Inventory to Queue: {0}", deviceId);

                                // Example label: device "05AB" at 14:30:05 on a given day becomes
                                // "Android-05AB.yyyyMMdd.023005", using the 12-hour clock for the
                                // hour.
                                string label = "Android-" + deviceId + "." + DateTime.Now.ToString("yyyyMMdd.hhmmss");

                                Message msg = null;

                                try {
                                    // The queue is opened for each post rather than kept open, and
                                    // it is disposed in the finally block below.
                                    msgQueue = new MessageQueue(msgQueueName, QueueAccessMode.SendAndReceive);
                                    // Only affects reads through this MessageQueue instance;
                                    // sending is unaffected.
                                    msgQueue.MessageReadPropertyFilter.AppSpecific = true;
                                    msg = new Message();
                                    // An XML formatter for string bodies, so the consumer must
                                    // read the body with a matching string formatter.
                                    msg.Formatter = new XmlMessageFormatter(new Type[] { typeof(string) });
                                    msg.Priority = MessagePriority.Normal;
                                    msg.Label = label;
                                    msg.AppSpecific = 0;

                                    // The message carries only the device ID. A consumer has to
                                    // fetch the device's inventory rows itself.
                                    msg.Body = deviceId;
                                    msgQueue.Send(msg);
                                }
                                catch (Exception ex) {
                                    // A send failure is logged through NLog only. The upload has
                                    // already been saved, so the next upload can trigger the post
                                    // again.
                                    LogException(NLog.LogLevel.Error, string.Format("Could Not Write to Message Queue (DeviceID[{0}], MsqQueue[{1}]) : Exception.", deviceId, msgQueueName), ex);
                                }
                                finally {     
                                    // The message and queue are disposed even when Send throws,
                                    // and the field is cleared so no disposed queue is left
                                    // behind.
                                    if (msg != null) {
                                        msg.Dispose();
                                        msg = null;
                                    }

                                    if (msgQueue != null) {
                                        msgQueue.Dispose();
                                        msgQueue = null;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e) {
                        logger.ErrorException("File Creation Failure.", e);
                        LogException(e, deviceId, "Error", "2900", "File Creation Failure", deviceId, deviceId);
                    }
                }
                else {
                    // No exception is thrown here. The exception object is built only to feed the
                    // reporting path, which writes the event log when enabled and sends the e-mail
                    // notification.
                    Exception ex = new Exception("Device Data Missing");
                    LogException(ex, "", "Error", "102", "RecordSystemInformation() Exception", "", "");
                }
            }
            catch (Exception ex) {
                // Last-resort handler, for example when reading the first sample fails. It reports
                // with empty device details under event id "102".
                LogException(ex, "", "Error", "102", "RecordSystemInformation() Exception", "", "");
            }
        }

        /// <summary>
        /// Stores policy-status samples under the type "RecordPolicyStatus". It follows the same
        /// steps, order and error handling as RecordSystemInformation, so a change to one flow
        /// usually has to be made in all four methods.
        /// </summary>
        [WebMethod]
        [SoapCompression]
        public void RecordPolicyStatus(PolicyStatusSample[] logData) {
            try {
                if (logData != null && logData.Length > 0) {
                    deviceId    = logData[0].DeviceID;

                    msgQueueName = GetMSMQ();

                    try {
                        using (TimeLogging tl = new TimeLogging("response file (RecordPolicyStatus) write for " + deviceId, this.logger)) {
                            logger.Trace("Creating file {0} for device {1}.", "RecordPolicyStatus", deviceId);

                            string connString = null;
                            VistaDBConnection conn = null;
                            VistaDBCommand cmd = null;
                            int i = -1;
                            MemoryStream ms1 = null;
                            MemoryStream ms2 = null;
                            GZipStream gzip = null;
                            string msgdata;

                            try {
                                XmlSerializer serializer = new XmlSerializer(typeof(PolicyStatusSample[]));

                                ms1 = new MemoryStream();
                                serializer.Serialize(ms1, (object)logData);
                                byte[] data = ms1.ToArray();
                                msgdata = Encoding.UTF8.GetString(data);

                                connString = GetDBConnectionString();                                
                                conn = new VistaDBConnection(connString);
                                conn.Open();

                                cmd = new VistaDBCommand();
                                cmd.Connection = conn;
                                cmd.CommandText = "IF NOT EXISTS (SELECT [DeviceID] FROM [Inventory] WHERE [DeviceID] = @DeviceID AND [InventoryType] = @InventoryType) INSERT INTO [Inventory] ([DeviceID], [InventoryType], [InventoryData]) VALUES (@DeviceID, @InventoryType, @InventoryData) ELSE UPDATE [Inventory] SET [InventoryData] = @InventoryData WHERE [DeviceID] = @DeviceID AND [InventoryType] = @InventoryType";
                                cmd.Parameters.Add("@DeviceID", VistaDBType.NVarChar, 100);
                                cmd.Parameters.Add("@InventoryType", VistaDBType.NVarChar, 100);
                                cmd.Parameters.Add("@InventoryData", VistaDBType.Text);

                                cmd.Parameters["@DeviceID"].Value = deviceId;
                                // This type string adds one more row that FullInventory counts
                                // toward the platform's expected total.
                                cmd.Parameters["@InventoryType"].Value = "RecordPolicyStatus";
                                cmd.Parameters["@InventoryData"].Value = CompressString(msgdata);
                                i = cmd.ExecuteNonQuery();
                            }
                            catch (VistaDBDataTableException vex) {
                                LogException(NLog.LogLevel.Error, string.Format("Save RecordPolicyStatus (DeviceID[{0}], Type[{1}]) : DBException.", deviceId, "RecordPolicyStatus"), vex);
                            }
                            catch (Exception ex) {
                                LogException(NLog.LogLevel.Error, string.Format("Save RecordPolicyStatus (DeviceID[{0}], Type[{1}]) : Exception.", deviceId, "RecordPolicyStatus"), ex);
                            }
                            finally {
                                if (cmd != null) {
                                    cmd.Dispose();
                                    cmd = null;
                                }

                                if (conn != null) {
                                    conn.Close();
                                    conn.Dispose();
                                    conn = null;
                                }

                                if (ms1 != null) {
                                    ms1.Close();
                                }

                                if (ms2 != null) {
                                    ms2.Close();
                                }

                                if (gzip != null) {
                                    gzip.Close();
                                }
                            }

                            // The same two-character platform prefix rule applies here, so a short
                            // or non-numeric device ID ends in the "2900" handler.
                            if ( FullInventory(deviceId, Convert.ToInt32(deviceId.Substring(0, 2))) ) {

                                // Add an item to the queue
                                logger.Debug("Posting Full Inventory to Queue: {0}", deviceId);

                                string label = "Android-" + deviceId + "." + DateTime.Now.ToString("yyyyMMdd.hhmmss");

                                Message msg = null;

                                try {
                                    msgQueue = new MessageQueue(msgQueueName, QueueAccessMode.SendAndReceive);
                                    msgQueue.MessageReadPropertyFilter.AppSpecific = true;
                                    msg = new Message();
                                    msg.Formatter = new XmlMessageFormatter(new Type[] { typeof(string) });
                                    msg.Priority = MessagePriority.Normal;
                                    msg.Label = label;
                                    msg.AppSpecific = 0;

                                    msg.Body = deviceId;
                                    msgQueue.Send(msg);
                                }
                                catch (Exception ex) {
                                    LogException(NLog.LogLevel.Error, string.Format("Could Not Write to Message Queue (DeviceID[{0}], MsqQueue[{1}]) : Exception.", deviceId, msgQueueName), ex);
                                }
                                finally {     
                                    if (msg != null) {
                                        msg.Dispose();
                                        msg = null;
                                    }

                                    if (msgQueue != null) {
                                        msgQueue.Dispose();
                                        msgQueue = null;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e) {
                        logger.ErrorException("File Creation Failure.", e);
                        LogException(e, deviceId, "Error", "2900", "File Creation Failure", deviceId, deviceId);
                    }
                }
                else {
                    Exception ex = new Exception("Device Data Missing");
                    LogException(ex, "", "Error", "102", "RecordPolicyStatus() Exception", "", "");
                }
            }
            catch (Exception ex) {
                LogException(ex, "", "Error", "102", "RecordPolicyStatus() Exception", "", "");
            }
        }

        /// <summary>
        /// Stores the application-list samples under the type "RecordAppList", using the same save,
        /// check and queue sequence as the other record methods.
        /// </summary>
        [WebMethod]
        [SoapCompression]
        public void RecordAppList(AppListSample[] logData) {
            try {
                if (logData != null && logData.Length > 0) {
                    deviceId    = logData[0].DeviceID;

                    msgQueueName = GetMSMQ();

                    try {
                        using (TimeLogging tl = new TimeLogging("response file (RecordAppList) write for " + deviceId, this.logger)) {
                            logger.Trace("Creating file {0} for device {1}.", "RecordAppList", deviceId);

                            string connString = null;
                            VistaDBConnection conn = null;
                            VistaDBCommand cmd = null;
                            int i = -1;
                            MemoryStream ms1 = null;
                            MemoryStream ms2 = null;
                            GZipStream gzip = null;
                            string msgdata;

                            try {
                                XmlSerializer serializer = new XmlSerializer(typeof(AppListSample[]));

                                ms1 = new MemoryStream();
                                serializer.Serialize(ms1, (object)logData);
                                byte[] data = ms1.ToArray();
                                msgdata = Encoding.UTF8.GetString(data);

                                connString = GetDBConnectionString();                                
                                conn = new VistaDBConnection(connString);
                                conn.Open();

                                cmd = new VistaDBCommand();
                                cmd.Connection = conn;
                                cmd.CommandText = "IF NOT EXISTS (SELECT [DeviceID] FROM [Inventory] WHERE [DeviceID] = @DeviceID AND [InventoryType] = @InventoryType) INSERT INTO [Inventory] ([DeviceID], [InventoryType], [InventoryData]) VALUES (@DeviceID, @InventoryType, @InventoryData) ELSE UPDATE [Inventory] SET [InventoryData] = @InventoryData WHERE [DeviceID] = @DeviceID AND [InventoryType] = @InventoryType";
                                cmd.Parameters.Add("@DeviceID", VistaDBType.NVarChar, 100);
                                cmd.Parameters.Add("@InventoryType", VistaDBType.NVarChar, 100);
                                cmd.Parameters.Add("@InventoryData", VistaDBType.Text);

                                cmd.Parameters["@DeviceID"].Value = deviceId;
                                // Re-uploading an app list replaces the stored list, so the row
                                // count for this device does not increase.
                                cmd.Parameters["@InventoryType"].Value = "RecordAppList";
                                cmd.Parameters["@InventoryData"].Value = CompressString(msgdata);
                                i = cmd.ExecuteNonQuery();
                            }
                            catch (VistaDBDataTableException vex) {
                                LogException(NLog.LogLevel.Error, string.Format("Save RecordAppList (DeviceID[{0}], Type[{1}]) : DBException.", deviceId, "RecordAppList"), vex);
                            }
                            catch (Exception ex) {
                                LogException(NLog.LogLevel.Error, string.Format("Save RecordAppList (DeviceID[{0}], Type[{1}]) : Exception.", deviceId, "RecordAppList"), ex);
                            }
                            finally {
                                if (cmd != null) {
                                    cmd.Dispose();
                                    cmd = null;
                                }

                                if (conn != null) {
                                    conn.Close();
                                    conn.Dispose();
                                    conn = null;
                                }

                                if (ms1 != null) {
                                    ms1.Close();
                                }

                                if (ms2 != null) {
                                    ms2.Close();
                                }

                                if (gzip != null) {
                                    gzip.Close();
                                }
                            }

                            if ( FullInventory(deviceId, Convert.ToInt32(deviceId.Substring(0, 2))) ) {

                                // Add an item to the queue
                                logger.Debug("Posting Full Inventory to Queue: {0}", deviceId);

                                string label = "Android-" + deviceId + "." + DateTime.Now.ToString("yyyyMMdd.hhmmss");

                                Message msg = null;

                                try {
                                    msgQueue = new MessageQueue(msgQueueName, QueueAccessMode.SendAndReceive);
                                    msgQueue.MessageReadPropertyFilter.AppSpecific = true;
                                    msg = new Message();
                                    msg.Formatter = new XmlMessageFormatter(new Type[] { typeof(string) });
                                    msg.Priority = MessagePriority.Normal;
                                    msg.Label = label;
                                    msg.AppSpecific = 0;

                                    msg.Body = deviceId;
                                    msgQueue.Send(msg);
                                }
                                catch (Exception ex) {
                                    LogException(NLog.LogLevel.Error, string.Format("Could Not Write to Message Queue (DeviceID[{0}], MsqQueue[{1}]) : Exception.", deviceId, msgQueueName), ex);
                                }
                                finally {     
                                    if (msg != null) {
                                        msg.Dispose();
                                        msg = null;
                                    }

                                    if (msgQueue != null) {
                                        msgQueue.Dispose();
                                        msgQueue = null;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e) {
                        logger.ErrorException("File Creation Failure.", e);
                        LogException(e, deviceId, "Error", "2900", "File Creation Failure", deviceId, deviceId);
                    }
                }
                else {
                    Exception ex = new Exception("Device Data Missing");
                    LogException(ex, "", "Error", "102", "RecordAppList() Exception", "", "");
                }
            }
            catch (Exception ex) {
                LogException(ex, "", "Error", "102", "RecordAppList() Exception", "", "");
            }
        }

        /// <summary>
        /// Stores authenticator-list samples under the type "RecordAuthenticatorList", using the
        /// same save, check and queue sequence as the other record methods.
        /// </summary>
        [WebMethod]
        [SoapCompression]
        public void RecordAuthenticatorList(AuthenticatorListSample[] logData) {
            try {
                if (logData != null && logData.Length > 0) {
                    deviceId    = logData[0].DeviceID;

                    msgQueueName = GetMSMQ();

                    try {
                        using (TimeLogging tl = new TimeLogging("response file (RecordAuthenticatorList) write for " + deviceId, this.logger)) {
                            logger.Trace("Creating file {0} for device {1}.", "RecordAuthenticatorList", deviceId);

                            string connString = null;
                            VistaDBConnection conn = null;
                            VistaDBCommand cmd = null;
                            int i = -1;
                            MemoryStream ms1 = null;
                            MemoryStream ms2 = null;
                            GZipStream gzip = null;
                            string msgdata;

                            try {
                                XmlSerializer serializer = new XmlSerializer(typeof(AuthenticatorListSample[]));

                                ms1 = new MemoryStream();
                                serializer.Serialize(ms1, (object)logData);
                                byte[] data = ms1.ToArray();
                                msgdata = Encoding.UTF8.GetString(data);

                                connString = GetDBConnectionString();                                
                                conn = new VistaDBConnection(connString);
                                conn.Open();

                                cmd = new VistaDBCommand();
                                cmd.Connection = conn;
                                cmd.CommandText = "IF NOT EXISTS (SELECT [DeviceID] FROM [Inventory] WHERE [DeviceID] = @DeviceID AND [InventoryType] = @InventoryType) INSERT INTO [Inventory] ([DeviceID], [InventoryType], [InventoryData]) VALUES (@DeviceID, @InventoryType, @InventoryData) ELSE UPDATE [Inventory] SET [InventoryData] = @InventoryData WHERE [DeviceID] = @DeviceID AND [InventoryType] = @InventoryType";
                                cmd.Parameters.Add("@DeviceID", VistaDBType.NVarChar, 100);
                                cmd.Parameters.Add("@InventoryType", VistaDBType.NVarChar, 100);
                                cmd.Parameters.Add("@InventoryData", VistaDBType.Text);

                                cmd.Parameters["@DeviceID"].Value = deviceId;
                                // Like the other types, this key has to stay stable, because
                                // renaming it creates new rows alongside old ones and changes the
                                // count FullInventory compares.
                                cmd.Parameters["@InventoryType"].Value = "RecordAuthenticatorList";
                                cmd.Parameters["@InventoryData"].Value = CompressString(msgdata);
                                i = cmd.ExecuteNonQuery();
                            }
                            catch (VistaDBDataTableException vex) {
                                LogException(NLog.LogLevel.Error, string.Format("Save RecordAuthenticatorList (DeviceID[{0}], Type[{1}]) : DBException.", deviceId, "RecordAuthenticatorList"), vex);
                            }
                            catch (Exception ex) {
                                LogException(NLog.LogLevel.Error, string.Format("Save RecordAuthenticatorList (DeviceID[{0}], Type[{1}]) : Exception.", deviceId, "RecordAuthenticatorList"), ex);
                            }
                            finally {
                                if (cmd != null) {
                                    cmd.Dispose();
                                    cmd = null;
                                }

                                if (conn != null) {
                                    conn.Close();
                                    conn.Dispose();
                                    conn = null;
                                }

                                if (ms1 != null) {
                                    ms1.Close();
                                }

                                if (ms2 != null) {
                                    ms2.Close();
                                }

                                if (gzip != null) {
                                    gzip.Close();
                                }
                            }

                            if ( FullInventory(deviceId, Convert.ToInt32(deviceId.Substring(0, 2))) ) {

                                // Add an item to the queue
                                logger.Debug("Posting Full Inventory to Queue: {0}", deviceId);

                                string label = "Android-" + deviceId + "." + DateTime.Now.ToString("yyyyMMdd.hhmmss");

                                Message msg = null;

                                try {
                                    msgQueue = new MessageQueue(msgQueueName, QueueAccessMode.SendAndReceive);
                                    msgQueue.MessageReadPropertyFilter.AppSpecific = true;
                                    msg = new Message();
                                    msg.Formatter = new XmlMessageFormatter(new Type[] { typeof(string) });
                                    msg.Priority = MessagePriority.Normal;
                                    msg.Label = label;
                                    msg.AppSpecific = 0;

                                    msg.Body = deviceId;
                                    msgQueue.Send(msg);
                                }
                                catch (Exception ex) {
                                    LogException(NLog.LogLevel.Error, string.Format("Could Not Write to Message Queue (DeviceID[{0}], MsqQueue[{1}]) : Exception.", deviceId, msgQueueName), ex);
                                }
                                finally {     
                                    if (msg != null) {
                                        msg.Dispose();
                                        msg = null;
                                    }

                                    if (msgQueue != null) {
                                        msgQueue.Dispose();
                                        msgQueue = null;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e) {
                        logger.ErrorException("File Creation Failure.", e);
                        LogException(e, deviceId, "Error", "2900", "File Creation Failure", deviceId, deviceId);
                    }
                }
                else {
                    Exception ex = new Exception("Device Data Missing");
                    LogException(ex, "", "Error", "102", "RecordAuthenticatorList() Exception", "", "");
                }
            }
            catch (Exception ex) {
                LogException(ex, "", "Error", "102", "RecordAuthenticatorList() Exception", "", "");
            }
        }

        #endregion WebMethods

        #region Logging
        /// <summary>
        /// Thin NLog wrapper that skips logging when no logger exists. The message follows NLog's
        /// format-string rules with args.
        /// </summary>
        public void Log(NLog.LogLevel level, string message, params object[] args) {
            if (logger != null) {
                logger.Log(level, message, args);
            }
        }

        /// <summary>
        /// Logs an exception with a message at the given level through NLog only. It writes nothing
        /// to the event log and sends no e-mail.
        /// </summary>
        public void LogException(NLog.LogLevel level, string message, Exception exception) {
            if (logger != null) {
                logger.LogException(level, message, exception);
            }
        }

        /// <summary>
        /// Reports a request-level failure in two ways: an optional Windows event-log entry, then
        /// an e-mail through SendNotification. The e-mail step runs whatever the LogEvent setting
        /// is.
        /// </summary>
        private void LogException(Exception ex, string device, string type, string eventid, string description, string deviceName, string ipAddr) {
            // Convert.ToBoolean returns false for a missing (null) setting, so event-log writing
            // is off unless LogEvent is set to a true value.
            if (Convert.ToBoolean(ConfigurationManager.AppSettings["LogEvent"])) {
                System.Diagnostics.EventLog el = new System.Diagnostics.EventLog();
                el.Source = "Athena";

                string message = "Device: " + device + "\r\nName: " + deviceName + "\r\nIP: " + ipAddr + crlf + description + " : " + ex.Message;

                // Exactly "Error" and "Warning" map to those entry types; any other type string is
                // written as Information.
                if (type == "Error") {
                    el.WriteEntry(message, System.Diagnostics.EventLogEntryType.Error);
                }
                else if (type == "Warning") {
                    el.WriteEntry(message, System.Diagnostics.EventLogEntryType.Warning);
                }
                else {
                    el.WriteEntry(message, System.Diagnostics.EventLogEntryType.Information);
                }
            }
            // The device fields are joined with <br> because the notification body is HTML.
            SendNotification(ex.Message, description, device + "<br>" + deviceName + "<br>" + ipAddr);
        }

        /// <summary>
        /// Sends an HTML e-mail about a failure to the address in the EmailNotify setting through
        /// the SMTP host in SmtpServer. Any failure while building or sending the mail is swallowed
        /// and, when LogEvent is true, recorded as an event-log warning instead.
        /// </summary>
        private void SendNotification(string msg, string element, string device) {
            try {
                // An empty EmailNotify setting turns notifications off.
                if (ConfigurationManager.AppSettings["EmailNotify"] != "") {
                    System.Net.Mail.MailAddress toAddress = new System.Net.Mail.MailAddress(ConfigurationManager.AppSettings["EmailNotify"]);
                    System.Net.Mail.MailAddress fromAddress = new System.Net.Mail.MailAddress("services@notifications.example");
                    System.Net.Mail.MailMessage mailMsg = new System.Net.Mail.MailMessage(fromAddress, toAddress);
                    mailMsg.Subject = "Athena Error";
                    // msg and element are inserted into the HTML as they are; the device block
                    // follows under its own heading.
                    string emailBody = "<strong>Athena Error</strong><br>" + msg + " -> " + element + "<p><strong>Device</strong><br>" + device;
                    System.Net.Mail.AlternateView a1 = System.Net.Mail.AlternateView.CreateAlternateViewFromString(emailBody, null, "text/html");
                    mailMsg.AlternateViews.Add(a1);
                    // The SMTP host comes from configuration on every call; no client is cached
                    // between notifications.
                    System.Net.Mail.SmtpClient smtpClient = new System.Net.Mail.SmtpClient(ConfigurationManager.AppSettings["SmtpServer"]);
                    smtpClient.Send(mailMsg);
                }
            }
            catch {
                // Falls back to the event log only when LogEvent is true; otherwise the mail
                // failure leaves no trace.
                if (Convert.ToBoolean(ConfigurationManager.AppSettings["LogEvent"])) {
                    System.Diagnostics.EventLog el = new System.Diagnostics.EventLog();
                    el.Source = "Athena";
                    string message = "Error : SMTP Notification unable to be processed. \r\n" + msg + " -> " + element + " Device: " + device;
                    el.WriteEntry(message, System.Diagnostics.EventLogEntryType.Warning);
                }
            }
        }
        #endregion Logging

        #region AppSettings

        /// <summary>
        /// Reads the database connection string from appSettings and returns it, or null when it is
        /// absent or reading configuration fails. Callers have to handle null.
        /// </summary>
        public string GetDBConnectionString() {
            string connString = null;

            try {
                connString = ConfigurationManager.AppSettings["Inventory-SqlConnectionString"];
            }
            catch (ConfigurationErrorsException ex) {
                LogException(NLog.LogLevel.Error, string.Format("GetDBConnectionString() : ConfigurationErrorsException."), ex);
            }
            catch (Exception ex) {
                LogException(NLog.LogLevel.Error, string.Format("GetDBConnectionString() : Exception."), ex);
            }
            finally {
                // The finally block logs the missing-setting case once, whether the value was
                // absent or the read threw.
                if (connString == null) {
                    Log(NLog.LogLevel.Error, "GetDBConnectionString() : ConfigurationManager.AppSettings['Inventory-SQLConnectionString'] was not found in WebConfig.");
                }
            }

            return connString;
        }

        /// <summary>
        /// Builds a host name from the machine name plus the optional DNS suffix. For example,
        /// machine "WEB01" with suffix "corp.local" gives "WEB01.corp.local". Any failure returns
        /// what had been built so far, possibly empty.
        /// </summary>
        private string GetManagementPoint() {
            string mpName = string.Empty;

            try {
                mpName = System.Environment.MachineName;

                string suffix = GetDnsSuffix();

                if (suffix.Length > 0) {
                    mpName += suffix;
                }
            }
            catch {
            }
            return mpName;
        }

        /// <summary>
        /// Returns the DnsSuffix setting with a leading dot, or an empty string when it is unset or
        /// empty.
        /// </summary>
        private string GetDnsSuffix() {
            string dnsSuffix = string.Empty;

            try {
                // A missing setting makes ToString throw on null. The empty catch turns that into
                // an empty suffix.
                dnsSuffix = ConfigurationManager.AppSettings["DnsSuffix"].ToString();
            }
            catch {
            }

            // The dot is added only for a non-empty suffix, so the caller can append the result
            // unconditionally.
            if (dnsSuffix.Length > 0) {
                dnsSuffix = "." + dnsSuffix;
            }

            return dnsSuffix;
        }

        /// <summary>
        /// Returns the queue path from the "WELVAVEX-Queue" setting. When the setting is absent or
        /// reading it fails, it returns the built-in private-queue path, so it never returns null.
        /// </summary>
        public string GetMSMQ() {
            string msqQueueName = null;

            try {
                msqQueueName = ConfigurationManager.AppSettings["WELVAVEX-Queue"] ?? @".\Private$\CyviVia";
            }
            catch {
                msqQueueName = @".\Private$\CyviVia";
            }

            return msqQueueName;
        }

        #endregion AppSettings

        /// <summary>
        /// Reports whether a device's stored row count equals the expected count for its platform.
        /// Counts come from iOSInventoryCount for platform 4 and AndroidInventoryCount for platform
        /// 5; any other platform expects 7. Any database failure, a null connection string or an
        /// empty device ID makes the result false.
        /// </summary>
        private Boolean FullInventory(string deviceid, int platformtype) {
            Boolean fullinventory = false;

            int deviceInventoryCount;
            int inventoryCount = 0;

            Log(NLog.LogLevel.Trace, "IN FullInventory(string deviceid, int platformtype).");

            try {
                // A missing count setting converts to 0. A non-numeric one throws, and the catch
                // below substitutes 7.
                switch (platformtype) {
                    case 4:
                        inventoryCount = Convert.ToInt32(ConfigurationManager.AppSettings["iOSInventoryCount"]);
                        break;
                    case 5:
                        inventoryCount = Convert.ToInt32(ConfigurationManager.AppSettings["AndroidInventoryCount"]);
                        break;
                    default:
                        inventoryCount = 7;
                        break;
                }
            }
            catch {
                inventoryCount = 7;
            }

            Log(NLog.LogLevel.Trace, string.Format("FullInventory(DeviceID[{0}], PlatformType[{1}]) : InventoryCount[{2}].", deviceid, platformtype.ToString(), inventoryCount.ToString()));

            string connString = null;
            VistaDBConnection conn = null;
            VistaDBCommand cmd = null;            

            // A null or empty device ID skips the database entirely and returns false.
            if (!string.IsNullOrEmpty(deviceid)) {

                connString = GetDBConnectionString();

                // Without a connection string it only warns and returns false, so no queue post
                // happens.
                if (connString == null) {
                    logger.Warn("FullInventory(string deviceid, int platformtype): (ConnectionString == null).");
                }
                else {
                    try {
                        conn = new VistaDBConnection(connString);
                        conn.Open();

                        cmd = new VistaDBCommand();
                        cmd.Connection = conn;
                        // Counts every row for the device across all types, including rows written
                        // by other code.
                        cmd.CommandText = "SELECT Count(*) FROM Inventory WHERE DeviceID=@DeviceID";
                        cmd.Parameters.Add("@DeviceID", VistaDBType.NVarChar, 100);
                        cmd.Parameters["@DeviceID"].Value = deviceid;

                        // ExecuteScalar's result is converted to int. For example, a device with
                        // three stored types yields 3.
                        deviceInventoryCount = Convert.ToInt32(cmd.ExecuteScalar());

                        // Exact equality, not "at least". With an Android count of 4, the device
                        // reports full at four rows. Because uploads of known types only update
                        // rows, every later upload also reports full and posts the device again.
                        if (deviceInventoryCount == inventoryCount) {
                            fullinventory = true;
                        }
                    }
                    catch (VistaDBDataTableException vex) {
                        LogException(NLog.LogLevel.Error, string.Format("FullInventory(DeviceID[{0}], PlatformType[{1}]) : DBException.", deviceid, platformtype.ToString()), vex);
                    }
                    catch (Exception ex) {
                        LogException(NLog.LogLevel.Error, string.Format("FullInventory(DeviceID[{0}], PlatformType[{1}]) : Exception.", deviceid, platformtype.ToString()), ex);
                    }
                    finally {
                        if (cmd != null) {
                            cmd.Dispose();
                            cmd = null;
                        }

                        if (conn != null) {
                            conn.Close();
                            conn.Dispose();
                            conn = null;
                        }
                    }
                }
            }

            // Stays false on every path except an exact count match.
            return fullinventory;
        }

        /// <summary>
        /// Compresses text to Base64 in a custom layout: a 4-byte uncompressed UTF-8 byte length,
        /// followed by the gzip stream. For example, "abc" is 3 bytes, so on a little-endian
        /// machine the prefix is 03 00 00 00. A null text throws from GetBytes; an empty text still
        /// yields a gzip header and a zero length.
        /// </summary>
        public static string CompressString(string text) {
            byte[] buffer = Encoding.UTF8.GetBytes(text);
            MemoryStream ms = new MemoryStream();
            // leaveOpen is true so that disposing the GZipStream flushes the gzip trailer into the
            // MemoryStream while leaving it readable for the copy below.
            using (GZipStream zip = new GZipStream(ms, CompressionMode.Compress, true)) {
                zip.Write(buffer, 0, buffer.Length);
            }

            // The stream is rewound because writing left its position at the end. Without this,
            // Read would return nothing.
            ms.Position = 0;
            byte[] compressed = new byte[ms.Length];
            ms.Read(compressed, 0, compressed.Length);

            // Four extra bytes are reserved at the front for the length prefix, and the compressed
            // bytes start at offset 4.
            byte[] gzBuffer = new byte[compressed.Length + 4];
            System.Buffer.BlockCopy(compressed, 0, gzBuffer, 4, compressed.Length);
            // BitConverter uses the machine's byte order, so a reader must decode the prefix with
            // the same byte order.
            System.Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gzBuffer, 0, 4);
            // Base64 lets the binary result be stored in the Text column. It grows the data by
            // about a third: for example, a 60-byte buffer becomes 80 characters.
            return Convert.ToBase64String(gzBuffer);
        }
    }
}
