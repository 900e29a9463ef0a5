/*
 * Registers an Android device from a POST that carries device_id and registration_id. It saves the
 * registration id as the device's AgentToken in a VistaDB Device table and marks the device
 * registered, sends an MSMQ message naming the device, then looks up the device's EAS id and, when
 * it finds one, reports the enrollment through a secure web-service client. Page_Load runs these
 * steps in order, each in its own try block, so a failure in one is logged and the later steps
 * still run. The fields device_id, deviceToken, msgQueueName and msgQueue carry values between the
 * steps of one request. GetDBConnectionString supplies the database for both the update and
 * GetEasId. Failures go to NLog, or through the event-log overload of LogException and
 * SendNotification, which e-mails support.
 */
using System;
using System.Configuration;
using System.Collections;
using System.Messaging;
using System.Net.Mail;
using VistaDB;
using VistaDB.Diagnostic;
using VistaDB.Provider;
using System.ComponentModel;
using System.Web;
using System.Web.UI;

using NLog;

namespace LDC2DMRegister
{
    /// <summary>
    /// ASP.NET page with no markup-driven behaviour: OnInit wires Page_Load to the Load event, and
    /// all work happens there.
    /// </summary>
    public class RegisterDevice : System.Web.UI.Page
    {
        /// <summary>
        /// Line separator used inside the event-log message bodies.
        /// </summary>
        private const string crlf = "\r\n";

        /// <summary>
        /// Runs on every request to the page; only POSTs do any work, and retcode records the
        /// outcome (-1 before the update, then the affected row count, -2 for a VistaDB data-table
        /// error, -3 for any other update error or an exception in the enrollment step).
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            // grab an instance of the NLOG logger for this calling class
            logger = NLog.LogManager.GetCurrentClassLogger();

            // create a reference to the current request context
            HttpContext context = this.Context;

