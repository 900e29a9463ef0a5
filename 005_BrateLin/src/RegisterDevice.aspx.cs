/*
 * Serves the enrollment requests of Android devices as an ASP.NET page. Each device moves through
 * a credential stage, an optional licence-agreement stage and a final enrollment stage. Page_Load
 * reads the settings and device parameters into instance fields, then looks up the device's stage
 * in a static dictionary shared by all requests; one request can pass through several stages in
 * turn. Credentials are checked with NTLM against a web service, and group membership is checked
 * against Active Directory. Device rows and an XML inventory are written to a VistaDB database.
 * The reply is an XML document: a failure root with prompts for the next input, or a success root
 * listing files to install.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Net;
using System.Net.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Messaging;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Configuration;
using System.DirectoryServices;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Net.Mail;
using System.Xml;
using System.Security.Principal;
using VistaDB;
using VistaDB.Diagnostic;
using VistaDB.Provider;
using NLog;
using NLog.Config;
using NLog.Targets;
using Microsoft.Win32;
using System.Reflection;

namespace BrateLin
{
    public partial class RegisterDevice : System.Web.UI.Page
    {
        //Used for global access to Request params
        string app_name = "";
        /// <summary>
        /// These fields hold the request parameters of the current request. A parameter missing
        /// from the request leaves null here, not the empty initial value, because ReadRequestParam
        /// returns whatever Request.Params yields, and Params returns null for an absent name.
        /// </summary>
        string app_version = "";
        string device_id = "";
        string device_phone = "";
        string device_serial = "";
        string device_cpu = "";
        string device_build = "";
        string device_level = "";
        string device_model = "";
        string device_version = "";
        string device_flags = "";
        string android_id = "";
        string user_locale = "";
        string user_email = "";
        string username = "";
        string password = "";
        string domain = "";
        string inet_addresses = "";
        string userHostIPaddr = "";
        string userHostName = "";
        string deviceName = "";
        /// <summary>
        /// Page_Load sets this to a pattern matching any character outside the XML 1.0 ranges.
        /// CleanXmlString uses it, so that method only works after Page_Load has run.
        /// </summary>
        Regex _Regex = null;
                        
        //Set global variable for use
        bool allowJailbreak = false;
        /// <summary>
        /// When this is false, stage 0 still needs a non-empty username, password and domain, but
        /// accepts them without calling the web-service credential check.
        /// </summary>
        bool authenticate = true;
        string configUrl = string.Empty;
        string eulaUrl = string.Empty;
        string eulaExt = string.Empty;
        string sessionGuid = string.Empty;
        /// <summary>
        /// Starts true, so a device whose device_flags cannot be read counts as rooted. Page_Load
        /// clears it only for the flag values "0" and "3".
        /// </summary>
        bool jailbreak = true;
        bool eulaAccepted = false;
        string acceptedeula = string.Empty;
        string deviceToken = string.Empty;
        string errorMessage = string.Empty;
        bool authenticated = false;
        /// <summary>
        /// Set to true once the parameter block completes. Each parameter read catches its own
        /// exceptions, so this is false only when something outside those inner handlers throws.
        /// </summary>
        bool validPayload = false;
        bool isValidOs = false;
        bool isValidUser = true;
        bool isValidDevice = true;
        /// <summary>
        /// GetAgentStatus fills this and the next two fields from the Device row. When no row is
        /// found or the query fails, they keep these defaults.
        /// </summary>
        int isAgentEnrolled = 0;
        bool isManaged = true;
        bool isRegistered = true;
        const string crlf = "\r\n";

        /// <summary>
        /// Maps a device id to its stage: 0 credentials, 1 EULA, 2 enrollment. Being static, it
        /// lives in memory for the life of the application domain and is shared by every request. A
        /// device therefore resumes at its stored stage on its next request, and starts again at 0
        /// after a restart because TryAdd then inserts 0.
        /// </summary>
        static ConcurrentDictionary<string, int> devicestage = new ConcurrentDictionary<string, int>();

        /// <summary>
        /// Read from LD-RequireDomain. When true, the device may send its own domain in
        /// custom_domain; otherwise the configured domain name is always used.
        /// </summary>
        bool requireDomain = false;
        string domainName = string.Empty;
        string msgQueueName = string.Empty;
        System.Messaging.MessageQueue msgQueue = null;
        /// <summary>
        /// Page_Load assigns the logger again. Log and LogException still guard against null, so
        /// they stay callable if this is ever unset.
        /// </summary>
        NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Handles the enrollment request of a device. The device passes through
        /// the credential stage (0), the EULA stage (1) and the enrollment stage (2).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Load(object sender, EventArgs e)
        {
            logger = NLog.LogManager.GetCurrentClassLogger();
            // The allowed set is tab, line feed, carriage return, U+0020 to U+D7FF and U+E000 to
            // U+FFFD. Surrogate code units fall outside it, so a character beyond the Basic
            // Multilingual Plane is matched as two separate units.
            _Regex = new Regex(@"[^\u0009\u000A\u000D\u0020-\uD7FF\uE000-\uFFFD]", RegexOptions.IgnoreCase);
            HttpContext context = this.Context;
            userHostIPaddr = Request.UserHostAddress;
            userHostName = Request.UserHostName;

            //Read the configuration settings
            try
            {
                // Convert.ToBoolean returns false for a null string, so a missing key gives false.
                // The catch only handles text that is not "true" or "false", such as "yes".
                requireDomain = System.Convert.ToBoolean(ConfigurationManager.AppSettings["LD-RequireDomain"]);
            }
            catch
            {
                requireDomain = false;
            }

            try
            {
                // Convert.ToString passes null through, so a missing key leaves domainName null.
                // The value "default" is used only when reading the configuration itself throws.
                domainName = System.Convert.ToString(ConfigurationManager.AppSettings["LD-DomainName"]);
            }
            catch
            {
                domainName = "default";
            }

            try
            {
                // A missing key yields false here, not the catch value true, so authentication is
                // skipped unless LD-AndroidAuthenticate is set to true.
                authenticate = System.Convert.ToBoolean(ConfigurationManager.AppSettings["LD-AndroidAuthenticate"]);
            }
            catch
            {
                authenticate = true;
            }

            try
            {
                allowJailbreak = System.Convert.ToBoolean(ConfigurationManager.AppSettings["LD-AndroidAllowRooted"]);
            }
            catch
            {
                allowJailbreak = false;
            }

            try
            {
                // The AppSettings indexer returns null for a missing key rather than throwing, so
                // the fallback in the catch only applies to configuration errors. A null configUrl
                // becomes empty text when it is concatenated into the success response.
                configUrl = ConfigurationManager.AppSettings["LD-AndroidConfigurationUrl"];
            }
            catch
            {
                configUrl = "";
            }

            try
            {
                // A missing key leaves null. Stage 1 tests eulaUrl != "", which null passes, so
                // the EULA stage is still entered and the file name is built with an empty prefix.
                eulaUrl = ConfigurationManager.AppSettings["LD-AndroidEulaUrl"];
            }
            catch
            {
                eulaUrl = "";
            }

            try
            {
                // As above, a missing key gives null, not "txt". The extension then concatenates
                // as empty, leaving the EULA path ending in a bare dot.
                eulaExt = ConfigurationManager.AppSettings["LD-AndroidEulaExtension"];
            }
            catch
            {
                eulaExt = "txt";
            }

            try
            {
                msgQueueName = ConfigurationManager.AppSettings["LD-Queue"];
            }
            catch
            {
                msgQueueName = ".\\Private$\\CyviVia";
            }

            //Read the device parameters
            try
            {
                // ReadRequestParam logs each value at debug level and keeps the field's current
                // value only if reading Params throws.
                app_name = ReadRequestParam(context, "app_name", app_name);
                app_version = ReadRequestParam(context, "app_version", app_version);

                try
                {
                    // Read directly rather than through ReadRequestParam. A missing device_id
                    // leaves null, and the request then gets the invalid-payload path with no
                    // response body.
                    device_id = context.Request.Params["device_id"];
                    logger.Debug("Handling request for device id: " + device_id);
                }
                catch (Exception ex)
                {
                    logger.ErrorException("Error getting device_id from parameters", ex);
                }

                device_phone = ReadRequestParam(context, "device_phone", device_phone);
                device_serial = ReadRequestParam(context, "device_serial", device_serial);
                device_cpu = ReadRequestParam(context, "device_cpu", device_cpu);
                device_build = ReadRequestParam(context, "device_build", device_build);
                device_level = ReadRequestParam(context, "device_level", device_level);
                device_model = ReadRequestParam(context, "device_model", device_model);
                device_version = ReadRequestParam(context, "device_version", device_version);

                try
                {
                    device_flags = context.Request.Params["device_flags"];
                    logger.Debug("device_flags: " + device_flags);
                    // Only "0" and "3" mean not rooted. For example, "1" or "2" gives true.
                    // ToLower has no effect on digits. If the parameter is absent, ToLower throws
                    // on null, the catch logs it, and jailbreak keeps its initial true.
                    jailbreak = device_flags.ToLower() != "0" && device_flags.ToLower() != "3";
                }
                catch (Exception ex)
                {
                    logger.ErrorException("Error getting device_flags from parameters", ex);
                }

                android_id = ReadRequestParam(context, "android_id", android_id);
                user_locale = ReadRequestParam(context, "user_locale", user_locale);
                user_email = ReadRequestParam(context, "user_email", user_email);
                inet_addresses = ReadRequestParam(context, "inet_addresses", inet_addresses);

                // Reached even when single parameters failed, because each read catches its own
                // exception.
                validPayload = true;
            }
            catch (Exception ex)
            {
                validPayload = false;
                LogException(ex, device_id, "Error", "2900", "", deviceName, device_id);
            }

            // Only GET and POST are served. Any other method is reported through the event-log and
            // email path as an invalid message, and no XML body is written.
            if (Request.RequestType.ToString().ToUpper() == "POST" || Request.RequestType.ToString().ToUpper() == "GET")
            {
                // Without a device id there is no key into the stage dictionary, so nothing is
                // processed and no XML body is written.
                if (validPayload && device_id != null)
                {
                    // TryAdd inserts stage 0 only for a device not yet in the dictionary. A known
                    // device keeps the stage stored by an earlier request.
                    if (devicestage.TryAdd(device_id, 0))
                    {
                        logger.Trace("New device stage 0");
                    }
                    logger.Debug("Device Stage: " + device_id + " " + devicestage[device_id].ToString());

                    //Stage 0: credentials
                    if (devicestage[device_id] == 0)
                    {
                        // With requireDomain set, an absent custom_domain falls back to the
                        // configured domain name. Without it, the configured name is always used,
                        // whatever the device sends.
                        if (requireDomain)
                        {
                            domain = context.Request.Params["custom_domain"];
                            if (domain == null)
                            {
                                domain = domainName;
                            }
                        }
                        else
                            domain = domainName;

                        username = context.Request.Params["custom_username"];
                        if (username == null)
                        {
                            username = "";
                        }

                        password = context.Request.Params["custom_password"];
                        if (password == null)
                        {
                            password = "";
                        }

                        // Any empty value keeps the device at stage 0 and makes the reply prompt
                        // for all three credentials again.
                        if (username.Length == 0 || password.Length == 0 || domain.Length == 0)
                        {
                            logger.Trace("Set device stage 0 - no parameters");
                            devicestage[device_id] = 0;
                            errorMessage = "Enter Credentials";
                        }
                        else
                        {
                            // Preset to true, so that when authentication is switched off the flow
                            // goes straight to the group check.
                            authenticated = true;
                            if (authenticate)
                                authenticated = CyviViaAuthenticateADUser(domain, username, password);

                            if (authenticated)
                            {
                                // Group membership is checked only after the credentials have
                                // passed. A user outside the configured groups is sent back to
                                // stage 0 with the same "Enter Credentials" message as a failed
                                // login.
                                if (ValidUser(username))
                                {
                                    // The stage advances before the database writes. A failure in
                                    // either write is only logged and does not move the device
                                    // back to stage 0.
                                    devicestage[device_id] = 1;
                                    isValidUser = true;

                                    string connectionString = null;
                                    VistaDBConnection inConnection = null;
                                    VistaDBCommand inCommand = null;
                                    int inResult = -1;
                                    int recordsAffected = -1;

                                    //Save the enrollment info of the device
                                    try
                                    {
                                        logger.Trace("Android Enrollment Stage 0 Open : " + device_id);
                                        connectionString = GetDBConnectionString();
                                        inConnection = new VistaDBConnection(connectionString);
                                        inConnection.Open();

                                        inCommand = new VistaDBCommand();
                                        inCommand.Connection = inConnection;
                                        // Inserts the Device row when it is absent and updates it
                                        // otherwise. The row is marked enrolled (1), managed and
                                        // not registered. UDID comes from device_serial and EASID
                                        // from android_id.
                                        inCommand.CommandText = "IF NOT EXISTS (SELECT [DeviceID] FROM [Device] WHERE [DeviceID] = @DeviceID) INSERT INTO [Device] ([DeviceID], [UDID], [UserID], [Domain], [PlatformType], [ManagementServer], [Enrolled], [Managed], [Registered], [EASID], [Email]) VALUES (@DeviceID, @UDID, @UserID, @Domain, @PlatformType, @ManagementServer, @Enrolled, @Managed, @Registered, @EASID, @Email) ELSE UPDATE [Device] SET [UDID] = @UDID, [UserID] = @UserID, [Domain] = @Domain, [PlatformType] = @PlatformType, [ManagementServer] = @ManagementServer, [Enrolled] = @Enrolled, [Managed] = @Managed, [Registered] = @Registered, [EASID] = @EASID, [Email] = @Email WHERE [DeviceID] = @DeviceID";
                                        inCommand.Parameters.Add("@DeviceID", VistaDBType.NVarChar, 100).Value = device_id;
                                        inCommand.Parameters.Add("@UDID", VistaDBType.NVarChar, 100).Value = device_serial;
                                        inCommand.Parameters.Add("@UserID", VistaDBType.NVarChar, 100).Value = username;
                                        inCommand.Parameters.Add("@Domain", VistaDBType.NVarChar, 100).Value = domain;
                                        // PlatformType is the first two characters of the device
                                        // id, sent as an integer parameter. A device id shorter
                                        // than two characters makes Substring throw. The general
                                        // catch below logs it, and no row is written.
                                        inCommand.Parameters.Add("@PlatformType", VistaDBType.Int).Value = device_id.Substring(0, 2).ToString();
                                        // The machine name of this server, with the configured DNS
                                        // suffix, is recorded as the device's management server.
                                        inCommand.Parameters.Add("@ManagementServer", VistaDBType.NVarChar, 100).Value = GetManagementPoint();
                                        inCommand.Parameters.Add("@Enrolled", VistaDBType.Int).Value = 1;
                                        inCommand.Parameters.Add("@Managed", VistaDBType.Bit).Value = true;
                                        inCommand.Parameters.Add("@Registered", VistaDBType.Bit).Value = false;
                                        inCommand.Parameters.Add("@EASID", VistaDBType.NVarChar, 100).Value = android_id;
                                        inCommand.Parameters.Add("@Email", VistaDBType.NVarChar, 100).Value = user_email;

                                        inResult = inCommand.ExecuteNonQuery();
                                        recordsAffected = inResult;
                                    }
                                    catch (VistaDBDataTableException dbex)
                                    {
                                        // The -2 and -3 codes stay local to this block and only
                                        // tell the two failure paths apart.
                                        LogException(NLog.LogLevel.Error, String.Format("Save Device Stage 0 Enrollment Info (DeviceID[{0}]) : DBException.", device_id), dbex);
                                        recordsAffected = -2;
                                    }
                                    catch (Exception ex)
                                    {
                                        LogException(NLog.LogLevel.Error, String.Format("Save Device Stage 0 Enrollment Info (DeviceID[{0}]) : Exception.", device_id), ex);
                                        recordsAffected = -3;
                                    }
                                    finally
                                    {
                                        if (inCommand != null)
                                        {
                                            inCommand.Dispose();
                                            inCommand = null;
                                        }

                                        if (inConnection != null)
                                        {
                                            inConnection.Close();
                                            inConnection.Dispose();
                                            inConnection = null;
                                        }
                                        logger.Trace("Android Enrollment Stage 0 Close : " + device_id);
                                    }

                                    //Clear the previous inventory of the device
                                    try
                                    {
                                        // Uses its own connection and runs even when the Device
                                        // upsert failed. Any inventory left from an earlier
                                        // enrollment of this device id is deleted.
                                        logger.Trace("Android Enrollment Stage 0 Clear Inventory Open: " + device_id);
                                        connectionString = GetDBConnectionString();
                                        inConnection = new VistaDBConnection(connectionString);
                                        inConnection.Open();

                                        inCommand = new VistaDBCommand();
                                        inCommand.Connection = inConnection;
                                        inCommand.CommandText = "DELETE FROM INVENTORY WHERE [DeviceID] = @DeviceID";
                                        inCommand.Parameters.Add("@DeviceID", VistaDBType.NVarChar, 100).Value = device_id;

                                        inResult = inCommand.ExecuteNonQuery();
                                        recordsAffected = inResult;
                                    }
                                    catch (VistaDBDataTableException dbex)
                                    {
                                        LogException(NLog.LogLevel.Error, String.Format("Save Device Stage 0 Clear Inventory (DeviceID[{0}]) : DBException.", device_id), dbex);
                                        recordsAffected = -2;
                                    }
                                    catch (Exception ex)
                                    {
                                        LogException(NLog.LogLevel.Error, String.Format("Save Device Stage 0 Clear Inventory (DeviceID[{0}]) : Exception.", device_id), ex);
                                        recordsAffected = -3;
                                    }
                                    finally
                                    {
                                        if (inCommand != null)
                                        {
                                            inCommand.Dispose();
                                            inCommand = null;
                                        }

                                        if (inConnection != null)
                                        {
                                            inConnection.Close();
                                            inConnection.Dispose();
                                            inConnection = null;
                                        }
                                        logger.Trace("Android Enrollment Stage 0 Clear Inventory Close : " + device_id);
                                    }
                                }
                                else
                                {
                                    // The user authenticated but is not in an allowed group. The
                                    // device stays at stage 0 and the warning names the username.
                                    isValidUser = false;
                                    devicestage[device_id] = 0;
                                    errorMessage = "Enter Credentials";
                                    logger.Warn("Unauthorized user detected: " + username);
                                }
                            }
                            else
                            {
                                // Reached when the web-service check returns false, including when
                                // the core server cannot be reached at all.
                                devicestage[device_id] = 0;
                                errorMessage = "Enter Credentials";
                                logger.Warn("User authentication failure: " + username);
                            }
                        }
                    }

                    //Stage 1: EULA
                    if (devicestage[device_id] == 1)
                    {
                        // An empty EULA setting skips this stage and moves the device straight to
                        // stage 2 in the same request. Otherwise custom_eula must carry a value
                        // other than empty or "0"; for example "1" or "on" counts as accepted.
                        if (eulaUrl != "")
                        {
                            acceptedeula = context.Request.Params["custom_eula"];
                            if (acceptedeula == null)
                            {
                                acceptedeula = "";
                            }

                            if (acceptedeula.Length == 0 || acceptedeula.ToLower() == "0")
                            {
                                eulaAccepted = false;
                                devicestage[device_id] = 1;
                                errorMessage = "Please Accept EULA";
                                logger.Trace("Set device stage 1 - EULA not accepted");
                            }
                            else
                            {
                                eulaAccepted = true;
                                devicestage[device_id] = 2;
                            }
                        }
                        else
                            devicestage[device_id] = 2;
                    }

                    //Stage 2: enrollment
                    if (devicestage[device_id] == 2)
                    {
                        // A new GUID is made on every pass through stage 2 and stored as the
                        // device's AuthToken, replacing any earlier token.
                        sessionGuid = Guid.NewGuid().ToString();
                        // ValidOS treats a missing or unparsable version as valid, so false here
                        // means the version parsed and fell below the configured minimum.
                        isValidOs = ValidOS(device_version);

                        // These checks only raise warnings through the event-log and email path.
                        // Enrollment continues, and the outcome is recorded in the inventory
                        // status flags.
                        if (jailbreak && !allowJailbreak)
                        {
                            LogException(new Exception(deviceName), device_id, "Warning", "1900", "Rooted device detected", deviceName, device_id);
                        }
                        else if (!isValidOs)
                        {
                            LogException(new Exception(device_version), device_id, "Warning", "1900", "Unauthorized device OS detected", deviceName, device_id);
                        }

                        string connectionString = null;
                        VistaDBConnection inConnection = null;
                        VistaDBCommand inCommand = null;
                        int inResult = -1;
                        int recordsAffected = -1;
                        XmlTextWriter xmlWriter = null;
                        // The inventory XML is built in memory, then read back as a string and
                        // stored in the InventoryData column.
                        MemoryStream memoryStream = new MemoryStream();
                        StreamReader streamReader = null;

                        try
                        {
                            //Build the inventory document
                            xmlWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                            xmlWriter.WriteStartDocument();
                            // The XML comment embeds the version of the running assembly, so each
                            // stored inventory shows which build produced it.
                            xmlWriter.WriteComment("Android Enrollment (" + Assembly.GetExecutingAssembly().GetName().Version.ToString() + ")");
                            xmlWriter.WriteStartElement("androiddevice");

                            xmlWriter.WriteStartElement("status");
                            // UTC time in the sortable "s" pattern, yyyy-MM-ddTHH:mm:ss, without a
                            // zone suffix.
                            xmlWriter.WriteElementString("sampledatetime", DateTime.Now.ToUniversalTime().ToString("s"));
                            // True only when the device reports rooted and rooted devices are not
                            // allowed. A rooted device on a server that allows rooting is stored
                            // as false.
                            xmlWriter.WriteElementString("jailbreakFlag", (jailbreak && !allowJailbreak) ? "true" : "false");
                            xmlWriter.WriteElementString("eulaFlag", eulaAccepted ? "true" : "false");
                            // Page_Load never assigns isValidDevice, so this is stored as its
                            // initial true.
                            xmlWriter.WriteElementString("validDevice", isValidDevice ? "true" : "false");
                            xmlWriter.WriteElementString("validOS", isValidOs ? "true" : "false");
                            xmlWriter.WriteElementString("validUser", isValidUser ? "true" : "false");
                            // These three status values are written as fixed constants, not taken
                            // from the Device row.
                            xmlWriter.WriteElementString("agentStatus", "1");
                            xmlWriter.WriteElementString("managed", "true");
                            xmlWriter.WriteElementString("registered", "true");
                            xmlWriter.WriteEndElement();

                            xmlWriter.WriteElementString("app_name", app_name);
                            xmlWriter.WriteElementString("app_version", app_version);
                            xmlWriter.WriteElementString("device_id", device_id);
                            xmlWriter.WriteElementString("device_phone", device_phone);
                            xmlWriter.WriteElementString("device_serial", device_serial);
                            xmlWriter.WriteElementString("device_cpu", device_cpu);
                            xmlWriter.WriteElementString("device_build", device_build);
                            xmlWriter.WriteElementString("device_level", device_level);
                            xmlWriter.WriteElementString("device_model", device_model);
                            xmlWriter.WriteElementString("device_version", device_version);
                            xmlWriter.WriteElementString("device_flags", device_flags);
                            xmlWriter.WriteElementString("android_id", android_id);
                            xmlWriter.WriteElementString("user_locale", user_locale);
                            xmlWriter.WriteElementString("user_email", user_email);
                            xmlWriter.WriteElementString("inet_addresses", inet_addresses);
                            // WriteEndDocument also closes the still-open androiddevice element,
                            // so no explicit end call is needed for it.
                            xmlWriter.WriteEndDocument();
                            xmlWriter.Flush();

                            // XmlTextWriter with UTF8 writes a byte-order mark. The reader is
                            // created with encoding detection so that mark is consumed and does
                            // not appear in the string.
                            streamReader = new StreamReader(memoryStream, Encoding.UTF8, true);
                            // The writer left the stream position at the end. Without rewinding,
                            // ReadToEnd would return an empty string.
                            memoryStream.Seek(0, SeekOrigin.Begin);
                            string inventoryData = streamReader.ReadToEnd();

                            //Save the session token and inventory of the device
                            logger.Trace("Android Enrollment Stage 1 Open : " + device_id);
                            connectionString = GetDBConnectionString();
                            inConnection = new VistaDBConnection(connectionString);
                            inConnection.Open();

                            inCommand = new VistaDBCommand();
                            inCommand.Connection = inConnection;
                            // Only updates, and relies on the row written by the stage 0 upsert.
                            // If that upsert failed, no row matches, nothing is stored, and no
                            // error is raised.
                            inCommand.CommandText = "UPDATE Device SET AuthToken=@AuthToken, InventoryData=@InventoryData WHERE DeviceId=@DeviceID";
                            inCommand.Parameters.Add("@DeviceID", VistaDBType.NVarChar, 100).Value = device_id;
                            inCommand.Parameters.Add("@AuthToken", VistaDBType.NVarChar, 256).Value = sessionGuid;
                            inCommand.Parameters.Add("@InventoryData", VistaDBType.Text).Value = inventoryData;

                            inResult = inCommand.ExecuteNonQuery();
                            recordsAffected = inResult;
                        }
                        catch (VistaDBDataTableException dbex)
                        {
                            LogException(NLog.LogLevel.Error, String.Format("Save Device Stage 2 Enrollment Info (DeviceID[{0}]) : DBException.", device_id), dbex);
                            recordsAffected = -2;
                        }
                        catch (Exception ex)
                        {
                            LogException(NLog.LogLevel.Error, String.Format("Save Device Stage 2 Enrollment Info (DeviceID[{0}]) : Exception.", device_id), ex);
                            recordsAffected = -3;
                        }
                        finally
                        {
                            if (inCommand != null)
                            {
                                inCommand.Dispose();
                                inCommand = null;
                            }

                            if (inConnection != null)
                            {
                                inConnection.Close();
                                inConnection.Dispose();
                                inConnection = null;
                            }

                            // Everything is closed in the finally block, so the connection and
                            // streams are released whether or not the save succeeded.
                            if (xmlWriter != null)
                                xmlWriter.Close();
                            if (streamReader != null)
                                streamReader.Close();
                            if (memoryStream != null)
                                memoryStream.Close();
                            logger.Trace("Android Enrollment Stage 1 Close : " + device_id);
                        }
                    }

                    logger.Trace("Sending response");
                    // The reply is sent for every GET or POST with a device id, whatever happened
                    // to the database writes above.
                    context.Response.ContentType = "text/xml";
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Indent = true;
                    settings.NewLineOnAttributes = true;
                    // UTF8Encoding(false) leaves out the byte-order mark, so the response starts
                    // directly with the XML declaration.
                    settings.Encoding = new UTF8Encoding(false);

                    using (XmlWriter writer = XmlWriter.Create(context.Response.OutputStream, settings))
                    {
                        writer.WriteStartDocument();

                        // The stage is always 0, 1 or 2 here, so exactly one of the three branches
                        // opens a root element. The shared WriteEndElement after them closes it.
                        if (devicestage[device_id] == 0)
                        {
                            logger.Trace("Sending failed credential response.");
                            writer.WriteStartElement("failure");
                            writer.WriteAttributeString("error", errorMessage);
                            // Each prompt tells the device which field to send next. Its name
                            // attribute matches the request parameter read in stage 0.
                            WritePrompt(writer, "custom_domain", "text", "Domain", "Domain:");
                            WritePrompt(writer, "custom_username", "text", "Username", "Username:");
                            WritePrompt(writer, "custom_password", "password", "Password", "Password:");
                        }

                        if (devicestage[device_id] == 1)
                        {
                            string eulaFile = string.Empty;
                            string eulaText = string.Empty;
                            try
                            {
                                // Builds the locale-specific file under the site root. For
                                // example, eulaUrl "eula", locale "de_DE" and extension "txt" give
                                // <root>\eula-de.txt. A locale shorter than two characters, or a
                                // null locale, makes Substring throw and leads to the English
                                // fallback.
                                eulaFile = Server.MapPath("~") + "\\" + eulaUrl + "-" + user_locale.Substring(0, 2) + "." + eulaExt;
                                eulaText = File.ReadAllText(eulaFile);
                            }
                            catch
                            {
                                logger.Warn("EULA file not found: " + eulaFile);
                                // The English file is read outside any try block, so if it is also
                                // missing, the exception leaves Page_Load and the XML reply is not
                                // completed.
                                eulaFile = Server.MapPath("~") + "\\" + eulaUrl + "-en." + eulaExt;
                                eulaText = File.ReadAllText(eulaFile);
                            }
                            logger.Debug("eulaFile: " + eulaFile);

                            logger.Trace("Sending failed eula response.");
                            writer.WriteStartElement("failure");
                            writer.WriteAttributeString("error", errorMessage);
                            writer.WriteStartElement("static");
                            logger.Debug("eulaText: " + eulaText);
                            // WriteRaw inserts the file content unescaped. The EULA file must
                            // therefore be text that is valid inside an XML element, with markup
                            // characters already escaped.
                            writer.WriteRaw(eulaText);
                            writer.WriteEndElement();
                            // The checkbox prompt is named custom_eula, which is the parameter
                            // stage 1 reads on the device's next request.
                            WritePrompt(writer, "custom_eula", "checkbox", "Eula", "Agree to EULA");
                        }

                        if (devicestage[device_id] == 2)
                        {
                            logger.Trace("Sending success response.");
                            // The stage is reset before the reply is written, so the device's next
                            // request starts again at stage 0 and must send credentials again.
                            devicestage[device_id] = 0;
                            writer.WriteStartElement("success");

                            writer.WriteStartElement("file");
                            writer.WriteAttributeString("name", "/config.xml");
                            // The device fetches its configuration from configUrl with the device
                            // id appended. For example, configUrl X and device id d1 give
                            // X?deviceid=d1.
                            writer.WriteAttributeString("source", configUrl + "?deviceid=" + device_id);
                            writer.WriteEndElement();

                            writer.WriteStartElement("file");
                            writer.WriteAttributeString("name", "/web/test.html");
                            // File content is sent inline as the base64 text of the element, here
                            // the ASCII bytes of a fixed greeting for /web/test.html.
                            byte[] content = Encoding.ASCII.GetBytes("Hello World!");
                            writer.WriteBase64(content, 0, content.Length);
                            writer.WriteEndElement();
                        }

                        writer.WriteEndElement();
                        writer.WriteEndDocument();
                        writer.Flush();
                        writer.Close();
                    }
                }
                else
                {
                    // A valid request method without a device id, or with validPayload false, gets
                    // a warning and no XML body.
                    LogException(new Exception("Invalid payload"), device_id, "Warning", "1900", "Invalid payload", deviceName, device_id);
                }
            }
            else
            {
                LogException(new Exception("Invalid message"), device_id, "Warning", "1900", "Invalid message", deviceName, device_id);
            }
        }

        /// <summary>
        /// Reads a parameter of the request and logs its value.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="name"></param>
        /// <param name="currentValue">Value kept when the parameter cannot be read.</param>
        /// <returns></returns>
        private string ReadRequestParam(HttpContext context, string name, string currentValue)
        {
            // The fallback value is returned only if reading Params throws. A parameter that is
            // simply absent returns null, replacing the caller's current value.
            string value = currentValue;
            try
            {
                value = context.Request.Params[name];
                logger.Debug(name + ": " + value);
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error getting " + name + " from parameters", ex);
            }
            return value;
        }

        /// <summary>
        /// Writes a prompt element for the device.
        /// </summary>
        private void WritePrompt(XmlWriter writer, string name, string type, string hint, string label)
        {
            // Emits a self-contained prompt element whose four attributes tell the device the
            // field name, the input type, the hint text and the label.
            writer.WriteStartElement("prompt");
            writer.WriteAttributeString("name", name);
            writer.WriteAttributeString("type", type);
            writer.WriteAttributeString("hint", hint);
            writer.WriteAttributeString("label", label);
            writer.WriteEndElement();
        }

        /// <summary>
        /// CyviVia Authentication Validation, requirement is provide a
        /// Custom User Name, Password and Target Domain.
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool CyviViaAuthenticateADUser(string domain, string username,
                                                   string password)
        {

            // Succeeds when the credential request gets any successful response, whatever its
            // body. Any exception, including a rejected login that the web request reports as an
            // error, returns false.
            try
            {

                //Here you need the CyviVia Core Server
                string url = "https://" + GetCoreServerName() + "/cyvivia/Mobility/MobileWebService.svc/WindowsAuthSvc";
                // The host comes from GetCoreServerName. If the registry holds no value, the host
                // is empty, the URL cannot be used, and the catch returns false.
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
                request.Method = "GET";
                // Every credential request is routed through a fixed local proxy on port 9592.
                WebProxy proxy = new WebProxy("127.0.0.1", 9592);
                request.Proxy = proxy;
                //Credentials
                NetworkCredential credentials = new NetworkCredential();
                credentials.Domain = domain;
                credentials.UserName = username;
                credentials.Password = password;

                //This forces NTLM
                //This allows using credentials without using the default network credentials
                //You can alway use the DefaultNetworkCredentials and forgot about this too
                CredentialCache myCredentialCache = new CredentialCache();
                // Registering the credentials under the NTLM scheme for this exact URL limits them
                // to that scheme and address, instead of sending the process's default
                // credentials.
                myCredentialCache.Add(new Uri(url), "NTLM", credentials);
                request.Credentials = myCredentialCache;

                // GetResponse throws for non-success status codes, so reaching the next line means
                // the credentials were accepted.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream data = response.GetResponseStream();
                StreamReader streamData = new StreamReader(data);
                string info = streamData.ReadToEnd();

                Console.WriteLine(string.Format("Got back: {0}", info));

                streamData.Close();
                data.Close();
                response.Close();
            }
            catch
            {
                return false;
            }

            // Reached only when the request and the reading of the response body both completed
            // without an exception.
            return true;
        }

        /// <summary>
        /// Gets the CoreServer Name from the local machines
        /// registry.
        /// </summary>
        /// <returns>core server name</returns>
        public static string GetCoreServerName()
        {
            // Returns an empty string, never null, when the value is found in neither registry
            // view.
            string strCoreServer = string.Empty;
            string sKeyNameToSearch = string.Empty;

            try
            {
                // Registry.GetValue returns null when the key is absent and the given default,
                // also null, when the CoreServer value is absent. Both cases lead to the second
                // lookup.
                sKeyNameToSearch = (string)Registry.GetValue(
                     @"HKEY_LOCAL_MACHINE\Software\Intel\CyviVia\LDWM",
                     "CoreServer", null);
            }
            catch { }

            // The second lookup reads the Wow6432Node counterpart of the same key, where a 32-bit
            // install on a 64-bit machine keeps its values.
            if (sKeyNameToSearch == null)
            {
                //This covers the 32bit CyviVia installs that are running on 64 bit machines.
                try
                {
                    sKeyNameToSearch = (string)Registry.GetValue(
                      @"HKEY_LOCAL_MACHINE\Software\Wow6432Node\Intel\CyviVia\LDWM",
                      "CoreServer", null);

                }
                catch (Exception)
                {
                    //Don't do anything..  This catch will probably be used multiple
                    //times while searching for the registry keys
                }
            }

            if (sKeyNameToSearch != null)
            {
                strCoreServer = sKeyNameToSearch;
            }

            return strCoreServer;
        }


        /// <summary>
        /// Used to validate AD user by binding to
        /// target domain controller and confirming
        /// ID via DirectoryEntry.
        /// Expected Web.Config Keys: LD-ActiveDirectoryServer, LD-DomainName, LD-DomainExtension and LD-LDAPUserContainer
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool AuthenticateADUser(string domain, string username,
                                       string password)
        {
            // The setting values are read again here rather than taken from the page fields, so
            // this method works without Page_Load having run.
            string _DomainName = ConfigurationManager.AppSettings["LD-DomainName"];
            string _DomainExtension = ConfigurationManager.AppSettings["LD-DomainExtension"];
            string _UserName = username + "@" + _DomainName + "." + _DomainExtension;
            string _ADServer = ConfigurationManager.AppSettings["LD-ActiveDirectoryServer"];
            if (_ADServer == null)
            {
                _ADServer = "localhost";
            }

            string _DC = "DC=" + _DomainName + ",DC=" + _DomainExtension;
            string _LDAPUsersContainer = "CN=" + ConfigurationManager.AppSettings["LD-LDAPUserContainer"];
            string _DomainUserName = "LDAP://" + _ADServer + "/" + _LDAPUsersContainer + ";" + _DC;
            string _UIDPassword = password;

            // AuthenticationTypes.None binds with a simple bind, sending the username and password
            // as given.
            AuthenticationTypes adType = AuthenticationTypes.None;

            try
            {
                DirectoryEntry entry = new DirectoryEntry(_DomainUserName, _UserName, _UIDPassword, adType);
                // Reading NativeObject forces the bind to the directory. A wrong password or
                // unreachable server throws here, which the catch turns into false.
                Object obj = entry.NativeObject;
                return true;
            }
            catch (Exception ex)
            {
                // The logged text includes the principal name and LDAP path but not the password.
                LogException(ex, device_id, "Warning", "1900", "AuthenticateADUser User: " + _UserName + " Server: " + _DomainUserName, this.deviceName, device_id);
                return false;
            }
        }

        /// <summary>
        /// Extended AD user validation; always succeeds.
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool AuthenticateADUserEX(string domain, string userName, string password)
        {
            return true;
        }
 
        /// <summary>
        /// Determines whether the user belongs to one of the report groups
        /// configured in LD-iOSReportGroups, by looking the user up in the
        /// configured domain. Without configured groups every user is valid.
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        private bool ValidUser(string uid)
        {
            bool found = false;
            // LD-iOSReportGroups holds group names separated by '|'. The user is valid when any
            // one of them is among the user's groups.
            string userGroups = System.Configuration.ConfigurationManager.AppSettings["LD-iOSReportGroups"];
            string domainName = System.Configuration.ConfigurationManager.AppSettings["LD-DomainName"];

            // An empty or missing group list accepts every user without contacting the directory.
            if (!string.IsNullOrEmpty(userGroups))
            {
                try
                {

                    string[] groups = userGroups.Split('|');
                    ArrayList userGroupList = new ArrayList();
                    string userDn;

                    using (DirectoryEntry oUserEntry = new DirectoryEntry("LDAP://" + domainName))
                    {
                        using (DirectorySearcher dsLookFor = new DirectorySearcher(oUserEntry))
                        {
                            // The user id is escaped before it goes into the filter, so characters
                            // such as '*' or ')' in it cannot change the search.
                            dsLookFor.Filter = "(sAMAccountName=" + EscapeLdapFilterValue(uid) + ")";
                            dsLookFor.PropertiesToLoad.Add("distinguishedname");
                            // FindOne returns null when no account matches. Reading its properties
                            // then throws, and the catch turns that into an invalid user.
                            SearchResult srchResult = dsLookFor.FindOne();
                            ResultPropertyValueCollection agPropertyCollection = srchResult.Properties["distinguishedname"];

                            // The first distinguishedName value is used as the starting point for
                            // the recursive walk through memberOf.
                            userDn = agPropertyCollection[0].ToString();
                            // The recursive walk also collects groups nested inside the user's
                            // direct groups. A user therefore matches through any level of
                            // nesting.
                            userGroupList = this.GetADGroups("LDAP://" + userDn, true);
                        }
                    }

                    // Matching compares the plain group names extracted by
                    // AttributeValuesMultiString with the configured names. The comparison is
                    // exact and case-sensitive, because ArrayList.Contains uses string equality.
                    foreach (string grp in groups)
                    {
                        if (userGroupList.Contains(grp))
                        {
                            found = true;
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any directory failure, including a user that was not found, is logged and
                    // counts as not valid.
                    LogException(ex, device_id, "Warning", "1900", "(ValidUser)Invalid User: " + uid + "," + domainName, deviceName, device_id);
                    found = false;
                }
            }
            else
                found = true;
            return found;
        }

        /// <summary>
        /// Escapes the special characters of a value used in an LDAP search filter.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeLdapFilterValue(string value)
        {
            // A null value is returned unchanged, so the caller's filter then contains nothing
            // after the '='.
            if (value == null)
                return value;

            StringBuilder escaped = new StringBuilder();
            foreach (char ch in value)
            {
                switch (ch)
                {
                    // Each case writes the backslash form of the character's hex code used in LDAP
                    // filters. For example, a*b becomes a\2ab and (x) becomes \28x\29. All other
                    // characters pass through unchanged.
                    case '\\': escaped.Append("\\5c"); break;
                    case '*': escaped.Append("\\2a"); break;
                    case '(': escaped.Append("\\28"); break;
                    case ')': escaped.Append("\\29"); break;
                    case '\0': escaped.Append("\\00"); break;
                    default: escaped.Append(ch); break;
                }
            }
            return escaped.ToString();
        }

        /// <summary>
        /// Gets the User's security groups.
        /// Associated function to allow for more robust application of security groups.
        /// </summary>
        /// <param name="attributeName"></param>
        /// <param name="objectDn"></param>
        /// <param name="valuesCollection"></param>
        /// <param name="recursive"></param>
        /// <returns></returns>
        public ArrayList AttributeValuesMultiString(string attributeName, string objectDn, ArrayList valuesCollection, bool recursive)
        {
            // Walks a multi-valued DN attribute of the object at objectDn. Each value's first RDN
            // value is added to valuesCollection, and with recursive set, the walk continues into
            // the referenced objects. The same list is filled in place and also returned.
            DirectoryEntry ent = null;
            try
            {

                ent = new DirectoryEntry(objectDn);
                PropertyValueCollection ValueCollection = ent.Properties[attributeName];
                IEnumerator en = ValueCollection.GetEnumerator();

                int i = 0;
                int j = 0;
                string s = string.Empty;

                while (en.MoveNext())
                {
                    if (en.Current != null)
                    {
                        // Both searches start at index 1. For the value
                        // CN=Sales,OU=Groups,DC=corp,DC=local, i is 2, j is 8, and the substring
                        // from 3 of length 5 is Sales.
                        i = en.Current.ToString().IndexOf("=", 1);
                        j = en.Current.ToString().IndexOf(",", 1);
                        // A value with no comma makes j -1, Substring throws, and the catch ends
                        // the walk for this object. The names already collected are kept.
                        s = en.Current.ToString().Substring(i + 1, j - i - 1);
                        // Names already in the list are neither added nor followed again. This
                        // stops the walk when groups contain each other.
                        if (!valuesCollection.Contains(s))
                        {
                            valuesCollection.Add(s);
                            if (recursive)
                            {
                                // The recursion passes the full DN of the group, not the extracted
                                // name, so the next level can bind to it.
                                AttributeValuesMultiString(attributeName, "LDAP://" + en.Current.ToString(), valuesCollection, true);
                            }
                        }
                    }
                }

                //dispose of the entry
                ent.Close();
                ent.Dispose();
            }
            catch (Exception ex)
            {
              
                // Errors are logged and swallowed, so the caller always gets the collection back,
                // possibly only partly filled.
                LogException(ex, device_id, "Warning", "1900", "(AttributeValuesMultiString)Invalid User: " + objectDn, deviceName, device_id);
            }
            finally
            {
                if (ent != null)
                    ent.Dispose();
            }
            return valuesCollection;

        }

        /// <summary>
        /// Collects the user's group names through the memberOf attribute. It returns null only if
        /// the call itself throws, since AttributeValuesMultiString already catches its own errors.
        /// </summary>
        public ArrayList GetADGroups(String userDn, bool recursive)
        {
            ArrayList groupsCollection = new ArrayList();
            try
            {
                return AttributeValuesMultiString("memberOf", userDn, groupsCollection, recursive);
            }
            catch (Exception ex)
            {
                LogException(ex, device_id, "Warning", "1900", "(GetADGroups)Invalid User: " + userDn, deviceName, device_id);
                return null;
            }
        }

        /// <summary>
        /// Gets the enrollment, management and registration status of the device.
        /// </summary>
        /// <param name="deviceid"></param>
        private void GetAgentStatus(String deviceid)
        {
            string currConnectionString = null;
            VistaDBConnection inConnection = null;
            VistaDBCommand inCommand = null;
            VistaDBDataReader dataReader = null;

            Log(NLog.LogLevel.Trace, "IN GetAgentStatus(String deviceid).");

            // An empty or null device id leaves the status fields unchanged without touching the
            // database.
            if (!String.IsNullOrEmpty(deviceid))
            {

                currConnectionString = GetDBConnectionString();

                // A missing connection string setting ends the lookup with only a warning logged.
                if (currConnectionString == null)
                {
                    logger.Warn("GetAgentStatus(String deviceid): (ConnectionString == null).");
                    return;
                }

                try
                {
                    logger.Trace("Android Enrollment GetAgentStatus() Open : " + deviceid);
                    inConnection = new VistaDBConnection(currConnectionString);
                    inConnection.Open();

                    inCommand = new VistaDBCommand();
                    inCommand.Connection = inConnection;
                    inCommand.CommandText = "SELECT Enrolled, Managed, Registered FROM Device WHERE DeviceID=@deviceid";
                    inCommand.Parameters.Add("@DeviceID", VistaDBType.NVarChar, 200).Value = deviceid;

                    // Only the first matching row is read. Its three columns fill the enrolled,
                    // managed and registered fields.
                    dataReader = inCommand.ExecuteReader();
                    if (dataReader.HasRows)
                    {
                        if (dataReader.Read())
                        {
                            isAgentEnrolled = dataReader.GetInt32(0);
                            isManaged = dataReader.GetBoolean(1);
                            isRegistered = dataReader.GetBoolean(2);
                        }
                    }
                }
                catch (VistaDBDataTableException dbex)
                {
                    LogException(NLog.LogLevel.Error, String.Format("GetAgentStatus(DeviceID[{0}]) : DBException.", deviceid), dbex);
                }
                catch (Exception ex)
                {
                    LogException(NLog.LogLevel.Error, String.Format("GetAgentStatus(DeviceID[{0}]) : Exception.", deviceid), ex);
                }
                finally
                {
                    if (dataReader != null)
                    {
                        dataReader.Close();
                        dataReader.Dispose();
                        dataReader = null;
                    }

                    if (inCommand != null)
                    {
                        inCommand.Dispose();
                        inCommand = null;
                    }

                    if (inConnection != null)
                    {
                        inConnection.Close();
                        inConnection.Dispose();
                        inConnection = null;
                    }
                    logger.Trace("Android Enrollment GetAgentStatus() Close : " + deviceid);
                }
            }
        }

        /// <summary>
        /// Returns the Status of the Agent
        /// </summary>
        /// <param name="deviceid"></param>
        /// <returns></returns>
        private int AgentStatus(string deviceid)
        {
            // Returns the constant 1, whatever the device id.
            return 1;
        }

        /// <summary>
        /// Validates if mdm management.
        /// </summary>
        /// <param name="deviceid"></param>
        /// <returns></returns>
        private bool isMdmRegistered(string deviceid)
        {
            // Returns false for every device id.
            return false;
        }

        /// <summary>
        /// Determines if the device platform is supported.
        /// </summary>
        /// <param name="deviceType"></param>
        /// <returns></returns>
        private bool ValidDevice(string deviceType)
        {

            // The default is true. A device type is rejected only when it exactly equals one entry
            // of the '|'-separated LD-AndroidNonApprovedPlatforms setting.
            bool ret = true;
            try
            {
                //Now pull the Devices from the Configuration
                string devices = System.Configuration.ConfigurationManager.AppSettings["LD-AndroidNonApprovedPlatforms"];

                //Split the devices apart
                string[] unapprovedDevices = devices.Split('|');

                //Check if the Device we are trying to inventory
                //is one of the unapproved Devices
                for (int i = 0; i < unapprovedDevices.Length; i++)
                {
                    // The comparison is exact and case-sensitive. A missing setting makes Split
                    // throw on null, and the catch keeps the device valid.
                    if (unapprovedDevices[i] == deviceType)
                    {
                        ret = false;
                        break;
                    }
                }
            }
            catch
            {
                //default to true for errors.
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Checks is OS is supported version.
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        private bool ValidOS(string version)
        {
            // The default is true. Only a version that parses and is lower than
            // LD-AndroidMinimumOSVersion gives false.
            bool ret = true;
            try
            {
                // A missing minimum makes the Version constructor throw, so every device is then
                // valid.
                Version supportedVersion = new Version(ConfigurationManager.AppSettings["LD-AndroidMinimumOSVersion"]);
                Version parsedVersion;
                // A version that is not a plain integer has its letters removed first. For
                // example, 4.0.3r1 becomes 4.0.31.
                if (!IsNumber(version))
                {
                    version = Regex.Replace(version, "[a-zA-Z]", "");
                }
                // Version needs at least major and minor parts. A single number such as 4 throws,
                // so it is treated as valid. For example, 4.0.3 against a minimum of 4.1 gives
                // false.
                parsedVersion = new Version(version);
                if (parsedVersion >= supportedVersion)
                    ret = true;
                else
                    ret = false;

            }
            catch
            {
                //default to true for errors.
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Returns the AuthToken stored for the device. It returns null when the id is empty, the
        /// connection string is missing, no row exists or the query fails.
        /// </summary>
        private string GetCurrentCookie(string deviceid)
        {
            //Grab the current cookie associated to this device
            string connectionString = null;
            VistaDBConnection inConnection = null;
            VistaDBCommand inCommand = null;
            String currCookie = null;

            Log(NLog.LogLevel.Trace, "IN GetCurrentCookie(String deviceid).");

            if (!String.IsNullOrEmpty(deviceid))
            {

                connectionString = GetDBConnectionString();

                if (connectionString == null)
                {
                    logger.Warn("GetCurrentCookie(String deviceid): (ConnectionString == null).");
                    return null;
                }

                try
                {
                    logger.Trace("Android Enrollment GetCurrentCookie() Open : " + deviceid);
                    inConnection = new VistaDBConnection(connectionString);
                    inConnection.Open();

                    inCommand = new VistaDBCommand();
                    inCommand.Connection = inConnection;
                    inCommand.CommandText = "SELECT AuthToken FROM Device WHERE DeviceID=@deviceid";
                    inCommand.Parameters.Add("@DeviceID", VistaDBType.NVarChar, 100).Value = deviceid;

                    // ExecuteScalar returns null when no row matches. A database null in the
                    // column makes the cast throw, which the catch logs, leaving null.
                    currCookie = (string)inCommand.ExecuteScalar();
                }
                catch (VistaDBDataTableException dbex)
                {
                    LogException(NLog.LogLevel.Error, String.Format("GetCurrentCookie(DeviceID[{0}]) : DBException.", deviceid), dbex);
                }
                catch (Exception ex)
                {
                    LogException(NLog.LogLevel.Error, String.Format("GetCurrentCookie(DeviceID[{0}]) : Exception.", deviceid), ex);
                }
                finally
                {
                    if (inCommand != null)
                    {
                        inCommand.Dispose();
                        inCommand = null;
                    }

                    if (inConnection != null)
                    {
                        inConnection.Close();
                        inConnection.Dispose();
                        inConnection = null;
                    }
                    logger.Trace("Android Enrollment GetCurrentCookie() Close : " + deviceid);
                }
            }

            return currCookie;
        }

        /// <summary>
        /// Used to Save the current session cookie values created
        /// during the enrollment process.
        /// </summary>
        /// <param name="deviceid"></param>
        /// <param name="token"></param>
        private void SaveCookie(String deviceid, String token)
        {
            // Stores a token for the device. It inserts a row holding only the id and token when
            // none exists, and otherwise replaces the token alone.
            string connectionString = null;
            VistaDBConnection inConnection = null;
            VistaDBCommand inCommand = null;
            int inResult = -1;
            int recordsAffected = -1;
            try
            {
                logger.Trace("Android Enrollment SaveCookie() Open : " + deviceid);
                connectionString = GetDBConnectionString();
                inConnection = new VistaDBConnection(connectionString);
                inConnection.Open();

                inCommand = new VistaDBCommand();
                inCommand.Connection = inConnection;
                // An existing row keeps all its other columns. A new row gets only DeviceID and
                // AuthToken, with the other columns left to the table's defaults.
                inCommand.CommandText = "IF NOT EXISTS (SELECT [DeviceID] FROM [Device] WHERE [DeviceID] = @DeviceID) INSERT INTO [Device] ([DeviceID], [AuthToken]) VALUES (@DeviceID, @AuthToken) ELSE UPDATE [Device] SET [AuthToken] = @AuthToken WHERE [DeviceID] = @DeviceID";
                inCommand.Parameters.Add("@DeviceID", VistaDBType.NVarChar, 100).Value = deviceid;
                inCommand.Parameters.Add("@AuthToken", VistaDBType.NVarChar, 256).Value = token;

                inResult = inCommand.ExecuteNonQuery();
                recordsAffected = inResult;
            }
            catch (VistaDBDataTableException dbex)
            {
                LogException(NLog.LogLevel.Error, String.Format("SaveCookie(DeviceID[{0}]) : DBException.", deviceid), dbex);
                recordsAffected = -2;
            }
            catch (Exception ex)
            {
                LogException(NLog.LogLevel.Error, String.Format("SaveCookie(DeviceID[{0}]) : Exception.", deviceid), ex);
                recordsAffected = -3;
            }
            finally
            {
                if (inCommand != null)
                {
                    inCommand.Dispose();
                    inCommand = null;
                }

                if (inConnection != null)
                {
                    inConnection.Close();
                    inConnection.Dispose();
                    inConnection = null;
                }
                logger.Trace("Android Enrollment SaveCookie() Close : " + deviceid);
            }
        }
        /// <summary>
        /// True only for text that Int32.TryParse accepts. For example, "4" is true while "4.0" is
        /// false, which is how ValidOS decides whether to strip letters.
        /// </summary>
        private static bool IsNumber(string value)
        {
            int num;
            return Int32.TryParse(value, out num);
        }

        /// <summary>
        /// Removes Quotes from strings
        /// </summary>
        /// <param name="quotedString"></param>
        /// <returns></returns>
        public static string RemoveQuotes(string quotedString)
        {
            // Removes braces and double quotes, then escapes ampersands. For example, {"a&b"}
            // becomes a&amp;b. Applying it twice escapes again: &amp; turns into &amp;amp;.
            var unquotedResult = quotedString.Replace("{", "");
            unquotedResult = unquotedResult.Replace("}", "");
            unquotedResult = unquotedResult.Replace("\"", "");
            unquotedResult = unquotedResult.Replace("&", "&amp;");
            return unquotedResult;
        }
        /// <summary>
        /// Escapes ampersands in strings
        /// </summary>
        /// <param name="quotedString"></param>
        /// <returns></returns>
        public static string RemoveAmp(string quotedString)
        {
            // Escapes only '&'. Other XML markup characters such as '<' pass through unchanged.
            var unquotedResult = quotedString.Replace("&", "&amp;");
            return unquotedResult;
        }

        /// <summary>
        /// Replaces every character that XML 1.0 does not allow with '?'. A non-BMP character
        /// becomes two question marks because each surrogate is matched on its own.
        /// </summary>
        private string CleanXmlString(string s)
        {
            // The IsMatch test avoids building a new string when the input has nothing to replace.
            if (_Regex.IsMatch(s))
            {
                s = _Regex.Replace(s, "?");
            }

            return s;
        }

        /// <summary>
        /// Returns the DB Connection String from the ConfigSettings
        /// </summary>
        /// <returns></returns>
        public string GetDBConnectionString()
        {
            // Returns null when the setting is absent. Callers such as GetAgentStatus check for
            // that, while the Page_Load writes pass it straight to the connection and rely on
            // their catch blocks.
            string connectionStringValue = null;
            try
            {
                // The setting is read from appSettings, not the connectionStrings section, under
                // the key Inventory-SqlConnectionString.
                connectionStringValue = System.Configuration.ConfigurationManager.AppSettings["Inventory-SqlConnectionString"];
            }
            catch (ConfigurationErrorsException cfgex)
            {
                LogException(NLog.LogLevel.Error, String.Format("GetDBConnectionString() : ConfigurationErrorsException."), cfgex);
            }
            catch (Exception ex)
            {
                LogException(NLog.LogLevel.Error, String.Format("GetDBConnectionString() : Exception."), ex);
            }
            finally
            {
                // Runs after both success and failure, so a missing key is logged once, whatever
                // path led here.
                if (connectionStringValue == null)
                {
                    Log(NLog.LogLevel.Error, "GetDBConnectionString() : ConfigurationManager.AppSettings['Inventory-SQLConnectionString'] was not found in WebConfig.");
                }
            }
            return connectionStringValue;
        }

        /// <summary>
        /// Returns the name of this management server, with the configured DNS suffix.
        /// </summary>
        /// <returns></returns>
        private string GetManagementPoint()
        {
            // Returns the machine name plus the configured suffix. For example, machine MDM01 with
            // DnsSuffix corp.local gives MDM01.corp.local. It returns an empty string only if
            // reading the machine name fails.
            string managementPoint = string.Empty;
            try
            {
                managementPoint = System.Environment.MachineName;
                string dnsSuffix = GetDnsSuffix();
                // GetDnsSuffix already adds the leading dot, so the name and the suffix are simply
                // joined here.
                if (dnsSuffix.Length > 0)
                    managementPoint += dnsSuffix;
            }
            catch
            {
            }
            return managementPoint;
        }

        /// <summary>
        /// Returns the configured DNS suffix, starting with a dot.
        /// </summary>
        /// <returns></returns>
        private string GetDnsSuffix()
        {
            string dnsSuffix = string.Empty;
            try
            {
                // A missing key makes ToString throw on null. The empty catch leaves the suffix
                // empty, so no dot is added.
                dnsSuffix = System.Configuration.ConfigurationManager.AppSettings["DnsSuffix"].ToString();
            }
            catch
            {
            }
            // The dot is added only for a non-empty suffix, so callers can append the result
            // without checking it.
            if (dnsSuffix.Length > 0)
            {
                dnsSuffix = "." + dnsSuffix;
            }
            return dnsSuffix;
        }

        /// <summary>
        /// Abstracts out the hex string into text
        /// </summary>
        /// <param name="hexVal"></param>
        /// <returns></returns>
        private string convertHexToIntString(string hexVal)
        {
            // Parses hexadecimal text into its decimal form. For example, "1F" gives "31". Text
            // that cannot be parsed, or that overflows an int, gives "0".
            int result = 0; ;
            try
            {
                result = int.Parse(hexVal, System.Globalization.NumberStyles.HexNumber);
            }
            catch
            {
                //do nothing
            }
            return result.ToString();
        }

        /// <summary>
        /// Decides whether the host name from the request is a real machine name. It removes any
        /// ":port" part first; for example, host:8080 becomes host. It then rejects a name equal to
        /// the client IP or to "localhost".
        /// </summary>
        private bool IsMachineName(string userHostIp, string userHostName)
        {
            string sComputerName = userHostName;
            if (userHostName.IndexOf(@":") > -1)
            {
                sComputerName = userHostName.Substring(0, userHostName.IndexOf(":"));
            }
            // When no reverse lookup was done, the host name is just the IP text. This comparison
            // catches that case.
            if (sComputerName == userHostIp) return false;
            if (sComputerName == "localhost") return false;
            return true;
        }

        /// <summary>
        /// Logs a message via NLog.
        /// </summary>
        /// <param name="level"></param>
        /// <param name="message"></param>
        /// <param name="args"></param>
        public void Log(NLog.LogLevel level, string message, params object[] args)
        {
            // Log and the next method both do nothing when the logger is null, so callers never
            // need their own null check.
            if (logger != null)
            {
                logger.Log(level, message, args);
            }
        }

        /// <summary>
        /// Logs a message together with an exception via NLog.
        /// </summary>
        /// <param name="level"></param>
        /// <param name="message"></param>
        /// <param name="exception"></param>
        public void LogException(NLog.LogLevel level, string message, Exception exception)
        {
            if (logger != null)
            {
                logger.LogException(level, message, exception);
            }
        }

        /// <summary>
        /// Writes the exception to the Event Viewer (if configured) and
        /// sends an email notification (if configured).
        /// </summary>
        /// <param name="ex">The Exception which was thrown.</param>
        /// <param name="device">Device the exception relates to.</param>
        /// <param name="type">Use "Error" for failures, or "Warning" to just note the information.</param>
        /// <param name="eventid">Event id used for the Event Viewer.</param>
        /// <param name="description">Description of the event.</param>
        /// <param name="deviceName">Name to help determine what device is having the issue</param>
        /// <param name="ipAddr">Identifier of the device to help locate it.</param>
        private void LogException(Exception ex, string device, string type, string eventid, string description, string deviceName, string ipAddr)
        {
            //Log this to the NT Event Viewer
            if (System.Convert.ToBoolean(ConfigurationManager.AppSettings["LogEvent"]) == true)
            {
                // The event-log entry is written only when the LogEvent setting is true. Its id
                // comes from eventid, which must be numeric or Convert.ToInt32 throws. Any type
                // other than "Error" is written as a warning. The email notification is attempted
                // afterwards in every case.
                EventLog evLog2 = new EventLog();
                evLog2.Source = "CyviVia Mobile Management Service";
                // The entry lists the device argument, the name and the last argument, then the
                // description and the exception message. Page_Load passes the device id both as
                // the device and as the last argument.
                string sMessage2 = "Device: " + device + "\r\nName: " + deviceName + "\r\nUDID: " + ipAddr + crlf + description + " : " + ex.Message;
                if (type == "Error")
                    evLog2.WriteEntry(sMessage2, EventLogEntryType.Error, System.Convert.ToInt32(eventid));
                else
                    evLog2.WriteEntry(sMessage2, EventLogEntryType.Warning, System.Convert.ToInt32(eventid));
            }

            //Send an email notification (if configured)
            SendNotification(ex.Message, description, device + "<br>" + deviceName + "<br>" + ipAddr);
        }

        /// <summary>
        /// LogSqlException sql exceptions that come 
        /// out of our application. Each sql exception/
        /// error can result in multiple sql errors.
        /// </summary>
        /// <param name="sqlex">The sql exception that will be looped over for multiple Sql expceptions.</param>
        /// <param name="device">Device the exception relates to.</param>
        /// <param name="type">Use "Error" for failures, or "Warning" to just note the information.</param>
        /// <param name="eventid">Event id used for the Event Viewer.</param>
        /// <param name="description">Description of the event.</param>
        /// <param name="deviceName">Name to help determine what device is having the issue</param>
        /// <param name="ipAddr">Identifier of the device to help locate it.</param>
        private void LogSqlException(SqlException sqlex, string device, string type, string eventid, string description, string deviceName, string ipAddr)
        {
            //Log this to the NT Event Viewer
            string sExceptionMessage = "";

            if (System.Convert.ToBoolean(ConfigurationManager.AppSettings["LogEvent"]) == true)
            {
                EventLog evLog2 = new EventLog();
                evLog2.Source = "CyviVia Mobile Management Service";
                // The first entry summarises the exception with its error number. The loop below
                // then adds one entry, without an event id, for each SqlError the exception
                // carries.
                sExceptionMessage = "Device: " + device + "\r\nName: " + deviceName + "\r\nUDID: " + ipAddr + crlf + description + " -> Number : " + sqlex.Number + " (" + sqlex.Message + ")";
                if (type == "Error")
                    evLog2.WriteEntry(sExceptionMessage, EventLogEntryType.Error, System.Convert.ToInt32(eventid));
                else
                    evLog2.WriteEntry(sExceptionMessage, EventLogEntryType.Warning, System.Convert.ToInt32(eventid));

                // A single SqlException can carry several server errors. Each one gets its own
                // entry with its procedure, server, state, severity and line.
                foreach (SqlError error in sqlex.Errors)
                {
                    sExceptionMessage = "Message: "
                        + error.Message + " Number: "
                        + error.Number + " Procedure: "
                        + error.Procedure + " Server: "
                        + error.Server + " Source: "
                        + error.Source + " State: "
                        + error.State + " Severity: "
                        + error.Class + " LineNumber: "
                        + error.LineNumber + " Device: "
                        + device + crlf;
                    if (type == "Error")
                        evLog2.WriteEntry(sExceptionMessage, EventLogEntryType.Error);
                    else
                        evLog2.WriteEntry(sExceptionMessage, EventLogEntryType.Warning);
                }
            }

            //Send an email notification (if configured)
            SendNotification(sqlex.Message, description, device + "<br>" + deviceName + "<br>" + ipAddr);
        }

        /// <summary>
        /// Sends an emai notification for whatever reason needed.
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="element"></param>
        /// <param name="device"></param>
        private void SendNotification(string msg, string element, string device)
        {
            // Every failure in building or sending the mail is caught, so logging never throws
            // into the enrollment flow from here.
            try
            {
                // Only an empty setting skips mail. A missing key gives null, which passes this
                // test; the MailMessage constructor then throws and the catch handles it.
                if (ConfigurationManager.AppSettings["EmailNotify"] != "")
                {
                    string to = ConfigurationManager.AppSettings["EmailNotify"];
                    string from = "alerts@notify.example";
                    MailMessage message = new MailMessage(from, to);
                    message.Subject = "Athena Error";
                    // The body is HTML, so the device details, joined with <br>, appear on
                    // separate lines in the message.
                    string messageBody = "<strong>Athena Error</strong><br>" + msg + " -> " + element + "<p><strong>Device</strong><br>" + device;
                    AlternateView avHtml = AlternateView.CreateAlternateViewFromString
                       (messageBody, null, System.Net.Mime.MediaTypeNames.Text.Html);
                    message.AlternateViews.Add(avHtml);
                    // The SMTP host comes from the SmtpServer setting. The message is sent
                    // synchronously, so a slow mail server delays the request.
                    SmtpClient smtp = new SmtpClient(ConfigurationManager.AppSettings["SmtpServer"]);
                    smtp.Send(message);
                }
            }
            catch
            {
                // A failed notification is recorded as an event-log warning, but only when
                // LogEvent is true; otherwise the failure is silent.
                if (System.Convert.ToBoolean(ConfigurationManager.AppSettings["LogEvent"]) == true)
                {
                    EventLog evLog2 = new EventLog();
                    evLog2.Source = "Athena";
                    string sMessage2 = "Error : SMTP Notification unable to be processed. \r\n" + msg + " -> " + element + " Device: " + device;
                    evLog2.WriteEntry(sMessage2, EventLogEntryType.Warning);
                }
            }
        }

        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent attaches Page_Load to the Load event. This has to happen before
        /// base.OnInit, so that the handler is in place when the page lifecycle raises Load.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
