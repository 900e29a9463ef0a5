/*
 * Hands stored computer records to a COM caller one machine at a time. LoadMachines records the
 * connection string and the ids to look up, and GetNextMachine must not be called before it.
 * GetNextMachine loads up to _maxBatchSize ids per database query into a DataTable, then returns
 * one row per call as a MACHINE_DATA. Once a batch's rows are used up the table is dropped, so the
 * next call queries the next batch, and false comes back only after the id list is empty.
 */
using System;
using System.Collections;
using System.Data;
using System.Runtime.InteropServices;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.SoftwareDistribution.Data.DelegatedTasks;



namespace CyviVia.ManagementSuite.SoftwareDistribution.Business.GlobalScheduler
{
    /// <summary>
    /// Implements the IGlobalSchedulerComputersApi interface to allow Toolbox to be inserted into the
    /// SWD register machines.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("BD490901-21FA-4d70-AADC-2EE0BB58CA69")]
    [ComVisible(true)]
    public class GlobalSchedulerComputers : IGlobalSchedulerComputersApi
    {
        protected string _connectionString;
        /// <summary>
        /// Index of the next row to hand out from _table; reset to 0 whenever a batch is loaded or
        /// used up.
        /// </summary>
        protected int _currentIndex = 0;
        protected DataTable _table = null;
        /// <summary>
        /// Ids not yet queried; batches are taken off the front, so ids are queried in the order
        /// given to LoadMachines.
        /// </summary>
        protected ArrayList _remainingIds = null;

        /// <summary>
        /// Initializes the list of remaining machines to be registered.
        /// </summary>
        /// <param name="connectionString">The database connection to use across subsequent calls.</param>
        /// <param name="ids">The COMPUTER_IDN of machines to lookup in GSSELECTED in subsequent calls.</param>
        public bool LoadMachines(string connectionString, int[] ids)
        {
            _connectionString = connectionString;
            // Copies the ids into a new list, replacing any left over from an earlier load; a null
            // array throws here.
            _remainingIds = new ArrayList(ids);
            return true;
        }

        /// <summary>
        /// Returns the string representation of the db field, trimmed of whitespace.
        /// </summary>
        protected static string GetDbString(object item)
        {
            // Database nulls become an empty string, so every text field of MACHINE_DATA gets a
            // string.
            if (DBNull.Value == item)
            {
                return "";
            }
            else
            {
                return Convert.ToString(item).Trim();
            }
        }

        /// <summary>
        /// This method is called repeatedly by Toolbox until no more machines are available for registration.
        /// </summary>
        /// <param name="macData">The relevant properties of the selected machine.</param>
        /// <returns>True if more data is avaialble. False when the operation is complete.</returns>
        /// <remarks>Machines will always be registered in the order they are presented from the database.</remarks>
        public bool GetNextMachine(out MACHINE_DATA macData)
        {
            macData = new MACHINE_DATA();
            if (_table == null)
            {
                // Returns false only when no table is in use and no ids remain.
                if (_remainingIds.Count == 0)
                {
                    return false;
                }
                int count = _remainingIds.Count;
                // With 2500 ids the batches hold 1000, 1000 and 500 ids, each fetched by one
                // query.
                if (count > _maxBatchSize)
                {
                    count = _maxBatchSize;
                }
                int[] ids = new int[count];
                _remainingIds.CopyTo(0, ids, 0, count);
                _remainingIds.RemoveRange(0, count);
                _table = DelegatedMachine.LoadGSComputersByIds(_connectionString, ids);
                if (_table == null || _table.Rows == null || _table.Rows.Count == 0)
                {
                    // This shouldn't happen. We should only request registrations for machines with devices.
                    // Just in case, let's recurse to try the next batch before returning false.
                    _table = null;
                    return GetNextMachine(out macData);
                }
                // Set up the next set of data.
                _currentIndex = 0;
            }

            DataRow row = _table.Rows[_currentIndex];
            macData.objid = Convert.ToInt32(row["COMPUTER_IDN"]);
            macData.dwInfoMask = 0xFFFFFFFF;
            macData.szDisplayName = GetDbString(row["DISPLAYNAME"]);
            macData.szDeviceID = GetDbString(row["DEVICEID"]);
            macData.szIP = IpAddressString.Unpad(GetDbString(row["ADDRESS"]));
            macData.szIPSubnetMask = IpAddressString.Unpad(GetDbString(row["SUBNETMASK"]));
            macData.szIPX = GetDbString(row["NETWAREADDR"]);
            macData.szHostName = GetDbString(row["HOSTNAME"]);
            macData.szNetBIOSName = GetDbString(row["DEVICENAME"]);
            macData.szMACAddress = GetDbString(row["NICADDRESS"]);
            macData.szInventoryServer = GetDbString(row["INVENTORYSERVER"]);
            macData.szLoginName = GetDbString(row["LOGINNAME"]);
            macData.szType = GetDbString(row["TYPE"]);
            macData.szOSType = GetDbString(row["OSType"]);
            macData.szOSVersion = GetDbString(row["Version"]);

            // Advance to the next row.
            ++_currentIndex;
            // After the last row the table is released, so the next call loads the next batch or
            // returns false; the current machine is still returned with true.
            if (_currentIndex == _table.Rows.Count)
            {
                _table = null;
                _currentIndex = 0;
            }

            return true;
        }

        /// <summary>
        /// Upper bound on the number of ids sent in one query by GetNextMachine.
        /// </summary>
        protected int _maxBatchSize = 1000;
    }
}