            // Upper-casing makes the method check case-insensitive; any other method falls to the
            // final else, which records an "Invalid message" warning with event id 1900.
            if (Request.RequestType.ToString().ToUpper() == "POST")
            {
                //Set queue name
                try
                {
                    // The ?? covers a missing setting (null) and the catch covers a configuration
                    // read failure; both fall back to the same local private queue path.
                    msgQueueName = ConfigurationManager.AppSettings["WELVAVEX-Queue"] ?? @".\Private$\CyviVia";
                }
                catch
                {
                    msgQueueName = @".\Private$\CyviVia";
                }

                try
                {
                    try
                    {
                        // Get Device's UDID
                        device_id = context.Request.Params["device_id"];
                        // Request.Params searches query string, form, cookies and server
                        // variables, so the id may come from any of them; a missing key leaves
                        // device_id null.
                        logger.Debug("Handling request for device id: " + device_id);
                    }
                    catch (Exception iex)
                    {
                        logger.ErrorException("Error getting device_id from parameters", iex);
                    }
                    
                    try
                    {
                        // Get Device's rgId
                        deviceToken = context.Request.Params["registration_id"];
                        // A missing registration_id leaves deviceToken null, which the
                        // IsNullOrEmpty check below treats the same as an empty value.
                        logger.Debug("registration_id: " + deviceToken);
                    }
                    catch (Exception iex)
                    {
                        logger.ErrorException("Error getting registration_id from parameters", iex);
                    }
                }
                catch (Exception ex)
                {
                    // Event id 2900 is logged as an Error, with device_id passed as both the
                    // device and the UDID fields of the event-log text.
                    LogException(ex, device_id, "Error", "2900", "", "", device_id);
                }

                // Without a registration id nothing is written to the database, the queue or the
                // web service; only the trace line in the else branch is recorded.
                if (!String.IsNullOrEmpty(deviceToken))
                {
                    string dbConnectionString = null;
                    VistaDBConnection connection = null;
                    VistaDBCommand command = null;

                    // Both codes start at -1 so an exception thrown before ExecuteNonQuery leaves
                    // a value distinct from any row count.
                    Int32 status = -1;
                    Int32 retcode = -1;

                    try
                    {
                        logger.Trace("Android Registration Open : " + device_id);

                        dbConnectionString = GetDBConnectionString();
                        connection = new VistaDBConnection(dbConnectionString);
                        connection.Open();

                        logger.Trace("Android Registration Open (conn.Open- state - " + connection.State.ToString() + "): " + device_id);

                        command = new VistaDBCommand();
                        command.Connection = connection;

                        logger.Trace("Android Registration Open (cmd.Connection): " + device_id);

                        // The statement only updates an existing row; if no Device row has this
                        // DeviceId, ExecuteNonQuery returns 0 and no row is created.
                        command.CommandText = "UPDATE Device SET Registered=@Registered, AgentToken=@AgentToken WHERE DeviceId=@DeviceID";

                        // Parameter widths follow the column sizes used here: 100 characters for
                        // the device id and 256 for the token.
                        command.Parameters.Add("@DeviceID", VistaDBType.NChar, 100);
                        command.Parameters.Add("@Registered", VistaDBType.Bit);
                        command.Parameters.Add("@AgentToken", VistaDBType.NChar, 256);


                        command.Parameters["@DeviceID"].Value = device_id;
                        // Convert.ToBoolean(1) is true, so the Registered bit is set to 1.
                        command.Parameters["@Registered"].Value = Convert.ToBoolean(1);
                        command.Parameters["@AgentToken"].Value = deviceToken;


                        logger.Trace("Android Registration Open (before cmd.ExecuteNonQuery - state - " + connection.State.ToString() + " - query - " + command.CommandText.ToString() + "): " + device_id);

                        status = command.ExecuteNonQuery();

                        logger.Trace("Android Registration Open (cmd.ExecuteNonQuery): " + device_id);

                        retcode = status;
                    }
                    catch (VistaDBDataTableException dbEx)
                    {
                        // Data-table failures get their own message, including the connection
                        // state, and a distinct return code of -2.
                        LogException(
                            NLog.LogLevel.Error,
                            String.Format("Save Device Registration Info (DeviceID[{0}]) : DBException - state - " + connection.State.ToString(), device_id),
                            dbEx);

                        retcode = (-2);
                    }
                    catch (Exception Ex)
                    {
                        LogException(
                            NLog.LogLevel.Error,
                            String.Format("Save Device Registration Info (DeviceID[{0}]) : Exception.", device_id),
                            Ex);

                        // Any other failure in opening, preparing or running the update maps to
                        // -3.
                        retcode = (-3);
                    }
                    finally
                    {
                        //Cleanup command and connection objects.
                        if (command != null)
                        {
                            // Command and connection are released in finally so that every path
                            // out of the update, including a failure, closes the database handle
                            // before the queue step.
                            command.Dispose();
                            command = null;
                        }

                        if (connection != null)
                        {
                            connection.Close();
                            connection.Dispose();
                            connection = null;
                        }
                        
                        logger.Trace("Android Registration Close: " + device_id);
                    }

                    
                    //Send Message to queue
                    String Message = "AndroidRegister-WELVAVEX." + device_id + "." + DateTime.Now.ToString("yyyyMMdd.hhmmss") + ".xml";
                    // Declared outside the try so the finally can dispose the message even when
                    // construction or Send fails; the label built above has the form
                    // AndroidRegister-WELVAVEX.<device_id>.<timestamp>.xml.
                    Message m = null;
                    try
                    {
                        // The queue is opened fresh on each request and the message is sent
                        // whether or not the database update succeeded.
                        msgQueue = new MessageQueue(msgQueueName, QueueAccessMode.SendAndReceive);
                        msgQueue.MessageReadPropertyFilter.AppSpecific = true;
                        m = new Message();
                        // The body is the device id serialized as an XML string, so a reader needs
                        // an XmlMessageFormatter that accepts String.
                        m.Formatter = new XmlMessageFormatter(new Type[] { typeof(String) });
                        m.Priority = MessagePriority.Highest;
                        m.Label = Message;
                        m.AppSpecific = 0;
                        m.Body = device_id;

                        // Send failures are only logged; they change neither retcode nor the
                        // enrollment step that follows.
                        msgQueue.Send(m);
                    }
                    catch (Exception Ex)
                    {
                        LogException(
                            NLog.LogLevel.Error,
                            String.Format("Could Not Write to Message Queue (DeviceID[{0}], MsqQueue[{1}]) : Exception.", device_id, msgQueueName),
                            Ex);
                    }
                    finally
                    {
                        if (m != null)
                        {
                            m.Dispose();
                            m = null;
                        }

                        if (msgQueue != null)
                        {
                            // Clearing the msgQueue field after disposal keeps a disposed queue
                            // from being reused later in the request.
                            msgQueue.Dispose();
                            msgQueue = null;
                        }
                    }

                    // Starts as empty so that an exception thrown inside GetEasId's caller path
                    // still leaves the "not found" value.
                    String eas_deviceid = String.Empty;
                    try
                    {
                        // get the EAS device id
                        eas_deviceid = GetEasId(device_id);
                        // GetEasId returns an empty string both when no EAS id is stored and when
                        // its lookup failed, so both cases skip the web-service call and log a
                        // warning.
                        if (eas_deviceid != String.Empty)
                        {
                            Mobile.MDMSecureClient.Caller _ws_caller = Mobile.MDMSecureClient.Caller.GetCaller();
                            // The boolean result only chooses the log level: true logs at Debug,
                            // false at Warn; neither changes retcode.
                            if (_ws_caller.DeviceHasEnrolled(eas_deviceid))
                            {
                                Log(NLog.LogLevel.Debug, "DeviceHasEnrolled Successful: " + device_id);
                            }
                            else
                            {
                                Log(NLog.LogLevel.Warn, "DeviceHasEnrolled Failed: " + device_id);
                            }
                        }
                        else
                        {
                            Log(NLog.LogLevel.Warn, "DeviceHasEnrolled Not Called - EAS ID Not Found: " + device_id);
                        }
                    }
                    catch (Exception Ex)
                    {
                        LogException(
                            NLog.LogLevel.Error,
                            String.Format("DeviceHasEnrolled (DeviceID[{0}]) : Exception.", device_id),
                            Ex);

                        // An exception from the lookup or the web-service call sets the same -3
                        // code as a general update failure.
                        retcode = (-3);
                    }
                }
                else
                {
                    logger.Trace("Android Registration Feedback : " + device_id);
                }
            }
            else
            {
                // The exception only carries the text "Invalid message" into LogException;
                // device_id here is still its initial empty string because it is read only on
                // POSTs.
                Exception Ex = new Exception("Invalid message");
                LogException(Ex, device_id, "Warning", "1900", "Invalid message", "", device_id);
            }

        }
        
