/*
 * Keeps the UNMANAGEDNODES table of discovered devices in step with network scan results, and
 * checks the inventory tables (Computer, TCP, BoundAdapter) to decide whether a scanned device is
 * already known there. A scan record enters through UpdateUnmanagedDeviceInformation, is turned
 * into an UNMANAGEDNODES_DATA, and is then matched against existing rows by GUID, MAC address,
 * node name or IP address. A match is merged with the saved row before an update; no match leads
 * to an insert. The public unmanagedData and unmanagedList fields drive the delete, rename and
 * fingerprint operations, so callers must fill them before calling those methods. Counters, the
 * last exception message and a completion event are shared across all operations.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Data;
using System.Net;
using System.Windows.Forms;

using CyviVia.ManagementSuite.Database;
using System.Net.NetworkInformation;
using _DiscDll.Nmap;

namespace _DiscDll
{
    public class UnManagedNodesApi
    {
        /// <summary>
        /// Writes the full exception text to the rolling log and keeps only its message for
        /// strLastException; callers then return their own failure value.
        /// </summary>
        protected void ProcessException(Exception exp)
        {
            CyviVia.ManagementSuite.Database.RollingLog.Log("Exception: {0}\n", exp.ToString());
            _sLastException = exp.Message;
        }

        /// <summary>
        /// Raises the completion event only when a handler is attached. Callers pass an empty
        /// record after bulk operations succeed and null after failures or per-node operations.
        /// </summary>
        protected void FireDBOperOverEvent(UNMANAGEDNODES_DATA unmanaged)
        {
            if (dboperoverEvent != null)
                dboperoverEvent(this, EventArgs.Empty, unmanaged);
        }

        #region for com
        /// <summary>
        /// The public fields below are set by callers; the methods shown here read only destGroup,
        /// bChangeType, dboperoverEvent and the two counters.
        /// </summary>
        public string strDeviceType;
        public string strDeviceTypeId;
        //for merge info with scan from com started
        public object item;     //used for verify whether the COM is scaning or not
        //for merge info with scan from com started

        //for dicovery unmanaged nodes from inventory
        private string TREEROOTNODE = "1000";
        //for dicovery unmanaged nodes from inventory
        
        public string	destGroup;
        /// <summary>
        /// When true, MergeNewInfoWithSavedInDB keeps the saved scan count and scan times, and the
        /// group id written comes from the caller. ChangeType(ArrayList) sets it before moving
        /// nodes between groups.
        /// </summary>
        public bool bChangeType;
        /// <summary>
        /// Public list kept on the instance for callers; the code shown here doesn't read it.
        /// </summary>
        public System.Collections.ArrayList groupList;
        /// <summary>
        /// Subscribers get this instance, EventArgs.Empty and the affected record, which can be
        /// null.
        /// </summary>
        public DBOperOverEventHandler dboperoverEvent;   
        public DBOPER	dboper;      
        /// <summary>
        /// Column list plus a trailing "WHERE "; GetUnManagedNodesByGroup appends one condition to
        /// it. The column order here is what GetUnManagedNodesDataFromRow expects by name.
        /// </summary>
        public string SQL_SELECT_FROM_UNMANAGEDNODES_TABLE = string.Empty;
        
        //used for count
        public int unmanagedmachinesadded=0;
        public int unmanagedmachinesupdated=0;

        /// <summary>
        /// Turns an empty string into null so a single null test covers both "absent" cases when
        /// query clauses are built.
        /// </summary>
        private string IsValidData(string s)
        {
            if (s == null || s.Length <= 0)
                return null;
            else
                return s;
        }

        public UnManagedNodesApi()
        {
            // The trailing "WHERE " needs exactly one condition appended, or the statement is
            // invalid.
            SQL_SELECT_FROM_UNMANAGEDNODES_TABLE =
                "SELECT unManagedNodes_idn, Nodename, IPAddress, Subnetmask, PhysAddress, OSName, CBAPresent, CurrentUser, WorkGroup, DeviceGroupInfo_IDN, FirstScanTime, LastScanTime, Numberofscan, IPMIGUID, CMMGUID, CMMSNMPPORT, CMMSLIMPORT, AMT, ARPDISCOVERED, XDDEXCEPTION, WAPDISCOVERED, WAPEXCEPTION, SIGNALSTRENGTH, ENCRYPTIONLEVEL, MANUFACTURER FROM unManagedNodes WHERE ";
        }

        /// <summary>
        /// Converts between the dotted form stored in the database, with each octet left-padded to
        /// three digits, and the plain dotted form.
        /// </summary>
        public class TaskApiUtility
        {
            public static string PadIPAddress(string ip)
            {
                if (ip == null)
                    return null;
                StringBuilder paddedAddress = new StringBuilder();
                foreach (string s in ip.Split('.'))
                    paddedAddress.AppendFormat("{0}.", s.PadLeft(3, '0'));
                paddedAddress.Remove(paddedAddress.Length - 1, 1);
                return paddedAddress.ToString();
            }

            public static string UnpadIPAddress(string paddedAddress)
            {
                if (paddedAddress.Length == 0)
                    return string.Empty;

                string unpaddedAddress = string.Empty;

                foreach (string s in paddedAddress.Split('.'))
                {
                    string trimmed = s.TrimStart('0');
                    if (trimmed.Length == 0)
                        trimmed = "0";
                    unpaddedAddress = unpaddedAddress + trimmed + ".";
                }
                return unpaddedAddress.TrimEnd('.');
            }
        }
        /// <summary>
        /// Wraps an inventory MACHINE_DATA record so that every string getter returns null instead
        /// of an empty string. FindObjidViaMachineData and its LIKE variant then skip or null-match
        /// those columns.
        /// </summary>
        public class MachineDataClass
        {
            CyviVia.ManagementSuite.Database.MACHINE_DATA _md;
            private string IsValidData(string s)
            {
                if (s == null || s.Length <= 0)
                    return null;
                else
                    return s;
            }

            int ComputerIdn
            {
                get { return _md.objid; }
                set { _md.objid = value; }
            }
            public string DeviceId
            {
                get { return IsValidData(_md.szDeviceID); }
                set { _md.szDeviceID = value; }
            }
            public string HostName
            {
                get { return IsValidData(_md.szHostName); }
                set { _md.szHostName = value; }
            }
            public string DeviceName
            {
                get { return IsValidData(_md.szNetBIOSName); }
                set { _md.szNetBIOSName = value; }
            }
            public string IpAddress
            {
                // The IP is returned padded to match how TCP.Address is compared in inventory
                // queries. An empty IP becomes null first, so PadIPAddress returns null and no IP
                // clause is built.
                get { return UnManagedNodesApi.TaskApiUtility.PadIPAddress(IsValidData(_md.szIP)); }
                set { _md.szIP = value; }
            }
            public string DisplayName
            {
                get { return IsValidData(_md.szDisplayName); }
                set { _md.szDisplayName = value; }
            }
            public string LoginName
            {
                get { return IsValidData(_md.szLoginName); }
            }
            public string MacAddress
            {
                get { return IsValidData(_md.szMACAddress); }
                set { _md.szMACAddress = value; }
            }
            public string InventoryServer
            {
                get { return IsValidData(_md.szInventoryServer); }
            }
            public string Type
            {
                get { return IsValidData(_md.szType); }
            }
            public string ScanType
            {
                get { return IsValidData(_md.szScanType); }
            }
            System.Collections.ArrayList _columns = new System.Collections.ArrayList();
            System.Collections.ArrayList _values = new System.Collections.ArrayList();
            /// <summary>
            /// Keeps the given record and reads from it on each property access, so the getters
            /// reflect whatever the record held when it was passed in.
            /// </summary>
            public MachineDataClass(CyviVia.ManagementSuite.Database.MACHINE_DATA machData)
            {
                _md = machData;
            
            }
        }
        /// <summary>
        /// Performs the same padding and unpadding as TaskApiUtility. The methods in this class
        /// call TaskApiUtility, not this class.
        /// </summary>
        public class UnManagedNodesApiUtility
        {
            public static string PadIPAddress(string ip)
            {
                if (ip == null)
                    return null;
                StringBuilder paddedAddress = new StringBuilder();
                foreach (string s in ip.Split('.'))
                    paddedAddress.AppendFormat("{0}.", s.PadLeft(3, '0'));
                paddedAddress.Remove(paddedAddress.Length - 1, 1);
                return paddedAddress.ToString();
            }

            public static string UnpadIPAddress(string paddedAddress)
            {
                if (paddedAddress.Length == 0)
                    return string.Empty;

                string unpaddedAddress = string.Empty;

                foreach (string s in paddedAddress.Split('.'))
                {
                    string trimmed = s.TrimStart('0');
                    if (trimmed.Length == 0)
                        trimmed = "0";
                    unpaddedAddress = unpaddedAddress + trimmed + ".";
                }
                return unpaddedAddress.TrimEnd('.');
            }
        }

        
        #endregion //for com
        
        #region TABLE OPERATIONS

        /// <summary>
        /// Fetches the shared database object on every access instead of caching it on the
        /// instance.
        /// </summary>
        private CyviVia.ManagementSuite.Database.CyviViaDatabase Database
        {
            get { return CyviVia.ManagementSuite.Database.CyviViaDatabase.Get(); }
        }

        /// <summary>
        /// Inserts a new row and returns its id, or -1 if the insert reports no id or throws. Only
        /// a successful insert increments unmanagedmachinesadded.
        /// </summary>
        private int AddUnmanagedNodes(UNMANAGEDNODES_DATA unManagedNodesData)
        {
            try
            {
                // Remove any characters that we know are too long
                unManagedNodesData.RemoveMoreLong();

                // This column order must match the values array below position by position.
                string[] sql_column_names = new string[]
			    {				            
				    "Nodename","IPAddress","PhysAddress" ,
                    "Subnetmask","OSName","CBAPresent" ,
                    "CurrentUser","WorkGroup","DeviceGroupInfo_IDN",                    
                    "FirstScanTime",
                    "LastScanTime"	,"Numberofscan",
                    "IPMIGUID","CMMGUID","CmmSnmpPort","CmmSlimPort","AMT"
			    };

                // One timestamp serves as both first and last scan time, and the scan count starts
                // at 1. The record is updated too, so the caller's object reflects what was
                // stored.
                DateTime dt = DateTime.Now;
                unManagedNodesData.iNumberofscan = 1;
                unManagedNodesData.iLastScanTime = CyviVia.ManagementSuite.Database.Database.DateTimeToTimeT(dt);
                unManagedNodesData.iFirstScanTime = CyviVia.ManagementSuite.Database.Database.DateTimeToTimeT(dt);
                // The IP is stored in its padded form. This keeps it comparable with the padded
                // values that the lookups pass as parameters.
                object[] values = new object[]
					{						
						unManagedNodesData.szNodename,
                        TaskApiUtility.PadIPAddress(unManagedNodesData.szIPAddress),
                        unManagedNodesData.szPhysAddress,
                        unManagedNodesData.szSubnetmask,						
                        unManagedNodesData.szOSName,
                        unManagedNodesData.szCBAPresent,
                        unManagedNodesData.szCurrentUser,
                        unManagedNodesData.szWorkGroup,                        
                        unManagedNodesData.DeviceGroupInfo_IDN,
                        dt,
                        dt,
                        1,
                        unManagedNodesData.szIPMIGUID,
                        unManagedNodesData.szCMMGUID,
                        unManagedNodesData.iCmmSnmpPort,
                        unManagedNodesData.iCmmSlimPort,
                        unManagedNodesData.bAmtEnabled.ToString()
					};

                // The 17 column names and 17 values are passed together; the database layer
                // supplies the new row id.
                int newObjId = Database.ExecuteInsert("UNMANAGEDNODES", sql_column_names, values);
                if (newObjId <= 0)
                    return -1;
                else
                    unmanagedmachinesadded++;
                return newObjId;
            }
            catch (Exception err)
            {
                ProcessException(err);
                return -1;
            }
        }

        /// <summary>
        /// Deletes the dependent monitor rows first, because an id of 0 builds a delete with no
        /// WHERE clause. It then empties UNMANAGEDNODES. On success the event carries an empty
        /// record; on failure it carries null, and false is returned.
        /// </summary>
        public bool RemoveAllUnmanagedNodes()
        {
            try
            {
                try
                {
                    DeleteFromDeviceMonitorUnmanagedTable(0);
                    Database.ExecuteNonQuery("DELETE FROM UNMANAGEDNODES");
                }
                catch { throw; }
                UNMANAGEDNODES_DATA unmanaged = new UNMANAGEDNODES_DATA();
                FireDBOperOverEvent(unmanaged);
                return true;
            }
            catch (Exception err)
            {
                FireDBOperOverEvent(null);
                ProcessException(err);
                return false;
            }
        }

        /// <summary>
        /// Each entry must be a TreeNode whose Tag is a string. When the root node's tag ("1000")
        /// is found, everything is removed and the loop stops, because nothing is left to remove
        /// per group. Results for each group are ignored; only an exception makes this return
        /// false.
        /// </summary>
        public bool RemoveUnmanagedNodesByGroup(System.Collections.ArrayList dellist)
        {
            try
            {
                for (int i = 0; i < dellist.Count; i++)
                {
                    TreeNode n = (TreeNode)dellist[i];
                    if ((string)n.Tag == TREEROOTNODE)
                    {
                        RemoveAllUnmanagedNodes();
                        break;
                    }
                    RemoveUnmanagedNodesByGroup(n);
                }
                UNMANAGEDNODES_DATA unmanaged = new UNMANAGEDNODES_DATA();
                FireDBOperOverEvent(unmanaged);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Loads the group's nodes through DeviceGroupInfo and removes each node's monitor and WAP
        /// rows. It then deletes every UNMANAGEDNODES row in that group, with the group id looked
        /// up from the node's Tag. It returns false if the group's nodes can't be loaded or any
        /// step throws.
        /// </summary>
        public bool RemoveUnmanagedNodesByGroup(System.Windows.Forms.TreeNode node)
        {
            try
            {
                DeviceGroupInfo devicegroupinfo = new DeviceGroupInfo(null);
                if (!devicegroupinfo.GetMachineByGroup(node)) return false;
                try
                {
                    foreach (UNMANAGEDNODES_DATA unmanagedNodes in devicegroupinfo.dgList)
                    {
                        DeleteFromDeviceMonitorUnmanagedTable(unmanagedNodes.id);
                        DeleteFromWapDiscoveryTable(unmanagedNodes.id);
                    }
                    // The tree tag holds a group key that GroupExistGroupIDInTable maps to the
                    // numeric DeviceGroupInfo_IDN stored on each row.
                    int unmanagedGroupId = devicegroupinfo.GroupExistGroupIDInTable(node.Tag.ToString());
                    string sqlString = "DELETE FROM UNMANAGEDNODES where UNMANAGEDNODES.DeviceGroupInfo_IDN = " + unmanagedGroupId;
                    Database.ExecuteNonQuery(sqlString);
                }
                catch { throw; }
                return true;
            }
            catch (Exception err)
            {
                ProcessException(err);
                return false;
            }
        }

        /// <summary>
        /// Looks up a node by a single MAC address or host name by building a probe record and
        /// running the general lookup. The IP condition isn't handled here and always returns false
        /// with objId left at -1.
        /// </summary>
        public bool FindObjUnManagedNodes(string szString, UNMANAGEDNODES_CONDITIONS id, out int objId)
        {
            objId = -1;
            UNMANAGEDNODES_DATA unMnagedNodewithInfo = new UNMANAGEDNODES_DATA();        
            if (id == UNMANAGEDNODES_CONDITIONS.MACADDRESS)
                unMnagedNodewithInfo.szPhysAddress = szString;
            else if (id == UNMANAGEDNODES_CONDITIONS.HOSTNAME)
                unMnagedNodewithInfo.szNodename = szString;
            else
                // UNMANAGEDNODES_CONDITIONS.IPADDRESS
                return false;
            
            return FindObjUnManagedNodes(unMnagedNodewithInfo, out objId);
        }

        /// <summary>
        /// Returns the column list plus "WHERE" for a GUID lookup, with the given GUID column name
        /// inserted both as a selected column and as the subject of the clauses added later.
        /// </summary>
        static string SelectFromWhereGuid(string guidName)
        {
            string sqlStatement =
                string.Format ("SELECT UNMANAGEDNODES_IDN, PHYSADDRESS, NODENAME, IPADDRESS, {0} FROM UNMANAGEDNODES WHERE", guidName);

            return sqlStatement;
        }

        string SqlNullClause(string columnName)
        {
            return SqlNullClause(columnName, CyviViaDatabase.Get().IsOracle);
        }

        /// <summary>
        /// Builds a condition that accepts either NULL or an empty string. Outside Oracle the empty
        /// literal gets an N prefix, giving for example "(TCP.HostName IS NULL OR TCP.HostName =
        /// N'')". On Oracle it is "= ''".
        /// </summary>
        string SqlNullClause (string columnName, bool isOracle)
        {
            string noString = (isOracle) ? string.Empty : "N";
            string str = string.Format("({0} IS NULL OR {0} = {1}'')", columnName, noString);
            return str;
        }

        string SqlNotNullClause(string columnName)
        {
            return SqlNotNullClause (columnName, CyviViaDatabase.Get().IsOracle);
        }

        /// <summary>
        /// Builds the opposite of SqlNullClause: the column must be neither NULL nor empty, with
        /// the same N prefix rule.
        /// </summary>
        string SqlNotNullClause(string columnName, bool isOracle)
        {
            string noString = (isOracle) ? string.Empty : "N";
            string str = string.Format("({0} IS NOT NULL AND {0} <> {1}'')", columnName, noString);
            return str;
        }

        /// <summary>
        /// Matches rows that have a GUID in the named column and a given IP, but no MAC and no node
        /// name. It adds nothing to the parameter list itself; its single "?" is for the IP, which
        /// FindExistingUnmanagedNodes_SQL appends last.
        /// </summary>
        static string HasGuidAndIpAddrButNoMacNoName_WhereClause (string guidName, ref System.Collections.ArrayList parameters)
        {
            string noString = (CyviViaDatabase.Get().IsOracle) ? string.Empty : "N";
            string str = string.Format ("{1} IS NOT NULL AND {1} <> {0}'' AND "
                                            + "(PHYSADDRESS IS NULL OR PHYSADDRESS = {0}'') AND "
                                            + "(NODENAME IS NULL OR NODENAME = {0}'') AND "
                                            + "IPADDRESS = ?"
                ,                                noString, guidName);
            return str;
        }

        /// <summary>
        /// With a GUID, the statement matches either that exact GUID or the GUID-with-IP-only
        /// clause. Without one, only the clause applies. For example, "IPMIGUID" and a non-empty
        /// GUID give "...WHERE IPMIGUID = ? OR (...IPADDRESS = ?)" with parameters [guid, padded
        /// IP]. The order of the adds matches the order of the placeholders.
        /// </summary>
        public static string FindExistingUnmanagedNodes_SQL (string szIPAddress, 
            string szGUID, string guidName, ref System.Collections.ArrayList parameters)
        {
            string sqlPrefix   = SelectFromWhereGuid(guidName);
            string sqlClause   = HasGuidAndIpAddrButNoMacNoName_WhereClause(guidName, ref parameters);
            string sqlStatement;
            
            // Expects a non-null GUID string; an empty one drops the exact-GUID test.
            if (szGUID.Length > 0)
            {
                sqlStatement   = string.Format (
                    "{0} {1} = ? OR ({2})", sqlPrefix, guidName, sqlClause);
                parameters.Add (szGUID);
            }
            else
            {
                sqlStatement = string.Format (
                    "{0} {1}", sqlPrefix, sqlClause);
            }

            // Upper-casing leaves digits and dots unchanged. Padding makes the value match how
            // AddUnmanagedNodes stores IPADDRESS.
            string szMatchString = TaskApiUtility.PadIPAddress (szIPAddress.ToUpper());
            parameters.Add (szMatchString);
                
            return sqlStatement;
        }

        /// <summary>
        /// Takes the id from the first returned row and reports true. With no row, or on an
        /// exception, which is logged, objId stays -1 and false is returned.
        /// </summary>
        bool FindExistingUnmanagedNodes (string szIPAddress, string szGUID, string guidName, out int objId)
        {
            objId = -1;
            try
            {
                System.Collections.ArrayList parameters = new System.Collections.ArrayList();
                string sqlStatement = FindExistingUnmanagedNodes_SQL (szIPAddress, szGUID, guidName, ref parameters);

                DataRow dr = Database.ExecuteRowP (sqlStatement, parameters.ToArray());
                if (dr != null) {
                    objId = Convert.ToInt32 (dr["UNMANAGEDNODES_IDN"]);
                    return true;
                }
            }
            catch (Exception err)
            {
                ProcessException(err);
            }
            return false;
        }

        /// <summary>
        /// Looks up a node by IPMI GUID or by an IPMI-GUID row holding the same IP and no MAC or
        /// name.
        /// </summary>
        public bool FindObjUnManagedIPMINodes(string szIPAddress, string szGUID, out int objId)
        {             
            return FindExistingUnmanagedNodes (szIPAddress, szGUID, "IPMIGUID", out objId);
        }

        /// <summary>
        /// Same lookup as the IPMI form, run against the CMMGUID column.
        /// </summary>
        public bool FindObjUnManagedCMMNodes(string szIPAddress, string szGUID, out int objId)
        {              
            return FindExistingUnmanagedNodes (szIPAddress, szGUID, "CMMGUID", out objId);
        }

        /// <summary>
        /// Builds an AND of the identifiers the record holds: IP, MAC and node name. It returns the
        /// first matching id, with a default of 0, so true means a row id greater than 0 was found.
        /// With none of the three fields set, no query runs and the result is false.
        /// </summary>
        public bool FindObjUnManagedNodes(UNMANAGEDNODES_DATA unManagedNodesData, out int objId)
        {
            objId = -1;
            try
            {
                System.Collections.ArrayList parameters = new System.Collections.ArrayList();
                System.Text.StringBuilder sqlBuilder = new System.Text.StringBuilder();

                if (IsValidData(unManagedNodesData.szIPAddress) != null)
                {
                    sqlBuilder.AppendFormat("UPPER(U.IPADDRESS) IN (?,?)");
                    string szMatchString = unManagedNodesData.szIPAddress.ToUpper();
                    parameters.Add(TaskApiUtility.PadIPAddress(szMatchString));
                    parameters.Add(TaskApiUtility.UnpadIPAddress(szMatchString));
                }
                if (IsValidData(unManagedNodesData.szPhysAddress) != null)
                {
                    if (sqlBuilder.Length > 0)
                        sqlBuilder.Append(" AND ");
                    sqlBuilder.AppendFormat("UPPER(U.PHYSADDRESS) = ?");
                    parameters.Add(unManagedNodesData.szPhysAddress.ToUpper());
                }
                if (IsValidData(unManagedNodesData.szNodename) != null)
                {
                    // The name parameter is added before its clause text, but it is still the next
                    // "?" in the statement, so the order of the placeholders holds.
                    parameters.Add(unManagedNodesData.szNodename.ToUpper());
                    if (sqlBuilder.Length > 0)
                    {
                        sqlBuilder.Append(" AND ");
                        // When IP or MAC already narrows the search, a row with a matching name,
                        // an empty name or no name is accepted. This lets an earlier nameless
                        // record match a scan that now reports a name. The empty string is the
                        // second parameter for this clause.
                        sqlBuilder.AppendFormat("(UPPER(U.NODENAME) = ? OR U.NODENAME = ? OR U.NODENAME IS NULL)");
                        parameters.Add(string.Empty);
                    }
                    else
                        sqlBuilder.AppendFormat("UPPER(U.NODENAME) = ?");
                }
                if (sqlBuilder.Length > 0)
                {
                    string sqlStatement1 = "SELECT DISTINCT U.UNMANAGEDNODES_IDN FROM UNMANAGEDNODES U WHERE " + sqlBuilder;
                    if (parameters.Count > 0)
                        objId = Database.ExecuteScalarStringParameters(sqlStatement1, 0, parameters);
                    else
                        objId = Database.ExecuteScalar(sqlStatement1, 0);
                }
            }
            catch (Exception err)
            {
                ProcessException(err);
            }
            return (objId > 0);
        }
        #endregion //TABLE OPERATIONS

        /// <summary>
        /// Copies the columns selected by SQL_SELECT_FROM_UNMANAGEDNODES_TABLE into a new record. A
        /// null row gives false with an empty record. If any helper throws, false is returned and
        /// the record may be only partly filled.
        /// </summary>
        public bool GetUnManagedNodesDataFromRow(DataRow row, out UNMANAGEDNODES_DATA unManagedNodes_data)
        {
            unManagedNodes_data = new UNMANAGEDNODES_DATA();
            if (row == null)
                return false;

            try
            {
                unManagedNodes_data.id = Util.RowIntHelper(row, "unmanagednodes_IDN");
                unManagedNodes_data.szNodename = Util.RowStringHelper(row, "Nodename");
                unManagedNodes_data.szIPAddress = Util.RowStringHelper(row, "IPAddress"); ;
                unManagedNodes_data.szPhysAddress = Util.RowStringHelper(row, "PhysAddress");
                unManagedNodes_data.DeviceGroupInfo_IDN = Util.RowIntHelper(row, "DeviceGroupInfo_IDN");
                unManagedNodes_data.szSubnetmask = Util.RowStringHelper(row, "Subnetmask");
                unManagedNodes_data.szCBAPresent = Util.RowStringHelper(row, "CBAPresent");
                unManagedNodes_data.szCurrentUser = Util.RowStringHelper(row, "CurrentUser");
                unManagedNodes_data.szWorkGroup = Util.RowStringHelper(row, "WorkGroup");
                unManagedNodes_data.szOSName = Util.RowStringHelper(row, "OSName");
                unManagedNodes_data.szIPMIGUID = Util.RowStringHelper(row, "IPMIGUID");
                unManagedNodes_data.szCMMGUID = Util.RowStringHelper(row, "CMMGUID");
                unManagedNodes_data.iCmmSnmpPort = Util.RowIntHelper(row, "CMMSNMPPORT");
                unManagedNodes_data.iCmmSlimPort = Util.RowIntHelper(row, "CMMSLIMPORT"); ;
                unManagedNodes_data.bAmtEnabled = Util.RowBoolHelper(row, "AMT");

                unManagedNodes_data.bArpDiscovered = Util.RowBoolHelper(row, "ARPDISCOVERED");
                unManagedNodes_data.bXddException = Util.RowBoolHelper(row, "XDDEXCEPTION");

                unManagedNodes_data.iFirstScanTime = Util.RowTimeHelper(row, "FirstScanTime");
                unManagedNodes_data.iLastScanTime = Util.RowTimeHelper(row, "LastScanTime");
                unManagedNodes_data.iNumberofscan = Util.RowIntHelper(row, "Numberofscan");


                unManagedNodes_data.bWAPDiscovered = Util.RowBoolHelper(row, "WAPDISCOVERED");
                unManagedNodes_data.bWAPException = Util.RowBoolHelper(row, "WAPEXCEPTION");
                unManagedNodes_data.iSignalStrength = Util.RowIntHelper(row, "SIGNALSTRENGTH");
                unManagedNodes_data.szManufacturer = Util.RowStringHelper(row, "MANUFACTURER");
                unManagedNodes_data.szEncryptionLevel = Util.RowStringHelper(row, "ENCRYPTIONLEVEL");                
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs an id lookup (mode 0) and reads its first row. If the query returns null or no
        /// rows, the resulting exception is swallowed and false comes back with an empty record in
        /// the out parameter.
        /// </summary>
        public bool GetUnManagedNodeByObjId(int objId, out UNMANAGEDNODES_DATA unManagedNodesData)
        {
            unManagedNodesData = new UNMANAGEDNODES_DATA();
            bool bSuccess = false;
            try
            {
                DataTable dataTable = GetUnManagedNodesByGroup(objId.ToString(), 0);
                bSuccess = GetUnManagedNodesDataFromRow(dataTable.Rows[0], out unManagedNodesData); //only one row.
            }
            catch
            { }
            return bSuccess;
        }

        /// <summary>
        /// Decides whether the new OS name (osname_des) may replace the saved one (osname_src). It
        /// does when the saved name is empty or Unknown, or when the saved name contains "/" and
        /// the new one doesn't. For example, saved "Windows/Linux" and new "Windows" gives true. An
        /// empty new name always keeps the saved one.
        /// </summary>
        private bool EnableUpdateOsName(string osname_src, string osname_des)
        {
            try
            {
                if (osname_src == null || osname_src.Length == 0)
                    return true;
                if (osname_des == null || osname_des.Length == 0)
                    return false;
                if ((string)OsTypes.Unknown == osname_src)
                    return true;

                if (osname_src.IndexOf("/") >= 0 && osname_des.IndexOf("/") < 0)
                    return true;
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Both merges with the saved row and writes; it is the same as
        /// UpdateSpecifiedUnmgdNodeInfo.
        /// </summary>
        public bool UpdateRow(UNMANAGEDNODES_DATA newinfo, int updatedObjectID)
        {            
            return UpdateSpecifiedUnmgdNodeInfo(newinfo, updatedObjectID);   
        }

        /// <summary>
        /// Changes the incoming record in place so that the later update keeps what the database
        /// already knows. When the saved row loads and no type change is under way, it increments
        /// the scan count and fills empty fields from the saved row. Otherwise it copies the saved
        /// counts and times: from a type change's saved row, or from an empty record when the
        /// lookup failed.
        /// </summary>
        private void MergeNewInfoWithSavedInDB(UNMANAGEDNODES_DATA newInfoUnManagedNode, int updatedObjectID)
        {
            UNMANAGEDNODES_DATA unmgrnode;
            if (GetUnManagedNodeByObjId(updatedObjectID, out unmgrnode) && !bChangeType)
            {
                // A saved group other than the generic "Other" group wins over the scan's group. A
                // device already sorted into a specific group therefore stays there.
                if (unmgrnode.DeviceGroupInfo_IDN != IPUtil._MachineInfo.groupIdn_Other)
                    newInfoUnManagedNode.DeviceGroupInfo_IDN = unmgrnode.DeviceGroupInfo_IDN;

                // Example: a row scanned 4 times is written with Numberofscan 5. Its first scan
                // time is kept and its last scan time is set to now.
                newInfoUnManagedNode.iNumberofscan = unmgrnode.iNumberofscan + 1;
                newInfoUnManagedNode.iFirstScanTime = unmgrnode.iFirstScanTime;
                newInfoUnManagedNode.iLastScanTime = CyviVia.ManagementSuite.Database.Database.DateTimeToTimeT(DateTime.Now);
                
                // A scan with no agent ("N") is weaker evidence. If the saved row had an agent
                // ("Y"), its MAC and OS are kept outright. If neither had one, a MAC is filled
                // only when it is missing, and the OS is replaced only when EnableUpdateOsName
                // allows it.
                if (newInfoUnManagedNode.szCBAPresent.ToUpper() == "N")
                {
                    if (unmgrnode.szCBAPresent.ToUpper() == "Y")
                    {
                        newInfoUnManagedNode.szPhysAddress = unmgrnode.szPhysAddress;
                        newInfoUnManagedNode.szOSName = unmgrnode.szOSName;
                    }
                    else if (unmgrnode.szCBAPresent.ToUpper() == "N")
                    {
                        FillEmptyString(ref newInfoUnManagedNode.szPhysAddress, unmgrnode.szPhysAddress);
                        if (EnableUpdateOsName(unmgrnode.szOSName, newInfoUnManagedNode.szOSName) == false)
                            newInfoUnManagedNode.szOSName = unmgrnode.szOSName;
                    }
                }
                // With agent discovery switched off in the scan settings, the scan can't tell
                // agent presence, so the saved flag is kept.
                if (_DiscMainWnd.scansettings.CBADiscovery == false)
                {
                    newInfoUnManagedNode.szCBAPresent = unmgrnode.szCBAPresent;
                }

                // Don't overwrite Mac address, device name, username, or workgroup data if we already have it
                if (newInfoUnManagedNode.DeviceGroupInfo_IDN == IPUtil._MachineInfo.groupIdn_IPMI ||
                    newInfoUnManagedNode.DeviceGroupInfo_IDN == IPUtil._MachineInfo.groupIdn_AMT ||
                    newInfoUnManagedNode.DeviceGroupInfo_IDN == IPUtil._MachineInfo.groupIdn_CMM ||
                    newInfoUnManagedNode.DeviceGroupInfo_IDN == IPUtil._MachineInfo.groupIdn_VH)
                {
                    FillEmptyString (ref newInfoUnManagedNode.szPhysAddress, unmgrnode.szPhysAddress);
                    FillEmptyString (ref newInfoUnManagedNode.szNodename, unmgrnode.szNodename);
                    FillEmptyString (ref newInfoUnManagedNode.szCurrentUser, unmgrnode.szCurrentUser);
                    FillEmptyString (ref newInfoUnManagedNode.szWorkGroup, unmgrnode.szWorkGroup);
                }
                // The node name is filled for every group: an empty scanned name never erases a
                // saved one.
                FillEmptyString (ref newInfoUnManagedNode.szNodename, unmgrnode.szNodename);

                FillEmptyString (ref newInfoUnManagedNode.szIPMIGUID, unmgrnode.szIPMIGUID);
                FillEmptyString (ref newInfoUnManagedNode.szCMMGUID, unmgrnode.szCMMGUID);
                // Negative ports count as unset. For example, a scanned -1 with a saved 161 writes
                // 161.
                FillEmptyInt (ref newInfoUnManagedNode.iCmmSnmpPort, unmgrnode.iCmmSnmpPort);
                FillEmptyInt (ref newInfoUnManagedNode.iCmmSlimPort, unmgrnode.iCmmSlimPort);
            }
            else
            {
                // A failed lookup leaves unmgrnode as a new empty record, so the counts and times
                // come from that empty record.
                newInfoUnManagedNode.iNumberofscan = unmgrnode.iNumberofscan;
                newInfoUnManagedNode.iFirstScanTime = unmgrnode.iFirstScanTime;
                newInfoUnManagedNode.iLastScanTime = unmgrnode.iLastScanTime;
            }

            // Truncation runs after the merge, because the values copied from the saved row are
            // subject to the same column limits.
            newInfoUnManagedNode.RemoveMoreLong();
        }

        /// <summary>
        /// Copies src into dest only when dest is null or empty and src has content. Existing data
        /// in dest is never overwritten.
        /// </summary>
        static void FillEmptyString(ref string dest, string src)
        {
            if (String.IsNullOrEmpty (dest) && ! String.IsNullOrEmpty (src))
            {
                dest = src;
            }
        }

        /// <summary>
        /// Treats any negative number as "unset": dest takes src only when dest is below 0 and src
        /// is 0 or more.
        /// </summary>
        static void FillEmptyInt (ref int dest, int src)
        {
            if (dest < 0 && src >= 0)
            {
                dest = src;
            }
        }
        /// <summary>
        /// Merges with the saved row, then writes all 17 columns to the row with the given id. It
        /// increments unmanagedmachinesupdated and returns true. Any exception is logged and gives
        /// false.
        /// </summary>
        public bool UpdateSpecifiedUnmgdNodeInfo(UNMANAGEDNODES_DATA newInfoUnManagedNode, int updatedObjectID)
        {
            try
            {
                MergeNewInfoWithSavedInDB (newInfoUnManagedNode, updatedObjectID);
                
                string[] sql_column_names =
                {
                    "Nodename","IPAddress","PhysAddress" ,
                    "Subnetmask","OSName","CBAPresent" ,
                    "CurrentUser","WorkGroup","DeviceGroupInfo_IDN",
                    "FirstScanTime","LastScanTime",
                    "Numberofscan",
                    "IPMIGUID",
                    "CMMGUID","CMMSNMPPORT","CMMSLIMPORT","AMT"
                };

                // The scan times are stored as integers on the record and converted back to date
                // values for the update. The IP is written padded, the same as on insert.
                object[] values =
					{						
						newInfoUnManagedNode.szNodename,                        
                        TaskApiUtility.PadIPAddress (newInfoUnManagedNode.szIPAddress),
                        newInfoUnManagedNode.szPhysAddress,
                        newInfoUnManagedNode.szSubnetmask,						
                        newInfoUnManagedNode.szOSName,
                        newInfoUnManagedNode.szCBAPresent,
                        newInfoUnManagedNode.szCurrentUser,
                        newInfoUnManagedNode.szWorkGroup,                       
                        newInfoUnManagedNode.DeviceGroupInfo_IDN,
						Util.NullDateFixer(newInfoUnManagedNode.iFirstScanTime),
						Util.NullDateFixer(newInfoUnManagedNode.iLastScanTime),	
                        newInfoUnManagedNode.iNumberofscan,
                        newInfoUnManagedNode.szIPMIGUID,
                        newInfoUnManagedNode.szCMMGUID,
                        newInfoUnManagedNode.iCmmSnmpPort,
                        newInfoUnManagedNode.iCmmSlimPort,
                        newInfoUnManagedNode.bAmtEnabled.ToString()
					};
                Database.ExecuteUpdate("unmanagednodes", sql_column_names, values, updatedObjectID);
                unmanagedmachinesupdated++;
                return true;
            }
            catch (Exception err)
            {
                ProcessException(err);
                return false;
            }
        }

        /// <summary>
        /// Sends MAC lookups to FindObjidViaMACAddress and host-name lookups to
        /// FindObjidViaMachineData. Any other condition returns false with objId -1. bExact makes
        /// every unspecified column match only NULL or empty.
        /// </summary>
        public bool FindObjFromInventory(string szString, QUERY_INVENTORY_CONDITIONS id, out int objId, bool bExact)
        {
            objId = -1;
            if (id == QUERY_INVENTORY_CONDITIONS.MACADDRESS)
            {
                return this.FindObjidViaMACAddress(szString, out objId, bExact);
            }
            else if (id == QUERY_INVENTORY_CONDITIONS.HOSTNAME)
            {
                CyviVia.ManagementSuite.Database.MACHINE_DATA machData = new CyviVia.ManagementSuite.Database.MACHINE_DATA();
                machData.szHostName = szString;
                return FindObjidViaMachineData(machData, out objId, bExact);
            }
            objId = -1;
            return false;
        }
        /// <summary>
        /// Delegates to the database TaskApi for the full inventory record of a computer id.
        /// </summary>
        public bool GetMachineData(int objid, out CyviVia.ManagementSuite.Database.MACHINE_DATA macData)
        {
            CyviVia.ManagementSuite.Database.TaskApi tpi = new CyviVia.ManagementSuite.Database.TaskApi();
            return tpi.GetMachineData(objid, out macData);
        }

        #region UPDATE/ADD UNMANAGED DEVICE
        /// <summary>
        /// When the MAC matches a saved row, that row is updated. Otherwise a row with the same
        /// node name is reused only if it has no MAC. A name that belongs to a device with a
        /// different MAC gets a new row instead. It returns true only if an insert or update
        /// actually happened during this call.
        /// </summary>
        protected bool UpdateUnmanagedDeviceTableByMacAddress(UNMANAGEDNODES_DATA unmgrnode)
        {
            // Comparing the counter sum before and after the call is how success is detected,
            // since the inner calls' return values aren't checked.
            int countBefore = unmanagedmachinesadded + unmanagedmachinesupdated;
            try
            {
                int objIdOfOwnedUnmgdNode = -1;
                if (this.FindObjUnManagedNodes(unmgrnode.szPhysAddress, UNMANAGEDNODES_CONDITIONS.MACADDRESS, out objIdOfOwnedUnmgdNode))
                {
                    UpdateSpecifiedUnmgdNodeInfo(unmgrnode, objIdOfOwnedUnmgdNode);
                }
                else
                {//not matched MacAddress
                    objIdOfOwnedUnmgdNode = -1;
                    if (unmgrnode.szNodename !=null && unmgrnode.szNodename.Length > 0)
                    {
                        // The probe record carries only the node name, with MAC and subnet
                        // cleared, so the lookup matches on name alone.
                        UNMANAGEDNODES_DATA tmpUnmgr = new UNMANAGEDNODES_DATA();
                        tmpUnmgr.szNodename = unmgrnode.szNodename;
                        tmpUnmgr.szSubnetmask = string.Empty;
                        tmpUnmgr.szPhysAddress = string.Empty;
                        if (FindObjUnManagedNodes(tmpUnmgr, out objIdOfOwnedUnmgdNode))
                        {
                            UNMANAGEDNODES_DATA dbUnmgr = new UNMANAGEDNODES_DATA(); 
                            GetUnManagedNodeByObjId(objIdOfOwnedUnmgdNode, out dbUnmgr);
                            if (dbUnmgr.szPhysAddress == null || dbUnmgr.szPhysAddress.Trim().Length == 0)
                                UpdateSpecifiedUnmgdNodeInfo(unmgrnode, objIdOfOwnedUnmgdNode);//force update info
                            else
                                AddUnmanagedNodes(unmgrnode);
                        }
                        else
                            AddUnmanagedNodes(unmgrnode);                            
                    }
                    else
                        AddUnmanagedNodes(unmgrnode);                         
                }
            }
            catch (Exception err)
            {
                ProcessException(err);
                return false;
            }
            return (unmanagedmachinesadded + unmanagedmachinesupdated) > countBefore;
        }

        /// <summary>
        /// Tries the identifiers in order of strength: IPMI GUID/IP, CMM GUID/IP, then MAC. After
        /// that it tries node name, and finally IP. The first match is updated; without a match a
        /// row is added. Any exception gives false.
        /// </summary>
        public bool UpdateUnmanagedDeviceTable(UNMANAGEDNODES_DATA unmgrnode)
        {
            int objIdOfOwnedUnmgdNode = -1;
            bool bupdated = false;
            try
            {
                // The short-circuit means the CMM lookup runs only when the IPMI lookup fails;
                // both write the same out variable.
                if (FindObjUnManagedIPMINodes(unmgrnode.szIPAddress, unmgrnode.szIPMIGUID, out objIdOfOwnedUnmgdNode) ||
                    FindObjUnManagedCMMNodes(unmgrnode.szIPAddress, unmgrnode.szCMMGUID, out objIdOfOwnedUnmgdNode))
                {
                    bupdated = UpdateSpecifiedUnmgdNodeInfo(unmgrnode,objIdOfOwnedUnmgdNode);
                    return bupdated;
                }
                else if (unmgrnode.szPhysAddress != null && unmgrnode.szPhysAddress.Length > 0)
                    return UpdateUnmanagedDeviceTableByMacAddress(unmgrnode);
                else
                {
                    // A name, when present, is the only key. Otherwise the IP is used, with name
                    // and MAC cleared so that FindObjUnManagedNodes builds only the IP clause.
                    UNMANAGEDNODES_DATA unmgrnodeTmp = new UNMANAGEDNODES_DATA();
                    if (unmgrnode.szNodename !=null && unmgrnode.szNodename.Length > 0)
                    {
                        unmgrnodeTmp.szNodename = unmgrnode.szNodename;
                        unmgrnodeTmp.szSubnetmask = string.Empty;
                        unmgrnodeTmp.szPhysAddress = string.Empty;
                    }
                    else
                    {
                        unmgrnodeTmp.szIPAddress = unmgrnode.szIPAddress;
                        unmgrnodeTmp.szSubnetmask = unmgrnode.szSubnetmask;
                        unmgrnodeTmp.szNodename = string.Empty;
                        unmgrnodeTmp.szPhysAddress = string.Empty;
                    }
                    if (FindObjUnManagedNodes(unmgrnodeTmp, out objIdOfOwnedUnmgdNode))
                        bupdated = UpdateSpecifiedUnmgdNodeInfo(unmgrnode, objIdOfOwnedUnmgdNode);
                    else
                    {
                        bupdated = AddUnmanagedNodes(unmgrnode) > 0;
                    }
                    return bupdated;
                }
            }
            catch { }
            return false;
        }
        #endregion //UPDATE/ADD UNMANAGED DEVICE

        /// <summary>
        /// Moves every node in each listed source group to destGroup. bChangeType is set first so
        /// that the merge during each update keeps the saved scan data and doesn't put back the old
        /// group. The result of each group's move is ignored and true is always returned.
        /// </summary>
        public bool ChangeType(System.Collections.ArrayList grouplist)
        {
            bChangeType = true;
            for (int i = 0; i < grouplist.Count; i++)
            {
                this.ChangeType((string)grouplist[i], destGroup); 
            }
            FireDBOperOverEvent(new UNMANAGEDNODES_DATA());
            return true;
        }

        /// <summary>
        /// Resolves the source group name to its id, lists that group's rows with mode 5, and
        /// rewrites each row with the destination group id. It returns false if the row list is
        /// null or anything throws.
        /// </summary>
        public bool ChangeType(string srcType, string dstType)
        {
            try
            {
                /*(1) create device info api 
                 * (2) src type str -> group id
                 * (3) read every node in db that its group id is srcid
                 * (4) change every node's group id to newId(converted from dstType)
                 */
                DeviceGroupInfo deviceGroupInfoApi = new DeviceGroupInfo(null);
                // Mode 5 converts the id string back to an integer parameter.
                DataTable dt = this.GetUnManagedNodesByGroup(deviceGroupInfoApi.GroupExistGroupIDInTable(srcType).ToString(), 5);
                if (dt == null) return false;
                foreach (DataRow row in dt.Rows)
                {
                    UNMANAGEDNODES_DATA dat;
                    if (GetUnManagedNodesDataFromRow(row, out dat))
                    {
                        // The destination id is looked up again for each row; the lookup result
                        // doesn't change within the loop.
                        dat.DeviceGroupInfo_IDN = deviceGroupInfoApi.GroupExistGroupIDInTable(dstType);
                        UpdateSpecifiedUnmgdNodeInfo(dat, Convert.ToInt32(row["unmanagednodes_IDN"]));
                    }
                }                
                return true;
            }
            catch
            { }
            return false;
        }

        #region //for Discovery
        /// <summary>
        /// SELECT unManagedNodes_idn, Nodename, IPAddress, Subnetmask, PhysAddress, OSName, CBAPresent, CurrentUser,
        ///        WorkGroup, DeviceGroupInfo_IDN, FirstScanTime, LastScanTime, Numberofscan, IPMIGUID , CMMGUID, CMMSNMPPORT,
        ///        CMMSLIMPORT, AMT, ... FROM unManagedNodes WHERE (condition selected by indexOfValuemeaning)
        /// </summary>
        /// <param name="stringValue"></param>
        /// <param name="indexOfValuemeaning">0: unManagedNodes.unManagedNodes_idn == the given stringValue</param>
        /// <param name="indexOfValuemeaning">1: unManagedNodes.Nodename == the given stringValue</param>
        /// <param name="indexOfValuemeaning">2: unManagedNodes.IPAddress == the given stringValue</param>
        /// <param name="indexOfValuemeaning">3: unManagedNodes.PhysAddress == the given stringValue</param>
        /// <param name="indexOfValuemeaning">4: unManagedNodes.OSName == the given stringValue</param>          
        /// <param name="indexOfValuemeaning">5: unManagedNodes.DeviceGroupInfo_IDN == the given stringValue(gid)</param>                     
        public DataTable GetUnManagedNodesByGroup(string stringValue, int indexOfValuemeaning)
        {
            // Null or empty input returns null without querying. An unknown mode also returns
            // null, because the switch adds no condition and the query is skipped.
            if (IsValidData(stringValue) == null) return null;
            DataTable dt = null;
            StringBuilder strData = new StringBuilder();
            System.Collections.ArrayList parameters = new System.Collections.ArrayList();
            try
            {
                switch (indexOfValuemeaning)
                {
                    case 0:
                        // Each mode adds one "?" condition and one matching parameter. Modes 1 to
                        // 4 compare upper-cased text on both sides, so "pc01" matches a stored
                        // "PC01".
                        strData.AppendFormat("unManagedNodes.unManagedNodes_idn = ? ");
                        parameters.Add(stringValue);
                        break;
                    case 1:
                        strData.AppendFormat("UPPER(unManagedNodes.Nodename) = ? ");
                        parameters.Add(stringValue.ToUpper());
                        break;
                    case 2:
                        strData.AppendFormat("UPPER(unManagedNodes.IPAddress) = ? ");
                        parameters.Add (stringValue.ToUpper());
                        break;
                    case 3:
                        strData.AppendFormat("UPPER(unManagedNodes.PhysAddress) = ? ");
                        parameters.Add (stringValue.ToUpper());
                        break;
                    case 4:
                        strData.AppendFormat("UPPER(unManagedNodes.OSName) = ? ");
                        parameters.Add (stringValue.ToUpper());
                        break;
                    case 5:
                        strData.AppendFormat("unManagedNodes.DeviceGroupInfo_IDN = ? ");
                        // A non-numeric group id throws here; the exception is logged and null is
                        // returned.
                        parameters.Add (Convert.ToInt32(stringValue));
                        break;
                    default:
                        break;
                }
                // Appends the single condition to the shared column list that ends in "WHERE ".
                if (strData.Length > 0)
                    dt = Database.ExecuteDataTableP(SQL_SELECT_FROM_UNMANAGEDNODES_TABLE + strData, parameters.ToArray());
            }
            catch (Exception err)
            {
                ProcessException(err);
            }
            return dt;
        }
        #endregion //for Discovery


        #region //for inventory
        //because in inventory scan, the info is less .
        public string ConvertINTTimeToString(int time)
        {
            // Converts a stored integer time through NullDateFixer. If the result is null or the
            // conversion throws, an empty string is returned.
            try
            {
                object obj = Util.NullDateFixer(time);
                if (obj != null)
                    return obj.ToString();
            }
            catch { }
            return string.Empty;
        }

        /// <summary>
        /// Matches inventory computers with LIKE, so callers can pass wildcard patterns such as
        /// "PC01.%". Only HostName is upper-cased before binding; the other values are used as
        /// given against upper-cased columns. It returns true when the scalar result is not 0, so a
        /// -1 result also reports true.
        /// </summary>
        public bool FindObjidViaMachineData_LIKE(CyviVia.ManagementSuite.Database.MACHINE_DATA macData, out int objId)
        {
            objId = -1;
            try
            {
                MachineDataClass machDataCls = new MachineDataClass(macData);

                // Build the query
                StringBuilder queryBuilder = new StringBuilder();
                System.Collections.ArrayList parameters = new System.Collections.ArrayList();
                
                if (machDataCls.DeviceId != null)
                {
                    // Each condition ends in "AND "; the last one is trimmed before the query
                    // runs.
                    queryBuilder.Append("Computer.DeviceId = ? AND ");
                    parameters.Add (machDataCls.DeviceId);
                }
                if (machDataCls.DeviceName != null)
                {
                    queryBuilder.Append("UPPER(Computer.DeviceName) LIKE ?  AND ");
                    parameters.Add (machDataCls.DeviceName);
                }
                if (machDataCls.DisplayName != null)
                {
                    queryBuilder.Append("UPPER(Computer.DisplayName) LIKE ?  AND ");
                    parameters.Add (machDataCls.DisplayName);
                }
                if (machDataCls.MacAddress != null)
                {
                    queryBuilder.Append("UPPER(BoundAdapter.PhysAddress) LIKE ?  AND ");
                    parameters.Add (machDataCls.MacAddress);
                }
                if (machDataCls.HostName != null)
                {
                    queryBuilder.Append("UPPER(TCP.HostName) LIKE ?  AND ");
                    parameters.Add (machDataCls.HostName.ToUpper());
                }
                if (machDataCls.IpAddress != null)
                {
                    queryBuilder.Append("UPPER(TCP.Address) LIKE ? AND ");
                    parameters.Add (machDataCls.IpAddress);
                }
                // With fewer than 5 characters nothing was added, so no query runs and the result
                // is false.
                if (queryBuilder.Length > 4)
                {
                    // Removes the final "AND ". The extra space before it in most clauses is
                    // harmless.
                    queryBuilder.Remove(queryBuilder.Length - 4, 4);
                    // Outside Oracle the NOLOCK table hint is added for SQL Server; Oracle doesn't
                    // accept that syntax.
                    if (Database.IsOracle)
                        objId = Database.ExecuteScalarP("SELECT DISTINCT Computer.Computer_Idn FROM Computer, TCP, BoundAdapter WHERE Computer.Computer_Idn = TCP.Computer_Idn and Computer.Computer_Idn = BoundAdapter.Computer_Idn and (" + queryBuilder + ")", parameters.ToArray());
                    else
                        objId = Database.ExecuteScalarP("SELECT DISTINCT Computer.Computer_Idn FROM Computer, TCP, BoundAdapter WITH (NOLOCK) WHERE Computer.Computer_Idn = TCP.Computer_Idn and Computer.Computer_Idn = BoundAdapter.Computer_Idn and (" + queryBuilder + ")", parameters.ToArray());
                    // A -1 result is logged as a failed inventory query.
                    if (objId == -1)
                        CyviVia.ManagementSuite.Database.RollingLog.Log("Exception: UDD query on inventory database generated an exception\n");
                    return objId != 0;
                }
                return false;
            }
            catch (Exception err)
            {
                ProcessException(err);
                return true;
            }
        }

        /// <summary>
        /// Builds one equality clause and adds its parameter. Computer.DeviceId is compared as
        /// given, and every other column is compared upper-cased. A null value adds a "NULL or
        /// empty" clause only when bExact is set; otherwise it adds nothing.
        /// </summary>
        string FindObjidViaMachineData_BuildSqlParametrizedClause (string column, string Value, bool bExact, ref System.Collections.ArrayList parameters)
        {
            string clause = string.Empty;
            
            if (Value != null) {
                clause = (column == "Computer.DeviceId") ? 
                    string.Format("{0} = ? AND ", column) :
                    string.Format ("UPPER({0}) = ? AND ", column);
                
                parameters.Add ((column == "Computer.DeviceId") ? Value : Value.ToUpper());
            }
            else if (Value == null && bExact)
                clause = string.Format("{0} AND ", SqlNullClause (column));

            return clause;
        }

        /// <summary>
        /// Joins the clauses for the six identity columns with AND and returns the first distinct
        /// Computer_Idn. For example, a MAC "00-11-22-33-44-55" with bExact false gives the
        /// condition "UPPER(BoundAdapter.PhysAddress) = ?" with the upper-cased MAC. With bExact
        /// true, the other five columns must also be NULL or empty. A result other than 0 counts as
        /// found.
        /// </summary>
        public bool FindObjidViaMachineData(CyviVia.ManagementSuite.Database.MACHINE_DATA macData, out int objId, bool bExact)
        {
            objId = -1;
            try
            {
                MachineDataClass machDataCls = new MachineDataClass(macData);

                // Build the query
                StringBuilder queryBuilder = new StringBuilder();
                System.Collections.ArrayList parameters = new System.Collections.ArrayList();

                // The clauses are added in a fixed order, so the parameters line up with the
                // placeholders.
                queryBuilder.Append (FindObjidViaMachineData_BuildSqlParametrizedClause ("Computer.DeviceId", machDataCls.DeviceId, bExact, ref parameters));
                queryBuilder.Append (FindObjidViaMachineData_BuildSqlParametrizedClause ("Computer.DeviceName", machDataCls.DeviceName, bExact, ref parameters));
                queryBuilder.Append (FindObjidViaMachineData_BuildSqlParametrizedClause ("Computer.DisplayName", machDataCls.DisplayName, bExact, ref parameters));
                queryBuilder.Append (FindObjidViaMachineData_BuildSqlParametrizedClause ("BoundAdapter.PhysAddress", machDataCls.MacAddress, bExact, ref parameters));
                queryBuilder.Append (FindObjidViaMachineData_BuildSqlParametrizedClause ("TCP.HostName", machDataCls.HostName, bExact, ref parameters));
                queryBuilder.Append (FindObjidViaMachineData_BuildSqlParametrizedClause ("TCP.Address", machDataCls.IpAddress, bExact, ref parameters));
            
                if (queryBuilder.Length > 4)
                {
                    queryBuilder.Remove(queryBuilder.Length - 4, 4);

                    // Perform the query
                    string use_no_lock = Database.IsOracle ? string.Empty : "WITH (NOLOCK)";
                    string sql = string.Format (
                        "SELECT DISTINCT Computer.Computer_Idn FROM Computer, TCP, BoundAdapter {0} WHERE Computer.Computer_Idn" +
                        " = TCP.Computer_Idn AND Computer.Computer_Idn = BoundAdapter.Computer_Idn AND ({1})"
                            ,           use_no_lock                                                     , queryBuilder);
                    
                    objId = Database.ExecuteScalarP (sql, parameters.ToArray());
                    if (objId == -1)
                        CyviVia.ManagementSuite.Database.RollingLog.Log("Exception: UDD query on inventory database generated an exception\n");
                    return objId != 0;
                }
                else
                    return false;
            }catch(Exception err)
            {
                ProcessException (err);
                return true;
            }
        }
        /// <summary>
        /// Fills only the MAC on an otherwise empty inventory record, so the query filters on the
        /// MAC alone unless bExact adds null checks.
        /// </summary>
        public bool FindObjidViaMACAddress(string macAddress, out int objId, bool bExact)
        {
            CyviVia.ManagementSuite.Database.MACHINE_DATA machData = new CyviVia.ManagementSuite.Database.MACHINE_DATA();
            machData.szMACAddress = macAddress;
            return FindObjidViaMachineData(machData, out objId, bExact);
        }
        #endregion //for inventory

        #region ////for ScanToUnmanagedNodes

        
        /// <summary>
        /// Copies a scan result into the table's record shape. IP and subnet mask are padded here,
        /// so every later lookup and write uses the stored form.
        /// </summary>
        public void MachinfoToUNMANAGEDSTRUCT(IPUtil._MachineInfo machinfo, UNMANAGEDNODES_DATA unmanageddata)
        {
            unmanageddata.szNodename = machinfo.strDeviceName;
            unmanageddata.szIPAddress = TaskApiUtility.PadIPAddress(machinfo.strIPAddress);
            unmanageddata.szSubnetmask = TaskApiUtility.PadIPAddress(machinfo.strSubnetMask);
            unmanageddata.szPhysAddress = machinfo.strMACAddress;
            unmanageddata.szOSName = machinfo.strOSDescr;
            unmanageddata.szWorkGroup = machinfo.strJoinedGroup;
            unmanageddata.szCurrentUser = machinfo.strUserName;
            unmanageddata.szCBAPresent = machinfo.strCBApresent;
            unmanageddata.szIPMIGUID = machinfo.strIPMIGUID;
            unmanageddata.szCMMGUID = machinfo.strCMMGUID;
            unmanageddata.bAmtEnabled = machinfo.amtEnabled;
            unmanageddata.iCmmSnmpPort = machinfo.cmmSnmpPort;
            unmanageddata.iCmmSlimPort = machinfo.cmmSlimPort;
            unmanageddata.DeviceGroupInfo_IDN = machinfo.nDeviceTypeId;
        }

        /// <summary>
        /// Looks up the scanned IP in the inventory tables with a non-exact match. MachineDataClass
        /// pads it before it is compared with TCP.Address.
        /// </summary>
        private bool ExistedIPInInventory(IPUtil._MachineInfo machinfo)
        {
            int objid = -1;
            CyviVia.ManagementSuite.Database.MACHINE_DATA macData = new CyviVia.ManagementSuite.Database.MACHINE_DATA();
            macData.szIP = machinfo.strIPAddress;
            return this.FindObjidViaMachineData(macData, out objid, false);
        }
        /// <summary>
        /// Tries an exact host-name match first. If that fails, it tries any fully qualified name
        /// that begins with the scanned name, so "pc01" also matches "pc01.corp.local" through the
        /// pattern "PC01.%".
        /// </summary>
        private bool ExistedNameInInventory(IPUtil._MachineInfo machinfo)
        {
            QUERY_INVENTORY_CONDITIONS id = QUERY_INVENTORY_CONDITIONS.HOSTNAME;
            int objid = -1;
            bool ret = this.FindObjFromInventory(machinfo.strDeviceName, id, out objid, false);
            if (!ret)
            {
                string hostname = machinfo.strDeviceName + ".%";
                CyviVia.ManagementSuite.Database.MACHINE_DATA macData = new CyviVia.ManagementSuite.Database.MACHINE_DATA();
                macData.szHostName = hostname;
                ret = this.FindObjidViaMachineData_LIKE(macData, out objid);
            }
            return ret;
        }
        /// <summary>
        /// Besides the return value, this writes whether the MAC was found back onto the scan
        /// record, as a bool and as "Y"/"N", for later display or processing.
        /// </summary>
        private bool ExistedMacAddressInInventory(IPUtil._MachineInfo machinfo)
        {
            QUERY_INVENTORY_CONDITIONS id = QUERY_INVENTORY_CONDITIONS.MACADDRESS;
            int objid = -1;
            bool ret=false;
            ret = this.FindObjFromInventory(machinfo.strMACAddress, id, out objid, false);
            machinfo.bHasInventoryScan = ret;
            machinfo.strHasInventoryScan = ret ? "Y" : "N";
            return ret;
        }

        /// <summary>
        /// Returns true only when the device already exists in inventory, in which case nothing is
        /// written. Otherwise it stores or updates the node and returns false. The inventory check
        /// uses the first identifier the scan has: MAC, then name, then IP. A device with none of
        /// these still goes straight to the table.
        /// </summary>
        public bool UpdateUnmanagedDeviceInformation(IPUtil._MachineInfo machinfo)
        {
            UNMANAGEDNODES_DATA unmgrnode = new UNMANAGEDNODES_DATA();
            bool bconsiderinventory=false;
            if (machinfo.strMACAddress != null && machinfo.strMACAddress.Length > 0)
            {
                if (ExistedMacAddressInInventory(machinfo))
                    return true;
                // MAC and name results go through UpdateUnmanagedDeviceTable's multi-key matching.
                // An IP-only result, or one with no identifier, uses the simpler lookup below.
                bconsiderinventory=true;
            }
            else if (machinfo.strDeviceName != null
                && machinfo.strDeviceName.Length > 0)
            {
                if (ExistedNameInInventory(machinfo))
                    return true;
                bconsiderinventory = true;
            }
            else if (machinfo.strIPAddress != null 
                && machinfo.strIPAddress.Length > 0)
            {
                if (ExistedIPInInventory(machinfo))
                    return true;
            }
            this.MachinfoToUNMANAGEDSTRUCT(machinfo, unmgrnode);
            if (bconsiderinventory)
                UpdateUnmanagedDeviceTable(unmgrnode);
            else
            {
                int objId;
                bool bret = FindObjUnManagedNodes(unmgrnode, out objId);
                if (bret && objId > 0)
                {
                    UpdateSpecifiedUnmgdNodeInfo(unmgrnode, objId);
                }
                else
                {
                    AddUnmanagedNodes(unmgrnode);
                }
            }
            return false;
        }
        #endregion //for ScanToUnmanagedNodes

        #region //delete unmanaged node

        /// <summary>
        /// remove the specified unmanaged nodes 
        /// notice:remove the matched node and also its "owned" node
        /// </summary>
        /// <returns></returns>
        public bool RemoveSpecUnmanagedNodes()
        {
            try
            {
                int nMachine = unmanagedList.Count;
                for (int i = 0; i < nMachine; i++)
                {
                    // BuildSQL reads the unmanagedData field, so the current entry is assigned to
                    // it before the delete statement is built.
                    unmanagedData = (UNMANAGEDNODES_DATA)unmanagedList[i];
                    int objId = -1;
                    if (FindObjUnManagedNodes(unmanagedData, out objId) && objId >= 0)
                    {
                        
                        if (DeleteFromDeviceMonitorUnmanagedTable(objId))
                        {
                            if (DeleteFromWapDiscoveryTable(objId))
                            {
                                // Build the sql statement
                                string sqlStatement = "DELETE FROM unManagedNodes ";
                                System.Collections.ArrayList parameters = new System.Collections.ArrayList();
                                // The delete matches all eight descriptive columns exactly, with
                                // empty fields matching NULL or empty, not only the row id found
                                // above.
                                sqlStatement += BuildSQL(ref parameters);

                                Database.ExecuteNonQueryP(sqlStatement, parameters.ToArray());
                            }
                        }
                    }
                }
                FireDBOperOverEvent(null);
                return true;
            }
            catch (Exception err)
            {
                ProcessException(err);
                FireDBOperOverEvent(null);
                return false;
            }
        }

        /// <summary>
        /// Rewrites only the OSName column, and only when the row can still be loaded by id.
        /// </summary>
        private void UpdateUnmanageNodeOSDescription(int objId, string newOSDescription)
        {
            UNMANAGEDNODES_DATA unmgrnode;
            if (this.GetUnManagedNodeByObjId(objId, out unmgrnode))
            {
                unmgrnode.szOSName = newOSDescription;
                this.Database.ExecuteUpdate("unmanagednodes", new string[] { "OSName" }, new object[] { unmgrnode.szOSName }, objId);
            }
        }

        /// <summary>
        /// Runs a blocking scan of one address through the shared Nmap fingerprinter and returns
        /// the OS reported for the first result, or an empty string when there are no results.
        /// </summary>
        public static string QuickAndDirtyFingerprint(string ipaddr)
        {
            NmapFingerprinter nmap = NmapFingerprinter.getInstance(false);
            nmap.AddScanItem(ipaddr);
            nmap.StartScan();

            List<NmapResultNode> lst = nmap.GetResultsList();
            if (lst != null && lst.Count > 0)
            {
                NmapResultNode node = lst[0];
                return node.runningOs;
            }
            return string.Empty;
        }

        /// <summary>
        /// Uses the current unmanagedData to find its row through the same eight-column WHERE
        /// clause as the delete. It fingerprints the unpadded IP, which the Nmap scan needs. A
        /// usable OS result replaces the saved name. An empty or Unknown result is written only
        /// when the row has no OS name yet.
        /// </summary>
        public bool DoIPFingerPrintSpecUnmanagedNodesOS()
        {
            try
            {
                // Query for objid of unmanaged node
                string sqlStatement = "SELECT * FROM unManagedNodes ";
                System.Collections.ArrayList parameters = new System.Collections.ArrayList();
                sqlStatement += BuildSQL(ref parameters);

                // Returns the first column of the first matching row, read as the row id; 0 or
                // less means no match and no fingerprinting.
                int objId = Database.ExecuteScalarP (sqlStatement, parameters.ToArray());

                if (objId > 0)
                {
                    string osdescription = QuickAndDirtyFingerprint(unmanagedData.GetUnpaddedIp ());
                    if (!string.IsNullOrEmpty(osdescription) && osdescription.ToUpper() != OsTypes.Unknown.ToUpper())
                    {
                        UpdateUnmanageNodeOSDescription(objId, osdescription);
                    }
                    else
                    {
                        //only set the OsName if the previous one is null.
                        UNMANAGEDNODES_DATA unmgrnode;
                        if (GetUnManagedNodeByObjId(objId, out unmgrnode))
                        {
                            if (unmgrnode.szOSName == null || unmgrnode.szOSName.Length == 0)
                                UpdateUnmanageNodeOSDescription(objId, osdescription);
                        }
                    }
                }
                FireDBOperOverEvent(null);
                return true;
            }
            catch (Exception err)
            {
                ProcessException(err);
                FireDBOperOverEvent(null);
                return false;
            }
        }

        /// <summary>
        /// Any failure is swallowed and reported as false, which stops RemoveSpecUnmanagedNodes
        /// from deleting that node.
        /// </summary>
        private bool DeleteFromDeviceMonitorUnmanagedTable(int idn)
        {
            try
            {
                string sqlString = BuildSQLDeleteFromDeviceMonitorUnmanagedTable(idn);
                Database.ExecuteNonQuery(sqlString);
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Removes the WAP discovery rows that point to the node; failures give false, as above.
        /// </summary>
        private bool DeleteFromWapDiscoveryTable(int idn)
        {
            try
            {
                string sqlString = @"Delete from WAPDISCOVERYNODES where UNMANAGEDNODES_IDN = ?";
                Database.ExecuteNonQueryP(sqlString, new object[] { idn });
                return true;
            }
            catch { }
            return false;
        }

        #region //for set unmanaged name
        /// <summary>
        /// Renames the rows that match unmanagedData's name, IP and MAC. Any exception is swallowed
        /// and gives false.
        /// </summary>
        public bool DoRenameDevice(string NewDeviceName)
        {
            try
            {
                System.Collections.ArrayList parameters = new System.Collections.ArrayList();
                Database.ExecuteNonQueryP (this.BuildSQLUpdateDeviceNameFromUnmanagedTable (NewDeviceName, ref parameters), parameters.ToArray());
                return true;
            }
            catch { }
            return false;
        }
        #endregion //for set unmanaged name

        //input 0 or less means to delete all rows
        public string BuildSQLDeleteFromDeviceMonitorUnmanagedTable(int idn)
        {
            string sqlString = "Delete from DeviceMonitorUnmanaged";
            if (idn > 0)
                sqlString += string.Format(" where UnmanagedNodes_Idn = {0}", idn);
            return sqlString;
        }

        #region //for set unmanaged name
        /// <summary>
        /// The new name is the first parameter because SET comes before WHERE. The three match
        /// clauses then add theirs in order. An empty new name yields an empty string.
        /// </summary>
        public string BuildSQLUpdateDeviceNameFromUnmanagedTable(string NewDeviceName, ref System.Collections.ArrayList parameters)
        {
            StringBuilder sqlBuilder = new StringBuilder();
            if (NewDeviceName != null && NewDeviceName.Length > 0)
            {
                parameters.Add (NewDeviceName);
                sqlBuilder.Append("UPDATE unManagedNodes SET UNMANAGEDNODES.Nodename=? WHERE (");
                sqlBuilder.Append(BuildParametrizedSQL("UNMANAGEDNODES.Nodename",   unmanagedData.szNodename, ref parameters));
                sqlBuilder.Append(BuildParametrizedSQL("UNMANAGEDNODES.IPAddress",  unmanagedData.szIPAddress, ref parameters));
                sqlBuilder.Append(BuildParametrizedSQL("UNMANAGEDNODES.PhysAddress",unmanagedData.szPhysAddress, ref parameters));               
                // Drops the final " AND" or "AND " left by the last clause before closing the
                // parenthesis.
                sqlBuilder.Remove(sqlBuilder.Length - 4, 4);
                sqlBuilder.Append(")");
            }
            return sqlBuilder.ToString();
        }
        #endregion //for set unmanaged name
        
        /// <summary>
        /// A value gives an exact match such as " UNMANAGEDNODES.Nodename=? AND". No value gives a
        /// clause that accepts NULL or an empty string. Matching is case-sensitive, unlike the
        /// UPPER-based lookups.
        /// </summary>
        string BuildParametrizedSQL(string columnName, string Value, ref System.Collections.ArrayList parameters)
        {
            CyviViaDatabase db = CyviViaDatabase.Get();
            string clause;
            if (Value != null && Value.Length > 0)
            {
                clause = string.Format(" {0}=? AND", columnName);
                parameters.Add (Value);
            }
            else
                clause = string.Format(" {0} AND ", SqlNullClause(columnName));

            return clause;
        }

        /// <summary>
        /// Builds "WHERE (...)" over eight descriptive columns of unmanagedData, so a row matches
        /// only when every field agrees, with empty fields matching NULL or empty. The parameters
        /// are added in the same order as their placeholders.
        /// </summary>
        public string BuildSQL(ref System.Collections.ArrayList parameters)
        {
            StringBuilder strSQL = new StringBuilder();
            strSQL.Append("WHERE (");
            
            strSQL.Append(BuildParametrizedSQL("UNMANAGEDNODES.Nodename",   unmanagedData.szNodename, ref parameters));
            strSQL.Append(BuildParametrizedSQL("UNMANAGEDNODES.IPAddress",  unmanagedData.szIPAddress, ref parameters));
            strSQL.Append(BuildParametrizedSQL("UNMANAGEDNODES.Subnetmask", unmanagedData.szSubnetmask, ref parameters));
            strSQL.Append(BuildParametrizedSQL("UNMANAGEDNODES.OSName",     unmanagedData.szOSName, ref parameters));
            strSQL.Append(BuildParametrizedSQL("UNMANAGEDNODES.CBAPresent", unmanagedData.szCBAPresent, ref parameters));            
            strSQL.Append(BuildParametrizedSQL("UNMANAGEDNODES.WorkGroup",  unmanagedData.szWorkGroup, ref parameters));
            strSQL.Append(BuildParametrizedSQL("UNMANAGEDNODES.CurrentUser",unmanagedData.szCurrentUser, ref parameters));
            strSQL.Append(BuildParametrizedSQL("UNMANAGEDNODES.PhysAddress",unmanagedData.szPhysAddress, ref parameters));           
            
            strSQL.Remove(strSQL.Length - 4, 4);
            strSQL.Append(")");
            return strSQL.ToString();
        }
        #endregion

        /// <summary>
        /// Holds the message of the most recent exception passed to ProcessException; it is empty
        /// until one occurs.
        /// </summary>
        public string strLastException
        {
            get { return _sLastException; }
        }
        string _sLastException = string.Empty;

        /// <summary>
        /// The current target for BuildSQL, DoRenameDevice and DoIPFingerPrintSpecUnmanagedNodesOS.
        /// RemoveSpecUnmanagedNodes overwrites it with each list entry.
        /// </summary>
        public UNMANAGEDNODES_DATA unmanagedData = new UNMANAGEDNODES_DATA();
        /// <summary>
        /// Records to delete in RemoveSpecUnmanagedNodes; each entry is cast to
        /// UNMANAGEDNODES_DATA.
        /// </summary>
        public System.Collections.ArrayList unmanagedList = new System.Collections.ArrayList();
    }
};
