/*
 * Exposes a COM-visible API for tasks, task machines, scripts, heal events and inventory lookups.
 * Each call reaches the database through the shared CyviViaDatabase from Get(), or through a
 * short-lived GetFresh() connection disposed by a using block. Most calls catch their own
 * exceptions and report failure as false, -1, 0 or an empty result, with ProcessException storing
 * the message in _sLastException and the code in _lastError. Enumerations follow a
 * FindFirst/FindNext pattern. FindFirst loads a DataTable into one of the ThreadTable holder
 * fields, and each FindNext returns one row until IsEnd, releasing the holder when it is exhausted
 * or when a call fails. Machine writes go through the nested MachineDataClass, which fills the
 * Computer, NetworkSoftware, Tcp and BoundAdapter tables in that order.
 */
namespace CyviVia.ManagementSuite.Database
{
    #region Usings

    using System;
    using System.Data;
    using System.Data.Common;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;

    using System.Collections;
    using Microsoft.Win32;

    using System.Globalization;

    using CyviVia.ManagementSuite.Diagnostics;

    #endregion

    /// <summary>
    /// Managed implementation of <c>ITaskApi</c>.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("15953818-9FB7-4d2d-8CE7-B58F7C99AC58")]
    public class TaskApi : ITaskApi
    {
        /// <summary>
        /// Placeholder device id. FindObjidViaMachineData leaves DeviceId out of its match when the
        /// machine carries this value, so such machines are matched only by name, MAC, host name or
        /// IP.
        /// </summary>
        public const string UNASSIGNED_DEVICE_ID = "Unassigned";
        /// <summary>
        /// FindObjidViaMachineDataEx compares szInventoryServer with this marker, ignoring case.
        /// Together with USER_ADDED, it is the only inventory-server value that lets the Ex method
        /// write the machine when create is set.
        /// </summary>
        public const string CBA_DISCOVERED = "CBA Discovered";
        /// <summary>
        /// Second inventory-server marker accepted by FindObjidViaMachineDataEx. Any other value
        /// makes that method a lookup only, even when create is true.
        /// </summary>
        public const string USER_ADDED = "User Added";

        public TaskApi()
        {
        }

        /// <summary>
        /// Holds only exp.Message from the last ProcessException call, and GetLastException hands
        /// it out. Nothing clears it on success, so it can describe an earlier failed call.
        /// </summary>
        string _sLastException;
        /// <summary>
        /// Written by ProcessException (TASKAPI_EXCEPTION), SetLastError and the database-access
        /// checks in InnerModifyTask. FindFirstReadyTaskEx is the only caller that resets it to
        /// NO_ERROR before working, so for other methods a stale value can survive a later success.
        /// </summary>
        TASKAPI_ERROR _lastError;

        // For tables needing enumeration
        ThreadTable _taskConfigurationTable = new ThreadTable();
        /// <summary>
        /// Holds the rows for FindFirstTaskForHandHeldMachine and FindNextTaskForHandHeldMachine.
        /// The configuration holder above serves FindFirstTaskConfiguration and
        /// FindNextTaskConfiguration in the same way: FindFirst assigns Table, and FindNext walks
        /// it with IsEnd and GetNextRow.
        /// </summary>
        ThreadTable _taskMobileConfigurationTable = new ThreadTable();
        /// <summary>
        /// Task rows for the current console user, loaded by FindFirstTask and consumed by
        /// FindNextTask.
        /// </summary>
        ThreadTable _taskTable = new ThreadTable();
        /// <summary>
        /// Rows from Tasks.Task.GetScriptTasks, consumed by FindNextScriptTask.
        /// </summary>
        ThreadTable _scriptTaskTable = new ThreadTable();
        /// <summary>
        /// Wraps a TaskMachineEnum that can be opened by task id or by raw SQL text. The
        /// task-machine enumeration, the sleepable-machine enumeration and SetTaskAllMachinesStatus
        /// all read through this one holder and all advance with FindNextTaskMachine.
        /// </summary>
        ThreadEnumTaskMachines _taskMachineEnum = new ThreadEnumTaskMachines();
        /// <summary>
        /// Task ids of incomplete script tasks for one computer. InnerFindFirstIncompleteScriptTask
        /// fills it, and the DOS, WinPE and Linux PE searches walk it with
        /// FindNextIncompleteScriptTask.
        /// </summary>
        ThreadTable _taskIds = new ThreadTable();
        /// <summary>
        /// Rows of machines flagged as subnet domain reps, read by FindNextMCRepMachine.
        /// </summary>
        ThreadTable _MCRepsTable = new ThreadTable();
        /// <summary>
        /// Bound adapter rows for one computer, read by FindNextBoundAdapterAddress.
        /// </summary>
        ThreadTable _boundAadapterTab = new ThreadTable();
        /// <summary>
        /// Every LD_TASK row's QUERY_IDN and QUERY_TYPE, in task id order, for the query and
        /// targeted-query enumerations.
        /// </summary>
        ThreadTable _queryTable = new ThreadTable();
        /// <summary>
        /// Targeted users for one task, filled and read while holding the monitor on this instance.
        /// </summary>
        ThreadTable _tgUserTable = new ThreadTable();
        /// <summary>
        /// Targeted machines for one task, ordered by computer id.
        /// </summary>
        ThreadTable _tgMachineTable = new ThreadTable();

        /// <summary>
        /// Calls CyviViaDatabase.Get() on every access instead of caching a reference. Methods that
        /// use this property and methods that call Get() directly therefore work against the same
        /// shared database.
        /// </summary>
        private CyviViaDatabase Database { get { return CyviViaDatabase.Get(); } }

        /// <summary>
        /// Counts the task's LD_TASK_MACHINE rows whose MAC_STATUS is FAILED or FAILED_DONTRETRY,
        /// and answers true for any count above zero. Unlike most methods here it has no catch, so
        /// database errors reach the caller.
        /// </summary>
        [MTAThread]
        public bool DoesTaskHaveFailedMachines(int taskId)
        {
        
            return CyviViaDatabase.Get().ExecuteScalarP("SELECT COUNT(*) FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ? AND ( MAC_STATUS = ? or MAC_STATUS = ?)", taskId, (int)MACSTATUS.FAILED, (int)MACSTATUS.FAILED_DONTRETRY) > 0;
        }

        #region Machine APIs

        /// <summary>
        /// Resolves the machine's computer id first and then writes it. When no match is found,
        /// FindObjidViaMachineData leaves -1, so Update inserts a new Computer row rather than
        /// updating one.
        /// </summary>
        [MTAThread]
        public int UpdateMachineInDb(MACHINE_DATA macData)
        {
            int objId;
            // The bool result is ignored: only the objId value matters, and a non-positive id is
            // what makes UpdateComputerTable insert.
            FindObjidViaMachineData(macData, out objId);
            macData.objid = objId;
            MachineDataClass machine = new MachineDataClass(macData);
            // Returns the computer id written, or 0 when any step of MachineDataClass.Update
            // fails.
            return machine.Update(this.Database);
        }

        /// <summary>
        /// Same as the overload below, using the shared database.
        /// </summary>
        [MTAThread]
        public int InsertOrUpdateMachineInDb(MACHINE_DATA macData)
        {
            return InsertOrUpdateMachineInDb(CyviViaDatabase.Get(), macData);
        }

        /// <summary>
        /// Identifies the machine only by MAC address plus display name, unlike UpdateMachineInDb,
        /// which matches on any single identifier. Then it inserts or updates through
        /// MachineDataClass against the given database.
        /// </summary>
        [MTAThread]
        public int InsertOrUpdateMachineInDb(CyviViaDatabase database, MACHINE_DATA macData)
        {
            int objId;
            // The name passed is szDisplayName, and the query compares it with
            // Computer.DisplayName, so both must match the same computer for an update instead of
            // an insert.
            FindObjidViaMACAddressAndName(database, macData.szMACAddress, macData.szDisplayName, out objId);
            macData.objid = objId;
            MachineDataClass machine = new MachineDataClass(macData);
            return machine.Update(database);
        }