        /// <summary>
        /// Per-request state shared between the steps of Page_Load; ASP.NET creates a new page
        /// instance for each request, so these start fresh each time.
        /// </summary>
        String device_id = "";
        String deviceToken = String.Empty;

        private String msgQueueName = String.Empty;
        private MessageQueue msgQueue = null;

        /// <summary>
        /// The field initializer supplies a logger for members called before Page_Load; Page_Load
        /// assigns it again.
        /// </summary>
        NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        

        /// <summary>
        /// Returns the EASID column for the given device, or an empty string when the id is null or
        /// empty, the connection string is missing, no row matches, the column holds no string, or
        /// any exception occurs (which is logged, not rethrown).
        /// </summary>
        private String GetEasId(String deviceid)
        {
            String Result = String.Empty;
            String dbConnectionString = null;
            VistaDBConnection connection = null;
            VistaDBCommand command = null;

            Log(NLog.LogLevel.Trace, "IN GetEasId(String deviceid).");

            if (!String.IsNullOrEmpty(deviceid))
            {
                dbConnectionString = this.GetDBConnectionString();

                if (dbConnectionString == null)
                {
                    logger.Warn("GetEasId(String deviceid): (ConnectionString == null).");
                }
                else
                {
                    try
                    {
                        logger.Trace("Android Registration GetEasId() Open : " + deviceid);

                        connection = new VistaDBConnection(dbConnectionString);
                        connection.Open();

                        command = new VistaDBCommand();
                        command.Connection = connection;

                        command.CommandText = "SELECT EASID FROM Device WHERE DeviceID=@deviceid";
                        command.Parameters.Add("@DeviceID", VistaDBType.NChar, 100);
                        command.Parameters["@DeviceID"].Value = deviceid;

                        // ExecuteScalar yields null for no row and DBNull for a null column; "as
                        // String" turns both into null and ?? maps that to String.Empty.
                        Result = command.ExecuteScalar() as String ?? String.Empty;

                    }
                    catch (VistaDBDataTableException dbEx)
                    {
                        LogException(
                            NLog.LogLevel.Error,
                            String.Format("Registration GetEasId(DeviceID[{0}]) : DBException.", deviceid),
                            dbEx);
                    }
                    catch (Exception Ex)
                    {
                        LogException(
                            NLog.LogLevel.Error,
                            String.Format("Registration GetEasId(DeviceID[{0}]) : Exception.", deviceid),
                            Ex);
                    }
                    finally
                    {
                        //Cleanup command and connection objects.
                        if (command != null)
                        {
                            command.Dispose();
                            command = null;
                        }

                        if (connection != null)
                        {
                            // Closing and disposing in finally releases the connection whether the
                            // query returned a value or threw.
                            connection.Close();
                            connection.Dispose();
                            connection = null;
                        }

                        logger.Trace("Android Registration GetEasId() Close : " + deviceid);

                    }
                }
            }

            return Result;
        }

