/*
 * Keeps a per-device queue of command records in one SQLite table and exposes it as a SOAP web
 * service. Each web method gets the connection string from GetSQLiteConnectionString, opens its
 * own connection, runs one or a few parameterized statements, and releases reader, command and
 * connection in a finally block. Insert methods write commands with status QUEUED. GetNextCommand
 * and GetNextAndDeleteLastCommand hand out the queued row with the lowest Priority, then the
 * oldest CreatedDateTime, and mark it SENT. UpdateStatus and the delete methods change or remove
 * rows later. Database and configuration errors are caught and logged through NLog, then returned
 * as null results or negative codes; the constructor creates the table that all statements depend
 * on when it is absent.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SQLite;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using NLog;

namespace Selmelin.CommandWS
{  
    /// <summary>
    /// Service class whose web methods each work on the iOSCommand table independently; no
    /// connection, reader or transaction outlives a single call. Return conventions differ by
    /// method. List and detail readers return null on failure. Most integer methods return the
    /// affected-row count, 0 for no match, -1 for bad input or a missing connection string, -2 for
    /// a SQLiteException and -3 for any other exception. The next-command methods return null
    /// whenever no command was handed out.
    /// </summary>
    [WebService(Namespace="Selmelin.CommandWS")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class iOSCommandWS : System.Web.Services.WebService
    {
        /// <summary>
        /// Shared NLog logger used by the Log and LogException wrappers and by the direct logger
        /// calls in some methods; the wrappers test it for null before every call.
        /// </summary>
        private Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Prepares the database for the web methods. It reads the connection string under the same
        /// settings key that GetSQLiteConnectionString uses, opens a connection, and creates the
        /// iOSCommand table when the schema lists no table of that name. It runs each time an
        /// instance of the service is built, and the existence check keeps later runs from trying
        /// to create the table again. Every exception is logged and swallowed, so a bad connection
        /// string or an unreachable file leaves the table missing without stopping construction.
        /// </summary>
        public iOSCommandWS () 
        {
            String                      connString  = null;
            System.Data.SQLite.SQLiteConnection     conn        = null;
            SQLiteCommand    sqlCmd      = null;
            // Local logger that hides the field of the same name; it stays null if
            // GetCurrentClassLogger throws, which is why both catch blocks test it before logging.
            Logger logger = null;

            try
            {
                logger      = LogManager.GetCurrentClassLogger();
                // A missing key yields null here, and any resulting failure while creating or
                // opening the connection lands in the catch blocks below rather than escaping the
                // constructor.
                connString  = ConfigurationManager.AppSettings["iOSCommand-SQLite-ConnectionString"];
                conn        = new SQLiteConnection(connString);
                conn.Open();

                // GetSchema("Tables") returns a DataTable with one row per table, and Select
                // filters it on the Table_Name column; zero matching rows means the table has to
                // be created before any web method can query it.
                if (conn.GetSchema("Tables").Select("Table_Name = 'iOSCommand'").Length == 0)
                {
                    sqlCmd              = new SQLiteCommand();
                    sqlCmd.Connection   = conn;
                    // Schema relied on by every other statement. CommandId is the primary key, so
                    // inserting an existing id through INSERT OR REPLACE overwrites that row.
                    // Every column is NOT NULL. Priority is an integer sorted ascending when the
                    // next command is chosen, and both datetime columns receive DateTime.UtcNow
                    // values from the insert and update methods.
                    sqlCmd.CommandText  = "CREATE TABLE [iOSCommand] ([CommandId] nvarchar(100) PRIMARY KEY NOT NULL, [UDID] nvarchar(100) NOT NULL, [CommandType] nvarchar(50) NOT NULL, [CommandSubType] nvarchar(50) NOT NULL, [Command] ntext NOT NULL, [Priority] int NOT NULL, [CreatedDateTime] datetime NOT NULL, [Status] nvarchar(50) NOT NULL, [StatusDateTime] datetime NOT NULL); ";
                    int     n           = sqlCmd.ExecuteNonQuery();
                    logger.Debug("Static iOSCommandWS() rows created {0}.", n);
                }
            }
            catch(ConfigurationErrorsException e)
            {
                // Configuration problems only get their own log message; the outcome matches other
                // errors, since the table may be absent and later queries then fail inside their
                // own catch blocks.
                if (logger != null)
                {
                    logger.ErrorException("Static iOSCommandWS() Constructor ConfigurationErrorsException.", e);
                }
            }
            catch (Exception e)
            {
                if (logger != null)
                {
                    logger.ErrorException("Static iOSCommandWS() Constructor Exception.", e);
                }
            }
            finally
            {
                // Cleanup runs on success and failure alike, and each object is tested for null
                // because the failure may have happened before it was created.
                if (sqlCmd != null)
                {
                    sqlCmd.Dispose();
                    sqlCmd  = null;
                }

                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                    conn    = null;
                }
            }
        }

        /// <summary>
        /// Lists every distinct UDID that has at least one row, whatever its status. It returns
        /// null when the connection string is missing, or when opening or querying fails before the
        /// list exists. With no rows in the table it returns an empty list. Otherwise it returns
        /// one string per device, in whatever order SQLite yields them, since the query has no
        /// ORDER BY. If an exception strikes while rows are being read, the partly filled list is
        /// still returned.
        /// </summary>
        [WebMethod]        
        public List<String> GetAllDevices ()
        {
            const String                            FIELD_UDID     = "UDID";
            System.Data.SQLite.SQLiteConnection     conn    = null;
            System.Data.SQLite.SQLiteCommand        cmd     = null;
            System.Data.SQLite.SQLiteDataReader     reader  = null;
            List<String>                            deviceList = null;

            Log(LogLevel.Trace, "IN GetAllDevices().");

            String                                  connString = GetSQLiteConnectionString();
            // Missing configuration skips all database work and leaves deviceList null, which is
            // exactly what the caller receives.
            if (connString == null)
            {
                Log(LogLevel.Error, "GetAllDevices(): (ConnectionString == null).");               
            }
            else
            {
                try
                {
                    conn                = new SQLiteConnection(connString);
                    conn.Open();

                    cmd                 = new SQLiteCommand();
                    cmd.Connection      = conn;
                    // DISTINCT collapses the many command rows of one device into a single UDID
                    // entry; a device appears here as long as it has any row, queued, sent or
                    // otherwise.
                    cmd.CommandText     = "SELECT DISTINCT "+FIELD_UDID+" FROM iOSCommand";
                    reader              = cmd.ExecuteReader();
                    // Created only after ExecuteReader succeeds, so a failure in Open or in the
                    // query returns null rather than an empty list; an empty list therefore means
                    // the query ran and found no devices.
                    deviceList          = new List<String>();

                    // HasRows only chooses which trace message is written; the Read loop alone
                    // would already leave the list empty when there are no rows.
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // Column 0 is the UDID selected above, declared NOT NULL in the
                            // schema, so each row read yields a string.
                            deviceList.Add(reader.GetString(0));
                        }
                        Log(LogLevel.Trace, "GetAllDevices(): {0} Devices.", deviceList.Count);
                    }
                    else
                    {
                        Log(LogLevel.Trace, "GetAllDevices(): No Devices.");
                    }

                    //
                    //  ERROR HANDLING (BEGIN)
                    //
                    //  Intent: To catch Any Error that may Occur
                    //  Resource: http://msdn2.microsoft.com/en-us/library/0yd65esw.aspx
                    //            http://msdn2.microsoft.com/en-US/library/system.data.sqlite.sqliteexception.aspx
                    //
                }
                catch(SQLiteException e)
                {
                    LogException(LogLevel.Error, string.Format("GetAllDevices() : SQLiteException."), e);
                }
                catch (Exception e)
                {

                    LogException(LogLevel.Error, string.Format("GetAllDevices() : Exception."), e);
                }
                finally
                {
                    // Resources are released in reverse order of creation: reader first, then
                    // command, then connection, and only those that were actually created before
                    // any failure.
                    if (reader != null)
                    {
                        reader.Close();
                        reader.Dispose();
                        reader  = null;
                    }
                    
                    if (cmd != null)
                    {
                        cmd.Dispose();
                        cmd     = null;
                    }

                    if (conn != null)
                    {
                        conn.Close();
                        conn.Dispose();
                        conn    = null;
                    }
                }
                //
                //  ERROR HANDLING (END)
                //
            }

            return deviceList;
        }

        /// <summary>
        /// Returns the CommandIds stored for one device, in the order the next-command methods
        /// would hand them out: ascending Priority, then oldest CreatedDateTime first. Unlike those
        /// methods it does not filter on Status, so SENT rows and rows with other statuses are
        /// listed as well. It returns null for a null or empty UDID, a missing connection string,
        /// or a failure before the list is created. An empty list means the device has no rows at
        /// all.
        /// </summary>
        [WebMethod]        
        public List<String> GetAllCommands (String UDID)
        {
            const String                            FIELD_UDID      = "UDID";
            const String                            FIELD_CMDID     = "CommandId";
            const String                            FIELD_PRIORITY  = "Priority";
            const String                            FIELD_CREATEDDATETIME  = "CreatedDateTime";
            String                                  connString  = null;
            System.Data.SQLite.SQLiteConnection     conn        = null;
            System.Data.SQLite.SQLiteCommand        cmd         = null;
            System.Data.SQLite.SQLiteDataReader     reader      = null;
            List<String>                            cmdList     = null;

            logger.Trace("IN GetAllCommands(String UDID).");

            // An empty UDID returns null with only a warning, the same value a database failure
            // produces, so callers cannot tell the two apart from the result.
            if (String.IsNullOrEmpty(UDID))
            {
                logger.Warn("GetAllCommands(String UDID): NullOrEmpty(UDID).");                
            }
            else
            {
                connString = GetSQLiteConnectionString();
                if (connString == null)
                {
                    logger.Error("GetAllCommands(String UDID): (ConnectionString == null).");              
                }
                else
                {
                    try
                    {
                        conn                = new System.Data.SQLite.SQLiteConnection(connString);
                        conn.Open();

                        cmd                 = new SQLiteCommand();
                        cmd.Connection      = conn;
                        // Example of the ordering: rows with (Priority 2, 09:00), (Priority 1,
                        // 10:00) and (Priority 1, 08:00) come back as the 08:00 id, then the 10:00
                        // id, then the priority-2 id. Priority and CreatedDateTime are selected
                        // only for sorting; just column 0 is read.
                        cmd.CommandText     = "SELECT "+FIELD_CMDID+","+FIELD_PRIORITY+","+FIELD_CREATEDDATETIME+" FROM iOSCommand WHERE UDID=@udid ORDER BY "+FIELD_PRIORITY+","+FIELD_CREATEDDATETIME;
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_UDID, UDID));
                        reader              = cmd.ExecuteReader();
                        // As in GetAllDevices, the list exists only once the query has run, so
                        // null signals that the query did not run or failed and an empty list
                        // signals no rows.
                        cmdList             = new List<String>();

                        if(reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                cmdList.Add(reader.GetString(0));
                            }
                        }

                        //
                        //  ERROR HANDLING (BEGIN)
                        //
                        //  Intent: To catch Any Error that may Occur
                        //  Resource: http://msdn2.microsoft.com/en-us/library/0yd65esw.aspx
                        //            http://msdn2.microsoft.com/en-US/library/system.data.sqlite.sqliteexception.aspx
                        //
                    }
                    catch(System.Data.SQLite.SQLiteException e)
                    {
                        LogException(LogLevel.Error, string.Format("GetAllCommands(UDID[{0}]) : SQLiteException.", UDID), e);
                    }
                    catch (Exception e)
                    {

                        LogException(LogLevel.Error, string.Format("GetAllCommands(UDID[{0}]) : Exception.", UDID), e);
                    }
                    finally
                    {
                        if (reader != null)
                        {
                            reader.Close();
                            reader.Dispose();
                            reader  = null;
                        }

                        if (cmd != null)
                        {
                            cmd.Dispose();
                            cmd     = null;
                        }

                        if (conn != null)
                        {
                            conn.Close();
                            conn.Dispose();
                            conn    = null;
                        }
                    }
                    //
                    //  ERROR HANDLING (END)
                    //
                }
            }

            return cmdList;
        }

        /// <summary>
        /// Loads the full row for one CommandId into an iOSCommandDetail. The UDID column goes into
        /// DeviceId, Status is upper-cased, and both timestamps pass through ToLocalTime before
        /// return. It returns null for a null or empty id, a missing connection string, an id with
        /// no row, or any database error. Because CommandId is the primary key, there is at most
        /// one row to read.
        /// </summary>
        [WebMethod]        
        public iOSCommandDetail GetCommandDetail (String CommandId)
        {
            const String                            FIELD_UDID          = "UDID";
            const String                            FIELD_CMDID         = "CommandId";
            const String                            FIELD_CMDTYPE       = "CommandType";
            const String                            FIELD_CMDSUBTYPE    = "CommandSubType";
            const String                            FIELD_CMD           = "Command";
            const String                            FIELD_PRIORITY      = "Priority";
            const String                            FIELD_STATUS        = "Status";
            const String                            FIELD_STATUSDATETIME= "StatusDateTime";
            const String                            FIELD_CREATEDDATETIME  = "CreatedDateTime";
            String                                  connString  = null;
            System.Data.SQLite.SQLiteConnection     conn        = null;
            System.Data.SQLite.SQLiteCommand        cmd         = null;
            System.Data.SQLite.SQLiteDataReader     reader      = null;
            iOSCommandDetail                        cmdDetail   = null;

            Log(LogLevel.Trace, "IN GetCommandDetail(String CommandId).");

            // A null or empty CommandId skips the lookup without a warning, leaving cmdDetail null
            // for the caller.
            if (!String.IsNullOrEmpty(CommandId))
            {
                connString = GetSQLiteConnectionString();
                if (connString == null)
                {
                    // Missing configuration is logged at Warn level here, while most other methods
                    // log the same condition at Error.
                    logger.Warn("GetAllCommands(String UDID): (ConnectionString == null).");               
                }
                else
                {

                    try
                    {
                        conn                = new System.Data.SQLite.SQLiteConnection(connString);
                        conn.Open();

                        cmd                 = new SQLiteCommand();
                        cmd.Connection      = conn;
                        // The column order in this SELECT fixes the ordinals read below: 0 UDID, 1
                        // CommandId, 2 CommandType, 3 CommandSubType, 4 Command, 5 Priority, 6
                        // Status, 7 StatusDateTime, 8 CreatedDateTime. Reordering the list means
                        // changing every GetX index to match.
                        cmd.CommandText     = "SELECT "+FIELD_UDID+", "+FIELD_CMDID+", "+FIELD_CMDTYPE+", "+FIELD_CMDSUBTYPE+", "+FIELD_CMD+", "+FIELD_PRIORITY+", "+FIELD_STATUS+", "+FIELD_STATUSDATETIME+", "+FIELD_CREATEDDATETIME+" FROM iOSCommand WHERE CommandId=@cmdid";
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("cmdid", CommandId));
                        reader              = cmd.ExecuteReader();

                        if(reader.HasRows)
                        {
                            // Only the first row is read; with CommandId as the primary key no
                            // second row can match.
                            if (reader.Read())
                            {
                                cmdDetail                   = new iOSCommandDetail();
                                cmdDetail.DeviceId          = reader.GetString(0);
                                cmdDetail.CommandId         = reader.GetString(1);
                                cmdDetail.CommandType       = reader.GetString(2);
                                cmdDetail.CommandSubType    = reader.GetString(3);
                                cmdDetail.Command           = reader.GetString(4);
                                cmdDetail.Priority          = reader.GetInt32(5);
                                // Upper-casing returns the status in the same form as the values
                                // the queries compare against, such as QUEUED and SENT, whatever
                                // case a row holds.
                                cmdDetail.Status            = reader.GetString(6).ToUpper();
                                // The insert and update methods write these columns from
                                // DateTime.UtcNow; ToLocalTime is applied so the caller sees them
                                // in the server's local time zone.
                                cmdDetail.StatusDateTime    = reader.GetDateTime(7).ToLocalTime();
                                cmdDetail.CreatedDateTime   = reader.GetDateTime(8).ToLocalTime();
                            }
                        }

                        //
                        //  ERROR HANDLING (BEGIN)
                        //
                        //  Intent: To catch Any Error that may Occur
                        //  Resource: http://msdn2.microsoft.com/en-us/library/0yd65esw.aspx
                        //            http://msdn2.microsoft.com/en-US/library/system.data.sqlite.sqliteexception.aspx
                        //
                    }
                    catch(System.Data.SQLite.SQLiteException e)
                    {
                        LogException(LogLevel.Error, string.Format("GetCommandDetail(CmdId[{0}]) : SQLiteException.", CommandId), e);
                    }
                    catch (Exception e)
                    {

                        LogException(LogLevel.Error, string.Format("GetCommandDetail(CmdId[{0}]) : Exception.", CommandId), e);
                    }
                    finally
                    {
                        if (reader != null)
                        {
                            reader.Close();
                            reader.Dispose();
                            reader  = null;
                        }
                        if (cmd != null)
                        {
                            cmd.Dispose();
                            cmd     = null;
                        }

                        if (conn != null)
                        {
                            conn.Close();
                            conn.Dispose();
                            conn    = null;
                        }
                    }
                    //
                    //  ERROR HANDLING (END)
                    //
                }
            }

            return cmdDetail;
        }
        
        /// <summary>
        /// Queues one command from separate string arguments. UDID, CmdId, Cmd, CmdType and
        /// CmdPriority must be non-empty, while CmdSubType is not among the checked arguments. The
        /// row is written with INSERT OR REPLACE, so an existing CommandId is overwritten, its
        /// Status reset to QUEUED and both timestamps renewed. It returns the affected-row count on
        /// success, -1 for an empty argument or missing connection string, -2 for a SQLiteException
        /// and -3 for any other exception.
        /// </summary>
        [WebMethod]        
        public int InsertCommandParams (String UDID, String CmdId, String Cmd, String CmdType, String CmdSubType, String CmdPriority)
        {
            const String                            FIELD_UDID          = "UDID";
            const String                            FIELD_CMDID         = "CommandId";
            const String                            FIELD_CMDTYPE       = "CommandType";
            const String                            FIELD_CMDSUBTYPE    = "CommandSubType";
            const String                            FIELD_CMD           = "Command";
            const String                            FIELD_PRIORITY      = "Priority";
            const String                            FIELD_STATUS        = "Status";
            const String                            FIELD_STATUSDATETIME= "StatusDateTime";
            const String                            FIELD_CREATEDDATETIME  = "CreatedDateTime";
            String                                  connString      = null;
            System.Data.SQLite.SQLiteConnection     conn            = null;
            System.Data.SQLite.SQLiteCommand        cmd             = null;
            int                                     rowsAffected    = -1;
            int                                     retVal          = -1;

            Log(LogLevel.Trace, "IN InsertCommandParams(String UDID, String CmdId, String Cmd, String CmdType, String CmdSubType, String CmdPriority).");


           if (!String.IsNullOrEmpty(UDID) && !String.IsNullOrEmpty(CmdId) && !String.IsNullOrEmpty(Cmd) && !String.IsNullOrEmpty(CmdType) && !String.IsNullOrEmpty(CmdPriority))
            {
                Log(LogLevel.Trace, string.Format("InsertCommandParams(UDID[{0}], CmdId[{1}], Cmd[{2}], CmdType[{3}], CmdSubType[{4}], CmdPriority[{5}]).", UDID, CmdId, Cmd, CmdType, CmdSubType, CmdPriority));

                connString = GetSQLiteConnectionString();
                if (connString == null)
                {
                    logger.Error("InsertCommandParams(): (ConnectionString == null).");
                    retVal = -1;
                }
                else
                {
                    try
                    {
                        conn = new System.Data.SQLite.SQLiteConnection(connString);
                        conn.Open();

                        cmd                 = new SQLiteCommand();
                        cmd.Connection      = conn;
                        // Status is fixed to the literal 'QUEUED', and the single @createddatetime
                        // value fills both StatusDateTime and CreatedDateTime, so a fresh row
                        // starts with equal timestamps. For example, two calls with the same CmdId
                        // leave only the second row, and its queue position then follows the
                        // second call's Priority and time.
                        cmd.CommandText     = "INSERT OR REPLACE INTO iOSCommand ("+FIELD_UDID+", "+FIELD_CMDID+", "+FIELD_CMDTYPE+", "+FIELD_CMDSUBTYPE+", "+FIELD_CMD+", "+FIELD_PRIORITY+", "+FIELD_STATUS+", "+FIELD_STATUSDATETIME+", "+FIELD_CREATEDDATETIME+") VALUES (@udid, @commandid, @commandtype, @commandsubtype, @command, @priority, 'QUEUED', @createddatetime, @createddatetime)";
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_UDID, UDID));
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_CMDID, CmdId));
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_CMDTYPE, CmdType));
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_CMDSUBTYPE, CmdSubType));
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_CMD, Cmd));
                        // CmdPriority is bound as the text it arrives in. The column is declared
                        // int, and under SQLite's integer affinity a numeric string such as "5" is
                        // stored as the number 5, which is what the Priority ordering compares.
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_PRIORITY, CmdPriority));
                        // Storing UTC keeps CreatedDateTime ordering independent of local clock
                        // shifts such as daylight-saving changes; GetCommandDetail converts to
                        // local time only when reading.
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_CREATEDDATETIME, DateTime.UtcNow));
                        rowsAffected        = cmd.ExecuteNonQuery();
                        // On success the count from ExecuteNonQuery is returned unchanged; for
                        // INSERT OR REPLACE it is positive, so callers can read any value above
                        // zero as stored and any negative value as one of the failure codes.
                        retVal              = rowsAffected;

                        //
                        //  ERROR HANDLING (BEGIN)
                        //
                        //  Intent: To catch Any Error that may Occur
                        //  Resource: http://msdn2.microsoft.com/en-us/library/0yd65esw.aspx
                        //            http://msdn2.microsoft.com/en-US/library/system.data.sqlite.sqliteexception.aspx
                        //
                    }
                    catch (SQLiteException e)
                    {
                        LogException(LogLevel.Error, string.Format("InsertCommandParams(UDID[{0}], CmdId[{1}], Cmd[{2}], CmdType[{3}], CmdSubType[{4}], CmdPriority[{5}]) : SQLiteException.", UDID, CmdId, Cmd, CmdType, CmdSubType, CmdPriority), e);
                        retVal = -2;
                    }
                    catch (Exception e)
                    {
                        LogException(LogLevel.Error, string.Format("InsertCommandParams(UDID[{0}], CmdId[{1}], Cmd[{2}], CmdType[{3}], CmdSubType[{4}], CmdPriority[{5}]) : Exception.", UDID, CmdId, Cmd, CmdType, CmdSubType, CmdPriority), e);
                        retVal = -3;
                    }
                    finally
                    {
                        if (cmd != null)
                        {
                            cmd.Dispose();
                            cmd     = null;
                        }

                        if (conn != null)
                        {
                            conn.Close();
                            conn.Dispose();
                            conn    = null;
                        }
                    }
                    //
                    //  ERROR HANDLING (END)
                    //
                }
            }
            else
            {
                Log(LogLevel.Warn, string.Format("InsertCommandParams(UDID[{0}], CmdId[{1}], Cmd[{2}], CmdType[{3}], CmdSubType[{4}], CmdPriority[{5}]) : Null/Empty Parameter.", UDID, CmdId, Cmd, CmdType, CmdSubType, CmdPriority));
                retVal = -1;                
            }


            return retVal;
        }

        /// <summary>
        /// Performs the same insert as InsertCommandParams, but takes the fields from an iOSCommand
        /// object, with DeviceId filling the UDID column. A null object, or an empty DeviceId,
        /// CommandId, Command or CommandType, returns -1 before any database access; CommandSubType
        /// and Priority are not checked. Return codes and the overwrite-on-same-id behaviour match
        /// InsertCommandParams.
        /// </summary>
        [WebMethod]        
        public int InsertCommand (iOSCommand Command)
        {
            const String                            FIELD_UDID          = "UDID";
            const String                            FIELD_CMDID         = "CommandId";
            const String                            FIELD_CMDTYPE       = "CommandType";
            const String                            FIELD_CMDSUBTYPE    = "CommandSubType";
            const String                            FIELD_CMD           = "Command";
            const String                            FIELD_PRIORITY      = "Priority";
            const String                            FIELD_STATUS        = "Status";
            const String                            FIELD_STATUSDATETIME= "StatusDateTime";
            const String                            FIELD_CREATEDDATETIME  = "CreatedDateTime";
            String                                  connString      = null;
            System.Data.SQLite.SQLiteConnection     conn            = null;
            System.Data.SQLite.SQLiteCommand        cmd             = null;
            int                                     rowsAffected    = -1;
            int                                     retVal          = -1;

            Log(LogLevel.Trace, "IN InsertCommand(iOSCommand Command).");

            // The null test must come first, because the next branch and its warning message read
            // the object's members.
            if (Command == null)
            {
                Log(LogLevel.Warn, string.Format("InsertCommand(iOSCommand[{0}]) : Null Parameter", Command));
                retVal = -1;
            }
            else if(String.IsNullOrEmpty(Command.DeviceId) || String.IsNullOrEmpty(Command.CommandId) || String.IsNullOrEmpty(Command.Command) || String.IsNullOrEmpty(Command.CommandType))
            {
                Log(LogLevel.Warn, string.Format("InsertCommand(iOSCommand<[UDID[{0}], CmdId[{1}], Cmd[{2}], CmdType[{3}], CmdSubType[{4}], CmdPriority[{5}]>) : Null/Empty iOSCommand member", Command.DeviceId, Command.CommandId, Command.Command, Command.CommandType, Command.CommandSubType, Command.Priority));
                retVal = -1;                
            }
            else
            {
                Log(LogLevel.Trace, string.Format("InsertCommand(iOSCommand<[UDID[{0}], CmdId[{1}], Cmd[{2}], CmdType[{3}], CmdSubType[{4}], CmdPriority[{5}]>)", Command.DeviceId, Command.CommandId, Command.Command, Command.CommandType, Command.CommandSubType, Command.Priority));

                connString = GetSQLiteConnectionString();
                if (connString == null)
                {
                    logger.Error("InsertCommand(): (ConnectionString == null).");
                    retVal = -1;
                }
                else
                {
                    try
                    {
                        conn = new System.Data.SQLite.SQLiteConnection(connString);
                        conn.Open();

                        cmd                 = new SQLiteCommand();
                        cmd.Connection      = conn;
                        // Same statement as InsertCommandParams, so a resubmitted CommandId
                        // replaces the earlier row and re-enters the queue as QUEUED with new
                        // timestamps.
                        cmd.CommandText     = "INSERT OR REPLACE INTO iOSCommand ("+FIELD_UDID+", "+FIELD_CMDID+", "+FIELD_CMDTYPE+", "+FIELD_CMDSUBTYPE+", "+FIELD_CMD+", "+FIELD_PRIORITY+", "+FIELD_STATUS+", "+FIELD_STATUSDATETIME+", "+FIELD_CREATEDDATETIME+") VALUES (@udid, @commandid, @commandtype, @commandsubtype, @command, @priority, 'QUEUED', @createddatetime, @createddatetime)";
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_UDID, Command.DeviceId));
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_CMDID, Command.CommandId));
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_CMDTYPE, Command.CommandType));
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_CMDSUBTYPE, Command.CommandSubType));
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_CMD, Command.Command));
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_PRIORITY, Command.Priority));
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_CREATEDDATETIME, DateTime.UtcNow));
                        rowsAffected        = cmd.ExecuteNonQuery();
                        retVal              = rowsAffected;

                        //
                        //  ERROR HANDLING (BEGIN)
                        //
                        //  Intent: To catch Any Error that may Occur
                        //  Resource: http://msdn2.microsoft.com/en-us/library/0yd65esw.aspx
                        //            http://msdn2.microsoft.com/en-US/library/system.data.sqlite.sqliteexception.aspx
                        //
                    }
                    catch (SQLiteException e)
                    {
                        LogException(LogLevel.Error, string.Format("InsertCommand(UDID[{0}], CmdId[{1}], Cmd[{2}], CmdType[{3}], CmdSubType[{4}], CmdPriority[{5}]) : SQLiteException.", Command.DeviceId, Command.CommandId, Command.Command, Command.CommandType, Command.CommandSubType, Command.Priority), e);
                        retVal = -2;
                    }
                    catch (Exception e)
                    {
                        LogException(LogLevel.Error, string.Format("InsertCommand(UDID[{0}], CmdId[{1}], Cmd[{2}], CmdType[{3}], CmdType[{4}], CmdPriority[{5}]) : Exception.", Command.DeviceId, Command.CommandId, Command.Command, Command.CommandType, Command.CommandSubType, Command.Priority), e);
                        retVal = -3;
                    }
                    finally
                    {
                        if (cmd != null)
                        {
                            cmd.Dispose();
                            cmd     = null;
                        }

                        if (conn != null)
                        {
                            conn.Close();
                            conn.Dispose();
                            conn    = null;
                        }
                    }
                    //
                    //  ERROR HANDLING (END)
                    //
                }
            }


            return retVal;
        }


        /// <summary>
        /// Queues many commands over one connection and one transaction, reusing a single command
        /// object whose parameter values are replaced for each item. Items that are null, lack
        /// DeviceId, CommandId, Command or CommandType, or whose insert throws, are skipped and
        /// collected, and the rest are committed together at the end. It returns the collected
        /// items (empty when every item succeeded), or a copy of the whole input when an error
        /// escapes the loop after setup. It returns null for a null list, a missing connection
        /// string, or a failure before the failure list is created.
        /// </summary>
        [WebMethod]        
        public List<iOSCommand> InsertCommandList (List<iOSCommand> CommandList)
        {
            const String                            FIELD_UDID          = "UDID";
            const String                            FIELD_CMDID         = "CommandId";
            const String                            FIELD_CMDTYPE       = "CommandType";
            const String                            FIELD_CMDSUBTYPE    = "CommandSubType";
            const String                            FIELD_CMD           = "Command";
            const String                            FIELD_PRIORITY      = "Priority";
            const String                            FIELD_STATUS        = "Status";
            const String                            FIELD_STATUSDATETIME= "StatusDateTime";
            const String                            FIELD_CREATEDDATETIME  = "CreatedDateTime";
            String                                  connString      = null;
            System.Data.SQLite.SQLiteConnection     conn            = null;
            System.Data.SQLite.SQLiteTransaction    trans           = null;
            System.Data.SQLite.SQLiteCommand        cmd             = null;
            int                                     rowsAffected    = 0;
            int                                     totalRowsAffected=0;
            // Stays null until the transaction has started, which lets the catch blocks tell a
            // setup failure, where null is returned, from a later one, where the whole input is
            // returned.
            List<iOSCommand>                        failedCmdList   = null;

            Log(LogLevel.Trace, "IN InsertCommandList(List<iOSCommand> CommandList).");

            if (CommandList == null)
            {
                Log(LogLevel.Warn, string.Format("InsertCommandList(List<iOSCommand>[{0}]) : Null Parameter", CommandList));
            }
            else
            {
                connString = GetSQLiteConnectionString();
                if (connString != null)
                {
                    try
                    {
                        conn                     = new System.Data.SQLite.SQLiteConnection(connString);
                        conn.Open();

                        // BeginTransaction opens a transaction on this connection; the inserts
                        // issued on the connection afterwards become permanent through the single
                        // Commit after the loop.
                        trans                    = conn.BeginTransaction();
                        failedCmdList            = new List<iOSCommand>();
                        cmd                      = new SQLiteCommand();
                        cmd.Connection           = conn;
                        // Parameters are created once without values and filled by position inside
                        // the loop. Their order here is UDID, CommandId, CommandType,
                        // CommandSubType, Command, Priority, CreatedDateTime, and indexes 0 to 6
                        // below depend on it.
                        cmd.CommandText          = "INSERT OR REPLACE INTO iOSCommand ("+FIELD_UDID+", "+FIELD_CMDID+", "+FIELD_CMDTYPE+", "+FIELD_CMDSUBTYPE+", "+FIELD_CMD+", "+FIELD_PRIORITY+", "+FIELD_STATUS+", "+FIELD_STATUSDATETIME+", "+FIELD_CREATEDDATETIME+") VALUES (@udid, @commandid, @commandtype, @commandsubtype, @command, @priority, 'QUEUED', @createddatetime, @createddatetime)";
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_UDID));
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_CMDID));
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_CMDTYPE));
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_CMDSUBTYPE));
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_CMD));
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_PRIORITY));
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_CREATEDDATETIME));

                        // Each item is handled on its own: a failure is logged and recorded, and
                        // the loop continues with the next item instead of abandoning the batch.
                        foreach (iOSCommand Command in CommandList)
                        {
                            // Reset for every item, so a skipped or failed item leaves 0 here and
                            // is added to failedCmdList by the test after the branches; without
                            // the reset, the previous item's success would hide the failure.
                            rowsAffected        = 0;
                            if (Command == null)
                            {
                                Log(LogLevel.Warn, string.Format("InsertCommands(List<iOSCommand>[]) : Null iOSommand in CommandList."));
                            }
                            else if(String.IsNullOrEmpty(Command.DeviceId) || String.IsNullOrEmpty(Command.CommandId) || String.IsNullOrEmpty(Command.Command) || String.IsNullOrEmpty(Command.CommandType))
                            {
                                Log(LogLevel.Warn, string.Format("InsertCommands(List<iOSCommand>[].iOSCommand<[UDID[{0}], CmdId[{1}], Cmd[{2}], CmdType[{3}], CmdSubType[{4}], CmdPriority[{5}]>) : Null/Empty iOSCommand member", Command.DeviceId, Command.CommandId, Command.Command, Command.CommandType, Command.CommandSubType, Command.Priority));
                            }
                            else
                            {
                                try
                                {
                                    // Index 6 receives a new DateTime.UtcNow for each item, read
                                    // in list order, so items of one batch get their
                                    // CreatedDateTime in the sequence they were listed.
                                    cmd.Parameters[0].Value = Command.DeviceId;
                                    cmd.Parameters[1].Value = Command.CommandId;
                                    cmd.Parameters[2].Value = Command.CommandType;
                                    cmd.Parameters[3].Value = Command.CommandSubType;
                                    cmd.Parameters[4].Value = Command.Command;
                                    cmd.Parameters[5].Value = Command.Priority;
                                    cmd.Parameters[6].Value = DateTime.UtcNow;
                                    rowsAffected            = cmd.ExecuteNonQuery();
                                    totalRowsAffected       = totalRowsAffected + rowsAffected;
                                    Log(LogLevel.Trace, string.Format("InsertCommands(UDID[{0}], CmdId[{1}], CmdType[{3}], CmdSubType[{4}], CmdPriority[{5}], Cmd[{2}])", Command.DeviceId, Command.CommandId, Command.Command, Command.CommandType, Command.CommandSubType, Command.Priority));
                                }
                                catch (SQLiteException e)
                                {
                                    LogException(LogLevel.Error, string.Format("InsertCommands(UDID[{0}], CmdId[{1}], Cmd[{2}], CmdType[{3}], CmdSubType[{4}], CmdPriority[{5}]) : SQLiteException.", Command.DeviceId, Command.CommandId, Command.Command, Command.CommandType, Command.CommandSubType, Command.Priority), e);
                                }
                                catch (Exception e)
                                {
                                    LogException(LogLevel.Error, string.Format("InsertCommands(UDID[{0}], CmdId[{1}], Cmd[{2}], CmdType[{3}], CmdSubType[{4}], CmdPriority[{5}]) : Exception.", Command.DeviceId, Command.CommandId, Command.Command, Command.CommandType, Command.CommandSubType, Command.Priority), e);
                                }
                            }
                            // Example: for a list [A, null, B] with A and B valid, A and B are
                            // inserted, totalRowsAffected reaches 2, and the returned list holds
                            // the single null entry, because invalid items are recorded exactly as
                            // they were received.
                            if (rowsAffected==0)
                            {
                                failedCmdList.Add(Command);
                            }
                        }
                        
                        // Commit runs even when some items failed, so the valid rows are kept. An
                        // exception thrown by Commit goes to the catch blocks below, which report
                        // the whole input as failed.
                        if (trans != null)
                        {
                            trans.Commit();
                        }
                        
                        //
                        //  ERROR HANDLING (BEGIN)
                        //
                        //  Intent: To catch Any Error that may Occur
                        //  Resource: http://msdn2.microsoft.com/en-us/library/0yd65esw.aspx
                        //            http://msdn2.microsoft.com/en-US/library/system.data.sqlite.sqliteexception.aspx
                        //
                    }
                    catch (SQLiteException e)
                    {
                        LogException(LogLevel.Error, string.Format("InsertCommands() : SQLiteException."), e);
                        // Once setup has succeeded, any error that escapes the loop or the commit
                        // replaces the partial list with a copy of the entire input, so the caller
                        // sees every item as failed.
                        if (failedCmdList != null)
                        {
                            failedCmdList = new List<iOSCommand>(CommandList);
                        }
                    }
                    catch (Exception e)
                    {
                        LogException(LogLevel.Error, string.Format("InsertCommands() : Exception."), e);
                        if (failedCmdList != null)
                        {
                            failedCmdList = new List<iOSCommand>(CommandList);
                        }
                    }
                    finally
                    {
                        if (cmd != null)
                        {
                            cmd.Dispose();
                            cmd     = null;
                        }

                        if (conn != null)
                        {
                            conn.Close();
                            conn.Dispose();
                            conn    = null;
                        }
                    }
                    //
                    //  ERROR HANDLING (END)
                    //
                }
            }

            return failedCmdList;
        }


        /// <summary>
        /// Removes one row by CommandId, whatever its status. It returns the number of rows
        /// deleted, at most 1 since CommandId is the primary key, or 0 when no row had that id. It
        /// returns -1 for a null or empty id or a missing connection string, -2 for a
        /// SQLiteException and -3 for any other exception.
        /// </summary>
        [WebMethod]        
        public int DeleteCommand (String CommandId)
        {
            String                                  connString      = null;
            System.Data.SQLite.SQLiteConnection     conn            = null;
            System.Data.SQLite.SQLiteCommand        cmd             = null;
            int                                     rowsAffected    = -1;
            // Starts at 0 so that a successful statement deleting nothing reports 0, not the -1
            // that rowsAffected starts with.
            int                                     retVal          = 0;

            Log(LogLevel.Trace, "IN DeleteCommand(String CommandId).");

            if (!String.IsNullOrEmpty(CommandId))
            {
                Log(LogLevel.Trace, string.Format("DeleteCommand(CmdId[{0}]).", CommandId));

                connString = GetSQLiteConnectionString();
                if (connString == null)
                {
                    Log(LogLevel.Error, "DeleteCommand(): (ConnectionString == null).");
                    retVal = -1;
                }
                else
                {
                    try
                    {
                        conn                = new System.Data.SQLite.SQLiteConnection(connString);
                        conn.Open();

                        cmd                 = new SQLiteCommand();
                        cmd.Connection      = conn;
                        cmd.CommandText     = "DELETE FROM iOSCommand WHERE CommandId=@cmdid";
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("cmdid", CommandId));
                        rowsAffected        = cmd.ExecuteNonQuery();
                        if (rowsAffected > 0)
                        {
                            retVal              = rowsAffected;
                        }
                        Log(LogLevel.Trace, "DeleteCommand(): Rows Deleted: {0}.", rowsAffected);

                        //
                        //  ERROR HANDLING (BEGIN)
                        //
                        //  Intent: To catch Any Error that may Occur
                        //  Resource: http://msdn2.microsoft.com/en-us/library/0yd65esw.aspx
                        //            http://msdn2.microsoft.com/en-US/library/system.data.sqlite.sqliteexception.aspx
                        //
                    }
                    catch(SQLiteException e)
                    {
                        LogException(LogLevel.Error, string.Format("DeleteCommand(CmdId[{0}]) : SQLiteException.", CommandId), e);
                        retVal = -2;
                    }
                    catch (Exception e)
                    {

                        LogException(LogLevel.Error, string.Format("DeleteCommand(CmdId[{0}]) : Exception.", CommandId), e);
                        retVal = -3;
                    }
                    finally
                    {
                        if (cmd != null)
                        {
                            cmd.Dispose();
                            cmd     = null;
                        }

                        if (conn != null)
                        {
                            conn.Close();
                            conn.Dispose();
                            conn    = null;
                        }
                    }
                    //
                    //  ERROR HANDLING (END)
                    //
                }
            }
            else
            {
                Log(LogLevel.Warn, string.Format("DeleteCommand(CmdId[{0}]) : Null/Empty Parameter.", CommandId));
                retVal = -1;                
            }

            return retVal;
        }

        /// <summary>
        /// Deletes every row for one UDID, whatever its status or type, and returns the count.
        /// Return codes follow DeleteCommand: 0 when no rows matched, -1 for a null or empty UDID
        /// or missing configuration, -2 and -3 for the two kinds of exception.
        /// </summary>
        [WebMethod]        
        public int DeleteAllCommandsForDevice (String UDID)
        {
            const String                            FIELD_UDID      = "UDID";
            String                                  connString      = null;
            System.Data.SQLite.SQLiteConnection     conn            = null;
            System.Data.SQLite.SQLiteCommand        cmd             = null;
            int                                     rowsAffected    = -1;
            int                                     retVal          = 0;

            Log(LogLevel.Trace, "IN DeleteAllCommandsForDevice(String UDID).");

            if (!String.IsNullOrEmpty(UDID))
            {
                Log(LogLevel.Trace, string.Format("DeleteAllCommandsForDevice(UDID[{0}]).", UDID));

                connString = GetSQLiteConnectionString();
                if (connString == null)
                {
                    Log(LogLevel.Error, "DeleteAllCommandsForDevice(): (ConnectionString == null).");
                    retVal = -1;
                }
                else
                {
                    try
                    {
                        conn                = new System.Data.SQLite.SQLiteConnection(connString);
                        conn.Open();

                        cmd                 = new SQLiteCommand();
                        cmd.Connection      = conn;
                        // No Status or CommandType condition is applied, so commands already SENT
                        // are removed along with queued ones.
                        cmd.CommandText     = "DELETE FROM iOSCommand WHERE UDID=@udid";
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_UDID, UDID));
                        rowsAffected        = cmd.ExecuteNonQuery();
                        if (rowsAffected > 0)
                        {
                            retVal              = rowsAffected;
                        }
                        Log(LogLevel.Trace, "DeleteAllCommandsForDevice(): Rows Deleted: {0}.", rowsAffected);

                        //
                        //  ERROR HANDLING (BEGIN)
                        //
                        //  Intent: To catch Any Error that may Occur
                        //  Resource: http://msdn2.microsoft.com/en-us/library/0yd65esw.aspx
                        //            http://msdn2.microsoft.com/en-US/library/system.data.sqlite.sqliteexception.aspx
                        //
                    }
                    catch(SQLiteException e)
                    {
                        LogException(LogLevel.Error, string.Format("DeleteAllCommandsForDevice(UDID[{0}]) : SQLiteException.", UDID), e);
                        retVal = -2;
                    }
                    catch (Exception e)
                    {

                        LogException(LogLevel.Error, string.Format("DeleteAllCommandsForDevice(UDID[{0}]) : Exception.", UDID), e);
                        retVal = -3;
                    }
                    finally
                    {
                        if (cmd != null)
                        {
                            cmd.Dispose();
                            cmd     = null;
                        }

                        if (conn != null)
                        {
                            conn.Close();
                            conn.Dispose();
                            conn    = null;
                        }
                    }
                    //
                    //  ERROR HANDLING (END)
                    //
                }
            }
            else
            {
                Log(LogLevel.Warn, string.Format("DeleteAllCommandsForDevice(UDID[{0}]) : Null/Empty Parameter.", UDID));
                retVal = -1;                
            }

            return retVal;
        }

        /// <summary>
        /// Deletes, in one statement, the rows that are still QUEUED with CommandType INVENTORY for
        /// a set of devices. Rows already SENT, or with any other status, stay in place. It returns
        /// the deleted count, or 0 if none matched. It returns -1 for a null or empty list or a
        /// missing connection string, and -2 or -3 for the two kinds of exception.
        /// </summary>
        [WebMethod]        
        public int DeleteQueuedInventoryCommands (List<String> udidList)
        {
            const String                                FIELD_UDID      = "UDID";
            const String                                FIELD_CMDSTATUS = "Status";
            const String                                FIELD_CMDTYPE   = "CommandType";
            String[]                                    sqlUDIDList     = null;
            String                                      connString      = null;
            System.Data.SQLite.SQLiteConnection         conn            = null;
            System.Data.SQLite.SQLiteCommand            cmd             = null;
            int                                         rowsAffected    = -1;
            int                                         retVal          = 0;

            Log(LogLevel.Trace, "IN DeleteQueuedInventoryCommands(List<String> udidList).");

            if (udidList != null && udidList.Count > 0)
            {
                // One placeholder slot per UDID; the loop below fills it, and the slots are joined
                // into the IN list.
                sqlUDIDList = new String[udidList.Count];

                connString = GetSQLiteConnectionString();
                if (connString == null)
                {
                    Log(LogLevel.Error, "DeleteQueuedInventoryCommands(): (ConnectionString == null).");
                    retVal = -1;
                }
                else
                {
                    try
                    {
                        conn                = new System.Data.SQLite.SQLiteConnection(connString);
                        conn.Open();

                        cmd                 = new SQLiteCommand();
                        cmd.Connection      = conn;

                        // Builds a distinct named parameter per UDID. Example with udidList
                        // ["a","b"]: parameters UDID0="a" and UDID1="b" are added, and sqlUDIDList
                        // becomes ["@UDID0","@UDID1"], giving the clause UDID in (@UDID0,@UDID1).
                        // Only the generated names enter the SQL text; the UDID values travel as
                        // parameter values. A UDID listed twice simply matches the same rows
                        // twice.
                        for (int i = 0; i < udidList.Count; i++)
                        {
                            cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(String.Format("{0}{1}", FIELD_UDID, i), udidList[i]));
                            sqlUDIDList[i] = String.Format("@{0}{1}", FIELD_UDID, i);
                        }

                        // CommandText is set after the parameters are added, which is harmless
                        // because values are bound when ExecuteNonQuery runs. Status and
                        // CommandType are compared with exact literals. SQLite's default '=' on
                        // text is case-sensitive, and the insert methods store CommandType as
                        // given, so only rows whose type was written as 'INVENTORY' match.
                        cmd.CommandText     = String.Format("DELETE FROM iOSCommand WHERE {0} in ({1}) AND {2} = 'QUEUED' AND {3}='INVENTORY'", FIELD_UDID, String.Join(",", sqlUDIDList), FIELD_CMDSTATUS, FIELD_CMDTYPE);
                        
                        rowsAffected        = cmd.ExecuteNonQuery();
                        if (rowsAffected > 0)
                        {
                            retVal              = rowsAffected;
                        }
                        Log(LogLevel.Trace, "DeleteQueuedInventoryCommands(): Rows Deleted: {0}.", rowsAffected);

                        //
                        //  ERROR HANDLING (BEGIN)
                        //
                        //  Intent: To catch Any Error that may Occur
                        //  Resource: http://msdn2.microsoft.com/en-us/library/0yd65esw.aspx
                        //            http://msdn2.microsoft.com/en-US/library/system.data.sqlite.sqliteexception.aspx
                        //
                    }
                    catch(SQLiteException e)
                    {
                        LogException(LogLevel.Error, string.Format("DeleteQueuedInventoryCommands(UDIDs[{0}]]) : SQLiteException.", String.Join(", ", udidList.ToArray())), e);
                        retVal = -2;
                    }
                    catch (Exception e)
                    {

                        LogException(LogLevel.Error, string.Format("DeleteQueuedInventoryCommands(UDIDs[{0}]]) : Exception.", String.Join(", ", udidList.ToArray())), e);
                        retVal = -3;
                    }
                    finally
                    {
                        if (cmd != null)
                        {
                            cmd.Dispose();
                            cmd     = null;
                        }

                        if (conn != null)
                        {
                            conn.Close();
                            conn.Dispose();
                            conn    = null;
                        }
                    }
                    //
                    //  ERROR HANDLING (END)
                    //
                }
            }
            else
            {
                Log(LogLevel.Warn, string.Format("DeleteQueuedInventoryCommands(UDIDs[{0}]]) : Null/Empty Parameter.", udidList != null ? String.Join(", ", udidList.ToArray()) : null));
                retVal = -1;                
            }

            return retVal;
        }
        
        /// <summary>
        /// Uses the same statement shape as DeleteQueuedInventoryCommands, but with CommandType
        /// 'POLICY', and also traces the whole UDID list before connecting. Validation, parameter
        /// naming and return codes are identical.
        /// </summary>
        [WebMethod]        
        public int DeleteQueuedPolicyCommands (List<String> udidList)
        {
            const String                                FIELD_UDID      = "UDID";
            const String                                FIELD_CMDSTATUS = "Status";
            const String                                FIELD_CMDTYPE   = "CommandType";
            String[]                                    sqlUDIDList     = null;
            String                                      connString      = null;
            System.Data.SQLite.SQLiteConnection         conn            = null;
            System.Data.SQLite.SQLiteCommand            cmd             = null;
            int                                         rowsAffected    = -1;
            int                                         retVal          = 0;

            Log(LogLevel.Trace, "IN DeleteQueuedPolicyCommands(List<String> udidList).");

            if (udidList != null && udidList.Count > 0)
            {
                Log(LogLevel.Trace, string.Format("DeleteQueuedPolicyCommands(UDIDs[{0}]]).", String.Join(", ", udidList.ToArray())));

                sqlUDIDList = new String[udidList.Count];

                connString = GetSQLiteConnectionString();
                if (connString == null)
                {
                    Log(LogLevel.Error, "DeleteQueuedPolicyCommands(): (ConnectionString == null).");
                    retVal = -1;
                }
                else
                {
                    try
                    {
                        conn                = new System.Data.SQLite.SQLiteConnection(connString);
                        conn.Open();

                        cmd                 = new SQLiteCommand();
                        cmd.Connection      = conn;

                        for (int i = 0; i < udidList.Count; i++)
                        {
                            cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(String.Format("{0}{1}", FIELD_UDID, i), udidList[i]));
                            sqlUDIDList[i] = String.Format("@{0}{1}", FIELD_UDID, i);
                        }

                        // Example: for a single UDID the text reads DELETE FROM iOSCommand WHERE
                        // UDID in (@UDID0) AND Status = 'QUEUED' AND CommandType='POLICY'.
                        cmd.CommandText     = String.Format("DELETE FROM iOSCommand WHERE {0} in ({1}) AND {2} = 'QUEUED' AND {3}='POLICY'", FIELD_UDID, String.Join(",", sqlUDIDList), FIELD_CMDSTATUS, FIELD_CMDTYPE);

                        rowsAffected        = cmd.ExecuteNonQuery();
                        if (rowsAffected > 0)
                        {
                            retVal              = rowsAffected;
                        }
                        Log(LogLevel.Trace, "DeleteQueuedPolicyCommands(): Rows Deleted: {0}.", rowsAffected);

                        //
                        //  ERROR HANDLING (BEGIN)
                        //
                        //  Intent: To catch Any Error that may Occur
                        //  Resource: http://msdn2.microsoft.com/en-us/library/0yd65esw.aspx
                        //            http://msdn2.microsoft.com/en-US/library/system.data.sqlite.sqliteexception.aspx
                        //
                    }
                    catch(SQLiteException e)
                    {
                        LogException(LogLevel.Error, string.Format("DeleteQueuedPolicyCommands(UDIDs[{0}]]) : SQLiteException.", String.Join(", ", udidList.ToArray())), e);
                        retVal = -2;
                    }
                    catch (Exception e)
                    {

                        LogException(LogLevel.Error, string.Format("DeleteQueuedPolicyCommands(UDIDs[{0}]]) : Exception.", String.Join(", ", udidList.ToArray())), e);
                        retVal = -3;
                    }
                    finally
                    {
                        if (cmd != null)
                        {
                            cmd.Dispose();
                            cmd     = null;
                        }

                        if (conn != null)
                        {
                            conn.Close();
                            conn.Dispose();
                            conn    = null;
                        }
                    }
                    //
                    //  ERROR HANDLING (END)
                    //
                }
            }
            else
            {
                Log(LogLevel.Warn, string.Format("DeleteQueuedPolicyCommands(UDIDs[{0}]]) : Null/Empty Parameter.", udidList != null ? String.Join(", ", udidList.ToArray()) : null));
                retVal = -1;                
            }

            return retVal;
        }
        
        
        /// <summary>
        /// Deletes one device's QUEUED rows of type REALTIME whose CommandSubType equals the given
        /// value upper-cased. UDID must be non-empty, while CommandSubType only needs to be
        /// non-null. An empty subtype is accepted and then matches only rows whose subtype is
        /// empty. Return codes follow the other delete methods.
        /// </summary>
        [WebMethod]        
        public int DeleteQueuedRealtimeCommands (String UDID, String CommandSubType)
        {
            const String                            FIELD_UDID          = "UDID";
            const String                            FIELD_CMDSUBTYPE    = "CommandSubType";
            String                                  connString          = null;
            System.Data.SQLite.SQLiteConnection     conn                = null;
            System.Data.SQLite.SQLiteCommand        cmd                 = null;
            int                                     rowsAffected        = -1;
            int                                     retVal              = 0;

            Log(LogLevel.Trace, "IN DeleteQueuedRealtimeCommands(String UDID, String CommandSubType).");

            if (!String.IsNullOrEmpty(UDID) && CommandSubType != null)
            {
                Log(LogLevel.Trace, string.Format("DeleteQueuedRealtimeCommands(UDID[{0}], CommandSubType[{1}]).", UDID, CommandSubType));

                connString = GetSQLiteConnectionString();
                if (connString == null)
                {
                    Log(LogLevel.Error, "DeleteQueuedRealtimeCommands(): (ConnectionString == null).");
                    retVal = -1;
                }
                else
                {
                    try
                    {
                        conn                = new System.Data.SQLite.SQLiteConnection(connString);
                        conn.Open();

                        cmd                 = new SQLiteCommand();
                        cmd.Connection      = conn;
                        // Status and CommandType are fixed literals in the SQL; only the device
                        // and the subtype vary through parameters.
                        cmd.CommandText     = "DELETE FROM iOSCommand WHERE UDID=@udid AND Status = 'QUEUED' AND CommandType='REALTIME' AND CommandSubType=@commandsubtype";
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_UDID, UDID));
                        // The subtype is upper-cased before comparison, so "abc" from the caller
                        // matches a stored 'ABC' but not a stored 'abc'; rows must hold upper-case
                        // subtypes to be removable here.
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_CMDSUBTYPE, CommandSubType.ToUpper()));
                        rowsAffected        = cmd.ExecuteNonQuery();
                        if (rowsAffected > 0)
                        {
                            retVal              = rowsAffected;
                        }
                        Log(LogLevel.Trace, "DeleteQueuedRealtimeCommands(): Rows Deleted: {0}.", rowsAffected);

                        //
                        //  ERROR HANDLING (BEGIN)
                        //
                        //  Intent: To catch Any Error that may Occur
                        //  Resource: http://msdn2.microsoft.com/en-us/library/0yd65esw.aspx
                        //            http://msdn2.microsoft.com/en-US/library/system.data.sqlite.sqliteexception.aspx
                        //
                    }
                    catch(SQLiteException e)
                    {
                        LogException(LogLevel.Error, string.Format("DeleteQueuedRealtimeCommands(UDID[{0}], CommandSubType[{1}]) : SQLiteException.", UDID, CommandSubType), e);
                        retVal = -2;
                    }
                    catch (Exception e)
                    {

                        LogException(LogLevel.Error, string.Format("DeleteQueuedRealtimeCommands(UDID[{0}], CommandSubType[{1}]) : Exception.", UDID, CommandSubType), e);
                        retVal = -3;
                    }
                    finally
                    {
                        if (cmd != null)
                        {
                            cmd.Dispose();
                            cmd     = null;
                        }

                        if (conn != null)
                        {
                            conn.Close();
                            conn.Dispose();
                            conn    = null;
                        }
                    }
                    //
                    //  ERROR HANDLING (END)
                    //
                }
            }
            else
            {
                Log(LogLevel.Warn, string.Format("DeleteQueuedRealtimeCommands(UDID[{0}], CommandSubType[{1}]) : Null/Empty Parameter.", UDID, CommandSubType));
                retVal = -1;                
            }

            return retVal;
        }
        
        /// <summary>
        /// Extends the realtime delete to any CommandType. It removes a device's QUEUED rows of the
        /// given type, narrowed by subtype only when one is supplied. CommandType and
        /// CommandSubType must be non-null but may be empty, and both are upper-cased before
        /// comparison. Return codes follow the other delete methods.
        /// </summary>
        [WebMethod]        
        public int DeleteQueuedCommands (String UDID, String CommandType, String CommandSubType)
        {
            const String                            FIELD_UDID          = "UDID";
            const String                            FIELD_CMDTYPE       = "CommandType";
            const String                            FIELD_CMDSUBTYPE    = "CommandSubType";
            String                                  connString          = null;
            System.Data.SQLite.SQLiteConnection     conn                = null;
            System.Data.SQLite.SQLiteCommand        cmd                 = null;
            int                                     rowsAffected        = -1;
            int                                     retVal              = 0;

            Log(LogLevel.Trace, "IN DeleteQueuedCommands(String UDID, String CommandType, String CommandSubType).");

            if (!String.IsNullOrEmpty(UDID) && CommandType != null && CommandSubType != null)
            {
                Log(LogLevel.Trace, string.Format("DeleteQueuedCommands(UDID[{0}], CommandType[{1}], CommandSubType[{2}]).", UDID, CommandType, CommandSubType));

                connString = GetSQLiteConnectionString();
                if (connString == null)
                {
                    Log(LogLevel.Error, "DeleteQueuedCommands(): (ConnectionString == null).");
                    retVal = -1;
                }
                else
                {
                    try
                    {
                        conn                = new System.Data.SQLite.SQLiteConnection(connString);
                        conn.Open();

                        cmd                 = new SQLiteCommand();
                        cmd.Connection      = conn;

                        // An empty subtype selects the statement without the CommandSubType
                        // condition, so it deletes every QUEUED row of that type for the device.
                        // Example: ("dev1", "policy", "") removes all QUEUED POLICY rows of dev1,
                        // while ("dev1", "policy", "x") removes only those whose subtype is X.
                        if (String.IsNullOrEmpty(CommandSubType))
                        {
                            cmd.CommandText     = "DELETE FROM iOSCommand WHERE UDID=@udid AND Status = 'QUEUED' AND CommandType=@commandtype";
                        }
                        else
                        {
                            cmd.CommandText     = "DELETE FROM iOSCommand WHERE UDID=@udid AND Status = 'QUEUED' AND CommandType=@commandtype AND CommandSubType=@commandsubtype";                                                        
                        }
                        
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_UDID, UDID));
                        // Upper-casing the type means a caller passing "policy" matches rows
                        // stored as 'POLICY', the form the inventory and policy deletes also
                        // compare against.
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_CMDTYPE, CommandType.ToUpper()));
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_CMDSUBTYPE, CommandSubType.ToUpper()));
                        rowsAffected        = cmd.ExecuteNonQuery();
                        if (rowsAffected > 0)
                        {
                            retVal              = rowsAffected;
                        }
                        Log(LogLevel.Trace, "DeleteQueuedCommands(): Rows Deleted: {0}.", rowsAffected);

                        //
                        //  ERROR HANDLING (BEGIN)
                        //
                        //  Intent: To catch Any Error that may Occur
                        //  Resource: http://msdn2.microsoft.com/en-us/library/0yd65esw.aspx
                        //            http://msdn2.microsoft.com/en-US/library/system.data.sqlite.sqliteexception.aspx
                        //
                    }
                    catch(SQLiteException e)
                    {
                        LogException(LogLevel.Error, string.Format("DeleteQueuedCommands(UDID[{0}], CommandType[{1}], CommandSubType[{2}]) : SQLiteException.", UDID, CommandType, CommandSubType), e);
                        retVal = -2;
                    }
                    catch (Exception e)
                    {

                        LogException(LogLevel.Error, string.Format("DeleteQueuedCommands(UDID[{0}], CommandType[{1}], CommandSubType[{2}]) : Exception.", UDID, CommandType, CommandSubType), e);
                        retVal = -3;
                    }
                    finally
                    {
                        if (cmd != null)
                        {
                            cmd.Dispose();
                            cmd     = null;
                        }

                        if (conn != null)
                        {
                            conn.Close();
                            conn.Dispose();
                            conn    = null;
                        }
                    }
                    //
                    //  ERROR HANDLING (END)
                    //
                }
            }
            else
            {
                Log(LogLevel.Warn, string.Format("DeleteQueuedCommands(UDID[{0}], CommandType[{1}], CommandSubType[{2}]) : Null/Empty Parameter.", UDID, CommandType, CommandSubType));
                retVal = -1;                
            }

            return retVal;
        }
        

        /// <summary>
        /// Acknowledges one command and advances to the next in a single transaction. It deletes
        /// the row whose id is CommandId, picks the device's next QUEUED command by lowest Priority
        /// then oldest CreatedDateTime, marks it SENT with the current UTC time, and commits. It
        /// returns that command's text, or null for an empty UDID, a missing connection string, no
        /// queued command, or any failure. CommandId is not validated, and an id with no row
        /// deletes nothing, leaving the rest to behave like GetNextCommand.
        /// </summary>
        [WebMethod]        
        public String GetNextAndDeleteLastCommand (String UDID, String CommandId)
        {
            const String                            FIELD_UDID      = "UDID";
            const String                            FIELD_CMDID     = "CommandId";
            const String                            FIELD_CMD       = "Command";
            const String                            FIELD_CMDSTATUS = "Status";
            const String                            FIELD_STATUSDATETIME = "StatusDateTime";
            String                                  connString      = null;
            System.Data.SQLite.SQLiteConnection     conn            = null;
            System.Data.SQLite.SQLiteCommand        cmd             = null;
            System.Data.SQLite.SQLiteDataReader     reader          = null;
            System.Data.SQLite.SQLiteTransaction    trans           = null;
            int                                     delRowsAffected = -1;
            int                                     updRowsAffected = -1;
            // cmdId and cmdString stay null unless the SELECT returns a row, and the SENT update
            // runs only when both were read.
            String                                  cmdId           = null;
            String                                  cmdString       = null;
            

            Log(LogLevel.Trace, "IN GetNextCommand(String UDID).");

            if (!String.IsNullOrEmpty(UDID))
            {
                Log(LogLevel.Trace, string.Format("GetNextCommand(UDID[{0}]).", UDID));

                connString = GetSQLiteConnectionString();
                if (connString == null)
                {
                    Log(LogLevel.Error, "GetNextCommand(): (ConnectionString == null).");              
                }
                else
                {
                    try
                    {
                        conn                     = new System.Data.SQLite.SQLiteConnection(connString);
                        conn.Open();

                        // The delete, the selection and the SENT mark run inside this transaction
                        // and become visible together at Commit. If an exception skips Commit, the
                        // transaction ends uncommitted when the connection is closed in the
                        // finally block.
                        trans                    = conn.BeginTransaction();
                        
                        //
                        //  DELETE LAST QUEUED COMMAND
                        //
                        cmd                      = new SQLiteCommand();
                        cmd.Connection           = conn;
                        // The delete matches on CommandId alone, so it removes that row whatever
                        // its status, even when the row belongs to a device other than UDID.
                        cmd.CommandText          = "DELETE FROM iOSCommand WHERE CommandId=@cmdid";
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("cmdid", CommandId));
                        delRowsAffected          = cmd.ExecuteNonQuery();
                        Log(LogLevel.Trace, "DeleteCommand(): Rows Deleted: {0}.", delRowsAffected);
                        
                        // The delete command is disposed and cleared before the variable is
                        // reused, so the finally block only has the latest command to release.
                        if (cmd != null)
                        {
                            cmd.Dispose();
                            cmd     = null;
                        }


                        //
                        //  GET NEXT QUEUED COMMAND
                        //
                        cmd                  = new SQLiteCommand();
                        cmd.Connection       = conn;
                        // Only QUEUED rows qualify, and LIMIT 1 keeps the first by ascending
                        // Priority, then CreatedDateTime. Example: queued rows (Priority 5, 08:00)
                        // and (Priority 1, 09:00) give the 09:00 row, because the lower number
                        // wins before time is compared. Priority and CreatedDateTime are selected
                        // but never read.
                        cmd.CommandText      = "SELECT "+FIELD_CMDID+","+FIELD_CMD+",Priority,CreatedDateTime FROM iOSCommand WHERE "+FIELD_UDID+"=@udid AND "+FIELD_CMDSTATUS+"='QUEUED' ORDER BY Priority,CreatedDateTime LIMIT 1";
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_UDID, UDID));
                        reader               = cmd.ExecuteReader();

                        if(reader.HasRows)
                        {
                            if (reader.Read())
                            {
                                cmdId     = reader.GetString(0);
                                cmdString = reader.GetString(1);
                            }
                            Log(LogLevel.Trace, "GetNextCommand(): CommandID: [{0}].", cmdId);
                        }
                        else
                        {
                            Log(LogLevel.Trace, "GetNextCommand(): No Commands.");
                        }
                        
                        // The reader and its command are closed here rather than left to the
                        // finally block, so the select is finished before the update statement
                        // runs on the same connection.
                        if (reader != null)
                        {
                            reader.Close();
                            reader.Dispose();
                            reader  = null;
                        }

                        if (cmd != null)
                        {
                            cmd.Dispose();
                            cmd     = null;
                        }
                        
                        
                        //
                        //  UPDATE NEXT QUEUED COMMAND TO SENT STATUS
                        //
                        if (cmdString != null && cmdId != null)
                        {
                            // Marking the row SENT takes it out of the QUEUED set the SELECT draws
                            // from, so the next call returns a different command instead of
                            // handing out this one again.
                            cmd                 = new SQLiteCommand();
                            cmd.Connection      = conn;
                            cmd.CommandText     = "UPDATE iOSCommand SET "+FIELD_CMDSTATUS+"='SENT', "+FIELD_STATUSDATETIME+"=@statusdatetime WHERE "+FIELD_CMDID+"=@commandid";
                            cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_STATUSDATETIME, DateTime.UtcNow));
                            cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_CMDID, cmdId));
                            updRowsAffected     = cmd.ExecuteNonQuery();
                            Log(LogLevel.Trace, "GetNextCommand(): Status Updated: {0}", updRowsAffected);
                        }

                        if (trans != null)
                        {
                            trans.Commit();
                        }
                    
                        //
                        //  ERROR HANDLING (BEGIN)
                        //
                        //  Intent: To catch Any Error that may Occur
                        //  Resource: http://msdn2.microsoft.com/en-us/library/0yd65esw.aspx
                        //            http://msdn2.microsoft.com/en-US/library/system.data.sqlite.sqliteexception.aspx
                        //
                    }
                    catch(SQLiteException e)
                    {
                        LogException(LogLevel.Error, string.Format("GetNextCommand(UDID[{0}]) : SQLiteException.", UDID), e);
                    }
                    catch (Exception e)
                    {
                        LogException(LogLevel.Error, string.Format("GetNextCommand(UDID[{0}]) : Exception.", UDID), e);
                    }
                    finally
                    {
                        if (reader != null)
                        {
                            reader.Close();
                            reader.Dispose();
                            reader  = null;
                        }

                        if (cmd != null)
                        {
                            cmd.Dispose();
                            cmd     = null;
                        }

                        if (conn != null)
                        {
                            conn.Close();
                            conn.Dispose();
                            conn    = null;
                        }
                    }
                    //
                    //  ERROR HANDLING (END)
                    //
                }

                //
                //  RESULT ANALYSIS
                //
                if (updRowsAffected <= 0)
                {
                    // The command text is returned only when the SENT update changed a row. A
                    // failure after the SELECT, but before a successful update, therefore yields
                    // null even though the text was already read.
                    cmdString = null;
                }
            }
            else
            {
                Log(LogLevel.Warn, string.Format("GetNextCommand(UDID[{0}]) : Null/Empty Parameter.", UDID));
            }

            return cmdString;
        }

        /// <summary>
        /// Hands out a device's next QUEUED command without deleting anything. Within one
        /// transaction it selects the row with the lowest Priority, then the oldest
        /// CreatedDateTime, sets it to SENT with the current UTC time, and commits. The row stays
        /// in the table and leaves only through a delete method or through
        /// GetNextAndDeleteLastCommand with its id. It returns the command text, or null for an
        /// empty UDID, a missing connection string, an empty queue or any failure.
        /// </summary>
        [WebMethod]        
        public String GetNextCommand (String UDID)
        {
            const String                            FIELD_UDID      = "UDID";
            const String                            FIELD_CMDID     = "CommandId";
            const String                            FIELD_CMD       = "Command";
            const String                            FIELD_CMDSTATUS = "Status";
            const String                            FIELD_STATUSDATETIME = "StatusDateTime";
            String                                  connString      = null;
            System.Data.SQLite.SQLiteConnection     conn            = null;
            System.Data.SQLite.SQLiteCommand        cmd             = null;
            System.Data.SQLite.SQLiteDataReader     reader          = null;
            System.Data.SQLite.SQLiteTransaction    trans           = null;
            int                                     updRowsAffected = -1;
            String                                  cmdId           = null;
            String                                  cmdString       = null;
            

            Log(LogLevel.Trace, "IN GetNextCommand(String UDID).");

            if (!String.IsNullOrEmpty(UDID))
            {
                Log(LogLevel.Trace, string.Format("GetNextCommand(UDID[{0}]).", UDID));

                connString = GetSQLiteConnectionString();
                if (connString == null)
                {
                    Log(LogLevel.Error, "GetNextCommand(): (ConnectionString == null).");              
                }
                else
                {
                    try
                    {
                        conn                     = new System.Data.SQLite.SQLiteConnection(connString);
                        conn.Open();

                        // The transaction keeps the selection and the SENT mark together, so both
                        // are committed as one unit.
                        trans                    = conn.BeginTransaction();
                        
                        cmd                  = new SQLiteCommand();
                        cmd.Connection       = conn;
                        cmd.CommandText      = "SELECT "+FIELD_CMDID+","+FIELD_CMD+",Priority,CreatedDateTime FROM iOSCommand WHERE "+FIELD_UDID+"=@udid AND "+FIELD_CMDSTATUS+"='QUEUED' ORDER BY Priority,CreatedDateTime LIMIT 1";
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_UDID, UDID));
                        reader               = cmd.ExecuteReader();

                        if(reader.HasRows)
                        {
                            if (reader.Read())
                            {
                                cmdId     = reader.GetString(0);
                                cmdString = reader.GetString(1);
                            }
                            Log(LogLevel.Trace, "GetNextCommand(): CommandID: [{0}].", cmdId);
                        }
                        else
                        {
                            Log(LogLevel.Trace, "GetNextCommand(): No Commands.");
                        }
                        
                        // Released before the update, as in GetNextAndDeleteLastCommand, so the
                        // select is finished when the status change runs on the same connection.
                        if (reader != null)
                        {
                            reader.Close();
                            reader.Dispose();
                            reader  = null;
                        }

                        if (cmd != null)
                        {
                            cmd.Dispose();
                            cmd     = null;
                        }
                        
                        // Both values are set only when a QUEUED row existed; otherwise
                        // updRowsAffected stays -1 and the result check below clears the return
                        // value.
                        if (cmdString != null && cmdId != null)
                        {
                            cmd                 = new SQLiteCommand();
                            cmd.Connection      = conn;
                            cmd.CommandText     = "UPDATE iOSCommand SET "+FIELD_CMDSTATUS+"='SENT', "+FIELD_STATUSDATETIME+"=@statusdatetime WHERE "+FIELD_CMDID+"=@commandid";
                            cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_STATUSDATETIME, DateTime.UtcNow));
                            cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_CMDID, cmdId));
                            updRowsAffected     = cmd.ExecuteNonQuery();
                            Log(LogLevel.Trace, "GetNextCommand(): Status Updated: {0}", updRowsAffected);
                        }

                        if (trans != null)
                        {
                            trans.Commit();
                        }
                    
                        //
                        //  ERROR HANDLING (BEGIN)
                        //
                        //  Intent: To catch Any Error that may Occur
                        //  Resource: http://msdn2.microsoft.com/en-us/library/0yd65esw.aspx
                        //            http://msdn2.microsoft.com/en-US/library/system.data.sqlite.sqliteexception.aspx
                        //
                    }
                    catch(SQLiteException e)
                    {
                        LogException(LogLevel.Error, string.Format("GetNextCommand(UDID[{0}]) : SQLiteException.", UDID), e);
                    }
                    catch (Exception e)
                    {

                        LogException(LogLevel.Error, string.Format("GetNextCommand(UDID[{0}]) : Exception.", UDID), e);
                    }
                    finally
                    {
                        if (reader != null)
                        {
                            reader.Close();
                            reader.Dispose();
                            reader  = null;
                        }

                        if (cmd != null)
                        {
                            cmd.Dispose();
                            cmd     = null;
                        }

                        if (conn != null)
                        {
                            conn.Close();
                            conn.Dispose();
                            conn    = null;
                        }
                    }
                    //
                    //  ERROR HANDLING (END)
                    //
                }

                //
                //  RESULT ANALYSIS
                //
                if (updRowsAffected <= 0)
                {
                    // Same result rule as in GetNextAndDeleteLastCommand: without a successful
                    // status update, the text read from the row is discarded and null is returned.
                    cmdString = null;
                }
            }
            else
            {
                Log(LogLevel.Warn, string.Format("GetNextCommand(UDID[{0}]) : Null/Empty Parameter.", UDID));
            }

            return cmdString;
        }

        /// <summary>
        /// Sets the Status of one command to the given text upper-cased and stamps StatusDateTime
        /// with the current UTC time. Any status text is accepted, including an empty string; only
        /// null is refused. It returns the count of updated rows, 0 when no row has the id, and -1
        /// for a null or empty id, a null status or a missing connection string. It returns -2 for
        /// a SQLiteException and -3 for any other exception.
        /// </summary>
        [WebMethod]        
        public int UpdateStatus (String CommandId, String Status)
        {
            const String                            FIELD_CMDID     = "CommandId";
            const String                            FIELD_CMDSTATUS = "Status";
            const String                            FIELD_STATUSDATETIME = "StatusDateTime";
            String                                  connString      = null;
            System.Data.SQLite.SQLiteConnection     conn            = null;
            System.Data.SQLite.SQLiteCommand        cmd             = null;
            int                                     rowsAffected    = -1;
            int                                     retVal          = 0;


            logger.Trace("IN UpdateStatus(String CommandId, String Status).");

            if (!String.IsNullOrEmpty(CommandId) && Status != null)
            {
                Log(LogLevel.Trace, string.Format("UpdateStatus(CmdId[{0}], Status[{1}]).", CommandId, Status));

                connString = GetSQLiteConnectionString();
                if (connString == null)
                {
                    logger.Error("UpdateStatus(): (ConnectionString == null).");
                    retVal = -1;
                }
                else
                {
                    try
                    {
                        conn                 = new System.Data.SQLite.SQLiteConnection(connString);
                        conn.Open();

                        cmd                  = new SQLiteCommand();
                        cmd.Connection       = conn;
                        // The table is spelled IOSCommand here; SQLite matches table names without
                        // regard to case, so this addresses the same iOSCommand table the other
                        // methods use.
                        cmd.CommandText      = "UPDATE IOSCommand SET "+FIELD_CMDSTATUS+"=@status, "+FIELD_STATUSDATETIME+"=@statusdatetime WHERE "+FIELD_CMDID+"=@commandid";
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_CMDID, CommandId));
                        // Upper-casing stores statuses in the form the other queries compare
                        // against: UpdateStatus(id, "queued") stores QUEUED, which puts the row
                        // back into the set the next-command methods select from.
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_CMDSTATUS, Status.ToUpper()));
                        cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter(FIELD_STATUSDATETIME, DateTime.UtcNow));
                        rowsAffected         = cmd.ExecuteNonQuery();
                        if (rowsAffected > 0)
                        {
                            retVal               = rowsAffected;
                        }
                        Log(LogLevel.Trace, "UpdateStatus(): {0} commands updated.", rowsAffected);

                        //
                        //  ERROR HANDLING (BEGIN)
                        //
                        //  Intent: To catch Any Error that may Occur
                        //  Resource: http://msdn2.microsoft.com/en-us/library/0yd65esw.aspx
                        //            http://msdn2.microsoft.com/en-US/library/system.data.sqlite.sqliteexception.aspx
                        //
                    }
                    catch (SQLiteException e)
                    {
                        LogException(LogLevel.Error, string.Format("UpdateStatus(CmdId[{0}], Status[{1}]) : SQLiteException.", CommandId, Status), e);
                        retVal = -2;
                    }
                    catch (Exception e)
                    {
                        LogException(LogLevel.Error, string.Format("UpdateStatus(CmdId[{0}], Status[{1}]) : Exception.", CommandId, Status), e);
                        retVal = -3;
                    }
                    finally
                    {
                        if (cmd != null)
                        {
                            cmd.Dispose();
                            cmd     = null;
                        }

                        if (conn != null)
                        {
                            conn.Close();
                            conn.Dispose();
                            conn    = null;
                        }
                    }
                    //
                    //  ERROR HANDLING (END)
                    //
                }                
            }
            else
            {
                Log(LogLevel.Warn, string.Format("UpdateStatus(CmdId[{0}], Status[{1}]) : Null/Empty Parameter.", CommandId, Status));
                retVal = -1;                
            }

            return retVal;
        }

        /// <summary>
        /// Looks up the connection string under the same application-settings key the constructor
        /// reads. It returns null when the key is absent or when reading the configuration throws.
        /// Every web method treats null as the signal to skip database work and report its own
        /// failure value.
        /// </summary>
        public String GetSQLiteConnectionString ()
        {
            String retVal = null;

            try
            {
                retVal = ConfigurationManager.AppSettings["iOSCommand-SQLite-ConnectionString"];
            }
            catch(ConfigurationErrorsException e)
            {
                LogException(LogLevel.Error, string.Format("GetSQLiteConnectionString() : ConfigurationErrorsException."), e);
            }
            catch (Exception e)
            {
                LogException(LogLevel.Error, string.Format("GetSQLiteConnectionString() : Exception."), e);
            }
            finally
            {
                // Testing in finally covers the normal path where the key is simply missing as
                // well as both exception paths, so a configuration exception produces two log
                // entries.
                if (retVal == null)
                {
                    Log(LogLevel.Error, "GetSQLiteConnectionString() : ConfigurationManager.AppSettings['iOSCommand-SQLite-ConnectionString'] was not found in WebConfig.");
                }
            }
            return retVal;
        }
        
        /// <summary>
        /// Thin wrapper over the logger field that does nothing when the field is null; message and
        /// args are passed on to NLog, which fills the {0} placeholders the callers use.
        /// </summary>
        public void Log (LogLevel level, String message, params Object[] args)
        {
            if (logger != null)
            {
                logger.Log(level, message, args);
            }
        }

        /// <summary>
        /// Exception counterpart of Log with the same null guard; callers build the message with
        /// string.Format before passing it, and the exception itself is handed to NLog separately.
        /// </summary>
        public void LogException (LogLevel level, String message, Exception exception)
        {
            if (logger != null)
            {
                logger.LogException(level, message, exception);
            }
        }
    }
}