        [MTAThread]
        public bool FindObjidViaMachineData(MACHINE_DATA macData, out int objId)
        {
            // Starts at -1 so callers see -1 when no identifiers are supplied, when nothing
            // matches, or when an exception is caught.
            objId = -1;

            try
            {
                // The wrapper's properties turn empty strings into null and pad the IP address, so
                // AppendMatch can skip every field that was not supplied.
                MachineDataClass machine = new MachineDataClass(macData);

                // Each table gets its own WHERE fragment and value list. Inside a table the
                // fragments are ORed, and the tables are UNIONed, so a match on any single
                // identifier selects a computer.
                StringBuilder computerWhere = new StringBuilder();
                ArrayList computerValues = new ArrayList();

                // NOTE: we want to avoid any logic that could generate a NULL useData select here,
                // because that doesn't get indexed by Oracle
                if (machine.DeviceId != UNASSIGNED_DEVICE_ID)
                {
                    AppendMatch(computerWhere, computerValues, "DeviceId", machine.DeviceId);
                }

                AppendMatch(computerWhere, computerValues, "DeviceName", machine.DeviceName);
                AppendMatch(computerWhere, computerValues, "DisplayName", machine.DisplayName);

                // The MAC address is checked in two tables, BoundAdapter.PhysAddress and
                // NetworkSoftware.NicAddress, so the same value is added to two value lists and
                // appears twice in the final parameters.
                StringBuilder boundAdapterWhere = new StringBuilder();
                ArrayList boundAdapterValues = new ArrayList();
                AppendMatch(boundAdapterWhere, boundAdapterValues, "PhysAddress", machine.MacAddress);

                StringBuilder networkSoftwareWhere = new StringBuilder();
                ArrayList networkSoftwareValues = new ArrayList();
                AppendMatch(networkSoftwareWhere, networkSoftwareValues, "NicAddress", machine.MacAddress);

                StringBuilder tcpWhere = new StringBuilder();
                ArrayList tcpValues = new ArrayList();
                // Tcp is matched on HostName or on the padded Address, since IpAddress returns the
                // padded form of szIP.
                AppendMatch(tcpWhere, tcpValues, "HostName", machine.HostName);
                AppendMatch(tcpWhere, tcpValues, "Address", machine.IpAddress);

                // The order of the AppendSelect calls fixes the order of both the SELECTs and the
                // parameters, so the values stay aligned with the ? placeholders. Example: with
                // only DeviceName and MAC set, the Computer, BoundAdapter and NetworkSoftware
                // selects each carry one placeholder, and their values follow in that order.
                StringBuilder sql = new StringBuilder();
                ArrayList parameters = new ArrayList();
                AppendSelect(sql, parameters, "Computer", computerWhere, computerValues);
                AppendSelect(sql, parameters, "BoundAdapter", boundAdapterWhere, boundAdapterValues);
                AppendSelect(sql, parameters, "NetworkSoftware", networkSoftwareWhere, networkSoftwareValues);
                AppendSelect(sql, parameters, "Tcp", tcpWhere, tcpValues);

                // No identifier produced any criteria, so no query is sent and objId stays -1.
                if (sql.Length == 0)
                {
                    return false;
                }

                // Only the single value ExecuteScalarP yields is used, even if the UNION matches
                // several computers.
                objId = System.Convert.ToInt32(CyviViaDatabase.Get().ExecuteScalarP(sql.ToString(), parameters.ToArray()));

                // Success means a positive computer id.
                return (objId > 0);
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// Appends "column = ?" and its value to a growing OR list, joining with " OR " after the
        /// first entry. Example: DeviceName "PC1" then DisplayName "Desk" gives "DeviceName = ? OR
        /// DisplayName = ?" with values ["PC1", "Desk"]. The column name goes into the SQL as text,
        /// so callers pass only fixed column names.
        /// </summary>
        private static void AppendMatch(StringBuilder where, ArrayList values, string column, string value)
        {
            // Null or empty values add nothing, so the SQL never compares a column with NULL or
            // with an empty string.
            if (value == null || value.Length == 0)
            {
                return;
            }

            if (where.Length > 0)
            {
                where.Append(" OR ");
            }

            where.AppendFormat("{0} = ?", column);
            // The value is appended in the same step as its placeholder, so the list order always
            // matches the fragment order.
            values.Add(value);
        }

        /// <summary>
        /// Adds "SELECT Computer_Idn FROM table WHERE fragment" to the UNION, with " UNION "
        /// between selects, and appends that table's values after the values of earlier tables. A
        /// table with an empty fragment contributes neither SQL nor parameters.
        /// </summary>
        private static void AppendSelect(StringBuilder sql, ArrayList parameters, string table, StringBuilder where, ArrayList values)
        {
            if (where.Length == 0)
            {
                return;
            }

            if (sql.Length > 0)
            {
                sql.Append(" UNION ");
            }

            // The fragment is inserted without parentheses. Since each select stands alone in the
            // UNION, its ORs cannot mix with another table's conditions.
            sql.AppendFormat("SELECT Computer_Idn FROM {0} WHERE {1}", table, where);
            parameters.AddRange(values);
        }

        /// <summary>
        /// Finds a computer whose bound adapter or network software row carries the given MAC, and
        /// answers true when a positive id comes back. Failures are recorded and return false with
        /// objId -1.
        /// </summary>
        [MTAThread]
        public bool FindObjidViaMACAddress(String macAddress, out int objId)
        {
            objId = -1;

            try
            {
                // Join the resulting tables
                String sSql = "SELECT Computer_Idn FROM BoundAdapter WHERE PhysAddress = ? UNION SELECT Computer_Idn FROM NetworkSoftware WHERE NicAddress = ?";

                // The same MAC is added twice because the UNION has one placeholder in each half.
                ArrayList arrayList = new ArrayList();
                arrayList.Add(macAddress);
                arrayList.Add(macAddress);

                objId = System.Convert.ToInt32(CyviViaDatabase.Get().ExecuteScalarStringParameters(sSql, 0, arrayList));

                return (objId > 0);
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// Shared-database overload of the MAC-and-display-name lookup below.
        /// </summary>
        [MTAThread]
        public bool FindObjidViaMACAddressAndName(String macAddress, String deviceName, out int objId)
        {
            return FindObjidViaMACAddressAndName(CyviViaDatabase.Get(), macAddress, deviceName, out objId);
        }
       
        /// <summary>
        /// A computer qualifies only when its DisplayName equals deviceName and one of its
        /// BoundAdapter or NetworkSoftware rows carries the MAC. The parameters are ordered name,
        /// MAC, MAC to match the placeholders.
        /// </summary>
        [MTAThread]
        public bool FindObjidViaMACAddressAndName(CyviViaDatabase database, String macAddress, String deviceName, out int objId)
        {
            objId = -1;

            try
            {
                // Join the resulting tables
                String sSql = "SELECT Computer_Idn FROM Computer WHERE DisplayName=? and Computer_Idn in (SELECT Computer_Idn FROM BoundAdapter WHERE PhysAddress = ? UNION SELECT Computer_Idn FROM NetworkSoftware WHERE NicAddress = ?)";
                objId = System.Convert.ToInt32(database.ExecuteScalarP(sSql, deviceName, macAddress, macAddress));
                return (objId > 0);
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// Writes the machine and reports true whenever Update does not throw. Update catches its
        /// own errors and returns 0, so a failed write can come back as true with objId 0.
        /// </summary>
        private bool UpdateViaMachineData(MachineDataClass machData, out int objId)
        {
            objId = -1;

            try
            {
                objId = machData.Update(this.Database);
                return true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// Looks up the machine by any identifier. When create is set and szInventoryServer is one
        /// of the two marker constants, it also writes the machine, inserting it when the lookup
        /// found nothing.
        /// </summary>
        [MTAThread]
        public bool FindObjidViaMachineDataEx(MACHINE_DATA macData, out int objId, bool create)
        {
            objId = -1;
            // Holds the lookup's found or not-found result, which is returned unless the write
            // branch runs.
            bool create_machine = false;

            try
            {
                create_machine = FindObjidViaMachineData(macData, out objId);

                if (create)
                {
                    // The comparison ignores case, so "user added" also qualifies.
                    if ((String.Compare(macData.szInventoryServer, CBA_DISCOVERED, true) == 0) || (String.Compare(macData.szInventoryServer, USER_ADDED, true) == 0))
                    {
                        // Feeds the looked-up id, possibly -1, into the machine data so Update
                        // chooses update or insert. The method then returns the write's result
                        // rather than the lookup's.
                        macData.objid = objId;
                        return UpdateViaMachineData(new MachineDataClass(macData), out objId);
                    }

                }

                return create_machine;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }

        }

        /// <summary>
        /// Converts one joined task-machine row, returning false with an empty MACHINE_DATA for a
        /// null row or a conversion error. Errors are recorded through ProcessException, unlike the
        /// static GetTaskMachineDataFromRow.
        /// </summary>
        private bool GetTaskMachineDataTurboOnlyFromRow(DataRow row, out MACHINE_DATA macData)
        {
            macData = new MACHINE_DATA();

            if (row == null)
            {
                return false;
            }

            try
            {
                macData = Tasks.TaskMachine.GetTaskMachineData(row);
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }

            return true;

        }

        /// <summary>
        /// Reads one task-machine row joined only to Computer. This variant has no network columns,
        /// so a computer without Tcp or NetworkSoftware rows is still found, unlike
        /// InnerGetTaskMachineData.
        /// </summary>
        [MTAThread]
        public bool GetTaskMachineDataTurboOnly(int taskid, int objid, out MACHINE_DATA macData)
        {
            macData = new MACHINE_DATA();

            try
            {
                string sql = "select L.LD_TASK_IDN, " +
                                "L.COMPUTER_IDN, " +
                                "L.MAC_STATUS, " +
                                "L.MAC_RETCODE, " +
                                "L.MAC_WOKE_UP, " +
                                "C.DEVICEID, " +
                                "C.DISPLAYNAME, " +
                                "C.DEVICENAME, " +
                                "C.TYPE, " +
                                "C.LOGINNAME, " +
                                "C.INVENTORYSERVER, " +
                    			"L.CUSTOM_MESSAGE " +
                                "from LD_TASK_MACHINE L, Computer C " +
                                "where L.COMPUTER_IDN = C.COMPUTER_IDN " +
                                "and L.LD_TASK_IDN = ? " +
                                "and L.COMPUTER_IDN = ?";

                DataRow row = this.Database.ExecuteRowP(sql, taskid, objid);

                // A missing row reaches the helper as null, which turns it into false.
                return GetTaskMachineDataTurboOnlyFromRow(row, out macData);
            }
            catch (System.Exception e)
            {
                macData = new MACHINE_DATA();
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// Reports true whenever the schedule lookup does not throw. Whether a snapin was actually
        /// found has to be judged from the returned data.
        /// </summary>
        internal bool InnerFindSnapinWithExeId(CyviViaDatabase myDb, int exeId, out SNAPIN_DATA snapinData)
        {
            snapinData = new SNAPIN_DATA();

            try
            {
                Tasks.Schedule.FindSnapinWithExeId(myDb, exeId, out snapinData);
                return true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }
        }

        [MTAThread]
        public bool FindSnapinWithExeId(int exeId, out SNAPIN_DATA snapinData)
        {
            return InnerFindSnapinWithExeId(this.Database, exeId, out snapinData);
        }

        /// <summary>
        /// Puts every computer of task nTId into the PXE-status table with the status "Out". The
        /// insert runs first and adds rows only for computers that have none. The update then sets
        /// the status on all of the task's computers, so without the insert, new computers would be
        /// missed. Example: task computers 5 and 7, where only 5 already has a row; the insert adds
        /// 7 and the update marks both.
        /// </summary>
        public static bool ResetPXEHoldingQueueForTask(CyviViaDatabase database, int nTId)
        {
            const string invalidPxeStatus = "Out";
            const string insertSql = "insert into CyviVia (Computer_Idn) select Computer_Idn from LD_TASK_MACHINE where LD_TASK_IDN = ? and Computer_Idn not in (select Computer_Idn from CyviVia)";
            const string updateSql = "update CyviVia set PXEStatus = ? where Computer_Idn in (select COMPUTER_IDN From LD_TASK_MACHINE where LD_TASK_IDN = ?)";

            try
            {
                database.ExecuteNonQueryP(insertSql, nTId);
                database.ExecuteNonQueryP(updateSql, invalidPxeStatus, nTId);
                return true;
            }
            catch (System.Exception e)
            {
                // A static method has no instance error state, so failures go only to the rolling
                // log and the caller gets false.
                RollingLog.Log("Exception processing task : " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Looks up a snapin by name while holding the monitor on this instance, so calls on the
        /// same instance run one at a time. It reports success only when the returned data has a
        /// positive exeid.
        /// </summary>
        [MTAThread]
        public bool FindSnapin(String snapinName, out SNAPIN_DATA snapinData)
        {
            bool retVal = false;
            snapinData = new SNAPIN_DATA();

            try
            {
                System.Threading.Monitor.Enter(this);

                SNAPIN_DATA sd = Tasks.Schedule.FindSnapin(CyviViaDatabase.Get(), snapinName);

                if (0 < sd.exeid)
                {
                    snapinData = sd;
                    retVal = true;
                }
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                retVal = false;
            }
            finally
            {
                // The lock is released in finally, so it is released even when the lookup throws.
                System.Threading.Monitor.Exit(this);
            }

            return retVal;
        }

        [MTAThread]
        public bool RegisterTaskSnapin(String szSnapinName, String szExeUNC, string szClsID)
        {
            return true;
        }

        /// <summary>
        /// Returns the maximum of a column. Table and column names cannot be bound as parameters,
        /// so both are checked by IsSqlIdentifier and then formatted into the SQL. Example:
        /// "Computer" and "Computer_Idn" give "select max (Computer_Idn) from Computer". Invalid
        /// names throw ArgumentException, and database errors are not caught.
        /// </summary>
        [MTAThread]
        public int GetColumnMax(String szTable, String szColumn)
        {

            CyviViaDatabase database = CyviViaDatabase.Get();

            if (!IsSqlIdentifier(szTable) || !IsSqlIdentifier(szColumn))
            {
                throw new ArgumentException("Invalid table or column name.");
            }

            string SQL_SELL = "select max ({0}) from {1}";
            string sql = String.Format(SQL_SELL, szColumn, szTable);

            return database.ExecuteScalar(sql);
        }

        /// <summary>
        /// Accepts a non-empty name made only of letters, digits, '_' and '.'. Example:
        /// "dbo.Computer" passes, while "Computer;" and "Computer Name" fail. Char.IsLetterOrDigit
        /// also accepts non-ASCII letters.
        /// </summary>
        private static bool IsSqlIdentifier(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                return false;
            }

            foreach (char c in name)
            {
                if (!Char.IsLetterOrDigit(c) && c != '_' && c != '.')
                {
                    return false;
                }
            }

            return true;
        }

        [MTAThread]
        public bool UnregisterTaskSnapin(String szSnapinName)
        {
            return true;
        }

        /// <summary>
        /// Adds a task configuration and returns its new id, or -1 when an exception is recorded.
        /// </summary>
        [MTAThread]
        public int AddTaskConfiguration(TASK_CFG_DATA cfgData)
        {
            int cfgId = -1;

            try
            {
                CyviViaDatabase database = CyviViaDatabase.Get();
                cfgId = Tasks.TaskConfiguration.AddTaskConfiguration(database, cfgData);
            }
            catch (System.Exception e)
            {
                ProcessException(e);
            }

            return cfgId;
        }

        /// <summary>
        /// Returns true when the modify call does not throw.
        /// </summary>
        [MTAThread]
        public bool ModifyTaskConfiguration(TASK_CFG_DATA cfgData)
        {
            try
            {
                CyviViaDatabase database = CyviViaDatabase.Get();
                Tasks.TaskConfiguration.ModifyTaskConfiguration(database, cfgData);
                return true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }
        }

        #endregion

        #region Event APIs
        /// <summary>
        /// Inserts one heal event on a fresh connection, which the using block disposes when done.
        /// The column list and the value list must stay in the same order: object, package, event
        /// code, converted event time, command line, system error. Returns the new row id, or -1 on
        /// any failure.
        /// </summary>
        [MTAThread]
        public int AddEvent(int objId, int pkgId, EVENT_HEAL eventData)
        {
            int eventId;
            try
            {
                using (CyviViaDatabase localDatabase = CyviViaDatabase.GetFresh())
                {
                    int systemError = System.Convert.ToInt32(eventData.systemError);
                    // eventTime is passed through Database.TimeTToDateTime before insertion.
                    // DoesEventExist applies the same conversion, so the stored and searched
                    // values agree.
                    eventId = localDatabase.ExecuteInsertP("eswd_heal_events",
                                                        new[]{"OBJECT_IDN","ESWD_PACKAGE_ID","EVENT_CODE","EVENT_TIME","COMMAND_LINE","SYSTEM_ERROR"},
                                                        objId, pkgId, System.Convert.ToInt32(eventData.eventCode), CyviVia.ManagementSuite.Database.Database.TimeTToDateTime(eventData.eventTime), eventData.szCommandLine, systemError );
                }
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                eventId = -1;
            }

            return eventId;
        }

        /// <summary>
        /// Checks for an existing heal event with the same object, package, code and time, so
        /// callers can avoid inserting duplicates. A lookup failure also returns false, and only
        /// _lastError tells it apart from "not found".
        /// </summary>
        [MTAThread]
        public bool DoesEventExist(int objectIdn, int pkgId, int eventCode, int eventTime)
        {
            try
            {
                // Prevent duplicates for heal events
                using (CyviViaDatabase localDatabase = CyviViaDatabase.GetFresh())
                {
                    // The time goes through the same TimeTToDateTime conversion as AddEvent and is
                    // then passed through PrepDateTime with this connection's IsOracle and
                    // IsUnicode flags before being bound.
                    DataRow row = localDatabase.ExecuteRowP("SELECT * FROM eswd_heal_events WHERE object_idn = ? and eswd_package_id = ? and event_code = ? and event_time = ?",
                                                    objectIdn, pkgId, eventCode,
                    CyviVia.ManagementSuite.Database.Database.PrepDateTime(CyviVia.ManagementSuite.Database.Database.TimeTToDateTime(eventTime), localDatabase.IsOracle, localDatabase.IsUnicode));
                    if (row != null)
                    {
                        return true;
                    }
                }
            }
            catch (System.Exception e)
            {
                ProcessException(e);
            }

            return false;
        }

        /// <summary>
        /// Deletes heal events with EVENT_TIME strictly earlier than midnight at the start of the
        /// given date, so events on that day are kept. An impossible date such as month 13 makes
        /// the DateTime constructor throw, which is recorded and returns false.
        /// </summary>
        [MTAThread]
        public bool PurgeEvents(int month, int day, int year)
        {
            try
            {
                CyviViaDatabase database = CyviViaDatabase.Get();
                DateTime purgeDate = new DateTime(year, month, day);
                string dateValue;

                if (database.IsOracle)
                {
                    dateValue = String.Format("TO_DATE('{0}', 'YYYY-MM-DD HH24:MI:SS')", purgeDate.ToString("yyyy'-'MM'-'dd' 'HH':'mm':'ss"));
                }
                else
                {
                    dateValue = String.Format("{{ts '{0}'}}", purgeDate.ToString("yyyy'-'MM'-'dd' 'HH':'mm':'ss"));
                }

                string sql = "delete from eswd_heal_events where EVENT_TIME < ?";
                // The cutoff is bound as a DateTime parameter, so the statement is the same on
                // every database type.
                database.ExecuteNonQueryP(sql, purgeDate);
                return true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// Inserts a package name and source and returns the new id. The bare catch returns -1
        /// without calling ProcessException, so the last-error fields are not updated on failure.
        /// </summary>
        [MTAThread]
        public int AddPackage(string szPkgName, string szPkgSource)
        {
            try
            {
                CyviViaDatabase database = CyviViaDatabase.Get();
                return database.ExecuteInsertP("ESWD_PACKAGES", new string[] { "NAME", "SOURCE" }, szPkgName, szPkgSource);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Returns the id of the package with exactly this name and source, or 0 when the query
        /// throws. What a missing row returns depends on ExecuteScalarP.
        /// </summary>
        [MTAThread]
        public int FindPackage(string szPkgName, string szPkgSource)
        {
            try
            {
                using (CyviViaDatabase localDatabase = CyviViaDatabase.GetFresh())
                {
                    string sql = "select ESWD_PACKAGES_IDN from ESWD_PACKAGES where NAME = ? and SOURCE = ?";
                    return localDatabase.ExecuteScalarP(sql, szPkgName, szPkgSource);
                }
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return 0;
            }
        }
        #endregion

        #region Script APIs

        /// <summary>
        /// Reports the shared database's CoreName. On failure the out value stays "" and the method
        /// returns false.
        /// </summary>
        [MTAThread]
        public bool GetCoreServerName(out string szCoreServer)
        {
            szCoreServer = "";

            try
            {
                CyviViaDatabase database = CyviViaDatabase.Get();
                szCoreServer = database.CoreName;
                return true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// A report exists when the core server's ldlog share holds at least one file named with
        /// the task's log prefix and ending in ".log". Example: prefix "CJ-Deploy-42" searches for
        /// "CJ-Deploy-42*.log". Tasks without a prefix, and any file-system error, give false.
        /// </summary>
        [MTAThread]
        public bool IsTaskReportAvailable(int taskId)
        {
            string logPrefix = GetTaskLogPrefix(taskId, true);
            if (logPrefix == "")
            {
                return false;
            }

            try
            {
                string coreServer;
                GetCoreServerName(out coreServer);
                return Directory.GetFiles(@"\\" + coreServer + @"\ldlog", logPrefix + "*.log").Length > 0;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the script that follows Script_Idn in the order the unsorted SELECT yields the
        /// rows; -1 asks for the first script. Example: with rows 3, 8, 12, input -1 gives 3, input
        /// 8 gives 12, and input 12, an unknown id, or an error gives a TCScript whose Script_Idn
        /// is -1.
        /// </summary>
        [MTAThread]
        public TCScript GetNextScriptTableEntry(int Script_Idn)
        {
            TCScript script = new TCScript();

            try
            {
                using (CyviViaDatabase localDatabase = CyviViaDatabase.GetFresh())
                {
                    DataTable scripts = localDatabase.ExecuteDataTable("SELECT Script_Idn FROM Script");
                    bool returnNext = false;

                    // Setting the flag before the loop makes the first row qualify when the caller
                    // passes -1.
                    if (Script_Idn == -1 && scripts.Rows.Count > 0)
                    {
                        returnNext = true;
                    }

                    for (int i = 0; i < scripts.Rows.Count; i++)
                    {
                        DataRow row = scripts.Rows[i];
                        if (returnNext)
                        {
                            return GetScriptTableEntry(System.Convert.ToInt32(row["Script_Idn"]));
                        }
                        // The flag is set after the check above, so the entry returned is the row
                        // after the match, not the match itself.
                        if (System.Convert.ToInt32(row["Script_Idn"]) == Script_Idn)
                        {
                            returnNext = true;
                        }
                    }
                }

                script.Script_Idn = -1;
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.ToString());
                script.Script_Idn = -1;
            }

            return script;
        }

        /// <summary>
        /// Finds a script id by file name. The directory and extension are stripped first because
        /// the table stores bare names. Any failure, including a missing row, leaves -1.
        /// </summary>
        [MTAThread]
        public int GetScriptID(string scriptName)
        {
            int scriptId = -1;

            try
            {
                using (CyviViaDatabase localDatabase = CyviViaDatabase.GetFresh())
                {
                    string sql = "SELECT Script_Idn FROM Script WHERE filename= ?";
                    DataRow row = localDatabase.ExecuteRowP(sql, Path.GetFileNameWithoutExtension(scriptName));
                    scriptId = System.Convert.ToInt32(row["Script_Idn"]);
                }
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.ToString());
            }

            return scriptId;
        }

        /// <summary>
        /// Reads the Script row for a script file name. Appending ".ini" and then stripping one
        /// extension keeps the name stable. Example: "deploy" becomes "deploy.ini" and then
        /// "deploy", while "deploy.txt" becomes "deploy.txt.ini" and then "deploy.txt". Errors are
        /// not caught here, and a null name throws.
        /// </summary>
        [MTAThread]
        public DataRow GetScriptDataRow(string scriptName)
        {
            if (!scriptName.ToLower().EndsWith(".ini"))
            {
                scriptName += ".ini";
            }

            DataRow row;
            string fileName = Path.GetFileNameWithoutExtension(scriptName);

            using (CyviViaDatabase localDatabase = CyviViaDatabase.GetFresh())
            {
                string sql = "SELECT * FROM Script WHERE FileName= ?";
                row = localDatabase.ExecuteRowP(sql, fileName);
            }

            return row;
        }

        /// <summary>
        /// Loads one Script row into a TCScript. A negative id is thrown into the method's own
        /// catch, so that case, a missing row, or a conversion error all return Script_Idn -1.
        /// </summary>
        [MTAThread]
        public TCScript GetScriptTableEntry(int Script_Idn)
        {
            TCScript script = new TCScript();

            try
            {
                if (Script_Idn < 0)
                {
                    throw new System.Exception("Script does not exist.");
                }

                using (CyviViaDatabase localDatabase = CyviViaDatabase.GetFresh())
                {
                    string sql = "SELECT * FROM Script WHERE Script_Idn= ?";
                    DataRow row = localDatabase.ExecuteRowP(sql, Script_Idn);

                    script.Script_Idn = Script_Idn;
                    script.ConsoleUser_Idn = System.Convert.ToInt32(row["ConsoleUser_Idn"]);
                    // A NULL Description leaves the TCScript default in place rather than
                    // converting DBNull.
                    if (System.DBNull.Value != row["Description"])
                    {
                        script.Description = System.Convert.ToString(row["Description"]);
                    }
                    script.FileName = System.Convert.ToString(row["FileName"]);
                    script.Private = System.Convert.ToInt32(row["Private"]);
                    script.ScriptType = System.Convert.ToInt32(row["ScriptType"]);
                }
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.ToString());
                script.Script_Idn = -1;
            }

            return script;
        }

        /// <summary>
        /// Adds a Script row and returns its new id. It returns -2 when access is denied and -3 on
        /// an exception. A CheckScriptAccess result of -1, meaning no existing row, is allowed, so
        /// a new script can be inserted.
        /// </summary>
        [MTAThread]
        public int AddScriptTableEntry(TCScript script, bool bAdministrator)
        {
            try
            {
                if (CheckScriptAccess(script.FileName, script.ConsoleUser_Idn, bAdministrator) == -2)
                {
                    return -2;
                }

                using (CyviViaDatabase localDatabase = CyviViaDatabase.GetFresh())
                {
                    // The FileName column gets the bare name without directory or extension,
                    // matching what GetScriptID and GetScriptDataRow look up.
                    script.Script_Idn = localDatabase.ExecuteInsertP("Script",
                                            new string[] { "ScriptType", "FileName", "Description", "CONSOLEUSER_IDN", "Private" },
                                            script.ScriptType, Path.GetFileNameWithoutExtension(script.FileName), script.Description, script.ConsoleUser_Idn, script.Private);
                }

                return script.Script_Idn;
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.ToString());
            }

            return -3;
        }

        /// <summary>
        /// Updates a Script row. When Script_Idn is negative it first resolves the id from the file
        /// name and returns -1 if that fails. Returns -2 when access is denied, -3 on exception,
        /// and the id on success.
        /// </summary>
        [MTAThread]
        public int UpdateScriptTableEntry(TCScript script, bool bAdministrator)
        {
            try
            {
                if (script.Script_Idn < 0)
                {
                    if ((script.Script_Idn = GetScriptID(script.FileName)) < 0)
                    {
                        return -1;
                    }
                }

                if (CheckScriptAccess(script.FileName, script.ConsoleUser_Idn, bAdministrator) == -2)
                {
                    return -2;
                }

                using (CyviViaDatabase localDatabase = CyviViaDatabase.GetFresh())
                {
                    // The last two arguments give the key value and the key column "Script_Idn"
                    // that select the row to update.
                    localDatabase.ExecuteUpdateP("Script",
                                            new string[] { "ScriptType", "FileName", "Description", "CONSOLEUSER_IDN", "Private" },
                                            new object[] { script.ScriptType, Path.GetFileNameWithoutExtension(script.FileName), script.Description, script.ConsoleUser_Idn, script.Private },
                                            script.Script_Idn, "Script_Idn");
                }

                return script.Script_Idn;
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.ToString());
            }

            return -3;
        }

        /// <summary>
        /// Deletes a Script row after the same id resolution and access check as the update.
        /// Returns 0 on success, -1 when the id cannot be resolved, -2 when access is denied and -3
        /// on exception.
        /// </summary>
        [MTAThread]
        public int DeleteScriptTableEntry(TCScript script, bool bAdministrator)
        {
            try
            {
                if (script.Script_Idn < 0)
                {
                    if ((script.Script_Idn = GetScriptID(script.FileName)) < 0)
                    {
                        return -1;
                    }
                }

                if (CheckScriptAccess(script.FileName, script.ConsoleUser_Idn, bAdministrator) == -2)
                {
                    return -2;
                }

                using (CyviViaDatabase localDatabase = CyviViaDatabase.GetFresh())
                {
                    localDatabase.ExecuteDelete("Script", script.Script_Idn);
                }

                return 0;
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.ToString());
            }

            return -3;
        }

        /// <summary>
        /// Access codes: 0 allowed, -1 no such script, -2 denied, -3 error. Administrators pass
        /// without a lookup, public scripts (Private 0) pass, and the owner passes by reaching the
        /// final return. Any other user passes only when the script is in one of that user's custom
        /// groups.
        /// </summary>
        [MTAThread]
        public int CheckScriptAccess(string scriptName, int consoleUserIdn, bool bAdministrator)
        {
            if (bAdministrator)
            {
                return 0;
            }

            try
            {
                DataRow scriptRow = GetScriptDataRow(scriptName);
                if (scriptRow == null)
                {
                    return -1;
                }

                if (System.Convert.ToInt32(scriptRow["Private"]) == 0)
                {
                    return 0;
                }

                // Example: a private script owned by user 5, checked for user 9, counts user 9's
                // custom-group memberships naming this file (ignoring case); a count above 0
                // allows and 0 denies.
                if (System.Convert.ToInt32(scriptRow["CONSOLEUSER_IDN"]) != consoleUserIdn)
                {
                    string sql = "SELECT COUNT(S.FILENAME) FROM CUSTOMGROUPSCRIPT CGS, CUSTOMGROUP CG, SCRIPT S WHERE CGS.CUSTOMGROUP_IDN = CG.CUSTOMGROUP_IDN AND CG.CONSOLEUSER_IDN = ? AND CGS.MEMBER_IDN = S.SCRIPT_IDN AND UPPER(S.FILENAME) = UPPER(?)";
                    int count = this.Database.ExecuteScalarP(sql, consoleUserIdn, Path.GetFileNameWithoutExtension(scriptName));
                    if (count > 0)
                    {
                        return 0;
                    }
                    return -2;
                }
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.ToString());
                return -3;
            }

            return 0;
        }

        /// <summary>
        /// Resolves the id to its FILENAME, trimmed, and delegates to the name-based check. A
        /// missing row or any other failure gives -3 rather than -1.
        /// </summary>
        [MTAThread]
        public int CheckScriptAccess(int Script_Idn, int consoleUserIdn, bool bAdministrator)
        {
            try
            {
                using (CyviViaDatabase localDatabase = CyviViaDatabase.GetFresh())
                {
                    DataRow row = localDatabase.ExecuteRowP("SELECT FILENAME FROM SCRIPT WHERE SCRIPT_IDN = ?", Script_Idn);
                    return CheckScriptAccess(System.Convert.ToString(row["FILENAME"]).Trim(), consoleUserIdn, bAdministrator);
                }
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.ToString());
                return -3;
            }
        }

        #endregion

        #region Task APIs

        /// <summary>
        /// Exposes the same value as GetLastError.
        /// </summary>
        public TASKAPI_ERROR LastError
        {
            get
            {
                return _lastError;
            }
        }

        /// <summary>
        /// Returns the configuration lookup's own found flag. cfgData is always assigned, and is
        /// empty when the lookup throws.
        /// </summary>
        internal bool InnerFindTaskConfiguration(CyviViaDatabase myDb, int cfgId, out TASK_CFG_DATA cfgData)
        {
            bool found = false;
            TASK_CFG_DATA data = new TASK_CFG_DATA();

            try
            {
                found = Tasks.TaskConfiguration.FindTaskConfiguration(myDb, cfgId, out data);
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                found = false;
            }

            cfgData = data;
            return found;
        }

        [MTAThread]
        public bool FindTaskConfiguration(int cfgId, out TASK_CFG_DATA cfgData)
        {
            return InnerFindTaskConfiguration(this.Database, cfgId, out cfgData);
        }

        /// <summary>
        /// Returns the configuration id for a name and schedule executable, or 0 when the lookup
        /// throws.
        /// </summary>
        [MTAThread]
        public int FindTaskConfigurationByName(string name, string scheduleExeName)
        {
            try
            {
                return Tasks.TaskConfiguration.FindTaskConfigurationByName(CyviViaDatabase.Get(), name, scheduleExeName);
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return 0;
            }
        }

        /// <summary>
        /// Loads every configuration whose schedule executable has the given EXE_NAME and returns
        /// the first through FindNextTaskConfiguration. Later rows come from further FindNext
        /// calls.
        /// </summary>
        [MTAThread]
        public bool FindFirstTaskConfiguration(string snapinName, out TASK_CFG_DATA cfgData)
        {
            System.Diagnostics.Trace.WriteLine("Find First Task");
            CyviViaDatabase database = CyviViaDatabase.Get();

            try
            {
                _taskConfigurationTable.Get().Table = database.ExecuteDataTableP("SELECT c.* FROM LD_TASK_CONFIG c,LD_SCHEDULE_EXE e WHERE c.LD_SCHEDULE_EXE_IDN = e.LD_SCHEDULE_EXE_IDN AND e.EXE_NAME = ?", snapinName);
                return FindNextTaskConfiguration(out cfgData);
            }
            catch (System.Exception e)
            {
                // The holder is released on failure so a later FindNext sees no leftover rows.
                _taskConfigurationTable.Release();
                cfgData = new TASK_CFG_DATA();
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// Returns the next loaded configuration. On Oracle, each row is read again from
        /// LD_TASK_CONFIG by its id, and a missing row ends the enumeration. Elsewhere the joined
        /// row's columns are used directly. Errors go only to the rolling log and do not change
        /// _lastError.
        /// </summary>
        [MTAThread]
        public bool FindNextTaskConfiguration(out TASK_CFG_DATA cfgData)
        {
            System.Diagnostics.Trace.WriteLine("Find Next Task");
            cfgData = new TASK_CFG_DATA();
            CyviViaDatabase database = CyviViaDatabase.Get();

            try
            {
                // Checking IsEnd first releases the holder when the rows are used up, so the false
                // result and the release happen together.
                if (_taskConfigurationTable.Get().IsEnd)
                {
                    _taskConfigurationTable.Release();
                    return false;
                }

                if (database.IsOracle)
                {
                    DataRow idRow = _taskConfigurationTable.Get().GetNextRow();
                    string sql = "Select * From LD_TASK_CONFIG Where LD_TASK_CONFIG_IDN = ?";
                    DataRow row = database.ExecuteRowP(sql, idRow["LD_TASK_CONFIG_IDN"]);
                    if (row != null)
                    {
                        return Tasks.TaskConfiguration.FillTaskConfigDataFromRow(row, ref cfgData);
                    }

                    _taskConfigurationTable.Release();
                    return false;
                }

                return Tasks.TaskConfiguration.FillTaskConfigDataFromRow(_taskConfigurationTable.Get().GetNextRow(), ref cfgData);
            }
            catch (System.Exception e)
            {
                _taskConfigurationTable.Release();
                RollingLog.Log(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Deletes a task configuration and reports whether the call completed without throwing.
        /// </summary>
        [MTAThread]
        public bool DeleteTaskConfiguration(int cfgId)
        {
            CyviViaDatabase database = CyviViaDatabase.Get();

            try
            {
                Tasks.TaskConfiguration.Delete(database, cfgId);
                return true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// Loads the tasks whose configuration uses the given executable and whose LD_TASK_MACHINE
        /// row for this computer has exactly the given status and return code, then returns the
        /// first. The selected LD_TASK_IDN is read by FindNext, and the config columns feed
        /// FillTaskConfigDataFromRow.
        /// </summary>
        [MTAThread]
        public bool FindFirstTaskForHandHeldMachine(int handHeldExeId, int objectId, int machineStatus, int machineRetCode, out int TaskId, out TASK_CFG_DATA cfgData)
        {
            cfgData = new TASK_CFG_DATA();
            CyviViaDatabase database = CyviViaDatabase.Get();

            try
            {
                string sql = "select M.LD_TASK_IDN, C.LD_TASK_CONFIG_IDN, C.LD_SCHEDULE_EXE_IDN, C.CFG_NAME, C.CFG_PARAMS " +
                             "from LD_TASK_MACHINE M, LD_TASK_CONFIG C, LD_TASK T " +
                             "where T.LD_TASK_IDN = M.LD_TASK_IDN and T.LD_TASK_CONFIG_IDN = C.LD_TASK_CONFIG_IDN " +
                             "and C.LD_SCHEDULE_EXE_IDN = ? and M.COMPUTER_IDN = ? and M.MAC_STATUS = ? and M.MAC_RETCODE = ?";

                _taskMobileConfigurationTable.Get().Table = database.ExecuteDataTableP(sql, handHeldExeId, objectId, machineStatus, machineRetCode);
                return FindNextTaskForHandHeldMachine(out TaskId, out cfgData);
            }
            catch (System.Exception e)
            {
                _taskMobileConfigurationTable.Release();
                TaskId = 0;
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// Returns the next matching task id and configuration. taskId is 0 when the rows are used
        /// up or a read fails, and the holder is released in both cases.
        /// </summary>
        [MTAThread]
        public bool FindNextTaskForHandHeldMachine(out int taskId, out TASK_CFG_DATA cfgData)
        {
            cfgData = new TASK_CFG_DATA();

            try
            {
                if (_taskMobileConfigurationTable.Get().IsEnd)
                {
                    taskId = 0;
                    _taskMobileConfigurationTable.Release();
                    return false;
                }

                DataRow row = _taskMobileConfigurationTable.Get().GetNextRow();
                taskId = System.Convert.ToInt32(row["LD_TASK_IDN"]);
                return Tasks.TaskConfiguration.FillTaskConfigDataFromRow(row, ref cfgData);
            }
            catch (System.Exception e)
            {
                taskId = 0;
                _taskMobileConfigurationTable.Release();
                RollingLog.Log(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Reports true whenever Tasks.Task.Find does not throw. On an exception taskData is empty
        /// and the error is recorded.
        /// </summary>
        internal bool InnerFindTask(CyviViaDatabase myDb, int taskid, out TASK_DATA taskData)
        {
            try
            {
                taskData = Tasks.Task.Find(myDb, taskid);
                return true;
            }
            catch (System.Exception e)
            {
                taskData = new TASK_DATA();
                ProcessException(e);
                return false;
            }
        }

        [MTAThread]
        public bool FindTask(int taskid, out TASK_DATA taskData)
        {
            return InnerFindTask(this.Database, taskid, out taskData);
        }

        /// <summary>
        /// A task counts as an SDK task when LD_ASYNC_REPLY has a row for it. The columns are read
        /// by position: 0 is INSTANCEID and 1 is ORIGINATOR. With no row both outputs stay "" and
        /// the method returns false.
        /// </summary>
        [MTAThread]
        public bool IsSDKTask(int taskId, out string instance, out string tdname)
        {
            instance = "";
            tdname = "";

            try
            {
                string sql = "SELECT INSTANCEID, ORIGINATOR FROM LD_ASYNC_REPLY WHERE LD_TASK_IDN = ?";
                DataRow row = CyviViaDatabase.Get().ExecuteRowP(sql, taskId);
                if (row == null)
                {
                    return false;
                }

                instance = System.Convert.ToString(row[0]);
                tdname = System.Convert.ToString(row[1]);
                return true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// Errors also return false, so only _lastError separates "not canceled" from "could not
        /// check".
        /// </summary>
        [MTAThread]
        public bool IsTaskCanceled(int taskId)
        {
            try
            {
                return Tasks.Task.IsTaskCanceled(CyviViaDatabase.Get(), taskId);
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// Before inserting, it overwrites consoleuserid with UserID and sets the status to HOLD,
        /// whatever the caller supplied. Returns the new task id or -1.
        /// </summary>
        [MTAThread]
        public int AddTask(TASK_DATA taskData)
        {
            try
            {
                taskData.consoleuserid = UserID;
                taskData.taskStatus = STATUS.HOLD;
                return Tasks.Task.Add(CyviViaDatabase.Get(), taskData);
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return -1;
            }
        }

        /// <summary>
        /// After ProcessException sets TASKAPI_EXCEPTION, it narrows the code to
        /// CAN_NOT_ACCESS_DATABASE when the shared database reports no access. The check uses
        /// this.Database, not the myDb that was passed in.
        /// </summary>
        internal bool InnerModifyTask(CyviViaDatabase myDb, TASK_DATA taskData)
        {
            try
            {
                Tasks.Task.Modify(myDb, taskData);
                return true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                if (!this.Database.CanAccess)
                {
                    _lastError = TASKAPI_ERROR.CAN_NOT_ACCESS_DATABASE;
                }
                return false;
            }
        }

        [MTAThread]
        public bool ModifyTask(TASK_DATA taskData)
        {
            return InnerModifyTask(this.Database, taskData);
        }

        [MTAThread]
        public bool DeleteTask(int taskid)
        {
            try
            {
                Tasks.Task.Delete(CyviViaDatabase.Get(), taskid);
                return true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }
        }

        [MTAThread]
        public bool CancelTask(int taskid)
        {
            try
            {
                Tasks.Task.Cancel(CyviViaDatabase.Get(), taskid);
                return true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// Loads the tasks visible to the current console user and returns the first. UserID may
        /// read the registry each time it is used.
        /// </summary>
        [MTAThread]
        public bool FindFirstTask(out TASK_DATA taskData)
        {
            taskData = new TASK_DATA();
            CyviViaDatabase.Get();
            int userIdn = UserID;
            System.Diagnostics.Trace.WriteLine(String.Format("TaskApi: FindFirstTask - userIdn = {0}", userIdn));

            try
            {
                _taskTable.Get().Table = Tasks.Task.GetTasksTable(CyviViaDatabase.Get(), UserID);
                return FindNextTask(out taskData);
            }
            catch (System.Exception e)
            {
                _taskTable.Release();
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// Returns the next task row converted to TASK_DATA. It records the exception and also logs
        /// it to the rolling log before releasing the holder.
        /// </summary>
        [MTAThread]
        public bool FindNextTask(out TASK_DATA taskData)
        {
            taskData = new TASK_DATA();

            try
            {
                if (_taskTable.Get().IsEnd)
                {
                    _taskTable.Release();
                    return false;
                }

                taskData = Tasks.Task.GetTaskDataFromRow(_taskTable.Get().GetNextRow());
                return true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                _taskTable.Release();
                RollingLog.Log(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Same FindFirst pattern over the rows that Tasks.Task.GetScriptTasks returns.
        /// </summary>
        [MTAThread]
        public bool FindFirstScriptTask(out TASK_DATA taskData)
        {
            taskData = new TASK_DATA();

            try
            {
                _scriptTaskTable.Get().Table = Tasks.Task.GetScriptTasks(CyviViaDatabase.Get());
                return FindNextScriptTask(out taskData);
            }
            catch (System.Exception e)
            {
                _scriptTaskTable.Release();
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// Returns the next script task. Errors are logged only, and the holder is released.
        /// </summary>
        [MTAThread]
        public bool FindNextScriptTask(out TASK_DATA taskData)
        {
            taskData = new TASK_DATA();

            try
            {
                if (_scriptTaskTable.Get().IsEnd)
                {
                    _scriptTaskTable.Release();
                    return false;
                }

                taskData = Tasks.Task.GetTaskDataFromRow(_scriptTaskTable.Get().GetNextRow());
                return true;
            }
            catch (System.Exception e)
            {
                _scriptTaskTable.Release();
                RollingLog.Log(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Builds the log-file prefix for an "Execute INI Script" task and returns "" for any other
        /// task or any failed lookup. Example: task 42 with config name "Deploy" and OSDPLUG=TRUE
        /// gives "CJ-OSD-Deploy-42" with includeTitle, or "CJ-OSD" without it.
        /// </summary>
        [MTAThread]
        public string GetTaskLogPrefix(int taskId, bool includeTitle)
        {
            string prefix = "CJ";

            TASK_DATA taskData;
            if (!FindTask(taskId, out taskData))
            {
                return "";
            }

            TASK_CFG_DATA cfgData;
            if (!FindTaskConfiguration(taskData.cfgid, out cfgData))
            {
                return "";
            }

            SNAPIN_DATA snapinData;
            // The task's configuration must use the same executable as the "Execute INI Script"
            // snapin. FindSnapin takes the monitor on this instance.
            if (!FindSnapin("Execute INI Script", out snapinData) || snapinData.exeid != cfgData.exeid)
            {
                return "";
            }

            // The configuration parameters hold the script file name as UTF-8 bytes. Trailing NUL
            // padding is trimmed so the path is usable.
            string scriptName = Encoding.UTF8.GetString(cfgData.sParams).TrimEnd('\0');
            StringBuilder osdPlug = new StringBuilder(1024);
            string coreServer;
            GetCoreServerName(out coreServer);
            string scriptPath = @"\\" + coreServer + @"\scripts\" + scriptName;

            // Reads OWNER/OSDPLUG from the script on the core server's scripts share into a
            // 1024-character buffer, with "" as the default when the key is missing.
            GetPrivateProfileString("OWNER", "OSDPLUG", "", osdPlug, 1024, scriptPath);
            // The comparison ignores case, so "TRUE" and "True" also select the OSD prefix.
            if (osdPlug.ToString().ToLower() == "true")
            {
                prefix = "CJ-OSD";
            }

            if (includeTitle)
            {
                return prefix + "-" + cfgData.szCfgName + "-" + taskId.ToString();
            }

            return prefix;
        }

        /// <summary>
        /// Adds a computer to a task and returns false only when the call throws.
        /// </summary>
        [MTAThread]
        public bool AddMachineToTaskWithObjid(int taskid, int objid)
        {
            bool retVal = true;

            try
            {
                CyviViaDatabase database = CyviViaDatabase.Get();
                Tasks.TaskMachine.AddComputerToTask(database, taskid, objid);
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Removes a computer from a task and reports whether the call completed without throwing.
        /// </summary>
        [MTAThread]
        public bool RemoveMachineFromTaskWithObjid(int taskid, int objid)
        {
            CyviViaDatabase database = CyviViaDatabase.Get();

            try
            {
                Tasks.TaskMachine.DeleteTaskMachine(database, taskid, objid);
                return true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// Links an APM policy user to a task, with false on a recorded exception.
        /// </summary>
        [MTAThread]
        public bool AddLdapObject(int taskId, int apmPolicyUserId)
        {
            CyviViaDatabase database = CyviViaDatabase.Get();

            try
            {
                Tasks.TaskMachine.AddLdapObject(database, taskId, apmPolicyUserId);
                return true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// Removes the policy-user link from the task, with false on a recorded exception.
        /// </summary>
        [MTAThread]
        public bool RemoveLdapObject(int taskId, int apmPolicyUserId)
        {
            CyviViaDatabase database = CyviViaDatabase.Get();

            try
            {
                Tasks.TaskMachine.RemoveLdapObject(database, taskId, apmPolicyUserId);
                return true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// The "TurboOnly" and "Turbo" variants all forward to the plain task-machine enumeration,
        /// so they share _taskMachineEnum and its cursor.
        /// </summary>
        [MTAThread]
        public bool FindFirstTaskMachineTurboOnly(int taskId, out MACHINE_DATA macData)
        {
            return FindFirstTaskMachine(taskId, out macData);
        }

        [MTAThread]
        public bool FindNextTaskMachineTurboOnly(out MACHINE_DATA macData)
        {
            return FindNextTaskMachine(out macData);
        }

        /// <summary>
        /// Opens the task-machine enumeration for one task and returns its first machine. When the
        /// holder yields no enumerator it returns false without releasing. When opening fails, the
        /// holder is released.
        /// </summary>
        [MTAThread]
        public bool FindFirstTaskMachine(int taskId, out MACHINE_DATA macData)
        {
            macData = new MACHINE_DATA();

            ThreadEnumTaskMachines.TaskMachineEnum machineEnum = _taskMachineEnum.Get();
            if (machineEnum == null)
            {
                return false;
            }

            if (machineEnum.OpenTaskMachineEnumeration(taskId))
            {
                return FindNextTaskMachine(out macData);
            }

            _taskMachineEnum.Release();
            return false;
        }

        /// <summary>
        /// Returns the next machine from whichever enumeration was last opened on _taskMachineEnum,
        /// and releases the holder once GetNext reports the end.
        /// </summary>
        [MTAThread]
        public bool FindNextTaskMachine(out MACHINE_DATA macData)
        {
            macData = new MACHINE_DATA();

            ThreadEnumTaskMachines.TaskMachineEnum machineEnum = _taskMachineEnum.Get();
            if (machineEnum == null)
            {
                return false;
            }

            if (machineEnum.GetNext(out macData))
            {
                return true;
            }

            _taskMachineEnum.Release();
            return false;
        }

        /// <summary>
        /// A static method cannot reach the instance error fields, so conversion failures are
        /// logged only. A null row gives false with an empty MACHINE_DATA.
        /// </summary>
        internal static bool GetTaskMachineDataFromRow(DataRow row, out MACHINE_DATA macData)
        {
            macData = new MACHINE_DATA();

            if (row == null)
            {
                return false;
            }

            try
            {
                macData = Tasks.TaskMachine.GetTaskMachineData(row);
            }
            catch (System.Exception e)
            {
                RollingLog.Log("Exception: {0}\n", e.ToString());
                return false;
            }

            return true;
        }

        [MTAThread]
        public bool FindFirstTaskMachineTurbo(int taskid, out MACHINE_DATA macData)
        {
            return FindFirstTaskMachine(taskid, out macData);
        }

        /// <summary>
        /// Opens the shared machine enumeration with SQL for task-machine rows flagged
        /// TRUE_NEED_SLEEP whose computer is not WORKING or ACTIVE in any task. The inner joins to
        /// Tcp and NetworkSoftware leave out computers lacking those rows.
        /// </summary>
        [MTAThread]
        public bool FindFirstSleepableMachine(out MACHINE_DATA macData)
        {
            try
            {
                // The enum values are formatted into the SQL as integers because
                // OpenTaskMachineEnumeration is given SQL text with no parameter list.
                string sql = String.Format("select L.LD_TASK_IDN, L.COMPUTER_IDN, L.MAC_STATUS, L.MAC_RETCODE, L.MAC_WOKE_UP, " +
                                           "C.DEVICEID, C.DISPLAYNAME, C.DEVICENAME, C.TYPE, C.LOGINNAME, C.NETWAREADDR, C.INVENTORYSERVER, " +
                                           "N.NICADDRESS, T.ADDRESS, T.SUBNETMASK, T.HOSTNAME, L.CUSTOM_MESSAGE " +
                                           "from LD_TASK_MACHINE L, Computer C, TCP T, NETWORKSOFTWARE N " +
                                           "where L.COMPUTER_IDN = C.COMPUTER_IDN and C.COMPUTER_IDN = T.COMPUTER_IDN " +
                                           "AND T.COMPUTER_IDN = N.COMPUTER_IDN AND T.NetworkSoftware_Idn = N.NetworkSoftware_Idn " +
                                           "AND L.MAC_WOKE_UP = {0} AND L.COMPUTER_IDN NOT IN (SELECT COMPUTER_IDN FROM LD_TASK_MACHINE WHERE MAC_STATUS IN ({1}, {2}))",
                                           System.Convert.ToInt32(WOKEUP.TRUE_NEED_SLEEP),
                                           System.Convert.ToInt32(MACSTATUS.WORKING),
                                           System.Convert.ToInt32(MACSTATUS.ACTIVE));

                // The open call's result is not checked. FindNextTaskMachine decides the answer
                // and releases the holder when nothing is returned.
                _taskMachineEnum.Get().OpenTaskMachineEnumeration(sql);
                return FindNextTaskMachine(out macData);
            }
            catch (System.Exception e)
            {
                macData = new MACHINE_DATA();
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// Alias of FindFirstSleepableMachine.
        /// </summary>
        [MTAThread]
        public bool FindFirstSleepableMachineTurbo(out MACHINE_DATA macData)
        {
            return FindFirstSleepableMachine(out macData);
        }

        /// <summary>
        /// The sleepable enumeration is advanced with the same FindNextTaskMachine used for task
        /// machines.
        /// </summary>
        [MTAThread]
        public bool FindNextSleepableMachine(out MACHINE_DATA macData)
        {
            return FindNextTaskMachine(out macData);
        }

        [MTAThread]
        public bool FindNextSleepableMachineTurbo(out MACHINE_DATA macData)
        {
            return FindNextTaskMachine(out macData);
        }

        /// <summary>
        /// Counts LD_TASK_MACHINE rows, not distinct computers. The WORKING and ACTIVE test applies
        /// to each row itself, and there is no join to Tcp or NetworkSoftware, so the count can
        /// differ from the number of machines the sleepable enumeration returns. Returns 0 on
        /// error.
        /// </summary>
        [MTAThread]
        public int SleepableMachineCount()
        {
            try
            {
                string sql = "select count(*) from LD_TASK_MACHINE where MAC_WOKE_UP = ? and MAC_STATUS <> ? and MAC_STATUS <> ?";
                return this.Database.ExecuteScalarP(sql,
                                                    System.Convert.ToInt32(WOKEUP.TRUE_NEED_SLEEP),
                                                    System.Convert.ToInt32(MACSTATUS.WORKING),
                                                    System.Convert.ToInt32(MACSTATUS.ACTIVE));
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return 0;
            }
        }

        [MTAThread]
        public bool FindNextTaskMachineTurbo(out MACHINE_DATA macData)
        {
            return FindNextTaskMachine(out macData);
        }

        [MTAThread]
        public bool GetMachineAttributeValue(int objid, ATTRVAL enumWhichVal, [MarshalAs(UnmanagedType.BStr)] out string szValue)
        {
            szValue = "";
            return false;
        }

        /// <summary>
        /// True only when no machine failed, none is active and at least one is done. Example:
        /// failed 0, active 0, done 3 gives true; a task with done 0 gives false even with no
        /// failures.
        /// </summary>
        public static bool IsTaskMachinesAllSucessfull(CyviViaDatabase database, int taskId)
        {
            int failedCount = 0;
            int doneCount = 0;
            int activeCount = 0;

            Tasks.TaskMachine.GetTaskMachineStats(database, taskId, out failedCount, out doneCount, out activeCount);

            if (failedCount == 0 && activeCount == 0 && doneCount > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Updates one task-machine row, where -1 in iStatus, iRetCode or iWokeUp means "leave
        /// unchanged". When all three are -1 nothing is written and true is returned, so
        /// STATUS_TIME and APM_POLICY_USERS_IDN are untouched as well. Errors are logged and return
        /// false.
        /// </summary>
        public static bool SetTaskMachineStatus(CyviViaDatabase database, int taskid, int objid, int iStatus, int iRetCode, int iWokeUp, int ApmUserId, DateTime time)
        {
            try
            {
                if (iStatus == -1 && iRetCode == -1 && iWokeUp == -1)
                {
                    return true;
                }

                // Example on SQL Server with iStatus 3, iRetCode -1 and iWokeUp 0: "MAC_STATUS=?,
                // MAC_WOKE_UP=?, STATUS_TIME=getDate(), APM_POLICY_USERS_IDN=?  WHERE LD_TASK_IDN
                // = ? AND COMPUTER_IDN = ?", with parameters "3", "0", the APM id, the task id and
                // the object id.
                string sql = "update LD_TASK_MACHINE SET ";
                ArrayList parameters = new ArrayList();

                if (iStatus != -1)
                {
                    sql += "MAC_STATUS=?, ";
                    parameters.Add(iStatus.ToString());
                }

                if (iRetCode != -1)
                {
                    sql += "MAC_RETCODE=?, ";
                    parameters.Add(iRetCode.ToString());
                }

                if (iWokeUp != -1)
                {
                    sql += "MAC_WOKE_UP=?, ";
                    parameters.Add(iWokeUp.ToString());
                }

                // STATUS_TIME comes from the database server's clock, using the function name of
                // the server type in use.
                if (database.IsOracle)
                {
                    sql += "STATUS_TIME=sysdate, ";
                }
                else
                {
                    sql += "STATUS_TIME=getDate(), ";
                }

                // The last SET item has no trailing comma, which is why every conditional item
                // above ends with ", ".
                sql += "APM_POLICY_USERS_IDN=? ";
                parameters.Add(ApmUserId.ToString());

                sql += " WHERE LD_TASK_IDN = ? AND COMPUTER_IDN = ?";
                parameters.Add(taskid.ToString());
                parameters.Add(objid.ToString());

                // The ArrayList is converted to object[] so it binds as the parameter array rather
                // than as one argument.
                database.ExecuteNonQueryP(sql, (object[])parameters.ToArray(typeof(object)));
                return true;
            }
            catch (System.Exception e)
            {
                RollingLog.Log("Exception: {0}\n", e.ToString());
                return false;
            }
        }

        internal bool InnerSetTaskMachineStatusWithObjid(CyviViaDatabase myDb, int taskid, int objid, int iStatus, int iRetCode, int iWokeUp)
        {
            try
            {
                // Every status change through this path also writes APM_POLICY_USERS_IDN as 0.
                return SetTaskMachineStatus(myDb, taskid, objid, iStatus, iRetCode, iWokeUp, 0, DateTime.Now);
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }
        }

        [MTAThread]
        public bool SetTaskMachineStatusWithObjid(int taskid, int objid, int iStatus, int iRetCode, int iWokeUp)
        {
            return InnerSetTaskMachineStatusWithObjid(this.Database, taskid, objid, iStatus, iRetCode, iWokeUp);
        }

        /// <summary>
        /// Returns the targeted-machine count for the task, or 0 when the call throws.
        /// </summary>
        internal int InnerGetMachinesInTaskCount(CyviViaDatabase myDb, int taskId)
        {
            try
            {
                return Tasks.TaskMachine.GetTargetedMachinesCount(myDb, taskId);
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return 0;
            }
        }

        [MTAThread]
        public int GetMachinesInTaskCount(int taskId)
        {
            return InnerGetMachinesInTaskCount(this.Database, taskId);
        }

        /// <summary>
        /// Counts the task's machines whose MAC_STATUS is DONE, with 0 on error.
        /// </summary>
        internal int InnerGetDoneMachinesInTaskCount(CyviViaDatabase myDb, int taskId)
        {
            try
            {
                string sql = "SELECT Count(*) FROM LD_TASK_MACHINE WHERE LD_TASK_IDN = ? AND MAC_STATUS = ?";
                return myDb.ExecuteScalarP(sql, taskId, System.Convert.ToInt32(MACSTATUS.DONE));
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return 0;
            }
        }

        [MTAThread]
        public int GetDoneMachinesInTaskCount(int taskId)
        {
            return InnerGetDoneMachinesInTaskCount(this.Database, taskId);
        }

        /// <summary>
        /// Reads one task-machine row with its Computer, Tcp and NetworkSoftware columns. The inner
        /// joins require a Tcp row tied to a NetworkSoftware row, so computers without one come
        /// back as false.
        /// </summary>
        internal bool InnerGetTaskMachineData(CyviViaDatabase myDb, int taskid, int objid, out MACHINE_DATA macData)
        {
            try
            {
                string sql = "select L.LD_TASK_IDN, L.COMPUTER_IDN, L.MAC_STATUS, L.MAC_RETCODE, L.MAC_WOKE_UP, " +
                             "C.DEVICEID, C.DISPLAYNAME, C.DEVICENAME, C.TYPE, C.LOGINNAME, C.NETWAREADDR, C.INVENTORYSERVER, " +
                             "N.NICADDRESS, T.NETBIOSRES, T.ADDRESS, T.SUBNETMASK, T.HOSTNAME, L.CUSTOM_MESSAGE " +
                             "from LD_TASK_MACHINE L, Computer C, TCP T, NETWORKSOFTWARE N " +
                             "where L.COMPUTER_IDN = C.COMPUTER_IDN and C.COMPUTER_IDN = T.COMPUTER_IDN " +
                             "AND T.COMPUTER_IDN = N.COMPUTER_IDN AND T.NetworkSoftware_Idn = N.NetworkSoftware_Idn " +
                             "AND L.LD_TASK_IDN = ? and L.COMPUTER_IDN = ?";

                DataRow row = myDb.ExecuteRowP(sql, taskid, objid);
                return GetTaskMachineDataFromRow(row, out macData);
            }
            catch (System.Exception e)
            {
                macData = new MACHINE_DATA();
                ProcessException(e);
                return false;
            }
        }

        [MTAThread]
        public bool GetTaskMachineData(int taskid, int objid, out MACHINE_DATA macData)
        {
            return InnerGetTaskMachineData(this.Database, taskid, objid, out macData);
        }

        [MTAThread]
        public bool FastGetAttributeValueStr(int objrootid, ATTRVAL enumWhichVal, out string value)
        {
            value = "";
            return false;
        }

        /// <summary>
        /// Copies the shared database's connection string into the out parameter. This call has no
        /// error handling.
        /// </summary>
        [MTAThread]
        public void GetConnectionString(out string connectionString)
        {
            connectionString = this.Database.ConnectionString;
        }

        /// <summary>
        /// Returns whatever CyviViaDatabase.OpenFromRegistry reports.
        /// </summary>
        [MTAThread]
        public bool LoadDatabaseViaRegistry()
        {
            return CyviViaDatabase.OpenFromRegistry();
        }

        /// <summary>
        /// Opens the shared database from a connection string and returns false when Open throws.
        /// </summary>
        [MTAThread]
        public bool LoadDatabaseViaConnectionString(string ConnectionString)
        {
            try
            {
                CyviViaDatabase.Open(ConnectionString);
                return true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// Closes the shared database.
        /// </summary>
        [MTAThread]
        public void CloseDatabase()
        {
            CyviViaDatabase.Close();
        }

        /// <summary>
        /// Resets the last error first so callers can tell apart "no ready task" (false with
        /// NO_ERROR) from failures, which leave CAN_NOT_ACCESS_DATABASE or TASKAPI_EXCEPTION. On
        /// success jobData is filled through the ref argument.
        /// </summary>
        [MTAThread]
        public bool FindFirstReadyTaskEx(out JOBDATA jobData)
        {
            jobData = new JOBDATA();
            SetLastError(TASKAPI_ERROR.NO_ERROR);

            try
            {
                return Tasks.SchedulerTasks.FindReadyTask(this.Database, ref jobData);
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                if (!this.Database.CanAccess)
                {
                    SetLastError(TASKAPI_ERROR.CAN_NOT_ACCESS_DATABASE);
                }
                else
                {
                    SetLastError(TASKAPI_ERROR.TASKAPI_EXCEPTION);
                }
                return false;
            }
        }

        /// <summary>
        /// Equivalent to SetTaskStatusWithRetryDelay with a retry delay of 0.
        /// </summary>
        [MTAThread]
        public bool SetTaskStatusEx(int taskid, STATUS iStatus, bool bReschedule)
        {
            return SetTaskStatusWithRetryDelay(taskid, iStatus, bReschedule, 0);
        }

        /// <summary>
        /// Reports true whenever SetTaskStatus does not throw, and records the exception otherwise.
        /// </summary>
        internal bool InnerSetTaskStatusWithRetryDelay(CyviViaDatabase myDb, int taskid, STATUS iStatus, bool bReschedule, int retryDelay)
        {
            try
            {
                Tasks.Task.SetTaskStatus(myDb, taskid, iStatus, bReschedule, retryDelay);
                return true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }
        }

        [MTAThread]
        public bool SetTaskStatusWithRetryDelay(int taskid, STATUS iStatus, bool bReschedule, int retryDelay)
        {
            return InnerSetTaskStatusWithRetryDelay(this.Database, taskid, iStatus, bReschedule, retryDelay);
        }

        /// <summary>
        /// Sets the status and asks for rescheduling.
        /// </summary>
        [MTAThread]
        public bool SetTaskStatus(int taskid, STATUS iStatus)
        {
            return SetTaskStatusEx(taskid, iStatus, true);
        }

        /// <summary>
        /// Sets the status without rescheduling.
        /// </summary>
        [MTAThread]
        public bool SetTaskStatusNoReschedule(int taskid, STATUS iStatus)
        {
            return SetTaskStatusEx(taskid, iStatus, false);
        }

        #endregion

        #region Discovery API

        /// <summary>
        /// Manages the specified discovery info.
        /// </summary>
        /// <param name="discoveryInfo">The discovery info.</param>
        /// <param name="errRet">The error code.</param>
        /// <returns>The computer id, or -1.</returns>
        [MTAThread]
        public int FindAndUpdateMachine(DISCOVERY_DATA discoveryInfo, out int errRet)
        {
            try
            {
                // errRet is set to 0 before the call, so a normal return reports 0 even when the
                // result is -1.
                errRet = 0;
                return InnerFindAndUpdateMachine(this.Database, discoveryInfo);
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                errRet = (int)TASKAPI_ERROR.TASKAPI_EXCEPTION;

                // Checked after the exception has been recorded. A database that cannot be reached
                // overrides the generic exception code.
                if (!this.Database.CanAccess)
                {
                    errRet = (int)TASKAPI_ERROR.CAN_NOT_ACCESS_DATABASE;
                }

                return -1;
            }
        }

        /// <summary>
        /// Acts only when dwInfoMask has DISCMETHOD_MANUAL; otherwise it returns -1 without a
        /// query. It returns the computer id found for szDeviceID, or -1. The Tcp address is
        /// rewritten only when the CBA bit is also set, the computer exists and the padded IP
        /// differs from the padded loopback literal.
        /// </summary>
        internal int InnerFindAndUpdateMachine(
            CyviViaDatabase database,
            DISCOVERY_DATA discoveryInfo)
        {
            if ((discoveryInfo.dwInfoMask & (uint)DISCMETHOD.DISCMETHOD_MANUAL) != 0)
            {

                int objectId = -1;
                
                if ((GetComputerObjid(database, discoveryInfo.szDeviceID, out objectId)) && 
                    ((discoveryInfo.dwInfoMask & (uint)DISCMETHOD.DISCMETHOD_CBA) != 0) &&
                    (objectId > 0))
                {
                    // Tcp stores addresses in padded form, so the incoming address is padded
                    // before both the comparison and the update.
                    string ip = IpAddressString.Pad(discoveryInfo.szIP);
                    if ("127.000.000.001" != ip)
                    {
                        // Updates every Tcp row of the computer with the new address.
                        database.ExecuteNonQueryP("UPDATE Tcp SET Address = ? WHERE Computer_Idn = ?", ip, objectId);
                    }
                }

                return objectId;

            }

            // Discovery records without the manual bit are not looked up here.
            return(-1);
            
        }

        /// <summary>
        /// Gets the computer objid.
        /// </summary>
        /// <param name="szDeviceID">The device ID.</param>
        /// <param name="objid">The objid.</param>
        /// <returns></returns>
        [MTAThread]
        public bool GetComputerObjid(string szDeviceID, out int objid)
        {
            // Runs the lookup on a fresh connection, which the using block disposes when done.
            using (CyviViaDatabase database = CyviViaDatabase.GetFresh())
            {
                return GetComputerObjid(database, szDeviceID, out objid);
            }
        }

        /// <summary>
        /// Looks up Computer_Idn by DeviceId on the given connection. It returns false with objid
        /// -1 when no row exists or the query fails.
        /// </summary>
        public bool GetComputerObjid(CyviViaDatabase myDb, string szDeviceID, out int objid)
        {
            objid = -1;

            try
            {
                string sql = "SELECT Computer_idn from Computer WHERE DeviceId = ?";

                DataRow row = myDb.ExecuteRowP(sql, szDeviceID);
                if (row == null)
                {
                    return false;
                }

                objid = System.Convert.ToInt32(row["Computer_Idn"]);

                return true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }
            
        }
        #endregion

        #region Utilities


        /// <summary>
        /// Passing NOCHANGE returns true at once, without touching the database.
        /// </summary>
        [MTAThread]
        public bool SetTaskAllWaitingMachinesStatusOnly(
            int taskid,
            MACSTATUS iStatus, 
            bool bAll
            )
        {
            if (iStatus == MACSTATUS.NOCHANGE)
            {
                return true;
            }

            try
            {
                Tasks.TaskMachine.SetWaitingMachinesStatus(
                    Database,
                    taskid,
                    iStatus,
                    bAll
                    );
                return true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }

        }
        /// <summary>
        /// Walks the task's machines through the shared _taskMachineEnum and updates each one's
        /// status by object id. A failure does not stop the loop, but it makes the method return
        /// false.
        /// </summary>
        [MTAThread]
        public bool SetTaskAllMachinesStatus(
            int taskid,
            MACSTATUS iStatus, 
            int iRetCode,
            int iWokeUp)
        {
            bool retVal = true;

            MACHINE_DATA macData;
            bool more = FindFirstTaskMachine(taskid, out macData);
            while (more)
            {
                // Machines are updated one at a time, each with its own UPDATE statement.
                if (!SetTaskMachineStatusWithObjid(taskid, macData.objid, (int)iStatus, iRetCode, iWokeUp))
                {
                    retVal = false;
                }
                more = FindNextTaskMachine(out macData);
            }

            return retVal;
        }

        /// <summary>
        /// True only when the shared database exists and its connection's state is Open.
        /// </summary>
        [MTAThread]
        public bool IsDatabaseConnected()
        {
            if (null == Database )
            {
                return false;
            }
            return (Database.Connection.State == ConnectionState.Open);
        }

        /// <summary>
        /// Maps a row from IDal-generated SQL into MACHINE_DATA by position: value i in the row
        /// belongs to columns[i]. The array must therefore be in the same order as the columns
        /// requested from GetSQL. Fields not in the list keep the defaults set below, and
        /// unrecognised names are skipped.
        /// </summary>
        private MACHINE_DATA GetMachineDataFromBnfRow(DataRow row, string[] columns)
        {
            MACHINE_DATA macData = new MACHINE_DATA();

            macData.taskid = 0;
            macData.iStatus = 0;
            macData.iRetCode = 0;
            macData.iWokeUp = 0;
            // All info-mask bits are set, and IPX and NetBIOS start as empty strings, before any
            // column is read.
            macData.dwInfoMask = 0xffffffff;
            macData.szIPX = "";
            macData.szNetBIOSName = "";

            for (int i = 0; i < columns.Length; i++)
            {

                if (columns[i] == Bnf.Computer.DeviceName)
                {
                    macData.szNetBIOSName = row[i].ToString().Trim();
                    continue;
                }
                if (columns[i] == Bnf.Computer.ID)
                {
                    macData.objid = System.Convert.ToInt32(row[i]);
                    continue;
                }
                if (columns[i] == Bnf.Computer.DeviceID)
                {
                    macData.szDeviceID = System.Convert.ToString(row[i]).Trim();
                    continue;
                }
                if (columns[i] == Bnf.Computer.DisplayName)
                {
                    macData.szDisplayName = System.Convert.ToString(row[i]).Trim();
                    continue;
                }
                if (columns[i] == Bnf.Computer.Type)
                {
                    macData.szType = System.Convert.ToString(row[i]).Trim();
                    continue;
                }
                if (columns[i] == Bnf.Computer.LoginName)
                {
                    macData.szLoginName = System.Convert.ToString(row[i]).Trim();
                    continue;
                }
                if (columns[i] == Bnf.Computer.InventoryServer)
                {
                    macData.szInventoryServer = System.Convert.ToString(row[i]).Trim();
                    continue;
                }
                if (columns[i] == Bnf.Computer.Network.NicAddress)
                {
                    macData.szMACAddress = System.Convert.ToString(row[i]).Trim();
                    continue;
                }
                if (columns[i] == Bnf.Computer.Network.TcpIp.Address)
                {
                    // Address and subnet mask are stored padded and are unpadded for callers. The
                    // other text fields are only trimmed.
                    macData.szIP = IpAddressString.Unpad(System.Convert.ToString(row[i]).Trim());
                    continue;
                }
                if (columns[i] == Bnf.Computer.Network.TcpIp.SubnetMask)
                {
                    macData.szIPSubnetMask = IpAddressString.Unpad(System.Convert.ToString(row[i]).Trim());
                    continue;
                }
                if (columns[i] == Bnf.Computer.Network.TcpIp.HostName)
                {
                    macData.szHostName = System.Convert.ToString(row[i]).Trim();
                    continue;
                }
                if (columns[i] == Bnf.Computer.OperatingSystem.Name)
                {
                    macData.szOSType = System.Convert.ToString(row[i]).Trim();
                    continue;
                }
                if (columns[i] == Bnf.Computer.OperatingSystem.Version)
                {
                    macData.szOSVersion = System.Convert.ToString(row[i]).Trim();
                    continue;
                }

            }


            return macData;
        }

        /// <summary>
        /// Reads one computer's identity and network attributes through IDal-generated SQL. Only
        /// the first result row is used. An empty result or a null table ends in the catch, with
        /// false and an empty MACHINE_DATA.
        /// </summary>
        [MTAThread]
        public bool GetMachineData(int objid, out MACHINE_DATA macData)
        {
            string where = String.Format("{0} = {1}", Bnf.Computer.ID, objid);
            String[] saValues = { Bnf.Computer.ID,
                                      Bnf.Computer.DeviceID,
                                      Bnf.Computer.DeviceName,
                                      Bnf.Computer.DisplayName,
                                      Bnf.Computer.Type, 
                                      Bnf.Computer.LoginName,
                                      Bnf.Computer.InventoryServer,
                                      Bnf.Computer.Network.NicAddress,
                                      Bnf.Computer.Network.TcpIp.Address,
                                      Bnf.Computer.Network.TcpIp.SubnetMask,
                                      Bnf.Computer.Network.TcpIp.HostName,
                                      Bnf.Computer.OperatingSystem.Name,
                                      Bnf.Computer.OperatingSystem.Version};

            try
                {
                    using (CyviViaDatabase localDatabase = CyviViaDatabase.GetFresh())
                    {
                        // GetSQL takes its arrays as object references passed by ref. The column
                        // list is a clone, so saValues keeps the order needed later for mapping.
                        object paramsGet = new string[] { "" };
                        object columns = saValues.Clone();
                        object temp = new string[] { "" };

                        // The SQL is built with the shared database's connection string and then
                        // run on the fresh connection.
                        var sql = localDatabase.IDal.GetSQL(this.Database.ConnectionString, where, ref (paramsGet), ref (temp), ref (columns), 0);
                        DataTable rows = localDatabase.ExecuteDataTable(sql);

                        if (rows == null)
                        {
                            throw new System.Exception("GetMachineData ExecuteDataTable Failed");
                        }
                        macData = GetMachineDataFromBnfRow(rows.Rows[0], saValues);
                        return true;
                    }
                }
                catch (System.Exception e)
                {
                    macData = new MACHINE_DATA();
                    ProcessException(e);
                    return false;
                }
        }

        /// <summary>
        /// Returns the bound-adapter physical addresses of a computer. When the first such row is
        /// missing or empty, it queries NIC addresses instead and returns every row of that second
        /// query. Only the first row decides whether the fallback runs.
        /// </summary>
        [MTAThread]
        public bool GetMachineMacAddresses(int objid, out string[] macAddresses)
        {
            try
            {
                string where = String.Format("{0} = {1}", Bnf.Computer.ID, objid);

                object params1 = new string[] { "" };
                object columns = new string[] { Bnf.Computer.Network.TcpIp.BoundAdapter.PhysicalAddress };
                object temp = new string[] { "" };

                var sql = this.Database.IDal.GetSQL(this.Database.ConnectionString,
                                                      where, ref (params1), ref (temp), ref (columns), 0);

                DataTable rows = this.Database.ExecuteDataTable(sql);

                string macAddress = "";

                if (rows.Rows.Count != 0)
                {
                    macAddress = System.Convert.ToString(rows.Rows[0][0]).Trim();
                }

                if (macAddress.Length == 0)
                {
                    columns = new string[] { Bnf.Computer.Network.NicAddress };
                    sql = this.Database.IDal.GetSQL(this.Database.ConnectionString,
                                                       where, ref (params1), ref (temp), ref (columns), 0);
                    rows = this.Database.ExecuteDataTable(sql);
                }

                // The array is sized from whichever query ran last.
                macAddresses = new string[rows.Rows.Count];
                for (int i = 0; i < rows.Rows.Count; i++)
                {
                    macAddresses[i] = System.Convert.ToString(rows.Rows[i][0]).Trim();
                }

                return true;
            }
            catch (System.Exception e)
            {
                macAddresses = new string[0];
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// Has no try/catch, so exceptions from the task update reach the caller.
        /// </summary>
        [MTAThread]
        public bool UpdateAllActiveTaskMachines(
            int taskid,
            int iStatus, 
            int iRetCode
            )
        {
            return Tasks.Task.UpdateAllActiveMachines(Database, taskid, iStatus, iRetCode);
        }

        /// <summary>
        /// Reads one attribute given as a full attribute path, for example one built by
        /// BuildBNFForAttribute. A DBNull value returns false with "". An empty result throws on
        /// Rows[0] and is recorded as an exception.
        /// </summary>
        [MTAThread]
        public bool GetMachineAttributeStrFromBNF(
            int objid,
            string bnf,
            out string attrValue
            )
        {
            attrValue = "";

            try
            {
                // The where clause spells the computer id path out as a literal and formats the
                // integer objid into it.
                string where = String.Format("\"Computer\".\"ID\" = {0}", objid);

                object params1 = new string[] { "" };
                object columns = new string[] { bnf };
                object temp = new string[] { "" };

                var sql = this.Database.IDal.GetSQL(this.Database.ConnectionString,
                                                      where, ref (params1), ref (temp), ref (columns), 0);

                DataTable rows = this.Database.ExecuteDataTable(sql);

                if (System.DBNull.Value == rows.Rows[0][0])
                {
                    return false;
                }

                attrValue = System.Convert.ToString(rows.Rows[0][0]).Trim();
                return true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }

        }


        /// <summary>
        /// Returns the script's owner id, or -1 when the row is missing or unreadable.
        /// </summary>
        [MTAThread]
        public int GetScriptFileOwnerIdn(string scriptFileName)
        {
            try
            {
                DataRow scriptRow = GetScriptDataRow(scriptFileName);
                return System.Convert.ToInt32(scriptRow["ConsoleUser_Idn"]);
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return -1;
            }
        }


        /// <summary>
        /// Returns the script's Private column, or -1 on any failure, including a missing row.
        /// </summary>
        [MTAThread]
        public int GetScriptFileState(string scriptFileName)
        {
            try
            {
                DataRow scriptRow = GetScriptDataRow(scriptFileName);
                return System.Convert.ToInt32(scriptRow["private"]);
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return -1;
            }
        }


        /// <summary>
        /// Returns true with the owner text when the lookup does not throw; otherwise false with an
        /// empty string.
        /// </summary>
        [MTAThread]
        public bool GetTaskOwner(int taskId, out string owner)
        {
            bool success = false;
            owner = string.Empty;

            try
            {
                owner = Tasks.Task.GetTaskOwner(CyviViaDatabase.Get(), taskId);
                success = true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
            }

            return success;
        }

        /// <summary>
        /// Returns the task's consoleuserid, or -1 when the task cannot be found.
        /// </summary>
        [MTAThread]
        public int GetTaskOwnerIdn(int taskId)
        {
            try
            {
                TASK_DATA taskData;
                if (!FindTask(taskId, out taskData))
                {
                    return -1;
                }

                return taskData.consoleuserid;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return -1;
            }
        }

        /// <summary>
        /// Explicit console user id. Only values above 0 take effect; anything else falls back to
        /// the registry.
        /// </summary>
        private int _userID;
        public int UserID
        {
            get
            {
                // A positive id set through the setter or SetCurrentConsoleUserIdn is used without
                // touching the registry.
                if (_userID > 0)
                    return _userID;
           
                RegistryKey currentUserKey = null;
                string managementSuitePath = "Software\\CyviVia\\ManagementSuite\\WinConsole";
               
                try
                {
                    currentUserKey = Registry.CurrentUser.OpenSubKey(managementSuitePath);
                    if (null != currentUserKey)
                    {
                        // The registry result is not cached, so every read without an explicit id
                        // opens the key again. A missing SessionData value converts to 0, and 0
                        // means ADMINISTRATOR.
                        int sessionData = System.Convert.ToInt32(currentUserKey.GetValue("SessionData"));
                        return (sessionData != 0) ? sessionData : (int)CONSOLE_USERS.ADMINISTRATOR;
                    }

                    return (int)CONSOLE_USERS.ADMINISTRATOR;
                }
                finally
                {
                    // The key is closed in finally, so it is closed even when the conversion
                    // throws.
                    if (currentUserKey != null)
                    {
                        currentUserKey.Close();
                    }
                }
            }
            set
            {
                _userID = value;
            }
        }

        [MTAThread]
        public int GetCurrentConsoleUserIdn()
        {
            return UserID;
        }


        /// <summary>
        /// Asks Tasks.Task whether the current console user is an administrator. Errors are not
        /// caught.
        /// </summary>
        [MTAThread]
        public bool IsAdministrator()
        {

            return Tasks.Task.IsAdministrator(Database, UserID);
        }

        /// <summary>
        /// Returns "" when the component path or attribute is not found in the schema. Otherwise it
        /// reads the value through IDal-generated SQL. Errors, including an empty result, reach the
        /// caller.
        /// </summary>
        internal string GetAttributeString(CyviViaDatabase database, int computerId, string component, string attribute)
        {
            if (!DoesAttributeExist(component, attribute))
                return "";
            String where = String.Format("{0} = {1}", Bnf.Computer.ID, computerId);
            object paramsGet = new string[] { "" };
            object columns = new string[] { BuildBNFForAttribute(component, attribute) };
            object temp = new string[] { "" };

            var sql = database.IDal.GetSQL(this.Database.ConnectionString,
                                                   where, ref (paramsGet), ref (temp), ref (columns), 0);
            DataTable rows = database.ExecuteDataTable(sql);
            return System.Convert.ToString(rows.Rows[0][0]).Trim();
        }

        /// <summary>
        /// Returns one attribute value for a computer. bCreateIfNotThere only skips the schema
        /// check; this method creates nothing. Failures, including an empty result, are recorded
        /// and return false.
        /// </summary>
        [MTAThread]
        public bool GetMachineAttributeValueStrEx(
            int objid,
            String component,
            String attribute,
            bool bCreateIfNotThere, 
            out String attrValue)
        {
            attrValue = "";
            if (!bCreateIfNotThere && !DoesAttributeExist(component, attribute))
                return false;

            try
            {
                String where = String.Format("{0} = {1}", Bnf.Computer.ID, objid);

                object paramsGet = new string[] { "" };
                object columns = new string[] { BuildBNFForAttribute(component, attribute) };
                object temp = new string[] { "" };

                var sql = this.Database.IDal.GetSQL(this.Database.ConnectionString,
                                                      where, ref (paramsGet), ref (temp), ref (columns), 0);
                DataTable rows = this.Database.ExecuteDataTable(sql);
                attrValue = System.Convert.ToString(rows.Rows[0][0]).Trim();
                return true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }

        }

        /// <summary>
        /// Writes a string attribute through IDal.CreateUserDefinedAttribute with type VARCHAR and
        /// empty description and hidden flags. objid is cast to int, so it must fit in that range.
        /// </summary>
        [MTAThread]
        public bool SetMachineAttributeValueStr(
            long objid,
            String szComponent,
            String szAttribute,
            String szValue
            )
        {
            try
            {
                this.Database.IDal.CreateUserDefinedAttribute(
                    this.Database.ConnectionString,
                    (int)objid,
                    szComponent,
                    szAttribute,
                    "VARCHAR",
                    "",     //Description
                    "",     //Uahidden
                    szValue);
                return true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// Finds the subnet mask for one of a computer's bound-adapter IPs. The first row with a
        /// non-empty mask and an IP equal to the padded input wins. Otherwise the first non-empty
        /// mask found is returned, and false only when no row has a mask. Example: rows (A, empty),
        /// (B, m1), (C, m2) give m2 for C and m1 for any other address.
        /// </summary>
        [MTAThread]
        public bool GetMachineSubnetMask(int objectId, string ipAddress, out string subnetMask)
        {
            try
            {
                // Stored addresses are padded, so the input is padded before comparing.
                string myIpAddr = IpAddressString.Pad(ipAddress);

                string where = String.Format("{0} = {1}", Bnf.Computer.ID, objectId);

                object paramsGet = new string[] { "" };

                object columns = new string[] { Bnf.Computer.Network.TcpIp.BoundAdapter.IPAddress,
                                                Bnf.Computer.Network.TcpIp.BoundAdapter.SubnetMask };
                                              
                object temp = new string[] { "" };

                string sql = this.Database.IDal.GetSQL(this.Database.ConnectionString,
                                                           where, ref (paramsGet), ref (temp), ref (columns), 0);

                DataTable rows = this.Database.ExecuteDataTable(sql);

                subnetMask = "";

                string defaultSubnetMask = "";

                for (int i = 0; i < rows.Rows.Count; i++)
                {
                    string subnetValue = System.Convert.ToString(rows.Rows[i][1]).Trim();
                    if (0 != subnetValue.Length)
                    {
                        string ipValue = System.Convert.ToString(rows.Rows[i][0]).Trim();
                        if (ipValue == myIpAddr)
                        {
                            subnetMask = IpAddressString.Unpad(subnetValue);
                            return true;
                        }
                        if (0 == defaultSubnetMask.Length)
                        {
                            defaultSubnetMask = IpAddressString.Unpad(subnetValue);
                        }
                    }
                }

                subnetMask = defaultSubnetMask;
                return  0 != subnetMask.Length;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                subnetMask = "";
                return false;
            }
        }

        #region Legacy functions (to potentially be removed)
        /// <summary>
        /// Creates a machine directly from loose fields. No lookup is made first, so objid is
        /// MACHINE_DATA's default, and Update inserts a new Computer row when that is not positive.
        /// Returns the new id, or 0 on failure.
        /// </summary>
        [MTAThread]
        public int AddMachineEx(
            string deviceName,
            string displayName,
            string deviceId,
            string mac,
            string ipAddress,
            string type,
            string scanType,
            string inventoryServer)
        {
            MachineDataClass newMachine = new MachineDataClass(new MACHINE_DATA() {
                                                                        szNetBIOSName = deviceName,
                                                                        szDisplayName = displayName,
                                                                        szDeviceID = deviceId,
                                                                        szMACAddress = mac,
                                                                        szIP = ipAddress,
                                                                        szType = type,
                                                                        szScanType = scanType,
                                                                        szInventoryServer = inventoryServer
                                                                        });

            return newMachine.Update(this.Database);
        }
        #endregion
        /// <summary>
        /// Returns only the message text of the last recorded exception, which may be null if none
        /// has occurred.
        /// </summary>
        [MTAThread]
        public void GetLastException(out string exception)
        {
            exception = _sLastException;
        }

        [MTAThread]
        public TASKAPI_ERROR GetLastError()
        {
            return _lastError;
        }

        [MTAThread]
        private void SetLastError(TASKAPI_ERROR lastError)
        {
            _lastError = lastError;
        }
        /// <summary>
        /// Central error recorder for instance methods. It logs the full exception text, stores the
        /// message and sets TASKAPI_EXCEPTION, without clearing anything set before.
        /// </summary>
        protected void ProcessException(System.Exception exp)
        {
            Diagnostics.RollingLog.Log("Exception: {0}\n", exp.ToString());
            _sLastException = exp.Message;
            _lastError = TASKAPI_ERROR.TASKAPI_EXCEPTION;
        }

        /// <summary>
        /// Compares trimmed, lower-cased text. Example: " Network " matches "network". A null
        /// element or a null search string throws.
        /// </summary>
        protected bool IsStringInArray(string findString, string[] arrayOfStrings)
        {
            string compareString = findString.ToLower().Trim();
            for (int i = 0; i < arrayOfStrings.Length; i++)
            {
                string sSrc = arrayOfStrings[i].ToLower().Trim();
                if (compareString == sSrc)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Turns row 0 of a two-dimensional IDal array into strings, taking the length from the
        /// last dimension. Example: an array of shape [1, 3] gives three strings.
        /// </summary>
        protected string[] DALSafeArrayToStingArray(Array dalSafeArray)
        {
            int length = dalSafeArray.GetLength(dalSafeArray.Rank - 1);
            string[] stringArray = new string[length];
            for (int i = 0; i < length; i++)
                stringArray[i] = System.Convert.ToString(dalSafeArray.GetValue(0, i));
            return stringArray;
        }

        /// <summary>
        /// Splits a component path on '-', trims each part and drops a leading "Computer" part.
        /// Example: " Computer - Network - TCPIP" gives ["Network", "TCPIP"], and "" gives an empty
        /// array.
        /// </summary>
        protected string[] GetComponentParts(string component)
        {
            if (component.Length == 0)
            {
                return new string[0];
            }
            string[] parts = component.Split('-');
            if (parts == null || parts.Length == 0)
            {
                return new string[0];
            }


            //for some reason we are getting a leading space on our components
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = parts[i].Trim();
            }

            if (String.Compare("Computer", parts[0].Trim(), true) == 0)
            {
                string[] temp = new string[parts.Length - 1];
                System.Array.Copy(parts, 1, temp, 0, temp.Length);
                return temp;
            }


            return parts;
        }

        /// <summary>
        /// Walks the component path one level at a time. It asks the IDal for the child components
        /// of the current path and stops with false when a part is missing, then checks the
        /// attribute list of the final path. Example: "Network - TCPIP" with "Address" checks
        /// "Network" under Computer, then "TCPIP" under Computer."Network", then "Address" under
        /// Computer."Network"."TCPIP".
        /// </summary>
        protected bool DoesAttributeExist(string component, string attribute)
        {
            component.Trim();
            string[] parts = GetComponentParts(component);
            string currentTree = "Computer";
            try
            {
                for (int i = 0; i < parts.Length; i++)
                {
                    string subComponent = parts[i].Trim();
                    Array subComponents = this.Database.IDal.OpenComponentSet(this.Database.ConnectionString, currentTree);
                    if (null == subComponents)
                        return false;
                    if (!IsStringInArray(
                               subComponent,
                               DALSafeArrayToStingArray(subComponents)))

                    {
                        return false;
                    }

                    // Each matched part is appended in quotes, the same path form
                    // BuildBNFForAttribute produces.
                    currentTree = currentTree + ".\"" + subComponent + "\"";
                }
                Array attributes = this.Database.IDal.OpenAttributeSet(this.Database.ConnectionString, currentTree);
                return IsStringInArray(
                           attribute,
                           DALSafeArrayToStingArray(attributes));
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// Builds a quoted attribute path. Example: component "Network - TCPIP" and attribute
        /// "Address" give Computer."Network"."TCPIP"."Address". Empty parts are skipped.
        /// </summary>
        protected string BuildBNFForAttribute(string component, string attribute)
        {
            string bnf = "Computer";
            string[] parts = GetComponentParts(component);
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].Length == 0) continue;
                bnf = bnf + ".\"" + parts[i].Trim() + "\"";
            }
            bnf = bnf + ".\"" + attribute.Trim() + "\"";
            return bnf;
        }

        /// <summary>
        /// Resolves the MAC to a computer first. The machine counts as a holding-queue server when
        /// PXEHOLDINGQUEUE has a row for that computer. Errors give false.
        /// </summary>
        [MTAThread]
        public bool IsPxeHoldingQueueServer(string pszMacAddress)
        {
            int objid;
            if (!FindObjidViaMACAddress(pszMacAddress, out objid))
            {
                return false;
            }


            try
            {
                if (0 < this.Database.ExecuteScalarP("SELECT COUNT(*) FROM PXEHOLDINGQUEUE WHERE Computer_Idn = ?", objid))
                    return true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
            }
            return false;
        }

        /// <summary>
        /// Returns the trimmed PXEStatus text, or "" on any failure, including a missing row.
        /// </summary>
        [MTAThread]
        public string GetPxeHoldingQueueStatus(int computerIdn)
        {
            try
            {
                DataRow row = this.Database.ExecuteRowP("select PXEStatus from CyviVia WHERE Computer_Idn = ?", computerIdn);
                return row["PXEStatus"].ToString().Trim();
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Updates the existing status row, found by its own id, when one exists for the computer;
        /// otherwise it inserts one. Failures give false and are not recorded.
        /// </summary>
        [MTAThread]
        public bool SetPxeHoldingQueueStatus(int computerIdn, string pxeStatus)
        {
            try
            {
                int cyviviaIdn = this.Database.ExecuteScalarP("select CyviVia_Idn from CyviVia where Computer_Idn = ?", computerIdn);
                if (cyviviaIdn > 0)
                {
                    this.Database.ExecuteUpdate("CyviVia", new string[] { "PXEStatus" },
                                                       new object[] { pxeStatus }, cyviviaIdn);
                }
                else
                {
                    this.Database.ExecuteInsert("CyviVia", new string[] { "Computer_Idn", "PXEStatus" },
                                                       new object[] { computerIdn, pxeStatus });
                }

                return true;
            }
            catch (System.Exception)
            {
                return false;
            }             
        }

        /// <summary>
        /// Instance wrapper over the static reset, using the shared database.
        /// </summary>
        [MTAThread]
        public bool ResetPXEHoldingQueueForTask(int nTId)
        {
            return ResetPXEHoldingQueueForTask(this.Database, nTId);
        }

        /// <summary>
        /// Applies ordered INI checks to the script file, which should be a full path since the
        /// profile API is given only this name. OWNER/PXE=YES accepts at once. Otherwise
        /// OWNER/OSDPLUG must be TRUE, MACHINES/BEGINDOS must be TRUE, MAX_MC_FAILURES_THREADS must
        /// not be 0 (a missing key reads as 1), and MULTICAST_1/FILE must be empty.
        /// </summary>
        [MTAThread]
        public bool CanScriptBeRunFromDos(String scriptName)
        {
            // Owner-section parameters =========================================================
            // .1) does pxe boot

            int cb = 256;
            StringBuilder sRetVal = new StringBuilder(256);
            // The same buffer is reused for every read, and each call overwrites it. ToUpper makes
            // the comparisons ignore case.
            GetPrivateProfileString("OWNER", "PXE", "", sRetVal, cb, scriptName);

            if (sRetVal.ToString().ToUpper() == "YES")
            {
                return true; // Custom PXE scripts always accepted
            }

            // .2) is DOS/BOOTWIZ script
            GetPrivateProfileString("OWNER", "OSDPLUG", "", sRetVal, cb, scriptName);

            if (sRetVal.ToString().ToUpper() != "TRUE")
            {
                return false;
            }

            // Machines-section parameters =========================================================
            // .1) does pxe boot type
            cb = 256;
            GetPrivateProfileString("MACHINES", "BEGINDOS", "", sRetVal, cb, scriptName);

            if (sRetVal.ToString().ToUpper() != "TRUE")
            {
                return false;
            }

            // Job-parameter-section parameters =========================================================
            // .1) cannot support multiple machines.... not valid in DOS
            if (GetPrivateProfileInt("JOBPARAM", "MAX_MC_FAILURES_THREADS", 1, scriptName) == 0)
            {
                return false; // ldmain logic should treat "0" as "1"... this should never happen
            }

            // Multicast-section parameters =========================================================
            // .1) require unique (in-use) multicast name
            cb = 256;
            GetPrivateProfileString("MULTICAST_1", "FILE", "", sRetVal, cb, scriptName);
            if (sRetVal.ToString().Length != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same sequence of checks as the DOS version, except that the boot flag read is
        /// MACHINES/BEGINWINPE.
        /// </summary>
        [MTAThread]
        public bool CanScriptBeRunFromWinpe(String scriptName)
        {
            // Owner-section parameters =========================================================
            // .1) does pxe boot
            int cb = 256;
            StringBuilder sRetVal = new StringBuilder(256);
            GetPrivateProfileString("OWNER", "PXE", "", sRetVal, cb, scriptName);

            if (sRetVal.ToString().ToUpper() == "YES")
            {
                return true; // Custom PXE scripts always accepted
            }

            // .2) is DOS/BOOTWIZ script
            GetPrivateProfileString("OWNER", "OSDPLUG", "", sRetVal, cb, scriptName);

            if (sRetVal.ToString().ToUpper() != "TRUE")
            {
                return false;
            }

            // Machines-section parameters =========================================================
            // .1) does pxe boot type
            cb = 256;
            GetPrivateProfileString("MACHINES", "BEGINWINPE", "", sRetVal, cb, scriptName);

            if (sRetVal.ToString().ToUpper() != "TRUE")
            {
                return false;
            }

            // Job-parameter-section parameters =========================================================
            // .1) cannot support multiple machines.... not valid in DOS
            if (GetPrivateProfileInt("JOBPARAM", "MAX_MC_FAILURES_THREADS", 1, scriptName) == 0)
            {
                return false; // ldmain logic should treat "0" as "1"... this should never happen
            }

            // Multicast-section parameters =========================================================
            // .1) require unique (in-use) multicast name. Multicast is not support in winpe!
            cb = 256;
            GetPrivateProfileString("MULTICAST_1", "FILE", "", sRetVal, cb, scriptName);
            if (sRetVal.ToString().Length != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same sequence again, with MACHINES/BEGINLINUXPE as the boot flag.
        /// </summary>
        [MTAThread]
        public bool CanScriptBeRunFromLinuxpe(String scriptName)
        {
            // Owner-section parameters =========================================================
            // .1) does pxe boot
            int cb = 256;
            StringBuilder sRetVal = new StringBuilder(256);
            GetPrivateProfileString("OWNER", "PXE", "", sRetVal, cb, scriptName);

            if (sRetVal.ToString().ToUpper() == "YES")
            {
                return true; // Custom PXE scripts always accepted
            }

            // .2) is DOS/BOOTWIZ script
            GetPrivateProfileString("OWNER", "OSDPLUG", "", sRetVal, cb, scriptName);

            if (sRetVal.ToString().ToUpper() != "TRUE")
            {
                return false;
            }

            // Machines-section parameters =========================================================
            // .1) does pxe boot type
            cb = 256;
            GetPrivateProfileString("MACHINES", "BEGINLINUXPE", "", sRetVal, cb, scriptName);

            if (sRetVal.ToString().ToUpper() != "TRUE")
            {
                return false;
            }

            // Job-parameter-section parameters =========================================================
            // .1) cannot support multiple machines.... not valid in DOS
            if (GetPrivateProfileInt("JOBPARAM", "MAX_MC_FAILURES_THREADS", 1, scriptName) == 0)
            {
                return false; // ldmain logic should treat "0" as "1"... this should never happen
            }

            // Multicast-section parameters =========================================================
            // .1) require unique (in-use) multicast name. Multicast is not support in linuxpe!
            cb = 256;
            GetPrivateProfileString("MULTICAST_1", "FILE", "", sRetVal, cb, scriptName);
            if (sRetVal.ToString().Length != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Walks the computer's incomplete "Execute INI Script" tasks and returns the first whose
        /// script passes CanScriptBeRunFromDos. Each script is read from the ldmain\scripts share
        /// on the core server, under the file name decoded from the configuration parameters.
        /// </summary>
        [MTAThread]
        public bool FindFirstIncompleteDOSTask(int objectId, out int taskId)
        {
            taskId = 0;

            try
            {
                 if (!FindFirstIncompleteScriptTask(objectId, out taskId))
                {
                    return false;
                }

                String szNetBIOSResolver;
                GetCoreServerName(out szNetBIOSResolver);

                string scriptPath = String.Format(@"\\{0}\ldmain\scripts", szNetBIOSResolver);

                TASK_CFG_DATA cfgData;
                TASK_DATA taskData;
                // The do-while tests the first task already returned by FindFirst before fetching
                // more, so no id is skipped.
                do
                {
                    // A task whose record or configuration cannot be read is skipped rather than
                    // ending the search.
                    if (FindTask(taskId, out taskData)
                     && FindTaskConfiguration(taskData.cfgid, out cfgData)
                     && CanScriptBeRunFromDos(scriptPath + @"\" + Encoding.UTF8.GetString(cfgData.sParams).TrimEnd('\0')))
                     {
                        return true;
                     }
                }
                while (FindNextIncompleteScriptTask(out taskId));
                return false;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
            }

            return false;
        }

        /// <summary>
        /// WinPE counterpart, identical except that it uses CanScriptBeRunFromWinpe.
        /// </summary>
        [MTAThread]
        public bool FindFirstIncompleteWinpeTask(int objectId, out int taskId)
        {
            taskId = 0;

            try
            {
                 if (!FindFirstIncompleteScriptTask(objectId, out taskId))
                {
                    return false;
                }

                String szNetBIOSResolver;
                GetCoreServerName(out szNetBIOSResolver);

                string scriptPath = String.Format(@"\\{0}\ldmain\scripts", szNetBIOSResolver);

                TASK_CFG_DATA cfgData;
                TASK_DATA taskData;
                do
                {
                    if (FindTask(taskId,out taskData)
                     && FindTaskConfiguration(taskData.cfgid, out cfgData)
                     && CanScriptBeRunFromWinpe(scriptPath + @"\" + Encoding.UTF8.GetString(cfgData.sParams).TrimEnd('\0')))
                     {
                        return true;
                     }
                }
                while (FindNextIncompleteScriptTask(out taskId));

                return false;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
            }

            return false;
        }

        /// <summary>
        /// Linux PE counterpart, using CanScriptBeRunFromLinuxpe.
        /// </summary>
        [MTAThread]
        public bool FindFirstIncompleteLinuxpeTask(int objectId, out int taskId)
        {
            taskId = 0;

            try
            {
                 if (!FindFirstIncompleteScriptTask(objectId, out taskId))
                {
                    return false;
                }

                String szNetBIOSResolver;
                GetCoreServerName(out szNetBIOSResolver);

                var scriptPath = String.Format(@"\\{0}\ldmain\scripts", szNetBIOSResolver);

                TASK_CFG_DATA cfgData;
                TASK_DATA taskData;
                do
                {
                    if (FindTask(taskId, out taskData)
                     && FindTaskConfiguration(taskData.cfgid, out cfgData)
                     && CanScriptBeRunFromLinuxpe(scriptPath + @"\" + Encoding.UTF8.GetString(cfgData.sParams).TrimEnd('\0')))
                     {
                        return true;
                     }
                }
                while (FindNextIncompleteScriptTask(out taskId));
                return false;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
            }

            return false;
        }

        /// <summary>
        /// Tries DOS first, then WinPE. Each search starts its own enumeration, so a DOS match is
        /// preferred even when a WinPE task comes earlier.
        /// </summary>
        [MTAThread]
        public bool FindFirstIncompleteDOSorWinpeTask(int objectId, out int taskId)
        {
            if (FindFirstIncompleteDOSTask(objectId, out taskId))
            {
                return true;
            }
            if (FindFirstIncompleteWinpeTask(objectId, out taskId))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Same preference order with Linux PE added last.
        /// </summary>
        [MTAThread]
        public bool FindFirstIncompletePETask(int objectId, out int taskId)
        {
            if (FindFirstIncompleteDOSTask(objectId, out taskId))
            {
                return true;
            }
            if (FindFirstIncompleteWinpeTask(objectId, out taskId))
            {
                return true;
            }

            if (FindFirstIncompleteLinuxpeTask(objectId, out taskId))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Loads the ids of the computer's tasks in FAILED, FAILED_DONTRETRY or UNREACHABLE state
        /// whose configuration uses the "Execute INI Script" executable, and returns the first. An
        /// empty result releases the holder and gives -1.
        /// </summary>
        internal bool InnerFindFirstIncompleteScriptTask(CyviViaDatabase myDb, int objid, out int taskId)
        {
            taskId = 0;

            try
            {
                string sql = @"SELECT LD_TASK_IDN from LD_TASK_MACHINE 
					WHERE COMPUTER_IDN = ? AND MAC_STATUS IN ( ?, ?, ? ) AND LD_TASK_IDN IN (
						SELECT T.LD_TASK_IDN FROM LD_TASK T, LD_TASK_CONFIG TC, LD_SCHEDULE_EXE SE
						WHERE SE.EXE_NAME = ?
						AND T.LD_TASK_CONFIG_IDN = TC.LD_TASK_CONFIG_IDN
						AND TC.LD_SCHEDULE_EXE_IDN = SE.LD_SCHEDULE_EXE_IDN)";

                _taskIds.Get().Table = myDb.ExecuteDataTableP(sql, objid, (int)MACSTATUS.FAILED, (int)MACSTATUS.FAILED_DONTRETRY, (int)MACSTATUS.UNREACHABLE, "Execute INI Script");

                if (_taskIds.Get().IsEnd)
                {
                    _taskIds.Release();
                    taskId = -1;
                    return false;
                }

                return FindNextIncompleteScriptTask(out taskId);
            }
            catch (System.Exception e)
            {
                taskId = -1;
                ProcessException(e);
                return false;
            }

        }
        /// <summary>
        /// Runs the first search against the shared database.
        /// </summary>
        [MTAThread]
        public bool FindFirstIncompleteScriptTask(int objid, out int taskId)
        {
            return InnerFindFirstIncompleteScriptTask(this.Database, objid, out taskId);
        }

        /// <summary>
        /// Returns the next task id from _taskIds, or -1 once they are used up or a read fails. The
        /// holder is released in both cases.
        /// </summary>
        [MTAThread]
        public bool FindNextIncompleteScriptTask(out int taskId)
        {
            try
            {
                if (_taskIds.Get().IsEnd)
                {
                    _taskIds.Release();
                    taskId = -1;
                    return false;
                }

                DataRow row = _taskIds.Get().GetNextRow();
                taskId = System.Convert.ToInt32(row["LD_TASK_IDN"]);
                return true;
            }
            catch (System.Exception e)
            {
                taskId = -1;
                _taskIds.Release();
                ProcessException(e);
                return false;
            }

        }

        #endregion

        #region MCReps (Domain Reps, too)

        /// <summary>
        /// Loads every computer whose SubnetDomainRep attribute equals 1 and returns the first as
        /// MACHINE_DATA.
        /// </summary>
        [MTAThread]
        public bool FindFirstMCRepMachine(out MACHINE_DATA macData)
        {

            CyviViaDatabase database = CyviViaDatabase.Get();

            string where = String.Format("{0} = 1", Bnf.Computer.CyviViaManagement.SubnetDomainRep);

            object paramsGet = new string[] { "" };
            // This column order must stay identical to the array in FindNextMCRepMachine, which
            // maps the row values back by position.
            object columns = new string[] {
                                   Bnf.Computer.ID,
                                   Bnf.Computer.DeviceID,
                                   Bnf.Computer.DisplayName,
                                   Bnf.Computer.Type,
                                   Bnf.Computer.LoginName,
                                   Bnf.Computer.InventoryServer,
                                   Bnf.Computer.Network.NicAddress,
                                   Bnf.Computer.Network.TcpIp.Address,
                                   Bnf.Computer.Network.TcpIp.SubnetMask,
                                   Bnf.Computer.Network.TcpIp.HostName};
            object temp = new string[] { "" };

            try
            {
                var sql = this.Database.IDal.GetSQL(this.Database.ConnectionString,
                                                   where, ref (paramsGet), ref (temp), ref (columns), 0);
                _MCRepsTable.Get().Table = database.ExecuteDataTable(sql);

                return FindNextMCRepMachine(out macData);
            }
            catch (System.Exception e)
            {
                _MCRepsTable.Release();
                macData = new MACHINE_DATA();
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// Converts the next rep row using a copy of the column list from FindFirstMCRepMachine.
        /// Errors are logged and release the holder.
        /// </summary>
        [MTAThread]
        public bool FindNextMCRepMachine(out MACHINE_DATA macData)
        {

            try
            {
                if (_MCRepsTable.Get().IsEnd)
                {
                    _MCRepsTable.Release();
                    macData = new MACHINE_DATA();
                    return false;
                }

                DataRow row = _MCRepsTable.Get().GetNextRow();

                string[] columns = {
                                       Bnf.Computer.ID,
                                       Bnf.Computer.DeviceID,
                                       Bnf.Computer.DisplayName,
                                       Bnf.Computer.Type,
                                       Bnf.Computer.LoginName,
                                       Bnf.Computer.InventoryServer,
                                       Bnf.Computer.Network.NicAddress,
                                       Bnf.Computer.Network.TcpIp.Address,
                                       Bnf.Computer.Network.TcpIp.SubnetMask,
                                       Bnf.Computer.Network.TcpIp.HostName};

                macData = GetMachineDataFromBnfRow(row, columns);
                return true;

            }
            catch (System.Exception e)
            {
                _MCRepsTable.Release();
                macData = new MACHINE_DATA();
                Diagnostics.RollingLog.Log(e.ToString());
                return false;
            }
        }


        // TDL Script stuff ==============================================
        [MTAThread]
        public bool WriteScriptToDisk(int CUSTOM_SCRIPT_IDN)
        {
            // Copies a stored custom script to the scripts share of this machine, then deletes its
            // database row. The delete runs only after the writer has closed without error. A
            // missing row throws on Rows[0], is recorded and returns false.
            try
            {
                DataSet ds = new DataSet();
                if (ReadScriptFromDB(CUSTOM_SCRIPT_IDN, out ds))
                {
                    string SCRIPT_FILENAME = (string)ds.Tables["CUSTOM_SCRIPT"].Rows[0]["SCRIPT_FILENAME"];
                    string SCRIPT_CONTENTS = (string)ds.Tables["CUSTOM_SCRIPT"].Rows[0]["SCRIPT_CONTENTS"];

                    // The path is the share path, which ends in a backslash, followed by the
                    // stored file name. An existing file of that name is overwritten.
                    using (StreamWriter writeFile = new StreamWriter(GetScriptsDirectoryPath() + SCRIPT_FILENAME))
                    {
                        writeFile.Write(SCRIPT_CONTENTS);
                    }

                    DeleteScriptFromDB(CUSTOM_SCRIPT_IDN);
                }
                else
                {
                    return false;
                }


                return true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
            }

            return false;
        }

        private String GetScriptsDirectoryPath()
        {
            // Builds a UNC path from this machine's own name, ending in a separator. Example:
            // machine CORE1 gives "\\CORE1\ldmain\scripts\".
            string hostName = "\\\\" + System.Environment.MachineName;
            return hostName + @"\ldmain\scripts" + @"\";
        }

        [MTAThread]
        public int WriteScriptToDB(string FILE_PATH)
        {
            // Moves a script file into CUSTOM_SCRIPT under its bare file name and deletes the file
            // after the insert returns. An empty or unreadable file gives -1 and keeps the file.
            try
            {
                string FILE_NAME = Path.GetFileName(FILE_PATH);
                string SCRIPT_CONTENTS = ReadScriptFromDisk(FILE_PATH);

                //just to make sure the file wasn't empty
                if (SCRIPT_CONTENTS != "")
                {
                    CyviViaDatabase database = CyviViaDatabase.Get();
                    int resultOfInsert = database.ExecuteInsert("CUSTOM_SCRIPT",
                                        new string[] { "SCRIPT_FILENAME", "SCRIPT_CONTENTS" },
                                        new object[] { FILE_NAME, SCRIPT_CONTENTS });

                    DeleteScriptFromDisk(FILE_PATH);

                    // Returns ExecuteInsert's result even if the file deletion failed.
                    return resultOfInsert;
                }

                return -1; // If the script failed
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return -1;
            }
        }

        /// <summary>
        /// Reads line by line and ends every line, including the last, with Environment.NewLine, so
        /// line endings are normalised. Example: "a\nb" becomes "a\r\nb\r\n" on Windows. Any read
        /// error returns "", which WriteScriptToDB treats as an empty script.
        /// </summary>
        protected string ReadScriptFromDisk(string FILE_PATH)
        {
            try
            {
                using (StreamReader readFile = new StreamReader(FILE_PATH))
                {
                    string CONTENTS = "";
                    string TEMP;

                    while ((TEMP = readFile.ReadLine()) != null)
                    {
                        CONTENTS += TEMP + Environment.NewLine;
                    }

                    return CONTENTS;
                }
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return "";
            }
        }

        protected bool DeleteScriptFromDisk(string FILE_PATH)
        {
            try
            {
                // Returns false only when the delete throws. FileInfo.Delete does not throw for a
                // file that is already gone.
                System.IO.FileInfo DeleteFile = new FileInfo(FILE_PATH);

                DeleteFile.Delete();
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }

            return true;
        }

        [MTAThread]
        public bool ReadScriptFromDB(int CUSTOM_SCRIPT_IDN, out DataSet ds)
        {
            try
            {

                CyviViaDatabase database = CyviViaDatabase.Get();

                // The integer id is formatted into the SQL as text. Success here only means the
                // query ran; the set may hold no rows.
                ds = database.ExecuteDataSet
                    ("Select SCRIPT_FILENAME, SCRIPT_CONTENTS " +
                    "From CUSTOM_SCRIPT " +
                    "Where CUSTOM_SCRIPT_IDN = " + CUSTOM_SCRIPT_IDN.ToString());

                return true;
            }
            catch (System.Exception e)
            {
                ds = new DataSet();
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// Deletes the CUSTOM_SCRIPT row by id and reports whether the call completed.
        /// </summary>
        protected bool DeleteScriptFromDB(int CUSTOM_SCRIPT_IDN)
        {
            try
            {
                CyviViaDatabase database = CyviViaDatabase.Get();

                database.ExecuteDelete("CUSTOM_SCRIPT", CUSTOM_SCRIPT_IDN);

                return true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }
        }
        // ================================================================

        [MTAThread]
        public int GetExeIDForTask(int id)
        {
            // Returns the schedule executable id behind a task's configuration, or -1 with a log
            // entry when the query throws.
            try
            {
                CyviViaDatabase database = CyviViaDatabase.Get();
                return database.ExecuteScalarP("SELECT SE.LD_SCHEDULE_EXE_IDN from LD_SCHEDULE_EXE se, LD_TASK t, LD_TASK_CONFIG tc WHERE t.LD_TASK_IDN = ? AND t.LD_TASK_CONFIG_IDN = tc.LD_TASK_CONFIG_IDN AND tc.LD_SCHEDULE_EXE_IDN = se.LD_SCHEDULE_EXE_IDN", id);
            }
            catch (System.Exception e)
            {
                Diagnostics.RollingLog.Log(String.Format("GetExeIDForTask Failed on ID {0}: {1}", id, e.Message));
                return -1;
            }
        }
      
        /// <summary>
        /// Returns a string array of shape [2, n]. Row 0 holds configuration ids and row 1 holds
        /// their names, for configurations whose executable EXE_UNC is "DBRollup.exe". Example: (4,
        /// "Nightly") and (9, "Weekly") give [0,0]="4", [0,1]="9", [1,0]="Nightly", [1,1]="Weekly".
        /// Errors give an empty array of shape [0, 0].
        /// </summary>
        [MTAThread]
        public Array GetRollUpJobs()
        {

            try
            {
                int count = 0;

                ArrayList list1 = new ArrayList();
                ArrayList list2 = new ArrayList();

                CyviViaDatabase database = CyviViaDatabase.Get();
                string sql = "Select ld_task_config.LD_TASK_CONFIG_IDN, ld_task_config.CFG_NAME From ld_task_config inner join ld_schedule_exe on ld_task_config.LD_SCHEDULE_EXE_IDN = ld_schedule_exe.LD_SCHEDULE_EXE_IDN Where EXE_UNC = ?";

                IDataReader reader = database.ExecuteReaderP(sql, "DBRollup.exe");
                while (reader.Read())
                {
                    list1.Add(reader.GetValue(0).ToString());
                    list2.Add(reader.GetValue(1).ToString());

                }


                //							 dim as Multi-Dimension, Type ,  count of first List
                Array arrayTemp = Array.CreateInstance(typeof(string), 2, list2.Count);


                // Both lists got one entry per reader row, so they have equal length and the
                // shared index count lines up.
                foreach (object current in list1)
                {
                    arrayTemp.SetValue(current.ToString(), 0, count);
                    count++;
                }
                count = 0;

                foreach (object current2 in list2)
                {
                    arrayTemp.SetValue(current2.ToString(), 1, count);
                    count++;
                }
                reader.Close();

                return arrayTemp;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                Array array0 = Array.CreateInstance(typeof(string), 0, 0);
                return array0;
            }

        }

        /// <summary>
        /// Reads the computer name text from the IDal, with false on a recorded error.
        /// </summary>
        [MTAThread]
        public bool GetComputerI18NName(out string bnfComputerName)
        {
            bnfComputerName = "";

            try
            {
                bnfComputerName = this.Database.IDal.GetComputerI18NName(this.Database.ConnectionString);
                return true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// A positive id overrides the registry lookup in UserID. Setting 0 or a negative value
        /// brings the registry back.
        /// </summary>
        [MTAThread]
        public void SetCurrentConsoleUserIdn(int userId)
        {
            UserID  = userId;
        }

        [MTAThread]
        public bool FindFirstBoundAdapterAddress(
            int objectId, 
            out BoundAdapterAddress boundAdapterAddress)
        {
            try
            {
                // The adapter rows are loaded on a fresh connection that is disposed after the
                // first row is read. The loaded DataTable stays readable for later FindNext calls.
                using(CyviViaDatabase localDatabase = CyviViaDatabase.GetFresh())
                
                {
                    _boundAadapterTab.Get().Table = localDatabase.ExecuteDataTableP("SELECT PhysAddress, IPAddress, SubnetMask FROM boundadapter WHERE Computer_Idn=?", objectId);   
                    return FindNextBoundAdapterAddress(out boundAdapterAddress);
                }
            }
            catch (System.Exception e)
            {
                boundAdapterAddress = new BoundAdapterAddress();
                ProcessException(e);
                return false;
            }
            
        }

        /// <summary>
        /// The IP is unpadded, while the subnet mask is returned as stored. Any read error releases
        /// the holder and returns false without recording the error.
        /// </summary>
        [MTAThread]
        public bool FindNextBoundAdapterAddress(out BoundAdapterAddress boundAdapterAddress)
        {
            boundAdapterAddress = new BoundAdapterAddress();
            ThreadTable.IncrementingDataTable  it = _boundAadapterTab.Get();

            try
            {
                if (it.IsEnd)
                {
                    _boundAadapterTab.Release();
                    return false;
                }

                DataRow row =it.GetNextRow();

                boundAdapterAddress.macAddress = System.Convert.ToString(row["PhysAddress"]).Trim();
                boundAdapterAddress.ipAddress = IpAddressString.Unpad(System.Convert.ToString(row["IPAddress"]).Trim());
                boundAdapterAddress.subnetMask = System.Convert.ToString(row["SUBNETMASK"]).Trim();
                return true;
            }
            catch
            {
                _boundAadapterTab.Release();
                return false;
            }
        }


        /// <summary>
        /// When the shared database is missing or unreachable, it closes it, gets it again and
        /// checks that the IDal is available. If not, it closes again and reports false. Exceptions
        /// are logged and then rethrown to the caller.
        /// </summary>
        [MTAThread]
        public bool ConnectToDatabaseIfNeeded()
        {

            try
            {
                CyviViaDatabase database = CyviViaDatabase.Get();
                if (database == null || !database.CanAccess)
                {
                    CyviViaDatabase.Close();
                    database = CyviViaDatabase.Get();
                    IDALLib.IDALRecordsetClass  dal = this.Database.IDal;
                    if (dal == null)
                    {
                        database = null;
                        CyviViaDatabase.Close();
                    }
                }
                return (database != null && database.CanAccess);
            }
            catch (System.Exception e)
            {
                Diagnostics.RollingLog.Log("Exception connection to database: " + e.ToString());
                throw e;
            }

        }

        #region Targeted Query
        /// <summary>
        /// Steps through the LD_TASK query rows and returns the first query that has targeted
        /// tasks. Queries with no targets are skipped by recursing into FindNextTargetedQuery, so a
        /// long run of target-less rows deepens the recursion by one level each.
        /// </summary>
        [MTAThread]
        public bool FindFirstTargetedQuery(out QUERY_TGT_APM_DATA queryData)
        {
            queryData = new QUERY_TGT_APM_DATA();

            bool bSucceeded = FindFirstQuery(out queryData.apmQuery);
            if (!bSucceeded)
                return false;

            // When targets exist, queryData now holds the query and all task ids that share it.
            if (GetQueryTargets(ref queryData))
                return true;

            return FindNextTargetedQuery(out queryData);
        }

        /// <summary>
        /// Continues the same scan from the shared _queryTable, returning false when the rows are
        /// used up.
        /// </summary>
        [MTAThread]
        public bool FindNextTargetedQuery(out QUERY_TGT_APM_DATA queryData)
        {
            queryData = new QUERY_TGT_APM_DATA();

            bool bSucceeded = FindNextQuery(out queryData.apmQuery);
            if (!bSucceeded)
                return false;

            if (GetQueryTargets(ref queryData))
                return true;

            return FindNextTargetedQuery(out queryData);
        }

        /// <summary>
        /// Fills the query id and type. For LDAP queries it also loads the server id, name, root
        /// and command from APM_POLICY_QUERY by id. A missing LDAP row throws, and FindNextQuery
        /// turns that into the end of the enumeration.
        /// </summary>
        private bool FillQueryDataFromRow(DataRow row, ref QUERY_APM_DATA queryData)
        {
            if (row == null)
            {
                return false;
            }
            queryData.queryid = Convert.ToInt32(row["QUERY_IDN"]);
            queryData.query_type = Convert.ToInt32(row["QUERY_TYPE"]);
            if (queryData.query_type == (int)APM_QUERY_TYPE.LDAP_QUERY)
            {
                DataRow ldapRow = CyviViaDatabase.Get().ExecuteRowP("SELECT * FROM APM_POLICY_QUERY WHERE APM_POLICY_QUERY_IDN = ?", queryData.queryid);
                queryData.ldap_server_id = Convert.ToInt32(ldapRow["LDAP_SERVER_DBID"]);
                queryData.query_name = Convert.ToString(ldapRow["QUERY_NAME"]).Trim();
                queryData.queryRootData = Convert.ToString(ldapRow["QUERYROOT"]).Trim();
                queryData.queryData = ldapRow["QUERYCMD"].ToString().Trim();
            }
            return true;
        }

        /// <summary>
        /// Loads one row per LD_TASK in task id order, so a query shared by several tasks appears
        /// once for each of them.
        /// </summary>
        public bool FindFirstQuery(out QUERY_APM_DATA queryData)
        {
            try
            {
                _queryTable.Get().Table = CyviViaDatabase.Get().ExecuteDataTable("SELECT QUERY_IDN, QUERY_TYPE "
                                                                                + "from LD_TASK order by LD_TASK_IDN");
                return FindNextQuery(out queryData);
            }
            catch (System.Exception e)
            {
                _queryTable.Release();
                queryData = new QUERY_APM_DATA();
                ProcessException(e);
                return false;
            }
        }

        /// <summary>
        /// Returns the next query row. A failed conversion releases the holder and ends the scan.
        /// </summary>
        public bool FindNextQuery(out QUERY_APM_DATA queryData)
        {
            queryData = new QUERY_APM_DATA();

            try
            {
                if (_queryTable.Get().IsEnd)
                {
                    _queryTable.Release();
                    return false;
                }

                DataRow row = _queryTable.Get().GetNextRow();
                return FillQueryDataFromRow(row, ref queryData);

            }
            catch (System.Exception e)
            {
                _queryTable.Release();
                Diagnostics.RollingLog.Log(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Collects the ids of every task with the same QUERY_IDN and QUERY_TYPE into policyTgtIds.
        /// Returns false when there are none, leaving the array unchanged.
        /// </summary>
        private bool GetQueryTargets(ref QUERY_TGT_APM_DATA queryData)
        {
            ArrayList results = new ArrayList();

            try
            {
                DataTable table = CyviViaDatabase.Get().ExecuteDataTableP("SELECT LD_TASK_IDN FROM LD_TASK WHERE QUERY_IDN = ? AND QUERY_TYPE = ?", queryData.apmQuery.queryid, (int)queryData.apmQuery.query_type);
                if (null != table && 0 < table.Rows.Count)
                {
                    foreach (System.Data.DataRow row in table.Rows)
                    {
                        results.Add(Convert.ToInt32(row["LD_TASK_IDN"]));
                    }

                    queryData.policyTgtIds = new Int32[results.Count];
                    results.CopyTo(queryData.policyTgtIds);
                    return true;
                }
                return false;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                Diagnostics.RollingLog.Log(e.ToString());
                return false;
            }
        }

        #region Targeted User
        /// <summary>
        /// Holds the monitor on this instance across loading and reading the first row.
        /// FindNextTgUser takes the same monitor again, which Monitor allows on the same thread.
        /// Users are those linked to the task through LD_LDAP_TARGETS.
        /// </summary>
        [MTAThread]
        public bool FindFirstTgUser(int taskId, out USER_APM_DATA apmUserData)
        {
            System.Threading.Monitor.Enter(this);
            Diagnostics.RollingLog.Log("FindFirstTgUser: poltgid={0}", taskId);
            try
            {
                string SQL_SELL = "SELECT APU.APM_POLICY_USERS_IDN, APU.USER_NAME, APU.OBJECT_TYPE " +
                                  "FROM APM_POLICY_USERS APU, LD_LDAP_TARGETS LD WHERE " +
                                  "  LD.LD_TASK_IDN = ? AND " +
                                  "  APU.APM_POLICY_USERS_IDN = LD.APM_POLICY_USERS_IDN";
                string sql = SQL_SELL; 
                _tgUserTable.Get().Table = CyviViaDatabase.Get().ExecuteDataTableP(sql, taskId);
                return FindNextTgUser(out apmUserData);
            }
            catch (System.Exception e)
            {
                _tgUserTable.Release();
                apmUserData = new USER_APM_DATA();
                ProcessException(e);
                Diagnostics.RollingLog.Log("FindFirstTgUser: exiting, {0}", e.ToString());
                return false;
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Copies the policy user id, trimmed name and object type, with OBJECT_TYPE cast to
        /// LDAP_OBJECT_TYPE from its integer value.
        /// </summary>
        private bool FillTgUserDataFromRow(DataRow row, ref USER_APM_DATA apmData)
        {
            if (row == null)
            {
                return false;
            }
            apmData.user_dbid = Convert.ToInt32(row["APM_POLICY_USERS_IDN"]);
            apmData.szUserName = row["USER_NAME"].ToString().Trim();
            apmData.objectType = (LDAP_OBJECT_TYPE)Convert.ToInt32(row["OBJECT_TYPE"]);

            return true;
        }

        /// <summary>
        /// Returns the next targeted user under the instance monitor. The holder is released at the
        /// end or on error.
        /// </summary>
        [MTAThread]
        public bool FindNextTgUser(out USER_APM_DATA apmUserData)
        {
            System.Threading.Monitor.Enter(this);
            apmUserData = new USER_APM_DATA();
            try
            {
                if (_tgUserTable.Get().IsEnd)
                {
                    _tgUserTable.Release();
                    return false;
                }

                DataRow row = _tgUserTable.Get().GetNextRow();
                return FillTgUserDataFromRow(row, ref apmUserData);

            }
            catch (System.Exception e)
            {
                _tgUserTable.Release();
                Diagnostics.RollingLog.Log(e.ToString());
                return false;
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        #endregion

        /// <summary>
        /// Reads one task's query id and type, plus the LDAP details when the type is LDAP_QUERY. A
        /// missing task row throws and returns false with the error recorded.
        /// </summary>
        [MTAThread]
        public bool GetQuery(int taskIdn, out QUERY_APM_DATA queryData)
        {
            queryData = new QUERY_APM_DATA();
            try
            {
                DataRow row = CyviViaDatabase.Get().ExecuteRowP("SELECT QUERY_TYPE, QUERY_IDN FROM LD_TASK WHERE LD_TASK_IDN = ?", taskIdn);
                queryData.queryid = Convert.ToInt32(row["QUERY_IDN"]);
                queryData.query_type = Convert.ToInt32(row["QUERY_TYPE"]);
                if (queryData.query_type == (int)APM_QUERY_TYPE.LDAP_QUERY)
                {
                    DataRow ldapRow = CyviViaDatabase.Get().ExecuteRowP("SELECT * FROM APM_POLICY_QUERY WHERE APM_POLICY_QUERY_IDN = ?", queryData.queryid);
                    queryData.ldap_server_id = Convert.ToInt32(ldapRow["LDAP_SERVER_DBID"]);
                    queryData.query_name = Convert.ToString(ldapRow["QUERY_NAME"]).Trim();
                    queryData.queryRootData = Convert.ToString(ldapRow["QUERYROOT"]).Trim();
                    queryData.queryData = ldapRow["QUERYCMD"].ToString().Trim();

                }
                return true;
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }
        }

        #endregion

        #region Targeted Machines
        /// <summary>
        /// Loads the task's machines in ascending computer id order and returns the first. Failures
        /// are logged only and leave an empty result.
        /// </summary>
        [MTAThread]
        public bool FindFirstTgMachine(int taskId, out MACH_APM_DATA apmMachData)
        {
            apmMachData = new MACH_APM_DATA();
            try
            {
                string SQL_SELL = "SELECT C.DEVICEID, C.DISPLAYNAME, C.DEVICENAME, C.COMPUTER_IDN " +
                                "FROM COMPUTER C, LD_TASK_MACHINE M " +
                                "WHERE M.LD_TASK_IDN = ? AND M.COMPUTER_IDN = C.COMPUTER_IDN ORDER BY C.COMPUTER_IDN ASC";

                _tgMachineTable.Get().Table = CyviViaDatabase.Get().ExecuteDataTableP(SQL_SELL, taskId);
                return FindNextTgMachine(out apmMachData);
            }

            catch (System.Exception e)
            {
                _tgMachineTable.Release();
                Diagnostics.RollingLog.Log(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns the next targeted machine with trimmed identity fields, releasing the holder at
        /// the end or on error.
        /// </summary>
        [MTAThread]
        public bool FindNextTgMachine(out MACH_APM_DATA apmMachData)
        {
            apmMachData = new MACH_APM_DATA();

            try
            {
                if (_tgMachineTable.Get().IsEnd)
                {
                    _tgMachineTable.Release();
                    return false;
                }
                DataRow row = _tgMachineTable.Get().GetNextRow();
                apmMachData.obj_root_idn = Convert.ToInt32(row["COMPUTER_IDN"]);
                apmMachData.deviceId = row["DEVICEID"].ToString().Trim();
                apmMachData.displayName = row["DISPLAYNAME"].ToString().Trim();
                apmMachData.deviceName = row["DEVICENAME"].ToString().Trim();
                return true;
            }

            catch (System.Exception e)
            {
                _tgMachineTable.Release();
                Diagnostics.RollingLog.Log(e.ToString());
                return false;
            }
        }
        #endregion

        /// <summary>
        /// No error handling; exceptions from the package lookup reach the caller.
        /// </summary>
        public string[] AssociatedDistributionPackages(int queryId)
        {
           return Tasks.Task.AssociatedDistributionPackages(CyviViaDatabase.Get(), queryId);
        }

        /// <summary>
        /// Passes TASK_TYPE.DISTRIBUTE as the type argument. The LDAP variant below passes
        /// APM_QUERY_TYPE.LDAP_QUERY to the same lookup.
        /// </summary>
        public string[] AssociatedDistributionTasks(int queryId)
        {
            return Tasks.Task.AssociatedDistributionTasks(CyviViaDatabase.Get(), queryId, (int)TASK_TYPE.DISTRIBUTE);
        }

        /// <summary>
        /// Always returns true; a failed lookup throws instead of returning false.
        /// </summary>
        [MTAThread]
        public bool LDAPAssociatedDistributionTasks(int ldapQueryId, out String[] tasks)
        {
            tasks = Tasks.Task.AssociatedDistributionTasks(CyviViaDatabase.Get(), ldapQueryId, (int)APM_QUERY_TYPE.LDAP_QUERY);
            return true;
        }

     
       /// <summary>
       /// In one statement, moves every task whose status is HOLD to STARTED. There is no error
       /// handling.
       /// </summary>
       [MTAThread]
        public void ResetTasksOnStart()
        {
            CyviViaDatabase database = CyviViaDatabase.Get();
            database.ExecuteNonQueryP("UPDATE LD_TASK SET TASK_STATUS = ? WHERE TASK_STATUS = ?",
                                   (int)STATUS.STARTED,
                                      (int)STATUS.HOLD
                                        );
        }
        #endregion

        static System.Globalization.DateTimeFormatInfo _englishDateFormat = new CultureInfo("en-US").DateTimeFormat;

        /// <summary>
        /// Wraps one MACHINE_DATA and writes it across Computer, NetworkSoftware, Tcp and
        /// BoundAdapter. The order is needed because each later row uses ids produced by the
        /// earlier steps. Update clears its working lists to null in finally, so a second Update on
        /// the same instance returns 0; create a new instance for each write.
        /// </summary>
        public class MachineDataClass
        {
            /// <summary>
            /// The machine data being written. Setting ComputerIdn stores the resolved id back into
            /// it.
            /// </summary>
            private MACHINE_DATA _md;
            /// <summary>
            /// Set only for the duration of Update, and cleared to null afterwards.
            /// </summary>
            private Database _db;

            // The columns and values collections are used to construct the insert and update database 
            // transactions to conform to unicode database string requirements
            ArrayList _columns = new ArrayList();
            /// <summary>
            /// Index-aligned with _columns: AddColumn always appends to both together.
            /// </summary>
            ArrayList _values = new ArrayList();

            /// <summary>
            /// Turns null and empty strings into null, so AddColumn, AppendMatch and the Tcp update
            /// skip fields that were not supplied.
            /// </summary>
            private string IsValidData(string s)
            {
                if (s != null && s.Length > 0)
                {
                    return s;
                }
                return null;
            }

            /// <summary>
            /// A positive value means an existing Computer row; anything else makes
            /// UpdateComputerTable insert.
            /// </summary>
            private int ComputerIdn { get { return _md.objid; } set { _md.objid = value; } }
            public string DeviceId { get { return IsValidData(_md.szDeviceID); } }
            public string HostName { get { return IsValidData(_md.szHostName); } }
            public string DeviceName { get { return IsValidData(_md.szNetBIOSName); } }
            /// <summary>
            /// Padded after empty-to-null conversion, so Tcp comparisons and writes use the stored
            /// padded form.
            /// </summary>
            public string IpAddress { get { return IpAddressString.Pad(IsValidData(_md.szIP)); } }
            public string DisplayName { get { return IsValidData(_md.szDisplayName); } }
            public string LoginName { get { return IsValidData(_md.szLoginName); } }
            public string MacAddress { get { return IsValidData(_md.szMACAddress); } }
            public string InventoryServer { get { return IsValidData(_md.szInventoryServer); } }
            public string Type { get { return IsValidData(_md.szType); } }
            public string ScanType { get { return IsValidData(_md.szScanType); } }
            public string SubnetMask { get { return IsValidData(_md.szIPSubnetMask); } }

            public MachineDataClass(MACHINE_DATA machData)
            {
                _md = machData;
            }

            /// <summary>
            /// Returns the computer id, or 0 when the network software, Tcp or bound-adapter step
            /// reports failure or anything throws. Only the non-null identity fields are written to
            /// Computer. The bound-adapter rows are replaced only when a MAC address is known.
            /// </summary>
            public int Update(Database database)
            {
                try
                {

                    _columns.Clear();
                    _values.Clear();
                    _db = database;

                    AddColumn("DeviceId", DeviceId);
                    AddColumn("DeviceName", DeviceName);
                    AddColumn("DisplayName", DisplayName);
                    AddColumn("LoginName", LoginName);
                    AddColumn("InventoryServer", InventoryServer);
                    AddColumn("Type", Type);
                    AddColumn("ScanType", ScanType);

                    // The insert path stores the new id through the ComputerIdn setter, so the
                    // later steps use it.
                    UpdateComputerTable();

                    int networkSoftwareIdn = 0;

                    if (!UpdateNetworkSoftwareTable(out networkSoftwareIdn))
                    {
                        return 0;
                    }

                    if (!UpdateTCPTable(networkSoftwareIdn))
                    {
                        return 0;
                    }

                    if (MacAddress != null)
                    {
                        // All of the computer's adapter rows are removed first, so afterwards it
                        // has exactly one, with AdapterNo 0 and the current MAC and mask.
                        _db.ExecuteNonQueryP("DELETE FROM BoundAdapter WHERE Computer_Idn = ?", ComputerIdn);

                        if (_db.ExecuteInsertP("BoundAdapter",
                                           new string[] { "Computer_Idn", "NetworkSoftware_Idn", "PhysAddress", "AdapterNo", "SubnetMask" },
                                           ComputerIdn, networkSoftwareIdn, MacAddress, 0, SubnetMask) <= 0)
                        {
                            return 0;
                        }
                    }
                    return ComputerIdn;
                }
                catch (System.Exception e)
                {
                    Diagnostics.RollingLog.Log(e.ToString());
                    return 0;
                }
                finally
                {
                    _columns = null;
                    _values = null;
                    _db = null;
                }
            }

            /// <summary>
            /// Null values are dropped, so an update never overwrites a stored column with NULL.
            /// </summary>
            protected void AddColumn(string columnName, object theValue)
            {
                if (theValue == null)
                {
                    return;
                }

                _columns.Add(columnName);
                _values.Add(theValue);
            }


            /// <summary>
            /// Updates the Computer row by id when ComputerIdn is positive; otherwise it inserts
            /// one and stores the new id.
            /// </summary>
            protected int UpdateComputerTable()
            {
                if (ComputerIdn > 0)
                {
                    _db.ExecuteUpdateP("Computer", (string[])_columns.ToArray(typeof(string)), _values.ToArray(), ComputerIdn);
                }
                else
                {
                    ComputerIdn = _db.ExecuteInsertP("Computer", (string[])_columns.ToArray(typeof(string)), _values.ToArray());
                }
                return ComputerIdn;
            }

            /// <summary>
            /// Finds the computer's NetworkSoftware row. When none exists it inserts one with the
            /// MAC, which may be null. When one exists it updates NicAddress only if a MAC is
            /// known. Returns true when the id is positive.
            /// </summary>
            protected bool UpdateNetworkSoftwareTable(out int networkSoftwareIdn)
            {
                networkSoftwareIdn = _db.ExecuteScalarP("SELECT NetworkSoftware_Idn FROM NetworkSoftware WHERE Computer_Idn = ?", ComputerIdn);

                if (networkSoftwareIdn <= 0)
                {
                    networkSoftwareIdn = _db.ExecuteInsertP("NetworkSoftware",
                                        new string[] { "Computer_Idn", "NicAddress" },
                                        ComputerIdn, MacAddress);
                }
                else
                {
                    if (MacAddress != null)
                    {
                        _db.ExecuteUpdateP("NetworkSoftware",
                             new string[] { "NicAddress" }, new object[] { MacAddress }, networkSoftwareIdn);
                    }
                    else
                    {
                        // No MAC to write, so the existing row, whose id is already positive, is
                        // left as it is.
                        return true;
                    }
                }
                return (networkSoftwareIdn > 0);
            }

            /// <summary>
            /// Inserts a Tcp row when none exists for this network software id and then confirms
            /// it. Otherwise it updates Address, HostName and SubnetMask where supplied. Success
            /// then requires exactly one Tcp row for the id.
            /// </summary>
            protected bool UpdateTCPTable(int networkSoftwareIdn)
            {
                if (_db.ExecuteScalarP("SELECT count(*) FROM Tcp WHERE NetworkSoftware_Idn = ?", networkSoftwareIdn) <= 0)
                {
                    _db.ExecuteInsertP("Tcp",
                                      new string[] { "Computer_Idn", "NetworkSoftware_Idn", "Address", "HostName", "SubnetMask" },
                                      ComputerIdn, networkSoftwareIdn, IpAddress, HostName, SubnetMask);

                    return (_db.ExecuteScalarP("SELECT NetworkSoftware_Idn FROM Tcp WHERE NetworkSoftware_Idn = ?", networkSoftwareIdn) > 0);
                }
                else
                {
                    int networkSoftwareId = _db.ExecuteScalarP("SELECT NetworkSoftware_Idn FROM NetworkSoftware WHERE Computer_Idn = ?", ComputerIdn);

                    Hashtable bnfCriteria = new Hashtable();

                    bnfCriteria["Address"] = IpAddress;
                    bnfCriteria["HostName"] = HostName;
                    bnfCriteria["SubnetMask"] = SubnetMask;

                    StringBuilder sqlSet = new StringBuilder();
                    StringBuilder sqlWhere = new StringBuilder();
                    ArrayList setValues = new ArrayList();
                    ArrayList whereValues = new ArrayList();

                    // Hashtable key order is not fixed, but SET items, WHERE items and both value
                    // lists are built in the same loop, so placeholders and values stay aligned.
                    foreach (string key in bnfCriteria.Keys)
                    {
                        if (bnfCriteria[key] != null)
                        {
                            sqlSet.AppendFormat(" {0} = ?,", key);
                            // The first entry opens "AND (" and later ones add " OR ...". The row
                            // is updated only when at least one supplied value differs. The
                            // closing parenthesis is in the format string below, which runs only
                            // when this loop added something.
                            sqlWhere.AppendFormat(sqlWhere.Length == 0 ? " AND ({0} != ?" : " OR {0} != ?", key);
                            setValues.Add(bnfCriteria[key]);
                            whereValues.Add(bnfCriteria[key]);
                        }
                    }

                    if (sqlSet.Length > 0 && sqlSet[sqlSet.Length - 1] == ',')
                    {
                        sqlSet.Remove(sqlSet.Length - 1, 1);
                    }

                    if (sqlSet.Length > 0)
                    {
                        ArrayList parameters = new ArrayList(setValues);
                        parameters.Add(networkSoftwareId);
                        parameters.AddRange(whereValues);

                        // Example with Address A and HostName H, and no mask: "UPDATE TCP SET
                        // Address = ?, HostName = ? WHERE NetworkSoftware_Idn = ?  AND (Address !=
                        // ? OR HostName != ?)", with parameters A, H, id, A, H. The order of A and
                        // H can swap.
                        _db.ExecuteNonQueryP(string.Format("UPDATE TCP SET {0} WHERE NetworkSoftware_Idn = ? {1})", sqlSet, sqlWhere), parameters.ToArray());

                        return (_db.ExecuteScalarP("SELECT count(*) FROM Tcp WHERE NetworkSoftware_Idn = ?", networkSoftwareIdn) == 1);
                    }
                    else
                    {
                        // None of the three values was supplied, so there is nothing to write and
                        // the existing row counts as success.
                        return true;
                    }
                }
            }
        }
    }
}