        #region LOGGING FUNCS

        /// <summary>
        /// Thin wrapper over NLog that skips logging when no logger is set; args are passed as
        /// format arguments for message.
        /// </summary>
        public void Log(NLog.LogLevel level, string message, params object[] args)
        {
            if (logger != null)
            {
                logger.Log(level, message, args);
            }
        }

        /// <summary>
        /// NLog wrapper that records the exception with the message at the given level, again
        /// guarded against a null logger.
        /// </summary>
        public void LogException(NLog.LogLevel level, string message, System.Exception exception)
        {
            if (logger != null)
            {
                logger.LogException(level, message, exception);
            }
        }

        /// <summary>
        /// Writes to the Windows event log only when the LogEvent setting converts to true, with
        /// eventid parsed as the entry's numeric id; SendNotification is called whether or not
        /// LogEvent is on.
        /// </summary>
        private void LogException(Exception ex, String device, String type, String eventid, string description, string deviceName, string ipAddr)
        {
            // Convert.ToBoolean on a null string gives false, so a missing LogEvent setting
            // disables event-log output; text other than true or false throws a FormatException.
            if (Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["LogEvent"]))
            {
                System.Diagnostics.EventLog EL = new System.Diagnostics.EventLog();
                EL.Source = "CyviVia Mobile Management Service";
                string msg = "Device: " + device + "\r\nName: " + deviceName + "\r\nUDID: " + ipAddr + crlf + description + " : " + ex.Message;

                // Only the exact string "Error" gives an Error entry; every other type value is
                // written as a Warning.
                if (type == "Error")
                    EL.WriteEntry(msg, System.Diagnostics.EventLogEntryType.Error, Convert.ToInt32(eventid));
                else
                    EL.WriteEntry(msg, System.Diagnostics.EventLogEntryType.Warning, Convert.ToInt32(eventid));
            }

            SendNotification(ex.Message, description, device + "<br>" + deviceName + "<br>" + ipAddr);
            
        }

        /// <summary>
        /// Like the general overload, but adds the SQL error number to the summary entry and then
        /// writes one more entry for each SqlError, without an event id.
        /// </summary>
        private void LogSqlException(System.Data.SqlClient.SqlException sqlex, String device, String type, String eventid, string description, string deviceName, string ipAddr)
        {
            String msg = "";
            if (Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["LogEvent"]))
            {
                System.Diagnostics.EventLog EL = new System.Diagnostics.EventLog();
                EL.Source = "CyviVia Mobile Management Service";
                msg = "Device: " + device + "\r\nName: " + deviceName + "\r\nUDID: " + ipAddr + crlf + description + " -> Number : " + sqlex.Number + " (" + sqlex.Message + ")";

                if (type == "Error")
                    EL.WriteEntry(msg, System.Diagnostics.EventLogEntryType.Error, Convert.ToInt32(eventid));
                else
                    EL.WriteEntry(msg, System.Diagnostics.EventLogEntryType.Warning, Convert.ToInt32(eventid));

                foreach (System.Data.SqlClient.SqlError se in sqlex.Errors)
                {
                    msg = "Message: " + se.Message + " Number: " + se.Number + " Procedure: " + se.Procedure
                        + " Server: " + se.Server + " Source: " + se.Source + " State: " + se.State + " Severity: " + se.Class
                        + " LineNumber: " + se.LineNumber + " Device: " + device + crlf;
                    if (type == "Error")
                        EL.WriteEntry(msg, System.Diagnostics.EventLogEntryType.Error);
                    else
                        EL.WriteEntry(msg, System.Diagnostics.EventLogEntryType.Warning);
                }
            }
            SendNotification(sqlex.Message, description, device + "<br>" + deviceName + "<br>" + ipAddr);

        }

        /// <summary>
        /// Builds an HTML mail from the address in the EmailNotify setting to a fixed support
        /// address and sends it through the host named by SmtpServer; an empty EmailNotify skips
        /// sending.
        /// </summary>
        private void SendNotification(string msg, string element, string device)
        {
            try
            {
                if (ConfigurationManager.AppSettings["EmailNotify"] != "")
                {
                    MailAddress objFrom = new MailAddress(ConfigurationManager.AppSettings["EmailNotify"]);
                    MailAddress objTo = new MailAddress("support@notify.example");
                    MailMessage objMail = new MailMessage(objFrom, objTo);
                    objMail.Subject = "Athena Error";
                    // Layout is a bold heading, then "message -> element", then a Device section
                    // whose parts callers join with <br>.
                    string sBody = "<strong>Athena Error</strong><br>" + msg + " -> " + element + "<p><strong>Device</strong><br>" + device;
                    AlternateView objHTMLView = new AlternateView(sBody, "text/html");
                    objMail.AlternateViews.Add(objHTMLView);

                    SmtpClient objSmtpClient = new SmtpClient(ConfigurationManager.AppSettings["SmtpServer"]);
                    objSmtpClient.Send(objMail);
                }
            }
            catch
            {
                // Any mail failure is swallowed and, when LogEvent is on, recorded as a warning
                // under the "Athena" event source with the text that could not be sent.
                if (Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["LogEvent"]))
                {
                    System.Diagnostics.EventLog EL = new System.Diagnostics.EventLog();
                    EL.Source = "Athena";
                    string ex = "Error : SMTP Notification unable to be processed. \r\n" + msg + " -> " + element + " Device: " + device;

                    EL.WriteEntry(ex, System.Diagnostics.EventLogEntryType.Warning);
                }
            }
        }
        #endregion

        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent must run before base.OnInit so the Load handler is attached before
        /// the page raises Load.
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

        /// <summary>
        /// Returns the Inventory-SqlConnectionString app setting, or null when it is absent or
        /// reading it throws; errors are logged rather than rethrown.
        /// </summary>
        public string GetDBConnectionString()
        {
            string connectionString = null;

            try
            {
                connectionString = System.Configuration.ConfigurationManager.AppSettings["Inventory-SqlConnectionString"];
            }
            catch (System.Configuration.ConfigurationErrorsException cex)
            {
                this.LogException(
                    NLog.LogLevel.Error,
                    String.Format("GetDBConnectionString() : ConfigurationErrorsException."),
                    cex);
            }
            catch (Exception Ex)
            {
                this.LogException(
                    NLog.LogLevel.Error,
                    String.Format("GetDBConnectionString() : Exception."),
                    Ex);
            }
            finally
            {
                // The check sits in finally so that the not-found error is logged both when the
                // key is missing and after a caught exception.
                if (connectionString == null)
                {
                    this.Log(
                            NLog.LogLevel.Error,
                            "GetDBConnectionString() : ConfigurationManager.AppSettings['Inventory-SQLConnectionString'] was not found in WebConfig.");
                }
            }

            return connectionString;
        }
    }
}
